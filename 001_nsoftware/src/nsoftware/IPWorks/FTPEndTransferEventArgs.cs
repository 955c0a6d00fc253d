/*
 * Reports the end of a transfer to handlers, giving its direction as an integer code set within
 * the assembly.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPEndTransferEventArgs : EventArgs {
        public FTPEndTransferEventArgs() {}

        internal string Charset;
        internal int _Direction;
    
        public int Direction {
            get {
                return _Direction;
            }
        }

    }




}
