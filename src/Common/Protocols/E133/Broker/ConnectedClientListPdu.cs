/*
 * Client list PDU sent under the connected-client-list vector; ClientListPdu does all encoding.
 */
namespace QuataNex.Common.Protocols.E133.Broker
{
    public class ConnectedClientListPdu
        : ClientListPdu
    {
        public ConnectedClientListPdu() : base(Constants.BROKER_VECTORS.CONNECTED_CLIENT_LIST)
        {
        }
    }
}
