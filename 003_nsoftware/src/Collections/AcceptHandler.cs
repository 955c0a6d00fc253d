/*
 * Declares a callback whose handler may set the Accept flag by reference.
 */
namespace Collections {
public delegate void AcceptHandler(object Sender, ref bool Accept);

}
