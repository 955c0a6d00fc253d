/*
 * Wraps an inner named-pipe server engine (PipeServer2) in a designer-friendly Component that adds
 * a license gate, event forwarding and cancellable async operations. The constructor builds the
 * engine with default settings, then resolves a license through FIPS mode, a supplied runtime key
 * or the LicenseManager. Properties read and write engine settings directly and convert engine
 * MailExceptions into RalsaZaException. Each async operation checks the disposed flag, serializes
 * itself through objLock, runs RTKCheck, lends its cancellation token to the engine for the call
 * and resets it afterwards. The Fire methods raise the public events when handlers are attached
 * and route handler failures to OnError and the engine.
 */
namespace nsoftware.async.RalsaZa {
   using System;
   using System.Text;
   using System.Net.Sockets;
   using System.IO;
   using System.Security.Cryptography;
   using System.Threading;
   using System.Threading.Tasks;
   using System.ComponentModel;
   using System.ComponentModel.Design;
   using Configuration;
   using NamedPipes;


   /// <summary>
   /// DefaultEvent makes OnReadyToSend the event a designer opens first; LicenseProvider names the
   /// provider that LicenseManager.Validate consults in the constructor.
   /// </summary>
   [DefaultEvent("OnReadyToSend")]
   [LicenseProvider(typeof(PipeServerExtraValues))]
   
   
   public class PipeServer : System.ComponentModel.Component, NamedPipes.IConnectionEvents { 
      #region Constructors
      /// <summary>
      /// Private token passed to LicenseManager.LockContext and UnlockContext, so the runtime
      /// license context swapped in by the constructor can only be unlocked by this class.
      /// </summary>
      private static object licenseManagerLock = new object(); 
      /// <summary>
      /// Static cache read by GetHttpContext; while it is non-null it is returned without calling
      /// GetHttpContextBase.
      /// </summary>
      private static object httpCtx = null;

      /// <summary>
      /// Returns the cached context if set, otherwise GetHttpContextBase's result. Any exception
      /// becomes null, and a null result steers the constructor away from the runtime-context
      /// license branch.
      /// </summary>
      private static object GetHttpContext() {
         try {
            if (httpCtx != null) return httpCtx;
            return GetHttpContextBase();
         }
         catch {
            return null;
         }
      }

      /// <summary>
      /// Returns null, so GetHttpContext yields null whenever httpCtx is null.
      /// </summary>
      private static object GetHttpContextBase() {
         return null;
      }

      /// <summary>
      /// Inner engine that holds all pipe state. It is created in the constructor with this
      /// instance and syncObj. MyDispose disposes it but does not clear the field, which is why the
      /// async methods test the disposed flag as well as null.
      /// </summary>
      private NamedPipes.PipeServer2 obj;
      /// <summary>
      /// Lock object shared with the engine and held by InvokeEvent while it waits for a posted
      /// handler to finish.
      /// </summary>
      private object syncObj;
      private bool disposed;
      /// <summary>
      /// Runtime license key from the constructor or RuntimeLicense, or fetched lazily by the
      /// RuntimeLicense getter; used by RTKCheck, the LicenseInfo query and FIPS enabling.
      /// </summary>
      private string rtk;
      /// <summary>
      /// True once a runtime-key check has passed or FIPS mode was on at construction; while it is
      /// true, RTKCheck returns at once.
      /// </summary>
      private bool rtk_pass;
      /// <summary>
      /// License granted by LicenseManager.Validate in the constructor's last branch; released and
      /// cleared in MyDispose.
      /// </summary>
      private License lob;
      /// <summary>
      /// Context that event handlers are posted to when it differs from the caller's. While it is
      /// null, every Fire method calls handlers directly on the raising thread.
      /// </summary>
      private SynchronizationContext invoker;


