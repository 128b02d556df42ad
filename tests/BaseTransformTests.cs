/*
 * Checks reference ownership of the BaseTransform handle types on an identity element. An owned
 * handle holds its reference through garbage collection until disposed, and the private handle
 * types throw on every copy request.
 */
using System;
using GstBase.Internal;

namespace GstBase.Tests
{
    public class BaseTransformTests
    {
        [Fact]
        public void HandleKeepsElementUntilDisposed()
        {
            var element = Gst.Internal.ElementFactory.Make("identity", null);
            // The owned handle takes over the reference from Make. The extra ref below keeps the
            // element alive after Dispose, so the drop can be counted.
            var handle = new BaseTransformHandle(element, true);
            Native.gst_object_ref(element);
            Assert.Equal(2, Native.RefCount(element));

            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(2, Native.RefCount(element));
            // Keeps the handle reachable through the collection, so the count staying at 2 shows
            // that no finalizer released it early.
            GC.KeepAlive(handle);

            handle.Dispose();
            Assert.Equal(1, Native.RefCount(element));
            Native.gst_object_unref(element);
        }

        [Fact]
        public void PrivateHandlesRefuseCopies()
        {
            var unowned = BaseTransformPrivateUnownedHandle.NullHandle;
            Assert.Throws<NotSupportedException>(() => unowned.OwnedCopy());
            Assert.Throws<NotSupportedException>(() => unowned.UnownedCopy());
            Assert.Throws<NotSupportedException>(() => BaseTransformPrivateOwnedHandle.FromUnowned(nint.Zero));
        }
    }
}
