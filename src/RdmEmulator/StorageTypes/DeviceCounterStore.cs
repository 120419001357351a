/*
 * Holds the four usage counters of one emulated sub-device. Each counter has a callback that
 * queues the matching GET response when the value changes. Initial values are stored with the
 * queue flag false, so building the store sends no messages. Device hours apply only to sub-device
 * 0; other sub-devices hold null hours. Only the lamp counters are reset by a factory reset.
 */
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;


namespace QuataNex.RdmEmulator.StorageTypes {
    public class DeviceCounterStore : ASharedStore {
        /// <summary>
        /// Device hours for sub-device zero.
        /// </summary>
        public CounterStorageMember DeviceHours {
            get;
        }

        public CounterStorageMember DevicePowerCycles {
            get;
        }

        public CounterStorageMember LampHours {
            get;
        }

        public CounterStorageMember LampStrikes {
            get;
        }

        public DeviceCounterStore(IEmulatedSubDevice host, uint? hours = 0, uint? powerCycles = 0, uint? lampHours = 0, uint? strikes = 0) : base(host) {
            // Non-root sub-devices get a null hours counter with no callback, so no DEVICE_HOURS
            // message can be queued for them.
            if (Device.SubDeviceIndex != 0) {
                DeviceHours = new CounterStorageMember(null);
                DeviceHours.Set(null, true);      // Device hours are only for the root device.
            } else {
                // The callback reads DeviceHours when it runs and skips queuing while the value is
                // null.
                DeviceHours = new CounterStorageMember(() => {
                    if (DeviceHours.Get().HasValue) {
                        QueueMessage(new GET_RESPONSE_DEVICE_HOURS(DeviceHours.Get().Value));
                    }
                });
                // False stores the starting value without queuing a response, as SetTime's
                // queueMessage parameter in RTCStore shows for Set's second argument.
                DeviceHours.Set(hours, false);
            }

            DevicePowerCycles = new CounterStorageMember(() => {
                if (DevicePowerCycles.Get().HasValue) {
                    QueueMessage(new GET_RESPONSE_DEVICE_POWER_CYCLES(DevicePowerCycles.Get().Value));
                }
            });
            DevicePowerCycles.Set(powerCycles, false);

            LampHours = new CounterStorageMember(() => {
                if (LampHours.Get().HasValue) {
                    QueueMessage(new GET_RESPONSE_LAMP_HOURS(LampHours.Get().Value));
                }
            });
            LampHours.Set(lampHours, false);

            LampStrikes = new CounterStorageMember(() => {
                if (LampStrikes.Get().HasValue) {
                    QueueMessage(new GET_RESPONSE_LAMP_STRIKES(LampStrikes.Get().Value));
                }
            });
            LampStrikes.Set(strikes, false);
        }

        /// <summary>
        /// Restoring with true lets each lamp counter's callback queue its reset value.
        /// </summary>
        public override void ResetToFactoryDefaults() {
            // Note: Device hours and power cycles are read only.
            LampHours.RestoreFactory(true);
            LampStrikes.RestoreFactory(true);
        }

        public override bool IsUsingFactoryDefaults() {
            // Reports factory defaults no matter what the counters hold.
            return true;
        }

    }
}
