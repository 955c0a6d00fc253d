/*
 * Opens an Office document, loads its signatures, and validates or revalidates them. V opens the
 * document on the first call: N makes an editable working copy in memory or in a temp file, and d
 * opens it read-only. V then builds one dXC entry per signature handler through P and y(int), and
 * may validate every entry through b. Later V calls only raise the nesting count fym. O and s undo
 * V, and when the count reaches zero the document is closed, with an edit-mode close able to write
 * output through T. YS and gK point S at either the document-level list m or one signature's own
 * list.
 */
using System;

using sbx240K;

namespace sbx240K {
    public class dXG : vt
    {

    #region Fields


    /// <summary>
    /// The loaded document, or null when nothing is open.
    /// </summary>
    protected SBOffice.TElOfficeDocument fyi;
    /// <summary>
    /// The stream the document was opened from: a working copy in edit mode, or the input stream or
    /// a wrapper over input bytes in read-only mode.
    /// </summary>
    protected System.IO.Stream fyj;
    /// <summary>
    /// True when fyj was created here and must be released together with the document; false for a
    /// caller-supplied stream, which is left open.
    /// </summary>
    protected bool fyk;
    /// <summary>
    /// Path of the temp file holding the working copy, or empty when no temp file was made; T
    /// deletes the file when this is non-empty.
    /// </summary>
    protected string fyl;
    /// <summary>
    /// Nesting count of V calls not yet matched by O or s; the document is opened only when this
    /// goes from 0 to 1 and closed when it returns to 0.
    /// </summary>
    protected int fym;
    /// <summary>
    /// True when the current session was opened for editing (through N) rather than read-only
    /// (through d).
    /// </summary>
    protected bool fyn;

    /// <summary>
    /// Document-level list of dXs entries, owned by this object and cleared on every signature
    /// reload.
    /// </summary>
    protected dXH m;
    /// <summary>
    /// The currently selected list: either m or the Y list of one signature entry, chosen by YS and
    /// reset to m by gK.
    /// </summary>
    protected dXH S;

    #endregion



    #region PrivateMethods
    
    /// <summary>
    /// Resets all session state. Each owned object is passed by reference to Qe.G and the returned
    /// reference is stored back; the rest of this class uses the same pattern. Only a stream with
    /// fyk set goes through Qe.G, so a caller-supplied stream is never touched. fyj, fyk, fyl, fym
    /// and fyn always return to their empty values.
    /// </summary>
    private void J(){
      

      object obj001;
      if (fyi != null)
      {
        obj001 = fyi;
        Qe.G(ref obj001);
        fyi = (SBOffice.TElOfficeDocument) obj001;
      }

      if (fyk)
      {
        obj001 = fyj;
        Qe.G(ref obj001);
        fyj = (System.IO.Stream) obj001;
      }
      
      fyj = null;
      fyk = false;
      fyl = "";
      fym = 0;
      fyn = false;
      this.m.Clear();
    }

    /// <summary>
    /// Releases a session whose first open failed after loading, deleting any temp file.
    /// </summary>
    private void Ku(){
      // Only an edit session has a working copy or temp file to drop, so only then does it call
      // T(false), which discards it without writing output.
      if (fyn) {
        object obj001 = fyi;
        Qe.G(ref obj001);
        fyi = (SBOffice.TElOfficeDocument) obj001;
        this.T(false);
      }
      this.J();
    }


    #endregion


    #region ProtectedMethods

    /// <summary>
    /// Hook for subclasses, called after the document and its signatures are loaded. Setting g[0]
    /// to true cancels the load; the base version does nothing.
    /// </summary>
    protected virtual void gU(bool[] g)
    {
    }

    protected void y(){
      

      // Fires the DocumentLoaded event, then asks gU whether to cancel. The flag travels through a
      // one-element array so the hook can change it. If the hook sets it, error 1048582 is
      // reported, and V catches that to clean up the session.
      Yn("DocumentLoaded", "");
      bool b = false;
      bool[] flags = Qe.vq(b);
      this.gU(flags);
      b = Qe.vj(flags);
      if (b) {
        Qe.y(1048582, "Cancelled by the user");
      }
    }
    
    /// <summary>
    /// Picks a temp file path in directory emp that does not exist yet. The name comes from the
    /// input file name with its extension replaced by tmp, or from temp.tmp when no input file name
    /// is given.
    /// </summary>
    protected void X(){
      

      string text;
      
      if (!Qe.W(emj))
      {
        text = SBStrUtils.__Global.SBExtractFileName(emj);
      }
      else
      {
        text = "temp.tmp";
      }
      
      fyl = SBStrUtils.__Global.PathConcatenate(emp, SBStrUtils.__Global.ReplaceExt(text, "tmp"));
      
      int num = 0;
      
      // Tries candidate names until one is free. For input report.docx, it tries report.tmp first,
      // then names whose extension is tmp followed by Qe.Wv of 1, 2 and so on.
      while (true) {
        if (!System.IO.File.Exists(this.fyl))
        {
          break;
        }
        
        num++;
        
        fyl = SBStrUtils.__Global.PathConcatenate(emp, SBStrUtils.__Global.ReplaceExt(text, "tmp" + Qe.Wv(num)));
      }
    }
    
