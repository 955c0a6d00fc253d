namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The public wrapper of an archive entry (absent from the first commit, written from ArchivedFileList's calls): it holds
	/// the engine's Core.ArchivedFile2, which Unwrap returns.
	/// </summary>
	public class ArchivedFile
	{
		readonly Core.ArchivedFile2 FItem;

		internal ArchivedFile(Core.ArchivedFile2 Item)
		{
			FItem = Item;
		}

		/// <summary>A wrapper of a copy of the entry.</summary>
		public object Clone()
		{
			return new ArchivedFile((Core.ArchivedFile2)FItem.CloneItem());
		}

		internal Core.ArchivedFile2 Unwrap()
		{
			return FItem;
		}
	}
}
