/*
 * Base handle for the opaque collect data private struct: a zero pointer is invalid, and equality
 * and hashing use the raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace GstBase.Internal {
	public abstract class CollectDataPrivateHandle : SafeHandle {
		public override sealed bool IsInvalid { get { return handle == IntPtr.Zero; } }

		protected CollectDataPrivateHandle(bool ownsHandle) : base (IntPtr.Zero, ownsHandle) {}

		public bool Equals (CollectDataPrivateHandle other)
		{
			if (other == null) return false;
			if (ReferenceEquals (this, other)) return true;
			return handle.Equals (other.handle);
		}

		public override bool Equals (object obj)
		{
			// Any other reference goes through the typed overload; as turns non-matching types
			// into null, which returns false.
			if (!ReferenceEquals (this, obj))
				return Equals (obj as CollectDataPrivateHandle);

			return true;
		}

		public override int GetHashCode ()
		{
			return handle.GetHashCode ();
		}
	}
}
