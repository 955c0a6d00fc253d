namespace nsoftware.IBizQB {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using nsoftware.core;
	using nsoftware.core.j2cs;

	/// <summary>
	/// Invoice Control.
	/// </summary>
	[LicenseProvider(typeof(nsoftware.IBizQB.InvoiceExtraValues))]
	[DefaultEvent("OnWarning")]
	public class Invoice : System.Web.UI.Control, ibq42f5 {
		// Internal constructs and methods.
		internal ibq42es obj;
		/// <summary>
		/// lob holds the License that LicenseManager.Validate returns on the non-web path only.
		/// Every other licence path leaves it null, and MyDispose releases it only when it is set.
		/// </summary>
		private License lob;
		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext. UnlockContext must receive
		/// the same object that locked the context, so one static readonly instance is shared by
		/// every Invoice.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Format slots used by Render: {0} is shown bold, {1} follows the dash on the first row,
		/// and {2} fills the second row.
		/// </summary>
		private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" +
			"              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" +
			"              <tr><td>{2}</td></tr>\r\n" +
			"            </table>";
		
		/// <summary>
		/// Touches System.Web.HttpContext in its own method. A failure to load System.Web then
		/// surfaces at the call in GetHttpContext, where its try can catch it, instead of in the
		/// caller's own body.
		/// </summary>
		private static Object GetHttpContextBase() {
			Object httpCtx = System.Web.HttpContext.Current;
			return httpCtx;
		}
		/// <summary>
		/// Returns null both when there is no current request and when reading it throws. Callers
		/// cannot tell these two cases apart.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// True only when a current request exists and its UserHostAddress either equals this
		/// machine's first resolved address or starts with "127.0.0.". Any exception inside,
		/// including an empty AddressList or a missing Request, gives false.
		/// </summary>
		private static bool FromLocalHostBase() {
			Object httpCtx = GetHttpContext();
			if (httpCtx != null) {
				try {
					System.Web.HttpContext h = (System.Web.HttpContext)httpCtx;
					// Only AddressList[0] is compared. A request arriving on another of this
					// machine's own addresses does not count as local here.
					string addr = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
					if (h.Request.UserHostAddress.Equals(addr)) {
						return true;
					} else if (h.Request.UserHostAddress.StartsWith("127.0.0.")) {
						return true;
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}
		/// <summary>
		/// Second guard around FromLocalHostBase, so that a failure raised at the call itself also
		/// ends as false rather than escaping the constructor.
		/// </summary>
		private static bool FromLocalHost() {
			try {
				return FromLocalHostBase();
			} catch {
				return false;
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Invoice">Invoice</see> class.
		/// </summary>
		public Invoice() : this(null, null) {
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Invoice">Invoice</see> class.
		/// </summary>
		public Invoice(IContainer container) : this(container, null) {
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Invoice">Invoice</see> class.
		/// </summary>
		public Invoice(String initstr) : this(null, initstr) {
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Invoice">Invoice</see> class.
		/// </summary>
		public Invoice(IContainer container, String initstr) {
			String inits = initstr;
			// The container takes the control before setup runs. Disposing the container therefore
			// disposes this control even if the setup below fails part way.
			if (container != null) {
				container.Add(this);
			}
			// An ibq42ez thrown anywhere in this block is swallowed. The remaining calls in the
			// block are then skipped, and the constructor still goes on to the licence check.
			try {
				obj = new ibq42es(this, this);
				// The indexer wrappers are created before any other call, because the Item* and
				// LinkedTxn* properties only return these stored fields. Each wrapper holds the
				// same obj as this control.
				ItemName = new ItemNameIndexer(obj);
				ItemId = new ItemIdIndexer(obj);
				ItemAmount = new ItemAmountIndexer(obj);
				ItemClassName = new ItemClassNameIndexer(obj);
				ItemClassId = new ItemClassIdIndexer(obj);
				ItemDescription = new ItemDescriptionIndexer(obj);
				ItemGroupName = new ItemGroupNameIndexer(obj);
				ItemGroupId = new ItemGroupIdIndexer(obj);
				ItemQuantity = new ItemQuantityIndexer(obj);
				ItemRate = new ItemRateIndexer(obj);
				ItemRatePercent = new ItemRatePercentIndexer(obj);
				ItemPriceLevelId = new ItemPriceLevelIdIndexer(obj);
				ItemPriceLevelName = new ItemPriceLevelNameIndexer(obj);
				ItemTaxCodeId = new ItemTaxCodeIdIndexer(obj);
				ItemTaxCodeName = new ItemTaxCodeNameIndexer(obj);
				ItemServiceDate = new ItemServiceDateIndexer(obj);
				LinkedTxnAmount = new LinkedTxnAmountIndexer(obj);
				LinkedTxnDate = new LinkedTxnDateIndexer(obj);
				LinkedTxnId = new LinkedTxnIdIndexer(obj);
				LinkedTxnLinkType = new LinkedTxnLinkTypeIndexer(obj);
				LinkedTxnRefNumber = new LinkedTxnRefNumberIndexer(obj);
				LinkedTxnType = new LinkedTxnTypeIndexer(obj);
				// These calls match the ones the property setters make, with "" for strings, false
				// for IsPending, IsToBePrinted and IncludeLinkedTxns, and 0 for QBConnectionMode.
				// This is what gives those properties the values named in their DefaultValue
				// attributes. DefaultValue itself only guides the designer and never assigns
				// anything.
				obj.SetARAccountName(ibq42d.a(""));
				obj.SetARAccountId(ibq42d.a(""));
				obj.q(ibq42d.a(""));
				obj.j(ibq42d.a(""));
				obj.n(ibq42d.a(""));
				obj.l(ibq42d.a(""));
				obj.v(ibq42d.a(""));
				obj.z(ibq42d.a(""));
				obj.SetIsPending(false);
				((ibq42a5)obj).c(false);
				((ibq42b)obj).d(false);
				obj.r(ibq42d.a(""));
				obj.SetPONumber(ibq42d.a(""));
				obj.cx(ibq42d.a(""));
				obj.aw(ibq42d.a(""));
				// Same call the QBConnectionMode setter makes, with the enum's numeric value 0.
				obj.ar(0);
				obj.p(ibq42d.a(""));
				obj.aa(ibq42d.a(""));
				obj.s(ibq42d.a(""));
				obj.x(ibq42d.a(""));
				obj.k(ibq42d.a(""));
				obj.y(ibq42d.a(""));
				obj.m(ibq42d.a(""));
				obj.o(ibq42d.a(""));
				obj.i(ibq42d.a(""));
				obj.SetTermsName(ibq42d.a(""));
				obj.SetTermsId(ibq42d.a(""));
				obj.u(ibq42d.a(""));
			} catch (ibq42ez) {
			}
			// Licence check, first matching branch wins. Under Mono nothing is checked. A non-null
			// initstr goes to ibq42ba.a. A request from the local machine skips the check.
			// Otherwise a web request at run time uses the locked LicenseManager path, and
			// anything else calls LicenseManager.Validate directly.
			if (System.Type.GetType("Mono.Runtime") != null) {
			} else if (inits != null) {
				// With an initstr, LicenseManager is not used at all and lob stays null.
				ibq42ba.a(38, typeof(Invoice), inits);
			} else if (!FromLocalHost()) {
				// Both a current HttpContext and run-time usage are required. Design-time use
				// inside a page, or run-time use with no request, falls to the direct Validate
				// below.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// Locking on the Type object serialises this swap across all Invoice instances
					// and threads. It also serialises with any other code that locks the same Type
					// object.
					lock (typeof(LicenseManager)) {
						// The caller's context is saved so the finally block can put it back
						// whatever Validate does.
						LicenseContext savedContext = LicenseManager.CurrentContext;
						try
						{
							// Validate runs against ibq42gc instead of the application's own
							// licence context.
							LicenseManager.CurrentContext = new ibq42gc();
							// Locking stops other code from replacing CurrentContext while
							// Validate runs. LicenseManager refuses to change CurrentContext until
							// UnlockContext is called with this same key.
							LicenseManager.LockContext(licenseManagerLock);
							// The returned License is discarded on this path, so lob stays null
							// and MyDispose has nothing to release.
							LicenseManager.Validate(typeof(Invoice), this);
						} catch (Exception) {
							// Any validation failure is handed to ibq42ba.a with a zero passed by
							// ref. The exception itself is not rethrown from here.
							int zero = 0;
							ibq42ba.a(38, typeof(Invoice), ref zero);
						}
						finally
						{
							// Unlock must come before restoring the context. Setting
							// LicenseManager.CurrentContext while the context is still locked
							// throws InvalidOperationException.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = savedContext;
						}
					}	
				} else {
					// LicenseManager.Validate throws LicenseException when no valid licence is
					// granted, and that exception leaves the constructor. On success the License
					// is kept in lob until Dispose.
					lob = LicenseManager.Validate(typeof(Invoice), this);
				}
			}
		}
		/// <summary>
		/// lob is cleared after disposal, so a second call does not dispose it again. obj.Dispose
		/// is called on every call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			obj.Dispose();
		}
		/// <summary>
		/// The finally block makes base.Dispose run even when MyDispose throws.
		/// </summary>
		public override void Dispose() {
			try {
				MyDispose();
			}
			finally {
				base.Dispose();
			}
		}
		/// <summary>
		/// Writes the boxed placeholder only when there is no current HttpContext, as on a design
		/// surface. During a real request this control renders no markup at all.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter output) {
			if (System.Web.HttpContext.Current == null) {
				// {0} is this control's ToString result, {1} its ID, and {2} the fixed text.
				output.Write(String.Format(aspxRenderTemplate, this, this.ID, 
					"IBiz Integrator for QuickBooks - V4 from Northwind Labs - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutInvoiceTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public String About {
			get {
				string info = "";
				return info;
			}
			set {
			}
		}
		public delegate void OnErrorHandler(object sender, InvoiceErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnStatusHandler(object sender, InvoiceStatusEventArgs e);
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;
		public delegate void OnWarningHandler(object sender, InvoiceWarningEventArgs e);
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;
		

		/// <summary>
		/// Called through ibq42da to raise OnError. With no subscriber, no event args are built. An
		/// exception thrown by a handler is wrapped in ibq42ez and rethrown only when obj.ea() is
		/// false; otherwise it is dropped.
		/// </summary>
		void ibq42da.b(int errorCode, ibq42d description) {
			if (OnError != null) {
				InvoiceErrorEventArgs e = new InvoiceErrorEventArgs();
				e._ErrorCode = errorCode;
				e._Description = ibq42d.a(description);
				
				try {
					OnError(this, e);
				} catch (Exception ex) {
					ibq42ez wrapped = new ibq42ez(ex);
					// obj.ea() decides whether a handler's exception propagates back into obj. The
					// same test appears in the status and warning raisers below.
					if (!obj.ea())
						throw wrapped;
				}
			}
		}
		
		/// <summary>
		/// Raises OnStatus under the same handler-exception rule as the error raiser above.
		/// </summary>
		void ibq42da.a(ibq42d message) {
			if (OnStatus != null) {
				InvoiceStatusEventArgs e = new InvoiceStatusEventArgs();
				e._Message = ibq42d.a(message);
				
				try {
					OnStatus(this, e);
				} catch (Exception ex) {
					ibq42ez wrapped = new ibq42ez(ex);
					if (!obj.ea())
						throw wrapped;
				}
			}
		}
		
		/// <summary>
		/// Raises OnWarning under the same handler-exception rule as the error raiser above.
		/// </summary>
		void ibq42da.a(int code, ibq42d description) {
			if (OnWarning != null) {
				InvoiceWarningEventArgs e = new InvoiceWarningEventArgs();
				e._Code = code;
				e._Description = ibq42d.a(description);
				
				try {
					OnWarning(this, e);
				} catch (Exception ex) {
					ibq42ez wrapped = new ibq42ez(ex);
					if (!obj.ea())
						throw wrapped;
				}
			}
		}
		
	    /// <summary>
		/// Amount customer has paid on this invoice.
	    /// </summary>
        [Description("Amount customer has paid on this invoice.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public int AppliedAmount {
            // Read-only. Property getters do not catch ibq42ez, so an exception from obj reaches
            // the caller unwrapped, unlike the setters and methods, which convert it to
            // IBizQBInvoiceException.
            get {
                int retval = obj.GetAppliedAmount();
				return retval;
            }
        }
		
	    /// <summary>
		/// Reference to the Accounts Receivable account where money goes.
	    /// </summary>
        [Description("Reference to the Accounts Receivable account where money goes.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string ARAccountName {
            get {
                string retval = ibq42d.a(obj.GetARAccountName());
				return retval;
            }
            // Each property setter in this class passes the value to obj and converts an ibq42ez
            // into IBizQBInvoiceException. A rejected value therefore always reaches the caller as
            // that type.
            set {
				try {
					obj.SetARAccountName(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to the Accounts Receivable account where money goes.
	    /// </summary>
        [Description("Reference to the Accounts Receivable account where money goes.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string ARAccountId {
            get {
                string retval = ibq42d.a(obj.GetARAccountId());
				return retval;
            }
            set {
				try {
					obj.SetARAccountId(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
		/// <summary>
		/// The indexer properties have public setters, so assigning another instance or null
		/// changes what callers get back. The indexer constructors are internal, so code outside
		/// this assembly can assign only an existing instance or null.
		/// </summary>
		private ItemNameIndexer _ItemName;
		/// <summary>
		/// Name of service or inventory item sold.
		/// </summary>
		public ItemNameIndexer ItemName {
			get { return _ItemName; }
			set { _ItemName = value; }	
		}
		
		private ItemIdIndexer _ItemId;
		/// <summary>
		/// Identifier of service or inventory item sold.
		/// </summary>
		public ItemIdIndexer ItemId {
			get { return _ItemId; }
			set { _ItemId = value; }	
		}
		
		private ItemAmountIndexer _ItemAmount;
		/// <summary>
		/// Amount (rate * quantity) of line item.
		/// </summary>
		public ItemAmountIndexer ItemAmount {
			get { return _ItemAmount; }
			set { _ItemAmount = value; }	
		}
		
		private ItemClassNameIndexer _ItemClassName;
		/// <summary>
		/// Name of class to associate with line item.
		/// </summary>
		public ItemClassNameIndexer ItemClassName {
			get { return _ItemClassName; }
			set { _ItemClassName = value; }	
		}
		
		private ItemClassIdIndexer _ItemClassId;
		/// <summary>
		/// Identifier of class to associate with line item.
		/// </summary>
		public ItemClassIdIndexer ItemClassId {
			get { return _ItemClassId; }
			set { _ItemClassId = value; }	
		}
		
	    /// <summary>
		/// Number of line items.
	    /// </summary>
        [Description("Number of line items.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public int ItemCount {
            // Browsable(false) and Hidden keep ItemCount out of the property grid and out of
            // designer-generated code, so it is only ever set at run time.
            get {
                int retval = obj.ax();
				return retval;
            }
            // The value reaches obj through an ibq42r cast. A failed cast throws
            // InvalidCastException, which this catch does not convert.
            set {
				try {
					((ibq42r)obj).n(value);
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
		private ItemDescriptionIndexer _ItemDescription;
		/// <summary>
		/// Description for this line item.
		/// </summary>
		public ItemDescriptionIndexer ItemDescription {
			get { return _ItemDescription; }
			set { _ItemDescription = value; }	
		}
		
		private ItemGroupNameIndexer _ItemGroupName;
		/// <summary>
		/// Name of inventory item group grouping line items.
		/// </summary>
		public ItemGroupNameIndexer ItemGroupName {
			get { return _ItemGroupName; }
			set { _ItemGroupName = value; }	
		}
		
		private ItemGroupIdIndexer _ItemGroupId;
		/// <summary>
		/// Identifier of inventory item group grouping line items.
		/// </summary>
		public ItemGroupIdIndexer ItemGroupId {
			get { return _ItemGroupId; }
			set { _ItemGroupId = value; }	
		}
		
		private ItemQuantityIndexer _ItemQuantity;
		/// <summary>
		/// Quantity purchased.
		/// </summary>
		public ItemQuantityIndexer ItemQuantity {
			get { return _ItemQuantity; }
			set { _ItemQuantity = value; }	
		}
		
		private ItemRateIndexer _ItemRate;
		/// <summary>
		/// Rate of line item (value * quantity purchased).
		/// </summary>
		public ItemRateIndexer ItemRate {
			get { return _ItemRate; }
			set { _ItemRate = value; }	
		}
		
		private ItemRatePercentIndexer _ItemRatePercent;
		/// <summary>
		/// Rate percent of line item (percent of total).
		/// </summary>
		public ItemRatePercentIndexer ItemRatePercent {
			get { return _ItemRatePercent; }
			set { _ItemRatePercent = value; }	
		}
		
		private ItemPriceLevelIdIndexer _ItemPriceLevelId;
		/// <summary>
		/// Identfier of price level for line item.
		/// </summary>
		public ItemPriceLevelIdIndexer ItemPriceLevelId {
			get { return _ItemPriceLevelId; }
			set { _ItemPriceLevelId = value; }	
		}
		
		private ItemPriceLevelNameIndexer _ItemPriceLevelName;
		/// <summary>
		/// Name of price level for line item.
		/// </summary>
		public ItemPriceLevelNameIndexer ItemPriceLevelName {
			get { return _ItemPriceLevelName; }
			set { _ItemPriceLevelName = value; }	
		}
		
		private ItemTaxCodeIdIndexer _ItemTaxCodeId;
		/// <summary>
		/// Identifier of sales tax code for line item.
		/// </summary>
		public ItemTaxCodeIdIndexer ItemTaxCodeId {
			get { return _ItemTaxCodeId; }
			set { _ItemTaxCodeId = value; }	
		}
		
		private ItemTaxCodeNameIndexer _ItemTaxCodeName;
		/// <summary>
		/// Name of sales tax code for line item.
		/// </summary>
		public ItemTaxCodeNameIndexer ItemTaxCodeName {
			get { return _ItemTaxCodeName; }
			set { _ItemTaxCodeName = value; }	
		}
		
		private ItemServiceDateIndexer _ItemServiceDate;
		/// <summary>
		/// Service date for line item.
		/// </summary>
		public ItemServiceDateIndexer ItemServiceDate {
			get { return _ItemServiceDate; }
			set { _ItemServiceDate = value; }	
		}
		
	    /// <summary>
		/// Balance remaining.
	    /// </summary>
        [Description("Balance remaining.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public int BalanceRemaining {
            get {
                int retval = obj.GetBalanceRemaining();
				return retval;
            }
        }
		
	    /// <summary>
		/// Address to bill to.
	    /// </summary>
        [Description("Address to bill to.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string BillingAddress {
            get {
                string retval = ibq42d.a(obj.s());
				return retval;
            }
            set {
				try {
					obj.q(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// A reference to the customer or customer job.
	    /// </summary>
        [Description("A reference to the customer or customer job.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string CustomerName {
            get {
                string retval = ibq42d.a(obj.ap());
				return retval;
            }
            set {
				try {
					obj.j(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// A reference to the customer or customer job.
	    /// </summary>
        [Description("A reference to the customer or customer job.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string CustomerId {
            get {
                string retval = ibq42d.a(obj.@as());
				return retval;
            }
            set {
				try {
					obj.n(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to message to appear to customer.
	    /// </summary>
        [Description("Reference to message to appear to customer.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string CustomerMessageName {
            get {
                string retval = ibq42d.a(obj.ab());
				return retval;
            }
            set {
				try {
					obj.l(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to message to appear to customer.
	    /// </summary>
        [Description("Reference to message to appear to customer.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string CustomerMessageId {
            get {
                string retval = ibq42d.a(obj.ad());
				return retval;
            }
            set {
				try {
					obj.v(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Date when payment is due.
	    /// </summary>
        [Description("Date when payment is due.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string DueDate {
            get {
                string retval = ibq42d.a(obj.r());
				return retval;
            }
            set {
				try {
					obj.z(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// If true, this invoice includes a finance charge.
	    /// </summary>
        [Description("If true, this invoice includes a finance charge.")]
        [Category("Invoice")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public bool IsFinanceCharge {
            get {
                bool retval = obj.GetIsFinanceCharge();
				return retval;
            }
        }
		
	    /// <summary>
		/// Indicates whether this invoice has been paid.
	    /// </summary>
        [Description("Indicates whether this invoice has been paid.")]
        [Category("Invoice")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public bool IsPaid {
            get {
                bool retval = obj.GetIsPaid();
				return retval;
            }
        }
		
	    /// <summary>
		/// If true, this transaction has not been completed.
	    /// </summary>
        [Description("If true, this transaction has not been completed.")]
        [Category("Invoice")]
		[DefaultValue(false)]
		[Browsable(true)]
        public bool IsPending {
            get {
                bool retval = obj.GetIsPending();
				return retval;
            }
            set {
				try {
					obj.SetIsPending(value);
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Whether this transaction is to be printed.
	    /// </summary>
        [Description("Whether this transaction is to be printed.")]
        [Category("Invoice")]
		[DefaultValue(false)]
		[Browsable(true)]
        public bool IsToBePrinted {
            get {
                bool retval = obj.n();
				return retval;
            }
            set {
				try {
					((ibq42a5)obj).c(value);
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Linked Transaction property: Number of linked transactions.
	    /// </summary>
        [Description("Linked Transaction property: Number of linked transactions.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public int LinkedTxnCount {
            // Read-only. LinkedTxnCount has no setter, and the LinkedTxn* indexers below have
            // getters only.
            get {
                int retval = obj.ay();
				return retval;
            }
        }
		
		private LinkedTxnAmountIndexer _LinkedTxnAmount;
		/// <summary>
		/// Linked Transaction property: Monetary amount the transaction added to the customer's balance for an invoice or credit memo, or reduced for a payment, expressed in the currency of the customer.
		/// </summary>
		public LinkedTxnAmountIndexer LinkedTxnAmount {
			get { return _LinkedTxnAmount; }
			set { _LinkedTxnAmount = value; }	
		}
		
		private LinkedTxnDateIndexer _LinkedTxnDate;
		/// <summary>
		/// Linked Transaction property: Date of the transaction.
		/// </summary>
		public LinkedTxnDateIndexer LinkedTxnDate {
			get { return _LinkedTxnDate; }
			set { _LinkedTxnDate = value; }	
		}
		
		private LinkedTxnIdIndexer _LinkedTxnId;
		/// <summary>
		/// Linked Transaction property: Identifier for the transaction.
		/// </summary>
		public LinkedTxnIdIndexer LinkedTxnId {
			get { return _LinkedTxnId; }
			set { _LinkedTxnId = value; }	
		}
		
		private LinkedTxnLinkTypeIndexer _LinkedTxnLinkType;
		/// <summary>
		/// Linked Transaction property: Link type.
		/// </summary>
		public LinkedTxnLinkTypeIndexer LinkedTxnLinkType {
			get { return _LinkedTxnLinkType; }
			set { _LinkedTxnLinkType = value; }	
		}
		
		private LinkedTxnRefNumberIndexer _LinkedTxnRefNumber;
		/// <summary>
		/// Linked Transaction property: Reference number.
		/// </summary>
		public LinkedTxnRefNumberIndexer LinkedTxnRefNumber {
			get { return _LinkedTxnRefNumber; }
			set { _LinkedTxnRefNumber = value; }	
		}
		
		private LinkedTxnTypeIndexer _LinkedTxnType;
		/// <summary>
		/// Linked Transaction property: Transaction type.
		/// </summary>
		public LinkedTxnTypeIndexer LinkedTxnType {
			get { return _LinkedTxnType; }
			set { _LinkedTxnType = value; }	
		}
		
	    /// <summary>
		/// Indicates whether to include linked transactions in the response.
	    /// </summary>
        [Description("Indicates whether to include linked transactions in the response.")]
        [Category("Invoice")]
		[DefaultValue(false)]
		[Browsable(true)]
        public bool IncludeLinkedTxns {
            get {
                bool retval = obj.a2();
				return retval;
            }
            set {
				try {
					((ibq42b)obj).d(value);
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Memo to appear on internal reports only.
	    /// </summary>
        [Description("Memo to appear on internal reports only.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string Memo {
            get {
                string retval = ibq42d.a(obj.z());
				return retval;
            }
            set {
				try {
					obj.r(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// P.O. number.
	    /// </summary>
        [Description("P.O. number.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string PONumber {
            get {
                string retval = ibq42d.a(obj.GetPONumber());
				return retval;
            }
            set {
				try {
					obj.SetPONumber(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Request aggregate for an Add.
	    /// </summary>
        [Description("Request aggregate for an Add.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public string QBAddRequestAggregate {
            get {
                string retval = ibq42d.a(obj.bh());
				return retval;
            }
        }
		
	    /// <summary>
		/// The last XML response aggregate received from QuickBooks.
	    /// </summary>
        [Description("The last XML response aggregate received from QuickBooks.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string QBResponseAggregate {
            get {
                string retval = ibq42d.a(obj.bm());
				return retval;
            }
            set {
				try {
					obj.cx(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// An aggregate consisting of various QuickBooks connection properties.
	    /// </summary>
        [Description("An aggregate consisting of various QuickBooks connection properties.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string QBConnectionString {
            get {
                string retval = ibq42d.a(obj.bw());
				return retval;
            }
            set {
				try {
					obj.aw(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// The file currently open in QuickBooks.
	    /// </summary>
        [Description("The file currently open in QuickBooks.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public string QBOpenCompanyFile {
            get {
                string retval = ibq42d.a(obj.bv());
				return retval;
            }
        }
		
	    /// <summary>
		/// The mode of connection to QuickBooks.
	    /// </summary>
        [Description("The mode of connection to QuickBooks.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[Browsable(true)]
        public InvoiceQBConnectionModes QBConnectionMode {
            // C# enum casts do not validate. An int from obj with no matching
            // InvoiceQBConnectionModes member still comes back as that numeric value, and any enum
            // value set here is passed on as its integer.
            get {
                InvoiceQBConnectionModes retval = (InvoiceQBConnectionModes) obj.b5();
				return retval;
            }
            set {
				try {
					obj.ar((int) value);
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// The Id of the next message to be sent to QuickBooks.
	    /// </summary>
        [Description("The Id of the next message to be sent to QuickBooks.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public string QBRequestId {
            get {
                string retval = ibq42d.a(obj.bt());
				return retval;
            }
            set {
				try {
					obj.av(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// The version of QBXML used in the outgoing message.
	    /// </summary>
        [Description("The version of QBXML used in the outgoing message.")]
        [Category("Invoice")]
		[DefaultValue("3.0")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public string QBXMLVersion {
            // DefaultValue("3.0") only tells the designer what counts as the default. The
            // constructor does not set this property.
            get {
                string retval = ibq42d.a(obj.bz());
				return retval;
            }
            set {
				try {
					obj.cu(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Request aggregate for an Update.
	    /// </summary>
        [Description("Request aggregate for an Update.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public string QBUpdateRequestAggregate {
            get {
                string retval = ibq42d.a(obj.bq());
				return retval;
            }
        }
		
	    /// <summary>
		/// An alphanumerical identifier generated by the server.
	    /// </summary>
        [Description("An alphanumerical identifier generated by the server.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public string RefId {
            get {
                string retval = ibq42d.a(obj.aj());
				return retval;
            }
        }
		
	    /// <summary>
		/// Reference number for the transaction.
	    /// </summary>
        [Description("Reference number for the transaction.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string RefNumber {
            get {
                string retval = ibq42d.a(obj.l());
				return retval;
            }
            set {
				try {
					obj.p(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to (initials of) sales rep.
	    /// </summary>
        [Description("Reference to (initials of) sales rep.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string SalesRepName {
            get {
                string retval = ibq42d.a(obj.ag());
				return retval;
            }
            set {
				try {
					obj.aa(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to (initials of) sales rep.
	    /// </summary>
        [Description("Reference to (initials of) sales rep.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string SalesRepId {
            get {
                string retval = ibq42d.a(obj.ai());
				return retval;
            }
            set {
				try {
					obj.s(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Total amount of sales tax.
	    /// </summary>
        [Description("Total amount of sales tax.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public int SalesTaxTotal {
            get {
                int retval = obj.t();
				return retval;
            }
        }
		
	    /// <summary>
		/// Date of shipping.
	    /// </summary>
        [Description("Date of shipping.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string ShipDate {
            get {
                string retval = ibq42d.a(obj.q());
				return retval;
            }
            set {
				try {
					obj.x(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to preferred method of shipping.
	    /// </summary>
        [Description("Reference to preferred method of shipping.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string ShipMethodName {
            get {
                string retval = ibq42d.a(obj.p());
				return retval;
            }
            set {
				try {
					obj.k(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to preferred method of shipping.
	    /// </summary>
        [Description("Reference to preferred method of shipping.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string ShipMethodId {
            get {
                string retval = ibq42d.a(obj.aq());
				return retval;
            }
            set {
				try {
					obj.y(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Address to ship to.
	    /// </summary>
        [Description("Address to ship to.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string ShippingAddress {
            get {
                string retval = ibq42d.a(obj.av());
				return retval;
            }
            set {
				try {
					obj.m(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Gross subtotal; doesn't count taxes/amount already paid.
	    /// </summary>
        [Description("Gross subtotal; doesn't count taxes/amount already paid.")]
        [Category("Invoice")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        public int Subtotal {
            get {
                int retval = obj.m();
				return retval;
            }
        }
		
	    /// <summary>
		/// Reference to detailed taxation information.
	    /// </summary>
        [Description("Reference to detailed taxation information.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string TaxItemName {
            get {
                string retval = ibq42d.a(obj.al());
				return retval;
            }
            set {
				try {
					obj.o(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to detailed taxation information.
	    /// </summary>
        [Description("Reference to detailed taxation information.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string TaxItemId {
            get {
                string retval = ibq42d.a(obj.ar());
				return retval;
            }
            set {
				try {
					obj.i(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to terms of payment.
	    /// </summary>
        [Description("Reference to terms of payment.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string TermsName {
            get {
                string retval = ibq42d.a(obj.GetTermsName());
				return retval;
            }
            set {
				try {
					obj.SetTermsName(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Reference to terms of payment.
	    /// </summary>
        [Description("Reference to terms of payment.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string TermsId {
            get {
                string retval = ibq42d.a(obj.GetTermsId());
				return retval;
            }
            set {
				try {
					obj.SetTermsId(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
	    /// <summary>
		/// Date of transaction.
	    /// </summary>
        [Description("Date of transaction.")]
        [Category("Invoice")]
		[DefaultValue("")]
		[Browsable(true)]
        public string TransactionDate {
            get {
                string retval = ibq42d.a(obj.w());
				return retval;
            }
            set {
				try {
					obj.u(ibq42d.a(value));
				} catch (ibq42ez e) {
					throw new IBizQBInvoiceException(e);
				}
            }
        }
		
		/// <summary>
		/// For internal use only.
		/// </summary>
        public string Config(string configurationString) {
			// Passes the configuration string to obj and returns obj's answer. An ibq42ez from obj
			// is converted to IBizQBInvoiceException.
			try {
				return ibq42d.a(obj.by(ibq42d.a(configurationString)));
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Adds an invoice object to QuickBooks. 
		/// </summary>
		public void Add() {
			// Every public method in this class delegates to one call on obj. Each converts
			// ibq42ez to IBizQBInvoiceException, while any other exception type passes through
			// unchanged.
			try {
				obj.dn();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Deletes an Invoice object in QuickBooks. 
		/// </summary>
		public void Delete() {
			try {
				obj.bn();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Gets an Invoice Object from QuickBooks
		/// </summary>
		public void Get(string id) {
			// The id goes to obj as given. This method adds no check for null or empty input.
			try {
				obj.cv(ibq42d.a(id));
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Resets any property values to their default values. 
		/// </summary>
		public void Reset() {
			// Only obj is reset. The indexer wrappers and event subscriptions on this control are
			// left as they are.
			try {
				obj.a();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Opens the QuickBooks connection. An error may be returned if for instance the target file is currently open or QB is not running. 
		/// </summary>
		public void OpenQBConnection() {
			try {
				obj.b1();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Closes the QuickBooks Connection. 
		/// </summary>
		public void CloseQBConnection() {
			try {
				obj.b2();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Imports an Invoice Account. 
		/// </summary>
		public void AXMImport(string XMLData) {
			// The XML text goes to obj unparsed by this class. Any rejection surfaces as
			// IBizQBInvoiceException.
			try {
				obj.an(ibq42d.a(XMLData));
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Exports an Invoice object.
		/// </summary>
		public string AXMExport() {
			try {
				return ibq42d.a(obj.a3());
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Processes a Web Connector request. For internal use only.
		/// </summary>
		public void WebExport() {
			try {
				obj.bk();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Checks the QuickBooks responses. 
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			// Returns obj's answer for the given request id as a string.
			try {
				return ibq42d.a(obj.at(ibq42d.a(requestId)));
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Returns the the value of custom fields.
		/// </summary>
		public string GetCustomField(string fieldName) {
			try {
				return ibq42d.a(obj.ao(ibq42d.a(fieldName)));
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Sets the value of custom fields.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			// Both name and value are passed to obj together in one call.
			try {
				obj.b(ibq42d.a(fieldName), ibq42d.a(fieldValue));
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Cancels any asynchronous action. 
		/// </summary>
		public void Cancel() {
			try {
				obj.az();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Updates the record specified by id.
		/// </summary>
		public void Update() {
			try {
				obj.@do();
			} catch (ibq42ez e) {
				throw new IBizQBInvoiceException(e);
			}
		}
		
		
		/// <summary>
		/// Indexed property for ItemName.
		/// </summary>
		public class ItemNameIndexer {
			/// <summary>
			/// Each indexer holds the same obj as the owning Invoice. Reads and writes through it
			/// act on that control's state, not on a separate store.
			/// </summary>
			private ibq42es obj;
			
			/// <summary>
			/// The parameter is typed Object but must be an ibq42es. Anything else throws
			/// InvalidCastException here, at construction time.
			/// </summary>
			internal ItemNameIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Name of service or inventory item sold.
			/// </summary>
			public string this[int index] {
				// The index is passed to obj unchecked. Range rules, and what happens for a
				// negative index or one past ItemCount, are decided by obj and come back as
				// IBizQBInvoiceException.
				get {
					try {
						// This read goes through an ibq42r cast of obj, while the matching write
						// below calls obj directly.
						return ibq42d.a(((ibq42r)obj).x(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.t(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemId.
		/// </summary>
		public class ItemIdIndexer {
			private ibq42es obj;
			
			internal ItemIdIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Identifier of service or inventory item sold.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).r(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.l(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemAmount.
		/// </summary>
		public class ItemAmountIndexer {
			private ibq42es obj;
			
			internal ItemAmountIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Amount (rate * quantity) of line item.
			/// </summary>
			public int this[int index] {
				// Amounts, quantities, rates and rate percents are exchanged as int in both
				// directions, with no conversion in this class.
				get {
					try {
						return obj.ao(index);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.e(index, value);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemClassName.
		/// </summary>
		public class ItemClassNameIndexer {
			private ibq42es obj;
			
			internal ItemClassNameIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Name of class to associate with line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).aa(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.k(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemClassId.
		/// </summary>
		public class ItemClassIdIndexer {
			private ibq42es obj;
			
			internal ItemClassIdIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Identifier of class to associate with line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.ak(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.n(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemDescription.
		/// </summary>
		public class ItemDescriptionIndexer {
			private ibq42es obj;
			
			internal ItemDescriptionIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Description for this line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.aq(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.j(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemGroupName.
		/// </summary>
		public class ItemGroupNameIndexer {
			private ibq42es obj;
			
			internal ItemGroupNameIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Name of inventory item group grouping line items.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).l(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.w(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemGroupId.
		/// </summary>
		public class ItemGroupIdIndexer {
			private ibq42es obj;
			
			internal ItemGroupIdIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Identifier of inventory item group grouping line items.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).u(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.o(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemQuantity.
		/// </summary>
		public class ItemQuantityIndexer {
			private ibq42es obj;
			
			internal ItemQuantityIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Quantity purchased.
			/// </summary>
			public int this[int index] {
				get {
					try {
						return obj.ap(index);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.b(index, value);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemRate.
		/// </summary>
		public class ItemRateIndexer {
			private ibq42es obj;
			
			internal ItemRateIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Rate of line item (value * quantity purchased).
			/// </summary>
			public int this[int index] {
				get {
					try {
						return obj.an(index);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.c(index, value);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemRatePercent.
		/// </summary>
		public class ItemRatePercentIndexer {
			private ibq42es obj;
			
			internal ItemRatePercentIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Rate percent of line item (percent of total).
			/// </summary>
			public int this[int index] {
				get {
					try {
						return ((ibq42r)obj).m(index);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.f(index, value);
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemPriceLevelId.
		/// </summary>
		public class ItemPriceLevelIdIndexer {
			private ibq42es obj;
			
			internal ItemPriceLevelIdIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Identfier of price level for line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.ad(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.i(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemPriceLevelName.
		/// </summary>
		public class ItemPriceLevelNameIndexer {
			private ibq42es obj;
			
			internal ItemPriceLevelNameIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Name of price level for line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.ah(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.p(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemTaxCodeId.
		/// </summary>
		public class ItemTaxCodeIdIndexer {
			private ibq42es obj;
			
			internal ItemTaxCodeIdIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Identifier of sales tax code for line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.am(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.v(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemTaxCodeName.
		/// </summary>
		public class ItemTaxCodeNameIndexer {
			private ibq42es obj;
			
			internal ItemTaxCodeNameIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Name of sales tax code for line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).y(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.q(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for ItemServiceDate.
		/// </summary>
		public class ItemServiceDateIndexer {
			private ibq42es obj;
			
			internal ItemServiceDateIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Service date for line item.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.ab(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
				set {
					try {
						obj.s(index, ibq42d.a(value));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for LinkedTxnAmount.
		/// </summary>
		public class LinkedTxnAmountIndexer {
			private ibq42es obj;
			
			internal LinkedTxnAmountIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Linked Transaction property: Monetary amount the transaction added to the customer's balance for an invoice or credit memo, or reduced for a payment, expressed in the currency of the customer.
			/// </summary>
			public string this[int index] {
				// Getter only. Linked-transaction values can be read but not assigned through
				// these indexers.
				get {
					try {
						return ibq42d.a(((ibq42r)obj).v(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for LinkedTxnDate.
		/// </summary>
		public class LinkedTxnDateIndexer {
			private ibq42es obj;
			
			internal LinkedTxnDateIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Linked Transaction property: Date of the transaction.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.ae(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for LinkedTxnId.
		/// </summary>
		public class LinkedTxnIdIndexer {
			private ibq42es obj;
			
			internal LinkedTxnIdIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Linked Transaction property: Identifier for the transaction.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.ai(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for LinkedTxnLinkType.
		/// </summary>
		public class LinkedTxnLinkTypeIndexer {
			private ibq42es obj;
			
			internal LinkedTxnLinkTypeIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Linked Transaction property: Link type.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).o(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for LinkedTxnRefNumber.
		/// </summary>
		public class LinkedTxnRefNumberIndexer {
			private ibq42es obj;
			
			internal LinkedTxnRefNumberIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Linked Transaction property: Reference number.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(((ibq42r)obj).p(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
		/// <summary>
		/// Indexed property for LinkedTxnType.
		/// </summary>
		public class LinkedTxnTypeIndexer {
			private ibq42es obj;
			
			internal LinkedTxnTypeIndexer(Object obj) {
				this.obj = (ibq42es) obj;
			}
			/// <summary>
			/// Linked Transaction property: Transaction type.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.aj(index));
					} catch (ibq42ez e) {
						throw new IBizQBInvoiceException(e);
					}
				}
			}
		}
		
	}
}
