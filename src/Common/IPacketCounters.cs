namespace QuataNex.Common {
    /// <summary>
    /// Packet counters that can be reset or cleared, and shown or hidden.
    /// </summary>
    public interface IPacketCounters
    {
        void ResetCounters();
        void ClearCounters();
        bool ShowCounters { get; set; }
    }
}
