namespace QuataNex.Common {
    /// <summary>
    /// Something that can be connected and disconnected. IsConnected reports the current state.
    /// </summary>
    public interface IConnectable
    {
        void Connect();
        void Disconnect();
        bool IsConnected { get; }
    }
}
