/*
 * Defines an emulated moving wash that the attribute lists as "OC - Moving RGB Wash" under the
 * EXPLORER licence type. Its stores, PID handlers and single six-slot personality match the RGB
 * profile's registrations. The differences are the numbers passed to DeviceInfoStore, the model
 * description and the label prefix. Construction always ends in the RdmUid constructor, which
 * calls RunSetups after the base constructor.
 */
namespace QuataNex.RdmEmulator.StandardResponders
{
    [VirtualRdmResponder("OC - Moving RGB Wash", Common.LicenceType.EXPLORER)]
    public class RdmMovingRGBWash : ARdmResponder
    {
        /// <summary>
        /// Uses the fixed manufacturer code 20291 when no UID or manufacturer code is supplied.
        /// </summary>
        public RdmMovingRGBWash() : this(new Common.Protocols.E120.RdmUid(20291, true)) { }

        public RdmMovingRGBWash(ushort manufacturerCode) : this(new Common.Protocols.E120.RdmUid(manufacturerCode, true))
        {
        }

        /// <summary>
        /// Every constructor path arrives here. RunSetups is the one call this class makes beyond
        /// the base constructor.
        /// </summary>
        public RdmMovingRGBWash(Common.Protocols.E120.RdmUid uid) : base(uid)
        {
            RunSetups();
        }

        /// <summary>
        /// This counter is shared by all RdmMovingRGBWash instances, starts at 1, and is
        /// independent of the counter in RdmMovingRGBProfile.
        /// </summary>
        static int C = 1;

        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new StorageTypes.DmxAddressStore(this));            
            // The post-increment yields "RGB Wash 1", then "RGB Wash 2" on the next run of this
            // method, and so on.
            SetSharedStorage(new StorageTypes.DeviceInfoStore(this, 146, 258, 1, softwareVersionLabel: "Emulated V1", deviceModelDescription: "Emulated RGB Moving Wash", manufacturerLabel: "QuataNex (Emulated)", deviceLabel: $"RGB Wash {C++}"));
            SetSharedStorage(new StorageTypes.DeviceCounterStore(this));
            SetSharedStorage(new StorageTypes.MovingSettingsStore(this));
            SetSharedStorage(new StorageTypes.DisplaySettingsStore(this));
        }
        protected override void SetupDefaultPidHandlers()
        {
            // All handlers receive this responder and are added together. Lamp hours and lamp
            // strikes handlers are present, while lamp state and lamp-on-mode handlers are not.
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
            // Registers a single personality with no description, made of six slots indexed 0 to 5
            // that carry no type, definition or label.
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
