namespace QuataNex.Common.Protocols.E133.Broker
{
    /// <summary>
    /// The heartbeat; it carries no data.
    /// </summary>
    public class NullPdu
        : BrokerPdu
    {
        public NullPdu() : base(Constants.BROKER_VECTORS.NULL)
        {
        }
    }
}
