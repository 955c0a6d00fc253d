/*
 * Shared base for components that work on Office document signatures. It keeps the input source (a
 * file name, a byte array or a stream) and the open document, and answers signature-line, TempPath
 * and document-format queries through the property hooks. OpenDocument checks the inputs, opens
 * the document from a file or a work stream, and releases what it created if opening fails.
 * CloseDocument closes the document and releases the same objects. GetSignatureLineProperty and
 * GetDocumentFormat return only fallback values unless the document is open.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SBConstants;
using SBStrUtils;
using SBUtils;

using SBXMLSec;
using SBALDAP;
using SBCryptoProv;
using SBPEM;
using SBCryptoKeyStorages;
using SBPKIStorages;
using SBPKCS12;
using SBASN1;
using SBASN1Tree;
using SBASN1Templates;
using SBConstants;
using SBHash;
using SBX509;
using SBCRL;
using SBCMSStructs;
using SBCMSUtils;
using SBPublicKeyCrypto;
using SBHTTPUtils;
using SBOCSP;
using SBLDAPUtils;
using SBTSPClient;
using SBCryptoObjProvider;
using SBSMIMEProvider;
using SBKeychainStorage;
using SBCAPICrypto;
using SBWinCrypt;
using SBCNGCrypto;
using SBCNGNative;
using SBXMLUtils;
using SBXMLDefs;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSig;
using SBLDIF;
using SBStrUtils;
using SBOfficeUtils;
using SBOffice;
using SBOfficeSecurity;
using SBOfficeCrypt;
using SBXPath;
namespace sbx200N
{
  /// <summary>
  /// Component base built on fl. oB ties it to the shared ComponentInfo instance.
  /// </summary>
  public class OfficeSignatureBase : fl
  {
    protected SBOffice.TElOfficeDocument document;
    /// <summary>
    /// The stream the document was opened from. It is either the caller's inputStream or one built
    /// here from inputBytes, and only the built one is released by this class.
    /// </summary>
    protected System.IO.Stream workStream;
    protected string inputFile = "";
    protected byte[] inputBytes = null;
    protected System.IO.Stream inputStream = null;
    protected string tempPath = "";
    /// <summary>
    /// Must run before any signature-line or format query can see real values. The checks give
    /// codes 1048578 for a missing or conflicting source and 24117249 for a file that does not
    /// exist.
    /// </summary>
    protected void OpenDocument()
    {
      // Input bytes count only when they are non-null and non-empty. The checks never compare
      // inputFile with inputBytes, so when both are given, the file branch below is taken.
      if ((Di.N(inputFile)) && (((inputBytes == null) || (inputBytes.Length == 0))) && (inputStream == null))
        Di.w(1048578,"Neither input filename nor an input stream have been provided");
      if ((!Di.N(inputFile)) && (inputStream != null))
        Di.w(1048578,"Either input filename or input stream should be specified, but not both");
      if ((!Di.N(inputFile)) && (!(System.IO.File.Exists(inputFile))))
        Di.w(24117249,"The input file does not exist");
      document = new SBOffice.TElOfficeDocument();
      try
      {
        if (!Di.N(inputFile))
          document.Open(inputFile, true);
        else
        {
          // With no stream, the byte array is wrapped by fQ.r into a work stream. Otherwise the
          // caller's own stream is used as is.
          if (inputStream == null)
            workStream = fQ.r(inputBytes);
          else
            workStream = inputStream;
          document.Open(workStream, false, true);
        }
      }
      catch(System.Exception ex)
      {
        // On failure, the partly built document goes through Di.L and is reassigned from the ref
        // argument before the error is reported by fQ.S.
        object obj = document;
        Di.L(ref obj);
        document = (SBOffice.TElOfficeDocument)obj;
        // The comparison with inputStream keeps the caller's stream out of Di.L. Only a stream
        // built from inputBytes is handed over and cleared.
        if (workStream != null && workStream != inputStream)
        {
          obj = workStream;
          Di.L(ref obj);
          workStream = null;
        }
        fQ.S(ex, "Failed to load the Office file");
      }
    }

    /// <summary>
    /// Call only after OpenDocument. If document is null, the Close call raises
    /// NullReferenceException, but the finally block still runs.
    /// </summary>
    protected void CloseDocument()
    {
      try
      {
        document.Close();
      }
      finally
      {
        // Runs even when Close throws. It releases the document and a work stream that was built
        // from bytes, and leaves the caller's stream alone.
        object obj = document;
        Di.L(ref obj);
        document = (SBOffice.TElOfficeDocument)obj;
        if (workStream != null && workStream != inputStream)
        {
          obj = workStream;
          Di.L(ref obj);
          workStream = null;
        }
      }
    }

    /// <summary>
    /// Answers the names routed here by td. SignatureLineCount is answered first and does not need
    /// an index. Every other name needs an open Open XML document and a valid line index.
    /// </summary>
    protected string GetSignatureLineProperty(string propName)
    {
      string result = default(string);
      try
      {
        if (SBStrUtils.__Global.StringEquals(propName, "SignatureLineCount", true))
        {
          // Without an Open XML document, the count reads 0 rather than failing.
          if (!(((document != null) && (document.OpenXMLDocument != null))))
            result = oB().oi(0L);
          else
            result = oB().oi((long)(document.OpenXMLDocument.SignatureLineCount));
          return result;
        }
        // Any other signature-line name returns an empty value when no Open XML document is
        // loaded.
        if (!(((document != null) && (document.OpenXMLDocument != null))))
        {
          result = oB().oi("");
          return result;
        }
        int index;
        string name;
        if (Di.E(propName))
        {
          name = Di.q(propName);
          index = Di.S(propName);
        }
        else
        {
          name = propName;
          index = 0;
        }
        // The index must lie in [0, SignatureLineCount). With two lines, index 2 fails with code
        // 1048580.
        if ((index < 0) || (index >= document.OpenXMLDocument.SignatureLineCount))
          Di.w(1048580,"Property index out of bound");
        SBOffice.TElOfficeOpenXMLSignatureLine line = document.OpenXMLDocument[index];
        if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAllowComments", true))
          result = oB().oi(line.AllowComments);
        else
          if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAdditionalSignatureInfo", true))
            result = oB().oi(line.AdditionalSignatureInfo);
          else
            if (SBStrUtils.__Global.StringEquals(name, "SignatureLineID", true))
              result = oB().oi(line.ID);
            else
              if (SBStrUtils.__Global.StringEquals(name, "SignatureLineImageData", true))
                result = oB().oi(line.ImageData);
              else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderId", true))
                  result = oB().oi(line.SignatureProviderId);
                else
                  if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderUrl", true))
                    result = oB().oi(line.SignatureProviderUrl);
                  else
                    if (SBStrUtils.__Global.StringEquals(name, "SignatureLineShowSignDate", true))
                      result = oB().oi(line.ShowSignDate);
                    else
                      if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigningInstructions", true))
                        result = oB().oi(line.SigningInstructions);
                      else
                        if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner", true))
                          result = oB().oi(line.SuggestedSigner);
                        else
                          if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner2", true))
                            result = oB().oi(line.SuggestedSigner2);
                          else
                            if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSignerEmail", true))
                              result = oB().oi(line.SuggestedSignerEmail);
                            else
                              if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigned", true))
                                result = oB().oi(line.SignatureHandler != null);
                              else
                                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureIndex", true))
                                {
                                  // Stays -1 when the line is unsigned, or when its handler is not
                                  // found among the package's handlers.
                                  int signatureIndex = -1;
                                  if (line.SignatureHandler != null)
                                  {
                                    // Linear search by reference over the package's signature
                                    // handlers. For example, when the line's handler is the second
                                    // one, the result is 1.
                                    for (int i = 0, last = document.OpenXMLDocument.SignatureHandlerCount - 1; i <= last; i++)
                                      if (((SBOffice.TElOfficeOpenXMLPackage)document.OpenXMLDocument)[i] == line.SignatureHandler)
                                      {
                                        signatureIndex = i;
                                        break;
                                      }
                                  }
                                  result = oB().oi((long)(signatureIndex));
                                }
                                else
                                  Di.T("Unknown config property name: " + propName);
      }
      catch(DT)
      {
        // DT exceptions pass through unchanged. Any other exception is wrapped by fQ.A with code
        // 1048580.
        throw ;
      }
      catch(System.Exception ex)
      {
        fQ.A(ex, 1048580, "Invalid value");
      }
      return result;
    }
    public string GetInputFile()
    {
      return inputFile;
    }

    public void SetInputFile(string value)
    {
      inputFile = value;
    }

    public System.IO.Stream GetInputStream()
    {
      return inputStream;
    }

    public void SetInputStream(System.IO.Stream value)
    {
      inputStream = value;
    }

    public byte[] GetInputBytes()
    {
      return inputBytes;
    }

    /// <summary>
    /// The given array goes through Di.xE before it is stored.
    /// </summary>
    public void SetInputBytes(byte[] value)
    {
      inputBytes = Di.xE(value);
    }

    public string GetTempPath()
    {
      return tempPath;
    }

    public void SetTempPath(string value)
    {
      tempPath = value;
    }

    /// <summary>
    /// Maps the open document's format to a code: Open XML 1, OpenOffice 2, binary XML 3, XPS 4. It
    /// returns 0 when no document is open or the format is none of these.
    /// </summary>
    public int GetDocumentFormat()
    {
      int result;
      if (document == null)
      {
        result = 0;
        return result;
      }
      if ((document.DocumentFormat) == (SBOffice.IElOfficeDocumentFormat.sfOpenXML))
        result = 1;
      else
        if ((document.DocumentFormat) == (SBOffice.IElOfficeDocumentFormat.sfOpenOffice))
          result = 2;
        else
          if ((document.DocumentFormat) == (SBOffice.IElOfficeDocumentFormat.sfBinaryXML))
            result = 3;
          else
            if ((document.DocumentFormat) == (SBOffice.IElOfficeDocumentFormat.sfXPS))
              result = 4;
            else
              result = 0;
      return result;
    }

    /// <summary>
    /// Names that begin with SignatureLine, including SignatureLineCount, go to
    /// GetSignatureLineProperty. TempPath is converted through oB().oi, and any other name goes to
    /// the base.
    /// </summary>
    protected override string td(string d)
    {
      OfficeSignatureBase _ = this;
      if (SBStrUtils.__Global.StringStartsWith(d, "SignatureLine", true))
        return _.GetSignatureLineProperty(d);
      else
        if (SBStrUtils.__Global.StringEquals(d, "TempPath", true))
          return oB().oi(_.TempPath);
        else
          return base.td(d);
    }
    /// <summary>
    /// Only TempPath is writable here. Signature-line names have no setter branch, so they fall
    /// through to base.s like any unknown name.
    /// </summary>
    protected override void s(string d, string e)
    {
      OfficeSignatureBase _ = this;
      if (SBStrUtils.__Global.StringEquals(d, "TempPath", true))
        _.TempPath = oB().A(e);
      else
        base.s(d, e);
    }

    /// <summary>
    /// Clears the document and input fields, then calls the SBOfficeSecurity Initialize routine so
    /// that setup happens before any document is opened.
    /// </summary>
    public OfficeSignatureBase(object owner, object data) : base(owner, data)
    {
      document = null;
      workStream = null;
      inputFile = "";
      inputStream = null;
      tempPath = "";
      SBOfficeSecurity.__Global.Initialize();
    }

    /// <summary>
    /// Passes the document through Di.L and reassigns it before base.oh runs.
    /// </summary>
    public override void oh()
    {
      object obj = document;
      Di.L(ref obj);
      document = (SBOffice.TElOfficeDocument)obj;
      base.oh();
    }


    [Dv]
    protected string TempPath
    {
      get
      {
        OfficeSignatureBase d = this;
        return d.GetTempPath();
      }

      set
      {
        OfficeSignatureBase d = this;
        d.SetTempPath(value);
      }

    }
    [DX("OfficeDocumentFormat")]
    public int OfficeDocumentFormat
    {
      get
      {
        OfficeSignatureBase d = this;
        return d.GetDocumentFormat();
      }

    }

    /// <summary>
    /// Every instance returns the same static ComponentInfo, so its conversions are shared.
    /// </summary>
    public override Dr.Az oB()
    {
      return OfficeSignatureBase.ComponentInfo.Instance;
    }
    /// <summary>
    /// Type descriptor for this component. oR reports OfficeSignatureBase, and C builds a new
    /// instance from the owner and data arguments.
    /// </summary>
    public class ComponentInfo : fl.Ay
    {
      public ComponentInfo()
      {
      }


      public override System.Type oR()
      {
        return typeof(OfficeSignatureBase);
      }
      internal static readonly OfficeSignatureBase.ComponentInfo Instance = new OfficeSignatureBase.ComponentInfo();

      public override object C(object d, object e)
      {
        return new OfficeSignatureBase(d, e);
      }

      public override void on()
      {
        base.on();
      }

      public override void ov()
      {
        base.ov();
      }

    }
  }

}
