/*
 * Handles the "sensor" text command. It goes from an emulated RDM device by index to one of its
 * sub devices, then to a sensor by number, and optionally writes a new value to that sensor. Each
 * missing level is logged at Info and ends the command.
 */
using BizArk.ConsoleApp;
using QuataNex.Common.UI;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.Sensors;

namespace QuataNex.LPE.Core.CmdLine
{
    [StringCommand("sensor")]
    [CmdLineOptions(DefaultArgNames = new[] { "DeviceIndex", "SubDeviceIndex", "SensorIndex" })]
    public class SensorArgs : CommandLineBase
    {
        [CmdLineArg("d")]
        public int DeviceIndex { get; set; }

        [CmdLineArg("sd")]
        public ushort SubDeviceIndex { get; set; }

        [CmdLineArg("s")]
        public byte SensorIndex { get; set; }

        // Without Set, the command only checks that the device, sub device and sensor exist.
        public short? Set { get; set; }

        public override void RunCommand()
        {
            if (HasErrors) { return; }

            IEmulatedRdmDevice node = EmulatedRdmManager.GetDevice(DeviceIndex);

            if (node == null)
            {
                Log.Info($"RDM Device {DeviceIndex} could not be found.");
                return;
            }

            IEmulatedSubDevice device = node.SubDevices[SubDeviceIndex];
            if (device == null)
            {
                Log.Info($"RDM sub device {SubDeviceIndex} could not be found on {node.Label}.");
                return;
            }

            // TryGetValue keys the sensor by SensorIndex, so any sensor number not present on the
            // sub device is reported instead of written.
            if (device.SensorValues.TryGetValue(SensorIndex, out RdmSensorValue sensor))
            {
                if (Set.HasValue)
                {
                    sensor.SetSensorValue(Set.Value);
                }
            }
            else
            {
                Log.Info($"Sensor {SensorIndex} could not be found on sub device {SubDeviceIndex} in {node.Label}.");
                return;
            }
        }
    }
}
