using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Security;
using System.Windows.Forms;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <remarks>
	///   <para>The WebdavClient component implements the WebDAV protocol for remote access and update of files and directories.</para>
	/// </remarks>
	[System.ComponentModel.DefaultEvent("OnTLSShutdown")]
	[System.ComponentModel.LicenseProvider(typeof(WebdavclientExtraValues))] 
	public class Webdavclient : System.ComponentModel.Component, System.IDisposable, IWebdavclientEvents, IComponentEvents {
		static private object httpCtx;
		/// <summary>
		/// Always returns null.
		/// </summary>
		static private object GetHttpContextBase() {
		    return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the base lookup. Any exception counts as "no
		/// context", so the constructor's license path never fails here.
		/// </summary>
		static private object GetHttpContext() {
		    try {
		        return httpCtx ?? GetHttpContextBase();
		    } catch {
		        return null;
		    }
		}

		private PWebdavclient obj;
		/// <summary>
		/// Shared with the inner object at construction, and locked while an event is marshalled to
		/// InvokeThrough.
		/// </summary>
		private object syncObj;
		private static readonly object licenseManagerLock = new object();
		private String rtk;
		private bool rtk_pass = false;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch,
		/// and stays null otherwise. It is released in MyDispose.
		/// </summary>
		System.ComponentModel.License lob;
		private Control invoker;

        /// <summary>
		/// Creates a new Webdavclient object.
		/// </summary>
		public Webdavclient() : 
		  this(null, null) {
		}

		/// <summary>
		/// Creates a new Webdavclient object.
		/// </summary>
		/// <param name="rtk">Runtime license key.</param>
		public Webdavclient(string rtk) :
		  this(null, rtk) {

		}

		/// <summary>
		/// Creates a new Webdavclient object.
		/// </summary>
		/// <param name="container">IContainer to which this component will add itself.</param>
		public Webdavclient(System.ComponentModel.IContainer container) : 
		  this(container, null) {

		}

        /// <summary>
        /// Every other constructor chains here, passing null for any argument it lacks. The order
        /// is: join the container, activate licensing, build the inner object and apply defaults,
        /// then check the license.
        /// </summary>
        public Webdavclient(System.ComponentModel.IContainer container, String rtk) {
		  if (container != null) container.Add(this);
		  LicenseActivator.Activate();
		  // An SBException while building or configuring the inner object is ignored, and
		  // construction continues to the license check.
		  try {
		    syncObj = new object();
		    obj = new PWebdavclient(this, syncObj);
		    // These values match the [DefaultValue] attributes on the properties below (for
		    // example EncodeURL true, LockTimeout 1000000, MoveToRename true, both overwrite flags
		    // false). Because they match, the designer treats them as defaults and writes none of
		    // them into generated code. Keep the two in step when changing either.
		    obj.SetCurrentLocks("");
		    obj.SetEncodeURL(true);
		    obj.SetFIPSMode(false);
		    obj.SetLockTimeout(1000000);
		    obj.SetMoveToRename(true);
		    obj.SetOverwriteOnCopy(false);
		    obj.SetOverwriteOnMove(false);
		    obj.SetPassword("");
		    obj.SetResourceOwner("");
		    obj.SetUsername("");
		  } catch (SBException) {
		  }

		   // rtk_pass records that licensing is settled for this instance. While it is false,
		   // every public method validates once before doing any work. A natively linked runtime
		   // is marked as settled immediately.
		   if (SBRuntime.RuntimeLinkedNatively()) {
		       rtk_pass = true;
            } else {
                // An explicit key is stored and validated at once. If Validate throws,
                // construction fails and rtk_pass stays false.
                if (rtk != null) { 
                 this.rtk = rtk;
                 LicenseChecker.Validate(704, typeof(Webdavclient), rtk); rtk_pass = true;
                 LicenseActivator.Activate(rtk);
                } else {
				if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
					// Locking typeof(LicenseManager) keeps components constructed at the same time
					// from interleaving the swap and restore of the process-wide CurrentContext.
					lock (typeof(LicenseManager)) {
					// For multi-threaded environments:
					// Put a lock on the code in the try-block or create a copy of results of .CurrentContext in the try-block.
					LicenseContext curContext = LicenseManager.CurrentContext;
					try {
						// LicenseManager.CurrentContext is static. It is replaced only for this
						// one Validate call, and the saved context is put back in finally.
						LicenseManager.CurrentContext = new WebLicenseContext();
						// LockContext blocks other code from changing CurrentContext until
						// UnlockContext is called with the same key object, which is why both
						// calls use licenseManagerLock.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Webdavclient), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						// The context is restored only after unlocking, because setting
						// CurrentContext while the context is locked throws.
						LicenseManager.CurrentContext = curContext;
					}
					}
				} else {
						// LicenseManager.Validate throws LicenseException when no valid license is
						// found, which fails the constructor. The returned License is kept in lob
						// and disposed together with the component.
						lob = LicenseManager.Validate(typeof(Webdavclient), this);
				}
             }
          }
		}
		
		/// <summary>
		/// Releases the license object and the inner object. It is reached only through Dispose.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				// Cleared so that a repeated Dispose does not dispose the license a second time.
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}



		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[Category("WebDAVClient")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
		      // A non-empty key, whether passed in or derived earlier, is returned without asking
		      // LicenseChecker again.
		      if ((rtk!=null) && (rtk.Length>0)) return rtk;
		      try {
                int id = 0;
                // If deriving the key throws, rtk is left unchanged and the getter falls through
                // to return the current value or "".
                rtk = LicenseChecker.GetRuntimeKey(704, typeof(Webdavclient), ref id);
		      } catch (Exception) {}
		      if(!String.IsNullOrEmpty(rtk)) {
		        LicenseActivator.Activate(rtk);
		      }
		      // Never returns null, so the designer and callers always receive a string.
		      return rtk == null ? "" : rtk;
			}
			set { 
              // "-" is the reset value: it forgets the key and activates with an empty one. Null
              // or empty input is ignored, and the current key stays in place.
              if (value == "-") {
	              rtk = null;
                  LicenseActivator.Activate("");
              } else 
              if ((value != null) && (value.Length > 0)) {
                  rtk = value;
                  LicenseActivator.Activate(rtk);
              } 
          }
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing) {
			// base.Dispose runs in finally, so removal from the container and the Disposed event
			// still happen even if releasing the inner object throws.
			try { MyDispose(); } finally { base.Dispose(disposing); }
		}

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[Editor(typeof(AboutWebdavclientTypeEditor), typeof(UITypeEditor))]
		public string About {
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			// The setter accepts and discards any value, so the designer can assign the property
			// without error. The getter always returns the fixed text.
			set {}
		}

		/// <summary>
		/// This event is fired for all SBB components to report their actions to the main component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Information about connection and request errors.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired for information and error messages during the course of the control's operation.</para>
		/// </remarks>
		[Description("Information about connection and request errors.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired when an external signing operation must be performed by the application code, directly or indirectly.</para>
		/// </remarks>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <summary>
		/// Passes the next directory listing entry to the application.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired once per each entry in the directory subject to the ListDir call.</para>
		/// </remarks>
		[Description("Passes the next directory listing entry to the application.")]
		public event OnListEntryHandler OnListEntry;

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		/// <remarks>
		///   <para>The event is fired when the component needs to report certain internal events. Ignore the event unless you have been specifically requested to use it.</para>
		///   <para>The <i>EventID</i> parameter depends on the component and specifies the internal event that caused the event to be fired. The <i>EventParam</i> parameter contains the event details, if available.</para>
		/// </remarks>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Reports a protocol error.
		/// </summary>
		/// <remarks>
		///   <para>Indicates that an error occurred while processing a request. The <i>URL</i>, <i>Status</i>, <i>Error</i> and <i>Description</i> parameters describe the failed request.</para>
		/// </remarks>
		[Description("Reports a protocol error.")]
		public event OnOperationErrorHandler OnOperationError;

		/// <summary>
		/// Fires periodically during the data transfer.
		/// </summary>
		/// <remarks>
		///   <para>The event fires repeatedly during data transfer. The application may use this information to implement custom progress metering or visual feedback. The application may cancel the current operation from within this event.</para>
		/// </remarks>
		[Description("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress;

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		/// <remarks>
		///   <para>During a TLS handshake a remote party may request a client certificate from the client; this event is fired to request one from the application.</para>
		///   <para><i>CANames</i> contains a list of CA names that are acceptable to the server for authentication purposes.</para>
		/// </remarks>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		/// <remarks>
		///   <para>During a TLS handshake the component receives the certificate of the other party. This event is fired to allow the inspection and validation of the other party's certificate. After checking the certificate, set the <i>Accept</i> parameter accordingly.</para>
		/// </remarks>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired when a TLS handshake with the <i>Host</i> server successfully completes and a secure connection is established. The <i>Version</i> and <i>CipherSuite</i> parameters describe the parameters of the new secure connection. The application can set <i>Abort</i> to true to close the connection if the connection parameters are found unsatisfactory.</para>
		/// </remarks>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired upon a new TLS handshake initiation, immediately before a handshake commences. This event can be used to prepare the certificate store for the handshake. The <i>Abort</i> parameter controls whether the handshake will proceed or not.</para>
		/// </remarks>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		/// <summary>
		/// Notifies the application about the PSK key exchange.
		/// </summary>
		/// <remarks>
		///   <para>The event is fired when the server asks for credentials to be used with a PSK Key Exchange system.</para>
		///   <para>The <i>Hint</i> parameter passes the identity hint received from the server to the application. The <i>Host</i> parameter indicates which server is being connected to.</para>
		/// </remarks>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;

		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired when a TLS close alert is received from the server and the TLS connection successfully finishes its graceful shutdown.</para>
		/// </remarks>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			// Null means handlers run on whichever thread raises them. Marshalling happens only
			// when the control reports InvokeRequired.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: SupercoreIntercept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// With no subscriber, the event arguments are never built and the call returns at
			// once.
			if (OnSupercoreIntercept != null) {
				WebdavclientSupercoreInterceptEventArgs e = new WebdavclientSupercoreInterceptEventArgs();
				e.Charset = obj.GetChars();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// InvokeRequired is true only when the caller is not on the control's thread.
					// On that thread, or when InvokeThrough is null, the handler is called
					// directly.
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							// The handler runs on the thread that owns InvokeThrough. BeginInvoke
							// returns at once, and this thread polls the result every 10 ms inside
							// the lock on syncObj. This means the fire method does not return
							// until the handler has finished and its changes to e can be read
							// back.
							IAsyncResult phWave = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							// EndInvoke rethrows any exception the handler raised on the control's
							// thread, so that exception lands in the catch below just as it would
							// from a direct call.
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					// An exception from a handler is not passed back to the caller. It is wrapped
					// with code -1 and a message that names the event. It is then reported through
					// OnError if that event has a subscriber, and finally handed to the inner
					// object through SetError.
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is raised here directly on the current thread, not through
					// InvokeThrough.
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: Error.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				WebdavclientErrorEventArgs e = new WebdavclientErrorEventArgs();
				e.Charset = obj.GetChars();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnError, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnError(this, e);
				} catch (Exception ex) {
					// This is the only fire method whose catch does not raise OnError, because the
					// handler that failed is OnError itself. The exception goes only to SetError.
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: ExternalSign.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				WebdavclientExternalSignEventArgs e = new WebdavclientExternalSignEventArgs();
				e.Charset = obj.GetChars();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// signedData is a one-element in/out slot: element 0 seeds the event argument and
				// later receives the handler's value. It must have at least one element, or
				// indexing it throws.
				e._SignedData = signedData[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnExternalSign(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
				// This is written back even when the handler threw, so whatever the handler set
				// before failing is still returned. With no subscriber, element 0 keeps its
				// incoming value.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: ListEntry.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListEntry(string filename) {
			if (OnListEntry != null) {
				WebdavclientListEntryEventArgs e = new WebdavclientListEntryEventArgs();
				e.Charset = obj.GetChars();
				e._Filename = filename;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnListEntry, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnListEntry(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: Notification.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				WebdavclientNotificationEventArgs e = new WebdavclientNotificationEventArgs();
				e.Charset = obj.GetChars();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnNotification, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnNotification(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: OperationError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOperationError(string URL, string status, string error, string description) {
			if (OnOperationError != null) {
				WebdavclientOperationErrorEventArgs e = new WebdavclientOperationErrorEventArgs();
				e.Charset = obj.GetChars();
				e._URL = URL;
				e._Status = status;
				e._Error = error;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnOperationError, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnOperationError(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the OperationError event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: Progress.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null) {
				WebdavclientProgressEventArgs e = new WebdavclientProgressEventArgs();
				e.Charset = obj.GetChars();
				e._Total = total;
				e._Current = current;
				// Seeded from the caller's value, so a handler that leaves Cancel alone passes it
				// back unchanged.
				e._Cancel = cancel[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnProgress, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnProgress(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
				// The caller sees the handler's Cancel through cancel[0]. This also happens after
				// a handler exception; with no subscriber, the incoming value stays.
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: TLSCertNeeded.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				WebdavclientTLSCertNeededEventArgs e = new WebdavclientTLSCertNeededEventArgs();
				e.Charset = obj.GetChars();
				e._Host = host;
				e._CANames = CANames;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnTLSCertNeeded, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnTLSCertNeeded(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: TLSCertValidate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				WebdavclientTLSCertValidateEventArgs e = new WebdavclientTLSCertValidateEventArgs();
				e.Charset = obj.GetChars();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				// Seeded from accept[0], so a handler that does not set Accept returns the
				// caller's initial decision unchanged.
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnTLSCertValidate(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
				// The handler's Accept flows back to the caller through accept[0], even if the
				// handler threw after setting it.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: TLSEstablished.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				WebdavclientTLSEstablishedEventArgs e = new WebdavclientTLSEstablishedEventArgs();
				e.Charset = obj.GetChars();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				// Abort starts from the caller's value; a handler only needs to set it to change
				// the outcome.
				e._Abort = abort[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnTLSEstablished(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
				// The handler's Abort is copied back through abort[0]. With no subscriber, the
				// array is left as passed in.
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: TLSHandshake.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				WebdavclientTLSHandshakeEventArgs e = new WebdavclientTLSHandshakeEventArgs();
				e.Charset = obj.GetChars();
				e._Host = host;
				// Seeded from abort[0], as in FireTLSEstablished.
				e._Abort = abort[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnTLSHandshake(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
				// The handler's Abort reaches the caller through abort[0], including when the
				// handler threw.
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: TLSPSK.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint) {
			if (OnTLSPSK != null) {
				WebdavclientTLSPSKEventArgs e = new WebdavclientTLSPSKEventArgs();
				e.Charset = obj.GetChars();
				e._Host = host;
				e._Hint = hint;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnTLSPSK, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnTLSPSK(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// This internal method allows access to SBB event related to the component: TLSShutdown.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				WebdavclientTLSShutdownEventArgs e = new WebdavclientTLSShutdownEventArgs();
				e.Charset = obj.GetChars();
				e._Host = host;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult phWave = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e });
							while (!phWave.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(phWave);
						}
					}
					else
						OnTLSShutdown(this, e);
				} catch (Exception ex) {
					SBException exception = new SBException(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null) {
						WebdavclientErrorEventArgs err = new WebdavclientErrorEventArgs();
						err._ErrorCode = exception.GetErrorCode();
						err._Description = exception.GetErrorMessage();
						OnError(this, err);
					}
					obj.SetError(exception);
				}
			}
		}

		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		/// <remarks>
		///   <para>The property contains a collection of Certificate items that make up a particular certificate chain. Certificate chains are ordered starting with leaf certificates and ending with a root certificate.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("WebDAVClient")]
		[Description("The TLS client certificate chain.")]
		public CertificateList ClientChain {
			get {
				// The certificate and CRL/OCSP list properties wrap failures in
				// SecureBlackboxException, while the other members use
				// SecureBlackboxWebdavclientException. A caller catching only one of these types
				// misses the other.
				try {
					Certificates value = ((PSocket)obj).GetClientChain();
					// Each read wraps the inner collection in a new CertificateList, and null
					// stays null.
					return value != null ? new CertificateList(value, false, 0) : null;
				}
				catch (SBException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					// Null is passed through as null. Otherwise the list's underlying Certificates
					// object is handed to the inner object, not the wrapper.
					obj.SetClientChain(value != null ? (Certificates)value.GetUnderlyingObject() : null);
				}
				catch (SBException e) { throw new SecureBlackboxException(e); } 
			}
		}

		/// <summary>
		/// Returns the details of the underlying network connection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebDAVClient")]
		[Description("Returns the details of the underlying network connection.")]
		[ReadOnly(true)]
		public ConnectionInfo ConnectionInfo {
			get {
				try {
					ConnectionSettings value = obj.GetConnectionInfo();
					return value != null ? new ConnectionInfo(value) : null;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Prevents ConnectionInfo from being serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			// The designer looks up ShouldSerialize<Name> by convention. Returning false keeps
			// this object-valued property out of generated code, and the same holds for the other
			// ShouldSerialize methods below.
			return false;
		}

		/// <summary>
		/// Populates the details of a list entry.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebDAVClient")]
		[Description("Populates the details of a list entry.")]
		[ReadOnly(true)]
		public WebDAVListEntry CurrentListEntry {
			get {
				try {
					WebDAVListEntries value = obj.GetCurrentListEntry();
					return value != null ? new WebDAVListEntry(value) : null;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Prevents CurrentListEntry from being serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCurrentListEntry() {
			return false;
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					ExternalCryptoSettings value = obj.GetExternalCrypto();
					return value != null ? new ExternalCrypto(value) : null;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Prevents ExternalCrypto from being serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		/// <remarks>
		///   <para>This is a list of certificates that the component should take into account during chain building. <b>KnownCertificates</b> may contain intermediate or root CA certificates, or both. If CRLs or OCSP responses are available for these certificates, they should be passed in the respective KnownCRLs and KnownOCSPs properties.</para>
		/// </remarks>
		[Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		public CertificateList KnownCertificates {
			get {
				try {
					Certificates value = obj.GetKnownCertificates();
					return value != null ? new CertificateList(value, false, 0) : null;
				}
				catch (SBException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.SetKnownCertificates(value != null ? (Certificates)value.GetUnderlyingObject() : null);
				}
				catch (SBException e) { throw new SecureBlackboxException(e); } 
			}
		}

		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		/// <remarks>
		///   <para>Additional CRLs for chain validation. The property contains a collection of Crl items.</para>
		/// </remarks>
		[Category("WebDAVClient")]
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CRLList KnownCRLs {
			get {
				try {
					CRLs value = ((PSocket)obj).GetKnownCRLs();
					return value != null ? new CRLList(value, false, 0) : null;
				}
				catch (SBException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.SetKnownCRLs(value != null ? (CRLs)value.GetUnderlyingObject() : null);
				}
				catch (SBException e) { throw new SecureBlackboxException(e); } 
			}
		}

		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		/// <remarks>
		///   <para>Additional OCSP responses for chain validation. The property contains a collection of OCSPResponse items.</para>
		/// </remarks>
		[Browsable(false)]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					OCSPResponses value = ((PSocket)obj).GetKnownOCSPs();
					return value != null ? new OCSPResponseList(value, false, 0) : null;
				}
				catch (SBException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.SetKnownOCSPs(value != null ? (OCSPResponses)value.GetUnderlyingObject() : null);
				}
				catch (SBException e) { throw new SecureBlackboxException(e); } 
			}
		}

		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[ReadOnly(true)]
		[Description("The proxy server settings.")]
		[Category("WebDAVClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy {
			get {
				try {
					ProxyConfig value = obj.GetProxy();
					return value != null ? new ProxySettings(value) : null;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Prevents Proxy from being serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		/// <remarks>
		///   <para>The property contains a collection of Certificate items that make up a particular certificate chain. Certificate chains are ordered starting with leaf certificates and ending with a root certificate.</para>
		/// </remarks>
		[Browsable(false)]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		public CertificateList ServerChain {
			get {
				try {
					Certificates value = obj.GetServerChain();
					// Read-only: there is no setter, because the chain comes from the server
					// during the handshake.
					return value != null ? new CertificateList(value, true, 0) : null;
				}
				catch (SBException e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		/// <remarks>
		///   <para>The client component uses SocketSettings to connect to the target.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					SocketConfig value = ((PSocket)obj).GetSocketSettings();
					return value != null ? new SocketSettings(value) : null;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Prevents SocketSettings from being serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		/// <remarks>
		///   <para>TLSSettings contains advanced TLS parameters.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					TLSStatus value = ((PSocket)obj).GetTLSSettings();
					return value != null ? new TLSSettings(value) : null;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Prevents TLSSettings from being serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		/// <remarks>
		///   <para>This is a list of certificates considered trusted when building and validating a certificate chain. Normally you would store the root/intermediate certificates of your certification authority and the certificates you consider trusted in the TrustedCertificates list. </para>
		/// </remarks>
		[Description("A list of trusted certificates for chain validation.")]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList TrustedCertificates {
			get {
				try {
					Certificates value = obj.GetTrustedCertificates();
					return value != null ? new CertificateList(value, false, 0) : null;
				}
				catch (SBException e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.SetTrustedCertificates(value != null ? (Certificates)value.GetUnderlyingObject() : null);
				}
				catch (SBException e) { throw new SecureBlackboxException(e); } 
			}
		}

		/// <summary>
		/// The base URL.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("WebDAVClient")]
		[Description("The base URL.")]
		public string BaseURL {
			get {
				try {
					return obj.GetBaseURL();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// Indicates whether the connection is active.
		/// </summary>
		[DefaultValue(false)]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("Indicates whether the connection is active.")]
		public bool Connected {
			get {
				try {
					return obj.GetConnected();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		/// <summary>
		/// The list of current object locks.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("The list of current object locks.")]
		public string CurrentLocks {
			get {
				try {
					return obj.GetCurrentLocks();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetCurrentLocks(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Enables or disables URL encoding.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables or disables URL encoding.")]
		public bool EncodeURL {
			get {
				try {
					return obj.GetEncodeURL();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetEncodeURL(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Reserved.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
					return obj.GetFIPSMode();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetFIPSMode(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Specifies the depth of the current lock.
		/// </summary>
		[DefaultValue(WebdavclientLockDepths.cwddZero)]
		[Category("WebDAVClient")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Specifies the depth of the current lock.")]
		public WebdavclientLockDepths LockDepth {
			get {
				try {
					// The inner int is cast straight to the enum. A value with no named member
					// still comes through as an unnamed enum value instead of raising an error.
					return (WebdavclientLockDepths) obj.GetLockDepth();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Specifies the scope of the current lock.
		/// </summary>
		[DefaultValue(WebdavclientLockScopes.cwlsExclusive)]
		[Category("WebDAVClient")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the scope of the current lock.")]
		public WebdavclientLockScopes LockScope {
			get {
				try {
					// Same direct int-to-enum cast as LockDepth.
					return (WebdavclientLockScopes) obj.GetLockScope();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Specifies the timeout of the current lock.
		/// </summary>
		[DefaultValue(1000000)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Specifies the timeout of the current lock.")]
		public int LockTimeout {
			get {
				try {
					return obj.GetLockTimeout();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetLockTimeout(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Enables move-to-rename operation handling mode.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables move-to-rename operation handling mode.")]
		public bool MoveToRename {
			get {
				try {
					return obj.GetMoveToRename();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetMoveToRename(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Enables overwriting on copy.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables overwriting on copy.")]
		public bool OverwriteOnCopy {
			get {
				try {
					return obj.GetOverwriteOnCopy();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetOverwriteOnCopy(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Enables overwriting on move.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables overwriting on move.")]
		public bool OverwriteOnMove {
			get {
				try {
					return obj.GetOverwriteOnMove();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetOverwriteOnMove(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// A password to authenticate to the server.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("A password to authenticate to the server.")]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// Indicates the resource owner.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Indicates the resource owner.")]
		public string ResourceOwner {
			get {
				try {
					return obj.GetResourceOwner();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetResourceOwner(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// A username to authenticate to the server.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("A username to authenticate to the server.")]
		public string Username {
			get {
				try {
					return obj.GetUsername();
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.SetUsername(value);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}

		#endregion Public Properties

		#region Public Methods

		public string Config(string configurationString) {   
			// Deferred license check for instances created without a key. Once it succeeds it is
			// not repeated. If it throws, rtk_pass stays false and the next call checks again.
			if (!rtk_pass) {
				LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered by the licensing runtime and never reaches the inner object.
			// Any other string is forwarded to the inner Config.
			if (configurationString == "NodeID") {
				return NLicensing.RuntimeLicense.getNodeID();
			} else {
                try {
                return obj.Config(configurationString);
				} catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 
		    } 
		}

		/// <summary>
		/// Establishes a connection to a WebDAV server.
		/// </summary>
		/// <param name="URL">Target URL.</param>
		/// <remarks>
		///   <para>The server's address is provided in the <i>URL</i> parameter. The URL must be an absolute root URL (a connection base without a file or path; the base can contain a port number). In addition, URL can contain a username and password that will override the current values of the <b>Username</b> and <b>Password</b> properties.</para>
		/// </remarks>
			public void Connect(string URL) {
				// Same deferred check as in Config, and every public method below starts with it.
				// A validation failure throws before anything is sent to the server.
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					// Any SBException from the inner call is rethrown as
					// SecureBlackboxWebdavclientException, as in all the operations below.
					obj.Connect(URL);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Performs a COPY operation.
		/// </summary>
		/// <param name="sourceURL">Source URL to copy.</param>
		/// <param name="destURL">Destination URL to copy to.</param>
		/// <remarks>
		///   <para>Performs a copy operation on a resource that exists on the server.</para>
		/// </remarks>
			public void Copy(string sourceURL, string destURL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.Copy(sourceURL, destURL);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Issues a custom HTTP request.
		/// </summary>
		/// <param name="URL">Request target.</param>
		/// <param name="method">Method used in the request.</param>
		/// <param name="properties">Properties attached to the request.</param>
		/// <remarks>
		///   <para>This method issues a DAV method on the specified URL using given method and properties.</para>
		/// </remarks>
		public string CustomRequest(string URL, string method, string properties) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.CustomRequest(URL, method, properties);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		/// <summary>
		/// Deletes a directory.
		/// </summary>
		/// <param name="URL">Full URL of the directory to delete.</param>
		/// <remarks>
		///   <para>Removes the directory specified by <i>URL</i>.</para>
		/// </remarks>
			public void DeleteDir(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.DeleteDir(URL);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Deletes a file from a remote server.
		/// </summary>
		/// <param name="URL">Full URL to the file.</param>
		/// <remarks>
		///   <para>Removes the file specified in the <i>URL</i> parameter.</para>
		/// </remarks>
			public void DeleteFile(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.DeleteFile(URL);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Checks for the existence of a directory.
		/// </summary>
		/// <param name="URL">Absolute URL of the directory to check.</param>
		/// <remarks>
		///   <para>Checks whether a directory exists on the remote server. The method will return true if the directory specified in the <i>URL</i> parameter exists.</para>
		/// </remarks>
			public bool DirExists(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.DirExists(URL);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Closes the connection to the server.
		/// </summary>
			public void Disconnect() {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.Disconnect();
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Performs a custom action.
		/// </summary>
		/// <param name="actionID">Action ID to execute.</param>
		/// <param name="actionParams">Action parameters.</param>
		/// <remarks>
		///   <para>The method can be used to perform an action with the given ActionID and parameters. The action may return some data in case of success, in which case the data is contained in the returned string.</para>
		/// </remarks>
		public string DoAction(string actionID, string actionParams) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.DoAction(actionID, actionParams);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		/// <summary>
		/// Downloads a file from the remote server.
		/// </summary>
		/// <param name="remoteFile">Remote file to download.</param>
		/// <param name="localFile">Destination file.</param>
		/// <remarks>
		///   <para>Downloads a file specified by the <i>remoteFile</i> URL to the local disk. The local file will be created if it does not exist and overwritten otherwise.</para>
		/// </remarks>
			public void DownloadFile(string remoteFile, string localFile) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.DownloadFile(remoteFile, localFile);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Downloads a remote file into a .NET stream.
		/// </summary>
		/// <param name="remoteFile">Remote file to download.</param>
		/// <param name="localStream">Destination stream.</param>
		/// <remarks>
		///   <para>Downloads a remote file and writes its contents into the specified .NET stream.</para>
		/// </remarks>
			public void DownloadStream(string remoteFile, System.IO.Stream localStream) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.DownloadStream(remoteFile, localStream);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Checks for the existence of a file.
		/// </summary>
		/// <param name="URL">The remote file URL to check.</param>
		/// <remarks>
		///   <para>Checks whether a file exists on the remote server. The method will return true if the file specified in the <i>URL</i> parameter exists.</para>
		/// </remarks>
			public bool FileExists(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.FileExists(URL);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Gets file size.
		/// </summary>
		/// <param name="URL">URL of the target file.</param>
		/// <remarks>
		///   <para>The method returns file size of URL.</para>
		/// </remarks>
			public long GetFileSize(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.GetFileSize(URL);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Lists the contents of a directory.
		/// </summary>
		/// <param name="URL">The directory URL to list.</param>
		/// <param name="includeFiles">Include files in the listing.</param>
		/// <param name="includeDirectories">Include directories in the listing.</param>
		/// <remarks>
		///   <para>The method queries the specified URL.</para>
		///   <para>Set the <i>includeFiles</i> and <i>includeDirectories</i> arguments to <b>True</b> and <b>False</b> accordingly to specify the exact items that you are interested in. The list of entries is provided via the <b>OnListEntry</b> event and may be enumerated via the <b>CurrentListEntry</b> property.</para>
		/// </remarks>
			public string ListDir(string URL, bool includeFiles, bool includeDirectories) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.ListDir(URL, includeFiles, includeDirectories);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		/// <summary>
		/// Lists the contents of a directory.
		/// </summary>
		/// <param name="URL">The directory URL to list.</param>
		/// <param name="includeFiles">Include files in the listing.</param>
		/// <param name="includeDirectories">Include directories in the listing.</param>
		/// <remarks>
		///   <para>The method queries the specified URI in a recursive manner. The list of entries is provided via the <b>OnListEntry</b> event and may be enumerated via the <b>CurrentListEntry</b> property.</para>
		///   <para>Set the <i>includeFiles</i> and <i>includeDirectories</i> parameters to true or false accordingly to specify the exact items that you are interested in.</para>
		/// </remarks>
			public string ListDirRecursive(string URL, bool includeFiles, bool includeDirectories) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.ListDirRecursive(URL, includeFiles, includeDirectories);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		/// <summary>
		/// Locks a resource.
		/// </summary>
		/// <param name="URL">The URL of the resource to lock</param>
		/// <remarks>
		///   <para>The method locks down a resource so that other users or processes cannot modify the file until your application unlocks it. Locking is a critical component of web authoring, since it allows an author to guarantee that their modifications to a web resource won't be overwritten. Once a resource is under lock, other users may still view the resource, but will not be allowed to change it.</para>
		///   <para>The method returns the lock ID of the newly created lock.</para>
		/// </remarks>
		public string Lock(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					return obj.Lock(URL);
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		/// <summary>
		/// Creates a directory.
		/// </summary>
		/// <param name="URL">The full URL of the directory to create.</param>
		/// <remarks>
		///   <para>Use the method to create a directory specified by <i>URL</i>. For example, to create a new directory "newDir" inside a directory "baseDir", on the "site.example" server, use a URL string like so: "https://site.example/baseDir/newDir".</para>
		/// </remarks>
			public void MakeDir(string URL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.MakeDir(URL);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Performs a MOVE operation.
		/// </summary>
		/// <param name="sourceURL">Source URL to move.</param>
		/// <param name="destURL">Destination URL to move to.</param>
		/// <remarks>
		///   <para>Performs a move operation on a resource that resides on the server.</para>
		/// </remarks>
			public void MoveFile(string sourceURL, string destURL) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.MoveFile(sourceURL, destURL);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Refreshes a lock.
		/// </summary>
		/// <param name="URL">URL of the resource to relock.</param>
		/// <param name="lockStr">Lock string.</param>
		/// <remarks>
		///   <para>Call the method to refresh an existing lock.</para>
		/// </remarks>
			public void RefreshLock(string URL, string lockStr) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					// lockStr is the string Lock returned for this resource; Unlock takes the same
					// value.
					obj.RefreshLock(URL, lockStr);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Renames a resource.
		/// </summary>
		/// <param name="sourceURL">URL of the resource to rename.</param>
		/// <param name="newName">New name.</param>
		/// <remarks>
		///   <para>The method renames a resource.</para>
		/// </remarks>
			public void Rename(string sourceURL, string newName) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.Rename(sourceURL, newName);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Unlocks a resource.
		/// </summary>
		/// <param name="URL">The URL of the resource to unlock.</param>
		/// <param name="lockStr">The lock string.</param>
		/// <remarks>
		///   <para>Unlocks a resource that has been previously locked.</para>
		///   <para>Call this method with the lock ID returned from a prior call to Lock in its <i>lockStr</i> argument. If the lock is successfully removed, the method returns and no error code is returned; otherwise, an exception with a corresponding error code is thrown.</para>
		/// </remarks>
			public void Unlock(string URL, string lockStr) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.Unlock(URL, lockStr);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Uploads a file to the remote server.
		/// </summary>
		/// <param name="localFile">Local file to upload.</param>
		/// <param name="remoteFile">Remote file URL to upload to.</param>
		/// <remarks>
		///   <para>Uploads a file to a remote server.</para>
		/// </remarks>
			public void UploadFile(string localFile, string remoteFile) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.UploadFile(localFile, remoteFile);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}
		/// <summary>
		/// Uploads a file to the remote server from a .NET stream.
		/// </summary>
		/// <param name="localStream">The local stream to read data from.</param>
		/// <param name="remoteFile">The remote file to upload to.</param>
		/// <remarks>
		///   <para>The method uploads the data from the specified .NET stream to the remote server.</para>
		/// </remarks>
			public void UploadStream(System.IO.Stream localStream, string remoteFile) {
				if (!rtk_pass) {
				    LicenseChecker.Validate(704, typeof(Webdavclient), rtk);
				    rtk_pass = true;
				}
		    		try {
					obj.UploadStream(localStream, remoteFile);
					return;
				}
				catch (SBException e) { throw new SecureBlackboxWebdavclientException(e); } 

			}

		#endregion


		#region Event Argument Classes	
		/// <summary>
		/// This event is fired for all SBB components to report their actions to the main component.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, WebdavclientSupercoreInterceptEventArgs e);

		/// <summary>
		/// Information about connection and request errors.
		/// </summary>
		public delegate void OnErrorHandler(object sender, WebdavclientErrorEventArgs e);

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, WebdavclientExternalSignEventArgs e);

		/// <summary>
		/// Passes the next directory listing entry to the application.
		/// </summary>
		public delegate void OnListEntryHandler(object sender, WebdavclientListEntryEventArgs e);

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		public delegate void OnNotificationHandler(object sender, WebdavclientNotificationEventArgs e);

		/// <summary>
		/// Reports a protocol error.
		/// </summary>
		public delegate void OnOperationErrorHandler(object sender, WebdavclientOperationErrorEventArgs e);

		/// <summary>
		/// Fires periodically during the data transfer.
		/// </summary>
		public delegate void OnProgressHandler(object sender, WebdavclientProgressEventArgs e);

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		public delegate void OnTLSCertNeededHandler(object sender, WebdavclientTLSCertNeededEventArgs e);

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, WebdavclientTLSCertValidateEventArgs e);

		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		public delegate void OnTLSEstablishedHandler(object sender, WebdavclientTLSEstablishedEventArgs e);

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		public delegate void OnTLSHandshakeHandler(object sender, WebdavclientTLSHandshakeEventArgs e);

		/// <summary>
		/// Notifies the application about the PSK key exchange.
		/// </summary>
		public delegate void OnTLSPSKHandler(object sender, WebdavclientTLSPSKEventArgs e);

		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		public delegate void OnTLSShutdownHandler(object sender, WebdavclientTLSShutdownEventArgs e);

		#endregion
	}
}
