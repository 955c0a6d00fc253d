using System;

namespace nsoftware.@async.IPWorks {

	/// <summary>
  ///		The event arguments for EndDocument.
	/// </summary>
	public class JSONEndDocumentEventArgs : AsyncEventArgs {
		/// <summary>
		/// The only field. The event carries nothing else besides the cancellation token.
		/// </summary>
		internal String Charset;
		/// <summary>
		///		Initializes a new instance of the JSONEndDocumentEventArgs class.
		/// </summary>
		/// <param name = "cancellationToken" >A cancellation token that can be used to cancel events and callbacks.</param>
		public JSONEndDocumentEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
  }
}
