/*
 * Transfers one file over a remote command channel: it downloads with "rcp -f" and uploads with
 * "rcp -t", passing connection events to an optional owner. e (download) and V (upload) both go
 * through PerformAction, which refuses to start while another action runs, checks the local and
 * remote names, sends the command and runs the exchange. While a download's header is read,
 * incoming data goes to the base handler; then E writes exactly the announced byte count to the
 * local stream. Text gathered by Q feeds error messages, and errors are thrown only after the
 * channel is closed and the busy flag is cleared.
 */
using System;
using System.IO;

namespace ipw240P {
  internal sealed class dMz : ee {
    private string mode = "0600";
    private int bytesRemaining = 0;
    private string remoteFile = "";
    private dxo errorOutput = new dxo();
    private dSx outputStream = null;
    private int protocol = 0;
    private int currentAction = 0;

    private dHB owner = null;
    public dMz(Object ownerComponent, Object context) : base(context) {
      // Events are forwarded only when the owner is a dHB; with any other owner they are dropped.
      if ((ownerComponent is dHB)) {
        owner = ((dHB)ownerComponent);
      }
      Reset();
    }

    public override async System.Threading.Tasks.Task Nj() {
      Reset();
    }

    private void Reset() {
      mode = "0600";
      bytesRemaining = 0;
      remoteFile = "";
      errorOutput = new dxo();
      outputStream = null;
      protocol = 0;
      currentAction = 0;
      // Called from the constructor and from Nj, so every instance starts from the same defaults.
      jf(60);
    }

    public async System.Threading.Tasks.Task e() {
      await Y(1);
    }

    public async System.Threading.Tasks.Task V() {
      await Y(2);
    }

    public string q() {
      return mode;
    }
    public void P(string value) {
      mode = ((value != null) ? value : "");
    }

    public string w() {
      return remoteFile;
    }
    public void m(string value) {
      remoteFile = ((value != null) ? value : "");
    }

    public string i() {
      return t();
    }
    public void b(string value) {
      i(value);
    }

    public string X() {
      return o();
    }
    public void t(string value) {
      F(value);
    }

    public int A() {
      return protocol;
    }
    /// <summary>
    /// The field changes only after a valid value: 0 applies EB(512), 1 applies EB(514), and
    /// anything else throws 202 with the old protocol kept.
    /// </summary>
    public void i(int value) {
      switch (value) {
        case 0: {
          EB(512);
          break;
        }
        case 1: {
          EB(514);
          break;
        }
        default: {
          throw new dxQ(202, "Invalid protocol.");
        }
      }
      protocol = value;
    }

    public bool g() {
      return (currentAction == 0);
    }

    public async System.Threading.Tasks.Task Y(int action) {
      await PerformAction(action);
    }

