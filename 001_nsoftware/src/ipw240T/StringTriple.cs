/*
 * Holds three replaceable strings, each read and written through its own getter and setter, and
 * can copy itself with Clone.
 */
namespace ipw240T
{
	internal class StringTriple : XUP
	{
		protected internal string first;
		protected internal string second;
		protected internal string third;

		/// <summary>
		/// Starts every field as an empty string rather than null, so the getters on a fresh
		/// instance return "".
		/// </summary>
		public StringTriple ()
			: this ("", "", "")
		{
		}

		public StringTriple (string firstValue, string secondValue, string thirdValue)
		{
			first = firstValue;
			second = secondValue;
			third = thirdValue;
		}

		public string GetFirst ()
		{
			return first;
		}

		public string GetSecond ()
		{
			return second;
		}

		public string GetThird ()
		{
			return third;
		}

		public void SetFirst (string value)
		{
			first = value;
		}

		public void SetSecond (string value)
		{
			second = value;
		}

		public void SetThird (string value)
		{
			third = value;
		}

		/// <summary>
		/// A shallow copy is enough here: strings are immutable, so a setter called on either copy
		/// later leaves the other unchanged.
		/// </summary>
		public override object Clone ()
		{
			return this.MemberwiseClone ();
		}
	}
}
