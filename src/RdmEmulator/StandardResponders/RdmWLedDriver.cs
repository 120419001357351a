/*
 * Emulates a single-channel white LED driver that answers every PID from its root device. It has
 * no sub-devices or sensors. The constructors funnel into the RdmUid constructor, which calls
 * RunSetups. The overrides register a DMX address store, device info with a numbered label, a
 * counter store, an 8-bit and a 16-bit personality, and the handler list.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.RdmEmulator.QueuedMessages;
namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// RDM Responder class for a single channel led driver.
    /// </summary>
    [VirtualRdmResponder(name: "OC - Single Led Driver", licence: LicenceType.EXPLORER, description: "Single channel LED with 8 and 16 bit personalities.", extraNetworking: true)]
    public class RdmWLedDriver : ARdmResponder
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public RdmWLedDriver()
            : this(new RdmUid(20291))
        { }

        /// <summary>
        /// Constructor which takes ESTA manufacturer code and builds UID from it.
        /// </summary>
        /// <param name="manufacturerCode">ESTA manufacturer code for this device.</param>
        public RdmWLedDriver(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode))
        { }

        /// <summary>
        /// Both other constructors end here. The base constructor runs before RunSetups.
        /// </summary>
        public RdmWLedDriver(RdmUid uid)
            : base(uid)
        {
            RunSetups();
        }

        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new DmxAddressStore(this, 1));

            // Each instance increments the class's static counter once, giving "White LED Driver
            // 1", then "White LED Driver 2", and so on.
            SetSharedStorage(new DeviceInfoStore(
                    this,
                    49,
                    1289,
                    1,
                    "Emulated V1",
                    "Emulated W LED Dimmer",
                    "Brightwell Fixtures (Emulated)",
                    "White LED Driver " + (RdmWLedDriver.deviceCounter++).ToString()
                    ));

            SetSharedStorage(new DeviceCounterStore(
                    this,
                    1,
                    1
                    ));
        }

        protected override void SetupPersonalities()
        {
            byte slotOffset = 0;

            //Setup personalities.
            this.personalityStorage.AddPersonality("8 bit", new DmxPersonality.DmxSlot[]{
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
            });

            //Setup personalities.
            slotOffset = 0;
            // The offset is reset so this personality also starts at slot 0. Slot 1 is the fine
            // byte for slot 0 (intensity).
            this.personalityStorage.AddPersonality("16 bit", new DmxPersonality.DmxSlot[]{
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
            });
            return;
        }

        /// <summary>
        /// Unlike the sub-device list in RdmRGBLedDriver, the root here carries the personality,
        /// slot info and slot description handlers, because the personalities are stored on the
        /// root.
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

                    new GetDmxPersonalityDescriptionHandler(this),
                    new GetDmxPersonalityHandler(this),
                    new SetDmxPersonalityHandler(this),
                    new GetSlotInfoHandler(this),
                    new GetSlotInfoDescriptionHandler(this),
                }
            );

            return;
        }

        /// <summary>
        /// Counts instances of this class only. Other responder classes number from 1
        /// independently, so their labels can repeat across classes.
        /// </summary>
        private static int deviceCounter = 1;
    }
}
