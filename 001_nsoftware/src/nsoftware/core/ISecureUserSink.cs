/*
 * Declares an internal contract for secure per-user work. It covers value report, update and
 * query, user setup, cipher configuration, Begin and End, header processing and an operation
 * runner.
 */
namespace nsoftware.core {
	internal interface ISecureUserSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// This takes two ipw50v values, user and local. IUserSink.SetUser takes one, so the two
		/// cannot share an implementation.
		/// </summary>
		void SetUser( nsoftware.core.j2cs.ipw50v user,  nsoftware.core.j2cs.ipw50v local);
		void ConfigureCipher( nsoftware.core.j2cs.ipw50v enciphercfg,  nsoftware.core.j2cs.ipw50v decipherin,  nsoftware.core.j2cs.ipw50v decipherout,  nsoftware.core.j2cs.ipw50v enchashcfg,  nsoftware.core.j2cs.ipw50v decipherhash,  bool checkhash);
		void End();
		/// <summary>
		/// Headers arrive as raw bytes tagged with an operation number.
		/// </summary>
		void ProcessHeaders(int op, byte[] headers);

		void RunOperation(int op);
	}
}
