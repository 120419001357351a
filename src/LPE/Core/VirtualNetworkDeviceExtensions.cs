/*
 * Answers MAC and IPv4 lookups across a device's network stacks, skipping every stack whose
 * StackMode is Offline. HasMAC and HasIPAddress build the full array and then test membership with
 * Contains.
 */
using QuataNex.Common.Ethernet;
using PacketDotNet;
using System.Linq;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core
{
	public static class VirtualNetworkDeviceExtensions
	{
		public static PhysicalAddress[] GetAllMACs(this IVirtualNetworkDevice device)
		{
			return
				device.NetworkStacks
				.Where(ns => ns.StackMode != DualStackMode.Offline)
				.Select(ns => ns.MAC)
				.ToArray();
		}

		/// <summary>
		/// Returns the first matching stack's MAC, or null when none matches.
		/// </summary>
		public static PhysicalAddress GetMAC(this IVirtualNetworkDevice device, IPv4Address targetIP)
		{
			return
				device.NetworkStacks
				.Where(ns => ns.StackMode != DualStackMode.Offline && ns.IPv4Address.Equals(targetIP))
				.Select(ns => ns.MAC)
				.FirstOrDefault();
		}

		public static IPv4Address[] GetAllIPv4Addresses(this IVirtualNetworkDevice device)
		{
			return
				device.NetworkStacks
				.Where(ns => ns.StackMode != DualStackMode.Offline)
				.Select(ns => ns.IPv4Address)
				.ToArray();
		}

		public static bool HasMAC(this IVirtualNetworkDevice device, PhysicalAddress macAddress)
		{
			return device.GetAllMACs().Contains(macAddress);
		}

		public static bool HasIPAddress(this IVirtualNetworkDevice device, IPv4Address ipAddress)
		{
			return device.GetAllIPv4Addresses().Contains(ipAddress);
		}

	}

}
