/*
 * Wraps one QUT instance, held in obj, as a Windows Forms component. Every property and public
 * method forwards to obj, and a zi thrown there is rethrown as SecureBlackboxException for list
 * properties or SecureBlackboxOfficesignerException for everything else. The constructor builds
 * obj around a shared syncObj, gives it starting settings, then settles licensing through Qyy.H(),
 * a runtime key or LicenseManager, and records the result in rtk_pass, which every public method
 * checks before forwarding. The public Fire methods fill an event-args object, run the subscribed
 * handler inline or through the InvokeThrough control while holding syncObj, report handler
 * exceptions to OnError and obj.f, and copy changed values back into the one-element arrays they
 * were given.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using sbx220w;

namespace nsoftware.SecureBlackbox {

    /// <summary>
    /// Deriving from Component lets a designer place this on a form and lets a container dispose
    /// it. DefaultEvent makes OnTLSShutdown the event a designer opens first. LicenseProvider names
    /// OfficesignerExtraValues as the provider that LicenseManager.Validate uses in the
    /// constructor. Each instance owns one QUT in obj and one private delegate field per event.
    /// </summary>
    [DefaultEvent("OnTLSShutdown")]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(OfficesignerExtraValues))]
    public class Officesigner : Component, IDisposable, QUc, xy, xw, za  {

        /// <summary>
        /// Key passed to both LicenseManager.LockContext and UnlockContext. The two calls must use
        /// the same object to pair up, and because the field is static, every instance shares it.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// GetHttpContext checks this first. While it stays null, the lookup falls through to
        /// GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// Returns null, so with httpCtx null, GetHttpContext yields null and the constructor takes
        /// the plain LicenseManager.Validate path.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }
        /// <summary>
        /// Returns httpCtx when set and otherwise the base lookup. Any exception on the way becomes
        /// null, so the constructor treats a failed lookup the same as having no context.
        /// </summary>
        private static object GetHttpContext(){
            try{
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch(Exception){return null;} // this catch statement needs to be present even if it has nothing in it.
        }

        /// <summary>
        /// The QUT instance that every property, method and Fire method works through. The
        /// constructor builds it with this component and syncObj, and MyDispose disposes it. Inside
        /// the Fire methods a local named obj hides this field, which is why they write this.obj
        /// when they mean it.
        /// </summary>
        private QUT obj;
        
        /// <summary>
        /// Created before obj and handed to it. The Fire methods take it with Monitor.Enter while a
        /// handler runs through the invoker control, and pass it to zz.H on each polling pass.
        /// </summary>
        private object syncObj; // used internally for thread safety

        // RuntimeLicense
        private string rtk;

        // License
        private System.ComponentModel.License lob;

        // Events
        private OnSupercoreInterceptHandler amc;
        /// <summary>
        /// Backing delegate of OnChainElementDownload. FireChainElementDownload does nothing while
        /// it is null. Each field from here to amv backs the event of the matching name and changes
        /// only through the compare-and-swap loops in that event's add and remove accessors.
        /// </summary>
        private OnChainElementDownloadHandler amd;
        /// <summary>
        /// Backs OnChainElementNeeded; FireChainElementNeeded reads it once to test for null and
        /// again to invoke it.
        /// </summary>
        private OnChainElementNeededHandler ame;
        /// <summary>
        /// Backs OnChainElementStore; URI[0] is only rewritten by FireChainElementStore while this
        /// is non-null.
        /// </summary>
        private OnChainElementStoreHandler amf;
        /// <summary>
        /// Backs OnChainValidated; FireChainValidated passes this delegate to BeginInvoke when
        /// marshalling.
        /// </summary>
        private OnChainValidatedHandler amg;
        /// <summary>
        /// Backs OnChainValidationProgress; its handler's action choice is copied back by
        /// FireChainValidationProgress.
        /// </summary>
        private OnChainValidationProgressHandler amh;
        /// <summary>
        /// Backs OnDocumentLoaded; a null value means FireDocumentLoaded leaves cancel[0] as the
        /// caller set it.
        /// </summary>
        private OnDocumentLoadedHandler ami;
        /// <summary>
        /// Backs OnError. Besides FireError, every other Fire method reads it in its catch block to
        /// report an exception thrown by its own handler. That report is always invoked directly on
        /// the current thread.
        /// </summary>
        private OnErrorHandler amj;
        /// <summary>
        /// Backs OnExternalSign; FireExternalSign takes the signed data back from the handler
        /// through this delegate's args.
        /// </summary>
        private OnExternalSignHandler amk;
        /// <summary>
        /// Backs OnNotification; FireNotification sends it only an event ID and a parameter string.
        /// </summary>
        private OnNotificationHandler aml;
        /// <summary>
        /// Backs OnSignatureFound; its handler can change two flags that FireSignatureFound copies
        /// back.
        /// </summary>
        private OnSignatureFoundHandler amm;
        /// <summary>
        /// Backs OnSignatureValidated; nothing its handler does to the args is copied back.
        /// </summary>
        private OnSignatureValidatedHandler amn;
        /// <summary>
        /// Backs OnTimestampFound; mirrors amm but for timestamps, with its own two copied-back
        /// flags.
        /// </summary>
        private OnTimestampFoundHandler amo;
        /// <summary>
        /// Backs OnTimestampRequest; FireTimestampRequest returns both a response string and a
        /// suppress flag from it.
        /// </summary>
        private OnTimestampRequestHandler amp;
        /// <summary>
        /// Backs OnTimestampValidated; input-only, like amn.
        /// </summary>
        private OnTimestampValidatedHandler amq;
        /// <summary>
        /// Backs OnTLSCertNeeded; FireTLSCertNeeded gives it host and CA names and reads nothing
        /// back.
        /// </summary>
        private OnTLSCertNeededHandler amr;
        /// <summary>
        /// Backs OnTLSCertValidate; the accept decision comes back through accept[0].
        /// </summary>
        private OnTLSCertValidateHandler ams;
        /// <summary>
        /// Backs OnTLSEstablished; its handler can set the abort flag that FireTLSEstablished
        /// copies back.
        /// </summary>
        private OnTLSEstablishedHandler amt;
        /// <summary>
        /// Backs OnTLSHandshake; same abort round trip as amt, with only the host as input.
        /// </summary>
        private OnTLSHandshakeHandler amu;
        /// <summary>
        /// Backs OnTLSShutdown, the designer's default event.
        /// </summary>
        private OnTLSShutdownHandler amv;
        /// <summary>
        /// Control set through InvokeThrough. Each Fire method reads it per call: when it is
        /// non-null and InvokeRequired is true, the handler is queued onto that control's thread;
        /// otherwise the handler runs inline.
        /// </summary>
        private Control invoker;

        /// <summary>
        /// Parameterless form used by designers. With no container and no runtime key, licensing
        /// falls to Qyy.H() or LicenseManager.
        /// </summary>
        public Officesigner() : this(null, null) {}

        /// <summary>
        /// Supplies a runtime key. Whenever Qyy.H() returns false, any non-null key is taken as the
        /// key, even an empty string, because the test is only rtk != null.
        /// </summary>
        public Officesigner(string rtk) : this(null, rtk) {}

        /// <summary>
        /// Designer-generated code passes the form's components container here, so that container
        /// disposes this component along with the form.
        /// </summary>
        public Officesigner(System.ComponentModel.IContainer container) : this(container, null) {}

        /// <summary>
        /// Set true when the constructor accepts Qyy.H() or a runtime key; it stays false after
        /// both LicenseManager paths. While it is false, each public method first calls sbx220w.f.L
        /// with 811, this type and rtk, then sets it true. If that call throws, the assignment is
        /// skipped and the next method call tries again.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// The order is fixed: the container registration and sbx220w.c.L() come first, obj is
        /// built before any license branch runs, and licensing is settled last. Worked path: new
        /// Officesigner("key") with Qyy.H() false stores "key" in rtk, calls f.L(811,
        /// typeof(Officesigner), "key"), sets rtk_pass and passes "key" to c.A.
        /// </summary>
        public Officesigner(System.ComponentModel.IContainer container, string rtk) {            
            // Container.Add makes the container the owner, so disposing the container later calls
            // Dispose on this component.
            if(container != null) {
                container.Add(this);
            } 

            // Runs before syncObj and obj exist; nothing in the constructor touches obj until
            // after this call.
            sbx220w.c.L();
            // A zi thrown anywhere in this block is swallowed and construction goes on to
            // licensing. If the QUT constructor itself throws, obj stays null, and MyDispose's
            // null check then skips it.
            try {
        		// Must exist before QUT is built, because the same object is passed into it and
        		// later locked by the Fire methods.
        		syncObj = new Object();
                obj = new QUT(this, syncObj);
                // Starting values for obj. Each call is the one the matching property setter
                // makes: Qp belongs to AutoValidateSignatures, the zp-cast d to FIPSMode, QT to
                // IgnoreChainValidationErrors and b to InputFile.
                obj.Qp(false);
                ((zp)obj).d(false);
                // IgnoreChainValidationErrors starts false, matching its DefaultValue attribute,
                // so the designer writes it only when changed.
                obj.QT(false);
                // InputFile starts as the empty string, the same value its DefaultValue attribute
                // declares.
                obj.b("");
                // Qc is the call OfflineMode's setter makes, Qy OutputFile's and QH Profile's;
                // each starts false or empty.
                obj.Qc(false);
                obj.Qy("");
                obj.QH("");
                // RevocationCheck's setter passes (Int32)value to QJ, so this line starts that
                // property at the raw value 1.
                obj.QJ(1);
                // Qa and Qv are the calls made by TimestampServer and ValidationMoment; both start
                // empty.
                obj.Qa("");
                obj.Qv("");
            }
            catch (zi) { }
            // When Qyy.H() returns true, no key is stored and LicenseManager is never consulted.
            // rtk_pass is set, so the public methods skip their f.L call.
            if (Qyy.H()) {
                rtk_pass = true;
                // license environment properly configured
            } else {
                // A supplied key takes priority over LicenseManager. Only null falls through to
                // the runtime and design-time license checks below.
                if(rtk != null) {
                    // use runtime key
                    this.rtk = rtk;
                    // Gets the key before rtk_pass is set. If it throws, the constructor fails
                    // with rtk already holding the key.
                    sbx220w.f.L(811, typeof(Officesigner), rtk);
                    rtk_pass = true;
                    // Hands the key to c.A, the same call the RuntimeLicense setter makes for a
                    // new non-empty key.
                    sbx220w.c.A(rtk);
                } else {
                    // True only when not running inside a designer; at design time the page-level
                    // branch is skipped even if a context is found.
                    bool mode = LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime;
                	// The page-level branch needs both a non-null GetHttpContext() and runtime
                	// mode; otherwise Validate runs directly in the else branch.
                	if(GetHttpContext() != null && mode) {
                		// ASP.NET
                		lock(typeof(LicenseManager)) {
                			// validate page-level license				
                			LicenseContext context = LicenseManager.CurrentContext;
                			// CurrentContext is saved just above so the finally block can put it
                			// back. The whole block runs under lock(typeof(LicenseManager)), which
                			// serialises it across instances built at the same moment.
                			try {
                    			// Installs a new sbx220w.O as the license context for the Validate
                    			// call that follows.
                    			LicenseManager.CurrentContext = new sbx220w.O();
				    			// Locking with licenseManagerLock stops any other code from
				    			// changing CurrentContext until UnlockContext is called with the
				    			// same key.
				    			LicenseManager.LockContext(licenseManagerLock);
                    			// The returned license is not kept, and any exception is swallowed
                    			// by the catch below, so this branch never stops construction. lob
                    			// stays null and rtk_pass stays false.
                    			LicenseManager.Validate(typeof(Officesigner), this);
                			} catch(Exception){                    			
                			} finally {
                    			// Unlocking must come first: LicenseManager refuses to change
                    			// CurrentContext while it is locked, so restoring the context
                    			// before this line would throw inside finally.
                    			LicenseManager.UnlockContext(licenseManagerLock);
                    			// Puts back the context that was current before, so code outside
                    			// this block sees no change.
                    			LicenseManager.CurrentContext = context;
                			}
                		}					
                	} else {
                    	// Design time, or no page context. LicenseManager.Validate throws
                    	// LicenseException when no license is granted, and the constructor then
                    	// throws. On success the license is kept in lob until MyDispose.
                    	lob = LicenseManager.Validate(typeof(Officesigner), this);
                	}
                }
            }
        }

        /// <summary>
        /// Releases what the constructor acquired. lob is disposed and then nulled, so a second
        /// call skips it. obj is disposed when non-null, but the field keeps its reference.
        /// </summary>
        private void MyDispose() {
            if(lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// Browsable(false) hides the key from the property grid, while Content serialization still
        /// lets designer code write it.
        /// </summary>
        [Browsable(false)]
        [Category("OfficeSigner")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense
        {
            // Returns a stored non-empty key at once. Otherwise it asks sbx220w.f.S for one,
            // passing 811 and this type, and caches the result in rtk. Any exception from f.S is
            // swallowed, leaving rtk at its earlier value.
            get {
                if(rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                else{
                    try{
                        // len is passed by ref because f.S's signature asks for it; its value is
                        // not read afterwards.
                        int len = 0;
                        rtk = sbx220w.f.S(811, typeof(Officesigner), ref len);
                    } catch(Exception){ // This needs to be present even if it has nothing in it
                    }
                    // Only a non-empty result goes to c.A. Because the first test needs Length >
                    // 0, a result of "" is cached but the next get calls f.S again.
                    if(!string.IsNullOrEmpty(rtk)) {
                        sbx220w.c.A(rtk);
                    }
                    // A null rtk is reported as "", so callers never receive null from this
                    // getter.
                    return rtk == null ? "" : rtk;
                }
            }
       
            // Three cases. "-" clears rtk and calls c.A(""), so the next get asks f.S again. Null
            // or "" changes nothing. Any other text replaces rtk and goes to c.A. rtk_pass is not
            // touched, so methods that already passed their check do not call f.L with the new
            // key.
            set {
                if(value == "-") {
                    rtk = null;
                    sbx220w.c.A("");
                } else if(value != null && value.Length > 0) {
                    rtk = value;
                    sbx220w.c.A(rtk);
                }
            }
        }

        //Override Dispose, so that we can free the SBB object...
        protected override void Dispose(bool disposing) {			
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        // Design time information reported to user.
        [Editor(typeof(AboutOfficesignerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        [DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
        public string About
        {
            // Always returns the same fixed text, whatever has been assigned.
            get {
      	        return "SecureBlackbox 2022 [Build 8874]";
            }
            // Accepts and discards any value, so designer code that assigns About compiles and has
            // no effect.
            set {
                // do nothing. 
            }
        }

        /// <summary>
        /// Handlers get the operation ID, an ID string and an object through
        /// FireSupercoreIntercept's args. The accessors below show the lock-free pattern every
        /// event in this class repeats.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept {
            // Adding reads the current delegate, builds a combined one and publishes it with
            // Interlocked.CompareExchange only if the field still holds what was read. If another
            // thread changed it in between, CompareExchange returns that other value, the loop
            // condition holds and the add retries with the fresh delegate. No subscription is lost
            // and no lock is taken.
            add {
                OnSupercoreInterceptHandler prevHandler;
                OnSupercoreInterceptHandler newHandler;
                do {
                    prevHandler = this.amc;
                    // Delegate.Combine returns a new delegate and leaves prevHandler untouched.
                    // Combining with a null value returns prevHandler, so adding null changes
                    // nothing.
                    newHandler = (OnSupercoreInterceptHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.amc, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Removing uses the same retry loop. Delegate.Remove takes out the last occurrence of
            // value and returns the list unchanged if value is absent. It returns null once the
            // last handler goes, which the Fire method reads as no subscriber.
            remove {
                OnSupercoreInterceptHandler prevHandler;
                OnSupercoreInterceptHandler newHandler;
                do {
                    prevHandler = this.amc;
                    // Because delegates are immutable, a Fire call already invoking the old list
                    // still runs the removed handler this one time.
                    newHandler = (OnSupercoreInterceptHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.amc, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireChainElementDownload raises this with kind, certRDN, CACertRDN, location and an
        /// action value, and copies the action back to the caller.
        /// </summary>
        [Description("Fires when there is a need to download a chain element from an online source.")]
        public event OnChainElementDownloadHandler OnChainElementDownload {
            // Same compare-and-swap add as OnSupercoreIntercept, on amd. Handlers added here run
            // in the order they were added.
            add {
                OnChainElementDownloadHandler prevHandler;
                OnChainElementDownloadHandler newHandler;
                do {
                    prevHandler = this.amd;
                    newHandler = (OnChainElementDownloadHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainElementDownloadHandler>(ref this.amd, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Removing a handler that was never added leaves amd unchanged; CompareExchange still
            // succeeds, so the loop ends after one pass.
            remove {
                OnChainElementDownloadHandler prevHandler;
                OnChainElementDownloadHandler newHandler;
                do {
                    prevHandler = this.amd;
                    newHandler = (OnChainElementDownloadHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainElementDownloadHandler>(ref this.amd, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireChainElementNeeded raises this with a kind and two RDN strings; no value goes back
        /// to the caller.
        /// </summary>
        [Description("Fires when an element required to validate the chain was not located.")]
        public event OnChainElementNeededHandler OnChainElementNeeded {
            // Publishes a combined delegate into ame; the same handler added twice runs twice per
            // event.
            add {
                OnChainElementNeededHandler prevHandler;
                OnChainElementNeededHandler newHandler;
                do {
                    prevHandler = this.ame;
                    newHandler = (OnChainElementNeededHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainElementNeededHandler>(ref this.ame, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // With a handler added twice, one removal leaves one copy in ame.
            remove {
                OnChainElementNeededHandler prevHandler;
                OnChainElementNeededHandler newHandler;
                do {
                    prevHandler = this.ame;
                    newHandler = (OnChainElementNeededHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainElementNeededHandler>(ref this.ame, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireChainElementStore raises this with a kind, a byte body and a URI that the handler
        /// may replace.
        /// </summary>
        [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
        public event OnChainElementStoreHandler OnChainElementStore {
            // Same retry loop on amf; two threads adding at once both end up in the invocation
            // list.
            add {
                OnChainElementStoreHandler prevHandler;
                OnChainElementStoreHandler newHandler;
                do {
                    prevHandler = this.amf;
                    newHandler = (OnChainElementStoreHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainElementStoreHandler>(ref this.amf, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Removal on amf; once the list is empty, URI[0] is no longer rewritten by
            // FireChainElementStore.
            remove {
                OnChainElementStoreHandler prevHandler;
                OnChainElementStoreHandler newHandler;
                do {
                    prevHandler = this.amf;
                    newHandler = (OnChainElementStoreHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainElementStoreHandler>(ref this.amf, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireChainValidated raises this with an index, a subject RDN and two integer results, all
        /// input only.
        /// </summary>
        [Description("Reports the completion of a certificate chain validation.")]
        public event OnChainValidatedHandler OnChainValidated {
            // Add loop for amg; CompareExchange compares references, so any intervening change
            // forces a retry.
            add {
                OnChainValidatedHandler prevHandler;
                OnChainValidatedHandler newHandler;
                do {
                    prevHandler = this.amg;
                    newHandler = (OnChainValidatedHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainValidatedHandler>(ref this.amg, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amg; taking out the final handler stores null.
            remove {
                OnChainValidatedHandler prevHandler;
                OnChainValidatedHandler newHandler;
                do {
                    prevHandler = this.amg;
                    newHandler = (OnChainValidatedHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainValidatedHandler>(ref this.amg, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireChainValidationProgress raises this with an event kind, two RDNs and an action value
        /// the handler can change.
        /// </summary>
        [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
        public event OnChainValidationProgressHandler OnChainValidationProgress {
            // Add loop for amh, identical apart from the field and delegate type.
            add {
                OnChainValidationProgressHandler prevHandler;
                OnChainValidationProgressHandler newHandler;
                do {
                    prevHandler = this.amh;
                    newHandler = (OnChainValidationProgressHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainValidationProgressHandler>(ref this.amh, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amh.
            remove {
                OnChainValidationProgressHandler prevHandler;
                OnChainValidationProgressHandler newHandler;
                do {
                    prevHandler = this.amh;
                    newHandler = (OnChainValidationProgressHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnChainValidationProgressHandler>(ref this.amh, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireDocumentLoaded raises this with only a cancel flag, which is copied back to the
        /// caller.
        /// </summary>
        [Description("This event is fired when the document has been loaded into memory.")]
        public event OnDocumentLoadedHandler OnDocumentLoaded {
            // Add loop for ami.
            add {
                OnDocumentLoadedHandler prevHandler;
                OnDocumentLoadedHandler newHandler;
                do {
                    prevHandler = this.ami;
                    newHandler = (OnDocumentLoadedHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnDocumentLoadedHandler>(ref this.ami, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for ami; with no handler left, cancel[0] keeps the caller's value.
            remove {
                OnDocumentLoadedHandler prevHandler;
                OnDocumentLoadedHandler newHandler;
                do {
                    prevHandler = this.ami;
                    newHandler = (OnDocumentLoadedHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnDocumentLoadedHandler>(ref this.ami, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireError raises this. It is also the channel every other Fire method uses to report a
        /// failing handler of its own.
        /// </summary>
        [Description("Information about errors during signing.")]
        public event OnErrorHandler OnError {
            // Add loop for amj; adding an Error handler also turns on the reporting step in the
            // other Fire methods' catch blocks.
            add {
                OnErrorHandler prevHandler;
                OnErrorHandler newHandler;
                do {
                    prevHandler = this.amj;
                    newHandler = (OnErrorHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.amj, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amj; once it is null, handler failures reach only this.obj.f.
            remove {
                OnErrorHandler prevHandler;
                OnErrorHandler newHandler;
                do {
                    prevHandler = this.amj;
                    newHandler = (OnErrorHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.amj, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireExternalSign raises this with operation, hash and data strings, and takes the signed
        /// result back from the handler.
        /// </summary>
        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign {
            // Add loop for amk.
            add {
                OnExternalSignHandler prevHandler;
                OnExternalSignHandler newHandler;
                do {
                    prevHandler = this.amk;
                    newHandler = (OnExternalSignHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnExternalSignHandler>(ref this.amk, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amk.
            remove {
                OnExternalSignHandler prevHandler;
                OnExternalSignHandler newHandler;
                do {
                    prevHandler = this.amk;
                    newHandler = (OnExternalSignHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnExternalSignHandler>(ref this.amk, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireNotification raises this with an event ID and a parameter string; nothing comes
        /// back.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification {
            // Add loop for aml.
            add {
                OnNotificationHandler prevHandler;
                OnNotificationHandler newHandler;
                do {
                    prevHandler = this.aml;
                    newHandler = (OnNotificationHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref this.aml, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for aml.
            remove {
                OnNotificationHandler prevHandler;
                OnNotificationHandler newHandler;
                do {
                    prevHandler = this.aml;
                    newHandler = (OnNotificationHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref this.aml, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireSignatureFound raises this with signer details and two flags the handler may change.
        /// </summary>
        [Description("Signifies the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound {
            // Add loop for amm. If one handler in the list throws, the ones added after it do not
            // run for that event.
            add {
                OnSignatureFoundHandler prevHandler;
                OnSignatureFoundHandler newHandler;
                do {
                    prevHandler = this.amm;
                    newHandler = (OnSignatureFoundHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnSignatureFoundHandler>(ref this.amm, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amm.
            remove {
                OnSignatureFoundHandler prevHandler;
                OnSignatureFoundHandler newHandler;
                do {
                    prevHandler = this.amm;
                    newHandler = (OnSignatureFoundHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnSignatureFoundHandler>(ref this.amm, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireSignatureValidated raises this with signer details and an integer result, input
        /// only.
        /// </summary>
        [Description("Marks the completion of the signature validation routine.")]
        public event OnSignatureValidatedHandler OnSignatureValidated {
            // Add loop for amn.
            add {
                OnSignatureValidatedHandler prevHandler;
                OnSignatureValidatedHandler newHandler;
                do {
                    prevHandler = this.amn;
                    newHandler = (OnSignatureValidatedHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnSignatureValidatedHandler>(ref this.amn, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amn.
            remove {
                OnSignatureValidatedHandler prevHandler;
                OnSignatureValidatedHandler newHandler;
                do {
                    prevHandler = this.amn;
                    newHandler = (OnSignatureValidatedHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnSignatureValidatedHandler>(ref this.amn, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTimestampFound raises this; its args mirror OnSignatureFound, with ValidateTimestamp
        /// in place of ValidateSignature.
        /// </summary>
        [Description("Signifies the start of a timestamp validation routine.")]
        public event OnTimestampFoundHandler OnTimestampFound {
            // Add loop for amo.
            add {
                OnTimestampFoundHandler prevHandler;
                OnTimestampFoundHandler newHandler;
                do {
                    prevHandler = this.amo;
                    newHandler = (OnTimestampFoundHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTimestampFoundHandler>(ref this.amo, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amo.
            remove {
                OnTimestampFoundHandler prevHandler;
                OnTimestampFoundHandler newHandler;
                do {
                    prevHandler = this.amo;
                    newHandler = (OnTimestampFoundHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTimestampFoundHandler>(ref this.amo, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTimestampRequest raises this with the TSA and request text; the handler can return a
        /// response and set a suppress flag.
        /// </summary>
        [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
        public event OnTimestampRequestHandler OnTimestampRequest {
            // Add loop for amp.
            add {
                OnTimestampRequestHandler prevHandler;
                OnTimestampRequestHandler newHandler;
                do {
                    prevHandler = this.amp;
                    newHandler = (OnTimestampRequestHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTimestampRequestHandler>(ref this.amp, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amp.
            remove {
                OnTimestampRequestHandler prevHandler;
                OnTimestampRequestHandler newHandler;
                do {
                    prevHandler = this.amp;
                    newHandler = (OnTimestampRequestHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTimestampRequestHandler>(ref this.amp, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTimestampValidated raises this with eight input values and reads nothing back.
        /// </summary>
        [Description("Reports the completion of the timestamp validation routine.")]
        public event OnTimestampValidatedHandler OnTimestampValidated {
            // Add loop for amq.
            add {
                OnTimestampValidatedHandler prevHandler;
                OnTimestampValidatedHandler newHandler;
                do {
                    prevHandler = this.amq;
                    newHandler = (OnTimestampValidatedHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTimestampValidatedHandler>(ref this.amq, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amq.
            remove {
                OnTimestampValidatedHandler prevHandler;
                OnTimestampValidatedHandler newHandler;
                do {
                    prevHandler = this.amq;
                    newHandler = (OnTimestampValidatedHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTimestampValidatedHandler>(ref this.amq, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTLSCertNeeded raises this with the host and CA names; nothing is copied back.
        /// </summary>
        [Description("Fires when a remote TLS party requests a client certificate.")]
        public event OnTLSCertNeededHandler OnTLSCertNeeded {
            // Add loop for amr.
            add {
                OnTLSCertNeededHandler prevHandler;
                OnTLSCertNeededHandler newHandler;
                do {
                    prevHandler = this.amr;
                    newHandler = (OnTLSCertNeededHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSCertNeededHandler>(ref this.amr, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amr.
            remove {
                OnTLSCertNeededHandler prevHandler;
                OnTLSCertNeededHandler newHandler;
                do {
                    prevHandler = this.amr;
                    newHandler = (OnTLSCertNeededHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSCertNeededHandler>(ref this.amr, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTLSCertValidate raises this with the server host and IP and an accept flag the
        /// handler can change.
        /// </summary>
        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate {
            // Add loop for ams.
            add {
                OnTLSCertValidateHandler prevHandler;
                OnTLSCertValidateHandler newHandler;
                do {
                    prevHandler = this.ams;
                    newHandler = (OnTLSCertValidateHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSCertValidateHandler>(ref this.ams, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for ams; with no handler, accept[0] keeps whatever the caller passed.
            remove {
                OnTLSCertValidateHandler prevHandler;
                OnTLSCertValidateHandler newHandler;
                do {
                    prevHandler = this.ams;
                    newHandler = (OnTLSCertValidateHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSCertValidateHandler>(ref this.ams, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTLSEstablished raises this with host, version, ciphersuite and connection ID, plus
        /// an abort flag copied back.
        /// </summary>
        [Description("Fires when a TLS handshake with Host successfully completes.")]
        public event OnTLSEstablishedHandler OnTLSEstablished {
            // Add loop for amt.
            add {
                OnTLSEstablishedHandler prevHandler;
                OnTLSEstablishedHandler newHandler;
                do {
                    prevHandler = this.amt;
                    newHandler = (OnTLSEstablishedHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSEstablishedHandler>(ref this.amt, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amt.
            remove {
                OnTLSEstablishedHandler prevHandler;
                OnTLSEstablishedHandler newHandler;
                do {
                    prevHandler = this.amt;
                    newHandler = (OnTLSEstablishedHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSEstablishedHandler>(ref this.amt, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTLSHandshake raises this with the host and an abort flag copied back.
        /// </summary>
        [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
        public event OnTLSHandshakeHandler OnTLSHandshake {
            // Add loop for amu.
            add {
                OnTLSHandshakeHandler prevHandler;
                OnTLSHandshakeHandler newHandler;
                do {
                    prevHandler = this.amu;
                    newHandler = (OnTLSHandshakeHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSHandshakeHandler>(ref this.amu, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amu.
            remove {
                OnTLSHandshakeHandler prevHandler;
                OnTLSHandshakeHandler newHandler;
                do {
                    prevHandler = this.amu;
                    newHandler = (OnTLSHandshakeHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSHandshakeHandler>(ref this.amu, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// FireTLSShutdown raises this with only the host.
        /// </summary>
        [Description("Reports the graceful closure of a TLS connection.")]
        public event OnTLSShutdownHandler OnTLSShutdown {
            // Add loop for amv, the last of the compare-and-swap accessors.
            add {
                OnTLSShutdownHandler prevHandler;
                OnTLSShutdownHandler newHandler;
                do {
                    prevHandler = this.amv;
                    newHandler = (OnTLSShutdownHandler)System.Delegate.Combine(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSShutdownHandler>(ref this.amv, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
            // Remove loop for amv.
            remove {
                OnTLSShutdownHandler prevHandler;
                OnTLSShutdownHandler newHandler;
                do {
                    prevHandler = this.amv;
                    newHandler = (OnTLSShutdownHandler)System.Delegate.Remove(prevHandler, value);
#pragma warning disable 0420
                } while (System.Threading.Interlocked.CompareExchange<OnTLSShutdownHandler>(ref this.amv, newHandler, prevHandler) != prevHandler);
#pragma warning restore 0420
            }
        }

        /// <summary>
        /// A plain field store with no locking. Each Fire method reads invoker fresh, so a new
        /// value applies from the next event on; null makes all handlers run on the raising thread.
        /// </summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public Control InvokeThrough {
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }

        /// <summary>
        /// Forwards both ways to obj through its zp view. The Fire methods do not go through this
        /// property; they lock the syncObj field directly.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            get {
                return ((zp)obj).O();
            }
            set {
                ((zp)obj).a(value);
            }
        }

        // Events interface

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            // Raises OnSupercoreIntercept. EditorBrowsable(Never) keeps it out of IntelliSense,
            // though it stays public. This local obj later receives syncObj for Monitor.Exit and
            // hides the field of the same name.
            object obj;
            // With no subscriber, nothing is built or called. Every Fire method opens with this
            // check, so an unsubscribed event costs one field read.
            if(amc != null) {
                OfficesignerSupercoreInterceptEventArgs e = new OfficesignerSupercoreInterceptEventArgs();
                // Charset is read from obj on every raise, so each args object reflects obj's
                // current value.
                e.Charset = this.obj.IP();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    // Marshal only when an InvokeThrough control is set and the current thread is
                    // not the one that owns its handle.
                    if (invoker != null && invoker.InvokeRequired) {
                        // lockToken tells the finally block whether Enter really took the lock, so
                        // Exit is never called for a lock that was not taken.
                        bool lockToken = false;
                        try {
                          // Takes syncObj before posting the handler. The assignment also stores
                          // syncObj in the local used by Exit.
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // Control.BeginInvoke queues the handler on the control's thread with
                            // sender this and args e, and returns at once.
                            IAsyncResult handle = invoker.BeginInvoke(amc, new object[] { this, e });
                            // Polls until the queued call completes, calling zz.H with syncObj and
                            // 10 on each pass. The args in e are read back only after this loop
                            // ends.
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            // Control.EndInvoke rethrows on this thread any exception the handler
                            // threw, so it reaches the catch below like an inline failure.
                            invoker.EndInvoke(handle);
                        } finally {
                            // Sits in finally, so a throwing handler or EndInvoke does not leave
                            // syncObj held.
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        // Inline path: handlers run on the calling thread in the order they were
                        // added.
                        amc(this, e);
                    }
                } catch (Exception exc) {
                    // Every handler exception, including one rethrown by EndInvoke, becomes a zi
                    // built from the original, the code -1 and a message naming the event followed
                    // by the original text.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
                    // OnError is told first, invoked directly even when InvokeThrough is set, with
                    // ErrorCode and Description taken from ex.p() and ex.W(). If the Error handler
                    // throws, that exception leaves this method and this.obj.f is not reached.
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    // The wrapped exception then goes to obj through f whether or not an OnError
                    // handler exists; the catch does not rethrow.
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnChainElementDownload. action is an in/out slot: element 0 seeds e._Action and
        /// later receives what the handler left there.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action)
        {
            object obj;
            if(amd != null) {
                OfficesignerChainElementDownloadEventArgs e = new OfficesignerChainElementDownloadEventArgs();
                e.Charset = this.obj.IP();
                e._Kind = kind;
                e._CertRDN = certRDN;
                e._CACertRDN = CACertRDN;
                e._Location = location;
                // action needs at least one element whenever a handler is attached. An empty array
                // throws IndexOutOfRangeException here, before the try, so that exception is not
                // routed to OnError.
                e._Action = action[0];
                try {
                    // Same marshalling as FireSupercoreIntercept, with amd as the queued delegate.
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            IAsyncResult handle = invoker.BeginInvoke(amd, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                // Same polling as in FireSupercoreIntercept; e is not touched on
                                // this thread until the call completes.
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        // Inline call with the same args object the copy-back below reads.
                        amd(this, e);
                    }
                } catch (Exception exc) {
                    // Message prefix names ChainElementDownload so OnError can tell which handler
                    // failed.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // Copied back even after a handler failure, so the caller gets the value as the
                // handler last left it; with no subscriber, action[0] is untouched. Example:
                // action[0] is 0 on entry, the handler changes the action to 2, and action[0]
                // reads 2 afterwards.
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Raises OnChainElementNeeded with kind and the two RDNs. No value from e is copied back
        /// to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN)
        {
            object obj;
            if(ame != null) {
                OfficesignerChainElementNeededEventArgs e = new OfficesignerChainElementNeededEventArgs();
                e.Charset = this.obj.IP();
                e._Kind = kind;
                e._CertRDN = certRDN;
                e._CACertRDN = CACertRDN;
                try {
                    // Marshalled through invoker under syncObj, or run inline below.
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            IAsyncResult handle = invoker.BeginInvoke(ame, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                // Same wait as the other Fire methods, passing syncObj and 10 to
                                // zz.H on each pass.
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        ame(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names ChainElementNeeded.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnChainElementStore. body is placed in e as the same array reference, not a copy,
        /// and URI[0] travels in and out like action does in FireChainElementDownload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementStore(int kind, byte[] body, string[] URI)
        {
            object obj;
            if(amf != null) {
                OfficesignerChainElementStoreEventArgs e = new OfficesignerChainElementStoreEventArgs();
                e.Charset = this.obj.IP();
                e._Kind = kind;
                e._Body = body;
                // URI needs at least one element when a handler is attached; the read happens
                // outside the try.
                e._URI = URI[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amf is queued with this component as sender.
                            IAsyncResult handle = invoker.BeginInvoke(amf, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amf(this, e);
                    }
                } catch (Exception exc) {
                    // The failure report names ChainElementStore.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the ChainElementStore event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // The handler's URI replaces URI[0], including after a failure that was reported
                // through OnError.
                URI[0] = e._URI;
            }
        }

        /// <summary>
        /// Raises OnChainValidated with index, subjectRDN and the two validation numbers, all input
        /// only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails)
        {
            object obj;
            if(amg != null) {
                OfficesignerChainValidatedEventArgs e = new OfficesignerChainValidatedEventArgs();
                e.Charset = this.obj.IP();
                e._Index = index;
                e._SubjectRDN = subjectRDN;
                e._ValidationResult = validationResult;
                e._ValidationDetails = validationDetails;
                try {
                    // Marshal when invoker demands it; otherwise run amg inline.
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            IAsyncResult handle = invoker.BeginInvoke(amg, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amg(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names ChainValidated.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the ChainValidated event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnChainValidationProgress. eventKind and both RDNs are input only; action[0] goes
        /// in and out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action)
        {
            object obj;
            if(amh != null) {
                OfficesignerChainValidationProgressEventArgs e = new OfficesignerChainValidationProgressEventArgs();
                e.Charset = this.obj.IP();
                e._EventKind = eventKind;
                e._CertRDN = certRDN;
                e._CACertRDN = CACertRDN;
                // action[0] is read only when a handler exists, so an empty array is harmless with
                // no subscriber.
                e._Action = action[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amh is queued on the control's thread here.
                            IAsyncResult handle = invoker.BeginInvoke(amh, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amh(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names ChainValidationProgress.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // Returns the handler's action through action[0], after success or failure alike.
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Raises OnDocumentLoaded with cancel[0] as the only in/out value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDocumentLoaded(bool[] cancel)
        {
            object obj;
            if(ami != null) {
                OfficesignerDocumentLoadedEventArgs e = new OfficesignerDocumentLoadedEventArgs();
                e.Charset = this.obj.IP();
                // Seeds e._Cancel from the caller's value, so a handler that leaves it alone
                // returns it unchanged.
                e._Cancel = cancel[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // ami runs on the control's thread here.
                            IAsyncResult handle = invoker.BeginInvoke(ami, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        ami(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names DocumentLoaded.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // cancel[0] carries the handler's choice back; with no handler, it stays as the
                // caller set it.
                cancel[0] = e._Cancel;
            }
        }

        /// <summary>
        /// Raises OnError itself with errorCode and description.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            object obj;
            if(amj != null) {
                OfficesignerErrorEventArgs e = new OfficesignerErrorEventArgs();
                e.Charset = this.obj.IP();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amj is queued like any other handler when InvokeThrough requires it.
                            IAsyncResult handle = invoker.BeginInvoke(amj, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amj(this, e);
                    }
                } catch (Exception exc) {
                    // Unlike the other Fire methods, a failing Error handler is not reported back
                    // to amj, which would call the same failing handler again. The zi goes
                    // straight to this.obj.f.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnExternalSign. operationId, hashAlgorithm, pars and data are input only;
        /// signedData[0] seeds e._SignedData and receives the handler's result.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            object obj;
            if(amk != null) {
                OfficesignerExternalSignEventArgs e = new OfficesignerExternalSignEventArgs();
                e.Charset = this.obj.IP();
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                // signedData needs at least one element when a handler is attached.
                e._SignedData = signedData[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amk is queued on the control's thread.
                            IAsyncResult handle = invoker.BeginInvoke(amk, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amk(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names ExternalSign.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the ExternalSign event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // The handler's signed data replaces signedData[0], even if the handler failed
                // after setting it.
                signedData[0] = e._SignedData;
            }
        }

        /// <summary>
        /// Raises OnNotification with eventID and eventParam; nothing is copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            object obj;
            if(aml != null) {
                OfficesignerNotificationEventArgs e = new OfficesignerNotificationEventArgs();
                e.Charset = this.obj.IP();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // aml is queued here when marshalling.
                            IAsyncResult handle = invoker.BeginInvoke(aml, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        aml(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names Notification.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnSignatureFound. serialNumber and subjectKeyID go into e as references.
        /// validateSignature[0] and validateChain[0] go in and out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
        {
            object obj;
            if(amm != null) {
                OfficesignerSignatureFoundEventArgs e = new OfficesignerSignatureFoundEventArgs();
                e.Charset = this.obj.IP();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                // Both flag arrays are read here, so each needs at least one element while a
                // handler is attached.
                e._ValidateSignature = validateSignature[0];
                e._ValidateChain = validateChain[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amm is queued on the control's thread.
                            IAsyncResult handle = invoker.BeginInvoke(amm, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amm(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names SignatureFound.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the SignatureFound event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // Both flags are written back in order, after success or failure. Example: true
                // and true passed in, the handler clears ValidateChain, and the caller sees true
                // and false.
                validateSignature[0] = e._ValidateSignature;
                validateChain[0] = e._ValidateChain;
            }
        }

        /// <summary>
        /// Raises OnSignatureValidated with signer details and validationResult, all input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
        {
            object obj;
            if(amn != null) {
                OfficesignerSignatureValidatedEventArgs e = new OfficesignerSignatureValidatedEventArgs();
                e.Charset = this.obj.IP();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._ValidationResult = validationResult;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amn is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amn, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amn(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names SignatureValidated.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the SignatureValidated event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnTimestampFound; the same shape as FireSignatureFound, with validateTimestamp in
        /// place of validateSignature.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
        {
            object obj;
            if(amo != null) {
                OfficesignerTimestampFoundEventArgs e = new OfficesignerTimestampFoundEventArgs();
                e.Charset = this.obj.IP();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                e._ValidateTimestamp = validateTimestamp[0];
                e._ValidateChain = validateChain[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amo is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amo, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amo(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TimestampFound.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TimestampFound event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // Flags are returned in the same order they were read in.
                validateTimestamp[0] = e._ValidateTimestamp;
                validateChain[0] = e._ValidateChain;
            }
        }

        /// <summary>
        /// Raises OnTimestampRequest. TSA and timestampRequest are input only; timestampResponse[0]
        /// and suppressDefault[0] are both in/out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault)
        {
            object obj;
            if(amp != null) {
                OfficesignerTimestampRequestEventArgs e = new OfficesignerTimestampRequestEventArgs();
                e.Charset = this.obj.IP();
                e._TSA = TSA;
                e._TimestampRequest = timestampRequest;
                e._TimestampResponse = timestampResponse[0];
                e._SuppressDefault = suppressDefault[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amp is queued on the control's thread.
                            IAsyncResult handle = invoker.BeginInvoke(amp, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amp(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TimestampRequest.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TimestampRequest event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // The response and the suppress flag both come back, so the caller sees whatever
                // the handler set, even if it then threw.
                timestampResponse[0] = e._TimestampResponse;
                suppressDefault[0] = e._SuppressDefault;
            }
        }

        /// <summary>
        /// Raises OnTimestampValidated with eight values, none of which is copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
            object obj;
            if(amq != null) {
                OfficesignerTimestampValidatedEventArgs e = new OfficesignerTimestampValidatedEventArgs();
                e.Charset = this.obj.IP();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._Time = time;
                e._ValidationResult = validationResult;
                e._ChainValidationResult = chainValidationResult;
                e._ChainValidationDetails = chainValidationDetails;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amq is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amq, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amq(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TimestampValidated.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TimestampValidated event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnTLSCertNeeded with host and CANames, both input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertNeeded(string host, string CANames)
        {
            object obj;
            if(amr != null) {
                OfficesignerTLSCertNeededEventArgs e = new OfficesignerTLSCertNeededEventArgs();
                e.Charset = this.obj.IP();
                e._Host = host;
                e._CANames = CANames;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amr is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amr, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amr(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TLSCertNeeded.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        /// <summary>
        /// Raises OnTLSCertValidate with the server host and IP, and accept[0] in and out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
        {
            object obj;
            if(ams != null) {
                OfficesignerTLSCertValidateEventArgs e = new OfficesignerTLSCertValidateEventArgs();
                e.Charset = this.obj.IP();
                e._ServerHost = serverHost;
                e._ServerIP = serverIP;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // ams is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(ams, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        ams(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TLSCertValidate.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // The handler's accept decision reaches the caller through accept[0].
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Raises OnTLSEstablished. connectionId goes into e as a reference, and abort[0] goes in
        /// and out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            object obj;
            if(amt != null) {
                OfficesignerTLSEstablishedEventArgs e = new OfficesignerTLSEstablishedEventArgs();
                e.Charset = this.obj.IP();
                e._Host = host;
                e._Version = version;
                e._Ciphersuite = ciphersuite;
                e._ConnectionId = connectionId;
                e._Abort = abort[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amt is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amt, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amt(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TLSEstablished.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TLSEstablished event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // abort[0] takes the handler's choice.
                abort[0] = e._Abort;
            }
        }

        /// <summary>
        /// Raises OnTLSHandshake with the host and abort[0] in and out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(string host, bool[] abort)
        {
            object obj;
            if(amu != null) {
                OfficesignerTLSHandshakeEventArgs e = new OfficesignerTLSHandshakeEventArgs();
                e.Charset = this.obj.IP();
                e._Host = host;
                e._Abort = abort[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amu is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amu, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amu(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TLSHandshake.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TLSHandshake event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
                // abort[0] takes the handler's choice, as in FireTLSEstablished.
                abort[0] = e._Abort;
            }
        }

        /// <summary>
        /// Raises OnTLSShutdown with only the host; the simplest of the Fire methods.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(string host)
        {
            object obj;
            if(amv != null) {
                OfficesignerTLSShutdownEventArgs e = new OfficesignerTLSShutdownEventArgs();
                e.Charset = this.obj.IP();
                e._Host = host;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockToken = false;
                        try {
                          System.Threading.Monitor.Enter(obj = syncObj, ref lockToken);
                        } finally {

                        }
                        
                        try {
                            // amv is queued here.
                            IAsyncResult handle = invoker.BeginInvoke(amv, new object[] { this, e });
                            while (!handle.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(handle);
                        } finally {
                            if (lockToken) System.Threading.Monitor.Exit(obj);
                        }
                        
                    } else {
                        amv(this, e);
                    }
                } catch (Exception exc) {
                    // The message prefix names TLSShutdown.
                    zi ex = new zi(exc, -1, "An unhandled error occurred in the TLSShutdown event handler: " + exc.Message);
                    if(amj != null) {
                        OfficesignerErrorEventArgs ee = new OfficesignerErrorEventArgs();
                        ee._ErrorCode = ex.p();
                        ee._Description = ex.W();
                        amj(this, ee);
                    }
                    this.obj.f(ex);
                }
            }
        }

        // Properties
    
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The certificates that must be rejected as trust anchors.")]
        public CertificateList BlockedCertificates {
            // Wraps obj.iP() in a new CertificateList on every read, or returns null when obj
            // gives null; a zi becomes SecureBlackboxException. Across this class, the second
            // wrapper argument is false for list properties that have a setter and true for those
            // that don't.
            get {
                try {
                    QnT a = this.obj.iP();                               
                    return a != null ? new CertificateList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            // Null clears the list in obj. Any other list is unwrapped with GetUnderlyingObject
            // and cast to QnT, so an underlying object of another type throws
            // InvalidCastException, which the zi catch does not convert.
            set {
                try {
                    this.obj.QG(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        /// <summary>
        /// Read-only, so its wrapper gets true as the second argument. Visible serialization lets
        /// designer code reach the list.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A collection of certificates included in the electronic signature.")]
        public CertificateList Certificates {
            get {
                try {
                    // Each read builds a fresh wrapper, so two reads give two distinct
                    // CertificateList objects over what obj returns.
                    QnT a = this.obj.ih();                               
                    return a != null ? new CertificateList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        /// <summary>
        /// Read-only CRL list, wrapped with true like Certificates.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
        public CRLList CRLs {
            get {
                try {
                    Qnv a = this.obj.ik();                               
                    return a != null ? new CRLList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        /// <summary>
        /// ReadOnly in the grid. Each read wraps obj.iT() anew and turns a zi into
        /// SecureBlackboxOfficesignerException, the exception type the single-object and scalar
        /// properties use; the list properties use SecureBlackboxException.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto {
            get {
                try {
                    QOQ a = this.obj.iT();                               
                    return a != null ? new ExternalCrypto(a) : null; 
                }
                catch (zi exc) {
                      throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        
        }
        /// <summary>
        /// Always false, so designer code never writes ExternalCrypto, although the grid shows it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
             return false;
        }
        /// <summary>
        /// Settable list; its wrapper is built with false as the second argument.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Additional certificates for chain validation.")]
        public CertificateList KnownCertificates {
            get {
                try {
                    QnT a = this.obj.ii();                               
                    return a != null ? new CertificateList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            // Replaces the list in obj through QO; null clears it.
            set {
                try {
                    this.obj.QO(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        /// <summary>
        /// CRL counterpart of KnownCertificates; the setter casts to Qnv.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Additional CRLs for chain validation.")]
        public CRLList KnownCRLs {
            get {
                try {
                    Qnv a = this.obj.iV();                               
                    return a != null ? new CRLList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            // A CRLList whose underlying object is not a Qnv fails with InvalidCastException here.
            set {
                try {
                    this.obj.Qw(value != null ? (Qnv)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        /// <summary>
        /// OCSP counterpart; the setter casts to QnH.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Additional OCSP responses for chain validation.")]
        public OCSPResponseList KnownOCSPs {
            get {
                try {
                    QnH a = this.obj.iR();                               
                    return a != null ? new OCSPResponseList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            // Null clears the OCSP list in obj through Qr.
            set {
                try {
                    this.obj.Qr(value != null ? (QnH)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        /// <summary>
        /// Hidden from designer serialization and read-only. Each read wraps obj.Dk() in a new
        /// OfficeSignature.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("Provides access to new signature properties.")]
        public OfficeSignature NewSignature {
            get {
                try {
                    QUO a = this.obj.Dk();                               
                    return a != null ? new OfficeSignature(a) : null; 
                }
                catch (zi exc) {
                      throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        
        }
        /// <summary>
        /// Always false, so NewSignature is never written by designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeNewSignature() {
             return false;
        }
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A collection of OCSP responses embedded into the signature.")]
        public OCSPResponseList OCSPs {
            get {
                try {
                    QnH a = this.obj.@in();                               
                    return a != null ? new OCSPResponseList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        /// <summary>
        /// Read-only proxy settings object, wrapped fresh on each read.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("The proxy server settings.")]
        public ProxySettings Proxy {
            get {
                try {
                    Dv a = this.obj.im();                               
                    return a != null ? new ProxySettings(a) : null; 
                }
                catch (zi exc) {
                      throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        
        }
        /// <summary>
        /// Always false; Proxy is never serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
             return false;
        }
        /// <summary>
        /// Read-only list built from obj.p(); the wrapper is created with true.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Provides details of all signatures found in the Office document.")]
        public OfficeSignatureList Signatures {
            get {
                try {
                    QUG a = this.obj.p();                               
                    return a != null ? new OfficeSignatureList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        /// <summary>
        /// Read-only list of signed parts from obj.E().
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("All signed parts or entries found in the Office signatures.")]
        public OfficeSignedPartList SignedParts {
            get {
                try {
                    QUr a = this.obj.E();                               
                    return a != null ? new OfficeSignedPartList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        /// <summary>
        /// Hidden from serialization. The getter wraps obj.ig() in a new Certificate, or returns
        /// null.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The certificate to be used for signing.")]
        public Certificate SigningCertificate {
            get {
                try {
                    Qnc a = this.obj.ig();                               
                    return a != null ? new Certificate(a) : null; 
                }
                catch (zi exc) {
                      throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        
            // Null is passed straight through; otherwise the Certificate supplies its inner object
            // through Unwrap().
            set {
                try {
                    this.obj.Qf(value != null ? value.Unwrap() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        }
        /// <summary>
        /// Serialized only while a certificate is set. Each check runs the getter and so builds a
        /// throwaway Certificate wrapper.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
            return SigningCertificate != null;
        }
        /// <summary>
        /// Settable chain list; QU receives the unwrapped QnT or null.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The signing certificate chain.")]
        public CertificateList SigningChain {
            get {
                try {
                    QnT a = this.obj.iy();                               
                    return a != null ? new CertificateList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            set {
                try {
                    this.obj.QU(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        /// <summary>
        /// Read-only socket settings object, wrapped fresh on each read.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings {
            get {
                try {
                    Db a = this.obj.iB();                               
                    return a != null ? new SocketSettings(a) : null; 
                }
                catch (zi exc) {
                      throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        
        }
        /// <summary>
        /// Always false; SocketSettings is never serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
             return false;
        }
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains a collection of timestamps for the processed document.")]
        public TimestampInfoList Timestamps {
            get {
                try {
                    @in a = this.obj.iE();                               
                    return a != null ? new TimestampInfoList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The TLS client certificate chain.")]
        public CertificateList TLSClientChain {
            get {
                try {
                    QnT a = this.obj.@is();                               
                    return a != null ? new CertificateList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            // QK receives the unwrapped QnT or null.
            set {
                try {
                    this.obj.QK(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        /// <summary>
        /// Read-only, so the wrapper gets true.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The TLS server's certificate chain.")]
        public CertificateList TLSServerChain {
            get {
                try {
                    QnT a = this.obj.iQ();                               
                    return a != null ? new CertificateList(a, true, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
        
        }
        /// <summary>
        /// Read-only TLS settings object, wrapped on each read.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Manages TLS layer settings.")]
        public TLSSettings TLSSettings {
            get {
                try {
                    zQ a = this.obj.iC();                               
                    return a != null ? new TLSSettings(a) : null; 
                }
                catch (zi exc) {
                      throw new SecureBlackboxOfficesignerException(exc);
                }
            }
        
        }
        /// <summary>
        /// Always false; TLSSettings is never serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
             return false;
        }
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("A list of trusted certificates for chain validation.")]
        public CertificateList TrustedCertificates {
            get {
                try {
                    QnT a = this.obj.@if();                               
                    return a != null ? new CertificateList(a, false, 0) : null;
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        
            // Qn receives the unwrapped QnT or null; a null clears the list.
            set {
                try {
                    this.obj.Qn(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi exc) {
                    throw new SecureBlackboxException(exc);
                }
            }
        }
        
        /// <summary>
        /// The constructor makes the same Qp(false) call as this setter, matching
        /// DefaultValue(false), so designer code writes the property only when it is changed.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue(false)]
        [Description("Specifies whether component should validate any present signatures when the document is opened.")]
        public Boolean AutoValidateSignatures {
          get {
            try {
              return this.obj.iL();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.Qp(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Read-only. obj.H() is cast to the enum, and a C# enum cast does not check range, so a
        /// number with no named member comes back as an unnamed value rather than an error.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(OfficesignerDocumentFormats.odfUnknown)]
        [ReadOnly(true)]
        [Description("Defines the format of the Office document.")]
        public OfficesignerDocumentFormats DocumentFormat {
          get {
            try {
              return (OfficesignerDocumentFormats) this.obj.H();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
        }
        
        /// <summary>
        /// Read through obj viewed as QUf; no setter.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Defines the type of the Office document.")]
        public String DocumentType {
          get {
            try {
              return ((QUf) this.obj).l();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
        }
        
        /// <summary>
        /// Both accessors go through obj viewed as zp; the constructor starts it with d(false).
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue(false)]
        [Description("Reserved.")]
        public Boolean FIPSMode {
          get {
            try {
              return ((zp) this.obj).d();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              ((zp) this.obj).d(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Backed by iO and QT on obj; starts false from the constructor.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue(false)]
        [Description("Makes the component tolerant to chain validation errors.")]
        public Boolean IgnoreChainValidationErrors {
          get {
            try {
              return this.obj.iO();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.QT(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// The getter returns what obj gives through its xr view, with no copy made here.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Use this property to pass the input to component in the byte array form.")]
        public Byte[] InputBytes {
          get {
            try {
              return ((xr) this.obj).O();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          // Stores a clone, so changing the caller's array afterwards does not alter the input.
          // Null passes as null.
          set {
            try {
              this.obj.x(value != null ? (Byte[])value.Clone() : null);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Passed through to obj as given; the constructor starts it at "".
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue("")]
        [Description("The file to be signed.")]
        public String InputFile {
          get {
            try {
              return this.obj.C();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.b(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// The stream is passed through as is; this class neither opens, copies nor disposes it.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)] [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Stream containing the Office document.")]
        public System.IO.Stream InputStream {
          get {
            try {
              return this.obj.Q();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.i(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Backed by iw and Qc on obj; starts false.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue(false)]
        [Description("Switches the component to the offline mode.")]
        public Boolean OfflineMode {
          get {
            try {
              return this.obj.iw();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.Qc(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Read-only, taken from obj through its xr view; the array is returned without a copy
        /// here.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("Use this property to read the output the component object has produced.")]
        public Byte[] OutputBytes {
          get {
            try {
              return ((xr) this.obj).E();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Passed through to obj; the constructor starts it at "".
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue("")]
        [Description("Defines where to save the signed document.")]
        public String OutputFile {
          get {
            try {
              return this.obj.a();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.Qy(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Same pass-through as InputStream; disposal stays with the caller.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(false)] [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The stream where the signed document would be saved.")]
        public System.IO.Stream OutputStream {
          get {
            try {
              return this.obj.x();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.QQ(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Forwarded to obj through ij and QH; starts empty.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue("")]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        public String Profile {
          get {
            try {
              return this.obj.ij();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.QH(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Stored in obj as a plain Int32: the setter casts the enum down and the getter casts
        /// back. The constructor starts it at 1 through QJ.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue(OfficesignerRevocationChecks.crcAuto)]
        [Description("Specifies the kind(s) of revocation check to perform.")]
        public OfficesignerRevocationChecks RevocationCheck {
          get {
            try {
              return (OfficesignerRevocationChecks) this.obj.iD();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.QJ((Int32) value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Forwarded through ix and Qa; starts empty.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue("")]
        [Description("The address of the timestamping server.")]
        public String TimestampServer {
          get {
            try {
              return this.obj.ix();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.Qa(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        /// <summary>
        /// Forwarded through ia and Qv as text; this class does no parsing of its own.
        /// </summary>
        [Category("OfficeSigner")]
        [Browsable(true)] [DefaultValue("")]
        [Description("The time point at which signature validity is to be established.")]
        public String ValidationMoment {
          get {
            try {
              return this.obj.ia();
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        
          set {
            try {
              this.obj.Qv(value);
            } catch (zi exc) {
              throw new SecureBlackboxOfficesignerException(exc);
            }
          }
        }
        
        // Methods
        
        ///<summary>Adds validation data for a timestamp.</summary>
        public void AddTimestampValidationData(int sigIndex) {
          // While rtk_pass is false, calls f.L with 811, this type and the current rtk, which may
          // be null. An exception there escapes unwrapped and leaves rtk_pass false, so the next
          // call repeats it. Every method below opens with this same guard.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            // sigIndex is passed to obj as given; a zi from obj becomes
            // SecureBlackboxOfficesignerException.
            this.obj.n(sigIndex);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Upgrades the signature by adding validation data references.</summary>
        public void AddValidationDataRefs(int sigIndex) {
          // Same license guard, then sigIndex goes to obj.H. This int overload is distinct from
          // the parameterless H that DocumentFormat reads.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.H(sigIndex);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Upgrades the signature by adding validation data values.</summary>
        public void AddValidationDataValues(int sigIndex) {
          // Same guard; sigIndex goes to obj.K, the int overload of the call Sign makes without
          // arguments.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.K(sigIndex);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Finalizes the processing of the Office document.</summary>
        public void Close( bool saveChanges) {
          // saveChanges is passed straight to obj.S; this class keeps no open/closed state of its
          // own.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.S(saveChanges);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Sets or retrieves a configuration setting.</summary>
        public string Config(string configurationString) {
       		  // The same guard, written on one line.
       		  if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk); rtk_pass = true;
       		  // An exact, case-sensitive match on NodeID is answered by sbx220w.r.A() and never
       		  // reaches obj; every other string goes to obj through its zp view.
       		  if (configurationString == "NodeID") { return sbx220w.r.A(); }
       		  
          	try {
                return ((zp)this.obj).S( configurationString);
          	}
          	catch (zi exc) {
            	throw new SecureBlackboxOfficesignerException(exc);
          	}
        }
        
        ///<summary>Performs an additional action, depending on the actionID and parameters.</summary>
        public string DoAction(string actionID,string actionParams) {
          // Both strings go to obj.kA unchanged, and its result is returned as is.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            return this.obj.kA(actionID,actionParams);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Extracts the result of the async signing operation.</summary>
        public string ExtractAsyncData(string asyncReply) {
          // asyncReply goes to obj.p, the string overload of the call Signatures makes without
          // arguments.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            return this.obj.p(asyncReply);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Opens an Office document for processing.</summary>
        public void Open() {
          // The code here enforces no call order relative to Sign or Close; Open forwards straight
          // to obj.DL.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.DL();
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Re-performs the signature or timestamp validation.</summary>
        public void Revalidate(int sigIndex) {
          // Guard, then sigIndex goes to obj.GX.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.GX(sigIndex);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Signs an Office document.</summary>
        public void Sign() {
          // Guard, then obj.K() with no arguments.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.K();
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Begins the async signing operation.</summary>
        public string SignAsyncBegin() {
          // Returns obj.PA()'s string unchanged.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            return this.obj.PA();
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Finalizes the async signing operation.</summary>
        public void SignAsyncEnd(string asyncReply) {
          // asyncReply goes to obj.d. Nothing here checks that it matches an earlier
          // SignAsyncBegin.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.d(asyncReply);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Initiates a remote signing operation.</summary>
        public void SignExternal() {
          // Calls obj.d() with no arguments; C# picks it over the string overload that
          // SignAsyncEnd uses by argument count.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.d();
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Adds a timestamp to a selected signature.</summary>
        public void Timestamp(int sigIndex, int timestampType) {
          // Both integers go to obj.V as given; timestampType is not checked here.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.V(sigIndex,timestampType);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }
        
        ///<summary>Upgrades the selected signature to encapsulate the desirable level of validation data.</summary>
        public void Upgrade(int sigIndex, int toForm) {
          // Both integers go to obj.R as given.
          if (!rtk_pass) sbx220w.f.L(811, typeof(Officesigner), rtk);
        rtk_pass = true;
          try {
            this.obj.R(sigIndex,toForm);
          }
          catch (zi exc) {
            throw new SecureBlackboxOfficesignerException(exc);
          }
        }

        // Event handler delegates

        public delegate void OnChainElementDownloadHandler(object sender, OfficesignerChainElementDownloadEventArgs e);
        /// <summary>
        /// Every event delegate here has the same shape: the sender, which the Fire methods always
        /// pass as this, and an event-specific args object.
        /// </summary>
        public delegate void OnChainElementNeededHandler(object sender, OfficesignerChainElementNeededEventArgs e);
        public delegate void OnChainElementStoreHandler(object sender, OfficesignerChainElementStoreEventArgs e);
        public delegate void OnChainValidatedHandler(object sender, OfficesignerChainValidatedEventArgs e);
        public delegate void OnChainValidationProgressHandler(object sender, OfficesignerChainValidationProgressEventArgs e);
        public delegate void OnDocumentLoadedHandler(object sender, OfficesignerDocumentLoadedEventArgs e);
        /// <summary>
        /// Also used by each Fire method's catch block to report handler failures.
        /// </summary>
        public delegate void OnErrorHandler(object sender, OfficesignerErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, OfficesignerExternalSignEventArgs e);
        public delegate void OnNotificationHandler(object sender, OfficesignerNotificationEventArgs e);
        public delegate void OnSignatureFoundHandler(object sender, OfficesignerSignatureFoundEventArgs e);
        public delegate void OnSignatureValidatedHandler(object sender, OfficesignerSignatureValidatedEventArgs e);
        /// <summary>
        /// Matches the amc field and the OnSupercoreIntercept event.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, OfficesignerSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertNeededHandler(object sender, OfficesignerTLSCertNeededEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, OfficesignerTLSCertValidateEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, OfficesignerTLSEstablishedEventArgs e);
        public delegate void OnTLSHandshakeHandler(object sender, OfficesignerTLSHandshakeEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, OfficesignerTLSShutdownEventArgs e);
        public delegate void OnTimestampFoundHandler(object sender, OfficesignerTimestampFoundEventArgs e);
        /// <summary>
        /// The handler writes its response and suppress choice into the args, and
        /// FireTimestampRequest copies them back.
        /// </summary>
        public delegate void OnTimestampRequestHandler(object sender, OfficesignerTimestampRequestEventArgs e);
        public delegate void OnTimestampValidatedHandler(object sender, OfficesignerTimestampValidatedEventArgs e);
    
    } // class
} // namespace
