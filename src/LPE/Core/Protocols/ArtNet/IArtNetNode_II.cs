/*
 * Contract reporting whether an Art-Net node supports configuration through a web page.
 */
using QuataNex.LPE.Core.NetworkStacks;

namespace QuataNex.LPE.Core.Protocols.ArtNet {
    public interface IArtNetNode_II {
        bool SupportWebPageConfig { get; }
    }
}
