namespace taltalin
{
	using System;

	/// <summary>
	/// Signs SOAP messages with XML signatures.
	/// </summary>
	[pJ("SOAPQuickSigner", 921, @"ElSOAPQuickSignerLicense")]
	public class DQf : DQa
	{
		#region Fields

		protected DQI fProcessor;

		/// <summary>
		/// Defines how (if at all) the signer includes the certificate in the produced SOAP message.
		/// </summary>
		protected SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate fEmbedCertificateMethod;

		/// <summary>
		/// Index of the security header to sign into.
		/// </summary>
		protected int fSecurityHeaderIndex;

		/// <summary>
		/// Value of the mustUnderstand attribute of the security header.
		/// </summary>
		protected string fSecurityHeaderMustUnderstand;

		/// <summary>
		/// Custom XML inserted next to the signature element.
		/// </summary>
		protected string fPrependCustomXML;

		/// <summary>
		/// Value of the WSSEPrefix setting.
		/// </summary>
		protected string fWSSEPrefix;

		/// <summary>
		/// Value of the WSUPrefix setting.
		/// </summary>
		protected string fWSUPrefix;

		/// <summary>
		/// Value of the WSUTimestampID setting.
		/// </summary>
		protected string fWSUTimestampID;

		/// <summary>
		/// Value of the WSUTimestampCreated setting.
		/// </summary>
		protected string fWSUTimestampCreated;

		/// <summary>
		/// Value of the WSUTimestampExpires setting.
		/// </summary>
		protected string fWSUTimestampExpires;

		/// <summary>
		/// Value of the WSUTimestampCreatedFormat setting.
		/// </summary>
		protected SBXMLUtils.TSBXMLDateTimeFormat fWSUTimestampCreatedFormat;

		/// <summary>
		/// Value of the WSUTimestampExpiresFormat setting.
		/// </summary>
		protected SBXMLUtils.TSBXMLDateTimeFormat fWSUTimestampExpiresFormat;

		/// <summary>
		/// Value of the WSUTimestampCreatedTimeZoneOffset setting.
		/// </summary>
		protected int fWSUTimestampCreatedTimeZoneOffset;

		/// <summary>
		/// Value of the WSUTimestampExpiresTimeZoneOffset setting.
		/// </summary>
		protected int fWSUTimestampExpiresTimeZoneOffset;

		/// <summary>
		/// Value of the SecurityTokenReferenceTokenType setting.
		/// </summary>
		protected string fSecurityTokenReferenceTokenType;

		/// <summary>
		/// Value of the BinarySecurityTokenType setting.
		/// </summary>
		protected SBXMLWSSCore.TSBXMLWSSETokenType fBinarySecurityTokenType;

		/// <summary>
		/// Indicates whether the current signing operation is an external one.
		/// </summary>
		protected bool fExternalSign;

		#endregion Fields

		#region Methods

		private void ResetSettings()
		{
			((DBz)ene).a = 1;
			((DBz)ene).b = 1;
			fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
			fSecurityHeaderIndex = -1;
			fSecurityHeaderMustUnderstand = "";
			fPrependCustomXML = "";
			fWSSEPrefix = "wsse";
			fWSUPrefix = "wsu";
			fWSUTimestampID = "";
			fWSUTimestampCreated = "";
			fWSUTimestampExpires = "";
			fWSUTimestampCreatedFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
			fWSUTimestampExpiresFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
			fWSUTimestampCreatedTimeZoneOffset = 0;
			fWSUTimestampExpiresTimeZoneOffset = 0;
			fSecurityTokenReferenceTokenType = "";
			fBinarySecurityTokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
			fExternalSign = false;
		}

		/// <summary>
		/// Overridden in descendant classes to store an instance of the SOAP processor in the class field.
		/// </summary>
		/// <param name="owner">The owner of this object.</param>
		protected virtual void dF(object owner)
		{
			if (owner is DQI)
				fProcessor = (DQI)owner;
		}

		/// <summary>
		/// Creates a new reference description with the current settings.
		/// </summary>
		protected DXT D()
		{
			DBz fiBaseLazy = (DBz)ene;
			DXT result = new DXT();
			result.Gm(ene.Gx());
			result.Gb(faz);
			// H of 2 gives aa_ 1 and H of 1 gives aa_ 3; any other H leaves aa_ at the default set
			// by the DXT constructor.
			if (fiBaseLazy.H == 2)
				result.aa_ = 1;
			else if (fiBaseLazy.H == 1)
				result.aa_ = 3;
			return result;
		}

		/// <summary>
		/// Creates the signature handler for the current signature type.
		/// </summary>
		/// <returns> The signature handler.</returns>
		protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler f()
		{
			DBz fiBaseLazy = (DBz)ene;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler result = null;
			// An H of 1 selects the WS-Security handler, and every other value selects the plain
			// SOAP handler. b() has already rejected H of 0 before this point, so 0 never reaches
			// here through b().
			if (fiBaseLazy.H == 1)
				result = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler(null);
			else
				result = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler(null);
			result.KeyName = fiBaseLazy.R;
			return result;
		}

		/// <summary>
		/// Overridden in descendant classes to return the XAdES processor to be used during XAdES processing.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner aI()
		{
			return null;
		}

		/// <summary>
		/// Overridden in descendant classes to call appropriate DoBeforeSign method.
		/// </summary>
		/// <param name="signer"> The signer the operation is called for.</param>
		protected virtual void dU(SBXMLSig.TElXMLSigner signer)
		{
		}

