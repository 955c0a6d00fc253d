/*
 * Declares the same member set as IMessagePartSink: value report, update and query, and header and
 * body output with end flags.
 */
namespace nsoftware.core {
	internal interface IMessageSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void WriteHeaders(byte[] data,  bool endOfHeader);
		void WriteBody(byte[] data,  bool endOfMessage);
	}
}
