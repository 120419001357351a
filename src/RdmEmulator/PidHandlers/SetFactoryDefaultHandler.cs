/*
 * Handles SET FACTORY_DEFAULTS by calling FactoryRestore on the addressed sub device, or on each
 * sub device when the packet targets all devices, then returns a reply object reused across calls.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetFactoryDefaultHandler : AHandler
    {
        private readonly SET_RESPONSE_FACTORY_DEFAULTS response = new SET_RESPONSE_FACTORY_DEFAULTS();

        public SetFactoryDefaultHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.FACTORY_DEFAULTS, device, true, true) { }

        #region AHandler Members

        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
            {
                foreach (IEmulatedSubDevice sd in RootDevice.SubDevices)
                {
                    sd.FactoryRestore();
                }
            }
            else
            {
                // The payload is not read; any SET on this PID restores the addressed sub device.
                RootDevice.SubDevices[rdmPacket.SubDevice].FactoryRestore();
            }

            return new RdmResponseInfo(rdmPacket, this.response);
        }

        #endregion
    }
}
