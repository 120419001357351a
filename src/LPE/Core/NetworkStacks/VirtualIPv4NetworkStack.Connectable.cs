using QuataNex.Common;

namespace QuataNex.LPE.Core.NetworkStacks
{
    /// <summary>
    /// The stack has static addressing only (SupportsDHCP and SupportsZeroConf are false), so these refuse or do nothing.
    /// </summary>
    public partial class VirtualIPv4NetworkStack : IConnectable
    {
        public bool EnableDHCP()
        {
            return false;
        }

        public void DisableDHCP()
        {
        }

        public void RenewDHCP()
        {
        }

        public void ReleaseDHCP()
        {
        }

        public bool EnableZeroConf()
        {
            return false;
        }

        public void DisableZeroConf()
        {
        }
    }
}
