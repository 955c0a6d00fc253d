/*
 * Encrypts an opened office document with a password and writes the result to a named file, a
 * caller-supplied stream, or an in-memory buffer exposed as EncryptedData. Settings live in fields
 * reached through get/set pairs, wrapping properties, and a string-keyed GetProperty/SetProperty
 * path that parses values with the shared converter. ResetDefaults restores the settings at
 * construction and on Reset. Encrypt opens the document and validates it, builds one handler
 * chosen by document format and encryption type, copies the settings into it, and attaches it
 * before writing. The document is closed and every handler variable released in a finally block
 * whatever the outcome.
 */
using System;
using System.IO;

using SBOfficeSecurity;


namespace App.OfficeEncryption
{
	[Component("OfficeEncryptor", 4357, "")]
	public class OfficeEncryptor : DocumentComponent
	{
		protected internal IStatusEvents Host;
		protected internal string OutputFileName;
		protected internal Stream OutputStream2;
		/// <summary>
		/// Filled only when Encrypt writes to memory, that is when neither an output file name nor
		/// an output stream is set; cleared to empty at the start of each Encrypt call.
		/// </summary>
		protected internal byte[] encryptedData;
		protected internal string Password;
		/// <summary>
		/// Kept in the range 0 to 5 by SetEncryptionType. 0 places no format restriction in
		/// IsFormatCompatible, and Encrypt then treats it like the non-default branch of each
		/// format.
		/// </summary>
		protected internal int EncryptionType2;
		/// <summary>
		/// 0 means default: each handler in Encrypt substitutes its own fixed algorithm code when
		/// this is 0.
		/// </summary>
		protected internal int CipherAlgorithm;
		protected internal bool EncryptDocumentProperties;
		protected internal bool HardenedKeyGeneration;
		protected internal int KeyLength;
		protected internal int HashAlgorithm;
		protected internal int SaltSize;
		protected internal int SpinCount;
		protected internal int ChecksumAlgorithm;
		protected internal int StartKeyGenerationAlgorithm;

		/// <summary>
		/// Leaves encryptedData and Host untouched, so the output of an earlier Encrypt stays
		/// readable after a reset. The three hash codes share one value, the same one
		/// SetHashAlgorithm stores for empty input.
		/// </summary>
		internal void ResetDefaults()
		{
			OutputFileName = "";
			OutputStream2 = null;
			EncryptionType2 = 0;
			CipherAlgorithm = 0;
			Password = "";
			EncryptDocumentProperties = true;
			HardenedKeyGeneration = true;
			KeyLength = 128;
			SaltSize = 16;
			SpinCount = 100000;
			HashAlgorithm = 28932;
			ChecksumAlgorithm = 28932;
			StartKeyGenerationAlgorithm = 28932;
		}

		/// <summary>
		/// Types 1 and 2 need a binary document, 3 and 4 OpenXML, 5 OpenDocument, and 0 accepts any
		/// format. For example, type 3 with a binary document returns false and Encrypt raises an
		/// error.
		/// </summary>
		protected internal bool IsFormatCompatible()
		{
			bool result;
			switch (EncryptionType2)
			{
				case 1:
				case 2:
					result = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary;
					break;
				case 3:
				case 4:
					result = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML;
					break;
				case 5:
					result = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument;
					break;
				default:
					result = true;
					break;
			}
			return result;
		}

		public string GetOutputFileName()
		{
			return OutputFileName;
		}

		public void SetOutputFileName(string outputFileName)
		{
			OutputFileName = outputFileName;
		}

		public Stream GetOutputStream()
		{
			return OutputStream2;
		}

		public void SetOutputStream(Stream outputStream)
		{
			OutputStream2 = outputStream;
		}

		public byte[] GetEncryptedData()
		{
			return encryptedData;
		}

		public string GetPassword()
		{
			return Password;
		}

		public void SetPassword(string password)
		{
			Password = password;
		}

		public int GetEncryptionType()
		{
			return EncryptionType2;
		}

		/// <summary>
		/// Out-of-range values such as 7 or -1 silently fall back to 0 instead of raising an error.
		/// </summary>
		public void SetEncryptionType(int encryptionType)
		{
			if (encryptionType >= 0 && encryptionType <= 5)
			{
				EncryptionType2 = encryptionType;
			}
			else
			{
				EncryptionType2 = 0;
			}
		}

		/// <summary>
		/// Round-trips with SetAlgorithmName: a stored 0 is reported as "Default", and any other
		/// code is turned into a name by the registry.
		/// </summary>
		public string GetAlgorithmName()
		{
			string result;
			if (CipherAlgorithm != 0)
			{
				result = AlgorithmRegistry.CipherToName(CipherAlgorithm);
			}
			else
			{
				result = "Default";
			}
			return result;
		}

