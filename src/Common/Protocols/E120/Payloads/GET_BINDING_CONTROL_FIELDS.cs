/*
 * GET request for binding control fields, an 8-byte payload that keeps GET_IDENTIFY_ENDPOINT's
 * fields and adds a six-byte UID at offsets 2 to 7, which the response class inherits.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.BINDING_CONTROL_FIELDS, Min_PDL = 8, Max_PDL = 8, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_BINDING_CONTROL_FIELDS", HelpfulName = "", Description = "", PageNumber = "33")]
    public class GET_BINDING_CONTROL_FIELDS : GET_IDENTIFY_ENDPOINT
    {
        public GET_BINDING_CONTROL_FIELDS(IBuffer packet) : base(packet)
        {
        }

        public GET_BINDING_CONTROL_FIELDS() : base()
        {
        }


        [RdmField("UID", ToolTip = "")]
        public RdmUid Uid
        {
            // Reads exactly six bytes starting at offset 2, and 2 + 6 = 8 matches the fixed
            // length.
            get { return new RdmUid(GetArray(2, 6), 0); }
            set { SetArray(2, value.ToByteArray(), 6); }
        }
    }
}
