using System;

using norviNor;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Arguments for the EndElement event. Element holds the name passed by the parser.
	/// </summary>
	public class JsonEndElementEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		/// <summary>The name of the JSON element that has ended.</summary>
		public string Element { get { return _Element; } }
		internal string _Element;
		
		#pragma warning disable 109
		/// <summary>
		/// Shared instance with a null charset and element. It hides EventArgs.Empty.
		/// </summary>
		new public static readonly EventArgs Empty = new JsonEndElementEventArgs(null);
		#pragma warning restore 109

		internal JsonEndElementEventArgs(string charset) { _Charset = charset; }

		internal JsonEndElementEventArgs(string charset, string element) {
			_Charset = charset;
			_Element = element;
		}
	}
}
