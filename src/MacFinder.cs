using System.Collections.Generic;
using System.Net.NetworkInformation;

/// <summary>
/// This machine's network hardware addresses, which the licence services bind a key to.
/// </summary>
public class MacFinder
{
	/// <summary>
	/// Every interface's MAC address as upper-case hex without separators; interfaces with none
	/// or an all-zero one (loopback) are left out.
	/// </summary>
	public static string[] GetMacAddress()
	{
		List<string> macs = new List<string>();
		foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
		{
			string mac = nic.GetPhysicalAddress().ToString().ToUpperInvariant();
			if (mac.Trim('0').Length > 0 && !macs.Contains(mac)) macs.Add(mac);
		}
		return macs.ToArray();
	}
}
