/*
 * Describes one network interface. ToString gives "0: eth0 (Ethernet adapter)" for Index 0, Name
 * eth0 and Description Ethernet adapter.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Net.NetworkInformation;

namespace CertificateTools {
internal class InterfaceEntry {
	public bool IsLoopback;
	public int Index;
	public string Name = "";
	public string Description = "";

	public override string ToString() {
		return Index + ": " + Name + " (" + Description + ")";
	}
} // InterfaceEntry
} // end of namespace CertificateTools
