/*
 * Runs one TCP connection as a state machine over the send and receive sequence values held in its
 * fields. It is built either from an incoming segment, starting in Listen and passing that segment
 * straight to the Listen handling, or from explicit endpoints, sending its own SYN at once or,
 * when ARP has not yet supplied the remote MAC, from Tick once the lookup completes. Incoming
 * segments go through OnReceivePacket and ProcessPacket, which dispatch on State, update the SND
 * and RCV values, write accepted payload into a circular receive buffer and reply with ACK or RST
 * segments. Data and FINs queued by Send and Close are cut into segments by Tick within the peer's
 * window and kept for retransmission until acknowledged. Tick also runs the idle, retransmission
 * and TIME-WAIT timers. Tick, ProcessPacket, Close, RejectHalfOpenConnection and the enqueue in
 * Send all take lock(this) around the shared queues and sequence values.
 */
using QuataNex.Common;
using QuataNex.Common.Ticks;
using QuataNex.Common.DataManipulation;
using PacketDotNet;
using PacketDotNet.Tcp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading.Tasks;
using log4net;

namespace QuataNex.LPE.Core.NetworkStacks.TCP
{
    /// <summary>
    /// Driven by periodic Tick calls for sending and timers, and by OnReceivePacket for each
    /// inbound segment that CheckEndPoints matched to this connection's four endpoints.
    /// </summary>
    public class VirtualTCPConnection : ITick
    {

        /// <summary>
        /// One cryptographic generator is shared by every connection. GenearteISS draws each
        /// connection's initial send sequence number from it, so new connections do not start at
        /// predictable sequence numbers.
        /// </summary>
        private static RandomNumberGenerator ISSRandomGenerator = RandomNumberGenerator.Create();


        /// <summary>
        /// Base period of retransmissionTimeout. Every time it elapses, Tick resends the oldest
        /// unacknowledged segment and restarts the timer with the same period.
        /// </summary>
        private const int RetransmissionDelay = 1000; //Milliseconds
        /// <summary>
        /// Two minutes in milliseconds. timeWaitTimeout uses 2 * MSL, which is 240000 ms.
        /// Multiplying by TimeSpan.TicksPerMillisecond (10000) gives 2,400,000,000 ticks, or four
        /// minutes. That product is computed as a long, so it does not overflow int.
        /// </summary>
        const int MSL = 2 * 60 * 1000;
        const float RetranmissionDelayMultiplyer = 2;


        #region Timeouts
        private TickTimer userTimeout = new TickTimer(TimeSpan.FromSeconds(30), false);


        /// <summary>
        /// The timeout used to send a transmit once the oldest TCP Segment has elapsed. When the segment is acknowledged this is reset as appropriate.
        /// </summary>
        private TickTimer retransmissionTimeout = new TickTimer(TimeSpan.FromMilliseconds(RetransmissionDelay));

        /// <summary>
        /// The 2MSL timer.
        /// </summary>
        private TickTimer timeWaitTimeout = new TickTimer(2 * MSL * TimeSpan.TicksPerMillisecond, false);

        /// <summary>
        /// The idle timeout for the TCP connection. When a TCP packet is received this is reset. If it times out the TCP connection is deleted.
        /// </summary>
        private TickTimer idleTimeout = TickTimer.NewTimerInMinutes(20);
        #endregion Timeouts


        #region Properties
        /// <summary>
        /// Used to reach the owning network stack: its MAC for an active open, its ARP layer for
        /// resolving the remote address, and TriggerTickNow to ask for an early Tick after data or
        /// a FIN is queued.
        /// </summary>
        private readonly VirtualTCPLayer TCPLayer;


        private readonly IPEndPoint localIPEndpoint;

        public IPEndPoint LocalIPEndpoint
        {
            get
            {
                return localIPEndpoint;
            }

        }

        /// <summary>
        /// For a passive open this is the destination MAC of the first received packet. For an
        /// active open it is the stack's own MAC. InitialiseReply copies it into every outgoing
        /// segment as the source MAC.
        /// </summary>
        public PhysicalAddress LocalMAC { get; private set; }

        private readonly IPEndPoint remoteIPEndpoint;
        public IPEndPoint RemoteIPEndpoint
        {
            get
            {
                return remoteIPEndpoint;
            }
        }

        /// <summary>
        /// May be null after an active open until the ARP task finishes. Every reply built by
        /// InitialiseReply uses this value as the destination MAC, so no SYN is sent while it is
        /// unknown.
        /// </summary>
        public PhysicalAddress RemoteMAC { get; private set; }



        /// <summary>
        /// The task that is attempting to get the remote MAC address for this conneciton.
        /// </summary>
        private Task<PhysicalAddress> getMacTask;

        /// <summary>
        /// True only for the endpoint-based constructor. It decides how a SYN arriving in
        /// SynReceived is treated: a passive connection closes, while an active one answers with an
        /// ACK.
        /// </summary>
        public bool WasActivelyOpened { get; private set; }




        /// <summary>
        /// The send unacknowledged value (SND.UNA).
        /// </summary>
        private uint SND_UNA;
        /// <summary>
        /// The send next value (SND.NXT).
        /// </summary>
        private uint SND_NXT;
        /// <summary>
        /// The send window value (SND.WND).
        /// </summary>
        private uint SND_WND;
        /// <summary>
        /// The send urgent pointer value (SND.UP).
        /// </summary>
        private uint SND_UP;
        /// <summary>
        /// The segment sequence number used for last window update (SND.WL1).
        /// </summary>
        private uint SND_WL1;
        /// <summary>
        /// The segment acknowledgement number used for last window update (SND.WL2).
        /// </summary>
        private uint SND_WL2;
        /// <summary>
        /// The intial send sequence number (ISS).
        /// </summary>
        private uint ISS;




        /// <summary>
        /// The receive next value (RCV.NXT).
        /// </summary>
        private uint RCV_NXT;
        /// <summary>
        /// The receive window value (RCV.WND).
        /// </summary>
        private uint RCV_WND
        {
            // Before a receive buffer exists, the advertised window falls back to
            // ReceiveBufferStartingSize. Once the buffer exists, the window is whatever free space
            // the buffer reports, so the window shrinks as unread data builds up and grows as the
            // application reads.
            get
            {
                if (ReceiveStream == null)
                    return ReceiveBufferStartingSize;

                return (uint)ReceiveStream.AvailableSpace;
            }
        }
        /// <summary>
        /// The receive urgent pointer value (RCV.UP).
        /// </summary>
        private uint RCV_UP;
        /// <summary>
        /// The initial receive sequence number (IRS).
        /// </summary>
        private uint IRS;



        /// <summary>
        /// The FINAL control bit value
        /// </summary>
        private uint SND_FIN;


        /// <summary>
        /// The value of the retransmission counter
        /// </summary>
        private int RetransmissionCounter = 0;
        #region Send and Receive Values



        /// <summary>
        /// The receive buffer size. This is the starting value of the window size in the VirtualTCPListener class.
        /// </summary>
        private uint ReceiveBufferStartingSize;

        /// <summary>
        /// Alias of RCV_WND, used only by ReceiveFull.
        /// </summary>
        private uint ReceiveWindowSize
        {
            get
            {
                return RCV_WND;
            }
        }
        #endregion Send and Receive Sequence Space Values



        /// <summary>
        /// True when the receive buffer reports no free space. In that case the acceptance test in
        /// ProcessPacket lets through only zero-length segments whose sequence number equals
        /// RCV_NXT, so data segments are rejected and answered with a plain ACK.
        /// </summary>
        private bool ReceiveFull
        {
            get
            {
                return ReceiveWindowSize == 0;
            }
        }

        /// <summary>
        /// The number of bytes for the Maximum segment Size (MSS).
        /// </summary>
        private ushort peerMMS = 536;


