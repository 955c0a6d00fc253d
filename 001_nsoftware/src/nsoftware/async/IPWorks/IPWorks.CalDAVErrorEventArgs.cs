namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    /// <remarks>
    /// In case of an exception, <i>ErrorCode</i> and <i>Description</i> will contain the error code and the message describing the error, respectively.
    /// </remarks>
    public class CalDAVErrorEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// Both fields are exposed only through getters, so handlers cannot clear or change the
		/// reported error.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVErrorEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The code associated with the error.
		/// </summary>
		public int ErrorCode { get { return this._ErrorCode; } }
		
		/// <summary>
		/// The text description of the error.
		/// </summary>
		public string Description { get { return this._Description; } }
		
	}
}
