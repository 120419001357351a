/*
 * 5-byte GET response for discovery state, adding a 16-bit device count at offsets 2 and 3 and a
 * one-byte discovery state at offset 4 after GET_IDENTIFY_ENDPOINT's fields.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DISCOVERY_STATE, Min_PDL = 5, Max_PDL = 5, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_DISCOVERY_STATE", HelpfulName = "", Description = "", PageNumber = "30")]
    public class GET_RESPONSE_DISCOVERY_STATE : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_DISCOVERY_STATE(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_DISCOVERY_STATE() : base()
        {
        }


        [RdmField("Device Count", ToolTip = "")]
        public ushort DeviceCount
        {
            get { return GetUInt16(2); }
            set { SetUInt16(2, value); }
        }

        [RdmField("Discovery State", ToolTip = "")]
        public byte DiscoveryState
        {
            // Offset 4 is the last byte, since the fixed length is 5.
            get { return this[4]; }
            set { this[4] = value; }
        }
    }
}
