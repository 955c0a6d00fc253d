/*
 * Builds and sends an HTTP form post. Form and file variables collect in two lists. On connect,
 * each variable is prepared and added to the transport's part list. When any exist, a temporary
 * file is created and the content type is set to multipart/form-data with the transport's
 * boundary. RunActionAsync runs each step by number: 0 initializes, 1 sends and 2 clears. The
 * currentAction field refuses a second step while one runs. Base-class callbacks go to the owner
 * when it implements IUploadEvents, and upload traffic becomes percentage progress.
 */
namespace FtpClient {
  using System;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;
  internal sealed class FormPostSession : HttpClientConnection{
    protected internal HttpTransport Transport;
    private IUploadEvents events;
    /// <summary>
    /// Zero means idle. RunActionAsync sets it to 1 or 2 for the run and resets it in a finally
    /// block, so an action that throws never leaves the session stuck as busy.
    /// </summary>
    private int currentAction = 0;
    private ObjectList fileVars = new ObjectList();
    private ObjectList formVars = new ObjectList();

    public FormPostSession(Object owner, Object context) : base(owner, context)
    {
      // An owner that is not an IUploadEvents leaves events null, and every callback below then
      // does nothing.
      if (owner is IUploadEvents)
        this.events = (IUploadEvents) owner;
      // The transport gets no owner and shares only the context passed to this session.
      this.Transport = new HttpTransport((Object) null, context);
      this.Transport.Hr(false);
      this.Transport.A(-1);
    } // FormPostSession

    public override void Dispose3(bool disposing)
    {
      if (this.Transport != null)
        this.Transport.Dispose();
      base.Dispose3(disposing);
    } // Dispose3

    /// <summary>
    /// Names are tested in order. For each matched name, the current value is returned as a string
    /// when args.V() holds; otherwise the given value is stored and "" is returned. Unmatched names
    /// fall through to the base class.
    /// </summary>
    protected internal override async Task<String> ResolveFieldAsync(CommandArgs args)
    {
      if (args.sG("DontFoldHeaders")) {
        return await this.Transport.k(args);
      }
      if (args.sG("FoldHeaders")) {
        if (args.V()) {
          // The field is the inverse of the transport's flag both ways: a transport flag of false
          // reads back as "True", and writing uses the negation of args.K().
          return (!this.Transport.V()).ToString() ?? "";
        }
        this.Transport.i(!args.K());
        return "";
      } else if (args.sG("FileVarContentTransferEncoding")) {
        // The index is range-checked by GetFileVar, which throws error 202 when it is outside the
        // list.
        int index = args.j();
        if (args.V()) {
          return this.GetFileVar(index).Jl();
        }
        this.GetFileVar(index).L(args.T());
        return "";
      } else if (args.sG("HTTPMethod")) {
        if (args.V()) {
          // An unset method reads back as "POST", while an empty string is stored as given.
          return this.iT().Length == 0 ? "POST" : this.iT();
        }
        this.ta(args.T());
        return "";
      }
      return await base.ResolveFieldAsync(args);
    } // ResolveFieldAsync

    public async Task AddFileVarAsync(String name, String fileName)
    {
      // The entry has no stream and no byte data, only a name and file name. With no await inside,
      // the task completes synchronously.
      this.fileVars.Add((Object) new FileVariable(name, fileName, (StreamAdapter) null, (byte[]) null));
    } // AddFileVarAsync

    public async Task AddFormVarAsync(String name, String value)
    {
      this.formVars.Add((Object) new FormVariable(name, value));
    } // AddFormVarAsync

    public override async Task InitializeAsync()
    {
      // Action 0 returns before the busy check, so initialization is never refused as busy.
      await this.RunActionAsync(0);
    } // InitializeAsync

    public override async Task FinalizeAsync()
    {
      await this.RunActionAsync(2);
    } // FinalizeAsync

    public async Task ConnectAsync()
    {
      await this.RunActionAsync(1);
    } // ConnectAsync

    public async Task SetTargetAsync(String value)
    {
      // Storing the target also starts a post, the same action 1 that ConnectAsync runs.
      this.KO(value);
      await this.RunActionAsync(1);
    } // SetTargetAsync

    public FormVariable GetFormVar(int index)
    {
      this.EnsureFormVar(index);
      return (FormVariable) this.formVars[index];
    } // GetFormVar

