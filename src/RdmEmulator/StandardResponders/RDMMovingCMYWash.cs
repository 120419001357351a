/*
 * Defines an emulated moving wash with cyan, magenta and yellow channels, which the attribute
 * lists as "OC - Moving CMY Wash" under the EXPLORER licence type. Every constructor funnels into
 * the one taking an RdmUid, which runs the base constructor and then RunSetups. The three
 * protected overrides build the per-instance state: shared stores for DMX address, device info,
 * counters, movement, display and lamp settings; one batch of PID handlers, each constructed with
 * this responder; and two DMX personalities. Lamp settings, lamp state and lamp-on-mode are what
 * set this class apart from the RGB moving responders.
 */
namespace QuataNex.RdmEmulator.StandardResponders
{
    [VirtualRdmResponder("OC - Moving CMY Wash", Common.LicenceType.EXPLORER)]
    public class RdmMovingCMYWash : ARdmResponder
    {
        /// <summary>
        /// With no arguments the responder uses the fixed manufacturer code 20291, then follows the
        /// same chain as the other constructors.
        /// </summary>
        public RdmMovingCMYWash() : this(new Common.Protocols.E120.RdmUid(20291, true)) { }

        /// <summary>
        /// Wraps the caller's manufacturer code in a new RdmUid with the same true flag the
        /// parameterless constructor passes, so the two constructors differ only in the code.
        /// </summary>
        public RdmMovingCMYWash(ushort manufacturerCode) : this(new Common.Protocols.E120.RdmUid(manufacturerCode, true))
        {
        }

        /// <summary>
        /// All constructors end here. RunSetups is the only step this class adds after the base
        /// constructor. None of the three overrides below is called anywhere else in this class.
        /// </summary>
        public RdmMovingCMYWash(Common.Protocols.E120.RdmUid uid) : base(uid)
        {
            RunSetups();
        }

        /// <summary>
        /// Because it is static, this one counter is shared by every RdmMovingCMYWash in the
        /// process. It starts at 1 and is separate from the counters the RGB classes declare, so a
        /// CMY wash and an RGB wash can both carry the number 1.
        /// </summary>
        static int C = 1;

        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new StorageTypes.DmxAddressStore(this));            
            // C++ puts the current value into the label and then increments it, so the first run
            // yields "CMY Wash 1" and the next "CMY Wash 2". The number advances each time this
            // method runs, regardless of the UID or manufacturer code.
            SetSharedStorage(new StorageTypes.DeviceInfoStore(this, 130, 258, 2, softwareVersionLabel: "Emulated V1", deviceModelDescription: "Emulated CMY Moving Wash", manufacturerLabel: "QuataNex (Emulated)", deviceLabel: $"CMY Wash {C++}"));
            SetSharedStorage(new StorageTypes.DeviceCounterStore(this));
            SetSharedStorage(new StorageTypes.MovingSettingsStore(this));
            SetSharedStorage(new StorageTypes.DisplaySettingsStore(this));
            // Of the three moving responders, only this one registers LampSettingsStore.
            SetSharedStorage(new StorageTypes.LampSettingsStore(this));
        }
        protected override void SetupDefaultPidHandlers()
        {
            // Every handler is added in a single AddPidHandler call and receives this responder.
            // The list ends with get/set handlers for lamp state and lamp-on-mode, which the RGB
            // responders do not add. To support another parameter on this fixture, append its
            // handler here.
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
                                            new PidHandlers.SetDisplayLevelHandler(this),
                                            new PidHandlers.GetLampStateHandler(this),
                                            new PidHandlers.SetLampStateHandler(this),
                                            new PidHandlers.GetLampOnModeHandler(this),
                                            new PidHandlers.SetLampOnModeHandler(this));
        }

        /// <summary>
        /// Calls AddPersonality twice, registering a ten-slot basic layout first and a sixteen-slot
        /// extended layout second.
        /// </summary>
        protected override void SetupPersonalities()
        {
            // Slots 0 to 9 give one channel per function, and none of them is an ST_SEC_FINE slot.
            // The numeric argument after the slot definition is 0x23 on the lamp-control slot,
            // 0xFF on zoom and 0 on every other slot.
            personalityStorage.AddPersonality("16 bit basic mode",
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)0, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_LAMP_CONTROL, 0x23, "Shutter, strobe, reset, lamp on/off"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)1, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY, 0, "Dimmer"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)2, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_CYAN, 0, "Cyan"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)3, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_MAGENTA, 0, "Magenta"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)4, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_YELLOW, 0, "Yellow"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)5, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_CORRECTION, 0, "Colour Temperature Change"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)6, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_WHEEL, 0, "Colour Wheel"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)7, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_SHUTTER_ROTATE, 0, "Beam Shaper"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)8, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_MACRO, 0, "Macros"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)9, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_ZOOM, 0xFF, "Zoom"));
            // Each ST_SEC_FINE slot names its coarse partner by index. For example, "Cyan Fine" at
            // 4 points to "Cyan" at 3, and "Colour Wheel Fine" at 12 points to 11. Six coarse/fine
            // pairs plus the lamp-control, beam shaper, macro and zoom slots make the 16 slots.
            // Inserting a slot shifts every later index, so the fine references after it must be
            // renumbered too.
            personalityStorage.AddPersonality("16 bit extended mode",
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)0, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_LAMP_CONTROL, 0x23, "Shutter, strobe, reset, lamp on/off"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)1, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY, 0, "Dimmer"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)2, Common.Protocols.E120.Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 1, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY, 0, "Dimmer Fine"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)3, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_CYAN, 0, "Cyan"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)4, Common.Protocols.E120.Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 3, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_CYAN, 0, "Cyan Fine"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)5, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_MAGENTA, 0, "Magenta"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)6, Common.Protocols.E120.Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 5, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_MAGENTA, 0, "Magenta Fine"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)7, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_YELLOW, 0, "Yellow"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)8, Common.Protocols.E120.Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 7, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_YELLOW, 0, "Yellow Fine"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)9, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_CORRECTION, 0, "Colour Temperature"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)10, Common.Protocols.E120.Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 9, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_CORRECTION, 0, "CTC Fine"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)11, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_WHEEL, 0, "Colour Wheel"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)12, Common.Protocols.E120.Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 11, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_WHEEL, 0, "Colour Wheel Fine"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)13, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_SHUTTER_ROTATE, 0, "Beam Shaper"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)14, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_MACRO, 0, "Macros"),
                                              new Common.Protocols.E120.DmxPersonality.DmxSlot((ushort)15, Common.Protocols.E120.Constants.RDM_SLOT_ID_DEFINITION.SD_ZOOM, 0xFF, "Zoom"));
        }
    }
}
