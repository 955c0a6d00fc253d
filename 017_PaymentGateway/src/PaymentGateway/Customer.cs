/*
 * Holds a customer's name, postal address, contact details and id as thirteen TextBuffer fields
 * and converts them to and from an EPCustomer XML fragment. ToXml writes each field as a child
 * element through a buffer and ValueEncoder kept on the instance. ParseXml reads the same element
 * paths back into the field buffers through an XmlResponseReader and an IntParser, so the paths it
 * reads are the ones ToXml writes. Reset, which the constructor calls, passes an empty string to
 * every field setter but leaves the XML buffer and writer alone.
 */
using System;
namespace PaymentGateway
{
	internal sealed class Customer : StringHelper, ICloneable
	{
		public object Clone()
		{
			// The clone shares every TextBuffer with the original, xmlBuffer included, and the
			// same xmlWriter.
			return this.MemberwiseClone();
		}

		private TextBuffer fullName = new TextBuffer();

		private TextBuffer firstName = new TextBuffer();

		private TextBuffer lastName = new TextBuffer();

		private TextBuffer address = new TextBuffer();

		private TextBuffer address2 = new TextBuffer();

		private TextBuffer city = new TextBuffer();

		private TextBuffer state = new TextBuffer();

		private TextBuffer country = new TextBuffer();

		private TextBuffer zip = new TextBuffer();

		private TextBuffer email = new TextBuffer();

		private TextBuffer fax = new TextBuffer();

		private TextBuffer phone = new TextBuffer();

		private TextBuffer customerId = new TextBuffer();

		/// <summary>
		/// Reused by every ToXml call; ToXml calls its a before writing, and the returned string
		/// comes from its K.
		/// </summary>
		internal TextBuffer xmlBuffer = new TextBuffer();

		internal ValueEncoder xmlWriter = new ValueEncoder();

		public Customer()
			: base(new object())
		{
			this.Reset();
		}

		public int SetFullName(string value)
		{
			return this.fullName.P(value);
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

		public int SetFax(string value)
		{
			return this.fax.P(value);
		}

		public int SetPhone(string value)
		{
			return this.phone.P(value);
		}

		public int SetCustomerId(string value)
		{
			return this.customerId.P(value);
		}

		public string GetFullName()
		{
			return this.fullName.K();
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

		public string GetFax()
		{
			return this.fax.K();
		}

		public string GetPhone()
		{
			return this.phone.K();
		}

		public string GetCustomerId()
		{
			return this.customerId.K();
		}

		public int Reset()
		{
			int result = 0;
			this.SetFullName("");
			this.SetFirstName("");
			this.SetLastName("");
			this.SetAddress("");
			this.SetAddress2("");
			this.SetCity("");
			this.SetState("");
			this.SetZip("");
			this.SetCountry("");
			this.SetEmail("");
			this.SetFax("");
			this.SetPhone("");
			this.SetCustomerId("");
			return result;
		}

		public string ToXml()
		{
			// Calls a on the buffer and T(true) on the writer before any tag is written, since
			// both persist between ToXml calls and are shared with any MemberwiseClone copy.
			this.xmlBuffer.a();
			this.xmlWriter.T(true);
			this.xmlBuffer.h("<EPCustomer>");
			this.xmlWriter.E(this.xmlBuffer, "FullName", this.GetFullName());
			this.xmlWriter.E(this.xmlBuffer, "FirstName", this.GetFirstName());
			this.xmlWriter.E(this.xmlBuffer, "LastName", this.GetLastName());
			this.xmlWriter.E(this.xmlBuffer, "Address", this.GetAddress());
			this.xmlWriter.E(this.xmlBuffer, "Address2", this.GetAddress2());
			this.xmlWriter.E(this.xmlBuffer, "City", this.GetCity());
			this.xmlWriter.E(this.xmlBuffer, "State", this.GetState());
			this.xmlWriter.E(this.xmlBuffer, "Zip", this.GetZip());
			this.xmlWriter.E(this.xmlBuffer, "Country", this.GetCountry());
			this.xmlWriter.E(this.xmlBuffer, "Email", this.GetEmail());
			this.xmlWriter.E(this.xmlBuffer, "Fax", this.GetFax());
			this.xmlWriter.E(this.xmlBuffer, "Phone", this.GetPhone());
			// Written as Id to match the /EPCustomer/Id path that ParseXml reads into customerId.
			this.xmlWriter.E(this.xmlBuffer, "Id", this.GetCustomerId());
			this.xmlBuffer.h("</EPCustomer>");
			return this.xmlBuffer.K();
		}

		public int ParseXml(string value)
		{
			// A null input, or one for which the base N returns 0, leaves every field as it is and
			// returns 0.
			bool flag = !(value != null && base.N(value) != 0);
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				XmlResponseReader reader = new XmlResponseReader(this, new object());
				IntParser parser = new IntParser();
				try
				{
					// cc and h are called on the reader before any path lookup; each ParseWith
					// call then pairs one element path with the field buffer it is given.
					reader.cc(true);
					reader.h(value);
					parser.ParseWith(reader, "/EPCustomer/FullName", this.fullName);
					parser.ParseWith(reader, "/EPCustomer/FirstName", this.firstName);
					parser.ParseWith(reader, "/EPCustomer/LastName", this.lastName);
					parser.ParseWith(reader, "/EPCustomer/Address", this.address);
					parser.ParseWith(reader, "/EPCustomer/Address2", this.address2);
					parser.ParseWith(reader, "/EPCustomer/City", this.city);
					parser.ParseWith(reader, "/EPCustomer/State", this.state);
					parser.ParseWith(reader, "/EPCustomer/Zip", this.zip);
					parser.ParseWith(reader, "/EPCustomer/Country", this.country);
					parser.ParseWith(reader, "/EPCustomer/Email", this.email);
					parser.ParseWith(reader, "/EPCustomer/Fax", this.fax);
					parser.ParseWith(reader, "/EPCustomer/Phone", this.phone);
					parser.ParseWith(reader, "/EPCustomer/Id", this.customerId);
				}
				catch (GatewayException)
				{
					// Any GatewayException from the reader or parser becomes error 592 with this
					// message; other exception types pass through unchanged.
					throw new GatewayException(592, "Error parsing customer aggregate. Aggregate is empty or missing elements.");
				}
				result = 0;
			}
			return result;
		}
	}
}
