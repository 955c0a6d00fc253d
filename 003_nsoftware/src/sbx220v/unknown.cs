/*
 * Wraps the SBOffice document classes in two components. OfficeEncryptor adds password encryption
 * to the object in J and OfficeDecryptor removes it, each writing to a file, a caller's stream or
 * an in-memory byte array. Settings live in protected fields and can be read by name through Cw;
 * the encryptor can also set them by name through z, with string conversion done by the Factory
 * singleton that si() returns. A run is bracketed by K() and H(), calls W with a stage name before
 * and after the handler step, and writes to one of three targets chosen from outputFile and
 * outputStream. OfficeDocumentUtils maps SBOffice validation statuses to integer codes and reads
 * signature line properties, document format and document type.
 */
using System;
using SBOffice;
using SBOfficeSecurity;

namespace sbx220v
{
    /// <summary>
    /// Holds encryption settings in protected fields and checks J against them. It then builds at
    /// most one SBOffice encryption handler, chosen by J's DocumentFormat and encryptionType,
    /// attaches it as J.EncryptionHandler and calls EncryptTo.
    /// </summary>
    [RR("OfficeEncryptor", 4357, "")]
    public class OfficeEncryptor : dpW
    {
        /// <summary>
        /// Set only when the constructor's owner is a dJi; while it is null, Encrypt skips the
        /// DocumentLoaded notification.
        /// </summary>
        protected dJi ownerComponent;

        /// <summary>
        /// When ZS.sf(outputFile) is false, Encrypt writes to this file and outputStream is not
        /// used.
        /// </summary>
        protected string outputFile;

        /// <summary>
        /// Caller's target, used only when ZS.sf(outputFile) is true; Encrypt writes into it
        /// without releasing it.
        /// </summary>
        protected System.IO.Stream outputStream;

        /// <summary>
        /// Replaced with ZS.A() at the start of each Encrypt, and filled from a MemoryStream only
        /// when neither outputFile nor outputStream selects a target.
        /// </summary>
        protected byte[] outputBytes;

        /// <summary>
        /// Handed unchanged to whichever handler Encrypt builds; the constructor starts it as an
        /// empty string.
        /// </summary>
        protected string password;

        /// <summary>
        /// Kept within 0..5 by SetEncryptionType. Types 1 and 2 belong to binary documents, 3 and 4
        /// to OpenXML and 5 to OpenDocument, while 0 passes IsEncryptionTypeCompatible for any
        /// format.
        /// </summary>
        protected int encryptionType;

        /// <summary>
        /// 0 is shown as "Default". Encrypt replaces it with 28679 for the OpenXML handlers and
        /// 28688 for the OpenDocument handler, and leaves the field itself unchanged.
        /// </summary>
        protected int encryptionAlgorithm;

        /// <summary>
        /// This flag and hardenedKeyGeneration are read only by the binary CryptoAPI branch of
        /// Encrypt; both start true.
        /// </summary>
        protected bool encryptDocumentProperties;

        protected bool hardenedKeyGeneration;

        /// <summary>
        /// Becomes the CryptoAPI handler's KeyLength; 128 after construction.
        /// </summary>
        protected int rc4KeyBits;

        /// <summary>
        /// Used by the OpenXML agile handler and its password key encryptor. It starts at 28932,
        /// and SetHashAlgorithm restores that value when ZS.sf accepts its input.
        /// </summary>
        protected int hashAlgorithm;

        /// <summary>
        /// Given to both the agile handler and its password key encryptor; 16 after construction.
        /// </summary>
        protected int saltSize;

        /// <summary>
        /// Given only to the agile password key encryptor; 100000 after construction.
        /// </summary>
        protected int spinCount;

        /// <summary>
        /// This field and startKeyGenerationAlgorithm go unchanged to the OpenDocument handler. z
        /// sets them through dVZ.Wc, with no fallback for empty input.
        /// </summary>
        protected int checksumAlgorithm;

        protected int startKeyGenerationAlgorithm;

        /// <summary>
        /// Compares encryptionType with J.DocumentFormat. Types 1 and 2 need dfBinary, 3 and 4 need
        /// dfOpenXML and 5 needs dfOpenDocument. Any other value, such as the 0 that
        /// SetEncryptionType stores for out-of-range input, matches every format. For example, type
        /// 4 on a dfBinary document yields false, and Encrypt then reports code 1048578.
        /// </summary>
        protected bool IsEncryptionTypeCompatible()
        {
            bool result = default;
            switch (encryptionType)
            {
            case 1:
            case 2:
                result = J.DocumentFormat == TElOfficeDocumentFormat.dfBinary;
                return result;
            case 3:
            case 4:
                result = J.DocumentFormat == TElOfficeDocumentFormat.dfOpenXML;
                return result;
            case 5:
                result = J.DocumentFormat == TElOfficeDocumentFormat.dfOpenDocument;
                return result;
            default:
                result = true;
                return result;
            }
        }

        public string GetOutputFile()
        {
            string result = default;
            result = outputFile;
            return result;
        }

        public void SetOutputFile(string value)
        {
            outputFile = value;
        }

        public System.IO.Stream GetOutputStream()
        {
            System.IO.Stream result = default;
            result = outputStream;
            return result;
        }

        public void SetOutputStream(System.IO.Stream value)
        {
            outputStream = value;
        }

        public byte[] GetOutputBytes()
        {
            byte[] result = default;
            result = outputBytes;
            return result;
        }

        public string GetPassword()
        {
            string result = default;
            result = password;
            return result;
        }

        public void SetPassword(string value)
        {
            password = value;
        }

        public int GetEncryptionType()
        {
            int result = default;
            result = encryptionType;
            return result;
        }

        /// <summary>
        /// Out-of-range values are stored as 0 rather than rejected: SetEncryptionType(7) and
        /// SetEncryptionType(-1) both leave 0, while SetEncryptionType(3) stores 3.
        /// </summary>
        public void SetEncryptionType(int value)
        {
            if (value < 0 ? false : value <= 5)
            {
                encryptionType = value;
            }
            else
            {
                encryptionType = 0;
            }
        }

        /// <summary>
        /// Returns the literal "Default" for 0, which SetEncryptionAlgorithm turns back into 0. Any
        /// other id is converted to text by dVZ.Wf.
        /// </summary>
        public string GetEncryptionAlgorithm()
        {
            string result = default;
            if (encryptionAlgorithm != 0)
            {
                result = dVZ.Wf(encryptionAlgorithm);
            }
            else
            {
                result = "Default";
            }
            return result;
        }

