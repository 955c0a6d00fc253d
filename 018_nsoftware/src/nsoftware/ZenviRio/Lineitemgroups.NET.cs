using System.Web;
namespace nsoftware.ZenviRio
{
	using System;
	using System.ComponentModel;
	using App.Transactions;
	using Microsoft.Win32;

	/// <summary>
	///   The Lineitemgroups component is used to construct aggregates for add and update requests for line item groups.
	/// </summary>
	[LicenseProvider(typeof(LineitemgroupsExtraValues))]
	[DefaultEvent("OnError")]
	public class Lineitemgroups : System.ComponentModel.Component, App.Transactions.TelriRaComponent4
	{
		/// <summary>
		/// Always returns null, so GetHttpContext yields a context only when httpCtx has been set.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception while reading the context is treated as "no HTTP context".
		/// </summary>
		private static object GetHttpContext() {
			try {
				object httpContextLocal = httpCtx;
				if (httpContextLocal != null) {
					return httpContextLocal;
				}

				return GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		// used to protect license manager since it is not thread-safe
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		///   Creates a new instance of Lineitemgroups.
		/// </summary>
		public Lineitemgroups() : this(null, null) { }

		/// <summary>
		///   Creates a new instance of Lineitemgroups.
		/// </summary>
		/// <param name="rtk">
		///   User-provided runtime key.
		/// </param>
		public Lineitemgroups(string rtk) : this(null, rtk) { }

		/// <summary>
		///   Creates a new instance of Lineitemgroups.
		/// </summary>
		/// <param name="container">
		///   The IContainer the component is to added to.
		/// </param>
		public Lineitemgroups(System.ComponentModel.IContainer container) : this(container, null) { }

		private string rtk;
		private bool rtk_pass = false;

		/// <summary>
		///   Creates a new instance of Lineitemgroups.
		/// </summary>
		/// <param name="container">
		///   The IContainer the component is to added to.
		/// </param>
		/// <param name="rtk">
		///   User-provided runtime key. 
		/// </param>
		public Lineitemgroups(System.ComponentModel.IContainer container, string rtk) {
			// The component joins the container first, so disposing the container also disposes
			// this instance.
			if (container != null) {
				container.Add(this);
			}

			// Each property setter is primed with an empty value or 0: GroupId, GroupName,
			// GroupType, LineId, Quantity and UnitOfMeasure, in that order. A native failure here
			// is ignored so the component can still be created.
			try {
				syncObj = new object();
				obj = new App.Transactions.ItemLineGroup(this, syncObj);
				obj.SetItemGroupRefListId("");
				obj.SetItemGroupRefFullName("");
				obj.SetGroupType(0);
				obj.SetTxnLineId("");
				obj.SetQuantity("");
				obj.SetUnitOfMeasure("");
			}
			catch (App.Transactions.NativeException) {
			}

			// On runtimes other than Mono the licence is treated as already checked. On Mono the
			// key must come through the constructor, or it is validated through LicenseManager
			// below.
			if (!App.Transactions.ISessionCommands.IsMono()) {
				// please don't touch this key checking
				rtk_pass = true;
			}
			else
			{
				if (rtk != null) {
					// for MONO only - runtime license has to be set at the constructor
					this.rtk = rtk;
					// The key is stored before verification. If VerifyRTKType throws, the
					// constructor throws and rtk_pass stays false.
					App.Transactions.LicenseKeyGenerator.VerifyRTKType(54, typeof(Lineitemgroups), rtk);
					rtk_pass = true;
				}
                else
				{
					// When an HTTP context exists at runtime, validation runs under a temporary
					// RuntimeLicenseContext and any failure is swallowed. rtk_pass then stays
					// false, so the check is repeated on the first Config,
					// GetGroupUpdateAggregate, ParseAggregate or Reset call.
					if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
						// CurrentContext is process-wide, so swapping it is serialised on the
						// LicenseManager type.
						lock (typeof(LicenseManager)) {
							LicenseContext oldCtx = LicenseManager.CurrentContext;
		
							try {
								LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
								LicenseManager.LockContext(licenseManagerLock);
								LicenseManager.Validate(typeof(Lineitemgroups), this);
							}
							catch (Exception)
							{
				
							}
							finally
							{
								// Unlock must come before restoring the old context, because
								// LicenseManager rejects setting CurrentContext while it is
								// locked.
								LicenseManager.UnlockContext(licenseManagerLock);
								LicenseManager.CurrentContext = oldCtx;
							}
						}
					}
                    else
					{
						// The licence is kept so MyDispose can release it. Validate throws when no
						// licence is granted, which fails construction.
						lic = LicenseManager.Validate(typeof(Lineitemgroups),this); // must be placed here on order to ensure design-time instances are disposed off
					}
				}
			}
		}

