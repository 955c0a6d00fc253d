/*
 * Extends a signing component with XAdES support. Apart from P and L, which read and write ecq,
 * every public getter and setter forwards to the field f. During signing, overridden hooks hand
 * the signature object dyu to f at several stages, and ui attaches a XAdES processor built from f
 * while ecq is set. When f.Kp() names a counter-signature, l builds the counter-signature
 * container inside the first existing signature element instead of the base element. Lz and PC
 * load an existing signature and run a timestamp or upgrade pass through a fresh vXm processor,
 * and the nested Ul class supplies the type and a factory.
 */
using System;
using System.IO;
using sb2005N;
using sb2012N;
using sb2001N;
using sb2013N;

namespace sbx200N
{
	[fW("XAdESSigner", 1795, "")]
	public class vNB : vXk
	{
		/// <summary>
		/// Created in the constructor and passed to Di.L in oh; members below use it without a null
		/// check, so they depend on it being set between those two points.
		/// </summary>
		protected vNv f;
		/// <summary>
		/// Decides whether ui attaches a XAdES processor; the constructor sets it to true, and L
		/// and P write and read it.
		/// </summary>
		protected bool ecq;
		
		/// <summary>
		/// N, x, T and H are the callbacks the constructor hands to f; each forwards to the
		/// matching Fire method on dys used as a vNH, and does nothing while dys is null.
		/// </summary>
		protected void N(byte [] data, string [] locations)
		{
			if(dys!=null)(dys as vNH).FireStoreCertificate(data, locations);
		}
		protected void x(byte [] data, string [] locations)
		{
			if(dys!=null)(dys as vNH).FireStoreCRL(data, locations);
		}
		protected void T(byte [] data, string [] locations)
		{
			if(dys!=null)(dys as vNH).FireStoreOCSPResponse(data, locations);
		}
		protected void H(string name, string detail, bool[] accept)
		{
			if(dys!=null)(dys as vNH).FireTLSCertValidate(name, detail, accept);
		}
		/// <summary>
		/// Reports the request text as a "TimestampRequest" notification and, when the source is a
		/// vXm, copies f's current "TimestampResponse" value onto it under the same name; nothing
		/// happens while dys is null.
		/// </summary>
		protected void g(DU source, string request)
		{
			if(dys!=null)
			{
				dys.FireNotification("TimestampRequest", request);
				if(source is vXm)((vXm)source).to("TimestampResponse", f.tX("TimestampResponse"));
			}
		}
		
		/// <summary>
		/// Only a vNH is stored; any other events object leaves dys unchanged.
		/// </summary>
		protected override void oQ(object events)
		{
			if(events is vNH)dys = (vNH)events;
		}
		
		protected override SBXMLSig.TElXMLSigner ui()
		{
			SBXMLSig.TElXMLSigner signer;
			signer = base.ui();
			// f.Kl runs on every call, but the processor steps run only while ecq is true, in this
			// order: f.P with dzh and dzi, then O, then the processor from f.Mv(true) is attached
			// to the signer, then f.Mo(dzo), and last the processor is handed to O under the
			// "XAdESSigner.AfterPrepareSigner.XAdESSigner" name.
			f.Kl();
			if(ecq)
			{
				f.P(dzh, dzi);
				((ll)f).O();
				signer.XAdESProcessor = f.Mv(true);
				f.Mo(dzo);
				O(0, "XAdESSigner.AfterPrepareSigner.XAdESSigner", signer.XAdESProcessor);
			}
			return signer;
		}
		
		protected override void ut()
		{
			base.ut();
		}
		
