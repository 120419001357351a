/*
 * Handles SET LAMP_ON_MODE by sorting the requested byte into ranges: 0 to 4 are stored as they
 * are, 0x80 to 0xDF are logged and stored, and 5 to 127 or 0xE0 upward are refused with
 * DATA_OUT_OF_RANGE. Accepted values go into the LampSettingsStore of the addressed sub device or,
 * on a broadcast, of each sub device that has one.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers {
    class SetLampOnModeHandler : AHandler {

        static SetLampOnModeHandler() {
            StorageRequirements[typeof(SetLampOnModeHandler)] = new Type[] { typeof(StorageTypes.LampSettingsStore) };
        }

        public SetLampOnModeHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.LAMP_ON_MODE, device, true, true) { }

        /// <summary>
        /// Shared reply, returned unchanged for every accepted request.
        /// </summary>
        private readonly SET_RESPONSE_LAMP_ON_MODE response = new SET_RESPONSE_LAMP_ON_MODE();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            SET_LAMP_ON_MODE request = rdmPacket.Payload as SET_LAMP_ON_MODE;
            if (request != null) {
                // Example: 3 falls through every branch and is stored silently, 0x85 is logged and
                // then stored, and 0xE5 is refused.
                byte lampOnMode = request.LampOnMode;

                // Rejecting lamp on modes in the undefined range (5 - 127).
                if (lampOnMode > 4 && lampOnMode < 0x80) {
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                } else if (lampOnMode >= 0x80 && lampOnMode <= 0xDF) {
                    // Though manufacturer-specific values are valid, they aren't handled: log a message instead.
                    this.Device.Log.Info(string.Format("Lamp on mode has been set to a manufacturer specific code {0}", lampOnMode));
                } else if (lampOnMode > 0xDF) {
                    // Rejecting lamp on modes in the undefined range (224 - 255).
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (IEmulatedSubDevice sd in this.RootDevice.SubDevices) {
                        // In the broadcast loop, a sub device without a LampSettingsStore is
                        // skipped; the single-target branch below dereferences the store directly
                        // and so needs one present.
                        sd.GetShardData<StorageTypes.LampSettingsStore>()?.LampOnMode.Set(lampOnMode, true);
                    }
                } else {
                    this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.LampSettingsStore>().LampOnMode.Set(lampOnMode, false);
                }

                return new RdmResponseInfo(rdmPacket, this.response);
            }

            return null; 
        }
    }
}
