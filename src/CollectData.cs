/*
 * Wraps a native per-pad record used by collect pads, exposes its position field and compares
 * wrappers by handle.
 */
using System;
using static GstBase.Constants;

namespace GstBase
{
    public sealed class CollectData
    {
        public GstBase.Internal.CollectDataOwnedHandle Handle { get; }

        public CollectData(GstBase.Internal.CollectDataOwnedHandle handle)
        {
            Handle = handle;
        }

        public CollectData() : this(GstBase.Internal.CollectDataOwnedHandle.Create())
        {
        }

        /// <summary>
        /// Reads and writes the record's position directly through the handle, with no checks here.
        /// </summary>
        public uint Pos { get { return Handle.GetPos(); } set { Handle.SetPos(value); } }

        /// <summary>
        /// Wrappers over equal handles compare equal, and the hash comes from the handle to match.
        /// </summary>
        public bool Equals(CollectData other)
        {
            if (other is null)
                return false;
            
            if (ReferenceEquals(this, other))
                return true;

            return Handle.Equals(other.Handle);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj is CollectData other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
