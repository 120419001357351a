/*
 * Answers a GET of SOFTWARE_VERSION_LABEL for the root device or a sub-device from its
 * DeviceInfoStore. It keeps one cached response that is rebuilt only when the label differs from
 * the one last sent.
 */
using System;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SoftwareVersionHandler : ADeviceInfoHandler
    {
        static SoftwareVersionHandler()
        {
            StorageRequirements[typeof(SoftwareVersionHandler)] = new Type[] { typeof(DeviceInfoStore) };
        }

        GET_RESPONSE_SOFTWARE_VERSION_LABEL response = null;
        string softwareLabelTemp = null;

        public SoftwareVersionHandler(IEmulatedRdmDevice device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.SOFTWARE_VERSION_LABEL, device, true, false) { }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DeviceInfoStore info = null;
            // Sub-device 0 uses the inherited rootInfo, and other sub-devices read the store
            // attached to them.
            if (rdmPacket.SubDevice == 0)
            {
                info = rootInfo;
            }
            else
            {
                info = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceInfoStore>();
            }

            // A missing store is reported as a hardware fault NACK.
            if (info == null)
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);

            // The cache is shared by all sub-devices, so alternating between devices with
            // different labels rebuilds the response each time.
            if (softwareLabelTemp != info.SoftwareVersionLabel.Get())
            {
                softwareLabelTemp = info.SoftwareVersionLabel.Get();
                response = new GET_RESPONSE_SOFTWARE_VERSION_LABEL(softwareLabelTemp);
            }

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
