/*
 * Single-string callback without Sender; each FireTLSShutdown(string Host) member matches its
 * shape, so those methods can bind to it.
 */
namespace CadesSigning
{
public delegate void HostHandler2(string Host);
}
