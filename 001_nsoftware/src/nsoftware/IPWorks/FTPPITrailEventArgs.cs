/*
 * Carries one trail message and its integer direction code to handlers. Both are read-only values
 * that code inside the assembly sets.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPPITrailEventArgs : EventArgs {
        public FTPPITrailEventArgs() {}

        internal string Charset;
        internal int _Direction;
    
        public int Direction {
            get {
                return _Direction;
            }
        }

        internal string _Message;
    
        public string Message {
            get {
                return _Message;
            }
        }

    }




}