        /// <summary>
        /// Checks the half-open range RCV_NXT &lt;= SEQ &lt; RCV_NXT + RCV_WND. For example, with
        /// RCV_NXT 100 and a window of 50, sequence numbers 100 through 149 give true and 150 gives
        /// false.
        /// </summary>
        private bool SequenceNumberIsWithinReceiveWindow(TcpPacket SEG)
        {
            if (RCV_NXT.LessThanOrEqual(SEG.SequenceNumber) &&
                SEG.SequenceNumber.LessThan(RCV_NXT + RCV_WND))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Holds received packets for which ProcessPacket returned false. That happens only after a
        /// SYN has been handled in Listen or SynSent. The queue is emptied when State becomes
        /// Closed.
        /// </summary>
        private TcpSegmentQueue ReceiveQueue = new TcpSegmentQueue();

        /// <summary>
        /// Fills four random bytes and reads them as a uint, so any value from 0 to 4294967295 can
        /// come out. The byte order BitConverter uses does not matter for a random value.
        /// </summary>
        private uint GenearteISS()
        {
            var bytes = new byte[4];
            ISSRandomGenerator.GetBytes(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }



        /// <summary>
        /// The passive constructor creates this buffer with bufferSize. In SynSent it is created
        /// when the peer's SYN arrives, using ReceiveBufferStartingSize. Until then RCV_WND reports
        /// the starting size, and Available reports 0.
        /// </summary>
        private CircularMemoryBuffer ReceiveStream;


        /// <summary>
        /// FIFO of pending writes and close requests. Send and Close add to it, and Tick works only
        /// on its head, through TransmitQueueFirst, until every byte of that item has been cut into
        /// segments.
        /// </summary>
        private Queue<TransmitQueueItem> TransmitQueue = new Queue<TransmitQueueItem>();
        /// <summary>
        /// One queued write. It holds a private copy of the caller's bytes, so the caller may reuse
        /// its array once Send returns. An item created by Close has no buffer and Finish set,
        /// which Tick turns into a bare FIN.
        /// </summary>
        private class TransmitQueueItem
        {
            public TransmitQueueItem() { }
            public TransmitQueueItem(byte[] data)
            {
                // The copy is made at once. dataLeftToSegmentise starts at the full length, and
                // Tick counts it down as segments are cut. An empty array gives an item that Tick
                // dequeues without sending anything.
                buffer = new byte[data.Length];
                Buffer.BlockCopy(data, 0, buffer, 0, data.Length);
                dataLeftToSegmentise = data.Length;
            }
            /// <summary>
            /// dataLeftToSegmentise always refers to this array. The next byte to send sits at
            /// buffer.Length - dataLeftToSegmentise.
            /// </summary>
            internal byte[] buffer { get; }
            internal int dataLeftToSegmentise = 0;
            internal bool Push = false;
            internal bool Finish = false;
            internal TaskCompletionSource<bool> completionSource;
        }

        /// <summary>
        /// The head item Tick is working through. It is set by peeking and not dequeuing, so the
        /// item stays in TransmitQueue until it is finished. It is reset to null when the item
        /// completes or a FIN-only item has been sent.
        /// </summary>
        TransmitQueueItem TransmitQueueFirst;


        /// <summary>
        /// Every SYN and data or FIN segment that Tick or the active-open path sends is enqueued
        /// here. ClearAcknowledged drops entries once acknowledgements advance, and the
        /// retransmission branch of Tick resends only the head.
        /// </summary>
        private TcpSegmentQueue ReTransmitQueue = new TcpSegmentQueue();


        private TcpState _state;
        /// <summary>
        /// Changing to Closed drops ReceivedSyn and empties all three queues. Any data not yet sent
        /// and any unacknowledged segments are lost at that point. Setting the state it already has
        /// does nothing, so a repeated Closed does not clear again.
        /// </summary>
        internal TcpState State
        {
            get
            { return _state; }
            private set
            {
                if (_state != value)
                {
                    if (value == TcpState.Closed)
                    {
                        ReceivedSyn = null;
                        ReceiveQueue.Clear();
                        TransmitQueue.Clear();
                        ReTransmitQueue.Clear();
                    }

                    _state = value;
                }
            }
        }



        /// <summary>
        /// Keeps the first segment of a passive open. ProcessPacket compares against it by
        /// reference and skips the SYN and ACK checks when it sees that same packet object again.
        /// </summary>
        private TcpPacket ReceivedSyn;


        private ILog Log;

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Passive open. It takes its endpoints and MACs from the packet reversed, so the packet's
        /// destination becomes local and its source becomes remote. It then feeds that packet
        /// through the Listen handling, so a SYN is answered with a SYN-ACK before the constructor
        /// returns.
        /// </summary>
        internal VirtualTCPConnection(VirtualTCPLayer tcpLayer, VirtualTCPListener listener, ReceivedTcpPacket received, uint bufferSize = 10000)
        {
            if (tcpLayer == null)
            {
                throw new ArgumentNullException("TCP Layer must not be null");
            }
            if (received == null)
            {
                throw new ArgumentNullException("The first packet can not be null");
            }




            WasActivelyOpened = false;
            ReceiveStream = new CircularMemoryBuffer((int)bufferSize, Log);
            TCPLayer = tcpLayer;

            // The received packet was addressed to us, so its destination endpoint and MAC are the
            // local side of the connection.
            localIPEndpoint = received.dstEndPoint;
            LocalMAC = received.dstMacAddress;


            remoteIPEndpoint = received.srcEndPoint;
            RemoteMAC = received.srcMacAddress;


            // The logger name carries both endpoints, so log lines from different connections can
            // be told apart.
            Log = LogManager.GetLogger("TCP", $"{localIPEndpoint.Address}:{LocalIPEndpoint.Port} <-> {remoteIPEndpoint.Address}:{remoteIPEndpoint.Port}");


            // ISS must be set before OnReceivePacket, because the Listen handling sends a SYN-ACK
            // with ISS as its sequence number and sets SND_NXT to ISS + 1.
            ISS = GenearteISS();
            // ReceivedSyn and Listen are set before the packet is processed. The switch in
            // ProcessPacket needs Listen to take the SYN path, and the reference check later needs
            // ReceivedSyn.
            ReceivedSyn = received.TcpPacket;
            State = TcpState.Listen;
            OnReceivePacket(received);


        }

        /// <summary>
        /// Active open. It picks a fresh ISS and sends a SYN now if the remote MAC is known.
        /// Otherwise it parks in Listen with getMacTask set, so Tick can send the SYN when ARP
        /// completes.
        /// </summary>
        internal VirtualTCPConnection(VirtualTCPLayer tcpLayer, IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, PhysicalAddress remoteMAC, ushort bufferSize = 10000)
        {
            if (tcpLayer == null)
            {
                throw new ArgumentNullException("TCP Layer must not be null");
            }

            // Because we are initially sending the SYN packet, we are actively opening the port.
            WasActivelyOpened = true;

            // Used as the advertised window in the SYN and as the receive buffer size once the
            // peer's SYN arrives. The parameter is a ushort, so the value always fits the 16-bit
            // window field.
            ReceiveBufferStartingSize = bufferSize;

            TCPLayer = tcpLayer;


            localIPEndpoint = localEndPoint;
            // The local MAC comes from the stack, not from a packet, because no packet has been
            // received yet.
            LocalMAC = TCPLayer.NetworkStack.MAC;


            remoteIPEndpoint = remoteEndPoint;
            RemoteMAC = remoteMAC;


            Log = LogManager.GetLogger("TCP", $"{localIPEndpoint.Address}:{LocalIPEndpoint.Port} <-> {remoteIPEndpoint.Address}:{remoteIPEndpoint.Port}");


            #region Send Connection Request
            // The SYN occupies one sequence number. With ISS 1000, the SYN carries sequence 1000,
            // SND_UNA stays at 1000 and SND_NXT becomes 1001, which is the only acknowledgement
            // number that SynSent accepts later.
            ISS = GenearteISS();
            SND_UNA = ISS;
            SND_NXT = ISS + 1;

            if (remoteMAC == null)
            {
                // If the ARP task has already faulted, the constructor throws. If it has
                // completed, its result is used at once. If it is still running, RemoteMAC stays
                // null and the SYN goes out from Tick.
                getMacTask = tcpLayer.NetworkStack.ARPLayer.GetMac(remoteIPEndpoint.Address);
                if (getMacTask.IsFaulted)
                {
                    throw new Exception("Could not get the MAC address using ARP");
                }

                if (getMacTask.IsCompleted)
                {
                    RemoteMAC = getMacTask.Result;
                }
            }

            // With the MAC known, the SYN is built with an MSS option of 1460. State moves to
            // SynSent before sending, and the SYN is queued for retransmission with the timer
            // restarted, so a lost SYN is resent when the timer elapses.
            if (RemoteMAC != null)
            {
                var reply = InitialiseReply();
                reply.Synchronize = true;
                reply.SequenceNumber = ISS;

                reply.AddOption(TransmitTcpPacket.GenerateMSSOption(1460));

                State = TcpState.SynSent;
                Send(reply);
                ReTransmitQueue.Enqueue(reply);
                retransmissionTimeout.Restart();
            }
            else
            {
                // Listen is reused as the waiting state. Tick recognises it by getMacTask being
                // non-null.
                State = TcpState.Listen;
            }
            #endregion Send Connection Request
        }

        #endregion Constructor



        #region Tick
        /// <summary>
        /// The work runs in this order: ARP follow-up for a pending active open, the idle timeout,
        /// then under the lock the TIME-WAIT expiry, segmenting queued data within the send window,
        /// and retransmission of the oldest segment.
        /// </summary>
        public void Tick(long tick)
        {
            // A closed connection does no more work. Its queues were already cleared by the State
            // setter.
            if (State == TcpState.Closed)
                return;

            #region Connection attemps 
            // An active open whose MAC was unknown at construction waits in Listen until the ARP
            // task finishes. The SYN is sent here and queued for retransmission, as in the
            // constructor.
            if (State == TcpState.Listen &&
                getMacTask != null &&
                getMacTask.IsCompleted)
            {
                // A failed lookup closes the connection instead of throwing, because nothing on
                // the Tick path could catch the exception.
                if (getMacTask.IsFaulted)
                {
                    State = TcpState.Closed;
                    Log.Warn("Could not get MAC address using ARP.", getMacTask.Exception);
                    return;
                }

                RemoteMAC = getMacTask.Result;

                var reply = InitialiseReply();
                reply.Synchronize = true;
                reply.SequenceNumber = ISS;

                reply.AddOption(TransmitTcpPacket.GenerateMSSOption(1460));

                State = TcpState.SynSent;
                Send(reply);
                ReTransmitQueue.Enqueue(reply);
                retransmissionTimeout.Restart();
            }
            #endregion Connection attemps 


            // The idle timer is restarted on every received packet. Twenty minutes without any
            // packet closes the connection without sending anything to the peer. This check runs
            // outside the lock.
            if (idleTimeout.HasElapsed(tick))
            {
                State = TcpState.Closed;
                Log.Warn("TCP Connection idle timed out has occurred and connection has been deleted");
                return;
            }



            lock (this)
            {
                // TIME-WAIT lasts four minutes from the last restart of timeWaitTimeout.
                // Processing a FIN or a duplicate FIN acknowledgement in that state restarts it.
                if (State == TcpState.TimeWait && timeWaitTimeout.HasElapsed(tick))
                {
                    State = TcpState.Closed;
                    return;
                }


                // The head is only peeked, so it keeps its place in TransmitQueue while it is
                // being sent over several ticks.
                if (TransmitQueueFirst == null && TransmitQueue.Any())
                {
                    TransmitQueueFirst = TransmitQueue.Peek();
                }


                // A zero send window stops all new transmission, including a FIN-only item. Only
                // the retransmission branch below still runs.
                if (SND_WND > 0 && TransmitQueueFirst != null)
                {
                    var Current = TransmitQueueFirst;

                    // The close request is sent as a bare FIN at SND_NXT, and the FIN takes one
                    // sequence number. With SND_NXT 5000 the FIN carries 5000, and SND_NXT and
                    // SND_FIN both become 5001. An acknowledgement of exactly 5001 then confirms
                    // the FIN in FinWait1, Closing and LastAck.
                    if (Current.Finish && Current.buffer == null)
                    {
                        var reply = InitialiseReply();

                        reply.SequenceNumber = SND_NXT;
                        reply.AcknowledgmentNumber = RCV_NXT;
                        reply.Acknowledgment = true;
                        reply.Finished = true;
                        Send(reply);

                        SND_NXT++;
                        SND_FIN = SND_NXT;
                        Log.Debug("Have sent FIN");
                        ReTransmitQueue.Enqueue(reply);


                        // After the FIN, the whole transmit queue is emptied and Tick returns, so
                        // anything queued after the close is dropped and retransmission is not
                        // checked on this tick.
                        TransmitQueueFirst = null;
                        TransmitQueue.Clear();
                        return;
                    }

                    // Room left in the peer's window: the right edge SND_UNA + SND_WND minus what
                    // has already been sent. With SND_UNA 1000, SND_WND 3000 and SND_NXT 2500,
                    // 1500 bytes may still be sent.
                    uint dataleftInWindow = ((SND_UNA + SND_WND) - SND_NXT);
                    // At most 50 segments are produced per tick. Anything left over is sent on
                    // later ticks, and the else branch below asks for the next tick early.
                    int limit = 50;

                    while (Current.dataLeftToSegmentise > 0 && dataleftInWindow > 0 && limit-- > 0)
                    {
                        // Each segment is the smallest of the window room, the bytes left in the
                        // item and the peer's MSS. With 1500 bytes of room, 4000 bytes left and
                        // the default MSS of 536, this gives 536.
                        var segmentSize = (int)Math.Min(Math.Min(dataleftInWindow, Current.dataLeftToSegmentise), peerMMS);
                        var bufferArray = new byte[segmentSize];
                        // The read position is the number of bytes already segmented. With a
                        // 2000-byte buffer and 1464 bytes left, copying starts at index 536.
                        Buffer.BlockCopy(Current.buffer, Current.buffer.Length - Current.dataLeftToSegmentise, bufferArray, 0, segmentSize);
                        Current.dataLeftToSegmentise -= segmentSize;

                        var reply = InitialiseReply();
                        reply.Payload = bufferArray;
                        reply.AcknowledgmentNumber = RCV_NXT;
                        reply.Acknowledgment = true;
                        reply.SequenceNumber = SND_NXT;
                        // SND_NXT advances by the payload length, so the next segment's sequence
                        // number follows on directly from this one.
                        SND_NXT += (uint)bufferArray.Length;


                        if (segmentSize == Current.dataLeftToSegmentise && Current.Finish)
                        {
                            reply.Finished = true;
                            SND_NXT++;
                            SND_FIN = SND_NXT;
                            Log.Debug("Have sent FIN with segment data");
                        }

                        // Each data segment is queued for retransmission right after it is sent,
                        // keeping ReTransmitQueue in sequence order with the oldest segment at its
                        // head.
                        Send(reply);
                        ReTransmitQueue.Enqueue(reply);

                        // Recomputed after each segment so the loop stops once the window is used
                        // up. An acknowledgement that arrives meanwhile is handled only on a later
                        // tick, because ProcessPacket needs the same lock.
                        dataleftInWindow = ((SND_UNA + SND_WND) - SND_NXT);
                    }


                    // The item is finished only when every byte has been segmented and no
                    // completion source is attached. In every other case it stays at the head and
                    // TriggerTickNow asks for another tick soon, so the rest of the data does not
                    // wait for the regular tick.
                    if (Current.dataLeftToSegmentise == 0 && Current.completionSource == null)
                    {
                        TransmitQueueFirst = null;
                        TransmitQueue.Dequeue();
                    }
                    else
                    {
                        TCPLayer.NetworkStack.TriggerTickNow();
                    }
                }




                // Only the head segment is resent, and the timer keeps its fixed period between
                // resends. Once ClearAcknowledged has emptied the queue, Peek returns no packet
                // and the timer just restarts.
                if (retransmissionTimeout.HasElapsed(tick))
                {
                    // The oldest unacknowledged segment, the queue's head, is sent again.
                    if (ReTransmitQueue.Peek() is TransmitTcpPacket oldest)
                    {
                        Send(oldest);
                    }
                    retransmissionTimeout.Restart();
                }
            }
        }

        #endregion Tick



        #region ReceivePacket


        /// <summary>
        /// True only once the handshake has finished and before either side has closed. CloseWait
        /// already counts as not connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return State == TcpState.Established;
                //We only care if we have finished the handshake
            }
        }
        /// <summary>
        /// The states in which our side has not yet sent or queued a FIN. Send(byte[]) refuses data
        /// in any other state.
        /// </summary>
        public bool CanWrite
        {
            get
            {
                return State == TcpState.Established || State == TcpState.CloseWait;
            }
        }
        public bool CanRead
        {
            get
            {
                return Available > 0;
            }
        }

