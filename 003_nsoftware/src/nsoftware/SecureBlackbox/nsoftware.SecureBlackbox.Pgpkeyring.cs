/*
 * Exposes a keyring component whose properties and operation methods forward each call to one
 * inner En instance held in obj, turning zi exceptions into SecureBlackboxPgpkeyringException or,
 * for the key lists, SecureBlackboxException. The constructor creates obj with a fresh lock
 * object, then settles rtk_pass through Qyy.H, a supplied key, or LicenseManager validation. Every
 * operation method from AddFromBytes to Select checks rtk_pass and, while it is false, calls f.L
 * once with the stored key before forwarding. Three events are raised through Fire methods that
 * can marshal handlers onto the InvokeThrough control's thread. A handler that throws is reported
 * through OnError, except in the Error path itself, and is then passed to obj.f.
 */
using System;
using System.ComponentModel;
using nsoftware.Async; 
using sbx220w;

namespace nsoftware.SecureBlackbox {
  [DefaultEvent("OnNotification")]
  [LicenseProvider(typeof(PgpkeyringExtraValues))]
  public class Pgpkeyring: System.ComponentModel.Component, System.IDisposable, EQ, za {

    private static object httpCtx = null;
    private En obj;
    /// <summary>
    /// Lock object handed to obj at construction and held by each Fire method while it waits for a
    /// handler marshalled through InvokeThrough, so those waits run one at a time.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license string; null or empty counts as unset, which makes the RuntimeLicense getter
    /// fetch one through f.S.
    /// </summary>
    private String rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the non-web path; MyDispose disposes it and
    /// sets it back to null.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Key for LicenseManager.LockContext and UnlockContext; both calls must receive this same
    /// object, or the unlock is refused.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Returns null, so GetHttpContext yields null whenever httpCtx is null, and the constructor
    /// then takes the plain Validate branch.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Any exception raised during the lookup is swallowed and reported as null, which the
    /// constructor treats the same as having no context.
    /// </summary>
    private static object GetHttpContext() {
        try
        {
            if (httpCtx != null)
                return httpCtx;
            else
                return GetHttpContextBase();
        }
        catch
        {
            return null;
        }
    }
    
