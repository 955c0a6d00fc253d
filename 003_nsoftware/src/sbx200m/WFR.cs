/*
 * Verifies the XML signatures in a document, either enveloped in it or covering separate detached
 * data, and reports each signature's outcome through the owner's events. A verify call goes to
 * DoVerify. DoVerify checks the input sources, loads the XML document, and in detached mode loads
 * the data as XML or as raw bytes. It then collects the signature elements and runs
 * VerifySignature on each. VerifySignature rebuilds the shared verifier, finds the signer, binds
 * every reference to a node or to bytes, and validates the signature and then the references,
 * leaving a code in validity. During validation the verifier calls HandleResolveReference, which
 * reads the references collection that VerifySignature filled. certStorage is refilled from
 * knownCertificates whenever it is requested and is cleared at the end of each run.
 */
using System;
using System.ComponentModel;

namespace sbx200m
{
	[lO("XMLVerifier", 1796, "")]
	public class WFR : lA
	{
		/// <summary>
		/// Set only when the component given to the constructor is a WFk; when it is null, every
		/// event call in this class is skipped.
		/// </summary>
		protected WFk owner;
		protected SBXMLCore.TElXMLDOMDocument xmlDocument;
		protected SBXMLCore.TElXMLDOMDocument dataDocument;
		protected SBXMLSig.TElXMLVerifier verifier;
		protected string inputFile;
		protected string dataFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream dataStream;
		protected byte[] inputBytes;
		protected byte[] dataBytes;
		protected string dataType;
		protected string encoding;
		protected bool normalizeNewLine;
		protected bool stripWhitespace;
		/// <summary>
		/// knownCertificates is the working collection. knownCertificatesRef is what DZ returns: it
		/// points at knownCertificates after a non-null assignment and is null after a null one.
		/// </summary>
		protected kk knownCertificates;
		protected kk knownCertificatesRef;
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		protected kQ signingCertificate;
		protected uX references;
		protected string signaturePath;
		/// <summary>
		/// Same pairing as the certificates: namespaces is the working set passed to the path
		/// lookups, and namespacesRef is what z returns.
		/// </summary>
		protected ij namespaces;
		protected ij namespacesRef;
		/// <summary>
		/// Result code of the last signature handled. It is 0 when the signature and all its
		/// references pass, and 1 when the signature was not checked or the handler declined it. It
		/// is 2 when the signature value fails or IsSignatureAccepted rejects it, 4 when validation
		/// threw, and 5 when a reference fails.
		/// </summary>
		protected int validity;
		/// <summary>
		/// Reset to true at the start of each run and cleared by any signature whose validity is
		/// not 0, so a document with no signatures stays true.
		/// </summary>
		protected bool allSignaturesValid;
		protected string detachedResourceUri;
		protected string idAttributeName;
		protected string idAttributeNamespaceUri;
		protected string tempPath;
		protected bool validateChain;
		protected bool processing;
		protected bool removeSignatures;
		/// <summary>
		/// Keeps the owner only when the component has the expected type; any other value leaves
		/// owner unchanged.
		/// </summary>
		protected virtual void AssignOwner(object component)
		{
			if (component is WFk)
				owner = (WFk) component;
		}

