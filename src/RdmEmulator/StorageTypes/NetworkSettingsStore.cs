/*
 * Presents one network interface's settings and stages changes to them until ApplyConfiguration
 * pushes them to the INetworkConnection. Read-only values such as address, mask, MAC and DHCP
 * status come straight from the connection. DHCP and zero-configuration switches are held as
 * nullable pending flags, and the static IP and mask as pending values. InterfaceLabel is a stored
 * member whose callback queues an interface-label response through QueueMessage.
 */
using QuataNex.Common.Ethernet;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.LPE.Core;
using System.Net.NetworkInformation;

namespace QuataNex.RdmEmulator.StorageTypes
{
	public class NetworkSettingsStore : ASharedStore
	{
		protected INetworkConnection Nic;

		#region "ApplyConfiguration vars"
		/// <summary>
		/// Null means no change is pending; a true or false value is applied by ApplyConfiguration
		/// and then reset to null.
		/// </summary>
		protected bool? DHCPEnableToBeApplied = null;
		protected bool? ZeroConfEnableToBeApplied = null;
		#endregion


		public StorageMember<string> InterfaceLabel { get; }

		public NetworkSettingsStore(IEmulatedRdmDevice host, INetworkConnection networkInterface) : base(host)
		{
			// The callback queues an interface-label response built from 1 and the current label,
			// and does nothing when the label is null.
			InterfaceLabel = new StorageMember<string>("Primary Network Card", () => {
				if (InterfaceLabel.Get() != null)
				{
					QueueMessage(new GET_RESPONSE_INTERFACE_LABEL(1, InterfaceLabel.Get()), RDM_RESPONSE_TYPE.ACK);
				}
			});

			Nic = networkInterface;
		}

		public PhysicalAddress HardwareAddress => Nic.MAC;
		/// <summary>
		/// Any DHCP mode other than STATUS_ACTIVE counts as statically addressed.
		/// </summary>
		public bool IsStaticallyAddressed => Nic.DHCPMode != DHCPMode.STATUS_ACTIVE;

		public void ReleaseDHCP()
		{
			Nic.ReleaseDHCP();
		}

		public void RenewDHCP()
		{
			Nic.RenewDHCP();
		}

		public byte NetMask => Nic.IPv4SubnetMask.CIDRNotation();
		public uint IpAddress => Nic.IPv4Address.Address;

		public bool SupportsDHCP => Nic.SupportsDHCP;
		public bool IsDHCPEnabled => (Nic.DHCPMode == DHCPMode.STATUS_ACTIVE);

		/// <summary>
		/// Only stages the request, and only when the interface supports DHCP; nothing changes on
		/// the interface until ApplyConfiguration runs.
		/// </summary>
		public void EnableDHCP()
		{
			if (SupportsDHCP)
			{
				DHCPEnableToBeApplied = true;
			}
		}

		public void DisableDHCP()
		{
			if (SupportsDHCP)
			{
				DHCPEnableToBeApplied = false;
			}
		}
		public byte DHCPStatus => (byte)Nic.DHCPMode;

		public override void ResetToFactoryDefaults()
		{
			//no factory defaults
		}

		/// <summary>
		/// Always true, matching the empty reset above.
		/// </summary>
		public override bool IsUsingFactoryDefaults()
		{
			return true;
		}

		/// <summary>
		/// Static addressing is handled first, then DHCP, then zero-configuration; each DHCP or
		/// zero-configuration request is applied once and then cleared. Example: a pending IP and
		/// mask with DHCPEnableToBeApplied false sets the static address and then disables DHCP.
		/// </summary>
		public void ApplyConfiguration()
		{
			// A static address is applied only when a mask is also pending and DHCP is neither
			// active nor being enabled; these two values are not cleared afterwards.
			if (StaticIPToBeApplied != null && (DHCPEnableToBeApplied == false || (DHCPEnableToBeApplied == null && !IsDHCPEnabled)))
			{
				if(NetMaskToBeApplied != null)
				{
					var subnet = StaticIPToBeApplied.SubNetAddressFromCIDR((byte)NetMaskToBeApplied);
					Nic.SetStaticIPAddress(StaticIPToBeApplied, subnet, null);
				}
			}

			if(DHCPEnableToBeApplied != null)
			{
				if((bool)DHCPEnableToBeApplied)
				{
					Nic.EnableDHCP();
				}
				else
				{
					Nic.DisableDHCP();
				}
				DHCPEnableToBeApplied = null;
			}

			if(ZeroConfEnableToBeApplied != null)
			{
				if ((bool)ZeroConfEnableToBeApplied)
				{
					Nic.EnableZeroConf();
				}
				else
				{
					Nic.DisableZeroConf();
				}
				ZeroConfEnableToBeApplied = null;
			}
		}

		/// <summary>
		/// Defaults to false, so EnableZeroConf and DisableZeroConf stage nothing until internal
		/// code sets it.
		/// </summary>
		public bool SupportsZeroConf { get; internal set; }
		public void EnableZeroConf()
		{
			if (SupportsZeroConf)
			{
				ZeroConfEnableToBeApplied = true;
			}
		}

		public void DisableZeroConf()
		{
			if (SupportsZeroConf)
			{
				ZeroConfEnableToBeApplied = false;
			}
		}

		public bool IsZeroConfEnabled => Nic.IsZeroConfEnabled;

		/// <summary>
		/// The prefix length used with StaticIPToBeApplied in ApplyConfiguration; while it is null,
		/// a pending static address is not applied.
		/// </summary>
		public byte? NetMaskToBeApplied { get; internal set; }
		public IPv4Address StaticIPToBeApplied { get; internal set; }
	}
}
