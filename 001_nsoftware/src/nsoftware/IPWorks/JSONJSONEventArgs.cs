/*
 * Carries the JSON text being written, with the document charset, from Json.FireJSON to OnJSON
 * handlers.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
	public class JsonJSONEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		/// <summary>The JSON being written.</summary>
		public string Text { get { return _Text; } }
		internal string _Text;
		
		#pragma warning disable 109
		new public static readonly EventArgs Empty = new JsonJSONEventArgs(null);
		#pragma warning restore 109

		/// <summary>
		/// Leaves Text null; the static Empty instance is built through this constructor.
		/// </summary>
		internal JsonJSONEventArgs(string charset) { _Charset = charset; }

		internal JsonJSONEventArgs(string charset, string text) {
			_Charset = charset;
			_Text = text;
		}
	}
}
