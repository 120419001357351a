/*
 * Exposes the PROXIED_DEVICES reply as a list of packed 6-byte UIDs, which are read on demand
 * rather than copied. The count and the bounds check both come from the parameter data length, so
 * a maximum length of 228 holds up to 38 UIDs.
 */
using QuataNex.Common.Protocols.E120;
using System.Linq;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.PROXIED_DEVICES,
        Min_PDL = 0, Max_PDL = 228,
        FormalName = "GET_RESPONSE_PROXIED_DEVICES", HelpfulName = "", CanSendToSubDevices = false, Description = "",
        PageNumber = "42")]
    public class GET_RESPONSE_PROXIED_DEVICES : RdmPayload
    {
        public GET_RESPONSE_PROXIED_DEVICES(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_PROXIED_DEVICES() : base()
        {
        }

        /// <summary>
        /// Returns a Read-only property/array of Proxied UIDs.
        /// </summary>
        [RdmField("Proxied UIDs"), RdmListField(typeof(RdmUid))]
        public IReadOnlyProperty<RdmUid> ProxiedUIDs => new IReadOnlyProperty<RdmUid>(
            (index) =>
            {
                // UID n starts at byte n*6. For example, index 2 reads bytes 12 through 17.
                return new RdmUid(GetArray(index*6, 6).ToArray());
            },
            (index) =>
            {
                // Integer division drops a trailing partial UID: with a length of 14, only indices
                // 0 and 1 count as present.
                return index < PDL/6;
            });


        /// <summary>
        /// Length of the Proxied UIDs
        /// </summary>
        [RdmField("Proxied device count")]
        public uint UIDCount => PDL/6u;
    }
}
