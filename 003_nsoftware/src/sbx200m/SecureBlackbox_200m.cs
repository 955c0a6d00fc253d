/*
 * Wraps an Office document loader and the signature data it exposes in component-style classes.
 * WDQ takes its input from a file name, a stream or a byte buffer. Di opens that input into a
 * TElOfficeDocument. Wh and R answer named config properties: the signature-line properties and
 * TempPath. Du or MS then release the document, and Du also releases any stream WDQ built itself.
 * WDh and WDn are flat records filled from signature handlers and from signed parts or entries;
 * each resets to its defaults before being filled. WDp and WDt are typed lists of those records.
 */
using System;
using System.Collections;
using System.Collections.Generic;





namespace sbx200m
{
  [lC("OfficeEncryptionType")]
  public class WDB
  {
  }

  
  public class WDQ : lA
  {
    /// <summary>
    /// Gets Office document format.
    /// </summary>
    [lk("OfficeDocumentFormat")]
    public int A { get { return DZ(); } }

    [ln]
    protected string Q { get { return Dj(); } set { o(value); } }

    /// <summary>
    /// The loaded document; it stays null until Di runs and is released again by Du and MS.
    /// </summary>
    protected SBOffice.TElOfficeDocument dot;
    /// <summary>
    /// The stream actually handed to Open: either the caller's dox itself or one built from the
    /// buffer dow. The release code compares it with dox so that only a stream built here is
    /// released.
    /// </summary>
    protected System.IO.Stream dou;
    protected string dov;
    protected byte[] dow;
    /// <summary>
    /// The caller-supplied input stream; the release code in Di and Du never releases it.
    /// </summary>
    protected System.IO.Stream dox;
    protected string doy;


    /// <summary>
    /// Opens the input into dot, choosing the source in this order: the file name when lj.MA
    /// rejects dov, else the stream dox, else the buffer dow. Du is the matching call that closes
    /// the document.
    /// </summary>
    protected void Di()
    {
      // Validate
      if (lj.MA(dov) && (dox == null) && ((dow == null) || (dow.Length == 0))) lj.H(1048578, "Neither input filename nor an input stream have been provided");
      // A file name and a stream together are rejected. A buffer alongside either one is not
      // checked here; it is simply ignored because the file name or the stream wins.
      if ((!lj.MA(dov)) && (dox != null)) lj.H(1048578, "Either input filename or input stream should be specified, but not both");
      if ((!lj.MA(dov)) && (!System.IO.File.Exists(dov))) lj.H(24117249, "The input file does not exist");
      // Run
      dot = new SBOffice.TElOfficeDocument();
      try
      {
        if (!lj.MA(dov)) dot.Open(dov, true);
        else
        {
          // A buffer is turned into a stream through el.f only when there is no caller stream;
          // that stream is the one the release code treats as owned here.
          if (dox == null) dou = el.f(dow); else dou = dox;
          dot.Open(dou, false, true);
        }
      }
      catch (System.Exception E)
      {
        // lj.MY takes its argument by ref object, so the document goes through an object local and
        // is cast back into dot.
        object doc = dot;
        lj.MY(ref doc);
        dot = (SBOffice.TElOfficeDocument)doc;
        // On a failed open, only a stream built from the buffer is released; the caller's stream
        // is left alone before the error goes to el.c.
        if ((dou != null) && (dou != dox))
        {
          object stream = dou;
          lj.MY(ref stream);
          dou = null;
        }
        el.c(E, "Failed to load the Office file");
      }
    }

    /// <summary>
    /// Closes the document, then releases it and any stream built from the buffer. The release sits
    /// in finally so it still happens if Close throws. This expects Di to have succeeded: with dot
    /// null, Close throws NullReferenceException, though the finally block still runs.
    /// </summary>
    protected void Du()
    {
      try
      {
        dot.Close();
      }
      finally
      {
        object doc = dot;
        lj.MY(ref doc);
        dot = (SBOffice.TElOfficeDocument)doc;
        if ((dou != null) && (dou != dox))
        {
          object stream = dou;
          lj.MY(ref stream);
          dou = null;
        }
      }
    }

