using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.LPE.Core;
using QuataNex.LPE.TORVATIA_Core.Protocols.RDMNet;
using QuataNex.RdmEmulator;

namespace QuataNex.Common.Protocols.E133.RPT
{
	/// <summary>
	/// Simple implementation that mirrors the (deprecated) E1.17 implementation of RPT Endpoints.
	/// </summary>
	public class RptSAcnEndpoint : RptEndpoint
	{
		public enum E1_31EndpointMode {
			/// <summary> The port is not bound to a universe and can support up to 512 RDM Members.</summary>
			Unpactched,
			
			/// <summary>The port is bound to a single universe.</summary>
			Standard_Universe,
			
			/// <summary>
			/// The port is bound to two or more universes. Each port index will contain one RDM Device.
			/// </summary>
			Composite_Universe
		}

		/// <summary>
		/// The operation mode of the ARptEndpoint.
		/// </summary>
		protected Constants.EndpointMode _mode;

		public Constants.EndpointMode Mode
		{
			get => _mode;
		}

		public void SetMode(Constants.EndpointMode mode)
		{
			_mode = mode;
		}
		
		public ushort Universe { get; protected set; } = 0;
		
		internal void SetUniverse(ushort newUniverse)
		{
			if (newUniverse > 63999) return;
			
			// Universe 0 means unpatched; 1 to 63999 bind one universe. Larger values are ignored
			// and the current state stays.
			if (newUniverse == 0) E1_31Mode = E1_31EndpointMode.Unpactched;
			else E1_31Mode = E1_31EndpointMode.Standard_Universe;
			
			Universe = newUniverse;
		}
		

		
		public E1_31EndpointMode E1_31Mode { get; protected set; } = E1_31EndpointMode.Unpactched;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="endpointID">A unique ID for this endpoint</param>
		/// <param name="gateway">The RPT device that owns this endpoint.</param>
		/// <param name="endpointType">Can't imagine why this would ever be used by a user.</param>
		public RptSAcnEndpoint(
			ushort endpointID,
			RptGateway gateway,
			Constants.EndpointType endpointType = Constants.EndpointType.PHYSICAL)
			: base(endpointID, gateway, endpointType)
		{
		}
	}
}
