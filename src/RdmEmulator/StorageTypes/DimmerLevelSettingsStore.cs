/*
 * Holds a dimmer sub-device's level limits and burn-in setting. The three minimum-level members
 * share one MINIMUM_LEVEL response, so a change to any of them queues all three current values
 * together. Maximum level and burn-in queue their own responses. A factory reset restores all five
 * members, but the factory check looks only at the four level members.
 */
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.StorageTypes {
    public class DimmerLevelSettingsStore : ASharedStore {
        /// <summary>
        /// If true, the device does not turn off at the minimum level. If false, the device turns off.
        /// </summary>
        public BoolStorageMember OnBellowMinimum {
            get;
        }

        /// <summary>
        /// Minimum value that the device accepts.
        /// </summary>
        public StorageMember<ushort> MinimumLevelIncreasing {
            get;
        }

        /// <summary>
        /// Minimum value that the device accepts.
        /// </summary>
        public StorageMember<ushort> MinimumLevelDecreasing {
            get;
        }

        /// <summary>
        /// Maximum value that the device accepts.
        /// </summary>
        public StorageMember<ushort> MaximumLevel {
            get;
        }

        public StorageMember<byte?> BurnIn {
            get;
        }

        public DimmerLevelSettingsStore(IEmulatedSubDevice host) : base(host) {
            // Reads all three minimum members when it runs. For example, setting increasing to 100
            // while the others are at default queues decreasing 0, increasing 100, on-below false.
            MinimumLevelIncreasing = new StorageMember<ushort>(0, () => {
                QueueMessage(new GET_RESPONSE_MINIMUM_LEVEL() {
                    MinimumDecreasing = MinimumLevelDecreasing.Get(),
                    MinimumIncreasing = MinimumLevelIncreasing.Get(),
                    OnBelowMinimum = OnBellowMinimum.Get()
                });
            });

            // Same payload as the increasing member, so whichever minimum value changes, the
            // controller receives the full trio.
            MinimumLevelDecreasing = new StorageMember<ushort>(0, () => {
                QueueMessage(new GET_RESPONSE_MINIMUM_LEVEL() {
                    MinimumDecreasing = MinimumLevelDecreasing.Get(),
                    MinimumIncreasing = MinimumLevelIncreasing.Get(),
                    OnBelowMinimum = OnBellowMinimum.Get()
                });
            });

            // Defaults to false and queues the same combined MINIMUM_LEVEL payload as the two
            // minimum members.
            OnBellowMinimum = new BoolStorageMember(false, () => {
                QueueMessage(new GET_RESPONSE_MINIMUM_LEVEL() {
                    MinimumDecreasing = MinimumLevelDecreasing.Get(),
                    MinimumIncreasing = MinimumLevelIncreasing.Get(),
                    OnBelowMinimum = OnBellowMinimum.Get()
                });
            });

            // Defaults to 0xffff, the top of the ushort range, so by default no maximum limit is
            // applied.
            MaximumLevel = new StorageMember<ushort>(0xffff, () => {
                QueueMessage(new GET_RESPONSE_MAXIMUM_LEVEL(){
                    MaximumLevel = MaximumLevel.Get()
                });
            });

            // Starts at 0 hours and queues BURN_IN only while the value is non-null.
            BurnIn = new StorageMember<byte?>(0, () => {
                if (BurnIn.Get().HasValue) {
                    QueueMessage(new GET_RESPONSE_BURN_IN() {
                        Hours = BurnIn.Get().Value
                    });
                }
            });
        }

        public override void ResetToFactoryDefaults() {
            MinimumLevelIncreasing.RestoreFactory(true);
            MinimumLevelDecreasing.RestoreFactory(true);
            OnBellowMinimum.RestoreFactory(true);
            MaximumLevel.RestoreFactory(true);
            BurnIn.RestoreFactory(true);
        }

        /// <summary>
        /// BurnIn is not checked, so a changed burn-in value still reports factory defaults.
        /// </summary>
        public override bool IsUsingFactoryDefaults() {
            if (!OnBellowMinimum.IsFactory) { return false; };
            if (!MinimumLevelIncreasing.IsFactory) { return false; };
            if (!MinimumLevelDecreasing.IsFactory) { return false; };
            if (!MaximumLevel.IsFactory) { return false; };
            return true;
        }
    }
}
