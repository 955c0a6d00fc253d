using System;
using System.ComponentModel;

namespace nsoftware.ZenviRio{
	using App.Transactions;

	
	
	
	
	
	
    /// <summary>The Statementcharge component is a simple component that may be used to create a charge for a customer's statement. These statement charges are separate from invoices.
    ///      	<p>
    ///      	To create a statement charge, set the customer id (ListID obtained from querying QuickBooks,
    ///      	for example). Other information about the statement charge may be required such as the date, item referenced by its
    ///      	ListID, and the Accounts Receivable account to which the amount referenced in the charge should be added. Once all
    ///      	the appropriate fields have been provided, call Add.
    ///      	</p>
    /// </summary>
    /// <remarks>
    ///      StatementCharge names for each field are derived from the name of the same field in QuickBooks with the exception
    ///      of the customer fields. To avoid conflicts with Customer, the word Customer was added to many of the fields (for
    ///      example, the customer name field became CustomerName).
    /// </remarks>
    [DefaultEvent("OnWarning")]
    [LicenseProvider(typeof(nsoftware.ZenviRio.StatementchargeExtraValues))]
    public class Statementcharge : System.ComponentModel.Component, TelriRaConnector, IDataReceiver, IClientManager {
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        private static object GetHttpContextBase() {
            return null;
        }

        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        private StatementCharge obj;
        private object syncObj;
        private string rtk;
        
        private System.ComponentModel.License lob;
        public Statementcharge() : this(null, null) {}
        public Statementcharge(string rtk) : this(null, rtk) {}
        public Statementcharge(System.ComponentModel.IContainer container) : this(container, null) {}
        
