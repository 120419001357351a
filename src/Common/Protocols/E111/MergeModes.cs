namespace QuataNex.Common.Protocols.E111.Constants
{
    /// <summary>
    /// How two DMX sources of equal priority are merged. HTP comes first so it is the default.
    /// </summary>
    public enum MergeModes
    {
        HTP,
        LTP
    }
}