    /// <summary>
    /// Ends the working copy of an edit session. With save set, it passes the working stream and
    /// the output settings emm, emn and emp to zs.d and keeps the result in emo. This must run
    /// before the stream is released below.
    /// </summary>
    protected void T(bool save){
      
      
      if (save) {
        emo = zs.d(this.fyj, emm, emn, emp);
      }
      
      if (this.fyk) {
        object obj001 = this.fyj;
        Qe.G(ref obj001);
        this.fyj = (System.IO.Stream) obj001;
      }
      
      this.fyj = null;
      this.fyk = false;
      
      // Deletes the temp file when one was made. fyl itself is not cleared here; J clears it.
      if (!Qe.W(fyl)) {
        System.IO.File.Delete(this.fyl);
      }
    }
    
    /// <summary>
    /// Opens the document for editing on a private working copy, so the input stays untouched until
    /// output is written on close. Exactly one of input file name emj, input stream emk or
    /// non-empty input bytes eml must be given. The output file name and output stream must not
    /// both be set. Nothing is done while a session is already open.
    /// </summary>
    protected void N(){
      

      if (fym > 0) {
        Qe.y(1048579, "Invalid component state");
      }
      
      if (Qe.W(emj) && emk == null && (eml == null || eml.Length == 0)) {
        Qe.y(1048578, "Neither input filename nor an input stream have been provided");
      }
      
      if (!(Qe.W(emj) || emk == null)) {
        Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
      }
      
      if (!(Qe.W(emj) || System.IO.File.Exists(emj))) {
        Qe.y(24117249, "The input file does not exist");
      }
      
      if (!(Qe.W(emm) || emn == null)) {
        Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
      }
      
      // Cleared first so that a failure before X runs does not make T delete a stale path.
      this.fyl = "";
      
      {
        // The working copy goes into memory when no temp directory emp is set, and into a temp
        // file inside emp otherwise. The working copy is always owned (fyk true).
        if (!Qe.W(emj))
        {
          if (Qe.W(emp))
          {
            // Reads the input file into a MemoryStream. The file stream is handed to Qe.G in the
            // finally block, even when the copy fails.
            System.IO.Stream stream = zs.d(emj);
            
            try
            {
              this.fyj = new System.IO.MemoryStream();
              this.fyk = true;
              SBStreams.__Global.CopyStream(stream, this.fyj, 0L, SBStreams.__Global.StreamSize(stream), false);
              SBStreams.__Global.SetStreamPosition(this.fyj, 0);
            }
            finally
            {
              object obj001 = stream;
              Qe.G(ref obj001);
              stream = (System.IO.Stream) obj001;
            }
          }
          else
          {
            try
            {
              this.X();
              System.IO.File.Copy(emj, this.fyl, true);
            }
            catch (System.Exception ex)
            {
              var e = ex;
              
              // Reports a failure to name or copy the temp file through zs.u; the same call
              // reports every wrapped failure in this class.
              zs.u(e, "Failed to create a temporary file");
            }
            
            this.fyj = zs.u(this.fyl);
            this.fyk = true;
          }
        }
        else if (emk == null)
        {
          // Input given as bytes: zs.X builds the working stream from eml.
          this.fyj = zs.X(eml);
          this.fyk = true;
        }
        else if (Qe.W(emp))
        {
          this.fyj = new System.IO.MemoryStream();
          this.fyk = true;
          SBStreams.__Global.CopyStream(emk, this.fyj, 0L, SBStreams.__Global.StreamSize(emk), true);
          SBStreams.__Global.SetStreamPosition(this.fyj, 0);
        }
        else
        {
          try
          {
            this.X();
          }
          catch (System.Exception ex)
          {
            var e = ex;
            
            zs.u(e, "Failed to create a temporary file");
          }
          
          // Creates the temp file at fyl and copies the caller's stream into it, then rewinds so
          // Open reads from the start.
          this.fyj = zs.G(fyl);
          this.fyk = true;
          SBStreams.__Global.CopyStream(emk, this.fyj, 0L, SBStreams.__Global.StreamSize(emk), true);
          SBStreams.__Global.SetStreamPosition(this.fyj, 0);
        }
        
        this.fyi = new SBOffice.TElOfficeDocument();
        
        try
        {
          // After a successful open, J fires the AfterOpenDocument hook with the document,
          // prefixed by emi. If Open or the hook fails, the document is handed to Qe.G and
          // T(false) drops the working copy and temp file before the failure is reported.
          this.fyi.Open(this.fyj);
          this.J(0, emi + ".AfterOpenDocument.OfficeDocument", this.fyi);
        }
        catch (System.Exception ex)
        {
          var e = ex;
          object obj002 = this.fyi;
          Qe.G(ref obj002);
          this.fyi = (SBOffice.TElOfficeDocument) obj002;
          
          this.T(false);
          
          zs.u(e, "Failed to load the Office file");
        }
      }
    }
    
