/*
 * 3-byte GET response for background discovery: GET_IDENTIFY_ENDPOINT's fields plus byte 2,
 * exposed both as a raw byte and as a boolean over the same storage. SET_BACKGROUND_DISCOVERY
 * reuses this layout unchanged.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BACKGROUND_DISCOVERY, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_BACKGROUND_DISCOVERY", HelpfulName = "", Description = "", PageNumber = "32")]
    public class GET_RESPONSE_BACKGROUND_DISCOVERY : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_BACKGROUND_DISCOVERY(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_BACKGROUND_DISCOVERY() : base()
        {
        }


        [RdmField("Background Discovery Enabled (raw)", ToolTip = "")]
        public byte BackgroundDiscoveryEnabledRaw
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        [RdmField("Background Discovery Enabled", ToolTip = "")]
        public bool BackgroundDiscoveryEnabled
        {
            // Any nonzero byte reads as true, so a raw value of 2 shows as true here while
            // BackgroundDiscoveryEnabledRaw still reports 2; this setter always writes 1 or 0.
            get { return System.Convert.ToBoolean(this[2]); }
            set { this[2] = (byte)(value ? 1 : 0); }
        }


    }
}
