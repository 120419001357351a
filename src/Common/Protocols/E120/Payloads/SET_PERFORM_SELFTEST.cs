/*
 * Builds or parses a SET PERFORM_SELFTEST request, whose one byte chooses which self test the
 * responder runs.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.PERFORM_SELFTEST,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "SET_PERFORM_SELFTEST", HelpfulName = "", Description = "", PageNumber = "96")]
    public class SET_PERFORM_SELFTEST : RdmPayload
    {
        public SET_PERFORM_SELFTEST(IBuffer packet) : base(packet)
        {

        }
        public SET_PERFORM_SELFTEST() : base() { }

        /// <summary>
        /// Self Test Index. Values to vary by model
        /// </summary>
        [RdmField("Self test index", ToolTip = "See A-10")]
        public byte SelfTestIndex
        {
            // The single byte at offset 0 is the entire payload. Index values depend on the device
            // model.
            get { return this[0]; }
            set { this[0] = value; }
        }
    }
}
