/*
 * Holds a sub-device's identity data and its two writable settings. Model, category, software and
 * manufacturer values are read-only members fixed at construction. The device label, identify flag
 * and identify mode queue their GET responses through callbacks when they change. A factory reset
 * restores the label and identify flag. Only the label decides whether the store counts as factory
 * defaults.
 */
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.RdmEmulator.StorageTypes {
    public class DeviceInfoStore : ASharedStore {
        public StorageMember<ushort> ModelId {
            get;
        }

        public StorageMember<ushort> ProductCategory {
            get;
        }

        public StorageMember<uint> SoftwareVersion {
            get;
        }

        public StorageMember<string> SoftwareVersionLabel {
            get;
        }

        public StorageMember<string> DeviceModelDescription {
            get;
        }

        public StorageMember<string> ManufacturerLabel {
            get;
        }

        public StorageMember<string> DeviceLabel {
            get;
        }

        public BoolStorageMember IsIdentifying {
            get;
        }

        public StorageMember<byte?> IdentifyMode {
            get;
        }

        public DeviceInfoStore(IEmulatedSubDevice owner, ushort deviceModel, ushort deviceProductCategory, uint softwareVersion, string softwareVersionLabel,
            string deviceModelDescription = null, string manufacturerLabel = null, string deviceLabel = null) : base(owner) {
            // Read-only members take their values straight from the constructor arguments;
            // optional strings may be null.
            ModelId = new ReadOnlyStorageMember<ushort>(deviceModel);
            ProductCategory = new ReadOnlyStorageMember<ushort>(deviceProductCategory);
            SoftwareVersion = new ReadOnlyStorageMember<uint>(softwareVersion);
            SoftwareVersionLabel = new ReadOnlyStorageMember<string>(softwareVersionLabel);
            DeviceModelDescription = new ReadOnlyStorageMember<string>(deviceModelDescription);
            ManufacturerLabel = new ReadOnlyStorageMember<string>(manufacturerLabel);
            // A null label queues no DEVICE_LABEL message.
            DeviceLabel = new StorageMember<string>(deviceLabel, () => {
                if (DeviceLabel.Get() != null) {
                    QueueMessage(new GET_RESPONSE_DEVICE_LABEL(DeviceLabel.Get()));
                }
            });

            // Every change queues IDENTIFY_DEVICE, including a change back to false.
            IsIdentifying = new BoolStorageMember(false, () => {
                QueueMessage(new GET_RESPONSE_IDENTIFY_DEVICE(IsIdentifying.Get()));
            });

            // Built with only a callback and no starting value, and queued only once the value is
            // non-null.
            IdentifyMode = new StorageMember<byte?>(() => {
                if (IdentifyMode.Get().HasValue) {
                    QueueMessage(new GET_RESPONSE_IDENTIFY_MODE() { IdentifyMode = IdentifyMode.Get().Value });
                }
            });
        }

        public override void ResetToFactoryDefaults() {
            // Note: Manufacturer, Model, and Software values are read-only.
            DeviceLabel.RestoreFactory(true);
            // Identify mode is not restored here.
            IsIdentifying.RestoreFactory(true);
        }

        public override bool IsUsingFactoryDefaults() {
            // Identify state and mode are not consulted, so a device that is identifying still
            // counts as factory when its label is.
            if (!DeviceLabel.IsFactory) { return false; }
            return true;
        }

    }
}
