/*
 * Provides threading and configuration helpers: awaiting work under a reentrant lock key, turning
 * asynchronous work into blocking calls with an optional time limit, starting threads and tasks
 * without flowing the caller's ExecutionContext, parsing "name[bracket]=value" option strings, and
 * holding shared byte and character constants. EventCallRunner takes a releasable key from its
 * AsyncReentrantLock, awaits a task, then releases the key and puts back the saved token on its
 * LicenseChecker before rethrowing any failure. BlockingCallGuard reads its timeout once, when the
 * class is first used. ConfigEntry does all parsing in its constructor, and its getters only
 * convert the stored value.
 */
namespace TlsHandshake {
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Text.RegularExpressions;
	using System.Security.Cryptography.X509Certificates;

	/// <summary>
	/// Awaits a task and, when a releasable key is held, releases it afterwards while restoring the context's token.
	/// </summary>
	internal sealed class EventCallRunner {
	    /// <summary>
	    /// May be null; RunAsync then just awaits the task with no key handling.
	    /// </summary>
	    internal readonly AsyncReentrantLock Source;
	
	    /// <summary>
	    /// Assigned after construction and may be null; when set, its Token is read before the
	    /// await and written back after the key is released.
	    /// </summary>
	    internal LicenseChecker Context;
	
	    internal EventCallRunner(AsyncReentrantLock source) {
	        Source = source;
	    }
	
	    public async System.Threading.Tasks.Task RunAsync(System.Threading.Tasks.Task task) {
	        // When no key is returned, the else branch awaits the task directly, and exceptions
	        // propagate untouched.
	        string key = Source == null ? null : Source.TryTakeReleasableKey();
	
	        if (key != null) {
	            LicenseChecker context = Context;
	            System.Threading.CancellationToken token = context == null ? System.Threading.CancellationToken.None : context.Token;
	            // The failure is held instead of thrown so that the key release below still runs
	            // when the task faults.
	            Exception error = null;
	            try {
	                await task.ConfigureAwait(false);
	            } catch (Exception ex) {
	                error = ex;
	            }
	            await Source.ReleaseKeyAsync(key).ConfigureAwait(false);
	            if (context != null) {
	                // Replaces whatever was assigned to Token during the await or the release with
	                // the value read before the await.
	                context.Token = token;
	            }
	            if (error != null) {
	                // Rethrows the original exception with its original stack trace rather than
	                // wrapping it.
	                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
	            }
	        } else {
	            await task.ConfigureAwait(false);
	        }
	    }

	}

	/// <summary>
	/// Helpers for the synchronous-over-asynchronous wait points in this component.
	/// </summary>
	internal static class BlockingCallGuard {
	
	    // How long a blocking property or method call waits for its underlying asynchronous work to
	    // finish. Configurable with the NSOFTWARE_ASYNC_EVENT_CALL_TIMEOUT environment variable
	    // (milliseconds; 0 = wait forever; default 300000 = 5 minutes).
	    private const int DefaultTimeoutMs = 300000;
	    private const string TimeoutVariable = "NSOFTWARE_ASYNC_EVENT_CALL_TIMEOUT";
	
	    /// <summary>
	    /// Maps the variable's text to a wait in milliseconds, with -1 meaning no limit. A missing,
	    /// unreadable, unparseable or negative value gives the default. For example " 1500 " gives
	    /// 1500, "0" gives -1, and "-5" gives 300000.
	    /// </summary>
	    private static int ReadTimeout() {
	        string text;
	        try {
	            text = Environment.GetEnvironmentVariable(TimeoutVariable);
	        } catch (Exception) {
	            return DefaultTimeoutMs;
	        }
	        if (text == null) {
	            return DefaultTimeoutMs;
	        }
	        int parsed;
	        if (!Int32.TryParse(text.Trim(), out parsed) || parsed < 0) {
	            return DefaultTimeoutMs;
	        }
	        return parsed == 0 ? -1 : parsed;
	    }
	
	    /// <summary>
	    /// Read once during type initialization, so later changes to the variable have no effect in
	    /// the running process.
	    /// </summary>
	    private static readonly int TimeoutMs = ReadTimeout();
	
	    /// <summary>
	    /// With skipTimeout false, first does a bounded wait that throws MailException 201 if the
	    /// task is still running. GetResult then blocks with no limit and rethrows the task's own
	    /// exception rather than an AggregateException.
	    /// </summary>
	    public static void Wait(System.Threading.Tasks.Task task, bool skipTimeout) {
	        if (!skipTimeout) {
	            WaitWithTimeout(task);
	        }
	        task.ConfigureAwait(false).GetAwaiter().GetResult();
	    }
	
