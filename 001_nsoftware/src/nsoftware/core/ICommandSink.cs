/*
 * Declares an internal contract for running numbered operations, with value report and update
 * hooks and Begin and End.
 */
namespace nsoftware.core {
	internal interface ICommandSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		void RunOperation(int op);
	}
}
