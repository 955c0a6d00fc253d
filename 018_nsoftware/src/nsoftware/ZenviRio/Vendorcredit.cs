using System.Windows.Forms;

using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/**
	 * <summary>A business transaction that is necessary to record certain payables, both individually and in bulk.</summary>
	 * <remarks>
	 * <para>Defines a business transaction that is necessary to record certain payables, both individually and in bulk. This transaction creates a credit for the vendor to be applied to future bills.</para>
	 * </remarks>
	 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
	 */
    [DefaultEvent("OnWarning")]
    [LicenseProvider(typeof(VendorcreditExtraValues))] public class Vendorcredit : System.ComponentModel.Component, TELRIRAComponent, IDataReceiver, IClientManager {
        VendorCredit obj;
        private object syncObj;
	#if !COMPACT_FRAMEWORK
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        private static Object GetHttpContextBase() {
            
            
                    return null;
        }

        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }
    #endif
	
	     /**
	         * <summary>Creates an instance of Vendorcredit.</summary>
	         */
		public Vendorcredit() : this(null, null) {
		}
		
		/**
         * <summary>Creates an instance of Vendorcredit.</summary>
         */
		public Vendorcredit(string rtk) : this(null, rtk) {
		}

		/**
         * <summary>Creates an instance of Vendorcredit.</summary>
         */
		public Vendorcredit(System.ComponentModel.IContainer container) : this(container, null) {
		}
		private string rtk;
		private bool rtk_pass = false;
		/**
         * <summary>Creates an instance of Vendorcredit.</summary>
         */
		public Vendorcredit(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			try {
				syncObj = new object();
				obj = new VendorCredit(this, syncObj);
				obj.SetAPAccountListId("");
				obj.SetAPAccountFullName("");
				((TransactionOperation)obj).SetIncludeLinkedTxns(false);
				obj.SetMemo("");
				obj.SetConnectionString("");
				obj.SetRequestMode(0);
				((ItemExpenseTransaction)obj).SetRefNumber("");
				obj.SetTxnDate("");
				obj.SetVendorListId("");
				obj.SetVendorFullName("");
			}
			catch (NativeException _ex) {
			}

			if (ISessionCommands.IsRuntimeLicensed()) {
				rtk_pass = true;
			}
			else {
				if (!((rtk == null))) {
					this.rtk = rtk;
					LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
					rtk_pass = true;
				}
			else {
    #if !COMPACT_FRAMEWORK
                    if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
    #if !MONO                        
                        lock (typeof(LicenseManager)) {
    #endif
			            LicenseContext ctx = LicenseManager.CurrentContext;
                        try {
                            LicenseManager.CurrentContext = new RuntimeLicenseContext();

                            LicenseManager.LockContext(licenseManagerLock);

                            LicenseManager.Validate(typeof(Vendorcredit), this);
                        } catch (Exception) {
                        } finally {
                            LicenseManager.UnlockContext(licenseManagerLock);

                            LicenseManager.CurrentContext = ctx;
                        }

    #if !MONO                        
                        }
    #endif
                    } else {
    #endif
						lob = LicenseManager.Validate(typeof(Vendorcredit), this);
    #if !COMPACT_FRAMEWORK				
                    }
    #endif
				}
			}
		}

		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("VendorCredit")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				else {
					try {
						int n = 0;
						rtk = LicenseKeyGenerator.GetRuntimeKey(41, typeof(Vendorcredit), ref n);
					}
					catch (Exception) {
					}
					return (rtk == null ? "" : rtk);
				}
			}

			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}

		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

        [ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutVendorcreditTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
 		[DefaultValue(@"QuickBooks Integrator 2016 - www.nsoftware.example")]
		public string About {
			get {
				return @"QuickBooks Integrator 2016 [Build 7240]";
			}
			set{}
		}

		private System.ComponentModel.License lob;

		public delegate void OnErrorHandler(object sender, VendorcreditErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onError = (OnErrorHandler)Delegate.Combine(onError, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onError = (OnErrorHandler)Delegate.Remove(onError, value);
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, VendorcreditSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)Delegate.Combine(onSSLServerAuthentication, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)Delegate.Remove(onSSLServerAuthentication, value);
			}
		}

		public delegate void OnSSLStatusHandler(object sender, VendorcreditSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onSSLStatus = (OnSSLStatusHandler)Delegate.Combine(onSSLStatus, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onSSLStatus = (OnSSLStatusHandler)Delegate.Remove(onSSLStatus, value);
			}
		}

		public delegate void OnStatusHandler(object sender, VendorcreditStatusEventArgs e);
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onStatus = (OnStatusHandler)Delegate.Combine(onStatus, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onStatus = (OnStatusHandler)Delegate.Remove(onStatus, value);
			}
		}

		public delegate void OnWarningHandler(object sender, VendorcreditWarningEventArgs e);
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onWarning = (OnWarningHandler)Delegate.Combine(onWarning, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onWarning = (OnWarningHandler)Delegate.Remove(onWarning, value);
			}
		}

		private OnErrorHandler onError;
		private OnSSLServerAuthenticationHandler onSSLServerAuthentication;
		private OnSSLStatusHandler onSSLStatus;
		private OnStatusHandler onStatus;
		private OnWarningHandler onWarning;

        private System.Windows.Forms.Control invoker;

        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        public System.Windows.Forms.Control InvokeThrough {
            get { return invoker; }
            set { invoker = value;  }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {     
            get { return obj.GetSyncRoot(); }
            set { ((ISessionCommands)obj).SetSyncRoot(value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            VendorcreditErrorEventArgs e = null;
            if (onError != null) {
                e = new VendorcreditErrorEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if(this.invoker != null && this.invoker.InvokeRequired){
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(onError, new object[] { this, e });
                        while (!ar.IsCompleted) {
                            SyncUtility.WaitOn(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                    } else {
                        onError(this, e);
                    }                }
                catch (Exception ex) {
                    NativeException __ex = new NativeException(ex, -1, "External application error: " + ex.Message);
                    obj.ReportError(__ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            VendorcreditSSLServerAuthenticationEventArgs e = null;
            if (onSSLServerAuthentication != null) {
                e = new VendorcreditSSLServerAuthenticationEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];
                try {
                    if(this.invoker != null && this.invoker.InvokeRequired){
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(onSSLServerAuthentication, new object[] { this, e });
                        while (!ar.IsCompleted) {
                            SyncUtility.WaitOn(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                    } else {
                        onSSLServerAuthentication(this, e);
                    }                }
                catch (Exception ex) {
                    NativeException __ex = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (onError != null) {
                        VendorcreditErrorEventArgs _e = new VendorcreditErrorEventArgs();
                        _e._ErrorCode = __ex.GetCode();
                        _e._Description = __ex.GetDescription();
                        onError(this, _e);
                    }
                    obj.ReportError(__ex);
                }
                accept[0] = e._Accept;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            VendorcreditSSLStatusEventArgs e = null;
            if (onSSLStatus != null) {
                e = new VendorcreditSSLStatusEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._Message = message;
                try {
                    if(this.invoker != null && this.invoker.InvokeRequired){
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(onSSLStatus, new object[] { this, e });
                        while (!ar.IsCompleted) {
                            SyncUtility.WaitOn(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                    } else {
                        onSSLStatus(this, e);
                    }                }
                catch (Exception ex) {
                    NativeException __ex = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (onError != null) {
                        VendorcreditErrorEventArgs _e = new VendorcreditErrorEventArgs();
                        _e._ErrorCode = __ex.GetCode();
                        _e._Description = __ex.GetDescription();
                        onError(this, _e);
                    }
                    obj.ReportError(__ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStatus(string message) {
            VendorcreditStatusEventArgs e = null;
            if (onStatus != null) {
                e = new VendorcreditStatusEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._Message = message;
                try {
                    if(this.invoker != null && this.invoker.InvokeRequired){
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(onStatus, new object[] { this, e });
                        while (!ar.IsCompleted) {
                            SyncUtility.WaitOn(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                    } else {
                        onStatus(this, e);
                    }                }
                catch (Exception ex) {
                    NativeException __ex = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (onError != null) {
                        VendorcreditErrorEventArgs _e = new VendorcreditErrorEventArgs();
                        _e._ErrorCode = __ex.GetCode();
                        _e._Description = __ex.GetDescription();
                        onError(this, _e);
                    }
                    obj.ReportError(__ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWarning(int code, string description) {
            VendorcreditWarningEventArgs e = null;
            if (onWarning != null) {
                e = new VendorcreditWarningEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._Code = code;
                e._Description = description;
                try {
                    if(this.invoker != null && this.invoker.InvokeRequired){
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(onWarning, new object[] { this, e });
                        while (!ar.IsCompleted) {
                            SyncUtility.WaitOn(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                    } else {
                        onWarning(this, e);
                    }                }
                catch (Exception ex) {
                    NativeException __ex = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (onError != null) {
                        VendorcreditErrorEventArgs _e = new VendorcreditErrorEventArgs();
                        _e._ErrorCode = __ex.GetCode();
                        _e._Description = __ex.GetDescription();
                        onError(this, _e);
                    }
                    obj.ReportError(__ex);
                }
            }
        }

		/**
		 * <summary>Collection of line items indicating individual expenses.</summary>
		 * <remarks>
		 * <para>Collection of one or more expense lines. In many applications, this collection will have only one item; however, it may have more than one.</para>
		 * </remarks>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
		[Description("Collection of line items indicating individual expenses.")]
		[Category("VendorCredit")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ExpenseLineList Expenses {
			get {
				try {
					return new ExpenseLineList(((ExpenseTransactionBase)obj).GetExpenseLines(), false);
				}
				catch (NativeException _ex) {
					throw new ZenviRioException(_ex);
				}
			}
		}

		/**
		 * <summary>Collection of line items.</summary>
		 * <remarks>
		 * <para>Collection of one or more line item lines. In many applications, this collection will have only one item; however, it may have more than one.</para>
		 * </remarks>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
		[Browsable(false)]
		[Category("VendorCredit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Collection of line items.")]
		public StandardItemList LineItems {
			get {
				try {
					return new StandardItemList(obj.GetLineItems(), false);
				}
				catch (NativeException _ex) {
					throw new ZenviRioException(_ex);
				}
			}
		}

		/**
		 * <summary>Information used to reference a transaction that is linked to the existing transaction.</summary>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
		[Browsable(false)]
		[Category("VendorCredit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Information used to reference a transaction that is linked to the existing transaction.")]
		public LinkedTransactionList LinkedTxns {
			get {
				try {
					return new LinkedTransactionList(obj.GetLinkedTransactions(), true);
				}
				catch (NativeException _ex) {
					throw new ZenviRioException(_ex);
				}
			}
		}

		/**
         * <summary>Amount of transaction.</summary>
         * <remarks>
         * <para>This is the amount of the transaction in the currency of the account.</para>
         * </remarks>
         */
         [ReadOnly(true)]
		[DefaultValue("")]
		[Description("Amount of transaction.")]
		[Category("VendorCredit")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Amount {
			get {
				try {
					return obj.GetAmount();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
		}

        /**
         * <summary>Reference to the Accounts Payable account where money goes.</summary>
         * <remarks>
         * <para>Use this field to indicate an accounts payable account from the Chart of Accounts.</para>
         * </remarks>
         */
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Reference to the Accounts Payable account where money goes.")]
		[Category("VendorCredit")]
		public string APAccountId {
			get {
				try {
					return ((VendorTransaction)obj).GetAPAccountListId();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetAPAccountListId(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

        /**
         * <summary>Reference to the Accounts Payable account.</summary>
         * <remarks>
         * <para>Use this field to indicate an accounts payable account from the Chart of Accounts.</para>
         * </remarks>
         */
		[Browsable(true)]
		[Description("Reference to the Accounts Payable account.")]
		[DefaultValue("")]
		[Category("VendorCredit")]
		public string APAccountName {
			get {
				try {
					return obj.GetAPAccountFullName();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetAPAccountFullName(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
         * <summary>Indicates whether to include linked transactions in the response.</summary>
         * <remarks>
         * <para>Indicates whether to include linked transactions in the response.</para>
         * </remarks>
         */
         [DefaultValue(false)]
		[Description("Indicates whether to include linked transactions in the response.")]
		[Category("VendorCredit")]
		[Browsable(true)]
		public bool IncludeLinkedTxns {
			get {
				try {
					return ((TransactionOperation)obj).GetIncludeLinkedTxns();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					((TransactionOperation)obj).SetIncludeLinkedTxns(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

        /**
         * <summary>Memo to appear on internal reports only.</summary>
         */
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Memo to appear on internal reports only.")]
		[Category("VendorCredit")]
		public string Memo {
			get {
				try {
					return obj.GetMemo();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetMemo(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
		 * <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[DefaultValue("")]
		[Category("VendorCredit")]
		[Browsable(true)]
		public string QBConnectionString {
			get {
				try {
					return ((AccountingConnection)obj).GetConnectionString();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetConnectionString(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
		 * <summary>The request aggregate.</summary>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
		[Description("The request aggregate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("VendorCredit")]
		[Browsable(false)]
		public string QBRequestAggregate {
			get {
				try {
					return obj.GetRequestXml2();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetRequestXml(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
         * <summary>The Id of the next message to be sent to QuickBooks.</summary>
         * <remarks>
         * <para>This property defaults to an empty string.</para>
         * </remarks>
         */
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("VendorCredit")]
		[DefaultValue("")]
		public string QBRequestId {
			get {
				try {
					return ((AccountingConnection)obj).GetMessageSetId();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetMessageSetId(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
         * <summary>Defines whether the request is made online or stored offline.</summary>
         * <remarks>
         * <para>This default value of this property is <b>rmOnline</b>.</para>
         * </remarks>
         */
         [DefaultValue(VendorcreditQBRequestModes.rmOnline)]
		[Description("Defines whether the request is made online or stored offline.")]
		[Category("VendorCredit")]
		[Browsable(true)]
		public VendorcreditQBRequestModes QBRequestMode {
			get {
				try {
					return (VendorcreditQBRequestModes) ((QbRequestBase)obj).GetRequestMode();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetRequestMode((int) value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
		 * <summary>The last QBXML response aggregate received from QuickBooks.</summary>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
		[Category("VendorCredit")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBResponseAggregate {
			get {
				try {
					return obj.GetResponseXml();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.ProcessResponseXml(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}
		/**
         * <summary>The version of QBXML used in the outgoing message.</summary>
         */
         [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("3.0")]
		[Category("VendorCredit")]
		[Description("The version of QBXML used in the outgoing message.")]
		public string QBXMLVersion {
			get {
				try {
					return obj.GetQbxmlVersion();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

        /**
         * <summary>An alphanumerical identifier generated by the server.</summary>
         */
		[ReadOnly(true)]
		[Description("An alphanumerical identifier generated by the server.")]
		[DefaultValue("")]
		[Category("VendorCredit")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RefId {
			get {
				try {
					return obj.GetTxnId();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
		}

		/**
         * <summary>Reference number for the transaction.</summary>
         */
        [DefaultValue("")]
		[Category("VendorCredit")]
		[Browsable(true)]
		[Description("Reference number for the transaction.")]
		public string RefNumber {
			get {
				try {
					return obj.GetRefNumber();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					((ItemExpenseTransaction)obj).SetRefNumber(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

        /**
         * <summary>Date of transaction.</summary>
         * <remarks>
         * <para>This is the date of the transaction in the format YYYY-MM-DD.</para>
         * </remarks>
         */
         [Category("VendorCredit")]
		[DefaultValue("")]
		[Description("Date of transaction.")]
		[Browsable(true)]
		public string TransactionDate {
			get {
				try {
					return obj.GetTxnDate();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetTxnDate(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

        /**
         * <summary>Reference to the vendor for this transaction.</summary>
         * <remarks>
         * <para>This is a reference to the Vendor Id of the existing vendor to use in this transaction.</para>
         * </remarks>
         */
        [Category("VendorCredit")]
		[DefaultValue("")]
		[Description("Reference to the vendor for this transaction.")]
		[Browsable(true)]
		public string VendorId {
			get {
				try {
					return obj.GetVendorListId();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetVendorListId(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}

		/**
		 * <summary>Reference to the vendor for this transaction.</summary>
		 * <remarks>
		 * <para>A Vendor name string identifier associated with this transaction.</para>
		 * </remarks>
		 * <include file="ZenviRio Help Doc.xml" path="help/class[@name='Vendorcredit']/doc/*" />
		 */
        [Description("Reference to the vendor for this transaction.")]
		[Category("VendorCredit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string VendorName {
			get {
				try {
					return obj.GetVendorFullName();
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}
			set {
				try {
					obj.SetVendorFullName(value);
				}
				catch (NativeException _ex) {
					throw new ZenviRioVendorcreditException((_ex));
				}
			}

		}


		/**
         * <summary>Orders the QuickBooks component to add a new object to QuickBooks.</summary>
         * <remarks>
         * <para>This method will throw an exception if an error is returned from QuickBooks.</para>
         * </remarks>
         */
		public void Add() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendAdd();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Cancels the QuickBooks operation.</summary>
         */
		public void Cancel() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				((TransactionOperation)obj).VoidTransaction();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Checks the status of a previous request message to QuickBooks.</summary>
         */
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				return obj.CheckRequestStatus(requestId);
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Closes the QuickBooks connection.</summary>
         */
		public void CloseQBConnection() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.CloseConnection();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Sets or retrieves component configuration settings.</summary>
         */
		public string Config(string configurationString) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			if (("NodeID" == configurationString)) {
				return ConfigDefaults.GetNodeId();
			}
			try {
				return ((ISessionCommands)obj).Config(configurationString);
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Orders the QuickBooks component to delete a previously added object from QuickBooks.</summary>
         * <remarks>
         * <para>This method will throw an exception if an error is returned from QuickBooks.</para>
         * </remarks>
         */
		public void Delete() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				((QbRequestBase)obj).SendQuery();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Orders the QuickBooks component to populate an object from QuickBooks.</summary>
         * <remarks>
         * <para>This method will throw an exception if an error is returned from QuickBooks.</para>
         * </remarks>
         */
		public void Get(string id) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendGet(id);
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Retrieve the value of a custom field.</summary>
         * <remarks>
         * <para>Returns the value of a custom field.</para>
         * </remarks>
         */
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				return obj.FindCustomFieldValue(fieldName);
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Imports the data of a QuickBooks XML message aggregate into the component.</summary>
         * <remarks>
         * <para>This method will throw an exception if an error is found in the aggregate.</para>
         * </remarks>
         */
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessResponse(XMLData);
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Opens the QuickBooks connection.</summary>
         */
		public void OpenQBConnection() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.OpenConnection();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Clears the current contents of the component.</summary>
         */
		public void Reset() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.ResetResponse();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Set the value of a custom field.</summary>
         * <remarks>
         * <para>Set the value of a custom field.</para>
         * </remarks>
         */
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetCustomField(fieldName, fieldValue);
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}

        /**
         * <summary>Orders the QuickBooks component to update an existing object in QuickBooks.</summary>
         * <remarks>
         * <para>This method will throw an exception if an error is returned from QuickBooks.</para>
         * </remarks>
         */
		public void Update() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(41, typeof(Vendorcredit), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendMod();
			}
			catch (NativeException _ex) {
				throw new ZenviRioVendorcreditException((_ex));
			}
		}


	}
}
