/*
 * Opens and checks an encrypted, signed PDF held in the inherited fah, reporting to the subclass
 * through the abstract callbacks. C unlocks the document: a resets the encryption handler, N asks
 * for a password or recipient certificate through O, fah.Decrypt runs, and g copies permissions. w
 * then rebuilds the per-signature list fbw, with F gathering each signature's certificates, CRLs,
 * OCSP responses and timestamps into fbr, fbs, fbt and fbx. T validates every signature through J
 * on one fresh validator, which Q loads and R and K consult. Certificates in fbr are addressed by
 * the integer index AddCertificate returns, and fby holds the validation moment shared between
 * these steps.
 */
using System;

namespace sbx220x
{
	public abstract class moX : moA
	{
		/// <summary>
		/// Set true when T starts; w clears it, and J clears it whenever a signature's moJ.i is
		/// nonzero.
		/// </summary>
		protected bool fbq;
		/// <summary>
		/// Certificates gathered from signatures and timestamps; moJ.fbj and Ji.m() hold indexes
		/// into it.
		/// </summary>
		protected mmP fbr;
		/// <summary>
		/// CRLs copied from each signature's revocation data and CMS message by AddRevocationInfo
		/// and AddCMSRevocationInfo.
		/// </summary>
		protected mmE fbs;
		/// <summary>
		/// OCSP responses copied from the same sources as fbs.
		/// </summary>
		protected mnv fbt;
		/// <summary>
		/// Certificates from every signature R has processed; w does not clear it, so Q gives them
		/// to the validator for each later signature.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage fbu;
		/// <summary>
		/// CRLs that R has gathered; like fbu, w does not clear it and Q adds it to the validator.
		/// </summary>
		protected SBCRLStorage.TElMemoryCRLStorage fbv;
		/// <summary>
		/// One moJ per signature, in the same order as fah's signatures, so index i here matches
		/// signature i.
		/// </summary>
		protected moP fbw;
		/// <summary>
		/// Timestamp records from every signature, each tagged through Ex with the index of the
		/// signature it belongs to.
		/// </summary>
		protected Jy fbx;
		/// <summary>
		/// Validation moment; an empty value means the code picks a time from timestamps, the
		/// signing time or the current UTC time.
		/// </summary>
		protected DateTime fby;
		/// <summary>
		/// Holds the validation settings and the callbacks the constructor wires to the abstract
		/// methods.
		/// </summary>
		protected LS fbz;
		/// <summary>
		/// Validator created by T for a single pass over all signatures.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator fca;
		/// <summary>
		/// Password that N tries, first as owner password, then as user password.
		/// </summary>
		protected string fcb;
		/// <summary>
		/// Decryption credential; its h_ certificate must hold a private key to match a recipient.
		/// </summary>
		protected mmJ fcc;
		/// <summary>
		/// Certificate storage handed to the public-key security handler, holding only the fcc
		/// certificate.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage fcd;

