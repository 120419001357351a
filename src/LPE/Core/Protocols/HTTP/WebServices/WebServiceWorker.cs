/*
 * Accepts TCP connections on one port of a VirtualTCPLayer and keeps up to MaxThreads of them in
 * fixed slots. Each batch of bytes a client sends becomes a DataReceivedEvent carrying the text
 * and the slot index. All work happens inside Tick, with no thread of its own: each call polls for
 * a finished accept, lets every occupied slot read what has arrived, then frees slots whose
 * connections have gone. The slot index is the connection id that Send, SendLine, Disconnect and
 * getEndPoint take; it holds until Disconnect nulls the slot, after which a later client may reuse
 * it.
 */
using System;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using QuataNex.Common.Ticks;
using log4net;
using System.Threading.Tasks;

namespace QuataNex.LPE.Core.Protocols.HTTP.WebServices
{
	public class WebServiceWorker : ITick
	{
		/// <summary>
		/// Number of slots in mSocketWrapper; a client accepted while every slot is taken is closed
		/// at once.
		/// </summary>
		public const int MaxThreads = 50;

		readonly QuataNex.LPE.Core.NetworkStacks.TCP.VirtualTCPLayer TcpLayer;

		private VirtualTCPListener listenerSocket;
		private int httpPort;
		/// <summary>
		/// Slot table indexed by connection id; null marks a free slot.
		/// </summary>
		ThreadStartDelegateWrapper[] mSocketWrapper = new ThreadStartDelegateWrapper[MaxThreads];
		private bool mListen;
		private ILog log;
		/// <summary>
		/// The single outstanding accept, kept across ticks so Tick never waits on it.
		/// </summary>
		private Task<VirtualTCPConnection> pendingConnection;
		/// <summary>
		/// The slot ConID must be occupied, otherwise the access throws NullReferenceException.
		/// </summary>
		public System.Net.EndPoint getEndPoint(int ConID)
		{
			return mSocketWrapper[ConID].mClient.RemoteIPEndpoint;
		}

		/// <summary>
		/// When opening or starting the listener fails, the error is logged and mListen stays
		/// false, so Tick still runs but accepts nothing.
		/// </summary>
		public WebServiceWorker(int thisPort, VirtualTCPLayer tcpLayer, ILog log)
		{
			TcpLayer = tcpLayer;
			this.log = log;
			try
			{
				httpPort = thisPort;
				listenerSocket = TcpLayer.OpenListening(httpPort);
				listenerSocket.Start();
				mSocketWrapper = new ThreadStartDelegateWrapper[MaxThreads];
				mListen = true;
			}
			catch (Exception ex)
			{
				log?.Error("Failed to open HTTP listener on port " + thisPort + ". " + ex.Message);
			}

		}

		/// <summary>
		/// Stops accepting and drops all event subscribers so no request is raised during teardown,
		/// then closes every slot; each stage swallows its own errors, so the second stage runs
		/// even if the first throws.
		/// </summary>
		public void ShutDown()
		{
			try
			{
				mListen = false;
				if (listenerSocket != null)
					listenerSocket.Stop();
			}
			catch { }
			try
			{
				DataReceivedEvent = null;
				for (int i = 0; i < MaxThreads; i++)
					Disconnect(i);
			}
			catch { }
		}

		public int ThreadsActive
		{
			get
			{
				int count = 0;
				for (int i = 0; i < MaxThreads; i++)
				{
					if (mSocketWrapper[i] != null)
						++count;
				}
				return count;
			}
		}

		/// <summary>
		/// Returns the lowest free slot index, or -1 when all MaxThreads are taken.
		/// </summary>
		private int GetFreeThread()
		{
			int iThread = -1;
			for (int i = 0; i < MaxThreads; i++)
			{
				if (mSocketWrapper[i] == null)
					return i;
			}
			return iThread;
		}

		/// <summary>
		/// Returns false for an out-of-range id or an empty slot, so a second call on the same id
		/// returns false without acting.
		/// </summary>
		public bool Disconnect(int conId)
		{
			if (conId < 0 || conId >= MaxThreads)
				return false;
			if (mSocketWrapper[conId] == null)
				return false;

			mSocketWrapper[conId].Disconnect();
			mSocketWrapper[conId] = null;
			return true;
		}

		/// <summary>
		/// conId must name an occupied slot; the wrapper throws InvalidOperationException when the
		/// connection cannot write, and the WebServices callers catch it.
		/// </summary>
		public void Send(int conId, byte[] data, int len)
		{
			mSocketWrapper[conId].Send(data, len);
		}

		public void SendLine(int conId, string data)
		{
			mSocketWrapper[conId].SendLine(data);
		}

		/// <summary>
		/// AcceptAsync is started once and then polled with IsCompleted on each tick, and Result is
		/// read only after completion, so it never blocks. A faulted accept makes Result throw, and
		/// the catch clears the task so the next tick starts a fresh accept.
		/// </summary>
		private void ListenForClients()
		{
			if (!mListen)
				return;

			try
			{
				if(pendingConnection == null)
				{
					pendingConnection = listenerSocket.AcceptAsync();
				}


				if (pendingConnection.IsCompleted)
				{
					VirtualTCPConnection client = pendingConnection.Result;
					log?.Debug("HTTP Client accepted");

					int free = GetFreeThread();
					if (free > -1)
					{
						mSocketWrapper[free] = new ThreadStartDelegateWrapper(client, DataReceived, free, log);
					}
					else
					{
						log?.Warn("Connection exhausted on HTTP Server.");
						pendingConnection.Result.Close();
                    }

					pendingConnection = null;
				}
				
			}
			catch
			{
				pendingConnection = null;
			}
		}


