/*
 * Opens an unencrypted, unsigned PDF and encrypts it, either with passwords or, when an encryption
 * certificate is set, for that certificate as public-key recipient. Encrypt drives the steps:
 * OpenDocument loads the file and rejects unsuitable input, and NotifyDocumentLoaded lets the
 * owner cancel. A handler is then chosen, and ApplyEncryptionSettings plus its own branch
 * configure it. Finally the document is encrypted and CloseDocument saves only if every step
 * returned. Settings live in fields that ResetEncryptorState restores to defaults.
 */
using System;

#pragma warning disable 1591

namespace talvilin {
	[Oh("PDFEncryptor", 2053, "")]
	public class PDFEncryptor : PDFDocumentProcessor
	{
		/// <summary>
		/// Only the GCM identifier is named locally by GetEncryptionAlgorithm. The others are
		/// converted through IIh.
		/// </summary>
		private const int AlgorithmRC4 = 28673;
		private const int AlgorithmAES256 = 28679;
		private const int AlgorithmAES256GCM = 29956;

		protected IPDFEncryptorEvents eventSink;
		protected int encryptionAlgorithm;
		protected bool encryptMetadata;
		protected string encryptionHandlerName;
		protected int rc4KeyBits;
		protected bool hardenedKeyGeneration;
		protected int permissions;
		protected string password;
		protected string ownerPassword;
		protected INu encryptionCertificate;

		private void ResetEncryptorState()
		{
			// Defaults are AES256, encrypted metadata, a 128-bit RC4 key, hardened key generation
			// and zero permissions. SetEncryptionCertificate(null) releases any held certificate.
			encryptionAlgorithm = AlgorithmAES256;
			encryptMetadata = true;
			rc4KeyBits = 128;
			hardenedKeyGeneration = true;
			encryptionHandlerName = "";
			password = "";
			ownerPassword = "";
			SetEncryptionCertificate(null);
			permissions = 0;
		}

