/*
 * Opens a PDF from a file name, a stream or a byte array, unlocks encrypted documents with a
 * password or a decryption certificate, lists pages and attachments, and collects and validates
 * the document's signatures and timestamps. All of this works on the shared document in fjn and
 * the input stream in fjo; the flag fjp records whether this class opened that stream itself. The
 * usual order is: Q picks the input, M decrypts, i lists pages and attachments, Y() builds one hGI
 * per signature, P or Z validates, and Y(bool) writes the output and lets the stream go. Settings
 * and actions are read and written through string names in RV, x, V and RD. ResetState, which runs
 * from the constructor and Fm, puts every field back to its start value.
 */
using System;

namespace sbx240G
{
	public abstract class hGK : FE
	{
		/// <summary>
		/// Compared with handler.PAdESSignatureType. On a match, the document timestamp's time, TSA
		/// name, accuracy and serial number are copied into the signature info.
		/// </summary>
		private const int SignatureWithDocumentTimestamp = 2;
		
		/// <summary>
		/// Compared with SignatureType. On a match, the signing certificate is the first entry of
		/// Certificates.Chains and no CertID lookup is made. For old-style signatures this case
		/// also takes the reported identifiers from GetSignerCertificate.
		/// </summary>
		private const int RawSignatureType = 0;
		
		/// <summary>
		/// When CertIDs[0].IssuerType equals this value, the certificate lookup searches by subject
		/// key identifier. Any other issuer type searches by issuer name and serial number.
		/// </summary>
		private const int KeyIdentifierIssuerType = 1;
		
		/// <summary>
		/// The document timestamp's TSA name is kept only when its NameType equals this value. Any
		/// other name type stores an empty string.
		/// </summary>
		private const int UriGeneralNameType = 4;
		
		/// <summary>
		/// Bit tested in Extensions.Included before the subject key identifier of an old-style
		/// signer certificate is read. Without the bit, the identifier stays an empty array.
		/// </summary>
		private const int SubjectKeyIdentifierExtension = 2;
		
		private const int LookupCriteriaNone = 0;
		
		private const int LookupCriteriaSubjectKeyIdentifier = 128;
		
		private const int LookupCriteriaIssuerAndSerialNumber = 1025;
		
		/// <summary>
		/// Set as lookup.Options in both certificate searches, the advanced one and the old-style
		/// one.
		/// </summary>
		private const int LookupOptions = 2;
		
		/// <summary>
		/// The loaded document. Most methods return early, or report "The document is not opened",
		/// while this is null.
		/// </summary>
		protected SBPDF.TElPDFDocument fjn;
		
		/// <summary>
		/// Input stream picked by Q. Y(bool) and U release it, and so do ResetState and Ft.
		/// </summary>
		protected global::System.IO.Stream fjo;
		
		/// <summary>
		/// True when Q opened fjo from a file name or a byte array. Only then is the stream passed
		/// to YF.Y on release; a caller's stream is only dropped from the field.
		/// </summary>
		protected bool fjp;
		
		protected hGS fjq;
		
		/// <summary>
		/// Attachment entries, rebuilt by i through M(attachment) and returned by tv.
		/// </summary>
		protected hpJ fjr;
		
		/// <summary>
		/// Page entries, rebuilt by i and returned by tt.
		/// </summary>
		protected hGr fjs;
		
		protected bool fjt;
		
		protected bool fju;
		
		protected int a;
		
		/// <summary>
		/// EnableOldSignatures. While false, signatures that have only a plain
		/// TElPDFPublicKeySecurityHandler get no details in Y(). A(int, validator) then reaches
		/// "Security handler not found" for them.
		/// </summary>
		protected bool fjv;
		
		/// <summary>
		/// ReassembleMode. It is always one of "disabled", "auto", "hybrid" or "enabled" (x rejects
		/// anything else), starts as "auto", and d reads it.
		/// </summary>
		protected string t;
		
		/// <summary>
		/// PreferLegacyLevels. It is passed to hGI.P in Y(), and lets a level of 4 be raised to 8
		/// during chain validation.
		/// </summary>
		protected bool fjw;
		
		/// <summary>
		/// IgnoreTimestampChainValidityForLevelDetection. When true, the level raises in A no
		/// longer need a TSA chain result of cvOk, or s_ equal to 0 on a later signature.
		/// </summary>
		protected bool fjx;
		
		/// <summary>
		/// Temporary file paths recorded by Y(sender, ...). ResetState and Ft pass the list to
		/// hGc.Jp.
		/// </summary>
		protected SBStringList.TElStringList fjy;
		
		/// <summary>
		/// Certificates exported by W from each validated signature's revocation info and DSS. The
		/// end of d(handler, validator) adds them to the validator, so a signature validated later
		/// in the same pass also sees data taken from earlier ones.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage fjz;
		
		/// <summary>
		/// CRLs gathered by W in the same way as fjz. They are added to the validator after the
		/// signature's own CRLs.
		/// </summary>
		protected SBCRLStorage.TElMemoryCRLStorage fka;
		
		/// <summary>
		/// Values from the document-level DSS, computed in Y(). RD passes H, fkb and fkc to the
		/// SelectDss methods, which use the entries as indexes into edt, edw and edz.
		/// </summary>
		protected int[] H;
		
		protected int[] fkb;
		
		protected int[] fkc;
		
		/// <summary>
		/// Validator created for one pass by P or Z. It is registered with efd.M first, handed back
		/// through efd.k in a finally block and then passed to YF.Y.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator K;
		
		/// <summary>
		/// Password set through v. It is tried as the owner password first, then as the user
		/// password.
		/// </summary>
		protected string fkd;
		
		/// <summary>
		/// Own copy of the decryption certificate, made by h(hdI). r uses it to match the first
		/// recipient of a public-key encrypted file.
		/// </summary>
		protected hdI fke;
		
		/// <summary>
		/// Certificate storage built in r that holds fke's certificate. It is assigned to the
		/// public-key handler's CertStorage before Decrypt runs.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage fkf;
		
		/// <summary>
		/// Order matters here: fjq gets a new hGS before anything else, the stream is passed to
		/// YF.Y only when fjp says it was opened here, and the lists are cleared last. Those lists
		/// must already exist, which is why the constructor creates them before calling this.
		/// </summary>
		private void ResetState()
		{
			object obj;
			if (this.fjq != null)
			{
				obj = this.fjq;
				YF.Y(ref obj);
				this.fjq = (hGS) obj;
			}
			
			this.fjq = new hGS();
			if (this.fjn != null)
			{
				obj = this.fjn;
				YF.Y(ref obj);
				this.fjn = (SBPDF.TElPDFDocument) obj;
				this.fjn = null;
			}
			
			if (this.fjp && this.fjo != null)
			{
				obj = this.fjo;
				YF.Y(ref obj);
				this.fjo = (global::System.IO.Stream) obj;
			}
			
			this.fjo = null;
			this.fjp = false;
			this.a = 0;
			this.fjt = false;
			this.fju = false;
			this.fjv = false;
			// "auto" leaves PromptReassemble as the document set it; see d.
			this.t = "auto";
			this.fjw = false;
			this.fjx = false;
			this.fkd = "";
			if (this.fkf != null)
			{
				obj = this.fkf;
				YF.Y(ref obj);
				this.fkf = (SBCustomCertStorage.TElCustomCertStorage) obj;
			}
			
			if (this.fke != null)
			{
				obj = this.fke;
				YF.Y(ref obj);
				this.fke = (hdI) obj;
			}
			
			this.fjr.Clear();
			this.fjs.Clear();
			this.fjz.Clear();
			this.fka.Clear();
			this.H = YF.k(this.H, 0);
			this.fkb = YF.k(this.fkb, 0);
			this.fkc = YF.k(this.fkc, 0);
			hGc.Jp(this.fjy);
		}
		
