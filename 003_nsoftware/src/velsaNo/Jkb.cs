/*
 * Opens an Office document from a file path (emt), a caller stream (emu) or a byte array (emv),
 * builds one Jkc entry per signature handler the document contains, optionally validates them, and
 * closes the document, saving when asked. L opens the document and P or e close it. The gcw
 * counter makes these calls nest, so only the outermost L opens and only the call that brings the
 * count back to zero closes. In edit mode (l true) w opens a private copy in memory or in a temp
 * file (gcv), and Y and R close it and write the output. In read mode M opens the source directly
 * and c closes it. gct (the document), gcu (its stream), p (whether that stream was made here) and
 * the gcx/gcy parts lists are shared state that every open, close and reset path must leave
 * consistent.
 */
namespace velsaNo
{
  /// <summary>
  ///   Enables you to open and validate Office documents.
  /// </summary>
  public class Jkb : Gc
  {
    /// <summary>
    /// The value comes from JPd.c applied to whatever gct holds at the time of the call, through
    /// U().
    /// </summary>
    [ar("OfficeDocumentFormat")]
    public int J
    {
      get
      {
        return U();
      }
    }

    /// <summary>
    /// Descriptor nested in Jkb: xH reports typeof(Jkb) and p builds a new Jkb for the given owner
    /// and context, while xd and xS only defer to the base.
    /// </summary>
    public class Ve : Gc.eG
    {
      /// <summary>
      /// Single shared instance made by the static constructor and returned by Jkb.xT, whose xA, K
      /// and L calls EQ and S use to convert property values.
      /// </summary>
      internal static readonly Jkb.Ve C;

      public Ve()
      {
      }

      public override System.Type xH()
      {
        return typeof (Jkb);
      }

      static Ve()
      {
        C = new Jkb.Ve();
      }

