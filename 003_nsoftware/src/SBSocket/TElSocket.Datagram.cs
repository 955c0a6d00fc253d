// Written from its callers: the datagram side of TElSocket (SocketType 1) that the DTLS client component
// (Core.DtlsClientComponent) and the DTLS server's socket thread (Core/SocketBase.cs, Core/DtlsServer.cs) name, over a
// System.Net.Sockets UDP socket. The result codes are the SocketError values, as for the TCP side.
using System;
using System.Net;
using System.Net.Sockets;

namespace SBSocket
{
	public partial class TElSocket
	{
		/// <summary>Creates the socket: UDP when SocketType is 1, else TCP (the listening Bind()). Outgoing (a client): bound to OutgoingLocalBinding (any address/port when
		/// unset), of the family Address resolves to. Otherwise (a server): bound to ListenBinding's address and port, or
		/// to the first free port of its port range when Port is 0 and a range is set. 0 on success.</summary>
		public int Bind(bool Outgoing)
		{
			TElClientSocketBinding Binding = Outgoing ? FOutgoingLocalBinding : ListenBinding;
			try
			{
				IPAddress Local;
				if (Binding.LocalIntfAddress.Length > 0)
					Local = IPAddress.Parse(Binding.LocalIntfAddress);
				else if (Outgoing)
					Local = Resolve(Address).AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
				else
					Local = UseIPv6 || Binding.DualStack ? IPAddress.IPv6Any : IPAddress.Any;
				FSocket = SocketType == 1 ? new Socket(Local.AddressFamily, System.Net.Sockets.SocketType.Dgram, ProtocolType.Udp)
					: new Socket(Local.AddressFamily, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp);
				FState = 2;
				if (Local.AddressFamily == AddressFamily.InterNetworkV6 && Binding.DualStack)
					FSocket.DualMode = true;
				FSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, Binding.ReuseAddress);
				int From = Binding.Port, To = Binding.Port;
				if (Binding.Port == 0 && Binding.PortRangeFrom > 0)
				{
					From = Binding.PortRangeFrom;
					To = Math.Max(Binding.PortRangeTo, From);
				}
				for (int Port = From; ; Port++)
				{
					try
					{
						FSocket.Bind(new IPEndPoint(Local, Port));
						break;
					}
					catch (SocketException E)
					{
						if (Port >= To || E.SocketErrorCode != SocketError.AddressAlreadyInUse)
							throw;
					}
				}
				FUsingIPv6 = Local.AddressFamily == AddressFamily.InterNetworkV6;
				return 0;
			}
			catch (SocketException E)
			{
				Close(true);
				return ErrorOf(E);
			}
		}

		static IPAddress Resolve(string Host)
		{
			IPAddress Ip;
			if (IPAddress.TryParse(Host, out Ip))
				return Ip;
			IPAddress[] All = Dns.GetHostAddresses(Host);
			return Array.Find(All, a => a.AddressFamily == AddressFamily.InterNetwork) ?? All[0];
		}

		/// <summary>Reads one datagram (at most MaxSize bytes of it) into Buffer; Address and Port name its sender.</summary>
		public int ReceiveFrom(ref byte[] Buffer, int MaxSize, ref int Written, ref string Address, ref ushort Port)
		{
			Written = 0;
			if (Buffer == null || Buffer.Length < MaxSize)
				Array.Resize(ref Buffer, MaxSize);
			EndPoint From = new IPEndPoint(FSocket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
			try
			{
				Written = FSocket.ReceiveFrom(Buffer, 0, MaxSize, SocketFlags.None, ref From);
			}
			catch (SocketException E)
			{
				// A datagram longer than the buffer: its first MaxSize bytes are kept (Windows reports it, Unix cuts it).
				if (E.SocketErrorCode != SocketError.MessageSize)
					return ErrorOf(E);
				Written = MaxSize;
			}
			IPEndPoint Peer = (IPEndPoint)From;
			Address = Peer.Address.IsIPv4MappedToIPv6 ? Peer.Address.MapToIPv4().ToString() : Peer.Address.ToString();
			Port = (ushort)Peer.Port;
			return 0;
		}

		/// <summary>Sends Len bytes of Buffer from Offset as one datagram to Address:Port (Timeout ms, 0: no limit).</summary>
		public int SendTo(byte[] Buffer, int Offset, int Len, ref int Written, string Address, ushort Port, int Timeout)
		{
			Written = 0;
			try
			{
				IPAddress Target = Resolve(Address);
				if (FSocket.AddressFamily == AddressFamily.InterNetworkV6 && Target.AddressFamily == AddressFamily.InterNetwork)
					Target = Target.MapToIPv6();
				FSocket.SendTimeout = Timeout > 0 ? Timeout : 0;
				Written = FSocket.SendTo(Buffer, Offset, Len, SocketFlags.None, new IPEndPoint(Target, Port));
				return 0;
			}
			catch (SocketException E)
			{
				return ErrorOf(E);
			}
		}
	}
}
