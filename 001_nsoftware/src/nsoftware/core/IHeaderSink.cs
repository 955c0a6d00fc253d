/*
 * Declares an internal contract for header output as byte chunks, with value report, update and
 * query by property id.
 */
namespace nsoftware.core {
	internal interface IHeaderSink {

		void ReportValue(int propertyId,  nsoftware.core.j2cs.ipw50v value);
		/// <summary>
		/// endOfHeader marks the last chunk, so implementers can tell when the header block is
		/// done.
		/// </summary>
		void WriteHeaders(byte[] data,  bool endOfHeader);
		void UpdateValue(int propertyId,  nsoftware.core.j2cs.ipw50v value);
		void QueryValue(int propertyId,  nsoftware.core.j2cs.ipw50v value);
		void Begin();
	}
}