        /// <summary>
        /// Zero when no receive buffer exists yet, which is the case in SynSent before the peer's
        /// SYN arrives.
        /// </summary>
        public int Available
        {
            get
            {
                return ReceiveStream?.AvailableData ?? 0;
            }
        }

        /// <summary>
        /// A closed connection never claims a packet. Otherwise all four values must match: source
        /// port and address against the remote endpoint, destination port and address against the
        /// local endpoint.
        /// </summary>
        public bool CheckEndPoints(ReceivedTcpPacket packet)
        {
            if (CanReceiveData == false)
                return false;


            if (packet.srcPort != remoteIPEndpoint.Port)
                return false;
            if (packet.dstPort != localIPEndpoint.Port)
                return false;



            if (!packet.srcIPAddress.Equals(remoteIPEndpoint.Address))
                return false;
            if (!packet.dstIPAddress.Equals(localIPEndpoint.Address))
                return false;
            return true;
        }
        /// <summary>
        /// The idle timer restarts for every packet handed here, including packets ProcessPacket
        /// then drops. Packets for which ProcessPacket returns false are added to ReceiveQueue.
        /// </summary>
        public void OnReceivePacket(ReceivedTcpPacket received)
        {

            idleTimeout.Restart(TickManager.Now);

            if (ProcessPacket(received) == false)
            {
                ReceiveQueue.Enqueue(received);
                Log.Debug($"Segment added to the rx queue. Total queue size: {ReceiveQueue.Count}");
            }
        }

