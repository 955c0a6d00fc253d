/*
 * Declares a callback whose handler may set DataSource, LocalPath and Action by ref for the given
 * path and size.
 */
using System;

namespace Collections {

public delegate void FileRequestHandler(object Sender, string Path, long FileSize, ref int DataSource, ref string LocalPath, ref int Action);

}
