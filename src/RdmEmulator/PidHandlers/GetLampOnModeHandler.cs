/*
 * Answers GET LAMP_ON_MODE from the addressed sub device's LampSettingsStore. The static
 * constructor records that store type in StorageRequirements under this handler's type.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;


namespace QuataNex.RdmEmulator.PidHandlers {

    class GetLampOnModeHandler : AHandler {
        static GetLampOnModeHandler() {
            StorageRequirements[typeof(GetLampOnModeHandler)] = new Type[]{
                typeof(StorageTypes.LampSettingsStore),
            };
        }

        public GetLampOnModeHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.LAMP_ON_MODE, device, true, false) { }

        /// <summary>
        /// Reused reply; each call overwrites LampOnMode.
        /// </summary>
        private readonly GET_RESPONSE_LAMP_ON_MODE response = new GET_RESPONSE_LAMP_ON_MODE();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            // The store is dereferenced without a null check, so the addressed sub device must
            // hold a LampSettingsStore.
            var store = this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.LampSettingsStore>();

            response.LampOnMode = store.LampOnMode.Get();

            return new RdmResponseInfo(rdmPacket, this.response);
        }
    }
}
