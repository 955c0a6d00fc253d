namespace Core
{
	/// <summary>
	/// Written from its callers (absent): the change notification of UserCollection; Index is -1 for a named change,
	/// Change is 0 (list replaced or cleared), 1 (added), 2 (removed) or 3 (account changed), as UserCollection and
	/// UserAccount2 raise it.
	/// </summary>
	public delegate void UserChangeEvent(object Sender, int Index, string Name, int Change);
}
