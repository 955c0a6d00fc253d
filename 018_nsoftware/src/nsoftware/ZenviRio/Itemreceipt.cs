/*
 * Exposes an item-receipt transaction as a component that can sit on a designer surface. Each
 * property and operation forwards to the ItemReceiptTxn held in obj, and a NativeException raised
 * there is rethrown as a ZenviRio exception type. obj is built with this component and the shared
 * syncObj. The public Fire methods build event args and raise the matching event, either directly
 * or marshalled through the InvokeThrough control; an exception thrown by a handler is handed to
 * obj.ReportError. The constructor seeds obj with empty values and runs license validation, and
 * rtk_pass records whether a key check has passed so that each operation method can run the check
 * on its first call.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// OnWarning is the default event, so double-clicking the component in the designer wires up a
	/// handler for it; the license provider attribute names the type that LicenseManager.Validate
	/// consults.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(ItemreceiptExtraValues))]
	public class Itemreceipt : System.ComponentModel.Component, TelriRaComponent3, IDataReceiver, IClientManager {

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception while reading the context is swallowed and null is returned, so a failure
		/// here only selects the non-HTTP validation branch in the constructor.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch (Exception) {}
			return null;
		}

		
		/// <summary>
		/// Passed to LockContext and UnlockContext so that the same object locks and unlocks the
		/// runtime license context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		private static object httpCtx = null;
		/// <summary>
		/// Every property and operation of this component delegates to this object; it is created
		/// in the constructor and disposed in MyDispose.
		/// </summary>
		private ItemReceiptTxn obj;
		/// <summary>
		/// Shared with obj at construction and locked by the Fire methods while a marshalled event
		/// is pending, so obj and the event dispatch coordinate on one monitor.
		/// </summary>
		private object syncObj;
		
		public Itemreceipt() : this(null, null) {}
		
		public Itemreceipt(string rtk) : this(null, rtk) {}
		
		public Itemreceipt(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Once true, later operation calls skip LicenseKeyGenerator.ValidateKey; it is set at
		/// design time, after a supplied key validates, or after the first successful check in an
		/// operation method.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// The other three constructors chain here with null for whichever of container and key
		/// they lack.
		/// </summary>
		public Itemreceipt(System.ComponentModel.IContainer container, string rtk) {
			// Adding to the container lets the container dispose this component together with its
			// siblings.
			if (container != null) container.Add(this);
			try {
				syncObj = new object();
				// obj must exist before the setters below run, and before any Fire method runs,
				// because those methods read the charset from it.
				obj = new ItemReceiptTxn(this, syncObj);
				// Each field is seeded with an empty string, false, or mode 0. A NativeException
				// thrown by any setter ends the seeding early and is ignored, so construction
				// still goes on to validate the license.
				obj.SetAPAccountListId("");
				obj.SetAPAccountFullName("");
				((TransactionOperation)obj).SetIncludeLinkedTxns(false);
				obj.SetLinkToTxnId("");
				obj.SetMemo("");
				obj.SetConnectionString("");
				obj.SetRequestMode((int)0);
				((ItemExpenseTransaction)obj).SetRefNumber("");
				obj.SetTxnDate("");
				obj.SetVendorListId("");
				obj.SetVendorFullName("");
			} catch (NativeException ex) {}

			// The design-time check marks the key as passed with no validation; at runtime a
			// supplied key is checked at once, and without one LicenseManager is used.
			if (ISessionCommands.IsDesignTime()) { rtk_pass = true; } else {
				if (rtk != null) {
					this.rtk = rtk;
					// If the key fails, ValidateKey's exception escapes the constructor before
					// rtk_pass is set, so the component is not constructed.
					LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
					rtk_pass = true;
				} else {
					// In this branch the License returned by Validate is discarded and any
					// exception is swallowed, so lob stays null. The else branch stores the
					// License in lob, and a failure there propagates out of the constructor.
					if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
						// The process-wide LicenseManager context is swapped below, so the whole
						// swap, validate and restore sequence runs under one lock to keep
						// concurrent constructors from seeing each other's context.
						lock (typeof(LicenseManager)) {
							// Saved so the finally block can put back the caller's context
							// whatever Validate does.
							LicenseContext oldContext = LicenseManager.CurrentContext;
							try {
								// A RuntimeLicenseContext is installed so validation uses runtime
								// rules instead of whatever context was current.
								LicenseManager.CurrentContext = new RuntimeLicenseContext();
								LicenseManager.LockContext(licenseManagerLock);
								LicenseManager.Validate(typeof(Itemreceipt), this);
							} catch (Exception) {
							} finally {
								// Unlock comes before the context is restored, because setting
								// CurrentContext while it is locked with a different object would
								// throw.
								LicenseManager.UnlockContext(licenseManagerLock);
								LicenseManager.CurrentContext = oldContext;
							}
						}
					} else lob = LicenseManager.Validate(typeof(Itemreceipt), this);
				}
			}
		}
		
		/// <summary>
		/// Releases the License first, then obj. lob is nulled so a second call does not dispose it
		/// again.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}
		
		/// <summary>
		/// Runtime key, either passed to the constructor, assigned through RuntimeLicense, or
		/// generated lazily by the RuntimeLicense getter. Each operation method passes it to
		/// ValidateKey until a check passes.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the non-HTTP branch of the constructor;
		/// it is null otherwise.
		/// </summary>
		private System.ComponentModel.License lob;
		
		[Browsable(false)]
		[Category("ItemReceipt")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// When no key is stored, one is generated from the development license and cached in
			// rtk. If generation throws, the error is swallowed and an empty string is returned,
			// so the getter never returns null.
			get {
				if (rtk == null || rtk.Length <= 0) {
					try {
						int pos = 0;
						rtk = LicenseKeyGenerator.GetRuntimeKey(53, typeof(Itemreceipt), ref pos);
					} catch (Exception) {
					}
					return rtk == null ? "" : rtk;
				}
				return rtk;
			}
			// Null and empty values leave the stored key unchanged. The value "-" has length 1, so
			// it is first stored and then replaced with null, which clears the key; the next get
			// will then try to generate one.
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}
		
		/// <summary>
		/// MyDispose runs inside try so that base.Dispose still runs, and the container still
		/// removes this component, even if releasing the license or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		// Event handler declarations
		public delegate void OnErrorHandler(object sender, ItemreceiptErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, ItemreceiptSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, ItemreceiptSSLStatusEventArgs e);
		public delegate void OnStatusHandler(object sender, ItemreceiptStatusEventArgs e);
		public delegate void OnWarningHandler(object sender, ItemreceiptWarningEventArgs e);
		
		[DefaultValue("QuickBooks Integrator 2016 - www.componentvendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutItemreceiptTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter always returns a fixed product string and the setter discards its value;
			// the setter exists only so the property grid can show an editable About entry.
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			set { }
		}

		// Event declarations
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

		// Invoke Control declaration
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null), Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough { get { return invoker; } set { invoker = value; } }
		/// <summary>
		/// When this is null, or when the caller is already on the control's thread, the Fire
		/// methods call handlers directly on the calling thread.
		/// </summary>
		private System.Windows.Forms.Control invoker;
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors go straight to obj, so the synchronization root is whatever object
			// obj currently holds.
			get { return obj.GetSyncRoot(); }
			set { ((ISessionCommands)obj).SetSyncRoot(value); }
		}

		// Delegate fire methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// No args are built and nothing is reported when OnError has no subscribers.
			if (OnError != null) {
				ItemreceiptErrorEventArgs e = new ItemreceiptErrorEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Marshalling happens only when a control is set and InvokeRequired reports a
					// different thread. For example, a call from a worker thread with a form as
					// InvokeThrough runs the handler on the form's UI thread.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							// syncObj is held while polling SyncUtility.Wait in steps of 10 until
							// the UI thread finishes the handler, which makes the asynchronous
							// BeginInvoke behave like a blocking call.
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
							while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
							// EndInvoke rethrows any exception from the handler, so a failure on
							// the UI thread reaches the catch block below just like a direct call
							// would.
							invoker.EndInvoke(ar);
						}
					} else OnError(this, e);
				} catch (Exception ex) {
					// The handler's exception is wrapped with code -1 and a message prefix, then
					// handed to obj. OnError is not raised again here, so an error handler that
					// throws cannot recurse into itself.
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				ItemreceiptSSLServerAuthenticationEventArgs e = new ItemreceiptSSLServerAuthenticationEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept is used as an in/out flag: only element 0 is read, so the caller must
				// pass an array with at least one element.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
							while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
					// For the other events, a handler exception is reported to OnError directly
					// and then to obj. This OnError call is not marshalled through InvokeThrough,
					// and errArgs gets no charset.
					if (OnError != null) {
						ItemreceiptErrorEventArgs errArgs = new ItemreceiptErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.ReportError(err);
				}
				// The handler's decision is copied back to the caller's array even when the
				// handler threw; in that case it holds whatever value e held at the time of the
				// throw.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				ItemreceiptSSLStatusEventArgs e = new ItemreceiptSSLStatusEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
							while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnSSLStatus(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemreceiptErrorEventArgs errArgs = new ItemreceiptErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.ReportError(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			if (OnStatus != null) {
				ItemreceiptStatusEventArgs e = new ItemreceiptStatusEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] {this, e});
							while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnStatus(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemreceiptErrorEventArgs errArgs = new ItemreceiptErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.ReportError(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			if (OnWarning != null) {
				ItemreceiptWarningEventArgs e = new ItemreceiptWarningEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[] {this, e});
							while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnWarning(this, e);
				} catch (Exception ex) {
					NativeException err = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemreceiptErrorEventArgs errArgs = new ItemreceiptErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.ReportError(err);
				}
			}
		}

		[Category("ItemReceipt")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Collection of line items indicating individual expenses.")]
		public ExpenseLineList Expenses {
			get {
				try {
					// Each get builds a new ExpenseLineList wrapper around the lines obj returns.
					// Collection properties rethrow errors as ZenviRioException, whereas the
					// scalar properties use ZenviRioItemreceiptException.
					return new ExpenseLineList(((ExpenseTransactionBase)obj).GetExpenseLines(), false);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
		
		[Category("ItemReceipt")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Collection of line items.")]
		public StandardItemList LineItems {
			get {
				try {
					// A fresh wrapper is built on every access, so two reads give two distinct
					// list objects over obj's line items.
					return new StandardItemList(obj.GetLineItems(), false);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("ItemReceipt")]
		[Browsable(false)]
		[Description("Information used to reference a transaction that is linked to the existing transaction.")]
		public LinkedTransactionList LinkedTxns {
			get {
				try {
					// The flag passed here is true while the other two collection wrappers pass
					// false.
					return new LinkedTransactionList(obj.GetLinkedTransactions(), true);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
		
		[Category("ItemReceipt")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("Amount of transaction.")]
		public string Amount {
			get {
				try {
					// Read-only: there is no setter, and the value comes from obj, for example
					// after Get or ImportQBXML has filled it.
					return obj.GetAmount();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Reference to the Accounts Payable account where money goes.")]
		[DefaultValue("")]
		public string APAccountId {
			get {
				try {
					return obj.GetAPAccountListId();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetAPAccountListId(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Reference to the Accounts Payable account.")]
		[DefaultValue("")]
		public string APAccountName {
			get {
				try {
					return obj.GetAPAccountFullName();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetAPAccountFullName(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Indicates whether to include linked transactions in the response.")]
		[DefaultValue(false)]
		public bool IncludeLinkedTxns {
			get {
				try {
					// The cast selects the TransactionOperation accessor on obj; the constructor
					// seeds this flag to false through the same cast.
					return ((TransactionOperation)obj).GetIncludeLinkedTxns();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					((TransactionOperation)obj).SetIncludeLinkedTxns(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.")]
		[DefaultValue("")]
		public string LinkToTxnId {
			get {
				try {
					return obj.GetLinkToTxnId();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetLinkToTxnId(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Memo to appear on internal reports only.")]
		[DefaultValue("")]
		public string Memo {
			get {
				try {
					return obj.GetMemo();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetMemo(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[DefaultValue("")]
		public string QBConnectionString {
			get {
				try {
					// The getter reads through the AccountingConnection cast while the setter
					// calls obj directly; both act on the same object.
					return ((AccountingConnection)obj).GetConnectionString();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetConnectionString(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
		[Description("The request aggregate.")]
		public string QBRequestAggregate {
			get {
				try {
					// The getter reads GetRequestXml2 while the setter calls SetRequestXml, so the
					// text read back need not be the text that was assigned.
					return ((QbRequestBase)obj).GetRequestXml2();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetRequestXml(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		public string QBRequestId {
			get {
				try {
					return ((AccountingConnection)obj).GetMessageSetId();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetMessageSetId(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Defines whether the request is made online or stored offline.")]
		[DefaultValue(ItemreceiptQBRequestModes.rmOnline)]
		public ItemreceiptQBRequestModes QBRequestMode {
			get {
				try {
					// The integer mode from obj is cast to the enum without checking, so a value
					// with no named member comes back as an unnamed enum value.
					return (ItemreceiptQBRequestModes)((QbRequestBase)obj).GetRequestMode();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetRequestMode((int)value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		public string QBResponseAggregate {
			get {
				try {
					return obj.GetResponseXml();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					// Assigning this property does not just store text: it hands the XML to
					// obj.ProcessResponseXml to be processed, and a NativeException from that step
					// is rethrown.
					obj.ProcessResponseXml(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("4.0")]
		[Description("The version of QBXML used in the outgoing message.")]
		public string QBXMLVersion {
			get {
				try {
					return obj.GetQbxmlVersion();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
		[ReadOnly(true)]
		[Description("An alphanumerical identifier generated by the server.")]
		public string RefId {
			get {
				try {
					// The identifier is read from obj's transaction id, which is filled from a
					// response. The property has no setter.
					return obj.GetTxnId();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Reference number for the transaction.")]
		[DefaultValue("")]
		public string RefNumber {
			get {
				try {
					return obj.GetRefNumber();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					((ItemExpenseTransaction)obj).SetRefNumber(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Date of transaction.")]
		[DefaultValue("")]
		public string TransactionDate {
			get {
				try {
					return obj.GetTxnDate();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetTxnDate(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Reference to the vendor for this transaction.")]
		[DefaultValue("")]
		public string VendorId {
			get {
				try {
					return obj.GetVendorListId();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetVendorListId(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		[Category("ItemReceipt")]
		[Browsable(true)]
		[Description("Reference to the vendor for this transaction.")]
		[DefaultValue("")]
		public string VendorName {
			get {
				try {
					return obj.GetVendorFullName();
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
			set {
				try {
					obj.SetVendorFullName(value);
				} catch(NativeException e) {
					throw new ZenviRioItemreceiptException(e);
				}
				
			}
		}
		
		public void Add() {
			// Every operation method begins with this lazy key check: the first call with rtk_pass
			// false validates rtk, and a failure throws before obj is touched. Only after success
			// are later calls spared the check.
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// Sending the add request goes through obj, and the result is read afterwards
				// through this component's properties.
				obj.SendAdd();
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void Cancel() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				((TransactionOperation)obj).VoidTransaction();
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// requestId is passed through unchanged. A NativeException surfaces as
				// ZenviRioItemreceiptException, like every other operation.
				return obj.CheckRequestStatus(requestId);
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void CloseQBConnection() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.CloseConnection();
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public string Config(string configurationString) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			// This exact, case-sensitive match is answered from ConfigDefaults without reaching
			// obj, so obj never sees a "NodeID" query.
			if (configurationString == "NodeID") {
				return ConfigDefaults.GetNodeId();
			}
			try {
				// Any other setting string, whether a query or an assignment, is passed unchanged
				// to obj's Config, and its result is returned.
				return ((ISessionCommands)obj).Config(configurationString);
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void Delete() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				((QbRequestBase)obj).SendQuery();
			} catch(NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}

		public void Get(string id) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// The id goes to obj.SendGet unchanged; the fields of the fetched transaction are
				// then read through the properties.
				obj.SendGet(id);
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// A lookup by name in obj's custom fields; any NativeException, such as one for an
				// unknown field, comes back as ZenviRioItemreceiptException.
				return obj.FindCustomFieldValue(fieldName);
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// Unlike the QBResponseAggregate setter, which uses ProcessResponseXml, this
				// passes the XML to obj.ProcessResponse.
				obj.ProcessResponse(XMLData);
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void OpenQBConnection() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// Opens the connection through obj, which holds the connection settings assigned
				// through QBConnectionString; CloseQBConnection ends it the same way.
				obj.OpenConnection();
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void Reset() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// Only obj.ResetResponse is called; the license state, event handlers and
				// InvokeThrough in this component are left as they are.
				obj.ResetResponse();
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetCustomField(fieldName, fieldValue);
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
		public void Update() {
			if (!rtk_pass) {
				LicenseKeyGenerator.ValidateKey(53, typeof(Itemreceipt), rtk);
				rtk_pass = true;
			}
			try {
				// Sends a modify request through obj.SendMod, which works on the transaction
				// values currently set in obj.
				obj.SendMod();
			} catch (NativeException e) {
				throw new ZenviRioItemreceiptException(e);
			}
		}
		
	}
	
}
