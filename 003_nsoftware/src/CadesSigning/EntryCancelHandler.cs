/*
 * Per-entry callback whose ref Cancel lets the handler answer for the given EntryName.
 */
namespace CadesSigning
{
public delegate void EntryCancelHandler(object Sender, string EntryName, ref bool Cancel);
}
