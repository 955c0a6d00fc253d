/*
 * Produces XML signatures through an SBXMLSig.TElXMLSigner kept in fox. Sign, SignExternal and
 * SignAsyncBegin all call x. x checks the inputs, loads the documents on its first pass and builds
 * the signer with aB. It then adds references through G or DXz.h, attaches X.509 or HMAC key data,
 * and either saves a detached (type 1), enveloping (type 2) or enveloped (type 4) signature or
 * starts a DC asynchronous one. SignAsyncEnd builds a new signer and finishes that signature
 * against fby. Events raised by the signer are passed on to the owning Dgk in fow, or to ejw when
 * it is set.
 */
using System;
using System.IO;
using SBX509;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace taltalin
{
	[pJ("XMLSigner", 1794, "")]
	public class DgS : DgV
	{
		
		/// <summary>
		/// Receives the forwarded events. It is set only by da, when the constructor's owner is a
		/// Dgk; otherwise it stays null and every Fire call below is skipped.
		/// </summary>
		protected Dgk fow;
		/// <summary>
		/// Signer built anew by aB at the start of x and of Q(string), and handed to pW.e through
		/// ag in their finally blocks.
		/// </summary>
		protected SBXMLSig.TElXMLSigner fox;
		/// <summary>
		/// Input type as stored by f(string): "xml", "data" or "base64" in the caller's casing, or
		/// "XML" for anything else. L compares it with "xml" ignoring case.
		/// </summary>
		protected string foy;
		/// <summary>
		/// Enveloping Object ID, copied into the signer by aB. For type 2, G generates an "id-"
		/// value on the signer when this is empty.
		/// </summary>
		protected string W;
		/// <summary>
		/// Enveloping Object encoding, copied into the signer by aB and into each Object built by
		/// CreateEnvelopingObject.
		/// </summary>
		protected string foz;
		/// <summary>
		/// Enveloping Object MIME type, handled the same way as foz.
		/// </summary>
		protected string fpa;

		/// <summary>
		/// Restores the defaults of this class. The constructor calls it, and yk calls it after the
		/// base reset; when a signer from an earlier call is still held, ag releases it.
		/// </summary>
		private void ResetDefaults()
		{
			((Dgf)(ene)).y = 1;
			foy = "XML";
			this.W = "";
			foz = "";
			fpa = "";
			if (fox != null) this.ag();
		}

		/// <summary>
		/// Adds one reference to fox.References, digested with the hash algorithm from ene.Gx().
		/// The URI and the transforms depend on the signature type, so it must run after
		/// SignatureType is final for the reference's purpose.
		/// </summary>
		protected void G(SBXMLCore.TElXMLDOMElement element)
		{
			DgS self = this;
			// Type 4 with no element adds nothing. The type 4 branch below reads
			// element.ParentNode, so a null element cannot go on.
			if ((fox.SignatureType == 4) && 
				(element == null)) return;
			SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
			fox.References.Add(reference);
			reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(ene.Gx()));
			if (fox.SignatureType == 4)
			{
				string uri;
				// An element whose parent is the document itself is the root, and it gets the
				// empty URI. Any deeper element is referenced by its ID attribute instead.
				if (element.ParentNode is SBXMLCore.TElXMLDOMDocument) uri = ""; else
				{
					uri = DXz.u(element, fon, foo);
					// A null ID and an empty ID are treated alike. The new random ID is written
					// onto the element through DXz.u, so the "#id" URI built below resolves to
					// that element.
					if ((uri?.Length ?? 0) <= 0)
					{
						uri = "id-" + pW.Wb(SBRandom.__Global.SBRndGenerate(2147483647u));
					    DXz.u(element, uri, fon, foo);
					}

					uri = "#" + uri;
				}
				
				reference.URI = uri;
				reference.URINode = element;
				// The enveloped-signature transform is added only in this branch, which the later
				// SaveEnveloped call relies on.
				reference.TransformChain.AddEnvelopedSignatureTransform();
			}
			else if (fox.SignatureType == 2)
			{
				string objectId = fox.EnvelopingObjectID;
				// The generated ID is stored on the signer, not kept locally, so
				// CreateEnvelopingObject later reads the same value for the Object's ID. x calls G
				// before it builds the Object.
				if ((objectId?.Length ?? 0) == 0) fox.EnvelopingObjectID = "id-" + pW.Wb(SBRandom.__Global.SBRndGenerate(2147483647u));
				reference.URI = "#" + fox.EnvelopingObjectID;
			}
			else
			{
				// Detached references point at this.n. When u() is true, the separate data is
				// used: foq's root with canonicalization method 1 if V() holds, otherwise a copy
				// of fot. When u() is false, XML input (L) uses fby's root, and other input uses a
				// copy of eka.
				reference.URI = this.n;
				if (self.u() == true)
				{
					if (self.V() == true)
					{
						reference.URINode = foq.DocumentElement;
						reference.TransformChain.AddCanonicalizationTransform(1);
					}
					else reference.URIData = SBBufferUtils.__Global.CloneArray(fot);
				}
				else if (self.L() == true)
				{
					reference.URINode = fby.DocumentElement;
					reference.TransformChain.AddCanonicalizationTransform(1);
				}
				else reference.URIData = SBBufferUtils.__Global.CloneArray(eka);
			}
		}
		
		/// <summary>
		/// Runs one signing pass. isExternal routes the signature value through OnRemoteSign.
		/// isAsync starts a DC asynchronous signature and returns its state; every other mode
		/// returns null. fbz counts passes: validation and document loading happen only when it is
		/// 0. J(succeeded) runs in the outer finally, so it receives false whenever anything
		/// throws.
		/// </summary>
		protected SBDC.TElDCAsyncState x(bool isExternal, bool isAsync)
		{
			DgS self = this;
			SBDC.TElDCAsyncState asyncState = null;
			// ekd and settings.enx are overwritten through pW.ar() before any check runs. enx
			// receives the new signature value only once signing gets that far.
			ekd = pW.ar();
			Dgf settings = (Dgf)(ene);
			settings.Gi();
			settings.enx = pW.ar();
			if (fbz == 0)
			{
				// When the input type is not XML and settings.T (the value aB copies into
				// SignatureType) is 4, the enveloped path has no XML document to search, so the
				// combination is reported with code 1048578.
				if (((self.L() == false) && 
					(settings.T == 4)))
				    pW.R(1048578, "Neither input filename nor an input stream have been provided");
				// For XML input with a type other than 1, at least one source is needed: ejy
				// passing the pW.J test, ejz not null, or eka non-empty.
				if (((self.L() && 
					!(settings.T == 1)) && 
					pW.J(ejy)) && 
					(ejz == null) && 
					((eka == null) || 
					(((System.Array) eka).Length == 0)))
					pW.R(1048578, "Neither input filename nor an input stream have been provided");
				// ekb and ekc may not both be set; the pair is reported with the same code.
				if ((pW.J(ekb) == false) && 
					(ekc != null)) 
					pW.R(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// A canonicalization method of 0 is refused on every path, including HMAC, external
			// and asynchronous signing.
			if (settings.J == 0) pW.R(1048578, "Requires an explicit canonicalization method");
			// A certificate with a private key is demanded only for plain synchronous signing
			// without HMAC. External and asynchronous passes do not sign with emu's key here, and
			// HMAC keys with fba.
			if (((isExternal == false) && 
				(isAsync == false)) && 
				(settings.l == false))
			{
				if ((emu == null) || 
					(emu.ms() == null)) pW.R(1048578, "No signing certificate is provided");
				if (emu.ms().PrivateKeyExists == false) 
					pW.R(1048581, "The certificate does not have an associated private key");
			}
			if (fbz == 0)
			{
				// The old fby and foq go through pW.e before fresh empty documents replace them.
				// The ref argument must be a variable of type object, hence the cast round trip;
				// this pattern repeats throughout the file.
				object obj = fby;
				pW.e(ref obj);
				fby = (SBXMLCore.TElXMLDOMDocument)obj;
				
				fby = new SBXMLCore.TElXMLDOMDocument();
				obj = foq;
				pW.e(ref obj);
				foq = (SBXMLCore.TElXMLDOMDocument)obj;
				foq = new SBXMLCore.TElXMLDOMDocument();
				// XML input is loaded through the base L overload, but only when some source
				// exists. Other input types read raw bytes into eka through LoadInputData.
				if (self.L())
				{
					if (((pW.J(ejy) == false) || 
						(ejz != null)) || 
						(((eka != null) && 
						(((System.Array) eka).Length > 0))))
						((DgV)(self)).L();
				}
				else if ((pW.J(ejy) == false) || 
					(ejz != null)) 
					self.LoadInputData();
				// pT exceptions are rethrown unchanged, and any other exception goes to lm.b with
				// a load message. Every public entry point below uses the same split.
				try
				{
					self.c();
					((DgV)(self)).u();
					// P(false) runs only when emt is true and fop holds at least one entry.
					if (((emt == true) && 
						(fop.Count > 0)) == true) self.P(false);
				}
				catch (pT)
				{
					throw;
				}
				catch (Exception ex)
				{
					lm.b(ex, "Failed to load the file");
				}
			}
			bool succeeded = false;
			// Incremented before signing; a count above 1 after signing sends the new Signature
			// element to u.
			fbz++;
			try
			{
				SBXMLCore.TElXMLDOMElement targetElement = null;
				SBXMLCore.TElXMLDOMNode targetNode = null;
				SBXMLSec.TElXMLKeyInfoX509Data x509KeyData = null;
				SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = null;
				SBXMLCore.TElXMLDOMDocument sourceDocument = null;
				SBXMLSig.TElXMLObject envelopingObject = null;
				fox = this.aB();
				// For type 1 with separate data given (y, fos, or non-empty fot), exactly one of y
				// and fos may be used, and y must name an existing file.
				if ((fox.SignatureType == 1) && 
					((pW.J(y) == false) || 
					(((fos != null) || 
					((fot != null) && 
					(((System.Array) fot).Length > 0))) == true)))
				{
					if (((pW.J(y) && 
						(fos == null)) && 
						((fot == null) || 
						(((System.Array) fot).Length == 0))) == true) 
						pW.R(1048578, "Neither data filename nor a data stream have been provided");
					if ((pW.J(y) == false) && 
						(fos != null)) 
						pW.R(1048578, "Either data filename or data stream should be specified, but not both");
					if ((pW.J(y) == false) && 
						(System.IO.File.Exists(y) == false)) 
						pW.R(39845890, "Data file does not exist");
					if (self.V()) ((DgV)(self)).f(); else if ((pW.J(y) == false) || 
						(fos != null)) 
						((DgV)(self)).m();
				}
				if (isExternal == true)
				{
					// Only method 0 from emy.DJ() is supported, and it maps to PKCS#1 remote
					// signatures; any other value is reported.
					if (emy.DJ() == 0) fox.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else 
						pW.R(1048578, "Unsupported async sign method");
					fox.RemoteSigningParams.ExternalHashCalculation = emy.Da();
					fox.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(G);
				}
				// Gathers the certificates for KeyInfo: the signing certificate first, then those
				// added from emv by DDa.G.
				SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				try
				{
					string dataUri = "";
					if (fox.SignatureType == 4)
					{
						// E looks up settings.fok in fby with the namespaces in fce. E is virtual,
						// so a subclass can change the lookup.
						targetElement = this.E(fby, settings.fok, fce);
						if (targetElement == null) pW.R(39845896, "XML element not found: " + settings.fok);
					}
					else if (fox.SignatureType == 2)
					{
						if (self.L())
						{
							// The node count at settings.fok decides the layout. One node is kept
							// as targetNode for SaveEnveloping. Several nodes are moved into a new
							// Object, and the signature switches to type 4 inside the first node's
							// parent.
							SBXMLCore.TElXMLNodeSet nodes = DXz.K(fby, settings.fok, fce);
							try
							{
								if ((nodes == null) || 
									(nodes.Count == 0)) 
									pW.R(39845896, "XML element not found: " + settings.fok);
								if (nodes.Count == 1) 
									targetNode = nodes[0];
								else
								{
									// G runs while the type is still 2, so the default reference
									// points at the Object's ID. Called after the switch to 4 with
									// a null element, it would add nothing.
									if (fcf.get_Count() == 0) self.G((SBXMLCore.TElXMLDOMElement)null);
									fox.SignatureType = 4;
									targetElement = (SBXMLCore.TElXMLDOMElement)nodes[0].ParentNode;
									envelopingObject = self.CreateEnvelopingObject(nodes);
								}
							}
							finally
							{
								// The node set is released even when the lookup was reported as an
								// error.
								object obj = nodes;
								pW.e(ref obj);
								nodes = (SBXMLCore.TElXMLNodeSet)obj;
							}
						}
						else
						{
							// Non-XML input: the bytes in eka become the Object's content, and the
							// signature is saved as detached (type 1) with that Object appended.
							if (fcf.get_Count() == 0) self.G((SBXMLCore.TElXMLDOMElement)null);
							fox.SignatureType = 1;
							envelopingObject = self.CreateEnvelopingObject();
						}
					}
					else dataUri = this.n;
					// References queued in fcf by AddReference or AddDataReference take the place
					// of the default. G adds the default only when fcf is empty and no reference
					// exists yet.
					if (fcf.get_Count() > 0) 
					{
						// The same u() test as in G picks which document and bytes DXz.h resolves
						// against: foq with fot, or fby with eka.
						if (self.u() == true) 
							DXz.h(fcf,
							fox.References, foq, fot, fce, fon, foo, SBXMLUtils.__Global.StringToXMLString(dataUri)); 
						else DXz.h(fcf,
							fox.References, fby, eka, fce, fon, foo, SBXMLUtils.__Global.StringToXMLString(dataUri));
					}
					else if (fox.References.Count == 0) 
						self.G(targetElement);
					if ((emu != null) && 
						(emu.ms() != null)) 
						certStorage.Add((SBX509.TElX509Certificate)(emu.ms()), true);
					DDa.G(emv, certStorage, false);
					// X.509 key info is attached only when at least one certificate was collected.
					// fch and fci set IncludeKeyValue and IncludeDataParams.
					if (certStorage.Count > 0)
					{
						x509KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
						x509KeyData.IncludeKeyValue = fch;
						x509KeyData.IncludeDataParams = fci;
						x509KeyData.CertStorage = certStorage;
						fox.KeyData = x509KeyData;
					}
					// With settings.l set, HMAC key data keyed by a copy of fba replaces any X.509
					// key data, and the MAC method is derived from the hash in settings.eny.
					// Otherwise DXz.G picks a public-key signature method from the certificates
					// and eny.
					if (settings.l == true)
					{
						hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
						hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(fba);
						fox.KeyData = hmacKeyData;
						fox.SignatureMethodType = 1;
						fox.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(settings.eny)));
					
					}
					else
					{
						fox.SignatureMethodType = 0;
						fox.SignatureMethod = DXz.G(certStorage, DJz.dO(settings.eny), settings.q, true);
					}
					// av, aj, aq and al are empty virtual hooks around the signer steps. k
					// receives fox with the stage name formed from ejx and PrepareSignature,
					// BeforeSign or AfterSign.
					av();
					self.k(0, ejx + ".PrepareSignature.XMLSigner",
						fox);
					if (isAsync == true) fox.GenerateSignatureAsync(); 
					else fox.GenerateSignature();
					aj();
					self.G(fox);
					// The Object is added only after generation. The local is then set to null, so
					// the finally block passes null to pW.e instead of the Object now held in
					// Signature.Objects.
					if (envelopingObject != null)
					{
						fox.Signature.Objects.Add(envelopingObject);
						envelopingObject = null;
					}
					settings.fol.o(fox.Signature.Objects,
						fby);
					aq();
					self.k(0, ejx + ".BeforeSign.XMLSigner",
						fox);
					try
					{
						// fck.rn receives the signature's placement: parent and node for
						// single-node enveloping, the target element for type 4, and two nulls
						// otherwise.
						if (((fox.SignatureType == 2) && 
							(targetNode != null)) == true) 
							fck.rn(targetNode.ParentNode,
							targetNode); 
						else if (fox.SignatureType == 4) 
							fck.rn(targetElement, null); 
						else fck.rn(null, null);
						// For type 4 a non-empty fov names the node the signature goes before; if
						// the lookup fails, code 39845896 is reported. Every other case clears
						// InsertBeforeNode.
						if ((fox.SignatureType == 4) && 
							(pW.J(fov) == false))
						{
							fox.InsertBeforeNode = DXz.L(fby,
								fov, fce);
							if (fox.InsertBeforeNode == null) 
								pW.R(39845896, "XML element not found: " + fov);
						}
						else fox.InsertBeforeNode = null;
						// In this nested if, the final else pairs with isAsync == false.
						// Synchronous type 1 replaces fby with the detached document and releases
						// the source; type 2 saves around targetNode; type 4 saves into
						// targetElement.
						if (isAsync == false) if (fox.SignatureType == 1) 
							{
								sourceDocument = fby;
								fby = fox.SaveDetached();
								object obj = sourceDocument;
								pW.e(ref obj);
								sourceDocument = (SBXMLCore.TElXMLDOMDocument)obj;
							}
							else if (fox.SignatureType == 2) 
								fox.SaveEnveloping(targetNode); 
							else fox.SaveEnveloped(targetElement); 
						else
						{
							// Asynchronous type 1 signs into a new empty fby, and the original
							// document is released in finally. Otherwise the target element, when
							// present, becomes the node passed to InitiateAsyncSign.
							if (fox.SignatureType == 1)
							{
								sourceDocument = fby;
								fby = new SBXMLCore.TElXMLDOMDocument();
								targetNode = fby;
							}
							else if (targetElement != null) targetNode = targetElement;
							SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							if (emy.DJ() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							else pW.R(1048578, "Unsupported async sign method");
							SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
							SBDCSec.TElDCParameters dcParameters = new SBDCSec.TElDCParameters();
							try
							{
								// A non-empty emy.q is sent as a DC parameter under the name
								// shown; both name and value are UTF-8 encoded.
								if (((string)(emy.q))?.Length
									> 0) dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(emy.q), 0);
								signatureHandler.KeyID = emy.H();
								signatureHandler.KeySecret = emy.z();
								dcParameters.AsyncSignMethod = signMethod;
								dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
								dcParameters.SecurityParameters.SignatureHandler = signatureHandler;
								// Requests are authenticated with the PSK handler, keyed by
								// emy.H() and emy.z(), and hashed with emy.eyc.
								dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
								dcParameters.SecurityParameters.HashAlgorithm = emy.eyc;
								dcParameters.PublicKeyAlgorithm = emy.eyd;
								dcParameters.DocumentID = emy.Df();
								// targetNode is passed by ref to InitiateAsyncSign. The returned
								// state is what x hands back to SignAsyncBegin.
								asyncState = fox.InitiateAsyncSign(dcParameters,
									ref targetNode, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							}
							finally
							{
								object obj = dcParameters;
								pW.e(ref obj);
								dcParameters = (SBDCSec.TElDCParameters)obj;
								obj = signatureHandler;
								pW.e(ref obj);
								signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
							}
						}
					}
					catch (Exception ex)
					{
						// Exceptions from placing, saving or starting the asynchronous signature
						// go to lm.b with the signing message.
						lm.b(ex, "Failed to sign data");
					}
					// The signature bytes are copied into settings.enx because fox and its
					// Signature are released through ag in the finally below.
					settings.enx = SBBufferUtils.__Global.CloneArray(fox.Signature.SignatureValue.Value);
					this.al();
					self.k(0, ejx + ".AfterSign.XMLSigner",
						fox);
					// Reached only on the second and later passes, since fbz was already
					// incremented for this pass.
					if (fbz > 1) self.u(fox.Signature.XMLElement);
				}
				finally
				{
					// KeyData is cleared on the signer before the key objects and the certificate
					// storage go to pW.e; ag then releases the signer itself.
					fox.KeyData = null;
					object obj = x509KeyData;
					pW.e(ref obj);
					x509KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)obj;
					obj = hmacKeyData;
					pW.e(ref obj);
					hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
					obj = certStorage;
					pW.e(ref obj);
					certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
					obj = sourceDocument;
					pW.e(ref obj);
					sourceDocument = (SBXMLCore.TElXMLDOMDocument)obj;
					
					this.ag();
					// When the bytes in eka came from ejy or ejz, eka is reset through pW.ar(), so
					// the next pass reads the source again. Bytes supplied directly stay as they
					// are.
					if (((pW.J(ejy) == false) || 
						(ejz != null)) == true)
					    eka = pW.ar();
					obj = envelopingObject;
					pW.e(ref obj);
					envelopingObject = (SBXMLSig.TElXMLObject)obj;
				}
				succeeded = true;
			}
			finally
			{
				self.J(succeeded);
			}
			return asyncState;
		}
		
		/// <summary>
		/// True only for type 1, in two cases: separate data exists (y, fos, or non-empty fot), or
		/// the input has no source at all. When true, G and x reference foq and fot instead of fby
		/// and eka.
		/// </summary>
		protected bool u()
		{
			bool result;
			if (fox.SignatureType == 1) 
			{
				if ((((pW.J(y) == false) || 
					(fos != null)) || 
					((fot != null) && 
					(((System.Array) fot).Length > 0))) == true) result = true; 
				else if ((((pW.J(ejy) == true) && 
					(ejz == null)) && 
					((eka == null) || 
					(((System.Array) eka).Length == 0))) == true) result = true; 
				else result = false;
			}
			else result = false;
			return result;
		}

		protected bool L()
		{
			return SBStrUtils.__Global.StringEquals(foy, "xml", true);
		}

		/// <summary>
		/// OnFormatText handler. fck.k adjusts the text first; the text is then split into lines
		/// for s, so subclasses and owners edit a line array, and joined back into text.
		/// </summary>
		protected void G(object sender, ref string text, short textType, int level, string path)
		{
			fck.k(ref text, textType, level, path);
			string[] lines = pW.Wi(text);
			s(lines, textType, level, path);
			text = pW.Wu(lines);
		}

		/// <summary>
		/// OnFormatElement handler. At state 1 a non-empty fcj is applied to the element. fck and q
		/// then adjust the surrounding text. Finally, for state 1, non-empty leading text is
		/// written into the output when fck.V agrees; its argument is true only for non-enveloping
		/// signatures with ena empty.
		/// </summary>
		protected void h(object sender, SBXMLCore.TElXMLDOMElement element, int state, string name, ref string textBefore, ref string textAfter)
		{
			if ((state == 1) && 
				(pW.J(fcj) == false)) DXz.Q(element, fcj);
			fck.G(element, state, name, ref textBefore, ref textAfter);
			string[] linesBefore = pW.Wi(textBefore);
			string[] linesAfter = pW.Wi(textAfter);
			q(linesBefore, linesAfter, state, name, DXz.Ga(element));
			textBefore = pW.Wu(linesBefore);
			textAfter = pW.Wu(linesAfter);
			if (((state == 1) && 
				((textBefore?.Length ?? 0) > 0)) && 
				(fck.V((fox.SignatureType != 2) && 
				(ena.get_Count() == 0)) == true))
			{
				// Type 1, or a container from fck.w() that is not an element, puts the text at
				// document level.
				if ((fox.SignatureType == 1) || 
					!(fck.w() is SBXMLCore.TElXMLDOMElement))
					element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(textBefore));
				else if (fox.SignatureType == 4)
				{
					// For type 4: when the container's last child is a text node (NodeType 3) that
					// passes the pW.J check, the text goes before that node. Otherwise the text is
					// appended, followed by a newline and fck.m(0).
					if ((fck.w().LastChild != null) && 
						(fck.w().LastChild.NodeType == 3) && 
						pW.J(pW.D(fck.w().LastChild.NodeValue)))
						SBXMLUtils.__Global.InsertTextBeforeXMLElement(textBefore, fck.w() as SBXMLCore.TElXMLDOMElement, fck.w().LastChild);
					else
					{
						SBXMLUtils.__Global.AddTextToXMLElement(textBefore, fck.w() as SBXMLCore.TElXMLDOMElement);
						SBXMLUtils.__Global.AddTextToXMLElement("\n" + fck.m(0), fck.w() as SBXMLCore.TElXMLDOMElement);
					}
				}
				else if (fck.e() != null) SBXMLUtils.__Global.InsertTextBeforeXMLElement(textBefore, fck.w() as SBXMLCore.TElXMLDOMElement, fck.e());
				else SBXMLUtils.__Global.AddTextToXMLElement(textBefore, fck.w() as SBXMLCore.TElXMLDOMElement);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can handle formatting without an owner; the base version does
		/// nothing when fow is null.
		/// </summary>
		protected virtual void s(string[] lines, int textType, int level, string path)
		{
			if (fow != null) fow.FireFormatText(lines, textType, level, path);
		}

		protected virtual void q(string[] linesBefore, string[] linesAfter, int state, string name, bool elementFlag)
		{
			if (fow != null) fow.FireFormatElement(linesBefore, linesAfter, state, name, elementFlag);
		}

		/// <summary>
		/// When ejw is set, it takes precedence over fow for resolve, notification and error
		/// events; for resolve it is cast to DgQ.
		/// </summary>
		protected override void rk(int referenceIndex, string uri)
		{
			if (ejw != null) (ejw as DgQ).FireResolveReference(referenceIndex, uri);
			else if (fow != null) fow.FireResolveReference(referenceIndex, uri);
		}

		protected override void h(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (fow != null) fow.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}

		protected override void rl(string eventId, string details)
		{
			if (ejw != null) ejw.FireNotification(eventId, details);
			else if (fow != null) fow.FireNotification(eventId, details);
		}

		protected override void rg(int errorCode, string description)
		{
			if (ejw != null) ejw.FireError(errorCode, description);
			else if (fow != null) fow.FireError(errorCode, description);
		}

		/// <summary>
		/// Only a Dgk owner is kept, and any other owner type leaves fow unchanged.
		/// </summary>
		protected virtual void da(object owner)
		{
			if (owner is Dgk) fow = (Dgk)owner;
		}

		/// <summary>
		/// Builds a signer from the current settings. InclusiveNamespacesPrefixList is set only for
		/// canonicalization methods 3 and 4. The G, h and k handlers are wired so that formatting
		/// and reference resolution come back through this class.
		/// </summary>
		protected virtual SBXMLSig.TElXMLSigner aB()
		{
			Dgf settings = (Dgf)(ene);
			SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
			signer.SignatureType = settings.T;
			signer.CanonicalizationMethod = settings.J;
			if ((settings.J == 3) || 
				(settings.J == 4)) signer.InclusiveNamespacesPrefixList = settings.fan;
			signer.IncludeKey = this.r;
			signer.KeyName = settings.R;
			signer.EnvelopingObjectID = this.W;
			signer.EnvelopingObjectEncoding = foz;
			signer.EnvelopingObjectMimeType = fpa;
			signer.SignatureCompliance = settings.r;
			signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(G);
			signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(h);
			signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.k);
			return signer;
		}

		protected virtual void aj()
		{
		}

		protected virtual SBXMLCore.TElXMLDOMElement E(SBXMLCore.TElXMLDOMDocument document, string path, DXo namespaces)
		{
			return DXz.n(document, path, namespaces);
		}

		protected virtual void av()
		{
		}

		protected virtual void aq()
		{
		}

		protected virtual void al()
		{
		}

		/// <summary>
		/// Releases the current signer through pW.e and stores the result back into fox.
		/// </summary>
		protected virtual void ag()
		{
			object obj = fox;
			pW.e(ref obj);
			fox = (SBXMLSig.TElXMLSigner)obj;
		}

		public string K()
		{
			return ((Dgf)(ene)).fok;
		}
		public void u(string value)
		{
			((Dgf)(ene)).fok = value;
		}
		public int i()
		{
			return ((Dgf)(ene)).h;
		}
		public void L([pV("XMLSignatureType")]int value)
		{
			((Dgf)(ene)).h = value;
		}
		/// <summary>
		/// The cast to DDY decides which h is read. This pair backs ad_ (canonicalization method),
		/// while the pair above backs ac_ (signature type).
		/// </summary>
		public int t()
		{
			return ((DDY)(Dgf)(ene)).h;
		}
		public void K([pV("XMLCanonicalizationMethod")]int value)
		{
			((DDY)(Dgf)(ene)).h = value;
		}
		public string f()
		{
			return ene.Gx();
		}
		public void i(string value)
		{
			ene.x(value);
		}

		/// <summary>
		/// Maps a compliance name, ignoring case, to settings.r: an empty name or "XML-DSig" gives
		/// 0, and EBICS, EBICS_H3, EBICS_H4 and EBICS_H5 give 1 to 4. fay changes only when it
		/// still holds the other mode's default, so a custom value is left alone. Any other name is
		/// reported with code 1048580.
		/// </summary>
		public void t(string compliance)
		{
			Dgf settings = (Dgf)(ene);
			if (((SBStrUtils.__Global.StringIsEmpty(compliance) == true) || 
				(SBStrUtils.__Global.StringEquals(compliance, "XML-DSig", true) == true)) == true)
			{
				settings.r = 0;
				if (SBStrUtils.__Global.StringEquals(fay, "#auto")) fay = "ds";
			}
			else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS", true) == true)
			{
				settings.r = 1;
				if (SBStrUtils.__Global.StringEquals(fay, "ds")) fay = "#auto";
			}
			else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H3", true) == true)
			{
				settings.r = 2;
				if (SBStrUtils.__Global.StringEquals(fay, "ds")) fay = "#auto";
			}
			else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H4", true) == true)
			{
				settings.r = 3;
				if (SBStrUtils.__Global.StringEquals(fay, "ds")) fay = "#auto";
			}
			else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H5", true) == true)
			{
				settings.r = 4;
				if (SBStrUtils.__Global.StringEquals(fay, "ds")) fay = "#auto";
			}
			else pW.R(1048580, "Unsupported signature compliance");
		}

		/// <summary>
		/// Keeps the caller's casing for a recognised type and falls back to "XML" for an unknown
		/// one, so no value is refused.
		/// </summary>
		public void f(string inputType)
		{
			if (SBStrUtils.__Global.StringEquals(inputType, "xml", true) == true) foy = inputType; 
			else if (SBStrUtils.__Global.StringEquals(inputType, "data", true) == true) foy = inputType; 
			else if (SBStrUtils.__Global.StringEquals(inputType, "base64", true) == true) foy = inputType; 
			else foy = "XML";
		}

		/// <summary>
		/// Exposes the enveloping Object fields, the compliance and the input type by name through
		/// yn(); any other name goes to the base class.
		/// </summary>
		protected override string rp(string name)
		{
			DgS self = this;
			if (pW.x(name, "EnvelopingObjectID")) return yn().yB(this.W);
			else if (pW.x(name, "EnvelopingObjectEncoding")) return yn().yB(foz);
			else if (pW.x(name, "EnvelopingObjectMimeType")) return yn().yB(fpa);
			else if (pW.x(name, "SignatureCompliance")) return yn().yB(((DgV)(self)).G());
			else if (pW.x(name, "InputType")) return yn().yB(foy);
			return base.rp(name);
		}

		/// <summary>
		/// Mirrors rp for writes. SignatureCompliance and InputType go through t and f, so their
		/// validation and fallbacks apply.
		/// </summary>
		protected override void M(string name, string value)
		{
			DgS self = this;
			if (pW.x(name, "EnvelopingObjectID")) this.W = yn().G(value);
			else if (pW.x(name, "EnvelopingObjectEncoding")) foz = yn().G(value);
			else if (pW.x(name, "EnvelopingObjectMimeType")) fpa = yn().G(value);
			else if (pW.x(name, "SignatureCompliance")) self.t(yn().G(value));
			else if (pW.x(name, "InputType")) self.f(yn().G(value));
			else base.M(name, value);
		}

		protected override void yk()
		{
			DgS self = this;
			base.yk();
			self.ResetDefaults();
		}

		/// <summary>
		/// da runs first, so fow is set before any event can fire. fox starts as null, so
		/// ResetDefaults has no signer to release.
		/// </summary>
		public DgS(object owner, object context) : base(owner, context)
		{
			DgS self = this;
			da(owner);
			ejx = "XMLSigner";
			fox = null;
			self.ResetDefaults();
		}

		public override void ys()
		{
			base.ys();
		}

		/// <summary>
		/// Queues an element reference in fcf with the current hash algorithm, faz and the
		/// canonicalization method read through ad_, and returns fcf.N's result. A queued reference
		/// makes x skip G's default one.
		/// </summary>
		[pf("AddReference")]
		public int k(string uri, string elementPath, bool flag)
		{
			DgS self = this;
			DXT reference = new DXT();
			reference.Gm(ene.Gx());
			reference.Gb(faz);
			reference.aa_ = self.ad_;
			reference.GE(uri);
			reference.GO(elementPath);
			reference.Gz(flag);
			return fcf.N(reference);
		}

		/// <summary>
		/// Queues a reference to raw bytes under uri, with the current hash algorithm and faz, and
		/// returns fcf.N's result.
		/// </summary>
		[pf("AddDataReference")]
		public int f(string uri, byte[] data)
		{
			DXT reference = new DXT();
			reference.Gm(ene.Gx());
			reference.Gb(faz);
			reference.Gd(uri);
			reference.Gw(data);
			return fcf.N(reference);
		}

		/// <summary>
		/// Synchronous signing with the certificate's private key or the HMAC key; pT is rethrown
		/// and other exceptions go to lm.b.
		/// </summary>
		[pf("Sign")]
		public void Q()
		{
			DgS self = this;
			try
			{
				self.x(false,
					false);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Like Sign, but the signature value is produced through OnRemoteSign and the
		/// FireExternalSign forwarding.
		/// </summary>
		[pf("SignExternal")]
		public void m()
		{
			DgS self = this;
			try
			{
				self.x(true, false);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Failed to sign data");
			}
		}
		
		/// <summary>
		/// Runs x in async mode and serializes the returned state: JSON when emy.DI() is 4, XML
		/// otherwise. result gets a value only when serialization finishes.
		/// </summary>
		[pf("SignAsyncBegin")]
		public string w()
		{
			DgS self = this;
			string result = null;
			try
			{
				SBDC.TElDCAsyncState state = null;
				try
				{
					state = self.x(false,
						true);
					System.IO.MemoryStream stream = new System.IO.MemoryStream();
					try
					{
						if (emy.DI() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						object obj = stream;
						pW.e(ref obj);
						stream = (System.IO.MemoryStream)obj;
					}
				}
				finally
				{
					object obj = state;
					pW.e(ref obj);
					state = (SBDC.TElDCAsyncState)obj;
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Failed to sign data");
			}
			return result;
		}

		/// <summary>
		/// Finishes an asynchronous signature. The reply is parsed with DDJ.x using emy.Df() and
		/// the same JSON or XML choice as w. A new signer gets the same X.509 key info as in x, and
		/// CompleteAsyncSign works on whatever document fby holds. The input type must be XML.
		/// </summary>
		[pf("SignAsyncEnd")]
		public void Q(string asyncReply)
		{
			DgS self = this;
			ekd = pW.ar();
			Dgf settings = (Dgf)(ene);
			if (!SBStrUtils.__Global.StringEquals(foy, "xml", true)) 
				pW.R(1048578, "Either input filename or input stream should be specified, but not both");
			settings.enx = pW.ar();
			try
			{
				bool succeeded = false;
				
				self.N();
				try
				{
					fox = this.aB();
					SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					SBXMLSec.TElXMLKeyInfoX509Data x509KeyData = null;
					// The reply is parsed before the try block, so a parse failure leaves
					// certStorage unreleased by the inner finally and goes to the outer catch.
					SBDC.TElDCAsyncState asyncState = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4 ? true : false);
					try
					{
						if ((emu != null) && 
							(emu.ms() != null)) certStorage.Add((SBX509.TElX509Certificate)(emu.ms()), true);
						DDa.G(emv, certStorage, false);
						if (certStorage.Count > 0)
						{
							x509KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
							x509KeyData.IncludeKeyValue = fch;
							x509KeyData.IncludeDataParams = fci;
							x509KeyData.CertStorage = certStorage;
							fox.KeyData = x509KeyData;
						}
						self.k(0, ejx + ".BeforeCompleteAsyncSign.XMLSigner",
							fox);
						fox.CompleteAsyncSign(fby, asyncState);
						settings.enx = SBBufferUtils.__Global.CloneArray(fox.Signature.SignatureValue.Value);
					}
					finally
					{
						object obj = asyncState;
						pW.e(ref obj);
						asyncState = (SBDC.TElDCAsyncState)obj;
						obj = certStorage;
						pW.e(ref obj);
						certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
						obj = x509KeyData;
						pW.e(ref obj);
						x509KeyData = (SBXMLSec.TElXMLKeyInfoX509Data)obj;
						this.ag();
					}
					succeeded = true;
				}
				finally
				{
					self.J(succeeded);
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// Parses a reply the same way as SignAsyncEnd, lets k see the state, and returns the
		/// additional data as UTF-8 text; it touches no document or signer.
		/// </summary>
		[pf("ExtractAsyncData")]
		public string m(string asyncReply)
		{
			DgS self = this;
			string result = null;
			try
			{
				SBDC.TElDCAsyncState asyncState = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4 ? true : false);
				try
				{
					self.k(0, ejx + ".BeforeExtractAsyncData.AsyncState",
						asyncState);
					byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
					object obj = asyncState;
					pW.e(ref obj);
					asyncState = (SBDC.TElDCAsyncState)obj;
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Every instance shares the single static descriptor aR.h.
		/// </summary>
		public override pu.wy yn()
		{
			return DgS.aR.h;
		}

		/// <summary>
		/// Signature type stored through i and L; aB later reads the signer's type from settings.T.
		/// </summary>
		[pV("XMLSignatureType")]
		public int ac_
		{
			get 
			{
				DgS self = this;
				return self.i();
			}
			set 
			{
				DgS self = this;
				self.L(value);
			}
		}
		
		[pV("XMLCanonicalizationMethod")]
		public int ad_
		{
			get 
			{
				DgS self = this;
				return self.t();
			}
			set 
			{
				DgS self = this;
				self.K(value);
			}
		}

		/// <summary>
		/// Wraps eka in an Object as a single text node: base64-encoded for input type base64,
		/// otherwise decoded from UTF-8. ID, MIME type and encoding come from the signer, so G must
		/// already have set the ID.
		/// </summary>
		private SBXMLSig.TElXMLObject CreateEnvelopingObject()
		{
			SBXMLSig.TElXMLObject envelopingObject = new SBXMLSig.TElXMLObject();
			envelopingObject.ID = fox.EnvelopingObjectID;
			envelopingObject.MimeType = fox.EnvelopingObjectMimeType;
			envelopingObject.Encoding = fox.EnvelopingObjectEncoding;
			byte[] data = eka;
			if (SBStrUtils.__Global.StringEquals(foy, "base64", true)) envelopingObject.DataList.Add(fby.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(data)));
			else envelopingObject.DataList.Add(fby.CreateTextNode(SBStrUtils.__Global.UTF8ToStr(data), true));
			SBUtils.__Global.ReleaseArray(ref data);
			return envelopingObject;
		}

		/// <summary>
		/// Deep-clones each node into the Object's data and detaches the original, so the nodes
		/// remain only inside the Object. For a Count of 3, lastIndex becomes 2 and then 3, and the
		/// loop visits 0, 1 and 2.
		/// </summary>
		private SBXMLSig.TElXMLObject CreateEnvelopingObject(SBXMLCore.TElXMLNodeSet nodes)
		{
			SBXMLSig.TElXMLObject envelopingObject = new SBXMLSig.TElXMLObject();
			envelopingObject.ID = fox.EnvelopingObjectID;
			envelopingObject.MimeType = fox.EnvelopingObjectMimeType;
			envelopingObject.Encoding = fox.EnvelopingObjectEncoding;
			
			int lastIndex = (int)(nodes.Count - 1);
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do 
				{
					SBXMLCore.TElXMLDOMNode node = nodes[index];
					envelopingObject.DataList.Add(node.CloneNode(true));
					node.ParentNode.RemoveChild(node);
					index++;
				} while (index != lastIndex);
			}
			return envelopingObject;
		}

		/// <summary>
		/// Reads every byte into eka: from a stream opened through ejy when that passes pW.J,
		/// otherwise from ejz. Only the stream opened here goes to pW.e afterwards; the caller's
		/// ejz stream is left as it is.
		/// </summary>
		private void LoadInputData()
		{
			try
			{
				Stream stream;
				if (pW.J(ejy) == false)
				{
					stream = lm.b(ejy);
					try
					{
						eka = lm.i(stream);
					}
					finally
					{
						object obj = stream;
						pW.e(ref obj);
						stream = (Stream)obj;
					}
				}
				else if (ejz != null)
				{
					stream = ejz;
					eka = lm.i(stream);
				}
			}
			catch (Exception ex)
			{
				lm.b(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// Descriptor whose yZ reports DgS and whose W builds a new DgS from an owner and a
		/// context; yn returns its single instance in h.
		/// </summary>
		public class aR : DgV.aG
		{
			internal static readonly DgS.aR h = new DgS.aR();
			public aR()
			{
			}
			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type yZ()
			{
				return typeof(DgS);
			}

			public override object W(object owner, object context)
			{
				return new DgS(owner, context);
			}
		}
	}
}
