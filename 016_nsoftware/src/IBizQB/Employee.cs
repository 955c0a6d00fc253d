using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using nsoftware.core;
using nsoftware.core.j2cs;


namespace nsoftware.IBizQB{
[DefaultEvent("OnWarning")]
[LicenseProvider(typeof(EmployeeExtraValues))]
public class Employee : System.Web.UI.Control, ibq42bm{
  internal ibq42ar obj;
  private System.ComponentModel.License lob;
  private EarningsRateIndexer _EarningsRate;
  private EarningsRatePercentIndexer _EarningsRatePercent;
  private EarningsWageIdIndexer _EarningsWageId;
  private EarningsWageNameIndexer _EarningsWageName;
  private static readonly object licenseManagerLock = new object();
  private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";
  private static object GetHttpContextBase() { //read the HttpContext in a separate method so that it can be compiled out on non .NET 4.0 platforms
    #if !MONO40
    return System.Web.HttpContext.Current;
    #else
    return null;
    #endif
  }
  private static object GetHttpContext() {
    try {
      return GetHttpContextBase();
    } catch (Exception) {
      return null;
    }
  }
  private static bool FromLocalHostBase() { //read the HttpContext in a separate method so that it can be compiled out on non .NET 4.0 platforms
    Object ctx = GetHttpContext(); 
    if (ctx != null) {
      try {
        #if !MONO40
        System.Web.HttpContext context = (System.Web.HttpContext)ctx;
        string hostIP = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
        if (context.Request.UserHostAddress.Equals(hostIP))
          return true;
        if (context.Request.UserHostAddress.StartsWith("127.0.0."))
          return true;
        #endif
      }
      catch (Exception) { }
    }
    return false;
  }
  private static bool FromLocalHost() {
    try {
      return FromLocalHostBase();
    } catch (Exception) { }
    return false;
  }

  public Employee() 
  : this(null, null) {}
  public Employee(System.ComponentModel.IContainer container) 
  : this(container, null) {}
  public Employee(string initstr) 
  : this(null, initstr) {}
  public Employee(System.ComponentModel.IContainer container, string initstr) {
    string local_initstr = initstr;
  if (container != null) container.Add(this);
    try {
      obj = new ibq42ar(this, this);
      EarningsRate = new EarningsRateIndexer(obj);
      EarningsRatePercent = new EarningsRatePercentIndexer(obj);
      EarningsWageId = new EarningsWageIdIndexer(obj);
      EarningsWageName = new EarningsWageNameIndexer(obj);

      this.obj.SetAccountNumber(ibq42d.a(""));
      this.obj.SetAddress(ibq42d.a(""));
      this.obj.SetAltPhone(ibq42d.a(""));
      this.obj.SetEarningsCount(0);
      this.obj.SetEmail(ibq42d.a(""));
      this.obj.SetEmployeeName(ibq42d.a(""));
      this.obj.SetEmployeeType(0);
      this.obj.SetGender(0);
      this.obj.SetHiredDate(ibq42d.a(""));
      this.obj.c(true);
      this.obj.SetNotes(ibq42d.a(""));
      this.obj.SetPayPeriod(0);
      this.obj.SetPayrollClassId(ibq42d.a(""));
      this.obj.SetPayrollClassName(ibq42d.a(""));
      this.obj.SetPhone(ibq42d.a(""));
      this.obj.cx(ibq42d.a(""));
      this.obj.aw(ibq42d.a(""));
      this.obj.ar(0);
      this.obj.SetReleasedDate(ibq42d.a(""));
      this.obj.SetSickAccrualStartDate(ibq42d.a(""));
      this.obj.SetSickMaximumTime(ibq42d.a(""));
      this.obj.SetSickTimeAccrualPeriod(0);
      this.obj.SetSickTimeAccrued(ibq42d.a(""));
      this.obj.SetSickTimeAvailable(ibq42d.a(""));
      this.obj.SetSickTimeResetsEachYear(false);
      this.obj.SetSickTimeUsed(ibq42d.a(""));
      this.obj.SetSSN(ibq42d.a(""));
      this.obj.SetUseTimeDataToCreatePaychecks(0);
      this.obj.SetVacationAccrualStartDate(ibq42d.a(""));
      this.obj.SetVacationMaximumTime(ibq42d.a(""));
      this.obj.SetVacationTimeAccrualPeriod(0);
      this.obj.SetVacationTimeAccrued(ibq42d.a(""));
      this.obj.SetVacationTimeAvailable(ibq42d.a(""));
      this.obj.SetVacationTimeResetsEachYear(false);
      this.obj.SetVacationTimeUsed(ibq42d.a(""));
    }
    catch (ibq42ez) { }
    if (System.Type.GetType("Mono.Runtime") != null) {
      //do nothing
    }
    else if (local_initstr != null)
      ibq42ba.a(37, typeof(Employee), local_initstr);
    else if (FromLocalHost()) { //No key needed if used from development machine
      //do nothing
    }
    else if ((GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
      //Provide special validation for Web Pages.
      lock(typeof(System.ComponentModel.LicenseManager)) {
        System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          System.ComponentModel.LicenseManager.CurrentContext = new ibq42gc();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(Employee), this);
        } catch (Exception) {
          int value = 0;
          ibq42ba.a(37, typeof(Employee), ref value);
        }
        finally {
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = context;
        }
      }
    }
    else {
      lob = System.ComponentModel.LicenseManager.Validate(typeof(Employee), this);
    }
  }

