/*
 * Bundles a reply before it becomes a packet. The request-based constructor and the NACK helper
 * copy the sub-device from the request, while the three-argument constructor lets a caller name
 * any sub-device.
 */
namespace QuataNex.Common.Protocols.E120
{
    using Protocols.E120.Payloads;
    using static Constants;

    /// <summary>
    /// What a PID handler or queued message answers with: the payload, its response type and the
    /// sub-device it speaks for.
    /// </summary>
    public class RdmResponseInfo
    {
        /// <summary>
        /// Defaults to ACK and takes the sub-device from the request.
        /// </summary>
        public RdmResponseInfo(RdmPacket request, RdmPayload responsePayload, RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK)
            : this(responsePayload, responseType, request.SubDevice) { }

        public RdmResponseInfo(RdmPayload responsePayload, RDM_RESPONSE_TYPE responseType, ushort subDevice)
        {
            ResponsePayload = responsePayload;
            ResponseType = responseType;
            SubDevice = subDevice;
        }

        public RdmPayload ResponsePayload { get; private set; }

        public RDM_RESPONSE_TYPE ResponseType { get; private set; }

        public ushort SubDevice { get; private set; }

        /// <summary>
        /// Echoes the request's command class and PID into the NACK payload beside the reason code.
        /// </summary>
        public static RdmResponseInfo NACK(RdmPacket request, RDM_NACK_REASONS reason)
        {
            return new RdmResponseInfo(request, new RDM_NACK_REASON(request.CommandClass, request.ParameterId, reason), RDM_RESPONSE_TYPE.NACK_REASON);
        }

        public override string ToString()
        {
            // Null-conditional access prints an empty name when the payload is null or has no
            // attribute.
            return string.Format("{0} SD:{1} {2}", ResponseType, SubDevice, ResponsePayload?.GetAttribute?.FormalName);
        }
    }
}
