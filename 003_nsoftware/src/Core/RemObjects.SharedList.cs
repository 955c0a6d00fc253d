/*
 * Signs SOAP messages, either as a WS-Security signature placed in a wsse security header
 * (signature type code 1) or as a signature in the envelope header (any other non-zero code). The
 * signature can be made locally, through an external signer, or through an asynchronous begin/end
 * exchange. InternalSign drives every path: it checks settings, creates a handler, attaches it to
 * the message, hooks the handler's prepare, before-sign and after-sign events back into this
 * class, adds references and an optional wsu timestamp, and then signs. Settings such as prefixes,
 * timestamp values and the header index live in fields that ResetDefaults3 restores and that
 * GetConfig/SetConfig expose by name. SignAsyncBegin must run before SignAsyncEnd, which completes
 * the last signature handler on the message.
 */
namespace Core
{
	using System;
	
	/// <summary>
	/// Adds signer-specific settings to SoapSignatureComponent; the fields below are read during
	/// InternalSign and its event callbacks, and they are exposed through GetConfig/SetConfig.
	/// </summary>
	[TypeInfoAttribute("SOAPQuickSigner", 921, "")]
	public class SoapSigner
		: SoapSignatureComponent
	{
		/// <summary>
		/// Fallback event receiver, used only when Listener is null; the constructor sets it from
		/// the owner when the owner implements IXmlFormatEvents.
		/// </summary>
		protected internal IXmlFormatEvents EventSink;
		/// <summary>
		/// Where the certificate is embedded; the public property maps it to the integers 0 to 4.
		/// </summary>
		protected internal SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate FEmbedCertificate;
		/// <summary>
		/// Index of an existing security header to sign into; -1, or any value not below
		/// SecurityHeaderCount, makes InternalSign add a new header.
		/// </summary>
		protected internal int SecurityHeaderIndex;
		/// <summary>
		/// When non-empty, copied to the MustUnderstand value of the chosen security header block.
		/// </summary>
		protected internal string SecurityHeaderMustUnderstand;
		/// <summary>
		/// Raw XML fragment parsed and inserted into the signature's parent node when the level-1
		/// Signature element is formatted.
		/// </summary>
		protected internal string PrependCustomXml;
		/// <summary>
		/// Prefix for a newly created security header; any value other than "wsse" removes the
		/// default xmlns:wsse declaration and adds these prefixes instead.
		/// </summary>
		protected internal string WssePrefix;
		protected internal string WsuPrefix;
		/// <summary>
		/// A wsu timestamp is added only when Created or Expires is non-empty; this ID is set on it
		/// in either case.
		/// </summary>
		protected internal string WsuTimestampId;
		protected internal string WsuTimestampCreated;
		protected internal string WsuTimestampExpires;
		/// <summary>
		/// Formats used only when the matching Created/Expires string parses as a date; unparsable
		/// strings are written verbatim.
		/// </summary>
		protected internal SBXMLUtils.TSBXMLDateTimeFormat FWSUTimestampCreatedFormat;
		protected internal SBXMLUtils.TSBXMLDateTimeFormat FWSUTimestampExpiresFormat;
		/// <summary>
		/// Minute offsets: added to the parsed time only when the matching IsUtc flag is set, and
		/// always passed to the XML date formatter. For example, offset 60 with IsUtc true moves
		/// the time forward 60 minutes before formatting.
		/// </summary>
		protected internal int WsuTimestampCreatedOffset;
		protected internal int WsuTimestampExpiresOffset;
		protected internal bool WsuTimestampCreatedIsUtc;
		protected internal bool WsuTimestampExpiresIsUtc;
		/// <summary>
		/// Token type URI (after ToTokenTypeUri) written to the first security token reference
		/// found in KeyInfo before signing.
		/// </summary>
		protected internal string SecurityTokenReferenceType;
		/// <summary>
		/// Unknown lets InternalSign choose X509v3 for a one-certificate chain and PKCS7 for a
		/// longer chain.
		/// </summary>
		protected internal SBXMLWSSCore.TSBXMLWSSETokenType FBinarySecurityTokenType;
		/// <summary>
		/// Copied from the InternalSign argument so the prepare-signature callback can pass it on
		/// to PrepareXMLSigner.
		/// </summary>
		protected internal bool RemoteSign;
		
		/// <summary>
		/// Restores every signer-specific default; ClearState calls it after base.ClearState, so
		/// these values win over anything the base resets.
		/// </summary>
		internal void ResetDefaults3()
		{
			((SoapSignatureSettings)(NewSignature)).SignatureLevelValue = 1;
			((SoapSignatureSettings)(NewSignature)).SignatureType = 1;
			FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken ;
			SecurityHeaderIndex = -1 ;
			SecurityHeaderMustUnderstand = "" ;
			PrependCustomXml = "" ;
			WssePrefix = "wsse" ;
			WsuPrefix = "wsu" ;
			WsuTimestampId = "" ;
			WsuTimestampCreated = "" ;
			WsuTimestampExpires = "" ;
			FWSUTimestampCreatedFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction ;
			FWSUTimestampExpiresFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction ;
			WsuTimestampCreatedOffset = 0 ;
			WsuTimestampExpiresOffset = 0 ;
			WsuTimestampCreatedIsUtc = false ;
			WsuTimestampExpiresIsUtc = false ;
			SecurityTokenReferenceType = "" ;
			FBinarySecurityTokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown ;
			RemoteSign = false ;
		}
		
		/// <summary>
		/// A sink that does not implement IXmlFormatEvents leaves EventSink unchanged.
		/// </summary>
		protected internal virtual void SetEventSink(object sink)
		{
			if (sink is IXmlFormatEvents)
			{
				EventSink = (IXmlFormatEvents)sink ;
			}
		}
		
		/// <summary>
		/// Builds a reference template from the current signature settings; signature type 2 and 1
		/// get different canonicalization codes, and any other type leaves the reference's own
		/// default.
		/// </summary>
		protected internal SignedXmlReference CreateReferenceOptions()
		{
			SoapSignatureSettings settings = (SoapSignatureSettings)NewSignature;
			SignedXmlReference reference = new SignedXmlReference();
			reference.DigestAlgorithm = NewSignature.DigestAlgorithm ;
			reference.ExclusivePrefix = ExclusiveCanonicalizationPrefix ;
			reference.TransformsLocked = UseCustomTransformOrder ;
			if (settings.SignatureTypeCode == 2)
			{
				reference.CanonicalizationMethod = 1 ;
			}
			else if (settings.SignatureTypeCode == 1)
			{
				reference.CanonicalizationMethod = 3 ;
			}
			return reference;
		}
		
		/// <summary>
		/// Type code 1 produces a WS-Security handler and any other code a plain SOAP signature
		/// handler; InternalSign has already rejected code 0 before this is called.
		/// </summary>
		protected internal SBXMLSOAP.TElXMLSOAPBaseSignatureHandler CreateSignatureHandler()
		{
			SBXMLSOAPSecurity.TElXMLWSSSignatureHandler wssHandler;
			SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler soapHandler;
			SoapSignatureSettings settings = (SoapSignatureSettings)NewSignature;
			
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
			if (settings.SignatureTypeCode == 1)
			{
				wssHandler = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
				handler = wssHandler ;
			}
			else
			{
				soapHandler = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler((SBBaseClasses.TSBComponentBase)null);
				handler = soapHandler ;
			}
			handler.KeyName = settings.KeyName ;
			return handler;
		}
		
		/// <summary>
		/// Returns null here; an override can supply an XAdES signer, which InternalSign and
		/// SignAsyncEnd hand to the handler with OwnXAdESProcessor set.
		/// </summary>
		protected internal virtual SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner()
		{
			SBXMLAdESIntf.TElXAdESSigner signer = null;
			return signer;
		}
		
		/// <summary>
		/// Hooks for subclasses, run at the end of the matching handler event callbacks below;
		/// empty here.
		/// </summary>
		protected internal virtual void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer)
		{}
		
