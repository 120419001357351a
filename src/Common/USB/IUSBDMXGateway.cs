using System.Collections.Generic;

namespace QuataNex.Common
{
	/// <summary>
	/// A DMX output device (such as a USB dongle) with one or more output ports.
	/// </summary>
	public interface IUSBDMXGateway
	{
		IList<IDmxOutputGatewayPort> DmxOutputPorts { get; }
	}
}
