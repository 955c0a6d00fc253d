using System;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using sbx220w = nsoftware.NSConfig.NSConfig220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The Messagetimestampverifier component is used to verify electronic signatures created according to the RFC 5544 standard.
    /// </summary>
    /// <remarks>
    /// The Messagetimestampverifier component is used for verification of messages timestamped according to the RFC 5544 standard.<br />
    /// <br />
    /// The component is useful in applications that need to validate message or detached timestamps. Messagetimestampverifier uses Certificate objects to represent individual certificates, and CertificateList objects to represent certificate lists.
    /// </remarks>
    [LicenseProvider(typeof(MessagetimestampverifierExtraValues))]
    [DefaultEvent("OnNotification")]
    public class Messagetimestampverifier : System.ComponentModel.Component, IDisposable, sbx220w.bf, sbx220w.za {

        /// <summary>
        /// Every public member forwards to this object, and all property getters and setters go
        /// through it directly.
        /// </summary>
        private sbx220w.bU obj;
        private Object syncObj;
        private String rtk;
        private readonly static Object licenseManagerLock = new Object();
        private static Object GetHttpContextBase()  { return null; }
        private static Object httpCtx = null; 

        private static Object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
        private License lob;
        /// <summary>
        /// Creates an instance of Messagetimestampverifier with the default license key.
        /// </summary>
        public Messagetimestampverifier() : this((IContainer)null, (String)null) {}
        
        /// <summary>
        /// Creates an instance of Messagetimestampverifier with the given license key.
        /// </summary>
        public Messagetimestampverifier(String rtk) : this((IContainer)null, rtk) {}
        
        /// <summary>
        /// Creates an instance of Messagetimestampverifier within the given container.
        /// </summary>
        public Messagetimestampverifier(System.ComponentModel.IContainer container) : this(container, (String)null) {}

        /// <summary>
        /// True once the constructor has registered the key. It stays false after the
        /// LicenseManager branches, so the first Config, DoAction, Verify or VerifyDetached call
        /// then registers with whatever key is stored in rtk, which may be null.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Creates an instance of Messagetimestampverifier from the specified container and with the specified license key.
        /// </summary>
        public Messagetimestampverifier(System.ComponentModel.IContainer container, String rtk) {
          // Added first so that a container disposes this instance along with its other
          // components.
          if (container != null) container.Add(this);
          sbx220w.c.L();
          // These calls are the same ones the DataFile, FIPSMode, InputFile and OutputFile setters
          // make, so a new instance starts with empty paths and FIPSMode off. This matches the
          // DefaultValue attributes on those properties.
          try {
            // The same lock object is handed to the inner object and is taken by the Fire methods
            // while marshalling handlers onto the InvokeThrough control.
            syncObj = new Object();
            obj = new sbx220w.bU(this, syncObj);
            obj.f("");
            obj.d(false);
            obj.a("");
            obj.d("");
          } catch (sbx220w.zi) { }
          // When this check passes, no key is stored and the component counts as registered
          // without one. When an explicit key is given, it is stored so RuntimeLicense returns it
          // unchanged.
          if (sbx220w.Qyy.H()) { rtk_pass = true; } else
          if (rtk != null) { this.rtk = rtk; sbx220w.f.L(274, typeof(Messagetimestampverifier), rtk); rtk_pass = true; sbx220w.c.A(rtk); } 
          else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
              // LicenseManager.CurrentContext is process-wide, so the swap below is serialized on
              // the LicenseManager type. This keeps two instances built on different threads from
              // overwriting each other's context.
              bool lockTaken = false;
              try {
                  Monitor.Enter(typeof(LicenseManager), ref lockTaken);
                  // The previous context is saved so that it is put back even if validation
                  // throws.
                  System.ComponentModel.LicenseContext currentContext = LicenseManager.CurrentContext;
                  try {
                      LicenseManager.CurrentContext = new sbx220w.O();
                      // Locking the context stops other code from replacing it while this type is
                      // validated.
                      LicenseManager.LockContext(licenseManagerLock);
                      // This branch never assigns lob, so MyDispose has nothing to release for
                      // instances created here.
                      LicenseManager.Validate(typeof(Messagetimestampverifier), this);
                      return;
                  }
                  catch (Exception) {
                      return;
                  }
                  finally {
                      // The unlock must come before the restore. LicenseManager refuses to change
                      // CurrentContext while the context is locked, so reversing these two lines
                      // would throw inside finally.
                      LicenseManager.UnlockContext(licenseManagerLock);
                      LicenseManager.CurrentContext = currentContext;
                  }
              }
              finally {
                  // Exit only if Enter actually took the lock. Otherwise Monitor.Exit would throw
                  // SynchronizationLockException.
                  if (lockTaken) Monitor.Exit(typeof(LicenseManager));
              }
          } else lob = LicenseManager.Validate(typeof(Messagetimestampverifier), this);}
          /// <summary>
          /// lob is set to null after disposal so that a second Dispose call does not dispose the
          /// license again.
          /// </summary>
          private void MyDispose() {if (lob != null) {lob.Dispose(); lob = null;} if (obj != null) obj.Dispose();}

        /// <summary>
        /// Getter: a cached non-empty key is returned as is; otherwise a key is looked up and, if
        /// found, cached and applied. The getter never returns null. Setter: "-" clears the key and
        /// applies an empty one, while null or "" leaves the current key untouched.
        /// </summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Category("MessageTimestampVerifier")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense { get { if (rtk != null && rtk.Length > 0) return rtk; try { int rsl = 0; rtk = sbx220w.f.S(274, typeof(Messagetimestampverifier), ref rsl); } catch (Exception) {} if (!string.IsNullOrEmpty(rtk)) { sbx220w.c.A(rtk); } return rtk == null ? "" : rtk;} set {if (value == "-") { rtk = null; sbx220w.c.A(""); } else if (value != null && value.Length > 0) { rtk = value; sbx220w.c.A(rtk);}}}
        /// <summary>
        /// MyDispose runs inside try so that base.Dispose always runs, even when releasing the
        /// license or inner object throws. base.Dispose also removes the component from its
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing) {try {MyDispose();} finally {base.Dispose(disposing);}}

        /// <summary>
        ///   Information about the component. Click to visit the product web page.
        /// </summary>
        /// <remarks>
        ///   This property returns information about the component.
        ///   If this property is clicked in the properties window, your site's webpage on SecureBlackbox(tm) will be loaded.
        ///   Note that this property is read-only and it is not available at design time.
        /// <!-- #plugin << docScr << -->
        ///   <h2 class="property">When This Property Is Used</h2>
        ///   This property is read-only and cannot be set at design time, so it will never be serialized into code.<br />
        ///   Clicking this property at design time will load the component website.<br />
        /// <!-- #plugin >> -->
        /// </remarks>
        [DefaultValue ("SecureBlackbox 2022 - www.nsoftware.com")]
        [ParenthesizePropertyName (true)]
        [Description ("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutMessagetimestampverifierTypeEditor), typeof(UITypeEditor))]
        public string About { get { return "SecureBlackbox 2022 [Build 8874]"; } set { } }

        /// <summary>
        /// Handler lists for the three public events. They are read directly by the Fire methods,
        /// so no other field holds subscribers.
        /// </summary>
        private OnSupercoreInterceptHandler ajz;
        public delegate void OnSupercoreInterceptHandler(object sender, MessagetimestampverifierSupercoreInterceptEventArgs e);
        
        private OnErrorHandler aka;
        public delegate void OnErrorHandler(object sender, MessagetimestampverifierErrorEventArgs e);
        
        private OnNotificationHandler akb;
        public delegate void OnNotificationHandler(object sender, MessagetimestampverifierNotificationEventArgs e);

        /// <summary>
        ///   Allows to work with underlying SBB component.
        /// </summary>
        /// <remarks>
        ///   <para>This event fires for each SBB event caught from the SBB component. Both generic type events and type-specific events are fired. 
        ///   Upon the arrival of every event, the SBB component's event dispatcher will assemble all necessary parameters and schedule events to be fired.
        ///   Several events can be scheduled and fired as the result of processing of a single incoming network packet. Every event contains ID and parameters:
        ///   all IDs are declared in the notifications.h file in the SBB SDK, type-specific and generic-type parameters can be found in notifications.h as well.
        ///   The 'id' is a string indicating the type of the event passed. The 'sbbObj' parameter is the pointer to the underlying SBB library object. 
        ///   The library object is of somewhat limited functionality until it is fully initialized inside SecureBlackbox(tm). However arbitrary configuration settings can be
        ///   adjusted in this events handler by using the provided custom versions of config() and setConfig() functions. 
        ///   <!-- #plugin << docSummary << --> </para>
        ///   <para><style type="text/css"> tbody {vertical-align: top;} </style> <table width="100%" cellpadding="0" cellspacing="0" border="0" bgcolor="EEEeFF">
        ///   <tr>
        ///     <td align="left"> <a href="mBlackboxObjectModel.htm">See This Section For Additional Information.</a> </td>
        ///     <td> <a href="mBlackboxObjectModel.htm" class="fkey">[F1]</a> </td>
        ///     <td align="right" width="100%"> <a href="qSupercoreDescription.htm" class="lalink">Opening the SBB Config Wizard</a> </td>
        ///     <td> <a href="qSupercoreDescription.htm"><img src="images/blue.small.up.arrow.gif" width="19" height="18" border="0" class="toolimage" /></a> </td>
        ///   </tr>
        ///   </table><!-- #plugin >> --></para>
        /// </remarks>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept {
          // Lock-free subscribe. The new list is built from a snapshot and published only if the
          // field still holds that snapshot; otherwise the loop retries with the current value.
          // This keeps concurrent adds and removes from losing each other's handlers.
          add {OnSupercoreInterceptHandler handler = ajz; OnSupercoreInterceptHandler prevHandler; 
            do { prevHandler = handler; OnSupercoreInterceptHandler newHandler = (OnSupercoreInterceptHandler)Delegate.Combine(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange(ref ajz, newHandler, prevHandler); }
            while (handler != prevHandler);} 
          // Same compare-and-swap retry as add, using Delegate.Remove. Removing a handler that was
          // never added leaves the list unchanged.
          remove {OnSupercoreInterceptHandler handler = ajz; OnSupercoreInterceptHandler prevHandler; 
            do { prevHandler = handler; OnSupercoreInterceptHandler newHandler = (OnSupercoreInterceptHandler)Delegate.Remove(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange(ref ajz, newHandler, prevHandler); }
            while (handler != prevHandler);}
          }

        /// <summary>
        ///   Information about errors during PKCS#7 message encryption.
        /// </summary>
        /// <remarks>
        ///   The component fires this event to provide information about the errors happened during PKCS#7 message encryption and decryption.
        ///   The 'ErrorCode' is an error code. The 'Description' is a textual description of the error.
        ///   <!-- #plugin << docSummary << --> </remarks>
        [Description("Information about errors during PKCS#7 message encryption.")]
        public event OnErrorHandler OnError {
          // Same compare-and-swap pattern as OnSupercoreIntercept.
          add {OnErrorHandler handler = aka; OnErrorHandler prevHandler; 
            do { prevHandler = handler; OnErrorHandler newHandler = (OnErrorHandler)Delegate.Combine(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange(ref aka, newHandler, prevHandler); }
            while (handler != prevHandler);} 
          remove {OnErrorHandler handler = aka; OnErrorHandler prevHandler; 
            do { prevHandler = handler; OnErrorHandler newHandler = (OnErrorHandler)Delegate.Remove(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange(ref aka, newHandler, prevHandler); }
            while (handler != prevHandler);}
          }

        /// <summary>
        ///   This event notifies the application about an underlying control flow event.
        /// </summary>
        /// <remarks>
        ///   OnNotification is fired when PKCS#7 notifications are received. Information on individual notifications is available in respective option descriptions.
        ///   <!-- #plugin << docSummary << --> </remarks>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification {
          // Same compare-and-swap pattern as OnSupercoreIntercept.
          add {OnNotificationHandler handler = akb; OnNotificationHandler prevHandler; 
            do { prevHandler = handler; OnNotificationHandler newHandler = (OnNotificationHandler)Delegate.Combine(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange(ref akb, newHandler, prevHandler); }
            while (handler != prevHandler);} 
          remove {OnNotificationHandler handler = akb; OnNotificationHandler prevHandler; 
            do { prevHandler = handler; OnNotificationHandler newHandler = (OnNotificationHandler)Delegate.Remove(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange(ref akb, newHandler, prevHandler); }
            while (handler != prevHandler);}
          }

        /// <summary>
        /// When null, or when the caller is already on the control's thread, handlers run
        /// synchronously on the thread that raised the event.
        /// </summary>
        private Control invoker = null;
        /// <summary>
        ///   If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        /// <remarks>
        ///   If set to a valid Control, all event calls are synchronized through it.
        ///   <!-- #plugin << docSummary << --> </remarks>
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough {get { return invoker; } set { invoker = value; }}
        
        /// <summary>
        ///  Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        /// <remarks>
        ///<para>Gets or sets an object that can be used to synchronize access to this component.</para></remarks>
        /// 
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        public Object SyncRoot { get { return ((sbx220w.zp)obj).O(); } set { ((sbx220w.zp)obj).a(value); }}

        /// <summary>
        /// Handlers are marshalled to InvokeThrough only when InvokeRequired is true. The raising
        /// thread holds syncObj and blocks until the handler finishes, and EndInvoke rethrows any
        /// exception the handler raised on the UI thread so the catch below sees it. A handler
        /// exception is wrapped with error code -1 and a message naming the event. It is reported
        /// to OnError synchronously, without marshalling, and then passed to the inner object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) { if (this.ajz != null) {MessagetimestampverifierSupercoreInterceptEventArgs e = new MessagetimestampverifierSupercoreInterceptEventArgs(); e.Charset = obj.IP(); {e._opId = opId; e._id = id; e._obj = sbbObj;} try {if (this.invoker != null && this.invoker.InvokeRequired) {lock(syncObj) {IAsyncResult ar = invoker.BeginInvoke(this.ajz, new object[] { this, e }); while (!ar.IsCompleted) {sbx220w.zz.H(syncObj, 10);}; invoker.EndInvoke(ar);}} else this.ajz(this, e);} catch (Exception ex) {sbx220w.zi uex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message); if (this.aka != null) {MessagetimestampverifierErrorEventArgs errorEvent = new MessagetimestampverifierErrorEventArgs(); {errorEvent._ErrorCode = (int)uex.p(); errorEvent._Description = uex.W();} this.aka(this, errorEvent);} obj.f(uex); }}}

        /// <summary>
        /// Same marshalling as FireSupercoreIntercept. An exception thrown by an OnError handler is
        /// passed only to the inner object and is never raised through OnError again, so a failing
        /// error handler cannot recurse.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) { if (this.aka != null) {MessagetimestampverifierErrorEventArgs e = new MessagetimestampverifierErrorEventArgs(); e.Charset = obj.IP(); {e._ErrorCode = errorCode; e._Description = description;} try {if (this.invoker != null && this.invoker.InvokeRequired) {lock(syncObj) {IAsyncResult ar = invoker.BeginInvoke(this.aka, new object[] { this, e }); while (!ar.IsCompleted) {sbx220w.zz.H(syncObj, 10);}; invoker.EndInvoke(ar);}} else this.aka(this, e);} catch (Exception ex) {sbx220w.zi uex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message); obj.f(uex); }}}

        /// <summary>
        /// Same marshalling and error routing as FireSupercoreIntercept. A failing Notification
        /// handler is reported through OnError before being passed to the inner object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) { if (this.akb != null) {MessagetimestampverifierNotificationEventArgs e = new MessagetimestampverifierNotificationEventArgs(); e.Charset = obj.IP(); {e._EventID = eventID; e._EventParam = eventParam;} try {if (this.invoker != null && this.invoker.InvokeRequired) {lock(syncObj) {IAsyncResult ar = invoker.BeginInvoke(this.akb, new object[] { this, e }); while (!ar.IsCompleted) {sbx220w.zz.H(syncObj, 10);}; invoker.EndInvoke(ar);}} else this.akb(this, e);} catch (Exception ex) {sbx220w.zi uex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message); if (this.aka != null) {MessagetimestampverifierErrorEventArgs errorEvent = new MessagetimestampverifierErrorEventArgs(); {errorEvent._ErrorCode = (int)uex.p(); errorEvent._Description = uex.W();} this.aka(this, errorEvent);} obj.f(uex); }}}


        /// <summary>
        /// A collection of certificates included in the electronic signature.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A collection of certificates included in the electronic signature.")]
        [Browsable(false)]
        [Category("MessageTimestampVerifier")]
        public CertificateList Certificates { 
            // Unlike the other members of this class, this getter converts inner failures to
            // SecureBlackboxException rather than SecureBlackboxMessagetimestampverifierException.
            get {
                try {
                  sbx220w.QnT v = this.obj.Qr();
                  
                  // Returns null when the inner call yields nothing; otherwise a new
                  // CertificateList wrapper is created on every get.
                  return (v == null) ? null : new CertificateList(v, true, 0);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex);}            
            }
          }

        /// <summary>
        /// Designer hook found by name. Returning false keeps the forms designer from writing
        /// SigningCertificate into generated code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSigningCertificate() {
            return false;
        }
        
        /// <summary>
        /// The certificate that was used to create the signature.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The certificate that was used to create the signature.")]
        [ReadOnly(true)]
        [Category("MessageTimestampVerifier")]
        [Browsable(false)]
        public Certificate SigningCertificate { 
            get {
                try {
                  sbx220w.Qnc v = this.obj.Qw();
                  
                  // Returns null when the inner call yields nothing; otherwise a new Certificate
                  // wrapper is created on every get.
                  return (v == null) ? null : new Certificate(v);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Use this property to pass the timestamped data to component in the byte array form.
        /// </summary>
        /// <remarks>
        ///   This property is closely related to the <see cref="DataFile"/> and <see cref="DataStream"/> properties. Setting any of them also resets
        ///   the others.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Use this property to pass the timestamped data to component in the byte array form.")]
        [Browsable(false)]
        [Category("MessageTimestampVerifier")]
        public byte[] DataBytes { 
            get {
                try {
                  // The array is returned as the inner object gives it, with no copy made here.
                  return this.obj.i();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // A copy is stored, so later changes to the caller's array do not change the
                  // data to be verified. Null is passed through unchanged.
                  this.obj.Y((value == null) ? null : (byte[])value.Clone());
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   The name of the file containing the originally timestamped data.
        /// </summary>
        /// <remarks>
        ///   To verify a message timestamp, the originally timestamped data must be specified using the <see cref="DataFile"/>,
        ///   <see cref="DataBytes"/>, or <see cref="DataStream"/> property. However, the component may optionally be able to locate
        ///   the originally timestamped data based on the contents of the timestamped file. In this case, the data may be left unspecified.
        ///   <para></para>
        ///   If the originally timestamped data is stored in a file, it may be practical to set the <see cref="DataFile"/> property to
        ///   the file name prior to calling <see cref="Verify">Verify</see>. The component will automatically open the file and read its
        ///   contents.
        ///   <para></para>
        ///   This property is closely related to the <see cref="DataBytes"/> and <see cref="DataStream"/> properties. Setting any of them also
        ///   resets the others.
        ///   <para></para>
        ///   The DataFileName property of the time stamp container reports the name of the timestamped file.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("The name of the file containing the originally timestamped data.")]
        [Category("MessageTimestampVerifier")]
        public String DataFile { 
            get {
                try {
                  return this.obj.J();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // Per the remarks, setting this resets DataBytes and DataStream. Only the last
                  // data source assigned is used.
                  this.obj.f(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Returns the data filename as recorded in the timestamp.
        /// </summary>
        /// <remarks>
        /// Use this property to read the data filename as recorded in the message timestamp. This data is made available by the component after request message parsing.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Browsable(true)]
        [Description("Returns the data filename as recorded in the timestamp.")]
        [ReadOnly(true)]
        [Category("MessageTimestampVerifier")]
        public String DataFileName { 
            get {
                try {
                  // Filled only after a message has been parsed; the DefaultValue attribute gives
                  // "" as its design-time value.
                  return this.obj.QQ();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }
          
        /// <summary>
        ///   A stream containing the originally timestamped data.
        /// </summary>
        /// <remarks>
        ///   To verify a message timestamp, the originally timestamped data must be specified using the <see cref="DataFile"/>,
        ///   <see cref="DataBytes"/>, or <see cref="DataStream"/> property. However, the component may optionally be able to 
        ///   locate the originally timestamped data based on the contents of the timestamped file. In this case, the data may 
        ///   be left unspecified.
        ///   <para></para>
        ///   Rather than specifying the originally timestamped data using <see cref="DataFile"/> or <see cref="DataBytes"/>, it is 
        ///   possible to assign a stream to the DataStream property. The component will automatically read the data from the stream
        ///   when needed. It is the responsibility of the calling application to close DataStream when needed, the component will 
        ///   not attempt to close it.
        ///   <para></para>
        ///   This property is closely related to the <see cref="DataBytes"/> and <see cref="DataFile"/> properties. Setting any of them also
        ///   resets the others.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Browsable(false)]
        [Description("A stream containing the originally timestamped data.")]
        [Category("MessageTimestampVerifier")]
        public Stream DataStream { 
            get {
                try {
                  return this.obj.p();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // The stream is handed over but never closed by this class. The caller keeps
                  // ownership and must keep it open until verification is done.
                  this.obj.H(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }
          
        /// <summary>
        ///   Returns the data URI as recorded in the timestamp.
        /// </summary>
        /// <remarks>
        /// Use this property to read the data URI as recorded in the message timestamp container. This data is made available by the component message parsing.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Returns the data URI as recorded in the timestamp.")]
        [DefaultValue("")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("MessageTimestampVerifier")]
        public String DataURI { 
            get {
                try {
                  // Like DataFileName, this reflects the last parsed timestamp rather than
                  // anything set on the component.
                  return this.obj.Qy();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }
          
        /// <summary>
        ///   Reserved.
        /// </summary>
        /// <remarks>
        ///   Reserved for future use.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("Reserved.")]
        [Category("MessageTimestampVerifier")]
        public bool FIPSMode { 
            get {
                try {
                  return this.obj.d();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  this.obj.d(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Use this property to pass the input to component in the byte array form.
        /// </summary>
        /// <remarks>
        ///   Use this property to pass the data to be processed to component in the byte array form. Alternatively, one can use <see cref="InputFile"/> or
        ///   <see cref="InputStream"/> properties.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [Category("MessageTimestampVerifier")]
        public byte[] InputBytes { 
            get {
                try {
                  return this.obj.b();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // A copy is stored, so the message being verified cannot be altered through the
                  // caller's array afterwards. Null is passed through.
                  this.obj.g((value == null) ? null : (byte[])value.Clone());
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Path to the file containing the timestamped message.
        /// </summary>
        /// <remarks>
        ///   Path to the file containing a timestamped message. This property may hold either a relative or an absolute path.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("Path to the file containing the timestamped message.")]
        [Category("MessageTimestampVerifier")]
        public String InputFile { 
            get {
                try {
                  return this.obj.K();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // Per the remarks, either a relative or an absolute path is accepted.
                  this.obj.a(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   The stream containing the timestamped message.
        /// </summary>
        /// <remarks>
        ///   You may either assign a stream to an <b>InputStream</b> property or specify message file name and the component 
        ///   will automatically load it and process.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("The stream containing the timestamped message.")]
        [DefaultValue(null)]
        [Category("MessageTimestampVerifier")]
        public Stream InputStream { 
            get {
                try {
                  return this.obj.H();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // As with DataStream, the caller keeps ownership of the stream and this class
                  // does not close it.
                  this.obj.M(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Use this property to read the output the component object has produced.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("MessageTimestampVerifier")]
        [Browsable(false)]
        [Description("Use this property to read the output the component object has produced.")]
        public byte[] OutputBytes { 
            get {
                try {
                  // Holds the extracted data only when neither OutputFile nor OutputStream
                  // received it.
                  return this.obj.x();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Path to the file to save the extracted data to.
        /// </summary>
        /// <remarks>
        ///   When processing messages, the path to the file where the extracted data will be saved. Alternatively, one can use the 
        ///   <see cref="OutputBytes"/> and the <see cref="OutputStream"/> properties.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("Path to the file to save the extracted data to.")]
        [Category("MessageTimestampVerifier")]
        public String OutputFile { 
            get {
                try {
                  return this.obj.a();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // Extracted content is written here when set. Use OutputBytes or OutputStream
                  // instead when no file is wanted.
                  this.obj.d(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   The stream to save the extracted data to.
        /// </summary>
        /// <remarks>
        ///   In order to configure the component to save the processed data to a stream, the stream must be assigned to the OutputStream
        ///   property prior to constructing request message. The component will then write the processed data to the specified stream.
        ///   <para></para>
        ///   It is the responsibility of the calling application to close the stream. 
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue(null)]
        [Browsable(false)]
        [Description("The stream to save the extracted data to.")]
        [Category("MessageTimestampVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stream OutputStream { 
            get {
                try {
                  return this.obj.E();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
            set {
                try {
                  // Must be assigned before Verify or VerifyDetached for the extracted data to be
                  // written to it. The caller closes it.
                  this.obj.U(value);
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }
        
        /// <summary>
        ///   The signature validation result.
        /// </summary>
        /// <remarks>
        ///   After the electronic signature is validated, use this property to check its validity.
        ///   To perform validation, use the <see cref="Verify">Verify</see> or <see cref="VerifyDetached">VerifyDetached</see> methods.
        ///   The component may return the following signature status codes:
        ///   <ul><li>svtValid. The signature is valid.</li>
        ///   <li>svtIndefinite. Signature validity cannot be determined for sure from the existing data - additional data must be 
        ///   obtained to determine validity.</li>
        ///   <li>svtInvalidSignature. The signature is invalid - the content was modified after signing.</li>
        ///   <li>svtCAInvalid. The provided signing certificate can not be validated as one of the CA certificates is invalid.</li>
        ///   <li>svtSKIValInvalid. Signing key is invalid.</li>
        ///   <li>svtSelfSigned. Signing certificate is self-signed, which causes certificate chain validation to fail.</li> 
        ///   <li>svtChainNotComplete. Incomplete certificate chain.</li> 
        ///   <li>svtChainNotTrusted. Certificate chain is complete, however either some certificate is not yet valid, or the chain does not end with a trusted certificate.</li>
        ///   <li>svtCertInvalid. Certificate is invalid: it is not yet valid or its validity has expired.</li>
        ///   <li>svtSignatureNotFound. Trying to check signature of unsigned data.</li>
        ///   <li>svtError. Techincal error during validation.</li></ul>
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("The signature validation result.")]
        [DefaultValue(MessagetimestampverifierSignatureValidationResults.svtValid)]
        [Category("MessageTimestampVerifier")]
        public MessagetimestampverifierSignatureValidationResults SignatureValidationResult { 
            get {
                try {
                  // The inner integer is cast straight to the enum, so a value outside the
                  // declared members comes through unchecked.
                  return (MessagetimestampverifierSignatureValidationResults)this.obj.QG();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }
          
        /// <summary>
        ///   Returns the format of the processed timestamp.
        /// </summary>
        /// <remarks>
        ///   Use this property to obtain timestamp format.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue(MessagetimestampverifierTimestampFormats.mtfUnknown)]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Returns the format of the processed timestamp.")]
        [Category("MessageTimestampVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MessagetimestampverifierTimestampFormats TimestampFormat { 
            get {
                try {
                  // Same direct integer-to-enum cast as SignatureValidationResult.
                  return (MessagetimestampverifierTimestampFormats)this.obj.QO();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        /// <summary>
        ///   Contains the certified signing time.
        /// </summary>
        /// <remarks>
        ///   A valid timestamp certifies signing time. The signing time as reported by the underlying system or hardware clock may be left unspecified in a signed object or may even contain false information; recording a valid timestamp may be useful to certify the correct signing time. 
        ///   This property holds the certified signing time. Essentially, if a valid timestamp is issued by an authorized timestamping authority, then the timestamp server certifies that the message existed some time before the timestamp was computed. The postdate of the file timestamp is stored in this property once the file timestamp is validated.It is in the UTC (Universal Co-ordinated Time) time zone.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        [DefaultValue("")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Contains the certified signing time.")]
        [Category("MessageTimestampVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String ValidatedSigningTime { 
            get {
                try {
                  // Returned as a string in UTC, per the remarks. Before a timestamp is validated,
                  // its DefaultValue attribute gives "".
                  return this.obj.Qf();
                } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);}            
            }
          }

        public string Config(string configurationString) {
            // Registers on first use when the constructor did not, and does so only once per
            // instance.
            if (!this.rtk_pass) { sbx220w.f.L(274, typeof(Messagetimestampverifier), rtk); this.rtk_pass = true;}
            // "NodeID" is matched exactly and case-sensitively. It is answered without consulting
            // the inner object, so it works even before any other setting is made.
            if (configurationString == "NodeID") return sbx220w.r.A();

              try {
                // All other keys go to the inner object; its failures surface as
                // SecureBlackboxMessagetimestampverifierException.
                return ((sbx220w.zp)this.obj).S(configurationString);
              } catch (sbx220w.zi ex) {throw new SecureBlackboxMessagetimestampverifierException(ex);}
          }
      
      /// <summary>
      /// Same one-time registration as Config before the action is forwarded. Both the action ID
      /// and its parameters are passed through unchanged.
      /// </summary>
      public string DoAction(string actionID, string actionParams) { if (!this.rtk_pass) { sbx220w.f.L(274, typeof(Messagetimestampverifier), rtk); this.rtk_pass = true;} 
          try { return obj.kA(actionID, actionParams);} catch (sbx220w.zi ex) {throw new SecureBlackboxMessagetimestampverifierException(ex);}}

        /// <summary>
        ///   Verifies a timestamped message.
        /// </summary>
        /// <remarks>
        ///   Use this method to verify the timestamp contained in the message
        ///   and in the provided timestamping token (in case when the token is detached from the message and provided separately).
        ///   Related Topics
        ///   <see cref="DataFile">DataFile</see>, <see cref="DataBytes">DataBytes</see>, <see cref="SignatureValidationResult">SignatureValidationResult</see>.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        public void Verify() {if (!this.rtk_pass) { sbx220w.f.L(274, typeof(Messagetimestampverifier), rtk); this.rtk_pass = true;} try { this.obj.QU(); } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);} }

        /// <overloads>VerifyDetached</overloads>
        /// <summary>
        ///   Verifies a detached timestamp.
        /// </summary>
        /// <remarks>
        ///   Use this method to verify a detached timestamp. The <see cref="DataFile"/> property can be used to specify the originally 
        ///   timestamped data. Alternatively, it is possible to assign the data to be verified to the <see cref="DataBytes"/> or
        ///   <see cref="DataStream"/> properties. In some cases (e.g. when the message imprint is included with the timestamp or
        ///   when it is possible to locate the originally timestamped message) it may not be necessary to specify the originally 
        ///   timestamped data.
        ///   <!-- #plugin << docSummary << -->  </remarks>
        public void VerifyDetached() {if (!this.rtk_pass) { sbx220w.f.L(274, typeof(Messagetimestampverifier), rtk); this.rtk_pass = true;} try { this.obj.QK(); } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestampverifierException(ex);} }

    }

    /// <exclude/>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutMessagetimestampverifierTypeEditor : sbx220w.n {
        /// <summary>
        /// Opens the About information from the property grid. The value passed in is handed on
        /// unchanged together with the designer context.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return X(274, context, provider, value);
			}
      }
  
}
