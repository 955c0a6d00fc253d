/*
 * Carries an FTP data connection and the callbacks it raises. FtpEventMessage stores one pending
 * event, set by a Set method and delivered to the control by Dispatch. FtpDataSocket copies its
 * settings from the control when a connection is accepted or made, then waits for the first
 * response. After that, DoReady either sends from a source stream or starts receiving. DoDataIn
 * sends incoming data to a stream, to a transfer event or to the list-line handler, depending on
 * the transfer mode. FtpFactsEntry reads a list of field names and later matches values to them by
 * position.
 */
using System;
using System.IO;
using System.Net.Sockets;

using nsoftware.IPWorks;

namespace melnoLor {
  // internal event classes.
  internal sealed class FtpEventMessage {
    private FWo _control = null;
    private object _args = null;
    /// <summary>
    /// 0 means nothing is pending, and 1 to 4 choose the Fire call in Dispatch. Each Set call
    /// overwrites the stored fields, so only the latest event survives until Dispatch runs.
    /// </summary>
    private int _methodId = 0;

    private int _direction = 0;

    private string _dirEntry = "";
    private string _fileName = "";
    private bool _isDir = false;
    private long _fileSize = 0;
    private long _bytesTransferred = 0;
    private byte[] _text = RoB.EmptyData;
    private string _fileTime = "";

    internal FtpEventMessage(FWo control, object args) {
      _control = control;
      _args = args;
    }
    /// <summary>
    /// The id is cleared before firing, so a handler that calls a Set method leaves a new pending
    /// event. _args is released whether or not an event was pending.
    /// </summary>
    internal void Dispatch() {
      int id = _methodId;
      _methodId = 0;
      switch(id) {
        case 1:
          _control.FireStartTransfer(_direction);
          break;
        case 2:
          _control.FireDirList(_dirEntry, _fileName, _isDir, _fileSize, _fileTime);
          break;
        case 3:
          _control.FireTransfer(_direction, _bytesTransferred, _text);
          break;
        case 4:
          _control.FireEndTransfer(_direction);
          break;
      }
      RMR.Release(_args);
    }
    internal bool Idle() {
      return _methodId == 0;
    }

    internal void SetStartTransfer(int Direction) {
      _direction = Direction;
      _methodId = 1;
    }
    internal void SetDirList(string DirEntry, string FileName, bool IsDir, long FileSize, string FileTime) {
      _dirEntry = DirEntry;
      _fileName = FileName;
      _isDir = IsDir;
      _fileSize = FileSize;
      _fileTime = FileTime;
      _methodId = 2;
    }
    internal void SetTransfer(int Direction, long BytesTransferred, byte[] data) {
      _direction = Direction;
      _bytesTransferred = BytesTransferred;
      _text = data;
      _methodId = 3;
    }
    internal void SetEndTransfer(int Direction) {
      _direction =  Direction;
      _methodId = 4;
    }
  }

// end event classes.
  internal sealed class FtpDataSocket : Ruh {

    FWo _control = null;
    /// <summary>
    /// Running byte total reported in transfer events; SetSize replaces it.
    /// </summary>
    long _transferredByteCount = 0;
    int _transferMode = 0;
    RiR _inStream = null;
    RiR _outStream = null;
    /// <summary>
    /// Set on accept or on a successful connect and cleared by FirstResponseReceived; DoReady keeps
    /// pumping events while it is set.
    /// </summary>
    bool _firstResponse = false;
    RpY _asciiToBinary = null;
    /// <summary>
    /// Holds a line with no trailing CRLF, carried between chunks while ASCII processing is on.
    /// </summary>
    string _lineBuffer = null;
    bool _waitForMoreInput = false;
    int _pollTimeout = 1;
    public FtpDataSocket(FWo control, object someref) : base(someref) {
      _control = control;
      SetLineMode(true);
      SetBlockingLimit(65536);
    }

    /// <summary>
    /// _control is cleared first, and any exception from the base dispose is ignored.
    /// </summary>
    public override void Dispose(bool disposing) {
      _control = null;
      try {
        base.Dispose(disposing);
      } catch (Exception e) {}
    }
    #region Public Methods

