using System;
using GstBase;

Gst.Functions.Init();

// The native writer and reader keep a pointer into this memory, so it must not move.
var data = GC.AllocateArray<byte>(64, pinned: true);

var writer = ByteWriter.NewWithData(ref data[0], (uint) data.Length, false);
writer.PutUint32Be(0x47535442);
writer.PutUint16Le(3);
writer.PutStringUtf8("fakesink");

var reader = ByteReader.New(data);
reader.GetUint32Be(out var magic);
reader.GetUint16Le(out var count);
reader.GetStringUtf8(out var name);
Console.WriteLine($"magic 0x{magic:X8}, count {count}, name {name}");

var sink = (BaseSink) GObject.Internal.InstanceWrapper.WrapHandle<BaseSink>(Gst.Internal.ElementFactory.Make("fakesink", "sink"), true);
sink.Sync = false;
sink.MaxLateness = 20_000_000;
Console.WriteLine($"sync {sink.Sync}, max-lateness {sink.MaxLateness} ns");
