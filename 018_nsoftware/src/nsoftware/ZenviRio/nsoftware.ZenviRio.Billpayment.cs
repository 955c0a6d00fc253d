/*
 * Exposes one bill payment record as a Windows Forms designer component. The properties read and
 * write fields on a BillPaymentTransaction, and the methods send add, modify, get, void and query
 * requests or open and close the connection through it. The constructor resets the transaction
 * fields and then runs one of several license checks. Any public method that finds no passed check
 * validates the stored runtime key on first use. The Fire methods, which the editor hides, turn
 * notifications into events: each builds an event-args object, copies the transaction's charset
 * into it and runs the handler, marshalled to InvokeThrough's thread when needed, while the caller
 * waits.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// Component wrapper that forwards every property and method to a single
	/// BillPaymentTransaction. A NativeException from it is rethrown as ZenviRioBillpaymentException,
	/// except in AppliedTo, which uses ZenviRioException. Each public method first checks the runtime
	/// license unless an earlier check has already passed.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnWarning")]
	[System.ComponentModel.LicenseProvider(typeof(nsoftware.ZenviRio.BillpaymentExtraValues))]
	public class Billpayment : System.ComponentModel.Component, App.Transactions.IQuickBooksSession, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
		
		/// <summary>
		/// The single transaction that holds all field values and sends every request. It is built
		/// with this component and syncObj, and MyDispose disposes it.
		/// </summary>
		private BillPaymentTransaction obj;
		/// <summary>
		/// Lock object shared with the transaction at construction. Each Fire method also holds it
		/// while it waits for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Becomes true once any license check has passed. While it is false, each public method
		/// calls ValidateRuntimeKey with rtk before doing its work, and sets it true if that call
		/// returns.
		/// </summary>
		private bool rtk_pass = false;
		
		#region Runtime Licensing

		/// <summary>
		/// Static and null unless assigned. GetHttpContext prefers this value and otherwise falls
		/// back to GetHttpContextBase.
		/// </summary>
		private static System.Object httpCtx = null;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is non-null, else the result of GetHttpContextBase. Any
		/// exception gives null, so the constructor's context test never throws from here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		
		/// <summary>
		/// The same object must be passed to LicenseManager.LockContext and UnlockContext, because
		/// unlocking with a different object is rejected. It is static so that every instance uses
		/// one key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		#endregion

        #region Constructors
		public Billpayment() : this(null, null) { }
		public Billpayment(String rtk) : this(null, rtk) { }
		public Billpayment(IContainer container) : this(container, null) { }
		/// <summary>
		/// Order matters. The component joins the container first, then the transaction is created
		/// and its fields reset, and only then is the license checked. A failed
		/// LicenseManager.Validate in the final branch throws out of the constructor after the
		/// component has already been added to the container.
		/// </summary>
		public Billpayment(IContainer container, String rtk) {
			if (container != null)
				container.Add(this);
			
			// One try covers every reset call, so a NativeException from any setter is swallowed
			// and every setter after it is skipped for this instance.
			try {
				syncObj = new object();
				obj = new BillPaymentTransaction(this, syncObj);
				
				// These empty, false and zero values line up with the DefaultValue attributes of
				// the matching properties. The designer therefore treats a freshly built component
				// as unchanged.
				obj.SetAPAccountListId("");
				
				obj.SetAPAccountFullName("");
				
				obj.SetBankAccountListId("");
				
				obj.SetBankAccountFullName("");
				
				obj.SetCreditCardAccountListId("");
				
				obj.SetCreditCardAccountFullName("");
				
				obj.SetIsToBePrinted(false);
				
				obj.SetMemo("");
				
				obj.SetPayeeEntityListId("");
				
				obj.SetPayeeEntityFullName("");
				
				// SetPaymentMethod is what PaymentMethod writes. The cast SetRequestMode call below
				// resets the separate mode that QBRequestMode writes.
				obj.SetPaymentMethod(0);
				
				obj.SetConnectionString("");
				
				((App.Transactions.QbRequestBase)obj).SetRequestMode(0);
				
				obj.SetRefNumber("");
				
				obj.SetTxnDate("");
				
			}
			catch (NativeException) {
			}						
			
			// The first branch that applies wins. A process-wide runtime license passes at once.
			// An explicit key is validated next. Next comes the runtime license context check,
			// used only when a context object is available. The default case is plain
			// LicenseManager validation through the LicenseProvider attribute on the class.
			if (ISessionCommands.IsRuntimeLicensed()) {
				rtk_pass = true;
			} else if (rtk != null) {
				// The key is stored before it is validated, so RuntimeLicense returns it even if
				// ValidateRuntimeKey throws. rtk_pass is set only when that call returns.
				this.rtk = rtk;
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Validation runs under a forced RuntimeLicenseContext. CurrentContext is locked
				// so other code cannot swap it mid-check, and the finally block unlocks it and
				// restores the previous context. Exceptions are swallowed, lob is not stored and
				// rtk_pass stays false, so the first public method call will still validate rtk.
				lock (typeof(LicenseManager)) {
					LicenseContext ctx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Billpayment), this);
					}
					catch (Exception) {
					}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = ctx;
					}
					
				}
			} else {
				// LicenseManager.Validate throws a LicenseException when the provider grants no
				// license. The License it returns is kept in lob so MyDispose can release it, but
				// rtk_pass stays false.
				lob = LicenseManager.Validate(typeof(Billpayment), this);
			}
		}

		/// <summary>
		/// Releases the license object, if any, before the transaction. lob is cleared so a second
		/// call skips it, while obj is disposed again on each call.
		/// </summary>
		private void MyDispose() {
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		[System.ComponentModel.DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
		{
			// A null or empty value is ignored. The value "-" clears the stored key: it is first
			// stored and then replaced with null.
			set {if (value != null && value.Length > 0) rtk=value; if (value == "-") rtk = null;} 
			get 
			{ 
				// When no key is stored, the getter asks GenerateRuntimeKey for one and caches it
				// in rtk, so later reads return it directly. The ref result is discarded. Any
				// exception is swallowed, and the getter then returns "" if rtk is still null.
				if (rtk != null && rtk.Length > 0) return rtk; else
				{ 
					try
					{
						int result = 0;
						rtk = LicenseKeyGenerator.GenerateRuntimeKey(51, typeof(Billpayment), ref result);
					}
					catch (System.Exception) { }
					return ((rtk != null)?rtk:""); 
				} 
			}
		}

		private string rtk;
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// The finally block makes base.Dispose run even when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

        #endregion

        #region Events Declaration/Definition

        #region OnErrorHandler
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		public delegate void OnErrorHandler(object sender, BillpaymentErrorEventArgs e);
        #endregion

        #region OnSSLServerAuthenticationHandler
		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, BillpaymentSSLServerAuthenticationEventArgs e);
        #endregion

        #region OnSSLStatusHandler
		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		public delegate void OnSSLStatusHandler(object sender, BillpaymentSSLStatusEventArgs e);
        #endregion

        #region OnStatusHandler
		/// <summary>
		/// Shows the progress of the QuickBooks connection.
		/// </summary>
		public delegate void OnStatusHandler(object sender, BillpaymentStatusEventArgs e);
        #endregion

        #region OnWarningHandler
		/// <summary>
		/// Fired when a warning occurs.
		/// </summary>
		public delegate void OnWarningHandler(object sender, BillpaymentWarningEventArgs e);
        #endregion

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// On an instance member, Synchronized locks this component. Adding and removing
			// handlers on every event is therefore serialized against each other.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onErrorDelegate += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onErrorDelegate -= value; }
		}
		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onSSLServerAuthenticationDelegate += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onSSLServerAuthenticationDelegate -= value; }
		}
		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onSSLStatusDelegate += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onSSLStatusDelegate -= value; }
		}
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			// When set, and when the calling thread is not the control's thread, every Fire method
			// runs its handler through this control's BeginInvoke instead of calling it directly.
			get{	return invoker; }
			set{	invoker = value; }
		} private Control invoker;
		/// <summary>
		/// Shows the progress of the QuickBooks connection.
		/// </summary>
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onStatusDelegate += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onStatusDelegate -= value; }
		}
		/// <summary>
		/// Fired when a warning occurs.
		/// </summary>
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onWarningDelegate += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onWarningDelegate -= value; }
		}

        #endregion

        #region Event Wrappers Definition

		/// <summary>
		/// Holds the OnError handlers. FireError reads it, and the other Fire methods invoke it
		/// directly when their own handler throws.
		/// </summary>
		private OnErrorHandler onErrorDelegate = null;
        /// <exclude/>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// With no subscribers, no event-args object is built and the charset is not read.
			if (onErrorDelegate == null) return;
			
			BillpaymentErrorEventArgs e = new BillpaymentErrorEventArgs();
			
			e.Charset = ((ISessionCommands)obj).GetCharset();
			
			e._ErrorCode = errorCode;
			
			e._Description = description;
			
			try {
				// In the marshalled path the handler is queued on the control's thread. This
				// thread then holds syncObj and calls SyncUtility.Wait(syncObj, 10) until the
				// async result reports completion, so the caller still sees a synchronous event.
				// EndInvoke then closes the async call.
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(onErrorDelegate, new object[] {this,e});
						while (!ar.IsCompleted)
							SyncUtility.Wait(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				} else {
					onErrorDelegate(this, e);
				}
			} catch(Exception ex) {
				// A handler exception is wrapped with code -1 and its message prefixed, then
				// passed to the transaction's ReportError. Unlike the other Fire methods, this one
				// does not raise OnError again for it.
				NativeException xe = new NativeException(ex, -1, "External application error: " + ex.Message);
				obj.ReportError(xe);
			}
			
		}
        
        private OnSSLServerAuthenticationHandler onSSLServerAuthenticationDelegate = null;
        /// <exclude/>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (onSSLServerAuthenticationDelegate == null) return;
			
			BillpaymentSSLServerAuthenticationEventArgs e = new BillpaymentSSLServerAuthenticationEventArgs();
			
			e.Charset = ((ISessionCommands)obj).GetCharset();
			
			e._CertEncodedB = certEncoded;
			
			e._CertSubject = certSubject;
			
			e._CertIssuer = certIssuer;
			
			e._Status = status;
			
			e._Accept = accept[0];
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(onSSLServerAuthenticationDelegate, new object[] {this,e});
						while (!ar.IsCompleted)
							SyncUtility.Wait(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				} else {
					onSSLServerAuthenticationDelegate(this, e);
				}
			} catch(Exception ex) {
				NativeException xe = new NativeException(ex, -1, "External application error: " + ex.Message);
				// If the handler throws, OnError is raised with the wrapped code and description,
				// on the current thread and never through InvokeThrough. The error args get no
				// charset, so Charset keeps its "" default. ReportError then follows.
				if (onErrorDelegate != null) {
					BillpaymentErrorEventArgs err = new BillpaymentErrorEventArgs();
					err._ErrorCode = xe.GetCode();
					err._Description = xe.GetDescription();
					onErrorDelegate(this, err);
				}
				obj.ReportError(xe);
			}
				
			// Runs after the try and catch, so an Accept value set before a handler threw is still
			// returned to the caller.
			accept[0] = e._Accept;
			
		}
        
        private OnSSLStatusHandler onSSLStatusDelegate = null;
        /// <exclude/>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Same flow as FireSSLServerAuthentication without the accept write-back: early return
			// without subscribers, optional marshalling, and on a handler exception OnError
			// followed by ReportError.
			if (onSSLStatusDelegate == null) return;
			
			BillpaymentSSLStatusEventArgs e = new BillpaymentSSLStatusEventArgs();
			
			e.Charset = ((ISessionCommands)obj).GetCharset();
			
			e._Message = message;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(onSSLStatusDelegate, new object[] {this,e});
						while (!ar.IsCompleted)
							SyncUtility.Wait(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				} else {
					onSSLStatusDelegate(this, e);
				}
			} catch(Exception ex) {
				NativeException xe = new NativeException(ex, -1, "External application error: " + ex.Message);
				if (onErrorDelegate != null) {
					BillpaymentErrorEventArgs err = new BillpaymentErrorEventArgs();
					err._ErrorCode = xe.GetCode();
					err._Description = xe.GetDescription();
					onErrorDelegate(this, err);
				}
				obj.ReportError(xe);
			}
			
		}
        
        private OnStatusHandler onStatusDelegate = null;
        /// <exclude/>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			// Same structure as FireSSLStatus, for the connection status handlers.
			if (onStatusDelegate == null) return;
			
			BillpaymentStatusEventArgs e = new BillpaymentStatusEventArgs();
			
			e.Charset = ((ISessionCommands)obj).GetCharset();
			
			e._Message = message;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(onStatusDelegate, new object[] {this,e});
						while (!ar.IsCompleted)
							SyncUtility.Wait(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				} else {
					onStatusDelegate(this, e);
				}
			} catch(Exception ex) {
				NativeException xe = new NativeException(ex, -1, "External application error: " + ex.Message);
				if (onErrorDelegate != null) {
					BillpaymentErrorEventArgs err = new BillpaymentErrorEventArgs();
					err._ErrorCode = xe.GetCode();
					err._Description = xe.GetDescription();
					onErrorDelegate(this, err);
				}
				obj.ReportError(xe);
			}
			
		}
        
        private OnWarningHandler onWarningDelegate = null;
        /// <exclude/>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			// Same structure as FireSSLStatus. The code and description are passed through
			// unchanged.
			if (onWarningDelegate == null) return;
			
			BillpaymentWarningEventArgs e = new BillpaymentWarningEventArgs();
			
			e.Charset = ((ISessionCommands)obj).GetCharset();
			
			e._Code = code;
			
			e._Description = description;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(onWarningDelegate, new object[] {this,e});
						while (!ar.IsCompleted)
							SyncUtility.Wait(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				} else {
					onWarningDelegate(this, e);
				}
			} catch(Exception ex) {
				NativeException xe = new NativeException(ex, -1, "External application error: " + ex.Message);
				if (onErrorDelegate != null) {
					BillpaymentErrorEventArgs err = new BillpaymentErrorEventArgs();
					err._ErrorCode = xe.GetCode();
					err._Description = xe.GetDescription();
					onErrorDelegate(this, err);
				}
				obj.ReportError(xe);
			}
			
		}
		
		
        #endregion

        #region Properties Declaration/Definition

		/// <summary>
		/// Indicates the transactions that this Payment applies to.
		/// </summary>
		[Category("BillPayment")]
		[Description("Indicates the transactions that this Payment applies to.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AppliedToList AppliedTo {
			// Each read builds a new AppliedToList over the transaction's list. Unlike the other
			// members, a NativeException here becomes ZenviRioException.
			get {
				try {
					return new AppliedToList(obj.AppliedToTxnList(), false);
				}
				catch (NativeException e) {
				  throw new ZenviRioException(e);
				}
			}
		}
		
		/// <summary>
		/// Address printed on the check.
		/// </summary>
		[Category("BillPayment")]
		[Description("Address printed on the check.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Address {
			// Read-only. The text comes from AddressText on the transaction and cannot be assigned
			// through this component.
			get {
				try {
					  return obj.AddressText();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Amount of transaction.
		/// </summary>
		[Category("BillPayment")]
		[Description("Amount of transaction.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Amount {
			// Read-only string taken straight from the transaction, with no numeric parsing here.
			get {
				try {
					  return obj.GetAmount();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Reference to the Accounts Payable account where money goes.
		/// </summary>
		[Category("BillPayment")]
		[Description("Reference to the Accounts Payable account where money goes.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string APAccountId {
			get {
				try {
					return obj.GetAPAccountListId();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetAPAccountListId(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Reference to the Accounts Payable account.
		/// </summary>
		[Category("BillPayment")]
		[Description("Reference to the Accounts Payable account.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string APAccountName {
			get {
				try {
					return obj.GetAPAccountFullName();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetAPAccountFullName(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Refers to the account from which the funds are being drawn for this bill payment.
		/// </summary>
		[Category("BillPayment")]
		[Description("Refers to the account from which the funds are being drawn for this bill payment.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string BankAccountId {
			get {
				try {
					return obj.GetBankAccountListId();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetBankAccountListId(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Refers to the account from which the funds are being drawn for this bill payment.
		/// </summary>
		[Category("BillPayment")]
		[Description("Refers to the account from which the funds are being drawn for this bill payment.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string BankAccountName {
			get {
				try {
					return obj.GetBankAccountFullName();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetBankAccountFullName(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Refers to the credit card account to which this payment is being charged.
		/// </summary>
		[Category("BillPayment")]
		[Description("Refers to the credit card account to which this payment is being charged.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CreditCardId {
			get {
				try {
					return obj.GetCreditCardAccountListId();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetCreditCardAccountListId(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Refers to the credit card account to which this payment is being charged.
		/// </summary>
		[Category("BillPayment")]
		[Description("Refers to the credit card account to which this payment is being charged.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CreditCardName {
			get {
				try {
					return obj.GetCreditCardAccountFullName();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetCreditCardAccountFullName(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Whether this transaction is to be printed.
		/// </summary>
		[Category("BillPayment")]
		[Description("Whether this transaction is to be printed.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool IsToBePrinted {
			get {
				try {
					return obj.GetIsToBePrinted();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetIsToBePrinted(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Memo to appear on internal reports only.
		/// </summary>
		[Category("BillPayment")]
		[Description("Memo to appear on internal reports only.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Memo {
			get {
				try {
					return obj.GetMemo();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetMemo(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Reference to entity from whom merchandise was purchased.
		/// </summary>
		[Category("BillPayment")]
		[Description("Reference to entity from whom merchandise was purchased.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PayeeId {
			get {
				try {
					return obj.GetPayeeEntityListId();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetPayeeEntityListId(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Reference to entity from whom merchandise was purchased.
		/// </summary>
		[Category("BillPayment")]
		[Description("Reference to entity from whom merchandise was purchased.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PayeeName {
			get {
				try {
					return obj.GetPayeeEntityFullName();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetPayeeEntityFullName(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Indicates whether the Bill Payment is being made with a check or a credit card.
		/// </summary>
		[Category("BillPayment")]
		[Description("Indicates whether the Bill Payment is being made with a check or a credit card.")]
		[Browsable(true)]
		[DefaultValue(BillpaymentPaymentMethods.pmCheck)]
		public BillpaymentPaymentMethods PaymentMethod {
			// The getter casts the transaction's int to the enum without checking it, so an int
			// outside the defined members comes back as an unnamed enum value. The setter passes
			// the enum's underlying int.
			get {
				try {
					return (BillpaymentPaymentMethods)obj.GetPaymentMethod();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetPaymentMethod((int) value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// An aggregate consisting of various QuickBooks connection properties.
		/// </summary>
		[Category("BillPayment")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string QBConnectionString {
			get {
				try {
					// The cast reaches the AccountingConnection version of GetConnectionString.
					// Without it the call binds to the bool GetConnectionString that QbRequestBase declares.
					return ((App.Transactions.AccountingConnection)obj).GetConnectionString();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			// The setter calls SetConnectionString without the cast, while the getter casts to
			// AccountingConnection.
			set {
				try {
					obj.SetConnectionString(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// The request aggregate.
		/// </summary>
		[Category("BillPayment")]
		[Description("The request aggregate.")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBRequestAggregate {
			// Reads through GetRequestXml2 and writes through SetRequestXml, two separate
			// transaction methods.
			get {
				try {
					return obj.GetRequestXml2();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetRequestXml(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// The Id of the next message to be sent to QuickBooks.
		/// </summary>
		[Category("BillPayment")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBRequestId {
			// The getter reads through the AccountingConnection view and the setter calls
			// SetMessageSetId directly.
			get {
				try {
					return ((App.Transactions.AccountingConnection)obj).GetMessageSetId();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetMessageSetId(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Defines whether the request is made online or stored offline.
		/// </summary>
		[Category("BillPayment")]
		[Description("Defines whether the request is made online or stored offline.")]
		[Browsable(true)]
		[DefaultValue(BillpaymentQBRequestModes.rmOnline)]
		public BillpaymentQBRequestModes QBRequestMode {
			// Both accessors go through the QbRequestBase view, the same mode the constructor
			// resets with SetRequestMode(0). An int outside the enum's members is cast through
			// unchanged.
			get {
				try {
					return (BillpaymentQBRequestModes)((App.Transactions.QbRequestBase)obj).GetRequestMode();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					((App.Transactions.QbRequestBase)obj).SetRequestMode((int) value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// The last QBXML response aggregate received from QuickBooks.
		/// </summary>
		[Category("BillPayment")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBResponseAggregate {
			get {
				try {
					return ((App.Transactions.QbRequestBase)obj).GetResponseXml();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			// Assigning does not store text directly: the value goes to ProcessResponseXml. The
			// getter reads GetResponseXml on the QbRequestBase view.
			set {
				try {
					obj.ProcessResponseXml(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// The version of QBXML used in the outgoing message.
		/// </summary>
		[Category("BillPayment")]
		[Description("The version of QBXML used in the outgoing message.")]
		[Browsable(false)]
		[DefaultValue("3.0")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBXMLVersion {
			get {
				try {
					return obj.GetQbxmlVersion();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// An alphanumerical identifier generated by the server.
		/// </summary>
		[Category("BillPayment")]
		[Description("An alphanumerical identifier generated by the server.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RefId {
			// Read-only, mapped to the transaction's GetTxnId.
			get {
				try {
					return obj.GetTxnId();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Reference number for the transaction.
		/// </summary>
		[Category("BillPayment")]
		[Description("Reference number for the transaction.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RefNumber {
			get {
				try {
					return obj.GetRefNumber();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetRefNumber(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Date of transaction.
		/// </summary>
		[Category("BillPayment")]
		[Description("Date of transaction.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string TransactionDate {
			get {
				try {
					return obj.GetTxnDate();
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
			set {
				try {
					obj.SetTxnDate(value);
				}
				catch (NativeException e) {
				  throw new ZenviRioBillpaymentException(e);
				}
			}
		}
		
		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.componentvendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutBillpaymentTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About
		{
			// Returns a fixed string, and the empty setter discards any assigned value.
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			set { }
		}

        /// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		public object SyncRoot { get {return obj.GetSyncRoot();} set {((App.Transactions.ISessionCommands)(obj)).SetSyncRoot(value);} }
        
	

        #endregion

        #region Methods

		/// <summary>
		/// Sends the current fields as an add request through SendAdd.
		/// </summary>
		public void Add() {
				
			// This gate is repeated in every public method. If nothing has passed yet, rtk is
			// validated, and it can be null when no key was given. After the first success the
			// check is skipped for the rest of the instance's life.
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.SendAdd();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// Goes through the TransactionOperation view and calls VoidTransaction.
		/// </summary>
		public void Cancel() {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  ((App.Transactions.TransactionOperation)obj).VoidTransaction();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// Returns whatever string the transaction gives for requestId.
		/// </summary>
		public String CheckRequestStatus(string requestId) {
			
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
			
				  return obj.CheckRequestStatus(requestId);
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
					
		}
		
		public void CloseQBConnection() {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.CloseConnection();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// An exact, case-sensitive "NodeID" is answered by ConfigDefaults.GetNodeId without
		/// reaching the transaction, so no NativeException translation applies to it. Every other
		/// string is passed to the transaction's Config.
		/// </summary>
		public String Config(string configurationString) {
			
				if (!rtk_pass) {
				  LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				  rtk_pass = true;
				}
				if (configurationString == "NodeID") {
					return App.Transactions.ConfigDefaults.GetNodeId();
				}
				
			
			try {
			
				  return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
					
		}
		
		/// <summary>
		/// Calls SendQuery on the transaction.
		/// </summary>
		public void Delete() {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.SendQuery();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// Passes id to SendGet.
		/// </summary>
		public void Get(string id) {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.SendGet(id);
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// Looks the value up with FindCustomFieldValue and returns it unchanged.
		/// </summary>
		public String GetCustomField(string fieldName) {
			
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
			
				  return obj.FindCustomFieldValue(fieldName);
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
					
		}
		
		/// <summary>
		/// Hands XMLData to ProcessResponse, which is a different transaction method from the
		/// ProcessResponseXml that the QBResponseAggregate setter uses.
		/// </summary>
		public void ImportQBXML(string XMLData) {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.ProcessResponse(XMLData);
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		public void OpenQBConnection() {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.OpenConnection();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// Calls ResetResponse on the transaction.
		/// </summary>
		public void Reset() {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.ResetResponse();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		public void SetCustomField(string fieldName, string fieldValue) {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.SetCustomField(fieldName, fieldValue);
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
		
		/// <summary>
		/// Sends the current fields as a modify request through SendMod.
		/// </summary>
		public void Update() {
				
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(51, typeof(Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				  obj.SendMod();
			}
			catch (NativeException e) {
			  throw new ZenviRioBillpaymentException(e);
			}
  		}
        #endregion

	}

}

namespace nsoftware.ZenviRio {
	#region Event Arg Classes
	
    /// <summary>
    /// Base for every event-args type here. Charset starts as "" and each Fire method sets it from
    /// the transaction.
    /// </summary>
    public class BillpaymentEventArgs : EventArgs {
		protected string charset = "";
		
		public virtual string Charset {
			get {return charset;}
			// Rejects null with an ArgumentException, so Charset never holds null.
			set {if (value == null) throw (new ArgumentException()); this.charset = value;}
		}
	}	
	public class BillpaymentErrorEventArgs : BillpaymentEventArgs {
		/// <summary>
		/// Internal fields are filled by the Fire methods before the handler runs. Handlers see
		/// them only through the read-only properties.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		
		/// <summary>
		/// The error code received by the component.
		/// </summary>
		public int ErrorCode { 
			get { return _ErrorCode; }
		}
		
		/// <summary>
		/// The error description received by the component.
		/// </summary>
		public string Description { 
			get { return _Description; }
		}
		
	}
	public class BillpaymentSSLServerAuthenticationEventArgs : BillpaymentEventArgs {
		/// <summary>
		/// The raw certificate bytes exactly as the Fire method passed them in. CertEncodedB
		/// returns this same array reference.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;

		
		/// <summary>
		/// The certificate (PEM/Base64 encoded).
		/// </summary>
		public string CertEncoded { 
			// Null bytes give "". Otherwise the bytes are decoded with Encoding.Default and not
			// with Charset, so the result depends on the runtime's default encoding.
			get { return (_CertEncodedB == null) ? "" : Encoding.Default.GetString(_CertEncodedB); }
		}
		
		/// <summary>
		/// The certificate (PEM/Base64 encoded).
		/// </summary>
		public byte[] CertEncodedB { 
			get { return _CertEncodedB; }
		}
		
		/// <summary>
		/// The certificate subject.
		/// </summary>
		public string CertSubject { 
			get { return _CertSubject; }
		}
		
		/// <summary>
		/// The certificate issuer.
		/// </summary>
		public string CertIssuer { 
			get { return _CertIssuer; }
		}
		
		/// <summary>
		/// The status of this certificate.
		/// </summary>
		public string Status { 
			get { return _Status; }
		}
		
		/// <summary>
		/// The only writable member of these event-args classes. FireSSLServerAuthentication copies
		/// its final value back into the caller's accept array.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		
	}
	public class BillpaymentSSLStatusEventArgs : BillpaymentEventArgs {
		internal string _Message;

		
		/// <summary>
		/// Message from the secure socket layer (SSL) subsystem.
		/// </summary>
		public string Message { 
			get { return _Message; }
		}
		
	}
	public class BillpaymentStatusEventArgs : BillpaymentEventArgs {
		/// <summary>
		/// Set from the message string passed to FireStatus.
		/// </summary>
		internal string _Message;

		
		/// <summary>
		/// This parameter is intented to inform the user of the connection status.
		/// </summary>
		public string Message { 
			get { return _Message; }
		}
		
	}
	public class BillpaymentWarningEventArgs : BillpaymentEventArgs {
		/// <summary>
		/// Filled from the code and description passed to FireWarning.
		/// </summary>
		internal int _Code;
		internal string _Description;

		
		/// <summary>
		/// The warning code received by the component.
		/// </summary>
		public int Code { 
			get { return _Code; }
		}
		
		/// <summary>
		/// A description of the Warning.
		/// </summary>
		public string Description { 
			get { return _Description; }
		}
		
	}
	#endregion
}
