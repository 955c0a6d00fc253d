/*
 * Verifies every signature in a PDF document and keeps the outcome of each in fields that the
 * public getters and exposed properties return. Verify (bc) opens the document and builds one
 * ThePDFSignature entry per signature. It then walks the signatures in order, for those with an
 * advanced public-key handler. For each it loads the signer and timestamp data, prepares the
 * shared certificate validator, validates the signature, its timestamps and its chain, then checks
 * qualified status. An optional event listener is told of each step and can turn off signature,
 * chain or timestamp validation through one-element bool arrays. GetSignedVersion reuses the same
 * open and close path to write one signed revision to a file.
 */
namespace sbx200m
{
#pragma warning disable
	using System;
	using System.IO;
	using System.ComponentModel;
	
	/// <summary>
	/// Verifier component. Settings held in the TagData state are reached through paired getter and
	/// setter methods and through the Wh and R configuration hooks; per-signature results are kept
	/// in the fields below.
	/// </summary>
	[InternalImpl("PDFVerifier", 2051, "")]
	public class PDFVerifier : PDFVerifierBase
	{
		/// <summary>
		/// Set only when the constructing component implements PDFVerifierEventListener; while it
		/// is null, every Fire call in this class is skipped and the default decisions (validate
		/// everything) stand.
		/// </summary>
		protected PDFVerifierEventListener eventListener;
		/// <summary>
		/// Most settings getters and setters forward here, and PrepareValidation copies its flags
		/// onto each security handler before validation.
		/// </summary>
		protected TagData state;
		/// <summary>
		/// Stays at the empty date unless set through c; when set, it becomes
		/// handler.ValidationMoment and takes precedence over timestamp and signing times as the
		/// chain validation moment.
		/// </summary>
		protected System.DateTime validationTime;
		/// <summary>
		/// Overwritten from handler.UsePSS after each successful Validate call, so after Verify it
		/// reflects the last signature that got that far; readable only through the "PSSUsed"
		/// configuration key.
		/// </summary>
		protected bool pssUsed;
		protected PDFSignatures signatures;
		/// <summary>
		/// Points into signatures at the entry being processed; null before Verify runs and after
		/// MS, which is why bn, bh and bf return defaults when it is null.
		/// </summary>
		protected ThePDFSignature currentSignature;
		/// <summary>
		/// Codes set by Verify: 1 on entry to each signature and for signatures not processed, 0
		/// valid, 2 invalid, 3 not validated with no signer certificate, 4 validation threw.
		/// </summary>
		protected int signatureValidity;
		/// <summary>
		/// False until Verify sets it true, then cleared by any signature that ends with a non-zero
		/// validity code.
		/// </summary>
		protected bool allSignaturesValid;
		protected CertID signingCertificate;
		/// <summary>
		/// Filled by LoadSignatureInfo from the handler certificates and the DSS certificates, and
		/// extended by CollectRevocationInfo with the revocation-info certificates.
		/// </summary>
		protected ByteArray certificates;
		/// <summary>
		/// Holds one CertificateRevocationList per DSS CRL of the current signature; cleared at
		/// each LoadSignatureInfo call.
		/// </summary>
		protected CertIDArray crls;
		/// <summary>
		/// Holds one OCSPResponse per DSS OCSP entry of the current signature that loads without an
		/// exception.
		/// </summary>
		protected CRLArray ocspResponses;
		/// <summary>
		/// TSA certificate of the timestamp handled most recently, or not set when the timestamp
		/// carried none.
		/// </summary>
		protected CertID timestampCertificate;
		/// <summary>
		/// The single timestamp info object reused for every timestamp; currentTimestampInfo either
		/// points to it or is null.
		/// </summary>
		protected TheTimestampInfo timestampInfo;
		protected TheTimestampInfo currentTimestampInfo;
		/// <summary>
		/// CollectRevocationInfo adds to these two stores and nothing in this class clears them, so
		/// data embedded with one signature is given to the validator by PrepareValidation for each
		/// later signature.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage knownCertificates;
		protected SBCRLStorage.TElMemoryCRLStorage knownCRLs;
		protected string customData;
		/// <summary>
		/// Reset at the start of each signature and by CheckQualifiedStatus; its o() result is what
		/// bI and the QualifiedStatus property report.
		/// </summary>
		protected ValidationCManager qualifiedManager;

