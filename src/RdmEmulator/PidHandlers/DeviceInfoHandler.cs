/*
 * Answers GET DEVICE_INFO for the root device or one sub-device by filling one reused response
 * payload. Model, category and software version come from that device's DeviceInfoStore, the DMX
 * fields from its DmxAddressStore and its current personality, and the counts from the device
 * objects. The static constructor registers both store types as the storage this handler needs,
 * and the constructor caches the root's DMX store. ProcessMessage picks the stores by the packet's
 * sub-device number and then copies the values out.
 */
using System.Collections.Concurrent;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class DeviceInfoHandler : ADeviceInfoHandler
    {
        /// <summary>
        /// DMX store of the device passed to the constructor, fetched once and used when the
        /// request targets sub-device 0.
        /// </summary>
        private readonly DmxAddressStore rootDmx;
        static DeviceInfoHandler()
        {
            StorageRequirements[typeof(DeviceInfoHandler)] = new[] { typeof(DeviceInfoStore),
                typeof(DmxAddressStore)
            };
        }

        /// <summary>
        /// One payload object per handler, overwritten on each call; fields not set on a call keep
        /// the values from the previous one.
        /// </summary>
        GET_RESPONSE_DEVICE_INFO response = new GET_RESPONSE_DEVICE_INFO();

        public DeviceInfoHandler(IEmulatedSubDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO, device, true, false)
        {
            rootDmx = Device.GetShardData<DmxAddressStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DeviceInfoStore dis = null;
            DmxAddressStore das = null;
            IEmulatedSubDevice subDevice = null;
            // Sub-device 0 uses the inherited rootInfo and the cached root DMX store; any other
            // number is used as an index into RootDevice.SubDevices.
            if (rdmPacket.SubDevice == 0)
            {
                dis = rootInfo;
                das = rootDmx;
                subDevice = RootDevice;
            }
            else
            {
                subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
                dis = subDevice.GetShardData<DeviceInfoStore>();
                das = subDevice.GetShardData<DmxAddressStore>();
            }

            // Without a DeviceInfoStore the request is refused with HARDWARE_FAULT before any
            // other field is written.
            if (dis != null)
            {
                response.DeviceModel = dis.ModelId.Get();
                response.ProductCategory = dis.ProductCategory.Get();
                response.SoftwareVersion = dis.SoftwareVersion.Get();
            }
            else
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }
            // DMX fields are filled only when a DmxAddressStore exists; the footprint comes from
            // the device's current personality, not from the store.
            if (das != null)
            {
                response.DMXFootprint = subDevice.GetCurrentPersonality().Footprint;
                response.DMXPersonalityCount = subDevice.PersonalityCount;
                response.DMXPersonality = das.PersonalityIndex.Get();
                response.DMXStartAddress = das.DmxAddress.Get();
            }
            // The sub-device count is read from the root whichever device was addressed, while the
            // sensor count is read from the addressed device.
            response.SubDeviceCount = RootDevice.SubDeviceCount;
            response.SensorCount = subDevice.SensorCount;
            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
