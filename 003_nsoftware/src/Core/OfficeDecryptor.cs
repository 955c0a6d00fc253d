/*
 * Decrypts a password-protected Office or OpenOffice document to a file, to a caller-supplied
 * stream or to an in-memory byte array. Decrypt opens the input through the base class, checks
 * that the document is encrypted and has a recognised handler, and then picks one of five handler
 * kinds. For each kind it records what the document reports about its encryption and keeps asking
 * for a password until the handler accepts one. It then writes the decrypted content to whichever
 * output was configured and closes the document in every case. The encryption facts read during
 * Decrypt are kept in fields, and GetEncryptionType, GetEncryptionAlgorithmName and GetConfig
 * report them afterwards.
 */
namespace Core
{
#pragma warning disable 1591

    using SBOfficeSecurity;
    using SBOffice;
    using System.IO;
    using SBX509;
    using SBConstants;
    using System;
    using SBUtils;
    using SBSocket;
    using SBSMTPClient;
    using SBMessages;
    using SBCustomCrypto;
    using SBStrUtils;
    using SBCustomCertStorage;
    using SBASN1;
    using SBPEM;
    using SBRandom;
    using SBEncoding;
    using SBCryptoProv;
    using SBWinCertStorage;
    using SBPDF;
    using SBPGPKeys;

    [TypeInfoAttribute("OfficeDecryptor", 4358, "")]
    public class OfficeDecryptor: OfficeDocumentBase
    {
        /// <summary>
        /// Output target, result and password state. Decrypt reads OutputFilePath and
        /// OutputStreamTarget, fills DecryptedBytes only when neither is set, and re-reads
        /// CurrentPassword after every password prompt.
        /// </summary>
        protected internal string OutputFilePath;
        protected internal System.IO.Stream OutputStreamTarget;
        protected internal byte[] DecryptedBytes;
        protected internal string CurrentPassword;
        /// <summary>
        /// The fields from here down describe the opened document's encryption. ResetDefaults9
        /// gives them defaults, and Decrypt overwrites the ones that the detected handler reports,
        /// so reads before Decrypt return the defaults.
        /// </summary>
        protected internal int EncryptionTypeId;
        protected internal int EncryptionAlgorithmId;
        protected internal bool EncryptDocumentProps;
        protected internal bool HardenedKeyGen;
        protected internal int RC4KeyBits;
        protected internal int HashAlgorithmId;
        protected internal int SaltSizeBytes;
        protected internal int SpinCountValue;
        protected internal int ChecksumAlgorithmId;
        protected internal int StartKeyGenAlgorithmId;
        /// <summary>
        /// Factory that GetConverter returns. Its single shared instance is created once in the
        /// static constructor, and each call to CreateComponent builds a new OfficeDecryptor with
        /// the two constructor arguments.
        /// </summary>
        public class OfficeDecryptorFactory : OfficeDocumentBase.OfficeDocumentFactory
        {
            protected internal OfficeDecryptorFactory()
             : base()
            {
                return;
            }

            static OfficeDecryptorFactory()
            {
                Instance95 = new OfficeDecryptor.OfficeDecryptorFactory();
                return;
            }

            public static readonly OfficeDecryptor.OfficeDecryptorFactory Instance95;

            public override System.Type GetComponentType()
            {
                return typeof(OfficeDecryptor);
            }

            public override object CreateComponent(object a, object b)
            {
                return new OfficeDecryptor(a, b);
            }
        }

        /// <summary>
        /// Set by the constructor only when its first argument implements
        /// IDecryptionPasswordEvents; when it is null, no prompts or notifications are raised.
        /// </summary>
        protected internal IDecryptionPasswordEvents Events;

        /// <summary>
        /// Restores the decryptor's own settings. The constructor and ClearState call it. It leaves
        /// DecryptedBytes unchanged; Decrypt empties that at its start instead.
        /// </summary>
        internal void ResetDefaults9()
        {
            this.OutputFilePath = "";
            this.OutputStreamTarget = null;
            this.EncryptionTypeId = 0;
            this.EncryptionAlgorithmId = 0;
            this.CurrentPassword = "";
            this.EncryptDocumentProps = true;
            this.HardenedKeyGen = true;
            this.RC4KeyBits = 128;
            this.SaltSizeBytes = 16;
            this.SpinCountValue = 100000;
            this.HashAlgorithmId = 28932;
            this.ChecksumAlgorithmId = 28932;
            this.StartKeyGenAlgorithmId = 28932;
        }

