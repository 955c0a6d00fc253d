/*
 * Wraps a TElHTTPSClient held in cth as a component: the constructor creates it, SJ hooks its
 * events, and paired getter and setter methods plus protected properties expose its settings.
 * Request headers live in cti and received headers in ctj, both Cx collections. Q and V translate
 * between those collections and the client's string lists, which lets the prepared-headers handler
 * load cti, fire an event and write cti back. Subclasses call b before each request and L after
 * it. Client events are forwarded to D only while D is non-null.
 */
namespace sbx200d
{
	using System;
	
	public partial class LP : Zx
	{
		protected void Q(Cx attributes, SBStringList.TElStringList values, bool clearDestination)
		{
			if (clearDestination)
				values.Clear();
			
			if (attributes == null)
				return;
			{
				int stop = attributes.get_Count() - 1;
				int i = 0;
				// Raising stop by one makes the do-while run i over 0..Count-1. An empty
				// collection gives stop -1, so nothing is added.
				if (i <= stop)
				{
					stop++;
					do {
						if ((i == 0) && SBStrUtils.__Global.StringStartsWith(attributes.t(i).u(), "//"))
							values.Add(attributes.t(i).n() + ":" + attributes.t(i).u());
						else
							if (!SBStrUtils.__Global.StringIsEmpty(attributes.t(i).u()))
							values.Add(attributes.t(i).n() + ": " + attributes.t(i).u());
						else
							values.Add(attributes.t(i).n());
						i++;
					}
					while (i != stop);
				}
			}
		}
		
		/// <summary>
		/// Reverses Q: each line becomes one attributes.g(name, value) call, and a line
		/// StringSplitPV cannot split at ':' becomes a name with an empty value. The name is
		/// trimmed on both sides but the value only at its start, which removes the space Q writes
		/// after the colon while keeping trailing spaces.
		/// </summary>
		protected void V(SBStringList.TElStringList values, Cx attributes, bool clearDestination)
		{
			if (clearDestination)
				attributes.Clear();
			
			if (values == null)
				return;
			{
				int stop = values.Count - 1;
				int i = 0;
				if (i <= stop)
				{
					stop++;
					do {
						string name;
						string value;
						if (!SBStrUtils.__Global.StringSplitPV(values[i], out name, out value, ':'))
						{
							name = values[i];
							value = "";
						}
						
						name = SBStrUtils.__Global.StringTrim(name);
						value = SBStrUtils.__Global.StringTrimStart(value);
						attributes.g(name, value);
						i++;
					}
					while (i != stop);
				}
			}
		}
		
		/// <summary>
		/// Resets per-request state: both header collections are emptied so the previous request's
		/// headers do not carry over, then the hooks run with cth. Li and ZZ call this before
		/// starting a request.
		/// </summary>
		protected void b()
		{
			LP _ = this;
			_.cti.Clear();
			_.ctj.Clear();
			_.c();
			_.r(_.cth);
			_.P(0, "HTTPSClient.BeforeOpenSession.HTTPSClient", _.cth);
		}
		
		/// <summary>
		/// Counterpart to b(); each Li request calls it in its finally block, before cth is closed.
		/// </summary>
		protected void L()
		{
			LP _ = this;
			_.n();
		}
		
		protected override void K(string host, bool[] valid)
		{
			if (D != null)
				D.FireCertificateValidate(host, valid);
		}
		
		protected override void F(string hashAlgorithm, string fileHash, string certHash, string timeHash, string[] signature)
		{
			if (D != null)
				D.FireExternalSign(hashAlgorithm, fileHash, certHash, timeHash, signature);
		}
		
		/// <summary>
		/// s and u are handed to dbu as ZS delegates in the constructor; the argument is ignored.
		/// </summary>
		protected long s(object _)
		{
			return cth.TotalBytesSent;
		}
		
		protected long u(object _)
		{
			return cth.TotalBytesReceived;
		}
		
		protected void E(object _, int errorCode, bool fatal, bool remote)
		{
			if (D != null)
				D.FireError(errorCode, "TLS connection error " + ga.OL(errorCode) + " (0x" + ga.DD(errorCode, 8) + ") (fatal: " + ga.OC(fatal) + ", remote: " + ga.OC(remote) + ")");
		}
		
