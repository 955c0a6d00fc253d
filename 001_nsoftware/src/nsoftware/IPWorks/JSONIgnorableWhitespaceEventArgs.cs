/*
 * Carries the whitespace text and document charset that Json.FireIgnorableWhitespace hands to
 * OnIgnorableWhitespace handlers.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
	public class JsonIgnorableWhitespaceEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		/// <summary>The whitespace being delivered by the event.</summary>
		public string Text { get { return _Text; } }
		/// <summary>
		/// Internal rather than private, so code in this assembly may set Text after construction,
		/// unlike Charset.
		/// </summary>
		internal string _Text;
		
		#pragma warning disable 109
		/// <summary>
		/// Has null Charset and Text.
		/// </summary>
		new public static readonly EventArgs Empty = new JsonIgnorableWhitespaceEventArgs(null);
		#pragma warning restore 109

		internal JsonIgnorableWhitespaceEventArgs(string charset) { _Charset = charset; }

		internal JsonIgnorableWhitespaceEventArgs(string charset, string text) {
			_Charset = charset;
			_Text = text;
		}
	}
}
