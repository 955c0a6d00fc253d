namespace FtpClient {
	// The XML parser's events, passed to SessionHandler's own handlers (an XML or processing-instruction
	// declaration is a PI, a DOCTYPE a meta section).
	sealed partial class SessionHandler {
		void IMimeMessage.FireCharacters(string text) { OnCharacters(text); }
		void IMimeMessage.FireStartPrefixMapping(string prefix, string uri) { OnStartPrefixMapping(prefix, uri); }
		void IMimeMessage.FireEndPrefixMapping(string prefix) { OnEndPrefixMapping(prefix); }
		void IMimeMessage.FireIgnorableWhitespace(string text) { OnIgnorableWhitespace(text); }
		void IMimeMessage.FireEvalEntity(string entity, string[] value) { OnEvalEntity(entity, value); }
		void IMimeMessage.FireStartElement(string uri, string localName, string qualifiedName, bool isEmpty) { OnStartElement(uri, localName, qualifiedName, isEmpty); }
		void IMimeMessage.FireEndElement(string uri, string localName, string qualifiedName, bool isEmpty) { OnEndElement(uri, localName, qualifiedName, isEmpty); }
		void IMimeMessage.FireXmlDeclaration(string text) { OnProcessingInstruction(text); }
		void IMimeMessage.FireComment(string text) { OnComment(text); }
		void IMimeMessage.FireSpecialSection(string sectionId, string text) { OnSpecialSection(sectionId, text); }
		void IMimeMessage.FireDocType(string text) { OnMeta(text); }
		void IMimeMessage.FireError(int code, string description) { OnError(code, description); }
	}
}
