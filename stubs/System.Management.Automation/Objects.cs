// Stand-in for the Windows PowerShell engine (System.Management.Automation), which does not exist
// under Mono: the object, error and host types that the hosting code calls, nothing more.
using System.Collections.Generic;
using System.Globalization;

namespace System.Management.Automation
{
    public class PSObject
    {
        public PSObject(object obj) { BaseObject = obj; }
        public object BaseObject { get; }
        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; } = new PSMemberInfoCollection<PSPropertyInfo>();
        public override string ToString() { return BaseObject == null ? "" : BaseObject.ToString(); }
    }

    public class PSMemberInfoCollection<T> where T : PSPropertyInfo
    {
        private readonly List<T> items = new List<T>();
        public void Add(T member) { items.Add(member); }
        internal T Find(string name) { return items.Find(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }

    public abstract class PSPropertyInfo
    {
        public string Name { get; protected set; }
        public object Value { get; protected set; }
    }

    public class PSNoteProperty : PSPropertyInfo
    {
        public PSNoteProperty(string name, object value) { Name = name; Value = value; }
    }

    /// <summary>A terminating error: it ends the pipeline, which then fails with it as the reason.</summary>
    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    /// <summary>A non-terminating error, written to the pipeline's error stream.</summary>
    public class ErrorRecord
    {
        public ErrorRecord(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public override string ToString() { return Exception.Message; }
    }
}

namespace System.Management.Automation.Internal
{
    public static class AutomationNull
    {
        /// <summary>What a reader returns when the pipeline has ended with nothing left to read.</summary>
        public static readonly PSObject Value = new PSObject(null);
    }
}

namespace System.Management.Automation.Host
{
    public abstract class PSHostUserInterface { }

    public abstract class PSHost
    {
        public abstract CultureInfo CurrentCulture { get; }
        public abstract CultureInfo CurrentUICulture { get; }
        public abstract Guid InstanceId { get; }
        public abstract string Name { get; }
        public abstract PSHostUserInterface UI { get; }
        public abstract Version Version { get; }
        public abstract void EnterNestedPrompt();
        public abstract void ExitNestedPrompt();
        public abstract void NotifyBeginApplication();
        public abstract void NotifyEndApplication();
        public abstract void SetShouldExit(int exitCode);
    }
}
