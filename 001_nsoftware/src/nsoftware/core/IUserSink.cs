/*
 * Declares an internal contract for per-user operations. It covers Begin and End, value report and
 * update, user setup and an operation runner.
 */
namespace nsoftware.core {
	internal interface IUserSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void SetUser( nsoftware.core.j2cs.ipw50v user);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		void RunOperation(int op);
	}
}
