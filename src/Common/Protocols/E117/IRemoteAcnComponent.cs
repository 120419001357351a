namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// A component as seen from across the network.
    /// </summary>
    public interface IRemoteAcnComponent
    {
    }
}
