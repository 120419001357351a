using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    /// Answers GET SUPPORTED_PARAMETERS, splitting the PID list into pages of at most
    /// MaxPidsPerPacket entries.
    /// </summary>
    class SupportedParametersHandler : AHandler
    {
        readonly bool IncludeManditoryPids;
        readonly int MaxPidsPerPacket;

        ushort[] pids;

        public SupportedParametersHandler(IEmulatedRdmDevice device, int maxPidsPerPacket = 100, bool includeManditoryPids = false)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.SUPPORTED_PARAMETERS, device, true, false)
        {
            IncludeManditoryPids = includeManditoryPids;
            // This is the maximum pids field we can fit in a single packet.
            if (maxPidsPerPacket > 115)
            {
                // 115 two-byte PIDs is 230 bytes, the most one reply can carry; larger requested
                // sizes are clamped here.
                maxPidsPerPacket = 115;
            }
            MaxPidsPerPacket = maxPidsPerPacket;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.SubDevice == 0)
            {
                // The list is refetched on every request, so paging follows whatever the device
                // reports at that moment.
                pids = Device.SupportedPids(IncludeManditoryPids);
            }
            else
            {
                pids = RootDevice.SubDevices.SupportedPids(IncludeManditoryPids);
            }
            RDM_RESPONSE_TYPE response_type = RDM_RESPONSE_TYPE.ACK;

            // Get the list of supported PIDS from this device. If this device is a sub-device, we should use the root device's RootDevice refernce.

            // If the number of pids is greater than what can fit in a single ACK packet, we may need to return an ACK_OVERFLOW.

            ushort[] pidsToSend;
            // With the default page size of 100, 250 PIDs go out as 100, 100, then 50, with offset
            // = counter * page size.
            if (pids.Length > MaxPidsPerPacket)
            {
                // How many pids were sent in the previous packets.
                int offset = Device.RootDevice.AckOverflowCounter * MaxPidsPerPacket;
                // Calculate how many pids are left.
                int remainingPids = pids.Length - offset;

                if (remainingPids > MaxPidsPerPacket)
                {
                    response_type = RDM_RESPONSE_TYPE.ACK_OVERFLOW;
                    remainingPids = MaxPidsPerPacket;
                }
                pidsToSend = new ushort[remainingPids];
                System.Array.Copy(pids, offset, pidsToSend, 0, remainingPids);
            }
            else
            {
                pidsToSend = pids;
            }
            var response = new GET_RESPONSE_SUPPORTED_PARAMETERS(pidsToSend);

            return new RdmResponseInfo(rdmPacket, response, response_type);
        }
    }
}