        /// <summary>
        /// null, an empty string and text that StringCompareIgnoreCase reports equal to "default"
        /// all store 0. Any other text is converted by dVZ.Wi, so "DEFAULT" gives 0 without calling
        /// dVZ.Wi.
        /// </summary>
        public void SetEncryptionAlgorithm(string value)
        {
            string algorithmName = value;
            int length;
            if (null != value)
            {
                length = algorithmName.Length;
            }
            else
            {
                length = 0;
            }
            // The length test comes first, so StringCompareIgnoreCase is reached only for
            // non-empty text, and length 0 goes straight to the default branch.
            if (length != 0 ? SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0 : true)
            {
                encryptionAlgorithm = 0;
            }
            else
            {
                encryptionAlgorithm = dVZ.Wi(value);
            }
        }

        /// <summary>
        /// When ZS.sf(value) is true, the starting value 28932 is restored; otherwise dVZ.Wc
        /// converts the name. An exception from that conversion becomes a ZS.j report with code
        /// 1048580, and hashAlgorithm keeps its previous value because the assignment never ran.
        /// </summary>
        public void SetHashAlgorithm(string value)
        {
            try
            {
                if (ZS.sf(value))
                {
                    hashAlgorithm = 28932;
                }
                else
                {
                    hashAlgorithm = dVZ.Wc(value);
                }
            }
            catch (Exception)
            {
                ZS.j(1048580, "Unsupported hash algorithm");
            }
        }

        /// <summary>
        /// Serves eight named settings as strings through the si() factory. Booleans and integers
        /// go to so directly (the ints widened to long), and algorithm ids are first turned into
        /// names by dVZ.Wr. Names that match none of the eight go to base.Cw, so the base class's
        /// own properties stay readable.
        /// </summary>
        protected override string Cw(string name)
        {
            string result = default;
            if (ZS.H(name, "EncryptDocumentProperties"))
            {
                result = si().so(encryptDocumentProperties);
            }
            else if (ZS.H(name, "HardenedKeyGeneration"))
            {
                result = si().so(hardenedKeyGeneration);
            }
            else if (ZS.H(name, "RC4KeyBits"))
            {
                result = si().so((long)rc4KeyBits);
            }
            else if (ZS.H(name, "HashAlgorithm"))
            {
                result = si().so(dVZ.Wr(hashAlgorithm));
            }
            else if (ZS.H(name, "SaltSize"))
            {
                result = si().so((long)saltSize);
            }
            else if (ZS.H(name, "SpinCount"))
            {
                result = si().so((long)spinCount);
            }
            else if (ZS.H(name, "ChecksumAlgorithm"))
            {
                result = si().so(dVZ.Wr(checksumAlgorithm));
            }
            else if (ZS.H(name, "StartKeyGenerationAlgorithm"))
            {
                result = si().so(dVZ.Wr(startKeyGenerationAlgorithm));
            }
            else
            {
                result = base.Cw(name);
            }
            return result;
        }

        /// <summary>
        /// Mirrors Cw for writes. Each name Cw serves is parsed from its string with the si()
        /// factory's g for booleans, K for integers and X for text, and unmatched names go to
        /// base.z. RC4KeyBits, SaltSize and SpinCount are stored as parsed, with no range check in
        /// this method.
        /// </summary>
        protected override void z(string name, string value)
        {
            OfficeEncryptor encryptor = this;
            if (ZS.H(name, "EncryptDocumentProperties"))
            {
                encryptDocumentProperties = si().g(value);
            }
            else if (ZS.H(name, "HardenedKeyGeneration"))
            {
                hardenedKeyGeneration = si().g(value);
            }
            else if (ZS.H(name, "RC4KeyBits"))
            {
                rc4KeyBits = si().K(value);
            }
            else if (ZS.H(name, "HashAlgorithm"))
            {
                // HashAlgorithm goes through SetHashAlgorithm, so the empty-input fallback and the
                // 1048580 report apply. ChecksumAlgorithm and StartKeyGenerationAlgorithm below
                // call dVZ.Wc directly and get neither.
                encryptor.SetHashAlgorithm(si().X(value));
            }
            else if (ZS.H(name, "SaltSize"))
            {
                saltSize = si().K(value);
            }
            else if (ZS.H(name, "SpinCount"))
            {
                spinCount = si().K(value);
            }
            else if (ZS.H(name, "ChecksumAlgorithm"))
            {
                checksumAlgorithm = dVZ.Wc(si().X(value));
            }
            else if (ZS.H(name, "StartKeyGenerationAlgorithm"))
            {
                startKeyGenerationAlgorithm = dVZ.Wc(si().X(value));
            }
            else
            {
                base.z(name, value);
            }
        }

        /// <summary>
        /// Keeps the owner as ownerComponent only when it is a dJi, then sets starting values.
        /// These are: empty password and output file, type and algorithm 0, both booleans true, 128
        /// key bits, salt size 16, spin count 100000, and 28932 for hashAlgorithm,
        /// checksumAlgorithm and startKeyGenerationAlgorithm. dVB.Js().JC() runs after all fields
        /// are set.
        /// </summary>
        public OfficeEncryptor(object owner, object options) : base(owner, options)
        {
            if (owner is dJi)
            {
                ownerComponent = (dJi)owner;
            }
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
            dVB.Js().JC();
        }

        public override void sG()
        {
            base.sG();
        }

