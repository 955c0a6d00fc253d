using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using System.Threading;
using NamedPipes;
using Configuration;
namespace nsoftware.async.RalsaZa{
    /// <summary>
    ///   The PipeExec component is used to stream data to/from a process.
    /// </summary>
    /// <remarks>
    ///   <para><b>Streaming Data to/from a Process Using PipeExec</b></para>
    ///   <para>The PipeExec component is used to stream data to/from executed processes. This can be very useful when integrating with 
    ///   command-line tools using standard input and output or to communicate with any application using stdin and stdout.</para>
    ///   <para>To send data to the process, call the SendStdinText method to send a string or SendStdinBytes to send an array of bytes.  Note that the 
    ///   SendStdinText method will send text encoded using the current CodePage.</para>
    ///   <para>The Stdout event will fire every time any data comes in on standard output.  Similarly, the Stderr event will fire every time any data comes in on standard error.</para>
    /// </remarks>
    [DefaultEvent("OnStdout")]
    [LicenseProvider(typeof(nsoftware.async.RalsaZa.PipeExecExtraValues))]
    public class PipeExec : System.ComponentModel.Component, IProcessEvents {
        PipeExecutor obj;
        object syncObj;
        bool disposed;
        string rtk;
        bool rtk_pass;
        License lob;
        SynchronizationContext invoker;

        /// <summary>
        /// All constructors funnel into the container-and-key overload. A null key means a license
        /// is obtained through LicenseManager.
        /// </summary>
        public PipeExec() : this((System.ComponentModel.IContainer)null) {}

        public PipeExec(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

        public PipeExec(System.ComponentModel.IContainer container) : this(container, null) {}

        readonly AsyncLock objLock=new AsyncLock();

        public PipeExec(System.ComponentModel.IContainer container, string rtk) {
            if (container != null) container.Add(this);
            // Only MailException from executor setup is caught. Defaults are an empty terminator
            // (no chunking) and a 60 second timeout, matching the DefaultValue attributes.
            try {
                syncObj = new object();
                obj = new PipeExecutor(this, syncObj);
                obj.SetProductName("RalsaZa");
                obj.SetBuildNumber("9716");
                obj.SetTerminator(new byte[0]);
                obj.SetTimeout(60);
            } catch(MailException) {}
            // When FIPS mode is active the license checks are skipped entirely and the runtime key
            // is treated as already passed.
            if (FipsState.IsActive()) {
                rtk_pass = true;
                return;
            }
            // An explicit runtime key is checked immediately, so a bad key fails at construction
            // rather than at the first call.
            if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // LicenseManager's context is process-wide, so it is swapped under a lock on the
                // type. It is also locked against other changers and restored in finally, so other
                // components keep their own context.
                lock (typeof(LicenseManager)) {
                    LicenseContext currentContext = LicenseManager.CurrentContext;
                    try
                    {
                        LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(PipeExec), this);
                        return;
                    } catch(Exception) {return;
                    } finally
                    {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = currentContext;
                    }
                }
            } else
                lob = LicenseManager.Validate(typeof(PipeExec), this);
        }


		#region Object Model

