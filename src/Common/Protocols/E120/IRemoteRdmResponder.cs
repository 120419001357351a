namespace QuataNex.Common.Protocols.E120
{
    using System.Threading.Tasks;

    /// <summary>
    /// A responder the controller side talks to through a port.
    /// </summary>
    public interface IRemoteRdmResponder
    {
        RdmUid Uid { get; }

        IRdmPort Port { get; }

        ushort SubDeviceIndex { get; }

        Task<RdmMessageEventArgs> SendPacketAsync(RdmPacket packet);
    }
}
