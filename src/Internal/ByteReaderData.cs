/*
 * Sequential mirror of the native byte reader, embedded first in the byte writer struct.
 */
using System.Runtime.InteropServices;

namespace GstBase.Internal
{
	[StructLayout(LayoutKind.Sequential)]
	public struct ByteReaderData
	{
		public nint Data;
		public uint Size;
		public uint Byte;
		private nint reserved0;
		private nint reserved1;
		private nint reserved2;
		private nint reserved3;
	}
}
