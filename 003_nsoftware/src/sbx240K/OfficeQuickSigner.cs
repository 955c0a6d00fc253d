/*
 * Signs an office document held in C, choosing a signature handler by document kind: binary
 * (CryptoAPI or XML), OpenXML, OpenXPS or OpenDocument. Sign, SignExternal and SignAsyncBegin all
 * go through SignInternal, which configures the handler from the Atl object cast from eff and
 * fires named hooks before and after signing. SignAsyncBegin turns the returned async state into a
 * JSON or XML string, and SignAsyncEnd parses such a reply and completes the last signature
 * handler of C. The externalSigning field is set on each call and later read by
 * HandlePrepareSignature to decide whether hashes are routed to OnRemoteSign. Events go to eca
 * when it is set, and otherwise to quickSignerOwner.
 */
using System;
using System.IO;

namespace sbx240k
{
	[ComponentClass("OfficeQuickSigner", 4359, "")]
	public class OfficeQuickSigner : Atz
	{
		/// <summary>
		/// Fallback receiver for forwarded events when eca is null; AssignOwner sets it only if the
		/// owner is an Arp.
		/// </summary>
		protected Arp quickSignerOwner;
		/// <summary>
		/// Copied from SignInternal's externalSign argument on every call and read by
		/// HandlePrepareSignature, which the XML-based handlers raise during signing.
		/// </summary>
		protected bool externalSigning;

		#region Свойства

		/// <summary>
		/// Called from the constructor through virtual dispatch, so an override such as
		/// OfficeSigner's runs before the subclass constructor body.
		/// </summary>
		protected virtual void AssignOwner(object owner)
		{
			if (owner is Arp) quickSignerOwner = (Arp)owner;
		}

		/// <summary>
		/// Reads field r, which SignInternal tests for binary documents: 1 selects the CryptoAPI
		/// handler, and any other value selects the binary XML handler.
		/// </summary>
		public int GetSignatureType()
		{
			return ((Atl)(object)eff).r;
		}

		public void SetSignatureType(int value)
		{
			((Atl)(object)eff).r = value;
		}

		public string GetHashAlgorithm()
		{
			return ((oo)((Atl)(object)eff)).XS();
		}

		public void SetHashAlgorithm(string value)
		{
			((Atl)(object)eff).BE(value);
		}

		public bool GetSignDocument()
		{
			return ((Atl)(object)eff).XM();
		}

		public void SetSignDocument(bool value)
		{
			((Atl)(object)eff).Qd(value);
		}

		/// <summary>
		/// Xo is what the OpenXPS branch of SignInternal checks before AddSignatureOrigin; the
		/// other formats do not read it.
		/// </summary>
		public bool GetSignSignatureOrigin()
		{
			return ((Atl)(object)eff).Xo();
		}

		public void SetSignSignatureOrigin(bool value)
		{
			((Atl)(object)eff).QC(value);
		}

		/// <summary>
		/// XS is what the OpenXPS branch checks before AddCoreProperties, while the OpenXML branch
		/// reads field g instead.
		/// </summary>
		public bool GetSignCoreProperties()
		{
			return ((Atl)(object)eff).XS();
		}

		public void SetSignCoreProperties(bool value)
		{
			((Atl)(object)eff).Qj(value);
		}
		#endregion

		#region Методы

