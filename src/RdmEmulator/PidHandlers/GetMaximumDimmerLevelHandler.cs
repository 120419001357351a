/*
 * Answers GET MAXIMUM_LEVEL by reading MaximumLevel from the addressed device's
 * DimmerLevelSettingsStore into a single response payload that the handler keeps and reuses.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetMaximumDimmerLevelHandler : AHandler
    {
        static GetMaximumDimmerLevelHandler() {
            StorageRequirements[typeof(GetMaximumDimmerLevelHandler)] = new[] { typeof(DimmerLevelSettingsStore) };
        }

        private readonly GET_RESPONSE_MAXIMUM_LEVEL response = new GET_RESPONSE_MAXIMUM_LEVEL();

        public GetMaximumDimmerLevelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.MAXIMUM_LEVEL, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The packet's sub-device number indexes RootDevice.SubDevices as is, and the store is
            // read without a null check.
            DimmerLevelSettingsStore dimmerStore = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DimmerLevelSettingsStore>();
            response.MaximumLevel = dimmerStore.MaximumLevel.Get();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
