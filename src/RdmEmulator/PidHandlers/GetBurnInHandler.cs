/*
 * Answers GET BURN_IN for the root device or any sub-device by reading burn-in hours from the
 * addressed sub-device's dimmer settings store. If no value is set, it replies with a
 * HARDWARE_FAULT NACK.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handles requests for Burn In
    /// </summary>
    internal class GetBurnInHandler : AHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static GetBurnInHandler()
        {
            // A static constructor runs before any instance of the type exists, so
            // GetStorageRequirements, which takes an instance, always finds this entry registered.
            StorageRequirements[typeof(GetBurnInHandler)] = new[] { typeof(DimmerLevelSettingsStore) };
        }

        /// <summary>
        ///     Canned response object
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.GET_RESPONSE_BURN_IN response
            = new Common.Protocols.E120.Payloads.GET_RESPONSE_BURN_IN();

        /// <summary>
        ///     Constructor
        /// </summary>
        public GetBurnInHandler(IEmulatedRdmDevice device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.BURN_IN, device, true)
        {
        }


        /// <summary>
        ///     Message-processing method
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The store is looked up by the packet's sub-device number rather than taken from
            // Device, so one handler serves every sub-device.
            var dimmerStore = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DimmerLevelSettingsStore>();

            // An unset burn-in value is reported as a hardware fault, not as zero hours.
            if (dimmerStore.BurnIn.Get().HasValue == false) return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);

            response.Hours = dimmerStore.BurnIn.Get().Value;
            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
