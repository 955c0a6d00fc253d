namespace ipw240p
{
	using System;
	using System.Collections;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	/// <summary>DNS lookups, network adapter information and DNS cache access.</summary>
	internal sealed class dhB : Jel
	{
		#region Private
		private int mRequestCnt = 0; //request counter
		private int mMaxRequests = 1000; //maximum requests allowed
		private ArrayList mQueue = new ArrayList(); //request queue

		protected string mHostName = ""; //host name
		protected string mIPAddress = ""; //IP address
		protected string mAliases = ""; //Aliases
		protected string mAllAddresses = ""; //the IP addresses

		#region Private variables specific to DNS Cache

		private string maARPAddress = ""; //address used for ARP requests

		private string mDNSCacheDisplay = "";
		private string mAlternateDNSServers = "";
		private string mOverrideDNSSuffix = "";
		private int mDNSCacheSiteCode = 0;

		private dJi mDNSCacheInfo = null; //lazily loaded DNS cache info.
		private int msAdapter = 0; //the current adapter index.
		private dJn sAdapter = null; //the info about the current adapter.

		private dqi mAdapters = new dqi(); //info about all of the adapters

		private Jww mEventSink; //DNSEventSink
		/// <summary>
		/// The old adapter API is chosen for OS major version 5 or lower, and for Windows CE.
		/// Setting UseOldAPI reloads the adapters right away.
		/// </summary>
		private bool mUseOldAPI = (System.Environment.OSVersion.Version.Major <= 5 || System.Environment.OSVersion.Platform == System.PlatformID.WinCE); //whether to use the old API
		#endregion
		#endregion

		#region Constructors
		internal dhB(object sink, object container) : base(container)
		{
			if (sink is Jww)
			{
				mEventSink = (Jww)sink;
			}

			//Initialize DNS
			try
			{
				// Adapter loading is skipped on Mono or on non-Windows systems. Any load failure
				// is swallowed in px, so construction never fails for that reason.
				if (! dof.g() && dof.A()) //(not if Mono) If Windows
				{
					px();
				}
			}
			catch (dqJ) {}
		}
		#endregion
		#region Properties

		protected internal override string KX(doT pr)
		{
			if (pr.GN("MaxRequests"))
			{
				if (pr.l()) {return pE().ToString();}
				else            {this.p(pr.w());}
			}
			else if (pr.GN("UseOldAPI"))
			{
				if (pr.l()) {return mUseOldAPI.ToString();}
				else            {mUseOldAPI = pr.c(); pK();}
			}
			else if (pr.GN("ARPAddress"))
			{
				if (pr.l()) {return maARPAddress;}
				else            {maARPAddress = pr.r();}
			}
			else if (pr.GN("AdapterDadState") && pr.l()) {return CurrentAdapter().Q;}
			else if (pr.GN("AdapterIPv6DadState") && pr.l()) {return CurrentAdapter().I;}
			else if (pr.GN("AdapterOtherDadStates") && pr.l()) {return CurrentAdapter().u;}
			else                             {return base.KX(pr);}

			return "";
		}

		public bool c() {return CacheInfo().q;}

		public bool p() {return CacheInfo().s;}

		public string v() {return CacheInfo().X;}

		public string H() {return CacheInfo().R;}

		/// <summary>The NetBIOS node type.</summary>
		public string U() 
		{ 
			switch (CacheInfo().m)
			{
				case 1: return "BROADCAST";
				case 2: return "PEERTOPEER";
				case 4: return "MIXED";
				case 8: return "HYBRID";
				// This reads the field directly, which works because CacheInfo() above has already
				// filled it in.
				default: return "OTHER (" + mDNSCacheInfo.m.ToString() + ")";
			}
		}

		public string j() {return CacheInfo().S;}

		public string I() {return CacheInfo().B;}

		public bool A() {return CacheInfo().C;}

		/// <summary>Number of network adapters.</summary>
		public int t() 
		{
			if (! dof.A()) {throw new dqJ(702, "Functionality not available on " + doZ.Q() + ".");}
			return mAdapters.l();
		}

		/// <summary>Selects the current adapter by index.</summary>
		public void M(int value) 
		{
			// The index must be within 0 to count minus one.
			if (value < 0 || !(value < mAdapters.l())) {throw new dqJ(310, "Adapter index out of range.");}
			msAdapter = value;
			sAdapter = (dJn)mAdapters.w(value);
		}

		/// <summary>The index of the current adapter.</summary>
		public int O() {return msAdapter;}

		public string D() {return CurrentAdapter().g;}

		public string n() {return CurrentAdapter().A;}

		public string x() {return CurrentAdapter().R;}

		public string B() {return CurrentAdapter().T;}

		public int E() {return CurrentAdapter().b;}

		public bool Q() {return CurrentAdapter().M;}

		public string pc() {return CurrentAdapter().e;}

		public string pp() {return CurrentAdapter().f;}

		public string pv() {return CurrentAdapter().l;}

		public string pH() {return CurrentAdapter().J;}

		public string pU() {return CurrentAdapter().abbr;}

		public string pj() {return CurrentAdapter().y;}

		public string pI() {return CurrentAdapter().V;}

		public bool pA() {return CurrentAdapter().p;}

		public string pt() {return CurrentAdapter().h;}

		public string pR() {return CurrentAdapter().abbt;}

		public string pG() {return CurrentAdapter().O.ToString();}

		public string pO() {return CurrentAdapter().D.ToString();}

		public string pY() {return CurrentAdapter().m;}

		public int pD() {return CurrentAdapter().abbu;}

		public string pm() {return CurrentAdapter().abbs;}

		/// <summary>The broadcast address computed from the adapter's address and mask.</summary>
		public string pL() 
		{
			try
			{
				string ip = pp();
				string nm = pU();

				if (dqp.KH(ip) || dqp.KH(nm)) return "";

				string[] ipOctets = dqp.t(ip, ".", true, false);
				string[] nmOctets = dqp.t(nm, ".", true, false);

				// Only dotted four-part IPv4 values are handled; an IPv6 address or a malformed
				// value yields an empty string.
				if (ipOctets.Length != 4 || nmOctets.Length != 4) return "";

				int[] ba = new int[4];
				int[] bn = new int[4];

				for (int i = 0; i < 4; i++)
				{
					ba[i] = int.Parse(ipOctets[i]);
					bn[i] = int.Parse(nmOctets[i]);
					ba[i] = ba[i] | (255 - bn[i]);
				}

				return string.Format("{0}.{1}.{2}.{3}", ba[0], ba[1], ba[2], ba[3]);
			}
			catch (Exception) {return "";}
		}
		#endregion

		#region Methods

		#region Properties

		#region Adapter-based properties methods

		private dJn CurrentAdapter()
		{
			//initialize info
			if (sAdapter == null) {pK();}

			return sAdapter;
		}

		#endregion

		#region DNS Cache related properties


		private dJi CacheInfo()
		{
			if (dof.g())
			{
				string verb = "This functionality is not available on Mono.";
				throw new dqJ(702, verb);
			}
			else if (! dof.A()) {throw new dqJ(702, "Functionality not available on " + doZ.Q() + ".");}

			if (mDNSCacheInfo == null)
			{
				// Cache info is loaded once and reused; later changes to the cache are not seen.
				mDNSCacheInfo = dJl.v();
			}

			return mDNSCacheInfo;
		}

		#endregion

		#endregion

		#region Internal methods

		/// <summary>
		/// The adapter list is rebuilt from scratch and the selection is reset to the first
		/// adapter. M(0) throws when no adapters are found.
		/// </summary>
		internal void pK()
		{
			mAdapters.Clear();
			msAdapter = 0;

			if (dof.g())
			{
				string verb = "This functionality is not available on Mono.";
				throw new dqJ(702, verb);
			}
			else if (! dof.A()) {throw new dqJ(702, "Functionality not available on " + doZ.Q() + ".");}

			//Load our adapter info
			dJl.s(ref mAdapters, mUseOldAPI);

			//Set the default adapter index to the zero-index
			M(0);
		}

		internal void pS()
		{
			int idx;

			// The adapter's name is saved before the reload because pK clears the list and resets
			// the selection to index 0.
			string cname = sAdapter.A;

			pK();

			// If no adapter with the saved name appears after the reload, the selection stays on
			// index 0.
			for (idx = 0; idx < mAdapters.Count; idx++)
			{
				if (((dJn)mAdapters[idx]).A.Equals(cname))
				{
					M(idx);
					break;
				}
			}
		}

		internal void px()
		{
			this.mIPAddress = "";
			this.mAllAddresses = this.mHostName = this.mAliases = "";
			this.maARPAddress = this.mDNSCacheDisplay = "";
			this.mAlternateDNSServers = this.mOverrideDNSSuffix = "";

			this.mDNSCacheSiteCode = 0;

			try
			{
				pK();
			}
			catch(Exception) {}
		}
		#endregion

		#region DNSCache-specific and miscellaneous methods

		/// <summary>Displays the contents of the DNS cache.</summary>
		/// <remarks>
		///  Each entry of the DNS cache is reported through the DNSCacheEntry event.
		/// </remarks>
		public string pf() 
		{
			if (!dof.A()) throw new dqJ(702, "DisplayDNSCache is not supported on this operating system.");
			return dJa.A(new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(this.M));
		}
		
		/// <summary>Flushes the DNS cache.</summary>
		public bool pB() 
		{
			if (! dof.A()) throw new dqJ(702, "FlushDNSCache is not supported on this operating system.");
			return dJa.p();
		}
		
		/// <summary>Sets the maximum number of outstanding requests.</summary>
		/// <remarks>
		///  The request queue must be empty for this operation.
		/// </remarks>
		public void p(int value) 
		{
			lock(abgr)
			{
				if (mQueue.Count > 0)  {throw new dqJ(132, "Request queue must be empty for this operation.");}
				mMaxRequests = value;
			}
		}

		/// <summary>The maximum total number of requests the component will simultaneously manage.</summary>
		public int pE() {return mMaxRequests;}
		
		/// <summary>Releases the DHCP address of the selected adapter.</summary>
		public void pQ()
		{
			// A DHCP release or renew changes the adapter's data, so pS reloads the list
			// afterwards while keeping the same adapter selected by name.
			if (sAdapter == null) {throw new dqJ(202, "You must select an adapter before calling DHCPRelease.");}

			if(!sAdapter.M)  {throw new dqJ(202, "The selected adapter does not support DHCP.");}

			sAdapter.c();

			pS();
		}
		
		/// <summary>Renews the DHCP address of the selected adapter.</summary>
		public void pz()
		{
			if (sAdapter == null) {throw new dqJ(202, "You must select an adapter before calling DHCPRenew.");}

			if(!sAdapter.M)
			{
				throw new dqJ(202, "This adapter does not support DHCP.");
			}

			sAdapter.k();

			pS();
		}
		
		/// <summary>Sends an ARP request for the given address.</summary>
		public string l(string fa)
		{
			if (dof.g()) //Mono
			{ 
				string verb = "This functionality is not available on Mono.";
				throw new dqJ(702, verb);
			}
			else if (! dof.A()) {throw new dqJ(702, "Functionality not available on " + doZ.Q() + ".");}

			return dJl.r(fa, maARPAddress);
		}

		internal string H(string src)  {return QueueRequest(src, 1, true);}

		internal string v(string src)  {return QueueRequest(src, 2, true);}

		private string QueueRequest(string ip, int rt, bool sync)
		{
			dhl req;
			lock(abgr)
			{
				// The check is for equality, so the cap only holds while the queue never grows
				// past mMaxRequests. That is why p refuses to change the limit unless the queue is
				// empty.
				if (mQueue.Count == mMaxRequests) {throw new dqJ(131, "Request queue is full.");}

				// The request id is raised before the request is queued, so the first id is 1 and
				// vI reports the id of the newest request.
				req = new dhl(ip, rt, ++mRequestCnt, sync);

				mQueue.Add(req);
			  
				Thread reqThread = new Thread(delegate() 
					{ 
						Thread.CurrentThread.IsBackground = true;
						dnsThread(req); 
					});
				reqThread.Start();
			}

			if (sync)
			{
				while (!req.T)
				{
					YJ();
				}
				base.B();
			}

			return req.q;
		}

		/// <summary>Returns the textual form of an address without its zone index.</summary>
		private static string StripScopeId(System.Net.IPAddress ip)
		{
			string res = ip.ToString();
			int x = res.IndexOf("%", StringComparison.Ordinal);
			if (x>0) 
				res = res.Substring(0, x);
            
			return res;
		}

		/// <summary>Performs the DNS request in a background thread.</summary>
		private void dnsThread(object o)
		{
			dhl req = (dhl)o;

			if(!mQueue.Contains(req))
			{return;}

			IPHostEntry host = null;
			try
			{
				host = Dns.GetHostEntry(req.c);
			}
			catch (Exception ex)
			{
				string msg = "Could not resolve remote host: " + dqJ.l(ex);
				dqJ err = new dqJ(102, msg);
				dnsRequestComplete(req, err);
				return;
			}

			IPAddress[] iPAddressList = host.AddressList;

			string hostName = host.HostName;
			string iPAddress = "";

			StringBuilder allAddresses = new StringBuilder();

			// we want to use the adapter's address for the server ip
			string adapterIP = null;
			string ipv6AdapterIP = null;

			// The outer loop stops once an IPv4 adapter match is found. An IPv6 match found
			// earlier is kept only as a fallback.
			for (int i = 0; i < iPAddressList.Length && adapterIP == null; i++)
			{
				string ipstr = StripScopeId(iPAddressList[i]);

				for (int j = 0; j < mAdapters.Count; j++)
				{
					dJn adapter = (dJn)mAdapters[j];

					// An address counts as the adapter's only if it equals that adapter's value f
					// and the adapter's V is not empty.
					if (ipstr.Equals(adapter.f) && !dqp.KH(adapter.V))
					{
						if (adapterIP == null && iPAddressList[i].AddressFamily == AddressFamily.InterNetwork)
							adapterIP = ipstr;
						if (ipv6AdapterIP == null && iPAddressList[i].AddressFamily == AddressFamily.InterNetworkV6)
							ipv6AdapterIP = ipstr;
					}
				}
			}

			if (adapterIP != null)
				iPAddress = adapterIP;
			else if (ipv6AdapterIP != null)
				iPAddress = ipv6AdapterIP;

            // IPv4 addresses are listed before all others. The first one fills iPAddress when no
            // adapter match was found; the rest go into the space-separated list. The chosen
            // address itself is never put into that list.
            for (int i = 0; i < iPAddressList.Length; i++)
			{
				if (iPAddressList[i].AddressFamily == AddressFamily.InterNetwork)
				{
					if (dqp.KH(iPAddress))
						iPAddress = StripScopeId(iPAddressList[i]);
					else
					{
						if (allAddresses.Length > 0)
							allAddresses.Append(" ");

						allAddresses.Append(StripScopeId(iPAddressList[i]));
					}
				}
			}

            for (int i = 0; i < iPAddressList.Length; i++)
			{
				if (!(iPAddressList[i].AddressFamily == AddressFamily.InterNetwork))
				{
					if (dqp.KH(iPAddress))
						iPAddress = StripScopeId(iPAddressList[i]);
					else
					{
						if (allAddresses.Length > 0)
							allAddresses.Append(" ");

						allAddresses.Append(StripScopeId(iPAddressList[i]));
					}
				}
			}

			string allAddrs = allAddresses.ToString();
			string aliases = string.Join(" ", host.Aliases);

			lock(abgr)
			{
				mHostName = hostName;
				this.mIPAddress = iPAddress;
				this.mAliases = aliases;
				mAllAddresses = allAddrs;

				// For type 1 the input is the address and the answer is the resolved name. For
				// type 2 the input is the name and the answer is the address. So the stored field
				// of the same kind always keeps the caller's input.
				switch (req.r)
				{ 
					case 1: this.mIPAddress = req.c;
						req.q = mHostName;
						break;
					case 2: mHostName = req.c;
						req.q = this.mIPAddress;
						break;
				}
                
				dnsRequestComplete(req, null);
			}
		}

		/// <summary>Removes the dns request from the DNS queue and tells the client.</summary>
		private void dnsRequestComplete(dhl req, dqJ err)
		{
			//set error in lastresult
			if(err != null)
			{
				base.Gq(err);
			}

			lock(abgr)
			{
				mQueue.Remove(req);
			}

			//send event
			p(req.D, err);

			if (err != null && req.u)
			{PJ(err);}

			//notify the request that we are done (so we can continue if it was synchronous)
			req.T = true;
		}
		
		internal void w(string src) {QueueRequest(src, 1, false);}

		/// <summary>The IP address of the host being looked up.</summary>
		internal string vc()
		{
			lock(abgr) {return this.mIPAddress;}
		}
		
		/// <summary>Aliases for the host (delimited by spaces).</summary>
		internal string vp()
		{
			lock(abgr) {return mAliases;}
		}

		internal void s(string d) {QueueRequest(d, 2, false);}

		/// <summary>The host name of the last lookup.</summary>
		internal string vv()
		{
			lock(abgr) {return mHostName;}
		}
		
		/// <summary>The local hostname.</summary>
		internal string vH()
		{
			// Only IOException maps to an empty name; other exceptions reach the caller.
			try {return Dns.GetHostName();}
			catch (System.IO.IOException) {return "";}
		}
		
		/// <summary>The IP addresses associated with an IP/FQDN.</summary>
		internal string vU()
		{
			lock(abgr) {return mAllAddresses;}
		}
		
		/// <summary>Drops the oldest pending requests until at most the given number remain.</summary>
		internal void j(int value) 
		{
			// A negative count is treated as zero, which clears the queue.
			if (value < 0) value = 0;

			lock(abgr)
			{
				while(mQueue.Count > value)
				{
					// Index 0 holds the oldest request, so the oldest requests are dropped first.
					mQueue.RemoveAt(0);
				}
			}
		}
		
		/// <summary>The number of requests currently outstanding.</summary>
		internal int vj()
		{
			lock(abgr) {return mQueue.Count;}
		}

		/// <summary>The id assigned to the most recent request.</summary>
		internal int vI()
		{
			lock(abgr) {return mRequestCnt;}
		}

		#region DNSCache-specific property methods
		internal string vA()  {return mDNSCacheDisplay;}

		internal string vt()  {return mAlternateDNSServers;}

		internal void g(string value)
		{
			if (!dof.A()) {throw new dqJ(702, "Functionality not available on " + doZ.Q() + ".");}

			mAlternateDNSServers = value;
			// Setting the alternate servers also refreshes the suffix, the display text and the
			// site code through the out references.
			dJl.g(value, ref mOverrideDNSSuffix, ref mDNSCacheDisplay, ref mDNSCacheSiteCode);
		}

		internal int vR()  {return mDNSCacheSiteCode;}
		
		internal void t(int value)
		{
			if (!dof.A()) {throw new dqJ(702, "Functionality not available on " + doZ.Q() + ".");}

			mDNSCacheSiteCode = value;
			dJl.Q(value, ref mOverrideDNSSuffix, ref mDNSCacheDisplay, ref mAlternateDNSServers);
		}

		internal string vG()  {return mOverrideDNSSuffix;}

		internal void Q(string value) {mOverrideDNSSuffix = value;}
		#endregion

		#endregion

		#region Event firers

		internal void p(int requestid, dqJ err)
		{
			// Completion events are sent only while abgo is null.
			if (mEventSink != null && abgo == null)
			{
				if (err != null)
				{mEventSink.FireRequestComplete(requestid, err.l(), err.D());}
				else
				{mEventSink.FireRequestComplete(requestid, 0, "OK");}
			}
		}

		/// <summary>Reports one entry of the DNS cache.</summary>
		public void M(string recordname, int id, int pflags, int timetolive, string result, string dataString, string TypeString, System.Collections.ArrayList dataarray)
		{
			if (mEventSink != null)
			{
				mEventSink.FireDNSCacheEntry(recordname, id, pflags, timetolive, result, dataString, TypeString);
			}
		}

		public override void WX(int errorCode, string description)
		{
			if (mEventSink != null)
			{
				mEventSink.FireError(errorCode, description);
			}
		}

		#endregion

		#endregion

    }
}
