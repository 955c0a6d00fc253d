namespace App.OfficeEncryption {

/// <summary>
/// The handler may rewrite NewURL, or set AllowRedirection to false to refuse the redirect.
/// </summary>
public delegate void RedirectHandler(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection);

} // end of namespace App.OfficeEncryption
