/*
 * Serves GET requests for queued messages on the root device only. If the device queue holds
 * messages, the next one is taken, remembered as the last sent, and returned with the sub-device
 * address, payload and response type it was queued with. If the queue is empty, the requested
 * status type decides the reply: a repeat of the last message, a NACK for the cleared types, or a
 * shared empty status payload. The remembered message persists between calls so that a later
 * repeat request can return it.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class QueuedMessagesHandler : AHandler
    {
        public QueuedMessagesHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.QUEUED_MESSAGE, device, false, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // Only responds to root
            if (rdmPacket.SubDevice != 0)
                return Nack(rdmPacket, RDM_NACK_REASONS.SUB_DEVICE_OUT_OF_RANGE);

            if (rdmPacket.Payload is GET_QUEUED_MESSAGE request)
            {
                // A status type of NONE is refused outright.
                if (request.StatusType == RDM_STATUS_TYPES.RDM_STATUS_NONE)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                RdmPayload response = null;
                
                // no queued messages
                if(RootDevice.MessageCount == 0)
                {
                    switch (request.StatusType)
                    {
                        // resend the last message
                        case RDM_STATUS_TYPES.RDM_STATUS_GET_LAST_MESSAGE:
                            // The last message is resent as it was. The incoming packet's
                            // SubDevice is overwritten so that the reply carries the original
                            // sub-device address. If nothing has been sent yet, the code falls
                            // through to the empty response.
                            if(LastSentMessage != null)
                            {
                                rdmPacket.SubDevice = LastSentMessage.SubDevice;
                                return new RdmResponseInfo(rdmPacket,
                                    LastSentMessage.ResponsePayload,
                                    LastSentMessage.ResponseType);
                            }
                            break;

                        // messages which get an empty response
                        case RDM_STATUS_TYPES.RDM_STATUS_ERROR:
                        case RDM_STATUS_TYPES.RDM_STATUS_ADVISORY:
                        case RDM_STATUS_TYPES.RDM_STATUS_WARNING:
                            break;

                        // messages which are NACKs
                        case RDM_STATUS_TYPES.RDM_STATUS_ADVISORY_CLEARED:
                        case RDM_STATUS_TYPES.RDM_STATUS_ERROR_CLEARED:
                        case RDM_STATUS_TYPES.RDM_STATUS_WARNING_CLEARED:
                            // Cleared status types are not valid selectors here and are answered
                            // with a NACK.
                            return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                        default:
                            // do nothing, build an empty response
                            break;
                    }
                }
                else
                {
                    // Dequeuing a message also makes it the remembered last message. The packet's
                    // SubDevice is rewritten to the queued message's sub-device before the reply
                    // is built.
                    var message = RootDevice.GetNextQueuedMessage();
                    // If no message comes back despite a non-zero count, the empty response is
                    // used.
                    if(message != null)
                    {
                        LastSentMessage = message;
                        rdmPacket.SubDevice = LastSentMessage.SubDevice;
                        return new RdmResponseInfo(rdmPacket, 
                            LastSentMessage.ResponsePayload, 
                            LastSentMessage.ResponseType);
                    }
                }

                // return empty payload
                if (response == null)
                {
                    // The empty reply is also remembered as LastSentMessage, so a later repeat
                    // request returns the empty payload again.
                    response = EmptyStatusMessage;
                    LastSentMessage = new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
                    return LastSentMessage;
                }
            }
            return null;
        }

        /// <summary>
        /// This field holds state for each handler instance and stays null until the first reply is
        /// built.
        /// </summary>
        RdmResponseInfo LastSentMessage;

        /// <summary>
        /// A single static payload instance is shared by every empty reply.
        /// </summary>
        private static readonly GET_RESPONSE_STATUS_MESSAGES EmptyStatusMessage = new GET_RESPONSE_STATUS_MESSAGES(0);
    }
}
