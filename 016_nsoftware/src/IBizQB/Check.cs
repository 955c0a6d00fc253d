namespace nsoftware.IBizQB
{
	using System;
	using System.Drawing.Design;
	using System.ComponentModel;
    using System.Windows.Forms;
	using System.Web.UI;
	using nsoftware.core;
	using nsoftware.core.j2cs;

	// CheckErrorEventArgs is the event arguments class for the Error event.
	///<summary>Information about errors during data delivery.</summary>
	///<remarks>This event is fired in case of exceptions during the QuickBooks connection.</remarks>
	#pragma warning disable 1591
	public class CheckErrorEventArgs : EventArgs
	{
		///<summary>The QuickBooks error code.</summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}
		/// <summary>
		/// Public so that Check can assign it when raising OnError; ErrorCode only reads it.
		/// </summary>
		public int _ErrorCode;
		
		///<summary>The QuickBooks status code.</summary>
		public string StatusCode
		{
			get
			{
				return _StatusCode;
			}
		}
		public string _StatusCode;
		
		///<summary>A description of the error.</summary>
		public string Description
		{
			get
			{
				return _Description;
			}
		}
		public string _Description;
	}

	// CheckStatusEventArgs is the event arguments class for the Status event.
	///<summary>Shows the progress of the QuickBooks connection.</summary>
	#pragma warning disable 1591
	public class CheckStatusEventArgs : EventArgs
	{
		///<summary>The text of the status message.</summary>
		public string Message
		{
			get
			{
				return _Message;
			}
		}
		/// <summary>
		/// Assigned by Check when raising OnStatus.
		/// </summary>
		public string _Message;
	}

	// CheckWarningEventArgs is the event arguments class for the Warning event.
	///<summary>Fired when a warning occurs.</summary>
	///<remarks>The Code parameter is a number identifying the type of warning; Description is a description of the warning condition.</remarks>
	#pragma warning disable 1591
	public class CheckWarningEventArgs : EventArgs
	{
		///<summary>A code indicating the type of warning.</summary>
		public int Code
		{
			get
			{
				return _Code;
			}
		}
		/// <summary>
		/// Assigned by Check when raising OnWarning.
		/// </summary>
		public int _Code;
		
		///<summary>A description of the warning.</summary>
		public string Description
		{
			get
			{
				return _Description;
			}
		}
		public string _Description;
	}


	#pragma warning disable 1591
	//summary Used internally
	public class AboutCheckTypeEditor : UITypeEditor
	{	
		public AboutCheckTypeEditor()
		{
		}

		/// <summary>
		/// Modal only when a designer context is supplied. Otherwise the base UITypeEditor style is
		/// returned.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if(context != null) 
			{
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}

		/// <summary>
		/// Shows a message box and returns "", matching the About getter, so editing never changes
		/// the value.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			string s = "Check Class Property Editor";
			MessageBox.Show(s, "About...", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return "";
		}
	}
	#pragma warning restore 1591

	// Check encapsulates the required methods and parameters
	// to create a QuickBooks check.
	///<summary>
	///Builds a QuickBooks check and communicates it to QuickBooks.
	///</summary>
	#pragma warning disable 1591
	[DefaultEvent("OnWarning")]
    [LicenseProvider(typeof(CheckExtraValues))]
	public class Check : System.Web.UI.Control,ibq42dg
	{
		/// <summary>
		/// Holds all check state. Every property, indexer and method on Check forwards to it.
		/// LicenseManager.Validate reads the LicenseProvider attribute on this class to find
		/// CheckExtraValues.
		/// </summary>
		internal ibq42b8 obj;

		/// <summary>
		/// One static key shared by all instances. LockContext and UnlockContext must receive this
		/// same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// {0} receives this.ToString(), {1} the control ID and {2} the banner text.
		/// </summary>
		private static string aspxRenderTemplate = 
            "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";

		private System.ComponentModel.License lob;
		/// <summary>
		/// HttpContext.Current is null outside an ASP.NET request, for example in a designer or a
		/// plain process.
		/// </summary>
		private static object GetHttpContextBase()
		{
            object httpContext = System.Web.HttpContext.Current;
			return httpContext;
		}

		/// <summary>
		/// Any exception while reading HttpContext.Current becomes null, so callers treat that case
		/// the same as being outside a request.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
			  return GetHttpContextBase();
			}
			catch {}
			return null;
		}

		private static bool FromLocalHostBase()
		{
			object o = GetHttpContext();
			if (o != null)
			try
			{
				System.Web.HttpContext hc = (System.Web.HttpContext)o;            
				// Only AddressList[0] is compared. If the list is empty, the indexer throws, the
				// catch below absorbs it, and the result is false.
				System.Net.IPAddress localhost = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0];          
				if (hc.Request.UserHostAddress.Equals(localhost.ToString()))
					return true;
				else if (hc.Request.UserHostAddress.StartsWith("127.0.0."))
					return true;
			}		
			catch (System.Exception) {};
			return false;
		}

		/// <summary>
		/// Second guard, so no exception from the local-host test can escape into the constructor.
		/// </summary>
		private static bool FromLocalHost()
		{
			try
			{
				return FromLocalHostBase();
			}
			catch {	return false; }
		}

		///<summary>Creates a new instance of Check.</summary>
		public Check() : this(null, null) {}
		///<summary>Creates a new instance of Check.</summary>
		public Check(IContainer container) : this(container, null) {}
		///<summary>Creates a new instance of Check.</summary>
		public Check(string initstr) : this(null, initstr) {}
		///<summary>Creates a new instance of Check.</summary>
		public Check(IContainer container, string initstr)
		{
			// Registering with the container makes this component part of the container's
			// disposal.
			if (container != null)
			{
				container.Add(this);
			}
			// An ibq42ez thrown anywhere in this block is swallowed. Any indexer or default not
			// yet assigned at that point stays unset, and licensing below still runs.
			try
			{
				// Every indexer below receives this same obj, so they all read and write one
				// shared check state.
				obj = new ibq42b8(this, this);
				ExpenseAccountName = new ExpenseAccountNameIndexer(obj);
				ExpenseAccountId = new ExpenseAccountIdIndexer(obj);
				ExpenseAmount = new ExpenseAmountIndexer(obj);
				ExpenseClassName = new ExpenseClassNameIndexer(obj);
				ExpenseClassId = new ExpenseClassIdIndexer(obj);
				ExpenseCustomerName = new ExpenseCustomerNameIndexer(obj);
				ExpenseCustomerId = new ExpenseCustomerIdIndexer(obj);
				ExpenseMemo = new ExpenseMemoIndexer(obj);
				ExpenseBillableStatus = new ExpenseBillableStatusIndexer(obj);
				ItemName = new ItemNameIndexer(obj);
				ItemId = new ItemIdIndexer(obj);
				ItemAmount = new ItemAmountIndexer(obj);
				ItemClassName = new ItemClassNameIndexer(obj);
				ItemClassId = new ItemClassIdIndexer(obj);
				ItemCost = new ItemCostIndexer(obj);
				ItemCustomerName = new ItemCustomerNameIndexer(obj);
				ItemCustomerId = new ItemCustomerIdIndexer(obj);
				ItemDescription = new ItemDescriptionIndexer(obj);
				ItemGroupName = new ItemGroupNameIndexer(obj);
				ItemGroupId = new ItemGroupIdIndexer(obj);
				ItemQuantity = new ItemQuantityIndexer(obj);
				ItemBillableStatus = new ItemBillableStatusIndexer(obj);
				
				// initialize property defaults
				obj.SetAccountId(ibq42d.a(""));
				// Together with the call above, these are the same members the property setters
				// use. They put AccountId, AccountName, Address, IsToBePrinted, Memo, PayeeId,
				// PayeeName, QBResponseAggregate, QBConnectionString, QBConnectionMode, RefNumber
				// and TransactionDate at the values in their DefaultValue attributes. QBRequestId
				// and QBXMLVersion are not set here.
				obj.SetAccountName(ibq42d.a(""));
				obj.SetAddress(ibq42d.a(""));
				obj.SetIsToBePrinted(false);
				obj.SetMemo(ibq42d.a(""));
				obj.SetPayeeId(ibq42d.a(""));
				obj.SetPayeeName(ibq42d.a(""));
				obj.cx(ibq42d.a(""));
				obj.aw(ibq42d.a(""));
				obj.ar(0);
				obj.SetRefNumber(ibq42d.a(""));
				obj.SetTransactionDate(ibq42d.a(""));
			}
			catch (ibq42ez) { }

			// Type.GetType("Mono.Runtime") returns non-null only under Mono, and in that case
			// every license step below is skipped.
			Type licType = Type.GetType("Mono.Runtime");
			if (licType == null)
			{
				// An explicit initialization string is used instead of any LicenseManager lookup.
				// The local-host and HttpContext checks below are then not consulted.
				if (initstr != null)
				{
					ibq42ba.a(32, typeof(Check), initstr);
				}
				else if (!FromLocalHost())
				{
					// Reached only for a caller that FromLocalHost does not count as this machine.
					// Inside a live request at runtime, validation runs under a substituted
					// license context. Otherwise, with no request or at design time, the default
					// context is used and the License it returns is kept in lob.
					if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
					{
						// LicenseManager.CurrentContext is process-wide. Locking on
						// typeof(LicenseManager) keeps concurrent requests from swapping or
						// restoring the context in the middle of another request's validation.
						lock(typeof(LicenseManager))
						{
							LicenseContext old = LicenseManager.CurrentContext;
							try
							{
								// The setter of CurrentContext throws while the context is locked.
								// So the swap must come before LockContext, and the restore must
								// come after UnlockContext.
								LicenseManager.CurrentContext = new ibq42gc();
								LicenseManager.LockContext(licenseManagerLock);
								// The License returned here is not stored, so lob stays null on
								// this path and MyDispose has nothing to release for it.
								LicenseManager.Validate(typeof(Check), this);
							}
							catch (Exception)
							{
								// A failed validation is not rethrown. licenseResult starts at 0
								// and is passed by reference to ibq42ba.a together with the
								// component type.
								int licenseResult = 0;
								ibq42ba.a(32, typeof(Check), ref licenseResult);
							}
							finally
							{
								// Runs on success and on failure, so the global context is always
								// unlocked and restored before the lock on LicenseManager is
								// released. UnlockContext needs the same key object that
								// LockContext was given.
								LicenseManager.UnlockContext(licenseManagerLock);
								LicenseManager.CurrentContext = old;
							}
						}
					}
					else
					{
						// Kept so that MyDispose can release it.
						lob = LicenseManager.Validate(typeof(Check), this);
					}
				}
			}
		}

		/// <summary>
		/// lob is released and nulled first, so a repeated Dispose does not release it twice.
		/// obj.Dispose is called on every call.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			obj.Dispose();
		}
		
		///<summary>Dispose Check.</summary>
		public override void Dispose()
		{
			// The finally makes base.Dispose run even if releasing lob or obj throws.
			try
			{ MyDispose(); }
			finally
			{ base.Dispose(); }
		}
		/// <summary>
		/// The banner is written only when there is no HttpContext, as on a design surface. During
		/// a real request this control renders nothing.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
			if (System.Web.HttpContext.Current == null)
			{
				output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from /n software - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
			}
		}

		#region "Properties"
		
		/// <summary>
		/// The getter always returns "" and the setter ignores its value. The Editor attribute
		/// makes a property grid open AboutCheckTypeEditor for this entry.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[EditorAttribute(typeof(nsoftware.IBizQB.AboutCheckTypeEditor), typeof(UITypeEditor))]
		public string About
		{
			get
			{
				string s = "";
				return s;
			}
			set
			{
			}
		}
		
		// Check Class Events
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, CheckErrorEventArgs e);
		/// <summary>Shows the progress of the QuickBooks connection.</summary>
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;
		public delegate void OnStatusHandler(object sender, CheckStatusEventArgs e);
		/// <summary>Fired when a warning occurs.</summary>
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;
		public delegate void OnWarningHandler(object sender, CheckWarningEventArgs e);
		/// <summary>
		/// These explicit ibq42da members raise the public events. With no handler attached, they
		/// do nothing.
		/// </summary>
		void ibq42da.b(int errorCode, ibq42d description)
		{
			if (OnError != null)
			{
				// _StatusCode is never assigned here, so OnError handlers always see StatusCode as
				// null.
				CheckErrorEventArgs e = new IBizQB.CheckErrorEventArgs();
				e._ErrorCode = errorCode;
				e._Description = ibq42d.a(description);
				// An exception from a handler is wrapped in ibq42ez and rethrown, unless obj.ea()
				// is true, in which case it is dropped.
				try
				{
					OnError(this, e);
				}
				catch (Exception ex_event)
				{
					ibq42ez ex = new ibq42ez(ex_event);
					if (!obj.ea()) throw ex;
				}
			}
		}
		void ibq42da.a(ibq42d message)
		{
			if (OnStatus != null)
			{
				CheckStatusEventArgs e = new IBizQB.CheckStatusEventArgs();
				e._Message = ibq42d.a(message);
				try
				{
					// Handler exceptions follow the same rethrow rule as in OnError.
					OnStatus(this, e);
				}
				catch (Exception ex_event)
				{
					ibq42ez ex = new ibq42ez(ex_event);
					if (!obj.ea()) throw ex;
				}
				return;
			}
		}
		void ibq42da.a(int code, ibq42d description)
		{
			if (OnWarning != null)
			{
				CheckWarningEventArgs e = new IBizQB.CheckWarningEventArgs();
				e._Code = code;
				e._Description = ibq42d.a(description);
				try
				{
					// Handler exceptions follow the same rethrow rule as in OnError.
					OnWarning(this, e);
				}
				catch (Exception ex_event)
				{
					ibq42ez ex = new ibq42ez(ex_event);
					if (!obj.ea()) throw ex;
				}
			}
		}
		/// <summary>Reference to account from which funds are being drawn.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Reference to account from which funds are being drawn.")]
		[Browsable(true)]
		public string AccountId
		{
			get
			{
				string s = ibq42d.a(obj.GetAccountId());
				return s;
			}
			set
			{
				// An ibq42ez from obj reaches callers as IBizQBCheckException. Every setter,
				// indexer and method below wraps errors the same way.
				try
				{
					obj.SetAccountId(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Reference to account from which funds are being drawn.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Reference to account from which funds are being drawn.")]
		[Browsable(true)]
		public string AccountName
		{
			get
			{
				string s = ibq42d.a(obj.GetAccountName());
				return s;
			}
			set
			{
				try
				{
					obj.SetAccountName(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Address printed on the check.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Address printed on the check.")]
		[Browsable(true)]
		public string Address
		{
			get
			{
				string s = ibq42d.a(obj.GetAddress());
				return s;
			}
			set
			{
				try
				{
					obj.SetAddress(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Amount of transaction.</summary>
		[Category("Check")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Amount of transaction.")]
		[Browsable(true)]
		public int Amount
		{
			// Read-only. Nothing in this class sets it directly.
			get
			{
				int s = obj.GetAmount();
				return s;
			}
		}
		/// <summary>Info Expense info line account reference ID.</summary>
		public ExpenseAccountNameIndexer ExpenseAccountName { get; set; }
		/// <summary>Info Expense info line account reference ID.</summary>
		public ExpenseAccountIdIndexer ExpenseAccountId { get; set; }
		/// <summary>Info Expense info line amount field.</summary>
		public ExpenseAmountIndexer ExpenseAmount { get; set; }
		/// <summary>Info Expense info line class reference ID.</summary>
		public ExpenseClassNameIndexer ExpenseClassName { get; set; }
		/// <summary>Info Expense info line class reference ID.</summary>
		public ExpenseClassIdIndexer ExpenseClassId { get; set; }
		/// <summary>Expense line property: Number of expenses.</summary>
		[Category("Check")]
		[DefaultValue(0)]
		[Description("Expense line property: Number of expenses.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ExpenseCount
		{
			get
			{
				// The getter is not wrapped, so anything obj.GetExpenseCount() throws reaches the caller
				// unchanged. Every property getter follows this pattern; only setters, indexers
				// and methods wrap.
				int s = obj.GetExpenseCount();
				return s;
			}
			set
			{
				try
				{
					obj.SetExpenseCount(value);
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Info Expense info line customer reference ID.</summary>
		public ExpenseCustomerNameIndexer ExpenseCustomerName { get; set; }
		/// <summary>Info Expense info line customer reference ID.</summary>
		public ExpenseCustomerIdIndexer ExpenseCustomerId { get; set; }
		/// <summary>Info Expense info line memo field.</summary>
		public ExpenseMemoIndexer ExpenseMemo { get; set; }
		/// <summary>Info Expense info line billable status.</summary>
		public ExpenseBillableStatusIndexer ExpenseBillableStatus { get; set; }
		/// <summary>Whether this transaction is to be printed.</summary>
		[Category("Check")]
		[DefaultValue(false)]
		[Description("Whether this transaction is to be printed.")]
		[Browsable(true)]
		public bool IsToBePrinted
		{
			get
			{
				bool s = obj.GetIsToBePrinted();
				return s;
			}
			set
			{
				try
				{
					obj.SetIsToBePrinted(value);
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Memo to appear on internal reports only.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Memo to appear on internal reports only.")]
		[Browsable(true)]
		public string Memo
		{
			get
			{
				string s = ibq42d.a(obj.GetMemo());
				return s;
			}
			set
			{
				try
				{
					obj.SetMemo(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Reference to payee of check.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Reference to payee of check.")]
		[Browsable(true)]
		public string PayeeId
		{
			get
			{
				string s = ibq42d.a(obj.GetPayeeId());
				return s;
			}
			set
			{
				try
				{
					obj.SetPayeeId(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Reference to payee of check.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Reference to payee of check.")]
		[Browsable(true)]
		public string PayeeName
		{
			get
			{
				string s = ibq42d.a(obj.GetPayeeName());
				return s;
			}
			set
			{
				try
				{
					obj.SetPayeeName(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Request aggregate for an Add.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Request aggregate for an Add.")]
		[Browsable(true)]
		public string QBAddRequestAggregate
		{
			get
			{
				// Read-only. There is no setter to supply this value.
				string s = ibq42d.a(obj.bh());
				return s;
			}
		}
		/// <summary>The last XML response aggregate received from QuickBooks.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("The last XML response aggregate received from QuickBooks.")]
		[Browsable(true)]
		public string QBResponseAggregate
		{
			get
			{
				string s = ibq42d.a(obj.bm());
				return s;
			}
			set
			{
				try
				{
					obj.cx(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[Browsable(true)]
		public string QBConnectionString
		{
			get
			{
				string s = ibq42d.a(obj.bw());
				return s;
			}
			set
			{
				try
				{
					obj.aw(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>The file currently open in QuickBooks.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("The file currently open in QuickBooks.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBOpenCompanyFile
		{
			get
			{
				string s = ibq42d.a(obj.bv());
				return s;
			}
		}
		/// <summary>The mode of connection to QuickBooks.</summary>
		[Category("Check")]
		[DefaultValue(0)]
		[Description("The mode of connection to QuickBooks.")]
		[Browsable(true)]
		public CheckQBConnectionModes QBConnectionMode
		{
			get
			{
				// The cast from int is unchecked. Any integer becomes a CheckQBConnectionModes
				// value, even one that is not a named member.
				CheckQBConnectionModes s = (CheckQBConnectionModes)obj.b5();
				return s;
			}
			set
			{
				try
				{
					// The enum's underlying integer is what gets stored.
					obj.ar((int) value);
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>The Id of the next message to be sent to QuickBooks.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBRequestId
		{
			get
			{
				string s = ibq42d.a(obj.bt());
				return s;
			}
			set
			{
				try
				{
					obj.av(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>The version of QBXML used in the outgoing message.</summary>
		[Category("Check")]
		[DefaultValue("3.0")]
		[Description("The version of QBXML used in the outgoing message.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBXMLVersion
		{
			get
			{
				// The "3.0" in DefaultValue only guides the designer. The constructor never sets
				// this property, so the runtime value is whatever obj.bz() reports.
				string s = ibq42d.a(obj.bz());
				return s;
			}
			set
			{
				try
				{
					obj.cu(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>An alphanumerical identifier generated by the server.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("An alphanumerical identifier generated by the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RefId
		{
			get
			{
				string s = ibq42d.a(obj.GetRefId());
				// Read-only. There is no setter to supply this value.
				return s;
			}
		}
		/// <summary>Reference number for the transaction.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Reference number for the transaction.")]
		[Browsable(true)]
		public string RefNumber
		{
			get
			{
				string s = ibq42d.a(obj.GetRefNumber());
				return s;
			}
			set
			{
				try
				{
					obj.SetRefNumber(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Info Item info line item name or item group name reference.</summary>
		public ItemNameIndexer ItemName { get; set; }
		/// <summary>Info Item info line item name or item group name reference.</summary>
		public ItemIdIndexer ItemId { get; set; }
		/// <summary>Info Item info line amount field.</summary>
		public ItemAmountIndexer ItemAmount { get; set; }
		/// <summary>Info Item info line class reference.</summary>
		public ItemClassNameIndexer ItemClassName { get; set; }
		/// <summary>Info Item info line class reference.</summary>
		public ItemClassIdIndexer ItemClassId { get; set; }
		/// <summary>Info Item info line cost field.</summary>
		public ItemCostIndexer ItemCost { get; set; }
		/// <summary>Number of line items.</summary>
		[Category("Check")]
		[DefaultValue(0)]
		[Description("Number of line items.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ItemCount
		{
			get
			{
				int s = obj.ax();
				return s;
			}
			set
			{
				try
				{
					obj.n(value);
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		/// <summary>Info Item info line customer reference.</summary>
		public ItemCustomerNameIndexer ItemCustomerName { get; set; }
		/// <summary>Info Item info line customer reference.</summary>
		public ItemCustomerIdIndexer ItemCustomerId { get; set; }
		/// <summary>Info Item info line description field.</summary>
		public ItemDescriptionIndexer ItemDescription { get; set; }
		/// <summary>Info Item info line item name or item group name reference.</summary>
		public ItemGroupNameIndexer ItemGroupName { get; set; }
		/// <summary>Info Item info line item name or item group name reference.</summary>
		public ItemGroupIdIndexer ItemGroupId { get; set; }
		/// <summary>Info Item info line number of items field.</summary>
		public ItemQuantityIndexer ItemQuantity { get; set; }
		/// <summary>Info Item info line billable status.</summary>
		public ItemBillableStatusIndexer ItemBillableStatus { get; set; }
		/// <summary>Date of transaction.</summary>
		[Category("Check")]
		[DefaultValue("")]
		[Description("Date of transaction.")]
		[Browsable(true)]
		public string TransactionDate
		{
			get
			{
				string s = ibq42d.a(obj.GetTransactionDate());
				return s;
			}
			set
			{
				try
				{
					obj.SetTransactionDate(ibq42d.a(value));
				}
				catch (ibq42ez e)
				{
					throw new IBizQBCheckException(e);
				}
			}
		}
		#endregion
		#region "Methods"

		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseAccountNameIndexer
		{
			private ibq42b8 obj;
			/// <summary>
			/// The argument is typed object but cast to ibq42b8. Anything else throws
			/// InvalidCastException when Check is constructed. Every indexer class below does the
			/// same.
			/// </summary>
			internal ExpenseAccountNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						// The cast selects the GetExpenseAccountName(int) member as declared on ibq42di. Other getters
						// cast to ibq42di or ibq42r in the same way.
						return ibq42d.a(((ibq42di)obj).GetExpenseAccountName(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						// Index bounds are not checked here. Whatever obj does with an
						// out-of-range index surfaces as IBizQBCheckException when it throws
						// ibq42ez.
						obj.SetExpenseAccountName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseAccountIdIndexer
		{
			private ibq42b8 obj;
			internal ExpenseAccountIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(((ibq42di)obj).GetExpenseAccountId(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseAccountId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseAmountIndexer
		{
			private ibq42b8 obj;
			internal ExpenseAmountIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public int this[int index]
			{
				get
				{
					try {
						// Amounts cross this boundary as int, with no conversion in this class.
						return obj.GetExpenseAmount(index);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseAmount(index, value);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseClassNameIndexer
		{
			private ibq42b8 obj;
			internal ExpenseClassNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.GetExpenseClassName(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseClassName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseClassIdIndexer
		{
			private ibq42b8 obj;
			internal ExpenseClassIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(((ibq42di)obj).GetExpenseClassId(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseClassId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseCustomerNameIndexer
		{
			private ibq42b8 obj;
			internal ExpenseCustomerNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(((ibq42di)obj).GetExpenseCustomerName(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseCustomerName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseCustomerIdIndexer
		{
			private ibq42b8 obj;
			internal ExpenseCustomerIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(((ibq42di)obj).GetExpenseCustomerId(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseCustomerId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseMemoIndexer
		{
			private ibq42b8 obj;
			internal ExpenseMemoIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.GetExpenseMemo(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseMemo(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ExpenseBillableStatusIndexer
		{
			private ibq42b8 obj;
			internal ExpenseBillableStatusIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.GetExpenseBillableStatus(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.SetExpenseBillableStatus(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemNameIndexer
		{
			private ibq42b8 obj;
			internal ItemNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.x(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.t(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemIdIndexer
		{
			private ibq42b8 obj;
			internal ItemIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.r(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.l(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemAmountIndexer
		{
			private ibq42b8 obj;
			internal ItemAmountIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public int this[int index]
			{
				get
				{
					try {
						return obj.ao(index);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						((ibq42r)obj).e(index, value);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemClassNameIndexer
		{
			private ibq42b8 obj;
			internal ItemClassNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.aa(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.k(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemClassIdIndexer
		{
			private ibq42b8 obj;
			internal ItemClassIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.ak(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.n(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemCostIndexer
		{
			private ibq42b8 obj;
			internal ItemCostIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public int this[int index]
			{
				get
				{
					try {
						return obj.ag(index);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						((ibq42r)obj).g(index, value);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemCustomerNameIndexer
		{
			private ibq42b8 obj;
			internal ItemCustomerNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.al(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.m(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemCustomerIdIndexer
		{
			private ibq42b8 obj;
			internal ItemCustomerIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.q(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.u(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemDescriptionIndexer
		{
			private ibq42b8 obj;
			internal ItemDescriptionIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.aq(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.j(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemGroupNameIndexer
		{
			private ibq42b8 obj;
			internal ItemGroupNameIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(((ibq42r)obj).l(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.w(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemGroupIdIndexer
		{
			private ibq42b8 obj;
			internal ItemGroupIdIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.u(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.o(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemQuantityIndexer
		{
			private ibq42b8 obj;
			internal ItemQuantityIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public int this[int index]
			{
				get
				{
					try {
						return obj.ap(index);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						((ibq42r)obj).b(index, value);
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591
		/// <summary>Indexer class for array attributes.</summary>
		#pragma warning disable 1591
		public class ItemBillableStatusIndexer
		{
			private ibq42b8 obj;
			internal ItemBillableStatusIndexer(object obj)
			{
				this.obj = (ibq42b8) obj;
			}
			public string this[int index]
			{
				get
				{
					try {
						return ibq42d.a(obj.af(index));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
				set
				{
					try {
						obj.r(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {
						throw new IBizQBCheckException(e);
					}
				}
			}
		}
		#pragma warning restore 1591

		///<summary>Sets a configuration parameter for the component.</summary>
		public string Config(string configurationString)
		{
			try
			{
				// The caller's string goes to obj, and obj's reply is returned.
				return ibq42d.a(obj.by(ibq42d.a(configurationString)));
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Sends completed check to QuickBooks.
		///</summary>
		public void Add()
		{
			try
			{
				obj.dn();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Deletes a check which has been added to QuickBooks.
		///</summary>
		public void Delete()
		{
			try
			{
				obj.bn();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Gets a check from Quickbooks.
		///</summary>
		public void Get(string id)
		{
			try
			{
				// The id is passed to obj as given, with no check for null or empty.
				obj.cv(ibq42d.a(id));
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Resets the properties back to their default values.
		///</summary>
		public void Reset()
		{
			try
			{
				// Errors surface as IBizQBCheckException, like every other method.
				obj.a();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Initiates a connection to the QuickBooks service.
		///</summary>
		public void OpenQBConnection()
		{
			try
			{
				obj.b1();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Closes the active connection to the QuickBooks service.
		///</summary>
		public void CloseQBConnection()
		{
			try
			{
				obj.b2();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Imports an aggregate describing an object.
		///</summary>
		public void AXMImport(string XMLData)
		{
			try
			{
				// XMLData goes to obj unchanged. Parse errors surface as IBizQBCheckException.
				obj.an(ibq42d.a(XMLData));
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Exports an aggregate describing an object.
		///</summary>
		public string AXMExport()
		{
			try
			{
				// Returns obj's result as a string.
				return ibq42d.a(obj.a3());
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Exports the current transaction for a Web service call.
		///</summary>
		public void WebExport()
		{
			try
			{
				obj.bk();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Manually request fulfillment status of a specific rapid-fire request.
		///</summary>
		public string CheckRequestStatus(string requestId)
		{
			try
			{
				// requestId goes to obj as given. The status comes back as a string.
				return ibq42d.a(obj.at(ibq42d.a(requestId)));
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Gets a custom field.
		///</summary>
		public string GetCustomField(string fieldName)
		{
			try
			{
				return ibq42d.a(obj.ao(ibq42d.a(fieldName)));
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}
		/// <summary>
		/// Counterpart of GetCustomField. Name and value go to obj together in one call.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue)
		{
			try
			{
				obj.b(ibq42d.a(fieldName), ibq42d.a(fieldValue));
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}

		///<summary>
		///Cancels a request sent to QuickBooks.
		///</summary>
		public void Cancel()
		{
			try
			{
				obj.az();
			}
			catch (ibq42ez e)
			{
				throw new IBizQBCheckException(e);
			}
		}
		
		#endregion
	}
	#pragma warning restore 1591
}
