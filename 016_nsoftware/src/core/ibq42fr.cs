// Absent runtime class, written from its callers (the Employee engine ibq42ar): the employee's
// payroll information aggregate (pay period, payroll class, earnings, sick and vacation hours).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42fr : ibq42do {
		private static readonly string[] PayPeriods = { "", "Daily", "Weekly", "Biweekly", "Semimonthly", "Monthly", "Quarterly", "Yearly" };
		private static readonly string[] AccrualPeriods = { "BeginningOfYear", "EveryHourOnPaycheck", "EveryPaycheck" };
		private static readonly string[] TimeData = { "NotSet", "UseTimeData", "DoNotUseTimeData" };

		// Values by element path ("SickHours/HoursUsed", "ClassRef/ListID" ...), in qbXML order below.
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private readonly List<string[]> earnings = new List<string[]>(); // wage ListID, wage FullName, Rate, RatePercent
		private bool clearEarnings;

		private static readonly string[] Order = { "PayPeriod", "ClassRef/ListID", "ClassRef/FullName" };
		private static readonly string[] Hours = { "HoursAvailable", "AccrualPeriod", "HoursAccrued", "MaximumHours", "IsResettingHoursEachNewYear", "HoursUsed", "AccrualStartDate" };

		internal ibq42fr(object owner, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, name, xmlName, addRule, defaultRule, option) {
		}

		private ibq42d Get(string path) {
			string value;
			return ibq42d.a(values.TryGetValue(path, out value) ? value : "");
		}

		private void Set(string path, string value) {
			d(true);
			values[path] = value;
		}

		private int Index(string path, string[] names) {
			int index = System.Array.IndexOf(names, ibq42d.a(Get(path)));
			return index < 0 ? 0 : index;
		}

		private string Name(int value, string[] names) {
			if (value < 0 || value >= names.Length) {
				throw new ibq42cx(104, ibq42d.a("Invalid value for enumerated field: " + value));
			}
			return names[value];
		}

		private static string Money(int cents) {
			return (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
		}

		private static int Cents(string text) {
			decimal amount;
			return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) ? (int) decimal.Round(amount * 100) : 0;
		}

		private string[] Earning(int index) {
			if (index < 0 || index >= earnings.Count) {
				throw new ibq42cx(302, ibq42d.a("Array index out of bounds."));
			}
			return earnings[index];
		}

		// Earnings: count, wage id/name, rate and rate percent (both in hundredths).
		internal int GetEarningsCount() { return earnings.Count; }
		internal void SetEarningsCount(int count) {
			d(true);
			while (earnings.Count > count) earnings.RemoveAt(earnings.Count - 1);
			while (earnings.Count < count) earnings.Add(new string[] { "", "", "", "" });
		}
		internal ibq42d GetEarningsWageId(int index) { return ibq42d.a(Earning(index)[0]); }
		internal void SetEarningsWageId(int index, ibq42d value) { d(true); Earning(index)[0] = ibq42d.a(value); }
		internal ibq42d GetEarningsWageName(int index) { return ibq42d.a(Earning(index)[1]); }
		internal void SetEarningsWageName(int index, ibq42d value) { d(true); Earning(index)[1] = ibq42d.a(value); }
		internal int GetEarningsRate(int index) { return Cents(Earning(index)[2]); }
		internal void SetEarningsRate(int index, int value) { d(true); Earning(index)[2] = Money(value); Earning(index)[3] = ""; }
		internal int GetEarningsRatePercent(int index) { return Cents(Earning(index)[3]); }
		internal void SetEarningsRatePercent(int index, int value) { d(true); Earning(index)[3] = Money(value); Earning(index)[2] = ""; }
		internal bool GetClearEarningsFlag() { return clearEarnings; }
		internal void SetClearEarningsFlag(bool value) { d(true); clearEarnings = value; }

		internal int GetPayPeriod() { return Index("PayPeriod", PayPeriods); }
		internal void SetPayPeriod(int value) { Set("PayPeriod", Name(value, PayPeriods)); }
		internal ibq42d GetPayrollClassId() { return Get("ClassRef/ListID"); }
		internal void SetPayrollClassId(ibq42d value) { Set("ClassRef/ListID", ibq42d.a(value)); }
		internal ibq42d GetPayrollClassName() { return Get("ClassRef/FullName"); }
		internal void SetPayrollClassName(ibq42d value) { Set("ClassRef/FullName", ibq42d.a(value)); }
		internal int GetUseTimeDataToCreatePaychecks() { return Index("UseTimeDataToCreatePaychecks", TimeData); }
		internal void SetUseTimeDataToCreatePaychecks(int value) { Set("UseTimeDataToCreatePaychecks", Name(value, TimeData)); }

		internal ibq42d GetSickTimeAvailable() { return Get("SickHours/HoursAvailable"); }
		internal void SetSickTimeAvailable(ibq42d value) { Set("SickHours/HoursAvailable", ibq42d.a(value)); }
		internal int GetSickTimeAccrualPeriod() { return Index("SickHours/AccrualPeriod", AccrualPeriods); }
		internal void SetSickTimeAccrualPeriod(int value) { Set("SickHours/AccrualPeriod", Name(value, AccrualPeriods)); }
		internal ibq42d GetSickTimeAccrued() { return Get("SickHours/HoursAccrued"); }
		internal void SetSickTimeAccrued(ibq42d value) { Set("SickHours/HoursAccrued", ibq42d.a(value)); }
		internal ibq42d GetSickMaximumTime() { return Get("SickHours/MaximumHours"); }
		internal void SetSickMaximumTime(ibq42d value) { Set("SickHours/MaximumHours", ibq42d.a(value)); }
		internal bool GetSickTimeResetsEachYear() { return Get("SickHours/IsResettingHoursEachNewYear").c("true"); }
		internal void SetSickTimeResetsEachYear(bool value) { Set("SickHours/IsResettingHoursEachNewYear", value ? "true" : "false"); }
		internal ibq42d GetSickTimeUsed() { return Get("SickHours/HoursUsed"); }
		internal void SetSickTimeUsed(ibq42d value) { Set("SickHours/HoursUsed", ibq42d.a(value)); }
		internal ibq42d GetSickAccrualStartDate() { return Get("SickHours/AccrualStartDate"); }
		internal void SetSickAccrualStartDate(ibq42d value) { Set("SickHours/AccrualStartDate", ibq42d.a(value)); }

		internal ibq42d GetVacationTimeAvailable() { return Get("VacationHours/HoursAvailable"); }
		internal void SetVacationTimeAvailable(ibq42d value) { Set("VacationHours/HoursAvailable", ibq42d.a(value)); }
		internal int GetVacationTimeAccrualPeriod() { return Index("VacationHours/AccrualPeriod", AccrualPeriods); }
		internal void SetVacationTimeAccrualPeriod(int value) { Set("VacationHours/AccrualPeriod", Name(value, AccrualPeriods)); }
		internal ibq42d GetVacationTimeAccrued() { return Get("VacationHours/HoursAccrued"); }
		internal void SetVacationTimeAccrued(ibq42d value) { Set("VacationHours/HoursAccrued", ibq42d.a(value)); }
		internal ibq42d GetVacationMaximumTime() { return Get("VacationHours/MaximumHours"); }
		internal void SetVacationMaximumTime(ibq42d value) { Set("VacationHours/MaximumHours", ibq42d.a(value)); }
		internal bool GetVacationTimeResetsEachYear() { return Get("VacationHours/IsResettingHoursEachNewYear").c("true"); }
		internal void SetVacationTimeResetsEachYear(bool value) { Set("VacationHours/IsResettingHoursEachNewYear", value ? "true" : "false"); }
		internal ibq42d GetVacationTimeUsed() { return Get("VacationHours/HoursUsed"); }
		internal void SetVacationTimeUsed(ibq42d value) { Set("VacationHours/HoursUsed", ibq42d.a(value)); }
		internal ibq42d GetVacationAccrualStartDate() { return Get("VacationHours/AccrualStartDate"); }
		internal void SetVacationAccrualStartDate(ibq42d value) { Set("VacationHours/AccrualStartDate", ibq42d.a(value)); }

		private static void Element(StringBuilder xml, string name, string value) {
			if (value.Length > 0) {
				xml.Append('<').Append(name).Append('>').Append(System.Security.SecurityElement.Escape(value)).Append("</").Append(name).Append('>');
			}
		}

		private static string Reference(string listId, string fullName) {
			return listId.Length > 0 ? "<ListID>" + System.Security.SecurityElement.Escape(listId) + "</ListID>"
				: fullName.Length > 0 ? "<FullName>" + System.Security.SecurityElement.Escape(fullName) + "</FullName>" : "";
		}

		private void Section(StringBuilder xml, string name) {
			StringBuilder inner = new StringBuilder();
			foreach (string part in Hours) {
				Element(inner, part, ibq42d.a(Get(name + "/" + part)));
			}
			if (inner.Length > 0) {
				xml.Append('<').Append(name).Append('>').Append(inner).Append("</").Append(name).Append('>');
			}
		}

		internal override ibq42d du() {
			StringBuilder xml = new StringBuilder();
			Element(xml, "PayPeriod", ibq42d.a(Get("PayPeriod")));
			string classRef = Reference(ibq42d.a(Get("ClassRef/ListID")), ibq42d.a(Get("ClassRef/FullName")));
			if (classRef.Length > 0) {
				xml.Append("<ClassRef>").Append(classRef).Append("</ClassRef>");
			}
			if (clearEarnings) {
				xml.Append("<ClearEarnings>true</ClearEarnings>");
			}
			foreach (string[] earning in earnings) {
				xml.Append("<Earnings><PayrollItemWageRef>").Append(Reference(earning[0], earning[1])).Append("</PayrollItemWageRef>");
				Element(xml, "Rate", earning[2]);
				Element(xml, "RatePercent", earning[3]);
				xml.Append("</Earnings>");
			}
			Element(xml, "UseTimeDataToCreatePaychecks", ibq42d.a(Get("UseTimeDataToCreatePaychecks")));
			Section(xml, "SickHours");
			Section(xml, "VacationHours");
			return ibq42d.a("<" + ibq42d.a(ac()) + ">" + xml + "</" + ibq42d.a(ac()) + ">");
		}

		internal override void dq(ibq42d inner) {
			values.Clear();
			earnings.Clear();
			XmlElement info = ibq42a8.Parse(ac(), inner);
			foreach (XmlElement part in info.ChildNodes.OfType()) {
				if (part.Name == "Earnings") {
					XmlElement wage = part["PayrollItemWageRef"];
					earnings.Add(new string[] { Text(wage, "ListID"), Text(wage, "FullName"), Text(part, "Rate"), Text(part, "RatePercent") });
				}
				else if (part.Name == "ClassRef") {
					values["ClassRef/ListID"] = Text(part, "ListID");
					values["ClassRef/FullName"] = Text(part, "FullName");
				}
				else if (part.Name == "SickHours" || part.Name == "VacationHours") {
					foreach (XmlElement hours in part.ChildNodes.OfType()) {
						values[part.Name + "/" + hours.Name] = hours.InnerText;
					}
				}
				else {
					values[part.Name] = part.InnerText;
				}
			}
		}

		private static string Text(XmlElement parent, string name) {
			return parent == null || parent[name] == null ? "" : parent[name].InnerText;
		}

		internal override ibq42d dr() {
			return du();
		}

		internal override bool ds() {
			return values.Count > 0 || earnings.Count > 0 || clearEarnings;
		}
	}

	internal static class ibq42frNodes {
		internal static IEnumerable<XmlElement> OfType(this XmlNodeList nodes) {
			foreach (XmlNode node in nodes) {
				if (node is XmlElement) {
					yield return (XmlElement) node;
				}
			}
		}
	}
}
