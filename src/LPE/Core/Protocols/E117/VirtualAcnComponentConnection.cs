using log4net;
using System;
using System.Net;
using System.Threading.Tasks;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Ethernet;

namespace QuataNex.LPE.Core.Protocols.E117
{
	/// <summary>
	/// Represents a unicast connection to a remote component
	/// </summary>
	public class VirtualAcnComponentConnection : IAcnComponentConnection
	{
		private NetworkStacks.TCP.VirtualTCPLayer TCPLayer;
		private NetworkStacks.TCP.VirtualTCPConnection TCPConnection;
		private IPEndPoint RemoteIPEndPoint;
		private ILog Log;

		public VirtualAcnComponentConnection(IPAddress ip, ushort port, NetworkStacks.TCP.VirtualTCPLayer tcpLayer, ILog log)
		{
			this.TCPLayer = tcpLayer ?? throw new ArgumentNullException("TCP Layer", "Virtual TCP Layer can not be null");
			if (ip == null) { throw new ArgumentNullException("IP", "IP Can not be null"); }
			if(port == 0) { throw new ArgumentException("Port can not be 0"); }

			this.RemoteIPEndPoint = new IPEndPoint(ip, port);
			Log = log;
			Log?.Info($"New ACN Component Connection created between {tcpLayer.NetworkStack.IPv4Address} and {RemoteIPEndPoint}");
		}

		private bool Open()
		{
			if (!TCPLayer.NetworkStack.IsConnected) { return false; }

			try
			{
				TCPConnection = TCPLayer.OpenConnection(RemoteIPEndPoint, null);
				pendingHeader = null;
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		public void Close()
		{
			connectingTask = null;
			if(TCPConnection == null) { return; }
			// CanWrite also covers CloseWait, where the broker has already closed its side; left
			// open, OpenConnection would hand that dead connection back on the next attempt.
			if (TCPConnection.CanWrite){ TCPConnection.Close(); }
		}
		
		public bool HasTcpConnection
		{
			get
			{
				return TCPConnection?.IsConnected ?? false;
			}
		}

		public bool HasNetworkConnection
		{
			get
			{
				return TCPLayer?.NetworkStack?.IsConnected == true;
			}
		}

		/// <summary>
		/// Send an ACN packet to the specified component
		/// </summary>
		/// <param name="packet"></param>
		/// <returns></returns>
		public bool SendPacket(AcnPacket packet)
		{
			try
			{
				if (TCPConnection?.CanWrite ?? false)
				{
					var bytes = AcnPacket.WritePacketToArray(packet);
					TCPConnection.Send(bytes, true);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Log?.Error("Failed to send packet", ex);
				return false;
			}
		}

		/// <summary>
		/// A header whose block has not fully arrived yet; it is kept until the rest is there.
		/// </summary>
		private byte[] pendingHeader;

		public AcnPacket ReadAcnPacket()
		{
			var headerBuffer = pendingHeader ?? new byte[16];
			if (TCPConnection != null && (pendingHeader != null || TCPConnection.Available >= 16))
			{
				if (pendingHeader == null)
				{
					TCPConnection.Read(headerBuffer, 0, 16);
					if(!AcnPacketIdentifier.IsAcnHeader(headerBuffer))
					{
						return null;
					}
				}
				var length = BitConverter.ToUInt32(headerBuffer, 12);
				length = Helper.ReverseBytes(length);
				pendingHeader = headerBuffer;
				if (TCPConnection.Available >= length)
				{
					pendingHeader = null;
					byte[] messageBuffer = new byte[16 + length];
					Buffer.BlockCopy(headerBuffer, 0, messageBuffer, 0, 16);
					TCPConnection.Read(messageBuffer, 16, (int)length);
					AcnPacket packet;
					var ebr = new Common.Protocols.EthernetBinaryReader(messageBuffer);
					try
					{
						packet = AcnPacket.ReadTcpPacket(ebr);
					}
					catch (Exception e)
					{
						Log?.Error(e.Message, e);
						packet = null;
					}
					return packet;
				}
			}
			return null;
		}
		private TaskCompletionSource<bool> connectingTask = null;

		/// <summary>
		/// Opens a TCP Connection which can be used to send data.
		/// </summary>
		/// <returns></returns>
		public bool? OpenAsync()
		{
			if (connectingTask == null)
			{ 
				//First setup the connection task and open the socket
				connectingTask = new TaskCompletionSource<bool>();
				if (!Open())
				{
					connectingTask = null;
					return false;
				}
			}
			else
			{
				//Already Connecting to check for connection completion. 
				if (TCPConnection == null	||
					TCPConnection.State == System.Net.NetworkInformation.TcpState.Closed ||
					TCPConnection.State == System.Net.NetworkInformation.TcpState.FinWait1 ||
					TCPConnection.State == System.Net.NetworkInformation.TcpState.FinWait2
				   )
				{
					connectingTask.SetException(new Exception("Failed to open a TCP connection"));
					connectingTask = null;
					return false;
				}
				//can still write
				if (TCPConnection.CanWrite)
				{
					return true;
				}
			}
			//No state change
			return null;
		}
	}
}