		/// <summary>
		/// Connection details are passed to dbu, and the server chain to id.g, only at position 0,
		/// and the chain only for a secure connection when pM().My() holds. The handler receives
		/// abort as an array made by ga.Oe, and ga.OO reads it back, so a handler can request an
		/// abort.
		/// </summary>
		protected void K(object _, long handle, long pos, ref bool abort)
		{
			LP _1 = this;
			if (pos == 0)
			{
				dbu.YQ(cth.ConnectionInfo);
				if (_1.pM().My() && cth.ConnectionInfo.SecureConnection)
					id.g(cth.ConnectionInfo.ServerChain, dbs, true);
			}
			
			if (D != null)
			{
				bool[] res = ga.Oe(abort);
				D.FireProgress(handle, pos, res);
				abort = ga.OO(res);
			}
		}
		
		/// <summary>
		/// Uses the same array round trip for address and allow; while D is null both keep the
		/// values cth passed in. ZZ overrides this.
		/// </summary>
		protected virtual void M(object _, string host, ref string address, ref bool allow)
		{
			if (D != null)
			{
				string[] ref_address = ga.Of(address);
				bool[] ref_allow = ga.Oe(allow);
				D.FireRedirection(host, ref_address, ref_allow);
				address = ga.Ob(ref_address);
				allow = ga.OO(ref_allow);
			}
		}
		
		protected void E(object _, string cookie)
		{
			if (D != null)
				D.FireCookie(cookie);
		}
		
		protected void t(object _)
		{
			if (D != null)
				D.FireDocumentBegin();
		}
		
		protected void c(object _)
		{
			if (D != null)
				D.FireDocumentEnd();
		}
		
		/// <summary>
		/// Appends to ctj without clearing, so every header block received during one request
		/// accumulates until b() runs again.
		/// </summary>
		protected void V(object _, SBStringList.TElStringList headers)
		{
			LP _1 = this;
			_1.V(headers, _1.ctj, false);
			if (D != null)
				D.FireHeadersReceived();
		}
		
		/// <summary>
		/// Runs once cth has prepared the outgoing headers. They are loaded into cti, replacing its
		/// contents, the event fires so a handler can edit cti through m(), and then cti is written
		/// back over headers. Calling Q before FireHeadersPrepared would send the headers without
		/// those edits.
		/// </summary>
		protected void a(object _, SBStringList.TElStringList headers)
		{
			LP _1 = this;
			_1.V(headers, _1.cti, true);
			if (_1.dbm.l == 3)
			{
				_1.dbm.V(_1.cth.WebTunnelResponseHeaders.Text);
				_1.dbm.Z(_1.cth.WebTunnelResponseBody);
			}
			
			dbu.YQ(_1.cth.ConnectionInfo);
			if (_1.pM().My() && _1.cth.ConnectionInfo.SecureConnection)
				id.g(_1.cth.ConnectionInfo.ServerChain, dbs, true);
			if (D != null)
				D.FireHeadersPrepared();
			_1.Q(_1.cti, headers, true);
		}
		
		/// <summary>
		/// Runs first in the constructor, before cth exists; only an Lx owner is stored in D.
		/// Subclasses override it for their own owner types.
		/// </summary>
		protected virtual void CC(object c, object ACreator)
		{
			if (c is Lx)
				D = (Lx)(c);
		}
		
		/// <summary>
		/// The constructor calls this right after creating cth. Because it is virtual and called
		/// from the base constructor, an override runs before the subclass constructor body, so
		/// overrides should rely only on cth.
		/// </summary>
		protected virtual void SJ()
		{
			LP _ = this;
			_.w(_.cth);
			_.cth.OnReceivingHeaders += new SBHTTPSCommon.TSBHTTPHeadersEvent(this.V);
			_.cth.OnPreparedHeaders += new SBHTTPSCommon.TSBHTTPHeadersEvent(this.a);
			_.cth.OnProgress += new SBTypes.TSBProgressEvent(this.K);
			_.cth.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(M);
			_.cth.OnCookie += new SBHTTPSClient.TSBHTTPCookieEvent(E);
			_.cth.OnDocumentBegin += new SBTypes.TNotifyEvent(t);
			_.cth.OnDocumentEnd += new SBTypes.TNotifyEvent(c);
			_.cth.OnError += new SBUtils.TSBErrorEvent(E);
		}
		
