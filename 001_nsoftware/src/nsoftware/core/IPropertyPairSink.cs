/*
 * Declares value report and update by property id.
 */
namespace nsoftware.core {
	internal interface IPropertyPairSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
	}
}
