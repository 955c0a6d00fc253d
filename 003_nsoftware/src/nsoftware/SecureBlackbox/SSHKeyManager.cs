/*
 * Holds the state behind SSHKeyManager: the inner SshKeyManager in obj, the key string rtk, and
 * the rtk_pass flag that the public methods consult. The constructor builds obj around a fresh
 * sync object. It then sets rtk_pass when FeatureFlags.IsSupported() is true or when a given rtk
 * passes the check. Certificate, CryptoKey and Key wrap and unwrap obj's objects, mapping null to
 * null both ways and library errors to SecureBlackboxSSHKeyManagerException. The Fire methods
 * raise the public events and catch exceptions thrown by handlers, and Dispose releases lob and
 * obj.
 */
namespace nsoftware.SecureBlackbox;

using System;
using System.ComponentModel;
using Core;
using Neo;

public partial class SSHKeyManager : System.IDisposable, IPlainErrorEvents, ISupercoreEvents {
	/// <summary>
	/// Receives this instance and syncObj when constructed.
	/// </summary>
	private SshKeyManager? obj = null;
	/// <summary>
	/// Passed to obj at construction. SyncRoot goes through obj.GetContext/SetContext, not through
	/// this field.
	/// </summary>
	private object syncObj = null!;
	private string rtk= null!;
	/// <summary>
	/// Set once the key check has passed or is not needed. The Methods half tests it before each
	/// call.
	/// </summary>
	private bool rtk_pass = false;
	private static readonly object licenseManagerLock = new object();
	private static object? httpCtx = null;
	private System.ComponentModel.License? lob = null;
	private static object? GetHttpContextBase()
	{
		return null;
	}
	/// <summary>
	/// When httpCtx is null this returns GetHttpContextBase(), which is always null here. Any
	/// exception also yields null.
	/// </summary>
	private static object? GetHttpContext()
	{
		try
		{
			return httpCtx ?? GetHttpContextBase();
		}
		catch
        {
			return null;
        }
	}

	/// <summary>
	/// All constructors funnel into the (container, rtk) overload. Null arguments skip container
	/// registration and the explicit key check.
	/// </summary>
	public SSHKeyManager()
		: this((IContainer?)null, (string?)null)
	{
	}

	public SSHKeyManager(string rtk)
		: this((IContainer?)null, rtk)
	{
	}

	public SSHKeyManager(IContainer? container)
		: this(container, (string?)null)
	{
	}

