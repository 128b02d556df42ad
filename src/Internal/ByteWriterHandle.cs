/*
 * Wraps pointers to native ByteWriterData structs in SafeHandle types. The abstract base reads or
 * writes one field at a time by copying the whole struct out of native memory and back. The
 * unowned variant never releases its pointer, while the owned variant frees it through GLib. Copy
 * and UnownedCopy duplicate the struct's bytes with Memdup2, so the new handle points at separate
 * memory. The array handles cover runs of structs laid out back to back: the unowned one turns
 * each element into a ByteWriter over its own copy, and the owned one packs ByteWriter structs
 * into AllocHGlobal memory, which it frees with FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;

namespace GstBase.Internal {
	public abstract class ByteWriterHandle : SafeHandle {
		public override sealed bool IsInvalid { get { return handle == IntPtr.Zero; } }

		protected ByteWriterHandle(bool ownsHandle) : base (IntPtr.Zero, ownsHandle) {}

		public ByteReaderData GetParent()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			// Each getter marshals the entire struct into a managed copy just to return one field.
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			return str.Parent;
		}

		public void SetParent(ByteReaderData value)
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			// Setters do a read-modify-write: the field is changed on a managed copy, and that
			// copy only reaches native memory through the StructureToPtr call below.
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			str.Parent = value;
			// Passing false means the old native contents are overwritten without first being
			// freed.
			Marshal.StructureToPtr(str, handle, false);
		}

		public uint GetAllocSize()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			return str.AllocSize;
		}

		public void SetAllocSize(uint value)
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			str.AllocSize = value;
			Marshal.StructureToPtr(str, handle, false);
		}

		public bool GetFixed()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			return str.Fixed;
		}

		public void SetFixed(bool value)
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			str.Fixed = value;
			Marshal.StructureToPtr(str, handle, false);
		}

		public bool GetOwned()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			return str.Owned;
		}

		public void SetOwned(bool value)
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			ByteWriterData str = Marshal.PtrToStructure<ByteWriterData> (handle);
			str.Owned = value;
			Marshal.StructureToPtr(str, handle, false);
		}

		public bool Equals (ByteWriterHandle other)
		{
			if (other == null) return false;
			if (ReferenceEquals (this, other)) return true;
			// Equality compares pointer addresses, so an owned and an unowned handle over the same
			// memory are equal, while any Copy result is unequal to its source.
			return handle.Equals (other.handle);
		}

		public override bool Equals (object obj)
		{
			if (!ReferenceEquals (this, obj))
				return Equals (obj as ByteWriterHandle);

			return true;
		}

		public override int GetHashCode ()
		{
			return handle.GetHashCode ();
		}
	}

	public class ByteWriterUnownedHandle : ByteWriterHandle {
		static ByteWriterUnownedHandle nullHandle;
		public static ByteWriterUnownedHandle NullHandle {
			get {
				// Lazily creates a shared handle with a zero pointer; IsInvalid is true for it, so
				// every field accessor on it throws.
				return nullHandle ?? (nullHandle = new ByteWriterUnownedHandle());
			}
		}

		internal ByteWriterUnownedHandle() : base (false) {}
		public ByteWriterUnownedHandle (IntPtr ptr) : base (false)
		{
			SetHandle(ptr);
		}

		public ByteWriterOwnedHandle Copy ()
		{
			int size = Marshal.SizeOf<ByteWriterData> ();
			// Memdup2 duplicates only the struct's own SizeOf bytes into a new block, which the
			// returned owned handle frees on release.
			return new ByteWriterOwnedHandle (GLib.Functions.Memdup2 (handle, (UIntPtr)size));
		}

		protected override bool ReleaseHandle()
		{
			// Because ownsHandle is false, SafeHandle does not call this during normal disposal.
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class ByteWriterOwnedHandle : ByteWriterHandle {
		internal ByteWriterOwnedHandle() : base (true) {}

		public ByteWriterOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}

		public static ByteWriterOwnedHandle Create ()
		{
			var ptr = GLib.Functions.Malloc ((UIntPtr)Marshal.SizeOf<ByteWriterData> ());
			// Writes a default struct so fields start at zero or false rather than whatever the
			// allocation held.
			Marshal.StructureToPtr (new ByteWriterData(), ptr, false);
			return new ByteWriterOwnedHandle (ptr);
		}

		public void CopyTo (IntPtr ptr)
		{
			// The target pointer must reference at least SizeOf<ByteWriterData>() writable bytes.
			Marshal.StructureToPtr (Marshal.PtrToStructure<ByteWriterData>(handle), ptr, false);
		}

		public ByteWriterUnownedHandle UnownedCopy ()
		{
			int size = Marshal.SizeOf<ByteWriterData> ();
			return new ByteWriterUnownedHandle (GLib.Functions.Memdup2 (handle, (UIntPtr)size));
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
	public abstract class ByteWriterArrayHandle : SafeHandle {
		public override sealed bool IsInvalid { get { return handle == IntPtr.Zero; } }

		protected ByteWriterArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) {}
	}

	public class ByteWriterArrayUnownedHandle : ByteWriterArrayHandle {
		static ByteWriterArrayUnownedHandle nullHandle;

		public static ByteWriterArrayUnownedHandle NullHandle {
			get {
				return nullHandle ?? (nullHandle = new ByteWriterArrayUnownedHandle());
			}
		}

		private int length;

		internal ByteWriterArrayUnownedHandle() : base (false) {}
		public ByteWriterArrayUnownedHandle (IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle(ptr);
		}

		public GstBase.ByteWriter[] ToArray (int length)
		{
			// Unlike ToNullableArray, this throws when the pointer is zero instead of returning
			// null.
			return ToNullableArray (length) ?? throw new InvalidOperationException("Handle is invalid");
		}

		public GstBase.ByteWriter[] ToNullableArray (int length)
		{
			if (IsInvalid)
				return null;
			// A length of zero yields an empty array, and a negative length makes the array
			// allocation throw.
			var result = new GstBase.ByteWriter[length];
			var oneLength = Marshal.SizeOf<ByteWriterData> ();
			var currentPtr = handle;
			for (int i = 0; i < length; i++) {
				// Each element is copied so the resulting ByteWriter owns independent memory and
				// outlives the unowned source.
				var newHandle = new ByteWriterUnownedHandle (currentPtr).Copy ();
				result [i] = new GstBase.ByteWriter (newHandle);
				// Steps by the struct size: if SizeOf were 40, element 2 would be read at handle +
				// 80.
				currentPtr += oneLength;
			}
			return result;
		}

		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class ByteWriterArrayOwnedHandle : ByteWriterArrayHandle {
		private ByteWriterArrayOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle(ptr);
		}

		public static ByteWriterArrayOwnedHandle Create (GstBase.ByteWriter[] data)
		{
			var structLength = Marshal.SizeOf<ByteWriterData> ();
			var ptr = Marshal.AllocHGlobal (structLength * data.Length);
			var currentPtr = ptr;
			for (int i = 0; i < data.Length; i++) {
				// Copies each writer's native struct into consecutive slots; each element of data
				// must hold a valid, non-null handle.
				Marshal.StructureToPtr (Marshal.PtrToStructure<ByteWriterData>(data[i].Handle.DangerousGetHandle()), currentPtr, false);
				currentPtr += structLength;
			}
			return new ByteWriterArrayOwnedHandle (ptr);
		}

		protected override bool ReleaseHandle()
		{
			// Frees with FreeHGlobal to match the AllocHGlobal in Create, unlike the single owned
			// handle, which frees through GLib.
			Marshal.FreeHGlobal(handle);
			return true;
		}
	}
}
