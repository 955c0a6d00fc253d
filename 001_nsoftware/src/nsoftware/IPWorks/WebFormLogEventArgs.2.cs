/*
 * Holds the log level, message text and log type passed to FireLog, all read-only to handlers.
 * Charset records the request object's charset at raise time.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormLogEventArgs : EventArgs {
        #region Properties (WebFormLogEventArgs)
        
        internal string Charset;
        
        internal int _LogLevel;
        
        internal string _Message;
        
        internal string _LogType;
        public int LogLevel { 
            get { return _LogLevel; } 
        }
        public string Message { 
            get { return _Message; } 
        }
        public string LogType { 
            get { return _LogType; } 
        }
        
        #endregion
    }
}
