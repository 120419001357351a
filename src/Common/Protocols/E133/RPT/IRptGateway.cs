namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// Marks a gateway as an RPT device; adds no members of its own.
    /// </summary>
    public interface IRptGateway : IRptDevice
    {
    }
}
