/*
 * Answers GET DEFAULT_SLOT_VALUE with the offset and default value of each slot in the addressed
 * sub-device's current personality. Short lists go out whole in one ACK. Longer lists are split
 * into pages of 77 slots, and the root device's ACK-overflow counter picks the page. Every page
 * except the last is marked ACK_OVERFLOW.
 */
using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Common.Protocols.E120.DmxPersonality;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDefaultSlotValueHandler : AHandler
    {
        public GetDefaultSlotValueHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DEFAULT_SLOT_VALUE, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DmxSlot[] slots = RootDevice.SubDevices[rdmPacket.SubDevice].GetCurrentPersonality().Slots;
            int slotCount = slots.Count();
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            DmxSlot[] sentSlots;
            // Each slot entry takes 3 bytes, so paging starts only above 77 slots (77 × 3 = 231).
            if (slotCount * 3 > 231) //231 is the define maxmimum, so 3 slots on first page
            {
                // Example with 200 slots: counter 0 sends slots 0–76 as ACK_OVERFLOW, counter 1
                // sends 77–153 as ACK_OVERFLOW, and counter 2 sends the remaining 46 as a plain
                // ACK.
                int skipCount = Device.RootDevice.AckOverflowCounter * 77; //77 is the defined output by RDM spec
                int count = slots.Length - skipCount;
                if (count > 77) //77 is the defined output by RDM spec
                {
                    responseType = RDM_RESPONSE_TYPE.ACK_OVERFLOW;
                    count = 77; //77 is the defined output by RDM spec
                }
                sentSlots = new DmxSlot[count];

                for (int i = 0; i < count; i++) sentSlots[i] = slots[skipCount + i];
            }
            else
            {
                sentSlots = slots;
            }

            // The byte cast cannot truncate, since both paths leave at most 77 entries in
            // sentSlots.
            var response = new GET_RESPONSE_DEFAULT_SLOT_VALUE((byte)(sentSlots.Count()));
            for (uint i = 0; i < sentSlots.Length; i++)
            {
                response.SlotOffset[i] = sentSlots[i].Offset;
                response.DefaultSlotValue[i] = sentSlots[i].DefaultValue;
            }

            return new RdmResponseInfo(rdmPacket, response, responseType);
        }
    }
}
