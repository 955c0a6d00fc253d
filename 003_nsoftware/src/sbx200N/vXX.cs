/*
 * Verifies the signatures in a PDF document and keeps a result for each signature and for the
 * whole file. Verify opens the document and wraps every signature in a vBW held in signatures. For
 * each signature it then loads certificates and DSS data from its PAdES handler and lets the
 * owning component, if any, turn checks off through events. It then validates the signature, its
 * timestamps and the signer chain, and checks qualified status. One TElX509CertificateValidator
 * serves every signature in a call, and PrepareValidator empties and refills it each time;
 * OpenDocument comes first and CloseDocument always runs last.
 */
using System;
using System.IO;

using sbx200N;

namespace sbx200N
{
	/// <summary>
	/// Every Fire call goes through component, which is set only when the owner is a vXB, so with
	/// any other owner the class runs with no events and every check stays enabled.
	/// </summary>
	[ fW("PDFVerifier", 2051, "") ]
	public class vXX : vXc
	{
		/// <summary>
		/// Criteria and Options values given to TElCertificateLookup when Verify searches
		/// handler.Certificates for the signer certificate of a non-RSA-SHA1 signature.
		/// </summary>
		private const int LookupBySubjectKeyIdentifier = 128;
		private const int LookupByIssuerAndSerialNumber = 1025;
		private const int LookupOptionMatchAll = 2;

		/// <summary>
		/// Null unless the constructor's owner is a vXB; every event call tests it first.
		/// </summary>
		protected vXB component;
		protected ls chainHelper;
		protected System.DateTime validationMoment;
		protected bool pssUsed;
		protected vBf signatures;
		protected vBW currentSignature;
		/// <summary>
		/// Result for the signature being processed: reset to 1 at the start of each signature,
		/// then 0 when Validate and IsDocumentSigned both pass, 2 when either fails, 4 when
		/// validation throws and 3 when validation is skipped and no signing certificate was found.
		/// </summary>
		protected int signatureValidity;
		/// <summary>
		/// Set true at the start of Verify and cleared by any signature whose signatureValidity
		/// ends other than 0. A signature left at 1, because its handler is not a PAdES handler or
		/// because it was skipped with a certificate present, therefore also clears it.
		/// </summary>
		protected bool allSignaturesValid;
		protected mA signingCertificate;
		protected lX documentCertificates;
		protected lN dssCRLs;
		protected lU dssOCSPResponses;
		protected mA timestampCertificate;
		protected lW timestampInfo;
		/// <summary>
		/// Points at the same object as timestampInfo once a timestamp has been processed, so after
		/// Verify it shows the last timestamp handled; LoadSignatureInfo sets it back to null for
		/// each signature.
		/// </summary>
		protected lW lastTimestamp;
		/// <summary>
		/// Filled by CollectRevocationInfo and fed to the validator in PrepareValidator. Nothing in
		/// this class empties these two stores between signatures, so a later signature's validator
		/// also sees what earlier signatures embedded.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage revocationCertificates;
		protected SBCRLStorage.TElMemoryCRLStorage revocationCRLs;
		protected string textValue;
		protected ZH qualifiedStatusChecker;
		
