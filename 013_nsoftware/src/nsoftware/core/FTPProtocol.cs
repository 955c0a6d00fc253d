/*
 * Runs an FTP client session over a line-mode control connection, turning each public operation
 * into a numeric command that executeCommand runs under the internalWriters_ lock. sendCommand
 * reads and judges control replies: it follows multi-line replies and throws on 4xx or 5xx codes,
 * while compareResponse answers the server greeting during explicit SSL negotiation. Transfers and
 * listings open a separate FTPDataport, either by parsing a PASV or EPSV reply or by listening
 * locally and announcing the port with PORT, and copy connection, firewall and SSL settings onto
 * it. reqState_ records the running command: while it is nonzero other commands throw, and only
 * abort or TYPE changes can proceed, and only during a logon, download, upload or listing. Most
 * events reach the listener only while no error is pending.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class FTPProtocol : CommandClient {

    // Simple properties.
    private int authMode_;
    private bool useClearChannel_;
    /// <summary>
    /// Raw command text that command code 18 sends as-is; set through command().
    /// </summary>
    private JString command_;
    /// <summary>
    /// Data connection for the current transfer or listing, replaced each time a passive or active
    /// connection is opened; the buffer and timeout setters forward to it only when it exists.
    /// </summary>
    private FTPDataport dataport_;
    /// <summary>
    /// Code of the command executeCommand is running, or 0 when idle. An abort sets it to 1, and
    /// the interrupted command detects this when it finishes and turns it into error 148.
    /// </summary>
    private int reqState_;
    /// <summary>
    /// Holds 1 after TYPE A and 2 after TYPE I (see setTransferMode); the initial 0 makes logon
    /// send no TYPE command.
    /// </summary>
    internal int transferMode_;
    /// <summary>
    /// Byte offset text for REST. The value "0" means no REST is sent; otherwise the text is parsed
    /// into the data port's download or upload offset.
    /// </summary>
    private JString restartMarker_;
    private bool passive_;
    private JString user_;
    private JString password_;
    private JString account_;
    private JString directory_;
    private JString remoteFile_;
    private JString renameTo_;
    private JString pendingText_;
    /// <summary>
    /// Set while readReply is inside base.readReply, so a second read waits in idle processing
    /// instead of overlapping the first.
    /// </summary>
    private bool readingReply_;
    /// <summary>
    /// Comma-separated ports or ranges for active mode, such as "5000-5002,6000"; an empty value
    /// makes findNextPort return 0.
    /// </summary>
    private JString portRange_;
    /// <summary>
    /// Last port handed to a listen socket; findNextPort searches from just after it, so successive
    /// transfers rotate through the range.
    /// </summary>
    private int prevPort_;
    private bool overwrite_;
    private bool useProtWhenImplicit_;
    private bool useSiteAuth_;
    private bool useEPSV_;
    /// <summary>
    /// When true, the passive data connection is opened before REST and the transfer command are
    /// sent; when false, those are sent first.
    /// </summary>
    private bool connectDIFirst_;
    /// <summary>
    /// Makes passive mode connect to the control connection's peer address instead of the host
    /// encoded in the PASV reply.
    /// </summary>
    private bool useRemoteHostAddressForPassive_;

    // Events.
    private FTPEventListener listener_;

    public FTPProtocol(object listener, object parent) : base(listener, parent) {
      // authMode_ 2 selects AUTH TLS and 1 selects AUTH SSL in compareResponse; connect also sends
      // PBSZ and PROT in connection state 2 only when this is 2.
      authMode_ = 2;
      command_ = JString.valueOf("");
      reqState_ = 0;
      transferMode_ = 0;
      restartMarker_ = JString.valueOf("0");
      passive_ = false;
      readingReply_ = false;
      portRange_ = Jmethods.emptyString;
      prevPort_ = 0;
      overwrite_ = true;
      useProtWhenImplicit_ = false;
      useSiteAuth_ = false;
      useEPSV_ = false;
      connectDIFirst_ = true;
      useRemoteHostAddressForPassive_ = false;

      // The listener is kept only if it implements FTPEventListener; otherwise listener_ stays
      // null and every fire method does nothing.
      listener_ = listener as FTPEventListener;
      // Failures from these setters are ignored, so construction always completes. dataport_ is
      // still null here, so the buffer overrides affect only the control connection.
      try { setRemotePort(21); } catch (ipsException) { }
      try { setOutBufferSize(20480); } catch (ipsException) { }
      try { setInBufferSize(20480); } catch (ipsException) { }
      // All credential and path strings start empty rather than null, which the length checks in
      // connect and the transfer methods rely on.
      initTransfer();
      // Control replies are read as lines ending in Jmethods.replyEol.
      setEol(Jmethods.replyEol);
      setLineMode(true);
      defaultPort_ = 21;
    }


    /// <summary>
    /// Steps the explicit SSL negotiation. Continuation lines, and lines with the multi-line marker
    /// at index 3, return false so reading goes on. A 220 greeting puts AUTH SSL or AUTH TLS into
    /// data[0]. A 234 or 334 reply ends the exchange with true. Anything else records pending
    /// protocol error 141 and returns false.
    /// </summary>
    internal override bool compareResponse(byte[] response, bool done, byte[][] data) {
      firePITrail(1, new JString(response));
      if (ByteSearch.indexOf(response, CommandClient.continuationPrefix) == 0 ||
          ByteSearch.indexOf(response, CommandClient.multilineMarker) == 3)
        return false; // Not done
      if (ByteSearch.indexOf(response, readyReply) == 0) {
        data[0] = (authMode_ == 1 ? authSslCommand : authTlsCommand);
      } else if (ByteSearch.indexOf(response, authOkReply) == 0 ||
                 ByteSearch.indexOf(response, authContinueReply) == 0) {
        return true;
      } else { // malformed
        JString description = JString.concat(JString.concat(JString.valueOf("FTP protocol error. Unexpected response during SSL handshake: "), TextCodec.toText(response)), JString.valueOf("."));
        setPendingError(new ipsProtocolException(141, description));
      }
      // Logs whatever data[0] holds as outgoing, or an empty string when it is null.
      firePITrail(0, data[0] != null ? new JString(data[0]) : Jmethods.emptyString);
      return false; // Not done
    }

    internal void setUseClearChannel(bool value) {
      // Always throws, so the UseClearChannel control can be read but setting it raises an
      // exception.
      throw new ipsException(JString.valueOf("Unsupported."));
    }

    internal bool getUseClearChannel() {
      bool rtn = useClearChannel_;
      return rtn;
    }

    internal void setUseAuthSsl(bool value) {
      // false selects mode 2, which is AUTH TLS.
      authMode_ = value ? 1 : 2;
    }

    internal bool getUseAuthSsl() {
      bool rtn = authMode_ == 1;
      return rtn;
    }

    // Public methods.
    public void abort() {
      // Code 1; executeCommand returns at once when the session is not connected or is idle.
      setCommand(1);
    }

    public void append() {
      setCommand(12);
    }

    public void deleteFile(JString fileName) {
      setRemoteFile(fileName);
      setCommand(6);
    }

    public void download() {
      setCommand(4);
    }

    public void interrupt() {
      // Code 0 never touches reqState_: it only disposes the child streams of the control and data
      // connections.
      setCommand(0);
    }

    public void listDirectory() {
      setCommand(8);
    }

    public void listDirectoryLong() {
      setCommand(9);
    }

    public void logoff() {
      setCommand(3);
    }

    public void logon() {
      setCommand(2);
    }

    public void makeDirectory(JString newDir) {
      setRemoteFile(newDir);
      setCommand(10);
    }

    public void removeDirectory(JString dirName) {
      setRemoteFile(dirName);
      setCommand(11);
    }

    public void renameFile(JString newName) {
      // Only the target name is stored here. RNFR takes its source from remoteFile_, so
      // setRemoteFile must be called first.
      renameTo_ = newName;
      setCommand(7);
    }

    public void storeUnique() {
      setCommand(13);
    }

    public void upload() {
      setCommand(5);
    }

    // Overload specific.
    //
    protected internal override JString processControl(ipsControlParser controls) {
      // Each supported config name is tested in turn. A set stores the value and returns an empty
      // string; a get returns the value as text, with booleans rendered by .NET as "True" or
      // "False". Names not listed here go to the base class.
      if (controls.testSuppField(JString.valueOf("PortRange"))) {
        if (!controls.isGet()) {
          setPortRange(controls.getString());
          return Jmethods.emptyString;
        } else {
          return JString.concat(Jmethods.emptyString, getPortRange());
        }
      } else if (controls.testSuppField(JString.valueOf("ConnectDIFirst"))) {
        if (controls.isGet()) {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), getConnectDIFirst()));
        } else {
          setConnectDIFirst(controls.getBoolean());
          return Jmethods.emptyString;
        }
      } else if (controls.testSuppField(JString.valueOf("UseRemoteHostAddressForPassive"))) {
        if (!controls.isGet()) {
          useRemoteHostAddressForPassive_ = controls.getBoolean();
          return Jmethods.emptyString;
        } else {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), useRemoteHostAddressForPassive_));
        }
      } else if (controls.testSuppField(JString.valueOf("UseClearChannel"))) {
        if (!controls.isGet()) {
          // setUseClearChannel always throws, so setting this control fails, while getting it
          // returns useClearChannel_.
          setUseClearChannel(controls.getBoolean());
          return Jmethods.emptyString;
        } else {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), getUseClearChannel()));
        }
      } else if (controls.testSuppField(JString.valueOf("ManualSSLNegotiation"))) {
        if (!controls.isGet()) {
          setUseAuthSsl(controls.getBoolean());
          return Jmethods.emptyString;
        } else {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), getUseAuthSsl()));
        }
      } else if (controls.testSuppField(JString.valueOf("UseProtWhenImplicit"))) {
        if (!controls.isGet()) {
          useProtWhenImplicit_ = controls.getBoolean();
          return Jmethods.emptyString;
        } else {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), useProtWhenImplicit_));
        }
      } else if (controls.testSuppField(JString.valueOf("UseSiteAuth"))) {
        if (!controls.isGet()) {
          useSiteAuth_ = controls.getBoolean();
          return Jmethods.emptyString;
        } else {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), useSiteAuth_));
        }
      } else if (controls.testSuppField(JString.valueOf("UseEPSV"))) {
        if (!controls.isGet()) {
          useEPSV_ = controls.getBoolean();
          return Jmethods.emptyString;
        } else {
          return JString.valueOf(string.Concat(JString.toNative(Jmethods.emptyString), useEPSV_));
        }
      } else {
        return base.processControl(controls);
      }
    }

    // Access methods for config properties.
    //
    private bool getConnectDIFirst() {
      bool rtn = connectDIFirst_;
      return rtn;
    }

    private void setConnectDIFirst(bool value) {
      connectDIFirst_ = value;
    }

    public void setTimeouts(int value) {
      // Holds internalWriters_, the lock under which executeCommand replaces dataport_, while the
      // data port and the control connection get the same timeout.
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        if (dataport_ != null) {
          dataport_.setTimeout(value);
        }
        base.setTimeout(value);
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public override void setInBufferSize(int value) {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        base.setInBufferSize(value);
        if (dataport_ != null) {
          dataport_.setInBufferSize(value);
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public override void setOutBufferSize(int value) {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        base.setOutBufferSize(value);
        if (dataport_ != null) {
          dataport_.setOutBufferSize(value);
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    private void initTransfer() {
      user_ = password_ = account_ = localFile_ = directory_ = remoteFile_ = pendingText_ = Jmethods.emptyString;
    }

    public void setOverwrite(bool value) {
      overwrite_ = value;
    }

    public bool getOverwrite() {
      bool rtn = overwrite_;
      return rtn;
    }

    /// <summary>
    /// Logs and sends a command, or with pendingReplyOnly only checks for a reply that has already
    /// arrived. It then judges lastResponseFirstLine_ until a final reply is seen. Codes 1xx, 2xx
    /// and 3xx return. A 4xx or 5xx code, a line shorter than four characters or a non-numeric
    /// multi-line code throws error 141.
    /// </summary>
    private void sendCommand(JString command, bool pendingReplyOnly) {
      if (command != null) {
        // PASS arguments appear in the protocol trail as "PASS *", so the password is not passed
        // to the listener.
        firePITrail(0, command.startsWith("PASS ") ? JString.valueOf("PASS *") : command);
      }
      if (pendingReplyOnly) {
        // Polling mode: when no reply has arrived, lastResponseFirstLine_ stays null and the
        // method returns without waiting.
        checkPendingReply();
        if (lastResponseFirstLine_ == null) {
          return;
        }
      } else {
        sendLine(command, Jmethods.crlf);
      }

      bool failed = false;
      JString multilineCode = JString.valueOf("");
      while (true) {
        firePITrail(1, lastResponseFirstLine_);
        // The reply is still logged and checked below; the abort only adds this trail note.
        if (reqState_ == 1) {
          firePITrail(2, JString.concat(JString.concat(JString.valueOf("Ignoring reply \""), lastResponseFirstLine_), JString.valueOf("\" due to client abort request.")));
        }

        // A line starting with the code that opened a multi-line block ends the block and is then
        // checked like a single line. After "230-Welcome", the line "230 Logged in" returns.
        // Another "230-" line simply reopens the block.
        if (multilineCode.length() > 0 && lastResponseFirstLine_.startsWith(JString.toNative(multilineCode))) {
          multilineCode = Jmethods.emptyString;
        }
        if (multilineCode.length() == 0) {
          if (lastResponseFirstLine_.length() < 4) {
            failed = true;
          } else if (lastResponseFirstLine_.charAt(3) != '-') {
            char category = lastResponseFirstLine_.charAt(0);
            if (category == '1' || category == '2' || category == '3') {
              return; // successful exchange
            }
            failed = true;
          } else {
            try {
              // int.Parse only confirms that the three-character prefix is numeric; the parsed
              // value is discarded.
              int.Parse(lastResponseFirstLine_.substring(0, 3));
              multilineCode = JString.valueOf(lastResponseFirstLine_.substring(0, 3));
            } catch (FormatException) {
              failed = true;
            }
          }
        }
        if (failed) {
          throw new ipsProtocolException(141, JString.concat(JString.concat(JString.valueOf("FTP protocol error. "), lastResponseFirstLine_), JString.valueOf(".")));
        }
        // Inside a multi-line block, each intermediate line is read and logged until the closing
        // line appears.
        readReply();
      }
    } // void sendCommand

    public void setUser(JString value) {
      // null is stored as an empty string, and connect skips USER when the value is empty.
      user_ = (value != null) ? value : Jmethods.emptyString;
    }

    public JString getUser() {
      JString rtn = user_;
      return rtn;
    }

    public void setPassword(JString value) {
      // connect sends PASS only when this is non-empty.
      password_ = (value != null) ? value : Jmethods.emptyString;
    }

    public JString getPassword() {
      JString rtn = password_;
      return rtn;
    }

    public void setAccount(JString value) {
      // connect sends ACCT only when this is non-empty.
      account_ = (value != null) ? value : Jmethods.emptyString;
    }

    public JString getAccount() {
      JString rtn = account_;
      return rtn;
    }

    public void setDirectory(JString value) {
      // Code 16 sends ".." as CDUP and anything else as CWD; when not connected, the value is only
      // stored.
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        directory_ = (value != null) ? value : Jmethods.emptyString;
        if (isConnected()) {
          executeCommand(16);
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public JString getDirectory() {
      JString rtn;
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        // When connected, the cached value is refreshed from a PWD reply, taking the text between
        // the first two quotes, so 257 "/pub" is current gives /pub. A reply without quotes, or a
        // failed PWD, leaves an empty value. When not connected, the stored value is returned.
        if (isConnected()) {
          try {
            this.executeCommand(17);
            int idx = lastResponseFirstLine_.indexOf("\"") + 1;
            int idx2 = lastResponseFirstLine_.indexOf("\"", idx);
            directory_ = JString.valueOf(lastResponseFirstLine_.substring(idx, idx2));
          } catch (Exception) {
            directory_ = JString.valueOf("");
          }
        }
        rtn = directory_;
      } finally { System.Threading.Monitor.Exit(var); }
      return rtn;
    }

    public void setRemoteFile(JString value) {
      remoteFile_ = (value != null) ? value : Jmethods.emptyString;
    }

    public JString getRemoteFile() {
      JString rtn = remoteFile_;
      return rtn;
    }

    /// <summary>
    /// Reads the timestamp as four year digits, then two digits each for month, day, hour and
    /// minute, with all remaining characters as seconds. The DateTime has unspecified kind, which
    /// ToLocalTime treats as UTC before converting and formatting it with the current culture.
    /// </summary>
    private JString convertDateTime(JString timestampResponse) {
      DateTime time = new DateTime(int.Parse(timestampResponse.substring(0, 4)),
                       int.Parse(timestampResponse.substring(4, 6)),
                       int.Parse(timestampResponse.substring(6, 8)),
                       int.Parse(timestampResponse.substring(8, 10)),
                       int.Parse(timestampResponse.substring(10, 12)),
                       int.Parse(timestampResponse.substring(12)));
      JString rtn = JString.valueOf(time.ToLocalTime().ToString());
      return rtn;
    }

    public JString getFileTime() {
      JString rtn;
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        this.executeCommand(19);
        // Skips the three-digit code and the space of the MDTM reply. Any failure returns an empty
        // string, including trailing fractional seconds that int.Parse rejects.
        rtn = convertDateTime(JString.valueOf(lastResponseFirstLine_.substring(4)));
      } catch (Exception) {
        rtn = Jmethods.emptyString;
      } finally { System.Threading.Monitor.Exit(var); }
      return rtn;
    }

    public int getTotalBytes() {
      int totalBytes;
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        this.executeCommand(20);
        // The SIZE reply text after the code is parsed as an int; errors, or sizes too large for
        // an int, yield 0.
        totalBytes = int.Parse(lastResponseFirstLine_.substring(4));
      } catch (Exception) {
        totalBytes = 0;
      } finally { System.Threading.Monitor.Exit(var); }
      return totalBytes;
    }

    public virtual void setPassive(bool value) {
      passive_ = value;
    }

    public bool getPassive() {
      bool rtn = passive_;
      return rtn;
    }

    public void setTransferMode(int value) {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        // Only 1 (TYPE A) and 2 (TYPE I) send a command, and only when connected; other values are
        // just stored. If the TYPE command throws, transferMode_ keeps its old value.
        if (isConnected()) {
          if (value == 1)
            executeCommand(14);
          else if (value == 2)
            executeCommand(15);
        }
        transferMode_ = value;
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public int getTransferMode() {
      int rtn = transferMode_;
      return rtn;
    }

    public JString getRestartMarker() {
      JString rtn = restartMarker_;
      return rtn;
    }

    public void setRestartMarker(JString value) {
      // null or empty becomes "0", the value that suppresses REST.
      restartMarker_ = (value == null || value.length() == 0) ? JString.valueOf("0") : value;
    }

    public JString getPortRange() {
      JString rtn = portRange_;
      return rtn;
    }

    public void setPortRange(JString value) {
      portRange_ = (value == null) ? Jmethods.emptyString : value;
    }

    /// <summary>
    /// Asks for a passive port, then builds and connects an FTPDataport to it, sending the transfer
    /// command before or after that connect as connectDIFirst_ says. It waits until the data port
    /// reports transferComplete_ or the control connection drops. It makes sure a reply to the
    /// transfer command has been read; callers read the final reply afterwards.
    /// </summary>
    private void openPassiveConnection(JString command) {
      sendCommand(JString.valueOf(useEPSV_ ? "EPSV" : "PASV"), false);
      JString host;
      int port;
      // rpos starts past the three-digit code and space. The scans below find the first and last
      // digits of the rest of the line; in "229 Entering Extended Passive Mode (|||5001|)" they
      // bracket 5001.
      int rpos = 4;
      int lpos = lastResponseFirstLine_.length() - 1;

      while (!Char.IsDigit(lastResponseFirstLine_.charAt(rpos))) {
        rpos++;
        if (rpos >= lastResponseFirstLine_.length()) {
          break;
        }
      }
      while (!Char.IsDigit(lastResponseFirstLine_.charAt(lpos))) {
        lpos--;
        if (lpos <= rpos) {
          throw new ipsProtocolException(141, JString.valueOf("PASV reply does not contain host or port."));
        }
      }
      // Turns lpos into an exclusive end index for substring.
      lpos++;

      if (useEPSV_) {
        // EPSV carries only a port, so the host is the control connection's peer.
        host = getPeerIPAddress();
        try {
          port = int.Parse(lastResponseFirstLine_.substring(rpos, lpos));
        } catch (FormatException) {
          throw new ipsProtocolException(141);
        }
      } else {
        JString range = JString.valueOf(lastResponseFirstLine_.substring(rpos, lpos));
        StringTokenizer ranges = new StringTokenizer(range, JString.valueOf(","));

        // PASV text must hold at least six comma-separated numbers: four host parts, then the
        // port's high and low bytes. The pair 19,137 gives 19*256+137 = 5001.
        if (ranges.countTokens() < 6) {
          throw new ipsProtocolException(141);
        }

        JStringBuilder tmpHost = new JStringBuilder();
        for (int i = 0; i < 3; i++) {
          tmpHost.append(JString.toNative(ranges.nextToken())).append(".");
        }
        tmpHost.append(JString.toNative(ranges.nextToken()));
        host = useRemoteHostAddressForPassive_ ? getPeerIPAddress() : tmpHost.toJString();
        try {
          port = int.Parse(JString.toNative(ranges.nextToken())) * 256
                 + int.Parse(JString.toNative(ranges.nextToken()));
        } catch (FormatException) {
          throw new ipsProtocolException(141);
        }
      }

      dataport_ = new FTPDataport(this, internalWriters_);
      dataport_.logger_ = logger_;
      dataport_.sharedState_ = sharedState_;
      dataport_.setSocketOptions(getSocketOptions());
      dataport_.setLocalHost(getLocalHost());
      dataport_.setRemoteHost(host);
      dataport_.setRemotePort(port);
      dataport_.setConnectTimeout(getConnectTimeout());
      dataport_.setFirewallHost(getFirewallHost());
      dataport_.setFirewallPort(getFirewallPort());
      dataport_.setFirewallUser(getFirewallUser());
      dataport_.setFirewallPassword(getFirewallPassword());
      dataport_.setSslEnabled(getSslEnabled());
      // For any connection state other than 3, the data port also gets the control channel's
      // certificate and provider settings and SSL start mode 1.
      if (connectionState_ != 3) {
        makeReadyToTransfer();
        dataport_.setSslStartMode(1);
      }

      if (!connectDIFirst_) {
        // Perform the REST command and send the transfer command before connecting.
        if ((reqState_ == 5 || reqState_ == 4) && !restartMarker_.equals("0")) {
          sendCommand(JString.concat(JString.valueOf("REST "), restartMarker_), false);
          lastResponseFirstLine_ = null;
        }
        // sendRaw writes the command without reading a reply; the polling loop or the finally
        // block picks up that reply later.
        sendRaw(JString.concat(command, Jmethods.crlf));
        firePITrail(0, command);
      }

      try {
        dataport_.setBlocking(false);
        dataport_.setConnected(true, false);

        // Cleared so the loop below can tell whether a reply to the transfer command has arrived.
        lastResponseFirstLine_ = null;
        if (connectDIFirst_) {
          // Perform the REST command and send the transfer command after connecting.
          if ((reqState_ == 5 || reqState_ == 4) && !restartMarker_.equals("0")) {
            sendCommand(JString.concat(JString.valueOf("REST "), restartMarker_), false);
            lastResponseFirstLine_ = null;
          }
          sendRaw(JString.concat(command, Jmethods.crlf));
          firePITrail(0, command);
        }

        // While waiting, idle processing runs and arrived replies are polled. A 4xx or 5xx reply
        // throws from sendCommand and leaves the loop.
        while (isConnected() && !dataport_.transferComplete_) {
          performIdleProcessing();
          if (lastResponseFirstLine_ == null) {
            sendCommand(null, true);
          }
        }
      } finally {
        // A reply still outstanding is read even when an exception leaves the loop, so later
        // replies are matched to the right commands.
        if (lastResponseFirstLine_ == null) {
          sendCommand(null, false);
        }
      }
    }

    /// <summary>
    /// Opens a local listen socket, announces its address with PORT, sends REST and the transfer
    /// command, then waits for the server to connect back. Non-ips exceptions are wrapped as error
    /// 700, and the listen socket is closed on every exit.
    /// </summary>
    private void openActiveConnection(JString command) {
      ListenSocket listener = null;
      try {
        IPAddress host = NetUtil.toAddress(getLocalHost());

        // If portRange_ counts no ports, one socket is opened on the port findNextPort returns,
        // which is 0 for an empty range. Otherwise ports are tried in rotation, at most as many
        // times as the range counts, and error 147 is raised if none opens.
        if (findNumPorts(portRange_) == 0) {
          prevPort_ = findNextPort(portRange_, prevPort_);
          listener = new ListenSocket(prevPort_, 50, host);
        } else {
          for (int i = 0; i < findNumPorts(portRange_) && listener == null; i++) {
            prevPort_ = findNextPort(portRange_, prevPort_);
            try {
              listener = new ListenSocket(prevPort_, 50, host);
            } catch (Exception) {
            }
          }
          if (listener == null) {
            throw new ipsProtocolException(147, JString.valueOf("Port Range contains no valid unused ports."));
          }
        }
        listener.setAcceptTimeout(100);
        // The PORT argument is the local address's dot-separated parts followed by the port's high
        // and low bytes; port 5001 adds "19,137" because 5001/256 = 19 and 5001%256 = 137.
        StringTokenizer hostRange = new StringTokenizer(JString.valueOf(host.ToString()), JString.valueOf("."));
        JStringBuilder portRange = new JStringBuilder();
        while (hostRange.hasMoreTokens()) {
          portRange.append(JString.toNative(JString.concat(hostRange.nextToken(), JString.valueOf(","))));
        }
        int localPort = listener.localPort();
        portRange.append(localPort / 256).append(",").append(localPort % 256);

        sendCommand(JString.concat(JString.valueOf("PORT "), portRange.toJString()), false);

        // Send the REST message before the transfer command.
        if ((reqState_ == 5 || reqState_ == 4) && !restartMarker_.equals("0")) {
          sendCommand(JString.concat(JString.valueOf("REST "), restartMarker_), false);
          lastResponseFirstLine_ = null;
        }

        sendRaw(JString.concat(command, Jmethods.crlf));
        firePITrail(0, command);

        lastResponseFirstLine_ = null;
        // accept gives up after the timeout set on the listener, so the loop can run idle
        // processing and poll for a reply. A failure reply throws from sendCommand, and a pending
        // error or a dropped control connection also ends the wait.
        while (isConnected() && pendingError_ == null) {
          try {
            Socket socket = listener.accept();
            dataport_ = new FTPDataport(this, socket, internalWriters_);
            dataport_.logger_ = logger_;
            dataport_.sharedState_ = sharedState_;
            dataport_.setSocketOptions(getSocketOptions());
            dataport_.openConnection();
            // Unlike passive mode, SSL is started on the accepted socket right away when
            // connectionState_ is not 3.
            if (connectionState_ != 3) {
              makeReadyToTransfer();
              dataport_.setSslEnabled(true);
              dataport_.startSsl();
            }
            break;
          } catch (AcceptTimeoutException) {
            object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
            try {
              performIdleProcessing();
              if (lastResponseFirstLine_ == null) {
                sendCommand(null, true);
              }
            } finally { System.Threading.Monitor.Exit(var); }
          }
        }
        if (lastResponseFirstLine_ == null) {
          sendCommand(null, false);
        }
      } catch (ipsException) {
        // ips exceptions pass through unchanged; only other exception types are wrapped.
        throw;
      } catch (Exception e) {
        throw new ipsProtocolException(700, JString.valueOf(e.Message));
      } finally {
        if (listener != null) {
          try {
            listener.close();
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Copies the SSL certificate, store and provider settings to the data port and replaces its
    /// connect timeout with the SSL connect timeout; dataport_ must already exist.
    /// </summary>
    private void makeReadyToTransfer() {
      dataport_.setConnectTimeout(getSslConnectTimeout());
      dataport_.setSslAcceptServerCert(getSslAcceptServerCert());
      dataport_.setSslCert(getSslCert());
      dataport_.setSslCertStore(getSslCertStore());
      dataport_.setSslCertStoreType(getSslCertStoreType());
      dataport_.setSslCertStorePassword(getSslCertStorePassword());
      dataport_.setSslCertSubject(getSslCertSubject());
      dataport_.setSslProvider(getSslProvider());
    }

    private void openDataConnection(JString command) {
      if (passive_) {
        openPassiveConnection(command);
      } else {
        openActiveConnection(command);
      }
    }

    private void transDiskRetrieve() {
      // With overwrite off, an existing local file stops the download with error 144 before
      // anything is sent; an empty local name skips this check. An empty remote name raises 146.
      if (!overwrite_ && localFile_.length() > 0 && new JFile(JString.toNative(localFile_)).exists()) {
        throw new ipsProtocolException(144);
      }
      if (remoteFile_.length() == 0) {
        throw new ipsProtocolException(146);
      }
      openDataConnection(JString.concat(JString.valueOf("RETR "), remoteFile_));
      dataport_.localFile_ = localFile_;
      try {
        // A marker that does not parse as an int leaves downloadOffset_ as the data port set it.
        dataport_.downloadOffset_ = int.Parse(JString.toNative(restartMarker_));
      } catch (Exception) {
      }
      // Downloads use 65536-byte buffers regardless of the configured in-buffer size.
      dataport_.setInBufferSize(65536);
      dataport_.setReadBlockSize(65536);
      try {
        dataport_.download();

        // Errors raised while receiving are stored on the data port and rethrown here; the finally
        // block still reads the server's final reply.
        if (dataport_.transferError_ != null) {
          throw dataport_.transferError_;
        }
      } finally {
        sendCommand(null, false);
      }
    }

    private void transDiskStore(int op) {
      JString command = null;
      // STOU needs no remote name; STOR and APPE raise error 146 without one.
      if (op == 13) {
        command = JString.valueOf("STOU");
      } else {
        if (remoteFile_.length() == 0) {
          throw new ipsProtocolException(146);
        }
        if (op == 5) {
          command = JString.concat(JString.valueOf("STOR "), remoteFile_);
        } else if (op == 12) {
          command = JString.concat(JString.valueOf("APPE "), remoteFile_);
        }
      }
      openDataConnection(command);
      dataport_.localFile_ = localFile_;
      try {
        // Parses the marker as downloads do; a value that is not an int leaves uploadOffset_
        // unchanged.
        dataport_.uploadOffset_ = int.Parse(JString.toNative(restartMarker_));
      } catch (Exception) {
      }
      fireStartTransfer();
      try {
        dataport_.setOutBufferSize(65536);
        // The second argument is true in TYPE A mode (transferMode_ 1).
        dataport_.upload(2, transferMode_ == 1);
      } finally {
        // In FTP stream mode, closing the data connection ends the stored data, so it comes before
        // the final reply is read. fireEndTransfer is reached only if both the upload and that
        // reply succeed.
        finishTransDisk();
        sendCommand(null, false);
      }
      fireEndTransfer();
    }

    /// <summary>
    /// Closes the data connection if there is one and ignores errors, so it can run after failed
    /// transfers and from disconnect.
    /// </summary>
    private void finishTransDisk() {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        if (dataport_ != null) {
          try {
            dataport_.setConnected(false, false);
          } catch (ipsException) {
          }
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    private void transDirList(int op) {
      // Listings are forced to TYPE A, and binary mode is restored in finally even if the listing
      // fails. Each setTransferMode call runs as a nested TYPE command while reqState_ is 8 or 9.
      bool wasBinary = transferMode_ == 2;
      try {
        if (wasBinary) {
          setTransferMode(1);
        }
        switch (op) {
          case 8: // NLST
            // A non-empty remoteFile_ becomes the argument, as in "NLST pub"; otherwise the bare
            // command is sent.
            openDataConnection(JString.concat(JString.valueOf("NLST"), remoteFile_.length() > 0 ? JString.concat(JString.valueOf(" "), remoteFile_) : Jmethods.emptyString));
            dataport_.setListingFormat(2);
            break;
          case 9: // LIST
            openDataConnection(JString.concat(JString.valueOf("LIST"), remoteFile_.length() > 0 ? JString.concat(JString.valueOf(" "), remoteFile_) : Jmethods.emptyString));
            dataport_.setListingFormat(3);
            break;
        }
      } finally {
        // The extra read is skipped when the last reply already shows a 4xx or 5xx failure.
        if (lastResponseFirstLine_ == null || (!lastResponseFirstLine_.startsWith("4") && !lastResponseFirstLine_.startsWith("5"))) {
          sendCommand(null, false);
        }
        if (wasBinary) {
          setTransferMode(2);
        }
      }
    }


    /// <summary>
    /// Opens the control connection if needed, then sends each non-empty credential, the optional
    /// SITE AUTH and the protection commands, and finally sends transferMode_ again as a TYPE
    /// command.
    /// </summary>
    private void connect() {
      if (!isConnected()) {
        firePITrail(2, JString.valueOf("Connecting to FTP server."));
        openConnection();
        // The greeting reply is read here in every connection state except 2.
        if (connectionState_ != 2) {
          sendCommand(null, false);
        }
      }

      if (user_.length() > 0)
        sendCommand(JString.concat(JString.valueOf("USER "), user_), false);

      if (password_.length() > 0)
        sendCommand(JString.concat(JString.valueOf("PASS "), password_), false);

      if (account_.length() > 0)
        sendCommand(JString.concat(JString.valueOf("ACCT "), account_), false);

      if (useSiteAuth_)
        sendCommand(JString.valueOf("SITE AUTH"), false);

      // PBSZ 0 and PROT P go out in state 1 only when useProtWhenImplicit_ is set, and in state 2
      // only in AUTH TLS mode (authMode_ 2).
      if ((connectionState_ == 1 && useProtWhenImplicit_)
          || (connectionState_ == 2 && authMode_ == 2)) {
        sendCommand(JString.valueOf("PBSZ 0"), false);
        sendCommand(JString.valueOf("PROT P"), false);
      }

      if (useClearChannel_) {
        sendCommand(JString.valueOf("CCC"), false);
        dropSsl();
      }
      // With transferMode_ 0 this sends nothing.
      setTransferMode(transferMode_);
    }

    public void disconnect(bool forceClosed) {
      base.disconnect(forceClosed);
      // A forced disconnect skips finishTransDisk.
      if (!forceClosed) {
        finishTransDisk();
      }
    }

    /// <summary>
    /// Sends QUIT and ignores any failure, then clears the pending error so executeCommand does not
    /// report it after the logoff.
    /// </summary>
    private void forceConnectionClosed() {
      if (isConnected()) {
        try {
          try {
            firePITrail(2, JString.valueOf("Forcing disconnection from FTP server."));
            sendCommand(JString.valueOf("QUIT"), false);
          } catch (ipsException) {
          }
        } finally {
          setPendingError(null);
          disconnect(false);
        }
      }
    }

    internal override void readReply() {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        // Waits in idle processing while another read is under way. The flag is reset in finally,
        // so a failed read does not block later ones.
        while (readingReply_) {
          performIdleProcessing();
        }
        try {
          readingReply_ = true;
          base.readReply();
        } finally {
          readingReply_ = false;
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public void command(JString value) {
      // The text is sent as-is by code 18, and its reply is judged like any other.
      command_ = (value != null) ? value : Jmethods.emptyString;
      this.executeCommand(18);
    }

    internal override void disposeChildStreams() {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        base.disposeChildStreams();
        if (dataport_ != null) {
          dataport_.disposeChildStreams();
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public bool isIdle() {
      bool rtn = reqState_ == 0;
      return rtn;
    }

    public void setCommand(int value) {
      this.executeCommand(value);
    }

    /// <summary>
    /// Runs one command in two locked phases. Admission checks and sets reqState_; execution maps
    /// the code to FTP commands and turns failures into an exception. A nested call, such as the
    /// TYPE A sent during a listing, saves reqState_ and restores it, so the listing's 8 survives
    /// the TYPE command's 14.
    /// </summary>
    private void executeCommand(int command) {
      if (command == 0) {
        disposeChildStreams();
      } else {
        int origReqState = reqState_;
        ipsException error;
        object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
        try {
          if (command == 1) {
            // Abort does nothing when the session is closed or nothing is running.
            if (!isConnected() || reqState_ == 0) {
              return;
            }
          }
          // While busy, only TYPE changes (14, 15) and abort may enter; other codes throw 143.
          // These three proceed only during logon, download, upload or listing, and return without
          // effect in other busy states.
          if (reqState_ != 0) {
            if (command != 14 && command != 15 && command != 1) {
              throw new ipsProtocolException(143);
            }
            if (reqState_ != 2 && reqState_ != 5 && reqState_ != 4
                && reqState_ != 8 && reqState_ != 9) {
              return;
            }
          }
          prepareLogonOrLogout();
          // Any code other than logon, logoff or abort logs on first, using the stored
          // credentials.
          if (!isConnected() && command != 2 && command != 3 && command != 1) {
            this.executeCommand(2);
          }	// logon first
          reqState_ = command;
        } finally { System.Threading.Monitor.Exit(var); }
        System.Threading.Monitor.Enter(var = this.internalWriters_);
        try {
          error = null;
          try {
            switch (command) {
              case 1: // ABORT
                sendAbort();
                break;
              case 2: // LOGON
                connect();
                break;
              case 3: // LOGOFF
                forceConnectionClosed();
                break;
              case 4: // DOWNLOAD
                transDiskRetrieve();
                break;
              case 5: // UPLOAD
              case 12: // APPEND
              case 13: // STOREUNIQUE
                transDiskStore(command);
                break;
              case 6: // DELETEFILE
                sendCommand(JString.concat(JString.valueOf("DELE "), remoteFile_), false);
                break;
              case 7: // RENAMEFILE
                sendCommand(JString.concat(JString.valueOf("RNFR "), remoteFile_), false);
                sendCommand(JString.concat(JString.valueOf("RNTO "), renameTo_), false);
                break;
              case 8: // LISTDIRECTORY
              case 9: // LISTDIRECTORYLONG
                transDirList(command);
                break;
              case 10: // MAKEDIRECTORY
                sendCommand(JString.concat(JString.valueOf("MKD "), remoteFile_), false);
                break;
              case 11: // REMOVEDIRECTORY
                sendCommand(JString.concat(JString.valueOf("RMD "), remoteFile_), false);
                break;
              case 14:
                sendCommand(JString.valueOf("TYPE A"), false);
                break;
              case 15:
                sendCommand(JString.valueOf("TYPE I"), false);
                break;
              case 16: // SETDIR
                if (directory_.equals("..")) {
                  sendCommand(JString.valueOf("CDUP"), false);
                } else {
                  sendCommand(JString.concat(JString.valueOf("CWD "), directory_), false);
                }
                break;
              case 17: // GETDIR
                sendCommand(JString.valueOf("PWD"), false);
                break;
              case 19: // FILETIME
                sendCommand(JString.concat(JString.valueOf("MDTM "), remoteFile_), false);
                break;
              case 20: // FILESIZE
                sendCommand(JString.concat(JString.valueOf("SIZE "), remoteFile_), false);
                break;
              case 18: // COMMAND
                sendCommand(command_, false);
                break;
            }
          } catch (ipsException e) {
            error = e;
          }
          // Abort leaves the data connection open for the interrupted command to close; every
          // other command closes it here.
          if (command != 1) {
            finishTransDisk();
          }

          // A pending error set elsewhere, for example by compareResponse, replaces the caught
          // exception.
          if (pendingError_ != null) {
            error = pendingError_;
          }
          // If reqState_ is still 1, an abort ran: the abort itself reports success, and the
          // interrupted command reports error 148.
          if (reqState_ == 1) {
            error = (command == 1) ? null : new ipsProtocolException(148);
          }
          try {
            if (error != null) {
              // Error 201 also marks the control connection closed before the error is rethrown.
              if (error.getError() == 201) {
                try {
                  setConnected(false, true);
                } catch (ipsException) {
                }
              }

              throw error;
            }
          } finally {
            // Worked case: a download saves 0 and sets 4. An abort saves 4, sets 1 and keeps 1 on
            // exit. The download then sees 1, throws 148 and resets reqState_ to 0.
            if (reqState_ != 1) {
              reqState_ = origReqState;
            } else if (command != 1) {
              reqState_ = 0;
            }
            clearCommand();
          }
        } finally { System.Threading.Monitor.Exit(var); }
      }
    }

    /// <summary>
    /// Counts the ports in a comma list whose elements are a single port, "a-b", "-b" (1 to b) or
    /// "a-" (a to 65535); elements that fail to parse are skipped. "5000-5002,6000" gives 3 + 1 =
    /// 4, and an empty list gives 0.
    /// </summary>
    private static int findNumPorts(JString range) {
      StringTokenizer ranges = new StringTokenizer(range, JString.valueOf(","));
      int numRanged = 0;
      while (ranges.hasMoreElements()) {
        JString element = ranges.nextToken().trim();
        int lowerRange = 0;
        int upperRange = 0;
        int hyphenAt = element.indexOf('-');
        try {
          if (hyphenAt == -1) {
            lowerRange = upperRange = int.Parse(JString.toNative(element));
          } else if (hyphenAt == 0) {
            lowerRange = 1;
            upperRange = int.Parse(element.substring(1));
          } else if (hyphenAt < element.length() - 1) {
            lowerRange = int.Parse(element.substring(0, hyphenAt));
            upperRange = int.Parse(element.substring(hyphenAt + 1));
          } else {
            lowerRange = int.Parse(element.substring(0, hyphenAt));
            upperRange = 65535;
          }
        } catch (Exception) {
          continue;
        }
        // Overlapping ranges are counted once for each element.
        numRanged += (upperRange - lowerRange + 1);
      }
      int rtn = numRanged;
      return rtn;
    }

    /// <summary>
    /// Returns prev + 1 when prev lies in a range and is below its upper bound. Otherwise it
    /// returns the lowest range start above prev, else wraps to the lowest start overall, or gives
    /// 0 if nothing parses. For "5000-5002,6000", prev 0 gives 5000, 5001 gives 5002, 5002 gives
    /// 6000, and 6000 wraps to 5000.
    /// </summary>
    private static int findNextPort(JString range, int prev) {
      StringTokenizer ranges = new StringTokenizer(range, JString.valueOf(","));
      int minAbove = 65536, minBelow = 65536;
      while (ranges.hasMoreElements()) {
        JString element = ranges.nextToken().trim();
        int lowerRange = 0;
        int upperRange = 0;
        int hyphenAt = element.indexOf('-');
        try {
          if (hyphenAt == -1) {
            lowerRange = upperRange = int.Parse(JString.toNative(element));
          } else if (hyphenAt == 0) {
            lowerRange = 1;
            upperRange = int.Parse(element.substring(1));
          } else if (hyphenAt < element.length() - 1) {
            lowerRange = int.Parse(element.substring(0, hyphenAt));
            upperRange = int.Parse(element.substring(hyphenAt + 1));
          } else {
            lowerRange = int.Parse(element.substring(0, hyphenAt));
            upperRange = 65535;
          }
        } catch (Exception) {
          continue;
        }
        // A single-port element has equal bounds, so it is only ever returned as a start, never as
        // prev + 1.
        if (prev < upperRange) {
          if (lowerRange <= prev) {
            return (prev + 1);
          }
          if (lowerRange < minAbove) {
            minAbove = lowerRange;
          }
        }
        if (lowerRange < minBelow) {
          minBelow = lowerRange;
        }
      }
      int rtn = minAbove < 65536 ? minAbove : minBelow < 65536 ? minBelow : 0;
      return rtn;
    }

    // Define event class functions
    public override void fireConnectionStatus(JString connectionEvent, int statusCode, JString description, JString extra) {
      // The extra argument is not passed on, and unlike most events this one is delivered even
      // while an error is pending.
      if (listener_ != null) {
        listener_.onConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public virtual void firePITrail(int direction, JString message) {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        // Direction 0 marks commands sent, 1 replies received and 2 notes; nothing is delivered
        // while an error is pending.
        if (pendingError_ == null && listener_ != null) {
          listener_.onPITrail(direction, message);
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public virtual void fireStartTransfer() {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        if (pendingError_ == null && listener_ != null) {
          listener_.onStartTransfer();
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public override void fireTransfer(long bytesTransferred, byte[] text) {
      // Unlike the start and end events, this is called without taking internalWriters_.
      if (pendingError_ == null && listener_ != null) {
        listener_.onTransfer(bytesTransferred, text);
      }
    }

    public virtual void fireEndTransfer() {
      object var; System.Threading.Monitor.Enter(var = this.internalWriters_);
      try {
        if (pendingError_ == null && listener_ != null) {
          listener_.onEndTransfer();
        }
      } finally { System.Threading.Monitor.Exit(var); }
    }

    public virtual void fireDirList(JString dirEntry, JString fileName, bool isDir, long fileSize, JString fileTime) {
      if (pendingError_ == null && listener_ != null) {
        listener_.onDirList(dirEntry, fileName, isDir, fileSize, fileTime);
      }
    }

    public override void fireError(ipsException e) {
      // A null exception is reported as code 0 with "OK".
      if (pendingError_ == null && listener_ != null) {
        if (e != null) {
          listener_.onError(e.getError(), e.getMessage());
        } else {
          listener_.onError(0, JString.valueOf("OK"));
        }
      }
    }

    // Protected (friend) members.
    //
    protected internal static byte[] readyReply = TextCodec.toBytes(JString.valueOf("220"));
    /// <summary>
    /// compareResponse matches these reply codes at offset 0 of a handshake response; the AUTH
    /// commands already end in CRLF.
    /// </summary>
    protected internal static byte[] authOkReply = TextCodec.toBytes(JString.valueOf("234"));
    protected internal static byte[] authContinueReply = TextCodec.toBytes(JString.valueOf("334"));
    protected internal static byte[] authTlsCommand = TextCodec.toBytes(JString.concat(JString.valueOf("AUTH TLS"), Jmethods.crlf));
    protected internal static byte[] authSslCommand = TextCodec.toBytes(JString.concat(JString.valueOf("AUTH SSL"), Jmethods.crlf));

  }  // class
}  // namespace