    /// <summary>
    /// Unlike handleConnected, this sets the SSL server certificate only when the control's
    /// sslAcceptServerCert is non-empty.
    /// </summary>
    public void Accept() {
      SetBufferSize(_control.GetBufferSize());
      if (_control.UsesFirewall()) {
        SetFirewall(((Fzo)_control).GetFirewall());
      }
      SetSocketConfig(_control.GetSocketConfig());
      if (!Roz.IsEmpty(((Fzo)_control).sslAcceptServerCert)) {
        SetSSLServerCert(_control.GetSSLServerCert());
      }
      SetReceiving(false);
      _firstResponse = true;

      EnableEvents(true, false);
    }
    public override void handleConnected(bool success) {
      SetBufferSize(_control.GetBufferSize());
      if (_control.UsesFirewall()) {
        SetFirewall(((Fzo)_control).GetFirewall());
      }
      SetSocketConfig(_control.GetSocketConfig());
      SetSSLServerCert(_control.GetSSLServerCert());
      SetReceiving(false);
      if(success) {
        _firstResponse = true;
      }
      base.handleConnected(success);
    }
    public void FirstResponseReceived() {
      _firstResponse = false;
    }
    public override void IsConnected(int Pos) {
      base.IsConnected(Pos);
    }

    public void SetSender(RiR sender) {
      _inStream = sender;
    }
    public void SetReceiver(RiR receiver) {
      _outStream = receiver;
    }
    public void SetSize(long size) {
      _transferredByteCount = size;
    }
    public override void Error(Exception lastException) {
      if (lastException != null && _control != null) {
        _control.Error(lastException);
      }
    }

    public int GetTransferMode() {
      return _transferMode;
    }

    /// <summary>
    /// Modes 1 to 3 read a raw stream with no terminator, and modes 4 to 6 read CRLF-terminated
    /// lines. Any other value is stored but leaves the framing unchanged. Mode 2 sends from
    /// _inStream in DoReady. Mode 3 writes to _outStream, mode 1 passes data to FireTransfer, and
    /// modes 4 to 6 go to LogTransfer.
    /// </summary>
    public void SetTransferMode(int which) {
      _transferMode = which;
      switch (which) {
        case 1:
        case 2:
        case 3:
          SetLineMode(false);
          SetTerminator(RoB.EmptyData);
          break;
        case 4:
        case 5:
        case 6:
          SetTerminator(RoB.CrLf);
          SetLineMode(true);
          break;
        default:
          break;
      }
    }

    public void SetASCIIProcessing(bool enable, int bufferSize) {
      if (enable) {
        _asciiToBinary = new RpY();
        // For example, a bufferSize of 65536 gives 65536 / 9 * 6 = 43690.67, which is truncated to
        // 43690.
        _asciiToBinary.SetLeftOver((int)(bufferSize / 9d * 6d));
        // This forces raw framing. A later SetTransferMode call with mode 4 to 6 would switch line
        // mode back on.
        SetLineMode(false);
        SetTerminator(RoB.EmptyData);
        _lineBuffer = null;
      }
      else {
        if(_asciiToBinary != null) {
          _asciiToBinary.Dispose();
          _asciiToBinary = null;
        }
      }
    }

    public bool GetWaitForMoreInput() {
      return _waitForMoreInput;
    }

    public void SetWaitForMoreInput(bool val) {
      _waitForMoreInput = val;
    }

    public int GetPollTimeout() {
      return _pollTimeout;
    }
    public void SetPollTimeout(int val) {
      _pollTimeout = val;
    }

    /// <summary>
    /// The raw bytes go to the control's transferdata before decoding. With the converter active,
    /// the text is split on CRLF and each whole line is handled. For example, with no buffer,
    /// "a\r\nb" handles "a" and saves "b". A following "c\r\nd" then handles "bc" and saves "d".
    /// Without the converter, the whole decoded chunk is handled as one line.
    /// </summary>
    private void LogTransfer(byte[] valBytes, int logType) {
      _control.transferdata = valBytes;
      string Val = ((RoB)_control).GetEncoder().Decode(valBytes);
      if(_asciiToBinary != null) {
        string[] lines = Roz.Split(Val, "\r\n");
        for(int i = 0; i < lines.Length; i++) {
          if(i == lines.Length - 1 && !Val.EndsWith("\r\n", StringComparison.Ordinal)) {
            // last line has no CRLF, save it;
            _lineBuffer = (i == 0 && _lineBuffer != null) ? _lineBuffer + lines[i] : lines[i];
          }
          else {
            if(i == 0 && _lineBuffer != null) {
              lines[i] = _lineBuffer + lines[i];
              _lineBuffer = null;
            }
            _control.HandleListLine(lines[i], logType);
          }
        }
      }
      else {
        _control.HandleListLine(Val, logType);
      }
    }
    protected internal override bool BreakLine() {
      return !((Fzo)this).IsActive();
    }
    #endregion Public Methods

