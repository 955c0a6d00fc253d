/*
 * Accepts HTTP POST requests from remote connector clients, checks them, and runs each one against
 * a single shared QueryRequest connection, answering with an HTTP response and then closing the
 * client. Each socket gets a RequestState when it connects. DataIn moves that state from the
 * request line through the headers to the body, and Authorize and ProcessRequest then check
 * credentials, allowed hosts, checksum and read-only rights before ExecuteRequest runs the
 * interaction. ExecuteRequest reuses the open connection only while the connection string and
 * point-of-sale settings still match. Otherwise it closes and reconfigures the connection first.
 * Settings go through GetSetting, and events reach the owner only when it implements
 * IConnectionEvents.
 */
namespace App.Transactions {
  using System;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using App.Transactions;
  using Microsoft.VisualBasic.CompilerServices;

  internal sealed  class QuickBooksServer : ServerBase   , IConnectionListener , IDataReceiver , IClientManager {
    /// <summary>
    /// Connection string last applied to the connection. ExecuteRequest compares each request's
    /// string against it to decide whether the open connection can be reused. Reset clears it.
    /// </summary>
    private string currentConnectionString;

    /// <summary>
    /// Releases the token that LogonUser hands back in Authorize, so validating a password leaves
    /// no handle open.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint="CloseHandle", CharSet=CharSet.Auto)]
    internal static extern bool CloseHandle(IntPtr handle);
    /// <summary>
    /// Authorize uses this for clients whose auth mode is 1. It only checks whether the returned
    /// token is non-zero and ignores the return value.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint="LogonUser", SetLastError=true)]
    public static extern bool LogonUser(string username, string domain, string password, int logonType, int logonProvider, out IntPtr token);
    // parent component
    private IConnectionEvents events=null;

    /// <summary>
    /// Registered users, in the order AddClient added them. An index into this list is the client
    /// index carried in RequestState.Position; -1 means no registered user matched.
    /// </summary>
    private NativeList clients = new NativeList();

    // persistent connection persistent properties
    private string defaultConnectionString="";
    /// <summary>
    /// Passed to the connection as "AuthFlags=" before every request. It is set through the
    /// DefaultAuthFlags or AuthFlags setting.
    /// </summary>
    private int authFlags=0;

    // persistent connection object
    private QueryRequest connection=null;
    /// <summary>
    /// When true, Authorize calls LogonUser with logon type 2 instead of 3.
    /// </summary>
    private bool useInteractiveLogon=false;

    // other
    private string allowedClients="";
    /// <summary>
    /// Password expected from the unregistered "\localuser\" account. When TextUtility.fL is true
    /// for this value, the expected password comes from AccountingConnection.GetLocalAuth instead.
    /// </summary>
    private string localAuth="";
    /// <summary>
    /// When false, NotifyRequestProcessed returns at once and ClientConnected leaves LastUpdated
    /// unset.
    /// </summary>
    private bool logLastRequest=false;
    /// <summary>
    /// When set, ProcessRequest checks the body against the X-AcctSyncMIC header value before doing
    /// anything else.
    /// </summary>
    private bool enableChecksum=false;
    /// <summary>
    /// Holds one RequestState per live socket, looked up by connection id. ClientConnected adds it
    /// and ClientDisconnected removes it.
    /// </summary>
    private NativeList requests = new NativeList();

    // constructors

    public QuickBooksServer(object owner, object context)
        : base( owner,  context) {
      // Owner events are optional. Every Raise method does nothing when events is null.
      if(owner is IConnectionEvents)	events = (IConnectionEvents)(owner);
      // Must be created before Reset runs, because Reset calls IsConnected and ResetResponse on
      // it.
      connection = new QueryRequest(this, context);
      Reset();
    }
    // public interface

    public NativeList GetConnections() {
      // Returns the live list, not a copy. Reset replaces the field, so a reference taken before
      // Reset no longer tracks the clients in use.
      return clients;
    }

    public bool IsConnected() {
      // Counts the connection as open whenever the string from Processor.Sw() is non-empty.
      return (connection.Processor.Sw().Length>0);
    }

    public int GetRequestId() {
      return G();
    }

    public bool IsLoggedOn() {
      return (QN()==1) ? true : false;
    }

    public string GetAllowedClients() {
      return allowedClients;
    }

    public string GetLocalAuth() {
      return localAuth;
    }

    public bool GetLogLastRequest() {
      return logLastRequest;
    }

    public void SetLogLastRequest(bool value) {
      logLastRequest = value;
    }

    public void SetAllowedClients(string value) {
      allowedClients = value;
    }

    public void SetLocalAuth(string value) {
      localAuth = value;
    }

