using System;
using System.Linq;
using System.Net;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// Static address and port of a broker; IsValid decides whether FindBroker may use it instead
    /// of DNS-SD.
    /// </summary>
    public class StaticBrokerConfiguration
    {
        public IPAddress IpAddress { get; set; }
        public UInt16 Port { get; set; }

        public override string ToString()
        {
            return string.Format("{0}:{1:0000}", IpAddress, Port);
        }

        internal bool IsValid()
        {
            if (IpAddress == null)
            {
                return false;
            }

            // The wildcard address is not a reachable broker, so it counts as unset.
            if (IpAddress.Equals(IPAddress.Any))
            {
                return false;
            }

            // Port zero is treated as unconfigured.
            if (Port == 0){
                return false;
            }

            return true;
        }
    }
}