        /// <summary>
        /// Runs one encryption pass. It checks the output choice and calls K(). Inside a try it
        /// calls W at AfterOpenDocument, raises DocumentLoaded, checks J's state and format,
        /// installs a handler, calls W at BeforeEncrypt and writes the encrypted result. H() and
        /// disposal of the handler locals run in the outer finally even if an earlier step reported
        /// an error.
        /// </summary>
        [ZV("Encrypt")]
        public void Encrypt()
        {
            OfficeEncryptor encryptor = this;
            // Reports 1048578 only when both targets are set: a file name that ZS.sf does not
            // flag, and a non-null outputStream. Setting one of them, or neither, passes.
            if (ZS.sf(outputFile) ? false : null != outputStream)
            {
                ZS.j(1048578, "Either output filename or output stream should be specified, but not both");
            }
            // All five handler locals start null so the outer finally can pass each one to ZS.sh,
            // though a run assigns at most one of them.
            TElOfficeBinaryRC4EncryptionHandler rc4Handler = null;
            TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = null;
            TElOfficeOpenXMLStandardEncryptionHandler standardHandler = null;
            TElOfficeOpenXMLAgileEncryptionHandler agileHandler = null;
            TElOpenOfficeEncryptionHandler openOfficeHandler = null;
            // Reset here so that bytes from an earlier in-memory run are not kept after a file or
            // stream run.
            outputBytes = ZS.A();
            encryptor.K();
            int encryptorIndex;
            TElOfficeOpenXMLPasswordKeyEncryptor keyEncryptor;
            System.IO.Stream stream;
            object disposable;
            try
            {
                encryptor.W(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", J);
                if (null != ownerComponent)
                {
                    ownerComponent.FireNotification("DocumentLoaded", "");
                }
                // The checks run in this order: already encrypted (24117253), not encryptable
                // (24117254), then type and format mismatch (1048578).
                if (J.IsEncrypted)
                {
                    ZS.j(24117253, "The document is already encrypted");
                }
                if (!J.Encryptable)
                {
                    ZS.j(24117254, "The document cannot be encrypted");
                }
                if (!encryptor.IsEncryptionTypeCompatible())
                {
                    ZS.j(1048578, "Selected encryption type cannot be used with the document format");
                }
                // Within dfBinary, only encryptionType 1 selects the plain RC4 handler, which
                // takes just the password. Types 0 and 2 both select the CryptoAPI handler, which
                // also takes rc4KeyBits, encryptDocumentProperties and hardenedKeyGeneration.
                if (TElOfficeDocumentFormat.dfBinary == J.DocumentFormat)
                {
                    if (1 == encryptionType)
                    {
                        rc4Handler = new TElOfficeBinaryRC4EncryptionHandler(null);
                        rc4Handler.Password = password;
                        J.EncryptionHandler = rc4Handler;
                    }
                    else
                    {
                        cryptoApiHandler = new TElOfficeBinaryRC4CryptoAPIEncryptionHandler(null);
                        cryptoApiHandler.KeyLength = rc4KeyBits;
                        cryptoApiHandler.EncryptDocumentProperties = encryptDocumentProperties;
                        cryptoApiHandler.HardenedKeyGeneration = hardenedKeyGeneration;
                        cryptoApiHandler.Password = password;
                        J.EncryptionHandler = cryptoApiHandler;
                    }
                }
                else if (TElOfficeDocumentFormat.dfOpenXML == J.DocumentFormat)
                {
                    // Within dfOpenXML, encryptionType 4 selects the agile handler. Types 0 and 3
                    // select the standard handler, which receives only the algorithm and password,
                    // so hashAlgorithm, saltSize and spinCount have no effect there.
                    if (4 == encryptionType)
                    {
                        agileHandler = new TElOfficeOpenXMLAgileEncryptionHandler(null);
                        // An encryptionAlgorithm of 0 becomes 28679 here and again in the standard
                        // branch; the field keeps 0.
                        if (0 == encryptionAlgorithm)
                        {
                            agileHandler.CipherAlgorithm = 28679;
                        }
                        else
                        {
                            agileHandler.CipherAlgorithm = encryptionAlgorithm;
                        }
                        agileHandler.HashAlgorithm = hashAlgorithm;
                        agileHandler.SaltSize = saltSize;
                        // AddPasswordKeyEncryptor returns the new key encryptor's index, which is
                        // used to read it back for configuration. It copies the handler's
                        // CipherAlgorithm after that was resolved above, so both use the same
                        // cipher id.
                        encryptorIndex = agileHandler.AddPasswordKeyEncryptor(password);
                        keyEncryptor = agileHandler[encryptorIndex] as TElOfficeOpenXMLPasswordKeyEncryptor;
                        keyEncryptor.CipherAlgorithm = agileHandler.CipherAlgorithm;
                        keyEncryptor.HashAlgorithm = hashAlgorithm;
                        keyEncryptor.SpinCount = spinCount;
                        keyEncryptor.SaltSize = saltSize;
                        J.EncryptionHandler = agileHandler;
                    }
                    else
                    {
                        standardHandler = new TElOfficeOpenXMLStandardEncryptionHandler(null);
                        if (0 == encryptionAlgorithm)
                        {
                            standardHandler.EncryptionAlgorithm = 28679;
                        }
                        else
                        {
                            standardHandler.EncryptionAlgorithm = encryptionAlgorithm;
                        }
                        standardHandler.Password = password;
                        J.EncryptionHandler = standardHandler;
                    }
                }
                else if (TElOfficeDocumentFormat.dfOpenDocument == J.DocumentFormat)
                {
                    // Both encryptionType 0 and 5 reach this handler. An algorithm of 0 becomes
                    // 28688, and checksumAlgorithm and startKeyGenerationAlgorithm are passed
                    // through.
                    openOfficeHandler = new TElOpenOfficeEncryptionHandler(null);
                    if (0 == encryptionAlgorithm)
                    {
                        openOfficeHandler.EncryptionAlgorithm = 28688;
                    }
                    else
                    {
                        openOfficeHandler.EncryptionAlgorithm = encryptionAlgorithm;
                    }
                    openOfficeHandler.ChecksumAlgorithm = checksumAlgorithm;
                    openOfficeHandler.StartKeyGenerationAlgorithm = startKeyGenerationAlgorithm;
                    openOfficeHandler.Password = password;
                    J.EncryptionHandler = openOfficeHandler;
                }
                else
                {
                    // Any other format, such as dfOpenXPS, gets code 24117250 and no handler is
                    // built.
                    ZS.j(24117250, "Unsupported document format");
                }
                // This inner try covers only the BeforeEncrypt call and the write, and hands any
                // exception from them to dyH.Mt. The validation reports above sit outside it.
                try
                {
                    // This W call comes after J.EncryptionHandler is assigned and before any
                    // output stream is opened.
                    encryptor.W(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", J);
                    // Target precedence: first a file name that ZS.sf does not flag, then, when
                    // outputStream is null, a MemoryStream copied into outputBytes, and otherwise
                    // the caller's outputStream.
                    if (!ZS.sf(outputFile))
                    {
                        // The stream dyH.g opens for outputFile is owned here and goes to ZS.sh in
                        // the finally even if EncryptTo fails.
                        stream = dyH.g(outputFile);
                        try
                        {
                            J.EncryptTo(stream);
                        }
                        finally
                        {
                            disposable = stream;
                            ZS.sh(ref disposable);
                            stream = (System.IO.Stream)disposable;
                        }
                    }
                    else if (null == outputStream)
                    {
                        stream = new System.IO.MemoryStream();
                        try
                        {
                            J.EncryptTo(stream);
                            // The bytes are taken with dyH.e inside the try, before the finally
                            // passes the MemoryStream to ZS.sh.
                            outputBytes = dyH.e(stream);
                        }
                        finally
                        {
                            disposable = stream;
                            ZS.sh(ref disposable);
                            stream = (System.IO.Stream)disposable;
                        }
                    }
                    else
                    {
                        // The caller's stream is written but not released. The finally releases
                        // stream only when it differs from outputStream, and here it is that same
                        // object.
                        stream = outputStream;
                        try
                        {
                            J.EncryptTo(stream);
                        }
                        finally
                        {
                            if (null != stream ? stream != outputStream : false)
                            {
                                disposable = stream;
                                ZS.sh(ref disposable);
                                stream = (System.IO.Stream)disposable;
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    dyH.Mt(error);
                }
            }
            finally
            {
                // H() runs first, then each handler local is passed by ref to ZS.sh and cast back;
                // the null locals go through the same calls.
                encryptor.H();
                disposable = rc4Handler;
                ZS.sh(ref disposable);
                rc4Handler = (TElOfficeBinaryRC4EncryptionHandler)disposable;
                disposable = cryptoApiHandler;
                ZS.sh(ref disposable);
                cryptoApiHandler = (TElOfficeBinaryRC4CryptoAPIEncryptionHandler)disposable;
                disposable = standardHandler;
                ZS.sh(ref disposable);
                standardHandler = (TElOfficeOpenXMLStandardEncryptionHandler)disposable;
                disposable = agileHandler;
                ZS.sh(ref disposable);
                agileHandler = (TElOfficeOpenXMLAgileEncryptionHandler)disposable;
                disposable = openOfficeHandler;
                ZS.sh(ref disposable);
                openOfficeHandler = (TElOpenOfficeEncryptionHandler)disposable;
            }
        }

        /// <summary>
        /// Routes reads and writes through GetEncryptionType and SetEncryptionType, so writes get
        /// the same out-of-range-to-0 rule.
        /// </summary>
        [Zp("OfficeEncryptionType")]
        public int OfficeEncryptionType
        {
            get
            {
                OfficeEncryptor encryptor = this;
                return encryptor.GetEncryptionType();
            }

            set
            {
                OfficeEncryptor encryptor = this;
                encryptor.SetEncryptionType(value);
            }
        }

        /// <summary>
        /// Returns the shared Factory instance, which Cw and z use for every string conversion.
        /// </summary>
        public override ZE.LR si()
        {
            return OfficeEncryptor.Factory.Instance;
        }

        /// <summary>
        /// The static constructor creates the single Instance. sn reports OfficeEncryptor as the
        /// produced type, and Cq builds a new OfficeEncryptor from an owner and options.
        /// </summary>
        public class Factory : dpW.Fy
        {
            internal static readonly OfficeEncryptor.Factory Instance;

            public Factory()
            {
            }

            public override Type sn()
            {
                return typeof(OfficeEncryptor);
            }

            static Factory()
            {
                Instance = new OfficeEncryptor.Factory();
            }

            public override object Cq(object owner, object options)
            {
                return new OfficeEncryptor(owner, options);
            }
        }
    }

    /// <summary>
    /// Reads the handler already attached to J, copies its settings into this object's fields, and
    /// obtains a working password, possibly through repeated FireDecryptionPasswordNeeded events.
    /// It then calls DecryptTo. Its z adds no names of its own, and after a run the fields hold the
    /// values found in the document.
    /// </summary>
    [RR("OfficeDecryptor", 4358, "")]
    public class OfficeDecryptor : dpW
    {
        /// <summary>
        /// Set only when the owner is a dJE. When it is null, RequestPassword returns true without
        /// raising an event, and DocumentLoaded is not sent.
        /// </summary>
        protected dJE ownerComponent;

        protected string outputFile;

        protected System.IO.Stream outputStream;

        protected byte[] outputBytes;

        /// <summary>
        /// Tried first if non-empty, and re-read after each password request, so a value stored
        /// here while a request is handled is the next one tested.
        /// </summary>
        protected string password;

        /// <summary>
        /// Starts at 0; Decrypt sets it to a value from 1 through 5 according to the handler class
        /// found on J.
        /// </summary>
        protected int encryptionType;

        /// <summary>
        /// Starts at 0. Decrypt sets 28673 for both binary RC4 handler classes and copies the
        /// handler's own algorithm for the others.
        /// </summary>
        protected int encryptionAlgorithm;

        /// <summary>
        /// This and the following settings are filled from the document's handler by Decrypt, each
        /// only in the branch for the handler class that carries it; otherwise they keep their
        /// constructor values.
        /// </summary>
        protected bool encryptDocumentProperties;

        protected bool hardenedKeyGeneration;

        protected int rc4KeyBits;

        protected int hashAlgorithm;

        protected int saltSize;

        /// <summary>
        /// Overwritten during Decrypt by CheckAgilePassword with the SpinCount of each password key
        /// encryptor it tries.
        /// </summary>
        protected int spinCount;

        protected int checksumAlgorithm;

        protected int startKeyGenerationAlgorithm;

        /// <summary>
        /// Without an owner component it returns true at once, so a retry loop reports an invalid
        /// password after its first failed check. With one, it builds a bool array with
        /// ZS.rq(true), passes it to FireDecryptionPasswordNeeded, and returns what ZS.rC reads
        /// from that array after the event. A true result with a still-invalid password ends a loop
        /// with 24117257, while false makes the loop ask again.
        /// </summary>
        protected bool RequestPassword()
        {
            bool result = default;
            if (null == ownerComponent)
            {
                result = true;
                return result;
            }
            bool[] cancelled = ZS.rq(true);
            ownerComponent.FireDecryptionPasswordNeeded(cancelled);
            result = ZS.rC(cancelled);
            return result;
        }

        public string GetOutputFile()
        {
            string result = default;
            result = outputFile;
            return result;
        }

        public void SetOutputFile(string value)
        {
            outputFile = value;
        }

        public System.IO.Stream GetOutputStream()
        {
            System.IO.Stream result = default;
            result = outputStream;
            return result;
        }

        public void SetOutputStream(System.IO.Stream value)
        {
            outputStream = value;
        }

        public byte[] GetOutputBytes()
        {
            byte[] result = default;
            result = outputBytes;
            return result;
        }

        public string GetPassword()
        {
            string result = default;
            result = password;
            return result;
        }

        public void SetPassword(string value)
        {
            password = value;
        }

        public int GetEncryptionType()
        {
            int result = default;
            result = encryptionType;
            return result;
        }

        /// <summary>
        /// 0 maps to an empty string here, rather than the "Default" the encryptor returns.
        /// </summary>
        public string GetEncryptionAlgorithm()
        {
            string result = default;
            if (encryptionAlgorithm != 0)
            {
                result = dVZ.Wf(encryptionAlgorithm);
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Reads the same eight names as the encryptor's Cw, but matches them with
        /// StringEquals(..., true) instead of ZS.H, and falls back to base.Cw. After Decrypt, each
        /// value reflects the document wherever the matching branch set it.
        /// </summary>
        protected override string Cw(string name)
        {
            string result = default;
            if (SBStrUtils.__Global.StringEquals(name, "EncryptDocumentProperties", true))
            {
                result = si().so(encryptDocumentProperties);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true))
            {
                result = si().so(hardenedKeyGeneration);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true))
            {
                result = si().so((long)rc4KeyBits);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true))
            {
                result = si().so(dVZ.Wr(hashAlgorithm));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
            {
                result = si().so((long)saltSize);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SpinCount", true))
            {
                result = si().so((long)spinCount);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ChecksumAlgorithm", true))
            {
                result = si().so(dVZ.Wr(checksumAlgorithm));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "StartKeyGenerationAlgorithm", true))
            {
                result = si().so(dVZ.Wr(startKeyGenerationAlgorithm));
            }
            else
            {
                result = base.Cw(name);
            }
            return result;
        }

        /// <summary>
        /// Handles no name itself; every write is forwarded to base.z, so none of the settings Cw
        /// serves is set by this method.
        /// </summary>
        protected override void z(string name, string value)
        {
            base.z(name, value);
        }

        /// <summary>
        /// Same starting values as OfficeEncryptor, with the owner kept only when it is a dJE.
        /// These are what Cw reports until Decrypt overwrites them from the document's handler.
        /// </summary>
        public OfficeDecryptor(object owner, object options) : base(owner, options)
        {
            if (owner is dJE)
            {
                ownerComponent = (dJE)owner;
            }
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
            dVB.Js().JC();
        }

        public override void sG()
        {
            base.sG();
        }

        /// <summary>
        /// Runs one decryption pass bracketed by K() and H(). It checks the output choice, calls W
        /// at AfterOpenDocument and raises DocumentLoaded. It requires J to be encrypted with a
        /// non-null handler, identifies the handler class and validates a password, then calls W at
        /// BeforeDecrypt and writes to the same three kinds of target as Encrypt. The handler is
        /// read from J and is not released here.
        /// </summary>
        [ZV("Decrypt")]
        public void Decrypt()
        {
            OfficeDecryptor decryptor = this;
            if (ZS.sf(outputFile) ? false : null != outputStream)
            {
                ZS.j(1048578, "Either output filename or output stream should be specified, but not both");
            }
            outputBytes = ZS.A();
            decryptor.K();
            try
            {
                decryptor.W(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", J);
                if (null != ownerComponent)
                {
                    ownerComponent.FireNotification("DocumentLoaded", "");
                }
                // Codes 24117255 and 24117256 separate a document that is not encrypted from one
                // that is encrypted but has no handler.
                if (!J.IsEncrypted)
                {
                    ZS.j(24117255, "The document is not encrypted");
                }
                if (null == J.EncryptionHandler)
                {
                    ZS.j(24117256, "Unsupported encryption type");
                }
                TElOfficeBinaryRC4EncryptionHandler rc4Handler;
                bool valid, cancelled;
                // Handler classes are tested in this order. Each branch records the type and
                // algorithm details and then runs the same password loop. Example: with password
                // "" valid starts false without any check, so the loop asks for a password at
                // once; a non-empty password that IsPasswordValid accepts skips the loop entirely.
                if (J.EncryptionHandler is TElOfficeBinaryRC4EncryptionHandler)
                {
                    rc4Handler = J.EncryptionHandler as TElOfficeBinaryRC4EncryptionHandler;
                    encryptionAlgorithm = 28673;
                    encryptionType = 1;
                    string initialPassword = password;
                    int initialLength;
                    if (null != initialPassword)
                    {
                        initialLength = initialPassword.Length;
                    }
                    else
                    {
                        initialLength = 0;
                    }
                    if (initialLength > 0)
                    {
                        rc4Handler.Password = password;
                        valid = rc4Handler.IsPasswordValid();
                    }
                    else
                    {
                        valid = false;
                    }
                    // Leave once valid. Otherwise request a password, test the re-read value only
                    // if it is non-empty, and report 24117257 when it is still invalid and
                    // RequestPassword returned true. An empty reply with a false result repeats
                    // the request without a check.
                    while (true)
                    {
                        if (valid)
                        {
                            break;
                        }
                        cancelled = decryptor.RequestPassword();
                        string retryPassword = password;
                        int retryLength;
                        if (null != retryPassword)
                        {
                            retryLength = retryPassword.Length;
                        }
                        else
                        {
                            retryLength = 0;
                        }
                        if (retryLength > 0)
                        {
                            rc4Handler.Password = password;
                            valid = rc4Handler.IsPasswordValid();
                        }
                        if (valid ? false : cancelled)
                        {
                            ZS.j(24117257, "Invalid password");
                        }
                    }
                }
                else if (J.EncryptionHandler is TElOfficeBinaryRC4CryptoAPIEncryptionHandler)
                {
                    // Besides type and algorithm, this branch copies KeyLength,
                    // EncryptDocumentProperties and HardenedKeyGeneration back into the fields, so
                    // Cw then reports the document's own values.
                    TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = J.EncryptionHandler as TElOfficeBinaryRC4CryptoAPIEncryptionHandler;
                    encryptionAlgorithm = 28673;
                    encryptionType = 2;
                    rc4KeyBits = cryptoApiHandler.KeyLength;
                    encryptDocumentProperties = cryptoApiHandler.EncryptDocumentProperties;
                    hardenedKeyGeneration = cryptoApiHandler.HardenedKeyGeneration;
                    string initialPassword = password;
                    int initialLength;
                    if (null != initialPassword)
                    {
                        initialLength = initialPassword.Length;
                    }
                    else
                    {
                        initialLength = 0;
                    }
                    if (initialLength > 0)
                    {
                        cryptoApiHandler.Password = password;
                        valid = cryptoApiHandler.IsPasswordValid();
                    }
                    else
                    {
                        valid = false;
                    }
                    while (true)
                    {
                        if (valid)
                        {
                            break;
                        }
                        cancelled = decryptor.RequestPassword();
                        string retryPassword = password;
                        int retryLength;
                        if (null != retryPassword)
                        {
                            retryLength = retryPassword.Length;
                        }
                        else
                        {
                            retryLength = 0;
                        }
                        if (retryLength > 0)
                        {
                            cryptoApiHandler.Password = password;
                            valid = cryptoApiHandler.IsPasswordValid();
                        }
                        if (valid ? false : cancelled)
                        {
                            ZS.j(24117257, "Invalid password");
                        }
                    }
                }
                else if (J.EncryptionHandler is TElOfficeOpenXMLStandardEncryptionHandler)
                {
                    // The standard OpenXML branch records the handler's own EncryptionAlgorithm
                    // rather than a fixed constant, and sets type 3.
                    TElOfficeOpenXMLStandardEncryptionHandler standardHandler = J.EncryptionHandler as TElOfficeOpenXMLStandardEncryptionHandler;
                    encryptionAlgorithm = standardHandler.EncryptionAlgorithm;
                    encryptionType = 3;
                    string initialPassword = password;
                    int initialLength;
                    if (null != initialPassword)
                    {
                        initialLength = initialPassword.Length;
                    }
                    else
                    {
                        initialLength = 0;
                    }
                    if (initialLength > 0)
                    {
                        standardHandler.Password = password;
                        valid = standardHandler.IsPasswordValid();
                    }
                    else
                    {
                        valid = false;
                    }
                    while (true)
                    {
                        if (valid)
                        {
                            break;
                        }
                        cancelled = decryptor.RequestPassword();
                        string retryPassword = password;
                        int retryLength;
                        if (null != retryPassword)
                        {
                            retryLength = retryPassword.Length;
                        }
                        else
                        {
                            retryLength = 0;
                        }
                        if (retryLength > 0)
                        {
                            standardHandler.Password = password;
                            valid = standardHandler.IsPasswordValid();
                        }
                        if (valid ? false : cancelled)
                        {
                            ZS.j(24117257, "Invalid password");
                        }
                    }
                }
                else if (J.EncryptionHandler is TElOfficeOpenXMLAgileEncryptionHandler)
                {
                    // An agile handler may hold several key encryptors, so each password test goes
                    // through CheckAgilePassword, which also handles the empty-password case. The
                    // loop otherwise follows the same rule as the other branches.
                    TElOfficeOpenXMLAgileEncryptionHandler agileHandler = J.EncryptionHandler as TElOfficeOpenXMLAgileEncryptionHandler;
                    encryptionAlgorithm = agileHandler.CipherAlgorithm;
                    encryptionType = 4;
                    hashAlgorithm = agileHandler.HashAlgorithm;
                    saltSize = agileHandler.SaltSize;
                    valid = decryptor.CheckAgilePassword(agileHandler);
                    while (true)
                    {
                        if (valid)
                        {
                            break;
                        }
                        cancelled = decryptor.RequestPassword();
                        valid = decryptor.CheckAgilePassword(agileHandler);
                        if (valid ? false : cancelled)
                        {
                            ZS.j(24117257, "Invalid password");
                        }
                    }
                }
                else if (J.EncryptionHandler is TElOpenOfficeEncryptionHandler)
                {
                    // The OpenDocument branch copies the algorithm, the checksum algorithm and the
                    // start key generation algorithm, and sets type 5.
                    TElOpenOfficeEncryptionHandler openOfficeHandler = J.EncryptionHandler as TElOpenOfficeEncryptionHandler;
                    encryptionAlgorithm = openOfficeHandler.EncryptionAlgorithm;
                    encryptionType = 5;
                    checksumAlgorithm = openOfficeHandler.ChecksumAlgorithm;
                    startKeyGenerationAlgorithm = openOfficeHandler.StartKeyGenerationAlgorithm;
                    string initialPassword = password;
                    int initialLength;
                    if (null != initialPassword)
                    {
                        initialLength = initialPassword.Length;
                    }
                    else
                    {
                        initialLength = 0;
                    }
                    if (initialLength > 0)
                    {
                        openOfficeHandler.Password = password;
                        valid = openOfficeHandler.IsPasswordValid();
                    }
                    else
                    {
                        valid = false;
                    }
                    while (true)
                    {
                        if (valid)
                        {
                            break;
                        }
                        cancelled = decryptor.RequestPassword();
                        string retryPassword = password;
                        int retryLength;
                        if (null != retryPassword)
                        {
                            retryLength = retryPassword.Length;
                        }
                        else
                        {
                            retryLength = 0;
                        }
                        if (retryLength > 0)
                        {
                            openOfficeHandler.Password = password;
                            valid = openOfficeHandler.IsPasswordValid();
                        }
                        if (valid ? false : cancelled)
                        {
                            ZS.j(24117257, "Invalid password");
                        }
                    }
                }
                else
                {
                    // Reached when J's handler is non-null but belongs to none of the five classes
                    // tested above.
                    ZS.j(24117256, "Unsupported encryption type");
                }
                // Same target precedence and ownership as Encrypt. A file stream from dyH.g is
                // released, a MemoryStream feeds outputBytes through dyH.e and is released, and
                // the caller's outputStream is written but left open. Exceptions here go to
                // dyH.Mt.
                try
                {
                    decryptor.W(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", J);
                    System.IO.Stream stream;
                    object disposable;
                    if (!ZS.sf(outputFile))
                    {
                        stream = dyH.g(outputFile);
                        try
                        {
                            J.DecryptTo(stream);
                        }
                        finally
                        {
                            disposable = stream;
                            ZS.sh(ref disposable);
                            stream = (System.IO.Stream)disposable;
                        }
                    }
                    else if (null == outputStream)
                    {
                        stream = new System.IO.MemoryStream();
                        try
                        {
                            J.DecryptTo(stream);
                            outputBytes = dyH.e(stream);
                        }
                        finally
                        {
                            disposable = stream;
                            ZS.sh(ref disposable);
                            stream = (System.IO.Stream)disposable;
                        }
                    }
                    else
                    {
                        stream = outputStream;
                        try
                        {
                            J.DecryptTo(stream);
                        }
                        finally
                        {
                            if (null != stream ? stream != outputStream : false)
                            {
                                disposable = stream;
                                ZS.sh(ref disposable);
                                stream = (System.IO.Stream)disposable;
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    dyH.Mt(error);
                }
            }
            finally
            {
                // Only H() runs in this finally; there are no handler locals to release, unlike
                // Encrypt.
                decryptor.H();
            }
        }

        /// <summary>
        /// Read-only property that reports the type recorded by the last Decrypt, or the
        /// constructor's 0 before any run.
        /// </summary>
        [Zp("OfficeEncryptionType")]
        public int OfficeEncryptionType
        {
            get
            {
                OfficeDecryptor decryptor = this;
                return decryptor.GetEncryptionType();
            }
        }

        public override ZE.LR si()
        {
            return OfficeDecryptor.Factory.Instance;
        }

        /// <summary>
        /// Returns false at once for a null or empty password. Otherwise it walks key encryptors 0
        /// to KeyEncryptorCount - 1 and skips any that are not
        /// TElOfficeOpenXMLPasswordKeyEncryptor. For each password encryptor it stores the
        /// SpinCount, sets the password and returns true on the first IsPasswordValid success. With
        /// a count of 0, last is -1, the body never runs and the result is false.
        /// </summary>
        private bool CheckAgilePassword(TElOfficeOpenXMLAgileEncryptionHandler handler)
        {
            bool result = default;
            result = false;
            string currentPassword = password;
            int length;
            if (null != currentPassword)
            {
                length = currentPassword.Length;
            }
            else
            {
                length = 0;
            }
            if (length <= 0)
            {
                return result;
            }
            int last = handler.KeyEncryptorCount - 1;
            int index = 0;
            if (index <= last)
            {
                // Incremented so the do-while stops right after the final encryptor: with 3
                // encryptors last goes from 2 to 3, and the body runs for indexes 0, 1 and 2.
                last++;
                do
                {
                    if (handler[index] is TElOfficeOpenXMLPasswordKeyEncryptor)
                    {
                        TElOfficeOpenXMLPasswordKeyEncryptor passwordEncryptor = handler[index] as TElOfficeOpenXMLPasswordKeyEncryptor;
                        // Stored before the check, so after a failed pass spinCount holds the
                        // value of the last password encryptor tried.
                        spinCount = passwordEncryptor.SpinCount;
                        passwordEncryptor.Password = password;
                        if (passwordEncryptor.IsPasswordValid())
                        {
                            result = true;
                            return result;
                        }
                    }
                    index++;
                }
                while (index != last);
            }
            return result;
        }

        /// <summary>
        /// Same singleton pattern as the encryptor's Factory, producing OfficeDecryptor instances.
        /// </summary>
        public class Factory : dpW.Fy
        {
            internal static readonly OfficeDecryptor.Factory Instance;

            public Factory()
            {
            }

            public override Type sn()
            {
                return typeof(OfficeDecryptor);
            }

            static Factory()
            {
                Instance = new OfficeDecryptor.Factory();
            }

            public override object Cq(object owner, object options)
            {
                return new OfficeDecryptor(owner, options);
            }
        }
    }

    /// <summary>
    /// Holds static helpers only. Six switch tables map SBOffice validation statuses to result
    /// codes 0, 2, 3 or 4, one method reads OpenXML signature line properties by name, and two
    /// lookups return format and type and accept a null document.
    /// </summary>
    internal sealed class OfficeDocumentUtils
    {
        /// <summary>
        /// Status 1 gives 0; statuses 2, 3, 5, 6 and 7 give 2; status 4 gives 3; any other value,
        /// including 0, gives 4.
        /// </summary>
        public static int OpenXMLSignatureStatusToResult(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus status)
        {
            int result = default;
            switch (status)
            {
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)1:
                result = 0;
                return result;
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)2:
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)3:
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)5:
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)6:
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)7:
                result = 2;
                return result;
            case (SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus)4:
                result = 3;
                return result;
            default:
                result = 4;
                return result;
            }
        }

        /// <summary>
        /// Same table as the OpenXML signature mapping, applied to binary signature statuses.
        /// </summary>
        public static int BinarySignatureStatusToResult(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus status)
        {
            int result = default;
            switch (status)
            {
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)1:
                result = 0;
                return result;
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)2:
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)3:
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)5:
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)6:
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)7:
                result = 2;
                return result;
            case (SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus)4:
                result = 3;
                return result;
            default:
                result = 4;
                return result;
            }
        }

