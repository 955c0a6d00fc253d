namespace FtpClient {
	/// <summary>The events the Rest component raises for its engine: the HTTP ones, the log and the parse events.</summary>
	internal interface IRestComponent : IHttpComponent {
		void FireError(int errorCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireCharacters(string text);
		void FireComment(string text);
		void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
		void FireEndPrefixMapping(string prefix);
		void FireEvalEntity(string entity, string[] value);
		void FireIgnorableWhitespace(string text);
		void FireMeta(string text);
		void FirePI(string text);
		void FireSpecialSection(string sectionId, string text);
		void FireStartElement(string nameSpace, string element, string QName, bool isEmpty);
		void FireStartPrefixMapping(string prefix, string URI);
	}
}
