/*
 * Opens a file for writing, by path or VVW, creating or appending, and stores the opened handle in
 * g.
 */
using System;
using System.IO;

namespace ipw200K
{
	internal sealed class FileWriteStream : OO
	{
		internal FileWriteStream(VVW file)
			: this(file.V(), false)
		{
		}

		internal FileWriteStream(VVW file, bool append)
			: this(file.I(), append)
		{
		}

		internal FileWriteStream(string path)
			: this(path, false)
		{
		}

		internal FileWriteStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriteStream(string path, bool append, FileShare share)
		{
			try
			{
				// Append keeps existing contents; Create truncates an existing file.
				g = VVW.J(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception innerException)
			{
				// Any open failure becomes an IOException, keeping the original message and inner
				// exception.
				throw new IOException(innerException.Message, innerException);
			}
		}
	}
}
