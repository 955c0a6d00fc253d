/*
 * Delegate type mapping one object to another object.
 */
namespace TlsHandshake{
internal delegate object ObjectTransform(object o);
}