		protected override SBXMLCore.TElXMLDOMElement l(SBXMLCore.TElXMLDOMDocument document, string name, si settings)
		{
			SBXMLCore.TElXMLDOMElement result;
			// For a counter-signature the container is created inside an existing signature
			// element rather than where the base class would put it; null is returned if no
			// element is found or loading fails.
			if(SBStrUtils.__Global.StringEquals(f.Kp(), "XAdES.CounterSignature", true))
			{
				result = null;
				SBXMLCore.TElXMLNodeSet nodes = null;
				SBXMLSig.TElXMLVerifier verifier = null;
				SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = null;
				try {
					// Di.N(dze) selects between sP.At(dyt) and sP.Q, which also takes dze and dzf,
					// to collect the candidate nodes.
					if(Di.N(dze))nodes = sP.At(dyt);
					else nodes = sP.Q(dyt, dze, dzf);
					if(nodes!=null)
					{
						int count = nodes.Count;
						// Only the first element node is used: the break after the try block ends
						// the loop whether loading succeeded or not.
						for(int index = 0; index < count; index++)
						{
							SBXMLCore.TElXMLDOMNode node = nodes[index];
							if(node is SBXMLCore.TElXMLDOMElement)
							{
								verifier = new SBXMLSig.TElXMLVerifier(null);
								xadesVerifier = new SBXMLAdESIntf.TElXAdESVerifier(null);
								verifier.XAdESProcessor = xadesVerifier;
								try {
									verifier.Load((SBXMLCore.TElXMLDOMElement)node);
									// A signature without XAdES data throws here; the catch below
									// hands the exception to fQ.S while result is still null.
									if(!xadesVerifier.IsEnabled)throw new SBXMLDefs.EElXMLAdESError("Signature doesn't contain XAdES info");
									result = xadesVerifier.AddCounterSignatureContainer(null);
									// When neither dzk nor dyu has any references, the
									// counter-signature gets one reference to the existing
									// SignatureValue element; references already configured are
									// left as they are.
									if(dzk.get_Count() == 0 && dyu.References.Count == 0)
									{
										string id = sP.J(verifier.Signature.SignatureValue.XMLElement, eai, eaj);
										// The "#id" URI needs an id. If the element has none, the
										// value in ead is used once and then cleared so it is not
										// reused; otherwise "id-" plus Di.xh of a random value
										// bounded by 2147483647 is written onto the element.
										if(id == null || id.Length == 0)
										{
											if(!Di.N(ead))
											{
												id = ead;
												ead = "";
											}
											else id = string.Concat("id-", Di.xh((long)SBRandom.__Global.SBRndGenerate(2147483647u)));
											sP.I(verifier.Signature.SignatureValue.XMLElement, id, eai, eaj);
										}
										SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
										dyu.References.Add(reference);
										// For example, an element id of id-42 gives the URI
										// "#id-42"; URINode points at the same element.
										reference.URI = string.Concat("#", id);
										reference.URINode = verifier.Signature.SignatureValue.XMLElement;
									}
								}
								catch(System.Exception error)
								{
									fQ.S(error, "Failed to load signature data");
								}
								break;
							}
						}
					}
				}
				finally
				{
					// Each of the three locals goes through Di.L by reference and is cast back, on
					// success and failure alike; the object temp is needed because the parameter
					// is an object reference.
					object temp = nodes; Di.L(ref temp); nodes = (SBXMLCore.TElXMLNodeSet)temp;
					temp = verifier; Di.L(ref temp); verifier = (SBXMLSig.TElXMLVerifier)temp;
					temp = xadesVerifier; Di.L(ref temp); xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)temp;
				}
			}
			else result = base.l(document, name, settings);
			return result;
		}
		
		/// <summary>
		/// uo, up and uu let the base step run first and then pass dyu to f; up passes it twice, to
		/// Ml and then to MU, in that order.
		/// </summary>
		protected override void uo()
		{
			base.uo();
			f.MW(dyu);
		}
		
		protected override void up()
		{
			base.up();
			f.Ml(dyu);
			f.MU(dyu);
		}
		
		protected override void uu()
		{
			base.uu();
			f.MP(dyu);
		}
		
