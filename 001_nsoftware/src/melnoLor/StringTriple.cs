/*
 * Holds three strings that can be read and replaced one at a time, and can make a shallow copy of
 * itself.
 */
using System;

namespace melnoLor
{
	internal class StringTriple: RoY
	{
		protected internal string first;
		protected internal string second;
		protected internal string third;

		/// <summary>
		/// Starts all three fields as empty strings instead of null.
		/// </summary>
		public StringTriple() : this("", "", "") {}
		
		public StringTriple(string firstValue, string secondValue, string thirdValue) {
			first = firstValue;
			second = secondValue;
			third = thirdValue;
		}
		
		public string GetFirst() {
			return first;
		}
		
		public string GetSecond() {
			return second;
		}
		
		public string GetThird() {
			return third;
		}
		
		public void SetFirst(string value) {
			first = value;
		}

		public void SetSecond(string value) {
			second = value;
		}

		public void SetThird(string value) {
			third = value;
		}
		
        /// <summary>
        /// MemberwiseClone copies the three string references, and strings are immutable, so a Set
        /// call on either copy leaves the other unchanged.
        /// </summary>
        public override Object Clone()
        {
            return this.MemberwiseClone();
        }

	}
}
