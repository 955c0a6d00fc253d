// Written from the Employee component, which names these types (absent from the part): its enums
// (valued as the engine's EnumFields in App/Transactions Employee, PayrollInfo and AccrualHours name
// their values), its marker interface and its exception.
namespace nsoftware.ZenviRio {
	public enum EmployeeQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	public enum EmployeeEmployeeTypes {
		etUnspecified = 0,
		etRegular = 1,
		etOfficer = 2,
		etStatutory = 3,
		etOwner = 4
	}

	public enum EmployeeGenders {
		gUnspecified = 0,
		gMale = 1,
		gFemale = 2
	}

	public enum EmployeePayPeriods {
		ppNotSet = 0,
		ppDaily = 1,
		ppWeekly = 2,
		ppBiweekly = 3,
		ppSemimonthly = 4,
		ppMonthly = 5,
		ppQuarterly = 6,
		ppYearly = 7
	}

	public enum EmployeeUseTimeDataToCreatePaychecks {
		tdNotSet = 0,
		tdUseTimeData = 1,
		tdDoNotUseTimeData = 2
	}

	public enum AccrualPeriods {
		stNone = 0,
		stBeginningOfYear = 1,
		stEveryHourOnPaycheck = 2,
		stEveryPaycheck = 3
	}

	[System.Serializable()]
	public class ZenviRioEmployeeException : ZenviRioException {
		protected ZenviRioEmployeeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioEmployeeException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	internal interface IComponentBase { }
}
