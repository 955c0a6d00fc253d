/*
 * Wraps an HTTP connection so queued form and file variables can be posted as a multipart body,
 * and forwards connection callbacks to an optional event sink. Callers fill the two lists through
 * the Add and Append methods. The post action in RunActionAsync then turns each entry into a part
 * on Engine, writes the body through a temporary file, sets a multipart content type carrying
 * Engine's boundary, and hands off to the base connection. RunActionAsync uses a lock and the
 * currentAction field to refuse overlapping actions, and resets that field in a finally block.
 * Settings not handled here fall through to the base class.
 */
using System;
using System.Runtime;

using FtpLogging;

namespace FtpClient {
	internal class HttpClientWrapper : HttpConnection {
		/// <summary>
		/// Error code thrown by RunActionAsync when a second non-default action starts while one is
		/// still running.
		/// </summary>
		public const int BusyErrorCode = 532;
		private const int ActionDefault = 0;
		private const int ActionPost = 1;
		private const int ActionClear = 2;
		/// <summary>
		/// Holds ActionDefault when idle, otherwise the action RunActionAsync is running; it is
		/// checked and set under the lock on _tFf.
		/// </summary>
		private int currentAction;
		protected internal HttpEngine Engine;
		/// <summary>
		/// Null unless the owner implements HttpEventSink, in which case every On* handler and
		/// Notify/Disconnect override forwards to it; otherwise those handlers do nothing.
		/// </summary>
		private HttpEventSink eventSink;
		private ObjectList fileVars = new ObjectList();
		private ObjectList formVars = new ObjectList();

		public HttpClientWrapper(object owner, object context)
				: base(owner, context) {
			if (owner is HttpEventSink) {
				eventSink = (HttpEventSink) owner;
			}
			// Engine gets a null owner, so its own events do not reach eventSink; it shares only
			// the context.
			Engine = new HttpEngine(null, context);
			Engine._Kti(false);
			Engine._2sE(-1);
		}

		/// <summary>
		/// Engine is disposed before the base connection.
		/// </summary>
		public override void Dispose3(bool disposing) {
			if (Engine != null) {
				Engine.Dispose();
			}
			base.Dispose3(disposing);
		}

		/// <summary>
		/// Setter branches fall out of the if chain and return ""; only read branches return a
		/// value, and unknown names are delegated to the base class.
		/// </summary>
		protected internal async override System.Threading.Tasks.Task<string> GetSetting(ConfigLine setting) {
			if (setting._I0d("DontFoldHeaders")) {
				return (await Engine._Tgi(setting));
			}
			else if (setting._I0d("FoldHeaders")) {
				// FoldHeaders is stored inverted on Engine: a read returns the negation of _6Lg()
				// as "True" or "False", and a write passes the negation of _irB().
				if (setting._odf()) {
					return (!Engine._6Lg()).ToString() ?? "";
				}
				Engine._wZH(!setting._irB());
			}
			else if (setting._I0d("FileVarContentTransferEncoding")) {
				// The index goes through GetFileVar, so an out-of-range index throws code 202 for
				// both read and write.
				int index = setting._hpC();
				if (setting._odf()) {
					return GetFileVar(index)._6CH();
				}
				GetFileVar(index)._oDI(setting._hvi());
			}
			else if (setting._I0d("HTTPMethod")) {
				if (setting._odf()) {
					// An empty method reads back as "POST".
					return (_UcA().Length == 0) ? "POST" : _UcA();
				}
				_Vwi(setting._hvi());
			}
			else {
				return (await base.GetSetting(setting));
			}
			return "";
		}

		public async System.Threading.Tasks.Task AddFileVarAsync(string fileName, string filePath) {
			fileVars.Add(new FileVar(fileName, filePath, (ByteStream) null, (byte[]) null));
		}

		public void AddFileVar(string fileName, string filePath) {
			fileVars.Add(new FileVar(fileName, filePath, (ByteStream) null, (byte[]) null));
		}

		public async System.Threading.Tasks.Task AddFormVarAsync(string name, string value) {
			formVars.Add(new FormVar(name, value));
		}

		public void AddFormVar(string name, string value) {
			formVars.Add(new FormVar(name, value));
		}

		public override async System.Threading.Tasks.Task SendAsync() {
			await RunActionAsync(0);
		}

		public override async System.Threading.Tasks.Task ClearAsync() {
			await RunActionAsync(2);
		}

		public async System.Threading.Tasks.Task CancelAsync() {
			await RunActionAsync(1);
		}

		public async System.Threading.Tasks.Task SetHostAsync(string host) {
			_5UE(host);
			await RunActionAsync(1);
		}

