/*
 * Builds a Journalentry control around one ibq42f2 instance held in obj, creates every credit-line
 * and debit-line indexer over that same instance, and seeds starting property values through it.
 * The constructor then picks a licence step by environment. Under Mono it skips licensing. When an
 * init string is given, it uses that string as a key. Otherwise it validates through
 * LicenseManager, unless the current HTTP request comes from the local machine. Dispose releases
 * any License kept from that step and then obj. Render writes an HTML table only when no
 * HttpContext is current.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
    [DefaultEvent("OnWarning")]
    public partial class Journalentry : System.Web.UI.Control, ibq42e7 {
        /// <summary>
        /// Shared by every indexer, property and method, all of which forward to it, so it must be
        /// assigned before any of them is used; it receives this for both constructor arguments.
        /// </summary>
        internal ibq42f2 obj;

        /// <summary>
        /// The three shorter constructors chain into the two-argument one, passing null for
        /// whichever of container and init string is omitted.
        /// </summary>
        public Journalentry() : this(null, null) { }
        public Journalentry(IContainer container) : this(container, null) { }
        public Journalentry(string initstr) : this(null, initstr) { }

        public Journalentry(IContainer container, string initstr) {
            // A non-null init string takes the key-based licence branch below instead of any
            // LicenseManager validation.
            string rtkey = initstr;
            // Registration happens before obj is created, so the container holds this control even
            // if later setup throws.
            if (container != null) container.Add(this);
            try {
                // Each indexer is created after obj is assigned because its constructor stores
                // this exact instance; created earlier, it would store null and fail on first use.
                this.obj = new ibq42f2(this, this);
                    _CreditLineAccountId = new CreditLineAccountIdIndexer(this.obj);
                    _CreditLineAccountName = new CreditLineAccountNameIndexer(this.obj);
                    _CreditLineAmount = new CreditLineAmountIndexer(this.obj);
                    _CreditLineBillableStatus = new CreditLineBillableStatusIndexer(this.obj);
                    _CreditLineClassName = new CreditLineClassNameIndexer(this.obj);
                    _CreditLineClassId = new CreditLineClassIdIndexer(this.obj);
                    _CreditLineEntityName = new CreditLineEntityNameIndexer(this.obj);
                    _CreditLineEntityId = new CreditLineEntityIdIndexer(this.obj);
                    _CreditLineMemo = new CreditLineMemoIndexer(this.obj);
                    _DebitLineAccountId = new DebitLineAccountIdIndexer(this.obj);
                    _DebitLineAccountName = new DebitLineAccountNameIndexer(this.obj);
                    _DebitLineAmount = new DebitLineAmountIndexer(this.obj);
                    _DebitLineBillableStatus = new DebitLineBillableStatusIndexer(this.obj);
                    _DebitLineClassName = new DebitLineClassNameIndexer(this.obj);
                    _DebitLineClassId = new DebitLineClassIdIndexer(this.obj);
                    _DebitLineEntityName = new DebitLineEntityNameIndexer(this.obj);
                    _DebitLineEntityId = new DebitLineEntityIdIndexer(this.obj);
                    _DebitLineMemo = new DebitLineMemoIndexer(this.obj);
                // These five calls use the same obj members as the TransactionDate, RefNumber,
                // QBResponseAggregate, QBConnectionString and QBConnectionMode setters, giving
                // each its starting value; mode starts at 0, matching that property's
                // DefaultValue.
                this.obj.SetTransactionDate(ibq42d.a(""));
                this.obj.SetRefNumber(ibq42d.a(""));
                this.obj.cx(ibq42d.a(""));
                this.obj.aw(ibq42d.a(""));
                this.obj.ar((int)0);
            } catch(ibq42ez ex) {}
            // Type.GetType returns non-null only when the Mono runtime type is present, and in
            // that case no licence step below runs.
            if (System.Type.GetType("Mono.Runtime") != null) {}
            else {   
                if(rtkey != null){
                    ibq42ba.a(73, typeof(Journalentry), rtkey);
                }else {
                    // A request judged local by FromLocalHost skips licence validation entirely.
                    if(!FromLocalHost()){
						// The swapped context is used only inside a web request at runtime;
						// design-time or non-web use takes the plain Validate call further down.
						if(GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode.Equals(LicenseUsageMode.Runtime))
						{
							// CurrentContext is process-wide, so locking on typeof(LicenseManager)
							// serializes the swap across all instances.
							lock (typeof(LicenseManager))
							{
								LicenseContext oldLicenseContext = LicenseManager.CurrentContext;
								try
								{
									// LockContext with licenseManagerLock stops other code
									// replacing the temporary context until Validate has finished.
									LicenseManager.CurrentContext = new ibq42gc();
									LicenseManager.LockContext(licenseManagerLock);
									LicenseManager.Validate(typeof(Journalentry), (object) this);
								}
								catch(Exception){
									// A validation failure is handed to ibq42ba.a with code 73 and
									// a zero passed by reference instead of escaping the
									// constructor.
									int tmp42 = 0;
									ibq42ba.a(73, typeof(Journalentry), ref tmp42);
								}
								finally
								{
									// Unlocking must come before restoring the old context,
									// because LicenseManager refuses to change CurrentContext
									// while it is locked.
									LicenseManager.UnlockContext(licenseManagerLock);
									LicenseManager.CurrentContext = oldLicenseContext;
								}
							}
						}
						else {
							// Only this branch keeps the returned License in lob, so only it
							// leaves something for MyDispose to release.
							lob = LicenseManager.Validate(typeof(Journalentry), (object) this);
						}
					}
                }

        }
        }
        
        private static object GetHttpContextBase() {
            return(System.Web.HttpContext.Current);
        }

        /// <summary>
        /// Hands back HttpContext.Current as object, or null if reading it throws, so callers test
        /// for null instead of catching.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return(GetHttpContextBase());
            }
            catch {
                return(null);
            }
        }

        private static bool FromLocalHostBase() {
            object tmpObj = GetHttpContext();
            if (tmpObj != null) try { 
                   HttpContext ht = (HttpContext) tmpObj;
                   string localIP = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
                   if (ht.Request.UserHostAddress.Equals(localIP)) return(true);
                   if (ht.Request.UserHostAddress.StartsWith("127.0.0.")) return(true);
            }
            catch(Exception ex) {
                   return(false);
            }
            return(false);
        }

        /// <summary>
        /// A second catch, so nothing from FromLocalHostBase reaches the constructor; any failure
        /// counts as not local.
        /// </summary>
        private static bool FromLocalHost() {
            try {
                return(FromLocalHostBase());
            } catch {}
            return(false);
        }

        /// <summary>
        /// Static, so all instances pass the same key to LockContext and UnlockContext, which must
        /// match.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Format slots: {0} is the control itself through ToString, {1} its ID, {2} a product
        /// line.
        /// </summary>
        private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";

        
        private System.ComponentModel.License lob; //License stuff.

        [Editor(typeof(AboutJournalentryTypeEditor), typeof(UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About {
            // Always reads as empty and ignores assignments; it exists to attach
            // AboutJournalentryTypeEditor in the designer.
            get { return ""; }
            set { }
        }
        
        
        /// <summary>
        /// base.Dispose sits in finally so the Control base is disposed even if releasing lob or
        /// obj throws.
        /// </summary>
        public override void Dispose() {
    		try {
    			MyDispose();
			} finally {
    			base.Dispose();
			}
        }

        private void MyDispose() {
            // lob is cleared after disposal so a repeated Dispose does not release it twice,
            // whereas obj.Dispose runs on every call.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
    		obj.Dispose();
        }

        protected override void Render(HtmlTextWriter output) {
            // Output is written only with no current HttpContext; during a live request this
            // override writes nothing.
            if(HttpContext.Current == null)  {
                output.Write(String.Format(aspxRenderTemplate,this,this.ID,"IBiz Integrator for QuickBooks - V4 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
}}}
}
