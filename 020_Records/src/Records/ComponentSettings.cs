namespace Records {
using System;
using System.Threading;

// Written from its callers (SnmpSession, SnmpMessageProcessor and the components; absent from the repo): the root of
// the engines. It keeps the owner (the component), the lock the engine works under (ffg), the error waiting to be
// thrown (ffc, read with GetPendingError(), set with SetPendingError, thrown by ThrowPendingError()) and the thread the
// engine was started on (fgf). Config runs a configuration setting through ProcessSetting.
internal class ComponentSettings {
	internal static readonly byte[] f = new byte[0];

	protected internal object component;
	protected internal object ffg;
	protected internal EngineException ffc;
	protected internal Thread fgf;
	private string product = "";
	private string build = "";
	private string charset = "iso-8859-1";

	public ComponentSettings(object owner) : this(owner, null) {}

	public ComponentSettings(object owner, object syncRoot) {
		component = owner;
		ffg = syncRoot ?? new object();
	}

	public void F(string productName) { product = productName; }
	public void O(string buildNumber) { build = buildNumber; }
	public string GetCharset() { return charset; }
	public object GetSyncRoot() { return ffg; }
	public void SetSyncRoot(object syncRoot) { ffg = syncRoot; }
	public EngineException GetPendingError() { return ffc; }

	public void SetPendingError(Exception error) {
		ffc = error == null ? null : error as EngineException ?? new EngineException(error, -1, error.Message);
	}

	public void ThrowPendingError() {
		EngineException error = ffc;
		if (error != null) {
			ffc = null;
			throw error;
		}
	}

	public string Config(string configuration) {
		return ProcessSetting(new SettingRequest(configuration));
	}

	public string ProcessSetting(string configuration) {
		return Config(configuration);
	}

	protected internal virtual string ProcessSetting(SettingRequest setting) {
		throw new EngineException(702, "Unknown configuration setting: " + setting.GetName() + ".");
	}
}

// Written from its callers: the timeout of the engine (GetTimeout() in seconds, SetTimeout sets it), the deadline of the
// operation in progress (StartDeadline, ClearDeadline) and whether events are taken in the background.
internal class ISnmpTimeoutSource : ComponentSettings {
	private int timeout = 60;
	private bool backgroundEvents;
	private DateTime deadline = DateTime.MaxValue;

	public ISnmpTimeoutSource(object owner) : base(owner) {}
	public ISnmpTimeoutSource(object owner, object syncRoot) : base(owner, syncRoot) {}

	public int GetTimeout() { return timeout; }
	public void SetTimeout(int seconds) { timeout = seconds; }
	public void SetBackgroundEvents(bool enabled) { backgroundEvents = enabled; }
	internal bool TakesBackgroundEvents() { return backgroundEvents; }
	public void StartDeadline() { deadline = timeout > 0 ? DateTime.UtcNow.AddSeconds(timeout) : DateTime.MaxValue; }
	public void ClearDeadline() { deadline = DateTime.MaxValue; }
	internal bool DeadlinePassed() { return DateTime.UtcNow >= deadline; }
}

// Written from its callers: activation (Activate, Deactivate), the transport buffer size and the wait step of a blocking
// operation (WaitStep: take what arrived, throw a pending error, give error 301 when the deadline passed) and DoEvents.
internal abstract class AgentLifecycle : ISnmpTimeoutSource {
	private int bufferSize = 65535;

	public AgentLifecycle(object owner, object syncRoot) : base(owner, syncRoot) {}

	public void Activate() { SetEnabledState(true); }
	public void Deactivate() { SetEnabledState(false); }
	public int GetBufferSize() { return bufferSize; }
	public void SetBufferSize(int size) { bufferSize = size; }

	public abstract bool IsActive();
	public abstract void SetEnabledState(bool enabled);
	internal abstract void CheckConnections(int wait);

	public void WaitStep() {
		CheckConnections(20);
		ThrowPendingError();
		if (DeadlinePassed()) throw new EngineException(301, "Timeout.");
	}

	public void DoEvents() {
		lock (ffg) {
			CheckConnections(0);
		}
		ThrowPendingError();
	}
}

// Written from its callers: one configuration setting, "Name" (a query, IsQuery() is true) or "Name=Value". IsNamed(name)
// compares the name, GetName() gives it; the value is read as text (as given or trimmed), number or boolean.
internal sealed class SettingRequest {
	private readonly string name;
	private readonly string value;

	public SettingRequest(string configuration) {
		int eq = configuration.IndexOf('=');
		name = (eq < 0 ? configuration : configuration.Substring(0, eq)).Trim();
		value = eq < 0 ? null : configuration.Substring(eq + 1);
	}

	public bool IsNamed(string settingName) { return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase); }
	public string GetName() { return name; }
	public bool IsQuery() { return value == null; }
	public string GetValue() { return value ?? ""; }
	public string GetTrimmedValue() { return GetValue().Trim(); }
	public int GetIntValue() { return int.Parse(GetTrimmedValue()); }
	public long GetLongValue() { return long.Parse(GetTrimmedValue()); }
	public bool GetBoolValue() { return GetTrimmedValue().Equals("true", StringComparison.OrdinalIgnoreCase) || GetTrimmedValue() == "1"; }
}

// Written from its callers (SnmpSession): the background thread that takes incoming packets while nobody waits on the
// engine. Start() starts it, IsRunning() tells whether it runs; it stops when the engine is no longer active.
internal sealed class ReceiveWorker {
	private readonly AgentLifecycle engine;
	private readonly object syncRoot;
	private Thread thread;

	public ReceiveWorker(AgentLifecycle engine, object syncRoot) {
		this.engine = engine;
		this.syncRoot = syncRoot;
	}

	public bool IsRunning() { return thread != null && thread.IsAlive; }

	public void Start() {
		if (IsRunning()) return;
		thread = new Thread(Run);
		thread.IsBackground = true;
		thread.Start();
	}

	private void Run() {
		object sync = syncRoot ?? engine.GetSyncRoot();
		lock (sync) {
			while (engine.IsActive()) {
				try {
					engine.CheckConnections(0);
				} catch (Exception ex) {
					engine.SetPendingError(ex);
				}
				Monitor.Wait(sync, 10);
			}
		}
	}
}
}
