/*
 * Shared base for mDNS transports. It holds the multicast port, the IPv4 and IPv6 group addresses
 * and their endpoints. It also turns received datagrams into Message objects for the
 * MessageReceived event. Subclasses implement SendAsync and call OnMessageReceived, passing either
 * a message they have already parsed or null so the buffer is parsed here.
 */
using log4net;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Makaretu.Dns
{
    public abstract class MulticastClientBase
    {
        /// <summary>
        /// This logger is static, so every instance shares it, unlike the per-instance Log field
        /// that the constructor sets.
        /// </summary>
        public static readonly ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        protected ILog Log;

        public static readonly ushort MulticastPort = 5353;
        public static readonly IPAddress MulticastAddressIp4 = IPAddress.Parse("224.0.0.251");
        public static readonly IPAddress MulticastAddressIp6 = IPAddress.Parse("FF02::FB");
        public static readonly IPEndPoint MdnsEndpointIp4 = new IPEndPoint(MulticastAddressIp4, MulticastPort);
        public static readonly IPEndPoint MdnsEndpointIp6 = new IPEndPoint(MulticastAddressIp6, MulticastPort);

        public abstract Task SendAsync(byte[] message);

        public event Action<UdpReceiveResult, Message> MessageReceived;

        protected void OnMessageReceived(UdpReceiveResult result, Message msg)
        {
            // A buffer that fails to parse is logged and then still raised with a null Message, so
            // every handler must accept null.
            if (msg == null)
            {
                msg = new Message();
                try
                {
                    msg.Read(result.Buffer, 0, result.Buffer.Length);
                }
                catch (Exception ex)
                {
                    log.Warn("Failed to parse mDNS message", ex);
                    msg = null;
                }
            }

            // Packets that arrive before any handler is subscribed are dropped.
            MessageReceived?.Invoke(result, msg);
        }

        public MulticastClientBase(ILog log)
        {
            Log = log;
        }

    }


}
