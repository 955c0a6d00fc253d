/*
 * Two components encrypt and decrypt the document held in the inherited gfr field, and a static
 * helper class reads signature-related data. Ikv builds an encryption handler that matches
 * gfr.DocumentFormat and encryptionType, installs it on gfr and writes the encrypted result. Ikj
 * works the other way: it reads the handler already on gfr, copies its settings into fields,
 * checks the password and can prompt again through events, then writes the decrypted result. Both
 * send output to a file, a caller stream or an in-memory byte array, chosen from outputFile and
 * outputStream. Both expose extra settings by name through Dk/I, using the converter returned by
 * am(), and a nested factory creates instances. Set the password and output before calling x() or
 * E().
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.IO;

namespace talvilin {
#pragma warning disable
/// <summary>
/// Encrypting component. Settings live in protected fields that ResetDefaults fills and the
/// accessor pairs below change. x() turns them into a handler that matches the document format.
/// </summary>
[Oh("OfficeEncryptor", 4357, "")]
public class Ikv  : Ixm { 
    /// <summary>
    /// Stays null unless the constructor's owner implements IOfficeEncryptorEvents; x() checks it
    /// before firing DocumentLoaded.
    /// </summary>
    protected IOfficeEncryptorEvents component;
    /// <summary>
    /// Chosen first in x(): when Ol.h(outputFile) is false the output goes to the stream from
    /// yW.h(outputFile), even if outputStream is also set (after the both-set check).
    /// </summary>
    protected string outputFile;
    /// <summary>
    /// Used only when outputFile is not chosen. x() compares its local stream with this field
    /// before releasing, so this stream is never passed to Ol.f and stays open for the caller.
    /// </summary>
    protected Stream outputStream;
    /// <summary>
    /// Filled by x() only on the in-memory path, from the MemoryStream through yW.l.
    /// </summary>
    protected byte[] outputBytes;
    protected string password;
    /// <summary>
    /// Kept within 0..5 by x(int). 0 is compatible with every format and lets x() pick a handler
    /// from the format alone.
    /// </summary>
    protected int encryptionType;
    /// <summary>
    /// 0 means no explicit choice: x() substitutes 28679 for both OpenXML handlers and 28688 for
    /// the TElOpenOfficeEncryptionHandler.
    /// </summary>
    protected int encryptionAlgorithm;
    /// <summary>
    /// Applied only to the CryptoAPI RC4 handler, together with hardenedKeyGeneration and
    /// rc4KeyBits.
    /// </summary>
    protected bool encryptDocumentProperties;
    protected bool hardenedKeyGeneration;
    protected int rc4KeyBits;
    /// <summary>
    /// Applied only on the agile path, to both the handler and its password key encryptor. The
    /// standard OpenXML handler ignores it.
    /// </summary>
    protected int hashAlgorithm;
    protected int saltSize;
    /// <summary>
    /// Copied only to the agile password key encryptor, never to the handler itself.
    /// </summary>
    protected int spinCount;
    /// <summary>
    /// Used only for the TElOpenOfficeEncryptionHandler, together with startKeyGenerationAlgorithm.
    /// </summary>
    protected int checksumAlgorithm;
    protected int startKeyGenerationAlgorithm;
    /// <summary>
    /// Runs from the constructor and from aO(). It leaves component and outputBytes untouched, so a
    /// reset keeps the last output bytes until the next x() replaces them.
    /// </summary>
    private void ResetDefaults() { outputFile = ""; outputStream = null; encryptionType = 0; encryptionAlgorithm = 0; password = ""; encryptDocumentProperties = true; this.hardenedKeyGeneration = true; rc4KeyBits = 128; saltSize = 16; spinCount = 100000; hashAlgorithm = 28932; checksumAlgorithm = 28932; startKeyGenerationAlgorithm = 28932; }
    /// <summary>
    /// Pairs types 1 and 2 with DocumentFormat 1, types 3 and 4 with 2, and type 5 with 4. Type 0
    /// falls to the default branch and is accepted for any format. Example: type 3 on a format-1
    /// document returns false, so x() calls Ol.C before any handler is built. A format-3 document
    /// passes only with type 0 and then reaches the "Unsupported document format" branch in x().
    /// </summary>
    protected bool IsEncryptionTypeCompatible() { switch (encryptionType) { case 1: case 2: {
        return ((int) gfr.DocumentFormat) == 1;
    }
 case 3: case 4: {
        return ((int) gfr.DocumentFormat) == 2;
    }
 case 5: {
        return ((int) gfr.DocumentFormat) == 4;
    }
 default: {
        return true;
    }
 } }
    public string f() { return outputFile; }
    public void B(string value) { outputFile = value; }
    public Stream A() { return outputStream; }
    public void n(Stream value) { outputStream = value; }
    /// <summary>
    /// Returns what x() left. After a file or stream run this is the value x() took from Ol.V() at
    /// its start.
    /// </summary>
    public byte[] M() { return outputBytes; }
    public string h() { return password; }
    /// <summary>
    /// Read once per x() call when the handler is built. Changing it afterwards has no effect on a
    /// handler already installed.
    /// </summary>
    public void l(string value) { password = value; }
    public int W() { return encryptionType; }
    /// <summary>
    /// Out-of-range input falls back to 0 instead of failing: x(7) and x(-1) both store 0, while
    /// x(5) stores 5.
    /// </summary>
    public void x(int value) { if (value < 0 ? false : value <= 5)  encryptionType = value; else encryptionType = 0; }
    /// <summary>
    /// Returns the text "Default" for 0. Any other code is passed to IIh.BA for its text.
    /// </summary>
    public string g() { if (encryptionAlgorithm != 0) return IIh.BA(encryptionAlgorithm);
        else return "Default"; }
    /// <summary>
    /// Null, empty, or "default" in any letter case stores 0. Any other text is stored as whatever
    /// IIh.BO returns for it.
    /// </summary>
    public void j(string value) { string s = value; int len = 0;
        if (!((object) value == null)) len = s.Length;
        if (len == 0 ? true : SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0) encryptionAlgorithm = 0; else encryptionAlgorithm = IIh.BO(value); }
    /// <summary>
    /// When Ol.h(value) is true the field returns to 28932, the same value ResetDefaults uses. If
    /// IIh.Bj throws, the assignment is skipped, so the field keeps its earlier value and Ol.C
    /// receives code 1048580.
    /// </summary>
    public void h(string value) { try { if (Ol.h(value))
            hashAlgorithm = 28932; else hashAlgorithm = IIh.Bj(value); }
        catch (Exception ) { Ol.C(1048580, "Unsupported hash algorithm"); } }
    /// <summary>
    /// Looks up named settings and converts them to text through am(). The three algorithm codes go
    /// through IIh.BX first, and integers are widened to long. Unmatched names fall through to
    /// base.Dk.
    /// </summary>
    protected override string Dk(string name) { if (Ol.E(name, "EncryptDocumentProperties")) return am().aX(encryptDocumentProperties);
        else if (Ol.E(name, "HardenedKeyGeneration")) return am().aX(hardenedKeyGeneration);
        else if (Ol.E(name, "RC4KeyBits")) return am().aX((long) rc4KeyBits);
        else if (Ol.E(name, "HashAlgorithm")) return am().aX(IIh.BX(hashAlgorithm));
        else if (Ol.E(name, "SaltSize")) return am().aX((long) saltSize);
        else if (Ol.E(name, "SpinCount")) return am().aX((long) spinCount);
        else if (Ol.E(name, "ChecksumAlgorithm")) return am().aX(IIh.BX(checksumAlgorithm));
        else if (Ol.E(name, "StartKeyGenerationAlgorithm")) return am().aX(IIh.BX(startKeyGenerationAlgorithm));
        else return base.Dk(name);
    }
    /// <summary>
    /// Counterpart of Dk. HashAlgorithm goes through h(string) and so gets its exception handling,
    /// while ChecksumAlgorithm and StartKeyGenerationAlgorithm call IIh.Bj directly. The integer
    /// settings store am().aF's result as given.
    /// </summary>
    protected override void I(string name, string value) { Ikv self = this; if (Ol.E(name, "EncryptDocumentProperties")) encryptDocumentProperties = am().aw(value);
        else if (Ol.E(name, "HardenedKeyGeneration")) hardenedKeyGeneration = am().aw(value);
        else if (Ol.E(name, "RC4KeyBits")) rc4KeyBits = am().aF(value);
        else if (Ol.E(name, "HashAlgorithm")) self.h(am().aJ(value));
        else if (Ol.E(name, "SaltSize")) saltSize = am().aF(value);
        else if (Ol.E(name, "SpinCount")) spinCount = am().aF(value);
        else if (Ol.E(name, "ChecksumAlgorithm")) checksumAlgorithm = IIh.Bj(am().aJ(value));
        else if (Ol.E(name, "StartKeyGenerationAlgorithm")) startKeyGenerationAlgorithm = IIh.Bj(am().aJ(value));
        else base.I(name, value); }
    /// <summary>
    /// The base reset runs first, then the local defaults, so the fields end up with the same
    /// values as after construction.
    /// </summary>
    protected override void aO() { Ikv self = this; base.aO(); self.ResetDefaults(); }
    /// <summary>
    /// component is set only when the owner is an IOfficeEncryptorEvents, so with any other owner no notifications
    /// fire.
    /// </summary>
    public Ikv (object owner, object context) : base(owner, context) { Ikv self = this; if (owner is IOfficeEncryptorEvents)
            component = (IOfficeEncryptorEvents) (owner); self.ResetDefaults(); INZ.pN().Lz(); }
    public override void  av() { base.av(); }
    /// <summary>
    /// Encryption run. It checks the output choice, clears outputBytes, validates the document,
    /// builds exactly one handler per supported format, installs it as gfr.EncryptionHandler and
    /// writes through EncryptTo. The outer finally calls ((Ixm)self).h() and passes every handler
    /// local to Ol.f, whether or not the write succeeded.
    /// </summary>
    [Ov("Encrypt")]
    public void x() { Ikv self = this; if (!(Ol.h(outputFile)) ? !((object) (outputStream) == null) : false)
            Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
        // All five handler locals start at their default and at most one is assigned per call.
        // They are declared before the try so that the finally can reach each of them.
        SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler rc4Handler = default(SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler);
        SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = default(SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler);
        SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler standardHandler = default(SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler);
        SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler agileHandler = default(SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler);
        SBOfficeSecurity.TElOpenOfficeEncryptionHandler openOfficeHandler = default(SBOfficeSecurity.TElOpenOfficeEncryptionHandler);
        // Replaced at the start, so bytes from an earlier in-memory run do not survive into a
        // later file or stream run.
        outputBytes = Ol.V();
        // Called before the try, so if it throws, the finally (and its ((Ixm)self).h() call) does
        // not run.
        self.B();
        // This stage call happens before the handler is chosen. The BeforeEncrypt call further
        // down happens after the handler is installed on gfr.
        try { self.M(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", gfr);
            if (component != null)
                component.FireNotification("DocumentLoaded", "");
            // The checks run in a fixed order, each with its own code for Ol.C: already encrypted,
            // not encryptable, then a type that does not fit the format.
            if (gfr.IsEncrypted)
                Ol.C(24117253, "The document is already encrypted");
            if (!(gfr.Encryptable))
                Ol.C(24117254, "The document cannot be encrypted");
            if (!(self.IsEncryptionTypeCompatible()))
                Ol.C(1048578, "Selected encryption type cannot be used with the document format");
            // For DocumentFormat 1, type 1 selects the plain RC4 handler, which receives only the
            // password. Any other type, including 0, selects the CryptoAPI handler, which also
            // receives the key length and the two boolean options.
            if (((int) gfr.DocumentFormat) == 1) {
                if (encryptionType == 1) {
                    rc4Handler = new SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler(null);
                    rc4Handler.Password = password;
                    gfr.EncryptionHandler = rc4Handler;
                }
                else {
                    cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler(null);
                    cryptoApiHandler.KeyLength = rc4KeyBits;
                    cryptoApiHandler.EncryptDocumentProperties = encryptDocumentProperties;
                    cryptoApiHandler.HardenedKeyGeneration = hardenedKeyGeneration;
                    cryptoApiHandler.Password = password;
                    gfr.EncryptionHandler = cryptoApiHandler;
                }
            }
            else  if (((int) gfr.DocumentFormat) == 2) {
                // Type 4 selects the agile handler. Any other type, including 0 and 3, selects the
                // standard OpenXML handler.
                if (encryptionType == 4) {
                    agileHandler = new SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler(null);
                    if (encryptionAlgorithm == 0)
                        agileHandler.CipherAlgorithm = 28679;
                    else agileHandler.CipherAlgorithm = encryptionAlgorithm;
                    agileHandler.HashAlgorithm = hashAlgorithm;
                    agileHandler.SaltSize = saltSize;
                    // The password is registered as a key encryptor. The returned index picks that
                    // entry back out, and the entry is cast with as before its hash, spin count
                    // and salt settings are set.
                    int encryptorIndex = agileHandler.AddPasswordKeyEncryptor(password);
                    SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor encryptor = agileHandler[encryptorIndex] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
                    encryptor.CipherAlgorithm = agileHandler.CipherAlgorithm;
                    encryptor.HashAlgorithm = hashAlgorithm;
                    encryptor.SpinCount = spinCount;
                    encryptor.SaltSize = saltSize;
                    gfr.EncryptionHandler = agileHandler;
                }
                else {
                    // The standard handler gets only an algorithm and the password. hashAlgorithm,
                    // saltSize and spinCount have no effect on this path.
                    standardHandler = new SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler(null);
                    if (encryptionAlgorithm == 0)
                        standardHandler.EncryptionAlgorithm = 28679;
                    else standardHandler.EncryptionAlgorithm = encryptionAlgorithm;
                    standardHandler.Password = password;
                    gfr.EncryptionHandler = standardHandler;
                }
            }
            else  if (((int) gfr.DocumentFormat) == 4) {
                // Here 0 maps to 28688 rather than 28679. The checksum and start-key codes are
                // passed exactly as stored.
                openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeEncryptionHandler(null);
                if (encryptionAlgorithm == 0)
                    openOfficeHandler.EncryptionAlgorithm = 28688;
                else openOfficeHandler.EncryptionAlgorithm = encryptionAlgorithm;
                openOfficeHandler.ChecksumAlgorithm = checksumAlgorithm;
                openOfficeHandler.StartKeyGenerationAlgorithm = startKeyGenerationAlgorithm;
                openOfficeHandler.Password = password;
                gfr.EncryptionHandler = openOfficeHandler;
            }
            else Ol.C(24117250, "Unsupported document format");
            {
                // Any exception from the stage call or the write is passed to yW.Ot(ex).
                try {
                    self.M(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", gfr);
                    // Output priority: the file when Ol.h(outputFile) is false, otherwise memory
                    // when outputStream is null, otherwise the caller's stream.
                    if (!(Ol.h(outputFile))) {
                        Stream stream = default(Stream);
                        // The stream from yW.h is passed to Ol.f in the finally even when
                        // EncryptTo throws.
                        stream = yW.h(outputFile);
                        try { gfr.EncryptTo(stream); }
                        finally { object obj = stream; Ol.f(ref obj); stream = (Stream) (obj); } }
                    else if ((object) (outputStream) == null) {
                             Stream stream = default(Stream);
                             // yW.l reads the bytes out before the finally hands the MemoryStream
                             // to Ol.f. That order is required because the stream is released
                             // afterwards.
                             stream = new MemoryStream();
                             try { gfr.EncryptTo(stream);
                                 outputBytes = yW.l(stream); }
                             finally { object obj = stream; Ol.f(ref obj); stream = (Stream) (obj); } }
                         else {
                             Stream stream = default(Stream);
                             // The finally condition compares the local with outputStream. Because
                             // they are the same object here, Ol.f is skipped and the caller's
                             // stream is left open.
                             stream = outputStream;
                             try { gfr.EncryptTo(stream); }
                             finally { if (!(stream == null) ? !((object) (stream) == (object) (outputStream)) : false) { object obj = stream; Ol.f(ref obj); stream = (Stream) (obj); } } } }
                catch (Exception ex) { yW.Ot(ex); } } }
        finally { ((Ixm) (self)).h(); { object obj = rc4Handler; Ol.f(ref obj); rc4Handler = (SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler) (obj); } { object obj = cryptoApiHandler; Ol.f(ref obj); cryptoApiHandler = (SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler) (obj); } { object obj = standardHandler; Ol.f(ref obj); standardHandler = (SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler) (obj); } { object obj = agileHandler; Ol.f(ref obj); agileHandler = (SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler) (obj); } { object obj = openOfficeHandler; Ol.f(ref obj); openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeEncryptionHandler) (obj); } } }
    /// <summary>
    /// Both accessors go through W() and x(int), so a value set through H is clamped the same way:
    /// H = 9 stores 0.
    /// </summary>
    [OE("OfficeEncryptionType")]
    public int H { get { Ikv self = this; return self.W(); }
        set { Ikv self = this; self.x(value); } }
    public override Of.BM am() { return hz.Instance; }
    /// <summary>
    /// Factory for Ikv. The static constructor creates Instance once, az reports the Ikv type, and
    /// y builds a new component from owner and context.
    /// </summary>
    public class hz  : Ixm.hy { internal static readonly Ikv.hz Instance;
        public hz () { }
        public override System.Type az() { return typeof(Ikv); }
        static hz () { Instance = new Ikv.hz(); }
        public override object y(object owner, object context) { return new Ikv(owner, context); } }
}
}

namespace talvilin {
#pragma warning disable
/// <summary>
/// Decrypting component. Unlike Ikv, its settings fields are outputs: E() fills them from the
/// handler found on the document.
/// </summary>
[Oh("OfficeDecryptor", 4358, "")]
public class Ikj  : Ixm { 
    /// <summary>
    /// Drives both DocumentLoaded and the password prompts in RequestNewPassword.
    /// </summary>
    protected IOfficeDecryptorEvents component;
    protected string outputFile;
    protected Stream outputStream;
    protected byte[] outputBytes;
    protected string password;
    /// <summary>
    /// Set by E() to 1..5 from the handler class it detects. There is no setter; it is read through
    /// A() and O.
    /// </summary>
    protected int encryptionType;
    /// <summary>
    /// Set to 28673 for both binary RC4 handler classes and copied from the handler for the other
    /// three.
    /// </summary>
    protected int encryptionAlgorithm;
    protected bool encryptDocumentProperties;
    protected bool hardenedKeyGeneration;
    /// <summary>
    /// This and the settings below are updated only on the branch that reads them. Fields for other
    /// types keep their defaults or the values from an earlier E() call.
    /// </summary>
    protected int rc4KeyBits;
    protected int hashAlgorithm;
    protected int saltSize;
    protected int spinCount;
    protected int checksumAlgorithm;
    protected int startKeyGenerationAlgorithm;
    /// <summary>
    /// Same defaults as Ikv's ResetDefaults. They are what Dk reports before any E() call.
    /// </summary>
    private void ResetDefaults() { outputFile = ""; outputStream = null; encryptionType = 0; encryptionAlgorithm = 0; password = ""; encryptDocumentProperties = true; hardenedKeyGeneration = true; rc4KeyBits = 128; saltSize = 16; spinCount = 100000; hashAlgorithm = 28932; checksumAlgorithm = 28932; startKeyGenerationAlgorithm = 28932; }
    /// <summary>
    /// Returns the cancel flag for the retry loops in E(); true ends the loop on the next invalid
    /// check.
    /// </summary>
    protected bool RequestNewPassword() { bool result;
        // With no event sink there is nobody to ask, so the result is true and the loop stops
        // after one more check of the unchanged password.
        if (component == null) {
            result = true;
            return result;
        }
        // The one-element array from Ol.Ia(true) is handed to the event so a handler can change
        // it. Ol.IC of the array is what gets returned.
        bool[] cancel = Ol.Ia(true);
        component.FireDecryptionPasswordNeeded(cancel);
        return Ol.IC(cancel); }
    public string C() { return outputFile; }
    public void W(string value) { outputFile = value; }
    public Stream i() { return outputStream; }
    public void x(Stream value) { outputStream = value; }
    /// <summary>
    /// Returns the bytes only after an in-memory E() run. After a file or stream run it holds the
    /// value taken from Ol.V() at the start of E().
    /// </summary>
    public byte[] h() { return outputBytes; }
    public string q() { return password; }
    public void g(string value) { password = value; }
    public int A() { return encryptionType; }
    /// <summary>
    /// Returns an empty string for 0, whereas Ikv.g returns "Default".
    /// </summary>
    public string T() { if (encryptionAlgorithm != 0) return IIh.BA(encryptionAlgorithm);
        else return ""; }
    /// <summary>
    /// Reports the settings detected by the last E() call, or the ResetDefaults values, using the
    /// same text conversions as Ikv.Dk.
    /// </summary>
    protected override string Dk(string name) { if (SBStrUtils.__Global.StringEquals(name, "EncryptDocumentProperties", true)) return am().aX(encryptDocumentProperties);
        else if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true)) return am().aX(hardenedKeyGeneration);
        else if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true)) return am().aX((long) rc4KeyBits);
        else if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true)) return am().aX(IIh.BX(hashAlgorithm));
        else if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true)) return am().aX((long) saltSize);
        else if (SBStrUtils.__Global.StringEquals(name, "SpinCount", true)) return am().aX((long) spinCount);
        else if (SBStrUtils.__Global.StringEquals(name, "ChecksumAlgorithm", true)) return am().aX(IIh.BX(checksumAlgorithm));
        else if (SBStrUtils.__Global.StringEquals(name, "StartKeyGenerationAlgorithm", true)) return am().aX(IIh.BX(startKeyGenerationAlgorithm));
        else return base.Dk(name); }
    /// <summary>
    /// Adds no names of its own. Everything goes to base.I.
    /// </summary>
    protected override void I(string name, string value) { base.I(name, value); }
    /// <summary>
    /// The base reset runs first, then the local defaults.
    /// </summary>
    protected override void aO() { Ikj self = this; base.aO(); self.ResetDefaults(); }
    /// <summary>
    /// component is set only when the owner is an IOfficeDecryptorEvents. With any other owner a wrong password fails
    /// without a prompt.
    /// </summary>
    public Ikj (object owner, object context) : base(owner, context) { Ikj self = this; if (owner is IOfficeDecryptorEvents)
            component = (IOfficeDecryptorEvents) (owner); self.ResetDefaults(); INZ.pN().Lz(); }
    public override void  av() { base.av(); }
    /// <summary>
    /// Decryption run. It opens and validates the document, identifies the handler class on gfr,
    /// copies its settings into fields and confirms the password (with prompting), then writes
    /// through DecryptTo to the chosen output. The finally calls ((Ixm)self).h().
    /// </summary>
    [Ov("Decrypt")]
    public void E() { Ikj self = this; if (!(Ol.h(outputFile)) ? !((object) (outputStream) == null) : false)
            Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
        // Replaced at the start so that only an in-memory run leaves bytes in outputBytes.
        outputBytes = Ol.V();
        // Called before the try, so the finally does not run if it throws.
        self.B();
        try { self.M(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", gfr);
            if (component != null)
                component.FireNotification("DocumentLoaded", "");
            // Two checks in order, each with its own Ol.C code: the document must be encrypted,
            // and its handler must pass yW.Oi.
            if (!(gfr.IsEncrypted))
                Ol.C(24117255, "The document is not encrypted");
            if (!yW.Oi(gfr.EncryptionHandler))
                Ol.C(24117256, "Unsupported encryption type");
            // Binary RC4: type 1, fixed code 28673. Validation follows the same pattern as the
            // CryptoAPI, standard and OpenOffice-class branches.
            if (gfr.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler) {
                SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler rc4Handler = gfr.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler;
                encryptionAlgorithm = 28673;
                encryptionType = 1;
                bool valid = default(bool);
                // A null or empty password skips the first check and leaves valid false, so the
                // loop prompts before the handler ever sees a password.
                string initialPassword = password;
                int initialLength = 0;
                if (!((object) initialPassword == null))
                    initialLength = initialPassword.Length;
                if (initialLength > 0) {
                    rc4Handler.Password = password;
                    valid = rc4Handler.IsPasswordValid();
                }
                else valid = false;
                // Each pass asks for a new password and re-reads the password field. A non-empty
                // value is retried; an empty one leaves valid as it was. Example: the event stores
                // a correct password and returns false, the retry succeeds and the loop breaks. If
                // the event returns false without changing anything, the loop prompts again.
                while (true) {
                    if (valid)
                        break;
                    bool cancel = default(bool);
                    cancel = self.RequestNewPassword();
                    string currentPassword = password;
                    int currentLength = 0;
                    if (!((object) currentPassword == null))
                        currentLength = currentPassword.Length;
                    if (currentLength > 0) {
                        rc4Handler.Password = password;
                        valid = rc4Handler.IsPasswordValid();
                    }
                    // Reaches Ol.C only when the check still fails and RequestNewPassword returned
                    // true.
                    if (!(valid) ? cancel : false)
                        Ol.C(24117257, "Invalid password");
                }
            }
            else if (gfr.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler) {
                     // CryptoAPI RC4: type 2. Key length and both boolean options are copied
                     // before the password loop, so Dk reports them even when the password is
                     // rejected.
                     SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = gfr.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler;
                     encryptionAlgorithm = 28673;
                     encryptionType = 2;
                     rc4KeyBits = cryptoApiHandler.KeyLength;
                     encryptDocumentProperties = cryptoApiHandler.EncryptDocumentProperties;
                     hardenedKeyGeneration = cryptoApiHandler.HardenedKeyGeneration;
                     bool valid = default(bool);
                     string initialPassword = password;
                     int initialLength = 0;
                     if (!((object) initialPassword == null))
                         initialLength = initialPassword.Length;
                     if (initialLength > 0) {
                         cryptoApiHandler.Password = password;
                         valid = cryptoApiHandler.IsPasswordValid();
                     }
                     else valid = false;
                     while (true) {
                         if (valid)
                             break;
                         bool cancel = default(bool);
                         cancel = self.RequestNewPassword();
                         string currentPassword = password;
                         int currentLength = 0;
                         if (!((object) currentPassword == null))
                             currentLength = currentPassword.Length;
                         if (currentLength > 0) {
                             cryptoApiHandler.Password = password;
                             valid = cryptoApiHandler.IsPasswordValid();
                         }
                         if (!(valid) ? cancel : false)
                             Ol.C(24117257, "Invalid password");
                     } }
            else if (gfr.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler) {
                     // Standard OpenXML: type 3. The algorithm comes from the handler; the hash,
                     // salt and spin fields are left as they were.
                     SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler standardHandler = gfr.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler;
                     encryptionAlgorithm = standardHandler.EncryptionAlgorithm;
                     encryptionType = 3;
                     bool valid = default(bool);
                     string initialPassword = password;
                     int initialLength = 0;
                     if (!((object) initialPassword == null))
                         initialLength = initialPassword.Length;
                     if (initialLength > 0) {
                         standardHandler.Password = password;
                         valid = standardHandler.IsPasswordValid();
                     }
                     else valid = false;
                     while (true) {
                         if (valid)
                             break;
                         bool cancel = default(bool);
                         cancel = self.RequestNewPassword();
                         string currentPassword = password;
                         int currentLength = 0;
                         if (!((object) currentPassword == null))
                             currentLength = currentPassword.Length;
                         if (currentLength > 0) {
                             standardHandler.Password = password;
                             valid = standardHandler.IsPasswordValid();
                         }
                         if (!(valid) ? cancel : false)
                             Ol.C(24117257, "Invalid password");
                     } }
                 else  if (gfr.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler) {
                           // Agile: type 4. Cipher, hash and salt are copied from the handler. The
                           // password is tested against its key encryptors through
                           // TryAgilePassword instead of through handler.Password.
                           SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler agileHandler = gfr.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler;
                           encryptionAlgorithm = agileHandler.CipherAlgorithm;
                           encryptionType = 4;
                           hashAlgorithm = agileHandler.HashAlgorithm;
                           saltSize = agileHandler.SaltSize;
                           bool valid = default(bool);
                           valid = self.TryAgilePassword(agileHandler);
                           while (true) {
                               if (valid)
                                   break;
                               bool cancel = default(bool);
                               cancel = self.RequestNewPassword();
                               valid = self.TryAgilePassword(agileHandler);
                               // Same stop rule as the other branches: still invalid and
                               // RequestNewPassword returned true.
                               if (!(valid) ? cancel : false)
                                   Ol.C(24117257, "Invalid password");
                           } }
                      else  if (gfr.EncryptionHandler is SBOfficeSecurity.TElOpenOfficeEncryptionHandler) {
                                // OpenOffice-class handler: type 5, with the checksum and
                                // start-key codes copied from the handler.
                                SBOfficeSecurity.TElOpenOfficeEncryptionHandler openOfficeHandler = gfr.EncryptionHandler as SBOfficeSecurity.TElOpenOfficeEncryptionHandler;
                                encryptionAlgorithm = openOfficeHandler.EncryptionAlgorithm;
                                encryptionType = 5;
                                checksumAlgorithm = openOfficeHandler.ChecksumAlgorithm;
                                startKeyGenerationAlgorithm = openOfficeHandler.StartKeyGenerationAlgorithm;
                                bool valid = default(bool);
                                string initialPassword = password;
                                int initialLength = 0;
                                if (!((object) initialPassword == null))
                                    initialLength = initialPassword.Length;
                                if (initialLength > 0) {
                                    openOfficeHandler.Password = password;
                                    valid = openOfficeHandler.IsPasswordValid();
                                }
                                else valid = false;
                                while (true) {
                                    if (valid)
                                        break;
                                    bool cancel = default(bool);
                                    cancel = self.RequestNewPassword();
                                    string currentPassword = password;
                                    int currentLength = 0;
                                    if (!((object) currentPassword == null))
                                        currentLength = currentPassword.Length;
                                    if (currentLength > 0) {
                                        openOfficeHandler.Password = password;
                                        valid = openOfficeHandler.IsPasswordValid();
                                    }
                                    if (!(valid) ? cancel : false)
                                        Ol.C(24117257, "Invalid password");
                                } }
                            else Ol.C(24117256, "Unsupported encryption type");
            {
                // Same output selection and stream ownership as in Ikv.x, with DecryptTo in place
                // of EncryptTo. Exceptions go to yW.Ot(ex).
                try {
                    self.M(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", gfr);
                    if (!(Ol.h(outputFile))) {
                        Stream stream = default(Stream);
                        stream = yW.h(outputFile);
                        try { gfr.DecryptTo(stream); }
                        finally { object obj = stream; Ol.f(ref obj); stream = (Stream) (obj); } }
                    else if ((object) (outputStream) == null) {
                             Stream stream = default(Stream);
                             stream = new MemoryStream();
                             try { gfr.DecryptTo(stream);
                                 // Bytes are read out before the finally hands the MemoryStream to
                                 // Ol.f.
                                 outputBytes = yW.l(stream); }
                             finally { object obj = stream; Ol.f(ref obj); stream = (Stream) (obj); } }
                         else {
                             Stream stream = default(Stream);
                             stream = outputStream;
                             // The finally skips Ol.f because the local equals outputStream, so
                             // the caller's stream stays open.
                             try { gfr.DecryptTo(stream); }
                             finally { if (!(stream == null) ? !((object) (stream) == (object) (outputStream)) : false) { object obj = stream; Ol.f(ref obj); stream = (Stream) (obj); } } } }
                catch (Exception ex) { yW.Ot(ex); } } }
        finally { ((Ixm) (self)).h(); } }
    /// <summary>
    /// Read-only. It reports the type detected by the last E() call, or 0 before any run.
    /// </summary>
    [OE("OfficeEncryptionType")]
    public int O { get { Ikj self = this; return self.A(); } }
    /// <summary>
    /// Returns the single shared tO instance, used by Dk for conversions.
    /// </summary>
    public override Of.BM am() { return tO.Instance; }
    /// <summary>
    /// Returns false at once for a null or empty password, without touching any encryptor.
    /// Otherwise it tries each entry that is a TElOfficeOpenXMLPasswordKeyEncryptor and returns
    /// true on the first one that accepts the password. Entries of other types are skipped.
    /// </summary>
    private bool TryAgilePassword(SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler handler) { bool result = false;
        string currentPassword = password;
        int length = 0;
        if (!((object) currentPassword == null))
            length = currentPassword.Length;
        if (length <= 0)
            return result;
        // The loop form: last starts at count minus 1, the guard skips the loop when count is 0
        // (last is -1), and last++ turns it into the end bound. Example: count 2 gives last 1,
        // then 2, and indexes 0 and 1 are visited.
        int last = handler.KeyEncryptorCount - 1;
        int index = 0;
        if (index <= last) {
            last++;
            do {
                if (handler[index] is SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor) {
                    SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor encryptor = handler[index] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
                    // Copied before the check, so spinCount ends as the value of the accepting
                    // encryptor. On failure it holds the value of the last password encryptor
                    // tried.
                    spinCount = encryptor.SpinCount;
                    encryptor.Password = password;
                    if (encryptor.IsPasswordValid()) {
                        result = true;
                        return result;
                    }
                }
                index++;
            } while (index != last);
        }
        return result; }
    /// <summary>
    /// Factory for Ikj. Instance is created once in the static constructor, and y builds a new Ikj
    /// from owner and context.
    /// </summary>
    public class tO  : Ixm.hy { internal static readonly Ikj.tO Instance;
        public tO () { }
        public override System.Type az() { return typeof(Ikj); }
        static tO () { Instance = new Ikj.tO(); }
        public override object y(object owner, object context) { return new Ikj(owner, context); } }
}
}

namespace talvilin {
#pragma warning disable
    /// <summary>
    /// Static helpers: six mappers from library validation-status enums to small integer codes, a
    /// by-name reader for signature-line properties, a format-number mapper and a document-type
    /// text lookup.
    /// </summary>
    internal sealed class Ikx  { 
        /// <summary>
        /// Status 1 gives 0; 2, 3, 5, 6 and 7 give 2; 4 gives 3; any other value, including 0,
        /// gives 4. Example: 6 returns 2.
        /// </summary>
        public static int f(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus status) { switch (((int) status)) { case 1: {
            return 0;
        }
 case 2: case 3: case 5: case 6: case 7: {
            return 2;
        }
 case 4: {
            return 3;
        }
 default: {
            return 4;
        }
 } }
        /// <summary>
        /// Same table as f, applied to the binary signature status.
        /// </summary>
        public static int T(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus status) { switch (((int) status)) { case 1: {
            return 0;
        }
 case 2: case 3: case 5: case 6: case 7: {
            return 2;
        }
 case 4: {
            return 3;
        }
 default: {
            return 4;
        }
 } }
        /// <summary>
        /// Narrower than f: only 2, 3 and 5 give 2, so 6 and 7 fall to 4.
        /// </summary>
        public static int Y(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus status) { switch (((int) status)) { case 1: {
            return 0;
        }
 case 2: case 3: case 5: {
            return 2;
        }
 case 4: {
            return 3;
        }
 default: {
            return 4;
        }
 } }
        /// <summary>
        /// Has no result 3: statuses 2 through 5 give 2, and everything other than 1 outside that
        /// range gives 4.
        /// </summary>
        public static int s(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus status) { switch (((int) status)) { case 1: {
            return 0;
        }
 case 2: case 3: case 4: case 5: {
            return 2;
        }
 default: {
            return 4;
        }
 } }
        /// <summary>
        /// Case 5 returns the same 4 as the default branch, so only 1 and 2..4 produce other codes.
        /// </summary>
        public static int q(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus status) { switch (((int) status)) { case 1: {
            return 0;
        }
 case 2: case 3: case 4: {
            return 2;
        }
 case 5: {
            return 4;
        }
 default: {
            return 4;
        }
 } }
        /// <summary>
        /// Status 1 gives 0, 2..4 give 2, all others give 4.
        /// </summary>
        public static int C(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus status) { switch (((int) status)) { case 1: {
            return 0;
        }
 case 2: case 3: case 4: {
            return 2;
        }
 default: {
            return 4;
        }
 } }
        /// <summary>
        /// SignatureLineCount is handled before anything else and yields 0 when the document or its
        /// OpenXML part fails yW.Oi. Every other name needs that OpenXML part, otherwise the
        /// converted empty text is returned. Names for which Ol.Z is true are split by Ol.g and
        /// Ol.s into a property name and an index; other names use index 0.
        /// </summary>
        public static string B(SBOffice.TElOfficeDocument document, string name) { string result = default(string);
            try { if (SBStrUtils.__Global.StringEquals(name, "SignatureLineCount", true)) {
                // The condition is true when yW.Oi(document) is false or when
                // yW.Oi(document.OpenXMLDocument) is false.
                if (yW.Oi(document) ? !yW.Oi(document.OpenXMLDocument) : true)
                    result = Of.BM.P().aX(0L);
                else result = Of.BM.P().aX(((long) document.OpenXMLDocument.SignatureLineCount));
                return result; }
            if (yW.Oi(document) ? !yW.Oi(document.OpenXMLDocument) : true) {
                result = Of.BM.P().aX("");
                return result; }
            string propertyName;
            int index;
            if (Ol.Z(name)) {
                propertyName = Ol.g(name);
                index = Ol.s(name);
            }
            else {
                propertyName = name;
                index = 0;
            }
            // Rejects negative indexes and indexes at or past the line count. Example: a plain
            // name on a document with 0 lines uses index 0 and is rejected.
            if (index >= 0 ? index >= document.OpenXMLDocument.SignatureLineCount : true)
                Ol.C(1048580, "Property index out of bound");
            SBOffice.TElOfficeOpenXMLSignatureLine line = document.OpenXMLDocument[index];
            if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAllowComments", true))
                result = Of.BM.P().aX(line.AllowComments);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAdditionalSignatureInfo", true))
                result = Of.BM.P().aX(line.AdditionalSignatureInfo);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineID", true))
                result = Of.BM.P().aX(line.ID);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineImageData", true))
                result = Of.BM.P().aX(line.ImageData);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderId", true))
                result = Of.BM.P().aX(line.SignatureProviderId);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderUrl", true))
                result = Of.BM.P().aX(line.SignatureProviderUrl);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineShowSignDate", true))
                result = Of.BM.P().aX(line.ShowSignDate);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigningInstructions", true))
                result = Of.BM.P().aX(line.SigningInstructions);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner", true))
                result = Of.BM.P().aX(line.SuggestedSigner);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner2", true))
                result = Of.BM.P().aX(line.SuggestedSigner2);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSignerEmail", true))
                result = Of.BM.P().aX(line.SuggestedSignerEmail);
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigned", true))
                result = Of.BM.P().aX(yW.Oi(line.SignatureHandler));
            else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureIndex", true)) {
                     // Stays -1 when the line's handler fails yW.Oi or matches no entry by
                     // reference. Otherwise it is the first matching handler position.
                     int signatureIndex = -1;
                     if (yW.Oi(line.SignatureHandler)) {
                         // Same bound pattern as TryAgilePassword: the loop is skipped when
                         // SignatureHandlerCount is 0, and otherwise runs over indexes 0 through
                         // count minus 1.
                         int last = document.OpenXMLDocument.SignatureHandlerCount - 1;
                         int handlerIndex = 0;
                         if (handlerIndex <= last) {
                             last++;
                             do {
                                 if ((object) ((SBOffice.TElOfficeOpenXMLPackage) document.OpenXMLDocument)[handlerIndex] == (object) line.SignatureHandler) {
                                     signatureIndex = handlerIndex;
                                     break;
                                 }
                                 handlerIndex++;
                             } while (handlerIndex != last);
                         }
                     }
                     result = Of.BM.P().aX(((long) signatureIndex));
                 }
                 else Ol.j(("Unknown config property name: " + name)); }
            catch (Os ) { throw; }
            catch (Exception ex) { yW.O(ex, 1048580, "Invalid value"); }
            // Exceptions of type Os are rethrown as they are. Any other exception goes to yW.O
            // with code 1048580.
            return result; }
        /// <summary>
        /// Returns 0 when yW.Oi(document) is false. Formats 1 through 4 pass through with the same
        /// number, and any other value becomes 0.
        /// </summary>
        public static int A(SBOffice.TElOfficeDocument document) { int result;
            if (!(yW.Oi(document))) {
                result = 0;
                return result;
            }
            if (((int) document.DocumentFormat) == 1)
                result = 1;
            else if (((int) document.DocumentFormat) == 2)
                result = 2;
            else if (((int) document.DocumentFormat) == 3)
                result = 3;
            else if (((int) document.DocumentFormat) == 4)
                result = 4;
            else result = 0;
            return result; }
        /// <summary>
        /// Checks the parts in a fixed order (binary, OpenXML, OpenDocument, then XPS) and uses the
        /// first that passes yW.Oi. "Unknown" covers both a missing document and a document with
        /// none of these parts.
        /// </summary>
        public static string U(SBOffice.TElOfficeDocument document) { string result;
            if (!(yW.Oi(document))) {
                result = (string) ("Unknown");
                return result;
            }
            if (yW.Oi(document.BinaryDocument))
                result = SBOffice.__Global.BinaryDocumentTypeToString(document.BinaryDocument.DocumentType);
            else if (yW.Oi(document.OpenXMLDocument))
                result = SBOffice.__Global.OpenXMLDocumentTypeToString(document.OpenXMLDocument.DocumentType);
            else if (yW.Oi(document.OpenDocument))
                result = SBOffice.__Global.OpenDocumentTypeToString(document.OpenDocument.DocumentType);
            else if (yW.Oi(document.OpenXPSDocument))
                result = "XPS";
            else result = "Unknown";
            return result; }
        public Ikx () { } }
}

namespace talvilin {
#pragma warning disable
/// <summary>
/// Empty class. It carries only its Ok attribute.
/// </summary>
[Ok("ASiCSignatureType")]
public class Ikk  {  public Ikk ()  { } }
}

namespace talvilin {
#pragma warning disable
/// <summary>
/// Empty class. It carries only its Ok attribute.
/// </summary>
[Ok("ASiCExtractionMode")]
public class IkE  {  public IkE ()  { } }
}
