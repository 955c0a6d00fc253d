/*
 * Opens a file for writing; every constructor chains to the last one, with defaults of overwriting
 * and no sharing.
 */
using System;

namespace Compression.Bzip2
{
	internal sealed class FileWriter : WritableFileBase
	{
		internal FileWriter(FileOpener opener)
			: this(opener.GetPath(), false)
		{
		}

		internal FileWriter(string path)
			: this(path, false)
		{
		}

		internal FileWriter(string path, bool append)
			: this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				Stream = FileOpener.OpenStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as IOException, with the original as inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
