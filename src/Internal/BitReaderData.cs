/*
 * Mirrors the native bit reader layout field for field, reserved pointers included.
 */
namespace GstBase.Internal;

using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct BitReaderData
{
    public nint Data;
    public uint Size;
    public uint Byte;
    public uint Bit;
    private nint reserved0;
    private nint reserved1;
    private nint reserved2;
    private nint reserved3;
}
