/*
 * Sends RDM requests to one remote responder, one at a time, driven by Tick. TransmitPacketAsync
 * queues a packet with a TaskCompletionSource and returns its task. When idle, Tick takes the next
 * packet and sends it under the port lock. ReplyProcessor matches replies pushed in by
 * ProcessReply against the transaction number of the latest send. ACK completes the exchange,
 * NACK_REASON fails it, ACK_TIMER extends the deadline and ACK_OVERFLOW re-sends the command for
 * the next part. Completion, error or timeout resolves the task and resets state for the next
 * queued request.
 */
namespace QuataNex.Common.Protocols.E120
{
    using Payloads;
    using Ticks;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using static Constants;
    using System.Threading.Tasks;

    public class RdmPacketExchange
    {
        IRemoteRdmResponder Responder;

        public RdmMessageState State { get; private set; }

        /// <summary>
        /// Reply deadline of 1 s from each successful send, also handed to SetLock; ACK_TIMER
        /// replies extend it.
        /// </summary>
        private TickTimer Timeout = TickTimer.NewTimerInSeconds(1.0d);

        private TickTimer DelayTimer;

        /// <summary>
        /// Consecutive failed send attempts, reset on every successful send.
        /// </summary>
        private int TxRetryCount;

        private const int MAX_TX_RETRIES = 100;

        /// <summary>
        /// Key of the latest entry in SequencePackets; -1 means nothing is queued, so the first
        /// packet gets key 0.
        /// </summary>
        private int PacketCounter = -1;

        /// <summary>
        /// One entry per send of the current request, the first command plus one per ACK_OVERFLOW
        /// continuation, each holding its transaction number and reply once known.
        /// </summary>
        private ConcurrentDictionary<int, RdmTxRxPackagePair> SequencePackets = new ConcurrentDictionary<int, RdmTxRxPackagePair>();

        /// <summary>
        /// Pending requests, touched only under a lock in TransmitPacketAsync and Tick.
        /// </summary>
        private Queue<Tuple<RdmPacket, TaskCompletionSource<RdmMessageEventArgs>>> txPacketQueue = new Queue<Tuple<RdmPacket, TaskCompletionSource<RdmMessageEventArgs>>>();
        /// <summary>
        /// Replies pushed by ProcessReply; TryPop takes the newest first, one per Tick.
        /// </summary>
        private ConcurrentStack<RdmPacket> rxPackets = new ConcurrentStack<RdmPacket>();

        /// <summary>
        /// Completion source of the active request; null means no request is in progress.
        /// </summary>
        TaskCompletionSource<RdmMessageEventArgs> transmitTask;

        public RdmPacketExchange(IRemoteRdmResponder remoteResponder)
        {
            Responder = remoteResponder;
        }

        /// <summary>
        /// Adds the packet under the next counter value with no transaction number or reply yet;
        /// Tick always sends the entry at the current counter.
        /// </summary>
        private void QueueNextTxPacket(RdmPacket packet)
        {
            this.PacketCounter++;

            this.SequencePackets.GetOrAdd(this.PacketCounter, new RdmTxRxPackagePair(null, packet, null));
        }

