/*
 * Wraps one internal ibq42e8 instance, held in obj, as an ASP.NET web control that searches
 * records and transactions by filter properties. Each property, method and indexer forwards to
 * obj. Strings pass through ibq42d.a in both directions, enum properties pass as ints, and any
 * ibq42ez raised by obj is rethrown as IBizQBObjsearchException. The constructor builds obj,
 * applies default filters and then runs one license check. A caller sets filters, calls Search or
 * GetNextResults, then reads ResultCount, RemainingResults and the ResultId and ResultAggregate
 * indexers, while obj reports back through the explicit ibq42da methods that raise OnError,
 * OnStatus and OnWarning.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web.UI;
using nsoftware.IBizQB;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
    /// <summary>
    /// LicenseProvider makes LicenseManager.Validate(typeof(Objsearch), ...) in the constructor use
    /// ObjsearchExtraValues as the provider for this type. DefaultEvent makes designers open
    /// OnWarning first.
    /// </summary>
    [LicenseProvider(typeof(ObjsearchExtraValues))]
    [DefaultEvent("OnWarning")]
    public class Objsearch : Control, ibq42de {

        /// <summary>
        /// One token shared by every instance in the process. The same object must be passed to
        /// both LockContext and UnlockContext, because UnlockContext rejects an object other than
        /// the one that locked the context.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// String.Format fills {0} with the control itself, which becomes its type's full name
        /// through object.ToString, {1} with ID and {2} with the banner text. The CSS holds no
        /// braces. A literal brace added to this markup must be doubled, or Format throws
        /// FormatException.
        /// </summary>
        private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" +
                       "              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" +
                       "              <tr><td>{2}</td></tr>\r\n" +
                       "            </table>";
        /// <summary>
        /// Returns HttpContext.Current, which is null outside a request. It is typed as object, and
        /// FromLocalHostBase casts it back.
        /// </summary>
        private static object GetHttpContextBase() {
            object ctx = System.Web.HttpContext.Current;
            return ctx;
        }
        /// <summary>
        /// Any exception while reading the context becomes null, so every caller treats a failure
        /// the same as having no request.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return GetHttpContextBase();
            }
            catch (Exception) {
                return null;
            }
        }
        /// <summary>
        /// Returns true only when there is a request and its client address either equals this
        /// machine's first resolved address or begins with "127.0.0.". With no context, or on any
        /// exception, it returns false.
        /// </summary>
        private static bool FromLocalHostBase() {
            object ctxObj = GetHttpContext();
            if (ctxObj != null) {
                System.Web.HttpContext ctx;
                try {
                    ctx = (System.Web.HttpContext)ctxObj;
                    // Resolves this host's own name and takes the first address only. An empty
                    // address list throws IndexOutOfRangeException, which the catch below turns
                    // into false.
                    string addr = System.Net.Dns.Resolve(
                        System.Net.Dns.GetHostName()).AddressList[0].ToString();
                    // A match means the request came from the server's first resolved address. A
                    // null UserHostAddress throws here and is also caught.
                    if (ctx.Request.UserHostAddress.Equals(addr)) {
                        return true;
                    }
                    if (ctx.Request.UserHostAddress.StartsWith("127.0.0.")) {
                        return true;
                    }
                }
                catch (Exception) {
                }
            }
            // Reached when the context is null, when neither address test matches, or after an
            // exception swallowed above.
            return false;
        }
        /// <summary>
        /// Second catch-all layer, so the license chain in the constructor never sees an exception
        /// from the localhost test.
        /// </summary>
        private static bool FromLocalHost() {
            try {
                return FromLocalHostBase();
            }
            catch {
            }
            return false;
        }

        /// <summary>
        /// The single backing engine. It is created once in the constructor, shared with both
        /// indexers and released in MyDispose, and every property and method on this control reads
        /// or writes through it.
        /// </summary>
        internal ibq42e8 obj;

        /// <summary>
        /// Holds the license returned by LicenseManager.Validate. Only the final else branch of the
        /// constructor sets it. In every other branch it stays null until disposal.
        /// </summary>
        private System.ComponentModel.License lob;

        /// <summary>
        /// Backing field for ResultAggregate. It is filled with an indexer bound to obj during
        /// construction.
        /// </summary>
        private ResultAggregateIndexer _ResultAggregate;

        /// <summary>
        /// Backing field for ResultId, built the same way as the aggregate indexer.
        /// </summary>
        private ResultIdIndexer _ResultId;

        /// <summary>
        /// With no container and no initialization string, this constructor reaches the
        /// LicenseManager or localhost branches rather than the initialization-string branch.
        /// </summary>
        public Objsearch() : this((System.ComponentModel.IContainer)null, null) {}

        /// <summary>
        /// The container receives this control, but a null initialization string still leaves
        /// licensing to the later branches.
        /// </summary>
        public Objsearch(System.ComponentModel.IContainer container) : this(container, null) {}

        /// <summary>
        /// A non-null string, even an empty one, sends licensing through ibq42ba.a instead of
        /// LicenseManager.
        /// </summary>
        public Objsearch(string initstr) : this(null, initstr) {}

        /// <summary>
        /// Order matters: the control registers with the container, then builds obj and the
        /// indexers, applies defaults, and only then runs the license chain, so a license failure
        /// throws after obj already exists.
        /// </summary>
        public Objsearch(System.ComponentModel.IContainer container, string initstr) {
          string initStr = (string)initstr;
          // Registers this control with the container so the container's own disposal reaches it.
          // This happens before obj is created.
          if (container != null) {
            container.Add(this);
          }
          try {
              // The control passes itself for both constructor arguments.
              obj = new ibq42e8(this, this);
              // Both indexers wrap the same obj, so they always read the results held by this
              // control's engine rather than a copy.
              ResultAggregate = new ResultAggregateIndexer(obj);
              ResultId = new ResultIdIndexer(obj);
              // The default filters below are empty strings, zeros and one true value, matching
              // the DefaultValue attributes on the properties. If any setter throws ibq42ez, the
              // rest are skipped. For example, a throw from SetMaxResults leaves every later
              // default unapplied.
              obj.SetAccountName(ibq42d.a(""));
              obj.SetActiveStatus(0);
              obj.SetEntityName(ibq42d.a(""));
              obj.SetIncludeLineItems(true);
              obj.SetIncludeLinkedTxns(false);
              obj.SetItemType(0);
              obj.SetMaxResults(0);
              obj.SetModifiedDateEnd(ibq42d.a(""));
              obj.SetModifiedDateStart(ibq42d.a(""));
              obj.SetNameContains(ibq42d.a(""));
              obj.SetNameEndsWith(ibq42d.a(""));
              obj.SetNameRangeEnd(ibq42d.a(""));
              obj.SetNameRangeStart(ibq42d.a(""));
              obj.SetNameStartsWith(ibq42d.a(""));
              obj.SetPaidStatus(0);
              // These are the same calls that the QBConnectionString and QBConnectionMode setters
              // make, so these two lines give those properties their starting values.
              obj.aw(ibq42d.a(""));
              obj.ar(0);
              obj.SetQueryType(0);
              obj.SetRefNumber(ibq42d.a(""));
              obj.SetRefNumberContains(ibq42d.a(""));
              obj.SetRefNumberEndsWith(ibq42d.a(""));
              obj.SetRefNumberRangeEnd(ibq42d.a(""));
              obj.SetRefNumberRangeStart(ibq42d.a(""));
              obj.SetRefNumberStartsWith(ibq42d.a(""));
              obj.SetSpecialQueryType(ibq42d.a(""));
              obj.SetTotalBalanceMaximum(0);
              obj.SetTotalBalanceMinimum(0);
              obj.SetTransactionDateEnd(ibq42d.a(""));
              obj.SetTransactionDateStart(ibq42d.a(""));
          } catch (ibq42ez) { }
          // Only the first matching branch runs. The order is Mono runtime, then initialization
          // string, then localhost request, then a live request at runtime, and otherwise
          // LicenseManager.
          if (System.Type.GetType("Mono.Runtime") != null) { // No licensing in mono.
          }
          else if (initStr != null) {
            // Hands the initialization string to ibq42ba.a together with this type and 61.
            // LicenseManager is not consulted on this path, and lob stays null.
            ibq42ba.a(61, typeof(Objsearch), initStr);
          }
          else if (FromLocalHost()) { // This is a localhost call, allow trial.
          }
          else if (GetHttpContext() != null && 
                   LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
            // Reached with a live request at runtime. CurrentContext is a process-wide static, so
            // locking on the LicenseManager type object serializes this swap with any other code
            // in the process that locks on it.
            lock(typeof(LicenseManager)) {
              // Saved so the finally block can put back whatever context was active before this
              // constructor ran.
              System.ComponentModel.LicenseContext prevContext = LicenseManager.CurrentContext;
              try {
                // The ibq42gc context must be installed before LockContext, because once the
                // context is locked, setting CurrentContext throws InvalidOperationException.
                LicenseManager.CurrentContext = new ibq42gc();
                // Prevents any other code from replacing CurrentContext while the validation below
                // runs.
                LicenseManager.LockContext(licenseManagerLock);
                // The returned license is discarded, so lob stays null on this path. A failed
                // validation throws LicenseException, which the catch handles.
                LicenseManager.Validate(typeof(Objsearch), this);
              } catch (Exception) {
                // Any exception from the three steps above is passed on to ibq42ba.a along with a
                // zero passed by ref. The variable is not read after the call.
                int clientOrServer = 0;
                ibq42ba.a(61, typeof(Objsearch), ref clientOrServer);
              } finally {
                // Unlocking must come before restoring the context, since assigning CurrentContext
                // while it is still locked would throw.
                LicenseManager.UnlockContext(licenseManagerLock);
                LicenseManager.CurrentContext = prevContext;
              }
            }
          }
          else {
            // Used when there is no request context or when usage is not runtime, such as design
            // time. Validate throws LicenseException when no license is granted, so the
            // constructor fails. Otherwise the license is kept for disposal.
            lob = LicenseManager.Validate(typeof(Objsearch),this);
          }
        }

        /// Internal implementation of Dispose.
        private void MyDispose() {
            // Disposes the license once, and nulling it keeps a second call from disposing it
            // again.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // Releases the engine that every property, method and indexer depends on. Members that
            // touch obj after this depend on how ibq42e8 handles use after disposal.
            obj.Dispose();
        }

        /// <summary>
        /// The finally block runs base.Dispose even when MyDispose throws, and that exception still
        /// propagates afterwards.
        /// </summary>
        public override void Dispose() {
            try {
                MyDispose();
            }
            finally {
                base.Dispose();
            }
        }

        /// <summary>
        /// Writes the banner table only when there is no current request, such as on a designer
        /// surface. During a real request the control renders nothing.
        /// </summary>
        protected override void Render(HtmlTextWriter output) {
            if (System.Web.HttpContext.Current == null) {
                output.Write(string.Format(Objsearch.aspxRenderTemplate, this, ID, "IBiz Integrator for QuickBooks - V4 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
            }
        }

        #region Properties
        /// <summary>
        /// ParenthesizePropertyName shows the property as "(About)" so it sorts to the top of a
        /// property grid. The Editor attribute opens AboutObjsearchTypeEditor for it.
        /// </summary>
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutObjsearchTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About {
            // About stores nothing. The getter always returns an empty string, and the setter
            // ignores its value.
            get {
                string val = "";
                return val;
            }

            set {
            }
        }

        /// <summary>
        ///   An account name to search for in a transaction.
        /// </summary>
        /// <remarks>
        ///   This property returns an account name to search for in a transaction.
    /// </remarks>
        [DescriptionAttribute("An account name to search for in a transaction.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string AccountName {
            get {
                // Pattern for every string property: the getter converts obj's value through
                // ibq42d.a, and the setter converts back with the same method name. Handling of a
                // null value is left to ibq42d.a and obj.
                string val = ibq42d.a(obj.GetAccountName()); 
                return val;
            }

            set {
                try {
                    obj.SetAccountName(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Limits the search to active or inactive records only.
        /// </summary>
        [DescriptionAttribute("Limits the search to active or inactive records only.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public ObjsearchActiveStatus ActiveStatus {
            get {
                // The cast does not check the value. An int with no named ObjsearchActiveStatus
                // member comes back as an unnamed enum value, and the setter passes any int
                // through for obj to accept or reject.
                ObjsearchActiveStatus val = (ObjsearchActiveStatus)obj.GetActiveStatus();
                return val;
            }
            set {
                try {
                    obj.SetActiveStatus((int)value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   An entity name to search for in a transaction.
        /// </summary>
        /// <remarks>
        ///   This property returns an entity name to search for in a transaction.
    /// </remarks>
        [DescriptionAttribute("An entity name to search for in a transaction.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string EntityName {
            get {
                // The default is an empty string, set in the constructor and matched by
                // DefaultValueAttribute, so designers persist this only when it is changed.
                string val = ibq42d.a(obj.GetEntityName()); 
                return val;
            }

            set {
                try {
                    obj.SetEntityName(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Indicates whether to include line items in the response.
        /// </summary>
        [DescriptionAttribute("Indicates whether to include line items in the response.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(true)]
        [BrowsableAttribute(true)]
        public bool IncludeLineItems {
            get {
                // The constructor sets this to true, matching DefaultValueAttribute(true), so
                // designer serialization writes it only when it is false.
                bool val = obj.GetIncludeLineItems();
                return val;
            }
            set {
                try {
                    obj.SetIncludeLineItems(value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Indicates whether to include linked transactions in the response.
        /// </summary>
        [DescriptionAttribute("Indicates whether to include linked transactions in the response.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(false)]
        [BrowsableAttribute(true)]
        public bool IncludeLinkedTxns {
            get {
                // The constructor sets this to false, matching its DefaultValueAttribute, so only
                // a true value is persisted.
                bool val = obj.GetIncludeLinkedTxns();
                return val;
            }
            set {
                try {
                    obj.SetIncludeLinkedTxns(value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   The type of item to search for.
        /// </summary>
        [DescriptionAttribute("The type of item to search for.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public ObjsearchItemTypes ItemType {
            get {
                // Crosses to obj as an int, like the other enum properties. Range checks, if any,
                // happen in obj and surface as IBizQBObjsearchException.
                ObjsearchItemTypes val = (ObjsearchItemTypes)obj.GetItemType();
                return val;
            }
            set {
                try {
                    obj.SetItemType((int)value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   The maximum number of results to be returned from a search.
        /// </summary>
        [DescriptionAttribute("The maximum number of results to be returned from a search.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public int MaxResults {
            get {
                // Passed through unchanged. The constructor's default is 0, and what obj does with
                // 0 or a negative count is decided there.
                int val = obj.GetMaxResults();
                return val;
            }
            set {
                try {
                    obj.SetMaxResults(value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Latest modified date to search for.
        /// </summary>
        /// <remarks>
        ///   This property returns the latest modified date to search for.
    /// </remarks>
        [DescriptionAttribute("Latest modified date to search for.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string ModifiedDateEnd {
            get {
                // The date is kept as text. This layer does not parse it, so a badly formed date
                // can only fail inside obj.
                string val = ibq42d.a(obj.GetModifiedDateEnd()); 
                return val;
            }

            set {
                try {
                    obj.SetModifiedDateEnd(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Earliest modified date to search for.
        /// </summary>
        /// <remarks>
        ///   This property returns the earliest modified date to search for.
    /// </remarks>
        [DescriptionAttribute("Earliest modified date to search for.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string ModifiedDateStart {
            get {
                // Pairs with ModifiedDateEnd as the other bound of the same modified-date filter
                // and follows the same string conversion.
                string val = ibq42d.a(obj.GetModifiedDateStart()); 
                return val;
            }

            set {
                try {
                    obj.SetModifiedDateStart(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   String which names are to contain.
        /// </summary>
        /// <remarks>
        ///   This property returns string which names are to contain.
    /// </remarks>
        [DescriptionAttribute("String which names are to contain.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string NameContains {
            get {
                // Like the other name filters, this defaults to an empty string in the
                // constructor.
                string val = ibq42d.a(obj.GetNameContains()); 
                return val;
            }

            set {
                try {
                    obj.SetNameContains(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   String which names are to end with.
        /// </summary>
        /// <remarks>
        ///   This property returns string which names are to end with.
    /// </remarks>
        [DescriptionAttribute("String which names are to end with.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string NameEndsWith {
            get {
                // Converted through ibq42d.a on both read and write, the same as NameContains.
                string val = ibq42d.a(obj.GetNameEndsWith()); 
                return val;
            }

            set {
                try {
                    obj.SetNameEndsWith(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Ending point of a name range.
        /// </summary>
        /// <remarks>
        ///   This property returns the ending point of a name range.
    /// </remarks>
        [DescriptionAttribute("Ending point of a name range.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string NameRangeEnd {
            get {
                // The end bound of a name range. It is stored independently of NameRangeStart, and
                // no check here keeps start before end.
                string val = ibq42d.a(obj.GetNameRangeEnd()); 
                return val;
            }

            set {
                try {
                    obj.SetNameRangeEnd(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Starting point of a name range.
        /// </summary>
        /// <remarks>
        ///   This property returns the starting point of a name range.
    /// </remarks>
        [DescriptionAttribute("Starting point of a name range.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string NameRangeStart {
            get {
                // The start bound paired with NameRangeEnd. Both default to empty.
                string val = ibq42d.a(obj.GetNameRangeStart()); 
                return val;
            }

            set {
                try {
                    obj.SetNameRangeStart(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   String which names are to start with.
        /// </summary>
        /// <remarks>
        ///   This property returns string which names are to start with.
    /// </remarks>
        [DescriptionAttribute("String which names are to start with.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string NameStartsWith {
            get {
                // The last of the name filters. Its default is also applied during construction.
                string val = ibq42d.a(obj.GetNameStartsWith()); 
                return val;
            }

            set {
                try {
                    obj.SetNameStartsWith(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Limits the search to paid or unpaid transactions only.
        /// </summary>
        [DescriptionAttribute("Limits the search to paid or unpaid transactions only.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public ObjsearchPaidStatus PaidStatus {
            get {
                // Unchecked enum cast, the same as ActiveStatus. The default 0 is applied during
                // construction.
                ObjsearchPaidStatus val = (ObjsearchPaidStatus)obj.GetPaidStatus();
                return val;
            }
            set {
                try {
                    obj.SetPaidStatus((int)value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   An aggregate consisting of various QuickBooks connection properties.
        /// </summary>
        /// <remarks>
        ///   This property returns a connection string to use when connecting to QuickBooks.
    /// </remarks>
        [DescriptionAttribute("An aggregate consisting of various QuickBooks connection properties.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string QBConnectionString {
            get {
                // The getter reads obj.bw while the setter writes obj.aw, so the read and write go
                // through differently named members. The constructor's call to aw supplies the
                // default.
                string val = ibq42d.a(obj.bw()); 
                return val;
            }

            set {
                try {
                    obj.aw(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   The file currently open in QuickBooks.
        /// </summary>
        /// <remarks>
        ///   This property reflects the QuickBooks file currently open.
    /// </remarks>
        [DescriptionAttribute("The file currently open in QuickBooks.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string QBOpenCompanyFile {
            get {
                // Read-only. It is hidden from property grids and never serialized by designers,
                // since its value comes only from obj.
                string val = ibq42d.a(obj.bv()); 
                return val;
            }

        }

        /// <summary>
        ///   The mode of connection to QuickBooks.
        /// </summary>
        [DescriptionAttribute("The mode of connection to QuickBooks.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public ObjsearchQBConnectionModes QBConnectionMode {
            get {
                // Reads obj.b5 and writes obj.ar. The constructor's ar(0) call supplies the
                // default mode.
                ObjsearchQBConnectionModes val = (ObjsearchQBConnectionModes)obj.b5();
                return val;
            }
            set {
                try {
                    obj.ar((int)value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   The Id of the next message to be sent to QuickBooks.
        /// </summary>
        /// <remarks>
        ///   This property can be used to set the Id of the next message to be sent to QuickBooks.
    /// </remarks>
        [DescriptionAttribute("The Id of the next message to be sent to QuickBooks.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string QBRequestId {
            get {
                // Not set in the constructor, so its first value is whatever obj starts with.
                // Writes go through obj.av.
                string val = ibq42d.a(obj.bt()); 
                return val;
            }
            set {
                try {
                    obj.av(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   The version of QBXML used in the outgoing message.
        /// </summary>
        /// <remarks>
        ///   This property specifies the version of QBXML to be used in the outgoing message.
    /// </remarks>
        [DescriptionAttribute("The version of QBXML used in the outgoing message.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("3.0")]
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string QBXMLVersion {
            get {
                // The constructor does not set this. The "3.0" DefaultValueAttribute only tells
                // designers which value to skip when serializing.
                string val = ibq42d.a(obj.bz()); 
                return val;
            }
            set {
                try {
                    obj.cu(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   The type of search to perform.
        /// </summary>
        [DescriptionAttribute("The type of search to perform.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public ObjsearchQueryTypes QueryType {
            get {
                // Enum value passed as an int. The default 0 is set during construction.
                ObjsearchQueryTypes val = (ObjsearchQueryTypes)obj.GetQueryType();
                return val;
            }
            set {
                try {
                    obj.SetQueryType((int)value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Exact RefNumber to search for.
        /// </summary>
        /// <remarks>
        ///   This property returns exact RefNumber to search for.
    /// </remarks>
        [DescriptionAttribute("Exact RefNumber to search for.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string RefNumber {
            get {
                // Exact-match RefNumber filter. The related Contains, EndsWith, StartsWith and
                // range filters below each store a separate value.
                string val = ibq42d.a(obj.GetRefNumber()); 
                return val;
            }

            set {
                try {
                    obj.SetRefNumber(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   String which RefNumbers are to contain.
        /// </summary>
        /// <remarks>
        ///   This property returns string which RefNumbers are to contain.
    /// </remarks>
        [DescriptionAttribute("String which RefNumbers are to contain.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string RefNumberContains {
            get {
                // Defaults to empty and converts through ibq42d.a, like RefNumber.
                string val = ibq42d.a(obj.GetRefNumberContains()); 
                return val;
            }

            set {
                try {
                    obj.SetRefNumberContains(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   String which RefNumbers are to end with.
        /// </summary>
        /// <remarks>
        ///   This property returns string which RefNumbers are to end with.
    /// </remarks>
        [DescriptionAttribute("String which RefNumbers are to end with.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string RefNumberEndsWith {
            get {
                // Follows the same wrap-and-rethrow pattern as the other RefNumber filters.
                string val = ibq42d.a(obj.GetRefNumberEndsWith()); 
                return val;
            }

            set {
                try {
                    obj.SetRefNumberEndsWith(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Ending point of a RefNumber range.
        /// </summary>
        /// <remarks>
        ///   This property returns the ending point of a RefNumber range.
    /// </remarks>
        [DescriptionAttribute("Ending point of a RefNumber range.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string RefNumberRangeEnd {
            get {
                // The end bound of a RefNumber range. No ordering against RefNumberRangeStart is
                // enforced here.
                string val = ibq42d.a(obj.GetRefNumberRangeEnd()); 
                return val;
            }

            set {
                try {
                    obj.SetRefNumberRangeEnd(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Starting point of a RefNumber range.
        /// </summary>
        /// <remarks>
        ///   This property returns the starting point of a RefNumber range.
    /// </remarks>
        [DescriptionAttribute("Starting point of a RefNumber range.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string RefNumberRangeStart {
            get {
                // The start bound paired with RefNumberRangeEnd. Both are emptied by the
                // constructor defaults.
                string val = ibq42d.a(obj.GetRefNumberRangeStart()); 
                return val;
            }

            set {
                try {
                    obj.SetRefNumberRangeStart(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   String which RefNumbers are to start with.
        /// </summary>
        /// <remarks>
        ///   This property returns string which RefNumbers are to start with.
    /// </remarks>
        [DescriptionAttribute("String which RefNumbers are to start with.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string RefNumberStartsWith {
            get {
                // The last RefNumber filter. Its value is also emptied during construction.
                string val = ibq42d.a(obj.GetRefNumberStartsWith()); 
                return val;
            }

            set {
                try {
                    obj.SetRefNumberStartsWith(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Indicates the number of results left in an iterative search.
        /// </summary>
        /// <remarks>
        ///   This property can be used to find out how many results are left to process in an iterative search.
    /// </remarks>
        [DescriptionAttribute("Indicates the number of results left in an iterative search.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int RemainingResults {
            get {
                // Read-only output from obj. Serialization is hidden, so designers never persist
                // it.
                int val = obj.GetRemainingResults();
                return val;
            }
        }

        /// <summary>
        /// Returns the indexer built in the constructor. The public setter can replace it, and
        /// assigning null makes any later ResultAggregate[i] throw NullReferenceException before
        /// obj is reached.
        /// </summary>
        public ResultAggregateIndexer ResultAggregate {
            get {
                return _ResultAggregate;
            }
            set {
                _ResultAggregate = value;
            }
        }

        /// <summary>
        ///   The count of results returned from the server.
        /// </summary>
        /// <remarks>
        ///   This property specifies the number of results returned from the server.
    /// </remarks>
        [DescriptionAttribute("The count of results returned from the server.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ResultCount {
            get {
                // Read-only count taken from obj, with no setter.
                int val = obj.GetResultCount();
                return val;
            }
        }

        /// <summary>
        /// Same arrangement as ResultAggregate: one indexer bound to obj, replaceable through the
        /// setter.
        /// </summary>
        public ResultIdIndexer ResultId {
            get {
                return _ResultId;
            }
            set {
                _ResultId = value;
            }
        }

        /// <summary>
        ///   The special query type; for example ItemService.
        /// </summary>
        /// <remarks>
        ///   This property specifies the special query type; for example ItemService.
    /// </remarks>
        [DescriptionAttribute("The special query type; for example ItemService.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string SpecialQueryType {
            get {
                // Free-form text passed to obj after conversion. Nothing here checks it against a
                // list of types.
                string val = ibq42d.a(obj.GetSpecialQueryType()); 
                return val;
            }

            set {
                try {
                    obj.SetSpecialQueryType(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   A maximum balance which returned records should have.
        /// </summary>
        /// <remarks>
        ///   This property returns a maximum balance which returned records should have.
    /// </remarks>
        [DescriptionAttribute("A maximum balance which returned records should have.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public int TotalBalanceMaximum {
            get {
                // Integer bound passed unchanged, and the default is 0. This layer does not
                // compare it with TotalBalanceMinimum.
                int val = obj.GetTotalBalanceMaximum();
                return val;
            }
            set {
                try {
                    obj.SetTotalBalanceMaximum(value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   A minimum balance which returned records should have.
        /// </summary>
        /// <remarks>
        ///   This property returns a minimum balance which returned records should have.
    /// </remarks>
        [DescriptionAttribute("A minimum balance which returned records should have.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public int TotalBalanceMinimum {
            get {
                // Lower balance bound, also defaulted to 0 during construction.
                int val = obj.GetTotalBalanceMinimum();
                return val;
            }
            set {
                try {
                    obj.SetTotalBalanceMinimum(value);
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Latest transaction date to search for.
        /// </summary>
        /// <remarks>
        ///   This property returns the latest transaction date to search for.
    /// </remarks>
        [DescriptionAttribute("Latest transaction date to search for.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string TransactionDateEnd {
            get {
                // Transaction dates are held as strings, like the modified dates, with any parsing
                // left to obj.
                string val = ibq42d.a(obj.GetTransactionDateEnd()); 
                return val;
            }

            set {
                try {
                    obj.SetTransactionDateEnd(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }

        /// <summary>
        ///   Earliest transaction date to search for.
        /// </summary>
        /// <remarks>
        ///   This property returns the earliest transaction date to search for.
    /// </remarks>
        [DescriptionAttribute("Earliest transaction date to search for.")]
        [CategoryAttribute("ObjSearch")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string TransactionDateStart {
            get {
                // The last property applied by the constructor defaults. It pairs with
                // TransactionDateEnd.
                string val = ibq42d.a(obj.GetTransactionDateStart()); 
                return val;
            }

            set {
                try {
                    obj.SetTransactionDateStart(ibq42d.a(value));
                } catch (ibq42ez e) {
                    throw new IBizQBObjsearchException(e);
                }
            }
        }
        #endregion


        /// <summary>
        /// Converts the configuration string in, calls obj.by, and converts obj's reply back out as
        /// the return value.
        /// </summary>
        public string Config(string configurationString) {
            try {
                return ibq42d.a(obj.by(ibq42d.a(configurationString)));
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }
        /// <summary>
        /// Converts the request id through ibq42d.a, calls obj.at, and returns obj's converted
        /// reply.
        /// </summary>
        public string CheckRequestStatus(string requestId) {
            try {
                return ibq42d.a(obj.at(ibq42d.a(requestId)));
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }
        /// <summary>
        /// Delegates to obj.GetNextResults. A failure comes back as IBizQBObjsearchException.
        /// </summary>
        public void GetNextResults() {
            try {
                obj.GetNextResults();
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }
        /// <summary>
        /// Calls obj.b1, with the same exception wrapping as the other methods.
        /// </summary>
        public void OpenQBConnection() {
            try {
                obj.b1();
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }
        /// <summary>
        /// Calls obj.b2 and wraps failures in the same way.
        /// </summary>
        public void CloseQBConnection() {
            try {
                obj.b2();
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }
        /// <summary>
        /// Forwards to obj.Reset. Which fields it clears is decided inside obj.
        /// </summary>
        public void Reset() {
            try {
                obj.Reset();
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }
        /// <summary>
        /// Runs obj.Search with the filters set so far. ResultCount, RemainingResults and the
        /// indexers then read what obj holds.
        /// </summary>
        public void Search() {
            try {
                obj.Search();
            } catch (ibq42ez e) {
                throw new IBizQBObjsearchException(e);
            }
        }

        #region Event Handling
        /// <summary>
        /// The three events are raised only from the ibq42da callbacks below, never directly by
        /// this class.
        /// </summary>
        [DescriptionAttribute("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, ObjsearchErrorEventArgs e);

        [DescriptionAttribute("Shows the progress of the QuickBooks connection.")]
        public event OnStatusHandler OnStatus;
        public delegate void OnStatusHandler(object sender, ObjsearchStatusEventArgs e);

        [DescriptionAttribute("Fired when a warning occurs.")]
        public event OnWarningHandler OnWarning;
        public delegate void OnWarningHandler(object sender, ObjsearchWarningEventArgs e);

        /// <summary>
        /// Called by obj to report an error. Nothing is built when no OnError handler is attached.
        /// </summary>
        void ibq42da.b(int errorCode, ibq42d description) {
            if (this.OnError != null) {
                ObjsearchErrorEventArgs e = new ObjsearchErrorEventArgs();
                e._ErrorCode = errorCode;
                // The event args receive the converted description through their internal fields.
                e._Description = ibq42d.a(description);
                try {
                    this.OnError(this, e);
                } catch (Exception ex) {
                    // A handler exception is wrapped in ibq42ez and thrown back into obj's calling
                    // code, unless obj.ea() returns true, in which case it is dropped.
                    ibq42ez ie = new ibq42ez(ex);
                    if (!this.obj.ea()) {
                    throw ie;
                    }
                }
            }
        }

        /// <summary>
        /// The single-parameter overload carries status messages. Overloads are chosen by parameter
        /// list, so swapping these signatures would route messages to the wrong event.
        /// </summary>
        void ibq42da.a(ibq42d message) {
            if (this.OnStatus != null) {
                ObjsearchStatusEventArgs e = new ObjsearchStatusEventArgs();
                e._Message = ibq42d.a(message);
                try {
                    this.OnStatus(this, e);
                } catch (Exception ex) {
                    // Same wrap-or-drop rule for handler exceptions as in the error callback.
                    ibq42ez ie = new ibq42ez(ex);
                    if (!this.obj.ea()) {
                    throw ie;
                    }
                }
            }
        }

        /// <summary>
        /// The (int, ibq42d) overload of a raises OnWarning. Errors use b with the same parameter
        /// types.
        /// </summary>
        void ibq42da.a(int code, ibq42d description) {
            if (this.OnWarning != null) {
                ObjsearchWarningEventArgs e = new ObjsearchWarningEventArgs();
                e._Code = code;
                e._Description = ibq42d.a(description);
                try {
                    this.OnWarning(this, e);
                } catch (Exception ex) {
                    // A throwing warning handler follows the same rule: rethrown as ibq42ez unless
                    // obj.ea() returns true.
                    ibq42ez ie = new ibq42ez(ex);
                    if (!this.obj.ea()) {
                    throw ie;
                    }
                }
            }
        }

        #endregion
    
        #region Indexers
    
        /// <summary>
        /// Gives ResultAggregate array syntax by passing each index straight to
        /// obj.GetResultAggregate.
        /// </summary>
        public class ResultAggregateIndexer {
            private ibq42e8 obj;
    
            /// <summary>
            /// Takes object and casts it, so passing anything other than an ibq42e8 throws
            /// InvalidCastException.
            /// </summary>
            internal ResultAggregateIndexer(object obj) {
                this.obj = (ibq42e8)obj;
            }
    
            /// <summary>
            /// Read-only. An index outside what obj holds is handled by obj, and an ibq42ez from it
            /// surfaces as IBizQBObjsearchException.
            /// </summary>
            public string this[int index] {
                get {
                    try {
                        return ibq42d.a(this.obj.GetResultAggregate(index));
                    } catch (ibq42ez e) {
                        throw new IBizQBObjsearchException(e);
                    }
                }
            }
    
        }
    
        #endregion  Indexers
    
        #region Indexers
    
        /// <summary>
        /// Same shape as ResultAggregateIndexer, reading obj.GetResultId instead.
        /// </summary>
        public class ResultIdIndexer {
            private ibq42e8 obj;
    
            /// <summary>
            /// The cast fails with InvalidCastException for any argument that is not an ibq42e8.
            /// </summary>
            internal ResultIdIndexer(object obj) {
                this.obj = (ibq42e8)obj;
            }
    
            /// <summary>
            /// The index is passed unchanged. Results reflect the latest Search or GetNextResults
            /// on the shared obj.
            /// </summary>
            public string this[int index] {
                get {
                    try {
                        return ibq42d.a(this.obj.GetResultId(index));
                    } catch (ibq42ez e) {
                        throw new IBizQBObjsearchException(e);
                    }
                }
            }
    
        }
    
        #endregion  Indexers
    
    }    
}
