/*
 * A login callback per connection; the handler returns its verdict in ref Accept.
 */
namespace CadesSigning
{
    public delegate void LoginHandler(object Sender, long ConnectionId, string Username, string Password, ref bool Accept);
}
