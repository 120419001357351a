/*
 * Node contract: packet counters plus a device index and connection state.
 */
using QuataNex.Common;

namespace QuataNex.LPE.Core {
    public interface INode : IPacketCounters
    {
        int DeviceIndex { get; }
        bool IsConnected { get; }
    }
}
