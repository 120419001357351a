/*
 * Handles SET IDENTIFY_DEVICE by writing the requested identify flag into the DeviceInfoStore of
 * the addressed sub device, or of every sub device on a broadcast. Raw values above 1 are refused
 * before anything is stored, and a fresh reply object is built for each request.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetIdentifyHandler : AHandler
    {

        public SetIdentifyHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.IDENTIFY_DEVICE, device, true, true) { }

        #region AHandler Members

        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            SET_IDENTIFY_DEVICE request = rdmPacket.Payload as SET_IDENTIFY_DEVICE;
            if (request != null)
            {
                // The raw byte is tested rather than the decoded flag, so only 0 and 1 pass; a
                // value of 2 gets DATA_OUT_OF_RANGE.
                if (request.IsIdentifyingRaw > 1)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                // If the message was addressed to all device, than set identify for all sub devices
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                {
                    foreach (IEmulatedSubDevice sd in this.RootDevice.SubDevices)
                    {
                        sd.GetShardData<StorageTypes.DeviceInfoStore>()?.IsIdentifying.Set(request.IsIdentifying, false);
                    }
                }
                else
                {
                    // The null-conditional operators turn a missing sub device or store into a
                    // skipped write that is still acknowledged.
                    RootDevice.SubDevices[rdmPacket.SubDevice]?.GetShardData<StorageTypes.DeviceInfoStore>()?.IsIdentifying.Set(request.IsIdentifying, false);
                }
                SET_RESPONSE_IDENTIFY_DEVICE response = new SET_RESPONSE_IDENTIFY_DEVICE();
                return new RdmResponseInfo(rdmPacket, response);
            }

            // Returned when the payload is not a SET_IDENTIFY_DEVICE.
            return null; 
        }

        #endregion
    }
}
