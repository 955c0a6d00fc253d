/*
 * Runs PowerShell commands and script files in a runspace that is created on first need and reused
 * across calls. Each command runs in a pipeline ending in Out-String. The rendered text is
 * collected into a shared output buffer, which RunCommand and RunScriptFile return, and error
 * records go to the callback as error 1501. Only one pipeline runs at a time: while
 * currentPipeline is set, further calls return at once, and Stop uses it to halt the run and end
 * output reading. Script functions registered through RegisterFunction route through
 * CPowerShellSink to CallFromSink and on to the host callback.
 */
namespace ScriptHosting
{
    using nsoftware.core;
    using System;
    using System.IO;
    using System.Management.Automation;
    using System.Management.Automation.Internal;
    using System.Management.Automation.Runspaces;
    using System.Text;
    using System.Xml;

    internal sealed class PowerShellEngine : ScriptEngineBase
    {
        // Fields
        private IScriptEvents callback;
        /// <summary>
        /// This is read only when a runspace is initialized, so a change affects the next runspace
        /// created, not the current one.
        /// </summary>
        private bool loadProfiles;
        private Runspace runspace;
        /// <summary>
        /// This is set only during ExecuteAsync. While it is non-null, Execute and ExecuteAsync do
        /// nothing and CreateRunspace refuses to replace the runspace.
        /// </summary>
        private Pipeline currentPipeline;
        private PowerShellHost host;
        /// <summary>
        /// Stop sets this flag, and ReadOutput checks it between records so reading ends early.
        /// ExecuteAsync resets it at the start and end of each run.
        /// </summary>
        private bool stopRequested;
        private CPowerShellSink sink;
        /// <summary>
        /// This is the prefix for host-specific profile file names, e.g. "Microsoft.PowerShell"
        /// gives "Microsoft.PowerShell_profile.ps1".
        /// </summary>
        private string profileId = "Microsoft.PowerShell";
        private StringBuilder output = new StringBuilder();
        /// <summary>
        /// Holds the arguments of the current sink call so the host can read them during its
        /// function callback. It is cleared whenever output is reset.
        /// </summary>
        private FunctionArgumentList functionArguments = new FunctionArgumentList();

        // Methods
        public PowerShellEngine(object obj1, object obj2) : base(obj2)
        {
            // Events are sent only when the first argument implements IScriptEvents. Otherwise
            // errors and host function calls are dropped.
            if (obj1 is IScriptEvents)
            {
                this.callback = (IScriptEvents)obj1;
            }
            this.sink = new CPowerShellSink(this);
        }

        public bool IsProfileLoaded()
        {
            return this.loadProfiles;
        }

        public void SetLoadProfile(bool value)
        {
            this.loadProfiles = value;
        }

        private string GetProfileId()
        {
            return this.profileId;
        }

        private void SetProfileId(string value)
        {
            this.profileId = value;
        }

        public FunctionArgumentList GetFunctionArguments()
        {
            return this.functionArguments;
        }

        public void SetVariable(string name, string value)
        {
            // Creating the runspace here means a variable set before the first command survives
            // into later commands.
            if (this.runspace == null)
            {
                this.CreateRunspace();
            }
            this.runspace.SessionStateProxy.SetVariable(name, value);
        }

        protected internal override string ReadSetting(SettingRequest request)
        {
            // RunProfiles and ProfileId are handled here. Setting one returns an empty string,
            // querying one returns its current value, and any other name goes to the base class.
            if (request.IsName("RunProfiles"))
            {
                if (!request.IsQuery())
                {
                    this.SetLoadProfile(request.GetBool());
                    return string.Empty;
                }
                return this.IsProfileLoaded().ToString();
            }
            if (request.IsName("ProfileId"))
            {
                if (!request.IsQuery())
                {
                    this.SetProfileId(request.GetValue());
                    return string.Empty;
                }
                return this.GetProfileId();
            }
            return base.ReadSetting(request);
        }

