/*
 * Holds an owned handle to a base sink class structure. The parameterless constructor allocates a
 * new handle through Create. Equality and hashing both defer to the handle, so two wrappers over
 * equal handles compare equal and hash alike.
 */
using System;

namespace GstBase
{
    public sealed class BaseSinkClass
    {
        private GstBase.Internal.BaseSinkClassOwnedHandle _handle;
        public GstBase.Internal.BaseSinkClassOwnedHandle Handle => _handle;
        public BaseSinkClass(GstBase.Internal.BaseSinkClassOwnedHandle handle)
        {
            _handle = handle;
        }

        public BaseSinkClass() : this(GstBase.Internal.BaseSinkClassOwnedHandle.Create())
        {
        }

        /// <summary>
        /// Null is unequal and the same instance is equal; otherwise the handles decide.
        /// </summary>
        public bool Equals(BaseSinkClass other)
        {
            if(other == null)
            {
                return false;
            }
            
            if(ReferenceEquals(this, other))
            {
                return true;
            }
            
            return Handle.Equals(other.Handle);
        }

        /// <summary>
        /// A reference match returns at once; anything that is not a BaseSinkClass becomes null
        /// through the as cast and compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            
            return Equals(obj as BaseSinkClass);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
