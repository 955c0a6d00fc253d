using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Common;
using TlsHandshake;
using CertificateManager = TlsHandshake.AsyncCertificateManager;

namespace nsoftware.async.IPWorks {
	/// <summary>
	///   The CertMgr component is used to access cryptographic certificate, key, and certificate store services.
	/// </summary>
	/// <remarks>
	///   CertMgr is a component for importing, exporting, and working with security certificates and keys.
	///   The component can import and export PKCS#12 (PFX, P12), Java KeyStore, DER (binary), and PEM (Base64)
	///   formats.
	/// 
	///   CertMgr allows one to create a certificate and key pair. Alternatively, a certificate can be created manually, via loading a valid certificate file.
	/// 
	/// 
	///   Additionally, this component also provides access to the Windows Certificate Store and the Unix Key Store, which act as a central repository of 
	///   certificates, certification authorities, and private keys. The component allows for creating a new certificate store, importing a
	///   certificate from file or buffer, and selecting a certificate in a store.
	/// </remarks>
	[DefaultEvent("OnStoreList")]
	[LicenseProvider(typeof(CertMgrExtraValues))]
	public class CertMgr : Component , CertificateEventSink {
		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorks.AboutCertMgrTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		CertificateManager obj;
		EventCallRunner syncObj;
		bool disposed;
		string rtk;
		bool rtk_pass;

		static readonly object licenseManagerLock = new object();

		License lob;

		SynchronizationContext invoker;

		static object httpCtx = null;

		/// <summary>
		/// Any exception while resolving the context is turned into null. The constructor then
		/// takes the plain LicenseManager.Validate branch.
		/// </summary>
		static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		static object GetHttpContextBase()
		{
			return null;
		}


		
		/// <summary>
		/// Walks the InnerException chain so that a cancellation buried inside a MailException
		/// reaches the caller as a TaskCanceledException instead of being wrapped in an
		/// IPWorksException. If no link in the chain is a TaskCanceledException, this returns
		/// normally and the caller wraps the exception.
		/// </summary>
		void CheckCancelException(Exception e)
		{
			while(e != null)
			{
				if(e is System.Threading.Tasks.TaskCanceledException)
					throw e; // Rethrow
				e = e.InnerException;
			}
		}


		/// <summary>
		///   CertMgr constructor.
		/// </summary>
		public CertMgr() : this(null, null)
		{
		}
		
		
        /// <summary>
        ///   CertMgr constructor accepting a runtime license key.
        /// </summary>
		public CertMgr(string rtk) : this(null, rtk)
 		{
 		}
		
		/// <summary>
		///   CertMgr constructor with IContainer support
		/// </summary>
		public CertMgr(IContainer container) : this(container, null)
		{
		}

		readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		/// <summary>
		///   CertMgr constructor with IContainer support and a runtime license key.
		/// </summary>
		public CertMgr(IContainer container, string rtk)
		{
			// Adding to the container ties this component's disposal to the container's disposal.
			if (container != null)
				container.Add(this);
			
			// A MailException while creating or configuring the manager is swallowed. If it comes
			// from the CertificateManager constructor, obj stays null and every async method later
			// throws ObjectDisposedException.
			try 
 			{
				// The runner must exist before the manager, because the manager takes it in its
				// constructor. Its Context can only point back at the manager afterwards.
				syncObj = new EventCallRunner(objLock);
				obj = new CertificateManager(this, syncObj);

				syncObj.Context = obj;
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// These initial values match the DefaultValue attributes on CertStore ("MY"),
				// CertStorePassword (""), ExportFormat ("PFX") and ExportPrivateKey (true). Keep
				// the two in step so a designer reset and serialization agree with a fresh
				// instance.
				obj.SetStoreContent(StringUtil.ToBytes("MY"));
				obj.SetPassword((string)"");
				obj.SetStoreType((int)(0));
				obj.SetExportFormat("PFX");
				obj.SetExportPrivateKey((bool)(true));
			}
			catch(MailException) {}

			// License checks run in a fixed order: a runtime-licensed process skips everything; an
			// explicit key is checked now; otherwise the LicenseManager decides. Setting rtk_pass
			// makes later RTKCheck calls do nothing.
			if (LicenseChecker.IsLicensed()) {
				rtk_pass = true;
				return;
			}

			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}