		private App.Transactions.ItemLineGroup obj;
		private object syncObj;
		private System.ComponentModel.License lic;

		/// <summary>
		/// lic is cleared after disposal, so a second Dispose call skips it.
		/// </summary>
		private void MyDispose() {
			if (lic != null) {
				lic.Dispose();
				lic = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty key is returned as cached. Otherwise one is derived through
				// GetRTKey; if that throws, "" is returned and the next get tries again.
				if ((rtk != null) && (rtk.Length > 0)) {
					return rtk;
				}

				try
				{
					int r = 0;
					rtk = App.Transactions.LicenseKeyGenerator.GetRTKey(54,typeof(Lineitemgroups), ref r);
				}
				catch (Exception)
				{
				}

				return (rtk != null) ? rtk : "";
			}
			set {
				// Null or empty leaves the current key unchanged. "-" clears it, so the next get
				// derives the key afresh.
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
				}

				if (value == "-")
				{
					rtk = null;
				}
			}
		}

		/// <summary>
		/// base.Dispose runs even if releasing the native object throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutLineitemgroupsTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			// Values written to About are ignored; the getter always returns the fixed build
			// string.
			set { }
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		private System.Windows.Forms.Control invoker = null;

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		/// <remarks>
		///   This property should be set when it is necessary for events to occur on a specific thread or when all events need to be serialized through a common thread. This is typically necessary when using the component in applications that are not thread safe.
		///   If set to a Control, all event calls are marshaled to the thread that Control was created on. The Control specified here will usually be a Form the component is used on.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///   Setting this property allows the component to synchronize its access to resources with other objects.
		/// </remarks>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// With no subscribers nothing is built or raised, and Charset is not read.
			if (OnError != null) {
				LineitemgroupsErrorEventArgs e = new LineitemgroupsErrorEventArgs();
				// Charset is read from obj at the moment the event fires.
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					// Marshalling happens only when a control is set and the caller is not on that
					// control's thread. Otherwise the handler runs synchronously on the calling
					// thread.
					if (invoker != null && invoker.InvokeRequired) {
						System.IAsyncResult ar;
						lock (syncObj) {
							// Completion is polled in 10 ms steps on syncObj rather than blocking
							// in EndInvoke. EndInvoke is still called so an exception thrown by
							// the handler surfaces in the catch below.
							ar = invoker.BeginInvoke(OnError, new object[] {this, e});
							while (!ar.IsCompleted) {
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						OnError(this, e);
					}
				}
				catch (Exception ex) {
					// A handler exception is never rethrown to the caller. It becomes the last
					// error, with code -1 and its message prefixed with "External application
					// error: ".
					App.Transactions.NativeException _ex = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(_ex);
				}
			}
		}
		
