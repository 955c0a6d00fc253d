/*
 * Runs a TCP listening server that puts each accepted socket into a fixed array of connection
 * objects indexed by connection id. The same object holds the TLS settings that those connections
 * read back through its ips61ci members. Listening starts with d(true), which sizes the array if
 * needed, latches adg into adh and binds; OnAccept then hands each socket to TryAddConnection and
 * re-arms the accept. Each ips61c3 reports its lifecycle to the server by id; the server forwards
 * these reports to the event sink, updates acs and clears finished slots, all under lock(base.t).
 * ips61v wraps a Socket, sending Begin/End calls either to the Socket or to a background thread
 * per operation whose outcome is kept in ips61ff, ips61cg or ips61d1.
 */
using System;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	/// <summary>
	/// Keeps one listener socket plus the connection slots; connection-level calls take an id,
	/// check it with CheckConnectionIndex and forward to the ips61c3 in that slot.
	/// </summary>
	internal class ips61cs : ips61bf, ips61ci, ips61dd, ips61aq {
		/// <summary>
		/// Receives accept, connect, data, disconnect and error notifications; it stays null when
		/// the owner given to the constructor is not an ips61b2, and then those notifications are
		/// dropped.
		/// </summary>
		private ips61b2 eventSink;
		private Socket listener;
		/// <summary>
		/// Connection slots indexed by id; null until f(int) or d(true) allocates them, and they
		/// can be allocated only once.
		/// </summary>
		internal ips61c3[] aci;
		private int localPort;
		/// <summary>
		/// Count of connections whose connect step finished without error; ips61c3.c raises it,
		/// ips61c3.b lowers it and m() resets it to 0.
		/// </summary>
		internal int acs;
		internal bool acu;
		/// <summary>
		/// Native certificate context held by this object: a(object) duplicates the handle it is
		/// given and frees the previous context before replacing it.
		/// </summary>
		internal unsafe ips61b3* acz;
		internal int adc;
		/// <summary>
		/// Empty means bind to all interfaces, and f() then reports the machine's host name.
		/// </summary>
		private ips61n localHost = ips61n.a("");
		private int inBufferSize = 2048;
		private int outBufferSize = 2048;
		private int maxLineLength = 2048;
		private bool connectionFlag = true;
		private bool secondaryConnectionFlag = false;
		private int backlog = 100;
		/// <summary>
		/// Slot where TryAddConnection starts its search; because the search starts at 1 and wraps
		/// to 1, slot 0 is never handed out.
		/// </summary>
		private int nextSlot = 1;
		internal bool act = false;
		/// <summary>
		/// Certificate subject; a(object) fills it from the held certificate, and ade.a may update
		/// it through the ref argument when the store or subject changes.
		/// </summary>
		internal string acv = "";
		internal string acw = "My";
		internal string acx = "";
		internal int acy = 0;
		internal int ada = 255;
		internal int adb = 40;
		internal ips61ab ade = new ips61ab();
		internal string adf = "Microsoft Unified Security Protocol Provider";
		/// <summary>
		/// adg holds the requested value; adh is the copy e() takes when listening starts, with 0
		/// mapped to 1, and ips61c3.c reads adh to decide whether to call cq().
		/// </summary>
		internal int adg = 3;
		internal int adh = 3;
		private bool clientMode = false;
		
		internal ips61cs(object owner,object state):base(state)
		{
			if(owner is ips61b2)
			{
				this.eventSink = (ips61b2)owner;
			}
		}
		
		public void f(bool value)
		{
			this.clientMode = value;
		}
		
		public virtual bool z()
		{
			bool result = this.clientMode;
			return result;
		}
		
		bool ips61ci.b()
		{
			return this.z();
		}
		
		/// <summary>
		/// Changes are refused while listening (error 212), since the value is only latched into
		/// adh when listening starts.
		/// </summary>
		internal void i(int value)
		{
			lock(base.t)
			{
				if(this.ab())
				{
					throw new ips61b5(212);
				}
				
				this.adg = value;
			}
		}
		
		internal int s()
		{
			int result = this.adg;
			return result;
		}
		
		internal virtual void e()
		{
			// Example: adg 0 gives adh 1, while adg 3 gives adh 3.
			this.adh = (this.adg == 0)?1:this.adg;
		}
		
		public void a(int connectionId)
		{
			this.l(connectionId);
		}
		
		internal void l(int connectionId)
		{
			this.CheckConnectionIndex(connectionId, true);
			this.aci[connectionId].cq();
		}
		
		/// <summary>
		/// A null provider falls back to ips61dx.d, and the value "*" restores the default provider
		/// name.
		/// </summary>
		public virtual void b(ips61n provider)
		{
			this.adf = ips61n.a((provider == null)?ips61dx.d:provider);
			if(this.adf.Equals("*"))
			{
				this.adf = "Microsoft Unified Security Protocol Provider";
			}
		}
		
		public ips61n d()
		{
			ips61n result = ips61n.a(this.adf);
			return result;
		}
		
		ips61n ips61ci.b()
		{
			return this.d();
		}
		
		public bool o()
		{
			bool result = this.acu;
			return result;
		}
		
		bool ips61ci.a()
		{
			return this.o();
		}
		
		public void a(bool value)
		{
			this.acu = value;
		}
		
		public void b(byte[] data , int offset , int length)
		{
			byte[] copy = new byte[(int)(length)];
			System.Array.Copy((Array)(data), offset, (Array)(copy), 0, length);
			this.b(copy);
		}
		
		public void b(byte[] store)
		{
			this.d(ips61bl.c(store));
		}
		
		public void d(ips61n store)
		{
			this.acw = ips61n.a((store == null)?ips61dx.d:store);
			// Re-runs ade.a with the new store name and passes the subject by reference, so that
			// call can update acv.
			this.ade.a(this, ips61n.a(this.acw), ref this.acv, true);
		}
		
		public byte[] c()
		{
			byte[] result = ips61bl.c(ips61n.a(this.acw));
			return result;
		}
		
		public void e(ips61n password)
		{
			this.acx = ips61n.a(password);
		}
		
		public ips61n b()
		{
			ips61n result = ips61n.a(this.acx);
			return result;
		}
		
		ips61n ips61b6.a()
		{
			return this.b();
		}
		
		public void e(int storeType)
		{
			this.acy = storeType;
		}
		
		public int t()
		{
			int result = this.acy;
			return result;
		}
		
		int ips61b6.a()
		{
			return this.t();
		}
		
		/// <summary>
		/// Builds the bytes by loading the current handle from aa() into an ips61dn and taking its
		/// af() form.
		/// </summary>
		public byte[] i()
		{
			ips61dn certificate = new ips61dn(null, base.t);
			certificate.a(this.aa());
			byte[] encoded = certificate.af();
			return encoded;
		}
		
		/// <summary>
		/// Parses the bytes through an ips61dn and installs the resulting handle through a(object),
		/// which duplicates it.
		/// </summary>
		public void a(byte[] encoded)
		{
			ips61dn certificate = new ips61dn(null, base.t);
			certificate.c(encoded);
			this.a(certificate.f());
		}
		
		public void a(byte[] encoded , int offset , int length)
		{
			this.a(ips61bl.d(encoded, offset, length));
		}
		
		public void c(ips61n subject)
		{
			this.acv = ips61n.a((subject == null)?ips61dx.d:subject);
			// As with a store change, ade.a runs again so the new subject is matched against the
			// store named by acw.
			this.ade.a(this, ips61n.a(this.acw), ref this.acv, true);
		}
		
		public ips61n q()
		{
			ips61n result = ips61n.a(this.acv);
			return result;
		}
		
		public unsafe void a(object certHandle)
		{
			// Cleared first, so a null handle or a failed name lookup leaves the subject empty.
			this.acv = "";
			if(((IntPtr)this.acz) != IntPtr.Zero)
			{
				// Frees the previously held context so that replacing the certificate does not
				// keep the old one.
				ips61ab.CertFreeCertificateContext(((IntPtr)this.acz));
			}
			
			this.acz =(ips61b3*)((certHandle == null)?(void*)IntPtr.Zero:(void*)ips61ab.CertDuplicateCertificateContext((IntPtr)certHandle));
			
			if(((IntPtr)this.acz) != IntPtr.Zero)
			{
				// 2001 chars hold the 2000-character size passed as the limit, plus room for a
				// terminator.
				char[] nameBuffer=new char[2001];
				fixed(char* namePtr=&nameBuffer[0])
				{
					// The subject text is kept only when CertNameToStr returns nonzero.
					if(ips61ab.CertNameToStr((*(this.acz)).a, ref (*(*(this.acz)).d).g, 536870915u, namePtr, 2000) != 0)
					{
						this.acv = new string(namePtr);
					}
				}
			}
		}
		
		public unsafe object aa()
		{
			object result = ((IntPtr)this.acz);
			return result;
		}
		
		public void g(int strength)
		{
			this.adb = strength;
		}
		
		public int r()
		{
			int result = this.adb;
			return result;
		}
		
		int ips61ci.b()
		{
			return this.r();
		}
		
		public void v(int protocols)
		{
			this.ada = protocols;
		}
		
		public int p()
		{
			int result = this.ada;
			return result;
		}
		
		int ips61ci.c()
		{
			return this.p();
		}
		
		public void b(int flags)
		{
			this.adc = flags;
		}
		
		public int l()
		{
			int result = this.adc;
			return result;
		}
		
		int ips61ci.d()
		{
			return this.l();
		}
		
		public virtual void a (int connectionId, byte[] certificate, ips61n certSubject, ips61n certIssuer, ips61n certStatus, bool[] accept)
		{}
		
		public virtual void a (int connectionId, ips61n status)
		{}
		
		/// <summary>
		/// After the base step, any held certificate is released by passing null to a(object).
		/// </summary>
		internal override void e(bool value)
		{
			base.e(value);
			this.a((object)null);
		}
		
		public void f(int maxConnections)
		{
			// Larger requests are capped, so f(200000) allocates 100000 slots.
			if(maxConnections > 100000)
			{
				maxConnections = 100000;
			}
			
			lock(base.t)
			{
				if(this.aci != null)
				{
					throw new ips61b5(213, ips61n.a("MaxConnections can only be set once for a given instance."));
				}
				
				this.aci = new ips61c3[(int)(maxConnections)];
			}
		}
		
		public int w()
		{
			// Before allocation this reports 10000, the size that d(true) uses when nothing was
			// set.
			int result = (this.aci == null)?10000:this.aci.Length;
			return result;
		}
		
		/// <summary>
		/// Handles named settings. When setting.a() is false, the value from setting.b(), c() or
		/// d() is applied and ips61dx.d is returned; otherwise the current value is returned as
		/// text joined onto ips61dx.d. Unknown names go to the base class.
		/// </summary>
		protected internal override ips61n a(ips61a setting)
		{
			ips61n result;
			if(setting.a(ips61n.a("MaxConnections")))
			{
				if(!(setting.a()))
				{
					// MaxConnections can be applied only once; a second set throws from f(int).
					this.f(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.w());
				}
			}
			
			else if(setting.a(ips61n.a("MaxLineLength")))
			{
				if(!(setting.a()))
				{
					this.h(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.x());
				}
			}
			
			else if(setting.a(ips61n.a("InBufferSize")))
			{
				if(!(setting.a()))
				{
					this.x(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.h());
				}
			}
			
			else if(setting.a(ips61n.a("OutBufferSize")))
			{
				if(!(setting.a()))
				{
					this.c(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.v());
				}
			}
			
			else if(setting.a(ips61n.a("SSLProvider")))
			{
				if(!(setting.a()))
				{
					this.b(setting.c());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61dx.d, this.d());
				}
			}
			
			else if(setting.a(ips61n.a("SSLCipherStrength")))
			{
				if(!(setting.a()))
				{
					this.g(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.r());
				}
			}
			
			else if(setting.a(ips61n.a("SSLEnabledProtocols")))
			{
				if(!(setting.a()))
				{
					this.v(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.p());
				}
			}
			
			else if(setting.a(ips61n.a("SSLSecurityFlags")))
			{
				if(!(setting.a()))
				{
					this.b(setting.b());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.l());
				}
			}
			
			else if(setting.a(ips61n.a("SSLClientMode")))
			{
				if(!(setting.a()))
				{
					this.f(setting.d());
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.z());
				}
			}
			
			else if(setting.a(ips61n.a("SynchronousSSLNegotiation")))
			{
				if(!(setting.a()))
				{
					// Copied to each new connection's q.ac in TryAddConnection, like the buffer
					// and line sizes, so the change affects only connections accepted afterwards.
					this.act = setting.d();
					result = ips61dx.d;
				}
				
				else
				{
					result = ips61n.a(ips61n.a(ips61dx.d) + this.act);
				}
			}
			
			else
			{
				result = base.a(setting);
			}
			
			return result;
		}
		
		internal void p(int connectionId)
		{
			this.b(connectionId, false);
		}
		
		internal void b(int connectionId, ips61n text)
		{
			this.CheckConnectionIndex(connectionId, true);
			this.aci[connectionId].g(((ips61dx)this).s.h(ips61n.a(text, ips61dx.g)));
		}
		
		internal override void av()
		{
			lock(base.t)
			{
				// Locks on base.t are re-entrant, so m() can take the same lock again inside this
				// block.
				base.av();
				this.m();
			}
		}
		
		internal void m()
		{
			int index;
			lock(base.t)
			{
				// Stops accepting first so no new slot is filled while the existing connections
				// are being closed.
				this.d(false);
				if(this.aci != null)
				{
					for(index = 0;index < this.aci.Length;index++)
					{
						if(this.aci[index] != null)
						{
							this.aci[index].a(false, false);
						}
					}
				}
				// Returns the counter and the slot search to their starting state for the next
				// listen.
				this.acs = 0;
				this.nextSlot = 1;
			}
		}
		
		internal void b(int connectionId, byte[] data)
		{
			this.a(connectionId, data);
		}
		
		internal void d(bool listen)
		{
			lock(base.t)
			{
				if(listen)
				{
					if(this.listener != null)
					{
						// Starting while a listener exists throws error 105.
						throw new ips61e2(105);
					}
					
					if(this.aci == null)
					{
						// Allocates the default 10000 slots when MaxConnections was never set.
						this.f(10000);
					}
					
					// Latches adg into adh before any connection can arrive.
					this.e();
					try
					{
						this.StartListening();
					}
					
					catch(SocketException error)
					{
						// Clearing the listener keeps ab() false, so listening can be started
						// again after the failure.
						this.listener = null;
						throw new ips61a7(error.ErrorCode, ips61n.a(error.Message));
					}
				}
				
				else if(this.listener != null)
				{
					// Errors from Shutdown and Close are ignored; setting listener to null
					// afterwards makes any pending OnAccept callback return, because its
					// AsyncState no longer matches.
					try
					{
						this.listener.Shutdown(SocketShutdown.Both);
					}
					
					catch{}
					
					try
					{
						this.listener.Close();
					}
					
					catch{}
					
					this.listener = null;
				}
			}
		}
		
		internal int u()
		{
			int result = this.acs;
			return result;
		}
		
		internal int k()
		{
			int result = this.backlog;
			return result;
		}
		
		internal void j(int value)
		{
			// Negative values are stored as 0.
			this.backlog =(value > 0)?value:0;
		}
		
		internal void a(ips61n host)
		{
			lock(base.t)
			{
				if(this.listener != null)
				{
					// The bind host cannot change while listening (error 107).
					throw new ips61e2(107);
				}
				
				this.localHost =(host != null)?host:ips61n.a("");
			}
		}
		
		internal ips61n f()
		{
			ips61n result;
			lock(base.t)
			{
				// Falls back to the machine's host name when no local host was set.
				if(this.localHost.d() > 0)
				{
					result = this.localHost;
				}
				
				else
				{
					result = ips61n.a(Dns.GetHostName());
				}
			}
			return result;
		}
		
		internal bool ab()
		{
			bool result = (this.listener != null);
			return result;
		}
		
		/// <summary>
		/// Finds a free slot by scanning forward from nextSlot and wrapping to 1, asks the accept
		/// event whether to take the socket, then builds and starts the connection. It returns
		/// false when all slots from 1 upward are full or the event declines; the caller then
		/// closes the socket.
		/// </summary>
		private bool TryAddConnection(Socket socket)
		{
			int slot = this.nextSlot;
			// Example with 5 slots and nextSlot 3: if slots 3 and 4 are taken, the scan reaches 4,
			// then 5 wraps to 1, and slot 1 is used if it is empty; arriving back at 3 means every
			// slot is full.
			while(this.aci[slot] != null)
			{
				slot++;
				if(slot == this.aci.Length)
				{
					slot = 1;
				}
				if(slot == this.nextSlot)
				{
					return false;
				}
			}
			
			bool accept = true;
			// Runs the accept event before the slot is committed, so a declined socket leaves
			// nextSlot unchanged.
			this.a(ref (accept));
			if(!(accept))
			{
				return false;
			}
			
			// The next search begins at the slot just used.
			this.nextSlot = slot;
			ips61c3 connection=new ips61c3(this.nextSlot, socket, this);
			try
			{
				connection.v(this.inBufferSize);
				connection.u(this.outBufferSize);
				connection.an(this.maxLineLength);
				connection.j(this.connectionFlag);
				connection.d(this.secondaryConnectionFlag);
				connection.q.ac = this.act;
				// The slot is filled before a(true, true), so callbacks raised during that call
				// can find the connection by its id.
				this.aci[this.nextSlot] = connection;
				// An ips61a7 thrown while configuring or starting the connection is caught, and
				// the method still returns true, so OnAccept does not close the socket.
				connection.a(true, true);
			}
			
			catch(ips61a7){}
			
			return true;
		}
		
		private void CheckConnectionIndex(int connectionId, bool mustExist)
		{
			// Throws error 127 when the slots are not allocated, when the id is at or beyond the
			// array length, or when mustExist is set and the slot is empty.
			if((this.aci == null)||(connectionId >= this.aci.Length)||(mustExist && this.aci[connectionId] == null))
			{
				throw new ips61e2(127);
			}
		}
		
		internal void b(int connectionId, bool force)
		{
			lock(base.t)
			{
				// The id is checked first, so an unknown id throws 127 whatever force is; with
				// force false the connection's a(false, false) is called.
				this.CheckConnectionIndex(connectionId, true);
				if(force)
				{
					throw new ips61e2(127);
				}
				
				this.aci[connectionId].a(false, false);
			}
		}
		
		internal bool u(int connectionId)
		{
			bool result;
			lock(base.t)
			{
				// mustExist is false here, so an empty slot gives false instead of an error.
				this.CheckConnectionIndex(connectionId, false);
				result = (this.aci[connectionId] != null)&&(this.aci[connectionId].bl());
			}
			return result;
		}
		
		internal void d(int connectionId, bool value)
		{
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				this.aci[connectionId].g(value);
			}
		}
		
		internal bool d(int connectionId)
		{
			bool result;
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				result = this.aci[connectionId].ca();
			}
			return result;
		}
		
		internal void a(int connectionId, byte[] data, int offset, int length)
		{
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				this.aci[connectionId].c(data, offset, length);
			}
		}
		
		internal void a(int connectionId, byte[] data)
		{
			// A null array becomes a zero-length request.
			this.a(connectionId, data, 0, (data == null)?0:data.Length);
		}
		
		internal int m(int connectionId)
		{
			int result;
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				result = this.aci[connectionId].cp();
			}
			return result;
		}
		
		internal void b(int connectionId, byte[] data, int offset, int length)
		{
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				byte[] range = data;
				// Copies only when a subrange is asked for; a whole array, or null, is passed on
				// as it is. Example: offset 2 and length 3 of a 10-byte array give a new 3-byte
				// array.
				if((data != null)&&((offset != 0)||(length != data.Length)))
				{
					range = new byte[(int)(length)];
					System.Array.Copy((Array)(data), offset, (Array)(range), 0, length);
				}
				this.aci[connectionId].k(range);
			}
		}
		
		internal void c(int connectionId, byte[] data)
		{
			this.b(connectionId, data, 0, (data == null)?0:data.Length);
		}
		
		internal byte[] k(int connectionId)
		{
			byte[] result;
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				result = this.aci[connectionId].ct();
			}
			return result;
		}
		
		internal void h(int length)
		{
			// Zero or negative lengths are ignored and the previous limit is kept.
			if(length <= 0)
			{
				return;
			}
			this.maxLineLength = length;
		}
		
		internal int x()
		{
			int result = this.maxLineLength;
			return result;
		}
		
		internal void b(bool value)
		{
			this.connectionFlag = value;
		}
		
		internal bool y()
		{
			bool result = this.connectionFlag;
			return result;
		}
		
		internal void c(bool value)
		{
			this.secondaryConnectionFlag = value;
		}
		
		internal bool j()
		{
			bool result = false;
			return result;
		}
		
		internal void x(int size)
		{
			// Sizes below 2048 are raised to 2048, so x(512) stores 2048.
			this.inBufferSize = (size < 2048)?2048:size;
		}
		
		internal int h()
		{
			int result = this.inBufferSize;
			return result;
		}
		
		internal void c(int size)
		{
			this.outBufferSize = (size < 2048)?2048:size;
		}
		
		internal int v()
		{
			int result = this.outBufferSize;
			return result;
		}
		
		internal ips61n w(int connectionId)
		{
			ips61n result;
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				result = this.aci[connectionId].c1();
			}
			return result;
		}
		
		internal void n(int port)
		{
			lock(base.t)
			{
				if(this.listener != null)
				{
					throw new ips61e2(107);
				}
				
				this.localPort = port;
			}
		}
		
		internal int g()
		{
			int result;
			lock(base.t)
			{
				// While listening, this reports the port actually bound, which differs from
				// localPort when 0 let the system choose one.
				result = (this.listener != null)?((IPEndPoint)this.listener.LocalEndPoint).Port:this.localPort;
			}
			return result;
		}
		
		internal ips61n o(int connectionId)
		{
			ips61n result;
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				result = this.aci[connectionId].bn();
			}
			return result;
		}
		
		internal int q(int connectionId)
		{
			int result;
			lock(base.t)
			{
				this.CheckConnectionIndex(connectionId, true);
				result = this.aci[connectionId].bm();
			}
			return result;
		}
		
		internal bool t(int connectionId)
		{
			this.CheckConnectionIndex(connectionId, true);
			bool result = this.aci[connectionId].ce();
			return result;
		}
		
		internal void c(int connectionId, bool value)
		{
			this.CheckConnectionIndex(connectionId, true);
			this.aci[connectionId].k(value);
		}
		
		/// <summary>
		/// The flag goes through a one-element array so the sink can overwrite it; it starts as
		/// true, so with no sink every socket is accepted.
		/// </summary>
		internal virtual void a(ref bool accept)
		{
			if(this.eventSink != null)
			{
				bool[] acceptHolder;
				acceptHolder = new bool[1]{accept};
				this.eventSink.a(acceptHolder);
				accept = acceptHolder[0];
			}
		}
		
		/// <summary>
		/// A null error is reported as code 0 with the text OK.
		/// </summary>
		internal virtual void b(int connectionId, ips61a7 error)
		{
			if(this.eventSink != null)
			{
				if(error != null)
				{
					this.eventSink.a(connectionId, error.c(), error.a());
				}
				
				else
				{
					this.eventSink.a(connectionId, 0, ips61n.a("OK"));
				}
			}
		}
		
		internal virtual void a(int connectionId, byte[] data, bool endOfLine)
		{
			if(this.eventSink != null)
			{
				this.eventSink.a(connectionId, data, endOfLine);
			}
		}
		
		internal virtual void a(int connectionId, ips61a7 error)
		{
			if(this.eventSink != null)
			{
				if(error != null)
				{
					this.eventSink.b(connectionId, error.c(), error.a());
				}
				
				else
				{
					this.eventSink.b(connectionId, 0, ips61n.a("OK"));
				}
			}
		}
		
		internal virtual void r(int connectionId)
		{
			if(this.eventSink != null)
			{
				this.eventSink.a(connectionId);
			}
		}
		
		internal virtual void c(int connectionId, ips61a7 error)
		{
			if(this.eventSink != null)
			{
				if(error != null)
				{
					// The message is followed by a space and the id; with no error and id 7 the
					// text is "OK 7".
					this.eventSink.a(error.c(), ips61n.a(ips61n.a(ips61n.a(error.a(), ips61n.a(" "))) + connectionId));
				}
				
				else
				{
					this.eventSink.a(0, ips61n.a("OK " + connectionId));
				}
			}
		}
		
		private void StartListening()
		{
			// Uses an IPv4 stream socket only.
			this.listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			IPAddress bindAddress = IPAddress.Any;
			// Binds to all interfaces unless localHost is non-empty and e("localhost") is false;
			// then the first resolved address is used, and if nothing resolves, all interfaces are
			// still used.
			if((this.localHost.d() > 0)&&(!this.localHost.e("localhost")))
			{
				IPHostEntry hostEntry = Dns.GetHostByName(ips61n.a(this.localHost));
				if(hostEntry.AddressList.Length > 0)
				{
					bindAddress = hostEntry.AddressList[0];
				}
			}
			
			this.listener.Bind(new IPEndPoint(bindAddress, this.localPort));
			this.listener.Listen(this.backlog);
			// The listener is passed as the state so that OnAccept can tell whether a callback
			// belongs to the current listener.
			this.listener.BeginAccept(new AsyncCallback(this.OnAccept), this.listener);
		}
		
		private void OnAccept(IAsyncResult result)
		{
			// Callbacks from a listener that was closed or replaced are ignored.
			if(!(result.AsyncState == this.listener))
			{
				return;
			}
			
			Socket accepted = null;
			try
			{
				// A failed EndAccept leaves accepted null, and the loop below still re-arms
				// accepting.
				accepted = this.listener.EndAccept(result);
			}
			catch{}
			
			lock(base.t)
			{
				// Runs under the lock so that the slot search and insertion cannot interleave with
				// other slot changes.
				if((accepted != null)&&(!(this.TryAddConnection(accepted))))
				{
					try
					{
						accepted.Shutdown(SocketShutdown.Both);
					}
					
					catch{}
					
					try
					{
						accepted.Close();
					}
					
					catch{}
					
					ips61f.b(base.t);
				}
				// Retries BeginAccept while this listener is still current and listening, calling
				// ips61f.b(base.t) after each failed attempt.
				while(result.AsyncState == this.listener && this.ab())
				{
					try
					{
						this.listener.BeginAccept(new AsyncCallback(this.OnAccept), this.listener);
						break;
					}
					
					catch
					{
						ips61f.b(base.t);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Connection held in one server slot; each callback it receives is forwarded to the owning
	/// server together with its id.
	/// </summary>
	internal class ips61c3 : ips61r, ips61bk, ips61bz {
		private ips61cs server;
		private int connectionId;
		
		internal ips61c3(int id,Socket socket,ips61cs owner):base(new ips61bf(((ips61dx)owner).t), socket, ((ips61dx)owner).t)
		{
			this.server = owner;
			this.connectionId = id;
			// The server is passed through its ips61ci interface, whose explicit members supply
			// client mode, provider, cipher strength, protocols and flags.
			this.a((ips61ci)owner);
		}
		
		public ips61n bn()
		{
			ips61n result = this.q.n();
			return result;
		}
		
		ips61n ips61bz.a()
		{
			return this.bn();
		}
		
		public int bm()
		{
			int result = this.q.s();
			return result;
		}
		
		public override void au()
		{
			this.server.r(this.connectionId);
		}
		
		public override void a(byte[] data, bool endOfLine)
		{
			this.server.a(this.connectionId, data, endOfLine);
		}
		
		/// <summary>
		/// Handles connect completion. With an error the slot is freed; if the server stopped
		/// listening in the meantime, the slot is freed and the connection closed without an event;
		/// otherwise cq() may run first and the connected event is raised with the final error.
		/// </summary>
		public override void c(ips61a7 error)
		{
			base.c(error);
			if(error != null)
			{
				this.server.aci[this.connectionId] = null;
			}
			
			else if(!(this.server.ab()))
			{
				try
				{
					this.server.aci[this.connectionId] = null;
					this.a(false, false);
				}
				
				catch(ips61a7){}
			}
			
			else
			{
				try
				{
					// cq() runs only when adh is 1 and the provider value from d() has d() above
					// zero; any ips61a7 it throws becomes the reported error.
					if((error == null)&&(this.server.d().d() > 0)&&(this.server.adh == 1))
					{
						this.cq();
					}
				}
				
				catch(ips61a7 negotiationError)
				{
					error = negotiationError;
					this.server.aci[this.connectionId] = null;
					try
					{
						this.a(false, false);
					}
					
					catch(ips61a7){}
				}
				
				if(error == null)
				{
					// acs counts only connections that finished this step cleanly, and b(ips61a7)
					// relies on that when it decrements.
					this.server.acs++;
				}
				
				this.server.b(this.connectionId, error);
			}
			
			ips61f.a(((ips61dx)(this.server)).t);
		}
		
		public override void b(ips61a7 error)
		{
			base.b(error);
			// The slot check lets disconnect handling run only once; a slot already cleared by
			// c(ips61a7) or an earlier call is skipped, so acs is not lowered twice and no second
			// event is raised.
			if(this.server.aci[this.connectionId] != null)
			{
				this.server.acs--;
				this.server.a(this.connectionId, error);
				this.server.aci[this.connectionId] = null;
				ips61f.a(((ips61dx)(this.server)).t);
			}
		}
		
		public override void a(ips61a7 error)
		{
			this.server.c(this.connectionId, error);
		}
		
		public override void a (byte[] certificate,ips61n certSubject,ips61n certIssuer,ips61n certStatus,bool[] accept)
		{
			this.server.a(this.connectionId, certificate, certSubject, certIssuer, certStatus, accept);
		}
		
		public override void ab(ips61n status)
		{
			this.server.a(this.connectionId, status);
		}
	}
	
	/// <summary>
	/// Wraps a Socket. The Begin/End pairs either go straight to the Socket or, when useSocketAsync
	/// is false, run the blocking work on a background thread, with a busy flag allowing one
	/// outstanding operation of each kind.
	/// </summary>
	internal class ips61v {
		public Socket adm;
		private bool connectBusy;
		private bool receiveBusy;
		private bool sendBusy;
		private bool useSocketAsync = true;
		
		public ips61v(object source)
		{
			// Passing another ips61v shares its socket; anything else is cast to Socket.
			this.adm = (source is ips61v)?((ips61v)source).adm:(Socket)source;
		}
		
		public virtual IAsyncResult a(EndPoint remote , AsyncCallback callback , object state)
		{
			IAsyncResult result;
			if(this.useSocketAsync)
			{
				result = this.adm.BeginConnect(remote, callback, state);
			}
			
			else
			{
				// A second connect before b(IAsyncResult) clears the flag throws.
				if(this.connectBusy)
				{
					throw new Exception("An unknown error was thrown.");
				}
				this.connectBusy = true;
				// The returned ips61ff is the IAsyncResult that the caller later passes back to
				// b(IAsyncResult), where the worker's stored exception is rethrown.
				ips61ff pending=new ips61ff(state);
				ips61e4 worker=new ips61e4(this.adm, remote, callback, pending);
				Thread thread=new Thread(new ThreadStart(worker.a));
				thread.IsBackground = true;
				thread.Start();
				result = pending;
			}
			
			return result;
		}
		
		public virtual IAsyncResult a(byte[] buffer , int offset , int size , SocketFlags flags , AsyncCallback callback , object state)
		{
			IAsyncResult result;
			if(this.useSocketAsync)
			{
				result = this.adm.BeginReceive(buffer, offset, size, flags, callback, state);
			}
			
			else
			{
				if(this.receiveBusy)
				{
					// Same single-outstanding rule as connect, applied here to receives.
					throw new Exception("An unknown error was thrown.");
				}
				this.receiveBusy = true;
				ips61cg pending=new ips61cg(state);
				ips61bs worker=new ips61bs(this.adm, buffer, offset, size, flags, callback, pending);
				Thread thread=new Thread(new ThreadStart(worker.a));
				thread.IsBackground = true;
				thread.Start();
				result = pending;
			}
			
			return result;
		}
		
		public virtual IAsyncResult b(byte[] buffer , int offset , int size , SocketFlags flags , AsyncCallback callback , object state)
		{
			IAsyncResult result;
			if(this.useSocketAsync)
			{
				result = this.adm.BeginSend(buffer, offset, size, flags, callback, state);
			}
			
			else
			{
				if(this.sendBusy)
				{
					throw new Exception("An unknown error was thrown.");
				}
				this.sendBusy = true;
				ips61d1 pending=new ips61d1(state);
				ips61b0 worker=new ips61b0(this.adm, buffer, offset, size, flags, callback, pending);
				Thread thread=new Thread(new ThreadStart(worker.a));
				thread.IsBackground = true;
				thread.Start();
				result = pending;
			}
			
			return result;
		}
		
		public virtual void a(EndPoint local)
		{
			this.adm.Bind(local);
		}
		
		public virtual void b(bool blocking)
		{
			this.adm.Blocking = blocking;
		}
		
		public virtual void b()
		{
			this.adm.Close();
		}
		
		public virtual bool a()
		{
			bool result = this.adm.Connected;
			return result;
		}
		
		public virtual object a(SocketOptionLevel level , SocketOptionName name)
		{
			object result = this.adm.GetSocketOption(level, name);
			return result;
		}
		
		public virtual EndPoint n()
		{
			EndPoint result = this.adm.LocalEndPoint;
			return result;
		}
		
		public virtual bool a(int microSeconds , SelectMode mode)
		{
			bool result = this.adm.Poll(microSeconds, mode);
			return result;
		}
		
		public virtual EndPoint o()
		{
			EndPoint result = this.adm.RemoteEndPoint;
			return result;
		}
		
		public virtual int a(byte[] buffer , int offset , int size , SocketFlags flags)
		{
			int result = this.adm.Send(buffer, offset, size, flags);
			return result;
		}
		
		public virtual void a(SocketOptionLevel level , SocketOptionName name , int value)
		{
			this.adm.SetSocketOption(level, name, value);
		}
		
		public virtual void a(SocketOptionLevel level , SocketOptionName name , object value)
		{
			this.adm.SetSocketOption(level, name, value);
		}
		
		public virtual void b(IAsyncResult asyncResult)
		{
			if(this.useSocketAsync)
			{
				this.adm.EndConnect(asyncResult);
			}
			
			else
			{
				// The busy flag is cleared before any rethrow, so a later connect can start even
				// after a failure.
				this.connectBusy = false;
				ips61ff pending=(ips61ff)asyncResult;
				Exception error = pending.a;
				if(error != null)
				{
					throw error;
				}
			}
		}
		
		public virtual int a(IAsyncResult asyncResult)
		{
			int result;
			if(this.useSocketAsync)
			{
				result = this.adm.EndReceive(asyncResult);
			}
			
			else
			{
				this.receiveBusy = false;
				ips61cg pending=(ips61cg)asyncResult;
				Exception error = pending.b;
				if(error != null)
				{
					throw error;
				}
				// The count stored by the worker is returned as the number of bytes received.
				result = pending.a;
			}
			
			return result;
		}
		
		public virtual void c(IAsyncResult asyncResult)
		{
			if(this.useSocketAsync)
			{
				this.adm.EndSend(asyncResult);
			}
			
			else
			{
				this.sendBusy = false;
				ips61d1 pending=(ips61d1)asyncResult;
				Exception error = pending.b;
				if(error != null)
				{
					throw error;
				}
			}
		}
		
		public virtual void a(SocketShutdown how)
		{
			this.adm.Shutdown(how);
		}
	}
	
	/// <summary>
	/// Result holder for a threaded connect; a keeps any exception the worker hit.
	/// </summary>
	internal class ips61ff : ips61ca {
		internal Exception a;
		
		internal ips61ff(object state):base(state){}
	}
	
	/// <summary>
	/// Result holder for a threaded send; b keeps any exception, and c(IAsyncResult) does not read
	/// a.
	/// </summary>
	internal class ips61d1 : ips61ca {
		internal int a;
		internal Exception b;
		
		internal ips61d1(object state):base(state){}
	}
	
	/// <summary>
	/// Result holder for a threaded receive: a is the byte count and b the exception, if any.
	/// </summary>
	internal class ips61cg : ips61ca {
		internal int a;
		internal Exception b;
		
		internal ips61cg(object state):base(state){}
	}
	
}
