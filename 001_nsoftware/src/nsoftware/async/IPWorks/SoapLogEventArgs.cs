using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   This event is fired when activity is being logged.
    /// </summary>
    /// <remarks>
    ///   This event is used to facilitate the debugging process.
    /// </remarks>
    public class SoapLogEventArgs : EventArgs {
        /// <summary>
        /// The level of the message being logged.
        /// </summary>
        public int LogLevel { get { 
            return _LogLevel; 
        } }

        /// <summary>
        /// A text description of the activity taking place.
        /// </summary>
        public string Message { get { 
            return _Message; 
        } }

        /// <summary>
        /// The type of the log entry.
        /// </summary>
        public string LogType { get { 
            return _LogType; 
        } }


        /// <summary>
        /// Charset is internal and unread by this class.
        /// </summary>
        internal string Charset = null;
        /// <summary>
        /// LogLevel defaults to 0; the class places no range limits on the value it holds.
        /// </summary>
        internal int _LogLevel = 0;
        /// <summary>
        /// Message and LogType default to null, so handlers filtering on LogType must tolerate
        /// null.
        /// </summary>
        internal string _Message = null;
        internal string _LogType = null;
        public SoapLogEventArgs() { }
    } // class

} // namespace
