/*
 * Produces XML signatures with the SBXMLSig TElXMLSigner. Dm checks inputs, loads the XML or raw
 * data, builds a fresh signer through pX and adds references and key info. It then saves a
 * detached, enveloping or enveloped signature, or starts an asynchronous (DC) sign and returns its
 * state. The public methods A, j and E call Dm with different external and asynchronous flags, o
 * completes an asynchronous sign from a reply string, and h reads extra data from one. The signer
 * in fsb lives only for one operation and is released through pb in finally blocks. Signer
 * formatting callbacks reach the owner's events through v and G.
 */
using System;
using System.ComponentModel;
using talvilin;
using SBConstants;
using SBXML;
using SBCustomCertStorage;
using SBX509;
using SBUtils;
using SBXMLUtils;
using SBBufferUtils;
using SBPublicKeyCrypto;
using SBXMLTypes;
using SBSHA1;
using SBRandom;
using SBDC;
using SBXMLSig;
using SBConstants;
using SBRSAKeys;
using SBXMLSec;
using SBAlgorithm;
using SBXMLCore;
using SBMessages;
using SBDCSec;
using System.IO;
using SBDCJSONEnc;
using SBMsgCommon;
using SBStrUtils;
using SBStreams;
using SBErrorCodes;
using SBTSPCommon;
using SBDCXMLEnc;
using SBUtilsCore;

namespace talvilin
{
	[Oh("XMLSigner", 1794, "")]
	public class Ibp : IbD
	{
		/// <summary>
		///  The owner that receives the component's events.
		/// </summary>
		protected IXMLSignerEvents fsa;
		/// <summary>
		///  The actual XMLSigner object.
		/// </summary>
		protected SBXMLSig.TElXMLSigner fsb;
		/// <summary>
		///  Defines the input type: XML, Data, Base64.
		/// </summary>
		protected string fsc;
		/// <summary>
		///  Defines the enveloping item ID.
		/// </summary>
		protected string fsd;
		/// <summary>
		///  Defines the enveloping item encoding.
		/// </summary>
		protected string fse;
		/// <summary>
		///  Defines the enveloping item MIME type.
		/// </summary>
		protected string fsf;
		/// <summary>
		/// Resets the input type to "XML" and the enveloping Object settings to empty strings, and
		/// releases any signer still held. Called from the constructor and from aO.
		/// </summary>
		private void SetDefaults()
		{
			((Ibu)(object)epe).m = 1;
			fsc = "XML";
			fsd = "";
			fse = "";
			fsf = "";
			if (fsb != null)
				this.pb();
		}

