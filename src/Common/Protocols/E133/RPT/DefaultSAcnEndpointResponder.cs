using QuataNex.Common.Protocols.E120;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.PidHandlers;

namespace QuataNex.Common.Protocols.E133.RPT {

    /// <summary>
    /// Represents a simple \ default RDM Endpoint. As supplied and there shouldn't be anything you need to change to use this here.
    /// If you need to write your own advanced RDMEnpoint. You can use this as a template to derive your new \ custom Endpoint from.
    /// </summary>
    public class DefaultSAcnEndpointResponder : DefaultEndpointResponder {

        /// <summary>
        /// The other constructors chain to this one.
        /// </summary>
        public DefaultSAcnEndpointResponder(RptDevice component,
                                            RdmUid uid,
                                            IVirtualNetworkDevice networkDevice,
                                            ARptEndpoint gatewayPort) :
            base(component, uid, networkDevice, gatewayPort) {
        }

        /// <summary>
        /// Chains with RdmUid.DymanicUidRequest in place of a fixed UID.
        /// </summary>
        public DefaultSAcnEndpointResponder(RptDevice component, IVirtualNetworkDevice networkDevice, ARptEndpoint gatewayPort) :
            this(component, RdmUid.DymanicUidRequest, networkDevice, gatewayPort) {
        }

        /// <summary>
        /// Builds the UID from the manufacturer id instead of taking a full one.
        /// </summary>
        public DefaultSAcnEndpointResponder(RptDevice component,
                                            ushort ManufacturerId,
                                            IVirtualNetworkDevice networkDevice,
                                            ARptEndpoint gatewayPort) :
            this(component, new RdmUid(ManufacturerId, true), networkDevice, gatewayPort) { }

        /// <summary>
        /// Adds no entries beyond the base shared store.
        /// </summary>
        protected override void SetupDefaultSharedStore() {
            base.SetupDefaultSharedStore();
        }
        protected override void SetupDefaultPidHandlers() {
            base.SetupDefaultPidHandlers();

            // Runs after the base registration, so the endpoint keeps the standard handlers and
            // also answers GET and SET for its mode and its universe.
            PidHandlerStorage.AddPidHandler(
                new GetEndpointToUniverseHandler(this),
                new SetEndpointToUniverseHandler(this),
                new GetEndpointModeHandler(this),
                new SetEndpointModeHandler(this)
                );
        }
		
    } // EOF CLASS
} // EOF NAMESPACE QuataNex.Common.Protocols.E133.RPT
