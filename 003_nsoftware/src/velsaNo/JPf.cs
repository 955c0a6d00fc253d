/*
 * Decrypts a password-protected office document held in the inherited gcf field and writes the
 * plain result to a file, a caller's stream or an in-memory byte array. The Decrypt method uT
 * finds which handler the document already carries and copies that handler's parameters into the
 * same protected fields the encryptor uses. It then checks the password, asking the owner through
 * RequestPassword until a password works or the owner cancels. After a run, um, uN, J and the EQ
 * names report what was detected, while S accepts none of these names and forwards every write to
 * the base. Vr is the factory returned by xT.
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
    [SecureBlackboxConfig("OfficeDecryptor", 4358, "")]    
    public class JPf : Jkw
    {
        /// <summary>
        /// Only a JPJ component becomes the owner. Without one, RequestPassword cannot ask anyone,
        /// and the first wrong password leads straight to the Invalid password report.
        /// </summary>
        protected JPJ owner;
        
        /// <summary>
        /// Same output choice as the encryptor: a file name, a caller's stream or, with neither,
        /// outputBytes.
        /// </summary>
        protected String outputFile;
        protected Stream outputStream;
        protected byte[] outputBytes;
        /// <summary>
        /// The only input the password checks use. The retry loops read this field again after each
        /// RequestPassword call, so a new password counts only if it is stored here, for example
        /// through n, while the owner handles the request.
        /// </summary>
        protected String password;
        /// <summary>
        /// uT fills this with 1 to 5, depending on the handler it finds; it stays 0 until a
        /// document has been examined.
        /// </summary>
        protected int encryptionType;
        /// <summary>
        /// Both binary handlers record 28673; the other handlers report their own algorithm.
        /// </summary>
        protected int encryptionAlgorithm;
        /// <summary>
        /// The fields below keep their defaults unless the detected handler supplies them. The
        /// CryptoAPI handler fills the two flags and the key length, agile fills hash, salt and
        /// spin count, and OpenDocument fills the checksum and start key algorithms.
        /// </summary>
        protected bool encryptDocumentProperties;
        protected bool hardenedKeyGeneration;
        protected int rc4KeyBits;
        protected int hashAlgorithm;
        protected int saltSize;
        protected int spinCount;
        protected int checksumAlgorithm;
        protected int startKeyGenerationAlgorithm;

        /// <summary>
        /// Same values as the encryptor's defaults, restored by the constructor and by xN.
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

        //DecryptionPasswordNeeded related methods and fields
        protected bool RequestPassword()
        {
            // With no owner, true is returned, which the loops in uT treat as a cancel.
            if (owner == null)
                return true;
            // The cancel value starts as true, so an event handler that does not change it cancels
            // after the next attempt.
            bool[] cancel = aT.qg(true);
            owner.FireDecryptionPasswordNeeded(cancel);
            // Returns the cancel value as the event handler left it.
            return aT.qm(cancel);
        }

        //Implementations of configuration properties

        public String uV()
        {
            return outputFile;
        }
        public void K(String value)
        {
            outputFile = value;
        }
        public Stream uC()
        {
            return outputStream;
        }
        /// <summary>
        /// uT writes to this stream without closing or disposing it.
        /// </summary>
        public void q(Stream value)
        {
            outputStream = value;
        }
        /// <summary>
        /// Filled only by uT, and only when the output goes to memory.
        /// </summary>
        public byte[] uy()
        {
            return outputBytes;
        }
        public String ug()
        {
            return password;
        }
        public void n(String value)
        {
            password = value;
        }
        /// <summary>
        /// Reports the type detected by the last uT call. There is no setter, and J exposes this
        /// value as read-only.
        /// </summary>
        public int um()
        {
            return encryptionType;
        }
        /// <summary>
        /// Returns empty text for 0, where the encryptor's G returns Default.
        /// </summary>
        public String uN()
        {
            if (encryptionAlgorithm != 0)
                return JfV.kc(encryptionAlgorithm);
            else
                return "";
        }

        //Default implementations of protected methods

        protected override string EQ(String name)
        {
            // Same eight names as the encryptor, compared with SBStrUtils StringEquals. After uT,
            // they report the values copied from the detected handler.
            if (SBStrUtils.__Global.StringEquals(name, "EncryptDocumentProperties", true))          
                return xT().xA(encryptDocumentProperties);
            else
            if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true))
                return xT().xA(hardenedKeyGeneration);
            else
            if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true))
                return xT().xA(rc4KeyBits);
            else
            if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true))
                return xT().xA(JfV.kU(hashAlgorithm));
            else
            if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
                return xT().xA(saltSize);
            else
            if (SBStrUtils.__Global.StringEquals(name, "SpinCount", true))
                return xT().xA(spinCount);
            else
            if (SBStrUtils.__Global.StringEquals(name, "ChecksumAlgorithm", true))
                return xT().xA(JfV.kU(checksumAlgorithm));
            else
            if (SBStrUtils.__Global.StringEquals(name, "StartKeyGenerationAlgorithm", true))
                return xT().xA(JfV.kU(startKeyGenerationAlgorithm));
            else
                return base.EQ(name);
        }

        /// <summary>
        /// Passes every name to base.S, so the eight settings above can be read but not written
        /// through this class.
        /// </summary>
        protected override void S(String name, String value)
        {
            base.S(name, value);
        }

        /// <summary>
        /// The base reset runs first, then this class's defaults.
        /// </summary>
        protected override
        void xN()
        {
            JPf self = this;
            base.xN();
            self.SetDefaults();
        }

        //Constructors & destructors

        public JPf(Object component, Object context)
            : base(component, context)
        {
            JPf self = this;
            if (component is JPJ)
                owner = (JPJ)(component);

            self.SetDefaults();
            Jfd.e().X();
        }

        public override void xC()
        {
            base.xC();
        }

        [SecureBlackboxMethod("Decrypt")]
        public void uT()
        {
            JPf self = this;
            // Checked before outputBytes is reset and before s() is called.
            if (!aT.a(outputFile) && (outputStream != null))
                aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");

            outputBytes = aT.P();
            // Called outside the try, so a failure here skips the finally and its self.e() call.
            self.s();
            try
            {
                self.U(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", gcf);

                if (owner != null)
                    owner.FireNotification("DocumentLoaded", "");

                // An unencrypted document reports 24117255, and a handler that fails zq.ka reports
                // 24117256; both checks come before any handler type is tested.
                if (!gcf.IsEncrypted)                
                    aT.Ed(24117255, "The document is not encrypted");

                if (!zq.ka(gcf.EncryptionHandler))
                    aT.Ed(24117256, "Unsupported encryption type");

                bool passwordValid;
                bool cancel;
                // Every handler branch follows one pattern: record the parameters, try the stored
                // password once if it is not empty, then loop.
                if(gcf.EncryptionHandler is TElOfficeBinaryRC4EncryptionHandler)
                {
                    TElOfficeBinaryRC4EncryptionHandler rc4Handler = gcf.EncryptionHandler as TElOfficeBinaryRC4EncryptionHandler;
                    encryptionAlgorithm = 28673;
                    encryptionType = 1;
                    if (!string.IsNullOrEmpty(password))
                    {                        
                        rc4Handler.Password = password;
                        passwordValid = rc4Handler.IsPasswordValid();
                    }
                    else
                        passwordValid = false;

                    // Each round asks the owner, retries when a password is present, and reports
                    // Invalid password only when the password is still wrong and cancel is set. An
                    // owner that supplies a wrong password with cancel cleared is simply asked
                    // again. With no owner, RequestPassword returns true, so the first failed
                    // round reports the error.
                    while (!passwordValid)
                    {
                        cancel = self.RequestPassword();
                        if (!string.IsNullOrEmpty(password))
                        {
                            rc4Handler.Password = password;
                            passwordValid = rc4Handler.IsPasswordValid();
                        }

                        if (!passwordValid && cancel)
                            aT.Ed(24117257, "Invalid password");
                    }
                }
                else
                if (gcf.EncryptionHandler is TElOfficeBinaryRC4CryptoAPIEncryptionHandler)
                {
                    var cryptoApiHandler = gcf.EncryptionHandler as TElOfficeBinaryRC4CryptoAPIEncryptionHandler;

                    encryptionAlgorithm = 28673;
                    encryptionType = 2;

                    // These three values are copied before the password is checked, so they are
                    // recorded even when the password then proves wrong.
                    rc4KeyBits = cryptoApiHandler.KeyLength;
                    encryptDocumentProperties = cryptoApiHandler.EncryptDocumentProperties;
                    hardenedKeyGeneration = cryptoApiHandler.HardenedKeyGeneration;

                    if (!string.IsNullOrEmpty(password))
                    {                        
                        cryptoApiHandler.Password = password;
                        passwordValid = cryptoApiHandler.IsPasswordValid();
                    }
                    else
                        passwordValid = false;

                    while (!passwordValid)
                    {
                        cancel = self.RequestPassword();
                        if (!string.IsNullOrEmpty(password))
                        {
                            cryptoApiHandler.Password = password;
                            passwordValid = cryptoApiHandler.IsPasswordValid();
                        }

                        if (!passwordValid && cancel)
                            aT.Ed(24117257, "Invalid password");
                    }
                }
                else
                if(gcf.EncryptionHandler is TElOfficeOpenXMLStandardEncryptionHandler)
                {
                    TElOfficeOpenXMLStandardEncryptionHandler standardHandler = gcf.EncryptionHandler as TElOfficeOpenXMLStandardEncryptionHandler;
                    // Standard handlers report only their algorithm, with type 3.
                    encryptionAlgorithm = standardHandler.EncryptionAlgorithm;
                    encryptionType = 3;

                    if (!string.IsNullOrEmpty(password))
                    {                        
                        standardHandler.Password = password;
                        passwordValid = standardHandler.IsPasswordValid();
                    }
                    else
                        passwordValid = false;
                    while (!passwordValid)
                    {
                        cancel = self.RequestPassword();
                        if (!string.IsNullOrEmpty(password))
                        {
                            standardHandler.Password = password;
                            passwordValid = standardHandler.IsPasswordValid();
                        }

                        if (!passwordValid && cancel)
                            aT.Ed(24117257, "Invalid password");
                    }
                }
                else
                if(gcf.EncryptionHandler is TElOfficeOpenXMLAgileEncryptionHandler)
                {
                    TElOfficeOpenXMLAgileEncryptionHandler agileHandler = gcf.EncryptionHandler as TElOfficeOpenXMLAgileEncryptionHandler;
                    encryptionAlgorithm = agileHandler.CipherAlgorithm;
                    encryptionType = 4;
                    // Agile adds the hash algorithm and salt size. The spin count is copied inside
                    // ValidateAgilePassword from each password encryptor it tries.
                    hashAlgorithm = agileHandler.HashAlgorithm;
                    saltSize = agileHandler.SaltSize;

                    passwordValid = self.ValidateAgilePassword(agileHandler);

                    while (!passwordValid)
                    {
                        cancel = self.RequestPassword();                        
                        // There is no emptiness test here, because ValidateAgilePassword itself
                        // returns false for an empty password.
                        passwordValid = self.ValidateAgilePassword(agileHandler);

                        if (!passwordValid && cancel)
                            aT.Ed(24117257, "Invalid password");
                    }
                }
                else
                if(gcf.EncryptionHandler is TElOpenOfficeEncryptionHandler)
                {
                    TElOpenOfficeEncryptionHandler openOfficeHandler = gcf.EncryptionHandler as TElOpenOfficeEncryptionHandler;                    
                    encryptionAlgorithm = openOfficeHandler.EncryptionAlgorithm;
                    encryptionType = 5;
                    // OpenDocument also records its checksum and start key generation algorithms.
                    checksumAlgorithm = openOfficeHandler.ChecksumAlgorithm;                    
                    startKeyGenerationAlgorithm = openOfficeHandler.StartKeyGenerationAlgorithm;

                    if (!string.IsNullOrEmpty(password))
                    {                        
                        openOfficeHandler.Password = password;
                        passwordValid = openOfficeHandler.IsPasswordValid();
                    }
                    else
                        passwordValid = false;

                    while (!passwordValid)
                    {
                        cancel = self.RequestPassword();
                        if (!string.IsNullOrEmpty(password))
                        {
                            openOfficeHandler.Password = password;
                            passwordValid = openOfficeHandler.IsPasswordValid();
                        }

                        if (!passwordValid && cancel)
                            aT.Ed(24117257, "Invalid password");
                    }
                }
                else
                    aT.Ed(24117256, "Unsupported encryption type");

                // As in the encryptor, only the BeforeDecrypt hook and the writing sit inside this
                // try, and their exceptions go to zq.kW.
                try
                {
                    self.U(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", gcf);
                    // The file comes first, then memory when no stream is set, then the caller's
                    // stream, which is left open.
                    if (!aT.a(outputFile))
                    {
                        using (Stream stream = zq.e(outputFile))
                            gcf.DecryptTo(stream);
                    }
                    else
                        if (outputStream == null)
                    {
                        // zq.j reads the decrypted bytes before the memory stream is disposed.
                        using (Stream stream = new MemoryStream())
                        {
                            gcf.DecryptTo(stream);
                            outputBytes = zq.j(stream);
                        }
                    }
                    else
                        gcf.DecryptTo(outputStream);
                }
                catch (Exception ex)
                {
                    zq.kW(ex);
                }
            }
            finally
            {
                // Only self.e() runs here; the handler came from the document and is not passed to
                // aT.j.
                self.e();
            }
        }

        /// <summary>
        /// Read-only counterpart of the encryptor's af_ property, returning the detected type
        /// through um.
        /// </summary>
        [SecureBlackboxProperty("OfficeEncryptionType")]
        public int J        {
            get
            {
                JPf self = this;
                return self.um();
            }
        }

        /// <summary>
        /// Factory returned by xT: xH names JPf as the produced type, and p creates a JPf for the
        /// given component and context. L is the single shared instance.
        /// </summary>
        public class Vr : Vd
        {
            internal static readonly Vr L = new Vr();

            public Vr()
            {
            }

            public override Type xH()
            {
                return typeof(JPf);
            }
            public override Object p(Object component, Object context)
            {
                return new JPf(component, context);
            }
        }
        //Private Worker Methods
        private bool ValidateAgilePassword(TElOfficeOpenXMLAgileEncryptionHandler handler)
        {
            // Starts as false, so an empty password or a handler with no password key encryptor
            // gives false.
            bool result = false;

            if (string.IsNullOrEmpty(password))
                return result;

            // Walks every key encryptor and skips those of other kinds. The first password
            // encryptor that accepts the password ends the search with true.
            for (int i = 0, last = handler.KeyEncryptorCount - 1; i <= last; i++)
            {
                if (handler[i] is TElOfficeOpenXMLPasswordKeyEncryptor)
                {
                    var keyEncryptor = handler[i] as TElOfficeOpenXMLPasswordKeyEncryptor;
                    {
                        // spinCount is overwritten before each test. It ends as the spin count of
                        // the matching encryptor, or of the last password encryptor tried when
                        // none matches. For example, with encryptors [other kind, password with
                        // spin 100000], only index 1 is tried and spinCount becomes 100000.
                        spinCount = keyEncryptor.SpinCount;
                        keyEncryptor.Password = password;
                        if (keyEncryptor.IsPasswordValid())
                        {
                            result = true;
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the same Vr instance on every call, and EQ uses it to format values.
        /// </summary>
        public override aN.sd xT()
        {
            return JPf.Vr.L;
        }
    }
}
