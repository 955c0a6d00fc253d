/*
 * Progress delegate taking Current, Total and a ref Cancel that the handler may set.
 */
namespace Core
{
	public delegate void ProgressEventHandler2(object Sender, long Current, long Total, ref bool Cancel);
}
