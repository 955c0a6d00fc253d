namespace Core
{
	/// <summary>
	/// Asks for the passphrase of a key; Skip passes over the key.
	/// </summary>
	public delegate void KeyPassphraseEvent(object Sender, string KeyID, string UserID, bool MainKey, ref string Passphrase, ref bool Skip);
}