    public void SetTimeout(int timeout) {
      if(timeout == 0)throw new NativeException(105, "Invalid timeout. All connections must be synchronous.");
      base.e(timeout);
    }

    public void SetConnected(bool connected) {
      if(connected) {
        WI(1);
      }
      else {
        NO(false);
        WI(3);
      }
    }

    /// <summary>
    /// Shuts the server down before closing the connection, so no request can reopen the connection
    /// in between. It then restores defaults, including the 30-second timeout.
    /// </summary>
    public override void Reset() {
      Shutdown();
      if(IsConnected())connection.CloseConnection();
      NO(false);
      WI(3);
      NC(2080);
      connection.ResetResponse();
      ((ISessionCommands)(connection)).x("ParseResponse=False");

      // Together with the close above, this makes the next ExecuteRequest apply its own connection
      // string instead of reusing a stale one.
      currentConnectionString = "";
      defaultConnectionString = "";
      authFlags = 0;
      SetTimeout(30);
      // Registered users are discarded here, so AddClient must be called again after every Reset.
      clients = new NativeList();
    }

    /// <summary>
    /// The finally block closes the connection even when b() throws.
    /// </summary>
    public void Shutdown() {
      RaiseStatus("", "Shutting down server.");
      try {
        b();
      }
      finally {
        if(IsConnected())connection.CloseConnection();
      }
    }

    internal protected override void StartPolling() {
      // The polling thread starts only when the PersistentIdleTimeout value, read through
      // Processor.Sd, is non-zero.
      if(connection.Processor.Sd()!=0) {
        System.Threading.Thread pollThread = new System.Threading.Thread(new System.Threading.ThreadStart(PollConnection));
        pollThread.Start();
      }
      base.StartPolling();
    }

    // inner workings

    private void PollConnection() {
      // Spins without sleeping until m becomes true, then polls for as long as m stays true.
      while(!m) {
      }
      while(m) {
          // Each pass runs under xo. Once m is cleared it calls Processor.SH on an open connection
          // and ends the thread. Otherwise it calls SF and Sp and sleeps 100 ms while still
          // holding the lock.
          lock (this.xo) {
          if(!m) {
            if(IsConnected()) {
              connection.Processor.SH();
              SyncUtility.P(xo);
            }
            break; 
          }
          connection.Processor.SF();
          connection.Processor.Sp();
          SyncUtility.P(xo);
          System.Threading.Thread.Sleep(100);
          }
      }
    }

    /// <summary>
    /// Prefixes a timestamp and, for a real connection id, the remote host. Example: LogStatus("",
    /// "Opened...") raises status for "-1" with "[MM/dd/yyyy HH:mm:ss] Opened...".
    /// </summary>
    private void LogStatus(string connectionId, string message) {
      string timestamp = DateFormatter.F(System.DateTime.Now, "MM/dd/yyyy HH:mm:ss");
      string line = "[" + timestamp;
      if(!(connectionId.Equals("-1") || connectionId.Length <= 0))line += " - " + GetRemoteHost(connectionId);
      line += "] " + message;
      RaiseStatus(connectionId.Length>0 ? connectionId : "-1", line);
    }

    /// <summary>
    /// Appends the user and host only when both the connection id and clientIndex are real. The
    /// elapsed time is formatted to two decimals, so a request started 1.5 s earlier ends in " in
    /// 1.50 seconds.".
    /// </summary>
    private void NotifyRequestProcessed(string connectionId, string result, System.DateTime started, int clientIndex) {
      if(! GetLogLastRequest())return; 
      string time = DateFormatter.F(System.DateTime.Now, "HH:mm:ss");
      string line = "[NOTIFY] Last request processed at " + time + " ";
      if(!((connectionId.Equals("-1") || connectionId.Length <= 0) || clientIndex==-1)) {
        ConnectionOptions client = (ConnectionOptions)(clients.s(clientIndex));
        line += "(from " + client.GetUserName() + "@" + GetRemoteHost(connectionId) + ") ";
      }
      line += result;
      System.TimeSpan elapsed = System.DateTime.Now-started;
      double seconds = elapsed.TotalMilliseconds/1000;
      line += " in " + seconds.ToString("0.00") + " seconds.";
      RaiseStatus(connectionId, line);
    }

