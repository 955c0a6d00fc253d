namespace Records {
using System;

// Written from its callers (absent from the repo): the MIB parser's base. It keeps the owner, and declares the error
// report and the setting hook the parser overrides. tN(n) sets the count of modules parsed in this call, Q() counts one.
internal class MibBase {
	protected object owner;
	private int modulesParsed;
	private string product = "";
	private string build = "";
	private object syncRoot;

	public MibBase(object owner) { this.owner = owner; syncRoot = owner; }

	public void F(string name) { product = name; }
	public void O(string number) { build = number; }
	public string GetCharset() { return "UTF-8"; }
	public object GetSyncRoot() { return syncRoot; }
	public void SetSyncRoot(object value) { syncRoot = value; }
	public string Config(string configuration) { return GetProperty(new MibSetting(configuration)) ?? ""; }
	public void ReportError(Exception error) { EngineException e = error as EngineException; OnError(e == null ? -1 : e.M(), error.Message); }
	public void Dispose() {}

	public virtual void OnError(int code, string message) {}
	protected internal virtual string GetProperty(MibSetting setting) { return ""; }
	protected void tN(int count) { modulesParsed = count; }
	protected void Q() { modulesParsed++; }
}
}