    /// <summary>
    /// Valid indexes are 0 to Count-1. A null slot inside that range is filled with a new
    /// FormVariable, so GetFormVar never returns null for a valid index.
    /// </summary>
    internal void EnsureFormVar(int index)
    {
      if (index < 0 || index >= this.formVars.Count)
        throw new EngineException(202, "Invalid FormVarIndex.");
      if (this.formVars[index] == null)
        this.formVars.K(new FormVariable(), index);
    } // EnsureFormVar

    public ObjectList FormVars()
    {
      return this.formVars;
    } // FormVars

    public int FormVarCount()
    {
      return this.formVars.Count;
    } // FormVarCount

    public void SetFormVarCount(int count)
    {
      if (count < 0)
        throw new EngineException(202, "Invalid FormVarCount.");
      // Unlike SetFileVarCount, sizing is left entirely to the list. A slot found null on read is
      // filled by EnsureFormVar.
      this.formVars.r(count);
    } // SetFormVarCount

    public FileVariable GetFileVar(int index)
    {
      this.EnsureFileVar(index);
      return (FileVariable) this.fileVars[index];
    } // GetFileVar

    internal void EnsureFileVar(int index)
    {
      if (index < 0 || index >= this.fileVars.Count)
        throw new EngineException(202, "Invalid FileVarIndex.");
      if (this.fileVars[index] == null)
        this.fileVars.K(new FileVariable(), index);
    } // EnsureFileVar

    public ObjectList FileVars()
    {
      return this.fileVars;
    } // FileVars

    public int FileVarCount()
    {
      return this.fileVars.Count;
    } // FileVarCount

    private void SetFileVarCount(int count)
    {
      if (count < 0)
        throw new EngineException(202, "Invalid FileVarCount.");
      // Grows the list with new entries; a smaller count drops the entries past it, so the reset
      // above empties the file list.
      if (count > this.fileVars.Count) {
        // Example: with one entry and count 3, new FileVariables are added at indexes 1 and 2.
        for (int i = this.fileVars.Count; i < count; i++)
          this.fileVars.Add((Object) new FileVariable());
      }
      else
        this.fileVars.r(count);
    } // SetFileVarCount

    public override async Task SetOptionAsync(String value)
    {
      this.KO(value);
      await base.bk(1);
    } // SetOptionAsync

    public override async Task SetValueAsync(String value)
    {
      this.KO(value);
      await base.bk(3);
    } // SetValueAsync

    public override async Task SetHostAsync(String value)
    {
      this.KO(value);
      await base.bk(2);
    } // SetHostAsync

    public override async Task SetPathAsync(String value)
    {
      this.KO(value);
      await base.bk(6);
    } // SetPathAsync

    private async Task RunActionAsync(int action)
    {
      if (action == 0) {
        await this.W();
        return;
      }
      // A second send or clear while one is running throws error 532. currentAction is set only
      // after this check and the xE call.
      if (this.currentAction != 0)
        throw new EngineException(532, "Busy performing current action.");
      this.xE();
      this.currentAction = action;
      FileHandle tempFile = null;
      try {
        switch (action) {
          case 1:
            await this.Transport.HQ(5);
            int formCount = this.FormVarCount();
            int fileCount = this.FileVarCount();
            ObjectList parts = this.Transport.sE();
            for (int i = 0; i < formCount; ++i) {
              FormVariable formVar = this.GetFormVar(i);
              // Each form value is turned into bytes with ByteSlicer.cB and this.p(). Its other
              // fields are reset before the variable joins the transport's parts.
              formVar.Bi(ByteSlicer.cB(formVar.T(), this.p()));
              if (formVar.F())
                formVar.F("");
              formVar.C(0);
              formVar.V("");
              parts.Add((Object) formVar);
            }
            for (int i = 0; i < fileCount; ++i) {
              FileVariable fileVar = this.GetFileVar(i);
              // A file with no content type is sent as application/octet-stream.
              if (fileVar.by().Length == 0)
                fileVar.JR("application/octet-stream");
              // An empty transfer encoding sets C(4) and clears V. Otherwise the encoding is
              // copied into V.
              if (fileVar.Jl().Length == 0) {
                fileVar.C(4);
                ((MutableFileVariable) fileVar).V("");
              }
              else
                ((MutableFileVariable) fileVar).V(fileVar.Jl());
              parts.Add((Object) fileVar);
            }
            // The temporary file and multipart content type exist only when at least one variable
            // was added. With no variables, only base.bk(2) runs.
            if (formCount + fileCount > 0) {
              tempFile = FileHandle.N("ipw", "tmp");
              this.Transport.Hi(ByteSlicer.cs(tempFile.T()));
              await this.Transport.HQ(3);
              // The boundary is quoted inside the content type. Example: a boundary B gives
              // multipart/form-data; boundary="B".
              this.KE("multipart/form-data; boundary=\"" + this.Transport.sG() + "\"");
              this.N(tempFile.T());
            }
            await base.bk(2);
            break;
          case 2:
            // Both lists are emptied before base.bk(4) runs, so a later send starts with no
            // variables.
            this.SetFormVarCount(0);
            this.SetFileVarCount(0);
            await base.bk(4);
            break;
        }
      }
      finally {
        // A failed delete does not throw. It is reported through v as error 304 so the rest of the
        // cleanup still runs.
        if (tempFile != null) {
          try {
            tempFile.K();
          }
          catch (Exception) {
            this.v(new EngineException(304, "Could not delete temporary file \"" + tempFile.V() + "\"."));
          }
        }
        try {
          if (this.alo != null) {
            // When alo is set and its P() is 201, W(false, false) is called and any
            // EngineException it throws is ignored.
            if (this.alo.P() == 201) {
              try {
                await this.W(false, false);
              }
              catch (EngineException) {
              }
            }
            ((ILicenseGate) this).V();
          }
        }
        finally {
          // The nested finally resets the busy marker even when the license call or the wait above
          // throws.
          this.currentAction = 0;
          ((ITimeoutProvider) this).K();
        }
      }
    } // RunActionAsync

