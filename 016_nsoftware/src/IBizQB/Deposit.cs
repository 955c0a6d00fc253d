/*
 * Exposes a deposit record as an ASP.NET control that keeps no deposit data of its own: properties
 * and methods forward to one ibq42ej instance held in obj, passing strings through ibq42d.a in
 * both directions, and setters and methods rethrow ibq42ez as IBizQBDepositException. The
 * constructor builds obj, hands that same obj to one nested indexer per deposit-line field, seeds
 * the header fields with empty values, then runs a license check. Which check runs depends on the
 * runtime, on whether an init string was given, and on whether the current HTTP request comes from
 * the local host. Three explicit ibq42da callbacks raise OnError, OnStatus and OnWarning. Dispose
 * releases the license, then obj, then the base control.
 */
namespace nsoftware.IBizQB {
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Net;
	using System.Web;
	using System.Web.UI;
	using System.Security;
	using System.Runtime.CompilerServices;
	using nsoftware.core;
	using nsoftware.core.j2cs;

	/// <summary>
	/// LicenseProvider names DepositExtraValues as the provider that LicenseManager.Validate uses
	/// for this type. DefaultEvent makes OnWarning the event a designer opens by default.
	/// </summary>
	[ DefaultEvent("OnWarning") ]
	[ LicenseProvider(typeof(DepositExtraValues)) ]
	public class Deposit : System.Web.UI.Control, ibq42bw {
		/// <summary>
		/// Created once in the constructor and passed to every nested indexer, so all indexers and
		/// properties read and write the same underlying state.
		/// </summary>
		internal ibq42ej obj;
		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext. Unlocking has to use the
		/// same object that locked, and being static means every Deposit instance shares that one
		/// key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Set only by the non-HTTP validation branch and stays null on every other path. MyDispose
		/// releases it.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Used only by Render. {0} receives the control itself, formatted through its ToString,
		/// {1} receives its ID, and {2} receives the banner HTML.
		/// </summary>
		private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";

		/// <summary>
		/// Reading HttpContext.Current sits in its own method so that GetHttpContext can catch any
		/// exception it raises.
		/// </summary>
		private static object GetHttpContextBase() {
			object ctx = HttpContext.Current;
			return ctx;
		}

		/// <summary>
		/// Any exception becomes null, so callers treat an unavailable context the same as no
		/// context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static bool FromLocalHostBase() {
			object ctx = GetHttpContext();
			if (ctx != null) {
				try {
					HttpContext hc = (HttpContext) ctx;
					// Only AddressList[0] is compared, so a client using any other address of a
					// host with several addresses does not match here.
					string localHostAddress = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
					if (hc.Request.UserHostAddress.Equals(localHostAddress)) {
						return true;
					}
					if (hc.Request.UserHostAddress.StartsWith("127.0.0.")) {
						return true;
					}
				}
				catch (Exception) {
					/* proceed as if the context is not available */
				}
			}

			return false;
		}

		/// <summary>
		/// A second catch, so that any exception escaping FromLocalHostBase also yields false
		/// instead of failing the constructor.
		/// </summary>
		private static bool FromLocalHost() {
			try {
				return FromLocalHostBase();
			}
			catch {
				return false;
			}
		}

		// Constructors /////////////////////////////////////////////////////////
		public Deposit() : this(null, null) {
		}

		/// <summary>
		/// Passing a container adds this component to it, so disposing the container also disposes
		/// this control.
		/// </summary>
		public Deposit(System.ComponentModel.IContainer container) : this(container, null) {
		}

