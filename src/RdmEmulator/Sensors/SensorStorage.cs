/*
 * Registers sensor definitions for a device by index and creates the matching live values. A root
 * store gives each new definition one RdmSensorValue on the root device. A non-root store gives
 * one to each sub-device present when AddSensor runs, so the definition is shared while readings
 * are kept per device. Lookups by index return null both for missing sensors and for the broadcast
 * index.
 */
using Newtonsoft.Json;
using static QuataNex.Common.Protocols.E120.Constants;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuataNex.RdmEmulator.Sensors
{
	public class SensorStorage
	{
		protected Dictionary<byte, RdmSensorDefinition> storage;

		protected IEmulatedRdmDevice Device { get; }
		protected bool IsRootStore { get; }

		protected object storageLock = new object();


		public SensorStorage(IEmulatedRdmDevice host, bool root = true)
		{
			IsRootStore = root;
			Device = host;

			storage = new Dictionary<byte, RdmSensorDefinition>();
		}

		/// <summary>
		/// Throws when more than 254 definitions are held, so any count returned is at most 254.
		/// </summary>
		public virtual byte Count
		{
			get
			{
				if (storage.Count > 254)
				{
					throw new Exception("Too many sensors");
				}
				return (byte)storage.Count;
			}
		}

		internal bool Contains(byte sensorIndex)
		{
			return storage.ContainsKey(sensorIndex);
		}

		public RdmSensorDefinition this[byte sensorIndex]
		{
			get
			{
				//check index isn't broadcast index
				if (sensorIndex == RDM_ALL_SENSORS)
				{
					Device.Log.Error("Can not get sensor 0xff this is reserved as a broadcast address.");
					return null;
				}

				//check dictionary has sensor
				if (storage.ContainsKey(sensorIndex))
				{
					return storage[sensorIndex];
				}
				else
				{
					return null;
				}
			}
		}

		public void AddSensor(RdmSensorDefinition definition, short? startingValue = null)
		{
			//check key doesn't already exist
			if (storage.ContainsKey(definition.SensorIndex))
			{
				Device.Log.Error("Failed to instantiate sensor " + definition.Description + " as this sensor index is already in use.");
				return;
			}

			//add to list
			storage.Add(definition.SensorIndex, definition);

			//create value instances for each sub device
			if (IsRootStore)
			{
				Device.SensorValues.Add(definition.SensorIndex, new RdmSensorValue(Device.RootDevice, definition, startingValue));
			}
			else
			{
				foreach(var subDevice in Device.SubDevices)
				{
					// Each sub-device gets its own RdmSensorValue built from the same definition
					// and starting value; sub-devices added later get none from this call.
					subDevice.SensorValues.Add(definition.SensorIndex, new RdmSensorValue(subDevice, definition, startingValue));
				}
			}
		}
	}
}
