/*
 * A notification naming a host and a string of CA names.
 */
namespace CadesSigning
{
    public delegate void HostCertNeededHandler(string Host, string CANames);
}