        /// <summary>
        /// Asks the event handler for a password and returns the flag that the handler leaves in
        /// the packed value. The callers in Decrypt read the new password from CurrentPassword
        /// afterwards, so the handler is expected to set Password. A true result with a
        /// still-invalid password makes Decrypt throw "Invalid password".
        /// </summary>
        protected internal bool PromptForPassword()
        {
            bool[] a;
            bool b;
            // With no event sink this returns true, so a missing or wrong password fails on the
            // first pass of the retry loop instead of looping.
            if ((this.Events == null))
            {
                b = true;
                return b;
            }

            // The flag starts as true, so a handler that does not change it ends the retries after
            // one more failed try.
            a = ValueUtilities.PackBool(true);

            this.Events.FireDecryptionPasswordNeeded(a);

            b = ValueUtilities.UnpackBool(a);

            return b;
        }

        public override ComponentBase.ValueConverter GetConverter()
        {
            return OfficeDecryptor.OfficeDecryptorFactory.Instance95;
        }

        public string GetOutputFileName()
        {
            string a;
            a = this.OutputFilePath;
            return a;
        }

        public void SetOutputFileName(string a)
        {
            this.OutputFilePath = a;
            return;
        }

        public System.IO.Stream GetOutputStream()
        {
            System.IO.Stream a;
            a = this.OutputStreamTarget;
            return a;
        }

        public void SetOutputStream(System.IO.Stream a)
        {
            this.OutputStreamTarget = a;
            return;
        }

        public byte[] GetOutputBytes()
        {
            byte[] a;
            a = this.DecryptedBytes;
            return a;
        }

        public string GetPassword()
        {
            string a;
            a = this.CurrentPassword;
            return a;
        }

        public void SetPassword(string a)
        {
            this.CurrentPassword = a;
            return;
        }

        public int GetEncryptionType()
        {
            int a;
            a = this.EncryptionTypeId;
            return a;
        }

        /// <summary>
        /// Returns an empty string while EncryptionAlgorithmId is 0, which is the case before
        /// Decrypt has identified a handler.
        /// </summary>
        public string GetEncryptionAlgorithmName()
        {
            string a;
            if ((this.EncryptionAlgorithmId != 0))
            {
                a = CryptoHelpers.GetSymmetricAlgorithmName(this.EncryptionAlgorithmId);
            }
            else
            {
                a = "";
            }
            return a;
        }

