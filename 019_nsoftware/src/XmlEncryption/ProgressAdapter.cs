/*
 * Adapts the IErrorHandler progress callback to an IPercentSink by passing only the byte count and
 * percentage to Sink.BF, dropping the data and text; the listing, file, skip and status callbacks
 * do nothing.
 */
namespace XmlEncryption {
/// <summary>
/// This class forwards progress reports to a percent sink.
/// </summary>
internal sealed class ProgressAdapter : IArchiveListener, IErrorHandler {
    internal IPercentSink Sink;

    public ProgressAdapter(IPercentSink a) {
        Sink = a;
    }

    public void ReportProgress(byte[] a, string b, long c, int d) {
        if (Sink != null)
            Sink.BF(c, d);
    }

    public void OnListing(string[] a, bool[] b) {
    }

    public void OnFileEvent(string a, int b, int c, string d, bool[] e) {
    }

    public void OnSkip (int a, bool[] b) {
    }

    public void OnStatus (int a) {
    }
}
}