		protected internal virtual void DoBeforeSign(SBXMLSig.TElXMLSigner Signer)
		{}
		
		protected internal virtual void DoAfterSign(SBXMLSig.TElXMLSigner Signer)
		{}
		
		/// <summary>
		/// ARemoteSign is true for SignExternal and AAsyncSign for SignAsyncBegin. The result is
		/// the async state when AAsyncSign is set and null otherwise. The handler stays attached to
		/// FSOAPMessage, so the async path can be completed later from the message's last handler.
		/// </summary>
		protected internal SBDC.TElDCAsyncState InternalSign(bool ARemoteSign, bool AAsyncSign)
		{
			SBDC.TElDCAsyncState state = null;
			SoapSigner self = this;
			
			// Clears outputs and chain state from any earlier run before anything can fail, so
			// stale signing data is not reported for this run.
			SigningData = ValueUtilities.EmptyBytes();
			SoapSignatureSettings settings = (SoapSignatureSettings)NewSignature;
			settings.ResetChainState();
			settings.SignedDataBytes = ValueUtilities.EmptyBytes();
			FSignatureHandler = null;
			RemoteSign = ARemoteSign ;
			// Throws before BeginOperation, so no operation is opened for a missing type.
			if (settings.SignatureTypeCode == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "No signature type is specified");
			}
			// Certificate and private-key checks apply only to local, synchronous, non-HMAC
			// signing, because the other paths do not use the local private key.
			if (!RemoteSign && !AAsyncSign && !settings.HmacSigningUsed)
			{
				if (!StreamUtils.IsNotNull(SigningCertificateEntry) || !StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))
				{
					ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
				}
				if (!SigningCertificateEntry.NativeCertificate.PrivateKeyExists)
				{
					ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
				}
			}
			bool success = false;
			// Paired with EndOperation in the outer finally; success becomes true only when
			// signing and info extraction both finish.
			self.BeginOperation();
			try
			{
				SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = self.CreateSignatureHandler();
				{
					// Kept in a field so the before-sign callback can find the security header
					// that will be the signature's parent.
					FSignatureHandler = handler ;
					try
					{
						// The handler is added to the message before its events are hooked; the
						// events fire later, during Sign or InitiateAsyncSign.
						FSOAPMessage.AddSignature((SBXMLSOAP.TElXMLSOAPCustomSignatureHandler)(handler), true);
						handler.OnPrepareSignature += new SBXMLSOAP.TSBXMLSOAPPrepareSignatureEvent(tsbXMLSOAPPrepareSignatureEventCallback);
						handler.OnBeforeSign += new SBXMLSOAP.TSBXMLSOAPBeforeSignEvent(tsbXMLSOAPBeforeSignEventCallback);
						handler.OnAfterSign += new SBXMLSOAP.TSBXMLSOAPAfterSignEvent(tsbXMLSOAPAfterSignEventCallback);
						// The reference digest method is derived from the settings' digest
						// algorithm name through its hash algorithm id.
						handler.ReferencesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(settings.DigestAlgorithm));
						if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
						{
							// An in-range index reuses that existing header; otherwise the header
							// stays unset and the next block adds one.
							if ((SecurityHeaderIndex >= 0) && (SecurityHeaderIndex < FSOAPMessage.SecurityHeaderCount))
							{
								(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader = FSOAPMessage.get_SecurityHeaders(SecurityHeaderIndex);
							}
							// A newly added header is the only case in which the custom wsse
							// prefix is applied.
							if (!StreamUtils.IsNotNull((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader))
							{
								int headerIndex = FSOAPMessage.AddSecurityHeader();
								(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader = FSOAPMessage.get_SecurityHeaders(headerIndex);
								// Only a non-default prefix rewrites the namespace declaration, so
								// the default keeps the header exactly as created.
								if (!SBStrUtils.__Global.StringEquals(WssePrefix, "wsse"))
								{
									(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement.RemoveAttributeNS("", "xmlns:wsse");
									SBXMLUtils.__Global.AddPrefixes((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement, XmlSignatureHelper.NormalizeSelectorList(WssePrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
								}
							}
							if (!ValueUtilities.IsNullOrEmptyString(SecurityHeaderMustUnderstand))
							{
								(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.HeaderBlock.MustUnderstand = SecurityHeaderMustUnderstand;
							}
						}
						// A timestamp is added only for the WS-Security handler, and only when at
						// least one of Created or Expires is set.
						if ((handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) && (!ValueUtilities.IsNullOrEmptyString(WsuTimestampCreated) || !ValueUtilities.IsNullOrEmptyString(WsuTimestampExpires)))
						{
							SBXMLWSSCore.TElXMLWSUTimestamp timestamp = new SBXMLWSSCore.TElXMLWSUTimestamp();
							try
							{
								(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.AddToken(timestamp);
								// The wsu prefixes are added to the timestamp element before its
								// ID and values are set.
								SBXMLUtils.__Global.AddPrefixes(timestamp.XMLElement, XmlSignatureHelper.NormalizeSelectorList(WsuPrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
								timestamp.ID = WsuTimestampId;
								if (!ValueUtilities.IsNullOrEmptyString(WsuTimestampCreated))
								{
									timestamp.CreateCreated();
									try
									{
										// A parse failure is caught below, and the raw string is
										// then used as the Created value unchanged.
										System.DateTime time = ValueUtilities.ParseDateTime(WsuTimestampCreated);
										if (WsuTimestampCreatedIsUtc)
										{
											// The offset is added to the time only when the value
											// is marked as UTC.
											time = SBDateUtils.__Global.DateTimeAddMinutes(time, WsuTimestampCreatedOffset);
										}
										timestamp.Created.Value = SBXMLUtils.__Global.DateTimeToXMLString(time, FWSUTimestampCreatedFormat, WsuTimestampCreatedOffset);
									}
									catch (Exception)
									{
										// Fallback for unparsable input: the configured text goes
										// into the element as is.
										timestamp.Created.Value = WsuTimestampCreated ;
									}
								}
								if (!ValueUtilities.IsNullOrEmptyString(WsuTimestampExpires))
								{
									timestamp.CreateExpires();
									try
									{
										// Same handling as Created: parse, optionally shift by the
										// offset, format, or fall back to the raw text.
										System.DateTime time = ValueUtilities.ParseDateTime(WsuTimestampExpires);
										if (WsuTimestampExpiresIsUtc)
										{
											time = SBDateUtils.__Global.DateTimeAddMinutes(time, WsuTimestampExpiresOffset);
										}
										timestamp.Expires.Value = SBXMLUtils.__Global.DateTimeToXMLString(time, FWSUTimestampExpiresFormat, WsuTimestampExpiresOffset);
									}
									catch (Exception)
									{
										timestamp.Expires.Value = WsuTimestampExpires ;
									}
								}
							}
							catch (Exception)
							{
								// If adding or filling the timestamp fails, it is disposed and the
								// exception is rethrown; on success it stays attached to the
								// header and is not disposed here.
								object obj = timestamp;
								ValueUtilities.DisposeAndNull(ref obj);
								timestamp = (SBXMLWSSCore.TElXMLWSUTimestamp)obj;
								throw ;
							}
						}
						// Explicit references replace the default; with none added, only the
						// envelope Body is referenced.
						if (DataObjects.Count > 0)
						{
							string nsUri;
							// Picks the namespace URI passed to reference setup: the wsu utility
							// namespace for WS-Security, otherwise the SOAP security namespace.
							if (settings.SignatureTypeCode == 1)
							{
								nsUri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
							}
							else
							{
								nsUri = "http://schemas.xmlsoap.org/soap/security/2000-12";
							}
							// Temporarily binds the prefix "soap_cur_ver" to the envelope's actual
							// SOAP namespace, so paths such as AddBodyReference's resolve for
							// either SOAP version; the finally removes it again, leaving
							// Namespaces as it was.
							Namespaces.Add(new NamespaceEntry("soap_cur_ver", FSOAPMessage.Envelope.NamespaceURI));
							try
							{
								XmlSignatureHelper.CopyReferencesAndSetup(DataObjects, handler.References, FXMLDocument, ValueUtilities.EmptyBytes(), Namespaces, "", nsUri, "");
							}
							finally
							{
								Namespaces.RemoveAt(Namespaces.Count - 1);
							}
						}
						else
						{
							handler.AddReference((SBXMLCore.TElXMLCustomElement)(FSOAPMessage.Envelope.Body), true);
						}
						// Fills FNativeSigningChain, which every Sign and InitiateAsyncSign call
						// below reads.
						self.RebuildSigningChain(true);
						handler.OwnXAdESProcessor = true;
						handler.XAdESProcessor = PrepareXAdESSigner();
						// Lets an interceptor inspect or adjust the fully configured handler
						// before any signing happens.
						self.RaiseIntercept(0, Label + ".BeforeSign.SignatureHandler", handler);
						try
						{
							// Async branch: builds request parameters with a PSK request handler
							// and starts the signature without a local key; both helper objects
							// are disposed in the finally blocks.
							if (AAsyncSign)
							{
								Messaging.TSBDCAsyncSignMethod signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
								// Only Priority 0 is accepted; any other value throws before any
								// request is built.
								if (AsyncDocumentState.Priority == 0)
								{
									signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
								}
								else
								{
									ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
								}
								SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
								try
								{
									SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
									try
									{
										// The tag parameter is added only when the tag is
										// non-empty.
										if ((AsyncDocumentState.Tag != null) && (AsyncDocumentState.Tag.Length > 0))
										{
											parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
										}
										// The PSK handler's key ID and secret, and the hash, key
										// algorithm and document ID, all come from
										// AsyncDocumentState fields; the document ID is what
										// SignAsyncEnd later uses to find the reply state.
										pskHandler.KeyID = AsyncDocumentState.Title;
										pskHandler.KeySecret = AsyncDocumentState.Url;
										parameters.AsyncSignMethod = signMethod;
										parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
										parameters.SecurityParameters.SignatureHandler = pskHandler;
										parameters.SecurityParameters.UseAuthenticatedRequests = true;
										parameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
										parameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
										parameters.DocumentID = AsyncDocumentState.Notes;
										if (settings.SignatureTypeCode == 1)
										{
											// Unknown token type: one certificate is embedded as
											// X509v3 and a longer chain as PKCS7. For example, a
											// chain of three certificates goes down the PKCS7
											// branch with the whole chain.
											if (FBinarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
											{
												if (FNativeSigningChain.Count == 1)
												{
													state = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, FNativeSigningChain[0], FEmbedCertificate, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, settings.BinarySecurityTokenId, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
												}
												else
												{
													state = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, FNativeSigningChain, FEmbedCertificate, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, settings.BinarySecurityTokenId, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
												}
											}
											else
											{
												state = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, FNativeSigningChain, FEmbedCertificate, FBinarySecurityTokenType, settings.BinarySecurityTokenId, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
											}
										}
										else
										{
											// SOAP handler path: key info comes from IncludeKey,
											// IncludeKeyValue and KeyInfoDetails instead of a
											// binary security token.
											state = (handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).InitiateAsyncSign(parameters, FNativeSigningChain, IncludeKey, IncludeKeyValue, KeyInfoDetails, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
										}
									}
									finally
									{
										object obj = parameters;
										ValueUtilities.DisposeAndNull(ref obj);
										parameters = (SBDCSec.TElDCParameters)obj;
									}
								}
								finally
								{
									object obj = pskHandler;
									ValueUtilities.DisposeAndNull(ref obj);
									pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
								}
							}
							else if (settings.SignatureTypeCode == 1)
							{
								// HMAC signing uses HmacKey instead of the certificate chain; the
								// key data object is disposed after Sign whether it succeeds or
								// not.
								if (settings.HmacSigningUsed)
								{
									SBXMLSec.TElXMLKeyInfoHMACData hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
									hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(HmacKey);
									try
									{
										(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(hmacData, (short)3, false);
									}
									finally
									{
										object obj = hmacData;
										ValueUtilities.DisposeAndNull(ref obj);
										hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
									}
								}
								else if (FBinarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
								{
									// Same token-type choice as the async branch: X509v3 for a
									// single certificate, PKCS7 for a chain.
									if (FNativeSigningChain.Count == 1)
									{
										(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(FNativeSigningChain[0], FEmbedCertificate, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, settings.BinarySecurityTokenId);
									}
									else
									{
										(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(FNativeSigningChain, FEmbedCertificate, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, settings.BinarySecurityTokenId);
									}
								}
								else
								{
									(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(FNativeSigningChain, FEmbedCertificate, FBinarySecurityTokenType, settings.BinarySecurityTokenId);
								}
							}
							else
							{
								(handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).Sign(FNativeSigningChain, IncludeKey, IncludeKeyValue, KeyInfoDetails);
							}
						}
						catch (Exception ex)
						{
							// Any signing failure is rethrown with a uniform message.
							StreamUtils.ThrowWithMessage(ex, "Failed to sign the message");
						}
					}
					finally
					{
						// Native storages are cleared whether signing succeeded or threw.
						self.ClearNativeStorages();
					}
					// With Flags above 1, details are read from the last handler, which is the one
					// just added by this call.
					if (Flags > 1)
					{
						self.ExtractSignatureInfo(FSOAPMessage.SignatureHandlerCount - 1);
					}
					success = true ;
				}
			}
			finally
			{
				self.EndOperation(success);
			}
			return state;
		}
		
		/// <summary>
		/// Wraps base64 text lines, then packs the text so format listeners can replace it, and
		/// unpacks the possibly changed value back into text.
		/// </summary>
		protected internal void FormatTextCallback(object sender, ref string text, short textType, int level, string path)
		{
			Formatting.WrapBase64Lines(ref text, textType, level, path);
			string[] packed = ValueUtilities.PackString(text);
			FireFormatText2(packed, textType, level, path);
			text = ValueUtilities.UnpackString(packed);
		}
		
		/// <summary>
		/// At the level-1 Signature element, first swaps in custom KeyInfo XML and prepends custom
		/// nodes to the parent, then applies standard formatting and lets listeners change the
		/// whitespace.
		/// </summary>
		protected internal void tsbXMLFormatElementEventCallback(object Sender, SBXMLCore.TElXMLDOMElement Element, int Level, string Path, ref string StartTagWhitespace, ref string EndTagWhitespace)
		{
			string whitespace;
			
			if ((Level == 1) && (Element.LocalName == "Signature"))
			{
				if (ValueUtilities.IsNullOrEmptyString(KeyInfoCustomXml) == false)
				{
					XmlSignatureHelper.ReplaceKeyInfoWithCustomXML(Element, KeyInfoCustomXml);
				}
				// Only a parent element set by the before-sign callback can receive the prepended
				// nodes; a null or non-element parent skips this step.
				if (!ValueUtilities.IsNullOrEmptyString(PrependCustomXml) && (Formatting.ParentNode is SBXMLCore.TElXMLDOMElement))
				{
					SBXMLCore.TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(PrependCustomXml, Element.OwnerDocument);
					if (StreamUtils.IsNotNull(nodes))
					{
						SBXMLCore.TElXMLDOMNode node = null;
						// If the parent ends with a whitespace-only text node, the nodes go in
						// before it so the trailing indentation stays last; otherwise they are
						// appended.
						if (StreamUtils.IsNotNull(Formatting.ParentNode.LastChild) && (Formatting.ParentNode.LastChild.NodeType == SBXMLDefs.__Global.XML_TEXT_NODE) && ValueUtilities.IsNullOrEmptyString(ValueUtilities.TrimOrEmpty(Formatting.ParentNode.LastChild.NodeValue)))
						{
							node = nodes.GetFirstNode();
							while (StreamUtils.IsNotNull(node))
							{
								// Deep clones are inserted because the parsed nodes belong to the
								// temporary node list.
								Formatting.ParentNode.InsertBefore(node.CloneNode(true), Formatting.ParentNode.LastChild);
								node = nodes.GetNextNode(node);
							}
						}
						else
						{
							node = nodes.GetFirstNode();
							while (StreamUtils.IsNotNull(node))
							{
								Formatting.ParentNode.AppendChild(node.CloneNode(true));
								node = nodes.GetNextNode(node);
							}
						}
					}
				}
			}
			Formatting.FormatElement(Element, Level, Path, ref StartTagWhitespace, ref EndTagWhitespace);
			// The whitespace is packed into arrays so FireFormatElement2 listeners can overwrite
			// it; the results are unpacked back into the ref parameters.
			string[] startTag = ValueUtilities.PackString(StartTagWhitespace);
			string[] endTag = ValueUtilities.PackString(EndTagWhitespace);
			FireFormatElement2(startTag, endTag, Level, Path, XmlSignatureHelper.XMLElementHasChildElements(Element));
			StartTagWhitespace = ValueUtilities.UnpackString(startTag);
			EndTagWhitespace = ValueUtilities.UnpackString(endTag);
			// For a top-level element with non-empty leading whitespace, when the formatter wants
			// indentation before the main element, the same whitespace is also written into the
			// parent node.
			if ((Level == 1) && ((null != (whitespace = StartTagWhitespace)) && (whitespace.Length > 0)) && Formatting.ShouldIndentBeforeMain(true) && (Formatting.ParentNode is SBXMLCore.TElXMLDOMElement))
			{
				if (StreamUtils.IsNotNull(Formatting.ParentNode.LastChild) && (Formatting.ParentNode.LastChild.NodeType == SBXMLDefs.__Global.XML_TEXT_NODE) && ValueUtilities.IsNullOrEmptyString(ValueUtilities.TrimOrEmpty(Formatting.ParentNode.LastChild.NodeValue)))
				{
					// Keeps an existing trailing whitespace node last by inserting before it.
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartTagWhitespace, Formatting.ParentNode as SBXMLCore.TElXMLDOMElement, Formatting.ParentNode.LastChild);
				}
				else
				{
					// With no trailing whitespace node, appends the whitespace and then a newline
					// with level-0 indentation to close the parent neatly.
					SBXMLUtils.__Global.AddTextToXMLElement(StartTagWhitespace, Formatting.ParentNode as SBXMLCore.TElXMLDOMElement);
					SBXMLUtils.__Global.AddTextToXMLElement("\n" + Formatting.GetIndentation(0), Formatting.ParentNode as SBXMLCore.TElXMLDOMElement);
				}
			}
		}
		
		/// <summary>
		/// Runs when the handler prepares its signer: applies base signer setup with the remote
		/// flag, hooks the formatting and reference-resolution events, and finally calls the
		/// subclass hook.
		/// </summary>
		protected internal void tsbXMLSOAPPrepareSignatureEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer)
		{
			SoapSigner self = this;
			
			self.PrepareXMLSigner(Signer, RemoteSign);
			Signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(FormatTextCallback);
			Signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(tsbXMLFormatElementEventCallback);
			Signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(tsbXMLResolveReferenceEventCallback);
			DoPrepareSignature(Signer);
		}
		
		/// <summary>
		/// Runs just before signing: applies base settings, stamps the ID and token type onto the
		/// first security token reference in KeyInfo, and sets the formatting parent node.
		/// </summary>
		protected internal void tsbXMLSOAPBeforeSignEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer)
		{
			int index, last;
			
			SoapSigner self = this;
			
			SoapSignatureSettings settings = (SoapSignatureSettings)NewSignature;
			self.BeforeXMLSign(Signer);
			if (!ValueUtilities.IsNullOrEmptyString(settings.SecurityTokenReferenceId))
			{
				// The do-while visits indexes 0 to Count-1: last is raised by one and the loop
				// stops when index reaches it. For example, Count 3 gives last 2, raised to 3, so
				// indexes 0, 1 and 2 are visited; an empty KeyInfo fails the index <= last check
				// and is skipped.
				last = Signer.Signature.KeyInfo.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (Signer.Signature.KeyInfo[index] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
						{
							(Signer.Signature.KeyInfo[index] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).ID = settings.SecurityTokenReferenceId;
							// Only the first matching reference is changed.
							break ;
						}
						index++;
					}
					while (index != last);
				}
			}
			if (!ValueUtilities.IsNullOrEmptyString(SecurityTokenReferenceType))
			{
				// Same scan as above, this time setting the token type on the first security token
				// reference.
				last = Signer.Signature.KeyInfo.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (Signer.Signature.KeyInfo[index] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
						{
							(Signer.Signature.KeyInfo[index] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).TokenType = SecurityTokenReferenceType;
							break ;
						}
						index++;
					}
					while (index != last);
				}
			}
			// Finds where the signature will sit: the WS-Security header element, or, for a SOAP
			// handler, the last Signature element in the SOAP security namespace found by walking
			// the header's children backwards.
			SBXMLCore.TElXMLDOMNode parentNode = null;
			if (FSignatureHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
			{
				if (StreamUtils.IsNotNull((FSignatureHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader))
				{
					parentNode = (FSignatureHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement;
				}
			}
			else if (FSignatureHandler is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)
			{
				parentNode = FSOAPMessage.Envelope.Header.XMLElement;
				if (StreamUtils.IsNotNull(parentNode))
				{
					parentNode = parentNode.LastChild;
					while (StreamUtils.IsNotNull(parentNode))
					{
						if ((parentNode.NodeType == SBXMLDefs.__Global.XML_ELEMENT_NODE) && (parentNode.LocalName == "Signature") && (parentNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
						{
							break ;
						}
						// If no matching element is found, the walk ends at null, and formatting
						// gets a null parent, so the prepend and indentation steps in the format
						// callback are skipped.
						parentNode = parentNode.PreviousSibling;
					}
				}
			}
			Formatting.SetParent(parentNode, null);
			DoBeforeSign(Signer);
		}
		
		/// <summary>
		/// Forwards the handler's after-sign event to the subclass hook.
		/// </summary>
		protected internal void tsbXMLSOAPAfterSignEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer)
		{
			DoAfterSign(Signer);
		}
		
		/// <summary>
		/// Each notifier below prefers Listener and falls back to EventSink; with neither set, the
		/// event is dropped.
		/// </summary>
		protected internal override void RaiseResolveReference(int index, string uri)
		{
			if (Listener != null)
			{
				(Listener as IMessageEvents2).FireResolveReference(index, uri);
			}
			else if (EventSink != null)
			{
				EventSink.FireResolveReference(index, uri);
			}
		}
		
		/// <summary>
		/// Container info from the signing engine is surfaced to listeners as the external-sign
		/// event.
		/// </summary>
		protected internal override void NotifyContainerInfo(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (Listener != null)
			{
				(Listener as IFormatEvents).FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
			}
			else if (EventSink != null)
			{
				EventSink.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
			}
		}
		
		protected internal virtual void FireFormatText2(string[] text, int textType, int level, string path)
		{
			if (Listener != null)
			{
				(Listener as IFormatEvents).FireFormatText(text, textType, level, path);
			}
			else if (EventSink != null)
			{
				EventSink.FireFormatText(text, textType, level, path);
			}
		}
		
		protected internal virtual void FireFormatElement2(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements)
		{
			if (Listener != null)
			{
				(Listener as IFormatEvents).FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
			}
			else if (EventSink != null)
			{
				EventSink.FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
			}
		}
		
		protected internal override void NotifyNotification(string eventId, string eventParam)
		{
			if (Listener != null)
			{
				Listener.FireNotification(eventId, eventParam);
			}
			else if (EventSink != null)
			{
				EventSink.FireNotification(eventId, eventParam);
			}
		}
		
		protected internal override void NotifyError(int errorCode, string description)
		{
			if (Listener != null)
			{
				Listener.FireError(errorCode, description);
			}
			else if (EventSink != null)
			{
				EventSink.FireError(errorCode, description);
			}
		}
		
		/// <summary>
		/// Integer view of FEmbedCertificate; see GetEmbedCertificateMode and
		/// SetEmbedCertificateMode for the mapping.
		/// </summary>
		[LabelAttribute("WSSEmbedCertificateMethod")]
		public int EmbedCertificateMode
		{
			get
			{
				SoapSigner self = this;
				return self.GetEmbedCertificateMode();
			}
			set
			{
				SoapSigner self = this;
				self.SetEmbedCertificateMode(value);
			}
		}
		
		/// <summary>
		/// No range check here; InternalSign ignores out-of-range values by adding a new header.
		/// </summary>
		public int HeaderIndex
		{
			get
			{
				SoapSigner self = this;
				return self.GetSecurityHeaderIndex();
			}
			set
			{
				SoapSigner self = this;
				self.SetSecurityHeaderIndex(value);
			}
		}
		
		/// <summary>
		/// Enum values outside 0 to 4 are reported as 1.
		/// </summary>
		public int GetEmbedCertificateMode()
		{
			int mode = (int)FEmbedCertificate;
			if ((mode < 0) || (mode > 4))
			{
				mode = 1;
			}
			return mode;
		}
		
		/// <summary>
		/// Any integer outside 0 to 4 is stored as InBinarySecurityToken, the same result as 1.
		/// </summary>
		public void SetEmbedCertificateMode([LabelAttribute("WSSEmbedCertificateMethod")]  int value)
		{
			switch (value)
			{
				case 0: 
					FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature ;
					break;
				case 1: 
					FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken ;
					break;
				case 2: 
					FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken ;
					break;
				case 3: 
					FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature ;
					break;
				case 4: 
					FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None ;
					break;
				default: 
					FEmbedCertificate = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken ;
					break;
			}
		}
		
		public int GetSecurityHeaderIndex()
		{
			return SecurityHeaderIndex;
		}
		
		public void SetSecurityHeaderIndex(int value)
		{
			SecurityHeaderIndex = value;
		}
		
		/// <summary>
		/// These accessors read and write the shared signature settings object, which InternalSign
		/// reads when building the handler and its references.
		/// </summary>
		public int GetSignatureType()
		{
			int value = ((SoapSignatureSettings)(NewSignature)).SignatureType;
			return value;
		}
		
		public void SetSignatureType([LabelAttribute("SOAPSignatureType")]  int value)
		{
			((SoapSignatureSettings)(NewSignature)).SignatureType = value;
		}
		
		public int GetCanonicalizationMethod()
		{
			int value = ((SoapSignatureSettings)(NewSignature)).XmlCanonicalizationMethod;
			return value;
		}
		
		public void SetCanonicalizationMethod([LabelAttribute("XMLCanonicalizationMethod")]  int value)
		{
			((SoapSignatureSettings)(NewSignature)).XmlCanonicalizationMethod = value;
		}
		
		public string GetHashAlgorithm()
		{
			string value = NewSignature.DigestAlgorithm;
			return value;
		}
		
		public void SetHashAlgorithm(string value)
		{
			NewSignature.DigestAlgorithm = value;
		}
		
		/// <summary>
		/// Names are matched case-insensitively; unknown names go to the base class. Strings are
		/// formatted through the converter, offsets as longs, UTC flags as booleans, and the binary
		/// token type as its short name.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "PrependCustomXML"))
			{
				result = GetConverter().FormatString(PrependCustomXml);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityHeaderMustUnderstand"))
			{
				result = GetConverter().FormatString(SecurityHeaderMustUnderstand);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSSEPrefix"))
			{
				result = GetConverter().FormatString(WssePrefix);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUPrefix"))
			{
				result = GetConverter().FormatString(WsuPrefix);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampID"))
			{
				result = GetConverter().FormatString(WsuTimestampId);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreated"))
			{
				result = GetConverter().FormatString(WsuTimestampCreated);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpires"))
			{
				result = GetConverter().FormatString(WsuTimestampExpires);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreatedFormat"))
			{
				result = GetConverter().FormatString(SBXMLUtils.__Global.DateTimeFormatToString(FWSUTimestampCreatedFormat));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpiresFormat"))
			{
				result = GetConverter().FormatString(SBXMLUtils.__Global.DateTimeFormatToString(FWSUTimestampExpiresFormat));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreatedTimeZoneOffset"))
			{
				result = GetConverter().FormatLong(WsuTimestampCreatedOffset);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpiresTimeZoneOffset"))
			{
				result = GetConverter().FormatLong(WsuTimestampExpiresOffset);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreatedTimeIsUTC"))
			{
				result = GetConverter().FormatBool(WsuTimestampCreatedIsUtc);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpiresTimeIsUTC"))
			{
				result = GetConverter().FormatBool(WsuTimestampExpiresIsUtc);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityTokenReferenceTokenType"))
			{
				result = GetConverter().FormatString(SecurityTokenReferenceType);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BinarySecurityTokenType"))
			{
				result = GetConverter().FormatString(ToTokenTypeName(FBinarySecurityTokenType));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityHeaderIndex"))
			{
				result = GetConverter().FormatLong(SecurityHeaderIndex);
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}
		
		/// <summary>
		/// Strings are stored raw; date formats go through StringToDateTimeFormat; the token
		/// reference type goes through ToTokenTypeUri; and the binary token type goes through
		/// ParseTokenType, which throws on an unrecognised value and leaves the field unchanged.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "PrependCustomXML"))
			{
				PrependCustomXml = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityHeaderMustUnderstand"))
			{
				SecurityHeaderMustUnderstand = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSSEPrefix"))
			{
				WssePrefix = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUPrefix"))
			{
				WsuPrefix = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampID"))
			{
				WsuTimestampId = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreated"))
			{
				WsuTimestampCreated = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpires"))
			{
				WsuTimestampExpires = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreatedFormat"))
			{
				FWSUTimestampCreatedFormat = XmlSignatureHelper.StringToDateTimeFormat(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpiresFormat"))
			{
				FWSUTimestampExpiresFormat = XmlSignatureHelper.StringToDateTimeFormat(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreatedTimeZoneOffset"))
			{
				WsuTimestampCreatedOffset = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpiresTimeZoneOffset"))
			{
				WsuTimestampExpiresOffset = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampCreatedTimeIsUTC"))
			{
				WsuTimestampCreatedIsUtc = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WSUTimestampExpiresTimeIsUTC"))
			{
				WsuTimestampExpiresIsUtc = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityTokenReferenceTokenType"))
			{
				SecurityTokenReferenceType = ToTokenTypeUri(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BinarySecurityTokenType"))
			{
				FBinarySecurityTokenType = ParseTokenType(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityHeaderIndex"))
			{
				SecurityHeaderIndex = GetConverter().ParseIntValue(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}
		
		/// <summary>
		/// The base state is cleared first, then the signer defaults are reapplied on top.
		/// </summary>
		protected internal override void ClearState()
		{
			SoapSigner self = this;
			
			base.ClearState();
			self.ResetDefaults3();
		}
		
		/// <summary>
		/// The owner becomes the fallback event sink if it implements IXmlFormatEvents, and Label
		/// becomes the prefix of the intercept names used in signing.
		/// </summary>
		public SoapSigner(object owner, object parameters) 
			: base(owner, parameters)
		{
			SoapSigner self = this;
			
			SetEventSink(owner);
			Label = "SOAPSigner" ;
			self.ResetDefaults3();
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		/// <summary>
		/// targetXmlElement is stored in CustomPrefix, customId in ValueMode and autoGenerateId in
		/// IsEnabled; the result is the reference's index in DataObjects, whose presence makes
		/// InternalSign skip the default Body reference.
		/// </summary>
		[MethodInfoAttribute("AddReference")]
		public  int AddReference(string targetXmlElement, string customId, bool autoGenerateId)
		{
			SoapSigner self = this;
			
			SignedXmlReference reference = self.CreateReferenceOptions();
			reference.CustomPrefix = targetXmlElement;
			reference.ExclusivePrefix = ExclusiveCanonicalizationPrefix ;
			reference.TransformsLocked = UseCustomTransformOrder ;
			reference.ValueMode = customId;
			reference.IsEnabled = autoGenerateId;
			int index = DataObjects.Add(reference);
			return index;
		}
		
		/// <summary>
		/// Adds a reference that carries its own URI and data bytes rather than a target element;
		/// the returned index is its position in DataObjects.
		/// </summary>
		[MethodInfoAttribute("AddDataReference")]
		public  int AddDataReference(string uri, byte[] data)
		{
			SignedXmlReference reference;
			
			SoapSignatureSettings settings = (SoapSignatureSettings)NewSignature;
			reference = new SignedXmlReference();
			reference.DigestAlgorithm = settings.DigestAlgorithmName;
			reference.ExclusivePrefix = ExclusiveCanonicalizationPrefix ;
			reference.TransformsLocked = UseCustomTransformOrder ;
			reference.Uri = uri;
			reference.UriData = data;
			int index = DataObjects.Add(reference);
			return index;
		}
		
		/// <summary>
		/// The path uses the "soap_cur_ver" prefix, which InternalSign binds to the envelope's
		/// namespace only while the references are copied.
		/// </summary>
		[MethodInfoAttribute("AddBodyReference")]
		public  int AddBodyReference(string customId, bool autoGenerateId)
		{
			SoapSigner self = this;
			
			int index = self.AddReference("/soap_cur_ver:Envelope/soap_cur_ver:Body", customId, autoGenerateId);
			return index;
		}
		
		/// <summary>
		/// Local synchronous signing; library errors are rethrown unchanged, and any other
		/// exception is wrapped with a generic message.
		/// </summary>
		[MethodInfoAttribute("Sign")]
		public  void Sign2()
		{
			SoapSigner self = this;
			
			try
			{
				self.InternalSign(false, false);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
			}
		}
		
		/// <summary>
		/// Same as Sign2 but with RemoteSign set, which skips the local certificate and private-key
		/// checks.
		/// </summary>
		[MethodInfoAttribute("SignExternal")]
		public  void SignExternal()
		{
			SoapSigner self = this;
			
			try
			{
				self.InternalSign(true, false);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
			}
		}
		
		/// <summary>
		/// Starts async signing and returns the serialized request state: JSON when Version is 4,
		/// XML otherwise, read back from the stream as a UTF-8 string. The state and stream are
		/// disposed afterwards, while the handler stays on the message for SignAsyncEnd.
		/// </summary>
		[MethodInfoAttribute("SignAsyncBegin")]
		public  string SignAsyncBegin()
		{
			string result = default(string);
			
			SoapSigner self = this;
			
			try
			{
				SBDC.TElDCAsyncState state = null;
				try
				{
					state = self.InternalSign(false, true);
					System.IO.MemoryStream stream = new System.IO.MemoryStream();
					try
					{
						if (AsyncDocumentState.Version == 4)
						{
							state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						object obj = stream;
						ValueUtilities.DisposeAndNull(ref obj);
						stream = (System.IO.MemoryStream)obj;
					}
				}
				finally
				{
					object obj = state;
					ValueUtilities.DisposeAndNull(ref obj);
					state = (Messaging.TElDCAsyncState)obj;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
			}
			return result;
		}
		
		/// <summary>
		/// Completes the signature started by SignAsyncBegin, using the reply state whose document
		/// ID matches the one sent; the message must still hold the handler that SignAsyncBegin
		/// added.
		/// </summary>
		[MethodInfoAttribute("SignAsyncEnd")]
		public  void SignAsyncEnd(string asyncReply)
		{
			SoapSigner self = this;
			
			try
			{
				bool success = false;
				self.BeginOperation();
				try
				{
					// Throws before any reply parsing when the message holds no signature handler.
					if (FSOAPMessage.SignatureHandlerCount <= 0)
					{
						ValueUtilities.ThrowWithCode(33554435, "No signature found to complete the asynchronous signing");
					}
					Messaging.TElDCAsyncState state = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
					try
					{
						try
						{
							// The last handler is taken to be the one SignAsyncBegin left pending.
							SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[FSOAPMessage.SignatureHandlerCount - 1];
							self.RaiseIntercept(0, Label + ".BeforeCompleteAsyncSign.SignatureHandler", handler);
							if (handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
							{
								SBXMLSOAP.TElXMLSOAPBaseSignatureHandler baseHandler = (handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
								baseHandler.OwnXAdESProcessor = true;
								baseHandler.XAdESProcessor = PrepareXAdESSigner();
							}
							FSOAPMessage.CompleteAsyncSign(handler, state);
						}
						catch (Exception innerEx)
						{
							StreamUtils.ThrowWithMessage(innerEx, "Failed to sign the message");
						}
					}
					finally
					{
						object obj = state;
						ValueUtilities.DisposeAndNull(ref obj);
						state = (Messaging.TElDCAsyncState)obj;
						// The state is disposed and native storages are cleared whether completion
						// succeeded or threw.
						self.ClearNativeStorages();
					}
					success = true ;
				}
				finally
				{
					self.EndOperation(success);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// Reads the additional data carried in an async reply and returns it as a UTF-8 string,
		/// without touching the message.
		/// </summary>
		[MethodInfoAttribute("ExtractAsyncData")]
		public  string ExtractAsyncData(string asyncReply)
		{
			string result = default(string);
			
			SoapSigner self = this;
			
			try
			{
				Messaging.TElDCAsyncState state = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
				try
				{
					self.RaiseIntercept(0, Label + ".BeforeExtractAsyncData.AsyncState", state);
					byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
					object obj = state;
					ValueUtilities.DisposeAndNull(ref obj);
					state = (Messaging.TElDCAsyncState)obj;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// Every config read and write goes through this single shared converter instance.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return SoapSignerFactory.Instance10;
		}
		
		/// <summary>
		/// Only three token types have names; Unknown and any other value read back as "Default".
		/// </summary>
		internal static string ToTokenTypeName(SBXMLWSSCore.TSBXMLWSSETokenType TokenType)
		{
			string name;
			if (TokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)
			{
				name = "X509v3";
			}
			else if (TokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)
			{
				name = "X509PKIPathv1";
			}
			else if (TokenType == SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)
			{
				name = "PKCS7";
			}
			else
			{
				name = "Default";
			}
			return name;
		}
		
		/// <summary>
		/// Accepts a short name case-insensitively or the exact token type URI; "Default" or an
		/// empty value gives Unknown, and anything else throws.
		/// </summary>
		internal static SBXMLWSSCore.TSBXMLWSSETokenType ParseTokenType(string Value)
		{
			SBXMLWSSCore.TSBXMLWSSETokenType tokenType;
			if (ValueUtilities.EqualsIgnoreCase(Value, "X509v3") || (Value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)))
			{
				tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.X509v3;
			}
			else if (ValueUtilities.EqualsIgnoreCase(Value, "X509PKIPathv1") || (Value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)))
			{
				tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1;
			}
			else if (ValueUtilities.EqualsIgnoreCase(Value, "PKCS7") || (Value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)))
			{
				tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7;
			}
			else if (ValueUtilities.EqualsIgnoreCase(Value, "Default") || ValueUtilities.IsNullOrEmptyString(Value))
			{
				tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
			}
			else
			{
				tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
				ValueUtilities.ThrowWithCode(1048580, "Invalid value");
			}
			return tokenType;
		}
		
		/// <summary>
		/// Maps short names to their URIs and returns any other value unchanged, so a full URI or a
		/// custom type passes through as given.
		/// </summary>
		internal static string ToTokenTypeUri(string value)
		{
			string uri;
			if (ValueUtilities.EqualsIgnoreCase(value, "X509v3"))
			{
				uri = SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3);
			}
			else if (ValueUtilities.EqualsIgnoreCase(value, "X509PKIPathv1"))
			{
				uri = SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1);
			}
			else if (ValueUtilities.EqualsIgnoreCase(value, "PKCS7"))
			{
				uri = SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7);
			}
			else
			{
				uri = value;
			}
			return uri;
		}
		
		/// <summary>
		/// Factory whose single shared instance, Instance10, is created by the static constructor
		/// and returned by GetConverter; CreateComponent builds a signer for the given owner.
		/// </summary>
		public class SoapSignerFactory
			: SoapSignatureComponent.ComponentFactory
		{
			static SoapSignerFactory()
			{
				Instance10 = new SoapSigner.SoapSignerFactory();
			}
			
			public static readonly SoapSigner.SoapSignerFactory Instance10;
			
			protected internal SoapSignerFactory()
			{
			}
			
			public override Type GetComponentType()
			{
				return typeof(SoapSigner);
			}
			
			public override object CreateComponent(object owner, object parameters)
			{
				return new SoapSigner(owner, parameters);
			}
		}
	}
}
