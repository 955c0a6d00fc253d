namespace nsoftware.SecureBlackbox
{
    using System;

    /// <summary>
    /// The event arguments for the XmlverifierAsyncCompleted Event. Indicates that the asynchronous method has finished executing.
    /// </summary>

	public class XmlverifierAsyncCompletedEventArgs : EventArgs {
		#pragma warning disable 1591

		/// <summary>
		/// Filled in by the component before the event is raised; handlers only read them through
		/// the properties below.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		#pragma warning restore 1591

		/// <summary>
		/// The error code for the binary/asynchronous operation.
		/// </summary>
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		/// <summary>
		/// A description of the error, if any.
		/// </summary>
		public String Description
		{
			get { return _Description; }
		}

	    
	}
}
