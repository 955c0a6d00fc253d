/*
 * Holds the settings, timing and wait logic of a session, and records exchanged bytes as
 * expect-script lines. ApplySetting routes named options to getters and setters. Restart,
 * UpdateStartTicks and WaitRemaining share StartTicks, TimeoutValue and TimeoutUnit to enforce an
 * overall deadline. WaitFor checks pending errors under SyncLock before and after each short wait,
 * so an Interrupt shows up in the waiting thread. Asn1Time wraps a DateTime with an optional zone,
 * parses ASN.1 UTCTime, GeneralizedTime and many text formats, and converts between local, UTC and
 * fixed offsets.
 */
using System;
using System.Threading;
using System.IO;
using System.Globalization;
using Transport.Streams;

namespace AeadCipher
{
	/// <summary>
	/// Session state guarded by SyncLock from the base class: timeout clocks, a stack of master
	/// threads, GUI availability and the two recording sinks (a file writer and an in-memory
	/// LineBuffer).
	/// </summary>
	internal class ExpectSession : PlatformSupport
	{
		internal const int ModeNone = 0;
		internal const int ModeRead = 1;
		internal const int ModeWrite = 2;
		internal const int LogLevelNone = 0;
		internal const int LogLevelClient = 1;
		internal const int LogLevelServer = 2;
		internal const int LogLevelInfo = 3;

		// OptionTimeoutUsesAbsoluteExpiration
		protected internal bool absoluteTimeoutEnabled;

		private string recordFile = "";
		private string threadCulture = "";
		private string threadUICulture = "";
		private int logLevel = 1;
		/// <summary>
		/// Milliseconds from Clock when the overall timeout began; 0 means no deadline is running.
		/// </summary>
		protected internal long StartTicks;
		/// <summary>
		/// Zero turns the read clock off, because UpdateReadTicks then stores 0 in ReadStartTicks.
		/// </summary>
		protected internal int BufferSize;

		protected internal long ReadStartTicks;
		/// <summary>
		/// The current master thread; earlier values are kept in previousThreads so
		/// RestorePreviousThread can return to them.
		/// </summary>
		protected internal Thread CurrentThread;
		protected internal bool SynchronizeEvents;
		private bool guiAvailable;
		private FileWriter recordWriter;
		// OptionRecordToString
		protected internal LineBuffer Recorder;

		protected internal bool UseDaemonThreads = true;

		//
		// Constructor
		internal ExpectSession(object a) : base(a)
		{
			// GUI availability follows whether the calling thread has a SynchronizationContext.
			// Only if that check throws does the static default (true) apply. A ServiceException
			// from either call is swallowed, so construction never fails here.
			try
			{
				// OptionGuiAvailable
				try
				{
					SetGuiAvailable(System.Threading.SynchronizationContext.Current != null);
					return;
				}
				catch (Exception)
				{
				}
				SetGuiAvailable(defaultGuiAvailable);
			}
			catch (ServiceException)
			{
			}
		}

		protected internal void SetUseMasterThread(bool a)
		{
			useMasterThread = a;
		}
		protected internal bool GetUseMasterThread()
		{
			return useMasterThread;
		}

		protected internal void SetSynchronizeEvents(bool a)
		{
			SynchronizeEvents = a;
		}
		protected internal bool GetSynchronizeEvents()
		{
			return SynchronizeEvents;
		}
		public virtual int GetLogLevel()
		{
			return logLevel;
		}
		public virtual void SetLogLevel(int a)
		{
			logLevel = a;
		}
		/// <summary>
		/// Does nothing when useMasterThread is false, so the master thread then stays as it was.
		/// </summary>
		internal void UseCurrentThread()
		{
			if (useMasterThread)
			{
				SetMasterThread(PlatformHelper.GetCurrentThread());
			}
		}
		internal Thread GetMasterThread()
		{
			return CurrentThread;
		}
		/// <summary>
		/// Pushes the old thread, even a null one, before replacing it. Setting the same thread
		/// again pushes nothing, so repeated calls do not grow the stack.
		/// </summary>
		internal void SetMasterThread(Thread a)
		{
			if (CurrentThread != a)
			{
				previousThreads.Add(CurrentThread);
				CurrentThread = a;
			}
		}
		/// <summary>
		/// Pops the most recent saved thread. With an empty stack the master thread becomes null
		/// rather than staying as it is.
		/// </summary>
		internal virtual void RestorePreviousThread()
		{
			if (previousThreads.Count > 0)
			{
				CurrentThread = (Thread)previousThreads[previousThreads.Count - 1];
				previousThreads.RemoveAt(previousThreads.Count - 1);
				return;
			}
			CurrentThread = null;
		}
		// OptionThreadCulture
		public string GetThreadCulture()
		{
			return threadCulture;
		}
		public void SetThreadCulture(string a)
		{
			threadCulture = a;
		}
		// OptionThreadUICulture
		public string GetThreadUICulture()
		{
			return threadUICulture;
		}
		public void SetThreadUICulture(string a)
		{
			threadUICulture = a;
		}
		/// <summary>
		/// Each branch either returns the current value as text when the reader is a lookup, or
		/// applies the new value and falls through to return "". Boolean values come back as "True"
		/// or "False". Unknown names go to the base class, whose result is returned unchanged.
		/// </summary>
		protected internal override string ApplySetting(PropertyReader a)
		{
			if (a.HasName("AbsoluteTimeout"))
			{
				if (a.IsLookup())
				{
					return GetAbsoluteTimeout().ToString();
				}
				SetAbsoluteTimeout(a.GetBoolValue());
			}
			else if (a.HasName("UseMasterThread"))
			{
				if (a.IsLookup())
				{
					return GetUseMasterThread().ToString();
				}
				SetUseMasterThread(a.GetBoolValue());
			}
			else if (a.HasName("SynchronizeEvents"))
			{
				if (a.IsLookup())
				{
					return GetSynchronizeEvents().ToString();
				}
				SetSynchronizeEvents(a.GetBoolValue());
			}
			else if (a.HasName("TimeoutInMilliseconds"))
			{
				if (a.IsLookup())
				{
					// TimeoutUnit is the number of milliseconds per timeout unit: 1 when timeouts
					// are in milliseconds, 1000 when in seconds.
					return (TimeoutUnit == 1).ToString();
				}
				TimeoutUnit = a.GetBoolValue() ? 1 : 1000;
			}
			else if (a.HasName("GuiAvailable"))
			{
				if (a.IsLookup())
				{
					return GetGuiAvailable().ToString();
				}
				SetGuiAvailable(a.GetBoolValue());
			}
			else if (a.HasName("RecordToFile"))
			{
				if (a.IsLookup())
				{
					return GetRecordFile();
				}
				SetRecordFile(a.GetValueText());
			}
			else if (a.HasName("RecordToString"))
			{
				if (a.IsLookup())
				{
					if (Recorder != null)
					{
						// The recorded bytes are returned as an ASCII string; without a recorder
						// the lookup gives "".
						return BufferHelper.AsciiString(Recorder.GetBytes());
					}
					return "";
				}
				// Only "on", matched by SameText, creates a fresh buffer. Any other value drops
				// the buffer and everything recorded in it.
				if (BufferHelper.SameText(a.GetStringValue(), "on"))
				{
					Recorder = new LineBuffer();
				}
				else
				{
					Recorder = null;
				}
			}
			else if (a.HasName("UseCustomAWTEventQueue"))
			{
				if (a.IsLookup())
				{
					return GetUseCustomEventQueue().ToString();
				}
				SetUseCustomEventQueue(a.GetBoolValue());
			}
			else if (a.HasName("ThreadCulture"))
			{
				if (a.IsLookup())
				{
					return GetThreadCulture();
				}
				SetThreadCulture(a.GetValueText());
			}
			else if (a.HasName("ThreadUICulture"))
			{
				if (a.IsLookup())
				{
					return GetThreadUICulture();
				}
				SetThreadUICulture(a.GetValueText());
			}
			else if (a.HasName("UseDaemonThreads"))
			{
				if (a.IsLookup())
				{
					return UseDaemonThreads.ToString();
				}
				UseDaemonThreads = a.GetBoolValue();
			}
			else if (a.HasName("LogLevel"))
			{
				if (a.IsLookup())
				{
					return GetLogLevel().ToString();
				}
				SetLogLevel(a.GetIntValue());
			}
			else
			{
				return base.ApplySetting(a);
			}
			return "";
		}
		public virtual void SetAbsoluteTimeout(bool a)
		{
			absoluteTimeoutEnabled = a;
		}
		public virtual bool GetAbsoluteTimeout()
		{
			return absoluteTimeoutEnabled;
		}

