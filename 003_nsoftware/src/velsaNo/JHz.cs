/*
 * Opens a PDF document from a file name, the emv input or a caller stream, gets it decrypted with
 * a password or a certificate when it is protected, and loads and validates its signatures,
 * timestamps and embedded revocation data. c() picks the input stream in fnx. U(), j(), then t()
 * or L(string) read the loaded document fnw into the page list, the attachment list, the
 * per-signature JHo list and the DSS index arrays. M() asks the event handler through J and E
 * which checks to run, and reports each outcome through x, C and b. It also derives a level value
 * in fnt from timestamps and embedded revocation data. ResetState() returns the fields to their
 * defaults, and xC() passes every owned object to aT.j before base.xC().
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBPDF;
using SBCustomCertStorage;
using SBPDFSecurity;
using SBCRLStorage;
using SBCertValidator;
using SBStringList;
namespace velsaNo
{
	public abstract class JHz:oU
	{
		/// <summary>
		/// The loaded document. U() returns early when it is null, and the methods behind EQ, S and
		/// W send code 1048579 to aT.Ed when zq.ka rejects it.
		/// </summary>
		protected SBPDF.TElPDFDocument fnw;
		/// <summary>
		/// The input stream being read. fny tells whether this object obtained it itself, and so
		/// passes it to aT.j when dropping it, or whether it came from the caller and is only
		/// dropped.
		/// </summary>
		protected System.IO.Stream fnx;
		protected bool fny;
		/// <summary>
		/// Encryption details. K() and L() fill it from the document's EncryptionHandler, P() sets
		/// its permissions, and EQ reads it for HardenedKeyGeneration, RC4KeyBits and
		/// EncryptionHandlerName.
		/// </summary>
		protected JHT fnz;
		/// <summary>
		/// Attachment entries, one per attached file, added by U(TElPDFFileAttachment).
		/// </summary>
		protected Jdo foa;
		/// <summary>
		/// Page entries, one JHb per page, rebuilt by U().
		/// </summary>
		protected JHY fob;
		protected bool foc;
		protected bool fod;
		protected int foe;
		/// <summary>
		/// EnableOldSignatures. When it is false, signatures whose handler is a plain
		/// TElPDFPublicKeySecurityHandler get no data in j(), and M() reaches the "Security handler
		/// not found" code for them.
		/// </summary>
		protected bool d;
		/// <summary>
		/// ReassembleMode text, kept to one of disabled, auto, hybrid or enabled by S(). It
		/// defaults to "auto" and b() applies it.
		/// </summary>
		protected System.String fof;
		/// <summary>
		/// PreferLegacyLevels. j() passes it to each JHo, and in M() it lets a signature at level 4
		/// reach level 8.
		/// </summary>
		protected bool fog;
		/// <summary>
		/// IgnoreTimestampChainValidityForLevelDetection. When it is true, M() raises levels
		/// without requiring an OK timestamp chain.
		/// </summary>
		protected bool foh;
		/// <summary>
		/// Names of temporary files created by I(). They are passed to JVr.qr on reset and on
		/// release.
		/// </summary>
		protected SBStringList.TElStringList foi;
		/// <summary>
		/// Certificates that F() gathers from each validated PAdES signature. o() adds them to the
		/// validator for the signatures validated after it; j() and ResetState clear them.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage foj;
		/// <summary>
		/// CRLs gathered the same way as foj and handed to the validator by o().
		/// </summary>
		protected SBCRLStorage.TElMemoryCRLStorage fok;
		/// <summary>
		/// Indexes into enq of the certificates in the document-level DSS data, built by j(). x()
		/// and EV("DSS") read them, as do O and fom for ent and enw.
		/// </summary>
		protected int[] fol;
		protected int[] O;
		protected int[] fom;
		/// <summary>
		/// Validator that exists only while t() or L(string) runs; it is passed to aT.j in their
		/// finally blocks.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator fon;
		/// <summary>
		/// Password that L() tries first as the owner password, then as the user password. The
		/// Encrypted handler can change it through j(string).
		/// </summary>
		protected System.String foo;
		/// <summary>
		/// Decryption certificate. M(JJP) stores it as a copy, and L() checks it for a matching
		/// private key.
		/// </summary>
		protected JJP fop;
		/// <summary>
		/// Certificate storage that L() gives the public-key security handler. It holds only fop's
		/// certificate.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage foq;
		
		/// <summary>
		/// Returns the static HH instance whose conversion helpers (xA, q, L, I) EQ and S use for
		/// values.
		/// </summary>
		public override aN.sd xT()
		{
			return JHz.HH.f;
		}
		
		/// <summary>
		/// Each owned object is passed to aT.j before being replaced. fnz gets a new JHT, fnw and
		/// fnx become null, and the settings go back to their defaults: reassemble "auto", an empty
		/// password, and old signatures and both level options off. The lists and storages are
		/// cleared, the DSS index arrays are passed to aT.EF with 0, and the temporary files go to
		/// JVr.qr.
		/// </summary>
		private void  ResetState()
		{
			object oldState = fnz;
			velsaNo.aT.j(ref oldState);
			fnz = (JHT) oldState;
			fnz = new JHT();
			object oldDocument = fnw;
			velsaNo.aT.j(ref oldDocument);
			fnw = (SBPDF.TElPDFDocument) oldDocument;
			fnw = null;
			// A stream supplied by the caller (fny false) is dropped without being passed to aT.j,
			// so the caller keeps ownership.
			if (fny)
			{
				object oldStream = fnx;
				velsaNo.aT.j(ref oldStream);
				fnx = (System.IO.Stream) oldStream;
			}
			
			fnx = null;
			fny = false;
			foe = 0;
			foc = false;
			fod = false;
			d = false;
			fof = "auto";
			fog = false;
			foh = false;
			foo = "";
			object oldCertStorage = foq;
			velsaNo.aT.j(ref oldCertStorage);
			foq = (SBCustomCertStorage.TElCustomCertStorage) oldCertStorage;
			object oldCertificate = fop;
			velsaNo.aT.j(ref oldCertificate);
			fop = (JJP) oldCertificate;
			foa.Clear();
			fob.Clear();
			foj.Clear();
			fok.Clear();
			// The arrays are passed to aT.EF with a length of 0 rather than set to null; x() and
			// the LoadDss methods also accept null and treat it as empty.
			fol = aT.EF(fol, 0);
			O = aT.EF(O, 0);
			fom = aT.EF(fom, 0);
			JVr.qr((foi));
		}
		
		/// <summary>
		/// Chooses the input in priority order: the file name emt when it is present, otherwise emv
		/// when emu is null, otherwise the caller stream emu. Only the stream from emu is marked as
		/// not owned, so G(), f(bool), ResetState and xC() leave it alone.
		/// </summary>
		protected void  c()
		{
			// Code 1048578 goes to aT.Ed when the file name check fails, emu is null and emv is
			// null or has length 0, as the message states.
			if (velsaNo.aT.a(emt) && (emu == null) && ((emv == null) || (emv.Length == 0)))
				velsaNo.aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
			// A file name and a stream given together are rejected with the same code, 1048578.
			if (!velsaNo.aT.a(emt) && (emu != null))
				velsaNo.aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			
			// A named file that does not exist on disk gets code 26214401 before any stream is
			// created.
			if (!velsaNo.aT.a(emt) && (!System.IO.File.Exists(emt)))
				velsaNo.aT.Ed(26214401, "The input file does not exist");
			
			if (!velsaNo.aT.a(emt))
			{
				// The stream comes from zq.f(emt), and fny is set true so it is passed to aT.j
				// when dropped.
				fnx = velsaNo.zq.f(emt);
				fny = true;
			}
			else
			if (emu == null)
			{
				// The stream built from emv by zq.a is also owned by this object.
				fnx = velsaNo.zq.a(emv);
				fny = true;
			}
			else
			{
				fnx = emu;
				fny = false;
			}
		}
		
		/// <summary>
		/// Drops the input stream, passing it to aT.j only when fny shows this object owns it, then
		/// clears both fields.
		/// </summary>
		protected void  G()
		{
			if (fny)
			{
				object oldStream = fnx;
				velsaNo.aT.j(ref oldStream);
				fnx = (System.IO.Stream) oldStream;
			}
			
			fnx = null;
			fny = false;
		}
		
		/// <summary>
		/// When i is true, emy is computed from the still-open stream together with emw, emx and
		/// emz before the stream is dropped. Reversing the order would hand zq.a a null stream.
		/// </summary>
		protected void  f(bool i)
		{
			if (i)
				emy = velsaNo.zq.a(fnx, emw, emx, emz);
			if (fny)
			{
				object oldStream = fnx;
				velsaNo.aT.j(ref oldStream);
				fnx = (System.IO.Stream) oldStream;
			}
			
			fnx = null;
			fny = false;
		}
		
		/// <summary>
		/// Rebuilds fob with one JHb per page and foa with one entry per attachment. Without a
		/// document it returns before clearing, so the earlier lists stay.
		/// </summary>
		protected void  U()
		{
			JHz  self = this; 
			if (fnw == null)
				return ;
			fob.Clear();
			// The loop covers indexes 0 to PageInfoCount-1: lastIndex is raised to the count and
			// the do-while stops there. For example, 3 pages visit 0, 1 and 2, and 0 pages skip
			// the body.
			int lastIndex = fnw.PageInfoCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					JHb pageInfo = new JHb();
					pageInfo.L(fnw[index]);
					fob.h(pageInfo);
					index++;
				}
				while (index != lastIndex);
			}

			foa.Clear();
			
			lastIndex = fnw.AttachedFileCount - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					// The overload below turns each attachment into a JdG and appends it to foa.
					self.U(fnw.get_AttachedFiles(index));
					index++;
				}
				while (index != lastIndex);
			}
		}
		
		/// <summary>
		/// Fires the DocumentLoaded event, then hands the handler a flag built by aT.qg from false.
		/// When aT.qm reads it back as true, code 1048582 ("Cancelled by the user") goes to aT.Ed.
		/// </summary>
		protected void  o()
		{
			JHz  self; 
			
			Ey("DocumentLoaded", "");
			bool[] bCancel = velsaNo.aT.qg((bool) false);
			self = this;
			self.e(bCancel);
			bool cancelled = velsaNo.aT.qm(bCancel);
			if (cancelled)
				velsaNo.aT.Ed(1048582, "Cancelled by the user");
		}
		
		/// <summary>
		/// Supplies an output stream. When aT.a(emz) holds, it is a MemoryStream; otherwise it is a
		/// temporary file named by JVr.qX(emz) and opened by zq.e. The file name is kept in foi so
		/// the file can be passed to JVr.qr later. cs is set true in both branches.
		/// </summary>
		protected void  I(System.Object obj, ref System.IO.Stream s, ref bool cs)
		{
			if (velsaNo.aT.a(emz))
			{
				s = new System.IO.MemoryStream();
				cs = true;
			}
			else
			{
				System.String tempFileName = velsaNo.JVr.qX(emz);
				foi.Add(tempFileName);
				s = velsaNo.zq.e(tempFileName);
				cs = true;
			}
		}
		
		/// <summary>
		/// Records the encryption handler and then collects decryption credentials, the same first
		/// two steps n() takes for an encrypted document.
		/// </summary>
		protected void  s(System.Object obj)
		{
			JHz self = this;
			self.K();
			self.L();
		}
		
		/// <summary>
		/// Forwards to FireDocumentLoaded on emr viewed as JHa; nothing happens when emr is null.
		/// </summary>
		protected void  e(bool[] i)
		{
			if (emr != null)
				((object) emr as velsaNo.JHa).FireDocumentLoaded((bool[]) i);
		}
		
		/// <summary>
		/// Arguments of the Encrypted event: i is true for certificate protection, l is the
		/// recipient issuer DN, at the serial number, bm the subject key identifier, bu whether a
		/// credential is still needed, and by the flag read back afterward.
		/// </summary>
		protected void  f(bool i, System.String l, byte[] at, byte[] bm, bool bu, bool[] by)
		{
			if (emr != null)
				((object) emr as velsaNo.JHa).FireEncrypted(i, l, at, bm, bu, by);
		}
		
		protected void  L()
		{
			JHz self = this;
			
			// The handler is recorded into fnz before any credential check, so EQ can report it
			// even if decryption is abandoned.
			fnz.b(fnw.EncryptionHandler);
			
			if (fnw.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				// this is a password-protected document
				SBPDFSecurity.TElPDFPasswordSecurityHandler  secHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler) fnw.EncryptionHandler;
				
				bool  res;
				// The owner password is tried first; the user password is checked only when the
				// owner check fails.
				secHandler.OwnerPassword = foo;
				if (secHandler.IsOwnerPasswordValid())
					res = true;
				else
				{
					secHandler.UserPassword = foo;
					res = secHandler.IsUserPasswordValid();
				}
				
				// On first-try success the event still fires once with bu false, so the handler
				// learns of the encryption without being asked for anything.
				if (res)
				{
					bool[] needPromptStr = velsaNo.aT.qg((bool) false);
					self.f(false, "", velsaNo.aT.P(), velsaNo.aT.P(), false, needPromptStr);
				}
				
				// Each round fires Encrypted with bu true and then retries foo, which the handler
				// may have changed. The flag starts true and is read as the cancel decision, so a
				// failed retry ends with code 26214405 unless the handler cleared it, in which
				// case it asks again.
				while (!res)
				{
					bool[] needPromptStr = velsaNo.aT.qg(true);
					self.f(false, "", velsaNo.aT.P(), velsaNo.aT.P(), true, needPromptStr);
					bool cancelled = velsaNo.aT.qm(needPromptStr);
					
					secHandler.OwnerPassword = foo;
					if (secHandler.IsOwnerPasswordValid())
						res = true;
					else
					{
						secHandler.UserPassword = foo;
						res = secHandler.IsUserPasswordValid();
					}
					
					if ((!res) && cancelled)
						velsaNo.aT.Ed(26214405, "Invalid password");
				}
			}
			else if (fnw.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				// this is a certificate-protected document
				SBPDFSecurity.TElPDFPublicKeySecurityHandler  secHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) fnw.EncryptionHandler;
				
				// Only recipient 0 of group 0 is described to the handler and matched against fop;
				// with no groups or recipients, code 26214406 goes to aT.Ed.
				if (secHandler.RecipientGroupCount > 0 && secHandler[0].RecipientInfoCount > 0)
				{
					SBPKCS7Utils.TElPKCS7Issuer  recipient = secHandler[0].get_RecipientInfos(0);
					System.String  IssuerStr = recipient.Issuer.SaveToDNString();
					byte[] SerialStr = recipient.SerialNumber;
					byte[] SubjKeyIdStr = recipient.SubjectKeyIdentifier;
					
					bool  PKFound = false;
					// The match (zq.ka on fop and its certificate, a private key present, and
					// RecipientInfoMatch) is tested before the event to set bu, and again after
					// it, because the handler may call M(JJP). Without a match, a flag read back
					// as true ends with 26214406; a cleared flag prompts again.
					while (true)
					{
						if ((velsaNo.zq.ka(fop) && velsaNo.zq.ka(fop.sT())) && fop.sT().PrivateKeyExists && secHandler[0].RecipientInfoMatch(0, fop.sT()))
							PKFound = true;
						bool[] needPromptStr = velsaNo.aT.qg(true);
						self.f(true, IssuerStr, SerialStr, SubjKeyIdStr, (!PKFound), needPromptStr);
						bool cancelled = velsaNo.aT.qm(needPromptStr);
						
						if ((velsaNo.zq.ka(fop) && velsaNo.zq.ka(fop.sT())) && fop.sT().PrivateKeyExists && secHandler[0].RecipientInfoMatch(0, fop.sT()))
							PKFound = true;
						if (!PKFound)
						{
							if (cancelled)
								velsaNo.aT.Ed(26214406, "Failed to decrypt the file");
						}
						else
							break;
						
					}
					
					// The previous foq is passed to aT.j, and a new memory storage holding fop's
					// certificate becomes the handler's CertStorage for the Decrypt() call in n().
					object oldCertStorage = foq;
					velsaNo.aT.j(ref oldCertStorage);
					foq = (SBCustomCertStorage.TElCustomCertStorage) oldCertStorage;
					foq = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
					if (velsaNo.zq.ka(fop))
						foq.Add(fop.sT(), true);
					
					secHandler.CertStorage = foq;
				}
				else
					velsaNo.aT.Ed(26214406, "Failed to decrypt the file");
			}
		}
		
		/// <summary>
		/// Does nothing without a document. For an already decrypted document it records the
		/// handler and reads the permissions. An encrypted one first gets credentials through L()
		/// and is then decrypted, because Decrypt() needs the password or certificate set on the
		/// handler. A plain document is left untouched.
		/// </summary>
		protected void  n()
		{
			JHz self = this;
			if (!(velsaNo.zq.ka(fnw)))
				return ;
			
			if (fnw.Decrypted)
			{
				self.K();
				self.P();
			}
			else
			if (fnw.Encrypted)
			{
				self.K();
				self.L();
				fnw.Decrypt();
				self.P();
			}
		}
		
		/// <summary>
		/// Records the document's current encryption handler into fnz.
		/// </summary>
		protected void  K()
		{
			fnz.b(fnw.EncryptionHandler);
		}
		
		/// <summary>
		/// Reads permissions only when the document is encrypted or decrypted and uses a public-key
		/// handler, taking them from recipient group 0. For password handlers, fnz.r is left as K()
		/// set it.
		/// </summary>
		protected void  P()
		{
			if (!(fnw.Encrypted) && !(fnw.Decrypted))
				return ;
			if (fnw.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler  secHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) fnw.EncryptionHandler;
				if (secHandler.RecipientGroupCount > 0)
					fnz.r = velsaNo.JVr.qw(secHandler[0].Permissions);
			}
		}
		
		/// <summary>
		/// Applies fof to PromptReassemble: "disabled" sets false and "enabled" sets true. "hybrid"
		/// sets true only when the file uses a hybrid cross-reference, so "auto", or "hybrid"
		/// without one, leaves the library's own value. Without a document or PDFFile it returns at
		/// once.
		/// </summary>
		protected void  b()
		{
			if ((velsaNo.zq.ka(fnw) ? !velsaNo.zq.ka(fnw.PDFFile) : true))
				return ;
			if (velsaNo.aT.EW(fof, "disabled"))
				fnw.PDFFile.PromptReassemble = false;
			else
			if (velsaNo.aT.EW(fof, "enabled"))
				fnw.PDFFile.PromptReassemble = true;
			else
			if (velsaNo.aT.EW(fof, "hybrid") && fnw.PDFFile.HybridXRefUsed)
				fnw.PDFFile.PromptReassemble = true;
		}
		
		/// <summary>
		/// Rebuilds the signature list. It calls kO(), clears the certificate, CRL, OCSP, signature
		/// and timestamp collections, indexes the document's DSS data, and then creates one JHo per
		/// signature. Each JHo is filled from its PAdES handler or, when d is set, its legacy
		/// handler; signatures with other handlers keep the bare JHo. It finishes by setting eps
		/// false and raising SignaturesLoaded.
		/// </summary>
		protected void  j()
		{
			JHz self = this;
			
			kO();
			enq.Clear();
			ent.Clear();
			enw.Clear();
			eqa.Clear();
			eqf.Clear();
			foj.Clear();
			fok.Clear();
			// fol, O and fom hold indexes into enq, ent and enw, as x() and the LoadDss methods
			// show. That is why those collections are cleared before the arrays are built.
			fol = self.qu(fnw.DSSRevocationInfo.Certificates);
			O = self.P(fnw.DSSRevocationInfo);
			fom = self.a(fnw.DSSRevocationInfo);

			int  lastIndex = fnw.SignatureCount - 1;
			int  index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					JHo  s = new JHo();
					try
					{
						// If filling an entry fails, that entry is passed to aT.j and the
						// exception is rethrown, so only the signatures before it remain in eqa.
						s.q(fnw.get_Signatures(index), fog);
					}
					catch (System.Exception)
					{
						object oldInfo = s;
						velsaNo.aT.j(ref oldInfo);
						s = (JHo) oldInfo;
						throw;
					}
					
					// The entry is added before the handler data is filled in, so the position in
					// eqa equals the document signature index that M() relies on.
					eqa.h(s);
					((velsaNo.oJ) s).K = (oU) this;
					
					// Look at what handler we use to validate
					if (fnw.get_Signatures(index).Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
					{
						// PAdES
						self.a(s, (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) fnw.get_Signatures(index).Handler, index);
					}
					else if ((fnw.get_Signatures(index).Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) && d)
					{
						// Legacy signature
						self.X(s, (SBPDFSecurity.TElPDFPublicKeySecurityHandler) fnw.get_Signatures(index).Handler, index);
					}
					// The index is passed on as "at" so that timestamps found in a() are tied to
					// this signature.
					index++;
				}
				while (index != lastIndex);
			}
			
			eps = false;
			Ey("SignaturesLoaded", "");
		}
		
		/// <summary>
		/// Validates signature i with validator l and stores the results in its JHo. eqo ends as 0
		/// for a valid signature, 2 for an invalid one, 4 if an exception was caught, and stays 1
		/// when skipped. Each timestamp entry gets J, the chain result follows, and then the fnt
		/// level. Before each stage the handler chooses through J or E, and x, C and b report the
		/// results; a cancel flag read back as true leads to oe.b().
		/// </summary>
		protected void  M(int i, SBCertValidator.TElX509CertificateValidator l)
		{
			JHz self = this;
			SBX509.TSBCertificateValidity err = default(SBX509.TSBCertificateValidity);
			int valError = 0;
			// eqa must hold exactly one entry per document signature, as j() builds it; otherwise
			// code 1048579 goes to aT.Ed.
			if (fnw.SignatureCount != eqa.get_Count())
				velsaNo.aT.Ed(1048579, "Signature index is out of bounds");
			SBPDF.TElPDFSignature s = fnw.get_Signatures(i);
			JHo  validateInfo = ((JHX) (object) eqa).a(i);
			validateInfo.eqo = 1;
			validateInfo.lC();
			if (s.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
			{
				// PAdES validation
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler  secHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) s.Handler;
				// Both choices start true, and the J handler may clear either one to skip the
				// signature check or the chain check.
				bool[] validateSignatureStr = velsaNo.aT.qg(true);
				bool[] validateChainStr = velsaNo.aT.qg(true);

				// The signer identifiers come from the first CMS signature, or are empty when
				// there is none. eqk >= 0 tells the handler whether a signer certificate was
				// stored in enq.
				if (secHandler.CMS.SignatureCount > 0)
					this.J(i, validateInfo.lN(), secHandler.CMS[0].Signer.Issuer.SaveToDNString(), secHandler.CMS[0].Signer.SerialNumber, secHandler.CMS[0].Signer.SubjectKeyIdentifier, validateInfo.eqk >= 0, validateSignatureStr, validateChainStr);
				else
					this.J(i, validateInfo.lN(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), validateInfo.eqk >= 0, validateSignatureStr, validateChainStr);
				
				bool validateSignature = velsaNo.aT.qm(validateSignatureStr);
				bool validateChain = velsaNo.aT.qm(validateChainStr);
				if (validateSignature)
				{
					// o() configures the handler and loads the validator with known certificates,
					// CRLs and OCSP responses before the signature is validated.
					self.o(secHandler, l);
					
					try
					{
						// General signature validation, including hash and cryptographic verification
						self.U(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", (object) s);
						self.U(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", (object) secHandler);
						// A signature counts as valid only when the cryptographic check passes and
						// the document is reported as signed.
						bool sigValid = s.Validate(true) && s.IsDocumentSigned();
						
						validateInfo.r = secHandler.UsePSS;
						
						// F() adds this signature's revocation data to its JHo and to foj and fok,
						// so signatures validated later see it through o().
						self.F(validateInfo, secHandler, l);
						if (sigValid)
							validateInfo.eqo = 0;
						else
							validateInfo.eqo = 2;
					}
					catch (System.Exception)
					{
						validateInfo.eqo = 4;
					}
					
					// For document timestamps, indicate the timestamp time
					if ((int) secHandler.PAdESSignatureType == 2 && validateInfo.eqo == 0)
						((velsaNo.oJ) validateInfo).E = secHandler.DocumentTimestamp.Time;
					
					bool[] cancelStr = velsaNo.aT.qg(false);
					// The signature result is reported with the first CertID's issuer, serial and
					// key identifier, or with empty values when there are no CertIDs.
					if (secHandler.CertIDCount > 0)
						this.x(i, validateInfo.lN(), secHandler.get_CertIDs(0).Issuer.SaveToDNString(), secHandler.get_CertIDs(0).SerialNumber, secHandler.get_CertIDs(0).SubjectKeyIdentifier, validateInfo.eqo, cancelStr);
					else
						this.x(i, validateInfo.lN(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), validateInfo.eqo, cancelStr);
					
					if (velsaNo.aT.qm(cancelStr))
						velsaNo.oe.b();
					
					// Validate timestamps
					System.DateTime signerTimestampTime = SBDateUtils.__Global.EmptyDateTime();
					bool signerTimestampValid = false;
					// The chain results start at cvStorageError, so a timestamp whose chain was
					// never checked never counts as chain-valid.
					SBX509.TSBCertificateValidity timestampChainValidity = SBX509.TSBCertificateValidity.cvStorageError;
					SBX509.TSBCertificateValidity signerTimestampChainValidity = SBX509.TSBCertificateValidity.cvStorageError;
					int timestampChainReason = 0;
					
					// Entries in eqf belong to this signature when Jk() equals its lN(). They are
					// consumed in order against CMS timestamps 0 to n-1, and one entry past
					// TimestampCount maps to the VRI timestamp.
					System.String timestampValidatorIdentStr = validateInfo.lN();
					int  timestampIndex = 0;
					int  lastEntry = eqf.get_Count() - 1;
					int  entryIndex = 0;
					if (entryIndex <= lastEntry)
					{
						lastEntry ++;
						do 
						{
							velsaNo.lN  entry = eqf.U(entryIndex);
							if (SBStrUtils.__Global.StringEquals(entry.Jk(), timestampValidatorIdentStr))
							{
								SBCMS.TElCMSTimestamp  timestamp;
								SBTSPClient.TElClientTSPInfo  timestampInfo;
								// For example, with 2 CMS timestamps and a VRI timestamp, the
								// third matching entry (timestampIndex 2) takes VRITimestamp and
								// leaves timestamp null.
								if (timestampIndex == secHandler.CMS[0].TimestampCount && velsaNo.zq.ka(secHandler.VRITimestamp))
								{
									timestamp = null;
									timestampInfo = secHandler.VRITimestamp;
								}
								else
								{
									// More matching entries than timestamps, with no VRI
									// timestamp, send code 1048579 ("Inconsistent state") to
									// aT.Ed.
									if (timestampIndex >= secHandler.CMS[0].TimestampCount)
										velsaNo.aT.Ed(1048579, "Inconsistent state");
									timestamp = secHandler.CMS[0].get_Timestamps(timestampIndex);
									timestampInfo = timestamp.Info;
								}
								
								bool[] validStr = velsaNo.aT.qg(true);
								bool[] validateTimestampChainStr = velsaNo.aT.qg(true);
								this.E(entryIndex, entry.JE(), entry.Jl(), entry.Jb(), entry.JP(), entry.JW() >= 0, validStr, validateTimestampChainStr);
								bool validateTimestamp = velsaNo.aT.qm(validStr);
								bool validateTimestampChain = velsaNo.aT.qm(validateTimestampChainStr);
								
								if (enn.Count != enf.get_Count())
									((velsaNo.oU) self).s();
								
								SBX509.TElX509Certificate  signerCert;
								// JW() < 0 means the entry has no stored signer certificate. The
								// certificate is looked up through z() in enn, and a clone is
								// added to enq with its index stored by v(). Otherwise the
								// certificate at index JW() in enq is used.
								if (entry.JW() < 0)
								{
									signerCert = entry.z((SBCustomCertStorage.TElCustomCertStorage) enn);
									if (velsaNo.zq.ka(signerCert))
									{
										// Add to own collection
										JJP  c = new JJP();
										signerCert.Clone(c.sT(), false);
										entry.v(enq.h(c));
									}
								}
								else
									signerCert = enq.Y(entry.JW()).sT();
								
								// Entry results: J 0 means valid, 2 invalid, 4 an exception, and 3
								// no signer certificate. When the handler skips validation but a
								// certificate exists, J is left unchanged.
								bool  timestampValid = false;
								if (validateTimestamp && signerCert != null)
								{
									try
									{
										if (velsaNo.zq.ka(timestamp))
										{
											timestampValid = timestamp.Validate();
											// And we also need to check the timestamp signatures
											if (timestampValid)
											{
												// A CMS timestamp passes only if Validate() succeeds
												// and at least one of its signatures returns 0; a
												// timestamp with no signatures stays invalid.
												timestampValid = false;
												int  lastSignature = timestamp.SignatureCount - 1;
												int  signatureIndex = 0;
												if (signatureIndex <= lastSignature)
												{
													lastSignature++;
													do 
													{
														if ((int) timestamp[signatureIndex].Validate() == 0)
														{
															timestampValid = true;
															break;
														}
														signatureIndex++;
													}
													while (signatureIndex != lastSignature);
												}
											}
										}
										else
											timestampValid = secHandler.ValidateVRITimestamp();
										
										if (timestampValid)
										{
											entry.J = 0;
											signerTimestampValid = true;
										}
										else
											entry.J = 2;
									}
									catch (System.Exception)
									{
										timestampValid = false;
										entry.J = 4;
									}
								}
								else if (signerCert == null)
									entry.J = 3;
								
								// Chain validation
								if (validateTimestampChain && signerCert != null)
								{
									self.U(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", (object) l);
									// In legacy mode the TSA chain is checked at the timestamp's
									// own time; otherwise at eoz, the moment t() may set from a
									// later signature.
									System.DateTime  prevValidationTime;
									if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
										prevValidationTime = timestampInfo.Time;
									else
										prevValidationTime = eoz;
									
									// A CMS timestamp supplies its embedded certificates to the
									// chain build; the VRI path supplies none.
									if (velsaNo.zq.ka(timestamp))
										l.Validate(signerCert, timestamp.Certificates, false, prevValidationTime, ref timestampChainValidity, ref timestampChainReason);
									else
										l.Validate(signerCert, (SBCustomCertStorage.TElCustomCertStorage) null, false, prevValidationTime, ref timestampChainValidity, ref timestampChainReason);
									
									entry.S = velsaNo.JfV.X(timestampChainValidity);
									entry.JF(velsaNo.JfV.M(timestampChainReason));
									
									// The validator log is copied to the entry and reset, so the
									// next chain check starts with an empty log.
									if (velsaNo.zq.ka(l))
									{
										// Store log here
										entry.Jl(l.InternalLogger.Log.Text);
										l.InternalLogger.Reset();
									}
									
									// The signer timestamp chain counts as OK when any one of this
									// signature's timestamp chains is OK.
									if (timestampChainValidity == SBX509.TSBCertificateValidity.cvOk)
										signerTimestampChainValidity = SBX509.TSBCertificateValidity.cvOk;
								}
								
								if ((timestampValid && (timestampChainValidity == SBX509.TSBCertificateValidity.cvOk)) && (SBDateUtils.__Global.IsEmptyDateTime(signerTimestampTime) || SBDateUtils.__Global.DateTimeAfter(signerTimestampTime, timestampInfo.Time)))
									signerTimestampTime = timestampInfo.Time;
								
								cancelStr = velsaNo.aT.qg((bool) false);
								// Reports the timestamp's result, chain validity and log; a cancel
								// read back as true leads to oe.b().
								this.C(entryIndex, entry.JE(), entry.Jl(), entry.Jb(), entry.JP(), entry.JF(), entry.J, entry.S, entry.JR(), cancelStr);
								if (velsaNo.aT.qm(cancelStr))
									velsaNo.oe.b();
								timestampIndex++;
							}
							
							entryIndex++;
						}
						while (entryIndex != lastEntry);
					}
					// When a qualifying timestamp exists, its earliest time replaces the signing
					// time in E.
					if (!SBDateUtils.__Global.IsEmptyDateTime(signerTimestampTime))
						((velsaNo.oJ) validateInfo).E = signerTimestampTime;
					
					if (validateChain)
					{
						// Picks the chain validation time. Outside legacy mode it is the earlier
						// of the timestamp time and eoz: a timestamp at T1 before eoz at T2 gives
						// T1, and when both are empty it is the current UTC time. In legacy mode
						// eoz wins whenever it is set; otherwise the timestamp time, then eqq,
						// then the current time.
						System.DateTime validationTime = signerTimestampTime;
						if (!SBDateUtils.__Global.IsEmptyDateTime(eoz))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
								validationTime = eoz;
							else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, eoz))
								validationTime = eoz;
						}
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
							{
								if (!SBDateUtils.__Global.IsEmptyDateTime(validateInfo.eqq))
									validationTime = validateInfo.eqq;
								else
									validationTime = SBDateUtils.__Global.DateTimeUtcNow();
							}
							else
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
						}
						
						// First, search for a certificate by CertID
						int  signerCertChainIndex = -1;
						// For SignatureType other than 0 the signer certificate is found through
						// the first CertID: by subject key identifier when IssuerType is 1,
						// otherwise by issuer and serial number. Type 0 takes the first chain. An
						// index of -1 skips chain validation and the b report.
						if ((int) secHandler.SignatureType != 0)
						{
							if (secHandler.CertIDCount > 0)
							{
								SBCustomCertStorage.TElCertificateLookup  lu = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
								try
								{
									lu.Criteria = 0;
									lu.Options = 2;

									if ((int) secHandler.get_CertIDs(0).IssuerType == 1)
									{
										lu.SubjectKeyIdentifier = secHandler.get_CertIDs(0).SubjectKeyIdentifier;
										lu.Criteria = 128;
									}
									else
									{
										lu.IssuerRDN.Assign(secHandler.get_CertIDs(0).Issuer);
										lu.SerialNumber = secHandler.get_CertIDs(0).SerialNumber;
										lu.Criteria = 1025;
									}
									
									signerCertChainIndex = secHandler.Certificates.FindFirst(lu);
								}
								finally
								{
									// The lookup object reaches aT.j in the finally block even
									// when FindFirst fails.
									object oldLookup = lu;
									velsaNo.aT.j(ref oldLookup);
									lu = (SBCustomCertStorage.TElCertificateLookup) oldLookup;
								}
							}
						}
						else
						{
							if (secHandler.Certificates.ChainCount > 0)
								signerCertChainIndex = secHandler.Certificates.get_Chains(0);
						}
						
						if (signerCertChainIndex > (- 1))
						{
							// We have a chain
							self.U(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", (object) secHandler);
							self.U(0, "PDFProcessor.BeforeValidateChain.Validator", (object) l);
							l.Validate(secHandler.Certificates[signerCertChainIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref err, ref valError);
							// f() stores the validator's outcome in the entry. eqn must be 0
							// before any level change below.
							validateInfo.f(l, err, valError);
							
							if (validateInfo.eqn == 0)
							{
								// Level 2 rises to 3 when the signature's own CMS timestamp
								// validated and, unless foh is set, its chain was OK.
								if ((validateInfo.fnt == 2 && secHandler.TimestampCount > 0 && signerTimestampValid) && (foh || signerTimestampChainValidity == SBX509.TSBCertificateValidity.cvOk))
									validateInfo.fnt = 3;
								
								int lastSignature;
								int nextIndex;
								JHo nextSig;
								// A later signature whose rx() is 3, whose J is 0 and, unless foh
								// is set, whose L is 0 also lifts this signature from 2 to 3. The
								// scan stops at the first match.
								if (validateInfo.fnt == 2)
								{
									// If a later signature is timestamped and valid, this one is covered as well
									lastSignature = eqa.get_Count() - 1;
									nextIndex = i + 1;
									if (nextIndex <= lastSignature)
									{
										lastSignature++;
										do 
										{
											nextSig = self.w().a(nextIndex);
											if ((nextSig.rx() == 3 && ((velsaNo.oJ) nextSig).J == 0) && (foh || ((velsaNo.oJ) nextSig).L == 0))
											{
												validateInfo.fnt = 3;
												break;
											}
											nextIndex++;
										}
										while (nextIndex != lastSignature);
									}
								}

								// Level 3 becomes 4 when everything the validator used, other than
								// the signer certificate, is in the DSS data (dssOnly true). V
								// then records whether the signature has its own timestamp, and a
								// qualifying later signature lifts it to 5.
								if (validateInfo.fnt == 3 && self.IsCoveredByEmbeddedData(l, secHandler, secHandler.Certificates[signerCertChainIndex], true))
								{
									validateInfo.fnt = 4;
									validateInfo.V = secHandler.TimestampCount > 0;
									// If a later signature is timestamped and valid, mark this one accordingly
									lastSignature = eqa.get_Count() - 1;
									nextIndex = i + 1;
									if (nextIndex <= lastSignature)
									{
										lastSignature++;
										do 
										{
											nextSig = self.w().a(nextIndex);
											if ((nextSig.rx() == 3 && ((velsaNo.oJ) nextSig).J == 0) && (foh || ((velsaNo.oJ) nextSig).L == 0))
											{
												validateInfo.fnt = 5;
												break;
											}
											nextIndex++;
										}
										while (nextIndex != lastSignature);
									}
								}
								
								bool basicLevel;
								switch (validateInfo.fnt)
								{
									// Levels 2, 3, 6 and 7 may be raised to 8 directly; level 4
									// may be raised only when fog is set.
									case 2: case 3: case 6: case 7: 
										basicLevel = true;
										break;
									
									default: 
										basicLevel = false;
										break;
								}
								
								if (basicLevel || (fog && validateInfo.fnt == 4))
								{
									// Level 8 needs all used data in the signature's own
									// revocation info or the DSS data, plus a valid own timestamp
									// whose chain is OK unless foh is set.
									if ((self.IsCoveredByEmbeddedData(l, secHandler, secHandler.Certificates[signerCertChainIndex], false) && secHandler.TimestampCount > 0 && signerTimestampValid) && (foh || signerTimestampChainValidity == SBX509.TSBCertificateValidity.cvOk))
									{
										validateInfo.fnt = 8;
										validateInfo.V = true;
									}
								}
							}
							
							cancelStr = velsaNo.aT.qg((bool) false);
							// Reports the chain result with the signer's subject DN; a cancel read
							// back as true leads to oe.b().
							this.b(i, validateInfo.lN(), secHandler.Certificates[signerCertChainIndex].SubjectRDN.SaveToDNString(), ((velsaNo.oJ) validateInfo).L, validateInfo.lX(), cancelStr);
							if (velsaNo.aT.qm(cancelStr))
								velsaNo.oe.b();
						}
					}
				}
				else
					validateInfo.eqo = 1;
			}
			else if ((s.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) && d)
			{
				// seems that this is a legacy signature.
				SBPDFSecurity.TElPDFPublicKeySecurityHandler  secHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) s.Handler;

				// Legacy signer identifiers stay empty unless a signer certificate (SignatureType
				// 0) or a CertID supplies them.
				System.String  signerCertIssuer = "";
				byte[] signerCertSN = SBUtils.__Global.EmptyArray();
				byte[] signerCertSKID = SBUtils.__Global.EmptyArray();

				if ((int) secHandler.SignatureType == 0 && secHandler.GetSignerCertificate() != null)
				{
					signerCertIssuer = secHandler.GetSignerCertificate().IssuerRDN.SaveToDNString();
					signerCertSN = secHandler.GetSignerCertificate().SerialNumber;
					// The subject key identifier is read only when bit 2 is set in the extensions'
					// Included mask.
					if ((2 & secHandler.GetSignerCertificate().Extensions.Included) == 2)
						signerCertSKID = secHandler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
				}
				else if (secHandler.CertIDCount > 0)
				{
					signerCertIssuer = secHandler.get_CertIDs(0).Issuer.SaveToDNString();
					signerCertSN = secHandler.get_CertIDs(0).SerialNumber;
					signerCertSKID = secHandler.get_CertIDs(0).SubjectKeyIdentifier;
				}

				bool[] validateSignatureStr = velsaNo.aT.qg(true);
				bool[] validateChainStr = velsaNo.aT.qg(true);

				J(i, validateInfo.lN(), signerCertIssuer, signerCertSN, signerCertSKID, validateInfo.eqk >= 0, validateSignatureStr, validateChainStr);

				bool validateSignature = velsaNo.aT.qm(validateSignatureStr);
				bool validateChain = velsaNo.aT.qm(validateChainStr);
				if (validateSignature)
				{
					try
					{
						// General signature validation, including hash and cryptographic verification
						self.U(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", (object) s);
						self.U(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", (object) secHandler);
						bool sigValid = s.Validate(true) && s.IsDocumentSigned();
						
						// For legacy signatures the r flag is false, while PAdES copies UsePSS
						// into it.
						validateInfo.r = false;

						// The legacy handler's certificate indexes are merged into eqy here,
						// because legacy entries skip F().
						validateInfo.eqy = velsaNo.oe.W(validateInfo.eqy, self.qu(secHandler.Certificates), true);

						if (sigValid)
							validateInfo.eqo = 0;
						else
							validateInfo.eqo = 2;
					}
					catch (System.Exception)
					{
						validateInfo.eqo = 4;
					}

					bool[] cancelStr = velsaNo.aT.qg(false);
					this.x(i, validateInfo.lN(), signerCertIssuer, signerCertSN, signerCertSKID, validateInfo.eqo, cancelStr);

					if (velsaNo.aT.qm(cancelStr))
						velsaNo.oe.b();

					// validationTime starts empty, so with eoz empty the time comes from eqq, or
					// from the current UTC time when eqq is empty. Legacy signatures get no
					// timestamp processing and no level changes.
					System.DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					if (validateChain)
					{
						if (!SBDateUtils.__Global.IsEmptyDateTime(eoz))
							validationTime = eoz;
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (!SBDateUtils.__Global.IsEmptyDateTime(validateInfo.eqq))
								validationTime = validateInfo.eqq;
							else
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
						}

						// First, search for a certificate by CertID
						int  signerCertChainIndex = -1;
						if ((int) secHandler.SignatureType != 0)
						{
							if (secHandler.CertIDCount > 0)
							{
								SBCustomCertStorage.TElCertificateLookup  lu = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
								try
								{
									lu.Criteria = 0;
									lu.Options = 2;

									if ((int) secHandler.get_CertIDs(0).IssuerType == 1)
									{
										lu.SubjectKeyIdentifier = secHandler.get_CertIDs(0).SubjectKeyIdentifier;
										lu.Criteria = 128;
									}
									else
									{
										lu.IssuerRDN.Assign(secHandler.get_CertIDs(0).Issuer);
										lu.SerialNumber = secHandler.get_CertIDs(0).SerialNumber;
										lu.Criteria = 1025;
									}
									
									signerCertChainIndex = secHandler.Certificates.FindFirst(lu);
								}
								finally
								{
									object oldLookup = lu;
									velsaNo.aT.j(ref oldLookup);
									lu = (SBCustomCertStorage.TElCertificateLookup) oldLookup;
								}
							}
						}
						else
						{
							if (secHandler.Certificates.ChainCount > 0)
								signerCertChainIndex = secHandler.Certificates.get_Chains(0);
						}

						if (signerCertChainIndex > (- 1))
						{
							// We have a chain
							self.U(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", (object) secHandler);
							self.U(0, "PDFProcessor.BeforeValidateChain.Validator", (object) l);
							l.Validate(secHandler.Certificates[signerCertChainIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref err, ref valError);
							validateInfo.f(l, err, valError);
							
							cancelStr = velsaNo.aT.qg(false);
							this.b(i, validateInfo.lN(), secHandler.Certificates[signerCertChainIndex].SubjectRDN.SaveToDNString(), ((velsaNo.oJ) validateInfo).L, validateInfo.lX(), cancelStr);
							
							if (velsaNo.aT.qm(cancelStr))
								velsaNo.oe.b();
						}
					}
				}
				else
					validateInfo.eqo = 1;
			}
			else
				velsaNo.aT.Ed(26214410, "Security handler not found");
			
			// A non-zero J clears eps, the flag that t() sets true before revalidating.
			if (((velsaNo.oJ) validateInfo).J != 0)
				eps = false;
		}
		
		/// <summary>
		/// Revalidates all signatures with a new validator passed to epd.kJ first and epd.kE in the
		/// finally block. Legacy mode walks forward. Otherwise it walks from last to first, so
		/// later signatures are validated first, their revocation data is already in foj and fok,
		/// and their times are known when eoz is chosen. eoz is restored to its saved value at the
		/// end.
		/// </summary>
		protected void  t()
		{
			JHz self = this;
			eps = true;
			System.DateTime svt = eoz;
			fon = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				epd.kJ(fon);
				// revalidating all signatures
				if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
				{
					int  lastIndex = fnw.SignatureCount - 1;
					int  index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do 
						{
							self.M(index, fon);
							index++;
						}
						while (index != lastIndex);
					}
				}
				else
				{
					// Parse backwards
					int  stopIndex = 0;
					int  index = fnw.SignatureCount - 1;
					if (index >= stopIndex)
					{
						// stopIndex becomes -1 so the do-while also covers index 0. For example, 3
						// signatures visit 2, 1 and 0.
						stopIndex--;
						do 
						{
							eoz = svt;
							
							// Only the nearest later signature with J 0, eqn 0 and a non-empty
							// time E counts. eoz becomes the earlier of the saved moment and that
							// time; the last signature keeps the saved moment.
							int laterIndex = index + 1;
							while (laterIndex < fnw.SignatureCount)
							{
								JHo  laterSig = ((JHX) (object) eqa).a(laterIndex);
								if ((((velsaNo.oJ) laterSig).J == 0 && laterSig.eqn == 0) && !SBDateUtils.__Global.IsEmptyDateTime(((velsaNo.oJ) laterSig).E))
								{
									if (SBDateUtils.__Global.IsEmptyDateTime(eoz) || SBDateUtils.__Global.DateTimeAfter(eoz, ((velsaNo.oJ) laterSig).E))
										eoz = ((velsaNo.oJ) laterSig).E;
									break;
								}
								laterIndex++;
							}
							self.M(index, fon);
							index--;
						}
						while (index != stopIndex);
					}
				}
			}
			finally
			{
				epd.kE(fon);
				object oldValidator = fon;
				velsaNo.aT.j(ref oldValidator);
				fon = (SBCertValidator.TElX509CertificateValidator) oldValidator;
				eoz = svt;
			}
		}
		
		/// <summary>
		/// Collects the CRL indexes from qE, one per non-null CRL. A missing info object gives a
		/// zero-length array, and the array is passed to aT.EF with the number kept; for example, 3
		/// CRLs with one null keep 2.
		/// </summary>
		protected int[] P(SBPDF.TElPDFPublicKeyRevocationInfo i)
		{
			JHz self = this;
			int[] res = default(int[]);
			if (!velsaNo.zq.ka(i))
			{
				res = velsaNo.aT.EF(res, 0);
				return res;
			}
			else
			{
				res = velsaNo.aT.EF(res, i.CRLCount);
			}
			int resCount = 0;
			int lastIndex = i.CRLCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					SBCRL.TElAbstractCRL  crl = i[index];
					if (velsaNo.zq.ka(crl))
					{
						res[resCount] = self.qE(crl);
						resCount++;
					}
					index++;
				}
				while (index != lastIndex);
			}
			return velsaNo.aT.EF(res, resCount);
		}
		
		/// <summary>
		/// Loads each OCSP response into one reused response object and keeps the index from qX.
		/// Responses that fail to load or map to a negative index are left out, and the object
		/// reaches aT.j in the finally block.
		/// </summary>
		protected int[] a(SBPDF.TElPDFPublicKeyRevocationInfo i)
		{
			JHz self = this;
			int[] res = default(int[]);
			if (!velsaNo.zq.ka(i))
			{
				res = velsaNo.aT.EF(res, 0);
				return res;
			}
			else
			{
				res = velsaNo.aT.EF(res, i.OCSPResponseCount);
			}
			int resCount = 0;
			SBOCSPClient.TElOCSPResponse  OCSPResp = new SBOCSPClient.TElOCSPResponse();
			try
			{
				int lastIndex = i.OCSPResponseCount - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex ++;
					do 
					{
						int  responseIndex;
						try
						{
							// A null response is loaded with a length of 0 instead of reading
							// Length from null.
							OCSPResp.Load(i.get_OCSPResponses(index), 0, (i.get_OCSPResponses(index) != null) ? ((System.Array) i.get_OCSPResponses(index)).Length : 0);
							responseIndex = self.qX(OCSPResp);
						}
						catch (System.Exception)
						{
							responseIndex = - 1;
						}

						if (responseIndex >= 0)
						{
							res[resCount] = responseIndex;
							resCount++;
						}
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				object oldResponse = OCSPResp;
				velsaNo.aT.j(ref oldResponse);
				OCSPResp = (SBOCSPClient.TElOCSPResponse) oldResponse;
			}
			return velsaNo.aT.EF(res, resCount);
		}
		
		/// <summary>
		/// Fills a PAdES signature entry. Certificate, CRL and OCSP indexes come from the handler,
		/// its VRI data and the CMS, merged with oe.W. Timestamps are handed to e() in the order
		/// M() later consumes them: CMS timestamps first, then the VRI timestamp. It also records
		/// the hash algorithm, custom attribute text and document timestamp details.
		/// </summary>
		protected void  a(JHo i, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler l, int at)
		{
			JHz self = this;
			self.X((velsaNo.oJ) i, l.GetSignerCertificate());
			
			i.eqy = self.qu(l.Certificates);
			if (velsaNo.zq.ka(l.VRIRevocationInfo))
				i.eqy = velsaNo.oe.W(i.eqy, self.qu(l.VRIRevocationInfo.Certificates), true);
			
			i.B = self.P(l.RevocationInfo);
			if (velsaNo.zq.ka(l.VRIRevocationInfo))
				i.B = velsaNo.oe.W(i.B, self.P(l.VRIRevocationInfo), true);
			
			i.eqz = self.a(l.RevocationInfo);
			if (velsaNo.zq.ka(l.VRIRevocationInfo))
				i.eqz = velsaNo.oe.W(i.eqz, self.a(l.VRIRevocationInfo), true);
			
			// Add full collection of the CMS
			if (velsaNo.zq.ka(l.CMS))
			{
				i.B = velsaNo.oe.W(i.B, self.qw(l.CMS.CRLs), true);
				i.eqz = velsaNo.oe.W(i.eqz, self.qr(l.CMS.OCSPResponses), true);
			}
			
			// eqr is true when the first CMS signature has timestamps or a VRI timestamp exists.
			if (l.CMS.SignatureCount > 0 && l.CMS[0].TimestampCount > 0)
			{
				int lastIndex = l.CMS[0].TimestampCount - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do 
					{
						self.e(at, l.CMS[0].get_Timestamps(index).Info, 3);
						index++;
					}
					while (index != lastIndex);
				}
				
				i.eqr = true;
			}
			else
				i.eqr = false;
			
			if (velsaNo.zq.ka(l.VRITimestamp))
			{
				self.e(at, l.VRITimestamp, 3);
				i.eqr = true;
			}
			
			i.F = velsaNo.JfV.kU(l.HashAlgorithm);
			
			if (l.CMS.SignatureCount > 0)
			{
				// Attribute text is built only when custom attributes exist. A failure is
				// swallowed and leaves E and T as they were.
				if (l.CMS[0].CustomSignedAttributes.Count > 0 || l.CMS[0].CustomUnsignedAttributes.Count > 0)
				{
					try
					{
						velsaNo.Xc  attributeList = new velsaNo.Xc(null, null);
						try
						{
							i.E = self.AttributesToString(attributeList, l.CMS[0].CustomSignedAttributes);
							i.T = self.AttributesToString(attributeList, l.CMS[0].CustomUnsignedAttributes);
						}
						finally
						{
							object oldList = attributeList;
							velsaNo.aT.j(ref oldList);
							attributeList = (velsaNo.Xc) oldList;
						}
					}
					catch (System.Exception)
					{
					}
				}
			}

			if ((int) l.PAdESSignatureType == 2)
			{
				i.fnv = velsaNo.aT.U(l.DocumentTimestamp.Time);
				
				// The TSA name is used only when its NameType is 4, read as its URI; any other
				// case gives an empty string.
				if (l.DocumentTimestamp.TSANameSet && !l.DocumentTimestamp.TSAName.IsEmpty)
				{
					if ((int) l.DocumentTimestamp.TSAName.NameType == 4)
						i.P = l.DocumentTimestamp.TSAName.UniformResourceIdentifier;
					else
						i.P = "";
				}
				else
					i.P = "";
				
				// Accuracy in microseconds: AccuracySec 1, AccuracyMilli 5 and AccuracyMicro 20
				// give 1000000 + 5000 + 20 = 1005020. Without accuracy it is 0.
				if (l.DocumentTimestamp.AccuracySet)
					i.fnu = l.DocumentTimestamp.AccuracySec * 1000000 + l.DocumentTimestamp.AccuracyMilli * 1000 + l.DocumentTimestamp.AccuracyMicro;
				else
					i.fnu = 0;

				i.O = SBBufferUtils.__Global.BinaryToString(l.DocumentTimestamp.SerialNumber);
			}
		}
		
		/// <summary>
		/// Fills a legacy signature entry. The signer certificate is cloned into enq, with its
		/// index in eqk and its subject DN in g. Only the handler's own certificates and revocation
		/// data are indexed, and eqr is false because no timestamps are read.
		/// </summary>
		protected void  X(JHo i, SBPDFSecurity.TElPDFPublicKeySecurityHandler l, int at)
		{
			JHz self = this;
			SBX509.TElX509Certificate  signerCert = l.GetSignerCertificate();
			if (signerCert != null)
			{
				JJP  c = new JJP();
				signerCert.Clone(c.sT(), false);
				i.eqk = enq.h(c);
				i.g = signerCert.SubjectRDN.SaveToDNString();
			}
			
			i.eqy = self.qu(l.Certificates);
			
			i.B = self.P(l.RevocationInfo);
			
			i.eqz = self.a(l.RevocationInfo);
			
			i.eqr = false;
			i.F = velsaNo.JfV.kU(l.HashAlgorithm);
		}
		
		/// <summary>
		/// Runs during validation. It merges the handler's RevocationInfo indexes into the entry
		/// and copies certificates and CRLs from both RevocationInfo and DSSRevocationInfo into foj
		/// and fok. OCSP responses go only to validator at, and any response that fails to load is
		/// skipped.
		/// </summary>
		protected void  F(JHo i, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler l, SBCertValidator.TElX509CertificateValidator at)
		{
			JHz self = this;
			
			// Add collections for the validator and for future CertIDs
			i.eqy = velsaNo.oe.W(i.eqy, self.qu(l.RevocationInfo.Certificates), true);
			i.B = velsaNo.oe.W(i.B, self.P(l.RevocationInfo), true);
			i.eqz = velsaNo.oe.W(i.eqz, self.a(l.RevocationInfo), true);

			l.RevocationInfo.Certificates.ExportTo(foj);
			l.DSSRevocationInfo.Certificates.ExportTo(foj);
			
			int lastIndex = l.RevocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					fok.Add(l.RevocationInfo[index]);
					index++;
				}
				while (index != lastIndex);
			}
			
			lastIndex = l.DSSRevocationInfo.CRLCount - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					fok.Add(l.DSSRevocationInfo[index]);
					index++;
				}
				while (index != lastIndex);
			}
			
			SBOCSPClient.TElOCSPResponse  OCSPResp = new SBOCSPClient.TElOCSPResponse();
			try
			{
				lastIndex = l.RevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= lastIndex)
				{
					lastIndex ++;
					do 
					{
						try
						{
							OCSPResp.Load(l.RevocationInfo.get_OCSPResponses(index), 0, (l.RevocationInfo.get_OCSPResponses(index) != null) ? ((System.Array) l.RevocationInfo.get_OCSPResponses(index)).Length : 0);
							at.AddKnownOCSPResponses(OCSPResp);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != lastIndex);
				}
				
				lastIndex = l.DSSRevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= lastIndex)
				{
					lastIndex ++;
					do 
					{
						try
						{
							OCSPResp.Load(l.DSSRevocationInfo.get_OCSPResponses(index), 0, (l.DSSRevocationInfo.get_OCSPResponses(index) != null) ? ((System.Array) l.DSSRevocationInfo.get_OCSPResponses(index)).Length : 0);
							at.AddKnownOCSPResponses(OCSPResp);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				object oldResponse = OCSPResp;
				velsaNo.aT.j(ref oldResponse);
				OCSPResp = (SBOCSPClient.TElOCSPResponse) oldResponse;
			}
		}
		
		/// <summary>
		/// Prepares handler i and validator l for one signature. Handler options come from eoc, eod
		/// and eob, with DeepValidation off and ValidationMoment set to eoz or the current UTC
		/// time. The validator's lists are cleared, and it receives K(l)'s items, the handler's
		/// certificates, the CRLs gathered in eno, the OCSP responses, and finally foj and fok from
		/// signatures validated earlier.
		/// </summary>
		protected void  o(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler i, SBCertValidator.TElX509CertificateValidator l)
		{
			JHz self = this;
			i.ForceCompleteChainValidation = eoc;
			i.IgnoreChainValidationErrors = eod;
			i.OfflineMode = eob;
			i.DeepValidation = false;

			if (!SBDateUtils.__Global.IsEmptyDateTime(eoz))
				i.ValidationMoment = eoz;
			else
				i.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();

			((velsaNo.oU) self).e();


			// Clearing first keeps one signature's handler data from reaching another, except what
			// foj and fok deliberately carry over.
			l.ClearTrustedCertificates();
			l.ClearBlockedCertificates();
			l.ClearKnownCertificates();
			l.ClearKnownCRLs();
			l.ClearKnownOCSPResponses();

			self.K(l);
			
			// The only adhoc certificates we can add are those in the collections
			l.AddKnownCertificates(i.Certificates);
			
			int lastIndex = i.RevocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do 
				{
					eno.Add(i.RevocationInfo[index]);
					index++;
				}
				while (index != lastIndex);
			}
			
			lastIndex = i.DSSRevocationInfo.CRLCount - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do 
				{
					eno.Add(i.DSSRevocationInfo[index]);
					index++;
				}
				while (index != lastIndex);
			}
			
			l.AddKnownCRLs(eno);
			
			SBOCSPClient.TElOCSPResponse  OCSPResp = new SBOCSPClient.TElOCSPResponse();
			try
			{
				lastIndex = i.RevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do 
					{
						try
						{
							OCSPResp.Load(i.RevocationInfo.get_OCSPResponses(index), 0, (i.RevocationInfo.get_OCSPResponses(index) != null) ? ((System.Array) i.RevocationInfo.get_OCSPResponses(index)).Length : 0);
							l.AddKnownOCSPResponses(OCSPResp);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != lastIndex);
				}
				
				lastIndex = i.DSSRevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do 
					{
						try
						{
							OCSPResp.Load(i.DSSRevocationInfo.get_OCSPResponses(index), 0, (i.DSSRevocationInfo.get_OCSPResponses(index) != null) ? ((System.Array) i.DSSRevocationInfo.get_OCSPResponses(index)).Length : 0);
							l.AddKnownOCSPResponses(OCSPResp);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				object oldResponse = OCSPResp;
				velsaNo.aT.j(ref oldResponse);
				OCSPResp = (SBOCSPClient.TElOCSPResponse) oldResponse;
			}
			
			l.AddKnownCertificates(foj);
			l.AddKnownCRLs(fok);
		}
		
		/// <summary>
		/// Creates the JHX collection that w() later casts eqc to.
		/// </summary>
		protected override of xm()
		{
			return new JHX();
		}
		
		public JHT e()
		{
			return fnz;
		}
		public Jdo s()
		{
			return foa;
		}
		public JHY q()
		{
			return fob;
		}
		/// <summary>
		/// Saves attachment i into a MemoryStream and rewinds it so zq.a reads from the start. zq.a
		/// also gets the target name l or the stream at, and emz. Index i must lie in 0 to
		/// AttachedFileCount-1, otherwise code 1048577 is used; the MemoryStream reaches aT.j in
		/// the finally block.
		/// </summary>
		public byte[] w(int i, System.String l, System.IO.Stream at)
		{
			if (!(velsaNo.zq.ka(fnw)))
				velsaNo.aT.Ed(1048579, "Invalid component state");
			if (i < 0 || i >= fnw.AttachedFileCount)
				velsaNo.aT.Ed(1048577, "Index out of bounds");
			
			System.IO.MemoryStream  ms = new System.IO.MemoryStream();
			try
			{
				fnw.get_AttachedFiles(i).Save(ms);
				ms.Position = 0;
				return velsaNo.zq.a(ms, l, at, emz);
			}
			finally
			{
				object oldStream = ms;
				velsaNo.aT.j(ref oldStream);
				ms = (System.IO.MemoryStream) oldStream;
			}
		}
		/// <summary>
		/// The Unicode file name is preferred when it is non-empty; otherwise the plain Filename is
		/// used.
		/// </summary>
		public void  U(SBPDF.TElPDFFileAttachment i)
		{
			JdG s = new JdG();
			if (i.UnicodeFilename != null && i.UnicodeFilename.Length > 0)
				s.kd(i.UnicodeFilename);
			else
				s.kd(i.Filename);
			s.kH(i.Description);
			s.kg(i.SubType);
			s.kl(i.Size);
			s.kN(i.CreationDate);
			s.kW(i.ModificationDate);
			s.ky(i.AssociatedFileRelationshipName);
			foa.h(s);
		}
		
		public System.String I()
		{
			return foo;
		}
		public void  j(System.String i)
		{
			foo = i;
		}
		
		public JJP h()
		{
			return fop;
		}
		/// <summary>
		/// The previous certificate is passed to aT.j first. When zq.ka accepts i, a new JJP
		/// receives a clone of i's certificate, so later changes to the caller's object do not
		/// affect fop.
		/// </summary>
		public void  M(JJP i)
		{
			object oldCertificate = fop;
			velsaNo.aT.j(ref oldCertificate);
			fop = (JJP) oldCertificate;
			if (velsaNo.zq.ka(i))
			{
				fop = new JJP();
				i.sT().Clone(fop.sT(), true);
			}
		}
		
		public JHX w()
		{
			return (JHX) (object) eqc;
		}
		
		/// <summary>
		/// Returns true only when every certificate, CRL and OCSP response in i, at and bu is
		/// found, by its index in enq, ent or enw, either in the signature's arrays l, bm and by,
		/// or in the DSS arrays fol, O and fom. It stops at the first missing item. For example, a
		/// certificate at enq index 5 with l = {1, 3} and fol = {5} is found. Empty collections
		/// pass, and null arrays count as empty.
		/// </summary>
		public override bool x(JJN i, int[] l, JJc at, int[] bm, JJq bu, int[] by)
		{
			bool result = true;
			int lastIndex = i.get_Count() - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do 
				{
					SBX509Ex.TElX509CertificateEx  certificate = i.L(index).sT();
					int itemIndex = enq.q(certificate);
					bool found = false;
					int lastInner = ((l != null) ? ((System.Array) l).Length : 0) - 1;
					int innerIndex = 0;
					if (innerIndex <= lastInner)
					{
						lastInner ++;
						do 
						{
							if (l[innerIndex] == itemIndex)
							{
								found = true;
								break;
							}
							innerIndex++;
						}
						while (innerIndex != lastInner);
					}
					
					if (!(found))
					{
						lastInner = ((fol != null) ? ((System.Array) fol).Length : 0) - 1;
						innerIndex = 0;
						if (innerIndex <= lastInner)
						{
							lastInner ++;
							do 
							{
								if (fol[innerIndex] == itemIndex)
								{
									found = true;
									break;
								}
								innerIndex++;
							}
							while (innerIndex != lastInner);
						}
					}
					
					if (!(found))
					{
						result = false;
						return result;
					}
					index++;
				}
				while (index != lastIndex);
			}
			
			lastIndex = at.get_Count() - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do 
				{
					SBCRLEx.TElCertificateRevocationListEx  crl = at.L(index).t_;
					int  itemIndex = ent.q(crl);
					bool found = false;
					int lastInner = ((bm != null) ? ((System.Array) bm).Length : 0) - 1;
					int innerIndex = 0;
					if (innerIndex <= lastInner)
					{
						lastInner ++;
						do 
						{
							if (bm[innerIndex] == itemIndex)
							{
								found = true;
								break;
							}
							innerIndex++;
						}
						while (innerIndex != lastInner);
					}
					
					if (!(found))
					{
						lastInner = ((O != null) ? ((System.Array) O).Length : 0) - 1;
						innerIndex = 0;
						if (innerIndex <= lastInner)
						{
							lastInner ++;
							do 
							{
								if (O[innerIndex] == itemIndex)
								{
									found = true;
									break;
								}
								innerIndex++;
							}
							while (innerIndex != lastInner);
						}
					}
					
					if (!(found))
					{
						result = false;
						return result;
					}
					index++;
				}
				while (index != lastIndex);
			}
			
			lastIndex = bu.get_Count() - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do 
				{
					SBOCSPClient.TElOCSPResponse  response = bu.f(index).U;
					int  itemIndex = enw.s(response);
					bool found = false;
					int lastInner = ((by != null) ? ((System.Array) by).Length : 0) - 1;
					int innerIndex = 0;
					if (innerIndex <= lastInner)
					{
						lastInner ++;
						do 
						{
							if (by[innerIndex] == itemIndex)
							{
								found = true;
								break;
							}
							innerIndex++;
						}
						while (innerIndex != lastInner);
					}
					
					if (!(found))
					{
						lastInner = ((fom != null) ? ((System.Array) fom).Length : 0) - 1;
						innerIndex = 0;
						if (innerIndex <= lastInner)
						{
							lastInner ++;
							do 
							{
								if (fom[innerIndex] == itemIndex)
								{
									found = true;
									break;
								}
								innerIndex++;
							}
							while (innerIndex != lastInner);
						}
					}
					
					if (!(found))
					{
						result = false;
						return result;
					}
					index++;
				}
				while (index != lastIndex);
			}
			
			return result;
		}
		
		/// <summary>
		/// Reads named settings. Names starting with PageInfo or EmptySignatureField go to JVr, and
		/// XMPMetadataContent and DocumentVersion give empty text without a document. The remaining
		/// names return fields or fnz values through xA; unknown names go to base.EQ.
		/// </summary>
		protected override System.String EQ(System.String i)
		{
			if (SBStrUtils.__Global.StringStartsWith(i, "PageInfo", true))
			{
				return velsaNo.JVr.R(fnw, i);
			}
			else
				if (SBStrUtils.__Global.StringStartsWith(i, "EmptySignatureField", true))
			{
				return velsaNo.JVr.M(fnw, i);
			}
			else
			if (velsaNo.aT.EW(i, "XMPMetadataContent"))
			{
				if (fnw == null)
					return xT().xA("");
				else
					return xT().xA(fnw.XMPMetadataContent);
			}
			else
			if (velsaNo.aT.EW(i, "EnableOldSignatures"))
				return xT().xA((bool) d);
			else
			if (velsaNo.aT.EW(i, "HardenedKeyGeneration"))
				return xT().xA((bool) fnz.q);
			else
			if (velsaNo.aT.EW(i, "RC4KeyBits"))
				return xT().xA((long) fnz.fnk);
			else
			if (velsaNo.aT.EW(i, "EncryptionHandlerName"))
				return xT().xA(fnz.J);
			else
			if (velsaNo.aT.EW(i, "ReassembleMode"))
				return xT().xA(fof);
			else
			if (velsaNo.aT.EW(i, "DocumentVersion"))
			{
				if (fnw == null)
					return xT().xA("");
				else
					return xT().xA(velsaNo.JVr.qm(fnw.DocumentVersion));
			}
			else
			if (velsaNo.aT.EW(i, "PreferLegacyLevels"))
				return xT().xA((bool) fog);
			else
			if (velsaNo.aT.EW(i, "IgnoreTimestampChainValidityForLevelDetection"))
				return xT().xA((bool) foh);
			else
				return base.EQ(i);
		}
		
		/// <summary>
		/// Writes named settings. XMPMetadataContent and DocumentVersion need an open document and
		/// use code 1048579 otherwise. ReassembleMode accepts only disabled, auto, hybrid or
		/// enabled, and throws 1048580 without changing fof. Names not handled here go to base.S.
		/// </summary>
		protected override void  S(System.String i, System.String l)
		{
			if (velsaNo.aT.EW(i, "XMPMetadataContent"))
			{
				if (velsaNo.zq.ka(fnw))
					fnw.XMPMetadataContent = xT().I(l);
				else
					throw new velsaNo.aY(1048579, "The document is not opened");
			}
			else
			if (velsaNo.aT.EW(i, "EnableOldSignatures"))
				d = xT().q(l);
			else
			if (velsaNo.aT.EW(i, "ReassembleMode"))
			{
				System.String  TempStr = xT().L(l);
				if (!velsaNo.aT.EW(TempStr, "disabled") && !velsaNo.aT.EW(TempStr, "auto") && !velsaNo.aT.EW(TempStr, "hybrid") && !velsaNo.aT.EW(TempStr, "enabled"))
					throw new velsaNo.aY(1048580, "Invalid value");
				fof = TempStr;
			}
			else if (velsaNo.aT.EW(i, "DocumentVersion"))
			{
				if (velsaNo.zq.ka(fnw))
					fnw.DocumentVersion = velsaNo.JVr.qI(xT().L(l));
				else
					throw new velsaNo.aY(1048579, "The document is not opened");
			}
			else
			if (velsaNo.aT.EW(i, "PreferLegacyLevels"))
				fog = xT().q(l);
			else
			if (velsaNo.aT.EW(i, "IgnoreTimestampChainValidityForLevelDetection"))
				foh = xT().q(l);
			else
				base.S(i, l);
		}
		
		protected override System.String W(System.String i, zo l)
		{
			// RemoveEmptySignatureField reads the Index and UnsignKind parameters, with Index -1
			// by default or when xx gets unparsable text. UnsignKind maps uskFull, uskDefault, 0
			// and 1 to 0, uskKeepField and 2 to 1, and uskKeepAppearance and 3 to 2; any other
			// text leaves the previous value.
			if (velsaNo.aT.EW(i, "RemoveEmptySignatureField"))
			{
				if (!(velsaNo.zq.ka(fnw)))
					velsaNo.aT.Ed(1048579, "The document is not opened");
				int fieldIndex = - 1;
				short unsignKind = 0;
				int lastIndex = l.get_Count() - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex ++;
					do 
					{
						if (velsaNo.aT.EW(l.I(index).n(), "Index"))
							fieldIndex = (int) velsaNo.aT.xx(l.I(index).X(), - 1L);
						else if (velsaNo.aT.EW(l.I(index).n(), "UnsignKind"))
						{
							System.String  uskStr = l.I(index).X();
							if (velsaNo.aT.EW(uskStr, "uskFull") || velsaNo.aT.EW(uskStr, "uskDefault") || velsaNo.aT.EW(uskStr, "0") || velsaNo.aT.EW(uskStr, "1"))
								unsignKind = (short) 0;
							else if (velsaNo.aT.EW(uskStr, "uskKeepField") || velsaNo.aT.EW(uskStr, "2"))
								unsignKind = (short) 1;
							else if (velsaNo.aT.EW(uskStr, "uskKeepAppearance") || velsaNo.aT.EW(uskStr, "3"))
								unsignKind = (short) 2;
						}
						index++;
					}
					while (index != lastIndex);
				}
				
				// Index -1 removes all empty fields by repeatedly removing index 0 until the count
				// reaches 0. For example, Index 2 with UnsignKind 3 removes field 2 with kind 2.
				if (fieldIndex == - 1)
				{
					while (fnw.EmptySignatureFieldCount > 0)
					{
						fnw.RemoveEmptySignatureField(0, unsignKind);
					}
				}
				else
				{
					fnw.RemoveEmptySignatureField(fieldIndex, unsignKind);
				}
				return "";
			}
			else
				return base.W(i, l);
		}
		
		/// <summary>
		/// The base reset runs before this class's own ResetState.
		/// </summary>
		protected override void  xN()
		{
			JHz self = this;
			base.xN();
			self.ResetState();
		}
		
		protected override void  EV(System.String i, int l)
		{
			JHz self = this;
			if (velsaNo.aT.EW(i, "DSS"))
			{
				// Only bits 256, 512 and 1024 can be selected for DSS; the other bits are rejected.
				if ((l & 1) > 0 || (l & 2) > 0 || (l & 4) > 0 || (l & 8) > 0 || (l & 16) > 0 || (l & 28672) > 0)
					velsaNo.aT.T(1048577, "Invalid value of parameter \"{0}\"", new System.Object[]{"InfoType"});
				
				if ((l & 256) > 0)
					self.LoadDssCertificates(fol);
				if ((l & 512) > 0)
					self.LoadDssCrls(O);
				if ((l & 1024) > 0)
					self.LoadDssOcspResponses(fom);
			}
			else
				base.EV(i, l);
		}
		
		/// <summary>
		/// The lists and storages are created before ResetState, because it calls Clear on them.
		/// fnz starts null, so the aT.j step in ResetState receives null before a new JHT is
		/// assigned.
		/// </summary>
		public JHz(System.Object i, System.Object l):base(i, l)
		{
			JHz self = this;
			fnz = null;
			fnw = null;
			fnx = null;
			fny = false;
			foi = new SBStringList.TElStringList();
			foa = new Jdo();
			fob = new JHY();
			foq = null;
			fop = null;

			foj = new SBCustomCertStorage.TElMemoryCertStorage();
			fok = new SBCRLStorage.TElMemoryCRLStorage();
			velsaNo.JTa.uT();
			self.ResetState();
		}
		
		/// <summary>
		/// Passes every owned object to aT.j, with the input stream included only when fny is set.
		/// The temporary files are passed to JVr.qr before foi itself goes to aT.j, and base.xC()
		/// runs last.
		/// </summary>
		public override void  xC()
		{
			object oldCertificate = fop;
			velsaNo.aT.j(ref oldCertificate);
			fop = (JJP) oldCertificate;
			object oldCertStorage = foq;
			velsaNo.aT.j(ref oldCertStorage);
			foq = (SBCustomCertStorage.TElCustomCertStorage) oldCertStorage;
			object oldKnownCerts = foj;
			velsaNo.aT.j(ref oldKnownCerts);
			foj = (SBCustomCertStorage.TElMemoryCertStorage) oldKnownCerts;
			object oldKnownCrls = fok;
			velsaNo.aT.j(ref oldKnownCrls);
			fok = (SBCRLStorage.TElMemoryCRLStorage) oldKnownCrls;
			object oldDocument = fnw;
			velsaNo.aT.j(ref oldDocument);
			fnw = (SBPDF.TElPDFDocument) oldDocument;
			object oldState = fnz;
			velsaNo.aT.j(ref oldState);
			fnz = (JHT) oldState;
			object oldAttachments = foa;
			velsaNo.aT.j(ref oldAttachments);
			foa = (Jdo) oldAttachments;
			object oldPages = fob;
			velsaNo.aT.j(ref oldPages);
			fob = (JHY) oldPages;
			if (fny)
			{
				object oldStream = fnx;
				velsaNo.aT.j(ref oldStream);
				fnx = (System.IO.Stream) oldStream;
			}
			
			fnx = null;
			fny = false;
			velsaNo.JVr.qr((foi));
			object oldTempFiles = foi;
			velsaNo.aT.j(ref oldTempFiles);
			foi = (SBStringList.TElStringList) oldTempFiles;
			base.xC();
		}
		
		public byte[] c(int i)
		{
			JHz self = this;
			return self.w(i, "", (System.IO.Stream) null);
		}
		
		public void  b(int i, System.String l)
		{
			JHz self = this;
			self.w(i, l, (System.IO.Stream) null);
		}
		
		public void  P(int i, System.IO.Stream l)
		{
			JHz self = this;
			self.w(i, "", l);
		}
		
		/// <summary>
		/// Revalidates one signature, identified by text that oe.I converts for eqa.q. A negative
		/// result calls oe.n(), and an index still out of range gets code 1048577. Unlike t(), it
		/// leaves eoz as it is. A new validator is passed to epd.kJ and epd.kE around the call, and
		/// eps is cleared when J is non-zero.
		/// </summary>
		[ae("Revalidate")]
		public void  L(System.String i)
		{
			JHz self = this;
			if (!(velsaNo.zq.ka(fnw)))
				velsaNo.aT.Ed(1048579, "The document is not opened");
			
			int sig = eqa.q(velsaNo.oe.I(i));
			if (sig < 0)
				velsaNo.oe.n();
			if (sig < 0 || sig >= eqa.get_Count())
				velsaNo.aT.Ed(1048577, "Index out of bounds");

			fon = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				epd.kJ(fon);
				self.M(sig, fon);
				if (eqa.a(sig).J != 0)
					eps = false;
			}
			finally
			{
				epd.kE(fon);
				object oldValidator = fon;
				velsaNo.aT.j(ref oldValidator);
				fon = (SBCertValidator.TElX509CertificateValidator) oldValidator;
			}
		}
		
		/// <summary>
		/// Clears enr, points ens at it, and adds the enq item for each non-negative index. A null
		/// array gives an empty list.
		/// </summary>
		private void  LoadDssCertificates(int[] indexes)
		{
			enr.Clear();
			ens = enr;
			int count;
			if (indexes != null)
				count = ((System.Array) indexes).Length;
			else
				count = 0;
			int lastIndex = count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if (indexes[index] >= 0)
						enr.v(enq.L(indexes[index]));
					index++;
				}
				while (index != lastIndex);
			}
		}
		/// <summary>
		/// Same as LoadDssCertificates, but for CRLs: ent items go into enu, and env points at it.
		/// </summary>
		private void  LoadDssCrls(int[] indexes)
		{
			enu.Clear();
			env = enu;
			int count;
			if (indexes != null)
				count = ((System.Array) indexes).Length;
			else
				count = 0;
			int lastIndex = count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if (indexes[index] >= 0)
						enu.v(ent.L(indexes[index]));
					index++;
				}
				while (index != lastIndex);
			}
		}
		/// <summary>
		/// Same pattern for OCSP responses: enw items go into enx, and eny points at it.
		/// </summary>
		private void  LoadDssOcspResponses(int[] indexes)
		{
			enx.Clear();
			eny = enx;
			int count;
			if (indexes != null)
				count = ((System.Array) indexes).Length;
			else
				count = 0;
			int lastIndex = count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if (indexes[index] >= 0)
						enx.v(enw.f(indexes[index]));
					index++;
				}
				while (index != lastIndex);
			}
		}
		
		/// <summary>
		/// Builds one pair per attribute, keyed by its OID text, from its first value (aT.P() when
		/// it has none) as converted by aT.W. An attribute that fails is skipped. The text comes
		/// from values.I with "=" and CR LF as separators, and values is cleared first because it
		/// is shared by the two calls.
		/// </summary>
		private System.String AttributesToString(velsaNo.Xc values, SBPKCS7Utils.TElPKCS7Attributes attributes)
		{
			values.U().Clear();

			int lastIndex = attributes.Count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					try
					{
						byte[] value;
						if (attributes.get_Values(index).Count > 0)
							value = attributes.get_Values(index)[0];
						else
							value = velsaNo.aT.P();
						values.EQ(SBStrUtils.__Global.OIDToStr(attributes.GetAttribute(index)), velsaNo.aT.W(value, 0, (value != null) ? ((System.Array) value).Length : 0));
					}
					catch (System.Exception)
					{
					}
					index++;
				}
				while (index != lastIndex);
			}
			
			return values.I("", "=", "\r\n");
		}
		
		/// <summary>
		/// Returns true only when every certificate, CRL and OCSP response the validator used is in
		/// the handler's DSS data or, when dssOnly is false, in its own RevocationInfo. The signer
		/// certificate itself is exempt. A validator that used nothing returns true.
		/// </summary>
		private bool IsCoveredByEmbeddedData(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBX509.TElX509Certificate signerCert, bool dssOnly)
		{
			bool res = false;

			int lastIndex = validator.UsedCertificates.Count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					// With dssOnly true the middle test always passes, so a used certificate other
					// than the signer must be in the DSS data.
					if ((!signerCert.Equals(validator.UsedCertificates[index]) && (dssOnly || handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0)) && (handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0))
						return res;
					index++;
				}
				while (index != lastIndex);
			}
			
			// Now check CRLs
			lastIndex = validator.UsedCRLs.Count - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if ((dssOnly || !this.ContainsCrl(handler.RevocationInfo, validator.UsedCRLs[index])) && !this.ContainsCrl(handler.DSSRevocationInfo, validator.UsedCRLs[index]))
						return res;
					index++;
				}
				while (index != lastIndex);
			}
			
			// Now check OCSPs
			lastIndex = validator.UsedOCSPResponses.Count - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if ((dssOnly || !this.ContainsOcspResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse)) && !this.ContainsOcspResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse))
						return res;
					index++;
				}
				while (index != lastIndex);
			}
			
			return true;
		}
		
		/// <summary>
		/// Two CRLs match when their sizes are equal and their binary content compares equal; size
		/// is checked first as a cheap filter.
		/// </summary>
		private bool ContainsCrl(SBPDF.TElPDFPublicKeyRevocationInfo info, SBCRL.TElAbstractCRL crl)
		{
			bool res = false;
			int lastIndex = info.CRLCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if (info[index].CRLSize == crl.CRLSize && SBBufferUtils.__Global.CompareContent(info[index].CRLBinary, crl.CRLBinary))
					{
						res = true;
						break;
					}
					index++;
				}
				while (index != lastIndex);
			}
			return res;
		}
		
		/// <summary>
		/// A response matches when EqualsToBytes finds it equal to one of the stored response byte
		/// arrays.
		/// </summary>
		private bool ContainsOcspResponse(SBPDF.TElPDFPublicKeyRevocationInfo info, SBOCSPClient.TElOCSPResponse response)
		{
			bool res = false;
			int lastIndex = info.OCSPResponseCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex ++;
				do 
				{
					if (response.EqualsToBytes(info.get_OCSPResponses(index)))
					{
						res = true;
						break;
					}
					index++;
				}
				while (index != lastIndex);
			}
			return res;
		}
	
		/// <summary>
		/// Descriptor of JHz whose single static instance, f, is created in the static constructor
		/// and returned by xT(). p() cannot create a JHz because the class is abstract, so it
		/// throws.
		/// </summary>
		public class HH : oU.eX
		{
			internal static readonly velsaNo.JHz.HH f;
			public HH()
			{
			}
			public override System.Type xH()
			{
				return typeof(JHz);
			}
			static HH()
			{
				f = new velsaNo.JHz.HH();
			}
			public override object p(System.Object i, System.Object l)
			{
				throw new System.Exception("abstract method");
			}
			public override void xd()
			{
				base.xd();
			}
			public override void xS()
			{
				base.xS();
			}
		}
	}
}
