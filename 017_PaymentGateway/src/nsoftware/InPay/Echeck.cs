/*
 * Wraps a GatewayClient in a designer-friendly .NET Component for electronic check transactions.
 * Each gateway-backed property and public method forwards to the client held in obj and rethrows
 * any GatewayException as InPayEcheckException. The constructor builds the client, resets its
 * fields to empty defaults with a timeout of 30, and then runs one of four license paths.
 * Transaction methods call RTKCheck before touching the client. The client calls back into the
 * Fire methods, which build event args, take the charset from the client, and raise the event
 * either directly or marshalled through the InvokeThrough control. The client and InvokeEvent
 * share syncObj.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PaymentGateway;
namespace nsoftware.InPay{
	/// <include file="EcheckCS.xml" path="doc/Echeck/PropertyList/*" />
	[DefaultEvent("OnSSLStatus")]
	[LicenseProviderAttribute(typeof(EcheckExtraValues))]
	public partial class Echeck : System.ComponentModel.Component, IPaymentComponent, IComponentSettings {
		/// <summary>
		/// Holds all transaction state. Every gateway-backed property reads and writes through this
		/// client instead of a field on Echeck, so a getter reports whatever the client currently
		/// holds.
		/// </summary>
		private GatewayClient obj;
		/// <summary>
		/// Given to the GatewayClient at construction and used as the lock and wait object in
		/// InvokeEvent, so the client and event marshalling share one monitor.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext. Only the holder of this
		/// object can unlock the temporarily swapped license context, and it is shared by every
		/// Echeck instance.
		/// </summary>
		private static object licenseManagerLock = new object();    
      	/// <summary>
      	/// Runtime license key, set by the constructor overload that takes one or by the
      	/// RuntimeLicense setter. The value "-" clears it back to null.
      	/// </summary>
      	private string rtk;
		/// <summary>
		/// License object returned by the final constructor branch's LicenseManager.Validate call.
		/// MyDispose releases it.
		/// </summary>
		private System.ComponentModel.License lob;
		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase. Any exception becomes
		/// null, so the constructor's license branch test cannot throw from here.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// As shown this returns null, so GetHttpContext yields null unless httpCtx is non-null. In
		/// that case the constructor skips the runtime-context branch.
		/// </summary>
		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Creates a new Echeck object.
		/// </summary>
		public Echeck() 
			: this(null, null) {}
       
		/// <summary>
		/// Creates a new Echeck object.
		/// </summary> 
		public Echeck(string rtk) 
			: this(null, rtk) {}

		/// <summary>
		/// Creates a new Echeck object.
		/// </summary>
		/// <param name="container">System.ComponentModel.Container - if present, will add the Echeck object to this container.</param> 
		public Echeck(System.ComponentModel.IContainer container) 
			: this(container, null) {}

		/// <summary>
		/// Becomes true once a license check passes. RTKCheck then returns immediately, so a
		/// successful key is validated at most once per instance.
		/// </summary>
		private bool rtk_pass = false;		
		/// <summary>
		/// Every other constructor overload chains here with null for the missing arguments. Adding
		/// to the container happens before any client setup or licensing.
		/// </summary>
		public Echeck(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// All defaults are set inside one try. If any setter raises a GatewayException, the
			// remaining defaults after it are skipped and the client keeps its own values for
			// them.
			try {
				syncObj = new Object();
				obj = new GatewayClient(this, syncObj);
				// These calls are the same ones the property setters below make (T for
				// CheckNumber, L for CompanyName, o, v and h for the license fields, and so on),
				// so each property starts out empty, zero or false.
				obj.T("");
				obj.L("");
				obj.SetGatewayId(0);
				obj.SetGatewayURL("");
				obj.SetInvoiceNumber("");
				obj.o("");
				obj.v("");
				obj.h("");
				((GatewayTransaction2)obj).SetMerchantLogin("");
				((GatewayTransaction2)obj).SetMerchantPassword("");
				// S(0) is the call the PaymentType setter makes, here given the raw value 0.
				obj.S(0);
				obj.SetSsn("");
				obj.B(false);
				// rn is the call the Timeout setter makes. 30 matches Timeout's DefaultValue(30),
				// so the designer treats the initial value as the default and does not serialize
				// it.
				obj.rn(30);
				obj.C("");
				obj.SetTransactionDesc("");
				obj.i("");
			} catch (GatewayException) {
			}
			// License paths are tried in order. If StringHelper.L() is true, the instance is
			// marked passed with no key. Otherwise, a supplied key is stored and checked at once
			// by RTKCheck, whose exception propagates out of the constructor. Otherwise, with an
			// HTTP context in runtime mode, validation runs under a RuntimeLicenseContext and its
			// failures are ignored. Otherwise, the standard LicenseManager.Validate runs and
			// throws LicenseException on failure.
			if (StringHelper.L()) rtk_pass = true;
                        else if (rtk != null) {this.rtk = rtk; RTKCheck();}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) { 
				// Locking the LicenseManager type keeps two instances built at the same time from
				// interleaving their swaps of the process-wide CurrentContext.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					// Saved so the finally block can put the caller's context back whatever
					// Validate does.
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Validation runs against a RuntimeLicenseContext instead of whatever
						// context was current. Exceptions from this block are discarded, and lob
						// is left unset on this path.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// While the context is locked, other code cannot replace CurrentContext,
						// so Validate on the next line is sure to see the context just installed.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The returned license is not kept on this path, so MyDispose has nothing
						// to release for it.
						System.ComponentModel.LicenseManager.Validate(typeof(Echeck), this);
					} 
					catch (Exception) {} //Check for a runtime license                
					finally {
						// Unlocking must come before the restore on the next line, because the
						// LicenseManager.CurrentContext setter throws InvalidOperationException
						// while the context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}     
				}
			}
			else lob = System.ComponentModel.LicenseManager.Validate(typeof(Echeck), this);
		}
    



        /// <include file="EcheckCS.xml" path="doc/Echeck/About.nsdoc/*" />
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutEcheckTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("E-Payment Integrator 2020 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		public String About {
			// Always returns a fixed string and ignores assignments, so designer-serialized values
			// for About have no effect.
			get { return "E-Payment Integrator 2020 [Build 7877]"; }
			set { }
		}

        /// <include file="EcheckCS.xml" path="doc/Echeck/RuntimeLicense.nsdoc/*" />
		[DefaultValue("")]
		[Category("ECheck")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the stored key when it is non-empty. Otherwise it derives a key with
			// LicenseHelper.K and caches it in rtk. A failure there leaves rtk as it was and the
			// getter returns "" instead of null. The sc out value is not used.
			get { if (rtk != null && rtk.Length > 0) return rtk; 
			      try {
					int sc = 0;
					rtk = LicenseHelper.K(30,typeof(Echeck), ref sc); 
				  } catch (Exception) {}
			      return (rtk != null) ? rtk : "";
            }
			// Null or empty values are ignored, so assigning "" keeps the previous key. Only the
			// literal "-" clears rtk, after which the next get tries to derive a key again.
			set { if (value != null && value.Length > 0) rtk = value; if(value == "-" ) rtk = null;}
		}

		/// <summary>
		/// No-op after the first success. Otherwise it validates rtk, which may be null, with
		/// LicenseHelper.Y and marks the instance passed only if Y returns without throwing. Any
		/// exception from Y reaches the caller unwrapped.
		/// </summary>
		private void RTKCheck() { 
			if (rtk_pass) return;
			LicenseHelper.Y(30,typeof(Echeck),rtk);
			rtk_pass = true;
		}

		/// <summary>
		/// Releases the license and then the client. lob is nulled so a repeated call does not
		/// dispose it twice.
		/// </summary>
		private void MyDispose() {
            if (lob != null) {lob.Dispose();lob = null;}
			if (obj!=null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// The finally block makes sure Component.Dispose still runs, removing the component from
		/// its site's container and raising Disposed, even if disposing the client throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);

			}
		}

        /// <include file="EcheckCS.xml" path="doc/Echeck/OnError.nsdoc/*" />
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Called by the client to report an error. A handler exception is wrapped with code -1
			// and handed back through obj.Z. Unlike the other Fire methods, this one does not call
			// ReportEventError, which raises OnError itself.
			EcheckErrorEventArgs e = new EcheckErrorEventArgs();
			e.Charset = ((StringHelper)obj).P();
			e._ErrorCode = errorCode;
			e._Description = description;
			if (OnError != null) {
				try {
					if (invoker != null && invoker.InvokeRequired) InvokeEvent(OnError, e); else OnError(this, e);
				} catch (System.Exception ex) {
					GatewayException ex2 = new GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.Z(ex2);
				}
			}

		}

        /// <include file="EcheckCS.xml" path="doc/Echeck/OnSSLServerAuthentication.nsdoc/*" />
        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// accept is a one-element in/out array. The handler sees accept[0] as its starting
			// Accept value, and the handler's final choice is copied back into accept[0] after it
			// runs.
			EcheckSSLServerAuthenticationEventArgs e = new EcheckSSLServerAuthenticationEventArgs();
			e.Charset = ((StringHelper)obj).P();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			e._Accept = accept[0];
			if (OnSSLServerAuthentication != null) {
				try {
				// Marshalled onto the InvokeThrough control's thread when that control reports
				// InvokeRequired. Otherwise the handler runs on the thread that fired the event.
				if ( (invoker!=null) && (invoker.InvokeRequired) ) InvokeEvent(OnSSLServerAuthentication, e); else OnSSLServerAuthentication(this, e);
				} catch (System.Exception ex) {
					GatewayException ex2 = new GatewayException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					// Reports the handler failure through OnError first and then passes the same
					// wrapped exception to the client.
					ReportEventError(ex2);
					obj.Z(ex2);
				}
			}

            // Runs whether or not a handler exists or threw. With no handler, the caller's value
            // comes back unchanged.
            accept[0] = e._Accept;
		}

        /// <include file="EcheckCS.xml" path="doc/Echeck/OnSSLStatus.nsdoc/*" />
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Raised for progress messages. Same dispatch and handler-failure path as
			// FireSSLServerAuthentication, without an out value.
			EcheckSSLStatusEventArgs e = new EcheckSSLStatusEventArgs();
			e.Charset = ((StringHelper)obj).P();
			e._Message = message;
			if (OnSSLStatus != null) {
				try {
					if (invoker != null && invoker.InvokeRequired) InvokeEvent(OnSSLStatus, e); else OnSSLStatus(this, e);
				} catch (System.Exception ex) {
					GatewayException ex2 = new GatewayException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ex2);
					obj.Z(ex2);
				}
			}

		}


		/// <summary>
		/// Raises OnError synchronously on the current thread, bypassing InvokeThrough. The args
		/// are filled from the wrapped exception, and Charset is not set.
		/// </summary>
		private void ReportEventError(GatewayException ce) {
			if (OnError != null) {
 				EcheckErrorEventArgs e = new EcheckErrorEventArgs();
				e._ErrorCode = ce.T();
				e._Description = ce.W();
				OnError(this,e);
			}
		}

		/// <summary>
		/// When null, every event handler runs on whichever thread fires the event.
		/// </summary>
		private System.Windows.Forms.Control invoker;
		/// <include file="EcheckCS.xml" path="doc/Echeck/InvokeThrough.nsdoc/*" />
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			get { return invoker; }
			set { invoker = value;  }
		}

        /// <summary>
        /// BeginInvoke queues the handler on the control's thread. The loop then polls IsCompleted,
        /// calling ThreadWaiter.L with syncObj and 10 between checks. EndInvoke rethrows any
        /// exception the handler raised, so the calling Fire method's catch still sees it. Holding
        /// syncObj for the whole wait means only one marshalled event is in flight per instance.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			lock(this.syncObj) {
				IAsyncResult acb = invoker.BeginInvoke(onEventDelegate, new object[]{ this, onEventArgs });
				while(!acb.IsCompleted)
					ThreadWaiter.L(syncObj,10);
				invoker.EndInvoke(acb);
			}
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/SyncRoot.nsdoc/*" />
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			// Reads and writes go straight to the client, so the sync object has no copy on
			// Echeck.
			get { return ((StringHelper)obj).X(); }
			set { obj.V(value); }
        }

        /// <include file="EcheckCS.xml" path="doc/Echeck/Bank.nsdoc/*" />
        [Category("ECheck")]
        [Description("Bank account and routing information for an electronic check transaction.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EPBank Bank {
            // Returns a new EPBank wrapper around the client's Account on each call, or null when
            // the client has none.
            get {
                try {
                    Account rval = obj.aZ();
                    return (rval != null) ? new EPBank(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                  // The wrapper is unwrapped before being passed on, and null passes through as
                  // null.
                  obj.QA((value != null) ? value.Unwrap() : null);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <summary>
        /// Designer convention method: the Bank value is serialized only when it is non-null. It
        /// calls the getter, so it can throw InPayEcheckException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeBank() {
            return (Bank != null);
        }

        /// <include file="EcheckCS.xml" path="doc/Echeck/CheckNumber.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Indicates the check number to use for a transaction.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String CheckNumber {
            // Like the other gateway-backed properties, both accessors convert GatewayException to
            // InPayEcheckException, so callers see only the component's own exception type.
            get {
                try {
                    return obj.GetCheckNumber();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.T(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/CompanyName.nsdoc/*" />
        [Category("ECheck")]
        [Description("The Company Name.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
        public String CompanyName {
            get {
                try {
                    return obj.a();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.L(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Customer.nsdoc/*" />
        [Category("ECheck")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Contains the customer's name, address, and other identifying information.")]
        public EPCustomer Customer {
            get {
                try {
                    PaymentGateway.Customer rval = obj.IX();
                    return (rval != null) ? new EPCustomer(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                  obj.Qe((value != null) ? value.Unwrap() : null);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeCustomer() {
            return (Customer != null);
        }

        /// <include file="EcheckCS.xml" path="doc/Echeck/Gateway.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue(EcheckGateways.ecgwNoGateway)]
        [Description("Gateway to process transactions with.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public EcheckGateways Gateway {
            get {
                try {
                    // The client's integer is cast without a range check, so an id that no member
                    // of EcheckGateways defines comes back as an undefined enum value.
                    return (EcheckGateways)obj.GetGateway();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    // The enum's integer value is passed through unchanged.
                    obj.SetGatewayId((int)value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/GatewayURL.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Default URL for a specific Gateway .")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String GatewayURL {
            get {
                try {
                    // Read through the GatewayTransaction2 interface while the setter calls obj
                    // directly. Both reach the same client object.
                    return ((GatewayTransaction2)obj).GetGatewayURL();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.SetGatewayURL(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/InvoiceNumber.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Merchant-generated invoice number.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String InvoiceNumber {
            get {
                try {
                    return obj.G();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.SetInvoiceNumber(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/LicenseDOB.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Customer's Date of Birth as indicated on his driver's license.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String LicenseDOB {
            get {
                try {
                    return obj.d();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.o(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/LicenseNumber.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Customer's drivers license number.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String LicenseNumber {
            get {
                try {
                    return obj.GetDriversLicenseNumber();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.v(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/LicenseState.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("State in which customer's drivers license was issued.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String LicenseState {
            get {
                try {
                    return obj.P();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.h(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/MerchantLogin.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Merchant's Gateway login.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String MerchantLogin {
            get {
                try {
                    return obj.GetMerchantLogin();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    ((GatewayTransaction2)obj).SetMerchantLogin(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/MerchantPassword.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Merchant's Gateway password.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String MerchantPassword {
            get {
                try {
                    return obj.GetMerchantPassword();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    ((GatewayTransaction2)obj).SetMerchantPassword(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/PaymentType.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue(EcheckPaymentTypes.ptWEB)]
        [Description("The type of check payment request (commonly referred to as SEC Code).")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public EcheckPaymentTypes PaymentType {
            get {
                try {
                    // Same unchecked integer-to-enum cast as Gateway.
                    return (EcheckPaymentTypes)obj.GetPaymentType();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.S((int)value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Proxy.nsdoc/*" />
        [Category("ECheck")]
        [Description("A set of properties related to proxy access.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        public Proxy Proxy {
            get {
                try {
                    // Returns a new Proxy wrapper on each call. Content serialization makes the
                    // designer write the proxy's own sub-properties.
                    ProxyData rval = obj.DC();
                    return (rval != null) ? new Proxy(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                  obj.SH((value != null) ? value.Unwrap() : null);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
            return (this.Proxy != null);
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Response.nsdoc/*" />
        [Category("ECheck")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("Contains the response to the authorization.")]
        public EPResponse Response {
            get {
                try {
                    // Read-only result wrapper rebuilt from the client's Submission on every get.
                    Submission rval = obj.Ia();
                    return (rval != null) ? new EPResponse(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeResponse() {
            // Never serialized, because the value is a transaction result rather than
            // configuration.
            return false;
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/SpecialFields.nsdoc/*" />
        [Category("ECheck")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("A list of additional fields to send in the request.")]
        public EPSpecialFieldList SpecialFields {
            get {
                try {
                    // Builds a new list wrapper over the client's parameter pairs on each get, so
                    // AddSpecialField changes show up in the next read.
                    return new EPSpecialFieldList(obj.GetParameterPairs(), false);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/SSLAcceptServerCert.nsdoc/*" />
        [Category("ECheck")]
        [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        public Certificate SSLAcceptServerCert {
            get {
                try {
                    // Returns a new Certificate wrapper on each call, or null when the client
                    // holds none. The setter unwraps, and null passes through as null.
                    CertificateData rval = obj.tF();
                    return (rval != null) ? new Certificate(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                  obj.ct((value != null) ? value.Unwrap() : null);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
            return (SSLAcceptServerCert != null);
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/SSLCert.nsdoc/*" />
        [Category("ECheck")]
        [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("The certificate to be used during SSL negotiation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        public Certificate SSLCert {
            get {
                try {
                    // Same wrapping as SSLAcceptServerCert, for the certificate this component
                    // presents.
                    CertificateData rval = obj.rA();
                    return (rval != null) ? new Certificate(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                  obj.rM((value != null) ? value.Unwrap() : null);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return (SSLCert != null);
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/SSLServerCert.nsdoc/*" />
        [Category("ECheck")]
        [Description("The server certificate for the last established connection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [ReadOnly(true)]
        public Certificate SSLServerCert {
            get {
                try {
                    // Read-only and never serialized, since it reflects the last connection rather
                    // than configuration.
                    CertificateData rval = obj.tR();
                    return (rval != null) ? new Certificate(rval) : null;
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() {
            return false;
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/TaxId.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Company's Tax Id or a Customer's Social Security Number.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String TaxId {
            get {
                try {
                    return obj.F();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    // The value is handed to the client's SetSsn whether it holds a tax id or a
                    // social security number.
                    obj.SetSsn(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/TestMode.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue(false)]
        [Description("Turns test mode on and off for transactions sent to the current Gateway .")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool TestMode {
            get {
                try {
                    return obj.GetTestMode();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.B(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Timeout.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue(30)]
        [Description("A timeout for the component.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Timeout {
            get {
                try {
                    // Read through the ITimeoutSettings interface, while the setter calls rn on
                    // the client directly.
                    return ((ITimeoutSettings)obj).J();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.rn(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/TransactionAmount.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Purchase amount for an authorization or retry transaction. Not used for reversals.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String TransactionAmount {
            get {
                try {
                    // The amount stays a string end to end, with no parsing or formatting on
                    // Echeck.
                    return obj.GetTransactionAmount();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.C(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/TransactionDesc.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Description of goods purchased.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String TransactionDesc {
            get {
                try {
                    return obj.T();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.SetTransactionDesc(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/TransactionId.nsdoc/*" />
        [Category("ECheck")]
        [DefaultValue("")]
        [Description("Merchant-generated transaction Id used for all transactions.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String TransactionId {
            get {
                try {
                    return obj.GetTransactionId();
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
            set {
                try {
                    obj.i(value);
                } catch (GatewayException ex) {
                    throw new InPayEcheckException(ex);
                }
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/AddSpecialField.nsdoc/*" />
        public void AddSpecialField(String name, String value) {
            // RTKCheck sits outside the try, so a license failure reaches the caller as whatever
            // LicenseHelper.Y throws rather than as InPayEcheckException.
            RTKCheck();
            try {
                obj.AddPair(name, value);
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Authorize.nsdoc/*" />
        public void Authorize() {
            // Same license-then-forward shape as the other methods. The values set through the
            // properties above are held by obj at the time of this call.
            RTKCheck();
            try {
                obj.IC();
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Config.nsdoc/*" />
        public string Config(String configurationString) {
            // These three exact, case-sensitive keys are answered before RTKCheck, so they work
            // even when no license check has passed. For example, "nodeid" is not matched and goes
            // to the client instead.
            if (configurationString == "NodeID") return BuildInfo.Y();
            if (configurationString == "BuildInfo") return "20.0.7877";
            if (configurationString == "LicenseInfo") return LicenseHelper.w(30,typeof(Echeck), rtk, "");
            RTKCheck();
            try {
                // Every other configuration string goes to the client, whose GatewayException is
                // converted like the property errors.
                return ((StringHelper)obj).m(configurationString);
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Credit.nsdoc/*" />
        public void Credit(String transactionId, String creditAmount) {
            // Unlike most inputs, the transaction id and amount here are arguments rather than
            // values taken from properties.
            RTKCheck();
            try {
                obj.v(transactionId, creditAmount);
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/DoEvents.nsdoc/*" />
        public void DoEvents() {
            // Requires the license check like the transaction methods do, then hands control to
            // the client.
            RTKCheck();
            try {
                obj.HH();
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/GetResponseVar.nsdoc/*" />
        public string GetResponseVar(String name) {
            RTKCheck();
            try {
                // Looks up the name on the client after the license check. Client lookup errors
                // become InPayEcheckException.
                return obj.GetProperty(name);
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Interrupt.nsdoc/*" />
        public void Interrupt() {
            RTKCheck();
            try {
                // Goes through RTKCheck first, so on an instance whose check has not yet passed,
                // this call can throw before reaching the client.
                obj.rb();
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/Reset.nsdoc/*" />
        public void Reset() {
            RTKCheck();
            try {
                // Clears state on the client, not on Echeck. InvokeThrough and the license fields
                // stored on Echeck are left as they are.
                obj.ResetState();
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/ResetSpecialFields.nsdoc/*" />
        public void ResetSpecialFields() {
            RTKCheck();
            try {
                // Operates on the same client-held pair list that SpecialFields and
                // AddSpecialField use.
                obj.Iu();
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
        /// <include file="EcheckCS.xml" path="doc/Echeck/VoidTransaction.nsdoc/*" />
        public void VoidTransaction(String transactionId) {
            RTKCheck();
            try {
                // The transaction id is passed as an argument, independent of the TransactionId
                // property.
                obj.QT(transactionId);
            } catch (GatewayException ex) {
                throw new InPayEcheckException(ex);
            }
        }
    }
}
