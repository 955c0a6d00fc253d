using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	///   Represents an invoice.
	/// </summary>
	/// <remarks>
	///   <para>The Invoice class represents an invoice. It includes the customer's information as well as a list of line items. The Add method submits the transaction to QuickBooks.</para>
	/// </remarks>
    [LicenseProvider(typeof(nsoftware.ZenviRio.InvoiceExtraValues))]
    [DefaultEvent("OnWarning")]
	public class Invoice : System.ComponentModel.Component, TelriRaComponent5, IDataReceiver, IClientManager {
		private App.Transactions.Invoice obj;
		private object syncObj;
		private Control invoker;

        public Invoice() : this(null, null) {
        }
        public Invoice(string rtk) : this(null, rtk) {
        }
        public Invoice(IContainer container) : this(container, null) {
        }

		private bool rtk_pass = false;

        static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        private static object GetHttpContextBase() {
            return null;
        }

        private static object GetHttpContext() {
            // An exception while reading the context is treated as no context, so the constructor
            // moves on to the next license branch.
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        public Invoice(IContainer container, string rtk) {
            // The component joins the container before anything else, so the container's disposal
            // reaches it even if a later step in the constructor throws.
            if (container != null) container.Add(this);

            try {
                // syncObj must exist before obj is built, because the inner object receives it.
                // The Fire methods also lock on this object while they wait for the UI thread.
                syncObj = new object();
                obj = new App.Transactions.Invoice(this, syncObj);
                // Each call below takes an empty or default value. A NativeException from building
                // obj or from any of these calls skips the remaining calls and is ignored. Any
                // other exception type propagates out of the constructor.
                obj.SetARAccountId("");
                ((CustomerSalesDocument)obj).SetARAccountName("");
                obj.SetBillingAddress("");
                obj.SetCustomerId("");
                obj.SetCustomerMessageId("");
                obj.SetCustomerMessageName("");
                obj.SetCustomerName("");
                obj.SetDueDate("");
                obj.SetFinanceCharge(0);
                obj.SetIncludeLinkedTxns(false);
                obj.SetIsPending(false);
                obj.SetIsToBePrinted(false);
                obj.SetLinkToTxnId("");
                obj.SetMemo("");
                obj.SetPONumber("");
                obj.SetConnectionString("");
                obj.SetRequestMode(0);
                obj.SetRefNumber("");
                obj.SetSalesRepId("");
                obj.SetSalesRepName("");
                obj.SetShipDate("");
                ((SalesDocument)obj).SetShipMethodId("");
                ((SalesDocument)obj).SetShipMethodName("");
                ((SalesDocument)obj).SetShippingAddress("");
                ((SalesDocument)obj).SetTaxItemId("");
                ((SalesDocument)obj).SetTaxItemName("");
                obj.SetTemplateName("");
                obj.SetTemplateId("");
                obj.SetTermsId("");
                obj.SetTermsName("");
                ((SalesDocument)obj).SetTransactionDate("");
            } catch (NativeException) {} // ignore any exceptions at this point

            // The branches are tried in order and only the first match runs. Only the first two
            // set rtk_pass; after the other two, each method runs ValidateKey on its first call.
            if (ISessionCommands.IsLicensed()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                // rtk is stored before ValidateKey runs, so it is kept even if validation throws.
                // rtk_pass is set only once ValidateKey returns.
                LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk);
                rtk_pass = true;
            } else if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
                // LicenseManager.CurrentContext is process-wide. Locking on typeof(LicenseManager)
                // stops instances of this class built on different threads from interleaving their
                // swap and restore of it.
                lock (typeof(LicenseManager)) {
                    LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
                    try {
                        // The RuntimeLicenseContext is in place only for the Validate call below.
                        // The saved context is put back in the finally block whether or not
                        // validation succeeds.
                        LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        // LockContext stops other code from replacing CurrentContext until
                        // UnlockContext is called with this same object.
                        LicenseManager.LockContext(licenseManagerLock);
                        // Validate failures are swallowed here, and the returned License is not
                        // kept in lob. rtk_pass stays false, so the first licensed method call
                        // runs the ValidateKey check instead.
                        LicenseManager.Validate(typeof(Invoice), this);
                    }
                    catch (Exception) {
                        //ignore this exception
                    }
                    finally {
                       // UnlockContext must run before the saved context is restored. The
                       // CurrentContext setter throws while the context is locked, so swapping
                       // these two lines would leave the runtime context installed for the whole
                       // process.
                       LicenseManager.UnlockContext(licenseManagerLock);
                       LicenseManager.CurrentContext = savedLicenseContext;
                    }
                }
            } else {
                // LicenseManager.Validate throws LicenseException when no valid license is found,
                // which fails the constructor. The returned License is kept in lob so that
                // MyDispose can dispose it.
                lob = LicenseManager.Validate(typeof(Invoice), this);
            }
		}

		private void MyDispose()
		{
			// lob is set to null after disposal, so a second Dispose call does not dispose the
			// license again.
			if(lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if(obj != null)
                obj.Dispose();
		}

        private string rtk;
        private System.ComponentModel.License lob;
        [Category("Invoice")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        public string RuntimeLicense {
            get {
                // An explicitly set key always wins. Otherwise the generated key is cached in rtk,
                // so it is generated once and is then also used by the ValidateKey checks in the
                // methods.
                if (rtk != null && rtk.Length > 0) return rtk; // if it was explicitly set then just return it
                try {
                    int pk = 0;
                    rtk = LicenseKeyGenerator.GetRuntimeKey(38, typeof(Invoice), ref pk);
                } catch (Exception) { }
                return (rtk == null ? "" : rtk);
            }
            set {
                // Null and "" are ignored, so a set key cannot be cleared with an empty string;
                // "-" clears it instead. For example, after RuntimeLicense = "-", rtk is null and
                // the next read generates a key again.
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

		/// <summary>
		/// base.Dispose runs in finally, so the component is still removed from its container and
		/// Disposed is still raised even if releasing the license or the inner object throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com")]
        [Editor(typeof(AboutInvoiceTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyNameAttribute(true)]
		public string About
		{
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			// The value is discarded, so the designer can assign this property without effect. The
			// getter always returns the fixed build string.
			set { }
		}

		/// <summary>
		///   Fired when info about errors during data delivery is available.
		/// </summary>
		/// <remarks>
		///   <para>The OnError event is fired in case of exceptions while processing asynchronous data transfers.</para>
		/// </remarks>
        public delegate void OnErrorHandler (object sender, InvoiceErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            // Synchronized on an instance method locks on this instance, so concurrent subscribe
            // and unsubscribe calls on one component are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { btn += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { btn -= value; }
        }
        private OnErrorHandler btn;

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired to inform the component of the  server's certificate and to allow the client to inform the component whether further processing should be allowed.</para>
		///   <para>The certificate that was received is passed to the component in parameter <c>CertEncoded</c> in binary <c>DER</c> encoding.</para>
		///   <para><c>CertSubject</c> is a list of comma-separated pairs of certificate subject attributes of the subject of the certificate. Similarly, <c>CertIssuer</c> is a list of issuer attributes of the issuer of the certificate.</para>
		///   <para><c>Status</c> contains information regarding certificate validation by client libraries and the receiving application. Setting the <c>Accept</c> parameter to false will result in the connection failure.</para>
		/// </remarks>
        public delegate void OnSSLServerAuthenticationHandler (object sender, InvoiceSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { bto += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { bto -= value; }
        }
        private OnSSLServerAuthenticationHandler bto;

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>
		///   <para>This event is fired to indicate changes in the secure connection.</para>
		///   <para>During the process of establishing a secure connection the SSLStatus event will fire to indicate the current status of the connection.</para>
		///   <para>Monitoring this information is entirely optional.</para>
		/// </remarks>
        public delegate void OnSSLStatusHandler (object sender, InvoiceSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { btp += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { btp -= value; }
        }
        private OnSSLStatusHandler btp;

		/// <summary>
		///   Fired to indicate the connection status.
		/// </summary>
        public delegate void OnStatusHandler (object sender, InvoiceStatusEventArgs e);
		[Description("Shows the progress of the QuickBooks connection.")]
        public event OnStatusHandler OnStatus {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { btq += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { btq -= value; }
        }
        private OnStatusHandler btq;

		/// <summary>
		///   Fired when a warning occurs.
		/// </summary>
		/// <remarks>
		///   <para>The OnWarning event is fired to provide warnings, which are non-fatal errors.</para>
		/// </remarks>
        public delegate void OnWarningHandler (object sender, InvoiceWarningEventArgs e);
		[Description("Fired when a warning occurs.")]
        public event OnWarningHandler OnWarning {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { btr += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { btr -= value; }
        }
        private OnWarningHandler btr;


		/// <summary>
		///   Causes events that are fired from non-GUI threads to be passed through invoker.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public Control InvokeThrough {
            get {
                return invoker;
            }
            // The value is read on every Fire call, so a change takes effect for the next event.
            // Null, or a control already on the raising thread, makes handlers run directly on the
            // raising thread.
            set {
                invoker = value;
            }
        }

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///   <para>Use this property to synchronize access to this component. <see cref="nsoftware.ZenviRio.Invoice.SyncRoot">SyncRoot</see> provides a way to protect this component.</para>
		/// </remarks>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// Both get and set are handled by the inner object; this class keeps no copy of the
			// value.
			get { return obj.GetSyncRoot(); }
			set { ((ISessionCommands)obj).SetSyncRoot(value); }
		}

		///   <summary>Fires the OnError event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Handlers run on the calling thread unless InvokeThrough is a control whose
			// InvokeRequired is true. In that case the call is marshalled to that control's thread
			// and this thread waits for it to finish.
			if(btn!= null) {
				InvoiceErrorEventArgs e = new InvoiceErrorEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						IAsyncResult ar;
						lock(syncObj) {
							ar = (IAsyncResult)invoker.BeginInvoke(btn, new Object[] {this, e});
							// IsCompleted is polled with a 10 ms wait, so the raising thread
							// returns only after the handler has finished on the control's thread.
							// Any changes the handler makes to e are therefore visible when this
							// method returns.
							while(!ar.IsCompleted)
							{
								SyncUtility.Wait(syncObj, 10);
							}
							// EndInvoke rethrows an exception the handler threw on the control's
							// thread, so that exception reaches the catch below just as a direct
							// call would.
							invoker.EndInvoke(ar);
						}
					}
					else
						btn(this, e);
				} catch (Exception ex) {
					// A handler's exception is not rethrown to the caller. It is wrapped with code
					// -1 and passed to obj.ReportError, and OnError is not raised again from its
					// own failure.
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(err);
				}
			}
		}

		///   <summary>Fires the OnSSLServerAuthentication event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if(bto != null) {
				InvoiceSSLServerAuthenticationEventArgs e = new InvoiceSSLServerAuthenticationEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept works as an in/out flag. Only element 0 is read and written, so the
				// caller must pass an array of at least one element. With no handler attached, it
				// is left unchanged.
				e._Accept = accept[0];
				try {
					if((invoker != null && invoker.InvokeRequired)) {
						IAsyncResult ar;
						lock(syncObj) {
							ar = (IAsyncResult)invoker.BeginInvoke(bto, new Object[] {this, e});
							while(!ar.IsCompleted)
							{
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else
						bto(this, e);
				} catch (Exception ex) {
					// For this event and for the status and warning events, a handler exception is
					// first reported through OnError and then passed to obj.ReportError. That
					// OnError call runs directly on this thread, not through InvokeThrough, and
					// its arguments have no Charset set. If the OnError handler throws,
					// ReportError is skipped and the exception leaves this method.
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (btn != null) {
                        InvoiceErrorEventArgs errArgs = new InvoiceErrorEventArgs();
                        errArgs._ErrorCode = err.GetCode();
                        errArgs._Description = err.GetDescription();
                        btn(this, errArgs);
                    }
					obj.ReportError(err);
				}
                // This runs after the try/catch, so the caller gets the handler's decision even
                // when the handler threw. If the handler threw before changing Accept, the value
                // passed in is returned.
                accept[0] = e._Accept;
			}
		}

		///   <summary>Fires the OnSSLStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if(btp != null) {
				InvoiceSSLStatusEventArgs e = new InvoiceSSLStatusEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						IAsyncResult ar;
						lock(syncObj) {
							ar = (IAsyncResult)invoker.BeginInvoke(btp, new Object[] {this, e});
							while(!ar.IsCompleted)
							{
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else
						btp(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
                    // Same error path as in FireSSLServerAuthentication: OnError first, directly
                    // on this thread, then ReportError.
                    if (btn != null) {
                        InvoiceErrorEventArgs errArgs = new InvoiceErrorEventArgs();
                        errArgs._ErrorCode = err.GetCode();
                        errArgs._Description = err.GetDescription();
                        btn(this, errArgs);
                    }
					obj.ReportError(err);
				}
			}
		}

		///   <summary>Fires the OnStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			if(btq != null) {
				InvoiceStatusEventArgs e = new InvoiceStatusEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						IAsyncResult ar;
						lock(syncObj) {
							ar = (IAsyncResult)invoker.BeginInvoke(btq, new Object[] {this, e});
							while(!ar.IsCompleted)
							{
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else
						btq(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (btn != null) {
                        InvoiceErrorEventArgs errArgs = new InvoiceErrorEventArgs();
                        errArgs._ErrorCode = err.GetCode();
                        errArgs._Description = err.GetDescription();
                        btn(this, errArgs);
                    }
					obj.ReportError(err);
				}
			}
		}

		///   <summary>Fires the OnWarning event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			if(btr != null) {
				InvoiceWarningEventArgs e = new InvoiceWarningEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						IAsyncResult ar;
						lock(syncObj) {
							ar = (IAsyncResult)invoker.BeginInvoke(btr, new Object[] {this, e});
							while(!ar.IsCompleted)
							{
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else
						btr(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (btn != null) {
                        InvoiceErrorEventArgs errArgs = new InvoiceErrorEventArgs();
                        errArgs._ErrorCode = err.GetCode();
                        errArgs._Description = err.GetDescription();
                        btn(this, errArgs);
                    }
					obj.ReportError(err);
				}
			}
		}

		/// <summary>
		/// Collection of line items.
		/// </summary>
        [Browsable(false),
		 Category("Invoice"),
         Description("Collection of line items."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public InvoiceItemList LineItems  { 
			get {
				try {
					// A new wrapper is built on every read, so two reads return different list
					// objects. Failures surface here as ZenviRioException, not as the
					// ZenviRioInvoiceException used by the scalar properties.
					return new InvoiceItemList(obj.GetLineItems(), false);
				} catch (NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// Information used to reference a transaction that is linked to the existing transaction.
		/// </summary>
    	[Browsable(false),   
		 Category("Invoice"),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Description("Information used to reference a transaction that is linked to the existing transaction.")]
		public LinkedTransactionList LinkedTxns  { 
			get {
				try {
					return new LinkedTransactionList(obj.GetLinkedTransactions(), true);
				} catch (NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		/// <summary>
		/// Amount customer has paid on this invoice.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Amount customer has paid on this invoice."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 ReadOnly(true) ]
		public string AppliedAmount  { 
			get { 
				try {
                    // This property is read-only and hidden from designer serialization, so the
                    // designer never writes it. Its value comes only from the inner object.
                    return obj.GetAppliedAmount();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to the Accounts Receivable account where money goes.
		/// </summary>
		/// <remarks>
		///		<para> Accounts must be of type "Accounts Receivable".  This field is usually only necessary if your company has multiple accounts receivable; otherwise, QuickBooks will default to your single accounts receivable account. </para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to the Accounts Receivable account where money goes.")]
		public string ARAccountId  { 
			get { 
				// Like every scalar property here, this forwards to the inner object and wraps
				// only NativeException in ZenviRioInvoiceException. Any other exception type passes
				// through unwrapped.
				try {
                    return obj.GetARAccountId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetARAccountId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to the Accounts Receivable account where money goes.
		/// </summary>
		/// <remarks>
		///		<para> Accounts must be of type "Accounts Receivable".  This field is usually only necessary if your company has multiple accounts receivable; otherwise, QuickBooks will default to your single accounts receivable account. </para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to the Accounts Receivable account where money goes.")]
		public string ARAccountName  { 
			get { 
				try {
                    return obj.GetARAccountName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((CustomerSalesDocument)obj).SetARAccountName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Balance remaining.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Balance remaining."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 ReadOnly(true) ]
		public string BalanceRemaining  { 
			get { 
				try {
                    return obj.GetBalanceRemaining();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}
		/// <summary>
		/// Address to bill to.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Address to bill to.")]
		public string BillingAddress  { 
			get { 
				try {
                    return obj.GetBillingAddress();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetBillingAddress(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// A reference to the customer or customer job.
		/// </summary>
		/// <remarks>
		///      <para>You can specify the customer id or name</para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("A reference to the customer or customer job.")]
		public string CustomerId  { 
			get { 
				try {
                    return obj.GetCustomerId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetCustomerId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to message to appear to customer.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to message to appear to customer.")]
		public string CustomerMessageId  { 
			get { 
				try {
                    return obj.GetCustomerMessageId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetCustomerMessageId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to message to appear to customer.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to message to appear to customer.")]
		public string CustomerMessageName  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetCustomerMessageName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetCustomerMessageName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// A reference to the customer or customer job.
		/// </summary>
		/// <remarks>
		///		<para>
		///       If you are using a customer job, specify the parent customer using the format "ParentCustomerName:SubCustomerName" (for example, "Smiths:SiteWork").
		///       </para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("A reference to the customer or customer job.")]
		public string CustomerName  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetCustomerName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetCustomerName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Date when payment is due.
		/// </summary>
		/// <remarks>
		///      <para>The format of this date is </para>
		/// <para><c>YYYY- MM - DD</c></para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Date when payment is due.")]
		public string DueDate  { 
			get { 
				try {
                    return obj.GetDueDate();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetDueDate(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// If true, this invoice includes a finance charge.
		/// </summary>
		[Browsable(true),
		 DefaultValue(InvoiceFinanceCharges.fcNotSet),
		 Category("Invoice"),
         Description("If true, this invoice includes a finance charge.")]
		public InvoiceFinanceCharges FinanceCharge  { 
			get { 
				try {
                    return (InvoiceFinanceCharges)obj.GetFinanceCharge();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    // The enum is passed as its underlying int. A value outside the defined
                    // members is cast through unchanged.
                    obj.SetFinanceCharge((int)value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Indicates whether to include linked transactions in the response.
		/// </summary>
		[Browsable(true),
		 DefaultValue(false),
		 Category("Invoice"),
         Description("Indicates whether to include linked transactions in the response.")]
		public bool IncludeLinkedTxns  { 
			get { 
				try {
                    return ((TransactionOperation)obj).GetIncludeLinkedTxns();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetIncludeLinkedTxns(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Indicates whether this invoice has been paid.
		/// </summary>
		[Browsable(true),
		 DefaultValue(false),
		 Category("Invoice"),
         Description("Indicates whether this invoice has been paid."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 ReadOnly(true) ]
		public bool IsPaid  { 
			get { 
				try {
                    return obj.GetIsPaid();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// If true, this transaction has not been completed.
		/// </summary>
		[Browsable(true),
		 DefaultValue(false),
		 Category("Invoice"),
         Description("If true, this transaction has not been completed.")]
		public bool IsPending  { 
			get { 
				try {
                    return ((CustomerSalesDocument)obj).GetIsPending();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetIsPending(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Whether this transaction is to be printed.
		/// </summary>
		[Browsable(true),
		 DefaultValue(false),
		 Category("Invoice"),
         Description("Whether this transaction is to be printed.")]
		public bool IsToBePrinted  { 
			get { 
				try {
                    return obj.GetIsToBePrinted();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetIsToBePrinted(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.
		/// </summary>
		/// <remarks>
		///		 <para>Using a LinkToTxnId value only works if the other transaction is marked as pending. Any line items that are explicitly added will be merged with any linked line items.</para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.")]
		public string LinkToTxnId  { 
			get { 
				try {
                    return obj.GetLinkToTxnId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetLinkToTxnId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Memo to appear on internal reports only.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Memo to appear on internal reports only.")]
		public string Memo  { 
			get { 
				try {
                    return obj.GetMemo();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetMemo(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// P.O. number.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("P.O. number.")]
		public string PONumber  { 
			get { 
				try {
                    return ((CustomerSalesDocument)obj).GetPONumber();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetPONumber(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// An aggregate consisting of various QuickBooks connection properties.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("An aggregate consisting of various QuickBooks connection properties.")]
		public string QBConnectionString  { 
			get { 
				try {
                    return ((AccountingConnection)obj).GetConnectionString();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetConnectionString(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// The request aggregate.
		/// </summary>
		/// <remarks>
		///		         <para>This property allows you to assign a complete QBXML request to be sent to the QuickBooks server.</para>
		/// </remarks>
		[Browsable(false),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("The request aggregate."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBRequestAggregate  { 
			get { 
				try {
                    return ((QbRequestBase)obj).GetRequestXml2();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetRequestXml(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// The Id of the next message to be sent to QuickBooks.
		/// </summary>
		[Browsable(false),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("The Id of the next message to be sent to QuickBooks."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBRequestId  { 
			get { 
				try {
                    return ((AccountingConnection)obj).GetMessageSetId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetMessageSetId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Defines whether the request is made online or stored offline.
		/// </summary>
		/// <remarks>
		///		<para>Attempting to make a request in rmOnline mode without a connection to QuickBooks will result in an error.</para>
		/// </remarks>
		[Browsable(true),
		 DefaultValue(InvoiceQBRequestModes.rmOnline),
		 Category("Invoice"),
         Description("Defines whether the request is made online or stored offline.")]
		public InvoiceQBRequestModes QBRequestMode  { 
			get { 
				try {
                    return (InvoiceQBRequestModes)((QbRequestBase)obj).GetRequestMode();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    // The mode is passed as its underlying int, and the getter casts it back the
                    // same way. Going by the property's own remarks, a request in rmOnline mode
                    // fails when there is no connection.
                    obj.SetRequestMode((int)value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// The last QBXML response aggregate received from QuickBooks.
		/// </summary>
		/// <remarks>
		///		<para>This property will be set to an XML string containing the QuickBooks response.</para>
		/// </remarks>
		[Browsable(false),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("The last QBXML response aggregate received from QuickBooks."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBResponseAggregate  { 
			get { 
				try {
                    return ((QbRequestBase)obj).GetResponseXml();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.ProcessResponseXml(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// The version of QBXML used in the outgoing message.
		/// </summary>
    	[Browsable(false),   
		 DefaultValue("3.0"),
		 Category("Invoice"),
         Description("The version of QBXML used in the outgoing message."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBXMLVersion  { 
			// DefaultValue("3.0") only tells the designer which value not to serialize and what a
			// reset restores. The starting value comes from the inner object.
			get { 
				try {
                    return ((AccountingConnection)obj).GetQbxmlVersion();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetQbxmlVersion(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// An alphanumerical identifier generated by the server.
		/// </summary>
    	[Browsable(false),   
		 DefaultValue(""),
		 Category("Invoice"),
         Description("An alphanumerical identifier generated by the server."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 ReadOnly(true) ]
		public string RefId  { 
			get { 
				try {
                    return obj.GetTxnId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference number for the transaction.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference number for the transaction.")]
		public string RefNumber  { 
			get { 
				try {
                    return obj.GetRefNumber();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetRefNumber(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to (initials of) sales rep.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to (initials of) sales rep.")]
		public string SalesRepId  { 
			get { 
				try {
                    return obj.GetSalesRepId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetSalesRepId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to (initials of) sales rep.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to (initials of) sales rep.")]
		public string SalesRepName  { 
			get { 
				try {
                    return obj.GetSalesRepName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetSalesRepName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Total amount of sales tax.
		/// </summary>
    	[Browsable(true),   
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Total amount of sales tax."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 ReadOnly(true) ]
		public string SalesTaxTotal  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetSalesTaxTotal();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Date of shipping.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Date of shipping.")]
		public string ShipDate  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetShipDate();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetShipDate(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to preferred method of shipping.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to preferred method of shipping.")]
		public string ShipMethodId  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetShipMethodId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((SalesDocument)obj).SetShipMethodId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to preferred method of shipping.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to preferred method of shipping.")]
		public string ShipMethodName  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetShipMethodName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((SalesDocument)obj).SetShipMethodName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Address to ship to.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Address to ship to.")]
		public string ShippingAddress  { 
			get { 
				try {
                    return obj.GetShippingAddress();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((SalesDocument)obj).SetShippingAddress(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Gross subtotal; doesn't count taxes/amount already paid.
		/// </summary>
    	[Browsable(true),   
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Gross subtotal; doesn't count taxes/amount already paid."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 ReadOnly(true) ]
		public string Subtotal  { 
			get { 
				try {
                    return obj.GetSubtotal();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to detailed taxation information.
		/// </summary>
    	[Browsable(true),   
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to detailed taxation information.")]
		public string TaxItemId  { 
			get { 
				try {
                    return obj.GetTaxItemId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((SalesDocument)obj).SetTaxItemId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to detailed taxation information.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to detailed taxation information.")]
		public string TaxItemName  { 
			get { 
				try {
                    return obj.GetTaxItemName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((SalesDocument)obj).SetTaxItemName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies how to print Invoice transactions.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Specifies how to print Invoice transactions.")]
		public string TemplateId  { 
			get { 
				try {
                    return obj.GetTemplateId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetTemplateName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies how to print Invoice transactions.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Specifies how to print Invoice transactions.")]
		public string TemplateName  { 
			get { 
				try {
                    return obj.GetTemplateName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetTemplateId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to terms of payment.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to terms of payment.")]
		public string TermsId  { 
			get { 
				try {
                    return obj.GetTermsId();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetTermsId(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Reference to terms of payment.
		/// </summary>
		[Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Reference to terms of payment.")]
		public string TermsName  { 
			get { 
				try {
                    return ((CustomerSalesDocument)obj).GetTermsName();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    obj.SetTermsName(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		/// Date of transaction.
		/// </summary>
        [Browsable(true),
		 DefaultValue(""),
		 Category("Invoice"),
         Description("Date of transaction.")]
		public string TransactionDate  { 
			get { 
				try {
                    return ((SalesDocument)obj).GetTransactionDate();
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
			set { 
				try {
                    ((SalesDocument)obj).SetTransactionDate(value);
				} catch (NativeException ex) {
					throw new ZenviRioInvoiceException(ex);
				}
			}
		}

		/// <summary>
		///   Adds the QuickBooks transaction to QuickBooks.
		/// </summary>
		/// <remarks>
		///   <para>This method adds the transaction to QuickBooks. The transaction will either be stored for later submission or immediately sent to QuickBooks depending on the value specified in the QBRequestMode property.</para>
		/// </remarks>
		public void Add() {
			// The key check runs on the first call only when the constructor left rtk_pass false.
			// rtk is null here if no key was passed and RuntimeLicense was never read. rtk_pass is
			// set only after ValidateKey returns, so a failed check repeats on every call until
			// one passes. The other methods use the same check.
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.SendAdd();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Cancels the pending transaction and releases it locally.
		/// </summary>
		/// <remarks>
		///   <para>If a pending request has not yet been submitted to QuickBooks, this method will cancel the request and free resources which were in use.</para>
		/// </remarks>
		public void Cancel() {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				((TransactionOperation)obj).VoidTransaction();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Checks the status of the current request.
		/// </summary>
		/// <param name="requestId">The id of the request being checked.</param>
		/// <remarks>
		///   <para>This method allows applications to determine the status of a QuickBooks Web Connector request that is being processed asynchronously.</para>
		/// </remarks>
		public string CheckRequestStatus(string requestId) {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				return obj.CheckRequestStatus(requestId);
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Closes the opened connection to QuickBooks.
		/// </summary>
		/// <remarks>
		///   <para>In most applications, this method will not have to be called explicitly. The connection to QuickBooks is automatically established during the first connection that is made and is released when the component is destroyed.</para>
		/// </remarks>
		public void CloseQBConnection() {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.CloseConnection();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Calling this method with "NodeID" as the action will return the NodeID porion of the Config settings in compatible string format.
		/// </summary>
		/// <remarks>
		///   <para>This method was introduced in order to have a valid design time node ID for server use, as well as other slight modifications. It is recommended that it only be used to fetch a valid node ID.</para>
		/// </remarks>
		public string Config(string configurationString) {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			// The exact, case-sensitive string "NodeID" is answered without the inner object. Any
			// other string, including null, goes to the inner Config. The license check above
			// still runs first.
			if(configurationString == "NodeID")
				return ConfigDefaults.GetNodeId();
			else
			try {
				return ((ISessionCommands)obj).Config(configurationString);
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Deletes the transaction with the Id set in the Id property from QuickBooks.
		/// </summary>
		/// <remarks>
		///   <para>Deletion from the QuickBooks file happens immediately.</para>
		/// </remarks>
		public void Delete() {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				((QbRequestBase)obj).SendQuery();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Retrieves an existing QuickBooks transaction.
		/// </summary>
		/// <param name="id">The Id of the QuickBooks transaction to retrieve.</param>
		public void Get(string id) {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.SendGet(id);
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Returns the value of the data extension named by DataExtName.
		/// </summary>
		/// <param name="fieldName">The name of the custom data field.</param>
		/// <remarks>
		///   <para>Data extensions are custom fields that are defined externally to the component. By supporting data extensions, the following component properties will be accessible through DataExtName and DataExtValue.</para>
		/// </remarks>
		public string GetCustomField(string fieldName) {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				return obj.FindCustomFieldValue(fieldName);
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Imports data from a complete QBXML input message.
		/// </summary>
		/// <param name="XMLData">The complete QBXML input message.</param>
		/// <remarks>
		///   <para>This method imports the component properties from a complete QBXML request message.</para>
		/// </remarks>
		public void ImportQBXML(string XMLData)
		{
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
                ((QbRequestBase)obj).ProcessResponse(XMLData);
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Opens a connection to QuickBooks.
		/// </summary>
		/// <remarks>
		///   <para>This method is called automatically when first needed by other methods (for example, AddToQuickBooks), so this method need not be called explicitly. In applications where a connection to QuickBooks should be opened before any requests are made (for instance non interactive servers or services), however, this method should be called during any initial setup.</para>
		/// </remarks>
		public void OpenQBConnection() {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.OpenConnection();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Resets the properties and sets them back to their default values.
		/// </summary>
		/// <remarks>
		///   <para>This method resets all of the fields for this item back to their default values and allows another transaction to be created.</para>
		/// </remarks>
		public void Reset() {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.ResetResponse();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Sets the value of the data extension named by DataExtName.
		/// </summary>
		/// <param name="fieldName">The name of the custom data field.</param>
		/// <param name="fieldValue">The value for the custom data field.</param>
		/// <remarks>
		///   <para>Data extensions are custom fields that are defined externally to the component. By supporting data extensions, the following component properties will be accessible through DataExtName and DataExtValue.</para>
		/// </remarks>
		public void SetCustomField(string fieldName, string fieldValue) {
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.SetCustomField(fieldName, fieldValue);
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

		/// <summary>
		///   Updates an existing QuickBooks transaction.
		/// </summary>
		/// <remarks>
		///   <para>This method updates an existing transaction in QuickBooks. The transaction will either be stored for later submission or immediately sent to QuickBooks depending on the value specified in the <see cref="nsoftware.ZenviRio.Invoice.QBRequestMode">QBRequestMode </see> property.</para>
		/// </remarks>
		public void Update()
		{
			if(!rtk_pass) { LicenseKeyGenerator.ValidateKey(38, typeof(Invoice), rtk); rtk_pass = true; }
			try {
				obj.SendMod();
			} catch (NativeException ex) {
				throw new ZenviRioInvoiceException(ex);
			}
		}

    }
}
