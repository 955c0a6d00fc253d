/*
 * Wraps a message encryptor so callers can configure it through properties and string options and
 * then run a single Encrypt call. Input comes from a file path, a caller stream or a byte buffer.
 * Output goes to a file path, a caller stream or an in-memory buffer that OutputBytes exposes.
 * Encrypt checks these sources against EncryptionType, loads the recipient certificates into a
 * temporary memory store, and copies attributes when an AEAD algorithm is in use. It then calls
 * the encryptor with either the symmetric key or that certificate store. ResetState rebuilds the
 * encryptor and clears the owned collections, so the constructor must create those collections
 * before it calls ResetState.
 */
using System;
using System.IO;


namespace App.Items
{
	/// <summary>
	/// The message encryptor.
	/// </summary>
	[Component("MessageEncryptor", 279, "")]
	public class EncryptorComponent : ComponentBase
	{
		#region auto tagged declarations
		/// <summary>
		/// Every ResetState creates a new encryptor here, so settings made on it through options or
		/// properties last only until the next Reset.
		/// </summary>
		protected internal SBMessages.TElMessageEncryptor FMessageEncryptor;
		/// <summary>
		/// The component owns this list of recipient certificates. SetCertificates loads into it
		/// rather than replacing it, so this reference stays the same object until Restore.
		/// </summary>
		protected internal CertStore CertificateList;
		protected internal byte[] SymmetricKeyBytes;
		protected internal string InputPath;
		protected internal string OutputPath;
		protected internal System.IO.Stream InputStreamHandle;
		protected internal System.IO.Stream OutputStreamHandle;
		protected internal byte[] InputBuffer;
		protected internal byte[] OutputBuffer;
		/// <summary>
		/// Sets the mode that Encrypt checks for. Types 1 and 3 need certificates, type 2 needs
		/// SymmetricKeyBytes and type 0 is rejected. Type 3 also requires or forces an AEAD
		/// algorithm. ResetState sets this to 1.
		/// </summary>
		protected internal int EncryptionType;
		protected internal AttributeCollection AuthAttributes;
		/// <summary>
		/// Points at AuthAttributes, or is null after SetAuthAttributes(null). Encrypt reads the
		/// attributes through this reference, not through AuthAttributes directly.
		/// </summary>
		protected internal AttributeCollection AuthAttributesRef;
		protected internal AttributeCollection UnauthAttributes;
		/// <summary>
		/// Points at UnauthAttributes or is null, in the same way as AuthAttributesRef.
		/// </summary>
		protected internal AttributeCollection UnauthAttributesRef;
		protected internal string TempPath;
		#endregion

		/// <summary>
		/// Frees any existing encryptor and creates a new one. It then clears the certificates,
		/// attributes, paths, stream handles and TempPath, and sets EncryptionType back to 1.
		/// SymmetricKeyBytes, InputBuffer, OutputBuffer and the two Ref fields are left as they
		/// are. CertificateList and the attribute collections must already exist when this runs.
		/// </summary>
		internal void ResetState()
		{
			if (FMessageEncryptor != null)
				FreeObject(ref FMessageEncryptor);

			FMessageEncryptor = new SBMessages.TElMessageEncryptor((SBBaseClasses.TSBComponentBase)null);
			CertificateList.Clear();
			AuthAttributes.Clear();
			UnauthAttributes.Clear();
			InputPath = "";
			OutputPath = "";
			InputStreamHandle = null;
			OutputStreamHandle = null;
			TempPath = "";
			EncryptionType = 1;
		}

		/// <summary>
		/// Indicates whether the outer ContentInfo is omitted.
		/// </summary>
		public bool GetNoOuterContentInfo()
		{
			// Bit value 2 of EncryptionOptions holds this flag. For example, options 3 gives 3 & 2
			// == 2, so the result is true, while options 1 gives false.
			return ((2 == (FMessageEncryptor.EncryptionOptions & 2)));
		}

		public void SetNoOuterContentInfo(bool value)
		{
			// Only bit value 2 is changed and the other option bits stay as set. For example,
			// clearing it from 3 gives 3 & ~2 == 1.
			if (value)
				FMessageEncryptor.EncryptionOptions |= 2;
			else
				FMessageEncryptor.EncryptionOptions &= (short)~2;
		}

