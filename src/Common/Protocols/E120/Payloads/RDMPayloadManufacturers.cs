/*
 * Defines the E1.37-1 payload bodies for the lock state description, lock PIN, burn-in, and
 * maximum and minimum level PIDs, along with a small table of ESTA manufacturers keyed by their
 * 16-bit code. Each payload class is tied to one command class and PID by its attribute, whose
 * Min_PDL and Max_PDL give the allowed body length. Its properties read and write fixed byte
 * offsets in the shared buffer through the base accessors. The SET classes for maximum and minimum
 * level inherit from their GET_RESPONSE counterparts, so a request and a response use the same
 * field layout. The manufacturer entries sit in one static keyed collection, and callers read them
 * through a copied list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// Payload body is a one-byte lock state index followed by its description text, so the
    /// attribute's length allows a description of up to 32 characters.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.LOCK_STATE_DESCRIPTION,
        Min_PDL = 1, Max_PDL = 33,
        FormalName = "GET_RESPONSE_LOCK_STATE_DESCRIPTION",
        HelpfulName = "",
        Description = "",
        PageNumber = "11",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_LOCK_STATE_DESCRIPTION : RdmPayload
    {
        /// <summary>
        /// Passes the packet to the base payload, so the properties below work directly on that
        /// packet's bytes rather than on a separate copy held by this class.
        /// </summary>
        public GET_RESPONSE_LOCK_STATE_DESCRIPTION(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_LOCK_STATE_DESCRIPTION() { }

        /// <summary>
        /// The index takes only byte 0, so the description text always starts at offset 1.
        /// </summary>
        [RdmField("Lock State Index", ToolTip = "")]
        public byte LockStateIndex { get { return this[0]; } set { this[0] = value; } }

        /// <summary>
        /// The text length comes from the body length minus the index byte, so a PDL of 9 gives
        /// eight bytes of text. The setter passes 32 as the maximum length, which matches Max_PDL
        /// 33 less the one index byte.
        /// </summary>
        [RdmField("Run Self Test at Power on", ToolTip = "")]
        public string SelfTest { get { return GetString(1, PDL - 1); } set { SetString(1, PDL - 1, 32, value); } }        
    }

    /// <summary>
    /// The GET request has an empty body (PDL 0), so this class has no fields and only identifies
    /// the PID and command class.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.LOCK_PIN,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "GET_LOCK_PIN",
        HelpfulName = "",
        Description = "",
        PageNumber = "14",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_LOCK_PIN : RdmPayload
    {
        public GET_LOCK_PIN(IBuffer packet) : base(packet) { }

        public GET_LOCK_PIN() {}
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.LOCK_PIN,
        Min_PDL = 2, Max_PDL = 2,
        FormalName = "GET_RESPONSE_LOCK_PIN",
        HelpfulName = "",
        Description = "",
        PageNumber = "14",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_LOCK_PIN : RdmPayload
    {
        public GET_RESPONSE_LOCK_PIN(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_LOCK_PIN() { }

        /// <summary>
        /// The PIN is a single two-byte field at offset 0, which gives the fixed PDL of 2.
        /// </summary>
        [RdmField("Current PIN", ToolTip = "")]
        public UInt16 PinCode { get { return GetUInt16(0); } set { SetUInt16(0, value); } }
    }

    /// <summary>
    /// The SET body carries two 16-bit PINs, new then old, and 2 + 2 bytes gives the fixed PDL of
    /// 4.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET,
        Constants.RDM_PID.LOCK_PIN,
        Min_PDL = 4, Max_PDL = 4,
        FormalName = "SET_LOCK_PIN",
        HelpfulName = "",
        Description = "",
        PageNumber = "14",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_LOCK_PIN : RdmPayload
    {
        public SET_LOCK_PIN(IBuffer packet) : base(packet) { }

        public SET_LOCK_PIN() { }

        /// <summary>
        /// The new PIN takes bytes 0–1.
        /// </summary>
        [RdmField("New Pin Code", ToolTip = "")]
        public UInt16 NewPinCode { get { return GetUInt16(0); } set { SetUInt16(0, value); } }

        /// <summary>
        /// The old PIN takes bytes 2–3, directly after the new one.
        /// </summary>
        [RdmField("Old Pin Code", ToolTip = "")]
        public UInt16 OldPinCode { get { return GetUInt16(2); } set { SetUInt16(2, value); } }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
        Constants.RDM_PID.LOCK_PIN,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_LOCK_PIN",
        HelpfulName = "",
        Description = "",
        PageNumber = "14",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_LOCK_PIN : RdmPayload
    {
        public SET_RESPONSE_LOCK_PIN(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_LOCK_PIN() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.BURN_IN,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "GET_BURN_IN",
        HelpfulName = "",
        Description = "",
        PageNumber = "15",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_BURN_IN : RdmPayload
    {
        public GET_BURN_IN(IBuffer packet) : base(packet) { }

        public GET_BURN_IN() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.BURN_IN,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "GET_RESPONSE_BURN_IN",
        HelpfulName = "",
        Description = "",
        PageNumber = "15",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_BURN_IN : RdmPayload
    {
        public GET_RESPONSE_BURN_IN(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_BURN_IN() { }

        /// <summary>
        /// Hours is one byte, so the burn-in time it can report runs from 0 to 255.
        /// </summary>
        [RdmField("Hours", ToolTip = "")]
        public byte Hours { get{return this[0];} set{this[0] = value;} }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET,
        Constants.RDM_PID.BURN_IN,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "SET_BURN_IN",
        HelpfulName = "",
        Description = "",
        PageNumber = "16",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_BURN_IN : RdmPayload
    {
        public SET_BURN_IN(IBuffer packet) : base(packet) { }

        public SET_BURN_IN() { }

        /// <summary>
        /// The SET body has the same one-byte layout as the GET response, but it is declared
        /// separately here rather than inherited.
        /// </summary>
        [RdmField("Hours", ToolTip = "Setting a burn-in time of 0x00, shall abort any burn-in process running.")]
        public byte Hours { get { return this[0]; } set { this[0] = value; } }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
        Constants.RDM_PID.BURN_IN,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_BURN_IN",
        HelpfulName = "",
        Description = "",
        PageNumber = "16",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_BURN_IN : RdmPayload
    {
        public SET_RESPONSE_BURN_IN(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_BURN_IN() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.MAXIMUM_LEVEL,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "GET_MAXIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "20",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_MAXIMUM_LEVEL : RdmPayload
    {
        public GET_MAXIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public GET_MAXIMUM_LEVEL() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.MAXIMUM_LEVEL,
        Min_PDL = 2, Max_PDL = 2,
        FormalName = "GET_RESPONSE_MAXIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "20",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_MAXIMUM_LEVEL : RdmPayload
    {
        public GET_RESPONSE_MAXIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_MAXIMUM_LEVEL() { }

        [RdmField("Maximum Level", ToolTip = "")]
        public UInt16 MaximumLevel { get { return GetUInt16(0); } set { SetUInt16(0, value); } }
    }

    /// <summary>
    /// Inheriting from GET_RESPONSE_MAXIMUM_LEVEL reuses its two-byte MaximumLevel field at offset
    /// 0, so the SET body and the response body share one layout.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET,
        Constants.RDM_PID.MAXIMUM_LEVEL,
        Min_PDL = 2, Max_PDL = 2,
        FormalName = "SET_MAXIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "20",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_MAXIMUM_LEVEL : GET_RESPONSE_MAXIMUM_LEVEL
    {
        public SET_MAXIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public SET_MAXIMUM_LEVEL() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
        Constants.RDM_PID.MAXIMUM_LEVEL,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_MAXIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "20",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_MAXIMUM_LEVEL : RdmPayload
    {
        public SET_RESPONSE_MAXIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_MAXIMUM_LEVEL() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.MINIMUM_LEVEL,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "GET_MINIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "18",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_MINIMUM_LEVEL : RdmPayload
    {
        public GET_MINIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public GET_MINIMUM_LEVEL() { }
    }

    /// <summary>
    /// The five-byte body holds the increasing minimum at bytes 0–1, the decreasing minimum at
    /// bytes 2–3, and the on-below-minimum flag at byte 4.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.MINIMUM_LEVEL,
        Min_PDL = 5, Max_PDL = 5,
        FormalName = "GET_RESPONSE_MINIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "18",
        StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_MINIMUM_LEVEL : RdmPayload
    {
        public GET_RESPONSE_MINIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_MINIMUM_LEVEL() { }

        [RdmField("Minimum Increasing", ToolTip = "")]
        public UInt16 MinimumIncreasing { get { return GetUInt16(0); } set { SetUInt16(0, value); } }

        [RdmField("Minimum Decreasing", ToolTip = "")]
        public UInt16 MinimumDecreasing { get { return GetUInt16(2); } set { SetUInt16(2, value); } }

        /// <summary>
        /// Convert.ToBoolean treats any nonzero byte as true, so a raw value of 2 reads as true
        /// here. The setter only ever writes 1 or 0.
        /// </summary>
        [RdmField("On Below Minimum", ToolTip = "")]
        public bool OnBelowMinimum { get { return Convert.ToBoolean(this[4]); } set { this[4] = Convert.ToByte(value); } }

        /// <summary>
        /// This property shares byte 4 with OnBelowMinimum, so values other than 0 and 1 can be
        /// seen and written only through this one.
        /// </summary>
        [RdmField("On Below Minimum Raw", ToolTip = "Greater than 1 is ilegal.")]
        public byte OnBelowMinimumRaw { get { return this[4]; } set { this[4] = value; } }

    }

    /// <summary>
    /// Inherits the five-byte layout and all three fields from GET_RESPONSE_MINIMUM_LEVEL.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET,
        Constants.RDM_PID.MINIMUM_LEVEL,
        Min_PDL = 5, Max_PDL = 5,
        FormalName = "SET_MINIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "18",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_MINIMUM_LEVEL : GET_RESPONSE_MINIMUM_LEVEL
    {
        public SET_MINIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public SET_MINIMUM_LEVEL() { }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
        Constants.RDM_PID.MINIMUM_LEVEL,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_MINIMUM_LEVEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "18",
        StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_MINIMUM_LEVEL : RdmPayload
    {
        public SET_RESPONSE_MINIMUM_LEVEL(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_MINIMUM_LEVEL() { }
    }

    /// <summary>
    /// An entry of the E1.20 ANSI Manufacturer ID table.
    /// </summary>
    public struct ESTAManufacturer
    {
        /// <summary>
        /// The setter is private, so the name is fixed once the constructor has run.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// The 16-bit manufacturer code, which also serves as the lookup key in
        /// EstaManufactuersCollection.
        /// </summary>
        public UInt16 Code { get; private set; }

        public ESTAManufacturer(string name, UInt16 code)
        {
            Name = name;
            Code = code;
        }

    }

    /// <summary>
    /// KeyedCollection indexes entries by Code, so an entry can be fetched by its code. Adding a
    /// second entry with a code that is already present throws ArgumentException.
    /// </summary>
    internal class EstaManufactuersCollection : System.Collections.ObjectModel.KeyedCollection<UInt16, ESTAManufacturer>
    {
        protected override UInt16 GetKeyForItem(ESTAManufacturer item)
        {
            // The key is read from the entry itself, so every entry's Code must be unique within
            // the collection.
            return item.Code;
        }

        public List<ESTAManufacturer> GetAllManufacturers()
        {
            // ToList builds a new list, so a caller that adds to or removes from the result does
            // not change the collection.
            return Items.ToList();
        }
    }

    public static class EstaManufacturers
    {
        /// <summary>
        /// A single static instance shared by the whole process. It starts empty and holds only the
        /// entries that are passed to Add.
        /// </summary>
        private static EstaManufactuersCollection Manufactuers = new EstaManufactuersCollection();
        
        public static List<ESTAManufacturer> GetAllManufactuers()
        {
            // Returns the snapshot from the collection, so repeated calls give separate lists.
            return Manufactuers.GetAllManufacturers();
        }

        private static void RetrieveManufacturersFromStorage()
        {
            Manufactuers.Add(new ESTAManufacturer("QuataNex", Constants.QuataNexEstaCode));
        }

        public static void UpdateManufacturerList()
        {
            throw new NotImplementedException("Go to the OLA website and download a new set");
        }
    }
}
