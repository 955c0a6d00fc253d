/*
 * Pair of strings with no setters, so only the constructor and FromObject assign the fields.
 */
using System;

namespace CertificateTools {
	internal class StringPair {
		public StringPair() :  this("", "") {
		}
		public StringPair(string a, string b)  {
			first = a;
			second = b;
		}
		
		public string GetFirst() {
			return first;
		}
		public string GetSecond() {
			return second;
		}
		
		public object Clone() {
			return MemberwiseClone();
		}
		/// <summary>
		/// Returns null for null and an empty pair for input that is not a StringPair.
		/// </summary>
		public static StringPair FromObject(object obj) {
			if (obj == null) return null;

			StringPair result = new StringPair();
			
			if (obj is StringPair) {
				StringPair source = (StringPair) obj;
				result.first = source.first;
				result.second = source.second;
			}
			return result;
		}
		/// <summary>
		/// Null on either side is treated as a pair of empty strings; both parts must match exactly
		/// for true.
		/// </summary>
		public static bool AreEqual(object obj1, object obj2) {
			StringPair a = obj1 == null ? new StringPair() : (StringPair) obj1;
			StringPair b = obj2 == null ? new StringPair() : (StringPair) obj2;

			return a.first.Equals(b.first)
				&& a.second.Equals(b.second)
				;
		}

		private string first;
		private string second;
	}
}
