/*
 * Has the same signature as HostAbortHandler: a host name plus a writable bool array.
 */
namespace CadesSigning
{
    public delegate void HostStopHandler(string Host, bool[] Abort);
}
