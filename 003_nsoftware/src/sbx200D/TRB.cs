/*
 * Loads an Office document from a file name, a caller's stream or a byte array, answers
 * string-keyed property reads about its signature lines, and reports its format. A caller sets one
 * input with s, f or w, then calls m() to open the document into dkz, reads values through Cv or
 * I, and finishes with g() to close it. dkz and dla are shared by these methods: dla holds
 * whichever stream was handed to Open. dla is released in g() and on load failure only when it is
 * not the caller's own stream dld. SU releases dkz before the base cleanup runs.
 */
using SBOffice;
using SBOfficeSecurity;
using System;
using System.IO;
namespace sbx200d
{
  public class TRB : Cd
  {
    /// <summary>
    /// The opened document, null until m() creates it; m(string) and w() treat null as nothing
    /// loaded.
    /// </summary>
    protected TElOfficeDocument dkz;
    /// <summary>
    /// The stream actually given to Open, either dld itself or one built by Cj.c from dlc; only the
    /// second kind is ever passed to ga.L by this class.
    /// </summary>
    protected Stream dla;
    protected string dlb;
    /// <summary>
    /// Byte-array input, used only when neither a file name nor the stream dld is set.
    /// </summary>
    protected byte[] dlc;
    protected Stream dld;
    /// <summary>
    /// Temporary path, read and written as the TempPath property through df_.
    /// </summary>
    protected string dle;

    protected void m()
    {
      // A byte array of length zero counts the same as no byte array in this check.
      if (ga.f(this.dlb) && this.dld == null && (this.dlc == null || this.dlc.Length == 0))
        ga.I(0x100002, "Neither input filename nor an input stream have been provided");
      // A file name with a stream is refused, but a file name with bytes passes, and the bytes are
      // then ignored because the file-name branch below is taken first.
      if (!ga.f(this.dlb) && this.dld != null)
        ga.I(0x100002, "Either input filename or input stream should be specified, but not both");
      // Existence is checked before the document object is created, so a missing file leaves dkz
      // untouched.
      if (!ga.f(this.dlb) && !File.Exists(this.dlb))
        ga.I(0x1700001, "The input file does not exist");
      this.dkz = new TElOfficeDocument();
      try
      {
        if (!ga.f(this.dlb))
          this.dkz.Open(this.dlb, true);
        else
        {
          // When both a stream and bytes are set, the stream dld wins and dlc is not used.
          if (this.dld == null)
            this.dla = Cj.c(this.dlc);
          else
            this.dla = this.dld;
          this.dkz.Open(this.dla, false, true);
        }
      }
      catch (Exception error)
      {
        // On failure the document, and the stream built from dlc if there is one, go through ga.L
        // before Cj.s reports the error; the caller's stream dld is left alone.
        object document = this.dkz;
        ga.L(ref document);
        this.dkz = (TElOfficeDocument)document;
        if (this.dla != null && !object.ReferenceEquals(this.dla, this.dld))
        {
          object stream = this.dla;
          ga.L(ref stream);
          this.dla = null;
        }
        Cj.s(error, "Failed to load the Office file");
      }
    }

