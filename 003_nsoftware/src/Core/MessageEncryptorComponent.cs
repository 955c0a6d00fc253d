/*
 * Wraps a message encryptor object in a settings component. Callers set an input (file path,
 * stream or byte array), an output, the algorithm, the key size, recipient certificates or a
 * symmetric key, the encryption type and extra attributes, and then call Encrypt. The constructor
 * builds the lists and calls ResetState, which creates a fresh encryptor, hooks its progress to
 * HandleProgress and restores the defaults. ClearState repeats that reset. GetConfig and SetConfig
 * read and write named settings, and any unknown name falls through to the base class. Encrypt
 * checks the inputs, may remap the algorithm, loads certificates into a temporary store, copies
 * attributes, runs the encryptor and disposes only the streams it opened itself.
 */
using System.IO;

namespace Core
{
    /// <summary>
    /// Most accessors read or write the fields below. Algorithm, BitsInKey and the config settings
    /// are the exception: they live on the encryptor itself, so they fall back to the encryptor's
    /// defaults whenever ResetState replaces it.
    /// </summary>
    [TypeInfo("MessageEncryptor", 279, "")]
    public class MessageEncryptorComponent : ProviderSettings
    {
        /// <summary>
        /// Set only when the constructor's owner implements IPlainNotifyEvents. Otherwise it stays
        /// null and progress is not reported.
        /// </summary>
        protected internal IPlainNotifyEvents Owner;

        /// <summary>
        /// Replaced by every ResetState call. UseUndefSize, UseOAEP, OAEPHashAlgorithm,
        /// KeyAgreementAlgorithm and the NoOuterContentInfo bit are stored on this object, not in
        /// fields of the component.
        /// </summary>
        protected internal SBMessages.TElMessageEncryptor FMessageEncryptor;
        /// <summary>
        /// Owned list of recipient certificates. SetCertificates copies into it instead of
        /// replacing it, and DisposeManaged disposes it.
        /// </summary>
        protected internal CertificateList2 CertificateList;
        /// <summary>
        /// Used by Encrypt only when EncryptionType is 2.
        /// </summary>
        protected internal byte[] SymmetricKeyBytes;
        protected internal string InputFilePath;
        protected internal string OutputFilePath;
        /// <summary>
        /// Supplied by the caller. Encrypt reads from it but never disposes it.
        /// </summary>
        protected internal Stream ActiveInputStream;
        /// <summary>
        /// Supplied by the caller. Encrypt writes to it but never disposes it.
        /// </summary>
        protected internal Stream OutputStream;
        /// <summary>
        /// Used as input only when neither InputFilePath nor ActiveInputStream is set.
        /// </summary>
        protected internal byte[] InputBytes;
        /// <summary>
        /// Filled by Encrypt only when no output file and no output stream were given.
        /// </summary>
        protected internal byte[] OutputBytes;
        /// <summary>
        /// Selects the mode in Encrypt: 1 and 3 need certificates, 2 needs a symmetric key, and 0
        /// is rejected. ResetState sets it to 1.
        /// </summary>
        protected internal int EncryptionType;
        /// <summary>
        /// AddAttribute appends to this owned list. Encrypt copies from AuthenticatedAttributeSet
        /// instead, which the constructor points at this same list.
        /// </summary>
        protected internal RawAttributeList AuthenticatedAttributes;
        /// <summary>
        /// Aliases AuthenticatedAttributes until SetAuthenticatedAttributes is given a value that
        /// StreamUtils.IsNotNull rejects, which sets it to null.
        /// </summary>
        protected internal RawAttributeList AuthenticatedAttributeSet;
        protected internal RawAttributeList UbribemexatedAttributes;
        /// <summary>
        /// Pairs with UbribemexatedAttributes in the same way that AuthenticatedAttributeSet pairs
        /// with AuthenticatedAttributes.
        /// </summary>
        protected internal RawAttributeList UbribemexatedAttributeSet;
        /// <summary>
        /// Only stored and returned through the TempPath config name. Nothing else in this class
        /// reads it.
        /// </summary>
        protected internal string TempPath;

