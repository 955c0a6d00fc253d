/*
 * Unlike IDk, ID itself is ref here, so the handler may replace it.
 */
namespace talvilin
{

internal delegate void IDx(object Sender, IEO Key, IDQ Cert, ref string ID, ref string X509CompoundID, ref bool cancel);
}
