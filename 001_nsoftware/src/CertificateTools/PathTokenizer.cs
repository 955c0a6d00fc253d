using System;
using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A simple abstract that stores and iterates through a series of JSON path elements.
	/// </summary>
	internal class PathTokenizer {
		/// <summary>
		/// clear the path.
		/// </summary>
		public void Reset() {
			if (_parts != null)
				_parts.Clear();
			_position = 0;
		}

		/// <summary>
		/// set the path.
		/// </summary>
		/// <param name="path">new path period delimeter and brackets</param>
		public void SetPath(string path) {
			_parts = Split(path);
			_position = 0;
		}

		/// <summary>
		/// get the next element, or a null if we're at the end.
		/// </summary>
		public string Next() {
			// Returns null both at the end and before any path was set.
			if (_parts == null || !HasNext())
				return null;
			return _parts[_position++];
		}

		/// <summary>
		/// determine if there are more elements.
		/// </summary>
		public bool HasNext() {
			return _parts != null && _position < _parts.Count;
		}

		/// <summary>
		/// determine if this set is JSON path.
		/// </summary>
		public static bool IsPathLike(string path) {
			// A leading '$' counts as a JSON path and a leading '/' does not. Otherwise a path
			// needs "['...']" or a dot that is not first and not followed by '.' or '/'. Example:
			// "a.b" is true, ".a" and "a./b" are false.
			if (StringUtil.IsNullOrEmpty(path))
				return false;
			if (path[0] == '$')
				return true;
			if (path[0] == '/')
				return false;
			// bracket notation
			if ((path.IndexOf("['", StringComparison.Ordinal)>=0) && (path.IndexOf("']", StringComparison.Ordinal)>0))
				return true;
			// dot notation (, and can be inside quotes)
			int d = path.IndexOf('.');
			if (d>0 && path.Length>(d+1) && path[d+1] != '.' && path[d+1] != '/') {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Splits on dots and brackets. A quoted bracket loses its brackets and quotes, and any
		/// other bracket is kept whole. Example: "a.b['c.d'][0]" gives "a", "b", "c.d", "[0]".
		/// "a..b" gives "a", "..", "b".
		/// </summary>
		private static List<string> Split(string path) {
			List<string> parts = new List<string>();

			int last = 0;
			int len = path.Length;
			
			char cc, pc = '0';
	
			if (len <= 0)
				return parts;
	
			for (int i = 0; i < len; i++) {
				cc = path[i];
				switch (cc) {
				case '.':
					if (pc == '.') {
						// add third dot
						parts.Add("..");
					} else if (i - last > 0) {
						parts.Add(StringUtil.Substring(path, last, i));
					}
					last = i + 1;
					break;
				case '[':
					if (i - last > 0) {
						parts.Add(StringUtil.Substring(path, last, i));
					}
					last = i;
					break;
				case ']':
					if (pc == '\'') {
						parts.Add(StringUtil.Substring(path, last + 2, i - 1));
					} else {
						// don't strip
						parts.Add(StringUtil.Substring(path, last, i + 1));
					}
					last = i + 1;
					break;
				// Jumps to the closing quote so dots inside quotes do not split. When no closing
				// quote exists, nothing is skipped.
				case '\'':
					// find the closing ', skipping over '.' between
					for (int j = i + 1; j < len; j++) {
						if (path[j] == '\'') {
							i = j;
							break;
						}
					}
					break;
				}
				pc = cc;
			}
	
			if (last < len) {
				parts.Add(StringUtil.SubstringFrom(path, last));
			}
	
			return parts;
		}

		private List<string> _parts;
		private int _position;

	}
}