		/// <summary>
		/// Shared engine of Sign (false, false), SignExternal (true, false) and SignAsyncBegin
		/// (false, true). asyncState is assigned only in the async paths, so synchronous runs
		/// return null.
		/// </summary>
		protected SBDC.TElDCAsyncState SignInternal(bool externalSign, bool asyncSign)
		{
			OfficeQuickSigner self = this;

			SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler openXmlHandler = null;
			SBDC.TElDCAsyncState asyncState = null;
			ech = fo.b();
			Atl settings = (Atl)(object)eff;
			((oo)settings).Xt();
			settings.ega = fo.b();
			Qt();
			externalSigning = externalSign;
			// A local certificate with a private key is checked only for plain synchronous
			// signing; external and async runs skip both checks.
			if (!externalSigning && !asyncSign)
			{
				if (eew == null || eew.GT() == null)
				{
					fo.m(1048578, "No signing certificate is provided");
				}
				if (!eew.GT().PrivateKeyExists)
				{
					fo.m(1048581, "The certificate does not have an associated private key");
				}
			}
			SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = null;
			SBDCSec.TElDCParameters dcParams = null;
			bool succeeded = false;
			// QE(true) is the same call OfficeSigner.Open makes. If the document is not Signable,
			// QU(false), the call Close(false) makes, comes before fo.m with code 24117251.
			self.QE(true);
			if (!C.Signable)
			{
				self.QU(false);
				fo.m(24117251, "The document cannot be signed");
			}
			try
			{
				// Compares field n with the loaded format; for example, n = 3 passes only for an
				// OpenXML document.
				if (!self.IsSignatureTypeSupported())
				{
					fo.m(1048578, "Selected signature type cannot be used with the document format");
				}
				// Builds the DC parameters that every InitiateAsyncSign call below uses. PKCS#1 is
				// the only accepted method (efa.H() must be 0), the full certificate chain is
				// requested, and requests are authenticated by a PSK handler that holds efa.e() as
				// key ID and efa.c() as secret.
				if (asyncSign)
				{
					SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					if (efa.H() == 0)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					else
					{
						fo.m(1048578, "Unsupported async sign method");
					}
					pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					dcParams = new SBDCSec.TElDCParameters();
					string extraParam = efa.eps;
					int extraParamLength;
					// A null efa.eps counts as length 0, so the neocps parameter is added, UTF-8
					// encoded, only for a non-empty string.
					if (extraParam != null)
					{
						extraParamLength = (extraParam.Length);
					}
					else
					{
						extraParamLength = 0;
					}
					if (extraParamLength > 0)
					{
						dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(efa.eps), 0);
					}
					pskHandler.KeyID = efa.e();
					pskHandler.KeySecret = efa.c();
					dcParams.AsyncSignMethod = signMethod;
					dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					dcParams.SecurityParameters.SignatureHandler = pskHandler;
					dcParams.SecurityParameters.UseAuthenticatedRequests = true;
					dcParams.SecurityParameters.HashAlgorithm = efa.epq;
					dcParams.PublicKeyAlgorithm = efa.U;
					// DocumentID is efa.uj(), the same value SignAsyncEnd and ExtractAsyncData
					// pass to AAX.H when they parse a reply.
					dcParams.DocumentID = efa.uj();
				}
				try
				{
					self.O(true);
					// The first non-null document view of C decides the branch, tested in the
					// order binary, OpenXML, OpenXPS, OpenDocument; if none is set, fo.m is called
					// with code 24117250.
					if (C.BinaryDocument != null)
					{
						// Type 1 on a binary document uses the CryptoAPI handler, which gets no
						// OnPrepareSignature subscription, so external signing is rejected on this
						// path.
						if (settings.r == 1)
						{
							if (externalSigning)
							{
								fo.m(1048578, "The operation is not supported for this signature type");
							}
							SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler =
								new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler(null);
							// AddSignature comes before the handler is configured, so the handler
							// is already in C when the hooks fire and when SignAsyncEnd later
							// looks it up by index.
							C.AddSignature(cryptoApiHandler, true);
							cryptoApiHandler.SignTime = settings.efu;
							cryptoApiHandler.ExpireTime = settings.p;
							cryptoApiHandler.Certificate = eew.GT();
							AAY.d(eex, cryptoApiHandler.IntermediateCertificatesStorage, false);
							// Hook names are built from ecb, so with the constructor's value this
							// reads OfficeSigner.BeforeSign.OfficeDocument. The document hook
							// always fires before the handler hook.
							self.m(0, ecb + ".BeforeSign.OfficeDocument", C);
							self.m(0, ecb + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", cryptoApiHandler);
							if (asyncSign)
							{
								asyncState = cryptoApiHandler.InitiateAsyncSign(dcParams, SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
							else
							{
								cryptoApiHandler.Sign();
							}
						}
						else
						{
							SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler =
								new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler(null);
							C.AddSignature(binaryXmlHandler, true);
							binaryXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
							// The digest method is settings.w passed through AAQ.lQ and then
							// HashAlgorithmToDigestMethod; every XML-based branch repeats the same
							// conversion.
							binaryXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(AAQ.lQ(settings.w));
							self.ApplySignatureInfo(binaryXmlHandler.SignatureInfoV1);
							binaryXmlHandler.OwnXAdESProcessor = true;
							// In this class CreateXAdESSigner returns null, so only a subclass
							// override such as OfficeSigner's adds a XAdES processor.
							binaryXmlHandler.XAdESProcessor = CreateXAdESSigner();
							self.m(0, ecb + ".BeforeSign.OfficeDocument", C);
							self.m(0, ecb + ".BeforeSign.OfficeBinaryXMLSignatureHandler", binaryXmlHandler);
							if (asyncSign)
							{
								// A single entry in eez signs with one certificate (eez[0] when
								// async, eew.GT() when synchronous); two or more entries pass the
								// whole eez collection. The other formats follow the same rule.
								if (eez.Count == 1)
								{
									asyncState = binaryXmlHandler.InitiateAsyncSign(dcParams, eez[0], true, SBStrUtils.__Global.StrToUTF8(efa.Z()));
								}
								else
								{
									asyncState = binaryXmlHandler.InitiateAsyncSign(dcParams, eez, SBStrUtils.__Global.StrToUTF8(efa.Z()));
								}
							}
							else
							{
								if (eez.Count == 1)
								{
									binaryXmlHandler.Sign(eew.GT());
								}
								else
								{
									binaryXmlHandler.Sign(eez);
								}
							}
						}
					}
					else if (C.OpenXMLDocument != null)
					{
						if ((settings.u >= 0) && ((settings.u >= C.OpenXMLDocument.SignatureLineCount) || C.OpenXMLDocument[settings.u].SignatureHandler != null))
						{
							fo.m(1048578, "Signature line index is out of bounds");
						}
						// On the first signature of a workbook, a non-manual calculation mode is
						// switched to Manual before the handler is added; documents that are
						// already signed keep their mode.
						if (!C.IsSigned && (C.OpenXMLDocument.DocumentType == SBOfficeXMLCore.TSBOfficeOpenXMLDocumentType.Workbook) && (C.OpenXMLDocument.WorkbookCalculationMode != SBOffice.TSBOfficeWorkbookCalculationMode.Manual))
						{
							C.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
						}
						openXmlHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler(null);
						C.AddSignature(openXmlHandler, true);
						openXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
						openXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(AAQ.lQ(settings.w));
						// settings.i chooses between signing the whole document and signing only
						// its main OfficeDocumentPart.
						if (settings.i)
						{
							openXmlHandler.AddDocument();
						}
						else
						{
							openXmlHandler.AddPart(C.OpenXMLDocument.OfficeDocumentPart);
						}
						if (settings.g)
						{
							openXmlHandler.AddCoreProperties();
						}
						self.ApplySignatureInfo(openXmlHandler.SignatureInfoV1);
						// The literal #auto keeps the handler's own SignatureId; any other value,
						// including an empty string, replaces it.
						if (settings.fqt != "#auto")
						{
							openXmlHandler.SignatureId = settings.fqt;
						}
						if (!fo.H(settings.A))
						{

							openXmlHandler.SignaturePartName = settings.A;
						}
						// Binds the handler to the signature line checked above, after which that
						// line's SignatureHandler is non-null and the same index fails the check
						// on a later call.
						if (settings.u >= 0)
						{

							C.OpenXMLDocument[settings.u].SignatureHandler = openXmlHandler;
						}
						openXmlHandler.OwnXAdESProcessor = true;
						openXmlHandler.XAdESProcessor = CreateXAdESSigner();
						self.m(0, ecb + ".BeforeSign.OfficeDocument", C);
						self.m(0, ecb + ".BeforeSign.OfficeOpenXMLSignatureHandler", openXmlHandler);
						if (asyncSign)
						{
							if (eez.Count == 1)
							{
								// OpenXML embeds the certificate InSignature, while the OpenXPS
								// branch below uses InCertificatePart.
								asyncState = openXmlHandler.InitiateAsyncSign(dcParams, eez[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
							else
							{
								asyncState = openXmlHandler.InitiateAsyncSign(dcParams, eez, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
						}
						else
						{
							if (eez.Count == 1)
							{
								openXmlHandler.Sign(eew.GT());
							}
							else
							{
								openXmlHandler.Sign(eez);
							}
						}
					}
					else if (C.OpenXPSDocument != null)
					{
						SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsHandler =
							new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler(null);
						C.AddSignature(xpsHandler, true);
						xpsHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
						xpsHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(AAQ.lQ(settings.w));
						// OpenXPS always signs the whole document; core properties and signature
						// origin follow the XS and Xo settings that the public getters expose.
						xpsHandler.AddDocument();
						if (settings.XS())
						{
							xpsHandler.AddCoreProperties();
						}
						if (settings.Xo())
						{
							xpsHandler.AddSignatureOrigin();
						}
						if (settings.fqt != "#auto")
						{
							xpsHandler.SignatureId = settings.fqt;
						}
						if (!fo.H(settings.A))
						{

							xpsHandler.SignaturePartName = settings.A;
						}

						xpsHandler.OwnXAdESProcessor = true;
						xpsHandler.XAdESProcessor = CreateXAdESSigner();
						self.m(0, ecb + ".BeforeSign.OfficeDocument", C);
						self.m(0, ecb + ".BeforeSign.OfficeOpenXPSSignatureHandler", xpsHandler);
						if (asyncSign)
						{
							if (eez.Count == 1)
							{
								asyncState = xpsHandler.InitiateAsyncSign(dcParams, eez[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
							else
							{
								asyncState = xpsHandler.InitiateAsyncSign(dcParams, eez, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
						}
						else
						{
							if (eez.Count == 1)
							{
								xpsHandler.Sign(eew.GT());
							}
							else
							{
								xpsHandler.Sign(eez);
							}
						}
					}
					else if (C.OpenDocument != null)
					{
						// OpenDocument has no part-name or core-property options; only the
						// document and SignatureId are set.
						SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler(null);
						C.AddSignature(openOfficeHandler, true);
						openOfficeHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
						openOfficeHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(AAQ.lQ(settings.w));
						openOfficeHandler.AddDocument();
						if (settings.fqt != "#auto")
						{
							openOfficeHandler.SignatureId = settings.fqt;
						}
						openOfficeHandler.OwnXAdESProcessor = true;
						openOfficeHandler.XAdESProcessor = CreateXAdESSigner();
						self.m(0, ecb + ".BeforeSign.OfficeDocument", C);
						self.m(0, ecb + ".BeforeSign.OpenOfficeSignatureHandler", openOfficeHandler);
						if (asyncSign)
						{
							if (eez.Count == 1)
							{
								asyncState = openOfficeHandler.InitiateAsyncSign(dcParams, eez[0], SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
							else
							{
								asyncState = openOfficeHandler.InitiateAsyncSign(dcParams, eez, SBStrUtils.__Global.StrToUTF8(efa.Z()));
							}
						}
						else
						{
							if (eez.Count == 1)
							{
								openOfficeHandler.Sign(eew.GT());
							}
							else
							{
								openOfficeHandler.Sign(eez);
							}
						}
					}
					else
					{
						fo.m(24117250, "Unsupported document format");
					}
					// The AfterSign hook fires only when the branch finished, because any
					// exception jumps straight to the catch.
					self.m(0, ecb + ".AfterSign.OfficeDocument", C);
				}
				catch (System.Exception ex)
				{
					IM.AM(ex, "Failed to sign data");
				}
				succeeded = true;
			}
			finally
			{
				// Cleanup runs even when an earlier check fails. dcParams and pskHandler, still
				// null in synchronous runs, each go through fo.v by reference and are written
				// back, and QV then receives whether the outer try reached its end.
				object obj = dcParams;
				fo.v(ref obj);
				dcParams = (SBDCSec.TElDCParameters)obj;
				obj = pskHandler;
				fo.v(ref obj);
				pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
				self.QV(succeeded);
				self.g();
			}
			return asyncState;
		}

		/// <summary>
		/// Overridable hook; the null returned here leaves every XML handler without a XAdES
		/// processor.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
		{
			return null;
		}

		/// <summary>
		/// Maps field n to the one format it requires: 1 and 2 Binary, 3 OpenXML, 4 OpenXPS, 5
		/// OpenDocument. Any other value, such as 0, accepts every format.
		/// </summary>
		protected bool IsSignatureTypeSupported()
		{
			Atl settings = (Atl)(object)eff;
			switch (settings.n)
			{
				case 1:
				case 2:
					return C.DocumentFormat == SBOfficeCore.TSBOfficeDocumentFormat.Binary;
				case 3:
					return C.DocumentFormat == SBOfficeCore.TSBOfficeDocumentFormat.OpenXML;
				case 4:
					return C.DocumentFormat == SBOfficeCore.TSBOfficeDocumentFormat.OpenXPS;
				case 5:
					return C.DocumentFormat == SBOfficeCore.TSBOfficeDocumentFormat.OpenDocument;
				default:
					return true;
			}
		}

		/// <summary>
		/// Copies the settings' t field into the handler's SignatureInfoV1 through Assign; only the
		/// binary XML and OpenXML branches call it.
		/// </summary>
		protected void ApplySignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 signatureInfo)
		{
			signatureInfo.Assign(((Atl)(object)eff).t);
		}

		/// <summary>
		/// Raised by the XML-based handlers before signing and does nothing for local signing. For
		/// external signing it sets remote PKCS#1 (only when UP().H() is 0), copies efa.un() into
		/// ExternalHashCalculation and subscribes H to OnRemoteSign.
		/// </summary>
		protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner signer)
		{
			OfficeQuickSigner self = this;

			if (externalSigning)
			{
				if (self.UP().H() == 0)
				{
					signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					fo.m(1048578, "Unsupported async sign method");
				}
				signer.RemoteSigningParams.ExternalHashCalculation = efa.un();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(H);
			}
		}

		#endregion

		#region События

		/// <summary>
		/// Forwards an external sign request to eca, cast to ArB, when eca is set; otherwise it
		/// goes to quickSignerOwner, and with both null nothing is raised.
		/// </summary>
		protected override void Y(string/*!*/ operationId, string/*!*/ hashAlgorithm, string/*!*/ pars, string data, string[/*1*/] signedData)
		{
			if (eca != null)
			{
				(eca as ArB).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
				return;
			}
			if (quickSignerOwner != null)
			{
				quickSignerOwner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
			}
		}

		#endregion

		/// <summary>
		/// Same precedence as Y: eca first, then quickSignerOwner.
		/// </summary>
		protected override void AU(string/*!*/ eventId, string/*!*/ eventParam)
		{
			if (eca != null)
			{
				eca.FireNotification(eventId, eventParam);
			}
			else
			{
				if (quickSignerOwner != null)
				{
					quickSignerOwner.FireNotification(eventId, eventParam);
				}
			}
		}

		protected override void AV(int errorCode, string/*!*/ description)
		{
			if (eca != null)
			{
				eca.FireError(errorCode, description);
			}
			else
			{
				if (quickSignerOwner != null)
				{
					quickSignerOwner.FireError(errorCode, description);
				}
			}
		}

		/// <summary>
		/// AssignOwner runs through virtual dispatch, so in an OfficeSigner its override runs here,
		/// before OfficeSigner's constructor replaces the ese value of 1 set below with 6.
		/// </summary>
		public OfficeQuickSigner(object owner, object context) : base(owner, context)
		{
			AssignOwner(owner);
			// ecb is the prefix of every hook name passed to m, so hooks appear as
			// OfficeSigner.BeforeSign.OfficeDocument and similar.
			ecb = "OfficeSigner";
			((Atl)(object)eff).ese = 1;
		}

		public override void BV()
		{
			base.BV();
		}

		#region Методы
		/// <summary>Signs contents of the document specified with Open using a supplied private key.</summary>
		[TSBMethod("Sign")]
		public void Sign()
		{
			OfficeQuickSigner self = this;

			// fI exceptions are rethrown unchanged; any other exception is handed to IM.AM with
			// the message Failed to sign data.
			try
			{
				self.SignInternal(false, false);
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Failed to sign data");
			}
		}

		/// <summary>Signs contents of the document specified with Open using a supplied hash value.</summary>
		[TSBMethod("SignExternal")]
		public void SignExternal()
		{
			OfficeQuickSigner self = this;

			try
			{
				// externalSign = true skips the certificate checks and makes
				// HandlePrepareSignature route the hash to OnRemoteSign; binary CryptoAPI signing
				// rejects this mode.
				self.SignInternal(true, false);
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Failed to sign data");
			}
		}

		/// <summary>Initiates an asynchronous signing operation.</summary>
		[TSBMethod("SignAsyncBegin")]
		public string SignAsyncBegin()
		{
			OfficeQuickSigner self = this;

			SBDC.TElDCAsyncState state;
			System.IO.MemoryStream stream;

			string result = default(string);
			try
			{
				state = null;
				object obj;
				try
				{
					// The state returned by SignInternal is serialized here and released through
					// fo.v in the outer finally.
					state = self.SignInternal(false, true);
					stream = new System.IO.MemoryStream();
					try
					{
						// efa.uu() == 4 selects JSON and any other value selects XML; SignAsyncEnd
						// and ExtractAsyncData pass the same comparison to AAX.H, so both ends
						// read the reply in the same encoding.
						if (efa.uu() == 4)
						{
							state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						// result is assigned only here, so any failure before this point leaves it
						// at its default value.
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						obj = stream;
						fo.v(ref obj);
						stream = (System.IO.MemoryStream)obj;
					}
				}
				finally
				{
					obj = state;
					fo.v(ref obj);
					state = (SBDC.TElDCAsyncState)obj;
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Failed to sign data");
			}
			return result;
		}

		/// <summary>Completes an asynchronous signing operation.</summary>
		[TSBMethod("SignAsyncEnd")]
		public void SignAsyncEnd(string asyncReply)
		{
			OfficeQuickSigner self = this;
			{
				bool saved;
				SBDC.TElDCAsyncState state;
				SBOffice.TElOfficeCustomSignatureHandler handler;
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
				System.Exception error;

				try
				{
					saved = false;
					// Opens the document for writing, as OfficeSigner.Open does, because
					// completion changes the stored signature.
					self.QE(true);
					try
					{
						state = AAX.H(asyncReply, efa.uj(), efa.uu() == 4);
						try
						{
							// At least one handler must exist. The one at index
							// SignatureHandlerCount - 1 is completed, so with 3 handlers index 2
							// is used.
							if (this.C.SignatureHandlerCount <= 0)
							{
								fo.m(24117258, "No signature found to complete the asynchronous signing");
							}
							try
							{
								handler = this.C[this.C.SignatureHandlerCount - 1];
								self.m(0, (ecb + ".BeforeCompleteAsyncSign.SignatureHandler"), handler);
								// XML-based handlers get a fresh processor from CreateXAdESSigner
								// before completion; a handler of another kind, such as CryptoAPI,
								// gets none.
								if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
								{
									openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
									openXmlHandler.OwnXAdESProcessor = true;
									openXmlHandler.XAdESProcessor = CreateXAdESSigner();
								}
								else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
								{
									binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
									binaryXmlHandler.OwnXAdESProcessor = true;
									binaryXmlHandler.XAdESProcessor = CreateXAdESSigner();
								}
								else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
								{
									openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
									openOfficeHandler.OwnXAdESProcessor = true;
									openOfficeHandler.XAdESProcessor = CreateXAdESSigner();
								}
								this.C.CompleteAsyncSign(handler, state);
							}
							catch (System.Exception ex)
							{
								error = ex;
								IM.AM(error, "Failed to sign data");
							}
						}
						finally
						{
							object obj = state;
							fo.v(ref obj);
							state = (SBDC.TElDCAsyncState)obj;
							// g() runs after the state is released, whether or not completion
							// succeeded.
							self.g();
						}
						saved = true;
					}
					finally
					{
						// saved is true only when the inner block finished, so this is the same
						// call Close(saved) would make.
						self.QU(saved);
					}
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					error = ex;
					IM.AM(error, "Operation failed");
				}
			}
		}

		/// <summary>Extracts user-supplied data stored in an asynchronous state.</summary>
		[TSBMethod("ExtractAsyncData")]
		public string ExtractAsyncData(string asyncReply)
		{
			OfficeQuickSigner self = this;

			SBDC.TElDCAsyncState state;
			byte[] data;
			string result = default(string);
			try
			{
				// Parses the reply with the same document ID and format rule as SignAsyncEnd, but
				// never opens the document; only the additional data carried in the state is read
				// and decoded as UTF-8.
				state = AAX.H(asyncReply, efa.uj(), efa.uu() == 4);
				try
				{
					self.m(0, ecb + ".BeforeExtractAsyncData.AsyncState", state);
					data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
					object obj = state;
					fo.v(ref obj);
					state = (SBDC.TElDCAsyncState)obj;
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Operation failed");
			}
			return result;
		}
		#endregion

		#region Свойства

		/// <summary>
		/// Exposes field r: 1 selects the CryptoAPI handler for binary documents, and any other
		/// value selects the binary XML handler.
		/// </summary>
		[TSBProperty("OfficeSignatureType")]
		public int OfficeSignatureType
		{
			get
			{
				OfficeQuickSigner self = this;
				return self.GetSignatureType();
			}
			set
			{
				OfficeQuickSigner self = this;
				self.SetSignatureType(value);
			}
		}
		#endregion

		/// <summary>
		/// Factory for the component: Bo reports the type and S builds a new OfficeQuickSigner. The
		/// single Instance is created by the static constructor and returned from BM.
		/// </summary>
		public class QuickSignerClass : Atz.kB
		{
			internal static readonly OfficeQuickSigner.QuickSignerClass/*?*/ Instance;

			public QuickSignerClass()
			{
			}

			public override System.Type/*!*/ Bo()
			{
				return typeof(OfficeQuickSigner);
			}

			static QuickSignerClass()
			{
				Instance = new OfficeQuickSigner.QuickSignerClass();
			}

			public override object/*!*/ S(object owner, object context)
			{
				return new OfficeQuickSigner(owner, context);
			}
		}
		#region Инициализаторы
		public override fj.wB BM() => OfficeQuickSigner.QuickSignerClass.Instance;

		#endregion
	}
}
