// Absent classes of the Employee control, written from its callers: its event arguments, enumerations,
// exception and event sink.
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class EmployeeErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class EmployeeStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class EmployeeWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum EmployeeQBConnectionModes { Open = 0, UserAppCancel = 1, MultiUserApp = 2, MultiUserOnlyApp = 3 }

	// The values follow the engine's numbering; the member names are ours (the defaults the control names kept).
	public enum EmployeeEmployeeTypes { Unspecified = 0, Regular = 1, Officer = 2, Statutory = 3, Owner = 4 }

	public enum EmployeeGenders { Unspecified = 0, Male = 1, Female = 2 }

	public enum EmployeePayPeriods { None = 0, Daily = 1, Weekly = 2, Biweekly = 3, Semimonthly = 4, Monthly = 5, Quarterly = 6, Yearly = 7 }

	public enum EmployeeSickTimeAccrualPeriods { PerFiscalYear = 0, EveryHourOnPaycheck = 1, EveryPaycheck = 2 }

	public enum EmployeeVacationTimeAccrualPeriods { PerFiscalYear = 0, EveryHourOnPaycheck = 1, EveryPaycheck = 2 }

	public enum EmployeeUseTimeDataToCreatePaychecks { Not = 0, UseTimeData = 1, DoNotUseTimeData = 2 }

	public class IBizQBEmployeeException : Exception {
		internal IBizQBEmployeeException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}

namespace nsoftware.core {
	// The Employee control's event sink.
	internal interface ibq42bm : ibq42da {
	}
}

