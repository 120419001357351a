/*
 * One-byte GET request for an endpoint timing description, where byte 0 selects which timing
 * setting to describe; the response class inherits this byte and appends text after it.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.ENDPOINT_TIMING_DESCRIPTION, Min_PDL = 1, Max_PDL = 1, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_ENDPOINT_TIMING_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "30")]
    public class GET_ENDPOINT_TIMING_DESCRIPTION : RdmPayload
    {
        #region Constructors
        public GET_ENDPOINT_TIMING_DESCRIPTION(IBuffer packet) : base(packet)
        {
        }

        public GET_ENDPOINT_TIMING_DESCRIPTION() : base()
        {
        }
        #endregion


        [RdmField("Endpoint Timing Setting Requested", ToolTip = "")]
        public byte EndpointTimingSettingRequested
        {
            // Byte 0 is the whole payload here; in the response subclass the description text
            // starts right after it at offset 1.
            get { return this[0]; }
            set { this[0] = value; }
        }
    }
}
