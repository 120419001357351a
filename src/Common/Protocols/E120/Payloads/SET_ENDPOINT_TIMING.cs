/*
 * 3-byte SET request choosing an endpoint timing setting, adding byte 2 after the fields inherited
 * from GET_IDENTIFY_ENDPOINT.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.ENDPOINT_TIMING, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_ENDPOINT_TIMING", HelpfulName = "", Description = "", PageNumber = "34")]
    public class SET_ENDPOINT_TIMING : GET_IDENTIFY_ENDPOINT
    {
        public SET_ENDPOINT_TIMING(IBuffer packet) : base(packet)
        {
        }

        public SET_ENDPOINT_TIMING() : base()
        {
        }


        [RdmField("Endpoint Timing Setting", ToolTip = "")]
        public byte EndpointTimingSetting
        {
            // Byte 2 is the only byte past the inherited ones, matching the fixed length of 3.
            get { return this[2]; }
            set { this[2] = value; }
        }
    }
}