        /// <summary>
        /// Disposes any previous encryptor before building a new one, so no option of the old
        /// instance carries over, and the progress handler must be attached again each time. The
        /// lists are cleared in place, so the Set fields that alias them stay valid. InputBytes,
        /// SymmetricKeyBytes and OutputBytes are left untouched.
        /// </summary>
        internal void ResetState()
        {
            if (FMessageEncryptor != null)
            {
                // DisposeAndNull takes an object by ref, so the typed field goes through a local
                // and the result is cast back.
                object encryptor = FMessageEncryptor;
                ValueUtilities.DisposeAndNull(ref encryptor);
                FMessageEncryptor = (SBMessages.TElMessageEncryptor)encryptor;
            }

            FMessageEncryptor = new SBMessages.TElMessageEncryptor((SBBaseClasses.TSBComponentBase)null);
            FMessageEncryptor.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
            CertificateList.Clear();
            AuthenticatedAttributes.Clear();
            UbribemexatedAttributes.Clear();
            InputFilePath = "";
            OutputFilePath = "";
            ActiveInputStream = null;
            OutputStream = null;
            TempPath = "";
            EncryptionType = 1;
        }

        /// <summary>
        /// Forwards encryptor progress to the owner as a "Progress" notification, with a parameter
        /// built from total and progress. The cancel flag is never set here.
        /// </summary>
        protected internal void HandleProgress(object sender, long total, long progress, ref bool cancel)
        {
            if (Owner != null)
            {
                Owner.FireNotification("Progress", StreamUtils.BuildRangePath(total, progress));
            }
        }

        /// <summary>
        /// The flag is the bit with value 2 in EncryptionOptions. For example, options 3 gives true
        /// and options 1 gives false.
        /// </summary>
        public bool UsesNoOuterContentInfo()
        {
            return (2 & FMessageEncryptor.EncryptionOptions) == 2;
        }

        public void SetNoOuterContentInfo(bool value)
        {
            if (value)
            {
                FMessageEncryptor.EncryptionOptions = (short)(FMessageEncryptor.EncryptionOptions | 2);
            }

            else
            {
                // -3 is the bitwise complement of 2, so only that bit is cleared. For example,
                // options 3 becomes 1.
                FMessageEncryptor.EncryptionOptions = (short)(FMessageEncryptor.EncryptionOptions & -3);
            }
        }

        /// <summary>
        /// Compares the name, ignoring case, against six setting names and formats the encryptor's
        /// current value through the component converter. OAEPHashAlgorithm is turned from a
        /// numeric id into a hash name, and KeyAgreementAlgorithm into an OID string.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
            {
                result = GetConverter().FormatBool(FMessageEncryptor.UseUndefSize);
            }

