/*
 * Exposes a bill-transaction engine as a Windows Forms designer component. Its properties,
 * collections and operations each forward to one private BillTransaction created in the
 * constructor. Engine NativeExceptions surface as ZenviRioBillException from scalar properties and
 * operations, and as ZenviRioException from collection properties. The engine is constructed with
 * this component and a shared lock object, and the public Fire methods raise the events,
 * optionally marshalling them onto a UI thread through InvokeThrough. Licensing is settled in the
 * constructor by one of four branches; operations not cleared there run a one-time key check on
 * their first call before reaching the engine.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Windows.Forms;

using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// OnWarning is the event the designer attaches by default, and LicenseManager validation of
	/// this type goes through the BillExtraValues provider named here.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(BillExtraValues))]
	public class Bill : System.ComponentModel.Component , IEngineBinding, IDataReceiver, IClientManager {
		/// <summary>
		/// Token passed to LicenseManager.LockContext and UnlockContext; only the same object can
		/// unlock a context it locked, so it is static and readonly.
		/// </summary>
		private static readonly object licenseManagerLock = new Object();

		/// <summary>
		/// Web context checked first by GetHttpContext; while it is null the lookup falls through
		/// to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null, so GetHttpContext yields null unless httpCtx has been set.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception during the lookup is swallowed and reported as null, which the constructor
		/// reads as having no web context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}
		
		/// <summary>
		/// Engine that holds all bill state and performs every request; created once in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private BillTransaction obj;
		
		/// <summary>
		/// Lock object shared with the engine at construction; each Fire method holds it while
		/// waiting for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key from the constructor or the RuntimeLicense setter, or produced on demand by
		/// the RuntimeLicense getter; null means none is known yet.
		/// </summary>
		private string rtk;
		
		public Bill() : this((IContainer) null) {
		}

		public Bill(string rtk) : this((IContainer) null, rtk) {
		}

		public Bill(IContainer
 container) : this(container,(string)null) {
		}
		
		/// <summary>
		/// Becomes true once licensing is cleared; while false, each public operation first calls
		/// LicenseKeyGenerator.K with rtk and only then sets it, so the check runs once per
		/// instance unless K throws.
		/// </summary>
		bool rtk_pass = false;

		/// <summary>
		/// Adding to the container comes first, so the component is already sited there even if
		/// license validation later in this constructor throws.
		/// </summary>
		public Bill(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			
			// A NativeException while building or initialising the engine is swallowed and
			// licensing still runs; if the BillTransaction constructor itself throws, obj stays
			// null.
			try {
				syncObj = new Object();
				obj = new BillTransaction(this, syncObj);

				// Puts each editable engine field to its empty value: empty strings, false for
				// linked transactions and 0 for the request mode. An exception partway skips the
				// remaining resets.
				obj.SetAPAccountListId("");
				obj.SetAPAccountFullName("");
				obj.SetDueDate("");
				((TransactionOperation)obj).SetIncludeLinkedTxns(false);
				obj.SetLinkToTxnId("");
				obj.SetMemo("");
				obj.SetConnectionString("");
				obj.SetRequestMode(0);
				((ItemExpenseTransaction)obj).SetRefNumber("");
				obj.SetTermsListId("");
				obj.SetTermsFullName("");
				obj.SetTxnDate("");
				obj.SetVendorListId("");
				((VendorTransaction)obj).SetVendorFullName("");
			} catch (NativeException) { }

			// Four licensing paths are tried in order: ISessionCommands.P() returning true, an
			// explicit key, a web context at runtime, and otherwise full LicenseManager
			// validation. Only the first two set rtk_pass, so after the last two the first
			// operation call still runs the key check.
			if (ISessionCommands.P()) {
				rtk_pass = true;
			} else if (rtk != null) {
				// Stored before K runs, so the RuntimeLicense getter returns this key instead of
				// generating one.
				this.rtk = rtk;
				LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk);
				rtk_pass = true;
			} else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// Locking on the LicenseManager type serialises this context swap with other code
				// doing the same. The saved context is restored in finally even when Validate
				// throws, and validation errors are discarded here. The granted license is not
				// kept in lob on this path.
				lock(typeof(LicenseManager)) {
					LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(nsoftware.ZenviRio.Bill), this);
					} catch (Exception) {
					} finally {
						// The context must be unlocked before CurrentContext is reassigned,
						// because LicenseManager refuses to change a locked context; swapping
						// these two lines would make the finally block throw.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = savedLicenseContext;
					}
				}
			} else {
				// Throws LicenseException when no valid license can be granted, aborting
				// construction; on success the License is kept in lob so MyDispose can release it.
				lob = LicenseManager.Validate(typeof(nsoftware.ZenviRio.Bill), this);
			}
		}
		
		/// <summary>
		/// License granted by the last constructor branch; null after every other branch and after
		/// disposal.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// Releases the license before the engine; lob is nulled so a later call skips it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null) obj.Dispose();
		}
		
		[Category("Bill")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A known non-empty key is returned without calling the generator.
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
			try {
				int i = 0;
				// Otherwise a key is generated for this type and cached in rtk; i serves only as
				// the ref argument, and any generator exception is swallowed.
				rtk = LicenseKeyGenerator.B(72, typeof(nsoftware.ZenviRio.Bill), ref i);
			} catch (Exception) { }
				// Never returns null: a failed or null generation reads as an empty string.
				return (rtk == null) ? "" : rtk;
			}
			// Null and empty values are ignored and keep the current key. "-" is first stored and
			// then replaced by null, which clears the key, so the next read calls
			// LicenseKeyGenerator.B again.
			set { if ((value != null) && (value.Length > 0)) rtk = value; if (value == "-") rtk = null; }
		}

		/// <summary>
		/// MyDispose runs whatever the disposing flag, and base.Dispose is reached through finally
		/// even if disposing the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutBillTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.example")]
		[ParenthesizePropertyName(true)]
		public string About {
			get {
				return "QuickBooks Integrator 2016 [Build 7240]";
			}
			// Assignments are discarded, so the getter's fixed build string is always returned.
			set { }
		}

		/// <summary>
		/// Each event below has its own delegate type and a public Fire method that builds the
		/// matching args, fills Charset from the engine and raises the event.
		/// </summary>
		public delegate void OnErrorHandler(object sender, BillErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		public delegate void OnSSLServerAuthenticationHandler(object sender, BillSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		public delegate void OnSSLStatusHandler(object sender, BillSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		public delegate void OnStatusHandler(object sender, BillStatusEventArgs e);
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;

		public delegate void OnWarningHandler(object sender, BillWarningEventArgs e);
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;

		/// <summary>
		/// Control whose thread the Fire methods marshal handler calls onto; null means handlers
		/// run on the calling thread.
		/// </summary>
		private Control invoker;

		[DefaultValue(null)]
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
			// Reads and writes go to the engine and are not cached here; the setter goes through
			// the ISessionCommands view of obj.
			get { return obj.GetSyncRoot(); }
			set { ((ISessionCommands)obj).SetSyncRoot(value); }
		}
		
		/// <summary>
		/// Does nothing when there are no subscribers. A handler exception is wrapped as a
		/// NativeException with code -1 and the "External application error: " prefix and passed to
		/// obj.ReportError. Unlike the other Fire methods, it is not raised again through OnError,
		/// which would re-enter the handler that just failed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				BillErrorEventArgs e = new BillErrorEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
							// BeginInvoke returns at once, so this loop keeps the caller, still
							// holding syncObj, until the control's thread has run the handler,
							// making the marshalled event synchronous.
							while (!ar.IsCompleted) { SyncUtility.h(syncObj, 10); }
							// EndInvoke rethrows an exception from the marshalled handler on this
							// thread, so the catch below sees it as it would a direct call.
							invoker.EndInvoke(ar);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					NativeException ex1 = new NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(ex1);
				}

			}
		}

		/// <summary>
		/// accept is a one-element array used as an in-out flag: its first entry seeds e._Accept
		/// and receives the final value, so it must be non-null and non-empty. The copy back comes
		/// after the catch, so a handler that changes _Accept from false to true and then throws
		/// still leaves accept[0] true.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				BillSSLServerAuthenticationEventArgs e = new BillSSLServerAuthenticationEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._CertEncodedB = (byte[])certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e });
							while (!ar.IsCompleted) { SyncUtility.h(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception ex) {
					NativeException ex1 = new NativeException(ex, -1, "External application error: " + ex.Message);
					// A handler failure is raised directly as OnError on the current thread, even
					// when InvokeThrough is set, using the code and description of the wrapped
					// exception, and is then passed to obj.ReportError. If that OnError handler
					// throws, the exception leaves this method before ReportError runs.
					if (OnError != null) {
						BillErrorEventArgs ex2 = new BillErrorEventArgs();
						ex2._ErrorCode = ex1.G();
						ex2._Description = ex1.A();
						OnError(this, ex2);
					}
					obj.ReportError(ex1);
				}
				accept[0] = e._Accept;
			}

		}

		/// <summary>
		/// Follows the FireSSLServerAuthentication pattern without the accept flag: a failing
		/// handler goes to OnError and then to obj.ReportError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				BillSSLStatusEventArgs e = new BillSSLStatusEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e });
							while (!ar.IsCompleted) { SyncUtility.h(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else {
						OnSSLStatus(this, e);
					}
				} catch (Exception ex) {
					NativeException ex1 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BillErrorEventArgs ex2 = new BillErrorEventArgs();
						ex2._ErrorCode = ex1.G();
						ex2._Description = ex1.A();
						OnError(this, ex2);
					}
					obj.ReportError(ex1);
				}
			}

		}

		/// <summary>
		/// Same pattern as FireSSLStatus, for progress messages on the connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			if (OnStatus != null) {
				BillStatusEventArgs e = new BillStatusEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] { this, e });
							while (!ar.IsCompleted) { SyncUtility.h(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else {
						OnStatus(this, e);
					}
				} catch (Exception ex) {
					NativeException ex1 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BillErrorEventArgs ex2 = new BillErrorEventArgs();
						ex2._ErrorCode = ex1.G();
						ex2._Description = ex1.A();
						OnError(this, ex2);
					}
					obj.ReportError(ex1);
				}
			}

		}


		/// <summary>
		/// The code and description pass through unchanged; a failing handler is reported the same
		/// way as in FireStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			if (OnWarning != null) {
				BillWarningEventArgs e = new BillWarningEventArgs();
				e.Charset = ((ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[] { this, e });
							while (!ar.IsCompleted) { SyncUtility.h(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else {
						OnWarning(this, e);
					}
				} catch (Exception ex) {
					NativeException ex1 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BillErrorEventArgs ex2 = new BillErrorEventArgs();
						ex2._ErrorCode = ex1.G();
						ex2._Description = ex1.A();
						OnError(this, ex2);
					}
					obj.ReportError(ex1);
				}
			}

		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Bill")]
		[Description("Collection of line items indicating individual expenses.")]
		public ExpenseLineList Expenses {
			get {
				try {
					// Every read builds a new list wrapper over the engine state, so two reads
					// never return the same instance. Collection properties surface engine errors
					// as ZenviRioException rather than ZenviRioBillException.
					return new ExpenseLineList(((ExpenseTransactionBase)obj).GetExpenseLines(), false);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
		
		/// <summary>
		/// Like Expenses, each read wraps the engine's current line items in a new
		/// StandardItemList.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Bill")]
		[Description("Collection of line items.")]
		public StandardItemList LineItems {
			get {
				try {
					return new StandardItemList(obj.GetLineItems(), false);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Bill")]
		[Description("Information used to reference a transaction that is linked to the existing transaction.")]
		public LinkedTransactionList LinkedTxns {
			get {
				try {
					// This wrapper is built with true as its second argument, where Expenses and
					// LineItems pass false.
					return new LinkedTransactionList(obj.GetLinkedTransactions(), true);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
		
		[ReadOnly(true)]
		[Category("Bill")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Amount of transaction.")]
		public string Amount {
			// Read-only; the amount comes from the engine as a string and is not parsed here.
			get {
				try {
					return obj.GetAmount();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
			}
		}
		
		/// <summary>
		/// This and each scalar property below forward to one engine getter or setter and convert a
		/// NativeException into ZenviRioBillException; values, including null, reach the engine
		/// unchecked.
		/// </summary>
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference to the Accounts Payable account where money goes.")]
		public string APAccountId {
			get {
				try {
					return ((VendorTransaction)obj).GetAPAccountListId();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetAPAccountListId(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference to the Accounts Payable account.")]
		public string APAccountName {
			get {
				try {
					return obj.GetAPAccountFullName();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetAPAccountFullName(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Date when payment is due.")]
		public string DueDate {
			
			get {
				try {
					return obj.GetDueDate();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetDueDate(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Indicates whether to include linked transactions in the response.")]
		public bool IncludeLinkedTxns {
			get {
				try {
					return ((TransactionOperation)obj).GetIncludeLinkedTxns();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					((TransactionOperation)obj).SetIncludeLinkedTxns(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[ReadOnly(true)]
		[Category("Bill")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Indicates whether this bill has been paid.")]
		public bool IsPaid {
			// Read-only here; the flag is whatever the engine currently holds.
			get {
				try {
					return obj.GetIsPaid();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.")]
		public string LinkToTxnId {
			get {
				try {
					return obj.GetLinkToTxnId();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetLinkToTxnId(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Memo to appear on internal reports only.")]
		public string Memo {
			get {
				try {
					return obj.GetMemo();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetMemo(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		/// <summary>
		/// Exposes the engine's connection settings string; the constructor sets it to empty.
		/// </summary>
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		public string QBConnectionString {
			get {
				try {
					return ((AccountingConnection)obj).GetConnectionString();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetConnectionString(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The request aggregate.")]
		public string QBRequestAggregate {
			// Read through GetRequestXml2 on the QbRequestBase view but written through
			// SetRequestXml.
			get {
				try {
					return ((QbRequestBase)obj).GetRequestXml2();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetRequestXml(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		public string QBRequestId {
			get {
				try {
					return ((AccountingConnection)obj).GetMessageSetId();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetMessageSetId(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue(BillQBRequestModes.rmOnline)]
		[Browsable(true)]
		[Description("Defines whether the request is made online or stored offline.")]
		public BillQBRequestModes QBRequestMode {
			get {
				try {
					// The engine's integer is cast to BillQBRequestModes with no range check, so
					// an undefined number comes back as an unnamed enum value; the setter passes
					// (int) value just as unchecked.
					return (BillQBRequestModes)((QbRequestBase)obj).GetRequestMode();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetRequestMode((int) value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		public string QBResponseAggregate {
			get {
				try {
					return obj.GetResponseXml();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			// Assigning passes the XML to ProcessResponseXml for the engine to process instead of
			// storing it directly; a later read returns whatever GetResponseXml reports.
			set {
				try {
					obj.ProcessResponseXml(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		/// <summary>
		/// The "3.0" DefaultValue only informs the designer; the constructor does not set this
		/// field, so the starting value is whatever the engine holds.
		/// </summary>
		[Category("Bill")]
		[DefaultValue("3.0")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The version of QBXML used in the outgoing message.")]
		public string QBXMLVersion {
			get {
				try {
					return obj.GetQbxmlVersion();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		/// <summary>
		/// Exposes the engine's transaction id under this name; it cannot be set through this
		/// component.
		/// </summary>
		[ReadOnly(true)]
		[Category("Bill")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("An alphanumerical identifier generated by the server.")]
		public string RefId {
			get {
				try {
					return obj.GetTxnId();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference number for the transaction.")]
		public string RefNumber {
			get {
				try {
					return obj.GetRefNumber();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					((ItemExpenseTransaction)obj).SetRefNumber(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference to terms of payment.")]
		public string TermsId {
			get {
				try {
					return obj.GetTermsListId();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetTermsListId(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference to terms of payment.")]
		public string TermsName {
			get {
				try {
					return obj.GetTermsFullName();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetTermsFullName(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Date of transaction.")]
		public string TransactionDate {
			
			get {
				try {
					return obj.GetTxnDate();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetTxnDate(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference to the vendor for this transaction.")]
		public string VendorId {
			get {
				try {
					return obj.GetVendorListId();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					obj.SetVendorListId(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		[Category("Bill")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference to the vendor for this transaction.")]
		public string VendorName {
			get {
				try {
					return obj.GetVendorFullName();
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
			set {
				try {
					((VendorTransaction)obj).SetVendorFullName(value);
				} catch (NativeException e) {
					throw new ZenviRioBillException(e);
				}
				
			}
		}
		
		/// <summary>
		/// Like every operation below, this starts with the one-time key check: while rtk_pass is
		/// false, K runs with the current rtk, which may still be null, and only a K that returns
		/// marks the instance cleared. An exception from K is not wrapped. Add then sends the
		/// current field values through SendAdd.
		/// </summary>
		public void Add() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.SendAdd();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Voids the transaction through the TransactionOperation view of the engine.
		/// </summary>
		public void Cancel() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				((TransactionOperation)obj).VoidTransaction();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Returns the engine's status string for requestId unchanged; requestId is not checked
		/// here.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				return obj.CheckRequestStatus(requestId);
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Pairs with OpenQBConnection; both pass straight to the engine after the key check.
		/// </summary>
		public void CloseQBConnection() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.CloseConnection();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Only an exact, case-sensitive "NodeID" is answered by ConfigDefaults.x() without
		/// reaching the engine, and still only after the key check; "nodeid" goes to the engine
		/// like any other string.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			if (configurationString == "NodeID") {
				return ConfigDefaults.x();
			}
			try {
				// Any other configuration string is passed to the engine. Its NativeException
				// surfaces as ZenviRioBillException.
				return ((ISessionCommands)obj).Config(configurationString);
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Carried out by the engine's SendQuery through the QbRequestBase view; no id is passed,
		/// so it acts on whatever state obj holds.
		/// </summary>
		public void Delete() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				((QbRequestBase)obj).SendQuery();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// id goes to SendGet with no check here, so null or empty reaches the engine.
		/// </summary>
		public void Get(string id) {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.SendGet(id);
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Looks the field up in the engine's current state; fieldName is passed unchecked.
		/// </summary>
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				return obj.FindCustomFieldValue(fieldName);
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Passes XMLData to the engine's ProcessResponse, not the ProcessResponseXml used by the
		/// QBResponseAggregate setter.
		/// </summary>
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				((QbRequestBase)obj).ProcessResponse(XMLData);
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		public void OpenQBConnection() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.OpenConnection();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Clears the engine's response state through ResetResponse.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.ResetResponse();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Name and value go to the engine unchanged; GetCustomField reads fields back from the
		/// engine.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.SetCustomField(fieldName, fieldValue);
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
		/// <summary>
		/// Sends the current field values through SendMod, where Add uses SendAdd.
		/// </summary>
		public void Update() {
			if (!rtk_pass) { LicenseKeyGenerator.K(72, typeof(nsoftware.ZenviRio.Bill), rtk); rtk_pass = true; }
			try {
				obj.SendMod();
			} catch (NativeException e) {
				throw new ZenviRioBillException(e);
			}
		}
		
	}
	
}
