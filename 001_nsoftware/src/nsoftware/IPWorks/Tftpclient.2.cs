namespace nsoftware.IPWorks {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Threading;

	#pragma warning disable 1591

	/// <summary>
	/// Client component for TFTP transfers; licensing is checked through TftpclientExtraValues when
	/// it is constructed.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProviderAttribute(typeof(TftpclientExtraValues))]
	public class Tftpclient : Component, norviNor.VaP {
		private norviNor.Vsi obj;
		private object syncObj;
		private string rtk;
		private System.ComponentModel.License lob;
		private SynchronizationContext invoker;

	#pragma warning restore 1591

		[DefaultValue((string)null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get {return invoker;}
			set {invoker = value;}
		}
		/// <summary>
		/// Posts the handler to the InvokeThrough context and blocks until it has run, so events
		/// stay synchronous for the caller.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			Tftpclient component = this;
			// Holding syncObj here serializes posted events, and the wait call below is given
			// syncObj as well.
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] { component, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// Set in finally so the wait loop ends even if the handler throws.
						finished = true;
					}
				}, null);
				// Polls in 10 ms steps; if the target context never runs the posted delegate, this
				// loop never ends.
				while (!finished)
					norviNor.VOl.g(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}
	#pragma warning disable 1591
	
		public Tftpclient() : this(null, null) { }

		public Tftpclient(string rtk) : this(null, rtk) { }

		public Tftpclient(System.ComponentModel.IContainer container) : this (container, null) { }

		bool rtk_pass = false;
		/// <summary>
		/// Configures the engine with defaults matching the DefaultValue attributes, then validates
		/// the license.
		/// </summary>
		public Tftpclient(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			try {
				this.syncObj = new object();
				// The engine shares syncObj with this wrapper.
				this.obj = new norviNor.Vsi(this, this.syncObj);
				this.obj.SD("IPWorks");
				((norviNor.VOn) this.obj).l("8668");
				this.obj.Y("");
				this.obj.s(3);
				this.obj.F("");
				this.obj.v(5);
				this.obj.b("");
				this.obj.TH(60);
			} catch (norviNor.VOw) {}

			// An explicit runtime key is checked directly and skips LicenseManager.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type keeps other threads from seeing the swapped
				// context.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext prevCtx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Tftpclient), this);
					} catch (System.Exception) {
						// Do nothing
					} finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						// Restores the caller's context even if validation failed.
						System.ComponentModel.LicenseManager.CurrentContext = prevCtx;
					}
				}
			} else {
				// The license object is kept so MyDispose can release it.
				this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Tftpclient), this);
			}
		}

		[DefaultValue("IPWorks 2022 - www.componentvendor.example")]
		[ParenthesizePropertyName(true)]
		[Category("About")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.IPWorks.AboutTftpclientTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get {return "IPWorks 2022 [Build 8668]";}
			set {}
		}

		///
		///  A valid license key or run-time key to distribute the component at run time (derived automatically from the development license).
		///
		[Browsable(false)]
		[DefaultValue("")]
		[Category("TFTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns a cached key first; otherwise tries to derive one and caches the result.
			get {
				if ((object) rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int result = 0;
					rtk = norviNor.XTi.P(46, typeof(Tftpclient), ref result);
				} catch (System.Exception) {
					// Do nothing
				}
				return rtk == null ? "" : rtk;
			}
			// Empty or null values are ignored, so they never clear an existing key.
			set {
				if ((object) value != null && value.Length > 0)
					rtk = value;
				// this is to prevent it from being saved
				if (value == "-")
					rtk = null;
			}
		}

		#pragma warning restore 1591

		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		#pragma warning disable 1591

		/// <summary>
		/// Validates the runtime key once per instance; later calls return immediately.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				norviNor.XTi.v(46, typeof(Tftpclient), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license before the engine; both steps are skipped when already null.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (this.obj != null)
				this.obj.Dispose();
		}

		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		/// <summary>
		/// base.Dispose runs even if releasing internal resources throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				this.MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

