/*
 * Runs RDM device discovery as a tick-driven state machine over a UID range held in LowerBound and
 * UpperBound. While Idle, Tick watches IdleTimer and calls Start, which sets the full range and
 * switches to Running. The Running sub-states broadcast ten un-mutes, then send
 * discovery-unique-branch (DUB) requests over the current range and react to what comes back.
 * Replies arrive from outside either through RxRDM, which queues them in DubReplies, or through
 * DiscTimeout, DiscCollision and CleanResponse, which only act while a DUB reply is awaited. A
 * clean reply leads to a mute of that UID through its remote responder, after which the search
 * climbs the tree and flips direction.
 */
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.E120
{
    using Payloads;
    using Ticks;
    using static Constants;

    class DiscoveryProcess : ITick
    {
        /// <summary>
        /// Destination of the broadcast un-mute and DUB packets, built once per instance from six
        /// 0xFF bytes.
        /// </summary>
        readonly RdmUid BROADCAST_ADDRESS = new RdmUid(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });

        /// <summary>
        /// Range sent in each DUB; Start sets it to the full discovery range, and both bounds are
        /// handed to MoveDownTree and MoveUpTree.
        /// </summary>
        RdmUid LowerBound;
        RdmUid UpperBound;
        /// <summary>
        /// UID from the last clean reply, used as the destination of the DISC_MUTE built in
        /// ProcessCleanResponse.
        /// </summary>
        RdmUid ResponseUid;

        /// <summary>
        /// Counts un-mute broadcasts that were actually sent; Initialise resets it and SendUnMutes
        /// moves on once it reaches 10.
        /// </summary>
        int UnmuteCounter;

        /// <summary>
        /// Minimum spacing between un-mute broadcasts, restarted after each successful send.
        /// </summary>
        TickTimer UnmuteDelay = TickTimer.NewTimerInMilliseconds(25);

        /// <summary>
        /// The constructor force-expires this 120 s timer, so the first Tick while Idle starts
        /// discovery at once.
        /// </summary>
        TickTimer IdleTimer = TickTimer.NewTimerInSeconds(120);

        private IRdmPort Port { get; set; }

        public enum DiscoveryState { Idle, Running }
        public enum DiscoverySubState { Initialise, SendUnMutes, SendDUB, WaitForDUBResponse, ProcessCollision, ProcessTimeout, ProcessCleanResponse, ProcessMute }

        public DiscoveryState State { get; private set; }
        public DiscoverySubState SubState { get; private set; }

        /// <summary>
        /// Filled by RxRDM; WaitForDUBResponse uses its count to tell silence, one reply and
        /// several replies apart.
        /// </summary>
        private Queue<DISCOVERY_UNIQUE_BRANCH_RESPONSE> DubReplies = new Queue<DISCOVERY_UNIQUE_BRANCH_RESPONSE>();

        /// <summary>
        /// Task for the pending DISC_MUTE, polled by ProcessMute on each Tick.
        /// </summary>
        System.Threading.Tasks.Task<RdmMessageEventArgs> muteResponse;

        public DiscoveryProcess(IRdmPort Port)
        {
            this.Port = Port;
            this.State = DiscoveryState.Idle;
            this.IdleTimer.ForceExpire();

        }

        /// <summary>
        /// Advances the machine by at most one sub-state per call, so discovery only progresses
        /// while the owner keeps calling Tick.
        /// </summary>
        public void Tick(long tick)
        {
            switch (State)
            {
                case DiscoveryState.Idle:
                    // Start sets the bounds, so the run that follows has a range to search.
                    if (IdleTimer.HasElapsed())
                    {
                        Start();
                    }
                    break;
                case DiscoveryState.Running:
                    switch (this.SubState)
                    {
                        // Force-expiring UnmuteDelay lets the first un-mute go out on the next
                        // Tick without waiting 25 ms.
                        case DiscoverySubState.Initialise:
                            UnmuteCounter = 0;
                            SubState = DiscoverySubState.SendUnMutes;
                            UnmuteDelay.ForceExpire();

                            break;
                        case DiscoverySubState.SendUnMutes:
                            // Each un-mute needs both the port lock and a successful send; if
                            // either fails the counter stays put and the step is retried next
                            // Tick.
                            if (UnmuteCounter < 10)
                            {
                                if (UnmuteDelay.HasElapsed())
                                {
                                    if (Port.SetLock(this))
                                    {
                                        byte result;
                                        if (Port.SendRdmPacket(new RdmPacket(BROADCAST_ADDRESS, Port.PortUid, 0, new DISCOVERY_DISC_UN_MUTE()), this, out result))
                                        {
                                            UnmuteCounter++;
                                            UnmuteDelay.Restart();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SubState = DiscoverySubState.SendDUB;
                            }
                            break;
                        case DiscoverySubState.SendDUB:
                            // The state only moves on once the lock is taken and the DUB for the
                            // current bounds is sent; otherwise the same DUB is retried next Tick.
                            muteResponse = null;
                            if (Port.SetLock(this))
                            {
                                byte result;
                                if (Port.SendRdmPacket(new RdmPacket(BROADCAST_ADDRESS, Port.PortUid, 0, new DISCOVERY_UNIQUE_BRANCH(LowerBound, UpperBound)), this, out result))
                                {
                                    SubState = DiscoverySubState.WaitForDUBResponse;
                                }
                            }
                            break;
                        case DiscoverySubState.WaitForDUBResponse:
                            // Decided on the first Tick after the DUB went out, from whatever
                            // RxRDM has queued by then. Two or more replies are discarded and the
                            // same range is queried again.
                            if (DubReplies.Count == 0)
                            {
                                SubState = DiscoverySubState.ProcessTimeout;
                            }
                            else if (DubReplies.Count == 1)
                            {
                                // One reply that fails IsValid is treated as several devices
                                // answering together; a valid one gives the UID to mute.
                                var reply = DubReplies.Dequeue();
                                if (reply.IsValid)
                                {
                                    ResponseUid = reply.UID;
                                    SubState = DiscoverySubState.ProcessCleanResponse;
                                }
                                else
                                {
                                    SubState = DiscoverySubState.ProcessCollision;
                                }
                            }
                            else if (DubReplies.Count > 1)
                            {
                                DubReplies.Clear();
                                SubState = DiscoverySubState.SendDUB;
                            }
                            else
                            {
                                SubState = DiscoverySubState.SendDUB;
                            }
                            break;
                        case DiscoverySubState.ProcessCollision:
                            // Passes the range and the current direction to MoveDownTree, which
                            // narrows the range. The narrowed range is then sent again.
                            RdmUid.MoveDownTree(LowerBound, UpperBound, direction);
                            SubState = DiscoverySubState.SendDUB;
                            break;
                        case DiscoverySubState.ProcessTimeout:
                            // Runs after a silent branch and after a completed mute: the bounds go
                            // to MoveUpTree, the direction is inverted and another DUB follows.
                            SubState = DiscoverySubState.SendDUB;
                            RdmUid.MoveUpTree(LowerBound, UpperBound);
                            direction = !direction;
                            break;
                        case DiscoverySubState.ProcessCleanResponse:
                            // The mute is sent as a unicast packet through the responder found for
                            // ResponseUid, not as a broadcast on the port.
                            var responder = RdmRemoteProcessor.GetRdmResponder(ResponseUid);
                            this.muteResponse = responder.SendPacketAsync(new RdmPacket(this.ResponseUid, Port.PortUid, 0, new DISCOVERY_DISC_MUTE()));
                            // After a mute is sent the process waits for it in ProcessMute and
                            // then moves on through the rest of the range.
                            SubState = DiscoverySubState.ProcessMute;
                            break;
                        case DiscoverySubState.ProcessMute:
                            // IsFaulted is tested before IsCompleted because a faulted task also
                            // reports completed. A failed mute repeats the DUB over the same
                            // range, and a mute still running leaves the state unchanged.
                            if (muteResponse == null)
                            {
                                SubState = DiscoverySubState.SendDUB;
                            }
                            else if (muteResponse.IsFaulted)
                            {
                                SubState = DiscoverySubState.SendDUB;
                            }
                            else if (muteResponse.IsCompleted)
                            {
                                SubState = DiscoverySubState.ProcessTimeout;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// On the first run SubState still holds its default, Initialise, so the un-mute phase
        /// comes first; calling Start while Running does not restart the search.
        /// </summary>
        public void Start()
        {
            if (State == DiscoveryState.Running)
            {
                return;
            }

            // The bounds are set from RdmUid.MinimumUid and RdmUid.MaximumRdmDiscoveryUid;
            // SubState is not reset here.
            LowerBound = RdmUid.MinimumUid;
            UpperBound = RdmUid.MaximumRdmDiscoveryUid;

            this.State = DiscoveryState.Running;
        }

        /// <summary>
        /// Callback for a DUB that got no answer; ignored unless a DUB reply is being awaited.
        /// </summary>
        public void DiscTimeout()
        {
            if (this.SubState == DiscoverySubState.WaitForDUBResponse)
            {
                SubState = DiscoverySubState.ProcessTimeout;
            }
        }

        /// <summary>
        /// Callback for a garbled DUB answer; ignored unless a DUB reply is being awaited.
        /// </summary>
        public void DiscCollision()
        {
            if (this.SubState == DiscoverySubState.WaitForDUBResponse)
            {
                SubState = DiscoverySubState.ProcessCollision;
            }
        }

        /// <summary>
        /// Search direction handed to MoveDownTree; starts false and is toggled every time
        /// ProcessTimeout runs.
        /// </summary>
        bool direction;

        /// <summary>
        /// Callback for a clean DUB answer; records the UID only while a DUB reply is awaited.
        /// </summary>
        public void CleanResponse(RdmUid UID)
        {
            if (this.SubState == DiscoverySubState.WaitForDUBResponse)
            {
                ResponseUid = UID;
                SubState = DiscoverySubState.ProcessCleanResponse;
            }
        }

        /// <summary>
        /// Replies arriving while Idle are dropped rather than queued.
        /// </summary>
        internal void RxRDM(DISCOVERY_UNIQUE_BRANCH_RESPONSE discResponse)
        {
            if (State == DiscoveryState.Running)
            {
                DubReplies.Enqueue(discResponse);
            }
        }
    }
}
