/*
 * Wraps native reader structs, and arrays of them, in SafeHandles and reads or writes a struct's
 * fields by marshalling the whole structure at the handle's address. Owned handles free their
 * memory on release: single structs with GLib's free, matching the Malloc and Memdup2 calls here,
 * and arrays with FreeHGlobal, matching AllocHGlobal. Unowned handles wrap memory freed elsewhere.
 * The unowned array handle turns a native array into managed ByteReader objects by copying each
 * element into its own owned handle.
 */
using System;

namespace GstBase.Internal
{
	public abstract class ByteReaderHandle : System.Runtime.InteropServices.SafeHandle
	{
		public override sealed bool IsInvalid
		{
			get { return handle == System.IntPtr.Zero; }
		}

		protected ByteReaderHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
		{
		}

		// Get/Set methods for fields
		public nint GetData()
		{
			// Each accessor checks state first, because marshalling from a zero or released
			// pointer would read invalid memory instead of failing with an exception.
			if (IsClosed || IsInvalid)
			{
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}
			
			var raw = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			return raw.Data;
		}

		public void SetData(nint value)
		{
			if (IsClosed || IsInvalid)
			{
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}
			
			// Setters copy the whole struct out, change one field and write it all back. The false
			// argument tells StructureToPtr not to release anything held by the old contents.
			var raw = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			raw.Data = value;
			System.Runtime.InteropServices.Marshal.StructureToPtr<ByteReaderData>(raw, handle, false);
		}

		public uint GetSize()
		{
			if (IsClosed || IsInvalid)
			{
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}
			
			var raw = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			return raw.Size;
		}

		public void SetSize(uint value)
		{
			if (IsClosed || IsInvalid)
			{
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}
			
			var raw = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			raw.Size = value;
			System.Runtime.InteropServices.Marshal.StructureToPtr<ByteReaderData>(raw, handle, false);
		}

		public uint GetByte()
		{
			if (IsClosed || IsInvalid)
			{
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}
			
			var raw = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			return raw.Byte;
		}

		public void SetByte(uint value)
		{
			if (IsClosed || IsInvalid)
			{
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}
			
			var raw = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			raw.Byte = value;
			System.Runtime.InteropServices.Marshal.StructureToPtr<ByteReaderData>(raw, handle, false);
		}

		/// <summary>
		/// Equality is by address, so an owned and an unowned handle over the same struct compare
		/// equal. GetHashCode uses the same address to stay consistent with it.
		/// </summary>
		public bool Equals(ByteReaderHandle other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;

			return handle.Equals(other.handle);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			return Equals(obj as ByteReaderHandle);
		}

		public override int GetHashCode()
		{
			return handle.GetHashCode();
		}
	}

	public class ByteReaderUnownedHandle : ByteReaderHandle
	{
		static ByteReaderUnownedHandle nullHandle;
		/// <summary>
		/// Lazily built shared instance whose pointer is zero, so it reports IsInvalid and its
		/// accessors throw.
		/// </summary>
		public static ByteReaderUnownedHandle NullHandle => nullHandle ?? (nullHandle = new ByteReaderUnownedHandle());

		internal ByteReaderUnownedHandle() : base(false)
		{
		}

		public ByteReaderUnownedHandle(IntPtr ptr) : base(false)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Produces an independent owned copy of the struct bytes. The Data pointer inside is
		/// copied as a value, so both structs still refer to the same underlying bytes.
		/// </summary>
		public GstBase.Internal.ByteReaderOwnedHandle Copy()
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<ByteReaderData>();
			return new ByteReaderOwnedHandle(GLib.Functions.Memdup2(handle, (UIntPtr) size));
		}

