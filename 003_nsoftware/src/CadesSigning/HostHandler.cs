/*
 * A minimal notification callback that receives only a host name string.
 */
namespace CadesSigning
{
    public delegate void HostHandler(string Host);
}
