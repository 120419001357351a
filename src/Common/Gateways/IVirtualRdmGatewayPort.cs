using QuataNex.Common.Ticks;

namespace QuataNex.Common
{
	/// <summary>
	/// An RDM gateway port of an emulated device; emulated responders attach to it.
	/// </summary>
	public interface IVirtualRdmGatewayPort : IRdmGatewayPort, IVirtualGatewayPort, ITick
	{
	}
}
