/*
 * Declares a callback with per-item and overall processed and total counts; the handler may set
 * the ref Cancel.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void OverallProgressEventHandler(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
}
