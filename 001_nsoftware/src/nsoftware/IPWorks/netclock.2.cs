/*
 * Exposes a time-query component that keeps its state in an inner VVn object and forwards every
 * property and action to it, turning each VOw thrown there into an IPWorksNetclockException.
 * Construction sets the initial protocol, timeout and server, then obtains a license through
 * LicenseManager and the NetclockExtraValues provider. Actions first run RTKCheck, which validates
 * the runtime key once per instance. Errors reach handlers through FireError, either inline or
 * marshalled onto the InvokeThrough context. Dispose releases the license and the inner object.
 */
using System;
using System.Text;
using nsoftware.async;
using System.ComponentModel;
using System.Security;
using norviNor;


namespace nsoftware.IPWorks {
	[DefaultEvent("OnError")]
	[LicenseProvider(typeof(NetclockExtraValues))]
	public class Netclock : System.ComponentModel.Component, norviNor.Vlj {
		/// <summary>
		/// Inner object holding all component state. It is created in the constructor with this
		/// component and syncObj, and disposed in MyDispose.
		/// </summary>
		private  norviNor.VVn obj;
		/// <summary>
		/// Lock shared with obj and taken by InvokeEvent while it waits for a posted handler.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Private key passed to LockContext and UnlockContext, so only this class can unlock the
		/// license context it replaced.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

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

		public Netclock() : this(null, null)
		{	}

		public Netclock(string rtk) : this(null, rtk)
		{ }

		public Netclock(System.ComponentModel.IContainer container) : this(container, null)
		{	}

		/// <summary>
		/// Becomes true after the first RTKCheck whose validation call returns, so later checks are
		/// skipped.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Container registration comes first, so the container holds the component even if license
		/// validation then throws.
		/// </summary>
		public Netclock(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);

			// Initial Protocol, Timeout and TimeServer values are written through the same calls
			// their setters use. A VOw raised here is swallowed, and construction continues.
			try {
				syncObj = new object();
				obj = new norviNor.VVn(this, syncObj);
				obj.SD("IPWorks");
				((VOn)(obj)).l("8668");
				obj.k(1);
				obj.TH(60);
					obj.O("pool.ntp.org");
			}
			catch (norviNor.VOw e){}

