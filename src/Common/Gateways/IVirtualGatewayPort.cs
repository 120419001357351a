using QuataNex.LPE.Core;

namespace QuataNex.Common
{
	/// <summary>
	/// A port of an emulated gateway, named by node, binding and port index.
	/// </summary>
	public interface IVirtualGatewayPort
	{
		PortIndices PortIndices { get; }
	}
}
