/*
 * Wraps a UDP datagram socket whose settings can be read and written by name, and can be
 * activated, used to send, and kept receiving. Activation creates, binds, configures and
 * optionally connects a socket, or adopts one supplied by the caller, then starts an asynchronous
 * receive that re-arms itself after every datagram. Host names are resolved with asynchronous DNS
 * lookups tagged by a counter, and the caller waits until a callback fills in the address or
 * records an error. State changes take the lock on Y, and callbacks compare their state object
 * with the current socket so that results from a closed or replaced socket are dropped. Subclasses
 * hook in through the virtual io, Yl and FireError methods, and CkJ applies or releases a QoS
 * handle through NSSystem.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Net.NetworkInformation;

using lorrezo;
using nsoftware.Sys.Internal.Public;

namespace lorrezo
{
	//** Class UDPPort
	internal class Ckm : oQi
	{
		private int maxPacketSize = 4096;
		private byte[] receiveBuffer = new byte[4096];
		private string remoteHost = "";
		private string originalRemoteHost = "";
		private int remotePort = 0;
		private string localHost = "";
		private int localPort = 0;
		private bool active = false;
		/// <summary>
		/// The buffer sizes default to 65536 when oea.a() returns less than 6, and to 0 otherwise.
		/// O leaves the OS value alone for any size of 2048 or less.
		/// </summary>
		private int inBufferSize = oea.a() < 6 ? 65536 : 0;
		private int outBufferSize = oea.a() < 6 ? 65536 : 0;
		private bool acceptData = true;
		private bool connectSocket = false;
		private bool dontRoute = false;
		/// <summary>
		/// lot selects IPv6 mode. lou records how it was set: 0 off, 1 on, 2 follow the family of
		/// each parsed or resolved address.
		/// </summary>
		protected bool lot = false;
		protected int lou = 0;
		/// <summary>
		/// Guards sending: r refuses with 135 while this is false, and WaitForWritable sets it
		/// again once the socket becomes writable.
		/// </summary>
		private bool readyToSend = false;
		/// <summary>
		/// Cached TimeToLive value, clamped to 0..255 by t(int) and applied to the socket in O.
		/// </summary>
		protected int low = 0;
		private bool shareLocalPort = false;
		protected bool C = false;
		protected int loy = 0;
		/// <summary>
		/// QoS traffic type code: 0 to 5 for the named types in ub, or any raw number given
		/// instead.
		/// </summary>
		protected short loz = 0;
		protected int lpa = 0;
		/// <summary>
		/// Native QoS handle that uM releases through CkJ.h.
		/// </summary>
		protected nint lpb = IntPtr.Zero;
		protected int lpc = 0;
	    protected bool k = false;
		protected int lpd = 1;
		private AsyncCallback localHostCallback = null;
		private AsyncCallback remoteHostCallback = null;
		private AsyncCallback receiveCallback = null;
		private WaitCallback sendReadyCallback = null;
		/// <summary>
		/// Incremented before each DNS lookup and passed as its AsyncState, so m and se ignore
		/// results from any lookup that is no longer the latest.
		/// </summary>
		private int lookupId = 0;
		/// <summary>
		/// lph is the live socket; lpi and lpj are the local address and endpoint; lpk and lpl are
		/// the remote address and endpoint; lpm is the sender endpoint of the current receive.
		/// </summary>
		protected System.Net.Sockets.Socket lph = null;
		protected System.Net.IPAddress lpi = null;
		protected System.Net.EndPoint lpj = null;
		protected System.Net.IPAddress lpk = null;
		protected System.Net.EndPoint lpl = null;
		protected System.Net.EndPoint lpm = null;
		/// <summary>
		/// Filled in only by receives made while captureIPPacketInfo is true.
		/// </summary>
		private IPAddress destinationAddress = null;
		private System.Net.Sockets.AddressFamily addressFamily = AddressFamily.Unknown;
		private bool captureIPPacketInfo = false;
		/// <summary>
		/// When true, sw stores the remote host text without resolving it, and UU resolves it when
		/// the endpoint is first needed.
		/// </summary>
		protected bool lpp = false;
		private nint spareHandle = IntPtr.Zero;

		/// <summary>
		/// Builds each callback delegate once, so every asynchronous begin call reuses the same
		/// instance.
		/// </summary>
		internal Ckm(object owner) : base(owner)
		{
			this.localHostCallback = new AsyncCallback(this.m);
			this.remoteHostCallback = new AsyncCallback(this.se);
			this.receiveCallback = new AsyncCallback(this.ReceiveCompleted);
			this.sendReadyCallback = new WaitCallback(this.WaitForWritable);
		}

		public virtual void Yf()
		{
			K();
		}

		/// <summary>
		/// Restores the defaults of most fields. It does not close lph, and lot, lou, C, k, lpp,
		/// lpd and originalRemoteHost keep their values.
		/// </summary>
		protected internal virtual void K()
		{
			this.maxPacketSize = 4096;
			this.receiveBuffer = new byte[4096];
			this.remoteHost = "";
			this.remotePort = 0;
			this.localHost = "";
			this.localPort = 0;
			this.active = false;
			this.inBufferSize = oea.a() < 6 ? 65536 : 0;
			this.outBufferSize = oea.a() < 6 ? 65536 : 0;
			this.acceptData = true;
			this.connectSocket = false;
			this.dontRoute = false;
			this.lot = false;
			this.readyToSend = false;
			this.low = 0;
			this.shareLocalPort = false;
			this.loy = 0;
			this.loz = 0;
			this.lpa = 0;
			this.lpb = IntPtr.Zero;
			this.lpc = 0;
			this.lookupId = 0;
			this.lph = null;
			this.lpi = null;
			this.lpj = null;
			this.lpk = null;
			this.lpl = null;
			this.lpm = null;
			this.destinationAddress = null;
			this.addressFamily = AddressFamily.Unknown;
			this.captureIPPacketInfo = false;
		}

		/// <summary>
		/// Releases the QoS handle only when oeV.V() returns true and a handle was opened.
		/// </summary>
		public override void uM(bool disposing)
		{
			base.uM(disposing);
			if (oeV.V() && this.lpb != IntPtr.Zero)
				CkJ.h(ref this.lpb);
		}

		/// <summary>
		/// Looks up the property by name. When prop.I() is true the call is a read and returns the
		/// value as text; otherwise it writes the value and returns "". Names not matched here go
		/// to base.ub.
		/// </summary>
		protected internal override string ub(oei prop)
		{
			if (prop.e("MaxPacketSize") || prop.e("MaxMessageSize"))
			{
				if (prop.I())
					return UH().ToString();
				this.I(prop.e());
				return "";
			}
			if (prop.e("InBufferSize"))
			{
				if (prop.I())
					return UM().ToString();
				this.y(prop.e());
				return "";
			}
			if (prop.e("OutBufferSize"))
			{
				if (prop.I())
					return Uf().ToString();
				this.K(prop.e());
				return "";
			}
			if (prop.e("AbsoluteTimeout"))
			{
				if (prop.I())
					return F().ToString();
				this.N(prop.y());
				return "";
			}
			// A write to TimeToLive falls through to the final return "".
			if (prop.e("TimeToLive"))
			{
				if (prop.I())
					return t().ToString();
				t(prop.e());				
			}
			else if (prop.e("QOSFlags"))
			{
				if (prop.I())
					return a().ToString();
				Q(prop.e());
				return "";
			}
			else if (prop.e("ShareLocalPort"))
			{
				if (prop.I())
					return Ua().ToString();
				this.J(prop.y());
				return "";
			}
			else if (prop.e("SocketHandle"))
			{
				if (prop.I())
					return U()?.ToString() ?? "";
				s(prop.L());
				return "";
			}
			else if (prop.e("UseIPv6"))
			{
				if (prop.I())
					return lot.ToString();
				// "2" turns on automatic mode, in which lot is later set from the family of each
				// address that is parsed or resolved. Any other value is read as a boolean into
				// both lot and lou.
				if (prop.L().Trim().Equals("2"))
				{
					this.lot = true;
					this.lou = 2;
				}
				else
				{
					this.lot = prop.y();
					this.lou = lot ? 1 : 0;
				}
			}
			else if (prop.e("QOSTrafficType"))
			{
				if (prop.I())
					return loz.ToString();
				// Throws 702 when oeV.V() returns false.
				if (!oeV.V())
					throw new oeJ(702, "QOSTrafficType is not supported on this operating system.");
				// Names are matched through oeu.gT and mapped to 0..5; any other text is read as a
				// number through prop.e().
				if (oeu.gT(prop.L(), "BestEffort"))
					loz = 0;
				else if (oeu.gT(prop.L(), "Background"))
					loz = 1;
				else if (oeu.gT(prop.L(), "ExcellentEffort"))
					loz = 2;
				else if (oeu.gT(prop.L(), "AudioVideo"))
					loz = 3;
				else if (oeu.gT(prop.L(), "Voice"))
					loz = 4;
				else if (oeu.gT(prop.L(), "Control"))
					loz = 5;
				else
					loz = (short)prop.e();
			}
			else if (prop.e("CaptureIPPacketInfo"))
			{
				if (prop.I())
					return captureIPPacketInfo ? "True" : "False";
				captureIPPacketInfo = prop.y();
			}
			else if (prop.e("DestinationAddress"))
			{
				// Read-only: a write is accepted but ignored.
				if (prop.I())
					return (destinationAddress == null) ? "" : destinationAddress.ToString();
			}
			else if (prop.e(CiVf.ujPort_PROP_QOSDSCPVALUE))
			{
				if (prop.I())
					return lpa.ToString();
				if (!oeV.V())
					throw new oeJ(702, "QOSDSCPValue is not supported on this operating system.");
				lpa = prop.e();
			}
			else if (prop.e("LocalHost"))
			{
				if (prop.I())
					return Un();
				X(prop.L());
			}
			else if (prop.e("LocalPort"))
			{
				if (prop.I())
					return (Uw()).ToString();
				this.z(prop.e());
			}
			else if (prop.e("LogLevel"))
			{
				if (prop.I())
					return (bn()).ToString();
				this.ud(prop.e());
			}
			else if (prop.e("AddressFamily"))
			{
				if (prop.I())
					return ((int)this.addressFamily).ToString();
				// Stored as given. A negative value such as AddressFamily.Unknown makes Ut choose
				// the family from lot instead.
				this.addressFamily = (AddressFamily)prop.e();
			}
			else if (prop.e("DontFragment"))
			{
				if (prop.I())
					return C ? "True" : "False";
				C = prop.y();
			}
			else if (prop.e("DelayHostResolution"))
			{
				if (prop.I())
					return lpp ? "True" : "False";
				lpp = prop.y();
			}
			else
			{
				return base.ub(prop);
			}
			return "";
		}

		/// <summary>
		/// Adopts a caller-supplied socket, closing the current one first if active. xY then uses
		/// its endpoints instead of creating and binding a new socket.
		/// </summary>
		internal void s(object socket)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					this.xk();
				}
				this.lph = (System.Net.Sockets.Socket)socket;
			}
		}

		internal object U()
		{
			return this.lph;
		}

		public virtual void e(byte[] data)
		{
			r(data, 0, data.Length);
		}


		/// <summary>
		/// Reads the live value while active and falls back to the cached one if the read fails.
		/// </summary>
		internal virtual int t()
		{
			if (this.active)
			{
				try
				{
					this.low = (int) this.lph.GetSocketOption(this.lph.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress);
				}
				catch
				{
				}
			}
			return this.low;
		}

		internal virtual void t(int timeToLive)
		{
			// Out-of-range values are stored as 255, for example 300 becomes 255 and 64 stays 64.
			// The socket is updated only while active and for a nonzero argument, and a failure
			// throws 700.
			this.low = (timeToLive < 0 || timeToLive > 255) ? 255 : timeToLive;
			if (this.active && (timeToLive != 0))
			{
				try
				{
					this.lph.SetSocketOption(this.lph.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress, timeToLive);
				}
				catch (Exception e)
				{
					string sM = "Could not set TimetoLive: " + oeJ.V(e);
					throw new oeJ(700, sM);
				}
			}
		}

		internal int a()
		{
			if (this.active)
			{
				try
				{
					this.loy = (int) lph.GetSocketOption(this.lph.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
				}
				catch
				{
				}
			}
			return this.loy;
		}

		internal void Q(int flags)
		{
			// The value is cached first, so O can apply it when the socket is next created, even
			// if it cannot be set now.
			this.loy = flags;
			if (this.active)
			{
				try
				{
					this.lph.SetSocketOption(this.lph.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, flags);
				}
				catch (Exception e)
				{
					string sM = "Could not set QOSFlags: " + oeJ.V(e);
					throw new oeJ(700, sM);
				}
			}
		}	

		/// <summary>
		/// Runs base.bl and then closes the socket, both under the lock.
		/// </summary>
		internal override void bl()
		{
			lock (this.Y)
			{
				base.bl();
				this.xk();
			}
		}

		public virtual void D() {
            B(true);
        }

		public virtual void B() {
            B(false);
        }

		/// <summary>
		/// Activation throws 104 if already active and otherwise runs xY. Deactivation closes the
		/// socket only if it is active. active is assigned last, so an exception from xY leaves the
		/// control inactive.
		/// </summary>
		public virtual void B(bool activate)
		{
			lock (this.Y)
			{
				if (activate)
				{
					if (this.s())
					{
						throw new oeJ(104, "Control is already Active.");
					}
					this.xY();
				}
				else if (active)
					this.xk();

				active = activate;
			}
		}

		public virtual bool s()
		{
			lock (this.Y)
			{
				return this.active;
			}
		}
		
		/// <summary>
		/// Applies the cached options to a newly bound socket. When a set fails it reads the
		/// socket's actual value back, so the cached fields match the socket. Buffer sizes of 2048
		/// or less are skipped.
		/// </summary>
		protected virtual void O()
		{
			try
			{
				if (this.inBufferSize > 2048)
				{
					lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.inBufferSize);
				}
			}
			catch
			{
				try
				{
					this.inBufferSize = (int) lph.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch
				{
				}
			}

			try
			{
				if (this.outBufferSize > 2048)
				{
					lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.outBufferSize);
				}
			}
			catch
			{
				try
				{
					this.outBufferSize = (int) lph.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch
				{
				}
			}

			try
			{
				if (this.dontRoute)
				{
					lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, this.dontRoute);
				}
			}
			catch
			{
				try
				{
					this.dontRoute = (bool) lph.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute);
				}
				catch
				{
				}
			}
			try
			{
				lph.SetSocketOption(this.lph.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, this.loy);
			}
			catch 
			{
				try
				{
					this.loy = (int)lph.GetSocketOption((this.lot ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP), SocketOptionName.TypeOfService);
				}
				catch
				{
				}
			}

			// If TimeToLive cannot be applied, low is replaced with whatever t() reads from the
			// socket.
			try
			{
				this.t(this.low);
			}
			catch
			{
				this.low = this.t();
			}
			// Keeps SO_BROADCAST in step with UK(), which is true only when the remote address is
			// IPAddress.Broadcast.
			bool isB = (int)lph.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0 ? true : false;
			if(isB != UK())
				lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, UK() ? 1 : 0);
		}

		
		/// <summary>
		/// Returns false here. A subclass can return true to make xY bind IPv6 sockets to the
		/// link-local address chosen by I().
		/// </summary>
		protected virtual bool c()
		{
			return false;
		}

		/// <summary>
		/// Chooses a local IPv6 address from the list that Cwu.s(true) returns. If the remote
		/// address has a scope ID above 0, it takes the first address with the same scope.
		/// Otherwise it takes the first address whose text starts with "f", skipping loopback and
		/// addresses starting with fe80::5efe. It throws 118 when nothing matches.
		/// </summary>
		protected System.Net.IPAddress I()
		{
			long scopeID = this.lpk == null ? 0 : this.lpk.ScopeId;
			ArrayList addresses = Cwu.s(true);
			if (scopeID > 0)
			{
				for (int i = 0; i < addresses.Count; i++)
				{
					IPAddress ip = (IPAddress) addresses[i];
					if (scopeID == ip.ScopeId)
					{
						return ip;
					}
				}
			}
			else
			{
				//if no scopeID is specified, or the host is not a real ipv6 linklocal address, default to this...
				for (int i = 0; i < addresses.Count; i++)
				{
					IPAddress ip = (IPAddress) addresses[i];
					string ipStr = ip.ToString();
					if (!ipStr.StartsWith("f", StringComparison.Ordinal))
						continue; //not a real ipv6 linklocal addesss
					if (ipStr.EndsWith("::1", StringComparison.Ordinal) || ipStr.IndexOf("::1%", StringComparison.Ordinal) > -1)
						continue;//this loopback address, do not accept
					if (ipStr.StartsWith("fe80::5efe", StringComparison.Ordinal))
						continue; //Teredo client, do not accept
					return ip;
				}
			}
			string sM = "Could not find a valid IPv6 link local address.";
			throw new oeJ(118, sM);
		}	

		protected virtual bool Q()
		{
			return true;
		}

        protected bool UK()
        {
            return this.lpk == IPAddress.Broadcast;
        }

        /// <summary>
        /// Builds the remote endpoint on demand and caches it until ss, sw or st clears it. It
        /// throws 102 when no address is known and 116 when the port is 0.
        /// </summary>
        protected virtual void UU()
        {
            if (this.lpl == null)
            {
				if (this.lpp)
				{
					//resolve DelayResolution 
					this.ss(this.remoteHost);
				}

                if (this.lpk == null)
                {
                    throw new oeJ(102, "The RemoteHost address is invalid.");
                }
                if (this.remotePort == 0)
                {
                    string msg = "RemotePort can't be zero. Please specify a valid service port number.";
                    throw new oeJ(116, msg);
                }
                this.lpl = new IPEndPoint(this.lpk, this.remotePort);
            }
        }

		/// <summary>
		/// Returns "" in IPv6 mode and the machine's host name otherwise. It is the default
		/// LocalHost for binding and the LocalHost reported while inactive.
		/// </summary>
		protected virtual string xb()
		{
			if (lot) //V6
				return "";
			else
				return System.Net.Dns.GetHostName();
		}

        /// <summary>
        /// An explicit AddressFamily of 0 or more wins. Otherwise lot selects IPv6 or IPv4.
        /// </summary>
        protected virtual AddressFamily Ut()
        {
            if ((int)addressFamily >= 0)
                return this.addressFamily;
            else if (lot)
            {
                return AddressFamily.InterNetworkV6;
            }
            else
                return System.Net.Sockets.AddressFamily.InterNetwork;
        }

        protected virtual SocketType Up()
        {
            return System.Net.Sockets.SocketType.Dgram;
        }

        protected virtual System.Net.Sockets.ProtocolType UG()
        {
            return System.Net.Sockets.ProtocolType.Udp;
        }

        /// <summary>
        /// Either creates, configures and binds a new socket, or adopts the endpoints of a socket
        /// set through s. In both cases it then switches to non-blocking mode, allocates a fresh
        /// receive buffer of maxPacketSize bytes, starts receiving, and allows sending. Any
        /// exception closes the socket and is rethrown wrapped in oeJ.
        /// </summary>
        protected virtual void xY()
		{
			try
			{
                if (this.lph == null)//if socket is null, assume we are not wrapping an existing handle provided by the user
                {
					{
						this.lph = new Socket(this.Ut(), Up(), UG());
					}
					// When k is true and the socket would be ICMPv6, it is created again with
					// ProtocolType.IP.
					if (Ut() == AddressFamily.InterNetworkV6 && UG() == System.Net.Sockets.ProtocolType.IcmpV6 && k)
					{
						this.lph = new Socket(this.Ut(), Up(), System.Net.Sockets.ProtocolType.IP);
					}
                    // ReuseAddress and DontFragment are set here because they have to be in place
                    // before Bind.
                    if (this.shareLocalPort)
                    {
                        this.lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    }
					if (C)
					{
						this.lph.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DontFragment, 1);
					}

					if(this.k)
					{
						// Needed for SocketType.Raw sockets to capture ICMP traffic (Received messages)
						lph.SetSocketOption(Ut() == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.AcceptConnection, 1);
					}

                    // With no LocalHost given, a loopback remote host makes the socket bind to the
                    // matching loopback address. Otherwise it binds to the address of xb(), which
                    // F resolves.
                    if (this.lpi == null)
                    {
                        if (localHost.Length == 0)
                        {
                            if (remoteHost.Equals("127.0.0.1") || remoteHost.Equals("localhost"))
                                this.X("127.0.0.1");
							else if (lot && (remoteHost.Equals("::1") || remoteHost.Equals("0:0:0:0:0:0:0:1")))
								this.X("::1");
                            else
                                this.X(this.xb());
                        }
					}
					// Still unset, for example because xb() returned "" in IPv6 mode: it binds to
					// the wildcard address, or to a link-local one when c() allows it.
					if (this.lpi == null)
					{
						if (lot)
						{
							if (c())
							{
								lpi = this.I();
							}
							else
							{
								lpi = System.Net.IPAddress.IPv6Any;
							}
						}
						else
						{
							lpi = System.Net.IPAddress.Any;
						}
					}
					// A localPort of 0 lets the OS pick a port, and Uw reports the real one while
					// active.
					this.lpj = new IPEndPoint(lpi, localPort);
				
					this.lph.Bind(this.lpj);
					this.O();

                    // Connecting needs the remote endpoint, so UU may throw 102 or 116 here, and
                    // the catch below then closes the socket.
                    if (connectSocket)
                    {
                        UU();
						lph.Connect(lpl);
                    }
				}
				else
				{
					// An adopted socket is not bound or configured, and its existing endpoints are
					// taken as they are.
					this.lpj = this.lph.LocalEndPoint;
					this.lpl = this.lph.RemoteEndPoint;
				}

				// Non-blocking mode lets SendTo fail with code 10035, which r turns into a
				// deferred wait for writability.
				this.lph.Blocking = false;
				this.lpm = null;
				this.receiveBuffer = new byte[maxPacketSize];
                Uv();
				this.readyToSend = true;
			}
			catch (Exception e)
			{
				xk();
				throw new oeJ(e);
			}
		}

		/// <summary>
		/// Shutdown and Close errors are ignored. Setting lph to null makes pending receive and
		/// send-ready callbacks see a different socket and return.
		/// </summary>
		protected virtual void xk()
		{
		    if (lph != null)
		    {
		        try
		        {
		            lph.Shutdown(SocketShutdown.Both);
		        }
		        catch
		        {
		        }
		        try
		        {
		            lph.Close();
		        }
		        catch
		        {
		        }
            }
			
            lph = null;
            readyToSend = false;
		}
		
		/// <summary>
		/// Can only be changed while inactive, otherwise it throws 117. It takes effect at the next
		/// activation.
		/// </summary>
		internal void c(bool connect)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					throw new oeJ(117, "Cannot change the property while control is Active.");
				}
				this.connectSocket = connect;
			}
		}

		internal bool UE()
		{
			return this.connectSocket;
		}

		internal void I(int size)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					throw new oeJ(112, "Cannot change the MaxPacketSize while control is Active.");
				}
				this.maxPacketSize = size;
			}
		}

		internal int UH()
		{
			return this.maxPacketSize;
		}

		//Sends a datagram to the remote endpoint.
		public virtual void r(byte[] data, int offset, int length)
		{			
			// A null array or zero length returns without error or sending anything.
			if ((data == null) || (length == 0))
			{
				return;
			}

			lock (this.Y)
			{
				// The readyToSend check comes before the active check, so a send during a pending
				// wait for writability fails with 135.
				if (!readyToSend)
				{
					throw new oeJ(135, "Operation would block.");
				}

				if (!this.active)
				{
					throw new oeJ(109, "Control must be Active for this operation.");
				}
				try
				{
					// readyToSend is cleared during the send. On 10035 it stays cleared and
					// WaitForWritable is queued with the current socket. Any other error restores
					// it before rethrowing.
					this.readyToSend = false;
					this.UU();
					lph.SendTo(data, offset, length, System.Net.Sockets.SocketFlags.None, this.lpl);
					base.K(length);
					this.readyToSend = true;
				}
				catch (Exception e)
				{
					if ((e is System.Net.Sockets.SocketException) && (oeJ.W(e) == 10035))
					{
						ThreadPool.QueueUserWorkItem(sendReadyCallback, lph);
						throw new oeJ(135, "Operation would block.");
					}
					else
					{
						this.readyToSend = true;
						throw new oeJ(e);
					}
				}
			}
		}

		/// <summary>
		/// Runs on the thread pool after a blocked send. It polls for writability in 10 ms steps,
		/// calling uE(1) after each poll. Under the lock it then checks the socket is unchanged,
		/// reopens sending, calls the Yl hook with its errors ignored, and calls oen.s(Y).
		/// </summary>
		private void WaitForWritable(object state)
		{
			// Exits if the socket was closed or replaced after this wait was queued.
			if ((lph == null) || !(state == lph))
				return;
			while (!readyToSend)
			{
				try
				{
					readyToSend = lph.Poll(10000, SelectMode.SelectWrite);
					this.uE(1);
				}
				catch
				{
				}				
			}

			lock (this.Y)
			{
				if (state != this.lph)
					return;
				this.readyToSend = true;
				try
				{
					this.Yl();
				}
				catch
				{
				}
				oen.s(this.Y);
			}
		}

		/// <summary>
		/// Same as e, except that a null or empty array returns instead of being passed to r.
		/// </summary>
		public virtual void L(byte[] data)
		{
			if ((data == null) || (data.Length == 0))
			{
				return;
			}
			r(data, 0, data.Length);
		}		

		public bool Ua()
		{
			return this.shareLocalPort;
		}

		public void J(bool share)
		{
			this.shareLocalPort = share;
		}
		
		public override int bn()
		{
			return this.lpd;
		}
		
		public override void ud(int level)
		{
			this.lpd = level;
		} 

		/// <summary>
		/// While active and above 2048 bytes, the size is applied to the socket at once, and a
		/// failure throws 700 without changing the cached value. Otherwise it is only cached for O.
		/// </summary>
		internal void y(int size)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					try
					{
						if (size > 2048)
						{
							lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
						}
					}
					catch (Exception e)
					{
						string sM = "Could not set InBufferSize: " + oeJ.V(e);
						throw new oeJ(700, sM);
					}
				}
				this.inBufferSize = size;
			}
		}

		internal int UM()
		{
			return this.inBufferSize;
		}

		/// <summary>
		/// The counterpart of y for the send buffer, with the same 2048 threshold and error 700.
		/// </summary>
		internal void K(int size)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					try
					{
						if (size > 2048)
						{
							lph.SetSocketOption(SocketOptionLevel.Udp, SocketOptionName.SendBuffer, size);
						}
					}
					catch (Exception e)
					{
						string sM = "Could not set OutBufferSize: " + oeJ.V(e);
						throw new oeJ(700, sM);
					}
				}
				this.outBufferSize = size;
			}
		}

		internal int Uf()
		{
			return this.outBufferSize;
		}

		internal void X(string host)
		{
			F(host);
		}

		/// <summary>
		/// Throws 107 while active. A new lookupId makes callbacks from earlier lookups stale. An
		/// empty host clears the local address, so xY chooses one. A literal IP is used directly,
		/// and in automatic mode it also sets lot. A name starts a DNS lookup, and the method loops
		/// on uE(100) until m sets lpi.
		/// </summary>
		internal void F(string host)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					throw new oeJ(107, "Cannot change the LocalHost while control is Active.");
				}
				this.lookupId++;
				this.lpi = null;
				this.lpj = null;
				this.localHost = (host == null) ? "" : host;
				if (this.localHost.Length == 0)
				{
					return;
				}
				if (System.Net.IPAddress.TryParse(host, out lpi))
				{
					if (lou == 2)
						lot = lpi.AddressFamily == AddressFamily.InterNetworkV6;
					return;
				}
				bC();
				lock (this.Y)
				{
					System.Net.Dns.BeginGetHostEntry(this.localHost, this.localHostCallback, this.lookupId);
					while (this.lpi == null)
					{
						this.uE(100);
					}
				}
			}
		}

		/// <summary>
		/// Handles the local-host DNS result. A stale lookupId is ignored. Success stores the
		/// address, and failure stores the exception in R. oen.s(Y) is called either way.
		/// </summary>
		internal void m(IAsyncResult result)
		{
			lock (this.Y)
			{
				if (!lookupId.Equals(result.AsyncState))
				{
					return;
				}
				try
				{
					System.Net.IPHostEntry lookup = System.Net.Dns.EndGetHostEntry(result);
					this.SetLocalAddress(lookup);
				}
				catch (Exception e)
				{
					this.R = new oeJ(e);
				}
				oen.s(this.Y);
			}
		}

		private void SetLocalAddress(System.Net.IPHostEntry entry)
		{
			this.lpi = entry.AddressList[0];
			//Set IPv6 address if present (Prefer IPv6 address if required)
			for (int i = 0; i < entry.AddressList.Length; i++)
			{
				if (entry.AddressList[i].AddressFamily == (lot ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
				{
					this.lpi = entry.AddressList[i];
					break;
				}
			}
			// The numeric address replaces the host name text, so later reads show what was
			// actually resolved.
			if(lou == 2) lot = lpi.AddressFamily == AddressFamily.InterNetworkV6;
			this.localHost = this.lpi.ToString();
		}

		/// <summary>
		/// While active it returns the bound address. Otherwise it returns xb() rather than the
		/// stored LocalHost.
		/// </summary>
		internal string Un()
		{
			lock (this.Y)
			{
				if (this.active && this.lph != null)
				{
					return ((System.Net.IPEndPoint)this.lph.LocalEndPoint).Address.ToString();
				}
				else
				{
					return this.xb();
				}
			}
		}

		/// <summary>
		/// Throws 106 while active. Clearing lpj makes the next activation build a new endpoint.
		/// </summary>
		internal void z(int port)
		{
			lock (this.Y)
			{
				if (this.active)
				{
					throw new oeJ(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
				this.lpj = null;
				this.localPort = port;
			}
		}

		internal int Uw()
		{
			lock (this.Y)
			{
				if (this.active)
				{
					// While active it returns the port actually bound, which matters when
					// localPort was 0.
					return ((IPEndPoint)this.lph.LocalEndPoint).Port;
				}

				return this.localPort;
			}
		}

		/// <summary>
		/// Resolves the stored remote host text now, for example one saved by sw while resolution
		/// was delayed.
		/// </summary>
		public void UY()
		{
			this.ss(this.remoteHost);
		}

		/// <summary>
		/// With delayed resolution only the text is stored and the cached address and endpoint are
		/// cleared. Otherwise the name is resolved through ss at once.
		/// </summary>
		public virtual void sw(string host)
		{
			if (this.lpp)
			{
				//delayed Resolution
				this.remoteHost = (host == null) ? "" : host;
				this.lpk = null;
				this.lpl = null;
			}
			else
			{
				//Name resolution immediately
				this.ss(host);
			}
		}

		/// <summary>
		/// Throws 101 only when active and connected, so an active but unconnected socket can be
		/// pointed at a new host. It clears the cached address and endpoint, keeps the caller's
		/// text in originalRemoteHost, and turns SO_BROADCAST off before re-enabling it only for
		/// 255.255.255.255.
		/// </summary>
		public virtual void ss(string host)
		{
			lock (this.Y)
			{
				if (active && connectSocket)
				{
					//if socket is mapped to a real OS socket, throw exception. else, allow user to set for initial connection [connect()]
					throw new oeJ(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
				this.lookupId++;
				this.lpk = null;
				this.lpl = null;
				this.remoteHost = (host == null) ? "" : host;
				this.originalRemoteHost = this.remoteHost;
				if (this.remoteHost.Length == 0)
				{
					return;
				}
				int paramBool;
				if (lph != null)
				{
					paramBool = (int)lph.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
					if (paramBool != 0)
						lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);
				}
                if (host.Equals("255.255.255.255")) //Socket level broadcast
                {
                    this.lpk = IPAddress.Broadcast;
					if (lph != null)
					{
						paramBool = (int)lph.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
						if (paramBool != 1)
							lph.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
					}     
					return;
                }

				// A literal IP needs no lookup. In automatic mode it also sets lot and drops a
				// local address of the other family, so xY chooses a matching one.
				if (IPAddress.TryParse(remoteHost, out lpk))
				{
					if (lou == 2)
					{
						lot = lpk.AddressFamily == AddressFamily.InterNetworkV6;
						if (lpi != null && lpi.AddressFamily != lpk.AddressFamily)
							lpi = null;
					}	
					return;
                }

                // R is cleared so the wait below ends only on an address or on an error from this
                // lookup.
                R = null;
				System.Net.Dns.BeginGetHostEntry(this.remoteHost, this.remoteHostCallback, this.lookupId);
				while (lpk == null && R == null)
				{
					uE(100);
				}
			}
        }

		/// <summary>
		/// Handles the remote-host DNS result with the same stale check and error capture into R as
		/// m.
		/// </summary>
		internal void se(IAsyncResult result)
		{
			lock (this.Y)
			{
				if (!lookupId.Equals(result.AsyncState))
				{
					return;
				}
				try
				{
					System.Net.IPHostEntry lookup = System.Net.Dns.EndGetHostEntry(result);
					this.SetRemoteAddress(lookup);
				}
				catch (Exception e)
				{
					this.R = new oeJ(e);
				}
				oen.s(this.Y);
			}
		}

		/// <summary>
		/// Unlike SetLocalAddress, it accepts only addresses of the preferred family. If lot is
		/// true and only IPv4 answers come back, lpk stays null and the method throws 102, which se
		/// stores in R. The numeric address then replaces remoteHost, while originalRemoteHost
		/// keeps the name.
		/// </summary>
		private void SetRemoteAddress(System.Net.IPHostEntry entry)
		{
			//Set IPv6 address if IPv6 address is present
			for (int i = 0; i < entry.AddressList.Length; i++)
			{
				if (entry.AddressList[i].AddressFamily == (lot ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
				{
					this.lpk = entry.AddressList[i];
					break;
				}
			}
			if (lou == 2 && lpk != null)
			{
				lot = lpk.AddressFamily == AddressFamily.InterNetworkV6;
				if (lpi != null && lpi.AddressFamily != lpk.AddressFamily)
					lpi = null;
			}
			if (this.lpk == null)
			{
				throw new oeJ(102, (lot ? "IPv6 address" : "Address")
					+ " not found for specified host.");
			}
			this.remoteHost = this.lpk.ToString();
		}

		internal string Ux()
		{
			return this.remoteHost;
		}

		internal string UD()
		{
			return this.originalRemoteHost;
		}

		/// <summary>
		/// Returns the address in lpm when it is set, which during io is the sender of the current
		/// datagram, and remoteHost when it is null.
		/// </summary>
		public string Ul()
		{
			return (lpm != null) ? ((IPEndPoint)lpm).Address.ToString() : this.remoteHost;
		}

		/// <summary>
		/// Throws 100 only when active and connected. Otherwise it clears the cached endpoint so
		/// the next send uses the new port.
		/// </summary>
		internal void st(int port)
		{
			lock (this.Y)
			{
				if (this.active && this.connectSocket)
				{
					//if socket is mapped to a real OS socket, throw exception. else, allow user to set for later connection [connect()]
					throw new oeJ(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
				else
				{
					this.lpl = null;
				}
				this.remotePort = port;
			}
		}

		internal int UB()
		{
			return remotePort;
		}

		public virtual void Us()
		{
			this.sQ(false);
		}
		
		public virtual void UO()
		{
			this.sQ(true);
		}

		/// <summary>
		/// ReceiveCompleted holds a finished datagram while acceptData is false, checking again
		/// through oen.r(Y, 100). oen.s(Y) is called after every change.
		/// </summary>
		public virtual void sQ(bool accept)
		{
			lock (this.Y)
			{
				this.acceptData = accept;
				oen.s(this.Y);
			}
		}

		public virtual bool Uc()
		{
			return this.UR();
		}

		public virtual bool UR()
		{
			return this.acceptData;
		}

		/// <summary>
		/// Starts one asynchronous receive into receiveBuffer, with the socket as AsyncState and a
		/// fresh wildcard sender endpoint of the current family. ReceiveMessageFrom is used when
		/// captureIPPacketInfo is true, so that the destination address is available. If the begin
		/// call throws, the error goes to FireError and the call is retried until it succeeds or
		/// lph becomes null.
		/// </summary>
		internal void Uv()
		{
			bool isContinue = false;
			while (lph != null && !isContinue)
			{
				try
				{
					if (lot)
					{
						lpm = new IPEndPoint(IPAddress.IPv6Any, 0);
					}
					else
					{
						lpm = new IPEndPoint(IPAddress.Any, 0);
					}
					if (this.captureIPPacketInfo){
						lph.BeginReceiveMessageFrom(receiveBuffer, 0, maxPacketSize, System.Net.Sockets.SocketFlags.None, ref lpm, receiveCallback, lph);
					}else{
						lph.BeginReceiveFrom(receiveBuffer, 0, maxPacketSize, System.Net.Sockets.SocketFlags.None, ref lpm, receiveCallback, lph);
					}
					isContinue = true;
				}
				catch (Exception se)
				{
					oeJ e = new oeJ(se);
					this.FireError(e.V(), e.W());
				}
			}
		}
	

		/// <summary>
		/// Completes a receive for the current socket only. It waits while data is paused, copies
		/// the datagram, passes it to io with the sender's host and port, and then calls Uv to
		/// re-arm. Socket errors 10035 and 10038 are ignored, 10054 is reported as unreachable,
		/// other socket errors are reported with their message, and other exceptions are dropped.
		/// The receive is re-armed in every case except a stale or replaced socket.
		/// </summary>
		private void ReceiveCompleted(IAsyncResult result)
		{
			lock (this.Y)
			{
				if (result.AsyncState != lph)
				{
					return;
				}
				try
				{
					int received = 0;
					if(this.captureIPPacketInfo)
					{
						System.Net.Sockets.SocketFlags sf = SocketFlags.None;
						System.Net.Sockets.IPPacketInformation msgInformation;
						received = lph.EndReceiveMessageFrom(result, ref sf, ref lpm, out msgInformation);
						destinationAddress = msgInformation.Address;
					}
					else{
						received = lph.EndReceiveFrom(result, ref lpm);
					}

					while (!acceptData)
					{
						oen.r(this.Y, 100);//Sleep until we are allowed to receive again.
						if (result.AsyncState != lph) //we may have been closed or reset while we were waiting.
						{
							return; //we should return before we update the known state of our component's properties, buffers
						}
					}
					// Only the received bytes are copied, for example 120 out of a 4096-byte
					// buffer, so io gets its own array while the buffer is reused.
					byte[] bytes = new byte[received];
					Array.Copy(receiveBuffer, 0, bytes, 0, received);
					base.K(received);

		
					IPEndPoint endpoint = (IPEndPoint)lpm;
					string senderHost = endpoint.Address.ToString();
					int senderPort = endpoint.Port;
					this.io(bytes, senderHost, senderPort);
					if (result.AsyncState != lph) //we may have been closed or reset while we were waiting.
					{
						return; //we should return before we update the known state of our component's properties, buffers
					}
				}
				catch (Exception e)
				{
					if (e is System.Net.Sockets.SocketException)
					{
						int se = ((System.Net.Sockets.SocketException) e).ErrorCode;
						if ((se != 10035) && (se != 10038))
						{
							if (se == 10054)
							{
								this.V(se,"Destination unreachable (service unavailable?).");
							}
							else
							{
								this.V(se, "Winsock error in recv(): " + e.Message);
							}
						}
					}
				}

				Uv();
			}
		}

		/// <summary>
		/// Forwards to FireError, which does nothing here unless a subclass overrides it.
		/// </summary>
		public virtual void V(int code, string description)
		{
			this.FireError(code, description);
		}

		/// <summary>
		/// Receives each datagram with its sender's host and port. It is empty here, for subclasses
		/// to override.
		/// </summary>
		public virtual void io(byte[] data, string host, int port)
		{
		}

		public virtual void Yl()
		{
		}
		
		public override void FireError(int code, string description)
		{
		}
		
	}

	//** Class CUIR
	sealed class CkJ
	{
		/// <summary>
		/// Calls NSSystem.UpdateQOS only when a traffic type or DSCP value is set. When both are 0,
		/// the handle and flow id stay untouched.
		/// </summary>
		public static void M(Socket socket, Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int dscpValue)
		{
			if (trafficType != 0 || dscpValue != 0)
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
		}

		/// <summary>
		/// Closes a nonzero handle and resets it to zero, so repeated calls do nothing.
		/// </summary>
		public static void h(ref nint handle)
		{
			if (handle != IntPtr.Zero)
			{
				NSSystem.QOSCloseHandle(handle);
				handle = IntPtr.Zero;
			}
		}
	}
}