			// An explicit key is stored and validated at once. Otherwise LicenseManager asks
			// NetclockExtraValues for a license.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Netclock), this);
					} catch (Exception) {
					} finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
			} else {
				// The returned license is kept so that MyDispose can release it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Netclock), this);
			}
		}
		
		[Editor("nsoftware.IPWorks.AboutNetclockTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2022 - www.product.example")]
		[ParenthesizePropertyName(true)]
		public string About {
			// Returns fixed text, and the setter discards any value.
			get { return "IPWorks 2022 [Build 8668]"; }
			set { }}

		private string rtk = null;
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("NetClock")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A cached non-empty key wins. Otherwise XTi.P is asked again, and a failure or null
			// result yields an empty string instead of an exception.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int offset = 0;
					{rtk = norviNor.XTi.P(43, typeof(Netclock), ref offset);}
				} catch (Exception) {}
				return rtk ?? "";
			}
			// Null or empty input leaves the current key untouched. The single value "-" clears
			// it, so the next get derives the key again.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}

				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// The flag is set only after XTi.v returns. A call that throws leaves it false, so the
		/// check runs again on the next action.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				norviNor.XTi.v(43, typeof(Netclock), rtk);
				rtk_pass = true;
			}
		}
		
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// lob is nulled after disposal so a second Dispose does not release it twice; obj is not
		/// nulled.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
		
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			// The finally block runs base disposal even when releasing the license or the inner
			// object throws.
			try { MyDispose(); } finally {
				base.Dispose(disposing);
			}
		}
		public delegate void OnErrorHandler(object sender, NetclockErrorEventArgs e);
		
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				NetclockErrorEventArgs e = new NetclockErrorEventArgs();
				e.Charset           = obj.ue();
				e._ErrorCode        = errorCode;
				e._Description      = description;
				
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					norviNor.VOw cex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.uM(cex);
				}
			}
		}
		
		private void ReportEventError(norviNor.VOw ce) {
			if (OnError != null) {
				NetclockErrorEventArgs e = new NetclockErrorEventArgs();
				e._ErrorCode = ce.P();
				e._Description = ce.h();
				OnError(this, e);
			}
		}

		private System.Threading.SynchronizationContext invoker;
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler to invoker while holding syncObj, then loops calling VOl.g on syncObj
		/// with 10 until the posted delegate sets finished. DynamicInvoke wraps handler exceptions
		/// in a TargetInvocationException, so the inner exception is captured and rethrown here on
		/// the calling thread.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			lock(syncObj)
			{
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate {
					try {
						onEventDelegate.DynamicInvoke(new object[]{ this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);
				while (!finished) {
					norviNor.VOl.g(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads through the VOn view of obj and writes through pT.
			get {
				return ((VOn)(this.obj)).E();
			}
			set {
				this.obj.pT(value);
			}
		}

		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The current status of the component.")]
		[Category("NetClock")]
		[Browsable(true)]
		[ReadOnly(true)]
		public bool Idle {
			// Like every property below, this rethrows a VOw from obj wrapped in
			// IPWorksNetclockException.
			get {
			try {
				return obj.E();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("NetClock")]
		public string LocalHost {
			get {
			try {
				return obj.bx();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
			set {
				try {
					obj.Dn(value);
				}
				catch (norviNor.VOw e) {
					throw(new IPWorksNetclockException(e));
				}
			}
		}
		[Description("This property includes the time returned by the TimeServer converted to local time.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("NetClock")]
		public string LocalTime {
			get {
			try {
				return obj.Q();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("NetClock")]
		[Browsable(true)]
		[DefaultValue(NetclockProtocols.tpSNTP)]
		[Description("This property is the protocol used by the component.")]
		public NetclockProtocols Protocol {
			get {
			try {
				// The stored integer is cast straight to the enum without a range check.
				return (NetclockProtocols)obj.c();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
			set {
				try {
					obj.k((Int32) value);
				}
				catch (norviNor.VOw e) {
					throw(new IPWorksNetclockException(e));
				}
			}
		}
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property includes the time returned by the TimeServer .")]
		[Browsable(false)]
		[Category("NetClock")]
		public string ServerTime {
			get {
			try {
				return obj.b();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("A timeout for the component.")]
		[Category("NetClock")]
		[DefaultValue(60)]
		public int Timeout {
			get {
			try {
				// Reads through the XrO view of obj and writes through TH, the call the
				// constructor uses to set 60.
				return ((XrO)(obj)).t();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
			set {
				try {
					obj.TH(value);
				}
				catch (norviNor.VOw e) {
					throw(new IPWorksNetclockException(e));
				}
			}
		}
		[Browsable(false)]
		[Category("NetClock")]
		[Description("This property includes the User Datagram Protocol (UDP) port where the remote time server is listening.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(123)]
		public int TimePort {
			get {
			try {
				return obj.O();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
			set {
				try {
					obj.E(value);
				}
				catch (norviNor.VOw e) {
					throw(new IPWorksNetclockException(e));
				}
			}
		}
		[DefaultValue("pool.ntp.org")]
		[Browsable(true)]
		[Description("This property includes the time server from which to request the time.")]
		[Category("NetClock")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string TimeServer {
			get {
			try {
				return obj.t();
			}
			catch (norviNor.VOw e) {
				throw (new IPWorksNetclockException(e));
			}
		}
			set {
				try {
					obj.O(value);
				}
				catch (norviNor.VOw e) {
					throw(new IPWorksNetclockException(e));
				}
			}
		}

		/// <summary>
		/// NodeID, BuildInfo, MajorVersion and LicenseInfo are answered here by exact,
		/// case-sensitive match, without RTKCheck. Every other string, including null, goes to
		/// obj.TV after RTKCheck.
		/// </summary>
		public string Config(string configurationString)
		{
			if (configurationString == "NodeID")
				return norviNor.Xec.g();
			else if (configurationString == "BuildInfo")
				return "22.0.8668";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return norviNor.XTi.i(43, typeof(Netclock), rtk, "");
			else {
				// Leading whitespace is trimmed, the prefix is compared ignoring case, and an '='
				// must follow position 0. For example, "  usefipscompliantapi=true" calls XTi.Y
				// first, while "UseFIPSCompliantAPI" alone does not.
				if (configurationString != null && configurationString.TrimStart((char[])null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
					norviNor.XTi.Y(rtk);
				}

				RTKCheck();
				try {
					return obj.TV(configurationString);
				}
				catch (VOw e) {
					throw new IPWorksNetclockException(e);
				}
			}
		}
		/// <summary>
		/// Like the four actions after it, this validates the runtime key first, then rethrows any
		/// VOw from obj as IPWorksNetclockException.
		/// </summary>
		public void DoEvents(){
			RTKCheck();
			try {
				obj.Ug();
			} catch (norviNor.VOw ex) {
				throw (new IPWorksNetclockException(ex));
			}
		}

		public void GetAndSetTime(){
			RTKCheck();
			try {
				obj.U();
			} catch (norviNor.VOw ex) {
				throw (new IPWorksNetclockException(ex));
			}
		}

		public void GetTime(){
			RTKCheck();
			try {
				obj.x();
			} catch (norviNor.VOw ex) {
				throw (new IPWorksNetclockException(ex));
			}
		}

		public void Interrupt(){
			RTKCheck();
			try {
				obj.IL();
			} catch (norviNor.VOw ex) {
				throw (new IPWorksNetclockException(ex));
			}
		}

		public void Reset(){
			RTKCheck();
			try {
				obj.JJ();
			} catch (norviNor.VOw ex) {
				throw (new IPWorksNetclockException(ex));
			}
		}

	}

	/// <summary>
	/// License provider named by the LicenseProvider attribute on Netclock, so
	/// LicenseManager.Validate calls GetLicense.
	/// </summary>
	internal sealed class NetclockExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			norviNor.XTf lic = null;
			// A null context yields no license, which makes LicenseManager.Validate throw a
			// LicenseException.
			if (context == null) return null;
			// At runtime a key saved in the license context is preferred. A SecurityException
			// while reading it counts as no key.
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (SecurityException) {
				}
				if (key != null)
				{
					// The key is encoded with Encoding.Default after a NUL character is appended.
					// The instance's RuntimeLicense is set to the key, so later RTKCheck calls
					// validate it.
					lic = new norviNor.XTf(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((Netclock)instance).RuntimeLicense = key;
				}
				if (lic != null) return lic;
			}
			// Reached at design time or when no key was saved. A key from XTi.P is saved into the
			// context for later runtime use, and an XTf built from null is returned whether or not
			// a key was found.
			if (lic == null)
			{
				{
				string key = null;
				int offset = 0;
				try {
					key = norviNor.XTi.P(43, type, ref offset);
				} catch (Exception) {}
				if (key != null) context.SetSavedLicenseKey(type, key);}
			}
			return new norviNor.XTf(null);
		}
	}
}
