/*
 * Answers GET FACTORY_DEFAULTS by asking the addressed sub device whether it still runs on factory
 * settings and copying that flag into a reused reply.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetFactoryDefaultHandler : AHandler
    {
        /// <summary>
        /// Shared across calls; each request overwrites FactoryDefaults before the same object is
        /// returned.
        /// </summary>
        private readonly GET_RESPONSE_FACTORY_DEFAULTS response = new GET_RESPONSE_FACTORY_DEFAULTS();

        public GetFactoryDefaultHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.FACTORY_DEFAULTS, device, true, false) { }

        #region AHandler Members

        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            bool result = RootDevice.SubDevices[rdmPacket.SubDevice].IsUsingFactorySettings();
            this.response.FactoryDefaults = result;

            return new RdmResponseInfo(rdmPacket, this.response);
        }

        #endregion
    }
}
