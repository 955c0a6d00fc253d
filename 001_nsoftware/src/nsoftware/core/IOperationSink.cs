/*
 * Declares an internal contract combining Begin and End, value report and update, and an operation
 * runner.
 */
namespace nsoftware.core {
	internal interface IOperationSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		void RunOperation(int op);
	}
}
