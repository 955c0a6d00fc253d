/*
 * Runs blocking operations under an inactivity timeout and a separate retry timer, keeps a stack
 * of event threads, and records traffic to a file, an in-memory buffer, or both. BeginOperation
 * resets the timers and OnActivity extends them as data moves. WaitForEvents and DoEvents call
 * SpendTime, which throws a timeout once the remaining time goes negative. Settings arrive by name
 * through WB, and shared state is guarded by locking xtx.
 */
using System;
using nsoftware.async;

namespace ipw240P {
using static MIt;

internal class ComponentBase : euP {
	private const int RecordReceived = 0;
	private const int RecordSent = 1;

	/// <summary>
	/// GUI availability starts from whether the calling thread has a SynchronizationContext. If
	/// reading it throws, the static default is used instead, and an euS thrown by WQ is ignored so
	/// construction still succeeds.
	/// </summary>
	internal ComponentBase(object owner) : base(owner) {
		try {
			try {
				this.WQ(System.Threading.SynchronizationContext.Current != null);
				return;
			}
			catch (System.Exception) {
			}
			this.WQ(defaultGuiAvailable);
		}
		catch (euS) {
		}
	}

	private static bool defaultGuiAvailable = true;
	protected internal bool useDaemonThreads = true;
	protected internal ThreadDescriptor threadDescriptor = null;
	protected internal int timeout = 0;
	protected internal long lastActivity = 0L;
	protected internal bool absoluteTimeout = false;
	/// <summary>
	/// Multiplier applied to timeout in WaitForEvents: 1000 by default, 1 after
	/// TimeoutInMilliseconds is turned on.
	/// </summary>
	protected internal int timeoutUnit = 1000;
	protected internal int timeoutRetries = 0;
	protected internal long retryStart = 0L;
	protected internal System.Threading.Thread eventThread = null;
	internal static string[] logSourceNames = {"CLIENT", "SERVER", "INFO"};
	private eaa threadStack = new eaa();
	protected internal bool synchronizeEvents = false;
	private bool useMasterThread = true;
	private bool guiAvailable = false;
	private bool useCustomEventQueue = true;
	private string recordFile = "";
	private eaL recordStream = null;
	protected internal euL recordBuffer = null;
	private static bool httpContextChecked = false;
	private static object httpContext = null;
	private string threadCulture = "";
	private string threadUICulture = "";
	private int logLevel = 1;

	/// <summary>
	/// True if the events should be marshaled back to the application thread, False otherwise.
	/// </summary>
	protected internal void SetUseMasterThread(bool value) {
		useMasterThread = value;
	}

	protected internal bool GetUseMasterThread() {
		return useMasterThread;
	}

	/// <summary>
	/// Determines whether events are synchronized with the thread that runs the current operation.
	/// </summary>
	protected internal void SetSynchronizeEvents(bool value) {
		synchronizeEvents = value;
	}

	protected internal bool GetSynchronizeEvents() {
		return synchronizeEvents;
	}

	/// <summary>
	/// The level of detail that is logged.
	/// </summary>
	public virtual int GetLogLevel() {
		return logLevel;
	}

	public virtual void SetLogLevel(int value) {
		logLevel = value;
	}

	internal void EnterEventThread() {
		if (useMasterThread) {
			PushEventThread(euI.e());
		}
	}

	//keep track of multiple nested event threads
	internal void PushEventThread(System.Threading.Thread thread) {
		// A thread equal to the current one is not pushed, so re-entering on the same thread
		// leaves the stack unchanged.
		if (this.eventThread != thread) {
			threadStack.Add(this.eventThread);
			this.eventThread = thread;
		}
	}

	internal virtual void PopEventThread() {
		if (threadStack.Count > 0) {
			// Restores the thread that was current before the last push; with an empty stack the
			// event thread is cleared to null.
			this.eventThread = (System.Threading.Thread)threadStack[threadStack.Count - 1];
			threadStack.RemoveAt(threadStack.Count - 1);
		}
		else {
			this.eventThread = null;
		}
	}

	public string GetThreadCulture() {
		return threadCulture;
	}

	public void SetThreadCulture(string value) {
		threadCulture = value;
	}

	public string GetThreadUICulture() {
		return threadUICulture;
	}

