/*
 * Exposes the SELF_TEST_DESCRIPTION reply as an index byte followed by a text description. The
 * text fills whatever length follows the index, from 0 to 32 bytes, so the string length is
 * derived from the parameter data length rather than stored.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// GET_RESPONSE SELF_TEST_DESCRIPTION (page 97)
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.SELF_TEST_DESCRIPTION,
        Min_PDL = 1, Max_PDL = 33,
        FormalName = "GET_RESPONSE_SELF_TEST_DESCRIPTION", HelpfulName = "", Description = "",
        PageNumber = "97")]
    public class GET_RESPONSE_SELF_TEST_DESCRIPTION : RdmPayload
    {
        public GET_RESPONSE_SELF_TEST_DESCRIPTION(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_SELF_TEST_DESCRIPTION() : base()
        {
        }

        /// <summary>
        /// Self Test Index
        /// </summary>
        [RdmField("Self test index", ToolTip = "")]
        public byte SelfTestIndex
        {
            // The index takes byte 0, so the description starts at byte 1.
            get { return this[0]; }
            set { this[0] = value; }
        }

        /// <summary>
        /// Description string containing up to 32 ASCII character
        /// </summary>
        [RdmField("Self test description")]
        public string SelfTestDescription
        {
            // The string covers every byte after the index. A length of 33 gives 32 characters,
            // and a length of 1 gives an empty description.
            get { return GetString(1, PDL - 1); }
            // Passes 32 as well as the current length; 32 is the maximum length of 33 minus the
            // index byte.
            set { SetString(1, PDL - 1, 32, value); }
        }
    }
}