    /// <summary>
    /// Brings the shared connection in line with the request, then dispatches on interactionType.
    /// Any type not handled below returns "".
    /// </summary>
    private string ExecuteRequest(string request, string connectionString, int interactionType, bool qbpos, bool qbposPractice, string qbposVersion, int delayAfterOpen, string userName, bool allowForceClose) {
      string result = "";

      // A missing or -1 interaction type is treated as 0, a plain request import.
      if(interactionType == -1)interactionType = 0;

      // Switching between point-of-sale and regular mode always needs a fresh connection, so it is
      // closed and its response state reset.
      if(qbpos != ((AccountingConnection)connection).IsQbposMode()) {
        connection.CloseConnection();
        connection.ResetResponse();
        ((ISessionCommands)(connection)).x("ParseResponse=False");
      }

      if(IsConnected() && qbpos) {
        // In point-of-sale mode, a change in the practice flag or the version also forces a
        // reconnect.
        if(qbposPractice != connection.Processor.Sy() || ! qbposVersion.Equals(connection.Processor.ST())) {
          connection.CloseConnection();
          connection.ResetResponse();
          ((ISessionCommands)(connection)).x("ParseResponse=False");
        }
      }

      if(IsConnected()) {
        // A request with a different connection string cannot share the open connection.
        if(! currentConnectionString.Equals(connectionString)) {
          connection.CloseConnection();
          connection.ResetResponse();
          ((ISessionCommands)(connection)).x("ParseResponse=False");
        }
      }

      // A new string is applied only while disconnected, so currentConnectionString always matches
      // what the connection was configured with.
      if(!(IsConnected())) {
        connection.SetConnectionString(connectionString);
        ((ISessionCommands)(connection)).x("ParseResponse=False");
        currentConnectionString = connectionString;
      }

      ((ISessionCommands)(connection)).x("AuthFlags=" +  authFlags);
      // Mode, open delay and point-of-sale options are reapplied on every call, even when the
      // connection is reused.
      connection.SetQbposMode(qbpos);
      connection.Processor.L(delayAfterOpen);
      if(qbpos) {
        connection.Processor.R(qbposPractice);
        connection.Processor.x(qbposVersion);
      }
      switch(interactionType) {
        case 103:

          result = connection.GetDllVersion();
          break;
        case 104:

          result = connection.GetSupportedVersions();
          break;
        case 1:

          result = connection.GetOpenCompanyFile();
          break;
        case 0:

          try {
            // Type 0 imports the request. On failure the connection is closed so the next request
            // reopens it, and the exception goes back to ProcessRequest, which answers 517.
            result = connection.ImportAcctSync(request);
          }
          catch(Exception ex) {
            connection.CloseConnection();
            this.LogStatus("-1", "QuickBooks Error: " + ex.Message);
            this.LogStatus("", "Closed persistent connection to QuickBooks.");
            throw ex;
          }
          break;
        case 101:

          // Type 101 opens a persistent connection only when none is open, and returns "".
          if(!(IsConnected())) {
            connection.OpenConnection();
            this.LogStatus("", "Opened persistent connection to QuickBooks.");
          }
          break;
        case 102:

          // Type 102 ignores the close when X-AllowForceClose was true and the persistent idle
          // timeout is above zero. Otherwise it closes any open connection.
          if(allowForceClose && connection.Processor.Sd()>0) {
            this.LogStatus("", "Persistent connection enabled, ignoring close connection request.");
          }
          else {
            if(IsConnected())connection.CloseConnection();
            this.LogStatus("", "Closed persistent connection to QuickBooks.");
          }
          break;
        case 105:

          // Type 105 opens and immediately closes a connection to test whether access is granted
          // for this user.
          try {
            this.LogStatus("", string.Format("Authorizing connection to QuickBooks (User {0}).", userName));
            connection.OpenConnection();
            connection.CloseConnection();
            this.LogStatus("", string.Format("Authorization to QuickBooks succeeded (User {0}).", userName));
          }
          catch(Exception ex) {
            connection.CloseConnection();
            this.LogStatus("-1", "Authorization to QuickBooks failed: " + ex.Message);
            throw ex;
          }
          break;
        case 106:

          // Type 106 returns "0" when no connection is open or when any error occurs. A positive
          // status means the open company file differs from the requested one.
          int fileStatus = 0;

          if(IsConnected()) {
            try {
              connection.SetConnectionString(connectionString);
              this.LogStatus("", "Getting company file status.");
              fileStatus = connection.CompareOpenCompanyFile();
              this.LogStatus("", "Finished getting company file status.");
              if(fileStatus>0) {
                this.LogStatus("-1", "The specified company file is different from the currently open company file. Specified company file: " + connection.GetCompanyFile());
              }
            }
            catch(Exception) {
            }
          }

          result = "" + fileStatus;
          break;
      }
      return result;
    }