		/// <summary>
		/// The order is reversed here: f.oz runs before the base step.
		/// </summary>
		protected override void uY()
		{
			f.oz();
			base.uY();
		}
		
		/// <summary>
		/// From here on, each getter and setter passes straight through to f, except P and L, which
		/// read and write ecq.
		/// </summary>
		public bool P()
		{
			return ecq;
		}
		
		public void L(bool value)
		{
			ecq = value;
		}
		
		public int O()
		{
			return f.Ke();
		}
		
		public void P([DX("XAdESVersionEnum")] int value)
		{
			f.MJ(value);
		}
		
		public int y()
		{
			return f.KM();
		}
		
		public void I([DX("XAdESFormEnum")] int value)
		{
			f.MN(value);
		}
		
		public string b()
		{
			return f.KO();
		}
		
		public void g(string value)
		{
			f.MH(value);
		}
		
		public string E()
		{
			return f.Ka();
		}
		
		public void V(string value)
		{
			f.MQ(value);
		}
		
		public bool j()
		{
			return f.cA();
		}
		
		public void b(bool value)
		{
			f.dd(value);
		}
		
		public bool M()
		{
			return f.cl();
		}
		
		public void H(bool value)
		{
			f.dt(value);
		}
		
		public int U()
		{
			return f.cq();
		}
		
		public void U([DX("RevocationCheckOption")] int value)
		{
			f.dh(value);
		}
		
		/// <summary>
		/// T reads through f cast to ll, while its setter x calls f.O directly.
		/// </summary>
		public lX T()
		{
			return ((ll)f).S();
		}
		
		public void x(lX value)
		{
			f.O(value);
		}
		
		public lX A()
		{
			return f.cc();
		}
		
		public void A(lX value)
		{
			f.j(value);
		}
		
		public lX V()
		{
			return f.ct();
		}
		
		public void F(lX value)
		{
			f.x(value);
		}
		
		public lN r()
		{
			return f.cO();
		}
		
		public void O(lN value)
		{
			f.I(value);
		}
		
		public lU I()
		{
			return f.cJ();
		}
		
		public void T(lU value)
		{
			f.Z(value);
		}
		
		/// <summary>
		/// Z, nW, nn, nX, nP and nO only read from f; no setter is offered for them here.
		/// </summary>
		public int Z()
		{
			return f.cf();
		}
		
		public int nW()
		{
			return f.cy();
		}
		
		public string nn()
		{
			return f.cb();
		}
		
		public Wm nX()
		{
			return f.cv();
		}
		
		public WE nP()
		{
			return f.cR();
		}
		
		public Wf nO()
		{
			return f.cp();
		}
		
		public lX ny()
		{
			return f.N();
		}
		
		public void LC(lX value)
		{
			f.g(value);
		}
		
		public lX nf()
		{
			return f.x();
		}
		
		public string nb()
		{
			return f.Kp();
		}
		
		public void LL(string value)
		{
			f.Ms(value);
		}
		
		public string nQ()
		{
			return f.Ky();
		}
		
		public void LP(string value)
		{
			f.MB(value);
		}
		
		public string nd()
		{
			return f.KB();
		}
		
		public void LI(string value)
		{
			f.MC(value);
		}
		
		public string nE()
		{
			return f.KC();
		}
		
		public void Ls(string value)
		{
			f.MD(value);
		}
		
		public string ns()
		{
			return f.KX();
		}
		
		public void Ld(string value)
		{
			f.MG(value);
		}
		
		public string nj()
		{
			return f.Kw();
		}
		
		public void Lg(string value)
		{
			f.Mr(value);
		}
		
		public string nM()
		{
			return f.rV();
		}
		
		public void LJ(string value)
		{
			f.yP(value);
		}
		
		public string nU()
		{
			return f.KS();
		}
		
		public void Le(string value)
		{
			f.MI(value);
		}
		
