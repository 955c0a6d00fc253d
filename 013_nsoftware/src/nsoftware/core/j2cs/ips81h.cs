using System;

namespace nsoftware.core.j2cs
{
	internal class ips81h : ips81c
	{
		internal ips81h(ips81f file) : this(file.e(), false)
		{
		}

	
		internal ips81h(ips81f file, bool append) : this(file.g(), append)
		{
		}

	
		internal ips81h(string path) : this(path, false)
		{
		}

	
		internal ips81h(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

	
		internal ips81h(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// Create truncates an existing file; Append keeps its contents and writes at the
				// end.
				amp = ips81f.a(path, (append?System.IO.FileMode.Append:System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any open failure surfaces as IOException, with the original kept as inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
