using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using FtpClient;

namespace nsoftware.@async.GardeLia {

    // <summary>
    // The HTMLMailer component is used to send HTML and plaintext formatted messages.
    // </summary>
    [DefaultEventAttribute("OnTransfer")]
    [LicenseProvider(typeof(HtmlmailerExtraValues))]
    public class Htmlmailer : System.ComponentModel.Component, FtpClient.IFileTransferEvents, FtpClient.ISslEvents {
        FtpClient.HtmlMessageBuilder obj;
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        static object GetHttpContext() {
            try {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch {
                return null;
            }
        }
        static object GetHttpContextBase() {
            return null;
        }
        private object syncObj;
        private string rtk;
        System.ComponentModel.License lob;

        void CheckCancelException(System.Exception e) {
            while (e != null) {
                if (e is System.Threading.Tasks.TaskCanceledException) {
                    throw e; // throw the first cancellation exception
                }
                e = e.InnerException;
            }
        }


        // Connection Status

        /// <summary>
        /// This event is fired to indicate changes in the connection state.
        /// </summary>
        [DescriptionAttribute("This event is fired to indicate changes in the connection state.")]
        public event System.EventHandler<HtmlmailerConnectionStatusEventArgs> OnConnectionStatus;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if (OnConnectionStatus != null) {
                HtmlmailerConnectionStatusEventArgs e = new HtmlmailerConnectionStatusEventArgs();


                e.Charset = this.obj.p();


                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnConnectionStatus, e);
                    } else {
                        OnConnectionStatus(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
            }
        }

        // EndTransfer

        /// <summary>
        /// Fired when the message text completes transferring.
        /// </summary>
        [DescriptionAttribute("Fired when the message text completes transferring.")]
        public event System.EventHandler<HtmlmailerEndTransferEventArgs> OnEndTransfer;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction) {
            if (OnEndTransfer != null) {
                HtmlmailerEndTransferEventArgs e = new HtmlmailerEndTransferEventArgs();


                e.Charset = this.obj.p();


                e._Direction = direction;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnEndTransfer, e);
                    } else {
                        OnEndTransfer(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the EndTransfer event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
            }
        }

        // Error

        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        [DescriptionAttribute("Information about errors during data delivery.")]
        public event System.EventHandler<HtmlmailerErrorEventArgs> OnError;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();


