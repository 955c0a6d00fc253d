// Absent from the first commit: the SBSocket TCP socket wrapper, written from its callers (SBSocketClient's
// TElBaseSocketClient): only the members they use. A direct TCP connection over System.Net.Sockets; the result codes are
// the Winsock-numbered SocketError values the callers test (10035 would block, 10054 reset, 10061 refused ...).
// State: 0 no socket, 2 socket created, 4 connected (the only state the callers count as active), 6 connecting.
// SOCKS and HTTP-tunnel settings are held; a connection through either is refused with "unsupported" (no proxy
// client is written). Speed limits and the DNS settings are held (the system resolver is used).
using System;
using System.Net;
using System.Net.Sockets;
using SBBaseClasses;
using SBDNSSECTypes;
using SBStringList;

namespace SBSocket
{
	public partial class TElSocket : TSBDisposableBase
	{
		protected internal Socket FSocket;
		protected internal int FState;
		protected internal bool FUsingIPv6;
		protected internal string FRemoteHostname = "";
		protected internal string FRemoteIPAddress = "";
		protected internal TElClientSocketBinding FOutgoingLocalBinding = new TElClientSocketBinding();
		protected internal TElDNSSettings FDNS = new TElDNSSettings();
		protected internal TElStringList FWebTunnelRequestHeaders = new TElStringList();
		protected internal TElStringList FWebTunnelResponseHeaders = new TElStringList();

		public string Address = "";
		public int Port;
		public bool UseIPv6;
		public int SocketType;
		public int IncomingSpeedLimit;
		public int OutgoingSpeedLimit;
		public int ProxyResult;
		public bool UseSocks;
		public int SocksAuthentication;
		public string SocksPassword = "";
		public int SocksPort;
		public string SocksServer = "";
		public string SocksUserCode = "";
		public int SocksVersion;
		public bool SocksUseIPv6;
		public bool UseWebTunneling;
		public string WebTunnelAddress = "";
		public int WebTunnelPort;
		public int WebTunnelAuthentication;
		public string WebTunnelUserId = "";
		public string WebTunnelPassword = "";
		public string WebTunnelResponseBody = "";

		public event TSBDNSErrorEvent OnDNSError;
		public event TSBDNSKeyNeededEvent OnDNSKeyNeeded;
		public event TSBDNSKeyValidateEvent OnDNSKeyValidate;
		public event TSBDNSResolveEvent OnDNSResolve;
		public event TSBSocketStatusEvent OnStatus;

		public int State { get { return FState; } }
		public bool UsingIPv6 { get { return FUsingIPv6; } }
		public string RemoteHostname { get { return FRemoteHostname; } }
		public string RemoteIPAddress { get { return FRemoteIPAddress; } }
		public TElClientSocketBinding OutgoingLocalBinding { get { return FOutgoingLocalBinding; } }
		public TElDNSSettings DNS { get { return FDNS; } }
		public TElStringList WebTunnelRequestHeaders { get { return FWebTunnelRequestHeaders; } }
		public TElStringList WebTunnelResponseHeaders { get { return FWebTunnelResponseHeaders; } }

		static int ErrorOf(SocketException E)
		{
			return (int)E.SocketErrorCode;
		}

		/// <summary>Connects to Address:Port within Timeout ms (0: no limit); 0 on success, else the socket error code.</summary>
		public int Connect(int Timeout)
		{
			if (UseSocks || UseWebTunneling)
				throw new EElSocketError("Connections through a proxy are not supported");
			IPAddress[] addresses;
			try
			{
				IPAddress ip;
				addresses = IPAddress.TryParse(Address, out ip) ? new[] { ip } : Dns.GetHostAddresses(Address);
			}
			catch (SocketException E)
			{
				return ErrorOf(E);
			}
			IPAddress target = Array.Find(addresses, a => a.AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
				?? (addresses.Length > 0 ? addresses[0] : null);
			if (target == null)
				return (int)SocketError.HostNotFound;
			FSocket = new Socket(target.AddressFamily, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp);
			FState = 2;
			try
			{
				if (FOutgoingLocalBinding.LocalIntfAddress.Length > 0 || FOutgoingLocalBinding.Port > 0)
				{
					FSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, FOutgoingLocalBinding.ReuseAddress);
					FSocket.Bind(new IPEndPoint(FOutgoingLocalBinding.LocalIntfAddress.Length > 0 ? IPAddress.Parse(FOutgoingLocalBinding.LocalIntfAddress)
						: (target.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any), FOutgoingLocalBinding.Port));
				}
				FState = 6;
				IAsyncResult ar = FSocket.BeginConnect(target, Port, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(Timeout > 0 ? Timeout : -1))
				{
					Close(true);
					return (int)SocketError.TimedOut;
				}
				FSocket.EndConnect(ar);
			}
			catch (SocketException E)
			{
				Close(true);
				return ErrorOf(E);
			}
			FState = 4;
			FUsingIPv6 = target.AddressFamily == AddressFamily.InterNetworkV6;
			FRemoteHostname = Address;
			FRemoteIPAddress = target.ToString();
			if (OnStatus != null)
				OnStatus(this, 4, "Connected to " + FRemoteIPAddress);
			return 0;
		}