		protected void Q()
		{
			bool noInput;
			// Counts as no input only when YF.f holds for ecx, ecy is null and ecz is null or
			// zero-length. A byte array alone is therefore valid input.
			if (YF.f(this.ecx) && this.ecy == null && (this.ecz == null || this.ecz.Length == 0))
			{
				noInput = true;
			}
			else
			{
				noInput = false;
			}
			
			if (noInput)
			{
				YF.A(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			// Only the file name and the stream are checked against each other. When a byte array
			// is given as well, the earlier branches decide which source wins.
			if (!YF.f(this.ecx) && this.ecy != null)
			{
				YF.A(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if (!YF.f(this.ecx) && !System.IO.File.Exists(this.ecx))
			{
				YF.A(26214401, "The input file does not exist");
			}
			
			// Precedence: the file name first, then the byte array when there is no stream, then
			// the caller's stream. Example: ecx unset, ecy set and ecz holding 10 bytes gives the
			// caller's stream with fjp false, and the bytes are not read.
			if (!YF.f(this.ecx))
			{
				this.fjo = LE.A(this.ecx);
				this.fjp = true;
			}
			else if (this.ecy == null)
			{
				this.fjo = LE.B(this.ecz);
				this.fjp = true;
			}
			else
			{
				this.fjo = this.ecy;
				this.fjp = false;
			}
			
		}
		
		/// <summary>
		/// Lets go of the input stream without writing anything. The ownership rule is the same as
		/// in Y(bool).
		/// </summary>
		protected void U()
		{
			if (this.fjp && this.fjo != null)
			{
				object obj = this.fjo;
				YF.Y(ref obj);
				this.fjo = (global::System.IO.Stream) obj;
			}
			
			this.fjo = null;
			this.fjp = false;
		}
		
		/// <summary>
		/// When saveOutput is set, the result of LE.n over fjo and the eda, edb and edd settings is
		/// kept in edc. That call has to come first, because the stream is released right after it.
		/// </summary>
		protected void Y(bool saveOutput)
		{
			if (saveOutput)
			{
				this.edc = LE.n(this.fjo, this.eda, this.edb, this.edd);
			}
			
			if (this.fjp && this.fjo != null)
			{
				object obj = this.fjo;
				YF.Y(ref obj);
				this.fjo = (global::System.IO.Stream) obj;
			}
			
			this.fjo = null;
			this.fjp = false;
		}
		
		/// <summary>
		/// Rebuilds the page list and the attachment list from fjn and does nothing while no
		/// document is loaded. Example: PageInfoCount 3 gives last 2, which is raised to 3, so the
		/// do-while visits pages 0, 1 and 2. A count of 0 skips the loop through the if.
		/// </summary>
		protected void i()
		{
			if (this.fjn == null)
			{
				return;
			}
			
			this.fjs.Clear();
			int last = this.fjn.PageInfoCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					// Each page gets a fresh hGq, filled by f from the document's page info.
					hGq page = new hGq();
					page.f(this.fjn[index]);
					this.fjs.e(page);
					index++;
				}
				while (index != last);
			}
			
			this.fjr.Clear();
			last = this.fjn.AttachedFileCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					this.M(this.fjn.get_AttachedFiles(index));
					index++;
				}
				while (index != last);
			}
			
		}
		
		/// <summary>
		/// Logs DocumentLoaded, then fires the event with a boxed cancel flag that starts as false.
		/// When a handler sets the flag, YF.A is called with "Cancelled by the user".
		/// </summary>
		protected void B()
		{
			this.Rw("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelRef = YF.Cf(cancel);
			this.Q(cancelRef);
			cancel = YF.CC(cancelRef);
			if (cancel)
			{
				YF.A(1048582, "Cancelled by the user");
			}
			
		}
		
		/// <summary>
		/// Supplies a stream for the document to write into, and always reports that the stream is
		/// owned. When YF.f holds for edd, the stream is a MemoryStream. Otherwise the stream is a
		/// file at the path from hGC.JV(edd), and that path is recorded in fjy for later cleanup.
		/// </summary>
		protected void Y(object sender, ref global::System.IO.Stream stream, ref bool ownsStream)
		{
			if (YF.f(this.edd))
			{
				stream = new System.IO.MemoryStream();
				ownsStream = true;
			}
			else
			{
				string tempFile = hGc.JV(this.edd);
				this.fjy.Add(tempFile);
				stream = LE.L(tempFile);
				ownsStream = true;
			}
			
		}
		
		/// <summary>
		/// Runs f and then r, so fjq reflects the handler before the credential exchange starts.
		/// </summary>
		protected void T(object sender)
		{
			this.f();
			this.r();
		}
		
		protected void Q(bool[] cancel)
		{
			if (this.ecv != null)
			{
				(this.ecv as hGo).FireDocumentLoaded(cancel);
			}
			
		}
		
		/// <summary>
		/// Fires the Encrypted event through ecv. The recipient fields are empty for password
		/// encryption. The cancel array carries the handler's answer back.
		/// </summary>
		protected void Y(bool publicKeyEncryption, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] cancel)
		{
			if (this.ecv != null)
			{
				(this.ecv as hGo).FireEncrypted(publicKeyEncryption, issuer, serialNumber, subjectKeyId, needCredential, cancel);
			}
			
		}
		
		/// <summary>
		/// Provides credentials to the document's security handler before Decrypt. A password
		/// handler gets fkd as the owner password, then as the user password. A public-key handler
		/// gets a storage that holds the fke certificate.
		/// </summary>
		protected void r()
		{
			bool[] cancelRef;
			bool cancel;
			this.fjq.f(this.fjn.EncryptionHandler);
			if (this.fjn.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = this.fjn.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
				passwordHandler.OwnerPassword = this.fkd;
				bool passwordValid;
				if (passwordHandler.IsOwnerPasswordValid())
				{
					passwordValid = true;
				}
				else
				{
					passwordHandler.UserPassword = this.fkd;
					passwordValid = passwordHandler.IsUserPasswordValid();
				}
				
				// A password that works at once still fires Encrypted once, with needCredential
				// false and cancel preset to false.
				if (passwordValid)
				{
					cancelRef = YF.Cf(false);
					this.Y(false, "", YF.X(), YF.X(), false, cancelRef);
				}
				else
				{
					// Cancel is preset to true, so a handler that does nothing ends the loop with
					// an "Invalid password" call. fkd is read again after each event, so a
					// password stored through v during the event is the one tested next.
					while (!passwordValid)
					{
						cancelRef = YF.Cf(true);
						this.Y(false, "", YF.X(), YF.X(), true, cancelRef);
						cancel = YF.CC(cancelRef);
						passwordHandler.OwnerPassword = this.fkd;
						if (passwordHandler.IsOwnerPasswordValid())
						{
							passwordValid = true;
						}
						else
						{
							passwordHandler.UserPassword = this.fkd;
							passwordValid = passwordHandler.IsUserPasswordValid();
						}
						
						if (!passwordValid && cancel)
						{
							YF.A(26214405, "Invalid password");
						}
						
					}
				}
				
			}
			else if (this.fjn.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler keyHandler = this.fjn.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				// Only recipient 0 of group 0 is shown to the handler and matched. A file with no
				// groups or no recipients goes straight to "Failed to decrypt the file".
				if (keyHandler.RecipientGroupCount > 0 && keyHandler[0].RecipientInfoCount > 0)
				{
					SBPKCS7Utils.TElPKCS7Issuer recipient = keyHandler[0].get_RecipientInfos(0);
					bool matched = false;
					// The match is checked before the event and again after it. The event
					// therefore fires at least once, with needCredential equal to !matched, and a
					// certificate assigned through h during the event is picked up. The loop
					// repeats until there is a match, or until cancel is set with no match.
					for(; ; )
					{
						if (this.fke != null && this.fke.Xy() != null && this.fke.Xy().PrivateKeyExists && keyHandler[0].RecipientInfoMatch(0, this.fke.Xy()))
						{
							matched = true;
						}
						
						cancelRef = YF.Cf(true);
						this.Y(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !matched, cancelRef);
						cancel = YF.CC(cancelRef);
						if (this.fke != null && this.fke.Xy() != null && this.fke.Xy().PrivateKeyExists && keyHandler[0].RecipientInfoMatch(0, this.fke.Xy()))
						{
							matched = true;
						}
						
						if (matched)
						{
							break;
						}
						
						if (cancel)
						{
							YF.A(26214406, "Failed to decrypt the file");
						}
						
					}
					// The earlier storage goes through YF.Y before a new memory storage replaces
					// it, so each decryption starts with only the current fke certificate.
					object storage = this.fkf;
					YF.Y(ref storage);
					this.fkf = (SBCustomCertStorage.TElCustomCertStorage) storage;
					this.fkf = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
					if (this.fke != null)
					{
						this.fkf.Add(this.fke.Xy(), true);
					}
					
					keyHandler.CertStorage = this.fkf;
				}
				else
				{
					YF.A(26214406, "Failed to decrypt the file");
				}
				
			}
			
		}
		
		/// <summary>
		/// Prepares decryption state. For a document that is already decrypted, only fjq and the
		/// permissions are refreshed. For an encrypted one, r must run before Decrypt, because r
		/// sets the password or the CertStorage that Decrypt uses. A document that is not encrypted
		/// is left alone.
		/// </summary>
		protected void M()
		{
			if (this.fjn == null)
			{
				return;
			}
			
			if (this.fjn.Decrypted)
			{
				this.f();
				this.h();
			}
			else if (this.fjn.Encrypted)
			{
				this.f();
				this.r();
				this.fjn.Decrypt();
				this.h();
			}
			
		}
		
		protected void f()
		{
			this.fjq.f(this.fjn.EncryptionHandler);
		}
		
		/// <summary>
		/// Only a public-key handler with at least one recipient group changes the permissions.
		/// fjq.J is derived by hGc.JR from group 0. Password handlers leave J as f set it.
		/// </summary>
		protected void h()
		{
			if (!this.fjn.Encrypted && !this.fjn.Decrypted)
			{
				return;
			}
			
			if (this.fjn.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler keyHandler = this.fjn.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				if (keyHandler.RecipientGroupCount > 0)
				{
					this.fjq.J = hGc.JR(keyHandler[0].Permissions);
				}
				
			}
			
		}
		
