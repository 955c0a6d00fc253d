/*
 * Signs SOAP messages held in fza. When settings.M is 1 it uses a WS-Security handler, and
 * otherwise a SOAP-security handler. Signing runs locally, externally, or as an asynchronous
 * begin/end pair whose state travels as JSON or XML text. SignCore builds the handler, an optional
 * security header and WSU timestamp, and the references collected by O, ap and au, and then signs.
 * The handler's events call back into HandlePrepareSignature, HandleBeforeSign and
 * HandleAfterSign, which hook up formatting and the virtual extension points. Events go to elv
 * when it is set, otherwise to owner, and named settings pass through Dk and I.
 */
#pragma warning disable 1591

namespace talvilin
{
	
	
	/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner"]/*' />
	[Oh("SOAPQuickSigner", 921, "")]
	public class Iuu : Iub
	{
		
		//  Fields
		
		protected ISOAPQuickSignerEvents owner;

		/// <summary>
		/// Where the signing certificate is placed in a WS-Security signature. It is exposed as an
		/// int through Y and K (0 to 4), and any unknown value maps to InBinarySecurityToken.
		/// </summary>
		protected SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate embedCertificateMethod;

		/// <summary>
		/// Index of an existing security header to sign into. SignCore uses it only when it lies in
		/// 0..SecurityHeaderCount-1; -1 or any out-of-range value makes SignCore add a new header.
		/// </summary>
		protected int securityHeaderIndex;

		/// <summary>
		/// Copied onto the security header's MustUnderstand only when it is not empty.
		/// </summary>
		protected string securityHeaderMustUnderstand;

		/// <summary>
		/// XML fragment that HandleFormatElement parses and inserts next to the level-1 Signature
		/// element during formatting. An empty value turns this off.
		/// </summary>
		protected string prependCustomXML;

		/// <summary>
		/// Namespace prefix for a newly created security header. Any value other than "wsse" makes
		/// SignCore drop the xmlns:wsse declaration and declare this prefix instead.
		/// </summary>
		protected string wssePrefix;

		protected string wsuPrefix;

		/// <summary>
		/// Written to the timestamp's ID. A timestamp is created only when the Created or Expires
		/// string below is non-empty.
		/// </summary>
		protected string wsuTimestampID;

		/// <summary>
		/// Free-form date text. SignCore tries to convert it with Ol.E and format it using the
		/// matching format and offset fields; if that throws, the raw string is written as the
		/// value.
		/// </summary>
		protected string wsuTimestampCreated;

		protected string wsuTimestampExpires;

		protected SBXMLUtils.TSBXMLDateTimeFormat wsuTimestampCreatedFormat;

		protected SBXMLUtils.TSBXMLDateTimeFormat wsuTimestampExpiresFormat;

		protected int wsuTimestampCreatedTimeZoneOffset;

		protected int wsuTimestampExpiresTimeZoneOffset;

		protected string securityTokenReferenceTokenType;

		/// <summary>
		/// Unknown means SignCore chooses the token type itself: X509v3 when eoy holds exactly one
		/// certificate, PKCS7 when it holds any other count.
		/// </summary>
		protected SBXMLWSSCore.TSBXMLWSSETokenType binarySecurityTokenType;

		/// <summary>
		/// Set at the start of each SignCore call and read later by HandlePrepareSignature, which
		/// runs during the handler's signing.
		/// </summary>
		protected bool externalSign;
		
		//  Methods
		
		private void InitDefaults()
		{
			// Sets every configurable field back to its starting value. The constructor calls
			// this, and aO calls it after the base reset.
			Iuu self = this;
			((Iuh) self.epe).fdj = 1;
			((Iuh) self.epe).N = 1;
			self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
			// -1 is outside every valid header index, so by default SignCore creates a fresh
			// security header.
			self.securityHeaderIndex = -1;
			self.securityHeaderMustUnderstand = "";
			self.prependCustomXML = "";
			self.wssePrefix = "wsse";
			self.wsuPrefix = "wsu";
			self.wsuTimestampID = "";
			self.wsuTimestampCreated = "";
			self.wsuTimestampExpires = "";
			// Both timestamp formats start as xdfDateTimeWithSecondFraction, which is what
			// StringToDateTimeFormat maps from "YYYY-MM-DDThh:mm:ss.sTZD".
			self.wsuTimestampCreatedFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
			self.wsuTimestampExpiresFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
			self.wsuTimestampCreatedTimeZoneOffset = 0;
			self.wsuTimestampExpiresTimeZoneOffset = 0;
			self.securityTokenReferenceTokenType = "";
			self.binarySecurityTokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
			self.externalSign = false;
		}
		
		/// <summary>
		/// Stores source as owner only when it implements ISOAPQuickSignerEvents. Any other object
		/// leaves owner unchanged, so the event dispatchers then rely on elv alone.
		/// </summary>
		protected virtual void AttachOwner(
			object source)
		{
			Iuu self = this;
			{
				if (source is ISOAPQuickSignerEvents)
				{
					self.owner = ((ISOAPQuickSignerEvents)(source));
				}
			}
		}
		
		/// <summary>
		/// Builds a reference for O with the hash algorithm name from epe.ev() and fdq. ag_ is set
		/// to 1 for M == 2 and to 3 for M == 1; for any other M it keeps the value ICy gives it.
		/// </summary>
		protected ICy NewReference()
		{
			Iuu self = this;
			Iuh settings = ((Iuh) self.epe);
			ICy reference = new ICy();
			reference.Oa(self.epe.ev());
			reference.OC(self.fdq);
			if (settings.M == 2)
			{
				reference.ag_ = 1;
			} 
			else 
			{
				if (settings.M == 1)
				{
					reference.ag_ = 3;
				}
			}
			return reference;
		}
		
