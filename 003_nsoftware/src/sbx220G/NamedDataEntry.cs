namespace sbx220G
{
	/// <summary>
	/// Fields are public and unchecked; Name and Data default to null.
	/// </summary>
	internal sealed class NamedDataEntry
	{
		public string Name;

		public bool Flag;

		public byte[] Data;
	}
}
