/*
 * Answers GET DMX_PERSONALITY by reading the addressed sub device's current personality index and
 * personality count into a reply object that the handler reuses on every call.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDmxPersonalityHandler : AHandler
    {

        static GetDmxPersonalityHandler()
        {
            // No storage required
        }

        public GetDmxPersonalityHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DMX_PERSONALITY, device, true, false) { }

        #region AHandler Members

        private GET_RESPONSE_DMX_PERSONALITY response = new GET_RESPONSE_DMX_PERSONALITY();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The packet payload is not inspected; the reply depends only on the addressed sub
            // device.
            IEmulatedSubDevice subDevice = this.RootDevice.SubDevices[rdmPacket.SubDevice];
            this.response.CurrentDmxPersonality = subDevice.GetCurrentPersonality().Index;
            this.response.DmxPersonalityCount = subDevice.PersonalityCount;
            return new RdmResponseInfo(rdmPacket, this.response);
        }

        #endregion
    }
}
