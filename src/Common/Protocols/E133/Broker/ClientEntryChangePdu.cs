/*
 * Client entry list sent under CLIENT_ENTRY_CHANGE; ClientListPdu does all parsing.
 */
namespace QuataNex.Common.Protocols.E133.Broker
{
    public class ClientEntryChangePdu
        : ClientListPdu
    {
        public ClientEntryChangePdu() : base(Constants.BROKER_VECTORS.CLIENT_ENTRY_CHANGE)
        {
        }
    }
}
