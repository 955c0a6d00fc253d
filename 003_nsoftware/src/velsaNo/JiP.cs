/*
 * Encrypts XML with the TElXMLEncryptor class from the SBXMLEnc library: a whole element, the
 * content of a node, external bytes placed in a document, or only the encrypted key. The result
 * goes to a file, a caller's stream or outputBytes. Settings live in fields reached through the
 * accessor pairs and through the named S and EQ pair, and ResetState restores their defaults from
 * both the constructor and xN. Encrypt (uB) checks the settings, picks a method and key length,
 * builds the key data and loads the document with LoadDocument, then encrypts in one of three
 * branches before ApplyIdentifiers, PlaceEncryptedKey and SaveDocument run. Formatting events
 * raised while XML is written pass through formatter and then, if one was given, to
 * ownerComponent.
 */
using System;
using System.IO;
using velsaNo;
using SBX509;
using SBXMLCore;
using SBXMLSec;
using SBXMLEnc;

namespace velsaNo
{
internal sealed class TextRecord
{
    public string First;

    public string Second;

    public string Third;

    public string Fourth;

    public TextRecord()
    {
    }
}

internal sealed class NumberedTextPair
{
    public int First;

    public int Second;

    public string FirstText;

    public string SecondText;

    public NumberedTextPair()
    {
    }
}

internal sealed class IndexedTextTriple
{
    public int Index;

    public string First;

    public string Second;

    public string Third;

    public IndexedTextTriple()
    {
    }
}

internal sealed class CodedTextPair
{
    public int First;

    public int Second;

    public string FirstText;

    public string SecondText;

    public CodedTextPair()
    {
    }
}

/// <summary>
/// Settings persist across Encrypt calls, and only the document and the encryptor objects belong to
/// a single call. Encrypt itself changes one setting: when symmetricKey is empty it is replaced by
/// the generated key. The next call then reuses that key, so it must meet the same length rule.
/// </summary>
[aU("XMLEncryptor", 1800, "")]
public class JiP : za
{
    /// <summary>
    /// Algorithm codes compared in the switch inside Encrypt; encryptionAlgorithm receives them
    /// from JfV.kQ, and a code not listed here is refused there.
    /// </summary>
    private const int AlgorithmRC4 = 28673;

    private const int AlgorithmDES = 28674;

    private const int AlgorithmTripleDES = 28675;

    private const int AlgorithmAES128 = 28677;

    private const int AlgorithmAES192 = 28678;

    private const int AlgorithmAES256 = 28679;

    private const int AlgorithmCamellia128 = 28697;

    private const int AlgorithmCamellia192 = 28698;

    private const int AlgorithmCamellia256 = 28699;

    private const int AlgorithmSEED = 28704;

    /// <summary>
    /// Method codes assigned straight to TElXMLEncryptor.EncryptionMethod. The algorithm switch
    /// never picks MethodAESGCM; Encrypt only reaches it by upgrading MethodAES when useGCM is set.
    /// </summary>
    private const short MethodTripleDES = 0;

    private const short MethodAES = 1;

    private const short MethodCamellia = 2;

    private const short MethodDES = 3;

    private const short MethodRC4 = 4;

    private const short MethodSEED = 5;

    private const short MethodAESGCM = 6;

    /// <summary>
    /// Values of encryptedDataType; uT and km expose them as the same ints, and Encrypt passes them
    /// unchanged to TElXMLEncryptor.EncryptedDataType.
    /// </summary>
    private const short DataTypeElement = 0;

    private const short DataTypeContent = 1;

    private const short DataTypeExternal = 2;

    /// <summary>
    /// Passed unchanged to the encryptor's KeyEncryptionType; transport needs
    /// keyEncryptionCertificate and wrap needs keyEncryptionKey.
    /// </summary>
    private const short KeyEncryptionTransport = 0;

    private const short KeyEncryptionWrap = 1;

    /// <summary>
    /// Passed unchanged to the encryptor's KeyTransportMethod, and set there only when encryptKey
    /// is true.
    /// </summary>
    private const short KeyTransportPKCS1 = 0;

    private const short KeyTransportOAEP = 1;

    /// <summary>
    /// Initial keyWrapMethod set by ResetState; uQ and kp convert it to and from its name through
    /// JiH.
    /// </summary>
    private const short DefaultKeyWrapMethod = 6;

    /// <summary>
    /// Save type passed to both SaveToFile and SaveToStream.
    /// </summary>
    private const short SaveTypeDefault = 0;

    /// <summary>
    /// DOM node type of a text node, used to find a trailing text node so a new element can be
    /// placed before it.
    /// </summary>
    private const int TextNodeType = 3;

    private const int ErrorInvalidSetup = 1048578;

    private const int ErrorFileNotFound = 39845889;

    private const int ErrorElementNotFound = 39845896;

    /// <summary>
    /// Set only by the constructor, and only when the owner implements IXMLEncryptorEvents; while
    /// it is null the format handlers keep the formatter's result as final.
    /// </summary>
    protected IXMLEncryptorEvents ownerComponent;

    /// <summary>
    /// Created anew in each Encrypt call and passed to Release both at the start and in the finally
    /// block, so it holds a document only while Encrypt runs.
    /// </summary>
    protected TElXMLDOMDocument document;

    protected string inputFile;

    protected string outputFile;

    protected Stream inputStream;

    protected Stream outputStream;

    /// <summary>
    /// Third input source: LoadDocument reads it only when the inputFile branch is not taken and
    /// inputStream is null. ResetState leaves it untouched.
    /// </summary>
    protected byte[] inputBytes;

