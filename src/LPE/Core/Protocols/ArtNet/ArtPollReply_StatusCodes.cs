/*
 * Holds the three status bytes of an ArtPollReply as separate properties. Each StatusNFlags getter
 * packs those properties into a byte, and its private setter unpacks a byte back into them. The
 * two-byte constructor fills status 1 and 2 this way. The setters for programming source,
 * indicators, DHCP use, squawking and data loss mode ask the owning node to send an ArtPollReply
 * at once, so unpacking a byte also triggers those requests.
 */
using QuataNex.Common.Protocols.ArtNet;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public class ArtPollReply_StatusCodes
	{
		/// <summary>
		/// Node notified by the reporting setters; it must be assigned before any of those setters
		/// runs.
		/// </summary>
		VirtualArtNetNode node;

		public enum NodePortsProgrammedBy : byte
		{
			Unknown,
			LocalControls,
			Network,
		}

		NodePortsProgrammedBy _NodeProgrammingSource;
		/// <summary>
		/// Setting this, even to the same value, asks the node to send an ArtPollReply now.
		/// </summary>
		public NodePortsProgrammedBy NodeProgrammingSource
		{
			get
			{
				return _NodeProgrammingSource;
			}
			set
			{
				_NodeProgrammingSource = value;
				node.RequestSendArtPollReplyNow();
			}
		}

		public enum NodeIndicators : byte
		{
			Normal,
			Locate,
			Mute,
		}

		/// <summary>
		/// Starts at Normal, which packs as bits 6 and 7 both set.
		/// </summary>
		NodeIndicators _Indicators = NodeIndicators.Normal;
		public NodeIndicators Indicators
		{
			get
			{
				return _Indicators;
			}
			set
			{
				_Indicators = value;
				node.RequestSendArtPollReplyNow();
			}
		}

		public bool UbeaPresent { get; set; }
		public bool RDMCapable { get; set; }
		public bool BootedFromFlash { get; set; }
		public bool S1B3 { get; private set; } //Not part of published specification

		/// <summary>
		/// Example: UBEA and RDM present, booted from flash, programmed by network and normal
		/// indicators give 0x01 | 0x02 | 0x20 | 0xC0 = 0xE3.
		/// </summary>
		public byte Status1Flags
		{
			get
			{
				byte f = 0;

				if (UbeaPresent)
					f = (byte)(f | 0x01); //Assert Bit 0

				if (RDMCapable)
					f = (byte)(f | 0x02); //Assert Bit 1

				// Bit 2 set means booted from ROM, clear means a normal boot from flash.
				if (!BootedFromFlash)
					f = (byte)(f | 0x04); //Assert Bit 2

				if (S1B3)
					f = (byte)(f | 0x08); //Assert Bit 3

				switch (NodeProgrammingSource)
				{
					case NodePortsProgrammedBy.LocalControls:
						f = (byte)(f | 1 << 4); //Assert Bit 4
						break;
					case NodePortsProgrammedBy.Network:
						f = (byte)(f | 1 << 5); //Assert Bit 5
						break;
				}

				// Bits 6 and 7: 01 locate, 10 mute, 11 normal (00 is unknown).
				switch (Indicators)
				{
					case NodeIndicators.Locate:
						f = (byte)(f | 1 << 6); //Assert Bit 6
						break;
					case NodeIndicators.Mute:
						f = (byte)(f | 1 << 7); //Assert Bit 7
						break;
					case NodeIndicators.Normal:
						f = (byte)(f | 3 << 6); //Assert Bits 6,7
						break;
				}
				return f;
			}
			// Unpacks the byte into the properties, with bit 2 inverted into BootedFromFlash; the
			// source and indicator setters each request an ArtPollReply.
			private set
			{
				UbeaPresent = (value & 1) == 1;
				RDMCapable = ((value >> 1) & 1) == 1;
				BootedFromFlash = ((value >> 2) & 1) == 0;
				S1B3 = ((value >> 3) & 1) == 1;

				if (((value >> 4) & 1) == 1)
				{
					NodeProgrammingSource = NodePortsProgrammedBy.LocalControls;
				}
				else if (((value >> 5) & 1) == 1)
				{
					NodeProgrammingSource = NodePortsProgrammedBy.Network;
				}
				else if (((value >> 4) & 3) == 3)
				{
					node.Log.Warn("Illegal status fields received relating to port assignment source.");
				}
				else
				{
					NodeProgrammingSource = NodePortsProgrammedBy.Unknown;
				}

				// Both bits set is the normal state, so it is tested before the single bits.
				if (((value >> 6) & 3) == 3)
				{
					Indicators = NodeIndicators.Normal;
				}
				else if (((value >> 6) & 1) == 1)
				{
					Indicators = NodeIndicators.Locate;
				}
				else if (((value >> 7) & 1) == 1)
				{
					Indicators = NodeIndicators.Mute;
				}
				else
				{
					Indicators = NodeIndicators.Normal;
				}
					

			}
		}

		public bool WebBrowserSupported { get; set; }
		bool _IpAddressFromDhcp = false;
		public bool IpAddressFromDhcp
		{
			get
			{
				return _IpAddressFromDhcp;
			}
			set
			{
				_IpAddressFromDhcp = value;
				node.RequestSendArtPollReplyNow();
			}
		}
		public bool DhcpCapable { get; set; }
		public bool ExtendedAddressablePorts { get; set; }
		public bool CanSwitchToSAcn { get; set; }
		bool _IsSquaking;
		public bool IsSquaking
		{
			get
			{
				return _IsSquaking;
			}
			set
			{
				_IsSquaking = value;
				node.RequestSendArtPollReplyNow();
			}
		}
		public bool CanSwitchOutputStyle { get; set; }
		public bool CanSwitchRDMFunctionality { get; set; }

		/// <summary>
		/// Each flag maps to one bit, bit 0 to bit 7 in declaration order; for example, web browser
		/// support plus DHCP capable gives 0x05.
		/// </summary>
		public byte Status2Flags
		{
			get
			{
				byte f = 0;

				if (WebBrowserSupported)
					f = (byte)(f | 0x01); //Assert Bit 0

				if (IpAddressFromDhcp)
					f = (byte)(f | 0x02); //Assert Bit 1

				if (DhcpCapable)
					f = (byte)(f | 0x04); //Assert Bit 2

				if (ExtendedAddressablePorts)
					f = (byte)(f | 0x08); //Assert Bit 3

				if (CanSwitchToSAcn)
					f = (byte)(f | 0x10); //Assert Bit 4

				if (IsSquaking)
					f = (byte)(f | 0x20); //Assert Bit 5

				if (CanSwitchOutputStyle)
					f = (byte)(f | 0x40); //Assert Bit 6

				if (CanSwitchRDMFunctionality)
					f = (byte)(f | 0x80); //Assert Bit 7
				return f;
			}
			private set
			{
				WebBrowserSupported = (value & 1) == 1;
				IpAddressFromDhcp = ((value >> 1) & 1) == 1;
				DhcpCapable = ((value >> 2) & 1) == 1;
				ExtendedAddressablePorts = ((value >> 3) & 1) == 1;
				CanSwitchToSAcn = ((value >> 4) & 1) == 1;
				IsSquaking = ((value >> 5) & 1) == 1;
				CanSwitchOutputStyle = ((value >> 6) & 1) == 1;
				CanSwitchRDMFunctionality = ((value >> 7) & 1) == 1;
			}
		}

		/// <summary>
		/// Encoded in bits 6 and 7 of status 3: hold last state sets neither bit, off gives 0x40,
		/// full gives 0x80 and fail-safe scene gives 0xC0.
		/// </summary>
		public enum DataLossMode : byte
		{
			HoldLastState,
			AllOutputsToOff,
			AllOutputsToFull,
			PlaybackFailSafeScene,
		}

		DataLossMode _DataLossModeSetting = DataLossMode.HoldLastState;
		public DataLossMode DataLossModeSetting
		{
			get
			{
				return _DataLossModeSetting;
			}
			set
			{
				_DataLossModeSetting = value;
				node.RequestSendArtPollReplyNow();
			}
		}
		public bool CanSetFailsafe { get; set; }
		public bool SupportsLLRP { get; set; }

		/// <summary>
		/// Bits 0 to 3 of status 3; they can be set only by unpacking Status3Flags and are packed
		/// back unchanged.
		/// </summary>
		public bool S3B0 { get; private set; }
		public bool S3B1 { get; private set; }
		public bool S3B2 { get; private set; }
		public bool S3B3 { get; private set; }

		public byte Status3Flags
		{
			get
			{
				byte f = 0;

				if (S3B0)
					f = (byte)(f | 0x01); //Assert Bit 0

				if (S3B1)
					f = (byte)(f | 0x02); //Assert Bit 1

				if (S3B2)
					f = (byte)(f | 0x04); //Assert Bit 2

				if (S3B3)
					f = (byte)(f | 0x08); //Assert Bit 3

				if (SupportsLLRP)
					f = (byte)(f | 0x10); //Assert Bit 4

				if (CanSetFailsafe)
					f = (byte)(f | 0x20); //Assert Bit 5

				switch (DataLossModeSetting)
				{
					case DataLossMode.AllOutputsToOff:
						f = (byte)(f | 0x40); //Assert Bit 6
						break;
					case DataLossMode.AllOutputsToFull:
						f = (byte)(f | 0x80); //Assert Bit 7
						break;
					case DataLossMode.PlaybackFailSafeScene:
						f |= 0xC0; //Assert Bit 6,7
						break;
				}

				return f;
			}
			// Unpacks bits 0 to 5 one flag each, then maps bits 6 and 7 to the data loss mode,
			// whose setter requests an ArtPollReply.
			private set
			{
				S3B0 = (value & 1) == 1;
				S3B1 = ((value >> 1) & 1) == 1;
				S3B2 = ((value >> 2) & 1) == 1;
				S3B3 = ((value >> 3) & 1) == 1;
				SupportsLLRP = ((value >> 4) & 1) == 1;
				CanSetFailsafe = ((value >> 5) & 1) == 1;

				if (((value >> 6) & 1) == 1)
				{
					DataLossModeSetting = DataLossMode.AllOutputsToOff;
				}
				else if (((value >> 7) & 1) == 1)
				{
					DataLossModeSetting = DataLossMode.AllOutputsToFull;
				}
				else if (((value >> 6) & 3) == 3)
				{
					DataLossModeSetting = DataLossMode.PlaybackFailSafeScene;
				}
				else
				{
					DataLossModeSetting = DataLossMode.HoldLastState;
				}
			}
		}



		public ArtPollReply_StatusCodes(VirtualArtNetNode node)
		{
			this.node = node;
		}

		/// <summary>
		/// Chains to the node constructor first so node is set before the unpacking setters use it;
		/// status 3 keeps its defaults, hold last state with all flags clear.
		/// </summary>
		public ArtPollReply_StatusCodes(
			VirtualArtNetNode node,
			byte code1,
			byte code2
		) : this(node)
		{
			Status1Flags = code1;
			Status2Flags = code2;
		}
	}

		
}