    /// <summary>
    /// Opens the document read-only with the same input checks as N, except the output checks. A
    /// file name is opened directly. Input bytes are wrapped in an owned stream. A caller stream is
    /// used as it is, with fyk false so that closing leaves it open.
    /// </summary>
    protected void d(){
      

      if (fym > 0) {
        Qe.y(1048579, "Invalid component state");
      }
      
      if (Qe.W(emj) && emk == null && (eml == null || eml.Length == 0)) {
        Qe.y(1048578, "Neither input filename nor an input stream have been provided");
      }
      
      if (!(Qe.W(emj) || emk == null)) {
        Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
      }
      
      if (!(Qe.W(emj) || System.IO.File.Exists(emj))) {
        Qe.y(24117249, "The input file does not exist");
      }
      
      fyi = new SBOffice.TElOfficeDocument();
      
      {
        try {
          if (!Qe.W(emj)) {
            fyi.Open(emj, true);
          } else {
            if (emk == null) {
              fyj = zs.X(eml);
              fyk = true;
            } else {
              fyj = emk;
              fyk = false;
            }
            
            fyi.Open(fyj, false, true);
          }
        } catch (System.Exception ex) {
          var e = ex;
          object obj001 = fyi;
          Qe.G(ref obj001);
          fyi = ( SBOffice.TElOfficeDocument ) obj001;
          
          if (fyk) {
            obj001 = fyj;
            Qe.G(ref obj001);
            fyj = ( System.IO.Stream ) obj001;
          }
          
          fyj = null;
          fyk = false;
          
          zs.u(e, "Failed to load the Office file");
        }
      }
    }
    
    /// <summary>
    /// Closes an edit session and writes the result when save is true. If Close fails, save is
    /// switched off so the finally block only discards the working copy. The finally block always
    /// hands the document to Qe.G and calls T, so the temp file is removed in every case.
    /// </summary>
    protected void X(bool save){
      

      if (fym > 0) {
        Qe.y(1048579, "Invalid component state");
      }
      
      {
        try
        {
          try
          {
            fyi.Close();
          }
          catch (System.Exception ex)
          {
            var e = ex;
            save = false;
            
            zs.u(e, "Failed to save the file");
          }
          
          // These checks apply only when writing: output file name and output stream together, or
          // a save request on a session not opened for editing, are reported here.
          if (save && !(Qe.W(emm) || emn == null))
          {
            Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
          }
          
          if (save && !fyn)
          {
            Qe.y(1048579, "The component is not in edit mode");
          }
        }
        finally
        {
          object obj001 = fyi;
          Qe.G(ref obj001);
          fyi = (SBOffice.TElOfficeDocument) obj001;
          this.T(save);
        }
      }
    }
    
    /// <summary>
    /// Closes a read-only session. The finally block releases the document, and the stream too when
    /// it is owned, even when Close fails.
    /// </summary>
    protected void L(){
      

      if (fym > 0) {
        Qe.y(1048579, "Invalid component state");
      }
      
      {
        try
        {
          fyi.Close();
        }
        finally
        {
          object obj001 = fyi;
          Qe.G(ref obj001);
          fyi = (SBOffice.TElOfficeDocument) obj001;
          
          if (fyk)
          {
            obj001 = fyj;
            Qe.G(ref obj001);
            fyj = (System.IO.Stream) obj001;
          }
          
          fyj = null;
          fyk = false;
        }
      }
    }
    
    /// <summary>
    /// Opens the session, or joins one that is already open. On the first call it opens the
    /// document, loads the signature entries (P), fires DocumentLoaded with its cancel hook (y),
    /// and validates every signature through b when epf is set and at least one entry exists.
    /// </summary>
    protected void V(bool edit){
      

      if (fym == 0)
      {
        fyn = edit;
        
        if (edit) {
          this.N();
        }
        else {
          this.d();
        }
        
        try
        {
          this.P();
          this.y();
          
          if (epf && epm.get_Count() > 0)
          {
            this.b();
          }
        } 
        catch (Qr) {
          this.Ku();
          throw;
        }
        catch (System.Exception ex)
        {
          var e = ex;
          this.Ku();
          zs.u(e, "Failed to load the file");
        }
      }
      else if (!fyn && edit)
      {
        Qe.y(1048579, "The component is not in edit mode");
      }
      
      // Reached only when nothing above failed, so a failed open leaves fym at zero.
      fym++;
    }
    
    /// <summary>
    /// Undoes one V call. The outermost call closes through X(save) in edit mode or L in read-only
    /// mode. Extra calls cannot push the count below zero. Example: after V, V, O, O, only the
    /// second O closes the document.
    /// </summary>
    protected void O(bool save){
      

      fym--;
      
      if (fym == 0) {
        if (fyn) {
          this.X(save);
        }
        else {
          this.L();
        }
      }
      
      if (fym < 0) {
        fym = 0;
      }
    }
    