		/// <summary>Waits up to Timeout ms (-1: no limit) for data or a closed connection to read.</summary>
		public bool CanReceive(int Timeout)
		{
			return FSocket != null && FSocket.Poll(Timeout < 0 ? -1 : Timeout * 1000, SelectMode.SelectRead);
		}

		public bool CanSend(int Timeout)
		{
			return FSocket != null && FSocket.Poll(Timeout < 0 ? -1 : Timeout * 1000, SelectMode.SelectWrite);
		}

		/// <summary>Reads at most MaxSize bytes into Buffer (from its start); Written 0 means the peer closed.</summary>
		public int Receive(ref byte[] Buffer, int MaxSize, int Timeout, ref int Written)
		{
			Written = 0;
			if (Buffer == null || Buffer.Length < MaxSize)
				Array.Resize(ref Buffer, MaxSize);
			try
			{
				FSocket.ReceiveTimeout = Timeout > 0 ? Timeout : 0;
				Written = FSocket.Receive(Buffer, 0, MaxSize, SocketFlags.None);
				return 0;
			}
			catch (SocketException E)
			{
				return ErrorOf(E);
			}
		}

		public int Send(byte[] Buffer, int Offset, int Len, int Timeout, ref int Written)
		{
			Written = 0;
			try
			{
				FSocket.SendTimeout = Timeout > 0 ? Timeout : 0;
				Written = FSocket.Send(Buffer, Offset, Len, SocketFlags.None);
				return 0;
			}
			catch (SocketException E)
			{
				return ErrorOf(E);
			}
		}

		/// <summary>Force drops the connection at once; otherwise the send side is shut down first.</summary>
		public void Close(bool Force)
		{
			if (FSocket != null)
			{
				try
				{
					if (!Force && FState == 4)
						FSocket.Shutdown(SocketShutdown.Send);
				}
				catch (SocketException)
				{
				}
				FSocket.Close();
				FSocket = null;
			}
			FState = 0;
		}

		public override void Destroy()
		{
			Close(true);
			base.Destroy();
		}
	}

	/// <summary>The local end an outgoing connection binds to (an empty address and port 0: any).</summary>
	public class TElClientSocketBinding
	{
		public string LocalIntfAddress = "";
		public int Port;
		public bool ReuseAddress;
		public int PortRangeFrom;
		public int PortRangeTo;
		public string PortRangeFilter = "";
		// An IPv6 listening datagram socket takes IPv4 peers as well (the DTLS server's ListenBinding).
		public bool DualStack;

		public void Assign(TElClientSocketBinding Source)
		{
			PortRangeFilter = Source.PortRangeFilter;
			LocalIntfAddress = Source.LocalIntfAddress;
			Port = Source.Port;
			ReuseAddress = Source.ReuseAddress;
			PortRangeFrom = Source.PortRangeFrom;
			PortRangeTo = Source.PortRangeTo;
		}
	}

	/// <summary>The socket's DNS settings: held (no own resolver is written; the system resolver is used).</summary>
	public class TElDNSSettings
	{
		public void Assign(TElDNSSettings Source)
		{
		}
	}

	/// <summary>Socket options of a client's socket (created over it; no members are called).</summary>
	public class TElSocketSettings : TSBDisposableBase
	{
		protected internal TElSocket FSocket;

		/// <summary>An IPv6 listening socket takes IPv4 connections as well.</summary>
		public bool DualStack;

		public TElSocketSettings(TElSocket Socket)
		{
			FSocket = Socket;
		}
	}
}
