namespace nsoftware.@async.GardeLia {
  using nsoftware.async;
  using FtpClient;
  using System;
  using System.ComponentModel;
  using System.Security.Permissions;
  using System.Threading;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;

  /// <summary>
  ///   Used for sending and receiving values from a SOAP server.
  /// </summary>
  /// <remarks>
  ///   The Soap component is used for sending and retrieving values from SOAP servers.
  ///   <para>
  ///   Most of the underlying complexity with SOAP communication is built into the component.
  ///   To get started, set URL to the remote SOAP service's proper URL.
  ///   Set MethodURI to the URI of the interface being called, and Method to the name of the method being called.
  ///   To add parameters to the method, use the Params collection to include them with your request.
  ///   If the method returns a value other than void, you can retrieve it with the ReturnValue property after the
  ///   call is made.
  ///   </para>
  ///   <para>
  ///   For more advanced uses of SOAP, the component also provides the ability to specify your own SOAP packet
  ///   for sending, and to retrieve the raw XML response from the server. You may also specify additional information
  ///   to be sent with the request, such as SOAP header information.
  ///   </para>
  /// 
  ///   <para><b> SOAP Packets</b></para>
  ///   <para>
  ///   By default, the Soap component will handle all aspects of proper SOAP encoding for you.
  ///   However, for certain advanced applications it may be necessary to specify the entire SOAP packet manually
  ///   before sending.
  ///   </para>
  ///   <para>
  ///   To do this, specifying a valid SOAP packet in the <i>SOAPPacket</i> property causes the component
  ///	  to send the provided packet. The packet must be provided in its entirety including the prolog, SOAP
  ///   header and body.
  ///   </para>
  ///   <para>
  ///   You must still specify other properties, such as URL, MethodURI and Method, for the component to determine
  ///   the appropriate request headers. Alternatively, you may wish to set the URL and ActionURI properties manually
  ///   to customize the packet's delivery to the server.
  ///   </para>
  /// </remarks>
  [LicenseProvider(typeof(SoapExtraValues))]
  [DefaultEvent("OnTransfer")]
  public class Soap : System.ComponentModel.Component, FtpClient.IFtpEvents, FtpClient.ISslEvents {
    #region Public Methods

    public Task AddCookie(String cookieName, String cookieValue)  {
      return AddCookie(cookieName, cookieValue, CancellationToken.None);
    }

    /// <summary>
    /// Pattern shared by every async method: licence check, then the per-method guard, then the
    /// token is passed to the engine for the duration of the call and reset afterward. Each method
    /// has its own semaphore, so two calls to the same method queue up, but calls to different
    /// methods are not excluded from each other.
    /// </summary>
    public async Task AddCookie(String cookieName, String cookieValue, CancellationToken cancellationToken) {
      RTKCheck();
      // Skipped after Dispose because the semaphores are disposed by then. A disposed instance
      // therefore runs the call with no serialisation. The matching Release in finally uses the
      // same check. If Dispose runs between the wait and the release, the release is skipped.
      if (!disposed) await AddCookieGuard.WaitAsync(cancellationToken);
      try {
        // Stores the token on the shared engine. A concurrent call to a different method would
        // overwrite it, and its finally would reset it to None while this call is still running.
        obj.SetCancellationToken(cancellationToken);
        await obj.AddCookieAsync(cookieName, cookieValue);
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        // A cancellation buried anywhere in the engine exception chain is rethrown as it is, so
        // callers see TaskCanceledException rather than a Soap exception.
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        // The token is cleared even on failure, so a cancelled token never leaks into the next
        // call or into property access.
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) AddCookieGuard.Release();
      }
    }

    public Task AddNamespace(String prefix, String namespaceURI) {
      return AddNamespace(prefix, namespaceURI, CancellationToken.None);
    }