    /// <summary>
    /// Like O, but a nested call with edit mode or save set also flushes the document. It closes
    /// the document into fyj, rewinds, reopens it from fyj, and reloads the signature list so that
    /// entries match the stored bytes. The outermost call behaves as in O, except that save on a
    /// read-only session is reported after the close.
    /// </summary>
    protected void s(bool save){
      

      fym--;
      
      if (fym == 0)
      {
        if (fyn)
        {
          this.X(save);
        }
        else
        {
          this.L();
          
          if (save && !fyn)
          {
            Qe.y(1048579, "The component is not in edit mode");
          }
        }
      }
      else if (fym > 0 && (fyn || save))
      {
        if (save && !fyn)
        {
          Qe.y(1048579, "The component is not in edit mode");
        }
        
        try
        {
          // If flushing or reopening fails, fym is forced to 0 and the session is torn down with
          // T(false) without writing, so no later O or s acts on a half-closed document.
          fyi.Close();
        }
        catch (System.Exception ex)
        {
          var e = ex;
          fym = 0;
          
          {
            object obj002 = this.fyi;
            Qe.G(ref obj002);
            this.fyi = (SBOffice.TElOfficeDocument) obj002;
          }
          
          this.T(false);
          
          zs.u(e, "Failed to save the file");
        }
        
        try
        {
          fyj.Position = 0L;
          fyi.Open(fyj);
          this.J(0, emi + ".AfterOpenDocument.OfficeDocument", fyi);
        }
        catch (System.Exception ex)
        {
          var e = ex;
          fym = 0;
          
          {
            object obj003 = this.fyi;
            Qe.G(ref obj003);
            this.fyi = (SBOffice.TElOfficeDocument) obj003;
          }
          
          this.T(false);
          
          zs.u(e, "Failed to load the Office file");
        }
        
        try
        {
          // Rebuilds the signature entries from the reopened document. Unlike V, a failure here
          // does not tear the session down.
          this.P();
          this.y();
        } 
        catch (Qr) {
          throw;
        }
        catch (System.Exception ex)
        {
          var e = ex;
          
          zs.u(e, "Failed to load the file");
        }
      }
      
      if (fym < 0)
      {
        fym = 0;
      }
    }

    /// <summary>
    /// Calls UpdateSignature on the three handler types that support it; any other handler type is
    /// silently skipped.
    /// </summary>
    protected void k(SBOffice.TElOfficeCustomSignatureHandler cs){
      

      if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
      {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        oxbsh.UpdateSignature();
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
      {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        oxbsh.UpdateSignature();
      }
      else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
      {
        var oosh = cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        oosh.UpdateSignature();
      }
    }
    
    /// <summary>
    /// Returns the XML verifier of the handler for the three supported handler types, and null for
    /// any other type, such as the invalid-signature handlers.
    /// </summary>
    protected SBXMLSig.TElXMLVerifier E(SBOffice.TElOfficeCustomSignatureHandler cs){
      

      if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        return oxbsh.Verifier;
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        return oxbsh.Verifier;
      }
      else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        var oosh = cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        return oosh.Verifier;
      }
      
      return null;
    }
    
