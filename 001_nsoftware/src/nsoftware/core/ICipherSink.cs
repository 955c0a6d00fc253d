/*
 * Declares an internal contract for cipher work. It carries property values by id, a two-part
 * configuration, a cipher setup with separate encipher, decipher and hash settings, and operation
 * start, completion and status callbacks.
 */
namespace nsoftware.core {
	internal interface ICipherSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void RunOperation(int op);
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Configure( nsoftware.core.j2cs.ipw50v datacfg,  nsoftware.core.j2cs.ipw50v localcfg);
		/// <summary>
		/// The same six-parameter signature appears in ISecureGroupSink, ISecureMailSink and
		/// ISecureUserSink, so a class that implements more than one of them can meet them all with
		/// one public method.
		/// </summary>
		void ConfigureCipher( nsoftware.core.j2cs.ipw50v enciphercfg,  nsoftware.core.j2cs.ipw50v decipherin,  nsoftware.core.j2cs.ipw50v decipherout,  nsoftware.core.j2cs.ipw50v enchashcfg,  nsoftware.core.j2cs.ipw50v decipherhash,  bool checkhash);
		void CompleteOperation(int op);
		/// <summary>
		/// retStat is a byte array and arrays are passed by reference, so bytes an implementer
		/// writes into it are visible to the caller.
		/// </summary>
		void ReportStatus(int op, int prop,  byte[] retStat);
	}
}