      /// <summary>
      /// Walks the whole InnerException chain so a TaskCanceledException nested inside a
      /// MailException is rethrown as it is. Callers then see a cancelled task rather than an
      /// RalsaZaException wrapper.
      /// </summary>
      private void CheckCancelException(Exception e) {
         while (e != null) {
            if (e is System.Threading.Tasks.TaskCanceledException) throw e;
            e = e.InnerException;
         }
      }

      /// <summary>
      /// Async gate that serializes the public async operations. EnterAsync reports whether the
      /// gate was taken, and that flag decides the Acquire call, the token hand-off to the engine
      /// and the argument to Exit.
      /// </summary>
      private readonly AsyncLock objLock = new AsyncLock(); 
      
      /// <summary>
      /// The three shorter constructors forward to the full one with null for the missing container
      /// or runtime key.
      /// </summary>
      public PipeServer() : this(null, null) { } 
      public PipeServer(String rtk) : this(null, rtk) { } 
      public PipeServer(System.ComponentModel.IContainer container) : this(container, null) { } 
      public PipeServer(System.ComponentModel.IContainer container, String rtk) { 
         // Registering with a container lets the container's Dispose reach this component's
         // Dispose(bool).
         if (container != null) container.Add(this);
   
         // These engine defaults match the DefaultValue attributes on DefaultEOL (empty),
         // DefaultMaxLineLength (2048), DefaultSingleLineMode (false), DefaultTimeout (0) and
         // PipeName (""). Keep both in step, because the designer compares against DefaultValue
         // when deciding what to serialize. A MailException raised while setting them is caught,
         // and construction continues to licensing.
         try {syncObj = new object();
            obj = new PipeServer2(this, syncObj);
            obj.SetProduct("RalsaZa");
            obj.SetBuild("9716");
            obj.SetDefaultEOL(new Byte[0]);
            obj.SetDefaultMaxLineLength(2048);
            obj.SetDefaultSingleLineMode(false);
            obj.SetDefaultTimeout(0);
            obj.SetPipeName("");
         }
         catch (MailException e) {
         }
         
         // Licensing takes the first branch that matches. FIPS mode skips all checks. An explicit
         // key is stored and checked at once by RTKCheck; only null is excluded here. A web
         // context at runtime validates under a temporary runtime license context. Otherwise
         // LicenseManager.Validate runs and its License is kept in lob.
         if (FipsState.IsEnabled()) {
            rtk_pass = true;
         }
         else if (!object.ReferenceEquals(rtk, null)) {
            this.rtk = rtk;
            RTKCheck();
         }
         else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
            // Locking on the LicenseManager type and swapping CurrentContext keeps other threads
            // from seeing the temporary RuntimeLicenseContext. The finally block unlocks and
            // restores the previous context even when Validate throws.
            lock(typeof(System.ComponentModel.LicenseManager)) {
               System.ComponentModel.LicenseContext oldLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
               try {
                  System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                  System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                  // In this branch a validation failure is caught and discarded, and the returned
                  // License is not stored, so lob stays null.
                  System.ComponentModel.LicenseManager.Validate(typeof(PipeServer), this);
               }
               catch (Exception ex) {
               }
               finally {
                  System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                  System.ComponentModel.LicenseManager.CurrentContext = oldLicenseContext;
               }
            }
         }
         else lob = System.ComponentModel.LicenseManager.Validate(typeof(PipeServer), this);
      }
      #endregion

      #region Public Properties
      [DefaultValue("RalsaZa 2024 - www.nsoftware.com"), DescriptionAttribute("Information about the component. Click to visit the product web page."), ParenthesizePropertyName(true), Editor("nsoftware.async.RalsaZa.AboutPipeServerTypeEditor, nsoftware.RalsaZa.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")] public string About { 
         // Fixed text; the empty setter discards any assigned value, so serialized values for this
         // property have no effect.
         get { return "RalsaZa 2024 [Build 9716]"; }
         set {}
      }
      

