/*
 * Opens a path for reading with ReadWrite sharing through FileProbe.E. It rethrows IOException and
 * wraps any other failure in one, so callers need to catch only IOException.
 */
using System;
using System.IO;

namespace MibParsing
{
    internal sealed class ReadOnlyFileStream : IMibSource
	{
        internal ReadOnlyFileStream(String path)
		{
			try 
			{
                E = FileProbe.E(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			}
			catch (IOException) 
			{
				throw;
			}
			catch (Exception e) 
			{
				throw new IOException(e.Message, e);
			}
		}
	} // class
} // MibParsing
