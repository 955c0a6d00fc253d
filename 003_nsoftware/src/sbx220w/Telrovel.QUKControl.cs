/*
 * Signs, extends and verifies signatures in office documents through three component classes that
 * share a base (QUf) and a settings object held in eab and cast to QUO. QUK's SignDocument picks a
 * signature handler by document kind (binary, OpenXML, OpenXPS or OpenDocument) and either signs
 * at once, signs through an external callback, or starts an asynchronous signature. The matching
 * SignAsyncEnd method later completes that last handler from the reply. QUT supplies the XAdES
 * signer and adds timestamp, upgrade and validation-data operations on one existing signature,
 * swapping eac to that signature's settings and restoring eab afterwards. QUv verifies every
 * signature or removes one or all of them; each class exposes a nested factory through Ly.
 */
using System;

namespace sbx220w
{
	[zO("OfficeQuickSigner", 4359, "")]
	public class QUK : QUf
	{
		/// <summary>
		/// Event target used when dxj is null; IF sets it when the component is a QUU, and QUT's
		/// override clears it.
		/// </summary>
		protected QUU owner = null;
		/// <summary>
		/// Set by SignDocument before any handler is created, so HandlePrepareSignature, which runs
		/// later during signing, reads the mode of the current call.
		/// </summary>
		protected bool externalSigning = false;
		/// <summary>
		/// Runs from the QUK constructor. Because it is virtual, a QUT instance runs QUT's override
		/// here, before the QUT constructor body.
		/// </summary>
		protected virtual void IF(object component)
		{
			if ((component is QUU))
				this.owner = (QUU) component;
		}