		public FormVar GetFormVar(int index) {
			EnsureFormVar(index);
			return (FormVar) (formVars[index]);
		}

		/// <summary>
		/// Valid indexes are 0 to Count-1; with 3 entries, index 3 or -1 throws code 202. A null
		/// slot in range is filled with an empty FormVar so GetFormVar never returns null.
		/// </summary>
		internal void EnsureFormVar(int index) {
			if (index < 0 || (index >= formVars.Count)) {
				throw new OAuthException(202, "Invalid FormVarIndex.");
			}
			if (formVars[index] == null) {
				formVars._PKf(new FormVar(), index);
			}
		}

		public ObjectList GetFormVars() {
			return formVars;
		}

		public int GetFormVarCount() {
			return formVars.Count;
		}

		public void AppendFormVar(FormVar formVar) {
			formVars.Add(formVar);
		}

		public void RemoveFormVar(int index) {
			formVars.RemoveAt(index);
		}

		public FileVar GetFileVar(int index) {
			EnsureFileVar(index);
			return (FileVar) (fileVars[index]);
		}

		/// <summary>
		/// Same range rule and null-slot filling as EnsureFormVar, applied to the file list.
		/// </summary>
		internal void EnsureFileVar(int index) {
			if (index < 0 || (index >= fileVars.Count)) {
				throw new OAuthException(202, "Invalid FileVarIndex.");
			}
			if (fileVars[index] == null) {
				fileVars._PKf(new FileVar(), index);
			}
		}

		public int GetFileVarCount() {
			return CountFileVars();
		}

		public ObjectList GetFileVars() {
			return fileVars;
		}

		public int CountFileVars() {
			return fileVars.Count;
		}

		public void AppendFileVar(FileVar fileVar) {
			fileVars.Add(fileVar);
		}

		public void RemoveFileVar(int index) {
			fileVars.RemoveAt(index);
		}

		/// <summary>
		/// These setters all pass the value through _5UE and then call base._ipE with a different
		/// code: 1 for URL, 3 for username, 2 for password, 6 for path.
		/// </summary>
		public override async System.Threading.Tasks.Task SetUrlAsync(string url) {
			_5UE(url);
			await base._ipE(1);
		}

		public override async System.Threading.Tasks.Task SetUsernameAsync(string username) {
			_5UE(username);
			await base._ipE(3);
		}

		public override async System.Threading.Tasks.Task SetPasswordAsync(string password) {
			_5UE(password);
			await base._ipE(2);
		}

		public override async System.Threading.Tasks.Task SetPathAsync(string path) {
			_5UE(path);
			await base._ipE(6);
		}

		public override async System.Threading.Tasks.Task NotifyConnectedAsync(int code, string message) {
			if (eventSink != null) {
				eventSink.FireConnected(code, message);
			}
		}

		private async System.Threading.Tasks.Task RunActionAsync(int action) {
			// ActionDefault skips the busy check and the cleanup below, running _WKB directly.
			if (action == ActionDefault) {
				await _WKB();
				return;
			}

			// The check and the assignment happen under the same lock, so two callers cannot both
			// see the idle state and start an action.
			object syncRoot = _tFf;
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				if (currentAction != ActionDefault) {
					throw new OAuthException(BusyErrorCode, "Busy performing current action.");
				}
				_ulH();
				currentAction = action;
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(syncRoot);
				}
			}