	    /// <summary>
	    /// Same two-step wait as Wait, returning the task's result.
	    /// </summary>
	    public static T Wait2<T>(System.Threading.Tasks.Task<T> task, bool skipTimeout) {
	        if (!skipTimeout) {
	            WaitWithTimeout(task);
	        }
	        return task.ConfigureAwait(false).GetAwaiter().GetResult();
	    }
	
	    private static void WaitWithTimeout(System.Threading.Tasks.Task task) {
	        if (TimeoutMs == -1) {
	            return;
	        }
	        bool finished;
	        try {
	            // Task.Wait reports a faulted or canceled task as an exception. Returning here
	            // leaves GetResult in the caller to surface the inner exception.
	            finished = task.Wait(TimeoutMs);
	        } catch (Exception) {
	            // A faulted task: the call that waits on the task will report the error, so stay out of its way here.
	            return;
	        }
	        if (!finished) {
	            throw new MailException(201, "A blocking call made from inside an event handler did not finish within " + TimeoutMs + " ms. Event handlers run inline on the thread that advances this component's asynchronous work, so a blocking call made from a handler can end up waiting on work that only that same thread could perform. Return from the handler and make the call afterwards, or set " + TimeoutVariable + " to 0 to wait without a time limit.");
	        }
	    }

	}

	/// <summary>
	/// Starts a new thread or task flowing an empty ExecutionContext.
	/// </summary>
	internal static class FlowSuppression {
	    /// <summary>
	    /// Calling SuppressFlow while flow is already suppressed throws InvalidOperationException,
	    /// so that case starts the thread directly. Otherwise the using block restores flow once
	    /// Start has returned, and the new thread has already captured the empty context.
	    /// </summary>
	    public static void StartThread(System.Threading.Thread thread) {
	        if (System.Threading.ExecutionContext.IsFlowSuppressed()) {
	            thread.Start();
	        } else {
	            using (System.Threading.AsyncFlowControl flowControl = System.Threading.ExecutionContext.SuppressFlow()) {
	                thread.Start();
	            }
	        }
	    }

	    public static void StartThread(System.Threading.Thread thread, object parameter) {
	        if (System.Threading.ExecutionContext.IsFlowSuppressed()) {
	            thread.Start(parameter);
	        } else {
	            using (System.Threading.AsyncFlowControl flowControl = System.Threading.ExecutionContext.SuppressFlow()) {
	                thread.Start(parameter);
	            }
	        }
	    }

	    /// <summary>
	    /// Task.Run captures the context when the task is queued, so suppression only has to cover
	    /// this call. Returning from inside the using still disposes it and restores flow.
	    /// </summary>
	    public static System.Threading.Tasks.Task RunTask(Action action) {
	        if (System.Threading.ExecutionContext.IsFlowSuppressed()) {
	            return System.Threading.Tasks.Task.Run(action);
	        } else {
	            using (System.Threading.AsyncFlowControl flowControl = System.Threading.ExecutionContext.SuppressFlow()) {
	                return System.Threading.Tasks.Task.Run(action);
	            }
	        }
	    }

	    /// <summary>
	    /// This Task.Run overload unwraps the inner task, so the returned task completes only when
	    /// the task produced by action does.
	    /// </summary>
	    public static System.Threading.Tasks.Task RunTask(Func<System.Threading.Tasks.Task> action) {
	        if (System.Threading.ExecutionContext.IsFlowSuppressed()) {
	            return System.Threading.Tasks.Task.Run(action);
	        } else {
	            using (System.Threading.AsyncFlowControl flowControl = System.Threading.ExecutionContext.SuppressFlow()) {
	                return System.Threading.Tasks.Task.Run(action);
	            }
	        }
	    }

	    /// <summary>
	    /// Runs a synchronous function on the thread pool, and the task's result is the function's
	    /// return value.
	    /// </summary>
	    public static System.Threading.Tasks.Task<T> RunTaskResult2<T>(Func<T> action) {
	        if (System.Threading.ExecutionContext.IsFlowSuppressed()) {
	            return System.Threading.Tasks.Task.Run(action);
	        } else {
	            using (System.Threading.AsyncFlowControl flowControl = System.Threading.ExecutionContext.SuppressFlow()) {
	                return System.Threading.Tasks.Task.Run(action);
	            }
	        }
	    }

	    /// <summary>
	    /// Unwrapping overload: the returned task carries the result or fault of the inner
	    /// Task&lt;T&gt;.
	    /// </summary>
	    public static System.Threading.Tasks.Task<T> RunTaskResult<T>(Func<System.Threading.Tasks.Task<T>> action) {
	        if (System.Threading.ExecutionContext.IsFlowSuppressed()) {
	            return System.Threading.Tasks.Task.Run(action);
	        } else {
	            using (System.Threading.AsyncFlowControl flowControl = System.Threading.ExecutionContext.SuppressFlow()) {
	                return System.Threading.Tasks.Task.Run(action);
	            }
	        }
	    }

	}

