/*
 * Opens a PDF document, builds an advanced PAdES public key security handler from the stored
 * settings and signs in one of four ways: in a single call, in an Open/Sign/Close edit session,
 * externally through a remote sign event, or asynchronously through a serialized TElDCAsyncState.
 * Settings reach the fields through typed accessors and through the string-keyed km/z property
 * dispatch, which gives exq the first claim on every name. Library callbacks (validator prepared
 * and finished, remote sign, timestamp needed, widget preparation, TLS and chain events) are
 * passed on to the QKv in L when one is set. Shared state across calls: ewb holds the open
 * document, exy the handler of an edit-mode signature, eye the certificate storage rebuilt for
 * each run, and ezi the font cache that Lu releases.
 */
using System;
using System.IO;

namespace sbx220w {

	/// <summary>
	/// zO tags the class with the name PDFSigner; instances come from the nested rr factory at the
	/// end of the class, whose static A is what Ly returns.
	/// </summary>
	[zO("PDFSigner", 2050, "")]
	public class QKa : QKJ {
		/// <summary>
		/// Receiver for outgoing events, set by the constructor only when its first argument is a
		/// QKv. Every Fire call below is guarded by a null check, so with no receiver the events
		/// are skipped and M returns the zE.d() result.
		/// </summary>
		protected QKv L;
		/// <summary>
		/// Created once in the constructor and reused as the handler's TSPClient; exx.i points it
		/// at the current server before each run, and its OnTimestampNeeded, OnTSPError and exx.C
		/// callbacks lead to j, J and U(object).
		/// </summary>
		protected iG exx;
		/// <summary>
		/// Handler of a signature prepared in edit mode by a(); while it is non-null a() refuses a
		/// second signature, and only oU and Lu release it, so it lives from Sign until Close.
		/// </summary>
		protected SBPAdES.TElPDFAdvancedPublicKeySecurityHandler exy;
		/// <summary>
		/// Hash algorithm text handed to exx.i together with the server URL; read and written as
		/// TspHashAlgorithm.
		/// </summary>
		protected string exz;
		/// <summary>
		/// TspReqPolicy; when set, U(object) turns it into an OID request policy, otherwise the
		/// request policy is an empty array.
		/// </summary>
		protected string eya;
		/// <summary>
		/// TspAttemptCount, default 1, applied to the timestamp client before each request and
		/// again after each TSP error.
		/// </summary>
		protected int X;
		/// <summary>
		/// Signing certificate. Y replaces it with a new Qnc built from the caller's, so the
		/// caller's object is never stored. Null makes O skip signing and a() report an error,
		/// except for level 4 or when eyf.Uz() holds.
		/// </summary>
		protected Qnc eyb;
		/// <summary>
		/// Owned chain list; it is created once and afterwards changed only through ku and Clear,
		/// never replaced.
		/// </summary>
		protected QnT eyc;
		/// <summary>
		/// Chain certificates added to eye after the signing certificate; it either points at eyc
		/// or is null, as W sets it.
		/// </summary>
		protected QnT eyd;
		/// <summary>
		/// Per-run storage given to the handler as CertStorage: the signing certificate first, then
		/// the chain. H clears it after each run so nothing carries over to the next document.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage eye;
		/// <summary>
		/// Signature settings: level through UY(), hash name through OG(), policy through OO/Ok/OQ,
		/// and the last chain validation result in exd (log text), exc (validity) and D (reason),
		/// which O() resets at the start of each run.
		/// </summary>
		protected QKc eyf;
		/// <summary>
		/// Widget appearance settings; the constructor makes its F the same object as eyf.w_, so
		/// edits through either field reach one set of properties.
		/// </summary>
		protected QKU eyg;
		protected string eyh;
		/// <summary>
		/// TimestampResponse text. j clears it before each request, notification handlers may fill
		/// it through z, and a non-empty value is converted by xf.i and written as the response.
		/// </summary>
		protected string I;
		/// <summary>
		/// IncludeRevocationInfo and its two aliases; when true, S copies the known CRLs, OCSP
		/// responses and certificates into the handler's CustomRevocationInfo.
		/// </summary>
		protected bool eyi;
		/// <summary>
		/// DeepValidation, default true; p refuses level 3 signing when it is off.
		/// </summary>
		protected bool eyj;
		/// <summary>
		/// AutoCollectRevocationInfo, default true; E turns it off for the BASELINE-B/T and BR
		/// RB/RT profiles, and the LT/LTA update profiles force it on in oM.
		/// </summary>
		protected bool eyk;
		/// <summary>
		/// IncludeRevocationInfoToAdbeAttribute, default true.
		/// </summary>
		protected bool eyl;
		/// <summary>
		/// Signature size estimation strategy, default psesSmart; NU and oL convert it to and from
		/// the numbers 0 to 3.
		/// </summary>
		protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy eym;
		/// <summary>
		/// PredefinedSignatureSize, passed unchanged to the handler.
		/// </summary>
		protected int eyn;
		/// <summary>
		/// ExtraSpace given to each new signature.
		/// </summary>
		protected int eyo;
		/// <summary>
		/// IgnoreTimestampFailure, default false.
		/// </summary>
		protected bool eyp;
		/// <summary>
		/// UsePSS; when true and eye holds a certificate, QOG.y is applied to eye[0] with eyr and
		/// the hash name, and M reports Scheme=PSS to the external signer.
		/// </summary>
		protected bool eyq;
		/// <summary>
		/// SchemeParams text passed to QOG.y together with UsePSS.
		/// </summary>
		protected string eyr;
		/// <summary>
		/// Profile name such as PAdES.BASELINE-T or one of the BR.AD_ names, read by E, M and oM;
		/// an empty value makes no profile adjustments.
		/// </summary>
		protected string eys;
		/// <summary>
		/// When true and exn holds entries, the QKJ.U step runs after opening, both in O(bool,
		/// bool) and in Nj.
		/// </summary>
		protected bool e;
		/// <summary>
		/// OfflineMode for the handler, exposed through V and p.
		/// </summary>
		protected bool T;
		/// <summary>
		/// Index of the empty signature field to fill; -1 appends a new signature. A match on K
		/// overwrites it and it is not reset afterwards, so the value stays for later runs.
		/// </summary>
		protected int eyt;
		/// <summary>
		/// EmptyFullFieldName; when set, the empty field with this full name is searched and its
		/// index stored in eyt.
		/// </summary>
		protected string K;
		/// <summary>
		/// PolicyURI, added as a URI qualifier when a custom policy is set.
		/// </summary>
		protected string eyu;
		/// <summary>
		/// PolicyUNOrganization; together with eyw it decides whether a user notice qualifier is
		/// added.
		/// </summary>
		protected string q;
		/// <summary>
		/// PolicyUNNumbers, appended as notice numbers to the user notice qualifier in array order.
		/// </summary>
		protected int[] eyv;
		/// <summary>
		/// PolicyExplicitText for the user notice qualifier.
		/// </summary>
		protected string eyw;
		/// <summary>
		/// Commitments: comma separated list of known commitment names or OID text.
		/// </summary>
		protected string m;
		/// <summary>
		/// AssemblyOptions for the document, default 1, converted from text by QKL.O.
		/// </summary>
		protected int w;
		/// <summary>
		/// SignatureOptions applied to each new signature.
		/// </summary>
		protected int eyx;
		/// <summary>
		/// PAdESOptions for the handler, default 33.
		/// </summary>
		protected int eyy;
		/// <summary>
		/// ExtensionIdentifierMode, default peimNoExtensionIdentifier.
		/// </summary>
		protected SBPAdES.TSBPAdESExtensionIdentifierMode eyz;
		/// <summary>
		/// UseLegacyVisualStyle for the widget, default false.
		/// </summary>
		protected bool eza;
		/// <summary>
		/// AutoRotateSignature for the widget, default true.
		/// </summary>
		protected bool ezb;
		/// <summary>
		/// Async and external signing settings: ezc.R() selects PKCS1 (0) or PKCS7/CMS (1),
		/// ezc.YY() selects the state and request encoding mode, and Yd() gives the document ID.
		/// </summary>
		protected QOQ ezc;
		/// <summary>
		/// TransparentColor, -1 when unset; z keeps it exclusive with the X/Y sample point.
		/// </summary>
		protected int c;
		/// <summary>
		/// TransparentColorX and, in the next field, TransparentColorY; -1 means unset and z keeps
		/// the two set or unset together.
		/// </summary>
		protected int ezd;
		protected int eze;
		/// <summary>
		/// TransparentColorDelta, never negative after z stores it.
		/// </summary>
		protected int ezf;
		/// <summary>
		/// TextObjEncoding; only the value 2 has an effect here, switching new signatures to hex
		/// encoding.
		/// </summary>
		protected int ezg;
		/// <summary>
		/// FontDir; when set, f builds a composite font from files in this folder instead of
		/// looking up a standard or TrueType font.
		/// </summary>
		protected string ezh;
		/// <summary>
		/// Font cache mapping a resolved file path to a loaded TElOTFFileInfo; created on first use
		/// by g and emptied in Lu.
		/// </summary>
		protected SBStringList.TElStringList ezi;
		/// <summary>
		/// FontPaths searched by g; filled with QKL.R defaults the first time it is needed, or
		/// replaced outright by z.
		/// </summary>
		protected SBStringList.TElStringList ezj;
		/// <summary>
		/// Font name map filled by QKL.H, used by g for names without an extension and listed by
		/// NG.
		/// </summary>
		protected SBStringList.TElStringList ezk;
		/// <summary>
		/// CollectRevInfoForTimestamps for the handler.
		/// </summary>
		protected bool N;
		/// <summary>
		/// LastSignatureWidget, default true; x copies the widget callback's flag here so
		/// notification handlers can read or change it.
		/// </summary>
		protected bool ezl;
		/// <summary>
		/// UpdateKind, default "default"; "TimestampOnly" makes oM timestamp the chosen signature
		/// instead of updating its validation data.
		/// </summary>
		protected string ezm;
		/// <summary>
		/// AddOutputIntents bit set: bit 1 adds a GTS_PDFA1 intent and bit 2 a GTS_PDFX intent.
		/// </summary>
		protected int ezn;
		/// <summary>
		/// NewCustomSignedAttributes and, in the next field, the unsigned counterpart: name=value
		/// lines that R adds through C.
		/// </summary>
		protected string ezo;
		protected string ezp;
		
		/// <summary>
		/// Rebuilds h from exq's stores: h is cleared, the certificates copied, then one CRL slot
		/// per entry of exq.Y() and one OCSP slot per entry of exq.V(). Each loop is a walk over
		/// 0..count-1 written as if plus do-while, so an empty store adds nothing.
		/// </summary>
		protected void S(SBPDF.TElPDFPublicKeyRevocationInfo h) {
			byte[] v = null;
			h.Clear();
			QOf.y(exq.a(), (SBCustomCertStorage.TElCustomCertStorage)h.Certificates, false, true);
			// cg starts at count-1 and is raised to count inside the if, so the do-while stops
			// after the last index; with two CRLs it visits 0 and 1.
			int cg = exq.Y().get_Count() - 1;
			int ch = 0;
			int cj;
			if (ch <= cg) {
				cg++;
				do {
					cj = h.AddCRL();
					h[cj].Assign(exq.Y().b(ch).B);
					ch++;
				} while (ch != cg);
			}
			cg = exq.V().get_Count() - 1;
			ch = 0;
			if (ch <= cg) {
				cg++;
				do {
					cj = h.AddOCSPResponse();
					int db = 0;
					// The first SaveBasic call gets an empty buffer with db = 0; db as it comes
					// back sizes the buffer for the second call, and the db from that call trims
					// the buffer before it is stored.
					SBUtils.__Global.SetLength(ref v, db);
					exq.V().a(ch).S.SaveBasic(ref v, 0, ref db);
					SBUtils.__Global.SetLength(ref v, db);
					exq.V().a(ch).S.SaveBasic(ref v, 0, ref db);
					SBUtils.__Global.SetLength(ref v, db);
					h.set_OCSPResponses(cj, v);
					ch++;
				} while (ch != cg);
			}
		}
		
		/// <summary>
		/// Opens ewc into a new document for one run, resetting the run's results first and wiring
		/// the document events before Open is called.
		/// </summary>
		protected void O() {
			QKa ch = this;
			// ewm starts false; attaching files sets it, and O(bool, bool) uses it to decide
			// whether to save when no signature is made.
			ewm = false;
			// Validation results of an earlier run are cleared so the validator callback appends
			// to an empty log.
			eyf.exd = "";
			eyf.exc = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			eyf.D = 0;
			exv = "";
			exw = "";
			ch.R();
			ewb = new SBPDF.TElPDFDocument();
			try {
				ewb.DecryptionMode = 2;
				ewb.OwnActivatedSecurityHandlers = true;
				ewb.Adobe8Compatibility = false;
				// Event wiring: decryption info requests go to l, temporary streams for both the
				// document and its PDFFile to R, and widget preparation to x, which re-applies the
				// appearance.
				ewb.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(l);
				ewb.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(R);
				ewb.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(R);
				ewb.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(this.x);
				ch.l(0, "PDFSigner.BeforeOpenDocument.PDFDocument", ewb);
				ewb.Open(ewc);
				ch.l(0, "PDFSigner.AfterOpenDocument.PDFDocument", ewb);
			}
			catch (System.Exception h) {
				// On a failed open the document and exu are released through zE.J and i(false)
				// runs before the exception goes to Qys.H with the load message, so ewb does not
				// keep a half-opened document.
				object v = ewb;
				zE.J(ref v);
				ewb = (SBPDF.TElPDFDocument)v;
				ch.i(false);
				v = exu;
				zE.J(ref v);
				exu = (SBCustomCertStorage.TElCustomCertStorage)v;
				Qys.H(h, "Failed to load the file");
			}
		}
		
		/// <summary>
		/// Finishes a run. h is the success flag of the setup before it and v asks for an async
		/// start. With both true the document goes to InitiateAsyncOperation and that state is
		/// returned; otherwise ewb.Close receives h and null is returned. The finally block always
		/// releases ewb and exu, then calls i(h) and g().
		/// </summary>
		protected SBDC.TElDCAsyncState U(bool h, bool v) {
			QKa dx = this;
			SBDC.TElDCAsyncState cg = null;
			SBDC.TSBDCAsyncSignMethod ch;
			SBDCSec.TElDCClientPSKRequestSignatureHandler cj;
			SBDCSec.TElDCParameters db;
			object dd;
			try {
				try {
					// QKO.O runs only when setup succeeded, before either closing or starting the
					// async operation.
					if (h) ((QKO)dx).O();
					// Equivalent to v && h.
					if (! v ? false : h) {
						// The method comes from ezc.R(): 1 gives PKCS7, 0 gives PKCS1, and any
						// other value is reported as unsupported.
						ch = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (ezc.R() == 1) ch = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
						else if (ezc.R() == 0) ch = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						else zE.R(1048578, "Unsupported async sign method");
						cj = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						db = new SBDCSec.TElDCParameters();
						try {
							cj.KeyID = ezc.n();
							cj.KeySecret = ezc.E();
							// The neocps parameter is sent only when ezc.eic has at least one
							// character; null and empty both add nothing.
							string dq = ezc.eic;
							int ds;
							if ((object)dq != null) ds = dq.Length;
							else {
								ds = 0;
							}
							if (ds > 0) db.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(ezc.eic), 0);
							db.AsyncSignMethod = ch;
							db.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							db.SecurityParameters.SignatureHandler = cj;
							db.SecurityParameters.UseAuthenticatedRequests = true;
							db.SecurityParameters.HashAlgorithm = ezc.ehy;
							db.PublicKeyAlgorithm = ezc.ehz;
							db.DocumentID = ezc.Yd();
							// The document is not closed on this path; the returned state is what
							// O(bool, bool) serializes for SignAsyncBegin.
							cg = ewb.InitiateAsyncOperation(db, SBStrUtils.__Global.StrToUTF8(ezc.H()));
						}
						finally {
							// The parameters and the PSK handler are released after the call
							// whether it succeeded or not.
							dd = db;
							zE.J(ref dd);
							db = (SBDCSec.TElDCParameters)dd;
							dd = cj;
							zE.J(ref dd);
							cj = (SBDCSec.TElDCClientPSKRequestSignatureHandler)dd;
						}
					}
					else ewb.Close(h);
				}
				catch (System.Exception dk) {
					// h is cleared before Qys.H so that the finally block passes false to i.
					h = false;
					Qys.H(dk, "Failed to sign the file");
				}
			}
			finally {
				dd = ewb;
				zE.J(ref dd);
				ewb = (SBPDF.TElPDFDocument)dd;
				dx.i(h);
				dd = exu;
				zE.J(ref dd);
				exu = (SBCustomCertStorage.TElCustomCertStorage)dd;
				dx.g();
			}
			return cg;
		}
		
