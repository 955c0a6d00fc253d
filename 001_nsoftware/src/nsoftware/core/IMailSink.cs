/*
 * Declares an internal contract for mail sending. It covers addressing, value report and update,
 * Begin and End, and message data chunks with an end-of-headers flag.
 */
namespace nsoftware.core {
	internal interface IMailSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// Addressing takes the recipient and subject together as two ipw50v values.
		/// </summary>
		void SetAddressing( nsoftware.core.j2cs.ipw50v to,  nsoftware.core.j2cs.ipw50v subject);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		void ProcessData(int op, byte[] data, bool endofheaders);
	}
}
