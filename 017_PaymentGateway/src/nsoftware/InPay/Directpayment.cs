/*
 * Exposes a credit-card request object as a designer-friendly component that sends direct card
 * payments to PayPal's NVP endpoint. The constructor builds that request object, seeds it with
 * defaults that match the DefaultValue attributes, and runs one of several license checks. The
 * public methods repeat a once-per-instance runtime key check and then forward to the request
 * object. Properties forward without that check, turn its GatewayException into
 * InPayDirectpaymentException, and wrap internal data objects in public wrapper types on the way
 * out and unwrap them on the way in. The request object calls back through the Fire methods, which
 * build event args and run the handlers either directly or on the InvokeThrough control's thread,
 * and pass handler exceptions back to the request object's HandleError.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using PaymentGateway;

namespace nsoftware.InPay{
    /// <summary>
    /// When a designer user double-clicks the component, the designer creates a handler for the
    /// default event, here OnSSLStatus.
    /// </summary>
    [DefaultEvent("OnSSLStatus")]
    [LicenseProviderAttribute(typeof(DirectpaymentExtraValues))]
    public class Directpayment : System.ComponentModel.Component, ErrorListener, IComponentSettings{

        #region Event Declarations

        public delegate void OnErrorHandler(object sender, DirectpaymentErrorEventArgs e);
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError{
            // Handlers are stored in the private cfg field, so FireError and ReportEventError can
            // test it for null and call it directly.
            add { cfg = (OnErrorHandler) System.Delegate.Combine(cfg, value); }
            remove { cfg = (OnErrorHandler) System.Delegate.Remove(cfg, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // With no subscriber the call does nothing, so an error reported through this path is
            // dropped unless a handler is attached.
            if (cfg != null) {
                DirectpaymentErrorEventArgs e = new DirectpaymentErrorEventArgs();
                // The charset comes from the request object, so the event args can use the same
                // encoding that the request object uses for text.
                e.Charset = ((StringHelper) obj).GetCharset();
                e._ErrorCode = errorCode;e._Description = description;
                try {
                  // When a control is set through InvokeThrough and the call comes from another
                  // thread, the handler runs on that control's thread through InvokeEvent;
                  // otherwise it runs at once on the calling thread.
                  if ((invoker != null)&&(invoker.InvokeRequired)) InvokeEvent(cfg, e); else cfg(this, e);
                } catch (System.Exception _ex) {
                   // The handler's exception is wrapped with code -1 and handed to the request
                   // object. Unlike the other Fire methods, this one does not call
                   // ReportEventError, which would run the same cfg handlers that just threw.
                   PaymentGateway.GatewayException _ce = new PaymentGateway.GatewayException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
                   obj.HandleError(_ce);
                }

            }
        }

        public delegate void OnSSLServerAuthenticationHandler(object sender, DirectpaymentSSLServerAuthenticationEventArgs e);
        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication{
            // Handlers are kept in cfh, which FireSSLServerAuthentication tests for null before it
            // builds event args.
            add { cfh = (OnSSLServerAuthenticationHandler) System.Delegate.Combine(cfh, value); }
            remove { cfh = (OnSSLServerAuthenticationHandler) System.Delegate.Remove(cfh, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (cfh != null) {
                DirectpaymentSSLServerAuthenticationEventArgs e = new DirectpaymentSSLServerAuthenticationEventArgs();
                e.Charset = ((StringHelper) obj).GetCharset();
                // Only the first element of accept is read, so the caller must pass an array with
                // at least one element.
                e._CertEncodedB = certEncoded;e._CertSubject = certSubject;e._CertIssuer = certIssuer;e._Status = status;e._Accept = accept[0];
                try {
                  if ((invoker != null)&&(invoker.InvokeRequired)) InvokeEvent(cfh, e); else cfh(this, e);
                } catch (System.Exception _ex) {
                   PaymentGateway.GatewayException _ce = new PaymentGateway.GatewayException(_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + _ex.Message);
                   // The handler's failure is first reported to any Error subscribers and then
                   // passed to the request object's own error handling.
                   ReportEventError(_ce);
                   obj.HandleError(_ce);
                }

                // The handler's choice is copied back even if the handler threw, so a handler that
                // set Accept before failing still changes the outcome. For example, accept is
                // passed as {false}, the handler sets Accept to true, and the caller then reads
                // accept[0] as true.
                accept[0] = e._Accept;
            }
        }

        public delegate void OnSSLStatusHandler(object sender, DirectpaymentSSLStatusEventArgs e);
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus{
            // Handlers are kept in cfi, which FireSSLStatus tests before it builds the args.
            add { cfi = (OnSSLStatusHandler) System.Delegate.Combine(cfi, value); }
            remove { cfi = (OnSSLStatusHandler) System.Delegate.Remove(cfi, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message)
        {
            if (cfi != null) {
                DirectpaymentSSLStatusEventArgs e = new DirectpaymentSSLStatusEventArgs();
                // As in the other Fire methods, the charset comes from the request object before
                // the message is attached.
                e.Charset = ((StringHelper) obj).GetCharset();
                e._Message = message;
                try {
                  if ((invoker != null)&&(invoker.InvokeRequired)) InvokeEvent(cfi, e); else cfi(this, e);
                } catch (System.Exception _ex) {
                   PaymentGateway.GatewayException _ce = new PaymentGateway.GatewayException(_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + _ex.Message);
                   // A failing status handler is reported through the Error event and then to the
                   // request object, in that order.
                   ReportEventError(_ce);
                   obj.HandleError(_ce);
                }

            }
        }
        #endregion

        /// <summary>
        /// Turns an exception from an SSL event handler into an Error event by copying its code and
        /// description. It calls cfg directly on the current thread and does not set the charset,
        /// so it behaves differently from FireError.
        /// </summary>
        private void ReportEventError(PaymentGateway.GatewayException ce)
        {
            if (cfg != null) {
                DirectpaymentErrorEventArgs e = new DirectpaymentErrorEventArgs();
                e._ErrorCode = ce.GetErrorCode();
                e._Description = ce.GetDescription();
                cfg(this, e);
            }
        }

        #region iTransferObject Members

        #region Constructors and Destructors
        /// <summary>
        /// The three shorter constructors all chain to the two-argument constructor, passing null
        /// for the container or the runtime key they do not take.
        /// </summary>
        public Directpayment() : this(null, null) { }
        public Directpayment(String rtk) : this(null, rtk) { }
        public Directpayment(IContainer container) : this(container, null) { }
        /// <summary>
        /// Set once the license has been accepted, so RTKCheck skips its key check on later calls.
        /// </summary>
        bool rtk_pass = false;

        public Directpayment(IContainer container, String rtk) {
            // Adding the component to a designer or form container lets the container dispose it
            // along with its other components.
            if (container != null)
                container.Add(this);

            // Creating and seeding the request object happens before any license check, so the
            // properties work even when the license branches below throw.
            try
            {
                // The same lock object is given to the request object and used by InvokeEvent, so
                // both use one monitor.
                syncObj = new object();
                obj = new CreditCardRequest(this, syncObj);
                // These starting values match the DefaultValue attributes on the properties, ""
                // for the strings, 30 for Timeout and the NVP URL. If one changes without the
                // other, the designer will persist or reset the property wrongly.
                obj.SetInvoiceNumber("");
                obj.SetItemAmount("");
                obj.SetMerchantSessionId("");
                obj.SetNote("");
                obj.SetDescription("");
                obj.SetAmount("");
                obj.SetPassword("");
                obj.SetShippingAmount("");
                obj.SetSignature("");
                obj.SetTaxAmount("");
                obj.SetTimeout(30);
                obj.SetUrl("https://api-3t.paypal.com/nvp");
                obj.SetUser("");
            } catch (PaymentGateway.GatewayException) { }

            // The first check that applies wins: an existing license, then an explicit runtime
            // key, then the web-context runtime path, and otherwise design-time validation.
            if (StringHelper.IsLicensed()) {
                rtk_pass = true;
            } else
            if (rtk != null) {
                this.rtk = rtk;
                // An explicit key is checked at once, so a bad key makes the constructor throw
                // instead of failing on the first method call.
                RTKCheck();
            } else
            if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
                // LicenseManager.CurrentContext is process-wide, so the lock keeps other instances
                // from swapping it at the same time.
                lock (typeof(LicenseManager)) {
                    System.ComponentModel.LicenseContext currentContext = LicenseManager.CurrentContext;
                    try {
                        // Validation runs against a fresh runtime context, and LockContext stops
                        // other code from changing the context until it is unlocked.
                        LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        // The License returned here is not stored in lob, so MyDispose has nothing
                        // to release for instances created through this branch.
                        LicenseManager.Validate(typeof(Directpayment), this);
                    } catch (Exception) {
                        // Suppress all exceptions if .NET license validation fails.
                    } finally {
                        // The unlock and the restore of the saved context run in the finally
                        // block, so a failed validation does not leave the process-wide context
                        // swapped or locked.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = currentContext;
                    }
                }
            } else {
                // LicenseManager.Validate throws LicenseException when no license can be granted,
                // so in this branch the constructor fails. The License it returns is kept in lob
                // for disposal.
                lob = LicenseManager.Validate(typeof(Directpayment), this);
            }}

        /// <summary>
        /// Private key that LockContext and UnlockContext must share; UnlockContext only works with
        /// the same object that locked the context.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        [System.ComponentModel.ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("E-Payment Integrator 2020 - www.nsoftware.com")]
        [Editor(typeof(AboutDirectpaymentTypeEditor), typeof(UITypeEditor))]
        public string About
        {
            // The getter always returns a fixed string and the setter discards any value, so a
            // value the designer writes back has no effect.
            get { return "E-Payment Integrator 2020 [Build 7877]"; }
            set { }
        }

        #endregion

        #region Runtime License (Distribution Only)

        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("DirectPayment")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]

         public string RuntimeLicense
        {
            get {
                // A key that was set or derived earlier is returned without checking the license
                // again.
                if ((rtk != null)&&(rtk.Length > 0))
                    return rtk;
                try {
                    int r = 0;
                    // Derives the key from the installed license for product number 18. Any
                    // exception is swallowed, so the getter returns "" when nothing can be
                    // derived.
                    rtk = LicenseHelper.GetRuntimeKey(18, typeof(Directpayment), ref r);
                }
                catch (Exception)
                {}
                return rtk ?? "";
            }
            set {
                // Null or empty values are ignored and keep the current key.
                if ((value != null) && (value.Length > 0))
                    rtk = value;
                // "-" is non-empty, so the line above first stores it, and then it is cleared to
                // null, which makes the next get derive a key again.
                if (value == "-")
                    rtk = null;
            }
        }

        /// <summary>
        /// Checks the stored key at most once per instance. If CheckRuntimeKey throws, rtk_pass
        /// stays false and the exception reaches the caller. Each public method calls this outside
        /// its try block, so the exception is not turned into InPayDirectpaymentException.
        /// </summary>
        private void RTKCheck() {
            if (!(rtk_pass)) {
                LicenseHelper.CheckRuntimeKey(18, typeof(Directpayment), rtk);
                rtk_pass = true;
            }
        }

        #endregion

        #region IDisposable Implementation
        private void MyDispose() {
            // lob is set to null after disposal, so a second Dispose call does not dispose the
            // License twice.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // obj is disposed but keeps its reference, so properties used after disposal still
            // reach the disposed request object.
            if (obj != null) obj.Dispose();
        }

        protected override void Dispose(bool disposing) {
            // base.Dispose runs in finally, so the component is removed from its container even if
            // releasing the license or the request object throws.
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }
        #endregion


        #region Runtime Licensing
        /// <summary>
        /// The request object that does all the work; every property, method and Fire callback goes
        /// through it.
        /// </summary>
        private CreditCardRequest obj;
        /// <summary>
        /// Shared between the request object and InvokeEvent as their lock.
        /// </summary>
        private object syncObj;	
        /// <summary>
        /// Static and never assigned in this class, so GetHttpContext falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// Runtime key, set by the constructor or RuntimeLicense and read by RTKCheck and Config.
        /// </summary>
        private string rtk;
        /// <summary>
        /// License granted by design-time validation, released in MyDispose.
        /// </summary>
        private System.ComponentModel.License lob;
        /// <summary>
        /// Combined delegates for the Error, SSLServerAuthentication and SSLStatus events, kept
        /// directly so the Fire methods can test them for null.
        /// </summary>
        private OnErrorHandler cfg;
        private OnSSLServerAuthenticationHandler cfh;
        private OnSSLStatusHandler cfi;
        /// <summary>
        /// Control whose thread event handlers are marshaled to; null means handlers run on the
        /// calling thread.
        /// </summary>
        private System.Windows.Forms.Control invoker;

        private static object GetHttpContext() {
            try {
                // Any exception while finding the context is turned into null, which makes the
                // constructor skip the web-context license branch.
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch {
                return null;
            }
        }

        private static object GetHttpContextBase() { return null; }
        #endregion

    #endregion

        #region Property Accessors

    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public System.Windows.Forms.Control InvokeThrough
    {
      get { return invoker; }
      // The control is only stored; it is checked at each event, so it can be changed between
      // events.
      set { invoker = value; }
    }

    /// <summary>
    /// Starts the handler on the control's thread and polls every 10 ms until it completes, while
    /// holding syncObj, so the request object's thread waits for the handler to finish before
    /// reading values such as Accept.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
    {
        lock(syncObj) {
        IAsyncResult ar = invoker.BeginInvoke(onEventDelegate, new object[] { this, onEventArgs });
        while (!(ar.IsCompleted)) ThreadWaiter.Wait(syncObj, 10);
        // EndInvoke finishes the asynchronous call and frees its resources; it must use the same
        // IAsyncResult that BeginInvoke returned.
        invoker.EndInvoke(ar); }
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // The getter reads the sync root through the StringHelper view of obj, and the setter
      // replaces it on the request object.
      get { return ((StringHelper) obj).GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    [Description("Acknowledgement code received from PayPal.")]
    [Category("DirectPayment")]
    [Browsable(true)]
    [ReadOnlyAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]

    public string Ack
    {
      get {
            try {
               // Ack is read-only and comes from the last response held by the request object.
               return ((IPaymentCredentials)obj).GetAck();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
    }

    [Category("DirectPayment")]
    [Browsable(false)]
    [Description("Card contains credit card information for the payment.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

    public PayPalCard Card
    {
      get {
            try {
               CreditCard _ret_cs = obj.GetCreditCard();
               // Each get builds a new wrapper around the request object's card data, and null
               // stays null.
               return _ret_cs != null ? new PayPalCard(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                // The setter unwraps the public type into the internal one, and null clears the
                // card.
                obj.SetCreditCard(value != null ? value.Unwrap() : null);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }		

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCard()
    {
      // The designer calls ShouldSerializeX to decide whether to write property X into generated
      // code; here the card is written only when one is set. Calling the getter can throw
      // InPayDirectpaymentException.
      return (this.Card == null) ? false : true;
    }

     [Category("DirectPayment")]
     [Browsable(true)]
     [Description("A set of properties related to firewall access.")]
     [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall
    {
      get {
            try {
               FirewallSettings _ret_cs = obj.GetFirewall();
               // Same wrap-on-get and unwrap-on-set pattern as Card, for the firewall settings.
               return _ret_cs != null ? new Firewall(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetFirewall(value != null ? value.Unwrap() : null);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall()
    {
      // The designer persists Firewall only when the request object returns firewall settings.
      return (this.Firewall == null) ? false : true;
    }

    [Browsable(true)]
    [Category("DirectPayment")]
    [Description("The current status of the component.")]
    [ReadOnlyAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(true)]

    public bool Idle
    {
      get {
            try {
               // Reports whether the request object is busy; the DefaultValue of true matches a
               // component with no call in progress.
               return obj.IsIdle();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("DirectPayment")]
    [Description("Your own invoice or tracking number.")]
    [DefaultValue("")]

    public string InvoiceNumber
    {
      get {
            try {
               // The invoice number is read through the TransactionRequest view of obj and set
               // directly.
               return ((TransactionRequest)obj).GetInvoiceNumber();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetInvoiceNumber(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Category("DirectPayment")]
    [Browsable(false)]
    [Description("This collection contains the items being purchased.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public PayPalPaymentItemList Items
    {
      get {
            try {
               // Each get wraps the request object's item list in a new wrapper, passing false as
               // the second argument. There is no setter, so items are changed through the
               // returned list.
               return new PayPalPaymentItemList(obj.GetItems(), false);
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
    }

    [Category("DirectPayment")]
    [Browsable(true)]
    [Description("Sum of all the Amount s.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ItemTotal
    {
      get {
            try {
               // ItemTotal maps to the request object's item amount, a string value that is not
               // checked against the items.
               return obj.GetItemAmount();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetItemAmount(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("DirectPayment")]
    [Description("Your customer session identification token.")]
    [DefaultValue("")]

    public string MerchantSessionId
    {
      get {
            try {
               // Passed through unchanged in both directions, like the other plain string
               // properties below.
               return obj.GetMerchantSessionId();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetMerchantSessionId(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("DirectPayment")]
    [Browsable(true)]
    [Description("An informational note about this settlement that will be displayed in the  payer's transaction history.")]
    [DefaultValue("")]

    public string Note
    {
      get {
            try {
               // The note is stored as given; no length or content check is made here.
               return obj.GetNote();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetNote(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Category("DirectPayment")]
    [Description("Description of items the customer is purchasing.")]
    [DefaultValue("")]

    public string OrderDescription
    {
      get {
            try {
               // OrderDescription maps to the request object's Description field.
               return obj.GetDescription();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetDescription(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Category("DirectPayment")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Description("Total amount of the order.")]

    public string OrderTotal
    {
      get {
            try {
               // OrderTotal maps to the request object's Amount and is kept as a string.
               return obj.GetAmount();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetAmount(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Browsable(true)]
    [Category("DirectPayment")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Password for communicating with PayPal.")]

    public string Password
    {
      get {
            try {
               // Password, Signature and Ack are read through the IPaymentCredentials view of obj
               // but set directly.
               return ((IPaymentCredentials)obj).GetPassword();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetPassword(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Browsable(true)]
    [Category("DirectPayment")]
    [Description("This is the person being billed for the current purchase.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public DirectPaymentPayer Payer
    {
      get {
            try {
               IpContext _ret_cs = obj.GetPayerDetails();
               // Payer data is wrapped in a DirectPaymentPayer on get, and null means no payer
               // details are set.
               return _ret_cs != null ? new DirectPaymentPayer(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetPayerDetails(value != null ? value.Unwrap() : null);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePayer()
    {
      // The designer persists Payer only when payer details exist.
      return (this.Payer == null) ? false : true;
    }

    [Category("DirectPayment")]
    [Browsable(true)]
    [ReadOnlyAttribute(true)]
    [Description("This contains details about the payment.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public PayPalPayment Payment
    {
      get {
            try {
               BillingInfo _ret_cs = obj.GetPaymentInfo();
               // Read-only result of the last transaction, wrapped on each get.
               return _ret_cs != null ? new PayPalPayment(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePayment()
    {
      // Payment holds results, so the designer never persists it.
      return false;
    }

    [Browsable(true)]
    [Category("DirectPayment")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A set of properties related to proxy access.")]

    public Proxy Proxy
    {
      get {
            try {
               ProxyData _ret_cs = obj.GetProxy();
               return _ret_cs != null ? new Proxy(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                // Same pattern as Firewall, for proxy settings.
                obj.SetProxy(value != null ? value.Unwrap() : null);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy()
    {
      return (this.Proxy == null) ? false : true;
    }

    [Browsable(true)]
    [Category("DirectPayment")]
    [ReadOnlyAttribute(true)]
    [Description("The response from the transaction is described here.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public PayPalResponse Response
    {
      get {
            try {
               // The response wrapper is built from the request object's AVS and CVV result data.
               MerchantCredentials _ret_cs = obj.GetAvsCvvResult();
               return _ret_cs != null ? new PayPalResponse(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeResponse()
    {
      // Response is a transaction result, so it is never persisted.
      return false;
    }

    [Category("DirectPayment")]
    [Browsable(true)]
    [Description("Total shipping costs for this order.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]

    public string ShippingTotal
    {
      get {
            try {
               // ShippingTotal maps to the request object's shipping amount, kept as a string.
               return obj.GetShippingAmount();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetShippingAmount(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Category("DirectPayment")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Value to use with PayPal's Signature Authentication scheme.")]
    [DefaultValue("")]

    public string Signature
    {
      get {
            try {
               // Read through IPaymentCredentials, and set directly like Password.
               return ((IPaymentCredentials)obj).GetSignature();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetSignature(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Category("DirectPayment")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]

    public Certificate SSLAcceptServerCert
    {
      get {
            try {
               // A certificate set here is accepted for the server without further checks on it;
               // null clears it.
               CertificateData _ret_cs = obj.GetSSLAcceptServerCert();
               return _ret_cs != null ? new Certificate(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert()
    {
      // Persisted only when an accepted server certificate has been set.
      return (this.SSLAcceptServerCert == null) ? false : true;
    }

    [Browsable(true)]
    [Category("DirectPayment")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Description("The certificate to be used during SSL negotiation.")]

    public Certificate SSLCert
    {
      get {
            try {
               // The client certificate offered during the TLS handshake, wrapped and unwrapped
               // like the others.
               CertificateData _ret_cs = obj.GetSSLCert();
               return _ret_cs != null ? new Certificate(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetSSLCert(value != null ? value.Unwrap() : null);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert()
    {
      return (this.SSLCert == null) ? false : true;
    }

    [ReadOnlyAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The server certificate for the last established connection.")]
    [Browsable(true)]
    [Category("DirectPayment")]

    public Certificate SSLServerCert
    {
      get {
            try {
               // Read-only; it holds the certificate the server sent on the most recent
               // connection.
               CertificateData _ret_cs = obj.GetSSLServerCert();
               return _ret_cs != null ? new Certificate(_ret_cs) : null;
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert()
    {
      // The server certificate is a runtime result, so it is never persisted.
      return false;
    }

    [Description("Sum of tax for all items included in this order.")]
    [Category("DirectPayment")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]

    public string TaxTotal
    {
      get {
            try {
               // TaxTotal maps to the request object's tax amount.
               return obj.GetTaxAmount();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetTaxAmount(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [DefaultValue(30)]
    [Description("A timeout for the component.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("DirectPayment")]

    public int Timeout
    {
      get {
            try {
               // Read through ITimeoutSettings and set directly; the constructor's 30 matches
               // DefaultValue(30).
               return ((ITimeoutSettings)obj).GetTimeout();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetTimeout(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("DirectPayment")]
    [Description("URL all PayPal payment transactions are posted to.")]
    [DefaultValue("https://api-3t.paypal.com/nvp")]

    public string URL
    {
      get {
            try {
               // The constructor seeds the NVP endpoint, matching the DefaultValue attribute;
               // assigning another URL sends transactions there instead.
               return obj.GetUrl();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetUrl(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("User name for communicating with Paypal.")]
    [Category("DirectPayment")]
    [DefaultValue("")]

    public string User
    {
      get {
            try {
               // The API user name for PayPal, passed through unchanged.
               return obj.GetUser();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}
       set {
            try {
                obj.SetUser(value);
            }
            catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
            }}
    }

    #endregion

        #region Methods

            /// <summary>
            ///   Adds a custom field to the request.
            /// </summary>
            public void AddCustomField(string name, string value)
            {
              // Like every method below, the runtime key check runs before the request object is
              // touched.
              RTKCheck();
              try {
                 obj.AddCustomField(name, value);
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Authorizes a transaction.
            /// </summary>
            public void Authorize()
            {
              RTKCheck();
              try {
                 // Sends an authorization using the properties set on this component.
                 obj.Authorize();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Requests a capture for a previous authorization.
            /// </summary>
            public void Capture(string authorizationId, string amount)
            {
              RTKCheck();
              try {
                 // The authorization id and amount go to the request object as given.
                 obj.Capture(authorizationId, amount);
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            public string Config(string configurationString)
            {
              // These three keys are answered before the key check and without the request object,
              // so they work even when the runtime key is missing or rejected. Matching is
              // case-sensitive: "nodeid" goes on to the request object.
              if (configurationString == "NodeID") return PaymentGateway.BuildInfo.GetNodeId();
              if (configurationString == "BuildInfo") return "20.0.7877";
              if (configurationString == "LicenseInfo") return PaymentGateway.LicenseHelper.GetLicenseInfo(18, typeof(Directpayment), rtk, "");
              RTKCheck();
              try {
                 // Every other configuration string is passed to the request object through its
                 // StringHelper view.
                 return ((StringHelper)obj).Config(configurationString);
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Processes messages.
            /// </summary>
            public void DoEvents()
            {
              RTKCheck();
              try {
                 // Hands control to the request object to process pending events.
                 obj.DoEvents();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            public string GetResponseVar(string name)
            {
              RTKCheck();
              try {
                 // Reads one named value from the last response.
                 return obj.GetResponseVar(name);
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Interrupt the current method.
            /// </summary>
            public void Interrupt()
            {
              RTKCheck();
              try {
                 // Interrupts the current method on the request object.
                 obj.Interrupt();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Reset the component.
            /// </summary>
            public void Reset()
            {
              RTKCheck();
              try {
                 // Resets the request object's state.
                 obj.Reset();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Performs a sale transaction.
            /// </summary>
            public void Sale()
            {
              RTKCheck();
              try {
                 // Sends a sale using the same properties as Authorize.
                 obj.Sale();
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

            /// <summary>
            ///   Voids an existing transaction.
            /// </summary>
            public void VoidTransaction(string authorizationId)
            {
              RTKCheck();
              try {
                 // Forwards to the request object's Void method with the authorization id given.
                 obj.Void(authorizationId);
            }
             catch(GatewayException _ex) {
                  throw new InPayDirectpaymentException(_ex);
             }}

        #endregion

    }
}
