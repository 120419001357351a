/*
 * 16-byte GET response for binding control fields, extending the request class so its UID stays at
 * offsets 2 to 7, then adding a 16-bit control field at 8 and 9 and a binding UID at 10 to 15.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BINDING_CONTROL_FIELDS, Min_PDL = 16, Max_PDL = 16, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_BINDING_CONTROL_FIELDS", HelpfulName = "", Description = "", PageNumber = "33")]
    public class GET_RESPONSE_BINDING_CONTROL_FIELDS : GET_BINDING_CONTROL_FIELDS
    {
        public GET_RESPONSE_BINDING_CONTROL_FIELDS(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_BINDING_CONTROL_FIELDS() : base()
        {
        }


        [RdmField("Control Field", ToolTip = "")]
        public ushort ControlField
        {
            // Two bytes of control field from offset 8 followed by six bytes of binding UID from
            // offset 10 end exactly at the fixed length of 16.
            get { return GetUInt16(8); }
            set { SetUInt16(8, value); }
        }

        [RdmField("Binding UID", ToolTip = "")]
        public RdmUid BindingUid
        {
            get { return new RdmUid(GetArray(10, 6), 0); }
            set { SetArray(10, value.ToByteArray(), 6); }
        }
    }
}
