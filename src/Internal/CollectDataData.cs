/*
 * Mirrors the native collect data struct; the segment is embedded by value, so its whole layout
 * sits inline.
 */
using System;
using System.Runtime.InteropServices;

namespace GstBase.Internal
{
	[StructLayout(LayoutKind.Sequential)]
	public struct CollectDataData
	{
		public IntPtr Collect;
		public IntPtr Pad;
		public IntPtr Buffer;
		public uint Pos;
		public Gst.Internal.SegmentData Segment;
		private uint state;
		private IntPtr priv;
		private IntPtr reserved0;
		private IntPtr reserved1;
		private IntPtr reserved2;
		private IntPtr reserved3;
	}
}