        /// <summary>
        /// Shorter table: 1 gives 0; 2, 3 and 5 give 2; 4 gives 3; everything else, including 6 and
        /// 7, gives 4.
        /// </summary>
        public static int OpenOfficeSignatureStatusToResult(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus status)
        {
            int result = default;
            switch (status)
            {
            case (SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus)1:
                result = 0;
                return result;
            case (SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus)2:
            case (SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus)3:
            case (SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus)5:
                result = 2;
                return result;
            case (SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus)4:
                result = 3;
                return result;
            default:
                result = 4;
                return result;
            }
        }

        /// <summary>
        /// No part status maps to 3: 1 gives 0, 2 through 5 give 2, and any other value gives 4.
        /// </summary>
        public static int OpenXMLPartStatusToResult(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus status)
        {
            int result = default;
            switch (status)
            {
            case (SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus)1:
                result = 0;
                return result;
            case (SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus)2:
            case (SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus)3:
            case (SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus)4:
            case (SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus)5:
                result = 2;
                return result;
            default:
                result = 4;
                return result;
            }
        }

        /// <summary>
        /// 1 gives 0 and 2 through 4 give 2; status 5 has its own case but gives the same 4 as the
        /// default.
        /// </summary>
        public static int BinaryEntryStatusToResult(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus status)
        {
            int result = default;
            switch (status)
            {
            case (SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus)1:
                result = 0;
                return result;
            case (SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus)2:
            case (SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus)3:
            case (SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus)4:
                result = 2;
                return result;
            case (SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus)5:
                result = 4;
                return result;
            default:
                result = 4;
                return result;
            }
        }

