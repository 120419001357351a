/*
 * Contract for a layer that exposes a virtual network stack.
 */
using log4net;

namespace QuataNex.LPE.Core.NetworkStacks {
    public interface IVirtualNetworkLayer {
        IVirtualNetworkStack NetworkStack { get; }
    }
}
