/*
 * Accepts inbound TCP connections for one local endpoint. The TCP layer delivers segments to
 * ProcessReceivedPacket: a segment that matches a tracked connection goes to that connection, an
 * unmatched SYN creates a new connection, and anything else returns false. While Listening, Tick
 * advances every tracked connection and moves those whose handshake has finished from SYNQueue to
 * AcceptQueue. It then pairs them with AcceptAsync waiters, drops each handed-out connection from
 * tracking and raises OnConnectionReady. Start must come before packets or accept calls, and Stop
 * rejects unaccepted connections and cancels waiters. The queues and lists are changed under
 * lock(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using log4net;
using QuataNex.Common.Ticks;

namespace QuataNex.LPE.Core.NetworkStacks.TCP
{
    /// <summary>
    /// The listener works by allowing a connection to complete it's handshake, then promoting it for acceptance.
    /// </summary>
    public class VirtualTCPListener : ITick
    {
        static public ILog Log = LogManager.GetLogger("TCP", "TCP Listener");

        public enum ListenerState
        {
            Created,
            Listening,
            Stopping,
            Stopped
        }

        public IPEndPoint LocalIPEndPoint { get; }

        public ListenerState State { get; private set; }

        private int maxPendingConnections;
        private int curentPendingConnections;

        private VirtualTCPLayer tcpLayer;

        /// <summary>
        /// Holds connections whose handshake has not yet completed; Tick promotes them once
        /// IsConnected becomes true.
        /// </summary>
        private List<VirtualTCPConnection> SYNQueue = new List<VirtualTCPConnection>();
        /// <summary>
        /// Holds connections whose handshake is complete and that have not yet been handed to an
        /// accept waiter.
        /// </summary>
        private Queue<VirtualTCPConnection> AcceptQueue = new Queue<VirtualTCPConnection>();

        /// <summary>
        /// Holds every connection the listener still routes segments to, whether in SYNQueue or
        /// AcceptQueue; a connection leaves this list when it is handed out.
        /// </summary>
        private List<VirtualTCPConnection> connections = new List<VirtualTCPConnection>();

        internal delegate void OnConnectionReadyDelegate(VirtualTCPConnection connection);
        /// <summary>
        /// Raised for each connection just before it is handed to a waiter. Stop clears all
        /// subscribers.
        /// </summary>
        internal event OnConnectionReadyDelegate OnConnectionReady;

        /// <summary>
        /// Holds waiters from accept calls, which Tick completes in first-in, first-out order.
        /// </summary>
        private Queue<TaskCompletionSource<VirtualTCPConnection>> pendingAcceptQueue = new Queue<TaskCompletionSource<VirtualTCPConnection>>();

        public VirtualTCPListener(VirtualTCPLayer tcpLayer, IPEndPoint localEndPoint)
        {
            LocalIPEndPoint = localEndPoint;
            this.tcpLayer = tcpLayer;
            State = ListenerState.Created;
        }

        /// <summary>
        /// Wait for an incoming connection.  This should return a connection after a remote
        /// address managed to connect to our local IP.
        /// </summary>
        /// <returns></returns>
        [System.Obsolete("Use async instead", true)]
        public VirtualTCPConnection Accept()
        {
            // Because the Obsolete attribute is set as an error, calls to this method do not
            // compile. The method blocks the calling thread on Task.Wait until Tick completes the
            // waiter, and a cancelled waiter surfaces as an AggregateException.
            if (State == ListenerState.Created)
                throw new InvalidOperationException("Can not accept a connection before starting to listen");

            lock (this)
            {
                if (Pending)
                {
                    VirtualTCPConnection conn = AcceptQueue.Dequeue();
                    connections.Remove(conn);
                    OnConnectionReady(conn);
                    Pending = AcceptQueue.Any();
                    return conn;
                }
            }

            TaskCompletionSource<VirtualTCPConnection> newPending = new TaskCompletionSource<VirtualTCPConnection>();
            lock (this)
            {
                if (State == ListenerState.Stopping || State == ListenerState.Stopped)
                    newPending.TrySetCanceled();
                else
                    pendingAcceptQueue.Enqueue(newPending);
            }

            newPending.Task.Wait();

            return newPending.Task.Result;
        }

        public Task<VirtualTCPConnection> AcceptAsync()
        {
            // Only Created throws. A Stopping or Stopped listener returns a task that is already
            // cancelled.
            if (State == ListenerState.Created)
                throw new InvalidOperationException("Can not accept a connection before starting to listen");

            TaskCompletionSource<VirtualTCPConnection> newPending = new TaskCompletionSource<VirtualTCPConnection>();
            // The queue is locked here. Waiters are completed in first-in, first-out order by
            // Tick, and only while the listener is Listening. A waiter added after stop is cancelled.
            lock (this)
            {
                if (State == ListenerState.Stopping || State == ListenerState.Stopped)
                    newPending.TrySetCanceled();
                else
                    pendingAcceptQueue.Enqueue(newPending);
            }

            return newPending.Task;
        }

        private VirtualTCPConnection CreateConnection(ReceivedTcpPacket received)
        {
            VirtualTCPConnection conn = new VirtualTCPConnection(tcpLayer, this, received, 10000);
            lock (this)
            {
                // The connection is added to both lists: SYNQueue follows its handshake, and
                // connections lets later segments from the same peer reach it.
                SYNQueue.Add(conn);
                connections.Add(conn);
            }
            return conn;
        }

        private void MoveFromSYNtoAccept(VirtualTCPConnection conn)
        {
            lock (this)
            {
                SYNQueue.Remove(conn);
                AcceptQueue.Enqueue(conn);

                // Tick's hand-out loop relies on Pending matching whether AcceptQueue has items.
                Pending = AcceptQueue.Any();
            }
        }

        public void Start()
        {
            // With no argument the backlog is 1024.
            Start(1024);
        }

        public void Start(int MaxPendingConnections)
        {
            maxPendingConnections = MaxPendingConnections;

            State = ListenerState.Listening;

            Log.Debug($"{tcpLayer.NetworkStack.MAC} - {tcpLayer.NetworkStack.IPv4Address} Started listening on port {LocalIPEndPoint.Port}.");
        }

        public void Stop()
        {
            // Stopping is set first so that accept calls made during cleanup are cancelled instead
            // of queued.
            State = ListenerState.Stopping;

            // unsubscribe from all events here
            OnConnectionReady = null;

            lock (this)
            {
                // clean up any connections in the queues
                foreach (var conn in SYNQueue)
                {
                    connections.Remove(conn);
                    // Each half-open connection is rejected and removed from routing.
                    conn.RejectHalfOpenConnection();
                }

                SYNQueue.Clear();

                // Connections that completed their handshake but were never accepted are rejected
                // in the same way.
                if (AcceptQueue.Count > 0)
                {
                    VirtualTCPConnection conn = AcceptQueue.Dequeue();
                    while (conn != null)
                    {
                        connections.Remove(conn);
                        conn.RejectHalfOpenConnection();
                        if (AcceptQueue.Count > 0)
                            conn = AcceptQueue.Dequeue();
                        else
                            conn = null;
                    }
                }

                // Every outstanding waiter is cancelled; code awaiting it gets a
                // TaskCanceledException.
                while (pendingAcceptQueue.Count > 0)
                    pendingAcceptQueue.Dequeue().TrySetCanceled();
            }

            Log.Debug($"{tcpLayer.NetworkStack.MAC} - {tcpLayer.NetworkStack.IPv4Address} - {LocalIPEndPoint.Port} Listener stopped.");
            // Stopped is set only after cleanup has finished.
            State = ListenerState.Stopped;
        }

        internal bool ProcessReceivedPacket(ReceivedTcpPacket received)
        {
            // The TCP layer must deliver segments only while the listener is Listening; both
            // branches throw.
            if (State == ListenerState.Created)
                throw new InvalidOperationException("The TCP Layer should not have sent a packet to listener that has not yet started listening.");
            if (State == ListenerState.Stopped || State == ListenerState.Stopping)
                throw new InvalidOperationException("The TCP Layer should not have sent a packet to listener that has stopped listening.");


            lock (this)
            {
                // The first connection whose endpoints match takes the segment.
                foreach (var conn in connections)
                {
                    if (conn?.CheckEndPoints(received) == true)
                    {
                        conn.OnReceivePacket(received);
                        return true;
                    }
                }
            }

            // An unmatched ACK has no connection to go to. This check runs before the SYN test, so
            // an unmatched SYN+ACK also returns false.
            if (received.TcpPacket.Acknowledgment)
            {
                Log.Warn($"{tcpLayer.NetworkStack.MAC} - {tcpLayer.NetworkStack.IPv4Address} - {LocalIPEndPoint.Port} Received an ACK. IP ID:0x{received.ipHeader.Id:x4}");
                return false;
            }
            if (received.TcpPacket.Synchronize)
            {
                Log.Debug($"{tcpLayer.NetworkStack.MAC} - {tcpLayer.NetworkStack.IPv4Address} - {LocalIPEndPoint.Port} creating connection for {received.dstIPAddress}.");
                CreateConnection(received);
                return true;
            }

            // An unmatched segment with neither flag, such as a bare FIN or RST, is refused.
            return false;
        }

        public bool Pending { get; set; }
        public void Tick(long tick)
        {
            switch (State)
            {
                case ListenerState.Listening:
                    // The loop runs over a copy, so connections may change while each connection
                    // ticks.
                    foreach (var conn in connections.ToList())
                    {
                        conn.Tick(tick);
                    }
                    foreach (var conn in SYNQueue.ToList())
                    {
                        // A connection is promoted once its handshake reports it as connected.
                        if (conn.IsConnected)
                            MoveFromSYNtoAccept(conn);
                    }

                    // Waiters are paired with completed connections one for one. Waiters left over
                    // stay queued for later ticks, and if the listener stops they are
                    // cancelled.
                    lock (this)
                    {
                        // The loop stops at whichever runs out first. With three waiters and one
                        // ready connection, the first waiter gets it, Pending becomes false, and
                        // two waiters stay queued.
                        while (pendingAcceptQueue.Count > 0 && Pending)
                        {
                            TaskCompletionSource<VirtualTCPConnection> source = pendingAcceptQueue.Dequeue();

                            VirtualTCPConnection conn = AcceptQueue.Dequeue();
                            // Once removed, the connection is no longer matched by
                            // ProcessReceivedPacket.
                            connections.Remove(conn);
                            // The event fires before the waiter's task is completed.
                            OnConnectionReady(conn);
                            source.SetResult(conn);
                            Pending = AcceptQueue.Count > 0;
                        }
                    }
                    break;
                // Connections are not ticked in the other states, so handshakes pause until
                // Listening.
                case ListenerState.Created:
                case ListenerState.Stopping:
                case ListenerState.Stopped:
                default:
                    break;
            }
        }
    }
}
