/*
 * Answers GET IDENTIFY_DEVICE with the addressed sub device's identify flag, read from its
 * DeviceInfoStore.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetIdentifyHandler : AHandler
    {
        /// <summary>
        /// Reused for every request; only IsIdentifying is rewritten.
        /// </summary>
        private GET_RESPONSE_IDENTIFY_DEVICE response = new GET_RESPONSE_IDENTIFY_DEVICE();

        public GetIdentifyHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.IDENTIFY_DEVICE, device, true, false) { }

        #region AHandler Members

        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // If the sub device has no DeviceInfoStore, the null-conditional chain yields null and
            // the reply reports false.
            bool result = this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<StorageTypes.DeviceInfoStore>()?.IsIdentifying.Get() ?? false; 
            this.response.IsIdentifying = result;
            return new RdmResponseInfo(rdmPacket, this.response);
        }

        #endregion
    }
}
