/*
 * Declares a receiver for whole files as bytes, with a name, an int type, value reports and Begin.
 */
namespace nsoftware.core {
	internal interface IFileDataSink {

		void ReceiveFile(byte[] filedata,  nsoftware.core.j2cs.ipw50v filename, int type);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
	}
}
