namespace QuataNex.Common.Protocols.E120
{
    /// <summary>
    /// A root device seen from the controller side.
    /// </summary>
    public interface IRemoteRdmDevice : IRemoteRdmSubDevice
    {
        RdmUid Uid { get; }
    }
}
