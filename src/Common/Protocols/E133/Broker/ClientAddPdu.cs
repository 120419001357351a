/*
 * Broker message listing client entries, sent under the CLIENT_ADD vector.
 */
namespace QuataNex.Common.Protocols.E133.Broker
{
    public class ClientAddPdu
        : ClientListPdu
    {
        public ClientAddPdu() : base(Constants.BROKER_VECTORS.CLIENT_ADD)
        {
        }
    }
}
