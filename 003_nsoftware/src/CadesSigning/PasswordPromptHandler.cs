/*
 * Passes a prompt; the handler returns NewPassword or sets Cancel by reference.
 */
namespace CadesSigning
{
    public delegate void PasswordPromptHandler(object Sender, string Prompt, ref string NewPassword, ref bool Cancel);
}
