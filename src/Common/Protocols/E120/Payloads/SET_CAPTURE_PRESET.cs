using QuataNex.Common.Protocols.E120;
using System;
using System.Linq;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.CAPTURE_PRESET,
        Min_PDL = 2, Max_PDL = 8,
        FormalName = "SET_CAPTURE_PRESET", HelpfulName = "", Description = "", PageNumber = "98")]
    public class SET_CAPTURE_PRESET : RdmPayload
    {
        public SET_CAPTURE_PRESET(IBuffer packet) : base(packet)
        {

        }
        public SET_CAPTURE_PRESET() : base() { }

        /// <summary>
        /// Slot to Store Scene
        /// </summary>
        [RdmField("Scene", ToolTip = "")]
        public UInt16 Scene
        {
            // Big-endian scene number at bytes 0-1; a 2 byte payload carries only this field.
            get { return GetUInt16(0, true); }
            set { SetUInt16(0, value, true); }
        }

        /// <summary>
        /// The amount of time for fade up, from 0.0 to 6553.5 seconds in 0.1 s increments
        /// </summary>
        [RdmField("Up fade time (tenths of a second)", ToolTip = "")]
        public UInt16 UpFadeTime
        {
            // The three timing fields exist only in the full 8 byte form; with a 2 byte payload
            // they read as 0 and writes are dropped, so PDL must be 8 before they are set.
            get => PDL == 8 ? GetUInt16(2, true) : (ushort)0;
            set { if (PDL == 8) SetUInt16(2, value, true); }
        }

        /// <summary>
        /// The amount of time for fade down, from 0.0 to 6553.5 seconds in 0.1 s increments
        /// </summary>
        [RdmField("Down fade time (tenths of a second)", ToolTip = "")]
        public UInt16 DownFadeTime
        {
            get => PDL == 8 ? GetUInt16(4, true) : (ushort)0;
            set { if (PDL == 8) SetUInt16(4, value, true); }
        }

        /// <summary>
        /// The hold time after fade up has completed, from 0.0 to 6553.5 seconds in 0.1 s increments
        /// </summary>
        [RdmField("Wait time (tenths of a second)", ToolTip = "")]
        public UInt16 WaitTime
        {
            // Tenths of a second, so a stored 25 means 2.5 s of hold.
            get => PDL == 8 ? GetUInt16(6, true) : (ushort)0;
            set { if (PDL == 8) SetUInt16(6, value, true); }
        }
    }
}