		/// <summary>
		/// Single-call signing. h requests external signing through OnRemoteSign and v an async
		/// start; the result is the serialized async state or an empty string. The document is
		/// opened, the inherited steps run in order, the handler is filled from the fields, and the
		/// finally block hands off to U(ch, v), which saves or starts the async operation only when
		/// ch is true.
		/// </summary>
		protected string O(bool h, bool v) {
			QKa ew = this;
			SBPDF.TElPDFSignature cg;
			bool ch;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler cj;
			bool db;
			int dd, dk, @do;
			System.Exception dq;
			SBDC.TElDCAsyncState ds;
			object dv;
			System.IO.MemoryStream dx;
			string eb = default;
			try {
				ewl = zE.d();
				cg = null;
				ch = false;
				ew.O();
				try {
					cj = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
					try {
						try {
							ew.n();
							((QKO)ew).C();
							((QKJ)ew).V();
							// Equivalent to e && exn.Count > 0.
							if (! e ? false : exn.get_Count() > 0) ((QKJ)ew).U();
							((QKO)ew).Q();
							// db marks a run with nothing to sign: plain signing, no certificate,
							// a level other than 4 and eyf.Uz() false. A certificate without a
							// private key is reported instead of skipped.
							db = false;
							if (!h && !v && eyf.UY() != 4 && !eyf.Uz()) {
								if (eyb == null) db = true;
								if (eyb == null ? false : ! eyb.A.PrivateKeyExists) zE.R(1048581, "The certificate does not have an associated private key");
							}
							// Level 4 produces a document timestamp with no signer, so external
							// and async modes are rejected for it.
							if ((h || v) && eyf.UY() == 4) zE.R(26214410, "The signature type is not supported with DC");
							// When there is nothing to sign, ch takes ewm, so the document is
							// still saved if attachments changed it.
							if (! db) {
								ew.Q(cj, h);
								// Field lookup by full name: for empty fields Sig1 and Sig2 with K
								// set to Sig2, eyt becomes 1. When no name matches, eyt keeps its
								// earlier value.
								if (! zE.l(this.K)) {
									dd = ewb.EmptySignatureFieldCount - 1;
									dk = 0;
									if (dk <= dd) {
										dd++;
										do {
											if (ewb.get_EmptySignatureFields(dk).FullFieldName == this.K) {
												eyt = dk;
												break;
											}
											dk++;
										} while (dk != dd);
									}
								}
								// A negative eyt appends a new signature field; otherwise the
								// empty field at that index receives the signature.
								if (eyt < 0) @do = ewb.AddSignature();
								else @do = ewb.AddSignature(eyt);
								cg = ewb.get_Signatures(@do);
								cg.Handler = cj;
								// f sets the widget appearance and d applies assembly options and
								// output intents before the handler options are filled in.
								ew.f(cg);
								ew.d(ewb);
								cj.PAdESOptions = eyy;
								cj.ExtensionIdentifierMode = eyz;
								cg.Options = eyx;
								// Hex encoding is used only when ezg is exactly 2.
								cg.UseHexEncoding = ezg == 2;
								// A non-empty eyf.Ua() sets the filter name; null and empty both
								// fall back to the fixed default name.
								string ek = eyf.Ua();
								int em;
								if ((object)ek != null) em = ek.Length;
								else {
									em = 0;
								}
								if (em > 0) cj.CustomName = eyf.Ua();
								else cj.CustomName = "Adobe.PPKLite";
								cj.OfflineMode = this.T;
								cj.HashAlgorithm = QOG.Ys(eyf.OG());
								cj.UsePSS = eyq;
								// eye is rebuilt for this run: the signing certificate first, so
								// eye[0] is the one QOG.y adjusts for PSS, then every certificate
								// of eyd.
								eye.Clear();
								if (eyb != null) eye.Add((SBX509.TElX509Certificate)eyb.A, true);
								if (eyd != null) QOf.R(eyd, (SBCustomCertStorage.TElCustomCertStorage)eye, false);
								cj.CertStorage = eye;
								if (!eyq ? false : eye.Count > 0) QOG.y(eye[0], eyr, eyf.OG());
								// p sets the PAdES type and checks level prerequisites; E runs
								// later so a profile can still promote a basic signature.
								ew.p(eyf.UY(), ref cj);
								// Timestamp server: when zE.l holds for eyh, TSPClient is null; an
								// http, https or virtual URL points exx at it with exz and the
								// configured hash name; any other scheme is reported as
								// unsupported.
								if (! zE.l(eyh)) if (!(! SBStrUtils.__Global.StringStartsWith(eyh, "http://", true) ? SBStrUtils.__Global.StringStartsWith(eyh, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(eyh, "virtual://", true) : true) {
										exx.i(eyh, exz, ew.NY().OG(), 0);
										cj.TSPClient = exx;
									}
									else zE.R(1048584, "Unsupported timestamp type");
								else cj.TSPClient = null;
								if (eyi) ew.S(cj.CustomRevocationInfo);
								cj.IncludeRevocationInfoToAdbeAttribute = eyl;
								cj.AutoCollectRevocationInfo = eyk;
								cj.IgnoreChainValidationErrors = exq.UU();
								cj.DeepValidation = eyj;
								// Level 3 always forces complete chain validation; other levels
								// take the setting from exq.UR().
								if (eyf.UY() == 3) cj.ForceCompleteChainValidation = true;
								else cj.ForceCompleteChainValidation = exq.UR();
								cj.SignatureSizeEstimationStrategy = eym;
								cj.PredefinedSignatureSize = eyn;
								cg.ExtraSpace = eyo;
								cj.IgnoreTimestampFailure = eyp;
								cj.CollectRevInfoForTimestamps = N;
								// Profile adjustments come last so they override the values
								// assigned above.
								ew.E(cj, cg);
								ch = true;
							}
							else ch = ewm;
						}
						catch (System.Exception er) {
							// The exception goes to Qys.Pm while ch is still false, so the finally
							// block skips the hook calls and U receives false.
							dq = er;
							Qys.Pm(dq);
						}
					}
					finally {
						// The BeforeSign hooks see the configured signature, handler and document
						// only when setup succeeded.
						if (ch) {
							ew.l(0, "PDFSigner.BeforeSign.PdfSignature", cg);
							ew.l(0, "PDFSigner.BeforeSign.SecurityHandler", cj);
							ew.l(0, "PDFSigner.BeforeSign.PDFDocument", ewb);
						}
						// U closes or starts the async operation before cj is released, so the
						// handler is still alive while the document is written.
						ds = ew.U(ch, v);
						dv = cj;
						zE.J(ref dv);
						cj = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)dv;
						// The async state is encoded as JSON when ezc.YY() is 4 and as XML
						// otherwise, then returned as UTF-8 text; without a state the result is
						// empty.
						if (ds != null) {
							dx = new System.IO.MemoryStream();
							try {
								if (ezc.YY() == 4) ds.SaveToStream(dx, SBDCJSONEnc.__Global.DCJSONEncoding());
								else ds.SaveToStream(dx, SBDCXMLEnc.__Global.DCXMLEncoding());
								eb = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(dx));
							}
							finally {
								dv = dx;
								zE.J(ref dv);
								dx = (System.IO.MemoryStream)dv;
							}
							dv = ds;
							zE.J(ref dv);
							ds = (SBDC.TElDCAsyncState)dv;
						}
						else eb = "";
					}
				}
				finally {
					// H runs after every attempt, clearing eye and calling exq.IT.
					ew.H();
				}
			}
			catch (zi) {
				// zi exceptions pass through unchanged; all others go to Qys.H with a generic
				// message.
				throw;
			}
			catch (System.Exception ev) {
				dq = ev;
				Qys.H(dq, "Operation failed");
			}
			return eb;
		}
		
