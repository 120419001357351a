/*
 * Answers GET requests for a DMX personality's description. It checks the requested index against
 * the personality list of either the root device or the sub devices, then fills a reply with the
 * index, that personality's footprint and its text. An index of zero or one past the relevant
 * count is refused with DATA_OUT_OF_RANGE, and a lookup that yields nothing is refused with
 * HARDWARE_FAULT.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDmxPersonalityDescriptionHandler : AHandler
    {

        static GetDmxPersonalityDescriptionHandler()
        {
            // No storage required
        }

        public GetDmxPersonalityDescriptionHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DMX_PERSONALITY_DESCRIPTION, device, true, false) { }

        #region AHandler Members

        /// <summary>
        /// One reply object is kept per handler and overwritten on every call, so each returned
        /// RdmResponseInfo carries the same payload instance.
        /// </summary>
        private GET_RESPONSE_DMX_PERSONALITY_DESCRIPTION response = new GET_RESPONSE_DMX_PERSONALITY_DESCRIPTION();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // A payload of any other type leaves request null, and the method returns null instead
            // of a reply.
            GET_DMX_PERSONALITY_DESCRIPTION request = rdmPacket.Payload as GET_DMX_PERSONALITY_DESCRIPTION;
            if (request != null)
            {
                // Zero is an invalid personality
                if (request.DMXPersonalityIndex == 0)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                DmxPersonality personality = null;
                // Sub device zero is the root; any other sub device number is checked against the
                // count held by the sub device collection, not by the individual sub device.
                if (rdmPacket.SubDevice == 0)
                {
                    // Requesting DMX info from the root device, that's fine, but it needs to check its personalities not the subdevices personalities
                    if (request.DMXPersonalityIndex > this.RootDevice.PersonalityCount)
                        return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                    // Example: with a root reporting three personalities, index 3 reaches this
                    // call, while index 4 was already refused above.
                    personality = this.RootDevice.GetPersonality(request.DMXPersonalityIndex);
                }
                else
                {
                    if (request.DMXPersonalityIndex > this.RootDevice.SubDevices.PersonalityCount)
                        return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                    personality = this.RootDevice.SubDevices.GetPersonality(request.DMXPersonalityIndex);
                }

                if (personality == null)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);

                this.response.DmxPersonalityIndex = request.DMXPersonalityIndex;
                this.response.SlotsRequired = personality.Footprint;
                // A missing description is sent as an empty string, so the reply never carries
                // null text.
                this.response.PersonalityDescription = personality.Description ?? "";

                return new RdmResponseInfo(rdmPacket, this.response);
            }

            return null;
        }

        #endregion
    }
}
