/*
 * Opens an Office document from a file name, a byte array or a stream, lists its signatures
 * together with their signed parts, and validates them one at a time, writing an edited document
 * out again when asked. A nesting counter pairs v with n or s: only the first open loads the
 * document, and only the matching last close releases it. Edit mode first copies the input into a
 * working stream, in memory or in a temporary file, so all changes go to that copy until saving.
 * Read-only mode opens the file name or the given stream directly. l, G and w fill the signature
 * collection and each signature's part list, D and RI set their validation statuses, and k tracks
 * which part list is currently selected.
 */
namespace sbx240J {
#pragma warning disable
  
  public class dTN : ddq {
    /// <summary>
    /// The open document; it is set only while the nesting counter is above zero and is released on
    /// every close or load-failure path.
    /// </summary>
    protected SBOffice.TElOfficeDocument fzd;
    /// <summary>
    /// Working stream the document is opened on. In read-only mode it may be the caller's own
    /// stream eid, so release paths compare against eid before disposing it.
    /// </summary>
    protected System.IO.Stream fze;
    /// <summary>
    /// Path of the temporary working file, or empty when the copy lives in memory; c(bool) deletes
    /// the file only when this is non-empty.
    /// </summary>
    protected string j;
    /// <summary>
    /// Open nesting depth: v increments it, n and s decrement it and clamp it at zero. Most
    /// operations refuse to run while it is above zero.
    /// </summary>
    protected int a;
    /// <summary>
    /// True when the current open is in edit mode, which decides whether closing goes through A
    /// (may save) or J (discard).
    /// </summary>
    protected bool fzf;
    /// <summary>
    /// Document-level part list, used whenever no specific signature is selected.
    /// </summary>
    protected dTp fzg;
    /// <summary>
    /// Currently selected part list: fzg, or the v list of one signature chosen through Lg with
    /// flag 262144.
    /// </summary>
    protected dTp k;
    /// <summary>
    /// Hook called after loading with a one-element flag array; setting it to true makes F raise
    /// the cancellation error.
    /// </summary>
    protected virtual void CM(bool[] cancel) {
    }
    /// <summary>
    /// Cleanup for a failed load in v. In edit mode it goes through c(false) so the temporary file
    /// is removed without writing output. Otherwise it disposes the working stream unless that
    /// stream is the caller's eid.
    /// </summary>
    private void ReleaseOpened() {
      object temp = fzd;
      ap.fQ(ref temp);
      fzd = (SBOffice.TElOfficeDocument)temp;
      if (fzf) c(false); else if (fze != null ? !(fze == eid) : false) {
        temp = fze;
        ap.fQ(ref temp);
        fze = (System.IO.Stream)temp;
        fze = null;
      }
    }
    /// <summary>
    /// Raises the DocumentLoaded event, then lets CM cancel. The flag travels through a one-element
    /// array so the override can change it.
    /// </summary>
    protected void F() {
      this.LN("DocumentLoaded", "");
      bool cancel = false;
      bool[] cancelRef = ap.Ca(cancel);
      CM(cancelRef);
      cancel = ap.CL(cancelRef);
      if (cancel) ap.LS(1048582, "Cancelled by the user");
    }
    /// <summary>
    /// Returns the component to a closed state: it releases the document, drops the stream
    /// reference without disposing it, and clears the temp path, counter, mode and document-level
    /// parts.
    /// </summary>
    private void ResetState() {
      if (fzd != null) {
        object document = fzd;
        ap.fQ(ref document);
        fzd = (SBOffice.TElOfficeDocument)document;
      }
      fze = null;
      this.j = "";
      this.a = 0;
      fzf = false;
      fzg.Clear();
    }
    /// <summary>
    /// Picks a free temporary file name in directory eii. The input's file name gets the extension
    /// tmp, or temp.tmp is used when there is no input file name. While the name exists, a counter
    /// is added: report.docx gives report with extension tmp, then tmp1, tmp2 and so on until
    /// File.Exists is false.
    /// </summary>
    protected void B() {
      string fileName;
      if (!ap.fb(eic)) fileName = SBStrUtils.__Global.SBExtractFileName(eic); else fileName = "temp.tmp";
      this.j = SBStrUtils.__Global.PathConcatenate(eii, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
      int suffix = 0;
      while (true) {
        if (!System.IO.File.Exists(this.j)) {
          break;
        }
        suffix++;
        this.j = SBStrUtils.__Global.PathConcatenate(eii, SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + ap.CV(suffix)));
      }
    }
    /// <summary>
    /// Finishes an edit-mode session. When save is true, the working stream is written to the
    /// output file or stream and the result is stored in eih. The stream is then released and any
    /// temporary file deleted. Saving must come first, because the stream is gone afterwards.
    /// </summary>
    protected void c(bool save) {
      if (save) eih = EV.v(fze, eif, eig, eii);
      object stream = fze;
      ap.fQ(ref stream);
      fze = (System.IO.Stream)stream;
      if (!ap.fb(this.j)) System.IO.File.Delete(this.j);
    }
    /// <summary>
    /// Opens the input for editing on a private copy: fze always ends up as a new memory stream or
    /// a temporary file stream, never the caller's own stream.
    /// </summary>
    protected void U() {
      dTN self = this;
      // Opening is allowed only from the closed state; nested opens go through v, which skips this
      // method.
      if (this.a > 0) ap.LS(1048579, "Invalid component state");
      bool noInput;
      // The input is missing only when there is no file name, no stream and the byte array is null
      // or empty; a non-empty eie alone is valid input.
      if (!ap.fb(eic) ? false : eid == null) {
        byte[] buffer = eie;
        int length;
        if (buffer != null) length = buffer.Length; else {
          length = 0;
        }
        noInput = length == 0;
      } else noInput = false;
      if (noInput) ap.LS(1048578, "Neither input filename nor an input stream have been provided");
      // Exactly one of file name or stream may be given; the byte array is used only when both are
      // absent.
      if (ap.fb(eic) ? false : !(eid == null)) ap.LS(1048578, "Either input filename or input stream should be specified, but not both");
      if (ap.fb(eic) ? false : !System.IO.File.Exists(eic)) ap.LS(24117249, "The input file does not exist");
      if (ap.fb(eif) ? false : !(eig == null)) ap.LS(1048578, "Either output filename or output stream should be specified, but not both");
      this.j = "";
      System.IO.Stream source;
      object temp;
      System.Exception error;
      // With a file name, the copy goes to memory when no temp directory eii is set; otherwise the
      // file is copied to a fresh name from B and that file is opened as the working stream.
      if (!ap.fb(eic)) if (ap.fb(eii)) {
        source = EV.D(eic);
        try {
          fze = new System.IO.MemoryStream();
          // The whole source is copied from offset 0, and the position is then rewound so Open
          // reads from the start.
          SBStreams.__Global.CopyStream(source, fze, 0L, SBStreams.__Global.StreamSize(source), false);
          SBStreams.__Global.SetStreamPosition(fze, 0L);
        } finally {
          // The source file stream is released in finally, so it is closed even when the copy
          // fails; only the memory copy stays open.
          temp = source;
          ap.fQ(ref temp);
          source = (System.IO.Stream)temp;
        }
      } else {
        try {
          self.B();
          System.IO.File.Copy(eic, this.j, true);
        } catch (System.Exception ex) {
          error = ex;
          EV.l(error, "Failed to create a temporary file");
        }
        fze = EV.H(this.j);
      } else if (eid == null) fze = EV.o(eie); else if (ap.fb(eii)) {
        fze = new System.IO.MemoryStream();
        SBStreams.__Global.CopyStream(eid, fze, 0L, SBStreams.__Global.StreamSize(eid), true);
        SBStreams.__Global.SetStreamPosition(fze, 0L);
      } else {
        try {
          self.B();
        } catch (System.Exception ex) {
          error = ex;
          EV.l(error, "Failed to create a temporary file");
        }
        fze = EV.U(this.j);
        SBStreams.__Global.CopyStream(eid, fze, 0L, SBStreams.__Global.StreamSize(eid), true);
        SBStreams.__Global.SetStreamPosition(fze, 0L);
      }
      // A load failure releases the half-opened document and goes through c(false), so a temporary
      // copy is deleted before the error is reported.
      fzd = new SBOffice.TElOfficeDocument();
      try {
        fzd.Open(fze);
        // Gives the base class the opened document under the AfterOpenDocument key.
        base.Y(0, eib + ".AfterOpenDocument.OfficeDocument", fzd);
      } catch (System.Exception ex) {
        error = ex;
        temp = fzd;
        ap.fQ(ref temp);
        fzd = (SBOffice.TElOfficeDocument)temp;
        self.c(false);
        EV.l(error, "Failed to load the Office file");
      }
    }
    /// <summary>
    /// Opens the input read-only without copying. A file name is opened by path; otherwise the
    /// document reads the caller's stream or a stream made from the byte array.
    /// </summary>
    protected void c() {
      if (this.a > 0) ap.LS(1048579, "Invalid component state");
      bool noInput;
      if (!ap.fb(eic) ? false : eid == null) {
        byte[] buffer = eie;
        int length;
        if (buffer != null) length = buffer.Length; else {
          length = 0;
        }
        noInput = length == 0;
      } else noInput = false;
      if (noInput) ap.LS(1048578, "Neither input filename nor an input stream have been provided");
      if (ap.fb(eic) ? false : !(eid == null)) ap.LS(1048578, "Either input filename or input stream should be specified, but not both");
      // Unlike U, no output checks are made here, since a read-only session never saves.
      if (ap.fb(eic) ? false : !System.IO.File.Exists(eic)) ap.LS(24117249, "The input file does not exist");
      fzd = new SBOffice.TElOfficeDocument();
      try {
        if (!ap.fb(eic)) fzd.Open(eic, true); else {
          if (eid == null) fze = EV.o(eie); else fze = eid;
          fzd.Open(fze, false, true);
        }
      } catch (System.Exception error) {
        object temp = fzd;
        ap.fQ(ref temp);
        fzd = (SBOffice.TElOfficeDocument)temp;
        // On failure, only a stream this method created from the byte array is disposed; the
        // caller's eid is left open.
        if (fze != null ? !(fze == eid) : false) {
          temp = fze;
          ap.fQ(ref temp);
          fze = (System.IO.Stream)temp;
          fze = null;
        }
        EV.l(error, "Failed to load the Office file");
      }
    }
    /// <summary>
    /// Closes an edit-mode session, saving when save is true. If Close fails, save is turned off,
    /// so c still deletes the temporary file without writing output.
    /// </summary>
    protected void A(bool save) {
      dTN self = this;
      if (this.a > 0) ap.LS(1048579, "Invalid component state");
      try {
        try {
          fzd.Close();
        } catch (System.Exception error) {
          save = false;
          EV.l(error, "Failed to save the file");
        }
        // Giving both an output file name and an output stream is rejected, but only when saving.
        if (!(save && !ap.fb(eif)) ? false : !(eig == null)) ap.LS(1048578, "Either output filename or output stream should be specified, but not both");
        if (save ? !fzf : false) ap.LS(1048579, "The component is not in edit mode");
      } finally {
        object temp = fzd;
        ap.fQ(ref temp);
        fzd = (SBOffice.TElOfficeDocument)temp;
        self.c(save);
      }
    }
    /// <summary>
    /// Closes a read-only session. The working stream is disposed only if this component created
    /// it, not when it is the caller's eid.
    /// </summary>
    protected void J() {
      if (this.a > 0) ap.LS(1048579, "Invalid component state");
      try {
        fzd.Close();
      } finally {
        object temp = fzd;
        ap.fQ(ref temp);
        fzd = (SBOffice.TElOfficeDocument)temp;
        if (fze != null ? !(fze == eid) : false) {
          temp = fze;
          ap.fQ(ref temp);
          fze = (System.IO.Stream)temp;
          fze = null;
        }
      }
    }
    /// <summary>
    /// Paired open: only the call that finds the counter at zero loads the document and its
    /// signatures. A nested call only checks that edit access is not requested from a read-only
    /// session. The counter rises even for nested calls, so each v needs a matching n or s.
    /// </summary>
    protected void v(bool edit) {
      dTN self = this;
      if (this.a == 0) {
        fzf = edit;
        if (edit) self.U(); else self.c();
        try {
          self.l();
          self.F();
          // Automatic validation of all signatures runs only when ekv is set and at least one
          // signature was loaded.
          if (ekv ? elc.get_Count() > 0 : false) self.D();
        } catch (ao) {
          self.ReleaseOpened();
          throw;
        } catch (System.Exception error) {
          self.ReleaseOpened();
          EV.l(error, "Failed to load the file");
        }
      } else if (fzf ? false : edit) ap.LS(1048579, "The component is not in edit mode");
      this.a++;
    }
    /// <summary>
    /// Paired close: when the counter reaches zero, an edit session goes through A (which may save)
    /// and a read-only one through J. Extra calls are clamped at zero.
    /// </summary>
    protected void n(bool save) {
      dTN self = this;
      this.a--;
      if (this.a == 0) if (fzf) self.A(save); else self.J();
      if (this.a < 0) this.a = 0;
    }
    /// <summary>
    /// Like n, but when the session stays open (counter still above zero) and it is in edit mode or
    /// a save is requested, the changes are applied in place. The document is closed to flush them
    /// into the working stream, then reopened from position 0, and the signature lists are rebuilt.
    /// </summary>
    protected void s(bool save) {
      dTN self = this;
      this.a--;
      if (this.a == 0) if (fzf) self.A(save); else {
        self.J();
        // Asking to save a read-only session is reported only after it has been closed.
        if (save ? !fzf : false) ap.LS(1048579, "The component is not in edit mode");
      } else if (this.a > 0 && (fzf || save)) {
        if (save ? !fzf : false) ap.LS(1048579, "The component is not in edit mode");
        System.Exception error;
        object temp;
        try {
          fzd.Close();
        } catch (System.Exception ex) {
          error = ex;
          // A failure during the in-place save or reopen ends the whole session: the counter is
          // forced to zero and everything is released without saving.
          this.a = 0;
          temp = fzd;
          ap.fQ(ref temp);
          fzd = (SBOffice.TElOfficeDocument)temp;
          self.c(false);
          EV.l(error, "Failed to save the file");
        }
        try {
          // Close leaves the stream at its end, so it is rewound before reopening, or Open would
          // see no data.
          fze.Position = 0L;
          fzd.Open(fze);
          base.Y(0, eib + ".AfterOpenDocument.OfficeDocument", fzd);
        } catch (System.Exception ex) {
          error = ex;
          this.a = 0;
          temp = fzd;
          ap.fQ(ref temp);
          fzd = (SBOffice.TElOfficeDocument)temp;
          self.c(false);
          EV.l(error, "Failed to load the Office file");
        }
        try {
          self.l();
          self.F();
        } catch (ao) {
          throw;
        } catch (System.Exception ex) {
          error = ex;
          EV.l(error, "Failed to load the file");
        }
      }
      if (this.a < 0) this.a = 0;
    }
    /// <summary>
    /// Refreshes the stored signature for the three signature handler kinds that support it; any
    /// other handler kind is ignored.
    /// </summary>
    protected void p(SBOffice.TElOfficeCustomSignatureHandler handler) {
      if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        openXml.UpdateSignature();
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        binaryXml.UpdateSignature();
      } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        openOffice.UpdateSignature();
      }
    }
    /// <summary>
    /// Returns the handler's XML verifier, or null for handler kinds without one, for example the
    /// invalid-signature placeholders.
    /// </summary>
    protected SBXMLSig.TElXMLVerifier o(SBOffice.TElOfficeCustomSignatureHandler handler) {
      if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        return openXml.Verifier;
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        return binaryXml.Verifier;
      } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        return openOffice.Verifier;
      } else return null;
    }
    /// <summary>
    /// Returns the handler's XAdES processor cast to a verifier, or null for other handler kinds;
    /// callers use null to skip the XAdES steps.
    /// </summary>
    protected SBXMLAdESIntf.TElXAdESVerifier m(SBOffice.TElOfficeCustomSignatureHandler handler) {
      if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier)(object)openXml.XAdESProcessor;
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier)(object)binaryXml.XAdESProcessor;
      } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier)(object)openOffice.XAdESProcessor;
      } else return null;
    }
    /// <summary>
    /// Builds the record for signature handler index. It adds the record to elc first and links it
    /// back to this component, then fills it from the XML verifier, from XAdES data when present,
    /// and from w. Finally it appends one dTq per signed part.
    /// </summary>
    protected void G(int index) {
      dTN self = this;
      if (index < 0 ? true : index >= fzd.SignatureHandlerCount) ap.fP("Index out of bounds");
      SBOffice.TElOfficeCustomSignatureHandler handler = fzd[index];
      dTL signature = new dTL();
      elc.fX(signature);
      signature.elk = this;
      SBXMLSig.TElXMLVerifier verifier = self.o(handler);
      if (verifier != null) self.F(verifier, signature);
      SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.m(handler);
      if (xadesVerifier != null) {
        self.CP(xadesVerifier);
        self.m(xadesVerifier, signature);
        self.p(xadesVerifier, signature);
        self.G(index, xadesVerifier);
      }
      self.w(handler, signature);
      int last, i;
      dTq part;
      object temp;
      if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        // Loop form used throughout: with last = count - 1, nothing runs when count is 0.
        // Otherwise last becomes count and the do-while runs i = 0..count-1; for 3 parts, last
        // goes 2 to 3 and i takes 0, 1, 2.
        last = openXml.SignedPartCount - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            part = new dTq();
            try {
              part.CM(openXml[i]);
            } catch (System.Exception) {
              // A part that fails to fill is released before the error goes on, so only fully
              // built parts reach signature.v.
              temp = part;
              ap.fQ(ref temp);
              part = (dTq)temp;
              throw;
            }
            signature.v.fX(part);
            i++;
          } while (i != last);
        }
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        last = binaryXml.SignedEntryCount - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            part = new dTq();
            try {
              part.CV(binaryXml[i]);
            } catch (System.Exception) {
              temp = part;
              ap.fQ(ref temp);
              part = (dTq)temp;
              throw;
            }
            signature.v.fX(part);
            i++;
          } while (i != last);
        }
      } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        last = openOffice.SignedEntryCount - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            part = new dTq();
            try {
              part.Cb(openOffice[i]);
            } catch (System.Exception) {
              temp = part;
              ap.fQ(ref temp);
              part = (dTq)temp;
              throw;
            }
            signature.v.fX(part);
            i++;
          } while (i != last);
        }
      }
    }
    /// <summary>
    /// Rebuilds all signature-related state from the open document: it clears every collection,
    /// resets the selection to the default record elf, then loads each handler through G in index
    /// order. elc indexes therefore match document handler indexes.
    /// </summary>
    protected void l() {
      dTN self = this;
      Cb();
      eiy.Clear();
      ejb.Clear();
      eje.Clear();
      elc.Clear();
      elg = elf;
      elh.Clear();
      fzg.Clear();
      int last = fzd.SignatureHandlerCount - 1;
      int i = 0;
      if (i <= last) {
        last++;
        do {
          self.G(i);
          i++;
        } while (i != last);
      }
      // The overall validity flag is cleared after a reload; only D sets it to true again.
      eku = false;
      this.LN("SignaturesLoaded", "");
    }
    /// <summary>
    /// Refreshes the XAdES data of an already loaded signature without rebuilding the list.
    /// Handlers without a XAdES processor are left unchanged.
    /// </summary>
    protected void x(int index) {
      dTN self = this;
      if (index < 0 ? true : index >= fzd.SignatureHandlerCount) ap.fP("Index out of bounds");
      SBOffice.TElOfficeCustomSignatureHandler handler = fzd[index];
      SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.m(handler);
      if (xadesVerifier != null) {
        dTL signature = self.i().c(index);
        self.m(xadesVerifier, signature);
        self.p(xadesVerifier, signature);
        string signatureId = signature.kP();
        int stop = 0;
        // Removes elh entries belonging to this signature before G adds fresh ones. It walks
        // backward from the last index to 0, so RemoveAt never shifts an element that is still to
        // be checked.
        int i = elh.get_Count() - 1;
        if (i >= stop) {
          stop--;
          do {
            if (SBStrUtils.__Global.StringEquals(elh.e(i).dg(), signatureId)) elh.RemoveAt(i);
            i--;
          } while (i != stop);
        }
        self.G(index, xadesVerifier);
        self.k(xadesVerifier, signature);
      }
    }
    /// <summary>
    /// Copies handler-specific details into the record. The two invalid-handler kinds get status 4
    /// and the handler's error message. The valid kinds set the type code fyu (3 for OpenXML
    /// document, 4 for XPS, 1 for binary CryptoAPI, 2 for binary XML, 5 for OpenOffice) and
    /// whichever times, digest algorithm and signed-scope flags that kind exposes.
    /// </summary>
    protected void w(SBOffice.TElOfficeCustomSignatureHandler handler, dTL signature) {
      if (handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler) {
        signature.fyu = 3;
        signature.els = 4;
        signature.elu = (handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
      } else if (handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler) {
        signature.fyu = 1;
        signature.els = 4;
        signature.elu = (handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
      } else if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        // Set for every OpenXML-based handler; only the two subclasses tested below also set the
        // type code. Another subclass would keep the record's existing fyu.
        signature.elv = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
        if (handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler) {
          signature.fyu = 3;
          signature.T.Assign((handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
        } else if (handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler) {
          signature.fyu = 4;
          signature.fyv = (handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
        }
        signature.emb = dYz.ka(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
        signature.I = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsCorePropertiesSigned();
        signature.o = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsDocumentSigned();
        signature.j = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureId;
        signature.fyx = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignaturePartName;
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
        signature.fyu = 1;
        signature.elv = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
        signature.fyw = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        signature.fyu = 2;
        signature.T.Assign((handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
        signature.elv = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
        signature.emb = dYz.ka(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
      } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        signature.fyu = 5;
        signature.elv = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
        signature.emb = dYz.ka(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod));
        signature.o = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
        signature.j = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureId;
      }
    }
    /// <summary>
    /// Validates one loaded signature. It selects the record, reports it to the base event with
    /// proceed and validateChain flags, and returns early if the handler kind is unknown or proceed
    /// is cleared. Otherwise it runs the handler's own validation against storage eiv, stores
    /// per-part statuses, then checks XAdES and, if all is still valid, the certificate chain.
    /// </summary>
    protected void RI(int index) {
      dTN self = this;
      SBOffice.TElOfficeCustomSignatureHandler handler = fzd[index];
      dTL signature = ((dTo)(object)elc).c(index);
      elg = signature;
      signature.kb();
      Cb();
      // Flag 262144 makes the Lg override point k at this signature's part list.
      this.Lg(signature.kP(), 262144);
      SBX509.TElX509Certificate certificate = null;
      SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXml;
      SBCustomCertStorage.TElCustomCertStorage certStorage;
      SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApi;
      SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXml;
      SBOfficeSecurity.TElOpenOfficeSignatureHandler openOffice;
      if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        openXml = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        // The first certificate in the handler's storage is taken as a provisional signer
        // certificate until validation reports the real one.
        if (openXml.Certificates.Count > 0) certificate = openXml.Certificates[0];
        certStorage = openXml.Certificates;
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
        cryptoApi = handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
        if (cryptoApi.Certificate != null) certificate = cryptoApi.Certificate;
        certStorage = cryptoApi.IntermediateCertificatesStorage;
      } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        binaryXml = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        if (binaryXml.Certificates.Count > 0) certificate = binaryXml.Certificates[0];
        certStorage = binaryXml.Certificates;
      } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        openOffice = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        if (openOffice.Certificates.Count > 0) certificate = openOffice.Certificates[0];
        certStorage = openOffice.Certificates;
      } else return;
      // Certificates found in the signature are merged into the record's list before the user
      // event, so handlers of that event can see them.
      if (certStorage != null) signature.emh = qo.Q(signature.emh, self.w(certStorage), true);
      self.l((qp)signature, certificate);
      bool proceed = true;
      bool validateChain = true;
      bool[] proceedRef = ap.Ca(proceed);
      bool[] validateChainRef = ap.Ca(validateChain);
      base.a(index, signature.kP(), signature.kV(), signature.kt(), signature.kN(), (signature.eln >= 0), proceedRef, validateChainRef);
      proceed = ap.CL(proceedRef);
      validateChain = ap.CL(validateChainRef);
      if (!proceed) {
        // A skipped signature keeps a status that tells whether it had a signer reference; it was
        // not checked, so it clears the overall flag.
        if (signature.eln < 0) signature.els = 3; else signature.els = 1;
        eku = false;
        return;
      }
      // The provisional certificate is dropped; if validation throws, the record is refreshed with
      // no certificate.
      certificate = null;
      base.Y(0, eib + ".BeforeValidateSignature.Signature", handler);
      SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus;
      int last, i;
      SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus;
      SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus;
      try {
        self.H();
        if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
          openXml = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
          self.Cg((SBXMLAdESIntf.TElXAdESVerifier)(object)openXml.XAdESProcessor);
          openXml.CertStorage = eiv;
          openXmlStatus = openXml.Validate();
          // Each handler family has its own status type, and a dwj mapper turns it into the shared
          // numeric status stored in els.
          signature.els = dwj.Cb(openXmlStatus);
          certificate = openXml.SignerCertificate;
          last = openXml.SignedPartCount - 1;
          i = 0;
          if (i <= last) {
            last++;
            do {
              // Per-part statuses are written by index into signature.v, which relies on G having
              // added the parts in the same order.
              signature.v.D(i).fzc = dwj.CN(openXml[i].ValidationStatus);
              i++;
            } while (i != last);
          }
        } else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
          cryptoApi = handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
          cryptoApi.CertStorage = eiv;
          binaryStatus = cryptoApi.Validate();
          signature.els = dwj.Cg(binaryStatus);
          certificate = cryptoApi.SignerCertificate;
        } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
          binaryXml = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
          self.Cg((SBXMLAdESIntf.TElXAdESVerifier)(object)binaryXml.XAdESProcessor);
          binaryXml.CertStorage = eiv;
          binaryStatus = binaryXml.Validate();
          signature.els = dwj.Cg(binaryStatus);
          certificate = binaryXml.SignerCertificate;
          last = binaryXml.SignedEntryCount - 1;
          i = 0;
          if (i <= last) {
            last++;
            do {
              signature.v.D(i).fzc = dwj.Cy(binaryXml[i].ValidationStatus);
              i++;
            } while (i != last);
          }
        } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
          openOffice = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
          self.Cg((SBXMLAdESIntf.TElXAdESVerifier)(object)openOffice.XAdESProcessor);
          openOffice.CertStorage = eiv;
          openOfficeStatus = openOffice.Validate();
          signature.els = dwj.CP(openOfficeStatus);
          certificate = openOffice.SignerCertificate;
          last = openOffice.SignedEntryCount - 1;
          i = 0;
          if (i <= last) {
            last++;
            do {
              signature.v.D(i).fzc = dwj.CQ(openOffice[i].ValidationStatus);
              i++;
            } while (i != last);
          }
        }
      } catch (System.Exception) {
        // Any exception during validation marks the signature with status 4 instead of ending the
        // whole batch.
        signature.els = 4;
      }
      self.l((qp)signature, certificate);
      SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.m(handler);
      if (xadesVerifier != null) {
        base.Y(0, eib + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
        // The XAdES form check runs only on signatures that passed core validation; if the check
        // for the form in f fails, status 2 is set.
        if (signature.els == 0) {
          self.m(xadesVerifier, signature);
          if (qo.fM(((ddc)signature).f) ? !self.h(xadesVerifier, index, signature, false, false) : false) signature.els = 2;
        }
      } else self.m(xadesVerifier, signature);
      Cb();
      this.Lg(signature.kP(), 262144);
      // The result event can cancel. In that case qo.CP runs, and the chain step below is not
      // reached.
      bool[] cancelRef = ap.Ca(false);
      C(index, signature.kP(), signature.kV(), signature.kt(), signature.kN(), signature.els, cancelRef);
      if (ap.CL(cancelRef)) qo.CP();
      // Chain checking runs only for a still-valid signature: through the XAdES verifier when
      // XAdES data is present, otherwise through the base certificate validation when
      // validateChain stayed true.
      if (signature.els == 0) {
        Cb();
        this.Lg(signature.kP(), 262144);
        if (qo.fM(((ddc)signature).f)) {
          base.Y(0, eib + ".BeforeVerifyXAdES.Signature", handler);
          base.Y(0, eib + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
          self.H();
          try {
            self.h(xadesVerifier, index, signature, validateChain, true);
          } finally {
            ((qV)self).q();
          }
        } else if (validateChain) {
          self.H();
          try {
            base.Y(index, signature, certificate, certStorage);
          } finally {
            ((qV)self).q();
          }
        }
      }
      // One signature that failed, or a nonzero detail code, clears the overall flag set at the
      // start of the batch.
      if (signature.els != 0 || signature.elq != 0) eku = false;
    }
    /// <summary>
    /// Validates every loaded signature in order with one shared certificate validator. eku starts
    /// as true and RI clears it on any failure, so after the loop it tells whether all signatures
    /// passed. The finally block restores the default selection and unregisters and frees the
    /// validator, even if one signature raises an error.
    /// </summary>
    protected void D() {
      dTN self = this;
      eku = true;
      eys = new SBCertValidator.TElX509CertificateValidator();
      try {
        ekf.J(eys);
        int last = fzd.SignatureHandlerCount - 1;
        int i = 0;
        if (i <= last) {
          last++;
          do {
            self.RI(i);
            i++;
          } while (i != last);
        }
      } finally {
        elg = elf;
        ekf.l(eys);
        object temp = eys;
        ap.fQ(ref temp);
        eys = (SBCertValidator.TElX509CertificateValidator)temp;
        Cb();
      }
    }
    /// <summary>
    /// Supplies the signature collection type, so elc and ele hold dTo instances, which the casts
    /// elsewhere rely on.
    /// </summary>
    protected override qc fE() => new dTo();
    /// <summary>
    /// The document-level part list is created before ResetState, which clears it. k starts
    /// pointing at it.
    /// </summary>
    public dTN(object owner, object context) : base(owner, context) {
      dTN self = this;
      fzd = null;
      fzg = new dTp();
      k = fzg;
      self.ResetState();
      SBOfficeSecurity.__Global.Initialize();
    }
    /// <summary>
    /// Releases the document and the part list. k is set to null first, because it may refer to
    /// fzg.
    /// </summary>
    public override void fy() {
      object temp = fzd;
      ap.fQ(ref temp);
      fzd = (SBOffice.TElOfficeDocument)temp;
      k = null;
      temp = fzg;
      ap.fQ(ref temp);
      fzg = (dTp)temp;
      base.fy();
    }
    [ag("Revalidate")]
    public void RR(string signatureId) {
      dTN self = this;
      try {
        // The previous output result is reset, so a read-only revalidation reports none.
        eih = ap.CK();
        Cb();
        self.v(false);
        try {
          int index = elc.k(qo.fO(signatureId));
          if (index < 0) qo.Cy();
          if (index < 0 ? true : index >= fzd.SignatureHandlerCount) ap.fP("Failed to load signature data");
          self.RI(index);
        } finally {
          elg = elf;
          self.n(false);
        }
      } catch (ao) {
        throw;
      } catch (System.Exception error) {
        EV.l(error, "Operation failed");
      }
    }
    /// <summary>
    /// Format code of the open document, computed by dwj from fzd.
    /// </summary>
    public int p() => dwj.Ch(fzd);
    [aH("OfficeDocumentFormat")]
    public int Y {
      get {
        dTN self = this;
        return self.p();
      }
    }
    public string o() => dwj.CE(fzd);
    public dTo q() => (dTo)(object)ele;
    [System.Runtime.CompilerServices.SpecialName]
    public dTo i() {
      dTN self = this;
      return self.q();
    }
    /// <summary>
    /// Returns whichever part list is currently selected in k.
    /// </summary>
    public dTp r() => k;
    /// <summary>
    /// Configuration read: names starting with SignatureLine are answered by dwj from the document.
    /// SignatureOriginPartURI is encoded through fS and is empty when no OpenXML document is open.
    /// Any other name goes to the base class.
    /// </summary>
    protected override string Lj(string name) {
      if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true)) return dwj.fa(fzd, name); else if (ap.LK(name, "SignatureOriginPartURI")) if (fzd == null ? false : fzd.OpenXMLDocument != null) return fS().fI(fzd.OpenXMLDocument.SignatureOriginPartURI); else return fS().fI(""); else return base.Lj(name);
    }
    /// <summary>
    /// Configuration write: SignatureOriginPartURI is decoded and stored only when an OpenXML
    /// document is open; otherwise the value is dropped without error.
    /// </summary>
    protected override void u(string name, string value) {
      if (ap.LK(name, "SignatureOriginPartURI")) {
        if (fzd == null ? false : fzd.OpenXMLDocument != null) fzd.OpenXMLDocument.SignatureOriginPartURI = fS().w(value);
      } else base.u(name, value);
    }
    /// <summary>
    /// A full reset clears the base state first, then this component's document and edit state.
    /// </summary>
    protected override void fj() {
      dTN self = this;
      base.fj();
      self.ResetState();
    }
    /// <summary>
    /// Resetting the selection always goes back to the document-level part list.
    /// </summary>
    protected override void Cb() {
      base.Cb();
      k = fzg;
    }
    /// <summary>
    /// With flag 262144, the name selects the part list: an empty name selects the document-level
    /// list, a known signature id selects that signature's list, and the default record's id also
    /// maps to the document list. Any other id goes to qo.Cy.
    /// </summary>
    protected override void Lg(string name, int flags) {
      base.Lg(name, flags);
      if ((flags & 262144) > 0) if (ap.fb(name)) k = fzg; else {
        string id = qo.fO(name);
        int index = elc.k(id);
        if (index >= 0) {
          dTL signature = ((dTo)(object)elc).c(index);
          k = signature.v;
        } else if (SBStrUtils.__Global.StringEquals(id, ((dTL)(object)elf).ell)) k = fzg; else qo.Cy();
      }
    }
    public override aS.XY fS() => vY.I;
    public class vY : ddq.Wa {
      static vY() => I = new vY();
      public vY() {
      }
      public override System.Type fu() => typeof(dTN);
      public override object X(object owner, object context) => new dTN(owner, context);
      public override void fX() {
        base.fX();
      }
      public override void fK() {
        base.fK();
      }
      internal static readonly vY I;
    }
  }
}
