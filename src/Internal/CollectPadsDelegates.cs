/*
 * Raw callback shapes handed to native code: objects arrive as pointers, and every delegate except
 * the destroy notify ends with a user-data pointer.
 */
using System;

namespace GstBase.Internal {
	public delegate Gst.FlowReturn CollectPadsFunction(IntPtr pads, IntPtr userData);

	public delegate Gst.FlowReturn CollectPadsBufferFunction(IntPtr pads, IntPtr data, IntPtr buffer, IntPtr userData);

	/// <summary>
	/// Timestamps arrive as plain ulong values.
	/// </summary>
	public delegate int CollectPadsCompareFunction(IntPtr pads, IntPtr data1, ulong timestamp1, IntPtr data2, ulong timestamp2, IntPtr userData);

	public delegate bool CollectPadsEventFunction(IntPtr pads, IntPtr pad, IntPtr @event, IntPtr userData);

	public delegate bool CollectPadsQueryFunction(IntPtr pads, IntPtr pad, IntPtr query, IntPtr userData);

	public delegate void CollectPadsFlushFunction(IntPtr pads, IntPtr userData);

	public delegate void CollectDataDestroyNotify(IntPtr data);
}
