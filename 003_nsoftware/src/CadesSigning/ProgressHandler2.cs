/*
 * Same parameters as ArchiveProgressHandler, but a separate delegate type that C# won't convert.
 */
namespace CadesSigning
{
public delegate void ProgressHandler2(object Sender, long Total, long Current, ref bool Cancel);
}