		/// <summary>
		/// Sets PromptReassemble from ReassembleMode. "disabled" sets false and "enabled" sets
		/// true. "hybrid" sets true only when the file uses a hybrid xref. "auto", and "hybrid"
		/// without a hybrid xref, leave the flag unchanged.
		/// </summary>
		protected void d()
		{
			if (this.fjn != null ? this.fjn.PDFFile == null : true)
			{
				return;
			}
			
			if (YF.g(this.t, "disabled"))
			{
				this.fjn.PDFFile.PromptReassemble = false;
			}
			else if (YF.g(this.t, "enabled"))
			{
				this.fjn.PDFFile.PromptReassemble = true;
			}
			else if (YF.g(this.t, "hybrid") && this.fjn.PDFFile.HybridXRefUsed)
			{
				this.fjn.PDFFile.PromptReassemble = true;
			}
			
		}
		
		/// <summary>
		/// Rebuilds the signature list. The collections are cleared and the document-level DSS
		/// values are computed first. Then one hGI is made for each signature, its details are
		/// filled by A or J according to the handler type, and SignaturesLoaded is logged last.
		/// </summary>
		protected void Y()
		{
			this.bN();
			this.edt.Clear();
			this.edw.Clear();
			this.edz.Clear();
			this.ega.Clear();
			this.egf.Clear();
			this.fjz.Clear();
			this.fka.Clear();
			this.H = this.L(this.fjn.DSSRevocationInfo.Certificates);
			this.fkb = this.i(this.fjn.DSSRevocationInfo);
			this.fkc = this.f(this.fjn.DSSRevocationInfo);
			int last = this.fjn.SignatureCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					hGI signatureInfo = new hGI();
					// When P throws, the partly built hGI is passed to YF.Y and the exception is
					// rethrown, so it never reaches ega.
					try
					{
						signatureInfo.P(this.fjn.get_Signatures(index), this.fjw);
					}
					catch (Exception)
					{
						object obj = signatureInfo;
						YF.Y(ref obj);
						signatureInfo = (hGI) obj;
						throw;
					}
					
					// The hGI is added and linked back to this before its details are filled. A
					// signature whose handler matches neither branch stays in the list with only
					// what P set.
					this.ega.e(signatureInfo);
					((FF) signatureInfo).Y = this;
					if (this.fjn.get_Signatures(index).Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
					{
						this.A(signatureInfo, this.fjn.get_Signatures(index).Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler, index);
					}
					else if (this.fjn.get_Signatures(index).Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler && this.fjv)
					{
						this.J(signatureInfo, this.fjn.get_Signatures(index).Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler, index);
					}
					
					index++;
				}
				while (index != last);
			}
			
			// efs is cleared here. P sets it to true when a validation pass starts.
			this.efs = false;
			this.Rw("SignaturesLoaded", "");
		}
		
