/*
 * Progress callback taking Total and Current; the handler can set the ref Cancel flag for the
 * invoker to read.
 */
namespace CadesSigning
{
public delegate void ArchiveProgressHandler(object Sender, long Total, long Current, ref bool Cancel);
}