		/// <summary>
		/// A non-null initstr sends licensing down the ibq42ba.a path and skips LicenseManager
		/// entirely.
		/// </summary>
		public Deposit(String initstr) : this(null, initstr) {
		}
		/// <summary>
		/// The order is: join the container, build obj and the indexers, then license. The indexers
		/// and property defaults exist before validation runs.
		/// </summary>
		public Deposit(System.ComponentModel.IContainer container, String initstr) {
			String iq = initstr;
			if (container != null) {
				container.Add(this);
			}
			try {
				// This control is passed as both constructor arguments.
				obj = new ibq42ej(this, this);

				// Each indexer captures the current obj reference when it is built, so it keeps
				// pointing at the object it received even if obj were later replaced.
				DepositLineAccountId = new DepositLineAccountIdIndexer(obj);
				DepositLineAccountName = new DepositLineAccountNameIndexer(obj);
				DepositLineAmount = new DepositLineAmountIndexer(obj);
				DepositLineCheckNumber = new DepositLineCheckNumberIndexer(obj);
				DepositLineClassId = new DepositLineClassIdIndexer(obj);
				DepositLineClassName = new DepositLineClassNameIndexer(obj);
				DepositLineEntityId = new DepositLineEntityIdIndexer(obj);
				DepositLineEntityName = new DepositLineEntityNameIndexer(obj);
				DepositLineId = new DepositLineIdIndexer(obj);
				DepositLineMemo = new DepositLineMemoIndexer(obj);
				DepositLinePaymentId = new DepositLinePaymentIdIndexer(obj);
				DepositLinePaymentMethodId = new DepositLinePaymentMethodIdIndexer(obj);
				DepositLinePaymentMethodName = new DepositLinePaymentMethodNameIndexer(obj);
				// Seeds the header fields through the same setters the public properties use. The
				// "" and 0 values match those properties' DefaultValue attributes.
				obj.SetCashBackAccountId(ibq42d.a(""));
				obj.SetCashBackAccountName(ibq42d.a(""));
				obj.SetCashBackAmount(0);
				obj.SetCashBackMemo(ibq42d.a(""));
				obj.SetDepositToAccountId(ibq42d.a(""));
				obj.SetDepositToAccountName(ibq42d.a(""));
				obj.SetMemo(ibq42d.a(""));
				// cx, aw and ar are the members that the QBResponseAggregate, QBConnectionString
				// and QBConnectionMode setters call, so these three lines give those properties
				// their empty or zero starting values.
				obj.cx(ibq42d.a(""));
				obj.aw(ibq42d.a(""));
				obj.ar(0);
				obj.SetTransactionDate(ibq42d.a(""));
			}
			catch (ibq42ez) {
			}
			// On the Mono runtime, no license step runs at all.
			if (Type.GetType ("Mono.Runtime") != null) { /*do nothing since we're using Mono */
			}
			else if (iq != null) {
				// The init string goes to ibq42ba.a together with 90 and this type.
				ibq42ba.a(90, typeof(Deposit), iq);
			}
			else if (! FromLocalHost()) {
				// Requests from the local host skip validation. Inside an HTTP request at runtime
				// usage, validation runs under a temporarily swapped license context. In every
				// other case, plain Validate runs and its license is kept in lob.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode ==
					LicenseUsageMode.Runtime) {
					// CurrentContext is process-wide, so locking on the LicenseManager type stops
					// two instances built at the same time from interleaving their swaps.
					lock (typeof(System.ComponentModel.LicenseManager)) {
						// Saved so the finally block can put the caller's context back.
						LicenseContext prevCtx = LicenseManager.CurrentContext;
						try {
							// The context is locked right after it is set, so no other code can
							// replace it while Validate runs.
							LicenseManager.CurrentContext = new ibq42gc();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(Deposit), this);
						}
						catch (Exception) {
							// A failed validation is not rethrown here. ibq42ba.a receives 90,
							// this type and a zero by reference instead. The license object from
							// this branch is never stored, so lob stays null.
							int x = 0;
							ibq42ba.a(90, typeof(Deposit), ref x);
						}
						finally {
							// Unlocking comes before restoring because LicenseManager rejects
							// changes to CurrentContext while the context is locked.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = prevCtx;
						}
					}
				}
				else {
					// LicenseManager.Validate throws LicenseException when no valid license is
					// found, and that exception leaves the constructor.
					lob = LicenseManager.Validate(typeof(Deposit), this);
				}
			}
		}

		// Methods //////////////////////////////////////////////////////////////
		private void MyDispose() {
			// lob is cleared after disposal, so a second Dispose does not release the license
			// again.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			obj.Dispose();
		}

		/// <summary>
		/// base.Dispose sits in finally, so the control is still disposed even when releasing lob
		/// or obj throws.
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
		/// Writes the banner only when no HTTP request is current. During a live request, the
		/// control renders nothing.
		/// </summary>
		override protected void Render(HtmlTextWriter output) {
			if (HttpContext.Current == null) {
				output.Write(String.Format(aspxRenderTemplate, this, ID, "IBiz Integrator for QuickBooks - V4 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}

		public delegate void OnErrorHandler(object sender, DepositErrorEventArgs e);
		public delegate void OnStatusHandler(object sender, DepositStatusEventArgs e);
		public delegate void OnWarningHandler(object sender, DepositWarningEventArgs e);

		/// <summary>
		/// Always returns an empty string and ignores assignments. Through the Editor attribute, it
		/// hosts AboutDepositTypeEditor in a property grid. ParenthesizePropertyName shows its name
		/// in parentheses.
		/// </summary>
		[ ParenthesizePropertyName(true) ]
		[ Editor(typeof(AboutDepositTypeEditor),typeof(UITypeEditor)) ]
		public string About {
			get { 
				string ret = "";
				return ret;
			}
			set { /* do nothing */
			}
		}

		/// <summary>
		/// Null while nothing is subscribed, and the error callback raises nothing in that case.
		/// </summary>
		private OnErrorHandler errorHandler;
		[ Description("Information about errors during data delivery.") ]
		public event OnErrorHandler OnError {
			// Synchronized accessors lock on the instance, so adding and removing handlers on one
			// Deposit from several threads cannot lose a subscription.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				errorHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				errorHandler -= value;
			}
		}

		private OnStatusHandler statusHandler;
		[ Description("Shows the progress of the QuickBooks connection.") ]
		public event OnStatusHandler OnStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				statusHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				statusHandler -= value;
			}
		}

		private OnWarningHandler warningHandler;
		[ Description("Fired when a warning occurs.") ]
		public event OnWarningHandler OnWarning {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				warningHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				warningHandler -= value;
			}
		}

		/// <summary>
		/// As an explicit ibq42da member, this is reachable only through that interface, not
		/// through a Deposit reference. It copies the code, passes the description through
		/// ibq42d.a, and calls the handlers. If a handler throws, the exception is wrapped in
		/// ibq42ez and rethrown unless obj.ea() returns true, in which case it is dropped.
		/// </summary>
		void ibq42da.b(int errorCode, ibq42d description) {
			if (errorHandler != null) {
				DepositErrorEventArgs e = new DepositErrorEventArgs();
				e._ErrorCode = errorCode;
				e._Description = ibq42d.a(description);
				try {
					errorHandler(this, e);
				}
				catch (Exception err) {ibq42ez ie = new ibq42ez(err);
					if (!obj.ea()) {
						throw ie;
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as the error callback, but the event arguments carry only the message.
		/// </summary>
		void ibq42da.a(ibq42d message) {
			if (statusHandler != null) {
				DepositStatusEventArgs e = new DepositStatusEventArgs();
				e._Message = ibq42d.a(message);
				try {
					statusHandler(this, e);
				}
				catch (Exception err) {ibq42ez ie = new ibq42ez(err);
					if (!obj.ea()) {
						throw ie;
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as the error callback, raising OnWarning with a code and a description.
		/// </summary>
		void ibq42da.a(int code, ibq42d description) {
			if (warningHandler != null) {
				DepositWarningEventArgs e = new DepositWarningEventArgs();
				e._Code = code;
				e._Description = ibq42d.a(description);
				try {
					warningHandler(this, e);
				}
				catch (Exception err) {ibq42ez ie = new ibq42ez(err);
					if (!obj.ea()) {
						throw ie;
					}
				}
			}
		}

		/// <summary>
		/// A failed set reaches callers as IBizQBDepositException wrapping the original ibq42ez.
		/// The Category, DefaultValue, Browsable and Description attributes only shape how a
		/// designer shows the property.
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Reference to the bank or credit card company.") ]
		public string CashBackAccountId {
			get { 
				string ret = ibq42d.a(obj.GetCashBackAccountId());
				return ret;
			}
			set {
				try {
					obj.SetCashBackAccountId(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Reference to the bank or credit card company.") ]
		public string CashBackAccountName {
			get { 
				string ret = ibq42d.a(obj.GetCashBackAccountName());
				return ret;
			}
			set {
				try {
					obj.SetCashBackAccountName(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// The int goes to obj unchanged, with no string conversion. 0 is both the DefaultValue and
		/// the constructor's seed.
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue(0) ]
		[ Browsable(true) ]
		[ Description("Cash Back Amount") ]
		public int CashBackAmount {
			get { 
				int ret = obj.GetCashBackAmount();
				return ret;
			}
			set {
				try {
					obj.SetCashBackAmount(value);
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// Read-only. The Hidden attribute keeps a designer from writing out a value it could never
		/// assign back.
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Id of the cash back transaction.") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public string CashBackId {
			get { 
				string ret = ibq42d.a(obj.GetCashBackId());
				return ret;
			}
		}

		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Additional info for the cash back transaction.") ]
		public string CashBackMemo {
			get { 
				string ret = ibq42d.a(obj.GetCashBackMemo());
				return ret;
			}
			set {
				try {
					obj.SetCashBackMemo(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// Holds the indexer the constructor built. The public setter lets callers swap in another
		/// DepositLineAccountIdIndexer, and later index access then goes to whichever object that
		/// indexer was built with.
		/// </summary>
		private DepositLineAccountIdIndexer _DepositLineAccountId;
		public DepositLineAccountIdIndexer DepositLineAccountId {
			get {
				return _DepositLineAccountId;
			}
			set {
				_DepositLineAccountId = value;
			}
		}

		/// <summary>
		/// A thin view over obj with no storage of its own. The index is passed through unchanged,
		/// so which indexes are valid is decided by obj, and errors come back as
		/// IBizQBDepositException for both reads and writes.
		/// </summary>
		public class  DepositLineAccountIdIndexer {
			private ibq42ej obj;

			/// <summary>
			/// The argument is typed object and cast, so anything other than an ibq42ej fails here
			/// with InvalidCastException.
			/// </summary>
			internal DepositLineAccountIdIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			/// <summary>
			/// For example, DepositLineAccountId[2] = "x" calls obj.SetDepositLineAccountId(2, …)
			/// with the value passed through ibq42d.a.
			/// </summary>
			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineAccountId(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineAccountId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineAccountIdIndexer

		private DepositLineAccountNameIndexer _DepositLineAccountName;
		public DepositLineAccountNameIndexer DepositLineAccountName {
			get {
				return _DepositLineAccountName;
			}
			set {
				_DepositLineAccountName = value;
			}
		}

		public class  DepositLineAccountNameIndexer {
			private ibq42ej obj;

			internal DepositLineAccountNameIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineAccountName(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineAccountName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineAccountNameIndexer

		private DepositLineAmountIndexer _DepositLineAmount;
		public DepositLineAmountIndexer DepositLineAmount {
			get {
				return _DepositLineAmount;
			}
			set {
				_DepositLineAmount = value;
			}
		}

		public class  DepositLineAmountIndexer {
			private ibq42ej obj;

			internal DepositLineAmountIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			/// <summary>
			/// Unlike the string indexers, amounts go to and from obj as plain ints, with no
			/// ibq42d.a step.
			/// </summary>
			public int this[int index] {
				get {
					try {
						return obj.GetDepositLineAmount(index);
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineAmount(index, value);
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineAmountIndexer

		private DepositLineCheckNumberIndexer _DepositLineCheckNumber;
		public DepositLineCheckNumberIndexer DepositLineCheckNumber {
			get {
				return _DepositLineCheckNumber;
			}
			set {
				_DepositLineCheckNumber = value;
			}
		}

		public class  DepositLineCheckNumberIndexer {
			private ibq42ej obj;

			internal DepositLineCheckNumberIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineCheckNumber(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineCheckNumber(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineCheckNumberIndexer

		private DepositLineClassIdIndexer _DepositLineClassId;
		public DepositLineClassIdIndexer DepositLineClassId {
			get {
				return _DepositLineClassId;
			}
			set {
				_DepositLineClassId = value;
			}
		}

		public class  DepositLineClassIdIndexer {
			private ibq42ej obj;

			internal DepositLineClassIdIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineClassId(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineClassId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineClassIdIndexer

		private DepositLineClassNameIndexer _DepositLineClassName;
		public DepositLineClassNameIndexer DepositLineClassName {
			get {
				return _DepositLineClassName;
			}
			set {
				_DepositLineClassName = value;
			}
		}

		public class  DepositLineClassNameIndexer {
			private ibq42ej obj;

			internal DepositLineClassNameIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineClassName(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineClassName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineClassNameIndexer

		/// <summary>
		/// Hidden from the property grid and from designer serialization. Any link between this
		/// count and the indexes the line indexers accept is enforced inside obj, not here.
		/// </summary>
		[ Category("Deposit") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		[ DefaultValue(0) ]
		[ Browsable(false) ]
		[ Description("Deposit line property: number of deposit lines.") ]
		public int DepositLineCount {
			get { 
				int ret = obj.GetDepositLineCount();
				return ret;
			}
			set {
				try {
					obj.SetDepositLineCount(value);
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		private DepositLineEntityIdIndexer _DepositLineEntityId;
		public DepositLineEntityIdIndexer DepositLineEntityId {
			get {
				return _DepositLineEntityId;
			}
			set {
				_DepositLineEntityId = value;
			}
		}

		public class  DepositLineEntityIdIndexer {
			private ibq42ej obj;

			internal DepositLineEntityIdIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineEntityId(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineEntityId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineEntityIdIndexer

		private DepositLineEntityNameIndexer _DepositLineEntityName;
		public DepositLineEntityNameIndexer DepositLineEntityName {
			get {
				return _DepositLineEntityName;
			}
			set {
				_DepositLineEntityName = value;
			}
		}

		public class  DepositLineEntityNameIndexer {
			private ibq42ej obj;

			internal DepositLineEntityNameIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineEntityName(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineEntityName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineEntityNameIndexer

		private DepositLineIdIndexer _DepositLineId;
		public DepositLineIdIndexer DepositLineId {
			get {
				return _DepositLineId;
			}
			set {
				_DepositLineId = value;
			}
		}

		/// <summary>
		/// Has no set accessor, so assigning to DepositLineId[i] does not compile. The line id can
		/// only be read back.
		/// </summary>
		public class  DepositLineIdIndexer {
			private ibq42ej obj;

			internal DepositLineIdIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineId(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineIdIndexer

		private DepositLineMemoIndexer _DepositLineMemo;
		public DepositLineMemoIndexer DepositLineMemo {
			get {
				return _DepositLineMemo;
			}
			set {
				_DepositLineMemo = value;
			}
		}

		public class  DepositLineMemoIndexer {
			private ibq42ej obj;

			internal DepositLineMemoIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLineMemo(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLineMemo(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLineMemoIndexer

		private DepositLinePaymentIdIndexer _DepositLinePaymentId;
		public DepositLinePaymentIdIndexer DepositLinePaymentId {
			get {
				return _DepositLinePaymentId;
			}
			set {
				_DepositLinePaymentId = value;
			}
		}

		public class  DepositLinePaymentIdIndexer {
			private ibq42ej obj;

			internal DepositLinePaymentIdIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLinePaymentId(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLinePaymentId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLinePaymentIdIndexer

		private DepositLinePaymentMethodIdIndexer _DepositLinePaymentMethodId;
		public DepositLinePaymentMethodIdIndexer DepositLinePaymentMethodId {
			get {
				return _DepositLinePaymentMethodId;
			}
			set {
				_DepositLinePaymentMethodId = value;
			}
		}

		public class  DepositLinePaymentMethodIdIndexer {
			private ibq42ej obj;

			internal DepositLinePaymentMethodIdIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLinePaymentMethodId(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLinePaymentMethodId(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLinePaymentMethodIdIndexer

		private DepositLinePaymentMethodNameIndexer _DepositLinePaymentMethodName;
		public DepositLinePaymentMethodNameIndexer DepositLinePaymentMethodName {
			get {
				return _DepositLinePaymentMethodName;
			}
			set {
				_DepositLinePaymentMethodName = value;
			}
		}

		public class  DepositLinePaymentMethodNameIndexer {
			private ibq42ej obj;

			internal DepositLinePaymentMethodNameIndexer(object obj) {
				this.obj = (ibq42ej) obj;
			}

			public string this[int index] {
				get {
					try {
						return ibq42d.a(obj.GetDepositLinePaymentMethodName(index));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
				set {
					try {
						obj.SetDepositLinePaymentMethodName(index, ibq42d.a(value));
					}
					catch (ibq42ez e) {throw new IBizQBDepositException(e);
					}
				}
			}
		} // Deposit.DepositLinePaymentMethodNameIndexer

		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Account to deposit funds to.") ]
		public string DepositToAccountId {
			get { 
				string ret = ibq42d.a(obj.GetDepositToAccountId());
				return ret;
			}
			set {
				try {
					obj.SetDepositToAccountId(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Account to deposit funds to.") ]
		public string DepositToAccountName {
			get { 
				string ret = ibq42d.a(obj.GetDepositToAccountName());
				return ret;
			}
			set {
				try {
					obj.SetDepositToAccountName(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Memo to appear on internal reports only.") ]
		public string Memo {
			get { 
				string ret = ibq42d.a(obj.GetMemo());
				return ret;
			}
			set {
				try {
					obj.SetMemo(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// Read-only, with no matching setter. The text returned comes entirely from obj.bh.
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Request aggregate for an Add.") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public string QBAddRequestAggregate {
			get { 
				string ret = ibq42d.a(obj.bh());
				return ret;
			}
		}

		/// <summary>
		/// Reads through obj.bm but writes through obj.cx. The constructor's cx("") call gives it
		/// its empty starting value.
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("The last XML response aggregate received from QuickBooks.") ]
		public string QBResponseAggregate {
			get { 
				string ret = ibq42d.a(obj.bm());
				return ret;
			}
			set {
				try {
					obj.cx(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// Reads through obj.bw but writes through obj.aw. The constructor seeds it through aw("").
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("An aggregate consisting of various QuickBooks connection properties.") ]
		public string QBConnectionString {
			get { 
				string ret = ibq42d.a(obj.bw());
				return ret;
			}
			set {
				try {
					obj.aw(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		[ Category("Deposit") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		[ DefaultValue("") ]
		[ Browsable(false) ]
		[ Description("The file currently open in QuickBooks.") ]
		public string QBOpenCompanyFile {
			get { 
				string ret = ibq42d.a(obj.bv());
				return ret;
			}
		}

		/// <summary>
		/// The int from obj.b5 is cast to the enum without any check, so a value with no named
		/// member still comes back as that number. The setter passes the enum's underlying int.
		/// </summary>
		[ Category("Deposit") ]
		[ DefaultValue(0) ]
		[ Browsable(true) ]
		[ Description("The mode of connection to QuickBooks.") ]
		public DepositQBConnectionModes QBConnectionMode {
			get { 
				DepositQBConnectionModes ret = (DepositQBConnectionModes) obj.b5();
				return ret;
			}
			set {
				try {
					obj.ar((int)value);
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// Written through obj.av. Unlike the connection properties, the constructor gives it no
		/// starting value.
		/// </summary>
		[ Category("Deposit") ]
		[ Browsable(false) ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		[ DefaultValue("") ]
		[ Description("The Id of the next message to be sent to QuickBooks.") ]
		public string QBRequestId {
			get { 
				string ret = ibq42d.a(obj.bt());
				return ret;
			}
			set {
				try {
					obj.av(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		/// <summary>
		/// The DefaultValue of "3.0" only guides a designer. The constructor never sets this
		/// property, so its actual starting value comes from obj.
		/// </summary>
		[ Category("Deposit") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		[ DefaultValue("3.0") ]
		[ Browsable(false) ]
		[ Description("The version of QBXML used in the outgoing message.") ]
		public string QBXMLVersion {
			get { 
				string ret = ibq42d.a(obj.bz());
				return ret;
			}
			set {
				try {
					obj.cu(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		[ Category("Deposit") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		[ DefaultValue("") ]
		[ Browsable(false) ]
		[ Description("An alphanumerical identifier generated by the server.") ]
		public string RefId {
			get { 
				string ret = ibq42d.a(obj.GetRefId());
				return ret;
			}
		}

		/// <summary>
		/// Read-only int with no setter. Any total must come from obj.
		/// </summary>
		[ Category("Deposit") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		[ DefaultValue(0) ]
		[ Browsable(true) ]
		[ Description("The total of the deposit.") ]
		public int TotalDeposit {
			get { 
				int ret = obj.GetTotalDeposit();
				return ret;
			}
		}

		[ Category("Deposit") ]
		[ DefaultValue("") ]
		[ Browsable(true) ]
		[ Description("Date of transaction.") ]
		public string TransactionDate {
			get { 
				string ret = ibq42d.a(obj.GetTransactionDate());
				return ret;
			}
			set {
				try {
					obj.SetTransactionDate(ibq42d.a(value));
				}
				catch (ibq42ez e) {throw new IBizQBDepositException(e);
				}
			}
		}

		// Methods //////////////////////////////////////////////////////////////
		// config ///////////////////////////////////////////////////////////////
		public string Config(string configurationString) {
			// The configuration string goes in through ibq42d.a and the result comes back the same
			// way. A failure is rethrown as IBizQBDepositException.
			try {
				return ibq42d.a(obj.by(ibq42d.a(configurationString)));
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Deposit keeps no state for this call. The whole effect belongs to obj.dn, and only the
		/// exception type changes on the way out.
		/// </summary>
		public void Add() {
			try {
				obj.dn();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Like Add, this holds nothing locally, and any ibq42ez from obj.bn is rethrown wrapped.
		/// </summary>
		public void Delete() {
			try {
				obj.bn();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// The id is passed to obj.cv through ibq42d.a. A failure comes back as
		/// IBizQBDepositException.
		/// </summary>
		public void Get(string id) {
			try {
				obj.cv(ibq42d.a(id));
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// The constructor never calls this, so a new instance starts from the seeded values rather
		/// than from whatever obj.a produces.
		/// </summary>
		public void Reset() {
			try {
				obj.a();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Opening and closing forward to two separate members, b1 and b2. Any rule about the order
		/// of calls is kept inside obj.
		/// </summary>
		public void OpenQBConnection() {
			try {
				obj.b1();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		public void CloseQBConnection() {
			try {
				obj.b2();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// The XML text is passed through ibq42d.a before obj.an receives it.
		/// </summary>
		public void AXMImport(string XMLData) {
			try {
				obj.an(ibq42d.a(XMLData));
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Returns the text from obj.a3 after passing it through ibq42d.a.
		/// </summary>
		public string AXMExport() {
			try {
				return ibq42d.a(obj.a3());
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Takes no arguments and returns nothing, so any result stays inside obj.
		/// </summary>
		public void WebExport() {
			try {
				obj.bk();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// The request id goes in and the status string comes out, both through ibq42d.a.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			try {
				return ibq42d.a(obj.at(ibq42d.a(requestId)));
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// The field name is passed through ibq42d.a, and the value from obj.ao is returned the
		/// same way.
		/// </summary>
		public string GetCustomField(string fieldName) {
			try {
				return ibq42d.a(obj.ao(ibq42d.a(fieldName)));
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Name and value reach obj.b in that order, each passed through ibq42d.a.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			try {
				obj.b(ibq42d.a(fieldName), ibq42d.a(fieldValue));
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

		/// <summary>
		/// Like the other methods, this forwards to obj, here to obj.az, and turns ibq42ez into
		/// IBizQBDepositException.
		/// </summary>
		public void Cancel() {
			try {
				obj.az();
			}
			catch (ibq42ez e) {throw new IBizQBDepositException(e);
			}
		}

	} // Deposit
} // nsoftware.IBizQB