		public string nG()
		{
			return f.Ku();
		}
		
		public void LY(string value)
		{
			f.MZ(value);
		}
		
		public byte [] nT()
		{
			return f.Kh();
		}
		
		public void LV(byte [] value)
		{
			f.yM(value);
		}
		
		public string nk()
		{
			return f.Kz();
		}
		
		public void Ln(string value)
		{
			f.yy(value);
		}
		
		public string nA()
		{
			return f.tV();
		}
		
		public void Lb(string value)
		{
			f.yk(value);
		}
		
		public string nh()
		{
			return f.tK();
		}
		
		public void LH(string value)
		{
			f.yE(value);
		}
		
		public string nV()
		{
			return f.tr();
		}
		
		public void LU(string value)
		{
			f.yv(value);
		}
		
		public string nl()
		{
			return f.tO();
		}
		
		public void Lx(string value)
		{
			f.yl(value);
		}
		
		public string nr()
		{
			return f.tj();
		}
		
		public void Lk(string value)
		{
			f.yW(value);
		}
		
		public string nC()
		{
			return f.ty();
		}
		
		public void Lm(string value)
		{
			f.yU(value);
		}
		
		public string nI()
		{
			return f.rd();
		}
		
		public void LA(string value)
		{
			f.yf(value);
		}
		
		public string nZ()
		{
			return f.rM();
		}
		
		public void LF(string value)
		{
			f.yx(value);
		}
		
		public string XW()
		{
			return f.rO();
		}
		
		public void LO(string value)
		{
			f.yB(value);
		}
		
		public string Xn()
		{
			return f.ra();
		}
		
		public void LR(string value)
		{
			f.yC(value);
		}
		
		public int XX()
		{
			return f.cW();
		}
		
		public void LT(int value)
		{
			f.dr(value);
		}
		
		public bool XP()
		{
			return f.Ki();
		}
		
		public void LW(bool value)
		{
			f.Mf(value);
		}
		
		public bool XO()
		{
			return f.cH();
		}
		
		public void LQ(bool value)
		{
			f.dm(value);
		}
		
		/// <summary>
		/// Named values are routed by f.tQ: names it accepts are read from f, all others from the
		/// base class; s below applies the same split to writes.
		/// </summary>
		protected override string td(string name)
		{
			if(f.tQ(name))return f.tX(name);
			else return base.td(name);
		}
		
		protected override void s(string name, string value)
		{
			if(f.tQ(name))f.to(name, value);
			else base.s(name, value);
		}
		
		/// <summary>
		/// Wires five callbacks into f: certificate, CRL and OCSP storage, TLS certificate checks
		/// and timestamp notifications. It then turns ecq on, so signing attaches a XAdES processor
		/// by default.
		/// </summary>
		public vNB(object owner, object context)
		:base(owner, context)
		{
			f = new vNv();
			f.yD(new vXD(N));
			f.yI(new vXA(x));
			f.yZ(new vXZ(T));
			f.H(new lP(H));
			f.ka(new vNc(g));
			ecq = true;
		}
		
		/// <summary>
		/// f goes through Di.L before the base step runs.
		/// </summary>
		public override void oh()
		{
			object temp = f; Di.L(ref temp); f = (vNv)temp;
			base.oh();
		}
		
