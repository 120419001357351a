/*
 * Holds what is known about one sensor of a device: its definition, set in one call, and its
 * latest readings, set in another. IsSetup becomes true only once SetSensorDefinition has run;
 * readings can be stored before that. ToString falls back to the sensor index when there is no
 * description, and adds the present value only when it is non-zero.
 */
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    public class RdmSensorStatus
    {
        public byte SensorIndex { get; private set; }
        public byte Type { get; private set; }
        public byte Unit { get; private set; }
        public byte Prefix { get; private set; }
        public short RangeMin { get; private set; }
        public short RangeMax { get; private set; }
        public short NormalMin { get; private set; }
        public short NormalMax { get; private set; }
        public byte RecordedValueSupport { get; private set; }
        public string Description { get; private set; }

        public short PresentValue { get; private set; }
        public short LowestValue { get; private set; }
        public short HighestValue { get; private set; }
        public short RecordedValue { get; private set; }

        public bool IsSetup { get; private set; }

        public RdmSensorStatus(byte SensorIndex)
        {
            this.SensorIndex = SensorIndex;
        }

        public void SetSensorDefinition(byte Type, byte Unit, byte Prefix, short RangeMin, short RangeMax, short NormalMin, short NormalMax, byte RecordedValue, string Description)
        {
            this.Type = Type;
            this.Unit = Unit;
            this.Prefix = Prefix;
            this.RangeMin = RangeMin;
            this.RangeMax = RangeMax;
            this.NormalMin = NormalMin;
            this.NormalMax = NormalMax;
            // The byte passed as RecordedValue is the support flag, not a reading; the recorded
            // reading comes through SetSensorValue.
            this.RecordedValueSupport = RecordedValue;
            this.Description = Description;

            IsSetup = true;
        }

        public override string ToString()
        {
            if (String.IsNullOrWhiteSpace(this.Description))
            {
                return this.SensorIndex.ToString();
            }

            // A present value of exactly 0 prints the description alone, e.g. "Temp" rather than
            // "Temp: 0".
            if (PresentValue != 0)
            {
                return string.Format("{0}: {1}", Description, PresentValue);
            }

            return Description;
        }

        /// <summary>
        /// Overwrites all four readings together and leaves the definition and IsSetup unchanged.
        /// </summary>
        public void SetSensorValue(short Present, short Lowest, short Highest, short Record)
        {
            this.PresentValue = Present;
            this.LowestValue = Lowest;
            this.HighestValue = Highest;
            this.RecordedValue = Record;
        }
    }
}
