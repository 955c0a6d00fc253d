/*
 * Plain holder for one value to serialize: its slash path, its text and its kind code, which
 * JsonBuilder.Write uses to choose quoting.
 */
using euQ = AeadCipher.CloneableBase;
using System.IO;

namespace ipw240P {
	internal sealed class JsonField : euQ {
		public string Path;
		public string Value;
		public int Kind;

		public JsonField(string path, string value, int kind) {
			Path = path;
			Value = value;
			Kind = kind;
		}
	}
}
