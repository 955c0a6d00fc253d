/*
 * Presents a POP mail client as a designer-friendly component by wrapping one client object, obj.
 * Most public properties and all the mail methods forward to obj and turn its EngineException into
 * IPWorksPopException. The constructor creates obj together with a shared lock object and applies
 * default settings. It then validates a license by one of three paths, and RTKCheck guards each
 * method and the forwarding part of Config. The client reaches the Fire methods through the
 * IpwCore.IPopEvents interface this class implements. Each Fire method builds an argument object
 * and calls subscribers, either inline or through InvokeEvent on the chosen
 * SynchronizationContext, and hands handler failures back to obj.
 */
#pragma warning disable 0114

using System;   
using System.ComponentModel;   
using System.IO;   
using System.Threading;   
using System.Threading.Tasks;   
using System.ComponentModel;    
using System.ComponentModel.Design;   
using System.Security.Cryptography;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
    /// <summary>
    /// LicenseManager.Validate, called from the constructor, takes its license provider from this
    /// attribute. DefaultEvent marks OnTransfer as the event a designer opens by default.
    /// </summary>
    [LicenseProviderAttribute(typeof(PopExtraValues))]
    [DefaultEvent("OnTransfer")]
    public class Pop : System.ComponentModel.Component, IpwCore.IPopEvents, IpwCore.IComponentHost
    {     
        /// <summary>
        /// Returns the cached httpCtx if it is set, otherwise whatever GetHttpContextBase gives.
        /// Any exception becomes null, so a failure here only sends the constructor to its last
        /// licensing branch instead of aborting construction.
        /// </summary>
        static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Returns null as shown. While httpCtx is also null, GetHttpContext yields null, and the
        /// constructor skips its runtime-context branch.
        /// </summary>
        static object GetHttpContextBase()
        {
            return null;
        }
        
        /// <summary>
        /// Static, so one value serves every Pop instance. It is read only through GetHttpContext.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>Pop constructor.</summary>
        public Pop() : this(null,null) { }
        /// <summary>Pop constructor.</summary>
        public Pop(string rtk) : this(null,rtk) { }
        /// <summary>Pop constructor.</summary>
        public Pop(System.ComponentModel.IContainer container) : this(container,null) { }
        /// <summary>
        /// Becomes true only after Licensing.Verify has returned inside RTKCheck. It belongs to
        /// each instance, so each component verifies its key until the first success and then skips
        /// the check.
        /// </summary>
        bool rtk_pass = false;
        /// <summary>Pop constructor.</summary>
        public Pop(System.ComponentModel.IContainer container, string rtk)
        {
            // Adding the component to a container ties its Dispose to the container's lifetime,
            // because disposing a Container disposes the components it holds.
            if (container != null) container.Add(this);
            
            //try-catch MakeObject (native library errors are thrown as exception)
            try {
                // The lock object must exist before PopClient is created, because the client
                // receives it. InvokeEvent later locks the same object and passes it to the event
                // pump.
                syncObj = new object();
                // The client is given this component, which implements IpwCore.IPopEvents and
                // IComponentHost, together with the shared lock object.
                obj = new IpwCore.PopClient(this, syncObj);
                // Defaults are pushed one setter at a time. If any call throws EngineException,
                // the remaining setters are skipped, the empty catch drops the exception, and
                // construction still goes on to licensing.
                obj.SetProductName("IPWorks");
                obj.SetBuildNumber("8668");
                obj.SetAuthMechanism(0);
                obj.SetIncludeHeaders(false);
                obj.SetLocalFile("");
                obj.SetMailServer("");
                // MaxLines starts at 0, matching the DefaultValue attribute on the MaxLines
                // property, so a designer treats the fresh value as unchanged and does not
                // serialize it.
                obj.SetMaxLines(0);
                // MessageNumber starts at 1, the same value its DefaultValue attribute declares.
                obj.SetMessageNumber(1);
                obj.SetPassword("");
                obj.SetSSLProvider(0);
                obj.SetSSLStartMode(3);
                // Timeout starts at 60, matching the Timeout property's DefaultValue, so designer
                // serialization leaves it out unless it is changed.
                obj.SetTimeout(60);
                obj.SetUser("");

            } catch (IpwCore.EngineException ex) {}

            // An explicit runtime key takes priority. It is stored and verified at once,
            // LicenseManager is not consulted, and lob stays null.
            if (rtk != null) {
                this.rtk = rtk;
                // On success this sets rtk_pass, so later method calls skip Verify. If Verify
                // throws, the exception leaves the constructor unwrapped.
                RTKCheck();
            } else if (GetHttpContext() != null &&
                System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {

                // Locking on the LicenseManager type object serializes this swap of the
                // process-wide CurrentContext with any other code that locks the same type object.
                lock (typeof(LicenseManager)) {
                    // The previous context is saved first so the finally block can restore it
                    // whatever Validate does.
                    LicenseContext currentContext = LicenseManager.CurrentContext;
                    try {
                        // Validation runs under a runtime context from the core library instead of
                        // the ambient one. LockContext with the static key then stops other code
                        // from replacing CurrentContext until the matching UnlockContext.
                        LicenseManager.CurrentContext = new IpwCore.RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        // Any failure here, including a LicenseException, is swallowed by the
                        // empty catch. The returned License is not kept, so lob stays null on this
                        // path.
                        LicenseManager.Validate(typeof(nsoftware.IPWorks.Pop), this);
                    } catch (Exception e) {
                    } finally {
                        // Unlocking must come before restoring CurrentContext, because
                        // LicenseManager refuses to change CurrentContext while the context is
                        // locked.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = currentContext;
                    }
                }
            } else {
                // Default path: Validate throws LicenseException when no valid license can be
                // granted, which aborts construction. A granted License is kept in lob until
                // MyDispose releases it.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorks.Pop), this);
            }
        }
        
        /// <summary>About information for the Pop component.</summary>
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("IPWorks 2022 - www.componentvendor.example")][Editor("nsoftware.IPWorks.AboutPopTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")][ParenthesizePropertyName(true)]
        public String About
        {
            // A fixed string built into the code, not read from obj.
            get { return "IPWorks 2022 [Build 8668]"; }
            // Assignments are discarded, so About always reads back the fixed string whatever a
            // designer or caller stores.
            set { }
        }
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        public string    RuntimeLicense
        {
            // The getter is lazy: it returns a known key or tries to obtain one, and it never
            // returns null.
            get { 
                // A non-empty key is returned unchanged. Only a null or empty key triggers the
                // lookup below.
                if (rtk != null && rtk.Length > 0) return rtk; 
                // GetRuntimeKey may fill rtk. cfg is passed by reference and ignored afterwards,
                // and any exception is swallowed, so this call cannot make the getter throw.
                try { int cfg = 0; rtk = IpwCore.Licensing.GetRuntimeKey(24, typeof(Pop), ref cfg);
                    } catch (Exception e) {}
                // If the lookup failed or produced null, callers get an empty string rather than
                // null.
                return rtk ?? "";
            }
            // Null or empty values leave the key as it was. The single character "-" clears it: it
            // is first stored as rtk, then replaced by null, so "-" gives rtk "-" and then rtk
            // null. Changing the key does not reset rtk_pass, so after one successful RTKCheck a
            // newly set key is not verified again.
            set	{
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-") rtk = null;
            }
        }

        /// <summary>
        /// Every public mail method and Config (for keys not answered locally) call this first. It
        /// sits outside their try blocks, so whatever Verify throws reaches the caller unwrapped.
        /// </summary>
        private void RTKCheck()
        {
            if (!rtk_pass)
            {
                // Verify receives the current rtk, which may be null if no key was given or found.
                // rtk_pass is set only after Verify returns, so a throwing Verify leaves the flag
                // false and the next call tries again.
                IpwCore.Licensing.Verify(24, typeof(Pop), rtk);
                rtk_pass = true;
            }
        }
        
        /// <summary>
        /// Releases the license object and the client. Dispose calls it whether or not disposing is
        /// true.
        /// </summary>
        private void MyDispose()
        {
            // lob is set to null after disposal, so a repeated Dispose does not dispose the same
            // License twice.
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            // The cast to object makes this a plain reference test that bypasses any == operator
            // PopClient might define. obj is not set to null, so each later Dispose calls
            // obj.Dispose again.
            if ((object)obj != null) obj.Dispose();
        }

        /// <summary>
        /// This runs on both the explicit-dispose and finalizer paths of Component.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The finally block ensures base.Dispose still runs if MyDispose throws, while the
            // exception still propagates afterwards.
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        // ----------------- Event Handling --------------
        /// <summary>This event is fired to indicate changes in the connection state.</summary>
        [Description("This event is fired to indicate changes in the connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus;
        /// <summary>This event is fired to indicate changes in the connection state.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
        {
            // Argument objects are built only when someone has subscribed. With no handlers the
            // call does nothing and obj.GetCharset is not read. Every Fire method below follows
            // this same shape.
            if (OnConnectionStatus != null) {
                PopConnectionStatusEventArgs e = new PopConnectionStatusEventArgs();
                // Each argument object carries obj's current charset alongside the raw values the
                // client passed in.
                e.Charset = obj.GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;
     
                try {
                    // InvokeEvent is used only when InvokeThrough is set and the calling thread is
                    // not already running under that same SynchronizationContext. Otherwise
                    // handlers run inline on the thread that raised the event.
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnConnectionStatus, e);
                    }
                    else OnConnectionStatus(this, e);
                } catch(Exception ex) {
                    // A handler exception is wrapped with code -1 and the handler's message,
                    // reported to OnError subscribers through ReportEventError, and then handed to
                    // obj through SetEventError. The Fire method itself does not rethrow.
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>This event is fired when the message completes transferring.</summary>
        [Description("This event is fired when the message completes transferring.")]
        public event OnEndTransferHandler OnEndTransfer;
        /// <summary>This event is fired when the message completes transferring.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction)
        {
            // Same dispatch and error path as FireConnectionStatus. direction is copied into the
            // arguments unchanged.
            if (OnEndTransfer != null) {
                PopEndTransferEventArgs e = new PopEndTransferEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnEndTransfer, e);
                    }
                    else OnEndTransfer(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>Information about errors during data delivery.</summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        /// <summary>Information about errors during data delivery.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Same dispatch as the other Fire methods, carrying the client's error code and
            // description.
            if (OnError != null) {
                PopErrorEventArgs e = new PopErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnError, e);
                    }
                    else OnError(this, e);
                } catch(Exception ex) {
                    // Unlike the other Fire methods, this catch skips ReportEventError. Reporting
                    // would raise OnError again from inside a failing OnError handler, so the
                    // wrapped error goes only to SetEventError.
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>This event is fired for every message header being retrieved.</summary>
        [Description("This event is fired for every message header being retrieved.")]
        public event OnHeaderHandler OnHeader;
        /// <summary>This event is fired for every message header being retrieved.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeader(string field, string value)
        {
            // Same pattern as the other Fire methods, raised with one header field name and its
            // value per call.
            if (OnHeader != null) {
                PopHeaderEventArgs e = new PopHeaderEventArgs();
                e.Charset = obj.GetCharset();
                e._Field = field;
                e._Value = value;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnHeader, e);
                    }
                    else OnHeader(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the Header event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .</summary>
        [Description("This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
        public event OnMessageListHandler OnMessageList;
        /// <summary>This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireMessageList(int messageNumber, string messageUID, int messageSize)
        {
            // Same pattern, raised per listed message with its number, UID and size exactly as the
            // client passes them.
            if (OnMessageList != null) {
                PopMessageListEventArgs e = new PopMessageListEventArgs();
                e.Charset = obj.GetCharset();
                e._MessageNumber = messageNumber;
                e._MessageUID = messageUID;
                e._MessageSize = messageSize;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnMessageList, e);
                    }
                    else OnMessageList(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the MessageList event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>Traces the commands sent to the mail server, and the respective replies.</summary>
        [Description("Traces the commands sent to the mail server, and the respective replies.")]
        public event OnPITrailHandler OnPITrail;
        /// <summary>Traces the commands sent to the mail server, and the respective replies.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePITrail(int direction, string message)
        {
            // Same pattern, carrying the direction and the text of one protocol line for tracing.
            if (OnPITrail != null) {
                PopPITrailEventArgs e = new PopPITrailEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;
                e._Message = message;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnPITrail, e);
                    }
                    else OnPITrail(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the PITrail event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>Fired after the server presents its certificate to the client.</summary>
        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
        /// <summary>Fired after the server presents its certificate to the client.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            // accept is a one-element array so the handlers' decision can flow back to the caller;
            // only element 0 is read or written.
            if (OnSSLServerAuthentication != null) {
                PopSSLServerAuthenticationEventArgs e = new PopSSLServerAuthenticationEventArgs();
                e.Charset = obj.GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // Handlers start from the caller's current decision and may change it.
                e._Accept = accept[0];
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnSSLServerAuthentication, e);
                    }
                    else OnSSLServerAuthentication(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
                // The value is copied back after the try/catch, so a choice a handler made before
                // throwing is still returned. With no subscribers the array is left untouched.
                // InvokeEvent blocks until the handler has run, so the value read here is final.
                accept[0] = e._Accept;
            }
        }
        /// <summary>Shows the progress of the secure connection.</summary>
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;
        /// <summary>Shows the progress of the secure connection.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message)
        {
            // Same pattern, carrying one status message from the secure-connection setup.
            if (OnSSLStatus != null) {
                PopSSLStatusEventArgs e = new PopSSLStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._Message = message;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnSSLStatus, e);
                    }
                    else OnSSLStatus(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>This event is fired when the message starts transferring.</summary>
        [Description("This event is fired when the message starts transferring.")]
        public event OnStartTransferHandler OnStartTransfer;
        /// <summary>This event is fired when the message starts transferring.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction)
        {
            // Same pattern as FireEndTransfer, raised when a transfer begins.
            if (OnStartTransfer != null) {
                PopStartTransferEventArgs e = new PopStartTransferEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnStartTransfer, e);
                    }
                    else OnStartTransfer(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }
        /// <summary>This event is fired when the message is transferred from MailServer .</summary>
        [Description("This event is fired when the message is transferred from MailServer .")]
        public event OnTransferHandler OnTransfer;
        /// <summary>This event is fired when the message is transferred from MailServer .</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL)
        {
            // Same pattern, raised per chunk with running byte count, percentage, the chunk bytes
            // and the EOL flag as the client supplies them.
            if (OnTransfer != null) {
                PopTransferEventArgs e = new PopTransferEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                e._TextB = text;
                e._EOL = EOL;
     
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                    {
                      InvokeEvent(OnTransfer, e);
                    }
                    else OnTransfer(this, e);
                } catch(Exception ex) {
                    IpwCore.EngineException upe = new IpwCore.EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: "+ex.Message);
                    ReportEventError(upe);
                    obj.SetEventError(upe);
                }
            }
        }

        /// <summary>
        /// Raises OnError directly on the current thread. It bypasses InvokeThrough and leaves
        /// Charset unset, using the wrapped exception's code and description, and does nothing when
        /// no one has subscribed.
        /// </summary>
        void ReportEventError(IpwCore.EngineException ce) {
            if (OnError != null) {
                PopErrorEventArgs e = new PopErrorEventArgs();
                e._ErrorCode = ce.GetCode();
                e._Description = ce.GetDescription();
                OnError(this, e);
            }
        }

        // ----------- Unsafe Event & Broken Delegate Handling ------------

        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        [DefaultValue(null)]
        public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }
        /// <summary>
        /// Null by default, which makes every Fire method call its handlers on whatever thread
        /// raised the event.
        /// </summary>
        SynchronizationContext invoker;
        /// <summary>
        /// Marshals one handler call onto invoker and blocks the raising thread until it has run.
        /// This keeps events in order and lets the Fire method see changes a handler made to the
        /// arguments, such as Accept.
        /// </summary>
        void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
        {
            // Holding syncObj for the whole post-and-wait keeps concurrent dispatches from
            // overlapping. The same object was given to PopClient in the constructor and is passed
            // to the pump below.
            lock(syncObj)
            {
                // Both locals are captured by the posted lambda, which writes them on the
                // context's thread while this thread polls them.
                bool finished = false;
                System.Exception handlerError = null;

                /* Invoke the client-code and block current thread until the invokation is complete. */
                invoker.Post((obj) =>
                    {
                        try
                        {
                            // The handler runs with this component as sender. Its exceptions
                            // are kept and rethrown after the wait, and reach the catch block in
                            // the Fire method that called InvokeEvent.
                            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs as EventArgs});
                        }
                        catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
                        finally
                        {
                            // Set in the finally block so the wait loop below ends even when the
                            // handler throws.
                            finished = true;
                        }
                    }
                , null);

                /* While waiting for invokation to complete, keep pumping messages */
                while (!finished)
                {
                    // Pump receives the shared lock object and the value 10 on each pass until the
                    // posted callback has run. invoker must actually run posted callbacks, or this
                    // loop keeps going.
                    IpwCore.EventPump.Pump(syncObj, 10);
                }
                // DynamicInvoke wraps a handler's exception in TargetInvocationException, which is
                // why InnerException was taken. Only the handler's own exception reaches the
                // calling Fire method's catch block.
                if (handlerError != null) throw handlerError;
            }
        }

        // ------------- End Unsafe Event & Broken Delegate Handling -------------

        // ------------- Start SyncRoot Snippet -------------
        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot {
            // The value is stored and read on obj, not in this component.
            get { return obj.GetSyncRoot(); }
            set { obj.SetSyncRoot(value); }
        }
        // ------------- End SyncRoot Snippet -------------


        /// <summary>This property includes the authentication mechanism to be used when connecting to the mail server.</summary>
        [DefaultValue(PopAuthMechanisms.amUserPassword)]
        [Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
        [Category("POP")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PopAuthMechanisms AuthMechanism {
            get { 
                try { 
                    // The client's integer is cast to the enum. A value with no named member still
                    // casts without error, because C# enum casts are unchecked.
                    return (PopAuthMechanisms)obj.GetAuthMechanism();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // The enum's underlying integer is sent as it is. Any rejection comes from obj
                    // as EngineException and is rethrown as IPWorksPopException.
                    obj.SetAuthMechanism((int)value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>Used to send additional commands directly to the server.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("POP")]
        [DefaultValue("")]
        [Description("Used to send additional commands directly to the server.")]
        [Obsolete("Please use the SendCommand method instead.")]
        public string    Command
        {
            // The getter always returns an empty string and never consults obj. Only assignments
            // reach the client.
            get {
                try { 
                    return "";
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Forwards the text to the client without RTKCheck, unlike the SendCommand
                    // method.
                    obj.SetCommand(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This shows whether the component is connected.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("POP")]
        [DefaultValue(false)]
        [Description("This shows whether the component is connected.")]
        public bool    Connected
        {
            get {
                try { 
                    return obj.IsConnected();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // The value goes straight to obj.SetConnected without RTKCheck, unlike the
                    // Connect and Disconnect methods.
                    obj.SetConnected(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>A set of properties related to firewall access.</summary>
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("A set of properties related to firewall access.")]
        [Browsable(true)]
        public Firewall Firewall {
            get {
                try { 
                    // Each read wraps the client's FirewallData in a new Firewall, so two reads
                    // give different instances. Null data gives null.
                    IpwCore.FirewallData a = obj.GetFirewall();
                    return(a == null ? null : new Firewall(a));
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // null is passed through as null. Otherwise the data that Unwrap returns is
                    // handed to obj.
                    obj.SetFirewall(value != null ? value.Unwrap() : null);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>
        /// Designers find ShouldSerializeFirewall by naming convention and call it to decide
        /// whether to write the property. Because it reads the property, an engine error surfaces
        /// here as IPWorksPopException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeFirewall() { return this.Firewall != null; }

        /// <summary>The current status of the component.</summary>
        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("POP")]
        [DefaultValue(true)]
        [Description("The current status of the component.")]
        public bool    Idle
        {
            get {
                try { 
                    // Read-only pass-through of the client's idle state. There is no setter, so
                    // designers show it read-only.
                    return obj.IsIdle();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property instructs the component to include the headers in the MessageText and LocalFile.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("This property instructs the component to include the headers in the MessageText and LocalFile.")]
        [DefaultValue(false)]
        [Category("POP")]
        [Browsable(true)]
        public bool    IncludeHeaders
        {
            get {
                try { 
                    return obj.GetIncludeHeaders();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Stored on obj. The summary says it affects MessageText and LocalFile; this
                    // wrapper only forwards the flag.
                    obj.SetIncludeHeaders(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>The last reply from the server.</summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("POP")]
        [Description("The last reply from the server.")]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string    LastReply
        {
            get {
                try { 
                    // Read-only. Whatever obj last recorded is returned, which starts as whatever
                    // the client holds.
                    return obj.GetLastReply();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
        [Category("POP")]
        [Browsable(true)]
        [Description("This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).")]
        public string    LocalFile
        {
            get {
                try { 
                    return obj.GetLocalFile();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Forwarded to obj without a path check. The constructor starts it as an empty
                    // string.
                    obj.SetLocalFile(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
        [Category("POP")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DefaultValue("")]
        public string LocalHost {

            get {
                try {
                    // Hidden from serialization, so a designer never writes a LocalHost value into
                    // generated code even though it is browsable.
                    return obj.GetLocalHost();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetLocalHost(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the server port for POP (default 110).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(110)]
        [Browsable(false)]
        [Description("This property includes the server port for POP (default 110).")]
        [Category("POP")]
        public int     MailPort
        {
            get {
                try { 
                    // The constructor never sets MailPort, so its first value comes from obj.
                    // DefaultValue 110 only tells the designer which value counts as unchanged.
                    return obj.GetMailPort();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Forwarded without range checks here. Invalid ports are for obj to reject
                    // through EngineException.
                    obj.SetMailPort(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the name or address of a mail server (internet post office server).</summary>
        [Browsable(true)]
        [Category("POP")]
        [Description("This property includes the name or address of a mail server (internet post office server).")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string    MailServer
        {
            get {
                try { 
                    return obj.GetMailServer();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetMailServer(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the maximum number of message lines other than headers to retrieve.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
        [Category("POP")]
        [Browsable(true)]
        [Description("This property includes the maximum number of message lines other than headers to retrieve.")]
        public int     MaxLines
        {
            get {
                try { 
                    // The constructor sets 0, which matches DefaultValue.
                    return obj.GetMaxLines();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetMaxLines(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property provides the raw message content.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Category("POP")]
        [ReadOnly(true)] 
        [Description("This property provides the raw message content.")]
        public byte[]    MessageB
        {
            get {
                try { 
                    // Returns the byte array obj gives, with no decoding. Message decodes the same
                    // bytes.
                    return obj.GetMessage();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property provides the raw message content.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Category("POP")]
        [DefaultValue("")]
        [Description("This property provides the raw message content.")]
        public string    Message
        {
            get {
                try { 
                    // Decodes obj.GetMessage with the charset current at the moment of the read.
                    // Changing the charset between reads changes the text returned for the same
                    // bytes.
                    return IpwCore.TextCodec.Decode(obj.GetMessage(), obj.GetCharset());
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the value of the CC header of the last retrieved message.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [Category("POP")]
        [ReadOnly(true)] 
        [DefaultValue("")]
        [Description("This property includes the value of the CC header of the last retrieved message.")]
        public string    MessageCc
        {
            get {
                try { 
                    // Read-only pass-through of a header value the client holds.
                    return obj.GetMessageCc();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the number of messages in the mailbox.</summary>
        [DefaultValue(0)]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Description("This property includes the number of messages in the mailbox.")]
        public int     MessageCount
        {
            get {
                try { 
                    // Read-only count kept by obj. It is hidden from serialization because it
                    // reflects server state, not a setting.
                    return obj.GetMessageCount();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the value of the date header of the last retrieved message.</summary>
        [Browsable(true)]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)] 
        [DefaultValue("")]
        [Description("This property includes the value of the date header of the last retrieved message.")]
        public string    MessageDate
        {
            get {
                try { 
                    return obj.GetMessageDate();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the value of the from header of the last retrieved message.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("POP")]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Description("This property includes the value of the from header of the last retrieved message.")]
        public string    MessageFrom
        {
            get {
                try { 
                    return obj.GetMessageFrom();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes a collection of the message headers as retrieved from the server.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("POP")]
        [Description("This property includes a collection of the message headers as retrieved from the server.")]
        public HeaderList	MessageHeaders {
            get {
                try { 
                    // A new HeaderList is built around the client's header data on every read. The
                    // second argument is passed as true here and for MessageRecipients.
                    return new HeaderList(obj.GetMessageHeaders(), true);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes a string representation of the full headers of the message as retrieved from the server.</summary>
        [Browsable(true)]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)] 
        [DefaultValue("")]
        [Description("This property includes a string representation of the full headers of the message as retrieved from the server.")]
        public string    MessageHeadersString
        {
            get {
                try { 
                    // Returns the client's single-string form of the headers, beside the
                    // structured MessageHeaders collection.
                    return obj.GetMessageHeadersString();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the current (selected) message.</summary>
        [Browsable(true)]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(1)]
        [Description("This property includes the current (selected) message.")]
        public int     MessageNumber
        {
            get {
                try { 
                    // The constructor sets 1, matching the DefaultValue attribute.
                    return obj.GetMessageNumber();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Forwarded without checks. Out-of-range numbers are for obj to reject.
                    obj.SetMessageNumber(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes a collection of recipients for the current message.</summary>
        [Category("POP")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("This property includes a collection of recipients for the current message.")]
        public MessageRecipientList	MessageRecipients {
            get {
                try { 
                    // Like MessageHeaders, each read builds a new MessageRecipientList around the
                    // client's data.
                    return new MessageRecipientList(obj.GetMessageRecipients(), true);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the value of the Reply-To header of the last retrieved message.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("POP")]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Description("This property includes the value of the Reply-To header of the last retrieved message.")]
        public string    MessageReplyTo
        {
            get {
                try { 
                    return obj.GetMessageReplyTo();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the size in bytes of the current message.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Category("POP")]
        [DefaultValue(0)]
        [Obsolete("Please use the QueryMessageSize method instead.")]
        [Description("This property includes the size in bytes of the current message.")]
        public int     MessageSize
        {
            get {
                try { 
                    // The Obsolete attribute only produces a compiler warning at call sites. The
                    // value still comes from obj as an int, while QueryMessageSize returns long.
                    return obj.GetMessageSize();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the value of the Subject header of the last retrieved message.</summary>
        [Browsable(true)]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [ReadOnly(true)] 
        [Description("This property includes the value of the Subject header of the last retrieved message.")]
        public string    MessageSubject
        {
            get {
                try { 
                    return obj.GetMessageSubject();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the full text of the message as retrieved from the server.</summary>
        [Browsable(true)]
        [Category("POP")]
        [ReadOnly(true)] 
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Description("This property includes the full text of the message as retrieved from the server.")]
        public string    MessageText
        {
            get {
                try { 
                    // Read-only pass-through of the client's message text.
                    return obj.GetMessageText();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the value of the To header of the last retrieved message.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Category("POP")]
        [Description("This property includes the value of the To header of the last retrieved message.")]
        public string    MessageTo
        {
            get {
                try { 
                    return obj.GetMessageTo();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the unique identifier of the message as specified by the server.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("POP")]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Obsolete("Please use the QueryMessageUID method instead.")]
        [Description("This property includes the unique identifier of the message as specified by the server.")]
        public string    MessageUID
        {
            get {
                try { 
                    // Obsolete in favor of QueryMessageUID but still forwarded to obj. No RTKCheck
                    // runs on this path.
                    return obj.GetMessageUID();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the password for the mailbox user.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("POP")]
        [Browsable(true)]
        [Description("This property includes the password for the mailbox user.")]
        [DefaultValue("")]
        public string    Password
        {
            get {
                try { 
                    // Returns the password obj holds. The constructor starts it as an empty
                    // string.
                    return obj.GetPassword();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetPassword(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("POP")]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLAcceptServerCert {
            get {
                try { 
                    // Same wrapper pattern as Firewall: each read builds a new Certificate, and
                    // null data gives null.
                    IpwCore.CertificateData a = obj.GetSSLAcceptServerCert();
                    return(a == null ? null : new Certificate(a));
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // null clears the setting. Otherwise the certificate's unwrapped data is given
                    // to obj.
                    obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>
        /// The designer writes this certificate only when one is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

        /// <summary>The certificate to be used during SSL negotiation.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("POP")]
        [Browsable(true)]
        [Description("The certificate to be used during SSL negotiation.")]
        [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLCert {
            get {
                try { 
                    // Each read builds a new Certificate around the client's data. Null data gives
                    // null.
                    IpwCore.CertificateData a = obj.GetSSLCert();
                    return(a == null ? null : new Certificate(a));
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetSSLCert(value != null ? value.Unwrap() : null);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>
        /// The designer writes this certificate only when one is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSSLCert() { return SSLCert != null; }

        /// <summary>Whether TLS/SSL is enabled.</summary>
        [Browsable(false)]
        [Category("POP")]
        [DefaultValue(false)]
        [Description("Whether TLS/SSL is enabled.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SSLEnabled {
            // Browsable(false) and Hidden, so designers neither show nor serialize it. It still
            // forwards to obj.
            get {
                try {
                    return obj.GetSSLEnabled();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetSSLEnabled(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This specifies the SSL/TLS implementation to use.</summary>
        [DefaultValue(PopSSLProviders.sslpAutomatic)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("This specifies the SSL/TLS implementation to use.")]
        [Category("POP")]
        public PopSSLProviders SSLProvider {
            get {
                try { 
                    // The same unchecked int-to-enum cast as AuthMechanism.
                    return (PopSSLProviders)obj.GetSSLProvider();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetSSLProvider((int)value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>The server certificate for the last established connection.</summary>
        [Category("POP")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The server certificate for the last established connection.")]
        [ReadOnly(true)] 
        public Certificate SSLServerCert {
            get {
                try { 
                    // Read-only. It is rebuilt on each read from whatever certificate obj holds,
                    // or null.
                    IpwCore.CertificateData a = obj.GetSSLServerCert();
                    return(a == null ? null : new Certificate(a));
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>
        /// Always false: the property has no setter, so a serialized value would have nothing to be
        /// loaded back into.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSSLServerCert() { return false; }

        /// <summary>Determines how the component starts the SSL negotiation.</summary>
        [Category("POP")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(PopSSLStartModes.sslNone)]
        [Description("Determines how the component starts the SSL negotiation.")]
        public PopSSLStartModes SSLStartMode {
            get {
                try { 
                    // Unchecked cast of the client's integer, as with the other enum properties.
                    return (PopSSLStartModes)obj.GetSSLStartMode();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Sent as the enum's integer. The constructor starts this at 3.
                    obj.SetSSLStartMode((int)value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>A timeout for the component.</summary>
        [Category("POP")]
        [Browsable(true)]
        [DefaultValue(60)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A timeout for the component.")]
        public int     Timeout
        {
            get {
                try { 
                    return obj.GetTimeout();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    // Forwarded without checks. Zero or negative values are left for obj to
                    // handle.
                    obj.SetTimeout(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes cumulative size in bytes of messages in the mailbox (including headers).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("POP")]
        [Browsable(true)]
        [ReadOnly(true)] 
        [Obsolete("Please use the QueryTotalSize method instead.")]
        [DefaultValue(0L)]
        [Description("This property includes cumulative size in bytes of messages in the mailbox (including headers).")]
        public long    TotalSize
        {
            get {
                try { 
                    // Obsolete in favor of QueryTotalSize. Both return long, and both come from
                    // obj.
                    return obj.GetTotalSize();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        /// <summary>This property includes the user identifier for the mailbox.</summary>
        [Browsable(true)]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
        [Description("This property includes the user identifier for the mailbox.")]
        public string    User
        {
            get {
                try { 
                    // Returns the user obj holds. The constructor starts it as an empty string.
                    return obj.GetUser();
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
            set {
                try {
                    obj.SetUser(value);
                } catch (IpwCore.EngineException ex) {
                    throw new IPWorksPopException(ex);
                }
            }
        }

        // ------------- Start Config Snippet -------------
        /// <summary>Sets or retrieves a configuration setting.</summary>
	  
        public string Config(string configurationString) {
            // Four exact, case-sensitive keys are answered locally, without RTKCheck or obj.
            // NodeID and LicenseInfo come from the core library, and the two version keys return
            // fixed strings.
            if (configurationString == "NodeID") return IpwCore.NodeInfo.GetNodeId();
            else if (configurationString == "BuildInfo") return "22.0.8668";
            else if (configurationString == "MajorVersion") return "22";
            else if (configurationString == "LicenseInfo") return IpwCore.Licensing.GetLicenseInfo(24, typeof(Pop), rtk, "");

            // For "UseFIPSCompliantAPI=true", TrimStart leaves it as is, the case-insensitive
            // prefix matches, and '=' is at index 19, which is greater than 0. A bare
            // "UseFIPSCompliantAPI" read has no '=' and skips this step. A null input skips it as
            // well.
            if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                // EnableFips receives the current key before the setting itself is forwarded to
                // obj.
                IpwCore.Licensing.EnableFips(rtk);
            }
            // RTKCheck runs only for keys not answered above. Its exceptions pass through
            // unwrapped because it sits outside the try.
            RTKCheck();
            // Everything else, reads and writes alike, is handled by obj.Config. Its engine errors
            // come back as IPWorksPopException.
            try { return obj.Config(configurationString); }
            catch (IpwCore.EngineException e) { throw new IPWorksPopException(e); }
        }
        // ------------- End Config Snippet -------------

        /// <summary>Connects to the mail-server, and authenticates the user (see AuthMechanism for authentication mechanisms). After authentication process is complete, it returns a welcome message (a part of the reply from the mail-server).</summary>
        public void Connect()
        {
            // RTKCheck sits outside the try, so license failures reach the caller as they are,
            // while engine errors from obj are wrapped. Every method below has this same order.
            RTKCheck();
            try {
                // Uses the server, port, user, password, AuthMechanism and SSL settings already
                // stored on obj. Nothing is passed as an argument.
                obj.Connect();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Deletes the current message.</summary>
        public void Delete()
        {
            RTKCheck();
            try {
                // Takes no argument, so it acts on whatever message obj currently has selected.
                obj.Delete();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Breaks the connection to the mail-server.</summary>
        public void Disconnect()
        {
            RTKCheck();
            try {
                // Guarded by RTKCheck like the other methods, so with an unverified key even
                // disconnecting throws before reaching obj.
                obj.Disconnect();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Processes events from the internal message queue.</summary>
        public void DoEvents()
        {
            RTKCheck();
            try {
                // Forwarded to obj after RTKCheck. Events it processes arrive through the Fire
                // methods.
                obj.DoEvents();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Interrupt the current method.</summary>
        public void Interrupt()
        {
            RTKCheck();
            try {
                // Also guarded by RTKCheck, so the license check runs before obj is asked to stop
                // the current operation.
                obj.Interrupt();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Retrieves the message sizes for the messages in the mailbox.</summary>
        public void ListMessageSizes()
        {
            RTKCheck();
            try {
                // Returns void, so whatever it lists can reach callers only through events such as
                // OnMessageList or through properties.
                obj.ListMessageSizes();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Retrieves the unique identifiers for the messages in the mailbox.</summary>
        public void ListMessageUIDs()
        {
            RTKCheck();
            try {
                // Returns void like ListMessageSizes. Per-message results come back through
                // events, not a return value.
                obj.ListMessageUIDs();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Converts a date-time string to local time.</summary>
        public string LocalizeDate(string dateTime)
        {
            RTKCheck();
            try {
                // The string is passed to obj unchanged, and obj's result is returned as it is.
                return obj.LocalizeDate(dateTime);
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Retrieves the size of the current message.</summary>
        public long QueryMessageSize()
        {
            RTKCheck();
            try {
                // Returns long, unlike the obsolete int MessageSize property.
                return obj.QueryMessageSize();
            } catch (IpwCore.EngineException e) { throw new IPWorksPopException(e); }
        }

        /// <summary>Retrieves the unique ID of the current message.</summary>
        public string QueryMessageUID()
        {
            RTKCheck();
            try {
                // Returns the client's value for the selected message.
                return obj.QueryMessageUID();
            } catch (IpwCore.EngineException e) { throw new IPWorksPopException(e); }
        }

        /// <summary>Retrieves the cumulative size of all messages in the mailbox.</summary>
        public long QueryTotalSize()
        {
            RTKCheck();
            try {
                // Returns long, like the obsolete TotalSize property.
                return obj.QueryTotalSize();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Resets the session and discards all messages marked for deletion.</summary>
        public void Reset()
        {
            RTKCheck();
            try {
                // Forwarded after RTKCheck. The session effects are those of obj.Reset.
                obj.Reset();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Retrieves the current message from the server.</summary>
        public void Retrieve()
        {
            RTKCheck();
            try {
                // Takes no argument and acts on the message obj has selected. Output options such
                // as LocalFile, IncludeHeaders and MaxLines are read from obj, not passed here.
                obj.Retrieve();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Retrieves the message headers for the current message.</summary>
        public void RetrieveHeaders()
        {
            RTKCheck();
            try {
                // Like Retrieve, it acts on obj's selected message and passes nothing.
                obj.RetrieveHeaders();
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Sends an arbitrary command to the remote server.</summary>
        public void SendCommand(string command)
        {
            RTKCheck();
            try {
                // The command text goes to obj unchanged. The obsolete Command property setter is
                // the other route.
                obj.SendCommand(command);
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>Sets the stream to which the body of the message will be written.</summary>
        public void SetMessageStream(System.IO.Stream messageStream)
        {
            RTKCheck();
            try {
                // Only the stream reference is handed to obj; this wrapper neither opens nor
                // disposes it.
                obj.SetMessageStream(messageStream);
            } catch (IpwCore.EngineException ex) {
                throw new IPWorksPopException(ex);
            }
        }

        /// <summary>
        /// Static and shared by every Pop instance as the key for LockContext and UnlockContext.
        /// The same object must be used for both calls.
        /// </summary>
        private static readonly object licenseManagerLock = new object();


        // ----- Delegate declaration for OnConnectionStatus -----
        /// <summary>Delegate declaration for OnConnectionStatus</summary>
        public delegate void OnConnectionStatusHandler(
                object	sender,
                PopConnectionStatusEventArgs e
        );

        // ----- Delegate declaration for OnEndTransfer -----
        /// <summary>Delegate declaration for OnEndTransfer</summary>
        public delegate void OnEndTransferHandler(
                object	sender,
                PopEndTransferEventArgs e
        );

        // ----- Delegate declaration for OnError -----
        /// <summary>Delegate declaration for OnError</summary>
        public delegate void OnErrorHandler(
                object	sender,
                PopErrorEventArgs e
        );

        // ----- Delegate declaration for OnHeader -----
        /// <summary>Delegate declaration for OnHeader</summary>
        public delegate void OnHeaderHandler(
                object	sender,
                PopHeaderEventArgs e
        );

        // ----- Delegate declaration for OnMessageList -----
        /// <summary>Delegate declaration for OnMessageList</summary>
        public delegate void OnMessageListHandler(
                object	sender,
                PopMessageListEventArgs e
        );

        // ----- Delegate declaration for OnPITrail -----
        /// <summary>Delegate declaration for OnPITrail</summary>
        public delegate void OnPITrailHandler(
                object	sender,
                PopPITrailEventArgs e
        );

        // ----- Delegate declaration for OnSSLServerAuthentication -----
        /// <summary>Delegate declaration for OnSSLServerAuthentication</summary>
        public delegate void OnSSLServerAuthenticationHandler(
                object	sender,
                PopSSLServerAuthenticationEventArgs e
        );

        // ----- Delegate declaration for OnSSLStatus -----
        /// <summary>Delegate declaration for OnSSLStatus</summary>
        public delegate void OnSSLStatusHandler(
                object	sender,
                PopSSLStatusEventArgs e
        );

        // ----- Delegate declaration for OnStartTransfer -----
        /// <summary>Delegate declaration for OnStartTransfer</summary>
        public delegate void OnStartTransferHandler(
                object	sender,
                PopStartTransferEventArgs e
        );

        // ----- Delegate declaration for OnTransfer -----
        /// <summary>Delegate declaration for OnTransfer</summary>
        public delegate void OnTransferHandler(
                object	sender,
                PopTransferEventArgs e
        );


        /// <summary>
        /// Created in the constructor and disposed in MyDispose. Nearly every member reads or
        /// writes through it.
        /// </summary>
        private IpwCore.PopClient obj;
        /// <summary>
        /// The lock object shared by PopClient and InvokeEvent, and passed to the event pump.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// The runtime key, set by the constructor or RuntimeLicense and passed to Verify,
        /// GetLicenseInfo and EnableFips.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Holds a License only on the constructor's default path. It stays null on the other paths
        /// and is cleared by MyDispose.
        /// </summary>
        private System.ComponentModel.License lob;
    }

}
