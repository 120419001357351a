/*
 * Emulates an RGB LED driver as a root device plus two sub-devices, each carrying its own device
 * info and DMX address. Every constructor ends in the RdmUid constructor, which calls RunSetups
 * once the base constructor has run. The overrides below register the stores, the sub-device
 * personalities, the two PID handler lists, the sub-devices and the sensors.
 * GenerateDeviceInfoStore is shared by the root and both sub-devices, so all of them derive their
 * label from one deviceLabel value per instance.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.SubDevices;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.Common;

namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// RDM Responder class for a RGB led driver.
    /// </summary>
    [VirtualRdmResponder(name: "OC - RGB Led Driver", licence: LicenceType.EXPLORER, description: "2 RGB LED drivers as sub devices.", extraNetworking: true)]
    public class RdmRGBLedDriver : ARdmResponder
    {
        /// <summary>
        /// Base label for this instance, set on the first GenerateDeviceInfoStore call and reused
        /// by every later call, so the root and its sub-devices share one counter value.
        /// </summary>
        private string deviceLabel;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RdmRGBLedDriver()
            : this(new RdmUid(20291))
        { }

        /// <summary>
        /// Constructor which takes ESTA manufacturer code and builds UID from it.
        /// </summary>
        /// <param name="manufacturerCode">ESTA manufacturer code for this device.</param>
        public RdmRGBLedDriver(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode))
        { }

        /// <summary>
        /// The other two constructors chain here. RunSetups comes after base(uid), so the UID is
        /// already set when it runs.
        /// </summary>
        public RdmRGBLedDriver(RdmUid uid)
            : base(uid)
        {
            RunSetups();
        }

        /// <summary>
        /// With no argument the store describes the root device itself. Whichever call runs first
        /// takes the next value from the static deviceCounter. Later calls on the same instance
        /// reuse that label instead of taking a new number.
        /// </summary>
        private DeviceInfoStore GenerateDeviceInfoStore(IEmulatedSubDevice sd = null)
        {
            if (sd == null)
            {
                sd = this;
            }
            if (this.deviceLabel == null)
            {
                this.deviceLabel = "LED Driver " + (RdmRGBLedDriver.deviceCounter++).ToString();
            }
            // Devices with SubDeviceIndex above 0 get the index appended. Example: the first
            // instance is labelled "LED Driver 1", and its sub-devices 1 and 2 are labelled "LED
            // Driver 1-1" and "LED Driver 1-2".
            DeviceInfoStore wStore = new DeviceInfoStore(
                    sd,
                    97,
                    1289,
                    2,
                    "Emulated V1",
                    "Emulated RGB LED Dimmer",
                    "Brightwell Fixtures (Emulated)",
                    sd.SubDeviceIndex > 0 ? deviceLabel + "-" + sd.SubDeviceIndex.ToString() : deviceLabel
                    );
            return wStore;
        }

        /// <summary>
        /// The root's device info comes from the same helper as the sub-devices, so the root keeps
        /// the bare label without a suffix.
        /// </summary>
        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new DmxAddressStore(this, 65535));

            SetSharedStorage(GenerateDeviceInfoStore());

            SetSharedStorage(new DeviceCounterStore(
                    this,
                    0,
                    0
                    ));
        }

        /// <summary>
        /// Personalities go into SubDevices.personalityStorage, not the root's storage. This
        /// matches the root handler list, which has no personality or slot handlers.
        /// </summary>
        protected override void SetupPersonalities()
        {
            byte slotOffset = 0;

            //Setup personalities.
            this.SubDevices.personalityStorage.AddPersonality("8 bit RGB", new DmxPersonality.DmxSlot[]
                {
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE)
                }
            );

            //Setup personalities.
            slotOffset = 0;
            // slotOffset is reset so this personality's slots start again at 0; without the reset
            // they would be numbered 4 to 11. Each ST_SEC_FINE slot names the offset of the coarse
            // slot just before it. Example: slot 1 refers to 0 (intensity), slot 3 to 2 (red),
            // slot 5 to 4 (green) and slot 7 to 6 (blue).
            this.SubDevices.personalityStorage.AddPersonality("16 bit RGB", new DmxPersonality.DmxSlot[]{
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 2, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 4, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 6, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE)
            });
            return;
        }

        /// <summary>
        /// Registers the handlers answered by the root device. Every handler in both lists is built
        /// with the responder itself, not with an individual sub-device.
        /// </summary>
        protected override void SetupDefaultPidHandlers()
        {
            PidHandlerStorage.AddPidHandler(
                new AHandler[]
                {
                    new DeviceInfoHandler(this),
                    new SupportedParametersHandler(this),
                    new SoftwareVersionHandler(this),
                    new GetDmxAddressHandler(this),
                    new SetDmxAddressHandler(this),
                    new GetDeviceHoursHandler(this),
                    new GetPowerCyclesHandler(this),
                    new GetDeviceLabelHandler(this),
                    new SetDeviceLabelHandler(this),
                    new ManufactuerLableHandler(this),
                    new DeviceModelDescriptionHandler(this),

                    new QueuedMessagesHandler(this),
                    new GetIdentifyHandler(this),
                    new SetIdentifyHandler(this),
                    new GetSensorDefinitionHandler(this),
                    new GetSensorValueHandler(this),
                    new SetSensorValueHandler(this),
                    new SetRecordSensorHandler(this),
                }
            );

            // Sub-device handlers add personality, slot info and slot description support. They
            // leave out software version, device hours, power cycles, queued messages and the
            // manufacturer and model description handlers.
            SubDevices.PidHandlerStorage.AddPidHandler(
                new AHandler[]
                {
                    new GetDmxAddressHandler(this),
                    new SetDmxAddressHandler(this),
                    new SupportedParametersHandler(this),
                    new DeviceInfoHandler(this),
                    new GetIdentifyHandler(this),
                    new SetIdentifyHandler(this),
                    new GetDmxPersonalityHandler(this),
                    new SetDmxPersonalityHandler(this),
                    new GetDmxPersonalityDescriptionHandler(this),
                    new GetSlotInfoHandler(this),
                    new GetSlotInfoDescriptionHandler(this),
                    new GetSensorDefinitionHandler(this),
                    new GetSensorValueHandler(this),
                    new SetSensorValueHandler(this),
                    new SetRecordSensorHandler(this),
                    new GetDeviceLabelHandler(this),
                    new SetDeviceLabelHandler(this),
                }
            );

            return;
        }

        protected override void SetupSubDevices()
        {
            ushort offset = 1;
            // Runs for i = 1 and 2, giving exactly two sub-devices with those indexes.
            for (ushort i = 1; i < 3; i++)
            {
                RdmSubDevice newSD = new RdmSubDevice(this, i);
                //Setup shared storage in subdevices here.
                newSD.SetSharedStorage(GenerateDeviceInfoStore(newSD));
                // Start addresses come out as 1 for sub-device 1 and 5 for sub-device 2.
                newSD.SetSharedStorage(new DmxAddressStore(newSD, offset));
                // A step of 4 equals the slot count of the "8 bit RGB" personality.
                offset += 4;
                this.SubDevices.AddSubDevices(new RdmSubDevice[] { newSD });
            }
            return;
        }

        /// <summary>
        /// The root has one temperature sensor, number 0, named "PCB Temperature" with a range of 0
        /// to 70.
        /// </summary>
        protected override void SetupSensors()
        {
            //Root sensors
            this.RootSensorStorage.AddSensor(
                new RdmSensorDefinition(
                        this,
                        0,
                        Constants.RDM_SENSOR_TYPES.TEMPERATURE,
                        Constants.RDM_SENSOR_UNITS.CENTIGRADE,
                        Constants.RDM_SENSOR_PREFIX.NONE,
                        "PCB Temperature",
                        false,
                        0,
                        70,
                        10,
                        50,
                        false,
                        false)
            );

            // Sub-device sensors are numbered 0, 1 and 2 for red, green and blue, each with a
            // range of 0 to 90. They are registered in SubDeviceSensors, not RootSensorStorage.
            this.SubDeviceSensors.AddSensor(
                new RdmSensorDefinition(
                    this,
                    0,
                    Constants.RDM_SENSOR_TYPES.TEMPERATURE,
                    Constants.RDM_SENSOR_UNITS.CENTIGRADE,
                    Constants.RDM_SENSOR_PREFIX.NONE,
                    "Red Temperature",
                    true,
                    0,
                    90,
                    10,
                    50,
                    false,
                    false),
                (short)17);
            this.SubDeviceSensors.AddSensor(
                new RdmSensorDefinition(
                    this,
                    1,
                    Constants.RDM_SENSOR_TYPES.TEMPERATURE,
                    Constants.RDM_SENSOR_UNITS.CENTIGRADE,
                    Constants.RDM_SENSOR_PREFIX.NONE,
                    "Green Temperature",
                    true,
                    0,
                    90,
                    10,
                    50,
                    false,
                    false),
                (short)65);
            this.SubDeviceSensors.AddSensor(
                new RdmSensorDefinition(
                    this,
                    2,
                    Constants.RDM_SENSOR_TYPES.TEMPERATURE,
                    Constants.RDM_SENSOR_UNITS.CENTIGRADE,
                    Constants.RDM_SENSOR_PREFIX.NONE,
                    "Blue Temperature",
                    true,
                    0,
                    90,
                    10,
                    50,
                    false,
                    false),
                (short)95);
            return;
        }

        /// <summary>
        /// A single counter is shared by all RdmRGBLedDriver instances and is separate from the
        /// counters in the other responder classes.
        /// </summary>
        private static int deviceCounter = 1;
    }
}
