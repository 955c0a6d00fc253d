namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Security.Permissions;

	using sbx220w;

	[LicenseProviderAttribute( typeof(AsicsignerExtraValues)) ]
	[DefaultEvent("OnTLSShutdown")]
	public class Asicsigner : System.ComponentModel.Component, IDisposable
		, sbx220w.Qvz, sbx220w.Qvx, sbx220w.xy, sbx220w.xw, sbx220w.za   {
		private sbx220w.Qay obj;
		private Object syncObj;

		private string rtk;
		private License lob;

		/// <summary> Fills in ASiC container with input data, starts the signing operation.
		///The signature produced will be stored in the SignedAttributes and other fields. </summary>
		public void Sign() {
		// On the first public call made on an instance, f.L runs with the current rtk and rtk_pass
		// is then set, so later calls skip it. rtk can still be null here if the constructor took
		// a LicenseManager branch and RuntimeLicense was never read. Reading RuntimeLicense before
		// the first call can fill it in. The constructor sets rtk_pass in advance when Qyy.H() is
		// true or a key was supplied. Every public method below starts with the same check.
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		// Only zi is translated into SecureBlackboxAsicsignerException. Any other exception type
		// thrown from obj passes through unchanged.
		obj.W();
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Starts external interaction routine.
		///When SignExternal is called, the component initializes itself and 
		///waits for an external process to call back to finalize the signing operation.
		///Unlike in Sign, partial signing input data is constructed but no attempt is 
		///made to compute any signature or obtain certificate chain. Once ready to proceed,
		///the component fires the OnExternal event and generates a pair of DataToSign/ProcessID
		///values, which are then used to produce an external signature. </summary>
		public void SignExternal() {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.E();
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> This method initiates an asynchronous signing operation. </summary>
	public string SignAsyncBegin() {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		try {
			// The string returned by obj.i is passed back unchanged. The caller supplies the later
			// reply to SignAsyncEnd or ExtractAsyncData.
			return obj.i();
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Completes an asynchronous signing operation. </summary>
		public void SignAsyncEnd( string asyncReply) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.M(asyncReply);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Loads an existing ASiC container for processing.
		///Relies on the InputFile and/or InputStream properties to locate the input
		///container. After this method completes, the container 
		///is ready for signing. </summary>
		public void Open() {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	// The cast to QvD selects that type's parameterless n. Upgrade and AddTimestampValidationData
	// reach members also named n with two and one arguments.
	try {
		((QvD)obj).n();
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Prepares the Asicsigner component for creating a new ASiC container. </summary>
		public void CreateNew() {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.l();
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Completes an open container session. </summary>
		public void Close( bool saveChanges) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.GX(saveChanges);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Validates the signature. </summary>
		public void Revalidate( int index) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.GG(index);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> Timestamps the specified signature or a chosen part of it. </summary>
		public void Timestamp( int sigIndex, int timestampType) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.R(sigIndex, timestampType);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> This method upgrades the specified signature. Upgrading is levelboundwise. </summary>
		public void Upgrade( int sigIndex, int toLevel) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		// obj.n is reached with two arguments here, with one in AddTimestampValidationData, and
		// with none through QvD in Open. Overload resolution alone picks the member, so changing
		// an argument count or a cast can call a different routine without any other sign.
		obj.n(sigIndex, toLevel);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> This method adds the specified file to the ASiC container. </summary>
		public void AddFile() {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.DP();
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> This method decompresses the container, or its selected part, to the OutputPath directory. </summary>
		public void ExtractFiles( int sigIndex) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.Go(sigIndex);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

		/// <summary> This method extracts the specified file from the container and puts into the local folder. </summary>
		public void ExtractFile( string filename) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
	try {
		obj.Gl(filename);
	}	catch (zi e) {
		throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> Signifies the end of asynchronous completion pass and returns the completion data. </summary>
	public string ExtractAsyncData( string asyncReply) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		try {
			return obj.g(asyncReply);
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> This method adds validation data, i.e. certificates, CRLs, and OCSP responses, to the unsigned part of the signature. </summary>
	public void AddValidationDataValues( int sigIndex) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		try {
			obj.U(sigIndex);
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> This method adds validation data references to the unsigned part of the signature. </summary>
	public void AddValidationDataRefs( int sigIndex) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		try {
			obj.K(sigIndex);
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> This method adds timestamp validation data to the unsigned part of the signature. </summary>
	public void AddTimestampValidationData( int sigIndex) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		try {
			// This one-argument n is a different overload from the two-argument call in Upgrade.
			// Keep the argument count as it is.
			obj.n(sigIndex);
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> This method allows the use to execute special commands and request additional information from the control. </summary>
	public string DoAction( string actionID, string actionParams) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		try {
			return obj.kA(actionID, actionParams);
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}

	/// <summary> Use this method to get or set values of the component's configuration settings.
	///Passing an empty ConfigurationString will return a list of all configuration
	///settings applied to this component. </summary>
	public string Config( string configurationString) {
		if (!rtk_pass)
		{
			f.L(911, typeof(Asicsigner), rtk);
			rtk_pass = true;
		}
		// An exact, case-sensitive match on "NodeID" returns r.A() without going through zp.S, so
		// no zi translation applies to it. The license check above still runs first. A null
		// configurationString skips this test and goes to S.
		if (configurationString == "NodeID") {
			return r.A();
		}
		try {
			return ((sbx220w.zp)obj).S(configurationString);
		}	catch (zi e) {
		  throw new SecureBlackboxAsicsignerException(e);
		}
	}
 
		private static Object httpCtx = null;

		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// GetHttpContextBase returns null, so this yields httpCtx or null. Any exception during
		/// the lookup is treated as no context.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}	catch (Exception) {
				return null;
			}
		}

		 private static readonly object licenseManagerLock = new object();

		public Asicsigner() : this((IContainer) null, (string) null) {
		}

		public Asicsigner( string rtk) : this((IContainer) null, rtk) {
		}

		public Asicsigner( IContainer container) : this(container, (string) null) {
		}

		private bool rtk_pass = false;

		public Asicsigner( IContainer container,  string rtk) {
			// The component is added to the container before anything else. A container that is
			// later disposed therefore also disposes this component, even if the license steps
			// below throw out of the constructor.
			if (container != null) container.Add(this);
			sbx220w.c.L();
			try {
				// syncObj must exist before Qay is built, because Qay receives it and the Fire
				// methods lock on the same instance.
				syncObj = new Object();
				obj = new sbx220w.Qay(this, syncObj);
				// These calls use the same members the property setters call. They apply the
				// values that the DefaultValue attributes declare for AutoValidateSignatures,
				// Extended, FIPSMode, IgnoreChainValidationErrors, InputFile, OfflineMode,
				// OutputFile, OutputPath, Profile, SourceFiles, TimestampServer and
				// ValidationMoment. The Windows Forms designer does not write out a property whose
				// value equals its DefaultValue. Changing one side without the other makes a
				// designed form load with a different value. QJ is the member the RevocationCheck
				// setter calls with the enum cast to int.
				obj.Qp(false);
				obj.Z(false);
				((sbx220w.zp) obj).d(false);
				obj.QT(false);
				obj.b("");
				obj.Qc(false);
				obj.Qy("");
				((sbx220w.QvD) obj).d("");
				obj.QH("");
				obj.QJ(1);
				obj.C("");
				obj.Qa("");
				obj.Qv("");
			}	catch (sbx220w.zi e) {
			}

			// Exactly one license branch runs. When Qyy.H() is true, none of the others run and
			// rtk stays null.
			if (sbx220w.Qyy.H()) {
				rtk_pass = true;
			}	else
			if (rtk != null) {
				// A key passed to the constructor is stored and handed to f.L immediately, and
				// rtk_pass is set, so the first method call does not call f.L again. The key is
				// also passed to c.A.
				this.rtk = rtk;
			 	sbx220w.f.L(911, typeof(Asicsigner), rtk);
			 	rtk_pass = true;
			 	sbx220w.c.A(rtk);
			}	else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode
					== LicenseUsageMode.Runtime)
			{
				// This branch is reached only when GetHttpContext returns non-null and
				// LicenseManager reports runtime usage. The global CurrentContext is swapped for
				// an O instance while Validate runs. Locking typeof(LicenseManager) serialises the
				// swap with other code that locks the same type object. Any exception from
				// Validate is discarded, so this branch never fails construction, and lob stays
				// null.
				lock (typeof(LicenseManager))
				{
					LicenseContext cur = LicenseManager.CurrentContext;
					try{
						LicenseManager.CurrentContext = new O();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Asicsigner), this);
					}
					catch (Exception e){
						
					}
					finally{
						// UnlockContext must run before CurrentContext is restored, because
						// LicenseManager rejects a CurrentContext assignment while the context is
						// locked. The unlock must also use the same licenseManagerLock key given
						// to LockContext. Being in finally, the previous context comes back even
						// when Validate throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = cur;
					}
				}
			} else	{
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// which fails the constructor. The returned License is kept in lob so MyDispose
				// can release it.
				lob = LicenseManager.Validate(typeof(Asicsigner), this);
			}
		}

		private void MyDispose() {
			// lob is nulled after disposal, so a second Dispose call does not dispose it again.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			// obj is not cleared, so every Dispose call reaches obj.Dispose.
			if (obj != null)
			obj.Dispose();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned at once, with no further calls.
				if (rtk != null && rtk.Length > 0)
				return rtk;
				// f.S is tried only while rtk is null or empty. Any exception it throws is
				// discarded, and rtk may remain null.
				try {
					int i = 0;
					rtk = f.S(911,typeof(Asicsigner), ref i);
				}
				catch (Exception){}
				// Only a non-empty result is passed on to c.A.
				if (!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
				// The getter never returns null. An empty string means no key could be obtained.
				return rtk == null ? "" : rtk;
			}
			set {
				// "-" is the only value that clears the stored key, and it passes "" to c.A. Null
				// or "" is ignored and the previous key is kept. rtk_pass is not reset, so
				// clearing the key does not make f.L run again.
				if (value == "-") {
					rtk = null;
					sbx220w.c.A("");
				}
				else if (value != null && value.Length > 0) {
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}
		
		/// <summary>
		/// base.Dispose runs in finally, so removal from the container and the Disposed event still
		/// happen when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutAsicsignerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		public string About {
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			// The setter discards any value, so assigning About has no effect.
			set {
			}
		}

		// **********  Javadocs for events:

		///<summary> Allows to work with underlying SBB component. </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		// places a copy of the params to a public Struct, invokes OnSupercoreIntercept event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				AsicsignerSupercoreInterceptEventArgs e = new AsicsignerSupercoreInterceptEventArgs();
				// Charset is copied from obj.IP() each time the event fires, so every args object
				// reflects the value at that moment.
				e.@Charset = obj.IP();
				e.@_opId = opId;
				e.@_id = id;
				e.@_obj = sbbObj;
				try {
				// When InvokeThrough holds a Control whose InvokeRequired is true, the handler is
				// queued onto that control's thread with BeginInvoke. This thread then waits: it
				// loops on IsCompleted, calling zz.H with syncObj and 10 between checks, and
				// finishes with EndInvoke. syncObj stays locked for the whole wait. It is the same
				// object passed to Qay in the constructor. Otherwise the handler runs
				// synchronously on the calling thread. Every Fire method below follows this
				// pattern.
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnSupercoreIntercept(this, e);
				}	catch(Exception e_) {
					// A handler exception never leaves this method as itself. It is wrapped in a
					// zi with code -1 and a message that names the event. OnError is then raised
					// directly on the current thread, not marshalled through InvokeThrough even
					// when that is set. Finally the wrapped error goes to obj.f. If the OnError
					// handler throws in turn, that exception escapes from here and obj.f is not
					// called.
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> Fires when there is a need to download a chain element from an online source. </summary>
		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		// places a copy of the params to a public Struct, invokes OnChainElementDownload event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind,  string certRDN,  string CACertRDN,  string location,  int[] action) {
			if (OnChainElementDownload != null) {
				AsicsignerChainElementDownloadEventArgs e = new AsicsignerChainElementDownloadEventArgs();
				e.@Charset = obj.IP();
				e.@_Kind = kind;
				e.@_CertRDN = certRDN;
				e.@_CACertRDN = CACertRDN;
				e.@_Location = location;
				// action is a one-element array that the caller reads back after return. action[0]
				// is read outside the try, so a null or empty array throws before any handler
				// runs.
				e.@_Action = action[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnChainElementDownload, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnChainElementDownload(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				// This write-back sits after the try/catch, so it runs whether the handler
				// returned or threw. A change the handler made before throwing is still returned.
				// With no handler subscribed, the whole block is skipped and the caller's array
				// keeps its value.
				int action_ = e.@_Action;
				action[0] = action_;
			}
		}
		///<summary> Fires when an element required to validate the chain was not located. </summary>
		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		// places a copy of the params to a public Struct, invokes OnChainElementNeeded event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind,  string certRDN,  string CACertRDN) {
			if (OnChainElementNeeded != null) {
				AsicsignerChainElementNeededEventArgs e = new AsicsignerChainElementNeededEventArgs();
				e.@Charset = obj.IP();
				e.@_Kind = kind;
				e.@_CertRDN = certRDN;
				e.@_CACertRDN = CACertRDN;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnChainElementNeeded, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnChainElementNeeded(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature. </summary>
		[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		// places a copy of the params to a public Struct, invokes OnChainElementStore event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind,  byte[] body,  string[] URI) {
			if (OnChainElementStore != null) {
				AsicsignerChainElementStoreEventArgs e = new AsicsignerChainElementStoreEventArgs();
				e.@Charset = obj.IP();
				e.@_Kind = kind;
				e.@_Body = body;
				// URI is an in/out slot like action in the download event. URI[0] must exist, and
				// the handler's value is copied back below even after a handler error.
				e.@_URI = URI[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnChainElementStore, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnChainElementStore(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ChainElementStore event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				string URI_ = e.@_URI;
				URI[0] = URI_;
			}
		}
		///<summary> Reports the completion of a certificate chain validation. </summary>
		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		// places a copy of the params to a public Struct, invokes OnChainValidated event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index,  string subjectRDN,  int validationResult,  int validationDetails) {
			if (OnChainValidated != null) {
				AsicsignerChainValidatedEventArgs e = new AsicsignerChainValidatedEventArgs();
				e.@Charset = obj.IP();
				e.@_Index = index;
				e.@_SubjectRDN = subjectRDN;
				e.@_ValidationResult = validationResult;
				e.@_ValidationDetails = validationDetails;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnChainValidated, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnChainValidated(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ChainValidated event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> This event is fired multiple times during chain validation to report various stages of the validation procedure. </summary>
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		// places a copy of the params to a public Struct, invokes OnChainValidationProgress event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind,  string certRDN,  string CACertRDN,  int[] action) {
			if (OnChainValidationProgress != null) {
				AsicsignerChainValidationProgressEventArgs e = new AsicsignerChainValidationProgressEventArgs();
				e.@Charset = obj.IP();
				e.@_EventKind = eventKind;
				e.@_CertRDN = certRDN;
				e.@_CACertRDN = CACertRDN;
				e.@_Action = action[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnChainValidationProgress, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnChainValidationProgress(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				int action_ = e.@_Action;
				action[0] = action_;
			}
		}
		///<summary> This event is fired when the container has been loaded into memory. </summary>
		[Description("This event is fired when the container has been loaded into memory.")]
		public event OnContainerLoadedHandler OnContainerLoaded;
		// places a copy of the params to a public Struct, invokes OnContainerLoaded event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireContainerLoaded(bool[] cancel) {
			if (OnContainerLoaded != null) {
				AsicsignerContainerLoadedEventArgs e = new AsicsignerContainerLoadedEventArgs();
				e.@Charset = obj.IP();
				// cancel[0] is read before the handler and written back after it, including when
				// the handler threw. A handler that sets Cancel and then fails still has its
				// Cancel honoured.
				e.@_Cancel = cancel[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnContainerLoaded, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnContainerLoaded(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ContainerLoaded event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool cancel_ = e.@_Cancel;
				cancel[0] = cancel_;
			}
		}
		///<summary> Information about any errors that occur during signing or archiving. </summary>
		[Description("Information about any errors that occur during signing or archiving.")]
		public event OnErrorHandler OnError;
		// places a copy of the params to a public Struct, invokes OnError event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode,  string description) {
			if (OnError != null) {
				AsicsignerErrorEventArgs e = new AsicsignerErrorEventArgs();
				e.@Charset = obj.IP();
				e.@_ErrorCode = errorCode;
				e.@_Description = description;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnError, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnError(this, e);
				}	catch(Exception e_) {
					// A failing OnError handler does not raise OnError again, which would re-enter
					// the same handler. The wrapped error goes straight to obj.f.
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the Error event handler: " + e_.Message);
					obj.f(e__);
					
				}
			}
		}
		///<summary> Handles remote or external signing initiated by the SignExternal method or other source. </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		// places a copy of the params to a public Struct, invokes OnExternalSign event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId,  string hashAlgorithm,  string pars,  string data,  string[] signedData) {
			if (OnExternalSign != null) {
				AsicsignerExternalSignEventArgs e = new AsicsignerExternalSignEventArgs();
				e.@Charset = obj.IP();
				e.@_OperationId = operationId;
				e.@_HashAlgorithm = hashAlgorithm;
				e.@_Pars = pars;
				e.@_Data = data;
				// signedData[0] carries the handler's result back to the caller. It is copied back
				// even when the handler threw, so the caller may receive whatever was set before
				// the failure.
				e.@_SignedData = signedData[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnExternalSign, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnExternalSign(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the ExternalSign event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				string signedData_ = e.@_SignedData;
				signedData[0] = signedData_;
			}
		}
		///<summary> Signifies the start of a file extraction process. </summary>
		[Description("Signifies the start of a file extraction process.")]
		public event OnFileExtractionStartHandler OnFileExtractionStart;
		// places a copy of the params to a public Struct, invokes OnFileExtractionStart event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileExtractionStart(string fileName,  long fileSize,  string modDate,  bool[] extract,  string[] destFile) {
			if (OnFileExtractionStart != null) {
				AsicsignerFileExtractionStartEventArgs e = new AsicsignerFileExtractionStartEventArgs();
				e.@Charset = obj.IP();
				e.@_FileName = fileName;
				e.@_FileSize = fileSize;
				e.@_ModDate = modDate;
				// extract and destFile are both in/out. Each must be a non-null array with at
				// least one element, and both are written back after the handler.
				e.@_Extract = extract[0];
				e.@_DestFile = destFile[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnFileExtractionStart, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnFileExtractionStart(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool extract_ = e.@_Extract;
				extract[0] = extract_;
				string destFile_ = e.@_DestFile;
				destFile[0] = destFile_;
			}
		}
		///<summary> This event notifies the application about an underlying control flow event. </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		// places a copy of the params to a public Struct, invokes OnNotification event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID,  string eventParam) {
			if (OnNotification != null) {
				AsicsignerNotificationEventArgs e = new AsicsignerNotificationEventArgs();
				e.@Charset = obj.IP();
				e.@_EventID = eventID;
				e.@_EventParam = eventParam;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnNotification, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnNotification(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the Notification event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> Signifies the start of signature validation. </summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		// places a copy of the params to a public Struct, invokes OnSignatureFound event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index,  string issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  bool certFound,  bool[] validateSignature,  bool[] validateChain) {
			if (OnSignatureFound != null) {
				AsicsignerSignatureFoundEventArgs e = new AsicsignerSignatureFoundEventArgs();
				e.@Charset = obj.IP();
				e.@_Index = index;
				e.@_IssuerRDN = issuerRDN;
				e.@_SerialNumber = serialNumber;
				e.@_SubjectKeyID = subjectKeyID;
				e.@_CertFound = certFound;
				e.@_ValidateSignature = validateSignature[0];
				e.@_ValidateChain = validateChain[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnSignatureFound, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnSignatureFound(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the SignatureFound event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool validateSignature_ = e.@_ValidateSignature;
				validateSignature[0] = validateSignature_;
				bool validateChain_ = e.@_ValidateChain;
				validateChain[0] = validateChain_;
			}
		}
		///<summary> Marks the completion of the signature validation routine. </summary>
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		// places a copy of the params to a public Struct, invokes OnSignatureValidated event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index,  string issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  int validationResult) {
			if (OnSignatureValidated != null) {
				AsicsignerSignatureValidatedEventArgs e = new AsicsignerSignatureValidatedEventArgs();
				e.@Charset = obj.IP();
				e.@_Index = index;
				e.@_IssuerRDN = issuerRDN;
				e.@_SerialNumber = serialNumber;
				e.@_SubjectKeyID = subjectKeyID;
				e.@_ValidationResult = validationResult;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnSignatureValidated, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnSignatureValidated(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the SignatureValidated event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> Signifies the start of a timestamp validation routine. </summary>
		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		// places a copy of the params to a public Struct, invokes OnTimestampFound event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index,  string issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  bool certFound,  bool[] validateTimestamp,  bool[] validateChain) {
			if (OnTimestampFound != null) {
				AsicsignerTimestampFoundEventArgs e = new AsicsignerTimestampFoundEventArgs();
				e.@Charset = obj.IP();
				e.@_Index = index;
				e.@_IssuerRDN = issuerRDN;
				e.@_SerialNumber = serialNumber;
				e.@_SubjectKeyID = subjectKeyID;
				e.@_CertFound = certFound;
				e.@_ValidateTimestamp = validateTimestamp[0];
				e.@_ValidateChain = validateChain[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTimestampFound, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTimestampFound(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TimestampFound event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool validateTimestamp_ = e.@_ValidateTimestamp;
				validateTimestamp[0] = validateTimestamp_;
				bool validateChain_ = e.@_ValidateChain;
				validateChain[0] = validateChain_;
			}
		}
		///<summary> Fires when the component is ready to request a timestamp from an external TSA. </summary>
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;
		// places a copy of the params to a public Struct, invokes OnTimestampRequest event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA,  string timestampRequest,  string[] timestampResponse,  bool[] suppressDefault) {
			if (OnTimestampRequest != null) {
				AsicsignerTimestampRequestEventArgs e = new AsicsignerTimestampRequestEventArgs();
				e.@Charset = obj.IP();
				e.@_TSA = TSA;
				e.@_TimestampRequest = timestampRequest;
				// timestampResponse and suppressDefault are written back to the caller's arrays
				// after the handler, on success or failure.
				e.@_TimestampResponse = timestampResponse[0];
				e.@_SuppressDefault = suppressDefault[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTimestampRequest, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTimestampRequest(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TimestampRequest event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				string timestampResponse_ = e.@_TimestampResponse;
				timestampResponse[0] = timestampResponse_;
				bool suppressDefault_ = e.@_SuppressDefault;
				suppressDefault[0] = suppressDefault_;
			}
		}
		///<summary> Reports the completion of the timestamp validation routine. </summary>
		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		// places a copy of the params to a public Struct, invokes OnTimestampValidated event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index,  string issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  string time,  int validationResult,  int chainValidationResult,  int chainValidationDetails) {
			if (OnTimestampValidated != null) {
				AsicsignerTimestampValidatedEventArgs e = new AsicsignerTimestampValidatedEventArgs();
				e.@Charset = obj.IP();
				e.@_Index = index;
				e.@_IssuerRDN = issuerRDN;
				e.@_SerialNumber = serialNumber;
				e.@_SubjectKeyID = subjectKeyID;
				e.@_Time = time;
				e.@_ValidationResult = validationResult;
				e.@_ChainValidationResult = chainValidationResult;
				e.@_ChainValidationDetails = chainValidationDetails;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTimestampValidated, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTimestampValidated(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TimestampValidated event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> Fires when a remote TLS party requests a client certificate. </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		// places a copy of the params to a public Struct, invokes OnTLSCertNeeded event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host,  string CANames) {
			if (OnTLSCertNeeded != null) {
				AsicsignerTLSCertNeededEventArgs e = new AsicsignerTLSCertNeededEventArgs();
				e.@Charset = obj.IP();
				e.@_Host = host;
				e.@_CANames = CANames;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTLSCertNeeded, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTLSCertNeeded(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}
		///<summary> This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance. </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		// places a copy of the params to a public Struct, invokes OnTLSCertValidate event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost,  string serverIP,  bool[] accept) {
			if (OnTLSCertValidate != null) {
				AsicsignerTLSCertValidateEventArgs e = new AsicsignerTLSCertValidateEventArgs();
				e.@Charset = obj.IP();
				e.@_ServerHost = serverHost;
				e.@_ServerIP = serverIP;
				e.@_Accept = accept[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTLSCertValidate, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTLSCertValidate(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool accept_ = e.@_Accept;
				accept[0] = accept_;
			}
		}
		///<summary> Fires when a TLS handshake with Host successfully completes. </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		// places a copy of the params to a public Struct, invokes OnTLSEstablished event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host,  string version,  string ciphersuite,  byte[] connectionId,  bool[] abort) {
			if (OnTLSEstablished != null) {
				AsicsignerTLSEstablishedEventArgs e = new AsicsignerTLSEstablishedEventArgs();
				e.@Charset = obj.IP();
				e.@_Host = host;
				e.@_Version = version;
				e.@_Ciphersuite = ciphersuite;
				e.@_ConnectionId = connectionId;
				e.@_Abort = abort[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTLSEstablished, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTLSEstablished(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TLSEstablished event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool abort_ = e.@_Abort;
				abort[0] = abort_;
			}
		}
		///<summary> Fires when a new TLS handshake is initiated, before the handshake commences. </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		// places a copy of the params to a public Struct, invokes OnTLSHandshake event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host,  bool[] abort) {
			if (OnTLSHandshake != null) {
				AsicsignerTLSHandshakeEventArgs e = new AsicsignerTLSHandshakeEventArgs();
				e.@Charset = obj.IP();
				e.@_Host = host;
				e.@_Abort = abort[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTLSHandshake, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTLSHandshake(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TLSHandshake event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
				bool abort_ = e.@_Abort;
				abort[0] = abort_;
			}
		}
		///<summary> Reports the graceful closure of a TLS connection. </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		// places a copy of the params to a public Struct, invokes OnTLSShutdown event handler
		// then assign back any outgoing params
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				AsicsignerTLSShutdownEventArgs e = new AsicsignerTLSShutdownEventArgs();
				e.@Charset = obj.IP();
				e.@_Host = host;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTLSShutdown, new object[] {
							this,  e });
						while(!async.IsCompleted)
							sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(async);
					}
				}
				else
				OnTLSShutdown(this, e);
				}	catch(Exception e_) {
					sbx220w.zi e__ = new sbx220w.zi(e_, -1, "An unhandled error occurred in the TLSShutdown event handler: " + e_.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs ee = new AsicsignerErrorEventArgs();
						ee._ErrorCode = e__.p();
						ee._Description = e__.W();
						OnError(this, ee);
					}
					obj.f(e__);
				}
			}
		}


	///<summary> Fires when there is a need to download a chain element from an online source. </summary>
	public delegate void OnChainElementDownloadHandler(object sender, AsicsignerChainElementDownloadEventArgs e);
	///<summary> Fires when an element needed to validate the chain could not be found. </summary>
	public delegate void OnChainElementNeededHandler(object sender, AsicsignerChainElementNeededEventArgs e);
	///<summary> This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature. </summary>
	public delegate void OnChainElementStoreHandler(object sender, AsicsignerChainElementStoreEventArgs e);
	///<summary> Reports the completion of a certificate chain validation. </summary>
	public delegate void OnChainValidatedHandler(object sender, AsicsignerChainValidatedEventArgs e);
	///<summary> This event is fired multiple times during chain validation to report various stages of the validation procedure. </summary>
	public delegate void OnChainValidationProgressHandler(object sender, AsicsignerChainValidationProgressEventArgs e);
	///<summary> This event is fired when the container has been loaded into memory. </summary>
	public delegate void OnContainerLoadedHandler(object sender, AsicsignerContainerLoadedEventArgs e);
	///<summary> Information about any errors that occur during signing or archiving. </summary>
	public delegate void OnErrorHandler(object sender, AsicsignerErrorEventArgs e);
	///<summary> Handles remote or external signing initiated by the SignExternal method or other source. </summary>
	public delegate void OnExternalSignHandler(object sender, AsicsignerExternalSignEventArgs e);
	///<summary> Signifies the start of a file extraction process. </summary>
	public delegate void OnFileExtractionStartHandler(object sender, AsicsignerFileExtractionStartEventArgs e);
	///<summary> This event notifies the application about an underlying control flow event. </summary>
	public delegate void OnNotificationHandler(object sender, AsicsignerNotificationEventArgs e);
	///<summary> Signifies the start of signature validation. </summary>
	public delegate void OnSignatureFoundHandler(object sender, AsicsignerSignatureFoundEventArgs e);
	///<summary> Marks the completion of the signature validation routine. </summary>
	public delegate void OnSignatureValidatedHandler(object sender, AsicsignerSignatureValidatedEventArgs e);
	///<summary> Allows to work with underlying SBB component. </summary>
	public delegate void OnSupercoreInterceptHandler(object sender, AsicsignerSupercoreInterceptEventArgs e);
	///<summary> Fires when a remote TLS party requests a client certificate. </summary>
	public delegate void OnTLSCertNeededHandler(object sender, AsicsignerTLSCertNeededEventArgs e);
	///<summary> This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance. </summary>
	public delegate void OnTLSCertValidateHandler(object sender, AsicsignerTLSCertValidateEventArgs e);
	///<summary> Fires when a TLS handshake with Host successfully completes. </summary>
	public delegate void OnTLSEstablishedHandler(object sender, AsicsignerTLSEstablishedEventArgs e);
	///<summary> Fires when a new TLS handshake is initiated, before the handshake commences. </summary>
	public delegate void OnTLSHandshakeHandler(object sender, AsicsignerTLSHandshakeEventArgs e);
	///<summary> Reports the graceful closure of a TLS connection. </summary>
	public delegate void OnTLSShutdownHandler(object sender, AsicsignerTLSShutdownEventArgs e);
	///<summary> Signifies the start of a timestamp validation routine. </summary>
	public delegate void OnTimestampFoundHandler(object sender, AsicsignerTimestampFoundEventArgs e);
	///<summary> Fires when the component is ready to request a timestamp from an external TSA. </summary>
	public delegate void OnTimestampRequestHandler(object sender, AsicsignerTimestampRequestEventArgs e);
	///<summary> Marks the completion of the timestamp validation routine. </summary>
	public delegate void OnTimestampValidatedHandler(object sender, AsicsignerTimestampValidatedEventArgs e);
	///<summary> If set to a valid Control, all event calls are synchronized through it. </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public System.Windows.Forms.Control InvokeThrough {
			// When this is null, or the control does not report InvokeRequired (for example
			// because its handle has not been created yet), handlers run on whichever thread fires
			// the event.
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}
		private System.Windows.Forms.Control invoker;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get { return ((sbx220w.zp) obj).O(); }
			set { ((sbx220w.zp) obj).a(value); }
		}
	///<summary>The certificates that must be rejected as trust anchors.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("The certificates that must be rejected as trust anchors.")]
		public CertificateList BlockedCertificates {
			get {
				try {
					sbx220w.QnT v = obj.iP();
					// Every read builds a new CertificateList over the object from iP, so two
					// reads are not reference-equal even when they wrap the same list. A null from
					// iP yields null. List properties that have setters pass false as the second
					// argument, and getter-only lists (Certificates, CRLs, Files, OCSPs,
					// Signatures, Timestamps, TLSServerChain) pass true.
					return v == null ? null : new CertificateList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					// List properties wrap zi in SecureBlackboxException. Scalar and settings
					// properties use SecureBlackboxAsicsignerException instead, so callers
					// catching one type miss the other.
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					// The wrapper is unwrapped through GetUnderlyingObject and cast to QnT. Null
					// is forwarded as null rather than as an empty list.
					obj.QG(value == null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>A collection of certificates included in the electronic signature.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("A collection of certificates included in the electronic signature.")]
		public CertificateList Certificates {
			get {
				try {
					sbx220w.QnT v = obj.ih();
					return v == null ? null : new CertificateList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		public CRLList CRLs {
			get {
				try {
					sbx220w.Qnv v = obj.ik();
					return v == null ? null : new CRLList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Provides access to external signing and DC parameters.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("ASiCSigner")]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					sbx220w.QOQ v = obj.iT();
					return v == null ? null : new ExternalCrypto(v);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			// Returning false keeps the designer from writing ExternalCrypto into generated code,
			// despite the Content visibility. NewSignature, Proxy, SocketSettings and TLSSettings
			// follow the same rule.
			return false;
		}

	///<summary>Lists all files contained in the container.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Lists all files contained in the container.")]
		public ArchivedFileList Files {
			get {
				try {
					sbx220w.Qfp v = ((QvD)obj).l();
					return v == null ? null : new ArchivedFileList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Additional certificates for chain validation.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates {
			get {
				try {
					sbx220w.QnT v = obj.ii();
					return v == null ? null : new CertificateList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					obj.QO(value == null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Additional CRLs for chain validation.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs {
			get {
				try {
					sbx220w.Qnv v = obj.iV();
					return v == null ? null : new CRLList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					obj.Qw(value == null ? null : (sbx220w.Qnv) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Additional OCSP responses for chain validation.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					sbx220w.QnH v = obj.iR();
					return v == null ? null : new OCSPResponseList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					obj.Qr(value == null ? null : (sbx220w.QnH) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Provides access to new signature properties.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Provides access to new signature properties.")]
		public ASiCSignature NewSignature {
			get {
				try {
					sbx220w.QvL v = obj.U();
					return v == null ? null : new ASiCSignature(v);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeNewSignature() {
			return false;
		}

	///<summary>A collection of OCSP responses embedded into the signature.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("A collection of OCSP responses embedded into the signature.")]
		public OCSPResponseList OCSPs {
			get {
				try {
					sbx220w.QnH v = obj.@in();
					return v == null ? null : new OCSPResponseList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>The proxy server settings.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("ASiCSigner")]
		[Description("The proxy server settings.")]
		public ProxySettings Proxy {
			get {
				try {
					sbx220w.Dv v = obj.im();
					return v == null ? null : new ProxySettings(v);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

	///<summary>Contains the list of signatures included in the ASiC container.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Contains the list of signatures included in the ASiC container.")]
		public ASiCSignatureList Signatures {
			get {
				try {
					sbx220w.Qvi v = obj.p();
					return v == null ? null : new ASiCSignatureList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>The certificate to be used for signing.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("The certificate to be used for signing.")]
		public Certificate SigningCertificate {
			get {
				try {
					sbx220w.Qnc v = obj.ig();
					return v == null ? null : new Certificate(v);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
			set {
				try {
					obj.Qf(value == null ? null : value.Unwrap());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			// SigningCertificate is serialised only when one is set. The check goes through the
			// getter, so a zi there surfaces as SecureBlackboxAsicsignerException during
			// serialisation.
			return !(SigningCertificate == null);
		}

	///<summary>The signing certificate chain.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("The signing certificate chain.")]
		public CertificateList SigningChain {
			get {
				try {
					sbx220w.QnT v = obj.iy();
					return v == null ? null : new CertificateList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					obj.QU(value == null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Manages network connection settings.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("ASiCSigner")]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx220w.Db v = obj.iB();
					return v == null ? null : new SocketSettings(v);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

	///<summary>Contains a collection of timestamps for the processed document.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Contains a collection of timestamps for the processed document.")]
		public TimestampInfoList Timestamps {
			get {
				try {
					sbx220w.@in v = obj.iE();
					return v == null ? null : new TimestampInfoList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>The TLS client certificate chain.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("The TLS client certificate chain.")]
		public CertificateList TLSClientChain {
			get {
				try {
					sbx220w.QnT v = obj.@is();
					return v == null ? null : new CertificateList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					obj.QK(value == null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>The TLS server's certificate chain.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("The TLS server's certificate chain.")]
		public CertificateList TLSServerChain {
			get {
				try {
					sbx220w.QnT v = obj.iQ();
					return v == null ? null : new CertificateList(v, true, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}

	///<summary>Manages TLS layer settings.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("ASiCSigner")]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings {
			get {
				try {
					sbx220w.zQ v = obj.iC();
					return v == null ? null : new TLSSettings(v);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxAsicsignerException(ze);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}
	///<summary>A list of trusted certificates for chain validation.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates {
			get {
				try {
					sbx220w.QnT v = obj.@if();
					return v == null ? null : new CertificateList(v, false, 0);
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
			set {
				try {
					obj.Qn(value == null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ze) {
					throw new SecureBlackboxException(ze);
				}
			}
		}
		
	///<summary>Specifies whether ASiCSigner should validate any present signatures when the document is opened.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Specifies whether ASiCSigner should validate any present signatures when the document is opened.")]
	[DefaultValue(false)]
	public bool AutoValidateSignatures {
		get {
			try {
				return obj.iL();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Qp(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Specifies the type of ASiC signature.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Specifies the type of ASiC signature.")]
	[DefaultValue(false)]
	public bool Extended {
		get {
			try {
				// The getter reads through QvD.J while the setter calls obj.Z. The constructor's
				// Z(false) is the same setter call, so the two must be kept in step.
				return ((QvD) obj).J();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Z(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Reserved.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Reserved.")]
	[DefaultValue(false)]
	public bool FIPSMode {
		get {
			try {
				// Three members share the name d: zp.d(bool) for FIPSMode, QvD.d(string) for
				// OutputPath, and obj.d(byte[]) for SourceBytes. The casts and the argument types
				// pick among them, so keep the casts when editing these calls.
				return ((sbx220w.zp) obj).d();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				((sbx220w.zp) obj).d(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Makes the component tolerant to chain validation errors.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Makes the component tolerant to chain validation errors.")]
	[DefaultValue(false)]
	public bool IgnoreChainValidationErrors {
		get {
			try {
				return obj.iO();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.QT(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Use this property to pass the input to component in the byte array form.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("ASiCSigner")]
		[Description("Use this property to pass the input to component in the byte array form.")]
	public byte[] InputBytes {
		get {
			try {
				return ((sbx220w.xr) obj).O();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				// The array is cloned before it is handed over, so later changes to the caller's
				// array do not reach the component. Null is passed through as null.
				obj.x((value == null) ? null : (byte[]) value.Clone());
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>A path to the ASiC container to process.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("A path to the ASiC container to process.")]
	[DefaultValue("")]
	public string InputFile {
		get {
			try {
				// The getter reads through the xr cast, while the setter calls b on obj directly.
				// The constructor's b("") is that same setter call.
				return ((sbx220w.xr) obj).C();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.b(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>A stream containing ASiC data.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("ASiCSigner")]
		[Description("A stream containing ASiC data.")]
		[DefaultValue(null)]
	public System.IO.Stream InputStream {
		get {
			try {
				return obj.Q();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.i(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Switches the component to the offline mode.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Switches the component to the offline mode.")]
	[DefaultValue(false)]
	public bool OfflineMode {
		get {
			try {
				return obj.iw();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Qc(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Use this property to read the output the component object has produced.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("ASiCSigner")]
		[Description("Use this property to read the output the component object has produced.")]
	public byte[] OutputBytes {
		get {
			try {
				return ((sbx220w.xr) obj).E();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>The file where the signed data will be saved.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("The file where the signed data will be saved.")]
	[DefaultValue("")]
	public string OutputFile {
		get {
			try {
				return obj.a();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Qy(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>A local path to extract the files to.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("A local path to extract the files to.")]
	[DefaultValue("")]
	public string OutputPath {
		get {
			try {
				// OutputPath is read and written through QvD, unlike OutputFile, which goes
				// through obj directly.
				return ((QvD) obj).U();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				((QvD) obj).d(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>The stream where the container will be saved.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("ASiCSigner")]
		[Description("The stream where the container will be saved.")]
		[DefaultValue(null)]
	public System.IO.Stream OutputStream {
		get {
			try {
				return ((sbx220w.xr) obj).x();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.QQ(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Specifies a pre-defined profile to apply when creating the signature.")]
	[DefaultValue("")]
	public string Profile {
		get {
			try {
				return obj.ij();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.QH(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Specifies the kind(s) of revocation check to perform.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("Specifies the kind(s) of revocation check to perform.")]
	[DefaultValue(AsicsignerRevocationChecks.crcAuto)]
	public AsicsignerRevocationChecks RevocationCheck {
		get {
			try {
				// The int-to-enum cast is unchecked, so a value with no named member comes back as
				// a bare number rather than raising an error.
				return (AsicsignerRevocationChecks) obj.iD();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				// The enum is passed as its int value. The constructor's QJ(1) goes through this
				// same member.
				obj.QJ((int) value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Use this property to pass the content to sign in the byte array form.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("ASiCSigner")]
		[Description("Use this property to pass the content to sign in the byte array form.")]
	public byte[] SourceBytes {
		get {
			try {
				return obj.K();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				// The content is cloned as in InputBytes, so the caller can reuse its buffer after
				// assignment. Null is forwarded as null.
				obj.d((value == null) ? null : (byte[]) value.Clone());
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>The files to be packed into the container.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("The files to be packed into the container.")]
	[DefaultValue("")]
	public string SourceFiles {
		get {
			try {
				// SourceFiles is read through J and written through C. obj.C with no argument is
				// the SourceStream getter, a different member.
				return obj.J();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.C(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Use this property to specify the name of the file being signed if passing it via the SourceBytes property.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("ASiCSigner")]
		[Description("Use this property to specify the name of the file being signed if passing it via the SourceBytes property.")]
	public string SourceName {
		get {
			try {
				return obj.V();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.p(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>Use this property to pass the content to sign in the stream form.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("ASiCSigner")]
		[Description("Use this property to pass the content to sign in the stream form.")]
		[DefaultValue(null)]
	public System.IO.Stream SourceStream {
		get {
			try {
				// Here the parameterless C on obj returns the stream. The InputFile getter reaches
				// a different C through the xr cast.
				return obj.C();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Q(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>The address of the timestamping server.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("The address of the timestamping server.")]
	[DefaultValue("")]
	public string TimestampServer {
		get {
			try {
				return obj.ix();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Qa(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	///<summary>The time point at which signature validity is to be established.</summary>
	[Browsable(true)]
	[Category("ASiCSigner")]
	[Description("The time point at which signature validity is to be established.")]
	[DefaultValue("")]
	public string ValidationMoment {
		get {
			try {
				return obj.ia();
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
		set {
			try {
				obj.Qv(value);
			}
			catch (sbx220w.zi ze) {
				throw new SecureBlackboxAsicsignerException(ze);
			}
		}
	}
	}
}