			// Exceptions from the action are captured in error rather than thrown at once, so
			// temp-file deletion and state reset still run.
			ByteBufferStream tempFile = null;
			Exception error = null;
			try {
				int i;
				switch (action) {
				case ActionPost:
					await Engine._ZXd(5);
					int formCount = GetFormVarCount();
					int fileCount = CountFileVars();
					ObjectList parts = Engine._qfg();
					for (i = 0 ; i < formCount ; i++) {
						FormVar formVar = GetFormVar(i);
						// Each form part is reset to no transfer encoding (_BSh(0), empty _DEH)
						// before being added to Engine's part list.
						formVar._lNH(StringUtil._qmG(formVar._pDc(), _r9i()));
						if (formVar._u4d()) {
							formVar._UYi("");
						}
						formVar._BSh(0);
						formVar._DEH("");
						parts.Add(formVar);
					}

					int u;
					for (u = 0 ; u < fileCount ; u++) {
						FileVar fileVar = GetFileVar(u);
						// A file with no content type is sent as application/octet-stream.
						if ((fileVar._iqd()).Length == 0) {
							fileVar._mMg("application/octet-stream");
						}

						if ((fileVar._6CH()).Length == 0) {
							fileVar._BSh(4);
							fileVar._DEH("");
						}
						else {
							//Make sure the content transfer is not none as it kills the generation of a boundary in MultiPart
							fileVar._DEH(fileVar._6CH());
						}
						parts.Add(fileVar);
					}

					// With no form or file variables, no temporary file is created and the content
					// type is left unchanged, but base._ipE(2) still runs.
					if (formCount + fileCount > 0) {
						tempFile = ByteBufferStream._cmE("ipw", "tmp");
						Engine._F7A(StringUtil._UtH(tempFile._1d()));
						await Engine._ZXd(3);
						// A preset content type keeps its value and gains a quoted boundary, e.g.
						// "multipart/related" with boundary B becomes multipart/related;
						// boundary="B"; an empty one becomes multipart/form-data with that
						// boundary.
						string contentType = _DYH();
						if (contentType.Length > 0) {
							_8sf((contentType + "; boundary=\"" + Engine._7pe() + "\""));
						}
						else {
							_8sf(("multipart/form-data; boundary=\"" + Engine._7pe() + "\""));
						}
						_UOC(tempFile._1d());
					}

					await base._ipE(2);
					break;
				// Clearing empties both variable lists before calling the base action and setting
				// 60 through _TWi.
				case ActionClear:
					formVars.Clear();
					fileVars.Clear();
					await base._ipE(4);
					_TWi(60);
					break;
				}
			}
			catch (Exception ex) {
				error = ex;
			}

			// A failed delete does not throw; it is reported through _g2A as code 304 naming the
			// file.
			if (tempFile != null) {
				try {
					tempFile._U7G();
				}
				catch (Exception) {
					_g2A(new OAuthException(304, "Could not delete temporary file \"" + tempFile._lrb() + "\"."));
				}
			}

			try {
				// When _GhA() returns 201, _44D is awaited and any OAuthException from it is
				// swallowed, so the original action's error, if any, is the one rethrown.
				if (_eHI != null) {
					if (_eHI._GhA() == 201) {
						try {
							await _44D(false, false);
						}
						catch (OAuthException) {
							// ignore
						}
					}
					_Wbi();
				}
			}
			finally {
				// Resetting here, in finally, lets a new action start even if the cleanup above
				// throws.
				currentAction = ActionDefault;
				_MnH();
			}

			// ExceptionDispatchInfo rethrows the captured exception with its original stack trace.
			if (error != null) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (eventSink != null) {
				eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void OnRedirect(string location, bool[] accept) {
			if (eventSink != null) {
				eventSink.FireRedirect(location, accept);
			}
		}

		public override async System.Threading.Tasks.Task DisconnectAsync(int code, string message) {
			await base.DisconnectAsync(code, message);
			if (eventSink != null) {
				eventSink.FireDisconnected(code, message);
			}
		}

		public override void OnError(int code, string description) {
			if (eventSink != null) {
				eventSink.FireError(code, description);
			}
		}

		public override void OnHeader(string field, string value) {
			// Header and cookie events reach the sink only while _eHI is null.
			if (eventSink != null && _eHI == null) {
				eventSink.FireHeader(field, value);
			}
		}

		public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (eventSink != null && _eHI == null) {
				eventSink.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		/// <summary>
		/// Direction 0 is reported as upload progress: 0 at start, the computed percentage during
		/// transfer, and 100 at end; other directions use the transfer events.
		/// </summary>
		public override void OnStartTransfer(int direction) {
			if (eventSink != null) {
				if (direction == 0) {
					eventSink.FireUploadProgress(0);
				}
				else {
					eventSink.FireStartTransfer(direction);
				}
			}
		}

		public override async System.Threading.Tasks.Task OnTransferAsync(int direction, long bytesTransferred, byte[] data) {
			if (eventSink != null) {
				// The percentage comes from the _byE entry for this direction, given the byte
				// count so far.
				int percentDone = _byE[direction]._MGG(bytesTransferred);
				if (direction == 0) {
					eventSink.FireUploadProgress(percentDone);
				}
				else {
					eventSink.FireTransfer(direction, bytesTransferred, percentDone, data);
				}
			}
		}

		public override void OnEndTransfer(int direction) {
			if (eventSink != null) {
				if (direction == 0) {
					eventSink.FireUploadProgress(100);
				}
				else {
					eventSink.FireEndTransfer(direction);
				}
			}
		}

		public override void OnLog(int logLevel, string message, string logType) {
			if (eventSink != null) {
				eventSink.FireLog(logLevel, message, logType);
			}
		}

		public override void OnStatus(string httpVersion, int statusCode, string description) {
			if (eventSink != null) {
				eventSink.FireStatus(httpVersion, statusCode, description);
			}
		}
	}
}
