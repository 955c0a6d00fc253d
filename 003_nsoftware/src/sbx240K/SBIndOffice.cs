/*
 * Wraps an office-document library for password encryption and decryption of binary, OpenXML and
 * OpenDocument files. Ark picks and configures an encryption handler from its own settings to suit
 * the format of the document in fqo. It then writes the encrypted result to a named file, a
 * caller's stream, or an in-memory byte array. ArG does the reverse: it reads the handler already
 * attached to an encrypted document and copies that handler's parameters into its own fields. It
 * then checks the password, asking its owner again as often as needed, and writes the decrypted
 * output by the same three routes. Art holds static helpers that turn the library's signature and
 * entry validation statuses into small integer codes, read signature-line properties by name, and
 * report a document's format and type.
 */
using System;
using System.IO;

namespace sbx240k
{
    /// <summary>
    /// Encryptor component whose fields are the settings that Encrypt turns into a library
    /// encryption handler. The constructor sets the defaults through InitDefaults, and Bh sets them
    /// again. The eight tuning settings can also be read and written by name through Ah and o.
    /// </summary>
    [fX("OfficeEncryptor", 4357, "")]
    public class Ark : AtS
    {
        /// <summary>
        /// Set only when the constructor's owner is an ArY. While it is null, Encrypt skips the
        /// DocumentLoaded notification.
        /// </summary>
        protected ArY FOwner;

        /// <summary>
        /// Output path. Encrypt tries this route first, before FStream and the in-memory result. A
        /// call that has both a path and FStream set reaches the "not both" error call.
        /// </summary>
        protected string FFileName;

        /// <summary>
        /// Caller-supplied output stream. Encrypt writes to it but, unlike the streams it creates
        /// itself, never passes it to fo.v.
        /// </summary>
        protected Stream FStream;

        /// <summary>
        /// Holds the in-memory result. Each Encrypt call resets it from fo.b() before any work, so
        /// a result from an earlier call does not survive a later one.
        /// </summary>
        protected byte[] FByteData;

        protected string FPassword;

        /// <summary>
        /// Ranges from 0 to 5. IsEncryptionTypeSupported ties 1 and 2 to binary documents, 3 and 4
        /// to OpenXML, and 5 to OpenDocument; 0 is accepted with any format.
        /// </summary>
        protected int FOfficeEncryptionType;

        /// <summary>
        /// Zero means "default": Encrypt then substitutes a fixed identifier that depends on the
        /// format. Any other value is passed to the handler unchanged.
        /// </summary>
        protected int FCipherAlgorithm;

        /// <summary>
        /// This field, FHardenedKeyGeneration and FRC4KeyBits are read only when a binary document
        /// is encrypted with a type other than 1.
        /// </summary>
        protected bool FEncryptDocumentProperties;

        protected bool FHardenedKeyGeneration;

        protected int FRC4KeyBits;

        /// <summary>
        /// Used only by the agile OpenXML branch, both on the handler and on its password key
        /// encryptor.
        /// </summary>
        protected int FHashAlgorithm;

        protected int FSaltSize;

        /// <summary>
        /// Reaches only the agile password key encryptor. FSaltSize goes to both the handler and
        /// that key encryptor.
        /// </summary>
        protected int FSpinCount;

        /// <summary>
        /// Despite the OpenXML prefix, this field and the next are applied only to the OpenDocument
        /// handler.
        /// </summary>
        protected int FOpenXMLChecksumAlgorithm;

        protected int FOpenXMLStartKeyGenerationAlgorithm;

        /// <summary>
        /// Leaves FByteData and FOwner alone, so neither the last result nor the owner link is
        /// cleared by a reset through Bh.
        /// </summary>
        private void InitDefaults()
        {
            FFileName = "";
            FStream = null;
            FOfficeEncryptionType = 0;
            FCipherAlgorithm = 0;
            FPassword = "";
            FEncryptDocumentProperties = true;
            FHardenedKeyGeneration = true;
            FRC4KeyBits = 128;
            FSaltSize = 16;
            FSpinCount = 100000;
            FHashAlgorithm = 28932;
            FOpenXMLChecksumAlgorithm = 28932;
            FOpenXMLStartKeyGenerationAlgorithm = 28932;
        }

        /// <summary>
        /// Checks the chosen type against the document format after fqo has been loaded. For
        /// example, type 3 on a binary document gives false, while type 0 gives true for any
        /// format, including formats Encrypt itself cannot handle.
        /// </summary>
        protected bool IsEncryptionTypeSupported()
        {
            switch (FOfficeEncryptionType)
            {
                case 1: case 2:
                    return fqo.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary;

                case 3: case 4:
                    return fqo.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML;

                case 5:
                    return fqo.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument;

                default:
                    return true;
            }
        }

        /// <summary>
        /// The accessors from here to N(string) are plain get/set pairs with no validation. N()
        /// hands back the buffer filled by the most recent in-memory Encrypt.
        /// </summary>
        public string L()
        {
            return FFileName;
        }

        public void H(string value)
        {
            FFileName = value;
        }


        public Stream a()
        {
            return FStream;
        }

        public void s(Stream value)
        {
            FStream = value;
        }


        public byte[] N()
        {
            return FByteData;
        }


        public string y()
        {
            return FPassword;
        }

        public void N(string value)
        {
            FPassword = value;
        }


        public int T()
        {
            return FOfficeEncryptionType;
        }

        /// <summary>
        /// Any value outside 0 to 5 is stored as 0 instead of raising an error. For example, T(7)
        /// and T(-1) both leave type 0, while T(4) stores 4.
        /// </summary>
        public void T(int value)
        {
            if ((value >= 0) && (value <= 5))
            {
                FOfficeEncryptionType = value;
            }
            else
            {
                FOfficeEncryptionType = 0;
            }
        }


