/*
 * Keeps the live readings of one sensor on one device or sub-device, judged against the limits in
 * its RdmSensorDefinition. SetSensorValue is the only method that changes the present value. It
 * updates lowest and highest when those are tracked and recomputes the Normal, Warning or Critical
 * state. On a state change it sends a sensor-value response to the root device's QueueNewMessage.
 * RecordSensorValue and ClearRecords manage the stored snapshots, and the JSON attributes expose
 * state and values while hiding the device links.
 */
using Newtonsoft.Json;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using System;
using System.Linq;

namespace QuataNex.RdmEmulator.Sensors
{
	public class RdmSensorValue
	{
		[JsonProperty("state")]
		SensorState state;

		[JsonIgnore]
		public IEmulatedSubDevice Device { get; }
		public RdmSensorDefinition Definition { get; }

		[JsonIgnore]
		public bool IsSubDeviceSensor { get; }

		[JsonProperty("index", DefaultValueHandling = DefaultValueHandling.Include)]
		public int Index { get; }

		[JsonProperty("present")]
		public short PresentValue { get; private set; }
		[JsonProperty("lowest")]
		public short LowestValue { get; private set; }
		[JsonProperty("highest")]
		public short HighestValue { get; private set; }
		[JsonProperty("recorded")]
		public short RecordedValue { get; private set; }

		[JsonIgnore]
		public bool IsNormal => (PresentValue > Definition.NormalMin && PresentValue < Definition.NormalMax);
		[JsonIgnore]
		public bool IsWarning => (!IsNormal && PresentValue > Definition.Min && PresentValue < Definition.Max);
		/// <summary>
		/// With Min 0 and Max 100, a reading of exactly 0 or 100 matches none of the three checks,
		/// so SetSensorValue leaves the state as it was.
		/// </summary>
		[JsonIgnore]
		public bool IsCritical => (PresentValue < Definition.Min || PresentValue > Definition.Max);


		public RdmSensorValue(IEmulatedSubDevice device, RdmSensorDefinition definition, short? startingValue = null)
		{
			Device = device ?? throw new ArgumentNullException("Device must not be null");
			Definition = definition ?? throw new ArgumentNullException("Definition must not be null");
			// A non-zero SubDeviceIndex marks a sub-device sensor.
			IsSubDeviceSensor = (device.SubDeviceIndex != 0) ? true : false;
			Index = definition.SensorIndex;

			//set present
			if (startingValue == null)
			{
				// Without a starting value, the midpoint of the normal band is used. Widening to
				// int avoids overflow, so the default bounds give (-32768 + 32767) / 2 = 0.
				startingValue = (short)(((int)definition.NormalMin + (int)definition.NormalMax) / 2);
			}
			SetSensorValue((short)startingValue);

			//init lowest and highest
			if (Definition.RecordLowestAndHighest)
			{
				LowestValue = PresentValue;
				HighestValue = PresentValue;
			}
			else
			{
				LowestValue = 0;
				HighestValue = 0;
			}

			//init recorded (if it exists)
			if (Definition.Recordable)
			{
				RecordedValue = PresentValue;
			}
			else
			{
				RecordedValue = 0;
			}
		}

		public void SetSensorValue(short value)
		{
			//remember previous sensor state
			var previousState = state;

			//update values
			PresentValue = value;
			if (Definition.RecordLowestAndHighest)
			{
				if (value < LowestValue)
				{
					LowestValue = value;
				}
				else if (value > HighestValue)
				{
					HighestValue = value;
				}
			}

			//calculate state
			if (IsCritical)
			{
				state = SensorState.Critcal;
			}
			else if (IsNormal)
			{
				state = SensorState.Normal;
			}
			else if (IsWarning)
			{
				state = SensorState.Warning;
			}

			//set message on queued message stack
			if (previousState != state)
			{
				AddToQueuedMessageStack();
			}
		}

		public void RecordSensorValue()
		{
			if (Definition.Recordable)
			{
				RecordedValue = PresentValue;
			}
		}

		public void ClearRecords()
		{
			// Resets lowest, highest and recorded values to the present value, then re-applies it.
			if (Definition.RecordLowestAndHighest)
			{
				LowestValue = PresentValue;
				HighestValue = PresentValue;
			}
			if (Definition.Recordable)
			{
				RecordedValue = PresentValue;
			}
			// Because the value is unchanged, this queues a message only if the recomputed state
			// differs from the stored one.
			SetSensorValue(PresentValue);
		}

		void AddToQueuedMessageStack()
		{
			//create payload
			var responsePayload = new GET_RESPONSE_SENSOR_VALUE()
			{
				SensorIndex = Definition.SensorIndex,
				Present = PresentValue,
				LowestDetected = LowestValue,
				HighestDetected = HighestValue,
				Recorded = RecordedValue,
			};

			// Messages go to the root device's queue, tagged with this device's SubDeviceIndex.
			Device.RootDevice.QueueNewMessage(new Common.Protocols.E120.RdmResponseInfo(responsePayload, RDM_RESPONSE_TYPE.ACK, Device.SubDeviceIndex));
		}

		public enum SensorState
		{
			Normal = 0,
			Warning = 1,
			Critcal = 2,
		}
	}
}
