using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using System.ComponentModel;
using System.Net;
using Newtonsoft.Json;

namespace QuataNex.LPE.Json
{
	// Explicit request to set the IP of the broker in this device.
	// We check whether the device is one that supports broker setup and try to set it if so.
	[DisplayName("SetBrokerConnection")]
	internal class JSetBrokerConnection : ITorvatiaCommandArguments, ICommand
    {
        [JsonProperty("device", Required = Required.Always)]
        public int Device { get; set; } = -1;
		[Description("The Broker's IP address.")]
		[JsonProperty("ipAddress", Required = Required.Always)]
		public string IPAddressString { get; set; } = "0.0.0.0";
		[JsonProperty("port", Required = Required.Always)]
		public ushort port { get; set; }

		void ICommand.RunCommand()
        {
            // A negative device index does nothing, and that includes the -1 default.
            if (Device < 0)
            {
                return;
            }

            // Nodes that are not RptDevice and text that does not parse as an IP are both ignored
            // without error. The port is passed on unchecked.
            var rdmDevice = NodeManager.GetNode(Device) as RptDevice;
            if (rdmDevice != null)
            {
				IPAddress address;
				if(IPAddress.TryParse(IPAddressString, out address))
				{
					rdmDevice.SetBrokerConfiguration(address, port);
				}
			}
        }
    }
}
