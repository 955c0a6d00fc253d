using System;
using System.IO;

namespace PaymentGateway
{
    /// <summary>
    /// Provides conversion between a path string, and an underlying System.IO.FileInfo or long-path storage entry.
    /// </summary>
    /// <remarks>
    /// This class is internal only.
    /// </remarks>
    internal sealed class FileHandle
    {
        /// <summary>
        /// Holds the original path string, even if it is invalid.
        /// </summary>
        private string originalPath;

        // the exception that caused this object to be created, if any.
        private FileNotFoundException error = null;
        
        /// <summary>
        /// Holds the underlying System.IO.FileInfo object, used for paths of up to 247 characters.
        /// </summary>
        private FileInfo fileInfo = null;

        /// <summary>
        /// Holds the underlying storage entry, used for paths longer than 247 characters.
        /// </summary>
        private StorageEntry entry = null;


        /// <summary>
        /// Initializes a new instance of the FileHandle class.
        /// </summary>
        /// <param name="path">The path of the file to access.</param>
        internal FileHandle(string path)
        {
            originalPath = path;

            if (path.Equals(""))
            {
                fileInfo = null;
                error = new FileNotFoundException("File path is empty.");
            }
            else
            {
                try
                {
                    // Paths of more than 247 characters go to StorageEntry, because FileInfo is
                    // used only up to that length; exactly one of entry and fileInfo is set on
                    // success.
                    if (path.Length > 247)
                        entry = new StorageEntry(path);
                    else
                        fileInfo = new FileInfo(path);
                }
                catch (Exception e)
                {
                    // A bad path is not thrown here. The error is kept and thrown later only by
                    // CreateNewFile and FullPath.
                    fileInfo = null;
                    error = new FileNotFoundException("File " + path + " not found. Error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns the name of the file as found in the last part of the path, or an empty string if the 
        /// file path is invalid.
        /// </summary>
        internal string Name()
        {
            if (!(fileInfo == null))
                return fileInfo.Name;
            if (!(entry == null))
                return entry.Name;
            else
                return "";
        }

        /// <summary>
        /// Gets a value indicating if the file or folder referred to by this object exists.
        /// </summary>
        internal bool Exists()
        {

            if (!(fileInfo == null))
                return fileInfo.Exists || IsDirectory();
            if (    !(entry == null))
                return entry.Exists;
            else
                return false;
        }

        /// <summary>
        /// Deletes the file, or the folder if the path refers to one. Any exceptions that occur during
        /// the attempt to delete are ignored.
        /// </summary>
        internal bool Delete()
        {
            try
            {
                if (!(entry == null))
                {
                    entry.Delete();
                    return true;
                }
                // A null fileInfo with no entry throws here, and the catch turns that into false.
                if (IsDirectory())
                    Directory.Delete(fileInfo.FullName);
                else
                    fileInfo.Delete();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the length of the file.
        /// </summary> 
        internal long Length()
        {
            try
            {
                if (!(entry == null))
                    return entry.S();
                return fileInfo.Length;
            }
            catch (Exception)
            {
                // Any failure, including a missing file or an invalid path, reads as length 0, so
                // 0 does not prove an empty file.
                return 0;
            }
        }

        /// <summary>
        /// Gets the last modified time of the file.
        /// </summary>
        internal long LastWriteStamp()
        {
            if (!(entry == null))
                return TimeConverter.y(entry.C().Ticks);
            else
                return TimeConverter.y(fileInfo.LastWriteTime.Ticks);
        }

        /// <summary>
        /// Sets the last modified time of the file.
        /// </summary>
        /// <param name="time">The time to set.</param>
        internal bool SetLastWriteStamp(long time)
        {
            try
            {
                if (!(entry == null))
                {
                    entry.W(new DateTime(TimeConverter.a(time)));
                    return true;
                }
                if (IsDirectory())
                    new DirectoryInfo(fileInfo.FullName).LastWriteTime = new DateTime(TimeConverter.a(time));
                else
                    fileInfo.LastWriteTime = new DateTime(TimeConverter.a(time));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a handle for a file whose filename is randomly generated, in the specified directory
        /// or as a temporary file when no directory is given.
        /// </summary>
        internal static FileHandle CreateTempFile(string directory)
        {
            string fileName = null;
            if (string.IsNullOrEmpty(directory))
                fileName = Path.GetTempFileName();
            else
                fileName = Path.Combine(directory, Path.GetRandomFileName());
            return new FileHandle(fileName);
        }

        /// <summary>
        /// Attempts to create a file if it doesn't exist, and reports if it was able to.
        /// Returns false if the file already exists.
        /// </summary>
        internal bool CreateNewFile()
        {
            // A long path also has fileInfo null but no error, so it gets past this check and
            // fails on the next line.
            if (fileInfo == null && this.error != null)
                throw this.error;
            if (fileInfo.Exists)
                return false;
            try
            {
                // CreateNewFile throws if the file exists, which makes the creation atomic even if
                // another process wins the race after the Exists check.
                Stream fs = new FileStream(fileInfo.FullName, FileMode.CreateNew); 
                fs.Close();
                return true;
            }
            catch (IOException ex)
            {
                // Refresh is required because FileInfo caches Exists. It separates "someone else
                // created it" from a real IO failure, which is rethrown.
                fileInfo.Refresh();
                if (fileInfo.Exists)
                    return false;
                // Rethrowing with "throw ex" resets the stack trace to this line.
                throw ex;
            }
        }

        /// <summary>
        /// Returns the full path of the file.
        /// </summary>
        internal string FullPath()
        {
            if (!(entry == null))
                return entry.FullName;
            if (!(fileInfo == null))
                return fileInfo.FullName;
            else
                throw this.error;            
        }

        /// <summary>
        /// Returns the full path of the file, or the original path string used to create this object.
        /// </summary>
        internal string GetFullName()
        {
            if (!(fileInfo == null))
            {
                return fileInfo.FullName;
            }
            else
            {
                // For long paths and invalid paths this returns the unnormalized input rather than
                // a full path.
                return originalPath;
            }
        }

        /// <summary>
        /// Gets a value indicating if the file is actually a folder.
        /// </summary>
        internal bool IsDirectory()
        {
            if (!(entry == null))
                return entry.B();
            if (!(fileInfo == null))
                return Directory.Exists(fileInfo.FullName);
            else
                return false;
        }

        /// <summary>
        /// Attempts to create the file's parent directory if one does not exist.
        /// </summary>
        internal bool CreateDirectory()
        {
            return EnsureDirectory(false);
        }

        /// <summary>
        /// Attempts to create the file's parent directory, or the path itself as a directory, if one does not exist.
        /// </summary>
        /// <returns>Returns true on success and false on errors</returns>
        internal bool EnsureDirectory(bool asDirectory)
        {
            try
            {
                if (!(entry == null))
                {
                    entry.u();
                    return true;
                }

                // A path with an extension is treated as a file, so only its parent is created.
                // Without an extension, or when asDirectory is true, the path itself becomes a
                // folder, so "a/b.txt" creates "a" and "a/b" creates "a/b".
                if (!asDirectory && Path.HasExtension(this.fileInfo.FullName) == true)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(this.fileInfo.FullName));
                }
                else
                {
                    // Directory.CreateDirectory creates every missing level and does nothing for
                    // an existing folder, so repeated calls still return true.
                    Directory.CreateDirectory(Path.GetFullPath(this.fileInfo.FullName));
                }
            }
            catch (Exception)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Opens a file for reading/writing.
        /// </summary>
        internal static Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }
    }
}