      public override object p(object owner, object context)
      {
        return new Jkb(owner, context);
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

    #region Private fields

    /// <summary>
    /// The opened document. It is created in w or M and goes through aT.j on every close, failure,
    /// reset and xC path.
    /// </summary>
    protected SBOffice.TElOfficeDocument gct;
    /// <summary>
    /// Stream the document was opened on. In edit mode with a file or emu input it is a copy (a
    /// MemoryStream, or a stream over the temp file gcv). In read mode it may be the caller's emu
    /// itself.
    /// </summary>
    protected System.IO.Stream gcu;
    /// <summary>
    /// True when gcu was created by this class, so release paths hand it to aT.j. It is false when
    /// gcu is the caller's emu, which is then only unreferenced.
    /// </summary>
    protected bool p;
    /// <summary>
    /// Temp file path picked by X. R deletes the file whenever this is non-empty, and w resets it
    /// to "" before each edit-mode open.
    /// </summary>
    protected string gcv;
    /// <summary>
    /// Nesting depth of L calls. The document is opened at 0 and closed when the count returns to
    /// 0, and P and e clamp it so it never stays negative.
    /// </summary>
    protected int gcw;
    /// <summary>
    /// Edit mode fixed by the outermost L call and kept for the whole nested session.
    /// </summary>
    protected bool l;
    /// <summary>
    /// Parts list used when no signature is selected. It is cleared on reset and on each P reload.
    /// </summary>
    protected JkN gcx;
    /// <summary>
    /// List exposed by D. It is either gcx or the gcp list of the signature that EV selected.
    /// </summary>
    protected JkN gcy;

    #endregion
    #region Methods

    /// <summary>
    ///   Releases the opened document and resets the component state.
    /// </summary>
    private void ResetState()
    {
      object obj;
      // The document is let go before the stream it was opened on.
      if (gct != null)
      {
        obj = gct;
        aT.j(ref obj);
        gct = (SBOffice.TElOfficeDocument)obj;
      }
      // gcu goes through aT.j only when p marks it as created here. A caller's stream is just
      // dropped by nulling the field below.
      if (p)
      {
        obj = gcu;
        aT.j(ref obj);
        gcu = (System.IO.Stream)obj;
      }
      gcu = null;
      p = false;
      gcv = "";
      gcw = 0;
      l = false;
      // Only the unselected parts list is cleared here. Per-signature lists live in the Jkc
      // entries.
      gcx.Clear();
    }

    #region Event generation methods

    /// <summary>
    /// Empty hook run after DocumentLoaded. An override can set cancel[0] to true to abort the
    /// load.
    /// </summary>
    protected virtual void kC(bool[] cancel)
    {
    }

    protected void a()
    {
      Ey("DocumentLoaded", "");
      bool cancel = false;
      // The flag goes through aT.qg into the one-element array kC receives, and is read back with
      // aT.qm after the hook returns.
      bool[] cancelRef = aT.qg(cancel);
      kC(cancelRef);
      cancel = aT.qm(cancelRef);
      // A cancel from the hook is reported with code 1048582. Inside L this lands in the catch
      // blocks, which release the opened document.
      if (cancel)
        aT.Ed(1048582, "Cancelled by the user");
    }

    #endregion

    /// <summary>
    /// Picks a free temp file name in directory emz. The name keeps the input file's base name and
    /// uses the extension "tmp", or becomes "temp.tmp" when only a stream is given.
    /// </summary>
    protected void X()
    {
      string fileName;
      if (!aT.a(emt))
        fileName = SBStrUtils.__Global.SBExtractFileName(emt);
      else
        fileName = "temp.tmp";

      // Example: input "report.docx" gives "report.tmp" under emz. If that file exists, the
      // extension becomes "tmp" followed by aT.qC(1), then aT.qC(2), and so on until no file has
      // that name.
      gcv = SBStrUtils.__Global.PathConcatenate(emz, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
      int counter = 0;

      // Only a name is chosen here. The file itself is created afterwards by File.Copy or zq.e in
      // w, and the loop has no upper bound on the counter.
      while (true)
      {
        if (!System.IO.File.Exists(gcv))
        {
          break;
        }

        counter++;
        gcv = SBStrUtils.__Global.PathConcatenate(emz, 
          SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + aT.qC(counter)));
      }
    }

    protected void R(bool save)
    {
      // When saving, the working stream and the output settings emw, emx and emz go to zq.a, and
      // its result is kept in emy. This must happen before gcu is dropped below.
      if (save)
        emy = zq.a(gcu, emw, emx, emz);
      // The stream is released before the temp file is deleted, because in the temp-file cases gcu
      // was built from gcv.
      if (p)
      {
        object obj = gcu;
        aT.j(ref obj);
        gcu = (System.IO.Stream)obj;
      }
      
      gcu = null;
      p = false;
      // gcv is not cleared here, so a later R or ResetState sees the same path. w resets it before
      // the next edit-mode open.
      if (!aT.a(gcv))
				System.IO.File.Delete(gcv);
		}

    /// <summary>
    /// Edit-mode open. After checking the inputs and outputs, it opens gct on a copy of a file or
    /// emu input, or on a stream made from emv, so the source itself is not written to.
    /// </summary>
    protected void w()
    {
      Jkb self = this;
      // Opening is only valid at nesting depth 0. L only calls this when gcw is 0.
      if (gcw > 0)
        aT.Ed(1048579, "Invalid component state");
      // emv counts as empty when it is null or has length 0, so all three inputs missing is one
      // case.
      if (aT.a(emt) && emu == null && (((emv != null)?((System.Array)emv).Length:0) == 0))
        aT.Ed(1048578, "Neither input filename nor an input stream have been provided");

      if (!aT.a(emt) && emu != null)
        aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
      if (!aT.a(emt) && !System.IO.File.Exists(emt))
        aT.Ed(24117249, "The input file does not exist");

      // Outputs are checked now, before any copy is made, because R will need exactly one of emw
      // and emx when saving.
      if (!aT.a(emw) && emx != null)
        aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
      gcv = "";

      if (!aT.a(emt))
      {
        // With no temp directory (emz empty), the whole file is copied into a MemoryStream and
        // rewound, so Open starts at byte 0.
        if (aT.a(emz))
        {
          System.IO.Stream input = zq.f(emt);
          try
          {
            gcu = new System.IO.MemoryStream();
            p = true;
            SBStreams.__Global.CopyStream(
              input, gcu, 0L, SBStreams.__Global.StreamSize(input), false);
            SBStreams.__Global.SetStreamPosition(gcu, 0L);
          }
          finally
          {
            // The source file stream is released in finally, whether or not the copy succeeds.
            object obj = input;
            aT.j(ref obj);
            input = ( System.IO.Stream)obj;
          }
        }
        else
        {
          try
          {
            // With a temp directory, the file is copied to a fresh name from X (overwriting is
            // allowed), and the document is then opened on a stream over that copy.
            self.X();
            System.IO.File.Copy(emt, gcv, true);
          }
          catch (System.Exception ex)
          {
            zq.Ep(ex, "Failed to create a temporary file");
          }
          gcu = zq.P(gcv);
          p = true;
        }
      }
      else if (emu == null)
      {
        // Byte-array input when neither a file nor emu is given.
        gcu = zq.a(emv);
        p = true;
      }
      else if (aT.a(emz))
      {
        // Stream input without a temp directory is copied into memory from position 0 and then
        // rewound.
        gcu = new System.IO.MemoryStream();
        p = true;
        SBStreams.__Global.CopyStream(emu, gcu, 0L, SBStreams.__Global.StreamSize(emu), true);
        SBStreams.__Global.SetStreamPosition(gcu, 0L);
      }
      else
      {
        // Stream input with a temp directory is copied into a new file stream at gcv, which R
        // later releases and deletes.
        try
        {
          self.X();
        }
        catch (System.Exception ex)
        {
          zq.Ep(ex, "Failed to create a temporary file");
        }
        gcu = zq.e(gcv);
        p = true;
        SBStreams.__Global.CopyStream(emu, gcu, 0L, SBStreams.__Global.StreamSize(emu), true);
        SBStreams.__Global.SetStreamPosition(gcu, 0L);
      }

      gct = new SBOffice.TElOfficeDocument();
      try
      {
        gct.Open(gcu);
        // After a successful Open, the document is passed to U under the name ems +
        // ".AfterOpenDocument.OfficeDocument".
        self.U(0, ems + ".AfterOpenDocument.OfficeDocument", gct);
      }
      catch (System.Exception ex)
      {
        // On a failed Open, the document is released and R(false) drops the stream and temp file
        // without saving, before zq.Ep reports the error.
        object obj = gct;
        aT.j(ref obj);
        gct = (SBOffice.TElOfficeDocument)obj;
        self.R(false);
        zq.Ep(ex, "Failed to load the Office file");
      }
    }

    /// <summary>
    /// Read-only open. It runs the same input checks as w but none for outputs, because nothing is
    /// saved in this mode.
    /// </summary>
    protected void M()
    {
      if (gcw > 0)
        aT.Ed(1048579, "Invalid component state");
      if (aT.a(emt) && emu == null && (((emv != null)?((System.Array)emv).Length:0) == 0))
        aT.Ed(1048578, "Neither input filename nor an input stream have been provided");

      if (!aT.a(emt) && emu != null)
        aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
      if (!aT.a(emt) && !System.IO.File.Exists(emt))
        aT.Ed(24117249, "The input file does not exist");

      gct = new SBOffice.TElOfficeDocument();
      try
      {
        // A file input is opened by path with no copy, so gcu stays null and p stays false.
        if (!aT.a(emt))
          gct.Open(emt, true);
        else
        {
          if (emu == null)
          {
            gcu = zq.a(emv);
            p = true;
          }
          else
          {
            // A caller stream is used in place. p is false, so c and ReleaseFailedOpen never pass
            // it to aT.j.
            gcu = emu;
            p = false;
          }
          gct.Open(gcu, false, true);
        }
      }
      catch (System.Exception ex)
      {
        object obj = gct;
        aT.j(ref obj);
        gct = (SBOffice.TElOfficeDocument)obj;
        // No temp file exists in read mode, so cleanup only releases a stream made here rather
        // than calling R.
        if (p)
        {
          obj = gcu;
          aT.j(ref obj);
          gcu = (System.IO.Stream)obj;
        }
        
        gcu = null;
        p = false;
        zq.Ep(ex, "Failed to load the Office file");
      }
    }

    /// <summary>
    /// Closes an edit-mode session and writes the output when save is true. It is reached from P or
    /// e when gcw drops to 0.
    /// </summary>
    protected void Y(bool save)
    {
      Jkb self = this;
      if (gcw > 0)
        aT.Ed(1048579, "Invalid component state");
      try
      {
        try
        {
          // If Close fails, save is cleared, so the finally block calls R(false) and nothing is
          // written.
          gct.Close();
        }
        catch (System.Exception ex)
        {
          save = false;
          zq.Ep(ex, "Failed to save the file");
        }
        // Output and edit-mode checks run after Close, and the finally block still releases the
        // document and calls R on every path.
        if (save && !aT.a(emw) && emx != null)
          aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
        if (save && !l)
          aT.Ed(1048579, "The component is not in edit mode");
      }
      finally
      {
        object obj = gct;
        aT.j(ref obj);
        gct = (SBOffice.TElOfficeDocument)obj;
        self.R(save);
      }
    }

    /// <summary>
    /// Closes a read-mode session. The finally block releases the document and drops gcu, handing
    /// it to aT.j only when p is set.
    /// </summary>
    protected void c()
    { 
      if (gcw > 0)
        aT.Ed(1048579, "Invalid component state");
      try
      {
        gct.Close();
      }
      finally
      {
        object obj = gct;
        aT.j(ref obj);
        gct = (SBOffice.TElOfficeDocument)obj;
        if (p)
        {
          obj = gcu;
          aT.j(ref obj);
          gcu = (System.IO.Stream)obj;
        }
        
        gcu = null;
        p = false;
      }
    }

    /// <summary>
    /// Undoes an open that succeeded in w or M but failed later in L. Edit mode also removes the
    /// temp file through R(false), while read mode only drops the stream.
    /// </summary>
    private void ReleaseFailedOpen()
    {
      object obj = gct;
      aT.j(ref obj);
      gct = (SBOffice.TElOfficeDocument)obj;
      if (l)
        R(false);
      else
      {
        if (p)
        {
          obj = gcu;
          aT.j(ref obj);
          gcu = (System.IO.Stream)obj;
        }
        gcu = null;
        p = false;
      }
    }

    /// <summary>
    /// Begins a nested use of the document. Example: L(true) then L(false) opens once in edit mode
    /// and leaves gcw at 2, and two later P calls close it only on the second.
    /// </summary>
    protected void L(bool edit)
    {
      Jkb self = this;
      if (gcw == 0)
      {
        // Only the outermost call picks the mode. w copies the source for editing, and M opens it
        // read-only.
        l = edit;
        if (edit)
          self.w();
        else
          self.M();
        try
        {
          // After opening, P loads signature entries, a raises DocumentLoaded, and j validates
          // them only when ept is set and eqa is not empty.
          self.P();
          self.a();
          if (ept && eqa.get_Count() > 0)
            self.j();
        }
        catch (aY)
        {
          ReleaseFailedOpen();
          throw;
        }
        catch (System.Exception ex)
        {
          ReleaseFailedOpen();
          zq.Ep(ex, "Failed to load the file");
        }
      }
      else
      {
        // A nested read-only request inside an edit session is accepted. A nested edit request
        // inside a read-only session is reported.
        if (!l && edit)
          aT.Ed(1048579, "The component is not in edit mode");
      }
      // The counter rises only after the steps above have returned.
      gcw++;
    }

    /// <summary>
    /// Ends one nested use. At depth 0 it closes with Y(save) in edit mode or with c in read mode,
    /// where save has no effect.
    /// </summary>
    protected void P(bool save)
    {
      Jkb self = this;
      gcw--;
      if (gcw == 0)
        if (l)
          self.Y(save);
        else
          self.c();
      // Example: an extra call at depth 0 takes gcw to -1, skips the close branch because -1 is
      // not 0, and is clamped back to 0.
      if (gcw < 0)
        gcw = 0;
    }

    /// <summary>
    /// Like P, but an inner call (depth still above 0) commits the edit in place. It closes the
    /// document onto gcu, rewinds, reopens, and reloads the signatures.
    /// </summary>
    protected void e(bool save)
    {
      Jkb self = this; 
      gcw--;
      if (gcw == 0)
        if (l)
          self.Y(save);
        else
        {
          self.c();
          // l is false in this branch, so the check reduces to whether saving was requested.
          if (save && !l)
            aT.Ed(1048579, "The component is not in edit mode");
        }
      else
      {
        if (gcw > 0)
        {
          if (save && !l)
            aT.Ed(1048579, "The component is not in edit mode");
          // If the in-place close or the reopen fails, gcw is forced to 0 and the session is torn
          // down as in a failed open, so the outer P or e calls that follow find nothing open.
          try
          {
            gct.Close();
          }
          catch (System.Exception ex)
          {
            gcw = 0;
            object obj = gct;
            aT.j(ref obj);
            gct = (SBOffice.TElOfficeDocument)obj;
            self.R(false);
            zq.Ep(ex, "Failed to save the file");
          }
          try
          {
            // The document is reopened from the start of the same stream it was just closed onto.
            gcu.Position = 0L;
            gct.Open(gcu);
            self.U(0, ems + ".AfterOpenDocument.OfficeDocument", gct);
          }
          catch (System.Exception ex)
          {
            gcw = 0;
            object obj = gct;
            aT.j(ref obj);
            gct = (SBOffice.TElOfficeDocument)obj;
            self.R(false);
            zq.Ep(ex, "Failed to load the Office file");
          }
          try
          {
            // Signatures are reloaded and DocumentLoaded is raised again. Unlike L, j is not run
            // here.
            self.P();
            self.a();
          }
          catch (aY)
          {
            throw;
          }
          catch (System.Exception ex)
          {
            zq.Ep(ex, "Failed to load the file");
          }
        }
      }
      if (gcw < 0)
        gcw = 0;
    }

    /// <summary>
    /// Calls UpdateSignature on handlers of the three XML-based kinds. Any other handler type
    /// passes through unchanged.
    /// </summary>
    protected void f(SBOffice.TElOfficeCustomSignatureHandler handler)
    {
      if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml =
          (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        openXml.UpdateSignature();
      }
      else
      {
        if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
        {
          SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml =
            (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
          binaryXml.UpdateSignature();
        }
        else
        {
          if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
          {
            SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice =
              (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
            openOffice.UpdateSignature();
          }
        }
      }
    }
 
    /// <summary>
    /// Returns the XML verifier of an XML-based handler, or null for other kinds such as the binary
    /// CryptoAPI handler.
    /// </summary>
    protected SBXMLSig.TElXMLVerifier M(SBOffice.TElOfficeCustomSignatureHandler handler)
    {
      if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml =
          (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        return openXml.Verifier;
      }
      else
      {
        if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
        {
          SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml =
            (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
          return binaryXml.Verifier;
        }
        else
        {
          if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
          {
            SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice =
              (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
            return openOffice.Verifier;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the XAdES processor cast to TElXAdESVerifier for the same three handler kinds, or
    /// null for other kinds.
    /// </summary>
    protected SBXMLAdESIntf.TElXAdESVerifier w(SBOffice.TElOfficeCustomSignatureHandler handler)
    {
      if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml =
          (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier)openXml.XAdESProcessor;
      }
      else
      {
        if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
        {
          SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml =
            (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
          return (SBXMLAdESIntf.TElXAdESVerifier)binaryXml.XAdESProcessor;
        }
        else
        {
          if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
          {
            SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice =
              (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
            return (SBXMLAdESIntf.TElXAdESVerifier)openOffice.XAdESProcessor;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Builds the entry for handler index and appends it to eqa. Because P calls this in order,
    /// entry i always matches gct[i], which VV and Vx rely on.
    /// </summary>
    protected void U(int index)
    {
      Jkb self = this;
      if (index < 0 || index >= gct.SignatureHandlerCount)
        aT.R("Index out of bounds");

      SBOffice.TElOfficeCustomSignatureHandler handler = gct[index];
      Jkc signature = new Jkc();
      // The entry is added to eqa and linked back to this component before its fields are filled.
      eqa.h(signature);
      ((oJ)signature).K = this;
      SBXMLSig.TElXMLVerifier verifier = self.M(handler);
      // Verifier and XAdES details are copied only when zq.ka accepts the object, so handlers
      // without them skip these steps.
      if (zq.ka(verifier))
        self.a(verifier, (Gi)signature);
      SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.w(handler);
      if (zq.ka(xadesVerifier))
      {
        self.h(xadesVerifier);
        self.U(xadesVerifier, (Gi)signature);
        self.M(xadesVerifier, signature);
        self.c(index, xadesVerifier);
      }
      self.L(handler, signature);
      if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml =
          (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        // Loop form used throughout: last becomes the count, and i runs 0..count-1. Example: 3
        // parts gives last 2 → 3, so i is 0, 1, 2. A count of 0 skips the loop.
        int last = openXml.SignedPartCount - 1;
        int i = 0;
        if (i <= last)
        {
          last++;
          do
          {
            Jkq part = new Jkq();
            try
            {
              // If filling a part fails, that part goes through aT.j and the exception continues.
              // Only filled parts reach gcp, in the handler's own order, which VV later indexes by
              // position.
              part.R(openXml[i]);
            }
            catch (System.Exception)
            {
              object obj = part;
              aT.j(ref obj);
              part = (Jkq)obj;
              throw;
            }
            signature.gcp.h(part);
            i++;
          } while (i != last);
        }
      }
      else
      {
        if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
        {
          SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml =
            (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
          int last = binaryXml.SignedEntryCount - 1;
          int i = 0;
          if (i <= last)
          {
            last++;
            do
            {
              Jkq part = new Jkq();
              try
              {
                part.Y(binaryXml[i]);
              }
              catch (System.Exception)
              {
                object obj = part;
                aT.j(ref obj);
                part = (Jkq)obj;
                throw;
              }
              signature.gcp.h(part);
              i++;
            } while (i != last);
          }
        }
        else
        {
          if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
          {
            SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice =
              (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
            int last = openOffice.SignedEntryCount - 1;
            int i = 0;
            if (i <= last)
            {
              last++;
              do
              {
                Jkq part = new Jkq();
                try
                {
                  part.L(openOffice[i]);
                }
                catch (System.Exception)
                {
                  object obj = part;
                  aT.j(ref obj);
                  part = (Jkq)obj;
                  throw;
                }
                signature.gcp.h(part);
                i++;
              } while (i != last);
            }
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds all signature state from gct. It clears the collections, resets the selection to
    /// eqd, adds one entry per handler in index order, and then raises SignaturesLoaded with eps
    /// false.
    /// </summary>
    protected void P()
    {
      Jkb self = this;
      kO();
      enq.Clear();
      ent.Clear();
      enw.Clear();
      eqa.Clear();
      eqe = eqd;
      eqf.Clear();
      gcx.Clear();
      int last = gct.SignatureHandlerCount - 1;
      int i = 0;
      if (i <= last)
      {
        last++;
        do
        {
          self.U(i);
          i++;
        } while (i != last);
      }
      eps = false;
      Ey("SignaturesLoaded", "");
    }

    /// <summary>
    /// Refreshes the XAdES details of an already loaded signature. Handlers without a XAdES
    /// verifier are left as they are.
    /// </summary>
    protected void VS(int index)
    {
      Jkb self = this;
      if (index < 0 || index >= gct.SignatureHandlerCount)
        aT.R("Index out of bounds");

      SBOffice.TElOfficeCustomSignatureHandler handler = gct[index];
      SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.w(handler);
      if (zq.ka(xadesVerifier))
      {
        Jkc signature = self.z().kC(index);
        self.U(xadesVerifier, (Gi)signature);
        self.M(xadesVerifier, signature);
        string signatureId = signature.lN();
        int stop = 0;
        // Entries whose Jk() matches this signature's id are removed from eqf. The loop runs
        // backwards, so RemoveAt never shifts an item still to be checked. Example: 3 items visits
        // 2, 1, 0.
        int i = eqf.get_Count() - 1;
        if (i >= stop)
        {
          stop--;
          do
          {
            if (SBStrUtils.__Global.StringEquals(eqf.U(i).Jk(), signatureId))
              eqf.RemoveAt(i);
            i--;
          } while (i != stop);
        }
        self.c(index, xadesVerifier);
        self.j(xadesVerifier, signature);
      }
    }

    /// <summary>
    /// Copies the handler kind and its details into the entry. The invalid-handler types are tested
    /// first, because they carry only an error message and get eqo 4.
    /// </summary>
    protected void L(SBOffice.TElOfficeCustomSignatureHandler handler, Jkc signature)
    {
      if ((object)handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
      {
        signature.gcm = 3;
        signature.eqo = 4;
        signature.m = ((object)handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
      }
      else
      {
        if ((object)handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
        {
          signature.gcm = 1;
          signature.eqo = 4;
          signature.m = ((object)handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
        }
        else
        {
          // Fields from the OpenXML base type are shared by OpenXML and XPS handlers. gcm is set
          // only for those two subclasses, so any other subclass keeps its earlier gcm.
          if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
          {
            signature.eqq = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
              .SignatureTime.ValueUTC;
            if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
            {
              signature.gcm = 3;
              signature.gco.Assign(
                ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
            }
            else
            {
              if ((object)handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
              {
                signature.gcm = 4;
                signature.J = (
                  (object)handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
                  .IsSignatureOriginSigned();
              }
            }
            signature.F = JfV.kU(
              SBXMLSec.__Global.DigestMethodToHashAlgorithm(
                ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
            signature.W = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
              .IsCorePropertiesSigned();
            signature.C = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
              .IsDocumentSigned();
            signature.S = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
              .SignatureId;
            signature.V = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
              .SignaturePartName;
          }
          else
          {
            // The CryptoAPI handler gives plain sign and expiry times and has no digest method, so
            // F is not set for it.
            if ((object)handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
            {
              signature.gcm = 1;
              signature.eqq = ((object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
                .SignTime;
              signature.gcn = ((object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
                .ExpireTime;
            }
            else
            {
              if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
              {
                signature.gcm = 2;
                signature.gco.Assign(
                  ((object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                  .SignatureInfoV1);
                signature.eqq =
                  ((object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime
                    .ValueUTC;
                signature.F = JfV.kU(
                  SBXMLSec.__Global.DigestMethodToHashAlgorithm(
                    ((object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
              }
              else
              {
                if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                {
                  signature.gcm = 5;
                  signature.eqq = ((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                    .SignatureTime.ValueUTC;
                  signature.F =
                    JfV.kU(
                      SBXMLSec.__Global.DigestMethodToHashAlgorithm(
                        ((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                        .DigestMethod));
                  signature.C = ((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                    .IsDocumentSigned();
                  signature.S = ((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                    .SignatureId;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Validates one loaded signature. It selects the signature, collects its certificate, gives
    /// the J event a chance to skip checks, runs the handler's Validate, maps the statuses, then
    /// raises x and optionally checks the chain or XAdES data.
    /// </summary>
    protected void VV(int index)
    {
      Jkb self = this;
      SBOffice.TElOfficeCustomSignatureHandler handler = gct[index];
      // The entry is taken at the same index as the handler, which holds because P built eqa in
      // handler order.
      Jkc signature = ((JkT)eqa).kC(index);
      // The signature becomes the selected one, and EV points gcy at its parts, for the events
      // raised below. j and Vx restore eqd afterwards.
      eqe = signature;
      signature.lC();
      kO();
      EV(signature.lN(), 1 << 18);
      SBX509.TElX509Certificate certificate = null;
      SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml;
      SBCustomCertStorage.TElCustomCertStorage certStorage;
      SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApi;
      SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml;
      SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice;
      if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        openXml = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        if (openXml.Certificates.Count > 0)
          certificate = openXml.Certificates[0];
        certStorage = openXml.Certificates;
      }
      else if ((object)handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
      {
        cryptoApi = (object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
        if (zq.ka(cryptoApi.Certificate))
          certificate = cryptoApi.Certificate;
        certStorage = cryptoApi.IntermediateCertificatesStorage;
      }
      else if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
      {
        binaryXml = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        if (binaryXml.Certificates.Count > 0)
          certificate = binaryXml.Certificates[0];
        certStorage = binaryXml.Certificates;
      }
      else if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
      {
        openOffice = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        if (openOffice.Certificates.Count > 0)
          certificate = openOffice.Certificates[0];
        certStorage = openOffice.Certificates;
      }
      else
      {
        // Handlers of other kinds, including the invalid-signature handlers, are left unvalidated
        // with their status from L.
        return;
      }

      if (zq.ka(certStorage))
        signature.eqy = oe.W(signature.eqy, self.qu(certStorage), true);
      self.X((oJ)signature, certificate);
      bool validateSignature = true;
      bool validateChain = true;
      bool[] validateSignatureRef = aT.qg(validateSignature);
      bool[] validateChainRef = aT.qg(validateChain);
      ((Gc)self).J(index, signature.lN(), signature.lV(), signature.lM(), signature.lu(), (signature.eqk >= 0),
        validateSignatureRef, validateChainRef);
      validateSignature = aT.qm(validateSignatureRef);
      validateChain = aT.qm(validateChainRef);
      // When the J event turns signature validation off, eqo becomes 3 if eqk is negative and 1
      // otherwise, and eps is cleared.
      if (!validateSignature)
      {
        if (signature.eqk < 0)
          signature.eqo = 3;
        else
          signature.eqo = 1;
        eps = false;
        return;
      }

      // certificate is cleared first, so if Validate throws it stays null and X at the end sees no
      // signer.
      certificate = null;
      self.U(0, ems + ".BeforeValidateSignature.Signature", handler);
      try
      {
        ((oU)(self)).e();
        if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
        {
          openXml = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
          self.e((SBXMLAdESIntf.TElXAdESVerifier)openXml.XAdESProcessor);
          openXml.CertStorage = enn;
          SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus = openXml.Validate();
          signature.eqo = JPd.L(openXmlStatus);
          certificate = openXml.SignerCertificate;
          int last = openXml.SignedPartCount - 1;
          int i = 0;
          if (i <= last)
          {
            last++;
            do
            {
              // Per-part statuses are written by position into gcp, which U filled in the same
              // handler order.
              signature.gcp.L(i).C = JPd.n(openXml[i].ValidationStatus);
              i++;
            } while (i != last);
          }
        }
        else
        {
          if ((object)handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
          {
            cryptoApi = (object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
            cryptoApi.CertStorage = enn;
            SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = cryptoApi.Validate();
            signature.eqo = JPd.P(binaryStatus);
            certificate = cryptoApi.SignerCertificate;
          }
          else
          {
            if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
            {
              binaryXml = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
              self.e((SBXMLAdESIntf.TElXAdESVerifier)binaryXml.XAdESProcessor);
              binaryXml.CertStorage = enn;
              SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = binaryXml.Validate();
              signature.eqo = JPd.P(binaryStatus);
              certificate = binaryXml.SignerCertificate;
              int last = binaryXml.SignedEntryCount - 1;
              int i = 0;
              if (i <= last)
              {
                last++;
                do
                {
                  signature.gcp.L(i).C = JPd.D(binaryXml[i].ValidationStatus);
                  i++;
                } while (i != last);
              }
            }
            else
            {
              if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
              {
                openOffice = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                self.e((SBXMLAdESIntf.TElXAdESVerifier)openOffice.XAdESProcessor);
                openOffice.CertStorage = enn;
                SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus = openOffice.Validate();
                signature.eqo = JPd.f(openOfficeStatus);
                certificate = openOffice.SignerCertificate;
                int last = openOffice.SignedEntryCount - 1;
                int i = 0;
                if (i <= last)
                {
                  last++;
                  do
                  {
                    signature.gcp.L(i).C = JPd.Y(openOffice[i].ValidationStatus);
                    i++;
                  } while (i != last);
                }
              }
            }
          }
        }
      }
      catch (System.Exception)
      {
        // Any exception during validation marks the signature with status 4, and processing
        // continues.
        signature.eqo = 4;
      }
      self.X((oJ)signature, certificate);
      SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.w(handler);
      if (zq.ka(xadesVerifier))
      {
        self.U(0, ems + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
        if (signature.eqo == 0)
        {
          self.U(xadesVerifier, (Gi)signature);
          // With a XAdES verifier and status 0, the XAdES data is loaded. When oe.h accepts its S
          // value, a K check without chain validation that fails sets status 2.
          if (oe.h(((Gi)signature).S) && !self.K(xadesVerifier, index, signature, false, false))
            signature.eqo = 2;
        }
      }
      else
        self.U(xadesVerifier, (Gi)signature);
      kO();
      EV(signature.lN(), 1 << 18);
      bool[] abortRef = aT.qg(false);
      x(index, signature.lN(), signature.lV(), signature.lM(), signature.lu(), signature.eqo, abortRef);
      // The x event can ask to stop, in which case oe.b() is called before any chain work.
      if (aT.qm(abortRef))
        oe.b();
      if (signature.eqo == 0)
      {
        kO();
        EV(signature.lN(), 1 << 18);
        // Chain checking runs only for status 0. It goes through K for XAdES signatures and
        // through L otherwise, and only when the J event left validateChain on. Both are bracketed
        // by e() and f().
        if (oe.h(((Gi)signature).S))
        {
          self.U(0, ems + ".BeforeVerifyXAdES.Signature", handler);
          self.U(0, ems + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
          ((oU)(self)).e();
          try
          {
            self.K(xadesVerifier, index, signature, validateChain, true);
          }
          finally
          {
            ((oU)(self)).f();
          }
        }
        else
        {
          if (validateChain)
          {
            ((oU)(self)).e();
            try
            {
              self.L(index, (Gi)signature, certificate, certStorage);
            }
            finally
            {
              ((oU)(self)).f();
            }
          }
        }
      }
      // One failed signature or chain clears eps, the overall flag set by j.
      if (signature.eqo != 0 || signature.eqn != 0)
        eps = false;
    }

    /// <summary>
    /// Validates every signature in handler order. eps starts true and is cleared by any VV that
    /// records a failure.
    /// </summary>
    protected void j()
    {
      Jkb self = this;
      eps = true;
      // A fresh certificate validator is registered with epd for the whole run. The finally block
      // unregisters and releases it and restores the selection even if a VV call fails.
      elh = new SBCertValidator.TElX509CertificateValidator();
      try
      {
        epd.kJ(elh);
        int last = gct.SignatureHandlerCount - 1;
        int i = 0;
        if (i <= last)
        {
          last++;
          do
          {
            self.VV(i);
            i++;
          } while (i != last);
        }
      }
      finally
      {
        eqe = eqd;
        epd.kE(elh);
        object obj = elh;
        aT.j(ref obj);
        elh = (SBCertValidator.TElX509CertificateValidator)obj;
        kO();
      }
    }

    #endregion Methods

    /// <inheritdoc/>
    protected override of xm()
    {
      return new JkT();
    }

    /// <summary>
    /// Computed from gct on each call, so the result follows whatever document is open at that
    /// moment.
    /// </summary>
    public int U()
    {
      return JPd.c(gct);
    }

    public string v()
    {
      return JPd.b(gct);
    }

    /// <summary>
    ///   Lists the signatures found in the document.
    /// </summary>
    public JkT Y()
    {
      return (JkT)eqc;
    }

    /// <summary>
    ///   Lists the signed parts of the currently selected signature.
    /// </summary>
    public JkN D()
    {
      // Returns gcy, which kO resets to gcx and EV points at the selected signature's gcp.
      return gcy;
    }

    #region Property methods

    /// <inheritdoc/>
    protected override string EQ(string name)
    {
      // Names starting with "SignatureLine" are resolved through JPd.I from the document.
      if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true))
        return JPd.I(gct, name);
      else
      {
        if (aT.EW(name, "SignatureOriginPartURI"))
        {
          // Without an open OpenXML document, the empty string is returned.
          if (zq.ka(gct) && zq.ka(gct.OpenXMLDocument))
            return xT().xA(gct.OpenXMLDocument.SignatureOriginPartURI);
          else
            return xT().xA("");
        }
        else
        {
          if (aT.EW(name, "CompressionLevel"))
          {
            // The compression level is taken from the first package found: an OpenXML zip package,
            // then an XPS zip package, then an OpenDocument package. Otherwise 0 is returned.
            if (zq.ka(gct) && zq.ka(gct.OpenXMLDocument)
              && gct.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage)
              return
                xT().xA(
                  (long)
                  ((gct.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage)
                  .CompressionLevel));
            else if (zq.ka(gct) && zq.ka(gct.OpenXPSDocument)
              && gct.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage)
              return
                xT().xA(
                  (long)
                  ((gct.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage)
                  .CompressionLevel));
            else if (zq.ka(gct) && zq.ka(gct.OpenDocument)
              && zq.ka(gct.OpenDocument.Package))
              return xT().xA((long)gct.OpenDocument.Package.CompressionLevel);
            else
              return xT().xA(0L);
          }
        }
      }

      return base.EQ(name);
    }

    /// <inheritdoc/>
    protected override void S(string name, string value)
    {
      // Setters mirror EQ. When no document of a matching kind is open, the value is not stored
      // anywhere and does not reach base.S.
      if (aT.EW(name, "SignatureOriginPartURI"))
      {
        if (zq.ka(gct) && zq.ka(gct.OpenXMLDocument))
          gct.OpenXMLDocument.SignatureOriginPartURI = xT().L(value);
      }
      else
      {
        if (aT.EW(name, "CompressionLevel"))
        {
          if (zq.ka(gct) && zq.ka(gct.OpenXMLDocument)
            && gct.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage)
          {
            ((gct.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage)
              .CompressionLevel = xT().K(value));
          }
          else if (zq.ka(gct) && zq.ka(gct.OpenXPSDocument)
            && gct.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage)
          {
            ((gct.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage)
              .CompressionLevel = xT().K(value));
          }
          else if (zq.ka(gct) && zq.ka(gct.OpenDocument)
            && zq.ka(gct.OpenDocument.Package))
            gct.OpenDocument.Package.CompressionLevel = xT().K(value);
        }
        else
        {
          base.S(name, value);
        }
      }
    }

    #endregion

    /// <inheritdoc/>
    protected override void xN()
    {
      Jkb self = this;
      // The base reset runs first, then the document, stream and edit state are cleared.
      base.xN();
      self.ResetState();
    }

    /// <inheritdoc/>
    protected override void kO()
    {
      base.kO();
      // After the base reset, the parts view goes back to the unselected list.
      gcy = gcx;
    }

    /// <inheritdoc/>
    protected override void EV(string id, int flags)
    {
      base.EV(id, flags);
      // Only calls carrying the 1 << 18 bit retarget gcy. An empty id selects gcx.
      if ((flags & 1 << 18) > 0)
        if (aT.a(id))
          gcy = gcx;
        else
        {
          string signatureId = oe.I(id);
          // The id is looked up through oe.I in eqa. A known signature selects its own parts list.
          int index = eqa.q(signatureId);
          if (index >= 0)
          {
            Jkc signature = ((JkT)eqa).kC(index);
            gcy = signature.gcp;
          }
          else
          {
            // An id matching the default entry eqd selects gcx. Any other unknown id goes to
            // oe.n().
            if (SBStrUtils.__Global.StringEquals(signatureId, ((Jkc)eqd).eqi))
              gcy = gcx;
            else
              oe.n();
          }
        }
    }

    /// <inheritdoc/>
    public Jkb(object owner, object context) : base(owner, context)
    {
      Jkb self = this;
      gct = null;
      // gcx must exist before ResetState, which calls gcx.Clear(). gct is null and p is false, so
      // nothing is released there.
      gcx = new JkN();
      gcy = gcx;
      gcu = null;
      p = false;
      self.ResetState();
      SBOfficeSecurity.__Global.Initialize();
    }

    /// <inheritdoc/>
    public override void xC()
    {
      object obj = gct;
      aT.j(ref obj);
      gct = (SBOffice.TElOfficeDocument)obj;
      // gcy is nulled before gcx is released, because gcy may still point at it.
      gcy = null;
      obj = gcx;
      aT.j(ref obj);
      gcx = (JkN)obj;
      base.xC();
    }

    /// <inheritdoc/>
    public override aN.sd xT()
    {
      return Jkb.Ve.C;
    }

    #region Exposed methods
    
    /// <summary>
    /// Revalidates one signature by id. It opens the document read-only (or nests in a session
    /// already open), runs VV for the matching index, and closes without saving.
    /// </summary>
    [ae("Revalidate")]
    public void Vx(string signatureId)
    {
      Jkb self = this;
      try
      {
        emy = aT.P();
        kO();
        self.L(false);
        try
        {
          int index = eqa.q(oe.I(signatureId));
          // An unknown id goes to oe.n(). The next check also keeps the index within the
          // document's handler count.
          if (index < 0)
            oe.n();
          if (index < 0 || index >= gct.SignatureHandlerCount)
            aT.R("Failed to load signature data");
          self.VV(index);
        }
        finally
        {
          // The selection is restored and the nested use ended even when VV fails, so gcw stays
          // balanced.
          eqe = eqd;
          self.P(false);
        }
      }
      catch (aY)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        zq.Ep(ex, "Operation failed");
      }
    }

    #endregion Exposed methods
    #region Indexers/MultiArrayProperty stubs

    /// <summary>
    /// Returns the same list as Y.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public JkT z()
    {
      Jkb self = this;
      return self.Y();
    }

    #endregion Indexers/MultiArrayProperty stubs
  }
}