      /// <summary>
      /// Browsable(false) hides the key from the property grid, while the serialization attribute
      /// still lets designer code persist it.
      /// </summary>
      [DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("PipeServer"), DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
      public string RuntimeLicense {
         get {
            // A non-empty cached key wins. A null or empty key triggers a lookup through
            // LicenseHelper; a failure there is swallowed and the getter returns "".
            if (rtk != null && rtk.Length > 0) return rtk;
            try{
               // flags is passed by reference to the lookup but is not read afterwards.
               int flags = 0;
               rtk = LicenseHelper.GetRuntimeLicense(12,typeof(PipeServer),ref flags);
            }catch (Exception e){
            }
            return rtk == null ? "" : rtk;
         }
         set {
            // Null and empty assignments leave the key unchanged. "-" clears it: the first test
            // stores "-" because its length is 1, and the second resets rtk to null.
            if (value != null && value.Length > 0) rtk = value;
            if (value == "-") rtk = null;
         }
      } 
      #endregion
   
      #region RTKCheck
      private void RTKCheck() {
         // After one success no further check runs. If CheckRuntimeLicense throws, rtk_pass stays
         // false and the next caller is checked again. Every async operation and the Listening
         // setter call this before touching the engine.
         if (this.rtk_pass) return; 
         LicenseHelper.CheckRuntimeLicense(12, typeof(PipeServer), rtk); 
         this.rtk_pass = true;
      }
   
      #endregion 
   
      #region Dispose
      /// <summary>
      /// Releases the license before the engine. lob is nulled, so a repeated Dispose skips it,
      /// while obj keeps its reference and is disposed again on each call.
      /// </summary>
      private void MyDispose() {
         if (lob != null) {
            lob.Dispose();
            lob = null;
         }
         if (obj != null) obj.Dispose();
      }
      protected override void Dispose(bool disposing) { 
         try {
            MyDispose();
            // The async methods test this flag to throw ObjectDisposedException, and their finally
            // blocks test it to avoid resetting the disposed engine's token.
            if (!disposed) disposed = true; 
         } finally {
            // Placed in finally so Component's own cleanup, including removal from its container,
            // runs even if MyDispose throws.
            base.Dispose(disposing); 
         }
      } 
      #endregion
      #region Events
                                   
      /// <summary>
      /// Each Fire method builds its event args only when a handler is attached, stamping the
      /// engine's current charset on them. A handler exception is wrapped in a MailException with
      /// code -1 and the handler's message, then raised to OnError and reported to the engine, so
      /// it does not propagate to the raising thread.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireConnected(string connectionId) {
         if (OnConnected != null) {
            PipeServerConnectedEventArgs e = new PipeServerConnectedEventArgs();
            e.Charset = obj.GetCharset();
            e._ConnectionId= connectionId;
            try {
               // The `&` evaluates both comparisons. With invoker null the test is false and the
               // handler runs on the current thread; with invoker equal to the current context it
               // also runs directly, because posting to the same context and waiting would only
               // add a round trip.
               if ((object)invoker != null & invoker != SynchronizationContext.Current) {
                     InvokeEvent(OnConnected, e);
               }
               else OnConnected(this, e);
            }
            catch (Exception ex) {
               MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
               ReportEventError(ce);
               obj.ReportError(ce);
            }
         }
      }
      [DescriptionAttribute("Fired immediately after a connection completes.")]
      public event EventHandler<PipeServerConnectedEventArgs> OnConnected;

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireDataIn(string connectionId, Byte[] text, bool EOL) {
         // Besides the connection, the args carry the received bytes and the EOL flag exactly as
         // passed in by the caller of this method.
         if (OnDataIn != null) {
            PipeServerDataInEventArgs e = new PipeServerDataInEventArgs();
            e.Charset = obj.GetCharset();
            e._ConnectionId= connectionId;
            e._TextB= text;
            e._EOL= EOL;
            try {
               if ((object)invoker != null & invoker != SynchronizationContext.Current) {
                     InvokeEvent(OnDataIn, e);
               }
               else OnDataIn(this, e);
            }
            catch (Exception ex) {
               MailException ce = new MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
               ReportEventError(ce);
               obj.ReportError(ce);
            }
         }
      }
      [DescriptionAttribute("This event is fired when data come in.")]
      public event EventHandler<PipeServerDataInEventArgs> OnDataIn;

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireDisconnected(string connectionId) {
         // Same dispatch and error routing as FireConnected, carrying only the connection id.
         if (OnDisconnected != null) {
            PipeServerDisconnectedEventArgs e = new PipeServerDisconnectedEventArgs();
            e.Charset = obj.GetCharset();
            e._ConnectionId= connectionId;
            try {
               if ((object)invoker != null & invoker != SynchronizationContext.Current) {
                     InvokeEvent(OnDisconnected, e);
               }
               else OnDisconnected(this, e);
            }
            catch (Exception ex) {
               MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
               ReportEventError(ce);
               obj.ReportError(ce);
            }
         }
      }
      [DescriptionAttribute("Fires when a client disconnects.")]
      public event EventHandler<PipeServerDisconnectedEventArgs> OnDisconnected;

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireError(string connectionId, int errorCode, string description) {
         // Carries the engine's error code and description alongside the connection id.
         if (OnError != null) {
            PipeServerErrorEventArgs e = new PipeServerErrorEventArgs();
            e.Charset = obj.GetCharset();
            e._ConnectionId= connectionId;
            e._ErrorCode= errorCode;
            e._Description= description;
            try {
               if ((object)invoker != null & invoker != SynchronizationContext.Current) {
                     InvokeEvent(OnError, e);
               }
               else OnError(this, e);
            }
            catch (Exception ex) {
               // ReportEventError is not called on this path: it would raise OnError again, the
               // handler that just threw, so the failure goes only to the engine.
               MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
               obj.ReportError(ce);
            }
         }
      }
      [DescriptionAttribute("This event fires information about errors during data delivery.")]
      public event EventHandler<PipeServerErrorEventArgs> OnError;

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireReadyToSend(string connectionId) {
         // Raised for the connection that can accept more data; dispatch and error routing match
         // the other Fire methods.
         if (OnReadyToSend != null) {
            PipeServerReadyToSendEventArgs e = new PipeServerReadyToSendEventArgs();
            e.Charset = obj.GetCharset();
            e._ConnectionId= connectionId;
            try {
               if ((object)invoker != null & invoker != SynchronizationContext.Current) {
                     InvokeEvent(OnReadyToSend, e);
               }
               else OnReadyToSend(this, e);
            }
            catch (Exception ex) {
               MailException ce = new MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
               ReportEventError(ce);
               obj.ReportError(ce);
            }
         }
      }
      [DescriptionAttribute("Fired when the component is ready to send data.")]
      public event EventHandler<PipeServerReadyToSendEventArgs> OnReadyToSend;