		/// <summary>
		/// Must run before any access to drq; Verify and GetSignedVersion call it first and call
		/// CloseDocument in their finally blocks.
		/// </summary>
		protected void OpenDocument()
		{
			PDFVerifier self = this;
			base.P();
			// A new document object is created on every open, so nothing from an earlier run's
			// document carries over.
			drq = new SBPDF.TElPDFDocument();
			try
			{
				drq.DecryptionMode = 2;
				drq.OwnActivatedSecurityHandlers = true;
				// Decryption info requests go to the base class handler c, and temporary streams
				// for both the document and its underlying PDF file come from m.
				drq.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((PDFVerifierBase)self).c);
				drq.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(m);
				drq.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(m);
                self.E(0, "PDFVerifier.BeforeOpenDocument.PDFDocument", drq);
				drq.Open(drr);
                self.E(0, "PDFVerifier.AfterOpenDocument.PDFDocument", drq);
			}
			catch (System.Exception ex)
			{
				object tmpObject = drq;
				lj.MY(ref tmpObject);
				drq = (SBPDF.TElPDFDocument)tmpObject;
				tmpObject = dsn;
				lj.MY(ref tmpObject);
				dsn = (SBCustomCertStorage.TElCustomCertStorage)tmpObject;
				base.N();
                el.c(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// The release steps sit in finally so they run even when Close throws.
		/// </summary>
		protected void CloseDocument()
		{
			PDFVerifier self = this;
			try
			{
				drq.Close(false);
			}
			finally
			{
				object tmpObject = drq;
				lj.MY(ref tmpObject);
				drq = (SBPDF.TElPDFDocument)tmpObject;
				tmpObject = dsn;
				lj.MY(ref tmpObject);
				dsn = (SBCustomCertStorage.TElCustomCertStorage)tmpObject;
				base.N();
				base.v();
			}
		}
		
		/// <summary>
		/// Loads the descriptive data of one signature into the current entry and result fields; it
		/// runs before any validation, so these fields are filled even for signatures the listener
		/// chooses not to validate.
		/// </summary>
		protected void LoadSignatureInfo(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			object tmpObject = signingCertificate;
			lj.MY(ref tmpObject);
			signingCertificate = (CertID)tmpObject;
			if (handler.GetSignerCertificate() != null)
			{
				signingCertificate = new CertID();
				handler.GetSignerCertificate().Clone((SBX509.TElX509Certificate)signingCertificate.L, true);
				// Only runs when the handler exposes a signer certificate; otherwise
				// currentSignature.T is left as set when the entry was built.
				currentSignature.T = signingCertificate.Mw();
			}
			tmpObject = timestampCertificate;
			lj.MY(ref tmpObject);
			timestampCertificate = (CertID)tmpObject;
			timestampInfo.gg();
			// Cleared here so no timestamp info from a previous signature is visible until
			// Verify's timestamp loop sets it again.
			currentTimestampInfo = null;
			SBX509.TElX509Certificate tsaCertificate;
			if (handler.CMS.SignatureCount > 0)
			{
				// Only the first timestamp of the first CMS signature is looked at here; Verify's
				// loop later walks every timestamp.
				if (handler.CMS[0].TimestampCount > 0 && handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate() != null)
				{
					tsaCertificate = handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate();
					if (tsaCertificate != null)
					{
						timestampCertificate = new CertID();
						tsaCertificate.Clone((SBX509.TElX509Certificate)timestampCertificate.L, true);
					}
				}
				// True whenever the first CMS signature has any timestamp, even if no TSA
				// certificate was found for it.
				currentSignature.G = handler.CMS[0].TimestampCount > 0;
			}
			else
				currentSignature.G = false;
			currentSignature.drj = Alg.Dp(handler.HashAlgorithm);
			CertificateListHelper.I(handler.Certificates, certificates, true);
			CertificateListHelper.I(handler.DSSRevocationInfo.Certificates, certificates, false);
			crls.Clear();
			// Loop form used throughout: last becomes count - 1, is bumped to count, and the
			// do-while runs for indices 0..count-1. With count 3 it visits 0, 1, 2; with count 0
			// the if skips it.
			int last = handler.DSSRevocationInfo.CRLCount - 1;
			int index = 0;
			CertificateRevocationList crl;
			if (index <= last)
			{
				last++;
				do 
				{
					crl = new CertificateRevocationList();
					try
					{
						((SBCRL.TElCertificateRevocationList)crl.ai_).Assign(handler.DSSRevocationInfo[index]);
					}
					catch (System.Exception)
					{
						tmpObject = crl;
						lj.MY(ref tmpObject);
						crl = (CertificateRevocationList)tmpObject;
						throw;
					}
					crls.d(crl);
					index++;
				}
				while (index != last);
			}
			ocspResponses.Clear();
			// One parser object is reloaded for each entry, and its state is handed to a fresh
			// OCSPResponse through Assign before the next Load.
			SBOCSPClient.TElOCSPResponse ocspResponse = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do 
					{
						try
						{
							// A null entry is loaded with length 0 instead of reading Length from
							// null.
							ocspResponse.Load(handler.DSSRevocationInfo.get_OCSPResponses(index), 0, (handler.DSSRevocationInfo.get_OCSPResponses(index) != null ? handler.DSSRevocationInfo.get_OCSPResponses(index).Length : 0));
							OCSPResponse response = new OCSPResponse();
							try
							{
								response.q.Assign(ocspResponse);
							}
							catch (System.Exception)
							{
								tmpObject = response;
								lj.MY(ref tmpObject);
								response = (OCSPResponse)tmpObject;
								throw;
							}
							ocspResponses.d(response);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				tmpObject = ocspResponse;
				lj.MY(ref tmpObject);
				ocspResponse = (SBOCSPClient.TElOCSPResponse)tmpObject;
			}
		}
		
		/// <summary>
		/// Called after a signature's Validate succeeds; certificates and CRLs go into the
		/// long-lived known stores, while OCSP responses go only to the validator, whose list
		/// PrepareValidation clears before the next signature.
		/// </summary>
		protected void CollectRevocationInfo(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			CertificateListHelper.I(handler.RevocationInfo.Certificates, certificates, false);
			// Both the revocation-info and DSS certificates go to knownCertificates; only
			// revocation-info certificates are added to the certificates list here, because
			// LoadSignatureInfo already added the DSS ones.
			handler.RevocationInfo.Certificates.ExportTo(knownCertificates);
			handler.DSSRevocationInfo.Certificates.ExportTo(knownCertificates);
			int last = handler.RevocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do 
				{
					knownCRLs.Add(handler.RevocationInfo[index]);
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
					knownCRLs.Add(handler.DSSRevocationInfo[index]);
					index++;
				}
				while (index != last);
			}
			SBOCSPClient.TElOCSPResponse ocspResponse = new SBOCSPClient.TElOCSPResponse();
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
							// Failed loads of individual OCSP entries are ignored, as in
							// LoadSignatureInfo.
							ocspResponse.Load(handler.RevocationInfo.get_OCSPResponses(index), 0, (handler.RevocationInfo.get_OCSPResponses(index) != null ? handler.RevocationInfo.get_OCSPResponses(index).Length : 0));
							validator.AddKnownOCSPResponses(ocspResponse);
						}
						catch (System.Exception)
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
							ocspResponse.Load(handler.DSSRevocationInfo.get_OCSPResponses(index), 0, (handler.DSSRevocationInfo.get_OCSPResponses(index) != null ? handler.DSSRevocationInfo.get_OCSPResponses(index).Length : 0));
							validator.AddKnownOCSPResponses(ocspResponse);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object tmpObject = ocspResponse;
				lj.MY(ref tmpObject);
				ocspResponse = (SBOCSPClient.TElOCSPResponse)tmpObject;
			}
		}
		