        /// <summary>
        /// Returns true when the segment has been fully handled or dropped, and false only after a
        /// SYN has been taken in Listen or SynSent. The whole body runs under the same lock as
        /// Tick, so the sequence values stay consistent between sending and receiving.
        /// </summary>
        private bool ProcessPacket(ReceivedTcpPacket received)
        {
            lock (this)
            {
                var SEG = received.TcpPacket;
                switch (State)
                {
                    #region LISTEN
                    case TcpState.Listen:
                        // In Listen a RST is ignored. An ACK is answered with a RST whose sequence
                        // number is the segment's acknowledgement number, so the peer can match it
                        // to what it sent.
                        if (SEG.Reset)
                        {
                            return true;
                        }
                        if (SEG.Acknowledgment)
                        {
                            var reply = InitialiseReply();

                            reply.SequenceNumber = received.TcpPacket.AcknowledgmentNumber;
                            reply.Reset = true;

                            Send(reply);
                            return true;
                        }
                        if (SEG.Synchronize)
                        {
                            #region Process the ACK Reply Options

                            // The peer's SYN takes one sequence number, so the next expected byte
                            // is one past it. If the peer starts at 4000, IRS is 4000 and RCV_NXT
                            // is 4001.
                            IRS = SEG.SequenceNumber;
                            RCV_NXT = SEG.SequenceNumber + 1;
                            // Options are walked until End of Option List. No-Operation entries
                            // are skipped. Window scale and timestamp options are only logged, so
                            // neither changes the values the connection uses. Only MSS is applied.
                            foreach (var option in SEG.OptionsCollection)
                            {
                                if (option.Kind == OptionTypes.EndOfOptionList)
                                    break;

                                if (option.Kind == OptionTypes.NoOperation)
                                    continue;



                                if (option.Kind == OptionTypes.WindowScaleFactor)
                                {
                                    var scale = option as WindowScaleFactorOption;
                                    Log.Debug($"Peer supports Windows Scale Factor with a scale factor of {scale.ScaleFactor}.");
                                    continue;
                                }

                                if (option.Kind == OptionTypes.Timestamp)
                                {
                                    Log.Debug($"Peer supports segment Timestamps.");
                                    continue;
                                }


                                if (option.Kind == OptionTypes.MaximumSegmentSize)
                                {
                                    var mms = option as MaximumSegmentSizeOption;
                                    Log.Debug($"Peer's MMS set to {mms.Value}bytes.");
                                    // peerMMS limits the segment size chosen in Tick. With no MSS
                                    // option it stays at 536.
                                    peerMMS = mms.Value;
                                    continue;
                                }
                            }
                            #endregion Process the ACK Reply Options

                            // The SYN-ACK uses ISS as its sequence number, acknowledges the peer's
                            // SYN with RCV_NXT and offers an MSS of 1460.
                            var reply = InitialiseReply();





                            reply.SequenceNumber = ISS;
                            reply.AcknowledgmentNumber = RCV_NXT;
                            reply.Synchronize = true;
                            reply.Acknowledgment = true;
                            reply.AddOption(TransmitTcpPacket.GenerateMSSOption(1460));
                            Send(reply);



                            // As with the active SYN, the SYN-ACK takes one sequence number, so a
                            // valid final ACK of the handshake must carry ISS + 1.
                            SND_NXT = ISS + 1;
                            SND_UNA = ISS;
                            State = TcpState.SynReceived;
                            return false;
                        }
                        Log.Warn("Segment reached end of Listen State \n " + received.PrintData());
                        return true;
                    #endregion LISTEN
                    #region SynSent
                    case TcpState.SynSent:
                        bool AcknowledgmentInRange = false;
                        if (SEG.Acknowledgment)
                        {
                            // An acknowledgement that is at or below ISS, or beyond SND_NXT,
                            // cannot refer to our SYN. With ISS 1000 and SND_NXT 1001, only 1001
                            // passes. A bad ACK is answered with a RST, unless the segment is
                            // itself a RST, which is dropped.
                            if (SEG.AcknowledgmentNumber.LessThanOrEqual(ISS) || SEG.AcknowledgmentNumber.GreaterThan(SND_NXT))
                            {
                                if (SEG.Reset)
                                    return true;

                                var reply = InitialiseReply();
                                reply.Reset = true;
                                reply.SequenceNumber = SEG.AcknowledgmentNumber;
                                Send(reply);
                                Log.Warn($"Sent a reset whilst in SynSent state as the received ACK has an acknowledgement number ({SEG.AcknowledgmentNumber}) that is out of range. IP ID:0x{received.ipHeader.Id:x4}");
                                return true;
                            }

                            if (SND_UNA.LessThan(SEG.AcknowledgmentNumber) &&
                            SEG.AcknowledgmentNumber.LessThanOrEqual(SND_NXT))
                            {
                                AcknowledgmentInRange = true;
                            }
                        }

                        // A RST closes the connection only when its ACK acknowledged our SYN. A
                        // RST without an acceptable ACK is dropped and the state stays SynSent.
                        if (SEG.Reset)
                        {
                            if (AcknowledgmentInRange)
                            {
                                Log.Warn($"Connection was reset by peer during SynSend. IP ID: 0x{received.ipHeader.Id:x4}");
                                State = TcpState.Closed;

                                return true;
                            }
                            return true;
                        }

                        if (SEG.Synchronize)
                        {
                            #region Process the SYN Reply Options

                            // The peer's initial sequence number is recorded and its SYN counts as
                            // one received sequence number.
                            RCV_NXT = SEG.SequenceNumber + 1;
                            IRS = SEG.SequenceNumber;

                            if (SEG.Acknowledgment)
                            {
                                SND_UNA = SEG.AcknowledgmentNumber;
                            }



                            // Retransmission entries covered by the acknowledgement are removed,
                            // which normally takes our SYN off the queue so it is not sent again.
                            ReTransmitQueue.ClearAcknowledged(SND_UNA, Log);
                            ReTransmitQueue.ClearAcknowledged(SEG.AcknowledgmentNumber, Log);


                            // SND_UNA beyond ISS means the SYN-ACK acknowledged our SYN. The
                            // connection becomes Established and sends a plain ACK at SND_NXT.
                            // Otherwise this was a bare SYN from a simultaneous open, so a SYN-ACK
                            // is sent and the state becomes SynReceived.
                            if (SND_UNA.GreaterThan(ISS))
                            {


                                // The receive buffer is sized from the starting size, so RCV_WND
                                // switches from that constant to the buffer's free space from here
                                // on.
                                ReceiveStream = new CircularMemoryBuffer((int)ReceiveBufferStartingSize);

                                State = TcpState.Established;


                                var reply = InitialiseReply();


                                reply.SequenceNumber = SND_NXT;
                                reply.AcknowledgmentNumber = RCV_NXT;
                                reply.Acknowledgment = true;

                                Send(reply);
                            }
                            else
                            {
                                ReceiveStream = new CircularMemoryBuffer((int)ReceiveBufferStartingSize);

                                var reply = InitialiseReply();

                                reply.SequenceNumber = ISS;
                                reply.AcknowledgmentNumber = RCV_NXT;
                                reply.Synchronize = true;
                                reply.Acknowledgment = true;

                                Send(reply);

                                State = TcpState.SynReceived;
                            }

                            // The send window comes from this segment. WL1 and WL2 record which
                            // segment set it, so the update rule in the synchronized states can
                            // ignore older segments that arrive later.
                            SND_WND = SEG.WindowSize;
                            SND_WL1 = SEG.SequenceNumber;
                            SND_WL2 = SEG.AcknowledgmentNumber;

                            foreach (var option in SEG.OptionsCollection)
                            {
                                if (option.Kind == OptionTypes.EndOfOptionList)
                                    break;

                                if (option.Kind == OptionTypes.NoOperation)
                                    continue;



                                if (option.Kind == OptionTypes.WindowScaleFactor)
                                {
                                    var scale = option as WindowScaleFactorOption;
                                    Log.Debug($"Peer supports Windows Scale Factor with a scale factor of {scale.ScaleFactor}.");
                                    continue;
                                }

                                if (option.Kind == OptionTypes.Timestamp)
                                {
                                    Log.Debug($"Peer supports segment Timestamps.");
                                    continue;
                                }


                                if (option.Kind == OptionTypes.MaximumSegmentSize)
                                {
                                    var mms = option as MaximumSegmentSizeOption;
                                    Log.Debug($"Peer's MMS set to {mms.Value}bytes.");
                                    peerMMS = mms.Value;
                                    continue;
                                }
                            }
                            #endregion Process the SYN Reply Options

                            return false;
                        }

                        if (!SEG.Synchronize && !SEG.Reset)
                        {
                            Log.Warn($"A segment arrived whilst connection is in SynSent but it has neither SYN or RST flags set. IP ID 0x{received.ipHeader.Id:x4}");
                            return true;
                        }
                        Log.Warn("Segment reached end of SynSent State \n " + received.PrintData());
                        return true;
                    #endregion
                    #region SynReceived, Established, FinWait1, FinWAit2, CloseWait, Closing, LastAck, TimeWait
                    // All synchronized states share one path: an acceptability check, then RST,
                    // SYN, ACK, URG, payload and FIN handling in that order, with most failures
                    // ending in an early return.
                    case TcpState.SynReceived:
                    case TcpState.Established:
                    case TcpState.FinWait1:
                    case TcpState.FinWait2:
                    case TcpState.CloseWait:
                    case TcpState.Closing:
                    case TcpState.LastAck:
                    case TcpState.TimeWait:

                        bool SequenceNumberAcceptable = false;
                        #region TryAcceptSegment
                        #region Rules for what should be accepted in what senario
                        // Zero-length segments, such as bare ACKs, are accepted when their
                        // sequence number lies in the receive window. When the window is full they
                        // are accepted only if the sequence number equals RCV_NXT exactly.
                        if (received.TCPPayloadLength == 0)
                        {
                            if (ReceiveFull)
                            {
                                if (SEG.SequenceNumber == RCV_NXT)
                                    SequenceNumberAcceptable = true;
                            }
                            else
                            {
                                if (RCV_NXT.LessThanOrEqual(SEG.SequenceNumber) &&
                                    SEG.SequenceNumber.LessThan(RCV_NXT + RCV_WND))
                                {
                                    SequenceNumberAcceptable = true;
                                }
                            }
                        }
                        else
                        {
                            // A data segment is accepted if its first or last byte falls in the
                            // window. With RCV_NXT 100 and a window of 50, a 30-byte segment at
                            // sequence 80 ends at 109 and is accepted. The payload step later
                            // skips its first 20 bytes.
                            if (ReceiveFull == false)
                            {
                                //RCV.NXT =< SEG.SEQ < RCV.NXT+RCV.WND or
                                //RCV.NXT =< SEG.SEQ+SEG.LEN-1 < RCV.NXT+RCV.WND
                                if ((RCV_NXT.LessThanOrEqual(SEG.SequenceNumber) &&
                                    SEG.SequenceNumber.LessThan(RCV_NXT + RCV_WND))
                                    || (RCV_NXT.LessThanOrEqual(SEG.SequenceNumber + received.TCPPayloadLength - 1) &&
                                    SEG.SequenceNumber.LessThan(RCV_NXT + RCV_WND))
                                    )
                                {
                                    SequenceNumberAcceptable = true;
                                }
                            }
                        }


                        if (SequenceNumberAcceptable == false)
                        {
                            //If an incoming segment is not acceptable, (SEQ.LEN > 0), an acknowledgment should be sent in reply (unless the RST bit is set, if so drop the segment and return):

                            if (SEG.Reset)
                                return true;


                            var reply = InitialiseReply();
                            reply.SequenceNumber = SND_NXT;
                            reply.Acknowledgment = true;
                            reply.AcknowledgmentNumber = RCV_NXT;
                            Send(reply);

                            return true;
                        }
                        #endregion Rules for what should be accepted in what senario

                        #endregion TryAcceptSegment


                        #region Process the RST Big
                        //If the RST bit is set:

                        if (SEG.Reset)
                        {
                            // An in-window RST closes every synchronized state. The State setter
                            // flushes the queues, so no further sending happens for this
                            // connection.
                            switch (State)
                            {
                                //SYN-RECEIVED
                                case TcpState.SynReceived:
                                    // Both branches lead to Closed. The only difference is the log
                                    // line for an active open.
                                    if (WasActivelyOpened)
                                    {
                                        Log.Debug("Connection Refused.");

                                        State = TcpState.Closed;

                                        //Connection Refused, see Reset Handled:
                                        //More: 
                                        //All segment queues are flushed.  Users should also receive an unsolicited general "connection reset" signal. Enter the CLOSED state, delete the TCB, and return.
                                    }
                                    else
                                    {
                                        State = TcpState.Closed;
                                    }
                                    return true;


                                //ESTABLISHED
                                case TcpState.Established:
                                case TcpState.FinWait1:
                                case TcpState.FinWait2:
                                case TcpState.CloseWait:
                                    Log.Debug("Connection Reset");
                                    //Any outstanding RECEIVEs and SEND should receive "reset" responses.
                                    //All segment queues should be flushed.
                                    //Users should also receive an unsolicited general "connection reset" signal.
                                    State = TcpState.Closed;
                                    return true;

                                //CLOSING STATE, LAST-ACK STATE, TIME-WAIT,
                                //Delete the TCB and return.
                                case TcpState.Closing:
                                case TcpState.LastAck:
                                case TcpState.TimeWait:
                                    Log.Debug("Connection Reset, as we were trying to close it.");
                                    State = TcpState.Closed;
                                    return true;
                            }

                            //We should return in the above case statement.
                            //This line should not be reached
                            return true;
                        }
                        #endregion Process the RST Big



                        #region Process SYN Big

                        // If the SYN is in the window it is an error, 
                        // send a reset

                        if (received.TcpPacket != ReceivedSyn) //We should not be handling it the the first packet anyway
                        {
                            // A SYN on an established path is never used to resynchronize. A
                            // passive connection still in SynReceived closes. Every other case
                            // gets an ACK with the current numbers, and the SYN is dropped.
                            if (SEG.Synchronize)
                            {
                                if (State == TcpState.SynReceived && WasActivelyOpened == false)
                                {

                                    Log.Warn($"A synchronise message was received whilst we are in the SYNReceived state.");
                                    State = TcpState.Closed;

                                    return true;
                                }



                                //If a SYN is received outside the window, send an acknowledgement with the current SND.NXT and RCV.NXT and stay in the current state.
                                var reply = InitialiseReply();

                                reply.SequenceNumber = SND_NXT;
                                reply.AcknowledgmentNumber = RCV_NXT;
                                reply.Acknowledgment = true;

                                Send(reply);

                                return true;

                            }
                            #endregion Process SYN Big

                            #region Process ACK Big
                            //If the ACK bit is off drop the segment and return
                            if (SEG.Acknowledgment)
                            {

                                // The final ACK of the handshake must fall in (SND_UNA, SND_NXT].
                                // With ISS 2000 that means exactly 2001. An acceptable ACK records
                                // the peer's window and makes the connection Established, and
                                // processing carries on through URG, payload and FIN for the same
                                // segment.
                                if (State == TcpState.SynReceived)
                                {
                                    //if SND.UNA =< SEG.ACK =< SND.NXT then enter ESTABLISHED state and continue processing.

                                    //If the segment acknowledgment is not acceptable, form a
                                    //reset segment,
                                    //<SEQ=SEG.ACK><CTL=RST>
                                    //and send it.

                                    if (SND_UNA.LessThan(SEG.AcknowledgmentNumber) &&
                                    SEG.AcknowledgmentNumber.LessThanOrEqual(SND_NXT))
                                    {
                                        //Enter ESTABLISHED state and continue processing
                                        SND_WND = SEG.WindowSize;
                                        SND_WL1 = SEG.SequenceNumber;
                                        SND_WL2 = SEG.AcknowledgmentNumber;

                                        State = TcpState.Established;
                                    }
                                    else
                                    {
                                        var reply = InitialiseReply();

                                        // An unacceptable ACK in SynReceived gets a RST at the
                                        // sequence number the peer acknowledged, and the segment
                                        // is dropped.
                                        reply.SequenceNumber = SEG.AcknowledgmentNumber;
                                        reply.Reset = true;

                                        Send(reply);

                                        return true;
                                    }
                                }
                                else if (State == TcpState.Established ||
                                    State == TcpState.FinWait1 ||
                                    State == TcpState.FinWait2 ||
                                    State == TcpState.CloseWait ||
                                    State == TcpState.Closing)
                                {

                                    // An acknowledgement for data never sent is answered with an
                                    // ACK of our current numbers and the segment is dropped, so
                                    // SND_UNA never moves past SND_NXT.
                                    if (SEG.AcknowledgmentNumber.GreaterThan(SND_NXT))
                                    {
                                        //If the ACK acks something not yet sent (SEG.ACK > SND.NXT) then send an ACK, and drop the segment and return

                                        var reply = InitialiseReply();
                                        reply.SequenceNumber = SND_NXT;
                                        reply.Acknowledgment = true;
                                        reply.AcknowledgmentNumber = RCV_NXT;
                                        Send(reply);

                                        return true;
                                    }


                                    // An acknowledgement that does not advance SND_UNA is only
                                    // logged, as a window update when the window was zero and as a
                                    // duplicate otherwise. The window update rule below may still
                                    // apply to it.
                                    if (SEG.AcknowledgmentNumber.LessThanOrEqual(SND_UNA))
                                    {
                                        if (SND_WND == 0)
                                        {
                                            Log.Debug($"Window Update Received, new Window is {SEG.WindowSize}. rACK:{SEG.AcknowledgmentNumber - ISS}. IP ID: 0x{received.ipHeader.Id:x4}");
                                        }
                                        else
                                        {
                                            Log.Debug($"Duplicate ACK received. rACK:{SEG.AcknowledgmentNumber - ISS}. IP ID: 0x{received.ipHeader.Id:x4}");
                                        }

                                    }

                                    // A new acknowledgement moves the left edge of the send window
                                    // and clears the retransmission queue up to that point. With
                                    // SND_UNA 1000 and an ACK of 1536, the 536-byte segment sent
                                    // at 1000 is no longer resent.
                                    if (SEG.AcknowledgmentNumber.GreaterThan(SND_UNA))
                                    {
                                        SND_UNA = SEG.AcknowledgmentNumber;
                                        ReTransmitQueue.ClearAcknowledged(SEG.AcknowledgmentNumber, Log);
                                    }

                                    if (SEG.AcknowledgmentNumber.GreaterThanOrEqual(SND_UNA))
                                    {
                                        // The window is taken only from a segment with a newer
                                        // sequence number, or from one with the same sequence
                                        // number and an acknowledgement that is not older. With
                                        // WL1 5000 and WL2 1200, a segment at 5000 acknowledging
                                        // 1536 updates the window, but a reordered segment at 4990
                                        // does not.
                                        if (SND_WL1.LessThan(SEG.SequenceNumber) ||
                                            ((SND_WL1 == SEG.SequenceNumber) &&
                                            SND_WL2.LessThanOrEqual(SEG.AcknowledgmentNumber)))
                                        {
                                            SND_WND = SEG.WindowSize;
                                            SND_WL1 = SEG.SequenceNumber;
                                            SND_WL2 = SEG.AcknowledgmentNumber;

                                        }
                                    }


                                    // SND_FIN is the sequence number just after our FIN, so an
                                    // exact match means the peer has received everything including
                                    // the FIN, and only the peer's own FIN is still to come.
                                    if (State == TcpState.FinWait1)
                                    {
                                        if (SEG.AcknowledgmentNumber == SND_FIN)
                                        {
                                            Log.Debug("Our FIN has been acknowledged.");
                                            State = TcpState.FinWait2;
                                        }
                                    }
                                    else if (State == TcpState.FinWait2)
                                    {
                                        //Need to check if our send queue is empty. See FIN_WAIT5
                                        Log.Warn("Close queue. NOT IMPLEMENTED");
                                    }
                                    else if (State == TcpState.Closing)
                                    {
                                        //In addition to the processing for the ESTABLISHED state, if
                                        //the ACK acknowledges our FIN then enter the TIME-WAIT state
                                        //otherwise ignore the segment.
                                        if (SEG.AcknowledgmentNumber == SND_FIN)
                                        {
                                            Log.Debug("Our FIN has been acknowledged.");
                                            State = TcpState.TimeWait;
                                        }
                                    }


                                }
                                else if (State == TcpState.LastAck)
                                {
                                    //The only thing that can arrive in this state is an
                                    //acknowledgment of our FIN.  If our FIN is now
                                    //acknowledged, delete the TCB, enter the CLOSED state, and
                                    //return.
                                    if (SEG.AcknowledgmentNumber == SND_FIN)
                                    {
                                        Log.Debug("Our FIN has been acknowledged.");
                                        State = TcpState.Closed;
                                    }
                                }
                                else if (State == TcpState.TimeWait)
                                {
                                    //The only thing that can arrive in this state is a
                                    //retransmission of the remote FIN.  Acknowledge it, and restart
                                    //the 2 MSL timeout.
                                    if (SEG.AcknowledgmentNumber == SND_FIN)
                                    {
                                        timeWaitTimeout.Restart();
                                        Log.Warn("We received a duplicate ACK of our FIN");
                                    }
                                }
                            }
                            else
                            {
                                // A synchronized-state segment without ACK is dropped before the
                                // payload or FIN steps.
                                Log.Warn("The peer sent us a TCP message without the ACK flag.");
                                return true; //We should drop the packet and return
                            }

                        }
                        #endregion Process ACK Big

                        #region Process the URG Big
                        //URG must be outside of the foregoing "state" rule as we need process the URG
                        //When sent in combination with other flags like ACK or SYN.
                        //Eg: Sequence: [ACK][FIN]

                        if (SEG.Urgent)
                        {


                            // In the states that still receive data, RCV_UP keeps the largest
                            // urgent pointer seen so far. In other states the flag is only logged.
                            // Nothing in this class reads RCV_UP afterwards.
                            if (State == TcpState.Established || State == TcpState.FinWait1 || State == TcpState.FinWait2)
                            {
                                Log.Warn($"Other peer as set the urgent flag. rSN:{SEG.SequenceNumber - IRS}\t Urgent Pointer: {SEG.UrgentPointer}");
                                RCV_UP = (uint)Math.Max(RCV_UP, SEG.UrgentPointer);

                                //The RCV.UP is used to provide the user with an indication of
                                //    data in the incoming segment that the remote TCP endpoint
                                //    considers "urgent".  If the urgent flag is not set ignore
                                //    the urgent number
                            }
                            else
                            {

                                Log.Warn($"The peer has sent an invalid Urgent flag. rSN:{SEG.SequenceNumber - IRS}\t Urgent Pointer: {SEG.UrgentPointer}");
                            }
                        }

                        #endregion Process the URG Big

                        #region WooHoo Data!!!
                        if (received.TCPPayloadLength > 0)
                        {
                            switch (State)
                            {
                                case TcpState.Established:
                                case TcpState.FinWait1:
                                case TcpState.FinWait2:
                                    {
                                        // The payload is read through the PacketDotNet base class.
                                        // Its length is the number of bytes that take up receive
                                        // sequence space.
                                        var data = ((Packet)SEG).PayloadData;
                                        var size = data.Length;
                                        //Redundant check, but the nerd in me freaked at the lack of bounds checking.
                                        //This is already handles in the SEQ, sanity remains.
                                        //https://tools.ietf.org/html/rfc793#page-42
                                        //If the data in the new segment has already been received, it can be safely ignored..
                                        //If the received length is off the end of the expected data, only the data up to the end of the window should be accepted.
                                        if (size <= RCV_WND)
                                        {
                                            //This handles both the situation of what we need accepted and if its smaller then the window.
                                            if (size > 0 && SEG.SequenceNumber.LessThanOrEqual(RCV_NXT))
                                            {
                                                // Only bytes from RCV_NXT onwards are appended;
                                                // bytes already received are skipped, and a
                                                // segment starting beyond RCV_NXT is not stored.
                                                var offset = (int)(RCV_NXT - SEG.SequenceNumber);
                                                // offset is how many of the payload's bytes were
                                                // already received. With RCV_NXT 5100, a 300-byte
                                                // segment at 5000 gives offset 100, so 200 bytes are
                                                // written and RCV_NXT becomes 5300. If offset
                                                // reaches size, nothing new is stored.
                                                if (offset < size)
                                                {
                                                    ReceiveStream.Write(data, offset, size - offset);
                                                    RCV_NXT += (uint)(size - offset);
                                                }
                                            }


                                            //Send an acknowledgment of the form
                                            //<SEQ=SND.NXT><ACK=RCV.NXT><CTL=ACK>
                                            //This acknowledgment should be piggybacked on a segment being transmitted if possible without incurring undue delay
                                            var reply = InitialiseReply();
                                            // The ACK carries the updated RCV_NXT and the current
                                            // window. Returning here ends processing of this
                                            // segment, so the FIN section below is not reached for
                                            // it.
                                            reply.SequenceNumber = SND_NXT;
                                            reply.AcknowledgmentNumber = RCV_NXT;
                                            reply.Acknowledgment = true;
                                            Send(reply);

                                            return true;
                                        }
                                    }
                                    break;

                                // After the peer's FIN no more payload is expected in these
                                // states, so any payload is only logged. Data already in the
                                // buffer can still be read.
                                case TcpState.CloseWait:   //Anything that is already in the stream can still be read. 
                                case TcpState.Closing:
                                case TcpState.LastAck:
                                case TcpState.TimeWait:
                                    Log.Warn("We should we have received any payloads whilst in this state.");
                                    break;
                            }
                        }
                        #endregion WooHoo Data!!!!



                        #region Process FIN

                        // A FIN takes one sequence number, so RCV_NXT is advanced past it before
                        // the ACK is built. With RCV_NXT 7000 the reply acknowledges 7001.
                        if (SEG.Finished)
                        {
                            //If the FIN bit is set, signal the user "connection closing" and
                            //return any pending RECEIVEs with same message, advance RCV.NXT
                            //over the FIN, and send an acknowledgment for the FIN.  Note that
                            //FIN implies PUSH for any segment text not yet delivered to the user.


                            if (State != TcpState.Closed &&
                                State != TcpState.Listen &&
                                State != TcpState.SynSent)
                            {
                                RCV_NXT += 1;

                                //Send an acknowledgment of the form
                                //<SEQ=SND.NXT><ACK=RCV.NXT><CTL=ACK>
                                //This acknowledgment should be piggybacked on a segment being transmitted if possible without incurring undue delay
                                var reply = InitialiseReply();
                                reply.Acknowledgment = true;
                                reply.AcknowledgmentNumber = RCV_NXT;
                                reply.SequenceNumber = SND_NXT;
                                Send(reply);


                                Log.Debug("Peer has sent FIN, we are acknowledging. IP ID:" + received.ipHeader.Id.ToString("x4"));



                                switch (State)
                                {
                                    case TcpState.Closed:
                                    case TcpState.Listen:
                                    case TcpState.SynSent:

                                        //  Do not process the FIN, if the state is CLOSED, LISTEN or SYN-SENT, since the segment is not acceptable.
                                        return true;

                                    // After the peer's FIN our side can still send. CanWrite stays
                                    // true in CloseWait, and a later Close moves on to LastAck.
                                    case TcpState.SynReceived:
                                    case TcpState.Established:
                                        //STATE = CLOSE-WAIT
                                        State = TcpState.CloseWait;
                                        break;

                                    // If the same segment also acknowledges our FIN, both
                                    // directions are finished and TIME-WAIT starts with a fresh
                                    // timer. Otherwise both sides are closing at once and the
                                    // connection waits in Closing for that ACK.
                                    case TcpState.FinWait1:

                                        //Our FIN has been has been acknowledged as well as the FIN from the remote host.
                                        if (SEG.AcknowledgmentNumber == SND_FIN)
                                        {
                                            timeWaitTimeout.Restart();
                                            retransmissionTimeout.Stop();
                                            userTimeout.Stop();
                                            //If our FIN has been ACKed (perhaps in this segment), then enter TIME-WAIT, start the time-wait timer, turn off the other timers;
                                            State = TcpState.TimeWait;
                                        }
                                        else
                                        {
                                            State = TcpState.Closing;
                                        }
                                        //Otherwise enter the CLOSING state.                                    
                                        break;
                                    // The peer's FIN arrives after our FIN was acknowledged, so
                                    // the connection enters TIME-WAIT, restarting its timer and
                                    // stopping the retransmission and user timers.
                                    case TcpState.FinWait2:
                                        //If the FIN bit is set, signal the user "connection closing" and
                                        //return any pending RECEIVEs with same message, advance RCV.NXT
                                        //over the FIN, and send an acknowledgment for the FIN.  Note
                                        //that FIN implies PUSH for any segment text not yet delivered
                                        //to the user.
                                        timeWaitTimeout.Restart();
                                        retransmissionTimeout.Stop();
                                        userTimeout.Stop();
                                        State = TcpState.TimeWait;
                                        break;

                                    // A repeated FIN in TIME-WAIT is acknowledged above and only
                                    // restarts the four-minute timer.
                                    case TcpState.TimeWait: //The only thing that can arrive in this state is a retransmission of the remote FIN.  Acknowledge it, and restart the 2 MSL timeout.
                                        timeWaitTimeout.Restart();
                                        break;
                                }
                            }
                        }
                        break;
                        #endregion Process FIN
                        #endregion SynReceived, Established, FinWait1, FinWAit2, CloseWait, Closing, LastAck, TimeWait
                }
                return true;
            }
        }

