/*
 * Exposes a sales-receipt transaction as a component whose properties and action methods forward
 * to one private SalesReceipt object. Failures from that object arrive as NativeException and are
 * rethrown as ZenviRioSalesreceiptException, or as ZenviRioException for LineItems. The
 * constructor pushes empty or false defaults into most editable fields and then settles licensing.
 * Licensing sets the rtk_pass flag, and if it is still false, each action method from Add through
 * Update runs a runtime-license check before its real work. The public Fire methods raise the
 * matching events, either inline or marshalled through the InvokeThrough control, and route
 * handler exceptions to OnError and obj.ReportError.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	///   The Salesreceipt component is used to add, update, delete and retrieve sales receipts in QuickBooks.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(nsoftware.ZenviRio.SalesreceiptExtraValues))]
	public class Salesreceipt : System.ComponentModel.Component, TelriRaComponent8, IDataReceiver, IClientManager {
		/// <summary>
		/// Static, so every instance shares one lock key. It is handed to
		/// LicenseManager.LockContext and UnlockContext, and while the context is locked, only a
		/// caller presenting this same object can unlock it.
		/// </summary>
		static private object licenseManagerLock = new Object();
		/// <summary>
		/// The wrapped transaction object. Every property and action method forwards to it, and at
		/// construction it receives this component and syncObj.
		/// </summary>
		private SalesReceipt obj;
		/// <summary>
		/// Monitor object created once per instance and handed to obj. Each Fire method locks it
		/// while waiting for a marshalled handler. Assigning the SyncRoot property does not replace
		/// this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It is null until it is passed to the constructor, assigned through
		/// RuntimeLicense, or generated by that property's getter.
		/// </summary>
		private string rtk;

		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch. It stays
		/// null in the other branches and is released in MyDispose.
		/// </summary>
		private License lob;

		/// <summary>
		/// Control used to marshal event handlers onto its own thread. When null, handlers run on
		/// whichever thread calls the Fire method.
		/// </summary>
		private Control invoker;

		#region GetHttpContext

		/// <summary>
		/// Nothing in this class assigns it, so GetHttpContext falls through to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null, so with httpCtx unset the constructor's HTTP-context branch sees no
		/// context.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception while resolving the context is swallowed and reported as null. The
		/// constructor then moves on to its plain Validate branch.
		/// </summary>
		static private object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null; // http context not supported
			}
		}

		#endregion
		#region Constructors and Destructors

		/// <summary>
		/// Chains to the two-argument constructor with no container and no key, so licensing goes
		/// through LicenseManager unless no license is required.
		/// </summary>
		public Salesreceipt()
			: this((IContainer) null, (string) null) {
		}

		/// <summary>
		/// A non-null key sends licensing down the explicit CheckRuntimeLicense branch instead of
		/// LicenseManager validation.
		/// </summary>
		public Salesreceipt(string rtk) : this((IContainer) null, rtk) {
		}

		/// <summary>
		/// Registers the component in the given container but supplies no runtime key.
		/// </summary>
		public Salesreceipt(IContainer container) : this(container, (string) null) {
		}

		/// <summary>
		/// Set once a license check passes, or at once when none is required. A CheckRuntimeLicense
		/// that throws leaves it false, so the next action method checks again.
		/// </summary>
		private bool rtk_pass = false;

		public Salesreceipt(IContainer container, string rtk) {
			// Adding to the container lets the container's disposal reach this component's
			// Dispose.
			if (container != null)
				container.Add(this);
			// Only NativeException is caught. If a setter throws, the remaining defaults are
			// skipped. If the SalesReceipt constructor itself throws, obj stays null and later
			// member access fails.
			try {
				syncObj = new object();
				obj = new SalesReceipt(this, syncObj);
				// Defaults are written into obj explicitly for the address, check, customer,
				// account, date, flag, memo, payment, connection, shipping and tax fields before
				// any caller touches them.
				obj.SetBillingAddress("");
				obj.SetCheckNumber("");
				((SalesDocument) obj).SetCustomerId("");
				obj.SetCustomerMessageId("");
				obj.SetCustomerMessageName("");
				obj.SetCustomerName("");
				obj.SetDepositToAccountId("");
				obj.SetDepositToAccountName("");
				obj.SetDueDate("");
				obj.SetIsPending(false);
				obj.SetIsToBePrinted(false);
				obj.SetMemo("");
				obj.SetPaymentMethodId("");
				obj.SetPaymentMethodName("");
				obj.SetConnectionString("");
				// The mode is stored as a plain integer. QBRequestMode casts between this integer
				// and SalesreceiptQBRequestModes.
				obj.SetRequestMode(0);
				((SalesDocument) obj).SetRefNumber("");
				obj.SetSalesRepId("");
				obj.SetSalesRepName("");
				obj.SetShipDate("");
				obj.SetShipMethodId("");
				obj.SetShipMethodName("");
				obj.SetShippingAddress("");
				obj.SetTaxItemId("");
				obj.SetTaxItemName("");
				obj.SetTransactionDate("");
			} catch (NativeException e) {}
			// Licensing is decided in priority order. First comes "no license required", then an
			// explicit key, then runtime validation under an HTTP context, and finally plain
			// LicenseManager validation.
			if (!ISessionCommands.IsLicenseRequired()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				// Kept so the RuntimeLicense getter returns this key instead of generating one.
				this.rtk = rtk;
				// If this check throws, the exception leaves the constructor and the component is
				// never returned.
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type stops other threads that take the same lock
				// from interleaving their own swap of the process-wide CurrentContext.
				lock (typeof(LicenseManager)) {
					// The current context is saved so the finally block can put it back.
					LicenseContext license = LicenseManager.CurrentContext;
					try {
						// A fresh RuntimeLicenseContext is installed and then locked with
						// licenseManagerLock before validating against it.
						LicenseManager.CurrentContext =
							new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// Exceptions from this validation are swallowed and its License is
						// discarded, so lob stays null in this branch.
						LicenseManager.Validate(typeof (Salesreceipt), this);
					} catch (Exception ex) {
					} finally {
						// Unlocking must come before the restore, because assigning
						// LicenseManager.CurrentContext while the context is locked throws
						// InvalidOperationException.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = license;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// which aborts construction. A returned license is kept so MyDispose can release
				// it.
				lob = LicenseManager.Validate(typeof (Salesreceipt), this);
			}
		}

		/// <summary>
		/// Releases the license and then the wrapped object. lob is nulled so a second call skips
		/// it, but obj is not nulled and is disposed again on a repeat call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("SalesReceipt")]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty. Otherwise it asks LicenseKeyGenerator
			// for one and caches the result in rtk.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				// Any exception during generation is swallowed, leaving rtk as it was.
				try {
					int result = 0;
					rtk = LicenseKeyGenerator.GenerateRuntimeKey(42, typeof(Salesreceipt), ref result);
				} catch (Exception ex) {}
				// A null key is returned as "", so this getter never returns null.
				return (rtk == null) ? "" : rtk;
			}
			set {
				// Null or empty values are ignored and the current key is kept.
				if (value != null && value.Length > 0)
					rtk = value;
				// "-" clears the key. It first passes the length test and is stored, then this
				// line replaces it with null, so the next get generates a key again.
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// MyDispose runs whether disposing is true or false. base.Dispose sits in finally so it
		/// still runs if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region "Properties"

		[DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.example")]
		[Editor(typeof (AboutSalesreceiptTypeEditor), typeof (UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter always returns this fixed text.
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			// Assignments are accepted and ignored.
			set {}
		}

		#endregion

		#region "Events"

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		/// <summary>
		///   Shows the progress of the QuickBooks connection.
		/// </summary>
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;

		/// <summary>
		///   Fired when a warning occurs.
		/// </summary>
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;

		/// <summary>
		/// When the control's InvokeRequired is true on the firing thread, each Fire method
		/// marshals its event through that control and blocks until the handler has finished.
		/// </summary>
		[DefaultValue((string) null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both directions delegate to obj. The setter does not change the syncObj field that
			// the Fire methods lock.
			get { return obj.GetSyncRoot(); }
			set { ((ISessionCommands) obj).SetSyncRoot(value); }
		}

		/// <summary>
		/// Raises OnError with the given code and description, and does nothing when there is no
		/// subscriber.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			SalesreceiptErrorEventArgs e;
			System.IAsyncResult ar;
			NativeException webex;
			if (OnError != null) {
				e = new SalesreceiptErrorEventArgs();
				// Every Fire method copies obj's current Charset into the event args before any
				// handler sees them.
				e.Charset = ((ISessionCommands) obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Marshalling happens only when a control is set and the current thread does
					// not own it. Otherwise the handler runs inline on the calling thread.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							// The lock on syncObj is held across the post and the wait. Between
							// completion checks the thread calls SyncUtility.Wait on syncObj.
							ar = invoker.BeginInvoke(OnError, new object[] {this, e});
							while (!ar.IsCompleted) {
								SyncUtility.Wait(syncObj, 10);
							}
							// EndInvoke rethrows any exception the handler threw on the control's
							// thread, so it reaches the catch below just like an inline failure.
							invoker.EndInvoke(ar);
						}
					} else
						OnError(this, e);
				} catch (Exception ex) {
					// A handler failure is wrapped with code -1 and a prefixed message. FireError
					// does not raise OnError again; it only passes the wrapped error to
					// obj.ReportError.
					webex = new NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(webex);
				}
			}
		}

		#endregion

		#region XXX Event firing methods XXX

		/// <summary>
		/// accept is a one-element in/out flag: accept[0] seeds the Accept value handlers see and
		/// then receives their final choice. Only element 0 is read, so an empty array throws
		/// IndexOutOfRangeException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status,
			bool[] accept) {
			SalesreceiptSSLServerAuthenticationEventArgs e;
			System.IAsyncResult ar;
			NativeException webex;
			if (OnSSLServerAuthentication != null) {
				e = new SalesreceiptSSLServerAuthenticationEventArgs();
				e.Charset = ((ISessionCommands) obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
							while (!ar.IsCompleted) {
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					webex = new NativeException(ex, -1, "External application error: " + ex.Message);
					// The failure is raised to OnError subscribers directly on this thread, not
					// through InvokeThrough, and then reported to obj.ReportError. The other Fire
					// methods follow the same path.
					if (OnError != null) {
						SalesreceiptErrorEventArgs errorArgs = new SalesreceiptErrorEventArgs();
						errorArgs._ErrorCode = webex.GetErrorCode();
						errorArgs._Description = webex.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(webex);
				}
				// Copied back after the try/catch, so a change to Accept stands even if the
				// handler threw afterwards. For example, accept[0] false and a handler that sets
				// Accept to true leave accept[0] true.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			SalesreceiptSSLStatusEventArgs e;
			System.IAsyncResult ar;
			NativeException webex;
			if (OnSSLStatus != null) {
				e = new SalesreceiptSSLStatusEventArgs();
				e.Charset = ((ISessionCommands) obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
							while (!ar.IsCompleted) {
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnSSLStatus(this, e);
				} catch (Exception ex) {
					webex = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						SalesreceiptErrorEventArgs errorArgs = new SalesreceiptErrorEventArgs();
						errorArgs._ErrorCode = webex.GetErrorCode();
						errorArgs._Description = webex.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(webex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			SalesreceiptStatusEventArgs e;
			System.IAsyncResult ar;
			NativeException webex;
			if (OnStatus != null) {
				e = new SalesreceiptStatusEventArgs();
				e.Charset = ((ISessionCommands) obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							ar = invoker.BeginInvoke(OnStatus, new object[] {this, e});
							while (!ar.IsCompleted) {
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnStatus(this, e);
				} catch (Exception ex) {
					webex = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						SalesreceiptErrorEventArgs errorArgs = new SalesreceiptErrorEventArgs();
						errorArgs._ErrorCode = webex.GetErrorCode();
						errorArgs._Description = webex.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(webex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			SalesreceiptWarningEventArgs e;
			System.IAsyncResult ar;
			NativeException webex;
			if (OnWarning != null) {
				e = new SalesreceiptWarningEventArgs();
				e.Charset = ((ISessionCommands) obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							ar = invoker.BeginInvoke(OnWarning, new object[] {this, e});
							while (!ar.IsCompleted) {
								SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnWarning(this, e);
				} catch (Exception ex) {
					webex = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						SalesreceiptErrorEventArgs errorArgs = new SalesreceiptErrorEventArgs();
						errorArgs._ErrorCode = webex.GetErrorCode();
						errorArgs._Description = webex.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(webex);
				}
			}
		}

		#endregion

		#region Public Properties

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SalesReceipt")]
		[Description("Collection of line items.")]
		public SalesReceiptItemList LineItems {
			get {
				try {
					// Each read builds a new SalesReceiptItemList over obj.GetLineItems(). Unlike
					// the other properties, a failure here surfaces as ZenviRioException rather than
					// ZenviRioSalesreceiptException.
					return new SalesReceiptItemList(obj.GetLineItems(), false);
				} catch(NativeException _ex) {
					throw new ZenviRioException(_ex);
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Address to bill to.")]
		[DefaultValue("")]
		public string BillingAddress {
			// Like every property below, this rethrows a NativeException from the underlying
			// object as ZenviRioSalesreceiptException. No other exception type is translated.
			get {
				try {
					return obj.GetBillingAddress();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetBillingAddress(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Check number (if payment was made by check).")]
		[DefaultValue("")]
		public string CheckNumber {
			get {
				try {
					return obj.GetCheckNumber();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetCheckNumber(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("A reference to the customer or customer job.")]
		[DefaultValue("")]
		public string CustomerId {
			get {
				try {
					// Reads through the SalesDocument view of obj, and the setter below does the
					// same.
					return ((SalesDocument) obj).GetCustomerId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					((SalesDocument) obj).SetCustomerId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to message to appear to customer.")]
		[DefaultValue("")]
		public string CustomerMessageId {
			get {
				try {
					return obj.GetCustomerMessageId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetCustomerMessageId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to message to appear to customer.")]
		[DefaultValue("")]
		public string CustomerMessageName {
			get {
				try {
					return obj.GetCustomerMessageName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetCustomerMessageName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("A reference to the customer or customer job.")]
		[DefaultValue("")]
		public string CustomerName {
			get {
				try {
					return obj.GetCustomerName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetCustomerName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to account where money will be deposited.")]
		[DefaultValue("")]
		public string DepositToAccountId {
			get {
				try {
					return obj.GetDepositToAccountId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetDepositToAccountId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to account where money will be deposited.")]
		[DefaultValue("")]
		public string DepositToAccountName {
			get {
				try {
					return obj.GetDepositToAccountName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetDepositToAccountName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Date when payment is due.")]
		[DefaultValue("")]
		public string DueDate {
			get {
				try {
					// The getter reads through the SalesDocument view, while the setter calls obj
					// directly. Memo, ShipMethodName and TaxItemId are split the same way.
					return ((SalesDocument) obj).GetDueDate();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetDueDate(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("If true, this transaction has not been completed.")]
		[DefaultValue(false)]
		public bool IsPending {
			get {
				try {
					return obj.GetIsPending();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetIsPending(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Whether this transaction is to be printed.")]
		[DefaultValue(false)]
		public bool IsToBePrinted {
			get {
				try {
					return obj.GetIsToBePrinted();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetIsToBePrinted(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Memo to appear on internal reports only.")]
		[DefaultValue("")]
		public string Memo {
			get {
				try {
					return ((SalesDocument) obj).GetMemo();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetMemo(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to method of payment.")]
		[DefaultValue("")]
		public string PaymentMethodId {
			get {
				try {
					return obj.GetPaymentMethodId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetPaymentMethodId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to method of payment.")]
		[DefaultValue("")]
		public string PaymentMethodName {
			get {
				try {
					return obj.GetPaymentMethodName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetPaymentMethodName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[DefaultValue("")]
		public string QBConnectionString {
			get {
				try {
					// The getter reads through the AccountingConnection view, while the setter
					// calls obj directly.
					return ((AccountingConnection) obj).GetConnectionString();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetConnectionString(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SalesReceipt")]
		[Description("The request aggregate.")]
		[DefaultValue("")]
		public string QBRequestAggregate {
			get {
				try {
					// Reading calls GetRequestXml2 through QbRequestBase, while writing calls
					// SetRequestXml. Get and set therefore go through different methods of obj.
					return ((QbRequestBase) obj).GetRequestXml2();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetRequestXml(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SalesReceipt")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DefaultValue("")]
		public string QBRequestId {
			get {
				try {
					// Maps to obj's message-set id, read through the AccountingConnection view.
					return ((AccountingConnection) obj).GetMessageSetId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetMessageSetId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Defines whether the request is made online or stored offline.")]
		[DefaultValue(SalesreceiptQBRequestModes.rmOnline)]
		public SalesreceiptQBRequestModes QBRequestMode {
			get {
				try {
					// The integer from obj is cast without a range check. A value with no named
					// member comes back as an unnamed enum value rather than throwing.
					return (SalesreceiptQBRequestModes) ((QbRequestBase) obj).GetRequestMode();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					// The enum is stored in obj as its underlying integer.
					obj.SetRequestMode((int) value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SalesReceipt")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DefaultValue("")]
		public string QBResponseAggregate {
			get {
				try {
					// The getter returns obj's last response text through QbRequestBase.
					return ((QbRequestBase) obj).GetResponseXml();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					// Assigning passes the text to obj.ProcessResponseXml instead of a plain
					// setter. ImportQBXML uses ProcessResponse instead.
					obj.ProcessResponseXml(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SalesReceipt")]
		[Description("The version of QBXML used in the outgoing message.")]
		[DefaultValue("3.0")]
		public string QBXMLVersion {
			get {
				try {
					// The constructor never sets this, so the value comes from obj. The "3.0"
					// DefaultValue only informs the designer.
					return obj.GetQbxmlVersion();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SalesReceipt")]
		[Description("An alphanumerical identifier generated by the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string RefId {
			get {
				try {
					// Read-only. It returns obj's transaction id via GetTxnId.
					return obj.GetTxnId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference number for the transaction.")]
		[DefaultValue("")]
		public string RefNumber {
			get {
				try {
					return obj.GetRefNumber();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			// The setter goes through the SalesDocument view, while the getter above reads obj
			// directly.
			set {
				try {
					((SalesDocument) obj).SetRefNumber(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to (initials of) sales rep.")]
		[DefaultValue("")]
		public string SalesRepId {
			get {
				try {
					return obj.GetSalesRepId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetSalesRepId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to (initials of) sales rep.")]
		[DefaultValue("")]
		public string SalesRepName {
			get {
				try {
					return obj.GetSalesRepName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetSalesRepName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Total amount of sales tax.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SalesTaxTotal {
			get {
				try {
					// Read-only, read through the SalesDocument view. Nothing in this class
					// computes it.
					return ((SalesDocument) obj).GetSalesTaxTotal();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Date of shipping.")]
		[DefaultValue("")]
		public string ShipDate {
			get {
				try {
					return obj.GetShipDate();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetShipDate(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to preferred method of shipping.")]
		[DefaultValue("")]
		public string ShipMethodId {
			get {
				try {
					return obj.GetShipMethodId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetShipMethodId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to preferred method of shipping.")]
		[DefaultValue("")]
		public string ShipMethodName {
			get {
				try {
					return ((SalesDocument) obj).GetShipMethodName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetShipMethodName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Address to ship to.")]
		[DefaultValue("")]
		public string ShippingAddress {
			get {
				try {
					return obj.GetShippingAddress();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetShippingAddress(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Gross subtotal; doesn't count taxes/amount already paid.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string Subtotal {
			get {
				try {
					// Read-only, read through the SalesDocument view.
					return ((SalesDocument) obj).GetSubtotal();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to detailed taxation information.")]
		[DefaultValue("")]
		public string TaxItemId {
			get {
				try {
					return ((SalesDocument) obj).GetTaxItemId();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetTaxItemId(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Reference to detailed taxation information.")]
		[DefaultValue("")]
		public string TaxItemName {
			get {
				try {
					return obj.GetTaxItemName();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetTaxItemName(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Subtotal + SalesTaxTotal.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string TotalAmount {
			get {
				try {
					// Read-only and read straight from obj. No addition of Subtotal and
					// SalesTaxTotal happens in this class.
					return obj.GetTotalAmount();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		[Browsable(true)]
		[Category("SalesReceipt")]
		[Description("Date of transaction.")]
		[DefaultValue("")]
		public string TransactionDate {
			get {
				try {
					return obj.GetTransactionDate();
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
			set {
				try {
					obj.SetTransactionDate(value);
				}
				catch(NativeException _ex) {
					throw (new ZenviRioSalesreceiptException(_ex));
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Each action method starts with this license gate. While rtk_pass is false, it checks the
		/// current rtk, which may be null, and lets a failure propagate unwrapped. After that it
		/// forwards to obj, here SendAdd.
		/// </summary>
		public void Add() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendAdd();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Voids the transaction through the TransactionOperation view of obj.
		/// </summary>
		public void Cancel() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				((TransactionOperation) obj).VoidTransaction();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Returns obj's status text for the given request id.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				return obj.CheckRequestStatus(requestId);
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Closes the connection in obj. OpenQBConnection is its counterpart.
		/// </summary>
		public void CloseQBConnection() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.CloseConnection();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Runs the license gate first, even for queries that obj never sees.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			// Only an exact, case-sensitive "NodeID" is answered from ConfigDefaults. Every other
			// string goes to obj's Config.
			if (configurationString == "NodeID") {
				return ConfigDefaults.GetNodeId();
			}
			try {
				return ((ISessionCommands) obj).Config(configurationString);
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		public void Delete() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendQuery();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Asks obj to fetch the receipt with the given id via SendGet.
		/// </summary>
		public void Get(string id) {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendGet(id);
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Looks up the named custom field's value through obj.FindCustomFieldValue.
		/// </summary>
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				return obj.FindCustomFieldValue(fieldName);
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Hands the text to ProcessResponse through the QbRequestBase view, a different entry
		/// point from the QBResponseAggregate setter.
		/// </summary>
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				((QbRequestBase) obj).ProcessResponse(XMLData);
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		public void OpenQBConnection() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.OpenConnection();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Clears obj's response state through ResetResponse.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.ResetResponse();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Passes the field name and value to obj.SetCustomField.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetCustomField(fieldName, fieldValue);
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		/// <summary>
		/// Sends a modification request through obj.SendMod.
		/// </summary>
		public void Update() {
			if (!rtk_pass) {
				LicenseKeyGenerator.CheckRuntimeLicense(42, typeof(Salesreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendMod();
			} catch(NativeException _ex) {
				throw (new ZenviRioSalesreceiptException(_ex));
			}
		}

		#endregion

		#region Event Handler Delegates

		/// <summary>
		/// Each handler receives this component as sender together with its typed event args.
		/// </summary>
		public delegate void OnErrorHandler(object sender, SalesreceiptErrorEventArgs e);

		public delegate void OnSSLServerAuthenticationHandler(object sender,
			SalesreceiptSSLServerAuthenticationEventArgs e);

		public delegate void OnSSLStatusHandler(object sender, SalesreceiptSSLStatusEventArgs e);

		public delegate void OnStatusHandler(object sender, SalesreceiptStatusEventArgs e);

		public delegate void OnWarningHandler(object sender, SalesreceiptWarningEventArgs e);

		#endregion
	}
}
