/*
 * Adds multicast settings to a UDP socket that the base class owns: loopback, the outgoing
 * multicast interface, time-to-live and group membership. Each setter stores its value in a field
 * and, when the socket already exists, applies it at once as a socket option, wrapping any failure
 * in an IPPortException with code 700. Getters read the option back from the live socket when they
 * can and otherwise return the stored field. Most accessors lock the base class's zKey, so the
 * field and the socket change together. On activation the stored interface address is applied
 * again, the reuse and exclusive tokens get extra setup on first activation and are restored on
 * last deactivation, and incoming data and errors are passed on to the wrapping object.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

using nsoftware.IPWorksInternalUtils;

namespace ipworks {
	internal sealed class UDPPort : UDPPortBase {
		// Instance Variables
		private bool m_loopback = false;
		private string m_multicastInterface = "";
		private string m_multicastIPv4Address = "";
		private string m_multicastMembership = "";

		/// <summary>
		/// Receives the forwarded DataIn and Error events; it stays null when the constructor's
		/// target is some other type, and events are then dropped.
		/// </summary>
		private nsoftware.IPWorks.UDPPort m_externalObject = null;

		internal UDPPort(Object target, Object provider) : base(provider) {
			if (target is nsoftware.IPWorks.UDPPort)
				this.m_externalObject = (nsoftware.IPWorks.UDPPort)target;
		
			StartSocketIfNeeded(10);
		}

		internal bool getLoopback() {
			lock (base.zKey) {
				if (m_privateSocket != null) {
					try {
						// A successful read refreshes the cached field; a failed read is ignored
						// and the last stored value is returned.
						m_loopback = (bool) m_privateSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.MulticastLoopback);
					} catch { }
				}
				return m_loopback; 
			}
		}
		internal void setLoopback(bool loopback) { 
			lock (base.zKey) {
				// The field is updated before the socket call, so the new value is kept even when
				// applying it throws.
				m_loopback = loopback;
				if (m_privateSocket != null) {
					try {
						m_privateSocket.SetSocketOption(m_useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, loopback);
					} catch (Exception e) {
						string message = "Could not set Loopback: " + IPPortException.MessageString(e);
						throw new IPPortException(700, message);
					}
				}
			}
		}
		protected override string getOtherSideAddress() { 
			// A UDP port has no single remote peer, so there is no other-side address to report.
			return ""; 
		}
		protected override void TenBoxSetActiveProperties() {
			try {
				// Applies the stored send interface to the newly activated socket; any failure is
				// swallowed so that activation still reaches the base class.
				setMulticastIPv4Address(m_multicastIPv4Address);
			} catch { }
			base.TenBoxSetActiveProperties();
		}
		internal void setMulticastInterface(string multicastInterface) { 
			lock (base.zKey) {
				m_multicastInterface = multicastInterface;
			}
		}
		internal string getMulticastInterface() { 
			lock (base.zKey) {
				return m_multicastInterface; 
			}
		}
		internal void setMulticastIPv4Address(string bindToInterface) { 
			lock (base.zKey) {
				m_multicastIPv4Address = bindToInterface;
				if (m_privateSocket != null) {
					try {
						// Even if we don't bind this to an interface, a valid endpoint must be passed in or we get a WinSockError
						if (m_useIPv6)
							bindToInterface = (bindToInterface.Length == 0) ? "0" : bindToInterface;
						
						// Only the first resolved address is used, converted to bytes as the
						// option value; with IPv6 an empty setting is resolved as "0".
						byte[] IPENDP= IpHelpers.IPAddressToByteArray(Dns.Resolve(bindToInterface).AddressList[0]);
						
						m_privateSocket.SetSocketOption(m_useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPENDP);
					} catch (Exception e) {
						string message = "Could not set SendInterface: " + IPPortException.MessageString(e);
						throw new IPPortException(700, message);
					}
				}
			}
		}
		internal string getMulticastIPv4Address() { 
			lock (base.zKey) {
				if (m_privateSocket != null) {
					try {
						m_multicastIPv4Address = (string) m_privateSocket.GetSocketOption(m_useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface);
					} catch { }
				}
				return m_multicastIPv4Address; 
			}
		}

		internal void setMulticastMembership(string multicastMembership) {
			lock (zKey){
				// A null or empty value only clears the stored membership and makes no socket
				// call.
				if (multicastMembership == null || multicastMembership.Length == 0){
					m_multicastMembership = "";
					return;
				}	
		
				if (m_privateSocket == null) {
					throw new IPPortException(109, "Control must be Active for this operation.");
				}
				int membershipType = 0;
				System.Net.Sockets.SocketOptionName membershipOption = System.Net.Sockets.SocketOptionName.AddMembership;
				if (multicastMembership[0] == '+'){
					membershipType = 1;	// add
				} else if (multicastMembership[0] == '-') {
					membershipType = 1;	// remove
					membershipOption = System.Net.Sockets.SocketOptionName.DropMembership;
				}
				Object multicastOption = null;
				// The configured interface is resolved, and the first address of the socket's
				// family is chosen below; if no address matches, the option carries no interface.
				IPAddress[] hostAddresses = Dns.Resolve(m_multicastInterface).AddressList;
				IPAddress groupIP = IPAddress.Parse(multicastMembership.Substring(membershipType));
				IPAddress interfaceIP = null;
				SocketOptionLevel level;
				
				// Select the correct address for the configured address family
				if (m_useIPv6) 
				{
					level = SocketOptionLevel.IPv6;
					foreach (IPAddress currentIP in hostAddresses) {
						if (currentIP.AddressFamily == AddressFamily.InterNetworkV6) {
							interfaceIP = currentIP;
							break;
						}
					}
					// For IPv6 the interface is chosen by index, and that index is taken from the
					// matched address's ScopeId.
					multicastOption = new System.Net.Sockets.IPv6MulticastOption(groupIP);

					// IPv6 multicast membership needs to be bound to a particular interface.
					if (interfaceIP != null) {
						((System.Net.Sockets.IPv6MulticastOption) multicastOption).InterfaceIndex = interfaceIP.ScopeId;
					}
				}
				else 
				{
					level = SocketOptionLevel.IP;
					foreach (IPAddress currentIP in hostAddresses) {
						if (currentIP.AddressFamily == AddressFamily.InterNetwork) {
							interfaceIP = currentIP;
							break;
						}
					}
					multicastOption = new System.Net.Sockets.MulticastOption(groupIP); 
					if (interfaceIP != null)
					{
						((System.Net.Sockets.MulticastOption) multicastOption).LocalAddress = interfaceIP;
					}

				}

				try{
					try{
						m_privateSocket.SetSocketOption(level, membershipOption, multicastOption);
					}catch{//here we handle a SocketException incorrectly thrown if interfaceIP is not the default interface
						if (m_useIPv6) 
						{
							multicastOption = new System.Net.Sockets.IPv6MulticastOption(groupIP);
						}
						else 
						{
							((System.Net.Sockets.MulticastOption) multicastOption).LocalAddress = null;
						}									
						m_privateSocket.SetSocketOption(level, membershipOption, multicastOption);
						// After a join that succeeded without an interface, the stored interface
						// is cleared to match what the socket now uses.
						if (membershipOption == SocketOptionName.AddMembership)
							m_multicastInterface = "";
					}
				} catch (Exception e){
					string message = "Could not not modify Membership socket option: " + IPPortException.MessageString(e);
					throw new IPPortException(700, message);
				}
				m_multicastMembership = multicastMembership.Substring(membershipType);
			}
		}
		internal string getMulticastMembership() { 
			return m_multicastMembership; 
		}
		internal override int getTimeToLive() { 
			if (m_privateSocket != null) {
				try {
					m_IPTimeToLive = (int) m_privateSocket.GetSocketOption(m_useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
				} catch { }
			}
			return m_IPTimeToLive; 
		}
		internal override void setTimeToLive(int timeToLive) { 
			// A negative value stores 255 but leaves the socket option unchanged; only
			// non-negative values reach the socket.
			m_IPTimeToLive = (timeToLive >= 0) ? timeToLive : 255;
			if (m_privateSocket != null) {
				if (timeToLive >= 0) {
					try {
						m_privateSocket.SetSocketOption(m_useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, timeToLive);
					} catch (Exception e) {
						string message = "Could not set TimeToLive: " + IPPortException.MessageString(e);
						throw new IPPortException(700, message);
					}
				}
			}
		}
		protected override void TenBoxSetFirstActiveProperties() {
			base.TenBoxSetFirstActiveProperties();

			// The extra reuse and exclusive configuration runs only when either token is nonzero,
			// and only after the base class has done its first activation.
			if ((m_reuseToken != 0) || (m_exclusiveToken != 0)) {
				configure();
				IpHelpers.AllowNonExclusiveSockets((Socket) null, m_privateSocket, m_privateSocketGuardian, ref m_alreadySetCommonConfigurations, m_reuseToken, ref m_alreadySetExclusiveCommonConfigurations, m_exclusiveToken);
			}
		}
		protected override void TenBoxSetLastDeactiveProperties() {
			// Undoes the token settings before the base class deactivates, in the reverse order of
			// activation.
			if ((m_reuseToken != 0) || (m_exclusiveToken != 0)) {
				IpHelpers.RestoreExclusiveSockets(m_privateSocket, (Socket) null, ref m_alreadySetCommonConfigurations, m_reuseToken, ref m_alreadySetExclusiveCommonConfigurations);
			}
			base.TenBoxSetLastDeactiveProperties();
		}

		// Event Firers
		public override void FireDataIn (byte [] txPack, string connectionEndPoint, int errorCode) {
			// Events are forwarded only when a wrapping object was supplied.
			if (m_externalObject != null) {
				m_externalObject.FireDataIn(txPack, connectionEndPoint, errorCode);
			}
		}
		public override void FireError (int errorCode, string description) {
			if (m_externalObject != null) {
				m_externalObject.FireError(errorCode, description);
			}
		}
	}
}