		/// <summary>
		/// Edit-mode counterpart of O(bool, bool): the document is already open from Nj, and the
		/// handler is built the same way but kept in exy with ewm set, so the signature is written
		/// when oU calls U. Unlike O, a missing certificate is reported rather than skipped, and
		/// only one signature per session is allowed.
		/// </summary>
		protected void a(bool h) {
			QKa ef = this;
			// exy is non-null after an earlier Sign in this session and is only released by oU or
			// Lu.
			if (exy != null) zE.R(26214407, "The document has already been signed once during this session");
			try {
				if (!h && eyf.UY() != 4 && !eyf.Uz()) {
					if (eyb == null) zE.R(1048578, "No signing certificate is provided");
					if (! eyb.A.PrivateKeyExists) zE.R(1048581, "The certificate does not have an associated private key");
				}
				// Equivalent to h && level 4; document timestamps cannot be signed externally.
				if (! h ? false : eyf.UY() == 4) zE.R(26214410, "The signature type is not supported with DC");
				exy = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				ef.Q(exy, h);
				int v, cg;
				// Same field search as in O(bool, bool); a match updates eyt, which then persists.
				if (! zE.l(this.K)) {
					v = ewb.EmptySignatureFieldCount - 1;
					cg = 0;
					if (cg <= v) {
						v++;
						do {
							if (ewb.get_EmptySignatureFields(cg).FullFieldName == this.K) {
								eyt = cg;
								break;
							}
							cg++;
						} while (cg != v);
					}
				}
				int ch;
				if (eyt < 0) ch = ewb.AddSignature();
				else ch = ewb.AddSignature(eyt);
				SBPDF.TElPDFSignature cj = ewb.get_Signatures(ch);
				cj.Handler = exy;
				ef.f(cj);
				ef.d(ewb);
				exy.PAdESOptions = eyy;
				exy.ExtensionIdentifierMode = eyz;
				cj.Options = eyx;
				cj.UseHexEncoding = ezg == 2;
				string ds = eyf.Ua();
				int dv;
				if ((object)ds != null) dv = ds.Length;
				else {
					dv = 0;
				}
				if (dv > 0) exy.CustomName = eyf.Ua();
				else exy.CustomName = "Adobe.PPKLite";
				exy.OfflineMode = this.T;
				exy.HashAlgorithm = QOG.Ys(eyf.OG());
				exy.UsePSS = eyq;
				eye.Clear();
				if (eyb != null) eye.Add((SBX509.TElX509Certificate)eyb.A, true);
				if (eyd != null) QOf.R(eyd, (SBCustomCertStorage.TElCustomCertStorage)eye, false);
				exy.CertStorage = eye;
				// PSS parameters are set on the signing certificate only when UsePSS is on and eye
				// holds at least that certificate.
				if (!eyq ? false : eye.Count > 0) QOG.y(eye[0], eyr, eyf.OG());
				ef.p(eyf.UY(), ref exy);
				if (! zE.l(eyh)) if (!(! SBStrUtils.__Global.StringStartsWith(eyh, "http://", true) ? SBStrUtils.__Global.StringStartsWith(eyh, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(eyh, "virtual://", true) : true) {
						exx.i(eyh, exz, ef.NY().OG(), 0);
						exy.TSPClient = exx;
					}
					else zE.R(1048584, "Unsupported timestamp type");
				else exy.TSPClient = null;
				if (eyi) ef.S(exy.CustomRevocationInfo);
				exy.IncludeRevocationInfoToAdbeAttribute = eyl;
				exy.AutoCollectRevocationInfo = eyk;
				exy.IgnoreChainValidationErrors = exq.UU();
				exy.DeepValidation = eyj;
				if (eyf.UY() == 3) exy.ForceCompleteChainValidation = true;
				else exy.ForceCompleteChainValidation = exq.UR();
				exy.SignatureSizeEstimationStrategy = eym;
				exy.PredefinedSignatureSize = eyn;
				cj.ExtraSpace = eyo;
				exy.IgnoreTimestampFailure = eyp;
				exy.CollectRevInfoForTimestamps = N;
				ef.E(exy, cj);
				// ewm marks the document as changed so the later close saves it.
				ewm = true;
			}
			catch (zi) {
				throw;
			}
			catch (System.Exception dd) {
				Qys.H(dd, "Operation failed");
			}
		}
		
		/// <summary>
		/// Common handler wiring used by signing and updating. exq.O() runs first, validator events
		/// feed the two S overloads, and collected revocation data is reused across signatures.
		/// With v true, OnRemoteSign goes to J and the remote signature type comes from NV().R(),
		/// which is ezc.R() because NV returns Nr and Nr returns ezc: 1 selects CMS, 0 PKCS1, other
		/// values are reported.
		/// </summary>
		protected void Q(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler h, bool v) {
			QKa cg = this;
			exq.O();
			h.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(S);
			h.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(S);
			h.ReuseCollectedRevocationInfo = true;
			if (v) {
				h.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(this.J);
				h.RemoteSigningMode = true;
				if (cg.NV().R() == 1) h.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				else if (cg.NV().R() == 0) h.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else zE.R(1048578, "Unsupported async sign method");
				// With ExternalHashCalculation on, M tells the receiver InputIsHash=0 instead of
				// 1.
				h.RemoteSigningParams.ExternalHashCalculation = ezc.YO();
			}
		}
		
		/// <summary>
		/// Per-run cleanup called after O(bool, bool), after a failed Nj and after oU.
		/// </summary>
		protected void H() {
			eye.Clear();
			exq.IT();
		}
		
		/// <summary>
		/// Maps the level from eyf.UY() to a PAdES type and checks prerequisites. Levels 1 to 3
		/// become enhanced signatures with R attached to OnBeforeSign to add CMS attributes; 4
		/// becomes a document timestamp without R; any other value stays basic.
		/// </summary>
		protected void p(int h, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler v) {
			switch (h) {
				case 1:
					v.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					v.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(R);
					break;
				case 2:
					// Level 2 needs all three policy values; each null or empty one is reported
					// separately, PolicyID checked first.
					string ch = eyf.OO();
					int cj;
					if ((object)ch != null) cj = ch.Length;
					else {
						cj = 0;
					}
					if (cj == 0) zE.R(1048578, "PolicyID is required to create an EPES signature");
					string db = eyf.Ok();
					int dd;
					if ((object)db != null) dd = db.Length;
					else {
						dd = 0;
					}
					if (dd == 0) zE.R(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
					string dk = eyf.OQ();
					int @do;
					if ((object)dk != null) @do = dk.Length;
					else {
						@do = 0;
					}
					if (@do == 0) zE.R(1048578, "PolicyHash is required to create an EPES signature");
					v.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					v.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(R);
					break;
				case 3:
					// Level 3 needs deep validation and a timestamp server; level 4 needs only the
					// server.
					if (! eyj) zE.R(1048578, "DeepValidation must be switched on when creating LTV signatures");
					if (zE.l(eyh)) zE.R(1048578, "No timestamp server specified");
					v.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					v.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(R);
					break;
				case 4:
					if (zE.l(eyh)) zE.R(1048578, "No timestamp server specified");
					v.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
					break;
				default:
					v.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
					break;
			}
		}
		
		/// <summary>
		/// Applies widget appearance to a signature. Fonts, font objects and images are cleared
		/// first because x calls f again during widget preparation. Font choice: psfHelvetica when
		/// zE.l holds for the font name or eyg.Qx() is true; a composite font from FontDir when ezh
		/// is set; otherwise a standard Type1 font, or a TrueType font through g when the name is
		/// not a standard one.
		/// </summary>
		protected void f(SBPDF.TElPDFSignature h) {
			QKa cg = this;
			h.WidgetProps.ClearFonts();
			h.WidgetProps.ClearFontObjects();
			h.WidgetProps.ClearImages();
			// The third argument is true when the position anchor in eyg.ewv is 0.
			eyf.u(h, ewb, (int)eyg.ewv == 0, eyg);
			h.WidgetProps.UseExistingSize = true;
			h.WidgetProps.UseLegacyVisualStyle = eza;
			h.WidgetProps.AutoRotate = ezb;
			h.WidgetProps.PositionAnchor = eyg.ewv;
			h.WidgetProps.BackgroundPosition = eyg.eww;
			h.WidgetProps.BackgroundOffsetX = eyg.ewx;
			h.WidgetProps.BackgroundOffsetY = eyg.N;
			if (! zE.l(eyg.OQ()) ? eyg.Qx() : true) h.WidgetProps.StandardFont = SBPDF.TSBPDFStandardType1Font.psfHelvetica;
			else if (! zE.l(ezh)) {
					// Document versions of 120 or below are raised to 160 before a composite or
					// TrueType font is embedded; higher versions are left alone.
					if (ewb.DocumentVersion <= 120) ewb.DocumentVersion = 160;
					cg.b(ezh, eyg.OQ(), h.WidgetProps);
				}
				else {
					h.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(eyg.OQ());
					// A result of 0 from GetPDFStandardType1Font means the name is not one of the
					// standard fonts.
					if ((int)h.WidgetProps.StandardFont == 0) {
						if (ewb.DocumentVersion <= 120) ewb.DocumentVersion = 160;
						h.WidgetProps.TrueTypeFont = cg.g(zE.Y(eyg.OQ()));
					}
				}
		}
		
		/// <summary>
		/// Sets assembly options and adds output intents per ezn bits; with ezn 3 both GTS_PDFA1
		/// and GTS_PDFX are added, and the second call reuses the profile stream the first one
		/// created.
		/// </summary>
		protected void d(SBPDF.TElPDFDocument h) {
			QKa v = this;
			h.AssemblyOptions = w;
			if ((ezn & 1) > 0) v.d("GTS_PDFA1", h);
			if ((ezn & 2) > 0) v.d("GTS_PDFX", h);
		}
		
		/// <summary>
		/// Called from x when the pre-render event returns true in its second array.
		/// </summary>
		protected void S() => eyg.Q();
		
		/// <summary>
		/// Applies profile rules from eys after the handler is configured. BASELINE-B/T and BR
		/// RB/RT profiles turn automatic revocation collection off. Only while the type is still
		/// basic (0) do the listed profiles promote it to enhanced with R attached, the T, RT, RC
		/// and RA profiles get a built-in timestamp server when none is set, and RA forces complete
		/// chain validation.
		/// </summary>
		protected void E(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler h, SBPDF.TElPDFSignature v) {
			if (zE.l(eys)) return ;
			if (SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-B", true) || SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_1", true)) h.AutoCollectRevocationInfo = false;
			if ((int)h.PAdESSignatureType == 0) {
				if (SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-B", true) || SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_2", true)) {
					h.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					h.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(R);
				}
				// The built-in server is used only for timestamped profiles and only when zE.l
				// holds for eyh; an explicit server is kept.
				if (zE.l(eyh) && (SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_2", true))) {
						exx.i("https://freetsa.org/tsr", exz, "", 28932);
						h.TSPClient = exx;
					}
				if (! SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_1", true) ? SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_2", true) : true) h.ForceCompleteChainValidation = true;
			}
		}
		
		/// <summary>
		/// Adds the fixed policy of the matching BR.AD_ profile to the first signer through the
		/// private O; a name outside the eight listed adds nothing. R calls it only when no custom
		/// PolicyID is set, so a custom policy wins over the profile one.
		/// </summary>
		protected void M(SBCMS.TElSignedCMSMessage h) {
			QKa v = this;
			if (zE.l(eys)) return ;
			if (SBStrUtils.__Global.StringStartsWith(eys, "BR.AD_R", true)) if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RB_v1_0", true)) v.O("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RB_v1_1", true)) v.O("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_0", true)) v.O("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RT_v1_1", true)) v.O("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RC_v1_1", true)) v.O("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RC_v1_2", true)) v.O("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_1", true)) v.O("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", h);
				else if (SBStrUtils.__Global.StringEquals(eys, "BR.AD_RA_v1_2", true)) v.O("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", h);
		}
		
		/// <summary>
		/// Callback with no body, handed to eyg through Qz in the constructor.
		/// </summary>
		protected void H(object h) {}
		
		/// <summary>
		/// OnCertValidatorPrepared handler: hands the validator to exq before it runs, then passes
		/// validator and certificate to the named hooks.
		/// </summary>
		protected void S(object h, ref SBCertValidator.TElX509CertificateValidator v, SBX509.TElX509Certificate cg) {
			QKa ch = this;
			exq.b(v);
			exq.d().H(v);
			ch.l(0, "PDFSigner.AfterCertValidatorPrepared.CertValidator", v);
			ch.l(0, "PDFSigner.AfterCertValidatorPrepared.Certificate", cg);
		}
		
		/// <summary>
		/// OnCertValidatorFinished handler: appends the validator's log to eyf.exd, so several
		/// validations in one run accumulate, keeps the last validity and reason, and detaches the
		/// validator from exq.d().
		/// </summary>
		protected void S(object h, SBCertValidator.TElX509CertificateValidator v, SBX509.TElX509Certificate cg, SBX509.TSBCertificateValidity ch, int cj) {
			QKa db = this;
			db.l(0, "PDFSigner.BeforCertValidatorFinished.CertValidator", v);
			db.l(0, "PDFSigner.BeforCertValidatorFinished.Certificate", cg);
			eyf.exd = eyf.exd + v.InternalLogger.Log.Text;
			eyf.exc = ch;
			eyf.D = cj;
			exq.d().U(v);
		}
		
		/// <summary>
		/// OnBeforeSign hook for enhanced signatures that edits the first signer of v just before
		/// signing. A custom policy from eyf takes priority over a profile policy from M;
		/// commitments and custom attributes are added in both cases.
		/// </summary>
		protected void R(object h, SBCMS.TElSignedCMSMessage v) {
			QKa ew = this;
			string dq = eyf.OO();
			int ds;
			if ((object)dq != null) ds = dq.Length;
			else {
				ds = 0;
			}
			int cg, ch, cj;
			// The policy identifier and hash come from eyf; the hash algorithm name is converted
			// by QOG.Ys and the hash text by xf.i.
			if (ds > 0) {
				v[0].SignaturePolicy.Included = true;
				v[0].SignaturePolicy.Signed = true;
				v[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(eyf.OO());
				v[0].SignaturePolicy.PolicyHash.HashAlgorithm = QOG.Ys(eyf.Ok());
				v[0].SignaturePolicy.PolicyHash.HashValue = xf.i(eyf.OQ());
				string dv = eyu;
				int dx;
				if ((object)dv != null) dx = dv.Length;
				else {
					dx = 0;
				}
				if (dx > 0) {
					cg = v[0].SignaturePolicy.AddQualifier();
					v[0].SignaturePolicy[cg].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					v[0].SignaturePolicy[cg].URI = eyu;
				}
				string eb = q;
				int ec;
				if ((object)eb != null) ec = eb.Length;
				else {
					ec = 0;
				}
				bool ef;
				// A user notice is added when either the organization or the explicit text is set;
				// notice numbers are attached in array order, none when eyv is null or empty.
				if (ec > 0) ef = true;
				else {
					string ed = eyw;
					int ee;
					if ((object)ed != null) ee = ed.Length;
					else {
						ee = 0;
					}
					ef = ee > 0;
				}
				if (ef) {
					cg = v[0].SignaturePolicy.AddQualifier();
					v[0].SignaturePolicy[cg].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
					v[0].SignaturePolicy[cg].ExplicitText = eyw;
					v[0].SignaturePolicy[cg].Organization = q;
					int[] eg = eyv;
					int eh;
					if (eg != null) eh = ((System.Array)eg).Length;
					else {
						eh = 0;
					}
					ch = eh - 1;
					cj = 0;
					if (cj <= ch) {
						ch++;
						do {
							int db = v[0].SignaturePolicy[cg].AddNoticeNumber();
							v[0].SignaturePolicy[cg][db] = eyv[cj];
							cj++;
						} while (cj != ch);
					}
				}
			}
			else ew.M(v);
			string ei = this.m;
			int ej;
			if ((object)ei != null) ej = ei.Length;
			else {
				ej = 0;
			}
			if (ej > 0) {
				v[0].CommitmentTypeIndication.Included = true;
				v[0].CommitmentTypeIndication.Signed = true;
				// Each comma separated item is matched against six known names; anything else is
				// taken as OID text and becomes a custom identifier. For ProofOfOrigin,1.2.3 the
				// origin flag is set and 1.2.3 is added.
				string[] dd = SBStrUtils.__Global.StringSplit(this.m, ',', true);
				string[] ek = dd;
				int em;
				if (dd != null) em = ((System.Array)ek).Length;
				else {
					em = 0;
				}
				ch = em - 1;
				cj = 0;
				if (cj <= ch) {
					ch++;
					do {
						if (SBStrUtils.__Global.StringEquals(dd[cj], "ProofOfOrigin")) v[0].CommitmentTypeIndication.ProofOfOrigin = true;
						else if (SBStrUtils.__Global.StringEquals(dd[cj], "ProofOfReceipt")) v[0].CommitmentTypeIndication.ProofOfReceipt = true;
						else if (SBStrUtils.__Global.StringEquals(dd[cj], "ProofOfDelivery")) v[0].CommitmentTypeIndication.ProofOfDelivery = true;
						else if (SBStrUtils.__Global.StringEquals(dd[cj], "ProofOfSender")) v[0].CommitmentTypeIndication.ProofOfSender = true;
						else if (SBStrUtils.__Global.StringEquals(dd[cj], "ProofOfApproval")) v[0].CommitmentTypeIndication.ProofOfApproval = true;
						else if (SBStrUtils.__Global.StringEquals(dd[cj], "ProofOfCreation")) v[0].CommitmentTypeIndication.ProofOfCreation = true;
						else v[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(dd[cj]));
						cj++;
					} while (cj != ch);
				}
			}
			string en = ezo;
			int eo;
			if ((object)en != null) eo = en.Length;
			else {
				eo = 0;
			}
			bool eu;
			if (eo > 0) eu = true;
			else {
				string ep = ezp;
				int er;
				if ((object)ep != null) er = ep.Length;
				else {
					er = 0;
				}
				eu = er > 0;
			}
			if (eu) {
				// One Dm instance serves both lists and is released afterwards; exceptions from
				// parsing are caught just below, so signing proceeds with whatever attributes were
				// added before the failure.
				try {
					Dm dk = new Dm(null, null);
					try {
						ew.C(dk, ezo, v[0].CustomSignedAttributes);
						ew.C(dk, ezp, v[0].CustomUnsignedAttributes);
					}
					finally {
						object @do = dk;
						zE.J(ref @do);
						dk = (Dm)@do;
					}
				}
				catch (System.Exception) {}
			}
		}
		
		/// <summary>
		/// OnRemoteSign handler: when the sender is an advanced handler it is passed to M with the
		/// data, otherwise M gets null and builds no scheme parameters; M's result becomes the
		/// signature value.
		/// </summary>
		protected void J(object h, byte[] v, ref byte[] cg) {
			QKa cj = this;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler ch;
			if (h is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) ch = h as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			else ch = null;
			cg = cj.M(ch, v);
		}
		
		protected void j(object h, System.IO.Stream v, System.IO.Stream cg, ref bool ch) {
			byte[] cj = null;
			ch = false;
			// The buffer is sized from the stream length and the stream rewound, so the request is
			// read from its start.
			SBUtils.__Global.SetLength(ref cj, (int)v.Length);
			v.Position = 0L;
			System.IO.Stream ds = v;
			byte[] dv = cj;
			int dx = 0;
			byte[] eb = cj;
			int ec;
			if (eb != null) ec = ((System.Array)eb).Length;
			else {
				ec = 0;
			}
			ds.Read(dv, dx, ec);
			byte[] ed = cj;
			int ee = 0;
			byte[] ef = cj;
			int eg;
			if (ef != null) eg = ((System.Array)ef).Length;
			else {
				eg = 0;
			}
			string db = zE.H(ed, ee, eg);
			I = "";
			if (this.L != null) {
				this.L.FireNotification("TimestampRequest", db);
				string eh = I;
				int ei;
				if ((object)eh != null) ei = eh.Length;
				else {
					ei = 0;
				}
				if (ei == 0) {
					string[] dd = zE.Gc("");
					bool[] dk = zE.GP(true);
					this.L.FireTimestampRequest(eyh, db, dd, dk);
					I = zE.GA(dd);
				}
			}
			string ej = I;
			int ek;
			if ((object)ej != null) ek = ej.Length;
			else {
				ek = 0;
			}
			if (ek > 0) {
				try {
					byte[] @do = xf.i(I);
					System.IO.Stream em = cg;
					byte[] en = @do;
					int eo = 0;
					byte[] ep = @do;
					int er;
					if (@do != null) er = ((System.Array)ep).Length;
					else {
						er = 0;
					}
					em.Write(en, eo, er);
					ch = true;
				}
				catch (System.Exception dq) {
					// Conversion or write errors go to DefaultExceptionHandler; if it does not ask
					// for a rethrow, ch stays false.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(dq, "")) throw;
				}
			}
		}
		
		/// <summary>
		/// OnTSPError handler: reports the error as a TimestampError notification and, when the
		/// sender is an iG, calls J(X) on it.
		/// </summary>
		protected void J(object h, int v, int cg, int ch, string cj) {
			if (this.L != null) this.L.FireNotification("TimestampError", iG.f(v, cg, ch, cj));
			if (h is iG) (h as iG).J(X);
		}
		
		/// <summary>
		/// OnPrepareSignatureWidget handler. The signature name goes to eyf.Vu, the incoming flag
		/// cg is stored in ezl so a SignatureWidgetPrepare notification handler can change it, and
		/// FirePreRenderWidget gets an array built from !cg; cg becomes the negation of what comes
		/// back. f then re-applies the appearance, and S() runs when the second array came back
		/// true.
		/// </summary>
		protected void x(object h, SBPDF.TElPDFSignature v, ref bool cg) {
			QKa dd = this;
			eyf.Vu(v.SignatureName);
			ezl = cg;
			if (this.L != null) this.L.FireNotification("SignatureWidgetPrepare", "");
			cg = ezl;
			bool ch = false;
			if (this.L != null) {
				bool[] cj = zE.GP(ch);
				bool[] db = zE.GP(! cg);
				this.L.FirePreRenderWidget(db, cj);
				cg = ! zE.GQ(db);
				ch = zE.GQ(cj);
			}
			dd.f(v);
			dd.l(0, "PDFSigner.SignatureWidgetPrepare.PdfSignature", v);
			if (ch) dd.S();
		}
		
		/// <summary>
		/// The overrides from here down to Lk pass inherited events to L unchanged and do nothing
		/// when L is null.
		/// </summary>
		protected override void o(string h, string v, bool[] cg) {
			if (this.L != null) this.L.FireTLSCertValidate(h, v, cg);
		}
		
		protected override void u(int h, string v, string cg) {
			if (this.L != null) this.L.FireChainElementNeeded(h, v, cg);
		}
		
		protected override void P(int h, string v, string cg, string ch, int[] cj) {
			if (this.L != null) this.L.FireChainElementDownload(h, v, cg, ch, cj);
		}
		
		protected override void u(string h, string v, string cg, int[] ch) {
			if (this.L != null) this.L.FireChainValidationProgress(h, v, cg, ch);
		}
		
		protected override void LF(string h, bool[] v) {
			if (this.L != null) this.L.FireTLSHandshake(h, v);
		}
		
		protected override void G(string h, string v, string cg, byte[] ch, bool[] cj) {
			if (this.L != null) this.L.FireTLSEstablished(h, v, cg, ch, cj);
		}
		
		protected override void IL(string h) {
			if (this.L != null) this.L.FireTLSShutdown(h);
		}
		
		/// <summary>
		/// After the TLSCertNeeded event every certificate in exq.f() is added to exq.d().U(), each
		/// time this runs.
		/// </summary>
		protected override void Lk(string h, string v) {
			if (this.L != null) this.L.FireTLSCertNeeded(h, v);
			int cg = exq.f().get_Count() - 1;
			int ch = 0;
			if (ch <= cg) {
				cg++;
				do {
					exq.d().U().Add((SBX509.TElX509Certificate)exq.f().d(ch).A, true);
					ch++;
				} while (ch != cg);
			}
		}
		
		protected override void LL(int h, string v) {
			if (this.L != null) this.L.FireError(h, v);
		}
		
		protected override void D(int h, string v, byte[] cg, byte[] ch, bool cj, bool[] db, bool[] dd) {
			if (this.L != null) this.L.FireSignatureFound(h, v, cg, ch, cj, db, dd);
		}
		
		protected override void A(int h, string v, byte[] cg, byte[] ch, int cj) {
			if (this.L != null) this.L.FireSignatureValidated(h, v, cg, ch, cj);
		}
		
		protected override void B(int h, string v, byte[] cg, byte[] ch, bool cj, bool[] db, bool[] dd) {
			if (this.L != null) this.L.FireTimestampFound(h, v, cg, ch, cj, db, dd);
		}
		
		protected override void k(int h, string v, byte[] cg, byte[] ch, string cj, int db, int dd, int dk) {
			if (this.L != null) this.L.FireTimestampValidated(h, v, cg, ch, cj, db, dd, dk);
		}
		
		protected override void y(int h, string v, int cg, int ch) {
			if (this.L != null) this.L.FireChainValidated(h, v, cg, ch);
		}
		
		protected override void Ik(bool[] h) {
			if (this.L != null) this.L.FireDocumentLoaded(h);
		}
		
		protected override void kz(string h, string v) {
			if (this.L != null) this.L.FireNotification(h, v);
		}
		
		protected override void D(bool h, string v, byte[] cg, byte[] ch, bool cj, bool[] db) {
			if (this.L != null) this.L.FireEncrypted(h, v, cg, ch, cj, db);
		}
		
		/// <summary>
		/// Builds the request for L's ExternalSign event and turns the answer into bytes. cj is the
		/// hash algorithm name and ch a parameter string; for no external hash calculation, PKCS1
		/// and no PSS, ch is InputIsHash=1;Scheme=PKCS1. With no receiver, nothing is fired and the
		/// zE.d() result is returned.
		/// </summary>
		protected byte[] M(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler h, byte[] v) {
			byte[] cg;
			if (this.L == null) {
				cg = zE.d();
				return cg;
			}
			try {
				string ch = "";
				string cj = "";
				int db;
				SBX509.TElX509Certificate dd;
				if (h != null) {
					cj = QOG.Yq(h.HashAlgorithm);
					if (h.RemoteSigningParams.ExternalHashCalculation) ch = "InputIsHash=0";
					else ch = "InputIsHash=1";
					// The scheme is added only for signature type 0 (PKCS1); CMS requests carry
					// InputIsHash alone.
					if ((int)h.RemoteSigningParams.SignatureType == 0) if (h.UsePSS) {
							ch += ";Scheme=PSS";
							// A negative CertificateIndex is treated as 0, and the certificate is
							// null when the storage is missing or too short; QOG.YE receives it
							// either way.
							if (h.RemoteSigningParams.CertificateIndex > 0) db = h.RemoteSigningParams.CertificateIndex;
							else db = 0;
							if (! (db >= 0 && h.CertStorage != null) ? false : h.CertStorage.Count > db) dd = h.CertStorage[db];
							else dd = null;
							ch += QOG.YE(dd);
						}
						else ch += ";Scheme=PKCS1";
				}
				string dk;
				// In ezc.YY() modes 3 and 4 the data is wrapped by QOG.H and the answer unwrapped
				// by QOG.kq; otherwise the data goes out as zE.H text and comes back through xf.i.
				if (ezc.YY() != 3 ? ezc.YY() == 4 : true) {
					QOQ eb = ezc;
					string ec = "";
					string ed = cj;
					string ee = ch;
					byte[] ef = v;
					int eg = 0;
					byte[] eh = v;
					int ei;
					if (v != null) ei = ((System.Array)eh).Length;
					else {
						ei = 0;
					}
					dk = QOG.H(eb, ec, ed, ee, zE.H(ef, eg, ei));
				}
				else {
					byte[] ej = v;
					int ek = 0;
					byte[] em = v;
					int en;
					if (v != null) en = ((System.Array)em).Length;
					else {
						en = 0;
					}
					dk = zE.H(ej, ek, en);
				}
				string[] @do = zE.Gc("");
				this.L.FireExternalSign("", cj, ch, dk, @do);
				if (ezc.YY() != 3 ? ezc.YY() == 4 : true) cg = xf.i(QOG.kq(ezc, zE.GA(@do)));
				else cg = xf.i(zE.GA(@do));
			}
			catch (System.Exception dq) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(dq, "")) throw;
				// Reached when DefaultExceptionHandler does not rethrow, so the caller gets the
				// zE.d() result.
				cg = zE.d();
			}
			return cg;
		}
		