		/// <summary>
		/// Resets and refills the shared validator for one signature; it must run before
		/// pdfSignature.Validate, because the handler flags and known data it sets up are in place
		/// only after this call.
		/// </summary>
		protected void PrepareValidation(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			handler.ForceCompleteChainValidation = state.Sp();
			handler.IgnoreChainValidationErrors = state.SI();
			handler.OfflineMode = state.Sj();
			handler.DeepValidation = false;
			// The validation moment is only forced when the user set one; with the empty date the
			// handler keeps its own.
			if (validationTime != SBUtils.__Global.EmptyDateTime())
				handler.ValidationMoment = validationTime;
			state.y();
			// All trusted, blocked and known lists are cleared before anything is added, so the
			// only data left from earlier signatures is what comes back in from knownCertificates
			// and knownCRLs at the end.
			validator.ClearTrustedCertificates();
			validator.ClearBlockedCertificates();
			validator.ClearKnownCertificates();
			validator.ClearKnownCRLs();
			validator.ClearKnownOCSPResponses();
			state.w(validator);
			validator.AddKnownCertificates(handler.Certificates);
			// CRLs from both the signature's revocation info and the DSS are collected into
			// state.Sf() and then added to the validator in one call.
			int last = handler.RevocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do 
				{
					state.Sf().Add(handler.RevocationInfo[index]);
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
					state.Sf().Add(handler.DSSRevocationInfo[index]);
					index++;
				}
				while (index != last);
			}
			validator.AddKnownCRLs(state.Sf());
			SBOCSPClient.TElOCSPResponse ocspResponse = new SBOCSPClient.TElOCSPResponse();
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
							ocspResponse.Load(handler.RevocationInfo.get_OCSPResponses(index), 0, (handler.RevocationInfo.get_OCSPResponses(index) != null ? handler.RevocationInfo.get_OCSPResponses(index).Length : 0));
							validator.AddKnownOCSPResponses(ocspResponse);
						}
						catch (System.Exception)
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
							ocspResponse.Load(handler.DSSRevocationInfo.get_OCSPResponses(index), 0, (handler.DSSRevocationInfo.get_OCSPResponses(index) != null ? handler.DSSRevocationInfo.get_OCSPResponses(index).Length : 0));
							validator.AddKnownOCSPResponses(ocspResponse);
						}
						catch (System.Exception)
						{
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object tmpObject = ocspResponse;
				lj.MY(ref tmpObject);
				ocspResponse = (SBOCSPClient.TElOCSPResponse)tmpObject;
			}
			// Data gathered by CollectRevocationInfo for earlier signatures is added last.
			validator.AddKnownCertificates(knownCertificates);
			validator.AddKnownCRLs(knownCRLs);
		}
		
		protected void ReleaseValidationState()
		{
			state.MZ();
		}
		
		/// <summary>
		/// Computes the qualified status of a certificate into qualifiedManager; a null certificate
		/// only records a(1) and makes no network or validator setup.
		/// </summary>
		protected void CheckQualifiedStatus(SBX509.TElX509Certificate certificate)
		{
			qualifiedManager.I();
			if (certificate == null)
			{
				qualifiedManager.a(1);
				return;
			}
			qualifiedManager.a(0);
			SBHTTPSClient.TElHTTPSClient client;
			// The HTTPS client and the validator are created only when qualifiedManager.g() and
			// H() return true; otherwise null is passed to qualifiedManager.j.
			if (qualifiedManager.g())
				client = new SBHTTPSClient.TElHTTPSClient();
			else
				client = null;
			SBCertValidator.TElX509CertificateValidator validator;
			if (qualifiedManager.H())
				validator = new SBCertValidator.TElX509CertificateValidator();
			else
				validator = null;
			try
			{
				if (client != null)
				{
					Wj(client);
					state.w().Fn();
					state.N(client);
					state.f(client);
					// The client's own certificate checks are switched off; TLS server validation
					// reaches the listener through the OnTLSCertValidate delegate installed in the
					// constructor.
					client.AutoValidateCertificates = false;
					state.x(true);
				}
				if (validator != null)
				{
					state.Sh().c(validator);
					state.w(validator);
					validator.LookupCRLByNameIfDPNotPresent = true;
				}
				qualifiedManager.j(certificate, client, validator, validationTime);
			}
			finally
			{
				// state.x(false) runs even when no client was created, undoing the state.x(true)
				// set above; the validator is unregistered before it is released.
				state.x(false);
				object tmpObject;
				if (validator != null)
				{
					state.Sh().U(validator);
					tmpObject = validator;
					lj.MY(ref tmpObject);
					validator = (SBCertValidator.TElX509CertificateValidator)tmpObject;
				}
				tmpObject = client;
				lj.MY(ref tmpObject);
				client = (SBHTTPSClient.TElHTTPSClient)tmpObject;
			}
		}
		
		/// <summary>
		/// Returns true only when every certificate, CRL and OCSP response the validator used is
		/// found in the signature's revocation info or DSS; the first one missing returns false,
		/// and empty used lists give true.
		/// </summary>
		protected bool AllValidationDataEmbedded(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			PDFVerifier self = this;
			bool complete = false;
			int last = validator.UsedCertificates.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do 
				{
					// Certificates match by IndexOf in either store, CRLs by size and binary
					// content (ContainsCRL), OCSP responses by raw bytes (ContainsOCSPResponse).
					if (handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0 && handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0)
						return complete;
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
					if (!self.ContainsCRL(handler.RevocationInfo, validator.UsedCRLs[index]) && !self.ContainsCRL(handler.DSSRevocationInfo, validator.UsedCRLs[index]))
						return complete;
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
					if (!self.ContainsOCSPResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse) && !self.ContainsOCSPResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse))
						return complete;
					index++;
				}
				while (index != last);
			}
			return true;
		}
		
		/// <summary>
		/// Installed as the TLS certificate callback through state.K in the constructor; the
		/// listener writes its decision into accept.
		/// </summary>
		protected void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (eventListener != null)
				eventListener.FireTLSCertValidate(serverHost, serverIP, accept);
		}
		
		protected override void Mk(bool[] cancel)
		{
			if (eventListener != null)
				eventListener.FireDecryptionInfoNeeded(cancel);
		}
		
		protected override void C(string issuerRDN, byte[] serialNumber, byte[] subjectKeyIdentifier, bool certFound)
		{
			if (eventListener != null)
				eventListener.FireRecipientFound(issuerRDN, serialNumber, subjectKeyIdentifier, certFound);
		}

		/// <summary>
		/// validationTime is exposed as text through lj.MG and set from text through lj.MO.
		/// </summary>
		public string T()
		{
			return lj.MG(validationTime);
		}

		public void c(string value)
		{
			validationTime = lj.MO(value);
		}

		public bool E()
		{
			return state.Sj();
		}
		
		public void E(bool value)
		{
			state.L(value);
		}
		
		public int v()
		{
			return state.SV();
		}
		
		public void f(int value)
		{
			state.y(value);
		}
		
		public bool P()
		{
			return state.SI();
		}
		
		public void w(bool value)
		{
			state.VJ(value);
		}
		
		public ByteArray I()
		{
			return state.SD();
		}
		
		public void L(ByteArray value)
		{
			state.I(value);
		}
		
		public ByteArray U()
		{
			return state.Sk();
		}
		
		public void g(ByteArray value)
		{
			state.s(value);
		}
		
		public ByteArray r()
		{
			return state.Sy();
		}
		
		public void s(ByteArray value)
		{
			state.T(value);
		}
		
		public CertIDArray m()
		{
			return state.SR();
		}
		
		public void J(CertIDArray value)
		{
			state.b(value);
		}
		
		public CRLArray c()
		{
			return state.Sn();
		}
		
		public void I(CRLArray value)
		{
			state.H(value);
		}
		
		public PDFSignatures bq()
		{
			return signatures;
		}
		
		public ThePDFSignature bb()
		{
			return currentSignature;
		}
		
		public CertID bA()
		{
			return timestampCertificate;
		}
		
		public TheTimestampInfo bO()
		{
			return currentTimestampInfo;
		}
		
		public int bW()
		{
			return signatureValidity;
		}
		
		public bool bl()
		{
			return allSignaturesValid;
		}
		
		public string bk()
		{
			return state.SG();
		}
		
		/// <summary>
		/// bn, bh and bf fall back to an empty string or false when no signature has been
		/// processed.
		/// </summary>
		public string bn()
		{
			if (currentSignature != null)
				return currentSignature.Fd();
			else
				return "";
		}
		
		public string bh()
		{
			if (currentSignature != null)
				return currentSignature.sX();
			else
				return "";
		}
		
		public bool bf()
		{
			if (currentSignature != null)
				return currentSignature.sA();
			else
				return false;
		}
		
		public int bT()
		{
			return state.SM();
		}
				
		public int bG()
		{
			return state.So();
		}
		
		public CertID bY()
		{
			return signingCertificate;
		}
		
		public ByteArray bS()
		{
			return certificates;
		}
		
		public CertIDArray bE()
		{
			return crls;
		}
		
		public CRLArray bv()
		{
			return ocspResponses;
		}

		public bool bP()
		{
			return state.Sp();
		}

		public void K(bool value)
		{
			state.VQ(value);
		}
		
		/// <summary>
		/// qualifiedManager is reset per signature, so after Verify this reports the status of the
		/// last signature processed.
		/// </summary>
		public int bI()
		{
			return qualifiedManager.o();
		}
		
		public LogRecord bj()
		{
			return state.SB();
		}
		
		public RevocationResultList bU()
		{
			return state.Sl();
		}
		
		public TSLPropertyList br()
		{
			return state.SU();
		}
		
		public ByteArray bm()
		{
			return state.P();
		}
		
		public void dN(ByteArray value)
		{
			state.E(value);
		}
		
		public ByteArray bX()
		{
			return state.r();
		}
		
		public string bD()
		{
			return customData;
		}
		
		public void dd(string value)
		{
			customData = value;
		}
		
		/// <summary>
		/// Configuration getter. Names known to state are checked first, so they take precedence
		/// over any key handled below; unknown names go to the base class.
		/// </summary>
		protected override string Wh(string name)
		{
			int index = 0;
			string suffix = null;
			if (state.WV(name))
				return state.We(name);
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
				return MG().WZ(state.SI());
			else if (SBStrUtils.__Global.StringEquals(name, "PSSUsed", true))
				return MG().WZ(pssUsed);
			else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
				return MG().WZ(qualifiedManager.m());
			else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
				return MG().WZ(qualifiedManager.s());
			else if (ZR.y(name))
				return qualifiedManager.m(name);
			else if (SBStrUtils.__Global.StringEquals(name, "SigCMS", true))
				if (currentSignature != null)
					return MG().WZ(currentSignature.r);
				else
					return "";
			else if (SBStrUtils.__Global.StringStartsWith(name, "SigCMS[", true))
			{
				ConfigIndexHelper.a(name, signatures.get_Count(), ref index, ref suffix);
				return MG().WZ(signatures.U(index).r);
			}
			else
				return base.Wh(name);
		}
		
		/// <summary>
		/// Configuration setter; "PSSUsed" and the "SigCMS" keys have no branch here, so setting
		/// them falls through to the base class.
		/// </summary>
		protected override void R(string name, string value)
		{
			if (state.WV(name))
				state.WM(name, value);
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
				state.VJ(MG().J(value, state.SI()));
			else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
				qualifiedManager.x(MG().J(value, true));
			else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
				qualifiedManager.y(MG().d(value));
			else
				base.R(name, value);
		}
		
		/// <summary>
		/// Result fields start in the not-yet-verified state: validity 1, allSignaturesValid false,
		/// no current signature or certificates.
		/// </summary>
		public PDFVerifier(object component, object mObject) : base(component, mObject)
		{
			if (component is PDFVerifierEventListener)
				eventListener = (PDFVerifierEventListener)component;
			ConfigIndexHelper.v();
			state = new TagData();
			// Connects TLS certificate checks inside the state to this class's listener
			// forwarding.
			state.K(new RF(OnTLSCertValidate));
			validationTime = SBUtils.__Global.EmptyDateTime();
			pssUsed = false;
			signatures = new PDFSignatures();
			signatureValidity = 1;
			allSignaturesValid = false;
			currentSignature = null;
			signingCertificate = null;
			certificates = new ByteArray();
			crls = new CertIDArray();
			ocspResponses = new CRLArray();
			timestampCertificate = null;
			timestampInfo = new TheTimestampInfo();
			currentTimestampInfo = null;
			customData = "";
			qualifiedManager = new ValidationCManager();
			knownCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			knownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            Zh.d().K();
		}
		
		/// <summary>
		/// Passes each owned object through lj.MY before base.MS; currentSignature and
		/// currentTimestampInfo are only nulled because they point into signatures and
		/// timestampInfo.
		/// </summary>
		public override void MS()
		{
			object tmpObject = timestampInfo;
			lj.MY(ref tmpObject);
			timestampInfo = (TheTimestampInfo)tmpObject;
			tmpObject = signatures;
			lj.MY(ref tmpObject);
			signatures = (PDFSignatures)tmpObject;
			tmpObject = signingCertificate;
			lj.MY(ref tmpObject);
			signingCertificate = (CertID)tmpObject;
			tmpObject = certificates;
			lj.MY(ref tmpObject);
			certificates = (ByteArray)tmpObject;
			tmpObject = crls;
			lj.MY(ref tmpObject);
			crls = (CertIDArray)tmpObject;
			tmpObject = ocspResponses;
			lj.MY(ref tmpObject);
			ocspResponses = (CRLArray)tmpObject;
			tmpObject = timestampCertificate;
			lj.MY(ref tmpObject);
			timestampCertificate = (CertID)tmpObject;
			tmpObject = qualifiedManager;
			lj.MY(ref tmpObject);
			qualifiedManager = (ValidationCManager)tmpObject;
			tmpObject = knownCertificates;
			lj.MY(ref tmpObject);
			knownCertificates = (SBCustomCertStorage.TElMemoryCertStorage)tmpObject;
			tmpObject = knownCRLs;
			lj.MY(ref tmpObject);
			knownCRLs = (SBCRLStorage.TElMemoryCRLStorage)tmpObject;
			currentTimestampInfo = null;
			currentSignature = null;
			tmpObject = state;
			lj.MY(ref tmpObject);
			state = (TagData)tmpObject;
			base.MS();
		}
		
		[InternalMethod("Verify")]
		public void bc()
		{
			PDFVerifier self = this;
			// tsaValidity, chainValidity and their reasons are ref outputs of validator.Validate
			// and are read only after a Validate call has written them.
			SBX509.TSBCertificateValidity validity;
			validity = SBX509.TSBCertificateValidity.cvOk;
			SBX509.TSBCertificateValidity tsaValidity = validity;
			validity = SBX509.TSBCertificateValidity.cvOk;
			SBX509.TSBCertificateValidity chainValidity = validity;
			int chainReason = 0;
			int tsaReason = 0;
			drx = lj.g();
			// Opening happens before the try, so the finally below, which closes the document, is
			// only reached once OpenDocument has returned.
			self.OpenDocument();
			allSignaturesValid = true;
			// One validator serves every signature and timestamp; PrepareValidation and the
			// InternalLogger resets keep one signature's data and log from mixing with the next.
			SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				self.J();
				if (eventListener != null)
					eventListener.FireNotification("DocumentLoaded", "");
				if (!drq.Signed)
					lj.H(26214408, "The file is not signed");
				state.Sh().c(validator);
				currentSignature = null;
				signatures.Clear();
				// All entries are built first, so signatures holds one entry per document
				// signature before any validation starts, and the "SigCMS[n]" key can index any of
				// them.
				int last = drq.SignatureCount - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do 
					{
						ThePDFSignature signatureInfo = new ThePDFSignature();
						try
						{
							signatureInfo.N(drq.get_Signatures(index));
						}
						catch (System.Exception)
						{
							object tmpObject = signatureInfo;
							lj.MY(ref tmpObject);
							signatureInfo = (ThePDFSignature)tmpObject;
							throw;
						}
						signatures.d(signatureInfo);
						index++;
					}
					while (index != last);
				}
				last = drq.SignatureCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do 
					{
						// Per-signature reset: validity back to 1, validator log cleared,
						// qualified status cleared.
						signatureValidity = 1;
						state.f();
						validator.InternalLogger.Reset();
						qualifiedManager.I();
						SBPDF.TElPDFSignature pdfSignature = drq.get_Signatures(index);
						currentSignature = signatures.U(index);
						// A signature whose handler is not the advanced public-key handler is left
						// untouched and keeps validity 1, which makes allSignaturesValid false.
						if (pdfSignature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
						{
							SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (pdfSignature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler);
							self.LoadSignatureInfo(handler);
							bool validateSignature = true;
							bool validateChain = true;
							if (eventListener != null)
							{
								// The listener gets one-element arrays and may set either flag to
								// false to skip signature validation or chain validation.
								bool[] validateSignatureArg = lj.Mu(validateSignature);
								bool[] validateChainArg = lj.Mu(validateChain);
								if (handler.CMS.SignatureCount > 0)
									eventListener.FireSignatureFound(handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, signingCertificate != null, validateSignatureArg, validateChainArg);
								else
									eventListener.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signingCertificate != null, validateSignatureArg, validateChainArg);
								validateSignature = lj.MV(validateSignatureArg);
								validateChain = lj.MV(validateChainArg);
							}
							// When signature validation is skipped, validity becomes 3 only if no
							// signer certificate was found; otherwise it stays 1. Both count as
							// not valid.
							if (validateSignature)
							{
								self.PrepareValidation(handler, validator);
								bool signatureValid;
								try
								{
									self.E(0, "PDFVerifier.BeforeValidateSignature.PdfSignature", pdfSignature);
									self.E(0, "PDFVerifier.BeforeValidateSignature.SecurityHandler", handler);
									// A signature is valid only when Validate(true) passes and
									// IsDocumentSigned also returns true.
									signatureValid = pdfSignature.Validate(true) && pdfSignature.IsDocumentSigned();
									pssUsed = handler.UsePSS;
									self.CollectRevocationInfo(handler, validator);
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
								currentSignature.v = signatureValidity;
								if (eventListener != null)
									if (handler.CertIDCount > 0)
										eventListener.FireSignatureValidated(handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, signatureValidity);
									else
										eventListener.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signatureValidity);
								System.DateTime validationMoment = SBUtils.__Global.EmptyDateTime();
								// Timestamps are examined only for a valid signature with at least
								// one CMS signature, and only the first CMS signature's
								// timestamps.
								if (signatureValid && handler.CMS.SignatureCount > 0)
								{
									SBCMS.TElCMSSignature cmsSignature = handler.CMS[0];
									int lastTimestamp = cmsSignature.TimestampCount - 1;
									int timestampIndex = 0;
									if (timestampIndex <= lastTimestamp)
									{
										lastTimestamp++;
										do 
										{
											// Each timestamp starts from a cleared TSA certificate
											// and cleared info; currentTimestampInfo stays
											// pointing at the last one after the loop.
											object tmpObject = timestampCertificate;
											lj.MY(ref tmpObject);
											timestampCertificate = (CertID)tmpObject;
											timestampInfo.gg();
											currentTimestampInfo = timestampInfo;
											SBCMS.TElCMSTimestamp timestamp = cmsSignature.get_Timestamps(timestampIndex);
											if (timestamp != null)
											{
												SBX509.TElX509Certificate certificate = timestamp.Info.GetSignerCertificate();
												if (certificate != null)
												{
													timestampCertificate = new CertID();
													certificate.Clone((SBX509.TElX509Certificate)timestampCertificate.L, true);
												}
												timestampInfo.K(timestamp.Info);
												timestampInfo.E(timestamp.TimestampType);
												bool validateTimestamp = true;
												bool validateTsaChain = true;
												if (eventListener != null)
												{
													bool[] validateTimestampArg = lj.Mu(validateTimestamp);
													bool[] validateTsaChainArg = lj.Mu(validateTsaChain);
													if (timestamp.Info != null)
														eventListener.FireTimestampFound(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), timestampCertificate != null, validateTimestampArg, validateTsaChainArg);
													else
														eventListener.FireTimestampFound("", lj.g(), lj.g(), timestampCertificate != null, validateTimestampArg, validateTsaChainArg);
													validateTimestamp = lj.MV(validateTimestampArg);
													validateTsaChain = lj.MV(validateTsaChainArg);
													// Inside the listener branch only: when the
													// timestamp embedded no TSA certificate, it is
													// looked up again in the storage returned by
													// state.z() after state.I().
													if (timestampCertificate == null && timestamp.Info != null && state.z().Count != state.Sk().get_Count())
													{
														state.I();
														certificate = timestamp.Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)state.z());
														if (certificate != null)
														{
															timestampCertificate = new CertID();
															certificate.Clone((SBX509.TElX509Certificate)timestampCertificate.L, false);
														}
													}
												}
												bool timestampValid;
												// A timestamp the listener skipped counts as not
												// valid, and bd_ keeps the value left by the gg
												// reset.
												if (validateTimestamp)
												{
													try
													{
														timestampValid = timestamp.Validate();
														if (timestampValid)
															timestampInfo.bd_ = 0;
														else
															timestampInfo.bd_ = 2;
													}
													catch (System.Exception)
													{
														timestampValid = false;
														timestampInfo.bd_ = 4;
													}
												}
												else
													timestampValid = false;
												// The TSA chain is checked only for a timestamp that
												// validated and whose TSA certificate is known. This
												// path dereferences timestampCertificate and
												// timestamp.Info, so both must be set here.
												if (timestampValid && validateTsaChain && timestampCertificate != null)
												{
													self.E(0, "PDFVerifier.BeforeValidateTSACertificate.Validator", validator);
													validator.Validate((SBX509.TElX509Certificate)timestampCertificate.L, timestamp.Certificates, false, timestamp.Info.Time, ref tsaValidity, ref tsaReason);
													// TSA chain results are stored on timestampInfo, and
													// the validator log is taken and reset so it does
													// not mix with the later chain log.
													timestampInfo.h = Alg.Mt(tsaValidity);
													timestampInfo.qM(Alg.Mk(tsaReason));
													if (validator != null)
													{
														timestampInfo.qR(validator.InternalLogger.Log.Text);
														validator.InternalLogger.Reset();
													}
													// validationMoment starts empty, so the first
													// timestamp whose TSA chain is cvOk always sets it
													// (an empty date is replaced directly), and each
													// later one replaces
													// it only if it is earlier. Example: timestamps at
													// 10:00 and 09:00, both cvOk, leave validationMoment
													// at 09:00.
													if (tsaValidity == SBX509.TSBCertificateValidity.cvOk && (SBUtils.__Global.IsEmptyDateTime(validationMoment) || SBUtils.__Global.DateTimeAfter(validationMoment, timestamp.Info.Time)))
														validationMoment = timestamp.Info.Time;
													if (eventListener != null)
														if (timestamp.Info != null)
															eventListener.FireTimestampValidated(timestamp.Info.GetSignerIssuerRDN(), timestamp.Info.GetSignerSerialNumber(), timestamp.Info.GetSignerSubjectKeyIdentifier(), timestampInfo.gm(), timestampInfo.bd_, timestampInfo.h, timestampInfo.gC());
														else
															eventListener.FireTimestampValidated("", lj.g(), lj.g(), timestampInfo.gm(), timestampInfo.bd_, timestampInfo.h, timestampInfo.gC());
												}
											}
											timestampIndex++;
										}
										while (timestampIndex != lastTimestamp);
									}
									// Only a timestamp with a cvOk TSA chain sets the signature's
									// validation moment.
									if (!SBUtils.__Global.IsEmptyDateTime(validationMoment))
										currentSignature.m = validationMoment;
								}
								// Chain moment precedence: validationTime if set, else the
								// earliest cvOk timestamp time, else the signing time, else the
								// current UTC time. Example: no validationTime, no timestamp
								// passed, signing time empty, so UtcNow is used.
								if (validateChain && signatureValid)
								{
									if (!SBUtils.__Global.IsEmptyDateTime(validationTime))
										validationMoment = validationTime;
									else if (SBUtils.__Global.IsEmptyDateTime(validationMoment))
										if (!SBUtils.__Global.IsEmptyDateTime(currentSignature.drg.SigningTime))
											validationMoment = currentSignature.drg.SigningTime;
										else
											validationMoment = SBUtils.__Global.DateTimeUtcNow();
									int certIndex = -1;
									// For a non-zero SignatureType the signer is found through the
									// first CertID: by subject key identifier (criteria 128) when
									// IssuerType is 1, otherwise by issuer and serial (criteria
									// 1025).
									if (handler.SignatureType != 0)
									{
										SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component)null);
										try
										{
											lookup.Criteria = 0;
											lookup.Options = 2;
											if ((int)handler.get_CertIDs(0).IssuerType == 1)
											{
												lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
												lookup.Criteria = 128;
											}
											else
											{
												lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
												lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
												lookup.Criteria = 1025;
											}
											certIndex = handler.Certificates.FindFirst(lookup);
										}
										finally
										{
											object tmpObject = lookup;
											lj.MY(ref tmpObject);
											lookup = (SBCustomCertStorage.TElCertificateLookup)tmpObject;
										}
									}
									else if (handler.Certificates.ChainCount > 0)
										certIndex = handler.Certificates.get_Chains(0);
									// When no signer certificate index was found, the chain is not
									// validated and the entry's chain fields are not written.
									if (certIndex > -1)
									{
										self.E(0, "PDFVerifier.BeforeValidateChain.SecurityHandler", handler);
										self.E(0, "PDFVerifier.BeforeValidateChain.Validator", validator);
										// No extra storage is passed; the validator works from the
										// known certificates, CRLs and responses PrepareValidation
										// added.
										validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage)null, false, validationMoment, ref chainValidity, ref chainReason);
										currentSignature.drk = chainValidity;
										currentSignature.q = chainReason;
										state.VV(Alg.Mt(chainValidity));
										state.VG(Alg.Mk(chainReason));
										state.Vc(validator.InternalLogger.Log.Text);
										currentSignature.drl = state.SG();
										// drh moves from 1 or 2 to 3 only when the chain is cvOk
										// and every item the validator used is embedded in the
										// document.
										if (currentSignature.drk == SBX509.TSBCertificateValidity.cvOk && (currentSignature.drh == 2 || currentSignature.drh == 1) && self.AllValidationDataEmbedded(validator, handler))
											currentSignature.drh = 3;
										if (eventListener != null)
											eventListener.FireChainValidated(handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), state.SM(), state.So());
									}
								}
								// Qualified status is checked whenever the signature branch ran
								// and a signer certificate exists, even if chain validation was
								// skipped; otherwise B gets the reset status.
								if (signingCertificate != null)
									self.CheckQualifiedStatus(signingCertificate.L);
								currentSignature.B = qualifiedManager.o();
							}
							else if (signingCertificate == null)
							{
								signatureValidity = 3;
								currentSignature.v = signatureValidity;
							}
						}
						if (signatureValidity != 0)
							allSignaturesValid = false;
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				// Cleanup order: release validation state, unregister and release the validator,
				// then close the document.
				self.ReleaseValidationState();
				state.Sh().U(validator);
				object tmpObject = validator;
				lj.MY(ref tmpObject);
				validator = (SBCertValidator.TElX509CertificateValidator)tmpObject;
				self.CloseDocument();
			}
		}
		
		/// <summary>
		/// Writes the signed revision of one signature to fileName; signatureIndex is passed
		/// straight to get_Signatures with no range check here.
		/// </summary>
		[InternalMethod("GetSignedVersion")]
		public void Wt(int signatureIndex, string fileName)
		{
			PDFVerifier self = this;
			self.OpenDocument();
			try
			{
				self.J();
				if (eventListener != null)
					eventListener.FireNotification("DocumentLoaded", "");
				if (!drq.Signed)
					lj.H(26214408, "The file is not signed");
				Stream stream = el.J(fileName);
				try
				{
					SBPDF.TElPDFSignature pdfSignature = drq.get_Signatures(signatureIndex);
					self.E(0, "PDFVerifier.BeforeGetSignedVersion.PdfSignature", pdfSignature);
					pdfSignature.GetSignedVersion(stream);
				}
				finally
				{
					// The output stream is released before CloseDocument runs in the outer
					// finally.
					object temp = stream;
					lj.MY(ref temp);
					stream = (Stream)temp;
				}
			}
			finally
			{
				self.CloseDocument();
			}
		}
		
		/// <summary>
		/// Hidden property over bP and K, the same state flag that PrepareValidation copies to
		/// handler.ForceCompleteChainValidation.
		/// </summary>
		[HiddenProperty]
		protected bool X
		{
			get
			{
				PDFVerifier self = this;
				return self.bP();
			}
			set
			{
				PDFVerifier self = this;
				self.K(value);
			}
		}

		/// <summary>
		/// Exposes signatureValidity as left by the last signature processed.
		/// </summary>
		[ExposedProperty("SignatureValidity")]
		public int em_
		{
			
			get
			{
				PDFVerifier self = this;
				return self.bW();
			}
		}

		/// <summary>
		/// Reads state.SM(), the chain validity Verify stores through state.VV.
		/// </summary>
		[ExposedProperty("ChainValidity")]
		public int S
		{
			
			get
			{
				PDFVerifier self = this;
				return self.bT();
			}
		}

		[ExposedProperty("QualifiedStatus")]
		public int h
		{
			
			get
			{
				PDFVerifier self = this;
				return self.bI();
			}
		}
		
		/// <summary>
		/// Returns the single factory instance; Wh and R use it to format and parse configuration
		/// values.
		/// </summary>
		public override lV.IW MG()
		{
			return PDFVerifier.Factory.Instance;
		}
		
		/// <summary>
		/// Compares the size first and the binary content only on a size match; stops at the first
		/// match and returns false for an empty list.
		/// </summary>
		private bool ContainsCRL(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl)
		{
			bool found = false;
			int last = revocationInfo.CRLCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do 
				{
					if (revocationInfo[index].CRLSize == crl.CRLSize && SBUtils.__Global.CompareContent(revocationInfo[index].CRLBinary, crl.CRLBinary))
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
		/// Compares the parsed response's bytes with each raw entry and stops at the first match;
		/// no entries gives false.
		/// </summary>
		private bool ContainsOCSPResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response)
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
		public class Factory : PDFVerifierBase.en
		{
			/// <summary>
			/// Created once by the static constructor and shared by all verifiers through MG.
			/// </summary>
			internal static readonly PDFVerifier.Factory Instance;
			public Factory()
			{
			}
			public override System.Type MO()
			{
				return typeof(PDFVerifier);
			}
			static Factory()
			{
				Instance = new PDFVerifier.Factory();
			}
            /// <summary>
            /// Creates a new verifier for the given component and object; MO reports PDFVerifier as
            /// the created type.
            /// </summary>
            public override Object i(Object component, Object mObject) { return new PDFVerifier(component, mObject); }
		}
	}

}