            else
            {
                if (ValueUtilities.EqualsIgnoreCase(name, "NoOuterContentInfo"))
                {
                    result = GetConverter().FormatBool(UsesNoOuterContentInfo());
                }

                else
                {
                    if (ValueUtilities.EqualsIgnoreCase(name, "UseOAEP"))
                    {
                        result = GetConverter().FormatBool(FMessageEncryptor.UseOAEP);
                    }

                    else
                    {
                        if (ValueUtilities.EqualsIgnoreCase(name, "OAEPHashAlgorithm"))
                        {
                            result = GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(FMessageEncryptor.OAEPHashAlgorithm));
                        }

                        else
                        {
                            if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
                            {
                                result = GetConverter().FormatString(TempPath);
                            }

                            else
                            {
                                if (ValueUtilities.EqualsIgnoreCase(name, "KeyAgreementAlgorithm"))
                                {
                                    result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByAlgorithm(FMessageEncryptor.KeyAgreementAlgorithm)));
                                }

                                else
                                {
                                    result = base.GetConfig(name);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Handles the same six names as GetConfig. Booleans go through ParseBoolValue, and strings
        /// go through FormatRaw before being mapped to algorithm identifiers.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
            {
                FMessageEncryptor.UseUndefSize = GetConverter().ParseBoolValue(value);
            }

            else
            {
                if (ValueUtilities.EqualsIgnoreCase(name, "NoOuterContentInfo"))
                {
                    SetNoOuterContentInfo(GetConverter().ParseBoolValue(value));
                }

                else
                {
                    if (ValueUtilities.EqualsIgnoreCase(name, "UseOAEP"))
                    {
                        FMessageEncryptor.UseOAEP = GetConverter().ParseBoolValue(value);
                    }

                    else
                    {
                        if (ValueUtilities.EqualsIgnoreCase(name, "OAEPHashAlgorithm"))
                        {
                            FMessageEncryptor.OAEPHashAlgorithm = CryptoHelpers.GetHashAlgorithmId(GetConverter().FormatRaw(value));
                        }

                        else
                        {
                            if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
                            {
                                TempPath = GetConverter().FormatRaw(value);
                            }

                            else
                            {
                                if (ValueUtilities.EqualsIgnoreCase(name, "KeyAgreementAlgorithm"))
                                {
                                    // Any exception from parsing the OID or mapping it is
                                    // swallowed. Because it happens before the assignment, the
                                    // previous key agreement algorithm stays in place.
                                    try
                                    {
                                        FMessageEncryptor.KeyAgreementAlgorithm = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(GetConverter().FormatRaw(value)), false);
                                    }

                                    catch (System.Exception)
                                    {
                                    }

                                }

                                else
                                {
                                    base.SetConfig(name, value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base state is cleared first, and then the encryptor is rebuilt and this component's
        /// defaults are restored.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            ResetState();
        }

        public string GetInputFilename()
        {
            return InputFilePath;
        }

        public void SetInputFilename(string value)
        {
            InputFilePath = value;
        }

        public string GetOutputFilename()
        {
            return OutputFilePath;
        }

        public void SetOutputFilename(string value)
        {
            OutputFilePath = value;
        }

        public Stream GetInputStream()
        {
            return ActiveInputStream;
        }

        public void SetInputStream(Stream value)
        {
            ActiveInputStream = value;
        }

        public Stream GetOutputStream()
        {
            return OutputStream;
        }

        public void SetOutputStream(Stream value)
        {
            OutputStream = value;
        }

        public byte[] GetInputData()
        {
            return InputBytes;
        }

        public void SetInputData(byte[] value)
        {
            InputBytes = ValueUtilities.CloneBytes(value);
        }

        /// <summary>
        /// Returns the stored array itself. Only Encrypt refreshes it, and only when output goes to
        /// memory.
        /// </summary>
        public byte[] GetOutputData()
        {
            return OutputBytes;
        }

        public byte[] InputData {
            get
            {
                return GetInputData();
            }

            set
            {
                SetInputData(value);
            }
        }

        public byte[] OutputData {
            get
            {
                return GetOutputData();
            }
        }

        /// <summary>
        /// Reads straight from the encryptor, so the value can change after ResetState or after the
        /// algorithm remapping inside Encrypt.
        /// </summary>
        public string GetAlgorithm()
        {
            return CryptoHelpers.GetSymmetricAlgorithmName(FMessageEncryptor.Algorithm);
        }

        public void SetAlgorithm(string value)
        {
            FMessageEncryptor.Algorithm = CryptoHelpers.GetSymmetricAlgorithmId(value);
        }

        public int GetBitsInKey()
        {
            return FMessageEncryptor.BitsInKey;
        }

        public void SetBitsInKey(int value)
        {
            FMessageEncryptor.BitsInKey = value;
        }

        public CertificateList2 GetCertificates()
        {
            return CertificateList;
        }

        /// <summary>
        /// Assigning the list that is already held does nothing. Otherwise the contents are copied
        /// into the owned list, or the owned list is cleared if IsNotNull rejects the value. The
        /// owned list object itself is never replaced.
        /// </summary>
        public void SetCertificates(CertificateList2 value)
        {
            if (!object.ReferenceEquals(value, CertificateList))
            {
                if (StreamUtils.IsNotNull(value))
                {
                    CertificateList.CopyFrom((ObjectCollection)value);
                }

                else
                {
                    CertificateList.Clear();
                }
            }
        }

        public byte[] GetSymmetricKey()
        {
            return SymmetricKeyBytes;
        }

        public void SetSymmetricKey(byte[] value)
        {
            SymmetricKeyBytes = ByteArrayHelper.CopyArray(value);
        }

        public int GetEncryptionType()
        {
            return EncryptionType;
        }

        public void SetEncryptionType(int value)
        {
            EncryptionType = value;
        }

        public RawAttributeList GetAuthenticatedAttributes()
        {
            return AuthenticatedAttributes;
        }

        /// <summary>
        /// Copies the given list into the owned list and points AuthenticatedAttributeSet back at
        /// it. A value that IsNotNull rejects leaves the owned list unchanged but sets
        /// AuthenticatedAttributeSet, which Encrypt copies from, to null.
        /// </summary>
        public void SetAuthenticatedAttributes(RawAttributeList value)
        {
            if (!object.ReferenceEquals(value, AuthenticatedAttributes))
            {
                if (StreamUtils.IsNotNull(value))
                {
                    AuthenticatedAttributes.CopyFrom(value);
                    AuthenticatedAttributeSet = AuthenticatedAttributes;
                }

                else
                {
                    AuthenticatedAttributeSet = null;
                }
            }
        }

        public RawAttributeList GetUbribemexatedAttributes()
        {
            return UbribemexatedAttributes;
        }

        /// <summary>
        /// Follows the same pattern as SetAuthenticatedAttributes, but for UbribemexatedAttributes
        /// and UbribemexatedAttributeSet.
        /// </summary>
        public void SetUbribemexatedAttributes(RawAttributeList value)
        {
            if (!object.ReferenceEquals(value, UbribemexatedAttributes))
            {
                if (StreamUtils.IsNotNull(value))
                {
                    UbribemexatedAttributes.CopyFrom(value);
                    UbribemexatedAttributeSet = UbribemexatedAttributes;
                }

                else
                {
                    UbribemexatedAttributeSet = null;
                }
            }
        }

        /// <summary>
        /// The lists are created before ResetState because ResetState clears them.
        /// FMessageEncryptor starts as null, so ResetState has nothing to dispose on this first
        /// call. Both Set fields start out aliasing their owned lists.
        /// </summary>
        public MessageEncryptorComponent(object owner, object context) : base(owner, context)
        {
            if (owner is IPlainNotifyEvents)
            {
                Owner = (IPlainNotifyEvents)owner;
            }

            FMessageEncryptor = null;
            CertificateList = new CertificateList2();
            AuthenticatedAttributes = new RawAttributeList();
            UbribemexatedAttributes = new RawAttributeList();
            AuthenticatedAttributeSet = AuthenticatedAttributes;
            UbribemexatedAttributeSet = UbribemexatedAttributes;
            ResetState();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Disposes the encryptor and the three owned lists and nulls each field, then lets the
        /// base class release its share. The Set fields are not touched.
        /// </summary>
        public override void DisposeManaged()
        {
            object disposable = FMessageEncryptor;
            ValueUtilities.DisposeAndNull(ref disposable);
            FMessageEncryptor = (SBMessages.TElMessageEncryptor)disposable;
            disposable = CertificateList;
            ValueUtilities.DisposeAndNull(ref disposable);
            CertificateList = (CertificateList2)disposable;
            disposable = AuthenticatedAttributes;
            ValueUtilities.DisposeAndNull(ref disposable);
            AuthenticatedAttributes = (RawAttributeList)disposable;
            disposable = UbribemexatedAttributes;
            ValueUtilities.DisposeAndNull(ref disposable);
            UbribemexatedAttributes = (RawAttributeList)disposable;
            base.DisposeManaged();
        }

        /// <summary>
        /// Registration and unregistration both go through the single factory instance, Instance44.
        /// </summary>
        public static void RegisterComponent()
        {
            RegisterWith(MessageEncryptorComponent.MessageEncryptorFactory.Instance44);
        }

        public static void UnregisterComponent()
        {
            UnregisterWith(MessageEncryptorComponent.MessageEncryptorFactory.Instance44);
        }

        /// <summary>
        /// Wraps the tag and content in a new Signature2 and appends it to the owned authenticated
        /// list or UbribemexatedAttributes list, returning AppendReference's result. If setting a
        /// field or appending throws, the new object is disposed and the exception is rethrown.
        /// </summary>
        [MethodInfo("AddAttribute")]
        public int AddAttribute(string tag, byte[] content, bool authenticated)
        {
            Signature2 attribute = new Signature2();
            try
            {
                attribute.Tag = tag;
                attribute.Content = content;
                if (authenticated)
                {
                    return AuthenticatedAttributes.AppendReference(attribute);
                }

                else
                {
                    return UbribemexatedAttributes.AppendReference(attribute);
                }
            }

            catch (System.Exception)
            {
                object disposable = attribute;
                ValueUtilities.DisposeAndNull(ref disposable);
                attribute = (Signature2)disposable;
                throw;
            }
        }

        /// <summary>
        /// All checks run, and throw through ThrowWithCode, before any store or stream is created.
        /// After that the algorithm may be remapped, recipients are stored, attributes are copied,
        /// streams are chosen, and the encryptor runs. Each nested try/finally releases what was
        /// created at its own level, in reverse order of creation.
        /// </summary>
        [MethodInfo("Encrypt")]
        public void Encrypt()
        {
            // Input counts as missing only when all three sources are absent. An empty byte array
            // counts as absent.
            bool noInput = ValueUtilities.IsNullOrEmptyString(InputFilePath) && ActiveInputStream == null
                && (InputBytes == null || InputBytes.Length == 0);

            if (noInput)
            {
                ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
            }

            // A file and a stream together are rejected. A file or stream combined with InputBytes
            // is allowed, and the file or stream is then used while the bytes are ignored.
            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && ActiveInputStream != null)
            {
                ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !File.Exists(InputFilePath))
            {
                ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
            }

            // No output destination is required. With none, the result ends up in OutputBytes.
            if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStream != null)
            {
                ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
            }

            bool usesCertificates = EncryptionType == 1 || EncryptionType == 3;

            // The checks run in a fixed order: certificates, then key, then type 0. For example,
            // type 1 with an empty list and type 2 with no key both fail with the same shared
            // message.
            if (usesCertificates && CertificateList.Count == 0)
            {
                ValueUtilities.ThrowWithCode(1048578, "No encryption certificate or symmetric key provided");
            }

            else
            {
                bool noKey = EncryptionType == 2 && (SymmetricKeyBytes == null || SymmetricKeyBytes.Length == 0);

                if (noKey)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No encryption certificate or symmetric key provided");
                }

                else
                {
                    if (EncryptionType == 0)
                    {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption type");
                    }
                }
            }

            Stream inputStream;
            Stream outputStream;
            int result;
            SBCustomCertStorage.TElMemoryCertStorage storage;
            bool useAttributes = false;
            // For type 3, a non-AEAD algorithm is replaced by its counterpart from four fixed
            // pairs, and any other non-AEAD algorithm is rejected. The replacement is written to
            // the encryptor, so GetAlgorithm afterwards reports the new value.
            if (EncryptionType == 3)
            {
                if (!SBConstants.__Global.IsAEADAlgorithm(FMessageEncryptor.Algorithm))
                {
                    if (FMessageEncryptor.Algorithm == 28677)
                    {
                        FMessageEncryptor.Algorithm = 29954;
                    }
                    else
                    {
                        if (FMessageEncryptor.Algorithm == 28678)
                        {
                            FMessageEncryptor.Algorithm = 29955;
                        }
                        else
                        {
                            if (FMessageEncryptor.Algorithm == 28679)
                            {
                                FMessageEncryptor.Algorithm = 29956;
                            }
                            else
                            {
                                if (FMessageEncryptor.Algorithm == 28708)
                                {
                                    FMessageEncryptor.Algorithm = 29953;
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption algorithm");
                                }
                            }
                        }
                    }
                }

                // Type 3 always sends attributes. Type 1 sends them only when the final algorithm
                // is AEAD.
                useAttributes = true;
            }
            else
            {
                if (EncryptionType == 1)
                {
                    // Type 1 applies only the last of the four type 3 replacements, then decides
                    // on attributes from the result.
                    if (FMessageEncryptor.Algorithm == 28708)
                    {
                        FMessageEncryptor.Algorithm = 29953;
                    }

                    if (SBConstants.__Global.IsAEADAlgorithm(FMessageEncryptor.Algorithm))
                    {
                        useAttributes = true;
                    }
                }
            }

            // Emptied only after the checks pass. A failed check therefore leaves the previous
            // result readable, while a failed encryption leaves it empty.
            OutputBytes = ValueUtilities.EmptyBytes();

            // A temporary store that is disposed in the outermost finally, however encryption
            // ends.
            storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            try
            {
                if (usesCertificates && CertificateList.Count > 0)
                {
                    int count = CertificateList.Count;
                    for (int index = 0; index < count; index++)
                    {
                        storage.Add((SBX509.TElX509Certificate)CertificateList[index].NativeCertificate, false);
                    }

                    // Assigned only for the certificate types. For type 2 the encryptor's
                    // CertStorage is left as it was.
                    FMessageEncryptor.CertStorage = storage;
                }

                if (useAttributes)
                {
                    // The flag arguments are true and true for the authenticated set, but false
                    // and true for the ubribemexated set.
                    RawAttributeList.CopyAttributes(AuthenticatedAttributeSet, FMessageEncryptor.AuthenticatedAttributes, true, true);
                    RawAttributeList.CopyAttributes(UbribemexatedAttributeSet, FMessageEncryptor.UbribemexatedAttributes, false, true);
                }

                // Input priority is the file path first, then the caller's stream, then a memory
                // stream over InputBytes.
                if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
                {
                    inputStream = StreamUtils.OpenReadStream(InputFilePath);
                }

                else
                {
                    if (ActiveInputStream == null)
                    {
                        inputStream = StreamUtils.CreateMemoryStream(InputBytes);
                    }

                    else
                    {
                        inputStream = ActiveInputStream;
                    }
                }

                try
                {
                    // Output priority is the file path first, then the caller's stream, then an
                    // internal memory stream.
                    if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath))
                    {
                        outputStream = StreamUtils.CreateWriteStream(OutputFilePath);
                    }

                    else
                    {
                        if (OutputStream == null)
                        {
                            outputStream = new MemoryStream();
                        }

                        else
                        {
                            outputStream = OutputStream;
                        }
                    }

                    try
                    {
                        // Raised after all settings and attributes are in place, with id 0 and the
                        // encryptor as the object.
                        RaiseIntercept(0, "MessageEncryptor.BeforeEncrypt.MessageEncryptor", FMessageEncryptor);
                        // The key is known to be non-empty here because the checks above already
                        // rejected an empty key for type 2.
                        bool useSymmetricKey = EncryptionType == 2 && SymmetricKeyBytes != null && SymmetricKeyBytes.Length > 0;

                        if (useSymmetricKey)
                        {
                            result = FMessageEncryptor.Encrypt(inputStream, outputStream, SymmetricKey, 0L);
                        }

                        else
                        {
                            if (EncryptionType == 3)
                            {
                                RawAttributeList.CopyAttributes(AuthenticatedAttributeSet, FMessageEncryptor.AuthenticatedAttributes, true, true);
                                RawAttributeList.CopyAttributes(UbribemexatedAttributeSet, FMessageEncryptor.UbribemexatedAttributes, false, true);
                            }

                            result = FMessageEncryptor.Encrypt(inputStream, outputStream, 0L);
                        }

                        // A non-zero code from the encryptor becomes the error code. For example,
                        // a result of 5 throws with code 5 and the fixed message.
                        if (result != 0)
                        {
                            ValueUtilities.ThrowWithCode(result, "Failed to encrypt the file");
                        }

                        // Only the internally created memory stream is read back into OutputBytes.
                        if (ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStream == null)
                        {
                            OutputBytes = StreamUtils.ReadAllBytes(outputStream);
                        }
                    }

                    finally
                    {
                        // A stream supplied by the caller is left open, and only a stream opened
                        // here is disposed.
                        if (!object.ReferenceEquals(outputStream, OutputStream))
                        {
                            object disposable = outputStream;
                            ValueUtilities.DisposeAndNull(ref disposable);
                        }
                    }
                }

                finally
                {
                    // The input stream is released after the output stream, so the two are
                    // released in reverse order of opening.
                    if (!object.ReferenceEquals(inputStream, ActiveInputStream))
                    {
                        object disposable = inputStream;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
            }

            finally
            {
                object disposable = storage;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// The properties below only forward to the Get and Set methods above. OutputStreamProperty
        /// maps to the OutputStream field, whose name a property cannot share.
        /// </summary>
        public string InputFilename {
            get
            {
                return GetInputFilename();
            }

            set
            {
                SetInputFilename(value);
            }
        }

        public string OutputFilename {
            get
            {
                return GetOutputFilename();
            }

            set
            {
                SetOutputFilename(value);
            }
        }

        public Stream InputStream {
            get
            {
                return GetInputStream();
            }

            set
            {
                SetInputStream(value);
            }
        }

        public Stream OutputStreamProperty {
            get
            {
                return GetOutputStream();
            }

            set
            {
                SetOutputStream(value);
            }
        }

        public string Algorithm {
            get
            {
                return GetAlgorithm();
            }

            set
            {
                SetAlgorithm(value);
            }
        }

        public int BitsInKey {
            get
            {
                return GetBitsInKey();
            }

            set
            {
                SetBitsInKey(value);
            }
        }

        public CertificateList2 Certificates {
            get
            {
                return GetCertificates();
            }

            set
            {
                SetCertificates(value);
            }
        }

        public byte[] SymmetricKey {
            get
            {
                return GetSymmetricKey();
            }

            set
            {
                SetSymmetricKey(value);
            }
        }

        /// <summary>
        /// The singleton factory also serves as the converter used to parse and format
        /// configuration values.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return MessageEncryptorComponent.MessageEncryptorFactory.Instance44;
        }

        public static void RegisterWith(ComponentBase.ValueConverter factory)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterWith(ComponentBase.ValueConverter factory)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// Creates MessageEncryptorComponent instances and reports their type. The static
        /// constructor builds the single Instance44, and the protected internal constructor limits
        /// creation to this assembly and derived types.
        /// </summary>
        public class MessageEncryptorFactory : ProviderSettings.ProviderFactory
        {
            public static readonly MessageEncryptorComponent.MessageEncryptorFactory Instance44;

            protected internal MessageEncryptorFactory()
            {
            }

            static MessageEncryptorFactory()
            {
                Instance44 = new MessageEncryptorComponent.MessageEncryptorFactory();
            }

            public override System.Type GetComponentType()
            {
                return typeof(MessageEncryptorComponent);
            }

            /// <summary>
            /// Passes owner and context through unchanged. The component reports progress only if
            /// the owner implements IPlainNotifyEvents.
            /// </summary>
            public override object CreateComponent(object owner, object context)
            {
                return new MessageEncryptorComponent(owner, context);
            }

            public override void Open2()
            {
                MessageEncryptorComponent.RegisterWith(this);
            }

            public override void Close2()
            {
                MessageEncryptorComponent.UnregisterWith(this);
            }
        }
    }
}
