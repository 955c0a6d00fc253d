/*
 * Encrypts the office document held in the inherited gcf field with a password and writes the
 * result to a file, a caller's stream or an in-memory byte array. Settings live in protected
 * fields. SetDefaults fills them, the accessor pairs and the af_ property read and write them, and
 * EQ and S expose eight of them by name, converting through the shared Vi instance returned by xT.
 * The Encrypt method a() checks the output choice and calls s(). It then checks the document
 * state, builds one handler that matches the document format and encryption type, assigns it to
 * the document and writes the encrypted output. Its finally block calls base.e() and passes every
 * handler local to aT.j, whether or not that handler was created.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using velsaNo;
using aN;
using velsaNo.SBX509Ext;
using velsaNo.SBSocket;
using velsaNo.SBAsn1;
using velsaNo.SBAttrCert;
using velsaNo.SBCustomCrypto;
using velsaNo.SBOCSP;
using velsaNo.SBOfficeSecurity;
using velsaNo.SBCRLCommon;
using velsaNo.SBTSP;
using velsaNo.SBSignedBlobCommon;
using velsaNo.SBZip;
using velsaNo.SBOffice;
using velsaNo.SBLDAPUtils;
using velsaNo.SBTNEFStream;
using velsaNo.SBTNEF;
using velsaNo.SBSharedResource;
using velsaNo.SBSymmetricCrypto;
using velsaNo.SBX509;
using velsaNo.SBHTTP;
using velsaNo.SBMSTSP;
using velsaNo.SBOfficeCrypto;
using velsaNo.SBPDFDSSUtils;
using velsaNo.SBPort;
using velsaNo.SBTLS;
using velsaNo.SBDNSClient;
using velsaNo.SBHTTPCli;
using velsaNo.SBLDAPClient;
using velsaNo.SBPDFDSSCommon;
using velsaNo.SBPDFWSign;
using velsaNo.SBSASLCommon;
using velsaNo.SBXAdES;
using velsaNo.SBXKBAdES;
using velsaNo.SBXMLEncUtils;
using velsaNo.SBXMLSignUtils;
using velsaNo.SBCustomCertStorage;
using velsaNo.SBXMLEvents;
using velsaNo.SBXMLKeyInfoUtils;
using velsaNo.SBRandom;
using velsaNo.SBAdES;
using velsaNo.SBCMS;
using velsaNo.SBHTTPProxyClient;
using velsaNo.SBPGP;
using velsaNo.SBPadESCommon;
using velsaNo.SBPublicKeyCrypto;
using velsaNo.SBASN1Tree;
using velsaNo.SBBlackbox;
using velsaNo.SBDefaultCryptoProvider;
using velsaNo.SBCertValidation;
using velsaNo.SBWebSocket;
using velsaNo.SBEncryption;
using velsaNo.SBUtils;
using velsaNo.SBPDFDSSReader;
using velsaNo.SBPDFSecurity;
using velsaNo.SBPDFWriter;
using velsaNo.SBPDFSignatureAwareApp;
using velsaNo.SBUtilityStreams;
using velsaNo.SBWebSocketUtils;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using velsaNo.SBMime;
using System.Security.Permissions;

#pragma warning disable 219, 649, 1574

namespace velsaNo
{
    [SecureBlackboxConfig("OfficeEncryptor", 4357, "")]    
    public class JPU : Jkw
    {
        /// <summary>
        /// Set only when the constructor's component is a Jkz. When it is null, a() skips the
        /// DocumentLoaded notification.
        /// </summary>
        protected Jkz owner;

        /// <summary>
        /// a() writes to this file when outputFile passes its aT.a test, otherwise to outputStream,
        /// and only when that is also null into outputBytes. A file name together with a stream is
        /// refused at the start of a().
        /// </summary>
        protected String outputFile;
        protected Stream outputStream;
        /// <summary>
        /// Holds encrypted bytes only after an a() call that wrote to memory. Each call first
        /// replaces it with aT.P().
        /// </summary>
        protected byte[] outputBytes;
        /// <summary>
        /// Passed unchanged to whichever handler a() creates. For the agile handler it goes into
        /// the added password key encryptor instead of a Password property.
        /// </summary>
        protected String password;
        /// <summary>
        /// Kept within 0 to 5 by n. In a(), 1 picks plain RC4 and 4 picks agile; any other value
        /// falls to the CryptoAPI or standard handler of the same format. IsEncryptionTypeSupported
        /// ties 1 and 2 to binary, 3 and 4 to OpenXML and 5 to OpenDocument, and accepts 0 for any
        /// format.
        /// </summary>
        protected int encryptionType;
        /// <summary>
        /// Zero means no explicit choice: a() then uses 28679 for both OpenXML handlers and 28688
        /// for OpenDocument. The binary branches never read it.
        /// </summary>
        protected int encryptionAlgorithm;
        /// <summary>
        /// This flag and hardenedKeyGeneration reach only the binary CryptoAPI handler.
        /// </summary>
        protected bool encryptDocumentProperties;
        protected bool hardenedKeyGeneration;
        /// <summary>
        /// Key length for the binary CryptoAPI handler. The plain RC4 handler gets no key length.
        /// </summary>
        protected int rc4KeyBits;
        /// <summary>
        /// hashAlgorithm, saltSize and spinCount are read only by the agile branch. Hash and salt
        /// go to both the handler and its password key encryptor; spin count goes to the encryptor
        /// alone.
        /// </summary>
        protected int hashAlgorithm;
        protected int saltSize;
        protected int spinCount;
        /// <summary>
        /// This and startKeyGenerationAlgorithm are used only when encrypting OpenDocument files.
        /// </summary>
        protected int checksumAlgorithm;
        protected int startKeyGenerationAlgorithm;

        /// <summary>
        /// Called from the constructor and from xN. outputBytes is not touched here, because a()
        /// resets it on each call.
        /// </summary>
        private void SetDefaults()
        {
            outputFile = "";
            outputStream = null;
            encryptionType = 0;
            encryptionAlgorithm = 0;
            password = "";
            encryptDocumentProperties = true;
            hardenedKeyGeneration = true;
            rc4KeyBits = 128;
            saltSize = 16;
            spinCount = 100000;
            hashAlgorithm = 28932;
            checksumAlgorithm = 28932;
            startKeyGenerationAlgorithm = 28932;
        }

        //Implementations of configuration properties

        protected bool IsEncryptionTypeSupported()
        {
            // Returns false only when a specific type is paired with another format, and type 0
            // passes for every format. For example, type 3 with a binary document fails the
            // dfOpenXML test, and a() then reports error 1048578.
            switch (encryptionType)
            {
                case 1:
                case 2:
                    return gcf.DocumentFormat == TSBOfficeDocumentFormat.dfBinary;
                case 3:
                case 4:
                    return gcf.DocumentFormat == TSBOfficeDocumentFormat.dfOpenXML;
                case 5:
                    return gcf.DocumentFormat == TSBOfficeDocumentFormat.dfOpenDocument;
                default:
                    return true;
            }
        }

        public String I()
        {
            return outputFile;
        }
        /// <summary>
        /// Stored as given. a() decides through aT.a whether a file name counts as set.
        /// </summary>
        public void L(String value)
        {
            outputFile = value;
        }
        public Stream j()
        {
            return outputStream;
        }
        /// <summary>
        /// a() writes to this stream but never closes or disposes it, so it stays open for the
        /// caller.
        /// </summary>
        public void P(Stream value)
        {
            outputStream = value;
        }
        /// <summary>
        /// There is no setter; only a() fills this array.
        /// </summary>
        public byte[] q()
        {
            return outputBytes;
        }
        public String h()
        {
            return password;
        }
        public void f(String value)
        {
            password = value;
        }
        public int M()
        {
            return encryptionType;
        }
        /// <summary>
        /// Out-of-range values fall back to 0 instead of being refused. For example, n(7) and n(-1)
        /// both store 0, while n(4) stores 4.
        /// </summary>
        public void n(int value)
        {
            if ((value >= 0) && (value <= 5))
                encryptionType = value;
            else
                encryptionType = 0;
        }
        /// <summary>
        /// Zero is shown as the word Default; any other id is turned into text by JfV.kc.
        /// </summary>
        public String G()
        {
            if (encryptionAlgorithm != 0)
                return JfV.kc(encryptionAlgorithm);
            else
                return "Default";
        }
        /// <summary>
        /// Null, empty, or default in any letter case all store 0, the per-format default, so G
        /// then reads back Default. Any other text goes through JfV.kQ.
        /// </summary>
        public void D(String value)
        {
            if (string.IsNullOrEmpty(value) || SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0)
                encryptionAlgorithm = 0;
            else
                encryptionAlgorithm = JfV.kQ(value);
        }
        /// <summary>
        /// Backs the HashAlgorithm setting. A value flagged by aT.a restores 28932, the same id
        /// SetDefaults uses. An exception from JfV.kj is replaced by error 1048580 with the text
        /// Unsupported hash algorithm. The ChecksumAlgorithm and StartKeyGenerationAlgorithm
        /// branches in S call JfV.kj without this wrapper, so their exceptions reach the caller as
        /// they are.
        /// </summary>
        public void Y(String value)
        {
            try
            {
                if (aT.a(value))
                    hashAlgorithm = 28932;
                else
                    hashAlgorithm = JfV.kj(value);
            }
            catch(Exception)
            {
                aT.Ed(1048580, "Unsupported hash algorithm");
            }
        }

        //Default implementations of protected methods

        protected override string EQ(String name)
        {
            // Eight names are matched with aT.EW, and their values are formatted through xT().xA.
            // The three algorithm settings are first turned into text by JfV.kU. Any other name
            // goes to base.EQ.
            if (aT.EW(name, "EncryptDocumentProperties"))
                return xT().xA(encryptDocumentProperties);
            else
            if (aT.EW(name, "HardenedKeyGeneration"))
                return xT().xA(hardenedKeyGeneration);
            else
            if (aT.EW(name, "RC4KeyBits"))
                return xT().xA(rc4KeyBits);
            else
            if (aT.EW(name, "HashAlgorithm"))
                return xT().xA(JfV.kU(hashAlgorithm));
            else
            if (aT.EW(name, "SaltSize"))
                return xT().xA(saltSize);
            else
            if (aT.EW(name, "SpinCount"))
                return xT().xA(spinCount);
            else
            if (aT.EW(name, "ChecksumAlgorithm"))
                return xT().xA(JfV.kU(checksumAlgorithm));
            else
            if (aT.EW(name, "StartKeyGenerationAlgorithm"))
                return xT().xA(JfV.kU(startKeyGenerationAlgorithm));
            else
                return base.EQ(name);
        }
         /// <summary>
         /// Mirror of EQ for writing. Booleans are parsed with xT().q, integers with xT().K, and
         /// algorithm names with xT().L followed by JfV.kj. Values are stored as parsed, with no
         /// range check in this method.
         /// </summary>
         protected
        override void S(String name, String value)
        {
     JPU self = this;
     if (aT.EW(name, "EncryptDocumentProperties")) encryptDocumentProperties = xT().q(value);
     else
     if (aT.EW(name, "HardenedKeyGeneration")) hardenedKeyGeneration = xT().q(value);
     else
     if (aT.EW(name, "RC4KeyBits")) rc4KeyBits = xT().K(value);
     else
     if (aT.EW(name, "HashAlgorithm")) self.Y(xT().L(value));
     else
     if (aT.EW(name, "SaltSize")) saltSize = xT().K(value);
     else
     if (aT.EW(name, "SpinCount")) spinCount = xT().K(value);
     else
     if (aT.EW(name, "ChecksumAlgorithm")) checksumAlgorithm = JfV.kj(xT().L(value));
     else
     if (aT.EW(name, "StartKeyGenerationAlgorithm")) startKeyGenerationAlgorithm = JfV.kj(xT().L(value));
     else base.S(name, value);
        }
        /// <summary>
        /// Runs the base reset first and SetDefaults second, so this class's defaults are applied
        /// after whatever the base restores.
        /// </summary>
        protected
        override void xN()
        {
            JPU self = this;
            base.xN();
            self.SetDefaults();
        }

        //Constructors & destructors

        public JPU(Object component, Object context)
            : base(component, context)
        {
            JPU self = this;
            // A component of any other type leaves owner null, and a() then fires no notification.
            if (component is Jkz)
                owner = (Jkz)(component);
            self.SetDefaults();
            Jfd.e().X();
        }

        public override void xC()
        {
            base.xC();
        }

        [SecureBlackboxMethod("Encrypt")]    
        public void a()
        {
            JPU self = this;
            // This check runs before outputBytes is reset and before s() is called.
            if (!aT.a(outputFile) && (outputStream != null))
                aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");

            // All five handler locals start as null because the finally block passes each one to
            // aT.j, including the four that a given call never creates.
            TElOfficeBinaryRC4EncryptionHandler rc4Handler = null;

            TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = null;

            TElOfficeOpenXMLStandardEncryptionHandler standardHandler = null;

            TElOfficeOpenXMLAgileEncryptionHandler agileHandler = null;               

            TElOpenOfficeEncryptionHandler openOfficeHandler = null;

            outputBytes = aT.P();
            // s() is called before the try, so if it throws, the finally block and its base.e()
            // call are not reached.
            self.s();
            try
            {
                // Hands the document to U under the AfterOpenDocument tag before any check, so U
                // sees it before a handler is assigned.
                self.U(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", gcf);

                if (owner != null)
                    owner.FireNotification("DocumentLoaded", "");

                // Three checks run in this order, each with its own code: already encrypted
                // (24117253), not encryptable (24117254), and a type that does not match the
                // format (1048578).
                if (gcf.IsEncrypted)
                    aT.Ed(24117253, "The document is already encrypted");
                
                if (!gcf.Encryptable)
                    aT.Ed(24117254, "The document cannot be encrypted");

                if (!self.IsEncryptionTypeSupported())
                    aT.Ed(1048578, "Selected encryption type cannot be used with the document format");

                //creating encryption handlers

                if (gcf.DocumentFormat == TSBOfficeDocumentFormat.dfBinary)
                {
                    // Type 1 gets the plain RC4 handler, which takes only the password. Every
                    // other type that reaches this branch, including 0, gets the CryptoAPI handler
                    // with the key length, both flags and the password.
                    if (encryptionType == 1)
                    {                        
                        rc4Handler = new TElOfficeBinaryRC4EncryptionHandler(null);
                        rc4Handler.Password = password;
                        gcf.EncryptionHandler = rc4Handler;
                    }
                    else
                    {
                        cryptoApiHandler = new TElOfficeBinaryRC4CryptoAPIEncryptionHandler(null);
                        cryptoApiHandler.KeyLength = rc4KeyBits;
                        cryptoApiHandler.EncryptDocumentProperties = encryptDocumentProperties;
                        cryptoApiHandler.HardenedKeyGeneration = hardenedKeyGeneration;
                        cryptoApiHandler.Password = password;
                        gcf.EncryptionHandler = cryptoApiHandler;
                    }
                }
                else
                    if (gcf.DocumentFormat == TSBOfficeDocumentFormat.dfOpenXML)
                    {
                        // Type 4 selects agile encryption; any other type, including 0 and 3,
                        // selects standard encryption.
                        if (encryptionType == 4)
                        {
                            agileHandler = new TElOfficeOpenXMLAgileEncryptionHandler(null);
                            if (encryptionAlgorithm == 0)
                                agileHandler.CipherAlgorithm = 28679;
                            else
                                agileHandler.CipherAlgorithm = encryptionAlgorithm;
                            agileHandler.HashAlgorithm = hashAlgorithm;
                            agileHandler.SaltSize = saltSize;
                            // AddPasswordKeyEncryptor returns the new encryptor's index, which is
                            // used to fetch the encryptor back. It then gets the handler's cipher
                            // plus the hash, spin count and salt size, so the handler and its
                            // encryptor agree.
                            int encryptorIndex = agileHandler.AddPasswordKeyEncryptor(password);
                            var passwordEncryptor = agileHandler[encryptorIndex] as TElOfficeOpenXMLPasswordKeyEncryptor;
                            passwordEncryptor.CipherAlgorithm = agileHandler.CipherAlgorithm;
                            passwordEncryptor.HashAlgorithm = hashAlgorithm;
                            passwordEncryptor.SpinCount = spinCount;
                            passwordEncryptor.SaltSize = saltSize;
                            gcf.EncryptionHandler = agileHandler;
                        }
                        else
                        {
                            // Standard encryption uses only the algorithm and the password; the
                            // hash, salt and spin count settings have no effect here.
                            standardHandler = new TElOfficeOpenXMLStandardEncryptionHandler(null);
                            if (encryptionAlgorithm == 0)
                                standardHandler.EncryptionAlgorithm = 28679;
                            else
                                standardHandler.EncryptionAlgorithm = encryptionAlgorithm;
                            standardHandler.Password = password;
                            gcf.EncryptionHandler = standardHandler;
                        }
                    }
                    else
                        if (gcf.DocumentFormat == TSBOfficeDocumentFormat.dfOpenDocument)
                        {
                            // OpenDocument defaults to 28688 instead of 28679 and also takes the
                            // checksum and start key generation algorithms.
                            openOfficeHandler = new TElOpenOfficeEncryptionHandler(null);
                            if (encryptionAlgorithm == 0)
                                openOfficeHandler.EncryptionAlgorithm = 28688;
                            else
                                openOfficeHandler.EncryptionAlgorithm = encryptionAlgorithm;
                            openOfficeHandler.ChecksumAlgorithm = checksumAlgorithm;
                            openOfficeHandler.StartKeyGenerationAlgorithm = startKeyGenerationAlgorithm;
                            openOfficeHandler.Password = password;
                            gcf.EncryptionHandler = openOfficeHandler;
                        }
                        else
                            aT.Ed(24117250, "Unsupported document format");

                // The inner try covers only the BeforeEncrypt hook and the writing. Errors from
                // the checks and the handler setup bypass zq.kW and go straight to the outer
                // finally.
                try
                {
                    self.U(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", gcf);

                    // Output order: the file first, then memory when no stream is set, then the
                    // caller's stream.
                    if (!aT.a(outputFile))
                    {
                        // The file stream from zq.e is disposed as soon as EncryptTo returns or
                        // throws.
                        using (Stream stream = zq.e(outputFile))
                            gcf.EncryptTo(stream);
                    }
                    else
                        if (outputStream == null)
                        {
                            // zq.j must read the stream inside the using block, before the memory
                            // stream is disposed.
                            using (Stream stream = new MemoryStream())
                            {
                                gcf.EncryptTo(stream);
                                outputBytes = zq.j(stream);
                            }
                        }
                        else
                            gcf.EncryptTo(outputStream);
                }
                catch (Exception ex)
                {
                    zq.kW(ex);
                }
            }
            finally
            {
                // base.e() runs first. Then each handler local is passed by reference through one
                // reused object variable, and locals that are still null are passed as well.
                base.e();

                object handler = rc4Handler;
                aT.j(ref handler);
                handler = cryptoApiHandler;
                aT.j(ref handler);
                handler = standardHandler;
                aT.j(ref handler);
                handler = agileHandler;
                aT.j(ref handler);
                handler = openOfficeHandler;
                aT.j(ref handler);
            }
        }

        /// <summary>
        /// Reads through M and writes through n, so values outside 0 to 5 become 0.
        /// </summary>
        [SecureBlackboxProperty("OfficeEncryptionType")]
        public int af_
        {
            get
            {
            JPU self = this;
                return self.M();
            }
            set
            {
            JPU self = this;
                self.n(value);
            }
        }

        /// <summary>
        /// Factory reached through xT: xH reports JPU as the produced type, and p builds a new JPU
        /// from the given component and context.
        /// </summary>
        public class Vi : Vd
        {
            /// <summary>
            /// Single shared instance, returned by every xT call.
            /// </summary>
            internal static readonly Vi I = new Vi();

            public Vi()
            {
            }

            public override Type xH()
            {
                return typeof(JPU);
            }
            public override Object p(Object component, Object context)
            {
                return new JPU(component, context);
            }
        }
        /// <summary>
        /// EQ and S rely on this instance for their value conversions, so both always use the same
        /// Vi.
        /// </summary>
        public override aN.sd xT()
        {
            return JPU.Vi.I;
        }
    }
}
