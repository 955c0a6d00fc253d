/*
 * Decrypts the PDF held in erl and then collects and checks its signatures and timestamps, sending
 * questions and results out through the abstract Do* methods that subclasses implement.
 * DecryptDocument picks the path: it re-applies permissions when erl is already decrypted, or runs
 * SetupDecryption, Decrypt and UpdatePermissions when it is encrypted. Signature work has two
 * phases that share the certificates, crls, ocspResponses, signatures and timestamps lists.
 * CollectSignatures fills those lists in the same order as erl's signatures, and
 * ValidateSignatures must come after it, because ValidateSignature calls Hl.x when the two
 * signature counts differ. The constructor routes validationSettings callbacks to the Do* methods,
 * and NV hands every owned object field to Hl.NK.
 */
using System;

namespace sbx220G
{
	public abstract class oRU : oRl
	{
		/// <summary>
		/// Set to true when ValidateSignatures starts and cleared by ValidateSignature for any
		/// signature whose info.w is nonzero; CollectSignatures sets it to false.
		/// </summary>
		protected bool allSignaturesValid;
		protected Zg certificates;
		protected ZR crls;
		protected ZI ocspResponses;
		/// <summary>
		/// knownCertificates and knownCRLs grow in CollectRevocationInfo after each signature is
		/// checked, and PrepareValidator adds them to the validator. A later signature therefore
		/// also sees the revocation data of the signatures checked before it.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage knownCertificates;
		protected SBCRLStorage.TElMemoryCRLStorage knownCRLs;
		protected oRT signatures;
		protected Tf timestamps;
		/// <summary>
		/// An empty DateTime means no fixed moment. When one is set, it overrides the
		/// chain-validation time in ValidateSignature and is copied to the handler's
		/// ValidationMoment in PrepareValidator.
		/// </summary>
		protected System.DateTime validationMoment;
		protected To validationSettings;
		protected SBCertValidator.TElX509CertificateValidator certificateValidator;
		/// <summary>
		/// Starts as "". SetupDecryption tries it first as the owner password and then as the user
		/// password, and reads it again after each DoDecryptionInfoNeeded call.
		/// </summary>
		protected string password;
		/// <summary>
		/// Holds a private copy made by T. SetupDecryption accepts it only when its certificate has
		/// a private key and matches recipient 0.
		/// </summary>
		protected Zo decryptionCertificate;
		protected SBCustomCertStorage.TElCustomCertStorage decryptionCertStorage;
		/// <summary>
		/// The cancel array carries a single value in and out: SetupDecryption fills it before the
		/// call and reads it back afterwards. needCredential is true when the credential now on
		/// hand does not open the document.
		/// </summary>
		protected abstract void DoDecryptionInfoNeeded(bool publicKey, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] cancel);
		protected abstract void DoTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		protected abstract void DoChainElementEvent(int kind, string certRDN, string caCertRDN);
		protected abstract void DoChainElementDownload(int kind, string certRDN, string caCertRDN, string location, int[] action);
		protected abstract void DoChainElementEvent(string certRDN, string caCertRDN, string location, int[] action);
		protected abstract void DoTLSHandshake(string host, bool[] abort);
		protected abstract void DoTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		protected abstract void DoTLSShutdown(string host);
		protected abstract void DoNotification(string eventId, string eventParam);
		protected abstract void DoError(int errorCode, string description);
		/// <summary>
		/// certFound is info.esv &gt;= 0. The handler may clear the values in validateSignature and
		/// validateChain to skip either check for this signature.
		/// </summary>
		protected abstract void DoSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
		protected abstract void DoSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
		protected abstract void DoTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
		protected abstract void DoTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
		protected abstract void DoChainValidated(int index, string subjectRDN, int validationResult, int validationDetails);
		/// <summary>
		/// Assigns the handler and sets up credentials like the encrypted branch of
		/// DecryptDocument, but does not decrypt and does not update permissions.
		/// </summary>
		protected void PrepareDecryption(Object state)
		{
			AssignEncryptionHandler();
			SetupDecryption();
		}
		protected void DecryptDocument()
		{
			// With no erl loaded there is nothing to decrypt, so the method returns without
			// raising an error.
			if (erl == null)
				return;
			// An already decrypted document asks for no credentials again; only the handler link
			// and the permissions are refreshed.
			if (erl.Decrypted)
			{
				AssignEncryptionHandler();
				UpdatePermissions();
			}
			else if (erl.Encrypted)
			{
				// The order matters. The handler has to be assigned and credentials installed
				// before Decrypt, and permissions can be read only after it.
				AssignEncryptionHandler();
				SetupDecryption();
				erl.Decrypt();
				UpdatePermissions();
			}
		}
		protected void SetupDecryption()
		{
			ern.h(erl.EncryptionHandler);
			bool[] cancelBox;
			bool cancel;
			// Password handler: the same password string is tried as the owner password first and
			// then as the user password.
			if (erl.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = erl.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
				bool passwordValid;
				passwordHandler.OwnerPassword = password;
				if (passwordHandler.IsOwnerPasswordValid())
					passwordValid = true;
				else
				{
					passwordHandler.UserPassword = password;
					passwordValid = passwordHandler.IsUserPasswordValid();
				}
				// When the stored password already works, the handler is still told about
				// decryption, with needCredential false and cancel preset to false, so nothing is
				// asked of it.
				if (passwordValid)
				{
					cancelBox = Hl.tQ(false);
					DoDecryptionInfoNeeded(false, "", Hl.tC(), Hl.tC(), false, cancelBox);
				}
				else
					while (!passwordValid)
					{
						// Each round presets cancel to true and asks for a credential. The
						// password field is read again afterwards, so a handler that calls S makes
						// the next check use the new value.
						cancelBox = Hl.tQ(true);
						DoDecryptionInfoNeeded(false, "", Hl.tC(), Hl.tC(), true, cancelBox);
						cancel = Hl.tw(cancelBox);
						passwordHandler.OwnerPassword = password;
						if (passwordHandler.IsOwnerPasswordValid())
							passwordValid = true;
						else
						{
							passwordHandler.UserPassword = password;
							passwordValid = passwordHandler.IsUserPasswordValid();
						}
						// Cases: a valid password ends the loop. An invalid password with cancel
						// left true calls Hl.x with "Invalid password". An invalid password with
						// cancel cleared by the handler starts another round.
						if (!passwordValid && cancel)
							Hl.x(26214405, "Invalid password");
					}
			}
			else if (erl.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = erl.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				// Only recipient group 0 and its recipient info 0 are consulted; a handler with no
				// groups or no recipients calls Hl.x straight away.
				if (publicKeyHandler.RecipientGroupCount > 0 && publicKeyHandler[0].RecipientInfoCount > 0)
				{
					SBPKCS7Utils.TElPKCS7Issuer recipient = publicKeyHandler[0].get_RecipientInfos(0);
					bool matched = false;
					// The match is tested before the event so needCredential is false when a
					// suitable certificate is already set. It is tested again after the event to
					// pick up a certificate the handler supplied through T.
					while (true)
					{
						// A match needs a non-null certificate entry that has a private key and
						// satisfies RecipientInfoMatch for recipient 0.
						if (decryptionCertificate != null && decryptionCertificate.w_ != null && decryptionCertificate.w_.PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, decryptionCertificate.w_))
							matched = true;
						cancelBox = Hl.tQ(true);
						DoDecryptionInfoNeeded(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !matched, cancelBox);
						cancel = Hl.tw(cancelBox);
						if (decryptionCertificate != null && decryptionCertificate.w_ != null && decryptionCertificate.w_.PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, decryptionCertificate.w_))
							matched = true;
						if (matched)
						{
							break;
						}
						// With no match and cancel left true, Hl.x is called; if the handler
						// cleared cancel, the loop asks again.
						if (cancel)
							Hl.x(26214406, "Failed to decrypt the file");
					}
					// The previous storage is passed to Hl.NK, and a new memory storage holding
					// only decryptionCertificate is installed on the handler.
					Object storage = decryptionCertStorage;
					Hl.NK(ref storage);
					decryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)storage;
					decryptionCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
					if (decryptionCertificate != null)
						decryptionCertStorage.Add(decryptionCertificate.w_, true);
					publicKeyHandler.CertStorage = decryptionCertStorage;
				}
				else
					Hl.x(26214406, "Failed to decrypt the file");
			}
		}
		protected void AssignEncryptionHandler() => ern.h(erl.EncryptionHandler);

		/// <summary>
		/// Only public-key handlers with at least one recipient group change ern.esd, using group
		/// 0's permissions; password handlers and unencrypted documents leave it as it is.
		/// </summary>
		protected void UpdatePermissions()
		{
			if (!erl.Encrypted && !erl.Decrypted)
				return;
			if (erl.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = erl.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				if (publicKeyHandler.RecipientGroupCount > 0)
					ern.esd = ern.c(publicKeyHandler[0].Permissions);
			}
		}
		/// <summary>
		/// Clears all five shared lists first, so repeated calls do not append to stale data. After
		/// the loop, signatures holds one entry per erl signature, in the same order, which
		/// ValidateSignature relies on.
		/// </summary>
		protected void CollectSignatures()
		{
			certificates.Clear();
			crls.Clear();
			ocspResponses.Clear();
			signatures.Clear();
			timestamps.Clear();
			int count = erl.SignatureCount;
			for (int index = 0; index < count; index++)
			{
				oRY info = new oRY();
				// If filling info fails, info goes to Hl.NK and the exception is rethrown, so
				// signatures stays shorter than erl.SignatureCount.
				try
				{
					info.n(erl.get_Signatures(index));
				}
				catch (Exception)
				{
					Object obj = info;
					Hl.NK(ref obj);
					info = (oRY)obj;
					throw;
				}
				// Signatures with other handler types still get an entry, but without certificate,
				// revocation or timestamp details.
				if (erl.get_Signatures(index).Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
					CollectSignatureInfo(info, erl.get_Signatures(index).Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler, index);
				signatures.c(info);
			}
			allSignaturesValid = false;
		}
		/// <summary>
		/// Only the two counts are compared; signatureIndex itself is not range-checked here before
		/// it is used.
		/// </summary>
		protected void ValidateSignature(int signatureIndex, SBCertValidator.TElX509CertificateValidator validator)
		{
			SBX509.TSBCertificateValidity validity = default(SBX509.TSBCertificateValidity);
			int validityReason = 0;
			if (erl.SignatureCount != signatures.get_Count())
				Hl.x(1048579, "Signature index is out of bounds");
			SBPDF.TElPDFSignature signature = erl.get_Signatures(signatureIndex);
			oRY info = signatures.a(signatureIndex);
			// esx starts at 1 and stays 1 when validation is skipped. It becomes 0 or 2 after
			// Validate and 4 on an exception.
			info.esx = 1;
			validationSettings.G();
			// Resetting the logger makes the text later stored in validationSettings describe this
			// signature only.
			validator.InternalLogger.Reset();
			if (signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
			{
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
				bool validateSignature = true;
				bool validateChain = true;
				bool[] validateSignatureBox = Hl.tQ(validateSignature);
				bool[] validateChainBox = Hl.tQ(validateChain);
				// Signer details come from the first CMS signer; with no CMS signers the event
				// gets an empty name and empty arrays.
				if (handler.CMS.SignatureCount > 0)
					DoSignatureFound(signatureIndex, handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, info.esv >= 0, validateSignatureBox, validateChainBox);
				else
					DoSignatureFound(signatureIndex, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), info.esv >= 0, validateSignatureBox, validateChainBox);
				validateSignature = Hl.tw(validateSignatureBox);
				validateChain = Hl.tw(validateChainBox);
				if (validateSignature)
				{
					PrepareValidator(handler, validator);
					try
					{
						n(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
						n(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
						// Both Validate(true) and IsDocumentSigned must return true for esx 0; for
						// example, Validate true and IsDocumentSigned false gives esx 2.
						bool signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
						info.etb = handler.UsePSS;
						// Revocation data is collected after validation, so knownCertificates and
						// knownCRLs gain this signature's data for the signatures that follow.
						CollectRevocationInfo(handler, validator);
						if (signatureValid)
							info.esx = 0;
						else
							info.esx = 2;
					}
					catch (Exception)
					{
						// Any exception during validation gives esx 4. DoSignatureValidated still
						// fires below, and the timestamp and chain checks still run.
						info.esx = 4;
					}
					if (handler.CertIDCount > 0)
						DoSignatureValidated(signatureIndex, handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, info.esx);
					else
						DoSignatureValidated(signatureIndex, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), info.esx);
					// validationTime ends up as the earliest time among this signature's
					// timestamps whose TSA chain gave cvOk.
					System.DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					bool timestampValid = false;
					// tsaValidity is not reset for each timestamp. It stays cvStorageError until a
					// TSA chain check runs, and a skipped check keeps the previous timestamp's
					// result.
					SBX509.TSBCertificateValidity tsaValidity = SBX509.TSBCertificateValidity.cvStorageError;
					int tsaValidityReason = 0;
					int cmsTimestampIndex = 0;
					int timestampCount = timestamps.get_Count();
					// The timestamps list covers all signatures, so Bk() filters this signature's
					// entries. cmsTimestampIndex pairs the n-th matching entry with the n-th CMS
					// timestamp, which relies on CollectSignatureInfo appending them in CMS order.
					for (int timestampIndex = 0; timestampIndex < timestampCount; timestampIndex++)
					{
						if (timestamps.b(timestampIndex).Bk() == signatureIndex)
						{
							if (cmsTimestampIndex >= handler.CMS[0].TimestampCount)
								Hl.x(1048579, "Inconsistent state");
							SBCMS.TElCMSTimestamp timestamp = handler.CMS[0].get_Timestamps(cmsTimestampIndex);
							bool validateTimestamp = true;
							bool validateTsaChain = true;
							bool[] validateTimestampBox = Hl.tQ(validateTimestamp);
							bool[] validateTsaChainBox = Hl.tQ(validateTsaChain);
							DoTimestampFound(timestampIndex, timestamps.b(timestampIndex).BY(), timestamps.b(timestampIndex).BA(), timestamps.b(timestampIndex).Bm(), timestamps.b(timestampIndex).BB() >= 0, validateTimestampBox, validateTsaChainBox);
							validateTimestamp = Hl.tw(validateTimestampBox);
							validateTsaChain = Hl.tw(validateTsaChainBox);
							if (validationSettings.E().Count != ((Zd)validationSettings).h().get_Count())
								validationSettings.b();
							SBX509.TElX509Certificate tsaCertificate;
							// A negative BB() means no TSA certificate was stored during
							// collection. The result of nt is then cloned into certificates, and
							// the new index is passed to D so later runs use BB() directly.
							if (timestamps.b(timestampIndex).BB() < 0)
							{
								tsaCertificate = timestamps.b(timestampIndex).nt(validationSettings.E());
								if (tsaCertificate != null)
								{
									Zo certificateEntry = new Zo();
									tsaCertificate.Clone(certificateEntry.w_, false);
									timestamps.b(timestampIndex).D(((Hm)certificates).c(certificateEntry));
								}
							}
							else
								tsaCertificate = certificates.q(timestamps.b(timestampIndex).BB()).w_;
							// i_ is set to 0, 2 or 4 after an attempted validation, or to 3 when
							// no TSA certificate is available; a skipped check leaves i_
							// unchanged. timestampValid is a single flag, so it ends up reflecting
							// the last timestamp handled.
							if (validateTimestamp && tsaCertificate != null)
							{
								try
								{
									timestampValid = timestamp.Validate();
									if (timestampValid)
										timestamps.b(timestampIndex).i_ = 0;
									else
										timestamps.b(timestampIndex).i_ = 2;
								}
								catch (Exception)
								{
									timestampValid = false;
									timestamps.b(timestampIndex).i_ = 4;
								}
							}
							else if (tsaCertificate == null)
								timestamps.b(timestampIndex).i_ = 3;
							else
								timestampValid = false;
							if (validateTsaChain && tsaCertificate != null)
							{
								n(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", validator);
								// The TSA chain is checked at the timestamp's own time, with the
								// certificates embedded in the timestamp as extra material.
								validator.Validate(tsaCertificate, timestamp.Certificates, false, timestamp.Info.Time, ref tsaValidity, ref tsaValidityReason);
								timestamps.b(timestampIndex).j_ = Zw.b(tsaValidity);
								timestamps.b(timestampIndex).nD(Zw.F(tsaValidityReason));
								if (validator != null)
								{
									timestamps.b(timestampIndex).nb(validator.InternalLogger.Log.Text);
									validator.InternalLogger.Reset();
								}
							}
							// This keeps the earliest trusted time. Example: 10:00 is taken first
							// because validationTime is empty; then 09:00 replaces it because
							// 10:00 is after 09:00.
							if (tsaValidity == SBX509.TSBCertificateValidity.cvOk && (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, timestamp.Info.Time)))
								validationTime = timestamp.Info.Time;
							DoTimestampValidated(timestampIndex, timestamps.b(timestampIndex).BY(), timestamps.b(timestampIndex).BA(), timestamps.b(timestampIndex).Bm(), timestamps.b(timestampIndex).Bd(), timestamps.b(timestampIndex).i_, timestamps.b(timestampIndex).j_, timestamps.b(timestampIndex).BH());
							cmsTimestampIndex++;
						}
					}
					if (!SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						info.ess = validationTime;
					// Chain time priority: validationMoment when set, then the earliest trusted
					// timestamp time, then the signing time, and finally the current UTC time.
					if (validateChain)
					{
						if (!SBDateUtils.__Global.IsEmptyDateTime(validationMoment))
							validationTime = validationMoment;
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (!SBDateUtils.__Global.IsEmptyDateTime(info.k.SigningTime))
								validationTime = info.k.SigningTime;
							else
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
						}
						int chainIndex = -1;
						// For a nonzero SignatureType, the signer certificate is found from CertID
						// 0, by subject key identifier when IssuerType is 1 and by issuer and
						// serial number otherwise. For SignatureType 0, the first chain is used.
						if (handler.SignatureType != 0)
						{
							SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup(null);
							try
							{
								lookup.Criteria = 0;
								lookup.Options = 2;
								if ((int)handler.get_CertIDs(0).IssuerType == 1)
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
								chainIndex = handler.Certificates.FindFirst(lookup);
							}
							finally
							{
								Object obj = lookup;
								Hl.NK(ref obj);
								lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
							}
						}
						else if (handler.Certificates.ChainCount > 0)
							chainIndex = handler.Certificates.get_Chains(0);
						if (chainIndex > -1)
						{
							n(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
							n(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
							// chainIndex stays -1 when no certificate is found, and then no chain
							// check runs and DoChainValidated does not fire.
							validator.Validate(handler.Certificates[chainIndex], null, false, validationTime, ref validity, ref validityReason);
							info.esy = validity;
							info.esz = validityReason;
							validationSettings.y(Zw.b(validity));
							validationSettings.x(Zw.F(validityReason));
							validationSettings.uG(validator.InternalLogger.Log.Text);
							info.Y = validationSettings.uE();
							// info.G becomes 3 only when the chain is cvOk, G was 1 or 2, and the
							// TSA chain is cvOk, and at least one of these fails: all used data is
							// embedded, a timestamp exists, the last timestamp was valid.
							bool chainTrusted = info.esy == SBX509.TSBCertificateValidity.cvOk && (info.G == 2 || info.G == 1);
							if (chainTrusted && !(AllValidationDataEmbedded(validator, handler) && handler.TimestampCount > 0 && timestampValid) && tsaValidity == SBX509.TSBCertificateValidity.cvOk)
								info.G = 3;
							DoChainValidated(signatureIndex, handler.Certificates[chainIndex].SubjectRDN.SaveToDNString(), validationSettings.uD(), validationSettings.uF());
						}
					}
				}
				else
					info.esx = 1;
			}
			else
				Hl.x(26214410, "Security handler not found");
			// A nonzero info.w clears allSignaturesValid; nothing in this method sets it back to
			// true.
			if (info.w != 0)
				allSignaturesValid = false;
		}
		protected void ValidateSignatures()
		{
			// A new validator is created for each run and registered with validationSettings.c().
			// The finally block unregisters it and passes it to Hl.NK even when a Hl.x call in
			// ValidateSignature interrupts the loop.
			allSignaturesValid = true;
			certificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				validationSettings.c().NA(certificateValidator);
				int count = erl.SignatureCount;
				for (int index = 0; index < count; index++)
					ValidateSignature(index, certificateValidator);
			}
			finally
			{
				validationSettings.c().NZ(certificateValidator);
				Object obj = certificateValidator;
				Hl.NK(ref obj);
				certificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
			}
		}
		/// <summary>
		/// Fills info with the signer certificate's index in the shared certificates list and with
		/// its subject name. It merges the handler's certificates and revocation data into the
		/// shared lists, and adds one timestamp entry per CMS timestamp, tagged with
		/// signatureIndex.
		/// </summary>
		protected void CollectSignatureInfo(oRY info, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, int signatureIndex)
		{
			SBX509.TElX509Certificate certificate = handler.GetSignerCertificate();
			if (certificate != null)
			{
				info.esv = AddCertificate(certificate);
				info.esr = certificate.SubjectRDN.SaveToDNString();
			}
			oco.c(handler.Certificates, certificates, false);
			oco.c(handler.DSSRevocationInfo.Certificates, certificates, false);
			LoadRevocationInfo(handler.DSSRevocationInfo);
			LoadRevocationInfo(handler.RevocationInfo);
			LoadCMSRevocationInfo(handler.CMS);
			if (handler.CMS.SignatureCount > 0 && handler.CMS[0].TimestampCount > 0)
			{
				int count = handler.CMS[0].TimestampCount;
				for (int index = 0; index < count; index++)
				{
					TA timestampInfo = new TA();
					timestampInfo.E(handler.CMS[0].get_Timestamps(index).Info);
					timestampInfo.a(SBCMS.TSBCMSTimestampType.cvtGeneric);
					certificate = handler.CMS[0].get_Timestamps(index).Info.GetSignerCertificate();
					if (certificate != null)
					{
						timestampInfo.D(AddCertificate(certificate));
						timestampInfo.nq(certificate.SubjectRDN.SaveToDNString());
					}
					oco.c(handler.CMS[0].get_Timestamps(index).Info.Certificates, certificates, false);
					timestampInfo.b(signatureIndex);
					timestamps.c(timestampInfo);
				}
				info.esw = true;
			}
			else
				info.esw = false;
			info.est = Zw.uq(handler.HashAlgorithm);
		}
		/// <summary>
		/// Certificates and CRLs go into the accumulated stores, while OCSP responses go only to
		/// this validator. Responses that fail to load are skipped one by one, and a single
		/// response object is reused for every load.
		/// </summary>
		protected void CollectRevocationInfo(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			oco.c(handler.RevocationInfo.Certificates, certificates, false);
			handler.RevocationInfo.Certificates.ExportTo(knownCertificates);
			handler.DSSRevocationInfo.Certificates.ExportTo(knownCertificates);
			int count = handler.RevocationInfo.CRLCount;
			for (int index = 0; index < count; index++)
				knownCRLs.Add(handler.RevocationInfo[index]);
			count = handler.DSSRevocationInfo.CRLCount;
			for (int index = 0; index < count; index++)
				knownCRLs.Add(handler.DSSRevocationInfo[index]);
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				count = handler.RevocationInfo.OCSPResponseCount;
				for (int index = 0; index < count; index++)
				{
					try
					{
						byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
						response.Load(data, 0, data != null ? data.Length : 0);
						validator.AddKnownOCSPResponses(response);
					}
					catch (Exception)
					{
					}
				}
				count = handler.DSSRevocationInfo.OCSPResponseCount;
				for (int index = 0; index < count; index++)
				{
					try
					{
						byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
						response.Load(data, 0, data != null ? data.Length : 0);
						validator.AddKnownOCSPResponses(response);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				Object obj = response;
				Hl.NK(ref obj);
				response = (SBOCSPClient.TElOCSPResponse)obj;
			}
		}
		/// <summary>
		/// Clears the validator's trusted, blocked and known material so each signature starts
		/// fresh. It then refills it from validationSettings, this signature's certificates, CRLs
		/// and OCSP responses, and the stores built up by earlier signatures.
		/// </summary>
		protected void PrepareValidator(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
		{
			handler.ForceCompleteChainValidation = validationSettings.uo();
			handler.IgnoreChainValidationErrors = validationSettings.x();
			handler.OfflineMode = validationSettings.y();
			handler.DeepValidation = false;
			if (validationMoment != SBDateUtils.__Global.EmptyDateTime())
				handler.ValidationMoment = validationMoment;
			validationSettings.u();
			validator.ClearTrustedCertificates();
			validator.ClearBlockedCertificates();
			validator.ClearKnownCertificates();
			validator.ClearKnownCRLs();
			validator.ClearKnownOCSPResponses();
			validationSettings.E(validator);
			validator.AddKnownCertificates(handler.Certificates);
			int count = handler.RevocationInfo.CRLCount;
			for (int index = 0; index < count; index++)
				validationSettings.k().Add(handler.RevocationInfo[index]);
			count = handler.DSSRevocationInfo.CRLCount;
			for (int index = 0; index < count; index++)
				validationSettings.k().Add(handler.DSSRevocationInfo[index]);
			validator.AddKnownCRLs(validationSettings.k());
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				count = handler.RevocationInfo.OCSPResponseCount;
				for (int index = 0; index < count; index++)
				{
					try
					{
						byte[] data = handler.RevocationInfo.get_OCSPResponses(index);
						response.Load(data, 0, data != null ? data.Length : 0);
						validator.AddKnownOCSPResponses(response);
					}
					catch (Exception)
					{
					}
				}
				count = handler.DSSRevocationInfo.OCSPResponseCount;
				for (int index = 0; index < count; index++)
				{
					try
					{
						byte[] data = handler.DSSRevocationInfo.get_OCSPResponses(index);
						response.Load(data, 0, data != null ? data.Length : 0);
						validator.AddKnownOCSPResponses(response);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				Object obj = response;
				Hl.NK(ref obj);
				response = (SBOCSPClient.TElOCSPResponse)obj;
			}
			validator.AddKnownCertificates(knownCertificates);
			validator.AddKnownCRLs(knownCRLs);
		}
		/// <summary>
		/// Returns true only if every certificate, CRL and OCSP response the validator used appears
		/// in RevocationInfo or DSSRevocationInfo. When the validator used none of them, it returns
		/// true.
		/// </summary>
		protected bool AllValidationDataEmbedded(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			int count = validator.UsedCertificates.Count;
			for (int index = 0; index < count; index++)
			{
				if (handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0 && handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0)
					return false;
			}
			count = validator.UsedCRLs.Count;
			for (int index = 0; index < count; index++)
			{
				if (!ContainsCRL(handler.RevocationInfo, validator.UsedCRLs[index]) && !ContainsCRL(handler.DSSRevocationInfo, validator.UsedCRLs[index]))
					return false;
			}
			count = validator.UsedOCSPResponses.Count;
			for (int index = 0; index < count; index++)
			{
				if (!ContainsOCSPResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse) && !ContainsOCSPResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse))
					return false;
			}
			return true;
		}
		public string P() => password;
		public void S(string value) => password = value;
		public Zo y() => decryptionCertificate;
		/// <summary>
		/// The old copy goes to Hl.NK first, so passing null leaves no certificate set. Otherwise
		/// value's certificate is cloned into a new Zo, and the caller keeps its own object.
		/// </summary>
		public void T(Zo value)
		{
			Object obj = decryptionCertificate;
			Hl.NK(ref obj);
			decryptionCertificate = (Zo)obj;
			if (value != null)
			{
				decryptionCertificate = new Zo();
				value.w_.Clone(decryptionCertificate.w_, true);
			}
		}
		public Zg D() => certificates;
		public ZR b() => crls;
		public ZI E() => ocspResponses;
		public oRT j() => signatures;
		public Tf a() => timestamps;
		/// <summary>
		/// validationMoment is exposed as a string through Hl.Ne and set through Hl.No.
		/// </summary>
		public string nt() => Hl.Ne(validationMoment);
		public void m(string value) => validationMoment = Hl.No(value);
		/// <summary>
		/// Three names are answered from ern's state; any other name is passed to the base class.
		/// </summary>
		protected override string wo(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true))
				return Ns().Np(ern.A);
			else if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true))
				return Ns().Np((long)ern.K);
			else if (SBStrUtils.__Global.StringEquals(name, "EncryptionHandlerName", true))
				return Ns().Np(ern.j);
			else
				return base.wo(name);
		}
		/// <summary>
		/// Fields start empty, and every validationSettings callback, both directly and through
		/// c(), is routed to the matching abstract Do* method, so subclasses receive TLS, chain and
		/// error events.
		/// </summary>
		public oRU(Object owner, Object context) : base(owner, context)
		{
			password = "";
			decryptionCertStorage = null;
			decryptionCertificate = null;
			certificates = new Zg();
			crls = new ZR();
			ocspResponses = new ZI();
			signatures = new oRT();
			timestamps = new Tf();
			knownCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			knownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			allSignaturesValid = false;
			validationSettings = new To();
			validationSettings.E(new YH(DoTLSCertValidate));
			validationSettings.G(new Yw(this.DoTLSHandshake));
			validationSettings.W(new YS(this.DoTLSEstablished));
			validationSettings.c(new YZ(DoTLSShutdown));
			validationSettings.R(new Tc(DoNotification));
			validationSettings.c().tN(new Zx(DoChainElementEvent));
			validationSettings.c().tt(new Zq(DoChainElementDownload));
			validationSettings.c().tX(new Zm(DoChainElementEvent));
			validationSettings.c().tp(new Zl(this.DoError));
			validationSettings.c().tB(new ZP(this.DoTLSHandshake));
			validationSettings.c().td(new ZV(this.DoTLSEstablished));
			validationSettings.c().tr(new Zb(DoTLSShutdown));
			validationSettings.c().tM(new Zk(DoNotification));
			validationSettings.ub(false);
			validationSettings.us(false);
			certificateValidator = null;
		}
		/// <summary>
		/// Each owned object field is passed to Hl.NK and its result stored back, and base.NV runs
		/// last.
		/// </summary>
		public override void NV()
		{
			Object obj = decryptionCertificate;
			Hl.NK(ref obj);
			decryptionCertificate = (Zo)obj;
			obj = decryptionCertStorage;
			Hl.NK(ref obj);
			decryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
			obj = certificates;
			Hl.NK(ref obj);
			certificates = (Zg)obj;
			obj = crls;
			Hl.NK(ref obj);
			crls = (ZR)obj;
			obj = ocspResponses;
			Hl.NK(ref obj);
			ocspResponses = (ZI)obj;
			obj = signatures;
			Hl.NK(ref obj);
			signatures = (oRT)obj;
			obj = timestamps;
			Hl.NK(ref obj);
			timestamps = (Tf)obj;
			obj = validationSettings;
			Hl.NK(ref obj);
			validationSettings = (To)obj;
			obj = certificateValidator;
			Hl.NK(ref obj);
			certificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
			obj = knownCertificates;
			Hl.NK(ref obj);
			knownCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = knownCRLs;
			Hl.NK(ref obj);
			knownCRLs = (SBCRLStorage.TElMemoryCRLStorage)obj;
			base.NV();
		}
		/// <summary>
		/// Returns the single qu instance created in qu's static constructor.
		/// </summary>
		public override Hx.OL Ns() => oRU.qu.Instance;
		/// <summary>
		/// Clones the certificate into a new entry and returns the index that the certificates
		/// list's c gives it; esv and D store that index, and certificates.q reads it back.
		/// </summary>
		private int AddCertificate(SBX509.TElX509Certificate certificate)
		{
			Zo certificateEntry = new Zo();
			certificate.Clone(certificateEntry.w_, false);
			return ((Hm)certificates).c(certificateEntry);
		}
		/// <summary>
		/// A null source adds nothing. A CRL that fails to copy releases its entry and rethrows,
		/// while each failing OCSP response is silently skipped.
		/// </summary>
		private void LoadRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
		{
			if (revocationInfo == null)
				return;
			Object obj;
			int count = revocationInfo.CRLCount;
			for (int index = 0; index < count; index++)
			{
				Ze crlEntry = new Ze();
				try
				{
					((SBCRL.TElCertificateRevocationList)crlEntry.w).Assign(revocationInfo[index]);
				}
				catch (Exception)
				{
					obj = crlEntry;
					Hl.NK(ref obj);
					crlEntry = (Ze)obj;
					throw;
				}
				crls.c(crlEntry);
			}
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				count = revocationInfo.OCSPResponseCount;
				for (int index = 0; index < count; index++)
				{
					try
					{
						byte[] data = revocationInfo.get_OCSPResponses(index);
						response.Load(data, 0, data != null ? data.Length : 0);
						ZN ocspEntry = new ZN();
						try
						{
							ocspEntry.c.Assign(response);
						}
						catch (Exception)
						{
							obj = ocspEntry;
							Hl.NK(ref obj);
							ocspEntry = (ZN)obj;
							throw;
						}
						ocspResponses.c(ocspEntry);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				obj = response;
				Hl.NK(ref obj);
				response = (SBOCSPClient.TElOCSPResponse)obj;
			}
		}
		/// <summary>
		/// Same pattern as LoadRevocationInfo, but taking CRLs and OCSP responses from the CMS
		/// message.
		/// </summary>
		private void LoadCMSRevocationInfo(SBCMS.TElSignedCMSMessage message)
		{
			byte[] buffer = null;
			if (message == null)
				return;
			Object obj;
			int count = message.CRLs.Count;
			for (int index = 0; index < count; index++)
			{
				Ze crlEntry = new Ze();
				try
				{
					((SBCRL.TElCertificateRevocationList)crlEntry.w).Assign(message.CRLs[index]);
				}
				catch (Exception)
				{
					obj = crlEntry;
					Hl.NK(ref obj);
					crlEntry = (Ze)obj;
					throw;
				}
				crls.c(crlEntry);
			}
			SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
			try
			{
				count = message.OCSPResponses.Count;
				for (int index = 0; index < count; index++)
				{
					try
					{
						int size = 0;
						// The first Save reports the needed size, the buffer is resized to it, and
						// the second Save fills it; the buffer is reused for every response.
						message.OCSPResponses[index].Save(ref buffer, 0, ref size);
						SBUtils.__Global.SetLength(ref buffer, size);
						message.OCSPResponses[index].Save(ref buffer, 0, ref size);
						response.Load(buffer, 0, size);
						ZN ocspEntry = new ZN();
						try
						{
							ocspEntry.c.Assign(response);
						}
						catch (Exception)
						{
							obj = ocspEntry;
							Hl.NK(ref obj);
							ocspEntry = (ZN)obj;
							throw;
						}
						ocspResponses.c(ocspEntry);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				obj = response;
				Hl.NK(ref obj);
				response = (SBOCSPClient.TElOCSPResponse)obj;
			}
		}
		/// <summary>
		/// Comparing sizes first avoids a byte comparison for most CRLs that differ; a match needs
		/// both the size and every byte to be equal.
		/// </summary>
		private bool ContainsCRL(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl)
		{
			int count = revocationInfo.CRLCount;
			for (int index = 0; index < count; index++)
			{
				if (revocationInfo[index].CRLSize == crl.CRLSize && SBBufferUtils.__Global.CompareContent(revocationInfo[index].CRLBinary, crl.CRLBinary))
					return true;
			}
			return false;
		}
		private bool ContainsOCSPResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response)
		{
			int count = revocationInfo.OCSPResponseCount;
			for (int index = 0; index < count; index++)
			{
				// Compares the response's encoding with each stored byte array and stops at the
				// first equal one.
				if (response.EqualsToBytes(revocationInfo.get_OCSPResponses(index)))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Metadata class: Nf reports oRU as its type, and A throws because oRU is abstract and
		/// cannot be created.
		/// </summary>
		public class qu : oRl.qw {
			internal static readonly oRU.qu Instance;
			public qu()
			{
			}
			public override Type Nf() => typeof(oRU);
			static qu()
			{
				Instance = new oRU.qu();
			}
			public override Object A(object owner, object context) => throw new Exception("abstract method");
		}
	}
}