    /// <summary>
    /// Cleared at the start of every Encrypt and filled only when SaveDocument falls back to its
    /// own MemoryStream, so it stays empty after a file or stream save.
    /// </summary>
    protected byte[] outputBytes;

    protected string keyName;

    protected string mimeType;

    protected bool writeBOM;

    protected string tempPath;

    protected string encoding;

    /// <summary>
    /// Payload encrypted in external mode; the document then only hosts the resulting EncryptedData
    /// element.
    /// </summary>
    protected byte[] externalData;

    /// <summary>
    /// Path of the node to encrypt, resolved against knownNamespaces. In external mode it names the
    /// element that receives EncryptedData, and the document element is used instead when the aT.a
    /// test on it holds.
    /// </summary>
    protected string xmlNode;

    /// <summary>
    /// Prefix and URI pairs added by e and consulted by every node lookup; namespaceList refers to
    /// this same object, assigned once in the constructor.
    /// </summary>
    protected JVz knownNamespaces;

    protected JVz namespaceList;

    /// <summary>
    /// Stored as an algorithm code; ResetState sets AlgorithmAES256, and Encrypt rejects any code
    /// outside its switch.
    /// </summary>
    protected int encryptionAlgorithm;

    protected short encryptedDataType;

    protected bool useGCM;

    /// <summary>
    /// When false, a symmetric key must be supplied, and the certificate and key encryption key
    /// settings are neither checked nor used.
    /// </summary>
    protected bool encryptKey;

    protected short keyEncryptionType;

    protected short keyTransportMethod;

    protected short keyWrapMethod;

    /// <summary>
    /// Content-encryption key; an empty array makes Encrypt generate one of the algorithm's key
    /// length and store it here.
    /// </summary>
    protected byte[] symmetricKey;

    protected byte[] keyEncryptionKey;

    /// <summary>
    /// Private clone made by kQ, so the caller's certificate object is never stored or released
    /// here.
    /// </summary>
    protected JJP keyEncryptionCertificate;

    /// <summary>
    /// Shared by both format handlers and by Encrypt, which hands it the target node before
    /// encrypting; XMLFormatting is read through formatter.q and written through formatter.L.
    /// </summary>
    protected Jif formatter;

    protected string encryptedDataId;

    protected string encryptedKeyId;

    protected string keyInfoId;

    protected string encryptedKeyInfoId;

    protected string keyInfoCustomXml;

    protected string encryptedKeyInfoCustomXml;

    protected string encryptionPrefix;

    protected string signaturePrefix;

    /// <summary>
    /// Path of the element that receives the EncryptedKey; key-only mode requires it, other modes
    /// move the key there only when it is set.
    /// </summary>
    protected string encryptedKeyXmlElement;

    /// <summary>
    /// When true, Encrypt writes only the EncryptedKey into encryptedKeyXmlElement and inserts no
    /// EncryptedData; it cannot be combined with external mode.
    /// </summary>
    protected bool encryptedKeyOnly;

    /// <summary>
    /// Hands the typed field to aT.j as an object reference and writes back whatever aT.j leaves
    /// there. The cast throws InvalidCastException if that value is neither null nor a T. Every
    /// owned object in this class goes through it, including streams made in LoadDocument and
    /// SaveDocument.
    /// </summary>
    private static void Release<T>(ref T value) where T : class
    {
        object holder = value;
        aT.j(ref holder);
        value = (T)holder;
    }

    /// <summary>
    /// Restores every setting to its default except inputBytes and outputBytes, which keep their
    /// last values. kQ(null) runs first so the stored certificate goes through the same release
    /// path as a replacement. knownNamespaces is cleared in place rather than replaced because
    /// namespaceList refers to the same object.
    /// </summary>
    private void ResetState()
    {
        kQ(null);
        Release(ref document);
        document = null;
        knownNamespaces.Clear();
        formatter.L();
        inputFile = "";
        outputFile = "";
        inputStream = null;
        outputStream = null;
        externalData = aT.P();
        xmlNode = "";
        encoding = "";
        keyName = "";
        mimeType = "";
        writeBOM = true;
        tempPath = "";
        encryptionAlgorithm = AlgorithmAES256;
        useGCM = false;
        encryptedDataType = DataTypeElement;
        encryptKey = true;
        keyEncryptionType = KeyEncryptionTransport;
        keyTransportMethod = KeyTransportPKCS1;
        keyWrapMethod = DefaultKeyWrapMethod;
        symmetricKey = aT.P();
        keyEncryptionKey = aT.P();
        encryptedDataId = "";
        encryptedKeyId = "";
        keyInfoId = "";
        encryptedKeyInfoId = "";
        keyInfoCustomXml = "";
        encryptedKeyInfoCustomXml = "";
        encryptionPrefix = "xenc";
        signaturePrefix = "ds";
        encryptedKeyXmlElement = "";
        encryptedKeyOnly = false;
    }

    /// <summary>
    /// Runs the formatter first, then lets the owner see and change the result. The text goes to
    /// FireFormatText in a holder built by aT.qF and is taken back with aT.qR, so an owner's edit
    /// replaces the formatter's text.
    /// </summary>
    protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
    {
        formatter.L(ref text, textType, level, path);
        if (ownerComponent != null)
        {
            string[] textHolder = aT.qF(text);
            ownerComponent.FireFormatText(textHolder, textType, level, path);
            text = aT.qR(textHolder);
        }
    }

