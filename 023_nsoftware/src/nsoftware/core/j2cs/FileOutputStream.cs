using System;
using System.IO;
using System.Security.AccessControl;

namespace nsoftware.core.j2cs
{
	// File output stream.
	class FileOutputStream : ipz82g
	{
		// Constructs a new FileOutputStream instance from an existing ipz82f.
		internal FileOutputStream(ipz82f file) : this(file.e(), false)
		{
		}

		// Constructs a new FileOutputStream instance for the give file path.
		internal FileOutputStream(string path) : this(path, false)
		{
		}

		// Constructs a new FileOutputStream instance for the given file path,
		// optionally appending bytes you write to the end of an exiting file.
		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		// Constructs a new FileOutputStream instance for the given file path,
		// optionally appending bytes you write to the end of an exiting file,
		// with a sharing mode for the opened file.
		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				// Create truncates an existing file. Append keeps its contents and writes after
				// them.
				this.cf = ipz82f.a(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch(Exception ex)
			{
				// Any failure, including bad paths or denied access, is rethrown as an IOException
				// with the original as inner exception, so callers only need to catch IOException.
				throw new System.IO.IOException(ex.Message,ex);
			}
		}
	}
}