		/// <summary>
		///   Collection of line items contained in this group.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Collection of line items contained in this group.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public LineItemList LineItems {
			get {  
				try {
					// Every get returns a new LineItemList.
					return (new LineItemList(obj.GetLineItems(),false));
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioException(e));
				}
			}
		}
		
		/// <summary>
		///   A string description of the item group specified by GroupName or GroupId .
		/// </summary>
		[Category("LineItemGroups")]
		[Description("A string description of the item group specified by GroupName or GroupId .")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public string Description {
			get {  
				try {
					return obj.GetDescription();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   Reference to a group of line items.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Reference to a group of line items.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string GroupId {
			get {  
				try {
					return obj.GetItemGroupRefListId();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetItemGroupRefListId(value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   Reference to a group of line items.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Reference to a group of line items.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string GroupName {
			get {  
				try {
					return obj.GetItemGroupRefFullName();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetItemGroupRefFullName(value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   The type of line item group aggregate to create.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("The type of line item group aggregate to create.")]
		[DefaultValue(LineitemgroupsGroupTypes.gtStandardGroup)]
		[Browsable(true)]
		public LineitemgroupsGroupTypes GroupType {
			get {  
				try {
					return (LineitemgroupsGroupTypes) obj.GetGroupType();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetGroupType((int) value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   Identification number of the transaction line group, used for Updates.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Identification number of the transaction line group, used for Updates.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string LineId {
			get {  
				try {
					return obj.GetTxnLineId();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetTxnLineId(value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   Indicates whether line items will be shown on printed forms.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Indicates whether line items will be shown on printed forms.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public bool PrintItemsInGroup {
			get {  
				try {
					return obj.GetPrintItemsInGroup();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   The version of QBXML used to generate the update aggregate.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("The version of QBXML used to generate the update aggregate.")]
		[DefaultValue("3.0")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string QBXMLVersion {
			get {  
				try {
					return obj.GetQbxmlVersion();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetQbxmlVersion(value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   The quantity of this line item group.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("The quantity of this line item group.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Quantity {
			get {  
				try {
					return obj.GetQuantity();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetQuantity(value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   The total amount of this group of line items.
		/// </summary>
		[Category("LineItemGroups")]
		[Description("The total amount of this group of line items.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public string TotalAmount {
			get {  
				try {
					return obj.GetTotalAmount();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   Unit of measure describing the Quantity .
		/// </summary>
		[Category("LineItemGroups")]
		[Description("Unit of measure describing the Quantity .")]
		[DefaultValue("")]
		[Browsable(true)]
		public string UnitOfMeasure {
			get {  
				try {
					return obj.GetUnitOfMeasure();
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
			set {  
				try {
					obj.SetUnitOfMeasure(value);
				}
				catch (App.Transactions.NativeException e) {
					throw(new ZenviRioLineitemgroupsException(e));
				}
			}
		}
		
		/// <summary>
		///   Sets and retrieves configuration settings. 
		/// </summary>
		/// <param name="configurationString">
		///   The configuration data being set or queried. 
		/// </param>
		/// <remarks>
		///   The Config method is a generic mechanism to set, retrieve, or query various configuration settings. 
		///   Config queries are possible by using the question mark (?) character in place of a value. 
		/// </remarks>
		public string Config(string configurationString) {			
			// The deferred licence check runs at most once per instance. A key set through
			// RuntimeLicense before this call is the one verified. If verification throws,
			// rtk_pass stays false and the next call checks again.
			if (!rtk_pass) {
					App.Transactions.LicenseKeyGenerator.VerifyRTKType(54, typeof(Lineitemgroups), rtk);
					rtk_pass = true;
				}
			// Only the exact, case-sensitive string "NodeID" is answered here. Every other string,
			// including "?" queries, goes to obj.
			if (configurationString == "NodeID") {
				return App.Transactions.ConfigDefaults.GetNodeId();
			}
		
			try {
				return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
			}
			catch (App.Transactions.NativeException e) {
				throw(new ZenviRioLineitemgroupsException(e));
			}
		}

		/// <summary>
		///   Returns an XML aggregate out of the component's request information.
		/// </summary>
		public string GetGroupUpdateAggregate() {	
			if (!rtk_pass) {
					App.Transactions.LicenseKeyGenerator.VerifyRTKType(54, typeof(Lineitemgroups), rtk);
					rtk_pass = true;
				}

			try {
				return obj.GetGroupUpdateAggregate();
			}
			catch (App.Transactions.NativeException e) {
				throw(new ZenviRioLineitemgroupsException(e));
			}
		}
		
		/// <summary>
		///   Parses the QBXML response for data.
		/// </summary>
		/// <param name="aggregate">
		///   The xml aggregate returned from QuickBooks or any other Request.
		/// </param>
		public void ParseAggregate(string aggregate) {	
			if (!rtk_pass) {
					App.Transactions.LicenseKeyGenerator.VerifyRTKType(54, typeof(Lineitemgroups), rtk);
					rtk_pass = true;
				}

			try {
				obj.ParseAggregate(aggregate);
			}
			catch (App.Transactions.NativeException e) {
				throw(new ZenviRioLineitemgroupsException(e));
			}
		}
		
		/// <summary>
		///   Resets all component properties.
		/// </summary>
		public void Reset() {			
			if (!rtk_pass) {
					App.Transactions.LicenseKeyGenerator.VerifyRTKType(54, typeof(Lineitemgroups), rtk);
					rtk_pass = true;
				}

			try {
				obj.ResetResponse();
			}
			catch (App.Transactions.NativeException e) {
				throw(new ZenviRioLineitemgroupsException(e));
			}
		}

		public delegate void OnErrorHandler(object sender, LineitemgroupsErrorEventArgs e);
	}


}
