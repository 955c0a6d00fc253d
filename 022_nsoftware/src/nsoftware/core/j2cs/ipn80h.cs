/*
 * Wraps a path as a FileInfo for name, folder and existence queries, creates directories, and
 * opens file streams.
 */
using System;
using System.IO;

namespace nsoftware.core.j2cs
{
    internal class ipn80h
    {
        private FileInfo file;

        private string path;

        private System.IO.FileNotFoundException notFoundError = null;

        /// <summary>
        /// An empty path or one that FileInfo rejects leaves file null, so d() and e() then return
        /// "" and c() and b() return false.
        /// </summary>
        internal ipn80h(string path)
        {
            this.path = path;
            if (path.Equals(""))
            {
                file = null;
            }
            else
            {
                try
                {
                    file = new System.IO.FileInfo(path);
                }
                catch (System.Exception)
                {
                    file = null;
                }

            }
        
            notFoundError = new System.IO.FileNotFoundException("File " + path
                        + " not found.");
        }

        internal string d()
        {
            return file == null ? "" : file.DirectoryName;
        }

        internal string e()
        {
            return file == null ? "" : file.Name;
        }

        internal bool c()
        {
            // True for an existing file or an existing directory.
            return file == null ? false : (file.Exists || b());
        }

        static public string a()
        {
            String separator = "" + System.IO.Path.DirectorySeparatorChar;
            return separator;
        }

        internal bool b()
        {
            return file == null 
                ? false 
                : System.IO.Directory.Exists(file.FullName);
        }

        /// <summary>
        /// A path with an extension gets its parent directory created; otherwise the path itself is
        /// created as a directory. Any failure, including a null file, returns false.
        /// </summary>
        internal bool f()
        {
            try
            {
                if (System.IO.Path.HasExtension(file.FullName))
                {
                    System.IO.Directory.CreateDirectory(System
                            .IO.Path.GetDirectoryName(file.FullName));
                }
                else
                {
                    System.IO.Directory.CreateDirectory(System
                            .IO.Path.GetFullPath(file.FullName));
                }

            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        internal static System.IO.Stream a(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
        {
            return new System.IO.FileStream(path, mode, access, share);
        }

    }

}
