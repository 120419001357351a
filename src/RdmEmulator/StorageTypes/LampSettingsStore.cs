using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.StorageTypes {
    /// <summary>
    /// Lamp on-mode and state, both zero at start and after a factory reset.
    /// </summary>
    public class LampSettingsStore : ASharedStore {
        /// <summary>
        /// 0x00: Off
        /// 0x01: DMX Start Code (DMX512-A) or Payload First Slot non-zero (DMX512-1990)
        /// 0x02: Burn-in timer counting down
        /// 0x03: Holding lamp strike
        /// 0x04-0xff: Reserved for future use.
        /// </summary>
        public StorageMember<byte> LampOnMode {
            get;
        }
        public StorageMember<byte> LampState {
            get;
        }

        public LampSettingsStore(IEmulatedSubDevice host) : base(host) {
            LampOnMode = new StorageMember<byte>(0, () => {
                QueueMessage(new GET_RESPONSE_LAMP_ON_MODE() { LampOnMode = LampOnMode.Get() });
            });
            // LampState changes queue a response just like LampOnMode changes.
            LampState = new StorageMember<byte>(0, () => {
                QueueMessage(new GET_RESPONSE_LAMP_STATE() {
                    LampState = LampState.Get()
                });
            });
        }

        public override void ResetToFactoryDefaults() {
            LampOnMode.RestoreFactory(true);
            LampState.RestoreFactory(true);
        }

        /// <summary>
        /// Both lamp values must still be factory for the store to count as factory.
        /// </summary>
        public override bool IsUsingFactoryDefaults() {
            if (!LampOnMode.IsFactory) { return false; }
            if (!LampState.IsFactory) { return false; }
            return true;
        }
    }
}
