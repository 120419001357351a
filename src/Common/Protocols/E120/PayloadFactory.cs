/*
 * Builds the payload object for a received RDM parameter block. For the three response command
 * classes, ACK_TIMER and NACK_REASON replies get their dedicated payload types whatever the PID.
 * Everything else is looked up by command class and PID; if no type matches, the buffer is wrapped
 * in a plain RdmPayload.
 */
using System;
using System.Linq;

namespace QuataNex.Common.Protocols.E120
{
    using Protocols.E120.Payloads;
    using static Constants;

    public static class PayloadFactory
    {
        public static RdmPayload Rdm_ParamatorDataFacory(IBuffer message, ushort pid, byte commandClass, byte ResponseType)
        {
            // Fails fast when the registered payload type table is empty.
            if (RdmPayload.RdmTypes.Count() == 0)
            {
                throw new Exception("Failed to build list of PIDs");
            }

            switch (commandClass)
            {
                case (byte)RDM_COMMAND_CLASS.DISCOVERY_RESPONSE:
                case (byte)RDM_COMMAND_CLASS.GET_RESPONSE:
                case (byte)RDM_COMMAND_CLASS.SET_RESPONSE:

                    if (ResponseType == (byte)RDM_RESPONSE_TYPE.ACK_TIMER)
                    {
                        return new RDM_ACK_TIMER(message);
                    }
                    else if (ResponseType == (byte)RDM_RESPONSE_TYPE.NACK_REASON)
                    {
                        return new RDM_NACK_REASON(message);
                    }

                    break;
            }

            return RdmPayload.GetPayload(commandClass, pid, message) ?? new RdmPayload(message);

        }
    }

}