		/// <summary>
		/// Asks the subclass for a decryption credential; the callback writes its cancel answer
		/// into cancel[0].
		/// </summary>
		protected abstract void O(bool isPublicKey, string issuer, byte[] serialNumber, byte[] subjectKeyIdentifier, bool needCredential, bool[] cancel);
		protected abstract void s(string first, string second, bool[] result);
		protected abstract void b(int index, string first, string second);
		protected abstract void x(int index, string first, string second, string third, int[] result);
		protected abstract void f(string first, string second, string third, int[] result);
		protected abstract void EW(string value, bool[] result);
		protected abstract void t(string first, string second, string third, byte[] data, bool[] result);
		protected abstract void IE(string value);
		protected abstract void Ey(string first, string second);
		protected abstract void EE(int code, string message);
		/// <summary>
		/// Raised before a signature is checked; writing false into validateSignature[0] or
		/// validateChain[0] skips that step.
		/// </summary>
		protected abstract void O(int index, string issuer, byte[] serialNumber, byte[] subjectKeyIdentifier, bool certificateFound, bool[] validateSignature, bool[] validateChain);
		/// <summary>
		/// Reports the signature result held in moJ.fbl: 0 valid, 2 invalid, 4 exception during
		/// validation, 1 not validated.
		/// </summary>
		protected abstract void G(int index, string issuer, byte[] serialNumber, byte[] subjectKeyIdentifier, int validationResult);
		/// <summary>
		/// Raised before each timestamp of the current signature; the two arrays let the callback
		/// skip timestamp or TSA chain validation.
		/// </summary>
		protected abstract void n(int index, string issuer, byte[] serialNumber, byte[] subjectKeyIdentifier, bool certificateFound, bool[] validateTimestamp, bool[] validateChain);
		/// <summary>
		/// Reports one timestamp result: validationResult is Ji.J (0 valid, 2 invalid, 3 no TSA
		/// certificate, 4 exception).
		/// </summary>
		protected abstract void y(int index, string issuer, byte[] serialNumber, byte[] subjectKeyIdentifier, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
		/// <summary>
		/// Reports the outcome of signer chain validation, read back from fbz.
		/// </summary>
		protected abstract void c(int index, string subject, int chainValidationResult, int chainValidationDetails);

		/// <summary>
		/// Resets the encryption handler and then obtains credentials, without decrypting.
		/// </summary>
		protected void w(object sender)
		{
			moX processor = this;
			processor.a();
			processor.N();
		}

		/// <summary>
		/// An already decrypted document only gets its permissions refreshed; an encrypted one
		/// first needs credentials from N, then Decrypt, and g must run last because it reads the
		/// handler after decryption.
		/// </summary>
		protected void C()
		{
			moX processor = this;
			if (fah == null) 
				return;
			if (fah.Decrypted)
			{
				processor.a();
				processor.g();
			}
			else if (fah.Encrypted)
			{
				processor.a();
				processor.N();
				fah.Decrypt();
				processor.g();
			}
		}

		/// <summary>
		/// Gets credentials for whatever handler type the document uses; any other handler type
		/// passes through with no prompt.
		/// </summary>
		protected void N()
		{
			faj.e(fah.EncryptionHandler);
			if (fah.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = fah.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
				// The same fcb is tried as owner password first; only if that fails is it tried as
				// user password.
				passwordHandler.OwnerPassword = fcb;
				bool valid;
				if (passwordHandler.IsOwnerPasswordValid())
					valid = true;
				else
				{
					passwordHandler.UserPassword = fcb;
					valid = passwordHandler.IsUserPasswordValid();
				}
				if (valid)
				{
					// A password that already works is still announced to the callback, with
					// needCredential false.
					bool[] cancelRef = zQ.II(false);
					O(false, "", zQ.g(), zQ.g(), false, cancelRef);
				}
				else
					for (;;)
					{
						// Each pass asks the callback, then rereads fcb, so a password set during
						// the callback is the one tested.
						if (valid)
							break;
						bool[] cancelRef = zQ.II(true);
						O(false, "", zQ.g(), zQ.g(), true, cancelRef);
						bool cancel = zQ.IC(cancelRef);
						passwordHandler.OwnerPassword = fcb;
						if (passwordHandler.IsOwnerPasswordValid())
							valid = true;
						else
						{
							passwordHandler.UserPassword = fcb;
							valid = passwordHandler.IsUserPasswordValid();
						}
						// zQ.o is reached only when the callback asked to cancel and the password
						// still fails.
						if (!valid && cancel)
							zQ.o(26214405, "Invalid password");
					}
			}
			else if (fah.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = fah.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				// Only the first recipient of the first recipient group is matched; a handler with
				// no recipients goes straight to the error.
				if (publicKeyHandler.RecipientGroupCount > 0 && publicKeyHandler[0].RecipientInfoCount > 0)
				{
					SBPKCS7Utils.TElPKCS7Issuer recipient = publicKeyHandler[0].get_RecipientInfos(0);
					bool found = false;
					for (;;)
					{
						// The match is checked before the callback so it can be told whether a
						// credential is still needed, and again after, so a credential supplied
						// during the callback ends the loop.
						if (fcc != null && fcc.h_ != null && fcc.h_.PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, fcc.h_))
							found = true;
						bool[] cancelRef = zQ.II(true);
						O(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !found, cancelRef);
						bool cancel = zQ.IC(cancelRef);
						if (fcc != null && fcc.h_ != null && fcc.h_.PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, fcc.h_))
							found = true;
						if (found)
							break;
						if (cancel)
							zQ.o(26214406, "Failed to decrypt the file");
					}
					// The previous storage is handed to zQ.T and replaced by one holding only the
					// fcc certificate, which the handler then uses to decrypt.
					object storage = fcd; zQ.T(ref storage); fcd = (SBCustomCertStorage.TElCustomCertStorage)storage;
					fcd = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					if (fcc != null)
						fcd.Add(fcc.h_, true);
					publicKeyHandler.CertStorage = fcd;
				}
				else
					zQ.o(26214406, "Failed to decrypt the file");
			}
		}

		protected void a()
		{
			faj.e(fah.EncryptionHandler);
		}

		/// <summary>
		/// Only public-key encryption updates permissions, taken from the first recipient group;
		/// password-encrypted documents leave faj.t as it was.
		/// </summary>
		protected void g()
		{
			if (!fah.Encrypted && !fah.Decrypted)
				return;
			if (fah.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = fah.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				if (publicKeyHandler.RecipientGroupCount > 0)
					faj.t = faj.X(publicKeyHandler[0].Permissions);
			}
		}
		
