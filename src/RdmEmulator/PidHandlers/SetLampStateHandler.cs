/*
 * Handles SET LAMP_STATE by writing the requested state byte into the LampSettingsStore of the
 * addressed sub device, or of each sub device when the packet is sent to all devices. The byte is
 * stored as received, and the reply object is shared between calls.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers {
    class SetLampStateHandler : AHandler {

        static SetLampStateHandler() {
            StorageRequirements[typeof(SetLampStateHandler)] = new Type[] { typeof(StorageTypes.LampSettingsStore) };
        }

        public SetLampStateHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.LAMP_STATE, device, true, true) { }

        private readonly SET_RESPONSE_LAMP_STATE response = new SET_RESPONSE_LAMP_STATE();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            SET_LAMP_STATE request = rdmPacket.Payload as SET_LAMP_STATE;
            if (request != null) {
                byte lampState = request.LampState;

                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (IEmulatedSubDevice sd in this.RootDevice.SubDevices) {
                        // Sub devices without a LampSettingsStore are skipped here, while the
                        // single-target branch expects the store to exist.
                        sd.GetShardData<StorageTypes.LampSettingsStore>()?.LampState.Set(lampState, true);
                    }
                } else {
                    this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.LampSettingsStore>().LampState.Set(lampState, false);
                }

                return new RdmResponseInfo(rdmPacket, this.response);
            }

            // Returned when the payload is not a SET_LAMP_STATE.
            return null; 
        }
    }
}
