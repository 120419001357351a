/*
 * Root layer vectors; ReadRootLayer returns null for sACN_EXTENDED and for unlisted values.
 */
namespace QuataNex.Common.Protocols.E117
{
    public enum RootLayerPduVectors : uint
    {
        sACN = 0x00000004,
        RPT = 0x00000005,
        sACN_EXTENDED = 0x00000008,
        BROKER = 0x00000009,
        LLRP = 0x0000000A,
        EPT = 0x0000000B,
    }
}
