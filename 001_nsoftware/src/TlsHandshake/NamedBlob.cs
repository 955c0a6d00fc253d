/*
 * Holds a name, a byte array and a flag, set by the constructor or the setters; SetData passes its
 * value through StringUtil._cQH, while the constructor stores the array as given.
 */
using Common;

namespace TlsHandshake {

	internal class NamedBlob: CancellableBase {

		private bool _flagged = false;
		private string _name = "";
		private byte[] _data = new byte[0];

		public NamedBlob() {
		}

		public NamedBlob(string data, byte[] representation, bool valueChanged) {
			_name = data;
			_data = representation;
			_flagged = valueChanged;
		}

		public string GetName12() {
			return _name;
		}

		public byte[] GetData() {
			return _data;
		}

		public bool IsFlagged() {
			return _flagged;
		}

		public void SetData(byte[] value) {
			_data = StringUtil._cQH(value);
		}

		public void SetFlagged(bool value) {
			_flagged = value;
		}

		public void SetName(string value) {
			_name = value;
		}

		/// <summary>
		/// The copy is shallow, so the clone shares the same data array.
		/// </summary>
		public override object Clone() {
			return this.MemberwiseClone();
		}

	}
}
