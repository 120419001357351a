/*
 * Tracks one parameter (PID) of a remote RDM responder and keeps its latest response payload. On
 * each Tick a small state machine starts with a GET: it builds the request payload by reflection
 * from the type registered for the PID, sends it through the responder and waits on the returned
 * task. Once the task finishes it stores the reply and sits Idle until the 45 s refresh timer
 * elapses, then GETs again. Replies from the responder's queued-message path are taken in by
 * ReplyFromQueuedMessage. The Setting and WaitingForSet states only return to Idle.
 */
using System;
using System.Linq;
using System.Reflection;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    using System.Threading.Tasks;
    using Ticks;
    using static Constants;

    public class RemoteRdmPidStatus : ITick
    {
        /// <summary>
        /// Refresh interval for the GET, restarted while a GET is awaited and when a queued reply
        /// arrives.
        /// </summary>
        private TickTimer NeedsToBeRefreshed = TickTimer.NewTimerInSeconds(45);

        private enum ParameterState { Initialising, Getting, WaitingForGet, Setting, WaitingForSet, Idle }
        private ParameterState Status;

        public RemoteRdmPidStatus(IRemoteRdmResponder device, ushort pid)
        {
            this.PID = pid;
            this.Responder = device;
        }

        public ushort PID { get; private set; }

        public string Display
        {
            get
            {
                RDM_PID pid;

                if (Enum.TryParse(this.PID.ToString(), out pid))
                {
                    return pid.GetDescription();
                }
                else
                {
                    return string.Format("0x{0:X4}", PID);
                }

            }
        }

        public string PIDName => Constants.GetRdmPidString(this.PID);

        public bool IsIdle => Status == ParameterState.Idle;

        public RdmPayload RequestPayload { get; internal set; }
        public RdmPayload ResponsePayload { get; internal set; }

        private Task<RdmMessageEventArgs> task;
        IRemoteRdmResponder Responder;

        public void Tick(long tick)
        {
            switch (this.Status)
            {
                // Issue any appropriate commands on startup
                case ParameterState.Initialising:
                    this.Status = ParameterState.Getting;
                    break;
                // Issue a GET command for this parameter. If the parameter is unsuported then revert to Idle. If it is supported then
                // move to WaitingForGet
                case ParameterState.Getting:
                    // With no GET payload type registered, the PID cannot be queried and the
                    // parameter sits Idle until the next refresh.
                    var payloadType = RdmPayload.GetPayloadType((byte)RDM_COMMAND_CLASS.GET, this.PID);

                    if (payloadType == null)
                    {
                        this.Status = ParameterState.Idle;
                        return;
                    }

                    // Any property carrying RdmFieldAttribute stops the GET and leaves the state
                    // Idle, so only field-less payload types are instantiated and sent.
                    this.Status = ParameterState.Idle;
                    // Validate that we can create a packet for this payload
                    foreach (PropertyInfo info in payloadType.GetProperties())
                    {
                        if (info.GetCustomAttributes(typeof(RdmFieldAttribute), true).Count() > 0)
                        {
                            this.Status = ParameterState.Idle;
                            return;
                        }
                    }

                    // Created through its parameterless constructor, which the payload type must
                    // therefore have.
                    var payload = (RdmPayload)Activator.CreateInstance(payloadType);

                    this.RequestPayload = payload;

                    // Addressed to the responder's UID and sub-device, with the port's own UID as
                    // the source.
                    this.task = this.Responder.SendPacketAsync(new RdmPacket(this.Responder.Uid, Responder.Port.PortUid, this.Responder.SubDeviceIndex, payload));

                    this.Status = ParameterState.WaitingForGet;
                    break;
                // Monitor if the GET command has completed, and extract any information
                case ParameterState.WaitingForGet:
                    // Restarted on every Tick of the wait, so the next refresh falls due 45 s
                    // after the wait ends.
                    NeedsToBeRefreshed.Restart(tick);

                    if (this.task == null)
                    {
                        this.Status = ParameterState.Idle;
                        return;
                    }

                    if (this.task.IsCompleted)
                    {
                        // A faulted task, such as an exchange that timed out, is dropped; the next
                        // attempt waits for the refresh interval.
                        if (this.task.IsFaulted)
                        {
                            this.Status = ParameterState.Idle;
                            return;
                        }

                        // A response is kept only when the exchange returned exactly one packet
                        // pair that holds an RDM reply; any other result leaves the previous
                        // ResponsePayload in place.
                        if (task.Result.Packets.Count() == 1)
                        {
                            if (task.Result.Packets.First().ResponseRdmPacket != null)
                            {
                                this.ResponsePayload = task.Result.Packets.First().ResponseRdmPacket.Payload;
                            }
                        }

                        this.Status = ParameterState.Idle;
                        return;
                    }
                    break;
                case ParameterState.Setting:
                    this.Status = ParameterState.Idle;
                    break;
                case ParameterState.WaitingForSet:
                    this.Status = ParameterState.Idle;
                    break;
                case ParameterState.Idle:
                    if (NeedsToBeRefreshed.HasElapsed(tick))
                    {
                        this.Status = ParameterState.Getting;
                    }
                    break;
            }
        }

        public override string ToString() => Display;

        /// <summary>
        /// Accepts a queued reply only when its PID matches, and counts it as a refresh.
        /// </summary>
        internal void ReplyFromQueuedMessage(RdmPayload payload)
        {
            if (payload.PID == this.PID)
            {
                NeedsToBeRefreshed.Restart();
                ResponsePayload = payload;
            }
        }

        /// <summary>
        /// Looks up a payload for the PID under the GET or SET command class and wraps it in a
        /// packet to this responder. Returns null when no payload is registered.
        /// </summary>
        private RdmPacket GeneratePacket(bool Get = true)
        {
            RdmPayload payload = null;

            if (Get)
            {
                payload = RdmPayload.GetPayload((byte)RDM_COMMAND_CLASS.GET, this.PID);
            }
            else
            {
                payload = RdmPayload.GetPayload((byte)RDM_COMMAND_CLASS.SET, this.PID);
            }
            if (payload == null)
            {
                return null;
            }

            return new RdmPacket(this.Responder.Uid, Responder.Port.PortUid, this.Responder.SubDeviceIndex, payload);
        }

        public virtual RdmPacket GenerateSetPacket() => GeneratePacket(false);

        public virtual RdmPacket GenerateGetPacket() => GeneratePacket();
    }
}
