/*
 * Holds one set of accrued hours as seven child fields: hours available, accrued, maximum and
 * used, the accrual start date, the accrual period and a yearly reset flag. Getters and setters
 * forward to those children. Hour values go through SetHoursMinutes and the period through
 * IncludeAndSet. PayrollInfo creates two instances of this class, one for sick hours and one for
 * vacation hours.
 */
using System;

namespace App.Transactions {
/// <summary>
/// The <code>AccrualHours</code> component represents accrued hours, such as sick or vacation hours.
///
/// </summary>
internal sealed class AccrualHours : ValueField, System.ICloneable {
	public AccrualHours() {
		this.Initialize("Hours", 1, 1, 2);
	}

	public AccrualHours(object d, string l, string y, int z, int aa, int ab) : base(d, l, y, z, aa, ab) {
	}

	/// <summary>
	/// MemberwiseClone is shallow, so the clone shares the same child field objects, and a setter
	/// called on either copy changes both.
	/// </summary>
	public object Clone() {
		return MemberwiseClone();
	}

	protected internal override void InitFields() {
		hoursAvailable = new HoursField((object) null, 0, "HoursAvailable", "HoursAvailable", 1, 1, 2);
		accrualPeriod = new EnumField(null, 0, "AccrualPeriod", "AccrualPeriod", 1, 0, 2, 3);
		hoursAccrued = new HoursField((object) null, 0, "HoursAccrued", "HoursAccrued", 1, 1, 2);
		maximumHours = new HoursField((object) null, 0, "MaximumHours", "MaximumHours", 1, 1, 2);
		resettingEachYear = new BoolField2(null, false, "HoursResetEachYear", "IsResettingHoursEachNewYear", 1, 0, 2);
		hoursUsed = new HoursField((object) null, 0, "HoursUsed", "HoursUsed", 1, 1, 2);
		accrualStartDate = new DateField((object) null, "", "AccrualStartDate", "AccrualStartDate", 1, 1, 2);
		// Index 0 gets an empty name, which leaves 1 to 3 as the named periods; for example,
		// SetAccrualPeriod(3) selects EveryPaycheck.
		accrualPeriod.SetValueName("", 0);
		accrualPeriod.SetValueName("BeginningOfYear", 1);
		accrualPeriod.SetValueName("EveryHourOnPaycheck", 2);
		accrualPeriod.SetValueName("EveryPaycheck", 3);
		hoursUsed.SetRequiredVersion("5.0");
		accrualStartDate.SetRequiredVersion("5.0");
		// ChildCount must equal the number of filled slots, because loops such as IsEmpty walk
		// Children only up to ChildCount.
		Children = new QbField[7];
		ChildCount = 7;
		Children[0] = hoursAvailable;
		Children[1] = accrualPeriod;
		Children[2] = hoursAccrued;
		Children[3] = maximumHours;
		Children[4] = resettingEachYear;
		Children[5] = hoursUsed;
		Children[6] = accrualStartDate;
	}

	public int GetAccrualPeriod() {
		return accrualPeriod.GetNumber();
	}

	public string GetAccrualStartDate() {
		return accrualStartDate.GetText();
	}

	public string GetHoursAccrued() {
		return hoursAccrued.GetText();
	}

	public string GetHoursAvailable() {
		return hoursAvailable.GetText();
	}

	public string GetMaximumHours() {
		return maximumHours.GetText();
	}

	public bool GetIsResettingEachYear() {
		return resettingEachYear.GetFlag();
	}

	public string GetHoursUsed() {
		return hoursUsed.GetText();
	}

	public void SetAccrualPeriod(int d) {
		accrualPeriod.IncludeAndSet(d);
	}

	public void SetAccrualStartDate(string d) {
		accrualStartDate.AssignValue(d);
	}

	public void SetHoursAccrued(string d) {
		hoursAccrued.SetHoursMinutes(d);
	}

	public void SetHoursAvailable(string d) {
		hoursAvailable.SetHoursMinutes(d);
	}

	public void SetMaximumHours(string d) {
		maximumHours.SetHoursMinutes(d);
	}

	public void SetHoursUsed(string d) {
		hoursUsed.SetHoursMinutes(d);
	}

	public void SetIsResettingEachYear(bool d) {
		// Writes when the flag is being turned on or when it differs from the stored value, so the
		// only call skipped is SetIsResettingEachYear(false) on a flag that is already false.
		if(d || !(resettingEachYear.GetFlag()==d))
			resettingEachYear.SetFlag(d);
	}

	internal bool IsEmpty2 = false;

	internal override bool IsEmpty() {
		for(int d = 0; d < ChildCount; d++) {
			if(Children[d].IsEmpty())
				return true;
		}
		return false;
	}
	////Private members

	private HoursField hoursAvailable;

	private EnumField accrualPeriod;

	private HoursField hoursAccrued;

	private HoursField maximumHours;

	private BoolField2 resettingEachYear;

	private HoursField hoursUsed;

	private DateField accrualStartDate;
}
}