		public void SetAlgorithmName(string value)
		{
			// Null, empty, or "default" in any letter case all store 0, so the handler default
			// applies.
			if (string.IsNullOrEmpty(value) || SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0)
			{
				CipherAlgorithm = 0;
			}
			else
			{
				CipherAlgorithm = AlgorithmRegistry.NameToCipher(value);
			}
		}

		/// <summary>
		/// Empty input restores the default hash code. Any exception from the registry lookup is
		/// replaced by a single "Unsupported hash algorithm" error.
		/// </summary>
		public void SetHashAlgorithm(string value)
		{
			try
			{
				if (EncryptionHelpers.IsEmpty(value))
				{
					HashAlgorithm = 28932;
				}
				else
				{
					HashAlgorithm = AlgorithmRegistry.NameToHash(value);
				}
			}
			catch (Exception)
			{
				EncryptionHelpers.RaiseError(1048580, "Unsupported hash algorithm");
			}
		}

		/// <summary>
		/// Names are matched with SameText, and unmatched names fall through to the base class.
		/// "RC4KeyBits" reads KeyLength, which only the CryptoAPI binary handler uses. Algorithm
		/// fields are reported as names through the registry, not as codes.
		/// </summary>
		protected override internal string GetProperty(string propID)
		{
			string result;
			if (EncryptionHelpers.SameText(propID, "EncryptDocumentProperties"))
			{
				result = GetConverter().FormatBool(EncryptDocumentProperties);
			}
			else if (EncryptionHelpers.SameText(propID, "HardenedKeyGeneration"))
			{
				result = GetConverter().FormatBool(HardenedKeyGeneration);
			}
			else if (EncryptionHelpers.SameText(propID, "RC4KeyBits"))
			{
				result = GetConverter().FormatInt(KeyLength);
			}
			else if (EncryptionHelpers.SameText(propID, "HashAlgorithm"))
			{
				result = GetConverter().FormatString(AlgorithmRegistry.HashToName(HashAlgorithm));
			}
			else if (EncryptionHelpers.SameText(propID, "SaltSize"))
			{
				result = GetConverter().FormatInt(SaltSize);
			}
			else if (EncryptionHelpers.SameText(propID, "SpinCount"))
			{
				result = GetConverter().FormatInt(SpinCount);
			}
			else if (EncryptionHelpers.SameText(propID, "ChecksumAlgorithm"))
			{
				result = GetConverter().FormatString(AlgorithmRegistry.HashToName(ChecksumAlgorithm));
			}
			else if (EncryptionHelpers.SameText(propID, "StartKeyGenerationAlgorithm"))
			{
				result = GetConverter().FormatString(AlgorithmRegistry.HashToName(StartKeyGenerationAlgorithm));
			}
			else
			{
				result = base.GetProperty(propID);
			}
			return result;
		}

		/// <summary>
		/// HashAlgorithm goes through SetHashAlgorithm and its error wrapping. ChecksumAlgorithm
		/// and StartKeyGenerationAlgorithm call NameToHash directly, so their lookup exceptions
		/// propagate unchanged. Numeric values are stored exactly as parsed.
		/// </summary>
		protected override internal void SetProperty(string propID, string value)
		{
			if (EncryptionHelpers.SameText(propID, "EncryptDocumentProperties"))
			{
				EncryptDocumentProperties = GetConverter().ParseBool(value);
			}
			else if (EncryptionHelpers.SameText(propID, "HardenedKeyGeneration"))
			{
				HardenedKeyGeneration = GetConverter().ParseBool(value);
			}
			else if (EncryptionHelpers.SameText(propID, "RC4KeyBits"))
			{
				KeyLength = GetConverter().ParseInt(value);
			}
			else if (EncryptionHelpers.SameText(propID, "HashAlgorithm"))
			{
				SetHashAlgorithm(GetConverter().ParseString(value));
			}
			else if (EncryptionHelpers.SameText(propID, "SaltSize"))
			{
				SaltSize = GetConverter().ParseInt(value);
			}
			else if (EncryptionHelpers.SameText(propID, "SpinCount"))
			{
				SpinCount = GetConverter().ParseInt(value);
			}
			else if (EncryptionHelpers.SameText(propID, "ChecksumAlgorithm"))
			{
				ChecksumAlgorithm = AlgorithmRegistry.NameToHash(GetConverter().ParseString(value));
			}
			else if (EncryptionHelpers.SameText(propID, "StartKeyGenerationAlgorithm"))
			{
				StartKeyGenerationAlgorithm = AlgorithmRegistry.NameToHash(GetConverter().ParseString(value));
			}
			else
			{
				base.SetProperty(propID, value);
			}
		}

