namespace QuataNex.Common
{
	/// <summary>
	/// A port of a remote gateway, numbered within its device.
	/// </summary>
	public interface IRemoteGatewayPort
	{
		int PortNumber { get; }
	}
}
