using System;

namespace norviNor {

    #pragma warning disable 1591

    internal sealed class TransferRequest : System.ICloneable {

		/// <summary>
		/// Each field starts with its own instance, so the getters and setters also work on an
		/// object made by the parameterless constructor.
		/// </summary>
		private ProtectedString first = new ProtectedString();
		private ProtectedString second = new ProtectedString();
		private ProtectedString third = new ProtectedString();
		private ProtectedString fourth = new ProtectedString();

		public TransferRequest() {
		}

		public TransferRequest(string firstValue, string secondValue, string thirdValue, string fourthValue) {
			first.Set(firstValue); second.Set(secondValue); third.Set(thirdValue); fourth.Set(fourthValue);
		}

		public string GetFirst() { return first.Get(); }

		public void SetFirst(string value) { first.Set(value); }

		public string GetSecond() { return second.Get(); }

		public void SetSecond(string value) { second.Set(value); }

		public string GetThird() { return third.Get(); }

		public void SetThird(string value) { third.Set(value); }

		public string GetFourth() { return fourth.Get(); }

		public void SetFourth(string value) { fourth.Set(value); }

		/// <summary>
		/// MemberwiseClone copies the four field values as they stand; it runs no constructor and
		/// creates no new ProtectedString instances.
		/// </summary>
		public object Clone() { return MemberwiseClone(); }
	}
}
