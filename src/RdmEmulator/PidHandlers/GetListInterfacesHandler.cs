/*
 * Answers GET LIST_INTERFACES with a list built once in the constructor from the network device's
 * stack count. Each entry gets a 1-based identifier and hardware type 1.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using System;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers {
    /// <summary>
    /// GET LIST_INTERFACES
    /// </summary>
    internal class GetListInterfacesHandler : AHandler {
        /// <summary>
        /// Fixed after construction, so stacks added or removed later do not change the reply.
        /// </summary>
        readonly GET_RESPONSE_LIST_INTERFACES response;

        static GetListInterfacesHandler() {
            StorageRequirements[typeof(GetListInterfacesHandler)] = new Type[] { typeof(NetworkSettingsStore) };
        }

        public GetListInterfacesHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) : base(RDM_COMMAND_CLASS.GET, RDM_PID.LIST_INTERFACES, device, false) {
            var count = networkDevice.NetworkStacks.Count;
            // Caps the list at 38 entries; with 40 stacks, for example, identifiers 1 through 38
            // are reported.
            if (count > 38) {
                count = 38;
            }

            response = new GET_RESPONSE_LIST_INTERFACES(count);
            for (var x = 0u; x < count; x++) {
                var interf = response.Interfaces[x];            // Get is a copy!!
                // Identifiers start at 1, so the first stack is interface 1, the one the other
                // interface handlers accept.
                interf.InterfaceIdentifier = x + 1;
                interf.InterfaceHardwareType = 1;
                
                // You'd think we were close enough with a copy, but no
                response.Interfaces[x] = interf;
            }
        }

       /// <summary>
       /// The request payload is not inspected; every GET receives the same prebuilt list.
       /// </summary>
       public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            return new RdmResponseInfo(rdmPacket, response);
        }

    }
}