		/// <summary>
		/// Signs the document and returns the async state only when asynchronous is true; otherwise
		/// it returns null. Both parameters false signs locally, external true routes the signature
		/// value through OnRemoteSign, and asynchronous true fills dcParams and calls
		/// InitiateAsyncSign instead of Sign. SignAsyncBegin passes (false, true), so external and
		/// asynchronous are never both true through the shown callers.
		/// </summary>
		protected SBDC.TElDCAsyncState SignDocument(bool external, bool asynchronous)
		{
			QUK self = this;
			SBDC.TElDCAsyncState asyncState = null;
			self.dxq = zE.d();
			QUO settings = (QUO) self.eab;
			settings.BT();
			settings.dxe = zE.d();
			// Stored before the certificate checks so HandlePrepareSignature sees the right mode
			// even on the branches that skip them.
			this.externalSigning = external;
			// The certificate and private-key checks apply only to local synchronous signing. In
			// the other two modes the signature value comes from OnRemoteSign or from the async
			// reply.
			if ((!(this.externalSigning) && !(asynchronous)))
			{
				if (((self.dzu == null) || !(self.dzu.A != null)))
				{
					zE.R(0x100002, "No signing certificate is provided");
				}
				if (!(self.dzu.A.PrivateKeyExists))
				{
					zE.R(0x100005, "The certificate does not have an associated private key");
				}
			}
			SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = null;
			SBDCSec.TElDCParameters dcParams = null;
			bool succeeded = false;
			// f(true) is the same call the Open method of QUT makes, so the document state used
			// below (X) is set up here.
			self.f(true);
			if (!(self.X.Signable))
			{
				// M(false) is the same call Close(false) makes; it runs before the error call so
				// the unsignable document is handled the way Close handles it when changes are not
				// saved.
				self.M(false);
				zE.R(0x16f0003, "The document cannot be signed");
			}
			// Created before the try so the finally can always pass it to zE.J. dcParams and
			// pskHandler stay null in synchronous mode and go through the same calls.
			SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			try
			{
				// Compares the configured signature type with the loaded document format; see
				// IsSignatureTypeSupported for the mapping.
				if (!(self.IsSignatureTypeSupported()))
				{
					zE.R(0x100002, "Selected signature type cannot be used with the document format");
				}
				if (asynchronous)
				{
					// Only PKCS#1 is available. It is chosen when dzy.R() returns 0, and any other
					// value reaches the unsupported-method error.
					SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					if (self.dzy.R() == 0)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					else
					{
						zE.R(0x100002, "Unsupported async sign method");
					}
					pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					dcParams = new SBDCSec.TElDCParameters();
					// The "neocps" parameter is added only for a non-null, non-empty dzy.eic. An
					// empty string adds nothing.
					if (((self.dzy.eic != null) &&
                            (self.dzy.eic.Length > 0)))
					{
						dcParams.Parameters.Add(
                            SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(self.dzy.eic), 0);
					}
					// The PSK key pair authenticates requests, since UseAuthenticatedRequests is
					// set below. The chain is requested with the signature (rcoChain), and
					// dzy.Yd() becomes the DocumentID that SignAsyncEnd and ExtractAsyncData later
					// pass again to QOw.O.
					pskHandler.KeyID = self.dzy.n();
					pskHandler.KeySecret = self.dzy.E();
					dcParams.AsyncSignMethod = signMethod;
					dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					dcParams.SecurityParameters.SignatureHandler = pskHandler;
					dcParams.SecurityParameters.UseAuthenticatedRequests = true;
					dcParams.SecurityParameters.HashAlgorithm = self.dzy.ehy;
					dcParams.PublicKeyAlgorithm = self.dzy.ehz;
					dcParams.DocumentID = self.dzy.Yd();
				}
				try
				{
					// The signing certificate, when present, is added first with its key flag
					// true. The storage then goes to QOf.R along with dzv. The resulting count
					// picks between the single-certificate and storage overloads further down.
					certStorage.Clear();
					if (((self.dzu != null) && (self.dzu.A != null)))
					{
						certStorage.Add(self.dzu.A, true);
					}
					self.QOf.R(self.dzv, certStorage, false);
					if (!(self.X.BinaryDocument == null))
					{
						// The binary branch uses OfficeSignatureType (r_, the s_ property). A
						// value of 1 takes the CryptoAPI handler and any other value takes the
						// binary XML handler.
						if (settings.r_ == 1)
						{
							// The CryptoAPI handler is never given HandlePrepareSignature, so it
							// has no route to OnRemoteSign, and external mode is rejected for it.
							if (self.externalSigning)
							{
								zE.R(0x100002, "The operation is not supported for this signature type");
							}
							SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler(null);
							self.X.AddSignature(cryptoApiHandler, true);
							cryptoApiHandler.SignTime = settings.dxa;
							cryptoApiHandler.ExpireTime = settings.evb;
							cryptoApiHandler.Certificate = self.dzu.A;
							// The CryptoAPI handler has its own intermediate storage, which is
							// filled from dzv the same way certStorage was.
							self.QOf.R(self.dzv, cryptoApiHandler.IntermediateCertificatesStorage, false);
							// With dxk set to "OfficeSigner" by both constructors, this key
							// becomes "OfficeSigner.BeforeSign.OfficeDocument". Each branch passes
							// the document and then its own handler under a key named after the
							// handler.
							self.l(0, self.dxk + ".BeforeSign.OfficeDocument", self.X);
							self.l(0, self.dxk + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", cryptoApiHandler);
							if (asynchronous)
							{
								asyncState = cryptoApiHandler.InitiateAsyncSign(dcParams, SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
							else
							{
								cryptoApiHandler.Sign();
							}
						}
						else
						{
							SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler(null);
							self.X.AddSignature(binaryXmlHandler, true);
							// Hooked before Sign or InitiateAsyncSign so HandlePrepareSignature
							// can switch the XML signer to remote signing when externalSigning is
							// set.
							binaryXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
							// The digest method is derived from settings.dxf through QOG.Ys and
							// then mapped to an XML digest URI. The OpenXML, OpenXPS and
							// OpenDocument branches derive it the same way.
							binaryXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(QOG.Ys(settings.dxf));
							self.ApplySignatureInfo(binaryXmlHandler.SignatureInfoV1);
							binaryXmlHandler.OwnXAdESProcessor = true;
							// OwnXAdESProcessor is set to true before the processor is assigned.
							// In QUK, CreateXAdESSigner returns null, and QUT overrides it.
							binaryXmlHandler.XAdESProcessor = self.CreateXAdESSigner();
							self.l(0, self.dxk + ".BeforeSign.OfficeDocument", self.X);
							self.l(0, self.dxk + ".BeforeSign.OfficeBinaryXMLSignatureHandler", binaryXmlHandler);
							if (asynchronous)
							{
								// A count of exactly 1 signs with that single certificate. Any
								// other count passes the whole storage.
								if ((certStorage.Count == 1))
								{
									asyncState = binaryXmlHandler.InitiateAsyncSign(dcParams, certStorage[0], true, SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
								}
								else
								{
									asyncState = binaryXmlHandler.InitiateAsyncSign(dcParams, certStorage, SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
								}
							}
							else if ((certStorage.Count == 1))
							{
								binaryXmlHandler.Sign(self.dzu.A);
							}
							else
							{
								binaryXmlHandler.Sign(certStorage);
							}
						}
					}
					else if (!(self.X.OpenXMLDocument == null))
					{
						if (((settings.eve >= 0) &&
                            ((settings.eve >= self.X.OpenXMLDocument.SignatureLineCount) ||
                             (self.X.OpenXMLDocument[settings.eve].SignatureHandler != null))))
						{
							zE.R(0x100002, "Signature line index is out of bounds");
						}
						// This applies only to spreadsheets that carry no signature yet. An
						// already signed workbook keeps its calculation mode untouched.
						if ((!(self.X.IsSigned) && (self.X.OpenXMLDocument.DocumentType ==
                             SBOfficeCommon.
                             TSBOfficeDocumentTypes.dtSpreadsheet)))
						{
							if ((self.X.OpenXMLDocument.WorkbookCalculationMode !=
                                SBOffice.
                                TSBOfficeWorkbookCalculationMode.Manual))
							{
								self.X.OpenXMLDocument.WorkbookCalculationMode =
                                    SBOffice.
                                    TSBOfficeWorkbookCalculationMode.Manual;
							}
						}
						SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler openXmlHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler(null);
						self.X.AddSignature(openXmlHandler, true);
						openXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
						openXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(QOG.Ys(settings.dxf));
						// settings.B chooses between signing the whole package (AddDocument) and
						// only the main document part. Core properties are added on top only when
						// settings.eva is set.
						if (settings.B)
						{
							openXmlHandler.AddDocument();
						}
						else
						{
							openXmlHandler.AddPart(self.X.OpenXMLDocument.OfficeDocumentPart);
						}
						if (settings.eva)
						{
							openXmlHandler.AddCoreProperties();
						}
						self.ApplySignatureInfo(openXmlHandler.SignatureInfoV1);
						// The literal "#auto" leaves the handler's own signature Id in place. Any
						// other value, including an empty string, is assigned as given.
						if (settings.evd != "#auto")
						{
							openXmlHandler.SignatureId = settings.evd;
						}
						if ((settings.eve >= 0))
						{
							// Attaching here is safe from double assignment because the check
							// above refused a line that already had a handler.
							self.X.OpenXMLDocument[settings.eve].SignatureHandler = openXmlHandler;
						}
						openXmlHandler.OwnXAdESProcessor = true;
						openXmlHandler.XAdESProcessor = self.CreateXAdESSigner();
						self.l(0, self.dxk + ".BeforeSign.OfficeDocument", self.X);
						self.l(0, self.dxk + ".BeforeSign.OfficeOpenXMLSignatureHandler", openXmlHandler);
						if (asynchronous)
						{
							if ((certStorage.Count == 1))
							{
								// OpenXML embeds the certificate in the signature itself, while
								// the OpenXPS branch below uses InCertificatePart.
								asyncState = openXmlHandler.InitiateAsyncSign(
                                    dcParams, certStorage[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature,
                                    SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
							else
							{
								asyncState = openXmlHandler.InitiateAsyncSign(
                                    dcParams, certStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature,
                                    SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
						}
						else if ((certStorage.Count == 1))
						{
							openXmlHandler.Sign(self.dzu.A);
						}
						else
						{
							openXmlHandler.Sign(certStorage);
						}
					}
					else if (!(self.X.OpenXPSDocument == null))
					{
						SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler openXpsHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler(null);
						self.X.AddSignature(openXpsHandler, true);
						openXpsHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
						openXpsHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(QOG.Ys(settings.dxf));
						openXpsHandler.AddDocument();
						// These read the same settings values that the public accessors J() and
						// U() return.
						if (settings.Z())
						{
							openXpsHandler.AddCoreProperties();
						}
						if (settings.d())
						{
							openXpsHandler.AddSignatureOrigin();
						}
						openXpsHandler.OwnXAdESProcessor = true;
						openXpsHandler.XAdESProcessor = self.CreateXAdESSigner();
						self.l(0, self.dxk + ".BeforeSign.OfficeDocument", self.X);
						self.l(0, self.dxk + ".BeforeSign.OfficeOpenXPSSignatureHandler", openXpsHandler);
						if (asynchronous)
						{
							if ((certStorage.Count == 1))
							{
								asyncState = openXpsHandler.InitiateAsyncSign(
                                    dcParams, certStorage[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart,
                                    SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
							else
							{
								asyncState = openXpsHandler.InitiateAsyncSign(
                                    dcParams, certStorage, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart,
                                    SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
						}
						else if ((certStorage.Count == 1))
						{
							openXpsHandler.Sign(self.dzu.A);
						}
						else
						{
							openXpsHandler.Sign(certStorage);
						}
					}
					else if (!(self.X.OpenDocument == null))
					{
						SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler(null);
						self.X.AddSignature(openOfficeHandler, true);
						openOfficeHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
						openOfficeHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(QOG.Ys(settings.dxf));
						openOfficeHandler.AddDocument();
						if (settings.evd != "#auto")
						{
							openOfficeHandler.SignatureId = settings.evd;
						}
						openOfficeHandler.OwnXAdESProcessor = true;
						openOfficeHandler.XAdESProcessor = self.CreateXAdESSigner();
						self.l(0, self.dxk + ".BeforeSign.OfficeDocument", self.X);
						self.l(0, self.dxk + ".BeforeSign.OpenOfficeSignatureHandler", openOfficeHandler);
						if (asynchronous)
						{
							if ((certStorage.Count == 1))
							{
								asyncState = openOfficeHandler.InitiateAsyncSign(dcParams, certStorage[0], SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
							else
							{
								asyncState = openOfficeHandler.InitiateAsyncSign(dcParams, certStorage, SBStrUtils.__Global.StrToUTF8(self.dzy.H()));
							}
						}
						else if ((certStorage.Count == 1))
						{
							openOfficeHandler.Sign(self.dzu.A);
						}
						else
						{
							openOfficeHandler.Sign(certStorage);
						}
					}
					else
					{
						// Reached when none of the four document kinds is present on X.
						zE.R(0x16f0002, "Unsupported document format");
					}
					// Uses the key "OfficeSigner.AfterSign.OfficeDocument" and runs only when no
					// earlier step in the inner try raised an exception.
					self.l(0, self.dxk + ".AfterSign.OfficeDocument", self.X);
				}
				catch (Exception ex)
				{
					// Any exception from the inner block goes to Qys.H with this message. zi
					// exceptions are not singled out here, unlike in the public wrappers.
					Qys.H(ex, "Failed to sign data");
				}
				// succeeded becomes true only once the inner try/catch has finished. Anything
				// escaping it leaves succeeded false for the i call in the finally.
				succeeded = true;
			}
			finally
			{
				// A ref argument must match the parameter type exactly, so each object is moved
				// through an object-typed local and the result is cast back. The same pattern
				// appears wherever zE.J is used in this document.
				object disposable = certStorage;
				zE.J(ref disposable);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
				disposable = dcParams;
				zE.J(ref disposable);
				dcParams = (SBDCSec.TElDCParameters) disposable;
				disposable = pskHandler;
				zE.J(ref disposable);
				pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) disposable;
				self.i(succeeded);
				((xr) self).i();
			}
			// asyncState holds the state from InitiateAsyncSign in async mode; it stays null
			// otherwise.
			return asyncState;
		}

		/// <summary>
		/// Returns no XAdES signer, so QUK handlers sign without one. QUT overrides this method.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
		{
			return null;
		}

		/// <summary>
		/// Maps settings.y to the one document format it allows. Values 1 and 2 need binary, 3
		/// OpenXML, 4 OpenXPS and 5 OpenDocument, and any other value allows every format. For
		/// example, y = 3 with a binary document returns false and SignDocument rejects it.
		/// </summary>
		protected bool IsSignatureTypeSupported()
		{
			switch (((QUO) eab).y)
			{
				case 1:
				case 2:
					return X.DocumentFormat ==
                                                                       SBOfficeCommon.TSBOfficeDocumentFormats.dfBinary;
				case 3:
					return X.DocumentFormat ==
                                                                       SBOfficeCommon.TSBOfficeDocumentFormats.dfOpenXML;
				case 4:
					return X.DocumentFormat ==
                                                                       SBOfficeCommon.TSBOfficeDocumentFormats.dfOpenXPS;
				case 5:
					return X.DocumentFormat ==
                                                                       SBOfficeCommon.TSBOfficeDocumentFormats.dfOpenDocument;
				default:
					return true;
			}
		}

		/// <summary>
		/// Copies the settings' evc into the handler's signature info through Assign. It is called
		/// only by the binary XML and OpenXML branches.
		/// </summary>
		protected void ApplySignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 signatureInfo)
		{
			signatureInfo.Assign(((QUO) eab).evc);
		}

		/// <summary>
		/// The event handler added to the XML-based handlers before they sign. It does nothing
		/// unless externalSigning is set, so local signing keeps its normal path.
		/// </summary>
		protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner xmlSigner)
		{
			QUK self = this;
			if (this.externalSigning)
			{
				// PKCS#1 is the only remote signature type accepted, chosen when iz().R() returns
				// 0. The hash calculation setting comes from dzy.YO(), and the signature value is
				// then produced by O through OnRemoteSign.
				if (self.iz().R() == 0)
				{
					xmlSigner.RemoteSigningParams.SignatureType =
                        SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					zE.R(0x100002, "Unsupported async sign method");
				}
				xmlSigner.RemoteSigningParams.ExternalHashCalculation = self.dzy.YO();
				xmlSigner.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.O);
			}
		}

		/// <summary>
		/// Each of the three overrides below forwards to dxj when it is set, and to owner
		/// otherwise. When neither is set, the event is dropped.
		/// </summary>
		protected override void h(
            string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if ((this.dxj != null))
				((QUc) this.dxj).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
			else if ((this.owner != null))
				this.owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}

		protected override void ke(string eventId, string eventParam)
		{
			if ((this.dxj != null))
				this.dxj.FireNotification(eventId, eventParam);
			else if ((this.owner != null))
				this.owner.FireNotification(eventId, eventParam);
		}

		protected override void kP(int errorCode, string description)
		{
			if ((this.dxj != null))
				this.dxj.FireError(errorCode, description);
			else if ((this.owner != null))
				this.owner.FireError(errorCode, description);
		}

		/// <summary>
		/// Getter and setter pairs over the shared settings object. b and J handle the signature
		/// type r_, l and x read and write a URL through BD and Y, and i/b, U/C and J/Q each pair a
		/// bool getter and setter over QUO members.
		/// </summary>
		public int b()
		{
			return ((QUO) eab).r_;
		}

		public void J(int signatureType)
		{
			((QUO) eab).r_ = signatureType;
		}

		public string l()
		{
			return ((QUO) eab).BD();
		}

		public void x(string url)
		{
			((QUO) eab).Y(url);
		}

		public bool i()
		{
			return ((QUO) eab).S();
		}

		public void b(bool value)
		{
			((QUO) eab).n(value);
		}

		public bool U()
		{
			return ((QUO) eab).d();
		}

		public void C(bool value)
		{
			((QUO) eab).S(value);
		}

		public bool J()
		{
			return ((QUO) eab).Z();
		}

		public void Q(bool value)
		{
			((QUO) eab).R(value);
		}

		/// <summary>
		/// IF runs first so owner or dxj is set before the settings are touched. QUK passes false
		/// to eab.J, and QUT passes true.
		/// </summary>
		public QUK(object component, object context) : base(component, context)
		{
			IF(component);
			this.dxk = "OfficeSigner";
			((QUO) this.eab).J(false);
		}

		public override void Lu()
		{
			base.Lu();
		}

		/// <summary>
		/// Exposed as "Sign" and performs local synchronous signing. zi exceptions are rethrown
		/// unchanged, and any other exception goes to Qys.H.
		/// </summary>
		[zf("Sign")]
		public void K()
		{
			QUK self = this;
			try
			{
				self.SignDocument(false, false);
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Qys.H(ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Exposed as "SignExternal" and signs synchronously with the signature value supplied
		/// through the external-sign event path.
		/// </summary>
		[zf("SignExternal")]
		public void d()
		{
			QUK self = this;
			try
			{
				self.SignDocument(true, false);
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Qys.H(ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Exposed as "SignAsyncBegin". It starts an asynchronous signature and returns the saved
		/// state as a UTF-8 string, in JSON when dzy.YY() is 4 and in XML otherwise. If an
		/// exception reaches Qys.H and it returns, result is still null.
		/// </summary>
		[zf("SignAsyncBegin")]
		public string PA()
		{
			QUK self = this;
			SBDC.TElDCAsyncState asyncState;
			System.IO.MemoryStream stream;
			string result = default(string);
			try
			{
				asyncState = null;
				object disposable;
				try
				{
					asyncState = self.SignDocument(false, true);
					stream = new System.IO.MemoryStream();
					try
					{
						// The same YY() == 4 test is used by SignAsyncEnd and ExtractAsyncData
						// when reading the reply, so both sides agree on the encoding.
						if ((self.dzy.YY() == 4))
						{
							asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						disposable = stream;
						zE.J(ref disposable);
						stream = (System.IO.MemoryStream) disposable;
					}
				}
				finally
				{
					// The state object is passed to zE.J once it has been serialized, so only the
					// string outlives this call.
					disposable = asyncState;
					zE.J(ref disposable);
					asyncState = (SBDC.TElDCAsyncState) disposable;
				}
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Qys.H(ex, "Failed to sign data");
			}
			return result;
		}

		/// <summary>
		/// Exposed as "SignAsyncEnd". It completes the signature started by SignAsyncBegin, using
		/// the reply parsed with the same DocumentID (dzy.Yd()) and encoding flag.
		/// </summary>
		[zf("SignAsyncEnd")]
		public void d(string asyncReply)
		{
			QUK self = this;
			bool succeeded = false;
			SBDC.TElDCAsyncState asyncState = null;
			SBOffice.TElOfficeCustomSignatureHandler handler = null;
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = null;
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = null;
			SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = null;
			try
			{
				self.f(true);
				try
				{
					asyncState = QOw.O(asyncReply, self.dzy.Yd(), (self.dzy.YY() == 4));
					try
					{
						// An empty handler list is rejected because the pending signature is taken
						// to be the last handler, the one SignDocument added most recently.
						if ((self.X.SignatureHandlerCount <= 0))
						{
							zE.R(0x16f000a, "No signature found to complete the asynchronous signing");
						}
						try
						{
							handler = self.X[self.X.SignatureHandlerCount - 1];
							self.l(0, self.dxk + ".BeforeCompleteAsyncSign.SignatureHandler", handler);
							// Handlers are not stored between calls, so the XAdES signer is
							// attached again for each XML-based handler type before
							// CompleteAsyncSign runs.
							if ((handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler))
							{
								openXmlHandler = (SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) handler;
								openXmlHandler.OwnXAdESProcessor = true;
								openXmlHandler.XAdESProcessor = self.CreateXAdESSigner();
							}
							else if ((handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler))
							{
								binaryXmlHandler = (SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) handler;
								binaryXmlHandler.OwnXAdESProcessor = true;
								binaryXmlHandler.XAdESProcessor = self.CreateXAdESSigner();
							}
							else if ((handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler))
							{
								openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeSignatureHandler) handler;
								openOfficeHandler.OwnXAdESProcessor = true;
								openOfficeHandler.XAdESProcessor = self.CreateXAdESSigner();
							}
							self.X.CompleteAsyncSign(handler, asyncState);
						}
						catch (Exception signError)
						{
							Exception error = signError;
							Qys.H(error, "Failed to sign data");
						}
					}
					finally
					{
						// The finally passes the parsed state to zE.J and calls xr's i() even when
						// completion fails. succeeded is set only after that, and then decides the
						// argument to M.
						object disposable = asyncState;
						zE.J(ref disposable);
						asyncState = (SBDC.TElDCAsyncState) disposable;
						((xr) self).i();
					}
					succeeded = true;
				}
				finally
				{
					self.M(succeeded);
				}
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception operationError)
			{
				Exception error = operationError;
				Qys.H(error, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed as "ExtractAsyncData". It parses the reply as SignAsyncEnd does and returns the
		/// additional data carried in the async state, decoded from UTF-8.
		/// </summary>
		[zf("ExtractAsyncData")]
		public string p(string asyncReply)
		{
			QUK self = this;
			SBDC.TElDCAsyncState asyncState = null;
			byte[] data = default(byte[]);
			string result = default(string);
			try
			{
				asyncState = QOw.O(asyncReply, self.dzy.Yd(),
                          (self.dzy.YY() == 4));
				try
				{
					self.l(
                        0, self.dxk + ".BeforeExtractAsyncData.AsyncState", asyncState);
					data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
					object disposable = asyncState;
					zE.J(ref disposable);
					asyncState = (SBDC.TElDCAsyncState) disposable;
				}
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Exposed as "OfficeSignatureType" and backed by r_. A value of 1 selects the CryptoAPI
		/// handler for binary documents in SignDocument.
		/// </summary>
		[zJ("OfficeSignatureType")]
		public int s_
		{
			get
			{
				QUK self = this;
				return self.b();
			}

			set
			{
				QUK self = this;
				self.J(value);
			}
		}

		/// <summary>
		/// Returns the shared factory instance, whose kF builds a new QUK for a component and
		/// context.
		/// </summary>
		public override zp.GL Ly()
		{
			return (QUK.wz.X);
		}

		/// <summary>
		/// A factory that reports QUK as its type. The single instance lives in the static field X.
		/// </summary>
		public new class wz : QUf.wD
		{
			public wz()
			{
			}

			public override Type Lr()
			{
				return (typeof(QUK));
			}

			internal static readonly QUK.wz X = new QUK.wz();

			public override object kF(object component, object context)
			{
				return new QUK(component, context);
			}
		}
	}
}
namespace sbx220w
{
	/// <summary>
	/// Subclass that routes events to a QUc component instead of owner and actually builds a XAdES
	/// signer.
	/// </summary>
	[zO("OfficeSigner", 4355, "")]
	public class QUT : QUK
	{
		protected override void IF(object component)
		{
            // owner is cleared so the base forwarding methods use only dxj, which is set when the
            // component is a QUc.
            this.owner = null;
			if ((component is QUc))
				this.dxj = (QUc) component;
		}

		/// <summary>
		/// Returns null when the settings' iD.M() check is false, so the handlers sign without
		/// XAdES. Otherwise it creates a signer, configures it through ko with settings.dxf, and
		/// hands it to the handler, which owns it because OwnXAdESProcessor is set to true.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
		{
			QUT self = this;
			QUO settings = (QUO) self.eab;
			SBXMLAdESIntf.TElXAdESSigner xadesSigner = default(SBXMLAdESIntf.TElXAdESSigner);
			if (!(((iD) settings).M()))
			{
				return null;
			}
			((xr) self).f();
			((xr) self).V();
			xadesSigner = new SBXMLAdESIntf.TElXAdESSigner(null);
			try
			{
				self.ko(xadesSigner, settings.dxf);
			}
			catch (Exception)
			{
				// If configuration fails, the signer is passed to zE.J before the exception is
				// rethrown, since no handler has taken ownership yet.
				object disposable = xadesSigner;
				zE.J(ref disposable);
				xadesSigner = (SBXMLAdESIntf.TElXAdESSigner) disposable;
				throw ;
			}
			// Uses the key "OfficeSigner.AfterPrepareSigner.XAdESSigner" and is reached only when
			// ko succeeded.
			self.l(0, self.dxk + ".AfterPrepareSigner.XAdESSigner", xadesSigner);
			return xadesSigner;
		}

		/// <summary>
		/// Document-loaded and timestamp-request events are forwarded only to dxj. With no QUc,
		/// they are dropped.
		/// </summary>
		protected override void Lz(bool[] reload)
		{
			if ((this.dxj != null))
				((QUc) this.dxj).FireDocumentLoaded(reload);
		}

		protected override void w(string serviceUrl, string request, string[] response, bool[] handled)
		{
			if ((this.dxj != null))
				((QUc) this.dxj).FireTimestampRequest(
                    serviceUrl, request, response, handled);
		}

		/// <summary>
		/// Returns the shared settings object (eab) typed as QUO.
		/// </summary>
		public QUO Dk()
		{
			return ((QUO) this.eab);
		}

		public QUT(object component, object context) : base(component, context)
		{
			this.dxk = "OfficeSigner";
			((QUO) this.eab).J(true);
		}

		public override void Lu()
		{
			base.Lu();
		}

		/// <summary>
		/// "Open" and "Close" expose the same f and M calls that the signing and upgrade methods
		/// make around their work.
		/// </summary>
		[zf("Open")]
		public void DL()
		{
			QUT self = this;
			self.f(true);
		}

		[zf("Close")]
		public void S(bool saveChanges)
		{
			QUT self = this;
			self.M(saveChanges);
		}

		/// <summary>
		/// Exposed as "Timestamp". It checks dzm first, before the document is touched. It then
		/// opens the document, validates the index (for example, with 2 signatures only 0 and 1
		/// pass), and loads that signature's settings into eac. It requires a verifier and a XAdES
		/// signature before applying U with the timestamp type.
		/// </summary>
		[zf("Timestamp")]
		public void V(int signatureIndex, int timestampType)
		{
			QUT self = this;
			if (zE.l(self.dzm))
			{
				zE.R(0x100002, "No timestamp server specified");
			}
			self.dxq = zE.d();
			try
			{
				// dwf is reset before the work. Only when the call leaves it true is the handler
				// written back through J and M told to keep the changes.
				self.dwf = false;
				bool changed = false;
				self.f(true);
				try
				{
					if (((signatureIndex < 0) || (signatureIndex >= self.X.SignatureHandlerCount)))
					{
						zE.f("Failed to load signature data");
					}
					self.eac = self.eaa.O(signatureIndex);
					QUO settings = (QUO) self.eac;
					SBOffice.TElOfficeCustomSignatureHandler handler = self.X[signatureIndex];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.n(handler);
					if ((verifier == null))
					{
						zE.f("Unsupported signature type");
					}
					if (!(((iD) settings).M()))
					{
						zE.R(0x100003, "The signature is not a XAdES signature");
					}
					self.J(verifier);
					self.U(verifier, settings, timestampType);
					if (self.dwf)
					{
						self.J(handler);
						changed = true;
					}
					// An extra call d runs with the signature index whenever evn is above 1.
					if ((self.evn > 1))
					{
						self.d(signatureIndex);
					}
				}
				finally
				{
					// M runs with the changed flag and eac goes back to the shared eab even on
					// failure, so later operations do not keep this signature's settings.
					self.M(changed);
                    self.eac = self.eab;
				}
			}
            catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed as "Upgrade". It follows the same steps as Timestamp but does not check dzm, and
		/// the upgrade to toLevel runs between xr's V() and i(), with i() placed in a finally.
		/// </summary>
		[zf("Upgrade")]
		public void R(int signatureIndex, int toLevel)
		{
			QUT self = this;
			self.dxq = zE.d();
			try
			{
				self.dwf = false;
				bool changed = false;
				self.f(true);
				try
				{
					if (((signatureIndex < 0) || (signatureIndex >= self.X.SignatureHandlerCount)))
					{
						zE.f("Failed to load signature data");
					}
					self.eac = self.eaa.O(signatureIndex);
					QUO settings = (QUO) self.eac;
					SBOffice.TElOfficeCustomSignatureHandler handler = self.X[signatureIndex];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.n(handler);
					if ((verifier == null))
					{
						zE.f("Unsupported signature type");
					}
					if (!(((iD) settings).M()))
					{
						zE.R(0x100003, "The signature is not a XAdES signature");
					}
					self.J(verifier);
					((xr) self).V();
					try
					{
						self.J(verifier, settings, toLevel);
					}
					finally
					{
						((xr) self).i();
					}
					if (self.dwf)
					{
						self.J(handler);
						changed = true;
					}
					if ((self.evn > 1))
					{
						self.d(signatureIndex);
					}
				}
				finally
				{
					self.M(changed);
                    self.eac = self.eab;
				}
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed as "AddValidationDataRefs". It follows the same per-signature steps as Upgrade,
		/// with kc doing the work.
		/// </summary>
		[zf("AddValidationDataRefs")]
		public void H(int signatureIndex)
		{
			QUT self = this;
			self.dxq = zE.d();
			try
			{
				self.dwf = false;
				bool changed = false;
				self.f(true);
				try
				{
					if (((signatureIndex < 0) || (signatureIndex >= self.X.SignatureHandlerCount)))
					{
						zE.f("Failed to load signature data");
					}
					self.eac = self.eaa.O(signatureIndex);
					QUO settings = (QUO) self.eac;
					SBOffice.TElOfficeCustomSignatureHandler handler = self.X[signatureIndex];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.n(handler);
					if ((verifier == null))
					{
						zE.f("Unsupported signature type");
					}
					if (!(((iD) settings).M()))
					{
						zE.R(0x100003, "The signature is not a XAdES signature");
					}
					self.J(verifier);
					((xr) self).V();
					try
					{
						self.kc(verifier, settings);
					}
					finally
					{
						((xr) self).i();
					}
					if (self.dwf)
					{
						self.J(handler);
						changed = true;
					}
					if ((self.evn > 1))
					{
						self.d(signatureIndex);
					}
				}
				finally
				{
					self.M(changed);
                    self.eac = self.eab;
				}
			}
            catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed as "AddValidationDataValues". It follows the same steps, with kq doing the work.
		/// </summary>
		[zf("AddValidationDataValues")]
		public void K(int signatureIndex)
		{
			QUT self = this;
			self.dxq = zE.d();
			try
			{
				self.dwf = false;
				bool changed = false;
				self.f(true);
				try
				{
					if (((signatureIndex < 0) || (signatureIndex >= self.X.SignatureHandlerCount)))
					{
						zE.f("Failed to load signature data");
					}
					self.eac = self.eaa.O(signatureIndex);
					QUO settings = (QUO) self.eac;
					SBOffice.TElOfficeCustomSignatureHandler handler = self.X[signatureIndex];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.n(handler);
					if ((verifier == null))
					{
						zE.f("Unsupported signature type");
					}
					if (!(((iD) settings).M()))
					{
						zE.R(0x100003, "The signature is not a XAdES signature");
					}
					self.J(verifier);
					((xr) self).V();
					try
					{
						self.kq(verifier, settings);
					}
					finally
					{
						((xr) self).i();
					}
					if (self.dwf)
					{
						self.J(handler);
						changed = true;
					}
					if ((self.evn > 1))
					{
						self.d(signatureIndex);
					}
				}
				finally
				{
					self.M(changed);
                    self.eac = self.eab;
				}
			}
            catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed as "AddTimestampValidationData". It follows the same steps, with kz doing the
		/// work.
		/// </summary>
		[zf("AddTimestampValidationData")]
		public void n(int signatureIndex)
		{
			QUT self = this;
			self.dxq = zE.d();
			try
			{
				self.dwf = false;
				bool changed = false;
				self.f(true);
				try
				{
					if (((signatureIndex < 0) || (signatureIndex >= self.X.SignatureHandlerCount)))
					{
						zE.f("Failed to load signature data");
					}
					self.eac = self.eaa.O(signatureIndex);
					QUO settings = (QUO) self.eac;
					SBOffice.TElOfficeCustomSignatureHandler handler = self.X[signatureIndex];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.n(handler);
					if ((verifier == null))
					{
						zE.f("Unsupported signature type");
					}
					if (!(((iD) settings).M()))
					{
						zE.R(0x100003, "The signature is not a XAdES signature");
					}
					self.J(verifier);
					((xr) self).V();
					try
					{
						self.kz(verifier, settings);
					}
					finally
					{
						((xr) self).i();
					}
					if (self.dwf)
					{
						self.J(handler);
						changed = true;
					}
					if ((self.evn > 1))
					{
						self.d(signatureIndex);
					}
				}
				finally
				{
					self.M(changed);
                    self.eac = self.eab;
				}
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
		}
		public override zp.GL Ly()
		{
			return (QUT.ry.B);
		}

		/// <summary>
		/// A factory derived from QUK's factory that reports and creates QUT instead. Its instance
		/// lives in B.
		/// </summary>
		public new class ry : QUK.wz
		{
			public ry() : base()
			{
			}

			public override Type Lr()
			{
				return (typeof(QUT));
			}

			internal static readonly QUT.ry B = new QUT.ry();

			public override object kF(object component, object context)
			{
				return new QUT(component, context);
			}
		}
	}
}
namespace sbx220w
{
	/// <summary>
	/// Verifier component. Its events go to a QUJ component when one is passed, and it sets dzt to
	/// true at construction.
	/// </summary>
	[zO("OfficeVerifier", 4356, "")]
	public class QUv : QUf
	{
		protected override void Lz(bool[] reload)
		{
			if ((this.dxj != null))
				((QUJ) this.dxj).FireDocumentLoaded(reload);
		}

		public QUv(object component, object context) : base(component, context)
		{
			if ((component is QUJ))
				this.dxj = (QUJ) component;
			this.dxk = "OfficeVerifier";
			this.dzt = true;
		}

		public override void Lu()
		{
			base.Lu();
		}

		[zf("Open")]
		public void S(bool readOnly)
		{
			QUv self = this;
			self.f(readOnly);
		}

		[zf("Close")]
		public void H(bool saveChanges)
		{
			QUv self = this;
			self.M(saveChanges);
		}

		/// <summary>
		/// Exposed as "Verify". It resets dzs, then runs f(false) with dzt forced to false and
		/// restores dzt in a finally even if f fails. It then sets dzs when any signature exists
		/// and calls Z for each index in turn.
		/// </summary>
		[zf("Verify")]
		public void l()
		{
			QUv self = this;
			self.dzs = false;
			bool previous = self.dzt;
			self.dzt = false;
			try
			{
				self.f(false);
			}
			finally
			{
				self.dzt = previous;
			}
			try
			{
				self.dzs = (self.X.SignatureHandlerCount > 0);
				// count starts as the last index and is raised by one so the do-while stops after
				// that index. With 3 handlers, count becomes 3 and Z sees 0, 1 and 2. With none,
				// count is -1 and the loop is skipped.
				int count = (self.X.SignatureHandlerCount - 1);
				int index = 0;
				if ((index <= count))
				{
					count++;
					do
					{
						self.Z(index);
						index++;
					} while (((index != count)))
					;
				}
			}
			finally
			{
				// The document is closed without saving and i() runs, whether or not Z failed.
				self.M(false);
                self.i();
			}
		}

		/// <summary>
		/// Exposed as "Unsign". A valid index removes that one signature, and -1 removes all of
		/// them. Anything below -1 or at or above the count reaches the error, so with 2 signatures
		/// the accepted values are -1, 0 and 1.
		/// </summary>
		[zf("Unsign")]
		public void K(int signatureIndex)
		{
			QUv self = this;
			self.dxq = zE.d();
			try
			{
				bool succeeded = false;
				self.f(true);
				try
				{
					if (((signatureIndex < -1) || (signatureIndex >= self.X.SignatureHandlerCount)))
					{
						zE.f("Failed to load signature data");
					}
					if ((signatureIndex >= 0))
					{
						self.X.RemoveSignature(signatureIndex);
					}
					else
					{
						// Signatures are removed from the last one back, so the index passed is
						// always valid as the count shrinks. The loop ends when the count reaches
						// 0.
						while (true)
						{
							if ((self.X.SignatureHandlerCount <= 0))
							{
								break;
							}
							self.X.RemoveSignature((self.X.SignatureHandlerCount - 1));
						}
					}
					succeeded = true;
				}
				finally
				{
					// i receives true only when removal finished, as in SignDocument's finally.
					self.i(succeeded);
				}
			}
			catch (zi)
			{
				throw ;
			}
			catch (Exception ex)
			{
				Exception error = ex;
				Qys.H(error, "Operation failed");
			}
		}
		public override zp.GL Ly()
		{
			return (QUv.rQ.S);
		}

		/// <summary>
		/// A factory that reports QUv and creates it. Its single instance lives in S.
		/// </summary>
		public new class rQ : QUf.wD
		{
			public rQ()
			{
			}

			public override Type Lr()
			{
				return (typeof(QUv));
			}

			internal static readonly QUv.rQ S = new QUv.rQ();

			public override object kF(object component, object context)
			{
				return new QUv(component, context);
			}
		}
	}
}
