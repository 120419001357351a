/*
 * An emulated RDM responder for a six-circuit dimmer pack with sub devices. The root device
 * carries a six-slot intensity personality, and six sub devices each carry a one-slot personality.
 * The constructor calls the base RunSetups, and the overrides below fill in shared storage, PID
 * handlers, personalities and sub devices. Each pack builds one label from a counter shared by
 * every instance, and its sub devices reuse that label with their index appended. The root uses a
 * DMX address set handler that pushes to its sub devices, while the sub devices get the plain set
 * handler.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.RdmEmulator.SubDevices;

namespace QuataNex.RdmEmulator.StandardResponders
{
    using static Constants;

    [VirtualRdmResponder("OC - Dimmer pack (SD)",
                         LicenceType.EXPLORER,
                         "6 circuit dimmer pack with sub devices. Setting the root responders DMX address will also change the sub devices addresses.",
                         true)]
    public class RdmDimmerPackSubDevices
        : ARdmResponder
    {

        #region Setup
 
        private string deviceLabel;
        /// <summary>
        /// Static, so it is shared across all instances of this responder. It is read and
        /// incremented once per pack, so the first pack labelled is "Pack 1" and the next is "Pack
        /// 2".
        /// </summary>
        private static int packCounter = 1;

        // default constructor
        public RdmDimmerPackSubDevices()
            : this(new RdmUid(20291, true))
        {

        }

        /// <summary>
        /// Builds a UID from the given manufacturer code and chains to the UID constructor, as the
        /// default constructor does with its fixed code.
        /// </summary>
        public RdmDimmerPackSubDevices(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode, true))
        {
            
        }

        public RdmDimmerPackSubDevices(RdmUid uid)
            : base(uid)
        {
            this.RunSetups();
        }

        #endregion

        #region GenerateDeviceInfoStore

        /// <summary>
        /// Serves both the root and the sub devices. A null argument means the store belongs to
        /// this root responder.
        /// </summary>
        private DeviceInfoStore GenerateDeviceInfoStore(IEmulatedSubDevice sd = null)
        {

            if (sd == null)
            {
                sd = this;
            }

            // Built lazily and only once per pack. Whichever call runs first, root or sub device,
            // takes the next counter value, and later calls reuse the stored label.
            if (this.deviceLabel == null)
            {
                this.deviceLabel = "Pack " + packCounter++;
            }

            // Only the owner and the label vary between calls. With a pack label "Pack 3", sub
            // device 4 gets "Pack 3-4", and an owner whose SubDeviceIndex is not above zero gets
            // plain "Pack 3".
            return new DeviceInfoStore(
                owner: sd,
                deviceModel: 0x0011,
                deviceProductCategory: 0x0501,
                softwareVersion: 2,
                softwareVersionLabel: "Emulated V1",
                deviceModelDescription: "Emulated 6 Way Dimmer",
                manufacturerLabel: "QuataNex (Emulated)",
                deviceLabel: sd.SubDeviceIndex > 0 ? this.deviceLabel + "-" + sd.SubDeviceIndex : this.deviceLabel);
 
        }


        #endregion

        #region Abstract Method Overrides

        protected override void SetupDefaultSharedStore()
        {
            this.SetSharedStorage(new DmxAddressStore(this));
            this.SetSharedStorage(this.GenerateDeviceInfoStore());
            this.SetSharedStorage(new DeviceCounterStore(this));
        }

        protected override void SetupDefaultPidHandlers()
        {

            this.PidHandlerStorage.AddPidHandler(

                new DeviceInfoHandler(this),
                new SupportedParametersHandler(this),
                new SoftwareVersionHandler(this),
                
                new GetDmxAddressHandler(this),
                new SetDmxAddressPushSubDevicesHandler(this),

                new GetDeviceHoursHandler(this),
                new GetPowerCyclesHandler(this),

                new GetDeviceLabelHandler(this),
                new SetDeviceLabelHandler(this),


                new GetLampHoursHandler(this),
                new SetLampHoursHandler(this),

                new GetLampStrikesHandler(this),
                new SetLampStrikesHandler(this),

                new ManufactuerLableHandler(this),
                new DeviceModelDescriptionHandler(this),
                new QueuedMessagesHandler(this),

                new GetIdentifyHandler(this),
                new SetIdentifyHandler(this)

            );

            // These handlers form one set for the sub device collection, and each is constructed
            // with the root responder rather than with a particular sub device.
            this.SubDevices.PidHandlerStorage.AddPidHandler(

                new GetDmxAddressHandler(this),
                new SetDmxAddressHandler(this),
              
                new SupportedParametersHandler(this),

                new DeviceInfoHandler(this),

                new GetIdentifyHandler(this),
                new SetIdentifyHandler(this),

                new GetDmxPersonalityHandler(this),
                new SetDmxPersonalityHandler(this)


            );

        }

        protected override void SetupPersonalities()
        {
            // One personality of six intensity slots, offsets 0 to 5, matching the six circuits.
            this.personalityStorage.AddPersonality(null,
                new DmxPersonality.DmxSlot(0, RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(1, RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(2, RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(3, RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(4, RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(5, RDM_SLOT_ID_DEFINITION.SD_INTENSITY)
            );

            // Each sub device gets a single intensity slot at offset 0, one circuit per sub
            // device.
            this.SubDevices.personalityStorage.AddPersonality(null,
                new DmxPersonality.DmxSlot(0, RDM_SLOT_ID_DEFINITION.SD_INTENSITY)
            );

        }

        protected override void SetupSubDevices()
        {
            // Runs i from 1 to 6, so the sub device indices start at 1 and never include 0.
            for (ushort i = 1; i < 7; i++)
            {
                RdmSubDevice sd = new RdmSubDevice(this, i);
                sd.SetSharedStorage(this.GenerateDeviceInfoStore(sd));
                // Each sub device gets its own address store, built from the sub device, its index
                // i and the value 1.
                sd.SetSharedStorage(new DmxAddressStore(sd, i, 1));
                this.SubDevices.AddSubDevices(sd);
            }
        }

        #endregion

    }
}