		[EditorAttribute("nsoftware.async.RalsaZa.AboutPipeExecTypeEditor, nsoftware.RalsaZa.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyNameAttribute(true),
		DescriptionAttribute("Information about the component. Click to visit the product web page."),
        DefaultValueAttribute("RalsaZa 2024 - www.nsoftware.com")]
		public string About {
			// The setter discards values so designer serialization cannot change the fixed text.
			get { return "RalsaZa 2024 [Build 9716]"; }
			set {}
		}

        [DefaultValueAttribute(""),
        CategoryAttribute("PipeExec"),
        DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
        [BrowsableAttribute(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            get {
                // A non-empty stored key wins. Otherwise the key is derived once and cached in
                // rtk, and lookup failures leave rtk null so the getter returns "".
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int retVal = 0;
                    rtk = LicenseHelper.GetRuntimeKey(13, typeof(PipeExec), ref retVal);
                } catch (Exception) {}
                return(rtk==null)? "":rtk;
            }
            // Null or empty values are ignored rather than clearing the key. The single value "-"
            // is the only way to reset rtk to null.
            set {
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-")
                    rtk = null;
            }
        }
        void RTKCheck() {
            if (!rtk_pass) { LicenseHelper.CheckRuntimeKey(13, typeof(PipeExec), rtk); rtk_pass = true; }
        }

        /// <summary>
        /// lob is cleared after disposing so a second Dispose does not dispose it again. obj is
        /// disposed on every call but stays referenced.
        /// </summary>
        void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob=null;
            }
            if (obj != null) obj.Dispose();
        }
        /// <summary>
        /// base.Dispose runs in finally so component-container cleanup happens even when the
        /// executor's dispose throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
                if (!disposed) {
                    disposed = true;
                }

            } finally {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        ///   Fired when information is available about errors during data delivery.
        /// </summary>
        /// <remarks>
        ///   The OnError event is fired in case of exceptions in the processing of data. If the
        ///  data being processed do not constitute a valid instance of a subscription, OnError fires with
        ///  the appropriate error code.
        /// </remarks>
        [Description("Fired when information is available about errors during data delivery.")]
        public event EventHandler<PipeExecErrorEventArgs> OnError;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                PipeExecErrorEventArgs e=new PipeExecErrorEventArgs();
                // Each event argument captures the charset at firing time so its text accessors
                // decode the bytes with the same encoding.
                e.Charset = obj.GetCharset();
                e._ErrorCode=errorCode;
                e._Description=description;
                try {
                   
                    // Handlers are marshalled through InvokeEvent only when an invoker is set and
                    // the current context is a different one. Otherwise the handler runs inline on
                    // the firing thread.
                    if (invoker != null & invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnError, e);
                    } else {
                        OnError(this, e);
                    }
                } catch(Exception ex){
                    // An exception from a user handler is never rethrown to the firing thread. It
                    // is wrapped with code -1 and reported to the executor.
                    MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.ReportError(ce);
                }
         }
        }
        /// <summary>
        ///   Fired when the component is ready to send data.
        /// </summary>
        /// <remarks>
        ///   OnReadyToSend is fired by <see cref="Send(byte[])">Send</see> after all data has been passed to operating system.
        ///  Note that while the system-level operation has finished, data may not have left the process yet.
        /// </remarks>
        [Description("Fired when the component is ready to send data.")]
        public event EventHandler<PipeExecReadyToSendEventArgs> OnReadyToSend;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadyToSend() {
            if (OnReadyToSend != null) {
                PipeExecReadyToSendEventArgs e=new PipeExecReadyToSendEventArgs();
                e.Charset = obj.GetCharset();
                try {
                   
                    if (invoker != null & invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnReadyToSend, e);
                    } else {
                        OnReadyToSend(this, e);
                    }
                } catch(Exception ex){
                    // For the other events the failure is also raised as an Error event first. The
                    // Error handler itself does not do this, which would recurse.
                    MailException ce = new MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.ReportError(ce);
                }
         }
        }
        /// <summary>
        ///   Fired when data come in through stderr.
        /// </summary>
        /// <remarks>
        ///   The Stderr event is fired every time data come in through the process standard error output.
        /// </remarks>
        [Description("Fired when data come in through stderr.")]
        public event EventHandler<PipeExecStderrEventArgs> OnStderr;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStderr(byte[] text, bool EOL) {
            if (OnStderr != null) {
                PipeExecStderrEventArgs e=new PipeExecStderrEventArgs();
                e.Charset = obj.GetCharset();
                e._TextB=text;
                e._EOL=EOL;
                try {
                   
                    if (invoker != null & invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnStderr, e);
                    } else {
                        OnStderr(this, e);
                    }
                } catch(Exception ex){
                    MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Stderr event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.ReportError(ce);
                }
         }
        }
        /// <summary>
        ///   Fired when data come in through stdout.
        /// </summary>
        /// <remarks>
        ///   The Stdout event is fired every time data come in through the process standard output.
        /// </remarks>
        [Description("Fired when data come in through stdout.")]
        public event EventHandler<PipeExecStdoutEventArgs> OnStdout;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStdout(byte[] text, bool EOL) {
            if (OnStdout != null) {
                PipeExecStdoutEventArgs e=new PipeExecStdoutEventArgs();
                e.Charset = obj.GetCharset();
                e._TextB=text;
                e._EOL=EOL;
                try {
                   
                    if (invoker != null & invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnStdout, e);
                    } else {
                        OnStdout(this, e);
                    }
                } catch(Exception ex){
                    MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Stdout event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.ReportError(ce);
                }
         }
        }

        /// <summary>
        /// OnError is invoked directly here, not through the invoker, because it already runs
        /// inside another event's catch block.
        /// </summary>
        void ReportEventError(MailException ce) {
            if (OnError != null) {
                PipeExecErrorEventArgs e = new PipeExecErrorEventArgs();
                e._ErrorCode=ce.GetCode();
                e._Description=ce.GetText();
                OnError(this, e);
            }
        }



        [DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it."),
        DefaultValueAttribute(null),
        BrowsableAttribute(true)]
        public SynchronizationContext InvokeThrough {
            // Both accessors always throw on this target, so the invoker field is never set
            // through this property and events are raised inline.
            get {throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeExec");}
            set {throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeExec");}
        }

        void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            bool finished = false;
            lock(syncObj) {
                // Post is used rather than Send, and the wait happens here, so the firing thread
                // blocks until the handler completes on the invoker's context.
                invoker.Post(new SendOrPostCallback(obj => {
                    try {
                        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                    } finally {
                        finished = true;
                    }
                }), null);
                // The posted callback sets finished on the target context's thread while this
                // thread polls it every 10 ms under syncObj. The caller does not return until the
                // handler has run, even if the handler throws, because the flag is set in a
                // finally block.
                while (!finished) {
                   ThreadWaiter.Wait(syncObj, 10);
                }
            }
        }

        /// <summary>
        ///   Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            get {return obj.GetSyncRoot(); }
            set {obj.SetSyncRoot(value); }
        }
        /// <summary>
        ///   Enables or disables data reception (the Stdout and Stderr events).
        /// </summary>
        /// <remarks>
        ///   This property can be used to disable data reception at any point while the component is running. Suspending
        ///  the data stream can be helpful to slow down input.
        /// </remarks>
        [DescriptionAttribute("Enables or disables data reception (the Stdout and Stderr events)."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute(true)]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool AcceptData {
            get {
                try {
                   return obj.IsEnabled();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   obj.SetEnabled(value);
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
        /// <summary>
        ///   The number of bytes actually sent after a call to the SendStdinText or SendStdinBytes method.
        /// </summary>
        /// <remarks>
        ///   This property will return the number of bytes actually sent to the program executed after a 
        ///  call to either SendStdinBytes or SendStdinText is made.
        /// </remarks>
        [DescriptionAttribute("The number of bytes actually sent after a call to the SendStdinText or SendStdinBytes method."),
        CategoryAttribute("PipeExec"),
        ReadOnlyAttribute(true), DefaultValueAttribute(0)]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public int BytesSent {
            get {
                try {
                   return obj.GetBytesWritten();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }

        /// <summary>
        ///   This property is used to break the incoming data stream into chunks separated by EOL .
        /// </summary>
        /// <remarks>
        ///   This property is used to break the incoming stream into chunks. PipeExec usually
        ///  performs much better when EOL is used to break the incoming data stream.
        ///  
        /// If EOL is an empty byte array, no chunks are defined. This is the default.
        /// </remarks>
        [DescriptionAttribute("This property is used to break the incoming data stream into chunks separated by EOL ."),
        CategoryAttribute("PipeExec")]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public byte[] EolBytes {
            get {
                try {
                   return obj.GetTerminator();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   // The array is cloned so later changes to the caller's buffer do not change the
                   // terminator in use. Null is passed through unchanged.
                   obj.SetTerminator(value == null ? null : (byte[])value.Clone());
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }

        /// <summary>
        ///   This property is used to break the incoming data stream into chunks separated by EOL .
        /// </summary>
        /// <remarks>
        ///   This property is used to break the incoming stream into chunks. PipeExec usually
        ///  performs much better when EOL is used to break the incoming data stream.
        ///  
        /// If EOL is empty, no chunks are defined. This is the default.
        ///  
        /// The string is converted to bytes using the component's charset.
        /// </remarks>
        [DescriptionAttribute("This property is used to break the incoming data stream into chunks separated by EOL ."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute("")]
        [Browsable(true)]
        public string EOL {
            get {
                try {
                   // EOL and EolBytes share one terminator. The string form is converted with the
                   // current charset, so changing the charset changes what EOL returns for the
                   // same bytes.
                   return EncodingHelper.BytesToString(obj.GetTerminator(), obj.GetCharset());
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   
                       obj.SetTerminator(EncodingHelper.StringToBytes(value,  obj.GetCharset()));
                    
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }

        /// <summary>
        /// Only the given slice of value is stored as the terminator.
        /// </summary>
        public void SetEOL(byte[] value, int offset, int length) {
            try {
                obj.SetTerminator(StringHelper.CopyRange(value, offset, length));
            } catch(MailException e) {
                throw new RalsaZaException(e, "PipeExec");
            }
        }
        /// <summary>
        ///   The arguments to pass to the process.
        /// </summary>
        [DescriptionAttribute("The arguments to pass to the process."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute("")]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string ProcessArgs {
            get {
                try {
                   return obj.GetArguments();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   obj.SetArguments(value);
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
        /// <summary>
        ///   The path to the file on disk to execute.
        /// </summary>
        /// <remarks>
        ///   The ProcessFileName property sets the complete path to the file on disk to be launched. The directory 
        ///  containing the process is not required to be added to the PATH environment variable.
        /// </remarks>
        [DescriptionAttribute("The path to the file on disk to execute."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute("")]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string ProcessFileName {
            get {
                try {
                   return obj.GetExecutable();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   obj.SetExecutable(value);
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
        /// <summary>
        ///   Whether the process is running.
        /// </summary>
        /// <remarks>
        ///   When StartProcess is successfully called, ProcessRunning returns true while ProcessFileName executes.
        /// </remarks>
        [DescriptionAttribute("Whether the process is running."),
        CategoryAttribute("PipeExec"),
        ReadOnlyAttribute(true), DefaultValueAttribute(false)]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool ProcessRunning {
            get {
                try {
                   return obj.IsProcessRunning();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
        /// <summary>
        ///   The working directory of the process.
        /// </summary>
        /// <remarks>
        ///   This property contains the working directory of the process to be run.  If left blank, this will default to the current working directory of the calling program.
        /// </remarks>
        [DescriptionAttribute("The working directory of the process."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute("")]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string ProcessWorkingDir {
            get {
                try {
                   return obj.GetWorkingDirectory();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   obj.SetWorkingDirectory(value);
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
        /// <summary>
        ///   This property includes a special mode for line-oriented protocols.
        /// </summary>
        /// <remarks>
        ///   When this property is set to true, SendLine and GetLine may be used to send and receive single lines respectively. While this property is True
        ///  data being sent using Send, or received in the Stdout event may not contain carriage returns or line feeds.
        /// </remarks>
        [DescriptionAttribute("This property includes a special mode for line-oriented protocols."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute(false)]
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool SingleLineMode {
            get {
                try {
                   return obj.IsLineMode();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   obj.SetLineMode(value);
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
        /// <summary>
        ///   This property includes the timeout for the component.
        /// </summary>
        /// <remarks>
        ///   This property includes the timeout for the component. If Timeout = 0, then the component will return an error 
        ///  immediately if the result fails to be returned immediately.
        ///  If Timeout is set to a positive value  then the component will wait for up the time specified for 
        ///  the result to return. If the request is still not complete after that time, the component will throw 
        ///  an exception in the case of a blocking timeout or fire an asynchronous result in the 
        ///  event of an asynchronous timeout. If Timeout is -1 then the component will wait forever for the result.
        /// </remarks>
        [DescriptionAttribute("This property includes the timeout for the component."),
        CategoryAttribute("PipeExec"),
        DefaultValueAttribute(60)]
        [Browsable(true), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public int Timeout {
            get {
                try {
                   return obj.GetTimeout();
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
            set {
                try {
                   obj.SetTimeout(value);
                }
                catch(MailException e) {
                    throw new RalsaZaException(e, "PipeExec");
                }            }
        }
		#endregion

        #region Methods

		/// <summary>
		///   This method sets or retrieves a configuration setting.
		/// </summary>
		/// <param name='configurationString'>A string containing the configuration setting to set or the setting to query.</param>
        /// <remarks>
		///   A configuration setting is a property-value pair used to set or retrieve internal settings. 
        ///  
        /// To Set:         PipeExec1.Config("MyConfigSetting=MyNewValue") where "MyConfigSetting" is the configuration 
        ///   setting to set, and "MyNewValue" is the value to set the configuration setting to.
        ///  
        /// To Retrieve:    PipeExec1.Config("MyConfigSetting") where "MyConfigSetting" is the configuration setting 
        ///   to retrieve. The current value of that setting is returned.
		/// </remarks>
        public Task<string> Config(string configurationString) {return Config(configurationString, CancellationToken.None);}
        public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            // A local copy of obj is taken so the rest of the call works on one instance even if
            // the field changes during an await.
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            // EnterAsync reports whether the lock was actually taken. Every later step that
            // touches ownership or the cancellation token checks entered, and Exit receives the
            // same flag so an unentered call never releases someone else's hold.
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
			#region Provisions
			// These provision keys are answered before RTKCheck and without reaching the executor.
			// Querying build, version, node or license information therefore works without a
			// passing runtime key.
			if (configurationString ==  "NodeID") {
                return NodeIdentity.GetNodeId();
			}
			if (configurationString ==  "BuildInfo") {
				return  "24.0.9716"; 
			}
			if (configurationString ==  "MajorVersion") {
				return  "24"; 
			}
			if (configurationString ==  "LicenseInfo") {
				return  LicenseHelper.GetLicenseInfo(13, typeof(PipeExec), rtk, "");
			}
			// The FIPS switch is applied here only for an assignment ('=' after at least one
			// character) whose trimmed name matches case-insensitively. The same string is still
			// forwarded to ConfigAsync below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0 ) {
				LicenseHelper.EnableFips(rtk);
			}
			#endregion
            // The runtime key is checked once per instance; rtk_pass short-circuits later calls.
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				return await localObj.ConfigAsync(configurationString);
			}
			catch(MailException e) {
                // A cancellation wrapped anywhere in the inner-exception chain is rethrown as is.
                // It must not be turned into an RalsaZaException, so callers can still catch
                // TaskCanceledException.
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                // The per-call token is reset so a cancelled or finished token cannot affect the
                // next operation. The reset is skipped after disposal, since the executor may
                // already be released.
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        public Task DoEvents() {return DoEvents(CancellationToken.None);}
        public async Task DoEvents(CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				await localObj.DoEventsAsync();
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Reads a single line of data from the process.
        /// </summary>
        /// <remarks>
        ///   GetLine reads a single line of data from the stdout of the process. The line received is returned as row. 
        /// </remarks>
        public Task<string> GetLine() {return GetLine(CancellationToken.None);}
        public async Task<string> GetLine(CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				// In single-line mode this waits for one line of output, subject to Timeout.
				return await localObj.WaitForOutputAsync();
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Interrupts the process by sending a CTRL-C.
        /// </summary>
        /// <remarks>
        ///   This method causes the component to create a CTRL-C signal that is directed to the process.  If the executed process 
        ///  does not handle this, it will terminate.
        /// </remarks>
        public Task Interrupt() {return Interrupt(CancellationToken.None);}
        public async Task Interrupt(CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				// Interrupt delegates to RunAsync under the same lock and token handling as the
				// other operations.
				await localObj.RunAsync();
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Sends a block of data to the application.
        /// </summary>
        /// <param name='text'>the block of data to send.</param>
        /// <remarks>
        ///   This method allows the user to send a block of data to standard input in its entirety. OnReadyToSend will be fired
        ///   if this method returns successfully.
        /// </remarks>
        public Task Send(byte[] text) {return Send(text, CancellationToken.None);}
        public async Task Send(byte[] text, CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				await localObj.SendAllAsync(text);
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Sends a file to the application.
        /// </summary>
        /// <param name='fileName'>The name of the file to send.</param>
        /// <remarks>
        ///   This method sends the file specified by FileName to the remote user. OnReadyToSend will be fired after
        ///  this method returns successfully.
        /// </remarks>
        public Task SendFile(string fileName) {return SendFile(fileName, CancellationToken.None);}
        public async Task SendFile(string fileName, CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				await localObj.SendFileAsync(fileName);
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Sends a single line of data to the process.
        /// </summary>
        /// <param name='text'>The text to send.</param>
        /// <remarks>
        ///   This method is used to send a single line of data to the process. An appropriate end-of-line (carriage return/line feed)
        ///  will also be sent to the process.
        /// </remarks>
        public Task SendLine(string text) {return SendLine(text, CancellationToken.None);}
        public async Task SendLine(string text, CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				await localObj.SendLineAsync(text);
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Sends a block of data to the standard input of the process.
        /// </summary>
        /// <param name='data'>the block of data to send.</param>
        /// <remarks>
        ///   This method allows the user to send a block of data in its entirety to the process. A caller will wish
        ///  to use SendStdinText to send text. 
        /// </remarks>
        public Task SendStdinBytes(byte[] data) {return SendStdinBytes(data, CancellationToken.None);}
        public async Task SendStdinBytes(byte[] data, CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				await localObj.SendBytesAsync(data);
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Sends a block of text to the standard input of the process.
        /// </summary>
        /// <param name='text'>the block of text to send.</param>
        /// <remarks>
        ///   This method allows the user to send a block of text to the process. Text sent in will 
        ///  be sent after being encoded using the current CodePage.
        ///  
        ///  A caller will wish to use SendStdinBytes to send binary data.
        /// </remarks>
        public Task SendStdinText(string text) {return SendStdinText(text, CancellationToken.None);}
        public async Task SendStdinText(string text, CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				// The text is encoded by the executor before writing, unlike SendStdinBytes, which
				// writes the array unchanged.
				await localObj.SendCommandAsync(text);
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Starts the process.
        /// </summary>
        /// <remarks>
        ///   This method starts the process designated by ProcessFileName.
        /// 
        ///  In addition, when StartProcess returns, the execution of a process will have started.  
        ///  The ProcessRunning property will return true until ProcessFileName completes execution or is aborted.
        /// </remarks>
        public Task StartProcess() {return StartProcess(CancellationToken.None);}
        public async Task StartProcess(CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				await localObj.StartProcessAsync();
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }

        /// <summary>
        ///   Terminates an executed process.
        /// </summary>
        /// <remarks>
        ///   This method will stop any application that was started by StartProcess.
        /// </remarks>
        public Task StopProcess() {return StopProcess(CancellationToken.None);}
        public async Task StopProcess(CancellationToken cancellationToken) {
            if (disposed)
                throw new ObjectDisposedException("PipeExec");
            var localObj = obj;
            if (localObj == null)
                throw new ObjectDisposedException("PipeExec");
            bool entered = await objLock.EnterAsync(cancellationToken);
            if (entered)
                objLock.AcquireOwner();
            RTKCheck();
			try {
				if (entered)
                    localObj.SetCancellationToken(cancellationToken);
				// Stopping goes through the shared lock, so it waits behind any operation already
				// in progress.
				await localObj.CloseAsync();
			}
			catch(MailException e) {
                CheckCancelException(e);
				throw new RalsaZaException(e, "PipeExec");
			}
            finally {
                if (entered && !disposed)
                    localObj.SetCancellationToken(CancellationToken.None);
                objLock.Exit(entered);
            }
        }
        static readonly object licenseManagerLock = new object();
        static readonly Object httpCtx = null;
        /// <summary>
        /// A lookup failure is reported as no context, which sends construction down the plain
        /// validation path.
        /// </summary>
        static Object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }
        static Object GetHttpContextBase()
        {
            return null;
        }
		#endregion
        /// <summary>
        /// Walks the inner-exception chain and rethrows the first TaskCanceledException found. It
        /// returns normally when there is none, and on a null argument.
        /// </summary>
        void CheckCancelException(Exception e)
        {
            while (e != null)
            {
                if(e is TaskCanceledException)
                {
                    throw e;
                }
                e = e.InnerException;
            }
        }
}
    #region PipeExecExtraValues
    class PipeExecExtraValues : LicenseProvider {
        /// <summary>
        /// At runtime the saved key becomes the license, and it is pushed into the instance's
        /// RuntimeLicense. At design time, or when no key is saved, a key is derived and saved into
        /// the context for later runtime use.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type,
            object instance, bool allowExceptions) {
            LicenseBlob lic = null;
            if (context == null) return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                String rtk = null;
                // A context that cannot supply saved keys is treated the same as one with no key.
                try { rtk = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
                if (rtk != null) {
                    // The key is passed null-terminated in the platform default encoding.
                    lic = new LicenseBlob(Encoding.Default.GetBytes(rtk+"\0"));
                    ((PipeExec)instance).RuntimeLicense = rtk;
                }
                if (lic != null) return lic;
            }
            if (lic == null) {
                String rtk = null;
                int retVal = 0;
                try { rtk = LicenseHelper.GetRuntimeKey(13, type, ref retVal); } catch (Exception) {}
                if (rtk != null) context.SetSavedLicenseKey(type, rtk);
            }
            // This is reached both at design time and when no saved key exists, so a license
            // object is always returned.
            return new LicenseBlob(null);
        }
    }
    #endregion

    #region Event Arg Classes
    public class PipeServerConnectedEventArgs : EventArgs {
        internal string Charset;

        internal string _ConnectionId;
		/// <summary>
		/// Identifies the connection that was established.
		/// </summary>
        public string ConnectionId {
			get {
                return _ConnectionId;
            }
        }
	}

    #endregion

}
