/*
 * Builds one outgoing SAML 2.0 request or response from settings held in this object and writes it
 * out. GU must run first: it makes new encryption and signature handlers, builds the request in v
 * or the response in o for the chosen content type, and fills the shared header fields. Assertions
 * can then be added to the list in eoz with WY and Gy, or removed, before Gc, GS, WB or Wq
 * serialize the document. Output is either the XML itself (binding type 0) or the form a SOAP,
 * POST, redirect or artifact binding produces, chosen by D.
 */
using System;
using System.Collections;

using SBCustomCertStorage;
using System.IO;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSec;
using SBXMLUtils;
using SBStrUtils;
using SBStreams;
using SBUtils;

namespace sbx200N
{
	public class nGm : nOd
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is an nOY; otherwise it stays null.
		/// </summary>
		protected nOY eox;
		/// <summary>
		/// GU resets v and o, then sets v for content types 1 to 10 and o for type 11, so after a
		/// successful GU exactly one of them is non-null.
		/// </summary>
		protected TElSAMLRequestAbstractType v;
		protected TElSAMLStatusResponseType o;
		/// <summary>
		/// After GU this is a TElSAMLEncryptionHandler, passed to every issuer, name ID, attribute
		/// and encrypted assertion builder; Q is the TElSAMLSignatureHandler attached to signed
		/// items.
		/// </summary>
		protected TElSAMLSecurityHandler eoy;
		protected TElSAMLSecurityHandler Q;
		/// <summary>
		/// Live assertion list of the current document, taken from the response or the
		/// authorization query's evidence; null when the chosen document type carries no
		/// assertions.
		/// </summary>
		protected ArrayList eoz;
		protected TElMemoryCertStorage E;
		/// <summary>
		/// Selects how raw output is written: true saves the DOM document directly, false writes
		/// the UTF-8 bytes of the root's outer XML.
		/// </summary>
		protected bool epa;
		protected string A;
		/// <summary>
		/// Collection settings come in pairs: an owned collection (here epb) and an exposed
		/// reference (epc) that either points at that owned collection or is null; getters return
		/// the exposed reference.
		/// </summary>
		protected nOX epb;
		protected nOX epc;
		protected nGu epd;
		protected string j;
		protected nGi epe;
		protected nGV q;
		protected nGV epf;
		protected nOE F;
		protected nOE epg;
		protected nOn eph;
		protected nOn l;
		protected nGi epi;
		protected mn epj;
		protected mO epk;
		protected mO H;
		protected nGE epl;
		protected nOE epm;
		protected nOE u;
		protected string r;
		protected nGr k;
		protected string epn;
		protected string K;
		protected nGT epo;
		protected nGT epp;
		protected nOX C;
		protected nOX epq;
		protected nGc epr;
		protected string eps;
		protected nGn ept;
		protected string epu;
		protected nGi epv;
		/// <summary>
		/// epw holds the content type given to GU (1 to 11); epx holds the binding type read by Gc,
		/// GS and D.
		/// </summary>
		protected int epw;
		protected int epx;
		protected nGH b;
		protected nGK X;
		protected nGA epy;
		protected nGb M;
		protected mn epz;
		protected nGX eqa;
		protected nGd N;
		protected bool eqb;
		protected nGQ eqc;
		protected nGT eqd;
		protected nGT eqe;
		protected mn eqf;
		protected nGi eqg;


		/// <summary>
		/// Guard used before any output: throws 30408711 when GU has not built a request or
		/// response.
		/// </summary>
		protected void L()
		{
			if ((v == null) && (o == null))
				throw new fm(30408711, "New document is not created");
		}


		/// <summary>
		/// Copies the shared header settings onto a new request: consent, destination, version, ID
		/// and issue time. When fc.t accepts eps a fresh ID is generated, otherwise eps is used as
		/// given; r is handled the same way for IssueInstant, falling back to the current UTC time.
		/// </summary>
		protected void G(TElSAMLRequestAbstractType request)
		{
			request.Consent = epn;
			request.Destination = j;
			request.Version = K;
			if (fc.t(eps))
				request.ID = SBXMLSAMLCore.__Global.GenerateID();
			else
				request.ID = eps;
			if (fc.t(r))
				request.IssueInstant = SBUtils.__Global.UTCNow();
			else
				request.IssueInstant = fc.y(r);
			request.Issuer = new TElSAMLIssuerElement();
			// The issuer is built from epi with the encryption handler, so it can be emitted
			// encrypted.
			epi.c(request.Issuer, eoy);
			request.Signed = eqb;
			// The signature handler is attached only when signing is on; with eqb false the
			// request is left unsigned.
			if (eqb)
				request.Handler = Q;
		}


		/// <summary>
		/// Same header filling as G for a response, plus InResponseTo taken from A.
		/// </summary>
		protected void e(TElSAMLStatusResponseType response)
		{
			response.Consent = epn;
			response.Destination = j;
			response.Version = K;
			response.InResponseTo = A;
			if (fc.t(eps))
				response.ID = SBXMLSAMLCore.__Global.GenerateID();
			else
				response.ID = eps;
			if (fc.t(r))
				response.IssueInstant = SBUtils.__Global.UTCNow();
			else
				response.IssueInstant = fc.y(r);
			response.Issuer = new TElSAMLIssuerElement();
			epi.c(response.Issuer, eoy);
			response.Signed = eqb;
			if (eqb)
				response.Handler = Q;
		}


