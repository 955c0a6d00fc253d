/*
 * Multicast UDP channel built on DatagramSocket. Loopback, send interface, membership, local host
 * and time-to-live are kept in fields and pushed onto the socket when one is open; several getters
 * read the live socket value and fall back to the stored field if that read fails. Most accessors
 * serialize on syncRoot, so socket changes from different threads don't interleave. When the base
 * applies options, the stored send interface is re-applied first. Received datagrams and errors go
 * to an IUdpEvents sink, and nonzero QoS settings are registered after open and released before
 * close.
 */
using Common;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace TlsHandshake
{
	internal class MulticastChannel : DatagramSocket
	{
		private bool loopback = false;
		private IUdpEvents events = null;
		private string localHost2 = "";
		private string sendInterface = "";
		private string membership = "";

		internal MulticastChannel(object events, object owner) : base(owner)
		{
			// An events object that does not implement IUdpEvents leaves the field null, so
			// datagram and error callbacks are then dropped without notice.
			if (events is IUdpEvents)
			{
				this.events = (IUdpEvents)events;
			}
			this.SetTimeout8(10);
		}

		internal bool GetLoopback()
		{
			lock (this.syncRoot)
			{
				if (this.socket != null)
				{
					try
					{
						// If reading the option throws, the last stored value is returned instead.
						this.loopback = (bool)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.MulticastLoopback);
					}
					catch
					{						
					}
				}
				return this.loopback;
			}
		}

		internal void SetLoopback(bool value)
		{
			lock (this.syncRoot)
			{
				// The value is stored even with no open socket; it only reaches the socket
				// immediately when one exists.
				this.loopback = value;
				if (this.socket != null)
				{
					try
					{
						this.socket.SetSocketOption(this.useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, value);
					}
					catch (Exception ex)
					{
						string usr_message = "Could not set Loopback: " + MailException.GetMessage(ex);
						throw new MailException(this.errorCode, usr_message);
					}
				}
			}
		}

		protected override string GetLocalHostName()
		{
			return "";
		}

		protected override void ApplyOptions()
		{
			try
			{
				// Errors are swallowed here so that a bad stored interface cannot stop the base
				// class from applying its own options.
				this.SetSendInterface(this.sendInterface);
			}
			catch
			{
			}
			base.ApplyOptions();
		}

		internal void SetLocalHost2(string value)
		{
			lock (this.syncRoot)
			{
				this.localHost2 = value;
			}
		}

		internal string GetLocalHost2()
		{
			lock (this.syncRoot)
			{
				return this.localHost2;
			}
		}

		internal void SetSendInterface(string value)
		{
			lock (this.syncRoot)
			{
				this.sendInterface = value;
				if (this.socket != null)
				{
					try
					{
						if (this.useIPv6)
						{
							// On IPv6 an empty interface becomes "0" before resolution.
							value = ((value.Length == 0) ? "0" : value);
						}
						IPAddress ipAddress = null;
						string address = NetworkHelpers.ResolveHostAddressString(value, this.useIPv6);
						if (!IPAddress.TryParse(address, out ipAddress))
						{
							throw new Exception("Fail to parse IP address " + address);
						}
						byte[] array = AddressConverter.GetAddressBytes(ipAddress);
						// The option takes the raw address bytes of the resolved interface rather
						// than an IPAddress object.
						this.socket.SetSocketOption(this.useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface, array);
					}
					catch (Exception ex)
					{
						string usr_message = "Could not set SendInterface: " + MailException.GetMessage(ex);
						throw new MailException(this.errorCode, usr_message);
					}
				}
			}
		}

		internal string GetSendInterface()
		{
			lock (this.syncRoot)
			{
				if (this.socket != null)
				{
					try
					{
						// On failure the previously stored string is returned unchanged.
						this.sendInterface = (string)this.socket.GetSocketOption(this.useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface);
					}
					catch
					{						
					}
				}
				return this.sendInterface;
			}
		}

		internal void SetMembership(string value)
		{
			lock (this.syncRoot)
			{
				// Null or empty only clears the stored membership and leaves the socket untouched,
				// so it needs no open socket.
				if (value == null || value.Length == 0)
				{
					this.membership = "";
					return;
				}
				if (this.socket == null)
				{
					throw new MailException(109, "Control must be Active for this operation.");
				}
				int num = 0;
				SocketOptionName optionName = SocketOptionName.AddMembership;
				if (value[0] == '+')
				{
					num = 1;
				}
				else if (value[0] == '-')
				{
					num = 1;
					optionName = SocketOptionName.DropMembership;
				}
				object obj = null;
				// When localHost2 is a literal address it replaces the resolved list; in either
				// case the first address of the matching family is used as the local interface.
				IPAddress[] addressList = Dns.Resolve(this.localHost2).AddressList;
				IPAddress address;
				if (IPAddress.TryParse(this.localHost2, out address))
				{
					addressList = new IPAddress[]
					{
						address
					};
				}
				IPAddress ipAddress = IPAddress.Parse(value.Substring(num));
				IPAddress ipAddress2 = null;
				SocketOptionLevel optionLevel;
				if (this.useIPv6)
				{
					optionLevel = SocketOptionLevel.IPv6;
					IPAddress[] array = addressList;
					for (int i = 0; i < array.Length; i++)
					{
						IPAddress ipAddress3 = array[i];
						if (ipAddress3.AddressFamily == AddressFamily.InterNetworkV6)
						{
							ipAddress2 = ipAddress3;
							break;
						}
					}
					obj = new IPv6MulticastOption(ipAddress);
					// For IPv6 the local address's scope id selects the interface index; with no
					// match the system default is used.
					if (ipAddress2 != null)
					{
						((IPv6MulticastOption)obj).InterfaceIndex = (long)ipAddress2.ScopeId;
					}
				}
				else
				{
					optionLevel = SocketOptionLevel.IP;
					IPAddress[] array = addressList;
					for (int i = 0; i < array.Length; i++)
					{
						IPAddress ipAddress4 = array[i];
						if (ipAddress4.AddressFamily == AddressFamily.InterNetwork)
						{
							ipAddress2 = ipAddress4;
							break;
						}
					}
					obj = new MulticastOption(ipAddress);
					if (ipAddress2 != null)
					{
						((MulticastOption)obj).LocalAddress = ipAddress2;
					}
				}
				try
				{
					try
					{
						this.socket.SetSocketOption(optionLevel, optionName, obj);
					}
					catch
					{
						// If the call with a chosen interface fails, it is retried on the default
						// interface; a join that succeeds this way clears localHost2, so later
						// calls also use the default.
						if (this.useIPv6)
						{
							obj = new IPv6MulticastOption(ipAddress);
						}
						else
						{
							((MulticastOption)obj).LocalAddress = null;
						}
						this.socket.SetSocketOption(optionLevel, optionName, obj);
						if (optionName == SocketOptionName.AddMembership)
						{
							this.localHost2 = "";
						}
					}
				}
				catch (Exception ex)
				{
					string usr_message = "Could not not modify Membership socket option: " + MailException.GetMessage(ex);
					throw new MailException(this.errorCode, usr_message);
				}
				// The group is stored without its '+' or '-' prefix, and only after the socket
				// call succeeded.
				this.membership = value.Substring(num);
			}
		}

		internal string GetMembership()
		{
			// Unlike the other accessors this read does not take the lock.
			return this.membership;
		}

		internal override int GetTimeToLive()
		{
			if (this.socket != null)
			{
				try
				{
					// Falls back to the stored value when there is no socket or the read fails.
					this.timeToLive = (int)this.socket.GetSocketOption(this.useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
				}
				catch
				{					
				}
			}
			return this.timeToLive;
		}

		internal override void SetTimeToLive(int value)
		{
			// A negative value stores 255 but leaves the socket unchanged; for example -1 gives
			// timeToLive 255 with no socket call.
			this.timeToLive = ((value >= 0) ? value : 255);
			if (this.socket != null && value >= 0)
			{
				try
				{
					this.socket.SetSocketOption(this.useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, value);
				}
				catch (Exception ex)
				{
					string usr_message = "Could not set TimeToLive: " + MailException.GetMessage(ex);
					throw new MailException(this.errorCode, usr_message);
				}
			}
		}

		protected override async Task OpenSocketAsync()
		{
			await base.OpenSocketAsync().ConfigureAwait(continueOnCapturedContext: false);
			// QoS is registered only when a traffic type or DSCP value is set, which requires the
			// remote end point to be resolved first.
			if (this.qosTrafficType != 0 || this.qosDscpValue != 0)
			{
				await this.ResolveRemoteAsync().ConfigureAwait(continueOnCapturedContext: false);
				NativeMethods.UpdateQosEndpointFlags(null, this.socket, this.remoteEndPoint, ref this.nativeHandle, this.qosTrafficType, ref this.qosReserved, this.qosDscpValue);
			}
		}

		protected override void CloseSocket()
		{
			if (this.qosTrafficType != 0 || this.qosDscpValue != 0)
			{
				// The QoS registration is released before the base closes the socket, while the
				// socket is still valid.
				NativeMethods.UpdateQos(this.socket, null, ref this.nativeHandle, this.qosTrafficType, ref this.qosReserved);
			}
			base.CloseSocket();
		}

		public override async Task OnDatagramReceivedAsync(byte[] data, string host, int port, CancellationToken cancel)
		{
			if (this.events != null)
			{
				// Without an events sink the datagram is discarded.
				await this.events.FireDataIn(data, host, port, cancel).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public override async Task RaiseErrorAsync(int code, string message, CancellationToken cancel)
		{
			if (this.events != null)
			{
				await this.events.FireError(code, message, cancel).ConfigureAwait(continueOnCapturedContext: false);
			}
		}
	}
}