	public void SetThreadUICulture(string value) {
		threadUICulture = value;
	}

	/// <summary>
	/// Handles configuration settings by name. In each matched branch the current value is returned
	/// as a string when p.h() is true; otherwise the value from p is applied and an empty string is
	/// returned. Unknown names fall through to base.WB.
	/// </summary>
	protected internal override string WB(euk p) {
		if (p.P("AbsoluteTimeout")) {
			if (p.h()) {
				return this.GetAbsoluteTimeout().ToString() ?? "";
			}
			SetAbsoluteTimeout(p.J());
		}
		else if (p.P("UseMasterThread")) {
			if (p.h()) {
				return GetUseMasterThread().ToString() ?? "";
			}
			SetUseMasterThread(p.J());
		}
		else if (p.P("SynchronizeEvents")) {
			if (p.h()) {
				return GetSynchronizeEvents().ToString() ?? "";
			}
			this.SetSynchronizeEvents(p.J());
		}
		else if (p.P("TimeoutInMilliseconds")) {
			if (p.h()) {
				return (timeoutUnit == 1).ToString() ?? "";
			}
			timeoutUnit = p.J() ? 1 : 1000;
		}
		else if (p.P("GuiAvailable")) {
			if (p.h()) {
				return TE().ToString() ?? "";
			}
			this.WQ(p.J());
		}
		else if (p.P("RecordToFile")) {
			if (p.h()) {
				return GetRecordToFile();
			}
			SetRecordToFile(p.g());
		}
		else if (p.P("RecordToString")) {
			if (p.h()) return recordBuffer == null ? "" : euT.Jk(recordBuffer.Y());
			// On starts a fresh buffer and discards anything recorded so far; any other value
			// drops the buffer and its contents.
			if (euT.JJ(p.R(), "on")) {
				recordBuffer = new euL();
			}
			else recordBuffer = null;
		}
		else if (p.P("UseCustomAWTEventQueue")) {
			if (p.h()) {
				return GetUseCustomEventQueue().ToString() ?? "";
			}
			SetUseCustomEventQueue(p.J());
		}
		else if (p.P("ThreadCulture")) {
			if (p.h()) {
				return this.GetThreadCulture();
			}
			SetThreadCulture(p.g());
		}
		else if (p.P("ThreadUICulture")) {
			if (p.h()) {
				return GetThreadUICulture();
			}
			SetThreadUICulture(p.g());
		}
		else if (p.P("UseDaemonThreads")) {
			if (p.h()) {
				return useDaemonThreads.ToString() ?? "";
			}
			useDaemonThreads = p.J();
		}
		else if (p.P("LogLevel")) {
			if (p.h()) {
				return this.GetLogLevel().ToString() ?? "";
			}
			this.SetLogLevel(p.P());
		}
		else {
			return base.WB(p);
		}
		return "";
	}

	/// <summary>
	/// Specifies whether the timeout is absolute or reset by activity.
	/// </summary>
	public virtual void SetAbsoluteTimeout(bool value) {
		absoluteTimeout = value;
	}

	public virtual bool GetAbsoluteTimeout() {
		return absoluteTimeout;
	}

	/// <summary>
	/// The path to a file in which all input received and output sent is recorded, in order.
	/// </summary>
	public void SetRecordToFile(string path) {
		recordFile = path;
	}

	public string GetRecordToFile() {
		return recordFile;
	}

	/// <summary>
	/// A timeout for the component.
	/// </summary>
	public virtual void SetTimeout(int value) {
		lock (xtx) {
			// Clamped so that timeout * 1000 in WaitForEvents stays within int: 2147483 * 1000 =
			// 2147483000, just below int.MaxValue 2147483647.
			if (value > 2147483) value = 2147483;
			timeout = value;
			euI.aj(xtx);
		}
	}

	public virtual int GetTimeout() {
		return timeout;
	}

	/// <summary>
	/// When emulating timeouts, a multiple of Timeout after which inactivity should raise a timeout error.
	/// </summary>
	public void SetTimeoutRetries(int value) {
		timeoutRetries = value;
		ResetRetryTimer();
		OnTimeoutRetriesChanged(value);
	}

	protected internal virtual void OnTimeoutRetriesChanged(int value) {
	}

