/*
 * Callback without a sender that gives the Host and CANames strings.
 */
namespace App.Events
{
    public delegate void TlsCertNeededHandler(string Host, string CANames);
}