		protected void OpenDocument()
		{
			sourceStream = Ivs.m(inputFile, inputStream, inputBytes, tempPath, tempFiles);
			document = new SBPDF.TElPDFDocument();
			try
			{
				document.OwnActivatedSecurityHandlers = true;
				document.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
				document.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
				M(0, "PDFEncryptor.BeforeOpenDocument.PDFDocument", document);
				document.Open(sourceStream);
				M(0, "PDFEncryptor.AfterOpenDocument.PDFDocument", document);
			}
			catch (Exception ex)
			{
				FreeAndNil(ref document);
				FinishOutput(false);
				Ivs.eU(tempFiles);
				yW.i(ex, "Failed to load the file");
			}
			// Encrypted and signed inputs are both rejected, each with the same cleanup as a
			// failed open before the Ol.C call.
			if (document.Encrypted)
			{
				FreeAndNil(ref document);
				FinishOutput(false);
				Ivs.eU(tempFiles);
				Ol.C(26214402, "Cannot encrypt already encrypted file");
			}
			if (document.Signed)
			{
				FreeAndNil(ref document);
				FinishOutput(false);
				Ivs.eU(tempFiles);
				Ol.C(26214407, "Cannot encrypt a signed file");
			}
		}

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
				FinishOutput(save);
				Ivs.eU(tempFiles);
			}
		}

		public string GetEncryptionAlgorithm()
		{
			if (encryptionAlgorithm == AlgorithmAES256GCM)
				return "AES256-GCM";
			else
				return IIh.BA(encryptionAlgorithm);
		}

		public void SetEncryptionAlgorithm(string value)
		{
			// Both GCM spellings map to the local constant. Every other name is left to IIh.BO.
			if (SBStrUtils.__Global.StringEquals(value, "AES256-GCM", true) || SBStrUtils.__Global.StringEquals(value, "AES256_GCM", true))
				encryptionAlgorithm = AlgorithmAES256GCM;
			else
				encryptionAlgorithm = IIh.BO(value);
		}

		public bool GetEncryptMetadata()
		{
			return encryptMetadata;
		}

		public void SetEncryptMetadata(bool value)
		{
			encryptMetadata = value;
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		public string GetOwnerPassword()
		{
			return ownerPassword;
		}

		public void SetOwnerPassword(string value)
		{
			ownerPassword = value;
		}

		public INu GetEncryptionCertificate()
		{
			return encryptionCertificate;
		}

		public void SetEncryptionCertificate(INu value)
		{
			FreeAndNil(ref encryptionCertificate);
			if (yW.Oi(value))
			{
				encryptionCertificate = new INu();
				// Cloned with false as the second Clone argument, unlike the decryptor's true.
				value.mI().Clone((SBX509.TElX509Certificate)encryptionCertificate.mI(), false);
			}
		}

		public int GetPermissions()
		{
			return permissions;
		}

		public void SetPermissions(int value)
		{
			permissions = value;
		}

		protected override string Dk(string name)
		{
			if (Ol.E(name, "HardenedKeyGeneration"))
				return am().aX(hardenedKeyGeneration);
			else if (Ol.E(name, "RC4KeyBits"))
				return am().aX((long)rc4KeyBits);
			else if (Ol.E(name, "EncryptionHandlerName"))
				return am().aX(encryptionHandlerName);
			else
				return base.Dk(name);
		}

		protected override void I(string name, string value)
		{
			// These settings apply only in some setups: RC4KeyBits for RC4, HardenedKeyGeneration
			// for AES256 password encryption, and EncryptionHandlerName for certificate
			// encryption.
			if (Ol.E(name, "HardenedKeyGeneration"))
				hardenedKeyGeneration = am().aw(value);
			else if (Ol.E(name, "RC4KeyBits"))
				rc4KeyBits = am().aF(value);
			else if (Ol.E(name, "EncryptionHandlerName"))
				encryptionHandlerName = value;
			else
				base.I(name, value);
		}

		protected override void DoDocumentLoaded(bool[] cancel)
		{
			if (eventSink != null)
				eventSink.FireDocumentLoaded(cancel);
		}

		protected override void aO()
		{
			base.aO();
			ResetEncryptorState();
		}

		public PDFEncryptor(object owner, object context) : base(owner, context)
		{
			if (owner is IPDFEncryptorEvents)
				eventSink = (IPDFEncryptorEvents)owner;
			Ipg.Y();
			encryptionCertificate = null;
			ResetEncryptorState();
			INZ.pN().Lz();
		}

		public override void av()
		{
			FreeAndNil(ref encryptionCertificate);
			base.av();
		}

		///<summary>
		///Encrypts the PDF document.
		///</summary>
		[Ov("Encrypt")]
		public void Encrypt()
		{
			SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = null;
			SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = null;
			bool success = false;
			outputBytes = Ol.V();
			try
			{
				OpenDocument();
				try
				{
					NotifyDocumentLoaded();
					// The handler kind follows encryptionCertificate: without one it is password
					// encryption, with one it is public-key encryption.
					if (encryptionCertificate == null)
					{
						passwordHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
						document.EncryptionHandler = passwordHandler;
					}
					else
					{
						publicKeyHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
						document.EncryptionHandler = publicKeyHandler;
					}
					ApplyEncryptionSettings(document.EncryptionHandler);
					if (yW.Oi(passwordHandler))
					{
						// Revision 6 is requested only for AES256 with hardened key generation.
						// Other algorithms keep the handler's default.
						if (encryptionAlgorithm == AlgorithmAES256 && hardenedKeyGeneration)
							passwordHandler.RevisionNumber = 6;
						passwordHandler.UserPassword = password;
						passwordHandler.OwnerPassword = ownerPassword;
						Ivs.n(permissions, passwordHandler.Permissions);
					}
					else if (yW.Oi(publicKeyHandler))
					{
						// The certificate becomes the only recipient of one new group, which also
						// receives the permissions.
						int group = publicKeyHandler.AddRecipientGroup();
						if (yW.Oi(encryptionCertificate))
							publicKeyHandler[group].AddRecipient(encryptionCertificate.mI());
						Ivs.n(permissions, publicKeyHandler[group].Permissions);
						// When Ol.h does not hold for encryptionHandlerName, that name is used as
						// CustomName. Otherwise Adobe.PPKLite is set.
						if (!Ol.h(encryptionHandlerName))
							publicKeyHandler.CustomName = encryptionHandlerName;
						else
							publicKeyHandler.CustomName = "Adobe.PPKLite";
					}
					document.Encrypt();
					success = true;
				}
				finally
				{
					// CloseDocument runs before either handler is released, while the document
					// still refers to its handler.
					CloseDocument(success);
					FreeAndNil(ref passwordHandler);
					FreeAndNil(ref publicKeyHandler);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		public override Of.BM am()
		{
			return EncryptorInfo.Instance;
		}

		private void ApplyEncryptionSettings(SBPDF.TElPDFSecurityHandler handler)
		{
			// Streams and strings get the same algorithm and key size. RC4 with rc4KeyBits 40 sets
			// both key sizes to 40, while AES256 sets both to 0.
			int keyBits;
			if (encryptionAlgorithm == AlgorithmRC4)
				keyBits = rc4KeyBits;
			else
				keyBits = 0;
			handler.StreamEncryptionAlgorithm = encryptionAlgorithm;
			handler.StringEncryptionAlgorithm = encryptionAlgorithm;
			handler.StreamEncryptionKeyBits = keyBits;
			handler.StringEncryptionKeyBits = keyBits;
			handler.EncryptMetadata = encryptMetadata;
		}

		public class EncryptorInfo : PDFDocumentProcessor.ProcessorInfo
		{
			internal static readonly EncryptorInfo Instance;

			static EncryptorInfo()
			{
				Instance = new EncryptorInfo();
			}

			public EncryptorInfo()
			{
			}

			public override Type az()
			{
				return typeof(PDFEncryptor);
			}

			public override object y(object owner, object context)
			{
				return new PDFEncryptor(owner, context);
			}
		}
	}
}
