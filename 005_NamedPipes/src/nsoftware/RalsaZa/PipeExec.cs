using System;
using System.ComponentModel; //for all design-time and licensing stuff
using System.Threading; //for Synchronization contexts

namespace nsoftware.RalsaZa{
	/// <summary>
	///   The PipeExec component runs any executable and monitors its stdin, stdout. and stderr.
	/// </summary>
	/// <remarks>
	///   <para> The PipeExec component simplifies even the most complex pipe operations to program. Sending  data to a program's standard input is as easy as calling <B>SendStdinText</B>, and receiving stdout and stderr results in real time is as easy as adding the appropriate code to the <B>Stdout</B> and <B>Stderr</B> events.</para>
	///   <para>Set <B>ProcessFileName</B>, <B>ProcessArgs</B> and <B>ProcessWorkingDir</B> <i>before</i> calling the <B>StartProcess</B> method to run the program.</para>
	///   <para>A method, <B>SendLine</B> is provided to send a line of output with a user-specified line break appended to it.</para>
	///   <para>Note: In addition, <B>SetEOL</B> method is provided to set arbitrary line break strings that consist of non-character data (e.g., <B>\x01\x02</B>).</para>
	/// </remarks>
	[DefaultEvent("OnStdout")]
	[LicenseProvider(typeof(PipeExecExtraValues))]
	public class PipeExec : Component, AeadCipher.IProcessOutputEvents {
		#region Constructors

		private static readonly object licenseManagerLock = new object();

		public PipeExec() : this(null, null) { }

		public PipeExec(string rtk) : this(null, rtk) { }

		public PipeExec(IContainer container) : this(container, null) { }

		/// <summary>
		/// Every constructor funnels here. The core object is built first so that a licence failure
		/// below still leaves a usable field, and a ServiceException from the core setup is
		/// swallowed, so obj may be null afterwards.
		/// </summary>
		public PipeExec(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}

			try {
				syncObj = new object();
				obj = new AeadCipher.PipeExec2(this, syncObj);
				obj.SetProductName("RalsaZa");
				obj.SetBuildNumber("9716");
				// The default terminator is an empty byte array, and the timeout, exposed as
				// Timeout, starts at 60.
				obj.SetTerminator(new byte[0]);
				obj.SetTimeout(60);
			} catch (AeadCipher.ServiceException) {
			}

			// An explicit runtime key skips the LicenseManager path entirely. RTKCheck validates
			// it once, and lob stays null.
			if (rtk != null) {
				this.rtk = rtk;

				RTKCheck();

				return;
			}

			// GetHttpContextBase always returns null and httpCtx is never set here, so in this
			// code the branch is never taken and validation falls through to the line at the end.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serialises the swap of the process-wide
				// CurrentContext with other callers that lock the same way.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;

					try {
						LicenseManager.CurrentContext = new AeadCipher.RuntimeLicenseContext();

						LicenseManager.LockContext(licenseManagerLock);

						LicenseManager.Validate(typeof(PipeExec), this);
						return;
					}
					catch (Exception) {
						// Any validation failure in this branch is swallowed, and the constructor
						// returns without a license object.
						return;
					}
					finally {
						// The context is unlocked before the old context is restored, because
						// CurrentContext cannot be assigned while it is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}

			// Outside that branch, a failed validation throws out of the constructor. The returned
			// license is kept so that Dispose can release it.
			lob = LicenseManager.Validate(typeof(PipeExec), this);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Information about the component.  Click to visit the product web page.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[EditorAttribute("nsoftware.RalsaZa.AboutPipeExecTypeEditor, nsoftware.RalsaZa.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionAttribute("Information about the component. Click to visit the product web page.")]
		[DefaultValue("RalsaZa 2024 - www.nsoftware.example")]
		public string About {
			get { return "RalsaZa 2024 [Build 9716]"; }
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license)
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty cached key wins. Otherwise a derived key is fetched, and any failure
			// leaves the result as the empty string, never null.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				try {
					int _numelts = 0;
					rtk = AeadCipher.LicenseHelper.GetRuntimeKey(13, typeof(PipeExec), ref _numelts);
				}
				catch (Exception) { }

				return rtk != null ? rtk : "";
			}
			set {
				// Null or empty assignments are ignored, so the key can only be cleared by
				// assigning "-".
				if (value != null && value.Length > 0) {
					rtk = value;
				}

				if (value == "-") {
					rtk = null;
				}
			}
		}

