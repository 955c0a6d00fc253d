/*
 * Represents one earnings item of an employee: a payroll item wage reference plus either a flat
 * rate or a rate percent, held as three child fields.
 */
namespace App.Transactions {
/// <summary>
/// The <code>Earnings</code> component represents an earnings item.
///
/// </summary>
internal sealed class Earnings : AddModField, System.ICloneable {
	public Earnings() {
		this.Initialize("Earnings", 1, 1, 2);
	}

	public Earnings(string d) {
		this.Initialize("Earnings", 1, 1, 2);
		SetValue(d);
	}

	public object Clone() {
		return MemberwiseClone();
	}

	public override string GetTagBase() {
		return "Earnings";
	}

	public override string OpenTag() {
		return "<Earnings>";
	}

	public override string CloseTag() {
		return "</Earnings>";
	}

	/// <summary>
	/// The modify tags reuse the add tags, so an Earnings element is written the same way in add
	/// and modify requests.
	/// </summary>
	public override string OpenModTag() {
		return OpenTag();
	}

	public override string CloseModTag() {
		return CloseTag();
	}

	protected internal override void InitFields() {
		PayrollItemWage = new ReferenceField(null, "", "PayrollItemWage", "PayrollItemWageRef", 0, 1, 2);
		Rate = new RateField((object) null, "", "Rate", "Rate", 1, 1, 2);
		RatePercent = new RateField((object) null, "", "RatePercent", "RatePercent", 1, 1, 2);
		ChildCount = 0;
		Children = new QbField[3];
		Children[ChildCount++] = PayrollItemWage;
		Children[ChildCount++] = Rate;
		Children[ChildCount++] = RatePercent;
	}

	public void SetPayrollItemWageName(string d) {
		PayrollItemWage.SetFullName(d);
	}

	public void SetPayrollItemWageId(string d) {
		PayrollItemWage.SetListId(d);
	}

	/// <summary>
	/// Rate and RatePercent are kept exclusive because setting one blanks the other first. For
	/// example, SetRate("20.00") after SetRatePercent("5") leaves RatePercent empty.
	/// </summary>
	public void SetRate(string d) {
		RatePercent.AssignRate("");
		Rate.AssignRate(d);
	}

	public void SetRatePercent(string d) {
		Rate.AssignRate("");
		RatePercent.AssignRate(d);
	}

	public string GetPayrollItemWageName() {
		return PayrollItemWage.GetFullName();
	}

	public string GetPayrollItemWageId() {
		return PayrollItemWage.GetListId();
	}

	public string GetRate() {
		return Rate.GetRate();
	}

	public string GetRatePercent() {
		return RatePercent.GetRate();
	}

	internal ReferenceField PayrollItemWage;

	internal RateField Rate;

	internal RateField RatePercent;

	internal bool IsSet = false;
}
}
