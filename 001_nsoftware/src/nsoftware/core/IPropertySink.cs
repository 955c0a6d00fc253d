/*
 * Declares a single value report keyed by property id.
 */
namespace nsoftware.core {
	internal interface IPropertySink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
	}
}
