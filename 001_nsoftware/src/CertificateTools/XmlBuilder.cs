namespace CertificateTools {
	// Absent request-body builder of the S3 engine, written from its callers: the XML text of a request
	// (ComposeRequest…) assembled with the text-buffer calls.
	internal class XmlBuilder : TextBuffer {
	}
}
