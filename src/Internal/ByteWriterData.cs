/*
 * Mirrors the native byte writer, whose first member is a whole byte reader.
 */
using System.Runtime.InteropServices;

namespace GstBase.Internal {
	[StructLayout(LayoutKind.Sequential)]
	public struct ByteWriterData {
		public ByteReaderData Parent;
		public uint AllocSize;
		/// <summary>
		/// Marshals as a 4-byte integer, matching GLib's gboolean.
		/// </summary>
		[MarshalAs(UnmanagedType.Bool)]
		public bool Fixed;
		[MarshalAs(UnmanagedType.Bool)]
		public bool Owned;
		private nint reserved0;
		private nint reserved1;
		private nint reserved2;
		private nint reserved3;
	}
}
