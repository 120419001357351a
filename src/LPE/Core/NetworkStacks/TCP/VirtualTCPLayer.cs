using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using log4net;
using QuataNex.Common.Ticks;

namespace QuataNex.LPE.Core.NetworkStacks.TCP
{
    /// <summary>
    /// Handles TCP for one network stack. Received packets are queued from any thread and only
    /// processed inside Tick, under the same lock that guards the connection and listener lists.
    /// </summary>
    public class VirtualTCPLayer : IVirtualNetworkLayer, ITick
    {
        /// <summary>
        /// The network stack that controls this layer
        /// </summary>
        private readonly IVirtualNetworkStack networkStack;

        IVirtualNetworkStack IVirtualNetworkLayer.NetworkStack => networkStack;

        /// <summary>
        /// The network stack that controls this layer
        /// </summary>
        internal IVirtualNetworkStack NetworkStack => networkStack;

        static public ILog Log = LogManager.GetLogger("TCP", "TCP Layer");

        private Random Random = new Random();

        /// <summary>
        /// List of managed connections
        /// </summary>
        private List<VirtualTCPConnection> connections;

        /// <summary>
        /// List of managed listening connections
        /// </summary>
        private List<VirtualTCPListener> passiveOpenings;

        private ConcurrentQueue<ReceivedTcpPacket> recievedPacketQueue = new ConcurrentQueue<ReceivedTcpPacket>();

        public VirtualTCPLayer(IVirtualNetworkStack NetworkStack)
        {
            networkStack = NetworkStack;
            connections = new List<VirtualTCPConnection>();
            passiveOpenings = new List<VirtualTCPListener>();
            Log.Debug($"New TCP Layer initialised for {NetworkStack.MAC} - {NetworkStack.IPv4Address}");
        }

        public void Tick(long tick)
        {
            lock (this)
            {
                // Stopped listeners and closed connections are pruned before packets are handled,
                // so nothing is routed to an object that has already finished.
                passiveOpenings.RemoveAll(l => l.State == VirtualTCPListener.ListenerState.Stopped);

                connections.RemoveAll(c => c.State == TcpState.Closed);

                // The queue is drained completely on every tick, so packets are handled in the
                // order they arrived and before any connection timers run.
                while (recievedPacketQueue.TryDequeue(out ReceivedTcpPacket received) == true)
                    ProcessReceivedPacketFromQueue(received);

                foreach (var connection in connections)
                    connection.Tick(tick);

                foreach (var passiveOpening in passiveOpenings)
                    passiveOpening.Tick(tick);
            }
        }

        private void NewConnectionReady(VirtualTCPConnection conn)
        {
            lock (this)
            {
                Log.Debug($"is now managing connection: {conn.LocalIPEndpoint} <-> {conn.RemoteIPEndpoint}");
                connections.Add(conn);
            }
        }

        /// <summary>
        /// Opens a listener on a specified local ip/end point.
        /// E.g. localhost would be IPAddress.Loopback whereas listening on all
        /// local IPs on port 1234 would be new IPEndpoint( IPAddress.Any, 1234 )
        /// This function should also ensure that it doesn't conflict with any current binding.
        /// </summary>
        /// <param name="localEndPoint"></param>
        /// <returns></returns>
        public VirtualTCPListener OpenListening(IPEndPoint localEndPoint)
        {
            // Any listener already on this port with the Any address is stopped first. A listener
            // bound to a specific address is not matched by this call.
            StopListening(localEndPoint.Port);

            VirtualTCPListener newListener = new VirtualTCPListener(this, localEndPoint);
            lock (this)
                passiveOpenings.Add(newListener);
            newListener.OnConnectionReady += NewConnectionReady;
            Log.Debug($"{NetworkStack.MAC} - {NetworkStack.IPv4Address} Listener opened for port {localEndPoint.Port}.");
            return newListener;
        }