		[fZ("Timestamp")]
		public void Lz(int kind)
		{
			// Input is checked first: at least one of dyv, dyx or a non-empty dyy must be given,
			// dyv and dyx may not both be set, dyv must name an existing file, and dyw and i may
			// not both be set. Each failure goes to Di.w with code 1048578, or 39845889 for the
			// missing file.
			bool noInput = Di.N(dyv) && dyx == null && (dyy == null || dyy.Length == 0);
			if(noInput)Di.w(1048578, "Neither input filename nor an input stream have been provided");
			if(!Di.N(dyv) && dyx != null)Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			if(!Di.N(dyv) && !File.Exists(dyv))Di.w(39845889, "The input file does not exist");
			if(!Di.N(dyw) && i != null)Di.w(1048578, "Either output filename or output stream should be specified, but not both");
			((vXk)this).U();
			SBXMLSig.TElXMLVerifier verifier = null;
			vXm processor = null;
			try {
				SBXMLCore.TElXMLDOMElement signatureElement;
				// The signature element comes from sP.Av(dyt), or from sP.H with dze and dzf, as
				// chosen by Di.N(dze); a null element is passed to Di.T.
				if(Di.N(dze))signatureElement = sP.Av(dyt);
				else signatureElement = sP.H(dyt, dze, dzf);
				if(signatureElement == null)Di.T("Failed to load signature data");
				verifier = new SBXMLSig.TElXMLVerifier(null);
				// The processor gets the same TLS and timestamp callbacks as f. It is then given
				// to f.Mk before it is attached to the verifier and LP runs.
				processor = new vXm();
				processor.H(new lP(H));
				processor.XO(new vNc(g));
				f.Mk(processor);
				verifier.XAdESProcessor = processor.H(true);
				processor.LP();
				// Any exception thrown while loading or during the XAdES check goes to fQ.S.
				try {
					verifier.Load(signatureElement);
					if(!processor.Lk())Di.w(1048579, "The signature is not a XAdES signature");
				}
				catch(System.Exception error){
					fQ.S(error, "Failed to load signature data");
				}
				// The timestamp pass uses kind and the value from PO, which comes from f.Ka. f.ME
				// then gets the processor, and S runs only when processor.LY returns true.
				processor.A(kind, PO());
				f.ME(processor);
				if(processor.LY())S();
			}
			finally {
				// Both locals are passed to Di.L whether or not the pass completed.
				object temp = verifier; Di.L(ref temp); verifier = (SBXMLSig.TElXMLVerifier)temp;
				temp = processor; Di.L(ref temp); processor = (vXm)temp;
			}
		}
		
		/// <summary>
		/// Uses the same checks, loading and processor wiring as Lz; only the step where the
		/// processor runs differs.
		/// </summary>
		[fZ("Upgrade")]
		public void PC(int kind)
		{
			bool inputMissing = Di.N(dyv) && dyx == null && (dyy == null || dyy.Length == 0);
			if(inputMissing)Di.w(1048578, "Neither input filename nor an input stream have been provided");
			if(!Di.N(dyv) && dyx != null)Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			if(!Di.N(dyv) && !File.Exists(dyv))Di.w(39845889, "The input file does not exist");
			if(!Di.N(dyw) && i != null)Di.w(1048578, "Either output filename or output stream should be specified, but not both");
			((vXk)this).U();
			SBXMLSig.TElXMLVerifier signatureVerifier = null;
			vXm upgradeProcessor = null;
			try {
				SBXMLCore.TElXMLDOMElement element;
				if(Di.N(dze))element = sP.Av(dyt);
				else element = sP.H(dyt, dze, dzf);
				if(element == null)Di.T("Failed to load signature data");
				signatureVerifier = new SBXMLSig.TElXMLVerifier(null);
				upgradeProcessor = new vXm();
				upgradeProcessor.H(new lP(H));
				upgradeProcessor.XO(new vNc(g));
				f.Mk(upgradeProcessor);
				signatureVerifier.XAdESProcessor = upgradeProcessor.H(true);
				upgradeProcessor.LP();
				try {
					signatureVerifier.Load(element);
					if(!upgradeProcessor.Lk())Di.w(1048579, "The signature is not a XAdES signature");
				}
				catch(System.Exception loadError){
					fQ.S(loadError, "Failed to load signature data");
				}
				// Besides kind and PO, the upgrade step takes f.rQ as a third argument; the same
				// f.ME and LY-then-S steps follow.
				upgradeProcessor.H(kind, PO(), f.rQ());
				f.ME(upgradeProcessor);
				if(upgradeProcessor.LY())S();
			}
			finally {
				object holder = signatureVerifier; Di.L(ref holder); signatureVerifier = (SBXMLSig.TElXMLVerifier)holder;
				holder = upgradeProcessor; Di.L(ref holder); upgradeProcessor = (vXm)holder;
			}
		}
		
