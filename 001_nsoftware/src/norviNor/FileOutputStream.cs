/*
 * Opens a file for writing, appending or truncating, with constructors chaining to the path-based
 * one, which rethrows any open failure as IOException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using norviNor;
namespace norviNor{
internal sealed class FileOutputStream : XQP
{
internal FileOutputStream(XQu file)
: this(file.HH(), false)
{
}

internal FileOutputStream(XQu file,  bool  append)
: this(file.HJ(), append)
{
}

internal FileOutputStream(string path)
: this(path, false)
{
}

/// <summary>
/// Default sharing is None, so other opens fail meanwhile.
/// </summary>
internal FileOutputStream(string path,  bool  append)
: this(path, append, FileShare.None)
{
}

internal FileOutputStream(string path,  bool  append,  FileShare share) {
try {
// Create truncates an existing file; Append writes at its end.
r = XQu.l(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
}
 catch (Exception ex) {
throw new System.IO.IOException(ex.Message, ex);
}
}

}
}