        public string RunCommand(string Cmd)
        {
            // Output is read until the pipeline ends, so the caller gets everything the command
            // printed once the call returns.
            this.ExecuteAsync(Cmd, true);
            return this.output.ToString();
        }

        public string RunScriptFile(string str)
        {
            string fullPath = Path.GetFullPath(str);
            if (!File.Exists(fullPath))
            {
                throw new EngineException(1502, string.Format("Script file \"{0}\" does not exist.", fullPath));
            }
            // The call operator runs the script from a quoted literal path, e.g. C:\it's.ps1
            // becomes & 'C:\it''s.ps1'.
            this.ExecuteAsync("& " + QuoteLiteral(fullPath), true);
            return this.output.ToString();
        }

        public override void Stop()
        {
            if (this.runspace == null)
            {
                return;
            }
            if (this.currentPipeline == null)
            {
                return;
            }
            // Only a running pipeline is asked to stop, but the flag is set either way so
            // ReadOutput stops pulling records.
            if (this.currentPipeline.PipelineStateInfo.State == PipelineState.Running)
            {
                this.currentPipeline.StopAsync();
            }
            this.stopRequested = true;
        }

        public void RegisterFunction(string FunctionName)
        {
            if (this.runspace == null)
            {
                this.CreateRunspace();
            }
            // The sink object is stored once per runspace and shared by every registered function.
            if (this.runspace.SessionStateProxy.GetVariable("mamasaidsinkobjnamemustbelong") == null)
            {
                this.runspace.SessionStateProxy.SetVariable("mamasaidsinkobjnamemustbelong", this.sink);
            }
            // This builds a definition like function Foo {
            // $mamasaidsinkobjnamemustbelong.Call($MyInvocation.MyCommand,$args) }. Calling Foo
            // then hands the invoked command and all its arguments to the sink.
            StringBuilder builder = new StringBuilder();
            builder.Append("function ");
            builder.Append(FunctionName);
            builder.Append(" { $");
            builder.Append("mamasaidsinkobjnamemustbelong");
            builder.Append(".Call($MyInvocation.MyCommand,$args) }");
            this.Execute(builder.ToString(), false);
        }

        public void DisposeRunspace()
        {
            // The field is cleared even when the runspace was not open, so the next command
            // creates a fresh runspace.
            if ((this.runspace != null) && (this.runspace.RunspaceStateInfo.State == RunspaceState.Opened))
            {
                this.runspace.Dispose();
            }
            this.runspace = null;
        }

        private void ResetOutput()
        {
            this.output.Length = 0;
            this.functionArguments.Clear();
        }

        private void CreateRunspace()
        {
            // A running pipeline belongs to the current runspace, so replacing the runspace during
            // a command is refused.
            if ((this.runspace != null) && (this.currentPipeline != null))
            {
                throw new EngineException(1501, "Cannot create new runspace while a command is executing.");
            }
            if ((this.runspace != null) && (this.runspace.RunspaceStateInfo.State == RunspaceState.Opened))
            {
                this.runspace.Dispose();
            }
            this.host = new PowerShellHost();
            this.runspace = RunspaceFactory.CreateRunspace(this.host);
            this.runspace.Open();
            // The runspace is already assigned at this point, so the Execute calls made during
            // initialization use it instead of creating another.
            this.InitializeRunspace();
        }

        private void InitializeRunspace()
        {
            // The working location starts at the user's documents folder. If that folder does not
            // exist, the all-users application data folder is used instead.
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!Directory.Exists(folderPath))
            {
                folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            this.Execute("set-location '" + EscapeLiteral(folderPath) + "'", false);
            this.DefineMoreFilter();
            this.SetProfileVariable();
            if (this.loadProfiles)
            {
                this.LoadProfiles();
            }
        }

        private void DefineMoreFilter()
        {
            // Defines more as a filter that pages each input object through Out-Host.
            this.Execute("filter more { $_ | Out-Host -Paging }", false);
        }