    /// <summary>
    /// DataIn calls this once the body reaches its declared length. Every exit path sends a
    /// response and closes the client. The order is checksum, host check, read-only check,
    /// connection string assembly, execution, reply.
    /// </summary>
    private void ProcessRequest(string connectionId) {
      string payload = "";
      string response = "";
      string result = "";

      RequestState state = null;

      try {
        // Any failure to find the state is logged, and the request is dropped without a response.
        state = (RequestState)(requests.s(requests.IndexOf(connectionId)));
      }
      catch(Exception) {
        this.LogStatus(connectionId, "No data at specified ConnectionId. (ProcessXMLRequest)");
        return;
      }

      payload = state.Message;

      // check (and adjust) required parameters

      if(enableChecksum) {
        try {
          // A QbStatus from the checksum comparison turns into a 400 reply.
          Checksum.VerifyChecksum(payload,state.Reference);
        }
        catch(QbStatus) {

          response = "HTTP/1.0 400 Bad Request\r\n";

          response += "Connection: close\r\n";

          response += "\r\n\r\n";

          c(connectionId, TextUtility.fM(response));
          this.LogStatus(connectionId, "Integrity check failed, request was refused.");
          NotifyRequestProcessed(connectionId, "refused: integrity check failed", state.LastUpdated, state.Position);
          CloseClient(connectionId, false);
          return;
        }
      }

      string connectionString = defaultConnectionString;
      int clientIndex = state.Position;
      string userName = "";
      // Registered-user path: Authorize has already stored the matched index in state.Position.
      if(!(clientIndex==-1)) {
        ConnectionOptions client = (ConnectionOptions)(clients.s(clientIndex));
        SetAllowedClients(this.GetAllowedClients());
        // The client is refused with 403 when o rejects the Ti() value of this connection's remote
        // endpoint.
        if(!o(((RemoteEndpoint)(base.U()[connectionId])).Ti())) {

          response = "HTTP/1.0 403 Forbidden\r\n";

          response += "Connection: close\r\n";

          response += "\r\n\r\n";

          c(connectionId, TextUtility.fM(response));
          this.LogStatus(connectionId, "Request refused: The IP address is not allowed.");
          NotifyRequestProcessed(connectionId, "refused: The IP address is not allowed", state.LastUpdated, clientIndex);
          CloseClient(connectionId, false);
          return;
        }
        // Read-only users, flagged through the ReadOnly setting, may only send queries for
        // interaction type 0 or -1. Other interaction types pass this check.
        if(client.GetUseSecureChannel() && (state.Revision==0 || state.Revision==-1) && ! IsReadOnlyRequest(connectionId, payload)) {

          response = "HTTP/1.0 403 Forbidden\r\n";

          response += "Connection: close\r\n";

          response += "\r\n\r\n";

          c(connectionId, TextUtility.fM(response));
          this.LogStatus(connectionId, "Request refused: The user account is read-only and the current request would modify QuickBooks data.");
          NotifyRequestProcessed(connectionId, "refused: The user account is read-only and the current request would modify QuickBooks data", state.LastUpdated, clientIndex);
          CloseClient(connectionId, false);
          return;
        }

        // The registered user's stored token replaces the default connection string.
        connectionString = client.GetToken();
        userName = client.GetUserName();
      }
      else {
        // Local-user path: allowedClients is set to "localhost" only for the o check and then
        // restored, so only local hosts pass.
        string savedAllowedClients = this.GetAllowedClients();
        SetAllowedClients("localhost");
        bool localAllowed = o(((RemoteEndpoint)(base.U()[connectionId])).Ti());
        SetAllowedClients(savedAllowedClients);
        if(!localAllowed) {

          response = "HTTP/1.0 403 Forbidden\r\n";

          response += "Connection: close\r\n";

          response += "\r\n\r\n";

          c(connectionId, TextUtility.fM(response));
          this.LogStatus(connectionId, "Request refused: The IP address is not allowed.");
          NotifyRequestProcessed(connectionId, "refused: The IP address is not allowed", state.LastUpdated, clientIndex);
          CloseClient(connectionId, false);
          return;
        }

        // The user name is decoded again from the Authorization value. It is used only in
        // ExecuteRequest's authorization log lines.
        string credentials = state.Owner.Trim();
        if(credentials.StartsWith("Basic "))credentials = credentials.Substring(6).Trim();
        credentials = TextUtility.fU(TextUtility.e(TextUtility.fM(credentials))).Trim();

        string headerUser = HeaderParser.h(credentials);
        userName =  headerUser;

      }

      // end of parameter checks

      if(!(connectionString.ToLower().IndexOf("applicationname=")!=-1 || !(state.Name.Length>0))) {
        if(connectionString.Length>0) {
          connectionString += " ";
        }
        connectionString += "ApplicationName=" + QuoteValue(state.Name);
      }
      // The same rule adds the company file from X-AcctSyncCompanyFile.
      if(!(connectionString.ToLower().IndexOf("companyfile=")!=-1 || !(state.Code.Length>0))) {
        if(connectionString.Length>0) {
          connectionString += " ";
        }
        connectionString += "companyfile=" + QuoteValue(state.Code);
      }

      try {
        // RequestState fields map to parameters: Revision is the interaction type, IsReady the
        // point-of-sale flag, IsLocked practice, Format version, Level the open delay, IsDirty
        // allow-force-close.
        result = ExecuteRequest(payload,connectionString,state.Revision,state.IsReady,state.IsLocked,state.Format,state.Level,userName,state.IsDirty);
      }
      catch(Exception ex) {
        string message = "Error: " + ex.Message;
        this.LogStatus(connectionId,message);

        // The error text appears in both the status line and the body.
        response = "HTTP/1.0 517 Server " + message + "\r\n";

        response += "X-AcctSyncConnectorVersion: 2.0\r\n";

        response += "\r\n" + message + "\r\n";

        c(connectionId, TextUtility.fM(response));
        NotifyRequestProcessed(connectionId,"failed: " + ex.Message,state.LastUpdated,clientIndex);
        CloseClient(connectionId,false);
        return;
      }

      response = "HTTP/1.0 200 OK\r\n";

      response += "Content-Type: text/plain\r\n";

      response += "X-AcctSyncConnectorVersion: 2.0\r\n";

      // The length includes the trailing CRLF after the result, so a 10-character result declares
      // 12.
      response += "Content-Length: " + (result.Length+2) + "\r\n";

      response += "\r\n" + result + "\r\n";

      try {
        c(connectionId, TextUtility.fM(response));
      }
      catch(NativeException ex) {
        this.LogStatus(connectionId, "Send Error: " + ex.Message);
        NotifyRequestProcessed(connectionId, "failed: " + ex.Message, state.LastUpdated, clientIndex);
        CloseClient(connectionId, false);
        return;
      }
      // Response handlers fire only after the send succeeds.
      RaiseResponse(connectionId, clientIndex, result);
      NotifyRequestProcessed(connectionId, "completed", state.LastUpdated, clientIndex);
      CloseClient(connectionId, false);
    }

