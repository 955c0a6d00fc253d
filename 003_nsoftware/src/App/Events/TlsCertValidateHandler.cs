/*
 * Callback without a sender; the handler answers through the Accept array, and the caller sees any
 * element it writes.
 */
namespace App.Events
{
    public delegate void TlsCertValidateHandler(string ServerHostname, string ServerIP, bool[] Accept);
}
