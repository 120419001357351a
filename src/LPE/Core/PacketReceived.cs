/*
 * Delegate type for handlers that are called with a single received packet.
 */
using log4net;
using QuataNex.Common;
using QuataNex.LPE.Core.NetworkStacks;

namespace QuataNex.LPE.Core {
    public delegate void PacketReceivedDelegate(ReceivedPacket packet);
}