        public RdmMessageEventArgs Tick(long tick)
        {
            // A new request starts only when none is active and the state is Idle, so requests run
            // strictly one at a time in queue order.
            if ((transmitTask == null) && (State == RdmMessageState.Idle) && (!HasEmptyQueue))
            {
                Tuple<RdmPacket, TaskCompletionSource<RdmMessageEventArgs>> txPacket;
                lock (txPacketQueue)
                {
                    txPacket = txPacketQueue.Dequeue();
                }
                transmitTask = txPacket.Item2;
                QueueNextTxPacket(txPacket.Item1);

                State = RdmMessageState.NotSent;
            }


            if ((State == RdmMessageState.NotSent) || (State == RdmMessageState.AdditonalTx))
            {
                // Sending needs the port lock; without it the attempt is repeated on the next
                // Tick.
                if ((DelayTimer?.HasElapsed(tick) ?? true) &&
                    Responder.Port.SetLock(this, Timeout))
                {
                    RdmTxRxPackagePair current = SequencePackets[PacketCounter];
                    byte transactionNumber;
                    if (Responder.Port.SendRdmPacket(current.CommandPacket, this, out transactionNumber))
                    {
                        Timeout.Restart(tick);
                        // Broadcasts get no reply, so they complete as soon as they are sent.
                        if (current.CommandPacket.IsBroadcast)
                        {
                            State = RdmMessageState.Complete;
                        }
                        else
                        {
                            State = RdmMessageState.WaitingForFirstReply;
                        }

                        // Stores the transaction number the port assigned, so ReplyProcessor can
                        // match the reply to this send.
                        SequencePackets[PacketCounter] = new RdmTxRxPackagePair(transactionNumber, current.CommandPacket, null);
                        TxRetryCount = 0;
                    }
                    else
                    {
                        // The request ends in Error on the 101st consecutive failed send.
                        TxRetryCount++;
                        if (TxRetryCount > MAX_TX_RETRIES)
                        {
                            TxRetryCount = 0;
                            State = RdmMessageState.Error;
                        }
                    }
                }
            }

            // Runs on every Tick, so a reply can move State to Complete or Error within the same
            // call.
            ReplyProcessor();

            if (State == RdmMessageState.Complete)
            {
                RdmMessageEventArgs result = new RdmMessageEventArgs(this.SequencePackets.Values.ToList());

                // Complete and Error both resolve the task normally with the collected pairs, and
                // MsgState tells them apart; only a timeout faults the task.
                transmitTask.SetResult(result);

                Reset();

                return result;
            }else if (State == RdmMessageState.Error)
            {
                RdmMessageEventArgs result = new RdmMessageEventArgs(this.SequencePackets.Values.ToList(), State);

                transmitTask.SetResult(result);

                Reset();
                return result;
            }else if((transmitTask != null) &&                          // We have an outstanding task
                     (State != RdmMessageState.NotSent) &&              // We have sent a message but...
                     (State != RdmMessageState.AdditonalTx) &&          // not sent an additional tx message
                     Timeout.HasElapsed(tick))                          // But have we had a timeout
            {
                State = RdmMessageState.Error;

                RdmMessageEventArgs result = new RdmMessageEventArgs(this.SequencePackets.Values.ToList(), State);
                transmitTask.SetException(new Exception("Timeout"));
                Reset();

                return result;
            }

            // Result for a Tick that finished nothing; it carries the current state and no
            // packets.
            return new RdmMessageEventArgs(State);
        }

        /// <summary>
        /// Also drops unprocessed replies, so a late reply cannot be matched against the next
        /// request.
        /// </summary>
        private void Reset()
        {
            this.State = RdmMessageState.Idle;
            this.transmitTask = null;
            this.SequencePackets.Clear();
            this.PacketCounter = -1;
            this.rxPackets.Clear();
}

