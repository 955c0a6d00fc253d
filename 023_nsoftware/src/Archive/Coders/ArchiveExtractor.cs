/*
 * Reads an archive's header database through one ArchiveParser and extracts its entries. Open must
 * run first. It creates the parser and reads the whole database, and every other method uses that
 * parser. ExtractFiles decodes each folder as one unit into a ChunkWriteStream, which spreads the
 * output across the folder's files. CreateEmptyFile handles entries that own no packed data.
 */
namespace Archive.Coders
{
	internal class ArchiveExtractor
	{
		private ArchiveParser parser;
		public ArchiveExtractor()
		{

		}
		public void Open(ReadStream input, string password)
		{
			// Any parser from an earlier Open is replaced, so entries from an earlier archive are
			// no longer reachable.
			parser = new ArchiveParser(input, password);
			parser.ReadDatabase();
		}
		public int GetFileCount()
		{
			return parser.Files._CnA();
		}
		public ArchiveEntry GetFile(int index)
		{
			return parser.Files._EIb(index);
		}
		public void ExtractFiles(IPropertyStore store, string basePath, ReadStream input)
		{
			for (int i = 0; i < parser.Folders._CnA(); i++)
			{
				Folder folder = parser.Folders._OUA(i);
				// A folder decodes as one continuous stream. If store._x1A accepts any one of its
				// file indices, the whole folder is decoded. A folder with no accepted file is
				// never read.
				bool selected = false;
				for (int j = 0; j < folder.FileIndices._CnA(); j++)
				{
					if (store._x1A(folder.FileIndices._3jb(j)))
					{
						selected = true;
						break;
					}
				}
				if (selected)
				{
					// The store is passed as the callback with isHeader false, so the password and
					// key are looked up per folder index instead of using a default password.
					ArchiveParser.PrepareFolderCoders(folder, i, store, false, "");
					ChunkWriteStream output = new ChunkWriteStream(folder, parser.Files, store);
					ArchiveParser.DecodeFolder(folder, folder.Substreams, basePath, input, output);
					output.Reset();
				}
			}
		}
		public void CreateEmptyFile(IPropertyStore store, int index)
		{
			ArchiveEntry entry = GetFile(index);
			// Entries with data belong to a folder and must go through ExtractFiles.
			if (entry.HasData())
			{
				throw new ArchiveException("The file is not empty:" + entry.name);
			}
			if (!store._x1A(index))
			{
				return;
			}
			// A directory gets no data write. A plain empty file gets a zero-length write, so it
			// still produces output.
			store._Vw(index, entry.isDirectory);
			if (!entry.isDirectory)
			{
				// if the file is empty, set output stream to empty;
				byte[] bs = new byte[0];
				store._UgA(index, bs, 0, 0);

			}
			store._Ugb(index, -1);
		}
		public void Close()
		{
			parser.Flush();
		}
		public void SetStream(ReadStream input)
		{
			parser.SetStream(input);
		}
	}

}