		public void SetRecordFile(string a)
		{
			recordFile = a;
		}
		public string GetRecordFile()
		{
			return recordFile;
		}

		/// <summary>
		/// The pulse wakes threads blocked in WaitFor on SyncLock, so a caller such as
		/// WaitRemaining recomputes its wait with the new value instead of sleeping out the old
		/// slice.
		/// </summary>
		public virtual void SetTimeout(int a)
		{
			lock (SyncLock)
			{
				// The cap keeps TimeoutValue * TimeoutUnit within int range: 2147483 * 1000 =
				// 2147483000, which is below 2147483647.
				if (a > 2147483)
				{
					a = 2147483;
				}
				TimeoutValue = a;
				PlatformHelper.PulseAllWaiters(SyncLock);
			}
		}
		public virtual int GetTimeout()
		{
			return TimeoutValue;
		}
		/// <summary>
		/// The read clock restarts before subclasses are told of the new size through
		/// OnBufferSizeChanged.
		/// </summary>
		public void SetBufferSize(int a)
		{
			BufferSize = a;
			UpdateReadTicks();
			OnBufferSizeChanged(a);
		}
		/// <summary>
		/// Empty hook for subclasses; called after BufferSize and ReadStartTicks are updated.
		/// </summary>
		protected internal virtual void OnBufferSizeChanged(int a)
		{
		}
		public int GetBufferSize()
		{
			return BufferSize;
		}
		public bool GetUseCustomEventQueue()
		{
			return useCustomEventQueue;
		}
		public void SetUseCustomEventQueue(bool a)
		{
			useCustomEventQueue = a;
		}
		/// <summary>
		/// Under SyncLock: optionally takes the calling thread as master, restarts both clocks, and
		/// clears PendingError so an earlier interrupt or error is not thrown by the next wait.
		/// </summary>
		internal virtual void Restart()
		{
			lock (SyncLock)
			{
				if (SynchronizeEvents)
				{
					UseCurrentThread();
				}
				UpdateStartTicks();
				PendingError = null;
			}
		}
		internal virtual void UpdateStartTicks()
		{
			UpdateReadTicks();
			// StartTicks of 0 means no overall timeout is running. Zero TimeoutValue therefore
			// disables the deadline.
			StartTicks = (TimeoutValue == 0 ? 0L : Clock.NowMilliseconds());
		}
		/// <summary>
		/// Same zero convention as StartTicks: with BufferSize 0 the read clock is marked as not
		/// running.
		/// </summary>
		internal virtual void UpdateReadTicks()
		{
			ReadStartTicks = (BufferSize == 0 ? 0L : Clock.NowMilliseconds());
		}
		public virtual void Interrupt()
		{
			InterruptWaiters();
		}
		/// <summary>
		/// Records an interrupted error and wakes every waiter on SyncLock, so a thread in WaitFor
		/// reaches its ThrowPending check without waiting out its slice.
		/// </summary>
		internal virtual void InterruptWaiters()
		{
			lock (SyncLock)
			{
				RecordError(new ServiceException(ErrorInterrupted, "Interrupted."));
				PlatformHelper.PulseAllWaiters(SyncLock);
			}
		}

		/// <summary>
		/// Returns null, so GetGuiContext yields null and SetGuiAvailable(true) keeps the flag
		/// true.
		/// </summary>
		private object CreateGuiContext()
		{
			return null;
		}

		private static bool guiContextChecked = false;
		private static object guiContext = null;

