/*
 * Verifies ASiC containers for an optional nHG owner, forwarding engine and validation events to
 * it as Fire calls. It holds input and output settings (path, stream, bytes), extraction options
 * and one nKl engine, to which most getters and setters delegate. The constructor wires the
 * engine's callbacks to the On* methods. CreateContainer builds a container whose extraction
 * events let the owner choose where each entry goes. ValidateXAdESSignature and ValidateTimestamp
 * find the signer certificate, ask the owner whether to check the signature and its chain, map
 * library results to integer codes and report them back. MP hands every owned object to fc.Q
 * before the base cleanup.
 */
#pragma warning restore 1591

using System;
using SBUtils;
namespace sbx200N
{
	/// <summary>
	/// Allows validating ASiC containers.
	/// </summary>
	[sj("ASiCVerifier", 8194, "")]
	public class nHO : sT
	{
		/// <summary>
		/// Set only when the constructor's owner is an nHG; while it is null, every On* forwarder
		/// does nothing and both validations run with validate and validateChain left true.
		/// </summary>
		protected nHG owner;
		protected string inputPath;
		protected string outputPath;
		protected string tempPath;
		protected byte[] inputBytes;
		protected byte[] fileBytes;
		/// <summary>
		/// OnExtractionStart sets this to false before each FireFileExtractionStart call, so an
		/// entry goes to memory only if the value is true again after that call.
		/// </summary>
		protected bool extractToMemory;
		protected System.IO.Stream inputStream;
		protected int extractionMode;
		/// <summary>
		/// The constructor sets this to true; while it stays true, OnExtractionStart approves every
		/// entry unchanged and OnExtractionFinished reads no stream.
		/// </summary>
		protected bool extractionDisabled;
		protected System.IO.Stream outputStream;
		protected int level;
		protected string hashAlgorithm;
		protected string infoText;
		protected bool useUtf8FileNames;
		protected nKl engine;
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		protected SBCRLStorage.TElMemoryCRLStorage crlStorage;
		protected SBOCSPStorage.TElOCSPResponseStorage ocspStorage;
		protected nHW signatures;
		/// <summary>
		/// Must be set before ValidateXAdESSignature runs whenever an owner exists or the result is
		/// 0, since both paths read from or write to it.
		/// </summary>
		protected nHK currentSignature;
		/// <summary>
		/// Codes as used here: 0 from an unknown library result or a passed engine check, 1
		/// default, 2 failure, 3 skipped with no certificate found.
		/// </summary>
		protected int validity;
		protected mn signingCertificate;
		protected bool completed;
		protected string customData;
		/// <summary>
		/// Each new container gets the UTF-8 file name flag and both extraction handlers, and each
		/// call also repeats the same series of engine calls.
		/// </summary>
		protected SBASiCContainer.TElASiCContainer CreateContainer()
		{
			SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)(null));
			container.UseUTF8Filenames = useUtf8FileNames;
			container.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(OnExtractionStart);
			container.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(OnExtractionFinished);
			((mT)(engine)).w();
			engine.FF();
			engine.Fx().t();
			((mT)(engine)).c();
			return container;
		}

		/// <summary>
		/// asgvUnknown gives 0; asgvInvalidChain, asgvInvalidSign and asgvManifestTampered give 2;
		/// every other value gives 1. Only 0 leads ValidateXAdESSignature into its engine checks.
		/// </summary>
		protected int MapSignatureValidity(SBASiCContainer.TSBASiCSignatureValidity value)
		{
			switch ((int)value)
			{
				case (int)SBASiCContainer.TSBASiCSignatureValidity.asgvUnknown:
				{
					return 0;
				}
				case (int)SBASiCContainer.TSBASiCSignatureValidity.asgvInvalidChain:
				case (int)SBASiCContainer.TSBASiCSignatureValidity.asgvInvalidSign:
				case (int)SBASiCContainer.TSBASiCSignatureValidity.asgvManifestTampered:
				{
					return 2;
				}
				default:
				{
					return 1;
				}
			}
		}

		/// <summary>
		/// Maps smvGood to 0, smvBad to 2, smvUnknown to 3 and any other value to 4;
		/// ValidateTimestamp stores the result as the timestamp validity.
		/// </summary>
		protected int MapCmsValidity(SBPKICommon.TSBCMSSignatureValidity value)
		{
			switch ((int)value)
			{
				case (int)SBPKICommon.TSBCMSSignatureValidity.smvGood:
				{
					return 0;
				}
				case (int)SBPKICommon.TSBCMSSignatureValidity.smvBad:
				{
					return 2;
				}
				case (int)SBPKICommon.TSBCMSSignatureValidity.smvUnknown:
				{
					return 3;
				}
				default:
				{
					return 4;
				}
			}
		}

		/// <summary>
		/// The three storages are cleared first, so afterwards they hold only this message's
		/// elements. The finally block passes the response list to fc.Q even when extraction
		/// throws. The ml calls then pass the message's certificates, CRLs and OCSP responses to
		/// the engine's collections.
		/// </summary>
		protected void ExtractValidationElements(SBCMS.TElSignedCMSMessage message)
		{
			certStorage.Clear();
			crlStorage.Clear();
			ocspStorage.Clear();
			System.Collections.ArrayList responses = new System.Collections.ArrayList();
			try
			{
				message.ExtractAllValidationElements(certStorage, crlStorage, responses);
				int count = responses.Count;
				for (int index = 0; index < count; index++)
					ocspStorage.Add((responses[index] as SBOCSPClient.TElOCSPResponse));
			}
			finally
			{
				object temp = responses;
				fc.Q(ref temp);
				responses = (System.Collections.ArrayList)(temp);
			}
			ml.o(message.Certificates, engine.FT(), true);
			ml.X(message.CRLs, engine.Fg(), true);
			ml.p(message.OCSPResponses, engine.FL(), true);
		}

		/// <summary>
		/// Searches by issuer name and serial number, or otherwise by subject key identifier, each
		/// with its own criteria value. certStorage is searched first and the engine's z() store
		/// second; the result is null if neither holds a match.
		/// </summary>
		protected SBX509.TElX509Certificate FindSignerCertificate(SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			SBX509.TElX509Certificate result = null;
			SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component)(null));
			try
			{
				if (issuer.IssuerType == SBPKCS7Utils.TSBIssuerType.itBySerialNumber)
				{
					lookup.SerialNumber = issuer.SerialNumber;
					lookup.IssuerRDN.Assign(issuer.Issuer);
					lookup.Criteria = 1025;
				}
				else
				{
					lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
					lookup.Criteria = 128;
				}
				int index = certStorage.FindFirst(lookup);
				if (index >= 0)
					result = certStorage[index];
				if ((result == null) && (((mT)(engine)).z() != null))
				{
					index = ((mT)(engine)).z().S(issuer);
					if (index >= 0)
						result = ((mT)(engine)).z().y(index).aq_;
				}
			}
			finally
			{
				object temp = lookup;
				fc.Q(ref temp);
				lookup = (SBCustomCertStorage.TElCertificateLookup)(temp);
			}
			return result;
		}

		protected SBX509.TElX509Certificate GetTimestampSignerCertificate(SBTSPClient.TElClientTSPInfo info)
		{
			SBX509.TElX509Certificate result = info.GetSignerCertificate();
			return result;
		}

		/// <summary>
		/// Clears the previous signing certificate, loads the entry's XAdES processor into the
		/// engine, records the level and hash algorithm, finds the signing certificate in the key
		/// info and asks the owner what to check. It then maps the entry's validity and, only while
		/// that stays 0, runs the engine's verification or chain checks and copies the results into
		/// currentSignature.
		/// </summary>
		protected void ValidateXAdESSignature(SBASiCContainer.TElASiCXAdESSignatureEntry entry)
		{
			nHO self = this;
			// Starting at 1 means a signature the owner declines to check still ends with 1 when a
			// certificate was found.
			validity = 1;
			engine.FM();
			object temp = signingCertificate;
			fc.Q(ref temp);
			signingCertificate = (mn)(temp);
			engine.p((SBXMLAdESIntf.TElXAdESVerifier)(object)entry.XAdESProcessor);
			engine.Fk();
			((mT)(engine)).c();
			this.level = nHH.w(engine.FW().XAdESForm);
			hashAlgorithm = zO.uH(entry.HashAlgorithm);
			self.b(0, "CASiCVerifier.BeforeValidateSignature.XMLVerifier", entry.Verifier);
			self.b(0, "CASiCVerifier.BeforeValidateSignature.XAdESVerifier", entry.XAdESProcessor);
			SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
			int count = entry.Verifier.Signature.KeyInfo.Count;
			SBX509.TElX509Certificate certificate;
			// The first X509Data that yields a certificate wins: its direct Certificate first,
			// else the certificate its storage indexes for chain 0, else storage entry 0. x509Data
			// keeps the last X509Data seen even when none of them yields a certificate.
			for (int index = 0; index < count; index++)
			{
				if (entry.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data)
				{
					x509Data = entry.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data;
					certificate = null;
					if (x509Data.Certificate != null)
						certificate = x509Data.Certificate;
					else if ((x509Data.CertStorage != null) && (x509Data.CertStorage.Count > 0))
						if (x509Data.CertStorage.ChainCount > 0)
							certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
						else
							certificate = x509Data.CertStorage[0];
					if (certificate != null)
					{
						// The certificate is cloned into a new mn, so signingCertificate does not
						// point to the key info's certificate object.
						signingCertificate = new mn();
						certificate.Clone((SBX509.TElX509Certificate)(signingCertificate.aq_), true);
						break;
					}
				}
			}
			bool validate = true;
			bool validateChain = true;
			if (this.owner != null)
			{
				// One-element arrays carry the owner's answers back; both start true.
				bool[] validateRef = fc.OW(true);
				bool[] validateChainRef = fc.OW(true);
				this.owner.FireSignatureFound(currentSignature.p(), currentSignature.fe(), currentSignature.ff(), signingCertificate != null, validateRef, validateChainRef);
				validate = fc.OL(validateRef);
				validateChain = fc.OL(validateChainRef);
			}
			if (!validate)
			{
				// A declined check gives 3 when no certificate was found and 1 otherwise; chain
				// fields in currentSignature are left as they were.
				if (signingCertificate == null)
					validity = 3;
				else
					validity = 1;
				return;
			}
			validity = self.MapSignatureValidity(entry.Validity);
			if (engine.FW() != null)
			{
				self.b(0, "ASiCVerifier.AfterPrepareVerifier.XAdESVerifier", engine.FW());
				// A 0 result is checked again by the engine when FQ() is true; engine.Q(false,
				// false) returning false turns it into 2.
				if ((validity == 0) && engine.FQ())
				{
					engine.Fk();
					if (!engine.Q(false, false))
						validity = 2;
				}
			}
			if (this.owner != null)
				this.owner.FireSignatureValidated(currentSignature.p(), currentSignature.fe(), currentSignature.ff(), validity);
			// Chain, reason, log and qualified status are read only for signatures still at 0.
			// Steps that need signingCertificate are skipped when none was found.
			if (validity == 0)
			{
				if (engine.FQ())
				{
					self.b(0, "ASiCVerifier.BeforeVerifyXAdES.XAdESVerifier", engine.FW());
					((mT)(engine)).c();
					engine.Q(validateChain, true);
				}
				else if (validateChain && (signingCertificate != null))
				{
					((mT)(engine)).c();
					// The X509Data storage is passed as extra certificates when an X509Data
					// element was found, and null otherwise.
					if (x509Data != null)
						engine.B((SBX509.TElX509Certificate)(signingCertificate.aq_), x509Data.CertStorage);
					else
						engine.B((SBX509.TElX509Certificate)(signingCertificate.aq_), (SBCustomCertStorage.TElCustomCertStorage)(null));
				}
				// Chain validity, reason and log text go from the engine into currentSignature
				// before the qualified status is read.
				currentSignature.q = engine.wY();
				currentSignature.ett = engine.wB();
				currentSignature.l = engine.wd();
				if (signingCertificate != null)
					engine.R(signingCertificate.aq_);
				currentSignature.etu = engine.Fx().G();
			}
		}

		/// <summary>
		/// Appends in order to target without clearing it first, so existing and repeated strings
		/// remain.
		/// </summary>
		protected void CopyStrings(SBStringList.TElStringList source, SBStringList.TElStringList target)
		{
			int count = source.Count;
			for (int index = 0; index < count; index++)
				target.Add(source[index]);
		}

		/// <summary>
		/// Passes each certificate validator to the engine and to J() before it runs.
		/// </summary>
		protected void OnBeforeCertValidation(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			engine.m(validator);
			((mT)(engine)).J().n(validator);
		}

		/// <summary>
		/// Results are recorded only for the signing certificate, so signingCertificate must be set
		/// whenever this handler runs. Validator log text is appended to the engine's existing
		/// text.
		/// </summary>
		protected void OnAfterCertValidation(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity certValidity, int reason)
		{
			if (certificate.SameCertificate(signingCertificate.aq_))
			{
				engine.Gq(engine.wd() + validator.InternalLogger.Log.Text);
				engine.Go(zO.e(certValidity));
				engine.GG(zO.f(reason));
				((mT)(engine)).J().e(validator);
			}
		}

		/// <summary>
		/// Entries are extracted by default. When the owner is set, the destination follows this
		/// order: a non-empty path returned by the owner, then outputStream, then a new memory
		/// stream if extractToMemory is true, and otherwise the entry is skipped. For example, an
		/// empty path with no output stream and extractToMemory false skips the entry.
		/// </summary>
		protected void OnExtractionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract)
		{
			extract = true;
			if (extractionDisabled)
				return;
			if (this.owner != null)
			{
				string[] pathRef = fc.Oy(entry.ExtractionPath);
				extractToMemory = false;
				this.owner.FireFileExtractionStart(entry.FileName, (long)entry.FileSize, fc.L(entry.FileDateModified), pathRef);
				string path = fc.ON(pathRef);
				if (!SBStrUtils.__Global.StringIsEmpty(path))
					entry.ExtractionPath = path;
				else if (outputStream != null)
					entry.ExtractionStream = outputStream;
				else if (extractToMemory)
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					entry.ExtractionStream = stream;
				}
				else
					extract = false;
			}
		}

		/// <summary>
		/// fileBytes is passed through fc.U with length 0 before any read. When extraction to
		/// memory is on, it is then sized to the stream length and filled from position 0. Every
		/// extraction stream except outputStream goes to fc.Q afterwards, so the caller's output
		/// stream is left as it is.
		/// </summary>
		protected void OnExtractionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			fileBytes = fc.U(fileBytes, 0);
			System.IO.Stream stream = null;
			if ((!extractionDisabled) && (entry.ExtractionStream is System.IO.Stream))
			{
				try
				{
					stream = entry.ExtractionStream;
					if (extractToMemory)
					{
						fileBytes = fc.U(fileBytes, (int)stream.Length);
						stream.Position = 0;
						stream.Read(fileBytes, 0, (fileBytes != null) ? fileBytes.Length : 0);
					}
				}
				finally
				{
					if (stream != outputStream)
					{
						object temp = stream;
						fc.Q(ref temp);
						stream = (System.IO.Stream)(temp);
					}
				}
			}
		}

		/// <summary>
		/// The forwarders from here on relay engine callbacks to the matching owner Fire methods,
		/// and only when an owner exists; a timestamp request becomes a "TimestampRequest"
		/// notification.
		/// </summary>
		protected void OnChainValidated(string name, int chainValidity, int reason)
		{
			if (this.owner != null)
				this.owner.FireChainValidated(name, chainValidity, reason);
		}

		protected void OnTimestampFound(string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validate, bool[] validateChain)
		{
			if (this.owner != null)
				this.owner.FireTimestampFound(issuer, serialNumber, subjectKeyId, certFound, validate, validateChain);
		}

		protected void OnTimestampValidated(string issuer, byte[] serialNumber, byte[] subjectKeyId, string time, int timestampValidity, int chainValidity, int reason)
		{
			if (this.owner != null)
				this.owner.FireTimestampValidated(issuer, serialNumber, subjectKeyId, time, timestampValidity, chainValidity, reason);
		}

		protected void OnStoreCertificate(byte[] data, string[] uri)
		{
			if (this.owner != null)
				this.owner.FireStoreCertificate(data, uri);
		}

		protected void OnStoreCrl(byte[] data, string[] uri)
		{
			if (this.owner != null)
				this.owner.FireStoreCRL(data, uri);
		}

		protected void OnStoreOcspResponse(byte[] data, string[] uri)
		{
			if (this.owner != null)
				this.owner.FireStoreOCSPResponse(data, uri);
		}

		protected void OnRetrieveCertificate(string uri)
		{
			if (this.owner != null)
				this.owner.FireRetrieveCertificate(uri);
		}

		protected void OnRetrieveCrl(string uri)
		{
			if (this.owner != null)
				this.owner.FireRetrieveCRL(uri);
		}

		protected void OnRetrieveOcspResponse(string uri)
		{
			if (this.owner != null)
				this.owner.FireRetrieveOCSPResponse(uri);
		}

		protected void OnTimestampRequest(fi sender, string parameters)
		{
			if (this.owner != null)
				this.owner.FireNotification("TimestampRequest", parameters);
		}

		public string O()
		{
			return inputPath;
		}

		public void V(string value)
		{
			inputPath = value;
		}

		public System.IO.Stream t()
		{
			return inputStream;
		}

		public void G(System.IO.Stream value)
		{
			inputStream = value;
		}

		public System.IO.Stream c()
		{
			return outputStream;
		}

		public void D(System.IO.Stream value)
		{
			outputStream = value;
		}

		public string p()
		{
			return this.outputPath;
		}

		public void xH(string value)
		{
			this.outputPath = value;
		}

		public byte[] m()
		{
			return inputBytes;
		}

		/// <summary>
		/// The assigned bytes are stored through fc.OA.
		/// </summary>
		public void xx(byte[] value)
		{
			inputBytes = fc.OA(value);
		}

		public byte[] L()
		{
			return fileBytes;
		}

		public string Q()
		{
			return tempPath;
		}

		public void xy(string value)
		{
			tempPath = value;
		}

		/// <summary>
		/// Returns 1, 2 or 3 unchanged and 0 for any other stored value.
		/// </summary>
		public int a()
		{
			switch (extractionMode)
			{
				case 1:
				{
					return 1;
				}
				case 2:
				{
					return 2;
				}
				case 3:
				{
					return 3;
				}
				default:
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Defines the way the data can be retrieved from the ASiC container.
		/// </summary>
		public void xb([fO("ASiCExtractionMode")]int value)
		{
			// Accepts only 0 to 3; any other value goes to fc.y with code 16777220 and leaves the
			// mode unchanged.
			switch (value)
			{
				case 1:
				{
					extractionMode = 1;
					break;
				}
				case 2:
				{
					extractionMode = 2;
					break;
				}
				case 3:
				{
					extractionMode = 3;
					break;
				}
				case 0:
				{
					extractionMode = 0;
					break;
				}
				default:
				{
					fc.y(16777220, "Unsupported extraction mode");
					break;
				}
			}
		}

		public int G()
		{
			return this.level;
		}

		public string U()
		{
			return hashAlgorithm;
		}

		public string D()
		{
			return infoText;
		}

		public nHW J()
		{
			return signatures;
		}

		public nHK R()
		{
			return currentSignature;
		}

		public int h()
		{
			return validity;
		}

		public mn z()
		{
			return signingCertificate;
		}

		public bool OB()
		{
			return completed;
		}

		/// <summary>
		/// From here, most getters and setters delegate to the engine and keep no state in this
		/// object.
		/// </summary>
		public string OO()
		{
			return engine.Fi();
		}

		public void xm(string value)
		{
			engine.tI(value);
		}

		public bool Ov()
		{
			return engine.wN();
		}

		public void xr(bool value)
		{
			engine.y(value);
		}

		public int Ot()
		{
			return engine.wt();
		}

		public void xL(int value)
		{
			engine.Ge(value);
		}

		public bool OW()
		{
			return engine.ws();
		}

		public void xn(bool value)
		{
			engine.Gb(value);
		}

		public int Oc()
		{
			return engine.wr();
		}

		/// <summary>
		/// Defines when the certificates should be checked for revocation.
		/// </summary>
		public void xU([fO("RevocationCheckOption")]int value)
		{
			((mT)(engine)).f(value);
		}

		public bool Ok()
		{
			return engine.wc();
		}

		public void xO(bool value)
		{
			((mT)(engine)).z(value);
		}

		public bool Op()
		{
			return extractToMemory;
		}

		public void xp(bool value)
		{
			extractToMemory = value;
		}

		public mO Om()
		{
			return ((mT)(engine)).V();
		}

		public void xk(mO value)
		{
			engine.h(value);
		}

		public mO Os()
		{
			return ((mT)(engine)).z();
		}

		public void xC(mO value)
		{
			engine.U(value);
		}

		public mO OL()
		{
			return engine.f();
		}

		public void xA(mO value)
		{
			engine.x(value);
		}

		public mH OY()
		{
			return engine.wP();
		}

		public void xj(mH value)
		{
			engine.c(value);
		}

		public mi OQ()
		{
			return engine.ww();
		}

		public void xE(mi value)
		{
			engine.S(value);
		}

		public string OX()
		{
			return engine.Fp();
		}

		public string Oa()
		{
			return engine.Fa();
		}

		public string OF()
		{
			return engine.wd();
		}

		public int Oi()
		{
			return engine.wY();
		}

		public int OG()
		{
			return engine.wB();
		}

		public int OU()
		{
			return engine.Fx().G();
		}

		public mO OE()
		{
			return engine.FT();
		}

		public mH OD()
		{
			return engine.Fg();
		}

		public mi OJ()
		{
			return engine.FL();
		}

		public mn OR()
		{
			return engine.FV();
		}

		public bool ON()
		{
			return engine.FN();
		}

		public mj Oh()
		{
			return engine.Fr();
		}

		public string Oz()
		{
			return engine.Fz();
		}

		public string vB()
		{
			return engine.Uc();
		}

		/// <summary>
		/// The engine's bytes pass through fc.X over their full length; null data gives a length of
		/// 0.
		/// </summary>
		public string vO()
		{
			byte[] data = engine.UU();
			return fc.X(data, 0, (data != null) ? data.Length : 0);
		}

		public string vv()
		{
			return engine.UM();
		}

		public string vt()
		{
			return engine.Uk();
		}

		public string vW()
		{
			return engine.Ue();
		}

		public string vc()
		{
			return engine.UJ();
		}

		public string vk()
		{
			return engine.UW();
		}

		public Vu vp()
		{
			return engine.wI();
		}

		public Vz vm()
		{
			return engine.wX();
		}

		public mO vs()
		{
			return engine.w();
		}

		public void xI(mO value)
		{
			engine.G(value);
		}

		public mO vL()
		{
			return ((ms)(engine)).e();
		}

		public string vY()
		{
			return customData;
		}

		public void xf(string value)
		{
			customData = value;
		}

		/// <summary>
		/// Names the engine recognizes are handled by the engine first. Then four names are matched
		/// without regard to case, and any other name goes to the base class.
		/// </summary>
		protected override void T(string name, string value)
		{
			nHO self = this;
			if (engine.HA(name))
				engine.HM(name, value);
			else
				if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
				self.xT(Ml().J(value, self.vz()));
				else if (SBStrUtils.__Global.StringEquals(name, "ExtractToMemory", true))
				self.xq(Ml().J(value, self.tB()));
				else if (SBStrUtils.__Global.StringEquals(name, "UseUTF8Filenames", true))
				useUtf8FileNames = Ml().J(value, useUtf8FileNames);
				else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
				self.TempPath = Ml().D(value);
				else
					base.T(name, value);
		}

		/// <summary>
		/// Sets defaults (no current signature, validity 1, hash algorithm "Unknown", UTF-8 names
		/// on), creates the storages and the list, then registers every callback delegate on the
		/// engine.
		/// </summary>
		public nHO(object owner, object caller) : base(owner, caller)
		{
			if (owner is nHG)
				this.owner = (nHG)(owner);
			inputPath = "";
			inputStream = null;
			inputBytes = fc.B();
			extractionMode = 0;
			extractionDisabled = true;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			crlStorage = new SBCRLStorage.TElMemoryCRLStorage();
			ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
			this.level = 0;
			hashAlgorithm = "Unknown";
			infoText = "";
			signatures = new nHW();
			currentSignature = null;
			validity = 1;
			completed = false;
			signingCertificate = null;
			tempPath = "";
			this.outputPath = "";
			customData = "";
			engine = new nKl();
			engine.tD(new nKr(OnTimestampFound));
			engine.tn(new nKc(OnTimestampValidated));
			engine.tR(new nKu(OnChainValidated));
			engine.tV(new nWb(OnStoreCertificate));
			engine.tc(new nWn(OnStoreCrl));
			engine.tM(new nWE(OnStoreOcspResponse));
			engine.tz(new nKQ(OnRetrieveCertificate));
			engine.lk(new nKm(OnRetrieveCrl));
			engine.lt(new nKP(OnRetrieveOcspResponse));
			engine.ll(new nWX(OnTimestampRequest));
			useUtf8FileNames = true;
			zE.p().f();
		}

		/// <summary>
		/// Each owned object is passed to fc.Q in turn, and base.MP runs last.
		/// </summary>
		public override void MP()
		{
			object temp = signatures;
			fc.Q(ref temp);
			signatures = (nHW)(temp);
			temp = certStorage;
			fc.Q(ref temp);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage)(temp);
			temp = crlStorage;
			fc.Q(ref temp);
			crlStorage = (SBCRLStorage.TElMemoryCRLStorage)(temp);
			temp = ocspStorage;
			fc.Q(ref temp);
			ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)(temp);
			temp = signingCertificate;
			fc.Q(ref temp);
			signingCertificate = (mn)(temp);
			temp = engine;
			fc.Q(ref temp);
			engine = (nKl)(temp);
			base.MP();
		}

		/// <summary>
		/// Protected wrappers expose the engine-backed getters and setters under readable names.
		/// </summary>
		[fK]
		protected string FolderName
		{
			get
			{
				nHO self = this;
				return self.Oz();
			}
		}

		[fK]
		protected string EntryName
		{
			get
			{
				nHO self = this;
				return self.vk();
			}
		}

		[fK]
		protected string EntryInfo
		{
			get
			{
				nHO self = this;
				return self.vc();
			}
		}

		[fK]
		protected string EntryText
		{
			get
			{
				nHO self = this;
				return self.vW();
			}
		}

		[fK]
		protected int ChainValidationMode
		{
			get
			{
				nHO self = this;
				return self.Ot();
			}
			set
			{
				nHO self = this;
				self.xL(value);
			}
		}

		[fK]
		protected bool CompleteChainValidation
		{
			get
			{
				nHO self = this;
				return self.OW();
			}
			set
			{
				nHO self = this;
				self.xn(value);
			}
		}

		[fK]
		protected string TempPath
		{
			get
			{
				nHO self = this;
				return self.Q();
			}
			set
			{
				nHO self = this;
				self.xy(value);
			}
		}

		/// <summary>
		/// Defines the way the data can be retrieved from the ASiC container.
		/// </summary>
		[fO("ASiCExtractionMode")]
		public int ExtractionMode
		{
			get
			{
				nHO self = this;
				return self.a();
			}
			set
			{
				nHO self = this;
				self.xb(value);
			}
		}

		/// <summary>
		/// Contains the ASiC signature level of the container being verified.
		/// </summary>
		[fO("ASiCLevel")]
		public int Level
		{
			get
			{
				nHO self = this;
				return self.G();
			}
		}

		/// <summary>
		/// Contains the validity of the ASiC signature being validated.
		/// </summary>
		[fO("SignatureValidity")]
		public int SignatureValidity
		{
			get
			{
				nHO self = this;
				return self.h();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public mn vN()
		{
			nHO self = this;
			return self.z();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool vh()
		{
			nHO self = this;
			return self.Ov();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool vz()
		{
			nHO self = this;
			return self.Ok();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void xT(bool value)
		{
			nHO self = this;
			self.xO(value);
		}

		/// <summary>
		/// Defines whether the data should be extracted to memory or file.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool tB()
		{
			nHO self = this;
			return self.Op();
		}

		/// <summary>
		/// Defines whether the data should be extracted to memory or file.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void xq(bool value)
		{
			nHO self = this;
			self.xp(value);
		}

		/// <summary>
		/// Defines when the certificates should be checked for revocation.
		/// </summary>
		[fO("RevocationCheckOption")]
		public int RevocationCheck
		{
			get
			{
				nHO self = this;
				return self.Oc();
			}
			set
			{
				nHO self = this;
				self.xU(value);
			}
		}

		/// <summary>
		/// Contains the result of the chain validation.
		/// </summary>
		[fO("ChainValidity")]
		public int E
		{
			get
			{
				nHO self = this;
				return self.Oi();
			}
		}

		/// <summary>
		/// Returns engine.wd(), the same text that OnAfterCertValidation appends validator logs to.
		/// </summary>
		[fO("QualifiedStatus")]
		public string M
		{
			get
			{
				nHO self = this;
				return self.OF();
			}
		}

		/// <summary>
		/// Returns the shared Tj instance.
		/// </summary>
		public override fY.bp Ml()
		{
			return nHO.Tj.Instance;
		}

		/// <summary>
		/// Loads the timestamp into the engine and, only if the engine then has timestamp info in
		/// Fr(), asks the owner whether to validate it and its chain. It records the timestamp
		/// validity, chain validity, reason and log in Fr(), then reports them through
		/// OnTimestampValidated.
		/// </summary>
		private void ValidateTimestamp(SBCMS.TElCMSTimestamp timestamp, int index, ref bool[] validateRef, ref bool[] validateChainRef, ref SBCertValidator.TElX509CertificateValidator validator)
		{
			nHO self = this;
			SBX509.TSBCertificateValidity certValidity = default(SBX509.TSBCertificateValidity);
			int reason = 0;
			engine.V(timestamp);
			if (engine.Fr() != null)
			{
				bool validate = true;
				bool validateChain = true;
				validateRef = fc.OW(validate);
				validateChainRef = fc.OW(validateChain);
				self.OnTimestampFound(engine.Fr().aJ(), engine.Fr().aa(), engine.Fr().aU(), engine.FV() != null, validateRef, validateChainRef);
				validate = fc.OL(validateRef);
				validateChain = fc.OL(validateChainRef);
				if (validate)
				{
					// A failed overall Validate gives 2; otherwise the first signer's CMS result
					// is mapped through MapCmsValidity.
					if (timestamp.Validate())
						engine.Fr().bd_ = self.MapCmsValidity(timestamp[0].Validate());
					else
						engine.Fr().bd_ = 2;
					SBX509.TElX509Certificate signer = timestamp.Info.GetSignerCertificate();
					if ((validateChain) && (signer != null))
					{
						// The signer chain is checked at the timestamp's own time, with the
						// certificates carried in the timestamp, and the validator goes to fc.Q
						// even if validation throws.
						validator = new SBCertValidator.TElX509CertificateValidator();
						try
						{
							((mT)(engine)).J().n(validator);
							engine.m(validator);
							validator.LookupCRLByNameIfDPNotPresent = true;
							validator.Validate(signer, timestamp.Info.Certificates, engine.ws(), timestamp.Info.Time, ref certValidity, ref reason);
							engine.Fr().g = zO.e(certValidity);
							engine.Fr().rk(zO.f(reason));
							engine.Fr().rC(validator.InternalLogger.Log.Text);
							((mT)(engine)).J().e(validator);
						}
						finally
						{
							object temp = validator;
							fc.Q(ref temp);
							validator = (SBCertValidator.TElX509CertificateValidator)(temp);
						}
					}
					else
					{
						// A skipped chain check records chain validity 3, and reason 32 is added
						// only when there is no signer certificate.
						engine.Fr().g = 3;
						if (signer == null)
							engine.Fr().rk(32);
					}
					self.OnTimestampValidated(engine.Fr().aJ(), engine.Fr().aa(), engine.Fr().aU(), engine.Fr().w(), engine.Fr().bd_, engine.Fr().g, engine.Fr().aO());
				}
			}
		}

		/// <summary>
		/// Factory type whose single static Instance creates nHO objects and reports nHO as its
		/// type.
		/// </summary>
		public class Tj : sT.bD
		{
			internal static readonly nHO.Tj Instance;
			public Tj()
			{
			}

			public override System.Type Ms()
			{
				return typeof(nHO);
			}

			static Tj()
			{
				Instance = new nHO.Tj();
			}

			public override object b(object owner, object caller)
			{
				return new nHO(owner, caller);
			}

			public override void Mu()
			{
				base.Mu();
			}

			public override void MF()
			{
				base.MF();
			}
		}
	}
}
