/*
 * 3-byte GET response for endpoint mode, exposing byte 2 both as a raw byte and as the
 * EndpointMode enum from the E133 RPT constants. The alias keeps those constants apart from the
 * Constants class used in the attribute. SET_ENDPOINT_MODE reuses the layout.
 */
using Constants_E133 = QuataNex.Common.Protocols.E133.RPT.Constants;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_MODE, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_MODE", HelpfulName = "", Description = "", PageNumber = "19")]
    public class GET_RESPONSE_ENDPOINT_MODE : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_ENDPOINT_MODE(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_ENDPOINT_MODE() : base()
        {
        }


        [RdmField("Endpoint Mode (raw)", ToolTip = "")]
        public byte EndpointModeRaw
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        [RdmField("Endpoint Mode", ToolTip = "")]
        public Constants_E133.EndpointMode EndpointMode
        {
            // A plain enum cast: a byte with no matching enum member passes through unchanged
            // rather than failing.
            get { return (Constants_E133.EndpointMode)this[2]; }
            set { this[2] = (byte)value; }
        }


    }
}
