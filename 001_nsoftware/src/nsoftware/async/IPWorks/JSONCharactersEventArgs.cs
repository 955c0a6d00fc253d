using System;

namespace nsoftware.@async.IPWorks {

	/// <summary>
  ///		The event arguments for Characters.
	/// </summary>
	public class JSONCharactersEventArgs : AsyncEventArgs {
		internal String Charset;

		/// <summary>
		/// Set after construction, since the constructor takes only the cancellation token. Text is
		/// null until the firing code assigns it.
		/// </summary>
		internal String _Text;

		/// <summary>
		///		Initializes a new instance of the JSONCharactersEventArgs class.
		/// </summary>
		/// <param name = "cancellationToken" >A cancellation token that can be used to cancel events and callbacks.</param>
		public JSONCharactersEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    /// A chunk of text found in the document.
    /// </summary>
    public String Text { get { return _Text; } }
  }
}