    /// <summary>
    /// Answers read-only signature-line properties. SignatureLineCount needs no index; every other
    /// property reads one line from the OpenXML document. A name that lj.Mt accepts carries its own
    /// index, otherwise index 0 is used.
    /// </summary>
    protected string r(string name)
    {
      string result = default(string);
      try
      {
        // SignatureLineCount is handled before the document check, so it returns 0 rather than an
        // empty value when nothing is loaded or the document is not OpenXML.
        if (SBStrUtils.__Global.StringEquals(name, "SignatureLineCount", true))
        {
          if ((dot == null) || (dot.OpenXMLDocument == null)) result = MG().WZ(0L);
          else result = MG().WZ((long)dot.OpenXMLDocument.SignatureLineCount);
          return result;
        }

        // Every other SignatureLine property returns an empty string when there is no OpenXML
        // document, before the index is even checked.
        if ((dot == null) || (dot.OpenXMLDocument == null)) { result = MG().WZ(""); return result; }

        string pname;
        int idx;
        if (lj.Mt(name))
        {
          pname = lj.Mp(name);
          idx = lj.Mn(name);
        }
        else
        {
          pname = name;
          idx = 0;
        }

        // The index must lie in [0, SignatureLineCount). For example, with 2 lines, indexes 0 and
        // 1 pass and 2 is reported as out of bounds. With no lines, even index 0 is rejected.
        if ((idx < 0) || (idx >= dot.OpenXMLDocument.SignatureLineCount)) lj.H(0x00100004, "Property index out of bound");

        SBOffice.TElOfficeOpenXMLSignatureLine line = dot.OpenXMLDocument[idx];
        if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineAllowComments", true)) result = MG().WZ(line.AllowComments);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineAdditionalSignatureInfo", true)) result = MG().WZ(line.AdditionalSignatureInfo);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineID", true)) result = MG().WZ(line.ID);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineImageData", true)) result = MG().WZ(line.ImageData);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSignatureProviderId", true)) result = MG().WZ(line.SignatureProviderId);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSignatureProviderUrl", true)) result = MG().WZ(line.SignatureProviderUrl);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineShowSignDate", true)) result = MG().WZ(line.ShowSignDate);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSigningInstructions", true)) result = MG().WZ(line.SigningInstructions);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSuggestedSigner", true)) result = MG().WZ(line.SuggestedSigner);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSuggestedSigner2", true)) result = MG().WZ(line.SuggestedSigner2);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSuggestedSignerEmail", true)) result = MG().WZ(line.SuggestedSignerEmail);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSigned", true)) result = MG().WZ(line.SignatureHandler != null);
        else if (SBStrUtils.__Global.StringEquals(pname, "SignatureLineSignatureIndex", true))
        {
          // Finds the line's signature by reference equality among the package's signature
          // handlers. The result stays -1 when the line has no handler or its handler is not in
          // that list; with handlers A and B and the line holding B, the result is 1.
          int i = -1;
          if (line.SignatureHandler != null)
            for (int i0 = 0, stop_i0 = (dot.OpenXMLDocument.SignatureHandlerCount - 1); i0 <= stop_i0; i0++)
              if (((SBOffice.TElOfficeOpenXMLPackage)dot.OpenXMLDocument)[i0] == line.SignatureHandler) { i = i0; break; }
          result = MG().WZ((long)i);
        }
        else lj.MS("Unknown config property name: " + name);
      }
      catch (jW) { throw; }
      catch (System.Exception E)
      {
        // jW exceptions were rethrown unchanged by the catch above. Any other failure, including a
        // bad index or an unknown name, is rewrapped through el.L with code 0x00100004.
        el.L(E, 0x00100004, "Invalid value");
      }

      return result;
    }

    /// <summary>
    /// Gets the office document file name.
    /// </summary>
    public string DV() { return dov; }

    /// <summary>
    /// Sets the office document file name.
    /// </summary>
    public void w(string value) { dov = value; }

    /// <summary>
    /// Gets the office document input stream.
    /// </summary>
    public System.IO.Stream De() { return dox; }

    /// <summary>
    /// Sets the office document input stream.
    /// </summary>
    public void T(System.IO.Stream value) { dox = value; }

    /// <summary>
    /// Gets the office document buffer.
    /// </summary>
    public byte[] Dl() { return dow; }

    /// <summary>
    /// Sets the office document buffer.
    /// </summary>
    public void a(byte[] value) { dow = lj.Dh(value); }

    /// <summary>
    /// Gets the office document temporary path.
    /// </summary>
    public string Dj() { return doy; }

    /// <summary>
    /// Sets the office document temporary path.
    /// </summary>
    public void o(string value) { doy = value; }

    /// <summary>
    /// Returns document format.
    /// </summary>
    public int DZ()
    {
      // Maps the document format to 1 for binary, 2 for OpenXML, 3 for OpenXPS and 4 for
      // OpenOffice. It returns 0 both when no document is loaded and for any other format.
      int result;
      // Validate State
      if (dot == null)
      {
        result = 0;
        return result;
      }

      // Calculate format
      if (dot.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary) result = 1;
      else if (dot.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML) result = 2;
      else if (dot.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXPS) result = 3;
      else if (dot.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenOffice) result = 4;
      else result = 0;
      return result;
    }

    protected override string Wh(string name)
    {
      // The prefix test is case-insensitive and also catches SignatureLineCount, so every
      // signature-line name, indexed or not, is answered by r.
      if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true)) return r(name);
      
      // TempPath is the one property handled here in both directions. It is read through Q and
      // converted by the type info from MG.
      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) return MG().WZ(Q);

      return base.Wh(name);
    }

    protected override void R(string name, string value)
    {
      // Only TempPath is writable at this level; every other name is passed to the base class.
      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) Q = MG().d(value); 
      else base.R(name, value);
    }



    /// <summary>
    /// Starts with no document and no input. The file name and temporary path start as empty
    /// strings rather than null.
    /// </summary>
    public WDQ(object parent, object context) : base(parent, context)
    {
      dot = null;
      dou = null;
      dov = "";
      dox = null;
      doy = "";

      // Initializes SBOfficeSecurity on every construction, before any document is opened.
      SBOfficeSecurity.__Global.Initialize();
    }


    /// <summary>
    /// Destructor
    /// </summary>
    public override void MS()
    {
      // Releases only the document; a stream built from a buffer is released only by Du or a
      // failed Di.
      object doc = dot;
      lj.MY(ref doc);
      dot = (SBOffice.TElOfficeDocument)doc;
      base.MS();
    }

    /// <summary>
    /// Every WDQ returns the same shared dW instance as its type info.
    /// </summary>
    public override lV.IW MG() { return WDQ.dW.D; }

    /// <summary>
    /// Type-info factory for WDQ: it reports the type and creates new instances with a parent and
    /// context.
    /// </summary>
    public class dW : lA.Ib
    {
      internal static readonly WDQ.dW D = new WDQ.dW();
      public dW() { }
      public override System.Type MO() { return typeof(WDQ ); }
      public override object i(object parent, object context) { return new WDQ (parent, context); }
      public override void MY() { base.MY(); }
      public override void MB() { base.MB(); }
    }
  }

  [lY("OfficeSignature", 0x00001101, "")]
  public class WDh : le
  {
    /// <summary>
    /// Fills the record from a signature handler after resetting it with v. The type checks run in
    /// order: the invalid-handler cases come first and set d to 4 with the handler's error message.
    /// The type code doz ends up as 1 for binary, 2 for binary XML, 3 for OpenXML, 4 for OpenXPS, 5
    /// for OpenOffice, and stays 0 for any other handler.
    /// </summary>
    public void a(SBOffice.TElOfficeCustomSignatureHandler handler)
    {
      v();

      if (handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
      {
        doz = 3;
        d = 4;
        D = (handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
      }
      else if (handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
      {
        doz = 1;
        d = 4;
        D = (handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
      }
      else if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        // The signature time is read for every OpenXML-base handler. A base handler that is
        // neither the OpenXML nor the OpenXPS subtype keeps only this time, with doz left at 0.
        S = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
        if (handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
        {
          doz = 3;
          X = (handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).DigestMethod;
          dpc = (handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1.Included;
          f = (handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1.SignatureText;
          dpd = (handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1.SignatureComments;
          dpa = (handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).IsDocumentSigned();
          Q = (handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).IsCorePropertiesSigned();
        }
        else if (handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
        {
          doz = 4;
          X = (handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).DigestMethod;
          Q = (handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsCorePropertiesSigned();
          dpa = (handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsDocumentSigned();
          dpb = (handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
        }
      }
      else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
      {
        // The CryptoAPI branch sets only the sign and expiry times, leaving digest method, text
        // and signed flags at their defaults.
        doz = 1;
        dpf = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
        dpe = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
      }
      else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
      {
        doz = 2;
        S = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
        X = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod;
        dpc = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1.Included;
        f = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1.SignatureText;
        dpd = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1.SignatureComments;
      }
      else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
      {
        doz = 5;
        S = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
        X = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod;
        dpa = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
      }
    }

    /// <summary>
    /// Resets every field to its default. The digest method X and chain value dpg start at 3,
    /// validity d at 1, and all others at zero, false, empty strings or the library's empty date.
    /// </summary>
    public void v()
    {
      doz = 0;
      S = SBUtils.__Global.EmptyDateTime();
      X = 3;
      dpa = false;
      dpb = false;
      Q = false;
      dpc = false;
      f = "";
      dpd = "";
      dpe = SBUtils.__Global.EmptyDateTime();
      dpf = SBUtils.__Global.EmptyDateTime();
      h = "";
      d = 1;
      dpg = 3;
      V = 0;
      D = "";
      dph = 0;
    }


    public override le Mp() { return new WDh(); }

    /// <summary>
    /// Copies every field from another WDh; any other source type goes to lj.L first.
    /// </summary>
    public override void Wp(le source)
    {
      if (!(source is WDh)) lj.L();

      doz = (source as WDh).doz;
      S = (source as WDh).S;
      X = (source as WDh).X;
      dpa = (source as WDh).dpa;
      dpb = (source as WDh).dpb;
      Q = (source as WDh).Q;
      dpc = (source as WDh).dpc;
      f = (source as WDh).f;
      dpd = (source as WDh).dpd;
      dpe = (source as WDh).dpe;
      dpf = (source as WDh).dpf;
      h = (source as WDh).h;
      d = (source as WDh).d;
      dpg = (source as WDh).dpg;
      V = (source as WDh).V;
      D = (source as WDh).D;
      dph = (source as WDh).dph;
    }



    [lk("OfficeSignatureType")]
    public int W { get { return m(); } }

    /// <summary>
    /// Signature type code set by a; see the mapping there.
    /// </summary>
    public int doz;
    public int m()
    {
      return doz;
    }

    public System.DateTime S;
    public string a()
    {
      return lj.MG(S);
    }

    public short X;
    /// <summary>
    /// Turns the numeric digest method into a hash algorithm and then into a string through Zk.Dp.
    /// </summary>
    public string x()
    {
      return Zk.Dp(SBXMLSec.__Global.DigestMethodToHashAlgorithm(X));
    }

    public bool dpa;
    public bool y()
    {
      return dpa;
    }

    public bool dpb;
    public bool T()
    {
      return dpb;
    }

    public bool Q;
    public bool b()
    {
      return Q;
    }

    public bool dpc;
    public bool I()
    {
      return dpc;
    }

    public string f;
    public string J()
    {
      return f;
    }

    public string dpd;
    public string E()
    {
      return dpd;
    }

    public System.DateTime dpf;
    /// <summary>
    /// Sign time, filled only for binary CryptoAPI signatures and returned as a string by g.
    /// </summary>
    public string g()
    {
      return lj.MG(dpf);
    }

    public System.DateTime dpe;
    /// <summary>
    /// Expiry time, filled only for binary CryptoAPI signatures and returned as a string by s.
    /// </summary>
    public string s()
    {
      return lj.MG(dpe);
    }

    public string h;
    public string c()
    {
      return h;
    }

    [lk("QualifiedStatus")]
    public int dg_ { get { return vm(); } }

    public int d;
    public int w()
    {
      return d;
    }

    [lk("SignatureValidity")]
    public int R { get { return w(); } }

    public int dpg;
    public int N()
    {
      return dpg;
    }

    [lk("ChainValidity")]
    public int G { get { return N(); } }

    public int V;
    public int vR()
    {
      return V;
    }

    public string D;
    public string vv()
    {
      return D;
    }

    public int dph;
    public int vm()
    {
      return dph;
    }

    public WDh()
    {
      WDh self = this;

      self.v();
    }

    /// <summary>
    /// Destructor
    /// </summary>
    public override void MS() { base.MS(); }




  }

  [lQ("OfficeSignatureList", "OfficeSignature")]
   public class WDp : ll, System.Collections.IList
  {
    public override ll Mn() { return new WDp(); }

    public override le Mt() { return new WDh(); }

    /// <summary>
    /// Returns the item at Index cast to WDh; the cast assumes the list holds only items created
    /// through Mt or added as WDh.
    /// </summary>
    public WDh L(int Index)
    {
      WDp self = this;

	  return ((WDh )(self.H(Index)));
    }



    /// <summary>
    /// Constructor
    /// </summary>
    public WDp() { }

    /// <summary>
    /// Destructor
    /// </summary>
    public override void MS() { base.MS(); }


    /// <summary>
    /// List copies are accepted only from another WDp; any other source goes to lj.L before the
    /// base copy.
    /// </summary>
    public override void Wn(ll source)
    {
      if (!(source is WDp)) lj.L();
      base.Wn(source);
    }
  }

  [lY("OfficeSignedPart", 0x00001102, "")]
  public class WDn : le
  {
    /// <summary>
    /// Fills the record from an OpenXML signed part after resetting it with T. This is the only
    /// filler that sets the canonicalization method F and the relationship flag t.
    /// </summary>
    public void m(SBOfficeSecurity.TElOfficeOpenXMLSignedPart part)
    {
      WDn self = this;
      self.T();
      F = part.CanonicalizationMethod;
      j = part.DigestMethod;
      q = SBUtils.__Global.CloneArray(part.DigestValue);
      f = part.URI;
      S = part.ContentType;
      t = part.IsRelationshipPart;
    }

    /// <summary>
    /// Binary entries have no canonicalization method or relationship flag, so F and t keep the
    /// defaults set by T.
    /// </summary>
    public void d(SBOfficeSecurity.TElOfficeBinarySignedEntry entry)
    {
      WDn self = this;
        self.T();
        j = entry.DigestMethod;
        q = SBUtils.__Global.CloneArray(entry.DigestValue);
        f = entry.Path;
        S = entry.ContentType;
    }

    /// <summary>
    /// OpenOffice entries supply no content type either, so S stays an empty string.
    /// </summary>
    public void K(SBOfficeSecurity.TElOpenOfficeSignedEntry entry)
    {
      WDn self = this;
      self.T();
      j = entry.DigestMethod;
      q = SBUtils.__Global.CloneArray(entry.DigestValue);
      f = entry.Path;
    }

    /// <summary>
    /// Resets every field to its default: digest method j starts at 3, validity dpi at 1, and the
    /// digest value at an empty array.
    /// </summary>
    public void T()
    {
      H = 0;
      F = 0;
      j = 3;
      q = SBUtils.__Global.EmptyArray();
      f = "";
      S = "";
      t = false;
      dpi = 1;
    }


    public override le Mp() { return new WDn(); }

    public override void Wp(le source)
    {
      if (!(source is WDn)) lj.L();

      H = (source as WDn).H;
      F = (source as WDn).F;
      j = (source as WDn).j;
      // Plain array assignment, so the copy and its source share the same digest byte array.
      q = (source as WDn).q;
      f = (source as WDn).f;
      S = (source as WDn).S;
      t = (source as WDn).t;
      dpi = (source as WDn).dpi;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int d() { return s(); }

    public int H;
    public int s()
    {
      return H;
    }

    /// <summary>
    /// Passes canonicalization codes 0 through 7 through unchanged and maps any other value to 0.
    /// For example, F = 5 gives 5 and F = 9 gives 0.
    /// </summary>
    public int b()
    {
      switch (F)
      {
        case 0x0 : return 0;
        case 0x1 : return 1;
        case 0x2 : return 2;
        case 0x3 : return 3;
        case 0x4 : return 4;
        case 0x5 : return 5;
        case 0x6 : return 6;
        case 0x7 : return 7;
        default:
          return 0;
      }
    }

    [lk("XMLCanonicalizationMethod")]
    public int dh_ { get { return b(); } }

    public short F;

    public string x()
    {
      return Zk.Dp(SBXMLSec.__Global.DigestMethodToHashAlgorithm(j));
    }

    public short j;

    public byte[] q;
    public byte[] I()
    {
      return q;
    }

    public string f;
    public string r()
    {
      return f;
    }

    public string S;
    public string U()
    {
      return S;
    }

    public bool t;
    public bool v()
    {
      return t;
    }

    public int dpi;
    public int K()
    {
      return dpi;
    }    

    [lk("SignatureValidity")]
    public int R { get { return K(); } }


    public WDn()
    {
      WDn self = this;
      self.T();
    }

    /// <summary>
    /// Destructor
    /// </summary>
    public override void MS() { base.MS(); }



  }

  /// <summary>
  /// Typed list of WDn records; Mn creates an empty list and Mt creates a new item.
  /// </summary>
  [lQ("OfficeSignedPartList", "OfficeSignedPart")]
  public class WDt : ll, System.Collections.IList
  {
    public override ll Mn() { return new WDt(); }

	public override le Mt(){ return new WDn(); }

	public WDn N(int Index)
	{
		WDt self = this;

		return ((WDn)(self.H(Index)));
	}



	/// <summary>
	/// Constructor
	/// </summary>
	public WDt() { }

    /// <summary>
    /// Destructor
    /// </summary>
    public override void MS() { base.MS(); }


    /// <summary>
    /// List copies are accepted only from another WDt; any other source goes to lj.L before the
    /// base copy.
    /// </summary>
    public override void Wn(ll source)
    {
      if (!(source is WDt)) lj.L();
      base.Wn(source);
    }
  }
}