		/// <summary>
		/// Because ownsHandle is false, SafeHandle does not call this on dispose.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			throw new System.Exception("UnownedHandle must not be freed");
		}
	}

	public class ByteReaderOwnedHandle : ByteReaderHandle
	{
		internal ByteReaderOwnedHandle() : base(true)
		{
		}

		public ByteReaderOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Allocates a struct-sized block with GLib's allocator and writes a default-valued struct
		/// into it, giving storage for Init or GetSubReader to fill.
		/// </summary>
		public static ByteReaderOwnedHandle Create()
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<ByteReaderData>();
			var ptr = GLib.Functions.Malloc((UIntPtr) size);
			var data = new ByteReaderData();
			System.Runtime.InteropServices.Marshal.StructureToPtr(data, ptr, false);
			return new ByteReaderOwnedHandle(ptr);
		}

		public void CopyTo(IntPtr ptr)
		{
			var value = System.Runtime.InteropServices.Marshal.PtrToStructure<ByteReaderData>(handle);
			System.Runtime.InteropServices.Marshal.StructureToPtr(value, ptr, false);
		}

		public GstBase.Internal.ByteReaderUnownedHandle UnownedCopy()
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<ByteReaderData>();
			// The duplicate is wrapped unowned, so this handle never frees it.
			return new ByteReaderUnownedHandle(GLib.Functions.Memdup2(handle, (UIntPtr) size));
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}

	public abstract class ByteReaderArrayHandle : System.Runtime.InteropServices.SafeHandle
	{
		public override sealed bool IsInvalid
		{
			get { return handle == System.IntPtr.Zero; }
		}

		protected ByteReaderArrayHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
		{
		}
	}

	public class ByteReaderArrayUnownedHandle : ByteReaderArrayHandle
	{
		static ByteReaderArrayUnownedHandle nullHandle;
		public static ByteReaderArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new ByteReaderArrayUnownedHandle());

		private int length;

		internal ByteReaderArrayUnownedHandle() : base(false)
		{
		}

		public ByteReaderArrayUnownedHandle(IntPtr ptr, int length) : base(false)
		{
			this.length = length;
			SetHandle(ptr);
		}

		public GstBase.ByteReader[] ToArray(int length) => ToNullableArray(length) ?? throw new System.InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Elements are read at a stride of the struct size S, so for length 3 they come from
		/// handle, handle + S and handle + 2S.
		/// </summary>
		public GstBase.ByteReader[] ToNullableArray(int length)
		{
			if (IsInvalid)
			{
				return null;
			}

			var ret = new GstBase.ByteReader[length];
			var ptr = handle;
			for (var i = 0; i < length; i++)
			{
				// Each element is duplicated into an owned handle, so the returned objects do not
				// depend on the array's own memory.
				var handle = new GstBase.Internal.ByteReaderUnownedHandle(ptr).Copy();
				ret[i] = new GstBase.ByteReader(handle);
				ptr += System.Runtime.InteropServices.Marshal.SizeOf<GstBase.Internal.ByteReaderData>();
			}

			return ret;
		}

		protected override bool ReleaseHandle()
		{
			throw new System.Exception("UnownedHandle must not be freed");
		}
	}

	public class ByteReaderArrayOwnedHandle : ByteReaderArrayHandle
	{
		ByteReaderArrayOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		public static ByteReaderArrayOwnedHandle Create(GstBase.ByteReader[] data)
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<GstBase.Internal.ByteReaderData>();
			// The block holds data.Length structs back to back. It is released with FreeHGlobal,
			// so it must never be passed to GLib's free.
			var ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size * data.Length);
			var structPtr = ptr;
			for (var i = 0; i < data.Length; i++)
			{
				// Only struct bytes are copied, so each element's Data pointer still refers to the
				// same bytes as the source reader.
				var value = System.Runtime.InteropServices.Marshal.PtrToStructure<GstBase.Internal.ByteReaderData>(data[i].Handle.DangerousGetHandle());
				System.Runtime.InteropServices.Marshal.StructureToPtr(value, structPtr, false);
				structPtr += size;
			}
			return new ByteReaderArrayOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			System.Runtime.InteropServices.Marshal.FreeHGlobal(handle);
			return true;
		}
	}
}
