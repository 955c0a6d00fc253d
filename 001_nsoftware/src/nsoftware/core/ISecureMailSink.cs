/*
 * Declares an internal contract for secure mail. It covers value report, update and query,
 * addressing, cipher configuration, Begin and End, and an operation runner.
 */
namespace nsoftware.core {
	internal interface ISecureMailSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// Its shape matches IMailSink.SetAddressing, so one public method can serve both
		/// interfaces.
		/// </summary>
		void SetAddressing( nsoftware.core.j2cs.ipw50v to,  nsoftware.core.j2cs.ipw50v subject);
		void ConfigureCipher( nsoftware.core.j2cs.ipw50v enciphercfg,  nsoftware.core.j2cs.ipw50v decipherin,  nsoftware.core.j2cs.ipw50v decipherout,  nsoftware.core.j2cs.ipw50v enchashcfg,  nsoftware.core.j2cs.ipw50v decipherhash,  bool checkhash);
		void End();

		/// <summary>
		/// No data-chunk method is declared here, unlike IMailSink, so operations are triggered by
		/// number alone.
		/// </summary>
		void RunOperation(int op);
	}
}
