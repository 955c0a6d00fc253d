/*
 * Declares plain value report and update, plus pair report and update.
 */
namespace nsoftware.core {
	internal interface IPairedValueSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// The index sits between the two values, so the order is (prop, val, idx, val2).
		/// </summary>
		void ReportPair(int prop,  nsoftware.core.j2cs.ipw50v val, int idx,  nsoftware.core.j2cs.ipw50v val2);
		void UpdatePair(int prop,  nsoftware.core.j2cs.ipw50v val, int idx,  nsoftware.core.j2cs.ipw50v val2);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
	}
}