        #endregion ReceivePacket





        /// <summary>
        /// Fills in addresses, MACs and ports from the connection, and sets the window to RCV_WND
        /// cut to 16 bits. Callers then set the sequence number, acknowledgement and flags, so
        /// every outgoing segment advertises the current free receive space.
        /// </summary>
        private TransmitTcpPacket InitialiseReply()
        {

            var reply = new TransmitTcpPacket
            {
                DstIP = RemoteIPEndpoint.Address,
                DstMac = RemoteMAC,
                DstPort = (ushort)remoteIPEndpoint.Port,
                SrcIP = LocalIPEndpoint.Address,
                SrcMac = LocalMAC,
                SrcPort = (ushort)localIPEndpoint.Port,
                WindowSize = (ushort)RCV_WND
            };
            return reply;
        }

        private void Send(TransmitTcpPacket reply)
        {
            // Hands the packet to the shared transmit queue of the network processor. Sending is
            // not awaited here, and retransmission is managed separately through ReTransmitQueue.
            NetworkProcessor.QueueTransmitPacket(reply);
        }




        /// <summary>
        /// True in every state except Closed. CheckEndPoints uses it to stop a closed connection
        /// from claiming packets.
        /// </summary>
        public bool CanReceiveData
        {
            get
            {
                if (State == TcpState.Closed)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Each state either closes outright, queues a FIN for Tick or rejects the call. Because
        /// the FIN is queued behind earlier writes, data already passed to Send is segmented before
        /// the FIN goes out.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                Log.Debug("Close has been called. We are currently in " + State.ToString());

                switch (State)
                {
                    case TcpState.Closed:
                        Log.Warn("Connection is already closed");
                        return;

                    // No SYN has been acknowledged in Listen or SynSent, so closing just enters
                    // Closed and flushes the queues without telling the peer.
                    case TcpState.Listen:
                        State = TcpState.Closed;
                        return;

                    case TcpState.SynSent:
                        State = TcpState.Closed;
                        return;

                    case TcpState.SynReceived:
                        throw new NotImplementedException("Currently can't close a connection when the connection is in the SynReceived state.");

                    // The state moves to FinWait1 as soon as the FIN is queued, before Tick has
                    // sent it. CanWrite therefore turns false at once and later Send calls are
                    // refused.
                    case TcpState.Established:
                        TransmitQueue.Enqueue(new TransmitQueueItem
                        {
                            Finish = true
                        });

                        TCPLayer.NetworkStack.TriggerTickNow(); //Decrease latency

                        Log.Debug("Have queued a FIN.");
                        State = TcpState.FinWait1;

                        return;


                    case TcpState.FinWait1:
                    case TcpState.FinWait2:
                        Log.Warn("You Numpty, you have already called close on this port.");
                        return;

                    // The peer has already closed its side, so our FIN is the last step. LastAck
                    // waits for the ACK that matches SND_FIN.
                    case TcpState.CloseWait:
                        TransmitQueue.Enqueue(new TransmitQueueItem
                        {
                            Finish = true
                        });

                        TCPLayer.NetworkStack.TriggerTickNow(); //Decrease latency

                        Log.Debug("Have queued a FIN from CloseWait. We get into this state because the other peer has sent FIN before us.");
                        State = TcpState.LastAck;

                        return;

                    case TcpState.Closing:
                    case TcpState.LastAck:
                    case TcpState.TimeWait:
                        throw new InvalidOperationException("The connection is already closing");
                }
            }
        }

