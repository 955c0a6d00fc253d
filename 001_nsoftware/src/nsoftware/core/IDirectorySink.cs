/*
 * Declares an internal contract for directory commands. Execute takes user, password, a bind flag,
 * a command number and its arguments. Value and data callbacks plus Begin and End sit beside it.
 */
namespace nsoftware.core {
	internal interface IDirectorySink {

		/// <summary>
		/// cmd is a bare int, so its meaning rests entirely on the caller's numbering.
		/// </summary>
		void Execute( nsoftware.core.j2cs.ipw50v user,  nsoftware.core.j2cs.ipw50v password, bool bind, int cmd,  nsoftware.core.j2cs.ipw50v args);
		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		void ProcessData(int op, byte[] data);
	}
}
