/*
 * Describes the 9-byte SET SENSOR_VALUE reply by inheriting every field accessor from the GET
 * reply, because both replies share the same byte layout.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.SENSOR_VALUE,
        Min_PDL = 9, Max_PDL = 9,
        FormalName = "SET_RESPONSE_SENSOR_VALUE", HelpfulName = "", Description = "", PageNumber = "78")]
    public class SET_RESPONSE_SENSOR_VALUE : GET_RESPONSE_SENSOR_VALUE
    {
        public SET_RESPONSE_SENSOR_VALUE(IBuffer packet) : base(packet)
        {
        }

        public SET_RESPONSE_SENSOR_VALUE() : base()
        {
        }
    }
}
