/*
 * Wraps a native DepositRecord as a designer-friendly component for building, sending and reading
 * one deposit transaction. The constructor creates the record with a shared lock object, blanks
 * its fields and settles licensing. Every public method then runs a one-time license check before
 * delegating to the record, and every property reads or writes a record field. A NativeException
 * from the record is rethrown as ZenviRioDepositException, except in DepositLineItems. The record
 * reports progress and faults back through the Fire methods, which raise the public events either
 * directly or marshalled onto the InvokeThrough control's thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;
using nsoftware.ZenviRio;
using App.Transactions;

namespace nsoftware.ZenviRio {
		/// <summary>
		/// OnWarning is the event a designer opens by default for this component.
		/// </summary>
		[DefaultEvent("OnWarning")]
		[LicenseProvider(typeof(DepositExtraValues))]
		public class Deposit : Component, DepositSession, IDataReceiver, IClientManager {
			#region Internal Classes

			private static object GetHttpContextBase() {
				return null;
			}
			#endregion
			private static object GetHttpContext() {
				try {
					return httpCtx ?? GetHttpContextBase();
				} catch {
					return null;
				}
			}
			#region Constructors
			/// <summary>
			/// The convenience constructors forward to the two-argument form, passing null for
			/// whatever is not given.
			/// </summary>
			public Deposit()	: this(null, null) {}
			public Deposit(string rtk) : this(null, rtk) {}
			public Deposit(System.ComponentModel.IContainer container)	: this(container, null) {}
			
			/// <summary>
			/// Becomes true once licensing is satisfied. While it is false, the first public method
			/// call validates rtk and then sets it.
			/// </summary>
			private bool rtk_pass = false;
			public Deposit(System.ComponentModel.IContainer container, string rtk) {
				
				
				
				// Adding the component to a container lets that container dispose it along with
				// its other members.
				if (container != null) {
					container.Add(this);
					
				}
				// syncObj is created before the record and handed to it, so the record and the
				// Fire methods below lock the same object.
				try {
					syncObj = new Object();
					obj = new DepositRecord(this, syncObj);
					// Every string field starts as an empty string and the request mode starts as
					// 0. If a NativeException is thrown partway through, it is swallowed, and the
					// fields after the failing call keep whatever the record gave them.
					obj.SetCashBackAccountListId("");
					obj.SetCashBackAccountFullName("");
					obj.SetCashBackAmount("");
					obj.SetCashBackMemo("");
					obj.SetDepositToAccountListId("");
					obj.SetDepositToAccountFullName("");
					obj.SetMemo("");
					obj.SetConnectionString("");
					obj.SetRequestMode(0);
					obj.SetTxnDate("");
				} catch (NativeException e) {
				}
				
				// Licensing is settled by the first case that applies: an already licensed
				// session, an explicit runtime key, the hosted-context path, or standard
				// LicenseManager validation.
				if (ISessionCommands.IsLicensed()) {
					rtk_pass=true;
				}
				else if (rtk != null) {
					// The key is stored before validation so that RuntimeLicense returns it.
					// rtk_pass is set only after ValidateKey returns.
					this.rtk = rtk;
					LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
					rtk_pass=true;
				}
				else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					lock(typeof(LicenseManager)) {
						System.ComponentModel.LicenseContext oldCtx = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(Deposit), this);
						} catch(Exception) {
						} finally {
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = oldCtx;
						}
					
					}
				} else {
					// On this path rtk_pass stays false, so the first public method call also runs
					// ValidateKey. The License returned here is kept in lob until MyDispose
					// releases it.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(Deposit), this);
				}
			}
			/// <summary>
			/// Releases the license object and then the record. lob is set to null so a second call
			/// does not dispose it again.
			/// </summary>
			private void MyDispose() {
				if (lob != null) {
					lob.Dispose();
					lob = null;
				}
				if (obj != null) obj.Dispose();
			}


			#endregion
			#region Destructors

			#endregion

			#region Properties
			
			#region Runtime
			/// <summary>
			/// A static key for LicenseManager.LockContext, shared by every Deposit instance in the
			/// process.
			/// </summary>
			private static readonly object licenseManagerLock = new object();
			private static object httpCtx = null;
			
			//provides runtime licensing feature
			[
			Description("Runtime license key (derived automatically from the development license)."),
			Category("Deposit"),
			DefaultValue(""),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			]
			public string RuntimeLicense { get {
			// Example: with no key set and GetKey succeeding, the first read stores the generated
			// key in rtk, and later reads return it without regenerating. If GetKey throws, the
			// error is dropped and the getter returns an empty string.
			if (rtk == null || rtk.Length <= 0) {
				try {
					int structLen = 0;
					rtk = LicenseKeyGenerator.GetKey(90, typeof(Deposit), ref structLen);
				} catch (Exception) {}
			}
			return rtk == null ? "" : rtk; 
		}
		set {
			// Null or empty assignments leave rtk unchanged. "-" is stored first and then cleared
			// to null, so the next read tries GetKey again.
			if (value != null && value.Length > 0) rtk = value;
			if (value == "-") rtk = null;
		} }
			private string rtk;
		private System.ComponentModel.License lob;
			#endregion
			/// <summary>
			/// Disposes of the component's resources.
			/// </summary>
			protected override void Dispose(bool disposing) {
				// base.Dispose runs in finally, so the base component is disposed even if
				// releasing the record throws. The disposing flag is not consulted, so MyDispose
				// runs on both paths.
				try {
					MyDispose();
				} finally {
					base.Dispose(disposing);
				}
			}

			#region aboutDlg
			[
			DefaultValue("QuickBooks Integrator 2016 - www.componentvendor.example"),
			Editor(typeof(AboutDepositTypeEditor), typeof(UITypeEditor)),
			ParenthesizePropertyName(true),
			Description("Information about the component. Click to visit the product web page.")
			]
			public string About
			{
				// Always returns the fixed build text. The setter discards assignments, so values
				// written by a designer have no effect.
				get {
					return "QuickBooks Integrator 2016 [Build 7240]";
				}
				set {
				}
			}
			
			#endregion


			
			#endregion



			
			// Events
			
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
			

			#region State
		
        /// <summary>
        /// If this control is set and its InvokeRequired is true when an event fires, the handler
        /// runs on the control's thread. Otherwise it runs on whichever thread the record fires
        /// from.
        /// </summary>
        [Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
        public Control InvokeThrough { get {
                return invoker; 
            } set { 
                invoker = value;
            } }
        private Control invoker;
		
	/// <summary>
	/// The native record that holds every property value and performs every operation. All members
	/// of this class delegate to it.
	/// </summary>
	private DepositRecord obj;
	private object syncObj;
	
	/// <summary>
	/// Reads go to the record directly, while writes go through its ISessionCommands interface.
	/// </summary>
	[Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot { get { return obj.GetSyncRoot(); } set { ((ISessionCommands)obj).SetSyncRoot(value); } }
	#endregion
		
    #region FireEvents
    public delegate void OnErrorHandler(object sender, DepositErrorEventArgs e);
    /// <summary>
    /// Called by the record to raise OnError, and does nothing when no handler is attached. The
    /// charset is read from the record so handlers see the session's current value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        DepositErrorEventArgs e = new DepositErrorEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          // With a marshalling control on another thread, the handler is queued with BeginInvoke.
          // This thread then polls for completion in 10 ms waits on syncObj while holding it, and
          // EndInvoke rethrows any handler exception into the catch below.
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
              while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else {
            // Without marshalling, the handler runs synchronously on the calling thread.
            OnError(this, e);
          }
        } catch (Exception ex) {
          // A handler failure becomes a NativeException with code -1 and is reported to the
          // record. Unlike the other Fire methods, it is not routed to OnError, which would call
          // the same failing handler again.
          NativeException enew = new NativeException(ex, -1, "External application error: " + ex.Message);
          obj.ReportError(enew);
        }
      }
    }
    

    public delegate void OnSSLServerAuthenticationHandler(object sender, DepositSSLServerAuthenticationEventArgs e);
    /// <summary>
    /// accept is a one-element in/out array: element 0 seeds Accept and receives the handler's
    /// final choice. Example: if accept[0] is false and a handler sets Accept to true, accept[0]
    /// ends up true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        DepositSSLServerAuthenticationEventArgs e = new DepositSSLServerAuthenticationEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
              while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else {
            OnSSLServerAuthentication(this, e);
          }
        } catch (Exception ex) {
          NativeException enew = new NativeException(ex, -1, "External application error: " + ex.Message);
          // In this and the remaining Fire methods, a handler failure is first raised as OnError
          // directly on the current thread, bypassing InvokeThrough, and then reported to the
          // record.
          if (OnError != null) {
            DepositErrorEventArgs ee = new DepositErrorEventArgs();
            ee._ErrorCode = enew.GetCode();
            ee._Description = enew.GetDescription();
            OnError(this, ee);
          }
          obj.ReportError(enew);
        }
        // The copy-back happens after the catch, so a value the handler set before throwing is
        // still returned to the caller.
        accept[0] = e._Accept;
      }
    }
    

    public delegate void OnSSLStatusHandler(object sender, DepositSSLStatusEventArgs e);
    /// <summary>
    /// Carries secure-connection progress text from the record. Dispatch and failure handling match
    /// FireSSLServerAuthentication, but nothing is returned to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        DepositSSLStatusEventArgs e = new DepositSSLStatusEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
              while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else {
            OnSSLStatus(this, e);
          }
        } catch (Exception ex) {
          NativeException enew = new NativeException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            DepositErrorEventArgs ee = new DepositErrorEventArgs();
            ee._ErrorCode = enew.GetCode();
            ee._Description = enew.GetDescription();
            OnError(this, ee);
          }
          obj.ReportError(enew);
        }
      }
    }
    

    public delegate void OnStatusHandler(object sender, DepositStatusEventArgs e);
    /// <summary>
    /// Carries connection progress text from the record, with the same dispatch and failure routing
    /// as the other Fire methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string message) {
      if (OnStatus != null) {
        DepositStatusEventArgs e = new DepositStatusEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] {this, e});
              while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else {
            OnStatus(this, e);
          }
        } catch (Exception ex) {
          NativeException enew = new NativeException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            DepositErrorEventArgs ee = new DepositErrorEventArgs();
            ee._ErrorCode = enew.GetCode();
            ee._Description = enew.GetDescription();
            OnError(this, ee);
          }
          obj.ReportError(enew);
        }
      }
    }
    

    public delegate void OnWarningHandler(object sender, DepositWarningEventArgs e);
    /// <summary>
    /// Carries a warning code and text from the record. A handler that throws is reported through
    /// OnError and then to the record, like the other non-error events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int code, string description) {
      if (OnWarning != null) {
        DepositWarningEventArgs e = new DepositWarningEventArgs();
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
          } else {
            OnWarning(this, e);
          }
        } catch (Exception ex) {
          NativeException enew = new NativeException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            DepositErrorEventArgs ee = new DepositErrorEventArgs();
            ee._ErrorCode = enew.GetCode();
            ee._Description = enew.GetDescription();
            OnError(this, ee);
          }
          obj.ReportError(enew);
        }
      }
    }
    
    #endregion

		#region Methods

		#region Accessible from Visual Designer
		
		/// <summary>
        /// Add a deposit in QuickBooks based on the current property values.
        /// </summary>
        public void Add() {
            // Each public method repeats this one-time check. While rtk_pass is false, it
            // validates rtk, which may still be null, and sets the flag only after ValidateKey
            // returns, so a failed validation is attempted again on the next call.
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        // Delegates the add to the record. A NativeException surfaces as ZenviRioDepositException.
        obj.SendAdd();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Cancel the currently set transaction.

		/// </summary>
        public void Cancel() {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        // Calls VoidTransaction on the record through its TransactionOperation interface.
        try {
        ((TransactionOperation)(obj)).VoidTransaction();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Return the status of a queued request.

        /// </summary>
        public string CheckRequestStatus(string requestId) {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        // Returns the record's status string for the given request id unchanged.
        return obj.CheckRequestStatus(requestId);

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Closes the QuickBooks connection.
        /// </summary>

		/// <remarks>
        /// Use OpenQBConnection to create the connection before calling any other methods; the connection will automatically close when the component is destroyed.  CloseQBConnection can be used to finalize any connection changes and close it immediately.

		/// </remarks>
        public void CloseQBConnection() {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        obj.CloseConnection();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
        public string Config(string configurationString) {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        // The match is exact and case-sensitive: "NodeID" is answered from ConfigDefaults without
        // touching the record, while "nodeid" falls through to the record.
        if (configurationString == "NodeID") {
            return ConfigDefaults.GetNodeId();

        }
        
        else {
        
        try {
        // Every other configuration string goes to the record, and its NativeException becomes
        // ZenviRioDepositException.
        return ((ISessionCommands)obj).Config(configurationString);

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        }
        
        public void Delete() {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        obj.SendQuery();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Retrieves the current Deposit based on the given Id.
        /// </summary>
        public void Get(string id) {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        // The id is passed to the record unchanged.
        obj.SendGet(id);

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Custom field values in the list of custom fields of this transaction.

		/// </summary>
        public string GetCustomField(string fieldName) {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        // Looks fieldName up in the record's custom fields and returns its value.
        return obj.FindCustomFieldValue(fieldName);

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Imports the specified QBXML data into the component.
        /// </summary>
        public void ImportQBXML(string XMLData) {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        // Passes the XML to the record's ProcessResponse. This method itself makes no connection
        // call.
        obj.ProcessResponse(XMLData);

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// This method creates the initial connection with QuickBooks.  

		/// </summary>
        public void OpenQBConnection() {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        obj.OpenConnection();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Resets all properties to their default values.
        /// </summary>
        public void Reset() {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        obj.ResetResponse();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Custom field values in the list of custom fields of this transaction.

		/// </summary>
        public void SetCustomField(string fieldName, string fieldValue) {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        // The name and value go to the record as given.
        obj.SetCustomField(fieldName, fieldValue);

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		/// <summary>
        /// Update a already deposit in QuickBooks based on the current property values.

        /// </summary>
	 	public void Update() {
            if (!rtk_pass) {
                LicenseKeyGenerator.ValidateKey(90, typeof(Deposit), rtk);
                rtk_pass = true;
            }
            
        try {
        obj.SendMod();

        }
        

        catch(NativeException e) {
        throw new ZenviRioDepositException(e);
        }
        }
        
		#endregion
		#region Methods (Protected)
		#region Methods accessible from the Visual Designer
		#endregion
		#endregion
		#endregion

	#region Object Model
	
	[Browsable(false)]
	/// <summary> Collection of line items associated with this deposit.</summary>
		[Description("Collection of line items associated with this deposit.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DepositLineList DepositLineItems {
			get {
				try {
					// Each read builds a new list over the collection. Failures surface as
					// ZenviRioException here, not ZenviRioDepositException as in the other members.
					return new DepositLineList(obj.GetDepositLines(), false);
				} catch (NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}
	
	
	/// <summary> Reference to the bank or credit card company.</summary>
		
		
		[Description("Reference to the bank or credit card company.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CashBackAccountId {
				
			// This property and the ones below follow one pattern: the getter and setter forward
			// to the matching record accessor, and a NativeException is wrapped in
			// ZenviRioDepositException.
			get {
				try {
					return obj.GetCashBackAccountListId();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetCashBackAccountListId(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> Reference to the bank or credit card company.</summary>
		
		
		[Description("Reference to the bank or credit card company.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CashBackAccountName {
				
			get {
				try {
					return obj.GetCashBackAccountFullName();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetCashBackAccountFullName(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> Cash Back Amount.</summary>
		
		
		[Description("Cash Back Amount.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CashBackAmount {
				
			get {
				try {
					return obj.GetCashBackAmount();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetCashBackAmount(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> Id of the cash back transaction.</summary>
		
		
		[Description("Id of the cash back transaction.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string CashBackId {
				
			// Read-only. The value comes from the record's cash back line and cannot be assigned
			// through this component.
			get {
				try {
					return obj.GetCashBackLineId();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			}		
	/// <summary> Additional info for the cash back transaction.</summary>
		
		
		[Description("Additional info for the cash back transaction.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CashBackMemo {
				
			get {
				try {
					return obj.GetCashBackMemo();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetCashBackMemo(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> Account to deposit funds to.</summary>
		
		
		[Description("Account to deposit funds to.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DepositToAccountId {
				
			get {
				try {
					return obj.GetDepositToAccountListId();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetDepositToAccountListId(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> Account to deposit funds to.</summary>
		
		
		[Description("Account to deposit funds to.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DepositToAccountName {
				
			get {
				try {
					return obj.GetDepositToAccountFullName();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetDepositToAccountFullName(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> Memo to appear on internal reports only.</summary>
		
		
		[Description("Memo to appear on internal reports only.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Memo {
				
			get {
				try {
					return obj.GetMemo();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetMemo(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	
	/// <summary> An aggregate consisting of various QuickBooks connection properties.</summary>
		
		
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string QBConnectionString {
				
			get {
				try {
					// The getter reads through the AccountingConnection interface, while the
					// setter calls the record directly. Both reach the same record.
					return ((AccountingConnection) (obj)).GetConnectionString();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetConnectionString(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> The request aggregate.</summary>
		
		
		[Description("The request aggregate.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public string QBRequestAggregate {
				
			get {
				try {
					// Reads use GetRequestXml2 through QbRequestBase, while writes go to
					// SetRequestXml.
					return ((QbRequestBase) (obj)).GetRequestXml2();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetRequestXml(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> The Id of the next message to be sent to QuickBooks.</summary>
		
		
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public string QBRequestId {
				
			get {
				try {
					// The getter reads through AccountingConnection, and the setter writes the
					// message set id on the record directly.
					return ((AccountingConnection) (obj)).GetMessageSetId();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetMessageSetId(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	
	/// <summary> Defines whether the request is made online or stored offline.</summary>
		
		
		[Description("Defines whether the request is made online or stored offline.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue(DepositQBRequestModes.rmOnline)]
		public DepositQBRequestModes QBRequestMode {
				
			get {
				try {
					// The record keeps the mode as an int and this property casts in both
					// directions, so an int the enum does not name passes through unchecked.
					return (DepositQBRequestModes)obj.GetRequestMode();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetRequestMode((int)value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> The last QBXML response aggregate received from QuickBooks.</summary>
		
		
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public string QBResponseAggregate {
				
			get {
				try {
					return obj.GetResponseXml();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					// Assigning hands the text to the record's ProcessResponseXml. The getter
					// returns the record's GetResponseXml.
					obj.ProcessResponseXml(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> The version of QBXML used in the outgoing message.</summary>
		
		
		[Description("The version of QBXML used in the outgoing message.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("3.0")]
		public string QBXMLVersion {
				
			get {
				try {
					return obj.GetQbxmlVersion();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetQbxmlVersion(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	/// <summary> An alphanumerical identifier generated by the server.</summary>
		
		
		[Description("An alphanumerical identifier generated by the server.")]
		[Category("Deposit")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string RefId {
				
			get {
				try {
					// Read-only; no setter exists, and a NativeException becomes
					// ZenviRioDepositException as with the other properties.
					return obj.GetTxnId();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			}		
	/// <summary> The total of the deposit.</summary>
		
		
		[Description("The total of the deposit.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string TotalDeposit {
				
			get {
				try {
					// The value comes from the record, and there is no setter.
					return obj.GetDepositTotal();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			}		
	/// <summary> Date of transaction.</summary>
		
		
		[Description("Date of transaction.")]
		[Category("Deposit")]
		[Browsable(true)]
		[DefaultValue("")]
		public string TransactionDate {
				
			get {
				try {
					// Starts as an empty string from the constructor. The text is passed to the
					// record without being parsed here.
					return obj.GetTxnDate();
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
			}
			
			set {
				try {
					obj.SetTxnDate(value);
				} catch (NativeException e) {
					throw new ZenviRioDepositException(e);
				}
				}
			}		
	#endregion


	}
}
