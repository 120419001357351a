/*
 * Describes one sensor's fixed properties: its type, unit, prefix and text, and the ranges against
 * which readings are judged. The constructor checks the device and the index, fills any unset
 * bound with the full short range, and packs the two recording options into RecordValueSupport.
 * SensorStorage keys definitions by SensorIndex, and RdmSensorValue reads the bounds to classify
 * readings.
 */
using Newtonsoft.Json;
using static QuataNex.Common.Protocols.E120.Constants;
using System;

namespace QuataNex.RdmEmulator.Sensors
{
	public class RdmSensorDefinition
	{
		IEmulatedRdmDevice Device { get; }

		[JsonProperty("index", DefaultValueHandling = DefaultValueHandling.Include)]
		public byte SensorIndex { get; }
		public RDM_SENSOR_TYPES SensorType { get; }
		public RDM_SENSOR_UNITS Unit { get; }
		public RDM_SENSOR_PREFIX Prefix { get; }
		public string Description { get; }

		[JsonIgnore]
		public bool Recordable { get; }
		[JsonIgnore]
		public bool RecordLowestAndHighest { get; }
		[JsonIgnore]
		public byte RecordValueSupport { get; }
		[JsonIgnore]
		public bool IsSubDeviceSensor { get; }

		public short Min { get; }
		public short Max { get; }
		public short NormalMin { get; }
		public short NormalMax { get; }


		public RdmSensorDefinition(IEmulatedRdmDevice device, byte sensorIndex, RDM_SENSOR_TYPES type, RDM_SENSOR_UNITS unit,
			RDM_SENSOR_PREFIX prefix, string description="", bool subDeviceSensor=false,
			short? min=null, short? max=null, short? normalMin=null, short? normalMax=null,
			bool recordLowestAndHighest = false, bool recordable = false)
		{
			// A null device throws here, before the index is checked.
			Device = device ?? throw new ArgumentNullException();
			IsSubDeviceSensor = subDeviceSensor;
			// Index 0xFF (RDM_ALL_SENSORS) addresses all sensors at once, so it can not name a
			// single one; every other byte is accepted.
			if (sensorIndex == RDM_ALL_SENSORS) throw new ArgumentException("Sensor Index can not be the broadcast sensor address (0xFF).");
			if (description == null) description = "";

			//set values
			SensorIndex = sensorIndex;
			SensorType = type;
			Unit = unit;
			Prefix = prefix;
			Description = description;
			// A null bound means unbounded; for example, no min gives short.MinValue (-32768) and
			// no max gives short.MaxValue (32767).
			Min = (min != null) ? (short)min : short.MinValue;
			Max = (max != null) ? (short)max : short.MaxValue;
			NormalMin = (normalMin != null) ? (short)normalMin : short.MinValue;
			NormalMax = (normalMax != null) ? (short)normalMax : short.MaxValue;
			RecordLowestAndHighest = recordLowestAndHighest;
			Recordable = recordable;

			//build record value support
			RecordValueSupport = 0;
			if (Recordable)
			{
				RecordValueSupport |= 1;
			}
			if (RecordLowestAndHighest)
			{
				RecordValueSupport |= 2;
			}
		}
	}
}
