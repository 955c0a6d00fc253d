/*
 * Hands one directory-listing entry to event handlers: the raw entry text plus a file name, a
 * directory flag, a size and a time. Handlers can only read these, since every value is set
 * through internal fields inside the assembly.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPDirListEventArgs : EventArgs {
        public FTPDirListEventArgs() {}

        internal string Charset;
        internal string _DirEntry;
    
        public string DirEntry {
            get {
                return _DirEntry;
            }
        }

        internal string _FileName;
    
        public string FileName {
            get {
                return _FileName;
            }
        }

        internal bool _IsDir;
    
        public bool IsDir {
            get {
                return _IsDir;
            }
        }

        internal long _FileSize;
    
        public long FileSize {
            get {
                return _FileSize;
            }
        }

        internal string _FileTime;
    
        /// <summary>
        /// Returned as stored text, with no date parsing here.
        /// </summary>
        public string FileTime {
            get {
                return _FileTime;
            }
        }

    }




}
