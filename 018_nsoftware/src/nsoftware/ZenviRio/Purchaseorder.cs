using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// LicenseManager.Validate calls on this type go through the provider named here. The
	/// DefaultEvent below makes a designer double-click create an OnWarning handler.
	/// </summary>
	[System.ComponentModel.LicenseProviderAttribute(typeof(PurchaseorderExtraValues))]
	[System.ComponentModel.DefaultEvent("OnWarning")]
	public class Purchaseorder : System.ComponentModel.Component, IRequestOwner, IDataReceiver, IClientManager {
		
	  //************************************************************
	  // OnError Event Setup
	  //************************************************************
	  public delegate void OnErrorHandler(object sender, PurchaseorderErrorEventArgs e);
	  
	  
	  //************************************************************
	  // OnSSLServerAuthentication Event Setup
	  //************************************************************
	  public delegate void OnSSLServerAuthenticationHandler(object sender, PurchaseorderSSLServerAuthenticationEventArgs e);
	  
	  
	  //************************************************************
	  // OnSSLStatus Event Setup
	  //************************************************************
	  public delegate void OnSSLStatusHandler(object sender, PurchaseorderSSLStatusEventArgs e);
	  
	  
	  //************************************************************
	  // OnStatus Event Setup
	  //************************************************************
	  public delegate void OnStatusHandler(object sender, PurchaseorderStatusEventArgs e);
	  
	  
	  //************************************************************
	  // OnWarning Event Setup
	  //************************************************************
	  public delegate void OnWarningHandler(object sender, PurchaseorderWarningEventArgs e);
	  
	  /// <summary>
	  /// Every property and method below delegates to this engine. syncObj is handed to it at
	  /// construction and is also the lock held while events are marshalled to the UI thread.
	  /// </summary>
	  private RequestEngine2 obj;
	  private object syncObj;
	  
  private static readonly object licenseManagerLock = new object();

  /// <summary>
  /// Returns null in every case, so GetHttpContext yields null unless httpCtx has been set.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }

  private static object httpCtx = null;

  /// <summary>
  /// Any exception raised while looking up the context counts as "no context" and returns null.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return (httpCtx != null) ? httpCtx : GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  	  
	  
	  /// <summary>
	  /// The license returned by LicenseManager.Validate. It is held until MyDispose disposes it
	  /// and sets it back to null.
	  /// </summary>
	  private System.ComponentModel.License lob;
	  /// <summary>
	  /// Backing delegates for OnError, OnSSLServerAuthentication, OnSSLStatus, OnStatus and
	  /// OnWarning, in that order. A null field means nobody has subscribed, and the matching Fire
	  /// method then does nothing.
	  /// </summary>
	  private OnErrorHandler bus;
	  private OnSSLServerAuthenticationHandler but;
	  private OnSSLStatusHandler buu;
	  private OnStatusHandler buv;
	  private OnWarningHandler buw;
	  
	  /// <summary>
	  /// When null, or when InvokeRequired is false, handlers run directly on the thread that fires
	  /// the event.
	  /// </summary>
	  private System.Windows.Forms.Control invoker;

	  // Create the component
	  public Purchaseorder() : this(null, null) {}
	  /// <summary>
	  /// Passing a runtime key here validates it at construction. Otherwise validation is deferred
	  /// to the first method call.
	  /// </summary>
	  public Purchaseorder(string rtk) : this(null, rtk) {}
	  public Purchaseorder(System.ComponentModel.IContainer container) : this(container, null) {}
	  
    /// <summary>
    /// A cached runtime key. It stays null until one is passed in, set through RuntimeLicense, or
    /// derived by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, methods skip runtime-key validation. It is set only after ValidateRuntimeKey
    /// returns without throwing.
    /// </summary>
    private bool rtk_pass = false;


		/// <summary>
		/// Registering with a container first means the container disposes this component along
		/// with its other members.
		/// </summary>
		public Purchaseorder(System.ComponentModel.IContainer container, string rtk) {
		if (container != null)
		  container.Add(this);
			  
	      try
	      {
	        // syncObj must exist before the engine is built because it is passed into the engine's
	        // constructor.
	        syncObj = new object();
		    obj = new RequestEngine2(this, syncObj);
            // These start values should stay in step with the DefaultValue attributes on the
            // properties, for example IsToBePrinted true and text fields "". The Windows Forms
            // designer compares against those attributes to decide what to serialize.
            obj.SetDueDate("");
            obj.SetExpectedDate("");
            obj.SetIncludeLinkedTxns(false);
            obj.SetIsToBePrinted(true);
            obj.SetManuallyClosed(0);
            obj.SetMemo("");
            obj.SetOther1("");
            obj.SetOther2("");
            obj.SetConnectionString("");
            obj.SetRequestMode(0);
            obj.SetRefNumber("");
            obj.SetShipMethodId("");
            obj.SetShipMethodName("");
            obj.SetShippingAddress("");
            obj.SetShipToId("");
            obj.SetShipToName("");
            obj.SetTermsId("");
            obj.SetTermsName("");
            obj.SetTransactionDate("");
            obj.SetVendorAddress("");
            obj.SetVendorId("");
            obj.SetVendorMessage("");
            obj.SetVendorName("");
		  } catch (NativeException) {
		  }
                // Only one licensing path runs, and the first match wins: an already-verified
                // session, then an explicit runtime key, then a runtime context with an HTTP
                // context, and otherwise a normal LicenseManager validation.
                if (ISessionCommands.IsLicenseVerified()) { rtk_pass = true; } else {
                        if (rtk != null) { //pass rtk
                          this.rtk = rtk;
                          // rtk_pass becomes true only if this call returns, so a rejected key
                          // stops construction.
                          LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
                          rtk_pass = true;
                        }
                  else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
                    lock (typeof(System.ComponentModel.LicenseManager)) {
                      // The current license context is saved so that the finally block can put it
                      // back. Code outside this component then never sees the temporary
                      // RuntimeLicenseContext, even when Validate throws.
                      System.ComponentModel.LicenseContext licenseCtx = System.ComponentModel.LicenseManager.CurrentContext;
                      try {
                        System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Purchaseorder), this);
                      }
                      catch (Exception) { }
                      finally {
                        // Unlocking comes before the context is restored, because LicenseManager
                        // rejects changes to CurrentContext while it is locked.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = licenseCtx;
                      }
                    }
                  }
                  else 
		            lob = System.ComponentModel.LicenseManager.Validate(typeof(Purchaseorder), this);
                }
	  }
	  
	  
        /// <summary>
        /// Hidden from IntelliSense. Nothing is built or raised when there is no OnError
        /// subscriber.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
	    if (bus != null) {
	      PurchaseorderErrorEventArgs e = new PurchaseorderErrorEventArgs();
	      // The charset is copied from the engine so the event args can convert text for the
	      // handler.
	      e.Charset = ((ISessionCommands)obj).GetCharset();
	      e._ErrorCode = errorCode;
	      e._Description = description;

	      try {
	          // Marshalling is synchronous. BeginInvoke queues the handler on the UI thread, and
	          // the loop polls every 10 ms until it has finished, so the caller resumes only after
	          // the handler ran.
	          if (invoker != null && invoker.InvokeRequired) {
	            lock (syncObj) {
	              IAsyncResult result = invoker.BeginInvoke(bus, new object[] {this, e});
	              while (!result.IsCompleted) SyncUtility.Wait(syncObj, 10);
	              invoker.EndInvoke(result);
	            }
	          }
	          else {
	            bus(this, e);
	          }
	      } catch (Exception ex) {
	          // A handler exception is reported to the engine with code -1. OnError is not raised
	          // again here, which keeps a failing error handler from feeding back into itself.
	          NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
	          obj.ReportError(ex2);
	      }
	      
	    }
	  }
	  
	  /// <summary>
	  /// Hidden from IntelliSense. accept is a one-element array that acts as an in/out flag:
	  /// element 0 seeds e.Accept and receives the handler's decision.
	  /// </summary>
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
	    if (but != null) {
	      PurchaseorderSSLServerAuthenticationEventArgs e = new PurchaseorderSSLServerAuthenticationEventArgs();
	      e.Charset = ((ISessionCommands)obj).GetCharset();
	      e._CertEncodedB = certEncoded;
	      e._CertSubject = certSubject;
	      e._CertIssuer = certIssuer;
	      e._Status = status;
	      // Only element 0 is read. A null or empty array throws here, before any handler runs.
	      e._Accept = accept[0];

	      try {
	          // Same synchronous marshalling as in FireError.
	          if (invoker != null && invoker.InvokeRequired) {
	            lock (syncObj) {
	              IAsyncResult result = invoker.BeginInvoke(but, new object[] {this, e});
	              while (!result.IsCompleted) SyncUtility.Wait(syncObj, 10);
	              invoker.EndInvoke(result);
	            }
	          }
	          else {
	            but(this, e);
	          }
	      } catch (Exception ex) {
	          // If a certificate handler throws, the exception is reported with code -1. OnError
	          // handlers are then called directly on the current thread, not through
	          // InvokeThrough, before the engine is told.
	          NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
	          if (bus != null) {
	            PurchaseorderErrorEventArgs e2 = new PurchaseorderErrorEventArgs();
	            e2._ErrorCode = ex2.GetErrorCode();
	            e2._Description = ex2.GetDescription();
	            bus(this, e2);
	          }
	          obj.ReportError(ex2);
	      }
	      // This runs even when the handler threw, so the caller gets whatever Accept held at that
	      // point. That is the seeded value if the handler never changed it.
	      accept[0] = e._Accept;
	      
	    }
	  }
	  
	  /// <summary>
	  /// Hidden from IntelliSense. It follows the same pattern as FireStatus: synchronous
	  /// marshalling when needed, and handler exceptions turned into code -1, passed to OnError and
	  /// then to the engine.
	  /// </summary>
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public void FireSSLStatus(string message) {
	    if (buu != null) {
	      PurchaseorderSSLStatusEventArgs e = new PurchaseorderSSLStatusEventArgs();
	      e.Charset = ((ISessionCommands)obj).GetCharset();
	      e._Message = message;

	      try {
	          if (invoker != null && invoker.InvokeRequired) {
	            lock (syncObj) {
	              IAsyncResult result = invoker.BeginInvoke(buu, new object[] {this, e});
	              while (!result.IsCompleted) SyncUtility.Wait(syncObj, 10);
	              invoker.EndInvoke(result);
	            }
	          }
	          else {
	            buu(this, e);
	          }
	      } catch (Exception ex) {
	          NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
	          if (bus != null) {
	            PurchaseorderErrorEventArgs e2 = new PurchaseorderErrorEventArgs();
	            e2._ErrorCode = ex2.GetErrorCode();
	            e2._Description = ex2.GetDescription();
	            bus(this, e2);
	          }
	          obj.ReportError(ex2);
	      }
	      
	    }
	  }
	  
	  /// <summary>
	  /// Hidden from IntelliSense. This is the status counterpart of FireSSLStatus, with the same
	  /// dispatch and error handling.
	  /// </summary>
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public void FireStatus(string message) {
	    if (buv != null) {
	      PurchaseorderStatusEventArgs e = new PurchaseorderStatusEventArgs();
	      e.Charset = ((ISessionCommands)obj).GetCharset();
	      e._Message = message;

	      try {
	          if (invoker != null && invoker.InvokeRequired) {
	            lock (syncObj) {
	              IAsyncResult result = invoker.BeginInvoke(buv, new object[] {this, e});
	              while (!result.IsCompleted) SyncUtility.Wait(syncObj, 10);
	              invoker.EndInvoke(result);
	            }
	          }
	          else {
	            buv(this, e);
	          }
	      } catch (Exception ex) {
	          NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
	          if (bus != null) {
	            PurchaseorderErrorEventArgs e2 = new PurchaseorderErrorEventArgs();
	            e2._ErrorCode = ex2.GetErrorCode();
	            e2._Description = ex2.GetDescription();
	            bus(this, e2);
	          }
	          obj.ReportError(ex2);
	      }
	      
	    }
	  }
	  
	  /// <summary>
	  /// Hidden from IntelliSense. Warnings carry a code and description, and they are dispatched
	  /// like the other events.
	  /// </summary>
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public void FireWarning(int code, string description) {
	    if (buw != null) {
	      PurchaseorderWarningEventArgs e = new PurchaseorderWarningEventArgs();
	      e.Charset = ((ISessionCommands)obj).GetCharset();
	      e._Code = code;
	      e._Description = description;

	      try {
	          if (invoker != null && invoker.InvokeRequired) {
	            lock (syncObj) {
	              IAsyncResult result = invoker.BeginInvoke(buw, new object[] {this, e});
	              while (!result.IsCompleted) SyncUtility.Wait(syncObj, 10);
	              invoker.EndInvoke(result);
	            }
	          }
	          else {
	            buw(this, e);
	          }
	      } catch (Exception ex) {
	          NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
	          if (bus != null) {
	            PurchaseorderErrorEventArgs e2 = new PurchaseorderErrorEventArgs();
	            e2._ErrorCode = ex2.GetErrorCode();
	            e2._Description = ex2.GetDescription();
	            bus(this, e2);
	          }
	          obj.ReportError(ex2);
	      }
	      
	    }
	  }
	  
	  /// <summary>
	  /// lob is set to null after disposal, so a second call does not dispose the license twice.
	  /// </summary>
	  private void MyDispose() {
	    if (lob != null) {
	      lob.Dispose();
	      lob = null;
	    }

	    if (obj != null)
	      obj.Dispose();
	  }
	  
	    ///Description: Runtime license key (derived automatically from the development license).
        /// <summary>
		///  Runtime license key (derived automatically from the development license).
		///
		/// </summary>
		[Browsable(false), DefaultValue(""), Description("Runtime license key (derived automatically from the development license)."), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content), Category("PurchaseOrder")]
		public string RuntimeLicense {
		  // A cached non-empty key is returned as it is. Otherwise one is derived from the
		  // development license and cached. If derivation throws or yields null, the result is ""
		  // and the cache stays empty.
		  get
		  {
		    if ((rtk != null) && (rtk.Length > 0)) return rtk; else
		    {
              try {
                int status = 0;
                rtk = LicenseKeyGenerator.DeriveRuntimeKey(39, typeof(Purchaseorder), ref status);
              } catch (Exception) {} 
              return (rtk != null) ? rtk : "";
          }
		  } 
		  // Null and "" are ignored and leave the current key in place. The value "-" is the one
		  // way to clear the cache: it is first stored and then replaced with null.
		  set { 
		     if ((value != null && value.Length > 0)) rtk = value;
             if (value == "-") rtk = null;
		  } 
		}