			// With a web context present at runtime, validation runs under a temporary
			// RuntimeLicenseContext. Any failure in that branch is swallowed and lob stays null.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on typeof(LicenseManager) serializes the swap of the process-wide
				// CurrentContext between concurrently constructed components.
				lock (typeof(LicenseManager)) {
					LicenseContext prevCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext blocks other code from replacing CurrentContext while the
						// temporary context is in use.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(CertMgr), this);
					}
					catch (Exception) {
					}
					finally {
						// The context must be unlocked before the previous one is restored.
						// LicenseManager rejects setting CurrentContext while it is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prevCtx;
					}
				}
			}
			else
				lob = LicenseManager.Validate(typeof(CertMgr), this);
			
		}

		/// <summary>
		///   This is the runtime license key (leave empty to utilize the design time license).
		/// </summary>
		[DefaultValue("")]
		[Category("CertMgr")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A key supplied or computed earlier is reused. A failed lookup is swallowed and
				// leaves rtk null, so the next read tries again.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int error = 0;
					rtk = LicenseHelper.GetRuntimeKey(57, typeof(CertMgr), ref error);
				}
				catch (Exception) {
				}

				// Never returns null; "" means no runtime key is available.
				return rtk ?? "";
			}
			set {
				// Null and "" are ignored, so they cannot clear a key that is already set.
				if (value != null && value.Length > 0)
					rtk = value;
				// "-" first passes the length test and is stored, then is replaced with null here.
				// The net effect is that "-" clears the key.
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// The key is verified at most once per instance. If CheckRuntimeKey throws, rtk_pass stays
		/// false and the next method call repeats the check.
		/// </summary>
		void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeKey(57, typeof(CertMgr), rtk);
				rtk_pass = true;
			}
		}

		
		private void MyDispose()
		{
			if(lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if(obj != null)
				obj.Dispose();
		}
		/// <summary>
		/// MyDispose runs on every call, before the disposed flag is tested. lob is set to null
		/// after its first disposal, so it is released only once. base.Dispose runs even if
		/// MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (disposed) return;
				disposed = true;
			} finally {
				base.Dispose(disposing);
			}
		}
		/// <summary>
		///   This event shows the certificate chain for the certificate (see the <see cref='nsoftware.async.IPWorks.CertMgr.ShowCertificateChain'/>)
		///   method.
		/// </summary>
		[Description("This event shows the certificate chain for the certificate (see the ShowCertificateChain method).")]
		public event AsyncEventHandler<CertMgrCertChainEventArgs> OnCertChain;
	
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo, CancellationToken cancellationToken) {
			// With no subscribers, no event args are built and the lock's active count is left
			// untouched.
			if (OnCertChain == null) return;

			CertMgrCertChainEventArgs e = new CertMgrCertChainEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._CertSerialNumber = certSerialNumber;
			e._TrustStatus = trustStatus;
			e._TrustInfo = trustInfo;

			// The finally below keeps IncrementActive and DecrementActive paired, even when a
			// handler throws or cancellation is requested.
			objLock.IncrementActive();
			try {
				// Handlers are awaited one at a time in subscription order. An exception from one
				// handler skips all handlers after it.
				foreach (AsyncEventHandler<CertMgrCertChainEventArgs> handler in OnCertChain.GetInvocationList()) {
					// Cancellation is checked before each handler. The resulting
					// OperationCanceledException is caught below and reported like any other
					// handler failure, not rethrown.
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(()=>handler(this, e));
				}
			}
			catch (Exception ex) {
				// The handler failure is reported to OnError handlers first, then handed to the
				// manager through ReportError.
				MailException ipwEx = new MailException(ex, -1, "An unhandled error occurred in the CertChain event handler: " + ex.Message);
				await ReportEventError(ipwEx, cancellationToken);
				obj.ReportError(ipwEx);
			}
			finally {
				objLock.DecrementActive();
			}
			
		}


		/// <summary>
		///   This event lists the certificates in a store (see the <see cref='nsoftware.async.IPWorks.CertMgr.ListStoreCertificates'/>)
		///   method.
		/// </summary>
		[Description("This event lists the certificates in a store (see the ListStoreCertificates method).")]
		public event AsyncEventHandler<CertMgrCertListEventArgs> OnCertList;
	
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey, CancellationToken cancellationToken) {
			if (OnCertList == null) return;

			CertMgrCertListEventArgs e = new CertMgrCertListEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._CertSerialNumber = certSerialNumber;
			e._HasPrivateKey = hasPrivateKey;

			objLock.IncrementActive();
			try {
				foreach (AsyncEventHandler<CertMgrCertListEventArgs> handler in OnCertList.GetInvocationList()) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(()=>handler(this, e));
				}
			}
			catch (Exception ex) {
				MailException ipwEx = new MailException(ex, -1, "An unhandled error occurred in the CertList event handler: " + ex.Message);
				await ReportEventError(ipwEx, cancellationToken);
				obj.ReportError(ipwEx);
			}
			finally {
				objLock.DecrementActive();
			}
			
		}


		/// <summary>
		///   Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<CertMgrErrorEventArgs> OnError;
	
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			if (OnError == null) return;

			CertMgrErrorEventArgs e = new CertMgrErrorEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;

			objLock.IncrementActive();
			try {
				foreach (AsyncEventHandler<CertMgrErrorEventArgs> handler in OnError.GetInvocationList()) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(()=>handler(this, e));
				}
			}
			catch (Exception ex) {
				// This catch does not call ReportEventError. That would send the failure back into
				// the OnError handlers that just failed.
				MailException ipwEx = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.ReportError(ipwEx);
			}
			finally {
				objLock.DecrementActive();
			}
			
		}


		/// <summary>
		///   This lists the keysets in a Cryptographic Service Provider (CSP); see the <see cref='nsoftware.async.IPWorks.CertMgr.ListKeys'/> method.
		/// </summary>
		[Description("This lists the keysets in a Cryptographic Service Provider (CSP); see the ListKeys method.")]
		public event AsyncEventHandler<CertMgrKeyListEventArgs> OnKeyList;
	
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireKeyList(string keyContainer, int keyType, string algId, int keyLen, CancellationToken cancellationToken) {
			if (OnKeyList == null) return;

			CertMgrKeyListEventArgs e = new CertMgrKeyListEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._KeyContainer = keyContainer;
			e._KeyType = keyType;
			e._AlgId = algId;
			e._KeyLen = keyLen;

			objLock.IncrementActive();
			try {
				foreach (AsyncEventHandler<CertMgrKeyListEventArgs> handler in OnKeyList.GetInvocationList()) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(()=>handler(this, e));
				}
			}
			catch (Exception ex) {
				MailException ipwEx = new MailException(ex, -1, "An unhandled error occurred in the KeyList event handler: " + ex.Message);
				await ReportEventError(ipwEx, cancellationToken);
				obj.ReportError(ipwEx);
			}
			finally {
				objLock.DecrementActive();
			}
			
		}


		/// <summary>
		///   This event fires once for each log message.
		/// </summary>
		[Description("This event fires once for each log message.")]
		public event AsyncEventHandler<CertMgrLogEventArgs> OnLog;
	
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
			if (OnLog == null) return;

			CertMgrLogEventArgs e = new CertMgrLogEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;

			objLock.IncrementActive();
			try {
				foreach (AsyncEventHandler<CertMgrLogEventArgs> handler in OnLog.GetInvocationList()) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(()=>handler(this, e));
				}
			}
			catch (Exception ex) {
				MailException ipwEx = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				await ReportEventError(ipwEx, cancellationToken);
				obj.ReportError(ipwEx);
			}
			finally {
				objLock.DecrementActive();
			}
			
		}


		/// <summary>
		///   This lists the system certificate stores (see the <see cref='nsoftware.async.IPWorks.CertMgr.ListCertificateStores'/> and <see cref='nsoftware.async.IPWorks.CertMgr.ListMachineStores'/>)
		///   methods.
		/// </summary>
		[Description("This lists the system certificate stores (see the ListCertificateStores and ListMachineStores methods).")]
		public event AsyncEventHandler<CertMgrStoreListEventArgs> OnStoreList;
	
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireStoreList(string certStore, CancellationToken cancellationToken) {
			if (OnStoreList == null) return;

			CertMgrStoreListEventArgs e = new CertMgrStoreListEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._CertStore = certStore;

			objLock.IncrementActive();
			try {
				foreach (AsyncEventHandler<CertMgrStoreListEventArgs> handler in OnStoreList.GetInvocationList()) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(()=>handler(this, e));
				}
			}
			catch (Exception ex) {
				MailException ipwEx = new MailException(ex, -1, "An unhandled error occurred in the StoreList event handler: " + ex.Message);
				await ReportEventError(ipwEx, cancellationToken);
				obj.ReportError(ipwEx);
			}
			finally {
				objLock.DecrementActive();
			}
			
		}
		/// <summary>
		/// Forwards a failure from a non-Error event handler to the OnError handlers. Exceptions
		/// thrown by those handlers are swallowed, so one failure cannot set off another report.
		/// Unlike FireError, this loop does not check the token between handlers, and Charset is
		/// left unset.
		/// </summary>
		private async System.Threading.Tasks.Task ReportEventError(MailException ex, CancellationToken cancellationToken) {
			if (OnError == null) return;
			CertMgrErrorEventArgs err = new CertMgrErrorEventArgs(cancellationToken);
			err._ErrorCode = ex.GetErrorCode();
			err._Description = ex.GetErrorMessage();
			try {
				foreach (AsyncEventHandler<CertMgrErrorEventArgs> handler in OnError.GetInvocationList())
					await InvokeHandler(()=>handler(this, err));
			}
			catch (Exception) {
			}
		}


		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }

		/// <summary>
		/// Runs one event handler and awaits the Task it returns. When InvokeThrough is set and
		/// differs from the current context, the handler is started on that context. Otherwise it
		/// is called directly on the current thread.
		/// </summary>
		private async System.Threading.Tasks.Task InvokeHandler(Func<System.Threading.Tasks.Task> invoke)
		{
			System.Threading.SynchronizationContext si = invoker;
			// Skipping the Post when already on the target context runs the handler inline and
			// avoids a round trip through the context's queue.
			if (si != null && si != System.Threading.SynchronizationContext.Current) {
				// The completion source carries the handler's own Task, not its result.
				// RunContinuationsAsynchronously keeps the awaiting code from running inline on
				// the context thread that sets the result.
				var posted = new System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				si.Post((object state) => {
					// A handler that throws before returning its Task is captured here, so the
					// exception reaches the awaiting Fire method instead of the context's thread.
					try { posted.TrySetResult(invoke()); }
					catch (Exception ex) { posted.TrySetException(ex); }
				}, null);
				// The first await waits until the posted delegate has run and handed back the
				// handler's Task. The second waits for that Task to finish and rethrows its
				// exception, if any.
				await await posted.Task;
				return;
			} 
			await invoke();
		}


		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors go straight to obj. If construction left obj null, they throw
			// NullReferenceException rather than ObjectDisposedException.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		///   This is the currently selected certificate.
		/// </summary>
		/// <remarks>
		/// 	<para>This returns the currently selected certificate (see the <see cref='nsoftware.async.IPWorks.CertMgr.ListStoreCertificates'/> method).</para>
		///   The various fields (e.g. <see cref='nsoftware.async.IPWorks.CertMgr.Cert'/>.PublicKeyParams) of the certificate return complex data, which
		///   must be parsed using the Certificate component.
		/// </remarks>
		[Category("CertMgr")]
		[Description("This is the currently selected certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate Cert {
			get {
				try {
					Certificate2 retVal = obj.GetCertificate();
					// Each read builds a new wrapper, so two reads never return the same object.
					// Null means no certificate is selected.
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				try {
					// Assigning null passes null through to the manager.
					obj.SetCertificate(value != null ? value.Unwrap() : null);
				}
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCert() { return Cert != null; }

		/// <summary>
		///   This is a list of extensions used by the currently selected certificate.
		/// </summary>
		/// <remarks>
		///   Certificate extensions are represented as <see cref='nsoftware.async.IPWorks.CertExtension' /> objects. The number of extensions is given 
		///   by the <see cref='nsoftware.async.IPWorks.CertMgr.CertExtensionCount' /> property (e.g. <see cref='nsoftware.async.IPWorks.CertMgr.CertExtensions' />[i].Oid where i is between 0 and 
		///   <see cref='nsoftware.async.IPWorks.CertMgr.CertExtensionCount' />).
		/// </remarks>
		[Category("CertMgr")]
		[Description("This is a list of extensions used by the currently selected certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertExtensionList CertExtensions {
			get { 
				try {
					// A new list is built on every read.
					return new CertExtensionList(obj.GetCertificateExtensions(), false);
				}
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   This is the certificate store to search for certificates.
		/// </summary>
		/// <remarks>
		///   This is a string containing the name of the certificate store to search for certificates. If the given certificate store is not found, a new store
		///   will be created using the name given. The value of <see cref='nsoftware.async.IPWorks.CertMgr.CertStore'/> may be queried to obtain the name of the 
		///   certificate store in which a selected certificate resides.
		///   
		///   The value of <see cref='nsoftware.async.IPWorks.CertMgr.CertStoreType'/> may be used to indicate the type of the certificate store, and the 
		///   <see cref='nsoftware.async.IPWorks.CertMgr.CertStorePassword'/> property may be used to supply the password for an exportable certificate
		///   store (i.e. a store of Certificates of type cstPFXBlob, <see cref='nsoftware.async.IPWorks.CertMgr.CertStore'/>="MYSTORE", <see cref='nsoftware.async.IPWorks.CertMgr.CertStorePassword'/>="secret", and <see cref='nsoftware.async.IPWorks.CertMgr.CertStoreType'/>=cstPFXBlob).
		/// </remarks>
		[Category("CertMgr")]
		[Description("This is the certificate store to search for certificates.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] CertStoreB {
			get {
				try { return obj.GetStoreContent(); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				// The array is cloned, so later changes to the caller's array do not alter the
				// stored store name.
				try { obj.SetStoreContent(value != null ? (byte[])value.Clone() : null); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}
		/// <summary>
		///   This is the certificate store to search for certificates.
		/// </summary>
		/// <remarks>
		///   This is a string containing the name of the certificate store to search for certificates. If the given certificate store is not found, a new store
		///   will be created using the name given. The value of <see cref='nsoftware.async.IPWorks.CertMgr.CertStore'/> may be queried to obtain the name of the 
		///   certificate store in which a selected certificate resides.
		///   
		///   The value of <see cref='nsoftware.async.IPWorks.CertMgr.CertStoreType'/> may be used to indicate the type of the certificate store, and the 
		///   <see cref='nsoftware.async.IPWorks.CertMgr.CertStorePassword'/> property may be used to supply the password for an exportable certificate
		///   store (i.e. a store of Certificates of type cstPFXBlob, <see cref='nsoftware.async.IPWorks.CertMgr.CertStore'/>="MYSTORE", <see cref='nsoftware.async.IPWorks.CertMgr.CertStorePassword'/>="secret", and <see cref='nsoftware.async.IPWorks.CertMgr.CertStoreType'/>=cstPFXBlob).
		/// </remarks>
		[Description("This is the certificate store to search for certificates.")]
		[Category("CertMgr")]
		[DefaultValue("MY")]
		[Browsable(true)]
		public string CertStore {
			get {
				// The text is decoded with the current charset. Changing the charset after setting
				// CertStore can change what this returns.
				try { return Common.TextCodec.DecodeText(obj.GetStoreContent(), obj.GetCharset()); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				// CertStore and CertStoreB share one stored value, so setting either one replaces
				// the other.
				try { obj.SetStoreContent(Common.TextCodec.EncodeText(value, obj.GetCharset())); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}
		public void SetCertStore(byte[] value, int offset, int length) {
			// Only the given range is stored. For example, offset 2 and length 3 store bytes 2, 3
			// and 4 of value.
			try { obj.SetStoreContent(StringUtil.CopyRange(value, offset, length)); }
			catch (MailException ex) {
				throw new IPWorksException(ex, "CertMgr");
			}
		}



		/// <summary>
		///   This is the password for the certificate store (if any).
		/// </summary>
		[Category("CertMgr")]
		[Description("This is the password for the certificate store (if any).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string CertStorePassword {
			get {
				try { return obj.GetPassword(); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				try { obj.SetPassword(value); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   This is the type of certificate store for
		/// <see cref='nsoftware.async.IPWorks.CertMgr.CertStore'/>
		/// .
		/// </summary>
		[Category("CertMgr")]
		[Description("This is the type of certificate store for CertStore .")]
		[DefaultValue(CertStoreTypes.cstUser)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertStoreTypes CertStoreType {
			get {
				try { return (CertStoreTypes)obj.GetStoreType(); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				try { obj.SetStoreType((int)value); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   This is the exported certificate string.
		/// </summary>
		/// <remarks>
		///   This property can be used to set or retrieve a byte array containing the last exported certificate. When <see cref='nsoftware.async.IPWorks.CertMgr.ExportCertificate'/> is called, the certificate bytes are retrievable from this property.
		///
		/// Note that querying this property is optional, as the file specified in the call to <see cref='nsoftware.async.IPWorks.CertMgr.ExportCertificate'/> will also have been filled with the same certificate bytes.
		/// </remarks>
		[Category("CertMgr")]
		[Description("This is the exported certificate string.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] ExportedCertB {
			get {
				try { return obj.GetExportedData(); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   This is the exported certificate string.
		/// </summary>
		/// <remarks>
		///   This property can be used to set or retrieve a string containing the last exported certificate. When <see cref='nsoftware.async.IPWorks.CertMgr.ExportCertificate'/> is called, the certificate data are retrievable from this property.
		///
		/// Note that querying this property is optional, as the file specified in the call to <see cref='nsoftware.async.IPWorks.CertMgr.ExportCertificate'/> will also have been filled with the same certificate data.
		/// </remarks>
		[Category("CertMgr")]
		[Description("This is the exported certificate string.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string ExportedCert {
			get {
				// Decoded with the current charset, so binary formats such as PFX or DER may not
				// survive the trip through a string. ExportedCertB returns the raw bytes.
				try { return Common.TextCodec.DecodeText(obj.GetExportedData(), obj.GetCharset()); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   This is the format to which the certificate is exported.
		/// </summary>
		[Category("CertMgr")]
		[Description("This is the format to which the certificate is exported.")]
		[DefaultValue("PFX")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ExportFormat {
			get {
				try { return obj.GetExportFormat(); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				try { obj.SetExportFormat(value); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   This controls whether to export the private key.
		/// </summary>
		[Category("CertMgr")]
		[Description("This controls whether to export the private key.")]
		[DefaultValue(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ExportPrivateKey {
			get {
				try { return obj.GetExportPrivateKey(); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
			set {
				try { obj.SetExportPrivateKey(value); }
				catch (MailException ex) {
					throw new IPWorksException(ex, "CertMgr");
				}
			}
		}

		/// <summary>
		///   Checks the Certificate Revocation List if the certificate has a CRL Distribution Point extension (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task CheckCRL() { return CheckCRL(CancellationToken.None); }
		/// <summary>
		///   Checks the Certificate Revocation List if the certificate has a CRL Distribution Point extension (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task CheckCRL(CancellationToken cancellationToken) {
			// Every async method below follows the same sequence: reject a disposed instance, take
			// a local copy of obj, check the runtime key, wait for the lock, attach the token,
			// run, then detach the token and release the lock.
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			// The local copy keeps one manager instance for the whole call, across the awaits
			// below.
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			// When entered is false, no key is taken and the token already attached to the manager
			// stays in place. ReleaseCurrentKey then receives false.
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.CheckCrlStatusAsync();
			}
			catch (MailException ex) {
				// A cancellation found anywhere in the exception chain is rethrown as-is, so
				// callers observe a cancelled task instead of an IPWorksException.
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				// The token is detached only by a call that attached it. It is skipped once the
				// component is disposed.
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Checks the Online Certificate Status Protocol (OCSP) service, if the certificate has OCSP Responder URL information (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task CheckOCSP() { return CheckOCSP(CancellationToken.None); }
		/// <summary>
		///   Checks the Online Certificate Status Protocol (OCSP) service, if the certificate has OCSP Responder URL information (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task CheckOCSP(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.CheckOcspStatusAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Sets or retrieves a configuration setting (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
		/// <summary>
		///   Sets or retrieves a configuration setting (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			// These keys are answered before RTKCheck and without taking the lock, so they work
			// even when the runtime key is missing or invalid.
			if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") return "26.0.9785";
			if (configurationString == "MajorVersion") return "26";
			if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(57, typeof(CertMgr), rtk, "");
			// Only a setting form requires the FIPS license check. "UseFIPSCompliantAPI=true"
			// triggers it; "UseFIPSCompliantAPI" alone, a read, does not. Leading spaces and
			// letter case are ignored in the name.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.CheckFipsLicense(rtk);
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				// Everything not answered above, including null, is passed on to the manager under
				// the lock.
				return await obj.ConfigAsync(configurationString);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Creates a new Certificate and key and prepares it for loading or saving (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task CreateCertificate(string certSubject, int serialNumber) { return CreateCertificate(certSubject, serialNumber, CancellationToken.None); }
		/// <summary>
		///   Creates a new Certificate and key and prepares it for loading or saving (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task CreateCertificate(string certSubject, int serialNumber, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.CreateCertificateAsync(certSubject, serialNumber);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Generates a new key pair and loads the private key into a Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task CreateKey(string keyName) { return CreateKey(keyName, CancellationToken.None); }
		/// <summary>
		///   Generates a new key pair and loads the private key into a Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task CreateKey(string keyName, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.CreateKeyAsync(keyName);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Deletes the selected Certificate from the certificate store (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task DeleteCertificate() { return DeleteCertificate(CancellationToken.None); }
		/// <summary>
		///   Deletes the selected Certificate from the certificate store (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task DeleteCertificate(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.DeleteCertificateAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Deletes a key container from the Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task DeleteKey(string keyName) { return DeleteKey(keyName, CancellationToken.None); }
		/// <summary>
		///   Deletes a key container from the Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task DeleteKey(string keyName, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.RemoveKeyAsync(keyName);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Exports the certificate to a file in the format specified by ExportFormat (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task ExportCertificate(string certFile, string password) { return ExportCertificate(certFile, password, CancellationToken.None); }
		/// <summary>
		///   Exports the certificate to a file in the format specified by ExportFormat (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task ExportCertificate(string certFile, string password, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.ExportCertificateAsync(certFile, password);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Generates a Certificate Signing Request (CSR) (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> GenerateCSR(string certSubject, string keyName) { return GenerateCSR(certSubject, keyName, CancellationToken.None); }
		/// <summary>
		///   Generates a Certificate Signing Request (CSR) (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> GenerateCSR(string certSubject, string keyName, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.GenerateCsrAsync(certSubject, keyName);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Imports an X509V3 certificate from a PKCS#12 (PFX) file and creates a private key in a Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task ImportCertificate(string certFile, string password, string subject) { return ImportCertificate(certFile, password, subject, CancellationToken.None); }
		/// <summary>
		///   Imports an X509V3 certificate from a PKCS#12 (PFX) file and creates a private key in a Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task ImportCertificate(string certFile, string password, string subject, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.ParseCertificateAsync(certFile, password, subject);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Imports a certificate signed from a CSR (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task ImportSignedCSR(byte[] signedCSR, string keyName) { return ImportSignedCSR(signedCSR, keyName, CancellationToken.None); }
		/// <summary>
		///   Imports a certificate signed from a CSR (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task ImportSignedCSR(byte[] signedCSR, string keyName, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.ImportSignedCsrAsync(signedCSR, keyName);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Creates a new self-signed certificate and key and prepares it for loading or saving (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task IssueCertificate(string certSubject, int serialNumber) { return IssueCertificate(certSubject, serialNumber, CancellationToken.None); }
		/// <summary>
		///   Creates a new self-signed certificate and key and prepares it for loading or saving (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task IssueCertificate(string certSubject, int serialNumber, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.IssueCertificateAsync(certSubject, serialNumber);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Lists the information about the certificate stores (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> ListCertificateStores() { return ListCertificateStores(CancellationToken.None); }
		/// <summary>
		///   Lists the information about the certificate stores (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> ListCertificateStores(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.GetCurrentUserStoresAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Lists the information about the different keysets in the Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> ListKeys() { return ListKeys(CancellationToken.None); }
		/// <summary>
		///   Lists the information about the different keysets in the Cryptographic Service Provider (CSP) (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> ListKeys(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.ListSystemStoresAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Lists the information about the certificate stores on the machine (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> ListMachineStores() { return ListMachineStores(CancellationToken.None); }
		/// <summary>
		///   Lists the information about the certificate stores on the machine (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> ListMachineStores(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.GetLocalMachineStoresAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Lists the information about the certificates in a certificate store (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> ListStoreCertificates() { return ListStoreCertificates(CancellationToken.None); }
		/// <summary>
		///   Lists the information about the certificates in a certificate store (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> ListStoreCertificates(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.ListPkcs11SlotsAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Imports an X509V3 certificate (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task ReadCertificate(string fileName) { return ReadCertificate(fileName, CancellationToken.None); }
		/// <summary>
		///   Imports an X509V3 certificate (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task ReadCertificate(string fileName, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.AssignCertificateAsync(fileName);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Reads a CSR (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task<string> ReadCSR(string CSR) { return ReadCSR(CSR, CancellationToken.None); }
		/// <summary>
		///   Reads a CSR (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task<string> ReadCSR(string CSR, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.ReadCertificateAsync(CSR);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Resets the component (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task Reset() { return Reset(CancellationToken.None); }
		/// <summary>
		///   Resets the component (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task Reset(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.ResetAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Exports the certificate to a file (Asynchronous).
		/// </summary>
		public System.Threading.Tasks.Task SaveCertificate(string fileName) { return SaveCertificate(fileName, CancellationToken.None); }
		/// <summary>
		///   Exports the certificate to a file (Asynchronous).
		/// </summary>
		public async System.Threading.Tasks.Task SaveCertificate(string fileName, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				await obj.WriteCertificateFileAsync(fileName);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Shows the certificate chain.
		/// </summary>
		public System.Threading.Tasks.Task<string> ShowCertificateChain() { return ShowCertificateChain(CancellationToken.None); }
		/// <summary>
		///   Shows the certificate chain.
		/// </summary>
		public async System.Threading.Tasks.Task<string> ShowCertificateChain(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.ListCertificatesAsync();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Signs and then exports a signed CSR.
		/// </summary>
		public System.Threading.Tasks.Task<string> SignCSR(byte[] CSR, int serialNumber) { return SignCSR(CSR, serialNumber, CancellationToken.None); }
		/// <summary>
		///   Signs and then exports a signed CSR.
		/// </summary>
		public async System.Threading.Tasks.Task<string> SignCSR(byte[] CSR, int serialNumber, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("CertMgr");
			CertificateManager obj = this.obj;
			if (obj == null)
				throw new ObjectDisposedException("CertMgr");
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					obj.SetCancellationToken(cancellationToken);
				return await obj.SignCsrAsync(CSR, serialNumber);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CertMgr");
			}
			finally {
				if (entered && !disposed)
					obj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Represents an asynchronous event handler of the component.
		/// </summary>
		public delegate System.Threading.Tasks.Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

	}
}