        /// <summary>
        /// 1 gives 0, 2 through 4 give 2, and others give 4; like the part mapping, there is no
        /// result 3.
        /// </summary>
        public static int OpenOfficeEntryStatusToResult(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus status)
        {
            int result = default;
            switch (status)
            {
            case (SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus)1:
                result = 0;
                return result;
            case (SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus)2:
            case (SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus)3:
            case (SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus)4:
                result = 2;
                return result;
            default:
                result = 4;
                return result;
            }
        }

        /// <summary>
        /// Returns a signature line setting as a string converted by ZE.LR.g().so.
        /// SignatureLineCount is answered first and needs no index; every other name needs
        /// document.OpenXMLDocument and an index taken from name. Unknown names go to ZS.sa.
        /// Exceptions of type sbx220v.Zt pass through unchanged, and any other exception goes to
        /// dyH.K with code 1048580 and "Invalid value".
        /// </summary>
        public static string GetSignatureLineProperty(SBOffice.TElOfficeDocument document, string name)
        {
            string result = default;
            try
            {
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineCount", true))
                {
                    // A null document, or one whose OpenXMLDocument is null, reports a count of 0
                    // rather than an error.
                    if (document != null ? document.OpenXMLDocument == null : true)
                    {
                        result = ZE.LR.g().so(0L);
                    }
                    else
                    {
                        result = ZE.LR.g().so((long)document.OpenXMLDocument.SignatureLineCount);
                    }
                    return result;
                }
                // For every other name, the same missing-document case yields an empty-string
                // value before any index check.
                if (document != null ? document.OpenXMLDocument == null : true)
                {
                    result = ZE.LR.g().so("");
                    return result;
                }
                string propertyName;
                int index;
                // When ZS.sn(name) is true, the base name and the index come from ZS.sG and ZS.si.
                // Otherwise the whole name is the property and index 0 is used, so a plain name
                // addresses the first signature line.
                if (ZS.sn(name))
                {
                    propertyName = ZS.sG(name);
                    index = ZS.si(name);
                }
                else
                {
                    propertyName = name;
                    index = 0;
                }
                // The index must lie in 0..SignatureLineCount - 1. With 2 lines, index 1 passes
                // while 2 or -1 reports 1048580; with 0 lines, even the default index 0 is out of
                // range.
                if (index >= 0 ? index >= document.OpenXMLDocument.SignatureLineCount : true)
                {
                    ZS.j(1048580, "Property index out of bound");
                }
                TElOfficeOpenXMLSignatureLine signatureLine = document.OpenXMLDocument[index];
                if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAllowComments", true))
                {
                    result = ZE.LR.g().so(signatureLine.AllowComments);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAdditionalSignatureInfo", true))
                {
                    result = ZE.LR.g().so(signatureLine.AdditionalSignatureInfo);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineID", true))
                {
                    result = ZE.LR.g().so(signatureLine.ID);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineImageData", true))
                {
                    result = ZE.LR.g().so(signatureLine.ImageData);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderId", true))
                {
                    result = ZE.LR.g().so(signatureLine.SignatureProviderId);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderUrl", true))
                {
                    result = ZE.LR.g().so(signatureLine.SignatureProviderUrl);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineShowSignDate", true))
                {
                    result = ZE.LR.g().so(signatureLine.ShowSignDate);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigningInstructions", true))
                {
                    result = ZE.LR.g().so(signatureLine.SigningInstructions);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner", true))
                {
                    result = ZE.LR.g().so(signatureLine.SuggestedSigner);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner2", true))
                {
                    result = ZE.LR.g().so(signatureLine.SuggestedSigner2);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSignerEmail", true))
                {
                    result = ZE.LR.g().so(signatureLine.SuggestedSignerEmail);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigned", true))
                {
                    // Signed is derived rather than stored: a line counts as signed when its
                    // SignatureHandler is non-null.
                    result = ZE.LR.g().so(null != signatureLine.SignatureHandler);
                }
                else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureIndex", true))
                {
                    // Searches the package's signature handlers by reference for the line's
                    // handler and returns its position. The result is -1 when the line is unsigned
                    // or its handler is not found. With 3 handlers and a match at the second, the
                    // loop stops at 1.
                    int signatureIndex = -1;
                    if (null != signatureLine.SignatureHandler)
                    {
                        int last = document.OpenXMLDocument.SignatureHandlerCount - 1;
                        int i = 0;
                        if (i <= last)
                        {
                            last++;
                            do
                            {
                                // Casting both sides to object makes == a reference comparison;
                                // the indexer used is the one on the TElOfficeOpenXMLPackage view
                                // of the document.
                                if ((object)((SBOffice.TElOfficeOpenXMLPackage)document.OpenXMLDocument)[i] == (object)signatureLine.SignatureHandler)
                                {
                                    signatureIndex = i;
                                    break;
                                }
                                i++;
                            }
                            while (i != last);
                        }
                    }
                    result = ZE.LR.g().so((long)signatureIndex);
                }
                else
                {
                    // Unrecognised names, including an indexed name whose base part is unknown, go
                    // to ZS.sa with the full original name in the message.
                    ZS.sa("Unknown config property name: " + name);
                }
            }
            catch (sbx220v.Zt)
            {
                throw;
            }
            catch (Exception ex)
            {
                dyH.K(ex, 1048580, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Returns 1 for binary, 2 for OpenXML, 3 for OpenXPS and 4 for OpenDocument; a null
        /// document and any other format both give 0.
        /// </summary>
        public static int GetDocumentFormat(SBOffice.TElOfficeDocument document)
        {
            int result = default;
            if (document == null)
            {
                result = 0;
                return result;
            }
            if (TElOfficeDocumentFormat.dfBinary == document.DocumentFormat)
            {
                result = 1;
            }
            else if (TElOfficeDocumentFormat.dfOpenXML == document.DocumentFormat)
            {
                result = 2;
            }
            else if (TElOfficeDocumentFormat.dfOpenXPS == document.DocumentFormat)
            {
                result = 3;
            }
            else if (TElOfficeDocumentFormat.dfOpenDocument == document.DocumentFormat)
            {
                result = 4;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Uses the first non-null of BinaryDocument, OpenXMLDocument, OpenDocument and
        /// OpenXPSDocument, tested in that order. The first three are converted by SBOffice
        /// helpers, XPS gets the fixed text "XPS", and a null document or none of the four gives
        /// "Unknown".
        /// </summary>
        public static string GetDocumentType(SBOffice.TElOfficeDocument document)
        {
            string result = default;
            if (document == null)
            {
                result = "Unknown";
                return result;
            }
            if (document.BinaryDocument != null)
            {
                result = SBOffice.__Global.BinaryDocumentTypeToString(document.BinaryDocument.DocumentType);
            }
            else if (document.OpenXMLDocument != null)
            {
                result = SBOffice.__Global.OpenXMLDocumentTypeToString(document.OpenXMLDocument.DocumentType);
            }
            else if (document.OpenDocument != null)
            {
                result = SBOffice.__Global.OpenDocumentTypeToString(document.OpenDocument.DocumentType);
            }
            else if (document.OpenXPSDocument != null)
            {
                result = "XPS";
            }
            else
            {
                result = "Unknown";
            }
            return result;
        }
    }

    /// <summary>
    /// This class and the nine after it declare no members; each carries only a ZF attribute whose
    /// string is its class name without the Constants suffix.
    /// </summary>
    [ZF("PDFSignatureLevel")]
    public class PDFSignatureLevelConstants
    {
    }

    [ZF("PDFSignatureAllowedChange")]
    public class PDFSignatureAllowedChangeConstants
    {
    }

    [ZF("PDFWidgetImageType")]
    public class PDFWidgetImageTypeConstants
    {
    }

    [ZF("PDFWidgetBackgroundStyle")]
    public class PDFWidgetBackgroundStyleConstants
    {
    }

    [ZF("PDFWidgetPositionAnchor")]
    public class PDFWidgetPositionAnchorConstants
    {
    }

    [ZF("PDFSignatureSizeEstimationStrategy")]
    public class PDFSignatureSizeEstimationStrategyConstants
    {
    }

    [ZF("PDFEncryptionType")]
    public class PDFEncryptionTypeConstants
    {
    }

    [ZF("PDFTextObjectEncoding")]
    public class PDFTextObjectEncodingConstants
    {
    }

    [ZF("PDFEncryptionPermissions")]
    public class PDFEncryptionPermissionsConstants
    {
    }

    [ZF("PDFWidgetRenderOptions")]
    public class PDFWidgetRenderOptionsConstants
    {
    }
}
