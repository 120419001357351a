/*
 * Extends DefaultResponder with the endpoint list PIDs, which read their endpoints from the owning
 * RptDevice. The base constructor calls RunSetups and Connect before this constructor assigns
 * component and GatewayPort, so both are still unset while the setup overrides run.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.PidHandlers;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// The RDM responder of an RPT device's null endpoint: the default responder plus the endpoint
    /// list PIDs.
    /// </summary>
    public class DefaultEndpointResponder : DefaultResponder, IDefaultEndpointResponder
    {
        private readonly RptDevice component;

        public DefaultEndpointResponder(RptDevice component, RdmUid uid, IVirtualNetworkDevice networkDevice, ARptEndpoint gatewayPort) :
            base(component, uid, networkDevice)
        {
            this.component = component;
            GatewayPort = gatewayPort;
        }

        public RptEndpointStore Endpoints
        {
            get
            {
                // Null while component is null, including any call made from inside the base
                // constructor before the field is assigned.
                return component?.Endpoints;
            }
        }

        protected override void SetupDefaultSharedStore()
        {
            base.SetupDefaultSharedStore();
        }

        protected override void SetupDefaultPidHandlers()
        {
            base.SetupDefaultPidHandlers();

            // Runs after the base handlers are added, so the endpoint handlers are added on top of
            // the full default set.
            PidHandlerStorage.AddPidHandler(
                new GetEndpointListHandler(this),
                new GetEndpointResponderHandler(this)
                );
        }
    }
}