		/// <summary>
		/// Each of these protected properties wraps one getter and setter pair above, so reading or
		/// writing them reaches f in the same way.
		/// </summary>
		[Dv] protected string m { get { return nQ(); } set { LP(value); } }
		[Dv] protected string fm_ { get { return nd(); } set { LI(value); } }
		[Dv] protected string J { get { return nM(); } set { LJ(value); } }
		[Dv] protected string t { get { return ns(); } set { Ld(value); } }
		[Dv] protected string e { get { return nj(); } set { Lg(value); } }
		[Dv] protected string o { get { return nE(); } set { Ls(value); } }
		[Dv] protected string h { get { return nU(); } set { Le(value); } }
		[Dv] protected string Q { get { return nG(); } set { LY(value); } }
		[Dv] protected byte [] c { get { return nT(); } set { LV(value); } }
		[Dv] protected string w { get { return nk(); } set { Ln(value); } }
		[Dv] protected string G { get { return nA(); } set { Lb(value); } }
		[Dv] protected string D { get { return nh(); } set { LH(value); } }
		[Dv] protected string u { get { return nV(); } set { LU(value); } }
		[Dv] protected string nText { get { return nl(); } set { Lx(value); } }
		[Dv] protected string a { get { return nr(); } set { Lk(value); } }
		[Dv] protected string fn_ { get { return nC(); } set { Lm(value); } }
		[Dv] protected string p { get { return nI(); } set { LA(value); } }
		[Dv] protected string XText { get { return nZ(); } set { LF(value); } }
		[Dv] protected string cText { get { return XW(); } set { LO(value); } }
		[Dv] protected string BText { get { return Xn(); } set { LR(value); } }
		[Dv] protected bool B { get { return XP(); } set { LW(value); } }
		[Dv] protected int W { get { return XX(); } set { LT(value); } }
		[Dv] protected bool fo_ { get { return XO(); } set { LQ(value); } }
		
		/// <summary>
		/// n and X expose f's values through the O/P and y/I pairs.
		/// </summary>
		[DX("XAdESVersionEnum")] 
		public int n { get { return O(); } set { P(value); } }
		
		[DX("XAdESFormEnum")] 
		public int X { get { return y(); } set { I(value); } }
		
		/// <summary>
		/// Returns the same value as E, which f.Ka supplies; Lz and PC pass it to the processor.
		/// </summary>
		public string PO() { return E(); }
		
		[DX("RevocationCheckOption")] 
		public int fp_ { get { return U(); } set { U(value); } }
		
		/// <summary>
		/// Has no setter; it only reports f.cf through Z.
		/// </summary>
		[DX("ChainValidity")] 
		public int fq_ { get { return Z(); } }
		
		/// <summary>
		/// Every instance returns the single shared Ul instance n.
		/// </summary>
		public override Dr.Az oB()
		{
			return vNB.Ul.n;
		}
		
		/// <summary>
		/// Lets the component be created by type: oR reports vNB, and C builds a new one with the
		/// given owner and context; on and ov add nothing to the base.
		/// </summary>
		public class Ul: vXk.Uh
		{
			internal static readonly vNB.Ul n = new vNB.Ul();
			
			public Ul()
			{
			}
			
			public override System.Type oR()
			{
				return typeof(vNB);
			}
			
			public override object C(object owner, object context)
			{
				return new vNB(owner, context);
			}
			
			public override void on()
			{
				base.on();
			}
			public override void ov()
			{
				base.ov();
			}
		}
	}
}
