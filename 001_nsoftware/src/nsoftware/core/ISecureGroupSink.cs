/*
 * Declares an internal contract for secure group messages. It covers value report, update and
 * query, user and group setup, cipher configuration, Begin and End, and message processing by
 * operation.
 */
namespace nsoftware.core {
	internal interface ISecureGroupSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// SetUser pairs the user with a group here, unlike ISecureUserSink, where the second value
		/// is named local.
		/// </summary>
		void SetUser( nsoftware.core.j2cs.ipw50v user,  nsoftware.core.j2cs.ipw50v group);
		void ConfigureCipher( nsoftware.core.j2cs.ipw50v enciphercfg,  nsoftware.core.j2cs.ipw50v decipherin,  nsoftware.core.j2cs.ipw50v decipherout,  nsoftware.core.j2cs.ipw50v enchashcfg,  nsoftware.core.j2cs.ipw50v decipherhash,  bool checkhash);
		void End();
		/// <summary>
		/// Messages arrive as raw bytes tagged with an operation number.
		/// </summary>
		void ProcessMessage(int op, byte[] message);
	}
}
