#define SBB_USE_STANDARD_LICENSING

namespace nsoftware.SecureBlackbox
{
	using System;
	using System.Drawing.Design;
	using System.IO;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Forms;
	
// <summary>
// Represents an %Messageencryptor component.
// </summary>
[DefaultEvent("OnNotification")]
#if SBB_USE_STANDARD_LICENSING
[LicenseProvider(typeof(MessageencryptorExtraValues))]
#endif
public class Messageencryptor : Component, IDisposable, sbx220w.bQ, sbx220w.za
{
	private sbx220w.bn obj;
	private object syncObj;
  private string rtk;
  private System.ComponentModel.License lob;

    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private static object GetHttpContextBase() { return null; }

    private static object GetHttpContext()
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

    // <summary>
    // Initializes a new instance of the Messageencryptor class.
    // </summary>
    public Messageencryptor() : this(null, null) { }

    // <summary>
    // Initializes a new instance of the Messageencryptor class.
    // </summary>
    public Messageencryptor(string rtk) : this(null, rtk) { }

		// <summary>
    // Initializes a new instance of the Messageencryptor class.
    // </summary>
    public Messageencryptor(IContainer container) : this(container, null) { }

    private bool rtk_pass = false;

		// <summary>
    // Initializes a new instance of the Messageencryptor class.
    // </summary>
    public Messageencryptor(IContainer container, string rtk)
    {
      if (container != null)
				container.Add(this);

			sbx220w.c.L();	
			try 
			{ 
				syncObj = new object();
				obj = new sbx220w.bn(this, syncObj);
        obj.n(0);
        obj.Y("AES128");
        obj.Z(1);
        ((sbx220w.zp)obj).d(false);
obj.Q("");
obj.f("");    
			}
			catch (sbx220w.zi e) { /* ignore */ }

#if SBB_USE_STANDARD_LICENSING

      if (sbx220w.Qyy.H())
      {
        this.rtk_pass = true;
      }
      else
        if(rtk != null)
      {
        this.rtk = rtk;
        sbx220w.f.L(279, typeof(Messageencryptor), rtk);
        this.rtk_pass = true;
        sbx220w.c.A(rtk);
      }
      else
      {
        if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
        {
          bool __lockTaken = false;
          Type monitorType = null;
          try
          {
            Monitor.Enter(monitorType = typeof(LicenseManager), ref __lockTaken);
            LicenseContext prevContext = LicenseManager.CurrentContext;
            try
            {
              LicenseManager.CurrentContext = new sbx220w.O();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Messageencryptor), this);
            }
            catch (Exception)
            {
              // ignored;
            }
            finally
            {
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = prevContext;
            }
          }
          finally
          {
            if (__lockTaken) Monitor.Exit(monitorType);
          }
        }
        else
        {
          lob = LicenseManager.Validate(typeof(Messageencryptor), this);
        }
      }
#endif
    }
    
    void MyDispose()
    {
      #if SBB_USE_STANDARD_LICENSING
      if(lob != null)
        {
          lob.Dispose();
          lob = null;
        }

			if (obj != null) 
				obj.Dispose();
      #endif
		}
 
    
    // <summary>
    // Runtime license key (derived automatically from the development license).
    // </summary>
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Category("MessageEncryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    public string RuntimeLicense
    {
      get
      {
        if (this.rtk != null && this.rtk.Length > 0)
          return this.rtk;
        else
        {
          try
          {
            int c = 0;
            this.rtk = sbx220w.f.S(279, typeof(Messageencryptor), ref c);
          }
          catch (Exception) { }
  
          if (!string.IsNullOrEmpty(this.rtk)) {
            sbx220w.c.A(rtk);
          }
          return this.rtk == null ? "" : this.rtk;
        }
      }
      set
      {
        if (value == "-")
        {
          this.rtk = null;
          sbx220w.c.A("");
        }
        else if (value != null && value.Length > 0)
        {
          this.rtk = value;
          sbx220w.c.A(this.rtk);
        }
      }
    }

    // <summary>
	  // This method disposes all resources the object has allocated.
	  // </summary>
    protected override void Dispose(bool disposing)
    {
	    try
      {
        MyDispose();
      }
      finally
      {
		    base.Dispose(disposing);
      }
    }

    // <summary>
    // Information about the component. Click to visit the product web page.
    // </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("SecureBlackbox 2022 - www.productvendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutMessageencryptorTypeEditor), typeof(UITypeEditor))]
    public string About
    {
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set { }
    }

    // The delegate type for the {link: Messageencryptor.SupercoreIntercept SupercoreIntercept} event.
    public delegate void OnSupercoreInterceptHandler(object sender, MessageencryptorSupercoreInterceptEventArgs e);

    // <summary>
    // Allows to work with underlying SBB component.
    // </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    
     // The delegate type for the {link: Messageencryptor.Error Error} event.
    public delegate void OnErrorHandler(object sender, MessageencryptorErrorEventArgs e);

    // <summary>
    // Information about errors during PKCS#7 message encryption.
    // </summary>
    [Description("Information about errors during PKCS#7 message encryption.")]
    public event OnErrorHandler OnError;
    
     // The delegate type for the {link: Messageencryptor.Notification Notification} event.
    public delegate void OnNotificationHandler(object sender, MessageencryptorNotificationEventArgs e);

    // <summary>
    // This event notifies the application about an underlying control flow event.
    // </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    
    Control invoker = null;

		// <summary>
		// If set to a valid Control, all event calls are synchronized through it.
		// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public Control InvokeThrough
		{
		  get { return invoker; }
		  set { invoker = value; }
		}

		// <summary>
		// Gets or sets an object that can be used to synchronize access to this component.
		// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot 
		{ 
			get { return obj.O(); }
			set { obj.a(value); }
		}

    // This method is intended for use by the runtime and is not intended to be called directly from your code.
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
      if (OnSupercoreIntercept != null)
      {
        MessageencryptorSupercoreInterceptEventArgs e = new MessageencryptorSupercoreInterceptEventArgs();
        e.Charset = obj.IP();

        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try 
				{ 
					if (invoker != null && invoker.InvokeRequired) 
					{
            object objLocker = null; 
            bool __lockTaken = false;
            try
            {
						  Monitor.Enter(objLocker = syncObj, ref __lockTaken);
						  IAsyncResult asyncRes = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
						  while (!asyncRes.IsCompleted)
							  sbx220w.zz.H(syncObj, 10);
						  invoker.EndInvoke(asyncRes); 
            }
            finally
            {
              if (__lockTaken) Monitor.Exit(objLocker);
            }
					} 
					else
						OnSupercoreIntercept(this, e); 
				}
				catch(Exception ex) { 
					sbx220w.zi ee = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

					if (OnError != null)
          {
                        MessageencryptorErrorEventArgs er = new MessageencryptorErrorEventArgs();
            er._ErrorCode = ee.p();
            er._Description = ee.W();
						OnError(this, er); 
          }

					obj.f(ee);
        }
      }
    }

    // This method is intended for use by the runtime and is not intended to be called directly from your code.
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError != null)
      {
        MessageencryptorErrorEventArgs e = new MessageencryptorErrorEventArgs();
        e.Charset = obj.IP();

        e._ErrorCode = errorCode;
        e._Description = description;
        try 
				{ 
					if (invoker != null && invoker.InvokeRequired) 
					{
            object objLocker = null; 
            bool __lockTaken = false;
            try
            {
						  Monitor.Enter(objLocker = syncObj, ref __lockTaken);
						  IAsyncResult asyncRes = invoker.BeginInvoke(OnError, new object[] { this, e });
						  while (!asyncRes.IsCompleted)
							  sbx220w.zz.H(syncObj, 10);
						  invoker.EndInvoke(asyncRes); 
            }
            finally
            {
              if (__lockTaken) Monitor.Exit(objLocker);
            }
					} 
					else
						OnError(this, e); 
				}
				catch(Exception ex) { 
					sbx220w.zi ee = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);

					obj.f(ee);
        }
      }
    }

    // This method is intended for use by the runtime and is not intended to be called directly from your code.
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      if (OnNotification != null)
      {
        MessageencryptorNotificationEventArgs e = new MessageencryptorNotificationEventArgs();
        e.Charset = obj.IP();

        e._EventID = eventID;
        e._EventParam = eventParam;
        try 
				{ 
					if (invoker != null && invoker.InvokeRequired) 
					{
            object objLocker = null; 
            bool __lockTaken = false;
            try
            {
						  Monitor.Enter(objLocker = syncObj, ref __lockTaken);
						  IAsyncResult asyncRes = invoker.BeginInvoke(OnNotification, new object[] { this, e });
						  while (!asyncRes.IsCompleted)
							  sbx220w.zz.H(syncObj, 10);
						  invoker.EndInvoke(asyncRes); 
            }
            finally
            {
              if (__lockTaken) Monitor.Exit(objLocker);
            }
					} 
					else
						OnNotification(this, e); 
				}
				catch(Exception ex) { 
					sbx220w.zi ee = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);

					if (OnError != null)
          {
                        MessageencryptorErrorEventArgs er = new MessageencryptorErrorEventArgs();
            er._ErrorCode = ee.p();
            er._Description = ee.W();
						OnError(this, er); 
          }

					obj.f(ee);
        }
      }
    }
    
    // <summary>
    // Allows to perform custom component configuration.
    // </summary>
    public string Config(string configurationString)
		{
	if (!rtk_pass) { 	sbx220w.f.L(279, typeof(Messageencryptor), rtk);   this.rtk_pass = true; }
      if (configurationString == "NodeID")
      {
        return sbx220w.r.A();
      }
      else
      {
        try 
        { 
          return ((sbx220w.zp)obj).S(configurationString);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }
    
    // <summary>
    // Performs an additional action.
    // </summary>
    public string DoAction(string actionID, string actionParams) {
	if (!rtk_pass) { 	sbx220w.f.L(279, typeof(Messageencryptor), rtk);   this.rtk_pass = true; }
      try 
      { 
        return obj.kA(actionID, actionParams); 
      } 
      catch (sbx220w.zi e)
      { 
        throw new SecureBlackboxMessageencryptorException(e);
      }
    }
    
    // <summary>
    // The certificate to use for encryption.
    // </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageEncryptor")]
    [Description(@"The certificate to use for encryption.")]
    [System.ComponentModel.Browsable(false)]
    public Certificate EncryptionCertificate
    {
      get
      {
        try
        {
          sbx220w.Qnc local = obj.Y();

          return local != null ? new Certificate(local) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.S((value != null) ? (value.Unwrap()) : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeEncryptionCertificate()
    {
      return EncryptionCertificate != null;
    }

    // <summary>
    // Custom signature attributes to be covered by the electronic signature.
    // </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("MessageEncryptor")]
    [Description(@"Custom signature attributes to be covered by the electronic signature.")]
    [System.ComponentModel.Browsable(false)]
    public SignatureAttributeList SignedAttributes
    {
      get
      {
        try
        {
          sbx220w.Ei local = obj.GL();

          return local != null ? new SignatureAttributeList(local, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }

    // <summary>
    // Custom unsigned attributes to be included in the electronic signature.
    // </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("MessageEncryptor")]
    [Description(@"Custom unsigned attributes to be included in the electronic signature.")]
    [System.ComponentModel.Browsable(false)]
    public SignatureAttributeList UnsignedAttributes
    {
      get
      {
        try
        {
          sbx220w.Ei local = obj.GG();

          return local != null ? new SignatureAttributeList(local, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }

    // <summary>
    // The length of the encryption key.
    // </summary>
    [Browsable(true)]
    [DefaultValue(0)]
    [Category("MessageEncryptor")]
    [Description(@"The length of the encryption key.")]
    public int BitsInKey
    {
      get
      {
        try
        {
          return obj.d();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.n(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // The symmetric key algorithm to use for encryption.
    // </summary>
    [Browsable(true)]
    [DefaultValue("AES128")]
    [Category("MessageEncryptor")]
    [Description(@"The symmetric key algorithm to use for encryption.")]
    public string EncryptionAlgorithm
    {
      get
      {
        try
        {
          return obj.W();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.Y(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // Specifies the kind of encrypted message to create.
    // </summary>
    [Browsable(true)]
    [DefaultValue(MessageencryptorEncryptionTypes.metCertEncrypted)]
    [Category("MessageEncryptor")]
    [Description(@"Specifies the kind of encrypted message to create.")]
    public MessageencryptorEncryptionTypes EncryptionType
    {
      get
      {
        try
        {
          return (MessageencryptorEncryptionTypes) obj.V();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.Z((int) value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // Reserved.
    // </summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [Category("MessageEncryptor")]
    [Description(@"Reserved.")]
    public bool FIPSMode
    {
      get
      {
        try
        {
          return ((sbx220w.zp)obj).d();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          ((sbx220w.zp)obj).d(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // Use this property to pass the input to component in the byte array form.
    // </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageEncryptor")]
    [Description(@"Use this property to pass the input to component in the byte array form.")]
    public byte[] InputBytes
    {
      get
      {
        try
        {
          return obj.b();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.J((value != null) ? ((byte[]) value.Clone()) : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // A path to the source file.
    // </summary>
    [Browsable(true)]
    [DefaultValue("")]
    [Category("MessageEncryptor")]
    [Description(@"A path to the source file.")]
    public string InputFile
    {
      get
      {
        try
        {
          return obj.H();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.Q(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // A stream containing the data to be encrypted.
    // </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageEncryptor")]
    [Description(@"A stream containing the data to be encrypted.")]
    public Stream InputStream
    {
      get
      {
        try
        {
          return obj.n();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.M(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // The symmetric key to use for encryption.
    // </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageEncryptor")]
    [Description(@"The symmetric key to use for encryption.")]
    public byte[] Key
    {
      get
      {
        try
        {
          return obj.C();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.d((value != null) ? ((byte[]) value.Clone()) : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // Use this property to read the output the component object has produced.
    // </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageEncryptor")]
    [Description(@"Use this property to read the output the component object has produced.")]
    [ReadOnly(true)]
    public byte[] OutputBytes
    {
      get
      {
        try
        {
          return obj.t();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // A path to the output file.
    // </summary>
    [Browsable(true)]
    [DefaultValue("")]
    [Category("MessageEncryptor")]
    [Description(@"A path to the output file.")]
    public string OutputFile
    {
      get
      {
        try
        {
          return obj.K();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.f(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }

    // <summary>
    // A stream where the encrypted data should be written.
    // </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageEncryptor")]
    [Description(@"A stream where the encrypted data should be written.")]
    public Stream OutputStream
    {
      get
      {
        try
        {
          return obj.R();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
      set
      {
        try
        {
          obj.i(value);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxMessageencryptorException(e);
        }
      }
    }
    // <summary>
    // Encrypts the input data.
    // </summary>
    public void Encrypt() 
		{
	if (!rtk_pass) { 	sbx220w.f.L(279, typeof(Messageencryptor), rtk);   this.rtk_pass = true; }
      try 
      { 
        obj.GS();
      }
      catch (sbx220w.zi e)
      {
        throw new SecureBlackboxMessageencryptorException(e);
      }
    }
  }
  
}
