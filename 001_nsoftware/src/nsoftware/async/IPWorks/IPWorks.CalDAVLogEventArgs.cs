namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fires once for each log message.
    /// </summary>
    public class CalDAVLogEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// LogLevel is a bare int and LogType a free-form string; neither is validated here, so
		/// handlers should tolerate unknown values.
		/// </summary>
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVLogEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The level of the logged message.
		/// </summary>
		public int LogLevel { get { return this._LogLevel; } }
		
		/// <summary>
		/// The log message.
		/// </summary>
		public string Message { get { return this._Message; } }
		
		/// <summary>
		/// The type of the log message.
		/// </summary>
		public string LogType { get { return this._LogType; } }
		
	}
}