    /// <summary>
    /// Returns the handler's XAdES processor cast to TElXAdESVerifier for the same three handler
    /// types, and null otherwise.
    /// </summary>
    protected SBXMLAdESIntf.TElXAdESVerifier I(SBOffice.TElOfficeCustomSignatureHandler cs){
      
      if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier) oxbsh.XAdESProcessor;
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier) oxbsh.XAdESProcessor;
      }
      else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        var oosh = cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        return (SBXMLAdESIntf.TElXAdESVerifier) oosh.XAdESProcessor;
      }
      
      return null;
    }

    /// <summary>
    /// Builds the entry for signature handler index and appends it to epm. It runs in this order:
    /// the basic verifier data (M), XAdES data when a XAdES verifier exists (T, h, k, A), the
    /// type-specific fields (d), and then one dXs per signed part or entry in the entry's Y list.
    /// </summary>
    protected void y(int index){
      
      
      if (index < 0 || index >= fyi.SignatureHandlerCount) {
        Qe.X("Index out of bounds");
      }
      
      var cs = fyi[index];

      var si = new dXC();
      // Links the new entry back to this object before any of the filling calls below run.
      this.epm.df(si);
      ((vp) si).n = this;
      
      var vrf = this.E(cs);
      
      if (zs.dB(vrf)) {
        this.M(vrf, (vr) si);
      }
      
      var xavrf = this.I(cs);
      
      if (zs.dB(xavrf)) {
        this.T(xavrf);
        this.h(xavrf, (vr) si);
        this.k(xavrf, si);
        this.A(index, xavrf);
      }
      
      this.d(cs, si);
      
      if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        var thisSH = cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        
        int lastIndex = thisSH.SignedPartCount - 1;
        
        for (int i = 0; i <= lastIndex; ++i) {
          var sd = new dXs();
          
          // A dXs that fails to fill is handed to Qe.G and the exception propagates, so the entry
          // keeps only the parts filled before it.
          try {
            sd.gU(thisSH[i]);
          } catch (System.Exception) {
            object obj001 = sd; Qe.G(ref obj001); sd = (dXs) obj001;
            throw;
          }
          si.Y.df(sd);
        }
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        var binsh = cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        
        int lastIndex = binsh.SignedEntryCount - 1;
        
        for (int i = 0; i <= lastIndex; ++i) {
          var sd = new dXs();
          
          try {
            sd.gm(binsh[i]);
          } catch (System.Exception) {
            object obj002 = sd; Qe.G(ref obj002); sd = (dXs) obj002;
            throw;
          }
          si.Y.df(sd);
        }
      }
      else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        var osh = cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        
        int lastIndex = osh.SignedEntryCount - 1;
        
        for (int i = 0; i <= lastIndex; ++i) {
          var sd = new dXs();
          
          try {
            sd.ge(osh[i]);
          } catch (System.Exception) {
            object obj003 = sd; Qe.G(ref obj003); sd = (dXs) obj003;
            throw;
          }
          si.Y.df(sd);
        }
      }
    }

    /// <summary>
    /// Rebuilds all signature data from fyi. It clears every collection and resets m, so that a
    /// reload (from V or s) never keeps stale entries. Then it builds one entry per handler in
    /// handler order, so entry i matches handler i.
    /// </summary>
    protected void P(){
      

      this.gK();
      
      enf.Clear();
      eni.Clear();
      enl.Clear();
      epm.Clear();
      // The current entry epq goes back to epp before any entry exists.
      epq = epp;
      epr.Clear();
      this.m.Clear();
      
      int lastIndex = fyi.SignatureHandlerCount - 1;
      
      for (int i = 0; i <= lastIndex; ++i) {
        this.y(i);
      }
      
      // epe is left false after a load; b sets it to true only when a validation pass starts.
      epe = false;
      
      Yn("SignaturesLoaded", "");
    }
    
    /// <summary>
    /// Refreshes the XAdES data of existing entry index after its signature changed. Entries in epr
    /// whose Jk() equals this signature's id are removed before A adds fresh ones. The loop runs
    /// backwards so RemoveAt does not shift entries not yet visited.
    /// </summary>
    protected void J(int index){
      

      if (index < 0 || index >= fyi.SignatureHandlerCount) {
        Qe.X("Index out of bounds");
      }

      var cs = fyi[index];

      var xavrf = this.I(cs);
      
      if (zs.dB(xavrf)) {
        var sd = this.Jy().d(index);
        this.h(xavrf, (vr) sd);
        this.k(xavrf, sd);
        var thisId = sd.pK();
        
        for (int i = epr.get_Count() - 1; i >= 0; --i) {
          if (SBStrUtils.__Global.StringEquals(epr.J(i).Jk(), thisId)) {
            epr.RemoveAt(i);
          }
        }
        
        this.A(index, xavrf);
        this.y(xavrf, sd);
      }
    }

    /// <summary>
    /// Copies type-specific facts from the handler into the entry: the kind code l, the signing
    /// time v, the digest algorithm, the signed flags and ids. The two invalid-handler types are
    /// tested first and get U = 4 with the handler's error message. Kind code 1 is used both for
    /// binary invalid handlers and for CryptoAPI handlers.
    /// </summary>
    protected void d(SBOffice.TElOfficeCustomSignatureHandler cs, dXC sd){
      

      if (cs is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler) {
        sd.l = 3;
        sd.U = 4;
        sd.epx = ( cs as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
      }
      else if (cs is SBOffice.TElOfficeBinaryInvalidSignatureHandler) {
        sd.l = 1;
        sd.U = 4;
        sd.epx = ( cs as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
      }
      else if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        ((vp) sd).v = ( cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler ).SignatureTime.ValueUTC;
        
        // An OpenXML base handler that is neither of these two subtypes keeps the default l, but
        // still gets the digest, flags and ids below.
        if (cs is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler) {
          sd.l = 3;
          sd.fyd.Assign(( cs as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler ).SignatureInfoV1);
        }
        else if (cs is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler) {
          sd.l = 4;
          sd.j = ( cs as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler ).IsSignatureOriginSigned();
        }
        
        sd.eqb = dda.Ly(SBXMLSec.__Global.DigestMethodToHashAlgorithm(( cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler ).DigestMethod));
        sd.x = ( cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler ).IsCorePropertiesSigned();
        sd.v = ( cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler ).IsDocumentSigned();
        sd.o = ( cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler ).SignatureId;
        sd.fye = ( cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler ).SignaturePartName;
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
        sd.l = 1;
        ((vp) sd).v = ( cs as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler ).SignTime;
        sd.q = ( cs as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler ).ExpireTime;
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        sd.l = 2;
        sd.fyd.Assign(( cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler ).SignatureInfoV1);
        ((vp) sd).v = ( cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler ).SignatureTime.ValueUTC;
        sd.eqb = dda.Ly(SBXMLSec.__Global.DigestMethodToHashAlgorithm(( cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler ).DigestMethod));
      }
      else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        sd.l = 5;
        ((vp) sd).v = ( cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler ).SignatureTime.ValueUTC;
        sd.eqb = dda.Ly(SBXMLSec.__Global.DigestMethodToHashAlgorithm(( cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler ).DigestMethod));
        sd.v = ( cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler ).IsDocumentSigned();
        sd.o = ( cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler ).SignatureId;
      }
    }
    
    /// <summary>
    /// Validates one signature and stores the outcome in its entry. Step 1 makes the entry current
    /// and selects its part list. Step 2 collects the signer certificate and certificate storage.
    /// Step 3 lets hook C skip validation. Step 4 runs the handler's Validate and maps each status
    /// through dXO. Step 5 checks XAdES, and steps 6 and 7 fire the result hook and validate the
    /// chain. Handler types without certificates return at once and are left unvalidated.
    /// </summary>
    protected void N(int index){
      

      var cs = fyi[index];
      var sd = ((dXe) epm).d(index);
      // Makes this entry current and points S at its part list, so hooks fired below see this
      // signature.
      epq = sd;
      sd.pD();
      gK();
      YS(sd.pK(), 262144);
      SBX509.TElX509Certificate signer = null;
      SBCustomCertStorage.TElCustomCertStorage storage;
      
      if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
        var oxbsh = cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
        if (oxbsh.Certificates.Count > 0) {
          signer = oxbsh.Certificates[0];
        }
        
        storage = oxbsh.Certificates;
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
        var obsh = cs as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
        
        if (zs.dB(obsh.Certificate)) {
          signer = obsh.Certificate;
        }
        
        storage = obsh.IntermediateCertificatesStorage;
      }
      else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
        var Bosh = cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
        
        if (Bosh.Certificates.Count > 0) {
          signer = Bosh.Certificates[0];
        }
        
        storage = Bosh.Certificates;
      }
      else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
        var oosh = cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
        
        if (oosh.Certificates.Count > 0) {
          signer = oosh.Certificates[0];
        }
        
        storage = oosh.Certificates;
      }
      else {
        return;
      }
      
      // Merges the handler's certificates into the entry's eqi collection so that later chain
      // checks can use them.
      if (zs.dB(storage)) {
        sd.eqi = vJ.E(sd.eqi, this.c(storage), true);
      }
      
      this.V((vp) sd, signer);
      
      bool validateSignature = true;
      bool validateChain = true;
      // Both flags start true and travel through one-element arrays so that hook C can turn either
      // one off.
      bool[] validateSignatureFlags = Qe.vq(validateSignature);
      bool[] validateChainFlags = Qe.vq(validateChain);

      this.C(index, sd.pK(), sd.pS(), sd.po(), sd.pn(), (((vp) sd).e >= 0), validateSignatureFlags, validateChainFlags);
      
      validateSignature = Qe.vj(validateSignatureFlags);
      validateChain = Qe.vj(validateChainFlags);
      
      // When the hook skips validation, U becomes 3 if e is negative and 1 otherwise. The overall
      // result is marked invalid and no further checks run.
      if (!validateSignature)
      {
        if (((vp) sd).e < 0) {
          sd.U = 3;
        } else {
          sd.U = 1;
        }
        
        epe = false;
        return;
      }
      
      // Cleared so the signer passed to V below is the one Validate actually used, or null when
      // validation throws.
      signer = null;
      
      this.J(0, emi + ".BeforeValidateSignature.Signature", cs);
      
      try
      {
        ((vn) this).h();

        if (cs is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
        {
          var oxbsh = cs as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;

          this.X((SBXMLAdESIntf.TElXAdESVerifier) oxbsh.XAdESProcessor);
          // enb is set as the handler's certificate storage before Validate runs. Each status, and
          // each signed part's status, is converted by its own dXO mapper for that handler type.
          oxbsh.CertStorage = enb;
          var status = oxbsh.Validate();
          sd.U = dXO.E(status);
          signer = oxbsh.SignerCertificate;

          int lastIndex = oxbsh.SignedPartCount - 1;

          for (int i = 0; i <= lastIndex; ++i) {
            sd.Y.d(i).E = dXO.O(oxbsh[i].ValidationStatus);
          }
        }
        else if (cs is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
          var Bosh = cs as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;

          Bosh.CertStorage = enb;
          var status = Bosh.Validate();
          sd.U = dXO.V(status);
          signer = Bosh.SignerCertificate;
        }
        else if (cs is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
          var bosh = cs as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;

          X((SBXMLAdESIntf.TElXAdESVerifier) bosh.XAdESProcessor);
          bosh.CertStorage = enb;
          var status = bosh.Validate();
          sd.U = dXO.V(status);
          signer = bosh.SignerCertificate;

          int lastIndex = bosh.SignedEntryCount - 1;

          for (int i = 0; i <= lastIndex; ++i) {
            sd.Y.d(i).E = dXO.y(bosh[i].ValidationStatus);
          }
        }
        else if (cs is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
          var oosh = cs as SBOfficeSecurity.TElOpenOfficeSignatureHandler;

          this.X((SBXMLAdESIntf.TElXAdESVerifier) oosh.XAdESProcessor);
          oosh.CertStorage = enb;
          var status = oosh.Validate();
          sd.U = dXO.A(status);
          signer = oosh.SignerCertificate;
          
          int lastIndex = oosh.SignedEntryCount - 1;

          for (int i = 0; i <= lastIndex; ++i) {
            sd.Y.d(i).E = dXO.W(oosh[i].ValidationStatus);
          }
        }
      }
      catch (System.Exception)
      {
        // Any exception during validation sets U to 4 instead of propagating, so the other
        // signatures in b are still checked.
        sd.U = 4;
      }
      
      this.V((vp) sd, signer);
      
      var avrf = this.I(cs);

      if (zs.dB(avrf))
      {
        this.J(0, emi + ".AfterPrepareVerifier.XAdESVerifier", avrf);
        
        // XAdES checks run only when the core signature passed (U is 0). If the XAdES form check
        // fails, the status is downgraded to 2.
        if (sd.U == 0)
        {
          this.h(avrf, (vr) sd);
          
          if (vJ.h(((vr) sd).x)
              && !this.O(avrf, index, (vr) sd, false, false))
          {
            sd.U = 2;
          }
        }
      }
      else
      {
        this.h(avrf, (vr) sd);
      }
      
      gK();
      YS(sd.pK(), 262144);

      // The result hook gets the final status and may set a cancel flag, which is passed on to
      // vJ.L.
      bool[] cancelFlags = Qe.vq(false);
      v(index, sd.pK(), sd.pS(), sd.po(), sd.pn(), sd.U, cancelFlags);
      if (Qe.vj(cancelFlags))
      {
        vJ.L();
      }
      
      // Chain checks run only for signatures still at U = 0. XAdES signatures go through O with
      // validateChain, and others go through t when the hook left validateChain set. Both are
      // bracketed by the h and W calls.
      if (sd.U == 0)
      {
        gK();
        YS(sd.pK(), 262144);
        
        if (vJ.h(((vr) sd).x))
        {
          J(0, emi + ".BeforeVerifyXAdES.Signature", cs);
          J(0, emi + ".BeforeVerifyXAdES.XAdESVerifier", avrf);
          
          ((vn) this).h();
          try
          {
            O(avrf, index, (vr) sd, validateChain, true);
          }
          finally
          {
            ((vn) this).W();
          }
        }
        else
        {
          if (validateChain)
          {
            ((vn) this).h();
            
            try
            {
              t(index, (vr) sd, signer, storage);
            }
            finally
            {
              ((vn) this).W();
            }
          }
        }
      }
      
      // One failed signature, or a nonzero g value, makes the overall result invalid.
      if (sd.U != 0 || ((vp) sd).g != 0)
      {
        epe = false;
      }
    }
    
    /// <summary>
    /// Validates every signature in handler order with one shared TElX509CertificateValidator. epe
    /// starts true and any signature that fails N sets it false. The finally block unregisters and
    /// releases the validator and resets the current entry to epp, even when N throws.
    /// </summary>
    protected void b(){
      

      epe = true;
      ekx = new SBCertValidator.TElX509CertificateValidator();
      try
      {
        eop.L(ekx);

        int lastIndex = fyi.SignatureHandlerCount - 1;
        for (int index = 0; index <= lastIndex; ++index)
        {
          N(index);
        }
      } 
      finally 
      {
        epq = epp;
        eop.O(ekx);
        object obj001 = ekx;
        Qe.G(ref obj001);
        ekx = (SBCertValidator.TElX509CertificateValidator) obj001;
        gK();
      }
    }

    /// <summary>
    /// Supplies the collection type used for signature entries, which is why epm and epo can be
    /// cast to dXe elsewhere.
    /// </summary>
    protected override vL vm()
    {
      return new dXe();
    }

    #endregion



    #region PublicMethods
    
    public int s() {
      return dXO.J(fyi);
    }

    public string M() {
      return dXO.T(fyi);
    }

    public dXe u() {
      return (dXe) epo;
    }

    public dXH JC() {
      return S;
    }

    /// <summary>
    /// Reads extra named settings. Names starting with SignatureLine go to dXO.L.
    /// SignatureOriginPartURI is read only for OpenXML documents. CompressionLevel is read from the
    /// zip package of an OpenXML, XPS or OpenDocument file, tried in that order. Absent values come
    /// back as an empty string or 0, and other names go to the base class.
    /// </summary>
    protected override string Yi(string name){
      
      
      if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true)) {
        return dXO.L(fyi, name);
      }
      else if (Qe.d( name, "SignatureOriginPartURI"))
      {
        if (zs.dB(fyi) && zs.dB(fyi.OpenXMLDocument)) {
          return vl().vo(fyi.OpenXMLDocument.SignatureOriginPartURI);
        }
        else {
          return vl().vo("");
        }
      }
      else if (Qe.d( name, "CompressionLevel"))
      {
        if (zs.dB(fyi) && zs.dB(fyi.OpenXMLDocument) && fyi.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage)
        {
          return vl().vo((long) ( fyi.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage ).CompressionLevel);
        }
        else if (zs.dB(fyi) && zs.dB(fyi.OpenXPSDocument) && fyi.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage)
        {
          return vl().vo((long) ( fyi.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage ).CompressionLevel);
        }
        else if (zs.dB(fyi) && zs.dB(fyi.OpenDocument) && zs.dB(fyi.OpenDocument.Package))
        {
          return vl().vo((long) fyi.OpenDocument.Package.CompressionLevel);
        }
        else
        {
          return vl().vo(0L);
        }
      }
      else {
        return base.Yi(name);
      }
    }

    /// <summary>
    /// Writes the same settings read by Yi. Values are applied only when a matching document and
    /// package are loaded, and otherwise dropped without an error. SignatureLine names are not
    /// writable here and go to the base class.
    /// </summary>
    protected override void q(string name, string value){
      
      
      if (Qe.d( name, "SignatureOriginPartURI"))
      {
        if (zs.dB(fyi) && zs.dB(fyi.OpenXMLDocument)) {
          fyi.OpenXMLDocument.SignatureOriginPartURI = vl().E(value);
        }
      }
      else if (Qe.d( name, "CompressionLevel"))
      {
        if (zs.dB(fyi) && zs.dB(fyi.OpenXMLDocument) && fyi.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage)
        {
          ( fyi.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage ).CompressionLevel = vl().W(value);
        }
        else if (zs.dB(fyi) && zs.dB(fyi.OpenXPSDocument) && fyi.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage)
        {
          ( fyi.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage ).CompressionLevel = vl().W(value);
        }
        else if (zs.dB(fyi) && zs.dB(fyi.OpenDocument) && zs.dB(fyi.OpenDocument.Package))
        {
          fyi.OpenDocument.Package.CompressionLevel = vl().W(value);
        }
      }
      else
      {
        base.q(name, value);
      }
    }
    
    protected override void ve(){
      

      // Runs the base reset first, then clears this object's session state.
      base.ve();

      J();
    }

    protected override void gK(){
      // After the base reset, the selection returns to the document-level list m.
      base.gK(); S = this.m;
    }

    protected override void YS(string pr, int tp){
      
      
      base.YS(pr, tp);
      
      // Only calls with bit 262144 set change S. An empty id selects m. An id matching a loaded
      // signature selects that signature's Y list. The id of epp also selects m, and any other id
      // goes to vJ.h.
      if ((tp & 262144) > 0)
      {
        if (Qe.W(pr))
        {
          S = this.m;
        }
        else
        {
          string adj = vJ.J(pr);
          int sind = epm.vn(adj);

          if (sind >= 0)
          {
            var sd = ((dXe) epm).d(sind);

            S = sd.Y;
          }
          else if (SBStrUtils.__Global.StringEquals(adj, ((vp) (dXC) epp).Y))
          {
            S = this.m;
          }
          else
          {
            vJ.h();
          }
        }
      }
    }
    #endregion

    #region PublicConstructorsDestructors

	public dXG(object owner, object param) : base(owner, param)
	{
      // Session fields are set before J runs, because J reads fyi, fyk and this.m.
      fyi = null;
      this.m = new dXH();
      S = this.m;
      fyj = null;
      fyk = false;
      J();

      SBOfficeSecurity.__Global.Initialize();
    }

    public override void vo(){
      // Releases the document and the owned list m, and clears S so it does not keep pointing at
      // m, before the base teardown.
      object obj = fyi;
      Qe.G(ref obj);
      fyi = (SBOffice.TElOfficeDocument) obj;
      S = null;
      obj = this.m;
      Qe.G(ref obj);
      this.m = (dXH) obj;
      base.vo();
    }

    #endregion

    #region Attributes
    

    /// <summary>
    /// Revalidates one signature by id. It opens read-only through V(false) and resolves the id to
    /// an index with the same normalization as YS. It validates that index with N, and always ends
    /// with O(false) so the nesting count stays balanced. Qr exceptions pass through unchanged and
    /// others are reported as Operation failed.
    /// </summary>
    [aJ("Revalidate")]
    public void W(string signatureId)
    {

      try
      {
        // emo is reset before any work, so it never keeps a value from an earlier operation.
        emo = Qe.u();

        this.gK();
        this.V(false);
        try
        {
          int sind = epm.vn(vJ.J(signatureId));

          if (sind < 0)
          {
            vJ.h();
          }

          // The index is also checked against the handler count, because epm could hold more
          // entries than the document has handlers.
          if (sind < 0 || sind >= fyi.SignatureHandlerCount)
          {
            Qe.X("Failed to load signature data");
          }

          N(sind);
        }
        finally
        {
          epq = epp;
          this.O(false);
        }
      } 
      catch (Qr) {
        throw;
      }
      catch (System.Exception ex) {
        var e = ex;
        zs.u(e, "Operation failed");
      }
    }

    /// <summary>
    /// Read-only property reporting the document format code computed by s.
    /// </summary>
    [az("OfficeDocumentFormat")]
    public int l
    {
      get {
        return this.s();
      }
    }

    [System.Runtime.CompilerServices.SpecialName()]
    public dXe Jy()
    {
      return this.u();
    }

    #endregion

    /// <summary>
    /// Returns the shared Nd instance that all instances of this class use.
    /// </summary>
    public override QH.Xe vl()
    {
      return dXG.Nd.h;
    }

    /// <summary>
    /// Factory and type descriptor for dXG. It holds one static instance, reports dXG as its type,
    /// and creates new instances from an owner and a parameter.
    /// </summary>
    public class Nd : vt.XX
    {
      public Nd()
      {
      }

      public override Type vf()
      {
        return typeof(dXG);
      }

      static Nd()
      {
        // The single shared instance, created once when Nd is first used and returned by dXG.vl.
        h = new dXG.Nd();
      }

      public override object w(object g, object z)
      {
        return new dXG(g, z);
      }

      public override void vr()
      {
        base.vr();
      }

      public override void vq()
      {
        base.vq();
      }

      internal static readonly dXG.Nd h;
    }
	}
}
