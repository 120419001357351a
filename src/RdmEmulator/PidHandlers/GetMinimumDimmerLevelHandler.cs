/*
 * Answers GET MINIMUM_LEVEL by copying the increasing and decreasing minimum levels and the
 * on-below-minimum flag from the addressed device's DimmerLevelSettingsStore into one reused
 * response payload.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetMinimumDimmerLevelHandler : AHandler
    {
        static GetMinimumDimmerLevelHandler() {
            StorageRequirements[typeof(GetMinimumDimmerLevelHandler)] = new[] { typeof(DimmerLevelSettingsStore) };
        }

        private readonly GET_RESPONSE_MINIMUM_LEVEL response = new GET_RESPONSE_MINIMUM_LEVEL();

        public GetMinimumDimmerLevelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.MINIMUM_LEVEL, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DimmerLevelSettingsStore dimmerStore = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DimmerLevelSettingsStore>();

            // All three values are read from the same store instance, so they describe a single
            // device.
            response.MinimumIncreasing = dimmerStore.MinimumLevelIncreasing.Get();
            response.MinimumDecreasing = dimmerStore.MinimumLevelDecreasing.Get();
            response.OnBelowMinimum = dimmerStore.OnBellowMinimum.Get();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