    public async Task AddNamespace(String prefix, String namespaceURI, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await AddNamespaceGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        await obj.AddNamespaceAsync(prefix, namespaceURI);
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) AddNamespaceGuard.Release();
      }
    }

    public Task AddParam(String paramName, String paramValue) {
      return AddParam(paramName, paramValue, CancellationToken.None);
    }

    /// <summary>
    /// Queued with other AddParam calls only. Adding while a send is running is not blocked here.
    /// </summary>
    public async Task AddParam(String paramName, String paramValue, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await AddParamGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        await obj.AddParameterAsync(paramName, paramValue);
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) AddParamGuard.Release();
      }
    }

    public Task<String> Attr(String attrName)  {
      return Attr(attrName, CancellationToken.None);
    }

    /// <summary>
    /// Reads through the engine's value reader. Returns whatever string the engine gives for the
    /// name, including for names that are not present.
    /// </summary>
    public async Task<String> Attr(String attrName, CancellationToken cancellationToken) {
      RTKCheck();
      string item;
      if (!disposed) await AttrGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        item = await obj.ReadValueAsync(attrName);
        return item;
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) AttrGuard.Release();
      }
    }

    public Task BuildPacket()  {
      return BuildPacket(CancellationToken.None);
    }

    public async Task BuildPacket(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await BuildPacketGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        // BuildPacket and the methods below map to numbered engine stages: Interrupt to 0,
        // SendRequest to 1, Reset to 2, BuildPacket to 3, SendPacket to 4, EvalPacket to 5. Keep
        // this mapping when editing any of them.
        await obj.RunStage3Async();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) BuildPacketGuard.Release();
      }
    }

    public Task<String> Config(String configurationString)  {
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// Diagnostic keys are answered before the licence check and before taking the guard, so they
    /// work on an unlicensed or disposed instance. The key comparison is exact and case-sensitive.
    /// </summary>
    public async Task<String> Config(String configurationString, CancellationToken cancellationToken) {
      string item;
      if (configurationString == "NodeID") return FtpClient.NodeIdentity2.GetNodeId();
      if (configurationString == "BuildInfo") return "22.0.8648";
      if (configurationString == "MajorVersion") return "22";
      // Licence info is reported using the stored runtime key, which may be null.
      if (configurationString == "LicenseInfo") return FtpClient.LicenseHelper.GetLicenseInfo(55, typeof(Soap), this.rtk, "");

      // Setting UseFIPSCompliantAPI requires its own licence check first. It applies only to
      // assignments, meaning there is an '=' after the first character, and it ignores leading
      // whitespace and case. Plain reads of that key skip this check.
      if (configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) FtpClient.LicenseHelper.CheckFipsLicense(this.rtk);
      RTKCheck();
      if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        // The same engine call serves both reads and "name=value" writes. What it returns for a
        // write depends on the engine.
        item = await obj.ReadOptionAsync(configurationString);
        return item;
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) ConfigGuard.Release();
      }
    }

    public Task DoEvents()  {
      return DoEvents(CancellationToken.None);
    }

    /// <summary>
    /// Lets queued engine events run while the caller waits. It is serialised only against other
    /// DoEvents calls.
    /// </summary>
    public async Task DoEvents(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        await obj.DoEventsAsync();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) DoEventsGuard.Release();
      }
    }

    public Task EvalPacket()  {
      return EvalPacket(CancellationToken.None);
    }

    /// <summary>
    /// EvalPacket parses the current packet, so call it after a response exists or after SOAPPacket
    /// is set.
    /// </summary>
    public async Task EvalPacket(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await EvalPacketGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        await obj.RunStage5Async();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) EvalPacketGuard.Release();
      }
    }

    public Task<Boolean> HasXPath(String XPath)  {
      return HasXPath(XPath, CancellationToken.None);
    }

    public async Task<Boolean> HasXPath(String XPath, CancellationToken cancellationToken) {
      RTKCheck();
      bool item;
      if (!disposed) await HasXPathGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        // HasXPath and TryXPath call different engine checks, HasNode and HasPath, so they are not
        // interchangeable.
        item = await obj.HasNodeAsync(XPath);
        return item;
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) HasXPathGuard.Release();
      }
    }

    public Task Interrupt()  {
      return Interrupt(CancellationToken.None);
    }

    public async Task Interrupt(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        // Interrupt is guarded only against other Interrupt calls, so it can run while a send is
        // in progress.
        await obj.RunStage0Async();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) InterruptGuard.Release();
      }
    }

    public Task Reset()  {
      return Reset(CancellationToken.None);
    }

    /// <summary>
    /// Reset runs an engine stage under its own guard. It is not excluded from a concurrent
    /// SendRequest.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        await obj.RunStage2Async();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) ResetGuard.Release();
      }
    }

    public Task SendPacket()  {
      return SendPacket(CancellationToken.None);
    }

    /// <summary>
    /// SendPacket sends whatever packet is present. Set SOAPPacket or call BuildPacket first.
    /// </summary>
    public async Task SendPacket(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await SendPacketGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        await obj.RunStage4Async();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) SendPacketGuard.Release();
      }
    }

    public Task SendRequest()  {
      return SendRequest(CancellationToken.None);
    }

    public async Task SendRequest(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await SendRequestGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        // SendRequest is a single stage. Building, sending and evaluating can also be run
        // separately through BuildPacket, SendPacket and EvalPacket.
        await obj.RunStage1Async();
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) SendRequestGuard.Release();
      }
    }

    public Task<Boolean> TryXPath(String xpath)  {
      return TryXPath(xpath, CancellationToken.None);
    }

    public async Task<Boolean> TryXPath(String xpath, CancellationToken cancellationToken) {
      RTKCheck();
      bool item;
      if (!disposed) await TryXPathGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        item = await obj.HasPathAsync(xpath);
        return item;
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) TryXPathGuard.Release();
      }
    }

    public Task<String> Value(String paramName)  {
      return Value(paramName, CancellationToken.None);
    }

    /// <summary>
    /// Looks up a parameter value by name through the engine. Lookup rules for missing or duplicate
    /// names belong to the engine.
    /// </summary>
    public async Task<String> Value(String paramName, CancellationToken cancellationToken) {
      RTKCheck();
      string item;
      if (!disposed) await ValueGuard.WaitAsync(cancellationToken);
      try {
        obj.SetCancellationToken(cancellationToken);
        item = await obj.GetParameterValueAsync(paramName);
        return item;
      }
      catch (FtpClient.EngineException e) {
        FtpClient.EngineException ce = e;
        CheckCancelException(ce);
        throw new GardeLiaSoapException(ce);
      }
      finally {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed) ValueGuard.Release();
      }
    }

    #endregion
    #region Class Initialization and Termination

    /// <summary>
    /// obj is the single engine shared by all methods and properties. syncObj is shared with the
    /// engine and with InvokeEvent.
    /// </summary>
    private FtpClient.SoapClient2 obj;
    private object syncObj;
    private string rtk;
    private License lob;
    private SynchronizationContext invoker;
    private bool disposed = false;
    /// <summary>
    /// Set by the licensed, key-validated or first-successful-check paths. Once true, it is never
    /// reset.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// One semaphore per public async method, each allowing a single holder. They are released and
    /// disposed only when disposed is false.
    /// </summary>
    private SemaphoreSlim AddCookieGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim AddNamespaceGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim AddParamGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim AttrGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim BuildPacketGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim EvalPacketGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim HasXPathGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SendPacketGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SendRequestGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim TryXPathGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ValueGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// A private key for LockContext. Only code holding this same object can unlock the context.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Never assigned in this class, so GetHttpContext falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    #region Private Methods

    /// <summary>
    /// Any failure in looking up the context is treated as "no context".
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? Soap.GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Always returns null. The hosted-web licence branch depends on this returning non-null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks from the outermost exception inward and stops at the first TaskCanceledException. A
    /// plain OperationCanceledException does not match and falls through to wrapping. Returns
    /// quietly when e is null or nothing matches.
    /// </summary>
    private void CheckCancelException(Exception e) {
      // since exceptions can be wrapped, traverse all inner exceptions from the top down 
      // looking for a task cancelled as root cause
      while (e != null) {
        // Throws the inner exception object itself, not a wrapper. Its stack trace is replaced by
        // this throw site.
        if (e is TaskCanceledException)
          throw e;
        e = e.InnerException;
      }
    }

    /// <summary>
    /// The key is validated once per instance and the result cached. A failed validation throws
    /// before rtk_pass is set, so the next call validates again. Changing RuntimeLicense after a
    /// successful check has no effect on this instance.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        FtpClient.LicenseHelper.ValidateRuntimeKey(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// lob is nulled after disposal so a second Dispose does not release the licence twice.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      // The engine reference is not cleared, so it may be disposed again on repeated calls. The
      // property wrappers still call into it after disposal.
      if (obj != null) obj.Dispose();
    }

    #endregion
    public Soap()
      : this(null, null) {}

    public Soap(String rtk)
      : this(null, rtk) {}

    public Soap(System.ComponentModel.IContainer container)
      : this(container, null) {}

    /// <summary>
    /// Engine defaults are pushed first, then licensing. A failure while setting defaults is
    /// swallowed, so construction still proceeds and the licence branch still runs.
    /// </summary>
    public Soap(System.ComponentModel.IContainer container, String rtk) {
      // The container takes ownership and will call Dispose on this component when the container
      // is disposed.
      if (container != null)
        container.Add(this);

      try {
        syncObj = new object();
        obj = new FtpClient.SoapClient2(this,syncObj);
        obj.SetProductName("GardeLia");
        ((FtpClient.ILicenseGate)obj).SetBuildNumber("8648");
        obj.SetAccept("");
        obj.SetSoapAction("");
        obj.SetAuthorization("");
        obj.SetAuthScheme(0);
        obj.SetFollowRedirects(0);
        obj.SetLocalFile("");
        obj.SetMethodName("");
        obj.SetMethodUri("");
        obj.SetPassword("");
        // This default must match the DefaultValue on SOAPEncoding, or designer serialisation will
        // write or drop the value wrongly.
        obj.SetEncodingStyle("http://schemas.xmlsoap.org/soap/encoding/");
        obj.SetSslProvider(0);
        // Timeout default of 60 seconds must match its DefaultValue attribute.
        obj.SetTimeout(60);
        obj.SetTransferredDataLimit(0L);
        obj.SetUrl("");
        obj.SetUser("");
        // Sets an empty XPath so the path starts cleared.
        obj.ConsumeNode("");
      }
      catch (FtpClient.EngineException) {
        
      }

      // Licensing order: an already-licensed engine, then an explicit runtime key, then the
      // hosted-web runtime path, and finally the design or desktop LicenseManager path.
      if (FtpClient.ILicenseGate.IsLicensed()) {
        rtk_pass = true;
      }
      else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on typeof(LicenseManager) and LockContext keeps other threads from swapping
        // CurrentContext while it is temporarily replaced.
        lock (typeof(LicenseManager)) {
          LicenseContext currContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
            LicenseManager.LockContext(licenseManagerLock);
            // Validation failures in this branch are swallowed, and the returned licence is not
            // kept in lob.
            LicenseManager.Validate(typeof(Soap), this);
          }
          catch (Exception) {
              
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            // Restores the caller's licence context whether validation succeeded or not. The
            // unlock must come first, because setting CurrentContext while it is locked by another
            // key throws.
            LicenseManager.CurrentContext = currContext;
          }
        }
      } else {
          // Throws LicenseException when no valid licence is found. The licence object is kept and
          // released in MyDispose.
          lob = LicenseManager.Validate(typeof(Soap),this);
      }
    }

    /// <summary>
    /// MyDispose runs on every call, but the guards are disposed only the first time, guarded by
    /// the disposed flag. base.Dispose always runs, even if disposing the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if (!disposed) {
          // Set before the guards are disposed, so async methods that start afterward skip
          // WaitAsync instead of hitting ObjectDisposedException.
          disposed = true;
          AddCookieGuard.Dispose();
          AddNamespaceGuard.Dispose();
          AddParamGuard.Dispose();
          AttrGuard.Dispose();
          BuildPacketGuard.Dispose();
          ConfigGuard.Dispose();
          DoEventsGuard.Dispose();
          EvalPacketGuard.Dispose();
          HasXPathGuard.Dispose();
          InterruptGuard.Dispose();
          ResetGuard.Dispose();
          SendPacketGuard.Dispose();
          SendRequestGuard.Dispose();
          TryXPathGuard.Dispose();
          ValueGuard.Dispose();
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }
    #endregion

    #region Public Properties

    /// <summary>
    ///   Information about the component.
    /// </summary>
    [Editor("nsoftware.async.GardeLia.AboutSoapTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("GardeLia 2022 - www.product-vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public String About {
      // About is fixed text. The setter does nothing, so designer-serialised values are accepted
      // and discarded.
      get {
        return "GardeLia 2022 [Build 8648]";
      }
      set {
      }
    }

    /// <summary>
    ///   A list of acceptable MIME types for the request.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a list of acceptable MIME types for the request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    public String Accept {
      get {
        try {
          return obj.GetAccept();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetAccept(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The value of the SOAP-Action header.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SOAP")]
    [Description("The value of the SOAP-Action header.")]
    public String ActionURI {
      get {
        try {
          return obj.GetSoapAction();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetSoapAction(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The Authorization string to be sent to the server.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SOAP")]
    [Description("This property includes the Authorization string to be sent to the server.")]
    public String Authorization {
      get {
        try {
          return obj.GetAuthorization();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetAuthorization(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The authentication scheme to use when server authentication is required.
    /// </summary>
    [DefaultValue(SoapAuthSchemes.authBasic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SOAP")]
    [Description("The authentication scheme to use when server authentication is required.")]
    public SoapAuthSchemes AuthScheme {
      get {
        try {
          // Casts the engine integer back without range checking, so an unknown code becomes an
          // undefined enum value.
          return (SoapAuthSchemes) obj.GetAuthScheme();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // The enum is passed as its underlying integer, so enum member values must match the
          // engine's numbering.
          obj.SetAuthScheme((int) value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Shows whether the component is connected.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Category("SOAP")]
    [Description("This shows whether the component is connected.")]
    public Boolean Connected {
      get {
        try {
          return obj.IsConnected();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Content type for SOAP request data.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SOAP")]
    [Description("Content type for SOAP request data.")]
    [DefaultValue("text/xml")]
    public String ContentType {
      get {
        try {
          return obj.GetContentType();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetContentType(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A collection of cookies. 
    /// </summary>
    /// <remarks>
    ///   A collection of cookies. This property includes a collection of cookies.
    /// 
    ///   <i>Cookie</i> is a generic term covering both cookies sent by the server (i.e. the <c>Set-Cookie</c> header)
    ///   and by the client (the <c>Cookie</c> header).
    /// 
    ///   The <c>Soap</c> component parses the incoming <c>Set-Cookie</c> headers into a collection of cookies.
    ///   These cookies are subsequently transmitted in <c>Cookie</c> headers when the component attempts
    ///   to retrieve a resource.
    /// </remarks>
    [Description("This property includes a collection of cookies.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public HTTPCookieList Cookies {
      get {
        try {
          // A fresh wrapper is created on each read, so keep the returned list rather than
          // re-reading the property inside a loop. The boolean flag differs between collections,
          // for example false here and true for ParsedHeaders. Keep each one as it is.
          return new HTTPCookieList(obj.GetCookies(), false);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Actor of any faults returned by the SOAP server.
    /// </summary>
    /// <remarks>
    ///   Actor of any faults returned by the SOAP server. This property contains the actor of the Fault returned by
    ///   the SOAP server. 
    /// </remarks>
    [Description("Actor of any faults returned by the SOAP server.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String FaultActor {
      get {
        try {
          return obj.GetFaultActor();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }


    /// <summary>
    ///   Code of any faults returned by the SOAP server.
    /// </summary>
    /// <remarks>
    ///   Code of any faults returned by the SOAP server. This property contains the Code of the Fault returned by the
    ///   SOAP server. 
    /// </remarks>
    [Description("Code of any faults returned by the SOAP server.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String FaultCode {
      get {
        try {
          return obj.GetFaultCode();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Textual description of any faults returned by the SOAP server.
    /// </summary>
    /// <remarks>
    ///   Textual description of any faults returned by the SOAP server. This property contains the String of the Fault
    ///   returned by the SOAP server.
    /// </remarks>
    [Description("Textual description of any faults returned by the SOAP server.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String FaultString {
      get {
        try {
          return obj.GetFaultString();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A set of properties related to firewall access.
    /// </summary>
    /// <remarks>
    ///   A set of properties related to firewall access.
    /// </remarks>
    [Description("A set of properties related to firewall access.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings2 ret = obj.GetFirewall();
          // A null from the engine is passed through as null. Otherwise a new wrapper is built
          // around the engine's settings on each read.
          return ret != null ? new Firewall(ret) : null;
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // Assigning null passes null through to the engine instead of unwrapping.
          obj.SetFirewall(value == null ? null : value.Unwrap());
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    /// Found by name through designer reflection. It must keep the name ShouldSerialize plus the
    /// property name, and it stays private.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }

    /// <summary>
    ///   Determines what happens when the server issues a redirect.
    /// </summary>
    /// <remarks>
    ///   Determines what happens when the server issues a redirect.
    /// </remarks>
    [Description("This property determines what happens when the server issues a redirect.")]
    [Category("SOAP")]
    [DefaultValue(SoapFollowRedirects.frNever)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public SoapFollowRedirects FollowRedirects {
      get {
        try {
          return (SoapFollowRedirects) obj.GetFollowRedirects();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // Cast to int. The enum values must line up with the engine's redirect modes.
          obj.SetFollowRedirects((int) value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The current status of the component.
    /// </summary>
    /// <remarks>
    ///   The current status of the component.
    /// </remarks>
    [Description("The current status of the component.")]
    [Category("SOAP")]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public Boolean Idle {
      get {
        try {
          return obj.IsIdle();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A date determining the maximum age of the desired document.
    /// </summary>
    /// <remarks>
    ///   A date determining the maximum age of the desired document. Set to an empty String if a fresh copy of the
    ///   document is always retrieved. This property indicates that the document must only be sent if it has been
    ///   modified since the time specified. The date must be formatted as described in RFC 1123, RFC 850 or ANSI C's
    ///   <code>asctime()</code> format.
    /// </remarks>
    [Description("This property includes a date determining the maximum age of the desired document.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String IfModifiedSince {
      get {
        try {
          return obj.GetIfModifiedSince();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetIfModifiedSince(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The path to a local file for downloading. If the file exists, it is overwritten.
    /// </summary>
    /// <remarks>
    ///   The path to a local file for downloading. If the file exists, it is overwritten. If it does not exist, a new
    ///   file will be created. Set this property to an empty string (the default) to transfer the file contents to
    ///   TransferredData.
    /// </remarks>
    [Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String LocalFile {
      get {
        try {
          return obj.GetLocalFile();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetLocalFile(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    /// <remarks>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    ///   This defaults to either INADDR_ANY or IN6ADDR_ANY (the 'all' address), depending on the system's TCP/IP
    ///   configuration. Valid values are machine names, domain names (resolvable via a Domain Name Server), and IP
    ///   Addresses.
    /// </remarks>
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public String LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The remote Method .
    /// </summary>
    /// <remarks>
    ///   The remote Method. This property specifies the name of the remote Method to be called.
    /// </remarks>
    [Description("The remote Method .")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String Method {
      get {
        try {
          return obj.GetMethodName();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetMethodName(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The URI corresponding to the SOAP Method .
    /// </summary>
    /// <remarks>
    ///   The URI corresponding to the SOAP Method. This property specifies the URI associated with the SOAP Method to
    ///   be called.
    /// </remarks>
    [Description("The URI corresponding to the SOAP Method .")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String MethodURI {
      get {
        try {
          return obj.GetMethodUri();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetMethodUri(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A collection of namespaces in the current stack. 
    /// </summary>
    /// <remarks>
    ///   A collection of namespaces in the current stack. This property includes a collection of namespaces and URIs
    ///   specified in the current stack of XML elements as defined by the <c>xmlns</c> attribute.
    /// </remarks>
    [Description("A collection of namespaces in the current stack.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public XMLNamespaceList Namespaces {
      get {
        try {
          return new XMLNamespaceList(obj.GetNamespaces(), false);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Other headers as determined by the user (optional).
    /// </summary>
    /// <remarks>
    ///   Other headers as determined by the user (optional). This is a mechanism for sending arbitrary extra headers
    ///   to the HTTP server.
    /// 
    ///   More than one header may be sent in one setting of this property. The CRLF pair must be used to separate
    ///   different headers. There must not be a CRLF after the last header.
    /// 
    ///   Generally, this property should only be used for headers that are not accessible through some other mechanism
    ///   and should not be used to setting common headers such as Host. If a conflicting header is sent then
    ///   unpredictable behavior may result.
    /// </remarks>
    [Description("This property includes other headers as determined by the user (optional).")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String OtherHeaders {
      get {
        try {
          return obj.GetOtherHeaders();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetOtherHeaders(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A collection of parameters for the SOAP Method .
    /// </summary>
    /// <remarks>
    ///   A collection of parameters for the SOAP Method.
    /// </remarks>
    [Description("A collection of parameters for the SOAP Method .")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public SOAPParamList Params {
      get {
        try {
          return new SOAPParamList(obj.GetParameters(), false);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A collection of headers returned from the last request. 
    /// </summary>
    /// <remarks>
    ///   A collection of headers returned from the last request.
    /// 
    ///   This property includes a collection of headers returned from the last request.
    /// </remarks>
    [Description("This property includes a collection of headers returned from the last request.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public HeaderList ParsedHeaders {
      get {
        try {
          // This collection is wrapped with true, unlike Cookies, Namespaces and Params.
          return new HeaderList(obj.GetParsedHeaders(), true);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A password if authentication is to be used.
    /// </summary>
    /// <remarks>
    ///   A password if authentication is to be used. This property includes a password if authentication is to be used.
    ///   If the username and password are set, an authorization header will automatically be sent with every request.
    /// </remarks>
    [Description("This property includes a password if authentication is to be used.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String Password {
      get {
        try {
          return obj.GetPassword();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A browser- or server-specific header line (optional).
    /// </summary>
    /// <remarks>
    ///   A browser- or server-specific header line (optional). This is a mechanism for sending extra information to an
    ///   HTTP server.
    /// 
    ///   If Pragma is set to <c>no-cache</c>, then the client is requesting an end-to-end reload of the document.
    ///   Any gateways or proxies that do caching will withhold their caches and forward the actual document.
    /// 
    ///   If Pragma is blank (default), a gateway or proxy that has its own cached document may return it in
    ///   response instead.
    /// </remarks>
    [Description("This property includes a browser- or server-specific header line (optional).")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String Pragma {
      get {
        try {
          return obj.GetPragma();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetPragma(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A set of properties related to proxy access.
    /// </summary>
    /// <remarks>
    ///   A set of properties related to proxy access.
    /// </remarks>
    [Description("This property includes a set of properties related to proxy access.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Proxy Proxy {
      get {
        try {
          ProxySettings ret = obj.GetProxy();
          return ret != null ? new Proxy(ret) : null;
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetProxy(value == null ? null : value.Unwrap());
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return this.Proxy != null; }

    /// <summary>
    ///   The referer URL/document (optional).
    /// </summary>
    /// <remarks>
    ///   The referer URL/document (optional). This property contains the URL of the referer page.
    /// </remarks>
    [Description("This property includes the referer URL/document (optional).")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String Referer {
      get {
        try {
          return obj.GetReferer();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetReferer(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Value returned by the SOAP Method .
    /// </summary>
    /// <remarks>
    ///   Value returned by the SOAP Method. This property contains the String value of any returned value.
    /// </remarks>
    [Description("Value returned by the SOAP Method .")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String ReturnValue {
      get {
        try {
          return obj.GetReturnValue();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The type of SOAP Encoding used for SOAP requests.
    /// </summary>
    /// <remarks>
    ///   The type of SOAP Encoding used for SOAP requests. The default is the
    ///   http://schemas.xmlsoap.org/soap/encoding/ type of SOAP Encoding.
    /// </remarks>
    [Description("The type of SOAP Encoding used for SOAP requests.")]
    [Category("SOAP")]
    [DefaultValue("http://schemas.xmlsoap.org/soap/encoding/")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String SOAPEncoding {
      get {
        try {
          return obj.GetEncodingStyle();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetEncodingStyle(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Contents of the optional SOAP header sent to the server.
    /// </summary>
    /// <remarks>
    ///   Contents of the optional SOAP header sent to the server.
    /// 
    ///   The SOAP header is an extension mechanism that allows a SOAP message to contain extra information. This
    ///   information is often used to send <code>actor</code> or <code>mustUnderstand</code> attributes, as well as
    ///   other actor-specific information.
    /// </remarks>
    [Description("Contents of the optional SOAP header sent to the server.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String SOAPHeader {
      get {
        try {
          return obj.GetHeaderXml();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetHeaderXml(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Full contents of the SOAP packet.
    /// </summary>
    /// <remarks>
    ///   Full contents of the SOAP packet. This property contains or specifies the full XML packet being sent by the
    ///   component or received from the remote SOAP server.
    /// </remarks>
    [Description("Full contents of the SOAP packet.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String SOAPPacket {
      get {
        try {
          return obj.GetMessageText();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetMessageText(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Instructs the component to unconditionally accept the server certificate that matches the supplied
    ///   certificate.
    /// </summary>
    /// <remarks>
    ///   Instructs the component to unconditionally accept the server certificate that matches the supplied
    ///   certificate. If the client connects to a server with a matching certificate then the server will be
    ///   authenticated without the SSLServerAuthentication event firing.
    /// </remarks>
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Browsable(true)]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          CertificateHandle2 ret = obj.GetAcceptServerCert();
          return ret != null ? new Certificate(ret) : null;
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // Null clears the pinned certificate. A non-null value is unwrapped to the engine
          // handle.
          obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

    /// <summary>
    ///   The certificate to be used during SSL negotiation.
    /// </summary>
    /// <remarks>
    ///   The certificate to be used during SSL negotiation. This property sets the certificate that will be used by
    ///   the component during the SSL/TLS handshake with the server if the server requests client certificate
    ///   authentication. If client authentication is not required, this property can be left unset.
    /// </remarks>
    [Description("The certificate to be used during SSL negotiation.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Browsable(true)]
    public Certificate SSLCert {
      get {
        try {
          CertificateHandle2 ret = obj.GetSslCert();
          return ret != null ? new Certificate(ret) : null;
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetSslCert(value == null ? null : value.Unwrap());
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }

    /// <summary>
    ///   This specifies the SSL/TLS implementation to use.
    /// </summary>
    /// <remarks>
    ///   This specifies the SSL/TLS implementation to use.
    /// </remarks>
    [Description("This specifies the SSL/TLS implementation to use.")]
    [Category("SOAP")]
    [DefaultValue(SoapSSLProviders.sslpAutomatic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public SoapSSLProviders SSLProvider {
      get {
        try {
          return (SoapSSLProviders) obj.GetSslProvider();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // The integer cast relies on enum values matching the engine's provider codes. The
          // constructor's default of 0 should correspond to the DefaultValue sslpAutomatic.
          obj.SetSslProvider((int) value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The server certificate for the last established connection.
    /// </summary>
    /// <remarks>
    ///   The server certificate for the last established connection. The client may examine this property after the
    ///   SSLServerAuthentication event fires to determine the name of the server or other identifying information.
    /// </remarks>
    [Description("The server certificate for the last established connection.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Browsable(true)]
    public Certificate SSLServerCert {
      get {
        try {
          CertificateHandle2 ret = obj.GetServerCert();
          return ret != null ? new Certificate(ret) : null;
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    /// Always false, because the server certificate comes from the last connection and must never
    /// be written into designer code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }

    /// <summary>
    ///   This property is the first line of the last server response.
    /// </summary>
    /// <remarks>
    ///   This property contains the first line of the last response received from the server in response to a request
    ///   command. This line includes the status code and may also include a status description.
    /// </remarks>
    [Description("This property is the first line of the last server response.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public String StatusLine {
      get {
        try {
          return obj.GetStatusLine();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A timeout for the component.
    /// </summary>
    /// <remarks>
    ///   Timeout is a timeout for the component.
    /// 
    ///   If Timeout is set to 0, the component will return an error immediately if it cannot send or receive data.
    /// 
    ///   If Timeout is greater than 0, the component will wait for up to Timeout seconds to send or receive data. If
    ///   the timeout expires, an error is returned.
    /// </remarks>
    [Description("A timeout for the component.")]
    [Category("SOAP")]
    [DefaultValue(60)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public int Timeout {
      get {
        try {
          // Read through the engine's timeout interface while the setter calls the engine
          // directly. Both must address the same value.
          return ((FtpClient.ITimeoutProvider)obj).GetTimeout();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // Zero means no waiting: per the remarks, an operation that cannot send or receive data
          // at once fails immediately.
          obj.SetTimeout(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The contents of the last response from the server.
    /// </summary>
    /// <remarks>
    ///   This property is automatically populated with any data resulting from a <b>SendRequest</b> API method call
    ///   and may be available in its entirety in the <b>Transfer</b> event.
    /// </remarks>
    [Description("This property includes the contents of the last response from the server.")]
    [Category("SOAP")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public byte[] TransferredDataB {
      get {
        try {
          // Returns the raw bytes without decoding.
          return obj.GetTransferredData();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The contents of the last response from the server.
    /// </summary>
    /// <remarks>
    ///   This property is automatically populated with any data resulting from a <b>SendRequest</b> API method call
    ///   and may be available in its entirety in the <b>Transfer</b> event.
    /// </remarks>
    [Description("This property includes the contents of the last response from the server.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String TransferredData {
      get {
        try {
          // Decoded on each read using the charset the engine reports for the response. If the
          // charset changes, the same bytes decode differently.
          return FtpClient.TextCodec.Decode(obj.GetTransferredData(), obj.GetCharset());
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   This property specifies the the maximum amount of data to be transferred.
    /// </summary>
    /// <remarks>
    ///   This property allows a user to specify the maximum amount of data to be included in TransferredDataB.
    /// </remarks>
    [Description("This property specifies the the maximum amount of data to be transferred.")]
    [Category("SOAP")]
    [DefaultValue(0L)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public long TransferredDataLimit {
      get {
        try {
          return obj.GetTransferredDataLimit();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // The default of 0 set in the constructor must match the DefaultValue of 0L.
          obj.SetTransferredDataLimit(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The full set of headers as received from the server.
    /// </summary>
    /// <remarks>
    ///   The full set of headers as received from the server. This property includes the full set of headers as
    ///   received from the server.
    /// </remarks>
    [Description("This property includes the full set of headers as received from the server.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String TransferredHeaders {
      get {
        try {
          return obj.GetTransferredHeaders();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   This property specifies the URL to fetch.
    /// </summary>
    /// <remarks>
    ///   This property specifies the URL to fetch. This contains the entire URL that is to be passed
    ///   to the server.
    /// </remarks>
    [Description("This property specifies the URL to fetch.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String URL {
      get {
        try {
          return obj.GetUrl();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetUrl(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A user name if authentication is to be used.
    /// </summary>
    /// <remarks>
    ///   A user name if authentication is to be used. This property includes a user name if authentication is to be
    ///   used. If the username and password are set, an authorization header will automatically be sent with every
    ///   request.
    /// </remarks>
    [Description("This property includes a user name if authentication is to be used.")]
    [Category("SOAP")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String User {
      get {
        try {
          return obj.GetUser();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          obj.SetUser(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Format of data returned or set.
    /// </summary>
    /// <remarks>
    ///   Format of data returned or set. This property determines the format for data returned by the component.
    ///   The default is vfXML.
    /// </remarks>
    [Description("Format of data returned or set.")]
    [Category("SOAP")]
    [DefaultValue(SoapValueFormats.vfXML)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public SoapValueFormats ValueFormat {
      get {
        try {
          return (SoapValueFormats) obj.GetSerializationMode();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // Cast to int. The enum numbering must match the engine's serialisation modes.
          obj.SetSerializationMode((int) value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A collection of attributes of the current element.
    /// </summary>
    /// <remarks>
    ///   A collection of attributes of the current element. This XMLAttributeList represents the collection of
    ///   attributes for the current XML element identified by the XElement and XPath properties.
    /// </remarks>
    [Description("A collection of attributes of the current element.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public XMLAttributeList XAttributes {
      get {
        try {
          // Wraps the engine's response nodes in a new list on each access.
          return new XMLAttributeList(obj.GetResponseNodes(), true);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Collection of child elements of the current element.
    /// </summary>
    /// <remarks>
    ///   Collection of child elements of the current element. This XMLElementList represents the collection of
    ///   children elements of the current element identified by the XElement and XPath properties.
    /// </remarks>
    [Description("Collection of child elements of the current element.")]
    [Category("SOAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public XMLElementList XChildren {
      get {
        try {
          return new XMLElementList(obj.GetBodyNodes(), true);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The name of the element pointed to by XPath .
    /// </summary>
    /// <remarks>
    ///   The name of the element pointed to by XPath. This is the name of the element pointed to by the XPath property
    ///   of the SOAP component.
    /// </remarks>
    [Description("The name of the element pointed to by XPath .")]
    [Category("XPath")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String XElement {
      get {
        try {
          return obj.GetElementName();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The namespace of the element pointed to by XPath .
    /// </summary>
    /// <remarks>
    ///   The namespace of the element pointed to by XPath. This is the namespace of the element pointed to by the XPath
    ///   property of the SOAP component.
    /// </remarks>
    [Description("The namespace of the element pointed to by XPath .")]
    [Category("XPath")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String XNamespace {
      get {
        try {
          return obj.GetNodeValue();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The parent of the element pointed to by XPath .
    /// </summary>
    /// <remarks>
    ///   The parent of the element pointed to by XPath. This is the parent of the element pointed to by the XPath
    ///   property of the SOAP component.
    /// </remarks>
    [Description("The parent of the element pointed to by XPath .")]
    [Category("XPath")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String XParent {
      get {
        try {
          return obj.GetNodeText();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   A path into the SOAPPacket received by the server.
    /// </summary>
    /// <remarks>
    ///   A path into the SOAPPacket received by the server. The element it selects is described by the XElement,
    ///   XNamespace, XParent, XPrefix and XText properties.
    /// </remarks>
    [Description("A path into the SOAPPacket received by the server.")]
    [Category("XPath")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public String XPath {
      get {
        try {
          // Returns the engine's current node marker, which may differ from the exact string that
          // was assigned.
          return obj.GetNodeMarker();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
      set {
        try {
          // Setting XPath moves the engine's current node. XElement, XText and the other X
          // properties read from that node afterward.
          obj.ConsumeNode(value);
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The prefix of the element pointed to by XPath .
    /// </summary>
    /// <remarks>
    ///   The prefix of the element pointed to by XPath. This is the prefix of the element pointed to by the XPath
    ///   property of the SOAP component.
    /// </remarks>
    [Description("The prefix of the element pointed to by XPath .")]
    [Category("XPath")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String XPrefix {
      get {
        try {
          return obj.GetNodeName();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   The text of the element pointed to by XPath .
    /// </summary>
    /// <remarks>
    ///   The text of the element pointed to by XPath. This is the text of the element pointed to by the XPath property
    ///   of the SOAP component.
    /// </remarks>
    [Description("The text of the element pointed to by XPath .")]
    [Category("XPath")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public String XText {
      get {
        try {
          return obj.GetBodyXml();
        }
        catch (FtpClient.EngineException e) {
          throw new GardeLiaSoapException(e);
        }
      }
    }

    /// <summary>
    ///   Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("SOAP")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public String RuntimeLicense {
      // Returns the stored key if there is one. Otherwise it derives a key once, and any failure
      // is swallowed so the getter returns an empty string instead of throwing.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
         int nr = 0;
          // nr is an out-parameter required by the helper. Its value is ignored.
          rtk = FtpClient.LicenseHelper.GetRuntimeKey(55, typeof(Soap), ref nr);
        }
        catch (Exception) {
        }
        return rtk == null ? "" : rtk;
      }
      set {
        // Null or empty leaves the current key unchanged. The only way to clear it is to pass "-".
        if (value != null && value.Length > 0) rtk = value;
        // Clearing the key does not reset rtk_pass, so an instance that already passed validation
        // stays usable.
        if (value == "-") rtk = null;
      }
    }

    #endregion

    #region Public Events

    /// <summary>
    ///   This event is fired immediately after a connection completes (or fails).
    /// </summary>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnConnected(object sender, SoapConnectedEventArgs e) {...}
    /// </pre>
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event EventHandler<SoapConnectedEventArgs> OnConnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      // Every Fire method builds its args only when a handler is attached, so events with no
      // subscribers cost nothing beyond this check.
      if (OnConnected != null) {
        SoapConnectedEventArgs e = new SoapConnectedEventArgs();
        // Charset is read from the engine at fire time, so it reflects the response currently
        // being processed.
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // Marshals only when a context is set and the caller is not already on it. Posting from
          // the context's own thread and then waiting would block that thread forever.
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnConnected,e);
          } else {
            this.OnConnected(this, e);
          }
        } catch (Exception ex) {
          // A handler exception never escapes into the engine's call stack. It is wrapped with
          // code -1, reported to OnError, and then stored as pending on the engine.
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(ce);
          // Stores the handler failure as pending on the engine rather than throwing it from here.
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   This event is fired to indicate changes in the connection state.
    /// </summary>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnConnectionStatus(object sender, SoapConnectionStatusEventArgs e) {...}
    /// </pre>
    [Description("This event is fired to indicate changes in the connection state.")]
    public event EventHandler<SoapConnectionStatusEventArgs> OnConnectionStatus;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      // Same pattern as Connected: args built, marshalled if needed, handler errors captured as
      // pending.
      if (OnConnectionStatus != null) {
        SoapConnectionStatusEventArgs e = new SoapConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnConnectionStatus,e);
          } else {
            this.OnConnectionStatus(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   This event is fired when a connection is closed.
    /// </summary>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnDisconnected(object sender, SoapDisconnectedEventArgs e) {...}
    /// </pre>
    [Description("This event is fired when a connection is closed.")]
    public event EventHandler<SoapDisconnectedEventArgs> OnDisconnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        SoapDisconnectedEventArgs e = new SoapDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnDisconnected,e);
          } else {
            this.OnDisconnected(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   Fired when a document finishes transferring.
    /// </summary>
    /// <remarks>
    ///   The EndTransfer event is fired when a document finishes transferring in either direction.
    ///   <i>Direction</i> is 0 for download and 1 for upload.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnEndTransfer(object sender, SoapEndTransferEventArgs e) {...}
    /// </pre>
    [Description("Fired when a document finishes transferring.")]
    public event EventHandler<SoapEndTransferEventArgs> OnEndTransfer;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        SoapEndTransferEventArgs e = new SoapEndTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnEndTransfer,e);
          } else {
            this.OnEndTransfer(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    /// <remarks>
    ///   The Error event is fired in case of an error detected by the component.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnError(object sender, SoapErrorEventArgs e) {...}
    /// </pre>
    [Description("Information about errors during data delivery.")]
    public event EventHandler<SoapErrorEventArgs> OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        SoapErrorEventArgs e = new SoapErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnError,e);
          } else {
            this.OnError(this, e);
          }
        } catch (Exception ex) {
          // Unlike the other Fire methods, this one does not call ReportEventError. That would
          // hand the failure back to the same OnError handler that just threw. The error is only
          // stored as pending on the engine.
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   This event is fired every time a header line comes in.
    /// </summary>
    /// <remarks>
    ///   The Header event is fired when a header line comes in. A header is a line sent by the server at the beginning
    ///   of a message. Field is the name of the header field returned by the server; Value specifies its value, if
    ///   any.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnHeader(object sender, SoapHeaderEventArgs e) {...}
    /// </pre>
    [Description("This event is fired every time a header line comes in.")]
    public event EventHandler<SoapHeaderEventArgs> OnHeader;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        SoapHeaderEventArgs e = new SoapHeaderEventArgs();
        e.Charset = obj.GetCharset();
        e._Field = field;
        e._Value = value;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnHeader,e);
          } else {
            this.OnHeader(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   This event fires once for each log message.
    /// </summary>
    /// <remarks>
    ///   The <i>Log</i> event reports the detailed progress of communication with the server.
    ///   <c>LogLevel</c> specifies a detail level.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnLog(object sender, SoapLogEventArgs e) {...}
    /// </pre>
    [Description("This event fires once for each log message.")]
    public event EventHandler<SoapLogEventArgs> OnLog;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        SoapLogEventArgs e = new SoapLogEventArgs();
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnLog,e);
          } else {
            this.OnLog(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   This event is fired when a redirection is received from the server.
    /// </summary>
    /// <remarks>
    ///   The Redirect event is fired when a redirect is received from the server. Location holds the address of where
    ///   the server wants the component to redirect to. The handler may change Accept to allow or refuse the redirect.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnRedirect(object sender, SoapRedirectEventArgs e) {...}
    /// </pre>
    [Description("This event is fired when a redirection is received from the server.")]
    public event EventHandler<SoapRedirectEventArgs> OnRedirect;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
        SoapRedirectEventArgs e = new SoapRedirectEventArgs();
        e.Charset = obj.GetCharset();
        e._Location = location;
        // The engine passes Accept as a one-element array so the handler's choice can flow back
        // out. Only index 0 is read or written.
        e._Accept = accept[0];
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnRedirect,e);
          } else {
            this.OnRedirect(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
        // Copied back after the try/catch, so a handler that throws still returns whatever Accept
        // held at that point. If no handler is attached, this block is skipped and accept[0] keeps
        // the engine's own value.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    ///   This event is fired for every cookie set by the server.
    /// </summary>
    /// <remarks>
    ///   The SetCookie event is fired for every cookie set by the server.
    /// 
    ///   The parameters specify the cookie's properties, such as the name-value pair, the expiry date, and so on.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnSetCookie(object sender, SoapSetCookieEventArgs e) {...}
    /// </pre>
    [Description("This event is fired for every cookie set by the server.")]
    public event EventHandler<SoapSetCookieEventArgs> OnSetCookie;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        SoapSetCookieEventArgs e = new SoapSetCookieEventArgs();
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSetCookie,e);
          } else {
            this.OnSetCookie(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   Fired after the server presents its certificate to the client.
    /// </summary>
    /// <remarks>
    ///   The SSLServerAuthentication event is fired after the server presents its certificate to the client. If the
    ///   client wishes to proceed with the connection, it must set Accept to <b>true</b>, otherwise it must set Accept
    ///   to <b>false</b>.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnSSLServerAuthentication(object sender, SoapSSLServerAuthenticationEventArgs e) {...}
    /// </pre>
    [Description("Fired after the server presents its certificate to the client.")]
    public event EventHandler<SoapSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      // Raised only when a handler is attached. Without one, accept[0] is left exactly as the
      // engine set it.
      if (OnSSLServerAuthentication != null) {
        SoapSSLServerAuthenticationEventArgs e = new SoapSSLServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // Same in/out pattern as Redirect. The handler's decision reaches the engine only through
        // accept[0].
        e._Accept = accept[0];
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSSLServerAuthentication,e);
          } else {
            this.OnSSLServerAuthentication(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
        // Runs even when the handler threw. The engine gets the last value written to e._Accept,
        // which may be the unchanged incoming value.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    ///   Shows the progress of the secure connection.
    /// </summary>
    /// <remarks>
    ///   Standard event for providing information about secure processing.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnSSLStatus(object sender, SoapSSLStatusEventArgs e) {...}
    /// </pre>
    [Description("Shows the progress of the secure connection.")]
    public event EventHandler<SoapSSLStatusEventArgs> OnSSLStatus;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        SoapSSLStatusEventArgs e = new SoapSSLStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._Message = message;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSSLStatus,e);
          } else {
            this.OnSSLStatus(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   Fired when a document starts transferring (after the headers).
    /// </summary>
    /// <remarks>
    ///   The StartTransfer event is fired when a document starts transferring in either direction.
    ///   <i>Direction</i> is 0 for download and 1 for upload.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnStartTransfer(object sender, SoapStartTransferEventArgs e) {...}
    /// </pre>
    [Description("Fired when a document starts transferring (after the headers).")]
    public event EventHandler<SoapStartTransferEventArgs> OnStartTransfer;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        SoapStartTransferEventArgs e = new SoapStartTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnStartTransfer,e);
          } else {
            this.OnStartTransfer(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   This event is fired when the HTTP status line is received from the server.
    /// </summary>
    /// <remarks>
    ///   The Status event is fired when the HTTP status line is received from the server.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnStatus(object sender, SoapStatusEventArgs e) {...}
    /// </pre>
    [Description("This event is fired when the HTTP status line is received from the server.")]
    public event EventHandler<SoapStatusEventArgs> OnStatus;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
        SoapStatusEventArgs e = new SoapStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnStatus,e);
          } else {
            this.OnStatus(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    /// <summary>
    ///   Fired while the response transfers.
    /// </summary>
    /// <remarks>
    ///   The Transfer event is fired while the component transfers the response message. <i>Direction</i> is 0 if
    ///   downloading and 1 if uploading. <i>BytesTransferred</i> is the total number of bytes that have been sent or
    ///   received so far. <i>PercentDone</i> indicates how much of the transfer has been completed, and is between 0
    ///   and 100, inclusive.
    /// </remarks>
    /// Developers should add an event handler method to this event that will be
    /// responsible for handling the event notification at runtime.  The format
    /// of the event handler is as follows.
    /// 
    /// <pre>
    /// public void OnTransfer(object sender, SoapTransferEventArgs e) {...}
    /// </pre>
    [Description("Fired while the response transfers.")]
    public event EventHandler<SoapTransferEventArgs> OnTransfer;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
      if (OnTransfer != null) {
        SoapTransferEventArgs e = new SoapTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        try {
          if (invoker != null && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnTransfer,e);
          } else {
            this.OnTransfer(this, e);
          }
        } catch (Exception ex) {
          FtpClient.EngineException ce = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetPendingError(ce);
        }
      }
    }

    #endregion

    #region Private Events

    /// <summary>
    /// Calls OnError directly on the current thread, bypassing InvokeThrough. The args carry no
    /// Charset. If OnError itself throws here, the exception propagates out of the calling Fire
    /// method's catch block.
    /// </summary>
    private void ReportEventError(FtpClient.EngineException ce) {
      if (OnError != null) {
        SoapErrorEventArgs e = new SoapErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetDescription();
        OnError(this, e);
      }
    }

    #endregion

    //********************************************************************
    //Methods required for InvokeThrough and thread safe event firing
    //********************************************************************
    // The SynchronizationContext that all events should be fired through.
    [DefaultValue(null),
      Description("If set to a valid Control, all event calls are synchronized through it."),
      Browsable(true)]
    public SynchronizationContext InvokeThrough {
      // A null value means events are raised on whatever thread the engine fires them from.
      get { return invoker; }
      // Can be changed at any time. A change affects the next event fired, not one already being
      // marshalled.
      set { invoker = value; }
    }

    /// <summary>
    /// Runs a handler on the InvokeThrough context and blocks the calling thread until the handler
    /// returns, so the engine never goes on while a handler is still running on another thread. The
    /// loop waits on syncObj in 10 ms slices and checks the finished flag. If the context never
    /// runs posted work, for example a UI thread that is itself blocked waiting on this component,
    /// the loop never exits.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
      // Holding syncObj serialises event delivery, so at most one posted handler is outstanding at
      // a time. The same object was passed to the engine in the constructor, so the engine shares
      // this lock.
      lock (syncObj) {
        bool finished = false;
        // The state argument is null, because the delegate captures the handler and args directly.
        // DynamicInvoke wraps handler exceptions in TargetInvocationException.
        System.Exception handlerError = null;
        invoker.Post(delegate {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
            // Set in finally so the waiting loop ends even when the handler throws. An exception
            // thrown inside the posted delegate is kept and rethrown below, to the
            // catch in the Fire method.
            finished = true;
          }
        }, null);

        // The flag is written on another thread without a memory barrier. The loop relies on the
        // wait call to pick up the new value on each pass.
        while (!finished) {
          FtpClient.ThreadWaiter.Wait(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      } // lock
    }

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot {
      // SyncRoot is owned by the engine and is separate from syncObj, which is used for event
      // marshalling.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
  }

}
