/*
 * A delegate returning a long size value for the given sender.
 */
namespace CadesSigning
{
    public delegate long SizeProvider(object Sender);
}