    private async System.Threading.Tasks.Task PerformAction(int action) {
      // Action 0 starts no transfer and does not touch the busy flag; it only awaits jB.
      if (action == 0) {
        await jB();
        return;
      }

      // The busy check and the claim happen under the same lock, so two callers cannot both start
      // an action.
      lock (bgm) {
        if (currentAction != 0) {
          throw new dxQ(305, "Busy performing current action.");
        }

        Ma();
        currentAction = action;
      }

      Exception pendingError = null;

      try {
        // Protocol errors (dxQ) are recorded through T; any other exception is kept in
        // pendingError and rethrown after cleanup.
        try {    // all exceptions pertaining to a RCP action are caught and passed in RESPONSE

          if (BI().Length == 0) {
            throw new dxQ(306, "A valid local file is required for this operation.");
          }

          if (remoteFile.Length == 0) {
            throw new dxQ(307, "A valid remote file is required for this operation.");
          }

          errorOutput.QZ();

          EE(Md.J);

          // initialise the expected bytes remaining
          bytesRemaining = -1;

          dxL localFile = null;
          switch (action) {
            case 1: {
              await s("rcp -f " + QuoteRemotePath(remoteFile), false);

              await i(bme);
              if (gyh.StartsWith("D", StringComparison.Ordinal)) {
                await i(bme);
              }
              if (!(gyh.StartsWith("C", StringComparison.Ordinal))) {
                String message = "RCP protocol error. " + (gyh.StartsWith(bmd, StringComparison.Ordinal) ? gyh : errorOutput.DB());
                throw new dxQ(311, message);
              }

              // For a header "C0600 1234 name", the first space is at index 5, so sizeStart is 6;
              // the next space is at index 10, which gives the size field "1234".
              int sizeStart = (gyh.IndexOf(' ') + 1);
              int sizeEnd = gyh.IndexOf(' ', sizeStart);
              try {
                bytesRemaining = int.Parse(dxa.t(gyh, sizeStart, sizeEnd));
              }
              catch (Exception) {
                throw new dxQ(311, "RCP protocol error. Invalid server response");
              }

              // create the output stream
              try {
                outputStream = new dSx(BI());
              }
              catch (IOException) {
                throw new dxQ(304, "Cannot write to file \"" + BI() + "\".");
              }

              EE(Md.bfx);

              await EC(bme);
              await MH(true);
              await J();

              break;
            }
            case 2: {
              await s("rcp -t " + QuoteRemotePath(remoteFile), false);

              localFile = new dxL(((cQ)this).W);

              EE(bme);
              await i(dxa.so("C" + mode + " " + localFile.o() + " " + remoteFile + "\n"));

              if (gyh.Length > 0) {
                throw new dxQ(311, "RCP protocol error. " + gyh + ".");
              }
              await R(((cQ)this).W, 2, 1, false);
              await Mv(false);

              break;
            }
          }
          localFile = null;
        }
        catch (dxQ ex) {
          T(ex);
        }
      }
      catch (Exception ex) {
        pendingError = ex;
      }

      if (bmn.Length > 0) {
        T(new dxQ(311, "RCP protocol error. " + bmn + "."));
      }

      if (outputStream != null) {
        try {
          outputStream.yD();
        }
        catch (IOException) {
          T(new dxQ(304, "Cannot write to local file."));
        }
      }

      // The recorded error is read before b closes the channel; the finally block clears the busy
      // flag even if closing fails.
      dxQ error = bgi;

      try { await b(false, false); } finally { currentAction = 0; }
      ((Nr)this).J();

      // A recorded dxQ takes priority; otherwise ExceptionDispatchInfo rethrows the held exception
      // with its original stack trace.
      if (error != null) { throw error; }

      if (pendingError != null) {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError).Throw();
      }
    }

    public override async System.Threading.Tasks.Task G(int code, string description) {
      if ((owner != null)) owner.FireConnected(code, description);
    }

    public override void W(string connectionEvent, int statusCode, string description, string extra) {
      if ((owner != null)) {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override async System.Threading.Tasks.Task a(int code, string description) {
      if ((owner != null)) owner.FireDisconnected(code, description);
    }

    public override async System.Threading.Tasks.Task E(byte[] data, bool eof) {
      if (bytesRemaining == -1) {
        await BaseDataIn(data, eof);
        return;
      }

      // The chunk is cut to the bytes still owed: with 100 remaining and 150 received, only 100
      // are written and the extra 50 are dropped.
      if (data.Length > bytesRemaining) {
        byte[] part = new byte[Math.Max(bytesRemaining, 0)];
        Array.Copy(data, part, part.Length);
        data = part;
      }

      bool writeFailed = false;
      try {
        outputStream.yC(data);
      }
      catch (IOException) {
        writeFailed = true;
      }

      if (writeFailed) {
        T(new dxQ(304, "Cannot write to file."));
        try {
          await b(false, false);
        }
        catch (dxQ) {
        }
        return;
      }

      bytesRemaining = bytesRemaining - data.Length;
      // After the last byte, bme is sent back and Mv(false) is called; failures of either are
      // ignored.
      if (bytesRemaining <= 0) {
        try {
          await EC(bme);
        }
        catch (dxQ) {
        }
        try {
          await Mv(false);
        }
        catch (dxQ) {
        }
      }
    }
    public override void Q(byte[] data, bool eof) {
      // Text from the error stream is collected here so that a failed header can be reported with
      // it.
      errorOutput.e(data);
    }

    private async System.Threading.Tasks.Task BaseDataIn(byte[] data, bool eof) {
      await base.E(data, eof);
    }

    private static string QuoteRemotePath(string path) {
      // The path is wrapped in single quotes, and each quote inside becomes '\'': a'b becomes
      // 'a'\''b'.
      return "'" + path.Replace("'", "'\\''") + "'";
    }

  }
}
