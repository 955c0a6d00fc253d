/*
 * Hands one cookie's text to the subscriber; nothing is returned.
 */
namespace App.Events
{
    public delegate void CookieHandler(object Sender, string CookieText);
}
