/*
 * Declares plain and indexed value reports and an indexed update.
 */
namespace nsoftware.core {
	internal interface IIndexedValueSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// Here the index comes after the value, while UpdateIndexedValue just below puts it
		/// before. Implementers must follow each signature's own order.
		/// </summary>
		void ReportIndexedValue(int prop,  nsoftware.core.j2cs.ipw50v val, int idx);
		void UpdateIndexedValue(int prop, int idx,  nsoftware.core.j2cs.ipw50v val);
	}
}
