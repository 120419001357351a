/*
 * 3-byte SET request for discovery state, deriving straight from RdmPayload and exposing only byte
 * 2, the requested state.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DISCOVERY_STATE, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_DISCOVERY_STATE", HelpfulName = "", Description = "", PageNumber = "30")]
    public class SET_DISCOVERY_STATE : RdmPayload
    {
        #region Constructors
        public SET_DISCOVERY_STATE(IBuffer packet) : base(packet)
        {
        }

        public SET_DISCOVERY_STATE() : base()
        {
        }
        #endregion


        [RdmField("Discovery State", ToolTip = "")]
        public byte DiscoveryState
        {
            // Bytes 0 and 1 have no property in this class, so they are reached only through the
            // base payload.
            get { return this[2]; }
            set { this[2] = value; }
        }
    }
}
