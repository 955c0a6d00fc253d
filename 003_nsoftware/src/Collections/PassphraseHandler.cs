/*
 * Declares a callback whose handler returns a passphrase by ref or sets Skip instead.
 */
namespace Collections {
public delegate void PassphraseHandler(object Sender, ref string Passphrase, ref bool Skip);

}
