/*
 * Declares value reports and multi-field record reports.
 */
namespace nsoftware.core {
	internal interface IRecordSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// Record fields are positional: three ipw50v values around three ints p1 to p3.
		/// </summary>
		void ReportRecord(int prop,  nsoftware.core.j2cs.ipw50v val2,  nsoftware.core.j2cs.ipw50v val3, int p1, int p2, int p3,  nsoftware.core.j2cs.ipw50v val7);
	}
}
