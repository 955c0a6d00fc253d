/*
 * Verifies XML signatures in a document loaded from a file, a stream or a byte array, optionally
 * checking them against separately loaded detached data. The entry points call b, which checks the
 * inputs, loads the main document through La and, in detached mode, loads the data as an XML
 * document (i) or as raw bytes (j). b then finds the signature elements and passes each one to r.
 * r loads the signature into a fresh verifier, looks for the signer certificate, raises events,
 * resolves references against the data or the main document, validates, and records
 * signatureValidity. The state each run leaves behind is read afterwards through the getters and
 * through CT.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

using SBCustomCertStorage;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;

namespace sbx200x
{
	/// <summary>
	/// Runs one verification run per call to iC or ii. Options are set through the accessors or by
	/// name through E, and results are read through the getters or by name through CT. The
	/// verifier, the signer certificate and the reference list hold the results of the most
	/// recently processed signature only.
	/// </summary>
	[kr("XMLVerifier", 1796, "")]
	public class rsL : dk
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is an rsw. When it is null, every Fire
		/// call is skipped, so no handler can change the validate flags or fill references.
		/// </summary>
		protected rsw events;

		/// <summary>
		/// Holds the signed document. Empty-URI references and ID references that are not detached
		/// are resolved against it, and so are paths handed to E.
		/// </summary>
		protected TElXMLDOMDocument xmlDocument;

		/// <summary>
		/// Holds the detached data when DataType is xml. For any other DataType, b replaces it with
		/// a new empty document, so DocumentElement is null and empty-URI references fall back to
		/// dataBytes.
		/// </summary>
		protected TElXMLDOMDocument dataDocument;

		/// <summary>
		/// Replaced with a new instance for each signature by Ld, so properties read from it
		/// describe the last signature processed.
		/// </summary>
		protected TElXMLVerifier verifier;

		/// <summary>
		/// The main input comes from inputFile, inputStream or inputBytes. b rejects a run with
		/// none of them, or with both a file and a stream. La prefers the file, then the stream,
		/// then the bytes.
		/// </summary>
		protected string inputFile;

		protected string dataFile;

		protected Stream inputStream;

		protected Stream dataStream;

		protected byte[] inputBytes;

		/// <summary>
		/// In detached mode with a non-XML DataType, j fills this from dataFile or dataStream.
		/// After the run, b resets it with kB.y() whenever a file or stream was configured.
		/// </summary>
		protected byte[] dataBytes;

		/// <summary>
		/// Setter c keeps only values equal to "xml" or "data", compared case-insensitively, and
		/// stores "XML" for anything else. w() tests this field for xml.
		/// </summary>
		protected string dataType;

		protected string encoding;

		/// <summary>
		/// Passed to every LoadFromFile and LoadFromStream call for both documents. Defaults to
		/// true.
		/// </summary>
		protected bool normalizeNewLine;

		/// <summary>
		/// When true, the loaded document goes through iq.UC after the AfterLoadDocument callback.
		/// </summary>
		protected bool stripWhitespace;

		/// <summary>
		/// namespaceMap is the owned map that Lk passes to Bd.b. activeNamespaceMap is what Lz
		/// returns: it is either this same object, or null after Nv(null).
		/// </summary>
		protected Bw namespaceMap;

		protected Bw activeNamespaceMap;

		/// <summary>
		/// Searched by the certificate lookups in r and passed to ValidateSignature through Lk. It
		/// is cleared at the end of every run in b.
		/// </summary>
		protected TElMemoryCertStorage certStorage;

		/// <summary>
		/// After each validation, set to a new Bv wrapping a clone of the verifier's signer
		/// certificate. Ld releases it before the next signature, but the field itself is not set
		/// to null there.
		/// </summary>
		protected Bv signerCertificate;

		/// <summary>
		/// Cleared in Ld and refilled by iq.g from verifier.References once references are
		/// resolved. E uses the position of a reference in verifier.References as the index into
		/// this list.
		/// </summary>
		protected ii referenceList;

		protected string signaturePath;

		/// <summary>
		/// Used by b to locate signatures and by E to resolve entry paths. activePathOptions
		/// follows the same owned and active pattern as the namespace maps.
		/// </summary>
		protected iB pathOptions;

		protected iB activePathOptions;

		/// <summary>
		/// Set by r to 0 when the signature and all its references validate. It becomes 2 when
		/// ValidateSignature returns false or Lv refuses, 4 when ValidateSignature throws, and 5
		/// when a reference fails. It is 1 when validation is skipped.
		/// </summary>
		protected int signatureValidity;

		/// <summary>
		/// b sets this to true before the run and clears it for any signature whose result is not
		/// 0. If no signature element is found, it stays true.
		/// </summary>
		protected bool allSignaturesValid;

		/// <summary>
		/// When not empty, only detached references whose URI starts with this prefix are resolved
		/// against the detached data, after the prefix is cut off.
		/// </summary>
		protected string detachedResourceUri;

		/// <summary>
		/// Tried first when r resolves ID references. An empty value still leads to the two
		/// fallback lookups.
		/// </summary>
		protected string idAttributeName;

		protected string idAttributeNamespaceUri;

		protected string tempPath;

		/// <summary>
		/// Reset to false for each signature in Ld. A SignatureFound handler can set it to true,
		/// and LB then calls kB.g with a message that chain validation is not supported.
		/// </summary>
		protected bool validateChain;

		protected bool verifying;

		/// <summary>
		/// When true, b collects each processed signature element and passes the collected set to
		/// Nd after the loop.
		/// </summary>
		protected bool removeSignatures;

		/// <summary>
		/// Keeps the owner as the event sink only when it is an rsw. Otherwise events stays null.
		/// </summary>
		protected virtual void NE(object owner)
		{
			if (owner is rsw)
				events = (rsw)owner;
		}

		/// <summary>
		/// Looks up a configuration value by name, compared case-insensitively, and formats it with
		/// NG().Cz. Names accepted by iq.Uw are read from the Objects of the current signature, and
		/// all other names go to the base class. The values read from the verifier reflect the last
		/// signature processed.
		/// </summary>
		protected override string CT(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "KeyName", true))
			{
				return NG().Cz(fc_);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true))
			{
				return NG().Cz(C);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureCompliance", true))
			{
				return NG().Cz(f);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true))
			{
				return NG().Cz(fd_);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IDAttributeName", true))
			{
				return NG().Cz(fe_);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IDAttributeNamespaceURI", true))
			{
				return NG().Cz(ff_);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DetachedResourceURI", true))
			{
				return NG().Cz(Q);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			{
				return NG().Cz(fg_);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DataType", true))
			{
				return NG().Cz(H);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "PSSUsed", true))
			{
				return NG().Cz(iL());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "NormalizeNewLine", true))
			{
				return NG().Cz(normalizeNewLine);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "StripWhitespace", true))
			{
				return NG().Cz(stripWhitespace);
			}
			else if (iq.Uw(name))
			{
				return iq.e(verifier.Signature.Objects, name);
			}
			else
				return base.CT(name);
		}

		/// <summary>
		/// Sets a configuration value by name. NG().u parses the booleans, with the current value
		/// passed as the second argument. Names that have only a getter in CT, such as KeyName,
		/// fall through to base.E.
		/// </summary>
		protected override void E(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			{
				fg_ = NG().c(value);
				return;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IDAttributeName", true))
			{
				fe_ = NG().c(value);
				return;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IDAttributeNamespaceURI", true))
			{
				ff_ = NG().c(value);
				return;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DetachedResourceURI", true))
			{
				Q = NG().c(value);
				return;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DataType", true))
			{
				H = NG().c(value);
				return;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "NormalizeNewLine", true))
			{
				normalizeNewLine = NG().u(value, normalizeNewLine);
				return;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "StripWhitespace", true))
			{
				stripWhitespace = NG().u(value, stripWhitespace);
				return;
			}
			else
				base.E(name, value);
		}

		/// <summary>
		/// Sets the defaults. A verifier is created here, so getters that read it work before any
		/// run. The active maps alias the owned ones, and the zs.s().F() call comes last.
		/// </summary>
		public rsL(object owner, object parameter)
			: base(owner, parameter)
		{
			NE(owner);
			verifier = new TElXMLVerifier((Component)null);
			inputFile = "";
			dataFile = "";
			inputStream = null;
			dataStream = null;
			inputBytes = kB.y();
			dataBytes = kB.y();
			dataType = "XML";
			encoding = "";
			normalizeNewLine = true;
			stripWhitespace = false;
			tempPath = "";
			namespaceMap = new Bw();
			activeNamespaceMap = namespaceMap;
			certStorage = new TElMemoryCertStorage((Component)null);
			signerCertificate = null;
			referenceList = new ii();
			signaturePath = "";
			pathOptions = new iB();
			activePathOptions = pathOptions;
			signatureValidity = 1;
			allSignaturesValid = false;
			validateChain = false;
			xmlDocument = new TElXMLDOMDocument();
			dataDocument = new TElXMLDOMDocument();
			idAttributeName = "";
			idAttributeNamespaceUri = "";
			detachedResourceUri = "";
			verifying = false;
			removeSignatures = false;
			zs.s().F();
		}

		/// <summary>
		/// Passes each owned object to kB.s, including the current verifier and reference list,
		/// before base.NR. signerCertificate is passed only when it is set.
		/// </summary>
		public override void NR()
		{
			object instance = xmlDocument;
			kB.s(ref instance);
			xmlDocument = (TElXMLDOMDocument)instance;
			instance = dataDocument;
			kB.s(ref instance);
			dataDocument = (TElXMLDOMDocument)instance;
			instance = namespaceMap;
			kB.s(ref instance);
			namespaceMap = (Bw)instance;
			if (signerCertificate != null)
			{
				instance = signerCertificate;
				kB.s(ref instance);
				signerCertificate = (Bv)instance;
			}
			instance = certStorage;
			kB.s(ref instance);
			certStorage = (TElMemoryCertStorage)instance;
			instance = pathOptions;
			kB.s(ref instance);
			pathOptions = (iB)instance;
			instance = verifier;
			kB.s(ref instance);
			verifier = (TElXMLVerifier)instance;
			instance = referenceList;
			kB.s(ref instance);
			referenceList = (ii)instance;
			base.NR();
		}

		/// <summary>
		/// Verifies signatures whose references point inside the main document.
		/// </summary>
		[ks("Verify")]
		public void iC()
		{
			this.b(false);
		}

		/// <summary>
		/// Verifies with detached data. The data inputs must be configured, and references covered
		/// by detachedResourceUri are resolved against that data.
		/// </summary>
		[ks("VerifyDetached")]
		public void ii()
		{
			this.b(true);
		}

		/// <summary>
		/// Returns the shared Wk instance that describes this class.
		/// </summary>
		public override kp.kS NG()
		{
			return rsL.Wk.x;
		}

		/// <summary>
		/// The protected properties below wrap the public getters and setters so that CT and E can
		/// reach them by name.
		/// </summary>
		[kt]
		protected string fc_
		{
			get
			{
				return this.CA();
			}
		}

		[kt]
		protected string f
		{
			get
			{
				return this.Ch();
			}
		}

		[kt]
		protected string fd_
		{
			get
			{
				return this.Ci();
			}
		}

		[kt]
		protected string Q
		{
			get
			{
				return this.Cq();
			}
			set
			{
				this.u(value);
			}
		}

		[kt]
		protected string C
		{
			get
			{
				return this.Ce();
			}
		}

		[kt]
		protected string fe_
		{
			get
			{
				return this.CO();
			}
			set
			{
				this.g(value);
			}
		}

		[kt]
		protected string ff_
		{
			get
			{
				return this.Cr();
			}
			set
			{
				this.h(value);
			}
		}

		[kt]
		protected string H
		{
			get
			{
				return this.CV();
			}
			set
			{
				this.c(value);
			}
		}

		[kt]
		protected string fg_
		{
			get
			{
				return this.iB();
			}
			set
			{
				this.Z(value);
			}
		}

		/// <summary>
		/// Exposes the canonicalization method of the current verifier, converted through iq.t.
		/// </summary>
		[kw("XMLCanonicalizationMethod")]
		public int d
		{
			get
			{
				return this.V();
			}
		}

		[SpecialName]
		public bool iL()
		{
			return this.Cw();
		}

		[kw("XMLSignatureValidity")]
		public int fh_
		{
			get
			{
				return this.Cg();
			}
		}

		/// <summary>
		/// Prepares r for a new signature: it releases the old verifier and signer certificate,
		/// then builds a new verifier. The reference handler is attached after that new verifier is
		/// created; attached earlier, it would belong to the discarded instance and E would never
		/// run.
		/// </summary>
		protected virtual void Ld()
		{
			validateChain = false;
			object instance = verifier;
			kB.s(ref instance);
			verifier = (TElXMLVerifier)instance;
			verifier = new TElXMLVerifier((Component)null);
			if (signerCertificate != null)
			{
				instance = signerCertificate;
				kB.s(ref instance);
				signerCertificate = (Bv)instance;
			}
			referenceList.Clear();
			verifier.OnResolveReference += new TSBXMLResolveReferenceEvent(E);
		}

		/// <summary>
		/// A hook run after a fully successful validation. Returning false turns result 0 into 2.
		/// </summary>
		protected virtual bool Lv()
		{
			return true;
		}

		/// <summary>
		/// Runs only when a signature has ended with result 0.
		/// </summary>
		protected virtual void LB()
		{
			if (validateChain)
				kB.g(1048578, "Certificate chain validation is not supported");
		}

		/// <summary>
		/// Passes namespaceMap and certStorage to Bd.b, then returns the same storage. It is called
		/// again for each lookup and each validation in r.
		/// </summary>
		protected virtual TElCustomCertStorage Lk()
		{
			Bd.b(namespaceMap, certStorage, true);
			return certStorage;
		}

		/// <summary>
		/// Loads the main document from the file, the stream or the bytes, in that order of
		/// preference. Any exception is passed to dj.CU with a loading message.
		/// </summary>
		protected virtual void La()
		{
			try
			{
				W(0, "XMLVerifier.BeforeOpenDocument.XMLDocument", xmlDocument);
				if (!kB.u(inputFile))
				{
					xmlDocument.LoadFromFile(inputFile, encoding, normalizeNewLine);
				}
				else
				{
					Stream source;
					if (inputStream == null)
						source = dj.X(inputBytes);
					else
						source = inputStream;
					try
					{
						xmlDocument.LoadFromStream(source, encoding, normalizeNewLine);
					}
					finally
					{
						// Only a stream built here from inputBytes goes through kB.s. A
						// caller-supplied inputStream is left as it is.
						if ((object)source != (object)inputStream)
						{
							object instance = source;
							kB.s(ref instance);
							source = (Stream)instance;
						}
					}
				}
				W(0, "XMLVerifier.AfterLoadDocument.XMLDocument", xmlDocument);
				// Stripping happens after the AfterLoadDocument callback, so that callback sees
				// the document as loaded.
				if (stripWhitespace)
					iq.UC(xmlDocument);
			}
			catch (Exception ex)
			{
				dj.CU(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Does for dataDocument what La does for xmlDocument, with the dataFile, dataStream and
		/// dataBytes sources and a data-specific error message.
		/// </summary>
		protected void i()
		{
			try
			{
				W(0, "XMLVerifier.BeforeLoadDocument.DataDocument", dataDocument);
				if (!kB.u(dataFile))
				{
					dataDocument.LoadFromFile(dataFile, encoding, normalizeNewLine);
				}
				else
				{
					Stream source;
					if (dataStream == null)
						source = dj.X(dataBytes);
					else
						source = dataStream;
					try
					{
						dataDocument.LoadFromStream(source, encoding, normalizeNewLine);
					}
					finally
					{
						if ((object)source != (object)dataStream)
						{
							object instance = source;
							kB.s(ref instance);
							source = (Stream)instance;
						}
					}
				}
				W(0, "XMLVerifier.AfterLoadDocument.DataDocument", dataDocument);
				if (stripWhitespace)
					iq.UC(dataDocument);
			}
			catch (Exception ex)
			{
				dj.CU(ex, "Failed to load data");
			}
		}

		/// <summary>
		/// Reads the detached data as raw bytes. A file opened through dj.u is passed to kB.s
		/// afterwards, while a caller's dataStream is read but not passed on. With neither
		/// configured, dataBytes keeps its value.
		/// </summary>
		protected void j()
		{
			try
			{
				if (!kB.u(dataFile))
				{
					Stream source = dj.u(dataFile);
					try
					{
						dataBytes = dj.r(source);
					}
					finally
					{
						object instance = source;
						kB.s(ref instance);
						source = (Stream)instance;
					}
				}
				else if (dataStream != null)
				{
					Stream source = dataStream;
					dataBytes = dj.r(source);
				}
			}
			catch (Exception ex)
			{
				dj.CU(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// A hook called once after all signatures of a run have been processed and any removals
		/// done.
		/// </summary>
		protected virtual void LW()
		{
		}

		/// <summary>
		/// Removes the collected signatures. The first loop walks downward, so Delete(i) never
		/// shifts an entry not yet visited. It drops any signature that has an ancestor in the set,
		/// so only outermost signatures reach RemoveSignature. For example, outer at index 0 and
		/// inner at index 1 leave only index 0.
		/// </summary>
		protected virtual void Nd(TElXMLNodeSet signatures)
		{
			for (int i = signatures.Count - 1; i >= 0; i--)
			{
				TElXMLDOMNode node = signatures[i];
				TElXMLDOMNode parent = node.ParentNode;
				while (true)
				{
					if (parent == null)
					{
						break;
					}
					if (signatures.HasNode(parent))
					{
						signatures.Delete(i);
						break;
					}
					parent = parent.ParentNode;
				}
			}
			for (int i = 0, last = signatures.Count - 1; i <= last; i++)
			{
				TElXMLDOMNode node = signatures[i];

				// Each removal uses its own verifier, so the verifier holding the last validation
				// results is not reloaded.
				TElXMLVerifier remover = new TElXMLVerifier((Component)null);
				try
				{
					try
					{
						remover.Load((TElXMLDOMElement)node);
					}
					catch (Exception ex)
					{
						dj.CU(ex, "Failed to load signature data");
					}
					try
					{
						remover.RemoveSignature();
					}
					catch (Exception ex)
					{
						dj.CU(ex, "Operation failed");
					}
				}
				finally
				{
					object instance = remover;
					kB.s(ref instance);
					remover = (TElXMLVerifier)instance;
				}
			}
		}

		protected bool w()
		{
			return SBStrUtils.__Global.StringEquals(dataType, "xml", true);
		}

		/// <summary>
		/// Verifies one signature element. The steps run in order: find the signer certificate,
		/// raise SignatureFound, resolve the references, validate the signature and then its
		/// references, and report the result. Failures while loading go to dj.CU.
		/// </summary>
		protected void r(TElXMLDOMElement signatureElement, bool detached)
		{
			signatureValidity = 1;
			this.Ld();
			try
			{
				this.verifier.Load(signatureElement);
			}
			catch (Exception ex)
			{
				dj.CU(ex, "Failed to load signature data");
			}
			TElXMLKeyInfoX509Data x509Data = null;
			TElX509Certificate certificate = null;
			// Only the first X509Data entry in KeyInfo is used.
			for (int i = 0, last = this.verifier.Signature.KeyInfo.Count - 1; i <= last; i++)
			{
				if (this.verifier.Signature.KeyInfo[i] is TElXMLKeyInfoX509Data)
				{
					x509Data = this.verifier.Signature.KeyInfo[i] as TElXMLKeyInfoX509Data;
					break;
				}
			}
			bool certificateFound = false;
			if (x509Data != null)
			{
				// Takes the embedded certificate if there is one. Otherwise it takes the storage
				// entry at the index returned by get_Chains(0) when chains exist, and else the
				// first certificate in the storage.
				if (x509Data.Certificate != null)
					certificate = x509Data.Certificate;
				else if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0)
				{
					if (x509Data.CertStorage.ChainCount > 0)
						certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
					else
						certificate = x509Data.CertStorage[0];
				}
				// A certificate whose PublicKeyAlgorithm is one of the listed values counts as
				// found. Otherwise the storage from Lk is searched by the first issuer and serial,
				// or failing that by the first subject key identifier.
				if (certificate != null && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))
					certificateFound = true;
				else
				{
					TElCertificateLookup lookup = new TElCertificateLookup((Component)null);
					try
					{
						if (x509Data.IssuerSerialCount > 0)
						{
							lookup.Criteria = 1025;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = 3;
							certificateFound = this.Lk().FindFirst(lookup) >= 0;
						}
						else
						{
							if (x509Data.SKICount > 0)
							{
								lookup.Criteria = 128;
								lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
								lookup.Options = 3;
								certificateFound = this.Lk().FindFirst(lookup) >= 0;
							}
						}
					}
					finally
					{
						object instance = lookup;
						kB.s(ref instance);
						lookup = (TElCertificateLookup)instance;
					}
				}
			}
			bool validate = true;
			if (events != null)
			{
				// The flags are wrapped in bool arrays and read back after the event, so a handler
				// can turn validation off or request chain validation.
				bool[] validateFlag = kB.ey(validate);
				bool[] validateChainFlag = kB.ey(validateChain);
				// The event arguments come from the first available of these, in order: no
				// X509Data, issuer and serial, subject key identifier, the certificate itself, or
				// empty values.
				if (x509Data == null)
					events.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), certificateFound, validateFlag, validateChainFlag);
				else if (x509Data.IssuerSerialCount > 0)
					events.FireSignatureFound(x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), certificateFound, validateFlag, validateChainFlag);
				else if (x509Data.SKICount > 0)
					events.FireSignatureFound("", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), certificateFound, validateFlag, validateChainFlag);
				else if (certificate != null)
				{
					byte[] keyIdentifier;
					if ((2 & certificate.Extensions.Included) == 2)
						keyIdentifier = certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
					else
						keyIdentifier = kB.y();
					events.FireSignatureFound(certificate.IssuerRDN.SaveToDNString(), certificate.SerialNumber, keyIdentifier, certificateFound, validateFlag, validateChainFlag);
				}
				else
					events.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), certificateFound, validateFlag, validateChainFlag);
				validate = kB.eF(validateFlag);
				validateChain = kB.eF(validateChainFlag);
				if (!validate && !certificateFound)
					signatureValidity = 3;
			}
			// First detached pass. A reference already resolved is skipped, unless the signature
			// is a direct child of the document and both detachedResourceUri and the URI are
			// empty. In that case the empty URI is pointed at the detached data.
			if (detached)
			{
				for (int i = 0, last = this.verifier.References.Count - 1; i <= last; i++)
				{
					TElXMLReference reference = this.verifier.References[i];
					if (reference.IsURIResolved() && !((this.verifier.Signature.XMLElement.ParentNode is TElXMLDOMDocument) && kB.u(detachedResourceUri) && kB.u(reference.URI)))
					{
					}
					else
					{
						if (!kB.u(detachedResourceUri) && !SBStrUtils.__Global.StringStartsWith(reference.URI, detachedResourceUri))
							continue;
						string relativeUri;
						if (!kB.u(detachedResourceUri))
						{
							// Cuts the prefix from the URI. For example, with prefix "res/" and
							// URI "res/#obj1", relativeUri becomes "#obj1".
							int prefixLength = detachedResourceUri != null ? detachedResourceUri.Length : 0;
							int uriLength = reference.URI != null ? reference.URI.Length : 0;
							relativeUri = SBStrUtils.__Global.StringSubstring(reference.URI, prefixLength, uriLength - prefixLength);
						}
						else
							relativeUri = reference.URI;
						string id;
						// An empty relative URI means the whole data. Its document element is
						// used, or a copy of dataBytes when the data was loaded as bytes.
						if (SBStrUtils.__Global.StringIsEmpty(relativeUri))
						{
							if (dataDocument.DocumentElement != null)
								reference.URINode = dataDocument.DocumentElement;
							else
								reference.URIData = SBUtils.__Global.CloneArray(dataBytes);
						}
						else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(relativeUri, out id))
						{
							// The ID lookup tries the configured attribute name and namespace
							// first, then the library's default lookup, and then the "*" form.
							reference.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, id, idAttributeName, idAttributeNamespaceUri);
							if (reference.URINode == null)
							{
								reference.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, id);
								if (reference.URINode == null)
									reference.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, id, "*");
							}
						}
					}
				}
			}
			// Second pass, against the main document. Detached references that match the prefix
			// are skipped, and an empty URI takes the main document element.
			for (int i = 0, last = this.verifier.References.Count - 1; i <= last; i++)
			{
				TElXMLReference reference = this.verifier.References[i];
				if (reference.IsURIResolved())
				{
				}
				else
				{
					if (detached && !kB.u(detachedResourceUri) && SBStrUtils.__Global.StringStartsWith(reference.URI, detachedResourceUri))
						continue;
					string uri = reference.URI;
					if (SBStrUtils.__Global.StringIsEmpty(uri))
						reference.URINode = xmlDocument.DocumentElement;
					else
					{
						string id;
						if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
						{
							reference.URINode = SBXMLUtils.__Global.FindElementById(xmlDocument.DocumentElement, id, idAttributeName, idAttributeNamespaceUri);
							if (reference.URINode == null)
							{
								reference.URINode = SBXMLUtils.__Global.FindElementById(xmlDocument.DocumentElement, id);
								if (reference.URINode == null)
									reference.URINode = SBXMLUtils.__Global.FindElementById(xmlDocument.DocumentElement, id, "*");
							}
						}
					}
				}
			}
			// Copies the resolved references into referenceList before validation, so E can serve
			// them during ValidateSignature.
			iq.g(this.verifier.References, referenceList, true);
			if (!validate)
			{
				signatureValidity = 1;
				return;
			}
			// The HMAC signature method is rejected through kB.g.
			if (this.verifier.SignatureMethodType == TElXMLSignatureMethodType.xmtHMAC)
				kB.g(39845891, "Unsupported signature method type");
			bool valid;
			// An exception from ValidateSignature gives 4 instead of propagating.
			try
			{
				W(0, "XMLVerifier.BeforeValidateSignature.XMLVerifier", this.verifier);
				valid = this.verifier.ValidateSignature(this.Lk());
				if (valid)
					signatureValidity = 0;
				else
					signatureValidity = 2;
			}
			catch (Exception)
			{
				signatureValidity = 4;
			}
			// The signer certificate is cloned whatever the outcome, so it is available even after
			// a failed validation.
			if (this.verifier.SignerCertificate != null)
			{
				signerCertificate = new Bv();
				this.verifier.SignerCertificate.Clone((TElX509Certificate)signerCertificate.H, true);
			}
			if (signatureValidity == 0)
			{
				W(0, "XMLVerifier.BeforeValidateReference.XMLVerifier", this.verifier);
				// References are checked only after the signature itself validates. The loop keeps
				// going after a failure, so every reference is reported.
				for (int i = 0, last = this.verifier.References.Count - 1; i <= last; i++)
				{
					if (this.verifier.References[i] != null)
					{
						valid = this.verifier.ValidateReference(this.verifier.References[i]);
						if (events != null)
							events.FireReferenceValidated(this.verifier.References[i].ID, this.verifier.References[i].URI, this.verifier.References[i].RefType, i, valid);
						if (!valid)
							signatureValidity = 5;
					}
				}
			}
			if (signatureValidity == 0 && !this.Lv())
				signatureValidity = 2;
			// The signer is described by the first available of these: the cloned certificate, no
			// key data, issuer and serial, or subject key identifier.
			if (events != null)
			{
				TElXMLKeyInfoX509Data signerKeyData = this.verifier.SignerKeyData as TElXMLKeyInfoX509Data;
				if (signerCertificate != null)
					events.FireSignatureValidated(signerCertificate.xk(), signerCertificate.ns(), signerCertificate.xj(), signatureValidity);
				else if (signerKeyData == null)
					events.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signatureValidity);
				else if (signerKeyData.IssuerSerialCount > 0)
					events.FireSignatureValidated(signerKeyData[0].SaveToDNString(), signerKeyData.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), signatureValidity);
				else if (signerKeyData.SKICount > 0)
					events.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), signerKeyData.get_SKIs(0), signatureValidity);
			}
			if (signatureValidity == 0)
				this.LB();
		}

		/// <summary>
		/// Runs the input checks before any loading, then loads and verifies every signature found.
		/// The finally block always clears certStorage and the verifying flag, even when a
		/// signature throws.
		/// </summary>
		protected void b(bool detached)
		{
			allSignaturesValid = true;
			signatureValidity = 1;
			if (kB.u(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0))
				kB.g(1048578, "Neither input filename nor an input stream have been provided");
			if (!kB.u(inputFile) && inputStream != null)
				kB.g(1048578, "Either input filename or input stream should be specified, but not both");
			if (!kB.u(inputFile) && !File.Exists(inputFile))
				kB.g(39845889, "The input file does not exist");
			if (detached)
			{
				if (kB.u(dataFile) && dataStream == null && (dataBytes == null || dataBytes.Length == 0))
					kB.g(1048578, "Neither data filename nor a data stream have been provided");
				if (!kB.u(dataFile) && dataStream != null)
					kB.g(1048578, "Either data filename or data stream should be specified, but not both");
				if (!kB.u(dataFile) && !File.Exists(dataFile))
					kB.g(39845890, "Data file does not exist");
			}
			this.La();
			try
			{
				verifying = true;
				if (detached)
					if (this.w())
						this.i();
					else
					{
						object document = dataDocument;
						kB.s(ref document);
						dataDocument = (TElXMLDOMDocument)document;
						dataDocument = new TElXMLDOMDocument();
						if (!kB.u(dataFile) || dataStream != null)
							this.j();
					}
				TElXMLNodeSet signatures = null;
				TElXMLNodeSet removable = null;
				try
				{
					// An empty signaturePath uses the default search iq.UQ. Otherwise the path is
					// evaluated with pathOptions.
					if (kB.u(signaturePath))
						signatures = iq.UQ(xmlDocument);
					else
						signatures = iq.q(xmlDocument, signaturePath, pathOptions);
					if (signatures != null)
					{
						for (int i = 0, last = signatures.Count - 1; i <= last; i++)
						{
							TElXMLDOMNode node = signatures[i];
							if (!(node is TElXMLDOMElement))
								continue;
							this.r((TElXMLDOMElement)node, detached);
							if (signatureValidity != 0)
								allSignaturesValid = false;
							// Removal waits until after the loop, so the set being iterated is not
							// changed while signatures are processed.
							if (removeSignatures)
							{
								if (removable == null)
									removable = new TElXMLNodeSet(false);
								removable.Add(node);
							}
						}
						if (removable != null && removable.Count > 0)
							this.Nd(removable);
					}
				}
				finally
				{
					object set = signatures;
					kB.s(ref set);
					signatures = (TElXMLNodeSet)set;
					set = removable;
					kB.s(ref set);
					removable = (TElXMLNodeSet)set;
				}
				LW();
			}
			finally
			{
				verifying = false;
				certStorage.Clear();
				if (!kB.u(dataFile) || dataStream != null)
					dataBytes = kB.y();
			}
		}

		/// <summary>
		/// Handles OnResolveReference. It finds the reference's index by identity and raises
		/// ResolveReference so a handler can fill that referenceList entry. Then it applies the
		/// entry: a non-empty entry.iV() is resolved with iq.y against xmlDocument, and otherwise
		/// non-empty entry.im() bytes are copied into URIData.
		/// </summary>
		protected void E(object sender, string uri, TElXMLReference reference)
		{
			if (this.verifier == null)
				return;
			int index = -1;
			for (int i = 0, last = this.verifier.References.Count - 1; i <= last; i++)
			{
				if ((object)this.verifier.References[i] == (object)reference)
				{
					index = i;
					break;
				}
			}
			if (index < 0 || index >= referenceList.get_Count())
				return;
			if (events != null)
				events.FireResolveReference(uri, index);
			// The count is checked again because the event handler may have changed referenceList.
			if (index >= referenceList.get_Count())
				return;
			ia entry = referenceList.e(index);
			if (!kB.u(entry.iV()))
			{
				TElXMLDOMElement element = iq.y(xmlDocument, entry.iV(), pathOptions);
				if (element != null)
					reference.URINode = element;
			}
			else
			{
				byte[] data = entry.im();
				int length;
				if (data != null)
					length = data.Length;
				else
					length = 0;
				if (length > 0)
				{
					reference.URIData = SBUtils.__Global.CloneArray(entry.im());
				}
			}
		}

		public string y()
		{
			return inputFile;
		}

		public void i(string value)
		{
			inputFile = value;
		}

		public string g()
		{
			return dataFile;
		}

		public void n(string value)
		{
			dataFile = value;
		}

		public Stream s()
		{
			return inputStream;
		}

		public void q(Stream value)
		{
			inputStream = value;
		}

		public Stream A()
		{
			return dataStream;
		}

		public void y(Stream value)
		{
			dataStream = value;
		}

		public byte[] h()
		{
			return inputBytes;
		}

		public void V(byte[] value)
		{
			inputBytes = kB.eJ(value);
		}

		public string e()
		{
			return encoding;
		}

		public void w(string value)
		{
			encoding = value;
		}

		public virtual Bw Lz()
		{
			return activeNamespaceMap;
		}

		/// <summary>
		/// Copies the given map into the owned namespaceMap instead of keeping the caller's object.
		/// Passing null clears it and makes Lz return null, while Lk keeps using the now-empty
		/// owned map.
		/// </summary>
		public virtual void Nv(Bw value)
		{
			if (value != activeNamespaceMap)
				if (value != null)
				{
					namespaceMap.CS(value);
					activeNamespaceMap = namespaceMap;
				}
				else
				{
					namespaceMap.Clear();
					activeNamespaceMap = null;
				}
		}

		public Bv q()
		{
			return signerCertificate;
		}

		public string O()
		{
			return signaturePath;
		}

		public void A(string value)
		{
			signaturePath = value;
		}

		public iB r()
		{
			return activePathOptions;
		}

		/// <summary>
		/// Same pattern for pathOptions. b and E read pathOptions directly, so after t(null) they
		/// use the cleared options.
		/// </summary>
		public void t(iB value)
		{
			if (value != activePathOptions)
				if (value != null)
				{
					pathOptions.CS(value);
					activePathOptions = pathOptions;
				}
				else
				{
					pathOptions.Clear();
					activePathOptions = null;
				}
		}

		public int V()
		{
			return iq.t(verifier.CanonicalizationMethod);
		}

		public string Ci()
		{
			return verifier.InclusiveNamespacesPrefixList;
		}

		/// <summary>
		/// Derives the signature method name from the current verifier and its signer certificate.
		/// </summary>
		public string Cj()
		{
			return zw.Py(iq.K(verifier.SignatureMethod, verifier.SignerCertificate));
		}

		public bool Cw()
		{
			return SBXMLSec.__Global.IsRSAPSSSignatureMethod(verifier.SignatureMethod);
		}

		public ii Cy()
		{
			return referenceList;
		}

		public int Cg()
		{
			return signatureValidity;
		}

		public bool Cs()
		{
			return allSignaturesValid;
		}

		public string CA()
		{
			return verifier.KeyName;
		}

		/// <summary>
		/// Any compliance value not listed here is reported as "XML-DSig".
		/// </summary>
		public string Ch()
		{
			switch (verifier.SignatureCompliance)
			{
				case TElXMLSignatureCompliance.xscEBICS:
					return "EBICS";
				case TElXMLSignatureCompliance.xscEBICS_H3:
					return "EBICS_H3";
				case TElXMLSignatureCompliance.xscEBICS_H4:
					return "EBICS_H4";
				case TElXMLSignatureCompliance.xscEBICS_H5:
					return "EBICS_H5";
				case TElXMLSignatureCompliance.xscXMLDSig:
					return "XML-DSig";
				default:
					return "XML-DSig";
			}
		}

		/// <summary>
		/// Returns an empty string until a signature has been loaded into the verifier.
		/// </summary>
		public string Ce()
		{
			if (verifier.Signature != null)
				return verifier.Signature.ID;
			else
				return "";
		}

		public string Cq()
		{
			return detachedResourceUri;
		}

		public void u(string value)
		{
			detachedResourceUri = value;
		}

		public string CO()
		{
			return idAttributeName;
		}

		public void g(string value)
		{
			idAttributeName = value;
		}

		public string Cr()
		{
			return idAttributeNamespaceUri;
		}

		public void h(string value)
		{
			idAttributeNamespaceUri = value;
		}

		public string CV()
		{
			return dataType;
		}

		/// <summary>
		/// Keeps the caller's spelling for accepted values. For example, "DATA" is stored as
		/// "DATA", while "text" becomes "XML".
		/// </summary>
		public void c(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "xml", true))
			{
				dataType = value;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "data", true))
			{
				dataType = value;
			}
			else
				dataType = "XML";
		}

		public string iB()
		{
			return tempPath;
		}

		public void Z(string value)
		{
			tempPath = value;
		}

		/// <summary>
		/// A descriptor for rsL. Its static instance x is what NG returns, and d builds a new rsL
		/// from an owner and a parameter.
		/// </summary>
		public class Wk : dk.kA
		{
			internal static readonly rsL.Wk x = new rsL.Wk();

			public Wk()
			{
			}

			[SpecialName]
			public override Type NQ()
			{
				return typeof(rsL);
			}

			public override object d(object owner, object parameter)
			{
				return new rsL(owner, parameter);
			}

			public override void NI()
			{
				base.NI();
			}

			public override void Nx()
			{
				base.Nx();
			}
		}
	}

	/// <summary>
	/// Carries only its ke attribute and an empty constructor.
	/// </summary>
	[ke("SOAPSignatureType")]
	public class rsB
	{
		public rsB()
		{
		}
	}
}
