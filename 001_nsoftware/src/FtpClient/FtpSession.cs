/*
 * Turns raw FTP directory listing lines into DirectoryEntry records and raises listing, transfer,
 * error and trail events through an optional eventSink. ParseListingLine tries one parser at a
 * time: a names-only or fact-list format, a custom pattern set by ParseListingFormat, an external
 * pendingCommand parser, then three built-in patterns. Every result goes to AddEntry, which stores
 * it up to a cap and fires FireDirList. When isDeferred is set and ArrayUtil._fAF() is not _Os,
 * entries and transfer events are handed to commandSender, and the caller blocks in WaitForQueue
 * until it is idle. Each async operation starts a struct state machine with its arguments and
 * returns the builder's task.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FtpClient
{
	internal partial class FtpSession : ImapSessionBase {
    const int CodeMkd = 12;
    /// <summary>
    /// ResolveAddress uses this value, 15, as the exclusive lower bound for the second octet in its
    /// 172 range check.
    /// </summary>
    const int CodeQuit = 15;
    /// <summary>
    /// WaitForQueue passes this value to ArrayUtil._3DI while it polls commandSender.
    /// </summary>
    const int CodeMdtm = 20;

    TransferSession dataConnection;
    int errorCount;
    internal int RetryLimit;
    bool isListing;
    /// <summary>
    /// When set, this external parser handles any line that the custom listingParser did not take,
    /// before the three built-in patterns are tried.
    /// </summary>
    DirEntryParser pendingCommand;
    /// <summary>
    /// Set by ParseListingFormat from the text after '|'; null leaves ParseListingLine on the
    /// remaining parsers.
    /// </summary>
    SyslogRegex listingParser;
    IDirListingEvents eventSink;
    DeferredOperation commandSender;
    bool isRedirected;
    bool filterEnabled;
    string sizeText;
    /// <summary>
    /// Prefixes of listing lines that ParseListingLine skips, compared in lower case; it must be
    /// non-null before any line is parsed.
    /// </summary>
    string[] directoryEntries;
    string remoteHost;
    string host;
    string password;
    string nameFilterPattern;
    bool isAsciiMode;
    /// <summary>
    /// Cap on stored entries in AddEntry: -1 keeps every entry, a positive value keeps that many,
    /// and 0 or another negative keeps none; FireDirList is raised in all cases.
    /// </summary>
    int lastStatusCode;
    string dateFormat;
    string lastListingLine;
    /// <summary>
    /// Group numbers for the custom format: lastIndex gives size, markerIndex gives modified time,
    /// dirIndex gives name and fileIndex gives the type field; -1 leaves that field at its default.
    /// </summary>
    int lastIndex;
    int markerIndex;
    int dirIndex;
    int fileIndex;
    /// <summary>
    /// The type group must equal this text exactly, case included, for a line to count as a
    /// directory; it is empty when the format has nothing after '='.
    /// </summary>
    string dirTypeValue;
    SyslogRegex mlsdParser;
    SyslogRegex iisParser;
    SyslogRegex fixedWidthParser;
    /// <summary>
    /// With _Os set and ArrayUtil._fAF() not _Os, this flag makes AddEntry, OnStartTransfer and
    /// OnEndTransfer queue their work on commandSender and then wait, instead of acting directly.
    /// </summary>
    bool isDeferred;
    /// <summary>
    /// Entries collected by AddEntry; GetEntry and EnsureEntry index into it, and slots can hold
    /// null until EnsureEntry fills them.
    /// </summary>
    FtpLogging.ObjectList entries;
    int connectRetries;
    bool isTimestampKept;

    public void SetLogEnabled(bool enabled) {
      isAsciiMode = enabled;
    }
    public bool IsLogEnabled() {
      return isAsciiMode;
    }
    public string GetLastListingLine() {
      return lastListingLine;
    }
    /// <summary>
    /// The format is "name,size,modified,type[=dirvalue]|pattern", giving group numbers before '|'
    /// and the pattern after it. For example, "4,2,3,1=d|..." reads the name from group 4, the size
    /// from group 2, the time from group 3, and marks a directory when group 1 is "d". Null or
    /// empty input clears the custom parser.
    /// </summary>
    public void ParseListingFormat(string format) {
      if (format == null || format.Length == 0) {
        listingParser = null;
      }
      else {
        int separator = format.IndexOf("|", StringComparison.Ordinal);
        // columns must have at least four parts, and each number must parse, or Int32.Parse or the
        // array index throws.
        string[] columns = StringUtil._37E(StringUtil._q0h(format, 0, separator), ",", true);
        dirIndex = Int32.Parse(columns[0]);
        lastIndex = Int32.Parse(columns[1]);
        markerIndex = Int32.Parse(columns[2]);
        string[] typeSpec = StringUtil._37E(columns[3], "=", true);
        fileIndex = Int32.Parse(typeSpec[0]);
        // Reset first so that a format with no "=value" does not keep the directory text from an
        // earlier call.
        dirTypeValue = "";
        if (typeSpec.Length > 1) {
          dirTypeValue = typeSpec[1];
        }
        // The pattern starts just after '|', so the group numbers above must refer to groups
        // inside it.
        listingParser = new SyslogRegex(StringUtil._tvh(format, separator+1), 5);
      }
      // The whole format string is kept here, even when empty, and is what GetLastListingLine
      // returns.
      lastListingLine = format;
    }
    /// <summary>
    /// Like every async method below, this fills a struct state machine with the owner and
    /// arguments and sets State to -1 as "not yet started". Builder.Start runs it on the calling
    /// thread up to its first pending await, and the returned task finishes when the machine does.
    /// </summary>
    public Task<bool> CheckDirectoryAsync(string name) {
      CheckDirectoryState machine = default;
      machine.Builder = AsyncTaskMethodBuilder<bool>.Create();
      machine.Owner = this;
      machine.Name = name;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task<bool> ReadNextAsync() {
      PendingCheckStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<bool>.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task SendCommandAsync2(string command) {
      SingleCommandStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Command = command;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task RenameAsync(string command, string argument) {
      CommandWithArgumentStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Command = command;
      machine.Argument = argument;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task TransferFileAsync(string userName, string userPassword, bool useSsl) {
      LoginStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.UserName = userName;
      machine.Password = userPassword;
      machine.UseSsl = useSsl;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task TransferStreamAsync(string command, string parameter, bool multiline, bool readReply) {
      SendCommandStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Command = command;
      machine.Parameter = parameter;
      machine.Multiline = multiline;
      machine.ReadReply = readReply;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    protected internal override string DecodeText(byte[] data, int offset, int length) {
      return TextCodec._GTi(data, offset, length);
    }
    private Task SetModeAsync(bool enabled) {
      ModeSwitchStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Enabled = enabled;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task SetOptionsAsync(bool isSecure, bool throwOnFailure) {
      MultiLineReplyStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.IsSecure = isSecure;
      machine.ThrowOnFailure = throwOnFailure;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task<bool> NegotiateAsync(bool expectFinalReply, bool throwOnUnexpected) {
      ReplyCheckStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<bool>.Create();
      machine.Owner = this;
      machine.ExpectFinalReply = expectFinalReply;
      machine.ThrowOnUnexpected = throwOnUnexpected;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public void SetRemoteHost(string value) {
      // Null is stored as "" so the matching getter never returns null; SetUserName, SetPassword
      // and SetNameFilter follow the same rule.
      remoteHost = value != null ? value : "";
    }
    public string GetRemoteHost() {
      return remoteHost;
    }
    public void SetUserName(string value) {
      // The user name is kept in the field host, and GetUserName reads it back from there.
      host = value != null ? value : "";
    }
    public string GetUserName() {
      return host;
    }
    public void SetPassword(string value) {
      password = value != null ? value : "";
    }
    public string GetPassword() {
      return password;
    }
    public Task ChangeDirectoryAsync2(string path) {
      SetCommandStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Path = path;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task<string> GetCurrentDirectoryAsync() {
      ExtractPasswordStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<string>.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public void SetNameFilter(string filter) {
      nameFilterPattern = filter != null ? filter : "";
    }
    public string GetNameFilter() {
      return nameFilterPattern;
    }
    /// <summary>
    /// Expects yyyyMMddHHmmss with an optional fraction after a dot. It builds a DateTime and
    /// formats its local time with dateFormat.
    /// </summary>
    private string ParseModifyTime(string value) {
      int milliseconds = 0;
      int dot = value.IndexOf('.');
      DateTime time;
      // A fraction of "5" is padded to "500" and one of "12345" is cut to "123", so it always
      // gives milliseconds from three digits; a dot at index 0 is not treated as a fraction.
      if (dot > 0) {
        string fraction = StringUtil._tvh(value, dot+1);
        try {
          milliseconds = (int)StringUtil._ze(fraction.PadRight(3, '0').Substring(0, 3));
        } catch (Exception) {}
        value = StringUtil._q0h(value, 0, dot);
      }
      // Fixed positions: year 0-3, month 4-5, day 6-7, hour 8-9, minute 10-11; seconds take
      // everything from index 12. Too short or non-numeric input throws here, and ParseListingLine
      // catches that.
      time = new DateTime(Int32.Parse(value.Substring(0, 4)),
        Int32.Parse(value.Substring(4, 2)),
        Int32.Parse(value.Substring(6, 2)),
        Int32.Parse(value.Substring(8, 2)),
        Int32.Parse(value.Substring(10, 2)),
        Int32.Parse(value.Substring(12)),
        milliseconds);
      // The DateTime has Kind Unspecified, and ToLocalTime treats that as UTC, so the value is
      // read as UTC and shifted to local time.
      return DateHelper._isf(time.ToLocalTime(), dateFormat);
    }
    public Task<string> ReadLineAsync() {
      StringResultStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<string>.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task<string> ReadResponseAsync() {
      DecodeStringStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<string>.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task<long> GetFileSizeAsync2() {
      ReceiveCountStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<long>.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task<long> GetRestartOffsetAsync() {
      ParseLongStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder<long>.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public virtual void SetConnected(bool connected) {
      // The connected flag is kept in isListing, and IsConnected reads it back.
      isListing = connected;
    }
    public bool IsConnected() {
      return isListing;
    }
    public Task WaitForCodeAsync(int code) {
      ModeStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Code = code;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public int GetRetryCount() {
      return RetryLimit;
    }
    public Task SetPassiveModeAsync(bool enabled) {
      SetEnabledStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Enabled = enabled;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public bool IsTransferring() { return isRedirected; }
    public Task SetTimeoutAsync(int timeout) {
      SendStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Timeout = timeout;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public int GetTransferIndex() { return connectRetries; }
    public string GetUtcOffset() {
      return sizeText;
    }
    public void SetUtcOffset(string value) {
      // Null or empty input is stored as "0", so GetUtcOffset never returns null or empty once
      // this has run.
      sizeText = value == null || value.Length == 0 ? "0" : value;
    }
    /// <summary>
    /// When _McH() gives a name, it derives a per-connection name by putting the data port and
    /// FtpLogging.Clock._6eB() before the extension, and passes it to dataConnection._RoD. The port
    /// comes from the reply when one is given and parses; if any part fails to parse, it returns
    /// without naming anything.
    /// </summary>
    private void SaveWithUniqueName(int port, string reply, bool extended) {
      if (_McH().Length  >  0) {
        if (!StringUtil.IsBlank(reply)) {
          if (extended) {
            // Extended form: the port is the fourth '|' field; fewer than four fields or a
            // non-numeric value leaves the method at once.
            string[] parts = StringUtil._ssF(reply, "|", true, true);
            if (parts.Length < 4) {
              return;
            }
            try {
              port = Int32.Parse(parts[3]);
            } catch (FormatException) {
              return;
            }
          }
          else {
            // Classic form: the last two of six comma fields are folded into port. Starting from
            // 0, the fields 19 and 137 give 19*256+137 = 5001.
            string[] numbers = StringUtil._37E(reply, ",", true);
            if (numbers.Length < 6) {
              return;
            }
            try {
              for (int i = 0; i < 2; i++) {
                port *= 256;
                port += int.Parse(numbers[4+i]);
              }
            } catch (FormatException) {
              return;
            }
          }
        }
        // With _McH() as "dump.txt" and port 5001, the name is "dump_5001_" plus the clock value
        // plus ".txt". With no dot, or a dot at index 0, the parts are appended at the end.
        int dot = _McH().LastIndexOf(".", StringComparison.Ordinal);
        if (dot > 0) {
          dataConnection._RoD(StringUtil._q0h(_McH(), 0, dot) + "_" + port.ToString() + "_" + FtpLogging.Clock._6eB().ToString() + StringUtil._tvh(_McH(), dot));
        }
        else {
          dataConnection._RoD(_McH() + "_" + port.ToString() + "_" + FtpLogging.Clock._6eB().ToString());
        }
      }
    }
    private Task ReconnectAsync() {
      ConnectStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    internal override Task DelayAsync(int waitId) {
      KeepAliveStateMachine machine = default;
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.waitId = waitId;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    /// <summary>
    /// Blocks the caller until commandSender reports idle, polling through
    /// FtpLogging.BackgroundTasks._Omc, with ArrayUtil._t1h applied to _tFf before and after the
    /// wait.
    /// </summary>
    private void WaitForQueue() {
      ArrayUtil._t1h(_tFf);
      while (!commandSender.IsIdle()) {
        FtpLogging.BackgroundTasks._Omc(ArrayUtil._3DI(_tFf, CodeMdtm));
      }
      ArrayUtil._t1h(_tFf);
    }
    /// <summary>
    /// Returns localAddress when both addresses are equal or remoteAddress is in 10.x, 172.16-31.x
    /// or 192.168.x; otherwise it returns remoteAddress. remoteAddress needs at least two
    /// dot-separated parts.
    /// </summary>
    private string ResolveAddress(string localAddress, string remoteAddress) {
      if (localAddress.Equals(remoteAddress)) {
        return localAddress;
      }
      string[] octets = StringUtil._37E(remoteAddress, ".", true);
      int first = StringUtil._sV(octets[0]);
      int second = StringUtil._sV(octets[1]);
      if (first == 10 || (first == 172 && second > CodeQuit && second < 32 || first == 192 && second == 168)) {
        return localAddress;
      }
      return remoteAddress;
    }
    internal override void ResetSession() {
      _xOA = 3;
    }
    private Task InitializeAsync() {
      SecureConnectStateMachine machine = default;
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    private Task DisconnectAsync() {
      LoginStateMachine2 machine = default;
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public override Task SetSecureAsync(bool secure) {
      ConnectStateMachine2 machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Secure = secure;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task ExecuteCommandAsync(string directory) {
      ChangeDirectoryStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Directory = directory;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    internal override Task QuitAsync2() {
      WaitStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public bool IsSuccess() {
      // True only while errorCount is zero.
      return errorCount == 0;
    }
    public int GetErrorCount() {
      return errorCount;
    }
    public Task SetBlockSizeAsync(int code) {
      SendCodeStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Code = code;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task SetOffsetAsync(int position) {
      TransferStateMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Position = position;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public FtpLogging.ObjectList GetEntries() {
      return entries;
    }
    public int GetEntryCount() {
      return entries.Count;
    }
    /// <summary>
    /// EnsureEntry runs first, so an index out of range throws OAuthException 202, and a null slot
    /// is replaced by an empty DirectoryEntry rather than returned as null.
    /// </summary>
    public DirectoryEntry GetEntry(int index) {
      EnsureEntry(index);
      return (DirectoryEntry)entries[index];
    }
    /// <summary>
    /// Validates the index against entries.Count and fills an empty slot in place through
    /// entries._PKf, so later reads of that index see a non-null entry.
    /// </summary>
    internal void EnsureEntry(int index) {
      if (index < 0 || index >= entries.Count) {
        throw new OAuthException(202, "Invalid DirEntry index.");
      }
      if (entries[index] == null) {
        entries._PKf(new DirectoryEntry(), index);
      }
    }
    /// <summary>
    /// format 4 treats the line as a bare name, and format 6 reads semicolon-separated facts. Other
    /// formats try the custom listingParser, then pendingCommand, then the mlsd, iis and
    /// fixed-width patterns in that order. Any exception while parsing still records the line,
    /// using the raw text as its name.
    /// </summary>
    public void ParseListingLine(string line, int format) {
      // A line that starts with any listed prefix, in any case, is dropped before parsing.
      for (int i = 0; i < directoryEntries.Length; i++) {
        if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(directoryEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal)) {
          return;
        }
      }
      try {
        // "total" summary lines are dropped only when isTimestampKept is set; otherwise they go
        // through the parsers like any other line.
        if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal) && isTimestampKept) {
          return;
        }
        string name = "";
        string modified = "";
        long size = 0L;
        bool isDirectory = false;
        AttributeMatcher match = null;
        if (format == 4) {
          name = line;
        }
        else if (format == 6) {
          string rest = line;
          int semicolon = -1;
          do {
            semicolon = rest.IndexOf(";", StringComparison.Ordinal);
            // The loop stops at the first part with no ';' or at one starting with a space, so a
            // name that contains ';' stays whole once the space is reached.
            if (semicolon < 0 || rest[0] == ' ') {
              name = StringUtil._tvh(rest, 1);
              break;
            }
            string fact = StringUtil._q0h(rest, 0, semicolon);
            rest = StringUtil._tvh(rest, semicolon + 1);
            int equals = fact.IndexOf("=", StringComparison.Ordinal);
            if (equals > 0) {
              string key = StringUtil._q0h(fact, 0, equals);
              string value = StringUtil._tvh(fact, equals + 1);
              key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
              // Values are lowered before use, so the modify text is kept in lower case and only
              // "dir" in any case marks a directory.
              value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
              if (key.Equals("type")) {
                isDirectory = value.Equals("dir");
              }
              else if (key.Equals("modify")) {
                modified = value;
              }
              else if (key.Equals("size")) {
                size = long.Parse(value);
              }
            }
          } while (semicolon >= 0);
        }
        else if (listingParser != null && (match = listingParser._X2(line))._d6C()) {
          if (fileIndex != -1) {
            isDirectory = match._aHB(fileIndex).Equals(dirTypeValue);
          }
          if (lastIndex != -1) {
            string sizeValue = match._aHB(lastIndex);
            if (sizeValue != null && sizeValue.Length > 0) {
              size = long.Parse(SyslogRegex._j9f(sizeValue, ",", ""));
            }
          }
          if (markerIndex != -1) {
            modified = match._aHB(markerIndex);
          }
          if (dirIndex != -1) {
            name = match._aHB(dirIndex);
          }
        }
        else if (pendingCommand != null) {
          pendingCommand._cpE(line);
          isDirectory = pendingCommand._coH();
          size = pendingCommand._hl();
          modified = pendingCommand._nFi();
          name = pendingCommand._dxB();
        }
        else if ((match = mlsdParser._X2(line))._d6C()) {
          isDirectory = StringUtil.EqualsIgnoreCase(match._aHB(1), "d");
          size = long.Parse(match._aHB(2));
          modified = match._aHB(3);
          name = match._aHB(4);
        }
        else if ((match = iisParser._X2(line))._d6C()) {
          modified = match._aHB(1);
          isDirectory = StringUtil.EqualsIgnoreCase(match._aHB(2), "<DIR>");
          if (!isDirectory) {
            size = long.Parse(SyslogRegex._j9f(match._aHB(2), ",", ""));
          }
          name = match._aHB(3);
        }
        else if ((match = fixedWidthParser._X2(line))._d6C()) {
          name = match._aHB(3);
          string sizeValue = match._aHB(1);
          if (sizeValue != null && sizeValue.Length > 0) {
            size = long.Parse(SyslogRegex._j9f(sizeValue, ",", ""));
          }
          modified = match._aHB(2);
          isDirectory = false;
        }
        // When no parser took the line, name is still "" here, so the filter sees an empty name.
        // The filter is applied only on this path, not to the fallback in the catch.
        if (filterEnabled && !Wildcard._IJB(name, nameFilterPattern, true)) {
          return;
        }
        AddEntry(line, name, isDirectory, size, modified);
      } catch (Exception) {
        // Any parse failure keeps the line by using its full text as the name, with no directory
        // flag, size 0 and no time.
        AddEntry(line, line, false, 0L, "");
      }
    }
    /// <summary>
    /// Only the event, code and description are forwarded; detail is not passed on.
    /// </summary>
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
      if (eventSink != null) {
        eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }
    public override void OnStartTransfer(int direction) {
      // In deferred mode the event is queued on commandSender and the caller waits for the queue
      // to drain. Otherwise it is raised directly; OnEndTransfer follows the same pattern.
      if (isDeferred && _Os != null && !ReferenceEquals(ArrayUtil._fAF(), _Os)) {
        commandSender.RequestDisconnect(direction);
        WaitForQueue();
        return;
      }
      if (eventSink != null) {
        eventSink.FireStartTransfer(direction);
      }
    }
    /// <summary>
    /// direction and bytesTransferred are stored as Index and Offset on the state machine, which
    /// receives the data chunk.
    /// </summary>
    public override Task WriteDataAsync(int direction, long bytesTransferred, byte[] data) {
      TransferChunkMachine machine = default;
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Index = direction;
      machine.Offset = bytesTransferred;
      machine.Data = data;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public override void OnEndTransfer(int direction) {
      if (isDeferred && _Os != null && !ReferenceEquals(ArrayUtil._fAF(), _Os)) {
        commandSender.RequestClose(direction);
        WaitForQueue();
        return;
      }
      if (eventSink != null) {
        eventSink.FireEndTransfer(direction);
      }
    }
    public override void OnError(int errorCode, string description) {
      if (eventSink != null) {
        eventSink.FireError(errorCode, description);
      }
    }
    public override void OnPITrail(int direction, string message) {
      if (eventSink != null) {
        eventSink.FirePITrail(direction, message);
      }
    }
    /// <summary>
    /// In deferred mode the entry is queued on commandSender with the same arguments and the caller
    /// waits, so it is neither stored nor fired here.
    /// </summary>
    public virtual void AddEntry(string rawLine, string fileName, bool isDirectory, long fileSize, string fileTime) {
      if (isDeferred && _Os != null && !ReferenceEquals(ArrayUtil._fAF(), _Os)) {
        commandSender.RequestConnect(rawLine, fileName, isDirectory, fileSize, fileTime);
        WaitForQueue();
        return;
      }
      // With a cap of 2, the first two entries are stored and the third is not, though FireDirList
      // still runs for all three.
      if (lastStatusCode == -1 || lastStatusCode > 0 && entries.Count < lastStatusCode) {
        DirectoryEntry entry = new DirectoryEntry(rawLine, fileName, isDirectory, false, fileSize, fileTime);
        entries.Add(entry);
      }
      if (eventSink != null) {
        eventSink.FireDirList(rawLine, fileName, isDirectory, fileSize, fileTime);
      }
    }
    /// <summary>
    /// These helpers let the nested state-machine structs call the base class versions, which a
    /// struct cannot reach through base.
    /// </summary>
    [System.Diagnostics.DebuggerHiddenAttribute()]
    private Task<string> ExecuteRequestAsync(ConfigLine request) {
      return base.ExecuteCommandAsync(request);
    }
    [System.Diagnostics.DebuggerHiddenAttribute()]
    private Task DelayBaseAsync(int waitId) {
      return base.DelayAsync((waitId));
    }
    [System.Diagnostics.DebuggerHiddenAttribute()]
    private Task SetSecureBaseAsync(bool secure) {
      return base.SetSecureAsync((secure));
    }
    [System.Diagnostics.DebuggerHiddenAttribute()]
    private Task QuitBaseAsync() {
      return base.QuitAsync2();
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct LoginStateMachine2 : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public FtpSession client;
      private TaskAwaiter currentAwaiter;
      private TaskAwaiter<bool> boolAwaiter;
    }
  }
}
