/*
 * Describes the acknowledgement to SET PRESET_PLAYBACK, which carries no parameter data. One
 * constructor wraps a received buffer and the other builds an empty payload.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.PRESET_PLAYBACK,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_PRESET_PLAYBACK", HelpfulName = "", Description = "", PageNumber = "99")]
    public class SET_RESPONSE_PRESET_PLAYBACK : RdmPayload
    {
        public SET_RESPONSE_PRESET_PLAYBACK(IBuffer packet) : base(packet)
        {

        }
        public SET_RESPONSE_PRESET_PLAYBACK() : base() { }
    }
}
