/*
 * Exposes a designer-friendly recurring-billing component that holds no payment data of its own.
 * Every property and method forwards to one CardFieldResolver created in the constructor, wraps
 * returned inner objects in public wrapper types, and rethrows GatewayException as
 * InPayRecurringbillingException. The constructor seeds defaults on that resolver and then settles
 * licensing, and after that each operational method calls RTKCheck before delegating. The resolver
 * reports back through the Fire methods, which build event-args objects, run handlers directly or
 * marshaled through the InvokeThrough control, and hand handler exceptions back to the resolver as
 * GatewayException. Dispose releases the granted license and then the resolver.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>
  /// DefaultEvent marks OnSSLStatus as the event a designer opens by default; LicenseProvider names
  /// the provider type that LicenseManager.Validate consults for this component in the constructor.
  /// </summary>
  [DefaultEvent("OnSSLStatus")]
  [LicenseProvider(typeof(RecurringbillingExtraValues))]
  public class Recurringbilling : System.ComponentModel.Component, ErrorListener, IComponentSettings {
    /// <summary>
    /// Returns the static httpCtx when it is set and otherwise falls back to GetHttpContextBase;
    /// any exception thrown on the way yields null, so the constructor skips its runtime-context
    /// branch instead of failing.
    /// </summary>
    private static object GetHttpContext() {
      try {
        if (httpCtx == null) return GetHttpContextBase();
        else return httpCtx;
      } catch { return null; }
    }

    /// <summary>
    /// Returns null, so GetHttpContext yields null whenever httpCtx has not been assigned.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// The single backing resolver that every property, method and Fire method goes through; the
    /// constructor passes it this component, which implements ErrorListener, together with syncObj.
    /// </summary>
    private PaymentGateway.CardFieldResolver obj;

    /// <summary>
    /// The three shorter constructors chain to the two-argument one, passing null for whichever of
    /// container and runtime key is missing.
    /// </summary>
    public Recurringbilling() : this (null, null) {
    }

    public Recurringbilling(string rtk) : this (null, rtk) {
    }

    public Recurringbilling(System.ComponentModel.IContainer container) : this(container, null) {
    }


    /// <summary>
    /// Once true, RTKCheck does nothing; it is set by the first successful RTKCheck or by the
    /// constructor's early-exit branch.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Registers with the container, seeds defaults, then validates the license by one of three
    /// paths: an explicit runtime key, a temporary runtime license context when GetHttpContext is
    /// non-null at runtime, or a plain LicenseManager.Validate whose failure propagates out of the
    /// constructor.
    /// </summary>
    public Recurringbilling(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) 
        container.Add(this);

      // A GatewayException from any default setter is caught here, so construction continues and
      // the defaults after the failing call are left unset.
      try {
        // syncObj must exist before the resolver is built, because the same object is handed to it
        // and is later locked by InvokeEvent.
        syncObj = new Object();
        obj = new CardFieldResolver(this, syncObj);
        
// Seeds the resolver's defaults: J(0) is the call the ECheckPaymentType setter makes, C(false) the
// call the TestMode setter makes, and rn(30) the call the Timeout setter makes, matching their
// DefaultValue attributes of false and 30.
obj.J(0);
      obj.SetGatewayId(0);
      obj.SetGatewayURL("");
      obj.SetReference("");
      ((GatewayTransaction2)obj).SetMerchantLogin("");
      obj.SetMerchantPassword("");
      obj.SetSubscriptionDesc("");
      obj.SetSubscriptionName("");
      obj.C(false);
      obj.rn(30);
      obj.SetTransactionId("");
      } catch (PaymentGateway.GatewayException) {
      }

      // When StringHelper.L() returns true, rtk_pass is set and the constructor returns at once,
      // so no license validation runs and later RTKCheck calls do nothing.
      if(PaymentGateway.StringHelper.L()){
        rtk_pass = true;
        return;
      }
  
      // An explicit key is stored and checked immediately through RTKCheck, which sets rtk_pass
      // only if the check does not throw.
      if(rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }else if(GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this temporary swap of the process-wide
        // CurrentContext across instances and threads.
        lock(typeof(LicenseManager)){
          // The caller's context is saved so the finally block can restore it whatever Validate
          // does.
          LicenseContext currentContext = LicenseManager.CurrentContext;
          try{
            LicenseManager.CurrentContext = new PaymentGateway.RuntimeLicenseContext();
            // LockContext with the shared static licenseManagerLock stops other code from
            // replacing CurrentContext while Validate runs.
            LicenseManager.LockContext(licenseManagerLock);
            // The returned license is discarded and any exception is swallowed, so this path never
            // fails construction and leaves lob null.
            LicenseManager.Validate(typeof(Recurringbilling), this);
          }catch(Exception){
          }finally{
            // The context is unlocked before CurrentContext is restored, because LicenseManager
            // refuses changes to CurrentContext while it is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          }
        }
      }else {
        // Outside the two earlier cases the license is kept in lob so MyDispose can release it,
        // and a LicenseException from Validate escapes the constructor.
        lob = LicenseManager.Validate(typeof(Recurringbilling), this);
      }
    }

    
    /// <summary>
    /// Runtime key as supplied by the constructor or the RuntimeLicense setter; null means no key,
    /// and the getter fills it lazily.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RecurringBilling")]
    [Browsable(false)]
    [DefaultValue("")]
    public string RuntimeLicense {
      // Returns a non-empty stored key unchanged; otherwise asks LicenseHelper.K for one and
      // caches it in rtk, ignoring any exception, and maps a key that is still null to the empty
      // string.
      get { 
        if (rtk != null && rtk.Length > 0)
          return rtk;
        else {
          try {
            int loc = 0;
            rtk = PaymentGateway.LicenseHelper.K(27, typeof(Recurringbilling), ref loc);
          }catch(Exception) {}
          
          if(rtk == null)
            return "";
      
          return rtk;
        }
      }
      // Null and empty values leave the key unchanged. The value "-" first passes the non-empty
      // check and is then replaced with null, which clears the key, so the next get asks
      // LicenseHelper.K again.
      set { 
        if(value != null && value.Length > 0)
          rtk = value;
          
        if(value == "-")
          rtk = null;
      } 
    }

    /// <summary>
    /// Runs the key check at most once per instance. If LicenseHelper.Y throws, rtk_pass stays
    /// false, the exception reaches the caller of the public method, and the next call tries again.
    /// </summary>
    void RTKCheck() {
      if(!rtk_pass){
        PaymentGateway.LicenseHelper.Y(27, typeof(Recurringbilling), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Disposes the license before the resolver and nulls lob so a second dispose does not release
    /// it again; obj is not nulled.
    /// </summary>
    void MyDispose() {
        if(lob != null){
          lob.Dispose();
          lob = null;
        }

      if(obj != null)
        obj.Dispose();
    }

    // this is the actual (override) method that releases
    // the unmanaged resources and performs other cleanup operations
    protected override void Dispose(bool disposing) {
      // MyDispose runs whether disposing is true or false, and the finally block makes sure base
      // cleanup still happens if MyDispose throws.
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

       /// <summary>
    /// The license granted to this component instance, if any.
    /// </summary>
    private License lob;
        #region OnError Event

    public delegate void OnErrorHandler(object sender, RecurringbillingErrorEventArgs e);

    /// <summary>
    /// Multicast handler chain that is null when no handlers are attached. Add and remove replace
    /// it under lock(this) using Delegate.Combine and Delegate.Remove, and removing a handler that
    /// was never added leaves the chain unchanged.
    /// </summary>
    OnErrorHandler onErrorDelegate;
    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]    public event OnErrorHandler OnError {
      add {
        lock(this) {
          onErrorDelegate = (OnErrorHandler) System.Delegate.Combine(onErrorDelegate, value);
        }
      }
      remove {
        lock(this) {
          onErrorDelegate = (OnErrorHandler) System.Delegate.Remove(onErrorDelegate, value);
        }
      }
    }

    /// <summary>This event fires when an error occurs while sending or receiving a message.<para>The error event gets fired when an error occurs during message sending
    /// or receival.</para></summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // Args are built only when a handler is attached, so raising the event with no handlers does
      // no work.
      if(onErrorDelegate != null) {
        RecurringbillingErrorEventArgs e = new RecurringbillingErrorEventArgs();
        // Charset comes from the resolver and overrides the iso-8859-1 default that the args class
        // starts with.
        e.Charset = ((PaymentGateway.StringHelper)obj).P();
        e._ErrorCode = errorCode;e._Description = description;
        try {
          // When InvokeThrough is set and the caller is not on that control's thread, the handler
          // runs on the control's thread through InvokeEvent; otherwise it runs synchronously on
          // the current thread.
          if (invoker != null && invoker.InvokeRequired) {
            InvokeEvent(onErrorDelegate, e);
          }
          else onErrorDelegate(this, e);
        }catch(System.Exception ex) {
          // A throwing Error handler is wrapped with code -1 and passed to the resolver's Z.
          // Unlike the other Fire methods, this one does not go through ReportEventError, which
          // would call the same Error handlers again.
          PaymentGateway.GatewayException nw = new PaymentGateway.GatewayException(ex,-1,"An unhandled error occurred in the Error event handler: "+ex.Message);
          obj.Z(nw);
        }
      }
    }

    #endregion

        #region OnSSLServerAuthentication Event

    public delegate void OnSSLServerAuthenticationHandler(object sender, RecurringbillingSSLServerAuthenticationEventArgs e);

    /// <summary>
    /// Follows the same locking and null-when-empty rules as the Error handler chain.
    /// </summary>
    OnSSLServerAuthenticationHandler onSSLServerAuthenticationDelegate;
    /// <summary>
    /// Fired after the server presents its certificate to the client.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
      add {
        lock(this) {
          onSSLServerAuthenticationDelegate = (OnSSLServerAuthenticationHandler) System.Delegate.Combine(onSSLServerAuthenticationDelegate, value);
        }
      }
      remove {
        lock(this) {
          onSSLServerAuthenticationDelegate = (OnSSLServerAuthenticationHandler) System.Delegate.Remove(onSSLServerAuthenticationDelegate, value);
        }
      }
    }

    /// <summary>
    /// accept is a one-element in/out array: when a handler is attached, its first element seeds
    /// the args' Accept and afterwards receives the handler's final choice.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if(onSSLServerAuthenticationDelegate != null) {
        RecurringbillingSSLServerAuthenticationEventArgs e = new RecurringbillingSSLServerAuthenticationEventArgs();
        e.Charset = ((PaymentGateway.StringHelper)obj).P();
        e._CertEncodedB = certEncoded;e._CertSubject = certSubject;e._CertIssuer = certIssuer;e._Status = status;e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            InvokeEvent(onSSLServerAuthenticationDelegate, e);
          }
          else onSSLServerAuthenticationDelegate(this, e);
        }catch(System.Exception ex) {
          // A throwing handler is reported to Error handlers through ReportEventError with code -1
          // and then passed to the resolver's Z.
          PaymentGateway.GatewayException nw = new PaymentGateway.GatewayException(ex,-1,"An unhandled error occurred in the SSLServerAuthentication event handler: "+ex.Message);
          ReportEventError(nw);
          obj.Z(nw);
        }
        
        // This write-back runs after the catch, so a handler that set Accept before throwing still
        // has its choice returned; with no handlers attached, accept[0] is left untouched.
        accept[0] = e._Accept;
      }
    }

    #endregion

        #region OnSSLStatus Event

    public delegate void OnSSLStatusHandler(object sender, RecurringbillingSSLStatusEventArgs e);

    OnSSLStatusHandler onSSLStatusDelegate;
    /// <summary>
    /// Shows the progress of the secure connection.
    /// </summary>
    [Description("Shows the progress of the secure connection.")]    public event OnSSLStatusHandler OnSSLStatus {
      add {
        lock(this) {
          onSSLStatusDelegate = (OnSSLStatusHandler) System.Delegate.Combine(onSSLStatusDelegate, value);
        }
      }
      remove {
        lock(this) {
          onSSLStatusDelegate = (OnSSLStatusHandler) System.Delegate.Remove(onSSLStatusDelegate, value);
        }
      }
    }

    /// <summary>
    /// Forwards progress text using the same dispatch and handler-failure handling as
    /// SSLServerAuthentication, but has no value to write back.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if(onSSLStatusDelegate != null) {
        RecurringbillingSSLStatusEventArgs e = new RecurringbillingSSLStatusEventArgs();
        e.Charset = ((PaymentGateway.StringHelper)obj).P();
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            InvokeEvent(onSSLStatusDelegate, e);
          }
          else onSSLStatusDelegate(this, e);
        }catch(System.Exception ex) {
          PaymentGateway.GatewayException nw = new PaymentGateway.GatewayException(ex,-1,"An unhandled error occurred in the SSLStatus event handler: "+ex.Message);
          ReportEventError(nw);
          obj.Z(nw);
        }
      }
    }

    #endregion
    /// <summary>
    /// Raises Error directly on the current thread rather than through InvokeThrough, taking the
    /// code and description from the exception; Charset stays at the args class default.
    /// </summary>
    private void ReportEventError(PaymentGateway.GatewayException ce) {
      if(onErrorDelegate != null) {
        RecurringbillingErrorEventArgs er = new RecurringbillingErrorEventArgs();
        er._ErrorCode = ce.T();
        er._Description = ce.W();
        onErrorDelegate(this, er);
      }
    }
    /// <summary>
    /// Null by default, which makes every Fire method call handlers on the raising thread.
    /// </summary>
    Control invoker=null;
    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    /// <summary>
    /// Marshals a handler call to the invoker's thread and blocks until it finishes; holding
    /// syncObj for the whole wait means only one thread at a time can wait on a marshaled event for
    /// this component.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock(syncObj) {
        // BeginInvoke queues the call; the loop polls IsCompleted and calls ThreadWaiter.L with
        // syncObj and 10 on each pass, and EndInvoke then completes the call.
        IAsyncResult ar = invoker.BeginInvoke(onEventDelegate, new object[] {this, onEventArgs});
        while(!ar.IsCompleted) PaymentGateway.ThreadWaiter.L(syncObj, 10);
        invoker.EndInvoke(ar);
      }
    }

    /// <summary>
    /// Created in the constructor and shared with the resolver and InvokeEvent; the SyncRoot setter
    /// does not reassign this field.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Both accessors go to the resolver, X to read and V to write, instead of the syncObj field.
      get {
        return ((PaymentGateway.StringHelper)obj).X();
      }
      set {
        obj.V(value);
      }
    }
    /// <summary>
    /// Contains the customer's credit card information.
    /// </summary>
    [Description("Contains the customer's credit card information.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("RecurringBilling")]
    public CCCard Card {
      // Card and the other object-valued properties follow one pattern. The getter returns null
      // for a null inner object and otherwise a new wrapper on each call. The setter unwraps the
      // value or passes null. A GatewayException from either is rethrown as
      // InPayRecurringbillingException.
      get {
        try {
          PaymentGateway.CardData innerobj = obj.GetCard();
          if (innerobj == null) return null;
          return new CCCard(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetCard(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    /// <summary>
    /// The designer serializer writes Card only when it is non-null; because this calls the getter,
    /// a resolver failure surfaces here as InPayRecurringbillingException.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeCard() {
      return (Card != null);
    }

    /// <summary>
    /// Contains the customer's name, address, and other identifying information.
    /// </summary>
    [Description("Contains the customer's name, address, and other identifying information.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    public EPCustomer Customer {
      get {
        try {
          PaymentGateway.Customer innerobj = obj.GetCustomer();
          if (innerobj == null) return null;
          return new EPCustomer(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetCustomer(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeCustomer() {
      return (Customer != null);
    }

    /// <summary>
    /// Bank account and routing information for an electronic check transaction.
    /// </summary>
    [Description("Bank account and routing information for an electronic check transaction.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    public EPBank ECheckBank {
      get {
        try {
          PaymentGateway.Account innerobj = obj.GetECheckBank();
          if (innerobj == null) return null;
          return new EPBank(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetECheckBank(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeECheckBank() {
      return (ECheckBank != null);
    }

    /// <summary>
    /// The type of check payment request (commonly referred to as SEC Code).
    /// </summary>
    [Description("The type of check payment request (commonly referred to as SEC Code).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue(RecurringbillingECheckPaymentTypes.ptWEB)]
    [Browsable(true)]
    public RecurringbillingECheckPaymentTypes ECheckPaymentType {
      get {
        try {
          // The resolver's int is cast straight to the enum, and C# allows values outside the
          // declared members, so an unexpected number comes back as an unnamed enum value rather
          // than as an error.
          return (RecurringbillingECheckPaymentTypes) obj.GetECheckPaymentType();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          // Passes the enum's numeric value to J, the same call the constructor makes with 0.
          obj.J((int)value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Gateway to process transactions with.
    /// </summary>
    [Description("Gateway to process transactions with.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue(RecurringbillingGateways.rbgwNoGateway)]
    [Browsable(true)]
    public RecurringbillingGateways Gateway {
      get {
        try {
          // Read through the GatewayTransaction2 view of the resolver, while the setter calls
          // SetGatewayId directly; the unchecked cast behaves as it does for ECheckPaymentType.
          return (RecurringbillingGateways) ((GatewayTransaction2)obj).GetGatewayId();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetGatewayId((int)value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Default URL for a specific Gateway .
    /// </summary>
    [Description("Default URL for a specific Gateway .")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string GatewayURL {
      get {
        try {
          return obj.GetGatewayURL();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetGatewayURL(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Merchant-generated invoice number.
    /// </summary>
    [Description("Merchant-generated invoice number.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string InvoiceNumber {
      get {
        try {
          return obj.GetInvoiceNumber();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          // The invoice number is written through SetReference but read back through
          // GetInvoiceNumber; the constructor clears it with SetReference("").
          obj.SetReference(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Merchant's Gateway login.
    /// </summary>
    [Description("Merchant's Gateway login.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string MerchantLogin {
      get {
        try {
          return obj.GetMerchantLogin();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      // Goes through the GatewayTransaction2 view of the resolver, as the constructor does when it
      // clears the login.
      set {
        try {
          ((GatewayTransaction2)obj).SetMerchantLogin(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Merchant's Gateway password.
    /// </summary>
    [Description("Merchant's Gateway password.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string MerchantPassword {
      get {
        try {
          return obj.GetMerchantPassword();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetMerchantPassword(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// This property is used to specify the payment schedule for a recurring billing.
    /// </summary>
    [Description("This property is used to specify the payment schedule for a recurring billing.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    public EPPaymentSchedule PaymentSchedule {
      get {
        try {
          PaymentGateway.LedgerEntry innerobj = obj.GetPaymentSchedule();
          if (innerobj == null) return null;
          return new EPPaymentSchedule(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetPaymentSchedule(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializePaymentSchedule() {
      return (PaymentSchedule != null);
    }

    /// <summary>
    /// A set of properties related to proxy access.
    /// </summary>
    [Description("A set of properties related to proxy access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RecurringBilling")]
    [Browsable(true)]
    public Proxy Proxy {
      get {
        try {
          // Read through the resolver's DC and written through SH; otherwise it follows the Card
          // wrapping pattern.
          PaymentGateway.ProxyData innerobj = obj.DC();
          if (innerobj == null) return null;
          return new Proxy(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SH(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return (this.Proxy != null);
    }

    /// <summary>
    /// Contains the response to the recurring transaction.
    /// </summary>
    [Description("Contains the response to the recurring transaction.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    [ReadOnly(true)]
    public EPRecurringResponse Response {
      // Read-only because it has no setter, and ShouldSerializeResponse keeps designers from
      // saving it.
      get {
        try {
          PaymentGateway.ContactDetails innerobj = obj.GetResponse();
          if (innerobj == null) return null;
          return new EPRecurringResponse(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeResponse() {
      // Always false, so this output-only property is never written by the designer.
      return false;
    }

    /// <summary>
    /// Contains the customer's shipping name, address, and other identifying information.
    /// </summary>
    [Description("Contains the customer's shipping name, address, and other identifying information.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    public EPShipInfo ShippingInfo {
      get {
        try {
          PaymentGateway.Subscription innerobj = obj.GetShippingInfo();
          if (innerobj == null) return null;
          return new EPShipInfo(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetShippingInfo(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeShippingInfo() {
      return (ShippingInfo != null);
    }

    /// <summary>
    /// A list of additional fields to send in the request.
    /// </summary>
    [Description("A list of additional fields to send in the request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    public EPSpecialFieldList SpecialFields {
      get {
        try {
          // Wraps the resolver's parameter pairs in a new list object on every get; there is no
          // setter, so fields are added with AddSpecialField and cleared with ResetSpecialFields.
          return new EPSpecialFieldList(obj.GetParameterPairs(), false);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RecurringBilling")]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Browsable(true)]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // The certificate properties map to the resolver's tF/ct, rA/rM and tR calls, with the
          // same null handling as Card.
          PaymentGateway.CertificateData innerobj = obj.tF();
          if (innerobj == null) return null;
          return new Certificate(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.ct(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return (SSLAcceptServerCert != null);
    }

    /// <summary>
    /// The certificate to be used during SSL negotiation.
    /// </summary>
    [Description("The certificate to be used during SSL negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RecurringBilling")]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Browsable(true)]
    public Certificate SSLCert {
      get {
        try {
          PaymentGateway.CertificateData innerobj = obj.rA();
          if (innerobj == null) return null;
          return new Certificate(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.rM(value != null ? value.Unwrap() : null);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return (SSLCert != null);
    }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    [Description("The server certificate for the last established connection.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RecurringBilling")]
    [ReadOnly(true)]
    [Browsable(true)]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only; it exposes whatever the resolver's tR returns, and
          // ShouldSerializeSSLServerCert keeps it out of designer output.
          PaymentGateway.CertificateData innerobj = obj.tR();
          if (innerobj == null) return null;
          return new Certificate(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      return false;
    }

    /// <summary>
    /// Description of recurring subscription.
    /// </summary>
    [Description("Description of recurring subscription.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string SubscriptionDesc {
      get {
        try {
          return obj.GetSubscriptionDesc();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetSubscriptionDesc(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Contains the recurring subscription details.
    /// </summary>
    [Description("Contains the recurring subscription details.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("RecurringBilling")]
    [ReadOnly(true)]
    public EPSubscriptionDetails SubscriptionDetails {
      get {
        try {
          PaymentGateway.Dimensions innerobj = obj.GetSubscriptionDetails();
          if (innerobj == null) return null;
          return new EPSubscriptionDetails(innerobj);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSubscriptionDetails() {
      // Always false, as for Response, because this is a read-only result.
      return false;
    }

    /// <summary>
    /// The name of the recurring subscription or profile.
    /// </summary>
    [Description("The name of the recurring subscription or profile.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string SubscriptionName {
      get {
        try {
          return obj.GetSubscriptionName();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetSubscriptionName(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Turns test mode on and off for transactions sent to the current Gateway .
    /// </summary>
    [Description("Turns test mode on and off for transactions sent to the current Gateway .")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool TestMode {
      get {
        try {
          return obj.IsTestMode();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.C(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// A timeout for the component.
    /// </summary>
    [Description("A timeout for the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue(30)]
    [Browsable(true)]
    public int Timeout {
      get {
        try {
          // Read through the ITimeoutSettings view's J but written through rn, which the
          // constructor calls with 30.
          return ((PaymentGateway.ITimeoutSettings)obj).J();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.rn(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }
    /// <summary>
    /// Merchant-generated transaction Id used for all transactions.
    /// </summary>
    [Description("Merchant-generated transaction Id used for all transactions.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("RecurringBilling")]
    [DefaultValue("")]
    [Browsable(true)]
    public string TransactionId {
      get {
        try {
          return obj.GetTransactionId();
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
      set {
        try {
          obj.SetTransactionId(value);
        } catch (GatewayException ex) {
          throw new InPayRecurringbillingException(ex);
        }
      }
    }

       [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutRecurringbillingTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    [DefaultValue("E-Payment Integrator 2020 - www.nsoftware.com")]
    public string About {
      // The getter returns a fixed build string whatever is assigned, and the setter discards
      // every value.
      get { return "E-Payment Integrator 2020 [Build 7877]"; }
      set { }
    }

    /// <summary>
    /// Each public operation from here on calls RTKCheck first, so a failing key check throws
    /// before the resolver is touched; it then rethrows any GatewayException as
    /// InPayRecurringbillingException.
    /// </summary>
    public void AddSpecialField(string name, string value) {
      RTKCheck();
      try {
        obj.AddPair(name, value);
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void CancelSubscription(string subscriptionId) {
      RTKCheck();
      try {
        obj.CancelSubscription(subscriptionId);
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    /// <summary>
    /// NodeID, BuildInfo and LicenseInfo are answered before RTKCheck, so they still return values
    /// when the key check would throw; any other string goes to the resolver's m after the check.
    /// For example, Config("BuildInfo") returns "20.0.7877" without touching the resolver.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString == "NodeID")
        return PaymentGateway.BuildInfo.Y();
      if (configurationString == "BuildInfo")
        return "20.0.7877";
      if (configurationString == "LicenseInfo")
        return PaymentGateway.LicenseHelper.w(27, typeof(Recurringbilling), rtk, "");
      RTKCheck();
      try {
        return ((PaymentGateway.StringHelper)obj).m(configurationString);
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void CreateSubscription() {
      RTKCheck();
      try {
        obj.CreateSubscription();
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void DoEvents() {
      RTKCheck();
      try {
        // Forwards to the resolver's HH, just as Interrupt forwards to rb.
        obj.HH();
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public string GetResponseVar(string name) {
      RTKCheck();
      try {
        // Reads a named value through the GatewayTransaction2 view of the resolver.
        return ((GatewayTransaction2)obj).GetProperty(name);
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void GetSubscriptionStatus(string subscriptionId) {
      RTKCheck();
      try {
        obj.GetSubscriptionStatus(subscriptionId);
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void Interrupt() {
      RTKCheck();
      try {
        obj.rb();
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void ResetSpecialFields() {
      RTKCheck();
      try {
        obj.Reset();
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    public void UpdateSubscription(string subscriptionId) {
      RTKCheck();
      try {
        obj.UpdateSubscription(subscriptionId);
      } catch (GatewayException ex) {
        throw new InPayRecurringbillingException(ex);
      }
    }
    /// <summary>
    /// Static and shared by all instances as the LockContext key, so the constructor's LockContext
    /// and UnlockContext calls must pass this same object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static value read by GetHttpContext; while it stays null, GetHttpContext falls back to
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
  }
}
