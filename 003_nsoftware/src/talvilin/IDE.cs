/*
 * Delegate given a key and a CA certificate; the handler sets the ref ValidationResult.
 */
namespace talvilin
{

internal delegate void IDE(object Sender, IEO Key, IDQ CACert, ref bool ValidationResult);

}
