using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.Protocols.ArtNet.Calbacks;
using QuataNex.LPE.Core.Protocols.ArtNet.Packets;

namespace QuataNex.LPE.Core.Protocols.ArtNet {
    /// <summary>
    /// Art-Net node features, which at present cover only web page configuration.
    /// </summary>
    public interface IArtNetNode_II {
        bool SupportWebPageConfig { get; }
    }
}
