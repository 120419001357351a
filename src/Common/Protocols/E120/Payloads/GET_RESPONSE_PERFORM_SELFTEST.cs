/*
 * Maps the one-byte reply to PERFORM_SELFTEST onto a boolean. The payload is fixed at one byte, so
 * the property reads and writes byte 0 directly.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// GET_RESPONSE PERFORM_SELFTEST (page 96)
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.PERFORM_SELFTEST,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "GET_RESPONSE_PERFORM_SELFTEST", HelpfulName = "", Description = "", PageNumber = "96")]
    public class GET_RESPONSE_PERFORM_SELFTEST : RdmPayload
    {
        public GET_RESPONSE_PERFORM_SELFTEST(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_PERFORM_SELFTEST() : base()
        {
        }

        /// <summary>
        /// True if a self test has been initiated.
        /// </summary>
        [RdmField("Self Test is running", ToolTip = "")]
        public bool SelfTestActive
        {
            // Convert.ToBoolean treats any non-zero byte as true, so a responder that sends 0x02
            // still reads as active.
            get { return Convert.ToBoolean(this[0]); }
            // Convert.ToByte writes true as 1 and false as 0, which gives the same value back when
            // read.
            set { this[0] = Convert.ToByte(value); }
        }
    }
}