	public int GetTimeoutRetries() {
		return timeoutRetries;
	}

	public bool GetUseCustomEventQueue() {
		return useCustomEventQueue;
	}

	public void SetUseCustomEventQueue(bool value) {
		useCustomEventQueue = value;
	}

	/// <summary>
	/// Called at the start of a method that may time out.
	/// </summary>
	internal virtual void BeginOperation() {
		lock (xtx) {
			if (synchronizeEvents) {
				this.EnterEventThread();
			}
			// Both timers are reset here, so each new operation gets a full timeout window and
			// retry period.
			this.ResetTimeout();
			xtt = null;
		}
	}

	/// <summary>
	/// Resets the inactivity timer.
	/// </summary>
	internal virtual void ResetTimeout() {
		ResetRetryTimer();
		// A zero timeout stores 0 in lastActivity, which OnActivity and WaitForEvents treat as no
		// timeout running.
		lastActivity = timeout == 0 ? 0L : eaJ.n();
	}

	internal virtual void ResetRetryTimer() {
		this.retryStart = timeoutRetries == 0 ? 0L : eaJ.n();
	}

	/// <summary>
	/// Interrupts the component's current operation.
	/// </summary>
	public virtual void Interrupt() {
		InterruptInternal();
	}

	internal virtual void InterruptInternal() {
		lock (xtx) {
			Sp(new euS(301, "Interrupted."));
			euI.aj(xtx);
		}
	}

	//Looks up the current ASP.NET HttpContext through reflection, so that no reference to System.Web is needed.
	private object GetHttpContext() {
		System.Version version = System.Environment.Version;
		string typeName = "System.Web.HttpContext, System.Web, Version=" + version.Major.ToString() + "." + version.Minor.ToString() + ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
		System.Type type = System.Type.GetType(typeName);
		if (type != (System.Type) null) {
			System.Reflection.PropertyInfo current = type.GetProperty("Current");
			if (current != (System.Reflection.PropertyInfo) null) {
				return current.GetValue(null, null);
			}
		}
		return null;
	}

	private object GetCachedHttpContext() {
		try {
			// The flag is set before the lookup, so a lookup that throws is not retried, and null
			// is returned from then on.
			if (!httpContextChecked) {
				httpContextChecked = true;
				httpContext = GetHttpContext();
			}
			return httpContext;
		}
		catch {
			return null;
		}
	}

	public override void WE(bool p) {
		if (p && !E) {
			InterruptInternal();
		}
	}

	public override void WQ(bool p) {
		lock (xtx) {
			guiAvailable = p;
			if (p) {
				// GUI use stays on only when no HttpContext is found, so under ASP.NET the message
				// pumping in SpendTime stays off.
				guiAvailable = GetCachedHttpContext() == null;
			}
		}
	}

	public override bool TE() {
		return guiAvailable;
	}

	public virtual void OnActivity(int value) {
		ResetRetryTimer();
		// The retry timer is always reset. The inactivity timer is extended only when the timeout
		// is relative and running, since a lastActivity of 0 means no timeout.
		if (!absoluteTimeout && lastActivity != 0L) {
			this.ResetTimeout();
		}
	}

	/// <summary>
	/// Processes pending events while waiting for a blocking method to return.
	/// </summary>
	public virtual void DoEvents() {
		SpendTime(50);
	}

	/// <summary>
	/// Processes pending events until the remaining timeout has passed.
	/// </summary>
	public virtual void WaitForEvents() {
		// With no timeout running this waits 100; otherwise it waits for the time left. For
		// example, timeout 5, unit 1000 and eaJ.n() 2000 past lastActivity give 3000. Once the
		// deadline passes, the value turns negative and SpendTime throws.
		int duration = (lastActivity == 0L) ? 100 : (int)(lastActivity + timeout * timeoutUnit - eaJ.n());
		SpendTime(duration);
	}

