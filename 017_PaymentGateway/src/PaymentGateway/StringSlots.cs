using System;

namespace PaymentGateway
{
	internal sealed class StringSlots : ICloneable
	{
		#region ICloneable members

		public object Clone()
		{
			// Shallow copy: the clone shares the same four TextBuffer instances as the original,
			// so setting or clearing a slot on either object changes both.
			return MemberwiseClone();
		}

		#endregion


		/// <summary>
		/// Each slot still receives an empty string through its setter.
		/// </summary>
		public StringSlots() : this("", "", "", "")
		{
		}

		private TextBuffer name = new TextBuffer();
		private TextBuffer routingNumber = new TextBuffer();
		private TextBuffer companyId = new TextBuffer();
		private TextBuffer reference = new TextBuffer();

		/// <summary>
		/// The third argument goes to reference and the fourth to companyId.
		/// </summary>
		public StringSlots(string nameValue, string routingNumberValue, string referenceValue, string companyIdValue)
		{
			// Setters run in the order name, routing number, reference, company id; if one throws,
			// the later ones are skipped and the exception stops here.
			try
			{
				SetName(nameValue);
				SetRoutingNumber(routingNumberValue);
				SetReference(referenceValue);
				SetCompanyId(companyIdValue);
			}
			catch (System.Exception)
			{
			}
		}

		public int SetName(string value)
		{
			return name.P(value);
		}

		public int SetRoutingNumber(string value)
		{
			return routingNumber.P(value);
		}

		public int SetReference(string value)
		{
			return reference.P(value);
		}

		public int SetCompanyId(string value)
		{
			return companyId.P(value);
		}

		public string GetName()
		{
			return name.K();
		}

		public string GetRoutingNumber()
		{
			return routingNumber.K();
		}

		public string GetReference()
		{
			return reference.K();
		}

		public string GetCompanyId()
		{
			return companyId.K();
		}

		public int ClearAll()
		{
			name.a();
			routingNumber.a();
			companyId.a();
			reference.a();
			// The result is 0 whatever the buffers did.
			return 0;
		}
	}
}
