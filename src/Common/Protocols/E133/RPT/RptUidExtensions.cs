using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// The RPT broadcast UIDs of E1.33 Table A-1.
    /// </summary>
    public static class RptUidExtensions
    {
        /// <summary>
        /// RPT_ALL_DEVICES, 0xFFFD:FFFFFFFF.
        /// </summary>
        public static bool IsRptAllDevies(this RdmUid uid)
        {
            return uid == E133.Constants.RPT_ALL_DEVICES;
        }

        /// <summary>
        /// RPT_ALL_MID_DEVICES for this manufacturer, 0xFFFD:mmmmFFFF.
        /// </summary>
        public static bool IsRptMidDevies(this RdmUid uid, ushort manufacturerCode)
        {
            return uid == new RdmUid(0xFFFD, ((uint)manufacturerCode << 16) | 0xFFFF);
        }
    }
}
