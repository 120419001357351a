namespace QuataNex.Common
{
	/// <summary>
	/// A gateway port that carries one DMX universe.
	/// </summary>
	public interface IDmxGatewayPort
	{
		ushort DmxUniverse { get; }
	}
}
