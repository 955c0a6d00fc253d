using ibe_core;
using System;
using System.ComponentModel;
using System.Security.Permissions;


#if !MONO
using System.Windows.Forms;
#endif

namespace nsoftware.InEDI {
	[LicenseProvider(typeof(ProfilemgrExtraValues))]



	[DefaultEvent("OnProperty")]
	public class Profilemgr: Component, IProfilemgrEvents {
		private ProfilemgrCore obj;
		private object syncObj;
		private string rtk;
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private License lob;

  public Profilemgr() : this(null,null) { }
	public Profilemgr(string rtk) : this(null,rtk) { }
	public Profilemgr(IContainer container) : this(container,null) { }

	private bool rtk_pass = false;
	public Profilemgr(IContainer container, string rtk) {
	if (container != null) container.Add(this);
	try {
		syncObj = new object();
		obj = new ProfilemgrCore(this, syncObj);
		obj.SetAsyncMDNURL("");
		obj.SetCreateDirStruct(true);
		obj.SetDataDir("");
		obj.SetEmail("");
		obj.SetOptionCompress(false);
		obj.SetOptionEncrypt(false);
		obj.SetOptionSign(false);
		obj.SetOrganization("");
		obj.SetRequestMDN(false);
		obj.SetRequestMDNSigned(true);
		obj.SetRequestMDNSynchronous(true);
		obj.SetRequireEncrypt(false);
		obj.SetRequireSign(false);
		obj.SetURL("");
	} catch (InEDIException ex) {}

	if (ibe160C.um.T()) {
		rtk_pass = true;
	} else if (rtk != null) {
		this.rtk = rtk;
		ibe160C.n.s(99, typeof(Profilemgr), rtk);
		rtk_pass = true;
	} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
		lock(typeof(LicenseManager)) {
			LicenseContext old_context = LicenseManager.CurrentContext;
			try {
				LicenseManager.CurrentContext = new ibe160C.f();
				LicenseManager.LockContext(licenseManagerLock);
				LicenseManager.Validate(typeof(Profilemgr), this);
			} catch (Exception) {
			} finally {
				LicenseManager.UnlockContext(licenseManagerLock);
				LicenseManager.CurrentContext = old_context;
			}
		}
	} else {
		lob = LicenseManager.Validate(typeof(Profilemgr), this);
	}

	}

	private void MyDispose() {
		if (lob != null) {
			 lob.Dispose();
			 lob = null;
		}
		if (obj != null) obj.Dispose();
	}