	/// <summary>
	/// Spends the specified amount of time doing event processing.
	/// </summary>
	/// <param name="duration">the duration in milliseconds</param>
	internal virtual void SpendTime(int duration) {
		lock (xtx) {
			// A negative duration means the deadline has already passed, so this is where the
			// timeout from WaitForEvents surfaces as error 201.
			if (duration < 0) {
				throw new euS(201, "Timeout.");
			}
			gf();
			if (guiAvailable) {
				if (System.Windows.Forms.Application.MessageLoop) {
					System.Windows.Forms.Application.DoEvents();
				}
			}

			if (duration > 0) {
				// Waits on xtx for at most 20 per call, so callers that loop reach gf() often.
				euI.V(xtx, (duration > 20 ? 20 : duration));
			}
			gf();
		}
	}

	internal void OpenRecording() {
		CloseRecording();
		if (recordFile.Length > 0) {
			try {
				recordStream = new eaL(recordFile, true, System.IO.FileShare.ReadWrite);
			}
			catch (System.IO.IOException) {
				throw new euS(303, "Error opening file specified by RecordToFile.");
			}
		}
		if (recordBuffer != null) {
			recordBuffer.g();
		}
	}

	internal void CloseRecording() {
		if (recordStream != null) {
			try {
				recordStream.WL();
			}
			catch (System.IO.IOException) {
			}
			finally {
				recordStream = null;
			}
		}
	}

	internal void Record(byte[] data) {
		if (recordStream != null) {
			try {
				recordStream.xj(data);
			}
			catch (System.IO.IOException) {
				throw new euS(304, "Error writing recorded data to file.");
			}
		}
		if (recordBuffer != null) {
			recordBuffer.u(data);
		}
	}

	internal void RecordData(int direction, byte[] data, int offset, int length) {
		if ((recordStream != null || recordBuffer != null) && length > 0) {
			// A slice is copied out when only part of the array is meant, so the code below sees
			// exactly length bytes.
			if (offset != 0 || !(length == data.Length)) data = euT.V(data, offset, length);
			// Data counts as binary when any CR or LF is not part of a CRLF pair; line breaks are
			// then escaped too, and sent data uses send -binary instead of send -nonewline.
			// Directions other than received or sent record nothing.
			bool binary = !HasOnlyCrLfLineBreaks(data);
			switch (direction) {
				case RecordReceived:
					Record(euT.JL("\r\nexpect -exact \""));
					RecordEscaped(data, binary);
					Record(euT.JL("\"\r\n"));
					break;
				case RecordSent:
					Record(binary ? euT.JL("\r\nsend -binary \"") : euT.JL("\r\nsend -nonewline \""));
					RecordEscaped(data, binary);
					Record(euT.JL("\"\r\n"));
					break;
			}
		}
	}

	internal void RecordEscaped(byte[] data, bool binary) {
		byte[] single = new byte[1];
		int i = 0;
		while (i < data.Length) {
			char ch = (char)data[i];
			// Bytes below space or above z are written as a backslash and three octal digits: byte
			// 27 gives 27>>6=0, (27>>3)&7=3 and 27&7=3, so \033. CR and LF stay raw in text data.
			if (ch < 0x20 || ch > 0x7a) { //escape non-printable characters
				if (!binary && (ch == '\r' || ch == '\n')) {
					single[0] = data[i];
					Record(single);
				}
				else {
					int value = data[i];
					string escaped = "\\" + (value >> 6 & 7) + (value >> 3 & 7) + (value & 7);
					Record(euT.JL(escaped));
				}
			}
			else {
				// These characters are kept but prefixed with a backslash so that they stay
				// literal inside the quoted string.
				if (ch == '\\' || ch == '$' || ch == '"' || ch == '{' || ch == '}' || ch == '[' || ch == ']') {
					Record(euT.JL("\\"));
				}
				single[0] = data[i];
				Record(single);
			}
			i++;
		}
	}

	/// <summary>
	/// Returns true when every CR is directly followed by LF and no LF stands alone. For example,
	/// a\r\nb gives true, a\nb or a trailing \r gives false, and empty data gives true.
	/// </summary>
	private bool HasOnlyCrLfLineBreaks(byte[] data) {
		int i = 0;
		while (i < data.Length) {
			if (data[i] == 13) {
				if (i + 1 < data.Length && data[i + 1] == 10) {
					i++;
				}
				else {
					return false;
				}
			}
			else if (data[i] == 10) {
				return false;
			}
			i++;
		}
		return true;
	}
} // end of ComponentBase

} // end of namespace
