/*
 * Mirrors the native bit writer layout; the grow and ownership fields stay private, leaving the
 * data pointer and bit counts public.
 */
namespace GstBase.Internal;

using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct BitWriterData
{
    public nint Data;
    public uint BitSize;
    public uint BitCapacity;
    private int autoGrow;
    private int owned;
    private nint reserved0;
    private nint reserved1;
    private nint reserved2;
    private nint reserved3;
}