		public int P()
		{
			return cth.ServerStatusCode;
		}
		
		public string u()
		{
			return cth.ServerReasonPhrase;
		}
		
		public bool a()
		{
			return cth.UseNTLMAuth;
		}
		
		public void o(bool newValue)
		{
			cth.UseNTLMAuth = newValue;
		}
		
		public bool w()
		{
			return cth.UseDigestAuth;
		}
		
		public void X(bool newValue)
		{
			cth.UseDigestAuth = newValue;
		}
		
		public Cx m()
		{
			return cti;
		}
		
		public Cx d()
		{
			return ctj;
		}
		
		public La h()
		{
			return ctk;
		}
		
		public void E(La newValue)
		{
			ctk.Cx((gH)newValue);
		}
		
		public LW f()
		{
			return ctl;
		}
		
		/// <summary>
		/// Maps KeepAlivePolicy back to 0-3 by its underlying value; any other value calls ga.I and
		/// returns -1.
		/// </summary>
		public int o()
		{
			int result;
			switch ((int)(cth.KeepAlivePolicy))
			{
				case 0:
				result = 0;
				break;
				
				case 1:
				result = 1;
				break;
				
				case 2:
				result = 2;
				break;
				
				case 3:
				result = 3;
				break;
				
				default:
				result = -1;
				ga.I(19922945, "Unsupported keep-alive policy");
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Inverse of o(). Any value outside 0-3 goes to ga.I and leaves KeepAlivePolicy unchanged.
		/// </summary>
		public void w([gu("KeepAlivePolicyEnum")] int newValue)
		{
			switch (newValue)
			{
				case 0:
				cth.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined;
				break;
				
				case 1:
				cth.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
				break;
				
				case 2:
				cth.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer;
				break;
				
				case 3:
				cth.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;
				break;
				
				default:
				ga.I(1048580, "Unsupported keep-alive policy");
				break;
				
			}
		}
		
		public int g()
		{
			return cth.RequestCompressionLevel;
		}
		
		public void L(int newValue)
		{
			cth.RequestCompressionLevel = newValue;
		}
		
		public bool X()
		{
			return cth.RequestCompressionGZip;
		}
		
		public void r(bool newValue)
		{
			cth.RequestCompressionGZip = newValue;
		}
		
		public int k()
		{
			return cth.MaxRedirections;
		}
		
		public void a(int newValue)
		{
			cth.MaxRedirections = newValue;
		}
		
		public bool V()
		{
			return cth.SuppressRedirectionContent;
		}
		
		public void Q(bool newValue)
		{
			cth.SuppressRedirectionContent = newValue;
		}
		
		public bool bJ()
		{
			return false;
		}
		
		public void n(bool newValue)
		{
		}
		
		public int bb()
		{
			return cth.SendBufferSize;
		}
		
		public void g(int newValue)
		{
			cth.SendBufferSize = newValue;
		}
		
		public bool bL()
		{
			return cth.UseCompression;
		}
		
		public void m(bool newValue)
		{
			cth.UseCompression = newValue;
		}
		
		public bool bP()
		{
			return cth.Use100Continue;
		}
		
		public void j(bool newValue)
		{
			cth.Use100Continue = newValue;
		}
		
		public bool bu()
		{
			return cth.IgnoreUnknownTransferEncodings;
		}
		
		public void I(bool newValue)
		{
			cth.IgnoreUnknownTransferEncodings = newValue;
		}
		
		public bool ba()
		{
			return cth.ForceNTLMAuth;
		}
		
		public void sF(bool newValue)
		{
			cth.ForceNTLMAuth = newValue;
		}
		
		public string bw()
		{
			return ctm;
		}
		
		public void ss(string newValue)
		{
			ctm = newValue;
		}
		
		[gN]
		protected int RequestCompressionLevel
		{
			get
			{
				LP _ = this;
				return _.g();
			}
			
			set
			{
				LP _ = this;
				_.L(value);
			}
			
		}
		
		[gN]
		protected bool RequestCompressionGZip
		{
			get
			{
				LP _ = this;
				return _.X();
			}
			
			set
			{
				LP _ = this;
				_.r(value);
			}
			
		}
		
		[gN]
		protected int MaxRedirections
		{
			get
			{
				LP _ = this;
				return _.k();
			}
			
			set
			{
				LP _ = this;
				_.a(value);
			}
			
		}
		
		[gN]
		protected bool SuppressRedirectionContent
		{
			get
			{
				LP _ = this;
				return _.V();
			}
			
			set
			{
				LP _ = this;
				_.Q(value);
			}
			
		}
		
		[gN]
		protected bool bk_
		{
			get
			{
				LP _ = this;
				return _.bJ();
			}
			
			set
			{
				LP _ = this;
				_.n(value);
			}
			
		}
		
		[gN]
		protected int SendBufferSize
		{
			get
			{
				LP _ = this;
				return _.bb();
			}
			
			set
			{
				LP _ = this;
				_.g(value);
			}
			
		}
		
		[gN]
		protected bool UseCompression
		{
			get
			{
				LP _ = this;
				return _.bL();
			}
			
			set
			{
				LP _ = this;
				_.m(value);
			}
			
		}
		
		[gN]
		protected bool Use100Continue
		{
			get
			{
				LP _ = this;
				return _.bP();
			}
			
			set
			{
				LP _ = this;
				_.j(value);
			}
			
		}
		
		[gN]
		protected bool IgnoreUnknownTransferEncodings
		{
			get
			{
				LP _ = this;
				return _.bu();
			}
			
			set
			{
				LP _ = this;
				_.I(value);
			}
			
		}
		
		[gN]
		protected bool ForceNTLMAuth
		{
			get
			{
				LP _ = this;
				return _.ba();
			}
			
			set
			{
				LP _ = this;
				_.sF(value);
			}
			
		}
		
		[gN]
		protected string bn_
		{
			get
			{
				LP _ = this;
				return _.bw();
			}
			
			set
			{
				LP _ = this;
				_.ss(value);
			}
			
		}
		
		public La bX()
		{
			LP _ = this;
			return _.h();
		}
		
		[gu("KeepAlivePolicyEnum")]
		public int bo_
		{
			get
			{
				LP _ = this;
				return _.o();
			}
			
			set
			{
				LP _ = this;
				_.w(value);
			}
			
		}
		
		/// <summary>
		/// Order matters: CC sets D before any handler can fire, cth must exist before SJ attaches
		/// to it and before La and LW are built around it, and dbu then receives the byte counters
		/// s and u.
		/// </summary>
		public LP(object AOwner, object ACreator) : base(AOwner, ACreator)
		{
			CC(AOwner, ACreator);
			cth = new SBHTTPSClient.TElHTTPSClient((SBBaseClasses.TSBComponentBase)null);
			SJ();
			ctk = new La(cth);
			ctl = new LW(cth);
			dbu.Dv(new ZS(s));
			dbu.DQ(new ZS(u));
			cti = new Cx();
			ctj = new Cx();
			ctm = "";
		}
		
		/// <summary>
		/// Each owned object is passed to ga.L by reference and the result stored back; the base SU
		/// runs last.
		/// </summary>
		public override void SU()
		{
			object TObj;
			TObj = cth;
			ga.L(ref TObj);
			cth = (SBHTTPSClient.TElHTTPSClient)(TObj);
			TObj = ctk;
			ga.L(ref TObj);
			ctk = (La)(TObj);
			TObj = ctl;
			ga.L(ref TObj);
			ctl = (LW)(TObj);
			TObj = cti;
			ga.L(ref TObj);
			cti = (Cx)(TObj);
			TObj = ctj;
			ga.L(ref TObj);
			ctj = (Cx)(TObj);
			base.SU();
		}
		
		/// <summary>
		/// Returns the shared VV instance built in VV's static constructor, whose SW and O report
		/// LP and create new LP objects.
		/// </summary>
		public override Zx.VO Sl()
		{
			return LP.VV.a;
		}
		
		public partial class VV : Zx.VO
		{
			static VV()
			{
				a = new LP.VV();
			}
			
			public VV() : base()
			{
			}
			
			public override Type SW()
			{
				return typeof(LP);
			}
			
			public override Object O(Object AOwner, Object ACreator)
			{
				return new LP(AOwner, ACreator);
			}
		}
	}
}