        /// <summary>
        /// ABORT of a connection the listener drops: <SEQ=SND.NXT><CTL=RST>, then Closed.
        /// </summary>
        internal void RejectHalfOpenConnection()
        {
            // Under the lock, a connection that is not already closed sends a RST at SND_NXT and
            // becomes Closed. Calling it again does nothing.
            lock (this)
            {
                if (State == TcpState.Closed)
                    return;

                var reply = InitialiseReply();
                reply.SequenceNumber = SND_NXT;
                reply.Reset = true;
                Send(reply);
                State = TcpState.Closed;
            }
        }

        /// <summary>
        /// Returns false without queuing when CanWrite is false. Otherwise the data is copied into
        /// a new queue item. A null array throws NullReferenceException in the item constructor,
        /// and an empty one queues an item that sends nothing.
        /// </summary>
        public bool Send(byte[] data, bool push = false)
        {
            if (CanWrite == false)
                return false;


            var x = new TransmitQueueItem(data)
            {
                Push = push,
            };



            // Only the enqueue needs the lock, since Tick may be peeking or dequeuing the same
            // queue at the same time.
            lock (this)
            {
                TransmitQueue.Enqueue(x);
            }


            // Asks the stack for an early Tick, so the data starts going out without waiting for
            // the next regular tick.
            TCPLayer.NetworkStack.TriggerTickNow(); //Decrease latency


            return true;
        }

