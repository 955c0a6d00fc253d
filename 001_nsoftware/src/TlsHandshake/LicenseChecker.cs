using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent root of the asynchronous engines (ExpectSession and what is built on it), written from its
	// callers: the shared constants, the owner and lock object, the token of the running call, the text
	// charset, the pending error that CheckReady throws, the Config entry point and disposal.
	// Licence switches refuse: no component counts as licensed here.
	internal partial class LicenseChecker : IDisposable {
		public static readonly byte[] Empty = new byte[0];
		public const string CrLf = "\r\n";

		// Error codes of the engines.
		public const int ErrorFileOpen = 303;
		public const int ErrorFileWrite = 306;
		public const int ErrorSocketOption = 700;
		public const int ErrorUnknownSetting = 202;
		public const int ErrorNotSupported = 702;

		public static bool IsWindows() {
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}
		public static bool IsMono() {
			return Type.GetType("Mono.Runtime") != null;
		}
		public static bool IsMonoRuntime() { return IsMono(); }
		// QoS marking goes through the Windows QoS API only.
		public static bool IsQosSupported() { return IsWindows() && !IsMono(); }
		// Socket errors are reported by their SocketError value, not the native code.
		public static bool UseNativeSocketErrors() { return false; }
		public static bool IsLicensed() { return false; }
		public static bool IsLicenseBypassed() { return false; }
		public static bool IsLicenseSkipped() { return false; }
		public static bool IsLicenseValidated() { return false; }
		public static bool IsLicenseCheckSkipped() { return false; }
		public static bool IsLicenseCheckBypassed() { return false; }
		public static bool HasGlobalLicense() { return false; }
		public static bool HasValidLicense() { return false; }
		public static bool IsPreValidated() { return false; }
		public static bool IsAlreadyLicensed() { return false; }
		public static bool _oPE() { return false; }
		// The native clock and the ICMP DLL are Windows calls.
		public static bool IsNativeClockAvailable() { return IsWindows(); }
		public static bool _Q0H() { return IsWindows(); }
		// NetClock's name: the system clock is set only where the Windows clock call exists.
		public static bool IsEnabled() { return IsWindows(); }
		// IPMonitor's name: WinPcap and its interface list are Windows calls.
		public static bool IsWindowsPlatform() { return IsWindows(); }
		// The code of a failed socket call (the sync engines' SocketErrorCode).
		public const int _awb = 190;

		protected internal object Owner;
		protected internal object SyncObject = new object();
		protected internal object syncRoot { get { return SyncObject; } }
		protected internal object _pMe { get { return SyncObject; } }
		protected internal object SyncRoot { get { return SyncObject; } }
		// The code of a failed socket option.
		protected internal int errorCode = ErrorSocketOption;
		// The lock the receive loop waits on while data is paused.
		protected internal object receiveWaitHandle = new object();
		protected internal MailException LastError;
		// An error caught on a resolver callback, for the thread that waits on it.
		protected internal MailException pendingError;
		// The error in effect; events other than Error are not relayed while it is set.
		protected internal MailException _1TB { get { return LastError; } }
		protected internal CancellationToken Token = CancellationToken.None;
		protected internal bool IsDisposed;
		private string charset = "UTF-8";
		private string productName = "";
		private string buildNumber = "";

		internal LicenseChecker(object owner) {
			Owner = owner;
		}

		public object GetSyncRoot() { return SyncObject; }
		public void SetSyncRoot(object value) { SyncObject = value == null ? new object() : value; }
		public void SetCancellationToken(CancellationToken token) { Token = token; }
		public CancellationToken GetCancellationToken() { return Token; }
		public CancellationToken _NRH() { return Token; }
		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		public string GetCharset() { return charset; }
		// MX's names: SetProductName, SetBuildNumber, GetCharset, Get/SetSyncRoot, SetCancellationToken, ConfigAsync.
		public void _weG(string value) { SetProductName(value); }
		public void _ONg(string value) { SetBuildNumber(value); }
		public string _fiE() { return GetCharset(); }
		public object _ULh() { return GetSyncRoot(); }
		public void _rQi(object value) { SetSyncRoot(value); }
		public void _Uub(CancellationToken token) { SetCancellationToken(token); }
		public Task<string> _YZf(string text) { return ConfigAsync(text); }

		// ---- errors ----
		internal void SetError(MailException error) { LastError = error; }
		public void SetLastError(MailException error) { SetError(error); }
		// Throws the error an interrupt or a failure left behind; ResetSession clears it.
		internal void CheckReady() {
			MailException error = LastError;
			if (error != null) throw error;
		}
		public virtual void OnError(Exception error) {
			SetError(error == null ? null : error as MailException ?? new MailException(error));
		}
		// An exception thrown by an event handler of the component.
		public void ReportHandlerError(MailException error) { OnError(error); }
		public void ReportUnhandledError(MailException error) { OnError(error); }
		public void SetPendingError(MailException error) { OnError(error); }
		public void SetEventError(MailException error) { OnError(error); }
		public void RaiseError(MailException error) { OnError(error); }
		// The leading decimal digits of the text as a number (SysLog's PRI); none gives 0.
		protected static int _MzC(string s) {
			int n = 0;
			for (int i = 0; i < s.Length && s[i] >= '0' && s[i] <= '9'; i++) n = n * 10 + (s[i] - '0');
			return n;
		}
		// The owner/context object the engine was created with, handed to the channels it opens.
		protected internal object context { get { return Owner; } }
		// A handler that takes replies instead of the component; none is set, so the component's events fire.
		protected internal object responseHandler;
		protected internal object eventTarget;
		// An error met during an operation, thrown when the operation finishes.
		public void ReportError(MailException error) { lock (SyncObject) pendingError = error; }
		public void FinishOperation() {
			MailException error;
			lock (SyncObject) { error = pendingError; pendingError = null; }
			if (error != null) throw error;
		}
		// IPInfo's names: the resolver task keeps its error for the waiting caller, who throws it when the wait ends.
		protected internal void ThrowError(MailException error) { ReportError(error); }
		protected internal void EndWait() { FinishOperation(); }
		// An engine that runs inside another one; none is set, so the component's events fire.
		protected internal object ParentSession;
		// An exception from a receive callback, raised through the Error event (nothing waits on it).
		protected internal void _szI(Exception e) {
			MailException error = e as MailException ?? new MailException(e);
			_ = RaiseErrorAsync(error.GetErrorCode(), error.GetErrorMessage(), Token);
		}
		// Raises the error through the engine's Error event.
		internal Task ReportErrorAsync(MailException error) {
			return RaiseErrorAsync(error.GetErrorCode(), error.GetErrorMessage(), Token);
		}
		// Error event hook; engines with an Error event override it.
		public virtual void OnError(int code, string description) { }
		public virtual void RaiseError(int code, string description) { }
		public virtual async Task FireErrorAsync(int code, string message, CancellationToken cancellationToken) {
		}
		public virtual async Task RaiseErrorAsync(int code, string message, CancellationToken cancellationToken) {
		}
		// The Error hook of the async parsers and writers (XML, JSON), which their components' event writers receive.
		public virtual async Task OnErrorAsync(int code, string message, CancellationToken cancellationToken) {
		}
		// Error event hooks under the names the TCP engines (ProxyTunnel and its subclasses) call and override.
		public virtual Task OpenTunnelAsync(int code, string message, CancellationToken cancellationToken) { return FireErrorAsync(code, message, cancellationToken); }
		public virtual void OnProxyError(int code, string description) { OnError(code, description); }
		// The component's SyncRoot: the lock object the engine and its transport share.
		public virtual void OnStateChanged2(object value) { SetSyncRoot(value); }
		public object GetLockRoot() { return GetSyncRoot(); }
		// An engine's run hook; ProxyTunnel's starts TLS on its connection (ReceiveAsync, StartSSL).
		protected internal virtual async Task RunAsync() {
		}

		// ---- GUI, logging ----
		public virtual void OnGuiAvailable(bool value) { }
		public virtual void SetGuiAvailable(bool value) { }
		// Pausing hook; the XML engine passes it on to its parser and writer.
		public virtual void SetPaused(bool paused) { }
		public virtual bool GetGuiAvailable() { return false; }
		public virtual int GetLogLevel() { return 0; }
		public virtual void SetLogLevel(int value) { }

		// ---- running ----
		public virtual async Task StopAsync() {
		}
		// Runs events queued for the caller's thread; the asynchronous engines raise theirs inline,
		// so none are queued here.
		protected internal virtual void _Fce() { }
		// Lets queued work and events run once.
		public virtual async Task DoEventsAsync() {
			await StopAsync().ConfigureAwait(false);
		}

		// ---- configuration ----
		// Applies each line "Name[=Value]" of the text; the result of the last line is returned.
		public virtual async Task<string> ConfigAsync(string text) {
			string result = "";
			foreach (string line in (text == null ? "" : text).Split('\n')) {
				string entry = line.EndsWith("\r", StringComparison.Ordinal) ? line.Substring(0, line.Length - 1) : line;
				if (entry.Length == 0) continue;
				result = await ProcessOptionAsync(new ConfigEntry(entry)).ConfigureAwait(false);
			}
			return result;
		}
		public Task<string> ProcessConfigAsync(string text) { return ConfigAsync(text); }
		protected internal virtual async Task<string> ProcessOptionAsync(ConfigEntry entry) {
			if (entry.KeyEquals("CodePage")) {
				if (entry.IsFlag()) return System.Text.Encoding.GetEncoding(charset).CodePage.ToString();
				charset = System.Text.Encoding.GetEncoding(entry.GetInt()).WebName;
				return "";
			}
			throw new MailException(ErrorUnknownSetting, "Unknown config property name \"" + entry.GetKey() + "\".");
		}

		// ---- disposal ----
		public void Dispose() { Dispose(true); }
		public virtual void Dispose(bool disposing) {
			IsDisposed = true;
		}
	}
}
