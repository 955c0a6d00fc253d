using System;
using System.Text;

namespace CertificateTools {
	// Absent root of the engine classes (ExpectSession, CertificateManager, XmlParser...), written from its
	// callers: the shared byte/line constants and platform switches, the owner and lock object, the text
	// charset, the pending and last errors, disposal, and the Config entry point. Config hands each
	// "Name[=Value]" line to the option hooks; subclasses override the hook under one of its names
	// (ApplyOption, ApplyConfigSetting, GetFeature), whose defaults hand on to the next one, so any of them
	// reaches the subclass. Licence-like bypasses (FIPS, weak keys, skipped MACs) stay off.
	internal class ByteConstants : IDisposable {
		public static readonly byte[] Empty = new byte[0];
		public static readonly byte[] EmptyBytes = Empty;
		public static readonly byte[] _yQc = Empty;
		public static readonly byte[] CrlfBytes = { 13, 10 };
		public static readonly byte[] HeaderEnd = { 13, 10, 13, 10 };
		public static readonly byte[] _Aff = CrlfBytes;
		public static readonly byte[] Newline = { 10 };
		// The line terminator RcmdClient starts with: none, output arrives as it comes.
		public static readonly byte[] _C4b = Empty;
		public const string CrLf = "\r\n";
		public static readonly byte[] LineTerminator = { 13, 10 };
		public const string Crlf = "\r\n";
		public const string LineBreak = "\r\n";
		public const string LineSeparator = "\r\n";
		public const string ListSeparator = "\r\n";
		public const string MaskedValue = "********";

		// Error codes used by the engines.
		public const int InterruptedErrorCode = 301;
		public const int ErrorCannotOpenFile = 303;
		public const int FileOpenErrorCode = 303;
		public const int ErrorFileOpen = 303;
		public const int ParseErrorCode = 303;
		public const int ErrorCannotReadFile = 305;
		public const int ErrorStreamRead = 305;
		public const int IoErrorCode = 305;
		public const int FileWriteErrorCode = 306;
		public const int ErrorCsrCreation = 202;
		public const int NoCertificateError = 272;
		public const int ErrorNotAvailable = 702;
		public const int ErrorNotSupported = 702;
		public const int ErrorUnsupportedInFipsMode = 702;
		public const int _91B = 702;
		// A thousand: milliseconds per second, the top of the reserved-port scan, a PBKDF2 iteration count.
		public const int _n5f = 1000;

		// Platform and policy switches.
		public static readonly bool HasNativeSecurityApi = IsWindows();
		public static bool UsePlatformSecurity = IsWindows();
		public static bool UsePlatformPfx = false;
		public static int Tls13Support = -1;
		public static int ImplementationMode = 0;
		public static int DefaultCipherOptions = 0;
		public static bool ExtendedCipherNames = false;
		public static bool FipsMode = false;
		public static bool WeakKeysAllowed = false;
		public static bool SkipMac = false;
		public static bool DesAllowed = false;
		public static bool TripleDesAllowedInFips = false;
		public static bool Pkcs1AllowedInFips = false;
		public static bool Sha1SigningAllowedInFips = false;

		public static bool IsWindows() {
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}
		public static bool _bzf() { return IsWindows(); }
		public static bool IsMono() { return Type.GetType("Mono.Runtime") != null; }
		public static bool IsFipsEnabled() { return FipsMode; }
		public static bool IsFipsMode() { return FipsMode; }
		// FIPS mode as the S3 engine asks it: SHA-256 checksums instead of MD5, AES only.
		public static bool PreferSha256 { get { return FipsMode; } }
		public static bool _2Jc { get { return FipsMode; } }
		public static bool PreferPbes2() { return true; }
		// Only Windows keeps going when a bind to an explicit local address fails.
		public static bool IgnoresBindFailure() { return false; }

		protected internal object Owner;
		protected internal object SyncRoot = new object();
		protected internal NativeException PendingException;
		protected internal NativeException LastError;
		// An error caught on a helper thread (a name resolution), read by the thread that waits for it.
		protected internal NativeException LastThreadException;
		protected internal bool Disposed;
		protected internal int SslCompatibilityFlags;
		private bool internalSecurityForInstance;
		private string charset = "UTF-8";

