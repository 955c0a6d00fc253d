using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
#region Htmlmailer Class
    /// <summary>
    ///   The Htmlmailer component can send HTML messages.
    /// </summary>
    /// <remarks>
    ///   Htmlmailer is an email component that can send HTML messages with embedded
    ///   images and text. The ParseHTML property determines how to construct the
    ///   message text from the HTML document. Using MessageText and MessageHTML
    ///   (after setting ParseHTML to false), this component can send multipart/alternative
    ///   messages (Both an HTML and text version of the message).
    ///
    ///   To send HTML messages with images, add the image files with AddAttachment,
    ///   then set the image's ContentType and ContentID in the Images collection. For example:
    ///
    ///   SendTo = recipient address
    ///   Subject = "Hello World"
    ///   From = sender address
    ///   MailServer = mail server name
    ///   ParseHTML = false
    ///   MessageText = "Hello John"
    ///   AddAttachment("logo.gif")
    ///   Images[0].ContentType = "image/gif"
    ///   Images[0].ContentID = "mylogo"
    ///   MessageHTML = "&lt;HTML&gt;&lt;BODY&gt;&lt;img src=cid:mylogo&gt;Hello John&lt;/BODY&gt;&lt;/HTML&gt;"
    ///   Send()
    ///
    ///   The messages are sent using SMTP (Simple Mail Transfer Protocol).
    ///
    ///   SSL allows the component to establish a secure channel with a server. To use
    ///   SSL set SSLEnabled to true, then specify how the component will determine when
    ///   to start the SSL negotiation by setting SSLStartMode. The component can
    ///   start the negotiation immediately after the connection is established, or it can
    ///   delay the negotiation as long as possible for servers that require unencrypted
    ///   communication prior to starting the SSL negotiation.
    ///
    ///   The SSLServerAuthentication event gives you the opportunity to
    ///   decide whether to accept the server's security certificate.
    /// </remarks>
    [DefaultEvent("OnTransfer")]
    [System.ComponentModel.LicenseProvider(typeof(HtmlmailerExtraValues))]
    public class Htmlmailer : System.ComponentModel.Component, ibe160C.PJ, ibe160C.JS {
        // Declare the delegates for the events
        public delegate void OnConnectionStatusHandler(object sender, HtmlmailerConnectionStatusEventArgs e);
        public delegate void OnEndTransferHandler(object sender, HtmlmailerEndTransferEventArgs e);
        public delegate void OnErrorHandler(object sender, HtmlmailerErrorEventArgs e);
        public delegate void OnPITrailHandler(object sender, HtmlmailerPITrailEventArgs e);
        public delegate void OnSSLServerAuthenticationHandler(object sender, HtmlmailerSSLServerAuthenticationEventArgs e);
        public delegate void OnSSLStatusHandler(object sender, HtmlmailerSSLStatusEventArgs e);
        public delegate void OnStartTransferHandler(object sender, HtmlmailerStartTransferEventArgs e);
        public delegate void OnTransferHandler(object sender, HtmlmailerTransferEventArgs e);

        //The component's interface to the outside world
        private ibe160C.HtmlMailerEngine obj;
        private object syncObj;

        private String rtk;
        private static readonly Object licenseManagerLock = new object();
        private System.ComponentModel.License lob;

        // Run time license
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Runtime license key (derived automatically from the development license)."), Category("HTMLMailer"), DefaultValue("")]
        public string RuntimeLicense {
            get {
                // The key is cached after the first lookup. An empty string counts as not yet set,
                // so the lookup is tried again on the next read.
                if ((rtk != null) && (rtk.Length > 0)) return rtk;
                try {
                    int bp = 0;
                    // Any failure of the lookup is ignored and the getter returns "". It never
                    // returns null.
                    rtk = ibe160C.n.E(42, typeof(Htmlmailer), ref bp);
                } catch (Exception) {}
                return ((rtk == null) ? "" : rtk);
            }

            set {
                // Null and empty values are ignored, so assigning "" keeps the current key.
                if ((value != null) && (value.Length > 0)) rtk = value;
                // "-" clears the cached key, so the next read performs the lookup again.
                if (value == "-") rtk = null;
            }
        }

        // Public constructor
        public Htmlmailer() : this((IContainer)null, (string)null) { }
        public Htmlmailer(string rtk) : this((IContainer)null, rtk) { }
        public Htmlmailer(IContainer container) : this(container, (string)null) { }

        // new constructon with rtk begin
        bool rtk_pass = false;
        /// <summary>
        /// All public constructors route here. A null container means the component is not sited,
        /// and a null rtk selects one of the other license paths below.
        /// </summary>
        public Htmlmailer(IContainer container, string rtk) {
            if (container != null) container.Add(this);
            try {
                syncObj = new object();
                obj = new ibe160C.HtmlMailerEngine(this, syncObj);
                // These calls set the initial values through the same inner methods the property
                // setters use. In order they cover AuthMechanism, BCc, Cc, DeliveryNotificationTo,
                // From, Importance, MailServer, MessageHTML, MessageText, ParseHTML (true),
                // Priority, ReadReceiptTo, ReplyTo, SendTo, Sensitivity, SSLStartMode, Subject and
                // Timeout (60).
                obj.SetAuthMechanism(0);
                obj.SetBCc(System.String.Empty);
                obj.SetCc(System.String.Empty);
                obj.SetDeliveryNotificationTo(System.String.Empty);
                obj.SetFrom(System.String.Empty);
                obj.SetImportance(0);
                obj.SetMailServer(System.String.Empty);
                obj.SetMessageHTML(System.String.Empty);
                obj.SetMessageText(System.String.Empty);
                obj.SetParseHTML(true);
                obj.SetPriority(0);
                obj.SetReadReceiptTo(System.String.Empty);
                obj.SetReplyTo(System.String.Empty);
                obj.SetSendTo(System.String.Empty);
                obj.SetSensitivity(0);
                obj.SetSSLStartMode(3);
                obj.SetSubject(System.String.Empty);
                obj.SetTimeout(60);
            } catch (ibe160C.EdiEngineException e) {}
            // The license checks are tried in order, and only the first matching branch runs.
            // rtk_pass records that no deferred registration is needed on the first method call.
            if (ibe160C.um.T()) {
                rtk_pass = true;
            } else if (rtk != null) {
                // An explicit key passed to the constructor is stored and registered immediately.
                this.rtk = rtk;
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            } else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
                // Locking on the LicenseManager type serialises the temporary context swap across
                // all instances and threads. This stops two constructors from overwriting each
                // other's context.
                lock(typeof(LicenseManager)) {
                    System.ComponentModel.LicenseContext oldContext = LicenseManager.CurrentContext;
                    try {
                        LicenseManager.CurrentContext = new ibe160C.f();
                        // The context is locked only while Validate runs. The finally block always
                        // unlocks it and restores the previous context, even if validation throws.
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof (Htmlmailer), this);
                    } catch (Exception e) {
                    } finally {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = oldContext;
                    }
                }
            } else {
                // On this path a failed validation throws out of the constructor. The returned
                // license is held in lob and released in MyDispose.
                lob = LicenseManager.Validate(typeof(Htmlmailer), this);
            }
        }
        // new constructon with rtk end

        private void MyDispose() {
            // lob is nulled after disposal so a second Dispose does not dispose it twice.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }

            // obj is disposed but not cleared. Members used after Dispose still reach the disposed
            // inner object.
            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// base.Dispose always runs, even if releasing the license or the inner object throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        private static object httpCtx = null;

        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Any exception while fetching the context is treated as having no context, which selects
        /// the design-time validation branch in the constructor.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        [Description("Information about the component. Click to visit the product web page."), ParenthesizePropertyName(true), DefaultValue("EDI Integrator 2016 - www.edi-components.example"), Editor(typeof(AboutHtmlmailerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About { get { return "EDI Integrator 2016 [Build 7259]"; } set { } }

        /// <summary>
        ///   Fired to indicate changes in connection state.
        /// </summary>
        /// <remarks>
        /// The OnConnectionStatus event is fired to indicate changes in the connection state.
        /// </remarks>
        [Description("Fired to indicate changes in connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus;

        /// <summary>
        ///   Fired when the message text completes transferring.
        /// </summary>
        /// <remarks>
        /// The OnEndTransfer event is fired when the message text completes transferring.
        /// </remarks>
        [Description("Fired when the message text completes transferring.")]
        public event OnEndTransferHandler OnEndTransfer;

        /// <summary>
        ///   Information about errors during data delivery.
        /// </summary>
        /// <remarks>
        /// The OnError event is fired when information is available
        /// about errors during data delivery.
        /// </remarks>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        /// <summary>
        ///   Traces the commands sent to the mail server, and the respective replies.
        /// </summary>
        /// <remarks>
        /// The OnPITrail event is fired to trace the commands sent to the mail
        /// server, and the respective replies.
        /// </remarks>
        [Description("Traces the commands sent to the mail server, and the respective replies.")]
        public event OnPITrailHandler OnPITrail;

        /// <summary>
        ///   Fired after the server presents its certificate to the client.
        /// </summary>
        /// <remarks>
        /// The OnSSLServerAuthentication event is fired after the MailServer presents
        /// its certificate to the client and the client verifies it.
        ///
        /// The fields are used as follows:
        /// CertEncoded	contains the server's certificate.
        /// CertSubject contains the subject of the server's certificate.
        /// CertIssuer contains the issuer of the server's certificate.
        /// Status contains a description of the certificate.
        /// Accept may be set to false to reject the server certificate on the basis
        /// of the information provided in the other parameters.
        /// </remarks>
        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

        /// <summary>
        ///   Shows the progress of the secure connection.
        /// </summary>
        /// <remarks>
        /// The OnSSLStatus event is fired when secure communications information is
        /// available during security negotiation. Examples of information that might
        /// be reported is the cipher type being used for encryption.
        /// </remarks>
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;

        /// <summary>
        ///   Fired when the message text starts transferring.
        /// </summary>
        /// <remarks>
        /// The OnStartTransfer event is fired when the message text starts transferring.
        /// </remarks>
        [Description("Fired when the message text starts transferring.")]
        public event OnStartTransferHandler OnStartTransfer;

        /// <summary>
        ///   Fired while the message text gets transferred to MailServer .
        /// </summary>
        /// <remarks>
        /// The OnTransfer event is fired while the message text gets transferred to
        /// the mail server.
        /// </remarks>
        [Description("Fired while the message text gets transferred to MailServer .")]
        public event OnTransferHandler OnTransfer;

        #region Events
        [Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null), Browsable(true)]
        public System.Windows.Forms.Control InvokeThrough {
            get { return invoker; }
            set { invoker = value; }
        }
        private System.Windows.Forms.Control invoker;

        [Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            // SyncRoot is read and written through the inner object, not through syncObj, which
            // the event dispatch uses.
            get { return ((ibe160C.um)obj).GetSyncRoot(); }
            set { obj.SetSyncRoot(value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if (OnConnectionStatus != null) {
                HtmlmailerConnectionStatusEventArgs args = new HtmlmailerConnectionStatusEventArgs();
    // Charset is set first so the args can use it when converting the string fields assigned after
    // it.
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._ConnectionEvent = connectionEvent;
                args._StatusCode = statusCode;
                args._Description = description;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnConnectionStatus(this, args);
                    else {
                        lock(syncObj) {
                            // When InvokeThrough is set and the call comes from another thread,
                            // the handler runs on the control's thread. This thread polls every 10
                            // ms on syncObj until the handler finishes, so the event still behaves
                            // synchronously for the caller. The lock on syncObj is held for the
                            // whole wait.
                            System.IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            // EndInvoke rethrows any exception the handler raised on the control's
                            // thread. The catch below then handles it the same way as a direct
                            // call.
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    // An exception from a handler is wrapped with code -1 and an "External
                    // application error" prefix. It is reported through OnError, which is raised
                    // directly on the current thread and not through InvokeThrough. It is then
                    // passed to the inner object.
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    // The inner object receives the wrapped exception even when no OnError handler
                    // is attached. The handler failure is therefore never silently dropped.
                    obj.z(pdex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction) {
            if (OnEndTransfer != null) {
                HtmlmailerEndTransferEventArgs args = new HtmlmailerEndTransferEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._Direction = direction;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnEndTransfer(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    obj.z(pdex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                HtmlmailerErrorEventArgs args = new HtmlmailerErrorEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._ErrorCode = errorCode;
                args._Description = description;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnError(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    // OnError is not raised again here, because an exception thrown from an
                    // OnError handler would otherwise re-enter this path.
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // A failure in the OnError handler itself goes only to the inner object.
                    obj.z(pdex);
                };
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePITrail(int direction, string message) {
            if (OnPITrail != null) {
                HtmlmailerPITrailEventArgs args = new HtmlmailerPITrailEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._Direction = direction;
                args._Message = message;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnPITrail(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnPITrail, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    obj.z(pdex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null) {
                HtmlmailerSSLServerAuthenticationEventArgs args = new HtmlmailerSSLServerAuthenticationEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._CertEncodedB = certEncoded;
                args._CertSubject = certSubject;
                args._CertIssuer = certIssuer;
                args._Status = status;
                // The accept flag arrives as a one-element array, so the handler's decision can
                // flow back to the caller. Only element 0 is read or written.
                args._Accept = accept[0];
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnSSLServerAuthentication(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    obj.z(pdex);
                }
                // This copies back whatever Accept held when the handler returned or threw. A
                // handler that sets Accept and then throws still has its value applied. With no
                // handler attached, accept[0] is left as passed in.
                accept[0] = args._Accept;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus != null) {
                HtmlmailerSSLStatusEventArgs args = new HtmlmailerSSLStatusEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._Message = message;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnSSLStatus(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    obj.z(pdex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction) {
            if (OnStartTransfer != null) {
                HtmlmailerStartTransferEventArgs args = new HtmlmailerStartTransferEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._Direction = direction;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnStartTransfer(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    obj.z(pdex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
            if (OnTransfer != null) {
                HtmlmailerTransferEventArgs args = new HtmlmailerTransferEventArgs();
    args.Charset = ((ibe160C.um)obj).GetCharset();
                args._Direction = direction;
                args._BytesTransferred = bytesTransferred;
                args._PercentDone = percentDone;
                try {
                    if ((invoker == null) || (!invoker.InvokeRequired))
                        OnTransfer(this, args);
                    else {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new object[]{this, args});
                            while (!ar.IsCompleted)
                                ibe160C.wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }
                } catch (Exception ex) {
                    ibe160C.EdiEngineException pdex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        HtmlmailerErrorEventArgs args2 = new HtmlmailerErrorEventArgs();
                        args2._ErrorCode = pdex.U();
                        args2._Description = pdex.w();
                        OnError(this, args2);
                    }
                    obj.z(pdex);
                }
            }
        }
        #endregion

        #region Attendee implementation

        /// <summary>
        ///   The paths of files to attach to the message.
        /// </summary>
        /// <remarks>
        ///   The Attachments array contains the paths of files to attach to the message.
        ///   After an attachment is added to the array, the component
        ///   will attempt to MIME-encode it along with the rest of the message. The full path of the file should be given.
        ///   <para>The filename given by FileName will be part of the path, and may have to be extracted
        ///   from the path for display purposes. The FileName field is used only for the default displayed filename if
        ///   this attachment is delivered with the current message body, and may be set to whatever value is desired.</para>
        /// </remarks>
        [Category("HTMLMailer"), Description("The paths of files to attach to the message."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FileAttachmentList Attachments {
            get {
                try {
                    // Each read builds a new wrapper over the inner list. Cache the result instead
                    // of re-reading it in a loop.
                    return new FileAttachmentList(obj.GetAttachments(), false);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIException(ex);
                }
            }
        }

        /// <summary>
        ///   A set of properties related to firewall access.
        /// </summary>
        /// <remarks>
        ///   The Firewall type is a collection of properties that are used to configure connections made through a firewall. If the remote host
        ///   is behind a firewall, then properties in this type can be set in order to connect through a firewall.
        /// </remarks>
        [Category("HTMLMailer"), Description("A set of properties related to firewall access."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Firewall Firewall {
            get {
                try {
                    ibe160C.FirewallSettings val = obj.oo();
                    // A null inner value maps to a null Firewall, and setting null passes null
                    // through.
                    return val != null ? new Firewall(val) : null;
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
            set {
                try {
                    obj.Bx(value != null ? value.Unwrap() : null);
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() { return (this.Firewall == null) ? false : true; }

        /// <summary>
        ///   The embedded images in the HTML message.
        /// </summary>
        /// <remarks>
        ///   The Images table contains information about the embedded images of the message.
        ///
        ///   To include an image in the message, the file must first be added using the AddAttachment method.
        ///   The properties in the Images table should then be set as follows:
        ///
        ///   ContentID: The content ID of the image.
        ///   ContentType: The MIME type of the image.
        ///
        ///   After the Images table been set, use the tag "&lt;img src=cid:ContentID&gt;" in the MessageHTML
        ///   to embed the image.
        /// </remarks>
        [Category("HTMLMailer"), Description("The embedded images in the HTML message."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HTMLImageList Images {
            get {
                try {
                    // Entries here are meant to describe files already added with AddAttachment.
                    // Set ContentID and ContentType after adding the file.
                    return new HTMLImageList(obj.GetImages(), false);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIException(ex);
                }
            }
        }

        /// <summary>
        ///   The collection of recipients of the message.
        /// </summary>
        /// <remarks>
        ///   The MessageRecipients collection specifies the recipients, or addresses, to which the current message is being sent. Information such as
        ///   the name, e-mail address, and type (to, cc, or bcc) of the recipient is available through this collection.
        /// </remarks>
        [Category("HTMLMailer"), Description("The collection of recipients of the message."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MessageRecipientList MessageRecipients {
            get {
                try {
                    // This returns a new wrapper on each read, like Attachments.
                    return new MessageRecipientList(obj.GetMessageRecipients(), false);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIException(ex);
                }
            }
        }

        /// <summary>
        ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
        /// </summary>
        /// <remarks>
        /// The certificate that matches the supplied value is accepted by the component. Any other certificate sent by the
        /// server is immediately rejected.
        /// </remarks>
        [Category("HTMLMailer"), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Certificate SSLAcceptServerCert {
            get {
                try {
                    ibe160C.CertificateObject val = obj.vm();
                    return val != null ? new Certificate(val) : null;
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
            set {
                try {
                    obj.Tm(value != null ? value.Unwrap() : null);
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() { return (SSLAcceptServerCert == null) ? false : true; }

        /// <summary>
        ///   The certificate to be used during SSL negotiation.
        /// </summary>
        /// <remarks>
        /// SSLCert is used to specify a client certificate when connecting to an SSL-enabled server.
        /// </remarks>
        [Category("HTMLMailer"), Description("The certificate to be used during SSL negotiation."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Certificate SSLCert {
            get {
                try {
                    ibe160C.CertificateObject val = obj.cW();
                    return val != null ? new Certificate(val) : null;
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
            set {
                try {
                    obj.cR(value != null ? value.Unwrap() : null);
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() { return (SSLCert == null) ? false : true; }

        /// <summary>
        ///   The server certificate for the last established connection.
        /// </summary>
        /// <remarks>
        /// SSLServerCert is used to examine the details of the server certificate for the last connection established.
        /// </remarks>
        [Category("HTMLMailer"), Description("The server certificate for the last established connection."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true)]
        public Certificate SSLServerCert {
            get {
                try {
                    ibe160C.CertificateObject val = obj.vQ();
                    return val != null ? new Certificate(val) : null;
                } catch (ibe160C.EdiEngineException e) {
    throw new InEDIHtmlmailerException(e);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() { return false; }

        /// <summary>
        ///   Used when connecting to the mail server.
        /// </summary>
        /// <remarks>
        ///   The authentication mechanism used when connecting to the MailServer . The default is amUserPassword.
        /// </remarks>
        [Category("HTMLMailer"), Description("Used when connecting to the mail server."), DefaultValue(HtmlmailerAuthMechanisms.amUserPassword), Browsable(true)]
        public HtmlmailerAuthMechanisms AuthMechanism {
            get {
                try {
                    return (HtmlmailerAuthMechanisms)((ibe160C.Jz)obj).d();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetAuthMechanism((int)value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A comma separated list of addresses for blind carbon copies (optional).
        /// </summary>
        /// <remarks>
        ///   BCc contains a comma separated list of addresses to send blind carbon copies of the message to.
        /// </remarks>
        [Category("HTMLMailer"), Description("A comma separated list of addresses for blind carbon copies (optional)."), DefaultValue(""), Browsable(true)]
        public string BCc {
            get {
                try {
                    return obj.GetBCc();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetBCc(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A comma separated list of addresses for carbon copies (optional).
        /// </summary>
        /// <remarks>
        ///   Cc specifies a comma separated list of carbon copy recipients of the message.
        /// </remarks>
        [Category("HTMLMailer"), Description("A comma separated list of addresses for carbon copies (optional)."), DefaultValue(""), Browsable(true)]
        public string Cc {
            get {
                try {
                    return obj.GetCc();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetCc(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Used to send additional commands directly to the server.
        /// </summary>
        /// <remarks>
        ///  Use Command to send additional commands directly to the server.
        /// </remarks>
        [Category("HTMLMailer"), Description("Used to send additional commands directly to the server."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Command {
            get {
                try {
                    // Command is write-only in effect. Reading it always returns an empty string,
                    // whatever was sent.
                    return System.String.Empty;
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetCommand(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Shows whether the component is connected.
        /// </summary>
        /// <remarks>
        ///   Shows whether the component is connected to the mail server. Setting Connected to True attempts to make a connection to the mail server.
        /// </remarks>
        [Category("HTMLMailer"), Description("Shows whether the component is connected."), DefaultValue(false), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Connected {
            get {
                try {
                    return obj.of();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    // Assigning true connects and false disconnects, through the inner object.
                    obj.SetConnected(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Email address to send to which to send a delivery notification.
        /// </summary>
        /// <remarks>
        ///   Setting DeliveryNotificationTo to an email address indicates to the receiving system or person that the recipient requests
        ///   that a notification be sent to the email address indicated when the mail message has been received by the recipient. ESMTP
        ///   servers generate these notifications. If the receiving system supports this notification, the notification is sent to the
        ///   specified address. It is up to the receiving system or recipient to honor this request.
        /// </remarks>
        [Category("HTMLMailer"), Description("Email address to send to which to send a delivery notification."), DefaultValue(""), Browsable(true)]
        public string DeliveryNotificationTo {
            get {
                try {
                    return obj.GetDeliveryNotificationTo();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetDeliveryNotificationTo(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The email address of the sender (required).
        /// </summary>
        /// <remarks>
        ///   The sender of the message as stated in the RFC-822 header line From, which is displayed by the receiving mail program.
        /// </remarks>
        [Category("HTMLMailer"), Description("The email address of the sender (required)."), DefaultValue(""), Browsable(true)]
        public string From {
            get {
                try {
                    return obj.GetFrom();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetFrom(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The path to a local HTML file.
        /// </summary>
        /// <remarks>
        ///   The name of a local HTML file to be converted and inserted into MessageText or MessageHTML.
        /// </remarks>
        [Category("HTMLMailer"), Description("The path to a local HTML file."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string HTMLFile {
            get {
                try {
                    return obj.GetHTMLFile();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetHTMLFile(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The current status of the component.
        /// </summary>
        /// <remarks>
        ///   The current status of the component. Can be checked to determine if the component is ready to accept a new command, or still busy with the last command.
        /// </remarks>
        [Category("HTMLMailer"), Description("The current status of the component."), DefaultValue(true), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Idle {
            get {
                try {
                    return obj.IsIdle();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Importance of the mail message (optional).
        /// </summary>
        /// <remarks>
        ///   Sets the Importance header in the mail message. The default, miUnspecified, leaves the importance unspecified.
        /// </remarks>
        [Category("HTMLMailer"), Description("Importance of the mail message (optional)."), DefaultValue(HtmlmailerImportances.miUnspecified), Browsable(true)]
        public HtmlmailerImportances Importance {
            get {
                try {
                    return (HtmlmailerImportances)obj.GetImportance();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetImportance((int)value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The last reply from the server.
        /// </summary>
        /// <remarks>
        /// LastReply specifies the response to any command sent to the server.
        /// </remarks>
        [Category("HTMLMailer"), Description("The last reply from the server."), DefaultValue(""), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LastReply {
            get {
                try {
                    return ((ibe160C.Jz)obj).H();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
        /// </summary>
        /// <remarks>
        /// The LocalHost property should be used only when it is necessary to explicitly assign the local IP interface that should be used for
        /// making or accepting connections.
        /// </remarks>
        [Category("HTMLMailer"), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {
                try {
                    return obj.GetLocalHost();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetLocalHost(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The server port for SMTP (default 25).
        /// </summary>
        /// <remarks>
        ///   MailPort specifies the connection port of the mail server. The default value for SMTP is 25.
        /// </remarks>
        [Category("HTMLMailer"), Description("The server port for SMTP (default 25)."), DefaultValue(25), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MailPort {
            get {
                try {
                    return obj.GetMailPort();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetMailPort(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The name or address of a mail server (mail relay).
        /// </summary>
        /// <remarks>
        ///   The name (for example, mail.example.com) or IP address of a mail server, or mail relay. This is the server that the messages are passed
        ///   to for forwarding the mail messages to their respective destinations.
        /// </remarks>
        [Category("HTMLMailer"), Description("The name or address of a mail server (mail relay)."), DefaultValue(""), Browsable(true)]
        public string MailServer {
            get {
                try {
                    return obj.GetMailServer();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetMailServer(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Date of the mail message (optional).
        /// </summary>
        /// <remarks>
        ///   Sets the Date header in the mail message. If set to * (recommended), the component will set the value automatically.
        ///   Otherwise, this property must be set to a valid time and date stamp.
        /// </remarks>
        [Category("HTMLMailer"), Description("Date of the mail message (optional)."), DefaultValue("*"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageDate {
            get {
                try {
                    return obj.GetMessageDate();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetMessageDate(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The HTML version of the message.
        /// </summary>
        /// <remarks>
        ///   This is the HTML version of the body of the mail message.
        /// </remarks>
        [Category("HTMLMailer"), Description("The HTML version of the message."), DefaultValue(""), Browsable(true)]
        public string MessageHTML {
            get {
                try {
                    return obj.GetMessageHTML();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetMessageHTML(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The Message Identifier for the message.
        /// </summary>
        /// <remarks>
        ///   Sets the Message-ID header in the mail message. If set to *, which is recommended, the component will automatically generate
        ///   and set a unique MessageId. Otherwise, set this to a unique identifying string to help you identify the message.
        /// </remarks>
        [Category("HTMLMailer"), Description("The Message Identifier for the message."), DefaultValue("*"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageId {
            get {
                try {
                    return obj.GetMessageId();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetMessageId(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The plain text version of the message.
        /// </summary>
        /// <remarks>
        ///   This is the plain text version of the body of the mail message. To include an HTML version of the message as well as a text version,
        ///   set MessageHTML to the HTML version of the message.
        /// </remarks>
        [Category("HTMLMailer"), Description("The plain text version of the message."), DefaultValue(""), Browsable(true)]
        public string MessageText {
            get {
                try {
                    return obj.GetMessageText();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetMessageText(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   An RFC 822 compliant string consisting of extra headers.
        /// </summary>
        /// <remarks>
        ///   Extra RFC 822 compliant headers that are to be added to the message. Multiple headers should be separated by carriage return and linefeed
        ///   characters (CrLf).
        /// </remarks>
        [Category("HTMLMailer"), Description("An RFC 822 compliant string consisting of extra headers."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OtherHeaders {
            get {
                try {
                    return obj.GetOtherHeaders();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetOtherHeaders(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Controls the behavior of the MessageHTML property.
        /// </summary>
        /// <remarks>
        ///   If set to true, HTML tags in the MessageHTML are converted into text and inserted into MessageText.
        /// </remarks>
        [Category("HTMLMailer"), Description("Controls the behavior of the MessageHTML property."), DefaultValue(true), Browsable(true)]
        public bool ParseHTML {
            get {
                try {
                    return obj.GetParseHTML();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetParseHTML(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A password for logon to the MailServer .
        /// </summary>
        /// <remarks>
        ///  The password used to log on to the server, together with User.
        /// </remarks>
        [Category("HTMLMailer"), Description("A password for logon to the MailServer ."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Password {
            get {
                try {
                    return obj.GetPassword();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetPassword(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Priority of the mail message (optional).
        /// </summary>
        /// <remarks>
        ///   Sets the Priority header in the mail message. The default, epUnspecified, leaves the priority unspecified.
        /// </remarks>
        [Category("HTMLMailer"), Description("Priority of the mail message (optional)."), DefaultValue(HtmlmailerPriorities.epUnspecified), Browsable(true)]
        public HtmlmailerPriorities Priority {
            get {
                try {
                    return (HtmlmailerPriorities)obj.GetPriority();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetPriority((int)value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Email address to send a read receipt to.
        /// </summary>
        /// <remarks>
        ///   Sets the Disposition-Notification-To header in the mail message. If a valid email address is specified this will request that the mail
        ///   system generate a message when the recipient reads the email. This is not always reliable. This is different than DeliveryNotificationTo
        ///   which requests that a message be sent when the message has been received by the recipient's SMTP server.
        /// </remarks>
        [Category("HTMLMailer"), Description("Email address to send a read receipt to."), DefaultValue(""), Browsable(true)]
        public string ReadReceiptTo {
            get {
                try {
                    return obj.GetReadReceiptTo();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetReadReceiptTo(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A mail address to which to reply (optional).
        /// </summary>
        /// <remarks>
        /// ReplyTo field, if assigned, gives a mail address to which to reply as stated by the RFC-822 header line Reply-To.
        /// </remarks>
        [Category("HTMLMailer"), Description("A mail address to which to reply (optional)."), DefaultValue(""), Browsable(true)]
        public string ReplyTo {
            get {
                try {
                    return obj.GetReplyTo();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetReplyTo(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A comma separated list of addresses for destinations (required).
        /// </summary>
        /// <remarks>
        ///   SendTo contains a comma separated list of primary recipients of the message.
        /// </remarks>
        [Category("HTMLMailer"), Description("A comma separated list of addresses for destinations (required)."), DefaultValue(""), Browsable(true)]
        public string SendTo {
            get {
                try {
                    return obj.GetSendTo();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetSendTo(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Sensitivity of the mail message (optional).
        /// </summary>
        /// <remarks>
        ///   Sets the Sensitivity header in the mail message. The default, esUnspecified, leaves the sensitivity unspecified.
        /// </remarks>
        [Category("HTMLMailer"), Description("Sensitivity of the mail message (optional)."), DefaultValue(HtmlmailerSensitivities.esUnspecified), Browsable(true)]
        public HtmlmailerSensitivities Sensitivity {
            get {
                try {
                    return (HtmlmailerSensitivities)obj.GetSensitivity();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetSensitivity((int)value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Whether TLS/SSL is enabled.
        /// </summary>
        /// <remarks>
        /// Setting SSLEnabled to true will cause the component to switch to TLS/SSL mode for sending the message to the mail
        /// server. See SSLStartMode for how the security negotiation is handled.
        /// </remarks>
        [Category("HTMLMailer"), Description("Whether TLS/SSL is enabled."), DefaultValue(false), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SSLEnabled {
            get {
                try {
                    return obj.GetSSLEnabled();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetSSLEnabled(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Determines how the component starts the SSL negotiation.
        /// </summary>
        /// <remarks>
        /// This property determines how the SSL/TLS negotiation will happen when SSLEnabled is true.
        /// </remarks>
        [Category("HTMLMailer"), Description("Determines how the component starts the SSL negotiation."), DefaultValue(HtmlmailerSSLStartModes.sslNone), Browsable(true)]
        public HtmlmailerSSLStartModes SSLStartMode {
            get {
                try {
                    return (HtmlmailerSSLStartModes)obj.GetSSLStartMode();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetSSLStartMode((int)value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   The subject of the mail message (optional).
        /// </summary>
        /// <remarks>
        ///   Sets the Subject header in the mail message.
        /// </remarks>
        [Category("HTMLMailer"), Description("The subject of the mail message (optional)."), DefaultValue(""), Browsable(true)]
        public string Subject {
            get {
                try {
                    return obj.GetSubject();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetSubject(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A timeout for the component.
        /// </summary>
        /// <remarks>
        ///   The amount of time, in seconds, the component will wait for an operation to complete before throwing an exception.
        /// </remarks>
        [Category("HTMLMailer"), Description("A timeout for the component."), DefaultValue(60), Browsable(true)]
        public int Timeout {
            get {
                try {
                    // Timeout is in seconds. The constructor sets it to 60 to match its
                    // DefaultValue.
                    return ((ibe160C.Jt)obj).GetTimeout();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetTimeout(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   A user identifier to login as in the MailServer .
        /// </summary>
        /// <remarks>
        ///    The user name to use for logon, together with Password.
        /// </remarks>
        [Category("HTMLMailer"), Description("A user identifier to login as in the MailServer ."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string User {
            get {
                try {
                    return obj.GetUser();
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
            set {
                try {
                    obj.SetUser(value);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Attaches a file to the Attachments array.
        /// </summary>
        /// <remarks>
        ///   This method attaches a file to the Attachments array.
        ///
        ///   After an attachment is added to the array, the component
        ///   will attempt to MIME-encode it along with the rest of the message. The full path of the file should be given.
        ///   The filename given by FileName will be part of the path, and may have to be extracted
        ///   from the path for display purposes. The FileName property is used only for the default displayed filename if
        ///   this attachment is delivered with the current message body, and may be set to whatever value is desired.
        /// </remarks>
        public void AddAttachment(string fileName) {
            // Every public method does this one-time registration on its first call when the
            // constructor did not. rtk may still be null at that point. After the first call the
            // flag skips the step.
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // The path is handed on as given. Errors for a bad path surface from the inner
                // object as InEDIHtmlmailerException.
                obj.AddAttachment(fileName);
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Reports the value of the specified configuration setting.
        /// </summary>
        /// <remarks>
        ///   This method is used to access configuration settings.
        ///
        ///   To retrieve a setting, specify the setting's name in the ConfigurationString
        ///   parameter. To set a configuration setting, use the form Config("SettingName=SettingValue").
        /// </remarks>
        public string Config(string configurationString) {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            // "NodeID" is answered locally and never reaches the inner object's configuration
            // handling.
            if (configurationString == "NodeID") {
                return ibe160C.J.m();
            } else {
                try {
                    // Passing "Name=Value" sets a setting, while a bare name reads it. Inner
                    // errors surface as InEDIHtmlmailerException.
                    return ((ibe160C.um)obj).Config(configurationString);
                } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
                }
            }
        }

        /// <summary>
        ///   Establishes a connection with the MailServer .
        /// </summary>
        /// <remarks>
        ///   Establishes a connection with the MailServer .
        ///
        ///   The Connect method will normally only need to be called explicitly if changes are
        ///   to be made to the component settings before the message is sent.
        /// </remarks>
        public void Connect() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                ((ibe160C.SmtpEngine)obj).Connect();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Disconnects from the MailServer .
        /// </summary>
        /// <remarks>
        ///   Disconnects from the MailServer .
        ///
        ///   The Disconnect method will normally only need to be called explicitly if changes are
        ///   to be made to the component settings prior to reestablishing the connection.
        /// </remarks>
        public void Disconnect() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                ((ibe160C.SmtpEngine)obj).Disconnect();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Processes events from the internal event queue.
        /// </summary>
        /// <remarks>
        ///   Processes events from the internal event queue. Call this method to ensure that all messages queued
        ///   for transfer are handled.
        /// </remarks>
        public void DoEvents() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                obj.DoEvents();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Interrupt the current method.
        /// </summary>
        /// <remarks>
        ///   The method stops executing immediately without firing events, closes the connection
        ///   and resets the component. Polling clients should call this method to interrupt infinite
        ///   loops during a method call.
        /// </remarks>
        public void Interrupt() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // Interrupt resets the component and closes the connection without raising events.
                obj.DoInterrupt();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Resumes an SMTP session if possible and sends queued messages.
        /// </summary>
        /// <remarks>
        ///   This method looks in the specified directory for queued messages and sends them.
        /// </remarks>
        public void ProcessQueue(string queueDir) {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // This sends messages previously written by Queue into the same directory.
                obj.ProcessQueue(queueDir);
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Create a message and add it to the directory specified.
        /// </summary>
        /// <remarks>
        ///   This method queues a message. This message will be placed in the queue directory specified
        ///   as a file with a .EML extension containing the data as it would be sent. The method returns
        ///   the file created by the queue operation.
        /// </remarks>
        public string Queue(string queueDir) {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // The return value is the path of the file the inner object created in queueDir.
                return obj.Queue(queueDir);
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Resets the component.
        /// </summary>
        /// <remarks>
        ///   The Reset method resets/reinitializes the component back to its original state.
        /// </remarks>
        public void Reset() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                obj.ca();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Resets all the message headers.
        /// </summary>
        /// <remarks>
        ///   This method resets all the header fields, as well as
        ///   the recipient list, attachments, and linked images back to their blank (default) settings.
        /// </remarks>
        public void ResetHeaders() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // Unlike Reset, this clears only message headers, recipients, attachments and
                // images.
                obj.ResetHeaders();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   Sends the message as specified.
        /// </summary>
        /// <remarks>
        ///   Sends the message as specified in the MessageText, MessageHTML, From, SendTo, Subject, Attachments, Cc, and BCc properties.
        /// </remarks>
        public void Send() {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // Send uses the bodies, headers, recipients and attachments set at the time of the
                // call. A stream given to SetMessageHTMLStream must still be readable here.
                obj.Send();
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }

        /// <summary>
        ///   The stream used to read the HTML part of the message to be sent.
        /// </summary>
        /// <remarks>
        ///   This stream object provides an alternative to the MessageHTML property.
        ///   This stream is used internally to read the message data to be sent. The stream must be available
        ///   for reading at the time Send is called.
        ///
        ///   There can also be no IP communication with the server while reading from
        ///   this stream, (i.e. the stream should not read from the server over a TCP connection).
        /// </remarks>
        public void SetMessageHTMLStream(System.IO.Stream messageStream) {
            if (!rtk_pass) {
                ibe160C.n.s(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
            try {
                // The stream is cast directly to the inner stream type. A stream of another type
                // throws InvalidCastException, which is not wrapped because only the inner
                // exception type is caught.
                obj.SetMessageHTMLStream((ibe160C.EngineStream)messageStream);
            } catch (ibe160C.EdiEngineException ex) {
    throw new InEDIHtmlmailerException(ex);
            }
        }
        #endregion
    }
#endregion
}
