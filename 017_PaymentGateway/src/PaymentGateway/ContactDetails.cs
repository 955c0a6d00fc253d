using System;
namespace PaymentGateway
{
	/// <summary>
	/// Contact and address details. The fields are protected internal so that other types in the
	/// assembly can read the buffers directly.
	/// </summary>
	internal sealed class ContactDetails : ICloneable
	{
		protected internal bool isComplete;

		public object Clone()
		{
			ContactDetails copy = (ContactDetails)this.MemberwiseClone();
			copy.firstName = CopyBuffer(this.firstName);
			copy.lastName = CopyBuffer(this.lastName);
			copy.companyName = CopyBuffer(this.companyName);
			copy.street = CopyBuffer(this.street);
			copy.street2 = CopyBuffer(this.street2);
			copy.cityName = CopyBuffer(this.cityName);
			copy.stateCode = CopyBuffer(this.stateCode);
			copy.postalCode = CopyBuffer(this.postalCode);
			copy.countryCode = CopyBuffer(this.countryCode);
			copy.phoneNumber = CopyBuffer(this.phoneNumber);
			copy.faxNumber = CopyBuffer(this.faxNumber);
			copy.emailAddress = CopyBuffer(this.emailAddress);
			return copy;
		}

		private static TextBuffer CopyBuffer(TextBuffer source)
		{
			TextBuffer copy = new TextBuffer();
			copy.P(source.K());
			return copy;
		}

		protected internal TextBuffer firstName = new TextBuffer();

		protected internal TextBuffer lastName = new TextBuffer();

		protected internal TextBuffer companyName = new TextBuffer();

		protected internal TextBuffer street = new TextBuffer();

		protected internal TextBuffer street2 = new TextBuffer();

		protected internal TextBuffer cityName = new TextBuffer();

		protected internal TextBuffer stateCode = new TextBuffer();

		protected internal TextBuffer postalCode = new TextBuffer();

		protected internal TextBuffer countryCode = new TextBuffer();

		protected internal TextBuffer phoneNumber = new TextBuffer();

		protected internal TextBuffer faxNumber = new TextBuffer();

		protected internal TextBuffer emailAddress = new TextBuffer();

		public ContactDetails()
		{
			this.Reset();
		}

		/// <summary>
		/// The flag is only stored here. Nothing in this class sets or reads it apart from its
		/// getter and Reset.
		/// </summary>
		public int SetIsComplete(bool value)
		{
			isComplete = value;
			return 0;
		}

		/// <summary>
		/// Every setter here returns 0 whatever the buffer call returns, unlike the records that
		/// pass that result back to the caller.
		/// </summary>
		public int SetFirstName(string value)
		{
			this.firstName.P(value);
			return 0;
		}

		public int SetLastName(string value)
		{
			this.lastName.P(value);
			return 0;
		}

		public int SetCompanyName(string value)
		{
			this.companyName.P(value);
			return 0;
		}

		public int SetStreet(string value)
		{
			this.street.P(value);
			return 0;
		}

		public int SetStreet2(string value)
		{
			this.street2.P(value);
			return 0;
		}

		public int SetCityName(string value)
		{
			this.cityName.P(value);
			return 0;
		}

		public int SetStateCode(string value)
		{
			this.stateCode.P(value);
			return 0;
		}

		public int SetPostalCode(string value)
		{
			this.postalCode.P(value);
			return 0;
		}

		public int SetCountryCode(string value)
		{
			this.countryCode.P(value);
			return 0;
		}

		public int SetPhoneNumber(string value)
		{
			this.phoneNumber.P(value);
			return 0;
		}

		public int SetFaxNumber(string value)
		{
			this.faxNumber.P(value);
			return 0;
		}

		public int SetEmailAddress(string value)
		{
			this.emailAddress.P(value);
			return 0;
		}

		public bool GetIsComplete()
		{
			return isComplete;
		}

		public string GetFirstName()
		{
			return this.firstName.K();
		}

		public string GetLastName()
		{
			return this.lastName.K();
		}

		public string GetCompanyName()
		{
			return this.companyName.K();
		}

		public string GetStreet()
		{
			return this.street.K();
		}

		public string GetStreet2()
		{
			return this.street2.K();
		}

		public string GetCityName()
		{
			return this.cityName.K();
		}

		public string GetStateCode()
		{
			return this.stateCode.K();
		}

		public string GetPostalCode()
		{
			return this.postalCode.K();
		}

		public string GetCountryCode()
		{
			return this.countryCode.K();
		}

		public string GetPhoneNumber()
		{
			return this.phoneNumber.K();
		}

		public string GetFaxNumber()
		{
			return this.faxNumber.K();
		}

		public string GetEmailAddress()
		{
			return this.emailAddress.K();
		}

		/// <summary>
		/// Clears all twelve text buffers and the completion flag.
		/// </summary>
		protected internal int Reset()
		{
			isComplete = false;
			this.firstName.a();
			this.lastName.a();
			this.companyName.a();
			this.street.a();
			this.street2.a();
			this.cityName.a();
			this.stateCode.a();
			this.postalCode.a();
			this.countryCode.a();
			this.phoneNumber.a();
			this.faxNumber.a();
			this.emailAddress.a();
			return 0;
		}

		/// <summary>
		/// Passes the fields one by one to a new encoder. Second street line is not passed, and the
		/// result is always 0.
		/// </summary>
		protected internal int RegisterFields()
		{
			int result = 0;
			ValueEncoder encoder = new ValueEncoder();
			encoder.u(this.firstName);
			encoder.u(this.lastName);
			encoder.u(this.companyName);
			encoder.u(this.street);
			encoder.u(this.cityName);
			encoder.u(this.stateCode);
			encoder.u(this.postalCode);
			encoder.u(this.countryCode);
			encoder.u(this.phoneNumber);
			encoder.u(this.faxNumber);
			encoder.u(this.emailAddress);
			return result;
		}
	}
}
