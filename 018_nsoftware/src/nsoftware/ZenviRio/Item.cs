/*
 * Wraps an item engine as a designer-ready component. The constructor seeds the engine's fields
 * with defaults and runs a license check. Public properties read and write engine fields directly,
 * and public methods send requests or parse responses through that same engine. Engine
 * NativeExceptions are rethrown as ZenviRioItemException, or as ZenviRioException for the two list
 * properties. The Fire methods build event args and raise the public events, marshalling onto the
 * InvokeThrough control's thread when needed. Any key check the constructor leaves unsettled is
 * deferred to the first operation call and tracked by rtk_pass; Dispose releases the license
 * object and the engine.
 */
namespace nsoftware.ZenviRio {
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Security.Permissions;
	using App.Transactions;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	/// <summary>
	/// DefaultEvent makes OnWarning the event a designer opens by default; LicenseProvider names
	/// the provider that LicenseManager.Validate consults for this type.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(ItemExtraValues))]
	public class Item : System.ComponentModel.Component, App.Transactions.IEventSink, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
		/// <summary>
		/// Handler signatures for the five public events; each Fire method below builds the
		/// matching args type and invokes one of these.
		/// </summary>
		public delegate void OnErrorHandler(object sender, ItemErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, ItemSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, ItemSSLStatusEventArgs e);
		public delegate void OnStatusHandler(object sender, ItemStatusEventArgs e);
		public delegate void OnWarningHandler(object sender, ItemWarningEventArgs e);
		
		/// <summary>
		/// The engine that every property and operation delegates to; created in the constructor
		/// together with syncObj and disposed in MyDispose.
		/// </summary>
		private App.Transactions.ItemEngine obj;
		/// <summary>
		/// Lock object handed to the engine at construction; the Fire methods hold it while waiting
		/// for a marshalled handler to complete.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key from the constructor or the RuntimeLicense setter, or fetched lazily by the
		/// RuntimeLicense getter; may stay null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Static key used to lock and then unlock the LicenseManager context; both calls must
		/// receive this same instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Becomes true once a license check has passed. While it is false, each operation method
		/// runs ValidateKey with rtk before touching the engine.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// License returned by LicenseManager.Validate on the constructor's default path; released
		/// in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// The three shorter constructors all chain to the four-argument form, passing null for the
		/// missing container or key.
		/// </summary>
		public Item() : this(null, null) {; }
		
		public Item(string rtk) : this(null, rtk) {; }
		
		public Item(System.ComponentModel.IContainer container) : this(container, null) {; }
		
