/*
 * Read-only callback carrying UserIndex, UserName and an int ChangeType.
 */
namespace CadesSigning
{
public delegate void UserChangeHandler(object Sender, int UserIndex, string UserName, int ChangeType);

}