    /// <summary>
    /// Holds one option parsed from text such as Header[2]="a\tb". With decode on, that gives key
    /// "Header", bracket text "2" and value a, tab, b, and GetIndex returns 2. Text with no '='
    /// becomes a flag whose value is empty.
    /// </summary>
    internal class ConfigEntry {
        
        // Whether the option is a flag.
        private bool isFlag = false;
        
        // Contains the name:value pair.
        private string key = "";
        private string value = "";
        
        // Contains any additional info given inside square braces.
        private int index = -1;
        private string bracketText = "";
        
        public ConfigEntry(string text) : this(text, false) {
        }

        public ConfigEntry(string text, bool decode) {
            // Null or empty text leaves the defaults: not a flag, with empty key, value and
            // bracket text.
            if (text == null || text.Length == 0) {
                return;
            }
            // Splits at the first '=' only, so later '=' characters stay in the value, as in a=b=c
            // giving value "b=c".
            int pos = text.IndexOf("=", StringComparison.Ordinal);
            if (pos == -1) {
                isFlag = true;
                key = text.Trim();
            }
            else {
                key = StringUtil.Slice(text, 0, pos).Trim();
                // Text ending in '=' leaves the value empty.
                if (pos < text.Length - 1) {
                    value = StringUtil.From(text, pos + 1).Trim();
                }
                // Strips the leading quote, and the trailing quote only if it is present, so "abc
                // with no closing quote becomes abc.
                if (value.StartsWith("\"", StringComparison.Ordinal)) {
                    int end = value.Length;
                    if (value[end - 1] == '"') {
                        --end;
                    }
                    value = StringUtil.Slice(value, 1, end);
                    
                    // If decoding is on, replace escape sequences with corresponding values
                    if (decode) {
                        Common.TextBuilder builder = new Common.TextBuilder();
                        for (int i = 0; i < value.Length; i++) {
                            // A backslash followed by r, n or t becomes that control character,
                            // and before any other character it is dropped, so \\ gives \ and \"
                            // gives ". A lone backslash at the end is kept. Escapes are decoded
                            // only inside quoted values.
                            if (value[i] == '\\' && (i + 1) < value.Length) {
                                i++;
                                if (value[i] == 'r') {
                                    builder.AppendChar('\r');
                                } else if (value[i] == 'n') {
                                    builder.AppendChar('\n');
                                } else if (value[i] == 't') {
                                    builder.AppendChar('\t');
                                } else {
                                    builder.AppendChar(value[i]);
                                }
                            } else {
                                // Nothing needs to be escaped.
                                builder.AppendChar(value[i]);
                            }
                        }
                        value = builder.ToText();
                    }
                }
            }
            
            // Check for trailing square braces
            pos = key.IndexOf("[", StringComparison.Ordinal);
            if (pos != -1) {
                // The search for ']' starts at the '[', and when there is no ']' the bracket text
                // runs to the end of the key.
                int close = key.IndexOf("]", pos, StringComparison.Ordinal);
                if (close < 0) {
                    close = key.Length;
                }
                if (close != pos) {
                    bracketText = StringUtil.Slice(key, pos + 1, close).Trim();
                }
                // Text after ']' is appended back to the key, so "a[1]b" gives key "ab" and
                // bracket text "1". The result is not trimmed again, so a space before '[' stays
                // in the key.
                key = StringUtil.Slice(key, 0, pos) + (close == key.Length ? "" : StringUtil.From(key, close + 1));
            }
        }
        
        /// <summary>
        /// Parses the bracket text on demand and caches only non-negative results. Empty or
        /// non-numeric text returns -1, and a negative number such as "-3" is returned but parsed
        /// again on every call.
        /// </summary>
        public int GetIndex() {
            if (index < 0) {
                try {
                    index = Int32.Parse(bracketText);
                }
                catch (Exception) {
                }
            }
            return index;
        }
        
        public string GetBracketText() {
            return bracketText;
        }
        
        public bool IsFlag() {
            return isFlag;
        }
        
        public bool KeyEquals(string name) {
            return StringUtil.EqualsIgnoreCase(key, name);
        }
        
        public string GetKey() {
            return key;
        }
        
        public string GetValue() {
            return value;
        }
        
        /// <summary>
        /// Returns the same stored value as GetValue; when the entry was built with decode on, that
        /// value is already decoded.
        /// </summary>
        public string GetRawValue() {
            return value;
        }
        