	public SSHKeyManager(IContainer? container, string? rtk)
    {
		// Adding the component to a container makes that container dispose it along with its other
		// components.
		if (container != null) container.Add((System.ComponentModel.IComponent)this);

		// Runs before obj is built, on every construction.
		NeoOuterLayerEndpoint.ConnectToSupercore();

		try {
			this.syncObj = new object();
			this.obj = new SshKeyManager(this, this.syncObj);
			this.obj.SetDirty(false);
		}
        catch (SecureBlackboxErrorBase e) {
        }
		// Returns before looking at rtk, so a key passed to the constructor is neither stored nor
		// checked in this case.
		if (FeatureFlags.IsSupported()) {
			this.rtk_pass = true;
			return;
		}
		// With no key and no feature support, rtk_pass stays false. The first public method call
		// then runs the check with rtk still null.
		if (rtk != null) {
			this.rtk = rtk;
			// If the check throws, construction fails and NeoOuterLayerEndpoint.SetRtk is not
			// called.
			RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk);
			this.rtk_pass = true;
			NeoOuterLayerEndpoint.SetRtk(rtk);
			return;
		}
	} // ctor

	private void MyDispose()
	{
		// lob is released and cleared first, then obj is disposed. The obj reference itself is
		// kept.
		if (lob != null)
		{
			lob.Dispose();
			lob = null;
		}
		if (this.obj != null) { this.obj.Dispose(); }
	}

	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("SSHKeyManager")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense
	{
		get
		{
			// A non-empty key is returned as is. Otherwise RuntimeKeyStore.LoadRuntimeKey is
			// tried, and its result replaces rtk.
			if (rtk != null && rtk.Length > 0) { return rtk; }

            try
            {
                //try to get from storage
                int type = 0;
                rtk = RuntimeKeyStore.LoadRuntimeKey(603, typeof(SSHKeyManager), ref type);

            }
            catch(Exception ex) { }

			// Each time the getter has to load a key, it pushes that key to NeoOuterLayerEndpoint,
			// so reading this property has side effects.
			if (!string.IsNullOrEmpty(rtk))
			{
				NeoOuterLayerEndpoint.SetRtk(rtk);
			}
			if (rtk != null) { return rtk; }
            
			// A null key is reported as an empty string, so the getter never returns null.
			return "";
		}
		set
		{
			// The single character "-" clears the key and sends an empty string to
			// NeoOuterLayerEndpoint. Null or empty values leave the current key in place. Setting
			// a key neither checks it nor changes rtk_pass.
			if (value == "-")
			{
				rtk = null;
				NeoOuterLayerEndpoint.SetRtk("");
				return;
			}
			if (value != null && value.Length > 0)
			{
				rtk = value;
				NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
	}

    protected virtual void Dispose(bool disposing) {
		// When disposing is false, nothing is released.
		if (disposing)
		{
			MyDispose();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	[Category("SSHKeyManager")]
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	[Description("A container for the X.509 certificate object.")]
	public Certificate Certificate
	{
		get
		{
			try
			{
				// Each read wraps obj's current entry in a new Certificate, so two reads return
				// distinct wrapper objects.
				CertificateEntry tmp = this.obj.GetCertificate();
				return (tmp != null ? new Certificate(tmp) : null);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
		set
		{
			try
			{
				// Null clears obj's certificate; otherwise the Unwrap() result of the wrapper is
				// stored.
				this.obj.SetCertificate(value != null ? value.Unwrap() : null);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCertificate()
	{
		// Designer serialization helper. It reads the property, so it goes through obj each time
		// it is called.
		return this.Certificate != null;
	}

	[Category("SSHKeyManager")]
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	[Description("The key object that the manager is currently working with.")]
	public CryptoKey CryptoKey
	{
		get
		{
			try
			{
				// Like Certificate, each read builds a new CryptoKey wrapper, and null stays null.
				CryptoKey2 tmp = this.obj.GetKeyMaterial();
				return (tmp != null ? new CryptoKey(tmp) : null);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
		set
		{
			try
			{
				this.obj.SetKeyMaterial(value != null ? value.Unwrap() : null);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCryptoKey()
	{
		return this.CryptoKey != null;
	}

	[Category("SSHKeyManager")]
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	[Description("The key which is currently being processed.")]
	public SSHKey Key
	{
		get
		{
			try
			{
				// Each read builds a new SSHKey wrapper around obj's current key.
				SshKey tmp = this.obj.GetKey();
				return (tmp != null ? new SSHKey(tmp) : null);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
		set
		{
			try
			{
				this.obj.SetKey(value != null ? value.Unwrap() : null);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeKey()
	{
		return this.Key != null;
	}

	[Category("SSHKeyManager")]
	[Browsable(true)]
	[DefaultValue(false)]
	[Description("Reserved.")]
	public bool FIPSMode
	{
		get
		{
			try
			{
				return this.obj.GetDirty();
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
		set
		{
			try
			{
				this.obj.SetDirty(value);
			}
			catch (SecureBlackboxErrorBase e)
			{
				throw new SecureBlackboxSSHKeyManagerException(e);
			}
		}
	}


	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj)
	{
		// With no handler, nothing is built or raised. A handler exception becomes error code -1
		// with a prefixed message, goes to OnError if attached, and is then recorded with
		// obj.SetError.
		if (OnSupercoreIntercept != null)
		{
			SSHKeyManagerSupercoreInterceptEventArgs args = new SSHKeyManagerSupercoreInterceptEventArgs();
			args.Charset = this.obj.GetName();
			args._opId = opId;
			args._id = id;
			args._obj = sbbObj;
			try
			{
				this.OnSupercoreIntercept(this, args);
			}
			catch (Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null)
				{
					SSHKeyManagerErrorEventArgs errArgs = new SSHKeyManagerErrorEventArgs();
					errArgs._ErrorCode = _ex.GetErrorCode();
					errArgs._Description = _ex.GetDescription();
					OnError(this, errArgs);
				}
				this.obj.SetError(_ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
	{
		// Unlike the other Fire methods, a handler failure here is not raised through OnError
		// again, so a throwing OnError handler cannot call itself in a loop; the failure goes only
		// to obj.SetError.
		if (OnError != null)
		{
			SSHKeyManagerErrorEventArgs args = new SSHKeyManagerErrorEventArgs();
			args.Charset = this.obj.GetName();
			args._ErrorCode = errorCode;
			args._Description = description;
			try
			{
				this.OnError(this, args);
			}
			catch (Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				this.obj.SetError(_ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam)
	{
		// Follows the same pattern as FireSupercoreIntercept, with handler failures reported to
		// OnError and then obj.SetError.
		if (OnNotification != null)
		{
			SSHKeyManagerNotificationEventArgs args = new SSHKeyManagerNotificationEventArgs();
			args.Charset = this.obj.GetName();
			args._EventID = eventID;
			args._EventParam = eventParam;
			try
			{
				this.OnNotification(this, args);
			}
			catch (Exception ex)
			{
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null)
				{
					SSHKeyManagerErrorEventArgs errArgs = new SSHKeyManagerErrorEventArgs();
					errArgs._ErrorCode = _ex.GetErrorCode();
					errArgs._Description = _ex.GetDescription();
					OnError(this, errArgs);
				}
				this.obj.SetError(_ex);
			}
		}
	}

	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public object SyncRoot
	{
		// Both accessors go to obj's context rather than the syncObj field.
		get { return obj.GetContext(); }
		set { obj.SetContext(value); }
	}
}
