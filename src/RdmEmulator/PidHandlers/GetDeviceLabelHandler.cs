/*
 * Answers GET DEVICE_LABEL. Sub-device 0 reads the root info store, and any other sub-device reads
 * its own DeviceInfoStore. A missing store gives a HARDWARE_FAULT NACK and a null label an
 * UNKNOWN_PID NACK. The payload is cached and rebuilt only when the label differs from the one
 * last used. One cache is shared by every sub-device this handler serves.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDeviceLabelHandler : ADeviceInfoHandler
    {
        private GET_RESPONSE_DEVICE_LABEL response;
        /// <summary>
        /// Label the cached response was built from; null until the first successful request.
        /// </summary>
        private string deviceLabelTemp;
        static GetDeviceLabelHandler()
        {
            StorageRequirements[typeof(GetDeviceLabelHandler)] = new[] { typeof(DeviceInfoStore) };
        }

        public GetDeviceLabelHandler(IEmulatedRdmDevice device) : base(RDM_COMMAND_CLASS.GET,
          RDM_PID.DEVICE_LABEL, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DeviceInfoStore data = null;

            if (rdmPacket.SubDevice == 0)
            {
                data = rootInfo;
            }
            else
            {
                // Fetched per request, so each sub-device's current label is read.
                data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceInfoStore>();
            }

            if (data == null)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }

            // Return unknown PID if not supported (needed for conformance)
            if (data.DeviceLabel.Get() == null)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
            }
            else
            {
                // Because the cache is shared, alternating requests for sub-devices with different
                // labels rebuild the payload every time.
                if (deviceLabelTemp != data.DeviceLabel.Get())
                {
                    deviceLabelTemp = data.DeviceLabel.Get();
                    response = new GET_RESPONSE_DEVICE_LABEL(deviceLabelTemp);
                }
            }
            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