		public Item(System.ComponentModel.IContainer container, string rtk) : base() { 
			
			// Adding to the container lets the container dispose this component along with its
			// other members.
			if (container != null) container.Add(this);
			
			try {
				
				// The lock must exist before the engine, which receives it as its sync object.
				// Each string field is then seeded with the same value its property declares as
				// DefaultValue, such as "" for AccountId and "0" for the inventory fields.
				syncObj = new object();
				obj = new App.Transactions.ItemEngine(this, syncObj);
				obj.SetAccountId("");
				obj.SetAccountName("");
				obj.SetDateSold("");
				obj.SetDescription("");
				obj.SetQuantityOnHand("0");
				obj.SetReorderPoint("0");
				obj.SetTotalValue("0");
				obj.SetItemName("");
				obj.SetItemType(0);
				obj.SetParentId("");
				obj.SetParentName("");
				obj.SetPrice("");
				obj.SetPricePercent("");
				obj.SetConnectionString("");
				obj.SetRequestMode(0);
				obj.SetSalesTaxCodeId("");
				obj.SetSalesTaxCodeName("");
			}
			catch(App.Transactions.NativeException)	{
				
			}
			
			// Licensing has three outcomes. Under the alternate runtime no key is checked at all
			// and every later operation skips the check.
			if (App.Transactions.ISessionCommands.IsAlternateRuntime()) {
				rtk_pass = true;
			}
			else {
				// An explicit key is validated at once, and rtk_pass is set only after ValidateKey
				// returns.
				if (rtk != null) {
					this.rtk = rtk;
					App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
					rtk_pass = true;
				}
				else if (!((GetHttpContext() == null) || (System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Runtime))) {
					// Locking on the LicenseManager type serializes this swap of the process-wide
					// CurrentContext with any other code using the same lock; the original context
					// is saved so it can be restored.
					lock (typeof(System.ComponentModel.LicenseManager)) {
						System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							// Validation runs under a RuntimeLicenseContext and its result is not
							// kept. Any exception, including a failed validation, is swallowed, so
							// rtk_pass stays false and the key check is retried on the first
							// operation call.
							System.ComponentModel.LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(Item), this);
						} catch (Exception) { ; }
						finally {
							// The unlock must come before restoring the context, because
							// LicenseManager refuses to set CurrentContext while the context is
							// locked.
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
						}
					}
				}
				else {
					// On the default path, LicenseManager.Validate throws LicenseException when no
					// valid license is found, so the constructor fails. Even on success rtk_pass
					// stays false, so the first operation still runs ValidateKey.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(Item), this);
				}
			}
		
		}
		
		/// <summary>
		/// The license is disposed and then nulled so that a second call skips it. The engine is
		/// disposed whenever obj is non-null, but the field is not cleared.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null) obj.Dispose();
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[Category("Item")]
		[DefaultValue("")]
		public string RuntimeLicense { 
			// Returns the cached key when it is non-empty; otherwise asks LicenseKeyGenerator for
			// one and caches it. The err code is ignored, and an exception leaves rtk unchanged,
			// so the getter returns "" instead of null.
			get  {
				if (!((rtk == null) || (rtk.Length <= 0))) return rtk;
				try {
					
					int err = 0;
					
					rtk = App.Transactions.LicenseKeyGenerator.GetRuntimeKey(65, typeof(Item), ref err);
					
				}
				catch (Exception) { ; }
				return (rtk != null ? rtk : "");
			}
			
			// Null or empty values are ignored and the current key is kept. "-" acts as a reset:
			// it is stored first, the next check replaces it with null, and the following get
			// regenerates the key.
			set  {
				if ((value != null) && (value.Length > 0)) rtk = value;
				
				if (value == "-") rtk = null;
			}
		}
		
		/// <summary>Releases all resources used by this Item.</summary>
		protected override void Dispose(bool disposing) {
			// MyDispose runs for both values of disposing. base.Dispose sits in finally so base
			// cleanup still happens if releasing the engine throws.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		
		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[Editor(typeof(AboutItemTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
		public string About {
			// Returns a constant string, and the setter discards whatever is assigned, so the
			// value can never change.
			get {
				return "QuickBooks Integrator 2016 [Build 7240]";
			}
			set { ; }
		}
		
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary>Shows the progress of the QuickBooks connection.</summary>
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;
		/// <summary>Fired when a warning occurs.</summary>
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;
		/// <summary>
		/// If the control's InvokeRequired is true when an event fires, handlers run on that
		/// control's thread. When it is null or already on the calling thread, handlers run
		/// directly on the thread that called the Fire method.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		Control invoker;
		
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot  {
			// Both accessors go to the engine (the setter through its ISessionCommands view), so
			// the object returned is whatever the engine reports and is not necessarily syncObj.
			get { return obj.GetSyncRoot(); }
			set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
		}
		
		/// <summary>
		/// Does nothing when no handler is attached. A handler exception is wrapped as a
		/// NativeException with code -1 and a message prefixed "External application error: ", then
		/// passed to the engine's ReportError; OnError is not raised a second time for it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
			
				ItemErrorEventArgs e = new ItemErrorEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// BeginInvoke queues the handler on the control's thread while this thread
					// holds syncObj and polls IsCompleted, calling SyncUtility.Wait(syncObj, 10)
					// between checks. EndInvoke then rethrows any handler exception, so both paths
					// end in the same catch.
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result = invoker.BeginInvoke(OnError, new object[] { this, e }) as IAsyncResult;
							while (!result.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(result);
						}
					}
					else OnError(this, e);
				}
				catch (Exception ex) {
					App.Transactions.NativeException error = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(error);
				}
			
			}
		
		}
		
		/// <summary>
		/// accept is a one-element array used as an in/out flag: accept[0] seeds e.Accept and the
		/// handler's final choice is copied back. For example, if accept[0] is false and the
		/// handler sets Accept to true, the caller sees true. With no handler attached, the array
		/// is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
			
				ItemSSLServerAuthenticationEventArgs e = new ItemSSLServerAuthenticationEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e }) as IAsyncResult;
							while (!result.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(result);
						}
					}
					else OnSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					// When the handler fails, OnError is raised directly on the current thread,
					// not through InvokeThrough, carrying the wrapped code -1 and description; the
					// error then also goes to ReportError.
					App.Transactions.NativeException error = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemErrorEventArgs errorArgs = new ItemErrorEventArgs();
						errorArgs._ErrorCode = error.GetCode();
						errorArgs._Description = error.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(error);
				}
				// This copy runs after the try/catch, so a handler that set Accept before throwing
				// still has its choice returned to the caller.
				accept[0] = e._Accept;
			
			}
		
		}
		
		/// <summary>
		/// Follows the same pattern as FireError, except that a handler failure first raises
		/// OnError directly and is then passed to ReportError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
			
				ItemSSLStatusEventArgs e = new ItemSSLStatusEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e }) as IAsyncResult;
							while (!result.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(result);
						}
					}
					else OnSSLStatus(this, e);
				}
				catch (Exception ex) {
					App.Transactions.NativeException error = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemErrorEventArgs errorArgs = new ItemErrorEventArgs();
						errorArgs._ErrorCode = error.GetCode();
						errorArgs._Description = error.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(error);
				}
			
			}
		
		}
		
		/// <summary>
		/// Same marshalling and failure handling as FireSSLStatus, raising OnStatus with the
		/// engine's message.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			if (OnStatus != null) {
			
				ItemStatusEventArgs e = new ItemStatusEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result = invoker.BeginInvoke(OnStatus, new object[] { this, e }) as IAsyncResult;
							while (!result.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(result);
						}
					}
					else OnStatus(this, e);
				}
				catch (Exception ex) {
					App.Transactions.NativeException error = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemErrorEventArgs errorArgs = new ItemErrorEventArgs();
						errorArgs._ErrorCode = error.GetCode();
						errorArgs._Description = error.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(error);
				}
			
			}
		
		}
		
		/// <summary>
		/// Same marshalling and failure handling as FireSSLStatus, raising OnWarning with both the
		/// code and the description.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			if (OnWarning != null) {
			
				ItemWarningEventArgs e = new ItemWarningEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result = invoker.BeginInvoke(OnWarning, new object[] { this, e }) as IAsyncResult;
							while (!result.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(result);
						}
					}
					else OnWarning(this, e);
				}
				catch (Exception ex) {
					App.Transactions.NativeException error = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						ItemErrorEventArgs errorArgs = new ItemErrorEventArgs();
						errorArgs._ErrorCode = error.GetCode();
						errorArgs._Description = error.GetDescription();
						OnError(this, errorArgs);
					}
					obj.ReportError(error);
				}
			
			}
		
		}
		
		[Browsable(false)]
		[Category("Item")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Collection of line items.")]
		public ItemLineList LineItems  {
			// Each read wraps the engine's list in a new ItemLineList. Failures surface as
			// ZenviRioException, unlike the scalar properties, which use ZenviRioItemException.
			get {
				try {
					return new ItemLineList(obj.GetLineItems(), false);
				}
				catch(App.Transactions.NativeException ex)	{
					throw new ZenviRioException(ex);
				}
				
			}
			
			
		}
		
		[Category("Item")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Contains purchase information about an Inventory Item.")]
		public ItemPurchaseInfo Purchase {
			get {
				
				try	{
					// A null engine purchase yields null rather than an empty wrapper; the setter
					// likewise passes null through, and otherwise passes the unwrapped engine
					// object.
					App.Transactions.ItemPurchaseInfo2 info = obj.GetPurchase();
					return info != null ? new ItemPurchaseInfo(info) : null;
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetPurchase(value != null ? value.Unwrap() : null);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		/// <summary>
		/// Follows the designer convention: Purchase is serialized only when it is non-null.
		/// Because this reads the getter, an engine failure here surfaces as ZenviRioItemException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializePurchase() { return (Purchase != null); }
		
		[Category("Item")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Sales tax items used for SalesTaxGroup Item transactions.")]
		public SalesTaxItemList SalesTaxItems  {
			// Each read wraps the engine's list in a new SalesTaxItemList. Failures surface as
			// ZenviRioException.
			get {
				try {
					return new SalesTaxItemList(obj.GetSalesTaxItems(), false);
				}
				catch(App.Transactions.NativeException ex)	{
					throw new ZenviRioException(ex);
				}
				
			}
			
			
		}
		
		/// <summary>
		/// Most scalar properties from here on forward straight to an engine getter and setter,
		/// rewrap NativeException as ZenviRioItemException, and cache nothing in this class.
		/// </summary>
		[Browsable(true)]
		[Category("Item")]
		[Description("An account for this item.")]
		[DefaultValue("")]
		public string AccountId {
			get {
				
				try {
					return obj.GetAccountId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetAccountId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("An account for this item.")]
		[DefaultValue("")]
		public string AccountName {
			get {
				
				try {
					return obj.GetAccountName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetAccountName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("Indicates Date asset was sold.")]
		[DefaultValue("")]
		public string DateSold {
			get {
				
				try {
					return obj.GetDateSold();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetDateSold(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("A description for the item.")]
		[DefaultValue("")]
		public string Description {
			get {
				
				try {
					return obj.GetDescription();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetDescription(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		/// <summary>
		/// Inventory figures are strings seeded with "0"; this class neither parses nor formats
		/// them.
		/// </summary>
		[Browsable(true)]
		[Category("Item")]
		[Description("The quantity in stock for this inventory item.")]
		[DefaultValue("0")]
		public string InventoryQuantityOnHand {
			get {
				
				try {
					return obj.GetQuantityOnHand();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetQuantityOnHand(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("The reorder point for this inventory item.")]
		[DefaultValue("0")]
		public string InventoryReorderPoint {
			get {
				
				try {
					return obj.GetReorderPoint();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetReorderPoint(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("The total value of this inventory item.")]
		[DefaultValue("0")]
		public string InventoryTotalValue {
			get {
				
				try {
					return obj.GetTotalValue();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetTotalValue(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("Name of the item.")]
		[DefaultValue("")]
		public string ItemName {
			get {
				
				try {
					return obj.GetItemName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetItemName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		/// <summary>
		/// The value is cast to and from int in both directions. C# enum casts do not range-check,
		/// so an engine code with no matching member comes back as an unnamed ItemItemTypes value.
		/// </summary>
		[Browsable(true)]
		[Category("Item")]
		[Description("The type of item.")]
		[DefaultValue(ItemItemTypes.itUnknown)]
		public ItemItemTypes ItemType {
			get {
				
				try {
					return (ItemItemTypes) obj.GetItemType();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetItemType((int) value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("Reference to parent Item .")]
		[DefaultValue("")]
		public string ParentId {
			get {
				
				try {
					return obj.GetParentId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetParentId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("Reference to parent Item .")]
		[DefaultValue("")]
		public string ParentName {
			get {
				
				try {
					return obj.GetParentName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetParentName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("The price for this item.")]
		[DefaultValue("")]
		public string Price {
			get {
				
				try {
					return obj.GetPrice();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetPrice(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("A price percent for this item.")]
		[DefaultValue("")]
		public string PricePercent {
			get {
				
				try {
					return obj.GetPricePercent();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetPricePercent(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		/// <summary>
		/// The getter reads through the engine's AccountingConnection view, while the setter calls
		/// the engine directly.
		/// </summary>
		[Browsable(true)]
		[Category("Item")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[DefaultValue("")]
		public string QBConnectionString {
			get {
				
				try {
					return ((App.Transactions.AccountingConnection)obj).GetConnectionString();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetConnectionString(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(false)]
		[Category("Item")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The request aggregate.")]
		[DefaultValue("")]
		public string QBRequestAggregate {
			// Reading goes through the engine's QbRequestBase view and its GetRequestXml2; writing
			// passes the text to SetRequestXml.
			get {
				
				try {
					return ((App.Transactions.QbRequestBase)obj).GetRequestXml2();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetRequestXml(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(false)]
		[Category("Item")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string QBRequestId {
			// Reading goes through the engine's AccountingConnection view as the message set id;
			// writing calls SetMessageSetId.
			get {
				
				try {
					return ((App.Transactions.AccountingConnection)obj).GetMessageSetId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetMessageSetId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		/// <summary>
		/// Uses the same unchecked int cast as ItemType, so an unknown engine mode comes back as an
		/// unnamed enum value.
		/// </summary>
		[Browsable(true)]
		[Category("Item")]
		[Description("Defines whether the request is made online or stored offline.")]
		[DefaultValue(ItemQBRequestModes.rmOnline)]
		public ItemQBRequestModes QBRequestMode {
			get {
				
				try {
					return (ItemQBRequestModes) obj.GetRequestMode();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetRequestMode((int) value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(false)]
		[Category("Item")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string QBResponseAggregate {
			get {
				
				try {
					return obj.GetResponseXml();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			// Assigning does not store the text; it hands it to ProcessResponseXml. Setting this
			// property is therefore an engine operation, and any NativeException it raises becomes
			// ZenviRioItemException.
			set {
				
				try {
					obj.ProcessResponseXml(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(false)]
		[Category("Item")]
		[Description("The version of QBXML used in the outgoing message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("3.0")]
		public string QBXMLVersion {
			// The constructor does not seed this field, so until it is set the engine's own
			// default applies.
			get {
				
				try {
					return obj.GetQbxmlVersion();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetQbxmlVersion(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(false)]
		[Category("Item")]
		[Description("An alphanumerical identifier generated by the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string RefId {
			// Getter only, marked ReadOnly; the value comes entirely from the engine.
			get {
				
				try {
					return obj.GetRefId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("Whether or not this item is taxable.")]
		[DefaultValue("")]
		public string SalesTaxCodeId {
			get {
				
				try {
					return obj.GetSalesTaxCodeId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetSalesTaxCodeId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		[Browsable(true)]
		[Category("Item")]
		[Description("Whether or not this item is taxable.")]
		[DefaultValue("")]
		public string SalesTaxCodeName {
			get {
				
				try {
					return obj.GetSalesTaxCodeName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
			set {
				
				try {
					obj.SetSalesTaxCodeName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioItemException(ex);
				}
				
			}
			
		}
		
		/// <summary>
		/// Every operation method from here down opens with the same license gate. While rtk_pass
		/// is false, ValidateKey runs with rtk, which may be null. If it returns, the flag is set
		/// and the check never runs again for this instance; if it throws, the flag stays false and
		/// the check repeats on the next call.
		/// </summary>
		public void Add() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.SendAdd();
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Passes requestId to the engine and returns its string answer unchanged.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				return obj.CheckRequestStatus(requestId);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Closes the connection opened by OpenQBConnection.
		/// </summary>
		public void CloseQBConnection() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.CloseConnection();
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// The license gate runs before the NodeID shortcut, so even that local lookup requires a
		/// passed check.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			// The match is ordinal and case-sensitive, so "nodeid" bypasses this shortcut and goes
			// to the engine.
			if(configurationString == "NodeID") {
				return App.Transactions.ConfigDefaults.GetNodeId();
			}
			
			try {
				// Any other setting is passed to the engine as is. Engine failures become
				// ZenviRioItemException.
				return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		public void Delete() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.SendQuery();
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Passes id to the engine's SendGet.
		/// </summary>
		public void Get(string id) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.SendGet(id);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Hands fullName to the engine's BuildGetByName.
		/// </summary>
		public void GetByName(string fullName) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.BuildGetByName(fullName);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Returns whatever FindCustomFieldValue reports for fieldName.
		/// </summary>
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				return obj.FindCustomFieldValue(fieldName);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Hands XMLData to the engine's ProcessResponse.
		/// </summary>
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.ProcessResponse(XMLData);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Opens the connection later closed by CloseQBConnection.
		/// </summary>
		public void OpenQBConnection() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.OpenConnection();
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Delegates to the engine's ResetResponse.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.ResetResponse();
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Forwards the name and value pair unchanged to the engine.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.SetCustomField(fieldName, fieldValue);
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		/// <summary>
		/// Sends a modification through SendMod, the counterpart of Add's SendAdd.
		/// </summary>
		public void Update() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.ValidateKey(65, typeof(Item), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.SendMod();
			}
			catch(App.Transactions.NativeException err)	{
				throw new ZenviRioItemException(err);
			}
		}
		
		private static object GetHttpContextBase() {
			return null;
		}
		
		/// <summary>
		/// Returns httpCtx when it is non-null and otherwise the result of GetHttpContextBase. Any
		/// exception yields null, which the constructor treats the same as having no context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
			
		}
		
	}
	
}