		/// <summary>
		/// The name ID element is created only when nameId.Q() is false. Each confirmation then
		/// gets a new slot from AddSubjectConfirmation and is written into it in list order.
		/// </summary>
		protected void n(nGi nameId, fr confirmations, TElSAMLSubjectElement subject)
		{
			if (!nameId.Q())
			{
				subject.ID = new TElSAMLNameIDElement();
				nameId.c(subject.ID, eoy);
			}

			for (int last = confirmations.Count - 1, i = 0; i <= last; ++i)
			{
				int index = subject.AddSubjectConfirmation();
				TElSAMLSubjectConfirmationElement confirmation = subject[index];
				(confirmations.p(i) as nGG).L(confirmation, eoy);
			}
		}


		/// <summary>
		/// Fills a full assertion from the settings in b and the attached collections. It throws
		/// 30408708 if no issuer is set, so an issuer must be configured before WY or Gy.
		/// </summary>
		protected void n(TElSAMLAssertionElement assertion)
		{
			nGm self = this;
			if (fc.t(b.mp()))
				assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
			else
				assertion.ID = b.mp();
			if (fc.t(b.mU()))
				assertion.IssueInstant = SBUtils.__Global.UTCNow();
			else
				assertion.IssueInstant = fc.y(b.mU());
			// The Conditions element is created when at least one condition exists or when the
			// NotBefore or NotOnOrAfter bound is set.
			if (epb.Count > 0 || !fc.t(b.mK()) || !fc.t(b.mi()))
			{
				assertion.Conditions = new TElSAMLConditionsElement();
				self.x(epb, assertion.Conditions);
				if (!fc.t(b.mK()))
					assertion.Conditions.NotBefore = fc.y(b.mK());
				if (!fc.t(b.mi()))
					assertion.Conditions.NotOnOrAfter = fc.y(b.mi());
			}
			assertion.Version = b.mX();
			assertion.Signed = b.mm();
			if (assertion.Signed)
				assertion.Handler = Q;
			if (!epv.Q())
			{
				assertion.Issuer = new TElSAMLIssuerElement();
				epv.c(assertion.Issuer, eoy);
			}
			else
				throw new fm(30408708, "Assertion issuer is not set");
			if (!epe.Q())
			{
				assertion.Subject = new TElSAMLSubjectElement();
				// The subject uses epm, the collection exposed through kd and z, as its
				// confirmations.
				self.n(epe, epm, assertion.Subject);
			}

			for (int lastStatement = q.Count - 1, statementIndex = 0; statementIndex <= lastStatement; ++statementIndex)
			{
				nWz statementInfo = q.p(statementIndex) as nWz;
				TElSAMLStatementAbstractType statement = statementInfo.t(eoy);
				assertion.AddStatement(statement);
				// Statement kind 1 is handled as an attribute statement: it is emptied, then gets
				// every attribute in eqd whose D() equals this statement's position. Example:
				// attributes with D() of 0, 2 and 0 put the first and third into statement 0.
				if (statementInfo.GR() == 1)
				{
					((TElSAMLAttributeStatementElement)statement).Clear();
					for (int lastAttribute = eqd.Count - 1, attributeIndex = 0; attributeIndex <= lastAttribute; ++attributeIndex)
					{
						nWj attributeInfo = eqd.p(attributeIndex) as nWj;
						if (attributeInfo.D() == statementIndex)
						{
							TElSAMLAttributeElement attribute = new TElSAMLAttributeElement();
							attributeInfo.a(attribute, eoy);
							((TElSAMLAttributeStatementElement)statement).AddAttribute(attribute);
						}
					}
				}
			}
		}


		/// <summary>
		/// Empties the target first, so calling it again does not duplicate conditions; then adds
		/// each condition's w() result in list order.
		/// </summary>
		protected void x(nOX conditions, TElSAMLConditionsElement element)
		{
			element.Clear();
			for (int last = conditions.Count - 1, i = 0; i <= last; ++i)
			{
				nGO condition = conditions.p(i) as nGO;
				element.AddCondition(condition.w());
			}
		}


		/// <summary>
		/// b.mF() picks the assertion form: 0 a reference by ID (mn), 1 a reference by URI (mR), 2
		/// a full assertion, 3 an encrypted assertion. Any other value throws 30408708.
		/// </summary>
		protected TElSAMLAssertionType c()
		{
			nGm self = this;
			TElSAMLAssertionType assertion;
			if (b.mF() == 0)
			{
				assertion = new TElSAMLAssertionIDRefElement();
				((TElSAMLAssertionIDRefElement)assertion).Value = b.mn();
			}
			else if (b.mF() == 1)
			{
				assertion = new TElSAMLAssertionURIRefElement();
				((TElSAMLAssertionURIRefElement)assertion).Value = b.mR();
			}
			else if (b.mF() == 2)
			{
				assertion = new TElSAMLAssertionElement();
				self.n((TElSAMLAssertionElement)assertion);
			}
			else if (b.mF() == 3)
			{
				assertion = new TElSAMLEncryptedAssertionElement();
				// The encrypted form gets the encryption handler before it is filled by the same
				// routine used for a plain assertion.
				assertion.Handler = eoy;
				self.n((TElSAMLEncryptedAssertionElement)assertion);
			}
			else
				throw new fm(30408708, "Invalid assertion type");
			return assertion;
		}