		public event DataReceivedEventHandler DataReceivedEvent;

		public void DataReceived(string rxData, int conId)
		{
			DataReceivedEvent?.Invoke(this, new HTTPDataReceivedEventArgs(rxData, conId));
		}

		/// <summary>
		/// ListenForClients runs before the slot loop, so a client accepted on this tick is read on
		/// the same tick.
		/// </summary>
		public void Tick(long tick)
		{
			ListenForClients();
			foreach (ThreadStartDelegateWrapper thread in mSocketWrapper)
			{
				thread?.Tick(tick);
			}
			// A client that closed or reset its side, or that TCP dropped after its idle timeout,
			// frees its slot; a request still unread in CloseWait is passed on by the next tick first.
			for (int i = 0; i < MaxThreads; i++)
			{
				var client = mSocketWrapper[i]?.mClient;
				if (client != null && !client.IsConnected && (!client.CanWrite || client.Available == 0))
					Disconnect(i);
			}
		}


		class ThreadStartDelegateWrapper : ITick
		{
			public bool Active;
			public VirtualTCPConnection mClient;
			WebServiceWorker mWorker;
			int mConId;
			VirtualTCPConnection tcpClient;
			Action<string, int> receiveCallback;
			ILog log;

			public ThreadStartDelegateWrapper(VirtualTCPConnection client, Action<string, int> receiveCallback, int conId, ILog log)
			{
				this.log = log;
				Active = true;
				mClient = client;
				this.receiveCallback = receiveCallback;
				mConId = conId;
			}

			/// <summary>
			/// Closes the connection only through tcpClient, which the first Worker call sets;
			/// clearing Active makes any later Worker call return at once.
			/// </summary>
			public bool Disconnect()
			{
				Active = false;
				
				
				log?.Info("Closing HTTP connection");
				try
				{
					if(tcpClient != null)
					{
						tcpClient.Close();
					}
				}
				catch (Exception ex)
				{
					log?.Error("Failed to graciously close a virtual TCP connection for a web service worker. " + ex.Message);
				}
				return true;
			}

			/// <summary>
			/// When sendLen is shorter than the array, only the first sendLen bytes are copied and
			/// sent: a 10240-byte buffer with count 300 sends 300 bytes.
			/// </summary>
			public void Send(byte[] data,int sendLen)
			{
				if(tcpClient!=null && tcpClient.CanWrite)
				{
					if (data.Length != sendLen)
					{
						byte[] copyData = new byte[sendLen];
						Buffer.BlockCopy(data, 0, copyData, 0, sendLen);
						data = copyData;
					}
					tcpClient.Send(data, false);
				}
				else
				{
					throw new InvalidOperationException("TCP Client is not ready to send or has closed");
				}
			}

			public void SendLine(string data)
			{	//Convert the string to a byte array for sending.
				byte[] bData = StringToBinary(data);
				Send(bData,bData.Length);
			}

			/// <summary>
			/// Keeps only the low 8 bits of each char, one byte per char: 'A' (0x41) gives 0x41,
			/// and a char of 0x20AC gives 0xAC.
			/// </summary>
			public byte[] StringToBinary(string sData)
			{
				byte[] bData = new byte[sData.Length];
				for (int i = 0; i < sData.Length; i++)
				{
					bData[i] = (byte)((sData[i] & 0xFF) % 256);
				}
				return bData;
			}


			/// <summary>
			/// Returns without raising anything when no bytes are waiting or the read throws. Each
			/// callback carries whatever ReadAllAvailable returned on this tick.
			/// </summary>
			public void Worker()
			{
				if (!Active)
					return;

				tcpClient = mClient;
				
				byte[] bytToReceive;
				int iBytesRec;
				try
				{
					if (tcpClient.Available == 0)
						return;

					bytToReceive = tcpClient.ReadAllAvailable();
					iBytesRec = bytToReceive.Length;
				}
				catch
				{
					return;
				}


				// A request sent before the client's FIN is still passed on, as CloseWait can still write.
				if(!tcpClient.CanWrite)
				{
					return;
				}

				// ASCII decoding turns each byte above 0x7F into '?'.
				var temp = new System.Text.ASCIIEncoding();
				receiveCallback?.Invoke(temp.GetString(bytToReceive, 0, iBytesRec), mConId);
			}

			public void Tick(long tick)
			{
				this.Worker();
			}
		}
	}

	//
	//  HTTPDataReceivedEventArgs
	//
	public class HTTPDataReceivedEventArgs : EventArgs
	{
		public string RxString;
		/// <summary>
		/// Slot index in WebServiceWorker, used as the id for Send, SendLine and Disconnect.
		/// </summary>
		public int ConnectionId;

		public HTTPDataReceivedEventArgs(string str, int conId)
		{
			RxString = str;
			ConnectionId = conId;
		}
	}
}
