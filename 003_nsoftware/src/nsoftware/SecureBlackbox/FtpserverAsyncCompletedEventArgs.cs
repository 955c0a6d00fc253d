/*
 * Carries an integer error code and a description for a finished FTP server async operation; both
 * are read-only outside the assembly.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
    public class FtpserverAsyncCompletedEventArgs : EventArgs
    {
        internal int _ErrorCode;
        internal string _Description;

        public int ErrorCode {get{return _ErrorCode;}}
        public string Description {get{return _Description;}}


    }
}
