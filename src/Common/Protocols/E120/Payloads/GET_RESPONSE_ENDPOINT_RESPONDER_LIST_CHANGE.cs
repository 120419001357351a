/*
 * 6-byte GET response carrying an endpoint's list change number, a 32-bit value at offsets 2 to 5
 * that follows GET_IDENTIFY_ENDPOINT's fields.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_RESPONDER_LIST_CHANGE, Min_PDL = 6, Max_PDL = 6, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_RESPONDER_LIST_CHANGE", HelpfulName = "", Description = "", PageNumber = "39")]
    public class GET_RESPONSE_ENDPOINT_RESPONDER_LIST_CHANGE : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_ENDPOINT_RESPONDER_LIST_CHANGE(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_ENDPOINT_RESPONDER_LIST_CHANGE() : base()
        {
        }


        [RdmField("List Change Number", ToolTip = "")]
        public uint ListChangeNumber
        {
            // Four bytes from offset 2 end exactly at the fixed length of 6.
            get { return GetUInt32(2); }
            set { SetUInt32(2, value); }
        }
    }
}
