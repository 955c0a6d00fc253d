/*
 * Pairs a byte array with a LogMessage. The base text serves as the label and the base tag as the
 * content.
 */
using Common;

namespace TlsHandshake {
	internal class BinaryValue : LogMessage {
		protected internal byte[] bytes;
		public BinaryValue() : this("", "", "") {
		}

		public BinaryValue(string label) : this(label, "", "") {
		}

		public BinaryValue(string label, string content, string extra) : base(label, content, extra) {
		}

		/// <summary>
		/// The label is passed to the base twice, so it fills both the label and the content until
		/// SetContent changes it.
		/// </summary>
		public BinaryValue(byte[] data, string label, string extra) : base(label, label, extra) {
			bytes = data;
		}

		public string GetLabel() {
			return GetText();
		}
		public void SetLabel(string label) {
			SetText(label);
		}

		public string GetContent() {
			return GetTag();
		}
		public void SetContent(string content) {
			SetTag(content);
		}

		public byte[] GetBytes() {
			return bytes;
		}
		public void SetBytes(byte[] data) {
			// Input accepted by StringUtil._2AB first goes through StringUtil._mrE with 8, and
			// StringUtil._cQH then produces the stored array.
			if (StringUtil._2AB(data)) {
				data = StringUtil._mrE(8, data);
			}
			bytes = StringUtil._cQH(data);
		}

		public void SetBytesRange(byte[] data, int offset, int length) {
			bytes = StringUtil._z0j(data, offset, length);
		}

		/// <summary>
		/// MemberwiseClone copies only the array reference, so a clone shares its bytes array with
		/// the original until either object replaces it.
		/// </summary>
		public override object Clone() {
			return base.MemberwiseClone();
		}
	}
}
