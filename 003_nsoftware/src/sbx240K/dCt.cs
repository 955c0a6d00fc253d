namespace sbx240K
{
	/// <summary>
	/// Marker type registered as ArchiveUserAction, without the "Type" suffix of its file name.
	/// </summary>
	[aQ("ArchiveUserAction")]
	public class dCt
	{
		public dCt()
		{
		}
	}
}