    private static string QuoteValue(string value) {
      // Embedded double quotes are removed rather than escaped: my"app becomes "myapp".
      return "\"" + value.Replace("\"", "") + "\"";
    }

    private void CloseClient(string connectionId, bool force) {
      base.f(connectionId).Wa(force);
    }

    /// <summary>
    /// The length counts from the start of the text. ClientConnected sends 2 for "\r\n" and DataIn
    /// sends 0 for "".
    /// </summary>
    private void SendText(string connectionId, string text, int length) {
      base.f(connectionId).H(TextUtility.fM(text),0,length);
    }

    private string GetRemoteHost(string connectionId) {
      return base.f(connectionId).Ti();
    }

    /// <summary>
    /// Drives the per-socket state in Count. 4 waits for the request line, 2 reads headers, 3
    /// collects the body, and 0 ignores anything more. Each call wraps only the data just received.
    /// </summary>
    internal protected override void DataIn(string connectionId, byte[] data, bool endOfLine) {
      RequestBuffer buffer = new RequestBuffer();
      buffer.W(data);

      RequestState state = null;
      try {
        state = (RequestState)(requests.s(requests.IndexOf(connectionId)));
      }
      catch(Exception) {
        this.LogStatus(connectionId, "No data at specified ConnectionId (DataIn).");
        return;
      }

      switch(state.Count) {
        // Only a request line containing "POST / HTTP" moves on to header parsing. Anything else
        // gets 405.
        case 4:
          if(buffer.L("POST / HTTP")!=-1)
            state.Count=2;
          else {
            this.LogStatus(connectionId, "Invalid request refused: " + buffer.t());
            c(connectionId, TextUtility.fM("HTTP/1.0 405 Method Not Allowed\r\nAllow: POST\r\nConnection: close\r\n\r\n\r\n"));
            NotifyRequestProcessed(connectionId, "refused, invalid request", state.LastUpdated, state.Position);
            CloseClient(connectionId, false);
            if(state!=null) state.Count=0;
          }
          break;
        case 2:
          // Every header line is raised to handlers before its name is matched case-insensitively.
          string header = HeaderParser.h(buffer.t());
          string value = HeaderParser.D(buffer.t());
          RaiseHeader(connectionId, header, value);
          header = header.ToLower();
          // Values land in fields whose names don't describe them. Retries holds Content-Length,
          // Owner the Authorization value, Revision the interaction type, and Reference the
          // checksum.
          if(header.Equals("content-length"))state.Retries = L(value.Trim());
          else if(header.Equals("authorization"))state.Owner = value.Trim();
          else if(header.Equals("x-qbxmlversion"))state.Label = value.Trim();
          else if(header.Equals("x-acctsyncversion"))state.Description = value.Trim();
          else if(header.Equals("x-acctsyncinteractiontype"))state.Revision = L(value.Trim());
          else if(header.Equals("x-acctsyncapplicationname"))state.Name = value.Trim();
          else if(header.Equals("x-acctsynccompanyfile"))state.Code = value.Trim();
          else if(header.Equals("x-acctsyncconnectionmode"))state.Index = L(value.Trim());
          else if(header.Equals("x-acctsyncmic"))state.Reference = value.Trim();
          else if(header.Equals("x-acctsyncauthflags"))state.Title = value.Trim();
          else if(header.Equals("x-qbpos"))state.IsReady = value.ToLower().Equals("true");
          else if(header.Equals("x-qbpospractice"))state.IsLocked = value.ToLower().Equals("true");
          else if(header.Equals("x-qbposversion"))state.Format = value.Trim();
          else if(header.Equals("x-delayafteropen"))state.Level = L(value.Trim());
          else if(header.Equals("x-allowforceclose"))state.IsDirty = value.ToLower().Equals("true");

          else if(buffer.P()==0) {
            // A line matching no header name, for which buffer.P() is 0, ends the headers. A
            // missing or zero content length is refused with 411; otherwise the body starts empty.
            if(state.Retries==0) {
              this.LogStatus(connectionId, "Invalid request refused: missing content-length.");
              c(connectionId, TextUtility.fM("HTTP/1.0 411 Length Required\r\nConnection: close\r\n\r\n\r\n"));
              NotifyRequestProcessed(connectionId, "refused, invalid request", state.LastUpdated, state.Position);
              CloseClient(connectionId, false);
              state.Count=0;
              break;
            }
            state.Count=3;
            SendText(connectionId, "", 0);
            state.Message = "";

          }
          break;
        case 3:
          // Authorize runs on every body chunk and answers 401 itself on failure. Example: with
          // Content-Length 120 and chunks of 80 and 40, processing starts after the second chunk.
          if(Authorize(connectionId, state)==true) {
            state.Message += buffer.t();
            RaiseRequest(connectionId, state.Position, buffer.t());

            if(state.Message.Length >= state.Retries)ProcessRequest(connectionId);
          }
          break;
      }
    }

