/*
 * Describes the acknowledgement to SET RECORD_SENSOR, which carries no parameter data. One
 * constructor wraps a received buffer and the other builds an empty payload.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.RECORD_SENSOR,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_SENSOR_VALUE", HelpfulName = "", Description = "", PageNumber = "80")]
    public class SET_RESPONSE_RECORD_SENSOR : RdmPayload
    {
        public SET_RESPONSE_RECORD_SENSOR(IBuffer packet) : base(packet)
        {
        }

        public SET_RESPONSE_RECORD_SENSOR() : base()
        {
        }
    }
}