		/// <summary>
		/// Rebuilds every collected list from scratch, so it must run after decryption and before T
		/// or J, which require fbw to hold one entry per signature.
		/// </summary>
		protected void w()
		{
			moX processor = this;
			fbr.Clear();
			fbs.Clear();
			fbt.Clear();
			fbw.Clear();
			fbx.Clear();
			int last = fah.SignatureCount - 1;
			int i = 0;
			// Loop pattern used throughout: last starts at count − 1 and is raised to count before
			// the do-while, so the body runs count times, and not at all when count is 0.
			if (i <= last)
			{
				last++;
				do
				{
					moJ sigInfo = new moJ();
					try
					{
						sigInfo.L(fah.get_Signatures(i));
					}
					catch (Exception)
					{
						object obj = sigInfo; zQ.T(ref obj); sigInfo = (moJ)obj;
						throw;
					}
					// Only advanced public-key handlers have certificates and timestamps gathered;
					// other signatures still get an entry in fbw so the indexes stay aligned.
					if (fah.get_Signatures(i).Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
						processor.F(sigInfo, fah.get_Signatures(i).Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler, i);
					fbw.J(sigInfo);
					i++;
				} while (!(i == last));
			}
			fbq = false;
		}
		
		/// <summary>
		/// Validates signature index with the given validator, fills its moJ entry and reports each
		/// step through O, G, n, y and c.
		/// </summary>
		protected void J(int index, SBCertValidator.TElX509CertificateValidator validator)
		{
			moX processor = this;
			SBX509.TSBCertificateValidity chainValidity = SBX509.TSBCertificateValidity.cvOk;
			int chainReason = 0;
			// A count mismatch means w has not run since the signature list changed.
			if (fah.SignatureCount != fbw.get_Count())
				zQ.o(1048579, "Signature index is out of bounds");
			SBPDF.TElPDFSignature signature = fah.get_Signatures(index);
			moJ sigInfo = fbw.C(index);
			// fbl stays 1 when the callback turns signature validation off.
			sigInfo.fbl = 1;
			fbz.v();
			validator.InternalLogger.Reset();
			if (signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
			{
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
				bool validateSignature = true;
				bool validateChain = true;
				bool[] validateSignatureRef = zQ.II(validateSignature);
				bool[] validateChainRef = zQ.II(validateChain);
				bool valid;
				// certificateFound is true only when F stored a signer certificate, giving fbj a
				// non-negative index into fbr.
				if (handler.CMS.SignatureCount > 0)
					O(index, handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, sigInfo.fbj >= 0, validateSignatureRef, validateChainRef);
				else
					O(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), sigInfo.fbj >= 0, validateSignatureRef, validateChainRef);
				validateSignature = zQ.IC(validateSignatureRef);
				validateChain = zQ.IC(validateChainRef);
				if (validateSignature)
				{
					// Q must run first so the handler and validator see this signature's embedded
					// certificates and revocation data.
					processor.Q(handler, validator);
					try
					{
						processor.v(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
						processor.v(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
						// Valid needs both a correct signature and coverage of the document; an
						// exception from either is recorded as 4.
						valid = signature.Validate(true) && signature.IsDocumentSigned();
						sigInfo.t = handler.UsePSS;
						// R runs after validation and adds this signature's revocation data to fbu
						// and fbv, which Q gives to the validator for signatures checked later.
						processor.R(handler, validator);
						if (valid)
							sigInfo.fbl = 0;
						else
							sigInfo.fbl = 2;
					}
					catch (Exception)
					{
						sigInfo.fbl = 4;
					}
					// A document timestamp carries its own time, so that time becomes fbg only
					// when the signature is valid.
					if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
					{
						if (sigInfo.fbl == 0)
							sigInfo.fbg = handler.DocumentTimestamp.Time;
						sigInfo.C = zQ.g(handler.DocumentTimestamp.Time);
						// The TSA name is kept only when it is a URI; any other name type, or no
						// name, gives an empty string.
						if (handler.DocumentTimestamp.TSANameSet && !handler.DocumentTimestamp.TSAName.IsEmpty) if (handler.DocumentTimestamp.TSAName.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) sigInfo.fbp = handler.DocumentTimestamp.TSAName.UniformResourceIdentifier; else  sigInfo.fbp = ""; else  sigInfo.fbp = "";
						// Accuracy is stored in microseconds: 1 s, 500 ms and 0 µs give 1,000,000
						// + 500,000 + 0 = 1,500,000.
						if (handler.DocumentTimestamp.AccuracySet)
							sigInfo.fbo = handler.DocumentTimestamp.AccuracySec * 1000000 + handler.DocumentTimestamp.AccuracyMilli * 1000 + handler.DocumentTimestamp.AccuracyMicro;
						else
							sigInfo.fbo = 0;
						sigInfo.U = SBBufferUtils.__Global.BinaryToString(handler.DocumentTimestamp.SerialNumber);
					}
					if (handler.CertIDCount > 0)
						G(index, handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, sigInfo.fbl);
					else
						G(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), sigInfo.fbl);
					DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					bool timestampValid = false;
					SBX509.TSBCertificateValidity tsaValidity = SBX509.TSBCertificateValidity.cvStorageError;
					int tsaReason = 0;
					int timestampIndex = 0;
					// Only fbx entries tagged with this signature are processed; timestampIndex
					// counts them in the order F added them.
					int last = fbx.get_Count() - 1;
					int i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							if (fbx.C(i).u() == index)
							{
								SBCMS.TElCMSTimestamp cmsTimestamp;
								SBTSPClient.TElClientTSPInfo tspInfo;
								// F added CMS timestamps first and the VRI timestamp last, so with
								// two CMS timestamps and a VRI timestamp, matches 0 and 1 map to
								// CMS timestamps 0 and 1 and match 2 maps to the VRI timestamp.
								if (timestampIndex == handler.CMS[0].TimestampCount && handler.VRITimestamp != null)
								{
									cmsTimestamp = null;
									tspInfo = handler.VRITimestamp;
								}
								else
								{
									// More tagged entries than timestamps on the handler is
									// reported through zQ.o.
									if (timestampIndex >= handler.CMS[0].TimestampCount) 
										zQ.o(1048579, "Inconsistent state");
									cmsTimestamp = handler.CMS[0].get_Timestamps(timestampIndex);
									tspInfo = cmsTimestamp.Info;
								}
								bool validateTimestamp = true;
								bool validateTsaChain = true;
								bool[] validateTimestampRef = zQ.II(validateTimestamp);
								bool[] validateTsaChainRef = zQ.II(validateTsaChain);
								this.n(i, fbx.C(i).Tv(), fbx.C(i).TS(), fbx.C(i).Tj(), fbx.C(i).m() >= 0, validateTimestampRef, validateTsaChainRef);
								validateTimestamp = zQ.IC(validateTimestampRef);
								validateTsaChain = zQ.IC(validateTsaChainRef);
								if (fbz.a().Count != fbz.jv().get_Count())
									fbz.Q();
								SBX509.TElX509Certificate tsaCertificate;
								// A negative m() means F found no signer certificate; one found
								// now is cloned into fbr and its index stored with EV, so later
								// passes reuse it.
								if (fbx.C(i).m() < 0)
								{
									tsaCertificate = fbx.C(i).Eb(fbz.a());
									if (tsaCertificate != null)
									{
										mmJ holder = new mmJ();
										tsaCertificate.Clone(holder.h_, false);
										fbx.C(i).EV(fbr.J(holder));
									}
								}
								else
									tsaCertificate = fbr.R(fbx.C(i).m()).h_;
								// Reset for each timestamp, so after the loop timestampValid and
								// tsaValidity reflect the last matching timestamp, which is what
								// the upgrade check near the end reads.
								timestampValid = false;
								// J is left unchanged when the callback skips validation and a TSA
								// certificate exists; without a certificate it becomes 3.
								if (validateTimestamp && !(tsaCertificate == null))
								{
									try
									{
										if (cmsTimestamp != null)
											timestampValid = cmsTimestamp.Validate();
										else
											timestampValid = handler.ValidateVRITimestamp();
										if (timestampValid)
											fbx.C(i).J = 0;
										else
											fbx.C(i).J = 2;
									}
									catch (Exception)
									{
										timestampValid = false;
										fbx.C(i).J = 4;
									}
								}
								else if (tsaCertificate == null)
									fbx.C(i).J = 3;
								if (validateTsaChain && !(tsaCertificate == null))
								{
									processor.v(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", validator);
									DateTime tsaValidationTime;
									// Legacy mode checks the TSA chain at the timestamp's own
									// time; otherwise at fby, which T may have taken from a later
									// signature.
									if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
										tsaValidationTime = tspInfo.Time;
									else
										tsaValidationTime = fby;
									if (cmsTimestamp != null)
										validator.Validate(tsaCertificate, cmsTimestamp.Certificates, false, tsaValidationTime, ref tsaValidity, ref tsaReason);
									else
										validator.Validate(tsaCertificate, (SBCustomCertStorage.TElCustomCertStorage)null, false, tsaValidationTime, ref tsaValidity, ref tsaReason);
									fbx.C(i).d_ = mnK.S(tsaValidity);
									fbx.C(i).IE(mnK.R(tsaReason));
									if (validator != null)
									{
										fbx.C(i).II(validator.InternalLogger.Log.Text);
										validator.InternalLogger.Reset();
									}
								}
								// validationTime keeps the earliest time of the fully trusted
								// timestamps: good timestamps at 10:00 and 09:00 leave 09:00.
								if (timestampValid && validateTsaChain && tsaValidity == SBX509.TSBCertificateValidity.cvOk && (!SBDateUtils.__Global.IsEmptyDateTime(validationTime) ? SBDateUtils.__Global.DateTimeAfter(validationTime, tspInfo.Time) : true))
									validationTime = tspInfo.Time;
								y(i, fbx.C(i).Tv(), fbx.C(i).TS(), fbx.C(i).Tj(), fbx.C(i).Tl(), fbx.C(i).J, fbx.C(i).d_, fbx.C(i).Th());
								timestampIndex++;
							}
							i++;
						} while (!(i == last));
					}
					// fbg, the signature's proven existence time, is set only when some timestamp
					// passed every check.
					if (!SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						sigInfo.fbg = validationTime;
					// The chain is checked at fby when it is set (in non-legacy mode only if it is
					// earlier than the timestamp time); with no fby and no timestamp time, legacy
					// mode uses the signing time if present, and both modes otherwise use the
					// current UTC time.
					if (validateChain)
					{
						if (!SBDateUtils.__Global.IsEmptyDateTime(fby))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
								validationTime = fby;
							else if (!SBDateUtils.__Global.IsEmptyDateTime(validationTime) ? SBDateUtils.__Global.DateTimeAfter(validationTime, fby) : true)
								validationTime = fby;
						}
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
								if (!SBDateUtils.__Global.IsEmptyDateTime(sigInfo.H.SigningTime))
									validationTime = sigInfo.H.SigningTime;
								else
									validationTime = SBDateUtils.__Global.DateTimeUtcNow();
							else validationTime = SBDateUtils.__Global.DateTimeUtcNow();
						int certIndex = -1;
						// For signatures other than RSA-SHA1, the signer certificate is found from
						// the first CertID, by subject key identifier or by issuer and serial
						// number; RSA-SHA1 takes the first chain entry.
						if (handler.SignatureType != SBPDFSecurity.TSBPDFPublicKeySignatureType.pstX509RSASHA1)
						{
							if (handler.CertIDCount > 0)
							{
								SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
								try
								{
									lookup.Criteria = 0;
									lookup.Options = 2;
									if (handler.get_CertIDs(0).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
									{
										lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
										lookup.Criteria = 128;
									}
									else
									{
										lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
										lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
										lookup.Criteria = 1025;
									}
									certIndex = handler.Certificates.FindFirst(lookup);
								}
								finally
								{
									object obj = lookup; zQ.T(ref obj); lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
								}
							}
						}
						else if (handler.Certificates.ChainCount > 0)
							certIndex = handler.Certificates.get_Chains(0);
						// With no signer certificate found, the chain is not validated and c is
						// not raised.
						if (certIndex > -1)
						{
							processor.v(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
							processor.v(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
							validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage)null, false, validationTime, ref chainValidity, ref chainReason);
							sigInfo.fbm = chainValidity;
							sigInfo.O = chainReason;
							fbz.je(mnK.S(chainValidity));
							fbz.jl(mnK.R(chainReason));
							fbz.jW(validator.InternalLogger.Log.Text);
							sigInfo.fbn = fbz.jt();
							int upgrade;
							// fbd can move from 1 or 2 to 3 only after a good chain, and only when
							// K finds every certificate, CRL and OCSP response the validator used
							// embedded in the document, and the last timestamp and its TSA chain
							// were also good.
							if (sigInfo.fbm == SBX509.TSBCertificateValidity.cvOk)
							{
								switch (sigInfo.fbd)
								{
									case 1:
									case 2:
										upgrade = 1;
										break;
									default:
										upgrade = 0;
										break;
								}
							}
							else
								upgrade = 0;
							if (upgrade != 0)
								if (processor.K(validator, handler) && handler.TimestampCount > 0 && timestampValid && tsaValidity == SBX509.TSBCertificateValidity.cvOk)
									sigInfo.fbd = 3;
							c(index, handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), fbz.jS(), fbz.jP());
						}
					}
				}
				else
					sigInfo.fbl = 1;
			}
			else
				zQ.o(26214410, "Security handler not found");
			// Any signature with a nonzero i clears fbq, which T set to true before the run.
			if (sigInfo.i != 0)
				fbq = false;
		}

		/// <summary>
		/// Validates all signatures with one new validator, registered with fbz.R() for the run and
		/// unregistered in finally, which also restores fby.
		/// </summary>
		protected void T()
		{
			moX processor = this;
			fbq = true;
			DateTime savedTime = fby;
			fca = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				((mnF)fbz).R().T(fca);
				int bound, i;
				// Legacy mode checks signatures first to last with fby as the caller set it.
				if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
				{
					bound = fah.SignatureCount - 1;
					i = 0;
					if (i <= bound)
					{
						bound++;
						do
						{
							processor.J(i, fca);
							i++;
						} while (!(i == bound));
					}
				}
				else
				{
					// Otherwise signatures run last to first, so a later signature's moJ results
					// are already filled in when an earlier one is checked.
					bound = 0;
					i = fah.SignatureCount - 1;
					if (i >= bound)
					{
						bound--;
						do
						{
							fby = savedTime;
							int next = i + 1;
							// fby becomes the fbg of the nearest later signature with i == 0, a
							// cvOk chain and a set fbg, if that time is earlier than fby: with fby
							// empty and signature 2 timestamped at 12:00, signature 1 is checked
							// at 12:00.
							for (;;)
							{
								if (next >= fah.SignatureCount)
									break;
								moJ later = fbw.C(next);
								if (later.i == 0 && later.fbm == SBX509.TSBCertificateValidity.cvOk && !SBDateUtils.__Global.IsEmptyDateTime(later.fbg))
								{
									if (!SBDateUtils.__Global.IsEmptyDateTime(fby) ? SBDateUtils.__Global.DateTimeAfter(fby, later.fbg) : true)
										fby = later.fbg;
									break;
								}
								next++;
							}
							processor.J(i, fca);
							i--;
						} while (!(i == bound));
					}
				}
			}
			finally
			{
				((mnF)fbz).R().h(fca);
				object obj = fca; zQ.T(ref obj); fca = (SBCertValidator.TElX509CertificateValidator)obj;
				fby = savedTime;
			}
		}
		
