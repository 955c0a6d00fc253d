using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace nsoftware.ZenviRio {
	/**
	 * The Cccredit class is used to identify a credit card company and report credits from 
	purchases.
	 * @ingroup cccredit
	*/
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(CccreditExtraValues))]

	public class Cccredit : Component, App.Transactions.IComponentCore2, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
		private App.Transactions.CreditCardCreditTransaction obj;
		/// <summary>
		/// This object is shared with obj. It is also the lock held while an event is marshalled
		/// through InvokeThrough.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// This is the runtime key, set by the constructor or RuntimeLicense, or generated on the
		/// first read of RuntimeLicense.
		/// </summary>
		private string rtk;
		/// <summary>
		/// lob holds the licence returned by LicenseManager.Validate. It stays null on every other
		/// licensing path.
		/// </summary>
		private License lob;
		
		static private object GetHttpContextBase()
		{
			return null;
		}

		static private object GetHttpContext()
		{
		      try
		      {
		              return httpCtx == null ? GetHttpContextBase() : httpCtx;
		      }
		      catch(Exception)
		      {
		              return null;
		      }
		}

		/// <summary>
		/// LockContext and UnlockContext must be given the same key object. The key is static, so
		/// all instances share one key.
		/// </summary>
		static private readonly object licenseManagerLock = new object();

		// constructors

		/**
		 * Default constructor.
		*/
		public Cccredit() : this(null, null) {}

		/**
		 * Constructor with a runtime license key.
		*/
		public Cccredit(string rtk) : this(null, rtk)
		{
		}

		/**
		 * Constructor with IContainer (for Windows Forms designer support).
		*/
		public Cccredit(IContainer container) : this(container, null) {}

		// additional members
		private bool rtk_pass=false;
		/**
		 * Constructor with an IContainer and a runtime license key.
		*/
		public Cccredit(IContainer container, string rtk) 
		{
			// for native Windows Forms designer support
			if (container != null) {
				// Adding the component to the container means the container disposes it along with
				// everything else it holds.
				container.Add(this);
			}
			// Every text field starts as an empty string and the request mode starts at 0. A
			// NativeException from these defaults is swallowed so that the licence check below
			// still runs.
			try {
				syncObj = new object();
				obj = new App.Transactions.CreditCardCreditTransaction(this, syncObj);
				obj.SetAccountId("");
				obj.SetAccountName("");
				obj.SetMemo("");
				obj.SetPayeeId("");
				obj.SetPayeeName("");
				obj.SetConnectionString("");
				obj.SetRequestMode(0);
				obj.SetRefNumber("");
				obj.SetTxnDate("");
			}
			catch(App.Transactions.NativeException ) {}
			// Once rtk_pass is true, no method on this instance checks the licence again.
			if(App.Transactions.ISessionCommands.IsLicensed())
			{
				rtk_pass=true;
			}
			else
			{
				if(rtk!=null)
				{
					this.rtk=rtk;
					// rtk_pass is set only after this call returns. If the call throws, the
					// exception leaves the constructor and no instance is returned.
					App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk);
					rtk_pass=true;
				}
				else if(GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
				{
					// The process-wide licence context is replaced for the length of one Validate
					// call. Locking on the LicenseManager type serializes this swap with other
					// instances being constructed at the same time.
					lock(typeof(LicenseManager))
					{
						LicenseContext oldContext = LicenseManager.CurrentContext;
						try
						{
							LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							// Any failure in this branch is swallowed and lob stays null. rtk_pass
							// then stays false, so the first method call runs the runtime-key
							// check again.
							LicenseManager.Validate(typeof(Cccredit), this);
						}
						catch(Exception){}
						finally
						{
							// Unlock must come before the old context is restored. LicenseManager
							// refuses to change CurrentContext while the context is locked, so
							// swapping these two lines would throw inside the finally block and
							// leave the temporary context installed.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = oldContext;
						}
					}
				}
				else lob = LicenseManager.Validate(typeof(Cccredit), this);
			}
		}

		private void MyDispose() {
			// lob is nulled after disposal so that a second Dispose does not release it twice.
			if (lob!=null) {
				lob.Dispose();
				lob = null;
			}
			if (obj!=null) obj.Dispose();

		}


		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[Category("CCCredit")]
		public string RuntimeLicense
		{
			get
			{
				// A non-empty key, whether supplied or generated earlier, is returned without
				// being regenerated.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int bp = 0; // dummy variable
					// If generation fails, rtk keeps its previous value, and the getter returns an
					// empty string instead of null.
					rtk = App.Transactions.LicenseKeyGenerator.GetRuntimeKey(34, typeof(Cccredit), ref bp);
				}
				catch(Exception ) {}
				return (rtk==null) ? "" : rtk;
			}
			set
			{
				// A null or empty value is ignored and the current key is kept. A value of "-" is
				// first stored by this line and then cleared by the next one, so the following
				// read generates a key again.
				if(value != null && value.Length > 0) rtk = value;
                if(value == "-") rtk = null;
			}
		}
		
		protected override void Dispose(Boolean disposing) {
			// base.Dispose still runs if releasing the licence or obj throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/**
		 * Displays the About Box (which contains licensing information).
		*/
		[Editor(typeof(AboutCccreditTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About
		{
			// The text is fixed, and any value assigned through the setter is discarded.
			get { return "QuickBooks Integrator 2016 [Build 7240]";}
			set {}
		}

		 #region OnError

		/**
		 * Information about errors during data delivery.
		*/
		public class CccreditErrorEventArgs : EventArgs {

			private string _charset;
			/**
			 * The character set of strings in the parameters of the event.
			*/
			public string Charset {
				set { _charset = value; }
				get { return _charset; }
			}
			internal int _ErrorCode;
			/**
			 * Error code of the error
			*/
			public int ErrorCode {
				get { return _ErrorCode; }
			}
			internal string _Description;
			/**
			 * Textual description of the error
			*/
			public string Description {
				get { return _Description; }
			}
		}

		/**
		 * Represents the method that will handle the OnError event of a Cccredit.
		*/
		public delegate void OnErrorHandler(object sender, CccreditErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		#endregion

		#region OnSSLServerAuthentication

		/**
		 * Fired after the server presents its certificate to the client.
		*/
		public class CccreditSSLServerAuthenticationEventArgs : EventArgs {

			private string _charset;
			/**
			 * The character set of strings in the parameters of the event.
			*/
			public string Charset {
				set { _charset = value; }
				get { return _charset; }
			}
			internal byte[] _CertEncodedB;
			/**
			 * The certificate (PEM/base64 encoded).
			*/
			public string CertEncoded {
				// With no Charset the bytes are decoded as UTF-8. Otherwise the named encoding is
				// used, and Encoding.GetEncoding throws for a name it does not recognise. The
				// string is decoded again on every read.
				get { return _charset == null ? System.Text.Encoding.UTF8.GetString(_CertEncodedB) : System.Text.Encoding.GetEncoding(_charset).GetString(_CertEncodedB, 0, _CertEncodedB.Length); }
			}

			public byte[] CertEncodedB {
				get { return _CertEncodedB; }
			}
			internal string _CertSubject;
			/**
			 * The subject of the certificate.
			*/
			public string CertSubject {
				get { return _CertSubject; }
			}
			internal string _CertIssuer;
			/**
			 * The issuer of the certificate.
			*/
			public string CertIssuer {
				get { return _CertIssuer; }
			}
			internal string _Status;
			/**
			 * Status of the certificate.
			*/
			public string Status {
				get { return _Status; }
			}
			internal bool _Accept;
			/**
			 * Set this parameter to true to accept the server certificate; false to terminate
			the connection.
			*/
			public bool Accept {
				set { _Accept = value; }
				get { return _Accept; }
			}
		}

		/**
		 * Represents the method that will handle the OnSSLServerAuthentication event of a Cccredit.
		*/
		public delegate void OnSSLServerAuthenticationHandler(object sender, CccreditSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		#endregion

		#region OnSSLStatus

		/**
		 * Shows the progress of the secure connection.
		*/
		public class CccreditSSLStatusEventArgs : EventArgs {

			private string _charset;
			/**
			 * The character set of strings in the parameters of the event.
			*/
			public string Charset {
				set { _charset = value; }
				get { return _charset; }
			}
			internal string _Message;
			/**
			 * The contents of the status line.
			*/
			public string Message {
				get { return _Message; }
			}
		}

		/**
		 * Represents the method that will handle the OnSSLStatus event of a Cccredit.
		*/
		public delegate void OnSSLStatusHandler(object sender, CccreditSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		#endregion

		#region OnStatus

		/**
		 * Shows the progress of the QuickBooks connection.
		*/
		public class CccreditStatusEventArgs : EventArgs {

			private string _charset;
			/**
			 * The character set of strings in the parameters of the event.
			*/
			public string Charset {
				set { _charset = value; }
				get { return _charset; }
			}
			internal string _Message;
			/**
			 * The message.
			*/
			public string Message {
				get { return _Message; }
			}
		}

		/**
		 * Represents the method that will handle the OnStatus event of a Cccredit.
		*/
		public delegate void OnStatusHandler(object sender, CccreditStatusEventArgs e);
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;

		#endregion

		#region OnWarning

		/**
		 * Fired when a warning occurs.
		*/
		public class CccreditWarningEventArgs : EventArgs {

			private string _charset;
			/**
			 * The character set of strings in the parameters of the event.
			*/
			public string Charset {
				set { _charset = value; }
				get { return _charset; }
			}
			internal int _Code;
			/**
			 * The warning code.
			*/
			public int Code {
				get { return _Code; }
			}
			internal string _Description;
			/**
			 * Text description of the warning.
			*/
			public string Description {
				get { return _Description; }
			}
		}

		/**
		 * Represents the method that will handle the OnWarning event of a Cccredit.
		*/
		public delegate void OnWarningHandler(object sender, CccreditWarningEventArgs e);
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;

		#endregion

		/**
		 * The control through which all events are invoked.
		*/
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough
		{
			// When this is null, or when the raising thread already owns the control, handlers are
			// called directly on the raising thread.
			get {return invoker;}
			set {invoker = value;}
		}
		private System.Windows.Forms.Control invoker;

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The sync root is kept by obj, not by this class. Both reads and writes go to obj.
			get { return obj.GetSyncRoot(); }
			set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
		}

		/// <summary>Fires the OnError event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {

			if (OnError!=null) {
				CccreditErrorEventArgs e = new CccreditErrorEventArgs();
				e.Charset=((App.Transactions.ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							// A local copy ensures that BeginInvoke and EndInvoke use the same
							// control even if InvokeThrough is reassigned in between.
							Control invoker = this.invoker;
							// The handler runs on the control's thread. This thread holds syncObj
							// and polls every 10 ms until the handler has finished.
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
							while (!ar.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							// EndInvoke rethrows any exception from the handler, so a marshalled
							// call ends up in the catch below just as a direct call does.
							invoker.EndInvoke(ar);
						}
					} else
						OnError(this, e);
				} catch (Exception ex) {
					// Handler exceptions do not propagate to the caller. They are wrapped with
					// code -1 and passed to obj. OnError is not raised again here, so a throwing
					// error handler cannot re-enter itself.
					App.Transactions.NativeException icse = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(icse);
				}
			}
		}

		/// <summary>Fires the OnSSLServerAuthentication event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {

			if (OnSSLServerAuthentication!=null) {
				CccreditSSLServerAuthenticationEventArgs e = new CccreditSSLServerAuthenticationEventArgs();
				e.Charset=((App.Transactions.ISessionCommands)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept is a one-element in/out array. The caller's value seeds the event, and
				// the handler's choice is written back after the handler returns.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							Control invoker = this.invoker;
							IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, e});
							while (!ar.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else
						OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException icse = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					// When a handler throws, OnError is raised directly on this thread, bypassing
					// InvokeThrough. These error args carry no Charset.
					if(OnError!=null) {
						CccreditErrorEventArgs errex = new CccreditErrorEventArgs();
						errex._ErrorCode = icse.GetCode();
						errex._Description=icse.GetDescription();
						OnError(this, errex);
					}
					obj.ReportError(icse);
				}
				// The value is copied back even when the handler threw. With no handler attached,
				// accept[0] is left exactly as the caller passed it.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fires the OnSSLStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {

			if (OnSSLStatus!=null) {
				CccreditSSLStatusEventArgs e = new CccreditSSLStatusEventArgs();
				e.Charset=((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							Control invoker = this.invoker;
							IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, e});
							while (!ar.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else
						OnSSLStatus(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException icse = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if(OnError!=null) {
						CccreditErrorEventArgs errex = new CccreditErrorEventArgs();
						errex._ErrorCode = icse.GetCode();
						errex._Description=icse.GetDescription();
						OnError(this, errex);
					}
					obj.ReportError(icse);
				}
			}
		}

		/// <summary>Fires the OnStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {

			if (OnStatus!=null) {
				CccreditStatusEventArgs e = new CccreditStatusEventArgs();
				e.Charset=((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							Control invoker = this.invoker;
							IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[]{this, e});
							while (!ar.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else
						OnStatus(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException icse = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if(OnError!=null) {
						CccreditErrorEventArgs errex = new CccreditErrorEventArgs();
						errex._ErrorCode = icse.GetCode();
						errex._Description=icse.GetDescription();
						OnError(this, errex);
					}
					obj.ReportError(icse);
				}
			}
		}

		/// <summary>Fires the OnWarning event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {

			if (OnWarning!=null) {
				CccreditWarningEventArgs e = new CccreditWarningEventArgs();
				e.Charset=((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							Control invoker = this.invoker;
							IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[]{this, e});
							while (!ar.IsCompleted)
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else
						OnWarning(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException icse = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if(OnError!=null) {
						CccreditErrorEventArgs errex = new CccreditErrorEventArgs();
						errex._ErrorCode = icse.GetCode();
						errex._Description=icse.GetDescription();
						OnError(this, errex);
					}
					obj.ReportError(icse);
				}
			}
		}


		/**
		 * Collection of line items indicating individual expenses.
		 * 
		 * \sa ExpenseLine
		*/
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("CCCredit")]
		[Description("Collection of line items indicating individual expenses.")]
		public ExpenseLineList Expenses {
			get { 
				try {
					// Each read builds a new wrapper around obj's expense lines. A NativeException
					// here becomes ZenviRioException, not the ZenviRioCccreditException used by the scalar
					// properties.
					return new ExpenseLineList(obj.GetExpenseLines(), false);
				}
				catch(App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		/**
		 * Collection of line items.
		 * 
		 * \sa StandardItem
		*/
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("CCCredit")]
		[Description("Collection of line items.")]
		public StandardItemList LineItems {
			get { 
				try {
					// Each read builds a new wrapper around obj's line items, with the same
					// exception mapping as Expenses.
					return new StandardItemList(obj.GetLineItems(), false);
				}
				catch(App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}
		/// <summary>Reference to the bank or credit card company.</summary>
		[Category("CCCredit")]
		[DefaultValue("")]
		[Description("Reference to the bank or credit card company.")]
		[Browsable(true)]
		public string AccountId  {
			get {
				try {
					// Only NativeException is translated. Any other exception from obj passes
					// through unchanged, in this property and in the ones below.
					return obj.GetAccountId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetAccountId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Reference to the bank or credit card company.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("CCCredit")]
		[Description("Reference to the bank or credit card company.")]
		public string AccountName  {
			get {
				try {
					return obj.GetAccountName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetAccountName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/**
		 * Amount of transaction.
		 * 
		 * As the total is the sum of the line items, it will be calculated automatically if the
		LineItems collection has any entries.
		

		*/
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("Amount of transaction.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CCCredit")]
		[Browsable(true)]
		public string Amount  {
			get {
				try {
					return ((App.Transactions.ItemExpenseTransaction)obj).GetAmount();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Memo to appear on internal reports only.</summary>
		[Browsable(true)]
		[Description("Memo to appear on internal reports only.")]
		[DefaultValue("")]
		[Category("CCCredit")]
		public string Memo  {
			get {
				try {
					return ((App.Transactions.ItemExpenseTransaction)obj).GetMemo();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetMemo(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Reference to entity from whom merchandise was purchased.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("CCCredit")]
		[Description("Reference to entity from whom merchandise was purchased.")]
		public string PayeeId  {
			get {
				try {
					return obj.GetPayeeId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetPayeeId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Reference to entity from whom merchandise was purchased.</summary>
		[Browsable(true)]
		[Description("Reference to entity from whom merchandise was purchased.")]
		[DefaultValue("")]
		[Category("CCCredit")]
		public string PayeeName  {
			get {
				try {
					return obj.GetPayeeName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetPayeeName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
		[Category("CCCredit")]
		[DefaultValue("")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[Browsable(true)]
		public string QBConnectionString  {
			get {
				try {
					return ((App.Transactions.AccountingConnection)obj).GetConnectionString();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetConnectionString(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>The request aggregate.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CCCredit")]
		[Description("The request aggregate.")]
		[Browsable(false)]
		[DefaultValue("")]
		public string QBRequestAggregate {
			get {
				try {
					return obj.GetRequestXml2();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					// Assigning replaces the request XML that obj holds.
					obj.SetRequestXml(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>The Id of the next message to be sent to QuickBooks.</summary>
		[Category("CCCredit")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QBRequestId  {
			get {
				try {
					return ((App.Transactions.AccountingConnection)obj).GetMessageSetId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetMessageSetId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Defines whether the request is made online or stored offline.</summary>
		[Browsable(true)]
		[DefaultValue(CccreditQBRequestModes.rmOnline)]
		[Description("Defines whether the request is made online or stored offline.")]
		[Category("CCCredit")]
		public CccreditQBRequestModes QBRequestMode  {
			get {
				try {
					// The int is cast without a range check, so a mode with no enum member comes
					// back as its bare number.
					return (CccreditQBRequestModes)obj.GetRequestMode();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetRequestMode((int)value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>The last QBXML response aggregate received from QuickBooks.</summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CCCredit")]
		public string QBResponseAggregate  {
			get {
				try {
					return obj.GetResponseXml();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					// Assigning hands the XML to obj for processing, so setting this property does
					// more than store the text.
					obj.ProcessResponseXml(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>The version of QBXML used in the outgoing message.</summary>
		[Description("The version of QBXML used in the outgoing message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CCCredit")]
		[DefaultValue("3.0")]
		[Browsable(false)]
		public string QBXMLVersion  {
			get {
				try {
					return obj.GetQbxmlVersion();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/**
		 * An alphanumerical identifier generated by the server.
		 * 
		 * When sending the QBXML to QuickBooks, the RefId value is set to the same value as the QBRequestId
		property for tracking purposes. 
		 * The value returned by RefId can be different if QuickBooks changed the Id.
		

		*/
		[DefaultValue("")]
		[Description("An alphanumerical identifier generated by the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("CCCredit")]
		public string RefId  {
			get {
				try {
					return obj.GetTxnId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Reference number for the transaction.</summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Reference number for the transaction.")]
		[Category("CCCredit")]
		public string RefNumber  {
			get {
				try {
					return obj.GetRefNumber();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetRefNumber(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}

		/// <summary>Date of transaction.</summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Date of transaction.")]
		[Category("CCCredit")]
		public string TransactionDate  {
			get {
				try {
					return obj.GetTxnDate();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
			set {
				try {
					obj.SetTxnDate(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioCccreditException(ex);
				}
			}
		}
		/**
		 * Create a new credit card credit
		*/
		public void Add()
		{
			// The licence check sits outside the try, so licensing errors reach the caller as they
			// are, not wrapped in ZenviRioCccreditException. rtk is null here when no key was supplied
			// or read. The other public methods repeat this same check.
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				obj.SendAdd();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Cancel an asynchronous request.
		*/
		public void Cancel()
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				((App.Transactions.TransactionOperation)obj).VoidTransaction();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Check for previously submitted request.
		 * \param requestId RequestId of request to verify.
		 * \return Current QBXML available for this request.
		*/
		public string CheckRequestStatus(string requestId)
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				return obj.CheckRequestStatus(requestId);
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Closes an existing connection to QuickBooks Desktop Edition.
		*/
		public void CloseQBConnection()
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				obj.CloseConnection();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Configure system properties.
		 * 
		 * Some properties are specified using notation of the following form: &quot;CONFIG PropertyName=Value&quot;. This is referred to as a configuration property.
		 * Only configuration properties can be specified through the Config method. The available properties are listed below.
		 * <ul>
		 * <li>Generate a new NodeID: &quot;NodeID&quot;</li>
		 * </ul>
		 * \param configurationString The property to set.
		 * \return The current setting of the configurationString property.
		*/
		public string Config(string configurationString)
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			// This is an exact, case-sensitive match. It returns a freshly generated value without
			// touching obj, and errors from the generator are not wrapped.
			if(configurationString=="NodeID") return App.Transactions.ConfigDefaults.GenerateNodeId();
			try {
				return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Delete an existing credit card credit
		*/
		public void Delete()
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				((App.Transactions.QbRequestBase)obj).SendQuery();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Retrieve the credit card credit using the given Id and load it into this Cccredit instance.
		 * \param id The Id of the record to retrieve.
		*/
		public void Get(string id)
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				// The record fetched for this id is loaded into this instance, replacing the
				// values currently held in its properties.
				obj.SendGet(id);
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Gets the value of a custom field.
		 * 
		 * This method will always get the value of a custom field from the same instance the SetCustomField
method was called on.
		 * \param fieldName The name of the custom field. In the QBXML results, this corresponds to the DataExtName.
		 * \return The custom field value.
		 * 
		 * \sa SetCustomField 
		*/
		public string GetCustomField(string fieldName)
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				return obj.FindCustomFieldValue(fieldName);
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Loads data from QBXML.
		 * \param XMLData Complete XMLData string.
		*/
		public void ImportQBXML(string XMLData)
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				((App.Transactions.QbRequestBase)obj).ProcessResponse(XMLData);
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Opens a connection to QuickBooks Desktop Edition.
		*/
		public void OpenQBConnection()
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				obj.OpenConnection();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Resets all object properties to their default values.
		*/
		public void Reset()
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				obj.ResetResponse();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Sets the value of a custom field.
		 * 
		 * This method is used to send custom fields to QuickBooks for use with the transaction, such as a Customer custom field.
		 * The custom fields can exist on the same instance the SetCustomField method is called on, or another instance within the same control.
		 * For example, a value can be set for a Cccredit custom field and a Invoice custom field at the same time.
		 * However, these methods must be called within the same instance of the Cccredit class, one after an other.
		 * The fields that were set for the other instance will not be available in this instance.
		 * The QBXML must correspond with the QBRequestMode.
		 * 
		 * \param fieldName The name of the custom field to set. In the QBXML results, this corresponds to the DataExtName.
		 * \param fieldValue The value of the custom field. This corresponds to the DataExtValue in the QBXML results.
		 * 
		 * \sa GetCustomField 
		*/
		public void SetCustomField(string fieldName, string fieldValue)
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				// The field is stored on obj. Only GetCustomField on this same instance can read
				// it back.
				obj.SetCustomField(fieldName, fieldValue);
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
		}
		/**
		 * Update an existing credit card credit
		*/
		public void Update()
		{
			if(!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey(34, typeof(Cccredit), rtk); rtk_pass=true;
			}
			try {
				obj.SendMod();
			}
			catch (App.Transactions.NativeException ex) {
				throw new ZenviRioCccreditException(ex);
			}
			
		}
		private static object httpCtx=null;
	}
}
