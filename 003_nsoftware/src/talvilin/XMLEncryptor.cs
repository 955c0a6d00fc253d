/*
 * Encrypts all or part of an XML document, or a block of external bytes, into XML Encryption
 * structures, and also defines property holders for PDF encryption and page data. XMLEncryptorCore
 * keeps its settings in fields, which are set through getter/setter pairs or through the
 * string-keyed Dk/I pair. Encrypt validates those settings, maps the algorithm code to a method
 * number and key length, and fills an SBXMLEnc.TElXMLEncryptor. It then loads input through
 * LoadDocument, places the encrypted element according to the data type, and writes the result
 * through SaveDocument. Formatting callbacks from the encryptor go first to the shared ICZ
 * formatter and then to an optional event sink. The PDF classes fill their fields from a security
 * handler or page info and expose them through getters; matching list classes create and
 * type-check them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;

namespace talvilin
{
/// <summary>
/// Component core that holds encryption settings between calls. Reset sets the defaults, and
/// Encrypt reads every setting at call time, so settings may be changed in any order before calling
/// it.
/// </summary>
[Oh("XMLEncryptor", 1800, "")]
public class XMLEncryptorCore
    : yZ
{

    /// <summary>
    /// Event sink taken from the constructor's first argument when that argument implements
    /// IXMLEncryptorEvents. Otherwise it is null, and both format handlers then skip the event
    /// step.
    /// </summary>
    protected IXMLEncryptorEvents formatEvents;
    /// <summary>
    /// Prefix-to-URI pairs added by AddKnownNamespace and used to resolve the xmlNode and
    /// encryptedKeyXMLElement paths. Reset clears them.
    /// </summary>
    protected ICs knownNamespaces;
    /// <summary>
    /// Set in the constructor to the same object as knownNamespaces, so both names refer to one
    /// list.
    /// </summary>
    protected ICs activeNamespaces;
    /// <summary>
    /// Working DOM. Encrypt builds a new one for each call and passes it to Ol.f in its finally
    /// block.
    /// </summary>
    protected SBXMLCore.TElXMLDOMDocument document;
    protected string inputFile;
    protected string outputFile;
    protected System.IO.Stream inputStream;
    protected System.IO.Stream outputStream;
    /// <summary>
    /// Third input source. LoadDocument reads it only when both inputFile and inputStream are
    /// unset.
    /// </summary>
    protected byte[] inputBytes;
    /// <summary>
    /// Filled by SaveDocument only when neither outputFile nor outputStream is set.
    /// </summary>
    protected byte[] outputBytes;
    protected string keyName;
    protected string mimeType;
    protected bool writeBOM;
    protected string tempPath;
    protected string encoding;
    /// <summary>
    /// Payload encrypted when the data type is 2 and key-only mode is off.
    /// </summary>
    protected byte[] externalData;
    /// <summary>
    /// Path of the node to encrypt, resolved against knownNamespaces. For type 2 it instead names
    /// the node that receives the result.
    /// </summary>
    protected string xmlNode;
    /// <summary>
    /// Algorithm code that Encrypt maps to a method number and key length. Codes outside that
    /// switch raise an error there.
    /// </summary>
    protected int encryptionAlgorithm;
    /// <summary>
    /// Kept in the range 0..2 by SetEncryptedDataType. Type 0 replaces an element, type 1 replaces
    /// a node's content, and type 2 encrypts externalData or, in key-only mode, only a key.
    /// </summary>
    protected short encryptedDataType;
    protected bool useGCM;
    /// <summary>
    /// When true, the symmetric key is itself encrypted, with a certificate (keyEncryptionType 0)
    /// or with keyEncryptionKey (type 1). In that case an empty symmetric key is allowed, because
    /// Encrypt generates one.
    /// </summary>
    protected bool encryptKey;
    protected short keyEncryptionType;
    protected short keyTransportMethod;
    protected short keyWrapMethod;
    /// <summary>
    /// If this is empty when Encrypt runs, the generated key is stored here, so after the call it
    /// holds the key that was used.
    /// </summary>
    protected byte[] symmetricKey;
    protected byte[] keyEncryptionKey;
    /// <summary>
    /// Holds a clone made by SetKeyEncryptionCertificate, not the caller's object.
    /// </summary>
    protected INu keyEncryptionCertificate;
    protected string encryptedDataID;
    protected string encryptedKeyID;
    protected string keyInfoID;
    protected string encryptedKeyInfoID;
    protected string keyInfoCustomXML;
    protected string encryptedKeyInfoCustomXML;
    protected string encryptionPrefix;
    protected string signaturePrefix;
    /// <summary>
    /// Path of an element that receives the EncryptedKey element. The element is moved there after
    /// saving, or, in key-only mode, built there directly.
    /// </summary>
    protected string encryptedKeyXMLElement;
    /// <summary>
    /// Key-only mode: Encrypt emits only an EncryptedKey element. This mode needs encryptKey on and
    /// an encryptedKeyXMLElement target.
    /// </summary>
    protected bool encryptedKeyOnly;
    /// <summary>
    /// Shared formatting state. Both format handlers call it, and Encrypt tells it which node the
    /// result will land in.
    /// </summary>
    protected ICZ formatter;
    /// <summary>
    /// Restores every setting to its default. It calls knownNamespaces.Clear and formatter.K, so
    /// both objects must exist first, which is why the constructor creates them before calling
    /// Reset.
    /// </summary>
    private void Reset()
    {
        // Passing null through the setter sends the current certificate clone to Ol.f rather than
        // just dropping the reference.
        this.SetKeyEncryptionCertificate(null);
        {
            // Hands the document to Ol.f by reference and keeps whatever Ol.f leaves in the
            // variable.
            object doc = this.document;
            Ol.f(ref doc);
            this.document = (SBXMLCore.TElXMLDOMDocument)doc;
        }

        this.document = null;
        this.knownNamespaces.Clear();
        this.formatter.K();
        this.inputFile = "";
        this.outputFile = "";
        this.inputStream = null;
        this.outputStream = null;
        this.externalData = Ol.V();
        this.xmlNode = "";
        this.encoding = "";
        this.keyName = "";
        this.mimeType = "";
        this.writeBOM = true;
        this.tempPath = "";
        // Default algorithm code. In Encrypt it maps to method 1 with a 32-byte key and a 16-byte
        // IV.
        this.encryptionAlgorithm = 28679;
        this.useGCM = false;
        this.encryptedDataType = 0;
        this.encryptKey = true;
        this.keyEncryptionType = 0;
        this.keyTransportMethod = 0;
        // Stored as a short. GetKeyWrapMethod turns it into a string with Ibh.f, and
        // SetKeyWrapMethod parses it back with Ibh.T.
        this.keyWrapMethod = 6;
        this.symmetricKey = Ol.V();
        this.keyEncryptionKey = Ol.V();
        this.encryptedDataID = "";
        this.encryptedKeyID = "";
        this.keyInfoID = "";
        this.encryptedKeyInfoID = "";
        this.keyInfoCustomXML = "";
        this.encryptedKeyInfoCustomXML = "";
        // Both prefixes pass through Ibh.vR onto each EncryptedData in ApplyEncryptedDataSettings.
        this.encryptionPrefix = "xenc";
        this.signaturePrefix = "ds";
        this.encryptedKeyXMLElement = "";
        this.encryptedKeyOnly = false;
    }


    /// <summary>
    /// Called by the encryptor and by the key-only formatter for each text piece. The shared
    /// formatter edits the text first, and the event sink may then change it further.
    /// </summary>
    protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
    {
        this.formatter.O(ref text, textType, level, path);
        if (this.formatEvents != null)
        {
            // The ref string reaches the event inside a holder built by Ol.Ib and is read back
            // with Ol.Iv, so a handler's change reaches the caller's text.
            string[] textHolder = Ol.Ib(text);
            this.formatEvents.FireFormatText(textHolder, textType, level, path);
            text = Ol.Iv(textHolder);
        }

    }



    /// <summary>
    /// Supplies the whitespace around each element's tags: the formatter goes first, then the event
    /// sink. For top-level elements, a copy of the leading whitespace is then placed where the
    /// encrypted output will sit.
    /// </summary>
    protected void HandleFormatElement(
      object sender, 
      SBXMLCore.TElXMLDOMElement element, 
      int level, 
      string path, 
      ref string startTagWhitespace, 
      ref string endTagWhitespace)
    {
        this.formatter.R(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
        if (this.formatEvents != null)
        {
            string[] startHolder = Ol.Ib(startTagWhitespace);
            string[] endHolder = Ol.Ib(endTagWhitespace);
            // Ibh.vN converts the element into the form the event takes. The holder arrays work as
            // they do in HandleFormatText.
            this.formatEvents.FireFormatElement(startHolder, endHolder, level, path, Ibh.vN(element));
            startTagWhitespace = Ol.Iv(startHolder);
            endTagWhitespace = Ol.Iv(endHolder);
        }

        bool hasWhitespace;
        // Only level-1 elements with non-empty start whitespace qualify, and null counts as length
        // 0. For example, level 1 with a newline plus two spaces gives true, while level 2 always
        // gives false.
        if (level == 1)
        {
            string whitespace = startTagWhitespace;
            int whitespaceLength;
            if ((whitespace != null))
            {
                whitespaceLength = whitespace.Length;
            }
            else
            {
                whitespaceLength = 0;
            }

            hasWhitespace = whitespaceLength > 0;
        }
        else
        {
            hasWhitespace = false;
        }

        // formatter.P receives whether the data type is 2. Both its result and hasWhitespace must
        // be true before any text is inserted.
        if (hasWhitespace && this.formatter.P(this.encryptedDataType == 2))
        {
            // formatter.h() returns the node that Encrypt set through formatter.i. When it is an
            // element the whitespace goes inside it; otherwise a text node is appended to the
            // element's owner document.
            if ((this.formatter.h() is SBXMLCore.TElXMLDOMElement))
            {
                // If the element ends with a text node (DOM type 3) for which Ol.T gives an empty
                // result, the whitespace is inserted before that node so it stays last. Otherwise
                // the whitespace is added at the end.
                if (yW.Oi(this.formatter.h().LastChild) && this.formatter.h().LastChild.NodeType == 3 && Ol.h(Ol.T(this.formatter.h().LastChild.NodeValue)))
                {
                    SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, 
                      (object)this.formatter.h() as SBXMLCore.TElXMLDOMElement, (SBXMLCore.TElXMLDOMNode)this.formatter.h().LastChild);
                }
                else
                {
                    SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, (object)this.formatter.h() as SBXMLCore.TElXMLDOMElement);
                }
            }
            else
            {
                element.OwnerDocument.AppendChild((SBXMLCore.TElXMLDOMNode)element.OwnerDocument.CreateTextNode(startTagWhitespace));
            }
        }

    }



    public string GetInputFile()
    {
        return this.inputFile;
    }


    public void SetInputFile(string value)
    {
        this.inputFile = value;
    }


    public string GetOutputFile()
    {
        return this.outputFile;
    }


    public void SetOutputFile(string value)
    {
        this.outputFile = value;
    }


    public System.IO.Stream GetInputStream()
    {
        return this.inputStream;
    }


    public void SetInputStream(System.IO.Stream value)
    {
        this.inputStream = value;
    }


    public System.IO.Stream GetOutputStream()
    {
        return this.outputStream;
    }


    public void SetOutputStream(System.IO.Stream value)
    {
        this.outputStream = value;
    }


    public byte[] GetInputBytes()
    {
        return this.inputBytes;
    }


    public void SetInputBytes(byte[] value)
    {
        // Stores whatever Ol.Iy returns for the value. LoadDocument reads it only as the last
        // input choice.
        this.inputBytes = Ol.Iy(value);
    }


    public byte[] GetOutputBytes()
    {
        // Holds the result of the last Encrypt when neither an output file nor an output stream
        // was set. Encrypt resets it at the start of each call.
        return this.outputBytes;
    }


    public byte[] GetExternalData()
    {
        return this.externalData;
    }


    public void SetExternalData(byte[] value)
    {
        this.externalData = OO.W(value);
    }


    public string GetEncoding()
    {
        return this.encoding;
    }


    public void SetEncoding(string value)
    {
        this.encoding = value;
    }


    public string GetXMLNode()
    {
        return this.xmlNode;
    }


    public void SetXMLNode(string value)
    {
        this.xmlNode = value;
    }


    public int GetEncryptedDataType()
    {
        // Maps the stored value back to 0, 1 or 2, and any other stored value reads as 0.
        switch (this.encryptedDataType)
        {
            case 0 : 
                return 0;
            case 1 : 
                return 1;
            case 2 : 
                return 2;
            default: 
                return 0;
        }

    }


    public void SetEncryptedDataType(
      [OE("XMLEncryptedDataType")]int value)
    {
        // Values outside 0..2 become 0; for example, 5 stores 0 and so does -1.
        switch (value)
        {
            case 0 : 
                {
                    this.encryptedDataType = 0;
                     break;
                }
            case 1 : 
                {
                    this.encryptedDataType = 1;
                     break;
                }
            case 2 : 
                {
                    this.encryptedDataType = 2;
                     break;
                }
            default: 
                {
                    this.encryptedDataType = 0;
                     break;
                }
        }

    }


    public string GetEncryptionMethod()
    {
        // Converts the stored code to a name with IIh.BA. SetEncryptionMethod stores the code that
        // IIh.BO returns for a name, and Encrypt later checks that code against its supported
        // list.
        return IIh.BA(this.encryptionAlgorithm);
    }


    public void SetEncryptionMethod(string value)
    {
        this.encryptionAlgorithm = IIh.BO(value);
    }


    public bool GetUseGCM()
    {
        return this.useGCM;
    }


    /// <summary>
    /// Checked only in Encrypt, where it is accepted just for method 1 and turns that into method
    /// 6.
    /// </summary>
    public void SetUseGCM(bool value)
    {
        this.useGCM = value;
    }


    public bool GetEncryptKey()
    {
        return this.encryptKey;
    }


    public void SetEncryptKey(bool value)
    {
        this.encryptKey = value;
    }


    public int GetKeyEncryptionType()
    {
        // Only 0 and 1 are kept; any other stored value reads as 0.
        switch (this.keyEncryptionType)
        {
            case 0 : 
                return 0;
            case 1 : 
                return 1;
            default: 
                return 0;
        }
    }


    public void SetKeyEncryptionType(
      [OE("XMLKeyEncryptionType")]int value)
    {
        // Any value other than 0 or 1 is stored as 0.
        switch (value)
        {
            case 0 : 
                {
                    this.keyEncryptionType = 0;
                     break;
                }
            case 1 : 
                {
                    this.keyEncryptionType = 1;
                     break;
                }
            default: 
                {
                    this.keyEncryptionType = 0;
                     break;
                }
        }

    }


    public int GetKeyTransportMethod()
    {
        // Only 0 and 1 are kept; any other stored value reads as 0.
        switch (this.keyTransportMethod)
        {
            case 0 : 
                return 0;
            case 1 : 
                return 1;
            default: 
                return 0;
        }
    }


    public void SetKeyTransportMethod(
      [OE("XMLKeyTransportMethod")]int value)
    {
        // Any value other than 0 or 1 is stored as 0.
        switch (value)
        {
            case 0 : 
                {
                    this.keyTransportMethod = 0;
                     break;
                }
            case 1 : 
                {
                    this.keyTransportMethod = 1;
                     break;
                }
            default: 
                {
                    this.keyTransportMethod = 0;
                     break;
                }
        }

    }


    public string GetKeyWrapMethod()
    {
        return Ibh.f(this.keyWrapMethod);
    }


    public void SetKeyWrapMethod(string value)
    {
        this.keyWrapMethod = Ibh.T(value);
    }


    public byte[] GetKey()
    {
        return this.symmetricKey;
    }


    /// <summary>
    /// Stores the value as returned by OO.W. Its length is validated only in Encrypt, against the
    /// chosen algorithm.
    /// </summary>
    public void SetKey(byte[] value)
    {
        this.symmetricKey = OO.W(value);
    }


    public INu GetKeyEncryptionCertificate()
    {
        return this.keyEncryptionCertificate;
    }


    /// <summary>
    /// Assigning the object already held does nothing. Otherwise the held object goes to Ol.f, and
    /// when value passes yW.Oi, a new INu receives a clone of value's mI() certificate, so later
    /// changes to value do not reach the core.
    /// </summary>
    public void SetKeyEncryptionCertificate(INu value)
    {
        if ((value == this.keyEncryptionCertificate))
        {
            return;
        }

        {
            object current = this.keyEncryptionCertificate;
            Ol.f(ref current);
            this.keyEncryptionCertificate = (INu)current;
        }

        if (yW.Oi(value))
        {
            this.keyEncryptionCertificate = new INu();
            value.mI().Clone((SBX509.TElX509Certificate)this.keyEncryptionCertificate.mI(), true);
        }
    }


    public byte[] GetKeyEncryptionKey()
    {
        return this.keyEncryptionKey;
    }


    /// <summary>
    /// Needed only when encryptKey is true and keyEncryptionType is 1; in that case Encrypt rejects
    /// an empty one.
    /// </summary>
    public void SetKeyEncryptionKey(byte[] value)
    {
        this.keyEncryptionKey = OO.W(value);
    }


    /// <summary>
    /// Reads a setting by name for the string-keyed configuration path. Each value is formatted by
    /// the factory returned by am(), and names not listed here are handled by the base class.
    /// </summary>
    protected override string Dk(string d)
    {
        if (Ol.E(d, "KeyName"))
        {
            return this.am().aX(this.keyName);
        }
        else if (Ol.E(d, "MimeType"))
        {
            return this.am().aX(this.mimeType);
        }
        else if (Ol.E(d, "EncryptedDataID"))
        {
            return this.am().aX(this.encryptedDataID);
        }
        else if (Ol.E(d, "EncryptedKeyID"))
        {
            return this.am().aX(this.encryptedKeyID);
        }
        else if (Ol.E(d, "KeyInfoID"))
        {
            return this.am().aX(this.keyInfoID);
        }
        else if (Ol.E(d, "EncryptedKeyInfoID"))
        {
            return this.am().aX(this.encryptedKeyInfoID);
        }
        else if (Ol.E(d, "KeyInfoCustomXML"))
        {
            return this.am().aX(this.keyInfoCustomXML);
        }
        else if (Ol.E(d, "EncryptedKeyInfoCustomXML"))
        {
            return this.am().aX(this.encryptedKeyInfoCustomXML);
        }
        else if (Ol.E(d, "EncryptionPrefix"))
        {
            return this.am().aX(this.encryptionPrefix);
        }
        else if (Ol.E(d, "SignaturePrefix"))
        {
            return this.am().aX(this.signaturePrefix);
        }
        else if (Ol.E(d, "EncryptedKeyXMLElement"))
        {
            return this.am().aX(this.encryptedKeyXMLElement);
        }
        else if (Ol.E(d, "EncryptedKeyOnly"))
        {
            return this.am().aX(this.encryptedKeyOnly);
        }
        else if (Ol.E(d, "WriteBOM"))
        {
            return this.am().aX(this.writeBOM);
        }
        else if (Ol.E(d, "XMLFormatting"))
        {
            // XMLFormatting lives in the formatter rather than in a field, so it is read through
            // formatter.B().
            return this.am().aX(this.formatter.B());
        }
        else if (Ol.E(d, "TempPath"))
        {
            return this.am().aX(this.tempPath);
        }
        else
        {
            return base.Dk(d);
        }

    }


    /// <summary>
    /// Writes a setting by name: strings go through aJ, the two flags through aw, and unknown names
    /// go to the base class. A new setting therefore needs a branch in both this method and Dk.
    /// </summary>
    protected override void I(string d, string e)
    {
        if (Ol.E(d, "KeyName"))
        {
            this.keyName = this.am().aJ(e);
        }
        else if (Ol.E(d, "MimeType"))
        {
            this.mimeType = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptedDataID"))
        {
            this.encryptedDataID = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptedKeyID"))
        {
            this.encryptedKeyID = this.am().aJ(e);
        }
        else if (Ol.E(d, "KeyInfoID"))
        {
            this.keyInfoID = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptedKeyInfoID"))
        {
            this.encryptedKeyInfoID = this.am().aJ(e);
        }
        else if (Ol.E(d, "KeyInfoCustomXML"))
        {
            this.keyInfoCustomXML = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptedKeyInfoCustomXML"))
        {
            this.encryptedKeyInfoCustomXML = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptionPrefix"))
        {
            this.encryptionPrefix = this.am().aJ(e);
        }
        else if (Ol.E(d, "SignaturePrefix"))
        {
            this.signaturePrefix = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptedKeyXMLElement"))
        {
            this.encryptedKeyXMLElement = this.am().aJ(e);
        }
        else if (Ol.E(d, "EncryptedKeyOnly"))
        {
            this.encryptedKeyOnly = this.am().aw(e);
        }
        else if (Ol.E(d, "WriteBOM"))
        {
            this.writeBOM = this.am().aw(e);
        }
        else if (Ol.E(d, "XMLFormatting"))
        {
            // The formatter takes the XMLFormatting value through its own f method.
            this.formatter.f(this.am().aJ(e));
        }
        else if (Ol.E(d, "TempPath"))
        {
            this.tempPath = this.am().aJ(e);
        }
        else
        {
            base.I(d, e);
        }

    }


    /// <summary>
    /// Base state is reset first, then this class's settings return to their defaults.
    /// </summary>
    protected override void aO()
    {
        base.aO();
        this.Reset();
    }


    public XMLEncryptorCore(object d, object e)
        : base(d, e)
    {
        // The owner object also becomes the event sink when it implements the event interface.
        if ((d is IXMLEncryptorEvents))
        {
            this.formatEvents = (IXMLEncryptorEvents)d;
        }

        this.keyEncryptionCertificate = null;
        this.knownNamespaces = new ICs();
        // Both fields refer to one ICs, so namespaces added through AddKnownNamespace are visible
        // through either name.
        this.activeNamespaces = this.knownNamespaces;
        this.document = null;
        // Must exist before the Reset call below, which calls formatter.K().
        this.formatter = new ICZ();
        this.Reset();
        INZ.pN().Lz();
    }


    /// <summary>
    /// Sends each owned object through Ol.f and writes the result back to its field, before the
    /// base class does its own work.
    /// </summary>
    public override void av()
    {
        {
            object item = this.document;
            Ol.f(ref item);
            this.document = (SBXMLCore.TElXMLDOMDocument)item;
        }

        {
            object item = this.knownNamespaces;
            Ol.f(ref item);
            this.knownNamespaces = (ICs)item;
        }

        {
            object item = this.keyEncryptionCertificate;
            Ol.f(ref item);
            this.keyEncryptionCertificate = (INu)item;
        }

        {
            object item = this.formatter;
            Ol.f(ref item);
            this.formatter = (ICZ)item;
        }

        base.av();
    }


    /// <summary>
    /// Passes one prefix/URI pair to knownNamespaces.f, with no duplicate check in this method. The
    /// pairs stay until Reset clears them.
    /// </summary>
    [Ov("AddKnownNamespace")]
    public void AddKnownNamespace(string prefix, string uri)
    {
        ICm knownNamespace = new ICm(prefix, uri);
        this.knownNamespaces.f(knownNamespace);
    }


    /// <summary>
    /// Performs one encryption: validation, algorithm mapping, key setup, loading, placement by
    /// data type, and saving. Per-call objects are released in finally. Settings are left as they
    /// were, except symmetricKey, which keeps any generated key, and outputBytes.
    /// </summary>
    [Ov("Encrypt")]
    public void Encrypt()
    {
        {
            // Any document left from before goes through Ol.f before validation starts.
            object doc = this.document;
            Ol.f(ref doc);
            this.document = (SBXMLCore.TElXMLDOMDocument)doc;
        }

        // Input presence is checked only when something must be read: always for types 0 and 1,
        // and for type 2 only when an XML node path is set. Type 2 with no node path skips the
        // input checks entirely.
        if (this.encryptedDataType == 2 ? !Ol.h(this.xmlNode) : true)
        {
            // Input counts as missing only when file and stream are both unset and inputBytes is
            // null or empty.
            bool noInput;
            if (Ol.h(this.inputFile) && this.inputStream == null)
            {
                int inputLength = this.inputBytes != null ? this.inputBytes.Length : 0;
                noInput = inputLength == 0;
            }
            else
            {
                noInput = false;
            }

            if (noInput)
            {
                Ol.C(1048578, "Neither input filename nor an input stream have been provided");
            }

            // A file and a stream together are rejected; inputBytes is ignored when either of them
            // is set.
            if (!Ol.h(this.inputFile) && !(this.inputStream == null))
            {
                Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
            }
        }

        // This check runs for every data type, including type 2 without a node path.
        if (!Ol.h(this.inputFile) && !System.IO.File.Exists(this.inputFile))
        {
            Ol.C(39845889, "The input file does not exist");
        }

        if (!Ol.h(this.outputFile) && !(this.outputStream == null))
        {
            Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
        }

        // Key-only mode is refused when the data type is 2.
        if (this.encryptedKeyOnly && this.encryptedDataType == 2)
        {
            Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
        }

        // Each supported code fixes a method number and the required key length in bytes. For
        // example, 28677 gives method 1 with 16 bytes and 28699 gives method 2 with 32. Unknown
        // codes raise an error through Ol.C.
        short method = 0;
        int keyLength = 0;
        switch (this.encryptionAlgorithm)
        {
            case 28673 : 
                method = 4;
                keyLength = 16;
                break;
            case 28674 : 
                method = 3;
                keyLength = 8;
                break;
            case 28675 : 
                method = 0;
                keyLength = 24;
                break;
            case 28677 : 
                method = 1;
                keyLength = 16;
                break;
            case 28678 : 
                method = 1;
                keyLength = 24;
                break;
            case 28679 : 
                method = 1;
                keyLength = 32;
                break;
            case 28697 : 
                method = 2;
                keyLength = 16;
                break;
            case 28698 : 
                method = 2;
                keyLength = 24;
                break;
            case 28699 : 
                method = 2;
                keyLength = 32;
                break;
            case 28704 : 
                method = 5;
                keyLength = 16;
                break;
            default: 
                Ol.C(1048578, "Unsupported encryption algorithm");
                break;
        }

        int ivLength;
        // Methods 0 and 3 use an 8-byte IV and all other methods 16 bytes. GenerateIV below takes
        // this length in bits.
        if (((method == 0) || (method == 3)))
        {
            ivLength = 8;
        }
        else
        {
            ivLength = 16;
        }

        {
            int currentKeyLength = this.symmetricKey != null ? this.symmetricKey.Length : 0;

            // An empty key is accepted only when key encryption is on, because Encrypt then
            // generates a key of keyLength bytes.
            if (currentKeyLength == 0)
            {
                if (!this.encryptKey)
                {
                    Ol.C(1048578, "No encryption key provided");
                }
            }
            else if (method == 4)
            {
                // Method 4 accepts any non-empty key of up to 32 bytes instead of requiring
                // exactly keyLength; for example, a 20-byte key passes here.
                if (currentKeyLength > 32)
                {
                    Ol.C(1048578, "Encryption key has invalid length, or invalid encryption method is used");
                }
            }
            else
            {
                // Every other method needs exactly keyLength bytes. For example, code 28674 with a
                // 16-byte key fails, because that code requires 8 bytes.
                if (currentKeyLength != keyLength)
                {
                    Ol.C(1048578, "Encryption key has invalid length, or invalid encryption method is used");
                }
            }
        }

        // GCM is offered only for method 1, which becomes method 6. This runs after the length
        // check, so method 1's key lengths still apply.
        if (this.useGCM)
        {
            if (method == 1)
            {
                method = 6;
            }
            else
            {
                Ol.C(1048578, "The chosen encryption method does not support GCM");
            }
        }

        // Key encryption material is checked before any objects are built: type 0 needs a
        // certificate, and type 1 needs a non-empty key-encryption key.
        if (this.encryptKey)
        {
            if (this.keyEncryptionType == 0)
            {
                if (!yW.Oi(this.keyEncryptionCertificate))
                {
                    Ol.C(1048578, "No key encryption certificate has been provided");
                }
            }
            else
            {
                int kekLength = this.keyEncryptionKey != null ? this.keyEncryptionKey.Length : 0;

                if (kekLength == 0)
                {
                    Ol.C(1048578, "Key encryption key is empty");
                }
            }
        }

        // outputBytes is reset before work starts; SaveDocument sets it again only when it writes
        // to memory.
        this.outputBytes = Ol.V();
        // Key-only mode overwrites encryptedDataType, and the finally block restores this saved
        // value.
        short savedDataType = this.encryptedDataType;

        SBXMLSec.TElXMLKeyInfoSymmetricData kekData = null;
        SBXMLSec.TElXMLKeyInfoX509Data certificateData = null;

        // A new document is created for each call, and LoadDocument fills it when there is input.
        this.document = new SBXMLCore.TElXMLDOMDocument();

        SBXMLSec.TElXMLKeyInfoSymmetricData keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
        SBXMLEnc.TElXMLEncryptor encryptor = new SBXMLEnc.TElXMLEncryptor((System.ComponentModel.Component)null);
        try
        {
            encryptor.EncryptionMethod = method;
            encryptor.EncryptKey = this.encryptKey;
            encryptor.KeyName = this.keyName;
            encryptor.EncryptedDataType = this.encryptedDataType;

            // An empty key is replaced by a generated one of keyLength*8 bits, for example 256
            // bits for the default code. The key is stored back, so GetKey returns it afterwards.
            if (this.symmetricKey == null || this.symmetricKey.Length == 0)
            {
                keyData.Key.Generate(keyLength * 8);
                this.symmetricKey = keyData.Key.Key;
            }
            else
            {
                keyData.Key.Key = this.symmetricKey;
            }

            // A new IV is generated on every call: 64 bits for methods 0 and 3, otherwise 128
            // bits.
            keyData.Key.GenerateIV(ivLength * 8);
            encryptor.KeyData = keyData;
            if (this.encryptKey)
            {
                encryptor.KeyEncryptionType = this.keyEncryptionType;
                encryptor.KeyTransportMethod = this.keyTransportMethod;
                encryptor.KeyWrapMethod = this.keyWrapMethod;
                if (this.keyEncryptionType == 0)
                {
                    // The certificate is cloned again into a new X509 object for the key info, so
                    // the encryptor gets its own copy, separate from the core's.
                    certificateData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
                    certificateData.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                    this.keyEncryptionCertificate.mI().Clone(certificateData.Certificate, true);
                    encryptor.KeyEncryptionKeyData = certificateData;
                }
                else
                {
                    kekData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
                    kekData.Key.Key = this.keyEncryptionKey;
                    encryptor.KeyEncryptionKeyData = kekData;
                }
            }

            // Both handlers are attached before any output is built, so formatting passes through
            // the shared formatter and the events.
            encryptor.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(this.HandleFormatText);
            encryptor.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(this.HandleFormatElement);
            bool hasDocument;
            // A document is loaded unless the call is type 2 with no node path, no input file and
            // no stream; in that case it loads only from non-empty inputBytes. For example, type 2
            // with only externalData set skips loading and works on an empty document.
            if (!(this.encryptedDataType == 2 && Ol.h(this.xmlNode) && Ol.h(this.inputFile)) || !(this.inputStream == null))
            {
                hasDocument = true;
            }
            else
            {
                int inputLength = this.inputBytes != null ? this.inputBytes.Length : 0;
                hasDocument = !(inputLength == 0);
            }

            if (hasDocument)
            {
                this.LoadDocument();
            }

            try
            {
                SBXMLCore.TElXMLDOMNode targetNode;
                SBXMLSec.TElXMLFormatter keyFormatter;
                SBXMLCore.TElXMLDOMElement encryptedElement;
                if (this.encryptedKeyOnly)
                {
                    // Key-only mode encrypts an empty array so the encryptor produces key
                    // material. It then builds only the EncryptedKey element and places it under
                    // encryptedKeyXMLElement.
                    if (!this.encryptKey)
                    {
                        Ol.C(1048578, "Encryption key has invalid length, or invalid encryption method is used");
                    }

                    targetNode = Ibh.s(this.document, this.encryptedKeyXMLElement, this.knownNamespaces);
                    if (!yW.Oi(targetNode))
                    {
                        Ol.C(39845896, "XML element not found: " + this.encryptedKeyXMLElement);
                    }

                    // Tells the formatter which node will receive the result, with no node to
                    // replace.
                    this.formatter.i(targetNode, null);
                    // The type is forced to 2 both here and on the encryptor. This field keeps the
                    // value until the call ends.
                    this.encryptedDataType = 2;
                    encryptor.EncryptedDataType = 2;
                    encryptor.Encrypt(SBUtils.__Global.EmptyArray());
                    this.ApplyEncryptedDataSettings(encryptor.EncryptedData);
                    // A separate formatter serialises the EncryptedKey with the same two handlers,
                    // because this path does not call the encryptor's Save.
                    keyFormatter = new SBXMLSec.TElXMLFormatter();
                    keyFormatter.OnFormatText = new SBXMLSec.TSBXMLFormatTextEvent(this.HandleFormatText);
                    keyFormatter.OnFormatElement = new SBXMLSec.TSBXMLFormatElementEvent(this.HandleFormatElement);
                    try
                    {
                        encryptedElement = SBXMLCore.TElXMLCustomFormatter.AppendElement((SBXMLCore.TElXMLCustomFormatter)keyFormatter, (SBXMLCore.TElXMLDOMElement)null, (SBXMLCore.TElXMLCustomElement)encryptor.EncryptedData.EncryptedKey, this.document);
                        // Declares the encryption and signature prefixes for the XML Encryption
                        // and XML Signature namespaces on the new element.
                        SBXMLUtils.__Global.AddPrefixes(encryptedElement, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
                        SBXMLUtils.__Global.AddPrefixes(encryptedElement, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
                        if (!Ol.h(this.encryptedKeyInfoCustomXML))
                        {
                            Ibh.h(encryptedElement, this.encryptedKeyInfoCustomXML);
                        }
                    }
                    finally
                    {
                        {
                            // The temporary formatter goes through Ol.f even if building the
                            // element fails.
                            object item = keyFormatter;
                            Ol.f(ref item);
                            keyFormatter = (SBXMLSec.TElXMLFormatter)item;
                        }
                    }

                    bool beforeTrailingText;
                    // Same placement rule as in the type 2 branch: the element goes before a final
                    // text node for which Ol.T gives an empty result, and otherwise at the end.
                    if (yW.Oi(targetNode.LastChild) && targetNode.LastChild.NodeType == 3)
                    {
                        string trailingText = Ol.T(targetNode.LastChild.NodeValue);
                        int trailingLength = trailingText != null ? trailingText.Length : 0;
                        beforeTrailingText = trailingLength == 0;
                    }
                    else
                    {
                        beforeTrailingText = false;
                    }

                    if (beforeTrailingText)
                    {
                        targetNode.InsertBefore(encryptedElement, targetNode.LastChild);
                    }
                    else
                    {
                        targetNode.AppendChild(encryptedElement);
                    }
                }
                else if (encryptor.EncryptedDataType == 2)
                {
                    // For type 2, the result is added to the node at xmlNode, or to the root
                    // element when no path is set, instead of replacing anything.
                    if (!Ol.h(this.xmlNode))
                    {
                        targetNode = Ibh.s(this.document, this.xmlNode, this.knownNamespaces);
                        if (!yW.Oi(targetNode))
                        {
                            Ol.C(39845896, "XML element not found: " + this.xmlNode);
                        }
                    }
                    else
                    {
                        targetNode = this.document.DocumentElement;
                    }

                    this.formatter.i(targetNode, null);
                    encryptor.MimeType = this.mimeType;
                    // Encrypts externalData rather than document content, labelled with mimeType.
                    encryptor.Encrypt(this.externalData);
                    this.ApplyEncryptedDataSettings(encryptor.EncryptedData);
                    // Save creates the EncryptedData element in this.document.
                    // FinalizeEncryptedData must come after it, because it works on the saved XML
                    // elements.
                    encryptedElement = encryptor.Save(this.document);
                    this.FinalizeEncryptedData(encryptor.EncryptedData);
                    // When the target fails the yW.Oi test, the encrypted element becomes a direct
                    // child of the document.
                    if (!yW.Oi(targetNode))
                    {
                        this.document.AppendChild(encryptedElement);
                    }
                    else
                    {
                        bool beforeTrailingText;
                        if (yW.Oi(targetNode.LastChild) && targetNode.LastChild.NodeType == 3)
                        {
                            string trailingText = Ol.T(targetNode.LastChild.NodeValue);
                            int trailingLength = trailingText != null ? trailingText.Length : 0;
                            beforeTrailingText = trailingLength == 0;
                        }
                        else
                        {
                            beforeTrailingText = false;
                        }

                        if (beforeTrailingText)
                        {
                            targetNode.InsertBefore(encryptedElement, targetNode.LastChild);
                        }
                        else
                        {
                            targetNode.AppendChild(encryptedElement);
                        }
                    }
                }
                else
                {
                    // Types 0 and 1 encrypt content already in the document and put the result
                    // where that content was.
                    if (encryptor.EncryptedDataType == 0)
                    {
                        // Type 0 looks up an element. The formatter gets the element's parent as
                        // the container and the element as the node to be replaced.
                        targetNode = Ibh.s(this.document, this.xmlNode, this.knownNamespaces);
                        if (!yW.Oi(targetNode))
                        {
                            Ol.C(39845896, "XML element not found: " + this.xmlNode);
                        }

                        this.formatter.i(targetNode.ParentNode, targetNode);
                    }
                    else
                    {
                        // Type 1 resolves the path with Ibh.i and reports a missing node rather
                        // than a missing element.
                        targetNode = Ibh.i(this.document, this.xmlNode, this.knownNamespaces);
                        if (!yW.Oi(targetNode))
                        {
                            Ol.C(39845896, "XML node not found: " + this.xmlNode);
                        }

                        this.formatter.i(targetNode, null);
                    }

                    encryptor.Encrypt(targetNode);
                    this.ApplyEncryptedDataSettings(encryptor.EncryptedData);
                    encryptedElement = encryptor.Save(this.document);
                    this.FinalizeEncryptedData(encryptor.EncryptedData);
                    if (encryptor.EncryptedDataType == 0)
                    {
                        // Type 0 swaps the element for the EncryptedData element inside its
                        // parent.
                        targetNode.ParentNode.ReplaceChild(encryptedElement, targetNode);
                    }
                    else
                    {
                        // For type 1 on an element, all children are removed, starting from the
                        // last one, and EncryptedData becomes the only child. On any other kind of
                        // node, the node itself is replaced.
                        if ((targetNode is SBXMLCore.TElXMLDOMElement))
                        {
                            while (true)
                            {
                                if (!yW.Oi(targetNode.LastChild))
                                {
                                    break;
                                }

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
            }
            catch (Os)
            {
                // Exceptions already of type Os pass through unchanged; any other exception goes
                // to yW.i with a generic encryption message.
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Failed to encrypt data");
            }

            // Saving happens inside the outer try, so the finally block still runs if saving
            // fails.
            this.SaveDocument();
        }
        finally
        {
            // Restores the data type that key-only mode changed, then sends the key data,
            // key-encryption data, encryptor and document through Ol.f.
            this.encryptedDataType = savedDataType;
            {
                object item = keyData;
                Ol.f(ref item);
                keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)item;
                item = kekData;
                Ol.f(ref item);
                kekData = (SBXMLSec.TElXMLKeyInfoSymmetricData)item;
                item = certificateData;
                Ol.f(ref item);
                certificateData = (SBXMLSec.TElXMLKeyInfoX509Data)item;
                item = encryptor;
                Ol.f(ref item);
                encryptor = (SBXMLEnc.TElXMLEncryptor)item;
                item = this.document;
                Ol.f(ref item);
                this.document = (SBXMLCore.TElXMLDOMDocument)item;
            }
        }

    }


    /// <summary>
    /// Property form of the getter/setter pair, with the same mapping of out-of-range values to 0.
    /// </summary>
    [OE("XMLEncryptedDataType")]
    public int EncryptedDataType
    {
        get
        {
            return this.GetEncryptedDataType();
        }

        set
        {
            this.SetEncryptedDataType(value);
        }

    }


    /// <summary>
    /// Property form of the getter/setter pair; only 0 and 1 are kept.
    /// </summary>
    [OE("XMLKeyEncryptionType")]
    public int KeyEncryptionType
    {
        get
        {
            return this.GetKeyEncryptionType();
        }

        set
        {
            this.SetKeyEncryptionType(value);
        }

    }


    /// <summary>
    /// Property form of the getter/setter pair; only 0 and 1 are kept.
    /// </summary>
    [OE("XMLKeyTransportMethod")]
    public int KeyTransportMethod
    {
        get
        {
            return this.GetKeyTransportMethod();
        }

        set
        {
            this.SetKeyTransportMethod(value);
        }

    }


    public override Of.BM am()
    {
        return XMLEncryptorCore.Factory.Instance;
    }


    /// <summary>
    /// Loads this.document from the first source that is set: file, then stream, then inputBytes. M
    /// is called with named hooks and the document before and after the load, and any failure goes
    /// to yW.i with a load message.
    /// </summary>
    private void LoadDocument()
    {
        try
        {
            this.M(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", (object)this.document);
            if (!Ol.h(this.inputFile))
            {
                this.document.LoadFromFile(this.inputFile, this.encoding, true);
            }
            else
            {
                System.IO.Stream source;
                if ((this.inputStream == null))
                {
                    // inputBytes are wrapped in a stream made by yW.i. That temporary stream goes
                    // through Ol.f in finally, while a caller-supplied inputStream is left to the
                    // caller.
                    source = yW.i(this.inputBytes);
                }
                else
                {
                    source = this.inputStream;
                }

                try
                {
                    this.document.LoadFromStream(source, this.encoding, true);
                }
                finally
                {
                    if ((source != this.inputStream))
                    {
                        object item = source;
                        Ol.f(ref item);
                        source = (System.IO.Stream)item;
                    }
                }
            }

            this.M(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", (object)this.document);
        }
        catch (Exception ex)
        {
            yW.i(ex, "Failed to load the file");
        }

    }


    /// <summary>
    /// Writes this.document to outputFile, otherwise to outputStream, otherwise to a MemoryStream
    /// whose content becomes outputBytes.
    /// </summary>
    private void SaveDocument()
    {
        try
        {
            this.M(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", (object)this.document);
            // WriteBOM is set before choosing a target, so it applies to all three targets.
            this.document.WriteBOM = this.writeBOM;
            if (!Ol.h(this.outputFile))
            {
                this.document.SaveToFile(this.outputFile, 0, this.encoding);
            }
            else
            {
                System.IO.Stream target;
                if ((this.outputStream == null))
                {
                    target = new System.IO.MemoryStream();
                }
                else
                {
                    target = this.outputStream;
                }

                try
                {
                    this.document.SaveToStream(target, 0, this.encoding);
                    // Only the memory target is read back; a caller's stream receives the data
                    // directly.
                    if ((this.outputStream == null))
                        this.outputBytes = yW.l(target);
                }
                finally
                {
                    // The MemoryStream goes through Ol.f after its bytes are taken; a caller's
                    // outputStream is left alone.
                    if ((target != this.outputStream))
                    {
                        object item = target;
                        Ol.f(ref item);
                        target = (System.IO.Stream)item;
                    }
                }
            }

        }
        catch (Exception ex)
        {
            yW.i(ex, "Failed to save the file");
        }

    }


    /// <summary>
    /// Copies prefix and ID settings onto the EncryptedData before Save. Empty ID strings leave
    /// those IDs as the encryptor set them.
    /// </summary>
    private void ApplyEncryptedDataSettings(SBXMLEnc.TElXMLEncryptedData data)
    {
        data.EncryptionPrefix = Ibh.vR(this.encryptionPrefix);
        data.SignaturePrefix = Ibh.vR(this.signaturePrefix);
        if (!Ol.h(this.encryptedDataID))
        {
            data.ID = this.encryptedDataID;
        }

        if (!Ol.h(this.encryptedKeyID))
        {
            data.EncryptedKey.ID = this.encryptedKeyID;
        }

        if (!Ol.h(this.keyInfoID))
        {
            data.KeyInfo.ID = this.keyInfoID;
        }

        if (!Ol.h(this.encryptedKeyInfoID))
        {
            data.EncryptedKey.KeyInfo.ID = this.encryptedKeyInfoID;
        }

    }


    /// <summary>
    /// Adjusts the output after Save: it can move the EncryptedKey element under
    /// encryptedKeyXMLElement, then adds custom XML to the EncryptedData and EncryptedKey elements
    /// through Ibh.h.
    /// </summary>
    private void FinalizeEncryptedData(SBXMLEnc.TElXMLEncryptedData data)
    {
        if (!Ol.h(this.encryptedKeyXMLElement) && yW.Oi(data.EncryptedKey.XMLElement))
        {
            SBXMLCore.TElXMLDOMNode keyParent = Ibh.s(this.document, this.encryptedKeyXMLElement, this.knownNamespaces);
            if (!yW.Oi(keyParent))
            {
                Ol.C(39845896, "XML element not found: " + this.encryptedKeyXMLElement);
            }

            // DetachChild removes the EncryptedKey from where Save placed it, and AppendChild adds
            // it as the last child of the target.
            keyParent.AppendChild(data.EncryptedKey.XMLElement.ParentNode.DetachChild(data.EncryptedKey.XMLElement));
        }

        if (yW.Oi(data.XMLElement) && !Ol.h(this.keyInfoCustomXML))
        {
            Ibh.h(data.XMLElement, this.keyInfoCustomXML);
        }

        if (yW.Oi(data.EncryptedKey.XMLElement) && !Ol.h(this.encryptedKeyInfoCustomXML))
        {
            Ibh.h(data.EncryptedKey.XMLElement, this.encryptedKeyInfoCustomXML);
        }

    }

    /// <summary>
    /// Creates XMLEncryptorCore instances for the base framework. The static constructor builds one
    /// Instance, and am() returns it.
    /// </summary>
    public class Factory
        : yZ.By
    {

        internal static readonly XMLEncryptorCore.Factory Instance;
        public Factory()
        {
        }


        public override Type az()
        {
            return typeof (XMLEncryptorCore);
        }


        static Factory()
        {
            Factory.Instance = new XMLEncryptorCore.Factory();
        }


        /// <summary>
        /// Both arguments go straight to the core constructor, where the first may become the event
        /// sink.
        /// </summary>
        public override object y(object d, object e)
        {
            return new XMLEncryptorCore(d, e);
        }


        public override void LN()
        {
            base.LN();
        }


        public override void LD()
        {
            base.LD();
        }

    }

}

/// <summary>
/// Marker class that carries only its Ok attribute name and an empty constructor. The ...Enum
/// classes after it have the same shape.
/// </summary>
[Ok("PDFSignatureTypes")]
public class PDFSignatureTypesEnum
{

    public PDFSignatureTypesEnum()
    {
    }
}

[Ok("PAdESSignatureLevels")]
public class PAdESSignatureLevelsEnum
{

    public PAdESSignatureLevelsEnum()
    {
    }
}

[Ok("PDFSignatureAllowedChange")]
public class PDFSignatureAllowedChangeEnum
{

    public PDFSignatureAllowedChangeEnum()
    {
    }
}

[Ok("PDFWidgetImageType")]
public class PDFWidgetImageTypeEnum
{

    public PDFWidgetImageTypeEnum()
    {
    }
}

[Ok("PDFWidgetBackgroundStyle")]
public class PDFWidgetBackgroundStyleEnum
{

    public PDFWidgetBackgroundStyleEnum()
    {
    }
}

[Ok("PDFWidgetPositionAnchor")]
public class PDFWidgetPositionAnchorEnum
{

    public PDFWidgetPositionAnchorEnum()
    {
    }
}

[Ok("PDFSignatureSizeEstimationStrategy")]
public class PDFSignatureSizeEstimationStrategyEnum
{

    public PDFSignatureSizeEstimationStrategyEnum()
    {
    }
}

[Ok("PDFEncryptionType")]
public class PDFEncryptionTypeEnum
{

    public PDFEncryptionTypeEnum()
    {
    }
}

[Ok("PDFTextObjectEncoding")]
public class PDFTextObjectEncodingEnum
{

    public PDFTextObjectEncodingEnum()
    {
    }
}

[Ok("PDFEncryptionPermissions")]
public class PDFEncryptionPermissionsEnum
{

    public PDFEncryptionPermissionsEnum()
    {
    }
}

[Ok("PDFWidgetRenderOptions")]
public class PDFWidgetRenderOptionsEnum
{

    public PDFWidgetRenderOptionsEnum()
    {
    }
}

/// <summary>
/// Snapshot of a PDF security handler's settings, filled by Load and read through getters. Reset
/// gives the values used when no handler is present.
/// </summary>
public class PDFEncryptionProps
    : OT
{

    public yZ owner;
    public int encryptionType;
    public int encryptionAlgorithm;
    public bool encryptMetadata;
    public int keyBits;
    public string customHandlerName;
    public bool latestRevision;
    public int permissions;
    /// <summary>
    /// Sets type 0 and algorithm code 32767 as the no-handler values. owner is not touched.
    /// </summary>
    public void Reset()
    {
        this.encryptionType = 0;
        this.encryptMetadata = false;
        this.permissions = 0;
        this.encryptionAlgorithm = 32767;
        this.keyBits = 0;
        this.customHandlerName = "";
        this.latestRevision = false;
    }


    /// <summary>
    /// A null handler resets all fields. Otherwise a password handler gives type 1 and any other
    /// handler gives type 2.
    /// </summary>
    public void Load(SBPDF.TElPDFSecurityHandler handler)
    {
        if (handler == null)
        {
            this.Reset();
        }
        else
        {
            if ((handler is SBPDFSecurity.TElPDFPasswordSecurityHandler))
            {
                this.encryptionType = 1;
            }
            else
            {
                this.encryptionType = 2;
            }

            this.encryptMetadata = handler.EncryptMetadata;
            this.encryptionAlgorithm = handler.StreamEncryptionAlgorithm;
            // Key bits are kept only for algorithm code 28673 and read as 0 for every other code.
            if (this.encryptionAlgorithm == 28673)
            {
                this.keyBits = handler.StreamEncryptionKeyBits;
            }
            else
            {
                this.keyBits = 0;
            }

            this.customHandlerName = handler.CustomName;
            // latestRevision is true unless the algorithm is 28679 on a password handler, where it
            // needs revision 6. For example, revision 5 gives false, and any other algorithm gives
            // true.
            if ((this.encryptionAlgorithm == 28679) && (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler))
            {
                this.latestRevision = (handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
            }
            else
            {
                this.latestRevision = true;
            }

            // Permissions are read only from password handlers, converted with Ivs.eY. For other
            // handlers the previous value stays.
            if ((handler is SBPDFSecurity.TElPDFPasswordSecurityHandler))
                this.permissions = Ivs.eY((handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions);
        }

    }


    public override OT aQ()
    {
        return new PDFEncryptionProps();
    }


    /// <summary>
    /// Only checks that the source is a PDFEncryptionProps and calls Ol.x otherwise; no fields are
    /// copied here.
    /// </summary>
    public override void Dv(OT a)
    {
        if (!(a is PDFEncryptionProps))
        {
            Ol.x();
        }

    }


    public PDFEncryptionProps()
    {
        this.owner = null;
        this.Reset();
    }


    public override void av()
    {
        base.av();
    }


    public int GetEncryptionType()
    {
        return this.encryptionType;
    }


    /// <summary>
    /// Code 29956 is reported with the fixed name AES256-GCM; every other code is named by IIh.BA.
    /// </summary>
    public string GetEncryptionAlgorithm()
    {
        if (this.encryptionAlgorithm == 29956)
        {
            return "AES256-GCM";
        }
        else
        {
            return IIh.BA(this.encryptionAlgorithm);
        }

    }


    public bool GetEncryptMetadata()
    {
        return this.encryptMetadata;
    }


    public int GetPermissions()
    {
        return this.permissions;
    }

}

/// <summary>
/// List of PDFEncryptionProps. aI makes an empty list of the same kind and ay a new item, and DI
/// calls Ol.x for a source of another list type before the base class handles it.
/// </summary>
public class PDFEncryptionPropsList
    : OW, IList
{

    public override OW aI()
    {
        return new PDFEncryptionPropsList();
    }


    public override OT ay()
    {
        return new PDFEncryptionProps();
    }


    public PDFEncryptionPropsList()
    {
    }


    public override void av()
    {
        base.av();
    }


    public override void DI(OW a)
    {
        if (!(a is PDFEncryptionPropsList))
        {
            Ol.x();
        }

        base.DI(a);
    }

}

/// <summary>
/// Page geometry read from a TElPDFPageInfo. Load rounds the box coordinates to integers.
/// </summary>
public class PDFPageProps
    : OT
{

    public int cropLLX;
    public int cropLLY;
    public int cropURX;
    public int cropURY;
    public int height;
    public int width;
    public int rotate;
    public int mediaLLX;
    public int mediaLLY;
    public int mediaURX;
    public int mediaURY;
    public void Load(SBPDF.TElPDFPageInfo page)
    {
        // Height, width and rotation are read outside the try, so errors from them do not reach
        // the exception handler.
        this.height = page.Height;
        this.width = page.Width;
        this.rotate = page.Rotate;
        try
        {
            // Math.Round uses banker's rounding by default, so 10.5 gives 10 and 11.5 gives 12.
            this.cropLLX = (int)System.Math.Round(page.CropLLX);
            this.cropLLY = (int)System.Math.Round(page.CropLLY);
            this.cropURX = (int)System.Math.Round(page.CropURX);
            this.cropURY = (int)System.Math.Round(page.CropURY);
            this.mediaLLX = (int)System.Math.Round(page.MediaLLX);
            this.mediaLLY = (int)System.Math.Round(page.MediaLLY);
            this.mediaURX = (int)System.Math.Round(page.MediaURX);
            this.mediaURY = (int)System.Math.Round(page.MediaURY);
        }
        catch (Exception ex)
        {
            // The exception is rethrown only when DefaultExceptionHandler returns true. Otherwise
            // fields already set keep their new values and the rest keep their previous ones.
            if(SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                throw;
        }

    }


    public override OT aQ()
    {
        return new PDFPageProps();
    }


    /// <summary>
    /// Only checks that the source is a PDFPageProps and calls Ol.x otherwise; no fields are copied
    /// here.
    /// </summary>
    public override void Dv(OT a)
    {
        if (!(a is PDFPageProps))
        {
            Ol.x();
        }

    }


    public PDFPageProps()
    {
    }


    public override void av()
    {
        base.av();
    }


    public int GetCropLLX()
    {
        return this.cropLLX;
    }


    public int GetCropLLY()
    {
        return this.cropLLY;
    }


    public int GetCropURX()
    {
        return this.cropURX;
    }


    public int GetCropURY()
    {
        return this.cropURY;
    }


    public int GetHeight()
    {
        return this.height;
    }


    public int GetWidth()
    {
        return this.width;
    }


    public int GetRotate()
    {
        return this.rotate;
    }


    public int GetMediaLLX()
    {
        return this.mediaLLX;
    }


    public int GetMediaLLY()
    {
        return this.mediaLLY;
    }


    public int GetMediaURX()
    {
        return this.mediaURX;
    }


    public int GetMediaURY()
    {
        return this.mediaURY;
    }

}

/// <summary>
/// List of PDFPageProps. aI makes an empty list of the same kind and ay a new item, and DI calls
/// Ol.x for a source of another list type before the base class handles it.
/// </summary>
public class PDFPagePropsList
    : OW, IList
{

    public override OW aI()
    {
        return new PDFPagePropsList();
    }


    public override OT ay()
    {
        return new PDFPageProps();
    }


    public PDFPagePropsList()
    {
    }


    public override void av()
    {
        base.av();
    }


    public override void DI(OW a)
    {
        if (!(a is PDFPagePropsList))
        {
            Ol.x();
        }

        base.DI(a);
    }

}

}
