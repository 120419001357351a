namespace QuataNex.Common.Protocols.E120
{
    /// <summary>
    /// Where one controller-side RDM transaction stands.
    /// </summary>
    public enum RdmMessageState
    {
        Idle,
        NotSent,
        AdditonalTx,
        WaitingForFirstReply,
        RepliesReceived,
        Complete,
        Error
    }
}
