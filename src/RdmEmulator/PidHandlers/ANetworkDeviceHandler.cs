/*
 * Gives network PID handlers a shared base that keeps the virtual network device they query. All
 * command-class, PID and sub-device settings go unchanged to AHandler.
 */
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.LPE.Core;

namespace QuataNex.RdmEmulator.PidHandlers {
    internal abstract class ANetworkDeviceHandler:AHandler {
        /// <summary>
        /// Set once in the constructor and never reassigned, so subclasses can read it but not swap
        /// it.
        /// </summary>
        protected IVirtualNetworkDevice NetworkDevice {
            get; private set;
        }

        protected ANetworkDeviceHandler(IVirtualNetworkDevice networkDevice,
            RDM_COMMAND_CLASS cc, RDM_PID pid, IEmulatedSubDevice device, bool supportsSubDevices, bool supportsSubDeviceAllCall = false)
            : base(cc, pid, device, supportsSubDevices, supportsSubDeviceAllCall) {
            NetworkDevice = networkDevice;
        }

    }
}