    /// <summary>
    /// Returns the first user whose name TextUtility.c matches, or -1 if none does. With duplicate
    /// names, the first one added wins.
    /// </summary>
    private int FindClientIndex(string userName) {
      int found = -1;
      int index = 0;

      while(index < clients.L()) {
        ConnectionOptions client = (ConnectionOptions)clients.s(index);
        if(TextUtility.c(client.GetUserName(),userName)) {
          found = index;
          break;
        }
        index++;
      }

      return found;
    }

    private bool Authorize(string connectionId, RequestState state) {
      // Cleared first so a failed check never leaves a client index behind.
      state.Position=-1;

      string credentials = state.Owner.Trim();
      if(credentials.StartsWith("Basic ")) {
        credentials = credentials.Substring(6).Trim();
      }
      credentials = TextUtility.fU(TextUtility.e(TextUtility.fM(credentials))).Trim();
      string userName = HeaderParser.h(credentials);
      string password = HeaderParser.D(credentials);
      if(userName==null) {
        userName = "";
      }
      if(password==null) {
        password = "";
      }
      // A one-element array, so that RaiseAuthorization handlers can change the decision.
      bool[] authorized = new bool[] {
        false
      };

      int clientIndex = -1;

      try {
        clientIndex = FindClientIndex(userName);
        if(!(clientIndex == -1)) {
          ConnectionOptions client = ((ConnectionOptions)(clients.s(clientIndex)));
          if(client.GetAuthMode() == 1) {

            string domain = "";
            string account = userName;
            int separator = account.IndexOf("\\");
            if(separator > -1) {
              domain = account.Substring(0, separator);
              account = account.Substring(separator + 1);
            }

            IntPtr token=IntPtr.Zero;
            // The login only validates the password. The token is closed at once and never used.
            LogonUser(account, domain, password, (!(useInteractiveLogon)) ? 3 : 2, 0,out token);
            if ((token != IntPtr.Zero))
            {
              authorized[0] = true;
              CloseHandle(token);

            }
            else
            {
              FireStatus(StatusMessages.i());
              authorized[0] = false;
            }
          }
          else {
            // If the plain password doesn't match, it is run through MessageBuilder and
            // MessageSender and the result is compared, so the stored value may take either form.
            if(!password.Equals(client.GetPassword())) {
              MessageBuilder builder = new MessageBuilder(null, new object());
              builder.s(2);
              builder.x(true);
              builder.M(TextUtility.fN(password));
              builder.V();

              MessageSender sender = new MessageSender((object)null, new object());
              sender.x(builder.c());
              sender.acp = 8;
              sender.U();

              if(TextUtility.z(sender.M()).Equals(client.GetPassword())) {
                authorized[0] = true;
              }
            }
            else {
              authorized[0] = true;
            }
          }

        }
        else {

          // An unregistered name is accepted only as "\localuser\" with a non-empty password.
          // Every other name stays unauthorized.
          if(userName.Equals("\\localuser\\") && !password.Equals("")) {
            authorized[0] = false;

            // A failure to read the expected local password is logged as a warning and leaves the
            // request unauthorized.
            if(TextUtility.fL(GetLocalAuth())) {
              try {
                authorized[0] = password.Equals(AccountingConnection.GetLocalAuth(TextUtility.c(((ISessionCommands)this).x("UseHKCU"), "true")));
              }
              catch(Exception ex) {
                this.LogStatus(connectionId, "Warning: " + ex.Message);
              }
            }
            else
              authorized[0] = password.Equals(GetLocalAuth());
          }

        }
      }
      catch(Exception) {
        // Any exception during the checks denies access.
        authorized[0] = false;
      }
      RaiseAuthorization(connectionId, clientIndex, userName, password, authorized);
      if(!(authorized[0])) {

        string response = "HTTP/1.0 401 Authorization Required\r\n";

        response += "WWW-Authenticate: Basic realm=\"IBizQB Remote Connector\"\r\n";

        response += "Connection: close\r\n";

        response += "\r\n\r\n";

        c(connectionId, TextUtility.fM(response));
        this.LogStatus(connectionId, "Connection refused: " + userName);
        NotifyRequestProcessed(connectionId, "refused: authorization required", state.LastUpdated, clientIndex);
        CloseClient(connectionId, false);
        return false;
      }
      // On success, Position holds the matched index, or -1 for the local user. ProcessRequest
      // branches on this value.
      state.Position = clientIndex;

      return true;
    }

