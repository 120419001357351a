namespace QuataNex.Common.Protocols.E120
{
    using Ticks;

    /// <summary>
    /// A controller-side RDM port: sends requests to responders on its line, one owner at a time.
    /// </summary>
    public interface IRdmPort
    {
        RdmUid PortUid { get; }

        bool IsLocked { get; }

        bool SetLock(object owner, TickTimer timeout = null);

        void ClearLock(object owner);

        bool SendRdmPacket(RdmPacket packet, object sender, out byte transactionNumber);
    }
}
