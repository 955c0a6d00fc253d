using System;
using System.Security.Principal;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using App.Transactions;
using System.Web;
namespace nsoftware.ZenviRio{
  /// <summary>
  ///   The Employee component represents QuickBooks Employee resource.
  /// </summary>
  /// <remarks>
  ///   <para>The Employee component encapsulates the QuickBooks API for Employee resource, providing methods for performing Employee operations, and properties for storing the resulting data.</para>
  ///   <para><b>Creating and storing an employee</b></para>
  ///   <para>
  ///   To create a new employee using the Employee component, first call Reset to clear the previous request. Next set the properties for Employee to be created. Next call Add to create and store the requested employee. Finally call Get with the employee Id to read the Employee back from QuickBooks and verify its existence.
  ///   </para>
  ///   <para><b>Reading an employee</b></para>
  ///   <para>
  ///   To read an employee using the Employee component, first call Reset to clear the previous request. Next call Get with the employee Id. The Employee component will return all of the employees properties.
  ///   </para>
  ///   <para><b>Updating an employee</b></para>
  ///   <para>
  ///   To update an employee using the Employee component, first call Reset to clear the previous request. Next call Get with the Id of Employee. Update the desired properties of Employee, and call Update. Finally call Get with the employee Id to read the Employee back from QuickBooks and verify its existence.
  ///   </para>
  ///   <para><b>Deleting an employee</b></para>
  ///   <para>
  ///   To delete an employee, call Reset to clear the previous request. Next call Get with the employee Id that should be deleted. Finally call Delete to remove it.
  ///   </para>
  /// </remarks>
  [LicenseProvider(typeof(nsoftware.ZenviRio.EmployeeExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Employee:System.ComponentModel.Component, App.Transactions.IComponentBase, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
    private App.Transactions.Employee obj;
    /// <summary>
    /// This lock is shared with obj at construction and held by the Fire methods while they wait
    /// for a marshalled handler.
    /// </summary>
    private object syncObj;
    private string rtk;
    /// <summary>
    /// This is the key for LicenseManager.LockContext and UnlockContext. It must be the same object
    /// for both calls.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();

    private static Object httpCtx = null;
    private static Object GetHttpContextBase()
    {
      return null;
    }

    private static Object GetHttpContext()
    {
      try
      {
        Object ctx = httpCtx != null ? httpCtx : GetHttpContextBase();
        return ctx;
      }
      catch (Exception)
      {
      }
      return null;
    }

    //licensing

    private License lob;
    
    public Employee():this(null, null) {
    }
    public Employee(string rtk):this(null, rtk) {
    }
    public Employee(System.ComponentModel.IContainer container)
      : this(container, null) {
    }

    /// <summary>
    /// This becomes true once a license or key has been accepted. Until then every public method
    /// validates rtk before doing anything.
    /// </summary>
    private bool rtk_pass = false;

    // This public constructor is needed
    // so that the component can be added to the Container collection
    public Employee(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container first means disposing the container disposes this component as
      // well.
      if (container != null) {
        container.Add(this);
      }
      
      // A NativeException while setting these defaults is swallowed. The component is still
      // created and licensing below still runs.
      try {
        syncObj = new Object();
        // Each call below is the backing call of a property setter, given that property's default.
        // Strings get "", IsActive gets true and enum-backed values get 0, so a fresh component
        // matches its DefaultValue attributes for those properties.
        obj = new App.Transactions.Employee(this, syncObj);
        obj.SetAccountNumber("");
        obj.SetAddress("");
        obj.SetAltPhone("");
        obj.SetEmail("");
        obj.SetEmployeeName("");
        obj.SetEmployeeType(0);
        obj.SetGender(0);
        obj.SetHiredDate("");
        obj.SetIsActive(true);
        obj.SetNotes("");
        obj.SetPayPeriod(0);
        obj.SetPayrollClassId("");
        obj.SetPayrollClassName("");
        obj.SetPhone("");
        obj.SetConnectionString("");
        obj.SetRequestMode(0);
        obj.SetReleasedDate("");
        obj.SetSsn("");
        obj.SetUseTimeData(0);
      }
      catch (App.Transactions.NativeException e) { }

      // rtk_pass stays false on the Validate path, so the first method call still runs ValidateKey
      // with the current rtk.
      if(App.Transactions.ISessionCommands.IsLicensed()) {
        rtk_pass = true;
      } else {
        if (rtk != null){
          this.rtk = rtk;
          // rtk_pass is set only after ValidateKey returns. A key that makes it throw leaves the
          // constructor with nothing set.
          App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
          rtk_pass = true;
        } else if (!((GetHttpContext() == null) || (LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Runtime)))
        {
          // LicenseManager.CurrentContext is process-wide. Locking on the LicenseManager type
          // keeps two components from swapping the context at the same time.
          Monitor.Enter(typeof(LicenseManager));
          try
          {
            // The previous context is saved so the finally blocks can put it back whatever
            // Validate does.
            LicenseContext oldContext = LicenseManager.CurrentContext;
            try
            {
              LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
              // LockContext and UnlockContext must get the same key object, or unlocking throws.
              // The field is static so every instance uses one key.
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(nsoftware.ZenviRio.Employee), this);
            }
            catch (Exception)
            {
            }
            finally
            {
              // Unlocking has to come before restoring the context, because CurrentContext cannot
              // be set while the manager is locked.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = oldContext;
            }
          }
          finally
          {
            Monitor.Exit(typeof(LicenseManager));
          }
        }
        else
        {
          // Normal path. Validate uses the LicenseProvider attribute on this class and throws
          // LicenseException when no valid license is granted. The License returned is kept so
          // MyDispose can release it.
          lob = LicenseManager.Validate(typeof(nsoftware.ZenviRio.Employee), this) as License;
        }
      }
    }
    
    private void MyDispose(){
      // lob is nulled after disposal so a second Dispose does not release the license twice.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    ///  Runtime license key (derived automatically from the development license).
    /// </summary>
    /// <remarks>
    ///  Use this property to package and deploy a component built with our  ZenviRio framework for .NET at design time.
    ///  <p>During the design phase, and when using the IDE, the component is used under a development license. When deployed, the component will
    ///  stop working unless rebuilt against a valid runtime key. This runtime key is supplied byu our team upon request.</p>
    /// </remarks>
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("Employee")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [DefaultValue("")]
    public String RuntimeLicense {
      get {
        // A key that was set or derived earlier is returned as is. An empty string counts as not
        // set.
        if (rtk != null && rtk.Length > 0) return rtk;
        else {
          try {
            Int32 _telriraStatus = 0;
            // The derived key is cached in rtk. A failure is swallowed and leaves rtk as it was.
            rtk = App.Transactions.LicenseKeyGenerator.GetRuntimeKey(37, typeof(nsoftware.ZenviRio.Employee), ref _telriraStatus);
          } catch(Exception) {
                    }
          // The getter never returns null. An unavailable key reads as "".
          return rtk != null ? rtk : "";
        }
      }
      set { 
        // Null or empty is ignored and the current key is kept. This lets designer code assign ""
        // without clearing a key.
        if ((value != null) && (value.Length > 0)) rtk = value;
        // "-" is the only way to clear the key. The next get then tries to derive it again. For
        // example, setting "-" followed by a get returns the derived key, or "" if that fails.
        if ((value == "-")) rtk = null;
      }
    }

    protected override void Dispose(bool disposing) {
      try {
			  MyDispose();
		  } finally {
			  // base.Dispose runs in finally so the component is still removed from its container
			  // when MyDispose throws.
			  base.Dispose(disposing);
		  }
    }

    /// <summary>
    ///   Information about the component. Click to visit the product web page.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(nsoftware.ZenviRio.AboutEmployeeTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
    public String About{
      get { return "QuickBooks Integrator 2016 [Build 7240]"; }
      // The setter ignores the value so designer-generated assignments compile and run. The getter
      // always returns the fixed text.
      set { }
    }

    public delegate void OnErrorHandler(Object sender, EmployeeErrorEventArgs e);
    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    public delegate void OnSSLServerAuthenticationHandler(Object sender, EmployeeSSLServerAuthenticationEventArgs e);
    /// <summary>
    ///   Fired after the server presents its certificate to the client.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    public delegate void OnSSLStatusHandler(Object sender, EmployeeSSLStatusEventArgs e);
    /// <summary>
    ///   Shows the progress of the secure connection.
    /// </summary>
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;

    public delegate void OnStatusHandler(Object sender, EmployeeStatusEventArgs e);
    /// <summary>
    ///   Shows the progress of the QuickBooks connection.
    /// </summary>
    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus;

    public delegate void OnWarningHandler(Object sender, EmployeeWarningEventArgs e);
    /// <summary>
    ///   Fired when a warning occurs.
    /// </summary>
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning;

    private Control invoker;

    /// <summary>
    ///   If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough {
      get {return invoker;}
      set {invoker = value;}
    }

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      // Both accessors go to obj. The syncObj used by the Fire methods was fixed at construction
      // and is a separate object.
      get {return obj.GetSyncRoot();}
      set {((App.Transactions.ISessionCommands)obj).SetSyncRoot(value);}
    }
    /// <summary>
    ///   Fires the OnError event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(Int32 errorCode, String description) {
      // When nothing is subscribed, no event args are built and no thread switch happens.
      if (OnError != null) {
        EmployeeErrorEventArgs args = new EmployeeErrorEventArgs();
        args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
        args._ErrorCode = errorCode; args._Description = description;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            Monitor.Enter(syncObj);
            try {
              // The handler runs on the control's thread while this thread waits for it while
              // holding syncObj. The loop polls for completion in 10 ms steps rather than blocking
              // once, and EndInvoke then completes the call. The same pattern is repeated in every
              // Fire method below, so change them together.
              IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, args});
              while(!ar.IsCompleted) {
                App.Transactions.SyncUtility.WaitOn(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }finally
            {
              Monitor.Exit(syncObj);
            }
          }else 
            OnError(this, args);
        } catch (Exception e) {
          // A failing OnError handler is only passed to ReportError. Raising OnError again from
          // here could repeat the same failure without end.
          App.Transactions.NativeException ex = new App.Transactions.NativeException(e, -1, "External application error: " + e.Message);
          obj.ReportError(ex);
        }
      }
    }
    /// <summary>
    ///   Fires the OnSSLServerAuthentication event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(Byte[] certEncoded, String certSubject, String certIssuer, String status, Boolean[] accept) {
      if (OnSSLServerAuthentication != null) {
        EmployeeSSLServerAuthenticationEventArgs args = new EmployeeSSLServerAuthenticationEventArgs();
        args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
        // Accept starts with the caller's value, so a handler that does nothing keeps the decision
        // the caller already made.
        args._CertEncodedB = certEncoded; args._CertSubject = certSubject; args._CertIssuer = certIssuer; args._Status = status; args._Accept = accept[0];
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            Monitor.Enter(syncObj);
            try {
              IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, args});
              while(!ar.IsCompleted) {
                App.Transactions.SyncUtility.WaitOn(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }finally
            {
              Monitor.Exit(syncObj);
            }
          }else 
            OnSSLServerAuthentication(this, args);
        } catch (Exception e) {
          App.Transactions.NativeException ex = new App.Transactions.NativeException(e, -1, "External application error: " + e.Message);
          // This error notice goes straight to OnError on the current thread and not through
          // InvokeThrough. Its Charset is left unset.
          if (OnError != null) {
            EmployeeErrorEventArgs err = new EmployeeErrorEventArgs();
            err._ErrorCode = ex.GetCode(); err._Description = ex.GetDescription();
            OnError(this, err);
          }
          obj.ReportError(ex);
        }
        // The caller's one-element array works as an out parameter. Whatever the handler left in
        // Accept is copied back. If the handler threw, the value passed in is returned unchanged.
        accept[0] = args._Accept;
      }
    }
    /// <summary>
    ///   Fires the OnSSLStatus event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(String message) {
      if (OnSSLStatus != null) {
        EmployeeSSLStatusEventArgs args = new EmployeeSSLStatusEventArgs();
        args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
        args._Message = message;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            Monitor.Enter(syncObj);
            try {
              IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, args});
              while(!ar.IsCompleted) {
                App.Transactions.SyncUtility.WaitOn(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }finally
            {
              Monitor.Exit(syncObj);
            }
          }else 
            OnSSLStatus(this, args);
        } catch (Exception e) {
          App.Transactions.NativeException ex = new App.Transactions.NativeException(e, -1, "External application error: " + e.Message);
          if (OnError != null) {
            EmployeeErrorEventArgs err = new EmployeeErrorEventArgs();
            err._ErrorCode = ex.GetCode(); err._Description = ex.GetDescription();
            OnError(this, err);
          }
          obj.ReportError(ex);
        }
      }
    }
    /// <summary>
    ///   Fires the OnStatus event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(String message) {
      if (OnStatus != null) {
        EmployeeStatusEventArgs args = new EmployeeStatusEventArgs();
        args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
        args._Message = message;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            Monitor.Enter(syncObj);
            try {
              IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] {this, args});
              while(!ar.IsCompleted) {
                App.Transactions.SyncUtility.WaitOn(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }finally
            {
              Monitor.Exit(syncObj);
            }
          }else 
            OnStatus(this, args);
        } catch (Exception e) {
          App.Transactions.NativeException ex = new App.Transactions.NativeException(e, -1, "External application error: " + e.Message);
          if (OnError != null) {
            EmployeeErrorEventArgs err = new EmployeeErrorEventArgs();
            err._ErrorCode = ex.GetCode(); err._Description = ex.GetDescription();
            OnError(this, err);
          }
          obj.ReportError(ex);
        }
      }
    }
    /// <summary>
    ///   Fires the OnWarning event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(Int32 code, String description) {
      if (OnWarning != null) {
        EmployeeWarningEventArgs args = new EmployeeWarningEventArgs();
        args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
        args._Code = code; args._Description = description;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            Monitor.Enter(syncObj);
            try {
              IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[] {this, args});
              while(!ar.IsCompleted) {
                App.Transactions.SyncUtility.WaitOn(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }finally
            {
              Monitor.Exit(syncObj);
            }
          }else 
            OnWarning(this, args);
        } catch (Exception e) {
          App.Transactions.NativeException ex = new App.Transactions.NativeException(e, -1, "External application error: " + e.Message);
          if (OnError != null) {
            EmployeeErrorEventArgs err = new EmployeeErrorEventArgs();
            err._ErrorCode = ex.GetCode(); err._Description = ex.GetDescription();
            OnError(this, err);
          }
          obj.ReportError(ex);
        }
      }
    }
    /// <summary>
    ///   Payroll property: Employee Earnings.
    /// </summary>
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Payroll property: Employee Earnings.")]
    [Category("Employee")]
    public EmployeeEarningsList Earnings {
    	get {
      	try {
          // Each read builds a new wrapper, so two reads are never the same object. Failures here
          // surface as ZenviRioException, not ZenviRioEmployeeException.
          return new EmployeeEarningsList(obj.GetEarningsList(), false);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioException(e);
        }
      }
		}

    /// <summary>
    ///   This property contains information about an employee's sick time.
    /// </summary>
		[Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("This property contains information about an employee's sick time.")]
    [Category("Employee")]
    public EmployeeTimeOff SickTime {
    	get {
      	try {
          App.Transactions.AccrualHours r = obj.GetSickHours();
          // Null maps to null in both directions. Each non-null read wraps the data in a new
          // EmployeeTimeOff, so changes to a returned wrapper only matter if it is assigned back.
          return r != null ? new EmployeeTimeOff(r) : null;
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
      	try {
          // Assigning null passes null on, which removes the value rather than being ignored.
          obj.SetSickHours(value != null ? value.Unwrap() : null);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSickTime() {
			return SickTime != null;
		}

    /// <summary>
    ///   This property contains information about an employee's vacation time.
    /// </summary>
		[Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("This property contains information about an employee's vacation time.")]
    [Category("Employee")]
    public EmployeeTimeOff VacationTime {
    	get {
      	try {
          App.Transactions.AccrualHours r = obj.GetVacationHours();
          return r != null ? new EmployeeTimeOff(r) : null;
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
      	try {
          obj.SetVacationHours(value != null ? value.Unwrap() : null);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeVacationTime() {
			return VacationTime != null;
		}

    /// <summary>
    ///   Account number for this entity.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Account number for this entity.")]
    [Category("Employee")]
    public String AccountNumber {
      get {
        try {
          // Only NativeException is wrapped as ZenviRioEmployeeException. Any other exception reaches
          // the caller unchanged. Every property and method below follows this rule.
          return obj.GetAccountNumber();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetAccountNumber(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Address of employee.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Address of employee.")]
    [Category("Employee")]
    public String Address {
      get {
        try {
          return obj.GetAddress();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetAddress(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Alternate phone number of entity.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Alternate phone number of entity.")]
    [Category("Employee")]
    public String AltPhone {
      get {
        try {
          return obj.GetAltPhone();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetAltPhone(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Email address of entity.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Email address of entity.")]
    [Category("Employee")]
    public String Email {
      get {
        try {
          return obj.GetEmail();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetEmail(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Employee's name.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Employee's name.")]
    [Category("Employee")]
    public String EmployeeName {
      get {
        try {
          return obj.GetEmployeeName();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetEmployeeName(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Type of employee.
    /// </summary>
    [Browsable(true)]
    [Description("Type of employee.")]
    [DefaultValue(EmployeeEmployeeTypes.etUnspecified)]
    [Category("Employee")]
    public EmployeeEmployeeTypes EmployeeType {
      get {
        try {
          // The int is cast without a range check. A value outside the enum gives an undefined
          // enum value, not an exception. The same holds for Gender, PayPeriod, QBRequestMode and
          // UseTimeDataToCreatePaychecks.
          return (EmployeeEmployeeTypes) obj.GetEmployeeType();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetEmployeeType((int) value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Gender of Employee .
    /// </summary>
    [Browsable(true)]
    [Description("Gender of Employee .")]
    [DefaultValue(EmployeeGenders.gUnspecified)]
    [Category("Employee")]
    public EmployeeGenders Gender {
      get {
        try {
          return (EmployeeGenders) obj.GetGender();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetGender((int) value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Date employee was hired.
    /// </summary>
    [Browsable(true)]
    [Description("Date employee was hired.")]
    [DefaultValue("")]
    [Category("Employee")]
    public String HiredDate {
      get {
        try {
          return obj.GetHiredDate();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetHiredDate(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Whether or not entity is active.
    /// </summary>
    [Browsable(true)]
    [Description("Whether or not entity is active.")]
    [DefaultValue(true)]
    [Category("Employee")]
    public Boolean IsActive {
      get {
        try {
          return obj.GetIsActive();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetIsActive(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Notes for this transaction.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Notes for this transaction.")]
    [Category("Employee")]
    public String Notes {
      get {
        try {
          return obj.GetNotes();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetNotes(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Payroll property: Indicates how often employees are paid.
    /// </summary>
    [Browsable(true)]
    [Description("Payroll property: Indicates how often employees are paid.")]
    [DefaultValue(EmployeePayPeriods.ppNotSet)]
    [Category("Employee")]
    public EmployeePayPeriods PayPeriod {
      get {
        try {
          return (EmployeePayPeriods) obj.GetPayPeriod();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetPayPeriod((int) value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Payroll property: class of the employee payroll info.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Payroll property: class of the employee payroll info.")]
    [Category("Employee")]
    public String PayrollClassId {
      get {
        try {
          return obj.GetPayrollClassId();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetPayrollClassId(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Payroll property: class of the employee payroll info.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Payroll property: class of the employee payroll info.")]
    [Category("Employee")]
    public String PayrollClassName {
      get {
        try {
          return obj.GetPayrollClassName();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetPayrollClassName(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Phone number of entity.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Phone number of entity.")]
    [Category("Employee")]
    public String Phone {
      get {
        try {
          return obj.GetPhone();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetPhone(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
    [Category("Employee")]
    public String QBConnectionString {
      get {
        try {
          // The cast selects AccountingConnection's GetConnectionString; without it the call
          // binds to the bool GetConnectionString that QbRequestBase declares.
          return ((App.Transactions.AccountingConnection) obj).GetConnectionString();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetConnectionString(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   The request aggregate.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The request aggregate.")]
    [Category("Employee")]
    public String QBRequestAggregate {
      get {
        try {
          return obj.GetRequestXml2();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetRequestXml(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   The Id of the next message to be sent to QuickBooks.
    /// </summary>
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The Id of the next message to be sent to QuickBooks.")]
    [DefaultValue("")]
    [Category("Employee")]
    public String QBRequestId {
      get {
        try {
          // Read through the AccountingConnection type, while the setter calls SetMessageSetId on
          // obj directly.
          return ((App.Transactions.AccountingConnection) obj).GetMessageSetId();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetMessageSetId(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Defines whether the request is made online or stored offline.
    /// </summary>
    [DefaultValue(EmployeeQBRequestModes.rmOnline)]
    [Browsable(true)]
    [Description("Defines whether the request is made online or stored offline.")]
    [Category("Employee")]
    public EmployeeQBRequestModes QBRequestMode {
      get {
        try {
          return (EmployeeQBRequestModes) obj.GetRequestMode();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetRequestMode((int) value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   The last QBXML response aggregate received from QuickBooks.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The last QBXML response aggregate received from QuickBooks.")]
    [Category("Employee")]
    public String QBResponseAggregate {
      get {
        try {
          // The cast selects QbRequestBase's GetResponseXml.
          return ((App.Transactions.QbRequestBase) obj).GetResponseXml();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          // Assigning replaces the stored response text through obj. Because it is hidden from the
          // designer, it is never written to designer code.
          obj.ProcessResponseXml(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   The version of QBXML used in the outgoing message.
    /// </summary>
    [DefaultValue("3.0")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The version of QBXML used in the outgoing message.")]
    [Category("Employee")]
    public String QBXMLVersion {
      get {
        try {
          // The cast selects AccountingConnection's GetQbxmlVersion.
          return ((App.Transactions.AccountingConnection) obj).GetQbxmlVersion();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetQbxmlVersion(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   An alphanumerical identifier generated by the server.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("An alphanumerical identifier generated by the server.")]
    [DefaultValue("")]
    [Category("Employee")]
    public String RefId {
      get {
        try {
          // Read-only. The value is set by the server and can only be read back.
          return obj.GetListId();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Date employee was released.
    /// </summary>
    [Browsable(true)]
    [Description("Date employee was released.")]
    [DefaultValue("")]
    [Category("Employee")]
    public String ReleasedDate {
      get {
        try {
          return obj.GetReleasedDate();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetReleasedDate(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Social security number.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Social security number.")]
    [Category("Employee")]
    public String SSN {
      get {
        try {
          return obj.GetSSN();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetSsn(value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Payroll property: Indicates whether time data is used to create paychecks for this employee.
    /// </summary>
    [Browsable(true)]
    [Description("Payroll property: Indicates whether time data is used to create paychecks for this employee.")]
    [DefaultValue(EmployeeUseTimeDataToCreatePaychecks.tdNotSet)]
    [Category("Employee")]
    public EmployeeUseTimeDataToCreatePaychecks UseTimeDataToCreatePaychecks {
      get {
        try {
          return (EmployeeUseTimeDataToCreatePaychecks) obj.GetUseTimeData();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
      set {
        try {
          obj.SetUseTimeData((int) value);
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioEmployeeException(e);
        }
      }
    }
    /// <summary>
    ///   Creates a new Employee.
    /// </summary>
    public void Add() {
		  // The key is checked at most once per instance once it passes. The flag is assigned
		  // after ValidateKey, so a call that throws leaves it false and the next method call
		  // checks again. Every public method starts with this same block.
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.SendAdd();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Checks the status of a previously sent request.
    /// </summary>
    public String CheckRequestStatus(String requestId) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        return obj.CheckRequestStatus(requestId);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Closes the QuickBooks connection.
    /// </summary>
    public void CloseQBConnection() {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.CloseConnection();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }

    public String Config(String configurationString) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      // "NodeID" is answered here without reaching obj. The comparison is exact and
      // case-sensitive, so "nodeid" is passed on to obj.
      if(configurationString == "NodeID") {
        return App.Transactions.ConfigDefaults.GetNodeId();
      }
      try {
        return ((App.Transactions.ISessionCommands) obj).Config(configurationString);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }

    /// <summary>
    ///   Deletes the object in QuickBooks.
    /// </summary>
    public void Delete() {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      // The cast makes member lookup go through QbRequestBase here.
      try {
        ((App.Transactions.QbRequestBase) obj).SendQuery();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Gets details of an existing Employee.
    /// </summary>
    public void Get(String id) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.SendGet(id);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }

    /// <summary>
    /// Gets details of an existing Employee by its full name.
    /// </summary>
    public void GetByName(String fullName) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.BuildGetByName(fullName);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }

    /// <summary>
    ///   Retrieves the value of an existing user-defined custom field.
    /// </summary>
    public String GetCustomField(String fieldName) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        return obj.FindCustomFieldValue(fieldName);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }

    /// <summary>
    ///   Imports object data from QBXML.
    /// </summary>
    public void ImportQBXML(String XMLData) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      // The cast picks QbRequestBase's ProcessResponse.
      try {
        ((App.Transactions.QbRequestBase) obj).ProcessResponse(XMLData);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Opens the QuickBooks connection.
    /// </summary>
    public void OpenQBConnection() {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.OpenConnection();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Resets all properties to their default values.
    /// </summary>
    public void Reset() {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        // The class remarks ask for this before Add or Get so values from an earlier request are
        // not sent again.
        obj.ResetResponse();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Sets the value of an existing user-defined custom field.
    /// </summary>
    public void SetCustomField(String fieldName, String fieldValue) {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.SetCustomField(fieldName, fieldValue);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }
    /// <summary>
    ///   Updates the object in QuickBooks.
    /// </summary>
    public void Update() {
		  if (!rtk_pass){
        App.Transactions.LicenseKeyGenerator.ValidateKey(37, typeof(nsoftware.ZenviRio.Employee), rtk);
		    rtk_pass = true;
		  }
      try {
        obj.SendMod();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioEmployeeException(e);
      }
    }

  }
}