		/// <summary>
		/// The result is cached in static fields shared by all sessions. The checked flag is set
		/// before creation, so a creation that throws is not retried and later calls return the
		/// cached null.
		/// </summary>
		private object GetGuiContext()
		{
			try
			{
				if (!guiContextChecked)
				{
					guiContextChecked = true;
					guiContext = CreateGuiContext();
				}
				return guiContext;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Interrupts only when the request flag is set and the session is not yet disposed.
		/// </summary>
		public override void OnInterruptRequest(bool a)
		{
			if (a && !AlreadyDisposed)
			{
				InterruptWaiters();
			}
		}
		private static bool defaultGuiAvailable = true;
		// OptionGuiAvailable
		public override void SetGuiAvailable(bool a)
		{
			lock (SyncLock)
			{
				guiAvailable = a;
				if (a)
				{
					guiAvailable = GetGuiContext() == null;
				}
			}
		}
		public override bool GetGuiAvailable()
		{
			return guiAvailable;
		}
		/// <summary>
		/// The read clock always restarts. The overall deadline restarts only in relative mode and
		/// only when one is running; for example, with TimeoutValue 10 seconds, a refresh 8 s in
		/// pushes the deadline to 10 s after the refresh.
		/// </summary>
		public virtual void RefreshTimeout(int a)
		{
			UpdateReadTicks();
			if (!absoluteTimeoutEnabled && StartTicks != 0L)
			{
				UpdateStartTicks();
			}
		}

		public virtual void WaitBriefly()
		{
			// WaitFor passes at most 20 ms to WaitTimed per call, so one call here blocks for at
			// most one 20 ms slice, not 50 ms.
			WaitFor(50);
		}

		public virtual void WaitRemaining()
		{
			// Without a running timeout, the wait is 100 ms. Otherwise it is the time left until
			// StartTicks + TimeoutValue * TimeoutUnit. For example, TimeoutValue 5 in seconds gives a
			// deadline 5000 ms after the start. A passed deadline goes negative and WaitFor
			// throws.
			int a = (StartTicks == 0L) ? 100 : (int)(StartTicks + TimeoutValue * TimeoutUnit - Clock.NowMilliseconds());
			WaitFor(a);
		}
		/// <summary>
		/// A negative wait means the deadline has passed and throws timeout 201. Pending errors are
		/// thrown both before and after the wait, so an interrupt recorded while blocked surfaces
		/// at once. Each call waits at most 20 ms; zero skips the wait but still pumps GUI messages
		/// and checks errors.
		/// </summary>
		internal virtual void WaitFor(int a)
		{
			lock (SyncLock)
			{
				if (a < 0)
				{
					throw new ServiceException(201, "Timeout.");
				}
				ThrowPending();
				if (guiAvailable && GuiHelper.HasMessagePump)
				{
					GuiHelper.PumpMessages();
				}
				if (a > 0)
				{
					PlatformHelper.WaitTimed(SyncLock, a > 20 ? 20 : a);
				}
				ThrowPending();
			}
		}
		// OptionRecordToFile
		internal void OpenRecordingFile()
		{
			CloseRecordingFile();
			if (recordFile.Length > 0)
			{
				try
				{
					recordWriter = new FileWriter(recordFile, true, FileShare.ReadWrite);
				}
				catch (IOException)
				{
					// invalid record file specified.
					throw new ServiceException(ErrorCannotOpenRecordFile, "Error opening file specified by RecordToFile.");
				}
			}
			if (Recorder != null)
			{
				Recorder.Reset();
			}
		}

		/// <summary>
		/// Close errors are ignored, and the writer is always dropped in finally, so a failed close
		/// is not retried.
		/// </summary>
		internal void CloseRecordingFile()
		{
			if (recordWriter != null)
			{
				try
				{
					recordWriter.Close();
				}
				catch (IOException)
				{
				}
				finally
				{
					recordWriter = null;
				}
			}
		}
		/// <summary>
		/// Bytes go to the file first and then to the in-memory buffer. A file write failure throws
		/// before the buffer is updated, so the two copies can differ after an error.
		/// </summary>
		internal void WriteRecording(byte[] a)
		{
			if (recordWriter != null)
			{
				try
				{
					recordWriter.WriteAndFlush(a);
				}
				catch (IOException)
				{
					// error writing to file
					throw new ServiceException(ErrorCannotWriteRecordFile, "Error writing recorded data to file.");
				}
			}
			if (Recorder != null)
			{
				Recorder.AppendBytes(a);
			}
		}
		// Options.RecordToFile send/receive
		internal void RecordData(int a, byte[] b)
		{
			RecordChunk(a, b, 0, b.Length);
		}
		// Options.RecordToFile send/receive
		internal void RecordChunk(int a, byte[] b, int c, int d)
		{
			if (recordWriter != null || Recorder != null)
			{
				if (d > 0)
				{
					if (c != 0 || d != b.Length)
					{
						b = BufferHelper.CopyBytes(b, c, d);
					}
					// True means binary: some line break is a lone CR or LF.
					bool e = !IsCrLfText(b);
					switch (a)
					{
						case 0:
							WriteRecording(BufferHelper.AsciiBytes("\r\nexpect -exact \""));
							WriteEscapedBytes(b, e);
							WriteRecording(BufferHelper.AsciiBytes("\"\r\n"));
							break;
						case 1:
							WriteRecording(e ? BufferHelper.AsciiBytes("\r\nsend -binary \"") : BufferHelper.AsciiBytes("\r\nsend -nonewline \""));
							WriteEscapedBytes(b, e);
							WriteRecording(BufferHelper.AsciiBytes("\"\r\n"));
							break;
					}
				}
			}
		}
		/// <summary>
		/// In binary mode, or for control bytes other than CR and LF in text mode, any byte below
		/// space or above 'z' becomes a backslash and three octal digits. For example, byte 200
		/// gives 3, 1, 0, that is \310. Printable bytes are written as they are, with a backslash
		/// before $, ", [, ] and backslash.
		/// </summary>
		internal void WriteEscapedBytes(byte[] a, bool b)
		{
			byte[] fdb = new byte[1];
			for (int i = 0; i < a.Length; i++)
			{
				char e = (char)a[i];
				if (e < ' ' || e > 'z')
				{
					if (!b)
					{
						if (e == '\r' || e == '\n')
						{
							fdb[0] = a[i];
							WriteRecording(fdb);
							continue;
						}
					}
					int o = a[i];
					string p = "\\" + ((o >> 6) & 7) + ((o >> 3) & 7) + (o & 7);
					WriteRecording(BufferHelper.AsciiBytes(p));
				}
				else
				{
					if (e == '\\' || e == '$' || e == '"' || e == '{' || e == '}' || e == '[' || e == ']')
					{
						WriteRecording(BufferHelper.AsciiBytes("\\"));
					}
					fdb[0] = (byte)a[i];
					WriteRecording(fdb);
				}
			}
		}

		/// <summary>
		/// True when every CR is immediately followed by LF and no LF stands alone. "a\r\nb" and an
		/// empty array give true; "a\nb" or a trailing "\r" gives false. The index skips past each
		/// LF of a pair so it is not taken as a lone LF.
		/// </summary>
		private bool IsCrLfText(byte[] a)
		{
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] == '\r')
				{
					if (i + 1 < a.Length && a[i + 1] == '\n')
					{
						i++;
					}
					else
					{
						return false;
					}
				}
				else if (a[i] == '\n')
				{
					return false;
				}
			}
			return true;
		}
		// Options.RecordToFile send/receive
		internal static string[] LogChannelNames = { "CLIENT", "SERVER", "INFO" };
		protected internal ProcessState Status; // timeout state

