namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    /// <summary>
    /// The devices present when the program starts. None is defined, so the start only lists the RDM ports of the
    /// devices the node manager holds.
    /// </summary>
    public static class StartupNodes
    {
        public static void BuildStartupDevices()
        {
            NodeManager.BuildRdmPortsList();
        }
    }
}
