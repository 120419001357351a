/*
 * Base class for one port of an Art-Net binding: it stores the binding, the port index and the
 * universe address, and derived classes supply status, direction and data handling. Each universe
 * setter rewrites part of the address and then raises OnUniverseChanged with the old and new
 * values.
 */
using System;
using Newtonsoft.Json;
using QuataNex.Common;
using System.ComponentModel;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Common.Ticks;
using static QuataNex.LPE.Core.Protocols.ArtNet.ArtPollReply_StatusCodes;
using Constants = QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public abstract class VirtualArtNetPort : IArtNetPort, IDmxGatewayPort, IRemoteGatewayPort, ITick, IVirtualGatewayPort
	{
		/// <summary>
		/// Binding that owns this port; Implement calls back into it.
		/// </summary>
		protected VirtualArtNetBinding Binding;
		protected string portNameString;

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public bool Implemented { get; private set; } = false;

		/// <summary>
		/// Sets the flag before asking the binding to rebuild its implemented ports list, so the
		/// rebuild sees this port as implemented.
		/// </summary>
		public void Implement()
		{
			Implemented = true;
			Binding.buildImplementedPortsList();
		}

		public IUSBDMXGateway OutputDevice { get; set; }
		public int OutputDevicePort { get; set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public ushort Universe { get; protected set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		internal byte PortIndex { get; private set; } = 0;

		[Flags]
		public enum PortStatusFlags
		{
			[Description("No DMX received")]
			NoData = 0,
			[Description("Is receiving DMX")]
			HasData = 0x01,
			[Description("Is in data loss mode")]
			DataLoss = 0x10,
			[Description("Is merging using HTP")]
			MergingHTP = 0x20,
			[Description("Is merging using LTP")]
			MergingLTP = 0x40,
			[Description("Is merging using priority value")]
			ApplyingPriority = 0x80,

			[Description("Is receiving ArtDMX")]
			HasArtDMXData = 1 << 8, //0x100
			[Description("Is receiving broadcast ArtDMX data")]
			HasArtNetBroadcastData = 1 << 9, //0x200
			[Description("Is receiving unicast ArtDMX")]
			HasArtNetUnicastData = 1 << 10, // 0x400

            [Description("Is receiving sACN")]
            HasSAcnData = 1 << 12, //0x1000
            [Description("Is receiving broadcast sACN data")]
			HasSAcnBroadcastData = 1 << 13, //0x2000
            [Description("Is receiving multicast sACN data")]
            HasSAcnMulticastData = 1 << 14, //0x4000
            [Description("Is receiving unicast sACN")]
            HasSAcnUnicastData = 1 << 15, // 0x8000
        }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public abstract PortStatusFlags Status { get; }

		public event Action<ushort, ushort> OnUniverseChanged;

		protected void UniverseChanged(ushort oldUniverse, ushort newUniverse)
		{
			// Raised after every set, even when the value did not change.
			OnUniverseChanged?.Invoke(oldUniverse, newUniverse);
		}

		public byte GetUniverse()
		{
			// Low nibble only; a Universe of 0x0123 gives 0x3.
			return (byte)(Universe & 0xF);
		}

		public byte GetSubUniverse()
		{
			// Low byte, the sub-net and universe nibbles; a Universe of 0x0123 gives 0x23.
			return (byte)(Universe & 0xFF);
		}

		internal virtual void SetUpperUniverse(ushort universe)
		{
			var oldUniverse = Universe;
			// Takes only the sub-net nibble from the argument and clears the net bits; current
			// 0x0123 with argument 0x0045 gives 0x0043.
			Universe = (ushort)((universe & 0x00F0) + (Universe & 0x000F));
			UniverseChanged(oldUniverse, Universe);
		}

		public virtual void SetUniverse(byte universe)
		{
			var oldUniverse = Universe;
			// Keeps bits 4 to 14 and replaces the low nibble; current 0x0123 with argument 0x07
			// gives 0x0127.
			Universe = (ushort)((Universe & 0x7FF0) + (universe & 0x000F));
			UniverseChanged(oldUniverse, Universe);
		}

		/// <summary>
		/// The gateway interfaces see the whole Universe value and the zero-based port index.
		/// </summary>
		ushort IDmxGatewayPort.DmxUniverse => Universe;
		int IRemoteGatewayPort.PortNumber => this.PortIndex;

		public PortIndices PortIndices { get; }

		public virtual bool SupportExtendedAddressing => false;

		public abstract string StatusString { get; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public abstract bool HasData { get; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public abstract string Direction { get; }

		public abstract void IncomingArtDMX(byte[] data, IPv4Address srcAddress, IPv4Address dstAddress);
		public abstract Constants.PortTypeFlags GetPortType();
		public abstract void Tick(long tick);
		public override string ToString()
		{
			return portNameString;
		}

		/// <summary>
		/// Reads binding.Node and binding.BindIndex, so the binding and its node must be non-null.
		/// The name string is fixed here, and ToString returns it later.
		/// </summary>
		public VirtualArtNetPort(VirtualArtNetBinding binding, byte index)
		{
			Binding = binding;
			PortIndex = index;

			PortIndices = new PortIndices()
			{
				PortIndex = index,
				BindIndex = binding.BindIndex,
				NodeIndex = binding.Node.DeviceIndex,
			};

			portNameString = $"{binding.Node}. Binding: {binding.BindIndex}. Port: {PortIndex}. MAC: {binding.BindMac}";
		}
	}
}
