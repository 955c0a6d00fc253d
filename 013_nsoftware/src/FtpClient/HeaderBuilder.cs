using System;
using System.Security.Cryptography;
using System.Text;

namespace FtpClient {
	/// <summary>Collects a message's header lines.</summary>
	internal sealed partial class HeaderBuilder {
		private readonly StringBuilder text = new StringBuilder();

		public HeaderBuilder() {
		}

		public HeaderBuilder(string start) {
			text.Append(start);
		}

		public HeaderBuilder vI(string line) {
			text.Append(line);
			return this;
		}

		public HeaderBuilder vI(char c) {
			text.Append(c);
			return this;
		}

		public HeaderBuilder vI(long value) {
			text.Append(value);
			return this;
		}

		/// <summary>Cuts the text to the given length.</summary>
		public void S(int length) {
			text.Length = length;
		}

		public string o() {
			return text.ToString();
		}
	}

	/// <summary>Puts a message body into the form SMTP sends: every line ending in CRLF.</summary>
	internal static class BodyFormatter {
		public static BodyEncoder i(BodyEncoder body) {
			string text = body.GetRawText().Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n");
			return new BodyEncoder().Append(text);
		}
	}

	/// <summary>Message-Id values: a unique part and the sender's domain.</summary>
	internal static class MessageIdHelper {
		/// <summary>A unique value: the hash (6 MD5, 7 SHA-1, 15 SHA-256) of the time, a random number and the engine, in hex.</summary>
		public static string i(object owner, int algorithm) {
			byte[] seed = Encoding.ASCII.GetBytes(DateTime.UtcNow.Ticks + "." + Guid.NewGuid() + "." + owner.GetHashCode());
			using (HashAlgorithm hash = algorithm == 6 ? (HashAlgorithm) MD5.Create() : algorithm == 15 ? (HashAlgorithm) SHA256.Create() : SHA1.Create())
				return ByteArrayHelper.ToText(AuthSession.Encode(8, hash.ComputeHash(seed)));
		}

		/// <summary>The id with "@" and the sender's domain (this host's name without one), unless it has an "@".</summary>
		public static string F(string id, string sender) {
			if (id.IndexOf('@') >= 0) return id;
			int at = sender.LastIndexOf('@');
			string domain = at < 0 ? ThreadWaiter2.e() : sender.Substring(at + 1).TrimEnd('>', ' ');
			return id + "@" + domain;
		}
	}
}
