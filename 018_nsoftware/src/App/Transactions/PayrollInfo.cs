/*
 * Groups an employee's payroll data into eight child fields: pay period, payroll class, a
 * clear-earnings flag, the earnings list, two time-data fields, and sick and vacation accrual
 * hours. Employee forwards its payroll getters and setters here. SetValue loads both the plain
 * children and the earnings lines. BuildXml lends the owner to the two AccrualHours objects only
 * while serializing.
 */
namespace App.Transactions {
/// <summary>
/// The <code>PayrollInfo</code> component represents the payroll info for one Employee.
///
/// </summary>
internal sealed class PayrollInfo : CompositeField {
	internal PayrollInfo(object d, string h, string l, int y, int z, int aa) : base(d, h, l, y, z, aa) {
		// The other children share the owner passed in, but both AccrualHours objects are created
		// with a null owner, and BuildXml supplies an owner only temporarily.
		PayPeriod = new EnumField(d, 0, "PayPeriod", "PayPeriod", 1, 0, 2, 7);
		PayrollClass = new ReferenceField(d, "", "PayrollClass", "ClassRef", 1, 1, 2);
		ClearEarnings = new BoolField2(d, false, "ClearEarnings", "ClearEarnings", 2, 1, 2);
		Earnings = new EarningsList(d, "Earnings", "", "Earnings", "", 1, 1, 2);
		UseTimeDataToCreatePaychecks = new EnumField(d, 0, "UseTimeDataToCreatePaychecks", "UseTimeDataToCreatePaychecks", 1, 1, 2, 2);
		SickHours = new AccrualHours((object) null, "SickHours", "SickHours", 1, 1, 2);
		VacationHours = new AccrualHours((object) null, "VacationHours", "VacationHours", 1, 1, 2);
		IsUsingTimeDataToCreatePaychecks = new BoolField(d, 0, "IsUsingTimeDataToCreatePaychecks", "IsUsingTimeDataToCreatePaychecks", 1, 1, 2);
		Children = new QbField[8];
		ChildCount = 0;
		Children[ChildCount++] = PayPeriod;
		Children[ChildCount++] = PayrollClass;
		Children[ChildCount++] = ClearEarnings;
		Children[ChildCount++] = Earnings;
		Children[ChildCount++] = IsUsingTimeDataToCreatePaychecks;
		Children[ChildCount++] = UseTimeDataToCreatePaychecks;
		Children[ChildCount++] = SickHours;
		Children[ChildCount++] = VacationHours;
		SetRequiredVersion("2.0");
		Flag();
		// The two time-data fields get different version rules: a minimum version for the boolean
		// and a required version for the enum.
		IsUsingTimeDataToCreatePaychecks.SetMinVersion("2.1");
		UseTimeDataToCreatePaychecks.SetRequiredVersion("3.0");
		UseTimeDataToCreatePaychecks.SetValueName("NotSet", 0);
		UseTimeDataToCreatePaychecks.SetValueName("UseTimeData", 1);
		UseTimeDataToCreatePaychecks.SetValueName("DoNotUseTimeData", 2);
		PayPeriod.SetValueName("NotSet", 0);
		PayPeriod.SetValueName("Daily", 1);
		PayPeriod.SetValueName("Weekly", 2);
		PayPeriod.SetValueName("Biweekly", 3);
		PayPeriod.SetValueName("Semimonthly", 4);
		PayPeriod.SetValueName("Monthly", 5);
		PayPeriod.SetValueName("Quarterly", 6);
		PayPeriod.SetValueName("Yearly", 7);
	}

	internal override void SetValue(string d) {
		base.SetValue(d);
		// After base.SetValue fills the other children, the raw value is wrapped in a single
		// DummyTag element and loaded into a QbXmlRequest, from which the earnings list parses its
		// lines.
		QbXmlRequest h = new QbXmlRequest();
		h.t(true);
		h.Z("<DummyTag>" + d + "</DummyTag>");
		Earnings.ParseLines(h);
	}

	internal NativeList GetEarningsList() {
		return Earnings.GetLines();
	}

	internal int GetPayPeriod() {
		return PayPeriod.GetNumber();
	}

	internal string GetPayrollClassId() {
		return PayrollClass.GetListId();
	}

	internal string GetPayrollClassName() {
		return PayrollClass.GetFullName();
	}

	internal int GetUseTimeData() {
		return UseTimeDataToCreatePaychecks.GetNumber();
	}

	internal bool OwnerAllowsQuery() {
		return ClearEarnings.GetFlag();
	}

	internal void SetPayPeriod(int d) {
		PayPeriod.IncludeAndSet(d);
	}

	internal void SetName(string d) {
		PayrollClass.SetListId(d);
	}

	internal void SetPayrollClassName(string d) {
		PayrollClass.SetFullName(d);
	}

	internal void SetUseTimeData(int d) {
		// For example, SetUseTimeData(1) sets UseTimeData and gives the boolean twin state 1.
		// SetUseTimeData(0) sets NotSet and then marks the twin not included.
		UseTimeDataToCreatePaychecks.IncludeAndSet(d);
		IsUsingTimeDataToCreatePaychecks.SetState(d);
		if(d==0)
			IsUsingTimeDataToCreatePaychecks.SetIncluded(false);
	}

	internal void SetClearEarnings(bool d) {
		ClearEarnings.SetFlag(d);
	}

	/// <summary>
	/// Reports the ClearEarnings flag, or false when there is no earnings list.
	/// </summary>
	public bool IsPending() {
		if(Earnings==null)
			return false;
		return OwnerAllowsQuery();
	}

	/// <summary>
	/// Only true has an effect: it raises ClearEarnings and empties the earnings lines, while false
	/// leaves both untouched.
	/// </summary>
	public void SetIncluded(bool d) {
		if(d&&Earnings!=null) {
			SetClearEarnings(true);
			Earnings.GetLines().Clear();
		}
	}

	public override string OpenModTag() {
		return "<" + GetTagName() + "Mod>";
	}

	public override string CloseModTag() {
		return "</" + GetTagName() + "Mod>";
	}

	/// <summary>
	/// Owners are set before base.BuildXml and reset to null afterwards, returning the AccrualHours
	/// objects to the null owner they were created with. Each one is skipped when null, since
	/// Employee can replace them.
	/// </summary>
	internal override string BuildXml() {
		string d;
		bool h = SickHours == null;
		if(!h)
			SickHours.SetOwner(GetOwner());
		h = VacationHours==null;
		if(!h)
			VacationHours.SetOwner(GetOwner());
		d = base.BuildXml();
		h = SickHours == null;
		if(!h)
			SickHours.SetOwner(null);
		h = VacationHours==null;
		if(!h)
			VacationHours.SetOwner(null);
		return d;
	}

	/// <summary>
	/// Returns true if any child is included, otherwise false.
	/// </summary>
	internal override bool IsIncluded() {
		for(int d = 0; d < ChildCount; d++) {
			if(Children[d].IsIncluded())
				return true;
		}
		return false;
	}

	internal EnumField PayPeriod;

	internal ReferenceField PayrollClass;

	internal BoolField2 ClearEarnings;

	internal EarningsList Earnings;

	internal EnumField UseTimeDataToCreatePaychecks;

	internal BoolField IsUsingTimeDataToCreatePaychecks;

	internal AccrualHours SickHours;

	internal AccrualHours VacationHours;
}
}
