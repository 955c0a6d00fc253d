/*
 * Handler can set ref Reject for an Operation by Username on a given connection.
 */
namespace CadesSigning
{
public delegate void UserRejectHandler(object Sender, long ConnectionId, string Operation, string Username, ref bool Reject);
}
