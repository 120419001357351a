/*
 * Holds the pan invert, tilt invert and pan/tilt swap flags of a moving-head sub-device. Each flag
 * queues its own GET response on change. All three default to false, are restored on factory
 * reset, and must all be factory for the store to report defaults.
 */
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.StorageTypes {
    public class MovingSettingsStore : ASharedStore {
        public BoolStorageMember PanInvert {
            get;
        }

        public BoolStorageMember TiltInvert {
            get;
        }

        public BoolStorageMember PanTiltSwap {
            get;
        }

        public MovingSettingsStore(IEmulatedSubDevice host) : base(host) {
            // Each flag's callback queues only its own PID, so changing one flag never reports the
            // other two.
            PanInvert = new BoolStorageMember(false, () => {
                QueueMessage(new GET_RESPONSE_PAN_INVERT(PanInvert.Get()));
            });
            TiltInvert = new BoolStorageMember(false, () => {
                QueueMessage(new GET_RESPONSE_TILT_INVERT(TiltInvert.Get()));
            });
            PanTiltSwap = new BoolStorageMember(false, () => {
                QueueMessage(new GET_RESPONSE_PAN_TILT_SWAP(PanTiltSwap.Get()));
            });
        }

        public override void ResetToFactoryDefaults() {
            PanInvert.RestoreFactory(true);
            TiltInvert.RestoreFactory(true);
            PanTiltSwap.RestoreFactory(true);
        }

        /// <summary>
        /// Returns false as soon as any one flag differs from its factory value.
        /// </summary>
        public override bool IsUsingFactoryDefaults() {
            if (!PanInvert.IsFactory) { return false; }
            if (!TiltInvert.IsFactory) { return false; };
            if (!PanTiltSwap.IsFactory) { return false; };
            return true;
        }
    }
}