#pragma warning restore 1591

	// Events
		public delegate void OnEndTransferHandler(object sender, TftpclientEndTransferEventArgs e);
		[Description("This event is fired when a file finishes downloading or uploading.")]
		public event OnEndTransferHandler OnEndTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				TftpclientEndTransferEventArgs e =  new TftpclientEndTransferEventArgs();
				e.Charset = this.obj.ue();
				e._Direction = direction;
				try {
					// Dispatches through the context only when it is set and differs from the
					// current one, so already being on it does not deadlock.
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					} else OnEndTransfer(this, e);
				} catch (Exception ex) {
					norviNor.VOw err = new norviNor.VOw(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(err);
					this.obj.uM(err);
				}
			}
		}
		public delegate void OnErrorHandler(object sender, TftpclientErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TftpclientErrorEventArgs e =  new TftpclientErrorEventArgs();
				e.Charset = this.obj.ue();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					norviNor.VOw err = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.uM(err);
				}
			}
		}
		public delegate void OnStartTransferHandler(object sender, TftpclientStartTransferEventArgs e);
		[Description("This event fires when a file starts downloading or uploading.")]
		public event OnStartTransferHandler OnStartTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				TftpclientStartTransferEventArgs e =  new TftpclientStartTransferEventArgs();
				e.Charset = this.obj.ue();
				e._Direction = direction;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					} else OnStartTransfer(this, e);
				} catch (Exception ex) {
					norviNor.VOw err = new norviNor.VOw(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(err);
					this.obj.uM(err);
				}
			}
		}
		public delegate void OnTransferHandler(object sender, TftpclientTransferEventArgs e);
		[Description("This event is fired during the file download or upload.")]
		public event OnTransferHandler OnTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				TftpclientTransferEventArgs e = new TftpclientTransferEventArgs();
				e.Charset = this.obj.ue();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text ;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					} else OnTransfer(this, e);
				} catch (Exception ex) {
					norviNor.VOw err = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(err);
					this.obj.uM(err);
				}
			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread, bypassing InvokeThrough; without handlers
		/// it does nothing.
		/// </summary>
		private void ReportEventError(norviNor.VOw ce) {
			if (this.OnError != null) {
				// Charset is left null on these arguments.
				TftpclientErrorEventArgs eErr = new TftpclientErrorEventArgs();
				eErr._ErrorCode = ce.P();
				eErr._Description = ce.h();
				this.OnError(this, eErr);
			}
		}

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get { return ((norviNor.VOn) this.obj).E(); }
			set { this.obj.pT(value); }
		}

		// Properties
		[DefaultValue(true)]
		[Browsable(true)]
		[Description("The current status of the component.")]
		[ReadOnly(true)]
		[Category("TFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					return this.obj.hh();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning restore 1591

		[DefaultValue("")]
		[Description("The file on the local host to transfer the data to/from.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return this.obj.O();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.Y(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning disable 1591

		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return this.obj.bx();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.Dn(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning restore 1591

		[DefaultValue(3)]
		[Description("The number of times to retry sending a failed packet before disconnecting.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int MaxRetransmits {
			get {
				try {
					return this.obj.R();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.s(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning disable 1591

		[DefaultValue("")]
		[Description("The file on the remote host.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteFile {
			get {
				try {
					return this.obj.k();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.F(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning restore 1591

		[DefaultValue(5)]
		[Description("Maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int RetransmitTimeout {
			get {
				try {
					return this.obj.j();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.v(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning disable 1591

		[DefaultValue(69)]
		[Description("The UDP port where the remote TFTP server is listening.")]
		[Category("TFTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int TFTPPort {
			get {
				try {
					return this.obj.x();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.g(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning restore 1591

		[DefaultValue("")]
		[Description("The address of the TFTP server to exchange files with.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string TFTPServer {
			get {
				try {
					return this.obj.Q();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.b(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}
		#pragma warning disable 1591

		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		[Category("TFTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					return this.obj.t();
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
			set {
				try {
					this.obj.TH(value);
				} catch (norviNor.VOw ex) {
					throw new IPWorksTftpclientException(ex);
				}
			}
		}

		// Methods

		///
		///  Sets or retrieves a configuration setting.
		///
		public string Config(string configurationString) {
			// These keys are answered locally and do not reach RTKCheck or the engine.
			if (configurationString == "NodeID") return norviNor.Xec.g();
			else if (configurationString == "BuildInfo") return "22.0.8668";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return norviNor.XTi.i(46, typeof(Tftpclient), rtk, "");

			// A UseFIPSCompliantAPI assignment, which needs an '=' after the first character,
			// passes the runtime key on first.
			if (configurationString != null
				&& configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)
				&& configurationString.IndexOf('=') > 0)
				norviNor.XTi.Y(rtk);
			// Every other setting is checked against the license before it reaches the engine.
			RTKCheck();
			try {
				return this.obj.TV(configurationString);
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}
		#pragma warning restore 1591

		///
		///  Processes events from the internal message queue.
		///
		///
		///  This method processes events from the internal message queue. Call this method if your application is busy for a long time and you need to process events (e.g. to allow a Cancel
		///  button to cancel the operation).
		///
		public void DoEvents() {
			RTKCheck();
			try {
				this.obj.Ug();
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}

		///
		///  Downloads a file from the TFTP server.
		///
		///
		///  This method is used to download a file from the remote TFTP server.
		///  
		///  <para> </para><para> First, <see cref="nsoftware.IPWorks.Tftpclient.RemoteFile"/>  needs to be set to the path and name of the file that is to be downloaded. The
		///  downloaded file is saved to the path that is set in <see cref="nsoftware.IPWorks.Tftpclient.LocalFile"/>. If <see cref="nsoftware.IPWorks.Tftpclient.LocalFile"/>  already exists,
		///  then <see cref="nsoftware.IPWorks.Tftpclient.RemoteFile"/>  will get appended onto the end of <see cref="nsoftware.IPWorks.Tftpclient.LocalFile"/>  to create the full name and
		///  location of the downloaded file. The <see cref="nsoftware.IPWorks.Tftpclient.TFTPServer"/>  field should be set to the address of the TFTP server.</para>
		///  
		///  <para> </para><para> During the download, <see cref="nsoftware.IPWorks.Tftpclient.OnStartTransfer"/>  will fire to indicate GetFile has successfully opened a connection to the remote
		///  host and is attempting to download the file. The <see cref="nsoftware.IPWorks.Tftpclient.OnTransfer"/>  event fires as the file downloads, and its BytesTransferred parameter reports
		///  how many bytes have been downloaded.</para>
		///  
		///  <para> </para><para> Once the download finishes, <see cref="nsoftware.IPWorks.Tftpclient.OnEndTransfer"/>  fires to indicate the completion of the method, and GetFile returns. An error will
		///  be thrown if the connection is terminated abnormally.</para>
		///  
		///  <para> </para><para> The GetFile method uses blocking communications, so control will return only after the entire file has been downloaded.</para>
		///  
		///  <para> </para><para> <b>Note: You may interrupt the long-winded action by calling the Interrupt method of this class. The GetFile method will return at the first
		///    opportunity.</b></para>
		///
		public void GetFile() {
			RTKCheck();
			try {
				this.obj.h();
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}

		///
		///  Interrupts the current method.
		///
		///
		///  By calling this method, a long-winded method like PutFile or GetFile will be interrupted at the first opportunity. This method is similar to Reset, but there is no guarantee that the
		///  object will be in a consistent or usable state afterwards.
		///
		public void Interrupt() {
			RTKCheck();
			try {
				this.obj.IL();
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}

		///
		///  Uploads a file to the TFTP server.
		///
		///
		///  This method is used to upload a file to the remote TFTP server.
		///  
		///  <para> </para><para> First, <see cref="nsoftware.IPWorks.Tftpclient.LocalFile"/>  needs to be set to the file that needs to be uploaded to the TFTP server. <see cref="nsoftware.IPWorks.Tftpclient.RemoteFile"/>  needs to
		///  be set to the filename of the uploaded file on the TFTP server. <see cref="nsoftware.IPWorks.Tftpclient.RemoteFile"/>  can be left blank if it is desired that <see cref="nsoftware.IPWorks.Tftpclient.RemoteFile"/>  should be the
		///  same as <see cref="nsoftware.IPWorks.Tftpclient.LocalFile"/>. The <see cref="nsoftware.IPWorks.Tftpclient.TFTPServer"/>  field should be set to the address of the TFTP server.</para>
		///  
		///  <para> </para><para> During the upload, <see cref="nsoftware.IPWorks.Tftpclient.OnStartTransfer"/>  will fire to indicate PutFile has successfully opened a connection to the remote host and is
		///  attempting to upload the file. The <see cref="nsoftware.IPWorks.Tftpclient.OnTransfer"/>  event fires as the file uploads, and its BytesTransferred parameter reports how many bytes
		///  have been uploaded.</para>
		///  
		///  <para> </para><para> Once the upload finishes, <see cref="nsoftware.IPWorks.Tftpclient.OnEndTransfer"/>  fires to indicate the completion of the method, and PutFile returns. An error will
		///  be thrown if the connection is terminated abnormally.</para>
		///
		public void PutFile() {
			RTKCheck();
			try {
				this.obj.E();
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}

		///
		///  Resets the component's state.
		///
		public void Reset() {
			RTKCheck();
			try {
				this.obj.JJ();
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}

		///
		///  Sets the stream to write to.
		///
		public void SetDownloadStream(Stream downloadStream) {
			RTKCheck();
			try {
				// The cast to the engine's stream type throws InvalidCastException unless the
				// object is also that type.
				this.obj.l((norviNor.Vhl) downloadStream);
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}

		///
		///  Sets the stream to read from.
		///
		public void SetUploadStream(Stream uploadStream) {
			RTKCheck();
			try {
				// Same cast rule as SetDownloadStream applies to the upload stream.
				this.obj.U((norviNor.Vhl) uploadStream);
			} catch (norviNor.VOw ex) {
				throw new IPWorksTftpclientException(ex);
			}
		}
	}
}
