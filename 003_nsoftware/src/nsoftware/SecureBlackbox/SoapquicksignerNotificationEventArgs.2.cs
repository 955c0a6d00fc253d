/*
 * Passes a notification to event handlers as an event ID string and a parameter string, both
 * read-only to handlers.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SoapquicksignerNotificationEventArgs : System.EventArgs
    {
        public  string EventID
        {
            get
            {
                return _EventID;
            }
        }

        public  string EventParam
        {
            get
            {
                return _EventParam;
            }
        }

        internal string Charset = null;
        /// <summary>
        /// These are null by default and can be set only from within the assembly.
        /// </summary>
        internal string _EventID = null;
        internal string _EventParam = null;


        public SoapquicksignerNotificationEventArgs()
        {

        }
    }
}
