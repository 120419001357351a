/*
 * Handles SET IDENTIFY_MODE. It checks that the mode byte is one of the two accepted values,
 * logging a warning and refusing anything else, then writes the mode into the DeviceInfoStore of
 * the addressed sub device or of all sub devices. Like its GET counterpart, it derives from
 * ADeviceInfoHandler and builds a new reply each time.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers {
    class SetIdentifyModeHandler : ADeviceInfoHandler {

        public SetIdentifyModeHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.IDENTIFY_MODE, device, true, true) { }

        #region AHandler Members

        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            SET_IDENTIFY_MODE request = rdmPacket.Payload as SET_IDENTIFY_MODE;
            if (request != null) {
                // Only the two defined values 0x00 and 0xFF are stored; every other byte is
                // rejected.
                if (request.IdentifyMode != 0x00 && request.IdentifyMode != 0xFF) {
                    this.RootDevice.Log.Warn("SET_IDENTIFY_MODE containined a mode that is undefined.");
                    // Example: mode 0x01 is logged and refused with DATA_OUT_OF_RANGE, and nothing
                    // is stored.
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (IEmulatedSubDevice sd in this.RootDevice.SubDevices) {
                        sd.GetShardData<StorageTypes.DeviceInfoStore>()?.IdentifyMode.Set(request.IdentifyMode, false);
                    }
                } else {
                    // A missing sub device or DeviceInfoStore skips the write, yet the request is
                    // still acknowledged below.
                    this.RootDevice.SubDevices[rdmPacket.SubDevice]?.GetShardData<StorageTypes.DeviceInfoStore>()?.IdentifyMode.Set(request.IdentifyMode, false);
                }

                SET_RESPONSE_IDENTIFY_MODE response = new SET_RESPONSE_IDENTIFY_MODE();
                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }

        #endregion
    }
}
