/*
 * Stands in for endpoint 0 of an RPT device. It does no discovery or ticking, always reports one
 * discovered UID and a DISABLED mode, exposes the device's default responder, and keeps RDM
 * enabled whatever SetRdmEnabled receives.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator;

namespace QuataNex.Common.Protocols.E133.RPT
{
	/// <summary>
	/// The null endpoint (0) of an RPT device.
	/// </summary>
	public class RptNullEndpoint : ARptEndpoint
	{
		public IDefaultResponder DefaultResponder => RptDevice.DefaultResponder;

		#region Overrides of ARptEndpoint
		public override Constants.EndpointType EndpointType => Constants.EndpointType.VIRTUAL;
		#region State
		public Constants.EndpointMode Mode
		{
			get { return Constants.EndpointMode.DISABLED; }
		}
		public RptNullEndpoint(IRptDevice device) : base(Constants.NULL_ENDPOINT, device)
		{
		}
		#endregion

		/// <summary>
		/// Returns 1 even when RdmEnabled is false, unlike the base count.
		/// </summary>
		public override int CountDiscoveredUIDs()
		{
			return 1;
		}

		public override void StartRdmDiscovery(bool background = false)
		{
			return;
		}

		public override void Tick(long tick)
		{
		    //Do nothing.
		}

		public override void SetIdentifying(bool identify)
		{
			IsIdentifying = identify;
		}

		public override void SetLabel(string label)
		{
			Label = label;
		}

		public override void SetRdmEnabled(bool enable)
		{
			RdmEnabled = true;
		}
		#endregion
	}
}
