/*
 * Managed wrapper that only carries an owned native bit reader handle.
 */
namespace GstBase
{
    public sealed class BitReader
    {
        public GstBase.Internal.BitReaderOwnedHandle Handle { get; }

        public BitReader(GstBase.Internal.BitReaderOwnedHandle handle)
        {
            Handle = handle;
        }
    }
}