        /// <summary>
        /// Reports "Default" while the cipher is 0; otherwise it returns whatever text AAQ.ld gives
        /// for the stored identifier.
        /// </summary>
        public string m()
        {
            if (FCipherAlgorithm != 0)
                return AAQ.ld(FCipherAlgorithm);
            else
                return "Default";
        }

        /// <summary>
        /// Null, empty, or "default" in any letter case all store 0. So R("DEFAULT") followed by
        /// m() yields "Default"; any other name is turned into an identifier by AAQ.lA.
        /// </summary>
        public void R(string value)
        {
            if (string.IsNullOrEmpty(value) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0))
                FCipherAlgorithm = 0;
            else
                FCipherAlgorithm = AAQ.lA(value);
        }


        /// <summary>
        /// The try covers both branches. Any exception from AAQ.lQ is replaced by an fo.m call with
        /// code 1048580 and an "Unsupported hash algorithm" message. When fo.H(value) holds, the
        /// default identifier is stored without consulting AAQ.lQ.
        /// </summary>
        public void v(string value)
        {
            try
            {
                if (fo.H(value))
                    FHashAlgorithm = 28932;
                else
                    FHashAlgorithm = AAQ.lQ(value);
            }
            catch (Exception)
            {
                fo.m(1048580, "Unsupported hash algorithm");
            }
        }

        /// <summary>
        /// Looks up the eight tuning settings by name through fo.e and formats each through
        /// BM().Bw. The three algorithm fields are first turned into text by AAQ.lJ. Names not
        /// matched here, including cipher, password and type, go to the base class.
        /// </summary>
        protected override string Ah(string name)
        {
            if (fo.e(name, "EncryptDocumentProperties"))
                return BM().Bw(FEncryptDocumentProperties);
            else
            if (fo.e(name, "HardenedKeyGeneration"))
                return BM().Bw(FHardenedKeyGeneration);
            else
            if (fo.e(name, "RC4KeyBits"))
                return BM().Bw((long)FRC4KeyBits);
            else
            if (fo.e(name, "HashAlgorithm"))
                return BM().Bw(AAQ.lJ(FHashAlgorithm));
            else
            if (fo.e(name, "SaltSize"))
                return BM().Bw((long)FSaltSize);
            else
            if (fo.e(name, "SpinCount"))
                return BM().Bw((long)FSpinCount);
            else
            if (fo.e(name, "ChecksumAlgorithm"))
                return BM().Bw(AAQ.lJ(FOpenXMLChecksumAlgorithm));
            else
            if (fo.e(name, "StartKeyGenerationAlgorithm"))
                return BM().Bw(AAQ.lJ(FOpenXMLStartKeyGenerationAlgorithm));
            
            return base.Ah(name);
        }

        /// <summary>
        /// Setter counterpart of Ah. HashAlgorithm goes through v, so a failed lookup gets v's
        /// error. ChecksumAlgorithm and StartKeyGenerationAlgorithm call AAQ.lQ directly, outside
        /// that try. RC4KeyBits, SaltSize and SpinCount take whatever integer BM().q produces, with
        /// no range check.
        /// </summary>
        protected override void o(string name, string value)
        {
            Ark _self = this;
            if (fo.e(name, "EncryptDocumentProperties"))
                FEncryptDocumentProperties = BM().y(value);
            else
            if (fo.e(name, "HardenedKeyGeneration"))
                FHardenedKeyGeneration = BM().y(value);
            else
            if (fo.e(name, "RC4KeyBits"))
                FRC4KeyBits = BM().q(value);
            else
            if (fo.e(name, "HashAlgorithm"))
                _self.v(BM().u(value));
            else
            if (fo.e(name, "SaltSize"))
                FSaltSize = BM().q(value);
            else
            if (fo.e(name, "SpinCount"))
                FSpinCount = BM().q(value);
            else
            if (fo.e(name, "ChecksumAlgorithm"))
                FOpenXMLChecksumAlgorithm = AAQ.lQ(BM().u(value));
            else
            if (fo.e(name, "StartKeyGenerationAlgorithm"))
                FOpenXMLStartKeyGenerationAlgorithm = AAQ.lQ(BM().u(value));
            else
                base.o(name, value);
        }

        /// <summary>
        /// The base reset runs first, then this class's defaults. So after Bh the fields hold
        /// InitDefaults values whatever the base did.
        /// </summary>
        protected override void Bh()
        {
            Ark _self = this;
            base.Bh();
            _self.InitDefaults();
        }


        /// <summary>
        /// Any owner that is not an ArY leaves FOwner null. Defaults are set before Apz.e().s() is
        /// called.
        /// </summary>
        public Ark(object AOwner, object entryPoint) : base(AOwner, entryPoint)
        {
            Ark _self = this;
            if (AOwner is ArY)
                FOwner = (ArY)AOwner;
            _self.InitDefaults();
            Apz.e().s();
        }
        
        public override void BV()
        {
            base.BV();
        }