/// <summary>
/// MyDispose runs inside try so that base.Dispose always runs, removing the component from its
/// container even if disposing the engine throws.
/// </summary>
protected override void Dispose(bool disposing)
	  {
	    try {
	      MyDispose();
	    } finally {
		  base.Dispose(disposing);
        }
	  }
	  
	  ///Description: Information about the component. Click to visit the product web page.
           /// <summary>
		///  Information about the component. Click to visit the product web page.
		///
		/// </summary>
		[DefaultValue("QuickBooks Integrator 2016 - www.component-vendor.example"), Description("Information about the component. Click to visit the product web page."), ParenthesizePropertyName(true), Editor(typeof(AboutPurchaseorderTypeEditor), typeof(UITypeEditor))]
		public string About {
		  // The getter always returns a fixed build string. The setter discards its value and
		  // exists only so the designer can show the property with its editor.
		  get {
			return "QuickBooks Integrator 2016 [Build 7240]";
              }
		  set { }
		}
	  
	  
	  ///Description: Information about errors during data delivery.
           /// <summary>
	  ///  Information about errors during data delivery.
	  ///
	  /// </summary>
	  [Description("Information about errors during data delivery.")]
	  public event OnErrorHandler OnError {
	    // MethodImplOptions.Synchronized serializes add and remove on this instance, so concurrent
	    // subscriptions do not lose each other's delegates.
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    add { bus += value; }
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    remove { bus -= value; }
	  }
	  
	  ///Description: Fired after the server presents its certificate to the client.
           /// <summary>
	  ///  Fired after the server presents its certificate to the client.
	  ///
	  /// </summary>
	  [Description("Fired after the server presents its certificate to the client.")]
	  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    add { but += value; }
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    remove { but -= value; }
	  }
	  
	  ///Description: Shows the progress of the secure connection.
           /// <summary>
	  ///  Shows the progress of the secure connection.
	  ///
	  /// </summary>
	  [Description("Shows the progress of the secure connection.")]
	  public event OnSSLStatusHandler OnSSLStatus {
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    add { buu += value; }
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    remove { buu -= value; }
	  }
	  
	  ///Description: Shows the progress of the QuickBooks connection.
           /// <summary>
	  ///  Shows the progress of the QuickBooks connection.
	  ///
	  /// </summary>
	  [Description("Shows the progress of the QuickBooks connection.")]
	  public event OnStatusHandler OnStatus {
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    add { buv += value; }
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    remove { buv -= value; }
	  }
	  
	  ///Description: Fired when a warning occurs.
           /// <summary>
	  ///  Fired when a warning occurs.
	  ///
	  /// </summary>
	  [Description("Fired when a warning occurs.")]
	  public event OnWarningHandler OnWarning {
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    add { buw += value; }
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	    remove { buw -= value; }
	  }
	  
	  
	  ///Description: If set to a valid Control, all event calls are synchronized through it.
           /// <summary>
	  ///  If set to a valid Control, all event calls are synchronized through it.
	  ///
	  /// </summary>
	  [DefaultValue(null), Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
	  public System.Windows.Forms.Control InvokeThrough {
	    // Set this to a control on the UI thread so that handlers can touch controls safely. Null
	    // turns marshalling off.
	    get {
	      return invoker;
	    }
	    set {
	      invoker = value;
	    }
	  }

	  ///Description: Gets or sets an object that can be used to synchronize access to this component.
           /// <summary>
	  ///  Gets or sets an object that can be used to synchronize access to this component.
	  ///
	  /// </summary>
	  [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public object SyncRoot {
	     // Both the getter and the setter go to the engine, so the object used for synchronization
	     // belongs to the engine rather than being held in a field of this class.
	     get {
	       return obj.GetSyncRoot();
	     }
	     set {
	       ((ISessionCommands)obj).SetSyncRoot(value);
	     }
	  }

	  //// BEGIN COLLECTION PROPERTY PurchaseOrderItemList///////////////
	  ///Description: Collection of line items.
       /// <summary>
         ///  Collection of line items.
         ///
         /// </summary>
		[Browsable(false),Category("PurchaseOrder"),Description("Collection of line items."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	  public PurchaseOrderItemList LineItems {
	  // Each read creates a new wrapper over the engine's current line items. A NativeException
	  // comes out as ZenviRioException, not ZenviRioPurchaseorderException.
	  get {
	    try {
	      return new PurchaseOrderItemList(obj.GetLineItems(), false);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioException(e);
	    }
	  }
	  }

	  //// END COLLECTION PROPERTY PurchaseOrderItemList///

	  //// BEGIN COLLECTION PROPERTY PurchaseOrderLinkedTransactionList///////////////
	  ///Description: Information used to reference a transaction that is linked to the existing transaction.
       /// <summary>
         ///  Information used to reference a transaction that is linked to the existing transaction.
         ///
         /// </summary>
		[Browsable(false),Category("PurchaseOrder"),Description("Information used to reference a transaction that is linked to the existing transaction."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	  public LinkedTransactionList LinkedTxns {
	  // Each read creates a new wrapper over the engine's linked transactions, with the same
	  // exception conversion as LineItems.
	  get {
	    try {
	      return new LinkedTransactionList(obj.GetLinkedTxns(), true);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioException(e);
	    }
	  }
	  }

	  //// END COLLECTION PROPERTY PurchaseOrderLinkedTransactionList///

	  ///Description: Date when payment is due.
           /// <summary>
         ///  Date when payment is due.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Date when payment is due.")]
	  public string DueDate
	  {
	    // Properties follow one pattern: the engine holds the value, and a NativeException is
	    // rethrown as ZenviRioPurchaseorderException. Other exception types pass through unchanged.
	    get {
	      try {
	        return obj.GetDueDate();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetDueDate(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Date shipment is expected.
           /// <summary>
         ///  Date shipment is expected.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Date shipment is expected.")]
	  public string ExpectedDate
	  {
	    get {
	      try {
	        return obj.GetExpectedDate();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetExpectedDate(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Indicates whether to include linked transactions in the response.
           /// <summary>
         ///  Indicates whether to include linked transactions in the response.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(false),Category("PurchaseOrder"),Description("Indicates whether to include linked transactions in the response.")]
	  public bool IncludeLinkedTxns
	  {
	    get {
	      try {
	        return ((TransactionOperation)obj).GetIncludeLinkedTxns();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetIncludeLinkedTxns(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Indicates whether all of the items in the purchase order have been received.
           /// <summary>
         ///  Indicates whether all of the items in the purchase order have been received.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(false),ReadOnly(true),Category("PurchaseOrder"),Description("Indicates whether all of the items in the purchase order have been received."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool IsFullyReceived
	  {
	    get {
	      try {
	        return obj.GetIsFullyReceived();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Whether this transaction is to be printed.
           /// <summary>
         ///  Whether this transaction is to be printed.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(true),Category("PurchaseOrder"),Description("Whether this transaction is to be printed.")]
	  public bool IsToBePrinted
	  {
	    get {
	      try {
	        return obj.GetIsToBePrinted();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetIsToBePrinted(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Whether the purchase order is manually closed.
           /// <summary>
         ///  Whether the purchase order is manually closed.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(ManuallyCloseds.mcNotSet),Category("PurchaseOrder"),Description("Whether the purchase order is manually closed.")]
	  public ManuallyCloseds ManuallyClosed
	  {
	    get {
	      try {
	        // The engine stores this as an int. Casting back does not check the value, so an int
	        // outside ManuallyCloseds comes back as an unnamed enum value.
	        return (ManuallyCloseds)obj.GetManuallyClosed();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetManuallyClosed((int)value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Memo to appear on internal reports only.
           /// <summary>
         ///  Memo to appear on internal reports only.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Memo to appear on internal reports only.")]
	  public string Memo
	  {
	    get {
	      try {
	        return obj.GetMemo();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetMemo(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Pre-defined QuickBooks Custom Field.
           /// <summary>
         ///  Pre-defined QuickBooks Custom Field.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Pre-defined QuickBooks Custom Field.")]
	  public string Other1
	  {
	    get {
	      try {
	        return obj.GetOther1();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetOther1(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Pre-defined QuickBooks Custom Field.
           /// <summary>
         ///  Pre-defined QuickBooks Custom Field.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Pre-defined QuickBooks Custom Field.")]
	  public string Other2
	  {
	    get {
	      try {
	        return obj.GetOther2();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetOther2(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: An aggregate consisting of various QuickBooks connection properties.
           /// <summary>
         ///  An aggregate consisting of various QuickBooks connection properties.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("An aggregate consisting of various QuickBooks connection properties.")]
	  public string QBConnectionString
	  {
	    get {
	      try {
	        return ((AccountingConnection)obj).GetConnectionString();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetConnectionString(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: The request aggregate.
           /// <summary>
         ///  The request aggregate.
         ///
         /// </summary>
		[Browsable(false),DefaultValue(""),Category("PurchaseOrder"),Description("The request aggregate."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public string QBRequestAggregate
	  {
	    get {
	      try {
	        return obj.GetRequestXml2();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    // Setting this hands the text to the engine as the request XML. The getter reads the
	    // engine's request XML through a separate call.
	    set {
	      
	      try {
	        obj.SetRequestXml(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: The Id of the next message to be sent to QuickBooks.
           /// <summary>
         ///  The Id of the next message to be sent to QuickBooks.
         ///
         /// </summary>
		[Browsable(false),DefaultValue(""),Category("PurchaseOrder"),Description("The Id of the next message to be sent to QuickBooks."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public string QBRequestId
	  {
	    get {
	      try {
	        return ((AccountingConnection)obj).GetMessageSetId();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetMessageSetId(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Defines whether the request is made online or stored offline.
           /// <summary>
         ///  Defines whether the request is made online or stored offline.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(PurchaseorderQBRequestModes.rmOnline),Category("PurchaseOrder"),Description("Defines whether the request is made online or stored offline.")]
	  public PurchaseorderQBRequestModes QBRequestMode
	  {
	    get {
	      try {
	        // The stored int is cast without checking, as with ManuallyClosed.
	        return (PurchaseorderQBRequestModes)obj.GetRequestMode();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetRequestMode((int)value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: The last QBXML response aggregate received from QuickBooks.
           /// <summary>
         ///  The last QBXML response aggregate received from QuickBooks.
         ///
         /// </summary>
		[Browsable(false),DefaultValue(""),Category("PurchaseOrder"),Description("The last QBXML response aggregate received from QuickBooks."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public string QBResponseAggregate
	  {
	    get {
	      try {
	        return obj.GetResponseXml();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      // Setting this passes the XML to ProcessResponseXml rather than only storing it, so the
	      // engine's state is built from the supplied text.
	      try {
	        obj.ProcessResponseXml(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: The version of QBXML used in the outgoing message.
           /// <summary>
         ///  The version of QBXML used in the outgoing message.
         ///
         /// </summary>
		[Browsable(false),DefaultValue("3.0"),Category("PurchaseOrder"),Description("The version of QBXML used in the outgoing message."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public string QBXMLVersion
	  {
	    get {
	      try {
	        return obj.GetQbxmlVersion();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetQbxmlVersion(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: An alphanumerical identifier generated by the server.
           /// <summary>
         ///  An alphanumerical identifier generated by the server.
         ///
         /// </summary>
		[Browsable(false),DefaultValue(""),ReadOnly(true),Category("PurchaseOrder"),Description("An alphanumerical identifier generated by the server."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public string RefId
	  {
	    get {
	      try {
	        return obj.GetRefId();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference number for the transaction.
           /// <summary>
         ///  Reference number for the transaction.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference number for the transaction.")]
	  public string RefNumber
	  {
	    get {
	      try {
	        return obj.GetRefNumber();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetRefNumber(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to preferred method of shipping.
           /// <summary>
         ///  Reference to preferred method of shipping.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to preferred method of shipping.")]
	  public string ShipMethodId
	  {
	    get {
	      try {
	        return obj.GetShipMethodId();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetShipMethodId(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to preferred method of shipping.
           /// <summary>
         ///  Reference to preferred method of shipping.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to preferred method of shipping.")]
	  public string ShipMethodName
	  {
	    get {
	      try {
	        return obj.GetShipMethodName();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetShipMethodName(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Address to ship to.
           /// <summary>
         ///  Address to ship to.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Address to ship to.")]
	  public string ShippingAddress
	  {
	    get {
	      try {
	        return obj.GetShippingAddress();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetShippingAddress(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to entity to whom shipment is to be made.
           /// <summary>
         ///  Reference to entity to whom shipment is to be made.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to entity to whom shipment is to be made.")]
	  public string ShipToId
	  {
	    get {
	      try {
	        return obj.GetShipToId();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetShipToId(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to entity to whom shipment is to be made.
           /// <summary>
         ///  Reference to entity to whom shipment is to be made.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to entity to whom shipment is to be made.")]
	  public string ShipToName
	  {
	    get {
	      try {
	        return obj.GetShipToName();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetShipToName(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to terms of payment.
           /// <summary>
         ///  Reference to terms of payment.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to terms of payment.")]
	  public string TermsId
	  {
	    get {
	      try {
	        return obj.GetTermsId();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetTermsId(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to terms of payment.
           /// <summary>
         ///  Reference to terms of payment.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to terms of payment.")]
	  public string TermsName
	  {
	    get {
	      try {
	        return obj.GetTermsName();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetTermsName(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: The total amount.
           /// <summary>
         ///  The total amount.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),ReadOnly(true),Category("PurchaseOrder"),Description("The total amount."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public string TotalAmount
	  {
	    get {
	      try {
	        return obj.GetTotalAmount();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Date of transaction.
           /// <summary>
         ///  Date of transaction.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Date of transaction.")]
	  public string TransactionDate
	  {
	    get {
	      try {
	        return obj.GetTransactionDate();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetTransactionDate(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Address of vendor.
           /// <summary>
         ///  Address of vendor.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Address of vendor.")]
	  public string VendorAddress
	  {
	    get {
	      try {
	        return obj.GetVendorAddress();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetVendorAddress(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to the vendor for this transaction.
           /// <summary>
         ///  Reference to the vendor for this transaction.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to the vendor for this transaction.")]
	  public string VendorId
	  {
	    get {
	      try {
	        return obj.GetVendorId();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetVendorId(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Message to appear to vendor.
           /// <summary>
         ///  Message to appear to vendor.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Message to appear to vendor.")]
	  public string VendorMessage
	  {
	    get {
	      try {
	        return obj.GetVendorMessage();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetVendorMessage(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Reference to the vendor for this transaction.
           /// <summary>
         ///  Reference to the vendor for this transaction.
         ///
         /// </summary>
		[Browsable(true),DefaultValue(""),Category("PurchaseOrder"),Description("Reference to the vendor for this transaction.")]
	  public string VendorName
	  {
	    get {
	      try {
	        return obj.GetVendorName();
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	    set {
	      
	      try {
	        obj.SetVendorName(value);
	      } catch(NativeException e) {
	        throw new ZenviRioPurchaseorderException(e);
	      }
	    }
	  }

	  ///Description: Creates a new purchaseorder in QuickBooks.
           /// <summary>
         ///  Creates a new purchaseorder in QuickBooks.
         ///
         /// </summary>
	  public void Add() {
		// Every public operation starts with this check. The first call to any of them validates
		// rtk, which may still be null, and later calls skip it. Validation happens before the
		// engine is touched, so a rejected key leaves engine state unchanged.
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      // A NativeException from the engine surfaces as ZenviRioPurchaseorderException. Validation
	      // failures above are not converted.
	      obj.SendAdd();
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Checks if the request has been processed.
           /// <summary>
         ///  Checks if the request has been processed.
         ///
         /// </summary>
	  public string CheckRequestStatus(string requestId) {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      return obj.CheckRequestStatus(requestId);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Closes the connection to QuickBooks and frees the memory used by it.
           /// <summary>
         ///  Closes the connection to QuickBooks and frees the memory used by it.
         ///
         /// </summary>
	  public void CloseQBConnection() {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      obj.CloseConnection();
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Sets or retrieves a configuration setting.
           /// <summary>
         ///  Sets or retrieves a configuration setting.
         ///
         /// </summary>
	  public string Config(string configurationString) {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
		// "NodeID" is answered locally without reaching the engine. The comparison is exact and
		// case-sensitive, so a name such as "nodeid" is passed on to the engine.
		if (configurationString == "NodeID") {
		  return ConfigDefaults.GetNodeId();
    }
    
	    try {
	      return ((ISessionCommands)obj).Config(configurationString);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Deletes a purchaseorder from QuickBooks.
           /// <summary>
         ///  Deletes a purchaseorder from QuickBooks.
         ///
         /// </summary>
	  public void Delete() {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      ((QbRequestBase)obj).SendQuery();
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Retrieves purchaseorder info from QuickBooks.
           /// <summary>
         ///  Retrieves purchaseorder info from QuickBooks.
         ///
         /// </summary>
	  public void Get(string id) {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      // The id is passed to the engine as given. Null and empty values are neither checked nor
	      // rejected here.
	      obj.SendGet(id);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Reads the value of a field. This method can be used to read the value of 'user defined fields' in QuickBooks.
           /// <summary>
         ///  Reads the value of a field. This method can be used to read the value of 'user defined fields' in QuickBooks.
         ///
         /// </summary>
	  public string GetCustomField(string fieldName) {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      // Lookup by field name is done entirely in the engine, including what comes back when no
	      // field matches.
	      return obj.FindCustomFieldValue(fieldName);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Imports the contents of an XML file into the current object.
           /// <summary>
         ///  Imports the contents of an XML file into the current object.
         ///
         /// </summary>
	  public void ImportQBXML(string XMLData) {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      // The XML is handed to ProcessResponse, the engine's response-processing call, rather
	      // than to ProcessResponseXml, which the QBResponseAggregate setter uses.
	      obj.ProcessResponse(XMLData);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Opens a connection to QuickBooks and initializes any resources needed to complete the transaction.
           /// <summary>
         ///  Opens a connection to QuickBooks and initializes any resources needed to complete the transaction.
         ///
         /// </summary>
	  public void OpenQBConnection() {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      obj.OpenConnection();
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Resets all properties to their default values.
           /// <summary>
         ///  Resets all properties to their default values.
         ///
         /// </summary>
	  public void Reset() {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      obj.ResetResponse();
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Writes the value of a field for a custom 'user-defined' field.
           /// <summary>
         ///  Writes the value of a field for a custom 'user-defined' field.
         ///
         /// </summary>
	  public void SetCustomField(string fieldName, string fieldValue) {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      // The engine stores the name and value pair. This method does not check for null or
	      // duplicate names.
	      obj.SetCustomField(fieldName, fieldValue);
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	  ///Description: Updates the purchaseorder in QuickBooks.
           /// <summary>
         ///  Updates the purchaseorder in QuickBooks.
         ///
         /// </summary>
	  public void Update() {
		if (!rtk_pass) {
            LicenseKeyGenerator.ValidateRuntimeKey(39, typeof(Purchaseorder), rtk);
            rtk_pass = true;
          }
	    try {
	      obj.SendMod();
	    }
	    catch(NativeException e) {
	      throw new ZenviRioPurchaseorderException(e);
	    }
	  }
	  
	}

}