		/// <summary>
		/// Validates signature index: signature check, timestamp checks, chain check and level
		/// raises. Each step is reported through an event whose boxed flags let the handler skip
		/// steps. The signature's status goes into egn, and timestamp statuses go into q_.
		/// </summary>
		protected void A(int index, SBCertValidator.TElX509CertificateValidator validator)
		{
			SBX509.TSBCertificateValidity chainValidity = default(SBX509.TSBCertificateValidity);
			int chainReason = 0;
			// Requires that ega still mirrors the document, that is, Y() has run since the
			// signatures last changed.
			if (this.fjn.SignatureCount != this.ega.get_Count())
			{
				YF.A(1048579, "Signature index is out of bounds");
			}
			
			SBPDF.TElPDFSignature signature = this.fjn.get_Signatures(index);
			hGI info = ((hGJ) (object) this.ega).A(index);
			// egn starts as 1, the same value it keeps when the handler turns signature validation
			// off.
			info.egn = 1;
			info.sx();
			if (signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
			{
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
				bool validateSignature = true;
				bool validateChain = true;
				bool[] validateSignatureRef = YF.Cf(validateSignature);
				bool[] validateChainRef = YF.Cf(validateChain);
				if (handler.CMS.SignatureCount > 0)
				{
					// Event before validation, carrying the signer's identifiers from the first
					// CMS signature, or empty values when there is none. The two boxed flags start
					// as true; the handler can clear them to skip the signature check or the chain
					// check.
					this.K(index, info.sv(), handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, info.egk >= 0, validateSignatureRef, validateChainRef);
				}
				else
				{
					this.K(index, info.sv(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), info.egk >= 0, validateSignatureRef, validateChainRef);
				}
				
				validateSignature = YF.CC(validateSignatureRef);
				validateChain = YF.CC(validateChainRef);
				if (validateSignature)
				{
					// The handler and validator must be configured before Validate. W runs after
					// it so this signature's revocation data is in fjz and fka for signatures
					// validated later.
					this.d(handler, validator);
					try
					{
						this.d(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
						this.d(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
						// Valid only when the signature validates and also covers the whole
						// document. A false result stores 2, and any exception stores 4.
						bool valid = signature.Validate(true) && signature.IsDocumentSigned();
						info.egu = handler.UsePSS;
						this.W(info, handler, validator);
						if (valid)
						{
							info.egn = 0;
						}
						else
						{
							info.egn = 2;
						}
						
					}
					catch (Exception)
					{
						info.egn = 4;
					}
					
					// The document timestamp's time is taken as egp only when the signature
					// validated.
					if ((int) handler.PAdESSignatureType == SignatureWithDocumentTimestamp && info.egn == 0)
					{
						info.egp = handler.DocumentTimestamp.Time;
					}
					
					bool[] cancel = YF.Cf(false);
					// Reports the signature result with the identifiers from CertIDs[0], or empty
					// ones when there are none.
					if (handler.CertIDCount > 0)
					{
						this.b(index, info.sv(), handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, info.egn, cancel);
					}
					else
					{
						this.b(index, info.sv(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), info.egn, cancel);
					}
					
					if (YF.CC(cancel))
					{
						FL.f();
					}
					
					// validationTime collects the earliest timestamp time among timestamps that
					// passed both checks. anyTimestampValid and bestTsaValidity never fall back
					// once set.
					System.DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					bool timestampValid = false;
					bool anyTimestampValid = false;
					SBX509.TSBCertificateValidity tsaValidity = SBX509.TSBCertificateValidity.cvStorageError;
					SBX509.TSBCertificateValidity bestTsaValidity = SBX509.TSBCertificateValidity.cvStorageError;
					int tsaReason = 0;
					string signatureId = info.sv();
					int timestampIndex = 0;
					int last = this.egf.get_Count() - 1;
					int entryIndex = 0;
					if (entryIndex <= last)
					{
						last++;
						do
						{
							EK timestampInfo = this.egf.f(entryIndex);
							// Only timestamp entries whose ke() equals this signature's id are
							// used. The n-th matching entry is paired with the n-th CMS timestamp.
							if (SBStrUtils.__Global.StringEquals(timestampInfo.ke(), signatureId))
							{
								SBCMS.TElCMSTimestamp timestamp;
								SBTSPClient.TElClientTSPInfo tspInfo;
								// One match past the CMS timestamps is paired with VRITimestamp
								// when it exists. Any further match is reported as "Inconsistent
								// state". Example: TimestampCount 2 with a VRI timestamp maps
								// matches 0 and 1 to CMS timestamps and match 2 to the VRI one.
								if (timestampIndex == handler.CMS[0].TimestampCount && handler.VRITimestamp != null)
								{
									timestamp = null;
									tspInfo = handler.VRITimestamp;
								}
								else
								{
									if (timestampIndex >= handler.CMS[0].TimestampCount)
									{
										YF.A(1048579, "Inconsistent state");
									}
									
									timestamp = handler.CMS[0].get_Timestamps(timestampIndex);
									tspInfo = timestamp.Info;
								}
								
								bool validateTimestamp = true;
								bool validateTsaChain = true;
								bool[] validateTimestampRef = YF.Cf(validateTimestamp);
								bool[] validateTsaChainRef = YF.Cf(validateTsaChain);
								// Per-timestamp event with the same pair of boxed flags as the
								// signature event.
								this.B(entryIndex, timestampInfo.Z(), timestampInfo.kh(), timestampInfo.kC(), timestampInfo.ky(), timestampInfo.T() >= 0, validateTimestampRef, validateTsaChainRef);
								validateTimestamp = YF.CC(validateTimestampRef);
								validateTsaChain = YF.CC(validateTsaChainRef);
								if (this.edq.Count != this.edi.get_Count())
								{
									this.j();
								}
								
								SBX509.TElX509Certificate tsaCertificate;
								// A negative T() means the entry has no certificate index yet. The
								// certificate found through W(edq) is cloned into a new hdI, added
								// to edt, and its index is stored back on the entry with B.
								if (timestampInfo.T() < 0)
								{
									tsaCertificate = timestampInfo.W(this.edq);
									if (tsaCertificate != null)
									{
										hdI certificateEntry = new hdI();
										tsaCertificate.Clone(certificateEntry.Xy(), false);
										timestampInfo.B(this.edt.e(certificateEntry));
									}
									
								}
								else
								{
									tsaCertificate = this.edt.B(timestampInfo.T()).Xy();
								}
								
								// q_ becomes 0 when the timestamp is valid, 2 when it is not, 4 on
								// an exception and 3 when there is no TSA certificate. With the
								// check turned off but a certificate present, q_ stays as it was.
								timestampValid = false;
								if (validateTimestamp && tsaCertificate != null)
								{
									try
									{
										if (timestamp != null)
										{
											timestampValid = timestamp.Validate();
										}
										else
										{
											timestampValid = handler.ValidateVRITimestamp();
										}
										
										if (timestampValid)
										{
											timestampInfo.q_ = 0;
											anyTimestampValid = true;
										}
										else
										{
											timestampInfo.q_ = 2;
										}
										
									}
									catch (Exception)
									{
										timestampValid = false;
										timestampInfo.q_ = 4;
									}
									
								}
								else if (tsaCertificate == null)
								{
									timestampInfo.q_ = 3;
								}
								
								if (validateTsaChain && tsaCertificate != null)
								{
									this.d(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", validator);
									System.DateTime validationMoment;
									// The legacy mode checks the TSA chain at the timestamp's own
									// time; otherwise it uses eez, which P may have moved to a
									// later signature's time.
									if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
									{
										validationMoment = tspInfo.Time;
									}
									else
									{
										validationMoment = this.eez;
									}
									
									if (timestamp != null)
									{
										validator.Validate(tsaCertificate, timestamp.Certificates, false, validationMoment, ref tsaValidity, ref tsaReason);
									}
									else
									{
										validator.Validate(tsaCertificate, (SBCustomCertStorage.TElCustomCertStorage) null, false, validationMoment, ref tsaValidity, ref tsaReason);
									}
									
									timestampInfo.E = hhS.B(tsaValidity);
									// The validator's log is copied to the entry and then reset,
									// so each timestamp gets only its own log lines.
									timestampInfo.Lo(hhS.v(tsaReason));
									if (validator != null)
									{
										timestampInfo.LI(validator.InternalLogger.Log.Text);
										validator.InternalLogger.Reset();
									}
									
									if (tsaValidity == SBX509.TSBCertificateValidity.cvOk)
									{
										bestTsaValidity = SBX509.TSBCertificateValidity.cvOk;
									}
									
								}
								
								// Keeps the earliest good time. Example: good timestamps at 10:00
								// and then 09:00 leave 09:00, because DateTimeAfter(10:00, 09:00)
								// is true.
								if ((timestampValid && validateTsaChain && tsaValidity == SBX509.TSBCertificateValidity.cvOk) && (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, tspInfo.Time)))
								{
									validationTime = tspInfo.Time;
								}
								
								cancel = YF.Cf(false);
								this.h(entryIndex, timestampInfo.Z(), timestampInfo.kh(), timestampInfo.kC(), timestampInfo.ky(), timestampInfo.kk(), timestampInfo.q_, timestampInfo.E, timestampInfo.kS(), cancel);
								if (YF.CC(cancel))
								{
									FL.f();
								}
								
								timestampIndex++;
							}
							
							entryIndex++;
						}
						while (entryIndex != last);
					}
					
					if (!SBDateUtils.__Global.IsEmptyDateTime(validationTime))
					{
						info.egp = validationTime;
					}
					
					// Chain validation time. When eez is set, the legacy mode always uses it;
					// otherwise the earlier of eez and the timestamp time is used. When eez is
					// empty and there is no good timestamp, the legacy mode uses info.x if set and
					// the current UTC time if not, while the other mode uses the current UTC time.
					if (validateChain)
					{
						if (!SBDateUtils.__Global.IsEmptyDateTime(this.eez))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
							{
								validationTime = this.eez;
							}
							else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, this.eez))
							{
								validationTime = this.eez;
							}
							
						}
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
							{
								if (!SBDateUtils.__Global.IsEmptyDateTime(info.x))
								{
									validationTime = info.x;
								}
								else
								{
									validationTime = SBDateUtils.__Global.DateTimeUtcNow();
								}
								
							}
							else
							{
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
							}
							
						}
						
						// -1 means no signing certificate was found. In that case there is no
						// chain check and no chain event.
						int certificateIndex = -1;
						if ((int) handler.SignatureType != RawSignatureType)
						{
							if (handler.CertIDCount > 0)
							{
								SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
								try
								{
									lookup.Criteria = LookupCriteriaNone;
									lookup.Options = LookupOptions;
									if ((int) handler.get_CertIDs(0).IssuerType == KeyIdentifierIssuerType)
									{
										lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
										lookup.Criteria = LookupCriteriaSubjectKeyIdentifier;
									}
									else
									{
										lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
										lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
										lookup.Criteria = LookupCriteriaIssuerAndSerialNumber;
									}
									
									certificateIndex = handler.Certificates.FindFirst(lookup);
								}
								finally
								{
									object obj = lookup;
									YF.Y(ref obj);
									lookup = (SBCustomCertStorage.TElCertificateLookup) obj;
								}
							}
							
						}
						else if (handler.Certificates.ChainCount > 0)
						{
							certificateIndex = handler.Certificates.get_Chains(0);
						}
						
						if (certificateIndex > -1)
						{
							this.d(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
							this.d(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
							validator.Validate(handler.Certificates[certificateIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
							info.C(validator, chainValidity, chainReason);
							// Level raises happen only when the chain result s is 0. A level of 2
							// becomes 3 when a valid timestamp with an acceptable TSA chain
							// exists. It also becomes 3 when a later signature has eu() 3, t_ 0
							// and an acceptable s_. The non-legacy pass in P validates from last
							// to first, so those later results already exist.
							if (((FF) info).s == 0)
							{
								if ((info.fjh == 2 && handler.TimestampCount > 0 && anyTimestampValid) && (this.fjx || bestTsaValidity == SBX509.TSBCertificateValidity.cvOk))
								{
									info.fjh = 3;
								}
								
								if (info.fjh == 2)
								{
									last = this.ega.get_Count() - 1;
									int laterIndex = index + 1;
									if (laterIndex <= last)
									{
										last++;
										do
										{
											hGI laterInfo = this.tU().A(laterIndex);
											if ((laterInfo.eu() == 3 && laterInfo.t_ == 0) && (this.fjx || laterInfo.s_ == 0))
											{
												info.fjh = 3;
												break;
											}
											
											laterIndex++;
										}
										while (laterIndex != last);
									}
									
								}
								
								// A level of 3 becomes 4 only when every certificate, CRL and OCSP
								// response the validator used, other than the signer certificate,
								// is in the DSS. fji records whether there are timestamps. The
								// same later-signature test then raises 4 to 5.
								if (info.fjh == 3 && this.HasAllValidationData(validator, handler, handler.Certificates[certificateIndex], true))
								{
									info.fjh = 4;
									info.fji = handler.TimestampCount > 0;
									last = this.ega.get_Count() - 1;
									int laterIndex = index + 1;
									if (laterIndex <= last)
									{
										last++;
										do
										{
											hGI laterInfo = this.tU().A(laterIndex);
											if ((laterInfo.eu() == 3 && laterInfo.t_ == 0) && (this.fjx || laterInfo.s_ == 0))
											{
												info.fjh = 5;
												break;
											}
											
											laterIndex++;
										}
										while (laterIndex != last);
									}
									
								}
								
								// Levels 2, 3, 6 and 7, and 4 when fjw is set, become 8 when the
								// used data can be found in the signature's own revocation info or
								// in the DSS and a valid timestamp is present. Example: level 3,
								// all data in the revocation info, one valid timestamp and a cvOk
								// TSA chain give 8.
								bool upgradableLevel = info.fjh == 2 || info.fjh == 3 || info.fjh == 6 || info.fjh == 7;
								if (upgradableLevel || (this.fjw && info.fjh == 4))
								{
									if ((this.HasAllValidationData(validator, handler, handler.Certificates[certificateIndex], false) && handler.TimestampCount > 0 && anyTimestampValid) && (this.fjx || bestTsaValidity == SBX509.TSBCertificateValidity.cvOk))
									{
										info.fjh = 8;
										info.fji = true;
									}
									
								}
								
							}
							
							cancel = YF.Cf(false);
							// Reports the chain result with the signer's subject DN.
							this.J(index, info.sv(), handler.Certificates[certificateIndex].SubjectRDN.SaveToDNString(), info.s_, info.si(), cancel);
							if (YF.CC(cancel))
							{
								FL.f();
							}
							
						}
						
					}
					
				}
				else
				{
					info.egn = 1;
				}
				
			}
			else if (signature.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler && this.fjv)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler keyHandler = signature.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				string issuer = "";
				byte[] serialNumber = SBUtils.__Global.EmptyArray();
				byte[] subjectKeyId = SBUtils.__Global.EmptyArray();
				// For old-style signatures, the identifiers come from the signer certificate when
				// the signature type is raw. The subject key identifier is taken only when the
				// extension bit is set. Otherwise CertIDs[0] supplies them, and without CertIDs
				// all three stay empty.
				if ((int) keyHandler.SignatureType == RawSignatureType && keyHandler.GetSignerCertificate() != null)
				{
					issuer = keyHandler.GetSignerCertificate().IssuerRDN.SaveToDNString();
					serialNumber = keyHandler.GetSignerCertificate().SerialNumber;
					if ((keyHandler.GetSignerCertificate().Extensions.Included & SubjectKeyIdentifierExtension) == SubjectKeyIdentifierExtension)
					{
						subjectKeyId = keyHandler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
					}
					
				}
				else if (keyHandler.CertIDCount > 0)
				{
					issuer = keyHandler.get_CertIDs(0).Issuer.SaveToDNString();
					serialNumber = keyHandler.get_CertIDs(0).SerialNumber;
					subjectKeyId = keyHandler.get_CertIDs(0).SubjectKeyIdentifier;
				}
				
				bool validateSignature = true;
				bool validateChain = true;
				bool[] validateSignatureRef = YF.Cf(validateSignature);
				bool[] validateChainRef = YF.Cf(validateChain);
				this.K(index, info.sv(), issuer, serialNumber, subjectKeyId, info.egk >= 0, validateSignatureRef, validateChainRef);
				validateSignature = YF.CC(validateSignatureRef);
				validateChain = YF.CC(validateChainRef);
				if (validateSignature)
				{
					try
					{
						this.d(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
						this.d(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", keyHandler);
						bool valid = signature.Validate(true) && signature.IsDocumentSigned();
						info.egu = false;
						// Old-style signatures never use PSS. Their certificates are added to ehb
						// through FL.f.
						info.ehb = FL.f(info.ehb, this.L(keyHandler.Certificates), true);
						if (valid)
						{
							info.egn = 0;
						}
						else
						{
							info.egn = 2;
						}
						
					}
					catch (Exception)
					{
						info.egn = 4;
					}
					
					bool[] cancel = YF.Cf(false);
					this.b(index, info.sv(), issuer, serialNumber, subjectKeyId, info.egn, cancel);
					if (YF.CC(cancel))
					{
						FL.f();
					}
					
					System.DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					if (validateChain)
					{
						// eez wins. Without eez, info.x is used, then the current UTC time;
						// timestamps play no part here.
						if (!SBDateUtils.__Global.IsEmptyDateTime(this.eez))
						{
							validationTime = this.eez;
						}
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (!SBDateUtils.__Global.IsEmptyDateTime(info.x))
							{
								validationTime = info.x;
							}
							else
							{
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
							}
							
						}
						
						int certificateIndex = -1;
						if ((int) keyHandler.SignatureType != RawSignatureType)
						{
							if (keyHandler.CertIDCount > 0)
							{
								SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
								try
								{
									lookup.Criteria = LookupCriteriaNone;
									lookup.Options = LookupOptions;
									if ((int) keyHandler.get_CertIDs(0).IssuerType == KeyIdentifierIssuerType)
									{
										lookup.SubjectKeyIdentifier = keyHandler.get_CertIDs(0).SubjectKeyIdentifier;
										lookup.Criteria = LookupCriteriaSubjectKeyIdentifier;
									}
									else
									{
										lookup.IssuerRDN.Assign(keyHandler.get_CertIDs(0).Issuer);
										lookup.SerialNumber = keyHandler.get_CertIDs(0).SerialNumber;
										lookup.Criteria = LookupCriteriaIssuerAndSerialNumber;
									}
									
									certificateIndex = keyHandler.Certificates.FindFirst(lookup);
								}
								finally
								{
									object obj = lookup;
									YF.Y(ref obj);
									lookup = (SBCustomCertStorage.TElCertificateLookup) obj;
								}
							}
							
						}
						else if (keyHandler.Certificates.ChainCount > 0)
						{
							certificateIndex = keyHandler.Certificates.get_Chains(0);
						}
						
						if (certificateIndex > -1)
						{
							this.d(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", keyHandler);
							this.d(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
							validator.Validate(keyHandler.Certificates[certificateIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
							info.C(validator, chainValidity, chainReason);
							cancel = YF.Cf(false);
							this.J(index, info.sv(), keyHandler.Certificates[certificateIndex].SubjectRDN.SaveToDNString(), info.s_, info.si(), cancel);
							if (YF.CC(cancel))
							{
								FL.f();
							}
							
						}
						
					}
					
				}
				else
				{
					info.egn = 1;
				}
				
			}
			else
			{
				// Reached for a handler of an unknown type, or for an old-style handler while fjv
				// is false.
				YF.A(26214410, "Security handler not found");
			}
			
			// One signature with a non-zero t_ is enough to clear efs for the whole pass.
			if (info.t_ != 0)
			{
				this.efs = false;
			}
			
		}
		
		/// <summary>
		/// Validates every signature with one validator registered with efd for the pass. The
		/// legacy mode goes from first to last. The other mode goes from last to first, so a
		/// signature can use the result of a later one. eez is restored in the finally block even
		/// when validation throws.
		/// </summary>
		protected void P()
		{
			this.efs = true;
			System.DateTime savedMoment = this.eez;
			this.K = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				this.efd.M(this.K);
				int last, index;
				if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
				{
					last = this.fjn.SignatureCount - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							this.A(index, this.K);
							index++;
						}
						while (index != last);
					}
					
				}
				else
				{
					last = 0;
					index = this.fjn.SignatureCount - 1;
					if (index >= last)
					{
						last--;
						do
						{
							// eez is reset to the caller's moment for each signature and then
							// moved to the egp of the nearest later signature with t_ 0, s 0 and
							// egp set, but only when that time is earlier or eez is empty.
							// Example: saved moment empty and signature 1 valid with egp 12:00
							// give 12:00 when signature 0 is validated.
							this.eez = savedMoment;
							int laterIndex = index + 1;
							for(; ; )
							{
								if (laterIndex >= this.fjn.SignatureCount)
								{
									break;
								}
								
								hGI laterInfo = ((hGJ) (object) this.ega).A(laterIndex);
								if (laterInfo.t_ == 0 && ((FF) laterInfo).s == 0 && !SBDateUtils.__Global.IsEmptyDateTime(laterInfo.egp))
								{
									if (SBDateUtils.__Global.IsEmptyDateTime(this.eez) || SBDateUtils.__Global.DateTimeAfter(this.eez, laterInfo.egp))
									{
										this.eez = laterInfo.egp;
									}
									
									break;
								}
								
								laterIndex++;
							}
							
							this.A(index, this.K);
							index--;
						}
						while (index != last);
					}
					
				}
				
			}
			finally
			{
				this.efd.k(this.K);
				object obj = this.K;
				YF.Y(ref obj);
				this.K = (SBCertValidator.TElX509CertificateValidator) obj;
				this.eez = savedMoment;
			}
			
		}
		
		/// <summary>
		/// Returns an array with one entry per non-null CRL of revocationInfo, from B(crl). Null
		/// CRLs are skipped without leaving a gap, because count tracks the filled slots. A null
		/// revocationInfo gives an array built with length 0.
		/// </summary>
		protected int[] i(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
		{
			int[] result = null;
			if (revocationInfo == null)
			{
				result = YF.k(result, 0);
				return result;
			}
			
			result = YF.k(result, revocationInfo.CRLCount);
			int count = 0;
			int last = revocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBCRL.TElAbstractCRL crl = revocationInfo[index];
					if (crl != null)
					{
						result[count] = this.B(crl);
						count++;
					}
					
					index++;
				}
				while (index != last);
			}
			
			return YF.k(result, count);
		}
		
		/// <summary>
		/// One TElOCSPResponse object is reloaded for each entry. A response that fails to load, or
		/// that n maps to a negative value, is left out, so the result can be shorter than
		/// OCSPResponseCount.
		/// </summary>
		protected int[] f(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
		{
			int[] result = null;
			if (revocationInfo == null)
			{
				result = YF.k(result, 0);
				return result;
			}
			
			result = YF.k(result, revocationInfo.OCSPResponseCount);
			int count = 0;
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				int last = revocationInfo.OCSPResponseCount - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						int entry;
						try
						{
							byte[] data = revocationInfo.get_OCSPResponses(index);
							int length = revocationInfo.get_OCSPResponses(index)?.Length ?? 0;
							response.Load(data, 0, length);
							entry = this.n(response);
						}
						catch (Exception)
						{
							entry = -1;
						}
						
						if (entry >= 0)
						{
							result[count] = entry;
							count++;
						}
						
						index++;
					}
					while (index != last);
				}
				
			}
			finally
			{
				object obj = response;
				YF.Y(ref obj);
				response = (SBOCSPClient.TElOCSPResponse) obj;
			}
			
			return YF.k(result, count);
		}
		
		/// <summary>
		/// Fills an hGI from an advanced (PAdES) handler without validating anything. It gathers
		/// certificates, CRLs and OCSP data from the handler, the VRI and the CMS, registers each
		/// timestamp, formats custom attributes, and copies the document timestamp's details.
		/// </summary>
		protected void A(hGI info, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, int index)
		{
			this.X((FF) info, handler.GetSignerCertificate());
			info.ehb = this.L(handler.Certificates);
			if (handler.VRIRevocationInfo != null)
			{
				info.ehb = FL.f(info.ehb, this.L(handler.VRIRevocationInfo.Certificates), true);
			}
			
			info.ehc = this.i(handler.RevocationInfo);
			if (handler.VRIRevocationInfo != null)
			{
				info.ehc = FL.f(info.ehc, this.i(handler.VRIRevocationInfo), true);
			}
			
			info.ehd = this.f(handler.RevocationInfo);
			if (handler.VRIRevocationInfo != null)
			{
				info.ehd = FL.f(info.ehd, this.f(handler.VRIRevocationInfo), true);
			}
			
			if (handler.CMS != null)
			{
				info.ehc = FL.f(info.ehc, this.v(handler.CMS.CRLs), true);
				info.ehd = FL.f(info.ehd, this.Cf(handler.CMS.OCSPResponses), true);
			}
			
			// egq ends up true when the first CMS signature has timestamps or a VRI timestamp
			// exists.
			if (handler.CMS.SignatureCount > 0 && handler.CMS[0].TimestampCount > 0)
			{
				int last = handler.CMS[0].TimestampCount - 1;
				int timestampIndex = 0;
				if (timestampIndex <= last)
				{
					last++;
					do
					{
						this.Y(index, handler.CMS[0].get_Timestamps(timestampIndex).Info, 3);
						timestampIndex++;
					}
					while (timestampIndex != last);
				}
				
				info.egq = true;
			}
			else
			{
				info.egq = false;
			}
			
			if (handler.VRITimestamp != null)
			{
				this.Y(index, handler.VRITimestamp, 3);
				info.egq = true;
			}
			
			info.egt = hhS.AR(handler.HashAlgorithm);
			// Custom attributes are formatted only when one of the two sets is non-empty. A
			// failure leaves fjm and V as they were.
			if (handler.CMS.SignatureCount > 0)
			if (handler.CMS[0].CustomSignedAttributes.Count > 0 || handler.CMS[0].CustomUnsignedAttributes.Count > 0)
			{
				try
				{
					cV list = new cV(null, null);
					try
					{
						info.fjm = this.FormatAttributes(list, handler.CMS[0].CustomSignedAttributes);
						info.V = this.FormatAttributes(list, handler.CMS[0].CustomUnsignedAttributes);
					}
					finally
					{
						object obj = list;
						YF.Y(ref obj);
						list = (cV) obj;
					}
					
				}
				catch (Exception)
				{
				}
				
			}
			
			if ((int) handler.PAdESSignatureType == SignatureWithDocumentTimestamp)
			{
				info.p = YF.X(handler.DocumentTimestamp.Time);
				if (handler.DocumentTimestamp.TSANameSet && !handler.DocumentTimestamp.TSAName.IsEmpty)
				{
					if ((int) handler.DocumentTimestamp.TSAName.NameType == UriGeneralNameType)
					{
						info.K = handler.DocumentTimestamp.TSAName.UniformResourceIdentifier;
					}
					else
					{
						info.K = "";
					}
					
				}
				else
				{
					info.K = "";
				}
				
				if (handler.DocumentTimestamp.AccuracySet)
				{
					// Accuracy in microseconds. Example: 1 s, 5 ms and 20 µs give 1,000,000 +
					// 5,000 + 20 = 1,005,020.
					info.fjk = handler.DocumentTimestamp.AccuracySec * 1000000 + handler.DocumentTimestamp.AccuracyMilli * 1000 + handler.DocumentTimestamp.AccuracyMicro;
				}
				else
				{
					info.fjk = 0L;
				}
				
				info.fjl = SBBufferUtils.__Global.BinaryToString(handler.DocumentTimestamp.SerialNumber);
			}
			
		}
		
		/// <summary>
		/// Fills an hGI from an old-style public-key handler. The signer certificate is cloned into
		/// edt, and the index it gets there is kept in egk. No timestamps are collected for these
		/// signatures.
		/// </summary>
		protected void J(hGI info, SBPDFSecurity.TElPDFPublicKeySecurityHandler handler, int index)
		{
			SBX509.TElX509Certificate signerCertificate = handler.GetSignerCertificate();
			if (signerCertificate != null)
			{
				hdI certificateEntry = new hdI();
				signerCertificate.Clone(certificateEntry.Xy(), false);
				info.egk = this.edt.e(certificateEntry);
				info.J = signerCertificate.SubjectRDN.SaveToDNString();
			}
			
			info.ehb = this.L(handler.Certificates);
			info.ehc = this.i(handler.RevocationInfo);
			info.ehd = this.f(handler.RevocationInfo);
			info.egq = false;
			info.egt = hhS.AR(handler.HashAlgorithm);
		}
		
		/// <summary>
		/// Runs after signature validation. It merges the signature's revocation data into info,
		/// copies its revocation and DSS certificates and CRLs into fjz and fka, and adds its OCSP
		/// responses to the validator. OCSP entries that fail to load are skipped.
		/// </summary>
		protected void W(hGI info, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			int last;
			int index;
			SBOCSPClient.TElOCSPResponse response;
			info.ehb = FL.f(info.ehb, this.L(handler.RevocationInfo.Certificates), true);
			info.ehc = FL.f(info.ehc, this.i(handler.RevocationInfo), true);
			info.ehd = FL.f(info.ehd, this.f(handler.RevocationInfo), true);
			handler.RevocationInfo.Certificates.ExportTo(this.fjz);
			handler.DSSRevocationInfo.Certificates.ExportTo(this.fjz);
			last = handler.RevocationInfo.CRLCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					this.fka.Add(handler.RevocationInfo[index]);
					index++;
				}
				while (index != last);
			}
			
