/*
 * Holds a sub-device's display inversion and brightness. Each setting queues its GET response
 * through a callback on change. Both settings return to their defaults on factory reset.
 */
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.StorageTypes {
    public class DisplaySettingsStore : ASharedStore {
        /// <summary>
        /// 0:   Normal display
        /// 1:   Inverted display
        /// 2-254 Reserved
        /// 255: Invert based on panel orientation
        /// </summary>
        public StorageMember<byte> DisplayInvert {
            get;
        }

        /// <summary>
        /// 0: Display off
        /// 1-255: Brightness, where higher is brighter
        /// </summary>
        public StorageMember<byte> DisplayLevel {
            get;
        }

        public DisplaySettingsStore(IEmulatedSubDevice host) : base(host) {
            // Defaults to 0, normal orientation.
            DisplayInvert = new StorageMember<byte>(0, () => {
                QueueMessage(new GET_RESPONSE_DISPLAY_INVERT() { DisplayInversion = DisplayInvert.Get() });
            });

            // Defaults to 0xff, the brightest level.
            DisplayLevel = new StorageMember<byte>(0xff, () => {
                QueueMessage(new GET_RESPONSE_DISPLAY_LEVEL() { DisplayLevel = DisplayLevel.Get() });
            });
        }

        public override void ResetToFactoryDefaults() {
            DisplayInvert.RestoreFactory(true);
            DisplayLevel.RestoreFactory(true);
        }

        /// <summary>
        /// Both settings must be at factory values; changing either one makes this false.
        /// </summary>
        public override bool IsUsingFactoryDefaults() {
            if (!DisplayInvert.IsFactory) { return false; }
            if (!DisplayLevel.IsFactory) { return false; }
            return true;
        }

    }
}
