/*
 * Resolves a host name through DNS and returns its first IPv4 address, or null with a short reason
 * in error. A SocketException from the lookup is handled the same way as a missing host entry.
 * When verbose is set, each step is logged.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Utilities;

namespace App.Widgets
{
	public static class HostResolver
	{
		public static IPAddress ResolveIPv4(string hostName, out string error, bool verbose = false)
		{
			if (verbose)
			{
				Log2.LogInfo("Getting host entry for: " + hostName);
			}
			// The lookup stays inside the try so that an unresolvable name ends in the "No host
			// info." path instead of an exception.
			IPHostEntry hostEntry;
			try
			{
				hostEntry = Dns.GetHostEntry(hostName);
			}
			catch (SocketException)
			{
				hostEntry = null;
			}
			if (hostEntry == null)
			{
				Log2.LogStep("No ipHostInfo.");
				error = "No host info.";
				return null;
			}
			if (hostEntry.AddressList == null)
			{
				Log2.LogStep("No AddressList.");
				error = "No host addresses.";
				return null;
			}
			if (hostEntry.AddressList.Length == 0)
			{
				Log2.LogStep("Empty AddressList.");
				error = "Empty host addresses.";
				return null;
			}
			// Only InterNetwork (IPv4) entries are kept, in DNS order. For example, one IPv6 and
			// two IPv4 addresses yield the first IPv4 address and log a hint.
			var list = hostEntry.AddressList.Where(address => address.AddressFamily == AddressFamily.InterNetwork).ToList<IPAddress>();
			if (ListUtil.IsNullOrEmpty<IPAddress>(list))
			{
				Log2.LogStep("No IPV4 addresses found.");
				error = "No IPV4 host address.";
				if (verbose)
				{
					Log2.LogInfo("Found address(es):");
					foreach (var current in hostEntry.AddressList)
					{
						Log2.LogInfo("   " + current.ToString());
					}
				}
				return null;
			}
			if (list.Count > 1)
			{
				Log2.LogHint("Multiple IPV4 addresses found. Using first one.");
				if (verbose)
				{
					Log2.LogInfo("IPV4 addresses:");
					foreach (var current2 in list)
					{
						Log2.LogInfo("   " + current2.ToString());
					}
				}
			}
			if (verbose)
			{
				Log2.LogInfo("Got IP address: " + list[0]);
			}
			error = null;
			return list[0];
		}
	}
}
