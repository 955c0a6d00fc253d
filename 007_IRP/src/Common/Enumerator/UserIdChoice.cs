/*
 * Selects between two user ID spellings, User_Id (0) and UserID (1).
 */
namespace IRP.Common.Enumerator
{
	public enum UserIdChoice
	{
		User_Id = 0,
		UserID = 1
	}
}
