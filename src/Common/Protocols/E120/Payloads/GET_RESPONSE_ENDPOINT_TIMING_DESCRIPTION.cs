/*
 * GET response for an endpoint timing description, 1 to 33 bytes: the inherited setting byte at
 * offset 0, then up to 32 bytes of text filling the rest.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_TIMING_DESCRIPTION, Min_PDL = 1, Max_PDL = 33, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_TIMING_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "30")]
    public class GET_RESPONSE_ENDPOINT_TIMING_DESCRIPTION : GET_ENDPOINT_TIMING_DESCRIPTION
    {
        #region Constructors
        public GET_RESPONSE_ENDPOINT_TIMING_DESCRIPTION(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_ENDPOINT_TIMING_DESCRIPTION() : base()
        {
        }
        #endregion


        [RdmField("Endpoint Timing Description", ToolTip = "")]
        public string EndpointTimingDescription
        {
            // Text length is PDL minus the one setting byte, so a PDL of 1 reads nothing and a PDL
            // of 33 reads 32 bytes.
            get { return GetString(1, (uint)(this.PDL - 1)); }
            set { SetString(1, PDL - 1, 32, value); }
        }
    }
}
