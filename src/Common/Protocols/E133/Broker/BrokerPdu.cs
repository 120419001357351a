/*
 * Provides the base type for broker messages and a factory that maps a broker vector to the
 * subclass that knows its data layout. BrokerPacket calls Create with the vector it peeked and
 * then has the result read itself, so a vector with no matching case falls back to the base class.
 */
using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.Broker
{
    /// <summary>
    /// A broker message. Vectors with no data of their own (fetch client list) use this class.
    /// </summary>
    [StandardDocument(StandardDocuments.E133, "")]
    public class BrokerPdu
        : AcnPdu
    {
        public BrokerPdu(Constants.BROKER_VECTORS vector) : base((ushort)vector)
        {
        }

        /// <summary>
        /// Casts the stored vector back to the enum; an unlisted number casts without error.
        /// </summary>
        public Constants.BROKER_VECTORS BrokerVector
        {
            get
            {
                return (Constants.BROKER_VECTORS)Vector;
            }
        }

        public static BrokerPdu Create(Constants.BROKER_VECTORS vector)
        {
            switch (vector)
            {
                case Constants.BROKER_VECTORS.CONNECT:
                    return new ConnectPdu();
                case Constants.BROKER_VECTORS.CONNECT_REPLY:
                    return new ConnectReplyPdu();
                case Constants.BROKER_VECTORS.REDIRECT_V4:
                    return new RedirectV4Pdu();
                case Constants.BROKER_VECTORS.REDIRECT_V6:
                    return new RedirectV6Pdu();
                case Constants.BROKER_VECTORS.CONNECTED_CLIENT_LIST:
                    return new ConnectedClientListPdu();
                case Constants.BROKER_VECTORS.CLIENT_ADD:
                    return new ClientAddPdu();
                case Constants.BROKER_VECTORS.CLIENT_REMOVE:
                    return new ClientRemovePdu();
                case Constants.BROKER_VECTORS.CLIENT_ENTRY_CHANGE:
                    return new ClientEntryChangePdu();
                case Constants.BROKER_VECTORS.DISCONNECT:
                    return new DisconectPdu();
                case Constants.BROKER_VECTORS.NULL:
                    return new NullPdu();
                // Any vector not listed, the fetch-client-list one included, gets a plain
                // BrokerPdu that keeps its vector.
                default:
                    return new BrokerPdu(vector);
            }
        }
    }
}
