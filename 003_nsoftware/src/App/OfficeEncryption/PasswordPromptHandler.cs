namespace App.OfficeEncryption {

/// <summary>
/// The handler supplies NewPassword or sets Cancel to true in answer to Prompt.
/// </summary>
public delegate void PasswordPromptHandler(object Sender, string Prompt, ref string NewPassword, ref bool Cancel);

} // end of namespace App.OfficeEncryption