	[DefaultValue("")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false)]
	[Category("ProfileMgr")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		get {  if ( !(rtk == null || rtk.Length <= 0) ) return rtk;
		try {
			int status = 0;
			rtk = ibe160C.n.E(99, typeof(Profilemgr), ref status);
		} catch (Exception ex) {  }
		return rtk == null ? "" : rtk; }
		set {
			if (value != null && value.Length > 0) rtk = value;
			if (value == "-") rtk = null;
		}
	}

	protected override void Dispose(bool disposing) {
		try { MyDispose(); }
		finally { base.Dispose(disposing);  }
	}
	[DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
	[Description("Information about the component. Click to visit the product web page.")]
	[Editor(typeof(AboutProfilemgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[ParenthesizePropertyName(true)]
	public string About {
		get { return "EDI Integrator 2016 [Build 7259]"; }
		set {}
	}

	#region OnError
	public delegate void OnErrorHandler(object sender, ProfilemgrErrorEventArgs e);

	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			ProfilemgrErrorEventArgs e = new ProfilemgrErrorEventArgs();
			e.Charset = ((ibe160C.um)obj).GetCharset();
			e._ErrorCode = errorCode; e._Description = description;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					System.IAsyncResult asyncResult = invoker.BeginInvoke(OnError, new object[] { this, e });
					while (!asyncResult.IsCompleted)
						ibe160C.wx.J(syncObj, 10);
					invoker.EndInvoke(asyncResult);
					}
				}
				else OnError(this, e);
			} catch (Exception ex2) {
				InEDIException ex = new InEDIException(ex2, -1, "External application error: " + ex2.Message);
				obj.ProcessException(ex);
			}
		}
	}
	#endregion
	#region OnPartner
	public delegate void OnPartnerHandler(object sender, ProfilemgrPartnerEventArgs e);

	[Description("Fired when ListPartners is invoked.")]
	public event OnPartnerHandler OnPartner;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePartner(string partnerIdentifier, string partnerURL) {
		if (OnPartner != null) {
			ProfilemgrPartnerEventArgs e = new ProfilemgrPartnerEventArgs();
			e.Charset = ((ibe160C.um)obj).GetCharset();
			e._partnerIdentifier = partnerIdentifier; e._partnerURL = partnerURL;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					System.IAsyncResult asyncResult = invoker.BeginInvoke(OnPartner, new object[] { this, e });
					while (!asyncResult.IsCompleted)
						ibe160C.wx.J(syncObj, 10);
					invoker.EndInvoke(asyncResult);
					}
				}
				else OnPartner(this, e);
			} catch (Exception ex2) {
				InEDIException ex = new InEDIException(ex2, -1, "External application error: " + ex2.Message);
				if (OnError != null) {
					ProfilemgrErrorEventArgs e1 = new ProfilemgrErrorEventArgs();
					e1._ErrorCode = ex.Code;
					e1._Description = ex.Message;
					OnError(this, e1);
				}
				obj.ProcessException(ex);
			}
		}
	}
	#endregion
	#region OnPartnerDirectory
	public delegate void OnPartnerDirectoryHandler(object sender, ProfilemgrPartnerDirectoryEventArgs e);

	[Description("Fired before accessing partner.cfg of a trading partner.")]
	public event OnPartnerDirectoryHandler OnPartnerDirectory;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePartnerDirectory(string name, string[] directory) {
		if (OnPartnerDirectory != null) {
			ProfilemgrPartnerDirectoryEventArgs e = new ProfilemgrPartnerDirectoryEventArgs();
			e.Charset = ((ibe160C.um)obj).GetCharset();
			e._Name = name; e._Directory = directory[0];
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					System.IAsyncResult asyncResult = invoker.BeginInvoke(OnPartnerDirectory, new object[] { this, e });
					while (!asyncResult.IsCompleted)
						ibe160C.wx.J(syncObj, 10);
					invoker.EndInvoke(asyncResult);
					}
				}
				else OnPartnerDirectory(this, e);
			} catch (Exception ex2) {
				InEDIException ex = new InEDIException(ex2, -1, "External application error: " + ex2.Message);
				if (OnError != null) {
					ProfilemgrErrorEventArgs e1 = new ProfilemgrErrorEventArgs();
					e1._ErrorCode = ex.Code;
					e1._Description = ex.Message;
					OnError(this, e1);
				}
				obj.ProcessException(ex);
			}
			directory[0] = e._Directory;
		}
	}
	#endregion
	#region OnProperty
	public delegate void OnPropertyHandler(object sender, ProfilemgrPropertyEventArgs e);

	[Description("Fired when ListProperties is invoked.")]
	public event OnPropertyHandler OnProperty;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireProperty(string propName, string propValue) {
		if (OnProperty != null) {
			ProfilemgrPropertyEventArgs e = new ProfilemgrPropertyEventArgs();
			e.Charset = ((ibe160C.um)obj).GetCharset();
			e._propName = propName; e._propValue = propValue;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					System.IAsyncResult asyncResult = invoker.BeginInvoke(OnProperty, new object[] { this, e });
					while (!asyncResult.IsCompleted)
						ibe160C.wx.J(syncObj, 10);
					invoker.EndInvoke(asyncResult);
					}
				}
				else OnProperty(this, e);
			} catch (Exception ex2) {
				InEDIException ex = new InEDIException(ex2, -1, "External application error: " + ex2.Message);
				if (OnError != null) {
					ProfilemgrErrorEventArgs e1 = new ProfilemgrErrorEventArgs();
					e1._ErrorCode = ex.Code;
					e1._Description = ex.Message;
					OnError(this, e1);
				}
				obj.ProcessException(ex);
			}
		}
	}
	#endregion
	private System.Windows.Forms.Control invoker;
	/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
	[Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
	public System.Windows.Forms.Control InvokeThrough {
		get {
			return this.invoker;
		}
		set {
			this.invoker = value;
		}
	}
	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		get {
			return this.obj.GetSyncObject();
		}
		set {
			this.obj.SetSyncObject(value);
		}
	}
	#region EncryptionCert
	[Browsable(true), Category("ProfileMgr"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Certificate used for encryption or decryption."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public Certificate EncryptionCert {
		get {
			try { ibe160C.CertificateObject a = obj.GetEncryptionCert(); return a == null ? null : new Certificate(a); } catch (InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetEncryptionCert(value == null ? null : value.Unwrap()); } catch (InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	bool ShouldSerializeEncryptionCert() { return EncryptionCert != null; }
	#endregion
	#region SigningCert
	[Browsable(true), Category("ProfileMgr"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Certificate used for signing or signature validation."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public Certificate SigningCert {
		get {
			try { ibe160C.CertificateObject a = obj.GetSigningCert(); return a == null ? null : new Certificate(a); } catch (InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetSigningCert(value == null ? null : value.Unwrap()); } catch (InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	bool ShouldSerializeSigningCert() { return SigningCert != null; }
	#endregion
	#region SSLCert
	[Browsable(true), Category("ProfileMgr"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Certificate used for secure communication over SSL."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public Certificate SSLCert {
		get {
			try { ibe160C.CertificateObject a = obj.GetSSLCert(); return a == null ? null : new Certificate(a); } catch (InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetSSLCert(value == null ? null : value.Unwrap()); } catch (InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	bool ShouldSerializeSSLCert() { return SSLCert != null; }
	#endregion
	/// <summary>The URL for posting Async MDNs.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("The URL for posting Async MDNs."), DefaultValue("")]
	public string AsyncMDNURL {
		get {
			try { return obj.GetAsyncMDNURL(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetAsyncMDNURL(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Option to create file management directories.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Option to create file management directories."), DefaultValue(true)]
	public bool CreateDirStruct {
		get {
			try { return obj.GetCreateDirStruct(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetCreateDirStruct(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory that the ProfileMgr uses to store self and trading partner profiles.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("The directory that the ProfileMgr uses to store self and trading partner profiles."), DefaultValue("")]
	public string DataDir {
		get {
			try { return obj.GetDataDir(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetDataDir(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store deleted files.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store deleted files."), DefaultValue("")]
	public string DirDeleted {
		get {
			try { return obj.GetDirDeleted(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store incoming files.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store incoming files."), DefaultValue("")]
	public string DirIncoming {
		get {
			try { return obj.GetDirIncoming(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store log files.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store log files."), DefaultValue("")]
	public string DirLogs {
		get {
			try { return obj.GetDirLogs(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store outgoing files.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store outgoing files."), DefaultValue("")]
	public string DirOutgoing {
		get {
			try { return obj.GetDirOutgoing(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store files waiting for Async MDN.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store files waiting for Async MDN."), DefaultValue("")]
	public string DirPending {
		get {
			try { return obj.GetDirPending(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store files containing data to verify Async MDN.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store files containing data to verify Async MDN."), DefaultValue("")]
	public string DirPendingInfo {
		get {
			try { return obj.GetDirPendingInfo(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The directory used to store sent files.</summary>
	[Browsable(true), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The directory used to store sent files."), DefaultValue("")]
	public string DirSent {
		get {
			try { return obj.GetDirSent(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Your email address.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Your email address."), DefaultValue("")]
	public string Email {
		get {
			try { return obj.GetEmail(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetEmail(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to compress outgoing data.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to compress outgoing data."), DefaultValue(false)]
	public bool OptionCompress {
		get {
			try { return obj.GetOptionCompress(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetOptionCompress(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to encrypt outgoing data.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to encrypt outgoing data."), DefaultValue(false)]
	public bool OptionEncrypt {
		get {
			try { return obj.GetOptionEncrypt(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetOptionEncrypt(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to sign outgoing data.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to sign outgoing data."), DefaultValue(false)]
	public bool OptionSign {
		get {
			try { return obj.GetOptionSign(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetOptionSign(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The name of your, or your trading partner's organization.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("The name of your, or your trading partner's organization."), DefaultValue("")]
	public string Organization {
		get {
			try { return obj.GetOrganization(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetOrganization(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The number of partners found in DataDir .</summary>
	[Browsable(false), Category("ProfileMgr"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The number of partners found in DataDir ."), DefaultValue(0)]
	public int PartnerCount {
		get {
			try { return obj.GetPartnerCount(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to receive MDNs from trading partner.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to receive MDNs from trading partner."), DefaultValue(false)]
	public bool RequestMDN {
		get {
			try { return obj.GetRequestMDN(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetRequestMDN(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to request for signed MDNs.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to request for signed MDNs."), DefaultValue(true)]
	public bool RequestMDNSigned {
		get {
			try { return obj.GetRequestMDNSigned(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetRequestMDNSigned(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to request for synchronous MDNs.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to request for synchronous MDNs."), DefaultValue(true)]
	public bool RequestMDNSynchronous {
		get {
			try { return obj.GetRequestMDNSynchronous(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetRequestMDNSynchronous(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to receive encrypted messages.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to receive encrypted messages."), DefaultValue(false)]
	public bool RequireEncrypt {
		get {
			try { return obj.GetRequireEncrypt(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetRequireEncrypt(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>Preference to receive signed messages.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("Preference to receive signed messages."), DefaultValue(false)]
	public bool RequireSign {
		get {
			try { return obj.GetRequireSign(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetRequireSign(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}
	/// <summary>The URL for posting EDI data.</summary>
	[Browsable(true), Category("ProfileMgr"), Description("The URL for posting EDI data."), DefaultValue("")]
	public string URL {
		get {
			try { return obj.GetURL(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
		set {
			try { obj.SetURL(value); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
		}
	}

	public string Config(string configurationString) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		if (configurationString == "NodeID") { return ibe160C.J.m(); }
		try { return ((ibe160C.um)this.obj).Config(configurationString); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void DeleteProfile(string partnerOrganization) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.DeleteProfile(partnerOrganization); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public string GetProperty(string propName) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { return this.obj.GetProperty(propName); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public string GetTPInfo(string partnerOrganization) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { return this.obj.GetTPInfo(partnerOrganization); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void ListPartners() {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.ListPartners(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void ListProperties() {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.ListProperties(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void LoadProfile(string partnerOrganization) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.LoadProfile(partnerOrganization); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void Reset() {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.Reset(); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void SaveProfile(string partnerOrganization) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.SaveProfile(partnerOrganization); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
	public void SetProperty(string propName, string propValue) {
		if (!rtk_pass) { ibe160C.n.s(99, typeof(Profilemgr), rtk); rtk_pass = true; }
		try { this.obj.SetProperty(propName, propValue); } catch(InEDIException e) { throw new InEDIProfilemgrException(e); }
	}
}}
