/*
 * Declares plain and indexed value reports, with the index before the value.
 */
namespace nsoftware.core {
	internal interface IIndexedPropertySink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void ReportIndexedValue(int prop, int idx,  nsoftware.core.j2cs.ipw50v val);
	}
}
