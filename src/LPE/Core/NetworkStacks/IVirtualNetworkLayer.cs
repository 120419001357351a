using log4net;
using QuataNex.LPE.Core.UdpSockets;

namespace QuataNex.LPE.Core.NetworkStacks {
    /// <summary>
    /// A layer that knows the stack it belongs to.
    /// </summary>
    public interface IVirtualNetworkLayer {
        IVirtualNetworkStack NetworkStack { get; }
    }
}
