namespace QuataNex.Common.Protocols.E133.Broker
{
    /// <summary>
    /// A client list message that differs from the others only in its vector.
    /// </summary>
    public class ClientRemovePdu
        : ClientListPdu
    {
        public ClientRemovePdu() : base(Constants.BROKER_VECTORS.CLIENT_REMOVE)
        {
        }
    }
}
