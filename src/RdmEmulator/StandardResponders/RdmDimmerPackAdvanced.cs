/*
 * Declares an emulated six-circuit dimmer pack with six sub devices and extra display level and
 * real-time clock parameters. The root registers its own stores, handlers and six-slot
 * personality. SetupSubDevices creates sub devices 1 to 6, each with its own device info, DMX
 * address and dimmer level stores. The sub device handlers and their one-slot personality are
 * registered once on the SubDevices collection rather than per sub device. GenerateDeviceInfoStore
 * serves both the root and the sub device paths and keeps their labels consistent.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.DmxPersonality;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.RdmEmulator.SubDevices;

namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// 6 circuit dimmer pack
    /// </summary>
    [VirtualRdmResponder("OC - Dimmer pack (E1-33-1)", LicenceType.EXPLORER, "6 circuit dimmer pack with sub devices and additional PIDs. Setting the root responders DMX address will also change the sub devices addresses.", true)]
    public class RdmDimmerPackAdvanced : ARdmResponder
    {
        /// <summary>
        /// Shared by all instances of this class. It advances once per instance, when deviceLabel
        /// is first built.
        /// </summary>
        private static int C = 1;
        /// <summary>
        /// Base label cached on first use, so the root and all six sub devices derive their labels
        /// from the same counter value.
        /// </summary>
        private string deviceLabel = null;
        /// <summary>
        /// Default Constructor sets the manufacturer code to 0x4F43 (20291)
        /// </summary>
        public RdmDimmerPackAdvanced()
            : this(new RdmUid(20291, true))
        {
        }

        /// <summary>
        /// Construct using the given manufacturer code
        /// </summary>
        /// <param name="manufacturerCode"></param>
        public RdmDimmerPackAdvanced(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode, true))
        {
        }

        /// <summary>
        /// Construct using the given responder UID
        /// </summary>
        /// <param name="uid"></param>
        public RdmDimmerPackAdvanced(RdmUid uid)
            : base(uid)
        {
            RunSetups();
        }

        /// <summary>
        /// Builds a device info store for the root (sd null) or for one sub device. The label is
        /// built once per instance, and a sub device whose index is above 0 gets "-index" appended.
        /// Example: with C at 3 on first use, the label becomes "Advanced Dimmer Pack 3" and C
        /// becomes 4. Sub device 2 then gets "Advanced Dimmer Pack 3-2".
        /// </summary>
        private DeviceInfoStore GenerateDeviceInfoStore(IEmulatedSubDevice sd = null)
        {
            // A null argument stands for the root responder itself.
            if (sd == null) sd = this;
            // Whichever caller reaches this line first, this method or SetupSubDevices, fixes the
            // label that all later calls reuse.
            if (deviceLabel == null) deviceLabel = "Advanced Dimmer Pack " + C++;
            return new DeviceInfoStore(sd, 20, 0x501, 2, "Emulated V1", "Emulated 6 Way Dimmer Advanced", "QuataNex (Emulated)",
                sd.SubDeviceIndex > 0 ? deviceLabel + "-" + sd.SubDeviceIndex :  deviceLabel);
        }

        /// <summary>
        /// Besides the address, info and counter stores, the root also gets display settings and
        /// real-time clock stores. These two stores are not given to the sub devices.
        /// </summary>
        protected override void SetupDefaultSharedStore()
        {
            /*
             *  Set up the stores that hold all data that can be referenced by handlers
             */
            /*
             * Set up DMX address storage
             */
            SetSharedStorage(new DmxAddressStore(this, 1, 1));
            /*
             * Set up Info Store
             */
            SetSharedStorage(GenerateDeviceInfoStore(null));
            /**
             * Setup Device Counters
             */
            SetSharedStorage(new DeviceCounterStore(this, 1, 1, 1, 1));
            /*
             * Set up display settings storage (E1.33 specific)
             */
            SetSharedStorage(new DisplaySettingsStore(this));
            /*
             * Set up realtime clock store (E1.33 specific)
             */
            SetSharedStorage(new RTCStore(this));
        }

        /// <summary>
        /// Registers two handler sets. The first is for the root. The second is on SubDevices and
        /// covers address, personality, dimmer level limits, burn-in, identify and label; these sub
        /// device handlers are still constructed with the root responder.
        /// </summary>
        protected override void SetupDefaultPidHandlers()
        {
            // Matches the plain pack's list with two changes. Address setting uses
            // SetDmxAddressPushSubDevicesHandler, which the responder description ties to moving
            // the sub device addresses. Get and Set handlers for display level and real-time clock
            // are also added.
            PidHandlerStorage.AddPidHandler(
                new DeviceInfoHandler(this),
                new SupportedParametersHandler(this, 100, false),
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
                new SetIdentifyHandler(this),
                new GetDisplayLevelHandler(this),
                new SetDisplayLevelHandler(this),
                new GetRealTimeClockHandler(this),
                new SetRealTimeClockHandler(this)
                );
            /**
             * Add default sub device handlers 
             */
            SubDevices.PidHandlerStorage.AddPidHandler(
                new GetDmxAddressHandler(this),
                new SetDmxAddressHandler(this),
                new SupportedParametersHandler(this, 100, false),
                new DeviceInfoHandler(this),
                new GetIdentifyHandler(this),
                new SetIdentifyHandler(this),
                new GetDmxPersonalityHandler(this),
                new SetDmxPersonalityHandler(this),
                new GetMaximumDimmerLevelHandler(this),
                new SetMaximumDimmerLevelHandler(this),
                new GetMinimumDimmerLevelHandler(this),
                new SetMinimumDimmerLevelHandler(this),
                new GetBurnInHandler(this),
                new SetBurnInHandler(this),
                new GetDeviceLabelHandler(this),
                new SetDeviceLabelHandler(this)
                );
        }

        protected override void SetupPersonalities()
        {
            // Root personality: six intensity slots at offsets 0 to 5.
            personalityStorage.AddPersonality(
                null,
                new DmxPersonality.DmxSlot(0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(1, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(2, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(3, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(4, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(5, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY));
            // Sub device personality: a single intensity slot, so each sub device carries one
            // channel against the root's six.
            SubDevices.personalityStorage.AddPersonality(
                null,
                new DmxPersonality.DmxSlot(0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY)
                );
        }

        protected override void SetupSubDevices()
        {
            // i runs from 1 to 6, giving one sub device per circuit; no sub device is created with
            // index 0.
            for (ushort i = 1; i < 7; i++)
            {
                RdmSubDevice sd = new RdmSubDevice(this, i);
                // Because i is above 0, this sub device's label gets "-i" appended to the shared
                // base label.
                sd.SetSharedStorage(GenerateDeviceInfoStore(sd));
                // Passes i where the root passes 1, so each sub device's address store is created
                // with a different value.
                sd.SetSharedStorage(new DmxAddressStore(sd, i, 1));
                sd.SetSharedStorage(new DimmerLevelSettingsStore(sd));
                // The sub device is added only after all three of its stores are set.
                SubDevices.AddSubDevices(sd);
            }
        }
    }
}