        /// <summary>
        /// Reports the encryption details that Decrypt read from the document's handler. Any other
        /// name goes to the base class.
        /// </summary>
        protected internal override string GetConfig(string a)
        {
            string b;
            if (SBStrUtils.__Global.StringEquals(a, "EncryptDocumentProperties", true))
            {
                b = this.GetConverter().FormatBool(this.EncryptDocumentProps);
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(a, "HardenedKeyGeneration", true))
                {
                    b = this.GetConverter().FormatBool(this.HardenedKeyGen);
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(a, "RC4KeyBits", true))
                    {
                        b = this.GetConverter().FormatLong(this.RC4KeyBits);
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(a, "HashAlgorithm", true))
                        {
                            b = this.GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(this.HashAlgorithmId));
                        }
                        else
                        {
                            if (SBStrUtils.__Global.StringEquals(a, "SaltSize", true))
                            {
                                b = this.GetConverter().FormatLong(this.SaltSizeBytes);
                            }
                            else
                            {
                                if (SBStrUtils.__Global.StringEquals(a, "SpinCount", true))
                                {
                                    b = this.GetConverter().FormatLong(this.SpinCountValue);
                                }
                                else
                                {
                                    if (SBStrUtils.__Global.StringEquals(a, "ChecksumAlgorithm", true))
                                    {
                                        b = this.GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(this.ChecksumAlgorithmId));
                                    }
                                    else
                                    {
                                        if (SBStrUtils.__Global.StringEquals(a, "StartKeyGenerationAlgorithm", true))
                                        {
                                            b = this.GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(this.StartKeyGenAlgorithmId));
                                        }
                                        else
                                        {
                                            b = base.GetConfig(a);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Only delegates, so the names handled in GetConfig are read-only from this class.
        /// </summary>
        protected internal override void SetConfig(string a, string b)
        {
            base.SetConfig(a, b);
            return;
        }

        /// <summary>
        /// The base ClearState runs first and disposes any open document, and then the decryptor
        /// defaults are restored.
        /// </summary>
        protected internal override void ClearState()
        {
            OfficeDecryptor cfLocal1 = this;
            base.ClearState();
            cfLocal1.ResetDefaults9();
            return;
        }

        public OfficeDecryptor(object a, object b)
         : base(a, b)
        {
            OfficeDecryptor cfLocal1 = this;
            if (a is IDecryptionPasswordEvents)
            {
                this.Events = (IDecryptionPasswordEvents)a;
            }
            cfLocal1.ResetDefaults9();
            // Done on every construction, after the defaults are set.
            RetrieverRegistrar.GetInstance().EnsureInitialized();
            return;
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
            return;
        }

        /// <summary>
        /// Rules for callers: set at most one of OutputFileName and OutputStream, and provide input
        /// through the base class properties. The method throws if the document is not encrypted,
        /// if its handler kind is unsupported, or if a password is rejected while the prompt
        /// returns true.
        /// </summary>
        [MethodInfoAttribute("Decrypt")]
        public void Decrypt()
        {
            OfficeDecryptor cfLocal1 = this;
            // Throws only when both a file name and a stream are set. Leaving both unset is
            // allowed and selects the in-memory OutputBytes path.
            if ((ValueUtilities.IsNullOrEmptyString(this.OutputFilePath) ? false : !(this.OutputStreamTarget == null)))
            {
                ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
            }

            // Cleared before opening, so a failed call does not leave the bytes of an earlier run
            // in OutputBytes.
            this.DecryptedBytes = ValueUtilities.EmptyBytes();

            // Opened before the try block, so CloseDocument in the finally runs only once a
            // document has been loaded.
            cfLocal1.OpenInputDocument();

            try
            {
                cfLocal1.RaiseIntercept(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", this.FDocument);

                if ((this.Events != null))
                {
                    this.Events.FireNotification("DocumentLoaded", "");
                }

                if ((FDocument.IsEncrypted == false))
                {
                    ValueUtilities.ThrowWithCode(24117255, "The document is not encrypted");
                }

                // A document can be encrypted and still have no handler. That case and a handler
                // outside the five kinds below both give the same "Unsupported encryption type"
                // error.
                if (StreamUtils.IsNotNull(this.FDocument.EncryptionHandler) == false)
                {
                    ValueUtilities.ThrowWithCode(24117256, "Unsupported encryption type");
                }

                // Each branch below follows the same steps: record the type id and what the
                // handler exposes, try the current password, and then loop on prompts. The agile
                // branch differs because it checks the password through TryAgilePassword.
                if ((this.FDocument.EncryptionHandler is TElOfficeBinaryRC4EncryptionHandler))
                {
                    TElOfficeBinaryRC4EncryptionHandler binaryRc4EncHandlerLocal1;
                    EncryptionAlgorithmId = 28673;
                    binaryRc4EncHandlerLocal1 = (this.FDocument.EncryptionHandler as TElOfficeBinaryRC4EncryptionHandler);

                    EncryptionTypeId = 1;

                    bool passwordValidLocal12;
                    bool needAskForPasswordLocal14;

                    // A null or empty password is never given to the handler; it counts as
                    // invalid, so the prompt loop runs.
                    if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                    {
                        binaryRc4EncHandlerLocal1.Password = this.CurrentPassword;
                        passwordValidLocal12 = binaryRc4EncHandlerLocal1.IsPasswordValid();
                    }
                    else
                    {
                        passwordValidLocal12 = false;
                    }

                    // Ends when the password validates, or throws once a prompt returns true while
                    // the password is still invalid. Trace with no event sink and an empty
                    // password: the prompt returns true, the password is still empty and is not
                    // re-tested, so "Invalid password" is thrown on the first pass.
                    while (passwordValidLocal12 == false)
                    {
                        needAskForPasswordLocal14 = cfLocal1.PromptForPassword();

                        // The password is checked again only if the prompt left a non-empty one;
                        // otherwise the earlier false result stands.
                        if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                        {
                            binaryRc4EncHandlerLocal1.Password = this.CurrentPassword;
                            passwordValidLocal12 = binaryRc4EncHandlerLocal1.IsPasswordValid();
                        }

                        // A prompt that returns false with the password still invalid starts
                        // another pass of the loop instead of throwing.
                        if (((passwordValidLocal12 == false) && needAskForPasswordLocal14))
                        {
                            ValueUtilities.ThrowWithCode(24117257, "Invalid password");
                        }
                    }
                }
                else
                {
                    if ((this.FDocument.EncryptionHandler is TElOfficeBinaryRC4CryptoAPIEncryptionHandler))
                    {
                        TElOfficeBinaryRC4CryptoAPIEncryptionHandler rc4CryptoApiEncHandlerLocal1;
                        EncryptionAlgorithmId = 28673;
                        rc4CryptoApiEncHandlerLocal1 = (this.FDocument.EncryptionHandler as TElOfficeBinaryRC4CryptoAPIEncryptionHandler);

                        EncryptionTypeId = 2;
                        // The CryptoAPI RC4 handler exposes key length, property encryption and
                        // hardened key generation, and these replace the defaults that GetConfig
                        // reports.
                        this.RC4KeyBits = rc4CryptoApiEncHandlerLocal1.KeyLength;
                        this.EncryptDocumentProps = rc4CryptoApiEncHandlerLocal1.EncryptDocumentProperties;
                        this.HardenedKeyGen = rc4CryptoApiEncHandlerLocal1.HardenedKeyGeneration;

                        bool passwordValidLocal22;
                        bool needAskForPasswordLocal24;

                        if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                        {
                            rc4CryptoApiEncHandlerLocal1.Password = this.CurrentPassword;
                            passwordValidLocal22 = rc4CryptoApiEncHandlerLocal1.IsPasswordValid();
                        }
                        else
                        {
                            passwordValidLocal22 = false;
                        }

                        while (passwordValidLocal22 == false)
                        {
                            needAskForPasswordLocal24 = cfLocal1.PromptForPassword();

                            if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                            {
                                rc4CryptoApiEncHandlerLocal1.Password = this.CurrentPassword;
                                passwordValidLocal22 = rc4CryptoApiEncHandlerLocal1.IsPasswordValid();
                            }

                            if (((passwordValidLocal22 == false) && needAskForPasswordLocal24))
                            {
                                ValueUtilities.ThrowWithCode(24117257, "Invalid password");
                            }
                        }
                    }
                    else
                    {
                        // For the Open XML standard and agile handlers and the OpenOffice handler,
                        // the algorithm id comes from the document rather than a fixed value.
                        if ((this.FDocument.EncryptionHandler is TElOfficeOpenXMLStandardEncryptionHandler))
                        {
                            TElOfficeOpenXMLStandardEncryptionHandler openXMLHandlerLocal1;
                            openXMLHandlerLocal1 = (this.FDocument.EncryptionHandler as TElOfficeOpenXMLStandardEncryptionHandler);

                            EncryptionAlgorithmId = openXMLHandlerLocal1.EncryptionAlgorithm;

                            EncryptionTypeId = 3;

                            bool passwordValidLocal32;
                            bool needAskForPasswordLocal34;

                            if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                            {
                                openXMLHandlerLocal1.Password = this.CurrentPassword;
                                passwordValidLocal32 = openXMLHandlerLocal1.IsPasswordValid();
                            }
                            else
                            {
                                passwordValidLocal32 = false;
                            }

                            while (passwordValidLocal32 == false)
                            {
                                needAskForPasswordLocal34 = cfLocal1.PromptForPassword();

                                if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                                {
                                    openXMLHandlerLocal1.Password = this.CurrentPassword;
                                    passwordValidLocal32 = openXMLHandlerLocal1.IsPasswordValid();
                                }

                                if (((passwordValidLocal32 == false) && needAskForPasswordLocal34))
                                {
                                    ValueUtilities.ThrowWithCode(24117257, "Invalid password");
                                }
                            }
                        }
                        else
                        {
                            if ((this.FDocument.EncryptionHandler is TElOfficeOpenXMLAgileEncryptionHandler))
                            {
                                TElOfficeOpenXMLAgileEncryptionHandler agileEncHandlerLocal1;
                                agileEncHandlerLocal1 = (this.FDocument.EncryptionHandler as TElOfficeOpenXMLAgileEncryptionHandler);

                                EncryptionAlgorithmId = agileEncHandlerLocal1.CipherAlgorithm;

                                EncryptionTypeId = 4;
                                // Only the agile branch updates the hash algorithm and salt size.
                                // SpinCount is updated inside TryAgilePassword.
                                this.HashAlgorithmId = agileEncHandlerLocal1.HashAlgorithm;
                                this.SaltSizeBytes = agileEncHandlerLocal1.SaltSize;

                                bool passwordValidLocal42;
                                bool needAskForPasswordLocal44;
                                // TryAgilePassword handles an empty password itself and returns
                                // false, so no length check is needed here.
                                passwordValidLocal42 = TryAgilePassword(agileEncHandlerLocal1);

                                while (passwordValidLocal42 == false)
                                {
                                    needAskForPasswordLocal44 = cfLocal1.PromptForPassword();
                                    passwordValidLocal42 = TryAgilePassword(agileEncHandlerLocal1);

                                    if (((passwordValidLocal42 == false) && needAskForPasswordLocal44))
                                    {
                                        ValueUtilities.ThrowWithCode(24117257, "Invalid password");
                                    }
                                }
                            }
                            else
                            {
                                if ((this.FDocument.EncryptionHandler is TElOpenOfficeEncryptionHandler))
                                {
                                    TElOpenOfficeEncryptionHandler openOfficeEncHandlerLocal1;
                                    openOfficeEncHandlerLocal1 = (this.FDocument.EncryptionHandler as TElOpenOfficeEncryptionHandler);

                                    EncryptionAlgorithmId = openOfficeEncHandlerLocal1.EncryptionAlgorithm;

                                    EncryptionTypeId = 5;
                                    // Only the OpenOffice branch updates the checksum and
                                    // start-key-generation algorithms reported by GetConfig.
                                    this.ChecksumAlgorithmId = openOfficeEncHandlerLocal1.ChecksumAlgorithm;
                                    this.StartKeyGenAlgorithmId = openOfficeEncHandlerLocal1.StartKeyGenerationAlgorithm;

                                    bool passwordValidLocal51;
                                    bool needAskForPasswordLocal53;

                                    if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                                    {
                                        openOfficeEncHandlerLocal1.Password = this.CurrentPassword;
                                        passwordValidLocal51 = openOfficeEncHandlerLocal1.IsPasswordValid();
                                    }
                                    else
                                    {
                                        passwordValidLocal51 = false;
                                    }

                                    while (passwordValidLocal51 == false)
                                    {
                                        needAskForPasswordLocal53 = cfLocal1.PromptForPassword();

                                        if (((this.CurrentPassword != null) && (this.CurrentPassword.Length > 0)))
                                        {
                                            openOfficeEncHandlerLocal1.Password = this.CurrentPassword;
                                            passwordValidLocal51 = openOfficeEncHandlerLocal1.IsPasswordValid();
                                        }

                                        if (((passwordValidLocal51 == false) && needAskForPasswordLocal53))
                                        {
                                            ValueUtilities.ThrowWithCode(24117257, "Invalid password");
                                        }
                                    }
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(24117256, "Unsupported encryption type");
                                }
                            }
                        }
                    }
                }

                // Exceptions raised while decrypting go to StreamUtils.RethrowIfError. The outer
                // finally closes the document whether or not an exception propagates.
                try
                {
                    cfLocal1.RaiseIntercept(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", this.FDocument);

                    // The output is chosen in this order: a file name if one is set, otherwise an
                    // in-memory buffer when no stream is set, otherwise the caller's stream.
                    if (!ValueUtilities.IsNullOrEmptyString(this.OutputFilePath))
                    {
                        // This stream belongs to the method, so the finally disposes it after
                        // DecryptTo, whether or not DecryptTo succeeds.
                        System.IO.Stream outStreamLocal2 = StreamUtils.CreateReadWriteStream(this.OutputFilePath);

                        try
                        {
                            this.FDocument.DecryptTo(outStreamLocal2);
                        }
                        finally
                        {
                            object objectLocal24;
                            objectLocal24 = outStreamLocal2;
                            ValueUtilities.DisposeAndNull(ref objectLocal24);
                            outStreamLocal2 = (System.IO.Stream)objectLocal24;
                        }
                    }
                    else
                    {
                        if (this.OutputStreamTarget == null)
                        {
                            System.IO.Stream outStreamLocal4 = new MemoryStream();

                            try
                            {
                                this.FDocument.DecryptTo(outStreamLocal4);

                                // Only this path fills DecryptedBytes. After a file or stream
                                // output, OutputBytes keeps the empty array set at the start.
                                this.DecryptedBytes = StreamUtils.ReadAllBytes(outStreamLocal4);
                            }
                            finally
                            {
                                object objectLocal26;
                                objectLocal26 = outStreamLocal4;
                                ValueUtilities.DisposeAndNull(ref objectLocal26);
                                outStreamLocal4 = (System.IO.Stream)objectLocal26;
                            }
                        }
                        else
                        {
                            // The caller owns this stream. The local points at the same object, so
                            // the reference check in the finally skips disposing it and the caller
                            // can keep using it.
                            System.IO.Stream outStreamLocal6 = this.OutputStreamTarget;

                            try
                            {
                                this.FDocument.DecryptTo(outStreamLocal6);
                            }
                            finally
                            {
                                object objectLocal28;

                                if (((outStreamLocal6 != null) && !(object.ReferenceEquals(outStreamLocal6, this.OutputStreamTarget) == true)))
                                {
                                    objectLocal28 = outStreamLocal6;
                                    ValueUtilities.DisposeAndNull(ref objectLocal28);
                                    outStreamLocal6 = (System.IO.Stream)objectLocal28;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    StreamUtils.RethrowIfError(ex);
                }
            }
            finally
            {
                // Disposes the document and any stream created internally for the input, even when
                // password checks or decryption throw.
                cfLocal1.CloseDocument();
            }

            return;
        }

        public string OutputFileName
        {
            get
            {
                OfficeDecryptor cfLocal1 = this;
                return cfLocal1.GetOutputFileName();
            }

            set
            {
                OfficeDecryptor cfLocal1 = this;
                cfLocal1.SetOutputFileName(value);
                return;
            }
        }

        public Stream OutputStream
        {
            get
            {
                OfficeDecryptor cfLocal1 = this;
                return cfLocal1.GetOutputStream();
            }

            set
            {
                OfficeDecryptor cfLocal1 = this;
                cfLocal1.SetOutputStream(value);
                return;
            }
        }

        /// <summary>
        /// Read-only. It holds data only after a Decrypt that had neither an output file name nor
        /// an output stream set.
        /// </summary>
        public byte[] OutputBytes
        {
            get
            {
                OfficeDecryptor cfLocal1 = this;
                return cfLocal1.GetOutputBytes();
            }

        }

        [LabelAttribute("OfficeEncryptionType")]
        public int EncryptionType
        {
            get
            {
                OfficeDecryptor cfLocal1 = this;
                return cfLocal1.GetEncryptionType();
            }

        }

        /// <summary>
        /// Empty until Decrypt has read the handler. After that it is the name that CryptoHelpers
        /// gives for the recorded algorithm id.
        /// </summary>
        public string EncryptionAlgorithm
        {
            get
            {
                OfficeDecryptor cfLocal1 = this;
                return cfLocal1.GetEncryptionAlgorithmName();
            }

        }

        /// <summary>
        /// Setting this before Decrypt avoids a prompt when the value is correct. A password event
        /// handler can also set it during Decrypt, because the retry loops read it again after each
        /// prompt.
        /// </summary>
        public string Password
        {
            get
            {
                OfficeDecryptor cfLocal1 = this;
                return cfLocal1.GetPassword();
            }

            set
            {
                OfficeDecryptor cfLocal1 = this;
                cfLocal1.SetPassword(value);
                return;
            }
        }

        /// <summary>
        /// Tries CurrentPassword against each password-based key encryptor of an agile handler and
        /// returns true at the first one that accepts it. Key encryptors of other kinds are
        /// skipped.
        /// </summary>
        internal bool TryAgilePassword(SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler AgileEncryptionHandler)
        {
            SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor passwordKeyEncryptorLocal;
            int iLocal1;

            bool resultLocal = false;

            // A null or empty password returns false without touching any key encryptor, so the
            // SpinCount value stays unchanged.
            if ((this.CurrentPassword == null) || (this.CurrentPassword.Length <= 0))
            {
                return resultLocal;
            }

            // The do-while runs over indexes 0 to KeyEncryptorCount-1. For example, a count of 3
            // gives count=2, which becomes 3 after the increment, and the loop visits 0, 1 and 2
            // before stopping at 3. A count of 0 gives -1 and the loop is skipped.
            int count = AgileEncryptionHandler.KeyEncryptorCount - 1;
            iLocal1 = 0;

            if (iLocal1 <= count)
            {
                count++;

                do
                {
                    if (AgileEncryptionHandler[iLocal1] is SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor)
                    {
                        passwordKeyEncryptorLocal = AgileEncryptionHandler[iLocal1] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
                        // Written before validation, so after the call SpinCountValue holds the
                        // spin count of the last password encryptor examined, whether it matched
                        // or not.
                        this.SpinCountValue = passwordKeyEncryptorLocal.SpinCount;
                        passwordKeyEncryptorLocal.Password = this.CurrentPassword;

                        if (passwordKeyEncryptorLocal.IsPasswordValid() == true)
                        {
                            resultLocal = true;
                            return resultLocal;
                        }
                    }
                    iLocal1++;
                } while (iLocal1 != count);
            }

            return resultLocal;
        }
    }
}