    /// <summary>
    /// Returns true only if every message under the root's QBXMLMsgsRq or QBPOSXMLMsgsRq element
    /// ends in "QueryRq". Example: CustomerQueryRq plus InvoiceAddRq gives false. A missing path,
    /// no messages or a parse error also gives false.
    /// </summary>
    private bool IsReadOnlyRequest(string connectionId, string request) {
      try {
        QbXmlRequest xml = new QbXmlRequest();
        xml.t(true);
        xml.U(request);

        string path = "/" + ((AccountingConnection)(connection)).GetRootElementName() + "/" + ((((AccountingConnection)(connection)).IsQbposMode()) ? "QBPOSXMLMsgsRq" : "QBXMLMsgsRq");
        if(xml.hN(path)) {
          xml.he(path);

          int count = xml.si();
          if(count > 0) {
            NativeList messages = xml.W();

            for(int i = 0; i < count; i++) {
              RequestMessage message = (RequestMessage)(messages.i(i));
              string messageName = message.U();
              if(!(messageName.EndsWith("QueryRq")))return false;
            }

            return true;
          }
          else {
            this.LogStatus(connectionId, "Error when checking if request is read-only: invalid request.");
            return false;
          }
        }
        else {
          this.LogStatus(connectionId, "Error when checking if request is read-only: invalid request.");
          return false;
        }
      }
      catch(Exception ex) {
        this.LogStatus(connectionId, "Error when checking if request is read-only: " + ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Names are not checked for duplicates, and FindClientIndex always uses the earliest match.
    /// </summary>
    public void AddClient(string userName, string password, string connectionString, int authMode) {
      clients.Add(new ConnectionOptions(userName, password, connectionString, authMode));
    }

    /// <summary>
    /// Each socket starts in state 4, waiting for a request line. LastUpdated is recorded only when
    /// logging is on.
    /// </summary>
    internal protected override void ClientConnected(string connectionId, int statusCode, string description) {
      this.LogStatus(connectionId, "Client has connected.");
      SendText(connectionId, "\r\n", 2);
      if(events != null)events.FireConnected(connectionId, statusCode, description);

      RequestState state = new RequestState(connectionId, 4);
      if(GetLogLastRequest())state.LastUpdated = System.DateTime.Now;
      requests.h(state);
    }

    internal protected override void ClientDisconnected(string connectionId, int statusCode, string description) {
      this.LogStatus(connectionId, "Client has disconnected.");
      try {
        // The disconnected event fires even if removing the state throws.
        requests.U(requests.IndexOf(connectionId));
      }
      finally {
        if(events != null)events.FireDisconnected(connectionId, statusCode, description);
      }
    }

    internal protected void RaiseStatus(string connectionId, string message) {
      if(events != null)events.FireStatus(connectionId, message);
    }

    internal protected void RaiseAuthorization(string connectionId, int clientIndex, string user, string password, bool[] accept) {
      if(events != null)events.FireAuthorization(connectionId, clientIndex, user, password, accept);
    }

    internal protected void RaiseRequest(string connectionId, int clientIndex, string request) {
      if(events != null)events.FireRequest(connectionId, clientIndex, request);
    }

    internal protected void RaiseResponse(string connectionId, int clientIndex, string response) {
      if(events != null)events.FireResponse(connectionId, clientIndex, response);
    }

    internal protected void RaiseHeader(string connectionId, string field, string value) {
      if(events != null)events.FireHeader(connectionId, field, value);
    }

    /// <summary>
    /// Warnings are dropped.
    /// </summary>
    public void FireWarning(int code, string message)
    {
    }

    public void FireStatus(string message)
    {
      RaiseStatus("-1", message);
    }

    /// <summary>
    /// When setting.Q() is true, each branch returns the current value; otherwise it stores the new
    /// one and returns "". Names not handled here go to the base class.
    /// </summary>
    internal protected override string GetSetting(ConnectorSettings setting) {
      if(setting.G("DefaultAuthFlags") || setting.G("AuthFlags")) {
        if(setting.Q())return authFlags + "";
        authFlags = setting.A();
      }
      else if(setting.G("DefaultConnectionString")) {
        if(setting.Q())return defaultConnectionString;
        defaultConnectionString = setting.F();
      }
      else if(setting.G("ConnectedToQB")) {
        if(setting.Q())return (IsConnected()) ? "True" : "False";
        else {
          // Setting ConnectedToQB to false closes the connection. Setting it to true opens one
          // with the default connection string and fails with 104 if one is already open.
          if(!(setting.M())) {                       // disconnecting
            connection.CloseConnection();
            return "";
          }
          else {                                // connecting
            if(IsConnected())throw new NativeException(104, "Already connected to QuickBooks.");
            connection.SetConnectionString(defaultConnectionString);
            connection.OpenConnection();
            this.LogStatus("", "Opened persistent connection to QuickBooks.");
            return "";
          }
        }
      }
      else if(setting.G("UseInteractiveLogon")) {
        if(setting.Q())return this.useInteractiveLogon + "";
        this.useInteractiveLogon = setting.M();
      }
      else if(setting.G("PersistentIdleTimeout")) {
        if(setting.Q())return connection.Processor.Sd() + "";
        connection.Processor.b(setting.A());
      }
      else if(setting.G("IdleTimeout")) {
        if(setting.Q())return connection.Processor.SC() + "";
        connection.Processor.t(setting.A());
      }
      else if(setting.G("QBPOS")) {
        if(setting.Q())return connection.Processor.SI() + "";
        connection.Processor.Q(setting.M());
      }
      else if(setting.G("QBPOSVersion")) {
        if(setting.Q())return connection.Processor.ST();
        connection.Processor.x(setting.F());
      }
      else if(setting.G("QBPOSComputerName")) {
        if(setting.Q())return connection.Processor.SS();
        connection.Processor.c(setting.F());
      }
      else if(setting.G("QBPOSPractice")) {
        if(setting.Q())return connection.Processor.Sy() + "";
        connection.Processor.R(setting.M());
      }
      else if(setting.G("DelayAfterOpen")) {
        if(setting.Q())return connection.Processor.SO() + "";
        connection.Processor.L(setting.A());
      }
      else if(setting.G("ReadOnly")) {
        // ReadOnly is indexed by setting.U() into the client list. An index out of range returns
        // "" for both reads and writes.
        int index = setting.U();
        if(!(index >= 0 && index < clients.L()))return "";
        ConnectionOptions client = (ConnectionOptions)(clients.i(index));
        if(setting.Q())return (client.GetUseSecureChannel()) ? "True" : "False";
        client.SetUseSecureChannel(setting.M());
      }
      else if(setting.G("AllowedClients")) {
        if(setting.Q())return GetAllowedClients();
        SetAllowedClients(setting.F());
      }
      else if(setting.G("LogLastRequest")) {
        if(setting.Q())return (GetLogLastRequest()) ? "True" : "False";
        SetLogLastRequest(setting.M());
      }
      else if(setting.G("LocalAuth")) {
        if(setting.Q())return GetLocalAuth();
        SetLocalAuth(setting.F());
      }
      else if(setting.G("EnableCheckSum")) {
        if(setting.Q())return (enableChecksum) ? "True" : "False";
        enableChecksum = setting.M();
      }
      else return base.GetSetting(setting);

      return "";
    }
  }

}
