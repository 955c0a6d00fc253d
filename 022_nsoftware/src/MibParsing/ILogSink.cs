/*
 * Sink for informational messages, bare error signals, and errors carrying a byte buffer.
 */
namespace MibParsing {
	internal interface ILogSink
	{
		void ReportInfo(int p0, string p1);
		void ReportError();
		void ReportErrorDetail(byte[] p0, string p1, int p2);
	}
}
