/*
 * Declares a callback whose handler may replace NewURL or set AllowRedirection, both passed by
 * ref.
 */
namespace Collections {
public delegate void RedirectHandler(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection);

}