    #region Socket Overrides

    protected internal override bool handleAccept(Socket s) {
      string addr = RMR.GetPeerName(s);
      // If the peer's address matches the control's local host but not its remote host, and a
      // firewall is in use, the control's remote host is used instead of the peer's.
      if(addr.Equals(_control.GetLocalHost()) && !addr.Equals(_control.GetRemoteHost()) && _control.UsesFirewall()) {
        SetRemoteHost(_control.GetRemoteHost());
      }
      else {
        SetRemoteHost(addr);
      }
      SetLocalHost(RMR.GetLocalName(s));
      
      BindLocalAddress(false);
      
      doBind(s);
      
      EnableEvents(true, false);
      return true;
    }

    /// <summary>
    /// If the socket is inactive, a nonzero code resets the mode. State 2 with no pending state
    /// defers the work by recording pendingState. Otherwise, mode 2 runs the send loop and every
    /// other mode starts receiving.
    /// </summary>
    public override void DoReady(int code, string description) {
      while (_firstResponse && ((Fzo)this).IsActive()) {
        DoEvents();
      }
      if (!((Fzo)this).IsActive()) {
        if (code != 0)
          _transferMode = 0;
      }
      else if (GetState() == 2 && pendingState == 0) {
        pendingState = 2;
        SetPendingEvents(0);
      }
      else if (_control != null) {
        if (_transferMode == 2) {
          try {
            try {
              _control.FireStartTransfer(0);
              // A buffer size of 0 falls back to 65536.
              byte[] buf = new byte[GetBufferSize() == 0 ? 65536 : GetBufferSize()];
              int r = 0;
              FVn inputs = new FVn().SetTimeout(_pollTimeout);
              bool again = false;

              do {
                // Reads until the stream returns 0 or less, or until the socket stops being
                // active.
                while ((r = _inStream.Read(buf, 0, buf.Length)) > 0) {
                  if(!((Fzo)this).IsActive()) {
                    break;
                  }
                  if(_asciiToBinary != null) {
                    // The encoded output is sent and buf is kept for the next Read;
                    // _transferredByteCount still counts the r raw bytes read, not the bytes sent.
                    byte[] encoded = _asciiToBinary.Encode(buf, 0, r);
                    Send(encoded, 0, encoded.Length, 3);
                  }
                  else {
                    Send(buf, 0, r, 3);
                  }
                  _transferredByteCount += r;
                  // While waiting for more input, -1 is reported instead of the running total.
                  _control.FireTransfer(0, _waitForMoreInput ? -1L : _transferredByteCount, RoB.EmptyData);
                  // Recreated after each chunk, which restarts the poll timeout.
                  inputs = new FVn().SetTimeout(_pollTimeout);
                }
                // This repeats only while waiting for more input, after a read that returned 0 or
                // less, and when the input check returns more than 0. A break caused by inactivity
                // leaves r above 0, so it ends the loop.
                again = _waitForMoreInput && r <= 0 && inputs.Check(FVn.Input()) > 0; 
                if(again) {
                  _control.DoEvents();
                }
              } while(again);
            } catch (IOException i) {
              String msg = "Could not read LocalFile: " + RMF.GetMessage(i);
              _control.Error(new RMF(303, msg));
            } catch(Exception e) {
              _control.errorInCallback(303, e.Message);
            }
          } finally {
            // The end event fires and events are disabled even after an error.
            _control.FireEndTransfer(0);
            EnableEvents(false, false);
          }
        }
        else {
          _control.FireStartTransfer(1);
          SetReceiving(true);
        }
      }
    }

