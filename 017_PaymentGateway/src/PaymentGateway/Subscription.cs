/*
 * Holds a name with postal and contact details as ten TextBuffer fields: first and last name, two
 * address lines, city, state, zip, country, email and phone. Each setter passes its value to the
 * field's P and returns that result, and each getter returns the field's K. Reset, which the
 * constructor calls, passes an empty string to every setter and always returns 0. Unlike Customer,
 * it has no full name, fax, id or XML conversion.
 */
using System;
namespace PaymentGateway
{
	/// <summary>
	/// Shipping address: name, street, city, state, zip, country, email and phone. Every value is kept
	/// as plain text with no format checks.
	/// </summary>
	internal sealed class Subscription : StringHelper, ICloneable
	{
		public object Clone()
		{
			// MemberwiseClone copies references, so the clone shares all ten TextBuffer objects
			// with the original.
			return this.MemberwiseClone();
		}

		private TextBuffer firstName = new TextBuffer();

		private TextBuffer lastName = new TextBuffer();

		private TextBuffer address = new TextBuffer();

		private TextBuffer address2 = new TextBuffer();

		private TextBuffer city = new TextBuffer();

		private TextBuffer state = new TextBuffer();

		private TextBuffer zip = new TextBuffer();

		private TextBuffer country = new TextBuffer();

		private TextBuffer email = new TextBuffer();

		private TextBuffer phone = new TextBuffer();

		public Subscription()
			: base(new object())
		{
			// Field initializers run before the StringHelper base constructor, so every buffer
			// already exists when Reset is called here.
			this.Reset();
		}

		public int SetFirstName(string value)
		{
			return this.firstName.P(value);
		}

		public int SetLastName(string value)
		{
			return this.lastName.P(value);
		}

		public int SetAddress(string value)
		{
			return this.address.P(value);
		}

		public int SetAddress2(string value)
		{
			return this.address2.P(value);
		}

		public int SetCity(string value)
		{
			return this.city.P(value);
		}

		public int SetState(string value)
		{
			return this.state.P(value);
		}

		public int SetZip(string value)
		{
			return this.zip.P(value);
		}

		public int SetCountry(string value)
		{
			return this.country.P(value);
		}

		public int SetEmail(string value)
		{
			return this.email.P(value);
		}

		public int SetPhone(string value)
		{
			return this.phone.P(value);
		}

		public string GetFirstName()
		{
			return this.firstName.K();
		}

		public string GetLastName()
		{
			return this.lastName.K();
		}

		public string GetAddress()
		{
			return this.address.K();
		}

		public string GetAddress2()
		{
			return this.address2.K();
		}

		public string GetCity()
		{
			return this.city.K();
		}

		public string GetState()
		{
			return this.state.K();
		}

		public string GetZip()
		{
			return this.zip.K();
		}

		public string GetCountry()
		{
			return this.country.K();
		}

		public string GetEmail()
		{
			return this.email.K();
		}

		public string GetPhone()
		{
			return this.phone.K();
		}

		public int Reset()
		{
			// result is never changed, so the return is 0, and the value each setter returns from
			// P is discarded.
			int result = 0;
			this.SetFirstName("");
			this.SetLastName("");
			this.SetAddress("");
			this.SetAddress2("");
			this.SetCity("");
			this.SetState("");
			this.SetZip("");
			this.SetCountry("");
			this.SetEmail("");
			this.SetPhone("");
			return result;
		}
	}
}
