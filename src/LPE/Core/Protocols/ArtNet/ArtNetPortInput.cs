/*
 * Defines Art-Net input ports that never hold data: status stays NoData, HasData is false, and
 * incoming ArtDMX and ticks are ignored. The extended variant accepts only three binding types and
 * lets the upper universe setter carry the net bits as well. Each class offers a DefaultCollection
 * that builds four ports, indices 0 to 3, on one binding.
 */
using System;
using System.Collections.Concurrent;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Ticks;
using QuataNex.Common.Protocols.E111;
using Constants = QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public class ArtNetPortInput : VirtualArtNetPort
	{
		public override PortStatusFlags Status => PortStatusFlags.NoData;

		public override string StatusString
		{
			get
			{
				// Status is fixed at NoData (zero) in this class, so this text is returned unless
				// a subclass overrides Status.
				if (Status == 0) return "No DMX Received";
				return Status.ToString();
			}
		}

		public override string Direction => "Input";

		public ArtNetPortInput(VirtualArtNetBinding binding, byte index) : base(binding, index) { }

		public override Constants.PortTypeFlags GetPortType()
		{
			// An implemented port reports the input type; a port that is not implemented reports
			// only DMX.
			if (Implemented)
				return Constants.PortTypeFlags.INPUT;
			return Constants.PortTypeFlags.DMX;
		}

		public virtual Constants.InputStatusFlags GetStatus()
		{
			var s = (Constants.InputStatusFlags)0;
			// HasData is false in this class, so the result is zero unless a subclass overrides
			// HasData.
			if (HasData) s = s | Constants.InputStatusFlags.DATA;
			return s;
		}

		public static PortCollection<ArtNetPortInput> DefaultCollection(VirtualArtNetBinding binding)
		{
			return new PortCollection<ArtNetPortInput>()
			{
				Port1 = new ArtNetPortInput(binding, 0),
				Port2 = new ArtNetPortInput(binding, 1),
				Port3 = new ArtNetPortInput(binding, 2),
				Port4 = new ArtNetPortInput(binding, 3),
			};
		}

		public override void IncomingArtDMX(byte[] data, IPv4Address srcAddress, IPv4Address dstAddress)
		{
		}

		public override void Tick(long tick)
		{
		}

		public override bool HasData => false;
	}

	public class ArtNetPortInputExtended : ArtNetPortInput
	{
		public ArtNetPortInputExtended(VirtualArtNetBinding binding, byte index) : base(binding, index)
		{
			// Compares exact runtime types, so a class derived from one of these bindings is
			// rejected too.
			if (binding.GetType() != typeof(ArtNetBinding_IV) &&
				binding.GetType() != typeof(ArtNetBinding_III) &&
                binding.GetType() != typeof(ArtNetBinding_IV_Plus)
               )
				throw new ArgumentException("Can not create an extended port for this type of binding");
		}

		internal override void SetUpperUniverse(ushort universe)
		{
			var oldUniverse = Universe;
			// Takes bits 4 to 14 (net and sub-net) from the argument and keeps the current low
			// nibble; current 0x0003 with argument 0x0125 gives 0x0123.
			Universe = (ushort)((universe & 0x7FF0) + (Universe & 0x000F));
			UniverseChanged(oldUniverse, Universe);
		}

		public override void SetUniverse(byte universe)
		{
			var oldUniverse = Universe;
			// Replaces only the low nibble, so the net and sub-net set earlier are kept.
			Universe = (ushort)((Universe & 0x7FF0) + (universe & 0x000F));
			UniverseChanged(oldUniverse, Universe);
		}

		public override bool SupportExtendedAddressing => true;

		/// <summary>
		/// Hides the base method, so which port type gets built depends on the class it is called
		/// through.
		/// </summary>
		public new static PortCollection<ArtNetPortInput> DefaultCollection(VirtualArtNetBinding binding)
		{
			return new PortCollection<ArtNetPortInput>()
			{
				Port1 = new ArtNetPortInputExtended(binding, 0),
				Port2 = new ArtNetPortInputExtended(binding, 1),
				Port3 = new ArtNetPortInputExtended(binding, 2),
				Port4 = new ArtNetPortInputExtended(binding, 3),
			};
		}
	}
}
