/*
 * One-way callback carrying a CookieText string; nothing returns to the invoker.
 */
namespace CadesSigning
{
public delegate void CookieHandler(object Sender, string CookieText);
}
