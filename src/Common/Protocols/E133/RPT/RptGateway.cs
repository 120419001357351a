/*
 * Builds an RPT gateway on top of RptDevice with a chosen number of physical sACN endpoints, all
 * in output mode, then rebuilds the node manager's RDM port list once they exist. Packet handling
 * defers to the device, and anything it leaves unhandled is only logged.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.Protocols.E133;
using QuataNex.RdmEmulator;
using QuataNex.Common.Ticks;
using QuataNex.Common.Ethernet;
using QuataNex.Common.UI;
using Newtonsoft.Json;

namespace QuataNex.Common.Protocols.E133.RPT
{    
	public class RptGateway : RptDevice, IRptGateway
	{
		/// <summary>
		/// Default Constructor.
		/// </summary>
        public RptGateway()
            : this("RPT Gateway", 1)
        { }

		/// <summary>
		/// Main Constructor. Should be used unless you intend to restore an object from a serialized state.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="physicalEndpointCount"></param>
        public RptGateway(string name, ushort physicalEndpointCount = 1)
            : base(name, RdmUid.DymanicUidRequest)
        {
            Log.Info($@"Gateway created with UID: {this.Uid}");
            
            //Add the initial endpoints
            for (ushort endpointId = 0; endpointId < physicalEndpointCount; ) {
				// endpointId is incremented inside the call, so ids run from 1 to
				// physicalEndpointCount (3 gives 1, 2, 3) and a count of 0 creates none. The
				// device is not yet connected, so Add sends no list-change notice.
				var rep = new RptSAcnEndpoint((ushort)(endpointId += 1), this, Constants.EndpointType.PHYSICAL);
				rep.SetMode(Constants.EndpointMode.OUTPUT);
				Endpoints.Add(rep);
            }

			NodeManager.BuildRdmPortsList();
        }

        #region Overrides of ARptComponent
        protected override bool ComponentProcessReceivedPacket(AcnPacket packet)
        {
            if (base.ComponentProcessReceivedPacket(packet))
            {
                return true;
            }

            Log.Info($@"Received packet...");
            Log.Info(packet);

            return false;
        }
        #endregion

    }
}