		/// <summary>
		/// H runs before a new TElPDFDocument is created. Both temporary-stream events, on the
		/// document and on its PDFFile, go to T, and the O hooks run just before and just after
		/// Open.
		/// </summary>
		protected void OpenDocument()
		{
			((vBZ) this).H();
			dtu = new SBPDF.TElPDFDocument();
			try
			{
				dtu.DecryptionMode = 2;
				dtu.OwnActivatedSecurityHandlers = true;
				dtu.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((vXc) this).w);
				dtu.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.T);
				dtu.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.T);
				O(0, "PDFVerifier.BeforeOpenDocument.PDFDocument", (object) dtu);
				dtu.Open(dtv);
				O(0, "PDFVerifier.AfterOpenDocument.PDFDocument", (object) dtu);
			}
			catch (System.Exception ex)
			{
				// When Open fails, the document and dur are passed through Di.L and written back,
				// U runs, and the exception then goes to fQ.S with a fixed message; the same
				// clean-up sequence appears in CloseDocument.
				object obj = dtu;
				Di.L(ref obj);
				dtu = (SBPDF.TElPDFDocument) obj;
				obj = dur;
				Di.L(ref obj);
				dur = (SBCustomCertStorage.TElCustomCertStorage) obj;
				U();
				fQ.S(ex, "Failed to load the file");
			}
		}
		
		protected void CloseDocument()
		{
			// The clean-up sits in finally, so dtu and dur are passed through Di.L and U and q run
			// even when Close throws.
			try
			{
				dtu.Close(false);
			}
			finally
			{
				object obj = dtu;
				Di.L(ref obj);
				dtu = (SBPDF.TElPDFDocument) obj;
				obj = dur;
				Di.L(ref obj);
				dur = (SBCustomCertStorage.TElCustomCertStorage) obj;
				U();
				q();
			}
		}
		
		/// <summary>
		/// Refreshes the per-signature fields from one PAdES handler. Each certificate field is
		/// first passed through Di.L and replaced only when the handler supplies a certificate, so
		/// a signature without one leaves the field as Di.L left it.
		/// </summary>
		protected void LoadSignatureInfo(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			object obj = signingCertificate;
			Di.L(ref obj);
			signingCertificate = (mA) obj;
			if (handler.GetSignerCertificate() != null)
			{
				signingCertificate = new mA();
				handler.GetSignerCertificate().Clone((SBX509.TElX509Certificate) signingCertificate.at_, true);
				currentSignature.dti = signingCertificate.Hc();
			}
			obj = timestampCertificate;
			Di.L(ref obj);
			timestampCertificate = (mA) obj;
			timestampInfo.dh();
			lastTimestamp = null;
			// Only the first CMS signature and its first timestamp are looked at here. With no CMS
			// signature, dtj is false and no timestamp certificate is taken.
			if (handler.CMS.SignatureCount > 0)
			{
				if (handler.CMS[0].TimestampCount > 0 && handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate() != null)
				{
					SBX509.TElX509Certificate tsaCertificate = handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate();
					if (tsaCertificate != null)
					{
						timestampCertificate = new mA();
						tsaCertificate.Clone((SBX509.TElX509Certificate) timestampCertificate.at_, true);
					}
				}
				currentSignature.dtj = handler.CMS[0].TimestampCount > 0;
			}
			else
				currentSignature.dtj = false;
			currentSignature.dtk = ZX.xj(handler.HashAlgorithm);
			// The last argument is true for the handler's own certificates and false for the DSS
			// certificates that follow.
			lm.V(handler.Certificates, documentCertificates, true);
			lm.V(handler.DSSRevocationInfo.Certificates, documentCertificates, false);
			dssCRLs.Clear();
			// A CRL that fails to Assign is passed through Di.L and the exception leaves
			// LoadSignatureInfo. The OCSP loop below handles failures differently.
			for (int index = 0; index < handler.DSSRevocationInfo.CRLCount; index++)
			{
				lv crl = new lv();
				try
				{
					((SBCRL.TElCertificateRevocationList) crl.B).Assign(handler.DSSRevocationInfo[index]);
				}
				catch (System.Exception)
				{
					obj = crl;
					Di.L(ref obj);
					throw;
				}
				dssCRLs.L((object) crl);
			}
			dssOCSPResponses.Clear();
			// One response object is reloaded for every index and handed to a new lO through
			// Assign before the next Load. A null entry is loaded with length 0.
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				for (int index = 0; index < handler.DSSRevocationInfo.OCSPResponseCount; index++)
				{
					try
					{
						byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
						int length;
						if (data != null)
							length = data.Length;
						else
							length = 0;
						response.Load(data, 0, length);
						lO entry = new lO();
						// The rethrow here lands in the per-index catch below, so a failed OCSP
						// entry, unlike a failed CRL, is skipped and the loop goes on.
						try
						{
							entry.C.Assign(response);
						}
						catch (System.Exception)
						{
							obj = entry;
							Di.L(ref obj);
							throw;
						}
						dssOCSPResponses.L((object) entry);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				obj = response;
				Di.L(ref obj);
			}
		}
		
		/// <summary>
		/// Runs right after signature.Validate returns. It keeps the revocation material from both
		/// the signature's own RevocationInfo and the document's DSS. Certificates go to
		/// documentCertificates and revocationCertificates, and CRLs to revocationCRLs; OCSP
		/// responses go straight to the validator.
		/// </summary>
		protected void CollectRevocationInfo(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			lm.V(handler.RevocationInfo.Certificates, documentCertificates, false);
			handler.RevocationInfo.Certificates.ExportTo(revocationCertificates);
			handler.DSSRevocationInfo.Certificates.ExportTo(revocationCertificates);
			for (int index = 0; index < handler.RevocationInfo.CRLCount; index++)
				revocationCRLs.Add(handler.RevocationInfo[index]);
			for (int index = 0; index < handler.DSSRevocationInfo.CRLCount; index++)
				revocationCRLs.Add(handler.DSSRevocationInfo[index]);
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				// Each response loads into the same object; one that fails to load or be added is
				// skipped without stopping the loop.
				for (int index = 0; index < handler.RevocationInfo.OCSPResponseCount; index++)
				{
					try
					{
						byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
						int length;
						if (data != null)
							length = data.Length;
						else
							length = 0;
						response.Load(data, 0, length);
						validator.AddKnownOCSPResponses(response);
					}
					catch (System.Exception)
					{
					}
				}
				for (int index = 0; index < handler.DSSRevocationInfo.OCSPResponseCount; index++)
				{
					try
					{
						byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
						int length;
						if (data != null)
							length = data.Length;
						else
							length = 0;
						response.Load(data, 0, length);
						validator.AddKnownOCSPResponses(response);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				object obj = response;
				Di.L(ref obj);
			}
		}
		
		/// <summary>
		/// Copies chainHelper's settings onto the handler and rebuilds the validator's stores for
		/// one signature. ValidationMoment is set only when validationMoment is not empty, so
		/// otherwise the handler keeps its own default. The clears come before chainHelper.y and
		/// the additions, so nothing the previous signature added directly to the validator carries
		/// over.
		/// </summary>
		protected void PrepareValidator(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			handler.ForceCompleteChainValidation = chainHelper.cH();
			handler.IgnoreChainValidationErrors = chainHelper.cl();
			handler.OfflineMode = chainHelper.cA();
			handler.DeepValidation = false;
			if (validationMoment != SBUtils.__Global.EmptyDateTime())
				handler.ValidationMoment = validationMoment;
			chainHelper.O();
			validator.ClearTrustedCertificates();
			validator.ClearBlockedCertificates();
			validator.ClearKnownCertificates();
			validator.ClearKnownCRLs();
			validator.ClearKnownOCSPResponses();
			chainHelper.y(validator);
			validator.AddKnownCertificates(handler.Certificates);
			// CRLs from both revocation sets are first added to the store returned by
			// chainHelper.I(), and that store as a whole is then given to the validator.
			for (int index = 0; index < handler.RevocationInfo.CRLCount; index++)
				chainHelper.I().Add(handler.RevocationInfo[index]);
			for (int index = 0; index < handler.DSSRevocationInfo.CRLCount; index++)
				chainHelper.I().Add(handler.DSSRevocationInfo[index]);
			validator.AddKnownCRLs(chainHelper.I());
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				for (int index = 0; index < handler.RevocationInfo.OCSPResponseCount; index++)
				{
					try
					{
						byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
						int length;
						if (data != null)
							length = data.Length;
						else
							length = 0;
						response.Load(data, 0, length);
						validator.AddKnownOCSPResponses(response);
					}
					catch (System.Exception)
					{
					}
				}
				for (int index = 0; index < handler.DSSRevocationInfo.OCSPResponseCount; index++)
				{
					try
					{
						byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
						int length;
						if (data != null)
							length = data.Length;
						else
							length = 0;
						response.Load(data, 0, length);
						validator.AddKnownOCSPResponses(response);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				object obj = response;
				Di.L(ref obj);
			}
			// Added last, after this signature's own data, these stores carry what
			// CollectRevocationInfo gathered from earlier signatures in the same Verify call.
			validator.AddKnownCertificates(revocationCertificates);
			validator.AddKnownCRLs(revocationCRLs);
		}
		
		protected void FinishValidation() => chainHelper.oz();
		
		/// <summary>
		/// qualifiedStatusChecker.E runs first and K gets 1 for a null certificate, which returns
		/// at once, or 0 otherwise. The HTTPS client and the validator are each created only when
		/// the checker's A or q returns true, and w receives null for the one not created.
		/// </summary>
		protected void CheckQualifiedStatus(SBX509.TElX509Certificate certificate)
		{
			qualifiedStatusChecker.E();
			if (certificate == null)
			{
				qualifiedStatusChecker.K(1);
				return;
			}
			qualifiedStatusChecker.K(0);
			SBHTTPSClient.TElHTTPSClient httpClient;
			if (qualifiedStatusChecker.A())
				httpClient = new SBHTTPSClient.TElHTTPSClient();
			else
				httpClient = null;
			SBCertValidator.TElX509CertificateValidator validator;
			if (qualifiedStatusChecker.q())
				validator = new SBCertValidator.TElX509CertificateValidator();
			else
				validator = null;
			try
			{
				// The client is configured through chainHelper and AutoValidateCertificates is
				// turned off, with chainHelper.T(true). The finally block always calls T(false)
				// and removes the validator from chainHelper.D() again, even when w throws.
				if (httpClient != null)
				{
					tz(httpClient);
					chainHelper.U().jW();
					chainHelper.c(httpClient);
					chainHelper.U(httpClient);
					httpClient.AutoValidateCertificates = false;
					chainHelper.T(true);
				}
				if (validator != null)
				{
					chainHelper.D().M(validator);
					chainHelper.y(validator);
					validator.LookupCRLByNameIfDPNotPresent = true;
				}
				qualifiedStatusChecker.w(certificate, httpClient, validator, validationMoment);
			}
			finally
			{
				chainHelper.T(false);
				object obj;
				if (validator != null)
				{
					chainHelper.D().F(validator);
					obj = validator;
					Di.L(ref obj);
				}
				obj = httpClient;
				Di.L(ref obj);
			}
		}
		
		/// <summary>
		/// True only when every certificate, CRL and OCSP response the validator used is found in
		/// either the signature's RevocationInfo or the DSS. Empty used lists therefore give true.
		/// Verify calls it only after a cvOk chain, to decide whether H may rise to 3.
		/// </summary>
		protected bool IsRevocationInfoEmbedded(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			for (int index = 0; index < validator.UsedCertificates.Count; index++)
			{
				if (handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0 && handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0)
					return false;
			}
			for (int index = 0; index < validator.UsedCRLs.Count; index++)
			{
				if (!ContainsCRL(handler.RevocationInfo, validator.UsedCRLs[index]) && !ContainsCRL(handler.DSSRevocationInfo, validator.UsedCRLs[index]))
					return false;
			}
			for (int index = 0; index < validator.UsedOCSPResponses.Count; index++)
			{
				if (!ContainsOCSPResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse) && !ContainsOCSPResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse))
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Registered with chainHelper in the constructor. The accept array is passed to the
		/// component unchanged, so whatever the event leaves in it is what chainHelper sees.
		/// </summary>
		protected void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (component != null)
				component.FireTLSCertValidate(serverHost, serverIP, accept);
		}
		
		protected override void os(bool[] d)
		{
			if (component != null)
				component.FireDecryptionInfoNeeded(d);
		}
		
		protected override void e(string d, byte[] n, byte[] o, bool u)
		{
			if (component != null)
				component.FireRecipientFound(d, n, o, u);
		}
		
		/// <summary>
		/// Returns validationMoment converted by Di.g; F(string) stores the result of Di.b in it.
		/// This is the moment PrepareValidator and CheckQualifiedStatus use, and when set it
		/// overrides timestamp and signing times in Verify.
		/// </summary>
		public String I() => Di.g(validationMoment);
		
		public void F(string value) => validationMoment = Di.b(value);
		
		/// <summary>
		/// Returns the same value that PrepareValidator copies into handler.OfflineMode.
		/// </summary>
		public bool F() => chainHelper.cA();
		
		public void P(bool value) => chainHelper.dd(value);
		
		public int b() => chainHelper.cq();
		
		public void V(int value) => chainHelper.dh(value);
		
		/// <summary>
		/// Returns the value PrepareValidator copies into handler.IgnoreChainValidationErrors; D
		/// sets it through chainHelper.dt, as the IgnoreChainValidationErrors setting in s does.
		/// </summary>
		public bool y() => chainHelper.cl();
		
		public void D(bool value) => chainHelper.dt(value);
		
		public lX w() => chainHelper.S();
		
		public void q(lX value) => chainHelper.O(value);
		
		public lX O() => chainHelper.cc();
		
		public void N(lX value) => chainHelper.j(value);
		
		public lX L() => chainHelper.ct();
		
		public void w(lX value) => chainHelper.x(value);
		
		public lN H() => chainHelper.cO();
		
		public void g(lN value) => chainHelper.I(value);
		
		public lU Jn() => chainHelper.cJ();
		
		public void BH(lU value) => chainHelper.Z(value);
		
		public vBf JJ() => signatures;
		
		public vBW JA() => currentSignature;
		
		public mA JV() => timestampCertificate;
		
		public lW JQ() => lastTimestamp;
		
		public int JM() => signatureValidity;
		
		public bool JI() => allSignaturesValid;
		
		public String JR() => chainHelper.cb();
		
		/// <summary>
		/// Jp, JF and Jb read from currentSignature, which is null before Verify and after oh and
		/// otherwise holds the last signature Verify processed; with none they give an empty string
		/// or false.
		/// </summary>
		public String Jp()
		{
			if (currentSignature != null)
				return currentSignature.Mz();
			else
				return "";
		}
		
		public String JF()
		{
			if (currentSignature != null)
				return currentSignature.Pn();
			else
				return "";
		}
		
		public bool Jb()
		{
			if (currentSignature != null)
				return currentSignature.PO();
			else
				return false;
		}
		
		/// <summary>
		/// The same two chainHelper values Verify passes to FireChainValidated.
		/// </summary>
		public int Js() => chainHelper.cf();
		
		public int Ju() => chainHelper.cy();
		
		public mA Je() => signingCertificate;
		
		public lX JC() => documentCertificates;
		
		public lN Jy() => dssCRLs;
		
		public lU Jw() => dssOCSPResponses;
		
		/// <summary>
		/// Returns the value PrepareValidator copies into handler.ForceCompleteChainValidation; BB
		/// sets it and backs property a.
		/// </summary>
		public bool Jt() => chainHelper.cH();
		
		public void BB(bool value) => chainHelper.dm(value);
		
		/// <summary>
		/// Returns what CheckQualifiedStatus left in the checker, the same value Verify stores in
		/// currentSignature.dto.
		/// </summary>
		public int JO() => qualifiedStatusChecker.N();
		
		public Wm JL() => chainHelper.cv();
		
		public WE Jd() => chainHelper.cR();
		
		public Wf JX() => chainHelper.cp();
		
		public lX Jk() => chainHelper.N();
		
		public void Bc(lX value) => chainHelper.g(value);
		
		public lX JH() => chainHelper.x();
		
		public String JG() => textValue;
		
		public void BF(String value) => textValue = value;
		
		/// <summary>
		/// Reads a named setting. Names chainHelper.tQ accepts go to chainHelper before any name
		/// tested here, so they take priority. ZN.O decides which names qualifiedStatusChecker
		/// answers, and anything unmatched goes to base.td.
		/// </summary>
		protected override string td(string name)
		{
			int index = 0;
			string rest = null;
			if (chainHelper.tQ(name))
				return chainHelper.tX(name);
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
				return oB().oi(chainHelper.cl());
			else if (SBStrUtils.__Global.StringEquals(name, "PSSUsed", true))
				return oB().oi(pssUsed);
			else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
				return oB().oi(qualifiedStatusChecker.L());
			else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
				return oB().oi(qualifiedStatusChecker.j());
			else if (ZN.O(name))
				return qualifiedStatusChecker.I(name);
			else if (SBStrUtils.__Global.StringEquals(name, "SigCMS", true))
			{
				// Returns the empty string rather than a value when no signature is current.
				if (currentSignature != null)
					return oB().oi(currentSignature.Q);
				else
					return "";
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "SigCMS[", true))
			{
				// viv.V parses the bracketed index against the current count of signatures and
				// returns it through index, which then selects the entry.
				viv.V(name, signatures.get_Count(), ref index, ref rest);
				return oB().oi(signatures.U(index).Q);
			}
			else
				return base.td(name);
		}
		
		/// <summary>
		/// Writes a named setting in the same order as td. PSSUsed appears only in td, since it is
		/// filled by Verify. IgnoreChainValidationErrors falls back to its current value, and
		/// UseDefaultTSLs to true, when oB().b is given the value.
		/// </summary>
		protected override void s(string name, string value)
		{
			if (chainHelper.tQ(name))
				chainHelper.to(name, value);
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
				chainHelper.dt(oB().b(value, chainHelper.cl()));
			else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
				qualifiedStatusChecker.F(oB().b(value, true));
			else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
				qualifiedStatusChecker.V(oB().A(value));
			else
				base.s(name, value);
		}
		
		/// <summary>
		/// Stores start empty and signatureValidity starts at 1. chainHelper gets OnTLSCertValidate
		/// as its TLS callback before anything else uses it.
		/// </summary>
		public vXX(object owner, object parameter) : base(owner, parameter)
		{
			if (owner is vXB)
				component = (vXB) owner;
			viv.I();
			chainHelper = new ls();
			chainHelper.H(new lP(this.OnTLSCertValidate));
			validationMoment = SBUtils.__Global.EmptyDateTime();
			pssUsed = false;
			signatures = new vBf();
			signatureValidity = 1;
			allSignaturesValid = false;
			currentSignature = null;
			signingCertificate = null;
			documentCertificates = new lX();
			dssCRLs = new lN();
			dssOCSPResponses = new lU();
			timestampCertificate = null;
			timestampInfo = new lW();
			lastTimestamp = null;
			textValue = "";
			qualifiedStatusChecker = new ZH();
			revocationCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			revocationCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			AZ.D().x();
		}
		
		/// <summary>
		/// Passes every owned object through Di.L and writes back the result, and nulls the two
		/// references that only point into other fields. chainHelper comes after the objects set up
		/// from it, and base.oh runs last.
		/// </summary>
		public override void oh()
		{
			object obj = timestampInfo;
			Di.L(ref obj);
			timestampInfo = (lW) obj;
			obj = signatures;
			Di.L(ref obj);
			signatures = (vBf) obj;
			obj = signingCertificate;
			Di.L(ref obj);
			signingCertificate = (mA) obj;
			obj = documentCertificates;
			Di.L(ref obj);
			documentCertificates = (lX) obj;
			obj = dssCRLs;
			Di.L(ref obj);
			dssCRLs = (lN) obj;
			obj = dssOCSPResponses;
			Di.L(ref obj);
			dssOCSPResponses = (lU) obj;
			obj = timestampCertificate;
			Di.L(ref obj);
			timestampCertificate = (mA) obj;
			obj = qualifiedStatusChecker;
			Di.L(ref obj);
			qualifiedStatusChecker = (ZH) obj;
			obj = revocationCertificates;
			Di.L(ref obj);
			revocationCertificates = (SBCustomCertStorage.TElMemoryCertStorage) obj;
			obj = revocationCRLs;
			Di.L(ref obj);
			revocationCRLs = (SBCRLStorage.TElMemoryCRLStorage) obj;
			lastTimestamp = null;
			currentSignature = null;
			obj = chainHelper;
			Di.L(ref obj);
			chainHelper = (ls) obj;
			base.oh();
		}
		
		/// <summary>
		/// Two passes run over the document's signatures. The first wraps every signature in a vBW,
		/// so signatures is complete before any event fires. The second validates the signatures
		/// one by one with a single validator that chainHelper.D() holds for the whole call. The
		/// finally block always removes and passes that validator through Di.L, then closes the
		/// document even when a step throws.
		/// </summary>
		[ fZ("Verify") ]
		public void Jz()
		{
			SBX509.TSBCertificateValidity chainValidity = default(SBX509.TSBCertificateValidity);
			SBX509.TSBCertificateValidity timestampValidity = default(SBX509.TSBCertificateValidity);
			int chainReason = 0;
			int timestampReason = 0;
			dub = Di.w();
			OpenDocument();
			allSignaturesValid = true;
			SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
			object obj;
			try
			{
				T();
				if (component != null)
					component.FireNotification("DocumentLoaded", "");
				if (!dtu.Signed)
					Di.w(26214408, "The file is not signed");
				chainHelper.D().M(validator);
				currentSignature = null;
				signatures.Clear();
				for (int index = 0; index < dtu.SignatureCount; index++)
				{
					vBW info = new vBW();
					try
					{
						info.N(dtu.get_Signatures(index));
					}
					catch (System.Exception)
					{
						obj = info;
						Di.L(ref obj);
						throw;
					}
					signatures.L((object) info);
				}
				for (int index = 0; index < dtu.SignatureCount; index++)
				{
					// Per-signature state is reset here, so results from one signature cannot leak
					// into the next except through the shared revocation stores.
					signatureValidity = 1;
					chainHelper.c();
					validator.InternalLogger.Reset();
					qualifiedStatusChecker.E();
					SBPDF.TElPDFSignature signature = dtu.get_Signatures(index);
					currentSignature = signatures.U(index);
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
					// A signature whose handler is not a PAdES handler gets no checks and keeps
					// signatureValidity at 1.
					if (handler != null)
					{
						LoadSignatureInfo(handler);
						bool validateSignature = true;
						bool validateChain = true;
						if (component != null)
						{
							// The two flags go to FireSignatureFound through Di.xx and are read
							// back with Di.xp after the call, so whatever the event leaves in them
							// decides which checks run.
							bool[] validateSignatureRef = Di.xx(validateSignature);
							bool[] validateChainRef = Di.xx(validateChain);
							if (handler.CMS.SignatureCount > 0)
								component.FireSignatureFound(handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, signingCertificate != null, validateSignatureRef, validateChainRef);
							else
								component.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signingCertificate != null, validateSignatureRef, validateChainRef);
							validateSignature = Di.xp(validateSignatureRef);
							validateChain = Di.xp(validateChainRef);
						}
						if (validateSignature)
						{
							PrepareValidator(handler, validator);
							bool signatureValid;
							try
							{
								O(0, "PDFVerifier.BeforeValidateSignature.PdfSignature", (object) signature);
								O(0, "PDFVerifier.BeforeValidateSignature.SecurityHandler", (object) handler);
								// Both the cryptographic check and IsDocumentSigned must pass. If
								// Validate throws, pssUsed and CollectRevocationInfo are skipped
								// and signatureValidity becomes 4.
								signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
								pssUsed = handler.UsePSS;
								CollectRevocationInfo(handler, validator);
								if (signatureValid)
									signatureValidity = 0;
								else
									signatureValidity = 2;
							}
							catch (System.Exception)
							{
								signatureValid = false;
								signatureValidity = 4;
							}
							currentSignature.dtl = signatureValidity;
							if (component != null)
							{
								if (handler.CertIDCount > 0)
									component.FireSignatureValidated(handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, signatureValidity);
								else
									component.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signatureValidity);
							}
							System.DateTime validationTime = SBUtils.__Global.EmptyDateTime();
							// Timestamps are examined only for a valid signature with at least one
							// CMS signature. validationTime stays empty otherwise, and chain
							// validation then falls back to validationMoment, signing time or the
							// current time.
							if (signatureValid && handler.CMS.SignatureCount > 0)
							{
								SBCMS.TElCMSSignature cmsSignature = handler.CMS[0];
								for (int timestampIndex = 0; timestampIndex < cmsSignature.TimestampCount; timestampIndex++)
								{
									obj = timestampCertificate;
									Di.L(ref obj);
									timestampCertificate = (mA) obj;
									// timestampInfo is reset and reused for every timestamp, and
									// lastTimestamp is made to point at it.
									timestampInfo.dh();
									lastTimestamp = timestampInfo;
									SBCMS.TElCMSTimestamp timestamp = cmsSignature.get_Timestamps(timestampIndex);
									if (timestamp != null)
									{
										SBX509.TElX509Certificate tsaCertificate = timestamp.Info.GetSignerCertificate();
										if (tsaCertificate != null)
										{
											timestampCertificate = new mA();
											tsaCertificate.Clone((SBX509.TElX509Certificate) timestampCertificate.at_, true);
										}
										timestampInfo.N(timestamp.Info);
										timestampInfo.w(timestamp.TimestampType);
										bool validateTimestamp = true;
										bool validateTsaChain = true;
										if (component != null)
										{
											bool[] validateTimestampRef = Di.xx(validateTimestamp);
											bool[] validateTsaChainRef = Di.xx(validateTsaChain);
											if (timestamp.Info != null)
												component.FireTimestampFound(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), timestampCertificate != null, validateTimestampRef, validateTsaChainRef);
											else
												component.FireTimestampFound("", Di.w(), Di.w(), timestampCertificate != null, validateTimestampRef, validateTsaChainRef);
											validateTimestamp = Di.xp(validateTimestampRef);
											validateTsaChain = Di.xp(validateTsaChainRef);
											// When the timestamp carries no usable TSA certificate
											// and chainHelper's two certificate counts differ,
											// chainHelper.q runs and the signer is looked up in
											// chainHelper.M() instead. This fallback sits inside
											// the component block, so it runs only when there is a
											// component.
											if (timestampCertificate == null && timestamp.Info != null && chainHelper.M().Count != chainHelper.cc().get_Count())
											{
												chainHelper.q();
												tsaCertificate = timestamp.Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage) chainHelper.M());
												if (tsaCertificate != null)
												{
													timestampCertificate = new mA();
													tsaCertificate.Clone((SBX509.TElX509Certificate) timestampCertificate.at_, false);
												}
											}
										}
										bool timestampValid;
										// D is set to 0, 2 or 4 the same way signatureValidity is.
										// A skipped timestamp counts as invalid, so its TSA chain
										// is not checked.
										if (validateTimestamp)
										{
											try
											{
												timestampValid = timestamp.Validate();
												if (timestampValid)
													timestampInfo.D = 0;
												else
													timestampInfo.D = 2;
											}
											catch (System.Exception)
											{
												timestampValid = false;
												timestampInfo.D = 4;
											}
										}
										else
											timestampValid = false;
										if (timestampValid && validateTsaChain && timestampCertificate != null)
										{
											O(0, "PDFVerifier.BeforeValidateTSACertificate.Validator", (object) validator);
											// This call dereferences timestampCertificate, which
											// the condition above has checked for null.
											validator.Validate((SBX509.TElX509Certificate) timestampCertificate.at_, timestamp.Certificates, false, timestamp.Info.Time, ref timestampValidity, ref timestampReason);
											timestampInfo.bi_ = ZX.A(timestampValidity);
											timestampInfo.Ur(ZX.N(timestampReason));
											if (validator != null)
											{
												timestampInfo.UU(validator.InternalLogger.Log.Text);
												validator.InternalLogger.Reset();
											}
											// Keeps the earliest timestamp time whose TSA chain
											// came out cvOk. It is compared against
											// validationTime, which starts empty for each
											// signature, so the first qualifying time is always
											// taken and DateTimeAfter decides for later ones.
											if (timestampValidity == SBX509.TSBCertificateValidity.cvOk && (SBUtils.__Global.IsEmptyDateTime(validationTime) || SBUtils.__Global.DateTimeAfter(validationTime, timestamp.Info.Time)))
												validationTime = timestamp.Info.Time;
											if (component != null)
											{
												if (timestamp.Info != null)
													component.FireTimestampValidated(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), timestampInfo.dd(), timestampInfo.D, timestampInfo.bi_, timestampInfo.dw());
												else
													component.FireTimestampValidated("", Di.w(), Di.w(), timestampInfo.dd(), timestampInfo.D, timestampInfo.bi_, timestampInfo.dw());
											}
										}
									}
								}
								// currentSignature.k is written only when some timestamp had a
								// cvOk TSA chain.
								if (!SBUtils.__Global.IsEmptyDateTime(validationTime))
									currentSignature.k = validationTime;
							}
							// Time for the chain check: validationMoment when set, else the
							// earliest good timestamp time, else the signature's SigningTime, else
							// the current UTC time. With no validationMoment and good timestamps
							// at 10:00 and 09:00, 09:00 is used.
							if (validateChain && signatureValid)
							{
								if (!SBUtils.__Global.IsEmptyDateTime(validationMoment))
									validationTime = validationMoment;
								else if (SBUtils.__Global.IsEmptyDateTime(validationTime))
								{
									if (!SBUtils.__Global.IsEmptyDateTime(currentSignature.f.SigningTime))
										validationTime = currentSignature.f.SigningTime;
									else
										validationTime = SBUtils.__Global.DateTimeUtcNow();
								}
								int certificateIndex = -1;
								// RSA-SHA1 signatures take the index of the first chain in
								// handler.Certificates. Other types search it by the first CertID,
								// by subject key identifier or by issuer and serial number. No
								// match leaves certificateIndex at -1 and the chain check is
								// skipped.
								if (handler.SignatureType != SBPDFSecurity.TSBPDFPublicKeySignatureType.pstX509RSASHA1)
								{
									SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component) null);
									try
									{
										lookup.Criteria = 0;
										lookup.Options = LookupOptionMatchAll;
										if (handler.get_CertIDs(0).IssuerType == SBPKCS7.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
										{
											lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
											lookup.Criteria = LookupBySubjectKeyIdentifier;
										}
										else
										{
											lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
											lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
											lookup.Criteria = LookupByIssuerAndSerialNumber;
										}
										certificateIndex = handler.Certificates.FindFirst(lookup);
									}
									finally
									{
										obj = lookup;
										Di.L(ref obj);
									}
								}
								else if (handler.Certificates.ChainCount > 0)
									certificateIndex = handler.Certificates.get_Chains(0);
								if (certificateIndex > -1)
								{
									O(0, "PDFVerifier.BeforeValidateChain.SecurityHandler", (object) handler);
									O(0, "PDFVerifier.BeforeValidateChain.Validator", (object) validator);
									validator.Validate(handler.Certificates[certificateIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
									currentSignature.dtm = chainValidity;
									currentSignature.F = chainReason;
									chainHelper.ds(ZX.A(chainValidity));
									chainHelper.dV(ZX.N(chainReason));
									chainHelper.dn(validator.InternalLogger.Log.Text);
									currentSignature.dtn = chainHelper.cb();
									bool canUpgradeLevel;
									// H is raised to 3 only from 1 or 2, only after a cvOk chain,
									// and only when IsRevocationInfoEmbedded finds everything the
									// validator used inside the document.
									if (currentSignature.dtm == SBX509.TSBCertificateValidity.cvOk)
										canUpgradeLevel = currentSignature.H == 1 || currentSignature.H == 2;
									else
										canUpgradeLevel = false;
									if (canUpgradeLevel && IsRevocationInfoEmbedded(validator, handler))
										currentSignature.H = 3;
									if (component != null)
										component.FireChainValidated(handler.Certificates[certificateIndex].SubjectRDN.SaveToDNString(), chainHelper.cf(), chainHelper.cy());
								}
							}
							// The qualified-status check runs whenever the signature check was
							// requested, even after the signature failed. Without a signing
							// certificate it is skipped, and dto takes whatever the checker held
							// after E.
							if (signingCertificate != null)
								CheckQualifiedStatus(signingCertificate.at_);
							currentSignature.dto = qualifiedStatusChecker.N();
						}
						else if (signingCertificate == null)
						{
							signatureValidity = 3;
							currentSignature.dtl = signatureValidity;
						}
					}
					if (signatureValidity != 0)
						allSignaturesValid = false;
				}
			}
			finally
			{
				FinishValidation();
				chainHelper.D().F(validator);
				obj = validator;
				Di.L(ref obj);
				CloseDocument();
			}
		}
		
		/// <summary>
		/// Writes the part of the file covered by the signature at signatureIndex to fileName. The
		/// index goes to get_Signatures unchecked, and the output stream and the document are
		/// released in nested finally blocks whatever happens.
		/// </summary>
		[ fZ("GetSignedVersion") ]
		public void M(int signatureIndex, String fileName)
		{
			OpenDocument();
			try
			{
				T();
				if (component != null)
					component.FireNotification("DocumentLoaded", "");
				if (!dtu.Signed)
					Di.w(26214408, "The file is not signed");
				System.IO.Stream output = fQ.D(fileName);
				try
				{
					SBPDF.TElPDFSignature signature = dtu.get_Signatures(signatureIndex);
					O(0, "PDFVerifier.BeforeGetSignedVersion.PdfSignature", (object) signature);
					signature.GetSignedVersion(output);
				}
				finally
				{
					object obj = output;
					Di.L(ref obj);
				}
			}
			finally
			{
				CloseDocument();
			}
		}
		
		/// <summary>
		/// Maps onto Jt and BB, so it reads and writes the same setting PrepareValidator copies
		/// into ForceCompleteChainValidation.
		/// </summary>
		[ Dv ]
		protected bool a
		{
			get {
				return Jt();
			}
			set {
				BB(value);
			}
		}
		
		[ DX("SignatureValidity") ]
		public int X => JM();
		
		[ DX("ChainValidity") ]
		public int Y => Js();
		
		[ DX("QualifiedStatus") ]
		public int et_ => JO();
		
		/// <summary>
		/// All vXX instances share the single UQ instance created by the static constructor.
		/// </summary>
		public override Dr.Az oB() => vXX.UQ.Instance;
		
		/// <summary>
		/// Compares the size first, and compares the binary content only when sizes match; the
		/// first match ends the search.
		/// </summary>
		private bool ContainsCRL(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl)
		{
			bool found = false;
			for (int index = 0; index < revocationInfo.CRLCount; index++)
			{
				if (revocationInfo[index].CRLSize == crl.CRLSize && SBUtils.__Global.CompareContent(revocationInfo[index].CRLBinary, crl.CRLBinary))
				{
					found = true;
					break;
				}
			}
			return found;
		}
		
		private bool ContainsOCSPResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response)
		{
			bool found = false;
			for (int index = 0; index < revocationInfo.OCSPResponseCount; index++)
			{
				if (response.EqualsToBytes(revocationInfo.get_OCSPResponses(index)))
				{
					found = true;
					break;
				}
			}
			return found;
		}
		
		/// <summary>
		/// Registered type descriptor: oR reports vXX, and C builds a new vXX from the owner and
		/// parameter it is given.
		/// </summary>
		public class UQ : vXc.UU
		{
			internal static readonly vXX.UQ Instance;
			
			public UQ()
			{
			}
			
			public override System.Type oR() => typeof(vXX);
			
			static UQ() => Instance = new vXX.UQ();
			
			public override object C(object d, object n) => new vXX(d, n);
		}
	}
}