		/// <summary>
		/// Before-request callback registered on exx: applies the attempt count, the server URL and
		/// the request policy to the client, and when v.K() holds, sets up its HTTPS client through
		/// exq and Lk.
		/// </summary>
		protected void U(object h) {
			if (! (h is iG)) return ;
			iG v = h as iG;
			if (this.L != null) this.L.FireNotification("BeforeTimestamp", "");
			v.J(X);
			if (! zE.l(eyh)) v.n(eyh);
			if (! zE.l(eya)) v.ReqPolicy = SBStrUtils.__Global.StrToOID(eya);
			else v.ReqPolicy = SBUtils.__Global.EmptyArray();
			if (v.K()) {
				exq.i().yF();
				SBHTTPSClient.TElHTTPSClient cg = v.V();
				exq.K(cg);
				((QnD)exq).U(cg);
				Lk(cg);
			}
		}
		
		/// <summary>
		/// Builds a Type0 composite font with a CIDFontType2 descendant and adds all four objects
		/// to the widget properties. The .ttf from the folder is always embedded; metrics come from
		/// a matching .ufm file, or for the name FreeSerif from fixed values plus .w widths and a
		/// .ctg map; other names get only the embedded file and descriptor defaults.
		/// </summary>
		protected void b(string h, string v, SBPDF.TElPDFSignatureWidgetProps cg) {
			byte[] ch = null;
			SBPDF.TElPDFCompositeFont cj = new SBPDF.TElPDFCompositeFont();
			SBPDF.TElPDFCIDFont db = new SBPDF.TElPDFCIDFont();
			SBPDF.TElPDFCIDSystemInfo dd = new SBPDF.TElPDFCIDSystemInfo();
			SBPDF.TElPDFCIDFontDescriptor dk = new SBPDF.TElPDFCIDFontDescriptor();
			string ei = h;
			int ej;
			if ((object)h != null) ej = ei.Length;
			else {
				ej = 0;
			}
			string @do;
			if (ej > 0) {
				// A path separator is appended when missing, so folder and file name join
				// correctly.
				@do = h;
				if (! SBStrUtils.__Global.StringEndsWith(@do, new string(SBStrUtils.__Global.GetPathSeparator(), 1))) @do += new string(SBStrUtils.__Global.GetPathSeparator(), 1);
			}
			else @do = "";
			byte[] dq = Qys.PA(@do + v + ".ttf");
			dk.FontFile2 = dq;
			System.Globalization.NumberFormatInfo ds;
			System.IO.StreamReader dv;
			string dx;
			string[] eb;
			int ec, ed;
			if (zE.GM(@do + v + ".ufm")) {
				// The CID-to-GID map holds two bytes for each of 65536 codes, 131072 bytes, zero
				// for codes never listed.
				SBUtils.__Global.SetLength(ref ch, 131072);
				dk.Flags = 32;
				ds = new System.Globalization.NumberFormatInfo();
				ds.NumberDecimalSeparator = ".";
				dv = new System.IO.StreamReader(@do + v + ".ufm");
				while (true) {
					dx = dv.ReadLine();
					if (dx == (string)null) {
						break;
					}
					dx = dx.Trim();
					if (dx == "") {
						continue;
					}
					// Lines are split on single spaces; lines with fewer than two fields are
					// skipped.
					eb = dx.Split(new char[]{' '});
					if (((System.Array)eb).Length < 2) {
						continue;
					}
					if (eb[0] == "U") {
						if (((System.Array)eb).Length < 11) {
							continue;
						}
						// U lines need eleven fields: field 1 is the code, 4 the width, 10 the
						// glyph number. The glyph is stored big-endian at code*2, so code 65 with
						// glyph 300 writes 1 to byte 130 and 44 to byte 131, and the width is
						// added to W for code 65.
						ec = int.Parse(eb[1]);
						ed = int.Parse(eb[4]);
						if (ec >= 0) {
							int ee = int.Parse(eb[10]);
							// Codes outside 0..65534 and glyph numbers of 0 or less leave both the
							// map and the widths unchanged.
							if (! (ec >= 0 && ec < 65535) ? false : ee > 0) {
								ch[ec * 2] = (byte)(ee >> 8);
								ch[ec * 2 + 1] = (byte)(ee & 255);
								db.W.Add(ec, ed);
							}
							if (((System.Array)eb).Length <= 13 ? false : ec == 88) dk.XHeight = int.Parse(eb[13]);
						}
						// The first .notdef width becomes MissingWidth; later ones are ignored
						// once it is non-zero.
						if (! (eb[7] == ".notdef") ? false : dk.MissingWidth == 0) dk.MissingWidth = ed;
					}
					else if (eb[0] == "FontName") dk.FontName = eb[1];
					else if (eb[0] == "Weight") {
							// Weight sets StemV only while it is still 0, so a StdVW line seen
							// earlier wins; bold and black give 120, other weights 70.
							if (dk.StemV == 0) {
								dx = eb[1].ToLower();
								if (! (dx == "bold") ? dx == "black" : true) dk.StemV = 120;
								else dk.StemV = 70;
							}
						}
						else if (eb[0] == "ItalicAngle") {
								// The italic angle is parsed with a fixed dot separator so the
								// current culture cannot change it; any non-zero angle adds flag
								// 64.
								dk.ItalicAngle = (int)double.Parse(eb[1], (System.IFormatProvider)ds);
								if (dk.ItalicAngle != 0d) dk.Flags = dk.Flags | 64;
							}
							else if (eb[0] == "Ascender") {
									dk.Ascent = int.Parse(eb[1]);
									// CapHeight falls back to the ascender until a CapHeight line
									// sets it.
									if (dk.CapHeight == 0) dk.CapHeight = dk.Ascent;
								}
								else if (eb[0] == "Descender") dk.Descent = int.Parse(eb[1]);
								else if (eb[0] == "IsFixedPitch") {
										if (eb[1] == "true") dk.Flags = dk.Flags | 1;
									}
									else if (eb[0] == "FontBBox") {
											if (((System.Array)eb).Length < 5) {
												continue;
											}
											dk.FontBBoxX1 = int.Parse(eb[1]);
											dk.FontBBoxY1 = int.Parse(eb[2]);
											dk.FontBBoxX2 = int.Parse(eb[3]);
											dk.FontBBoxY2 = int.Parse(eb[4]);
										}
										else if (eb[0] == "CapHeight") dk.CapHeight = int.Parse(eb[1]);
										else if (eb[0] == "StdVW") dk.StemV = int.Parse(eb[1]);
				}
				dv.Close();
				// 600 is used when the file had no .notdef width.
				if (dk.MissingWidth == 0) dk.MissingWidth = 600;
				db.CIDToGIDMapData = ch;
			}
			else if (v == "FreeSerif") {
					dk.FontName = v;
					dk.Ascent = 1166;
					dk.Descent = -446;
					dk.CapHeight = 1166;
					dk.Flags = 32;
					dk.FontBBoxX1 = -672;
					dk.FontBBoxY1 = -446;
					dk.FontBBoxX2 = 1588;
					dk.FontBBoxY2 = 1166;
					dk.ItalicAngle = 0d;
					dk.StemV = 70;
					dk.MissingWidth = 700;
					db.DW = 700;
					dv = new System.IO.StreamReader(@do + v + ".w");
					while (true) {
						dx = dv.ReadLine();
						if (dx == (string)null) {
							break;
						}
						dx = dx.Trim();
						if (dx == "") {
							continue;
						}
						// .w lines are either "code width" or "first last width"; "32 250" adds
						// one entry and "33 40 500" a range from 33 to 40.
						int ef = dx.IndexOf(' ');
						if (ef >= 0) {
							int eg = int.Parse(dx.Substring(0, ef));
							dx = dx.Substring(ef + 1).Trim();
							ef = dx.IndexOf(' ');
							if (! (ef < 0)) {
								int eh = int.Parse(dx.Substring(0, ef));
								ed = int.Parse(dx.Substring(ef + 1));
								db.W.AddRange(eg, eh, ed);
							}
							else {
								ed = int.Parse(dx);
								db.W.Add(eg, ed);
							}
						}
					}
					dv.Close();
					dq = Qys.PA(@do + v + ".ctg");
					db.CIDToGIDMapData = dq;
				}
			cj.BaseFont = dk.FontName;
			cj.Encoding = "Identity-H";
			cj.ResourceName = "T1_0";
			// The ToUnicode CMap maps the whole 0000 to FFFF range onto itself, matching the
			// Identity-H encoding set above.
			cj.ToUnicode = SBUtils.__Global.BytesOfString("%!PS-Adobe-3.0 Resource-CMap\r\n%%BeginResource: CMap " + v + "-Map-Name\r\n%%Title: (" + v + "-Map-Name Adobe UCS 0)\r\n" + "%%Version: 1\r\n" + "/CIDInit /ProcSet findresource begin\r\n" + "12 dict begin\r\n" + "begincmap\r\n" + "/CIDSystemInfo 3 dict dup begin\r\n" + "/Registry (Adobe) def\r\n" + "/Ordering (UCS) def\r\n" + "/Supplement 0 def\r\n" + "end def\r\n" + "/CMapName /" + v + "-Map-Name def\r\n" + "/CMapVersion 1 def\r\n" + "/CMapType 0 def\r\n" + "/WMode 0 def\r\n" + "1 begincodespacerange\r\n" + "<0000> <FFFF>\r\n" + "endcodespacerange\r\n" + "1 beginbfrange\r\n" + "<0000> <FFFF> <0000>\r\n" + "endbfrange\r\n" + "endcmap\r\n" + "CMapName currentdict /CMap defineresource pop\r\n" + "end\r\n" + "end\r\n" + "%%EndResource\r\n" + "%%EOF");
			cj.DescendantFonts = db;
			dd.Registry = "Adobe";
			dd.Ordering = "UCS";
			db.Subtype = "CIDFontType2";
			db.BaseFont = dk.FontName;
			db.CIDSystemInfo = dd;
			db.FontDescriptor = dk;
			cg.AddFont(cj);
			cg.AddFont(db);
			cg.AddFontObject(dd);
			cg.AddFontObject(dk);
		}
		
