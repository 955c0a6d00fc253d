/*
 * Carries the text and document charset that Json.FireCharacters hands to OnCharacters handlers;
 * both values are fixed when the instance is built.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
	public class JsonCharactersEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		/// <summary>The plaintext being delivered by the event.</summary>
		public string Text { get { return _Text; } }
		internal string _Text;
		
		#pragma warning disable 109
		/// <summary>
		/// Hides EventArgs.Empty with an instance whose Charset and Text are both null.
		/// </summary>
		new public static readonly EventArgs Empty = new JsonCharactersEventArgs(null);
		#pragma warning restore 109

		internal JsonCharactersEventArgs(string charset) { _Charset = charset; }

		internal JsonCharactersEventArgs(string charset, string text) {
			_Charset = charset;
			_Text = text;
		}
	}
}
