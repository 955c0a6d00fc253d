/*
 * Runs requests against a local QuickBooks request processor or posts them over HTTP, with each
 * Send method handing its work to a separate STA worker thread and blocking until it finishes. A
 * Send method copies its arguments into fields, starts or reuses the worker, stores an action code
 * in pendingAction and waits in WaitForWorker. The worker's WorkerLoop runs the matching private
 * method, stores the result in response and sets the code back to zero. The caller and worker
 * share every field and coordinate through the syncRoot object given to the constructor. A
 * persistent session stays open between calls while ticket is non-empty, and the timeout checks
 * close it once its tick-count deadline passes. ConnectionOptions holds login settings, and
 * RequestState is a set of public fields matched against strings by its Key.
 */
using System;
using System.Web;
using System.Drawing;
namespace App.Transactions {
	/// <summary>Used by internal classes.</summary>
    internal sealed class RequestSession: IClientManager {
		/// <summary>
		/// Leaves syncRoot and connection null. WaitForWorker and WorkerLoop lock syncRoot, so an
		/// instance that will send requests must come from the two-argument constructor.
		/// </summary>
		public RequestSession() {
		}
		/// <summary>Used to specify the action the QuickBooks Request Processor is to perform.</summary>
		private string request; 
		/// <summary>
		/// Passed to OpenConnection, sent as a remote header when non-empty, and compared by
		/// NeedsReconnect to decide whether an open session can be reused.
		/// </summary>
		private string appId; 
		/// <summary>Used to specify the application name for the Remote Connection.</summary>
		private string appName; 
		/// <summary>Used to store the name of the file to be opened.</summary>
		private string companyFile; 
		/// <summary>
		/// Written by the worker thread and read by the Send methods once WaitForWorker returns.
		/// </summary>
		private string response;
		private string remoteUrl;
		/// <summary>
		/// Set by Cancel and cleared at the start of each Send call. When it is set, WaitForWorker
		/// returns a fixed error string instead of the response.
		/// </summary>
		private bool cancelled;
		/// <summary>
		/// Used only for remote posts; zero makes PostToRemoteConnector pass 30 instead.
		/// </summary>
		private int timeout;
		private int interactionType;
		private int connectionMode;
		private int delayAfterClose;
		internal string LastErrorMessage = "";
		private string qbxmlVersion = "";
		private string recordFile = "";
		private string rawData = "";
		private string integratorName = "QuickBooks Integrator - www.integrator.example";
		/// <summary>
		/// The action the worker runs next: 1 local request, 2 remote post, 3 open session, 4 close
		/// session, 5 raw post, 0 nothing pending.
		/// </summary>
		private int pendingAction = 0;
		private int authFlags = 0;
		private bool forceClose = false;
		/// <summary>
		/// Stored as 1 for required and 2 for optional, the codes passed to the processor in
		/// OpenSession.
		/// </summary>
		private int userMessageMode = 2;
		/// <summary>
		/// Stored as 1 required, 2 optional or 3 not needed.
		/// </summary>
		private int personalDataMode = 2;
		private bool isPos = false;
		private string posVersion = "11";
		private string posPracticeId = "";
		private bool posPractice = false;
		private bool keepRunning = false;
		private string user; 
		private string password; 
		private bool acceptAnyCert = false;
		private int delayAfterOpen = 0;
		private bool allowForceClose = false;
		private ConnectionBase connection;
		/// <summary>
		/// WorkerLoop keeps running only while this is true; clearing it lets the thread exit on
		/// its next pass.
		/// </summary>
		private bool workerActive = false;
		private byte[] trustedCert;
		private object syncRoot;
		private System.Threading.Thread workerThread;
		private IConfigStore processor = null;
		/// <summary>
		/// A non-empty ticket means a session with a company file is open; every open-state check
		/// in this class tests for the empty string.
		/// </summary>
		private string ticket = "";
		private string lastOpenError = "";
		/// <summary>
		/// Both timeouts are kept in milliseconds, and both deadlines are Environment.TickCount
		/// values; a zero deadline means no deadline is armed.
		/// </summary>
		private int persistentTimeout = 0;
		private int persistentDeadline = 0;
		private int connectionTimeout = 0;
		private int connectionDeadline = 0;
		public void SetAuthFlags(int h) {
			authFlags = h;
		}
		public int GetAuthFlags() {
			return authFlags;
		}
		public void SetForceClose(bool h) {
			forceClose = h;
		}
		public bool GetForceClose() {
			return forceClose;
		}
		public void SetIntegratorName(string h) {
			integratorName = h;
		}
		public string GetIntegratorName() {
			return integratorName;
		}
		public void SetUserMessageMode(string h) {
			// A null value is treated as empty and matching ignores case, so "UMPRequired" stores
			// 1. An unrecognised value leaves the current mode unchanged.
			h = (h == null ? "": h.ToLower());
			if ( h.Equals("umpoptional") )
				userMessageMode = 2;
			else if ( h.Equals("umprequired") )
				userMessageMode = 1;
		}
		public string GetUserMessageMode() {
			// Any stored value other than 1 or 2 reads back as optional.
			switch ( userMessageMode ) {
			case 2:
				return "umpOptional";
			case 1:
				return "umpRequired";
			default:
				return "umpOptional";
			}
		}
		public void SetPersonalDataMode(string h) {
			h = (h == null ? "": h.ToLower());
			// Same matching as SetUserMessageMode: null counts as empty, case is ignored and
			// unknown names change nothing.
			if ( h.Equals("pdpnotneeded") )
				personalDataMode = 3;
			else if ( h.Equals("pdpoptional") )
				personalDataMode = 2;
			else if ( h.Equals("pdprequired") )
				personalDataMode = 1;
		}
		public string GetPersonalDataMode() {
			switch ( personalDataMode ) {
			case 3:
				return "pdpNotNeeded";
			case 2:
				return "pdpOptional";
			case 1:
				return "pdpRequired";
			default:
				return "pdpOptional";
			}
		}
		public void SetIsPos(bool h) {
			isPos = h;
		}
		public bool GetIsPos() {
			return isPos;
		}
		public void SetPosVersion(string h) {
			posVersion = h;
		}
		public string GetPosVersion() {
			return posVersion;
		}
		public void SetPosPracticeId(string h) {
			posPracticeId = h;
		}
		public string GetPosPracticeId() {
			return posPracticeId;
		}
		public void SetPosPractice(bool h) {
			posPractice = h;
		}
		public bool GetPosPractice() {
			return posPractice;
		}
		public int GetDelayAfterOpen() {
			return delayAfterOpen;
		}
		public void SetDelayAfterOpen(int h) {
			delayAfterOpen = h;
		}
		public void SetRecordFile(string h) {
			recordFile = h;
		}
		public string GetRecordFile() {
			return recordFile;
		}
		public void SetAllowForceClose(bool h) {
			allowForceClose = h;
		}
		public bool GetAllowForceClose() {
			return allowForceClose;
		}
		/// <summary>
		/// The lock object comes from the caller so that it can share it with the connection. The
		/// second argument becomes the connection only if it is a ConnectionBase.
		/// </summary>
		public RequestSession(object h, object k) {
			syncRoot = h;
			SetConnection(k);
		}
		public int GetPersistentTimeout() {
			// The timeout is set in seconds and stored in milliseconds: setting 30 stores 30000,
			// and this returns 30000 / 1000 = 30.
			return this.persistentTimeout / 1000;
		}
		public void SetPersistentTimeout(int h) {
			this.persistentTimeout = h * 1000;
		}
		public int GetConnectionTimeout() {
			return this.connectionTimeout / 1000;
		}
		public void SetConnectionTimeout(int h) {
			this.connectionTimeout = h * 1000;
		}
		public string GetSessionTicket() {
			return this.ticket;
		}
		private void StartWorker() {
			// The action code is cleared before the thread starts, and callers store their code
			// only after Start returns, so the new loop never sees a stale action.
			this.pendingAction = 0;
			this.workerActive = true;
			this.workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.WorkerLoop));
			// The apartment state has to be set before Start, because a thread's apartment cannot
			// change once it is running.
			this.workerThread.ApartmentState = System.Threading.ApartmentState.STA;
			this.workerThread.Start();
		}
		private string WaitForWorker() {
			// Holds the shared lock while polling and loops until the worker has reset
			// pendingAction to zero, calling connection.NX(100) on each pass.
			System.Threading.Monitor.Enter(this.syncRoot);
			try {
				for ( SyncUtility.P(this.syncRoot); this.pendingAction != 0;  ) 
					this.connection.NX(100);
			} finally {
				System.Threading.Monitor.Exit(this.syncRoot);
			}
			if ( this.cancelled ) 
				return "Error: 12345";
			return this.response;
		}
		private void SetConnection(object h) {
			// Any object that is not a ConnectionBase leaves connection null. Status, trace and
			// SSL events are then skipped, and proxy and firewall settings are not copied.
			if ( h is ConnectionBase ) 
				this.connection = (ConnectionBase)h;
			else 
				this.connection = null;
		}
		private void FireStatus(string h) {
			// Status text reaches the application only through an AccountingConnection; with any
			// other connection, messages are dropped.
			if ( this.connection != null && this.connection is AccountingConnection ) 
				((AccountingConnection)this.connection).RaiseStatus(h);
		}
		private bool IsTraceEnabled() {
			if ( this.connection != null && this.connection is AccountingConnection ) 
				return ((AccountingConnection)this.connection).IsDebugTrace();
			return false;
		}
		/// <summary>
		/// Sends rawData as the target and request as the body through PostRawData on a fresh
		/// worker. Clearing workerActive afterwards lets that thread end.
		/// </summary>
		public string SendRequest(string request, string rawData) {
			this.cancelled = false;
			this.request = request;
			this.rawData = rawData;
			StartWorker();
			this.pendingAction = 5;
			WaitForWorker();
			// The worker has already finished the action by now; this ends its loop so that each
			// call leaves no thread behind.
			this.workerActive = false;
			return this.response;
		}
		/// <summary>
		/// One-shot remote post: every connection setting is stored in fields first, because
		/// PostToRemoteConnector reads them from the worker thread.
		/// </summary>
		public string SendRequestWithOptions(string request, int interactionType, string remoteUrl, string user, string password, int timeout, string appId, string appName, string companyFile, int connectionMode, int delayAfterClose, string qbxmlVersion, byte[] trustedCert, bool acceptAnyCert) {
			this.cancelled = false;
			this.request = request;
			this.interactionType = interactionType;
			this.remoteUrl = remoteUrl;
			this.user = user;
			this.password = password;
			this.timeout = timeout;
			this.appId = appId;
			this.appName = appName;
			this.companyFile = companyFile;
			this.connectionMode = connectionMode;
			this.delayAfterClose = delayAfterClose;
			this.qbxmlVersion = qbxmlVersion;
			this.trustedCert = trustedCert;
			this.acceptAnyCert = acceptAnyCert;
			StartWorker();
			this.pendingAction = 2;
			WaitForWorker();
			this.workerActive = false;
			return this.response;
		}
		public string SendPersistentRequest(string request, int interactionType, string appId, string appName, string companyFile, int connectionMode, bool keepRunning, int delayAfterClose, string qbxmlVersion) {
			this.cancelled = false;
			// A session left open by an earlier call is closed first when the application, company
			// file, mode or processor type no longer fits the new request.
			if ( NeedsReconnect(interactionType, appId, appName, companyFile, connectionMode, qbxmlVersion) ) {
				FireStatus("Need to close old persistent connection.");
				CloseSession();
			}
			this.request = request;
			this.interactionType = interactionType;
			this.appId = appId;
			this.appName = appName;
			this.companyFile = companyFile;
			this.connectionMode = connectionMode;
			this.delayAfterClose = delayAfterClose;
			this.qbxmlVersion = qbxmlVersion;
			this.keepRunning = keepRunning;
			// While a session is open, the worker from the earlier call is still looping and picks
			// up the new action, so a second thread is started only when no session exists.
			if ( this.ticket.Equals("") )
				StartWorker();
			// Interaction type 101 opens a session, 102 closes it, and any other value runs a
			// local request, which opens a session itself when none is open.
			if ( interactionType == 101 )
				this.pendingAction = 3;
			else if ( interactionType == 102 )
				this.pendingAction = 4;
			else 
				this.pendingAction = 1;
			WaitForWorker();
			// The worker is kept alive only while a session remains open; otherwise its loop is
			// ended now.
			if ( this.ticket.Equals("") )
				this.workerActive = false;
			return this.response;
		}
		/// <summary>
		/// Interrupt wakes the worker if it is blocked in a wait or sleep. workerThread is null
		/// until the first Send call, so Cancel needs a worker to have been started.
		/// </summary>
		public void Cancel() {
			this.cancelled = true;
			this.workerThread.Interrupt();
		}
		/// <summary>
		/// Holds syncRoot except while inside the SyncUtility calls at the bottom of the loop, so
		/// the caller can only observe pendingAction between actions.
		/// </summary>
		public void WorkerLoop() {
			System.Threading.Monitor.Enter(this.syncRoot);
			try {
				while ( this.workerActive ) {
					if ( this.pendingAction != 0 ) {
						switch ( this.pendingAction ) {
						case 1:
							this.response = ProcessLocalRequest();
							break;
						case 2:
							this.response = PostToRemoteConnector();
							break;
						case 3:
							this.response = OpenSession();
							break;
						case 4:
							CloseSession();
							break;
						case 5:
							this.response = PostRawData();
							break;
						}
						// Resetting the code after every action, including an unknown one, is what
						// lets the caller's loop in WaitForWorker exit.
						this.pendingAction = 0;
					}
					SyncUtility.P(this.syncRoot);
					SyncUtility.h(this.syncRoot, 100);
				}
			} finally {
				System.Threading.Monitor.Exit(this.syncRoot);
			}
		}
		/// <summary>
		/// Picks the processor class needed for the current qbxmlVersion and replaces the current
		/// one only when it differs. Replacing closes any open session first, because that session
		/// belongs to the old object.
		/// </summary>
		private void EnsureProcessor() {
			if ( !this.isPos ) {
				// user has not specified a ProcessorType
				int currentType = 0;
				if ( this.processor == null )
					currentType = 0;
				else if ( this.processor is JhY )
					currentType = 1;
				else if ( this.processor is JhB )
					currentType = 2;
				// Type 1 is used only when IsVersionAtLeast reports the version below 3.0 and the
				// version is not empty. An empty version and any version of at least 3.0 both
				// select type 2.
				int requiredType = 1;
				if ( AccountingConnection.IsVersionAtLeast(this.qbxmlVersion, "3.0") )
					requiredType = 2;
				if ( this.qbxmlVersion.Length == 0 ) // default to 2.0
					requiredType = 2;
				if ( currentType == requiredType )
					return;
				if ( this.processor != null ) // Close the old RP object.
					CloseSession();
				if ( requiredType == 1 )
					this.processor = new JhY();
				else if ( requiredType == 2 )
					this.processor = new JhB();
			} else {
				// user has specified a ProcessorType
				if ( this.processor != null && !(this.processor is JhP) ) {
					CloseSession();
					this.processor = null;
				}
				if ( this.processor == null ) {
					this.processor = new JhP();
				}
			}
		}
		/// <summary>
		/// Closes an open persistent session once the deadline set by ResetTimeouts has passed. It
		/// does nothing when the timeout is zero, no deadline is armed or no session is open.
		/// </summary>
		public void CheckPersistentTimeout() {
			if ( this.persistentTimeout == 0 )
				return;
			if ( this.persistentDeadline == 0 )
				return;
			if ( ticket.Length == 0 ) // isn't open.
				return;
			// The deadline is the tick count at the last request plus the timeout; with a
			// 30-second timeout, a request at tick 1000 arms 31000, and a check at tick 31001
			// closes the session.
			if ( System.Environment.TickCount > this.persistentDeadline ) {
				FireStatus("QuickBooks persistent connection timeout. Closing the connection/session.");
				CloseSession();
			}
		}
		public void CheckConnectionTimeout() {
			if ( this.connectionTimeout == 0 )
				return;
			if ( this.connectionDeadline == 0 )
				return;
			if ( ticket.Length == 0 ) // isn't open.
				return;
			if ( System.Environment.TickCount > connectionDeadline ) {
				FireStatus("QuickBooks connection timeout. Closing the connection/session.");
				CloseSession();
			}
		}
		/// <summary>
		/// The version check below reads the stored qbxmlVersion, not the argument, because the
		/// fields are updated only after this returns. The first parameter is the interaction type.
		/// </summary>
		private bool NeedsReconnect(int h, string appId, string appName, string companyFile, int connectionMode, string qbxmlVersion) {
			if ( ticket.Length == 0 ) // isn't open.
				return false;
			if ( h == 102 ) // request processor is being shut down, so we should close as usual.
				return false;
			if ( !appId.Equals(this.appId) )
				return true;
			if ( !appName.Equals(this.appName) )
				return true;
			if ( !companyFile.Equals(this.companyFile) )
				return true;
			if ( connectionMode != this.connectionMode )
				return true;
			if ( !isPos ) { // PTAuto
				// determine what the processor type now is
				int currentType = 0;
				if ( this.processor == null )
					currentType = 0;
				else if ( this.processor is JhY ) // QuickBooks QBXML
					currentType = 1;
				else if ( this.processor is JhB )
					currentType = 2;
				int requiredType = 1;
				if ( AccountingConnection.IsVersionAtLeast(this.qbxmlVersion, "3.0") )
					requiredType = 2;
				if ( this.qbxmlVersion.Length == 0 ) // default to 2.0
					requiredType = 2;
				// Only a processor older than required forces a reconnect. A type-2 processor held
				// for a version below 3.0 is kept here, and EnsureProcessor decides later whether
				// to swap it.
				if ( currentType < requiredType ) // Processor type has changed.
					return true;
			}
			return false;
		}
		/// <summary>
		/// Called after each successful local request, so both deadlines count from the most recent
		/// use. A non-positive timeout disarms its deadline.
		/// </summary>
		private void ResetTimeouts() {
			if ( this.persistentTimeout > 0 ) {
				this.persistentDeadline = System.Environment.TickCount + this.persistentTimeout;
			} else 
				this.persistentDeadline = 0;
			if ( this.connectionTimeout > 0 ) {
				this.connectionDeadline = System.Environment.TickCount + this.connectionTimeout;
			} else 
				this.connectionDeadline = 0;
		}
		/// <summary>
		/// Copies the stored options into the processor before connecting, because the processor
		/// may have just been created by EnsureProcessor. Returns "" on success or an "Error:"
		/// string on failure.
		/// </summary>
		public string OpenSession() {
			this.EnsureProcessor();
			this.lastOpenError = "";
			this.processor.SetAuthFlags(authFlags);
			this.processor.SetForceClose(this.forceClose);
			this.processor.SetUserMessageMode(userMessageMode);
			this.processor.SetPersonalDataMode(personalDataMode);
			this.processor.SetKeepRunning(keepRunning);
			if ( this.isPos ) { // for Point of Sale only
				this.processor.SetPosVersion(posVersion);
				this.processor.SetPosPractice(posPractice);
				if ( this.posPracticeId.Length > 0 ) {
					this.processor.SetPosPracticeId(posPracticeId);
				}
			}
			// With Point of Sale, an empty application id is replaced with a fixed default; the
			// stored appId field is left unchanged.
			string appid = this.appId;
			if ( this.isPos && appid.Length == 0 ) {
				appid = "POSAppID";
			}
			this.processor.OpenConnection(appid, this.appName);
			if ( this.processor.GetErrorCode() != 0 ) {
				// Error code 5 gives "Error: 5" for QuickBooks; Point of Sale appends the
				// processor's error text after a space.
				this.lastOpenError = (!this.GetIsPos() ? "Error: " + this.processor.GetErrorCode() : "Error: " + this.processor.GetErrorCode() + " " + this.processor.GetErrorText());
				this.processor = null;
				return this.lastOpenError;
			}
			this.FireStatus("Connection to QuickBooks opened.");
			// The returned ticket marks the session as open for every later check in this class.
			this.ticket = this.processor.BeginSession(this.companyFile, this.connectionMode);
			if ( this.processor.GetErrorCode() != 0 ) {
				this.lastOpenError = (!this.GetIsPos() ? "Error: " + this.processor.GetErrorCode() : "Error: " + this.processor.GetErrorCode() + " " + this.processor.GetErrorText());
				// The connection opened above is closed before the processor is dropped, so a
				// failed session start does not leave it open.
				this.processor.CloseConnection();
				this.processor = null;
				return this.lastOpenError;
			}
			if ( delayAfterOpen > 0 ) { // OpenDelay is not 0
				System.Threading.Thread.Sleep(delayAfterOpen);
			}
			FireStatus("Session with company file opened.");
			return "";
		}
		/// <summary>
		/// Ends the session before closing the connection, then clears ticket and both deadlines so
		/// that the timeout checks and NeedsReconnect see the session as closed.
		/// </summary>
		public void CloseSession() {
			if ( this.ticket.Equals("") )
				return; // in case it was already closed.
			this.lastOpenError = "";
			this.processor.EndSession(ticket);
			FireStatus("Session with company file closed.");
			this.processor.CloseConnection();
			FireStatus("Connection to QuickBooks closed.");
			this.ticket = "";
			this.persistentDeadline = 0;
			this.connectionDeadline = 0;
			if ( this.delayAfterClose > 0 )
				System.Threading.Thread.Sleep(this.delayAfterClose);
			// The processor object is kept after release, so EnsureProcessor can reuse it when its
			// type still matches.
			this.processor.ReleaseProcessor();
		}
		/// <summary>
		/// Runs one local interaction and opens a session if none is open. shouldClose records
		/// whether this call opened it, so a one-shot call closes it again unless a persistent
		/// timeout is set.
		/// </summary>
		private string ProcessLocalRequest() {
			string result = "";
			bool shouldClose = this.ticket.Equals("");
			// Type 106 reports whether a different company file is open: the recursive type-1 call
			// reads the open file name, and slashes are normalised before comparing. "C:/a.qbw"
			// against an open "C:\a.qbw" gives "0", a different path gives "1", and an empty
			// company file or an error also gives "0".
			if ( this.interactionType == 106 ) {
				if ( this.companyFile.Length > 0 ) {
					string oldCompanyFile = this.companyFile;
					this.companyFile = "";
					this.interactionType = 1;
					string openCompanyFile = this.ProcessLocalRequest();
					this.interactionType = 106;
					this.companyFile = oldCompanyFile;
					if ( !openCompanyFile.Contains("Error:") ) {
						oldCompanyFile = oldCompanyFile.Replace('/', '\\');
						openCompanyFile = openCompanyFile.Replace('/', '\\');
						if ( !openCompanyFile.Equals(oldCompanyFile) ) {
							return "1";
						}
					}
				}
				return "0";
			} else {
				// The current-file query opens the session against whatever file is already open,
				// so the requested file name is cleared.
				if ( this.interactionType == 1 )
					this.companyFile = "";
				this.EnsureProcessor();
				// Type 102 never opens a session here. On an open failure, the stored error string
				// is returned as the result.
				if ( this.ticket.Equals("") && this.interactionType != 102 ) {
					string openResult = this.OpenSession();
					if ( !openResult.Equals("") )
						return this.lastOpenError;
				}
				this.FireStatus("Posting data to QuickBooks request processor.");
				// Each recognised type resets the deadlines and, when a persistent timeout is set,
				// keeps a session this call opened. Any other type returns an empty result.
				switch ( this.interactionType ) {
				case 0:
					if ( this.IsTraceEnabled() )
						FireStatus(this.request);
					result = this.processor.ProcessRequest(this.ticket, this.request);
					this.ResetTimeouts();
					if ( shouldClose && this.persistentTimeout > 0 )
						shouldClose = false;
					break;
				case 1:
					result = this.processor.GetCurrentCompanyFileName(this.ticket);
					this.ResetTimeouts();
					if ( shouldClose && this.persistentTimeout > 0 )
						shouldClose = false;
					break;
				case 103:
					// The version query needs no ticket. -1 for either part gives a message;
					// otherwise major 13 and minor 0 give "13.0".
					int majorVersion = this.processor.GetMajorVersion();
					int minorVersion = this.processor.GetMinorVersion();
					if ( majorVersion == -1 || minorVersion == -1 ) {
						result = "Unable to determine Request Processor DLL version.";
					} else {
						result = "" + majorVersion + "." + minorVersion;
					}
					this.ResetTimeouts();
					if ( shouldClose && this.persistentTimeout > 0 )
						shouldClose = false;
					break;
				case 104:
					result = this.processor.GetSupportedVersions(this.ticket);
					this.ResetTimeouts();
					if ( shouldClose && this.persistentTimeout > 0 )
						shouldClose = false;
					break;
				default:
					result = "";
					break;
				}
				this.FireStatus("Response received from QuickBooks request processor.");
				// A non-zero processor error replaces whatever result was produced, including a
				// version string.
				if ( this.processor.GetErrorCode() != 0 )
					result = "Error: " + this.processor.GetErrorCode();
				if ( shouldClose )
					CloseSession();
				if ( this.IsTraceEnabled() )
					this.FireStatus(result);
				return result;
			}
		}
		/// <summary>
		/// Posts the request to a remote connector URL, with connection settings sent as custom
		/// headers. Any exception becomes "Error: -4", with its message stored in LastErrorMessage.
		/// </summary>
		private string PostToRemoteConnector() {
			try {
				HttpRequest2 http = new HttpRequest2(this, new object());
				try {
					http.NI("*");
				} catch (NativeException) {
				}
				http.iS(this.user);
				http.iz(this.password);
				// A zero timeout is replaced with 30.
				http.Nq( (this.timeout != 0 ? this.timeout : 30 ) );
				if ( integratorName != null && integratorName.Length > 0 ) {
					http.tt(integratorName);
				}
				// Every header before the checksum ends in CRLF. Headers after it start with CRLF
				// instead, so the block never ends with a line break.
				string header = "";
				header += "X-AcctSyncVersion: 1.0.2\r\n";
				header += "X-AcctSyncInteractionType: " + this.interactionType + "\r\n";
				if ( this.appId != null && !this.appId.Equals("") )
					header += "X-AcctSyncApplicationId: " + this.appId + "\r\n";
				header += "X-AcctSyncApplicationName: " + this.appName + "\r\n";
				if ( this.companyFile != null && !this.companyFile.Equals("") )
					header += "X-AcctSyncCompanyFile: " + this.companyFile + "\r\n";
				header += "X-AcctSyncConnectionMode: " + this.connectionMode + "\r\n";
				header += "X-QBXMLVersion: " + this.qbxmlVersion + "\r\n";
				header += "X-QBPOS: " + (this.GetIsPos() ? "True" : "False") + "\r\n";
				if ( this.GetIsPos() ) {
					header += "X-QBPOSPractice: " + (this.GetPosPractice() ? "True" : "False") + "\r\n";
					header += "X-QBPOSVersion: " + this.GetPosVersion() + "\r\n";
				}
				if ( this.GetDelayAfterOpen() > 0 ) {
					header += "X-DelayAfterOpen: " + this.GetDelayAfterOpen() + "\r\n";
				}
				// The checksum is computed over the request text, so the request must be final
				// before this line.
				header += "X-AcctSyncMIC: " + Checksum.ComputeChecksum(this.request);
				if ( this.authFlags != 0 ) {
					header += "\r\nX-AcctSyncAuthFlags: " + this.authFlags;
				}
				header += "\r\nX-AllowForceClose: " + (this.GetAllowForceClose() ? "True" : "False");
				http.tn(header);
				if ( this.recordFile != null && !this.recordFile.Equals("") )
					http.x("RecordToFile=\"" + this.recordFile + "\"");
				if ( this.connection != null && this.connection is AccountingConnection ) {
					http.TT().M( ((AccountingConnection)this.connection).FirewallHost );
					http.TT().e( ((AccountingConnection)this.connection).FirewallPassword );
					http.TT().Y( ((AccountingConnection)this.connection).FirewallPort );
					http.TT().h( ((AccountingConnection)this.connection).FirewallType );
					http.TT().o( ((AccountingConnection)this.connection).FirewallUser );
					http.cT().f( ((AccountingConnection)this.connection).ProxyAuthorization );
					http.cT().j( ((AccountingConnection)this.connection).ProxyPassword );
					http.cT().t( ((AccountingConnection)this.connection).ProxyPort );
					http.cT().W( ((AccountingConnection)this.connection).ProxySsl );
					http.cT().P( ((AccountingConnection)this.connection).ProxyServer );
					http.cT().M( ((AccountingConnection)this.connection).ProxyUser );
					http.Nd( ((AccountingConnection)this.connection).LocalHost );
					http.NC(((AccountingConnection)this.connection).LocalPort);
				}
				http.io(TextUtility.fN(this.request));
				http.tC(0L);
				this.FireStatus("Posting data to Remote Connector.");
				if ( this.IsTraceEnabled() )
					this.FireStatus(this.request);
				http.a(this.remoteUrl);
				this.FireStatus("Response received from Remote Connector.");
				byte[] responseBytes = http.cN();
				if ( this.IsTraceEnabled() )
					FireStatus(TextUtility.z(responseBytes));
				// A trailing CR LF is dropped before decoding: a 10-byte response ending in 13, 10
				// is decoded from its first 8 bytes. QuickBooks and Point of Sale responses use
				// different TextUtility decoders.
				if ( responseBytes.Length > 1 ) {
					if ( responseBytes[responseBytes.Length - 1] == (byte)10 ) {
						if ( responseBytes[responseBytes.Length - 2] == (byte)13 ) {
							if ( !this.GetIsPos() ) {
								return TextUtility.a(responseBytes, 0, responseBytes.Length - 2);
							}
							return TextUtility.P(responseBytes, 0, responseBytes.Length - 2);
						}
					}
				}
				if ( !this.GetIsPos() ) {
					return TextUtility.z(responseBytes);
				}
				return TextUtility.fU(responseBytes);
			} catch (System.Exception eX) {
				// When the message contains the marker, only the marker is removed: "517 Server
				// Error: timed out" becomes "timed out", because the index is 0.
				string emsg = NativeException.U(eX);
				string marker = "517 Server Error: ";
				int index = emsg.IndexOf(marker);
				if ( index != -1 )
					emsg = emsg.Substring(0, index) + emsg.Substring(index+marker.Length);
				this.LastErrorMessage = emsg;
				return "Error: -4"; // Generic unable to connect message.
			}
		}
		/// <summary>
		/// Sends the request text as the body, passing rawData to the same http.a call that
		/// receives the URL in PostToRemoteConnector. Only NativeException is caught.
		/// </summary>
		private string PostRawData() {
			HttpRequest2 http = null;
			try {
				if ( IsTraceEnabled() ) {
					FireStatus("Posting Data.");
					FireStatus(this.request);
				}
				http = new HttpRequest2(this, new object());
				http.io(TextUtility.fN(this.request));
				http.tC(0L);
				// The timeout comes from the connection's field k, with 30 used when it is zero.
				// The cast needs connection to be an AccountingConnection.
				int timeout = ((ConnectionBase)(AccountingConnection)this.connection).k;
				http.Nq( (timeout != 0 ? timeout : 30 ) );
				http.ib("");
				if ( this.recordFile != null && !this.recordFile.Equals("") )
					http.x("RecordToFile=\"" + this.recordFile + "\"");
				if ( this.connection != null && this.connection is AccountingConnection ) {
					http.TT().M( ((AccountingConnection)this.connection).FirewallHost );
					http.TT().e( ((AccountingConnection)this.connection).FirewallPassword );
					http.TT().Y( ((AccountingConnection)this.connection).FirewallPort );
					http.TT().h( ((AccountingConnection)this.connection).FirewallType );
					http.TT().o( ((AccountingConnection)this.connection).FirewallUser );
					http.cT().f( ((AccountingConnection)this.connection).ProxyAuthorization );
					http.cT().j( ((AccountingConnection)this.connection).ProxyPassword );
					http.cT().t( ((AccountingConnection)this.connection).ProxyPort );
					http.cT().W( ((AccountingConnection)this.connection).ProxySsl );
					http.cT().P( ((AccountingConnection)this.connection).ProxyServer );
					http.cT().M( ((AccountingConnection)this.connection).ProxyUser );
				}
				http.a(this.rawData);
				if ( IsTraceEnabled() ) {
					FireStatus("Received Response.");
					FireStatus(TextUtility.z(http.cN()));
				}
				return TextUtility.z(http.cN());
			} catch (NativeException e) {
				// Whatever response body was received is put into the error message, cut to its
				// first 500 characters.
				string msg = TextUtility.z(http.cN());
                if ( msg.Length > 500 )
                    msg = msg.Substring(0, 500);
                this.LastErrorMessage = e.A() + ": " + msg;
                return "Error: -4"; // Generic unable to connect message.
			}
		}
		public void FireSSLStatus(string str) {
			if ( connection != null && connection is AccountingConnection ) {
				((AccountingConnection)connection).RaiseSslStatus(str);
			}
		}
		/// <summary>
		/// accept[0] becomes true when trustedCert is set and TextUtility.g returns true for the
		/// presented bytes, or whenever acceptAnyCert is set. The connection's handler then
		/// receives the same array.
		/// </summary>
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if ( trustedCert != null && TextUtility.g(certEncoded, trustedCert) ) {
				accept[0] = true;
			}
			if ( acceptAnyCert ) {
				accept[0] = true;
			}
			if ( connection != null && connection is AccountingConnection ) {
				((AccountingConnection)connection).RaiseSslServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
	}

    /// <summary>Used to describe the options available in the SendRequest method for how the component should connect to QuickBooks.</summary>
    internal sealed class ConnectionOptions: ICloneable {
		/// <summary>
		/// Defaults to empty strings and auth mode 0. All constructors route through the
		/// four-argument one, so the auth mode is always validated.
		/// </summary>
		public ConnectionOptions() : this("", "", "", 0) {}
		private string userName; 
		private string password; 
		private string token = "";
		private int authMode;
		private bool useSecureChannel;
		public ConnectionOptions(string userName, string password, string token, int authMode) {
			this.userName = userName;
			this.password = password;
			this.token = token;
			this.useSecureChannel = false;
			SetAuthMode( authMode );
		}
		public ConnectionOptions(string userName, string password, string token) : this(userName, password, token, 0) {}
		public ConnectionOptions(string userName, string password): this(userName, password, "", 0) {}
		public object Clone()  {
			// MemberwiseClone gives a shallow copy, so the clone shares the same string instances.
			return MemberwiseClone();
		}
		/// <summary>
		/// Equality holds only against a string that equals the user name; two ConnectionOptions
		/// objects never compare equal.
		/// </summary>
		public override bool Equals(object obj) {
			if ( obj is string )
				return this.GetUserName().Equals(obj);
			else 
				return false;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		public void SetUserName(string userName) {
			this.userName = userName;
		}
		public void SetPassword(string password) {
			this.password = password;
		}
		public void SetToken(string token) {
			this.token = token;
		}
		public void SetAuthMode(int authMode) {
			// Only modes 0 and 1 are accepted; any other value throws QbStatus with code 890 and
			// leaves the field unchanged.
			if( !(authMode==0 || authMode==1) ){
				throw new QbStatus(890, "Invalid AuthMode value.");
            }
			this.authMode = authMode;
		}
		public void SetUseSecureChannel(bool useSecureChannel) {
			this.useSecureChannel = useSecureChannel;
		}
		public string GetUserName() {
			return userName;
		}
		public string GetPassword() {
			return password;
		}
		public string GetToken() {
			return token;
		}
		public int GetAuthMode() {
			return authMode;
		}
		public bool GetUseSecureChannel() {
			return useSecureChannel;
		}
	}

    /// <summary>Object to hold request/response Headers.</summary>
    internal sealed class RequestState {	
		public string Label;
		public string Description;
		public string Name;
		public string Code;
		public string Owner;
		public string Reference;
		public string Title;
		public string Comment;
		public string Status;
		public string Category;
		public string Tag;
		public string Key;
		public string Message = "";
		public int Count = 0;
		public int Retries = 0;
		public int Revision = -1;
		public int Index = -1;
		public int Position = -1;
		public bool IsReady = false;
		public bool IsLocked = false;
		public string Format = "11";
		public int Level = 0;
		public bool IsDirty = false;
		public System.DateTime LastUpdated = default(System.DateTime);
		public bool IsClosed = false;

		/// <summary>
		/// Sets every string field to empty so that Equals and callers can use Key without a null
		/// check. Position keeps its -1 initial value.
		/// </summary>
		public RequestState() {
			Key = "";
			Count = 0;
			Revision = -1;
			Index = -1;
			Message = "";
			Retries = 0;
			Key = Tag = Category = Status = Comment = Title = Reference = Owner = Code = Name = Description = Label = "";
			IsReady = false;
			IsLocked = false;
			Format = "11";
			Level = 0;
			IsDirty = false;
			IsClosed = false;
		}

		/// <summary>
		/// Level, IsDirty and LastUpdated are not reset here and keep their field initial values.
		/// </summary>
		public RequestState(string key, int count) {
			this.Key = key;
			this.Count = count;
			Revision = -1;
			Index = -1;
			Position = -1;
			Message = "";
			Retries = 0;
			Tag = Category = Status = Comment = Title = Reference = Owner = Code = Name = Description = Label = "";
			IsReady = false;
			IsLocked = false;
			Format = "11";
			IsClosed = false;
		}

		/// <summary>
		/// Compares a RequestState object with another object.
		/// If a string object is passed for comparison, compares that string with the object's Key field.
		/// </summary>
		/// <param name="obj">String object/any other object to compare with.</param>
		/// <returns>True if the values are equal, False otherwise.</returns>
		public override bool Equals (object obj){
			// Only a string that equals Key counts as equal, so two RequestState objects never
			// compare equal, even with the same Key.
			if(obj == null) return false;
			if(obj is string){
				if(this.Key.Equals((string)obj))
					return true;
			}
			return false;
		}

		public override int GetHashCode( )   {
			return base.GetHashCode ();
		}
	}
}
