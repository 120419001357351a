/*
 * Builds or parses a GET SELF_TEST_DESCRIPTION request, whose only parameter data is a one-byte
 * self-test index.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SELF_TEST_DESCRIPTION,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "GET_SELF_TEST_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "97")]
    public class GET_SELF_TEST_DESCRIPTION : RdmPayload
    {
        public GET_SELF_TEST_DESCRIPTION(IBuffer packet) : base(packet)
        {

        }
        public GET_SELF_TEST_DESCRIPTION() : base() { }

        /// <summary>
        /// Self test index
        /// </summary>
        [RdmField("Self test index", ToolTip = "")]
        public byte SelfTestIndex
        {
            // The payload is exactly one byte, so the index occupies byte 0.
            get { return this[0]; }
            set { this[0] = value; }
        }
    }
}
