/*
 * Handles for the native collect pads object, its class struct and its private struct. The object
 * handle derives from ObjectHandle rather than ElementHandle and is built by For<T>. The class
 * handle is allocated by Create with GLib's Malloc and released with Free, and the private handle
 * only wraps an existing pointer. Class and private handles compare and hash by raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace GstBase.Internal {
	public class CollectPadsHandle : Gst.Internal.ObjectHandle {
		public CollectPadsHandle(IntPtr handle, bool ownsHandle) : base (handle, ownsHandle) {}

		public static CollectPadsHandle For<T>(GObject.ConstructArgument[] constructArguments) where T : GObject.GTypeProvider
		{
			// T's GType picks the concrete native type, and the handle then owns the new
			// reference.
			var ptr = GObject.Internal.Object.NewWithProperties(T.GetGType(), constructArguments);
			return new CollectPadsHandle(ptr, true);
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 216)]
	public struct CollectPadsClassData
	{
	}

	public abstract class CollectPadsClassHandle : SafeHandle {
		public override sealed bool IsInvalid { get { return handle == IntPtr.Zero; } }

		protected CollectPadsClassHandle(bool ownsHandle) : base (IntPtr.Zero, ownsHandle) {}

		public bool Equals (CollectPadsClassHandle other)
		{
			if (other == null) return false;
			if (ReferenceEquals (this, other)) return true;
			return handle.Equals (other.handle);
		}

		public override bool Equals (object obj)
		{
			// Unequal references fall to the typed overload, where as turns other types into null
			// and thus false.
			if (!ReferenceEquals (this, obj))
				return Equals (obj as CollectPadsClassHandle);

			return true;
		}

		public override int GetHashCode ()
		{
			return handle.GetHashCode ();
		}
	}

	public class CollectPadsClassOwnedHandle : CollectPadsClassHandle {
		/// <summary>
		/// Leaves the pointer zero, so IsInvalid is true until SetHandle runs.
		/// </summary>
		internal CollectPadsClassOwnedHandle() : base (true) {}

		public CollectPadsClassOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}

		public static CollectPadsClassOwnedHandle Create ()
		{
			// Allocates the declared struct size through GLib so that ReleaseHandle can free it
			// with the matching GLib call.
			var ptr = GLib.Functions.Malloc ((UIntPtr)Marshal.SizeOf<CollectPadsClassData> ());
			// fDeleteOld is false since the block is fresh.
			Marshal.StructureToPtr (new CollectPadsClassData(), ptr, false);
			return new CollectPadsClassOwnedHandle (ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public abstract class CollectPadsPrivateHandle : SafeHandle {
		public override sealed bool IsInvalid { get { return handle == IntPtr.Zero; } }

		protected CollectPadsPrivateHandle(bool ownsHandle) : base (IntPtr.Zero, ownsHandle) {}

		public bool Equals (CollectPadsPrivateHandle other)
		{
			if (other == null) return false;
			if (ReferenceEquals (this, other)) return true;
			return handle.Equals (other.handle);
		}

		public override bool Equals (object obj)
		{
			if (!ReferenceEquals (this, obj))
				return Equals (obj as CollectPadsPrivateHandle);

			return true;
		}

		public override int GetHashCode ()
		{
			return handle.GetHashCode ();
		}
	}

	/// <summary>
	/// The struct is opaque, so this handle exposes no field accessors and only passes the pointer
	/// through.
	/// </summary>
	public class CollectPadsPrivateOwnedHandle : CollectPadsPrivateHandle {
		/// <summary>
		/// The pointer stays zero until SetHandle runs, so the handle reads as invalid.
		/// </summary>
		internal CollectPadsPrivateOwnedHandle() : base (true) {}

		public CollectPadsPrivateOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}

		protected override bool ReleaseHandle()
		{
			throw new NotSupportedException("Can't free this handle");
		}
	}
}
