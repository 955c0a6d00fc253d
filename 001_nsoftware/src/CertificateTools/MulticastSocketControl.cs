/*
 * Wraps a datagram channel with multicast settings (loopback, send interface, time to live and
 * group membership), each cached in a field and also applied to or read back from _iKh when it is
 * not null. Getters refresh the cached field from the live socket option and silently keep the
 * cache if that fails. Failed setters throw a NativeException carrying _dgD. Membership changes
 * require _iKh, and the membership host chosen beforehand picks the local interface, with a retry
 * without it if the first attempt fails. Incoming data and errors go to the listener, if it
 * implemented IDatagramSocketListener.
 */
#nullable disable
using System;
using System.Net.Sockets;
using Asn1Support;

namespace CertificateTools
{
	internal class MulticastSocketControl : DataChannelBase
	{
		private bool _loopback;
		private IDatagramSocketListener _listener;
		private string _membershipHost = "";
		private string _sendInterface = "";
		private string _membershipAddress = "";

		/// <summary>
		/// A listener that does not implement IDatagramSocketListener is ignored, leaving _listener
		/// null so HandleDataIn and HandleError do nothing.
		/// </summary>
		internal MulticastSocketControl(object listener, object owner) : base(owner)
		{
			if ((listener is IDatagramSocketListener))
			{
				_listener = (IDatagramSocketListener)listener;
			}
			_A1D(10);
		}

		internal bool GetLoopback()
		{
			lock (_lxD)
			{
				if (_iKh != null)
				{
					try
					{
						// Any failure is swallowed, so the last cached value is returned instead.
						_loopback = (bool)_iKh.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.MulticastLoopback);
					}
					catch (Exception)
					{
					}
				}
				return _loopback;
			}
		}

		internal void SetLoopback(bool value)
		{
			lock (_lxD)
			{
				// Cached first so the value survives while _iKh is null; a failed apply still
				// leaves the new value cached before the exception is thrown.
				_loopback = value;
				if (_iKh != null)
				{
					try
					{
						_iKh.SetSocketOption(_T9F ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, value);
					}
					catch (Exception ex)
					{
						string message = "Could not set Loopback: " + NativeException._9NG(ex);
						throw new NativeException(_dgD, message);
					}
				}
			}
		}

		protected override string GetDescription()
		{
			return "";
		}

		protected override void OnBeforeOpen()
		{
			try
			{
				// Reapplies the cached send interface; errors are ignored so opening continues
				// even if it cannot be applied.
				SetSendInterface(_sendInterface);
			}
			catch (Exception)
			{
			}
			base.OnBeforeOpen();
		}

		internal void SetMembershipHost(string value)
		{
			lock (_lxD)
			{
				// Only stored here; ChangeMembership reads it to choose the local interface for
				// the next join or drop.
				_membershipHost = value;
			}
		}

		internal string GetMembershipHost()
		{
			lock (_lxD)
			{
				return _membershipHost;
			}
		}

		internal void SetSendInterface(string value)
		{
			lock (_lxD)
			{
				_sendInterface = value;
				if (_iKh != null)
				{
					try
					{
						if (_T9F)
						{
							// For IPv6 an empty interface becomes "0"; for IPv4 an empty string is
							// passed unchanged to ThreadWaiter._chJ.
							value = (value.Length == 0) ? "0" : value;
						}
						System.Net.IPAddress address = null;
						string addressText = ThreadWaiter._chJ(value, _T9F);
						// Text that does not parse as an IP address is reported through the same
						// NativeException as any other failure.
						if (!System.Net.IPAddress.TryParse(addressText, out address))
						{
							throw new Exception("Fail to parse IP address " + addressText);
						}
						byte[] optionValue = AddressHelper._Xoe(address);
						_iKh.SetSocketOption(_T9F ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface, optionValue);
					}
					catch (Exception ex)
					{
						string message = "Could not set SendInterface: " + NativeException._9NG(ex);
						throw new NativeException(_dgD, message);
					}
				}
			}
		}

		internal string GetSendInterface()
		{
			lock (_lxD)
			{
				if (_iKh != null)
				{
					try
					{
						_sendInterface = (string)_iKh.GetSocketOption(_T9F ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface);
					}
					catch (Exception)
					{
					}
				}
				return _sendInterface;
			}
		}

