/*
 * Carries an error code and its description to handlers of an error event, and handlers can only
 * read them.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SoapquicksignerErrorEventArgs : System.EventArgs
    {
        public  int ErrorCode
        {
            get
            {
                return _ErrorCode;
            }
        }

        public  string Description
        {
            get
            {
                return _Description;
            }
        }

        internal string Charset = null;
        /// <summary>
        /// These fields are internal so that code in the same assembly can fill them; until then
        /// they stay at zero and null.
        /// </summary>
        internal int _ErrorCode = 0;
        internal string _Description = null;


        public SoapquicksignerErrorEventArgs()
        {

        }
    }
}
