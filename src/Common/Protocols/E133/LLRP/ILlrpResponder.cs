/*
 * Marker for LLRP responders, adding no members beyond those of ICid.
 */
using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.LLRP
{
    public interface ILlrpResponder : ICid
    {
    }
}
