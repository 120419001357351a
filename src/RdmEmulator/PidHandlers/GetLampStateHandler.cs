/*
 * Answers GET LAMP_STATE by copying the lamp state byte from the addressed sub device's
 * LampSettingsStore into a reply object shared by all calls. The static constructor lists that
 * store type in StorageRequirements for this handler.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers {
    class GetLampStateHandler : AHandler {

        static GetLampStateHandler() {
            StorageRequirements[typeof(GetLampStateHandler)] = new Type[]{
                typeof(StorageTypes.LampSettingsStore),
            };
        }

        public GetLampStateHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.LAMP_STATE, device, true, false) { }

        private readonly GET_RESPONSE_LAMP_STATE response = new GET_RESPONSE_LAMP_STATE();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            // No null check is made before reading LampState, so the addressed sub device must
            // hold a LampSettingsStore.
            var store = this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.LampSettingsStore>();

            response.LampState = store.LampState.Get();

            return new RdmResponseInfo(rdmPacket, this.response);
        }
    }
}
