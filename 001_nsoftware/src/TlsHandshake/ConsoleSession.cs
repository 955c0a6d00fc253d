/*
 * Runs one remote command at a time and collects its output, with optional byte caps on what is
 * kept. ExecuteCommandAsync connects, can open a listener for a second inbound connection that
 * carries the error stream, and sends a NUL-separated line made of the error port, directory,
 * extra arguments and command. Replies reach SendPayloadAsync, which strips a leading status byte
 * from the first chunk and appends data to mainBuffer. Data from the accepted error connection
 * goes through SessionSocket into sideBuffer. InterruptInternalAsync tears down that connection
 * and the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TlsHandshake {
internal class ConsoleSession : TransferSession {

    internal const int DefaultErrorCode = 5000;
    public const int AddressInUseError = 5001;
    public const int BusyError = 5002;

    private SessionSocket stderrSocket;
    private object pendingListener;
    private bool headerRead = false;	// first reply byte handled
    private int stderrPort;
    private byte[] outboundData = LicenseChecker.Empty;
    private ByteBuffer sideBuffer = new ByteBuffer();
    private ByteBuffer mainBuffer = new ByteBuffer();
    private bool stderrEnabled = true;
    /// <summary>
    /// A streamed run receives in a loop inside ExecuteCommandAsync and re-enables receive after
    /// each chunk instead of waiting for a read.
    /// </summary>
    private bool streamOutput;	// ExecuteCommandAsync(e, true): the output is pumped here, no reply is read
    protected internal string currentCommand = "";
    protected internal string currentDirectory = "";
    protected internal string extraArgs = "";
    protected internal string errorText = "";

    /// <summary>
    /// For both caps, -1 keeps everything, 0 keeps nothing, and a positive value is the most bytes
    /// kept in that buffer.
    /// </summary>
    protected internal int maxStdOut = -1;
    protected internal int maxStdErr = -1;


    /// <summary>
    /// Starts with an empty outbound payload and the transport paused.
    /// </summary>
    internal ConsoleSession(object e) : base(null, e) {
      SetOutboundData(outboundData);
      Transport2.SetPaused(true);
    }	// ConsoleSession



    /// <summary>
    /// For each known key, a flag query returns the current value as text; otherwise the value is
    /// applied and "" is returned. Any other key is passed to the base class.
    /// </summary>
    protected internal override async Task<string> ProcessOptionAsync(ConfigEntry e) {
      if (e.KeyEquals("EnableStderr")) {
        if (e.IsFlag()) {
          return IsStderrEnabled().ToString();
        }
        SetStderrEnabled(e.GetBool());
        return "";
      }
      if (e.KeyEquals("StderrPort")) {
        if (e.IsFlag()) {
          return GetStderrPort().ToString();
        }
        SetStderrPort(e.GetInt());
        return "";
      }
      if (e.KeyEquals("MaxStdOut")) {
        if (e.IsFlag()) {
          return GetMaxStdOut().ToString();
        }
        SetMaxStdOut(e.GetInt());
        return "";
      }
      if (e.KeyEquals("MaxStdErr")) {
        if (e.IsFlag()) {
          return GetMaxStdErr().ToString();
        }
        SetMaxStdErr(e.GetInt());
        return "";
      }
      return await base.ProcessOptionAsync(e);
    }	// ConsoleSession.ProcessOptionAsync






    internal async Task ResetAsync3() {


        await StartAsync(null);
    }	// ConsoleSession.ResetAsync3



    internal async Task RunAsync(string e) {


        await StartAsync(e);
    }	// ConsoleSession.RunAsync



    internal async Task SendBytesAsync3(byte[] e) {


        await WriteBytesAsync2(e);
    }	// ConsoleSession.SendBytesAsync3






    public int GetMaxStdOut() {
      return maxStdOut;
    }	// ConsoleSession.GetMaxStdOut


    public void SetMaxStdOut(int e) {
      maxStdOut = e;
    }	// ConsoleSession.SetMaxStdOut

    public int GetMaxStdErr() {
      return maxStdErr;
    }	// ConsoleSession.GetMaxStdErr


    public void SetMaxStdErr(int e) {
      maxStdErr = e;
    }	// ConsoleSession.SetMaxStdErr

    /// <summary>
    /// Disabling the error stream also clears a configured port, so a later enable starts with a
    /// port scan.
    /// </summary>
    internal void SetStderrEnabled(bool e) {
      stderrEnabled = e;
      if (!e) {
        stderrPort = 0;
      }
    }	// ConsoleSession.SetStderrEnabled


    internal bool IsStderrEnabled() {
      return stderrEnabled;
    }	// ConsoleSession.IsStderrEnabled


    internal void SetStderrPort(int e) {
      stderrPort = e;
    }	// ConsoleSession.SetStderrPort


    internal int GetStderrPort() {
      return stderrPort;
    }	// ConsoleSession.GetStderrPort





    public byte[] GetStdErrData() {
      return sideBuffer.ToArray();
    }	// ConsoleSession.GetStdErrData


    public byte[] GetStdOutData() {
      return mainBuffer.ToArray();
    }	// ConsoleSession.GetStdOutData


    public bool IsIdle3() {
      return !IsConnected3();
    }	// ConsoleSession.IsIdle3



    /// <summary>
    /// Binds on the configured local host, or the DNS host name when that is null or empty. If the
    /// three-argument constructor throws, it retries with the port alone. If the setup calls fail,
    /// _gzA is called on the listener before the exception is rethrown.
    /// </summary>
    private Common.AsyncListener CreateListener(int e) {
      string hostName = GetLocalHost();
      if (hostName == null || hostName.Length == 0) {
        hostName = System.Net.Dns.GetHostName();
      }
      Common.AsyncListener u;
      try {
        u = new Common.AsyncListener(e, 10, hostName);
      } catch (Exception) {
        u = new Common.AsyncListener(e);
      }
      try {
        u._TDg(new AsyncCallback(OnAccept), u);
        u._uXc(100);
      } catch (Exception ex) {
        u._gzA();
        throw ex;
      }
      return u;
    }	// ConsoleSession.CreateListener

    /// <summary>
    /// A positive stderrPort is the only port tried. Otherwise ports are scanned upward from 512
    /// and stderrPort is left on the first that binds, for example 514 if 512 and 513 fail. When
    /// nothing binds, AddressInUseError is thrown.
    /// </summary>
    private Common.AsyncListener OpenStderrListener() {
      if (stderrPort > 0) {
        try {
           return CreateListener(stderrPort);
        } catch (Exception) {}
      } else {
        stderrPort = 512;
        for (; stderrPort < _rVd; stderrPort++) {
          try {
            return CreateListener(stderrPort);
          } catch (Exception) {}
        }
      }
      throw new MailException(AddressInUseError, "All address are currently in use.");
    }	// ConsoleSession.OpenStderrListener


    /// <summary>
    /// pendingListener is cleared before _gzA is called on the old listener. A late OnAccept then
    /// fails its identity check and creates no socket.
    /// </summary>
    internal override async Task InterruptInternalAsync() {
      await base.InterruptInternalAsync();
      if (stderrSocket != null) {
        try {
          await stderrSocket.ConnectInternalAsync(false, false);
          stderrSocket = null;
        } catch (MailException) {}
      }
      currentCommand = "";
      stderrPort = 0;
      Common.AsyncListener oldListener = pendingListener as Common.AsyncListener;
      pendingListener = null;
      if (oldListener != null) {
        try {
          oldListener._gzA();
        } catch (Exception) {
        }
      }
    }	// ConsoleSession.InterruptInternalAsync



    public async Task RunCommandAsync(string e) {


        await StartAsync(e);
    }	// ConsoleSession.RunCommandAsync



    internal string GetCurrentCommand() {
      return currentCommand;
    }	// ConsoleSession.GetCurrentCommand



    internal async Task StartAsync(string e) {


        await ExecuteCommandAsync(e, false);
    }	// ConsoleSession.StartAsync



    /// <summary>
    /// The command line built in ExecuteCommandAsync uses the same NUL character as a literal.
    /// </summary>
    protected static string Delimiter = "\x0000";
    protected static byte[] DelimiterBytes = StringUtil._1wG(Delimiter);

    internal async Task ExecuteCommandAsync(string e, bool o) {
      // A null or empty command interrupts the current run instead of starting one.
      if (e == null || e.Length == 0) {
        await InterruptInternalAsync();
        return;
      }
      if (IsConnected3()) {
        throw new MailException(BusyError, "Busy performing other action.");
      }

      ResetSession();
      OnStarting();
      currentCommand = e;
      headerRead = false;
      errorText = "";
      // OpenStderrListener may change stderrPort during a scan, and that port is the one sent. The
      // finally block restores the configured value, so a port of 0 keeps scanning on later runs.
      int savedPort = stderrPort;
      mainBuffer.ResetBuffer();
      sideBuffer.ResetBuffer();
      try {
        try {

          await ConnectInternalAsync(true, true);


          if (stderrEnabled) {
            Common.AsyncListener tmpSock = OpenStderrListener();
            pendingListener = tmpSock;
          }

          // Receive stays off until a read (ReadResponseAsync turns it on after clearing ResponseText), so a reply
          // cannot arrive before the read and be cleared by it; a streamed command receives at once.
          streamOutput = o;
          await ChangeSecurityAsync(o);
          await SendCommandLineAsync(stderrPort.ToString() + "\x0000" + currentDirectory + "\x0000" + extraArgs + "\x0000" + e + "\x0000");
          if (o) {
            await ReceiveLoopAsync();
            currentCommand = "";
          }

        } catch (MailException ex) {
          OnError(ex);
        }
      } finally {
        stderrPort = savedPort;

        // Error code 201 triggers a full interrupt before _Fce is called.
        if (_1TB != null) {
          if (_1TB.GetErrorCode() == 201) {
            await InterruptInternalAsync();
          }
          _Fce();
        }
      }

    }	// ConsoleSession.ExecuteCommandAsync



    internal string GetCurrentDirectory() {
      return currentDirectory;
    }	// ConsoleSession.GetCurrentDirectory



    internal void SetCurrentDirectory(string e) {
      currentDirectory = (e != null) ? e : "";
    }	// ConsoleSession.SetCurrentDirectory



    internal string GetExtraArgs() {
      return extraArgs;
    }	// ConsoleSession.GetExtraArgs



    internal void SetExtraArgs(string e) {
      extraArgs = (e != null) ? e : "";
    }	// ConsoleSession.SetExtraArgs





    internal async Task SendFrameAsync(byte[] e) {


        await WriteBytesAsync2(e);
    }	// ConsoleSession.SendFrameAsync



    internal async Task SendTextAsync(string e) {


        await WriteBytesAsync2(StringUtil._3hh(e, _fiE()));
    }	// ConsoleSession.SendTextAsync



    internal async Task WriteBytesAsync2(byte[] e) {


        await WriteAsync2(e);
    }	// ConsoleSession.WriteBytesAsync2



    internal async Task SendChunkAsync(byte[] e, int o, int u) {


        await WriteBufferAsync(e, o, u);
    }	// ConsoleSession.SendChunkAsync





    internal string GetErrorText() {
      return errorText;
    }	// ConsoleSession.GetErrorText



    internal byte[] GetPayload2() {
      return outboundData;
    }	// ConsoleSession.GetPayload2


    internal void SetPayload(byte[] e) {
      SetPayloadRange(e, 0, (e == null) ? 0 : e.Length);
    }	// ConsoleSession.SetPayload


    // Stores the data to send and hands it to the error-stream socket if one is open.
    internal void SetPayloadRange(byte[] e, int o, int u) {
      lock (_pMe) {
        if (e == null) {
          outboundData = LicenseChecker.Empty;
        } else {
          outboundData = new byte[u];
          Array.Copy(e, o, outboundData, 0, u);
        }

        if (stderrSocket != null) {
          stderrSocket.SetOutboundData(outboundData);
        }
      }
    }	// ConsoleSession.SetPayloadRange



    public override async Task SendPayloadAsync(byte[] e, bool o) {


      // Only the first reply chunk carries the status byte. For example, [1,'b','a','d'] leaves
      // "bad" as data and in errorText, while [0,'o','k'] leaves "ok" with no error. An empty
      // first chunk still marks the header as handled.
      if (headerRead == false) {
        headerRead = true;
        int u = e.Length;
        if (u > 0) {
          byte[] t = e;
          e = new byte[u - 1];
          Array.Copy(t, 1, e, 0, u - 1);
          if (t[0] != 0) {
            errorText = StringUtil._FXI(e);
          }
        }
      }
      await base.SendPayloadAsync(e, o);


      // Receive Operation
      if (maxStdOut != 0) {
        int t = e.Length;
        if (maxStdOut != -1) {
          t = Math.Min(e.Length, maxStdOut - mainBuffer.GetLength());
        }
        mainBuffer.AppendRange(e, 0, t);
        if (o) {
          byte[] s = GetOutboundData();
          t = s.Length;
          if (maxStdOut != -1) {
            t = Math.Min(s.Length, maxStdOut - mainBuffer.GetLength());
          }
          mainBuffer.AppendRange(s, 0, t);
        }
      }

      OnDataReceived(e, o);

      // A reply leaves receive paused (TransferSession) until the next read; only streamed output turns it back on.
      if (streamOutput) await ChangeSecurityAsync(true);



    }	// ConsoleSession.SendPayloadAsync



    /// <summary>
    /// Mirrors the standard-output cap logic for the error stream, using maxStdErr and sideBuffer.
    /// </summary>
    public virtual void AppendToBuffer(byte[] e, bool o) {
      if (maxStdErr != 0) {
        int u = e.Length;
        if (maxStdErr != -1) {
          u = Math.Min(e.Length, maxStdErr - sideBuffer.GetLength());
        }
        sideBuffer.AppendRange(e, 0, u);
        if (o) {
          u = outboundData.Length;
          if (maxStdErr != -1) {
            u = Math.Min(outboundData.Length, maxStdErr - sideBuffer.GetLength());
          }
          sideBuffer.AppendRange(outboundData, 0, u);
        }
      }
    }	// ConsoleSession.AppendToBuffer

    /// <summary>
    /// Does nothing here; it runs after each chunk is buffered.
    /// </summary>
    public virtual void OnDataReceived(byte[] e, bool o) {
    }	// ConsoleSession.OnDataReceived



    /// <summary>
    /// Only the listener still stored in pendingListener gets a SessionSocket, connected
    /// synchronously. _gzA is called on the listener after the accept either way. IO and disposal
    /// exceptions, such as from a listener torn down by an interrupt, are ignored.
    /// </summary>
    private void OnAccept(IAsyncResult e) {
      try {
        Common.AsyncListener u = (Common.AsyncListener) e.AsyncState;
        Socket t = u._DeB(e);
        if (pendingListener == e.AsyncState) {
          stderrSocket = new SessionSocket(t, _pMe, this);
          try {
            Common.SyncExtensions.WaitSync(stderrSocket.ConnectAsync(true));
          } catch (MailException) {}
        }
        u._gzA();
      } catch (System.IO.IOException) {
      } catch (ObjectDisposedException) {
      }
    }	// ConsoleSession.OnAccept





    /// <summary>
    /// Wraps the accepted error-stream socket, sharing the owner's lock and starting with its
    /// current outbound data.
    /// </summary>
    private class SessionSocket : ProxyTunnel {
      internal ConsoleSession owner4;


      internal SessionSocket(Socket e, object o, ConsoleSession u) : base(null, e, o) {
        owner4 = u;
        SetOutboundData(u.outboundData);
      }	// ConsoleSession.SessionSocket.SessionSocket


      /// <summary>
      /// Data is buffered only while this socket is still the owner's current one. A socket
      /// replaced or cleared by an interrupt adds nothing.
      /// </summary>
      public override async Task SendPayloadAsync(byte[] e, bool o) {
        if (owner4.stderrSocket == this) {
          owner4.AppendToBuffer(e, o);
        }
      }	// ConsoleSession.SessionSocket.SendPayloadAsync

    }	// ConsoleSession.SessionSocket



  }	// ConsoleSession



}	// TlsHandshake
