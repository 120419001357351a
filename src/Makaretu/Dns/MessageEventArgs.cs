using System;
using System.Net;
using System.Net.Sockets;

namespace Makaretu.Dns
{
    /// <summary>
    ///   Contains the message and the end point.
    /// </summary>
    /// <seealso cref="MulticastService"/>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        ///   The parsed DNS message.
        /// </summary>
        public Message Message { get; set; }

        /// <summary>
        ///   The endpoint where the message was received.
        /// </summary>
        /// <value>
        ///   Usually a multi-cast address, <see
        ///   cref="MulticastClientBase.MulticastAddressIp4"/> or <see
        ///   cref="MulticastClientBase.MulticastAddressIp6"/>.
        /// </value>
        public IPEndPoint RemoteEndPoint { get; set; }

        /// <summary>
        ///   Determine if the message is from a legacy unicast request.
        /// </summary>
        /// <returns>
        ///   <b>true</b> if the message is from a legacy client; otherwise, <b>false</b>
        ///   if from a mDNS client.
        /// </returns>
        public bool IsLegacyUnicast
        {
            // Any source port other than 5353 counts as legacy unicast. RemoteEndPoint must be set
            // first, or reading this throws NullReferenceException.
            get
            {
                return RemoteEndPoint.Port != MulticastClientBase.MulticastPort;
            }
        }
    }
}
