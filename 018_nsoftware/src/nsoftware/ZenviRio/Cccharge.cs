using System;
using System.ComponentModel;
using nsoftware;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

namespace nsoftware.ZenviRio {
  /// <summary><p>The Cccharge class is used to record a single transaction to a credit card charge account register in QuickBooks. It is capable of storing user-defined information with the new transaction as well.</p>
  /// <p>PayeeID, PayeeName, and expense lines are used to store values that specify from whom or to whom the transaction was made and the purpose of the transaction, respectively.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Connecting to QuickBooks</b></p>
  /// <p>&nbsp;</p>
  /// <p>Because of the way QuickBooks is designed to handle API connections, it may sometimes be necessary to run this component's runtime in elevated ("run-as-administrator") mode, depending on the individual system's security environment and QuickBooks preferences.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Authorizing Your Request</b></p>
  /// <p>&nbsp;</p>
  /// <p>The first time a new application connects to QuickBooks, the authorization window will appear.  This is a security feature of QuickBooks, as the application will be accessing potentially sensitive data.  </p>
  /// <p>&nbsp;</p>
  /// <p>At the bare minimum, ZenviRio needs to be able to read and write data.  Optionally, the user may allow or deny all data or only a portion of it by using the QuickBooks Authorization pane.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Include QBXML and Custom Fields</b></p>
  /// <p>&nbsp;</p>
  /// <p>The auto-generated aggregate can be manipulated with the <b>QBRequestAggregate</b> property.</p>
  /// <p>&nbsp;</p>
  /// <p>For advanced users, it is possible to interact directly with the QuickBooks DOM by getting and setting the request and response aggregates. Rather than supply data one operation at a time, the <b>QBRequestAggregate</b> property can be set to a QBXML string of your choice, to be used with your request to QuickBooks. The <b>QBResponseAggregate</b> property will then contain the unformatted response from QuickBooks indicating whether the operation was a success or failure.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Custom Fields and Link Fields</b></p>
  /// <p>&nbsp;</p>
  /// <p>Any fields for which QBXML elements do not already exist may be handled through the use of custom fields. Because custom link fields require an object ref, the only difference is the prefix of the field name. Any string can be assigned to the fields, but according to the QuickBooks documentation, numbers and letters only are recommended.</p>
  /// <p>Custom fields must be added to account.qbw before using. For more information, consult the documentation that shipped with your copy of Intuit QuickBooks software.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Useful Terminology</b></p>
  /// <p>&nbsp;</p>
  /// <p><b>QBXML:</b> Acronym for Intuit QuickBooks Extensions to XML, a protocol used to communicate with QuickBooks.</p>
  /// <p>&nbsp;</p>
  /// <p><b>DOM:</b> Acronym for Document Object Model, a structural representation of XML data.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Request Aggregate:</b> Essentially a DOM item containing one or more QBXML requests to be sent to QuickBooks.</p>
  /// <p>&nbsp;</p>
  /// <p><b>Response Aggregate:</b> Essentially a DOM item containing one or more responses from QuickBooks corresponding to the QBXML requests taken from the request aggregate.</p>
  /// <p>&nbsp;</p>
  /// </summary>
  [LicenseProvider(typeof(CcchargeExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Cccharge : Component, App.Transactions.IIntegrationComponent, App.Transactions.IDataReceiver, App.Transactions.IClientManager {

      /// <summary>
      /// This object is static so every instance hands LicenseManager the same lock token.
      /// </summary>
      private static readonly object licenseManagerLock = new object();

      private CreditCardChargeTransaction obj = null;
      private object syncObj = null;
      private string rtk;
      private License lob;
      private static object httpCtx = null;
      private static object GetHttpContextBase() {
          return null;
      }

      /// <summary>
      /// Any exception while looking up the context yields null. The constructor then moves on to
      /// the design-time Validate branch instead of failing.
      /// </summary>
      private static object GetHttpContext() {
          try {
              return httpCtx != null ? httpCtx : GetHttpContextBase();
          }
          catch (Exception) {
              return null;
          }
      }

      
      /// <summary>
      /// With no container and no key, licensing depends on the runtime attribute or falls through
      /// to LicenseManager.Validate.
      /// </summary>
      public Cccharge() : this(null, null) {
          // Empty
      }

      public Cccharge(string rtk) : this(null, rtk) {
          // Empty
      }

      public Cccharge(IContainer container) : this(container, null) {
          // Empty
      }

      /// <summary>
      /// rtk_pass is set only by the runtime-attribute and explicit-key branches of the
      /// constructor. When it is still false, the first public operation calls UpdateLicense with
      /// the current rtk, which may be null. It then sets the flag, so that call happens at most
      /// once per instance.
      /// </summary>
      bool rtk_pass = false;
      public Cccharge(IContainer container, string rtk) {

          // Joining the container first means the container's disposal reaches Dispose, which
          // releases lob and obj.
          if (container != null) container.Add(this);

          // Set the properties to their defaults.
          try {
              // syncObj must exist before obj is built, because obj receives it. It is also the
              // lock used when events are marshalled through InvokeThrough.
              syncObj = new object();
              obj = new CreditCardChargeTransaction(this, syncObj);
              // These defaults are applied to obj one by one. A NativeException from any of them
              // is swallowed, so the remaining setters in this block are skipped but construction
              // still completes.
              obj.SetAccountId("");
              obj.SetAccountName("");
              obj.SetMemo("");
              obj.SetPayeeId("");
              obj.SetPayeeName("");
              obj.SetConnectionString("");
              obj.SetRequestMode(0);
              obj.SetRefNumber("");
              obj.SetTxnDate("");
          } catch (App.Transactions.NativeException) { }
          
          // Run-time license via class attribute
          if (ISessionCommands.IsLicensedAtRuntime()) {
              rtk_pass = true;
          }
          else if (rtk != null) {
              // The key is stored so that the RuntimeLicense getter returns it and later
              // UpdateLicense calls reuse it.
              this.rtk = rtk;
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
              // run-time license via ASPX/ASMX
              // This code (including licenseManagerLock and LicenseContext)
              // is for ASP runtime only. It should have no effect whatsoever
              // when used with WinForms.

              lock (typeof(LicenseManager)) {
                  // The current context is saved so it can be restored in finally. The swap, lock
                  // and validation happen under a lock on typeof(LicenseManager), so concurrent
                  // constructors cannot interleave their context swaps.
                  LicenseContext prev = LicenseManager.CurrentContext;
                  try {
                      LicenseManager.CurrentContext = new RuntimeLicenseContext();
                      LicenseManager.LockContext(licenseManagerLock);
                      // A failure here is swallowed. lob stays null and rtk_pass stays false, so
                      // the first public operation falls back to UpdateLicense.
                      LicenseManager.Validate(typeof(Cccharge), this);
                  }
                  catch (Exception) {
                      // We don't throw a LicenseException since the component
                      // writer didn't actually call .Validate().
                  }
                  finally {
                      // UnlockContext must come before the old context is restored, because
                      // LicenseManager refuses to change CurrentContext while the context is
                      // locked. It must also receive the same licenseManagerLock object that
                      // locked it.
                      LicenseManager.UnlockContext(licenseManagerLock);
                      LicenseManager.CurrentContext = prev;
                  }
              }
          }
          else {
              // Validate throws LicenseException when no license is found, so the constructor
              // fails. On success the returned License is kept in lob and released in MyDispose.
              lob = LicenseManager.Validate(typeof(Cccharge), this);
          }
      }

      // cleanup stuff
      private void MyDispose() {
          // lob is set to null after disposal, so a second Dispose does not release the license
          // twice.
          if (lob != null) {
              lob.Dispose();
              lob = null;
          }
          if (obj != null) obj.Dispose();
      }

      // Runtime License

      [DefaultValue("")]
	  [Description("Runtime license key (derived automatically from the development license).")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(false)]
	  [Category("CCCharge")]
      public string RuntimeLicense {
          get {
				// A stored non-empty key is returned unchanged. Otherwise a key is derived from
				// the type and cached in rtk. If derivation throws, rtk keeps its prior value. The
				// getter never returns null; it falls back to "".
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
                try {
                    int rtk_len = 0;
                    rtk = LicenseKeyGenerator.GetRuntimeLicense(33, typeof(Cccharge), ref rtk_len);
                }
                catch (Exception) {
                }

                return rtk == null ? "" : rtk;
            }
            set {
                // Null or empty assignments are ignored, so the stored key survives them. "-"
                // clears the key, which makes the next read derive one again.
                if (value != null && value.Length > 0) rtk = value;

                if (value == "-")
                  rtk = null;
            }
      }

      protected override void Dispose(bool disposing) {
          // MyDispose runs inside try so base.Dispose still runs if releasing obj throws. It runs
          // whether disposing is true or false.
          try {
              MyDispose();
          }
          finally {
              base.Dispose(disposing);
          }
      }

      public delegate void OnErrorHandler(object sender, CcchargeErrorEventArgs e);
      public delegate void OnSSLServerAuthenticationHandler(object sender, CcchargeSSLServerAuthenticationEventArgs e);
      public delegate void OnSSLStatusHandler(object sender, CcchargeSSLStatusEventArgs e);
      public delegate void OnStatusHandler(object sender, CcchargeStatusEventArgs e);
      public delegate void OnWarningHandler(object sender, CcchargeWarningEventArgs e);

      [DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com")]
      [Editor(typeof(AboutCcchargeTypeEditor), typeof(UITypeEditor))]
      [Description("Information about the component. Click to visit the product web page.")]
      [ParenthesizePropertyName(true)]
      public string About {
          get {
              return "QuickBooks Integrator 2016 [Build 7240]";
          }
          set {
          }
      }

      [Description("Information about errors during data delivery.")]
      public event OnErrorHandler OnError;

      [Description("Fired after the server presents its certificate to the client.")]
      public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

      [Description("Shows the progress of the secure connection.")]
      public event OnSSLStatusHandler OnSSLStatus;

      [Description("Shows the progress of the QuickBooks connection.")]
      public event OnStatusHandler OnStatus;

      [Description("Fired when a warning occurs.")]
      public event OnWarningHandler OnWarning;

      private Control invoker;

      [DefaultValue(null)]
      [Browsable(true)]
      [Description("If set to a valid Control, all event calls are synchronized through it.")]
      public Control InvokeThrough {
          // Assigning null restores direct, same-thread handler calls for all events.
          get { return invoker; }
          set {
            invoker = value;
          }
      }

      [Browsable(false)]
      [Description("Gets or sets an object that can be used to synchronize access to this component.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public object SyncRoot {
        // The sync root is kept by obj. Setting it replaces what obj hands out, not the syncObj
        // that event marshalling locks on.
        get { return obj.GetSyncRoot(); }
        set { ((ISessionCommands)obj).SetSyncRoot(value); }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireError(int errorCode, string description) {
          // With no subscribers, the method returns before building event args or touching obj.
          if (OnError == null) {
              return;
          }
          CcchargeErrorEventArgs args = new CcchargeErrorEventArgs();
          args.Charset = ((ISessionCommands)obj).GetCharset();
          args._ErrorCode = errorCode;
          args._Description = description;
          try {
              // When InvokeThrough is set and the caller is off that control's thread, the handler
              // is queued with BeginInvoke. This thread then waits on syncObj in 10 ms slices
              // until the handler finishes. EndInvoke rethrows any handler exception here, so the
              // catch below still sees it. The lock is held the whole time, so only one marshalled
              // event per syncObj runs at once.
              if (invoker != null && invoker.InvokeRequired) {
                  lock(syncObj) {
                    IAsyncResult _result = invoker.BeginInvoke(OnError, new object[] { this, args});

                    while (!_result.IsCompleted){
                      SyncUtility.Wait(syncObj, 10);
                    }
                    invoker.EndInvoke(_result);
                  }
              } else {
                  OnError(this, args);
              }
          } catch (Exception _ex) {
              NativeException ex = new NativeException(_ex, -1, "External application error: " + _ex.Message);
              obj.ReportError(ex);
          }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
          if (OnSSLServerAuthentication == null) {
              return;
          }
          CcchargeSSLServerAuthenticationEventArgs args = new CcchargeSSLServerAuthenticationEventArgs();
          args.Charset = ((ISessionCommands)obj).GetCharset();
          args._CertEncodedB = certEncoded;
          args._CertSubject = certSubject;
          args._CertIssuer = certIssuer;
          args._Status = status;
          // accept is a one-element in/out array. Element 0 seeds the handler's Accept value, and
          // the result is written back below.
          args._Accept = accept[0];
          try {
              if (invoker != null && invoker.InvokeRequired) {
                  lock(syncObj) {
                    IAsyncResult _result = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, args});

                    while (!_result.IsCompleted){
                      SyncUtility.Wait(syncObj, 10);
                    }
                    invoker.EndInvoke(_result);
                    }
              } else {
                  OnSSLServerAuthentication(this, args);
              }
          } catch (Exception _ex) {
              NativeException ex = new NativeException(_ex, -1, "External application error: " + _ex.Message);
              // A handler failure here is first raised on OnError directly on the current thread,
              // bypassing InvokeThrough. It is then reported to obj.
              if (OnError != null) {
                  CcchargeErrorEventArgs errA = new CcchargeErrorEventArgs();
                  errA._ErrorCode = ex.GetCode();
                  errA._Description = ex.GetDescription();
                  OnError(this, errA);
              }
              obj.ReportError(ex);
          }
          // This write-back runs even when a handler threw, so accept[0] holds whatever Accept was
          // last set to before the failure.
          accept[0] = args._Accept;
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireSSLStatus(string message) {
          if (OnSSLStatus == null) {
              return;
          }
          CcchargeSSLStatusEventArgs args = new CcchargeSSLStatusEventArgs();
          args.Charset = ((ISessionCommands)obj).GetCharset();
          args._Message = message;
          try {
              if (invoker != null && invoker.InvokeRequired) {
                  lock(syncObj) {
                    IAsyncResult _result = invoker.BeginInvoke(OnSSLStatus, new object[] { this, args});

                    while (!_result.IsCompleted){
                      SyncUtility.Wait(syncObj, 10);
                    }
                    invoker.EndInvoke(_result);
                    }
              } else {
                  OnSSLStatus(this, args);
              }
          } catch (Exception _ex) {
              NativeException ex = new NativeException(_ex, -1, "External application error: " + _ex.Message);
              if (OnError != null) {
                  CcchargeErrorEventArgs errA = new CcchargeErrorEventArgs();
                  errA._ErrorCode = ex.GetCode();
                  errA._Description = ex.GetDescription();
                  OnError(this, errA);
              }
              obj.ReportError(ex);
          }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireStatus(string message) {
          if (OnStatus == null) {
              return;
          }
          CcchargeStatusEventArgs args = new CcchargeStatusEventArgs();
          args.Charset = ((ISessionCommands)obj).GetCharset();
          args._Message = message;
          try {
              if (invoker != null && invoker.InvokeRequired) {
                  lock(syncObj) {
                    IAsyncResult _result = invoker.BeginInvoke(OnStatus, new object[] { this, args});

                    while (!_result.IsCompleted){
                      SyncUtility.Wait(syncObj, 10);
                    }
                    invoker.EndInvoke(_result);
                   }
              } else {
                  OnStatus(this, args);
              }
          } catch (Exception _ex) {
              NativeException ex = new NativeException(_ex, -1, "External application error: " + _ex.Message);
              if (OnError != null) {
                  CcchargeErrorEventArgs errA = new CcchargeErrorEventArgs();
                  errA._ErrorCode = ex.GetCode();
                  errA._Description = ex.GetDescription();
                  OnError(this, errA);
              }
              obj.ReportError(ex);
          }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireWarning(int code, string description) {
          if (OnWarning == null) {
              return;
          }
          CcchargeWarningEventArgs args = new CcchargeWarningEventArgs();
          args.Charset = ((ISessionCommands)obj).GetCharset();
          args._Code = code;
          args._Description = description;
          try {
              if (invoker != null && invoker.InvokeRequired) {
                  lock(syncObj) {
                    IAsyncResult _result = invoker.BeginInvoke(OnWarning, new object[] { this, args});

                    while (!_result.IsCompleted){
                      SyncUtility.Wait(syncObj, 10);
                    }
                    invoker.EndInvoke(_result);
                   }
              } else {
                  OnWarning(this, args);
              }
          } catch (Exception _ex) {
              NativeException ex = new NativeException(_ex, -1, "External application error: " + _ex.Message);
              if (OnError != null) {
                  CcchargeErrorEventArgs errA = new CcchargeErrorEventArgs();
                  errA._ErrorCode = ex.GetCode();
                  errA._Description = ex.GetDescription();
                  OnError(this, errA);
              }
              obj.ReportError(ex);
          }
      }

      /// <summary>Collection of line items indicating individual expenses.</summary>
      [Description("Collection of line items indicating individual expenses.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(false)]
	  [Category("CCCharge")]
      public ExpenseLineList Expenses {
          get {
              try {
                  // A new wrapper around obj's current expense lines is built on every read. A
                  // NativeException here surfaces as ZenviRioException, not ZenviRioCcchargeException.
                  return new ExpenseLineList(obj.GetExpenseLines(), false);
              }
              catch (NativeException __ex) {
                  throw new ZenviRioException(__ex);
              }
          }
      }

      /// <summary>Collection of line items.</summary>
      [Description("Collection of line items.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	  [Category("CCCharge")]
      [Browsable(false)]
      public StandardItemList LineItems {
          get {
              try {
                  // This works the same as Expenses. Each read wraps obj's current line items in a
                  // new list, and failures surface as ZenviRioException.
                  return new StandardItemList(obj.GetLineItems(), false);
              }
              catch (NativeException __ex) {
                  throw new ZenviRioException(__ex);
              }
          }
      }

      /// <summary>Reference to the bank or credit card company.</summary>
      [Description("Reference to the bank or credit card company.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string AccountId {
          get {
              // Every property here follows one rule: the value lives in obj, and a
              // NativeException is rethrown as ZenviRioCcchargeException with its description.
              try { return obj.GetAccountId(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetAccountId(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Reference to the bank or credit card company.</summary>
      [Description("Reference to the bank or credit card company.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string AccountName {
          get {
              try { return obj.GetAccountName(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetAccountName(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Amount of transaction.</summary>
      [Description("Amount of transaction.")]
      [DefaultValue("")]
      [Browsable(true)]
      [ReadOnly(true)]
	  [Category("CCCharge")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string Amount {
          get {
              try { return ((ItemExpenseTransaction)obj).GetAmount(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Memo to appear on internal reports only.</summary>
      [Description("Memo to appear on internal reports only.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string Memo {
          get {
              try { return ((ItemExpenseTransaction)obj).GetMemo(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetMemo(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Reference to entity from whom merchandise was purchased.</summary>
      [Description("Reference to entity from whom merchandise was purchased.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string PayeeId {
          get {
              try { return obj.GetPayeeId(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetPayeeId(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Reference to entity from whom merchandise was purchased.</summary>
      [Description("Reference to entity from whom merchandise was purchased.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string PayeeName {
          get {
              try { return obj.GetPayeeName(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetPayeeName(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
      [Description("An aggregate consisting of various QuickBooks connection properties.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string QBConnectionString {
          get {
              try { return ((AccountingConnection)obj).GetConnectionString(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetConnectionString(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>The request aggregate.</summary>
      [Description("The request aggregate.")]
      [DefaultValue("")]
      [Browsable(false)]
	  [Category("CCCharge")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string QBRequestAggregate {
          get {
              try { return obj.GetRequestXml2(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              // The assigned QBXML replaces what obj would send. The getter reads it back through
              // GetRequestXml2.
              try { obj.SetRequestXml(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>The Id of the next message to be sent to QuickBooks.</summary>
      [Description("The Id of the next message to be sent to QuickBooks.")]
      [DefaultValue("")]
      [Browsable(false)]
	  [Category("CCCharge")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string QBRequestId {
          get {
              try { return ((AccountingConnection)obj).GetMessageSetId(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              // This forwards the id to obj unchanged. An empty string is passed through like any
              // other value.
              try { obj.SetMessageSetId(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Defines whether the request is made online or stored offline.</summary>
      [Description("Defines whether the request is made online or stored offline.")]
      [DefaultValue(CcchargeQBRequestModes.rmOnline)]
      [Browsable(true)]
	  [Category("CCCharge")]
      public CcchargeQBRequestModes QBRequestMode {
          get {
              // The int from obj is cast without a range check. A value outside
              // CcchargeQBRequestModes comes back as an undefined enum value rather than an error.
              try { return (CcchargeQBRequestModes)obj.GetRequestMode(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              // The enum is stored in obj as its underlying int. The constructor seeds this with
              // 0.
              try { obj.SetRequestMode((int)value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>The last QBXML response aggregate received from QuickBooks.</summary>
      [Description("The last QBXML response aggregate received from QuickBooks.")]
      [DefaultValue("")]
      [Browsable(false)]
	  [Category("CCCharge")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string QBResponseAggregate {
          get {
              try { return obj.GetResponseXml(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              // The assigned text is handed to obj.ProcessResponseXml rather than kept as is. The
              // getter returns whatever obj reports afterwards.
              try { obj.ProcessResponseXml(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>The version of QBXML used in the outgoing message.</summary>
      [Description("The version of QBXML used in the outgoing message.")]
      [DefaultValue("3.0")]
      [Browsable(false)]
	  [Category("CCCharge")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string QBXMLVersion {
          // Reads and writes go straight to obj. The DefaultValue attribute here only affects
          // designer serialization.
          get {
              try { return obj.GetQbxmlVersion(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetQbxmlVersion(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>An alphanumerical identifier generated by the server.</summary>
      [Description("An alphanumerical identifier generated by the server.")]
      [DefaultValue("")]
      [ReadOnly(true)]
      [Browsable(false)]
	  [Category("CCCharge")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string RefId {
          get {
              // RefId has no setter. Its value comes only from obj, so it stays as obj last
              // reported it.
              try { return obj.GetTxnId(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Reference number for the transaction.</summary>
      [Description("Reference number for the transaction.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string RefNumber {
          get {
              try { return obj.GetRefNumber(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetRefNumber(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Date of transaction.</summary>
      [Description("Date of transaction.")]
      [DefaultValue("")]
      [Browsable(true)]
	  [Category("CCCharge")]
      public string TransactionDate {
          get {
              try { return obj.GetTxnDate(); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
          set {
              try { obj.SetTxnDate(value); }
              catch (NativeException __ex) { throw new ZenviRioCcchargeException(__ex); }
          }
      }

      /// <summary>Creates a new credit card charge on the QuickBooks server.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void Add() {
          // The same guard opens every public operation. If no license path succeeded at
          // construction, the license is updated once with rtk before the request is sent.
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // Sending uses the state currently held in obj. Properties set after this call do not
          // affect the request already made.
          try { obj.SendAdd(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Cancels an active transaction with the QuickBooks server.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void Cancel() {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          try { ((TransactionOperation)obj).VoidTransaction(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Based on a QuickBooks RequestID, determines the current status of a request.</summary>
      /// <param name="requestId">requestID corresponding to previous request message.</param>
      /// <returns>Response message corresponding to requestId.</returns>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public string CheckRequestStatus(string requestId) {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // requestId is forwarded unchanged. The response text comes from obj, and a
          // NativeException surfaces as ZenviRioCcchargeException.
          try { return obj.CheckRequestStatus(requestId); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Closes an established connection with the QuickBooks server.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void CloseQBConnection() {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // A NativeException while closing is rethrown as ZenviRioCcchargeException, so callers
          // wrapping this in finally should expect it.
          try { obj.CloseConnection(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      ///<summary>Sets or retrieves a configuration setting.</summary>
      public string Config(string configurationString) {
        if(!rtk_pass){
          LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
          rtk_pass= true;
        }
        // Only an exact, case-sensitive "NodeID" is answered from ConfigDefaults without reaching
        // obj. Every other string, including variants in other letter case, goes to obj.Config.
        if(configurationString == "NodeID"){
          return App.Transactions.ConfigDefaults.GetNodeId();
        }
        try { return ((ISessionCommands)obj).Config(configurationString); }
        catch (App.Transactions.NativeException ex) {
          throw new ZenviRioCcchargeException(ex);
        }
      }
      
      /// <summary>Removes an existing credit card charge from the accounts held by the QuickBooks server.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void Delete() {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          try { ((QbRequestBase)obj).SendQuery(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Use this method to retrieve an existing credit card charge from the accounts held by the QuickBooks server.</summary>
      /// <param name="id">Unique identification number initially assigned when object is created on QuickBooks server.</param>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void Get(string id) {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // id is passed to obj unchanged. An empty or null id is not checked here.
          try { obj.SendGet(id); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Retrieves data contained in a user-defined name/value pair (custom field) attached to a QuickBooks data structure.</summary>
      /// <param name="fieldName">Name of field as defined when field was created on QuickBooks server.</param>
      /// <returns>Value contained in the named field.</returns>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public string GetCustomField(string fieldName) {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // The field name is forwarded as given. Whether a missing field yields an empty value or
          // an error depends on obj.
          try { return obj.FindCustomFieldValue(fieldName); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Imports an existing set of QBXML requests for later processing.</summary>
      /// <param name="XMLData">QBXML requests to be added to the request aggregate.</param>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void ImportQBXML(string XMLData) {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          try { ((QbRequestBase)obj).ProcessResponse(XMLData); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Opens a connection to the QuickBooks server.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void OpenQBConnection() {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // A failure to open is rethrown as ZenviRioCcchargeException. Operations called afterwards
          // go through obj in whatever state the failure left.
          try { obj.OpenConnection(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Clears QBRequests and fields to the default state.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void Reset() {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // This delegates entirely to obj, and a NativeException surfaces as
          // ZenviRioCcchargeException.
          try { obj.ResetResponse(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Assigns data to a user-defined name/value pair (custom field) attached to a QuickBooks data structure.</summary>
      /// <param name="fieldName">Name of field as defined when field was created on QuickBooks server.</param>
      /// <param name="fieldValue">Value to store in the named field.</param>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void SetCustomField(string fieldName, string fieldValue) {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // The name and value are handed to obj together. Nothing here checks that the field
          // exists or that the value is non-empty.
          try { obj.SetCustomField(fieldName, fieldValue); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }

      /// <summary>Updates an existing credit card charge in the accounts held by the QuickBooks server.</summary>
      /// <exception cref="ZenviRioCcchargeException">Thrown (with description) if an attempt to execute the method was unsuccessful.</exception>
      public void Update() {
          if (!rtk_pass) {
              LicenseKeyGenerator.UpdateLicense(33, typeof(Cccharge), rtk);
              rtk_pass = true;
          }
          // Sending the modification uses whatever state obj holds at this moment, including
          // fields set since the last Get.
          try { obj.SendMod(); }
          catch (NativeException __ex) {
              throw new ZenviRioCcchargeException(__ex);
          }
      }
  }
}