		/// <summary>
		/// Adds one reference to fsb for the signed content. How the URI is formed depends on the
		/// signature type: 4 points at the element, 2 at the enveloping Object, and any other type
		/// at the URI in frz.
		/// </summary>
		protected void B(SBXMLCore.TElXMLDOMElement element)
		{
			// With type 4, an element that yW.Oi rejects, such as the null passed from Dm, adds no
			// reference at all.
			if (fsb.SignatureType == 4 && !yW.Oi(element))
				return;
			SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
			fsb.References.Add(reference);
			// The digest method follows the hash algorithm named by epe.ev(), so it matches the
			// setting used elsewhere for the signature.
			reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(epe.ev()));
			if (fsb.SignatureType == 4)
			{
				string uri;
				// A root element (parent is the document) gets the empty URI, which in XML-DSig
				// selects the whole document.
				if ((object)element.ParentNode is SBXMLCore.TElXMLDOMDocument)
					uri = "";
				else
				{
					// Reuses the element's existing ID if it has one. Otherwise it creates "id-"
					// followed by Ol.IR of a random value below 2147483647, and writes that ID
					// onto the element so that "#id-..." resolves to it.
					uri = Ibh.q(element, frr, frs);
					if (string.IsNullOrEmpty(uri))
					{
						uri = "id-" + Ol.IR((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
						Ibh.T(element, uri, frr, frs);
					}
					uri = "#" + uri;
				}
				reference.URI = uri;
				reference.URINode = element;
				// The enveloped-signature transform keeps the signature, which is later inserted
				// inside this element, out of its own digest.
				reference.TransformChain.AddEnvelopedSignatureTransform();
			}
			else if (fsb.SignatureType == 2)
			{
				// The ID is created once on the signer. CreateDataObject and CreateObjectFromNodes
				// copy fsb.EnvelopingObjectID, so this URI and the Object's ID match.
				if (string.IsNullOrEmpty(fsb.EnvelopingObjectID))
					fsb.EnvelopingObjectID = "id-" + Ol.IR((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
				reference.URI = "#" + fsb.EnvelopingObjectID;
			}
			else
			{
				// Detached case. When B() holds, the reference covers the separate data: its DOM
				// (fru) with canonicalization when r() is true, otherwise a copy of the raw bytes
				// in frx. If B() does not hold, it covers the main input instead: fep when the
				// input type is XML, else a copy of elz.
				reference.URI = frz;
				if (B())
				{
					if (r())
					{
						reference.URINode = fru.DocumentElement;
						reference.TransformChain.AddCanonicalizationTransform(1);
					}
					else
						reference.URIData = SBBufferUtils.__Global.CloneArray(frx);
				}
				else if (h())
				{
					reference.URINode = fep.DocumentElement;
					reference.TransformChain.AddCanonicalizationTransform(1);
				}
				else
					reference.URIData = SBBufferUtils.__Global.CloneArray(elz);
			}
		}
		/// <summary>
		/// Core signing routine shared by A, j and E. Returns the async state only when
		/// asynchronous is true and InitiateAsyncSign ran; otherwise it returns null.
		/// </summary>
		protected SBDC.TElDCAsyncState Dm(bool external, bool asynchronous)
		{
			SBDC.TElDCAsyncState asyncState = null;
			// Assigns Ol.V() to emc and to p before any check. p is later filled with the
			// signature value, so this happens first.
			emc = Ol.V();
			Ibu props = (Ibu)(object)epe;
			props.eR();
			((gl)props).p = Ol.V();
			// Input validation and loading run only while feq is 0. A nested call (feq above 1
			// after the increment) reuses the already loaded documents.
			if (feq == 0)
			{
				if (!h() && props.frn == 4)
					Ol.C(1048578, "Neither input filename nor an input stream have been provided");
				// XML input with a non-detached type needs at least one of a filename, a stream or
				// a non-empty byte buffer.
				bool noInput = h() && props.frn != 1 && Ol.h(elx) && ely == null && (elz == null || elz.Length == 0);
				if (noInput)
					Ol.C(1048578, "Neither input filename nor an input stream have been provided");
				if (!Ol.h(ema) && emb != null)
					Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// pX passes props.u to the signer as the canonicalization method, and a value of 0 is
			// rejected here.
			if (props.u == 0)
				Ol.C(1048578, "Requires an explicit canonicalization method");
			// The certificate and private key are required only for plain synchronous signing
			// without HMAC (props.H). In external and async modes the key is used elsewhere.
			if (!external && !asynchronous && !props.H)
			{
				if (!yW.Oi(eov) || !yW.Oi(eov.mI()))
					Ol.C(1048578, "No signing certificate is provided");
				if (!eov.mI().PrivateKeyExists)
					Ol.C(1048581, "The certificate does not have an associated private key");
			}
			object temp;
			// Releases the previous documents and starts from empty ones. fep receives the input
			// and fru receives separate detached XML data.
			if (feq == 0)
			{
				temp = fep;
				Ol.f(ref temp);
				fep = (SBXMLCore.TElXMLDOMDocument)temp;
				fep = new SBXMLCore.TElXMLDOMDocument();
				temp = fru;
				Ol.f(ref temp);
				fru = (SBXMLCore.TElXMLDOMDocument)temp;
				fru = new SBXMLCore.TElXMLDOMDocument();
				// XML input is parsed only when some source exists. Data input is read into elz by
				// LoadInputData.
				if (h())
				{
					bool hasInput = !Ol.h(elx) || yW.Oi(ely) || (elz != null && elz.Length > 0);
					if (hasInput)
						((IbD)this).h();
				}
				else if (!Ol.h(elx) || yW.Oi(ely))
					LoadInputData();
				try
				{
					((IbD)this).l();
					((IbD)this).B();
					if (eou && frt.Count > 0)
						Y(false);
				}
				catch (Os)
				{
					// Os exceptions propagate unchanged, while any other exception goes to yW.i
					// with a load message.
					throw;
				}
				catch (System.Exception ex)
				{
					yW.i(ex, "Failed to load the file");
				}
			}
			bool success = false;
			// feq is raised before signing. The outer finally calls W(success) with success set
			// only when the whole block completes.
			feq++;
			try
			{
				SBXMLCore.TElXMLDOMElement signedElement = null;
				SBXMLCore.TElXMLDOMNode envelopingNode = null;
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
				SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
				SBXMLCore.TElXMLDOMDocument oldDocument = null;
				SBXMLSig.TElXMLObject dataObject = null;
				// A new signer is built on every call. pb releases it in the finally below.
				fsb = pX();
				// These checks apply only to signature type 1 when some detached data source is
				// set: the filename and the stream are mutually exclusive, and a named file must
				// exist.
				bool hasDetachedData = fsb.SignatureType == 1 && (!Ol.h(frv) || frw != null || (frx != null && frx.Length > 0));
				if (hasDetachedData)
				{
					bool noData = Ol.h(frv) && frw == null && (frx == null || frx.Length == 0);
					if (noData)
						Ol.C(1048578, "Neither data filename nor a data stream have been provided");
					if (!Ol.h(frv) && frw != null)
						Ol.C(1048578, "Either data filename or data stream should be specified, but not both");
					if (!Ol.h(frv) && !System.IO.File.Exists(frv))
						Ol.C(39845890, "Data file does not exist");
					if (r())
						((IbD)this).E();
					else if (!Ol.h(frv) || yW.Oi(frw))
						x();
				}
				// External signing supports only method 0 of eoz.BB(), mapped to PKCS#1. The
				// remote-sign event is handled by I.
				if (external)
				{
					if (eoz.BB() == 0)
						fsb.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
					else
						Ol.C(1048578, "Unsupported async sign method");
					fsb.RemoteSigningParams.ExternalHashCalculation = eoz.Bh();
					fsb.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(I);
				}
				// Collects the signing certificate and any extra certificates from eow for
				// KeyInfo. Freed in the finally.
				SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				try
				{
					string baseUri = "";
					if (fsb.SignatureType == 4)
					{
						// Enveloped: the element named by the XPath in props.fro, resolved with
						// namespaces feu, receives the signature.
						signedElement = this.Q(fep, props.fro, feu);
						if (!yW.Oi(signedElement))
							Ol.C(39845896, "XML element not found: " + props.fro);
					}
					else if (fsb.SignatureType == 2)
					{
						if (h())
						{
							SBXMLCore.TElXMLNodeSet nodes = Ibh.y(fep, props.fro, feu);
							try
							{
								if (!yW.Oi(nodes) || nodes.Count == 0)
									Ol.C(39845896, "XML element not found: " + props.fro);
								// With one match, that node is enveloped. With several, the
								// signature switches to type 4 on the parent of the first node,
								// and all matches are moved into an Object. B(null) runs before
								// the switch, so its reference still points at "#" plus the Object
								// ID.
								if (nodes.Count == 1)
									envelopingNode = nodes[0];
								else
								{
									if (fev.get_Count() == 0)
										B((SBXMLCore.TElXMLDOMElement)null);
									fsb.SignatureType = 4;
									signedElement = (SBXMLCore.TElXMLDOMElement)(object)nodes[0].ParentNode;
									dataObject = CreateObjectFromNodes(nodes);
								}
							}
							finally
							{
								temp = nodes;
								Ol.f(ref temp);
								nodes = (SBXMLCore.TElXMLNodeSet)temp;
							}
						}
						else
						{
							// Non-XML enveloping input becomes a type 1 signature carrying an
							// Object that holds the data; the reference is again added while the
							// type is still 2.
							if (fev.get_Count() == 0)
								B((SBXMLCore.TElXMLDOMElement)null);
							fsb.SignatureType = 1;
							dataObject = CreateDataObject();
						}
					}
					else
						baseUri = frz;
					// References added by AddReference or AddDataReference replace the default
					// one. They resolve against the detached data when B() holds, else against the
					// main input.
					if (fev.get_Count() > 0)
					{
						if (B())
							Ibh.a(fev, fsb.References, fru, frx, feu, frr, frs, SBXMLUtils.__Global.StringToXMLString(baseUri));
						else
							Ibh.a(fev, fsb.References, fep, elz, feu, frr, frs, SBXMLUtils.__Global.StringToXMLString(baseUri));
					}
					else if (fsb.References.Count == 0)
						B(signedElement);
					if (yW.Oi(eov) && yW.Oi(eov.mI()))
						certStorage.Add((SBX509.TElX509Certificate)eov.mI(), true);
					IIb.R(eow, certStorage, false);
					// KeyInfo X509 data is attached only when at least one certificate was
					// collected.
					if (certStorage.Count > 0)
					{
						x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
						x509Data.IncludeKeyValue = fey;
						x509Data.IncludeDataParams = fez;
						x509Data.CertStorage = certStorage;
						fsb.KeyData = x509Data;
					}
					// HMAC mode replaces any X509 KeyInfo with the key from fdr and derives the
					// MAC method from the hash algorithm in D.
					if (props.H)
					{
						hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
						hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(fdr);
						fsb.KeyData = hmacData;
						fsb.SignatureMethodType = 1;
						fsb.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(((gl)props).D)));
					}
					else
					{
						fsb.SignatureMethodType = 0;
						fsb.SignatureMethod = Ibh.f((SBCustomCertStorage.TElCustomCertStorage)certStorage, IIh.Bj(((gl)props).D), props.epv, true);
					}
					// Hook and notification order: pw, PrepareSignature, signature generation, pJ,
					// pG, BeforeSign, saving, pS, AfterSign.
					pw();
					M(0, elw + ".PrepareSignature.XMLSigner", (object)fsb);
					if (asynchronous)
						fsb.GenerateSignatureAsync();
					else
						fsb.GenerateSignature();
					pJ();
					Y(fsb);
					// The Object is handed to the signature and the local reference is nulled, so
					// the release in the finally does not touch it.
					if (yW.Oi(dataObject))
					{
						fsb.Signature.Objects.Add(dataObject);
						dataObject = null;
					}
					props.frp.x(fsb.Signature.Objects, fep);
					pG();
					M(0, elw + ".BeforeSign.XMLSigner", (object)fsb);
					try
					{
						if (fsb.SignatureType == 2 && yW.Oi(envelopingNode))
							ffa.i(envelopingNode.ParentNode, envelopingNode);
						else if (fsb.SignatureType == 4)
							ffa.i(signedElement, null);
						else
							ffa.i(null, null);
						// Only enveloped signatures can be placed before a node chosen by the
						// XPath in this.D. A miss is reported as element not found.
						if (fsb.SignatureType == 4 && !Ol.h(this.D))
						{
							fsb.InsertBeforeNode = Ibh.i(fep, this.D, feu);
							if (!yW.Oi(fsb.InsertBeforeNode))
								Ol.C(39845896, "XML element not found: " + this.D);
						}
						else
							fsb.InsertBeforeNode = null;
						if (!asynchronous)
						{
							// SaveDetached returns a new document that replaces fep as the output,
							// and the former input document is released.
							if (fsb.SignatureType == 1)
							{
								oldDocument = fep;
								fep = fsb.SaveDetached();
								temp = oldDocument;
								Ol.f(ref temp);
								oldDocument = (SBXMLCore.TElXMLDOMDocument)temp;
							}
							else if (fsb.SignatureType == 2)
								fsb.SaveEnveloping(envelopingNode);
							else
								fsb.SaveEnveloped(signedElement);
						}
						else
						{
							// Async detached signing writes into a fresh empty document. The old
							// input is kept in oldDocument until the finally releases it.
							if (fsb.SignatureType == 1)
							{
								oldDocument = fep;
								fep = new SBXMLCore.TElXMLDOMDocument();
								envelopingNode = fep;
							}
							else if (yW.Oi(signedElement))
								envelopingNode = signedElement;
							// As with external signing, only method 0 of eoz.BB() is accepted.
							SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							if (eoz.BB() == 0)
								signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							else
								Ol.C(1048578, "Unsupported async sign method");
							SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
							SBDCSec.TElDCParameters dcParams = new SBDCSec.TElDCParameters();
							try
							{
								// The extra parameter is added only when eoz.fam is non-empty.
								if (!string.IsNullOrEmpty(eoz.fam))
									dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(eoz.fam), 0);
								signatureHandler.KeyID = eoz.f();
								signatureHandler.KeySecret = eoz.BP();
								dcParams.AsyncSignMethod = signMethod;
								dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
								dcParams.SecurityParameters.SignatureHandler = signatureHandler;
								dcParams.SecurityParameters.UseAuthenticatedRequests = true;
								dcParams.SecurityParameters.HashAlgorithm = eoz.H;
								dcParams.PublicKeyAlgorithm = eoz.L;
								dcParams.DocumentID = eoz.BD();
								// InitiateAsyncSign takes envelopingNode by reference. The
								// returned state is what E serializes.
								asyncState = fsb.InitiateAsyncSign(dcParams, ref envelopingNode, SBStrUtils.__Global.StrToUTF8(eoz.Bm()));
							}
							finally
							{
								temp = dcParams;
								Ol.f(ref temp);
								dcParams = (SBDCSec.TElDCParameters)temp;
								temp = signatureHandler;
								Ol.f(ref temp);
								signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
							}
						}
					}
					catch (System.Exception ex)
					{
						yW.i(ex, "Failed to sign data");
					}
					((gl)props).p = SBBufferUtils.__Global.CloneArray(fsb.Signature.SignatureValue.Value);
					pS();
					M(0, elw + ".AfterSign.XMLSigner", (object)fsb);
					// In a nested call (feq above 1), x is called with the new Signature element.
					if (feq > 1)
						x(fsb.Signature.XMLElement);
				}
				finally
				{
					// KeyData is cleared before the X509 or HMAC key info it refers to is
					// released.
					fsb.KeyData = null;
					temp = x509Data;
					Ol.f(ref temp);
					x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)temp;
					temp = hmacData;
					Ol.f(ref temp);
					hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)temp;
					temp = certStorage;
					Ol.f(ref temp);
					certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
					temp = oldDocument;
					Ol.f(ref temp);
					oldDocument = (SBXMLCore.TElXMLDOMDocument)temp;
					this.pb();
					// When the input came from a file or stream, elz held only a loaded copy and
					// is reset with Ol.V().
					if (!Ol.h(elx) || yW.Oi(ely))
						elz = Ol.V();
					temp = dataObject;
					Ol.f(ref temp);
					dataObject = (SBXMLSig.TElXMLObject)temp;
				}
				success = true;
			}
			finally
			{
				W(success);
			}
			return asyncState;
		}
		/// <summary>
		/// True only for signature type 1. It holds when separate detached data is given, or when
		/// no input of any kind is given. B(element) and Dm use it to choose between the detached
		/// data (fru/frx) and the main input (fep/elz).
		/// </summary>
		protected bool B()
		{
			bool result;
			if (fsb.SignatureType == 1)
			{
				bool hasData = !Ol.h(frv) || frw != null || (frx != null && frx.Length > 0);
				if (hasData)
					result = true;
				else
					result = Ol.h(elx) && ely == null && (elz == null || elz.Length == 0);
			}
			else
				result = false;
			return result;
		}
		/// <summary>
		/// Case-insensitive test for the XML input type. "Data" and "Base64" make it false.
		/// </summary>
		protected bool h()
		{
			return SBStrUtils.__Global.StringEquals(fsc, "xml", true);
		}
		/// <summary>
		/// Text formatting callback from the signer. ffa.O adjusts the text first, then the owner
		/// edits it line by line through v, and the lines are joined back into text.
		/// </summary>
		protected void B(object sender, ref string text, short textType, int level, string path)
		{
			ffa.O(ref text, textType, level, path);
			string[] lines = Ol.Ib(text);
			this.v(lines, textType, level, path);
			text = Ol.Iv(lines);
		}
		/// <summary>
		/// Element formatting callback. Start- and end-tag whitespace passes through ffa.R and the
		/// owner's FormatElement event. Ibh.vN(element) supplies the isSigned flag.
		/// </summary>
		protected void P(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startTagWhitespace, ref string endTagWhitespace)
		{
			// On the top-level element, a non-empty e is applied with Ibh.h before formatting.
			if (level == 1 && !Ol.h(e))
				Ibh.h(element, e);
			ffa.R(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
			string[] startLines = Ol.Ib(startTagWhitespace);
			string[] endLines = Ol.Ib(endTagWhitespace);
			G(startLines, endLines, level, path, Ibh.vN(element));
			startTagWhitespace = Ol.Iv(startLines);
			endTagWhitespace = Ol.Iv(endLines);
			// For the top-level element with leading whitespace, if ffa.P allows it, the same
			// whitespace is also written where the signature is placed: at document level, before
			// a whitespace-only last text node (NodeType 3), before ffa.V(), or appended to the
			// container.
			bool hasWhitespace = level == 1 && !string.IsNullOrEmpty(startTagWhitespace);
			if (hasWhitespace && ffa.P(fsb.SignatureType != 2 && epb.get_Count() == 0))
			{
				if (fsb.SignatureType == 1 || !((object)ffa.h() is SBXMLCore.TElXMLDOMElement))
					element.OwnerDocument.AppendChild((SBXMLCore.TElXMLDOMNode)element.OwnerDocument.CreateTextNode(startTagWhitespace));
				else if (fsb.SignatureType == 4)
				{
					if (yW.Oi(ffa.h().LastChild) && ffa.h().LastChild.NodeType == 3 && Ol.h(Ol.T(ffa.h().LastChild.NodeValue)))
						SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, (object)ffa.h() as SBXMLCore.TElXMLDOMElement, ffa.h().LastChild);
					else
					{
						SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, (object)ffa.h() as SBXMLCore.TElXMLDOMElement);
						// When no trailing whitespace node exists, the newline plus ffa.U(0) is
						// added after the whitespace.
						SBXMLUtils.__Global.AddTextToXMLElement("\n" + ffa.U(0), (object)ffa.h() as SBXMLCore.TElXMLDOMElement);
					}
				}
				else if (yW.Oi(ffa.V()))
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, (object)ffa.h() as SBXMLCore.TElXMLDOMElement, ffa.V());
				else
					SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, (object)ffa.h() as SBXMLCore.TElXMLDOMElement);
			}
		}
		/// <summary>
		/// Passes the text lines to the owner. Edits made to the array are read back by the caller.
		/// </summary>
		protected virtual void v(string[] lines, int textType, int level, string path)
		{
			if (fsa != null)
				fsa.FireFormatText(lines, textType, level, path);
		}
		/// <summary>
		/// Passes the tag whitespace lines to the owner. Does nothing when no owner implements
		/// IXMLSignerEvents.
		/// </summary>
		protected virtual void G(string[] startLines, string[] endLines, int level, string path, bool isSigned)
		{
			if (fsa != null)
				fsa.FireFormatElement(startLines, endLines, level, path, isSigned);
		}
		/// <summary>
		/// Wraps the raw input in an enveloping Object whose ID, MIME type and encoding come from
		/// the signer. Base64 input type is stored Base64-encoded; any other is stored as UTF-8
		/// decoded text.
		/// </summary>
		private SBXMLSig.TElXMLObject CreateDataObject()
		{
			SBXMLSig.TElXMLObject dataObject = new SBXMLSig.TElXMLObject();
			dataObject.ID = fsb.EnvelopingObjectID;
			dataObject.MimeType = fsb.EnvelopingObjectMimeType;
			dataObject.Encoding = fsb.EnvelopingObjectEncoding;
			byte[] data = elz;
			if (SBStrUtils.__Global.StringEquals(fsc, "base64", true))
				dataObject.DataList.Add((object)fep.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(data)));
			else
				dataObject.DataList.Add((object)fep.CreateTextNode(SBStrUtils.__Global.UTF8ToStr(data), true));
			SBUtils.__Global.ReleaseArray(ref data);
			return dataObject;
		}
		/// <summary>
		/// Moves every node into a new Object: each node is deep-cloned into the data list and then
		/// removed from its parent. Each node therefore needs a parent.
		/// </summary>
		private SBXMLSig.TElXMLObject CreateObjectFromNodes(SBXMLCore.TElXMLNodeSet nodes)
		{
			SBXMLSig.TElXMLObject dataObject = new SBXMLSig.TElXMLObject();
			dataObject.ID = fsb.EnvelopingObjectID;
			dataObject.MimeType = fsb.EnvelopingObjectMimeType;
			dataObject.Encoding = fsb.EnvelopingObjectEncoding;
			int count = nodes.Count;
			for (int index = 0; index < count; index++)
			{
				SBXMLCore.TElXMLDOMNode node = nodes[index];
				dataObject.DataList.Add((object)node.CloneNode(true));
				node.ParentNode.RemoveChild(node);
			}
			return dataObject;
		}
		/// <summary>
		/// Reads the whole input into elz. The filename takes precedence over the stream. Only the
		/// stream opened here is released; the caller's stream is left as is.
		/// </summary>
		private void LoadInputData()
		{
			try
			{
				System.IO.Stream stream;
				if (!Ol.h(elx))
				{
					stream = yW.K(elx);
					try
					{
						elz = yW.l(stream);
					}
					finally
					{
						object temp = stream;
						Ol.f(ref temp);
						stream = (System.IO.Stream)temp;
					}
				}
				else if (yW.Oi(ely))
				{
					stream = ely;
					elz = yW.l(stream);
				}
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// Reference resolution goes to elv when set, otherwise to the owner. DS and Db use the
		/// same order.
		/// </summary>
		protected override void DO(int id, string uri)
		{
			if (elv != null)
				((object)elv as IbE).FireResolveReference(id, uri);
			else if (fsa != null)
				fsa.FireResolveReference(id, uri);
		}
		/// <summary>
		/// The owner is kept only if it implements IXMLSignerEvents. Otherwise fsa stays null and
		/// the owner events are skipped.
		/// </summary>
		protected virtual void Lp(object owner)
		{
			if (owner is IXMLSignerEvents)
				fsa = (IXMLSignerEvents)owner;
		}
		protected override void H(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (fsa != null)
				fsa.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		protected override void DS(string eventId, string eventParam)
		{
			if (elv != null)
				elv.FireNotification(eventId, eventParam);
			else if (fsa != null)
				fsa.FireNotification(eventId, eventParam);
		}
		protected override void Db(int errorCode, string description)
		{
			if (elv != null)
				elv.FireError(errorCode, description);
			else if (fsa != null)
				fsa.FireError(errorCode, description);
		}
		/// <summary>
		/// Builds a signer from the current settings. The inclusive-namespaces prefix list is
		/// passed only for canonicalization methods 3 and 4. Formatting and reference-resolution
		/// events are routed back to this class.
		/// </summary>
		protected virtual SBXMLSig.TElXMLSigner pX()
		{
			Ibu props = (Ibu)(object)epe;
			SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
			signer.SignatureType = props.frn;
			signer.CanonicalizationMethod = props.u;
			if (props.u == 3 || props.u == 4)
				signer.InclusiveNamespacesPrefixList = props.fdg;
			signer.IncludeKey = fex;
			signer.KeyName = props.D;
			signer.EnvelopingObjectID = fsd;
			signer.EnvelopingObjectEncoding = fse;
			signer.EnvelopingObjectMimeType = fsf;
			signer.SignatureCompliance = props.B;
			signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(B);
			signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(P);
			signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(K);
			return signer;
		}
		/// <summary>
		/// Empty hook, called after GenerateSignature and before the signature is customized.
		/// </summary>
		protected virtual void pJ()
		{
		}
		/// <summary>
		/// XPath lookup for the enveloped target. It is virtual so subclasses can change how the
		/// element is found.
		/// </summary>
		protected virtual SBXMLCore.TElXMLDOMElement Q(SBXMLCore.TElXMLDOMDocument document, string xpath, ICs namespaces)
		{
			return Ibh.s(document, xpath, namespaces);
		}
		protected virtual void pw()
		{
		}
		protected virtual void pG()
		{
		}
		protected virtual void pS()
		{
		}
		/// <summary>
		/// Releases the current signer. Called at the end of each sign operation and by
		/// SetDefaults.
		/// </summary>
		protected virtual void pb()
		{
			object temp = fsb;
			Ol.f(ref temp);
			fsb = (SBXMLSig.TElXMLSigner)temp;
		}
		/// <summary>
		/// Gets and sets the XPath (fro) used to find the element to sign or envelop.
		/// </summary>
		public string Y()
		{
			return ((Ibu)(object)epe).fro;
		}
		public void i(string value)
		{
			((Ibu)(object)epe).fro = value;
		}
		public int l()
		{
			return ((Ibu)(object)epe).P;
		}
		public void U([OE("XMLSignatureType")] int value)
		{
			((Ibu)(object)epe).P = value;
		}
		/// <summary>
		/// Reads P through the IIm interface, which the XMLCanonicalizationMethod accessor uses;
		/// this is separate from the P that l reads.
		/// </summary>
		public int q()
		{
			return ((IIm)(Ibu)(object)epe).P;
		}
		public void d([OE("XMLCanonicalizationMethod")] int value)
		{
			((IIm)(Ibu)(object)epe).P = value;
		}
		public string s()
		{
			return epe.ev();
		}
		public void f(string value)
		{
			epe.x(value);
		}
		/// <summary>
		/// Maps compliance names, case-insensitive, to codes 0 to 4. Empty or "XML-DSig" gives 0,
		/// "EBICS" gives 1, and EBICS_H3/H4/H5 give 2/3/4. The prefix fdp is switched between "ds"
		/// and "#auto" only when it holds the other default. For example, "EBICS_H4" with fdp "ds"
		/// sets B to 3 and fdp to "#auto", and any custom prefix is kept.
		/// </summary>
		public void T(string value)
		{
			Ibu props = (Ibu)(object)epe;
			if (SBStrUtils.__Global.StringIsEmpty(value) || SBStrUtils.__Global.StringEquals(value, "XML-DSig", true))
			{
				props.B = 0;
				if (SBStrUtils.__Global.StringEquals(fdp, "#auto"))
					fdp = "ds";
			}
			else if (SBStrUtils.__Global.StringEquals(value, "EBICS", true))
			{
				props.B = 1;
				if (SBStrUtils.__Global.StringEquals(fdp, "ds"))
					fdp = "#auto";
			}
			else if (SBStrUtils.__Global.StringEquals(value, "EBICS_H3", true))
			{
				props.B = 2;
				if (SBStrUtils.__Global.StringEquals(fdp, "ds"))
					fdp = "#auto";
			}
			else if (SBStrUtils.__Global.StringEquals(value, "EBICS_H4", true))
			{
				props.B = 3;
				if (SBStrUtils.__Global.StringEquals(fdp, "ds"))
					fdp = "#auto";
			}
			else if (SBStrUtils.__Global.StringEquals(value, "EBICS_H5", true))
			{
				props.B = 4;
				if (SBStrUtils.__Global.StringEquals(fdp, "ds"))
					fdp = "#auto";
			}
			else
				Ol.C(1048580, "Unsupported signature compliance");
		}
		/// <summary>
		/// Accepts "xml", "data" or "base64" in any case and stores the value as given. Any other
		/// value falls back to "XML".
		/// </summary>
		public void Y(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "xml", true))
				fsc = value;
			else if (SBStrUtils.__Global.StringEquals(value, "data", true))
				fsc = value;
			else if (SBStrUtils.__Global.StringEquals(value, "base64", true))
				fsc = value;
			else
				fsc = "XML";
		}

		/// <summary>
		/// Reads a setting by name for the options this class adds, converted through am(). Other
		/// names go to the base class.
		/// </summary>
		protected override string Dk(string name)
		{
			if (Ol.E(name, "EnvelopingObjectID"))
				return this.am().aX(fsd);
			else if (Ol.E(name, "EnvelopingObjectEncoding"))
				return this.am().aX(fse);
			else if (Ol.E(name, "EnvelopingObjectMimeType"))
				return this.am().aX(fsf);
			else if (Ol.E(name, "SignatureCompliance"))
				return this.am().aX(this.M());
			else if (Ol.E(name, "InputType"))
				return this.am().aX(fsc);
			else
				return base.Dk(name);
		}

		/// <summary>
		/// Writes a setting by name. SignatureCompliance and InputType go through T and Y, so the
		/// same validation applies.
		/// </summary>
		protected override void I(string name, string value)
		{
			if (Ol.E(name, "EnvelopingObjectID"))
				fsd = this.am().aJ(value);
			else if (Ol.E(name, "EnvelopingObjectEncoding"))
				fse = this.am().aJ(value);
			else if (Ol.E(name, "EnvelopingObjectMimeType"))
				fsf = this.am().aJ(value);
			else if (Ol.E(name, "SignatureCompliance"))
				T(this.am().aJ(value));
			else if (Ol.E(name, "InputType"))
				Y(this.am().aJ(value));
			else
				base.I(name, value);
		}

		/// <summary>
		/// Returns the shared hu instance that is created by its static constructor.
		/// </summary>
		public override Of.BM am()
		{
			return Ibp.hu.P;
		}
		/// <summary>
		/// Factory descriptor that reports the type Ibp and creates instances from an owner and
		/// state.
		/// </summary>
		public class hu : IbD.pz
		{
			internal static readonly Ibp.hu P;
			public hu() 
			{
			}
			public override Type az()
			{
				return typeof(Ibp);
			}
			public override object y(object owner, object state)
			{
				return new Ibp(owner, state);
			}
			static hu() 
			{
				P = new Ibp.hu();
			}
		}
		/// <summary>
		/// Runs the base reset first, then restores this class's defaults.
		/// </summary>
		protected override void aO()
		{
			base.aO();
			SetDefaults();
		}
		/// <summary>
		/// Sets the event owner before elw, which prefixes the notification names sent through M,
		/// such as "XMLSigner.PrepareSignature.XMLSigner".
		/// </summary>
		public Ibp(object owner, object state)
			: base(owner, state)
		{
			Lp(owner);
			elw = "XMLSigner";
			fsb = null;
			SetDefaults();
		}
		public override void av()
		{
			base.av();
		}

		
		/// <summary>
		/// Queues a reference to a target element with the current hash algorithm and
		/// canonicalization. Dm uses queued references instead of the default one; the return value
		/// is whatever fev.f gives.
		/// </summary>
		[Ov("AddReference")]
		public int m(string targetElement, string customId, bool autoGenerateId)
		{
			ICy reference = new ICy();
			reference.Oa(epe.ev());
			reference.OC(fdq);
			reference.ag_ = ai_;
			reference.OW(targetElement);
			reference.On(customId);
			reference.Oz(autoGenerateId);
			return fev.f(reference);
		}
		/// <summary>
		/// Queues a reference to external data by URI, carrying its bytes.
		/// </summary>
		[Ov("AddDataReference")]
		public int Dz(string uri, byte[] data)
		{
			ICy reference = new ICy();
			reference.Oa(epe.ev());
			reference.OC(fdq);
			reference.OE(uri);
			reference.Ox(data);
			return fev.f(reference);
		}
		/// <summary>
		/// Synchronous signing with the local certificate or HMAC key. Os exceptions pass through,
		/// and others are wrapped as a signing failure.
		/// </summary>
		[Ov("Sign")]
		public void A()
		{
			try
			{
				Dm(false, false);
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to sign data");
			}
		}
		/// <summary>
		/// Signing where the signature value is produced through the remote-sign event.
		/// </summary>
		[Ov("SignExternal")]
		public void j()
		{
			try
			{
				Dm(true, false);
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to sign data");
			}
		}
		/// <summary>
		/// Starts an asynchronous sign and returns its state as UTF-8 text: JSON when eoz.BN() is
		/// 4, otherwise XML. The state object is released after serialization.
		/// </summary>
		[Ov("SignAsyncBegin")]
		public string E()
		{
			SBDC.TElDCAsyncState asyncState;
			System.IO.MemoryStream stream;
			string result = default(string);
			try
			{
				asyncState = null;
				object temp;
				try
				{
					asyncState = Dm(false, true);
					stream = new System.IO.MemoryStream();
					try
					{
						if (eoz.BN() == 4)
							asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						temp = stream;
						Ol.f(ref temp);
						stream = (System.IO.MemoryStream)temp;
					}
				}
				finally
				{
					temp = asyncState;
					Ol.f(ref temp);
					asyncState = (SBDC.TElDCAsyncState)temp;
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to sign data");
			}
			return result;
		}
		/// <summary>
		/// Completes an asynchronous sign from the reply. It accepts only the XML input type and
		/// rebuilds the signer and X509 KeyInfo the same way Dm does. It then completes the
		/// signature over fep and stores the signature value in p. It does not go through Dm or
		/// feq.
		/// </summary>
		[Ov("SignAsyncEnd")]
		public void o(string asyncReply)
		{
			emc = Ol.V();
			Ibu props = (Ibu)(object)epe;
			if (!SBStrUtils.__Global.StringEquals(fsc, "xml", true))
				Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
			((gl)props).p = Ol.V();
			try
			{
				bool success = false;
				i();
				try
				{
					fsb = pX();
					SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
					SBDC.TElDCAsyncState asyncState = IIa.O(asyncReply, eoz.BD(), eoz.BN() == 4);
					try
					{
						if (yW.Oi(eov) && yW.Oi(eov.mI()))
							certStorage.Add((SBX509.TElX509Certificate)eov.mI(), true);
						IIb.R(eow, certStorage, false);
						if (certStorage.Count > 0)
						{
							x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
							x509Data.IncludeKeyValue = fey;
							x509Data.IncludeDataParams = fez;
							x509Data.CertStorage = certStorage;
							fsb.KeyData = x509Data;
						}
						M(0, elw + ".BeforeCompleteAsyncSign.XMLSigner", (object)fsb);
						fsb.CompleteAsyncSign(fep, asyncState);
						((gl)props).p = SBBufferUtils.__Global.CloneArray(fsb.Signature.SignatureValue.Value);
					}
					finally
					{
						object temp = asyncState;
						Ol.f(ref temp);
						asyncState = (SBDC.TElDCAsyncState)temp;
						temp = certStorage;
						Ol.f(ref temp);
						certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
						temp = x509Data;
						Ol.f(ref temp);
						x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)temp;
						this.pb();
					}
					success = true;
				}
				finally
				{
					W(success);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Parses the reply with the same format choice as E and returns the additional data it
		/// carries, decoded as UTF-8.
		/// </summary>
		[Ov("ExtractAsyncData")]
		public string h(string asyncReply)
		{
			SBDC.TElDCAsyncState asyncState;
			byte[] data;
			string result = default(string);
			try
			{
				asyncState = IIa.O(asyncReply, eoz.BD(), eoz.BN() == 4);
				try
				{
					M(0, elw + ".BeforeExtractAsyncData.AsyncState", (object)asyncState);
					data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
					object temp = asyncState;
					Ol.f(ref temp);
					asyncState = (SBDC.TElDCAsyncState)temp;
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			return result;
		}
		/// <summary>
		/// Signature type property that forwards to l and U.
		/// </summary>
		[OE("XMLSignatureType")]
		public int ah_
		{
			get
			{
				return l();
			}
			set
			{
				U(value);
			}
		}
		/// <summary>
		/// Canonicalization method property that forwards to q and d; AddReference reads it for new
		/// references.
		/// </summary>
		[OE("XMLCanonicalizationMethod")]
		public int ai_
		{
			get
			{
				return q();
			}
			set
			{
				d(value);
			}
		}
	}
}