		/// <summary>
		/// Creates or truncates the file and writes data to it; null or empty data leaves an empty
		/// file. The finally block closes the stream even when the write fails.
		/// </summary>
		protected void R(string fileName, byte[] data)
		{
			Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				if (data != null && data.Length != 0)
					stream.Write(data, 0, data.Length);
			}
			finally
			{
				stream.Close();
			}
		}


		/// <summary>
		/// Wraps the document in the binding chosen by epx: 3 is redirect, 5 is redirect carrying
		/// an artifact, 4 is POST and 1 is SOAP. It returns the binding's output as UTF-8 bytes.
		/// </summary>
		protected byte[] D(TElXMLDOMDocument document)
		{
			byte[] artifactData = null;
			TElSAMLArtifact artifact = null;
			TElSAMLBinding binding = null;
			try
			{
				if ((epx == 3) || (epx == 5))
				{
					binding = new TElSAMLRedirectBinding();
					((TElSAMLRedirectBinding)binding).URL = epd.JJ();
					((TElSAMLRedirectBinding)binding).RelayState = epd.U();
					((TElSAMLRedirectBinding)binding).ForceSign = epd.Jq();
					// A null or empty value leaves the binding's default signature algorithm; the
					// encoding check below works the same way.
					if (((((epd.a()))) != null ? ((epd.a())) : "").Length > 0)
						((TElSAMLRedirectBinding)binding).SignatureAlg = epd.a();
					if (((((epd.p()))) != null ? ((epd.p())) : "").Length > 0)
						((TElSAMLRedirectBinding)binding).Encoding = epd.p();
					// Key material is given only when epd.B() is true and a certificate holder was
					// set through Gm.
					if (epd.B() && epz != null)
						((TElSAMLRedirectBinding)binding).KeyMaterial = epz.aq_.KeyMaterial;
					if (epx == 5)
					{
						artifact = new TElSAMLArtifact();
						// The artifact is built from M's type, endpoint index and source ID.
						artifact.Initialize(M.L());
						artifact.EndPointIndex = (ushort)M.e();
						artifact.SourceID = M.D();
						int size = 0;
						artifactData = SBUtils.__Global.EmptyArray();
						// The first SaveToBuffer runs on an empty buffer and sets size; the second
						// runs on the array fc.U returns for that size and fills it.
						artifact.SaveToBuffer(ref artifactData, ref size);
						artifactData = fc.U(artifactData, size);
						artifact.SaveToBuffer(ref artifactData, ref size);
					}
				}
				else if (epx == 4)
				{
					binding = new TElSAMLPOSTBinding();
					((TElSAMLPOSTBinding)binding).URL = eqc.D();
					((TElSAMLPOSTBinding)binding).Mode = nHz.D(eqc.n());
					((TElSAMLPOSTBinding)binding).RelayState = eqc.h();
					((TElSAMLPOSTBinding)binding).Body = eqc.w();
					if (((((eqc.a()))) != null ? ((eqc.a())) : "").Length > 0)
						((TElSAMLPOSTBinding)binding).FormTemplate = eqc.a();
				}
				else if (epx == 1)
					binding = new TElSAMLSOAPBinding();
				else
					fc.y(30408706, "Invalid SAML binding type: ");
				// The artifact variant sends only the artifact bytes. Otherwise content type 11 is
				// saved as a response and every other type as a request.
				if (epx == 5)
					return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactData));
				else if (epw == 11)
					return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
				else
					return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
			}
			finally
			{
				// Artifact and binding are passed through fc.Q here whether saving succeeded or
				// threw.
				object obj;
				if (artifact != null)
				{ obj = artifact; fc.Q(ref obj); artifact = (TElSAMLArtifact)obj; }
				if (binding != null)
				{ obj = binding; fc.Q(ref obj); binding = (TElSAMLBinding)obj; }
			}
		}


		public string x()
		{
			return A;
		}


		public void p(string value)
		{
			A = value;
		}


		public nOX e()
		{
			return epc;
		}


		/// <summary>
		/// A value that is already the exposed reference changes nothing. A non-null value goes to
		/// the owned collection's Ho and the exposed reference then points at the owned collection;
		/// null empties the owned collection and exposes null. The same pattern is used by x(nGV),
		/// U(nOE), c(nOn), z, Ge, Gb, Gh and Gl.
		/// </summary>
		public void m(nOX value)
		{
			if (value != epc)
			{
				if (value != null)
				{
					epb.Ho(value);
					epc = epb;
				}
				else
				{
					epb.Clear();
					epc = null;
				}
			}
		}


		public nGu B()
		{
			return epd;
		}


		public string J()
		{
			return j;
		}


		public void V(string value)
		{
			j = value;
		}


		public string O()
		{
			return epe.ToString();
		}


		/// <summary>
		/// Parsing goes through the type descriptor from Ml, which writes value into the subject
		/// name ID epe.
		/// </summary>
		public void h(string value)
		{
			((nOd.TD)Ml()).B(value, epe);
		}


		public nGV f()
		{
			return epf;
		}


		public void x(nGV value)
		{
			if (value != epf)
			{
				if (value != null)
				{
					q.Ho(value);
					epf = q;
				}
				else
				{
					q.Clear();
					epf = null;
				}
			}
		}


		public nOE U()
		{
			return epg;
		}


		public void U(nOE value)
		{
			if (value != epg)
			{
				if (value != null)
				{
					F.Ho(value);
					epg = F;
				}
				else
				{
					F.Clear();
					epg = null;
				}
			}
		}


		public nOn z()
		{
			return l;
		}


		public void c(nOn value)
		{
			if (value != l)
			{
				if (value != null)
				{
					eph.Ho(value);
					l = eph;
				}
				else
				{
					eph.Clear();
					l = null;
				}
			}
		}


		public string kM()
		{
			return epi.ToString();
		}


		public string kk()
		{
			return eqg.ToString();
		}


		public void S(string value)
		{
			((nOd.TD)Ml()).B(value, eqg);
		}


		public void f(string value)
		{
			((nOd.TD)Ml()).B(value, epi);
		}


		public mn kW()
		{
			return epj;
		}


		/// <summary>
		/// The old holder goes through fc.Q and the result is stored back; a non-null value is then
		/// replaced by a new mn filled by Hk from it. The certificate is read from it only when GU
		/// runs next.
		/// </summary>
		public void y(mn value)
		{
			object obj = epj; fc.Q(ref obj); epj = (mn)obj;
			if (value != null)
			{
				epj = new mn();
				epj.Hk(value);
			}
		}


		public nGE kv()
		{
			return epl;
		}


		public nOE kd()
		{
			return u;
		}


		public void z(nOE value)
		{
			if (value != u)
			{
				if (value != null)
				{
					epm.Ho(value);
					u = epm;
				}
				else
				{
					epm.Clear();
					u = null;
				}
			}
		}


		public string kL()
		{
			return r;
		}


		public void Go(string value)
		{
			r = value;
		}


		public nGr kc()
		{
			return k;
		}


		public string ki()
		{
			return epn;
		}


		public void GG(string value)
		{
			epn = value;
		}


		public string kx()
		{
			return K;
		}


		public void Gq(string value)
		{
			K = value;
		}


		public nGT ke()
		{
			return epp;
		}


		public void Ge(nGT value)
		{
			if (value != epp)
			{
				if (value != null)
				{
					epo.Ho(value);
					epp = epo;
				}
				else
				{
					epo.Clear();
					epp = null;
				}
			}
		}


		public nOX kB()
		{
			return epq;
		}


		public void Gb(nOX value)
		{
			if (value != epq)
			{
				if (value != null)
				{
					C.Ho(value);
					epq = C;
				}
				else
				{
					C.Clear();
					epq = null;
				}
			}
		}


		public nGc kq()
		{
			return epr;
		}


		public string kY()
		{
			return eps;
		}


		public void GW(string value)
		{
			eps = value;
		}


		public nGn kr()
		{
			return ept;
		}


		public string kA()
		{
			return epu;
		}


		public void GT(string value)
		{
			epu = value;
		}


		public string kJ()
		{
			return epv.ToString();
		}


		public void Gn(string value)
		{
			((nOd.TD)Ml()).B(value, epv);
		}


		public int kO()
		{
			return epw;
		}


		public int kf()
		{
			return epx;
		}


		public void GD(int value)
		{
			epx = value;
		}


		public nGH kU()
		{
			return b;
		}


		public nGK kT()
		{
			return X;
		}


		public nGA kH()
		{
			return epy;
		}


		public nGb ks()
		{
			return M;
		}


		public void Gp(nGb value)
		{
			object obj = M; fc.Q(ref obj); M = (nGb)obj;
			if (value != null)
			{
				M = new nGb();
				M.Hk(value);
			}
		}


		public mn kN()
		{
			return epz;
		}


		public void Gm(mn value)
		{
			object obj = epz; fc.Q(ref obj); epz = (mn)obj;
			if (value != null)
			{
				epz = new mn();
				epz.Hk(value);
			}
		}


		public nGX kP()
		{
			return eqa;
		}


		public nGd kg()
		{
			return N;
		}


		public bool kz()
		{
			return eqb;
		}


		public void Gk(bool value)
		{
			eqb = value;
		}


		public nGQ WM()
		{
			return eqc;
		}


		public nGT Wk()
		{
			return eqe;
		}


		public void Gl(nGT value)
		{
			if (value != eqe)
			{
				if (value != null)
				{
					eqd.Ho(value);
					eqe = eqd;
				}
				else
				{
					eqd.Clear();
					eqe = null;
				}
			}
		}


		/// <summary>
		/// Returns 0 rather than throwing when no assertion list exists.
		/// </summary>
		public int WW()
		{
			if (eoz != null)
				return eoz.Count;
			else
				return 0;
		}


		public mn Wv()
		{
			return eqf;
		}


		public void Gj(mn value)
		{
			object obj = eqf; fc.Q(ref obj); eqf = (mn)obj;
			if (value != null)
			{
				eqf = new mn();
				eqf.Hk(value);
			}
		}


		public bool Wd()
		{
			return epa;
		}


		public void GV(bool value)
		{
			epa = value;
		}


		public mO WL()
		{
			return H;
		}


		public void Gh(mO value)
		{
			if (value != H)
			{
				if (value != null)
				{
					epk.Ho(value);
					H = epk;
				}
				else
				{
					epk.Clear();
					H = null;
				}
			}
		}


		/// <summary>
		/// Q is a signature handler only after GU, so before then this returns "" and the matching
		/// setter does nothing. GU also replaces Q, so signature options must be set after GU and
		/// are lost when GU runs again.
		/// </summary>
		public string Wc()
		{
			if (Q is TElSAMLSignatureHandler)
				return SBXMLUtils.__Global.CanonicalizationMethodToURI(((TElSAMLSignatureHandler)Q).CanonicalizationMethod);
			else
				return "";
		}


		public void GA(string value)
		{
			// A null or empty URI is ignored and the handler keeps its current method.
			if ((Q is TElSAMLSignatureHandler) && ((value != null ? value.Length : 0) > 0))
				((TElSAMLSignatureHandler)Q).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(value);
		}


		public bool Wi()
		{
			// Returns true when there is no signature handler yet.
			if (Q is TElSAMLSignatureHandler)
				return ((TElSAMLSignatureHandler)Q).SignatureAfterIssuer;
			else
				return true;
		}


		public void Gi(bool value)
		{
			if (Q is TElSAMLSignatureHandler)
				((TElSAMLSignatureHandler)Q).SignatureAfterIssuer = value;
		}


		public string Wx()
		{
			if (Q is TElSAMLSignatureHandler)
				return SBXMLSec.__Global.SignatureMethodToURI(((TElSAMLSignatureHandler)Q).SignatureMethod);
			else
				return "";
		}


		public void Gx(string value)
		{
			if ((Q is TElSAMLSignatureHandler) && ((value != null ? value.Length : 0) > 0))
				((TElSAMLSignatureHandler)Q).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(value);
		}


		public string We()
		{
			if (Q is TElSAMLSignatureHandler)
				return SBXMLSec.__Global.DigestMethodToURI(((TElSAMLSignatureHandler)Q).DigestMethod);
			else
				return "";
		}


		public void Gr(string value)
		{
			if ((Q is TElSAMLSignatureHandler) && ((value != null ? value.Length : 0) > 0))
				((TElSAMLSignatureHandler)Q).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(value);
		}


		/// <summary>
		/// Routes four named signature options to their accessors, formatted by the descriptor's
		/// Mq; any other name goes to the base class.
		/// </summary>
		protected override string HE(string name)
		{
			nGm self = this;
			if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true))
				return Ml().Mq(self.Wc());
			else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true))
				return Ml().Mq(self.Wi());
			else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true))
				return Ml().Mq(self.Wx());
			else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true))
				return Ml().Mq(self.We());
			else
				return base.HE(name);
		}


		/// <summary>
		/// The setter side of HE: values are converted by the descriptor (D for URIs, J with
		/// default true for the flag) and then passed to GA, Gi, Gx or Gr.
		/// </summary>
		protected override void T(string name, string value)
		{
			nGm self = this;
			if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true))
				self.GA(Ml().D(value));
			else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true))
				self.Gi(Ml().J(value, true));
			else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true))
				self.Gx(Ml().D(value));
			else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true))
				self.Gr(Ml().D(value));
			else
				base.T(name, value);
		}


		/// <summary>
		/// Each paired collection starts with its exposed reference pointing at the new owned
		/// instance. The version defaults to "2.0", no certificate holders are set, and handlers
		/// and documents stay null until GU.
		/// </summary>
		public nGm(object owner, object tag) : base(owner, tag)
		{
			if (owner is nOY)
				eox = (nOY)owner;
			A = "";
			epb = new nOX();
			epc = epb;
			epd = new nGu();
			j = "";
			epe = new nGi();
			q = new nGV();
			epf = q;
			F = new nOE();
			epg = F;
			eph = new nOn();
			l = eph;
			epi = new nGi();
			epj = null;
			epl = new nGE();
			epm = new nOE();
			u = epm;
			r = "";
			eqg = new nGi();
			k = new nGr();
			epn = "";
			K = "2.0";
			epo = new nGT();
			epp = epo;
			C = new nOX();
			epq = C;
			epr = new nGc();
			eps = "";
			ept = new nGn();
			epu = "";
			epv = new nGi();
			epw = 0;
			b = new nGH();
			X = new nGK();
			epy = new nGA();
			F = new nOE();
			epg = F;
			M = new nGb();
			epz = null;
			eqa = new nGX();
			N = new nGd();
			eqb = false;
			eqc = new nGQ();
			eqd = new nGT();
			eqe = eqd;
			eqf = null;
			epa = false;
			eqh = "";
			E = null;
			epk = new mO();
			H = epk;
			eoy = null;
			Q = null;
			v = null;
			o = null;
		}


		/// <summary>
		/// Passes every owned object, handler and built document through fc.Q before the base
		/// teardown.
		/// </summary>
		public override void MP()
		{
			object obj = epb; fc.Q(ref obj); epb = (nOX)obj;
			obj = epd; fc.Q(ref obj); epd = (nGu)obj;
			obj = epe; fc.Q(ref obj); epe = (nGi)obj;
			obj = q; fc.Q(ref obj); q = (nGV)obj;
			obj = F; fc.Q(ref obj); F = (nOE)obj;
			obj = eph; fc.Q(ref obj); eph = (nOn)obj;
			obj = epi; fc.Q(ref obj); epi = (nGi)obj;
			obj = epj; fc.Q(ref obj); epj = (mn)obj;
			obj = epl; fc.Q(ref obj); epl = (nGE)obj;
			obj = epm; fc.Q(ref obj); epm = (nOE)obj;
			obj = eqg; fc.Q(ref obj); eqg = (nGi)obj;
			obj = k; fc.Q(ref obj); k = (nGr)obj;
			obj = epo; fc.Q(ref obj); epo = (nGT)obj;
			obj = C; fc.Q(ref obj); C = (nOX)obj;
			obj = epr; fc.Q(ref obj); epr = (nGc)obj;
			obj = ept; fc.Q(ref obj); ept = (nGn)obj;
			obj = epv; fc.Q(ref obj); epv = (nGi)obj;
			obj = b; fc.Q(ref obj); b = (nGH)obj;
			obj = X; fc.Q(ref obj); X = (nGK)obj;
			obj = epy; fc.Q(ref obj); epy = (nGA)obj;
			obj = M; fc.Q(ref obj); M = (nGb)obj;
			obj = epz; fc.Q(ref obj); epz = (mn)obj;
			obj = eqa; fc.Q(ref obj); eqa = (nGX)obj;
			obj = N; fc.Q(ref obj); N = (nGd)obj;
			obj = eqc; fc.Q(ref obj); eqc = (nGQ)obj;
			obj = eqd; fc.Q(ref obj); eqd = (nGT)obj;
			obj = eqf; fc.Q(ref obj); eqf = (mn)obj;
			obj = epk; fc.Q(ref obj); epk = (mO)obj;
			obj = E; fc.Q(ref obj); E = (TElMemoryCertStorage)obj;
			obj = eoy; fc.Q(ref obj); eoy = (TElSAMLSecurityHandler)obj;
			obj = Q; fc.Q(ref obj); Q = (TElSAMLSecurityHandler)obj;
			obj = v; fc.Q(ref obj); v = (TElSAMLRequestAbstractType)obj;
			obj = o; fc.Q(ref obj); o = (TElSAMLStatusResponseType)obj;
			base.MP();
		}


		/// <summary>
		/// Builds a new document of the given content type, discarding the previous one along with
		/// its handlers and certificate storage. Content type 0 throws 30408708 up front.
		/// </summary>
		public void GU(int contentType)
		{
			nGm self = this;
			if (contentType == 0)
				throw new fm(30408708, "Invalid output content type");
			epw = contentType;
			eoz = null;
			object obj = eoy; fc.Q(ref obj); eoy = (TElSAMLSecurityHandler)obj;
			obj = Q; fc.Q(ref obj); Q = (TElSAMLSecurityHandler)obj;
			obj = v; fc.Q(ref obj); v = (TElSAMLRequestAbstractType)obj;
			obj = o; fc.Q(ref obj); o = (TElSAMLStatusResponseType)obj;
			obj = E; fc.Q(ref obj); E = (TElMemoryCertStorage)obj;
			eoy = new TElSAMLEncryptionHandler();
			if (eqf != null)
				((TElSAMLEncryptionHandler)eoy).Certificate = eqf.aq_;
			Q = new TElSAMLSignatureHandler();
			((TElSAMLSignatureHandler)Q).ValidateReferences = true;
			if (epj != null)
				((TElSAMLSignatureHandler)Q).Certificate = epj.aq_;
			// Certificate storage is built only when the exposed reference H is set and epk holds
			// items; the signature handler then uses it.
			if (H != null && epk.Count > 0)
			{
				E = new TElMemoryCertStorage(null);
				ml.g(epk, E, true);
				((TElSAMLSignatureHandler)Q).CertStorage = E;
			}
			if (epw == 1)
			{
				v = new TElSAMLAssertionIDRequestElement();
				k.D((TElSAMLAssertionIDRequestElement)v);
			}
			else if (epw == 2)
			{
				v = new TElSAMLSubjectQueryElement();
				// Query and authentication request types get a Subject only when the name ID eqg
				// is set or confirmations exist in F.
				if (!eqg.Q() || (F.Count > 0))
				{
					((TElSAMLSubjectQueryElement)v).Subject = new TElSAMLSubjectElement();
					self.n(eqg, F, ((TElSAMLSubjectQueryElement)v).Subject);
				}
			}
			else if (epw == 3)
			{
				v = new TElSAMLAuthnQueryElement();
				if (!eqg.Q() || (F.Count > 0))
				{
					((TElSAMLAuthnQueryElement)v).Subject = new TElSAMLSubjectElement();
					self.n(eqg, F, ((TElSAMLAuthnQueryElement)v).Subject);
				}
				ept.K((TElSAMLAuthnQueryElement)v);
			}
			else if (epw == 4)
			{
				v = new TElSAMLAttributeQueryElement();
				if (!eqg.Q() || (F.Count > 0))
				{
					((TElSAMLAttributeQueryElement)v).Subject = new TElSAMLSubjectElement();
					self.n(eqg, F, ((TElSAMLAttributeQueryElement)v).Subject);
				}

				for (int last = epo.Count - 1, i = 0; i <= last; ++i)
				{
					int index = ((TElSAMLAttributeQueryElement)v).AddAttribute();
					(epo.p(i) as nWj).a(((TElSAMLAttributeQueryElement)v)[index], eoy);
				}
			}
			else if (epw == 5)
			{
				v = new TElSAMLAuthzDecisionQueryElement();
				if (!eqg.Q() || (F.Count > 0))
				{
					((TElSAMLAuthzDecisionQueryElement)v).Subject = new TElSAMLSubjectElement();
					self.n(eqg, F, ((TElSAMLAuthzDecisionQueryElement)v).Subject);
				}
				epy.w((TElSAMLAuthzDecisionQueryElement)v);
			}
			else if (epw == 6)
			{
				v = new TElSAMLAuthnRequestElement();
				if (!eqg.Q() || (F.Count > 0))
				{
					((TElSAMLAuthnRequestElement)v).Subject = new TElSAMLSubjectElement();
					self.n(eqg, F, ((TElSAMLAuthnRequestElement)v).Subject);
				}

				// Each nOn entry becomes an IDP entry under Scoping, then N and the collection C
				// add the remaining settings and conditions.
				for (int last = eph.Count - 1, i = 0; i <= last; ++i)
				{
					int index = ((TElSAMLAuthnRequestElement)v).Scoping.IDPList.AddIDPEntry();
					(eph.p(i) as nGW).c(((TElSAMLAuthnRequestElement)v).Scoping.IDPList[index]);
				}
				N.e(C, (TElSAMLAuthnRequestElement)v);

				for (int last = C.Count - 1, i = 0; i <= last; ++i)
					((TElSAMLAuthnRequestElement)v).Conditions.AddCondition((C.p(i) as nGO).w());
			}
			else if (epw == 7)
			{
				v = new TElSAMLManageNameIDRequestElement();
				epl.L((TElSAMLManageNameIDRequestElement)v, eoy);
			}
			else if (epw == 8)
			{
				v = new TElSAMLLogoutRequestElement();
				epr.w((TElSAMLLogoutRequestElement)v, eoy);
			}
			else if (epw == 9)
			{
				v = new TElSAMLNameIDMappingRequestElement();
				X.K((TElSAMLNameIDMappingRequestElement)v, eoy);
			}
			else if (epw == 10)
			{
				v = new TElSAMLArtifactResolveElement();
				((TElSAMLArtifactResolveElement)v).Artifact = epu;
			}
			else if (epw == 11)
			{
				// eqa.c() picks the response kind: 0 a plain response, 1 an artifact response, 2 a
				// manage-name-ID response. Any other value leaves o null, and the check at the end
				// then throws 30408706.
				if (eqa.c() == 0)
					o = new TElSAMLResponseElement();
				else if (eqa.c() == 1)
					o = new TElSAMLArtifactResponseElement();
				else if (eqa.c() == 2)
					o = new TElSAMLManageNameIDResponseElement();
				eqa.a(o, eoy);
			}
			else
				throw new fm(30408708, "Invalid output content type");
			// Header fields are filled last, after the type-specific content. Only a plain
			// response or an authorization query that already has evidence exposes an assertion
			// list.
			if (v != null)
			{
				self.G(v);
				if (v is TElSAMLAuthzDecisionQueryElement && ((TElSAMLAuthzDecisionQueryElement)v).Evidence != null)
					eoz = ((TElSAMLAuthzDecisionQueryElement)v).Evidence.GetAssertions();
			}
			else if (o != null)
			{
				self.e(o);
				if (o is TElSAMLResponseElement)
					eoz = ((TElSAMLResponseElement)o).GetAssertions();
			}
			else
				throw new fm(30408706, "Invalid output content type");
		}


		/// <summary>
		/// Writes the built document to the caller's stream; the stream is neither rewound nor
		/// closed here.
		/// </summary>
		public void Gc(Stream stream)
		{
			nGm self = this;
			byte[] data = null;
			self.L();
			TElXMLDOMDocument document = new TElXMLDOMDocument();
			try
			{
				TElXMLDOMElement root;
				if (v != null)
					root = v.SaveToXML(document);
				else if (o != null)
					root = o.SaveToXML(document);
				else
					root = null;
				document.AppendChild(root);
				// Binding type 0 writes raw XML; every other value goes through D.
				if (epx == 0)
				{
					if (!epa)
					{
						string xml = document.DocumentElement.OuterXML;
						data = SBStrUtils.__Global.StrToUTF8(xml);
					}
					if (epa)
						document.SaveToStream(stream);
					else
						SBStreams.__Global.StreamWrite(stream, data);
				}
				else
				{
					data = self.D(document);
					SBStreams.__Global.StreamWrite(stream, data);
				}
			}
			finally
			{
				// The temporary DOM document goes through fc.Q whether writing succeeded or threw.
				object obj = document; fc.Q(ref obj); document = (TElXMLDOMDocument)obj;
			}
		}


		/// <summary>
		/// File counterpart of Gc. Raw output without epa uses GetOuterXMLCanonical with argument 1
		/// rather than the plain outer XML.
		/// </summary>
		public void GS(string fileName)
		{
			nGm self = this;
			self.L();
			TElXMLDOMDocument document = new TElXMLDOMDocument();
			try
			{
				TElXMLDOMElement root;
				if (v != null)
					root = v.SaveToXML(document);
				else if (o != null)
					root = o.SaveToXML(document);
				else
					root = null;
				document.AppendChild(root);
				if (epx == 0)
				{
					if (!epa)
					{
						string xml = document.DocumentElement.GetOuterXMLCanonical((short)1);
						byte[] data = SBStrUtils.__Global.StrToUTF8(xml);
						self.R(fileName, data);
					}
					else
						document.SaveToFile(fileName);
				}
				else
				{
					byte[] encoded = self.D(document);
					self.R(fileName, encoded);
				}
			}
			finally
			{
				object obj = document; fc.Q(ref obj); document = (TElXMLDOMDocument)obj;
			}
		}


		/// <summary>
		/// Serializes through Gc into a memory stream, rewinds it to position 0 and reads all of it
		/// back.
		/// </summary>
		public byte[] WB()
		{
			nGm self = this;
			MemoryStream stream = new MemoryStream();
			try
			{
				self.Gc(stream);
				SBStreams.__Global.StreamSetPosition(stream, 0L);
				return SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				object obj = stream; fc.Q(ref obj); stream = (MemoryStream)obj;
			}
		}


		/// <summary>
		/// Same bytes as WB, decoded from UTF-8.
		/// </summary>
		public string Wq()
		{
			nGm self = this;
			return SBStrUtils.__Global.UTF8ToStr(self.WB());
		}


		/// <summary>
		/// Appends an assertion built by c to the current document and returns its index. An
		/// authorization query with no evidence gets an evidence element here first, so such a
		/// query can still take assertions.
		/// </summary>
		public int WY()
		{
			nGm self = this;
			if (v != null && v is TElSAMLAuthzDecisionQueryElement && ((TElSAMLAuthzDecisionQueryElement)v).Evidence == null)
			{
				((TElSAMLAuthzDecisionQueryElement)v).Evidence = new TElSAMLEvidenceElement();
				eoz = ((TElSAMLAuthzDecisionQueryElement)v).Evidence.GetAssertions();
			}
			if (eoz == null)
				throw new fm(30408711, "Document not created or assertions are not supported for selected output type");
			return eoz.Add(self.c());
		}


		/// <summary>
		/// Resets the assertion settings so the next WY starts fresh. It empties the subject
		/// confirmations, conditions, statements and attributes, but leaves the exposed references
		/// as they were.
		/// </summary>
		public void Wr()
		{
			b.D();
			epv.f();
			epe.f();
			epm.Clear();
			epb.Clear();
			q.Clear();
			eqd.Clear();
		}


		/// <summary>
		/// Does nothing when there is no assertion list. The removed assertion goes through fc.Q,
		/// and later assertions move down by one index.
		/// </summary>
		public void Gf(int index)
		{
			if (eoz == null)
				return;
			if ((index < 0) || (index >= eoz.Count))
				fc.m(index, "Assertion index is out of bounds");
			TElSAMLAssertionType assertion = eoz[index] as TElSAMLAssertionType;
			object obj = assertion; fc.Q(ref obj); assertion = (TElSAMLAssertionType)obj;
			eoz.RemoveAt(index);
		}


		/// <summary>
		/// Passes every assertion through fc.Q, then empties the list.
		/// </summary>
		public void WA()
		{
			if ((eoz == null) || eoz.Count == 0)
				return;

			for (int last = eoz.Count - 1, i = 0; i <= last; ++i)
			{
				TElSAMLAssertionType assertion = eoz[i] as TElSAMLAssertionType;
				object obj = assertion; fc.Q(ref obj); assertion = (TElSAMLAssertionType)obj;
			}
			eoz.Clear();
		}


		/// <summary>
		/// Nests a new assertion from c inside the Advice of the assertion at index, creating
		/// Advice on first use. Returns -1 when that entry is a reference or encrypted form rather
		/// than a full assertion element.
		/// </summary>
		public int Gy(int index)
		{
			nGm self = this;
			int result = -1;
			if (eoz == null)
				throw new fm(30408711, "Document not created or assertions are not supported for selected output type");
			if (index < 0 || index >= eoz.Count)
				fc.m(index, "Assertion index is out of bounds");
			TElSAMLAssertionType assertion = eoz[index] as TElSAMLAssertionType;
			if (assertion is TElSAMLAssertionElement)
			{
				if (((TElSAMLAssertionElement)assertion).Advice == null)
					((TElSAMLAssertionElement)assertion).Advice = new TElSAMLAdviceElement();
				result = ((TElSAMLAssertionElement)assertion).Advice.AddAssertion(self.c());
			}
			return result;
		}


		/// <summary>
		/// Drops the whole Advice of the assertion at index; entries that are not full assertion
		/// elements are left alone.
		/// </summary>
		public void Gz(int index)
		{
			if (eoz == null)
				throw new fm(30408711, "Document not created or assertions are not supported for selected output type");
			if ((index < 0) || (index >= eoz.Count))
				fc.m(index, "Assertion index is out of bounds");
			TElSAMLAssertionType assertion = eoz[index] as TElSAMLAssertionType;
			if (assertion is TElSAMLAssertionElement)
			{
				TElSAMLAdviceElement advice = ((TElSAMLAssertionElement)assertion).Advice;
				object obj = advice; fc.Q(ref obj); advice = (TElSAMLAdviceElement)obj;
				((TElSAMLAssertionElement)assertion).Advice = null;
			}
		}


		/// <summary>
		/// Removes one nested advice assertion. When the last one goes, the Advice element itself
		/// is dropped so no empty Advice is written.
		/// </summary>
		public void y(int index, int adviceIndex)
		{
			if (eoz == null)
				throw new fm(30408711, "Document not created or assertions are not supported for selected output type");
			if (index < 0 || index >= eoz.Count)
				fc.m(index, "Assertion index is out of bounds");
			TElSAMLAssertionType assertion = eoz[index] as TElSAMLAssertionType;
			if (assertion is TElSAMLAssertionElement)
			{
				if (adviceIndex < 0 || adviceIndex >= ((TElSAMLAssertionElement)assertion).Advice.AssertionCount)
					fc.m(adviceIndex, "Advice assertion index is out of bounds");
				TElSAMLAdviceElement advice = ((TElSAMLAssertionElement)assertion).Advice;
				advice.RemoveAssertion(adviceIndex);
				if (advice.AssertionCount == 0)
				{
					object obj = advice; fc.Q(ref obj); advice = (TElSAMLAdviceElement)obj;
					((TElSAMLAssertionElement)assertion).Advice = null;
				}
			}
		}


		/// <summary>
		/// Returns the single shared descriptor instance created by Tn's static constructor.
		/// </summary>
		public override fY.bp Ml()
		{
			return nGm.Tn.n;
		}


		/// <summary>
		/// Type descriptor for nGm: Ms reports the type and b creates a new instance for a given
		/// owner and tag.
		/// </summary>
		public class Tn : nOd.TD
		{
			public Tn() : base()
			{
			}


			public override Type Ms()
			{
				return typeof(nGm);
			}


			static Tn()
			{
				n = new Tn();
			}


			public override object b(object owner, object tag)
			{
				return new nGm(owner, tag);
			}


			internal static readonly nGm.Tn n;
		}


	} // class nGm


} // namespace sbx200N
