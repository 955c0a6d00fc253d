/*
 * Write-only file stream whose JavaFile and string constructors all feed the path-and-flag
 * constructor.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core.j2cs
{
    internal class
FileOutputStream : OutputStream
{
    internal
FileOutputStream(JavaFile file) : this(file.GetPath(), false)
    {
    }
    internal
FileOutputStream(JavaFile file, bool append) : this(file.GetAbsolutePath(), append)
    {
    }
    internal
FileOutputStream(string path) : this(path, false)
    {
    }
    internal
FileOutputStream(string path, bool append)
    {
        try
        {
            // Append adds to an existing file or creates one; Create truncates an existing file to
            // zero length.
            stream = new System.IO
            .FileStream(path, append ? System.IO
            .FileMode.Append : System.IO.FileMode
            .Create, System.IO.FileAccess.Write);
        } catch(System.Exception b) {
            // Any open failure becomes an IOException, keeping the original message and inner
            // exception.
            throw new System.IO.IOException(b.Message, b);
        }
    }
}
}