		/// <summary>
		/// Resolves a font name to a loaded TElOTFFileInfo, caching by resolved path in ezi. An
		/// existing file is loaded directly; a name without extension goes through the ezk map or
		/// gets .ttf; a file that still does not exist is searched in each ezj folder. Each
		/// resolved path is checked against the cache before loading, and the cache keeps what it
		/// loads until Lu.
		/// </summary>
		protected SBOpenTypeFont.TElOTFFileInfo g(string h) {
			SBOpenTypeFont.TElOTFFileInfo v = null;
			if (zE.l(h)) zE.R(1048578, "Font not found: " + h);
			if (ezi == null) ezi = new SBStringList.TElStringList();
			string cg = h;
			if (SBStrUtils.__Global.StringStartsWith(cg, "ttf:", true)) cg = zE.Y(zE.O(cg, zE.S() + 4));
			int ch = ezi.IndexOf(cg);
			if (ch >= 0) {
				v = ezi.get_Objects(ch) as SBOpenTypeFont.TElOTFFileInfo;
				return v;
			}
			if (! zE.GM(cg)) {
				string cj = SBStrUtils.__Global.SBExtractFileExt(cg);
				if (zE.l(cj)) {
					if (ezk == null) {
						ezk = new SBStringList.TElStringList();
						QKL.H(ezk);
					}
					// The map is queried with h as given, not with the rewritten cg.
					cj = ezk.Value(h);
					if (! zE.l(cj)) cg = cj;
					else cg = SBStrUtils.__Global.ReplaceExt(cg, ".ttf");
					ch = ezi.IndexOf(cg);
					if (ch >= 0) {
						v = ezi.get_Objects(ch) as SBOpenTypeFont.TElOTFFileInfo;
						return v;
					}
				}
				if (! zE.GM(cg)) {
					bool db = false;
					if (ezj == null) {
						ezj = new SBStringList.TElStringList();
						QKL.R(ezj);
					}
					// All folders are tried without stopping, so when the file exists in several,
					// the last folder wins.
					int dd = ezj.Count - 1;
					int dk = 0;
					string dn = cg;
					if (dk <= dd) {
						dd++;
						do {
							if (! zE.l(ezj[dk])) {
								cj = System.IO.Path.GetFullPath(ezj[dk] + new string(Qys.l(), 1) + dn);
								if (zE.GM(cj)) {
									cg = cj;
									db = true;
								}
							}
							dk++;
						} while (dk != dd);
					}
					if (! db) zE.R(1048578, "Font not found: " + h);
					ch = ezi.IndexOf(cg);
					if (ch >= 0) {
						v = ezi.get_Objects(ch) as SBOpenTypeFont.TElOTFFileInfo;
						return v;
					}
				}
			}
			v = new SBOpenTypeFont.TElOTFFileInfo();
			try {
				v.LoadFromFile(cg, false);
			}
			catch (System.Exception) {
				// A failed load releases the new object and rethrows, leaving the cache unchanged.
				object @do = v;
				zE.J(ref @do);
				v = (SBOpenTypeFont.TElOTFFileInfo)@do;
				throw;
			}
			ezi.AddObject(cg, v);
			return v;
		}
		
		/// <summary>
		/// Fills a file attachment from the Attach parameters; the file name fills both the plain
		/// and the Unicode name, and both dates are converted with zE.i.
		/// </summary>
		protected void u(SBPDF.TElPDFFileAttachment h, string v, string cg, string ch, string cj, string db, string dd) {
			h.ObjectName = v;
			h.Filename = cg;
			h.UnicodeFilename = cg;
			h.Description = ch;
			h.SubType = cj;
			h.CreationDate = zE.i(db);
			h.ModificationDate = zE.i(dd);
		}
		
		public Qnc U() => eyb;
		
		/// <summary>
		/// Replaces the signing certificate: the old Qnc is released, and for a non-null h a new
		/// Qnc receives the result of h.A.Clone; null leaves no certificate.
		/// </summary>
		public void Y(Qnc h) {
			object v = eyb;
			zE.J(ref v);
			eyb = (Qnc)v;
			if (h != null) {
				eyb = new Qnc();
				h.A.Clone((SBX509.TElX509Certificate)eyb.A, true);
			}
		}
		
		public QnT M() => eyd;
		
		/// <summary>
		/// Acts only when h is neither eyd nor eyc, so passing the current list changes nothing. A
		/// non-null h goes to eyc.ku and eyd then points at eyc; null clears eyc and sets eyd to
		/// null.
		/// </summary>
		public void W(QnT h) {
			if ((object)h == (object)eyd ? false : !((object)h == (object)eyc)) if (h != null) {
					eyc.ku((zm)h);
					eyd = eyc;
				}
				else {
					eyc.Clear();
					eyd = null;
				}
		}
		
		public string W() => eyh;
		
		public void x(string h) => eyh = h;
		
		public QKc x() => eyf;
		
		public QKU Y() => eyg;
		
		public bool V() => T;
		
		public void p(bool h) => T = h;
		
		public int l() => eyt;
		
		public void C(int h) => eyt = h;
		
		/// <summary>
		/// The accessors from here to NM forward to exq's own settings and stores.
		/// </summary>
		public int Q() => ((QnD)exq).f();
		
		public void Q(int h) => exq.R(h);
		
		public bool Z() => exq.UU();
		
		public void V(bool h) => exq.YO(h);
		
		public QnT NO() => exq.n();
		
		public void i(QnT h) => exq.J(h);
		
		public QnT NN() => exq.a();
		
		public void Z(QnT h) => exq.p(h);
		
		public QnT NI() => exq.x();
		
		public void oS(QnT h) => exq.l(h);
		
		public Qnv NH() => exq.Y();
		
		public void oo(Qnv h) => exq.n(h);
		
		public QnH NS() => exq.V();
		
		public void oa(QnH h) => exq.E(h);
		