		internal void ChangeMembership(string value)
		{
			lock (_lxD)
			{
				// Null or empty only clears the recorded address; no group is dropped on _iKh.
				if ((value == null) || (value.Length == 0))
				{
					_membershipAddress = "";
				}
				else
				{
					if (_iKh == null)
					{
						throw new NativeException(109, "Control must be Active for this operation.");
					}
					int offset = 0;
					SocketOptionName optionName = SocketOptionName.AddMembership;
					if (value[0] == '+')
					{
						offset = 1;
					}
					else if (value[0] == '-')
					{
						offset = 1;
						optionName = SocketOptionName.DropMembership;
					}
					object option = null;
					System.Net.IPAddress[] hostAddresses = System.Net.Dns.Resolve(_membershipHost).AddressList;
					System.Net.IPAddress parsedHost;
					// A literal IP in _membershipHost replaces the resolved list, so exactly that
					// address is used.
					if (System.Net.IPAddress.TryParse(_membershipHost, out parsedHost))
					{
						hostAddresses = new System.Net.IPAddress[] {parsedHost};
					}
					System.Net.IPAddress groupAddress = System.Net.IPAddress.Parse(value.Substring(offset));
					System.Net.IPAddress localAddress = null;
					SocketOptionLevel optionLevel;
					if (_T9F)
					{
						optionLevel = SocketOptionLevel.IPv6;
						// The first IPv6 address of the host supplies its ScopeId as interface
						// index; if there is none, no index is set.
						foreach (System.Net.IPAddress candidate in hostAddresses)
						{
							if (candidate.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
							{
								localAddress = candidate;
								break;
							}
						}
						option = new IPv6MulticastOption(groupAddress);
						if (localAddress != null)
						{
							((IPv6MulticastOption)option).InterfaceIndex = localAddress.ScopeId;
						}
					}
					else
					{
						optionLevel = SocketOptionLevel.IP;
						foreach (System.Net.IPAddress candidate in hostAddresses)
						{
							if (candidate.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
							{
								localAddress = candidate;
								break;
							}
						}
						option = new MulticastOption(groupAddress);
						if (localAddress != null)
						{
							((MulticastOption)option).LocalAddress = localAddress;
						}
					}
					try
					{
						try
						{
							_iKh.SetSocketOption(optionLevel, optionName, option);
						}
						catch (Exception)
						{
							// On failure the option is rebuilt without an interface and retried
							// once; if the retry fails too, the outer catch reports it.
							if (_T9F)
							{
								option = new IPv6MulticastOption(groupAddress);
							}
							else
							{
								((MulticastOption)option).LocalAddress = null;
							}
							_iKh.SetSocketOption(optionLevel, optionName, option);
							if (optionName == SocketOptionName.AddMembership)
							{
								// A join that only worked without the interface clears the host,
								// so later calls no longer use it.
								_membershipHost = "";
							}
						}
					}
					catch (Exception ex)
					{
						string message = "Could not not modify Membership socket option: " + NativeException._9NG(ex);
						throw new NativeException(_dgD, message);
					}
					// Recorded only after the socket option call succeeded.
					_membershipAddress = value.Substring(offset);
				}
			}
		}

		internal string GetMembershipAddress()
		{
			// Returns the cached text without reading _iKh or taking the lock.
			return _membershipAddress;
		}

		internal override int GetTimeToLive()
		{
			if (_iKh != null)
			{
				try
				{
					_kUF = (int)_iKh.GetSocketOption(_T9F ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
				}
				catch (Exception)
				{
				}
			}
			return _kUF;
		}

		internal override void SetTimeToLive(int value)
		{
			// A negative value caches 255 and is not applied; e.g. -1 stores 255 but leaves the
			// socket unchanged, so GetTimeToLive may then return the different live value.
			_kUF = (value >= 0) ? value : 255;
			if ((_iKh != null) && (value >= 0))
			{
				try
				{
					_iKh.SetSocketOption(_T9F ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, value);
				}
				catch (Exception ex)
				{
					string message = "Could not set TimeToLive: " + NativeException._9NG(ex);
					throw new NativeException(_dgD, message);
				}
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// The QoS update runs only when _vTG or _oyI is nonzero, after _nWF.
			if ((_vTG != 0) || (_oyI != 0))
			{
				_nWF();
				NetworkNative.UpdateQosEndPointWithFlags(null, _iKh, _JmI, ref _qhA, _vTG, ref _PJF, _oyI);
			}
		}

		protected override void OnDeactivate()
		{
			if ((_vTG != 0) || (_oyI != 0))
			{
				NetworkNative.UpdateQosSocket(_iKh, null, ref _qhA, _vTG, ref _PJF);
			}
			base.OnDeactivate();
		}

		public override void HandleDataIn(byte[] data, string address, int port)
		{
			if (_listener != null)
			{
				_listener.FireDataIn(data, address, port);
			}
		}

		public override void HandleError(int code, string description)
		{
			if (_listener != null)
			{
				_listener.FireError(code, description);
			}
		}
	}
}
