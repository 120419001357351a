/*
 * Runs multicast DNS through one device's virtual network stacks. Start builds a
 * MulticastClientVirtual over all of the device's stacks and feeds what it receives into the base
 * class's query and answer events. Stop unhooks that client and stops each stack listening on the
 * multicast port, and outgoing messages go through whichever client is current.
 */
using log4net;
using QuataNex.LPE.Core;
using System.Threading.Tasks;

namespace Makaretu.Dns
{
    /// <summary>
    /// mDNS over the virtual network stacks of one device.
    /// </summary>
    public class MulticastServiceVirtual : MulticastServiceBase
    {
        private readonly IVirtualNetworkDevice device;
        private readonly ILog log;
        private MulticastClientVirtual client;

        public MulticastServiceVirtual(IVirtualNetworkDevice device, ILog log)
        {
            this.device = device;
            this.log = log;
        }

        public override void Start()
        {
            client = new MulticastClientVirtual(true, false, device.NetworkStacks, log);
            client.MessageReceived += OnMessageReceived;
        }

        public override void Stop()
        {
            if (client == null)
                return;
            client.MessageReceived -= OnMessageReceived;
            foreach (var nic in device.NetworkStacks)
                nic.UDPLayer.StopListening(MulticastClientBase.MulticastPort);
            client = null;
        }

        protected override Task SendAsync(byte[] message)
        {
            // Before Start or after Stop there is no client, so nothing is sent and an already
            // completed task is returned.
            return client?.SendAsync(message) ?? Task.CompletedTask;
        }
    }
}