		/// <summary>
		/// Maps the strategy enum to the public numbers 0 to 3; any other value reads as 0.
		/// </summary>
		public int NU() {
			switch ((int)eym) {
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Inverse of NU; numbers outside 0 to 3 are reported as unsupported.
		/// </summary>
		public void oL([zJ("PDFSignatureSizeEstimationStrategy")] int h) {
			switch (h) {
				case 0:
					eym = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
					break;
				case 1:
					eym = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
					break;
				case 2:
					eym = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
					break;
				case 3:
					eym = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
					break;
				default:
					zE.R(1048580, "Unsupported signature size estimation strategy");
					break;
			}
		}
		
		public QOQ Nr() => ezc;
		
		public Dv NF() => exq.UO();
		
		public Db Ne() => exq.Uk();
		
		public zQ NT() => exq.UQ();
		
		public QnT NA() => exq.f();
		
		public void of(QnT h) => exq.b(h);
		
		public QnT NM() => exq.M();
		
		public string NW() => eys;
		
		public void od(string h) => eys = h;
		
		public bool Nx() => e;
		
		public void oe(bool h) => e = h;
		
		/// <summary>
		/// Reads a setting by name. exq is asked first, so a name it knows is never answered here;
		/// names not listed fall through to base.km. Values are formatted by the helper from Ly().
		/// </summary>
		protected override string km(string h) {
			QKa dx = this;
			int v = 0;
			string cg = null;
			string ch = default;
			if (exq.LL(h)) ch = exq.LI(h);
			else if (zE.K(h, "IgnoreChainValidationErrors")) ch = Ly().LB(exq.UU());
			else if (zE.K(h, "IncludeKnownRevocationInfoToSignature") || zE.K(h, "IncludeKnownRevInfoToSignature") || zE.K(h, "IncludeRevocationInfo")) ch = Ly().LB(eyi);
				else if (zE.K(h, "DeepValidation")) ch = Ly().LB(eyj);
				else if (zE.K(h, "AutoCollectRevocationInfo")) ch = Ly().LB(eyk);
				else if (zE.K(h, "IncludeRevocationInfoToAdbeAttribute")) ch = Ly().LB(eyl);
				else if (zE.K(h, "SignatureSizeEstimationStrategy")) ch = Ly().LB((long)dx.NU());
				else if (zE.K(h, "PredefinedSignatureSize")) ch = Ly().LB((long)eyn);
				else if (zE.K(h, "ExtraSpace")) ch = Ly().LB((long)eyo);
				else if (zE.K(h, "IgnoreTimestampFailure")) ch = Ly().LB(eyp);
				else if (zE.K(h, "UsePSS")) ch = Ly().LB(eyq);
				else if (zE.K(h, "EmptyFullFieldName")) ch = Ly().LB(this.K);
				else if (zE.K(h, "PolicyURI")) ch = Ly().LB(eyu);
				else if (zE.K(h, "PolicyUNOrganization")) ch = Ly().LB(q);
				else if (zE.K(h, "PolicyUNNumbers")) ch = Ly().LB(eyv);
				else if (zE.K(h, "PolicyExplicitText")) ch = Ly().LB(eyw);
				else if (zE.K(h, "Commitments")) ch = Ly().LB(this.m);
				else if (zE.K(h, "CustomTextCount")) ch = Ly().LB((long)eyf.w_.WidgetProps.CustomText.Count);
				else if (SBStrUtils.__Global.StringStartsWith(h, "CustomText", true)) {
					// CustomTextCount is tested earlier, so only indexed names reach here. The
					// first ten characters are removed and QsK.S splits the rest into index v and
					// field name cg against the current count; no field name means Text.
					string cj = SBStrUtils.__Global.StringRemove(h, 0, 10);
					QsK.S(cj, eyf.w_.WidgetProps.CustomText.Count, ref v, ref cg);
					if (! zE.l(cg) ? zE.K(cg, "Text") : true) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].Text);
					else if (! zE.K(cg, "FontSizeX") ? zE.K(cg, "FontX") : true) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].FontSizeX);
					else if (! zE.K(cg, "FontSizeY") ? zE.K(cg, "FontY") : true) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].FontSizeY);
					else if (zE.K(cg, "X")) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].X);
					else if (zE.K(cg, "Y")) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].Y);
					else if (! zE.K(cg, "FontResourceName") ? zE.K(cg, "ResourceName") : true) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].FontResourceName);
					else if (! zE.K(cg, "CustomData") ? zE.K(cg, "Data") : true) ch = Ly().LB(eyf.w_.WidgetProps.CustomText[v].CustomData);
					else zE.R(1048580, "Invalid property name");
				}
				else if (zE.K(h, "TransparentColor")) ch = Ly().LB((long)this.c);
				else if (zE.K(h, "TransparentColorX")) ch = Ly().LB((long)ezd);
				else if (zE.K(h, "TransparentColorY")) ch = Ly().LB((long)eze);
				else if (zE.K(h, "TransparentColorDelta")) ch = Ly().LB((long)ezf);
				else if (zE.K(h, "TitleFontSize")) ch = Ly().LB(eyg.a());
				else if (zE.K(h, "SectionTextFontSize")) ch = Ly().LB(eyg.E());
				else if (zE.K(h, "SectionTitleFontSize")) ch = Ly().LB(eyg.p());
				else if (zE.K(h, "DateFontSize")) ch = Ly().LB(eyg.H());
				else if (zE.K(h, "BackgroundImageColorSpace")) ch = Ly().LB(QKL.p(eyg.F.WidgetProps.Background.ColorSpaceType));
				else if (zE.K(h, "BackgroundImageBitsPerComponent")) ch = Ly().LB((long)eyg.F.WidgetProps.Background.BitsPerComponent);
				else if (zE.K(h, "BackgroundImageInterpolate")) ch = Ly().LB(eyg.F.WidgetProps.Background.Interpolate);
				else if (zE.K(h, "BackgroundMaskImageColorSpace")) ch = Ly().LB(QKL.p(eyg.F.WidgetProps.Background.MaskImage.ColorSpaceType));
				else if (zE.K(h, "BackgroundMaskImageBitsPerComponent")) ch = Ly().LB((long)eyg.F.WidgetProps.Background.MaskImage.BitsPerComponent);
				else if (zE.K(h, "BackgroundMaskImageInterpolate")) ch = Ly().LB(eyg.F.WidgetProps.Background.MaskImage.Interpolate);
				else if (zE.K(h, "TextObjEncoding")) ch = Ly().LB((long)ezg);
				else if (zE.K(h, "FontDir")) ch = Ly().LB(ezh);
				else if (zE.K(h, "FontName")) ch = Ly().LB(eyg.OQ());
				else if (zE.K(h, "FontPaths")) {
					if (ezj == null) {
						ezj = new SBStringList.TElStringList();
						QKL.R(ezj);
					}
					// Reading FontPaths fills the default folders on first use, as g does.
					ch = Ly().LB(ezj.Text);
				}
				else if (zE.K(h, "CollectRevInfoForTimestamps")) ch = Ly().LB(N);
				else if (zE.K(h, "AssemblyOptions")) ch = Ly().LB(QKL.Y(w));
				else if (zE.K(h, "SignatureOptions")) ch = Ly().LB(QKL.x(eyx));
				else if (zE.K(h, "PAdESOptions")) ch = Ly().LB(QKL.b(eyy));
				else if (zE.K(h, "ExtensionIdentifierMode")) ch = Ly().LB(QKL.J(eyz));
				else if (zE.K(h, "UseLegacyVisualStyle")) ch = Ly().LB(eza);
				else if (zE.K(h, "AutoRotateSignature")) ch = Ly().LB(ezb);
				else if (zE.K(h, "BackgroundPosition")) ch = Ly().LB(eyg.QG());
				else if (zE.K(h, "SchemeParams")) ch = Ly().LB(eyr);
				else if (zE.K(h, "AsyncDocumentID")) ch = Ly().LB(ezc.Yd());
				else if (zE.K(h, "TimestampResponse")) ch = Ly().LB(I);
				else if (zE.K(h, "LastSignatureWidget")) ch = Ly().LB(ezl);
				else if (zE.K(h, "UpdateKind")) ch = Ly().LB(ezm);
				else if (zE.K(h, "Locked")) ch = Ly().LB(eyg.OO());
				else if (zE.K(h, "LockedContents")) ch = Ly().LB(eyg.OG());
				else if (zE.K(h, "TspHashAlgorithm")) ch = Ly().LB(exz);
				else if (zE.K(h, "TspReqPolicy")) ch = Ly().LB(eya);
				else if (zE.K(h, "TspAttemptCount")) ch = Ly().LB((long)X);
				else if (zE.K(h, "AddOutputIntents")) ch = Ly().LB(QKL.E(ezn));
				else if (zE.K(h, "WidgetHeight")) ch = Ly().LB(eyf.w_.WidgetProps.HeightReal);
				else if (zE.K(h, "WidgetWidth")) ch = Ly().LB(eyf.w_.WidgetProps.WidthReal);
				else if (zE.K(h, "WidgetOffsetX")) ch = Ly().LB(eyf.w_.WidgetProps.OffsetXReal);
				else if (zE.K(h, "WidgetOffsetY")) ch = Ly().LB(eyf.w_.WidgetProps.OffsetYReal);
				else if (zE.K(h, "BuildProperties")) ch = Ly().LB(QKL.YO(eyf.w_.BuildProperties));
				else if (zE.K(h, "BuildApplicationName")) ch = Ly().LB(eyf.w_.BuildProperties.Application.ModuleName);
				else if (zE.K(h, "BuildApplicationVersion")) if (zE.l(eyf.w_.BuildProperties.Application.RevisionNumberEx)) if (eyf.w_.BuildProperties.Application.RevisionNumber != 0) ch = Ly().LB((long)eyf.w_.BuildProperties.Application.RevisionNumber);
						else ch = Ly().LB("");
						else ch = Ly().LB(eyf.w_.BuildProperties.Application.RevisionNumberEx);
				else if (zE.K(h, "NewCustomSignedAttributes")) ch = Ly().LB(ezo);
				else if (zE.K(h, "NewCustomUnsignedAttributes")) ch = Ly().LB(ezp);
				else if (zE.K(h, "AutoReverseRTLText")) ch = Ly().LB(eyf.w_.WidgetProps.AutoReverseRTLText);
				else if (zE.K(h, "AutoReshapeArabicSymbols")) ch = Ly().LB(eyf.w_.WidgetProps.AutoReshapeArabicSymbols);
				else ch = base.km(h);
			return ch;
		}
		
		/// <summary>
		/// Writes a setting by name, mirroring km: exq gets the first claim, then the names below,
		/// then base.z.
		/// </summary>
		protected override void z(string h, string v) {
			QKa eb = this;
			int cg = 0;
			string ch = null;
			if (exq.LL(h)) exq.kh(h, v);
			else if (zE.K(h, "IgnoreChainValidationErrors")) exq.YO(Ly().S(v));
			else if (zE.K(h, "IncludeKnownRevocationInfoToSignature") || zE.K(h, "IncludeKnownRevInfoToSignature") || zE.K(h, "IncludeRevocationInfo")) eyi = Ly().S(v);
				else if (zE.K(h, "DeepValidation")) eyj = Ly().S(v);
				else if (zE.K(h, "AutoCollectRevocationInfo")) eyk = Ly().S(v);
				else if (zE.K(h, "IncludeRevocationInfoToAdbeAttribute")) eyl = Ly().S(v);
				else if (zE.K(h, "SignatureSizeEstimationStrategy")) eb.oL(Ly().M(v));
				else if (zE.K(h, "PredefinedSignatureSize")) eyn = Ly().M(v);
				else if (zE.K(h, "ExtraSpace")) eyo = Ly().M(v);
				else if (zE.K(h, "IgnoreTimestampFailure")) eyp = Ly().S(v);
				else if (zE.K(h, "UsePSS")) eyq = Ly().V(v, false);
				else if (zE.K(h, "EmptyFullFieldName")) this.K = Ly().R(v);
				else if (zE.K(h, "PolicyURI")) eyu = Ly().R(v);
				else if (zE.K(h, "PolicyUNOrganization")) q = Ly().R(v);
				else if (zE.K(h, "PolicyUNNumbers")) eyv = Ly().Y(v, new int[0]);
				else if (zE.K(h, "PolicyExplicitText")) eyw = Ly().R(v);
				else if (zE.K(h, "Commitments")) this.m = Ly().R(v);
				else if (zE.K(h, "CustomTextCount")) {
					// CustomTextCount resizes the list: blank entries are added at the end until
					// it reaches cj, or entries are deleted from the end; going from 2 to 5 adds
					// three, from 5 to 2 deletes the last three.
					int cj = Ly().K(v, 0);
					while (true) {
						if (cj <= eyf.w_.WidgetProps.CustomText.Count) {
							break;
						}
						eyf.w_.WidgetProps.CustomText.Add("", 1d, 1d, 7d);
					}
					while (true) {
						if (cj >= eyf.w_.WidgetProps.CustomText.Count) {
							break;
						}
						eyf.w_.WidgetProps.CustomText.Delete(eyf.w_.WidgetProps.CustomText.Count - 1);
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(h, "CustomText", true)) {
					// Same index parsing as in km; the value is stored into the entry at that
					// index.
					string db = SBStrUtils.__Global.StringRemove(h, 0, 10);
					QsK.S(db, eyf.w_.WidgetProps.CustomText.Count, ref cg, ref ch);
					if (! zE.l(ch) ? zE.K(ch, "Text") : true) eyf.w_.WidgetProps.CustomText[cg].Text = Ly().R(v);
					else if (! zE.K(ch, "FontSizeX") ? zE.K(ch, "FontX") : true) eyf.w_.WidgetProps.CustomText[cg].FontSizeX = Ly().J(v, 0d);
					else if (! zE.K(ch, "FontSizeY") ? zE.K(ch, "FontY") : true) eyf.w_.WidgetProps.CustomText[cg].FontSizeY = Ly().J(v, 0d);
					else if (zE.K(ch, "X")) eyf.w_.WidgetProps.CustomText[cg].X = Ly().J(v, 0d);
					else if (zE.K(ch, "Y")) eyf.w_.WidgetProps.CustomText[cg].Y = Ly().J(v, 0d);
					else if (! zE.K(ch, "FontResourceName") ? zE.K(ch, "ResourceName") : true) eyf.w_.WidgetProps.CustomText[cg].FontResourceName = Ly().R(v);
					else if (! zE.K(ch, "CustomData") ? zE.K(ch, "Data") : true) eyf.w_.WidgetProps.CustomText[cg].CustomData = Ly().R(v);
					else zE.R(1048580, "Invalid property name");
				}
				else if (zE.K(h, "TransparentColor")) {
					// Setting a color other than -1 clears the X/Y pair, so a color and a sample
					// point are never both active.
					this.c = Ly().K(v, -1);
					if (this.c != -1) {
						ezd = -1;
						eze = -1;
					}
				}
				else if (zE.K(h, "TransparentColorX")) {
					// A non-negative X also sets Y to 0 if it was unset; a negative value clears
					// both, so the pair stays set or unset together. TransparentColorY mirrors
					// this.
					ezd = Ly().K(v, -1);
					if (ezd > -1) {
						if (eze == -1) eze = 0;
					}
					else {
						ezd = -1;
						eze = -1;
					}
				}
				else if (zE.K(h, "TransparentColorY")) {
					eze = Ly().K(v, -1);
					if (eze > -1) {
						if (ezd == -1) ezd = 0;
					}
					else {
						ezd = -1;
						eze = -1;
					}
				}
				else if (zE.K(h, "TransparentColorDelta")) {
					// Negative deltas are stored as 0.
					ezf = Ly().K(v, 0);
					if (ezf < 0) ezf = 0;
				}
				else if (zE.K(h, "TitleFontSize")) eyg.J(Ly().R(v));
				else if (zE.K(h, "SectionTextFontSize")) eyg.p(Ly().R(v));
				else if (zE.K(h, "SectionTitleFontSize")) eyg.H(Ly().R(v));
				else if (zE.K(h, "DateFontSize")) eyg.a(Ly().R(v));
				else if (zE.K(h, "BackgroundImageColorSpace")) eyg.F.WidgetProps.Background.ColorSpaceType = QKL.l(Ly().R(v));
				else if (zE.K(h, "BackgroundImageBitsPerComponent")) eyg.F.WidgetProps.Background.BitsPerComponent = Ly().M(v);
				else if (zE.K(h, "BackgroundImageInterpolate")) eyg.F.WidgetProps.Background.Interpolate = Ly().S(v);
				else if (zE.K(h, "BackgroundMaskImageColorSpace")) eyg.F.WidgetProps.Background.MaskImage.ColorSpaceType = QKL.l(Ly().R(v));
				else if (zE.K(h, "BackgroundMaskImageBitsPerComponent")) eyg.F.WidgetProps.Background.MaskImage.BitsPerComponent = Ly().M(v);
				else if (zE.K(h, "BackgroundMaskImageInterpolate")) eyg.F.WidgetProps.Background.MaskImage.Interpolate = Ly().S(v);
				else if (zE.K(h, "TextObjEncoding")) ezg = Ly().M(v);
				else if (zE.K(h, "FontDir")) ezh = Ly().R(v);
				else if (zE.K(h, "FontName")) eyg.Qi(Ly().R(v));
				else if (zE.K(h, "FontPaths")) {
					// Writing FontPaths replaces the list without adding the default folders.
					if (ezj == null) ezj = new SBStringList.TElStringList();
					ezj.Text = Ly().R(v);
				}
				else if (zE.K(h, "CollectRevInfoForTimestamps")) N = Ly().S(v);
				else if (zE.K(h, "AssemblyOptions")) w = QKL.O(Ly().R(v));
				else if (zE.K(h, "SignatureOptions")) eyx = QKL.d(Ly().R(v));
				else if (zE.K(h, "PAdESOptions")) eyy = QKL.C(Ly().R(v));
				else if (zE.K(h, "ExtensionIdentifierMode")) eyz = QKL.U(Ly().R(v));
				else if (zE.K(h, "UseLegacyVisualStyle")) eza = Ly().S(v);
				else if (zE.K(h, "AutoRotateSignature")) ezb = Ly().S(v);
				else if (zE.K(h, "BackgroundPosition")) eyg.QO(Ly().R(v));
				else if (zE.K(h, "SchemeParams")) eyr = Ly().R(v);
				else if (zE.K(h, "AsyncDocumentID")) ezc.vv(Ly().R(v));
				else if (zE.K(h, "TimestampResponse")) I = Ly().R(v);
				else if (zE.K(h, "LastSignatureWidget")) ezl = Ly().S(v);
				else if (zE.K(h, "UpdateKind")) ezm = Ly().R(v);
				else if (zE.K(h, "TspHashAlgorithm")) exz = Ly().R(v);
				else if (zE.K(h, "TspReqPolicy")) eya = Ly().R(v);
				else if (zE.K(h, "TspAttemptCount")) X = Ly().M(v);
				else if (zE.K(h, "Locked")) eyg.Qx(Ly().S(v));
				else if (zE.K(h, "LockedContents")) eyg.QD(Ly().S(v));
				else if (zE.K(h, "AddOutputIntents")) ezn = QKL.n(Ly().R(v));
				else if (zE.K(h, "WidgetHeight")) eyf.w_.WidgetProps.HeightReal = Ly().J(v, 0d);
				else if (zE.K(h, "WidgetWidth")) eyf.w_.WidgetProps.WidthReal = Ly().J(v, 0d);
				else if (zE.K(h, "WidgetOffsetX")) eyf.w_.WidgetProps.OffsetXReal = Ly().J(v, 0d);
				else if (zE.K(h, "WidgetOffsetY")) eyf.w_.WidgetProps.OffsetYReal = Ly().J(v, 0d);
				else if (zE.K(h, "BuildProperties")) QKL.LI(Ly().R(v), eyf.w_.BuildProperties);
				else if (zE.K(h, "BuildApplicationName")) eyf.w_.BuildProperties.Application.ModuleName = Ly().R(v);
				else if (zE.K(h, "BuildApplicationVersion")) eyf.w_.BuildProperties.Application.RevisionNumberEx = Ly().R(v);
				else if (zE.K(h, "NewCustomSignedAttributes")) ezo = Ly().R(v);
				else if (zE.K(h, "NewCustomUnsignedAttributes")) ezp = Ly().R(v);
				else if (zE.K(h, "AutoReverseRTLText")) eyf.w_.WidgetProps.AutoReverseRTLText = Ly().S(v);
				else if (zE.K(h, "AutoReshapeArabicSymbols")) eyf.w_.WidgetProps.AutoReshapeArabicSymbols = Ly().S(v);
				else base.z(h, v);
		}
		
		/// <summary>
		/// Dispatches named method calls with a parameter set to GetTextWidth,
		/// IsAllGlyphsAvailable, GetSystemFontNames and AddImage; other names go to base.kT.
		/// </summary>
		protected override string kT(string h, Qyi v) {
			QKa cg = this;
			if (zE.K(h, "GetTextWidth")) return cg.oY(v);
			else if (zE.K(h, "IsAllGlyphsAvailable")) return Ly().LB(cg.oj(v));
				else if (zE.K(h, "GetSystemFontNames")) return Ly().LB(cg.NG());
				else if (zE.K(h, "AddImage")) return Ly().LB((long)cg.oW(v));
				else return base.kT(h, v);
		}
		
		/// <summary>
		/// Creates the owned objects and sets defaults. eyg.F is set to eyf.w_ so both share one
		/// set of signature properties, and exx gets its request, timestamp and error callbacks
		/// here. The chain list starts as the empty owned eyc.
		/// </summary>
		public QKa(object h, object v) : base(h, v) {
			if (h is QKv) this.L = (QKv)h;
			QsK.l();
			eyf = new QKc();
			eyg = new QKU();
			eyg.F = eyf.w_;
			eyg.Qz(new Qyp(this.H));
			exx = new iG();
			exx.C(new iO(U));
			exx.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(j);
			exx.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(this.J);
			eyb = null;
			eyc = new QnT();
			eyd = eyc;
			eye = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			ezo = "";
			ezp = "";
			eyh = "";
			eyi = false;
			eyj = true;
			eyk = true;
			eyl = true;
			eys = "";
			eyr = "";
			e = false;
			eym = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			eyn = 0;
			eyo = 0;
			eyp = false;
			eyq = false;
			this.T = false;
			// -1 appends new signatures unless a field name or index is given.
			eyt = -1;
			this.K = "";
			eyu = "";
			q = "";
			eyv = new int[0];
			eyw = "";
			this.m = "";
			ezc = new QOQ();
			this.c = -1;
			ezd = -1;
			eze = -1;
			ezf = 0;
			ezg = 0;
			ezh = "";
			ezi = null;
			ezj = null;
			ezk = null;
			N = false;
			w = 1;
			eyx = 0;
			eyy = 33;
			eyz = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			eza = false;
			ezb = true;
			I = "";
			ezl = true;
			ezm = "default";
			exz = "";
			eya = "";
			X = 1;
			exy = null;
			ezn = 0;
			QOy.f().Q();
		}
		
		/// <summary>
		/// Releases every owned object, then calls base.Lu. Each cached font is taken from its
		/// slot, the slot set to null and the font released before the list itself; exy is released
		/// only if an edit-mode Sign left it.
		/// </summary>
		public override void Lu() {
			object h = ezc;
			zE.J(ref h);
			ezc = (QOQ)h;
			h = exx;
			zE.J(ref h);
			exx = (iG)h;
			h = eyf;
			zE.J(ref h);
			eyf = (QKc)h;
			h = eyg;
			zE.J(ref h);
			eyg = (QKU)h;
			h = eyb;
			zE.J(ref h);
			eyb = (Qnc)h;
			h = eyc;
			zE.J(ref h);
			eyc = (QnT)h;
			h = eye;
			zE.J(ref h);
			eye = (SBCustomCertStorage.TElMemoryCertStorage)h;
			if (ezi != null) {
				int v = ezi.Count - 1;
				int cg = 0;
				if (cg <= v) {
					v++;
					do {
						SBOpenTypeFont.TElOTFFileInfo ch = ezi.get_Objects(cg) as SBOpenTypeFont.TElOTFFileInfo;
						ezi.set_Objects(cg, null);
						h = ch;
						zE.J(ref h);
						ch = (SBOpenTypeFont.TElOTFFileInfo)h;
						cg++;
					} while (cg != v);
				}
				h = ezi;
				zE.J(ref h);
				ezi = (SBStringList.TElStringList)h;
			}
			h = ezk;
			zE.J(ref h);
			ezk = (SBStringList.TElStringList)h;
			h = ezj;
			zE.J(ref h);
			ezj = (SBStringList.TElStringList)h;
			if (exy != null) {
				h = exy;
				zE.J(ref h);
				exy = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)h;
			}
			base.Lu();
		}
		
		/// <summary>
		/// Sign: in edit mode the signature is prepared with a() and written by Close; otherwise O
		/// signs and saves in one call.
		/// </summary>
		[zf("Sign")]
		public void NP() {
			QKa h = this;
			if (ewn) h.a(false);
			else h.O(false, false);
		}
		
		/// <summary>
		/// SignExternal: same choice as Sign, with the signature value obtained from the
		/// ExternalSign event through OnRemoteSign and M.
		/// </summary>
		[zf("SignExternal")]
		public void Nc() {
			QKa h = this;
			if (ewn) h.a(true);
			else h.O(true, false);
		}
		
		/// <summary>
		/// SignAsyncBegin: signs in async mode and returns the state text needed by SignAsyncEnd.
		/// </summary>
		[zf("SignAsyncBegin")]
		public string Nk() {
			QKa h = this;
			return h.O(false, true);
		}
		
		/// <summary>
		/// SignAsyncEnd: parses the state h with the document ID from ezc (JSON when ezc.YY() is
		/// 4), gives a fresh handler the timestamp client, and completes the pending signature in
		/// ewc; i receives true only if CompleteAsyncOperation returned.
		/// </summary>
		[zf("SignAsyncEnd")]
		public void oT(string h) {
			QKa dq = this;
			ewl = zE.d();
			dq.R();
			// The state is parsed before the try block, so a malformed state fails before the
			// document and handler are used.
			SBDC.TElDCAsyncState v = QOw.O(h, ezc.Yd(), ezc.YY() == 4);
			ewb = new SBPDF.TElPDFDocument();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler cg = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
			bool ch = false;
			try {
				try {
					if (! zE.l(eyh)) if (!(! SBStrUtils.__Global.StringStartsWith(eyh, "http://", true) ? SBStrUtils.__Global.StringStartsWith(eyh, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(eyh, "virtual://", true) : true) {
							exx.i(eyh, exz, dq.NY().OG(), 0);
							cg.TSPClient = exx;
						}
						else zE.R(1048584, "Unsupported timestamp type");
					else cg.TSPClient = null;
					dq.l(0, "PDFSigner.BeforeCompleteAsync.SecurityHandler", cg);
					dq.l(0, "PDFSigner.BeforeCompleteAsync.PDFDocument", ewb);
					ewb.CompleteAsyncOperation(ewc, v, cg);
					ch = true;
				}
				catch (System.Exception cj) {
					Qys.H(cj, "Failed to sign the file");
				}
			}
			finally {
				// Handler, state and document are released here whether completion succeeded or
				// not.
				object db = cg;
				zE.J(ref db);
				cg = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)db;
				db = v;
				zE.J(ref db);
				v = (SBDC.TElDCAsyncState)db;
				db = ewb;
				zE.J(ref db);
				ewb = (SBPDF.TElPDFDocument)db;
				dq.i(ch);
			}
		}
		
		/// <summary>
		/// Update: adds validation data or a timestamp to an existing signature. The document is
		/// opened and prepared as in O; the finally block always calls U(v, false), which saves
		/// only when v was set at the end.
		/// </summary>
		[zf("Update")]
		public void oM(int h) {
			QKa ej = this;
			bool v = false;
			ewl = zE.d();
			ej.O();
			try {
				ej.n();
				((QKO)ej).C();
				((QKJ)ej).V();
				((QKO)ej).Q();
				// A negative index picks the last signature: with three signatures -1 becomes 2,
				// while 3, or any index in a document without signatures, is out of bounds.
				if (h < 0) h = ewb.SignatureCount - 1;
				if (ewb.SignatureCount > h ? h < 0 : true) zE.R(1048577, "Index out of bounds");
				SBPDF.TElPDFSignature cg = ewb.get_Signatures(h);
				// Only signatures whose handler is an advanced public key handler can be updated.
				if (!((object)cg.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) zE.R(26214409, "Cannot update this type of signature");
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler ch = (object)cg.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
				ej.Q(ch, false);
				ch.AutoCollectRevocationInfo = eyk;
				ch.IgnoreChainValidationErrors = exq.UU();
				ch.CollectRevInfoForTimestamps = N;
				// The LT and LTA update profiles force automatic revocation collection regardless
				// of eyk.
				if (! SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-LT.Update", true) ? SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-LTA.Update", true) : true) ch.AutoCollectRevocationInfo = true;
				if (eyi) ej.S(ch.CustomRevocationInfo);
				string cj;
				System.Exception db;
				// TimestampOnly timestamps the chosen signature itself; it needs a server, falling
				// back to the built-in one only for the LTA update profile, and is rejected when
				// the signature already has a timestamp.
				if (SBStrUtils.__Global.StringEquals(ezm, "TimestampOnly", true)) {
					cj = eyh;
					if (! zE.l(cj) ? false : SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-LTA.Update", true)) cj = "https://freetsa.org/tsr";
					if (zE.l(cj)) zE.R(26214411, "No timestamp server specified");
					if (((object)cg.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0) zE.R(26214409, "Cannot update this type of signature");
					if (!(! SBStrUtils.__Global.StringStartsWith(cj, "http://", true) ? SBStrUtils.__Global.StringStartsWith(cj, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(cj, "virtual://", true) : true) {
						exx.i(cj, exz, "", 28932);
						ch.TSPClient = exx;
					}
					else zE.R(1048584, "Unsupported timestamp type");
					ewb.AssemblyOptions = w;
					ch.PAdESOptions = eyy;
					ch.ExtensionIdentifierMode = eyz;
					cg.Options = eyx;
					cg.UseHexEncoding = ezg == 2;
					string dx = eyf.Ua();
					int eb;
					if ((object)dx != null) eb = dx.Length;
					else {
						eb = 0;
					}
					if (eb > 0) ch.CustomName = eyf.Ua();
					else ch.CustomName = "Adobe.PPKLite";
					ch.OfflineMode = this.T;
					ch.HashAlgorithm = QOG.Ys(eyf.OG());
					ch.IncludeRevocationInfoToAdbeAttribute = eyl;
					ch.DeepValidation = eyj;
					ch.ForceCompleteChainValidation = exq.UR();
					ch.SignatureSizeEstimationStrategy = eym;
					ch.PredefinedSignatureSize = eyn;
					ch.IgnoreTimestampFailure = eyp;
					try {
						ej.l(0, "PDFSigner.BeforeUpdate.PdfSignature", cg);
						ej.l(0, "PDFSigner.BeforeUpdate.SecurityHandler", ch);
						cg.Timestamp();
					}
					catch (System.Exception ec) {
						db = ec;
						Qys.Pm(db);
					}
				}
				else {
					// Other kinds first update the signature's validation data, then, when a
					// server is known, append a document timestamp that reuses handler ch with its
					// type switched.
					try {
						ej.l(0, "PDFSigner.BeforeUpdate.PdfSignature", cg);
						ej.l(0, "PDFSigner.BeforeUpdate.SecurityHandler", ch);
						cg.Update();
					}
					catch (System.Exception ed) {
						db = ed;
						Qys.Pm(db);
					}
					cj = eyh;
					if (! zE.l(cj) ? false : SBStrUtils.__Global.StringEquals(eys, "PAdES.BASELINE-LTA.Update", true)) cj = "https://freetsa.org/tsr";
					if (! zE.l(cj)) {
						int dd = ewb.AddSignature();
						cg = ewb.get_Signatures(dd);
						ch.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
						cg.Handler = ch;
						if (!(! SBStrUtils.__Global.StringStartsWith(cj, "http://", true) ? SBStrUtils.__Global.StringStartsWith(cj, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(cj, "virtual://", true) : true) {
							exx.i(cj, exz, "", 28932);
							ch.TSPClient = exx;
						}
						else zE.R(1048584, "Unsupported timestamp type");
						ej.f(cg);
						ej.d(ewb);
						ch.PAdESOptions = eyy;
						ch.ExtensionIdentifierMode = eyz;
						cg.Options = eyx;
						cg.UseHexEncoding = ezg == 2;
						string eh = eyf.Ua();
						int ei;
						if ((object)eh != null) ei = eh.Length;
						else {
							ei = 0;
						}
						if (ei > 0) ch.CustomName = eyf.Ua();
						else ch.CustomName = "Adobe.PPKLite";
						ch.OfflineMode = this.T;
						ch.HashAlgorithm = QOG.Ys(eyf.OG());
						ch.IncludeRevocationInfoToAdbeAttribute = eyl;
						ch.DeepValidation = eyj;
						ch.ForceCompleteChainValidation = exq.UR();
						ch.SignatureSizeEstimationStrategy = eym;
						ch.PredefinedSignatureSize = eyn;
						cg.ExtraSpace = eyo;
						ch.IgnoreTimestampFailure = eyp;
					}
					// cg is the new timestamp signature when one was added, otherwise the updated
					// signature, and gets the current UTC time.
					cg.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
				}
				ej.l(0, "PDFSigner.BeforeSaveDocument.PdfSignature", cg);
				ej.l(0, "PDFSigner.BeforeSaveDocument.SecurityHandler", ch);
				ej.l(0, "PDFSigner.BeforeSaveDocument.PDFDocument", ewb);
				// Reached only when no step above failed; v makes the finally block save the
				// document.
				v = true;
			}
			finally {
				ej.U(v, false);
			}
		}
		
		/// <summary>
		/// ExtractAsyncData: parses the state text and returns the additional data stored in it as
		/// UTF-8 text, without opening a document.
		/// </summary>
		[zf("ExtractAsyncData")]
		public string oH(string h) {
			QKa dd = this;
			SBDC.TElDCAsyncState v = QOw.O(h, ezc.Yd(), ezc.YY() == 4);
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler cg;
			byte[] ch;
			object cj;
			try {
				dd.l(0, "PDFSigner.BeforeExtractAsyncData.AsyncState", v);
				cg = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				try {
					dd.l(0, "PDFSigner.BeforeExtractAsyncData.Handler", cg);
					ch = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(cg, v);
				}
				finally {
					cj = cg;
					zE.J(ref cj);
					cg = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)cj;
				}
				return SBStrUtils.__Global.UTF8ToStr(ch);
			}
			finally {
				cj = v;
				zE.J(ref cj);
				v = (SBDC.TElDCAsyncState)cj;
			}
		}
		
		/// <summary>
		/// AddWidgetCustomData: appends a custom text entry carrying h plus CRLF as data and
		/// returns its index.
		/// </summary>
		[zf("AddWidgetCustomData")]
		public int oN(string h) {
			int v = eyg.F.WidgetProps.CustomText.Add();
			eyg.F.WidgetProps.CustomText[v].CustomData = h + "\r\n";
			return v;
		}
		
		/// <summary>
		/// AddWidgetText: ch is a font size, either one number or "x y"; "10 12" gives horizontal
		/// 10 and vertical 12, while "9" goes to the single-size overload. Returns the new entry's
		/// index.
		/// </summary>
		[zf("AddWidgetText")]
		public int U(string h, int v, int cg, string ch) {
			int cj = zE.E(ch, " ");
			if (! (cj < zE.S())) {
				double db = zE.GY(zE.Y(zE.M(ch, zE.S(), cj - zE.S())));
				double dd = zE.GY(zE.Y(zE.O(ch, cj + 1)));
				return eyg.F.WidgetProps.CustomText.Add(h, (double)v, (double)cg, db, dd);
			}
			else return eyg.F.WidgetProps.CustomText.Add(h, (double)v, (double)cg, zE.GY(ch));
		}
		
		/// <summary>
		/// AddWidgetTextEx: reads settings from a JSON object or from semicolon separated key=value
		/// pairs, adds one text entry and returns its index. Defaults are position 0,0 and size 10
		/// by 10; x=20;y=30;fontsize=8 gives Add(h, 20, 30, 8, 8). Unknown keys, non-scalar JSON
		/// values and parse errors are reported as Invalid value.
		/// </summary>
		[zf("AddWidgetTextEx")]
		public int t(string h, string v) {
			QKa ep = this;
			string cg = zE.Y(v);
			if (zE.l(cg)) zE.R(1048577, "Invalid value");
			double ch, cj, db, dd;
			string dk;
			SBJSON.TElJsonObject @do;
			int dq, ds;
			string dv;
			SBJSON.TElJsonEntity dx;
			int eb;
			object ec;
			string[] ed;
			int ee = default;
			try {
				ch = 0d;
				cj = 0d;
				db = 10d;
				dd = 10d;
				dk = "";
				// A leading brace selects JSON; each member must be a plain value and is read in
				// its string form.
				if (cg[zE.S()] == '{') {
					@do = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(cg), true);
					try {
						dq = @do.Count - 1;
						ds = 0;
						if (ds <= dq) {
							dq++;
							do {
								dv = @do.NameAtIndex(ds);
								dx = @do.ValueAtIndex(ds);
								if (!((object)dx is SBJSON.TElJsonValue)) zE.R(1048577, "Invalid value");
								cg = zE.Y(((object)dx as SBJSON.TElJsonValue).AsString);
								if (zE.K(dv, "fontsize")) {
									eb = zE.E(cg, " ");
									if (! (eb < zE.S())) {
										db = zE.GY(zE.Y(zE.M(cg, zE.S(), eb - zE.S())));
										dd = zE.GY(zE.Y(zE.O(cg, eb + 1)));
									}
									else {
										db = zE.GY(cg);
										dd = db;
									}
								}
								else if (zE.K(dv, "fontsizex")) db = zE.GY(cg);
									else if (zE.K(dv, "fontsizey")) dd = zE.GY(cg);
									else if (zE.K(dv, "x")) ch = zE.GY(cg);
									else if (zE.K(dv, "y")) cj = zE.GY(cg);
									else if (! zE.K(dv, "fontname") ? zE.K(dv, "font") : true) dk = cg;
									else zE.R(1048577, "Invalid value");
								ds++;
							} while (ds != dq);
						}
					}
					finally {
						ec = @do;
						zE.J(ref ec);
						@do = (SBJSON.TElJsonObject)ec;
					}
				}
				else {
					// Each pair must contain an equals sign; the text before it is the key and the
					// text after it the value.
					ed = zE.o(cg, ';', true);
					string[] ej = ed;
					int ek;
					if (ed != null) ek = ((System.Array)ej).Length;
					else {
						ek = 0;
					}
					dq = ek - 1;
					ds = 0;
					if (ds <= dq) {
						dq++;
						do {
							eb = zE.E(ed[ds], "=");
							if (eb < zE.S()) zE.R(1048577, "Invalid value");
							dv = zE.Y(zE.M(ed[ds], zE.S(), eb - zE.S()));
							cg = zE.Y(zE.O(ed[ds], eb + 1));
							if (zE.K(dv, "fontsize")) {
								eb = zE.E(cg, " ");
								if (! (eb < zE.S())) {
									db = zE.GY(zE.Y(zE.M(cg, zE.S(), eb - zE.S())));
									dd = zE.GY(zE.Y(zE.O(cg, eb + 1)));
								}
								else {
									db = zE.GY(cg);
									dd = db;
								}
							}
							else if (zE.K(dv, "fontsizex")) db = zE.GY(cg);
								else if (zE.K(dv, "fontsizey")) dd = zE.GY(cg);
								else if (zE.K(dv, "x")) ch = zE.GY(cg);
								else if (zE.K(dv, "y")) cj = zE.GY(cg);
								else if (! zE.K(dv, "fontname") ? zE.K(dv, "font") : true) dk = cg;
								else zE.R(1048577, "Invalid value");
							ds++;
						} while (ds != dq);
					}
				}
				ee = eyg.F.WidgetProps.CustomText.Add(h, ch, cj, db, dd);
				// A font name first tries the standard Type1 fonts; 0 means none matched and g
				// loads a TrueType font.
				if (! zE.l(dk)) {
					SBPDF.TElPDFSignatureWidgetText ef = eyg.F.WidgetProps.CustomText[ee];
					ef.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(dk);
					if ((int)ef.StandardFont == 0) ef.TrueTypeFont = ep.g(dk);
				}
			}
			catch (zi) {
				throw;
			}
			catch (System.Exception eh) {
				Qys.V(eh, 1048577, "Invalid value");
			}
			return ee;
		}
		
		/// <summary>
		/// AttachBytes: needs an open document, embeds the bytes with the given metadata, and sets
		/// ewm so the document is saved even when no signature is made.
		/// </summary>
		[zf("AttachBytes")]
		public void s(byte[] h, string v, string cg, string ch, string cj, string db, string dd) {
			QKa eb = this;
			if (ewb == null) zE.R(1048579, "The document is not opened");
			int dk = ewb.AddAttachedFile();
			SBPDF.TElPDFFileAttachment @do = ewb.get_AttachedFiles(dk);
			byte[] dq = h;
			int ds = 0;
			byte[] dv = h;
			int dx;
			if (h != null) dx = ((System.Array)dv).Length;
			else {
				dx = 0;
			}
			@do.InitBytes(dq, ds, dx);
			eb.u(ewb.get_AttachedFiles(dk), v, cg, ch, cj, db, dd);
			eb.S(ewb.get_AttachedFiles(dk));
			ewm = true;
		}
		
		/// <summary>
		/// AttachFile: same as AttachBytes with the content read from a file stream, which is
		/// released here after use.
		/// </summary>
		[zf("AttachFile")]
		public void l(string h, string v, string cg, string ch, string cj, string db, string dd) {
			QKa ds = this;
			if (ewb == null) zE.R(1048579, "The document is not opened");
			System.IO.Stream dk = Qys.V(h);
			try {
				int @do = ewb.AddAttachedFile();
				ewb.get_AttachedFiles(@do).Init(dk);
				ds.u(ewb.get_AttachedFiles(@do), v, cg, ch, cj, db, dd);
				ds.S(ewb.get_AttachedFiles(@do));
			}
			finally {
				object dq = dk;
				zE.J(ref dq);
				dk = (System.IO.Stream)dq;
			}
			ewm = true;
		}
		
		/// <summary>
		/// AttachStream: the caller's stream is passed to Init and not released here.
		/// </summary>
		[zf("AttachStream")]
		public void J(System.IO.Stream h, string v, string cg, string ch, string cj, string db, string dd) {
			QKa @do = this;
			if (ewb == null) zE.R(1048579, "The document is not opened");
			int dk = ewb.AddAttachedFile();
			ewb.get_AttachedFiles(dk).Init(h);
			@do.u(ewb.get_AttachedFiles(dk), v, cg, ch, cj, db, dd);
			@do.S(ewb.get_AttachedFiles(dk));
			ewm = true;
		}
		
		/// <summary>
		/// Open: enters edit mode. The document is opened and prepared as in O, and ewn is set only
		/// after every step succeeded; on failure the finally block closes through U(false, false)
		/// and runs H, leaving the component outside edit mode.
		/// </summary>
		[zf("Open")]
		public void Nj() {
			QKa db = this;
			if (ewn) zE.R(1048579, "The component is already in edit mode");
			try {
				ewl = zE.d();
				db.O();
				try {
					db.n();
					((QKO)db).C();
					((QKJ)db).V();
					if (! e ? false : exn.get_Count() > 0) ((QKJ)db).U();
					((QKO)db).Q();
					ewn = true;
				}
				finally {
					if (! ewn && ewb != null) {
						try {
							db.U(false, false);
						}
						finally {
							db.H();
						}
					}
				}
			}
			catch (zi) {
				throw;
			}
			catch (System.Exception v) {
				Qys.H(v, "Operation failed");
			}
		}
		
		/// <summary>
		/// Close: leaves edit mode. U(h, false) closes the document with h as its flag, the
		/// edit-mode handler is released, and ewn is cleared and H run even when closing fails.
		/// </summary>
		[zf("Close")]
		public void oU(bool h) {
			QKa dd = this;
			if (ewb == null) zE.R(1048579, "The document is not opened");
			if (! ewn) zE.R(1048579, "The component is not in edit mode");
			try {
				ewl = zE.d();
				try {
					try {
						dd.U(h, false);
					}
					finally {
						if (exy != null) {
							object v = exy;
							zE.J(ref v);
							exy = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)v;
						}
					}
				}
				finally {
					ewn = false;
					dd.H();
				}
			}
			catch (zi) {
				throw;
			}
			catch (System.Exception ch) {
				Qys.H(ch, "Operation failed");
			}
		}
		
		/// <summary>
		/// Revalidate: runs validation again for signature h with a fresh validator attached to
		/// exq.d() only for the call; indexes below 0 or at or beyond exn's count are reported. exh
		/// is cleared when the entry's v_ is non-zero.
		/// </summary>
		[zf("Revalidate")]
		public void og(int h) {
			QKa ch = this;
			if (ewb == null) zE.R(1048579, "The document is not opened");
			if (h >= 0 ? h >= exn.get_Count() : true) zE.R(1048577, "Index out of bounds");
			exr = new SBCertValidator.TElX509CertificateValidator();
			try {
				exq.d().H(exr);
				ch.S(h, exr);
				if (exn.IL(h).v_ != 0) exh = false;
			}
			finally {
				exq.d().U(exr);
				object v = exr;
				zE.J(ref v);
				exr = (SBCertValidator.TElX509CertificateValidator)v;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public QKc NY() {
			QKa h = this;
			return h.x();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public QOQ NV() {
			QKa h = this;
			return h.Nr();
		}
		
		/// <summary>
		/// Returns the shared rr instance whose helpers format and parse setting values.
		/// </summary>
		public override zp.GL Ly() => rr.A;
		
		/// <summary>
		/// Adds an output intent with subtype h to the catalog unless one exists, creating the
		/// OutputIntents array when missing. The DestOutputProfile of each scanned OutputIntent is
		/// remembered, so a new intent reuses an existing profile reference; otherwise a compressed
		/// profile stream with three components is built from the embedded constant.
		/// </summary>
		private void d(string h, SBPDF.TElPDFDocument v) {
			SBPDFCore.TElPDFArray cg = SBPDFCore.__Global.GetArrayObjectFromDictionary(v.DocumentCatalog, "OutputIntents", false);
			if (cg == null) {
				cg = new SBPDFCore.TElPDFArray(v.PDFFile);
				cg.Render = true;
				v.DocumentCatalog.SetItemByName("OutputIntents", cg);
			}
			SBPDFCore.TElPDFObject ch = null;
			bool cj = false;
			int db = (int)(cg.Count - 1L);
			int dd = 0;
			SBPDFCore.TElPDFDictionary dk;
			if (dd <= db) {
				db++;
				do {
					if (cg[dd] is SBPDFCore.TElPDFDictionary) {
						dk = cg[dd] as SBPDFCore.TElPDFDictionary;
						// Scanning stops at the first intent whose S equals h, and then nothing is
						// added.
						if (SBPDFCore.__Global.GetNameObjectFromDictionary(dk, "Type", "", false) == "OutputIntent") {
							ch = dk.GetItemByName("DestOutputProfile");
							if (SBPDFCore.__Global.GetNameObjectFromDictionary(dk, "S", "", false) == h) {
								cj = true;
								break;
							}
						}
					}
					dd++;
				} while (dd != db);
			}
			if (! cj) {
				dk = new SBPDFCore.TElPDFDictionary(v.PDFFile);
				dk.Render = true;
				cg.Add(dk);
				int @do, dq;
				// Only a reference whose Obj is non-null is reused; any other entry, or none,
				// leads to a new stream.
				if (! (ch is SBPDFCore.TElPDFRef) ? false : (ch as SBPDFCore.TElPDFRef).Obj != null) {
					@do = (ch as SBPDFCore.TElPDFRef).ObjNumber;
					dq = (ch as SBPDFCore.TElPDFRef).GenNumber;
				}
				else {
					SBPDFCore.TElPDFStream ds = SBPDFCore.__Global.CreateStream(v.PDFFile);
					SBPDFCore.__Global.AddIntObjectToDictionary(ds.Dict, "N", 3);
					ds.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
					SBPDFCore.__Global.CompressStream(ds, false);
					@do = 0;
					dq = 0;
					// CreateIndirectObject fills in the object and generation numbers that the
					// reference below uses.
					v.CreateIndirectObject(ds, ref @do, ref dq);
				}
				SBPDFCore.__Global.AddReferenceToDictionary(dk, "DestOutputProfile", v.CreateReference(@do, dq));
				SBPDFCore.__Global.AddNameObjectToDictionary(dk, "Type", "OutputIntent");
				SBPDFCore.__Global.AddNameObjectToDictionary(dk, "S", h);
				SBPDFCore.__Global.AddStringObjectToDictionary(dk, "OutputCondition", SBPDFCore.__Global.EncodeTextString("sRGB"), SBPDFCore.TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(dk, "RegistryName", SBPDFCore.__Global.EncodeTextString("http://www.color.org"), SBPDFCore.TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(dk, "Info", SBPDFCore.__Global.EncodeTextString("sRGB IEC61966-2.1"), SBPDFCore.TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(dk, "OutputConditionIdentifier", SBPDFCore.__Global.EncodeTextString("Custom"), SBPDFCore.TPDFStringEncoding.seBinary);
			}
		}
		
		/// <summary>
		/// Sets a fixed signature policy on the first signer: OID h, URI v as qualifier, and the
		/// SHA256 hash cg converted by zE.Gd. A user notice is added under the same rule as in R.
		/// </summary>
		private void O(string h, string v, string cg, SBCMS.TElSignedCMSMessage ch) {
			ch[0].SignaturePolicy.Included = true;
			ch[0].SignaturePolicy.Signed = true;
			ch[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(h);
			ch[0].SignaturePolicy.PolicyHash.HashAlgorithm = QOG.Ys("SHA256");
			ch[0].SignaturePolicy.PolicyHash.HashValue = zE.Gd(cg);
			int cj = ch[0].SignaturePolicy.AddQualifier();
			ch[0].SignaturePolicy[cj].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
			ch[0].SignaturePolicy[cj].URI = v;
			string @do = q;
			int dq;
			if ((object)@do != null) dq = @do.Length;
			else {
				dq = 0;
			}
			bool dx;
			if (dq > 0) dx = true;
			else {
				string ds = eyw;
				int dv;
				if ((object)ds != null) dv = ds.Length;
				else {
					dv = 0;
				}
				dx = dv > 0;
			}
			if (dx) {
				cj = ch[0].SignaturePolicy.AddQualifier();
				ch[0].SignaturePolicy[cj].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
				ch[0].SignaturePolicy[cj].ExplicitText = eyw;
				ch[0].SignaturePolicy[cj].Organization = q;
				int[] eb = eyv;
				int ec;
				if (eb != null) ec = ((System.Array)eb).Length;
				else {
					ec = 0;
				}
				int db = ec - 1;
				int dd = 0;
				if (dd <= db) {
					db++;
					do {
						int dk = ch[0].SignaturePolicy[cj].AddNoticeNumber();
						ch[0].SignaturePolicy[cj][dk] = eyv[dd];
						dd++;
					} while (dd != db);
				}
			}
		}
		
		/// <summary>
		/// Adds attributes read from v to cg. v goes to h with = and CRLF as arguments; for each
		/// resulting entry, i() becomes an OID and J(), through zE.Gd, the single value of a new
		/// attribute at the end of cg. An entry that fails to convert is skipped and the rest are
		/// still added.
		/// </summary>
		private void C(Dm h, string v, SBPKCS7Utils.TElPKCS7Attributes cg) {
			h.U().Clear();
			h.S(v, "", "=", "\r\n", true);
			int ch = h.U().get_Count() - 1;
			int cj = 0;
			if (cj <= ch) {
				ch++;
				do {
					try {
						byte[] db = SBStrUtils.__Global.StrToOID(h.U().R(cj).i());
						byte[] dd = zE.Gd(h.U().R(cj).J());
						// Count grows by one and the new last slot is filled, so existing
						// attributes are kept.
						int dk = cg.Count;
						cg.Count = dk + 1;
						cg.SetAttribute(dk, db);
						cg.get_Values(dk).Add(dd);
					}
					catch (System.Exception) {}
					cj++;
				} while (cj != ch);
			}
		}
		
		/// <summary>
		/// GetTextWidth: width of Text in FontName at the optional FontSize. Empty text gives 0.
		/// Standard Type1 fonts use GetPDFTextWidth, other fonts a temporary glyph subset; without
		/// a size the sizeless overload is used and its result formatted as a whole number.
		/// </summary>
		private string oY(Qyi h) {
			QKa dx = this;
			string v = zE.Y(h.S("FontName"));
			string cg = h.S("Text");
			double ch = 0d;
			string cj = zE.Y(h.S("FontSize"));
			if (! zE.l(cj)) {
				try {
					ch = zE.GY(cj);
				}
				catch (System.Exception db) {
					Qys.V(db, 1048577, "Invalid value");
				}
			}
			if (zE.l(v)) zE.R(1048577, "Invalid value");
			string dd;
			if (zE.l(cg)) {
				dd = "0";
				return dd;
			}
			SBPDF.TSBPDFStandardType1Font dk = SBPDF.__Global.GetPDFStandardType1Font(v);
			if ((int)dk != 0) if (! zE.l(cj)) dd = Ly().LB(SBPDF.__Global.GetPDFTextWidth(cg, ch, dk));
				else dd = Ly().LB((long)SBPDF.__Global.GetPDFTextWidth(cg, dk));
			else {
					SBOpenTypeFont.TElOTFFileInfo @do = dx.g(v);
					SBOpenTypeFont.TElOTFSubset dq = new SBOpenTypeFont.TElOTFSubset(@do);
					try {
						dq.AppendText(cg);
						dq.PrepareGlyphs();
						if (! zE.l(cj)) dd = Ly().LB(dq.GetTextWidth(cg, ch));
						else dd = Ly().LB((long)dq.GetTextWidth(cg));
					}
					finally {
						object ds = dq;
						zE.J(ref ds);
						dq = (SBOpenTypeFont.TElOTFSubset)ds;
					}
				}
			return dd;
		}
		
		/// <summary>
		/// IsAllGlyphsAvailable: empty text and standard Type1 fonts always answer true; other
		/// fonts are checked through a temporary glyph subset that is released afterwards.
		/// </summary>
		private bool oj(Qyi h) {
			QKa @do = this;
			string v = zE.Y(h.S("FontName"));
			string cg = h.S("Text");
			if (zE.l(v)) zE.R(1048577, "Invalid value");
			bool ch;
			if (zE.l(cg)) {
				ch = true;
				return ch;
			}
			SBPDF.TSBPDFStandardType1Font cj = SBPDF.__Global.GetPDFStandardType1Font(v);
			if ((int)cj != 0) ch = true;
			else {
					SBOpenTypeFont.TElOTFFileInfo db = @do.g(v);
					SBOpenTypeFont.TElOTFSubset dd = new SBOpenTypeFont.TElOTFSubset(db);
					try {
						dd.AppendText(cg);
						dd.PrepareGlyphs();
						ch = dd.IsAllGlyphsAvailable();
					}
					finally {
						object dk = dd;
						zE.J(ref dk);
						dd = (SBOpenTypeFont.TElOTFSubset)dk;
					}
				}
			return ch;
		}
		
		/// <summary>
		/// GetSystemFontNames: every name of the ezk map followed by CRLF; an empty map gives an
		/// empty string.
		/// </summary>
		private string NG() {
			if (ezk == null) {
				ezk = new SBStringList.TElStringList();
				QKL.H(ezk);
			}
			string h = "";
			int v = ezk.Count - 1;
			int cg = 0;
			if (cg <= v) {
				v++;
				do {
					h = h + ezk.Name(cg) + "\r\n";
					cg++;
				} while (cg != v);
			}
			return h;
		}
		
		/// <summary>
		/// AddImage: builds an image from ImageData, sizes, type jpeg2000, jpeg or custom, and
		/// optional bits, color space and interpolation (true or 1), then places it at X, Y with
		/// Width and Height. The value returned is the CustomText count read just before adding the
		/// image; on failure the image is released and 0 follows Qys.V.
		/// </summary>
		private int oW(Qyi h) {
			SBPDF.TElPDFImage v = new SBPDF.TElPDFImage();
			double cg, ch, cj, db;
			string dd;
			System.Exception dk;
			int @do;
			try {
				cg = 0d;
				ch = 0d;
				cj = 0d;
				db = 0d;
				try {
					v.Data = xf.i(h.S("ImageData"));
					v.Width = zE.Gu(zE.Y(h.S("ImageWidth")));
					v.Height = zE.Gu(zE.Y(h.S("ImageHeight")));
					dd = zE.Y(h.S("ImageType"));
					if (zE.K(dd, "jpeg2000")) v.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
					else if (zE.K(dd, "jpeg")) v.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
						else if (zE.K(dd, "custom")) v.ImageType = SBPDF.TSBPDFImageType.pitCustom;
						else zE.R(1048577, "Invalid value");
					dd = zE.Y(h.S("ImageBitsPerComponent"));
					if (! zE.l(dd)) v.BitsPerComponent = zE.Gu(dd);
					dd = zE.Y(h.S("ImageColorSpace"));
					if (! zE.l(dd)) v.ColorSpaceType = QKL.l(dd);
					dd = zE.Y(h.S("ImageInterpolate"));
					if (! zE.l(dd)) v.Interpolate = ! zE.K(dd, "true") ? dd == "1" : true;
					cg = zE.GY(zE.Y(h.S("X")));
					ch = zE.GY(zE.Y(h.S("Y")));
					cj = zE.GY(zE.Y(h.S("Width")));
					db = zE.GY(zE.Y(h.S("Height")));
				}
				catch (System.Exception dx) {
					dk = dx;
					Qys.V(dk, 1048577, "Invalid value");
				}
				@do = eyg.F.WidgetProps.CustomText.Count;
				eyg.F.WidgetProps.AddImage(v, cg, ch, cj, db);
			}
			catch (System.Exception eb) {
				dk = eb;
				object dq = v;
				zE.J(ref dq);
				v = (SBPDF.TElPDFImage)dq;
				Qys.V(dk, 1048577, "Invalid value");
				@do = 0;
			}
			return @do;
		}
		
		/// <summary>
		/// Factory for QKa: Lr reports the type, kF constructs an instance from its two arguments,
		/// and the static constructor creates the single shared A.
		/// </summary>
		public class rr : QKJ.rw {
			
			internal static readonly QKa.rr A;
			
			public rr() {}
			
			public override System.Type Lr() => typeof(QKa);
			
			static rr() => A = new QKa.rr();
			
			public override object kF(object h, object v) => new QKa(h, v);
		}
	}
}
