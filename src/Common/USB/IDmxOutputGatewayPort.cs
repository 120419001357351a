namespace QuataNex.Common
{
	/// <summary>
	/// One DMX output of a gateway device.
	/// </summary>
	public interface IDmxOutputGatewayPort
	{
		void SendDmxPacket(byte startCode, byte[] data);
	}
}
