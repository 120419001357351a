/*
 * Answers a GET of SLOT_INFO with the offset, type and label ID of each slot in a sub-device's
 * current DMX personality, and pages through ACK_OVERFLOW replies when the slots do not fit in one
 * reply.
 */
using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetSlotInfoHandler : AHandler
    {
        public GetSlotInfoHandler(IEmulatedRdmDevice device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.SLOT_INFO, device, true, false) { }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The sub-device is chosen by the request's SubDevice number, and the slots come from
            // whichever personality is current at the time of each request.
            var slots = RootDevice.SubDevices[rdmPacket.SubDevice].GetCurrentPersonality().Slots;
            int numOfslots = slots.Count();
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            DmxPersonality.DmxSlot[] dmxSlots;
            // Each slot counts as 5 bytes, so paging starts above 46 slots. Example with 100
            // slots: counters 0 and 1 send 46 each with ACK_OVERFLOW, and counter 2 has offset 92
            // and sends 8 as ACK.
            if (numOfslots * 5 > 230)
            {
                // Offsets and counts in this branch are in slots, with 46 per page.
                int offset = Device.RootDevice.AckOverflowCounter * 46;
                int remainingBytes = slots.Length - offset;

                if (remainingBytes > 46)
                {
                    responseType = RDM_RESPONSE_TYPE.ACK_OVERFLOW;
                    remainingBytes = 46;
                }
                dmxSlots = new DmxPersonality.DmxSlot[remainingBytes];
                for (int i = 0; i < remainingBytes; i++)
                {
                    dmxSlots[i] = slots[offset + i];
                }
            }
            else
            {
                dmxSlots = slots;
            }
            GET_RESPONSE_SLOT_INFO response = new GET_RESPONSE_SLOT_INFO((byte)dmxSlots.Count());
            for (uint i = 0; i < dmxSlots.Length; i++)
            {
                response.SlotOffset[i] = dmxSlots[i].Offset;
                response.SlotType[i] = dmxSlots[i].IdType;
                response.SlotLabelID[i] = dmxSlots[i].IdDefintion;
            }

            return new RdmResponseInfo(rdmPacket, response, responseType);
        }
    }
}