		/// <summary>
		/// Gathers the signer certificate, bundled certificates, revocation data and timestamps of
		/// signature index into the shared lists.
		/// </summary>
		protected void F(moJ sigInfo, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, int index)
		{
			moX processor = this;
			SBX509.TElX509Certificate certificate = handler.GetSignerCertificate();
			if (certificate != null)
			{
				sigInfo.fbj = processor.AddCertificate(certificate);
				sigInfo.J = certificate.SubjectRDN.SaveToDNString();
			}
			// Certificates embedded in the handler and in its DSS data are passed to mnC.X
			// together with fbr.
			mnC.X(handler.Certificates, fbr, false);
			mnC.X(handler.DSSRevocationInfo.Certificates, fbr, false);
			processor.AddRevocationInfo(handler.DSSRevocationInfo);
			processor.AddRevocationInfo(handler.RevocationInfo);
			processor.AddCMSRevocationInfo(handler.CMS);
			Ji timestampInfo;
			// Each CMS timestamp becomes a Ji tagged with index; J relies on these coming before
			// the VRI timestamp.
			if (handler.CMS.SignatureCount > 0 && handler.CMS[0].TimestampCount > 0)
			{
				int last = handler.CMS[0].TimestampCount - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						timestampInfo = new Ji();
						timestampInfo.Et(handler.CMS[0].get_Timestamps(i).Info);
						timestampInfo.Es(SBCMS.TSBCMSTimestampType.cvtGeneric);
						certificate = handler.CMS[0].get_Timestamps(i).Info.GetSignerCertificate();
						if (certificate != null)
						{
							timestampInfo.EV(processor.AddCertificate(certificate));
							timestampInfo.EU(certificate.SubjectRDN.SaveToDNString());
						}
						mnC.X(handler.CMS[0].get_Timestamps(i).Info.Certificates, fbr, false);
						timestampInfo.Ex(index);
						fbx.J(timestampInfo);
						i++;
					} while (!(i == last));
				}
				sigInfo.fbk = true;
			}
			else
				sigInfo.fbk = false;
			// The VRI timestamp is appended last and also sets fbk.
			if (handler.VRITimestamp != null)
			{
				timestampInfo = new Ji();
				timestampInfo.Et(handler.VRITimestamp);
				timestampInfo.Es(SBCMS.TSBCMSTimestampType.cvtGeneric);
				certificate = handler.VRITimestamp.GetSignerCertificate();
				if (certificate != null)
				{
					timestampInfo.EV(processor.AddCertificate(certificate));
					timestampInfo.EU(certificate.SubjectRDN.SaveToDNString());
				}
				mnC.X(handler.VRITimestamp.Certificates, fbr, false);
				timestampInfo.Ex(index);
				fbx.J(timestampInfo);
				sigInfo.fbk = true;
			}
			// fbh stores the signature's hash algorithm after conversion by mnK.TD.
			sigInfo.fbh = mnK.TD(handler.HashAlgorithm);
		}

		/// <summary>
		/// Adds this signature's embedded certificates and CRLs to fbu and fbv for later
		/// signatures, and gives its OCSP responses to the validator.
		/// </summary>
		protected void R(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			mnC.X(handler.RevocationInfo.Certificates, fbr, false);
			handler.RevocationInfo.Certificates.ExportTo(fbu);
			handler.DSSRevocationInfo.Certificates.ExportTo(fbu);
			int last = handler.RevocationInfo.CRLCount - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					fbv.Add(handler.RevocationInfo[i]);
					i++;
				} while (!(i == last));
			}
			last = handler.DSSRevocationInfo.CRLCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					fbv.Add(handler.DSSRevocationInfo[i]);
					i++;
				} while (!(i == last));
			}
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = handler.RevocationInfo.OCSPResponseCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// A response that fails to load or to be added is skipped; null response
						// bytes are loaded with size 0.
						try
						{
							SBOCSPClient.TElOCSPResponse target = response;
							byte[] data = handler.RevocationInfo.get_OCSPResponses(i);
							int offset = 0;
							byte[] sizeSource = handler.RevocationInfo.get_OCSPResponses(i);
							int size;
							if (sizeSource != null)
								size = sizeSource.Length;
							else
								size = 0;
							target.Load(data, offset, size);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						i++;
					} while (!(i == last));
				}
				last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						try
						{
							SBOCSPClient.TElOCSPResponse target = response;
							byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(i);
							int offset = 0;
							byte[] sizeSource = handler.DSSRevocationInfo.get_OCSPResponses(i);
							int size;
							if (sizeSource != null)
								size = sizeSource.Length;
							else
								size = 0;
							target.Load(data, offset, size);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						i++;
					} while (!(i == last));
				}
			}
			finally
			{
				object obj = response; zQ.T(ref obj); response = (SBOCSPClient.TElOCSPResponse)obj;
			}
		}
		
		/// <summary>
		/// Prepares the handler and validator for one signature: the handler gets its options from
		/// fbz and a validation moment (fby, or the current UTC time when empty).
		/// </summary>
		protected void Q(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			handler.ForceCompleteChainValidation = fbz.ju();
			handler.IgnoreChainValidationErrors = fbz.jl();
			handler.OfflineMode = fbz.je();
			handler.DeepValidation = false;
			if (!SBDateUtils.__Global.IsEmptyDateTime(fby))
				handler.ValidationMoment = fby;
			else
				handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
			fbz.e();
			// All known and trusted data is cleared first so nothing from the previous signature
			// remains, except what is re-added below.
			validator.ClearTrustedCertificates();
			validator.ClearBlockedCertificates();
			validator.ClearKnownCertificates();
			validator.ClearKnownCRLs();
			validator.ClearKnownOCSPResponses();
			// fbz.a adds its own data to the validator before this signature's certificates, CRLs
			// and OCSP responses are added.
			fbz.a(validator);
			validator.AddKnownCertificates(handler.Certificates);
			int last = handler.RevocationInfo.CRLCount - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					((mnF)fbz).D().Add(handler.RevocationInfo[i]);
					i++;
				} while (!(i == last));
			}
			last = handler.DSSRevocationInfo.CRLCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					((mnF)fbz).D().Add(handler.DSSRevocationInfo[i]);
					i++;
				} while (!(i == last));
			}
			validator.AddKnownCRLs(((mnF)fbz).D());
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = handler.RevocationInfo.OCSPResponseCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						try
						{
							SBOCSPClient.TElOCSPResponse target = response;
							byte[] data = handler.RevocationInfo.get_OCSPResponses(i);
							int offset = 0;
							byte[] sizeSource = handler.RevocationInfo.get_OCSPResponses(i);
							int size;
							if (sizeSource != null)
								size = sizeSource.Length;
							else
								size = 0;
							target.Load(data, offset, size);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						i++;
					} while (!(i == last));
				}
				last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						try
						{
							SBOCSPClient.TElOCSPResponse target = response;
							byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(i);
							int offset = 0;
							byte[] sizeSource = handler.DSSRevocationInfo.get_OCSPResponses(i);
							int size;
							if (sizeSource != null)
								size = sizeSource.Length;
							else
								size = 0;
							target.Load(data, offset, size);
							validator.AddKnownOCSPResponses(response);
						}
						catch (Exception)
						{
						}
						i++;
					} while (!(i == last));
				}
			}
			finally
			{
				object obj = response; zQ.T(ref obj); response = (SBOCSPClient.TElOCSPResponse)obj;
			}
			// fbu and fbv add data R gathered from signatures already validated in this pass.
			validator.AddKnownCertificates(fbu);
			validator.AddKnownCRLs(fbv);
		}
		
		/// <summary>
		/// Returns true only when every certificate, CRL and OCSP response the validator used
		/// appears in this signature's RevocationInfo or DSSRevocationInfo; the first missing item
		/// returns false, and empty lists return true.
		/// </summary>
		protected bool K(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			moX processor = this;
			bool result = false;
			int last = validator.UsedCertificates.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (!(handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[i]) >= 0) && !(handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[i]) >= 0))
						return result;
					i++;
				} while (!(i == last));
			}
			last = validator.UsedCRLs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (!processor.ContainsCRL(handler.RevocationInfo, validator.UsedCRLs[i]) && !processor.ContainsCRL(handler.DSSRevocationInfo, validator.UsedCRLs[i]))
						return result;
					i++;
				} while (!(i == last));
			}
			last = validator.UsedOCSPResponses.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (!processor.ContainsOCSPResponse(handler.RevocationInfo, validator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse) && !processor.ContainsOCSPResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse))
						return result;
					i++;
				} while (!(i == last));
			}
			return true;
		}

		/// <summary>
		/// Password accessors read and write fcb; N uses the current value on each attempt.
		/// </summary>
		public string h() => fcb;

		public void i(string value) => fcb = value;

		public mmJ S() => fcc;

		/// <summary>
		/// The previous credential is handed to zQ.T; a non-null value is cloned, including its
		/// private key, into a new mmJ instead of being kept by reference.
		/// </summary>
		public void g(mmJ value)
		{
			object obj = fcc; zQ.T(ref obj); fcc = (mmJ)obj;
			if (value != null)
			{
				fcc = new mmJ();
				value.h_.Clone(fcc.h_, true);
			}
		}

		public mmP o() => fbr;

		public mmE J() => fbs;

		public mnv D() => fbt;

		public moP e() => fbw;

		public Jy p() => fbx;

		/// <summary>
		/// Validation moment as text, converted with zQ.g and parsed back with zQ.w.
		/// </summary>
		public string L() => zQ.g(fby);

		public void D(string value) => fby = zQ.w(value);

		/// <summary>
		/// Resolves a named value by case-insensitive name and falls back to base.ys for unknown
		/// names.
		/// </summary>
		protected override string ys(string name)
		{
			string subName = null;
			int index = 0;
			string result;
			// Names starting with SignatureDTS return "" when no document is loaded, or when the
			// part after the prefix names no known field.
			if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true)) result = Eb().En(faj.V); else if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true)) result = Eb().En((long)faj.fax); else if (SBStrUtils.__Global.StringEquals(name, "EncryptionHandlerName", true)) result = Eb().En(faj.v); else if (SBStrUtils.__Global.StringStartsWith(name, "SignatureDTS", true))
			{
				result = Eb().En("");
				if (fah != null)
				{
					// The 12 characters removed are the SignatureDTS prefix; mHL.J reads the index
					// and field name from what is left, using the fbw count.
					string rest = SBStrUtils.__Global.StringRemove(name, 0, 12);
					mHL.J(rest, fbw.get_Count(), ref index, ref subName);
					moJ sigInfo = fbw.N(index);
					if (zQ.p(subName, "Accuracy")) result = Eb().En(sigInfo.fbo); else if (zQ.p(subName, "SerialNumber")) result = Eb().En(sigInfo.U); else if (zQ.p(subName, "TSAName")) result = Eb().En(sigInfo.fbp); else if (zQ.p(subName, "Time")) result = Eb().En(sigInfo.C);
				}
			}
			else 
				result = base.ys(name);
			return result;
		}

		/// <summary>
		/// Starts with an empty password and no credential, creates the lists, and routes fbz and
		/// fbz.R() events to the abstract methods, so subclasses receive them without registering
		/// handlers.
		/// </summary>
		public moX(object owner, object context) : base(owner, context)
		{
			fcb = "";
			fcd = null;
			fcc = null;
			fbr = new mmP();
			fbs = new mmE();
			fbt = new mnv();
			fbw = new moP();
			fbx = new Jy();
			fbu = new SBCustomCertStorage.TElMemoryCertStorage();
			fbv = new SBCRLStorage.TElMemoryCRLStorage();
			fbq = false;
			fbz = new LS();
			fbz.w(new Li(s));
			fbz.u(new Ly(EW));
			fbz.Z(new LW(t));
			fbz.ed(new Lo(IE));
			fbz.ee(new LF(Ey));
			((mnF)fbz).R().J(new mnm(b));
			((mnF)fbz).R().D(new mnn(x));
			((mnF)fbz).R().e(new mnt(f));
			((mnF)fbz).R().p(new mnQ(EE));
			((mnF)fbz).R().L(new mni(EW));
			((mnF)fbz).R().Z(new mny(t));
			((mnF)fbz).R().Iy(new mnW(IE));
			((mnF)fbz).R().II(new mno(Ey));
			// Both fbz flags start false.
			fbz.jQ(false);
			fbz.jf(false);
			fca = null;
		}

		/// <summary>
		/// Hands every owned object to zQ.T before the base class does the same for its own state.
		/// </summary>
		public override void Es()
		{
			object obj = fcc; zQ.T(ref obj); fcc = (mmJ)obj;
			obj = fcd; zQ.T(ref obj); fcd = (SBCustomCertStorage.TElCustomCertStorage)obj;
			obj = fbr; zQ.T(ref obj); fbr = (mmP)obj;
			obj = fbs; zQ.T(ref obj); fbs = (mmE)obj;
			obj = fbt; zQ.T(ref obj); fbt = (mnv)obj;
			obj = fbw; zQ.T(ref obj); fbw = (moP)obj;
			obj = fbx; zQ.T(ref obj); fbx = (Jy)obj;
			obj = fbz; zQ.T(ref obj); fbz = (LS)obj;
			obj = fca; zQ.T(ref obj); fca = (SBCertValidator.TElX509CertificateValidator)obj;
			obj = fbu; zQ.T(ref obj); fbu = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = fbv; zQ.T(ref obj); fbv = (SBCRLStorage.TElMemoryCRLStorage)obj;
			base.Es();
		}

		/// <summary>
		/// Eb returns the single shared Ag instance describing this type.
		/// </summary>
		public override zm.pZ Eb() => Ag.g;

		public class Ag : moA.AO
		{
			public Ag()
			{
			}
			public override Type Ef() => typeof(moX);
			internal static readonly moX.Ag g = new moX.Ag();
			/// <summary>
			/// Creating an instance through yW throws because moX is abstract; subclasses supply
			/// their own descriptor.
			/// </summary>
			public override object yW(object owner, object context) => throw new Exception("abstract method");
		}

		/// <summary>
		/// Clones the certificate into a new mmJ and returns the index fbr.J gives it, which
		/// moJ.fbj and Ji.EV store.
		/// </summary>
		private int AddCertificate(SBX509.TElX509Certificate certificate)
		{
			mmJ holder = new mmJ();
			certificate.Clone(holder.h_, false);
			return fbr.J(holder);
		}

		/// <summary>
		/// Copies CRLs into fbs and OCSP responses into fbt; a null argument adds nothing.
		/// </summary>
		private void AddRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
		{
			if (revocationInfo == null)
				return;
			int last = revocationInfo.CRLCount - 1;
			int i = 0;
			object obj;
			if (i <= last)
			{
				last++;
				do
				{
					// A CRL that fails to copy is handed to zQ.T and the exception propagates,
					// which stops the rest of the list.
					mmX crl = new mmX();
					try
					{
						((SBCRL.TElCertificateRevocationList)crl.y).Assign(revocationInfo[i]);
					}
					catch (Exception)
					{
						obj = crl; zQ.T(ref obj); crl = (mmX)obj;
						throw;
					}
					fbs.J(crl);
					i++;
				} while (!(i == last));
			}
			// One response object is reused for every load; each loaded response is copied into
			// its own mmz before being added to fbt.
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = revocationInfo.OCSPResponseCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						try
						{
							SBOCSPClient.TElOCSPResponse target = response;
							byte[] data = revocationInfo.get_OCSPResponses(i);
							int offset = 0;
							byte[] sizeSource = revocationInfo.get_OCSPResponses(i);
							int size;
							if (sizeSource != null)
								size = sizeSource.Length;
							else
								size = 0;
							target.Load(data, offset, size);
							mmz responseHolder = new mmz();
							try
							{
								responseHolder.y.Assign(response);
							}
							catch (Exception)
							{
								obj = responseHolder; zQ.T(ref obj); responseHolder = (mmz)obj;
								throw;
							}
							fbt.J(responseHolder);
						}
						catch (Exception)
						{
						}
						i++;
					} while (!(i == last));
				}
			}
			finally
			{
				obj = response; zQ.T(ref obj); response = (SBOCSPClient.TElOCSPResponse)obj;
			}
		}

		/// <summary>
		/// Same as AddRevocationInfo but reads from the CMS message's own CRL and OCSP lists.
		/// </summary>
		private void AddCMSRevocationInfo(SBCMS.TElSignedCMSMessage message)
		{
			byte[] buffer = null;
			if (message == null)
				return;
			int last = message.CRLs.Count - 1;
			int i = 0;
			object obj;
			if (i <= last)
			{
				last++;
				do
				{
					mmX crl = new mmX();
					try
					{
						((SBCRL.TElCertificateRevocationList)crl.y).Assign(message.CRLs[i]);
					}
					catch (Exception)
					{
						obj = crl; zQ.T(ref obj); crl = (mmX)obj;
						throw;
					}
					fbs.J(crl);
					i++;
				} while (!(i == last));
			}
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				last = message.OCSPResponses.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						try
						{
							int size = 0;
							// The first Save, with a null buffer, reports the required size; the
							// buffer is then sized with SetLength and filled by the second Save.
							message.OCSPResponses[i].Save(ref buffer, 0, ref size);
							SBUtils.__Global.SetLength(ref buffer, size);
							message.OCSPResponses[i].Save(ref buffer, 0, ref size);
							response.Load(buffer, 0, size);
							mmz responseHolder = new mmz();
							try
							{
								responseHolder.y.Assign(response);
							}
							catch (Exception)
							{
								obj = responseHolder; zQ.T(ref obj); responseHolder = (mmz)obj;
								throw;
							}
							fbt.J(responseHolder);
						}
						catch (Exception)
						{
						}
						i++;
					} while (!(i == last));
				}
			}
			finally
			{
				obj = response; zQ.T(ref obj); response = (SBOCSPClient.TElOCSPResponse)obj;
			}
		}

		/// <summary>
		/// True when any CRL in revocationInfo has the same size and bytes as crl; the size test
		/// skips the byte comparison for most non-matches.
		/// </summary>
		private bool ContainsCRL(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl)
		{
			bool found = false;
			int last = revocationInfo.CRLCount - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (revocationInfo[i].CRLSize == crl.CRLSize && SBBufferUtils.__Global.CompareContent(revocationInfo[i].CRLBinary, crl.CRLBinary))
					{
						found = true;
						break;
					}
					i++;
				} while (!(i == last));
			}
			return found;
		}

		/// <summary>
		/// True when any stored OCSP response has bytes equal to response; a null response is not
		/// guarded against.
		/// </summary>
		private bool ContainsOCSPResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response)
		{
			bool found = false;
			int last = revocationInfo.OCSPResponseCount - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (response.EqualsToBytes(revocationInfo.get_OCSPResponses(i)))
					{
						found = true;
						break;
					}
					i++;
				} while (!(i == last));
			}
			return found;
		}
	}
}
