namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	using System.Windows.Forms;
	
	internal class ibq42ar : ibq42fa {
		public const int ahr = 0;
		public const int ahs = 1;
		public const int aht = 2;
		public const int ahu = 3;
		public const int ahv = 4;
		public const int ahw = 0;
		public const int ahx = 1;
		public const int ahy = 2;
		/// <summary>
		/// NameIndex is -1 because the combined name has no slot in k; d1 and d2 accept only this
		/// index. The constants from IdIndex to PayrollInfoIndex match, one for one, the slots that
		/// d0 fills in k.
		/// </summary>
		private const int NameIndex = -1;
		private const int IdIndex = 0;
		private const int TimeCreatedIndex = 1;
		private const int TimeModifiedIndex = 2;
		private const int EditSequenceIndex = 3;
		private const int EmployeeNameIndex = 4;
		private const int IsActiveIndex = 5;
		private const int SalutationIndex = 6;
		private const int FirstNameIndex = 7;
		private const int MiddleNameIndex = 8;
		private const int LastNameIndex = 9;
		private const int AddressIndex = 10;
		private const int PrintAsIndex = 11;
		private const int PhoneIndex = 12;
		private const int MobileIndex = 13;
		private const int PagerIndex = 14;
		private const int PagerPinIndex = 15;
		private const int AltPhoneIndex = 16;
		private const int FaxIndex = 17;
		private const int SsnIndex = 18;
		private const int EmailIndex = 19;
		private const int EmployeeTypeIndex = 20;
		private const int GenderIndex = 21;
		private const int HiredDateIndex = 22;
		private const int ReleasedDateIndex = 23;
		private const int BirthDateIndex = 24;
		private const int AccountNumberIndex = 25;
		private const int NotesIndex = 26;
		private const int PayrollInfoIndex = 27;
		/// <summary>
		/// Fields are created only in d0 and stay null until the constructor has called it.
		/// </summary>
		internal ibq42q aiw;
		internal ibq42e5 am;
		internal ibq42ey an;
		internal ibq42er ao;
		internal ibq42q aix;
		internal ibq42q aiy;
		internal ibq42q aiz;
		internal ibq42q aja;
		internal ibq42q at;
		internal ibq42q au;
		internal ibq42q ajb;
		internal ibq42q aw;
		internal ibq42dw ajc;
		internal ibq42dw ajd;
		internal ibq42co az;
		internal ibq42co a0;
		internal ibq42co a1;
		internal ibq42q a2;
		internal ibq42q a3;
		internal ibq42q a4;
		internal ibq42q a5;
		internal ibq42q a6;
		internal ibq42q a7;
		internal ibq42q a8;
		internal ibq42q a9;
		internal ibq42q ba;
		internal ibq42q bb;
		internal ibq42q bc;
		internal ibq42fr bd;

		/// <summary>
		/// Returns the fixed record name "Employee" and does not depend on any field.
		/// </summary>
		internal override ibq42d dz()
		{
			ibq42d result = ibq42d.a("Employee");
			return result;
		}

		/// <summary>
		/// Builds every field object and fills k, so the array size and the positions below must
		/// stay in step with the index constants.
		/// </summary>
		protected internal override void d0()
		{
			// k gets exactly 28 entries and l records that count; adding a field means raising
			// both and adding a matching assignment below.
			base.k = new ibq42do[28];
			base.l = 28;
			// Each field gets this record as owner, then a display name and an element name, which
			// can differ, as with "EmployeeName" and "Name" or "Address" and "EmployeeAddress".
			this.aiw = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a("ListID"), 2, 0, 2);
			this.a3 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("TimeCreated"), ibq42d.a("TimeCreated"), 2, 2, 0);
			this.a4 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("TimeModified"), ibq42d.a("TimeModified"), 2, 2, 0);
			this.a5 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("EditSequence"), ibq42d.a("EditSequence"), 2, 0, 2, 16);
			this.a6 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("EmployeeName"), ibq42d.a("Name"), 2, 2, 0, 41);
			this.am = new ibq42e5(this, true, ibq42d.a("IsActive"), ibq42d.a("IsActive"), 1, 1, 2);
			this.a7 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Salutation"), ibq42d.a("Salutation"), 1, 1, 2, 15);
			this.a8 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("FirstName"), ibq42d.a("FirstName"), 1, 1, 2, 25);
			this.a9 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("MiddleInitial"), ibq42d.a("MiddleName"), 1, 1, 2, 5);
			this.ba = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("LastName"), ibq42d.a("LastName"), 1, 1, 2, 25);
			this.ao = new ibq42er((object) this, ibq42d.a(""), ibq42d.a("Address"), ibq42d.a("EmployeeAddress"), 1, 1, 2);
			this.bb = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("PrintAs"), ibq42d.a("PrintAs"), 1, 1, 2, 41);
			this.aix = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Phone"), ibq42d.a("Phone"), 1, 1, 2, 21);
			this.aiy = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Mobile"), ibq42d.a("Mobile"), 1, 1, 2, 21);
			this.aiz = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Pager"), ibq42d.a("Pager"), 1, 1, 2, 21);
			this.aja = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("PagerPIN"), ibq42d.a("PagerPIN"), 1, 1, 2, 10);
			this.at = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("AltPhone"), ibq42d.a("AltPhone"), 1, 1, 2, 21);
			this.au = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Fax"), ibq42d.a("Fax"), 1, 1, 2, 21);
			this.aw = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("SSN"), ibq42d.a("SSN"), 1, 2, 2, 15);
			this.ajb = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Email"), ibq42d.a("Email"), 1, 1, 2, 99);
			this.ajc = new ibq42dw(this, 0, ibq42d.a("EmployeeType"), ibq42d.a("EmployeeType"), 1, 2, 2, 4);
			this.ajd = new ibq42dw(this, 0, ibq42d.a("Gender"), ibq42d.a("Gender"), 1, 2, 2, 2);
			this.az = new ibq42co((object) this, ibq42d.a(""), ibq42d.a("HiredDate"), ibq42d.a("HiredDate"), 1, 2, 2);
			this.a0 = new ibq42co((object) this, ibq42d.a(""), ibq42d.a("ReleasedDate"), ibq42d.a("ReleasedDate"), 1, 2, 2);
			this.a1 = new ibq42co((object) this, ibq42d.a(""), ibq42d.a("BirthDate"), ibq42d.a("BirthDate"), 1, 1, 2);
			this.a2 = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("AccountNumber"), ibq42d.a("AccountNumber"), 1, 1, 2, 99);
			// an is built from the five name fields a6, a7, a8, a9 and ba, so it has to come after
			// all five are created. It is never placed in k and is reached through index -1
			// instead.
			this.an = new ibq42ey(this.a6, this.a7, this.a8, this.a9, this.ba);
			this.bc = new ibq42q((object) this, ibq42d.a(""), ibq42d.a("Notes"), ibq42d.a("Notes"), 1, 1, 2);
			this.bd = new ibq42fr(this, ibq42d.a("PayrollInfo"), ibq42d.a("EmployeePayrollInfo"), 1, 1, 2);
			// Version strings are attached to single fields here: s on am, and r on the mobile,
			// pager, PIN, fax and birth-date fields.
			this.am.s(ibq42d.a("3.0"));
			this.ao.SetRestricted(true);
			this.ao.SetLine3Allowed(true);
			this.aiy.r(ibq42d.a("2.1"));
			this.aiz.r(ibq42d.a("2.1"));
			this.aja.r(ibq42d.a("2.1"));
			this.au.r(ibq42d.a("2.1"));
			this.a1.r(ibq42d.a("2.0"));
			// The SSN field is given "SIN" through q and "NiNumber" through t, and the gender
			// field gets "Sex" through t.
			this.aw.q(ibq42d.a("SIN"));
			this.aw.t(ibq42d.a("NiNumber"));
			this.ajd.t(ibq42d.a("Sex"));
			// Registers name-number pairs for EmployeeType (Regular 1 up to Owner 4) and Gender
			// (Male 1, Female 2). The int getters and setters for these fields use these numbers.
			this.ajc.a(ibq42d.a("Regular"), 1);
			this.ajc.a(ibq42d.a("Officer"), 2);
			this.ajc.a(ibq42d.a("Statutory"), 3);
			this.ajc.a(ibq42d.a("Owner"), 4);
			this.ajd.a(ibq42d.a("Male"), 1);
			this.ajd.a(ibq42d.a("Female"), 2);
			// The order of the slots is what the index constants rely on, for example k[18] is the
			// SSN field and k[27] is the payroll block bd.
			base.k[0] = this.aiw;
			base.k[1] = this.a3;
			base.k[2] = this.a4;
			base.k[3] = this.a5;
			base.k[4] = this.a6;
			base.k[5] = this.am;
			base.k[6] = this.a7;
			base.k[7] = this.a8;
			base.k[8] = this.a9;
			base.k[9] = this.ba;
			base.k[10] = this.ao;
			base.k[11] = this.bb;
			base.k[12] = this.aix;
			base.k[13] = this.aiy;
			base.k[14] = this.aiz;
			base.k[15] = this.aja;
			base.k[16] = this.at;
			base.k[17] = this.au;
			base.k[18] = this.aw;
			base.k[19] = this.ajb;
			base.k[20] = this.ajc;
			base.k[21] = this.ajd;
			base.k[22] = this.az;
			base.k[23] = this.a0;
			base.k[24] = this.a1;
			base.k[25] = this.a2;
			base.k[26] = this.bc;
			base.k[27] = this.bd;
		}

		/// <summary>
		/// A source that is not an ibq42bm is ignored and bo is left as it is. d0 always runs after
		/// the base constructor, so each field is ready before the object is returned.
		/// </summary>
		public ibq42ar(object source, object parent) : base(parent)
		{
			if (source is ibq42bm) {
				((ibq42ci) this).bo = (ibq42bm) source;
			}
			this.d0();
		}

		public ibq42d GetRefId()
		{
			ibq42d result = this.aiw.GetText();
			return result;
		}

		/// <summary>
		/// Hides the inherited h and reports the flag held by am, the IsActive field.
		/// </summary>
		public new bool h()
		{
			bool result = this.am.GetFlag();
			return result;
		}

		/// <summary>
		/// Hides the inherited c and writes the IsActive flag through am.
		/// </summary>
		public new void c(bool value)
		{
			this.am.SetFlag(value);
		}

		public ibq42d GetNotes()
		{
			ibq42d result = this.bc.GetText();
			return result;
		}

		/// <summary>
		/// Reads the combined name from an rather than from a6, so the value reflects all five name
		/// fields.
		/// </summary>
		public ibq42d GetEmployeeName()
		{
			ibq42d result = this.an.a();
			return result;
		}

		public ibq42d GetAddress()
		{
			ibq42d result = this.ao.GetAggregate();
			return result;
		}

		public ibq42d GetPhone()
		{
			ibq42d result = this.aix.GetText();
			return result;
		}

		public ibq42d GetAltPhone()
		{
			ibq42d result = this.at.GetText();
			return result;
		}

		public ibq42d GetSSN()
		{
			ibq42d result = this.aw.GetText();
			return result;
		}

		public ibq42d GetEmail()
		{
			ibq42d result = this.ajb.GetText();
			return result;
		}

		public int GetEmployeeType()
		{
			int result = this.ajc.GetNumber();
			return result;
		}

		public int GetGender()
		{
			int result = this.ajd.GetNumber();
			return result;
		}

		public ibq42d GetHiredDate()
		{
			ibq42d result = this.az.GetText();
			return result;
		}

		public ibq42d GetReleasedDate()
		{
			ibq42d result = this.a0.GetText();
			return result;
		}

		public ibq42d GetAccountNumber()
		{
			ibq42d result = this.a2.GetText();
			return result;
		}

		/// <summary>
		/// Uses SetTextUnmarked, as SetRefId does, while most other text setters call SetText; keep
		/// this difference when changing either one.
		/// </summary>
		public void SetNotes(ibq42d value)
		{
			this.bc.SetTextUnmarked(value);
		}

		/// <summary>
		/// The value goes to an, which works on the five name fields it was built from.
		/// </summary>
		public void SetEmployeeName(ibq42d value)
		{
			this.an.a(value);
		}

		public void SetAddress(ibq42d value)
		{
			this.ao.SetAggregate(value);
		}

		public void SetPhone(ibq42d value)
		{
			this.aix.SetText(value);
		}

		public void SetAltPhone(ibq42d value)
		{
			this.at.SetText(value);
		}

		public void SetSSN(ibq42d value)
		{
			this.aw.SetText(value);
		}

		public void SetEmail(ibq42d value)
		{
			this.ajb.SetText(value);
		}

		/// <summary>
		/// The number is passed to cb unchecked; for example, 2 matches the value registered for
		/// "Officer" in d0.
		/// </summary>
		public void SetEmployeeType(int value)
		{
			this.ajc.cb(value);
		}

		public void SetGender(int value)
		{
			this.ajd.cb(value);
		}

		public void SetHiredDate(ibq42d value)
		{
			this.az.SetText(value);
		}

		public void SetReleasedDate(ibq42d value)
		{
			this.a0.SetText(value);
		}

		public void SetAccountNumber(ibq42d value)
		{
			this.a2.SetText(value);
		}

		/// <summary>
		/// The earnings accessors pass the index straight to bd, so any range check happens there
		/// and not here.
		/// </summary>
		public int GetEarningsCount()
		{
			int result = this.bd.GetEarningsCount();
			return result;
		}

		public ibq42d GetEarningsWageId(int index)
		{
			ibq42d result = this.bd.GetEarningsWageId(index);
			return result;
		}

		public ibq42d GetEarningsWageName(int index)
		{
			ibq42d result = this.bd.GetEarningsWageName(index);
			return result;
		}

		public int GetEarningsRate(int index)
		{
			int result = this.bd.GetEarningsRate(index);
			return result;
		}

		public int GetEarningsRatePercent(int index)
		{
			int result = this.bd.GetEarningsRatePercent(index);
			return result;
		}

		public void SetEarningsCount(int value)
		{
			this.bd.SetEarningsCount(value);
		}

		public void SetEarningsWageId(int index, ibq42d value)
		{
			this.bd.SetEarningsWageId(index, value);
		}

		public void SetEarningsWageName(int index, ibq42d value)
		{
			this.bd.SetEarningsWageName(index, value);
		}

		public void SetEarningsRate(int index, int value)
		{
			this.bd.SetEarningsRate(index, value);
		}

		public void SetEarningsRatePercent(int index, int value)
		{
			this.bd.SetEarningsRatePercent(index, value);
		}

		public ibq42d GetEditSequence()
		{
			ibq42d result = this.a5.GetText();
			return result;
		}

		public int GetPayPeriod()
		{
			int result = this.bd.GetPayPeriod();
			return result;
		}

		public ibq42d GetPayrollClassId()
		{
			ibq42d result = this.bd.GetPayrollClassId();
			return result;
		}

		public ibq42d GetPayrollClassName()
		{
			ibq42d result = this.bd.GetPayrollClassName();
			return result;
		}

		public int GetUseTimeDataToCreatePaychecks()
		{
			int result = this.bd.GetUseTimeDataToCreatePaychecks();
			return result;
		}

		public ibq42d GetSickTimeAvailable()
		{
			ibq42d result = this.bd.GetSickTimeAvailable();
			return result;
		}

		public int GetSickTimeAccrualPeriod()
		{
			int result = this.bd.GetSickTimeAccrualPeriod();
			return result;
		}

		public ibq42d GetSickTimeAccrued()
		{
			ibq42d result = this.bd.GetSickTimeAccrued();
			return result;
		}

		public ibq42d GetSickMaximumTime()
		{
			ibq42d result = this.bd.GetSickMaximumTime();
			return result;
		}

		public bool GetSickTimeResetsEachYear()
		{
			bool result = this.bd.GetSickTimeResetsEachYear();
			return result;
		}

		public ibq42d GetSickTimeUsed()
		{
			ibq42d result = this.bd.GetSickTimeUsed();
			return result;
		}

		public ibq42d GetSickAccrualStartDate()
		{
			ibq42d result = this.bd.GetSickAccrualStartDate();
			return result;
		}

		public ibq42d GetVacationTimeAvailable()
		{
			ibq42d result = this.bd.GetVacationTimeAvailable();
			return result;
		}

		public int GetVacationTimeAccrualPeriod()
		{
			int result = this.bd.GetVacationTimeAccrualPeriod();
			return result;
		}

		public ibq42d GetVacationTimeAccrued()
		{
			ibq42d result = this.bd.GetVacationTimeAccrued();
			return result;
		}

		public ibq42d GetVacationMaximumTime()
		{
			ibq42d result = this.bd.GetVacationMaximumTime();
			return result;
		}

		public bool GetVacationTimeResetsEachYear()
		{
			bool result = this.bd.GetVacationTimeResetsEachYear();
			return result;
		}

		public ibq42d GetVacationTimeUsed()
		{
			ibq42d result = this.bd.GetVacationTimeUsed();
			return result;
		}

		public ibq42d GetVacationAccrualStartDate()
		{
			ibq42d result = this.bd.GetVacationAccrualStartDate();
			return result;
		}

		/// <summary>
		/// Writes the reference id with SetTextUnmarked, unlike SetEditSequence, which uses
		/// SetText.
		/// </summary>
		public void SetRefId(ibq42d value)
		{
			this.aiw.SetTextUnmarked(value);
		}

		public void SetEditSequence(ibq42d value)
		{
			this.a5.SetText(value);
		}

		public void SetPayPeriod(int value)
		{
			this.bd.SetPayPeriod(value);
		}

		public void SetPayrollClassId(ibq42d value)
		{
			this.bd.SetPayrollClassId(value);
		}

		public void SetPayrollClassName(ibq42d value)
		{
			this.bd.SetPayrollClassName(value);
		}

		public void SetUseTimeDataToCreatePaychecks(int value)
		{
			this.bd.SetUseTimeDataToCreatePaychecks(value);
		}

		public void SetSickTimeAvailable(ibq42d value)
		{
			this.bd.SetSickTimeAvailable(value);
		}

		public void SetSickTimeAccrualPeriod(int value)
		{
			this.bd.SetSickTimeAccrualPeriod(value);
		}

		public void SetSickTimeAccrued(ibq42d value)
		{
			this.bd.SetSickTimeAccrued(value);
		}

		public void SetSickMaximumTime(ibq42d value)
		{
			this.bd.SetSickMaximumTime(value);
		}

		public void SetSickTimeResetsEachYear(bool value)
		{
			this.bd.SetSickTimeResetsEachYear(value);
		}

		public void SetSickTimeUsed(ibq42d value)
		{
			this.bd.SetSickTimeUsed(value);
		}

		public void SetSickAccrualStartDate(ibq42d value)
		{
			this.bd.SetSickAccrualStartDate(value);
		}

		public void SetVacationTimeAvailable(ibq42d value)
		{
			this.bd.SetVacationTimeAvailable(value);
		}

		public void SetVacationTimeAccrualPeriod(int value)
		{
			this.bd.SetVacationTimeAccrualPeriod(value);
		}

		public void SetVacationTimeAccrued(ibq42d value)
		{
			this.bd.SetVacationTimeAccrued(value);
		}

		public void SetVacationMaximumTime(ibq42d value)
		{
			this.bd.SetVacationMaximumTime(value);
		}

		public void SetVacationTimeResetsEachYear(bool value)
		{
			this.bd.SetVacationTimeResetsEachYear(value);
		}

		public void SetVacationTimeUsed(ibq42d value)
		{
			this.bd.SetVacationTimeUsed(value);
		}

		public void SetVacationAccrualStartDate(ibq42d value)
		{
			this.bd.SetVacationAccrualStartDate(value);
		}

		/// <summary>
		/// Handles only the "ClearEarningsFlag" setting and passes every other setting to base.dw.
		/// When setting.a() is true the current flag in bd comes back as the string "True" or
		/// "False". Otherwise setting.g() is stored into bd and an empty result is returned.
		/// </summary>
		protected internal override ibq42d dw(ibq42bg setting)
		{
			ibq42d result;
			if (setting.a(ibq42d.a("ClearEarningsFlag"))) {
				if (setting.a()) {
					result = ibq42d.a(this.bd.GetClearEarningsFlag() ? "True": "False");
				} else {
					this.bd.SetClearEarningsFlag(setting.g());
					result = ibq42d.a("");
				}
			} else {
				result = base.dw(setting);
			}
			return result;
		}

		/// <summary>
		/// For action 0 it throws error 201 only when ds() is false on all five name fields. One
		/// field returning true from ds() is enough to pass, and every other action is never
		/// checked here.
		/// </summary>
		protected internal override void bq(int action)
		{
			if (action == 0 && ! this.a6.ds() && ! this.a7.ds() && ! this.a8.ds() && ! this.a9.ds() && ! this.ba.ds()) {
				throw new ibq42cx(201, ibq42d.a("You must specify an employee name."));
			}
		}

		/// <summary>
		/// Only index -1 is accepted, and its value goes to an.b. Any other index, even a real slot
		/// in k such as 4, throws error 902 with the index in the message, for example "Invalid
		/// field index 4".
		/// </summary>
		protected internal override void d1(int fieldIndex, int value)
		{
			if (fieldIndex == -1) {
				this.an.b(value);
			} else {
				throw new ibq42cx(902, ibq42d.a("Invalid field index " + fieldIndex));
			}
		}

		/// <summary>
		/// Index -1 maps to "Name" and every other index maps to "Unknown", so a valid slot such as
		/// 5 still returns "Unknown".
		/// </summary>
		protected internal override ibq42d d2(int fieldIndex)
		{
			ibq42d result;
			int index = fieldIndex;
			if (((index == -1))) {
				result = ibq42d.a("Name");
			} else {
				result = ibq42d.a("Unknown");
			}
			return result;
		}

		/// <summary>
		/// Returns the value it is given, without any change.
		/// </summary>
		internal override ibq42d e(ibq42d value)
		{
			ibq42d result = value;
			return result;
		}

		protected internal override ibq42d f(int index, ibq42d name, ibq42d value)
		{
			if (this.bx()) {
				this.ao.SetLine3Allowed(false);
			} else {
				this.ao.SetLine3Allowed(true);
			}
			ibq42d result = base.f(index, name, value);
			return result;
		}
	}
}
