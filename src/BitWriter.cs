/*
 * Managed wrapper that only carries an owned native bit writer handle.
 */
namespace GstBase
{
    public sealed class BitWriter
    {
        public GstBase.Internal.BitWriterOwnedHandle Handle { get; }

        public BitWriter(GstBase.Internal.BitWriterOwnedHandle handle)
        {
            Handle = handle;
        }
    }
}
