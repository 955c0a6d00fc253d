/*
 * Declares a receiver for named data as bytes, with an int, value reports and Begin.
 */
namespace nsoftware.core {
	internal interface INamedDataSink {

		void ReceiveFile(byte[] data,  nsoftware.core.j2cs.ipw50v name, int i);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
	}
}
