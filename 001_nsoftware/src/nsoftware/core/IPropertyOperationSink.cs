/*
 * Declares value report, update and query by property id, plus an operation runner.
 */
namespace nsoftware.core {
	internal interface IPropertyOperationSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void RunOperation(int op);
	}
}
