/*
 * Opens a file for writing, creating or truncating it unless append is requested, and rethrows any
 * failure to open as an IOException.
 */
using System;
using System.IO;

namespace pellelor { 
internal sealed class FileOutputStream : HcA
{
  internal FileOutputStream(Hcy file) : this(file.q(), false) {}

  internal FileOutputStream(Hcy file, bool append) : this(file.f(), append) {}

  internal FileOutputStream(string path) : this(path, false) {}

  /// <summary>
  /// Without an explicit share mode, FileShare.None is passed, so other opens of the file are
  /// refused.
  /// </summary>
  internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {}

  internal FileOutputStream(string path, bool append, FileShare share) 
  {
    try
    {
      R = Hcy.G(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
    }
    catch (Exception error)
    {
      throw new IOException(error.Message, error);
    }
  }
}
}
