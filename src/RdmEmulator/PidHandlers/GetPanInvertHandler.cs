/*
 * Answers GET PAN_INVERT with the pan inversion value held in the addressed sub device's
 * MovingSettingsStore. The static constructor declares that store in StorageRequirements.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers {
    class GetPanInvertHandler : AHandler {
        static GetPanInvertHandler() {
            StorageRequirements[typeof(GetPanInvertHandler)] = new Type[]{
                typeof(StorageTypes.MovingSettingsStore),
            };
        }

        public GetPanInvertHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.PAN_INVERT, device, true, false) { }

        /// <summary>
        /// Single reply instance; PanInversion is overwritten on each request.
        /// </summary>
        private readonly GET_RESPONSE_PAN_INVERT response = new GET_RESPONSE_PAN_INVERT();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            // The store is used without a null check, so the addressed sub device must carry a
            // MovingSettingsStore.
            var store = this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.MovingSettingsStore>();
            
            response.PanInversion = store.PanInvert.Get();

            return new RdmResponseInfo(rdmPacket, this.response);
        }
    }
}