			last = handler.DSSRevocationInfo.CRLCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					this.fka.Add(handler.DSSRevocationInfo[index]);
					index++;
				}
				while (index != last);
			}
			
			response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = handler.RevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						try
						{
							byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
							int length = handler.RevocationInfo.get_OCSPResponses(index)?.Length ?? 0;
							response.Load(data, 0, length);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						
						index++;
					}
					while (index != last);
				}
				
				last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						try
						{
							byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
							int length = handler.DSSRevocationInfo.get_OCSPResponses(index)?.Length ?? 0;
							response.Load(data, 0, length);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						
						index++;
					}
					while (index != last);
				}
				
			}
			finally
			{
				object obj = response;
				YF.Y(ref obj);
				response = (SBOCSPClient.TElOCSPResponse) obj;
			}
			
		}
		
		/// <summary>
		/// Resets and reloads the validator for one signature. The handler settings come from eef,
		/// eeg and eee, and the validation moment is eez or the current UTC time. The lists are
		/// cleared, then the signature's certificates, CRLs and OCSP responses are added, and then
		/// the data gathered from earlier signatures in fjz and fka.
		/// </summary>
		protected void d(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			int last;
			int index;
			SBOCSPClient.TElOCSPResponse response;
			handler.ForceCompleteChainValidation = this.eef;
			handler.IgnoreChainValidationErrors = this.eeg;
			handler.OfflineMode = this.eee;
			handler.DeepValidation = false;
			if (!SBDateUtils.__Global.IsEmptyDateTime(this.eez))
			{
				handler.ValidationMoment = this.eez;
			}
			else
			{
				handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
			}
			
			this.L();
			validator.ClearTrustedCertificates();
			validator.ClearBlockedCertificates();
			validator.ClearKnownCertificates();
			validator.ClearKnownCRLs();
			validator.ClearKnownOCSPResponses();
			this.S(validator);
			validator.AddKnownCertificates(handler.Certificates);
			last = handler.RevocationInfo.CRLCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					this.edr.Add(handler.RevocationInfo[index]);
					index++;
				}
				while (index != last);
			}
			
			last = handler.DSSRevocationInfo.CRLCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					this.edr.Add(handler.DSSRevocationInfo[index]);
					index++;
				}
				while (index != last);
			}
			
			// Every CRL from this signature's revocation info and its DSS is added to edr before
			// edr goes to the validator.
			validator.AddKnownCRLs(this.edr);
			response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = handler.RevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						try
						{
							byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
							int length = handler.RevocationInfo.get_OCSPResponses(index)?.Length ?? 0;
							response.Load(data, 0, length);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						
						index++;
					}
					while (index != last);
				}
				
				last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						try
						{
							byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
							int length = handler.DSSRevocationInfo.get_OCSPResponses(index)?.Length ?? 0;
							response.Load(data, 0, length);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						
						index++;
					}
					while (index != last);
				}
				
			}
			finally
			{
				object obj = response;
				YF.Y(ref obj);
				response = (SBOCSPClient.TElOCSPResponse) obj;
			}
			
			validator.AddKnownCertificates(this.fjz);
			validator.AddKnownCRLs(this.fka);
		}
		
		/// <summary>
		/// The signature list is made as an hGJ; tU and A rely on this when they cast ega and egc.
		/// </summary>
		protected override FV FV()
		{
			return new hGJ();
		}
		
		public hGS Z()
		{
			return this.fjq;
		}
		
		public hpJ tv()
		{
			return this.fjr;
		}
		
		public hGr tt()
		{
			return this.fjs;
		}
		
		/// <summary>
		/// Saves attachment index into a memory buffer, then passes it to LE.n with the given file
		/// name or stream. The conditional rejects negative indexes and indexes at or past
		/// AttachedFileCount.
		/// </summary>
		public byte[] s(int index, string fileName, global::System.IO.Stream stream)
		{
			if (this.fjn == null)
			{
				YF.A(1048579, "Invalid component state");
			}
			
			if (index >= 0 ? index >= this.fjn.AttachedFileCount : true)
			{
				YF.A(1048577, "Index out of bounds");
			}
			
			System.IO.MemoryStream buffer = new System.IO.MemoryStream();
			try
			{
				this.fjn.get_AttachedFiles(index).Save(buffer);
				// Rewinds the buffer so LE.n reads from the start rather than from the end left by
				// Save.
				buffer.Position = 0L;
				return LE.n(buffer, fileName, stream, this.edd);
			}
			finally
			{
				object obj = buffer;
				YF.Y(ref obj);
				buffer = (System.IO.MemoryStream) obj;
			}
			
		}
		
		/// <summary>
		/// Adds an attachment entry. The Unicode file name is used when it is non-empty; otherwise
		/// the plain file name is used.
		/// </summary>
		public void M(SBPDF.TElPDFFileAttachment attachment)
		{
			hpI entry = new hpI();
			if ((attachment.UnicodeFilename != null ? attachment.UnicodeFilename.Length : 0) > 0)
			{
				entry.W(attachment.UnicodeFilename);
			}
			else
			{
				entry.W(attachment.Filename);
			}
			
			entry.h(attachment.Description);
			entry.A(attachment.SubType);
			entry.kg(attachment.Size);
			entry.r(attachment.CreationDate);
			entry.kN(attachment.ModificationDate);
			entry.f(attachment.AssociatedFileRelationshipName);
			this.fjr.e(entry);
		}
		
		public string tK()
		{
			return this.fkd;
		}
		
		public void v(string password)
		{
			this.fkd = password;
		}
		
		public hdI tQ()
		{
			return this.fke;
		}
		
		/// <summary>
		/// The old copy is always passed to YF.Y. A null argument leaves fke without a certificate;
		/// otherwise the certificate is cloned into a new hdI.
		/// </summary>
		public void h(hdI certificate)
		{
			object obj = this.fke;
			YF.Y(ref obj);
			this.fke = (hdI) obj;
			if (certificate != null)
			{
				this.fke = new hdI();
				certificate.Xy().Clone(this.fke.Xy(), true);
			}
			
		}
		
		public hGJ tU()
		{
			return (hGJ) (object) this.egc;
		}
		
		/// <summary>
		/// Reads a setting by name. Names starting with "PageInfo" or "EmptySignatureField" are
		/// answered by hGc from the document. The other names are matched exactly, and any unknown
		/// name goes to the base class.
		/// </summary>
		protected override string RV(string name)
		{
			if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true))
			{
				return hGc.Y(this.fjn, name);
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true))
			{
				return hGc.n(this.fjn, name);
			}
			else if (YF.g(name, "XMPMetadataContent"))
			{
				if (this.fjn == null)
				{
					return this.FJ().Fp("");
				}
				else
				{
					return this.FJ().Fp(this.fjn.XMPMetadataContent);
				}
				
			}
			else if (YF.g(name, "EnableOldSignatures"))
			{
				return this.FJ().Fp(this.fjv);
			}
			else if (YF.g(name, "HardenedKeyGeneration"))
			{
				return this.FJ().Fp(this.fjq.fiv);
			}
			else if (YF.g(name, "RC4KeyBits"))
			{
				return this.FJ().Fp((long) this.fjq.N);
			}
			else if (YF.g(name, "EncryptionHandlerName"))
			{
				return this.FJ().Fp(this.fjq.I);
			}
			else if (YF.g(name, "ReassembleMode"))
			{
				return this.FJ().Fp(this.t);
			}
			else if (YF.g(name, "DocumentVersion"))
			{
				if (this.fjn == null)
				{
					return this.FJ().Fp("");
				}
				else
				{
					return this.FJ().Fp(hGc.JC(this.fjn.DocumentVersion));
				}
				
			}
			else if (YF.g(name, "PreferLegacyLevels"))
			{
				return this.FJ().Fp(this.fjw);
			}
			else if (YF.g(name, "IgnoreTimestampChainValidityForLevelDetection"))
			{
				return this.FJ().Fp(this.fjx);
			}
			else
			{
				return base.RV(name);
			}
			
		}
		
		/// <summary>
		/// Writes a setting by name. XMPMetadataContent and DocumentVersion need an open document.
		/// ReassembleMode accepts only its four modes. Unknown names go to the base class.
		/// </summary>
		protected override void x(string name, string value)
		{
			if (YF.g(name, "XMPMetadataContent"))
			{
				if (this.fjn != null)
				{
					this.fjn.XMPMetadataContent = this.FJ().c(value);
				}
				else
				{
					throw new YL(1048579, "The document is not opened");
				}
				
			}
			else if (YF.g(name, "EnableOldSignatures"))
			{
				this.fjv = this.FJ().g(value);
			}
			else if (YF.g(name, "ReassembleMode"))
			{
				string mode = this.FJ().k(value);
				if (!YF.g(mode, "disabled") && !YF.g(mode, "auto") && !YF.g(mode, "hybrid") && !YF.g(mode, "enabled"))
				{
					throw new YL(1048580, "Invalid value");
				}
				
				this.t = mode;
			}
			else if (YF.g(name, "DocumentVersion"))
			{
				if (this.fjn != null)
				{
					this.fjn.DocumentVersion = hGc.JT(this.FJ().k(value));
				}
				else
				{
					throw new YL(1048579, "The document is not opened");
				}
				
			}
			else if (YF.g(name, "PreferLegacyLevels"))
			{
				this.fjw = this.FJ().g(value);
			}
			else if (YF.g(name, "IgnoreTimestampChainValidityForLevelDetection"))
			{
				this.fjx = this.FJ().g(value);
			}
			else
			{
				base.x(name, value);
			}
			
		}
		
		/// <summary>
		/// Handles RemoveEmptySignatureField. It reads the Index and UnsignKind parameters; an
		/// unrecognised UnsignKind keeps 0. Without an Index, or with -1, it removes field 0 until
		/// none are left; otherwise it removes one field.
		/// </summary>
		protected override string V(string action, LY parameters)
		{
			if (YF.g(action, "RemoveEmptySignatureField"))
			{
				if (this.fjn == null)
				{
					YF.A(1048579, "The document is not opened");
				}
				
				int fieldIndex = -1;
				short unsignKind = 0;
				int last = parameters.get_Count() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (YF.g(parameters.P(index).k(), "Index"))
						{
							fieldIndex = (int) YF.B(parameters.P(index).e(), -1L);
						}
						else if (YF.g(parameters.P(index).k(), "UnsignKind"))
						{
							string kind = parameters.P(index).e();
							if (YF.g(kind, "uskFull") || YF.g(kind, "uskDefault") || YF.g(kind, "0") || YF.g(kind, "1"))
							{
								unsignKind = 0;
							}
							else if (YF.g(kind, "uskKeepField") || YF.g(kind, "2"))
							{
								unsignKind = 1;
							}
							else if (YF.g(kind, "uskKeepAppearance") || YF.g(kind, "3"))
							{
								unsignKind = 2;
							}
							
						}
						
						index++;
					}
					while (index != last);
				}
				
				if (fieldIndex == -1)
				{
					while (this.fjn.EmptySignatureFieldCount > 0)
					{
						this.fjn.RemoveEmptySignatureField(0, unsignKind);
					}
				}
				else
				{
					this.fjn.RemoveEmptySignatureField(fieldIndex, unsignKind);
				}
				
				return "";
			}
			else
			{
				return base.V(action, parameters);
			}
			
		}
		
		/// <summary>
		/// Runs the base reset first, then clears this class's own state.
		/// </summary>
		protected override void Fm()
		{
			base.Fm();
			this.ResetState();
		}
		
		/// <summary>
		/// For the "DSS" entity, the bits 1, 2, 4, 8 and 16 and the mask 28672 are passed to YF.f
		/// with the InfoType message. Bits 256, 512 and 1024 select DSS certificates, CRLs and OCSP
		/// responses. Example: 768 selects certificates and CRLs. Other entities go to the base
		/// class.
		/// </summary>
		protected override void RD(string entity, int infoType)
		{
			if (YF.g(entity, "DSS"))
			{
				if ((infoType & 1) > 0 || (infoType & 2) > 0 || (infoType & 4) > 0 || (infoType & 8) > 0 || (infoType & 16) > 0 || (infoType & 28672) > 0)
				{
					YF.f(1048577, "Invalid value of parameter \"{0}\"", new object[1]
					{
						"InfoType"
					});
				}
				
				if ((infoType & 256) > 0)
				{
					this.SelectDssCertificates(this.H);
				}
				
				if ((infoType & 512) > 0)
				{
					this.SelectDssCrls(this.fkb);
				}
				
				if ((infoType & 1024) > 0)
				{
					this.SelectDssOcspResponses(this.fkc);
				}
				
			}
			else
			{
				base.RD(entity, infoType);
			}
			
		}
		
		/// <summary>
		/// The lists and storages must exist before ResetState runs, because ResetState calls Clear
		/// on them.
		/// </summary>
		public hGK(object owner, object context) : base(owner, context)
		{
			this.fjq = null;
			this.fjn = null;
			this.fjo = null;
			this.fjp = false;
			this.fjy = new SBStringList.TElStringList();
			this.fjr = new hpJ();
			this.fjs = new hGr();
			this.fkf = null;
			this.fke = null;
			this.fjz = new SBCustomCertStorage.TElMemoryCertStorage();
			this.fka = new SBCRLStorage.TElMemoryCRLStorage();
			hmF.M();
			this.ResetState();
		}
		
		/// <summary>
		/// Tears down the owned objects. Temporary files in fjy go to hGc.Jp before the list itself
		/// is passed to YF.Y, and base.Ft runs last.
		/// </summary>
		public override void Ft()
		{
			object obj = this.fke;
			YF.Y(ref obj);
			this.fke = (hdI) obj;
			obj = this.fkf;
			YF.Y(ref obj);
			this.fkf = (SBCustomCertStorage.TElCustomCertStorage) obj;
			obj = this.fjz;
			YF.Y(ref obj);
			this.fjz = (SBCustomCertStorage.TElMemoryCertStorage) obj;
			obj = this.fka;
			YF.Y(ref obj);
			this.fka = (SBCRLStorage.TElMemoryCRLStorage) obj;
			obj = this.fjn;
			YF.Y(ref obj);
			this.fjn = (SBPDF.TElPDFDocument) obj;
			obj = this.fjq;
			YF.Y(ref obj);
			this.fjq = (hGS) obj;
			obj = this.fjr;
			YF.Y(ref obj);
			this.fjr = (hpJ) obj;
			obj = this.fjs;
			YF.Y(ref obj);
			this.fjs = (hGr) obj;
			if (this.fjp && this.fjo != null)
			{
				obj = this.fjo;
				YF.Y(ref obj);
				this.fjo = (global::System.IO.Stream) obj;
			}
			
			this.fjo = null;
			hGc.Jp(this.fjy);
			obj = this.fjy;
			YF.Y(ref obj);
			this.fjy = (SBStringList.TElStringList) obj;
			base.Ft();
		}
		
		public byte[] B(int index)
		{
			return this.s(index, "", null);
		}
		
		public void L(int index, string fileName)
		{
			this.s(index, fileName, null);
		}
		
		public void j(int index, global::System.IO.Stream stream)
		{
			this.s(index, "", stream);
		}
		
		/// <summary>
		/// Revalidates one signature by id with its own validator. Unlike P, it never sets efs and
		/// never moves eez, so a failing result only clears efs.
		/// </summary>
		[Yw("Revalidate")]
		public void Z(string signatureId)
		{
			if (this.fjn == null)
			{
				YF.A(1048579, "The document is not opened");
			}
			
			int index = this.ega.k(FL.Q(signatureId));
			if (index < 0)
			{
				FL.Q();
			}
			
			if (index >= 0 ? index >= this.ega.get_Count() : true)
			{
				YF.A(1048577, "Index out of bounds");
			}
			
			this.K = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				this.efd.M(this.K);
				this.A(index, this.K);
				if (this.ega.B(index).t_ != 0)
				{
					this.efs = false;
				}
				
			}
			finally
			{
				this.efd.k(this.K);
				object obj = this.K;
				YF.Y(ref obj);
				this.K = (SBCertValidator.TElX509CertificateValidator) obj;
			}
			
		}
		
		public override Yx.Ah FJ()
		{
			return hGK.Xf.e;
		}
		
		/// <summary>
		/// Fills edu from edt with the given indexes and points edv at it. Negative entries are
		/// skipped, and a null array selects nothing.
		/// </summary>
		private void SelectDssCertificates(int[] indexes)
		{
			this.edu.Clear();
			this.edv = this.edu;
			int count = indexes != null ? indexes.Length : 0;
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (indexes[index] >= 0)
					{
						this.edu.r(this.edt.Q(indexes[index]));
					}
					
					index++;
				}
				while (index != last);
			}
			
		}
		
		private void SelectDssCrls(int[] indexes)
		{
			this.edx.Clear();
			this.edy = this.edx;
			int count = indexes != null ? indexes.Length : 0;
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (indexes[index] >= 0)
					{
						this.edx.r(this.edw.n(indexes[index]));
					}
					
					index++;
				}
				while (index != last);
			}
			
		}
		
		private void SelectDssOcspResponses(int[] indexes)
		{
			this.eea.Clear();
			this.eeb = this.eea;
			int count = indexes != null ? indexes.Length : 0;
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (indexes[index] >= 0)
					{
						this.eea.r(this.edz.S(indexes[index]));
					}
					
					index++;
				}
				while (index != last);
			}
			
		}
		
		/// <summary>
		/// Formats each attribute's OID and its first value into list, joined with "=" and CRLF. An
		/// attribute without values gets YF.X(). An attribute that fails is skipped. The list is
		/// cleared first so signed and unsigned attributes do not mix.
		/// </summary>
		private string FormatAttributes(cV list, SBPKCS7Utils.TElPKCS7Attributes attributes)
		{
			list.S().Clear();
			int last = attributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					try
					{
						byte[] value;
						if (attributes.get_Values(index).Count > 0)
						{
							value = attributes.get_Values(index)[0];
						}
						else
						{
							value = YF.X();
						}
						
						string oid = SBStrUtils.__Global.OIDToStr(attributes.GetAttribute(index));
						int length = value?.Length ?? 0;
						list.T(oid, YF.g(value, 0, length));
					}
					catch (Exception)
					{
					}
					
					index++;
				}
				while (index != last);
			}
			
			return list.d("", "=", "\r\n");
		}
		
		/// <summary>
		/// Returns true when every certificate, CRL and OCSP response the validator used is in the
		/// DSS. When dssOnly is false, the signature's own revocation info also counts. The signer
		/// certificate is exempt, and empty lists give true.
		/// </summary>
		private bool HasAllValidationData(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBX509.TElX509Certificate signerCertificate, bool dssOnly)
		{
			int last = validator.UsedCertificates.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((!signerCertificate.Equals(validator.UsedCertificates[index]) && (dssOnly || !(handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) >= 0))) && !(handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) >= 0))
					{
						return false;
					}
					
					index++;
				}
				while (index != last);
			}
			
			last = validator.UsedCRLs.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((dssOnly || !this.ContainsCrl(handler.RevocationInfo, validator.UsedCRLs[index])) && !this.ContainsCrl(handler.DSSRevocationInfo, validator.UsedCRLs[index]))
					{
						return false;
					}
					
					index++;
				}
				while (index != last);
			}
			
			last = validator.UsedOCSPResponses.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((dssOnly || !this.ContainsOcspResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse)) && !this.ContainsOcspResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse))
					{
						return false;
					}
					
					index++;
				}
				while (index != last);
			}
			
			return true;
		}
		
		private bool ContainsCrl(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl)
		{
			bool found = false;
			int last = revocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					// The size comparison runs first, so full byte comparisons happen only for
					// CRLs of equal size.
					if (revocationInfo[index].CRLSize == crl.CRLSize && SBBufferUtils.__Global.CompareContent(revocationInfo[index].CRLBinary, crl.CRLBinary))
					{
						found = true;
						break;
					}
					
					index++;
				}
				while (index != last);
			}
			
			return found;
		}
		
		private bool ContainsOcspResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response)
		{
			bool found = false;
			int last = revocationInfo.OCSPResponseCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (response.EqualsToBytes(revocationInfo.get_OCSPResponses(index)))
					{
						found = true;
						break;
					}
					
					index++;
				}
				while (index != last);
			}
			
			return found;
		}
		
		/// <summary>
		/// Type descriptor for hGK. It has a single instance in e. Fz reports hGK as the type, and
		/// s throws because hGK is abstract.
		/// </summary>
		public class Xf : FE.AY
		{
			
			internal static readonly hGK.Xf e;
			
			public Xf()
			{
			}
			
			public override global::System.Type Fz()
			{
				return typeof (hGK);
			}
			
			static Xf()
			{
				hGK.Xf.e = new hGK.Xf();
			}
			
			public override object s(object owner, object context)
			{
				throw new System.Exception("abstract method");
			}
			
			public override void bK()
			{
				base.bK();
			}
			
			public override void bR()
			{
				base.bR();
			}
			
		}
		
	}
	
}
