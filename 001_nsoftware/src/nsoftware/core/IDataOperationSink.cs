/*
 * Declares an internal contract for value reports, Begin and End, and data chunks tagged by
 * operation number.
 */
namespace nsoftware.core {
	internal interface IDataOperationSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		void ProcessData(int op, byte[] data);
	}
}