        /// <summary>
        /// Reports readable data only in the states where the peer may still send. In CloseWait it
        /// returns false, even though ReadAllAvailable still drains the buffer there.
        /// </summary>
        public bool HasDataToRead
        {
            get
            {
                switch (State)
                {
                    case TcpState.Established:
                    case TcpState.FinWait1:
                    case TcpState.FinWait2:
                        return ReceiveStream.CanRead;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns -1 outside the listed states, so callers can tell no readable state apart from
        /// an empty buffer, which gives 0.
        /// </summary>
        public int AvailableDataToRead
        {
            get
            {
                switch (State)
                {
                    case TcpState.Established:
                    case TcpState.FinWait1:
                    case TcpState.FinWait2:
                        return ReceiveStream.AvailableData;

                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// CloseWait is included so data received before the peer's FIN can still be drained. Any
        /// other state returns an empty array without touching the buffer.
        /// </summary>
        public byte[] ReadAllAvailable()
        {
            switch (State)
            {
                case TcpState.Established:
                case TcpState.FinWait1:
                case TcpState.FinWait2:
                case TcpState.CloseWait:
                    ReceiveStream.ReadAll(out byte[] data);
                    return data;

                default:
                    return new byte[0];
            }

        }



        /// <summary>
        /// Passes the request straight to ReceiveStream with no state check. The value returned is
        /// the length argument as given.
        /// </summary>
        public int Read(byte[] buffer, int offset, int length)
        {
            ReceiveStream.Read(buffer, offset, length);
            return length;
        }
    }
}