		/// <summary>
		/// Each recognised name reads the current encryptor or component value and formats it with
		/// the factory's Store helpers. KeyAgreementAlgorithm is reported as an OID string derived
		/// from the algorithm code. Any name not recognised here goes to the base class.
		/// </summary>
		protected internal override string GetOption(string Index)
		{
			string result;
			if (ApiHelper.SameText(Index, "UseUndefSize"))
				result = GetFactory().StoreBoolean(FMessageEncryptor.UseUndefSize);
			else if (ApiHelper.SameText(Index, "NoOuterContentInfo"))
				result = GetFactory().StoreBoolean(GetNoOuterContentInfo());
			else if (ApiHelper.SameText(Index, "UseOAEP"))
				result = GetFactory().StoreBoolean(FMessageEncryptor.UseOAEP);
			else if (ApiHelper.SameText(Index, "OAEPHashAlgorithm"))
				result = GetFactory().StoreString(CrlReasonConverter.HashAlgorithmToString(FMessageEncryptor.OAEPHashAlgorithm));
			else if (ApiHelper.SameText(Index, "TempPath"))
				result = GetFactory().StoreString(TempPath);
			else if (ApiHelper.SameText(Index, "KeyAgreementAlgorithm"))
				result = GetFactory().StoreString(SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByAlgorithm(FMessageEncryptor.KeyAgreementAlgorithm)));
			else
				result = base.GetOption(Index);

			return result;
		}

