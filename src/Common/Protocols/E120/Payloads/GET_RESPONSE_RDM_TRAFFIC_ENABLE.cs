/*
 * 3-byte GET response for RDM traffic enable, giving byte 2 two views, raw and boolean, over one
 * storage location; SET_RDM_TRAFFIC_ENABLE reuses it.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.RDM_TRAFFIC_ENABLE, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_RDM_TRAFFIC_ENABLE", HelpfulName = "", Description = "", PageNumber = "28")]
    public class GET_RESPONSE_RDM_TRAFFIC_ENABLE : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_RDM_TRAFFIC_ENABLE(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_RDM_TRAFFIC_ENABLE() : base()
        {
        }


        [RdmField("RDM Enable (raw)", ToolTip = "")]
        public byte RdmEnableRaw
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        [RdmField("RDM Enable", ToolTip = "")]
        public bool RdmEnable
        {
            // Nonzero bytes read as true; writing through this property forces the byte to 1 or 0,
            // while RdmEnableRaw can store any value.
            get { return System.Convert.ToBoolean(this[2]); }
            set { this[2] = (byte)(value ? 1 : 0); }
        }


    }
}
