// Stands in for the GLib C# binding layer that src/ is written against: only the members that
// src/ calls, written from those callers, each calling libglib-2.0 through P/Invoke.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GLib
{
    public static class Functions
    {
        [DllImport("libglib-2.0.so.0", EntryPoint = "g_malloc")]
        public static extern nint Malloc(nuint nBytes);

        [DllImport("libglib-2.0.so.0", EntryPoint = "g_memdup2")]
        public static extern nint Memdup2(nint mem, nuint byteSize);

        [DllImport("libglib-2.0.so.0", EntryPoint = "g_free")]
        public static extern void Free(nint mem);
    }

    public interface BoxedRecord
    {
        nint GetHandle();
    }
}

namespace GLib.Internal
{
    public delegate void DestroyNotify(nint data);

    public abstract class NonNullableUtf8StringHandle : SafeHandle
    {
        protected NonNullableUtf8StringHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;
    }

    public class NonNullableUtf8StringOwnedHandle : NonNullableUtf8StringHandle
    {
        private NonNullableUtf8StringOwnedHandle(nint ptr) : base(true)
        {
            SetHandle(ptr);
        }

        /// <summary>
        /// Copies the string, NUL-terminated, into memory from g_malloc.
        /// </summary>
        public static NonNullableUtf8StringOwnedHandle Create(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value + "\0");
            var ptr = Functions.Malloc((nuint) bytes.Length);
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            return new NonNullableUtf8StringOwnedHandle(ptr);
        }

        protected override bool ReleaseHandle()
        {
            Functions.Free(handle);
            return true;
        }
    }

    /// <summary>
    /// A single UTF-8 string that native code hands back, or NULL.
    /// </summary>
    public abstract class NullableUtf8StringHandle : SafeHandle
    {
        protected NullableUtf8StringHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        public string ConvertToString() => IsInvalid ? null : Marshal.PtrToStringUTF8(handle);
    }

    public class NullableUtf8StringOwnedHandle : NullableUtf8StringHandle
    {
        public NullableUtf8StringOwnedHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            Functions.Free(handle);
            return true;
        }
    }

    public class NullableUtf8StringUnownedHandle : NullableUtf8StringHandle
    {
        public NullableUtf8StringUnownedHandle() : base(false)
        {
        }

        protected override bool ReleaseHandle() => true;
    }
}
