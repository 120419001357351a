/*
 * Holds the DMX start address and personality index for a sub-device. Each queues its GET response
 * on change, and both are restored and checked as factory defaults.
 */
using System;
using System.Linq;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;


namespace QuataNex.RdmEmulator.StorageTypes {
    public class DmxAddressStore : ASharedStore {
        public StorageMember<ushort> DmxAddress {
            get;
        }

        public StorageMember<byte> PersonalityIndex {
            get;
        }

        /// <summary>
        /// Defaults are start address 0xFFFF and personality 1 unless the caller supplies others.
        /// </summary>
        public DmxAddressStore(IEmulatedSubDevice host, ushort dmxAddress = 0xFFFF, byte personality = 1) : base(host) {
            DmxAddress = new StorageMember<ushort>(dmxAddress, () => {
                QueueMessage(new GET_RESPONSE_DMX_START_ADDRESS(DmxAddress.Get()));
            });
            PersonalityIndex = new StorageMember<byte>(personality, () => {
                // The reply takes the index from the device's current personality and the count
                // from the device, not from the stored byte.
                QueueMessage(new GET_RESPONSE_DMX_PERSONALITY(Device.GetCurrentPersonality().Index, Device.PersonalityCount));
            });
        }

        public override void ResetToFactoryDefaults() {
            DmxAddress.RestoreFactory(true);
            PersonalityIndex.RestoreFactory(true);
        }

        public override bool IsUsingFactoryDefaults() {
            if (!DmxAddress.IsFactory) { return false; }
            if (!PersonalityIndex.IsFactory) { return false; }
            return true;
        }
    }
}
