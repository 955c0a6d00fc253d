/*
 * A host callback without a sender; the handler sets an element of the Abort array to answer.
 */
namespace CadesSigning
{
    public delegate void HostAbortHandler(string Host, bool[] Abort);
}
