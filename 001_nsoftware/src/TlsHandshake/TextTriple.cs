/*
 * Holds three strings set at construction and read back through getters; nothing here changes them
 * afterward.
 */
using System;

namespace TlsHandshake
{
	internal class TextTriple : CancellableBase
	{
		private string _third;
		private string _first;
		private string _second;

		/// <summary>
		/// Sets each field to an empty string rather than null.
		/// </summary>
		public TextTriple() {
			_first = "";
			_second = "";
			_third = "";
		}

		public TextTriple(string first, string second, string third) {
			_first = first;
			_second = second;
			_third = third;
		}

		public string GetFirst() {
			return _first;
		}

		public string GetSecond() {
			return _second;
		}

		public string GetThird() {
			return _third;
		}

		/// <summary>
		/// Makes a shallow memberwise copy, so both objects refer to the same strings.
		/// </summary>
		public override Object Clone() {
			return (TextTriple)MemberwiseClone();
		}
	}
}