		/// <summary>
		/// M == 1 yields a WS-Security handler and every other value a SOAP-security handler.
		/// SignCore has already checked M against 0 before this runs, and later casts depend on
		/// which type is created here.
		/// </summary>
		protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler CreateSignatureHandler()
		{
			Iuh settings = ((Iuh) this.epe);
			SBXMLSOAPSecurity.TElXMLWSSSignatureHandler wssHandler;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
			if (settings.M == 1)
			{
				wssHandler = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler(null);
				handler = wssHandler;
			} 
			else
			{
				SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler soapHandler = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler(null);
				handler = soapHandler;
			}
			// Both handler kinds get settings.D as their KeyName.
			handler.KeyName = settings.D;
			return handler;
		}
		
		/// <summary>
		/// Returns null here; subclasses can override it to supply a processor. SignCore and o both
		/// set OwnXAdESProcessor to true before assigning the result, so the handler is given
		/// ownership of whatever is returned.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESProcessor()
		{
			return null;
		}
		
		/// <summary>
		/// Empty hook that subclasses can override. HandleBeforeSign calls it first, before
		/// token-reference IDs and the format parent node are set.
		/// </summary>
		protected virtual void BeforeSignStarted(
			SBXMLSig.TElXMLSigner signer)
		{
		}
		
		/// <summary>
		/// Empty hook, called last in HandlePrepareSignature after the formatting and resolve
		/// events are attached, so an override sees a fully wired signer.
		/// </summary>
		protected virtual void PrepareSigner(
			SBXMLSig.TElXMLSigner signer)
		{
		}
		
		/// <summary>
		/// Empty hook, called at the end of HandleBeforeSign, once the SecurityTokenReference edits
		/// and ffa.i have been applied.
		/// </summary>
		protected virtual void BeforeSignFinished(
			SBXMLSig.TElXMLSigner signer)
		{
		}
		
		/// <summary>
		/// Empty hook, reached only through the handler's OnAfterSign event.
		/// </summary>
		protected virtual void AfterSign(
			SBXMLSig.TElXMLSigner signer)
		{
		}
		
