namespace SBUsers
{
//type
	public delegate TElCustomUser TSBOnCreateNewUserEvent();
} // namespace SBUsers
