/*
 * Delegate given a key, CA certificate and ID; the handler may rewrite X509CompoundID or set
 * cancel.
 */
namespace talvilin
{

internal delegate void IDk(object Sender, IEO Key, IDQ CACert, string ID, ref string X509CompoundID, ref bool cancel);
}
