/*
 * Opens an encrypted PDF from the configured input, gets a working password or certificate through
 * the Encrypted event, decrypts it and closes it with saving enabled. Decrypt calls OpenDocument,
 * which rejects unprotected files and wires HandleDecryptionInfoNeeded into the document. It then
 * calls DecryptDocument and NotifyDocumentLoaded, and last CloseDocument, which saves only if the
 * earlier steps returned. Event handlers share the password and decryptionCertificate fields,
 * because SetupDecryption reads them again after each Encrypted event.
 */
using System;

#pragma warning disable 1591

namespace talvilin {
	[Oh("PDFDecryptor", 2054, "")]
	public class PDFDecryptor : PDFDocumentProcessor
	{
		protected Ivg eventSink;
		protected IIN externalCrypto;
		/// <summary>
		/// SetupDecryption tests this again after every Encrypted event, so a handler can supply a
		/// new value through SetPassword between attempts.
		/// </summary>
		protected string password;
		protected INu decryptionCertificate;
		/// <summary>
		/// SetupDecryption builds this for public-key documents. It is released in CloseDocument,
		/// on failed or rejected opens, and in av.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage certStorage;

		private void ResetDecryptorState()
		{
			password = "";
			if (certStorage != null)
				FreeAndNil(ref certStorage);
			if (decryptionCertificate != null)
				FreeAndNil(ref decryptionCertificate);
			externalCrypto.P();
		}

		protected override void DoDocumentLoaded(bool[] cancel)
		{
			if (eventSink != null)
				eventSink.FireDocumentLoaded(cancel);
		}

		protected override void DoNotification(string eventID, string eventParam)
		{
			if (eventSink != null)
				eventSink.FireNotification(eventID, eventParam);
		}

		protected void DoEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis)
		{
			if (eventSink != null)
				eventSink.FireEncrypted(certUsed, issuerRDN, serialNumber, subjectKeyID, needCredential, skipThis);
		}

		protected void HandleDecryptionInfoNeeded(object sender)
		{
			UpdateSecurityInfo();
			SetupDecryption();
		}

		/// <summary>
		/// There are three cases. A document already marked Decrypted only refreshes info and
		/// permissions. An Encrypted one goes through credential setup and Decrypt. One that is
		/// neither is left untouched.
		/// </summary>
		protected void DecryptDocument()
		{
			if (!yW.Oi(document))
				return;
			if (document.Decrypted)
			{
				UpdateSecurityInfo();
				UpdatePermissions();
			}
			else if (document.Encrypted)
			{
				UpdateSecurityInfo();
				SetupDecryption();
				document.Decrypt();
				UpdatePermissions();
			}
		}

		protected void SetupDecryption()
		{
			securityInfo.K(document.EncryptionHandler);
			if (document.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				SBPDFSecurity.TElPDFPasswordSecurityHandler handler = document.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
				bool valid;
				handler.OwnerPassword = password;
				if (handler.IsOwnerPasswordValid())
					valid = true;
				else
				{
					handler.UserPassword = password;
					valid = handler.IsUserPasswordValid();
				}
				if (valid)
				{
					// A valid password still raises Encrypted once, with needCredential false, and
					// the skip answer is not read in this case.
					bool[] skipThis = Ol.Ia(false);
					DoEncrypted(false, "", Ol.V(), Ol.V(), false, skipThis);
				}
				else
				{
					// Each pass raises Encrypted with needCredential true, then tests again
					// whatever password the handler left. Example: with a wrong first password and
					// a handler that calls SetPassword with the right one, the loop ends after one
					// pass.
					while (!valid)
					{
						bool[] skipThis = Ol.Ia(true);
						DoEncrypted(false, "", Ol.V(), Ol.V(), true, skipThis);
						bool skipped = Ol.IC(skipThis);
						handler.OwnerPassword = password;
						if (handler.IsOwnerPasswordValid())
							valid = true;
						else
						{
							handler.UserPassword = password;
							valid = handler.IsUserPasswordValid();
						}
						// The invalid-password Ol.C call is reached only when the event asked to
						// skip and the password still fails.
						if (!valid && skipped)
							Ol.C(26214405, "Invalid password");
					}
				}
			}
			else if (document.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler handler = document.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				// Only the first recipient group and its first recipient info are considered. A
				// document with neither goes to the failure call in the else branch.
				if (handler.RecipientGroupCount > 0 && handler[0].RecipientInfoCount > 0)
				{
					SBPKCS7Utils.TElPKCS7Issuer recipient = handler[0].get_RecipientInfos(0);
					bool matched = false;
					while (true)
					{
						// Checked before the event so needCredential is false when the certificate
						// already set matches, and again after it in case the handler supplied a
						// new one. Once matched is true it is never reset.
						if (yW.Oi(decryptionCertificate) && yW.Oi(decryptionCertificate.mI()) && decryptionCertificate.mI().PrivateKeyExists
							&& handler[0].RecipientInfoMatch(0, decryptionCertificate.mI()))
							matched = true;
						bool[] skipThis = Ol.Ia(true);
						DoEncrypted(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !matched, skipThis);
						bool skipped = Ol.IC(skipThis);
						if (yW.Oi(decryptionCertificate) && yW.Oi(decryptionCertificate.mI()) && decryptionCertificate.mI().PrivateKeyExists
							&& handler[0].RecipientInfoMatch(0, decryptionCertificate.mI()))
							matched = true;
						if (matched)
							break;
						if (skipped)
							Ol.C(26214406, "Failed to decrypt the file");
					}
					// Replaces any storage from an earlier call. The certificate is added only
					// when the yW.Oi check on it passes.
					FreeAndNil(ref certStorage);
					certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					if (yW.Oi(decryptionCertificate))
						certStorage.Add(decryptionCertificate.mI(), true);
					handler.CertStorage = certStorage;
				}
				else
					Ol.C(26214406, "Failed to decrypt the file");
			}
		}

