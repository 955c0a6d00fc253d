namespace FtpClient {
	// The HTML body's parse events (the XML parser in lenient mode), passed to MimeMessage's own writers.
	sealed partial class MimeMessage {
		void IMimeMessage.FireCharacters(string text) { AppendText(text); }
		void IMimeMessage.FireIgnorableWhitespace(string text) { AppendText(text); }
		void IMimeMessage.FireStartPrefixMapping(string prefix, string uri) { }
		void IMimeMessage.FireEndPrefixMapping(string prefix) { }
		void IMimeMessage.FireEvalEntity(string entity, string[] value) { ResolveEntity(entity, value); }
		void IMimeMessage.FireStartElement(string uri, string localName, string qualifiedName, bool isEmpty) { WriteStartTag(uri, localName, qualifiedName, isEmpty); }
		void IMimeMessage.FireEndElement(string uri, string localName, string qualifiedName, bool isEmpty) { WriteEndTag(uri, localName, qualifiedName, isEmpty); }
		void IMimeMessage.FireXmlDeclaration(string text) { WriteProcessingInstruction(text); }
		void IMimeMessage.FireComment(string text) { WriteComment(text); }
		void IMimeMessage.FireSpecialSection(string sectionId, string text) { WriteConditionalComment(sectionId, text); }
		void IMimeMessage.FireDocType(string text) { WriteDeclaration(text); }
		void IMimeMessage.FireError(int code, string description) { OnError(code, description); }
	}

	/// <summary>The events the Htmlmailer component raises for its engine.</summary>
	internal interface IHtmlmailerBase {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
	}
}