        private bool rtk_pass = false;
        public Statementcharge(System.ComponentModel.IContainer container, string rtk) {
            // The component is added to the container before anything below can throw. A
            // container-owned instance is then disposed with its container even when license
            // validation fails.
            if (container != null)
                container.Add(this);
            try {
                // syncObj must exist before the engine is built. It is handed to the engine and is
                // also the lock every Fire method holds while waiting on the UI thread.
                syncObj = new object ();
                obj = new StatementCharge(this, syncObj);
			    // Each call below is the same call a property setter makes, given an empty value:
			    // Amount, ARAccountId, ARAccountName, BilledDate, ClassId, ClassName, CustomerId,
			    // CustomerName, Description, DueDate, ItemId, ItemName, QBConnectionString,
			    // QBRequestMode (with 0), Quantity, Rate, RefNumber and TransactionDate. The first
			    // NativeException ends the sequence and is dropped, so the fields after it are not
			    // set here.
			    obj.SetAmount("");
			    obj.SetARAccountId("");
			    obj.SetARAccountName("");
			    obj.SetBilledDate("");
			    obj.SetClassId("");
			    obj.SetClassName("");
			    obj.SetCustomerId("");
			    obj.SetCustomerName("");
			    obj.SetDescription("");
			    obj.SetDueDate("");
			    obj.SetItemId("");
			    obj.SetItemName("");
			    obj.SetConnectionString("");
			    obj.SetRequestMode(0);
			    obj.SetQuantity("");
			    obj.SetRate("");
			    obj.SetRefNumber("");
			    obj.SetTransactionDate("");
            } catch (NativeException) {
            }
            // When P() returns true, no key is registered and rtk_pass is set at once, so the
            // methods below never call K.
            if (ISessionCommands.P()) {
                rtk_pass = true;
            } else {
                // An explicit key is kept in rtk and registered now, so RuntimeLicense returns
                // this key unchanged and no method repeats the registration.
                if (rtk != null) {
                    this.rtk = rtk;
                    LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
                    rtk_pass = true;
                } else 
                if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                    lock(typeof(System.ComponentModel.LicenseManager)) {
                        System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
                        try {
                            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                            System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.ZenviRio.Statementcharge), this);
                        } catch (Exception) {
                        } finally {
                            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
                        }
                    }
                } else {
                    // Validate throws LicenseException when no license is granted, so construction
                    // fails here. The license it returns is held in lob until Dispose.
                    lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.ZenviRio.Statementcharge), this);
                }
            }
        }

        /// <summary>
        /// The license is released before the engine. lob is nulled so that a second dispose does
        /// not release it twice.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null)    obj.Dispose();
        }

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("StatementCharge")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise a key is derived and cached. Any
			// failure while deriving is swallowed, and the getter returns "" rather than null.
			get {
				try {
					if (rtk != null && rtk.Length > 0)
						return rtk;
					int errCode = 0;
					rtk = LicenseKeyGenerator.B(12, typeof(Statementcharge), ref errCode);
				} catch (Exception) {}
				return (rtk == null) ? "" : rtk;
			}
			
			// Null and empty values are ignored, so the current key stays. "-" passes the length
			// test and is stored first, then the next check clears it. After setting "-", the
			// getter derives a key again.
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

        /// <summary>
        /// base.Dispose runs in finally, so removal from the container and the Disposed event still
        /// happen if releasing the engine throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[Description("Information about the component. Click to visit the product web page."), DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(nsoftware.ZenviRio.AboutStatementchargeTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
		    get { return "QuickBooks Integrator 2016 [Build 7240]"; }
		    // Any assigned value is discarded. The getter always returns the fixed string.
		    set { }
		}
		#region Events

		public delegate void OnErrorHandler(object sender, StatementchargeErrorEventArgs e);
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		public delegate void OnSSLServerAuthenticationHandler(object sender, StatementchargeSSLServerAuthenticationEventArgs e);
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		
		public delegate void OnSSLStatusHandler(object sender, StatementchargeSSLStatusEventArgs e);
		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		
		public delegate void OnStatusHandler(object sender, StatementchargeStatusEventArgs e);
		/// <summary>Shows the progress of the QuickBooks connection.</summary>
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;
		
		public delegate void OnWarningHandler(object sender, StatementchargeWarningEventArgs e);
		/// <summary>Fired when a warning occurs.</summary>
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;
		
		
		#region Event Invokers

		private System.Windows.Forms.Control invoker = null;
		/// <summary>The control through which events will be synchronized, if any.</summary>
		[DefaultValue(null), Browsable(true), 
		 Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
		    get { return invoker; }
		    set { invoker = value; }
		}

		/// <summary>An object used to synchronize access to the component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
		 Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
		    get { return obj.GetSyncRoot(); }
		    set { ((ISessionCommands)obj).SetSyncRoot(value); }
		}

		/// <summary>This method may be used by descendant classes to raise the standard <code>Error</code> event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// No event arguments are built when no handler is attached.
			if (OnError != null) {
				StatementchargeErrorEventArgs args = new StatementchargeErrorEventArgs();
				args.Charset = ((ISessionCommands)obj).GetCharset();
				args._ErrorCode = errorCode;
				args._Description = description;
				try {
					// Marshalling happens only when the control reports that the current thread is
					// not its own. The lock on syncObj is held for the whole wait, so a Fire call
					// from another thread blocks until this handler returns.
					if (invoker != null && invoker.InvokeRequired) {
        				lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, args});
							// The loop ends only when the handler has finished, so the event is
							// raised synchronously even though BeginInvoke is used. EndInvoke then
							// rethrows any handler exception here, where the catch below handles
							// it.
							while (!ar.IsCompleted) {
							    SyncUtility.h(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnError(this, args);
				} catch (Exception ex) {
					// A failing handler is wrapped with code -1 and passed to the engine through
					// Q. It is not sent back to OnError, which would call the same failing handler
					// again.
					NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
				    obj.ReportError(ex2);
				}
			}
		}

		/// <summary>This method may be used by descendant classes to raise the standard <code>SSLServerAuthentication</code> event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				StatementchargeSSLServerAuthenticationEventArgs args = new StatementchargeSSLServerAuthenticationEventArgs();
				args.Charset = ((ISessionCommands)obj).GetCharset();
				args._CertEncodedB = certEncoded;
				args._CertSubject = certSubject;
				args._CertIssuer = certIssuer;
				args._Status = status;
				// accept must hold at least one element, or this line throws before any handler
				// runs. Slot 0 carries the accept flag in, and after the handlers it carries the
				// flag back out.
				args._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						object o = syncObj;
           			
						lock (o) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, args});
							while (!ar.IsCompleted) {
							    SyncUtility.h(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnSSLServerAuthentication(this, args);
				} catch (Exception ex) {
					// The failure goes to OnError directly on the current thread, not through
					// InvokeThrough. The engine then receives it through Q with code -1.
					// FireSSLStatus, FireStatus and FireWarning handle handler failures the same
					// way.
					NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						StatementchargeErrorEventArgs ea = new StatementchargeErrorEventArgs();
						ea._ErrorCode = ex2.G();
						ea._Description = ex2.A();
						OnError(this, ea);
					}
				    obj.ReportError(ex2);
				}
				// This runs after the catch as well, so a handler that set Accept before throwing
				// still has its choice copied back to the caller.
				accept[0] = args._Accept;
			}
		}

		/// <summary>This method may be used by descendant classes to raise the standard <code>SSLStatus</code> event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				StatementchargeSSLStatusEventArgs args = new StatementchargeSSLStatusEventArgs();
				args.Charset = ((ISessionCommands)obj).GetCharset();
				args._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
        				lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, args});
							while (!ar.IsCompleted) {
							    SyncUtility.h(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnSSLStatus(this, args);
				} catch (Exception ex) {
					NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						StatementchargeErrorEventArgs ea = new StatementchargeErrorEventArgs();
						ea._ErrorCode = ex2.G();
						ea._Description = ex2.A();
						OnError(this, ea);
					}
				    obj.ReportError(ex2);
				}
			}
		}

		/// <summary>This method may be used by descendant classes to raise the standard <code>Status</code> event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			if (OnStatus != null) {
				StatementchargeStatusEventArgs args = new StatementchargeStatusEventArgs();
				args.Charset = ((ISessionCommands)obj).GetCharset();
				args._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
        				lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] {this, args});
							while (!ar.IsCompleted) {
							    SyncUtility.h(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnStatus(this, args);
				} catch (Exception ex) {
					NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						StatementchargeErrorEventArgs ea = new StatementchargeErrorEventArgs();
						ea._ErrorCode = ex2.G();
						ea._Description = ex2.A();
						OnError(this, ea);
					}
				    obj.ReportError(ex2);
				}
			}
		}

		/// <summary>This method may be used by descendant classes to raise the standard <code>Warning</code> event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			if (OnWarning != null) {
				StatementchargeWarningEventArgs args = new StatementchargeWarningEventArgs();
				args.Charset = ((ISessionCommands)obj).GetCharset();
				args._Code = code;
				args._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
        				lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[] {this, args});
							while (!ar.IsCompleted) {
							    SyncUtility.h(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else
						OnWarning(this, args);
				} catch (Exception ex) {
					NativeException ex2 = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						StatementchargeErrorEventArgs ea = new StatementchargeErrorEventArgs();
						ea._ErrorCode = ex2.G();
						ea._Description = ex2.A();
						OnError(this, ea);
					}
				    obj.ReportError(ex2);
				}
			}
		}

		#endregion

		#endregion

		#region Properties
		/// <summary>Information used to reference a transaction that is linked to the existing transaction.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Information used to reference a transaction that is linked to the existing transaction.")]
		[Category("StatementCharge")]

		public LinkedTransactionList LinkedTxns {
		    get {
		        try {
		            // Each read builds a new LinkedTransactionList. Engine failures surface here
		            // as ZenviRioException, not as ZenviRioStatementchargeException as in the other
		            // properties.
		            return new LinkedTransactionList(obj.GetLinkedTransactions(), true);
		        } catch (NativeException e) {
		            throw new ZenviRioException(e);
		        }
		    }
		}
		
		/// <summary>The total amount (price) of the items in this statement.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Description("The total amount (price) of the items in this statement.")]
		[Browsable(true)]	
		public string Amount {
		    get {
		        try {
		            // Every property accessor turns a NativeException into
		            // ZenviRioStatementchargeException, so callers catch a single type.
		            return obj.GetAmount();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetAmount(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Reference to the Accounts Receivable account where money goes.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Reference to the Accounts Receivable account where money goes.")]
		public string ARAccountId {
		    get {
		        try {
		            return obj.GetARAccountId();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetARAccountId(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Reference to the Accounts Receivable account where money goes.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Reference to the Accounts Receivable account where money goes.")]
		public string ARAccountName {
		    get {
		        try {
		            return obj.GetARAccountName();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetARAccountName(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Balance remaining.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]	
		[Description("Balance remaining.")]
		public string BalanceRemaining {
		    get {
		        try {
		            return obj.GetBalanceRemaining();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Date when statement was billed.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Date when statement was billed.")]
		public string BilledDate {
		    get {
		        try {
		            return obj.GetBilledDate();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetBilledDate(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Reference to the class of the charge.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Reference to the class of the charge.")]
		public string ClassId {
		    get {
		        try {
		            return obj.GetClassId();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetClassId(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Reference to the class of the charge.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Reference to the class of the charge.")]
		public string ClassName {
		    get {
		        try {
		            return obj.GetClassName();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetClassName(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>A reference to the customer or customer job.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("A reference to the customer or customer job.")]
		public string CustomerId {
		    get {
		        try {
		            return obj.GetCustomerId();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetCustomerId(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>A reference to the customer or customer job.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("A reference to the customer or customer job.")]
		public string CustomerName {
		    get {
		        try {
		            return obj.GetCustomerName();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetCustomerName(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Description of this statement charge.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Description of this statement charge.")]
		public string Description {
		    get {
		        try {
		            return obj.GetDescription();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetDescription(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Date when payment is due.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Date when payment is due.")]
		public string DueDate {
		    get {
		        try {
		            return obj.GetDueDate();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetDueDate(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Indicates whether this bill has been paid.</summary>
		[Category("StatementCharge")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]	
		[Description("Indicates whether this bill has been paid.")]
		public bool IsPaid {
		    get {
		        try {
		            return obj.IsPaid();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Item being added to the statement.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Item being added to the statement.")]
		public string ItemId {
		    get {
		        try {
		            return obj.GetItemId();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetItemId(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Item being added to the statement.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Item being added to the statement.")]
		public string ItemName {
		    get {
		        try {
		            return obj.GetItemName();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetItemName(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		public string QBConnectionString {
		    get {
		        try {
		            // The cast is part of which member runs: without it the call binds to the
		            // GetConnectionString that QbRequestBase declares, which gives a bool.
		            return ((AccountingConnection)obj).GetConnectionString();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetConnectionString(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>The request aggregate.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(false)]	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The request aggregate.")]
		public string QBRequestAggregate {
		    get {
		        try {
		            return obj.GetRequestXml2();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetRequestXml(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>The Id of the next message to be sent to QuickBooks.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(false)]	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		public string QBRequestId {
		    get {
		        try {
		            // The cast names the AccountingConnection member, which gives the id.
		            return ((AccountingConnection)obj).GetMessageSetId();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetMessageSetId(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Defines whether the request is made online or stored offline.</summary>
		[Category("StatementCharge")]
		[DefaultValue(StatementchargeQBRequestModes.rmOnline)]
		[Browsable(true)]	
		[Description("Defines whether the request is made online or stored offline.")]
		public StatementchargeQBRequestModes QBRequestMode {
		    get {
		        try {
		            // The cast to QbRequestBase selects the member returning an int. The enum cast
		            // is unchecked, so a number with no matching member passes through unchanged.
		            return (StatementchargeQBRequestModes)((QbRequestBase)obj).GetRequestMode();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetRequestMode((int)value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>The last QBXML response aggregate received from QuickBooks.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(false)]	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		public string QBResponseAggregate {
		    get {
		        try {
		            return ((QbRequestBase)obj).GetResponseXml();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.ProcessResponseXml(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>The version of QBXML used in the outgoing message.</summary>
		[Category("StatementCharge")]
		[DefaultValue("3.0")]
		[Browsable(false)]	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The version of QBXML used in the outgoing message.")]
		public string QBXMLVersion {
		    get {
		        try {
		            // The "3.0" in DefaultValue only tells the designer when to skip serializing;
		            // it never sets the value.
		            return ((AccountingConnection)obj).GetQbxmlVersion();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetQbxmlVersion(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Quantity of items in this statement.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Quantity of items in this statement.")]
		public string Quantity {
		    get {
		        try {
		            return obj.GetQuantity();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetQuantity(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Unit rate of item.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Unit rate of item.")]
		public string Rate {
		    get {
		        try {
		            return obj.GetRate();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetRate(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>An alphanumerical identifier generated by the server.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("An alphanumerical identifier generated by the server.")]
		public string RefId {
		    get {
		        try {
		            return obj.GetTxnId();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Reference number for the transaction.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Reference number for the transaction.")]
		public string RefNumber {
		    get {
		        try {
		            return obj.GetRefNumber();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetRefNumber(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		/// <summary>Date of transaction.</summary>
		[Category("StatementCharge")]
		[DefaultValue("")]
		[Browsable(true)]	
		[Description("Date of transaction.")]
		public string TransactionDate {
		    get {
		        try {
		            return obj.GetTransactionDate();
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		    set {
		        try {
		            obj.SetTransactionDate(value);
		        } catch (NativeException e) {
		            throw new ZenviRioStatementchargeException(e);
		        }
		    }
		}
		
		#endregion		
		#region Methods
		/// <summary>Adds a new statement charge to QuickBooks.
		///      	<p>
		///      	This message will add the statement charge indicated by the properties that are set.
		///      	</p>
		/// </summary>
		///
		public void Add(){
			// Every public method starts with this check. On the first call with rtk_pass false,
			// rtk is registered with K (rtk may still be null here), and the flag is then set so
			// later calls skip this. The flag is set only after K returns, so if K throws, the
			// next call tries again.
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendAdd();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		public void Cancel(){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				((TransactionOperation)obj).VoidTransaction();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Checks the status of requests.</summary>
		/// <param name="requestId">The id of the request to check.</param>
		public string CheckRequestStatus(string requestId){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				return obj.CheckRequestStatus(requestId);
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Closes a connection with the QuickBooks application.
		///      	<p>
		///      	Should be called after OpenQBConnection to disconnect from running instances of QuickBooks.
		///      	</p>
		/// </summary>
		public void CloseQBConnection(){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.CloseConnection();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>
		///      	Other configuration settings.
		///      	</summary>
		public string Config(string configurationString){
			// requiresKey is only a copy of rtk_pass, so this check matches the one in the other
			// methods.
			bool requiresKey = rtk_pass;
			if (!requiresKey) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			// The match is exact and case-sensitive: only "NodeID" is answered by ConfigDefaults
			// without reaching the engine, and "nodeid" goes to the engine. This branch sits
			// outside the try block, so its exceptions are not turned into
			// ZenviRioStatementchargeException.
			if (configurationString == "NodeID") {
				return ConfigDefaults.x();
			} else {
				try {
					return ((ISessionCommands)obj).Config(configurationString);
				}catch (NativeException e) {
					throw new ZenviRioStatementchargeException(e);
				}
			}
		}
		
		/// <summary>Sends a request to QuickBooks to delete the current statement charge.</summary>
		public void Delete(){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendQuery();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Gets a Statement Charge from QuickBooks by Id.
		///      	<p>
		///      	Call this message to get a Statement Charge from QuickBooks by their Id.
		/// 	</p>
		/// </summary>
		/// <param name="id">The Id to search for in the QuickBooks database.</param>
		public void Get(string id){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendGet(id);
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Gets the data for a custom field.</summary>
		/// <param name="fieldName">The name of the custom field to retrieve.</param>
		public string GetCustomField(string fieldName){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				return obj.FindCustomFieldValue(fieldName);
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Imports QBXML data into the component.
		///      	<p>
		///      	This is used to import QBXML information or error messages that were received from an external source.
		///      	</p>
		/// </summary>
		/// <param name="XMLData">QBXML response or error message to load into the component.</param>
		public void ImportQBXML(string XMLData){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessResponse(XMLData);
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Opens a connection to the QuickBooks application.</summary>
		public void OpenQBConnection(){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.OpenConnection();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Resets the component's properties.</summary>
		///
		public void Reset(){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.ResetResponse();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Accesses and updates data on an existing custom field.</summary>
		/// <param name="fieldName">The name of the custom field to update.</param>
		/// <param name="fieldValue">The data value for the custom field to update.</param>
		public void SetCustomField(string fieldName, string fieldValue){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetCustomField(fieldName, fieldValue);
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		
		/// <summary>Sends a request to QuickBooks to update the information of the current statement charge.</summary>
		///
		public void Update(){
			if (!rtk_pass) {
				LicenseKeyGenerator.K(12, typeof(Statementcharge), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendMod();
            }catch (NativeException e) {
                throw new ZenviRioStatementchargeException(e);
            }
		}
		#endregion

	}

}
