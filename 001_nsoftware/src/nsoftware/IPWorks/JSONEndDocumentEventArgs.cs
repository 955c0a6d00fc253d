/*
 * Carries only the document charset that Json.FireEndDocument passes to OnEndDocument handlers.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
	public class JsonEndDocumentEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		#pragma warning disable 109
		/// <summary>
		/// Hides the inherited EventArgs.Empty with an instance whose Charset is null.
		/// </summary>
		new public static readonly EventArgs Empty = new JsonEndDocumentEventArgs(null);
		#pragma warning restore 109

		internal JsonEndDocumentEventArgs(string charset) { _Charset = charset; }

	}
}
