/*
 * Asynchronously looks up a MAC for either a framework IPAddress or an IPv4Address.
 */
using log4net;
using QuataNex.LPE.Core.Protocols.ARP;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using QuataNex.Common.Ethernet;

namespace QuataNex.LPE.Core.NetworkStacks {
    public interface IVirtualARPLayer {
        Task<PhysicalAddress> GetMac(IPAddress ip);
        Task<PhysicalAddress> GetMac(IPv4Address ip);
    }
}
