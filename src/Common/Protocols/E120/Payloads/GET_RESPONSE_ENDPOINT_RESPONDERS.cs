/*
 * Builds and reads the responder UID list for an endpoint, which can span several packets. A first
 * packet opens with a 2-byte endpoint ID and a 4-byte list change number before the UIDs, while
 * later packets hold UIDs only. IsFirstInSequence picks the layout, shifting every UID offset and
 * gating the header properties.
 */
using System.Linq;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_RESPONDERS, Min_PDL = 6, Max_PDL = 228, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_RESPONDERS", HelpfulName = "", Description = "", PageNumber = "37")]
    public class GET_RESPONSE_ENDPOINT_RESPONDERS : RdmPayload
    {

        /// <summary>
        /// Six header bytes on the first packet, none on continuation packets.
        /// </summary>
        private uint HeaderOffset => IsFirstInSequence ? 6u : 0;

        /// <summary>
        /// Stays true for packets built from a buffer, so a caller handling a continuation packet
        /// must clear it before reading UIDs.
        /// </summary>
        public bool IsFirstInSequence { get; set; } = true;


        public GET_RESPONSE_ENDPOINT_RESPONDERS(IBuffer packet) : base(packet)
        {

        }

        public GET_RESPONSE_ENDPOINT_RESPONDERS() : base()
        {

        }

        /// <summary>
        /// Length is the header plus six bytes per UID: a first packet with 37 UIDs gives 6 + 222 =
        /// 228, the declared maximum, as does a continuation with 38. The limits are checked only
        /// after the base constructor has run.
        /// </summary>
        public GET_RESPONSE_ENDPOINT_RESPONDERS(bool isFirst, byte uidCount)
            : base((byte)((isFirst ? 6 : 0) + (uidCount * 6)))
        {
            IsFirstInSequence = isFirst;

            if (uidCount > 38)
                throw new System.ArgumentException("Too many UIDs for one packet.");

            if (uidCount > 37 && isFirst)
                throw new System.ArgumentOutOfRangeException("Too many UIDs for the first packet in this sequence.");
        }



        [RdmField("Endpoint ID", ToolTip = "")]
        public ushort EndpointID
        {
            get
            {
                // Continuation packets have no header, so offsets 0 to 5 hold UID bytes there.
                if (!IsFirstInSequence)
                    throw new System.Exception("Can not get Endpoint ID from ACK_OVERFLOW.");

                return GetUInt16(0);
            }
            set
            {
                if (!IsFirstInSequence)
                    throw new System.Exception("Can not set Endpoint ID in an ACK_OVERFLOW packet.");

                SetUInt16(0, value);
            }
        }

        [RdmField("List Change Number", ToolTip = "")]
        public uint ListChangeNumber
        {
            get
            {
                if (!IsFirstInSequence)
                    throw new System.Exception("Can not get List Change Number from ACK_OVERFLOW.");

                return GetUInt32(2);
            }
            set
            {
                if (!IsFirstInSequence)
                    throw new System.Exception("Can not set List Change Number in an ACK_OVERFLOW packet.");

                SetUInt32(2, value);
            }
        }

        [RdmField("Responder UIDs")]
        [RdmListField(typeof(RdmUid))]
        public IProperty<RdmUid> ResponderUids
        {
            get
            {
                return new IProperty<RdmUid>(
                    index => new RdmUid(GetArray(((index * 6) + HeaderOffset), 6).ToArray()),
                    (index, v) => SetArray(((index * 6) + HeaderOffset), v.ToByteArray(), 6),
                    index => index < ((PDL - (uint)HeaderOffset) / 6)
                );
            }
        }
    }
}
