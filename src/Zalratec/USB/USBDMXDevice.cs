using QuataNex.Common.Ticks;
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.SubDevices;
using System.Collections.Concurrent;

namespace Zalratec.USB {
    /// <summary>
    /// Interface for all DMX USB dongles that use the 
    /// VirtualDMXDevices.
    /// </summary>
    public interface iUSBDMXDevice
    { 
        /// <summary>
        /// Open the device
        /// </summary>
        bool Open();

        /// <summary>
        /// Close the device
        /// </summary>
        void Close();

        /// <summary>
        /// Restart the device
        /// </summary>
        void Restart();

        /// <summary>
        /// Sends the DMX packet.
        /// </summary>
        /// <param name="DMX">The DM.</param>
        /// <param name="Port">The port.</param>
        void SendDMXPacket(byte[] DMX, int Port = 0);
        /// <summary>
        /// Overload with a start code; a call with only the data array is ambiguous with the
        /// overload above.
        /// </summary>
        void SendDMXPacket(byte[] DMX, byte StartCode = 0, int Port = 0);

        /// <summary>
        /// Number of ports on the device
        /// </summary>
        /// <value>The ports.</value>
        int CountPorts();
    }





    /// <summary>
    /// Extended inteface to support devices that
    /// are able to transmit and receive RDM as well
    /// as DMX
    /// </summary>
    public interface iUSBRDMDevice : iUSBDMXDevice
    {
        /// <summary>
        /// Supportses the RDM.
        /// </summary>
        /// <returns><c>true</c> if [supports RDM] [the specified port]; otherwise, <c>false</c>.</returns>
        bool SupportsRDM();

        /// <summary>
        /// Sends the RDM packet.
        /// </summary>
        /// <param name="RDMPayload">The RDM payload.</param>
        void SendRDMPacket(byte[] RDMPayload, int Port = 0);

        /// <summary>
        /// Discovery is per port, and results are read with CountDiscoveredUIDs and UID.
        /// </summary>
        void StartRDMDiscovery(int Port = 0);
        int CountDiscoveredUIDs(int Port = 0);
        /// <summary>
        /// UIDIndex should be below CountDiscoveredUIDs for the same port.
        /// </summary>
        byte[] UID(int UIDIndex, int Port = 0);
    }
}
