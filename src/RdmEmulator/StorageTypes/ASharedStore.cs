using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.StorageTypes {
    /// <summary>
    /// Base for per-sub-device stores; responses are always queued on the root device and tagged
    /// with this sub-device's index.
    /// </summary>
    public abstract class ASharedStore {
        protected IEmulatedSubDevice Device {
            get;
        }

        public ASharedStore(IEmulatedSubDevice host) {
            Device = host;
        }

        /// <summary>
        /// Additional steps to take that allow the data store to override
        /// the reset to factory sequence.
        /// </summary>
        public abstract void ResetToFactoryDefaults();

        /// <summary>
        /// Returns false when any tracked member differs from its factory value.
        /// </summary>
        public abstract bool IsUsingFactoryDefaults();

        /// <summary>
        /// Queues the response packet for sending on the next loop round.
        /// </summary>
        /// <param name="payload"></param>
        /// <param name="responseType"></param>
        public virtual void QueueMessage(RdmPayload payload, RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK) {
            // The root device sends the queue, so sub-device stores never send responses directly.
            Device.RootDevice.QueueNewMessage(new RdmResponseInfo(payload, responseType, Device.SubDeviceIndex));
        }
    }
}
