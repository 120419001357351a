/*
 * Answers GET IDENTIFY_MODE by reading the mode byte from the addressed sub device's
 * DeviceInfoStore into a reused reply; the class derives from ADeviceInfoHandler rather than
 * AHandler.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers {
    class GetIdentifyModeHandler : ADeviceInfoHandler {
        private GET_RESPONSE_IDENTIFY_MODE response = new GET_RESPONSE_IDENTIFY_MODE();

        public GetIdentifyModeHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.IDENTIFY_MODE, device, true, false) { }

        #region AHandler Members

        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {

            // A sub device without a DeviceInfoStore reports 0 rather than failing.
            this.response.IdentifyMode = this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.DeviceInfoStore>()?.IdentifyMode.Get() ?? 0; // Will default to quiet mode
            return new RdmResponseInfo(rdmPacket, this.response);
        }

        #endregion
    }
}