        /// <summary>
        /// Handles at most one received packet per call; a reply whose transaction number differs
        /// from the latest send is discarded.
        /// </summary>
        private void ReplyProcessor()
        {
            RdmPacket reply;
            if (rxPackets.TryPop(out reply))
            {
                if (this.SequencePackets.Count != 0)
                {
                    byte? replyTxNumber = reply.TransactionNumber;

                    // Only the latest entry is compared, so a reply to an earlier overflow part no
                    // longer matches.
                    if (replyTxNumber == this.SequencePackets[this.PacketCounter].TransactionNumber)
                    {
                        RdmTxRxPackagePair original = this.SequencePackets[this.PacketCounter];

                        this.SequencePackets[this.PacketCounter] = new RdmTxRxPackagePair(original.TransactionNumber, original.CommandPacket, reply);

                        RdmPayload payload = reply.Payload;

                        // ACK, ACK_TIMER and NACK_REASON release the port lock. ACK_OVERFLOW keeps
                        // the lock and re-queues the same command so the next send fetches the
                        // following part.
                        if (reply.ResponseType == RDM_RESPONSE_TYPE.ACK)
                        {
                            Responder.Port.ClearLock(this);

                            State = RdmMessageState.Complete;
                        }
                        else if (reply.ResponseType == RDM_RESPONSE_TYPE.ACK_TIMER)
                        {
                            //This is expected as part of a queued commnand, spells out how long this transaction expects to be delay for.
                            RDM_ACK_TIMER ackTimer = payload as RDM_ACK_TIMER;
                            if (ackTimer != null)
                            {
                                Responder.Port.ClearLock(this);

                                // Extends the deadline by EstimatedResponseTime times 1,000,000 in
                                // the timer's units; for example, 2.5 adds 2500000.
                                this.Timeout.Extend((long)(ackTimer.EstimatedResponseTime * 1000000));
                            }
                            else
                            {
                                State = RdmMessageState.Error;
                            }
                        }
                        else if (reply.ResponseType == RDM_RESPONSE_TYPE.NACK_REASON)
                        {
                            Responder.Port.ClearLock(this);

                            State = RdmMessageState.Error;
                        }
                        else if (reply.ResponseType == RDM_RESPONSE_TYPE.ACK_OVERFLOW)
                        {
                            State = RdmMessageState.AdditonalTx;
                            QueueNextTxPacket(original.CommandPacket);
                        }
                        else
                        {
                            // Any other response type throws out of Tick.
                            throw new InvalidOperationException("Response type was unrecognised of range");
                        }
                    }
                }
            }
        }

        public bool HasEmptyQueue { get { return txPacketQueue.Count == 0; } }

        /// <summary>
        /// Returns at once; the task completes only after Tick later processes this packet, so the
        /// exchange must keep being ticked.
        /// </summary>
        public Task<RdmMessageEventArgs> TransmitPacketAsync(RdmPacket Packet)
        {
            var source = new TaskCompletionSource<RdmMessageEventArgs>();
            lock (txPacketQueue)
            {
                txPacketQueue.Enqueue(new Tuple<RdmPacket, TaskCompletionSource<RdmMessageEventArgs>>(Packet, source));
            }
            return source.Task;
        }

        /// <summary>
        /// Only buffers the reply; matching happens in the next ReplyProcessor pass.
        /// </summary>
        public void ProcessReply(RdmPacket rdmPacket)
        {
            rxPackets.Push(rdmPacket);
        }
    }

    /// <summary>
    /// Outcome of one exchange: the packet pairs and the final state. The state-only constructor
    /// leaves Packets null.
    /// </summary>
    public class RdmMessageEventArgs : EventArgs
    {
        public RdmMessageEventArgs(RdmMessageState state)
            : this(null, state)
        {
        }

        public RdmMessageEventArgs(IEnumerable<RdmTxRxPackagePair> packets, RdmMessageState state = RdmMessageState.Complete)
        {
            Packets = packets;
            MsgState = state;
        }

        public IEnumerable<RdmTxRxPackagePair> Packets { get; private set; }

        public RdmMessageState MsgState { get; private set; }

        /// <summary>
        /// Needs Packets to be set; on a state-only result, Where is called on null and throws.
        /// </summary>
        public RdmPacket[] Responses => Packets.Where(p => p.ResponseRdmPacket != null).Select(p => p.ResponseRdmPacket).ToArray();

        public override string ToString() => this.MsgState.ToString();
    }

    /// <summary>
    /// Pairs one sent command with its transaction number and reply. The reply is held as a DMX
    /// packet, and ResponseRdmPacket returns it as an RdmPacket, or null when it is not one.
    /// </summary>
    public struct RdmTxRxPackagePair
    {

        public RdmTxRxPackagePair(byte? TransactionNumber, RdmPacket CommandPacket, E111.DmxPacket ResponsePacket)
        {
            this.TransactionNumber = TransactionNumber;
            this.CommandPacket = CommandPacket;
            this.ResponsePacket = ResponsePacket;
        }

        public byte? TransactionNumber { get; private set; }
        public RdmPacket CommandPacket { get; private set; }
        public E111.DmxPacket ResponsePacket { get; private set; }

        public RdmPacket ResponseRdmPacket => this.ResponsePacket as RdmPacket;
    }
}
