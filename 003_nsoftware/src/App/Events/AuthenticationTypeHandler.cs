/*
 * Passes an integer authentication type to the subscriber; nothing flows back.
 */
namespace App.Events
{
    public delegate void AuthenticationTypeHandler(object Sender, int AuthenticationType);
}
