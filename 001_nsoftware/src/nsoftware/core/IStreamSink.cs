/*
 * Declares an internal contract for stream work. It has property and value report, update and
 * query hooks, data read and write as bytes, Begin, and paired level entry and exit.
 */
namespace nsoftware.core {
	internal interface IStreamSink {

		void ReportProperty(int prop);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void WriteData(byte[] data);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void UpdateProperty(int prop);
		void QueryProperty(int prop);
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
		void ReadData(byte[] data);
		/// <summary>
		/// EnterLevel and LeaveLevel both take the int ml, so an implementer can track nesting by
		/// that value.
		/// </summary>
		void EnterLevel(int ml);
		void LeaveLevel(int ml);
	}
}
