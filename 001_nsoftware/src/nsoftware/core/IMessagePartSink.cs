/*
 * Declares value report, update and query by property id, and separate header and body output for
 * one message part.
 */
namespace nsoftware.core {
	internal interface IMessagePartSink {

		void ReportValue(int propertyId,  nsoftware.core.j2cs.ipw50v value);
		void UpdateValue(int propertyId,  nsoftware.core.j2cs.ipw50v value);
		void QueryValue(int propertyId,  nsoftware.core.j2cs.ipw50v value);
		void WriteHeaders(byte[] data, bool endOfHeader);
		/// <summary>
		/// endOfMessage on WriteBody marks the final body chunk, just as endOfHeader does for
		/// headers.
		/// </summary>
		void WriteBody(byte[] data, bool endOfMessage);
	}
}
