/*
 * Answers GET requests for a slot description. The requested index is checked against a fixed
 * ceiling and then against the current personality's footprint, and the matching slot's
 * description text is returned.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetSlotInfoDescriptionHandler : AHandler
    {
        private GET_RESPONSE_SLOT_DESCRIPTION response = new GET_RESPONSE_SLOT_DESCRIPTION();
        
        public GetSlotInfoDescriptionHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.SLOT_DESCRIPTION, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if(rdmPacket.Payload is GET_SLOT_DESCRIPTION request)
            {
                // A request for slot 600 is refused here, before any sub-device lookup.
                if(request.Slot > 511)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                var personality = RootDevice.SubDevices[rdmPacket.SubDevice].GetCurrentPersonality();
                // Valid indices run from 0 to Footprint-1, so with a footprint of 8, slot 8 is
                // refused.
                if (request.Slot >= personality.Footprint)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                var slotType = personality.Slots[request.Slot];
                response.Slot = request.Slot;
                // A missing description is sent as an empty string.
                response.SlotDescription = slotType.SlotTypeDescription ?? "";

                return new RdmResponseInfo(rdmPacket, response);
            }
            return null;
        }
    }
}