        /// <summary>
        /// Accepts 1/yes/true and 0/no/false in any letter case, ignoring surrounding whitespace.
        /// Anything else, including an empty value, throws MailException 202 naming the key and
        /// value.
        /// </summary>
        public bool GetBool() {
            string normalized = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
            if (normalized.Equals("1") || normalized.Equals("yes") || normalized.Equals("true")) {
                return true;
            }
            if (normalized.Equals("0") || normalized.Equals("no") || normalized.Equals("false")) {
                return false;
            }
            throw new MailException(202, "Error parsing boolean value \"" + key + "\": [" + value + "]");
        }
        
        /// <summary>
        /// Boolean words map to 1 and 0. After lowercasing, "0x1F" passes "1f" to
        /// StringUtil.ParseHex and casts the result to int, and other text goes to Int32.Parse. Any
        /// parsing failure becomes MailException 202.
        /// </summary>
        public int GetInt() {
            // We need to handle the case where the value could be bool.
            string normalized = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
            if (normalized.Equals("1") || normalized.Equals("yes") || normalized.Equals("true")) {
                return 1;
            }
            if (normalized.Equals("0") || normalized.Equals("no") || normalized.Equals("false")) {
                return 0;
            }
            try {
                // Parse and return the value.
                if (normalized.StartsWith("0x", StringComparison.Ordinal)) {
                    return (int)StringUtil.ParseHex(StringUtil.From(normalized, 2));
                }

                return Int32.Parse(normalized);
            }
            catch (Exception) {
                throw new MailException(202, "Error parsing integer value \"" + key + "\": [" + value + "]");
            }
        }
        
        /// <summary>
        /// Unlike GetInt, accepts no boolean words, so "true" throws MailException 202. A "0x"
        /// prefix is handled by ParseHexLong.
        /// </summary>
        public long GetLong() {
            string normalized = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
            try {
                if (normalized.StartsWith("0x", StringComparison.Ordinal)) {
                    return StringUtil.ParseHexLong(StringUtil.From(normalized, 2));
                }
                return Int64.Parse(normalized);
            }
            catch (Exception) {
                throw new MailException(202, "Error parsing long value \"" + key + "\": [" + value + "]");
            }
        }

    }

    internal class EnvironmentInfo {		

		/// <summary>
		/// Shared static arrays and strings for line endings, separators and empty values.
		/// </summary>
		public static byte[] EmptyBytes = new byte[0];
		public static char[] EmptyChars = new char[0];
		public static string CrString = "\x0D";
		public static string LfString = "\x0A";
		public static string ColonString = ":";

		public static string CrLf = CrString + LfString;
		public static byte[] CrBytes = new byte[1] {(byte)13};
		public static byte[] LfBytes = new byte[1] {(byte)10};
		public static byte[] SpaceBytes = new byte[1] {(byte)32};
		public static byte[] TabBytes = new byte[1] {(byte)9};
		public static byte[] CrLfBytes = new byte[2] { 13, 10 };
		public static byte[] DoubleCrLfBytes = new byte[4] { 13, 10, 13, 10 };
		public const string Empty = "";
		public const char CarriageReturn = (char)(13);
		public const char LineFeed = (char)(10);
		public const char Space = (char)(32);
		public const char Tab = (char)(9);
		public const char Colon = (char)(58);
		public const byte CarriageReturnByte = (byte)(13);
		public const byte LineFeedByte = (byte)(10);
		public const byte SpaceByte = (byte)(32);
		public const byte TabByte = (byte)(9);
		public const byte ColonByte = (byte)(58);
		public const string Backslash = "\x5c";

		public static string GetNewLine() {
			return Environment.NewLine;
		}
		/// <summary>
		/// "DN" followed by the runtime's major version, for example "DN8" when the major version
		/// is 8.
		/// </summary>
		public static string GetRuntimeTag() {
			return "DN" + Environment.Version.Major;
		}
		public static string GetPlatformName() {
			// Checks Windows first, then macOS, and reports any other system as Linux/Unix.
			return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".NET (Windows)" : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? ".NET (macOS)" : ".NET (Linux/Unix)";
		}
	
		public static int GetOsMajorVersion() { return Environment.OSVersion.Version.Major; }
		/// <summary>
		/// Static initializers run in text order, so NewLine is set before NewLineBytes converts
		/// it, just as CrString and LfString are set before CrLf joins them.
		/// </summary>
		public static string NewLine = EnvironmentInfo.GetNewLine();
		public static byte[] NewLineBytes = StringUtil.ToBytes(NewLine);
		public static string RuntimeTag = EnvironmentInfo.GetRuntimeTag();

		public EnvironmentInfo() { }

    }


}