        public VirtualTCPListener OpenListening(int port)
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, port);
            return OpenListening(ep);
        }

        public void StopListening(IPEndPoint localEndPoint)
        {
            lock (this)
                passiveOpenings.Where(x => x.LocalIPEndPoint.Equals(localEndPoint)).ToList().ForEach(x => x.Stop());
        }

        public void StopListening(int port)
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, port);
            StopListening(ep);
        }

        /// <summary>
        /// Opens a connection to a remote IP/end point.
        /// Connection should be attempted immediately and return without waiting for the connection to complete.
        /// The caller should check the returned connection <see cref="VirtualTCPConnection.IsConnected"/> to determine
        /// when the connection is ready for use.
        /// </summary>
        /// <param name="remoteEndPoint"></param>
        /// <param name="remoteMac"></param>
        /// <returns></returns>
        public VirtualTCPConnection OpenConnection(IPEndPoint remoteEndPoint, PhysicalAddress remoteMac)
        {
            lock (this)
            {
                VirtualTCPConnection check = connections.Where(c => c.RemoteIPEndpoint.Equals(remoteEndPoint)).FirstOrDefault();
                // An existing connection to the same remote endpoint is reused unless it is closed
                // or closing down. A connection in a state such as SynSent is returned as is, and
                // the caller still has to wait for IsConnected.
                if (check != null && check.State != TcpState.Closed && check.State != TcpState.Closing && check.State != TcpState.TimeWait && check.State != TcpState.FinWait1 && check.State != TcpState.FinWait2
                    && check.State != TcpState.CloseWait && check.State != TcpState.LastAck)
                {
                    return check;
                }

                // The source address is always this stack's IPv4 address. The source port is a random
                // unused port from the ephemeral range.
                IPEndPoint localEndpoint = new IPEndPoint(networkStack.IPv4Address, GetEphemeralPort());
                // The 10000 passed here matches the value the listener uses when it creates its
                // connections.
                VirtualTCPConnection conn = new VirtualTCPConnection(this, localEndpoint, remoteEndPoint, remoteMac, 10000);
                // Added under the lock: with a known MAC the constructor sends the SYN, and Tick
                // must find the connection when the SYN-ACK comes back.
                connections.Add(conn);
                return conn;
            }
        }

        private bool IsPortInUse(int port)
        {
            lock (this)
            {
                if (passiveOpenings.Any(listener => listener.LocalIPEndPoint.Port == port))
                    return true;
                if (connections.Any(connection => connection.LocalIPEndpoint.Port == port))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Queue a received packet to process during the next tick.
        /// </summary>
        /// <param name="received"></param>
        public void OnReceivePacket(ReceivedTcpPacket received)
        {
            recievedPacketQueue.Enqueue(received);
            networkStack.TriggerTickNow();
        }


        /// <summary>
        /// The order matters. A packet goes first to a connection whose four-part endpoint matches
        /// exactly, then to a matching listener, and is otherwise rejected with a reset.
        /// </summary>
        public void ProcessReceivedPacketFromQueue(ReceivedTcpPacket received)
        {
            VirtualTCPConnection passingConn = null;
            foreach (var conn in connections)
            {
                if (conn.CanReceiveData == true)
                {
                    if (received.srcPort == conn.RemoteIPEndpoint.Port &&
                        received.dstPort == conn.LocalIPEndpoint.Port &&
                        received.srcIPAddress.Equals(conn.RemoteIPEndpoint.Address) &&
                        received.dstIPAddress.Equals(conn.LocalIPEndpoint.Address))
                    {
                        passingConn = conn;
                        break;
                    }
                }
            }

            if (passingConn != null)
            {
                passingConn.OnReceivePacket(received);
                return;
            }

            // A stray reset is dropped without any reply, so two sides that both find no
            // connection never answer each other's resets.
            if (received.TcpPacket.Reset)
                return;

            foreach (var listener in passiveOpenings.Where(l => l.LocalIPEndPoint.Port == received.dstPort))
            {
                // A listener on IPAddress.Any accepts packets for any destination address;
                // otherwise the destination address must match exactly. If the first matching
                // listener refuses the packet, the loop stops and the packet is rejected instead
                // of being offered to another listener.
                if (listener.LocalIPEndPoint.Address.Equals(IPAddress.Any) || listener.LocalIPEndPoint.Address.Equals(received.dstIPAddress))
                {
                    if (!listener.ProcessReceivedPacket(received))
                        break;
                    return;
                }
            }

            RejectConnectionAttempt(received);
        }

        private TransmitTcpPacket InitialiseReply(ReceivedTcpPacket receivedTcpPacket)
        {
            return new TransmitTcpPacket()
            {
                DstIP = receivedTcpPacket.srcIPAddress,
                DstMac = receivedTcpPacket.srcMacAddress,
                DstPort = receivedTcpPacket.srcPort,
                SrcIP = networkStack.IPv4Address,
                SrcMac = networkStack.MAC,
                SrcPort = receivedTcpPacket.dstPort
            };
        }


        private void RejectConnectionAttempt(ReceivedTcpPacket received)
        {
            // If the incoming segment carries an ACK, the reset uses that acknowledgment number as
            // its sequence number and does not set ACK itself.
            if (received.TcpPacket.Acknowledgment)
            {
                TransmitTcpPacket ackPacket = InitialiseReply(received);
                ackPacket.Reset = true;
                ackPacket.SequenceNumber = received.TcpPacket.AcknowledgmentNumber;
                NetworkProcessor.QueueTransmitPacket(new TransmitPacket[] { ackPacket });
            }
            else
            {
                // If there is no ACK, the reset has sequence 0 and acknowledges the whole segment,
                // SYN and FIN counting one each. For example, sequence 1000 with 20 payload bytes
                // gives acknowledgment 1020, and the addition wraps at 2^32.
                TransmitTcpPacket send = InitialiseReply(received);
                send.SequenceNumber = 0;
                send.AcknowledgmentNumber = received.TcpPacket.SequenceNumber + received.TCPPayloadLength
                    + (received.TcpPacket.Synchronize ? 1u : 0u) + (received.TcpPacket.Finished ? 1u : 0u);
                send.Reset = true;
                send.Acknowledgment = true;
                NetworkProcessor.QueueTransmitPacket(new TransmitPacket[] { send });
            }
        }

        private ushort GetEphemeralPort()
        {
            bool invalid = true;
            ushort eph = 0;
            while (invalid)
            {
                // Random.Next has an exclusive upper bound, so ports run from 49152 to 65534 and
                // 65535 is never chosen. If every port in that range is taken, this loop never
                // ends.
                eph = (ushort)Random.Next(49152, 65535);
                invalid = IsPortInUse(eph);
            }
            return eph;
        }
    }

    /// <summary>
    /// Comparisons of sequence numbers that wrap around.
    /// </summary>
    internal static class UIntExtentions
    {
        /// <summary>
        /// Comparison uses the wrapping difference. A is less than B when B is 1 to 2^31-1 ahead.
        /// For example, 0xFFFFFFF0 is less than 0x10, because the difference is 0x20.
        /// </summary>
        public static bool LessThan(this uint A, uint B)
        {
            uint difference = B - A;
            // Two values exactly 2^31 apart are neither less nor greater than each other.
            return difference > 0 && difference < 0x80000000u;
        }

        public static bool GreaterThan(this uint A, uint B)
        {
            return B.LessThan(A);
        }

        public static bool LessThanOrEqual(this uint A, uint B)
        {
            return A == B || A.LessThan(B);
        }

        public static bool GreaterThanOrEqual(this uint A, uint B)
        {
            return B.LessThanOrEqual(A);
        }
    }
}
