/*
 * Defines an emulated moving profile that the attribute lists as "OC - Moving RGB Profile" under
 * the EXPLORER licence type. It is built from an RdmUid through the same constructor chain as the
 * other moving responders, ending in RunSetups. Its overrides register stores for address, device
 * info, counters, movement and display, but no lamp settings store. They add a PID handler batch
 * without the lamp state and lamp-on-mode handlers, and a single six-slot personality.
 */
namespace QuataNex.RdmEmulator.StandardResponders
{
    [VirtualRdmResponder("OC - Moving RGB Profile", Common.LicenceType.EXPLORER)]
    public class RdmMovingRGBProfile : ARdmResponder
    {
        /// <summary>
        /// Falls back to the fixed manufacturer code 20291 and then chains to the manufacturer-code
        /// constructor's path.
        /// </summary>
        public RdmMovingRGBProfile() : this(new Common.Protocols.E120.RdmUid(20291, true)) { }

        public RdmMovingRGBProfile(ushort manufacturerCode) : this(new Common.Protocols.E120.RdmUid(manufacturerCode, true))
        {
        }

        /// <summary>
        /// The only step after the base constructor is RunSetups. This class never calls its three
        /// overrides itself.
        /// </summary>
        public RdmMovingRGBProfile(Common.Protocols.E120.RdmUid uid) : base(uid)
        {
            RunSetups();
        }

        /// <summary>
        /// Because it is static, this counter is shared by all RdmMovingRGBProfile instances and is
        /// separate from the counters declared by the wash classes. It starts at 1.
        /// </summary>
        static int C = 1;

        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new StorageTypes.DmxAddressStore(this));
            // The post-increment makes the first label "RGB Profile 1" and the second "RGB Profile
            // 2", advancing once per run of this method.
            SetSharedStorage(new StorageTypes.DeviceInfoStore(this, 145, 258, 1, softwareVersionLabel: "Emulated V1", deviceModelDescription: "Emulated RGB Moving Profile", manufacturerLabel: "QuataNex (Emulated)", deviceLabel: $"RGB Profile {C++}"));            
            SetSharedStorage(new StorageTypes.DeviceCounterStore(this));
            SetSharedStorage(new StorageTypes.MovingSettingsStore(this));
            SetSharedStorage(new StorageTypes.DisplaySettingsStore(this));
        }
        protected override void SetupDefaultPidHandlers()
        {
            // Each handler is constructed with this responder and registered in one batch.
            // Compared with the CMY wash, the list omits the lamp state and lamp-on-mode handlers
            // but keeps those for lamp hours and lamp strikes.
            PidHandlerStorage.AddPidHandler(new PidHandlers.DeviceInfoHandler(this),
                                            new PidHandlers.SupportedParametersHandler(this, 100),
                                            new PidHandlers.SoftwareVersionHandler(this),
                                            new PidHandlers.GetDmxAddressHandler(this),
                                            new PidHandlers.SetDmxAddressHandler(this),
                                            new PidHandlers.GetDmxPersonalityHandler(this),
                                            new PidHandlers.SetDmxPersonalityHandler(this),
                                            new PidHandlers.GetDmxPersonalityDescriptionHandler(this),
                                            new PidHandlers.GetDeviceHoursHandler(this),
                                            new PidHandlers.GetPowerCyclesHandler(this),
                                            new PidHandlers.GetDeviceLabelHandler(this),
                                            new PidHandlers.SetDeviceLabelHandler(this),
                                            new PidHandlers.GetLampHoursHandler(this),
                                            new PidHandlers.SetLampHoursHandler(this),
                                            new PidHandlers.GetLampStrikesHandler(this),
                                            new PidHandlers.SetLampStrikesHandler(this),
                                            new PidHandlers.ManufactuerLableHandler(this),
                                            new PidHandlers.DeviceModelDescriptionHandler(this),
                                            new PidHandlers.QueuedMessagesHandler(this),
                                            new PidHandlers.GetIdentifyHandler(this),
                                            new PidHandlers.SetIdentifyHandler(this),
                                            new PidHandlers.GetPanInvertHandler(this),
                                            new PidHandlers.SetPanInvertHandler(this),
                                            new PidHandlers.GetTiltInvertHandler(this),
                                            new PidHandlers.SetTiltInvertHandler(this),
                                            new PidHandlers.GetPanTiltSwapHandler(this),
                                            new PidHandlers.SetPanTiltSwapHandler(this),
                                            new PidHandlers.GetDisplayInvertHandler(this),
                                            new PidHandlers.SetDisplayInvertHandler(this),
                                            new PidHandlers.GetDisplayLevelHandler(this),
                                            new PidHandlers.SetDisplayLevelHandler(this));
        }

        protected override void SetupPersonalities()
        {
            // Registers one personality with a null description and six slots, 0 to 5. The slots
            // are given only their indices, so no slot type, definition or label is supplied here.
            personalityStorage.AddPersonality(null,
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)0),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)1),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)2),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)3),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)4),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)5));
        }
    }
}