    /// <summary>
    /// The three shorter constructors delegate to the two-argument one, passing null for whichever
    /// of container and rtk is left out.
    /// </summary>
    public Pgpkeyring() : this((System.ComponentModel.IContainer)null, null) { }
    public Pgpkeyring(String rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
    public Pgpkeyring(System.ComponentModel.IContainer container) : this(container, null) { }

    /// <summary>
    /// False after either LicenseManager branch of the constructor; the first operation method then
    /// calls f.L with rtk and sets this flag, so that call happens at most once per instance.
    /// </summary>
    private bool rtk_pass = false;

    public Pgpkeyring(System.ComponentModel.IContainer container, String rtk) {
      // Once registered, the component is disposed along with its container.
      if (container != null)
        container.Add(this);

      c.L();
      // A zi thrown while creating obj or calling obj.d(false) is swallowed, so construction
      // continues into the license checks; MyDispose tests obj for null.
      try {
        syncObj = new object();
        obj = new En(this, syncObj);

        obj.d(false);
      }
      catch (sbx220w.zi) {
      }
      // Three paths follow: when Qyy.H() is true nothing else runs; otherwise a non-null rtk is
      // stored and passed to f.L and c.A; otherwise LicenseManager validates the type.
      if (Qyy.H())
      {
        rtk_pass = true;
      }
      else
      {
        if (rtk != null)
        {
          this.rtk = rtk;
          f.L(514, typeof (Pgpkeyring), rtk);
          rtk_pass = true;

          c.A(rtk);
        }
        else
        {
          // Taken only when a context object exists and the usage mode is Runtime; because
          // GetHttpContextBase returns null, this requires a non-null httpCtx.
          if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
          {
            // The sbx220w.O context stays installed, and locked against changes, only for the
            // Validate call; finally unlocks it and restores the previous context, even when
            // validation throws.
            lock (typeof(System.ComponentModel.LicenseManager))
            {
              System.ComponentModel.LicenseContext oldCtx = System.ComponentModel.LicenseManager.CurrentContext;
              try
              {
                System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                // Exceptions here are swallowed and the returned License is not kept, so lob stays
                // null on this path.
                System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Pgpkeyring), this);
              }
              catch (Exception)
              {
              }
              finally
              {
                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.CurrentContext = oldCtx;
              }
            }
          }
          else
          {
            // Validate throws LicenseException when no valid license is found, so on this path
            // construction itself fails; the License it does return is kept for disposal.
            lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Pgpkeyring), this);
          }
        }
      }

    }

    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }

    [Category("PGPKeyring")]
    [DefaultValue("")]
    [Browsable (false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public String RuntimeLicense
    {
      // Returns the stored key when it is non-empty. Otherwise it calls f.S with 514 and a context
      // code of 0 and ignores any exception; a non-empty result goes to c.A. The getter returns ""
      // rather than null.
      get
      {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try
		    {
          int ctxCode = 0;
          rtk = f.S(514, typeof(Pgpkeyring), ref ctxCode);
        }
        catch (Exception)
        {
        }
        if (!string.IsNullOrEmpty(rtk))
        {
          c.A(rtk);
        }
		    return rtk != null ? rtk : "";
      }
      set
      {
        // The value "-" clears rtk and passes an empty string to c.A; null or empty values are
        // ignored and keep the current key.
        if (value == "-")
        {
          rtk = null;
          c.A("");
          return;
        }
        if (value != null && value.Length > 0)
        {
          rtk = value;
          c.A(rtk);
        }
      }
    }

    /// <summary>
    /// The finally block makes base.Dispose run even if MyDispose throws, so the component still
    /// leaves its container and raises Disposed.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try{
        MyDispose();
      }
      finally{
        base.Dispose(disposing);
      }
    }

    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof (AboutPgpkeyringTypeEditor), typeof (System.Drawing.Design.UITypeEditor))]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    public string About
    {
      get
            {
         return  "SecureBlackbox 2022 [Build 8874]";
            }
      // The setter discards its value, so assigning About has no effect.
      set {}
    }
    
    
    

    public delegate void OnSupercoreInterceptHandler(object sender, PgpkeyringSupercoreInterceptEventArgs e);

  [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    
    public delegate void OnErrorHandler(object sender, PgpkeyringErrorEventArgs e);

  [Description("Information about errors during PGP key management.")]
    public event OnErrorHandler OnError;
    
    public delegate void OnNotificationHandler(object sender, PgpkeyringNotificationEventArgs e);

  [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    
    
    /// <summary>
    /// When this control reports InvokeRequired, the Fire methods post handlers with BeginInvoke
    /// and block until they finish; when it is null, handlers run on the calling thread.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
        get { return invoker; }
        set { invoker = value; }
    }
    private System.Windows.Forms.Control invoker;
    
    

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get { return ((zp)obj).O(); }
      set { ((zp)obj).a(value); }
    }

    /// <summary>
    /// Does nothing when no handler is attached. Event args take Charset from obj.IP() plus the
    /// operation id, id and object passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {

      if (OnSupercoreIntercept != null)
      {
        PgpkeyringSupercoreInterceptEventArgs e = new PgpkeyringSupercoreInterceptEventArgs();
        e.Charset = obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try 
        {
          if (invoker != null && invoker.InvokeRequired) 
          {
            lock(syncObj) {
              IAsyncResult iar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
              // Repeatedly calls zz.H(syncObj, 10) until the control's thread has completed the
              // handler, so the caller sees the event as synchronous.
              while (!iar.IsCompleted)
                zz.H(syncObj, 10);
              this.invoker.EndInvoke(iar);
            }
          }
          else
            OnSupercoreIntercept(this, e);
        }
        catch (Exception e1) 
        {
          // The wrapper carries code -1 and the handler's message. OnError receives its p() and
          // W() values, then the wrapper goes to obj.f.
          zi ex = new zi(e1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e1.Message);
          if (OnError != null) 
          {
            PgpkeyringErrorEventArgs error_e = new PgpkeyringErrorEventArgs();
            error_e._ErrorCode = ex.p();
            error_e._Description = ex.W();
            OnError(this, error_e);
          }
          obj.f(ex);
        }
      }

    }

    /// <summary>
    /// Dispatches like FireSupercoreIntercept, but an exception from an Error handler goes only to
    /// obj.f and is never fed back into OnError, which would re-enter the handler that just failed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {

      if (OnError != null)
      {
        PgpkeyringErrorEventArgs e = new PgpkeyringErrorEventArgs();
        e.Charset = obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;
        try 
        {
          if (invoker != null && invoker.InvokeRequired) 
          {
            lock(syncObj) {
              IAsyncResult iar = invoker.BeginInvoke(OnError, new object[] { this, e });
              while (!iar.IsCompleted)
                zz.H(syncObj, 10);
              this.invoker.EndInvoke(iar);
            }
          }
          else
            OnError(this, e);
        }
        catch (Exception e1) 
        {
          zi ex = new zi(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
          obj.f(ex);
        }
      }

    }

    /// <summary>
    /// Same dispatch and failure path as FireSupercoreIntercept: a throwing handler is reported
    /// through OnError first, then passed to obj.f.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {

      if (OnNotification != null)
      {
        PgpkeyringNotificationEventArgs e = new PgpkeyringNotificationEventArgs();
        e.Charset = obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try 
        {
          if (invoker != null && invoker.InvokeRequired) 
          {
            lock(syncObj) {
              IAsyncResult iar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
              while (!iar.IsCompleted)
                zz.H(syncObj, 10);
              this.invoker.EndInvoke(iar);
            }
          }
          else
            OnNotification(this, e);
        }
        catch (Exception e1) 
        {
          zi ex = new zi(e1, -1, "An unhandled error occurred in the Notification event handler: " + e1.Message);
          if (OnError != null) 
          {
            PgpkeyringErrorEventArgs error_e = new PgpkeyringErrorEventArgs();
            error_e._ErrorCode = ex.p();
            error_e._Description = ex.W();
            OnError(this, error_e);
          }
          obj.f(ex);
        }
      }

    }

    [Category("PGPKeyring")]
    [Description("A PGP key that is being manipulated on.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public PGPKey PinnedKey {
      // Each read wraps obj.E()'s result in a new PGPKey, or returns null when it gives none.
      get {
        try { 
          mx val = obj.E();
          return val != null ? new PGPKey(val) : null;
        }
        catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
      }
      set {
        try {
          // A null value passes null to obj.d; otherwise the key's Unwrap() result is passed.
          obj.d(value != null ? value.Unwrap() : null);
        }
        catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
      }
    }

    /// <summary>
    /// Lets the designer skip serializing PinnedKey while it is null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedKey() { return this.PinnedKey != null; }

    [Category("PGPKeyring")]
    [Description("Public keys available in the keyring.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public PGPKeyList PublicKeys {
      // Each read builds a new PGPKeyList over obj.M() with arguments true and 0. Unlike the
      // scalar properties, a zi here surfaces as the general SecureBlackboxException; the other
      // three list properties follow this same pattern.
      get {
        try { 
          mD val = obj.M();
          return val != null ? new PGPKeyList(val, true, 0) : null;
        }
        catch (zi e) { throw new SecureBlackboxException(e); }
      }
    }

    [Category("PGPKeyring")]
    [Description("Secret keys available in the keyring.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public PGPKeyList SecretKeys {
      get {
        try { 
          mD val = obj.K();
          return val != null ? new PGPKeyList(val, true, 0) : null;
        }
        catch (zi e) { throw new SecureBlackboxException(e); }
      }
    }

    [Category("PGPKeyring")]
    [Description("The public keys matching the selection criteria.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public PGPKeyList SelectedPublicKeys {
      get {
        try { 
          mD val = obj.x();
          return val != null ? new PGPKeyList(val, true, 0) : null;
        }
        catch (zi e) { throw new SecureBlackboxException(e); }
      }
    }

    [Category("PGPKeyring")]
    [Description("The secret keys matching the selection criteria.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public PGPKeyList SelectedSecretKeys {
      get {
        try { 
          mD val = obj.b();
          return val != null ? new PGPKeyList(val, true, 0) : null;
        }
        catch (zi e) { throw new SecureBlackboxException(e); }
      }
    }

    [Category("PGPKeyring")]
    [Browsable (true)]
    [Description("Reserved.")]
    [DefaultValue(false)]
    public bool FIPSMode {
      get {
        try { return obj.d(); }
        catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
      }
      set {
        try { obj.d(value); }
        catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
      }
    }

    [Category("PGPKeyring")]
    [Description("Indicates if the keyring is in an opened state.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable (false)]
    [ReadOnly(true)]
    [DefaultValue(false)]
    public bool Opened {
      get {
        try { return obj.H(); }
        catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
      }
      
    }


    /// <summary>
    /// Every operation method below follows this shape: settle rtk_pass through f.L if the
    /// constructor left it false, forward the arguments unchanged to obj, and rethrow any zi as
    /// SecureBlackboxPgpkeyringException.
    /// </summary>
    public void AddFromBytes(byte[] bytes) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.U(bytes);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void AddFromFile(string filename) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.H(filename);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void AddFromFiles(string publicKeyringFile, string secretKeyringFile) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.R(publicKeyringFile, secretKeyringFile);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void AddFromStream(System.IO.Stream stream) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.g(stream);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void AddFromStreams(System.IO.Stream publicKeyringStream, System.IO.Stream secretKeyringStream) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.M(publicKeyringStream, secretKeyringStream);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void AddPinned() {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.Q();
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void Clear() {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.pN();
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void Close() {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.O();
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    /// <summary>
    /// The exact string "NodeID" is answered by sbx220w.r.A() without reaching obj; any other
    /// string is passed, through a zp cast, to obj's S method.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      if (configurationString == "NodeID") {
        return sbx220w.r.A();
      }

      try { return ((zp)obj).S(configurationString); }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void CreateNew() {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.V();
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        return obj.kA(actionID, actionParams);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void Load(string publicKeyringFile, string secretKeyringFile) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.U(publicKeyringFile, secretKeyringFile);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void LoadFromBytes(byte[] publicKeyring, byte[] secretKeyring) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.Q(publicKeyring, secretKeyring);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void LoadFromStreams(System.IO.Stream publicKeyringStream, System.IO.Stream secretKeyringStream) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.O(publicKeyringStream, secretKeyringStream);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void RemoveByID(string keyID) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.x(keyID);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    /// <summary>
    /// The index is passed to obj.Y without any range check here; RemoveSecret does the same with
    /// obj.W.
    /// </summary>
    public void RemovePublic(int index) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.Y(index);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void RemoveSecret(int index) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.W(index);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void Save(string publicKeyringFile, string secretKeyringFile) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.p(publicKeyringFile, secretKeyringFile);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    /// <summary>
    /// The flag goes unchanged to obj.M(bool); the returned array is handed back as is.
    /// </summary>
    public byte[] SaveToBytes(bool secret) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try { return obj.M(secret); }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    public void SaveToStreams(System.IO.Stream publicKeyringStream, System.IO.Stream secretKeyringStream) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.E(publicKeyringStream, secretKeyringStream);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }

    /// <summary>
    /// All three arguments, including maxCount, pass unchanged to obj.r with no checks in this
    /// method.
    /// </summary>
    public void Select(string filter, bool secretOnly, int maxCount) {
      if (!rtk_pass) {
        f.L(514, typeof(Pgpkeyring), rtk);
        rtk_pass = true;
      }
      try {
        obj.r(filter, secretOnly, maxCount);
      }
      catch (zi e) { throw new SecureBlackboxPgpkeyringException(e); }
    }




  }

}