        /// <summary>
        /// Encrypt follows this order: validate the output route, run P, check that the document
        /// can take the chosen type, build one handler for its format, assign it to
        /// fqo.EncryptionHandler, write the output, and finally release everything. Checks and
        /// handler setup sit inside the outer try, so the finally block runs even when a check
        /// fails.
        /// </summary>
        [fn("Encrypt")]
        public void v()
        {
            Ark _self = this;
            // Rejects a call that gives both a path and a stream. Giving neither is allowed and
            // selects the in-memory result.
            if ((!fo.H(FFileName)) && (FStream != null))
                fo.m(1048578, "Either output filename or output stream should be specified, but not both");
            
            // All five handler variables are declared before the try so the finally block can
            // release whichever one was created. The others stay null.
            SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler binaryRC4EncryptionHandler = null;
            SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler binaryRC4CryptoAPIEncryptionHandler = null;
            SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler openXMLStandardEncryptionHandler = null;
            SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler openXMLAgileEncryptionHandler = null;
            SBOfficeSecurity.TElOpenOfficeEncryptionHandler openOfficeEncryptionHandler = null;
            FByteData = fo.b();
            _self.P();
            try
            {
                // This "AfterOpenDocument" call to m sees the document before any validation. The
                // later "BeforeEncrypt" call comes only after a handler has been assigned.
                _self.m(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", fqo);
                
                if (FOwner != null)
                    FOwner.FireNotification("DocumentLoaded", "");
                
                // Checked in this order: already encrypted, not encryptable, then type/format
                // mismatch. Each has its own error code.
                if (fqo.IsEncrypted)
                    fo.m(24117253, "The document is already encrypted");
                
                if (!fqo.Encryptable)
                    fo.m(24117254, "The document cannot be encrypted");
                
                if (!_self.IsEncryptionTypeSupported())
                    fo.m(1048578, "Selected encryption type cannot be used with the document format");
                
                // On a binary document, type 1 gets the plain RC4 handler, which takes only the
                // password. Types 0 and 2 both get the CryptoAPI handler with key length,
                // document-property and hardened-key settings.
                if (fqo.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary)
                {
                    if (FOfficeEncryptionType == 1)
                    {
                        binaryRC4EncryptionHandler = new SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler(null);
                        binaryRC4EncryptionHandler.Password = FPassword;
                        fqo.EncryptionHandler = binaryRC4EncryptionHandler;
                    }
                    else
                    {
                        binaryRC4CryptoAPIEncryptionHandler = new SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler(null);
                        binaryRC4CryptoAPIEncryptionHandler.KeyLength = FRC4KeyBits;
                        binaryRC4CryptoAPIEncryptionHandler.EncryptDocumentProperties = FEncryptDocumentProperties;
                        binaryRC4CryptoAPIEncryptionHandler.HardenedKeyGeneration = FHardenedKeyGeneration;
                        binaryRC4CryptoAPIEncryptionHandler.Password = FPassword;
                        fqo.EncryptionHandler = binaryRC4CryptoAPIEncryptionHandler;
                    }
                }
                else
                if (fqo.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML)
                {
                    // On an OpenXML document only type 4 selects the agile handler. Types 0 and 3
                    // fall through to the standard handler.
                    if (FOfficeEncryptionType == 4)
                    {
                        openXMLAgileEncryptionHandler = new SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler(null);
                        // A cipher of 0 is replaced here by a fixed identifier. The key encryptor
                        // below copies the resulting value from the handler, so both always use
                        // the same cipher.
                        if (FCipherAlgorithm == 0)
                            openXMLAgileEncryptionHandler.CipherAlgorithm = 28679;
                        else
                            openXMLAgileEncryptionHandler.CipherAlgorithm = FCipherAlgorithm;
                        openXMLAgileEncryptionHandler.HashAlgorithm = FHashAlgorithm;
                        openXMLAgileEncryptionHandler.SaltSize = FSaltSize;
                        // The password is registered as a key encryptor, and the returned index is
                        // used to fetch that encryptor back. Its cipher, hash, spin count and salt
                        // size are then aligned with the handler's settings.
                        int firstKeyEncryptorIndex = openXMLAgileEncryptionHandler.AddPasswordKeyEncryptor(FPassword);
                        SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor passwordKeyEncryptor = openXMLAgileEncryptionHandler[firstKeyEncryptorIndex] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
                        passwordKeyEncryptor.CipherAlgorithm = openXMLAgileEncryptionHandler.CipherAlgorithm;
                        passwordKeyEncryptor.HashAlgorithm = FHashAlgorithm;
                        passwordKeyEncryptor.SpinCount = FSpinCount;
                        passwordKeyEncryptor.SaltSize = FSaltSize;
                        fqo.EncryptionHandler = openXMLAgileEncryptionHandler;
                    }
                    else
                    {
                        // The standard handler takes only a cipher and the password. Hash, salt
                        // and spin count settings do not affect it.
                        openXMLStandardEncryptionHandler = new SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler(null);
                        if (FCipherAlgorithm == 0)
                            openXMLStandardEncryptionHandler.EncryptionAlgorithm = 28679;
                        else
                            openXMLStandardEncryptionHandler.EncryptionAlgorithm = FCipherAlgorithm;
                        openXMLStandardEncryptionHandler.Password = FPassword;
                        fqo.EncryptionHandler = openXMLStandardEncryptionHandler;
                    }
                }
                else
                if (fqo.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument)
                {
                    // OpenDocument falls back to a different fixed cipher identifier than the two
                    // OpenXML branches when FCipherAlgorithm is 0.
                    openOfficeEncryptionHandler = new SBOfficeSecurity.TElOpenOfficeEncryptionHandler(null);
                    if (FCipherAlgorithm == 0)
                        openOfficeEncryptionHandler.EncryptionAlgorithm = 28688;
                    else
                        openOfficeEncryptionHandler.EncryptionAlgorithm = FCipherAlgorithm;
                    openOfficeEncryptionHandler.ChecksumAlgorithm = FOpenXMLChecksumAlgorithm;
                    openOfficeEncryptionHandler.StartKeyGenerationAlgorithm = FOpenXMLStartKeyGenerationAlgorithm;
                    openOfficeEncryptionHandler.Password = FPassword;
                    fqo.EncryptionHandler = openOfficeEncryptionHandler;
                }
                else
                    fo.m(24117250, "Unsupported document format");

                // Exceptions thrown while writing output are handed to IM.Qp. Errors from the
                // earlier checks are outside this try and go straight to the outer finally.
                try
                {
                    _self.m(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", fqo);
                    
                    // Output goes to the file if a path is set, to memory if there is no stream
                    // either, and otherwise to the caller's stream.
                    if (!fo.H(FFileName))
                    {
                        // The stream from IM.Bk is passed to fo.v in a finally block, so that runs
                        // even if EncryptTo fails partway.
                        Stream FStr = IM.Bk(FFileName);
                        try
                        {
                            fqo.EncryptTo(FStr);
                        }
                        finally
                        {
                            object releasedStream = FStr;
                            fo.v(ref releasedStream);
                        }
                    }
                    else
                    if (FStream == null)
                    {
                        Stream FMemoryStream = new MemoryStream();
                        try
                        {
                            fqo.EncryptTo(FMemoryStream);
                            // FByteData is filled through IM.Br while the memory stream is still
                            // open, before the finally block passes that stream to fo.v.
                            FByteData = IM.Br(FMemoryStream);
                        }
                        finally
                        {
                            object releasedStream = FMemoryStream;
                            fo.v(ref releasedStream);
                        }
                    }
                    else
                        fqo.EncryptTo(FStream);
                }
                catch (Exception FExc)
                {
                    IM.Qp(FExc);
                }
            }
            finally
            {
                // Runs base.L, then passes every handler variable to fo.v. The four variables that
                // were never assigned are still null at that point.
                base.L();
                object releasedHandler = binaryRC4EncryptionHandler;
                fo.v(ref releasedHandler);
                releasedHandler = binaryRC4CryptoAPIEncryptionHandler;
                fo.v(ref releasedHandler);
                releasedHandler = openXMLStandardEncryptionHandler;
                fo.v(ref releasedHandler);
                releasedHandler = openXMLAgileEncryptionHandler;
                fo.v(ref releasedHandler);
                releasedHandler = openOfficeEncryptionHandler;
                fo.v(ref releasedHandler);
            }
        }

        /// <summary>
        /// Goes through T, so values set through this property are also clamped to 0 when out of
        /// range.
        /// </summary>
        [fU("OfficeEncryptionType")]
        public int r
        {
            get
            {
                Ark _self = this;
                return _self.T();
            }
            set
            {
                Ark _self = this;
                _self.T(value);
            }
        }

        /// <summary>
        /// Returns the single shared kY instance. Ah and o use it through BM() for converting
        /// values to and from strings.
        /// </summary>
        public override fj.wB BM() { return kY.Instance; }

        /// <summary>
        /// Descriptor for Ark: Bo reports the Ark type and S builds a new Ark from the owner and
        /// entry point it is given.
        /// </summary>
        public class kY : AtS.kA
        {
            internal static readonly kY Instance = new kY();

            public kY()
            {
            }
    
            public override Type Bo() { return typeof(Ark); }
            /// <summary>
            /// An explicit static constructor, even an empty one, stops the type from being marked
            /// beforefieldinit. Instance is then created when kY is first used.
            /// </summary>
            static kY() {}
            public override object S(object AOwner, object entryPoint) { return new Ark(AOwner, entryPoint); }
        }
    }

    /// <summary>
    /// Decryptor component. It mirrors Ark's fields, but Decrypt fills most of them from the
    /// handler found on the document. Type and cipher have getters only, and o stores none of the
    /// names that Ah reports.
    /// </summary>
    [fX("OfficeDecryptor", 4358, "")]
    public class ArG : AtS
    {
        /// <summary>
        /// Set only when the owner is an Arn. It receives the DocumentLoaded notification and is
        /// asked for passwords through RequestPassword.
        /// </summary>
        protected Arn FOwner;

        protected string FFileName;

        protected Stream FStream;

        protected byte[] FByteData;

        /// <summary>
        /// Decrypt reads this again after every RequestPassword call. A value set while the owner
        /// handles FireDecryptionPasswordNeeded is therefore tried on the next pass.
        /// </summary>
        protected string FPassword;

        /// <summary>
        /// Stays 0 until Decrypt recognises a handler. It is then set to 1, 2, 3, 4 or 5 to match
        /// that handler type, using the same numbering as Ark.
        /// </summary>
        protected int FOfficeEncryptionType;

        protected int FCipherAlgorithm;

        protected bool FEncryptDocumentProperties;

        protected bool FHardenedKeyGeneration;

        protected int FRC4KeyBits;

        protected int FHashAlgorithm;

        protected int FSaltSize;

        protected int FSpinCount;

        protected int FOpenXMLChecksumAlgorithm;

        protected int FOpenXMLStartKeyGenerationAlgorithm;

        /// <summary>
        /// Before Decrypt runs, Ah reports these defaults. Afterwards, settings unrelated to the
        /// detected handler type still hold them.
        /// </summary>
        private void InitDefaults()
        {
            FFileName = "";
            FStream = null;
            FOfficeEncryptionType = 0;
            FCipherAlgorithm = 0;
            FPassword = "";
            FEncryptDocumentProperties = true;
            FHardenedKeyGeneration = true;
            FRC4KeyBits = 128;
            FSaltSize = 16;
            FSpinCount = 100000;
            FHashAlgorithm = 28932;
            FOpenXMLChecksumAlgorithm = 28932;
            FOpenXMLStartKeyGenerationAlgorithm = 28932;
        }

        /// <summary>
        /// Returns the "stop asking" flag used by the password loops in Decrypt. Without an owner
        /// it is true, so one failed check ends in the invalid-password error. With an owner, the
        /// flag is built by fo.HA(true), may be changed by FireDecryptionPasswordNeeded, and is
        /// returned through fo.HH.
        /// </summary>
        protected bool RequestPassword()
        {
            bool _result;
            if (FOwner == null)
            {
                _result = true;
                return _result;
            }
            bool[] mustClosePassword = fo.HA(true);
            FOwner.FireDecryptionPasswordNeeded(mustClosePassword);
            return fo.HH(mustClosePassword);
        }


        /// <summary>
        /// The accessors from here to e are plain get/set pairs. XC returns the buffer filled by
        /// the most recent in-memory Decrypt.
        /// </summary>
        public string XV()
        {
            return FFileName;
        }

        public void m(string value)
        {
            FFileName = value;
        }


        public Stream Xd()
        {
            return FStream;
        }

        public void s(Stream value)
        {
            FStream = value;
        }


        public byte[] XC()
        {
            return FByteData;
        }


        public string Xj()
        {
            return FPassword;
        }

        public void e(string value)
        {
            FPassword = value;
        }


        public int Xh()
        {
            return FOfficeEncryptionType;
        }


        /// <summary>
        /// Gives an empty string when no cipher is known, whereas Ark's m gives "Default" in the
        /// same case.
        /// </summary>
        public string XM()
        {
            if (FCipherAlgorithm != 0)
                return AAQ.ld(FCipherAlgorithm);
            else
                return "";
        }

        /// <summary>
        /// Same eight names as Ark's Ah, compared case-insensitively through StringEquals. For
        /// example, after decrypting an agile document, HashAlgorithm and SaltSize reflect that
        /// document's handler.
        /// </summary>
        protected override string Ah(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "EncryptDocumentProperties", true))
                return BM().Bw(FEncryptDocumentProperties);
            else
            if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true))
                return BM().Bw(FHardenedKeyGeneration);
            else
            if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true))
                return BM().Bw((long)FRC4KeyBits);
            else
            if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true))
                return BM().Bw(AAQ.lJ(FHashAlgorithm));
            else
            if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
                return BM().Bw((long)FSaltSize);
            else
            if (SBStrUtils.__Global.StringEquals(name, "SpinCount", true))
                return BM().Bw((long)FSpinCount);
            else
            if (SBStrUtils.__Global.StringEquals(name, "ChecksumAlgorithm", true))
                return BM().Bw(AAQ.lJ(FOpenXMLChecksumAlgorithm));
            else
            if (SBStrUtils.__Global.StringEquals(name, "StartKeyGenerationAlgorithm", true))
                return BM().Bw(AAQ.lJ(FOpenXMLStartKeyGenerationAlgorithm));
            else
            return base.Ah(name);
        }

        /// <summary>
        /// Only delegates, so every name is handled by the base class and none of the settings
        /// above can be set by name here.
        /// </summary>
        protected override void o(string name, string value)
        {
            base.o(name, value);
        }
        

        /// <summary>
        /// Base reset first, then defaults. FByteData and FOwner are left as they were.
        /// </summary>
        protected override void Bh()
        {
            ArG _self = this;
            base.Bh();
            _self.InitDefaults();
        }


        /// <summary>
        /// Any owner that is not an Arn leaves FOwner null, so password requests then return true
        /// at once.
        /// </summary>
        public ArG(object AOwner, object entryPoint) : base(AOwner, entryPoint)
        {
            ArG _self = this;
            if (AOwner is Arn)
                FOwner = (Arn)AOwner;
            _self.InitDefaults();
            Apz.e().s();
        }
        
        public override void BV()
        {
            base.BV();
        }


        /// <summary>
        /// Decrypt loads the document through P, checks that it is encrypted with a recognised
        /// handler, copies that handler's parameters into the fields, and settles the password.
        /// Only then does it write decrypted output by the same three routes as Encrypt.
        /// </summary>
        [fn("Decrypt")]
        public void Xo()
        {
            ArG _self = this;
            // Same route rule as Encrypt: path and stream together are refused, and neither
            // selects the in-memory result.
            if ((!fo.H(FFileName)) && (FStream != null))
                fo.m(1048578, "Either output filename or output stream should be specified, but not both");
            FByteData = fo.b();
            _self.P();
            try
            {
                _self.m(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", fqo);
                
                if (FOwner != null)
                    FOwner.FireNotification("DocumentLoaded", "");
                
                if (!fqo.IsEncrypted)
                    fo.m(24117255, "The document is not encrypted");
                
                // A document may report itself as encrypted yet have no handler. That case gets
                // the same "Unsupported encryption type" code as an unknown handler class further
                // down.
                if (fqo.EncryptionHandler == null)
                    fo.m(24117256, "Unsupported encryption type");
                
                // Plain binary RC4 fixes the cipher identifier and type 1 here, since this handler
                // exposes no cipher of its own.
                if (fqo.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler)
                {
                    SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler binaryRC4EncryptionHandler = fqo.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler;
                    FCipherAlgorithm = 28673;
                    FOfficeEncryptionType = 1;
                    
                    // A first check is made only when a password was already supplied. An empty
                    // FPassword is never sent to the handler.
                    bool passwordValid = false;
                    if (!string.IsNullOrEmpty(FPassword))
                    {
                        binaryRC4EncryptionHandler.Password = FPassword;
                        passwordValid = binaryRC4EncryptionHandler.IsPasswordValid();
                    }

                    // Each pass asks the owner, then rechecks if FPassword is non-empty. The loop
                    // ends when the password is valid, or reaches the invalid-password error once
                    // RequestPassword returns true. As long as the owner keeps returning false,
                    // the loop keeps asking.
                    while (true)
                    {
                        if (passwordValid)
                            break;
                        bool mustClosePassword = _self.RequestPassword();
                        if (!string.IsNullOrEmpty(FPassword))
                        {
                            binaryRC4EncryptionHandler.Password = FPassword;
                            passwordValid = binaryRC4EncryptionHandler.IsPasswordValid();
                        }
                        if ((!passwordValid) && (mustClosePassword))
                            fo.m(24117257, "Invalid password");
                    }
                }
                else
                if (fqo.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler)
                {
                    SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler binaryRC4CryptoAPIEncryptionHandler = fqo.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler;
                    FCipherAlgorithm = 28673;
                    FOfficeEncryptionType = 2;
                    FRC4KeyBits = binaryRC4CryptoAPIEncryptionHandler.KeyLength;
                    FEncryptDocumentProperties = binaryRC4CryptoAPIEncryptionHandler.EncryptDocumentProperties;
                    FHardenedKeyGeneration = binaryRC4CryptoAPIEncryptionHandler.HardenedKeyGeneration;

                    bool passwordValid = false;
                    if (!string.IsNullOrEmpty(FPassword))
                    {
                        binaryRC4CryptoAPIEncryptionHandler.Password = FPassword;
                        passwordValid = binaryRC4CryptoAPIEncryptionHandler.IsPasswordValid();
                    }

                    while (true)
                    {
                        if (passwordValid)
                            break;
                        bool mustClosePassword = _self.RequestPassword();
                        if (!string.IsNullOrEmpty(FPassword))
                        {
                            binaryRC4CryptoAPIEncryptionHandler.Password = FPassword;
                            passwordValid = binaryRC4CryptoAPIEncryptionHandler.IsPasswordValid();
                        }
                        if ((!passwordValid) && (mustClosePassword))
                            fo.m(24117257, "Invalid password");
                    }
                }
                else
                if (fqo.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler)
                {
                    // The standard OpenXML handler supplies its own cipher, and type 3 is
                    // recorded. Hash, salt and spin values keep their defaults.
                    SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler openXMLStandardEncryptionHandler = fqo.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler;
                    FCipherAlgorithm = openXMLStandardEncryptionHandler.EncryptionAlgorithm;
                    FOfficeEncryptionType = 3;

                    bool passwordValid = false;
                    if (!string.IsNullOrEmpty(FPassword))
                    {
                        openXMLStandardEncryptionHandler.Password = FPassword;
                        passwordValid = openXMLStandardEncryptionHandler.IsPasswordValid();
                    }

                    while (true)
                    {
                        if (passwordValid)
                            break;
                        bool mustClosePassword = _self.RequestPassword();
                        if (!string.IsNullOrEmpty(FPassword))
                        {
                            openXMLStandardEncryptionHandler.Password = FPassword;
                            passwordValid = openXMLStandardEncryptionHandler.IsPasswordValid();
                        }
                        if ((!passwordValid) && (mustClosePassword))
                            fo.m(24117257, "Invalid password");
                    }
                }
                else
                if (fqo.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler)
                {
                    // Hash and salt come from the handler. Spin count is filled in by
                    // IsAgilePasswordValid as it walks the key encryptors, before and during the
                    // loop.
                    SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler openXMLAgileEncryptionHandler = fqo.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler;
                    FCipherAlgorithm = openXMLAgileEncryptionHandler.CipherAlgorithm;
                    FOfficeEncryptionType = 4;
                    FHashAlgorithm = openXMLAgileEncryptionHandler.HashAlgorithm;
                    FSaltSize = openXMLAgileEncryptionHandler.SaltSize;

                    // The agile path tests the password through its key encryptors instead of a
                    // handler-level Password. The empty-password case is handled inside the
                    // helper.
                    bool passwordValid = _self.IsAgilePasswordValid(openXMLAgileEncryptionHandler);
                    while (true)
                    {
                        if (passwordValid)
                            break;
                        bool mustClosePassword = _self.RequestPassword();
                        passwordValid = _self.IsAgilePasswordValid(openXMLAgileEncryptionHandler);
                        if ((!passwordValid) && (mustClosePassword))
                            fo.m(24117257, "Invalid password");
                    }
                }
                else
                if (fqo.EncryptionHandler is SBOfficeSecurity.TElOpenOfficeEncryptionHandler)
                {
                    // The checksum and start-key identifiers read here are the values Ah later
                    // reports under ChecksumAlgorithm and StartKeyGenerationAlgorithm.
                    SBOfficeSecurity.TElOpenOfficeEncryptionHandler openOfficeEncryptionHandler = fqo.EncryptionHandler as SBOfficeSecurity.TElOpenOfficeEncryptionHandler;
                    FCipherAlgorithm = openOfficeEncryptionHandler.EncryptionAlgorithm;
                    FOfficeEncryptionType = 5;
                    FOpenXMLChecksumAlgorithm = openOfficeEncryptionHandler.ChecksumAlgorithm;
                    FOpenXMLStartKeyGenerationAlgorithm = openOfficeEncryptionHandler.StartKeyGenerationAlgorithm;

                    bool passwordValid = false;
                    if (!string.IsNullOrEmpty(FPassword))
                    {
                        openOfficeEncryptionHandler.Password = FPassword;
                        passwordValid = openOfficeEncryptionHandler.IsPasswordValid();
                    }

                    while (true)
                    {
                        if (passwordValid)
                            break;
                        bool mustClosePassword = _self.RequestPassword();
                        if (!string.IsNullOrEmpty(FPassword))
                        {
                            openOfficeEncryptionHandler.Password = FPassword;
                            passwordValid = openOfficeEncryptionHandler.IsPasswordValid();
                        }
                        if ((!passwordValid) && (mustClosePassword))
                            fo.m(24117257, "Invalid password");
                    }
                }
                else
                    fo.m(24117256, "Unsupported encryption type");

                // Write errors go to IM.Qp, as in Encrypt. Check and password errors are outside
                // this try.
                try
                {
                    _self.m(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", fqo);
                    if (!fo.H(FFileName))
                    {
                        Stream FStr = IM.Bk(FFileName);
                        try
                        {
                            fqo.DecryptTo(FStr);
                        }
                        finally
                        {
                            object releasedStream = FStr;
                            fo.v(ref releasedStream);
                        }
                    }
                    else
                    if (FStream == null)
                    {
                        Stream FMemoryStream = new MemoryStream();
                        try
                        {
                            fqo.DecryptTo(FMemoryStream);
                            FByteData = IM.Br(FMemoryStream);
                        }
                        finally
                        {
                            object releasedStream = FMemoryStream;
                            fo.v(ref releasedStream);
                        }
                    }
                    else
                        fqo.DecryptTo(FStream);
                }
                catch (Exception FExc)
                {
                    IM.Qp(FExc);
                }
            }
            finally
            {
                // No handler is released here, unlike in Encrypt, because every handler examined
                // was taken from fqo.EncryptionHandler rather than created by this method.
                _self.L();
            }
        }

        /// <summary>
        /// Read-only: the type can only be learned from a decrypted document, never chosen.
        /// </summary>
        [fU("OfficeEncryptionType")]
        public int r
        {
            get
            {
                ArG _self = this;
                return _self.Xh();
            }
        }

        /// <summary>
        /// Returns the shared kk instance that Ah uses for formatting values.
        /// </summary>
        public override fj.wB BM() { return kk.Instance; }

        /// <summary>
        /// Descriptor for ArG: Bo reports the ArG type and S builds a new ArG.
        /// </summary>
        public class kk : AtS.kA
        {
            internal static readonly kk Instance = new kk();

            public kk()
            {
            }
    
            public override Type Bo() { return typeof(ArG); }
            static kk() {}
            public override object S(object AOwner, object entryPoint) { return new ArG(AOwner, entryPoint); }
        }

        /// <summary>
        /// Returns false at once for an empty password. Otherwise it tries each password-type key
        /// encryptor in order and returns on the first match. Every encryptor examined overwrites
        /// FSpinCount. With two password encryptors where the second matches, FSpinCount ends as
        /// the second one's value; with no match, it ends as the last one's.
        /// </summary>
        private bool IsAgilePasswordValid(SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler handler)
        {
            bool _result = false;
            if (string.IsNullOrEmpty(FPassword))
                return _result;
            for (int i = 0; i <= handler.KeyEncryptorCount - 1; i++)
            {
                if (handler[i] is SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor)
                {
                    SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor passwordKeyEncryptor = handler[i] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
                    FSpinCount = passwordKeyEncryptor.SpinCount;
                    passwordKeyEncryptor.Password = FPassword;
                    if (passwordKeyEncryptor.IsPasswordValid())
                    {
                        _result = true;
                        return _result;
                    }
                }
            }
            return _result;
        }
    }

    /// <summary>
    /// Stateless helpers. The status mappers use 0 for good, 2 for removed, missing or invalid
    /// signatures, 3 for an expired certificate, and 4 for everything else. None of them returns 1.
    /// </summary>
    internal sealed class Art
    {
        /// <summary>
        /// For example, SSSignatureLineRemoved maps to 2 and SSCertificateExpired to 3. Any status
        /// not listed falls to 4.
        /// </summary>
        public static int i(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus signatureStatus)
        {
            switch (signatureStatus)
            {
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSGood:
                    return 0;

                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSSignatureRemoved: case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSNoSignatureFound: case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSSignatureCommentsRemoved:
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSSignatureLineRemoved: case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSInvalidSignature:
                    return 2;

                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.SSCertificateExpired:
                    return 3;

                default: return 4;
            }
        }

        /// <summary>
        /// Same grouping as i, applied to the binary-format status values.
        /// </summary>
        public static int D(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus signatureStatus)
        {
            switch (signatureStatus)
            {
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSGood:
                    return 0;

                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSSignatureRemoved: case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSNoSignatureFound: case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSSignatureCommentsRemoved:
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSSignatureLineRemoved: case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSInvalidSignature:
                    return 2;

                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.SSCertificateExpired:
                    return 3;

                default: return 4;
            }
        }

        /// <summary>
        /// Lists no comments-removed or signature-line-removed cases, so any other status of this
        /// enum becomes 4.
        /// </summary>
        public static int e(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus signatureStatus)
        {
            switch (signatureStatus)
            {
                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.SSGood:
                    return 0;

                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.SSSignatureRemoved: case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.SSNoSignatureFound: case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.SSInvalidSignature:
                    return 2;

                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.SSCertificateExpired:
                    return 3;

                default: return 4;
            }
        }

        /// <summary>
        /// Part statuses have no case that maps to 3, and an invalid-signature status is not
        /// listed, so such values fall to 4.
        /// </summary>
        public static int c(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus validationStatus)
        {
            switch (validationStatus)
            {
                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.SSGood:
                    return 0;

                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.SSSignatureRemoved: case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.SSNoSignatureFound: case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.SSSignatureCommentsRemoved: case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.SSSignatureLineRemoved:
                    return 2;

                default: return 4;
            }
        }

        /// <summary>
        /// EVSHashMismatch is listed explicitly, but it returns the same 4 as the default.
        /// </summary>
        public static int P(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus validationStatus)
        {
            switch (validationStatus)
            {
                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EVSGood:
                    return 0;

                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EVSSignatureRemoved: case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EVSNoSignatureFound: case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EVSInvalidSignature:
                    return 2;

                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EVSHashMismatch:
                    return 4;

                default: return 4;
            }
        }

        /// <summary>
        /// Same 0/2/4 grouping for OpenDocument entries, with no expired-certificate case.
        /// </summary>
        public static int s(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus validationStatus)
        {
            switch (validationStatus)
            {
                case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.EVSGood:
                    return 0;

                case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.EVSSignatureRemoved: case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.EVSNoSignatureFound: case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.EVSInvalidSignature:
                    return 2;

                default: return 4;
            }
        }

        public static string Bp(SBOffice.TElOfficeDocument document, string index)
        {
            string _result = null;
            try
            {
                if (SBStrUtils.__Global.StringEquals(index, "SignatureLineCount", true))
                {
                    if ((document == null) || (document.OpenXMLDocument == null))
                        _result = fj.wB.u().Bw(0L);
                    else
                        _result = fj.wB.u().Bw((long)document.OpenXMLDocument.SignatureLineCount);

                    return _result;
                }
                else
                if ((document == null) || (document.OpenXMLDocument == null))
                {
                    _result = fj.wB.u().Bw("");
                    return _result;
                }

                string s;
                int i;
                if (fo.P(index))
                {
                    s = fo.K(index);
                    i = fo.J(index);
                }
                else
                {
                    s = index;
                    i = 0;
                }

                // Checks bounds against the live count. For example, with two signature lines, i =
                // 2 or i = -1 leads to the out-of-bound error before the indexer is used.
                if ((i < 0) || (i >= document.OpenXMLDocument.SignatureLineCount))
                    fo.m(1048580, "Property index out of bound");

                SBOffice.TElOfficeOpenXMLSignatureLine oxmlSignatureLine = document.OpenXMLDocument[i];

                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineAllowComments", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.AllowComments);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineAdditionalSignatureInfo", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.AdditionalSignatureInfo);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineID", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.ID);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineImageData", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.ImageData);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSignatureProviderId", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SignatureProviderId);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSignatureProviderUrl", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SignatureProviderUrl);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineShowSignDate", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.ShowSignDate);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSigningInstructions", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SigningInstructions);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSuggestedSigner", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SuggestedSigner);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSuggestedSigner2", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SuggestedSigner2);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSuggestedSignerEmail", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SuggestedSignerEmail);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSigned", true))
                    _result = fj.wB.u().Bw(oxmlSignatureLine.SignatureHandler != null);
                else
                if (SBStrUtils.__Global.StringEquals(s, "SignatureLineSignatureIndex", true))
                {
                    // Stays -1 when the line is unsigned, or when its handler is not found among
                    // the package's signature handlers.
                    int signatureHandlerIndex = -1;
                    if (oxmlSignatureLine.SignatureHandler != null)
                    for (int i1 = 0; i1 <= document.OpenXMLDocument.SignatureHandlerCount - 1; i1++)
                    {
                        // The document is cast to the package type so its signature-handler
                        // indexer can be used. Matching is by reference identity, not value
                        // equality.
                        if (ReferenceEquals(((SBOffice.TElOfficeOpenXMLPackage)document.OpenXMLDocument)[i1], oxmlSignatureLine.SignatureHandler))
                        {
                            signatureHandlerIndex = i1;
                            break;
                        }
                    }
                    _result = fj.wB.u().Bw((long)signatureHandlerIndex);
                }
                else
                    fo.N("Unknown config property name: " + index);
            }
            catch (fI)
            {
                throw;
            }
            catch (Exception ex)
            {
                IM.m(ex, 1048580, "Invalid value");
            }
            return _result;
        }

        /// <summary>
        /// Uses its own numbering: 0 for null or unknown, 1 binary, 2 OpenXML, 3 OpenXPS, 4
        /// OpenDocument. This differs from the encryption type numbers.
        /// </summary>
        public static int L(SBOffice.TElOfficeDocument document)
        {
            int _result;
            if (document == null)
            {
                _result = 0;
                return _result;
            }
            else
            if (document.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary)
                _result = 1;
            else
            if (document.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML)
                _result = 2;
            else
            if (document.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXPS)
                _result = 3;
            else
            if (document.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument)
                _result = 4;
            else
                _result = 0;

            return _result;
        }

        /// <summary>
        /// Checks the sub-documents in the order binary, OpenXML, OpenDocument, XPS and uses the
        /// first non-null one. XPS gets a fixed label, not a library conversion.
        /// </summary>
        public static string a(SBOffice.TElOfficeDocument document)
        {
            string _result;
            if (document == null)
            {
                _result = "Unknown";
                return _result;
            }

            if (document.BinaryDocument != null)
                _result = SBOffice.__Global.BinaryDocumentTypeToString(document.BinaryDocument.DocumentType);
            else
            if (document.OpenXMLDocument != null)
                _result = SBOffice.__Global.OpenXMLDocumentTypeToString(document.OpenXMLDocument.DocumentType);
            else
            if (document.OpenDocument != null)
                _result = SBOffice.__Global.OpenDocumentTypeToString(document.OpenDocument.DocumentType);
            else
            if (document.OpenXPSDocument != null)
                _result = "XPS";
            else
                _result = "Unknown";

            return _result;
        }
    }

    /// <summary>
    /// Carries only the fE attribute and has no members beyond a default constructor.
    /// </summary>
    [fE("ASiCSignatureType")]
    public class Arr
    {
        public Arr()
        {
        }
    }

    /// <summary>
    /// Like Arr, this holds nothing but its attribute and a default constructor.
    /// </summary>
    [fE("ASiCExtractionMode")]
    public class ArE
    {
        public ArE()
        {
        }
    }
}
