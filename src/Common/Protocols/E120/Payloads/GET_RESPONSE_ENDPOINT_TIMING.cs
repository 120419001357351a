/*
 * 4-byte GET response for endpoint timing, where byte 2 holds the current setting and byte 3 the
 * number of settings, after GET_IDENTIFY_ENDPOINT's fields.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_TIMING, Min_PDL = 4, Max_PDL = 4, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_TIMING", HelpfulName = "", Description = "", PageNumber = "34")]
    public class GET_RESPONSE_ENDPOINT_TIMING : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_ENDPOINT_TIMING(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_ENDPOINT_TIMING() : base()
        {
        }


        [RdmField("Current Setting", ToolTip = "")]
        public byte CurrentSetting
        {
            // Returned as stored, with no check that it lies within NumberOfSettings.
            get { return this[2]; }
            set { this[2] = value; }
        }

        [RdmField("Number Of Settings", ToolTip = "")]
        public byte NumberOfSettings
        {
            get { return this[3]; }
            set { this[3] = value; }
        }
    }
}