		/// <summary>
		/// Overridden in descendant classes to call appropriate DoPrepareSign method.
		/// </summary>
		/// <param name="signer"> The signer the operation is called for.</param>
		protected virtual void dB(SBXMLSig.TElXMLSigner signer)
		{
		}

		/// <summary>
		/// Overridden in descendant classes to call appropriate DoAfterSign method.
		/// </summary>
		/// <param name="signer"> The signer the operation is called for.</param>
		protected virtual void dj(SBXMLSig.TElXMLSigner signer)
		{
		}

		/// <summary>
		/// Overridden in descendant classes to call appropriate DoAfterCompleteSign method.
		/// </summary>
		/// <param name="signer"> The signer the operation is called for.</param>
		protected virtual void dv(SBXMLSig.TElXMLSigner signer)
		{
		}

		/// <summary>
		/// Signs the SOAP message.
		/// </summary>
		/// <param name="external">Prepares the signature template for external calculation of the signature instead of signing.</param>
		/// <param name="asyncMode">Starts an asynchronous signing.</param>
		/// <returns> Async state object if called in an asynchronous mode, NULL otherwise.</returns>
		protected SBDC.TElDCAsyncState b(bool external, bool asyncMode)
		{
			DQf fiBase = this;
			SBDC.TElDCAsyncState result = null;
			ekd = pW.ar();
			DBz fiBaseLazy = (DBz)ene;
			fiBaseLazy.Gi();
			fiBaseLazy.enx = pW.ar();
			fvd = null;
			fExternalSign = external;
			// H of 0 means no signature type was chosen, so the call fails before any handler is
			// created or added to the message.
			if (fiBaseLazy.H == 0)
				pW.R(1048578, "No signature type is specified");
			// The certificate and private key are checked only for a direct, synchronous signature
			// without l. External and async signing compute the signature elsewhere, and l selects
			// the HMAC key in fba instead of a certificate.
			if ((!fExternalSign) && (!asyncMode) && (!fiBaseLazy.l))
			{
				// The null checks run first so the next line never calls ms() on a missing
				// certificate.
				if ((emu == null) || (emu.ms() == null))
					pW.R(1048578, "No signing certificate is provided");
				if (!emu.ms().PrivateKeyExists)
					pW.R(1048581, "The certificate does not have an associated private key");
			}
			bool fiCommitVar0 = false;
			fiBase.e();
			try
			{
				SBXMLSOAP.TElXMLSOAPBaseSignatureHandler LocalHandler = fiBase.f();
				fvd = LocalHandler;
				try
				{
					fvc.AddSignature(LocalHandler, true);
					LocalHandler.OnPrepareSignature += this.HandlePrepareSignature;
					LocalHandler.OnBeforeSign += this.HandleBeforeSign;
					LocalHandler.OnAfterSign += this.HandleAfterSign;
					int index;
					if (LocalHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
					{
						// A negative or out-of-range index is not an error. It simply leaves
						// SecurityHeader unset, and a new header is then created below.
						if ((fSecurityHeaderIndex >= 0) && (fSecurityHeaderIndex < fvc.SecurityHeaderCount))
							(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader = fvc.get_SecurityHeaders(fSecurityHeaderIndex);
						if ((LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader == null)
						{
							index = fvc.AddSecurityHeader();
							(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader = fvc.get_SecurityHeaders(index);
							// The new header carries the default wsse binding. For any other
							// prefix, that declaration is removed and the WSS secext namespace is
							// rebound to the configured prefix, so the header uses a single
							// prefix.
							if (!SBStrUtils.__Global.StringEquals(fWSSEPrefix, "wsse"))
							{
								(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement.RemoveAttributeNS("", "xmlns:wsse");
								SBXMLUtils.__Global.AddPrefixes((LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement, DXz.Gi(fWSSEPrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
							}
						}
						// An empty setting leaves the header's mustUnderstand value as the library
						// produced it.
						if (!pW.J(fSecurityHeaderMustUnderstand))
							(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.HeaderBlock.MustUnderstand = fSecurityHeaderMustUnderstand;
					}
					// A wsu:Timestamp is added only for WS-Security signatures, and only when at
					// least one of Created or Expires is set. Created and Expires are each added
					// independently, so setting just one produces a timestamp with only that
					// child.
					if ((LocalHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) && ((!pW.J(fWSUTimestampCreated)) || (!pW.J(fWSUTimestampExpires))))
					{
						SBXMLWSSCore.TElXMLWSUTimestamp timestamp = new SBXMLWSSCore.TElXMLWSUTimestamp();
						try
						{
							(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.AddToken(timestamp);
							SBXMLUtils.__Global.AddPrefixes(timestamp.XMLElement, DXz.Gi(fWSUPrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
							timestamp.ID = fWSUTimestampID;
							if (!pW.J(fWSUTimestampCreated))
							{
								timestamp.CreateCreated();
								try
								{
									// The setting is first read as a date and formatted with the
									// chosen format and offset. If it cannot be parsed, the catch
									// below writes the string into the element exactly as given.
									timestamp.Created.Value = SBXMLUtils.__Global.DateTimeToXMLString(pW.c(fWSUTimestampCreated), fWSUTimestampCreatedFormat, fWSUTimestampCreatedTimeZoneOffset);
								}
								catch (Exception)
								{
									timestamp.Created.Value = fWSUTimestampCreated;
								}
							}
							if (!pW.J(fWSUTimestampExpires))
							{
								timestamp.CreateExpires();
								try
								{
									timestamp.Expires.Value = SBXMLUtils.__Global.DateTimeToXMLString(pW.c(fWSUTimestampExpires), fWSUTimestampExpiresFormat, fWSUTimestampExpiresTimeZoneOffset);
								}
								catch (Exception)
								{
									timestamp.Expires.Value = fWSUTimestampExpires;
								}
							}
						}
						catch (Exception)
						{
							// The timestamp is released if anything fails after it was created,
							// and the exception is then rethrown unchanged.
							object disposable = timestamp;
							pW.e(ref disposable);
							throw;
						}
					}
					// When the caller added references, only those are signed. Otherwise the whole
					// SOAP Body is signed, with a digest method derived from the hash algorithm
					// Gx().
					if (fcf.get_Count() > 0)
					{
						string WSUNS;
						// The wsu namespace passed to DXz.h depends on the signature type. An H of
						// 1 uses the WSS utility namespace, and all other types use the SOAP-SEC
						// namespace.
						if (fiBaseLazy.H == 1)
							WSUNS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
						else
							WSUNS = "http://schemas.xmlsoap.org/soap/security/2000-12";
						// This temporarily binds the prefix soap_cur_ver to the envelope's actual
						// namespace so that XPath references can use it. The finally block removes
						// the last entry, which only works if nothing else is added to fce between
						// these two points.
						fce.N(new DXY("soap_cur_ver", fvc.Envelope.NamespaceURI));
						try
						{
							DXz.h(fcf, LocalHandler.References, fby, pW.ar(), fce, "", WSUNS, "");
						}
						finally
						{
							fce.RemoveAt(fce.get_Count() - 1);
						}
					}
					else
					{
						index = LocalHandler.AddReference(fvc.Envelope.Body, true);
						LocalHandler.References[index].DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(fiBaseLazy.Gx()));
					}
					fiBase.u(true);
					// The handler is given ownership of the XAdES processor returned by aI(). The
					// base aI() returns null.
					LocalHandler.OwnXAdESProcessor = true;
					LocalHandler.XAdESProcessor = fiBase.aI();
					fiBase.k(0, ejx + ".BeforeSign.SignatureHandler", LocalHandler);
					try
					{
						if (asyncMode)
						{
							// asmPKCS1 is the only supported method. Any value other than 0 from
							// DJ() raises an error before the request is built.
							SBDC.TSBDCAsyncSignMethod asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							if (emy.DJ() == 0)
								asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
							else
								pW.R(1048578, "Unsupported async sign method");
							SBDCSec.TElDCClientPSKRequestSignatureHandler dcpskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
							SBDCSec.TElDCParameters dcParams = new SBDCSec.TElDCParameters();
							try
							{
								string tempCast0 = emy.q;
								if (((tempCast0 != null) ? tempCast0.Length : 0) > 0)
									dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(emy.q), 0);
								dcpskHandler.KeyID = emy.H();
								dcpskHandler.KeySecret = emy.z();
								dcParams.AsyncSignMethod = asyncMethod;
								dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
								dcParams.SecurityParameters.SignatureHandler = dcpskHandler;
								dcParams.SecurityParameters.UseAuthenticatedRequests = true;
								dcParams.SecurityParameters.HashAlgorithm = emy.eyc;
								dcParams.PublicKeyAlgorithm = emy.eyd;
								dcParams.DocumentID = emy.Df();
								if (fiBaseLazy.H == 1)
								{
									if (fiBase.fBinarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
									{
										// With the default token type, a single certificate is
										// embedded as an X509v3 token and a chain is embedded as a
										// PKCS7 token. An explicit BinarySecurityTokenType
										// overrides this choice.
										if (emx.Count == 1)
											result = (LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(dcParams, emx[0], fEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, fiBaseLazy.W, SBStrUtils.__Global.StrToUTF8(emy.DD()));
										else
											result = (LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(dcParams, emx, fEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, fiBaseLazy.W, SBStrUtils.__Global.StrToUTF8(emy.DD()));
									}
									else
										result = (LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(dcParams, emx, fEmbedCertificateMethod, fiBase.fBinarySecurityTokenType, fiBaseLazy.W, SBStrUtils.__Global.StrToUTF8(emy.DD()));
								}
								else
									result = (LocalHandler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).InitiateAsyncSign(dcParams, emx, fiBase.r, fch, fci, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							}
							finally
							{
								// Both DC objects are released whether or not InitiateAsyncSign
								// succeeds. The returned async state must not depend on them
								// afterwards.
								object disposable = dcParams;
								pW.e(ref disposable);
								disposable = dcpskHandler;
								pW.e(ref disposable);
							}
						}
						else if (fiBaseLazy.H == 1)
						{
							if (fiBaseLazy.l)
							{
								SBXMLSec.TElXMLKeyInfoHMACData keyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
								// keyData receives its own copy of fba, so releasing keyData in
								// the finally block does not touch the stored key.
								keyData.Key.Key = SBBufferUtils.__Global.CloneArray(fba);
								try
								{
									(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(keyData, 3, false);
								}
								finally
								{
									object disposable = keyData;
									pW.e(ref disposable);
								}
							}
							else if (fiBase.fBinarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
							{
								if (emx.Count == 1)
									(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(emx[0], fEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, fiBaseLazy.W);
								else
									(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(emx, fEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, fiBaseLazy.W);
							}
							else
								(LocalHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(emx, fEmbedCertificateMethod, fiBase.fBinarySecurityTokenType, fiBaseLazy.W);
						}
						else
							(LocalHandler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).Sign(emx, fiBase.r, fch, fci);
					}
					catch (Exception en)
					{
						// Any failure during signing is reported through lm.b with this message
						// rather than propagating as the raw exception.
						lm.b(en, "Failed to sign the message");
					}
				}
				finally
				{
					((cm)fiBase).m();
				}
				// When fbz is greater than 1, dg is called with the index of the handler just
				// added, which is always the last one.
				if (fbz > 1)
					fiBase.dg(fvc.SignatureHandlerCount - 1);
				// The commit flag becomes true only when every step above finished. dl therefore
				// receives false whenever an exception left the try block.
				fiCommitVar0 = true;
			}
			finally
			{
				fiBase.dl(fiCommitVar0);
			}
			return result;
		}

		protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
		{
			// fck formats the text first. The result is then split into lines so that FormatText
			// handlers can edit individual lines before they are joined back together.
			fck.k(ref text, textType, level, path);
			string[] lines = pW.Wi(text);
			G(lines, textType, level, path);
			text = pW.Wu(lines);
		}

		protected void HandleFormatElement(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startTagWhitespace, ref string endTagWhitespace)
		{
			// Level 1 with the local name Signature is the signature element itself. Custom
			// attributes and prepended XML are applied only there.
			if ((level == 1) && (element.LocalName == "Signature"))
			{
				if (!pW.J(fcj))
					DXz.Q(element, fcj);
				if (!pW.J(fPrependCustomXML) && (fck.w() is SBXMLCore.TElXMLDOMElement))
				{
					SBXMLCore.TElXMLDOMNodeList nodeList = SBXMLUtils.__Global.ParseNodeListFromXMLString(fPrependCustomXML, element.OwnerDocument);
					if (nodeList != null)
					{
						// If the current parent ends with a whitespace-only text node, the custom
						// nodes are inserted before it, so the trailing indentation stays last.
						// Otherwise they are appended to the end.
						if (((fck.w().LastChild != null) && (fck.w().LastChild.NodeType == 3)) && (pW.J(pW.D(fck.w().LastChild.NodeValue))))
						{
							SBXMLCore.TElXMLDOMNode tempNode = nodeList.GetFirstNode();
							while (tempNode != null)
							{
								// Each node is cloned because the parsed list belongs to a
								// separate parse. The original nodes are not moved.
								fck.w().InsertBefore(tempNode.CloneNode(true), fck.w().LastChild);
								tempNode = nodeList.GetNextNode(tempNode);
							}
						}
						else
						{
							SBXMLCore.TElXMLDOMNode tempNode = nodeList.GetFirstNode();
							while (tempNode != null)
							{
								fck.w().AppendChild(tempNode.CloneNode(true));
								tempNode = nodeList.GetNextNode(tempNode);
							}
						}
					}
				}
			}
			fck.G(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
			string[] startParts = pW.Wi(startTagWhitespace);
			string[] endParts = pW.Wi(endTagWhitespace);
			u(startParts, endParts, level, path, DXz.Ga(element));
			startTagWhitespace = pW.Wu(startParts);
			endTagWhitespace = pW.Wu(endParts);
			// The start-tag whitespace is mirrored into the parent only at level 1, when it is
			// non-empty and fck.V(true) holds. It goes before a trailing whitespace node if one
			// exists. Otherwise it is appended together with a newline and the fck.m(0)
			// indentation.
			if (((level == 1) && ((startTagWhitespace ?? "").Length > 0)) && (fck.V(true) && (fck.w() is SBXMLCore.TElXMLDOMElement)))
			{
				if (((fck.w().LastChild != null) && (fck.w().LastChild.NodeType == 3)) && (pW.J(pW.D(fck.w().LastChild.NodeValue))))
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, fck.w() as SBXMLCore.TElXMLDOMElement, fck.w().LastChild);
				else
				{
					SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, fck.w() as SBXMLCore.TElXMLDOMElement);
					SBXMLUtils.__Global.AddTextToXMLElement("\n" + fck.m(0), fck.w() as SBXMLCore.TElXMLDOMElement);
				}
			}
		}

		protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner signer)
		{
			DQf fiBase = this;
			// fExternalSign is passed through so that A can set up the signer for either external
			// or direct signing.
			fiBase.A(signer, fExternalSign);
			signer.OnFormatText += this.HandleFormatText;
			signer.OnFormatElement += this.HandleFormatElement;
			// Every signer created by the handler gets these formatting and reference-resolution
			// callbacks before dB lets descendant classes adjust it.
			signer.OnResolveReference += this.x;
			dB(signer);
		}

		protected void HandleBeforeSign(object sender, SBXMLSig.TElXMLSigner signer)
		{
			DQf fiBase = this;
			DBz fiBaseLazy = (DBz)ene;
			dU(signer);
			fiBase.G(signer);
			// Only the first SecurityTokenReference in KeyInfo receives the ID. Any later ones are
			// left unchanged.
			if (!pW.J(fiBaseLazy.fvb))
			{
				int count = signer.Signature.KeyInfo.Count;
				for (int index = 0; index < count; index++)
				{
					if (signer.Signature.KeyInfo[index] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
					{
						(signer.Signature.KeyInfo[index] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).ID = fiBaseLazy.fvb;
						break;
					}
				}
			}
			// The same first-match rule applies to the token type. An empty setting leaves the
			// library's default TokenType in place.
			if (!pW.J(fSecurityTokenReferenceTokenType))
			{
				int count = signer.Signature.KeyInfo.Count;
				for (int index = 0; index < count; index++)
				{
					if (signer.Signature.KeyInfo[index] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
					{
						(signer.Signature.KeyInfo[index] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).TokenType = fSecurityTokenReferenceTokenType;
						break;
					}
				}
			}
			SBXMLCore.TElXMLDOMNode xmlNode = null;
			// xmlNode stays null when the handler has no security header or is of neither handler
			// type. fck.rn receives that null as is.
			if (fvd is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
			{
				if ((fvd as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader != null)
					xmlNode = (fvd as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement;
			}
			else if (fvd is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)
			{
				xmlNode = fvc.Envelope.Header.XMLElement;
				if (xmlNode != null)
				{
					xmlNode = xmlNode.LastChild;
					// The search walks backwards from the last header child so that the most
					// recent SOAP-SEC Signature element is found. It ends at null when there is
					// none.
					while (xmlNode != null)
					{
						if (((xmlNode.NodeType == 1) && (xmlNode.LocalName == "Signature")) && (xmlNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
							break;
						xmlNode = xmlNode.PreviousSibling;
					}
				}
			}
			fck.rn(xmlNode, null);
			dj(signer);
		}

		protected void HandleAfterSign(object sender, SBXMLSig.TElXMLSigner signer)
		{
			dv(signer);
		}

		/// <summary>
		/// Fires the ResolveReference event.
		/// </summary>
		/// <param name="index">Reference index</param>
		/// <param name="uri">Reference destination</param>
		protected override void rZ(int index, string uri)
		{
			// The event goes to the owning component when ejw is set, and otherwise to the SOAP
			// processor. It is dropped if neither exists. The methods below follow the same rule.
			if (ejw != null)
				(ejw as DQD).FireResolveReference(index, uri);
			else if (fProcessor != null)
				fProcessor.FireResolveReference(index, uri);
		}

		/// <summary>
		/// Fires the ExternalSign event.
		/// </summary>
		protected override void h(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (ejw != null)
				(ejw as DQX).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
			else if (fProcessor != null)
				fProcessor.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}

		/// <summary>
		/// Fires the FormatText event.
		/// </summary>
		protected virtual void G(string[] text, int textType, int level, string path)
		{
			if (ejw != null)
				(ejw as DQX).FireFormatText(text, textType, level, path);
			else if (fProcessor != null)
				fProcessor.FireFormatText(text, textType, level, path);
		}

		/// <summary>
		/// Fires the FormatElement event.
		/// </summary>
		protected virtual void u(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements)
		{
			if (ejw != null)
				(ejw as DQX).FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
			else if (fProcessor != null)
				fProcessor.FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
		}

		/// <summary>
		/// Fires the Notification event.
		/// </summary>
		/// <param name="eventId">Notification type</param>
		/// <param name="eventParam">Notification details</param>
		protected override void rl(string eventId, string eventParam)
		{
			if (ejw != null)
				ejw.FireNotification(eventId, eventParam);
			else if (fProcessor != null)
				fProcessor.FireNotification(eventId, eventParam);
		}

		/// <summary>
		/// Fires the Error event.
		/// </summary>
		/// <param name="errorCode">Error encountered</param>
		/// <param name="description">Error description</param>
		protected override void rg(int errorCode, string description)
		{
			if (ejw != null)
				ejw.FireError(errorCode, description);
			else if (fProcessor != null)
				fProcessor.FireError(errorCode, description);
		}

		#region Method Implementations

		/// <summary>
		/// When to embed the certificate
		///This property defines how (if at all) the signer should include the certificate in the produced SOAP message.
		/// </summary>
		/// <returns> Value of the property.</returns>
		public int Q()
		{
			// These ordinals are the public property values. Any unrecognized enum value is
			// reported as 1, InBinarySecurityToken, which is also the reset default.
			switch (fEmbedCertificateMethod)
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

		/// <summary>
		/// When to embed the certificate
		///This property defines how (if at all) the signer should include the certificate in the produced SOAP message.
		/// </summary>
		/// <param name="value">Value to be set to the property.</param>
		public void G([pV("WSSEmbedCertificateMethod")] int value)
		{
			switch (value)
			{
				case 0:
					fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature;
					break;
				case 1:
					fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
					break;
				case 2:
					fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
					break;
				case 3:
					fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
					break;
				case 4:
					fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None;
					break;
				// Out-of-range values are not rejected. They fall back to InBinarySecurityToken.
				default:
					fEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
					break;
			}
		}

		/// <summary>
		/// Index of the security header to sign into.
		/// </summary>
		/// <returns> Value of the property.</returns>
		public int V()
		{
			return fSecurityHeaderIndex;
		}

		/// <summary>
		/// Index of the security header to sign into.
		/// </summary>
		/// <param name="value">Value to be set to the property.</param>
		public void u(int value)
		{
			fSecurityHeaderIndex = value;
		}

		/// <summary>
		/// Signature type
		///This property specifies the types of the produced signature.
		/// </summary>
		/// <returns> Value of the property.</returns>
		public int S()
		{
			return ((DBz)ene).b;
		}

		/// <summary>
		/// Signature type
		///This property specifies the types of the produced signature.
		/// </summary>
		/// <param name="value">Value to be set to the property.</param>
		public void L([pV("SOAPSignatureType")] int value)
		{
			((DBz)ene).b = value;
		}

		/// <summary>
		/// The XML canonicalization method
		///This property specifies the methods to be used to canonicalize the XML data while signing.
		/// </summary>
		/// <returns> Value of the property.</returns>
		public int u()
		{
			return ((DBz)ene).h;
		}

		/// <summary>
		/// The XML canonicalization method
		///This property specifies the methods to be used to canonicalize the XML data while signing.
		/// </summary>
		/// <param name="value">Value to be set to the property.</param>
		public void K([pV("XMLCanonicalizationMethod")] int value)
		{
			((DBz)ene).h = value;
		}

		/// <summary>
		/// The hash algorithm used for the signature and its references.
		/// </summary>
		/// <returns> Value of the property.</returns>
		public string m()
		{
			return ene.Gx();
		}

		/// <summary>
		/// The hash algorithm used for the signature and its references.
		/// </summary>
		/// <param name="value">Value to be set to the property.</param>
		public void i(string value)
		{
			ene.x(value);
		}

		/// <summary>
		/// Returns the value of a configuration setting.
		/// </summary>
		/// <param name="name">Name of the setting to retrieve.</param>
		/// <returns> Value of the corresponding setting.</returns>
		protected override string rp(string name)
		{
			// Setting names are matched by pW.x, and any name not listed here is handled by the
			// base class.
			if (pW.x(name, "PrependCustomXML"))
				return yn().yB(fPrependCustomXML);
			else if (pW.x(name, "SecurityHeaderMustUnderstand"))
				return yn().yB(fSecurityHeaderMustUnderstand);
			else if (pW.x(name, "WSSEPrefix"))
				return yn().yB(fWSSEPrefix);
			else if (pW.x(name, "WSUPrefix"))
				return yn().yB(fWSUPrefix);
			else if (pW.x(name, "WSUTimestampID"))
				return yn().yB(fWSUTimestampID);
			else if (pW.x(name, "WSUTimestampCreated"))
				return yn().yB(fWSUTimestampCreated);
			else if (pW.x(name, "WSUTimestampExpires"))
				return yn().yB(fWSUTimestampExpires);
			else if (pW.x(name, "WSUTimestampCreatedFormat"))
				return yn().yB(SBXMLUtils.__Global.DateTimeFormatToString(fWSUTimestampCreatedFormat));
			else if (pW.x(name, "WSUTimestampExpiresFormat"))
				return yn().yB(SBXMLUtils.__Global.DateTimeFormatToString(fWSUTimestampExpiresFormat));
			else if (pW.x(name, "WSUTimestampCreatedTimeZoneOffset"))
				return yn().yB((long) fWSUTimestampCreatedTimeZoneOffset);
			else if (pW.x(name, "WSUTimestampExpiresTimeZoneOffset"))
				return yn().yB((long) fWSUTimestampExpiresTimeZoneOffset);
			else if (pW.x(name, "SecurityTokenReferenceTokenType"))
				return yn().yB(fSecurityTokenReferenceTokenType);
			else if (pW.x(name, "BinarySecurityTokenType"))
				return yn().yB(TokenTypeToString(fBinarySecurityTokenType));
			else if (pW.x(name, "SecurityHeaderIndex"))
				return yn().yB((long) fSecurityHeaderIndex);
			else
				return base.rp(name);
		}

		/// <summary>
		/// Sets the value of a configuration setting.
		/// </summary>
		/// <param name="name">Name of the setting to set.</param>
		/// <param name="value">Value to be set to the corresponding setting.</param>
		protected override void M(string name, string value)
		{
			if (pW.x(name, "PrependCustomXML"))
				fPrependCustomXML = yn().G(value);
			else if (pW.x(name, "SecurityHeaderMustUnderstand"))
				fSecurityHeaderMustUnderstand = yn().G(value);
			else if (pW.x(name, "WSSEPrefix"))
				fWSSEPrefix = yn().G(value);
			else if (pW.x(name, "WSUPrefix"))
				fWSUPrefix = yn().G(value);
			else if (pW.x(name, "WSUTimestampID"))
				fWSUTimestampID = yn().G(value);
			else if (pW.x(name, "WSUTimestampCreated"))
				fWSUTimestampCreated = yn().G(value);
			else if (pW.x(name, "WSUTimestampExpires"))
				fWSUTimestampExpires = yn().G(value);
			else if (pW.x(name, "WSUTimestampCreatedFormat"))
				fWSUTimestampCreatedFormat = ParseDateTimeFormat(yn().G(value));
			else if (pW.x(name, "WSUTimestampExpiresFormat"))
				fWSUTimestampExpiresFormat = ParseDateTimeFormat(yn().G(value));
			else if (pW.x(name, "WSUTimestampCreatedTimeZoneOffset"))
				fWSUTimestampCreatedTimeZoneOffset = yn().t(value);
			else if (pW.x(name, "WSUTimestampExpiresTimeZoneOffset"))
				fWSUTimestampExpiresTimeZoneOffset = yn().t(value);
			else if (pW.x(name, "SecurityTokenReferenceTokenType"))
				fSecurityTokenReferenceTokenType = TokenTypeNameToURI(yn().G(value));
			else if (pW.x(name, "BinarySecurityTokenType"))
				fBinarySecurityTokenType = ParseTokenType(yn().G(value));
			else if (pW.x(name, "SecurityHeaderIndex"))
				fSecurityHeaderIndex = yn().t(value);
			else
				base.M(name, value);
		}

		/// <summary>
		/// Called by AbortAwareObject.Abort to reset aborted object state to "not doing anything", same as before it was ever activated.
		/// </summary>
		protected override void yk()
		{
			// The base state is cleared first, then this class's settings are restored to the same
			// defaults the constructor sets.
			DQf fiBase = this;
			base.yk();
			fiBase.ResetSettings();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DQf"/> class.
		/// </summary>
		/// <param name="owner">An object that represents the parent (owner) of this object.</param>
		/// <param name="processor">Usually, a SOAP processor object.</param>
		public DQf(object owner, object processor) : base(owner, processor)
		{
			DQf fiBase = this;
			// dF must run before ResetSettings so that fProcessor is already set when event
			// forwarding can start.
			dF(owner);
			ejx = "SOAPSigner";
			fiBase.ResetSettings();
		}

		/// <summary>
		/// Resets the component to default state.
		/// </summary>
		public override void ys()
		{
			base.ys();
		}

		/// <summary>
		/// Adds a part of the SOAP message to the list of signed references.
		/// </summary>
		/// <param name="xpath">XPath expression to the referenced element. The standard namespace prefix "soap_cur_ver" can be used; it is always bound to the actual SOAP Envelope namespace of the message.</param>
		/// <param name="xpointer">XPointer expression to the element within the referenced XML element. Leave empty if referencing the entire element.</param>
		/// <param name="envelopedSignature">Whether the reference covers an enveloped signature.</param>
		/// <returns> A zero-based index of the reference added.</returns>
		[pf("AddReference")]
		public int b(string xpath, string xpointer, bool envelopedSignature)
		{
			DQf fiBase = this;
			DXT newRef = fiBase.D();
			newRef.GE(xpath);
			newRef.GO(xpointer);
			newRef.Gz(envelopedSignature);
			// The reference takes a snapshot of the current hash algorithm and type settings at
			// the time it is added. Changing those settings later does not affect references
			// already in the list.
			return fcf.N(newRef);
		}

		/// <summary>
		/// Adds an external reference to the list of signed references.
		/// </summary>
		/// <param name="uri">Reference URI. Required.</param>
		/// <param name="data">Referenced data</param>
		/// <returns> A zero-based index of the reference added.</returns>
		[pf("AddDataReference")]
		public int e(string uri, byte[] data)
		{
			DBz fiBaseLazy = (DBz)ene;
			DXT newRef = new DXT();
			// Data references use eny as their hash algorithm, not Gx(), and carry the URI and
			// bytes instead of an XPath.
			newRef.Gm(fiBaseLazy.eny);
			newRef.Gd(uri);
			newRef.Gw(data);
			return fcf.N(newRef);
		}

		/// <summary>
		/// Adds a body reference to the list of signed references.
		/// </summary>
		/// <param name="xpointer">XPointer expression to the element within the body. Leave empty if referencing the entire body.</param>
		/// <param name="envelopedSignature">Whether the reference covers an enveloped signature.</param>
		/// <returns> A zero-based index of the reference added.</returns>
		[pf("AddBodyReference")]
		public int N(string xpointer, bool envelopedSignature)
		{
			DQf fiBase = this;
			// soap_cur_ver is bound to the message's envelope namespace during signing, so this
			// path works for any SOAP version.
			return fiBase.b("/soap_cur_ver:Envelope/soap_cur_ver:Body", xpointer, envelopedSignature);
		}

		/// <summary>
		/// Performs the signature.
		/// </summary>
		[pf("Sign")]
		public void Y()
		{
			DQf fiBase = this;
			try
			{
				fiBase.b(false, false);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception en)
			{
				lm.b(en, "Failed to sign data");
			}
		}

		/// <summary>
		/// Prepares the signature for external signing.
		/// </summary>
		[pf("SignExternal")]
		public void o()
		{
			DQf fiBase = this;
			try
			{
				fiBase.b(true, false);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception en)
			{
				lm.b(en, "Failed to sign data");
			}
		}

		/// <summary>
		/// Performs the initial stage of the signature.
		/// </summary>
		/// <returns> Serialized async state.</returns>
		[pf("SignAsyncBegin")]
		public string c()
		{
			DQf fiBase = this;
			string result = default(string);
			try
			{
				SBDC.TElDCAsyncState State = null;
				try
				{
					State = fiBase.b(false, true);
					System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
					try
					{
						// A DI() of 4 selects JSON encoding for the saved state, and any other
						// value selects XML. SignAsyncEnd and ExtractAsyncData decode with the
						// same test, so DI() must not change between the two steps.
						if (emy.DI() == 4)
							State.SaveToStream(memoryStream, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							State.SaveToStream(memoryStream, SBDCXMLEnc.__Global.DCXMLEncoding());
						// The serialized state is returned as a UTF-8 string.
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(memoryStream));
					}
					finally
					{
						object disposable = memoryStream;
						pW.e(ref disposable);
					}
				}
				finally
				{
					// The state is released even if serialization fails. The caller only ever
					// receives the string form.
					object disposable = State;
					pW.e(ref disposable);
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception en)
			{
				lm.b(en, "Failed to sign data");
			}
			return result;
		}

		/// <summary>
		/// Completes the asynchronous signing. This method is to be used together with SignAsyncBegin.
		/// </summary>
		/// <param name="asyncReply">Serialized async state.</param>
		[pf("SignAsyncEnd")]
		public void t(string asyncReply)
		{
			DQf fiBase = this;
			try
			{
				bool fiCommitVar0 = false;
				fiBase.e();
				try
				{
					// Completion needs the signature that SignAsyncBegin left in the message, and
					// it always uses the last handler, index SignatureHandlerCount - 1.
					if (fvc.SignatureHandlerCount <= 0)
						pW.R(33554435, "No signature found to complete the asynchronous signing");
					// Df() must match the document ID sent in SignAsyncBegin for the state to be
					// used.
					SBDC.TElDCAsyncState State = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4);
					try
					{
						try
						{
							SBXMLSOAP.TElXMLSOAPCustomSignatureHandler signHandler = fvc[fvc.SignatureHandlerCount - 1];
							fiBase.k(0, ejx + ".BeforeCompleteAsyncSign.SignatureHandler", signHandler);
							if (signHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
							{
								SBXMLSOAP.TElXMLSOAPBaseSignatureHandler sbHandler = signHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
								// The XAdES processor must be attached again because it is not
								// restored from the async state.
								sbHandler.OwnXAdESProcessor = true;
								sbHandler.XAdESProcessor = this.aI();
							}
							fvc.CompleteAsyncSign(signHandler, State);
						}
						catch (Exception en)
						{
							lm.b(en, "Failed to sign the message");
						}
					}
					finally
					{
						object disposable = State;
						pW.e(ref disposable);
						((cm)fiBase).m();
					}
					fiCommitVar0 = true;
				}
				finally
				{
					fiBase.dl(fiCommitVar0);
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception en)
			{
				lm.b(en, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts additional data that was stored with the async state.
		/// </summary>
		/// <param name="asyncReply">Serialized async state.</param>
		/// <returns> The extracted data.</returns>
		[pf("ExtractAsyncData")]
		public string f(string asyncReply)
		{
			DQf fiBase = this;
			string result = default(string);
			try
			{
				SBDC.TElDCAsyncState State = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4);
				try
				{
					fiBase.k(0, ejx + ".BeforeExtractAsyncData.AsyncState", State);
					byte[] Buffer = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(State);
					result = SBStrUtils.__Global.UTF8ToStr(Buffer);
				}
				finally
				{
					object disposable = State;
					pW.e(ref disposable);
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception en)
			{
				lm.b(en, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// When to embed the certificate.
		/// This property defines how (if at all) the signer should include the certificate in the produced SOAP message.
		/// </summary>
		[pV("WSSEmbedCertificateMethod")]
		public int af_
		{
			get
			{
				DQf fiBase = this;
				return fiBase.Q();
			}

			set
			{
				DQf fiBase = this;
				fiBase.G(value);
			}
		}
		
		#endregion
		public override pu.wy yn()
		{
			return aB.y;
		}

		/// <summary>
		/// Converts an SBXMLWSSCore.TSBXMLWSSETokenType value to its string representation for use in the properties declaration.
		/// </summary>
		private string TokenTypeToString(SBXMLWSSCore.TSBXMLWSSETokenType tokenType)
		{
			if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)
				return "X509v3";
			else if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)
				return "X509PKIPathv1";
			else if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)
				return "PKCS7";
			else
				return "Default";
		}

		/// <summary>
		/// Converts a string representation of the SBXMLWSSCore.TSBXMLWSSETokenType type to the actual type.
		/// </summary>
		private SBXMLWSSCore.TSBXMLWSSETokenType ParseTokenType(string value)
		{
			SBXMLWSSCore.TSBXMLWSSETokenType result;
			// Each token type is accepted either by its short name or by its full URI. Empty and
			// "Default" both mean Unknown.
			if (pW.x(value, "X509v3") || (value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)))
				result = SBXMLWSSCore.TSBXMLWSSETokenType.X509v3;
			else if (pW.x(value, "X509PKIPathv1") || (value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)))
				result = SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1;
			else if (pW.x(value, "PKCS7") || (value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)))
				result = SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7;
			else if ((pW.x(value, "Default")) || (pW.J(value)))
				result = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
			else
			{
				// The result is assigned before pW.R so that the variable is definitely set. The
				// invalid value is reported, not stored.
				result = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
				pW.R(1048580, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// Converts a token type name to its URI; other values are returned as they are.
		/// </summary>
		private string TokenTypeNameToURI(string value)
		{
			if (pW.x(value, "X509v3"))
				return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3);
			else if (pW.x(value, "X509PKIPathv1"))
				return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1);
			else if (pW.x(value, "PKCS7"))
				return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7);
			else
				return value;
		}

		/// <summary>
		/// Converts a string representation of the TSBXMLDateTimeFormat type to the actual type.
		/// </summary>
		private SBXMLUtils.TSBXMLDateTimeFormat ParseDateTimeFormat(string value)
		{
			SBXMLUtils.TSBXMLDateTimeFormat result;
			// Only these exact patterns are accepted. The default format after a reset is the ".s"
			// pattern, xdfDateTimeWithSecondFraction.
			if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mm:ss.sssTZD"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mm:ss.sTZD"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DD"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mmTZD"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
			else if (SBStrUtils.__Global.StringEquals(value, "YYYY-MM-DDThh:mm:ssTZD"))
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
			else
			{
				result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
				pW.R(1048580, "Invalid value");
			}
			return result;
		}

		#endregion Methods

		public class aB : DQa.aT
		{
			#region Fields

			/// <summary>
			/// This is a single shared descriptor instance, created by the static constructor and
			/// returned by yn().
			/// </summary>
			internal static readonly DQf.aB y;

			#endregion Fields

			#region Constructors

			public aB()
			{
			}

			#endregion Constructors

			#region Methods

			public override Type yZ()
			{
				return typeof(DQf);
			}
			static aB()
			{
				y = new DQf.aB();
			}

			public override object W(object owner, object processor)
			{
				// Each call creates a new DQf with the given owner and processor.
				return new DQf(owner, processor);
			}

			#endregion Methods
		}
	}
}
