/*
 * Owns one UDP socket and reports its traffic to the ipw50t parent given at construction. Settings
 * are kept in fields while no socket exists and are applied when SetActive(true) calls Activate,
 * which binds to the local host and port, connects if asked, sets the socket options and starts an
 * asynchronous receive. OnReceived copies each datagram out, hands it to FireDataIn and starts the
 * next receive, a loop that ends once the socket is closed or replaced. Remote host names are
 * resolved through Dns.BeginResolve, and resolveStamp discards stale results. Shared state is
 * changed under lock on ho, including from the asynchronous callbacks.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using nsoftware.core.j2cs;

namespace nsoftware.core {
	/**
	 * This class handles the socket level operations of a UDP port.
	 */
	class UdpPortSocket : ipw50al {

		/// <summary>
		/// Set only when the object passed in is an ipw50t; otherwise received data and errors are
		/// dropped.
		/// </summary>
		ipw50t	parent = null;	// Parent

		private Socket		socket = null;
		private IPAddress	remoteAddress = null;
		private EndPoint	remoteEndPoint = null;
		private EndPoint	receiveEndPoint = null;
		/// <summary>
		/// Can change only while inactive, and Activate reallocates inputBuffer to match, so
		/// BeginReceiveFrom never asks for more than the array holds.
		/// </summary>
		private int			inputBufferSize = 4096;
		private byte[]		inputBuffer = new byte[4096];

		private String	remoteHost = "";
		private int		remotePort = 0;
		private String	localHost = "";
		private int		localPort = 0;
		private int		receiveBufferSize = 2048;
		private int		sendBufferSize = 2048;
		private bool	acceptData = true;
		private bool	connected = false;
		private bool	dontRoute = false;
		private int		timeToLive = 0;
		private int		typeOfService = 0;
		private bool	reuseAddress = false;

		private AsyncCallback resolveCallback;
		/// <summary>
		/// Incremented by each SetRemoteHost and passed as the resolve state; OnResolved ignores
		/// any result whose stamp differs. Example: resolving one name and then another leaves the
		/// stamp at 2, so a late answer carrying stamp 1 is dropped.
		/// </summary>
		private int resolveStamp;
		private AsyncCallback receiveCallback;

		// pass in the parent object
		internal UdpPortSocket(object objParent, Object Authority) : base(Authority) {
			if (objParent is ipw50t) {
				parent = (ipw50t) objParent;
			}
			resolveCallback = new AsyncCallback(this.OnResolved);
			receiveCallback = new AsyncCallback(this.OnReceived);
			s(10);
		}

		/// <summary>
		/// Any current socket is closed first, so only one socket is held at a time.
		/// </summary>
		internal void AttachSocket(Object objSocket) {		//assigns a socket to this instance
			lock (ho) {
				if (socket != null) {
					CloseSocket();
				}
				socket = (Socket) objSocket;
			}
		}


		internal object GetSocket() {
			object res = socket;
			return res;
		}

		internal void SendData(byte[] buf) {
			Send(buf);
		}

		/// <summary>
		/// While active, the live option is read and cached, so the value is kept after closing.
		/// </summary>
		internal int GetTimeToLive() {
			if (socket != null) {
				timeToLive = (int)socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive);
			}
			return timeToLive;
		}

		internal void SetTimeToLive(int value) {
			timeToLive = value;
			// Zero is stored but not applied, which leaves the system default when Activate passes
			// the initial 0.
			if (socket != null && value != 0) {
				socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, value);
			}
		}

		internal int GetTypeOfService() {
			if (socket != null) {
				typeOfService = (int)socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService);
			}
			return typeOfService;
		}

		internal void SetTypeOfService(int value) {
			typeOfService = value;
			if (socket != null) {
				socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService, value);
			}
		}

		/// <summary>
		/// Activating twice raises 2104; deactivating while already inactive does nothing.
		/// </summary>
		internal void SetActive(bool value) {
			lock (ho) {
				if (value) {
					if (socket != null) {
						throw new ipw50ax(2104);
					}
					Activate();
				}
				else {
					if (socket != null) {
						CloseSocket();
					}
				}
			}
		}

		internal bool IsActive() {

			bool res;

			lock (ho) {
				res = (socket != null);
			}

			return res;
		}

		private void Activate() {
			try {
				if (socket == null) {
					// An empty local host means this machine's name, and the first address found
					// is used; a local port of 0 lets the system choose one.
					if (localHost.Length == 0) {
						localHost = Dns.GetHostName();
					}
					IPAddress ip = Dns.GetHostByName(localHost).AddressList[0];
					var ep = new IPEndPoint(ip,localPort);
					socket = new Socket(ep.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
					socket.Bind(ep);

					if (reuseAddress) {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
					}

					// A connected socket needs the remote address and port to be set already; if
					// either is missing, 102 is raised.
					if (connected) {
						if (remoteEndPoint == null) {
							if (remoteAddress == null) {
								throw new ipw50ax(102);  // address (remote host)
							}
							if (remotePort == 0) {
								throw new ipw50ax(102);  // port (remote port)
							}
							remoteEndPoint = new IPEndPoint(remoteAddress,remotePort);
						}
						socket.Connect(remoteEndPoint);
					}

					// Broadcast is turned on only for this literal limited-broadcast address;
					// OnResolved does the same when a name resolves to it.
					if (remoteHost.Equals("255.255.255.255")) {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
					}
					//*standard options*
					try { SetSendBufferSize(sendBufferSize); } catch {}
					try { SetReceiveBufferSize(receiveBufferSize); } catch {}
					try { SetTimeToLive(timeToLive); } catch {}
					try { SetTypeOfService(typeOfService); } catch {}
					try { SetDontRoute(dontRoute); } catch {}
				}
				else {
					// socket is already active use it's remote values
					remoteEndPoint = socket.RemoteEndPoint;
				}

				// A fresh buffer of inputBufferSize is allocated before the first receive.
				receiveEndPoint = null;
				inputBuffer = new byte[inputBufferSize];
				BeginReceive();
			} catch (IOException e) {
				CloseSocket();
				throw new ipw50ax(e);
			} catch (SocketException e) {
				CloseSocket();
				throw new ipw50ax(e);
			}
		}

		/// <summary>
		/// Errors from Close are ignored and the field is always cleared; a pending OnReceived then
		/// sees a different AsyncState and stops.
		/// </summary>
		private void CloseSocket() {
			if (socket != null) {
				try {
					socket.Close();
				} catch {}
			}
			socket = null;
		}

		internal void SetConnected(bool value) {

			lock (ho) {
				if (socket != null) {
					throw new ipw50ax(117);   // must not be active
				}

				connected = value;
			}
		}

		internal bool IsConnected() {
			bool res = connected;
			return res;
		}

		internal void SetInputBufferSize(int value) {

			lock (ho) {
				if (socket != null) {
					throw new ipw50ax(2112);   // must not be active
				}

				inputBufferSize = value;
			}
		}

		internal int GetInputBufferSize() {
			int res = inputBufferSize;
			return res;
		}

		/// <summary>
		/// A null buffer is ignored. The remote endpoint is built on the first send from
		/// remoteAddress and remotePort, and kept until SetRemoteHost or SetRemotePort clears it;
		/// sending while inactive raises 109.
		/// </summary>
		internal void Send(byte[] buffer, int offset, int count) {
			lock (ho) {
				if (buffer == null) {
					return;
				}

				if (socket != null) {
					try {
						socket.Blocking = false;
						if (remoteEndPoint == null) {
							if (remoteAddress == null) {
								throw new ipw50ax(102);  // address (remote host)
							}
							if (remotePort == 0) {
								throw new ipw50ax(102);  // port (remote port)
							}
							remoteEndPoint = new IPEndPoint(remoteAddress,remotePort);
						}
						socket.SendTo(buffer,offset,count,SocketFlags.None,remoteEndPoint);
					} catch (IOException ie) {
						throw new ipw50ax(ie);
					}
				}
				else {
					throw new ipw50ax(109);
				}
			}
		}

		internal void Send(byte[] buffer) {
			Send(buffer,0,buffer.Length);
		}

		internal void SetDontRoute(bool value) {
			lock (ho) {
				if (socket != null) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, value ? 1 : 0);
				}

				dontRoute = value;
			}
		}

		internal bool GetDontRoute() {
			if (socket != null) {
				dontRoute = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute) != 0;
			}
			return dontRoute;
		}

		public virtual bool GetReuseAddress() {
			bool res = reuseAddress;
			return res;
		}

		public virtual void SetReuseAddress(bool value) {
			reuseAddress = value;
		}

		internal void SetReceiveBufferSize(int value) {
			lock (ho) {
				if (socket != null) {
					try {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
					} catch (SocketException e) {
						throw e;
					}
				}
				receiveBufferSize = value;
			}
		}

		internal int GetReceiveBufferSize() {
			int res = receiveBufferSize;
			return res;
		}

		internal void SetSendBufferSize(int value) {
			lock (ho) {
				if (socket != null) {
					try {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
					} catch (SocketException e) {
						throw e;
					}
				}
				sendBufferSize = value;
			}
		}

		internal int GetSendBufferSize() {
			int res = sendBufferSize;
			return res;
		}

		internal void SetLocalHost(String value) {
			lock (ho) {
				if (socket != null) {
					throw new ipw50ax(2119);	// must not be active
				}
				localHost = value != null ? value : "";
				if (localHost.Length == 0) {
					throw new ipw50ax(1118);  // invalid local address
				}
			}
		}

		internal String GetLocalHost() {
			String res;
			lock (ho) {
				if (socket != null) {
					res = ((IPEndPoint) socket.LocalEndPoint).Address.ToString();
				}
				else {
					res = localHost;
				}
			}
			return res;
		}

		internal void SetLocalPort(int value) {
			lock (ho) {
				if (socket != null) {
					throw new ipw50ax(2106);  // must not be active
				}
				localPort = value;
			}
		}

		internal int GetLocalPort() {
			int res;
			lock (ho) {
				if (socket != null) {
					res = ((IPEndPoint) socket.LocalEndPoint).Port;
				}
				else {
					res = localPort;
				}
			}
			return res;
		}

		/// <summary>
		/// Refused with 114 only when active and connected. Any earlier resolution is discarded: an
		/// empty value leaves the address unset, a literal IP is parsed at once, and a name is
		/// resolved asynchronously while this call waits until OnResolved sets remoteAddress or
		/// stores a failure in hp.
		/// </summary>
		internal void SetRemoteHost(String value) {
			lock (ho) {
				if (socket != null && connected) {
					throw new ipw50ax(114);  // must not be locked to the remote host
				}

				resolveStamp++;		// set resolve timestamp

				remoteAddress = null;		// resolved remote address
				remoteEndPoint = null;		// resolved remote EndPoint

				remoteHost = value != null ? value : "";	// pre-resolved remote address

				if (remoteHost.Length == 0) {
					return;		// allow lazy resolve
				}

				try {
					remoteAddress = IPAddress.Parse(remoteHost);
					return;
				} catch (FormatException) { }	// failed to parse, so it must be a domain name

				hp = null;
				Dns.BeginResolve(remoteHost, resolveCallback, resolveStamp);

				while (remoteAddress == null && hp == null) {	// remoteAddress will also be assigned by OnResolved()
					ab(100);
				}
			}
		}


		internal void OnResolved(IAsyncResult iar) {	// AsyncCallback for Dns.BeginResolve (may not be on the main thread!)
			lock (ho) {
				if (!resolveStamp.Equals(iar.AsyncState)) {
					return;				// older async resolves may still be outstanding
				}
				try {
					// Uses the first resolved address and replaces remoteHost with its text, so
					// GetRemoteHost returns the address rather than the name from then on.
					remoteAddress = Dns.EndResolve(iar).AddressList[0];
					remoteHost = remoteAddress.ToString();
					if (socket != null && remoteHost.Equals("255.255.255.255")) {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
					}
				} catch (Exception e) {
					// The failure is kept in hp, so the wait loop in SetRemoteHost ends.
					hp = new ipw50ax(e);
				}
				ipw50b.a(ho);
			}
		}

		internal String GetRemoteHost() {		// of the remote host or destination EP
			String res = remoteHost;
			return res;
		}

		internal void SetRemotePort(int value) {
			lock (ho) {
				if (socket != null && connected) {
					throw new ipw50ax(114);  // must not be locked to the remote host
				}

				remoteEndPoint = null;
				remotePort = value;		// pre-set remote port
			}
		}

		internal int GetRemotePort() {
			int res = remotePort;
			return res;
		}

		public virtual void FireDataIn(byte[] data, ipw50v sourceAddress, int sourcePort) {
			if (parent != null) {
				parent.a(data,sourceAddress,sourcePort);
			}
		}

		public virtual void FireError(ipw50ax error) {
			if (parent != null) {
				parent.a(error.b(),ipw50v.a(error.Message));
			}
		}

		/// <summary>
		/// OnReceived holds a received datagram until this flag is true, checking it again on each
		/// pass of its wait loop.
		/// </summary>
		internal void SetAcceptData(bool value) {
			lock (ho) {
				acceptData = value;
				ipw50b.a(ho);
			}
		}

		internal bool GetAcceptData() {
			bool res = acceptData;
			return res;
		}

		/// <summary>
		/// The socket itself is passed as state, so OnReceived can tell whether the completion
		/// still belongs to the current socket.
		/// </summary>
		private void BeginReceive() {
			/* async receive call */
			try {
				receiveEndPoint = new IPEndPoint(IPAddress.Any, 0);
				socket.BeginReceiveFrom(inputBuffer, 0, inputBufferSize, SocketFlags.None, ref receiveEndPoint, receiveCallback, socket);
			} catch (IOException ie) {
				FireError(new ipw50ax(ie));
			}
		}

		/// <summary>
		/// Only count bytes are copied out of inputBuffer, because the next receive reuses the same
		/// array. A new receive follows each datagram unless the socket changed while waiting or
		/// during FireDataIn.
		/// </summary>
		private void OnReceived(IAsyncResult iar) {
			int count;
			byte[] data;

			lock (ho) { // async callback
				if (iar.AsyncState != socket) {
					return;		// socket may already have been recycled or closed
				}
				try {
					count = socket.EndReceiveFrom(iar, ref receiveEndPoint);
					while (!acceptData) {
						ab(100);
						if (iar.AsyncState != socket) {
							return;		// socket may already have been recycled or closed
						}
					}
					data = new byte[count];
					Array.Copy(inputBuffer,0,data,0,count);
					FireDataIn(data, ipw50v.a(((IPEndPoint) receiveEndPoint).Address.ToString()), ((IPEndPoint) receiveEndPoint).Port);
					if (iar.AsyncState != socket) {
						return;		// socket may already have been recycled or closed
					}
				} catch (SocketException) {
					// trap "buffer too small" errors, only need to catch the first amount of the data that fits
				}
				// Also reached after a SocketException, so one failed receive does not end the
				// loop.
				BeginReceive();
			}
		}
	}
}