		/// <summary>
		/// Timeout in TimeoutUnit units, capped by SetTimeout; 0 disables the overall deadline.
		/// </summary>
		protected internal int TimeoutValue;

		/// <summary>
		/// Stack of earlier master threads; the last entry is the most recent.
		/// </summary>
		private ObjectList previousThreads = new ObjectList();
		private bool useMasterThread = true; // use master mode for main thread events
		private bool useCustomEventQueue = true;
		/// <summary>
		/// Milliseconds per timeout unit; the default 1000 makes TimeoutValue a count of seconds.
		/// </summary>
		protected internal int TimeoutUnit = 1000;
	}

	/// <summary>
	/// A mutable pair of a code and a completion flag; Completed starts false.
	/// </summary>
	internal class ProcessState
	{
		internal int Code;
		internal bool Completed;
		//
		// Constructors
		//
		internal ProcessState(int a)
		{
			Code = a;
		}
		//
		// Accessors
		//
		public int GetCode()
		{
			return Code;
		}
		public bool IsCompleted()
		{
			return Completed;
		}
		public void SetCompleted(bool a)
		{
			Completed = a;
		}
	}

	/// <summary>
	/// Wraps a DateTime with an optional TimeZoneInfo. With no zone, the DateTime's Kind decides
	/// how it is read; with one, the value is wall-clock time in that zone. The Add methods change
	/// the instance in place and return it for chaining.
	/// </summary>
	internal class Asn1Time
	{
		public const string UsFormat = "MM/dd/yyyy HH:mm:ss";
		public const string RfcTwoDigitYearFormat = "ddd, d MMM yy HH:mm:ss zzz";
		public const string RfcFormat = "ddd, d MMM yyyy HH:mm:ss zzz";
		public const string RfcNoDayNameFormat = "d MMM yy HH:mm:ss zzz";
		public const string RfcNoDayNameYearFormat = "d MMM yyyy HH:mm:ss zzz";
		public const string DashedFormat = "dd-MMM-yyyy HH:mm:ss";
		public const string CompactFormat = "yyyyMMddHHmmssffff";
		public const string IsoFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
		private System.DateTime value;
		// the time structure containing the date and time.

		private TimeZoneInfo timeZone; // the time zone this DateTime object represents. Null = local.

		/// <summary>
		/// Cached by GetFormatInfo and shared by all parsing and formatting, so month and day names
		/// are fixed rather than taken from the current culture.
		/// </summary>
		private static DateTimeFormatInfo formatInfo = null;

		/// <summary>
		/// DateTime with zero ticks, used as a marker for "no date given" by the offset helpers.
		/// </summary>
		private static DateTime unset = new DateTime(0L);

		/// <summary>
		/// Uses the invariant culture when globalization-invariant mode is switched on, otherwise
		/// en-US; the choice is made once and cached.
		/// </summary>
		private static DateTimeFormatInfo GetFormatInfo()
		{
			if (formatInfo == null)
			{
				bool result = false;
				if (AppContext.TryGetSwitch("System.Globalization.Invariant", out result) && result)
				{
					formatInfo = CultureInfo.InvariantCulture.DateTimeFormat;
				}
				else
				{
					formatInfo = new CultureInfo("en-US").DateTimeFormat;
				}
			}
			return formatInfo;
		}

		/// <summary>
		/// Returns a boxed DateTime or null. Unlike ParseDateFlexible, it has no zone-abbreviation
		/// retry and no daylight adjustment.
		/// </summary>
		internal static object TryParseAny(string a)
		{
			try
			{
				return DateTime.ParseExact(a, KnownFormats, GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
			}
			catch
			{
				return null;
			}
		}

		private static bool IsUnset(DateTime a)
		{
			return a == unset;
		}

		/// <summary>
		/// Rewrites a .NET pattern into single-quoted literal form with S for fractions and E for
		/// day names. For example, IsoFormat becomes "yyyy-MM-dd'T'HH:mm:ss.SSS'Z'": first the
		/// trailing Z is quoted, then T, then fff becomes SSS.
		/// </summary>
		private static string ToJavaPattern(string a)
		{
			string b = a;
			if (b.EndsWith("Z", StringComparison.Ordinal))
			{
				b = BufferHelper.TextRange(b, 0, b.Length - 1) + "'Z'";
			}
			int c = b.IndexOf("T", StringComparison.Ordinal);
			if (c >= 0 && c + 1 < b.Length && b[c + 1] != '\'')
			{
				b = b.Replace("T", "'T'");
			}
			if (b.EndsWith("GMT", StringComparison.Ordinal))
			{
				b = BufferHelper.TextRange(b, 0, b.Length - 3) + "'GMT'";
			}
			b = b.Replace("ffff", "SSSS").Replace("fff", "SSS").Replace(".ff", ".SS").Replace(".f", ".S");
			b = b.Replace("dddd", "EEEE").Replace("ddd", "EEE");
			return b;
		}

		/// <summary>
		/// With the flag set, the input is a UTCTime with a two-digit year: years above 50 get "19"
		/// and the rest "20", so 51 becomes 1951 and 50 becomes 2050. The widened length then
		/// chooses the pattern, and offset patterns end in "-XXxx", which ParseWithFormat splits
		/// off. Without the flag, the input is a GeneralizedTime whose length sets the number of
		/// fraction digits. Any unmatched length throws 202, quoting the original input.
		/// </summary>
		public static Asn1Time FromAsn1Time(string a, bool b)
		{
			string c = a;
			if (b)
			{
				if (int.Parse(BufferHelper.TextRange(a, 0, 2)) > 50)
				{
					a = "19" + a;
				}
				else
				{
					a = "20" + a;
				}
				int d = a.Length;
				if (a.EndsWith("Z", StringComparison.Ordinal))
				{
					if (d == 13)
					{
						return ParseWithFormat("yyyyMMddHHmmZ", a);
					}
					if (d == 15)
					{
						return ParseWithFormat("yyyyMMddHHmmssZ", a);
					}
					throw new ServiceException(202, "Invalid UTCTime '" + c + "'");
				}
				else if (a.Contains("-") || a.Contains("+"))
				{
					if (d == 17)
					{
						return ParseWithFormat("yyyyMMddHHmm-XXxx", a);
					}
					if (d == 19)
					{
						return ParseWithFormat("yyyyMMddHHmmss-XXxx", a);
					}
					throw new ServiceException(202, "Invalid UTCTime '" + c + "'");
				}
				else
				{
					throw new ServiceException(202, "Invalid UTCTime '" + c + "'");
				}
			}
			else
			{
				int e = a.Length;
				if (!(a.Contains("-") || a.Contains("+")))
				{
					if (e == 11)
					{
						return ParseWithFormat("yyyyMMddHHZ", a);
					}
					if (e == 13)
					{
						return ParseWithFormat("yyyyMMddHHmmZ", a);
					}
					if (e == 15)
					{
						return ParseWithFormat("yyyyMMddHHmmssZ", a);
					}
					if (e == 17)
					{
						return ParseWithFormat("yyyyMMddHHmmss.fZ", a);
					}
					if (e == 18)
					{
						return ParseWithFormat("yyyyMMddHHmmss.ffZ", a);
					}
					if (e == 19)
					{
						return ParseWithFormat("yyyyMMddHHmmss.fffZ", a);
					}
					throw new ServiceException(202, "Invalid UTCTime '" + c + "'");
				}
				if (e == 15)
				{
					return ParseWithFormat("yyyyMMddHH-XXxx", a);
				}
				if (e == 17)
				{
					return ParseWithFormat("yyyyMMddHHmm-XXxx", a);
				}
				if (e == 19)
				{
					return ParseWithFormat("yyyyMMddHHmmss-XXxx", a);
				}
				if (e == 21)
				{
					return ParseWithFormat("yyyyMMddHHmmss.f-XXxx", a);
				}
				if (e == 22)
				{
					return ParseWithFormat("yyyyMMddHHmmss.ff-XXxx", a);
				}
				if (e == 23)
				{
					return ParseWithFormat("yyyyMMddHHmmss.fff-XXxx", a);
				}
				throw new ServiceException(202, "Invalid UTCTime '" + c + "'");
			}
		}

		// the true UTCTime format: YYMMddHHmmssZ
		public string ToAsn1String(bool a)
		{
			if (a)
			{
				return BufferHelper.TextFrom(ToUtc().FormatWithPattern("yyyyMMddHHmmssZ"), 2);
			}
			else
			{
				return ToUtc().FormatWithPattern("yyyyMMddHHmmssZ");
			}
		}

		public static string NowUsFormat()
		{
			return FormatNow(UsFormat);
		}

		public static string FormatNow(string a)
		{
			return new Asn1Time().FormatWithPattern(a);
		}

		internal static DateTime ParseDate(string a)
		{
			return ParseDateLenient(a, true);
		}

		internal static DateTime ParseDateLenient(string a, bool b)
		{
			return ParseDateFlexible(a, KnownFormats, b);
		}

		/// <summary>
		/// First tries an exact parse with the given formats. If that fails and the text ends in a
		/// known zone abbreviation, the abbreviation is replaced by its numeric offset and the
		/// parse is tried once more; otherwise the first error is rethrown. Any failure, including
		/// the retry, ends as ServiceException 202.
		/// </summary>
		internal static DateTime ParseDateFlexible(string a, string[] b, bool c)
		{
			try
			{
				DateTime d;
				try
				{
					d = DateTime.ParseExact(a, b, GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
				}
				catch (Exception e)
				{
					// Replace a trailing time zone abbreviation with its numeric offset.
					string[] o = new string[] { "ACDT", "+10:30", "ACST", "+09:30", "ADT", "-03:00", "AEDT", "+11:00", "AEST", "+10:00", "AHDT", "-09:00", "AHST", "-10:00", "AST", "-04:00", "AT", "-02:00", "AWDT", "+09:00", "AWST", "+08:00", "BAT", "+03:00", "BDST", "+02:00", "BET", "-11:00", "BST", "-03:00", "BT", "+03:00", "BZT2", "-03:00", "CADT", "+10:30", "CAST", "+09:30", "CAT", "-10:00", "CCT", "+08:00", "CDT", "-05:00", "CED", "+02:00", "CET", "+01:00", "CEST", "+02:00", "CST", "-06:00", "EAST", "+10:00", "EDT", "-04:00", "EED", "+03:00", "EET", "+02:00", "EEST", "+03:00", "EST", "-05:00", "FST", "+02:00", "FWT", "+01:00", "GMT", "+00:00", "GST", "+10:00", "HDT", "-09:00", "HST", "-10:00", "IDLE", "+12:00", "IDLW", "-12:00", "IST", "+05:30", "IT", "+03:30", "JST", "+09:00", "JT", "+07:00", "MDT", "-06:00", "MED", "+02:00", "MET", "+01:00", "MEST", "+02:00", "MEWT", "+01:00", "MST", "-07:00", "MT", "+08:00", "NDT", "-02:30", "NFT", "-03:30", "NT", "-11:00", "NST", "+06:30", "NZ", "+11:00", "NZST", "+12:00", "NZDT", "+13:00", "NZT", "+12:00", "PDT", "-07:00", "PST", "-08:00", "ROK", "+09:00", "SAD", "+10:00", "SAST", "+09:00", "SAT", "+09:00", "SDT", "+10:00", "SST", "+02:00", "SWT", "+01:00", "USZ3", "+04:00", "USZ4", "+05:00", "USZ5", "+06:00", "USZ6", "+07:00", "UT", "-00:00", "UTC", "-00:00", "UZ10", "+11:00", "WAT", "-01:00", "WET", "-00:00", "WST", "+08:00", "YDT", "-08:00", "YST", "-09:00", "ZP4", "+04:00", "ZP5", "+05:00", "ZP6", "+06:00", "Z", "+00:00" };
					bool p = false;
					int @as = 0;
					int best = 0;
					@as = 0;
					for (; @as < o.Length; @as += 2)
					{
						if (a.ToUpper().EndsWith(o[@as], StringComparison.Ordinal) && (!p || o[@as].Length > o[best].Length))
						{
							p = true;
							best = @as;
						}
					}
					@as = best;
					if (p)
					{
						// The longest table entry that matches the end of the upper-cased input is
						// replaced with its offset, so "MEST" is not taken for the shorter "EST".
						a = a.Substring(0, a.Length - o[@as].Length) + o[@as + 1];
						d = DateTime.ParseExact(a, b, GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
					}
					else
					{
						throw e;
					}
				}
				// Shifts the result by one hour when its daylight-saving state differs from that
				// of the current moment. For example, a summer date parsed in winter loses an
				// hour. The registry check can turn this off, and any error in it leaves the date
				// unchanged.
				if (c && PlatformSupport.IsWindows())
				{
					try
					{
						if (!RegistryReader.IsDaylightTimeDisabled())
						{
							TimeZoneInfo by = TimeZoneInfo.Local;
							if ((by.IsDaylightSavingTime(d) && !by.IsDaylightSavingTime(DateTime.Now)))
							{
								d = d.AddHours(-1);
							}
							else if ((!by.IsDaylightSavingTime(d) && by.IsDaylightSavingTime(DateTime.Now)))
							{
								d = d.AddHours(1);
							}
						}
					}
					catch
					{
					}
				}
				return d;
			}
			catch (Exception)
			{
			}
			throw new ServiceException(202, "Date string is in an unknown format.");
		}

		/// <summary>
		/// Numeric offsets lose their colon after formatting, so "+05:30" becomes "+0530". Format
		/// errors become ServiceException 202.
		/// </summary>
		internal static string FormatDateString(DateTime a, string b)
		{
			try
			{
				return RegexPattern.ReplacePattern(a.ToString(b, GetFormatInfo()), "([+-]\\d\\d):(\\d\\d)", "$1$2");
			}
			catch (Exception d)
			{
				throw new ServiceException(202, "Could not parse date format string. (" + d.Message + ")");
			}
		}

		/// <summary>
		/// Removes the span from the first '(' through the first ')' when they appear in that
		/// order, parses the rest with DateTime.Parse, and returns it as local time in UsFormat.
		/// </summary>
		internal static string ParseAsnTime(string a)
		{
			int b = a.IndexOf('(');
			int c = a.IndexOf(')');
			if (b > -1 && c > b)
			{
				a = BufferHelper.TextRange(a, 0, b) + BufferHelper.TextFrom(a, c + 1);
			}
			Asn1Time d = new Asn1Time(DateTime.Parse(a));
			return d.ToLocal().FormatLocal(UsFormat);
		}

		public static string NowRfc()
		{
			return FormatNow(RfcFormat);
		}

		public static string FormatNowAs(string a)
		{
			return FormatNow(a);
		}

		/// <summary>
		/// Returns only the hours part of the local offset: +05:30 gives 5. An unset date uses the
		/// current moment's offset.
		/// </summary>
		public static int GetLocalOffsetHours(DateTime a)
		{
			TimeSpan b;
			if (IsUnset(a))
			{
				b = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
			}
			else
			{
				b = TimeZoneInfo.Local.GetUtcOffset(a);
			}
			return b.Hours;
		}

		/// <summary>
		/// Returns the whole offset in minutes: +05:30 gives 330, and -03:30 gives -210.
		/// </summary>
		public static int GetLocalOffsetMinutes(DateTime a)
		{
			TimeSpan b;
			if (IsUnset(a))
			{
				b = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
			}
			else
			{
				b = TimeZoneInfo.Local.GetUtcOffset(a);
			}
			return (int)b.TotalMinutes;
		}

		public static Asn1Time CreateNow()
		{
			return new Asn1Time();
		}

		public static Asn1Time UtcNow()
		{
			return CreateNow().ToUtc();
		}
		/// <summary>
		/// With no explicit zone, a Utc-kind value uses UTC and any other kind uses the local zone.
		/// </summary>
		private TimeZoneInfo GetTimeZone()
		{
			if (timeZone == null)
			{
				if (value.Kind == DateTimeKind.Utc)
				{
					return TimeZoneInfo.Utc;
				}
				else
				{
					return TimeZoneInfo.Local;
				}
			}
			else
			{
				return timeZone;
			}
		}

		private int GetOffsetMilliseconds()
		{
			return (int)GetTimeZone().GetUtcOffset(value).TotalMilliseconds;
		}
		/// <summary>
		/// Starts from local now, with Kind Local and no explicit zone.
		/// </summary>
		public Asn1Time() : this(DateTime.Now)
		{
		}

		public Asn1Time(System.DateTime a)
		{
			value = a;
			timeZone = null;
		}

		/// <summary>
		/// The first argument is the pattern and the second the text. A trailing "zzz" is rewritten
		/// to "-XXxx", and offset suffixes are cut from both pattern and text before the exact
		/// parse: a text ending in "-0430" gives a custom zone of -270 minutes. Z and GMT suffixes
		/// set the zone to UTC instead. A parse failure throws 202 quoting the original text.
		/// </summary>
		public static Asn1Time ParseWithFormat(string a, string b)
		{
			string c = b;
			// set the time zone if valid and only for non-Z formats
			if (a.EndsWith("zzz", StringComparison.Ordinal))
			{
				a = BufferHelper.TextRange(a, 0, a.Length - 3) + "-XXxx";
			}
			string d = "";
			bool e = false;
			Asn1Time o = null;
			if (a.EndsWith("-XXxx", StringComparison.Ordinal))
			{
				a = a.Substring(0, a.Length - 5);
				d = b.Substring(b.Length - 5);
				b = b.Substring(0, b.Length - 5);
			}
			else if (a.EndsWith("-XX:xx", StringComparison.Ordinal))
			{
				a = a.Substring(0, a.Length - 6);
				d = b.Substring(b.Length - 6).Replace(":", "");
				b = b.Substring(0, b.Length - 6);
			}
			else if (a.EndsWith("Z", StringComparison.Ordinal))
			{
				if (b.EndsWith("Z", StringComparison.Ordinal))
				{
					b = b.Substring(0, b.Length - 1);
				}
				a = a.Substring(0, a.Length - 1);
				e = true;
			}
			else if (a.EndsWith("GMT", StringComparison.Ordinal))
			{
				if (b.EndsWith("GMT", StringComparison.Ordinal))
				{
					b = b.Substring(0, b.Length - 3).Trim();
				}
				a = a.Substring(0, a.Length - 3).Trim();
				e = true;
			}
			try
			{
				o = new Asn1Time(DateTime.ParseExact(b, a, GetFormatInfo(), System.Globalization.DateTimeStyles.AllowWhiteSpaces));
			}
			catch (Exception)
			{
				throw new ServiceException(202, "Failed to parse date string '" + c + "'");
			}
			if (e)
			{
				o.timeZone = TimeZoneInfo.Utc;
			}
			else if (d.Length > 0)
			{
				try
				{
					int p = int.Parse(d.Substring(1, 2));
					int @as = int.Parse(d.Substring(3, 2));
					bool ce = (d[0] == '-');
					@as = p * 60 + @as;
					if (ce)
					{
						@as = -@as;
					}
					o.timeZone = TimeZoneInfo.CreateCustomTimeZone(d, TimeSpan.FromMinutes(@as), d, d);
					// Compares base offsets only, so a fixed offset equal to local standard time
					// is taken as the local zone even on a date when local time observes daylight
					// saving.
					if (o.timeZone.BaseUtcOffset == TimeZoneInfo.Local.BaseUtcOffset)
					{
						// is it LOCAL tzone?
						o.timeZone = TimeZoneInfo.Local;
					}
				}
				catch (Exception)
				{
				}
			}
			return o;
		}

		public static string FormatDate(DateTime a, string b)
		{
			Asn1Time c = new Asn1Time(a);
			return c.FormatWithOffset(b);
		}
		/// <summary>
		/// Offset patterns format the stored value as it is and append GetOffsetString, without its
		/// colon for "-XXxx" and with it for "-XX:xx". Patterns ending in Z format the UTC
		/// conversion. All other patterns use ToDateTime. Errors become ServiceException 202.
		/// </summary>
		private string FormatWithOffset(string a)
		{
			if (a.EndsWith("zzz", StringComparison.Ordinal))
			{
				a = BufferHelper.TextRange(a, 0, a.Length - 3) + "-XXxx";
			}
			try
			{
				DateTime b = ToDateTime();
				string c = "";
				if (a.EndsWith("-XXxx", StringComparison.Ordinal))
				{
					a = BufferHelper.TextRange(a, 0, a.Length - 5);
					c = GetOffsetString().Replace(":", "");
					b = value;
				}
				else if (a.EndsWith("-XX:xx", StringComparison.Ordinal))
				{
					a = BufferHelper.TextRange(a, 0, a.Length - 6);
					c = GetOffsetString();
					b = value;
				}
				else if (a.EndsWith("Z", StringComparison.Ordinal))
				{
					b = ToUtc().ToDateTime();
				}
				return b.ToString(a, GetFormatInfo()) + c;
			}
			catch (Exception)
			{
				throw new ServiceException(202, "Could not parse date format string.");
			}
		}
		// create a time stamp object from a string and format
		public Asn1Time(string a) : this(ParseDate(a))
		{
		}

		// construct the time from the number of milliseconds since 1970.
		public Asn1Time(long a)
		{
			DateTime b = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			b = b.AddMilliseconds((double)a);
			value = b.ToLocalTime();
		}

		/// <summary>
		/// Argument order is text then pattern, swapped when passed to ParseWithFormat; the parsed
		/// value and zone are copied.
		/// </summary>
		public Asn1Time(string a, string b)
		{
			Asn1Time c = ParseWithFormat(b, a);
			value = c.value;
			timeZone = c.timeZone;
		}

		public override string ToString()
		{
			return FormatWithPattern(UsFormat);
		}

		public string FormatWithPattern(string a)
		{
			return FormatDateString(ToDateTime(), a);
		}

		public string FormatLocal(string a)
		{
			return FormatWithOffset(a);
		}

		/// <summary>
		/// With a zone whose base offset equals local or UTC, the value is returned with that Kind.
		/// Any other zone is converted to UTC first. Without a zone, the value is returned
		/// unchanged.
		/// </summary>
		public DateTime ToDateTime()
		{
			if (timeZone != null)
			{
				if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes)
				{
					if (value.Kind == DateTimeKind.Local)
					{
						return value;
					}
					else
					{
						return DateTime.SpecifyKind(value, DateTimeKind.Local);
					}
				}
				else if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes)
				{
					if (value.Kind == DateTimeKind.Utc)
					{
						return value;
					}
					else
					{
						return DateTime.SpecifyKind(value, DateTimeKind.Utc);
					}
				}
				else
				{
					return ToUtc().ToDateTime();
				}
			}
			else
			{
				return value;
			}
		}

		public long ToUnixMillisecondsUtc()
		{
			return ToUtc().ToUnixMilliseconds();
		}

		/// <summary>
		/// Subtracts an epoch of Unspecified kind from the raw value without looking at Kind, so a
		/// local value yields milliseconds by wall clock. ToUnixMillisecondsUtc converts to UTC
		/// first.
		/// </summary>
		public long ToUnixMilliseconds()
		{
			System.DateTime a = new DateTime(1970, 1, 1, 0, 0, 0);
			return (long)(value - a).TotalMilliseconds;
		}

		public string FormatUtc(string a)
		{
			return FormatDateString(DateTime.SpecifyKind(ToUtc().value, DateTimeKind.Utc), a);
		}
		/// <summary>
		/// Without a zone, .NET's ToUniversalTime converts using the value's Kind. With a zone, its
		/// offset is subtracted: 12:00 at +05:30 becomes 06:30 and is marked UTC.
		/// </summary>
		public Asn1Time ToUtc()
		{
			Asn1Time a = new Asn1Time();
			if (timeZone == null)
			{
				a.value = value.ToUniversalTime();
			}
			else
			{
				DateTime b = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				a.value = b.AddMinutes(-GetOffsetMinutes());
				a.timeZone = TimeZoneInfo.Utc;
			}
			return a;
		}

		/// <summary>
		/// Converts via UTC to the machine's local zone; the zone stays null when the source had
		/// none.
		/// </summary>
		public Asn1Time ToLocal()
		{
			Asn1Time a = new Asn1Time();
			if (timeZone == null)
			{
				a.value = value.ToLocalTime();
			}
			else
			{
				Asn1Time b = ToUtc();
				a.value = DateTime.SpecifyKind(b.value, DateTimeKind.Utc).ToLocalTime();
				a.timeZone = TimeZoneInfo.Local;
			}
			return a;
		}

		/// <summary>
		/// Values of Unspecified kind with no zone use the offset of the current moment, not the
		/// offset on the value's own date.
		/// </summary>
		private int GetOffsetMinutes()
		{
			if (timeZone == null)
			{
				if (value.Kind == DateTimeKind.Utc)
				{
					return 0;
				}
				else if (value.Kind == DateTimeKind.Local)
				{
					return (int)TimeZoneInfo.Local.GetUtcOffset(value).TotalMinutes;
				}
				else
				{
					// unspecified kind: use the local offset of the current time
					return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
				}
			}
			else
			{
				// The time zone expects a kind of Utc or Local, so the value is treated as unspecified.
				DateTime b = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				return (int)timeZone.GetUtcOffset(b).TotalMinutes;
			}
		}

		/// <summary>
		/// Always two-digit hours and minutes with a sign: an offset of -16200000 ms gives 4 hours
		/// and 30 minutes, that is "-04:30". Zero gives "+00:00".
		/// </summary>
		public string GetOffsetString()
		{
			int a = GetOffsetMilliseconds();
			int b, c;
			if (a >= 0)
			{
				b = a / (60 * 60 * 1000);
				c = (a % (60 * 60 * 1000)) / (60 * 1000);
				string o = "+";
				string p;
				if (b >= 10)
				{
					p = b.ToString();
				}
				else
				{
					p = "0" + b;
				}
				string @as = ":";
				string by;
				if (c >= 10)
				{
					by = c.ToString();
				}
				else
				{
					by = "0" + c;
				}
				return o + p + @as + by;
			}
			else
			{
				a = -a;
				int d = a / (60 * 60 * 1000);
				int e = (a % (60 * 60 * 1000)) / (60 * 1000);
				string ce = "-";
				string @do;
				if (d >= 10)
				{
					@do = d.ToString();
				}
				else
				{
					@do = "0" + d;
				}
				string ep = ":";
				string @if;
				if (e >= 10)
				{
					@if = e.ToString();
				}
				else
				{
					@if = "0" + e;
				}
				return ce + @do + ep + @if;
			}
		}

		public int GetDay()
		{
			return value.Day;
		}

		public int GetDayOfWeek()
		{
			return (int)value.DayOfWeek;
		}

		public int GetDayOfYear()
		{
			return value.DayOfYear;
		}

		public int GetHour()
		{
			return value.Hour;
		}

		public int GetHourOfDay()
		{
			return value.Hour;
		}
		public int GetMillisecond()
		{
			return value.Millisecond;
		}

		public int GetMinute()
		{
			return value.Minute;
		}

		public int GetMonth()
		{
			return value.Month;
		}

		public int GetSecond()
		{
			return value.Second;
		}

		public int GetYear()
		{
			return value.Year;
		}

		/// <summary>
		/// Changes this instance and returns it; the zone is not changed, so a zoned value stays in
		/// its zone.
		/// </summary>
		public Asn1Time AddDays(int a)
		{
			value = value.AddDays(a);
			return this;
		}

		public Asn1Time AddHours(int a)
		{
			value = value.AddHours(a);
			return this;
		}

		public Asn1Time AddMilliseconds(long a)
		{
			value = value.AddMilliseconds(a);
			return this;
		}

		public Asn1Time AddMinutes(int a)
		{
			value = value.AddMinutes(a);
			return this;
		}

		public Asn1Time AddMonths(int a)
		{
			value = value.AddMonths(a);
			return this;
		}

		public Asn1Time AddSeconds(int a)
		{
			value = value.AddSeconds(a);
			return this;
		}

		public Asn1Time AddYears(int a)
		{
			value = value.AddYears(a);
			return this;
		}

		/// <summary>
		/// Converts both sides to UTC before comparing, so the same instant with different zones
		/// compares equal; the result follows DateTime.CompareTo.
		/// </summary>
		public int CompareTo3(Asn1Time a)
		{
			return ToUtc().ToDateTime().CompareTo(a.ToUtc().ToDateTime());
		}

		/// <summary>
		/// Pattern list used by ParseDate and TryParseAny. Single letters such as "R", "s" and "u"
		/// are .NET standard formats, and names come from GetFormatInfo's culture.
		/// </summary>
		public static string[] KnownFormats = new string[]
		{
			RfcTwoDigitYearFormat,
			RfcFormat,
			RfcNoDayNameFormat,
			RfcNoDayNameYearFormat,
			UsFormat,
			"ddd, d MMM yy HH:mm:ss zz",
			"ddd, d MMM yyyy HH:mm:ss zz",
			"ddd, d MMM yy HH:mm:ss zzz",
			"ddd, d MMM yyyy HH:mm:ss zzz",
			"ddd, d MMM yy HH:mm:ss z",
			"ddd, d MMM yyyy HH:mm:ss z",
			"ddd, dd MMM yyyy HH:mm:ss 'GMT'",
			"dddd, MMMM dd, yyyy h:mm:ss tt",
			"dddd, MMMM dd yyyy h:mm tt",
			"R",
			"s",
			"U",
			"u",
			"G",
			"g",
			"F",
			"f",
			"yyMMddHHmmssZ",
			"yyyyMMddHHmmssZ",
			"yyMMddHHmmsszzzz",
			"yyyyMMddHHmmsszzzz",
			"yyyyMMddHHmmssffff",
			"dd-MMM-yyyy HH:mm:ss",
			"yyyy'-'MM'-'dd HH':'mm':'ss",
			"MMM dd yyyy HH:mm:ss"
		};
	}
}