		/// <summary>
		/// Shared body of j, E and V. It validates the settings, creates and registers the
		/// signature handler, builds the header, timestamp and references, and then either starts
		/// an async sign (returning its state) or signs directly (returning null). B is called
		/// before the work and T(success) in a finally block, so T receives false whenever any step
		/// throws before the end.
		/// </summary>
		protected SBDC.TElDCAsyncState SignCore(
			bool external,
			bool asyncSign)
		{
			Iuu self = this;
			SBDC.TElDCAsyncState state = null;
			self.emc = Ol.V();
			Iuh settings = ((Iuh) self.epe);
			settings.eR();
			((gl) settings).p = Ol.V();
			// c holds the handler for the current run; HandleBeforeSign reads it to find where the
			// signature is placed.
			self.c = null;
			self.externalSign = external;
			// The check on M comes before any handler is created, because CreateSignatureHandler
			// treats 0 as the SOAP-security case.
			if (settings.M == 0)
			{
				Ol.C(1048578, "No signature type is specified");
			}
			// The certificate and private-key checks apply only to plain local signing. External
			// and async signing, and the settings.H path (which signs with an HMAC key from fdr),
			// skip them.
			if ((!self.externalSign && !asyncSign) && !settings.H)
			{
				if (!(yW.Oi(self.eov) && yW.Oi(self.eov.mI())))
				{
					Ol.C(1048578, "No signing certificate is provided");
				}
				if (!(self.eov.mI().PrivateKeyExists))
				{
					Ol.C(1048581, "The certificate does not have an associated private key");
				}
			}
			bool success = false;
			self.B();
			try
			{
				SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = self.CreateSignatureHandler();
				self.c = handler;
				try
				{
					// The handler is added to the document first, so that a new security header
					// and the references below attach to this document.
					self.fza.AddSignature(((SBXMLSOAP.TElXMLSOAPCustomSignatureHandler)(handler)), true);
					handler.OnPrepareSignature += new SBXMLSOAP.TSBXMLSOAPPrepareSignatureEvent(this.HandlePrepareSignature);
					handler.OnBeforeSign += new SBXMLSOAP.TSBXMLSOAPBeforeSignEvent(this.HandleBeforeSign);
					handler.OnAfterSign += new SBXMLSOAP.TSBXMLSOAPAfterSignEvent(HandleAfterSign);
					int index;
					if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
					{
						// A caller-chosen header is used only when the index is valid. Otherwise
						// SecurityHeader stays unset and the next block creates one.
						if ((self.securityHeaderIndex >= 0) && (self.securityHeaderIndex < self.fza.SecurityHeaderCount))
						{
							((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader = self.fza.get_SecurityHeaders(self.securityHeaderIndex);
						}
						if (!(yW.Oi(((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader)))
						{
							index = self.fza.AddSecurityHeader();
							((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader = self.fza.get_SecurityHeaders(index);
							// The prefix is rewritten only on a header created in this run, not on
							// one picked by securityHeaderIndex.
							if (!(SBStrUtils.__Global.StringEquals(self.wssePrefix, "wsse")))
							{
								((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader.XMLElement.RemoveAttributeNS("", "xmlns:wsse");
								SBXMLUtils.__Global.AddPrefixes(((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader.XMLElement, Ibh.vR(self.wssePrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
							}
						}
						if (!(Ol.h(self.securityHeaderMustUnderstand)))
						{
							((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader.HeaderBlock.MustUnderstand = self.securityHeaderMustUnderstand;
						}
					}
					SBXMLWSSCore.TElXMLWSUTimestamp timestamp;
					object obj;
					// The timestamp exists only for WS-Security signing and only when at least one
					// of Created or Expires is non-empty. For example, with Created="2020..." and
					// Expires="", only a Created child is made.
					if (((handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) && (!(Ol.h(self.wsuTimestampCreated)) || !(Ol.h(self.wsuTimestampExpires)))))
					{
						timestamp = new SBXMLWSSCore.TElXMLWSUTimestamp();
						try
						{
							((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader.AddToken(timestamp);
							SBXMLUtils.__Global.AddPrefixes(timestamp.XMLElement, Ibh.vR(self.wsuPrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
							timestamp.ID = self.wsuTimestampID;
							if (!(Ol.h(self.wsuTimestampCreated)))
							{
								timestamp.CreateCreated();
								try
								{
									// For Created, a string that Ol.E or DateTimeToXMLString
									// rejects is not an error; the text is stored as given.
									timestamp.Created.Value = SBXMLUtils.__Global.DateTimeToXMLString(Ol.E(self.wsuTimestampCreated), self.wsuTimestampCreatedFormat, self.wsuTimestampCreatedTimeZoneOffset);
								} 
								catch (System.Exception)
								{
									timestamp.Created.Value = self.wsuTimestampCreated;
								}
							}
							if (!(Ol.h(self.wsuTimestampExpires)))
							{
								timestamp.CreateExpires();
								try
								{
									timestamp.Expires.Value = SBXMLUtils.__Global.DateTimeToXMLString(Ol.E(self.wsuTimestampExpires), self.wsuTimestampExpiresFormat, self.wsuTimestampExpiresTimeZoneOffset);
								} 
								catch (System.Exception)
								{
									timestamp.Expires.Value = self.wsuTimestampExpires;
								}
							}
						} 
						catch (System.Exception)
						{
							obj = timestamp;
							Ol.f(ref obj);
							timestamp = (SBXMLWSSCore.TElXMLWSUTimestamp)(obj);
							throw;
						}
					}
					// References added through O, ap or au replace the default. When fev is empty,
					// only the SOAP Body is referenced, with a digest taken from settings.ev().
					if (self.fev.get_Count() > 0)
					{
						string namespaceURI;
						if (settings.M == 1)
						{
							// The namespace passed to Ibh.a follows the handler kind: the WSU
							// utility namespace for WS-Security and the SOAP-SEC namespace
							// otherwise.
							namespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
						} 
						else
						{
							namespaceURI = "http://schemas.xmlsoap.org/soap/security/2000-12";
						}
						// Binds the prefix soap_cur_ver to this envelope's SOAP namespace so the
						// XPath from au resolves for either SOAP version. The finally block
						// removes the last entry of feu, so nothing else may be appended to feu in
						// between.
						self.feu.f(new ICm("soap_cur_ver", self.fza.Envelope.NamespaceURI));
						try
						{
							Ibh.a(self.fev, handler.References, self.fep, Ol.V(), self.feu, "", namespaceURI, "");
						} 
						finally
						{
							self.feu.RemoveAt(self.feu.get_Count()-1);
						}
					} 
					else
					{
						index = handler.AddReference(((SBXMLCore.TElXMLCustomElement)(self.fza.Envelope.Body)), true);
						handler.References[index].DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(settings.ev()));
					}
					self.s(true);
					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = self.CreateXAdESProcessor();
					// Passes the handler under a name built from elw, which is
					// "SOAPSigner.BeforeSign.SignatureHandler" for the default elw set in the
					// constructor.
					self.M(0, string.Concat(self.elw, ".BeforeSign.SignatureHandler"), ((object)(handler)));
					try
					{
						// Async mode only starts the signature here; the returned state is later
						// serialised by V and finished by o with the remote reply.
						if (asyncSign)
						{
							SBDC.TSBDCAsyncSignMethod asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							// Only eoz.BB() == 0 is accepted and maps to PKCS#1; any other value
							// reaches the "Unsupported async sign method" message.
							if (self.eoz.BB() == 0)
							{
								asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							} 
							else
							{
								Ol.C(1048578, "Unsupported async sign method");
							}
							SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
							SBDCSec.TElDCParameters dcParams = new SBDCSec.TElDCParameters();
							try
							{
								string customParam;
								customParam = self.eoz.fam;
								int customParamLength;
								// A null fam is treated as length 0, so the extra "neocps"
								// parameter is added only for a non-empty value.
								if (customParam != null)
								{
									customParamLength = customParam.Length;
								} 
								else
								{
									customParamLength = 0;
								}
								if (customParamLength > 0)
								{
									dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(self.eoz.fam), 0);
								}
								pskHandler.KeyID = self.eoz.f();
								pskHandler.KeySecret = self.eoz.BP();
								dcParams.AsyncSignMethod = asyncMethod;
								dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
								dcParams.SecurityParameters.SignatureHandler = pskHandler;
								dcParams.SecurityParameters.UseAuthenticatedRequests = true;
								dcParams.SecurityParameters.HashAlgorithm = self.eoz.H;
								dcParams.PublicKeyAlgorithm = self.eoz.L;
								dcParams.DocumentID = self.eoz.BD();
								// The certificate argument follows the same rule as synchronous
								// signing: eoy[0] with X509v3 for one certificate, the whole eoy
								// with PKCS7 for several, or the whole eoy with the explicit
								// binarySecurityTokenType when it is not Unknown.
								if (settings.M == 1)
								{
									if (self.binarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
									{
										if (self.eoy.Count == 1)
										{
											state = ((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).InitiateAsyncSign(dcParams, self.eoy[0], self.embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, settings.fyz, SBStrUtils.__Global.StrToUTF8(self.eoz.Bm()));
										} 
										else
										{
											state = ((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).InitiateAsyncSign(dcParams, self.eoy, self.embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, settings.fyz, SBStrUtils.__Global.StrToUTF8(self.eoz.Bm()));
										}
									} 
									else
									{
										state = ((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).InitiateAsyncSign(dcParams, self.eoy, self.embedCertificateMethod, self.binarySecurityTokenType, settings.fyz, SBStrUtils.__Global.StrToUTF8(self.eoz.Bm()));
									}
								} 
								else
								{
									// The SOAP-security handler takes fex, fey and fez instead of
									// an embed method and token type.
									state = ((SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)(handler)).InitiateAsyncSign(dcParams, self.eoy, self.fex, self.fey, self.fez, SBStrUtils.__Global.StrToUTF8(self.eoz.Bm()));
								}
							} 
							finally
							{
								// dcParams and pskHandler are passed to Ol.f in a finally block,
								// so this runs whether or not InitiateAsyncSign succeeds.
								obj = dcParams;
								Ol.f(ref obj);
								dcParams = (SBDCSec.TElDCParameters)(obj);
								obj = pskHandler;
								Ol.f(ref obj);
								pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)(obj);
							}
						} 
						else
						{
							if (settings.M == 1)
							{
								// With settings.H set, WS-Security signing uses an HMAC key built
								// from fdr instead of the certificates in eoy.
								if (settings.H)
								{
									SBXMLSec.TElXMLKeyInfoHMACData hmacKey = new SBXMLSec.TElXMLKeyInfoHMACData(true);
									hmacKey.Key.Key = SBBufferUtils.__Global.CloneArray(self.fdr);
									try
									{
										((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(((SBXMLSec.TElXMLKeyInfoData)(hmacKey)), ((short)(3)), false);
									} 
									finally
									{
										obj = hmacKey;
										Ol.f(ref obj);
										hmacKey = (SBXMLSec.TElXMLKeyInfoHMACData)(obj);
									}
								} 
								else
								{
									// Unknown token type: one certificate is embedded as X509v3,
									// several as a PKCS7 token. An explicit type is used with the
									// full eoy list.
									if (self.binarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
									{
										if (self.eoy.Count == 1)
										{
											((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(self.eoy[0], self.embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, settings.fyz);
										} 
										else
										{
											((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(self.eoy, self.embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, settings.fyz);
										}
									} 
									else
									{
										((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(self.eoy, self.embedCertificateMethod, self.binarySecurityTokenType, settings.fyz);
									}
								}
							} 
							else
							{
								((SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)(handler)).Sign(self.eoy, self.fex, self.fey, self.fez);
							}
						}
					} 
					catch (System.Exception ex)
					{
						// Any exception from the signing calls is passed to yW.i together with the
						// message "Failed to sign the message".
						yW.i(ex, "Failed to sign the message");
					}
				} 
				finally
				{
					((gW)(self)).U();
				}
				// When feq exceeds 1, Y is called with the index of the handler added in this run,
				// which is the last one in fza.
				if (self.feq > 1)
				{
					self.Y(self.fza.SignatureHandlerCount-1);
				}
				success = true;
			} 
			finally
			{
				// success is still false here if anything above threw, so T is told whether the
				// run completed.
				self.T(success);
			}
			return state;
		}
		
		/// <summary>
		/// Runs for each text node the signer formats. ffa.O adjusts the text first, then the text
		/// goes through a string array so DoFormatText listeners can change it, and the result is
		/// written back through the ref parameter.
		/// </summary>
		protected void HandleFormatText(
			object sender,
			ref string text,
			short textType,
			int level,
			string path)
		{
			Iuu self = this;
			self.ffa.O(ref text, textType, level, path);
			string[] textHolder = Ol.Ib(text);
			self.DoFormatText(textHolder, textType, level, path);
			text = Ol.Iv(textHolder);
		}
		
		/// <summary>
		/// Runs for each element the signer formats. At level 1, a Signature element first gets the
		/// e value applied through Ibh.h and the prependCustomXML nodes inserted. Then ffa.R and
		/// the FormatElement listeners settle the whitespace, and at level 1 that whitespace may
		/// also be written into the parent element from ffa.h().
		/// </summary>
		protected void HandleFormatElement(
			object sender,
			SBXMLCore.TElXMLDOMElement element,
			int level,
			string path,
			ref string startTagWhitespace,
			ref string endTagWhitespace)
		{
			Iuu self = this;
			SBXMLCore.TElXMLDOMNodeList customNodes;
			SBXMLCore.TElXMLDOMNode node;
			if (((level == 1) && (element.LocalName == "Signature")))
			{
				if (!(Ol.h(self.e)))
				{
					Ibh.h(element, self.e);
				}
				if ((!(Ol.h(self.prependCustomXML)) && ((self.ffa.h() as SBXMLCore.TElXMLDOMElement) != null)))
				{
					// The fragment is parsed against the signature's own document, so the parsed
					// nodes belong to that document.
					customNodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(self.prependCustomXML, element.OwnerDocument);
					if (yW.Oi(customNodes))
					{
						// When the parent's last child is a text node (DOM node type 3) that
						// passes the Ol.h test, the custom nodes go before it. This keeps that
						// trailing text last; otherwise the nodes are appended at the end.
						if ((yW.Oi(self.ffa.h().LastChild) && (self.ffa.h().LastChild.NodeType == 3)) && Ol.h(Ol.T(self.ffa.h().LastChild.NodeValue)))
						{
							node = customNodes.GetFirstNode();
							while (true)
							{
								if (!(yW.Oi(node)))
								{
									break;
								}
								// Deep clones are inserted, so customNodes itself is left
								// untouched while it is walked with GetNextNode.
								self.ffa.h().InsertBefore(node.CloneNode(true), self.ffa.h().LastChild);
								node = customNodes.GetNextNode(node);
							}
						} 
						else
						{
							node = customNodes.GetFirstNode();
							while (true)
							{
								if (!(yW.Oi(node)))
								{
									break;
								}
								self.ffa.h().AppendChild(node.CloneNode(true));
								node = customNodes.GetNextNode(node);
							}
						}
					}
				}
			}
			self.ffa.R(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
			string[] startHolder = Ol.Ib(startTagWhitespace);
			string[] endHolder = Ol.Ib(endTagWhitespace);
			self.DoFormatElement(startHolder, endHolder, level, path, Ibh.vN(element));
			startTagWhitespace = Ol.Iv(startHolder);
			endTagWhitespace = Ol.Iv(endHolder);
			// Extra text is written into the parent only for the top-level element, only when the
			// listeners left non-empty start whitespace, and only when ffa.P(true) holds and
			// ffa.h() is an element.
			bool addText = (level == 1) && !string.IsNullOrEmpty(startTagWhitespace);
			if (addText && self.ffa.P(true) && ((self.ffa.h() as SBXMLCore.TElXMLDOMElement) != null))
			{
				if ((yW.Oi(self.ffa.h().LastChild) && (self.ffa.h().LastChild.NodeType == 3)) && Ol.h(Ol.T(self.ffa.h().LastChild.NodeValue)))
				{
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, (self.ffa.h() as SBXMLCore.TElXMLDOMElement), self.ffa.h().LastChild);
				}
				else
				{
					// With no suitable trailing text node, the whitespace is appended, followed by
					// a newline and ffa.U(0).
					SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, (self.ffa.h() as SBXMLCore.TElXMLDOMElement));
					SBXMLUtils.__Global.AddTextToXMLElement("\n" + self.ffa.U(0), (self.ffa.h() as SBXMLCore.TElXMLDOMElement));
				}
			}
		}
		
		/// <summary>
		/// Raised by the handler before signing. It passes externalSign to E, attaches this
		/// object's formatting and resolve handlers to the signer, and then runs the PrepareSigner
		/// hook.
		/// </summary>
		protected void HandlePrepareSignature(
			object sender,
			SBXMLSig.TElXMLSigner signer)
		{
			Iuu self = this;
			self.E(signer, self.externalSign);
			signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(self.HandleFormatText);
			signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(self.HandleFormatElement);
			signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(self.O);
			self.PrepareSigner(signer);
		}
		
		/// <summary>
		/// Raised by the handler just before the signature is computed. It sets the ID from
		/// settings.J and the token type on the first SecurityTokenReference in KeyInfo, picks the
		/// node where the signature is placed, and hands that node to ffa.i.
		/// </summary>
		protected void HandleBeforeSign(
			object sender,
			SBXMLSig.TElXMLSigner signer)
		{
			Iuu self = this;
			Iuh settings = ((Iuh) self.epe);
			self.BeforeSignStarted(signer);
			self.Y(signer);
			int last;
			int i;
			if (!(Ol.h(settings.J)))
			{
				// Only the first SecurityTokenReference gets the ID; the loop stops there, and
				// KeyInfo entries of other types are skipped.
				last = (int)((signer.Signature.KeyInfo.Count-1));
				for (i = 0; i <= last; i++)
				{
					if (signer.Signature.KeyInfo[i] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
					{
						((SBXMLWSSCore.TElXMLWSSESecurityTokenReference)(signer.Signature.KeyInfo[i])).ID = settings.J;
						break;
					}
				}
			}
			if (!(Ol.h(self.securityTokenReferenceTokenType)))
			{
				last = (int)((signer.Signature.KeyInfo.Count-1));
				for (i = 0; i <= last; i++)
				{
					if (signer.Signature.KeyInfo[i] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
					{
						((SBXMLWSSCore.TElXMLWSSESecurityTokenReference)(signer.Signature.KeyInfo[i])).TokenType = self.securityTokenReferenceTokenType;
						break;
					}
				}
			}
			SBXMLCore.TElXMLDOMNode parentNode = null;
			if (self.c is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
			{
				if (yW.Oi(((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(self.c)).SecurityHeader))
				{
					// For WS-Security, the signature's parent is the security header element. It
					// stays null if the handler has no header.
					parentNode = ((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(self.c)).SecurityHeader.XMLElement;
				}
			} 
			else
			{
				if (self.c is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)
				{
					// For SOAP-security, the search runs backwards from the last header child to
					// the nearest Signature element in the SOAP-SEC namespace. If none matches,
					// the loop walks past the first child and parentNode ends as null.
					parentNode = self.fza.Envelope.Header.XMLElement;
					if (yW.Oi(parentNode))
					{
						parentNode = parentNode.LastChild;
						while (true)
						{
							if (!(yW.Oi(parentNode)))
							{
								break;
							}
							if (((parentNode.NodeType == 1) && (parentNode.LocalName == "Signature")))
							{
								if (parentNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")
								{
									break;
								}
							}
							parentNode = parentNode.PreviousSibling;
						}
					}
				}
			}
			self.ffa.i(parentNode, null);
			self.BeforeSignFinished(signer);
		}
		
		protected void HandleAfterSign(
			object sender,
			SBXMLSig.TElXMLSigner signer)
		{
			Iuu self = this;
			self.AfterSign(signer);
		}
		
		/// <summary>
		/// Every event dispatcher here follows the same order: elv when it is set, else owner, and
		/// nothing when both are null.
		/// </summary>
		protected override void Dz(
			int index,
			string uri)
		{
			Iuu self = this;
			if (self.elv != null)
			{
				((IuC) self.elv).FireResolveReference(index, uri);
			} 
			else
			{
				if (self.owner != null)
				{
					self.owner.FireResolveReference(index, uri);
				}
			}
		}
		
		/// <summary>
		/// signedData is an array, so a listener can put the externally computed signature into it.
		/// </summary>
		protected override void H(
			string operationId,
			string hashAlgorithm,
			string pars,
			string data,
			string[] signedData)
		{
			Iuu self = this;
			if (self.elv != null)
			{
				((Iuj) self.elv).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
			} 
			else
			{
				if (self.owner != null)
				{
					self.owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
				}
			}
		}
		
		/// <summary>
		/// Virtual, so subclasses can change how format events are raised. text is an array so a
		/// listener's replacement reaches HandleFormatText.
		/// </summary>
		protected virtual void DoFormatText(
			string[] text,
			int textType,
			int level,
			string path)
		{
			if (elv != null)
			{
				((Iuj) elv).FireFormatText(text, textType, level, path);
			} 
			else
			{
				if (owner != null)
				{
					owner.FireFormatText(text, textType, level, path);
				}
			}
		}
		
		/// <summary>
		/// hasChildElements comes from Ibh.vN applied to the element in HandleFormatElement.
		/// </summary>
		protected virtual void DoFormatElement(
			string[] startTagWhitespace,
			string[] endTagWhitespace,
			int level,
			string path,
			bool hasChildElements)
		{
			if (elv != null)
			{
				((Iuj) elv).FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
			} 
			else
			{
				if (owner != null)
				{
					owner.FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
				}
			}
		}
		
		protected override void DS(
			string eventId,
			string eventParam)
		{
			Iuu self = this;
			if (self.elv != null)
			{
				self.elv.FireNotification(eventId, eventParam);
			} 
			else
			{
				if (self.owner != null)
				{
					self.owner.FireNotification(eventId, eventParam);
				}
			}
		}
		
		protected override void Db(
			int errorCode,
			string description)
		{
			Iuu self = this;
			if (self.elv != null)
			{
				self.elv.FireError(errorCode, description);
			} 
			else
			{
				if (self.owner != null)
				{
					self.owner.FireError(errorCode, description);
				}
			}
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.WSSEmbedCertificateMethod"]/*' />
		public int Y()
		{
			Iuu self = this;
			switch (self.embedCertificateMethod)
			{
			    case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature: 
			        return 0;
			
			    case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken: 
			        return 1;
			
			    case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken: 
			        return 2;
			
			    case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature: 
			        return 3;
			
			    case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None: 
			        return 4;
			
			    default: 
			        return 1;
			}
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.WSSEmbedCertificateMethod"]/*' />
		public void K([OE("WSSEmbedCertificateMethod")] int method)
		{
			Iuu self = this;
			switch (method)
			{
			    case 0: 
			        self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature;
			        break;
			
			    case 1: 
			        self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
			        break;
			
			    case 2: 
			        self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
			        break;
			
			    case 3: 
			        self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
			        break;
			
			    case 4: 
			        self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None;
			        break;
			
			    default: 
			        self.embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
			        break;
			
			}
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SecurityHeaderIndex"]/*' />
		public int l()
		{
			// Returned as stored. Whether it is in range is only checked in SignCore.
			return this.securityHeaderIndex;
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SecurityHeaderIndex"]/*' />
		public void q(int index)
		{
			this.securityHeaderIndex = index;
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SOAPSignatureType"]/*' />
		public int q()
		{
			Iuu self = this;
			// Reads N on the settings, which InitDefaults sets to 1. SignCore chooses the handler
			// from M.
			return ((Iuh) self.epe).N;
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SOAPSignatureType"]/*' />
		public void x([OE("SOAPSignatureType")] int signatureType)
		{
			Iuu self = this;
			((Iuh) self.epe).N = signatureType;
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.XMLCanonicalizationMethod"]/*' />
		public int s()
		{
			Iuu self = this;
			return ((Iuh) self.epe).P;
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.XMLCanonicalizationMethod"]/*' />
		public void i([OE("XMLCanonicalizationMethod")] int method)
		{
			Iuu self = this;
			((Iuh) self.epe).P = method;
		}
		
		public string A()
		{
			Iuu self = this;
			// Passes the value straight to the settings object epe.
			return self.epe.ev();
		}
		
		public void U(string value)
		{
			Iuu self = this;
			self.epe.x(value);
		}

		protected override string Dk(string name)
		{
			Iuu self = this;
			// Returns a named setting as text through am(). The enum fields go through
			// DateTimeFormatToString or TokenTypeToString first, the ints are widened to long, and
			// names not listed fall back to base.Dk.
			if (Ol.E(name, "PrependCustomXML")) { return self.am().aX(self.prependCustomXML); }
			else if (Ol.E(name, "SecurityHeaderMustUnderstand")) { return self.am().aX(self.securityHeaderMustUnderstand); }
			else if (Ol.E(name, "WSSEPrefix")) { return self.am().aX(self.wssePrefix); }
			else if (Ol.E(name, "WSUPrefix")) { return self.am().aX(self.wsuPrefix); }
			else if (Ol.E(name, "WSUTimestampID")) { return self.am().aX(self.wsuTimestampID); }
			else if (Ol.E(name, "WSUTimestampCreated")) { return self.am().aX(self.wsuTimestampCreated); }
			else if (Ol.E(name, "WSUTimestampExpires")) { return self.am().aX(self.wsuTimestampExpires); }
			else if (Ol.E(name, "WSUTimestampCreatedFormat")) { return self.am().aX(SBXMLUtils.__Global.DateTimeFormatToString(self.wsuTimestampCreatedFormat)); }
			else if (Ol.E(name, "WSUTimestampExpiresFormat")) { return self.am().aX(SBXMLUtils.__Global.DateTimeFormatToString(self.wsuTimestampExpiresFormat)); }
			else if (Ol.E(name, "WSUTimestampCreatedTimeZoneOffset")) { return self.am().aX((long)self.wsuTimestampCreatedTimeZoneOffset); }
			else if (Ol.E(name, "WSUTimestampExpiresTimeZoneOffset")) { return self.am().aX((long)self.wsuTimestampExpiresTimeZoneOffset); }
			else if (Ol.E(name, "SecurityTokenReferenceTokenType")) { return self.am().aX(self.securityTokenReferenceTokenType); }
			else if (Ol.E(name, "BinarySecurityTokenType")) { return self.am().aX(self.TokenTypeToString(self.binarySecurityTokenType)); }
			else if (Ol.E(name, "SecurityHeaderIndex")) { return self.am().aX((long)self.securityHeaderIndex); }
			else { return base.Dk(name); }
		}
		
		protected override void I(string name, string value)
		{
			Iuu self = this;
			// Stores a named setting. Timestamp strings and prefixes are kept as given. The format
			// and token-type names are converted and may be rejected as "Invalid value".
			// SecurityTokenReferenceTokenType short names become URIs, and any other string is
			// stored unchanged. Names not listed go to base.I.
			if (Ol.E(name, "PrependCustomXML")) { self.prependCustomXML = self.am().aJ(value); }
			else if (Ol.E(name, "SecurityHeaderMustUnderstand")) { self.securityHeaderMustUnderstand = self.am().aJ(value); }
			else if (Ol.E(name, "WSSEPrefix")) { self.wssePrefix = self.am().aJ(value); }
			else if (Ol.E(name, "WSUPrefix")) { self.wsuPrefix = self.am().aJ(value); }
			else if (Ol.E(name, "WSUTimestampID")) { self.wsuTimestampID = self.am().aJ(value); }
			else if (Ol.E(name, "WSUTimestampCreated")) { self.wsuTimestampCreated = self.am().aJ(value); }
			else if (Ol.E(name, "WSUTimestampExpires")) { self.wsuTimestampExpires = self.am().aJ(value); }
			else if (Ol.E(name, "WSUTimestampCreatedFormat")) { self.wsuTimestampCreatedFormat = self.StringToDateTimeFormat(self.am().aJ(value)); }
			else if (Ol.E(name, "WSUTimestampExpiresFormat")) { self.wsuTimestampExpiresFormat = self.StringToDateTimeFormat(self.am().aJ(value)); }
			else if (Ol.E(name, "WSUTimestampCreatedTimeZoneOffset")) { self.wsuTimestampCreatedTimeZoneOffset = self.am().aF(value); }
			else if (Ol.E(name, "WSUTimestampExpiresTimeZoneOffset")) { self.wsuTimestampExpiresTimeZoneOffset = self.am().aF(value); }
			else if (Ol.E(name, "SecurityTokenReferenceTokenType")) { self.securityTokenReferenceTokenType = self.TokenTypeNameToURI(self.am().aJ(value)); }
			else if (Ol.E(name, "BinarySecurityTokenType")) { self.binarySecurityTokenType = self.StringToTokenType(self.am().aJ(value)); }
			else if (Ol.E(name, "SecurityHeaderIndex")) { self.securityHeaderIndex = self.am().aF(value); }
			else { base.I(name, value); }
		}
		
		protected override void aO()
		{
			Iuu self = this;
			// The base reset runs first and InitDefaults afterwards, so this class's defaults are
			// applied last.
			base.aO();
			self.InitDefaults();
		}
		
		public Iuu(
			object component,
			object context) : 
				base(component, context)
		{
			Iuu self = this;
			// Only an ISOAPQuickSignerEvents component becomes the owner. Otherwise owner stays null, and events go
			// only through elv.
			AttachOwner(component);
			// elw is the start of the object names passed to M in SignCore, o and C, such as
			// "SOAPSigner.BeforeCompleteAsyncSign.SignatureHandler".
			self.elw = "SOAPSigner";
			self.InitDefaults();
		}
		
		public override void av()
		{
			base.av();
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.AddReference"]/*' />
		[Ov("AddReference")]
		public int O(
			string xpath,
			string customId,
			bool autoGenerateId)
		{
			Iuu self = this;
			// The reference takes its hash algorithm and fdq from NewReference, and is added to
			// fev. The returned index is whatever fev.f reports. SignCore uses fev in place of the
			// default body reference.
			ICy reference = self.NewReference();
			reference.OW(xpath);
			reference.On(customId);
			reference.Oz(autoGenerateId);
			return self.fev.f(reference);
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.AddDataReference"]/*' />
		[Ov("AddDataReference")]
		public int ap(
			string uri,
			byte[] data)
		{
			Iuu self = this;
			Iuh settings = ((Iuh) self.epe);
			// A data reference takes its hash algorithm from the settings' D property, not
			// epe.ev(), and it gets neither fdq nor the ag_ value that NewReference sets.
			ICy reference = new ICy();
			reference.Oa(((gl) settings).D);
			reference.OE(uri);
			reference.Ox(data);
			return self.fev.f(reference);
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.AddBodyReference"]/*' />
		[Ov("AddBodyReference")]
		public int au(
			string customId,
			bool autoGenerateId)
		{
			Iuu self = this;
			// soap_cur_ver is not a fixed namespace. SignCore binds it to the envelope's namespace
			// before the references are processed.
			return self.O("/soap_cur_ver:Envelope/soap_cur_ver:Body", customId, autoGenerateId);
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.Sign"]/*' />
		[Ov("Sign")]
		public void j()
		{
			Iuu self = this;
			try
			{
				// Os exceptions pass through unchanged; every other exception is passed to yW.i
				// with "Failed to sign data".
				self.SignCore(false, false);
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
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SignExternal"]/*' />
		[Ov("SignExternal")]
		public void E()
		{
			Iuu self = this;
			try
			{
				// Same as j except externalSign is true, so the certificate checks are skipped and
				// H is reached for the external signature.
				self.SignCore(true, false);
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
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SignAsyncBegin"]/*' />
		[Ov("SignAsyncBegin")]
		public string V()
		{
			Iuu self = this;
			SBDC.TElDCAsyncState state;
			System.IO.MemoryStream stream;
			string text;
			string result = default(string);
			try
			{
				state = null;
				try
				{
					// SignCore returns the state only in async mode. It is serialised as JSON when
					// eoz.BN() is 4, as XML otherwise, and returned as UTF-8 decoded text for the
					// remote signer.
					state = self.SignCore(false, true);
					stream = new System.IO.MemoryStream();
					try
					{
						if (self.eoz.BN() == 4)
						{
							state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						} 
						else
						{
							state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						text = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					} 
					finally
					{
						object obj;
						obj = stream;
						Ol.f(ref obj);
						stream = (System.IO.MemoryStream)(obj);
					}
					result = text;
				} 
				finally
				{
					object obj;
					obj = state;
					Ol.f(ref obj);
					state = (SBDC.TElDCAsyncState)(obj);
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
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.SignAsyncEnd"]/*' />
		[Ov("SignAsyncEnd")]
		public void o(
			string asyncReply)
		{
			Iuu self = this;
			bool success;
			SBDC.TElDCAsyncState state;
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler baseHandler;
			System.Exception error;
			try
			{
				success = false;
				self.B();
				try
				{
					// Finishing needs the handler that V left in fza. The last handler is taken,
					// so another signature added in between would be the one completed.
					if (self.fza.SignatureHandlerCount <= 0)
					{
						Ol.C(33554435, "No signature found to complete the asynchronous signing");
					}
					// The reply is parsed with the same document ID and the same JSON-or-XML
					// choice (eoz.BN() == 4) that V used.
					state = IIa.O(asyncReply, self.eoz.BD(), self.eoz.BN() == 4);
					try
					{
						try
						{
							handler = self.fza[self.fza.SignatureHandlerCount-1];
							self.M(0, string.Concat(self.elw, ".BeforeCompleteAsyncSign.SignatureHandler"), ((object)(handler)));
							if (handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
							{
								baseHandler = ((SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)(handler));
								baseHandler.OwnXAdESProcessor = true;
								// The XAdES processor is assigned again because this call may run
								// on the handler V created earlier.
								baseHandler.XAdESProcessor = self.CreateXAdESProcessor();
							}
							self.fza.CompleteAsyncSign(handler, state);
						} 
						catch (System.Exception ex)
						{
							error = ex;
							yW.i(error, "Failed to sign the message");
						}
					} 
					finally
					{
						object obj;
						obj = state;
						Ol.f(ref obj);
						state = (SBDC.TElDCAsyncState)(obj);
						((gW)(self)).U();
					}
					success = true;
				} 
				finally
				{
					self.T(success);
				}
			} 
			catch (Os)
			{
				throw;
			} 
			catch (System.Exception ex)
			{
				error = ex;
				yW.i(error, "Operation failed");
			}
		}
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.ExtractAsyncData"]/*' />
		[Ov("ExtractAsyncData")]
		public string C(
			string asyncReply)
		{
			Iuu self = this;
			SBDC.TElDCAsyncState state;
			byte[] data;
			string text;
			string result = default(string);
			try
			{
				// Reads only the extra data carried in the async reply; it adds no signature,
				// which is why B and T are not called.
				state = IIa.O(asyncReply, self.eoz.BD(), self.eoz.BN() == 4);
				try
				{
					self.M(0, self.elw + ".BeforeExtractAsyncData.AsyncState", ((object)(state)));
					data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
					text = SBStrUtils.__Global.UTF8ToStr(data);
				} 
				finally
				{
					object obj;
					obj = state;
					Ol.f(ref obj);
					state = (SBDC.TElDCAsyncState)(obj);
				}
				result = text;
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
		
		/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.WSSEmbedCertificateMethod"]/*' />
		[OE("WSSEmbedCertificateMethod")]
		public int N
		{
			// Property form of Y and K, so it has the same 0..4 mapping and the same fallback to
			// 1.
			get
			{
				Iuu self = this;
				return self.Y();
			}
			set
			{
				Iuu self = this;
				self.K(value);
			}
		}
		
		public override Of.BM am()
		{
			return Iuu.hg.Instance;
		}
		
		/// <summary>
		/// Unknown and any other type not listed become "Default", which StringToTokenType maps
		/// back to Unknown.
		/// </summary>
		private string TokenTypeToString(
			SBXMLWSSCore.TSBXMLWSSETokenType tokenType)
		{
			if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)
			{
				return "X509v3";
			} 
			else if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)
			{
				return "X509PKIPathv1";
			} 
			else if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)
			{
				return "PKCS7";
			} 
			else
			{
				return "Default";
			}
		}
		
		private SBXMLWSSCore.TSBXMLWSSETokenType StringToTokenType(
			string value)
		{
			SBXMLWSSCore.TSBXMLWSSETokenType result;
			// Each type is accepted either by its short name or by its exact URI from
			// WSSETokenTypeToURI.
			if ((Ol.E(value, "X509v3") || (value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3))))
			{
				result = SBXMLWSSCore.TSBXMLWSSETokenType.X509v3;
			} 
			else if ((Ol.E(value, "X509PKIPathv1") || (value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1))))
			{
				result = SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1;
			} 
			else if ((Ol.E(value, "PKCS7") || (value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7))))
			{
				result = SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7;
			} 
			else if ((Ol.E(value, "Default") || Ol.h(value)))
			{
				// "Default" and any value that passes Ol.h both give Unknown. Other unrecognised
				// text also leaves Unknown but produces "Invalid value".
				result = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
			} 
			else
			{
				result = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
				Ol.C(1048580, "Invalid value");
			}
			return result;
		}
		
		private string TokenTypeNameToURI(
			string value)
		{
			// Only the three short names are converted; URIs and any other text are returned
			// unchanged.
			if (Ol.E(value, "X509v3"))
			{
				return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3);
			} 
			else if (Ol.E(value, "X509PKIPathv1"))
			{
				return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1);
			} 
			else if (Ol.E(value, "PKCS7"))
			{
				return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7);
			} 
			else
			{
				return value;
			}
		}

		private SBXMLUtils.TSBXMLDateTimeFormat StringToDateTimeFormat(
			string value)
		{
			SBXMLUtils.TSBXMLDateTimeFormat result;
			// The pattern strings must match exactly. An unknown pattern yields xdfFullDateTime
			// together with an "Invalid value" message.
			if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mm:ss.sssTZD"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
			} 
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mm:ss.sTZD"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
			} 
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DD"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
			} 
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
			} 
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
			} 
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mmTZD"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
			} 
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mm:ssTZD"))
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
			} 
			else
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
				Ol.C(1048580, "Invalid value");
			}
			return result;
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Factory and value converter for this class, shared through Instance: az reports Iuu as
		/// the object type, and y creates an Iuu for a component and context.
		/// </summary>
		public class hg : Iub.hi
		{
			
			// Create an invariant class object as static member
			internal static readonly Iuu.hg Instance;
			
			public hg()
			{
			}
			
			/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.GetObjectType"]/*' />
			public override System.Type az()
			{
				return typeof(Iuu);
			}
			
			static hg()
			{
				// The static constructor creates the single Instance the first time hg is used.
				Instance = new Iuu.hg();
			}
			
			/// <include file='doc.xml' path='docs/doc[@for="SOAPQuickSigner.Instantiate"]/*' />
			public override object y(
				object component,
				object context)
			{
				return new Iuu(component, context);
			}
		}
	}
}