    /// <summary>
    /// Uses the same two-step handling for start and end text, also passing JiH.FX(element) to the
    /// owner. At stage 1, with non-empty start text and formatter.I returning true for the
    /// external-mode flag, the start text is then written into the document by hand. It is appended
    /// to the owner document as a text node when formatter.I() is not an element. It is placed
    /// before that element's last child when that child is a text node passing the aT check, and is
    /// appended to the element otherwise.
    /// </summary>
    protected void HandleFormatElement(object sender, TElXMLDOMElement element, int stage, string path, ref string startText, ref string endText)
    {
        formatter.L(element, stage, path, ref startText, ref endText);
        if (ownerComponent != null)
        {
            string[] startHolder = aT.qF(startText);
            string[] endHolder = aT.qF(endText);
            ownerComponent.FireFormatElement(startHolder, endHolder, stage, path, JiH.FX(element));
            startText = aT.qR(startHolder);
            endText = aT.qR(endHolder);
        }
        if (stage == 1 && !string.IsNullOrEmpty(startText) && formatter.I(encryptedDataType == DataTypeExternal))
        {
            if (!(formatter.I() is TElXMLDOMElement))
            {
                element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startText));
            }
            else if (zq.ka(formatter.I().LastChild) && formatter.I().LastChild.NodeType == TextNodeType && aT.a(aT.b(formatter.I().LastChild.NodeValue)))
            {
                SBXMLUtils.__Global.InsertTextBeforeXMLElement(startText, formatter.I() as TElXMLDOMElement, formatter.I().LastChild);
            }
            else
            {
                SBXMLUtils.__Global.AddTextToXMLElement(startText, formatter.I() as TElXMLDOMElement);
            }
        }
    }

    public string ur()
    {
        return inputFile;
    }

    public void ku(string value)
    {
        inputFile = value;
    }

    public string uO()
    {
        return outputFile;
    }

    public void kr(string value)
    {
        outputFile = value;
    }

    public Stream uA()
    {
        return inputStream;
    }

    public void kO(Stream value)
    {
        inputStream = value;
    }

    public Stream uV()
    {
        return outputStream;
    }

    public void kA(Stream value)
    {
        outputStream = value;
    }

    public byte[] uC()
    {
        return inputBytes;
    }

    /// <summary>
    /// Stored through aT.qd, whereas externalData and both keys are stored through aG.L.
    /// </summary>
    public void kV(byte[] value)
    {
        inputBytes = aT.qd(value);
    }

    public byte[] uy()
    {
        return outputBytes;
    }

    public byte[] ug()
    {
        return externalData;
    }

    public void kC(byte[] value)
    {
        externalData = aG.L(value);
    }

    public string um()
    {
        return encoding;
    }

    public void ky(string value)
    {
        encoding = value;
    }

    public string uN()
    {
        return xmlNode;
    }

    public void kg(string value)
    {
        xmlNode = value;
    }

    /// <summary>
    /// Any stored value outside 0 to 2 reads as 0; km applies the same fallback when storing, so
    /// km(7) leaves encryptedDataType at DataTypeElement.
    /// </summary>
    public int uT()
    {
        switch (encryptedDataType)
        {
            case 0:
                return 0;
            case 1:
                return 1;
            case 2:
                return 2;
            default:
                return 0;
        }
    }

    public void km([ar("XMLEncryptedDataType")] int value)
    {
        switch (value)
        {
            case 0:
                encryptedDataType = DataTypeElement;
                break;
            case 1:
                encryptedDataType = DataTypeContent;
                break;
            case 2:
                encryptedDataType = DataTypeExternal;
                break;
            default:
                encryptedDataType = DataTypeElement;
                break;
        }
    }

    /// <summary>
    /// Only names cross this boundary: JfV.kc and JfV.kQ convert between name and code. An
    /// algorithm code outside Encrypt's switch is refused only when Encrypt runs, not here.
    /// </summary>
    public string uH()
    {
        return JfV.kc(encryptionAlgorithm);
    }

    public void kN(string value)
    {
        encryptionAlgorithm = JfV.kQ(value);
    }

    public bool ud()
    {
        return useGCM;
    }

    public void kT(bool value)
    {
        useGCM = value;
    }

    public bool uS()
    {
        return encryptKey;
    }

    public void kH(bool value)
    {
        encryptKey = value;
    }

    /// <summary>
    /// Unknown values fall back to transport on both read and write, just as uW and kS fall back to
    /// PKCS1 transport.
    /// </summary>
    public int up()
    {
        switch (keyEncryptionType)
        {
            case 0:
                return 0;
            case 1:
                return 1;
            default:
                return 0;
        }
    }

    public void kd([ar("XMLKeyEncryptionType")] int value)
    {
        switch (value)
        {
            case 0:
                keyEncryptionType = KeyEncryptionTransport;
                break;
            case 1:
                keyEncryptionType = KeyEncryptionWrap;
                break;
            default:
                keyEncryptionType = KeyEncryptionTransport;
                break;
        }
    }

    public int uW()
    {
        switch (keyTransportMethod)
        {
            case 0:
                return 0;
            case 1:
                return 1;
            default:
                return 0;
        }
    }

    public void kS([ar("XMLKeyTransportMethod")] int value)
    {
        switch (value)
        {
            case 0:
                keyTransportMethod = KeyTransportPKCS1;
                break;
            case 1:
                keyTransportMethod = KeyTransportOAEP;
                break;
            default:
                keyTransportMethod = KeyTransportPKCS1;
                break;
        }
    }

    /// <summary>
    /// keyWrapMethod is held as a short and converted to and from its name by JiH.K and JiH.q.
    /// </summary>
    public string uQ()
    {
        return JiH.K(keyWrapMethod);
    }

    public void kp(string value)
    {
        keyWrapMethod = JiH.q(value);
    }

    public byte[] ul()
    {
        return symmetricKey;
    }

    /// <summary>
    /// The key stored here must match the algorithm's length when Encrypt runs, for example 16
    /// bytes for AES-128 and 32 for AES-256; RC4 takes any length up to 32 bytes.
    /// </summary>
    public void kW(byte[] value)
    {
        symmetricKey = aG.L(value);
    }

    public JJP uF()
    {
        return keyEncryptionCertificate;
    }

    /// <summary>
    /// Returns at once when given the stored object itself, since releasing it first would leave
    /// nothing to clone. Otherwise the current clone is released and, when newValue passes the
    /// zq.ka check, a new JJP receives a clone of its sT() value. The component therefore never
    /// holds the caller's object, and ResetState calls this with null.
    /// </summary>
    public void kQ(JJP newValue)
    {
        if ((object)newValue == keyEncryptionCertificate)
        {
            return;
        }
        Release(ref keyEncryptionCertificate);
        if (zq.ka(newValue))
        {
            keyEncryptionCertificate = new JJP();
            newValue.sT().Clone(keyEncryptionCertificate.sT(), true);
        }
    }

    public byte[] ui()
    {
        return keyEncryptionKey;
    }

    public void kl(byte[] value)
    {
        keyEncryptionKey = aG.L(value);
    }

    /// <summary>
    /// Reads a named setting: each known name is matched with aT.EW and its field is formatted
    /// through the converter from xT(). XMLFormatting is read from formatter rather than from a
    /// field, and any other name goes to the base class.
    /// </summary>
    protected override string EQ(string h)
    {
        if (aT.EW(h, "KeyName"))
        {
            return xT().xA(keyName);
        }
        else if (aT.EW(h, "MimeType"))
        {
            return xT().xA(mimeType);
        }
        else if (aT.EW(h, "EncryptedDataID"))
        {
            return xT().xA(encryptedDataId);
        }
        else if (aT.EW(h, "EncryptedKeyID"))
        {
            return xT().xA(encryptedKeyId);
        }
        else if (aT.EW(h, "KeyInfoID"))
        {
            return xT().xA(keyInfoId);
        }
        else if (aT.EW(h, "EncryptedKeyInfoID"))
        {
            return xT().xA(encryptedKeyInfoId);
        }
        else if (aT.EW(h, "KeyInfoCustomXML"))
        {
            return xT().xA(keyInfoCustomXml);
        }
        else if (aT.EW(h, "EncryptedKeyInfoCustomXML"))
        {
            return xT().xA(encryptedKeyInfoCustomXml);
        }
        else if (aT.EW(h, "EncryptionPrefix"))
        {
            return xT().xA(encryptionPrefix);
        }
        else if (aT.EW(h, "SignaturePrefix"))
        {
            return xT().xA(signaturePrefix);
        }
        else if (aT.EW(h, "EncryptedKeyXMLElement"))
        {
            return xT().xA(encryptedKeyXmlElement);
        }
        else if (aT.EW(h, "EncryptedKeyOnly"))
        {
            return xT().xA(encryptedKeyOnly);
        }
        else if (aT.EW(h, "WriteBOM"))
        {
            return xT().xA(writeBOM);
        }
        else if (aT.EW(h, "XMLFormatting"))
        {
            return xT().xA(formatter.q());
        }
        else if (aT.EW(h, "TempPath"))
        {
            return xT().xA(tempPath);
        }
        else
        {
            return base.EQ(h);
        }
    }

    /// <summary>
    /// Write side of EQ with the same names. Strings go through xT().L, EncryptedKeyOnly and
    /// WriteBOM go through xT().q, XMLFormatting is handed to formatter, and unknown names go to
    /// the base class.
    /// </summary>
    protected override void S(string h, string m)
    {
        if (aT.EW(h, "KeyName"))
        {
            keyName = xT().L(m);
        }
        else if (aT.EW(h, "MimeType"))
        {
            mimeType = xT().L(m);
        }
        else if (aT.EW(h, "EncryptedDataID"))
        {
            encryptedDataId = xT().L(m);
        }
        else if (aT.EW(h, "EncryptedKeyID"))
        {
            encryptedKeyId = xT().L(m);
        }
        else if (aT.EW(h, "KeyInfoID"))
        {
            keyInfoId = xT().L(m);
        }
        else if (aT.EW(h, "EncryptedKeyInfoID"))
        {
            encryptedKeyInfoId = xT().L(m);
        }
        else if (aT.EW(h, "KeyInfoCustomXML"))
        {
            keyInfoCustomXml = xT().L(m);
        }
        else if (aT.EW(h, "EncryptedKeyInfoCustomXML"))
        {
            encryptedKeyInfoCustomXml = xT().L(m);
        }
        else if (aT.EW(h, "EncryptionPrefix"))
        {
            encryptionPrefix = xT().L(m);
        }
        else if (aT.EW(h, "SignaturePrefix"))
        {
            signaturePrefix = xT().L(m);
        }
        else if (aT.EW(h, "EncryptedKeyXMLElement"))
        {
            encryptedKeyXmlElement = xT().L(m);
        }
        else if (aT.EW(h, "EncryptedKeyOnly"))
        {
            encryptedKeyOnly = xT().q(m);
        }
        else if (aT.EW(h, "WriteBOM"))
        {
            writeBOM = xT().q(m);
        }
        else if (aT.EW(h, "XMLFormatting"))
        {
            formatter.L(xT().L(m));
        }
        else if (aT.EW(h, "TempPath"))
        {
            tempPath = xT().L(m);
        }
        else
        {
            base.S(h, m);
        }
    }

    /// <summary>
    /// Base defaults first, then this class's own through ResetState.
    /// </summary>
    protected override void xN()
    {
        base.xN();
        ResetState();
    }

    /// <summary>
    /// The owner is remembered only when it is an IXMLEncryptorEvents; otherwise no format events are forwarded.
    /// </summary>
    public JiP(object h, object m) : base(h, m)
    {
        if (h is IXMLEncryptorEvents)
        {
            ownerComponent = (IXMLEncryptorEvents)h;
        }
        // ResetState needs knownNamespaces and formatter to exist, since it calls Clear and
        // formatter.L on them. It also passes document and keyEncryptionCertificate to Release, so
        // both are set to null before the call.
        keyEncryptionCertificate = null;
        knownNamespaces = new JVz();
        namespaceList = knownNamespaces;
        document = null;
        formatter = new Jif();
        ResetState();
        Jfd.e().X();
    }

    /// <summary>
    /// Releases the objects this component owns, including its certificate clone, before the base
    /// class finishes.
    /// </summary>
    public override void xC()
    {
        Release(ref document);
        Release(ref knownNamespaces);
        Release(ref keyEncryptionCertificate);
        Release(ref formatter);
        base.xC();
    }

    /// <summary>
    /// Appends a prefix and URI pair to knownNamespaces, which every node lookup in Encrypt and
    /// PlaceEncryptedKey uses; pairs stay until ResetState clears the list.
    /// </summary>
    [ae("AddKnownNamespace")]
    public void e(string prefix, string namespaceUri)
    {
        JVa entry;
        entry = new JVa(prefix, namespaceUri);
        knownNamespaces.h(entry);
    }

    /// <summary>
    /// All setting checks run before any encryption object is built. The algorithm switch gives the
    /// key length used both to check a supplied key and to size a generated one. GCM is applied
    /// after that check, so an AES-GCM key has the plain AES length.
    /// </summary>
    [ae("Encrypt")]
    public void uB()
    {
        TElXMLDOMElement encryptedElement;
        TElXMLDOMNode targetNode;
        TElXMLKeyInfoSymmetricData keyData;
        TElXMLKeyInfoSymmetricData wrapKeyData;
        TElXMLKeyInfoX509Data certificateData;
        TElXMLEncryptor encryptor;
        TElXMLFormatter keyFormatter;
        // Releases any document still held before a new one is built.
        Release(ref document);
        // Input checks are skipped only for external data with no node path. In every other
        // case exactly one of a file, a stream or non-empty bytes must be given.
        if (encryptedDataType != DataTypeExternal || !aT.a(xmlNode))
        {
            if (aT.a(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0))
            {
                aT.Ed(ErrorInvalidSetup, "Neither input filename nor an input stream have been provided");
            }
            // Giving both a file and a stream is refused here, but inputBytes next to either is
            // not; LoadDocument then prefers the file, then the stream.
            if (!aT.a(inputFile) && inputStream != null)
            {
                aT.Ed(ErrorInvalidSetup,
                      "Either input filename or input stream should be specified, but not both");
            }
        }
        // This check sits outside the block above, so it also applies in external mode without a
        // node path.
        if (!aT.a(inputFile) && !(File.Exists(inputFile)))
        {
            aT.Ed(ErrorFileNotFound, "The input file does not exist");
        }
        // Giving neither an output file nor a stream is allowed: SaveDocument then writes to its
        // own MemoryStream and the result lands in outputBytes.
        if (!aT.a(outputFile) && outputStream != null)
        {
            aT.Ed(ErrorInvalidSetup,
                  "Either output filename or output stream should be specified, but not both");
        }
        if (encryptedKeyOnly && encryptedDataType == DataTypeExternal)
        {
            aT.Ed(ErrorInvalidSetup,
                  "Either input filename or input stream should be specified, but not both");
        }
        // Maps the algorithm code to the encryptor method and the key length in bytes. For AES-192
        // this gives MethodAES and 24 bytes, so a generated key has 24 * 8 = 192 bits.
        short method = 0;
        int keyLength = 0;
        switch (encryptionAlgorithm)
        {
            case AlgorithmRC4:
                method = MethodRC4;
                keyLength = 16;
                break;
            case AlgorithmDES:
                method = MethodDES;
                keyLength = 8;
                break;
            case AlgorithmTripleDES:
                method = MethodTripleDES;
                keyLength = 24;
                break;
            case AlgorithmAES128:
                method = MethodAES;
                keyLength = 16;
                break;
            case AlgorithmAES192:
                method = MethodAES;
                keyLength = 24;
                break;
            case AlgorithmAES256:
                method = MethodAES;
                keyLength = 32;
                break;
            case AlgorithmCamellia128:
                method = MethodCamellia;
                keyLength = 16;
                break;
            case AlgorithmCamellia192:
                method = MethodCamellia;
                keyLength = 24;
                break;
            case AlgorithmCamellia256:
                method = MethodCamellia;
                keyLength = 32;
                break;
            case AlgorithmSEED:
                method = MethodSEED;
                keyLength = 16;
                break;
            default:
                aT.Ed(ErrorInvalidSetup, "Unsupported encryption algorithm");
                break;
        }
        // IV length in bytes: 8 for DES and Triple DES, 16 for every other method, RC4 included;
        // GenerateIV below takes bits, so 64 or 128.
        int ivLength;
        if (method == MethodTripleDES || method == MethodDES)
        {
            ivLength = 8;
        }
        else
        {
            ivLength = 16;
        }
        // A missing key is accepted only when key encryption is on, in which case it is generated
        // below. A supplied RC4 key may have any length up to 32 bytes; every other method needs
        // exactly keyLength. For example, a 16-byte key with AES-256 fails because 16 is not 32.
        if (symmetricKey == null || symmetricKey.Length == 0)
        {
            if (!(encryptKey))
            {
                aT.Ed(ErrorInvalidSetup, "No encryption key provided");
            }
        }
        else if (method == MethodRC4)
        {
            if (symmetricKey.Length > 32)
            {
                aT.Ed(ErrorInvalidSetup,
                      "Encryption key has invalid length, or invalid encryption method is used");
            }
        }
        else if (symmetricKey.Length != keyLength)
        {
            aT.Ed(ErrorInvalidSetup,
                  "Encryption key has invalid length, or invalid encryption method is used");
        }
        // GCM only upgrades MethodAES to MethodAESGCM and keeps the AES key length; with Triple
        // DES, DES, Camellia, RC4 or SEED it is refused.
        if (useGCM)
        {
            if (method == MethodAES)
            {
                method = MethodAESGCM;
            }
            else
            {
                aT.Ed(ErrorInvalidSetup,
                      "The chosen encryption method does not support GCM");
            }
        }
        // Transport mode needs a certificate that passes the zq.ka check, and wrap mode needs a
        // non-empty keyEncryptionKey.
        if (encryptKey)
        {
            if (keyEncryptionType == KeyEncryptionTransport)
            {
                if (!(zq.ka(keyEncryptionCertificate)))
                {
                    aT.Ed(ErrorInvalidSetup,
                          "No key encryption certificate has been provided");
                }
            }
            else if (keyEncryptionKey == null || keyEncryptionKey.Length == 0)
            {
                aT.Ed(ErrorInvalidSetup, "Key encryption key is empty");
            }
        }
        // Cleared before any work, so after a run that saves to a file or a stream outputBytes
        // holds no earlier result.
        outputBytes = aT.P();
        // The key-only branch overwrites encryptedDataType; the finally block restores this saved
        // value, so a caller reads the same setting afterwards.
        short savedDataType = encryptedDataType;
        wrapKeyData = null;
        certificateData = null;
        document = new TElXMLDOMDocument();
        keyData = new TElXMLKeyInfoSymmetricData(true);
        encryptor = new TElXMLEncryptor((System.ComponentModel.Component)null);
        try
        {
            encryptor.EncryptionMethod = method;
            encryptor.EncryptKey = encryptKey;
            encryptor.KeyName = keyName;
            encryptor.EncryptedDataType = encryptedDataType;
            // With no key supplied, a key of keyLength * 8 bits is generated and written back to
            // symmetricKey, where ul can read it after the call. For example, AES-256 generates
            // 256 bits and stores 32 bytes.
            if (symmetricKey == null || symmetricKey.Length == 0)
            {
                keyData.Key.Generate(keyLength * 8);
                symmetricKey = keyData.Key.Key;
            }
            else
            {
                keyData.Key.Key = symmetricKey;
            }
            // A new IV is generated on every call, even when the same key is reused.
            keyData.Key.GenerateIV(ivLength * 8);
            encryptor.KeyData = keyData;
            if (encryptKey)
            {
                encryptor.KeyEncryptionType = keyEncryptionType;
                encryptor.KeyTransportMethod = keyTransportMethod;
                encryptor.KeyWrapMethod = keyWrapMethod;
                // Transport mode encrypts the key with a further clone of the certificate, owned
                // by certificateData and released in the finally block, so the component's own
                // clone stays unchanged.
                if (keyEncryptionType == KeyEncryptionTransport)
                {
                    certificateData = new TElXMLKeyInfoX509Data(true);
                    certificateData.Certificate = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                    keyEncryptionCertificate.sT().Clone(certificateData.Certificate, true);
                    encryptor.KeyEncryptionKeyData = certificateData;
                }
                else
                {
                    // Wrap mode hands keyEncryptionKey to a second symmetric key data object,
                    // released with the others.
                    wrapKeyData = new TElXMLKeyInfoSymmetricData(true);
                    wrapKeyData.Key.Key = keyEncryptionKey;
                    encryptor.KeyEncryptionKeyData = wrapKeyData;
                }
            }
            // The handlers are attached before loading and encrypting, so all XML the encryptor
            // writes goes through formatter and the owner's events.
            encryptor.OnFormatText += new TSBXMLFormatTextEvent(HandleFormatText);
            encryptor.OnFormatElement += new TSBXMLFormatElementEvent(HandleFormatElement);
            // Loading is skipped only in external mode when the aT.a tests on xmlNode and
            // inputFile both hold, inputStream is null and inputBytes is empty; the external
            // branch then works on the fresh document.
            if (encryptedDataType != DataTypeExternal || !aT.a(xmlNode) || !aT.a(inputFile) || inputStream != null ||
                (inputBytes != null && inputBytes.Length > 0))
            {
                LoadDocument();
            }
            // aY exceptions are caught first and rethrown unchanged, so only other exception types
            // reach zq.Ep with the encryption message.
            try
            {
                // Key-only mode runs the encryptor in external mode over an empty array to produce
                // the EncryptedKey. It serializes only that key, with a separate TElXMLFormatter
                // hooked to the same handlers, and places it inside the element named by
                // encryptedKeyXmlElement. EncryptedData itself is not saved into the document.
                if (encryptedKeyOnly)
                {
                    if (!(encryptKey))
                    {
                        aT.Ed(ErrorInvalidSetup, "Encryption key has invalid length, or invalid encryption method is used");
                    }
                    targetNode = JiH.w(document, encryptedKeyXmlElement, knownNamespaces);
                    if (!(zq.ka(targetNode)))
                    {
                        aT.Ed(ErrorElementNotFound, "XML element not found: " + encryptedKeyXmlElement);
                    }
                    formatter.L(targetNode, null);
                    // Key-only mode switches the component's own data type to external as well,
                    // until this call ends.
                    encryptedDataType = DataTypeExternal;
                    encryptor.EncryptedDataType = DataTypeExternal;
                    encryptor.Encrypt(SBUtils.__Global.EmptyArray());
                    ApplyIdentifiers(encryptor.EncryptedData);
                    keyFormatter = new TElXMLFormatter();
                    keyFormatter.OnFormatText = new TSBXMLFormatTextEvent(HandleFormatText);
                    keyFormatter.OnFormatElement = new TSBXMLFormatElementEvent(HandleFormatElement);
                    try
                    {
                        encryptedElement = TElXMLCustomFormatter.AppendElement(keyFormatter, null, encryptor.EncryptedData.EncryptedKey, document);
                        // Declares the XML Encryption and XML Signature namespaces on the key
                        // element for the configured prefixes.
                        SBXMLUtils.__Global.AddPrefixes(encryptedElement, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
                        SBXMLUtils.__Global.AddPrefixes(encryptedElement, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
                        if (!(aT.a(encryptedKeyInfoCustomXml)))
                        {
                            JiH.P(encryptedElement, encryptedKeyInfoCustomXml);
                        }
                    }
                    finally
                    {
                        Release(ref keyFormatter);
                    }
                    // When the target ends with a text node whose value maps to an empty string
                    // through aT.b, the new element goes before that node, so the text stays last.
                    if (zq.ka(targetNode.LastChild) && targetNode.LastChild.NodeType == TextNodeType
                        && string.IsNullOrEmpty(aT.b(targetNode.LastChild.NodeValue)))
                    {
                        targetNode.InsertBefore(encryptedElement, targetNode.LastChild);
                    }
                    else
                    {
                        targetNode.AppendChild(encryptedElement);
                    }
                }
                else if (encryptor.EncryptedDataType == DataTypeExternal)
                {
                    if (!(aT.a(xmlNode)))
                    {
                        targetNode = JiH.w(document, xmlNode, knownNamespaces);
                        if (!zq.ka(targetNode))
                        {
                            aT.Ed(ErrorElementNotFound, "XML element not found: " + xmlNode);
                        }
                    }
                    else
                    {
                        targetNode = document.DocumentElement;
                    }
                    formatter.L(targetNode, null);
                    encryptor.MimeType = mimeType;
                    // Encrypts externalData, not any part of the document.
                    encryptor.Encrypt(externalData);
                    ApplyIdentifiers(encryptor.EncryptedData);
                    encryptedElement = encryptor.Save(document);
                    PlaceEncryptedKey(encryptor.EncryptedData);
                    if (!zq.ka(targetNode))
                    {
                        document.AppendChild(encryptedElement);
                    }
                    else if (zq.ka(targetNode.LastChild) && targetNode.LastChild.NodeType == TextNodeType
                             && string.IsNullOrEmpty(aT.b(targetNode.LastChild.NodeValue)))
                    {
                        targetNode.InsertBefore(encryptedElement, targetNode.LastChild);
                    }
                    else
                    {
                        targetNode.AppendChild(encryptedElement);
                    }
                }
                else
                {
                    // Element mode looks the node up with JiH.w and gives formatter both the
                    // parent and the node; content mode uses JiH.X and passes only the node.
                    if (encryptor.EncryptedDataType == DataTypeElement)
                    {
                        targetNode = JiH.w(document, xmlNode, knownNamespaces);
                        if (!zq.ka(targetNode))
                        {
                            aT.Ed(ErrorElementNotFound, "XML element not found: " + xmlNode);
                        }
                        formatter.L(targetNode.ParentNode, targetNode);
                    }
                    else
                    {
                        targetNode = JiH.X(document, xmlNode, knownNamespaces);
                        if (!zq.ka(targetNode))
                        {
                            aT.Ed(ErrorElementNotFound, "XML node not found: " + xmlNode);
                        }
                        formatter.L(targetNode, null);
                    }
                    // ApplyIdentifiers runs between Encrypt and Save, so IDs and prefixes are set
                    // before Save writes the element. PlaceEncryptedKey runs after Save because it
                    // reads the XMLElement nodes of the saved data.
                    encryptor.Encrypt(targetNode);
                    ApplyIdentifiers(encryptor.EncryptedData);
                    encryptedElement = encryptor.Save(document);
                    PlaceEncryptedKey(encryptor.EncryptedData);
                    // Element mode puts EncryptedData where the element was. Content mode on an
                    // element removes every child, last first, and appends EncryptedData in their
                    // place; on any other node it replaces the node itself.
                    if (encryptor.EncryptedDataType == DataTypeElement)
                    {
                        targetNode.ParentNode.ReplaceChild(encryptedElement, targetNode);
                    }
                    else if (targetNode is TElXMLDOMElement)
                    {
                        while (zq.ka(targetNode.LastChild))
                        {
                            targetNode.RemoveChild(targetNode.LastChild);
                        }
                        targetNode.AppendChild(encryptedElement);
                    }
                    else
                    {
                        targetNode.ParentNode.ReplaceChild(encryptedElement, targetNode);
                    }
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to encrypt data");
            }
            // Saving happens inside the outer try, so the finally block releases the objects of
            // this call after it as well.
            SaveDocument();
        }
        finally
        {
            // Runs on success and failure alike: it restores the data type changed by key-only
            // mode and releases the key data, encryptor and document created in this call.
            encryptedDataType = savedDataType;
            Release(ref keyData);
            Release(ref wrapKeyData);
            Release(ref certificateData);
            Release(ref encryptor);
            Release(ref document);
        }
    }

    /// <summary>
    /// Integer views of the three enumerated settings, delegating to the accessor pairs and their
    /// fallbacks.
    /// </summary>
    [ar("XMLEncryptedDataType")]
    public int f
    {
        get
        {
            return uT();
        }
        set
        {
            km(value);
        }
    }

    [ar("XMLKeyEncryptionType")]
    public int k
    {
        get
        {
            return up();
        }
        set
        {
            kd(value);
        }
    }

    [ar("XMLKeyTransportMethod")]
    public int s
    {
        get
        {
            return uW();
        }
        set
        {
            kS(value);
        }
    }

    /// <summary>
    /// Returns the shared HN instance, which EQ and S use to convert values to and from text.
    /// </summary>
    public override aN.sd xT()
    {
        return JiP.HN.Instance;
    }

    /// <summary>
    /// Loads from inputFile when the aT.a test on it is false. Otherwise it loads from inputStream,
    /// or, when that is null, from a stream made by zq.a over inputBytes. Only that created stream
    /// is passed to Release; the caller's inputStream is left as it was.
    /// </summary>
    private void LoadDocument()
    {
        try
        {
            U(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", document);
            if (!(aT.a(inputFile)))
            {
                document.LoadFromFile(inputFile, encoding, true);
            }
            else
            {
                Stream source;
                source = ((inputStream == null) ? zq.a(inputBytes) : inputStream);
                try
                {
                    document.LoadFromStream(source, encoding, true);
                }
                finally
                {
                    if (source != inputStream)
                    {
                        Release(ref source);
                    }
                }
            }
            U(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", document);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to load the file");
        }
    }

    /// <summary>
    /// Sets WriteBOM before branching so it applies to every output. Writes to outputFile, else to
    /// outputStream, else to a new MemoryStream whose contents zq.j turns into outputBytes; only
    /// that MemoryStream is released, never the caller's stream.
    /// </summary>
    private void SaveDocument()
    {
        try
        {
            U(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", document);
            document.WriteBOM = writeBOM;
            if (!(aT.a(outputFile)))
            {
                document.SaveToFile(outputFile, SaveTypeDefault, encoding);
            }
            else
            {
                Stream target;
                target = ((outputStream == null) ? new MemoryStream() : outputStream);
                try
                {
                    document.SaveToStream(target, SaveTypeDefault, encoding);
                    if (outputStream == null)
                    {
                        outputBytes = zq.j(target);
                    }
                }
                finally
                {
                    if (target != outputStream)
                    {
                        Release(ref target);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to save the file");
        }
    }

    /// <summary>
    /// Prefixes are always set, through JiH.FY. Each ID is assigned only when the aT.a test on its
    /// setting is false, and the encryptor's own value stays otherwise.
    /// </summary>
    private void ApplyIdentifiers(TElXMLEncryptedData data)
    {
        data.EncryptionPrefix = JiH.FY(encryptionPrefix);
        data.SignaturePrefix = JiH.FY(signaturePrefix);
        if (!(aT.a(encryptedDataId)))
        {
            data.ID = encryptedDataId;
        }
        if (!(aT.a(encryptedKeyId)))
        {
            data.EncryptedKey.ID = encryptedKeyId;
        }
        if (!(aT.a(keyInfoId)))
        {
            data.KeyInfo.ID = keyInfoId;
        }
        if (!(aT.a(encryptedKeyInfoId)))
        {
            data.EncryptedKey.KeyInfo.ID = encryptedKeyInfoId;
        }
    }

    /// <summary>
    /// Moves the EncryptedKey element out of its saved parent and appends it to the element named
    /// by encryptedKeyXmlElement. Custom KeyInfo XML is then added through JiH.P to EncryptedData
    /// and to EncryptedKey, each only when that element passes zq.ka and its text setting is given.
    /// </summary>
    private void PlaceEncryptedKey(TElXMLEncryptedData data)
    {
        if (!(aT.a(encryptedKeyXmlElement)) && zq.ka(data.EncryptedKey.XMLElement))
        {
            TElXMLDOMNode container;
            container = JiH.w(document, encryptedKeyXmlElement, knownNamespaces);
            if (!(zq.ka(container)))
            {
                aT.Ed(ErrorElementNotFound, "XML element not found: " + encryptedKeyXmlElement);
            }
            container.AppendChild(data.EncryptedKey.XMLElement.ParentNode.DetachChild(data.EncryptedKey.XMLElement));
        }
        if (zq.ka(data.XMLElement) && !(aT.a(keyInfoCustomXml)))
        {
            JiH.P(data.XMLElement, keyInfoCustomXml);
        }
        if (zq.ka(data.EncryptedKey.XMLElement) && !(aT.a(encryptedKeyInfoCustomXml)))
        {
            JiH.P(data.EncryptedKey.XMLElement, encryptedKeyInfoCustomXml);
        }
    }

    /// <summary>
    /// Type descriptor returned by xT: xH reports JiP, and p builds a new JiP for an owner and
    /// context. The static constructor creates the single Instance.
    /// </summary>
    public class HN : za.se
    {
        internal static readonly JiP.HN Instance;

        public HN()
        {
        }

        public override Type xH()
        {
            return typeof(JiP);
        }

        static HN()
        {
            JiP.HN.Instance = new JiP.HN();
        }

        public override object p(object owner, object context)
        {
            return new JiP(owner, context);
        }

        public override void xd()
        {
            base.xd();
        }

        public override void xS()
        {
            base.xS();
        }
    }
}
}