		/// <summary>
		/// This property sets the object to synchronize on in multi-threaded scenarios.
		/// </summary>
		[DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
		get {return obj.GetSyncRoot();} 
		set {obj.SetSyncRoot(value);} 
		}

		/// <summary>
		/// Enables or disables data reception (the Stdout and Stderr events).
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("Enables or disables data reception (the Stdout and Stderr events).")]
		[DefaultValue(true)]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData {
		get {
		try {
		return obj.IsReadingEnabled();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		try {obj.SetReadingEnabled(value);}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// The number of bytes actually sent after a call to the SendStdinText or SendStdinBytes method.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("The number of bytes actually sent after a call to the SendStdinText or SendStdinBytes method.")]
		[DefaultValue(0)]
		[ReadOnly(true),Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BytesSent {
		get {
		try {
		return obj.GetTransferredCount();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// This property is used to break the incoming data stream into chunks separated by EOL .
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] EolBytes {
		get {
		try {
		return obj.GetTerminator();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		// The array is cloned so that later changes to the caller's array do not alter the
		// terminator.
		try {obj.SetTerminator(value == null ? null : (byte[])value.Clone());}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// Sets the terminator from a slice of value, so that non-character bytes can be used as
		/// the line break.
		/// </summary>
		public void SetEOL(byte[] value, int offset, int length) {
		try {
		obj.SetTerminator(AeadCipher.BufferHelper.Slice(value, offset, length));
		}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}

		[DescriptionAttribute("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[CategoryAttribute("PipeExec")]
		[DefaultValue("")]
		[Browsable(true)]
		public string EOL {
		get {
		try {
		return Transport.Streams.TextCodec.Decode(obj.GetTerminator(), obj.GetCharset());}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		// The text is encoded with the core's current charset. Changing the charset afterwards
		// does not re-encode a terminator that was already stored.
		set {
		try {obj.SetTerminator(Transport.Streams.TextCodec.Encode(value, obj.GetCharset()));}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// The arguments to pass to the process.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("The arguments to pass to the process.")]
		[DefaultValue("")]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProcessArgs {
		get {
		try {
		return obj.GetArguments();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		try {obj.SetArguments(value);}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// The path to the file on disk to execute.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("The path to the file on disk to execute.")]
		[DefaultValue("")]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProcessFileName {
		get {
		try {
		return obj.GetFileName();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		try {obj.SetFileName(value);}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// Whether the process is running.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("Whether the process is running.")]
		[DefaultValue(false)]
		[ReadOnly(true),Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ProcessRunning {
		get {
		try {
		return obj.IsRunning();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// The working directory of the process.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("The working directory of the process.")]
		[DefaultValue("")]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProcessWorkingDir {
		get {
		try {
		return obj.GetWorkingDirectory();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		try {obj.SetWorkingDirectory(value);}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// This property includes a special mode for line-oriented protocols.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("This property includes a special mode for line-oriented protocols.")]
		[DefaultValue(false)]
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SingleLineMode {
		get {
		try {
		return obj.IsLineMode();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		try {obj.SetLineMode(value);}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}

		/// <summary>
		/// This property includes the timeout for the component.
		/// </summary>
		[CategoryAttribute("PipeExec")]
		[DescriptionAttribute("This property includes the timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
		// The timeout is stored in the core timeout, so both share one value, 60 by default.
		get {
		try {
		return obj.GetTimeout();}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		set {
		try {obj.SetTimeout(value);}
		catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		} 
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets a run-time configuration setting for the component.
		/// </summary>
		/// <remarks>
		///   This method is used to set a run-time configuration setting for the component.
		/// </remarks>
		/// <param name="configurationString"> The configuration string to process.</param>
		public string Config(string configurationString) {
			// These keys are answered locally before RTKCheck, so they work even without a valid
			// runtime key.
			if (configurationString == "NodeID") {
				return AeadCipher.MachineIdentity.GetNodeId();
			}

			if (configurationString == "BuildInfo") {
				return "24.0.9716";
			}

			if (configurationString == "MajorVersion") {
				return "24";
			}

			if (configurationString == "LicenseInfo") {
				return AeadCipher.LicenseHelper.GetLicenseInfo(13, typeof(PipeExec), rtk, "");
			}

			// The edition setting returns here and is never passed to the core, so it is not
			// persisted.
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				AeadCipher.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return ""; //return here; value should not be persisted
			}

			// FIPS mode is switched on only for a "UseFIPSCompliantAPI" entry that has an '='
			// after its first character. The string is still passed to the core afterwards.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				AeadCipher.LicenseHelper.EnableFips(rtk);
			}

			// Every operational method runs RTKCheck first, so an invalid key fails on the first
			// use rather than at construction.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		/// <summary>
		/// Processes events from the internal message queue.
		/// </summary>
		/// <remarks>
		///   This method processes events from the internal message queue.
		/// </remarks>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.WaitBriefly();
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		/// <summary>
		///   This method returns a line that ends with EOL.
		/// </summary>
		/// <remarks>
		///   This method returns a line that ends with <see cref="nsoftware.RalsaZa.PipeExec.EolBytes"/>.
		/// </remarks>
		public string GetLine() {
			RTKCheck();
			try {
				return obj.ReadOutput();
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		/// <summary>
		///   This method interrupts the pipe process.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		public void Send(byte[] text) {
			RTKCheck();
			try {
				obj.WriteBytes(text);
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		/// <summary>
		///   This method sends a file to the process.
		/// </summary>
		/// <param name="fileName">Name of the file sent to the process.</param>
		/// <remarks>
		///   This method sends a file to the process given as the parameter <c>fileName</c>.
		/// </remarks>
		public void SendFile(string fileName) {
			RTKCheck();
			try {
				obj.AttachFile(fileName);
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		/// <summary>
		///   This method sends a line of text to the process.
		/// </summary>
		/// <param name="text">Text to be sent to the process.</param>
		/// <remarks>
		///   This method sends a line of text to the process. A line ends with <see cref="nsoftware.RalsaZa.PipeExec.EolBytes"/> which is configurable.
		/// </remarks>
		public void SendLine(string text) {
			RTKCheck();
			try {
				obj.SendLine(text);
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		public void SendStdinBytes(byte[] data) {
			RTKCheck();
			try {
				obj.SendBuffer(data);
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		public void SendStdinText(string text) {
			RTKCheck();
			try {
				obj.SendText(text);
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		public void StartProcess() {
			RTKCheck();
			try {
				obj.Execute();
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		
		public void StopProcess() {
			RTKCheck();
			try {
				obj.Terminate();
			}
			catch(AeadCipher.ServiceException ex) {throw new RalsaZaException(ex, "PipeExec"); }
		}
		#endregion

		#region Events

		public delegate void OnErrorHandler(object sender, PipeExecErrorEventArgs e);
		/// <summary>
		///   Fired when information is available about errors during data delivery.
		/// </summary>
		[DescriptionAttribute("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				PipeExecErrorEventArgs e_ = new PipeExecErrorEventArgs();

				e_.Charset = obj.GetCharset();
				e_._ErrorCode = errorCode; e_._Description = description; ;
				try {
					// The non-short-circuit & evaluates both operands, which is harmless here.
					// Events are marshalled only when a foreign synchronisation context is set,
					// and invoker is never assigned in this code, so handlers run on the calling
					// thread.
					if (invoker != null & invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e_);
					}
					else {
						OnError(this,e_);
					}
				}
				catch (Exception ex) {
					AeadCipher.ServiceException ec = new AeadCipher.ServiceException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(ec);
				}
			}
		}

		public delegate void OnReadyToSendHandler(object sender, PipeExecReadyToSendEventArgs e);
		/// <summary>
		///   Fired when the component is ready to send data.
		/// </summary>
		[DescriptionAttribute("Fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				PipeExecReadyToSendEventArgs e_ = new PipeExecReadyToSendEventArgs();

				e_.Charset = obj.GetCharset();
				try {
					if (invoker != null & invoker != SynchronizationContext.Current) {
						InvokeEvent(OnReadyToSend, e_);
					}
					else {
						OnReadyToSend(this,e_);
					}
				}
				catch (Exception ex) {
					AeadCipher.ServiceException ec = new AeadCipher.ServiceException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					// A handler failure is raised again through OnError and is also reported to
					// the core.
					ReportEventError(ec);
					obj.ReportError(ec);
				}
			}
		}

		public delegate void OnStderrHandler(object sender, PipeExecStderrEventArgs e);
		/// <summary>
		///   Fired when data come in through stderr.
		/// </summary>
		[DescriptionAttribute("Fired when data come in through stderr.")]
		public event OnStderrHandler OnStderr;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStderr(byte[] text, bool EOL) {
			if (OnStderr != null) {
				PipeExecStderrEventArgs e_ = new PipeExecStderrEventArgs();

				e_.Charset = obj.GetCharset();
				e_._TextB = text; e_.endOfLine = EOL; ;
				try {
					if (invoker != null & invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStderr, e_);
					}
					else {
						OnStderr(this,e_);
					}
				}
				catch (Exception ex) {
					AeadCipher.ServiceException ec = new AeadCipher.ServiceException(ex, -1, "An unhandled error occurred in the Stderr event handler: " + ex.Message);
					ReportEventError(ec);
					obj.ReportError(ec);
				}
			}
		}

		public delegate void OnStdoutHandler(object sender, PipeExecStdoutEventArgs e);
		/// <summary>
		///   Fired when data come in through stdout.
		/// </summary>
		[DescriptionAttribute("Fired when data come in through stdout.")]
		public event OnStdoutHandler OnStdout;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStdout(byte[] text, bool EOL) {
			if (OnStdout != null) {
				PipeExecStdoutEventArgs e_ = new PipeExecStdoutEventArgs();

				e_.Charset = obj.GetCharset();
				e_._TextB = text; e_.endOfLine = EOL; ;
				try {
					if (invoker != null & invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStdout, e_);
					}
					else {
						OnStdout(this,e_);
					}
				}
				catch (Exception ex) {
					AeadCipher.ServiceException ec = new AeadCipher.ServiceException(ex, -1, "An unhandled error occurred in the Stdout event handler: " + ex.Message);
					ReportEventError(ec);
					obj.ReportError(ec);
				}
			}
		}

		/// <summary>
		/// This calls OnError directly, without marshalling or exception protection, so a throwing
		/// Error handler propagates to the caller.
		/// </summary>
		private void ReportEventError(AeadCipher.ServiceException ce) {
			if (OnError != null) {
				PipeExecErrorEventArgs ev = new PipeExecErrorEventArgs();

				ev._ErrorCode = ce.GetErrorCode();
				ev._Description = ce.BuildMessage();
				OnError(this, ev);
			}
		}

		#endregion

		#region Implementation
		#pragma warning disable 219

		[DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// Both accessors always throw on this target, so invoker can never be set through this
			// property.
			get {throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeExec");}
			set {throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeExec");}
		}

		/// <summary>
		/// This blocks the calling thread, polling every 10 ms while holding syncObj, until the
		/// posted delegate finishes. The finally block ensures that a throwing handler still
		/// releases the wait.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			lock (syncObj) {
				finished = false;
				invoker.Post(obj => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					finally {
						finished = true;
					}
				},
					null);

				// This synchronization keeps the worker thread waiting
				// until the delegate has been invoked.

				while (!finished) {
					AeadCipher.PlatformHelper.WaitTimed(syncObj, 10);
				}
			}
		}

		private object syncObj;
		private SynchronizationContext invoker;
		private AeadCipher.PipeExec2 obj;

		private string rtk;
		private bool rtk_pass;
		/// <summary>
		/// The key is checked only once per instance. If the check throws, rtk_pass stays false and
		/// the next call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				AeadCipher.LicenseHelper.CheckRuntimeKey(13, typeof(PipeExec), rtk);
				rtk_pass = true;
			}
		}
		private static object httpCtx = null;

		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		License lob;

		/// <summary>
		/// The license is released and cleared so that a second Dispose does not release it twice.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// base.Dispose always runs, even if releasing the core throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#pragma warning restore 219
		#endregion
	}

	internal class PipeExecExtraValues : LicenseProvider {
		/// <summary>
		/// At runtime, a saved key in the license context wins and is copied into RuntimeLicense,
		/// and the key bytes passed on carry a trailing NUL.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			License useLic = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) { }
				if (key != null) {
					useLic = new AeadCipher.ValidatedLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((PipeExec)instance).RuntimeLicense = key;
				}
				if (useLic != null) {
					return useLic;
				}
			}
			// Without a saved key, a key is derived and saved for later runtime use. The returned
			// license never carries key bytes.
			if (useLic == null) {
				String key = null;
				int count = 0;
				try {
					key = AeadCipher.LicenseHelper.GetRuntimeKey(13, type, ref count);
				}
				catch (Exception) { }
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			return new AeadCipher.ValidatedLicense(null);
		}
	}
}