    public override void DoClosed(int code, string description) {
      // In send mode the end event has already fired in DoReady's finally block, so it fires here
      // only for the other modes.
      if (_transferMode != 2) {
        _control.FireEndTransfer(1);
      }
      if(_asciiToBinary != null) {
        _asciiToBinary.Dispose();
        _asciiToBinary = null;
      }
      // Resetting to 0 means later data matches no case in DoDataIn.
      _transferMode = 0;
    }

    public override void DoDataIn(byte[] data, bool eol) {
      if (_asciiToBinary != null) {
        data = _asciiToBinary.Decode(data, 0, data.Length);
      }
      // The count is taken after decoding, so it counts decoded bytes, while the send loop counts
      // raw bytes read. In modes 2 and 0 the data is counted but not delivered.
      _transferredByteCount += data.Length;
      switch(_transferMode) {
        case 3: // user stream transfer
          try {
            _outStream.Write(data, 0, data.Length);
            _control.FireTransfer(1, _transferredByteCount, RoB.EmptyData);
          }
          catch (IOException e) {
            String msg = "Can't write to LocalFile: " + RMF.GetMessage(e);
            // A write failure is raised as error 304 to the caller of DoDataIn.
            throw new RMF(304, msg);
          }
          break;
        case 1:
          _control.FireTransfer(1, _transferredByteCount, data);
          break;
        case 4:
        case 5:
        case 6:
          LogTransfer(data, _transferMode);
          break;
      }
    }

    public override void errorInCallback(int err, string descr) {
      // The "[DI]" prefix marks errors that come from this data socket.
      _control.errorInCallback(err, "[DI] " + descr);
    }

    public override void SetState(int v) {
      // The control receives the new state before the base socket does.
      _control.SetState(v);
      base.SetState(v);
    }

    public override void FireSSLStatus(String message) {
      _control.FireSSLStatus("[DI] " + message);
    }

    #endregion Socket Overrides
  }

  internal sealed class FtpFactsEntry {
    string[] _fields = null;
    string _raw = null;
    bool _isDir = false;
    long _fileSize = 0;
    string _modified = "";
    string _fileName = "";

    internal FtpFactsEntry(string str) {
      parseFacts(str);
    }
    public string GetRaw() {
      return _raw;
    }
    /// <summary>
    /// Splits on spaces and semicolons, so "filename;filesize" gives the fields ["filename",
    /// "filesize"].
    /// </summary>
    public void parseFacts(string raw) {
      RMG alField = new RMG();
      RMp st = new RMp(raw, " ;");
      while(st.HasMoreTokens()) {
        String field = st.NextToken();
        field = field.Trim();
        alField.Add(field);
      }
      _fields = (string[])alField.ToArray(typeof(string));
      _raw = raw;
    }

    public bool IsDir() {
      return _isDir;
    }

    public long Size() {
      return _fileSize;
    }

    public string Modified() {
      return _modified;
    }

    public string Name() {
      return _fileName;
    }

    /// <summary>
    /// Values are matched to fields by position. For example, with fields ["filename", "filesize"],
    /// "a.txt 120" sets the name to "a.txt" and the size to 120. Field names are compared
    /// case-insensitively, and unknown fields are skipped. Several filetime fields are joined with
    /// spaces. Extra values are ignored. If there are fewer values, the remaining fields keep their
    /// earlier values, except _modified, which always starts empty.
    /// </summary>
    public void parseValues(string valueString) {
      RMp values = new RMp(valueString, " ;");
      _modified = "";
      for(int i = 0; i < _fields.Length && values.HasMoreTokens(); i++) {
        string val = values.NextToken();
        string fact = _fields[i];
        if(Roz.EqualsIgnoreCase(fact, "filename")) {
          _fileName = val;
        }
        else if(Roz.EqualsIgnoreCase(fact, "filetime")) { 
          if(_modified.Length > 0) _modified += " ";
          _modified += val;
        }
        else if(Roz.EqualsIgnoreCase(fact, "filesize")) {
          // Int64.Parse throws on a value that is not numeric.
          _fileSize = Int64.Parse(val);
        }
      }
    }
  }
}
