/*
 * Handles SET BURN_IN by storing the requested hour count in DimmerLevelSettingsStore. The target
 * is either the addressed sub-device's store or, for the ALL_DEVICES address, every entry in
 * RootDevice.SubDevices. Zero hours and non-zero hours log different messages before the write. A
 * payload that is not SET_BURN_IN makes the handler return null instead of a response.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;
using System.ComponentModel.DataAnnotations;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetBurnInHandler : AHandler
    {
        static SetBurnInHandler()
        {
            StorageRequirements[typeof(SetBurnInHandler)] = new[] { typeof(DimmerLevelSettingsStore) };
        }

        /// <summary>
        /// Same response instance returned for every successful set.
        /// </summary>
        private readonly SET_RESPONSE_BURN_IN response = new SET_RESPONSE_BURN_IN();

        public SetBurnInHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.BURN_IN, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_BURN_IN burnIn)
            {
                // Zero hours is logged as an abort and any other value as a start; both are stored
                // the same way below.
                if(burnIn.Hours == 0)
                    RootDevice.Log.Info("Aborting burn in process if it had previously been running.");
                else
                    RootDevice.Log.Info("Starting burn in process.");

                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) // Send to subdevices too
                {
                    // Broadcast path: each sub-device's store receives the same hour count.
                    foreach (IEmulatedSubDevice device in RootDevice.SubDevices)
                    {
                        DimmerLevelSettingsStore data = device.GetShardData<DimmerLevelSettingsStore>();
                        data.BurnIn.Set(burnIn.Hours, true);
                    }
                }
                else
                {
                    // Single target, indexed by the sub-device number from the packet.
                    DimmerLevelSettingsStore data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DimmerLevelSettingsStore>();
                    data.BurnIn.Set(burnIn.Hours, true);
                }

                return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
            }
            // No response is produced when the payload type does not match.
            return null;
        }
    }
}
