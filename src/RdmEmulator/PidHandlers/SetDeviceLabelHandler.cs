/*
 * Handles SET DEVICE_LABEL by writing the payload's label into the DeviceInfoStore of the root, of
 * every sub-device, or of one addressed sub-device. A null label is refused with DATA_OUT_OF_RANGE
 * and a missing store with HARDWARE_FAULT. For a single target, a blank or whitespace label
 * restores the factory label instead of being stored. Packets whose payload is not
 * SET_DEVICE_LABEL produce a null result.
 */
using System.Collections.Concurrent;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDeviceLabelHandler : ADeviceInfoHandler
    {
        static SetDeviceLabelHandler()
        {
            StorageRequirements[typeof(SetDeviceLabelHandler)] = new[] { typeof(DeviceInfoStore) };
        }

        /// <summary>
        /// One response payload, returned unchanged for every accepted request.
        /// </summary>
        private readonly SET_RESPONSE_DEVICE_LABEL response = new SET_RESPONSE_DEVICE_LABEL();

        public SetDeviceLabelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DEVICE_LABEL, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            
            // A payload of any other type falls through to the final return of null.
            if (rdmPacket.Payload is SET_DEVICE_LABEL setPayload)
            {
                if( setPayload.DeviceLabel == null) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                DeviceInfoStore infoStore = null;
                // ROOT uses the inherited rootInfo; ALL_SUBDEVICES writes each sub-device in turn
                // and returns from inside its branch; any other number indexes
                // RootDevice.SubDevices.
                if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ROOT)
                {
                    infoStore = rootInfo;
                }
                else if (rdmPacket.SubDevice == (ushort) RDM_DEFINED_SUBDEVICE.ALL_SUBDEVICES)
                {
                    // Writing stops at the first sub-device without a store, so sub-devices
                    // visited before it keep the new label while the reply is a NACK. Here the
                    // label is passed to Set with true, and blank labels are stored as given
                    // rather than restored.
                    foreach (var device in RootDevice.SubDevices)
                    {
                        infoStore = device.GetShardData<DeviceInfoStore>();
                        if (infoStore == null) 
                        {
                            return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                        }
                        infoStore.DeviceLabel.Set(setPayload.DeviceLabel, true);
                    }
                    return new RdmResponseInfo(rdmPacket, response);
                }
                else
                {
                    infoStore = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceInfoStore>();
                }

                if (infoStore == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }
                

                // For example, "   " restores the factory label, while "Stage Left" is stored; the
                // two calls pass true and false respectively.
                if (string.IsNullOrWhiteSpace(setPayload.DeviceLabel))
                {
                    infoStore.DeviceLabel.RestoreFactory(true);
                }
                else
                {
                    infoStore.DeviceLabel.Set(setPayload.DeviceLabel, false); 
                }

                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }
    }
}