    /// <summary>
    /// Closes the document opened by m(); the finally block releases dkz and a self-built stream
    /// even when Close fails. dkz is used without a null check, so this must follow a successful
    /// m().
    /// </summary>
    protected void g()
    {
      try
      {
        this.dkz.Close();
      }
      finally
      {
        object document = this.dkz;
        ga.L(ref document);
        this.dkz = (TElOfficeDocument)document;
        if (this.dla != null && !object.ReferenceEquals(this.dla, this.dld))
        {
          object stream = this.dla;
          ga.L(ref stream);
          this.dla = null;
        }
      }
    }
    /// <summary>
    /// Answers reads of SignatureLine properties, optionally carrying a signature-line index. Each
    /// value is converted through Sl().CH.
    /// </summary>
    protected string m(string name)
    {
      string result = null;
      try
      {
        // SignatureLineCount is answered before the document check below, so with nothing loaded
        // it yields 0 rather than an empty string.
        if (SBStrUtils.__Global.StringEquals(name, "SignatureLineCount", true))
        {
          if (this.dkz == null || this.dkz.OpenXMLDocument == null)
            result = Sl().CH(0L);
          else
            result = Sl().CH((long)this.dkz.OpenXMLDocument.SignatureLineCount);
          return result;
        }
        if (this.dkz == null || this.dkz.OpenXMLDocument == null)
        {
          result = Sl().CH("");
          return result;
        }
        string propertyName;
        int index;
        // When ga.u accepts the name, the base property name and the index come from ga.t and
        // ga.Q; otherwise the whole name is used with index 0.
        if (ga.u(name))
        {
          propertyName = ga.t(name);
          index = ga.Q(name);
        }
        else
        {
          propertyName = name;
          index = 0;
        }
        // The index must lie in 0..SignatureLineCount-1. With 2 lines, index 2 is refused; with no
        // lines, even an unindexed name (index 0) is refused.
        if (index < 0 || index >= this.dkz.OpenXMLDocument.SignatureLineCount)
          ga.I(0x100004, "Property index out of bound");
        TElOfficeOpenXMLSignatureLine signatureLine = this.dkz.OpenXMLDocument[index];
        if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAllowComments", true))
          result = Sl().CH(signatureLine.AllowComments);
        else
        {
          if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAdditionalSignatureInfo", true))
            result = Sl().CH(signatureLine.AdditionalSignatureInfo);
          else
          {
            if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineID", true))
              result = Sl().CH(signatureLine.ID);
            else
            {
              if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineImageData", true))
                result = Sl().CH(signatureLine.ImageData);
              else
              {
                if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderId", true))
                  result = Sl().CH(signatureLine.SignatureProviderId);
                else
                {
                  if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderUrl", true))
                    result = Sl().CH(signatureLine.SignatureProviderUrl);
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineShowSignDate", true))
                      result = Sl().CH(signatureLine.ShowSignDate);
                    else
                    {
                      if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigningInstructions", true))
                        result = Sl().CH(signatureLine.SigningInstructions);
                      else
                      {
                        if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner", true))
                          result = Sl().CH(signatureLine.SuggestedSigner);
                        else
                        {
                          if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner2", true))
                            result = Sl().CH(signatureLine.SuggestedSigner2);
                          else
                          {
                            if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSignerEmail", true))
                              result = Sl().CH(signatureLine.SuggestedSignerEmail);
                            else
                            {
                              // A line counts as signed whenever it has a signature handler
                              // attached.
                              if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigned", true))
                                result = Sl().CH(signatureLine.SignatureHandler != null);
                              else
                              {
                                if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureIndex", true))
                                {
                                  // -1 stays when the line has no handler or its handler is not
                                  // found. Otherwise the result is the position of that same
                                  // object among the document's handlers, e.g. 2 when it is the
                                  // third.
                                  int signatureIndex = -1;
                                  if (signatureLine.SignatureHandler != null)
                                  {
                                    int handlerCount = this.dkz.OpenXMLDocument.SignatureHandlerCount;
                                    for (int i = 0; i < handlerCount; i++)
                                    {
                                      if (object.ReferenceEquals(((TElOfficeOpenXMLPackage)this.dkz.OpenXMLDocument)[i], signatureLine.SignatureHandler))
                                      {
                                        signatureIndex = i;
                                        break;
                                      }
                                    }
                                  }
                                  result = Sl().CH((long)signatureIndex);
                                }
                                else
                                {
                                  // Unknown names reach ga.r with the full name as given, index
                                  // part included.
                                  ga.r("Unknown config property name: " + name);
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (gY)
      {
        // gY exceptions pass through unchanged, while any other exception is handed to Cj.R with
        // code 0x100004 and "Invalid value".
        throw;
      }
      catch (Exception error)
      {
        Cj.R(error, 0x100004, "Invalid value");
      }
      return result;
    }

    public string E()
    {
      return this.dlb;
    }

    public void s(string fileName)
    {
      this.dlb = fileName;
    }

    public Stream L()
    {
      return this.dld;
    }

    public void f(Stream stream)
    {
      this.dld = stream;
    }

    public byte[] k()
    {
      return this.dlc;
    }

    public void w(byte[] bytes)
    {
      // Stores the result of ga.OQ(bytes) rather than the argument itself.
      this.dlc = ga.OQ(bytes);
    }

    public string V()
    {
      return this.dle;
    }

    public void P(string tempPath)
    {
      this.dle = tempPath;
    }
    /// <summary>
    /// Reports the loaded document's format: DocumentFormat values 1 to 4 are returned as they are,
    /// while any other value, or no document, gives 0.
    /// </summary>
    public int w()
    {
      int result;
      if (this.dkz == null)
      {
        result = 0;
        return result;
      }
      if ((int)this.dkz.DocumentFormat == 1)
        result = 1;
      else
      {
        if ((int)this.dkz.DocumentFormat == 2)
          result = 2;
        else
        {
          if ((int)this.dkz.DocumentFormat == 3)
            result = 3;
          else
          {
            if ((int)this.dkz.DocumentFormat == 4)
              result = 4;
            else
            {
              result = 0;
            }
          }
        }
      }
      return result;
    }

    protected override string Cv(string propertyName)
    {
      // Every name starting with SignatureLine, SignatureLineCount included, is routed to
      // m(string); TempPath is read from df_ here; all other names go to the base.
      if (SBStrUtils.__Global.StringStartsWith(propertyName, "SignatureLine", true))
        return this.m(propertyName);
      else
      {
        if (SBStrUtils.__Global.StringEquals(propertyName, "TempPath", true))
          return Sl().CH(this.df_);
      }

      return base.Cv(propertyName);
    }

    protected override void G(string propertyName, string value)
    {
      // Writing TempPath converts the text through Sl().n and stores it through df_, which changes
      // dle.
      if (SBStrUtils.__Global.StringEquals(propertyName, "TempPath", true))
        this.df_ = Sl().n(value);
      else
      {
        base.G(propertyName, value);
      }
    }

    /// <summary>
    /// Starts with no document or streams and with an empty file name and temp path; dlc keeps its
    /// default null. SBOfficeSecurity initialization runs on every construction.
    /// </summary>
    public TRB(object disposing, object isSystemDispose) : base(disposing, isSystemDispose)
    {
      {
        this.dkz = null;
        this.dla = null;
        this.dlb = "";
        this.dld = null;
        this.dle = "";
        SBOfficeSecurity.__Global.Initialize();
      }
    }

    /// <summary>
    /// Only dkz is released here; dla is not touched before the base cleanup.
    /// </summary>
    public override void SU()
    {
      object document = this.dkz;
      ga.L(ref document);
      this.dkz = (TElOfficeDocument)document;
      base.SU();
    }

    /// <summary>
    /// Forwards to V and P, so it always reflects dle.
    /// </summary>
    [gN()]
    protected string df_
    {
      get
      {
        TRB owner = this;
        return owner.V();
      }

      set
      {
        TRB owner = this;
        owner.P(value);
      }
    }

    /// <summary>
    /// Exposes w() under the name OfficeDocumentFormat.
    /// </summary>
    [gu("OfficeDocumentFormat")]
    public int I
    {
      get
      {
        TRB owner = this;
        return owner.w();
      }
    }
    /// <summary>
    /// Returns the single shared IR instance IR.d, which Cv, G and m(string) use to convert values.
    /// </summary>
    public override gq.VR Sl()
    {
      return TRB.IR.d;
    }
    /// <summary>
    /// Descriptor for TRB: SW reports the TRB type, O builds a new TRB passing both arguments to
    /// the constructor, and SA and Sp only defer to the base.
    /// </summary>
    public class IR : Cd.VN
  {
      internal static readonly TRB.IR d = new TRB.IR();
      public IR() : base()
      {
      }

      public override Type SW()
      {
        return typeof(TRB);
      }
      public override object O(object disposing, object isSystemDispose)
      {
        return new TRB(disposing, isSystemDispose);
      }
      public override void SA()
      {
        base.SA();
      }
      public override void Sp()
      {
        base.Sp();
      }
    }
  }
}
