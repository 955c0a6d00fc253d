using System;

namespace PaymentGateway
{
	internal sealed class StringSlots : ICloneable
	{
		#region ICloneable members

		public object Clone()
		{
			// MemberwiseClone copies only the field references, so a clone shares the same four
			// TextBuffer instances, and a Set or ClearAll on either object is seen by both.
			return MemberwiseClone();
		}

		#endregion


		public StringSlots() : this("", "", "", "")
		{
		}

		private TextBuffer first = new TextBuffer();
		private TextBuffer second = new TextBuffer();
		private TextBuffer fourth = new TextBuffer();
		private TextBuffer third = new TextBuffer();

		public StringSlots(string firstValue, string secondValue, string thirdValue, string fourthValue)
		{
			// Slots are set in order, so if one setter throws, the later slots keep their fresh
			// buffers and the exception is dropped.
			try
			{
				SetFirst(firstValue);
				SetSecond(secondValue);
				SetThird(thirdValue);
				SetFourth(fourthValue);
			}
			catch (System.Exception)
			{
			}
		}

		public int SetFirst(string value)
		{
			return first.P(value);
		}

		public int SetSecond(string value)
		{
			return second.P(value);
		}

		public int SetThird(string value)
		{
			return third.P(value);
		}

		public int SetFourth(string value)
		{
			return fourth.P(value);
		}

		public string GetFirst()
		{
			return first.K();
		}

		public string GetSecond()
		{
			return second.K();
		}

		public string GetThird()
		{
			return third.K();
		}

		public string GetFourth()
		{
			return fourth.K();
		}

		public int ClearAll()
		{
			first.a();
			second.a();
			fourth.a();
			third.a();
			// Always returns zero, whatever the buffers did.
			return 0;
		}
	}
}
