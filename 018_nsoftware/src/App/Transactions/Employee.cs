/*
 * Describes an employee record as a flat array of thirty fields built in ResetState. NameParts
 * combines the full name with the salutation, first, middle and last name. PayrollInfo carries pay
 * period, payroll class, earnings, and sick and vacation hours, and the payroll getters and
 * setters forward to it. Overrides of base-class hooks handle named settings, a pre-build check,
 * field index -1 and the address third line.
 */
namespace App.Transactions {
/// <summary>
/// The <code>Employee</code> component represents an Employee.
///
/// </summary>
internal sealed class Employee : ListQueryBase {
	internal override string ObjectName() {
		return "Employee";
	}

	/// <summary>
	/// Rebuilds every field from scratch, so calling it discards all values set so far; the
	/// constructor calls it once, after attaching events.
	/// </summary>
	protected override internal void ResetState() {
		Fields = new QbField[30];
		FieldCount = 30;
		ListId = new TextField(this, "", "Id", "ListID", 2, 0, 2);
		TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
		TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
		EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
		EmployeeName = new TextField(this, "", "EmployeeName", "Name", 2, 2, 0, 41);
		IsActive = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
		Salutation = new TextField(this, "", "Salutation", "Salutation", 1, 1, 2, 15);
		FirstName = new TextField(this, "", "FirstName", "FirstName", 1, 1, 2, 25);
		MiddleName = new TextField(this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 5);
		LastName = new TextField(this, "", "LastName", "LastName", 1, 1, 2, 25);
		JobTitle = new TextField(this, "", "JobTitle", "JobTitle", 1, 1, 2);
		Address = new AddressBlock(this, "", "Address", "EmployeeAddress", 1, 1, 2);
		PrintAs = new TextField(this, "", "PrintAs", "PrintAs", 1, 1, 2, 41);
		Phone = new TextField(this, "", "Phone", "Phone", 1, 1, 2, 21);
		Mobile = new TextField(this, "", "Mobile", "Mobile", 1, 1, 2, 21);
		Pager = new TextField(this, "", "Pager", "Pager", 1, 1, 2, 21);
		PagerPin = new TextField(this, "", "PagerPIN", "PagerPIN", 1, 1, 2, 10);
		AltPhone = new TextField(this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
		Fax = new TextField(this, "", "Fax", "Fax", 1, 1, 2, 21);
		Ssn = new TextField(this, "", "SSN", "SSN", 1, 2, 2, 15);
		Email = new TextField(this, "", "Email", "Email", 1, 1, 2, 99);
		EmployeeType = new EnumField(this, 0, "EmployeeType", "EmployeeType", 1, 2, 2, 4);
		Gender = new EnumField(this, 0, "Gender", "Gender", 1, 2, 2, 2);
		HiredDate = new DateField(this, "", "HiredDate", "HiredDate", 1, 1, 2);
		ReleasedDate = new DateField(this, "", "ReleasedDate", "ReleasedDate", 1, 2, 2);
		BirthDate = new DateField(this, "", "BirthDate", "BirthDate", 1, 1, 2);
		AccountNumber = new TextField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
		// NameParts has to be built after the five name fields it groups, because it takes the
		// instances created just above.
		NameParts = new ContactFieldGroup(EmployeeName, Salutation, FirstName, MiddleName, LastName);
		Notes = new TextField(this, "", "Notes", "Notes", 1, 1, 2);
		PayrollInfo = new PayrollInfo(this, "PayrollInfo", "EmployeePayrollInfo", 1, 1, 2);
		BillingRate = new ReferenceField(this, "", "BillingRate", "BillingRateRef", 1, 1, 2);

		IsActive.SetOptionalVersion("3.0");
		HiredDate.SetOptionalVersion("5.0");
		HiredDate.SetEmitEmpty(false);
		Address.SetRestricted(true);
		Mobile.SetRequiredVersion("2.1");
		Pager.SetRequiredVersion("2.1");
		PagerPin.SetRequiredVersion("2.1");
		Fax.SetRequiredVersion("2.1");
		BirthDate.SetRequiredVersion("2.0");
		BillingRate.SetRequiredVersion("6.0");
		JobTitle.SetRequiredVersion("12.0");
		Ssn.SetIncludeMode("SIN");
		Ssn.SetAlternateValue("NiNumber");
		Gender.SetAlternateValue("Sex");
		// Both enums are constructed with 0, which gets no name here. EmployeeType is numbered 1
		// to 4 and Gender 1 to 2, so GetEmployeeType returns 0 when nothing was set.
		EmployeeType.SetValueName("Regular", 1);
		EmployeeType.SetValueName("Officer", 2);
		EmployeeType.SetValueName("Statutory", 3);
		EmployeeType.SetValueName("Owner", 4);

		Gender.SetValueName("Male", 1);
		Gender.SetValueName("Female", 2);

		// FieldCount is 30, so every slot from 0 to 29 must be filled; a gap would leave a null
		// entry in Fields.
		Fields[0] = ListId;
		Fields[1] = TimeCreated;
		Fields[2] = TimeModified;
		Fields[3] = EditSequence;
		Fields[4] = EmployeeName;
		Fields[5] = IsActive;
		Fields[6] = Salutation;
		Fields[7] = FirstName;
		Fields[8] = MiddleName;
		Fields[9] = LastName;
		Fields[10] = JobTitle;
		Fields[11] = Address;
		Fields[12] = PrintAs;
		Fields[13] = Phone;
		Fields[14] = Mobile;
		Fields[15] = Pager;
		Fields[16] = PagerPin;
		Fields[17] = AltPhone;
		Fields[18] = Fax;
		Fields[19] = Ssn;
		Fields[20] = Email;
		Fields[21] = EmployeeType;
		Fields[22] = Gender;
		Fields[23] = HiredDate;
		Fields[24] = ReleasedDate;
		Fields[25] = BirthDate;
		Fields[26] = AccountNumber;
		Fields[27] = Notes;
		Fields[28] = BillingRate;
		Fields[29] = PayrollInfo;
	}


	/// <summary>
	/// Events are attached only when the first argument implements IDataReceiver; otherwise that
	/// argument is ignored. The second argument goes to the base constructor.
	/// </summary>
	public Employee(object aa, object ab) : base(ab) {
		if (aa is IDataReceiver) {
			this.Events = (IDataReceiver) aa;
		}
		ResetState();
	}

	public string GetListId() {
		return ListId.GetText();
	}

	public bool GetIsActive() {
		return IsActive.GetFlag();
	}

	public void SetIsActive(bool aa) {
		IsActive.SetFlag(aa);
	}

	public string GetNotes() {
		return Notes.GetText();
	}

	/// <summary>
	/// The name is assembled from the parts held in NameParts rather than read from EmployeeName
	/// alone.
	/// </summary>
	public string GetEmployeeName() {
		return NameParts.BuildFullValue();
	}

	public string GetJobTitle() {
		return JobTitle.GetText();
	}

	public string GetAddress() {
		return Address.GetAddressXml();
	}

	public string GetPhone() {
		return Phone.GetText();
	}

	public string GetAltPhone() {
		return AltPhone.GetText();
	}

	public string GetSSN() {
		return Ssn.GetText();
	}

	public string GetEmail() {
		return Email.GetText();
	}

	public int GetEmployeeType() {
		return EmployeeType.GetNumber();
	}

	public int GetGender() {
		return Gender.GetNumber();
	}

	public string GetHiredDate() {
		return HiredDate.GetText();
	}

	public string GetReleasedDate() {
		return ReleasedDate.GetText();
	}

	public string GetAccountNumber() {
		return AccountNumber.GetText();
	}

	public void SetNotes(string aa) {
		Notes.AssignValue(aa);
	}

	public void SetEmployeeName(string aa) {
		NameParts.ClearAndParse(aa);
	}

	public void SetJobTitle(string aa) {
		JobTitle.AssignValue(aa);
	}

	public void SetAddress(string aa) {
		Address.SetAddress(aa);
	}

	public void SetPhone(string aa) {
		Phone.AssignValue(aa);
	}

	public void SetAltPhone(string aa) {
		AltPhone.AssignValue(aa);
	}

	public void SetSsn(string aa) {
		Ssn.AssignValue(aa);
	}

	public void SetEmail(string aa) {
		Email.AssignValue(aa);
	}

	public void SetEmployeeType(int aa) {
		EmployeeType.IncludeAndSet(aa);
	}

	public void SetGender(int aa) {
		Gender.IncludeAndSet(aa);
	}

	public void SetHiredDate(string aa) {
		HiredDate.AssignValue(aa);
	}

	public void SetReleasedDate(string aa) {
		ReleasedDate.AssignValue(aa);
	}

	public void SetAccountNumber(string aa) {
		AccountNumber.AssignValue(aa);
	}

	public int GetPayPeriod() {
		return PayrollInfo.GetPayPeriod();
	}

	public string GetPayrollClassId() {
		return PayrollInfo.GetPayrollClassId();
	}

	public string GetPayrollClassName() {
		return PayrollInfo.GetPayrollClassName();
	}

	public int GetUseTimeData() {
		return PayrollInfo.GetUseTimeData();
	}

	public void SetPayPeriod(int aa) {
		PayrollInfo.SetPayPeriod(aa);
	}

	/// <summary>
	/// The payroll class ID goes through PayrollInfo.SetName, which sets the list ID of the class
	/// reference.
	/// </summary>
	public void SetPayrollClassId(string aa) {
		PayrollInfo.SetName(aa);
	}

	public void SetPayrollClassName(string aa) {
		PayrollInfo.SetPayrollClassName(aa);
	}

	public void SetUseTimeData(int aa) {
		PayrollInfo.SetUseTimeData(aa);
	}

	/// <summary>
	/// The passed object replaces the current sick hours and is renamed SickHours, overwriting any
	/// name it was built with. The vacation setter does the same with VacationHours.
	/// </summary>
	public void SetSickHours(AccrualHours aa) {
		PayrollInfo.SickHours = aa;
		PayrollInfo.SickHours.SetName("SickHours");
	}

	public void SetVacationHours(AccrualHours aa) {
		PayrollInfo.VacationHours = aa;
		PayrollInfo.VacationHours.SetName("VacationHours");
	}

	public NativeList GetEarningsList() {
		return PayrollInfo.GetEarningsList();
	}

	public AccrualHours GetSickHours() {
		return PayrollInfo.SickHours;
	}

	public AccrualHours GetVacationHours() {
		return PayrollInfo.VacationHours;
	}


	/// <summary>
	/// Handles two setting names, ClearEarningsFlag and JobTitle, and passes any other to the base
	/// class. For ClearEarningsFlag, the Q result chooses between returning IsPending as "True" or
	/// "False" and passing the M result to PayrollInfo.SetIncluded, which clears the earnings lines
	/// when given true. JobTitle works the same way with GetJobTitle and SetJobTitle. Applying a
	/// value returns an empty string.
	/// </summary>
	protected override internal string GetOrSetField(ConnectorSettings aa) {
		bool ab = !aa.G("ClearEarningsFlag");
		if (!ab) {
			ab = aa.Q();
			if (!ab) {
				PayrollInfo.SetIncluded(aa.M());
			} else {
				return PayrollInfo.IsPending() ? "True" : "False";
			}
		} else {
			ab = !aa.G("JobTitle");
			if (!ab) {
				ab = aa.Q();
				if (!ab) {
					this.SetJobTitle(aa.F());
				} else {
					return GetJobTitle();
				}
			} else {
				return base.GetOrSetField(aa);
			}
		}
		return "";
	}

	protected override internal void OnBeforeBuild(int aa) {
		// No check runs for a non-zero argument.
		bool ab = !(aa == 0);
		if (!ab) {
			ab = EmployeeName.IsEmpty();
			if (!ab) {
				ab = !(!Salutation.IsEmpty() && !FirstName.IsEmpty() && !MiddleName.IsEmpty()) || LastName.IsEmpty();
				if (!ab) {
					throw new QbStatus(201, "You must specify an employee name.");
				}
			}
		}
	}

	/// <summary>
	/// Index -1 is the name pseudo-field and is passed to NameParts rather than rejected, matching
	/// InvalidFieldName, which reports "Name" for -1. Any other index raises status 902.
	/// </summary>
	protected override internal void ThrowInvalidFieldIndex(int aa, int ab) {
		if (aa == -1) {
			NameParts.SetLevelAndId(ab);
		} else {
			throw new QbStatus(902, "Invalid field index " + aa);
		}
	}

	protected override internal string InvalidFieldName(int aa) {
		int ab = aa;
		if (ab == -1) {
			return "Name";
		}
		return "Unknown";
	}

	internal override string FormatName(string aa) {
		return aa;
	}

	protected override internal string BuildRequestBody(int aa) {
		// The address third line is allowed only when the base class reports an authentication
		// ticket. This is recomputed on every build, before the base class builds the body.
		Address.SetLine3Allowed(base.HasAuthenticationTicket());
		return base.BuildRequestBody(aa);
	}

	internal TextField ListId;

	internal BoolField2 IsActive;

	internal ContactFieldGroup NameParts;

	internal AddressBlock Address;

	internal TextField Phone;

	internal TextField Mobile;

	internal TextField Pager;

	internal TextField PagerPin;

	internal TextField AltPhone;

	internal TextField Fax;

	internal TextField Email;

	internal TextField Ssn;

	internal EnumField EmployeeType;

	internal EnumField Gender;

	internal DateField HiredDate;

	internal DateField ReleasedDate;

	internal DateField BirthDate;

	internal TextField AccountNumber;

	internal TextField TimeCreated;

	internal TextField TimeModified;

	internal TextField EditSequence;

	internal TextField EmployeeName;

	internal TextField Salutation;

	internal TextField FirstName;

	internal TextField MiddleName;

	internal TextField LastName;

	internal TextField PrintAs;

	internal TextField Notes;

	internal TextField JobTitle;

	internal PayrollInfo PayrollInfo;

	internal ReferenceField BillingRate;
}
}