  private void MyDispose() {
    if (this.lob != null) {
      lob.Dispose();
      lob = null;
    }
    obj.Dispose();
  }

  public override void Dispose(){
    try{MyDispose();}finally{
    base.Dispose();}
  }

  override protected void Render(HtmlTextWriter output) {
    if (HttpContext.Current == null) {
      output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from Sample Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
    }
  }

  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutEmployeeTypeEditor), typeof(UITypeEditor))]
  public string About {
    get { return "";}
    set {}
  }

  public delegate void OnErrorHandler(object sender, EmployeeErrorEventArgs e);
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  public delegate void OnStatusHandler(object sender, EmployeeStatusEventArgs e);
  [Description("Shows the progress of the QuickBooks connection.")]
  public event OnStatusHandler OnStatus;

  public delegate void OnWarningHandler(object sender, EmployeeWarningEventArgs e);
  [Description("Fired when a warning occurs.")]
  public event OnWarningHandler OnWarning;

  void ibq42da.b(int errorCode, ibq42d description){
    if (OnError != null) {
      EmployeeErrorEventArgs e = new EmployeeErrorEventArgs();
      e._ErrorCode = errorCode;
      e._Description = ibq42d.a(description);
      try{
        OnError(this, e);
      } catch(Exception ex) {
        ibq42ez _ex = new ibq42ez(ex);
        if(!this.obj.ea()){ throw _ex; }
      }
    }
  }

  void ibq42da.a(ibq42d message){
    if (OnStatus != null) {
      EmployeeStatusEventArgs e = new EmployeeStatusEventArgs();
      e._Message = ibq42d.a(message);
      try{
        OnStatus(this, e);
      } catch(Exception ex) {
        ibq42ez _ex = new ibq42ez(ex);
        if(!this.obj.ea()){ throw _ex; }
      }
    }
  }

  void ibq42da.a(int code, ibq42d description){
    if (OnWarning != null) {
      EmployeeWarningEventArgs e = new EmployeeWarningEventArgs();
      e._Code = code;
      e._Description = ibq42d.a(description);
      try{
        OnWarning(this, e);
      } catch(Exception ex) {
        ibq42ez _ex = new ibq42ez(ex);
        if(!this.obj.ea()){ throw _ex; }
      }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Account number for this entity.")]
  [Browsable(true)]
  public string AccountNumber {
    get {
      String retval = ibq42d.a(this.obj.GetAccountNumber());
      return retval;
    }
    set {
      try{
        this.obj.SetAccountNumber(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Address of employee.")]
  [Browsable(true)]
  public string Address {
    get {
      String retval = ibq42d.a(this.obj.GetAddress());
      return retval;
    }
    set {
      try{
        this.obj.SetAddress(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Alternate phone number of entity.")]
  [Browsable(true)]
  public string AltPhone {
    get {
      String retval = ibq42d.a(this.obj.GetAltPhone());
      return retval;
    }
    set {
      try{
        this.obj.SetAltPhone(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(0)]
  [Description("Payroll property: Number of Earnings elements.")]
  [Browsable(true)]
  public int EarningsCount {
    get {
      int retval = this.obj.GetEarningsCount();
      return retval;
    }
    set {
      try{
        this.obj.SetEarningsCount(value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  public EarningsRateIndexer EarningsRate {
    get { return _EarningsRate; }
    set { _EarningsRate = (EarningsRateIndexer)value; }
  }

  public EarningsRatePercentIndexer EarningsRatePercent {
    get { return _EarningsRatePercent; }
    set { _EarningsRatePercent = (EarningsRatePercentIndexer)value; }
  }

  public EarningsWageIdIndexer EarningsWageId {
    get { return _EarningsWageId; }
    set { _EarningsWageId = (EarningsWageIdIndexer)value; }
  }

  public EarningsWageNameIndexer EarningsWageName {
    get { return _EarningsWageName; }
    set { _EarningsWageName = (EarningsWageNameIndexer)value; }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Email address of entity.")]
  [Browsable(true)]
  public string Email {
    get {
      String retval = ibq42d.a(this.obj.GetEmail());
      return retval;
    }
    set {
      try{
        this.obj.SetEmail(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Employee's name.")]
  [Browsable(true)]
  public string EmployeeName {
    get {
      String retval = ibq42d.a(this.obj.GetEmployeeName());
      return retval;
    }
    set {
      try{
        this.obj.SetEmployeeName(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeeEmployeeTypes.Regular)]
  [Description("Type of employee.")]
  [Browsable(true)]
  public EmployeeEmployeeTypes EmployeeType {
    get {
      EmployeeEmployeeTypes retval = (EmployeeEmployeeTypes)this.obj.GetEmployeeType();
      return retval;
    }
    set {
      try{
        this.obj.SetEmployeeType((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeeGenders.Male)]
  [Description("Gender of Employee .")]
  [Browsable(true)]
  public EmployeeGenders Gender {
    get {
      EmployeeGenders retval = (EmployeeGenders)this.obj.GetGender();
      return retval;
    }
    set {
      try{
        this.obj.SetGender((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Date employee was hired.")]
  [Browsable(true)]
  public string HiredDate {
    get {
      String retval = ibq42d.a(this.obj.GetHiredDate());
      return retval;
    }
    set {
      try{
        this.obj.SetHiredDate(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(true)]
  [Description("Whether or not entity is active.")]
  [Browsable(true)]
  public bool IsActive {
    get {
      bool retval = this.obj.h();
      return retval;
    }
    set {
      try{
        this.obj.c(value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Notes for this transaction.")]
  [Browsable(true)]
  public string Notes {
    get {
      String retval = ibq42d.a(this.obj.GetNotes());
      return retval;
    }
    set {
      try{
        this.obj.SetNotes(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeePayPeriods.None)]
  [Description("Payroll property: Indicates how often employees are paid.")]
  [Browsable(true)]
  public EmployeePayPeriods PayPeriod {
    get {
      EmployeePayPeriods retval = (EmployeePayPeriods)this.obj.GetPayPeriod();
      return retval;
    }
    set {
      try{
        this.obj.SetPayPeriod((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: class of the employee payroll info.")]
  [Browsable(true)]
  public string PayrollClassId {
    get {
      String retval = ibq42d.a(this.obj.GetPayrollClassId());
      return retval;
    }
    set {
      try{
        this.obj.SetPayrollClassId(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: class of the employee payroll info.")]
  [Browsable(true)]
  public string PayrollClassName {
    get {
      String retval = ibq42d.a(this.obj.GetPayrollClassName());
      return retval;
    }
    set {
      try{
        this.obj.SetPayrollClassName(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Phone number of entity.")]
  [Browsable(true)]
  public string Phone {
    get {
      String retval = ibq42d.a(this.obj.GetPhone());
      return retval;
    }
    set {
      try{
        this.obj.SetPhone(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Request aggregate for an Add.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string QBAddRequestAggregate {
    get {
      String retval = ibq42d.a(this.obj.bh());
      return retval;
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("The last XML response aggregate received from QuickBooks.")]
  [Browsable(true)]
  public string QBResponseAggregate {
    get {
      String retval = ibq42d.a(this.obj.bm());
      return retval;
    }
    set {
      try{
        this.obj.cx(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("An aggregate consisting of various QuickBooks connection properties.")]
  [Browsable(true)]
  public string QBConnectionString {
    get {
      String retval = ibq42d.a(this.obj.bw());
      return retval;
    }
    set {
      try{
        this.obj.aw(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("The file currently open in QuickBooks.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string QBOpenCompanyFile {
    get {
      String retval = ibq42d.a(this.obj.bv());
      return retval;
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeeQBConnectionModes.Open)]
  [Description("The mode of connection to QuickBooks.")]
  [Browsable(true)]
  public EmployeeQBConnectionModes QBConnectionMode {
    get {
      EmployeeQBConnectionModes retval = (EmployeeQBConnectionModes)this.obj.b5();
      return retval;
    }
    set {
      try{
        this.obj.ar((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("The Id of the next message to be sent to QuickBooks.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string QBRequestId {
    get {
      String retval = ibq42d.a(this.obj.bt());
      return retval;
    }
    set {
      try{
        this.obj.av(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("3.0")]
  [Description("The version of QBXML used in the outgoing message.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string QBXMLVersion {
    get {
      String retval = ibq42d.a(this.obj.bz());
      return retval;
    }
    set {
      try{
        this.obj.cu(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Request aggregate for an Update.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string QBUpdateRequestAggregate {
    get {
      String retval = ibq42d.a(this.obj.bq());
      return retval;
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("An alphanumerical identifier generated by the server.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string RefId {
    get {
      String retval = ibq42d.a(this.obj.GetRefId());
      return retval;
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Date employee was released.")]
  [Browsable(true)]
  public string ReleasedDate {
    get {
      String retval = ibq42d.a(this.obj.GetReleasedDate());
      return retval;
    }
    set {
      try{
        this.obj.SetReleasedDate(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Date sick time is accrued from")]
  [Browsable(true)]
  public string SickAccrualStartDate {
    get {
      String retval = ibq42d.a(this.obj.GetSickAccrualStartDate());
      return retval;
    }
    set {
      try{
        this.obj.SetSickAccrualStartDate(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: The maximum amount of sick time which can be accrued.")]
  [Browsable(true)]
  public string SickMaximumTime {
    get {
      String retval = ibq42d.a(this.obj.GetSickMaximumTime());
      return retval;
    }
    set {
      try{
        this.obj.SetSickMaximumTime(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeeSickTimeAccrualPeriods.PerFiscalYear)]
  [Description("Payroll property: How an employee accrues sick time.")]
  [Browsable(true)]
  public EmployeeSickTimeAccrualPeriods SickTimeAccrualPeriod {
    get {
      EmployeeSickTimeAccrualPeriods retval = (EmployeeSickTimeAccrualPeriods)this.obj.GetSickTimeAccrualPeriod();
      return retval;
    }
    set {
      try{
        this.obj.SetSickTimeAccrualPeriod((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Sick time employee will accrue per period.")]
  [Browsable(true)]
  public string SickTimeAccrued {
    get {
      String retval = ibq42d.a(this.obj.GetSickTimeAccrued());
      return retval;
    }
    set {
      try{
        this.obj.SetSickTimeAccrued(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Sick time available for this employee.")]
  [Browsable(true)]
  public string SickTimeAvailable {
    get {
      String retval = ibq42d.a(this.obj.GetSickTimeAvailable());
      return retval;
    }
    set {
      try{
        this.obj.SetSickTimeAvailable(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(false)]
  [Description("Payroll property: Indicates whether sick time resets or carries over each year.")]
  [Browsable(true)]
  public bool SickTimeResetsEachYear {
    get {
      bool retval = this.obj.GetSickTimeResetsEachYear();
      return retval;
    }
    set {
      try{
        this.obj.SetSickTimeResetsEachYear(value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Sick time employee has used.")]
  [Browsable(true)]
  public string SickTimeUsed {
    get {
      String retval = ibq42d.a(this.obj.GetSickTimeUsed());
      return retval;
    }
    set {
      try{
        this.obj.SetSickTimeUsed(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Social security number.")]
  [Browsable(true)]
  public string SSN {
    get {
      String retval = ibq42d.a(this.obj.GetSSN());
      return retval;
    }
    set {
      try{
        this.obj.SetSSN(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeeUseTimeDataToCreatePaychecks.Not)]
  [Description("Payroll property: Indicates whether time data is used to create paychecks for this employee.")]
  [Browsable(true)]
  public EmployeeUseTimeDataToCreatePaychecks UseTimeDataToCreatePaychecks {
    get {
      EmployeeUseTimeDataToCreatePaychecks retval = (EmployeeUseTimeDataToCreatePaychecks)this.obj.GetUseTimeDataToCreatePaychecks();
      return retval;
    }
    set {
      try{
        this.obj.SetUseTimeDataToCreatePaychecks((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Date vacation time is accrued from")]
  [Browsable(true)]
  public string VacationAccrualStartDate {
    get {
      String retval = ibq42d.a(this.obj.GetVacationAccrualStartDate());
      return retval;
    }
    set {
      try{
        this.obj.SetVacationAccrualStartDate(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: The maximum amount of vacation time which can be accrued.")]
  [Browsable(true)]
  public string VacationMaximumTime {
    get {
      String retval = ibq42d.a(this.obj.GetVacationMaximumTime());
      return retval;
    }
    set {
      try{
        this.obj.SetVacationMaximumTime(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(EmployeeVacationTimeAccrualPeriods.PerFiscalYear)]
  [Description("Payroll property: How an employee accrues vacation time.")]
  [Browsable(true)]
  public EmployeeVacationTimeAccrualPeriods VacationTimeAccrualPeriod {
    get {
      EmployeeVacationTimeAccrualPeriods retval = (EmployeeVacationTimeAccrualPeriods)this.obj.GetVacationTimeAccrualPeriod();
      return retval;
    }
    set {
      try{
        this.obj.SetVacationTimeAccrualPeriod((int)value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Vacation time employee will accrue per period.")]
  [Browsable(true)]
  public string VacationTimeAccrued {
    get {
      String retval = ibq42d.a(this.obj.GetVacationTimeAccrued());
      return retval;
    }
    set {
      try{
        this.obj.SetVacationTimeAccrued(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Vacation time available for this employee.")]
  [Browsable(true)]
  public string VacationTimeAvailable {
    get {
      String retval = ibq42d.a(this.obj.GetVacationTimeAvailable());
      return retval;
    }
    set {
      try{
        this.obj.SetVacationTimeAvailable(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue(false)]
  [Description("Payroll property: Indicates whether vacation time resets or carries over each year.")]
  [Browsable(true)]
  public bool VacationTimeResetsEachYear {
    get {
      bool retval = this.obj.GetVacationTimeResetsEachYear();
      return retval;
    }
    set {
      try{
        this.obj.SetVacationTimeResetsEachYear(value);
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  [Category("Employee")]
  [DefaultValue("")]
  [Description("Payroll property: Vacation time employee has used.")]
  [Browsable(true)]
  public string VacationTimeUsed {
    get {
      String retval = ibq42d.a(this.obj.GetVacationTimeUsed());
      return retval;
    }
    set {
      try{
        this.obj.SetVacationTimeUsed(ibq42d.a(value));
      }
      catch(ibq42ez e) { throw new IBizQBEmployeeException(e); }
    }
  }

  public string Config(string configurationString) {
    try {
      return ibq42d.a(this.obj.by(ibq42d.a(configurationString)));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void Add() {
    try {
      this.obj.dn();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void Delete() {
    try {
      this.obj.bn();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void Get(string id) {
    try {
      this.obj.cv(ibq42d.a(id));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void Reset() {
    try {
      this.obj.a();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void OpenQBConnection() {
    try {
      this.obj.b1();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void CloseQBConnection() {
    try {
      this.obj.b2();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void AXMImport(string XMLData) {
    try {
      this.obj.an(ibq42d.a(XMLData));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public string AXMExport() {
    try {
      return ibq42d.a(this.obj.a3());
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void WebExport() {
    try {
      this.obj.bk();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public string CheckRequestStatus(string requestId) {
    try {
      return ibq42d.a(this.obj.at(ibq42d.a(requestId)));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public string GetCustomField(string fieldName) {
    try {
      return ibq42d.a(this.obj.ao(ibq42d.a(fieldName)));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void SetCustomField(string fieldName, string fieldValue) {
    try {
      this.obj.b(ibq42d.a(fieldName), ibq42d.a(fieldValue));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public class EarningsRateIndexer {
    private ibq42ar obj;
    internal EarningsRateIndexer(object obj) {
      this.obj = (ibq42ar)obj;
    }

    public int this[int index] {
      get {
        try {
          return this.obj.GetEarningsRate(index);
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
      set {
        try {
          this.obj.SetEarningsRate(index, value);
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
    }
  }

  public class EarningsRatePercentIndexer {
    private ibq42ar obj;
    internal EarningsRatePercentIndexer(object obj) {
      this.obj = (ibq42ar)obj;
    }

    public int this[int index] {
      get {
        try {
          return this.obj.GetEarningsRatePercent(index);
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
      set {
        try {
          this.obj.SetEarningsRatePercent(index, value);
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
    }
  }

  public class EarningsWageIdIndexer {
    private ibq42ar obj;
    internal EarningsWageIdIndexer(object obj) {
      this.obj = (ibq42ar)obj;
    }

    public string this[int index] {
      get {
        try {
          return ibq42d.a(this.obj.GetEarningsWageId(index));
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
      set {
        try {
          this.obj.SetEarningsWageId(index, ibq42d.a(value));
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
    }
  }

  public class EarningsWageNameIndexer {
    private ibq42ar obj;
    internal EarningsWageNameIndexer(object obj) {
      this.obj = (ibq42ar)obj;
    }

    public string this[int index] {
      get {
        try {
          return ibq42d.a(this.obj.GetEarningsWageName(index));
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
      set {
        try {
          this.obj.SetEarningsWageName(index, ibq42d.a(value));
        }
        catch (ibq42ez e) {
          throw new IBizQBEmployeeException(e);
        }
      }
    }
  }

  public void GetByName(string fullName) {
    try {
      this.obj.cw(ibq42d.a(fullName));
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

  public void Update() {
    try {
      this.obj.@do();
    }
    catch (ibq42ez e) {
      throw new IBizQBEmployeeException(e);
    }
  }

}

}
