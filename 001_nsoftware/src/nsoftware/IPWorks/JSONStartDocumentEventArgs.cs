/*
 * Carries only the document charset that Json.FireStartDocument passes to OnStartDocument
 * handlers.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
	public class JsonStartDocumentEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		#pragma warning disable 109
		new public static readonly EventArgs Empty = new JsonStartDocumentEventArgs(null);
		#pragma warning restore 109

		/// <summary>
		/// Only code in this assembly can build one; Empty uses it with a null charset.
		/// </summary>
		internal JsonStartDocumentEventArgs(string charset) { _Charset = charset; }

	}
}
