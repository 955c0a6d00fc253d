/*
 * Holds a received receipt: its raw headers and body, plus values pulled from it. These values are
 * the disposition-notification text, the first text part, the Received-Content-MIC and
 * Original-Message-ID fields, and whether it is multipart/signed along with its protocol
 * parameter. The decoding constructor first looks for a Content-Encoding header; it swaps in the
 * decoded body and rebuilds the headers with the new Content-Length only when OOs.e reports
 * success. It then parses headers and body as MIME, reparses from part 0 when the message is
 * signed, and scans the parts for the values above. The five-argument constructor stores the
 * values it is given without parsing.
 */
using System;
using System.Text;

namespace braranex {
internal sealed class OWA: Lz {
	public OWA() : base() {
	}
	public OWA(string headers, byte[] body) : this(headers, body, true) {
	}
	/// <summary>
	/// When decode is false, only the Content-Encoding step is skipped; MIME parsing and field
	/// extraction below still run. skip is reused as a scratch flag for each condition.
	/// </summary>
	internal OWA(string headers, byte[] body, bool decode): base() {
		bool skip;
		if (decode && !Mq.ED(headers)) {
			fL headerList = new fL();
			Aq.j(headerList, headers);
			ss header = Aq.n(headerList, "Content-Encoding");
			skip = header != null;
			if (skip) {
				xN decoded = new xN();
				// skip now carries the result of OOs.e; when it is false, the original body and
				// headers are kept unchanged.
				skip = OOs.e(body, header.d(), decoded);
				if (skip) {
					body = decoded.L();
					headerList.w(header);
					header = Aq.n(headerList, "Content-Length");
					skip = header != null;
					if (skip) {
						header.w(body.Length + "");
					}
					headers = Aq.M(headerList);
				}
			}
		}
		rawHeaders = headers;
		this.rawBody = body;
		AO mime = new AO(null, new object());
		mime.JF(rawHeaders);
		mime.Jo(this.rawBody);
		mime.I();
		rawHeaders = mime.oE();
		// The test runs on the headers read back from the parser, lowercased, so any casing of
		// multipart/signed matches.
		isSigned = !(rawHeaders.ToLower().IndexOf("multipart/signed") == -1);
		skip = isSigned;
		if (skip) {
			signatureProtocol = "";
			fL headerList = new fL();
			Aq.j(headerList, rawHeaders);
			string contentType = ig.j(headerList, "Content-Type");
			// IndexOf returns -1 when there is no ';', so the offset becomes 0; for
			// "multipart/signed; protocol=x" the offset is 17.
			contentType = Mq.WJ(contentType, contentType.IndexOf(";") + 1);
			fL parameters = sA.a(contentType);
			int paramIndex = 0;
			// Every parameter is checked, so if protocol appears twice the last one wins.
			while (paramIndex < parameters.e()) {
				sA parameter = (sA)parameters.g(paramIndex);
				skip = parameter.I("protocol");
				if (skip) {
					signatureProtocol = parameter.e();
				}
				paramIndex++;
			}
			// Part 0 is loaded back into the same parser and parsed again, so the part loops below
			// run on what index 0 held instead of the outer signed wrapper.
			sk firstPart = mime.JE(0);
			mime.JF(firstPart.t());
			mime.Jo(firstPart.v());
			mime.I();
		}
		int partIndex = 0;
		while (partIndex < mime.oX().e()) {
			// The first part whose type starts with text/ wins; if none matches, messageText stays
			// empty.
			skip = mime.JE(partIndex).I().ToLower().StartsWith("text/");
			if (skip) {
				this.messageText = Mq.EY(mime.JE(partIndex).v());
				break;
			}
			partIndex++;
		}
		int index = 0;
		while (index < mime.oX().e()) {
			// Only an exact, case-insensitive type match counts; without one,
			// dispositionNotification stays empty and the field lookups below run on an empty
			// string.
			skip = mime.JE(index).I().ToLower().Equals("message/disposition-notification");
			if (skip) {
				dispositionNotification = Mq.EY(mime.JE(index).v());
				break;
			}
			index++;
		}
		fL mdnFields = new fL();
		Aq.j(mdnFields, dispositionNotification);
		receivedMic = ig.j(mdnFields, "Received-Content-MIC");
		string messageId = ig.j(mdnFields, "Original-Message-ID");
		int start = 0, end = messageId.Length;
		// A leading '<' moves start past it; for example, "<id>" gives start 1.
		skip = messageId.StartsWith("<");
		if (skip) {
			start++;
		}
		skip = messageId.StartsWith("<");
		if (skip) {
			end--;
		}
		originalMessageId = Mq.p(messageId, start, end);
	}
	/// <summary>
	/// Stores the given values as they are; originalMessageId, isSigned and signatureProtocol keep
	/// their defaults.
	/// </summary>
	public OWA(string headers, byte[] body, string disposition, string text, string mic): base() {
		rawHeaders = headers;
		this.rawBody = body;
		dispositionNotification = disposition;
		this.messageText = text;
		receivedMic = mic;
	}
   ///Raw MIME HTTP headers
	public string X() {
		return rawHeaders;
	}
   public void t(string value) {
	   rawHeaders = value;
	}
	public byte[] h() {
		return this.rawBody;
	}
   public void Y(byte[] value) {
	   this.rawBody = value;
	}
	///Field containing the receipt status.
	public string M() {
		return dispositionNotification;
	}
	///Field containing the originator's message text.
	public string a() {
		return this.messageText;
	}
	///Field containing the original message ID.
	public string t() {
		return originalMessageId;
	}
	///Field containing the MIC.
	public string P() {
		return receivedMic;
	}
   public bool w() {
	   return isSigned;
	}
   public string v() {
	   return signatureProtocol;
	}
   public void S(byte[] data, int offset, int length) {
	   this.rawBody = Mq.n(data, offset, length);
	}
   private string dispositionNotification = "";
   private string messageText = "";
   private string receivedMic = "";
   private string originalMessageId = "";
   private string rawHeaders = "";
   private byte[] rawBody = LC.uj;
   private bool isSigned = false;
   private string signatureProtocol = "";
   public void g(string value) {
      tag = value;
   }
   public string c() {
      return tag;
   }
   private string tag = "";
}
}
