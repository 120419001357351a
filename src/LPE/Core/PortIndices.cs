namespace QuataNex.LPE.Core {
    /// <summary>
    /// Names a port: node, binding and port index, -1 meaning all.
    /// </summary>
    public class PortIndices
    {
        public int NodeIndex { get; set; }
        public int BindIndex { get; set; }
        public int PortIndex { get; set; }
    }
}
