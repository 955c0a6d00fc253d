/*
 * Puts an ObjSearchEngine behind a designer component that the Windows Forms designer can show.
 * The constructor creates the engine with a shared sync object, sets its defaults, and then works
 * out whether licensing is already settled. Each public method runs a one-time runtime-key check
 * guarded by rtk_pass before it forwards to the engine. The engine calls back through the Fire
 * methods. These build event arguments, run the subscribed handler directly or through
 * InvokeThrough, and hand handler exceptions back to the engine. Dispose frees the held License
 * and then the engine.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Resources;
using System.Web;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// Designer component that forwards every property and method to ObjSearchEngine. Engine
	/// NativeExceptions are rethrown as ZenviRioObjsearchException, except Results, which uses
	/// ZenviRioException.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnWarning")]
    [System.ComponentModel.LicenseProviderAttribute(typeof(ObjsearchExtraValues))]
    public class Objsearch : System.ComponentModel.Component, IComponentEvents, IDataReceiver, IClientManager {
        // Construct/destruct.
        public Objsearch() :
            this(null, null) {
        }
        /// <summary>
        /// Passes a null container, so nothing is registered for container disposal; the key goes
        /// to the four-argument constructor, which validates it at once when licensing is required.
        /// </summary>
        public Objsearch(string rtk) :
            this(null, rtk) {
        }
        /// <summary>
        /// No key is given here, so unless licensing is not required, the full constructor falls
        /// back to its LicenseManager paths.
        /// </summary>
        public Objsearch(IContainer container) :
            this(container, null) {
        }
        /// <summary>
        /// True once a license check has passed. Every public method reads it; while it is false,
        /// the method validates rtk first and sets it only after that validation returns, so a
        /// failing check is retried on the next call.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Order matters: engine setup comes first so the Fire callbacks have an engine, and
        /// license resolution follows.
        /// </summary>
        public Objsearch(IContainer container, string rtk) {
			// With a container, the component is disposed along with the container's other
			// components; base.Dispose in Dispose also removes it from that container.
			if (container != null) {
	            container.Add(this);
			}
            // A NativeException thrown while creating or configuring the engine is caught and
            // dropped, so the constructor does not throw on engine setup errors and goes on to the
            // license steps.
            try {
                // syncObj is created before the engine because the engine receives it, and the
                // Fire methods lock on this same object while they wait for a marshalled handler.
                syncObj = new object();
                obj = new ObjSearchEngine(this, syncObj);
                // The values set here match the DefaultValue attributes of IncludeLineItems,
                // IncludeLinkedTxns, IterateResults, MaxResults, QBConnectionString,
                // RetrieveNamesOnly and SpecialQueryType, so the designer treats a fresh component
                // as unchanged.
                obj.SetIncludeLineItems(true);
                obj.SetIncludeLinkedTxns(false);
                obj.SetIterateResults(true);
                obj.SetMaxResults(0);
                obj.SetConnectionString("");
                obj.SetRequestMode(0);
                obj.SetQueryType(0);
                obj.SetRetrieveNamesOnly(false);
                obj.SetSpecialQueryType("");
            } catch (NativeException) {
            }

            // The first matching branch wins: licensing not required, then an explicit key, then a
            // web runtime context, and otherwise a plain LicenseManager validation.
            if (!ISessionCommands.IsLicensingRequired()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                // If this validation throws, the exception leaves the constructor before rtk_pass
                // is set, so no instance is produced.
                LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on typeof(LicenseManager) stops instances on this path from overlapping
				// their swaps of the process-wide CurrentContext.
				lock (typeof(LicenseManager)) {
	                LicenseContext currentContext = LicenseManager.CurrentContext;
	                try {
	                    LicenseManager.CurrentContext = new RuntimeLicenseContext();
	                    // LockContext stops other code from changing CurrentContext until
	                    // UnlockContext runs with the same key. The finally always unlocks and
	                    // puts back the saved context, even when Validate throws.
	                    LicenseManager.LockContext(licenseManagerLock);
	                    // Any exception from Validate is swallowed, and this branch neither stores
	                    // a License in lob nor sets rtk_pass. The first public method call
	                    // therefore runs the runtime-key check.
	                    LicenseManager.Validate(typeof(Objsearch), this);
					} catch (Exception) {
	                } finally {
	                    LicenseManager.UnlockContext(licenseManagerLock);
	                    LicenseManager.CurrentContext = currentContext;
	                }
				}
			} else {
				// The returned License is kept in lob so MyDispose can free it. rtk_pass is left
				// false, so the first public method still validates rtk.
				lob = LicenseManager.Validate(typeof(Objsearch), this);
			}
        }
        /// <summary>
        /// Frees the License before the engine. lob is set to null afterwards, so a second dispose
        /// does not release it again.
        /// </summary>
        private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
        }

        [Browsable(false)]
        [Category("ObjSearch")]
        [System.ComponentModel.DefaultValue(""),
         System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
         Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            // Returns the cached key when it is non-empty. Otherwise it asks LicenseKeyGenerator
            // to derive one and caches the result in rtk. The nRes out value is ignored, and a
            // failed or null derivation yields an empty string.
            get {
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int nRes = 0;
                    rtk = LicenseKeyGenerator.GetRuntimeLicense(61, typeof(Objsearch), ref nRes);
                } catch (Exception) {
                }
                return (rtk == null) ? "" : rtk;
            }
            // A null or empty value leaves the stored key unchanged. For "-" the length check
            // first stores "-", and then the next line replaces it with null, so assigning "-"
            // clears the key and the getter derives it again.
            set {
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

        /// <summary>
        /// The finally makes sure base.Dispose runs, and so the container removal too, even if
        /// freeing the License or the engine throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        // EVENT SUPPORT:
        public delegate void OnErrorHandler(System.Object sender, ObjsearchErrorEventArgs e);
        public delegate void OnSSLServerAuthenticationHandler(Object sender, ObjsearchSSLServerAuthenticationEventArgs e);
        public delegate void OnSSLStatusHandler(System.Object sender, ObjsearchSSLStatusEventArgs e);
        public delegate void OnStatusHandler(System.Object sender, ObjsearchStatusEventArgs e);
        public delegate void OnWarningHandler(System.Object sender, ObjsearchWarningEventArgs e);


		/// <summary>
		/// The getter always returns a fixed build string and the setter ignores its value; the
		/// property only gives the designer's About editor something to show.
		/// </summary>
		[System.ComponentModel.Editor(typeof(AboutObjsearchTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), System.ComponentModel.DefaultValue("QuickBooks Integrator 2016 - www.component-vendor.example"), System.ComponentModel.Description("Information about the component. Click to visit the product web page."), System.ComponentModel.ParenthesizePropertyName(true)]
		public string About {
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			set {}
		}

		/// <summary>
		/// A static key handed to LicenseManager.LockContext and UnlockContext; because it is
		/// static, every instance locks and unlocks with the same key.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		/// <summary>
		/// Never assigned in this class, so GetHttpContext falls through to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Any exception while resolving the context gives null, and a null result makes the
		/// constructor skip the web licensing branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		private static object GetHttpContextBase() {
			return null;
		}

		//OnError Support:
		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
			// calls cannot lose a delegate combination.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { errorHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { errorHandler -= value; }
		}
		/// <summary>
		/// Besides FireError, the other Fire methods also call this field directly when their own
		/// handler throws.
		/// </summary>
		OnErrorHandler errorHandler;

		//OnSSLServerAuthentication Support:
		[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslServerAuthenticationHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslServerAuthenticationHandler -= value; }
		}
		OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;

		//OnSSLStatus Support:
		[System.ComponentModel.Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslStatusHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslStatusHandler -= value; }
		}
		OnSSLStatusHandler sslStatusHandler;

		//OnStatus Support:
		[System.ComponentModel.Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { statusHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { statusHandler -= value; }
		}
		OnStatusHandler statusHandler;

		//OnWarning Support:
		[System.ComponentModel.Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { warningHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { warningHandler -= value; }
		}
		OnWarningHandler warningHandler;
		/// <summary>
		/// When set and InvokeRequired is true on the firing thread, each Fire method runs its
		/// handler through this control and blocks until the handler has completed.
		/// </summary>
		private Control invoker;

		[System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue((string)null), System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

        /// <summary>
        /// Both accessors forward to the engine with no try/catch, so engine errors here are not
        /// turned into component exceptions.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false), System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot { 
            get { return obj.GetSyncRoot(); }
            set { ((ISessionCommands)obj).SetSyncRoot(value); }
        }
        /// <summary>
        /// Set in the constructor; properties, methods and Fire methods all go through it, and
        /// handler failures come back to it through ReportError.
        /// </summary>
        private ObjSearchEngine obj;
        /// <summary>
        /// Shared with the engine at construction; each Fire method holds a lock on it for the
        /// whole marshalled call, including the polling wait.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key. It is set by the explicit-key constructor or by RuntimeLicense, and passed
        /// to every deferred license check.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Holds the License returned by LicenseManager.Validate on the non-web path only; it stays
        /// null on the other branches.
        /// </summary>
        private System.ComponentModel.License lob;

        /// <summary>
        /// Raises OnError for the engine and does nothing when no handler is attached. The event
        /// arguments carry the engine's charset along with the code and description.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            ObjsearchErrorEventArgs e = null;
            if (errorHandler != null) {
                e = new ObjsearchErrorEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;

                try {
                    // Marshalled path: BeginInvoke queues the handler on the control's thread.
                    // This thread then checks IsCompleted and calls SyncUtility.Wait(syncObj, 10)
                    // between checks until the handler finishes, and EndInvoke closes the call.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult result = invoker.BeginInvoke(errorHandler, new object[] { this, e });
                            while (!result.IsCompleted) {
                                SyncUtility.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(result);
                        }
                    } else {
                        errorHandler(this, e);
                    }
				
				} catch (Exception ex) {
                    // A throwing handler is wrapped with code -1 and an "External application
                    // error: " prefix, then given to the engine instead of propagating. Unlike the
                    // other Fire methods, this one does not raise OnError again.
                    NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
                    obj.ReportError(error);
				}
            }
        }
        /// <summary>
        /// accept is a one-element in/out array. Element 0 seeds e._Accept before the handler runs
        /// and gets the handler's final value afterwards; for example, accept[0] = false and a
        /// handler that sets Accept true leave accept[0] true.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            ObjsearchSSLServerAuthenticationEventArgs e = null;
            if (sslServerAuthenticationHandler != null) {
                e = new ObjsearchSSLServerAuthenticationEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // Only element 0 is read, so accept must hold at least one element.
                e._Accept = accept[0];

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult result = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] { this, e });
                            while (!result.IsCompleted) {
                            SyncUtility.Wait(syncObj, 10);}
                            invoker.EndInvoke(result);
                        }
                    } else {
                        sslServerAuthenticationHandler(this, e);
                    }
				
				} catch (Exception ex) {
                    NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
                    // When a handler throws, OnError is raised first, on the calling thread and
                    // without InvokeThrough marshalling, and then the engine gets the error.
                    if (errorHandler != null) {
                        ObjsearchErrorEventArgs er = new ObjsearchErrorEventArgs();
                        er._ErrorCode = error.GetCode();
                        er._Description = error.GetDescription();
                        errorHandler(this, er);
                    }
                    obj.ReportError(error);
                }
                // This runs after the catch as well, so a value the handler set before throwing is
                // still written back to the caller's array.
                accept[0] = e._Accept;
            }
        }
        /// <summary>
        /// Same dispatch and failure handling as FireSSLServerAuthentication, with only a message
        /// as payload and no value returned to the caller.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            ObjsearchSSLStatusEventArgs e = null;
            if (sslStatusHandler != null) {
                e = new ObjsearchSSLStatusEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._Message = message;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult result = invoker.BeginInvoke(sslStatusHandler, new object[] { this, e });
                            while (!result.IsCompleted) {
                                SyncUtility.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(result);
                        }
                    } else {
                        sslStatusHandler(this, e);
                    }
				
				} catch (Exception ex) {
                    NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (errorHandler != null) {
                        ObjsearchErrorEventArgs er = new ObjsearchErrorEventArgs();
                        er._ErrorCode = error.GetCode();
                        er._Description = error.GetDescription();
                        errorHandler(this, er);
                    }
                    obj.ReportError(error);
                }
            }
        }
        /// <summary>
        /// Same pattern as FireSSLStatus, used for progress messages about the QuickBooks
        /// connection.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireStatus(string message) {
            ObjsearchStatusEventArgs e = null;
            if (statusHandler != null) {
                e = new ObjsearchStatusEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._Message = message;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult result = invoker.BeginInvoke(statusHandler, new object[] { this, e });
                            while (!result.IsCompleted) {
                            SyncUtility.Wait(syncObj, 10);}
                            invoker.EndInvoke(result);
                        }
                    } else {
                        statusHandler(this, e);
                    }
				
				} catch (Exception ex) {
                    NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (errorHandler != null) {
                        ObjsearchErrorEventArgs er = new ObjsearchErrorEventArgs();
                        er._ErrorCode = error.GetCode();
                        er._Description = error.GetDescription();
                        errorHandler(this, er);
                    }
                    obj.ReportError(error);
                }
            }
        }
        /// <summary>
        /// Same pattern as FireSSLStatus, with a numeric code and a description as payload.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireWarning(int code, string description) {
            ObjsearchWarningEventArgs e = null;
            if (warningHandler != null) {
                e = new ObjsearchWarningEventArgs();
                e.Charset = ((ISessionCommands)obj).GetCharset();
                e._Code = code;
                e._Description = description;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult result = invoker.BeginInvoke(warningHandler, new object[] { this, e });
                            while (!result.IsCompleted) {
                            SyncUtility.Wait(syncObj, 10);}
                            invoker.EndInvoke(result);
                        }
                    } else {
                        warningHandler(this, e);
                    }
				
				} catch (Exception ex) {
                    NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
                    if (errorHandler != null) {
                        ObjsearchErrorEventArgs er = new ObjsearchErrorEventArgs();
                        er._ErrorCode = error.GetCode();
                        er._Description = error.GetDescription();
                        errorHandler(this, er);
                    }
                    obj.ReportError(error);
                }
            }
        }
        [System.ComponentModel.Description("Contains a collection of search results."), 
         System.ComponentModel.Browsable(true),
         System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         System.ComponentModel.Category("ObjSearch")]
        public ObjSearchResultList Results { 
            // Property reads and writes, unlike the methods, never run the deferred
            // runtime-license check. Each read builds a new ObjSearchResultList from
            // obj.GetResults(), and engine errors surface as ZenviRioException.
            get {
                try {
                    return new ObjSearchResultList(obj.GetResults(), true); 
                } catch (NativeException xge) {
                    throw new ZenviRioException(xge);				}
            }
        }
        [
                System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
                System.ComponentModel.Browsable(true),
                System.ComponentModel.Description("Criteria used to limit a search to specific set of transactions.")
        ]
        [System.ComponentModel.Category("ObjSearch")]
        public SearchCriteria SearchCriteria {
            get {
                try {
                    AccountRecord2 unwrapped = obj.GetSearchCriteria();
                    // A null criteria record from the engine maps to null, and assigning null
                    // passes null to the engine, so both sides agree on "no criteria".
                    return unwrapped == null ? null : new SearchCriteria(unwrapped); 
                } catch (NativeException ex) {
                    throw new ZenviRioObjsearchException(ex);
                }
            }
            set {
                try {
                       obj.SetSearchCriteria(value == null ? null : value.Unwrap());                    
                } catch (NativeException ex) {
                    throw new ZenviRioObjsearchException(ex);
                }
            }
        }
        /// <summary>
        /// Designer serialization hook found by its name: the criteria are written only when the
        /// getter returns non-null, and the getter itself can throw ZenviRioObjsearchException.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSearchCriteria() {
            return SearchCriteria != null;
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(true),
         System.ComponentModel.Description("Indicates whether to include line items in the response."),
         System.ComponentModel.Browsable(true)]
        public bool IncludeLineItems { 
            get {
                try {
                    return obj.IsIncludeLineItems(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetIncludeLineItems(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(false),
         System.ComponentModel.Description("Indicates whether to include linked transactions in the response."),
         System.ComponentModel.Browsable(true)]
        public bool IncludeLinkedTxns { 
            get {
                try {
                    return obj.IsIncludeLinkedTxns(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetIncludeLinkedTxns(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(true),
         System.ComponentModel.Description("Indicates whether to perform iterative searches when QBXMLVersion = 5.0 or greater."),
         System.ComponentModel.Browsable(true)]
        public bool IterateResults { 
            get {
                try {
                    return obj.IsIterateResults(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetIterateResults(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(0),
         System.ComponentModel.Description("The maximum number of results to be returned from a search."),
         System.ComponentModel.Browsable(true)]
        public int MaxResults { 
            get {
                try {
                    return obj.GetMaxResults(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetMaxResults(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(""),
         System.ComponentModel.Description("An aggregate consisting of various QuickBooks connection properties."),
         System.ComponentModel.Browsable(true)]
        public string QBConnectionString { 
            get {
                try {
                    // The getter reads through the AccountingConnection cast while the setter
                    // calls the engine directly; both convert engine errors the same way.
                    return ((AccountingConnection)obj).GetConnectionString(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetConnectionString(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.DefaultValue(""),
         System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         System.ComponentModel.Description("The request aggregate."),
         System.ComponentModel.Browsable(false),
         System.ComponentModel.Category("ObjSearch")]
        public string QBRequestAggregate { 
            get {
                try {
                    return obj.GetRequestAggregate(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetRequestAggregate(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }


        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(ObjsearchQBRequestModes.rmOnline),
         System.ComponentModel.Description("Defines whether the request is made online or stored offline."),
         System.ComponentModel.Browsable(true)]
        public ObjsearchQBRequestModes QBRequestMode { 
            get {
                try {
                    // Enum and engine int convert by plain casts both ways, so an engine value
                    // with no named member comes back as an unnamed enum value instead of
                    // throwing.
                    return (ObjsearchQBRequestModes)obj.GetRequestMode(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetRequestMode((int)value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Browsable(false),
         System.ComponentModel.DefaultValue(""),
         System.ComponentModel.Description("The last QBXML response aggregate received from QuickBooks."),
         System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         System.ComponentModel.Category("ObjSearch")]
        public string QBResponseAggregate { 
            get {
                try {
                    return obj.GetResponseAggregate(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetResponseAggregate(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Browsable(false),
         System.ComponentModel.DefaultValue("3.0"),
         System.ComponentModel.Description("The version of QBXML used in the outgoing message."),
         System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         System.ComponentModel.Category("ObjSearch")]
        public string QBXMLVersion { 
            get {
                try {
                    // The getter reads through the AccountingConnection cast. The constructor does
                    // not set this value, so a fresh component reports whatever the engine starts
                    // with.
                    return ((AccountingConnection)obj).GetQbxmlVersion(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetQbxmlVersion(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(ObjsearchQueryTypes.qtNone),
         System.ComponentModel.Description("The type of search to perform."),
         System.ComponentModel.Browsable(true)]
        public ObjsearchQueryTypes QueryType { 
            get {
                try {
                    // Cast both ways like QBRequestMode; the constructor sets 0 on the engine
                    // before any caller can assign a value.
                    return (ObjsearchQueryTypes)obj.GetQueryType(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetQueryType((int)value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(0),
         System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         System.ComponentModel.Description("Indicates the number of results left in an iterative search."),
         System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public int RemainingResults { 
            get {
                try {
                    // Read-only wrapper with no setter; the count comes from the engine.
                    return obj.GetRemainingResults(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(false),
         System.ComponentModel.Description("Return only the names and Ids in the results."),
         System.ComponentModel.Browsable(true)]
        public bool RetrieveNamesOnly { 
            get {
                try {
                    return obj.IsRetrieveNamesOnly(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetRetrieveNamesOnly(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }



        [System.ComponentModel.Category("ObjSearch"),
         System.ComponentModel.DefaultValue(""),
         System.ComponentModel.Description("The special query type; for example ItemService."),
         System.ComponentModel.Browsable(true)]
        public string SpecialQueryType { 
            get {
                try {
                    return obj.GetSpecialQueryType(); 
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
            }
            set {
                try {
                    obj.SetSpecialQueryType(value );
                } catch (NativeException xge) {
                    throw new ZenviRioObjsearchException(xge);               }
             }
        }




        // Methods.

        public void CloseQBConnection() {
            // Deferred license check shared by every method: validation throws on failure, which
            // leaves rtk_pass false so the next call checks again, and success makes later calls
            // skip it.
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
            try {
                obj.CloseConnection();
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

        public string Config(string configurationString) {
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" is answered from ConfigDefaults without
			// reaching the engine, so that query never raises ZenviRioObjsearchException. A string
			// such as "nodeid" still goes to Configure.
			if (configurationString == "NodeID") {
				return ConfigDefaults.GetNodeId();
			}
            try {
                return obj.Configure(configurationString); 
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

        /// <summary>
        /// Asks the engine for the next batch, after the same one-time license check as the other
        /// methods.
        /// </summary>
        public void GetNextResults() {
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
            try {
                obj.GetNextResults();
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

        /// <summary>
        /// Hands XMLData to the engine's ImportQbxml unchanged; engine failures come back as
        /// ZenviRioObjsearchException.
        /// </summary>
        public void ImportQBXML(string XMLData) {
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
            try {
                obj.ImportQbxml(XMLData);
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

        /// <summary>
        /// Opens the engine connection after the license check; CloseQBConnection closes it.
        /// </summary>
        public void OpenQBConnection() {
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
            try {
                obj.OpenConnection();
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

        /// <summary>
        /// Resets engine state through obj.Reset(). The instance fields held here (rtk, rtk_pass,
        /// handlers, invoker) are not touched.
        /// </summary>
        public void Reset() {
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
            try {
                obj.Reset();
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

        /// <summary>
        /// Runs the search with whatever settings the properties have put on the engine.
        /// </summary>
        public void Search() {
            if (!rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeLicense(61, typeof(Objsearch), rtk);
                rtk_pass = true;
			}
            try {
                obj.Search();
            } catch (NativeException xge) {
                throw new ZenviRioObjsearchException(xge);            }
        }

    }

}
