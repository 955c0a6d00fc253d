/*
 * Delegate receiving a single message text string and returning nothing.
 */
namespace talvilin
{

public delegate void INg(string messageText);
}
