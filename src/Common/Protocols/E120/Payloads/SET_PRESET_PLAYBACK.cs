/*
 * Builds or parses a SET PRESET_PLAYBACK request, using the same layout as the GET reply: a 16-bit
 * mode in bytes 0–1 and a level in byte 2. Together these fill the fixed 3-byte length.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.PRESET_PLAYBACK,
        Min_PDL = 3, Max_PDL = 3,
        FormalName = "SET_PRESET_PLAYBACK", HelpfulName = "", Description = "", PageNumber = "99")]
    public class SET_PRESET_PLAYBACK : RdmPayload
    {
        public SET_PRESET_PLAYBACK(IBuffer packet) : base(packet)
        {

        }
        public SET_PRESET_PLAYBACK() : base() { }

        /// <summary>
        /// Playback mode
        /// </summary>
        [RdmField("Mode", ToolTip = "Off / All / Scene")]
        public UInt16 Mode
        {
            // The mode takes the first two bytes, which places Level at offset 2.
            get { return GetUInt16(0, true); }
            set { SetUInt16(0, value, true); }
        }

        /// <summary>
        /// Value between 0x00 to 0xff
        /// </summary>
        [RdmField("Level", ToolTip = "See A-7")]
        public byte Level
        {
            // Level is the third and final byte of the payload.
            get { return this[2]; }
            set { this[2] = value; }
        }
    }
}