		public ByteConstants(object owner) {
			Owner = owner;
		}

		protected internal object LockObject { get { return SyncRoot; } }
		protected internal object _lxD { get { return SyncRoot; } }
		public const string _rxG = Crlf;
		public const string _aAc = "2.0";
		protected internal bool IsDisposed { get { return Disposed; } }
		protected internal bool NativeApiEnabled { get { return HasNativeSecurityApi; } }

		public virtual void AttachOwner(object owner) { Owner = owner; }
		public object GetSyncRoot() { return SyncRoot; }
		public object GetLock() { return SyncRoot; }
		public void SetSyncRoot(object value) { SyncRoot = value == null ? new object() : value; }

		// ---- text charset ----
		public string GetCharset() { return charset; }
		public void SetCharset(string value) { charset = value; }
		public void SetEncoding(string value) { charset = value; }
		public Encoding GetEncoding() { return Encoding.GetEncoding(charset); }
		public string _gEb() { return charset; }

		// ---- errors ----
		public void SetPendingException(NativeException e) { lock (SyncRoot) PendingException = e; }
		public void _N0G(NativeException e) { SetPendingException(e); }
		public void RaiseEventError(NativeException e) { SetPendingException(e); }
		public void ReportHandlerError(NativeException e) { SetPendingException(e); }
		// Throws a pending error once: it is cleared as it is thrown.
		public void CheckPendingException() {
			NativeException e;
			lock (SyncRoot) { e = PendingException; PendingException = null; }
			if (e != null) throw e;
		}
		public void ThrowPendingException() { CheckPendingException(); }
		public void ThrowPendingError() { CheckPendingException(); }
		public NativeException GetLastError() { return LastError; }
		// Records an error raised while the engine ran (a handler's exception or a socket failure);
		// OnError(null) clears it, as a new connection does.
		public virtual void OnError(Exception e) {
			LastError = e == null ? null : e as NativeException ?? new NativeException(e);
		}
		// Error event hooks; a subclass reports through the one it overrides.
		public virtual void OnError(int code, string description) { }
		public virtual void FireError(int code, string description) { }
		public virtual void ReportError(int code, string description) { }
		public void ReportError(NativeException e) { OnError(e); }
		internal virtual void HandleSslError(NativeException e) { OnError(e); }
		// Log event hook; engines with a Log event override it.
		public virtual void FireLog(int logLevel, string message, string logType) { }
		protected internal virtual void ProcessQueuedEvents() { }

		// ---- platform security ----
		public bool UsesInternalSecurity() { return internalSecurityForInstance || !UsePlatformSecurity || !HasNativeSecurityApi; }
		public void SetInternalSecurityForInstance(bool value) { internalSecurityForInstance = value; }

		// ---- GUI / interrupts ----
		public virtual void OnInterruptRequested(bool value) { }
		public virtual void SetGuiAvailable(bool value) { }
		public virtual bool IsGuiAvailable() { return false; }

		// ---- configuration ----
		// Applies each line of the text; the result of the last line is returned.
		public virtual string Config(string text) {
			string result = "";
			foreach (string line in StringUtil.Split(text == null ? "" : text, "\n", true, false)) {
				string l = line.EndsWith("\r", StringComparison.Ordinal) ? line.Substring(0, line.Length - 1) : line;
				result = ApplyOption(new PropertyRequest(l));
			}
			return result;
		}
		protected internal virtual string ApplyOption(PropertyRequest request) { return ApplyConfigSetting(request); }
		protected internal virtual string ApplyConfigSetting(PropertyRequest request) { return GetFeature(request); }
		protected internal virtual string GetFeature(PropertyRequest request) {
			if (request.Is("CodePage")) {
				if (request.IsGet()) return GetEncoding().CodePage.ToString();
				charset = Encoding.GetEncoding(request.GetInt()).WebName;
				return "";
			}
			throw new NativeException(202, "Unknown config setting: " + request.GetName());
		}

		// ---- disposal ----
		public void Dispose() { Dispose(true); }
		public virtual void Dispose(bool disposing) {
			if (!Disposed) CloseCore();
		}
		protected virtual void CloseCore() { ReleaseResources(); }
		protected void ReleaseResources() { Disposed = true; }
	}
}