      /// <summary>
      /// Raises OnError synchronously on the current thread, bypassing invoker, with only the code
      /// and text taken from the wrapped exception; ConnectionId and Charset are left unset.
      /// </summary>
      private void ReportEventError(MailException ce) {
         if (OnError != null) {
            PipeServerErrorEventArgs e = new PipeServerErrorEventArgs();
            e._ErrorCode= ce.GetCode();
            e._Description= ce.GetText();
            this.OnError(this, e);
         }
      }

      [Browsable(true), DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null)]
      public SynchronizationContext InvokeThrough { 
         // Both accessors throw, so invoker cannot be assigned through this property.
         get { throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeServer");}
         set { throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeServer"); }
      }

      /// <summary>
      /// Posts the handler to invoker and blocks the raising thread under syncObj until the posted
      /// call finishes. finished is set in finally, so the wait ends even if the handler throws;
      /// that exception is raised inside the posted delegate and is not caught here.
      /// </summary>
      private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
         bool finished;
         lock(syncObj) {
            finished = false;
            invoker.Post(delegate{
               try {
                  onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
               }
               finally {
                  finished = true;
               }
            }, null);

            // finished is a captured local written by the posted delegate; the loop re-reads it
            // after each 10 ms wait.
            while(!finished) {
               ThreadWaiter.Wait(syncObj, 10);
            }
         }
      }

   #endregion
   
   
   
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
      public object SyncRoot {
         // Both accessors delegate to the engine, which owns the synchronization object.
         get { return obj.GetSyncRoot(); }
         set { obj.SetSyncRoot(value); }
      }

      [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("PipeServer"), DescriptionAttribute("A collection of currently connected clients.")]
      public PipeConnectionMap Connections {
        get { 
             try {
                // Each read wraps a new PipeConnectionMap around the engine's current connections,
                // so callers should not cache it expecting live updates from this property.
                return new PipeConnectionMap(obj.GetConnections());
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("PipeServer"), DescriptionAttribute("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
      public byte[] DefaultEOLB {
        get { 
             try {
                return obj.GetDefaultEOL();
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             try {
// Stores a copy, so later changes to the caller's array do not alter the EOL; null is passed
// through unchanged.
obj.SetDefaultEOL(value != null ? (byte[]) value.Clone() : null);
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      [Browsable(true), DefaultValue(""), Category("PipeServer"), DescriptionAttribute("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
      public String DefaultEOL {
        get { 
             try {
                // String view of the same EOL bytes, decoded and encoded with the engine's
                // charset; changing the charset changes how the same text maps to bytes.
                return EncodingHelper.GetString(obj.GetDefaultEOL(), obj.GetCharset());
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             try {
obj.SetDefaultEOL(EncodingHelper.GetBytes(value, obj.GetCharset()));
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      /// <summary>A method used to set bytes for the <see cref="DefaultEOL"/> property. The parameters value, offset and length indicate the bytes to be used.</summary>
      public void SetDefaultEOL(Byte[] value, int offset, int length) { 
         try {
            // Only the selected range is stored. For example, a 5-byte value with offset 1 and
            // length 2 stores the bytes at indexes 1 and 2.
            obj.SetDefaultEOL(StringHelper.CopyRange(value, offset, length));
         }
         catch (MailException e) {
            throw new RalsaZaException(e, "PipeServer");
         }
      }
      
      [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(2048), Category("PipeServer"), DescriptionAttribute("The property includes the default maximum line length value for inbound connections.")]
      public int DefaultMaxLineLength {
        get { 
             try {
                return obj.GetDefaultMaxLineLength();
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             try {
                // The value is handed to the engine unchanged; this wrapper applies no range
                // check.
                obj.SetDefaultMaxLineLength(value);
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(false), Category("PipeServer"), DescriptionAttribute("This property tells the component whether or not to treat new connections as line oriented.")]
      public bool DefaultSingleLineMode {
        get { 
             try {
                return obj.IsDefaultSingleLineMode();
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             try {
obj.SetDefaultSingleLineMode(value);
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(0), Category("PipeServer"), DescriptionAttribute("This property includes an initial timeout value to be used by incoming connections.")]
      public int DefaultTimeout {
        get { 
             try {
                return obj.GetDefaultTimeout();
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             try {
                obj.SetDefaultTimeout(value);
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false), Category("PipeServer"), DescriptionAttribute("If True, the component accepts incoming connections.")]
      public bool Listening {
        get { 
             try {
                return obj.IsListening();
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             // The license is checked before the engine's listening state changes. The setter does
             // not wait for the task returned by ListenAsync, so only a MailException thrown
             // before that call returns is converted here.
             RTKCheck();
             try {
                 obj.ListenAsync(value);
             }
             catch(MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      
      [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("PipeServer"), DescriptionAttribute("The name of the pipe.")]
      public string PipeName {
        get { 
            try {
                return obj.GetPipeName();
            }
            catch (MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
        set { 
             try {
               // Passed to the engine as given; the empty default from the constructor stays in
               // place until this is set.
               obj.SetPipeName(value); 
             }
             catch (MailException e) {
                throw new RalsaZaException(e, "PipeServer");
             }
        }
      }
      


      
            /// <summary>Sets advanced configuration details</summary>
 public Task<string> Config(string configurationString) {
   // Every short overload in this class forwards to its token-taking version with
   // CancellationToken.None.
   return Config(configurationString, System.Threading.CancellationToken.None);
}
 public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
   // The disposed test comes first because obj still refers to the disposed engine after Dispose.
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   // Snapshot of obj, so the rest of the call, including the finally block, works on a single
   // engine instance.
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   // EnterAsync waits on objLock under the caller's token. entered records whether the gate was
   // taken, and the later Acquire, token hand-off and Exit all depend on it.
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   // These keys are matched exactly and case-sensitively and answered without the engine. Because
   // these returns come before RTKCheck, they work without a runtime license.
   if (configurationString == "NodeID") {
      return NodeIdentity.GetNodeId();
   }
   if (configurationString == "BuildInfo") {
      return "24.0.9716";
   }
   if (configurationString == "MajorVersion") {
      return "24";
   }
   if (configurationString == "LicenseInfo") {
      return LicenseHelper.GetLicenseInfo(12, typeof(PipeServer), rtk, "");
   }
   // For "UseFIPSCompliantAPI=true", the trimmed prefix matches ignoring case and '=' sits at
   // index 19, so FIPS is enabled with rtk and the string still goes on to the engine below. A
   // bare "UseFIPSCompliantAPI" has no '=', skips EnableFips and only reaches the engine.
   if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase)) {
      if (configurationString.IndexOf('=') > 0) {
         LicenseHelper.EnableFips(rtk);
      }
   }
   RTKCheck();
try {
   // The token is lent to the engine only when this call holds objLock; a call that did not enter
   // leaves the engine's current token alone.
   if (entered) localObj.SetCancellationToken(cancellationToken);
   return await localObj.ConfigAsync(configurationString);
}
catch(MailException e) {
   // A TaskCanceledException anywhere in the inner chain escapes as itself; any other
   // MailException is wrapped with the component name.
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   // The token is reset only if this call lent it and the component is not disposed. Exit always
   // runs and is told through entered whether there is anything to release.
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Disconnects an incoming connection</summary>
 public Task Disconnect(string connectionId) {
   return Disconnect(connectionId, System.Threading.CancellationToken.None);
}
 public async Task Disconnect(string connectionId, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // Ends the connection named by connectionId through the engine, following the gate, license and
   // token sequence described for Config.
   await localObj.DisconnectAsync(connectionId);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Processes events from the internal message queue</summary>
 public Task DoEvents() {
   return DoEvents(System.Threading.CancellationToken.None);
}
 public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // Delegates to the engine's DoEventsAsync while objLock is held and the caller's token is lent.
   await localObj.DoEventsAsync();
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Interrupts the wait state when receiving a response</summary>
 public Task Interrupt(string connectionId) {
   return Interrupt(connectionId, System.Threading.CancellationToken.None);
}
 public async Task Interrupt(string connectionId, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // Despite this method's name, the engine call is CloseAsync on the given connection.
   await localObj.CloseAsync(connectionId);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Sends data to a remote connection</summary>
 public Task Send(string connectionId, byte[] text) {
   return Send(connectionId, text, System.Threading.CancellationToken.None);
}
 public async Task Send(string connectionId, byte[] text, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // Send and SendBytes both take a byte array but call different engine methods, SendAsync and
   // SendBytesAsync.
   await localObj.SendAsync(connectionId, text);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Sends binary data to a remote connection</summary>
 public Task SendBytes(string connectionId, byte[] data) {
   return SendBytes(connectionId, data, System.Threading.CancellationToken.None);
}
 public async Task SendBytes(string connectionId, byte[] data, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   await localObj.SendBytesAsync(connectionId, data);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
 public async Task SendBytes(string connectionId, byte[] data, int offset, int lenData) {
   if (disposed) {
      throw new ObjectDisposedException("EPipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("EPipeServer");
   }
   // This range overload takes no token, so it runs the same gate sequence with
   // CancellationToken.None and cannot be cancelled by the caller.
   System.Threading.CancellationToken cancellationToken = System.Threading.CancellationToken.None;
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // offset and lenData are passed to the engine unchecked by this wrapper.
   await localObj.SendRangeAsync(connectionId, data, offset, lenData);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Sends a file to a remote connection</summary>
 public Task SendFile(string connectionId, string fileName) {
   return SendFile(connectionId, fileName, System.Threading.CancellationToken.None);
}
 public async Task SendFile(string connectionId, string fileName, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // fileName is passed to the engine as given; this wrapper does not open or check the file.
   await localObj.SendFileAsync(connectionId, fileName);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Sends a line of text to a remote connection</summary>
 public Task SendLine(string connectionId, string text) {
   return SendLine(connectionId, text, System.Threading.CancellationToken.None);
}
 public async Task SendLine(string connectionId, string text, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // SendLine and SendText both take a string and differ only in the engine method called:
   // SendLineAsync here, SendTextAsync below.
   await localObj.SendLineAsync(connectionId, text);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Sends text to a remote connection</summary>
 public Task SendText(string connectionId, string text) {
   return SendText(connectionId, text, System.Threading.CancellationToken.None);
}
 public async Task SendText(string connectionId, string text, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   await localObj.SendTextAsync(connectionId, text);
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Send data read from the specified stream</summary>
 public Task SetUploadStream(string connectionId, System.IO.Stream stream) {
   return SetUploadStream(connectionId, stream, System.Threading.CancellationToken.None);
}
 public async Task SetUploadStream(string connectionId, System.IO.Stream stream, System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // The caller's stream is wrapped by Packet.FromStream before it reaches the engine.
   await localObj.SetUploadStreamAsync(connectionId, Packet.FromStream(stream));
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Closes all connections and accepts no further connections</summary>
 public Task Shutdown() {
   return Shutdown(System.Threading.CancellationToken.None);
}
 public async Task Shutdown(System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // Shutdown maps to the engine's DisconnectAllAsync.
   await localObj.DisconnectAllAsync();
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Starts listening for incoming connections</summary>
 public Task StartListening() {
   return StartListening(System.Threading.CancellationToken.None);
}
 public async Task StartListening(System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // StartListening calls RestartAsync and waits for it, whereas the Listening setter calls
   // ListenAsync without waiting.
   await localObj.RestartAsync();
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
      
            /// <summary>Stops listening for incoming connections</summary>
 public Task StopListening() {
   return StopListening(System.Threading.CancellationToken.None);
}
 public async Task StopListening(System.Threading.CancellationToken cancellationToken) {
   if (disposed) {
      throw new ObjectDisposedException("PipeServer");
   }
   PipeServer2 localObj = obj;
   if (localObj == null) {
      throw new ObjectDisposedException("PipeServer");
   }
   bool entered = await objLock.EnterAsync(cancellationToken);
   if (entered) objLock.Acquire();
   RTKCheck();
try {
   if (entered) localObj.SetCancellationToken(cancellationToken);
   // Stopping here awaits StopListeningAsync under the gate, whereas setting Listening to false
   // goes through ListenAsync without waiting.
   await localObj.StopListeningAsync();
}
catch(MailException e) {
   CheckCancelException(e);
   throw new RalsaZaException(e, "PipeServer");
}
finally {
   if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
   objLock.Exit(entered);
}
}
       }
}
