using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core;


namespace nsoftware.SecureBlackbox
{
	/// <summary>
	///   The PasswordVault class provides cross-platform storage of encrypted passwords and other confidential application options.
	/// </summary>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/ItemTypes/*"/>
	public class PasswordVault : IDisposable, IKeyStoreEvents, ISupercoreEvents
	{
		private PasswordVault2 obj;
		private Object syncObj;
		private String rtk;
		private bool rtk_pass;
		/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Overload[1]/*"/>
		public PasswordVault() : this(null, null) { }
		/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Overload[2]/*"/>
		public PasswordVault(String rtk) : this(null, rtk) { }
		/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Overload[3]/*"/>
		public PasswordVault(System.ComponentModel.IContainer container) : this(container, null) { }
		private string asyncMethodName = "";
		/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Overload[4]/*"/>
		public PasswordVault(System.ComponentModel.IContainer container, String rtk)
		{
			// Registering with a designer container lets the container dispose this component
			// along with the others.
			if (container != null)
  			container.Add(new ContainerHandle(this));

			// Connects before obj is built, so PasswordVault2 and the later SetRtk calls have an
			// endpoint to talk to.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// Errors from the initial setters are swallowed, so construction does not fail on
			// them; if PasswordVault2 itself throws, obj stays null and every later member throws
			// NullReferenceException.
			try
			{
				syncObj = new Object();
				// obj and the events share syncObj, which is created here and never replaced.
				obj = new PasswordVault2(this, syncObj);
				// Each setter puts a documented property at its DefaultValue: Description,
				// EntryPassword, FIPSMode, Password, PlatformProtection and Title, in that order.
				obj.SetDescription("");
				obj.SetMasterKeyText("");
				obj.SetDirty(false);
				obj.SetPassword("");
				obj.SetDecrypted(false);
				obj.SetName("");
			}
			catch(SecureBlackboxErrorBase)
			{
			}


			// When FeatureFlags reports support, the instance is marked licensed at once and the
			// supplied key is neither stored nor passed to NeoOuterLayerEndpoint.
			if(FeatureFlags.IsSupported()) { rtk_pass = true; return; }
			// A null key leaves rtk_pass false, so the first public method call runs CheckLicense
			// with whatever rtk holds by then, which may be the value loaded by RuntimeLicense.
			if(rtk != null)
			{
				this.rtk = rtk;
				// Runs before rtk_pass is set, so a failing check leaves the instance unlicensed;
				// rtk is already stored at that point.
				RuntimeKeyStore.CheckLicense(411,typeof(PasswordVault),rtk);
				rtk_pass = true; 
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Disposes the licence object before obj; both are checked for null, so a second call only
		/// repeats obj.Dispose.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			// obj is not set to null after disposal, so members used afterwards still reach the
			// disposed object.
			if (obj != null) obj.Dispose();
		}

		/// <summary>Stores the license key for the component.</summary>
		/// <remarks><para>This property contains the run-time license key (also known as redistribution key) for this control.</para></remarks>
		/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/RuntimeLicense/*"/>
		[Browsable(false)]
		[Category("PasswordVault")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// A non-empty stored key wins; otherwise the store is asked on every read until it
			// yields a non-empty key.
			get
			{
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try
				{
					// needAttr is required by the call's ref signature and its result is not used
					// here.
					int needAttr = 0;
					rtk = RuntimeKeyStore.GetRuntimeLicense(411, typeof(PasswordVault), ref needAttr);
				}
				catch (System.Exception)
				{
				}
				if (!string.IsNullOrEmpty(rtk))
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				// Never returns null, which matches the empty DefaultValue used by the designer.
				return rtk != null ? rtk : "";
			}

			set
			{   
				// "-" clears the key both here and in the endpoint. Null and empty strings are
				// ignored, so they cannot be used to clear it.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// Setting a key does not reset rtk_pass. An instance that already passed the check
				// stays licensed, and one that has not yet passed is checked against this key on
				// its next call.
				if ((value != null) && (value.Length > 0)){
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// Only managed cleanup is done, and only when disposing is true. No finalizer is declared
		/// here, so a call with false does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
			  MyDispose();
			}
		}

  	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.Dispose/*"/>
		public void Dispose()
		{
			Dispose(true);
			// SuppressFinalize has no effect for this class itself, but it keeps the IDisposable
			// pattern correct for subclasses that add a finalizer.
			GC.SuppressFinalize(this);
		}
  /// <summary>Reports incoming commands from the SecureBlackbox server.</summary>
	/// <remarks>Allows to work with underlying SBB component.</remarks>
  /// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.SupercoreIntercept/EventSignature/*"/>
	[Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  public delegate void OnSupercoreInterceptHandler(object sender, PasswordVaultSupercoreInterceptEventArgs e);

  /// <summary>Fired when an encryption or decryption key for an entry is needed.</summary>
	/// <remarks>This event is fired to request an entry encryption/decryption key from the application.</remarks>
  /// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.EntryKeyNeeded/EventSignature/*"/>
	[Description("This event is fired to request an entry encryption/decryption key from the application.")]
  public event OnEntryKeyNeededHandler OnEntryKeyNeeded;
  public delegate void OnEntryKeyNeededHandler(object sender, PasswordVaultEntryKeyNeededEventArgs e);

  /// <summary>Fires to indicate an error condition.</summary>
	/// <remarks>Informs about errors during cryptographic operations.</remarks>
  /// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.Error/EventSignature/*"/>
	[Description("Informs about errors during cryptographic operations.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, PasswordVaultErrorEventArgs e);

  /// <summary>Fired when an encryption or decryption key is needed.</summary>
	/// <remarks>This event is fired to request a vault encryption/decryption key from the application.</remarks>
  /// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.KeyNeeded/EventSignature/*"/>
	[Description("This event is fired to request a vault encryption/decryption key from the application.")]
  public event OnKeyNeededHandler OnKeyNeeded;
  public delegate void OnKeyNeededHandler(object sender, PasswordVaultKeyNeededEventArgs e);

  /// <summary>Contains information on various notifications from the underlying control flow.</summary>
  /// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.Notification/EventSignature/*"/>
	[Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  public delegate void OnNotificationHandler(object sender, PasswordVaultNotificationEventArgs e);

  /// <summary>
  /// Raised from a worker thread by CreateNewAsync, not on the caller's thread.
  /// </summary>
  public event OnCreateNewCompletedHandler CreateNewCompleted;
  public delegate void OnCreateNewCompletedHandler(object sender, PasswordVaultAsyncCompletedEventArgs e);

	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	/// <remarks><para>This property allows to synchronize the calls to the component object with an application thread.</para></remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/SyncRoot/*"/>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public Object SyncRoot
	{
		// SyncRoot is stored by obj as its context; the syncObj passed at construction is a
		// separate object.
		get { return obj.GetContext(); }
		set { obj.SetContext(value); }
	}

	/// <summary>
	/// The Fire methods are called by obj to raise events and are hidden from IntelliSense. Each
	/// one does nothing when no handler is attached.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, String id, Object sbbObj)
	{
		if (OnSupercoreIntercept != null)
		{
			PasswordVaultSupercoreInterceptEventArgs e = new PasswordVaultSupercoreInterceptEventArgs();
			// Each event's Charset comes from obj.GetName(). This is set before the handler runs,
			// so handlers can decode string arguments the same way the component does.
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			// A handler exception never reaches obj as a thrown error. It is wrapped with code -1,
			// reported through OnError, and stored by obj.SetError.
			try
			{
			this.OnSupercoreIntercept(this, e);
			}
			catch(Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				// OnError is raised directly rather than through FireError, so an exception thrown
				// by the OnError handler here is not caught and escapes to obj.
				if (OnError != null)
				{
					PasswordVaultErrorEventArgs e2 = new PasswordVaultErrorEventArgs();
					e2._ErrorCode = _ex.GetErrorCode();
					e2._Description = _ex.GetDescription();
					this.OnError(this, e2);
				}
				obj.SetError(_ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEntryKeyNeeded(String entryName, bool[] cancel)
	{
		if (OnEntryKeyNeeded != null)
		{
			PasswordVaultEntryKeyNeededEventArgs e = new PasswordVaultEntryKeyNeededEventArgs();
			e.Charset = obj.GetName();
			e._EntryName = entryName;
			e._Cancel = cancel[0];
			try
			{
			this.OnEntryKeyNeeded(this, e);
			}
			catch(Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the EntryKeyNeeded event handler: " + ex.Message);
				if (OnError != null)
				{
					PasswordVaultErrorEventArgs e2 = new PasswordVaultErrorEventArgs();
					e2._ErrorCode = _ex.GetErrorCode();
					e2._Description = _ex.GetDescription();
					this.OnError(this, e2);
				}
				obj.SetError(_ex);
			}
			// Written back even when the handler threw, so a Cancel value set before the exception
			// is kept.
			cancel[0] = e._Cancel;
		}
	}

	/// <summary>
	/// Handler exceptions are not forwarded to OnError again, which would recurse; they are only
	/// stored by SetError.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, String description)
	{
		if (OnError != null)
		{
			PasswordVaultErrorEventArgs e = new PasswordVaultErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try
			{
			this.OnError(this, e);
			}
			catch(Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.SetError(_ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireKeyNeeded(bool[] cancel)
	{
		if (OnKeyNeeded != null)
		{
			PasswordVaultKeyNeededEventArgs e = new PasswordVaultKeyNeededEventArgs();
			e.Charset = obj.GetName();
			e._Cancel = cancel[0];
			try
			{
			this.OnKeyNeeded(this, e);
			}
			catch(Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the KeyNeeded event handler: " + ex.Message);
				if (OnError != null)
				{
					PasswordVaultErrorEventArgs e2 = new PasswordVaultErrorEventArgs();
					e2._ErrorCode = _ex.GetErrorCode();
					e2._Description = _ex.GetDescription();
					this.OnError(this, e2);
				}
				obj.SetError(_ex);
			}
			// Written back even when the handler threw, so a Cancel value set before the exception
			// is kept.
			cancel[0] = e._Cancel;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(String eventID, String eventParam)
	{
		if (OnNotification != null)
		{
			PasswordVaultNotificationEventArgs e = new PasswordVaultNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try
			{
			this.OnNotification(this, e);
			}
			catch(Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null)
				{
					PasswordVaultErrorEventArgs e2 = new PasswordVaultErrorEventArgs();
					e2._ErrorCode = _ex.GetErrorCode();
					e2._Description = _ex.GetDescription();
					this.OnError(this, e2);
				}
				obj.SetError(_ex);
			}
		}
	}

	/// <summary>A generic description of the vault.</summary>
	/// <remarks>This optional property can be set to a generic description for the vault.</remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Description/*"/>
	[Browsable(true)]
	[Description("The description of the vault.")]
	[Category("PasswordVault")]
	[DefaultValue("")]
	public string Description
	{
		get
		{
			try
			{
				return obj.GetDescription();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				obj.SetDescription(value);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Provides an encryption key for the current entry.</summary>
	/// <remarks><para>This property is used to set the encryption key used for protecting the current password entry. Either this property or <see cref="EntryPassword"/> must be set before an entry is added to or retrieved from the vault.</para>
	/// </remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/EntryKey/*"/>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Provides an encryption key for the current entry.")]
	[Category("PasswordVault")]
	public byte[] EntryKey
	{
		// The entry key is kept by obj as its master key. EntryKey and EntryPassword map to
		// MasterKey and MasterKeyText.
		get
		{
			try
			{
				return obj.GetMasterKey();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				// Cloned so that later changes to the caller's array do not reach obj; null is
				// passed through unchanged.
				obj.SetMasterKey(value != null ? (byte[]) value.Clone() : null);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Provides an encryption password for the current entry.</summary>
	/// <remarks><para>This property is used to set the encryption password used for protecting the current password entry. Either this property or <see cref="EntryKey"/> must be set before an entry is added to or retrieved from the vault.</para>
	/// </remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/EntryPassword/*"/>
	[DefaultValue("")]
	[Description("Provides an encryption password for the current entry.")]
	[Browsable(true)]
	[Category("PasswordVault")]
	public string EntryPassword
	{
		get
		{
			try
			{
				return obj.GetMasterKeyText();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				obj.SetMasterKeyText(value);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Reserved.</summary>
	/// <remarks>Reserved.</remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/FIPSMode/*"/>
	[Category("PasswordVault")]
	[DefaultValue(false)]
	[Description("Reserved.")]
	[Browsable(true)]
	public bool FIPSMode
	{
		// FIPSMode is backed by obj's Dirty flag, and the constructor sets it to false.
		get
		{
			try
			{
				return obj.GetDirty();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				obj.SetDirty(value);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Provides an encryption key for the vault.</summary>
	/// <remarks><para>This property is used to set the encryption key used for protecting the password vault. Either this property or <see cref="Password"/> must be set before vault entries are accessed.</para>
	/// </remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Key/*"/>
	[Description("Provides an encryption key for the vault.")]
	[Browsable(false)]
	[Category("PasswordVault")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] Key
	{
		get
		{
			try
			{
				return obj.GetKey();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				// Cloned for the same reason as EntryKey; the getter returns what obj.GetKey gives
				// without copying it here.
				obj.SetKey(value != null ? (byte[]) value.Clone() : null);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Provides an encryption password for the vault file.</summary>
	/// <remarks><para>This property is used to set the encryption key used for protecting the password vault. Either this property or <see cref="Key"/> must be set before vault entries are accessed.</para>
	/// </remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Password/*"/>
	[Category("PasswordVault")]
	[Description("Provides an encryption password for the vault file.")]
	[DefaultValue("")]
	[Browsable(true)]
	public string Password
	{
		get
		{
			try
			{
				return obj.GetPassword();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				obj.SetPassword(value);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Enables platform-based protection of the master key.</summary>
	/// <remarks><para>When set to true, this property subscribes the vault to the master key protection policy offered by the platform.</para>
	/// </remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/PlatformProtection/*"/>
	[Category("PasswordVault")]
	[DefaultValue(false)]
	[Browsable(true)]
	[Description("Enables platform-based protection of the master key.")]
	public bool PlatformProtection
	{
		// PlatformProtection is backed by obj's Decrypted flag, and the constructor sets it to
		// false.
		get
		{
			try
			{
				return obj.GetDecrypted();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				obj.SetDecrypted(value);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>A short title identifying the purpose of the vault.</summary>
	/// <remarks>This optional property can be set to further identify the vault's purpose.</remarks>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault/Title/*"/>
	[Category("PasswordVault")]
	[DefaultValue("")]
	[Browsable(true)]
	[Description("The title of the vault.")]
	public string Title
	{
		// Title reads GetName2 but writes SetName; SetName is also what the constructor clears.
		get
		{
			try
			{
				return obj.GetName2();
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
		set
		{
			try
			{
				obj.SetName(value);
			}
			catch(SecureBlackboxErrorBase _ex)
			{
				throw(new SecureBlackboxPasswordVaultException(_ex));
			}
		}
	}
	/// <summary>Adds a new entry into the vault.</summary>
	/// <remarks><para>This method attempts to add a new entry with the given name to the vault. Either <see cref="Key"/> or <see cref="Password"/> property must be set (depending on the kind of entry required) and the vault must already be openned prior to calling this method.</para>
	/// </remarks>
	/// <param name="entryName">The new entry name.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.AddEntry/Overview/*" />
	public void AddEntry(string entryName)
	{
		// The check runs once per instance, only while rtk_pass is false. A failing check throws
		// before obj is touched and leaves rtk_pass false, so the next call checks again.
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.AddEntry(entryName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			// Every public operation converts SecureBlackboxErrorBase into
			// SecureBlackboxPasswordVaultException and lets other exceptions pass through
			// unchanged.
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Changes entry encryption key.</summary>
	/// <remarks><para>This method attempts to change the key used to encrypt the specified entry in the vault. The new key is used to encrypt the entry (in addition to all other already existing keys used for this entry). The vault must be open prior to calling this method. </para>
	/// </remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="newKey">New key to use for this entry.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.ChangeEntryKey/Overview/*" />
	public void ChangeEntryKey(string entryName, byte[] newKey)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.ChangeEntryKey(entryName, newKey);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Changes entry encryption key.</summary>
	/// <remarks><para>This method attempts to change the key used to encrypt the specified entry in the vault. The new key is used to encrypt the entry (in addition to all other already existing keys used for this entry). The vault must be open prior to calling this method. </para>
	/// </remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="newPassword">New password to use for this entry.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.ChangeEntryPassword/Overview/*" />
	public void ChangeEntryPassword(string entryName, string newPassword)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.ChangePassword(entryName, newPassword);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Closes the opened vault.</summary>
	/// <remarks><para>This method closes the opened password vault, discarding all changes made since the last call to either <see cref="SaveFile"/> or <see cref="SaveBytes"/>.</para>
	/// </remarks>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.Close/Overview/*" />
	public void Close()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			// Close calls obj.Wipe, while Reset calls obj.Reset; the two are separate operations
			// on obj.
			obj.Wipe();
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.Config/Method/*"/>
	public string Config(string configurationString)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		// "NodeID" is answered here from NodeInfo and never reaches obj. The match is exact and
		// case-sensitive.
		if(configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();
		try
		{
			return obj.HandleConfig(configurationString);
		  }
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Creates a new password vault file.</summary>
	/// <remarks><para>This method initializes password vault data structures and requires either <see cref="Key"/> or <see cref="Password"/> property to be set.</para>
	/// </remarks>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.CreateNew/Overview/*" />
	public void CreateNew()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			// CreateNew calls the same obj.Clear4 as CreateNewAsync, but it runs synchronously and
			// raises no completion event.
			obj.Clear4();
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}
	public Task CreateNewAsync()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		// Allows one pending async call per instance. The name is checked and set without a lock,
		// so two threads calling at the same moment can both pass this check.
		if (!String.IsNullOrEmpty(this.asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

		// Set before the task starts so that a second call made before the worker runs is
		// rejected.
		asyncMethodName = "CreateNewAsync";
		// The work runs on a default-scheduler thread; obj is shared with the calling thread, so
		// synchronous calls made meanwhile run concurrently with Clear4.
		return Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase _ex = null;
			try
			{
				obj.Clear4(); }
			catch(SecureBlackboxErrorBase _param)
			{
				_ex = _param;
				if (CreateNewCompleted == null) throw(new SecureBlackboxPasswordVaultException(_param));
			}
			finally
			{
				// Cleared before the completion event, so a handler can start another async call
				// from within the event.
				this.asyncMethodName = "";
				if (CreateNewCompleted != null)
				{
					PasswordVaultAsyncCompletedEventArgs e = new PasswordVaultAsyncCompletedEventArgs();
					// When Clear4 succeeds, the error fields are left at their defaults.
					if (_ex != null)
					{
						e._ErrorCode = _ex.GetErrorCode();
						e._Description = _ex.GetDescription();
					}
					this.CreateNewCompleted(this, e);
				}
			}
		});
	}

  /// <summary>Reserved.</summary>
	/// <remarks><para>Reserved.</para></remarks>
	/// <param name="actionID">Reserved.</param>
	/// <param name="actionParams">Reserved.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.DoAction/Overview/*" />
	public string DoAction(string actionID, string actionParams)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			return obj.DoAction(actionID, actionParams);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Gets a specific field's value (byte array).</summary>
	/// <remarks><para>This method retrieves the field value as byte array.</para>
	/// </remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="fieldName">The name of a field to work with.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.GetEntryValue/Overview/*" />
	public byte[] GetEntryValue(string entryName, string fieldName)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			return obj.GetFieldValue(entryName, fieldName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Gets a specific field's value (string).</summary>
	/// <remarks><para>This method attempts to retrieve the field value as a string.</para></remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="fieldName">The name of a field to work with.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.GetEntryValueStr/Method/*" />
	public string GetEntryValueStr(string entryName, string fieldName)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			return obj.GetFieldString(entryName, fieldName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}
	/// <summary>Obtain entry names information.</summary>
	/// <remarks>This method returns the list of all installed entries in the vault.</remarks>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.ListEntries/Overview/*" />
	public string ListEntries()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			return obj.GetEntryNames();
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Obtain entry field information.</summary>
	/// <remarks><para>This method returns the list of entry fields present in the specified entry.</para></remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="includeEncrypted">Whether to include encrypted fields in the resulting list.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.ListFields/Overview/*" />
	public string ListFields(string entryName, bool includeEncrypted)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			return obj.GetFieldNames(entryName, includeEncrypted);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Opens a password vault from an in-memory byte array.</summary>
	/// <remarks><para>This method attempts to open an in-memory byte array storing a serialized record of an earlier SecureBlackbox Password Vault object.</para></remarks>
	/// <param name="vaultBytes">The byte array to load the vault from.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.OpenBytes/Overview/*" />
	public void OpenBytes(byte[] vaultBytes)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.LoadFromBytes(vaultBytes);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Opens a password vault from a local file.</summary>
	/// <remarks><para>This method attempts to open a local file storing a serialized record of an earlier SecureBlackbox Password Vault object.</para></remarks>
	/// <param name="fileName">The file name to load the vault from.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.OpenFile/Overview/*" />
	public void OpenFile(string fileName)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.LoadFromFile(fileName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Opens a password vault from a stream.</summary>
	/// <remarks><para>This method attempts to open a stream containing a serialized record of an earlier SecureBlackbox Password Vault object.</para></remarks>
	/// <param name="vaultStream">The stream to load the vault from.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.OpenStream/Overview/*" />
	public void OpenStream(System.IO.Stream vaultStream)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.LoadVaultStream(vaultStream);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Completely cleans the vault and leaves only the vault description and title.</summary>
	/// <remarks><para>This method clears up the vault, removing all its entries and fields. Vault title and description is not altered.</para>
	/// </remarks>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.RemoveAllEntries/Overview/*" />
	public void RemoveAllEntries()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.ClearEntries();
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Deletes entry from the vault.</summary>
	/// <remarks><para>This method attempts to remove an entry from an already open vault.</para></remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.RemoveEntry/Overview/*" />
	public void RemoveEntry(string entryName)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.RemoveEntry(entryName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Deletes entry field from the vault.</summary>
	/// <remarks><para>This method attempts to remove an entry field from an already open vault.</para></remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="fieldName">The name of a field to work with.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.RemoveField/Overview/*" />
	public void RemoveField(string entryName, string fieldName)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.RemoveField(entryName, fieldName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Resets the opened vault into its default state.</summary>
	/// <remarks><para>This method resets the password vault into its default state, discarding all changes made since the last call to either <see cref="SaveFile"/> or <see cref="SaveBytes"/>.</para></remarks>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.Reset/Overview/*" />
	public void Reset()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.Reset();
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Saves password vault to an in-memory byte array.</summary>
	/// <remarks><para>This method attempts to dump the current state of the password vault to a property vault as byte array.</para></remarks>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.SaveBytes/Overview/*" />
	public byte[] SaveBytes()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			return obj.ToBytes();
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Saves password vault to the specified file.</summary>
	/// <remarks><para>This method attempts to dump the password vault into a local file. The file is overwritten if it already exists.</para></remarks>
	/// <param name="fileName">The local file to save the vault into.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.SaveFile/Overview/*" />
	public void SaveFile(string fileName)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.SaveToFile(fileName);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Saves password vault to the specified stream.</summary>
	/// <remarks><para>This method attempts to dump the password vault to the specified stream. </para></remarks>
	/// <param name="vaultStream">The stream to save the vault to.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.SaveStream/Overview/*" />
	public void SaveStream(System.IO.Stream vaultStream)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.SaveVaultStream(vaultStream);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Sets a specific entry field's value (byte array).</summary>
	/// <remarks><para>This method tries to set a field value with the help of the byte array that the caller supplies.</para></remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="fieldName">The name of a field to work with.</param>
	/// <param name="fieldValue">A byte array that contains a new field value to set.</param>
	/// <param name="encrypted">Whether the field data should be considered as encrypted.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.SetEntryValue/Overview/*" />
	public void SetEntryValue(string entryName, string fieldName, byte[] fieldValue, bool encrypted)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.SetFieldValue(entryName, fieldName, fieldValue, encrypted);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	/// <summary>Sets a specific entry field's value (string).</summary>
	/// <remarks><para>This method tries to set a field value with the help of the string that the caller supplies.</para></remarks>
	/// <param name="entryName">The name of an entry to work with.</param>
	/// <param name="fieldName">The name of a field to work with.</param>
	/// <param name="fieldValueStr">A string representing the entry's field value.</param>
	/// <param name="encrypted">Whether the field data should be considered as encrypted.</param>
	/// <exception cref="SecureBlackboxPasswordVaultException">The exception that is thrown when a PasswordVault operation fails.</exception>
	/// <include file="PasswordVault.xml" path="doc/nsoftware/PasswordVault/PasswordVault.SetEntryValueStr/Overview/*" />
	public void SetEntryValueStr(string entryName, string fieldName, string fieldValueStr, bool encrypted)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckLicense(411, typeof(PasswordVault),rtk); rtk_pass = true; }
		try
		{
			obj.SetFieldString(entryName, fieldName, fieldValueStr, encrypted);
		}
		catch(SecureBlackboxErrorBase _ex)
		{
			throw(new SecureBlackboxPasswordVaultException(_ex));
		}
	}

	}

}