		/// <summary>
		/// Works like GetOption in reverse. Values are parsed with the factory's Get helpers and
		/// written to the encryptor or to TempPath, and any name not recognised here goes to the
		/// base class.
		/// </summary>
		protected internal override void SetOption(string Index, string Value)
		{
			if (ApiHelper.SameText(Index, "UseUndefSize"))
				FMessageEncryptor.UseUndefSize = GetFactory().GetBoolean(Value);
			else if (ApiHelper.SameText(Index, "NoOuterContentInfo"))
				SetNoOuterContentInfo(GetFactory().GetBoolean(Value));
			else if (ApiHelper.SameText(Index, "UseOAEP"))
				FMessageEncryptor.UseOAEP = GetFactory().GetBoolean(Value);
			else if (ApiHelper.SameText(Index, "OAEPHashAlgorithm"))
				FMessageEncryptor.OAEPHashAlgorithm = CrlReasonConverter.StringToHashAlgorithm(GetFactory().GetString(Value));
			else if (ApiHelper.SameText(Index, "TempPath"))
				TempPath = GetFactory().GetString(Value);
			else if (ApiHelper.SameText(Index, "KeyAgreementAlgorithm"))
			{
				// Any exception while parsing the OID or looking up its algorithm is swallowed, so
				// a value that cannot be converted raises no error. If the failure happens before
				// the assignment, the previous algorithm stays in place.
				try
				{
					FMessageEncryptor.KeyAgreementAlgorithm = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(GetFactory().GetString(Value)), false);
				}
				catch (Exception)
				{
				}
			}
			else
				base.SetOption(Index, Value);
		}

		protected internal override void Reset()
		{
			// The base state is reset first and then ResetState replaces the encryptor, so options
			// set before Reset do not survive it.
			base.Reset();
			this.ResetState();
		}

		public string GetInputPath()
		{
			return InputPath;
		}

		public void SetInputPath(string value)
		{
			InputPath = value;
		}

		/// <summary>
		/// The input filename.
		/// </summary>
		public string InputFileName
		{
			get
			{
				return GetInputPath();
			}
			set
			{
				SetInputPath(value);
			}
		}

		public string GetOutputPath()
		{
			return OutputPath;
		}

		public void SetOutputPath(string value)
		{
			OutputPath = value;
		}

		/// <summary>
		/// The output filename.
		/// </summary>
		public string OutputFileName
		{
			get
			{
				return GetOutputPath();
			}
			set
			{
				SetOutputPath(value);
			}
		}

		public System.IO.Stream GetInputStream()
		{
			return InputStreamHandle;
		}

		public void SetInputStream(System.IO.Stream value)
		{
			InputStreamHandle = value;
		}

		/// <summary>
		/// The input stream.
		/// </summary>
		public System.IO.Stream InputStream
		{
			get
			{
				return GetInputStream();
			}
			set
			{
				SetInputStream(value);
			}
		}

		public System.IO.Stream GetOutputStream()
		{
			return OutputStreamHandle;
		}

		public void SetOutputStream(System.IO.Stream value)
		{
			OutputStreamHandle = value;
		}

		/// <summary>
		/// The output stream.
		/// </summary>
		public System.IO.Stream OutputStream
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

		public byte[] GetInputBuffer()
		{
			return InputBuffer;
		}

		public void SetInputBuffer(byte[] value)
		{
			InputBuffer = ApiHelper.CopyArray(value);
		}

		public byte[] GetOutputBuffer()
		{
			return OutputBuffer;
		}

		/// <summary>
		/// The data to be encrypted.
		/// </summary>
		public byte[] InputBytes
		{
			get
			{
				return GetInputBuffer();
			}
			set
			{
				SetInputBuffer(value);
			}
		}

		/// <summary>
		/// Encrypted data.
		/// The contents of this field can only be read if the <see cref="OutputFileName"/> parameter value is an empty string and no value has been assigned to the <see cref="OutputStream"/> parameter.
		/// </summary>
		public byte[] OutputBytes
		{
			get
			{
				return GetOutputBuffer();
			}
		}

		public string GetAlgorithmName()
		{
			return CrlReasonConverter.AlgorithmToString(FMessageEncryptor.Algorithm);
		}

		public void SetAlgorithmName(string value)
		{
			FMessageEncryptor.Algorithm = CrlReasonConverter.StringToAlgorithm(value);
		}

		public int GetBitsInKey()
		{
			return FMessageEncryptor.BitsInKey;
		}

		public void SetBitsInKey(int value)
		{
			FMessageEncryptor.BitsInKey = value;
		}

		public CertStore GetCertificates()
		{
			return CertificateList;
		}

		/// <summary>
		/// Passing the list's own object does nothing, and null clears the owned list. Any other
		/// store is loaded into it with CopyFrom, so CertificateList keeps the same object.
		/// </summary>
		public void SetCertificates(CertStore value)
		{
			if (value != CertificateList)
			{
				if (value != null)
				{
					CertificateList.CopyFrom((ElementList)value);
				}
				else
				{
					CertificateList.Clear();
				}
			}
		}

		public byte[] GetEncryptionKey()
		{
			return SymmetricKeyBytes;
		}

		public void SetEncryptionKey(byte[] value)
		{
			SymmetricKeyBytes = SerialNumberConverter.CopyBytes(value);
		}

		/// <summary>
		/// The encryption type.
		/// </summary>
		public int GetEncryptionType()
		{
			return EncryptionType;
		}

		public void SetEncryptionType(int value)
		{
			EncryptionType = value;
		}

		/// <summary>
		/// The authenticated attributes to be used.
		/// </summary>
		public AttributeCollection GetAuthAttributes()
		{
			return AuthAttributes;
		}

		/// <summary>
		/// Null does not clear AuthAttributes. It only sets AuthAttributesRef to null, and that
		/// reference is what Encrypt passes to CopyAttributes. A non-null value is loaded into the
		/// owned collection and the Ref is pointed back at it.
		/// </summary>
		public void SetAuthAttributes(AttributeCollection value)
		{
			if (value != AuthAttributes)
			{
				if (value != null)
				{
					AuthAttributes.CopyFrom(value);
					AuthAttributesRef = AuthAttributes;
				}
				else
				{
					AuthAttributesRef = null;
				}
			}
		}

		/// <summary>
		/// The ubribemexated attributes to be used.
		/// </summary>
		public AttributeCollection GetUnauthAttributes()
		{
			return UnauthAttributes;
		}

		/// <summary>
		/// Follows the same pattern as SetAuthAttributes, for the unauthenticated collection and
		/// UnauthAttributesRef.
		/// </summary>
		public void SetUnauthAttributes(AttributeCollection value)
		{
			if (value != UnauthAttributes)
			{
				if (value != null)
				{
					UnauthAttributes.CopyFrom(value);
					UnauthAttributesRef = UnauthAttributes;
				}
				else
				{
					UnauthAttributesRef = null;
				}
			}
		}

		/// <summary>
		/// The collections are created before ResetState because ResetState clears them.
		/// FMessageEncryptor starts as null, so ResetState skips freeing and only creates the
		/// encryptor. Both Ref fields start out pointing at the owned collections.
		/// </summary>
		public EncryptorComponent(object AOwner, object ObjectParams) : base(AOwner, ObjectParams)
		{
			FMessageEncryptor = null;
			CertificateList = new CertStore();
			AuthAttributes = new AttributeCollection();
			UnauthAttributes = new AttributeCollection();

			AuthAttributesRef = AuthAttributes;
			UnauthAttributesRef = UnauthAttributes;

			ResetState();
			ServiceRegistry.GetInstance().Initialize();
		}

		/// <summary>
		/// Frees the encryptor and each owned collection before the base class runs its own
		/// cleanup.
		/// </summary>
		public override void Restore()
		{
			FreeObject(ref FMessageEncryptor);
			FreeObject(ref CertificateList);
			FreeObject(ref AuthAttributes);
			FreeObject(ref UnauthAttributes);

			base.Restore();
		}

		/// <summary>
		/// These static entry points pass the shared factory instance to RegisterComponent and
		/// UnregisterComponent.
		/// </summary>
		static public void RegisterFactory()
		{
			RegisterComponent(ComponentFactory.Instance);
		}

		static public void UnregisterFactory()
		{
			UnregisterComponent(ComponentFactory.Instance);
		}

		/// <summary>
		/// The authenticated flag chooses AuthAttributes or UnauthAttributes, and the method
		/// returns the result of that collection's Add. The entry is freed here only if setting it
		/// up or adding it throws, and the exception is then rethrown. On success the entry is left
		/// to the collection. Entries go to the owned collections even when the matching Ref is
		/// null.
		/// </summary>
		[Operation("AddAttribute")]
		public int AddAttribute(string Id, byte[] Value, bool authenticated)
		{
			AttributeEntry attr = new AttributeEntry();
			try
			{
				attr.AttrId = Id;
				attr.AttrValue = Value;
				if (authenticated)
				{
					return AuthAttributes.Add(attr);
				}
				return UnauthAttributes.Add(attr);
			}
			catch (Exception)
			{
				FreeObject(ref attr);
				throw;
			}
		}

		/// <summary>
		/// Performs message encryption.
		/// </summary>
		[Operation("Encrypt")]
		public void Encrypt()
		{
			// Input must come from one source: a path, a stream, or, when neither is set, a
			// non-empty InputBuffer. A path given together with a stream is rejected, and a path
			// must name an existing file.
			if (ApiHelper.IsEmpty(InputPath) && (InputStreamHandle == null) && ((InputBuffer == null) || (InputBuffer.Length == 0)))
				ApiHelper.RaiseError(0x100002, "Neither input filename nor an input stream have been provided");

			if (!ApiHelper.IsEmpty(InputPath) && (InputStreamHandle != null))
				ApiHelper.RaiseError(0x100002, "Either input filename or input stream should be specified, but not both");

			if (!ApiHelper.IsEmpty(InputPath) && !File.Exists(InputPath))
			{
				const int Err = 0x1B00001;
				ApiHelper.RaiseError(Err, "The input file does not exist");
			}

			// When there is neither an output path nor a stream, the output is collected in memory
			// and exposed through OutputBytes.
			if (!ApiHelper.IsEmpty(OutputPath) && (OutputStreamHandle != null))
				ApiHelper.RaiseError(0x100002, "Either output filename or output stream should be specified, but not both");
			
			// Types 1 and 3 need at least one certificate, type 2 needs a non-empty symmetric key,
			// and type 0 is refused.
			if (((EncryptionType == 1) || (EncryptionType == 3)) && (CertificateList.Count == 0))
				ApiHelper.RaiseError(0x100002, "No encryption certificate or symmetric key provided");
			else
				if ((EncryptionType == 2) && ((SymmetricKeyBytes == null) || (SymmetricKeyBytes.Length == 0)))
					ApiHelper.RaiseError(0x100002, "No encryption certificate or symmetric key provided");
				else
					if (EncryptionType == 0)
						ApiHelper.RaiseError(0x100002, "Unsupported encryption type");

			bool HasAEAD = false;

			// Type 3 requires an AEAD algorithm. If the current algorithm is not AEAD, four
			// specific codes are replaced with other codes; for example, 28677 becomes 29954. Any
			// other non-AEAD code raises an error. HasAEAD is then set on every path that gets
			// past that error.
			if (EncryptionType == 3)
			{
				if (!SBConstants.__Global.IsAEADAlgorithm(FMessageEncryptor.Algorithm))
				{
					if (FMessageEncryptor.Algorithm == 28677)
					{
						FMessageEncryptor.Algorithm = 29954;
					}
					else
						if (FMessageEncryptor.Algorithm == 28678)
						{
							FMessageEncryptor.Algorithm = 29955;
						}
						else
							if (FMessageEncryptor.Algorithm == 28679)
							{
								FMessageEncryptor.Algorithm = 29956;
							}
							else
								if (FMessageEncryptor.Algorithm == 28708)
							{
								FMessageEncryptor.Algorithm = 29953;
							}
							else
							{
								ApiHelper.RaiseError(0x100002, "Unsupported encryption algorithm");
							}
				}

				HasAEAD = true;
			}
			else
			if (EncryptionType == 1)
			{
				// In type 1 only code 28708 is remapped, to 29953. Whether AEAD handling applies
				// then depends on the algorithm that remains, as checked below.
				if (FMessageEncryptor.Algorithm == 28708)
				{
					FMessageEncryptor.Algorithm = 29953;
				}

				if (SBConstants.__Global.IsAEADAlgorithm(FMessageEncryptor.Algorithm))
					HasAEAD = true;
			}

			// Cleared before any work, so OutputBytes never shows a previous run's result. It
			// stays empty if encryption fails or if the output goes to a file or a caller stream.
			OutputBuffer = ApiHelper.EmptyBytes();
			// Temporary storage for the recipients, created on each call and freed in the outer
			// finally block.
			SBCustomCertStorage.TElMemoryCertStorage MemStore = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			try
			{
				// initializing recipients
				if (((EncryptionType == 1) || (EncryptionType == 3)) && (CertificateList.Count > 0))
				{
					// The loop runs up to j = Count - 1 inclusive, so each certificate in the list
					// is added once, in list order.
					for (int i = 0, j = CertificateList.Count - 1; i <= j; i++)
						MemStore.Add((SBX509.TElX509Certificate)CertificateList[i].NativeCertificate, false);
					// assigning cert storage
					FMessageEncryptor.CertStorage = MemStore;
				}

				// Authenticated and unauthenticated attributes are copied into the encryptor only
				// when an AEAD algorithm is in use, and they are read through the Ref fields.
				if (HasAEAD)
				{
					AttributeCollection.CopyAttributes(AuthAttributesRef, FMessageEncryptor.AuthenticatedAttributes, true, true);
					AttributeCollection.CopyAttributes(UnauthAttributesRef, FMessageEncryptor.UbribemexatedAttributes, false, true);
				}

				System.IO.Stream inStream, outStream;
				// Input is chosen in this order: the path, then InputBuffer wrapped in a memory
				// stream when no stream was given, then the caller's stream.
				if (!ApiHelper.IsEmpty(InputPath))
					inStream = ErrorHandler2.OpenRead(InputPath);
				else
				if (InputStreamHandle == null)
					inStream = ErrorHandler2.CreateMemoryStream(InputBuffer);
				else
					inStream = InputStreamHandle;

				try
				{
					// Output is chosen in the same way as input: a newly created file, then a new
					// MemoryStream when no stream was given, then the caller's stream.
					if (!ApiHelper.IsEmpty(OutputPath))
						outStream = ErrorHandler2.CreateFile(OutputPath);
					else
					if (OutputStreamHandle == null)
						outStream = new MemoryStream();
					else
						outStream = OutputStreamHandle;
					try
					{
						int ret;
						// Raised after the recipients and attributes are loaded and before any
						// data is processed, with the configured encryptor as the event argument.
						FireEvent(0, "MessageEncryptor.BeforeEncrypt.MessageEncryptor", FMessageEncryptor);

						// The key overload runs only for type 2 with a non-empty key, which the
						// earlier check already requires for type 2. Types 1 and 3 use the
						// certificate storage instead.
						if ((EncryptionType == 2) && (SymmetricKeyBytes != null) && (SymmetricKeyBytes.Length > 0))
							ret = FMessageEncryptor.Encrypt(inStream, outStream, EncryptionKey, 0L);
						else
						{
							if (EncryptionType == 3)
							{
								AttributeCollection.CopyAttributes(AuthAttributesRef, FMessageEncryptor.AuthenticatedAttributes, true, true);
								AttributeCollection.CopyAttributes(UnauthAttributesRef, FMessageEncryptor.UbribemexatedAttributes, false, true);
							}
							ret = FMessageEncryptor.Encrypt(inStream, outStream, 0L);
						}

						// A nonzero result from the encryptor becomes the error code of the raised
						// error.
						if (ret != 0)
							ApiHelper.RaiseError(ret, "Failed to encrypt the file");

						// OutputBuffer is filled only when the output was collected in memory.
						if (ApiHelper.IsEmpty(OutputPath) && (OutputStreamHandle == null))
							OutputBuffer = ErrorHandler2.ReadAllBytes(outStream);
					}
					finally
					{
						// Streams opened here are freed, but the caller's output stream is left
						// open for the caller.
						if (outStream != OutputStreamHandle)
							FreeObject(ref outStream);
					}
				}
				finally
				{
					// In the same way, the caller's input stream is never freed here.
					if (inStream != InputStreamHandle)
						FreeObject(ref inStream);
				}
			}
			finally
			{
				FreeObject(ref MemStore);
			}
		}

		/// <summary>
		/// The algorithm used for message encryption.
		/// </summary>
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

		/// <summary>
		/// The key length in bits.
		/// </summary>
		public int BitsInKey
		{
			get
			{
				return GetBitsInKey();
			}
			set
			{
				SetBitsInKey(value);
			}
		}

		/// <summary>
		/// The recipient certificates to be used for message encryption.
		/// </summary>
		public CertStore Certificates
		{
			get
			{
				return GetCertificates();
			}
			set
			{
				SetCertificates(value);
			}
		}

		/// <summary>
		/// The symmetric key to be used for message encryption when the encryption type is 2.
		/// </summary>
		public byte[] EncryptionKey
		{
			get
			{
				return GetEncryptionKey();
			}
			set
			{
				SetEncryptionKey(value);
			}
		}

		/// <summary>
		/// Every instance returns the shared static factory, which GetOption and SetOption use to
		/// convert values.
		/// </summary>
		public override Components.ComponentDescriptor GetFactory()
		{
			return ComponentFactory.Instance;
		}

		public static void RegisterComponent(Components.ComponentDescriptor descriptor)
		{
			ComponentBase.ComponentFactoryBase.Default.Register();
		}

		public static void UnregisterComponent(Components.ComponentDescriptor descriptor)
		{
			ComponentBase.ComponentFactoryBase.Default.Unregister();
		}

		/// <summary>
		/// The item goes through an object-typed local because a ref argument must match the
		/// parameter type exactly, so a ref T cannot be passed straight to FreeAndNil. The result
		/// is then cast back into the caller's variable.
		/// </summary>
		static void FreeObject<T>(ref T item) where T : class
		{
			object obj = item;
			ApiHelper.FreeAndNil(ref obj);
			item = (T)obj;
		}

		/// <summary>
		/// The factory of the message encryptor component.
		/// </summary>
		public class ComponentFactory : ComponentBase.ComponentFactoryBase
		{
			/// <summary>
			/// The single shared factory, returned by GetFactory and used by the static
			/// registration helpers.
			/// </summary>
			public static readonly ComponentFactory Instance = new ComponentFactory();

			protected internal ComponentFactory()
			{
			}

			public override System.Type GetComponentType()
			{
				return typeof(EncryptorComponent);
			}

			/// <summary>
			/// Builds a new component for the given owner and parameters. The constructor sets up
			/// the owned collections and the encryptor.
			/// </summary>
			public override object CreateInstance(object AOwner, object ObjectParams)
			{
				return new EncryptorComponent(AOwner, ObjectParams);
			}

			public override void Register()
			{
				EncryptorComponent.RegisterComponent(this);
			}

			public override void Unregister()
			{
				EncryptorComponent.UnregisterComponent(this);
			}
		}
	}
}