		/// <summary>
		/// Must run before each signature is loaded. Otherwise the previous signature's verifier,
		/// signer certificate and references would carry over into the next result. validateChain
		/// is also reset, so the handler decides afresh for each signature.
		/// </summary>
		protected virtual void ResetVerifier()
		{
			validateChain = false;
			object temp = verifier;
			lj.MY(ref temp);
			verifier = (SBXMLSig.TElXMLVerifier) temp;
			verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component) null);
			if (signingCertificate != null)
			{
				temp = signingCertificate;
				lj.MY(ref temp);
				signingCertificate = (kQ) temp;
			}
			references.Clear();
			// The resolve handler has to be attached to each new verifier; without it, references
			// the verifier cannot resolve itself get no help from the owner.
			verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(HandleResolveReference);
		}

		/// <summary>
		/// Subclass hook; returning false downgrades an otherwise valid result from 0 to 2.
		/// </summary>
		protected virtual bool IsSignatureAccepted()
		{
			return true;
		}

		/// <summary>
		/// Reached only for a fully valid signature. If the handler requested chain validation,
		/// lj.H is called with the not-supported message.
		/// </summary>
		protected virtual void ValidateCertificateChain()
		{
			if (validateChain)
				lj.H(1048578, "Certificate chain validation is not supported");
		}

		/// <summary>
		/// Passes knownCertificates and certStorage to RD.a on every request, so certificates
		/// assigned between runs are used by the next lookup or validation.
		/// </summary>
		protected virtual SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
		{
			RD.a(knownCertificates, certStorage, true);
			return certStorage;
		}

		/// <summary>
		/// Source order: a non-empty inputFile wins; otherwise inputStream is used, or a stream
		/// made from inputBytes when no stream is set. Only a stream made here is passed to lj.MY
		/// afterwards; the caller's inputStream is left as it is. Any failure, including one raised
		/// in the event hooks, goes to el.c with the load message.
		/// </summary>
		protected virtual void LoadXmlDocument()
		{
			try
			{
				this.E(0, "XMLVerifier.BeforeOpenDocument.XMLDocument", xmlDocument);
				if (!lj.MA(inputFile))
					xmlDocument.LoadFromFile(inputFile, encoding, normalizeNewLine);
				else
				{
					System.IO.Stream stream;
					if (inputStream == null)
						stream = el.f(inputBytes);
					else
						stream = inputStream;
					try
					{
						xmlDocument.LoadFromStream(stream, encoding, normalizeNewLine);
					}
					finally
					{
						if (stream != inputStream)
						{
							object temp = stream;
							lj.MY(ref temp);
							stream = (System.IO.Stream) temp;
						}
					}
				}
				this.E(0, "XMLVerifier.AfterLoadDocument.XMLDocument", xmlDocument);
				// Stripping runs after the after-load hook, so the hook sees the document as it
				// was parsed.
				if (stripWhitespace)
					uF.bv(xmlDocument);
			}
			catch (System.Exception ex)
			{
				el.c(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Loads the detached data the same way LoadXmlDocument loads the input, from dataFile,
		/// dataStream or dataBytes. DoVerify calls it only when the data type is xml.
		/// </summary>
		protected void LoadDataDocument()
		{
			try
			{
				this.E(0, "XMLVerifier.BeforeLoadDocument.DataDocument", dataDocument);
				if (!lj.MA(dataFile))
					dataDocument.LoadFromFile(dataFile, encoding, normalizeNewLine);
				else
				{
					System.IO.Stream stream;
					if (dataStream == null)
						stream = el.f(dataBytes);
					else
						stream = dataStream;
					try
					{
						dataDocument.LoadFromStream(stream, encoding, normalizeNewLine);
					}
					finally
					{
						if (stream != dataStream)
						{
							object temp = stream;
							lj.MY(ref temp);
							stream = (System.IO.Stream) temp;
						}
					}
				}
				this.E(0, "XMLVerifier.AfterLoadDocument.DataDocument", dataDocument);
				if (stripWhitespace)
					uF.bv(dataDocument);
			}
			catch (System.Exception ex)
			{
				el.c(ex, "Failed to load data");
			}
		}

		/// <summary>
		/// Fills dataBytes for non-XML detached data. From dataFile, a stream opened by el.U is
		/// read through el.b and then passed to lj.MY. From dataStream, the caller's stream is read
		/// and kept. With neither source set, dataBytes is left unchanged.
		/// </summary>
		protected void LoadDataBytes()
		{
			try
			{
				System.IO.Stream stream;
				if (!lj.MA(dataFile))
				{
					stream = el.U(dataFile);
					try
					{
						dataBytes = el.b(stream);
					}
					finally
					{
						object temp = stream;
						lj.MY(ref temp);
						stream = (System.IO.Stream) temp;
					}
				}
				else if (dataStream != null)
				{
					stream = dataStream;
					dataBytes = el.b(stream);
				}
			}
			catch (System.Exception ex)
			{
				el.c(ex, "Failed to load the file");
			}
		}

		protected virtual void AfterVerify()
		{
		}

		/// <summary>
		/// The first pass walks backwards so that deleting entry i does not shift entries still to
		/// be visited. It drops every signature that has an ancestor in the set; for example, with
		/// [A, B] where B sits inside A, only A stays. Each remaining signature is then loaded into
		/// its own verifier and removed from the document.
		/// </summary>
		protected virtual void RemoveSignatures(SBXMLCore.TElXMLNodeSet signatures)
		{
			SBXMLCore.TElXMLDOMNode node;
			for (int i = signatures.Count - 1; i >= 0; i--)
			{
				node = signatures[i];
				SBXMLCore.TElXMLDOMNode parent = node.ParentNode;
				while (parent != null)
				{
					if (signatures.HasNode(parent))
					{
						signatures.Delete(i);
						break;
					}
					parent = parent.ParentNode;
				}
			}
			int last = signatures.Count - 1;
			for (int i = 0; i <= last; i++)
			{
				node = signatures[i];
				SBXMLSig.TElXMLVerifier remover = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component) null);
				try
				{
					try
					{
						remover.Load((SBXMLCore.TElXMLDOMElement) node);
					}
					catch (System.Exception ex)
					{
						el.c(ex, "Failed to load signature data");
					}
					try
					{
						remover.RemoveSignature();
					}
					catch (System.Exception ex)
					{
						el.c(ex, "Operation failed");
					}
				}
				finally
				{
					object temp = remover;
					lj.MY(ref temp);
					remover = (SBXMLSig.TElXMLVerifier) temp;
				}
			}
		}

		/// <summary>
		/// Case-insensitive, so "xml" and "XML" both match; aX only ever stores "xml", "data" (in
		/// any case) or "XML".
		/// </summary>
		protected bool IsXmlDataType()
		{
			return SBStrUtils.__Global.StringEquals(dataType, "xml", true);
		}

		protected void VerifySignature(SBXMLCore.TElXMLDOMElement signatureElement, bool detached)
		{
			// Starting at 1 means a run that stops early reports "not checked".
			validity = 1;
			this.ResetVerifier();
			try
			{
				verifier.Load(signatureElement);
			}
			catch (System.Exception ex)
			{
				el.c(ex, "Failed to load signature data");
			}
			SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
			SBX509.TElX509Certificate certificate = null;
			// Only the first X509Data entry in KeyInfo is used; later ones are ignored.
			int last = verifier.Signature.KeyInfo.Count - 1;
			for (int i = 0; i <= last; i++)
			{
				if (verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
				{
					x509Data = verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
					break;
				}
			}
			bool signerFound = false;
			SBCustomCertStorage.TElCertificateLookup lookup;
			object temp;
			if (x509Data != null)
			{
				// An embedded certificate is preferred. Otherwise one is taken from the attached
				// storage: the index returned for its first chain when chains exist, else entry 0.
				if (x509Data.Certificate != null)
					certificate = x509Data.Certificate;
				else if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0)
				{
					if (x509Data.CertStorage.ChainCount > 0)
						certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
					else
						certificate = x509Data.CertStorage[0];
				}
				// A certificate with one of the listed PublicKeyAlgorithm codes counts as the
				// signer straight away. Otherwise known certificates are searched by issuer and
				// serial number, or failing that by subject key identifier.
				if (certificate != null && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))
					signerFound = true;
				else
				{
					lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component) null);
					try
					{
						if (x509Data.IssuerSerialCount > 0)
						{
							lookup.Criteria = 1025;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = 3;
							// FindFirst yields an index; any non-negative value means a known
							// certificate matched.
							signerFound = this.GetCertStorage().FindFirst(lookup) >= 0;
						}
						else if (x509Data.SKICount > 0)
						{
							lookup.Criteria = 128;
							lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							lookup.Options = 3;
							signerFound = this.GetCertStorage().FindFirst(lookup) >= 0;
						}
					}
					finally
					{
						temp = lookup;
						lj.MY(ref temp);
						lookup = (SBCustomCertStorage.TElCertificateLookup) temp;
					}
				}
			}
			bool proceed = true;
			bool[] proceedRef, validateChainRef;
			byte[] keyIdentifier;
			// The handler receives the signer's identifiers and signerFound. It can change proceed
			// and validateChain through the arrays made by lj.Mu, which are read back with lj.MV.
			if (owner != null)
			{
				proceedRef = lj.Mu(proceed);
				validateChainRef = lj.Mu(validateChain);
				if (x509Data == null)
					owner.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signerFound, proceedRef, validateChainRef);
				else if (x509Data.IssuerSerialCount > 0)
					owner.FireSignatureFound(x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), signerFound, proceedRef, validateChainRef);
				else if (x509Data.SKICount > 0)
					owner.FireSignatureFound("", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), signerFound, proceedRef, validateChainRef);
				else if (certificate != null)
				{
					// The subject key identifier is taken from the certificate only when bit 2 of
					// Extensions.Included is set; otherwise the value from lj.g() is sent.
					if ((2 & certificate.Extensions.Included) == 2)
						keyIdentifier = certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
					else
						keyIdentifier = lj.g();
					owner.FireSignatureFound(certificate.IssuerRDN.SaveToDNString(), certificate.SerialNumber, keyIdentifier, signerFound, proceedRef, validateChainRef);
				}
				else
					owner.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signerFound, proceedRef, validateChainRef);
				proceed = lj.MV(proceedRef);
				validateChain = lj.MV(validateChainRef);
				if (!proceed && !signerFound)
					validity = 3;
			}
			SBXMLSec.TElXMLReference reference;
			string uri, id;
			// Detached pass. A reference the verifier already resolved is skipped, unless the
			// signature's parent is the document itself and both detachedResourceUri and the
			// reference URI are empty. With a prefix set, only URIs starting with it are bound,
			// and the prefix is cut off: prefix "doc/" and URI "doc/#a" leave "#a".
			if (detached)
			{
				last = verifier.References.Count - 1;
				for (int i = 0; i <= last; i++)
				{
					reference = verifier.References[i];
					if (reference.IsURIResolved() && !(verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && lj.MA(detachedResourceUri) && lj.MA(reference.URI)))
						continue;
					if (!lj.MA(detachedResourceUri) && !SBStrUtils.__Global.StringStartsWith(reference.URI, detachedResourceUri))
						continue;
					if (!lj.MA(detachedResourceUri))
					{
						int prefixLength = detachedResourceUri != null ? detachedResourceUri.Length : 0;
						int uriLength = reference.URI != null ? reference.URI.Length : 0;
						uri = SBStrUtils.__Global.StringSubstring(reference.URI, prefixLength, uriLength - prefixLength);
					}
					else
						uri = reference.URI;
					// An empty remainder binds the whole data document. When that document has no
					// root element, as with non-XML data, the raw dataBytes are bound instead.
					if (SBStrUtils.__Global.StringIsEmpty(uri))
					{
						if (dataDocument.DocumentElement != null)
							reference.URINode = dataDocument.DocumentElement;
						else
							reference.URIData = SBUtils.__Global.CloneArray(dataBytes);
					}
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
					{
						// The ID lookup tries the configured attribute name and namespace first,
						// then the default ID attribute, then "*".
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
			// Binds the references still unresolved to the signed document itself. References
			// under the detached prefix are skipped here, so one that found no data target is not
			// bound to the signed document by mistake.
			last = verifier.References.Count - 1;
			for (int i = 0; i <= last; i++)
			{
				reference = verifier.References[i];
				if (reference.IsURIResolved())
					continue;
				if (detached && !lj.MA(detachedResourceUri) && SBStrUtils.__Global.StringStartsWith(reference.URI, detachedResourceUri))
					continue;
				uri = reference.URI;
				if (SBStrUtils.__Global.StringIsEmpty(uri))
					reference.URINode = xmlDocument.DocumentElement;
				else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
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
			// references is refreshed from verifier.References before validation;
			// HandleResolveReference looks up its entries by the same index.
			uF.I(verifier.References, references, true);
			// When the handler declined, the result is 1 and no validation or validated event
			// follows.
			if (!proceed)
			{
				validity = 1;
				return;
			}
			if (verifier.SignatureMethodType == 1)
				lj.H(39845891, "Unsupported signature method type");
			bool valid;
			// ValidateSignature returning true gives 0 and false gives 2; any exception gives 4
			// instead of reaching the caller.
			try
			{
				this.E(0, "XMLVerifier.BeforeValidateSignature.XMLVerifier", verifier);
				valid = verifier.ValidateSignature(this.GetCertStorage());
				if (valid)
					validity = 0;
				else
					validity = 2;
			}
			catch (System.Exception)
			{
				validity = 4;
			}
			// The signer certificate is cloned into a new kQ so it stays readable after the
			// verifier is replaced for the next signature.
			if (verifier.SignerCertificate != null)
			{
				signingCertificate = new kQ();
				verifier.SignerCertificate.Clone((SBX509.TElX509Certificate) signingCertificate.L, true);
			}
			// References are checked only after the signature value passes. Every reference is
			// checked and reported even after one fails, and any failure sets 5.
			if (validity == 0)
			{
				this.E(0, "XMLVerifier.BeforeValidateReference.XMLVerifier", verifier);
				last = verifier.References.Count - 1;
				for (int i = 0; i <= last; i++)
				{
					if (verifier.References[i] != null)
					{
						valid = verifier.ValidateReference(verifier.References[i]);
						if (owner != null)
							owner.FireReferenceValidated(verifier.References[i].ID, verifier.References[i].URI, verifier.References[i].RefType, i, valid);
						if (!valid)
							validity = 5;
					}
				}
			}
			if (validity == 0 && !this.IsSignatureAccepted())
				validity = 2;
			// The signer is reported from the cloned certificate, or else from SignerKeyData. X509
			// key data that has neither issuer-serial nor SKI entries fires no event.
			if (owner != null)
			{
				if (signingCertificate != null)
					owner.FireSignatureValidated(signingCertificate.Mr(), signingCertificate.Cn(), signingCertificate.MT(), validity);
				else
				{
					SBXMLSec.TElXMLKeyInfoX509Data signerData = verifier.SignerKeyData as SBXMLSec.TElXMLKeyInfoX509Data;
					if (signerData == null)
						owner.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), validity);
					else if (signerData.IssuerSerialCount > 0)
						owner.FireSignatureValidated(signerData[0].SaveToDNString(), signerData.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), validity);
					else if (signerData.SKICount > 0)
						owner.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), signerData.get_SKIs(0), validity);
				}
			}
			if (validity == 0)
				this.ValidateCertificateChain();
		}

		/// <summary>
		/// The input must be exactly one of inputFile or inputStream, or else non-empty inputBytes,
		/// and a named file must exist. Detached mode applies the same rules to the data file,
		/// stream and bytes. Each broken rule goes to lj.H with its message.
		/// </summary>
		protected void DoVerify(bool detached)
		{
			allSignaturesValid = true;
			validity = 1;
			bool noInput;
			if (lj.MA(inputFile) && inputStream == null)
			{
				int inputLength = inputBytes != null ? inputBytes.Length : 0;
				noInput = inputLength == 0;
			}
			else
				noInput = false;
			if (noInput)
				lj.H(1048578, "Neither input filename nor an input stream have been provided");
			if (!lj.MA(inputFile) && inputStream != null)
				lj.H(1048578, "Either input filename or input stream should be specified, but not both");
			if (!lj.MA(inputFile) && !System.IO.File.Exists(inputFile))
				lj.H(39845889, "The input file does not exist");
			if (detached)
			{
				bool noData;
				if (lj.MA(dataFile) && dataStream == null)
				{
					int dataLength = dataBytes != null ? dataBytes.Length : 0;
					noData = dataLength == 0;
				}
				else
					noData = false;
				if (noData)
					lj.H(1048578, "Neither data filename nor a data stream have been provided");
				if (!lj.MA(dataFile) && dataStream != null)
					lj.H(1048578, "Either data filename or data stream should be specified, but not both");
				if (!lj.MA(dataFile) && !System.IO.File.Exists(dataFile))
					lj.H(39845890, "Data file does not exist");
			}
			// The XML document is loaded before processing is set and outside the try, so a load
			// failure skips the cleanup below.
			this.LoadXmlDocument();
			try
			{
				processing = true;
				object temp;
				if (detached)
				{
					if (this.IsXmlDataType())
						this.LoadDataDocument();
					else
					{
						temp = dataDocument;
						lj.MY(ref temp);
						dataDocument = (SBXMLCore.TElXMLDOMDocument) temp;
						dataDocument = new SBXMLCore.TElXMLDOMDocument();
						if (!lj.MA(dataFile) || dataStream != null)
							this.LoadDataBytes();
					}
				}
				SBXMLCore.TElXMLNodeSet signatures = null;
				SBXMLCore.TElXMLNodeSet toRemove = null;
				try
				{
					// Without signaturePath, the signatures come from uF.bb. Otherwise
					// signaturePath is resolved by uF.j using the namespaces set.
					if (lj.MA(signaturePath))
						signatures = uF.bb(xmlDocument);
					else
						signatures = uF.j(xmlDocument, signaturePath, namespaces);
					if (signatures != null)
					{
						int last = signatures.Count - 1;
						for (int i = 0; i <= last; i++)
						{
							SBXMLCore.TElXMLDOMNode node = signatures[i];
							if (node is SBXMLCore.TElXMLDOMElement)
							{
								this.VerifySignature(node as SBXMLCore.TElXMLDOMElement, detached);
								// Only element nodes are verified. After the run, validity holds
								// the code of the last verified signature, while
								// allSignaturesValid covers all of them.
								if (validity != 0)
									allSignaturesValid = false;
								if (removeSignatures)
								{
									if (toRemove == null)
										toRemove = new SBXMLCore.TElXMLNodeSet(false);
									toRemove.Add(node);
								}
							}
						}
						// Removal waits until every signature has been verified, so removing one
						// cannot change the content another signature covers.
						if (toRemove != null && toRemove.Count > 0)
							this.RemoveSignatures(toRemove);
					}
				}
				finally
				{
					temp = signatures;
					lj.MY(ref temp);
					signatures = (SBXMLCore.TElXMLNodeSet) temp;
					temp = toRemove;
					lj.MY(ref temp);
					toRemove = (SBXMLCore.TElXMLNodeSet) temp;
				}
				this.AfterVerify();
			}
			finally
			{
				// certStorage is cleared so the next run rebuilds it. dataBytes read from a file
				// or stream are reset to lj.g().
				processing = false;
				certStorage.Clear();
				if (!lj.MA(dataFile) || dataStream != null)
					dataBytes = lj.g();
			}
		}

		/// <summary>
		/// Matches the reference by identity in verifier.References to get its index, and ignores
		/// it when that index is missing or beyond references. The owner is then told the URI and
		/// index.
		/// </summary>
		protected void HandleResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference)
		{
			if (verifier == null)
				return;
			int index = -1;
			int last = verifier.References.Count - 1;
			for (int i = 0; i <= last; i++)
			{
				if (verifier.References[i] == reference)
				{
					index = i;
					break;
				}
			}
			if (index < 0 || index >= references.get_Count())
				return;
			if (owner != null)
				owner.FireResolveReference(uri, index);
			// Checked again after the handler runs, because the collection may have changed inside
			// it.
			if (index >= references.get_Count())
				return;
			iZ resolved = references.v(index);
			// When resolved.Co() is non-empty, it is resolved in xmlDocument by uF.H with
			// namespaces and bound only if an element is found. Otherwise the bytes from CT() are
			// copied into URIData, but only when there are some.
			if (!lj.MA(resolved.Co()))
			{
				SBXMLCore.TElXMLDOMElement element = uF.H(xmlDocument, resolved.Co(), namespaces);
				if (element != null)
					reference.URINode = element;
			}
			else
			{
				byte[] data = resolved.CT();
				int dataLength = data != null ? data.Length : 0;
				if (dataLength > 0)
					reference.URIData = SBUtils.__Global.CloneArray(resolved.CT());
			}
		}

		public string b()
		{
			return inputFile;
		}

		public void I(string value)
		{
			inputFile = value;
		}

		public string N()
		{
			return dataFile;
		}

		public void g(string value)
		{
			dataFile = value;
		}

		public System.IO.Stream v()
		{
			return inputStream;
		}

		public void H(System.IO.Stream value)
		{
			inputStream = value;
		}

		public System.IO.Stream y()
		{
			return dataStream;
		}

		public void o(System.IO.Stream value)
		{
			dataStream = value;
		}

		public byte[] K()
		{
			return inputBytes;
		}

		/// <summary>
		/// The stored value is whatever lj.Dh returns for the argument.
		/// </summary>
		public void m(byte[] value)
		{
			inputBytes = lj.Dh(value);
		}

		public string x()
		{
			return encoding;
		}

		public void s(string value)
		{
			encoding = value;
		}

		public virtual kk DZ()
		{
			return knownCertificatesRef;
		}

		/// <summary>
		/// A new non-null collection is passed to knownCertificates.Wn, and the getter then returns
		/// the internal collection rather than the one passed in. null clears the internal
		/// collection and makes the getter return null.
		/// </summary>
		public virtual void Mu(kk value)
		{
			if (value != knownCertificatesRef)
				if (value != null)
				{
					knownCertificates.Wn((ll) value);
					knownCertificatesRef = knownCertificates;
				}
				else
				{
					knownCertificates.Clear();
					knownCertificatesRef = null;
				}
		}

		public kQ E()
		{
			return signingCertificate;
		}

		public string w()
		{
			return signaturePath;
		}

		public void b(string value)
		{
			signaturePath = value;
		}

		public ij z()
		{
			return namespacesRef;
		}

		/// <summary>
		/// Same pattern as Mu, applied to the namespace set used by the signature path and
		/// reference lookups.
		/// </summary>
		public void r(ij value)
		{
			if (value != namespacesRef)
				if (value != null)
				{
					namespaces.Wn((ll) value);
					namespacesRef = namespaces;
				}
				else
				{
					namespaces.Clear();
					namespacesRef = null;
				}
		}

		/// <summary>
		/// This getter and the ones that follow read from verifier, which ResetVerifier replaces
		/// for each signature, so they describe the last signature processed.
		/// </summary>
		public int qt()
		{
			return uF.f(verifier.CanonicalizationMethod);
		}

		public string qq()
		{
			return verifier.InclusiveNamespacesPrefixList;
		}

		public string qD()
		{
			return Zk.Dp(uF.q(verifier.SignatureMethod, verifier.SignerCertificate));
		}

		public bool qM()
		{
			return SBXMLSec.__Global.IsRSAPSSSignatureMethod(verifier.SignatureMethod);
		}

		public uX qR()
		{
			return references;
		}

		public int qc()
		{
			return validity;
		}

		public bool qP()
		{
			return allSignaturesValid;
		}

		public string qA()
		{
			return verifier.KeyName;
		}

		public string qb()
		{
			// Compliance codes 1 to 4 map to the names below; 0 and any unknown code give
			// "XML-DSig".
			switch ( verifier.SignatureCompliance )
			{
				case 1:
					return "EBICS";
				case 2:
					return "EBICS_H3";
				case 3:
					return "EBICS_H4";
				case 4:
					return "EBICS_H5";
				case 0:
					return "XML-DSig";
				default:
					return "XML-DSig";
			}
		}

		public string qh()
		{
			if (verifier.Signature != null)
				return verifier.Signature.ID;
			else
				return "";
		}

		public string qj()
		{
			return detachedResourceUri;
		}

		public void U(string value)
		{
			detachedResourceUri = value;
		}

		public string qS()
		{
			return idAttributeName;
		}

		public void P(string value)
		{
			idAttributeName = value;
		}

		public string qi()
		{
			return idAttributeNamespaceUri;
		}

		public void z(string value)
		{
			idAttributeNamespaceUri = value;
		}

		public string qN()
		{
			return dataType;
		}

		/// <summary>
		/// Accepts "xml" or "data" in any case and keeps the caller's spelling; any other value is
		/// replaced by "XML".
		/// </summary>
		public void aX(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "xml", true))
				dataType = value;
			else if (SBStrUtils.__Global.StringEquals(value, "data", true))
				dataType = value;
			else
				dataType = "XML";
		}

		public string qv()
		{
			return tempPath;
		}

		public void aa(string value)
		{
			tempPath = value;
		}

		/// <summary>
		/// Setting names are matched case-insensitively. String settings are converted by MG().d,
		/// and the two flags by MG().J, which is also given the current value. Any other name goes
		/// to base.R.
		/// </summary>
		protected override void R(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
				this.TempPath = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, "IDAttributeName", true))
				this.IDAttributeName = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, "IDAttributeNamespaceURI", true))
				this.IDAttributeNamespaceURI = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, "DetachedResourceURI", true))
				this.DetachedResourceURI = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, "DataType", true))
				this.DataType = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, "NormalizeNewLine", true))
				normalizeNewLine = this.MG().J(value, normalizeNewLine);
			else if (SBStrUtils.__Global.StringEquals(name, "StripWhitespace", true))
				stripWhitespace = this.MG().J(value, stripWhitespace);
			else
				base.R(name, value);
		}

		/// <summary>
		/// The defaults are an XML data type, newline normalisation on, validity 1, and both Ref
		/// fields pointing at the class's own collections, so DZ and z return live objects before
		/// any assignment.
		/// </summary>
		public WFR(object component, object context) : base(component, context)
		{
			this.AssignOwner(component);
			verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component) null);
			inputFile = "";
			dataFile = "";
			inputStream = null;
			dataStream = null;
			inputBytes = lj.g();
			dataBytes = lj.g();
			dataType = "XML";
			encoding = "";
			normalizeNewLine = true;
			stripWhitespace = false;
			tempPath = "";
			knownCertificates = new kk();
			knownCertificatesRef = knownCertificates;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component) null);
			signingCertificate = null;
			references = new uX();
			signaturePath = "";
			namespaces = new ij();
			namespacesRef = namespaces;
			validity = 1;
			allSignaturesValid = false;
			validateChain = false;
			xmlDocument = new SBXMLCore.TElXMLDOMDocument();
			dataDocument = new SBXMLCore.TElXMLDOMDocument();
			idAttributeName = "";
			idAttributeNamespaceUri = "";
			detachedResourceUri = "";
			processing = false;
			removeSignatures = false;
			Zh.d().K();
		}

		/// <summary>
		/// Passes each owned object to lj.MY before base.MS; signingCertificate is included only
		/// when one exists.
		/// </summary>
		public override void MS()
		{
			object temp = xmlDocument;
			lj.MY(ref temp);
			xmlDocument = (SBXMLCore.TElXMLDOMDocument) temp;
			temp = dataDocument;
			lj.MY(ref temp);
			dataDocument = (SBXMLCore.TElXMLDOMDocument) temp;
			temp = knownCertificates;
			lj.MY(ref temp);
			knownCertificates = (kk) temp;
			if (signingCertificate != null)
			{
				temp = signingCertificate;
				lj.MY(ref temp);
				signingCertificate = (kQ) temp;
			}
			temp = certStorage;
			lj.MY(ref temp);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage) temp;
			temp = namespaces;
			lj.MY(ref temp);
			namespaces = (ij) temp;
			temp = verifier;
			lj.MY(ref temp);
			verifier = (SBXMLSig.TElXMLVerifier) temp;
			temp = references;
			lj.MY(ref temp);
			references = (uX) temp;
			base.MS();
		}

		/// <summary>
		/// qy verifies signatures over the input document itself; qK additionally binds references
		/// to the detached data.
		/// </summary>
		[lh("Verify")]
		public void qy()
		{
			this.DoVerify(false);
		}

		[lh("VerifyDetached")]
		public void qK()
		{
			this.DoVerify(true);
		}

		public override lV.IW MG()
		{
			return WFR.ey.Instance;
		}

		[ln]
		protected string KeyName
		{
			get
			{
				return this.qA();
			}
		}

		[ln]
		protected string SignatureCompliance
		{
			get
			{
				return this.qb();
			}
		}

		[ln]
		protected string InclusiveNamespacesPrefixList
		{
			get
			{
				return this.qq();
			}
		}

		[ln]
		protected string DetachedResourceURI
		{
			get
			{
				return this.qj();
			}
			set
			{
				this.U(value);
			}
		}

		[ln]
		protected string SignatureId
		{
			get
			{
				return this.qh();
			}
		}

		[ln]
		protected string IDAttributeName
		{
			get
			{
				return this.qS();
			}
			set
			{
				this.P(value);
			}
		}

		[ln]
		protected string IDAttributeNamespaceURI
		{
			get
			{
				return this.qi();
			}
			set
			{
				this.z(value);
			}
		}

		[ln]
		protected string DataType
		{
			get
			{
				return this.qN();
			}
			set
			{
				this.aX(value);
			}
		}

		[ln]
		protected string TempPath
		{
			get
			{
				return this.qv();
			}
			set
			{
				this.aa(value);
			}
		}

		[lk("XMLCanonicalizationMethod")]
		public int F
		{
			get
			{
				return this.qt();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Dc()
		{
			return this.qM();
		}

		[lk("XMLSignatureValidity")]
		public int j
		{
			get
			{
				return this.qc();
			}
		}

		/// <summary>
		/// Factory for WFR. The single Instance is built in the static constructor, MO reports the
		/// created type, and i builds a WFR for a component and context.
		/// </summary>
		public class ey : lA.Ib
		{
			internal static readonly WFR.ey Instance;

			public ey()
			{
			}

			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type MO()
			{
				return typeof (WFR);
			}

			static ey()
			{
				Instance = new WFR.ey();
			}

			public override object i(object component, object context)
			{
				return new WFR(component, context);
			}

			public override void MY()
			{
				base.MY();
			}

			public override void MB()
			{
				base.MB();
			}
		}
	}
}
