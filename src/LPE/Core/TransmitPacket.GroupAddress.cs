using QuataNex.Common.Ethernet;
using System;

namespace QuataNex.LPE.Core
{
	public abstract partial class TransmitPacket
	{
		// DstMac is set after construction, so the group bit is read when asked for.
		private Lazy<bool> _IsDestinationAGroupAddress => new Lazy<bool>(() => DstMac != null && Helper.IsGroupAddress(DstMac));
	}
}