        private void SetProfileVariable()
        {
            // The full $PROFILE object is preferred. If building it failed, $PROFILE becomes a
            // plain string holding the current user's host-specific path.
            PSObject obj2 = ProfilePaths.GetProfileObject();
            if (obj2 != null)
            {
                this.runspace.SessionStateProxy.SetVariable("PROFILE", obj2);
            }
            else
            {
                string str = GetProfilePath(this.profileId, true);
                this.runspace.SessionStateProxy.SetVariable("PROFILE", str);
            }
        }

        /// <summary>
        /// With flag true the folder is WindowsPowershell under the user's documents folder;
        /// otherwise it is WindowsPowerShell\v1.0 under the system folder. A non-empty id prefixes
        /// the file name. For example, ("Microsoft.PowerShell", true) gives
        /// ...\WindowsPowershell\Microsoft.PowerShell_profile.ps1 and (null, false) gives
        /// ...\v1.0\profile.ps1.
        /// </summary>
        private static string GetProfilePath(string str, bool flag)
        {
            string str2;
            if (flag)
            {
                str2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                str2 = Path.Combine(str2, "WindowsPowershell");
            }
            else
            {
                str2 = Environment.GetFolderPath(Environment.SpecialFolder.System);
                str2 = Path.Combine(str2, @"WindowsPowerShell\v1.0\");
            }
            string path = "profile.ps1";
            if ((str != null) && (str.Length > 0))
            {
                path = str + "_" + path;
            }
            return Path.Combine(str2, path);
        }

        /// <summary>
        /// Profiles are dot-sourced into the session scope in this order: all users all hosts, all
        /// users this host, current user all hosts, current user this host. Later files can
        /// therefore replace earlier definitions, and missing files are skipped.
        /// </summary>
        private void LoadProfiles()
        {
            string str = GetProfilePath(null, false);
            if (File.Exists(str))
            {
                this.Execute(". " + QuoteLiteral(str), false);
            }
            str = GetProfilePath(this.profileId, false);
            if (File.Exists(str))
            {
                this.Execute(". " + QuoteLiteral(str), false);
            }
            str = GetProfilePath(null, true);
            if (File.Exists(str))
            {
                this.Execute(". " + QuoteLiteral(str), false);
            }
            str = GetProfilePath(this.profileId, true);
            if (File.Exists(str))
            {
                this.Execute(". " + QuoteLiteral(str), false);
            }
        }

        private static string EscapeLiteral(string p1)
        {
            // Doubles backticks and single quotes for use inside a single-quoted literal, e.g.
            // it's becomes it''s.
            return p1.Replace("`", "``").Replace("'", "''");
        }

        private static string QuoteLiteral(string p1)
        {
            return string.Format("'{0}'", EscapeLiteral(p1));
        }

        private void Execute(string p1, bool p2)
        {
            // A call made while another pipeline runs returns without running anything or touching
            // the output buffer.
            if (this.currentPipeline != null)
            {
                return;
            }
            if (this.runspace == null)
            {
                this.CreateRunspace();
            }
            try
            {
                this.ResetOutput();
                Pipeline pipeline = this.runspace.CreatePipeline(p1, false);
                try
                {
                    // Appending Out-String makes the pipeline emit rendered text instead of raw
                    // objects, which AppendOutput then collects.
                    pipeline.Commands.Add("Out-String");
                    pipeline.Invoke();
                    // With p2 false the command runs only for its effect, and its output and error
                    // records are dropped with the pipeline.
                    if (p2)
                    {
                        this.ReadOutput(pipeline.Output, pipeline.Error);
                    }
                }
                finally
                {
                    if (pipeline != null)
                    {
                        pipeline.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                // An EngineException passes through unchanged. Anything else becomes error 1501
                // with the exception's full type name in front of its message.
                if ((exception is EngineException))
                {
                    throw;
                }
                throw new EngineException(1501, exception.GetType().FullName + " : " + exception.Message);
            }
        }

        private void ExecuteAsync(string p1, bool p2)
        {
            if (this.currentPipeline != null)
            {
                return;
            }
            if (this.runspace == null)
            {
                this.CreateRunspace();
            }
            try
            {
                this.ResetOutput();
                Pipeline pipeline = this.runspace.CreatePipeline(p1, false);
                try
                {
                    pipeline.Commands.Add("Out-String");
                    // The pipeline is published before it starts so Stop can reach it while
                    // ReadOutput waits on its output.
                    this.currentPipeline = pipeline;
                    this.stopRequested = false;
                    try
                    {
                        // Closing input first tells the pipeline that no input objects will
                        // arrive, so it can run to completion.
                        pipeline.Input.Close();
                        // InvokeAsync returns at once. Waiting in ReadOutput on the output reader
                        // is what keeps this call open until the pipeline finishes.
                        pipeline.InvokeAsync();
                        if (p2)
                        {
                            this.ReadOutput(pipeline.Output, pipeline.Error);
                        }
                    }
                    finally
                    {
                        // The field is cleared even on failure, so a finished pipeline does not
                        // block later calls.
                        this.currentPipeline = null;
                        this.stopRequested = false;
                    }
                }
                finally
                {
                    if (pipeline != null)
                    {
                        pipeline.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                if ((exception is EngineException))
                {
                    throw;
                }
                throw new EngineException(1501, exception.GetType().FullName + " : " + exception.Message);
            }
        }

        private void ReadOutput(PipelineReader<PSObject> p1, PipelineReader<object> p2)
        {
            if ((p1 == null) && (p2 == null))
            {
                return;
            }
            // All output records are read before any error record. A stop request ends either loop
            // at the next record.
            while ((p1 != null) && (!p1.EndOfPipeline && !this.stopRequested))
            {
                PSObject obj2 = p1.Read();
                if (obj2 != AutomationNull.Value)
                {
                    this.AppendOutput(obj2);
                }
                this.SetSyncRoot(0);
            }
            // After a stop, the remaining error records and the pipeline's failure state are not
            // reported.
            if (this.stopRequested)
            {
                return;
            }
            while ((p2 != null) && (!p2.EndOfPipeline && !this.stopRequested))
            {
                object obj3 = p2.Read();
                if (obj3 != AutomationNull.Value)
                {
                    this.ReportError(obj3);
                }
                this.SetSyncRoot(0);
            }
            // After its records are reported, a failed pipeline raises error 1501 with its
            // reason's type and message. This reads currentPipeline, which must still be set at
            // this point.
            if (this.currentPipeline.PipelineStateInfo.State == PipelineState.Failed)
            {
                throw new EngineException(1501, this.currentPipeline.PipelineStateInfo.Reason.GetType().FullName + " : " + this.currentPipeline.PipelineStateInfo.Reason.Message);
            }
        }

        private static string ConvertToString(object obj1)
        {
            // Primitive values are formatted with XmlConvert, which ignores the current culture,
            // e.g. true gives "true" and 1.5 gives "1.5" in any locale. DBNull becomes an empty
            // string.
            switch (Type.GetTypeCode(obj1.GetType()))
            {
                case TypeCode.DBNull:
                    return string.Empty;

                case TypeCode.Boolean:
                    return XmlConvert.ToString((bool)obj1);

                case TypeCode.Char:
                    return XmlConvert.ToString((char)obj1);

                case TypeCode.SByte:
                    return XmlConvert.ToString((sbyte)obj1);

                case TypeCode.Byte:
                    return XmlConvert.ToString((byte)obj1);

                case TypeCode.Int16:
                    return XmlConvert.ToString((short)obj1);

                // UInt16 and UInt32 are widened to int and long so that a matching XmlConvert
                // overload exists, e.g. 4000000000 as uint gives "4000000000".
                case TypeCode.UInt16:
                    return XmlConvert.ToString((int)((ushort)obj1));

                case TypeCode.Int32:
                    return XmlConvert.ToString((int)obj1);

                case TypeCode.UInt32:
                    return XmlConvert.ToString((long)((uint)obj1));

                case TypeCode.Int64:
                    return XmlConvert.ToString((long)obj1);

                case TypeCode.UInt64:
                    return XmlConvert.ToString((ulong)obj1);

                case TypeCode.Single:
                    return XmlConvert.ToString((float)obj1);

                case TypeCode.Double:
                    return XmlConvert.ToString((double)obj1);

                case TypeCode.Decimal:
                    return XmlConvert.ToString((decimal)obj1);

                case TypeCode.DateTime:
                    // RoundtripKind keeps the value's DateTimeKind, so a UTC value is written with
                    // a trailing Z.
                    return XmlConvert.ToString((DateTime)obj1, XmlDateTimeSerializationMode.RoundtripKind);

                case TypeCode.String:
                    return (string)obj1;

                case TypeCode.Object:
                    return obj1.ToString();
            }
            return obj1.ToString();
        }

        private void AppendOutput(PSObject p1)
        {
            string p3 = null;
            // Only values whose type code is neither Empty nor Object are added, and other objects
            // or null contribute nothing. The Out-String step at the end of each pipeline emits
            // strings, which fall in the string case.
            if (p1.BaseObject != null)
            {
                Type type = p1.BaseObject.GetType();
                TypeCode typeCode = Type.GetTypeCode(type);
                if ((typeCode != TypeCode.Empty) && (typeCode != TypeCode.Object))
                {
                    p3 = ConvertToString(p1.BaseObject);
                }
            }
            this.output.Append(p3);
        }

        private void ReportError(object p1)
        {
            Exception exception = p1 as Exception;
            // Exceptions are reported as type name and message. Any other error record uses its
            // own text.
            string message = (exception != null) ? (exception.GetType().FullName + " : " + exception.Message) : p1.ToString();
            FireError(1501, message);
        }

        internal string CallFromSink(string fun, object[] parms)
        {
            // The list is rebuilt for each call. Null arguments are skipped, so list positions can
            // differ from the script's argument positions.
            this.functionArguments.Clear();
            // parms[0] is normally the argument array that CPowerShellSink wraps. A single
            // non-array value is also accepted as one argument.
            if (parms[0] is object[])
            {
                object[] objArray = (object[])parms[0];
                for (int index = 0; index < objArray.Length; index++)
                {
                    if (objArray[index] != null)
                    {
                        // Each entry stores the converted argument text as its name and the
                        // runtime type name as its value, e.g. 42 gives name "42" and value
                        // "System.Int32".
                        this.functionArguments.Add(new NamedValue(ConvertToString(objArray[index]), objArray[index].GetType().ToString()));
                    }
                }
            }
            else if (parms[0] != null)
            {
                this.functionArguments.Add(new NamedValue(ConvertToString(parms[0]), parms[0].GetType().ToString()));
            }
            return this.CallHostFunction(fun);
        }

        public override void Release(bool flag)
        {
            // Only an opened runspace is disposed before the base Release runs.
            if ((this.runspace != null) && (this.runspace.RunspaceStateInfo.State == RunspaceState.Opened))
            {
                this.runspace.Dispose();
            }
            base.Release(flag);
        }

        public override void FireError(int n, string p2)
        {
            if (this.callback != null)
            {
                this.callback.FireError(n, p2);
            }
        }

        /// <summary>
        /// The callback writes its result into the single slot. With no callback the result is an
        /// empty string.
        /// </summary>
        public string CallHostFunction(string name)
        {
            if (this.callback != null)
            {
                string[] results = new string[1];
                this.callback.FireFunction(name, results);
                return results[0];
            }
            return string.Empty;
        }
    }
}
