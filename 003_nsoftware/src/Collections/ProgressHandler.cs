/*
 * Reports per-item and overall progress; Cancel is passed by ref for the handler's answer.
 */
namespace Collections {
	public delegate void ProgressHandler(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
}