                e.Charset = this.obj.p();


                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnError, e);
                    } else {
                        OnError(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the Error event handler: " + exp.Message);
                    this.obj.s(ex);
                }
            }
        }

        // PITrail

        /// <summary>
        /// Traces the commands sent to the mail server, and the respective replies.
        /// </summary>
        [DescriptionAttribute("Traces the commands sent to the mail server, and the respective replies.")]
        public event System.EventHandler<HtmlmailerPITrailEventArgs> OnPITrail;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FirePITrail(int direction, string message) {
            if (OnPITrail != null) {
                HtmlmailerPITrailEventArgs e = new HtmlmailerPITrailEventArgs();


                e.Charset = this.obj.p();


                e._Direction = direction;
                e._Message = message;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnPITrail, e);
                    } else {
                        OnPITrail(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the PITrail event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
            }
        }

        // SSLServerAuthentication

        /// <summary>
        /// Fired after the server presents its certificate to the client.
        /// </summary>
        [DescriptionAttribute("Fired after the server presents its certificate to the client.")]
        public event System.EventHandler<HtmlmailerSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null) {
                HtmlmailerSSLServerAuthenticationEventArgs e = new HtmlmailerSSLServerAuthenticationEventArgs();


                e.Charset = this.obj.p();


                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnSSLServerAuthentication, e);
                    } else {
                        OnSSLServerAuthentication(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
                accept[0] = e._Accept;
            }
        }

        // SSLStatus

        /// <summary>
        /// Shows the progress of the secure connection.
        /// </summary>
        [DescriptionAttribute("Shows the progress of the secure connection.")]
        public event System.EventHandler<HtmlmailerSSLStatusEventArgs> OnSSLStatus;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus != null) {
                HtmlmailerSSLStatusEventArgs e = new HtmlmailerSSLStatusEventArgs();


                e.Charset = this.obj.p();


                e._Message = message;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnSSLStatus, e);
                    } else {
                        OnSSLStatus(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the SSLStatus event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
            }
        }

        // StartTransfer

        /// <summary>
        /// Fired when the message text starts transferring.
        /// </summary>
        [DescriptionAttribute("Fired when the message text starts transferring.")]
        public event System.EventHandler<HtmlmailerStartTransferEventArgs> OnStartTransfer;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction) {
            if (OnStartTransfer != null) {
                HtmlmailerStartTransferEventArgs e = new HtmlmailerStartTransferEventArgs();


                e.Charset = this.obj.p();


                e._Direction = direction;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnStartTransfer, e);
                    } else {
                        OnStartTransfer(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the StartTransfer event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
            }
        }

        // Transfer

        /// <summary>
        /// Fired while the message text gets transferred to MailServer .
        /// </summary>
        [DescriptionAttribute("Fired while the message text gets transferred to MailServer .")]
        public event System.EventHandler<HtmlmailerTransferEventArgs> OnTransfer;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (OnTransfer != null) {
                HtmlmailerTransferEventArgs e = new HtmlmailerTransferEventArgs();


                e.Charset = this.obj.p();


                e._Direction = direction;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                e._TextB = text;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnTransfer, e);
                    } else {
                        OnTransfer(this, e);
                    }
                } catch (Exception exp) {
                    FtpClient.EngineException ex = new FtpClient.EngineException(exp, -1, "An unhandled error occurred in the Transfer event handler: " + exp.Message);
                    ReportEventError(ex);
                    this.obj.s(ex);
                }
            }
        }

        private void ReportEventError(FtpClient.EngineException ce) {
            if (OnError != null) {
                HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();
                e._ErrorCode = ce.P();
                e._Description = ce.X();
                OnError(this, e);
            }
        }

        private SynchronizationContext invoker;

        /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [DefaultValue(null), DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
        public SynchronizationContext InvokeThrough {
            get {
                return this.invoker;
            }
            set {
                invoker = value;
            }
        }

        private void InvokeEvent(System.Delegate onEventDelegate, Object onEventArgs) {
            lock (syncObj) {
                bool finished = false;
                System.Exception handlerError = null;
                invoker.Post(obj =>
                {
                    try {
                        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                    } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
                        finished = true;
                    }
                }, null);
                while (!finished) {
                    FtpClient.ThreadWaiter.a(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
        }

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object SyncRoot {
            set {
                this.obj.m(value);
            }
            get {
                return this.obj.X();
            }
        }

        // <summary>
        // This property contains paths of the files to attach to the message.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("HTMLMailer"), Description("This property contains paths of the files to attach to the message."), Browsable(false)]
        public FileAttachmentList Attachments {
            get {
                try {
                    return new FileAttachmentList(this.obj.GetAttachments(), false);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This property is used when connecting to the mail server.
        // </summary>
        [DefaultValue(HtmlmailerAuthMechanisms.amUserPassword), Category("HTMLMailer"), Browsable(true), Description("This property is used when connecting to the mail server."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public HtmlmailerAuthMechanisms AuthMechanism {
            get {
                try {
                    return (HtmlmailerAuthMechanisms)((int)((FtpClient.FileAttachable)this.obj).i());
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.HandleReplyCode((int)value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A comma separated list of addresses for blind carbon copies (optional).
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("A comma separated list of addresses for blind carbon copies (optional)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string BCc {
            get {
                try {
                    return this.obj.GetBccHeader();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetBccHeader(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A comma separated list of addresses for carbon copies (optional).
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("A comma separated list of addresses for carbon copies (optional)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Cc {
            get {
                try {
                    return this.obj.GetCcHeader();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetCcHeader(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This shows whether the component is connected.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("HTMLMailer"), Browsable(false), Description("This shows whether the component is connected."), DefaultValue(false)]
        public bool Connected {
            get {
                try {
                    return this.obj.ax();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // Email address to which to send a delivery notification.
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("Email address to which to send a delivery notification."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DeliveryNotificationTo {
            get {
                try {
                    return this.obj.GetReturnReceiptTo();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetReturnReceiptTo(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }


        // <summary>
        // A set of properties related to firewall access.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("HTMLMailer"), Browsable(true), Description("A set of properties related to firewall access.")]
        public Firewall Firewall {
            get {
                try {
                    FtpClient.FirewallSettings2 ret = this.obj.mA();
                    return ret == null ? null : new Firewall(ret);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.jK(value == null ? null : value.Unwrap());
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

#if !MONO && (!__MOBILE__ || IOS)
        /// <summary>
        /// Indicates if the value of Firewall should be persisted at design time.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() {
            return (this.Firewall != null);
        }
#endif

        // <summary>
        // The email address of the sender (required).
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("The email address of the sender (required)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string From {
            get {
                try {
                    return this.obj.GetFromAddress();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetFromAddress(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This property includes the path to a local HTML file.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("HTMLMailer"), Browsable(false), Description("This property includes the path to a local HTML file."), DefaultValue("")]
        public string HTMLFile {
            get {
                try {
                    return this.obj.GetSourceFilePath();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetSourceFilePath(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The current status of the component.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("HTMLMailer"), Browsable(true), Description("The current status of the component."), DefaultValue(true), ReadOnly(true)]
        public bool Idle {
            get {
                try {
                    return ((FtpClient.SmtpMailer2)this.obj).IsIdle();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This property includes the embedded images in the HTML message.
        // </summary>
        [Browsable(true), Category("HTMLMailer"), Description("This property includes the embedded images in the HTML message."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HTMLImageList Images {
            get {
                try {
                    return new HTMLImageList(this.obj.PrepareSessionAsync(), false);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // Importance of the mail message (optional).
        // </summary>
        [DefaultValue(HtmlmailerImportances.miUnspecified), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("Importance of the mail message (optional).")]
        public HtmlmailerImportances Importance {
            get {
                try {
                    return (HtmlmailerImportances)this.obj.GetImportance();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetImportance((int)value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This contains the last line the server sent in response to a command.
        // </summary>
        [ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(true), Category("HTMLMailer"), Description("The last reply from the server."), DefaultValue("")]
        public string LastReply {
            get {
                try {
                    return ((FtpClient.FileAttachable)this.obj).F();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
        // </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("HTMLMailer"), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DefaultValue("")]
        public string LocalHost {
            get {
                try {
                    return this.obj.xZ();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.xm(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The server port for SMTP (default 25).
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("HTMLMailer"), Browsable(false), Description("The server port for SMTP (default 25)."), DefaultValue(25)]
        public int MailPort {
            get {
                try {
                    return this.obj.GetPort();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetPort(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The name or address of a mail server (mail relay).
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("The name or address of a mail server (mail relay)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MailServer {
            get {
                try {
                    return this.obj.GetHostName();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.Connect(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // Date of the mail message (optional).
        // </summary>
        [Category("HTMLMailer"), Browsable(false), Description("Date of the mail message (optional)."), DefaultValue("*"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageDate {
            get {
                try {
                    return this.obj.GetDateHeader();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetDateHeader(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This property includes the HTML version of the message.
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("This property includes the HTML version of the message."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MessageHTML {
            get {
                try {
                    return this.obj.GetHeaderText();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetSourceHtml(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The Message Identifier for the message.
        // </summary>
        [Category("HTMLMailer"), Browsable(false), Description("The Message Identifier for the message."), DefaultValue("*"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageId {
            get {
                try {
                    return this.obj.GetMessageId();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetMessageId(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The collection of recipients of the message.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("HTMLMailer"), Browsable(true), Description("The collection of recipients of the message.")]
        public MessageRecipientList MessageRecipients {
            get {
                try {
                    return new MessageRecipientList(this.obj.GetRecipients(), false);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This property includes the plaintext version of the message.
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("This property includes the plaintext version of the message."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MessageText {
            get {
                try {
                    return this.obj.GetMessageText();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetMessageText(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // An RFC 822 compliant string consisting of extra headers.
        // </summary>
        [Category("HTMLMailer"), Browsable(false), Description("An RFC 822 compliant string consisting of extra headers."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OtherHeaders {
            get {
                try {
                    return this.obj.GetOtherHeaders();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetOtherHeaders(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // This property controls the behavior of the MessageHTML property.
        // </summary>
        [DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("This property controls the behavior of the MessageHTML property.")]
        public bool ParseHTML {
            get {
                try {
                    return this.obj.GetUseEncoder();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetUseEncoder(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A password for logon to the MailServer .
        // </summary>
        [Category("HTMLMailer"), Browsable(false), Description("A password for logon to the MailServer ."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Password {
            get {
                try {
                    return this.obj.GetPassword();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetPassword2(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // Priority of the mail message (optional).
        // </summary>
        [DefaultValue(HtmlmailerPriorities.epUnspecified), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("Priority of the mail message (optional).")]
        public HtmlmailerPriorities Priority {
            get {
                try {
                    return (HtmlmailerPriorities)this.obj.GetPriority();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetPriority((int)value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // Email address to send a read receipt to.
        // </summary>
        [Browsable(true), Category("HTMLMailer"), Description("Email address to send a read receipt to."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ReadReceiptTo {
            get {
                try {
                    return this.obj.GetDispositionNotificationTo();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetDispositionNotificationTo(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A mail address to which to reply (optional).
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("A mail address to which to reply (optional)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ReplyTo {
            get {
                try {
                    return this.obj.GetReplyTo();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetReplyTo(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A comma separated list of addresses for destinations (required).
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("A comma separated list of addresses for destinations (required)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SendTo {
            get {
                try {
                    return this.obj.GetToHeader();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetToHeader(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // Sensitivity of the mail message (optional).
        // </summary>
        [DefaultValue(HtmlmailerSensitivities.esUnspecified), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("Sensitivity of the mail message (optional).")]
        public HtmlmailerSensitivities Sensitivity {
            get {
                try {
                    return (HtmlmailerSensitivities)this.obj.GetSensitivity();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetSensitivity((int)value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }


        // <summary>
        // Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLAcceptServerCert {
            get {
                try {
                    FtpClient.CertificateHandle2 ret = this.obj.xj();
                    return ret == null ? null : new Certificate(ret);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.jx(value == null ? null : value.Unwrap());
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

#if !MONO && (!__MOBILE__ || IOS)
        /// <summary>
        /// Indicates if the value of SSLAcceptServerCert should be persisted at design time.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
            return (this.SSLAcceptServerCert != null);
        }
#endif

        // <summary>
        // The certificate to be used during SSL negotiation.
        // </summary>
        [Category("HTMLMailer"), Browsable(true), Description("The certificate to be used during SSL negotiation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLCert {
            get {
                try {
                    FtpClient.CertificateHandle2 ret = this.obj.xg();
                    return ret == null ? null : new Certificate(ret);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.jj(value == null ? null : value.Unwrap());
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

#if !MONO && (!__MOBILE__ || IOS)
        /// <summary>
        /// Indicates if the value of SSLCert should be persisted at design time.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return (this.SSLCert != null);
        }
#endif

        // <summary>
        // This specifies the SSL/TLS implementation to use.
        // </summary>
        [DefaultValue(HtmlmailerSSLProviders.sslpAutomatic), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("This specifies the SSL/TLS implementation to use.")]
        public HtmlmailerSSLProviders SSLProvider {
            get {
                try {
                    return (HtmlmailerSSLProviders)this.obj.xo();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.js((int)value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The server certificate for the last established connection.
        // </summary>
        [Browsable(true), ReadOnly(true), Category("HTMLMailer"), Description("The server certificate for the last established connection."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Certificate SSLServerCert {
            get {
                try {
                    FtpClient.CertificateHandle2 ret = this.obj.mD();
                    return ret == null ? null : new Certificate(ret);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

#if !MONO && (!__MOBILE__ || IOS)
        /// <summary>
        /// Indicates if the value of SSLServerCert should be persisted at design time.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() {
            return false;
        }
#endif

        // <summary>
        // Determines how the component starts the SSL negotiation.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("Determines how the component starts the SSL negotiation."), DefaultValue(HtmlmailerSSLStartModes.sslAutomatic)]
        public HtmlmailerSSLStartModes SSLStartMode {
            get {
                try {
                    return (HtmlmailerSSLStartModes)this.obj.DT();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.sh((int)value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // The subject of the mail message (optional).
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("The subject of the mail message (optional)."), DefaultValue("")]
        public string Subject {
            get {
                try {
                    return this.obj.GetSubject();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetSubject(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A timeout for the component.
        // </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("HTMLMailer"), Description("A timeout for the component."), DefaultValue(60)]
        public int Timeout {
            get {
                try {
                    return ((FtpClient.ITimeoutProvider)this.obj).o();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.U(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }

        // <summary>
        // A user identifier to login as in the MailServer .
        // </summary>
        [Category("HTMLMailer"), Browsable(false), Description("A user identifier to login as in the MailServer ."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string User {
            get {
                try {
                    return this.obj.GetUserName();
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
            set {
                try {
                    this.obj.SetUserName(value);
                } catch (FtpClient.EngineException e) {
                    throw new GardeLiaHtmlmailerException(e);
                }
            }
        }


        // <summary>
        // This method adds a file to the Attachments property.
        // </summary>
        public System.Threading.Tasks.Task AddAttachment(string fileName) {
            return AddAttachment(fileName, System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method adds a file to the Attachments property.
        // </summary>
        public async System.Threading.Tasks.Task AddAttachment(string fileName, System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await AddAttachmentGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.AddAttachmentAsync(fileName);
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) AddAttachmentGuard.Release();
            }
        }

        // <summary>
        // This method calculates the message text based on the HTML message text, using a text/plain MIME part.
        // </summary>
        public System.Threading.Tasks.Task CalcMessageText() {
            return CalcMessageText(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method calculates the message text based on the HTML message text, using a text/plain MIME part.
        // </summary>
        public async System.Threading.Tasks.Task CalcMessageText(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await CalcMessageTextGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.CloseChannelAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) CalcMessageTextGuard.Release();
            }
        }

        // <summary>
        // Sets or queries a configuration setting.
        // </summary>
        public System.Threading.Tasks.Task<string> Config(string configurationString) {
            return Config(configurationString, System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // Sets or queries a configuration setting.
        // </summary>
        public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
            if (configurationString == "NodeID") {
        		return FtpClient.NodeIdentity2.g();
            }
            if (configurationString == "BuildInfo") {
            	return "22.0.8648";
            }
            if (configurationString == "MajorVersion") {
            	return "22";
            }
            if (configurationString == "LicenseInfo") {
        		return FtpClient.LicenseHelper.j(42, typeof(Htmlmailer), this.rtk, "");
        	}
            if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0)) {
#pragma warning disable CS0618
                FtpClient.LicenseHelper.t(this.rtk);
#pragma warning restore
            }
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await ConfigGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                return await this.obj.ProcessSettingAsync(configurationString);
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) ConfigGuard.Release();
            }
        }

        // <summary>
        // This method connects to MailServer.
        // </summary>
        public System.Threading.Tasks.Task Connect() {
            return Connect(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method connects to MailServer.
        // </summary>
        public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await ConnectGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.BeginSessionAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) ConnectGuard.Release();
            }
        }

        // <summary>
        // This method disconnects from the host.
        // </summary>
        public System.Threading.Tasks.Task Disconnect() {
            return Disconnect(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method disconnects from the host.
        // </summary>
        public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await DisconnectGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.EndSessionAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) DisconnectGuard.Release();
            }
        }

        // <summary>
        // This method processes pending events.
        // </summary>
        public System.Threading.Tasks.Task DoEvents() {
            return DoEvents(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method processes pending events.
        // </summary>
        public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.t();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) DoEventsGuard.Release();
            }
        }

        // <summary>
        // Interrupt any current transfer.
        // </summary>
        public System.Threading.Tasks.Task Interrupt() {
            return Interrupt(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // Interrupt any current transfer.
        // </summary>
        public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await InterruptGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.SendPartialAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) InterruptGuard.Release();
            }
        }

        // <summary>
        // Sends the files in the queueDir directory to MailServer.
        // </summary>
        public System.Threading.Tasks.Task ProcessQueue(string queueDir) {
            return ProcessQueue(queueDir, System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // Sends the files in the queueDir directory to MailServer.
        // </summary>
        public async System.Threading.Tasks.Task ProcessQueue(string queueDir, System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await ProcessQueueGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.SendQueueDirectoryAsync(queueDir);
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) ProcessQueueGuard.Release();
            }
        }

        // <summary>
        // This method places the current message in the given queueDir without sending it to MailServer,
        // and returns the filename of the queued message.
        // </summary>
        public System.Threading.Tasks.Task<string> Queue(string queueDir) {
            return Queue(queueDir, System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method places the current message in the given queueDir without sending it to MailServer,
        // and returns the filename of the queued message.
        // </summary>
        public async System.Threading.Tasks.Task<string> Queue(string queueDir, System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await QueueGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                return await this.obj.QueueMessageFileAsync(queueDir);
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) QueueGuard.Release();
            }
        }

        // <summary>
        // This method resets the component.
        // </summary>
        public System.Threading.Tasks.Task Reset() {
            return Reset(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method resets the component.
        // </summary>
        public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await ResetGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.ResetAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) ResetGuard.Release();
            }
        }

        // <summary>
        // This method resets the mail headers.
        // </summary>
        public System.Threading.Tasks.Task ResetHeaders() {
            return ResetHeaders(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // This method resets the mail headers.
        // </summary>
        public async System.Threading.Tasks.Task ResetHeaders(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await ResetHeadersGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await ((FtpClient.SmtpMailer2)this.obj).PrepareSessionAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) ResetHeadersGuard.Release();
            }
        }

        // <summary>
        // Sends a mail message.
        // </summary>
        public System.Threading.Tasks.Task Send() {
            return Send(System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // Sends a mail message.
        // </summary>
        public async System.Threading.Tasks.Task Send(System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await SendGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.OpenChannelAsync();
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) SendGuard.Release();
            }
        }

        // <summary>
        // Sends a custom command to MailServer.
        // </summary>
        public System.Threading.Tasks.Task SendCommand(string command) {
            return SendCommand(command, System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // Sends a custom command to MailServer.
        // </summary>
        public async System.Threading.Tasks.Task SendCommand(string command, System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await SendCommandGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await ((FtpClient.SmtpMailer2)this.obj).SendTextAsync(command);
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) SendCommandGuard.Release();
            }
        }

        // <summary>
        // Sets a stream containing the HTML text of the message to be sent.
        // </summary>
        public System.Threading.Tasks.Task SetMessageHTMLStream(System.IO.Stream messageStream) {
            return SetMessageHTMLStream(messageStream, System.Threading.CancellationToken.None);
        }
		
        // <summary>
        // Sets a stream containing the HTML text of the message to be sent.
        // </summary>
        public async System.Threading.Tasks.Task SetMessageHTMLStream(System.IO.Stream messageStream, System.Threading.CancellationToken cancellationToken) {
            RTKCheck();
            bool acquired = false;
            try {
                if (!this.disposed) { await SetMessageHTMLStreamGuard.WaitAsync(cancellationToken); acquired = true; }
                this.obj.c(cancellationToken);

                await this.obj.SetSourceStreamAsync((FtpClient.StreamAdapter)messageStream);
            } catch (FtpClient.EngineException ex) {
                CheckCancelException(ex);
                throw new GardeLiaHtmlmailerException(ex);
            } finally {
                this.obj.c(System.Threading.CancellationToken.None);
                if (!this.disposed && acquired) SetMessageHTMLStreamGuard.Release();
            }
        }
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Htmlmailer() :
            this((System.ComponentModel.IContainer)null, (string)null) {}
        /// <summary>
        /// Initializes a new instance of the class with the specified runtime license key.
        /// </summary>
        public Htmlmailer(string rtk) :
            this((System.ComponentModel.IContainer)null, rtk) {}
        /// <summary>
        /// Initializes a new instance of the class with the specified container.
        /// </summary>
        public Htmlmailer(System.ComponentModel.IContainer container) :
            this(container, (string)null) {}

        bool disposed = false;
        bool rtk_pass = false;

        SemaphoreSlim AddAttachmentGuard        = new SemaphoreSlim(1, 1);
        SemaphoreSlim CalcMessageTextGuard      = new SemaphoreSlim(1, 1);
        SemaphoreSlim ConfigGuard               = new SemaphoreSlim(1, 1);
        SemaphoreSlim ConnectGuard              = new SemaphoreSlim(1, 1);
        SemaphoreSlim DisconnectGuard           = new SemaphoreSlim(1, 1);
        SemaphoreSlim DoEventsGuard             = new SemaphoreSlim(1, 1);
        SemaphoreSlim InterruptGuard            = new SemaphoreSlim(1, 1);
        SemaphoreSlim ProcessQueueGuard         = new SemaphoreSlim(1, 1);
        SemaphoreSlim QueueGuard                = new SemaphoreSlim(1, 1);
        SemaphoreSlim ResetGuard                = new SemaphoreSlim(1, 1);
        SemaphoreSlim ResetHeadersGuard         = new SemaphoreSlim(1, 1);
        SemaphoreSlim SendGuard                 = new SemaphoreSlim(1, 1);
        SemaphoreSlim SendCommandGuard          = new SemaphoreSlim(1, 1);
        SemaphoreSlim SetMessageHTMLStreamGuard = new SemaphoreSlim(1, 1);


        /// <summary>
        /// Initializes a new instance of the class with the specified container and runtime license key.
        /// </summary>
        public Htmlmailer(System.ComponentModel.IContainer container, string rtk) {
            if (container != null) container.Add(this);
            try {
                syncObj = new object();
                this.obj = new FtpClient.HtmlMessageBuilder(this, syncObj);

                this.obj.n("GardeLia");
                ((FtpClient.ILicenseGate)this.obj).T("8648");

                this.obj.HandleReplyCode((int)(0)); // amUserPassword
                this.obj.SetBccHeader((string)(""));
                this.obj.SetCcHeader((string)(""));
                this.obj.SetReturnReceiptTo((string)(""));
                this.obj.SetFromAddress((string)(""));
                this.obj.SetImportance((int)(0)); // miUnspecified
                this.obj.Connect((string)(""));
                this.obj.SetSourceHtml((string)(""));
                this.obj.SetMessageText((string)(""));
                this.obj.SetUseEncoder((bool)(true));
                this.obj.SetPriority((int)(0)); // epUnspecified
                this.obj.SetDispositionNotificationTo((string)(""));
                this.obj.SetReplyTo((string)(""));
                this.obj.SetToHeader((string)(""));
                this.obj.SetSensitivity((int)(0)); // esUnspecified
                this.obj.js((int)(0)); // sslpAutomatic
                this.obj.sh((int)(0)); // sslAutomatic
                this.obj.SetSubject((string)(""));
                this.obj.U((int)(60));
            } catch (FtpClient.EngineException) {
            }
            if( FtpClient.ILicenseGate.T()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            } else {
                if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                    lock (typeof(System.ComponentModel.LicenseManager)) {
                        System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
                        try {
                            System.ComponentModel.LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
                            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                            System.ComponentModel.LicenseManager.Validate(typeof(Htmlmailer), this);
                        } catch (System.Exception) {
                        } finally {
                            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                            System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
                        }
                    }
                } else
                    lob = System.ComponentModel.LicenseManager.Validate(typeof(Htmlmailer), this);
            }
        }

        /// <summary>
        /// About HTMLMailer
        /// </summary>
        [DefaultValue("GardeLia 2022 - www.nsoftware.com")]
        [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
        [EditorAttribute("nsoftware.async.GardeLia.AboutHtmlmailerTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")][ParenthesizePropertyName(true)]
        public string About {
            get {
                return "GardeLia 2022 [Build 8648]";
            }
            set { }
        }

        /// <summary>
        /// Runtime license key.
        /// </summary>
        [Browsable(false), Category("HTMLMailer"), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                try {
                    int i_rtkret = 0;
                    rtk = FtpClient.LicenseHelper.t(42, typeof(Htmlmailer), ref i_rtkret);
                } catch (System.Exception) { }
                return (rtk != null) ? rtk : "";
            }
            set {
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-")
                    rtk = null;
            }
        }

        void RTKCheck() {
            if (!rtk_pass) {
                FtpClient.LicenseHelper.j(42, typeof(Htmlmailer), this.rtk);
                rtk_pass = true;
            }
        }


        void MyDispose() {
            if (lob != null) {
                lob.Dispose(); lob = null;
            }
            if (this.obj != null)
                this.obj.Dispose();
        }
        /// <summary>
        /// Releases the resources used by the component.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
                if (!disposed) {
                    disposed = true;

                    AddAttachmentGuard.Dispose();
                    CalcMessageTextGuard.Dispose();
                    ConfigGuard.Dispose();
                    ConnectGuard.Dispose();
                    DisconnectGuard.Dispose();
                    DoEventsGuard.Dispose();
                    InterruptGuard.Dispose();
                    ProcessQueueGuard.Dispose();
                    QueueGuard.Dispose();
                    ResetGuard.Dispose();
                    ResetHeadersGuard.Dispose();
                    SendGuard.Dispose();
                    SendCommandGuard.Dispose();
                    SetMessageHTMLStreamGuard.Dispose();
                }
            } finally {
                base.Dispose(disposing);
            }
        }


    }






}