    public override async Task NotifyConnectedAsync(int statusCode, String description)
    {
      if (this.events != null) {
        this.events.FireConnected(statusCode, description);
      }
    } // NotifyConnectedAsync


    public override void OnConnectionStatus(String connectionEvent, int statusCode, String description, String extra)
    {
      if (this.events != null) {
        this.events.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    } // OnConnectionStatus

    public override void OnRedirect(String location, bool[] accept)
    {
      if (this.events != null)
        this.events.FireRedirect(location, accept);
    } // OnRedirect

    public override async Task DisconnectAsync(int statusCode, String description)
    {
      // The base disconnect completes first. If it throws, FireDisconnected is not raised.
      await base.DisconnectAsync(statusCode, description);
      if (this.events != null) {
        this.events.FireDisconnected(statusCode, description);
      }
    } // DisconnectAsync

    public override void OnError(int errorCode, String description)
    {
      if (this.events != null)
        this.events.FireError(errorCode, description);
    } // OnError

    public override void OnHeader(String field, String value)
    {
      // Headers and cookies are forwarded only while alo is null. Cookies follow the same rule.
      if (this.events != null && this.alo == null)
        this.events.FireHeader(field, value);
    } // OnHeader

    public override void OnSetCookie(String name, String value, String expires, String domain, String path, bool secure)
    {
      if (this.events != null && this.alo == null)
        this.events.FireSetCookie(name, value, expires, domain, path, secure);
    } // OnSetCookie

    public override void OnStartTransfer(int direction)
    {
      if (this.events != null) {
        // Direction 0 is the upload. Start maps to progress 0, end to 100, and each transfer to
        // the percentage from dsq; other directions use the general transfer events.
        if (direction == 0)
          this.events.FireUploadProgress(0);
        else
          this.events.FireStartTransfer(direction);
      }
    } // OnStartTransfer

    public override void OnTransfer(int direction, long bytesTransferred, byte[] text)
    {
      if (this.events != null) {
        // The percentage comes from the dsq entry for this direction, applied to the byte count so
        // far.
        int percentDone = dsq[direction].P(bytesTransferred);
        if (direction == 0)
          this.events.FireUploadProgress(percentDone);
        else
          this.events.FireTransfer(direction, bytesTransferred, percentDone, text);
      }
    } // OnTransfer

    public override void OnEndTransfer(int direction)
    {
      if (this.events != null) {
        if (direction == 0)
          this.events.FireUploadProgress(100);
        else
          this.events.FireEndTransfer(direction);
      }
    } // OnEndTransfer
    public override void OnLog(int logLevel, String message, String logType)
    {
      if (this.events != null) {
        this.events.FireLog(logLevel, message, logType);
      }
    } // OnLog

    public override void OnStatus(String httpVersion, int statusCode, String description)
    {
      if (this.events != null)
        this.events.FireStatus(httpVersion, statusCode, description);
    } // OnStatus
  }
}
