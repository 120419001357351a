/*
 * Handlers for the sensor parameters: reading a sensor's definition, reading its current value,
 * clearing its stored values, and recording its present value. Sensor definitions come from the
 * sub-device's Sensors collection, while live values come from SensorValues, a dictionary keyed by
 * sensor index. The two SET handlers accept the all-devices address and the RDM_ALL_SENSORS index
 * and fan the operation out over sub-devices and sensors. Each handler reuses one response object
 * across calls and overwrites its fields before replying.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.StorageTypes;
using System;
using System.CodeDom;


namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetSensorDefinitionHandler : AHandler
    {
        private GET_RESPONSE_SENSOR_DEFINITION response = new GET_RESPONSE_SENSOR_DEFINITION();

        public GetSensorDefinitionHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.SENSOR_DEFINITION, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is GET_SENSOR_DEFINITION request)
            {
                // The definition is picked by position in Sensors, and a null entry at that index
                // is answered with DATA_OUT_OF_RANGE.
                var sensorDef = RootDevice.SubDevices[rdmPacket.SubDevice].Sensors[request.SensorIndex];
                if (sensorDef == null) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                response.SensorIndex = sensorDef.SensorIndex;
                // The enum-typed fields of the definition are cast to byte to fit the response
                // fields.
                response.Type = (byte)sensorDef.SensorType;
                response.Unit = (byte)sensorDef.Unit;
                response.Prefix = (byte)sensorDef.Prefix;
                response.RangeMinValue = sensorDef.Min;
                response.RangeMaxValue = sensorDef.Max;
                response.NormalMinValue = sensorDef.NormalMin;
                response.NormalMaxValue = sensorDef.NormalMax;
                response.SupportValueRecording = sensorDef.RecordValueSupport;
                response.Description = sensorDef.Description;

                                
                return new RdmResponseInfo(rdmPacket, response);
            }
            // Payloads of any other type return null.
            return null;
        }
    }

    class GetSensorValueHandler : AHandler
    {
        private GET_RESPONSE_SENSOR_VALUE response = new GET_RESPONSE_SENSOR_VALUE();

        public GetSensorValueHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.SENSOR_VALUE, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is GET_SENSOR_VALUE request)
            {
                // A sensor index with no entry in SensorValues is answered with DATA_OUT_OF_RANGE.
                if (RootDevice.SubDevices[rdmPacket.SubDevice].SensorValues.TryGetValue(request.SensorIndex, out RdmSensorValue sensorValue))
                {
                    // The index sent back comes from the sensor's definition rather than from the
                    // request.
                    response.SensorIndex = sensorValue.Definition.SensorIndex;
                    response.Present = sensorValue.PresentValue;
                    response.LowestDetected = sensorValue.LowestValue;
                    response.HighestDetected = sensorValue.HighestValue;
                    response.Recorded = sensorValue.RecordedValue;

                    return new RdmResponseInfo(rdmPacket, response);
                }
                else
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
            }
            return null;
        }
    }

    class SetSensorValueHandler : AHandler
    {
        private readonly SET_RESPONSE_SENSOR_VALUE response = new SET_RESPONSE_SENSOR_VALUE();

        public SetSensorValueHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.SENSOR_VALUE, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_SENSOR_VALUE request)
            {
                // all sub devices
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    // setup for response
                    response.SensorIndex= request.SensorIndex;
                    // A broadcast always answers with zeros in every value field, whatever the
                    // sensors hold.
                    response.Present = 0;
                    response.LowestDetected = 0; 
                    response.HighestDetected = 0;
                    response.Recorded = 0;

                    foreach (var subDevice in RootDevice.SubDevices)
                    {
                        // With RDM_ALL_SENSORS, every sensor value on each sub-device has its
                        // records cleared.
                        if(request.SensorIndex == RDM_ALL_SENSORS)
                        {
                            foreach (var sv in subDevice.SensorValues.Values)
                            {
                                sv.ClearRecords();
                            }
                        }
                        else
                        {
                            // For a named sensor, the first sub-device that lacks it ends the
                            // whole request with a NACK. Sub-devices visited earlier in the loop
                            // have already been cleared by then.
                            if(subDevice.SensorValues.TryGetValue(request.SensorIndex, out RdmSensorValue sensorValue))
                            {
                                sensorValue.ClearRecords();
                            }
                            else
                            {
                                // this subDevice does not have that sensor
                                // nack as per spec
                                return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                            }
                        }
                    }
                    // A reply is sent only after every sub-device has been processed without a
                    // NACK.
                    return new RdmResponseInfo(rdmPacket, response);
                }
                else
                {
                    // For a single sub-device, the requested index is echoed, including
                    // RDM_ALL_SENSORS.
                    response.SensorIndex = request.SensorIndex; 
                    var subDevice = Device.RootDevice.SubDevices[rdmPacket.SubDevice];

                    // special case of reseting all sensor values
                    if (request.SensorIndex == RDM_ALL_SENSORS)
                    {
                        // send back all zeros
                        response.Present = 0;
                        // When every sensor is reset, zeros are reported instead of any one
                        // sensor's readings.
                        response.LowestDetected = 0;
                        response.HighestDetected = 0;
                        response.Recorded = 0;
                        
                        // clear all values
                        foreach (var sensorValue in subDevice.SensorValues.Values)
                        {
                            // Every entry in this sub-device's SensorValues is cleared.
                            sensorValue.ClearRecords();
                        }
                    }
                    else
                    {
                        // sensor exists
                        if(subDevice.SensorValues.TryGetValue(request.SensorIndex, out RdmSensorValue sensorValue))
                        {
                            // clear individual sensor
                            sensorValue.ClearRecords();

                            // These values are read after ClearRecords, so the reply shows the
                            // sensor's state after clearing.
                            response.Present = sensorValue.PresentValue;
                            response.LowestDetected = sensorValue.LowestValue;
                            response.HighestDetected = sensorValue.HighestValue;
                            response.Recorded = sensorValue.RecordedValue;
                        }
                        else
                            return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                    }
                    
                    return new RdmResponseInfo(rdmPacket, response);
                }
            }
            return null;
        }
    }

    class SetRecordSensorHandler : AHandler
    {
        /// <summary>
        /// This response is sent unchanged, and no field of it is set in this handler.
        /// </summary>
        private readonly SET_RESPONSE_RECORD_SENSOR response = new SET_RESPONSE_RECORD_SENSOR();

        public SetRecordSensorHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.RECORD_SENSOR, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_RECORD_SENSOR request)
            {
                // all sub devices
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                {
                    // cycle through all subdevices as per spec
                    foreach (var subDevice in RootDevice.SubDevices)
                    {
                        // With RDM_ALL_SENSORS, RecordSensorValue is called on every sensor
                        // without checking Recordable first.
                        if(request.SensorIndex == RDM_ALL_SENSORS)
                        {
                            foreach (var sv in subDevice.SensorValues.Values)
                            {
                                // as per spec, ignore this if not suitable 
                                sv.RecordSensorValue();
                            }
                        }
                        else
                        {
                            // see if this subdevice has the sensor
                            if (subDevice.SensorValues.TryGetValue(request.SensorIndex, out RdmSensorValue sensorValue))
                            {
                                // this sensor is recordable?
                                if (sensorValue.Definition.Recordable)
                                    sensorValue.RecordSensorValue();
                                else
                                    // nack as per spec
                                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                            }
                            else
                                // this subDevice does not have that sensor
                                // nack as per spec
                                return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                        }
                    }
                    // An acknowledgement is sent only after every sub-device has been recorded
                    // without a NACK.
                    return new RdmResponseInfo(rdmPacket, response);
                }
                else
                {
                    var subDevice = Device.RootDevice.SubDevices[rdmPacket.SubDevice];

                    // special case of recording all sensors
                    if (request.SensorIndex == RDM_ALL_SENSORS)
                    {
                        // Every sensor on the addressed sub-device is asked to record, whatever
                        // its Recordable flag.
                        foreach (var sensorValue in subDevice.SensorValues.Values)
                        {
                            // ignore if not suitable as per spec
                            sensorValue.RecordSensorValue();
                        }
                    }
                    else
                    {
                        // sensor exists
                        if (subDevice.SensorValues.TryGetValue(request.SensorIndex, out RdmSensorValue sensorValue))
                        {
                            // not recordable?  nack as per spec
                            if(sensorValue.Definition.Recordable)
                            {
                                // A named sensor is recorded only if its definition allows it.
                                // Otherwise, as with a missing index, the request is refused.
                                sensorValue.RecordSensorValue();
                            }
                            else
                                return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                        }
                        else
                            return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                    }
                    return new RdmResponseInfo(rdmPacket, response);
                }
            }
            // Payloads of any other type return null.
            return null;
        }
    }
}