		protected void UpdateSecurityInfo()
		{
			securityInfo.K(document.EncryptionHandler);
		}

		/// <summary>
		/// Only public-key documents update securityInfo.ftl, from the first group's permissions.
		/// Password-protected documents leave it unchanged.
		/// </summary>
		protected void UpdatePermissions()
		{
			if (!document.Encrypted && !document.Decrypted)
				return;
			if (document.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler handler = document.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				if (handler.RecipientGroupCount > 0)
					securityInfo.ftl = Ivs.eY(handler[0].Permissions);
			}
		}

		protected void OpenDocument()
		{
			if (!Ol.h(OutputFile) && OutputStream != null)
				Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
			sourceStream = Ivs.m(inputFile, inputStream, inputBytes, tempPath, tempFiles);
			document = new SBPDF.TElPDFDocument();
			try
			{
				document.OwnActivatedSecurityHandlers = true;
				document.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(HandleDecryptionInfoNeeded);
				document.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
				document.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
				M(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", document);
				document.Open(sourceStream);
				M(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", document);
			}
			catch (Exception ex)
			{
				// A failed open releases what was acquired and skips output before yW.i receives
				// the exception.
				FreeAndNil(ref document);
				FinishOutput(false);
				FreeAndNil(ref certStorage);
				Ivs.eU(tempFiles);
				yW.i(ex, "Failed to load the file");
			}
			if (!document.Encrypted && !document.Decrypted)
			{
				FreeAndNil(ref document);
				FreeAndNil(ref certStorage);
				FinishOutput(false);
				Ivs.eU(tempFiles);
				Ol.C(26214403, "The file is not encrypted");
			}
		}

		/// <summary>
		/// The inner catch turns a failed Close into save = false, so FinishOutput gets false. The
		/// finally block releases the document, the storage, the source stream and the temp files
		/// in every case.
		/// </summary>
		protected void CloseDocument(bool save)
		{
			try
			{
				try
				{
					document.Close(save);
				}
				catch (Exception ex)
				{
					save = false;
					yW.i(ex, "Failed to save the file");
				}
			}
			finally
			{
				FreeAndNil(ref document);
				FreeAndNil(ref certStorage);
				FinishOutput(save);
				Ivs.eU(tempFiles);
			}
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		public INu GetDecryptionCertificate()
		{
			return decryptionCertificate;
		}

		public void SetDecryptionCertificate(INu value)
		{
			// The previous certificate is released first. The new one is cloned with true as the
			// second Clone argument, where PDFEncryptor passes false.
			FreeAndNil(ref decryptionCertificate);
			if (yW.Oi(value))
			{
				decryptionCertificate = new INu();
				value.mI().Clone((SBX509.TElX509Certificate)decryptionCertificate.mI(), true);
			}
		}

		public IIN GetExternalCrypto()
		{
			return externalCrypto;
		}

		protected override string Dk(string name)
		{
			if (Ol.E(name, "HardenedKeyGeneration"))
				return am().aX(securityInfo.ftk);
			else if (Ol.E(name, "RC4KeyBits"))
				return am().aX((long)securityInfo.m);
			else if (Ol.E(name, "EncryptionHandlerName"))
				return am().aX(securityInfo.ftj);
			else
				return base.Dk(name);
		}

		protected override void aO()
		{
			base.aO();
			ResetDecryptorState();
		}

		public PDFDecryptor(object owner, object context) : base(owner, context)
		{
			if (owner is Ivg)
				eventSink = (Ivg)owner;
			externalCrypto = new IIN();
			certStorage = null;
			decryptionCertificate = null;
			Ipg.Y();
			INZ.pN().Lz();
		}

		public override void av()
		{
			FreeAndNil(ref decryptionCertificate);
			FreeAndNil(ref certStorage);
			FreeAndNil(ref externalCrypto);
			base.av();
		}

		///<summary>
		///Decrypts the PDF document.
		///</summary>
		[Ov("Decrypt")]
		public void Decrypt()
		{
			// OpenDocument sits outside the try because it cleans up its own failures. Success is
			// set only after decryption and the DocumentLoaded event both return, so a cancel
			// closes without saving.
			bool success = false;
			outputBytes = Ol.V();
			OpenDocument();
			try
			{
				DecryptDocument();
				NotifyDocumentLoaded();
				success = true;
			}
			finally
			{
				CloseDocument(success);
			}
		}

		public override Of.BM am()
		{
			return DecryptorInfo.Instance;
		}

		public class DecryptorInfo : PDFDocumentProcessor.ProcessorInfo
		{
			internal static readonly DecryptorInfo Instance;

			static DecryptorInfo()
			{
				Instance = new DecryptorInfo();
			}

			public DecryptorInfo()
			{
			}

			public override Type az()
			{
				return typeof(PDFDecryptor);
			}

			public override object y(object owner, object context)
			{
				return new PDFDecryptor(owner, context);
			}
		}
	}
}
