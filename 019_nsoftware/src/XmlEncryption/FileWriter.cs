/*
 * Opens a file for writing by path, or by a path taken from a MimeEncoder, and keeps whatever
 * MimeEncoder.H returns in lzn.
 */
using System;
using System.IO;

namespace XmlEncryption
{
    sealed class FileWriter : StreamAdapter
    {
        internal FileWriter(MimeEncoder locator) : this(locator.X(), false)
        {
        }
        
        internal FileWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Other processes get no shared access while the file is open.
        /// </summary>
        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {}

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // With append, FileMode.Append is used; without it, FileMode.Create is used.
                lzn = MimeEncoder.H(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as an IOException that keeps the original message and
                // exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
