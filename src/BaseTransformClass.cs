/*
 * Wraps a handle to a native transform class struct and defines equality and hashing through that
 * handle, so separate wrappers around equal handles compare equal and hash alike.
 */
using System;

namespace GstBase
{
    public sealed class BaseTransformClass
    {
        private GstBase.Internal.BaseTransformClassOwnedHandle _handle;
        public GstBase.Internal.BaseTransformClassOwnedHandle Handle => _handle;
        public BaseTransformClass(GstBase.Internal.BaseTransformClassOwnedHandle handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Wraps a fresh handle obtained from BaseTransformClassOwnedHandle.Create.
        /// </summary>
        public BaseTransformClass() : this(GstBase.Internal.BaseTransformClassOwnedHandle.Create())
        {
        }

        public bool Equals(BaseTransformClass other)
        {
            // BaseTransformClass defines no == operator, so this is a plain reference check
            // against null.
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

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            
            // For a null or differently typed obj, as gives null and the typed overload returns
            // false.
            return Equals(obj as BaseTransformClass);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
