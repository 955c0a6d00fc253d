/*
 * Exposes an SMTP client as a designer-friendly component that holds one SmtpEngine in obj and
 * forwards nearly every property and method to it. Engine failures raised as EdiEngineException
 * are rethrown as InEDISmtpException, or as InEDIException for the MessageHeaders and
 * MessageRecipients collections, so callers catch one wrapper family. The engine calls back into
 * the Fire methods. These fill event argument objects, including the engine's charset, and call
 * the subscribed handler, either directly or marshaled through the InvokeThrough control while
 * syncObj is held. The public methods from Config onward first run a guarded n.s call, at most
 * once per instance. The constructor must finish first, because it creates obj and syncObj, which
 * the rest of the class uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using ibe160C;


namespace nsoftware.InEDI {
    /// <summary>
    /// Component that owns the engine, the runtime key and one handler field per event.
    /// DefaultEvent makes OnTransfer the event the designer opens by default. The license provider
    /// attribute names SmtpExtraValues as the provider that LicenseManager.Validate consults for
    /// this type when the constructor validates it.
    /// </summary>
    [System.ComponentModel.DefaultEvent("OnTransfer")]
    [LicenseProviderAttribute(typeof(SmtpExtraValues))]
    public class Smtp : System.ComponentModel.Component, Px, JS {

        /// <summary>
        /// The single engine behind this component. It is assigned in the constructor and stays
        /// null only if creating it throws an EdiEngineException, which the constructor swallows.
        /// Most members dereference it without a null check, and MyDispose disposes it.
        /// </summary>
        private SmtpEngine obj = null;

        /// <summary>
        /// Lock object created in the constructor and given to SmtpEngine, so the engine and the
        /// Fire methods share the same instance. Each Fire method holds it while it waits for a
        /// handler that was marshaled through InvokeThrough.
        /// </summary>
        private object syncObj;

        

    /// <summary>
    /// Runtime license key. It starts as an empty string. The constructor stores any non-null key
    /// argument here, and RuntimeLicense can fill it lazily, replace it, or set it to null when
    /// given "-". Every guarded n.s call receives whatever this field holds at that moment.
    /// </summary>
    private string rtk = "";


        

        /// <summary>
        /// License object returned by LicenseManager.Validate on the constructor's final branch. It
        /// stays null on the other branches, and MyDispose disposes it and clears it.
        /// </summary>
        private System.ComponentModel.License lob = null;

        /// <summary>
        /// One delegate type per event follows. In each one the sender is the Smtp instance,
        /// because every Fire method passes this, and the second argument is a new event-specific
        /// object built for that single call.
        /// </summary>
        public delegate void OnConnectionStatusHandler(object sender, SmtpConnectionStatusEventArgs e);

        public delegate void OnEndTransferHandler(object sender, SmtpEndTransferEventArgs e);


        public delegate void OnErrorHandler(object sender, SmtpErrorEventArgs e);


        public delegate void OnExpandHandler(object sender, SmtpExpandEventArgs e);


        public delegate void OnPITrailHandler(object sender, SmtpPITrailEventArgs e);


        /// <summary>
        /// Handlers of this type can change the Accept value on their argument, and
        /// FireSSLServerAuthentication copies that value back into the array the engine passed in.
        /// </summary>
        public delegate void OnSSLServerAuthenticationHandler(object sender, SmtpSSLServerAuthenticationEventArgs e);


        public delegate void OnSSLStatusHandler(object sender, SmtpSSLStatusEventArgs e);


        public delegate void OnStartTransferHandler(object sender, SmtpStartTransferEventArgs e);


        public delegate void OnTransferHandler(object sender, SmtpTransferEventArgs e);

        

        /// <summary>
        /// Key passed to both LicenseManager.LockContext and UnlockContext in the constructor.
        /// Because it is static and readonly, every Smtp instance locks and unlocks the
        /// LicenseManager context with the same object, and an unlock succeeds only with the key
        /// that locked it.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Handler fields behind the public events. Each stays null until a handler is added. Each
        /// Fire method tests its own field first, so with no subscriber no argument object is built
        /// and nothing is called.
        /// </summary>
        private OnConnectionStatusHandler connectionStatusHandler = null;

        private OnEndTransferHandler endTransferHandler = null;

        /// <summary>
        /// Apart from FireError, each Fire method also reads this field in its catch block, so that
        /// an exception thrown by its own handler is reported as an error event.
        /// </summary>
        private OnErrorHandler errorHandler = null;

        private OnExpandHandler expandHandler = null;

        private OnPITrailHandler piTrailHandler = null;

        private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler = null;

        private OnSSLStatusHandler sslStatusHandler = null;

        private OnStartTransferHandler startTransferHandler = null;

        private OnTransferHandler transferHandler = null;

        
        /// <summary>
        /// Control used to marshal event calls onto the control's thread. While it is null,
        /// handlers run on whatever thread called the Fire method. It is set through InvokeThrough.
        /// </summary>
        private System.Windows.Forms.Control invoker = null;

        private static object httpCtx = null;
        private static object GetHttpContextBase()
        {
            return null;
        }

        private static object GetHttpContext()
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
        /// Becomes true once the runtime key step has run for this instance: in the constructor
        /// when um.T() is true or a key is passed, otherwise at the first guarded public method. No
        /// code resets it, so n.s runs at most once from the guards.
        /// </summary>
        bool rtk_pass = false;

        /// <summary>
        /// Constructors
        /// </summary>
        public Smtp() : this(null, null) { }

        /// <summary>
        /// Passing a key takes the key branch of the main constructor. That branch hands the key to
        /// n.s immediately and sets rtk_pass, so no later guard runs n.s again.
        /// </summary>
        public Smtp(string rtk) : this(null, rtk) { }

        /// <summary>
        /// Used by the designer to add the component to a container. The key stays null, so unless
        /// um.T() is true, licensing falls to the LicenseManager branches.
        /// </summary>
        public Smtp(System.ComponentModel.IContainer container) : this(container, null) { }


        /// <summary>
        /// Builds the engine and pushes default values, then settles the runtime key. The key
        /// handling takes the first case that matches: um.T() true, a non-null rtk, a non-null
        /// GetHttpContext result while the usage mode is Runtime, or else a plain
        /// LicenseManager.Validate. Only the first two cases set rtk_pass here. The other two leave
        /// the n.s call to the first guarded method.
        /// </summary>
        public Smtp(System.ComponentModel.IContainer container, string rtk)
        {
            // Registration happens before anything else can fail, so a component that is later
            // disposed through its container still reaches Dispose(bool) and MyDispose.
            if (container != null)
                container.Add((System.ComponentModel.IComponent)this);
            // Initial property values are pushed into obj here. A EdiEngineException raised by any setter is
            // swallowed, so the remaining setters after the failing one are skipped without any
            // error reaching the caller.
            try
            {
                // The lock is created before the engine because SmtpEngine receives it together
                // with this, and both objects then share it for the component's lifetime.
                syncObj = new object();
                obj = new SmtpEngine(this, syncObj);
                // Integer defaults go through the same int setters that the enum properties use,
                // so AuthMechanism, Importance, Priority and Sensitivity read back as whatever
                // their enums hold for 0, and SSLStartMode as whatever its enum holds for 3.
                // String properties start empty, and Timeout starts at 60.
                obj.SetAuthMechanism(0);
                
                obj.SetBCc("");
                obj.SetCc("");
                obj.SetDeliveryNotificationTo("");
                obj.SetFrom("");
                obj.SetImportance(0);
                obj.SetMailServer("");
                obj.SetMessageText("");
                obj.SetPriority(0);
                obj.SetReadReceiptTo("");
                obj.SetReplyTo("");
                obj.SetReturnPath("");
                obj.SetSendTo("");
                obj.SetSensitivity(0);
                obj.SetSSLStartMode(3);
                
                
                obj.SetSubject("");
                obj.SetTimeout(60);
            }
            catch (EdiEngineException) { }

            // When um.T() returns true, neither the key nor LicenseManager is used. rtk_pass is
            // set, so no guarded method calls n.s for this instance.
            if (um.T()) // design-time; assume licensed
            {
                rtk_pass = true;
                return;
            }

            // Any non-null key takes this branch. It is stored for RuntimeLicense and later use,
            // passed to n.s right away, and rtk_pass is set.
            if (rtk != null)
            {
                this.rtk = rtk;
                n.s(23, typeof(Smtp), rtk);
                rtk_pass = true;
            }
            
            else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
            {
                System.ComponentModel.LicenseContext oldContext = null;
                // Locking on the LicenseManager type keeps other code that locks the same object
                // from swapping CurrentContext while it is temporarily replaced. oldContext is
                // captured inside the lock, so the value restored in finally is the one this
                // thread replaced.
                lock (typeof(System.ComponentModel.LicenseManager))
                {
                    oldContext = System.ComponentModel.LicenseManager.CurrentContext;
                    try
                    {
                        // The temporary context is installed before LockContext runs, because
                        // LicenseManager rejects any change to CurrentContext while the context is
                        // locked.
                        System.ComponentModel.LicenseManager.CurrentContext = new f();
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        // Validate runs against the temporary context. Its License result is not
                        // kept, and the catch below discards any exception thrown inside the try,
                        // so this branch does not stop construction.
                        System.ComponentModel.LicenseManager.Validate(typeof(Smtp), this);
                    }
                    catch (System.Exception)
                    {
                        // no-op; we're checking in their RuntimeLicense
                    }
                    finally
                    {
                        // UnlockContext must come before oldContext is restored. Assigning
                        // CurrentContext while it is still locked throws, so swapping these two
                        // lines would leave the temporary context in place for the whole process.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = oldContext;
                    }
                }
            }
            else
            {
                // Final path. LicenseManager.Validate throws LicenseException when no valid
                // license is granted, and that exception leaves the constructor. On success the
                // returned License is kept so that MyDispose can dispose it.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Smtp), this);
            }
        }


        /// <summary>
        /// Runtime license key (derived automatically from the development license)
        /// </summary>
        [Browsable(false)]
[DefaultValue("")]
        [Category("SMTP")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // When rtk is null or empty, the getter asks n.E for a value, passing a throwaway
            // counter. Any exception leaves rtk as it was. A null result still reads as an empty
            // string, so the getter never returns null.
            get {
                if (rtk == null || rtk.Length <= 0) try { int detcnt = 0; rtk = n.E(23, typeof(Smtp), ref detcnt); } catch (Exception) { }
                return (rtk == null) ? "" : rtk;
            }
            // Null and empty values are ignored and the current key is kept. The value "-" is
            // stored first and then replaced with null, so the next get tries n.E again.
            set { if (value != null && (value.Length > 0)) rtk = value; if (value == "-") rtk = null; }
        }

        

        /// <summary>
        /// Frees resources (including memory) held by Smtp.
        /// </summary>
        private void MyDispose() {
            // lob is cleared after disposal, so a second Dispose skips it. obj is disposed but not
            // cleared, so each later Dispose call reaches obj.Dispose again.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// MyDispose runs whatever the value of disposing. base.Dispose sits in finally, so the
        /// Component's own cleanup, such as removing it from its container, still happens if
        /// disposing the engine or the license throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

    /// <summary>
    /// Information about the component.
    /// </summary>
    [DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
    [Editor(typeof(AboutSmtpTypeEditor), typeof(UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
		public string About {
			// Returns a fixed string. The setter discards its value, so assignments, including any
			// the designer writes, have no effect.
			get {
				return "EDI Integrator 2016 [Build 7259]";
			}
		set {
		}
		}

        /// <summary>
        /// Each add and remove accessor is marked Synchronized, which locks this instance, so
        /// concurrent subscriptions from different threads do not overwrite each other's combined
        /// delegate.
        /// </summary>
        [Description("Fired to indicate changes in connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { connectionStatusHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { connectionStatusHandler-= value; }
        }
        

        [Description("Fired when the message text completes transferring.")]
        public event OnEndTransferHandler OnEndTransfer {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { endTransferHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { endTransferHandler-= value; }
        }
        

        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { errorHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { errorHandler-= value; }
        }
        

        /// <summary>
        /// Handlers are called through FireExpand, which passes them a single address per call.
        /// </summary>
        [Description("Fired for every email address returned by the server when the Expand method is called.")]
        public event OnExpandHandler OnExpand {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { expandHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { expandHandler-= value; }
        }
        

        /// <summary>
        /// FirePITrail passes the direction and message to handlers unchanged.
        /// </summary>
        [Description("Traces the commands sent to the mail server, and the respective replies.")]
        public event OnPITrailHandler OnPITrail {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { piTrailHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { piTrailHandler-= value; }
        }
        

        /// <summary>
        /// The only event whose handler can send a value back. The Accept flag on the argument
        /// object is written into the engine's array after the handler returns.
        /// </summary>
        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { sslServerAuthenticationHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { sslServerAuthenticationHandler-= value; }
        }
        

        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { sslStatusHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { sslStatusHandler-= value; }
        }
        

        [Description("Fired when the message text starts transferring.")]
        public event OnStartTransferHandler OnStartTransfer {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { startTransferHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { startTransferHandler-= value; }
        }
        

        /// <summary>
        /// Named by the class DefaultEvent attribute, so it is the event the designer wires up by
        /// default.
        /// </summary>
        [Description("Fired while the message text gets transferred to MailServer .")]
        public event OnTransferHandler OnTransfer {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { transferHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { transferHandler-= value; }
        }
        
        /// <summary>
        /// Changes take effect at the next Fire call, because each Fire method reads invoker and
        /// its InvokeRequired at the moment the event is raised.
        /// </summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public System.Windows.Forms.Control InvokeThrough {
            get { return this.invoker; }
            set { this.invoker = value; }
        }

        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object SyncRoot {
            // The value is read from the engine through its um view, not from the syncObj field.
            get { return (Object)((um)obj).GetSyncRoot(); }
            // Passes the value to the engine only. The syncObj field of this class is not changed,
            // so the Fire methods keep locking their original object.
            set { obj.SetSyncRoot(value); }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if (connectionStatusHandler != null) {
                SmtpConnectionStatusEventArgs e = new SmtpConnectionStatusEventArgs();
                // Charset is taken from the engine at call time and travels with the argument
                // object alongside the raw values.
                e.Charset = ((um)obj).GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    // InvokeRequired is true when the control's handle belongs to another thread.
                    // Only then is the call marshaled. A Fire call already on the control's thread
                    // calls the handler inline, instead of posting to its own message queue and
                    // waiting on it.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            // BeginInvoke posts the handler with this and the argument object.
                            // syncObj is held for the whole wait, and the loop keeps calling wx.J
                            // with syncObj and 10 until the result reports completion.
                            IAsyncResult res = invoker.BeginInvoke(connectionStatusHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            // EndInvoke rethrows any exception the handler raised on the control's
                            // thread, so a marshaled failure reaches the catch below exactly as a
                            // direct call's failure would.
                            invoker.EndInvoke(res);
                        }
                    } else {
                        connectionStatusHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    // Handler exceptions get code -1. The original exception is passed in first
                    // and its message follows the fixed prefix, so a handler that throws "boom"
                    // becomes "External application error: boom".
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    // The error handler is called directly here, not through invoker. An exception
                    // it throws is not caught, so that exception leaves the Fire method before
                    // obj.z runs.
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    // obj.z receives the wrapped exception after the error event, whether or not
                    // an error handler is subscribed.
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction) {
            if (endTransferHandler != null) {
                SmtpEndTransferEventArgs e = new SmtpEndTransferEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._Direction = direction;
                
                
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(endTransferHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        endTransferHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (errorHandler != null) {
                SmtpErrorEventArgs e = new SmtpErrorEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(errorHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        errorHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireExpand(string address) {
            if (expandHandler != null) {
                SmtpExpandEventArgs e = new SmtpExpandEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._Address = address;
                
                
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(expandHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        expandHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FirePITrail(int direction, string message) {
            if (piTrailHandler != null) {
                SmtpPITrailEventArgs e = new SmtpPITrailEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._Direction = direction;
                e._Message = message;
                
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(piTrailHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        piTrailHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (sslServerAuthenticationHandler != null) {
                SmtpSSLServerAuthenticationEventArgs e = new SmtpSSLServerAuthenticationEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(sslServerAuthenticationHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        sslServerAuthenticationHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
                // This runs after the catch as well, so when a handler throws, whatever Accept
                // held at that point is still returned, unless the error handler throws first.
                accept[0] = e._Accept;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (sslStatusHandler != null) {
                SmtpSSLStatusEventArgs e = new SmtpSSLStatusEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._Message = message;
                
                
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(sslStatusHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        sslStatusHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction) {
            if (startTransferHandler != null) {
                SmtpStartTransferEventArgs e = new SmtpStartTransferEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._Direction = direction;
                
                
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(startTransferHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        startTransferHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
            if (transferHandler != null) {
                SmtpTransferEventArgs e = new SmtpTransferEventArgs();
                e.Charset = ((um)obj).GetCharset();
                e._Direction = direction;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult res = invoker.BeginInvoke(transferHandler, new Object[] { this, e });
                            while (!res.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(res);
                        }
                    } else {
                        transferHandler(this, e);
                    }
                }
                catch (Exception e2) {
                    EdiEngineException e3 = new EdiEngineException(e2, -1, "External application error: " + e2.Message);
                    
                    if (errorHandler != null) {
                    	SmtpErrorEventArgs e4 = new SmtpErrorEventArgs();
                    	e4._ErrorCode = e3.U();
                    	e4._Description = e3.w();
                    	errorHandler(this, e4);
                    }
                    obj.z(e3);
                }
            }
        }
    		/// <summary>
    		///  A set of properties related to firewall access.
    		/// </summary>
    		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SMTP")]
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    		public nsoftware.InEDI.Firewall Firewall {
    			// Each read with non-null settings builds a new Firewall wrapper, so two reads
    			// give two distinct objects. A null from the engine reads as null.
    			get {
    				try {
    					FirewallSettings ret = (FirewallSettings) obj.oo();
    					if (ret != null)
    						return new Firewall(ret);
    					return null;
    				}
                            catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			// A null Firewall is passed to the engine as null. Otherwise the engine receives
    			// the unwrapped settings object.
    			set {
    				try {
    					obj.Bx(value == null ? null : value.Unwrap());
    				}
                            catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    		}
    		/// <summary>
    		/// Designer hook found by the ShouldSerialize naming convention. Firewall is written
    		/// out whenever its getter returns non-null, and each check calls into the engine.
    		/// </summary>
    		[EditorBrowsable(EditorBrowsableState.Never)]
            private Boolean ShouldSerializeFirewall() {
    			return (this.Firewall != null);
    		}
        /// <summary>
        ///  Collection of RFC822-encoded headers of the message.
        /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Collection of RFC822-encoded headers of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public nsoftware.InEDI.HeaderList MessageHeaders {
                // Each read wraps the engine's headers in a new HeaderList, passing true, whereas
                // MessageRecipients passes false. Engine errors here become InEDIException, not
                // InEDISmtpException.
                get {
                    try { return new HeaderList(obj.GetMessageHeaders(), true); }
                    catch (EdiEngineException ex) { throw new InEDIException(ex); }
                }
            }
    /// <summary>
    /// The collection of recipients of the message.
    /// </summary>
    
    [Category("SMTP")]
    [Browsable(true)]
    [Description("The collection of recipients of the message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public nsoftware.InEDI.MessageRecipientList MessageRecipients {
    	get {
    		// Same wrapping as MessageHeaders, but with false as the second argument and a new
    		// MessageRecipientList per read.
    		try { return new MessageRecipientList(obj.GetMessageRecipients(), false); }
    		catch (EdiEngineException ex) { throw new InEDIException(ex); }
    	}
    }

    		
    		/// <summary>
    		///  Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    		/// </summary>
    		
    	[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
        [Category("SMTP")]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Browsable(true)]
    		public Certificate SSLAcceptServerCert{
    			// Same wrap-on-read pattern as Firewall. A non-null engine certificate object
    			// yields a new Certificate on each read.
    			get {
    				try {
    					CertificateObject ret = (CertificateObject) obj.vm();
            				if (ret != null)
            					return new Certificate(ret);
            				return null;
    				}
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			// A null Certificate reaches the engine as null. Any other value is passed
    			// unwrapped.
    			set {
    				try {
    					obj.Tm(value == null ? null : value.Unwrap());
    				}
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    		}
    		/// <summary>
    		/// The certificate is serialized by the designer only while the getter returns
    		/// non-null.
    		/// </summary>
    		[EditorBrowsable(EditorBrowsableState.Never)]
            private Boolean ShouldSerializeSSLAcceptServerCert() {
    			return (this.SSLAcceptServerCert != null);
    		}

    		/// <summary>
    		///  The certificate to be used during SSL negotiation.
    		/// </summary>
    		
    	[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Category("SMTP")]
    [Browsable(true)]
    [Description("The certificate to be used during SSL negotiation.")]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    		public Certificate SSLCert{
    			get {
    				try {
    					CertificateObject ret = (CertificateObject) obj.cW();
            				if (ret != null)
            					return new Certificate(ret);
            				return null;
    				}
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try {
    					obj.cR(value == null ? null : value.Unwrap());
    				}
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    		}
    		[EditorBrowsable(EditorBrowsableState.Never)]
            private Boolean ShouldSerializeSSLCert() {
    			return (this.SSLCert != null);
    		}

    		/// <summary>
    		///  The server certificate for the last established connection.
    		/// </summary>
    		
    	[ReadOnly(true)]
    [Category("SMTP")]
    [Browsable(true)]
    [Description("The server certificate for the last established connection.")]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    		public Certificate SSLServerCert {
    			// Read-only. There is no setter, and ShouldSerializeSSLServerCert returns false,
    			// so the designer never writes it.
    			get {
    				try {
    					CertificateObject ret = (CertificateObject) obj.vQ();
            				if (ret != null)
            					return new Certificate(ret);
            				return null;
    				}
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    		}
    		[EditorBrowsable(EditorBrowsableState.Never)]
            private Boolean ShouldSerializeSSLServerCert() {
    			return false /* ReadOnly */;
    		}

    /// <summary>
    ///  A switch allowing the component to use ESMTP features (SMTP extensions).
    /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("A switch allowing the component to use ESMTP features (SMTP extensions).")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [DefaultValue(true)]
            public bool AllowExtensions {
                // The constructor does not set this, so its initial value is whatever the engine
                // starts with.
                get {
                    try { return obj.GetAllowExtensions(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetAllowExtensions(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        	/// <summary>
    		///  Used when connecting to the mail server.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Used when connecting to the mail server.")]
            
        	[DefaultValue(SmtpAuthMechanisms.amUserPassword)]
            public SmtpAuthMechanisms AuthMechanism {
    			get {
    				// The value comes from obj through its Jz view, while the setter goes through
    				// SetAuthMechanism. Both sides convert by the enum's integer value with no range check.
    				try { return (SmtpAuthMechanisms) ((Jz) obj).d(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try { obj.SetAuthMechanism((int) value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  A comma separated list of addresses for blind carbon copies (optional).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            
            [DefaultValue("")]
            
            [Description("A comma separated list of addresses for blind carbon copies (optional).")]
            public string BCc {
                // The string is passed to the engine as given. This property neither splits nor
                // checks the comma list.
                get {
                    try { return obj.GetBCc(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetBCc(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  A comma separated list of addresses for carbon copies (optional).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            
            [DefaultValue("")]
            
            [Description("A comma separated list of addresses for carbon copies (optional).")]
            public string Cc {
                get {
                    try { return obj.GetCc(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetCc(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  Used to send additional commands directly to the server.
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Used to send additional commands directly to the server.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [DefaultValue("")]
            public string Command {
                // The getter returns an empty string without asking the engine, so reading back a
                // command that was just set gives an empty string. Only the setter reaches obj.
                get {
                    try { return ""; }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetCommand(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        	/// <summary>
    		///  Shows whether the component is connected.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Shows whether the component is connected.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [DefaultValue(false)]
            public bool Connected {
    			// Reads and writes go through different engine members, of and SetConnected.
    			get {
    				try { return obj.of(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try { obj.SetConnected(value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  Email address to send to which to send a delivery notification.
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Email address to send to which to send a delivery notification.")]
            
            [DefaultValue("")]
            public string DeliveryNotificationTo {
                get {
                    try { return obj.GetDeliveryNotificationTo(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetDeliveryNotificationTo(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  The email address of the sender (required).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The email address of the sender (required).")]
            
            [DefaultValue("")]
            public string From {
                // The constructor sets this to an empty string. Whatever is assigned afterwards
                // reaches the engine without any check here.
                get {
                    try { return obj.GetFrom(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetFrom(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        	/// <summary>
    		///  The current status of the component.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The current status of the component.")]
            
            [DefaultValue(true)]
            [ReadOnly(true)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public bool Idle {
    			// Read-only and hidden from serialization. Each read asks the engine through
    			// IsIdle.
    			get {
    				try { return obj.IsIdle(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
        	/// <summary>
    		///  Importance of the mail message (optional).
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Importance of the mail message (optional).")]
            
        	[DefaultValue(SmtpImportances.miUnspecified)]
            public SmtpImportances Importance {
    			// The enum and the engine's int are cast in both directions without checks, so an
    			// integer the enum does not name comes back as that raw value.
    			get {
    				try { return (SmtpImportances) obj.GetImportance(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try { obj.SetImportance((int) value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            
            
            
                        /// <summary>
    		///  The last reply from the server.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The last reply from the server.")]
            
            [DefaultValue("")]
            [ReadOnly(true)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public string LastReply {
    			// Read through obj's Jz view, the same view that AuthMechanism reads from.
    			get {
    				try { return ((Jz) obj).H(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            [DefaultValue("")]
            public string LocalHost {
                get {
                    try { return obj.GetLocalHost(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetLocalHost(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        	/// <summary>
    		///  The server port for SMTP (default 25).
    		/// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("The server port for SMTP (default 25).")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
        	[DefaultValue(25)]
            public int MailPort {
    			// Unlike Timeout, the port is not set by the constructor. No range check happens
    			// here, so any int, including a negative value or one above 65535, reaches the
    			// engine.
    			get {
    				try { return obj.GetMailPort(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try { obj.SetMailPort(value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  The name or address of a mail server (mail relay).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The name or address of a mail server (mail relay).")]
            
            [DefaultValue("")]
            public string MailServer {
                get {
                    try { return obj.GetMailServer(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetMailServer(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }
        	/// <summary>
    		///  Provides a way to set the raw message content.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Provides a way to set the raw message content.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            public byte[] MessageB {
    			get {
    				try { return obj.GetMessageB(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				// The setter clones the array, so later changes to the caller's array do not
    				// reach the stored message. A null value is passed to the engine as null, and
    				// the getter makes no copy of its own.
    				try { obj.SetMessageB(value == null ? null : (byte[]) value.Clone()); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  Provides a way to set the raw message content.
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Provides a way to set the raw message content.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            [DefaultValue("")]
            public string Message {
                // String view of the same bytes as MessageB. The getter passes the engine bytes
                // and charset to Kb.U, and the setter passes the string and charset to Kb.b, so
                // both properties share one stored value.
                get {
                    try { return Kb.U(obj.GetMessageB(), ((um)obj).GetCharset()); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                // The charset is read at assignment time. A later charset change does not convert
                // bytes that were already stored.
                set {
                    try { obj.SetMessageB(Kb.b(value, ((um)obj).GetCharset())); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        				/// <summary>
        		///  Provides a way to set the raw message content.
        		/// </summary>
        		public void SetMessage(byte[] value, int offset, int length) {
        			// Stores the result of Pb.o over value, offset and length through the same
        			// engine setter as MessageB. No bounds check happens here.
        			try { obj.SetMessageB(Pb.o(value, offset, length)); }
        			catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
        		}
            /// <summary>
            ///  Date of the mail message (optional).
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Date of the mail message (optional).")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            [DefaultValue("*")]
            public string MessageDate {
                // DefaultValue is "*", but the constructor does not set this, so the initial value
                // comes from the engine.
                get {
                    try { return obj.GetMessageDate(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetMessageDate(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        	/// <summary>
    		///  String representation of RFC822-encoded headers of the message.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("String representation of RFC822-encoded headers of the message.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [DefaultValue("")]
            [ReadOnly(true)]
            public string MessageHeadersString {
    			// Read-only string form of the headers, fetched from the engine on each read
    			// rather than built from MessageHeaders here.
    			get {
    				try { return obj.GetMessageHeadersString(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  The Message Identifier for the message.
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            
            [DefaultValue("*")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Description("The Message Identifier for the message.")]
            public string MessageId {
                get {
                    try { return obj.GetMessageId(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetMessageId(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  The full text of the message to send (without headers).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The full text of the message to send (without headers).")]
            
            [DefaultValue("")]
            public string MessageText {
                // The constructor sets this to an empty string. It uses different engine accessors
                // from Message and MessageB.
                get {
                    try { return obj.GetMessageText(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetMessageText(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            
            /// <summary>
            ///  An RFC 822 compliant string consisting of extra headers.
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("An RFC 822 compliant string consisting of extra headers.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            [DefaultValue("")]
            public string OtherHeaders {
                get {
                    try { return obj.GetOtherHeaders(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetOtherHeaders(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  A password for logon to the MailServer .
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("A password for logon to the MailServer .")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            [DefaultValue("")]
            public string Password {
                // Hidden from designer serialization, so a password entered in the designer is not
                // written into generated code.
                get {
                    try { return obj.GetPassword(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetPassword(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

        	/// <summary>
    		///  Priority of the mail message (optional).
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Priority of the mail message (optional).")]
            
        	[DefaultValue(SmtpPriorities.epUnspecified)]
            public SmtpPriorities Priority {
    			// Cast in both directions like Importance. The constructor stores 0 through the
    			// int setter.
    			get {
    				try { return (SmtpPriorities) obj.GetPriority(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try { obj.SetPriority((int) value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  Email address to send a read receipt to.
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Email address to send a read receipt to.")]
            
            [DefaultValue("")]
            public string ReadReceiptTo {
                get {
                    try { return obj.GetReadReceiptTo(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetReadReceiptTo(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  A mail address to which to reply (optional).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("A mail address to which to reply (optional).")]
            
            [DefaultValue("")]
            public string ReplyTo {
                get {
                    try { return obj.GetReplyTo(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetReplyTo(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  Sets the Return-Path to be used for sending email.
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Sets the Return-Path to be used for sending email.")]
            
            [DefaultValue("")]
            public string ReturnPath {
                get {
                    try { return obj.GetReturnPath(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetReturnPath(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  A comma separated list of addresses for destinations (required).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("A comma separated list of addresses for destinations (required).")]
            
            [DefaultValue("")]
            public string SendTo {
                get {
                    try { return obj.GetSendTo(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    // Passed to the engine as given, like BCc and Cc. The constructor sets this to
                    // an empty string.
                    try { obj.SetSendTo(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            /// <summary>
            ///  Sensitivity of the mail message (optional).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Sensitivity of the mail message (optional).")]
            
            [DefaultValue(SmtpSensitivities.esUnspecified)]
            public SmtpSensitivities Sensitivity {
                get {
                    // Cast in both directions without a range check, and set to 0 by the
                    // constructor.
                    try { return (SmtpSensitivities) obj.GetSensitivity(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetSensitivity((int) value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }
            /// <summary>
            ///  Whether TLS/SSL is enabled.
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("Whether TLS/SSL is enabled.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [DefaultValue(false)]
            public bool SSLEnabled {
            	// Read and written separately from SSLStartMode. Nothing in this class keeps the
            	// two in step.
            	get {
            		try { return obj.GetSSLEnabled(); }
            		catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            	}
            	set {
            		try { obj.SetSSLEnabled(value); }
            		catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            	}
            }
        	/// <summary>
    		///  Determines how the component starts the SSL negotiation.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("Determines how the component starts the SSL negotiation.")]
            
        	[DefaultValue(SmtpSSLStartModes.sslNone)]
            public SmtpSSLStartModes SSLStartMode {
    			// The constructor writes 3 through the same int setter. The getter casts whatever
    			// int the engine holds.
    			get {
    				try { return (SmtpSSLStartModes) obj.GetSSLStartMode(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				try { obj.SetSSLStartMode((int) value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            
            /// <summary>
            ///  The subject of the mail message (optional).
            /// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("The subject of the mail message (optional).")]
            
            [DefaultValue("")]
            public string Subject {
                get {
                    try { return obj.GetSubject(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetSubject(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }
        	/// <summary>
    		///  A timeout for the component.
    		/// </summary>
            [Category("SMTP")]
            [Browsable(true)]
            [Description("A timeout for the component.")]
            
            [DefaultValue(60)]
            public int Timeout {
    			get {
    				// The value is read through obj's Jt view and written through SetTimeout. The
    				// constructor sets 60, which matches the declared default.
    				try { return ((Jt) obj).GetTimeout(); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
    			set {
    				// The value is passed as is. This property does not check for zero or negative
    				// values.
    				try { obj.SetTimeout(value); }
    				catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
    			}
            }
            /// <summary>
            ///  A user identifier to login as in the MailServer .
            /// </summary>
            [Category("SMTP")]
            [Browsable(false)]
            [Description("A user identifier to login as in the MailServer .")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            
            [DefaultValue("")]
            public string User {
                // Hidden from serialization, like Password, so it is not written out by the
                // designer.
                get {
                    try { return obj.GetUser(); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
                set {
                    try { obj.SetUser(value); }
                    catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
                }
            }

            
            
        	
    		/// <summary>
    		/// Retrieves configuration information.
    		/// </summary>
            public string Config(string configurationString) {
                // The first guarded call passes the current rtk, which may be empty or null, to
                // n.s and then sets rtk_pass so later calls skip this step. Every method from here
                // down opens with the same guard.
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }

                // Only the exact, case-sensitive string "NodeID" is answered by J.m() without
                // reaching the engine. Any other spelling goes to the engine.
                if (configurationString == "NodeID")
                {
                    return J.m();                
                }

                // All other configuration strings are handled by the engine through its um view,
                // and its result is returned unchanged.
                try { return ((um)obj).Config(configurationString); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }
            /// <summary>
            /// Connects to the MailServer  (optional).
            /// </summary>
            public void Connect() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // All work is done by obj. Its EdiEngineException errors are rethrown as InEDISmtpException, with
                // the original kept as the inner cause by the constructor argument.
                try { obj.Connect(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Disconnects from the mail server.
            /// </summary>
            public void Disconnect() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // Engine errors leave as InEDISmtpException. Other exception types pass through
                // unwrapped.
                try { obj.Disconnect(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Processes events from the internal message queue.
            /// </summary>
            public void DoEvents() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // Runs on the calling thread. Any Fire callbacks the engine makes during this call
                // follow the invoker rules of the Fire methods.
                try { obj.DoEvents(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Gets a list of email addresses corresponding to the MailBox  or Email Alias provided.
            /// </summary>
            public void Expand(string emailAddress) {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // No value is returned here. The address is passed to the engine, and any results
                // reach callers only through the event path.
                try { obj.Expand(emailAddress); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// This method aborts the transfer of message in operation.
            /// </summary>
            public void Interrupt() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                try { obj.cI(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Processes the items queued in the given directory.
            /// </summary>
            public void ProcessQueue(string queueDir) {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // The directory string is passed to the engine as given, with no check here.
                try { obj.ProcessQueue(queueDir); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Queues a message for delivery.
            /// </summary>
            public string Queue(string queueDir) {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // Returns the engine's string result unchanged. An engine failure is wrapped, so
                // no partial result is returned.
                try { return obj.Queue(queueDir); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Resets the component to its initial state. This method deletes the current values for all of the message items, including the message headers.
            /// </summary>
            public void Reset() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // Forwards to the engine's ca member. This class clears none of its own fields
                // here: rtk, rtk_pass, invoker and the event handlers keep their values.
                try { obj.ca(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Resets the MessageHeaders property. This deletes all of the current headers that have been specified.
            /// </summary>
            public void ResetHeaders() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // Affects only the engine's header state. MessageHeaders reads will reflect it,
                // because each read wraps fresh engine data.
                try { obj.ResetHeaders(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Composes and sends the message to the Mail Server or direct to Email addess.
            /// </summary>
            public void Send() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // Uses the message state built up through the properties above. Any transfer
                // events the engine raises during the send arrive through the Fire methods.
                try { obj.Send(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Sends the message to the Terminal &amp; Email Server (where needed).
            /// </summary>
            public void SendToTerminalAndEmail() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                try { obj.SendToTerminalAndEmail(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Sends the message to the Terminal only.
            /// </summary>
            public void SendToTerminalOnly() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                try { obj.SendToTerminalOnly(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            /// <summary>
            /// Sends the message either to the Email Server or Terminal (not Both).
            /// </summary>
            public void SendToTerminalOrEmail() {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                try { obj.SendToTerminalOrEmail(); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }
            /// <summary>
            /// Sets the message to send through a stream.
            /// </summary>
            public void SetMessageStream(Stream messageStream) {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // The stream is cast to EngineStream before it is passed on. Any stream that is not a EngineStream
                // fails the cast with InvalidCastException, which the EdiEngineException handler does not catch. A
                // null stream passes the cast as null.
                try { obj.SetMessageStream((EngineStream) messageStream); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }
            /// <summary>
            /// Verifies the given email address is valid and reachable.
            /// </summary>
            public void Verify(string emailAddress) {
                if (!rtk_pass) {
                    n.s(23, typeof(Smtp), rtk);
                    rtk_pass = true;
                }
                // The address is passed to the engine as given. Engine failures leave as
                // InEDISmtpException.
                try { obj.Verify(emailAddress); }
                catch (EdiEngineException ex) { throw new InEDISmtpException(ex); }
            }

            

    }

}
