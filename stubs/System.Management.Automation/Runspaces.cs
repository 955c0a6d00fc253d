// Stand-in for the Windows PowerShell engine (System.Management.Automation), which does not exist
// under Mono: runspaces and pipelines that run a script through the tiny Interpreter, synchronously.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Host;
using System.Management.Automation.Internal;

namespace System.Management.Automation.Runspaces
{
    public enum RunspaceState { BeforeOpen, Opened, Closed }

    public enum PipelineState { NotStarted, Running, Stopped, Completed, Failed }

    public sealed class RunspaceStateInfo
    {
        internal RunspaceStateInfo(RunspaceState state) { State = state; }
        public RunspaceState State { get; }
    }

    public sealed class PipelineStateInfo
    {
        internal PipelineStateInfo(PipelineState state, Exception reason) { State = state; Reason = reason; }
        public PipelineState State { get; }
        public Exception Reason { get; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() { return new Runspace(); }
        public static Runspace CreateRunspace(PSHost host) { return new Runspace(); }
    }

    public sealed class Runspace : IDisposable
    {
        internal readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, string> Functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal Runspace() { RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.BeforeOpen); SessionStateProxy = new SessionStateProxy(this); }
        public RunspaceStateInfo RunspaceStateInfo { get; private set; }
        public SessionStateProxy SessionStateProxy { get; }
        public void Open() { RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.Opened); }
        public void Close() { RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.Closed); }
        public void Dispose() { Close(); }
        public Pipeline CreatePipeline() { return new Pipeline(this); }

        public Pipeline CreatePipeline(string command, bool addToHistory)
        {
            Pipeline pipeline = new Pipeline(this);
            pipeline.Commands.AddScript(command);
            return pipeline;
        }
    }

    public sealed class SessionStateProxy
    {
        private readonly Runspace runspace;
        internal SessionStateProxy(Runspace runspace) { this.runspace = runspace; }
        public void SetVariable(string name, object value) { runspace.Variables[name] = value; }
        public object GetVariable(string name) { object v; return runspace.Variables.TryGetValue(name, out v) ? v : null; }
    }

    public sealed class CommandCollection
    {
        /// <summary>Each entry is a command name (Value false) or script text (Value true).</summary>
        internal readonly List<KeyValuePair<string, bool>> Items = new List<KeyValuePair<string, bool>>();
        public void Add(string command) { Items.Add(new KeyValuePair<string, bool>(command, false)); }
        public void AddScript(string script) { Items.Add(new KeyValuePair<string, bool>(script, true)); }
    }

    public sealed class PipelineWriter
    {
        public void Close() { }
    }

    public sealed class PipelineReader<T>
    {
        private readonly Queue<T> items = new Queue<T>();
        internal void Write(T item) { items.Enqueue(item); }
        public bool EndOfPipeline { get { return items.Count == 0; } }
        public T Read() { return items.Count > 0 ? items.Dequeue() : (T)(object)AutomationNull.Value; }
    }

    public sealed class Pipeline : IDisposable
    {
        private readonly Runspace runspace;
        internal volatile bool Stopping;

        internal Pipeline(Runspace runspace) { this.runspace = runspace; PipelineStateInfo = new PipelineStateInfo(PipelineState.NotStarted, null); }
        public CommandCollection Commands { get; } = new CommandCollection();
        public PipelineWriter Input { get; } = new PipelineWriter();
        public PipelineReader<PSObject> Output { get; } = new PipelineReader<PSObject>();
        public PipelineReader<object> Error { get; } = new PipelineReader<object>();
        public PipelineStateInfo PipelineStateInfo { get; private set; }

        public Collection<PSObject> Invoke()
        {
            InvokeAsync();
            if (PipelineStateInfo.Reason != null) throw PipelineStateInfo.Reason;
            Collection<PSObject> result = new Collection<PSObject>();
            while (!Output.EndOfPipeline) result.Add(Output.Read());
            return result;
        }

        /// <summary>Runs to the end before returning; output and errors then wait in the readers.</summary>
        public void InvokeAsync()
        {
            PipelineStateInfo = new PipelineStateInfo(PipelineState.Running, null);
            try
            {
                List<object> items = new List<object>();
                foreach (KeyValuePair<string, bool> command in Commands.Items)
                {
                    if (command.Value) items = new Interpreter(runspace, this, runspace.Variables).Run(command.Key);
                    else if (string.Equals(command.Key, "Out-String", StringComparison.OrdinalIgnoreCase)) items = new List<object> { OutString(items) };
                    else items = new Interpreter(runspace, this, runspace.Variables).Invoke(command.Key, new List<object>());
                }
                foreach (object item in items)
                    if (item != null) Output.Write(item as PSObject ?? new PSObject(item));
                PipelineStateInfo = new PipelineStateInfo(PipelineState.Completed, null);
            }
            catch (PipelineStoppedException)
            {
                PipelineStateInfo = new PipelineStateInfo(PipelineState.Stopped, null);
            }
            catch (Exception e)
            {
                PipelineStateInfo = new PipelineStateInfo(PipelineState.Failed, e);
            }
        }

        private static string OutString(List<object> items)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (object item in items) text.Append(Interpreter.ToText(item)).Append(Environment.NewLine);
            return text.ToString();
        }

        public void StopAsync() { Stopping = true; }
        public void Dispose() { }
    }

    internal sealed class PipelineStoppedException : Exception { }
}
