namespace sbx240K
{
	/// <summary>
	///  Represents a source of data stored in a local file.
	/// </summary>
	[aQ("FileDataSource")]
	public class FileDataSourceTag
	{
		/// <summary>
		/// Holds no members; only its registration name is used.
		/// </summary>
		public FileDataSourceTag()
		{
		}
	}
	
}
