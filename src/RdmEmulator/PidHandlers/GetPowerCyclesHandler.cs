/*
 * Answers GET DEVICE_POWER_CYCLES. Sub-device 0 uses the root's counter store, taken once in the
 * constructor, and any other sub-device uses its own store, looked up per request. If no store is
 * found, the request is NACKed with HARDWARE_FAULT; if the count is unset, it is NACKed with
 * UNKNOWN_PID. Otherwise the count fills a reused response object and is ACKed.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetPowerCyclesHandler : AHandler
    {
        private readonly DeviceCounterStore rootData;

        static GetPowerCyclesHandler()
        {
            StorageRequirements[typeof(GetPowerCyclesHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private GET_RESPONSE_DEVICE_POWER_CYCLES response = new GET_RESPONSE_DEVICE_POWER_CYCLES();

        public GetPowerCyclesHandler(IEmulatedSubDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_POWER_CYCLES, device, true, false)
        {
            // RootDevice is cast to IEmulatedSubDevice to reach GetShardData; the cast throws
            // InvalidCastException if RootDevice does not implement that interface.
            this.rootData = ((IEmulatedSubDevice)RootDevice).GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DeviceCounterStore data = null;

            if (rdmPacket.SubDevice == 0)
            {                
                data = rootData;
            }
            else
            {
                // Per-request lookup of the addressed sub-device's counters.
                data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceCounterStore>();
            }

            if(data == null)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }

            // Return unknown PID if not supported (needed for conformance)
            if (!data.DevicePowerCycles.Get().HasValue)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
            }

            // Return last power cycle count.            
            response.PowerCycleCount = data.DevicePowerCycles.Get().Value;

            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
