using System.Text;

namespace FtpClient {
	/// <summary>The engines' text builder: sG appends, S is the length, q the text.</summary>
	internal sealed class CipherSuiteWriter {
		private StringBuilder text = new StringBuilder();

		public CipherSuiteWriter sG(string value) {
			text.Append(value);
			return this;
		}

		public int S() {
			return text.Length;
		}

		public string q() {
			return text.ToString();
		}
	}
}
