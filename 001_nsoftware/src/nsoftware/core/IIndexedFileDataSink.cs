/*
 * Declares an indexed file receiver, plus value reports and Begin.
 */
namespace nsoftware.core {
	internal interface IIndexedFileDataSink {

		/// <summary>
		/// The filename comes last here, unlike IFileDataSink, where it comes second.
		/// </summary>
		void ReceiveFile(int op, int idx, byte[] filedata, int type,  nsoftware.core.j2cs.ipw50v filename);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Begin();
	}
}
