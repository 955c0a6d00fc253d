/*
 * Wraps an FtpClient.SmtpMailer2 engine in a Component, so the engine's settings appear as
 * designer properties, its callbacks as .NET events and its operations as cancellable async
 * methods. The constructor creates a lock object, builds the engine around that lock and this
 * component, and seeds a set of engine settings. It then takes one of four licensing branches: it
 * marks the runtime check as passed, checks a supplied key, or validates through LicenseManager.
 * Each async method calls RTKCheck, takes its own one-slot SemaphoreSlim unless the component is
 * disposed, passes its token to the engine and awaits one engine call. It turns engine exceptions
 * into the component's own exception type but lets a TaskCanceledException escape unchanged. The
 * public Fire methods build event arguments, can post handlers to the SynchronizationContext set
 * in InvokeThrough, and send handler failures to OnError and back to the engine.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading.Tasks;
using FtpClient;

namespace nsoftware.@async.GardeLia {
    /// <include file='Smtp_javadoc.xml' path='docs/class[@name="Smtp"]/*'/> 
    [DefaultEvent("OnTransfer")]
    [LicenseProvider(typeof(SmtpExtraValues))]
    public class Smtp : System.ComponentModel.Component , FtpClient.IDirExpandEvents , FtpClient.ISslEvents {
        /// <summary>
        /// Static, so every instance passes the same object to LicenseManager.LockContext and
        /// UnlockContext. UnlockContext only releases a lock taken with the identical object, so
        /// both calls in the constructor must keep using this field.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        #region Base methods

        /// <summary>
        /// Nothing in this class assigns httpCtx, so it stays null and GetHttpContext falls through
        /// to GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Returns httpCtx when it is set, otherwise the value from GetHttpContextBase. Any
        /// exception from either is swallowed and becomes null. A null result makes the constructor
        /// skip its runtime-context licensing branch.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ??
                       GetHttpContextBase();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Returns null unconditionally. While httpCtx is unset, GetHttpContext therefore also
        /// yields null.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }
        #endregion Base methods

        /// <summary>
        /// Walks the exception and its InnerException chain and rethrows the first
        /// TaskCanceledException it finds, so a cancelled call surfaces as a cancellation instead
        /// of being wrapped. If none is found it returns, and the caller wraps the original
        /// exception. Example: an EngineException whose InnerException is a TaskCanceledException
        /// makes this method throw that inner exception. Only TaskCanceledException and its
        /// subclasses match; a plain OperationCanceledException in the chain is still wrapped by
        /// the caller.
        /// </summary>
        private void CheckCancelException(Exception e) {
            for (; e != null; e = e.InnerException) {
                if (e is System.Threading.Tasks.TaskCanceledException)
                    throw e;
            }
        }
        #region Constructors
      /// <summary>
      /// Chains to the two-argument constructor with no container and no runtime key. Unless the
      /// static ILicenseGate.T() call returns true, licensing then goes through one of the
      /// LicenseManager branches.
      /// </summary>
      public Smtp() : this(null,null) {
      }
      /// <summary>
      /// Any non-null key, even an empty string, sends construction down the RTKCheck branch,
      /// unless ILicenseGate.T() returns true first.
      /// </summary>
      public Smtp(string rtk) : this(null,rtk) {
      }
      /// <summary>
      /// Registers with the designer container but supplies no runtime key, so licensing uses the
      /// LicenseManager branches.
      /// </summary>
      public Smtp(System.ComponentModel.IContainer container) : this(container,null) {
      }
      /// <summary>
      /// The container registration and the engine setup both run before licensing. A licensing
      /// exception therefore leaves the constructor after this instance is already in the container
      /// and its engine has been created and seeded.
      /// </summary>
      public Smtp(System.ComponentModel.IContainer container, string rtk)  {

        // required for Visual Designer support
        if (container != null)
          container.Add(this);

        // Any EngineException thrown while the engine is built or seeded is caught and dropped, so
        // construction carries on to licensing. Seeding calls after the one that failed are not
        // applied.
        try {
          // Created first because the engine takes it as a constructor argument. InvokeEvent later
          // locks on the same object.
          this.syncObj = new object();
          // The engine receives this component and the shared lock object; every property and
          // method below works through this single engine instance.
          this.obj = new FtpClient.SmtpMailer2(this, this.syncObj);
        this.obj.n("GardeLia");
        ((FtpClient.ILicenseGate)this.obj).T("8648");
        // HandleReplyCode is the call the AuthMechanism setter makes, so this seeds that setting
        // with the integer 0.
        this.obj.HandleReplyCode(0);
        this.obj.SetBccHeader("");
        this.obj.SetCcHeader("");
        // SetReturnReceiptTo backs the DeliveryNotificationTo property, which starts out empty
        // here.
        this.obj.SetReturnReceiptTo("");
        this.obj.SetFromAddress("");
        this.obj.SetImportance(0);
        // Connect with a string is the call the MailServer setter makes, so this sets the server
        // to an empty string, matching MailServer's declared default.
        this.obj.Connect("");
        this.obj.SetMessageText("");
        this.obj.SetPriority(0);
        // SetDispositionNotificationTo backs the ReadReceiptTo property, seeded empty here.
        this.obj.SetDispositionNotificationTo("");
        this.obj.SetReplyTo("");
        this.obj.SetReturnPath("");
        this.obj.SetToHeader("");
        this.obj.SetSensitivity(0);
        // js is the call the SSLProvider setter makes; this passes 0 to it.
        this.obj.js(0);
        // sh is the call the SSLStartMode setter makes; this passes 0 to it.
        this.obj.sh(0);
        this.obj.SetSubject("");
        // U is the call the Timeout setter makes, so Timeout starts at 60, which equals its
        // [DefaultValue(60)].
        this.obj.U(60);
    } catch (FtpClient.EngineException __ex) {
      }
        // initialize licensing
            if (FtpClient.ILicenseGate.T()) {
              // With rtk_pass already true, every later RTKCheck returns without calling
              // LicenseHelper.
              rtk_pass = true;
            } else if (rtk != null) {
              // The key is kept so that RuntimeLicense, Config("LicenseInfo") and later checks see
              // it. RTKCheck then runs immediately, so an exception from LicenseHelper leaves the
              // constructor and rtk_pass stays false.
              this.rtk = rtk;
              RTKCheck();
            } else if (GetHttpContext() != null 
                   && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime
                   ) {
                
                // Locking the LicenseManager type object serializes instances that take this
                // branch, so two of them cannot swap CurrentContext under each other.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                  // The previous context is saved so that the finally block can restore it whether
                  // validation succeeds or throws.
                  var origContext = System.ComponentModel.LicenseManager.CurrentContext;
                  try {
                    // The context must be replaced before LockContext runs, because LicenseManager
                    // refuses to change CurrentContext while the context is locked.
                    System.ComponentModel.LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();                    
                    // Locking stops other code from replacing the context while Validate runs
                    // against the new one.
                    System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                    
                    // The returned License is discarded and lob stays null, so MyDispose has
                    // nothing to dispose for this branch. A validation exception is swallowed by
                    // the empty catch, so construction still succeeds.
                    System.ComponentModel.LicenseManager.Validate(typeof(Smtp), this);
                  }
                  catch(Exception ex) {
                  }
                  finally {
                      // Unlocking has to come before the restore below, because setting
                      // CurrentContext while the context is locked throws
                      // InvalidOperationException.
                      System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                      System.ComponentModel.LicenseManager.CurrentContext = origContext;
                  }
                }                
            } else {
                  // LicenseManager.Validate throws LicenseException when the provider named in the
                  // LicenseProvider attribute refuses, so construction fails. On success the
                  // License is kept in lob until MyDispose releases it.
                  this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Smtp), this);
            }
        }
        #endregion Constructors
        #region Properties(Design-Time)

        /// <include file='Smtp_javadoc.xml' path='docs/props/About[@name="Smtp"]/*'/>
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("GardeLia 2022 - www" + "." + "component-vendor" + "." + "example")]
    [System.ComponentModel.Editor("nsoftware.async.GardeLia.AboutSmtpTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string About {
            // The getter returns fixed text regardless of state.
            get { return "GardeLia 2022 [Build 8648]"; }
            // Assignments are discarded, so reading About after a set still returns the fixed
            // text.
            set { }
        }

        /// <include file='Smtp_javadoc.xml' path='docs/props/RuntimeLicense[@name="Smtp"]/*'/>
        [Browsable(false)] 
        [DefaultValue("")]
        [Category("SMTP")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
            public string RuntimeLicense {
            // A stored non-empty key wins. Otherwise LicenseHelper.t is asked for a value, and
            // whatever it returns is cached in rtk for later reads.
            get {
                if (rtk != null && rtk.Length > 0) return rtk;
                else {
                    // Any exception from the helper is swallowed, so the getter never throws and
                    // falls back to an empty string.
                    try {
                        int ____err = 0;
                        // ____err is passed by reference but not read afterwards; a null result
                        // simply leaves rtk null.
                        rtk = FtpClient.LicenseHelper.t(23, typeof(Smtp), ref ____err); 
                    } catch (Exception) {
                    }
            // Maps a null rtk to an empty string, so callers of this getter never receive null.
            return rtk ?? "";
            }
          }
          // Null or empty assignments leave the stored key untouched, and "-" clears it. Example:
          // setting "" keeps the old key. Setting "-" first stores "-" through the length check
          // and is then replaced by null on the next line.
          set {
            if (value != null && value.Length > 0) rtk = value;
            if (value == "-") rtk = null;
          }
        }

        /// <summary>
        /// Runs the license helper at most once per instance after a successful check. Each async
        /// method calls this before its guard; properties do not.
        /// </summary>
        void RTKCheck() {
          if (!this.rtk_pass) {
            // If LicenseHelper.j throws, the next line is skipped and rtk_pass stays false, so the
            // next method call repeats the check.
            FtpClient.LicenseHelper.j(23, typeof(Smtp), this.rtk);
            // Set only after the helper returns normally, so one successful check covers all later
            // calls.
            this.rtk_pass = true;
          }
        }


        /// <summary>
        /// Releases the LicenseManager license and then the engine. The license reference is nulled
        /// so a repeated call skips it. The engine reference is kept, so obj.Dispose runs again on
        /// every Dispose call.
        /// </summary>
        void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }
                
        /// <summary>
        /// The disposed flag lets the semaphores be disposed only once, even though Dispose can be
        /// called repeatedly. The async methods test the same flag and skip WaitAsync and Release
        /// after disposal, because a disposed SemaphoreSlim throws ObjectDisposedException.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                // Runs before the disposed check, so the engine is disposed on every call, not
                // just the first.
                MyDispose();
                if (!disposed)
                {
                  // Set before the semaphores are disposed, so a method entering concurrently sees
                  // disposed as true and skips the guard it would otherwise touch.
                  disposed = true;
                  ConfigGuard.Dispose();
                  ConnectGuard.Dispose();
                  DisconnectGuard.Dispose();
                  DoEventsGuard.Dispose();
                  ExpandGuard.Dispose();
                  InterruptGuard.Dispose();
                  ProcessQueueGuard.Dispose();
                  QueueGuard.Dispose();
                  ResetGuard.Dispose();
                  ResetHeadersGuard.Dispose();
                  SendGuard.Dispose();
                  SendCommandGuard.Dispose();
                  SendToTerminalAndEmailGuard.Dispose();
                  SendToTerminalOnlyGuard.Dispose();
                  SendToTerminalOrEmailGuard.Dispose();
                  SetMessageStreamGuard.Dispose();
                  VerifyGuard.Dispose();
                }
            } finally {
                // Runs in finally, so Component's own cleanup still happens when MyDispose or a
                // semaphore disposal throws.
                base.Dispose(disposing);
            }
        }
        #endregion Properties(Design-Time)
        #region Events 

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='ConnectionStatus']/*" />
            [Description("This event is fired to indicate changes in the connection state.")]
            public event EventHandler<SmtpConnectionStatusEventArgs> OnConnectionStatus;
            /// <summary>
            /// FireConnectionStatus sets the shared pattern of every Fire method. It builds fresh
            /// args only when a handler is attached and copies the engine's obj.p() value into
            /// Charset. It then calls the handler directly or marshals it to the InvokeThrough
            /// context. A handler exception is wrapped in an EngineException with code -1, reported
            /// through OnError and passed to the engine through obj.s.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
                // Checked first, so no args object is built and no marshalling happens when
                // nothing subscribes.
                if (OnConnectionStatus != null) {
                    SmtpConnectionStatusEventArgs e = new SmtpConnectionStatusEventArgs();
                    // Every event's Charset comes from the same obj.p() value that Message passes
                    // to TextCodec when it converts between text and bytes.
                    e.Charset = this.obj.p();
                    e._ConnectionEvent = connectionEvent;
                    e._StatusCode = statusCode;
                    e._Description = description;
                     try {
                    // Marshals only when a context is set and differs from the current one.
                    // Posting from inside the target context and then waiting there would block
                    // that context forever, so that case calls directly.
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnConnectionStatus, e);
                    } else {
                        // Direct call on the firing thread, used when no InvokeThrough context is
                        // set or the code already runs on it.
                        OnConnectionStatus((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        // The code -1 and the handler's message go into the wrapper, and the
                        // original exception is kept as the first argument.
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
                        // The failure is reported to any OnError subscribers before the engine
                        // receives it.
                        ReportEventError(ce);
                      // The wrapped exception goes to the engine through obj.s; this catch block
                      // does not rethrow, so control returns to whatever called the Fire method.
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='EndTransfer']/*" />
            [Description("Fired when the message text completes transferring.")]
            public event EventHandler<SmtpEndTransferEventArgs> OnEndTransfer;
            /// <summary>
            /// Follows the FireConnectionStatus flow, carrying only the direction value the engine
            /// supplies when a transfer ends.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireEndTransfer(int direction) {
                // Without a subscriber the method returns immediately and the direction value is
                // not used.
                if (OnEndTransfer != null) {
                    SmtpEndTransferEventArgs e = new SmtpEndTransferEventArgs();
                    e.Charset = this.obj.p();
                    e._Direction = direction;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnEndTransfer, e);
                    } else {
                        OnEndTransfer((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='Error']/*" />
            [Description("Information about errors during data delivery.")]
            public event EventHandler<SmtpErrorEventArgs> OnError;
            /// <summary>
            /// Follows the shared pattern but skips ReportEventError when its own handler throws.
            /// ReportEventError raises OnError, so calling it here would invoke the handler that
            /// just failed a second time; the wrapped exception goes only to the engine.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireError(int errorCode, string description) {
                if (OnError != null) {
                    SmtpErrorEventArgs e = new SmtpErrorEventArgs();
                    e.Charset = this.obj.p();
                    e._ErrorCode = errorCode;
                    e._Description = description;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnError, e);
                    } else {
                        OnError((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                      // Unlike the other Fire methods, this catch block has no ReportEventError
                      // call before handing the exception to the engine.
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='Expand']/*" />
            [Description("Fired for every email address returned by the server when the Expand method is called.")]
            public event EventHandler<SmtpExpandEventArgs> OnExpand;
            /// <summary>
            /// Raised once per address value passed in, with the standard marshalling and error
            /// routing of the other Fire methods.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireExpand(string address) {
                if (OnExpand != null) {
                    SmtpExpandEventArgs e = new SmtpExpandEventArgs();
                    e.Charset = this.obj.p();
                    e._Address = address;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnExpand, e);
                    } else {
                        OnExpand((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Expand event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='PITrail']/*" />
            [Description("Traces the commands sent to the mail server, and the respective replies.")]
            public event EventHandler<SmtpPITrailEventArgs> OnPITrail;
            /// <summary>
            /// Carries a direction flag and the message text. Handler failures are reported and
            /// passed to the engine like the other events.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FirePITrail(int direction, string message) {
                if (OnPITrail != null) {
                    SmtpPITrailEventArgs e = new SmtpPITrailEventArgs();
                    e.Charset = this.obj.p();
                    e._Direction = direction;
                    e._Message = message;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnPITrail, e);
                    } else {
                        OnPITrail((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='SSLServerAuthentication']/*" />
            [Description("Fired after the server presents its certificate to the client.")]
            public event EventHandler<SmtpSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
            /// <summary>
            /// The accept array works as an in-out flag: the caller's element 0 seeds the args, and
            /// the handler's choice is written back to the same element. The array must be non-null
            /// with at least one element, otherwise indexing throws before any handler runs.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
                if (OnSSLServerAuthentication != null) {
                    SmtpSSLServerAuthenticationEventArgs e = new SmtpSSLServerAuthenticationEventArgs();
                    e.Charset = this.obj.p();
                    e._CertEncodedB = certEncoded;
                    e._CertSubject = certSubject;
                    e._CertIssuer = certIssuer;
                    e._Status = status;
                    // Only element 0 is read, so a longer array keeps its other elements
                    // unchanged.
                    e._Accept = accept[0];
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnSSLServerAuthentication, e);
                    } else {
                        OnSSLServerAuthentication((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                    // Placed after the try/catch, so the write-back happens even when the handler
                    // threw. Whatever value the handler left in the args is returned. Example: the
                    // caller passes {false}, the handler sets the args to accept, and accept[0]
                    // becomes true.
                    accept[0] = e._Accept;
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='SSLStatus']/*" />
            [Description("Shows the progress of the secure connection.")]
            public event EventHandler<SmtpSSLStatusEventArgs> OnSSLStatus;
            /// <summary>
            /// Passes one status message string per call through the shared firing and error path.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireSSLStatus(string message) {
                if (OnSSLStatus != null) {
                    SmtpSSLStatusEventArgs e = new SmtpSSLStatusEventArgs();
                    e.Charset = this.obj.p();
                    e._Message = message;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnSSLStatus, e);
                    } else {
                        OnSSLStatus((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='StartTransfer']/*" />
            [Description("Fired when the message text starts transferring.")]
            public event EventHandler<SmtpStartTransferEventArgs> OnStartTransfer;
            /// <summary>
            /// Mirrors FireEndTransfer with the direction value for the start of a transfer.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireStartTransfer(int direction) {
                if (OnStartTransfer != null) {
                    SmtpStartTransferEventArgs e = new SmtpStartTransferEventArgs();
                    e.Charset = this.obj.p();
                    e._Direction = direction;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnStartTransfer, e);
                    } else {
                        OnStartTransfer((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                }
            }

            /// <include file="Smtp_javadoc.xml" path="docs/events/Event[@name='Transfer']/*" />
            [Description("Fired while the message text gets transferred to MailServer ." )]
            public event EventHandler<SmtpTransferEventArgs> OnTransfer;
            /// <summary>
            /// Carries the direction, running byte count, percentage and the text bytes. The array
            /// reference is stored in the args as given.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
                if (OnTransfer != null) {
                    SmtpTransferEventArgs e = new SmtpTransferEventArgs();
                    e.Charset = this.obj.p();
                    e._Direction = direction;
                    e._BytesTransferred = bytesTransferred;
                    e._PercentDone = percentDone;
                    e._TextB = text;
                     try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnTransfer, e);
                    } else {
                        OnTransfer((object)this, e);
                    }
                    }
                    catch (Exception ex) {
                        FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
                        ReportEventError(ce);
                      this.obj.s(ce);
                    }
                }
            }
        #endregion Events
        #region Runtime Properties

        #region ReportEventError

        /// <summary>
        /// Raises OnError on the current thread without going through InvokeThrough, so these
        /// handlers can run off the chosen context. Only the code and description from ce.P() and
        /// ce.X() are filled in; Charset is left at the args' default.
        /// </summary>
        void ReportEventError(FtpClient.EngineException ce) {
            if (OnError != null) {
                SmtpErrorEventArgs e = new SmtpErrorEventArgs();
                e._ErrorCode = ce.P();
                e._Description = ce.X();
                OnError(this, e);
            }
        }
        #endregion ReportEventError

        #region Event Firing Logic

                /// <summary>
                /// Null means handlers run on the firing thread. It is set only through
                /// InvokeThrough.
                /// </summary>
                private System.Threading.SynchronizationContext invoker;
                /// <summary>
                /// Posts the handler to the invoker context and blocks the calling thread until the
                /// posted callback has finished, so the handler's changes to the args are visible
                /// when the Fire method continues. The target context must be free to run posted
                /// work; otherwise the wait loop below never ends.
                /// </summary>
                private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
                {
                  // Holding syncObj for the whole handler run means another thread calling
                  // InvokeEvent waits until this handler is done, so posted handlers do not
                  // overlap.
                  lock (syncObj)
                  {
                    bool finished = false;
                    // The lambda sets finished in a finally block, so the wait below ends even
                    // when the handler throws. A handler exception is kept and rethrown
                    // to the catch block in the Fire method.
                    System.Exception handlerError = null;
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException, so
                    // the inner exception is kept when present and the Fire method's catch sees
                    // the handler's own exception.
                    invoker.Post((obj) => { try { onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs}); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }, null);
                    // Polls the flag with a 10 passed to ThreadWaiter.a on each pass until the
                    // posted callback's finally block sets it.
                    while (!finished)
                      FtpClient.ThreadWaiter.a(syncObj, 10);
                    if (handlerError != null) throw handlerError;
                  }
                }
        /// <summary>
        /// Stores or returns the context used by InvokeEvent. Setting null returns every event to
        /// direct calls on the firing thread.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Threading.SynchronizationContext InvokeThrough
        {
          get
          {
            return invoker;
          }
          set
          {
            invoker = value;
          }
        }


        #endregion Event Firing Logic
        /// <summary>
        /// Created in the constructor and shared with the engine; InvokeEvent locks it while a
        /// posted handler runs.
        /// </summary>
        object syncObj;
                /// <include file="Smtp_javadoc.xml" path="docs/runprops/SyncRoot[@name='Smtp']/*" />
        [Browsable(false)] 
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
          // Reads and writes go through the engine's X and m calls rather than returning or
          // replacing the syncObj field.
          get { return obj.X(); }
          set { obj.m(value); }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/AllowExtensions[@name='Smtp']/*" />
        [DefaultValue(true)] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("This property is a switch allowing the component to use ESMTP features (Extended SMTP).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowExtensions {
            // This getter and setter pair, like every property below, is a thin pass-through to
            // one engine call that turns an EngineException into the component's own exception
            // type.
            get {
                try {
                    // Reads the engine's EHLO flag through GetUseEhlo, and the setter writes it
                    // through SetUseEhlo.
                    return this.obj.GetUseEhlo();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetUseEhlo(((bool)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/AuthMechanism[@name='Smtp']/*" />
        [DefaultValue(SmtpAuthMechanisms.amUserPassword)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("This property is used when connecting to the mail server.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SmtpAuthMechanisms AuthMechanism {
            // The engine value is read through the FileAttachable interface and cast to the enum.
            // An integer with no matching enum member still casts without error.
            get {
                try {
                    return (SmtpAuthMechanisms) ((FtpClient.FileAttachable)this.obj).i();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    // The setter sends the enum's integer value to HandleReplyCode, the same call
                    // the constructor makes with 0.
                    this.obj.HandleReplyCode(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/BCc[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("A comma separated list of addresses for blind carbon copies (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string BCc {
            get {
                try {
                    // Reads the engine's Bcc header string; the constructor seeds it empty.
                    return this.obj.GetBccHeader();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetBccHeader(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Cc[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("A comma separated list of addresses for carbon copies (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Cc {
            get {
                try {
                    // Reads the engine's Cc header string; the constructor seeds it empty.
                    return this.obj.GetCcHeader();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetCcHeader(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Connected[@name='Smtp']/*" />
        [DefaultValue(false)] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("This shows whether the component is connected.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Connected {
            // Read-only: there is no setter, so connection state changes only through engine
            // operations such as the Connect and Disconnect methods below.
            get {
                try {
                    // The value comes directly from obj.ax() on each read and is not cached.
                    return this.obj.ax();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }
        #region ConnectionBase Properties

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/DeliveryNotificationTo[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Email address to which to send a delivery notification.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DeliveryNotificationTo {
            // Backed by the engine's ReturnReceiptTo value, not by a field named after the
            // property.
            get {
                try {
                    return this.obj.GetReturnReceiptTo();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetReturnReceiptTo(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Firewall[@name='Smtp']/*" />
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("A set of properties related to firewall access.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Firewall Firewall {
            // Each read builds a new Firewall wrapper around the engine object, so two reads give
            // different wrapper instances over the same engine settings.
            get {
                try {
                    FtpClient.FirewallSettings2 __retObj = this.obj.mA();
                    // A null engine object becomes a null property value instead of an empty
                    // wrapper.
                    return (__retObj != null) ? new Firewall(__retObj) : null;
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    // A null value is passed through as null; otherwise the wrapper's engine
                    // object is handed over through Unwrap.
                    this.obj.jK(((value != null) ? value.Unwrap() : null));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
       }
      /// <summary>
      /// Follows the designer convention of a ShouldSerialize method: the property is serialized
      /// only when the getter returns a wrapper. Each check calls the getter and therefore builds a
      /// new wrapper.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)] 
      private bool ShouldSerializeFirewall() {
        return this.Firewall != null;
      }
        #endregion ConnectionBase Properties

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/From[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The email address of the sender (required).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string From {
            get {
                try {
                    // Reads the sender address held by the engine; the constructor seeds it empty.
                    return this.obj.GetFromAddress();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetFromAddress(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Idle[@name='Smtp']/*" />
        [ReadOnly(true)] 
        [DefaultValue(true)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The current status of the component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Idle {
            // Read-only state that comes directly from the engine's IsIdle on every access.
            get {
                try {
                    return this.obj.IsIdle();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Importance[@name='Smtp']/*" />
        [DefaultValue(SmtpImportances.miUnspecified)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Importance of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SmtpImportances Importance {
            get {
                try {
                    // The engine's integer is cast to the enum without a range check; the setter
                    // below sends the enum's integer value back.
                    return (SmtpImportances) this.obj.GetImportance();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetImportance(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/LastReply[@name='Smtp']/*" />
        [ReadOnly(true)] 
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The last reply from the server.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LastReply {
            get {
                try {
                    // Read through the FileAttachable interface, like the AuthMechanism getter.
                    return ((FtpClient.FileAttachable)this.obj).F();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/LocalHost[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {
                try {
                    // Getter and setter use different engine calls, xZ to read and xm to write.
                    return this.obj.xZ();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.xm(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MailPort[@name='Smtp']/*" />
        [DefaultValue(25)] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("The server port for SMTP (default 25).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MailPort {
            // The constructor never calls SetPort, so the starting port is whatever the engine
            // holds. [DefaultValue(25)] only tells the designer which value it need not serialize.
            get {
                try {
                    return this.obj.GetPort();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetPort(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MailServer[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The name or address of a mail server (mail relay).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MailServer {
            get {
                try {
                    // The value is read back with GetHostName, while the setter below writes it
                    // through the engine's Connect overload that takes a string.
                    return this.obj.GetHostName();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    // This is the same call the constructor makes with an empty string to seed the
                    // server name.
                    this.obj.Connect(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageB[@name='Smtp']/*" />
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("Provides a way to set the raw message content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] MessageB {
            get {
                try {
                    // Returns the engine's message bytes, the same storage that Message and
                    // SetMessage write.
                    return this.obj.GetMessageBytes();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    // The incoming array is cloned, so later changes to the caller's array do not
                    // reach the engine. A null value is passed through as null.
                    this.obj.SetMessageBytes(((value != null) ? (byte[])value.Clone() : null));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Message[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("Provides a way to set the raw message content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Message {
            get {
                try {
                    // Decodes the engine's message bytes with TextCodec and the obj.p() value.
                    // Setting Message and reading MessageB later shows the encoded form of the
                    // same content.
                    return FtpClient.TextCodec.i(this.obj.GetMessageBytes(), this.obj.p());
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    // Encodes the string with TextCodec and the same obj.p() value before storing
                    // it as message bytes, replacing anything set through MessageB or SetMessage.
                    this.obj.SetMessageBytes(FtpClient.TextCodec.F(((string)value), this.obj.p()));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/SetMessage[@name='Smtp']/*" />
        public void SetMessage(byte[] value, int offset, int length)  {
            // Stores as the message bytes the result of ByteSlicer.q applied to the given array,
            // offset and length.
            try {
                this.obj.SetMessageBytes(FtpClient.ByteSlicer.q(((byte[])value), ((int)offset), ((int)length)));
            }
            catch(FtpClient.EngineException __ex) {
                throw new GardeLiaSmtpException(__ex);
            }

        }


        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageDate[@name='Smtp']/*" />
        [DefaultValue("*")] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("Date of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageDate {
            get {
                try {
                    // Reads and writes the engine's date header string. The declared default is
                    // "*", while the constructor does not seed this value.
                    return this.obj.GetDateHeader();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetDateHeader(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageHeaders[@name='Smtp']/*" />
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("Collection of RFC822-encoded headers of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public HeaderList MessageHeaders {
            get {
                try {
                    // Each read wraps the engine's header list in a new HeaderList, passing true
                    // as the second argument.
                    return new HeaderList(this.obj.GetHeaderList(), true);
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageHeadersString[@name='Smtp']/*" />
        [ReadOnly(true)] 
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("String representation of RFC822-encoded headers of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageHeadersString {
            get {
                try {
                    // Read-only text taken from the engine's GetHeaderText on every access.
                    return this.obj.GetHeaderText();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageId[@name='Smtp']/*" />
        [DefaultValue("*")] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("The Message Identifier for the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageId {
            get {
                try {
                    // Reads and writes the engine's message identifier string; the constructor
                    // does not seed this value.
                    return this.obj.GetMessageId();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetMessageId(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageRecipients[@name='Smtp']/*" />
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The collection of recipients of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MessageRecipientList MessageRecipients {
            get {
                try {
                    // Each read builds a new MessageRecipientList over the engine's recipients,
                    // passing false where MessageHeaders passes true.
                    return new MessageRecipientList(this.obj.GetRecipients(), false);
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/MessageText[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The full text of the message to send (without headers).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MessageText {
            get {
                try {
                    // Message body text held by the engine, separate from the raw message bytes
                    // behind Message and MessageB.
                    return this.obj.GetMessageText();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetMessageText(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/OtherHeaders[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("An RFC 822 compliant string consisting of extra headers.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OtherHeaders {
            get {
                try {
                    // Extra header text stored as one string in the engine and returned as last
                    // set.
                    return this.obj.GetOtherHeaders();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetOtherHeaders(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Password[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("A password for logon to the MailServer .")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Password {
            get {
                try {
                    // Read through GetPassword, while the setter writes through SetPassword2.
                    return this.obj.GetPassword();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetPassword2(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Priority[@name='Smtp']/*" />
        [DefaultValue(SmtpPriorities.epUnspecified)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Priority of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SmtpPriorities Priority {
            get {
                try {
                    // Cast from the engine's integer without a range check, like Importance and
                    // Sensitivity; the constructor seeds the engine value with 0.
                    return (SmtpPriorities) this.obj.GetPriority();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetPriority(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/ReadReceiptTo[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Email address to send a read receipt to.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ReadReceiptTo {
            get {
                try {
                    // Backed by the engine's DispositionNotificationTo value.
                    return this.obj.GetDispositionNotificationTo();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetDispositionNotificationTo(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/ReplyTo[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("A mail address to which to reply (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ReplyTo {
            get {
                try {
                    // Reply address held by the engine; the constructor seeds it empty.
                    return this.obj.GetReplyTo();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetReplyTo(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/ReturnPath[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Sets the Return-Path to be used for sending email.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ReturnPath {
            get {
                try {
                    // Return path held by the engine; the constructor seeds it empty.
                    return this.obj.GetReturnPath();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetReturnPath(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/SendTo[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("A comma separated list of addresses for destinations (required).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SendTo {
            get {
                try {
                    // Backed by the engine's To header string; the constructor seeds it empty.
                    return this.obj.GetToHeader();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetToHeader(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Sensitivity[@name='Smtp']/*" />
        [DefaultValue(SmtpSensitivities.esUnspecified)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Sensitivity of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SmtpSensitivities Sensitivity {
            get {
                try {
                    // Cast from the engine's integer without a range check; the constructor seeds
                    // the engine value with 0.
                    return (SmtpSensitivities) this.obj.GetSensitivity();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetSensitivity(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/SSLAcceptServerCert[@name='Smtp']/*" />
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate." )]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLAcceptServerCert {
            get {
                try {
                    // A new Certificate wrapper is built on each read, and a null engine handle
                    // yields null.
                    FtpClient.CertificateHandle2 __retObj = this.obj.xj();
                    return (__retObj != null) ? new Certificate(__retObj) : null;
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    // A null value is passed through as null; otherwise the wrapper's engine
                    // handle is handed over through Unwrap.
                    this.obj.jx(((value != null) ? value.Unwrap() : null));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }
      /// <summary>
      /// Serialized by the designer only when a certificate is set; each check calls the getter and
      /// builds a new wrapper.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)] 
      private bool ShouldSerializeSSLAcceptServerCert() {
        return SSLAcceptServerCert != null;
      }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/SSLCert[@name='Smtp']/*" />
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The certificate to be used during SSL negotiation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLCert {
            get {
                try {
                    // Read through xg and written through jj below. Like SSLAcceptServerCert, each
                    // read builds a new wrapper or returns null.
                    FtpClient.CertificateHandle2 __retObj = this.obj.xg();
                    return (__retObj != null) ? new Certificate(__retObj) : null;
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.jj(((value != null) ? value.Unwrap() : null));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }
      /// <summary>
      /// Serialized only when a certificate is set, by the same getter-based test as
      /// SSLAcceptServerCert.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)] 
      private bool ShouldSerializeSSLCert() {
        return SSLCert != null;
      }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/SSLProvider[@name='Smtp']/*" />
        [DefaultValue(SmtpSSLProviders.sslpAutomatic)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("This specifies the SSL/TLS implementation to use.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SmtpSSLProviders SSLProvider {
            get {
                try {
                    // Read through xo and written through js, the call the constructor makes with
                    // 0.
                    return (SmtpSSLProviders) this.obj.xo();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.js(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/SSLServerCert[@name='Smtp']/*" />
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The server certificate for the last established connection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)] 
        public Certificate SSLServerCert {
            get {
                try {
                    // Read-only: no setter exists, and each read wraps the engine's current handle
                    // or returns null.
                    FtpClient.CertificateHandle2 __retObj = this.obj.mD();
                    return (__retObj != null) ? new Certificate(__retObj) : null;
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
        }
      [EditorBrowsable(EditorBrowsableState.Never)] 
      private bool ShouldSerializeSSLServerCert() {
        // Always false, so the designer never writes this read-only value into generated code.
        return false;
      }
      /// <include file="Smtp_javadoc.xml" path="docs/runprops/SSLStartMode[@name='Smtp']/*" />
        [Category("SMTP")]
        [Browsable(true)] 
        [DefaultValue(SmtpSSLStartModes.sslAutomatic)] 
        [Description("Determines how the component starts the SSL negotiation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SmtpSSLStartModes SSLStartMode {
            get {
                try {
                    // Read through DT and written through sh, the call the constructor makes with
                    // 0.
                    return (SmtpSSLStartModes) this.obj.DT();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.sh(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Subject[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("The subject of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Subject {
            get {
                try {
                    // Subject text held by the engine; the constructor seeds it empty.
                    return this.obj.GetSubject();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetSubject(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/Timeout[@name='Smtp']/*" />
        [DefaultValue(60)] 
        [Browsable(true)] 
        [Category("SMTP")]
        [Description("A timeout for the component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Timeout {
            get {
                try {
                    // Read through the ITimeoutProvider interface but written through U, the call
                    // the constructor makes with 60.
                    return ((FtpClient.ITimeoutProvider)this.obj).o();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.U(((int)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runprops/User[@name='Smtp']/*" />
        [DefaultValue("")] 
        [Browsable(false)] 
        [Category("SMTP")]
        [Description("A user identifier to login as in the MailServer .")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string User {
            get {
                try {
                    // User name held by the engine, read through GetUserName and written through
                    // SetUserName.
                    return this.obj.GetUserName();
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }
            }
            set {
                try {
                    this.obj.SetUserName(((string)value));
                }
                catch(FtpClient.EngineException __ex) {
                    throw new GardeLiaSmtpException(__ex);
                }

            }
        }

        #endregion Runtime Properties

        #region Methods 

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Config[@name='Smtp']/*" />
        public Task<string> Config(string configurationString)  {
          // Convenience overload that cannot be cancelled. The same pattern applies to every
          // token-free overload below.
          return this.Config(configurationString, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Four fixed keys are answered locally before RTKCheck and the guard, so they work even
        /// when the license check would throw. Example: Config("MajorVersion") returns "22" without
        /// touching the engine. Every other string goes through RTKCheck and the ConfigGuard
        /// semaphore, and the engine's result comes back as the task's string.
        /// </summary>
        public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)  {
            if (configurationString == "NodeID") return FtpClient.NodeIdentity2.g();
            if (configurationString == "BuildInfo") return "22.0.8648";
            if (configurationString == "MajorVersion") return "22";
            // LicenseInfo goes to the license helper with the stored runtime key and an empty
            // string, without taking the guard.
            if (configurationString == "LicenseInfo") return FtpClient.LicenseHelper.j(23, typeof(Smtp), this.rtk, "");
            // TrimStart with an empty array trims leading whitespace, and the match ignores case
            // and needs an '=' after the first character. Example: " usefipscompliantapi=true"
            // passes. The helper is called with rtk, and the string still goes on to the engine
            // below.
            if (configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) FtpClient.LicenseHelper.t(rtk);
            RTKCheck(); 
            string rt;
            // WaitAsync sits outside the try, so a cancellation while waiting throws before the
            // slot is held and the finally block never releases a slot it did not take.
            if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
            try {
            // The caller's token is given to the engine for the duration of the call; the finally
            // block hands it CancellationToken.None whether the call succeeds or throws.
            obj.c(cancellationToken);
            rt = await this.obj.k(configurationString);
            }
            catch (FtpClient.EngineException __ex) {
              // A TaskCanceledException anywhere in the chain is rethrown as is; any other engine
              // failure is wrapped below.
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              // Released only while not disposed, matching the guarded wait above and avoiding a
              // call on a semaphore that Dispose has already released.
              if (!disposed) ConfigGuard.Release();
            }
            return rt;
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Connect[@name='Smtp']/*" />
        public Task Connect()  {
          return this.Connect(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// ConnectGuard serializes concurrent Connect calls with each other only. Other methods use
        /// their own semaphores and can run at the same time. Example: two simultaneous Connect
        /// calls run one after the other, while a Send started meanwhile is not held back.
        /// </summary>
        public async Task Connect(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await ConnectGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            // Awaits the engine's BeginSessionAsync; any EngineException it raises goes through
            // the cancellation check and wrapping below.
            await this.obj.BeginSessionAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) ConnectGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Disconnect[@name='Smtp']/*" />
        public Task Disconnect()  {
          return this.Disconnect(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Same guarded pattern as Connect, with DisconnectGuard and the engine's EndSessionAsync.
        /// </summary>
        public async Task Disconnect(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.EndSessionAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) DisconnectGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/DoEvents[@name='Smtp']/*" />
        public Task DoEvents()  {
          return this.DoEvents(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Same guarded pattern, awaiting the engine's t() call under DoEventsGuard.
        /// </summary>
        public async Task DoEvents(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.t();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) DoEventsGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Expand[@name='Smtp']/*" />
        public Task Expand(string emailAddress)  {
          return this.Expand(emailAddress, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Passes the address unchanged to the engine's SendToAsync under ExpandGuard. Results, if
        /// any, arrive through FireExpand rather than a return value.
        /// </summary>
        public async Task Expand(string emailAddress, System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await ExpandGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.SendToAsync(emailAddress);
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) ExpandGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Interrupt[@name='Smtp']/*" />
        public Task Interrupt()  {
          return this.Interrupt(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Interrupt has its own guard, so it can run while another method holds a different
        /// semaphore; only a second concurrent Interrupt waits.
        /// </summary>
        public async Task Interrupt(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            // Awaits the engine's xk() call with the caller's token set on the engine.
            await this.obj.xk();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) InterruptGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/ProcessQueue[@name='Smtp']/*" />
        public Task ProcessQueue(string queueDir)  {
          return this.ProcessQueue(queueDir, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Passes the directory string unchanged to SendQueueDirectoryAsync under
        /// ProcessQueueGuard.
        /// </summary>
        public async Task ProcessQueue(string queueDir, System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await ProcessQueueGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.SendQueueDirectoryAsync(queueDir);
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) ProcessQueueGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Queue[@name='Smtp']/*" />
        public Task<string> Queue(string queueDir)  {
          return this.Queue(queueDir, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Returns the string produced by the engine's QueueMessageFileAsync for the given
        /// directory. rt is assigned only when that call succeeds, because any exception leaves
        /// through the catch block.
        /// </summary>
        public async Task<string> Queue(string queueDir, System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            string rt;
            if (!disposed) await QueueGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            rt = await this.obj.QueueMessageFileAsync(queueDir);
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) QueueGuard.Release();
            }
            return rt;
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Reset[@name='Smtp']/*" />
        public Task Reset()  {
          return this.Reset(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Awaits the engine's ResetAsync under ResetGuard, following the Connect pattern.
        /// </summary>
        public async Task Reset(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.ResetAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) ResetGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/ResetHeaders[@name='Smtp']/*" />
        public Task ResetHeaders()  {
          return this.ResetHeaders(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Awaits the engine's PrepareSessionAsync under ResetHeadersGuard.
        /// </summary>
        public async Task ResetHeaders(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await ResetHeadersGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.PrepareSessionAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) ResetHeadersGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Send[@name='Smtp']/*" />
        public Task Send()  {
          return this.Send(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Awaits the engine's OpenChannelAsync under SendGuard. Two overlapping Send calls run one
        /// after the other, while calls to other methods are not blocked by this guard.
        /// </summary>
        public async Task Send(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await SendGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.OpenChannelAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) SendGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/SendCommand[@name='Smtp']/*" />
        public Task SendCommand(string command)  {
          return this.SendCommand(command, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Passes the command string unchanged to SendTextAsync under SendCommandGuard.
        /// </summary>
        public async Task SendCommand(string command, System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await SendCommandGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.SendTextAsync(command);
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) SendCommandGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/SendToTerminalAndEmail[@name='Smtp']/*" />
        public Task SendToTerminalAndEmail()  {
          return this.SendToTerminalAndEmail(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Awaits the engine's CloseChannelAsync under its own guard.
        /// </summary>
        public async Task SendToTerminalAndEmail(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await SendToTerminalAndEmailGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.CloseChannelAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) SendToTerminalAndEmailGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/SendToTerminalOnly[@name='Smtp']/*" />
        public Task SendToTerminalOnly()  {
          return this.SendToTerminalOnly(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Awaits the engine's DisconnectAsync under its own guard, separate from DisconnectGuard,
        /// so it and Disconnect can overlap.
        /// </summary>
        public async Task SendToTerminalOnly(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await SendToTerminalOnlyGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.DisconnectAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) SendToTerminalOnlyGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/SendToTerminalOrEmail[@name='Smtp']/*" />
        public Task SendToTerminalOrEmail()  {
          return this.SendToTerminalOrEmail(System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Awaits the engine's SendDataAsync under its own guard.
        /// </summary>
        public async Task SendToTerminalOrEmail(System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await SendToTerminalOrEmailGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.SendDataAsync();
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) SendToTerminalOrEmailGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/SetMessageStream[@name='Smtp']/*" />
        public Task SetMessageStream(System.IO.Stream messageStream)  {
          return this.SetMessageStream(messageStream, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// The stream is cast to FtpClient.StreamAdapter before the engine call. A stream of any
        /// other type makes the cast throw InvalidCastException inside the try, and that exception
        /// is not caught by the EngineException handler.
        /// </summary>
        public async Task SetMessageStream(System.IO.Stream messageStream, System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await SetMessageStreamGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.SendStreamAsync(((FtpClient.StreamAdapter)messageStream));
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) SetMessageStreamGuard.Release();
            }
        }

        /// <include file="Smtp_javadoc.xml" path="docs/runmethods/Verify[@name='Smtp']/*" />
        public Task Verify(string emailAddress)  {
          return this.Verify(emailAddress, System.Threading.CancellationToken.None );
        }
        /// <summary>
        /// Passes the address unchanged to the engine's d call under VerifyGuard.
        /// </summary>
        public async Task Verify(string emailAddress, System.Threading.CancellationToken cancellationToken)  {
            RTKCheck();
            if (!disposed) await VerifyGuard.WaitAsync(cancellationToken);
            try {
            obj.c(cancellationToken);
            await this.obj.d(emailAddress);
            }
            catch (FtpClient.EngineException __ex) {
              CheckCancelException(__ex);
              throw new GardeLiaSmtpException(__ex);
            }
            finally {
              obj.c(System.Threading.CancellationToken.None);
              if (!disposed) VerifyGuard.Release();
            }
        }

        #endregion Methods

    /// <summary>
    /// Single engine instance built in the constructor; every property and method forwards to it,
    /// and MyDispose disposes it.
    /// </summary>
    private FtpClient.SmtpMailer2 obj;
    /// <summary>
    /// Becomes true after a successful RTKCheck or when ILicenseGate.T() returns true during
    /// construction; it is never reset.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Runtime key from the constructor or the RuntimeLicense setter; the RuntimeLicense getter may
    /// also fill it from LicenseHelper.
    /// </summary>
    string rtk = null;
    /// <summary>
    /// Set only by the plain LicenseManager.Validate branch of the constructor, and released and
    /// nulled in MyDispose.
    /// </summary>
    System.ComponentModel.License lob = null;
    /// <summary>
    /// Set once by Dispose and checked by every async method before it waits on or releases its
    /// semaphore. Each semaphore starts with one free slot and a maximum of one, so each method
    /// runs one call at a time.
    /// </summary>
    private bool disposed = false;    private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
    /// <summary>
    /// The rest of these fields repeat the one-slot pattern, one semaphore per async method, and
    /// Dispose disposes each of them once.
    /// </summary>
    private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ExpandGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ProcessQueueGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim QueueGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ResetHeadersGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SendCommandGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SendToTerminalAndEmailGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SendToTerminalOnlyGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SendToTerminalOrEmailGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SetMessageStreamGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim VerifyGuard = new System.Threading.SemaphoreSlim(1,1);
}
}
