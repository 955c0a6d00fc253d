using System;

namespace PaymentGateway
{
	/// <summary>
	/// Holds the billing contact for a payment. Every field is free text and no setter checks its
	/// format.
	/// </summary>
	internal sealed class BillingInfo : ICloneable
	{
		// private data
		private TextBuffer firstName = new TextBuffer();
		private TextBuffer lastName = new TextBuffer();
		private TextBuffer company = new TextBuffer();
		private TextBuffer street = new TextBuffer();
		private TextBuffer address2 = new TextBuffer();
		private TextBuffer city = new TextBuffer();
		private TextBuffer state = new TextBuffer();
		private TextBuffer postalCode = new TextBuffer();
		private TextBuffer country = new TextBuffer();
		private TextBuffer phone = new TextBuffer();
		private TextBuffer email = new TextBuffer();

		public BillingInfo()
		{
		}

		public string GetFirstName()
		{
			return firstName.K();
		}

		public string GetLastName()
		{
			return lastName.K();
		}

		public string GetCompany()
		{
			return company.K();
		}

		public string GetStreet()
		{
			return street.K();
		}

		public string GetAddress2()
		{
			return address2.K();
		}

		public string GetCity()
		{
			return city.K();
		}

		public string GetState()
		{
			return state.K();
		}

		public string GetPostalCode()
		{
			return postalCode.K();
		}

		public string GetCountry()
		{
			return country.K();
		}

		public string GetPhone()
		{
			return phone.K();
		}

		public string GetEmail()
		{
			return email.K();
		}

		/// <summary>
		/// Each setter returns the value that its buffer's P call gives back, unchanged.
		/// </summary>
		public int SetFirstName(string inFirstName)
		{
			return firstName.P(inFirstName);
		}

		public int SetLastName(string inLastName)
		{
			return lastName.P(inLastName);
		}

		public int SetCompany(string inCompany)
		{
			return company.P(inCompany);
		}

		public int SetStreet(string inStreet)
		{
			return street.P(inStreet);
		}

		public int SetAddress2(string inAddress2)
		{
			return address2.P(inAddress2);
		}

		public int SetCity(string inCity)
		{
			return city.P(inCity);
		}

		public int SetState(string inState)
		{
			return state.P(inState);
		}

		public int SetPostalCode(string inPostalCode)
		{
			return postalCode.P(inPostalCode);
		}

		public int SetCountry(string inCountry)
		{
			return country.P(inCountry);
		}

		public int SetPhone(string inPhone)
		{
			return phone.P(inPhone);
		}

		public int SetEmail(string inEmail)
		{
			return email.P(inEmail);
		}

		/// <summary>
		/// This is a shallow copy. Both objects keep the same field buffers, so a change through
		/// either object is visible in the other.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
