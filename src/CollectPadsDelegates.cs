/*
 * Managed callback shapes for collect pads, using wrapped objects where the internal delegates of
 * the same names pass raw pointers plus a trailing user-data pointer.
 */
using System;

namespace GstBase
{
    public delegate Gst.FlowReturn CollectPadsFunction(GstBase.CollectPads pads);

    public delegate Gst.FlowReturn CollectPadsBufferFunction(GstBase.CollectPads pads, GstBase.CollectData data, Gst.Buffer buffer);

    /// <summary>
    /// Takes two data entries with their timestamps as Gst.ClockTime, where the internal form uses
    /// ulong.
    /// </summary>
    public delegate int CollectPadsCompareFunction(GstBase.CollectPads pads, GstBase.CollectData data1, Gst.ClockTime timestamp1, GstBase.CollectData data2, Gst.ClockTime timestamp2);

    public delegate bool CollectPadsEventFunction(GstBase.CollectPads pads, GstBase.CollectData pad, Gst.Event @event);

    public delegate bool CollectPadsQueryFunction(GstBase.CollectPads pads, GstBase.CollectData pad, Gst.Query query);

    public delegate void CollectPadsFlushFunction(GstBase.CollectPads pads);

    public delegate void CollectDataDestroyNotify(GstBase.CollectData data);
}
