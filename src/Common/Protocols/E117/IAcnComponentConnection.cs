namespace QuataNex.Common.Protocols.E117
{
    public interface IAcnComponentConnection
    {
        bool HasTcpConnection { get; }
        bool HasNetworkConnection { get; }

        /// <summary>
        /// Null while the connect is pending, then true or false.
        /// </summary>
        bool? OpenAsync();
        bool SendPacket(AcnPacket packet);

        /// <summary>
        /// The next whole packet received, or null.
        /// </summary>
        AcnPacket ReadAcnPacket();
        void Close();
    }
}