		protected override internal void Reset()
		{
			// The base state is reset first, then this class restores its own defaults on top.
			base.Reset();
			ResetDefaults();
		}
		/// <summary>
		/// Host is set only when the first argument implements IStatusEvents. Otherwise it stays
		/// null and Encrypt skips the DocumentLoaded notification.
		/// </summary>
		public OfficeEncryptor(object a, object b) : base(a, b)
		{
			if (a is IStatusEvents)
			{
				Host = (IStatusEvents)(a);
			}
			ResetDefaults();
			Runtime2.GetInstance().Verify();
		}
		public override void Shutdown()
		{
			base.Shutdown();
		}

		/// <summary>
		/// FreeAndNil takes an object reference, so the value passes through an object local. The
		/// result is cast back so the caller's typed variable reflects what the helper left.
		/// </summary>
		private static void Release<T>(ref T obj) where T : class
		{
			object temp = obj;
			EncryptionHelpers.FreeAndNil(ref temp);
			obj = (T)temp;
		}

		[DefaultValue("Encrypt")]
		public void Encrypt()
		{
			// Setting both outputs is an error. Setting neither selects in-memory output below.
			if (!EncryptionHelpers.IsEmpty(OutputFileName) && OutputStream2 != null)
			{
				EncryptionHelpers.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
			}
			Stream stream;
			TElOfficeBinaryRC4EncryptionHandler rc4Handler = null;
			TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = null;
			TElOfficeOpenXMLStandardEncryptionHandler standardHandler = null;
			TElOfficeOpenXMLAgileEncryptionHandler agileHandler = null;
			TElOpenOfficeEncryptionHandler openOfficeHandler = null;
			// Cleared before the document is opened, so a failed run leaves empty data rather than
			// the previous result.
			encryptedData = EncryptionHelpers.EmptyBytes();
			OpenDocument();
			// The outer finally closes the document and releases handlers even when a validation
			// check below raises.
			try
			{
				InvokeHook(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", FDocument);
				if (Host != null)
				{
					Host.FireNotification("DocumentLoaded", "");
				}
				if (FDocument.IsEncrypted)
				{
					EncryptionHelpers.RaiseError(24117253, "The document is already encrypted");
				}
				if (!FDocument.Encryptable)
				{
					EncryptionHelpers.RaiseError(24117254, "The document cannot be encrypted");
				}
				if (!IsFormatCompatible())
				{
					EncryptionHelpers.RaiseError(1048578, "Selected encryption type cannot be used with the document format");
				}
				// On binary documents, type 1 gets the plain RC4 handler, which takes only the
				// password. Any other type, including 0 and 2, gets the CryptoAPI handler with key
				// length, property encryption and hardened key settings.
				if (FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary)
				{
					if (EncryptionType2 == 1)
					{
						rc4Handler = new TElOfficeBinaryRC4EncryptionHandler((SBBaseClasses.TSBComponentBase)null);
						rc4Handler.Password = Password;
						FDocument.EncryptionHandler = rc4Handler;
					}
					else
					{
						cryptoApiHandler = new TElOfficeBinaryRC4CryptoAPIEncryptionHandler((SBBaseClasses.TSBComponentBase)null);
						cryptoApiHandler.KeyLength = KeyLength;
						cryptoApiHandler.EncryptDocumentProperties = EncryptDocumentProperties;
						cryptoApiHandler.HardenedKeyGeneration = HardenedKeyGeneration;
						cryptoApiHandler.Password = Password;
						FDocument.EncryptionHandler = cryptoApiHandler;
					}
				}
				else if (FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML)
				{
					// Type 4 selects the agile handler, and any other type selects the standard
					// one. The agile handler receives cipher, hash and salt size. The key
					// encryptor added for the password then receives the same cipher, hash and
					// salt, plus the spin count.
					if (EncryptionType2 == 4)
					{
						agileHandler = new TElOfficeOpenXMLAgileEncryptionHandler((SBBaseClasses.TSBComponentBase)null);
						if (CipherAlgorithm == 0)
						{
							agileHandler.CipherAlgorithm = 28679;
						}
						else
						{
							agileHandler.CipherAlgorithm = CipherAlgorithm;
						}
						agileHandler.HashAlgorithm = HashAlgorithm;
						agileHandler.SaltSize = SaltSize;
						int encryptorIndex = agileHandler.AddPasswordKeyEncryptor(Password);
						TElOfficeOpenXMLPasswordKeyEncryptor keyEncryptor = (agileHandler[encryptorIndex]) as TElOfficeOpenXMLPasswordKeyEncryptor;
						// Copies from the handler rather than the field, so the default
						// substituted when CipherAlgorithm is 0 carries over to the key encryptor.
						keyEncryptor.CipherAlgorithm = agileHandler.CipherAlgorithm;
						keyEncryptor.HashAlgorithm = HashAlgorithm;
						keyEncryptor.SpinCount = SpinCount;
						keyEncryptor.SaltSize = SaltSize;
						FDocument.EncryptionHandler = agileHandler;
					}
					else
					{
						standardHandler = new TElOfficeOpenXMLStandardEncryptionHandler((SBBaseClasses.TSBComponentBase)null);
						if (CipherAlgorithm == 0)
						{
							standardHandler.EncryptionAlgorithm = 28679;
						}
						else
						{
							standardHandler.EncryptionAlgorithm = CipherAlgorithm;
						}
						standardHandler.Password = Password;
						FDocument.EncryptionHandler = standardHandler;
					}
				}
				else if (FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument)
				{
					// OpenDocument files use their own default cipher code and both stored hash
					// codes for checksum and start key generation.
					openOfficeHandler = new TElOpenOfficeEncryptionHandler((SBBaseClasses.TSBComponentBase)null);
					if (CipherAlgorithm == 0)
					{
						openOfficeHandler.EncryptionAlgorithm = 28688;
					}
					else
					{
						openOfficeHandler.EncryptionAlgorithm = CipherAlgorithm;
					}
					openOfficeHandler.ChecksumAlgorithm = ChecksumAlgorithm;
					openOfficeHandler.StartKeyGenerationAlgorithm = StartKeyGenerationAlgorithm;
					openOfficeHandler.Password = Password;
					FDocument.EncryptionHandler = openOfficeHandler;
				}
				else
				{
					EncryptionHelpers.RaiseError(24117250, "Unsupported document format");
				}
				// Any exception from the hook or from writing is passed to HandleException instead
				// of propagating directly.
				try
				{
					InvokeHook(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", FDocument);
					if (!EncryptionHelpers.IsEmpty(OutputFileName))
					{
						stream = StreamHelpers.CreateFile(OutputFileName);
						try
						{
							FDocument.EncryptTo(stream);
						}
						finally
						{
							Release(ref stream);
						}
					}
					else if (OutputStream2 == null)
					{
						// The encrypted bytes are copied into encryptedData before the temporary
						// stream is released.
						stream = new MemoryStream();
						try
						{
							FDocument.EncryptTo(stream);
							encryptedData = StreamHelpers.ReadAll(stream);
						}
						finally
						{
							Release(ref stream);
						}
					}
					else
					{
						stream = OutputStream2;
						try
						{
							FDocument.EncryptTo(stream);
						}
						finally
						{
							// The stream here is the caller's own OutputStream2, so it is not
							// released and stays open for the caller.
							if (stream != null && !ReferenceEquals(stream, OutputStream2))
							{
								Release(ref stream);
							}
						}
					}
				}
				catch (Exception ex)
				{
					StreamHelpers.HandleException(ex);
				}
			}
			finally
			{
				CloseDocument();
				// Only the handler created for this run is non-null. Release is still called on
				// all five variables.
				Release(ref rc4Handler);
				Release(ref cryptoApiHandler);
				Release(ref standardHandler);
				Release(ref agileHandler);
				Release(ref openOfficeHandler);
			}
		}
		/// <summary>
		/// Each wrapper delegates to its get/set method, so setter rules apply; for example, the
		/// EncryptionType setter clamps out-of-range values to 0.
		/// </summary>
		public string OutputFileName2
		{
			get
			{
				return GetOutputFileName();
			}
			set
			{
				SetOutputFileName(value);
			}
		}

		public Stream OutputStream
		{
			get
			{
				return GetOutputStream();
			}
			set
			{
				SetOutputStream(value);
			}
		}

		public byte[] EncryptedData
		{
			get
			{
				return GetEncryptedData();
			}
		}

		[OptionName("OfficeEncryptionType")]
		public int EncryptionType
		{
			get
			{
				return GetEncryptionType();
			}
			set
			{
				SetEncryptionType(value);
			}
		}

		public string AlgorithmName
		{
			get
			{
				return GetAlgorithmName();
			}
			set
			{
				SetAlgorithmName(value);
			}
		}

		public string Password2
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}

		/// <summary>
		/// The factory singleton also acts as the value converter used by GetProperty and
		/// SetProperty.
		/// </summary>
		public override Converters.ValueConverter GetConverter()
		{
			return OfficeEncryptorFactory.Instance;
		}
		/// <summary>
		/// A single instance is created in the static constructor. CreateInstance passes both
		/// arguments straight to the OfficeEncryptor constructor.
		/// </summary>
		public class OfficeEncryptorFactory : DocumentComponent.ComponentFactoryBase
		{
			public static readonly OfficeEncryptorFactory Instance;

			protected internal OfficeEncryptorFactory() { }

			static OfficeEncryptorFactory()
			{
				Instance = new OfficeEncryptorFactory();
			}
			public override Type GetObjectType()
			{
				return typeof(OfficeEncryptor);
			}
			public override object CreateInstance(object a, object b)
			{
				return new OfficeEncryptor(a, b);
			}
		}
	}
}
