using System;
namespace PaymentGateway
{
	/// <summary>
	/// Subscription terms. Dates, cycle and currency are kept as plain text with no format checks.
	/// </summary>
	internal sealed class Subscription : StringHelper, ICloneable
	{
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		private TextBuffer planCode = new TextBuffer();

		private TextBuffer billingCycle = new TextBuffer();

		private TextBuffer startDate = new TextBuffer();

		private TextBuffer endDate = new TextBuffer();

		private TextBuffer renewalMode = new TextBuffer();

		private TextBuffer seatLabel = new TextBuffer();

		private TextBuffer trialCode = new TextBuffer();

		private TextBuffer discountCode = new TextBuffer();

		private TextBuffer currency = new TextBuffer();

		private TextBuffer notes = new TextBuffer();

		/// <summary>
		/// The constructor runs Reset, so every field starts empty.
		/// </summary>
		public Subscription()
			: base(new object())
		{
			this.Reset();
		}

		public int SetPlanCode(string value)
		{
			return this.planCode.P(value);
		}

		public int SetBillingCycle(string value)
		{
			return this.billingCycle.P(value);
		}

		public int SetStartDate(string value)
		{
			return this.startDate.P(value);
		}

		public int SetEndDate(string value)
		{
			return this.endDate.P(value);
		}

		public int SetRenewalMode(string value)
		{
			return this.renewalMode.P(value);
		}

		public int SetSeatLabel(string value)
		{
			return this.seatLabel.P(value);
		}

		public int SetTrialCode(string value)
		{
			return this.trialCode.P(value);
		}

		public int SetDiscountCode(string value)
		{
			return this.discountCode.P(value);
		}

		public int SetCurrency(string value)
		{
			return this.currency.P(value);
		}

		public int SetNotes(string value)
		{
			return this.notes.P(value);
		}

		public string GetPlanCode()
		{
			return this.planCode.K();
		}

		public string GetBillingCycle()
		{
			return this.billingCycle.K();
		}

		public string GetStartDate()
		{
			return this.startDate.K();
		}

		public string GetEndDate()
		{
			return this.endDate.K();
		}

		public string GetRenewalMode()
		{
			return this.renewalMode.K();
		}

		public string GetSeatLabel()
		{
			return this.seatLabel.K();
		}

		public string GetTrialCode()
		{
			return this.trialCode.K();
		}

		public string GetDiscountCode()
		{
			return this.discountCode.K();
		}

		public string GetCurrency()
		{
			return this.currency.K();
		}

		public string GetNotes()
		{
			return this.notes.K();
		}

		/// <summary>
		/// Resets through the setters with empty strings, so any rule a setter applies also applies
		/// on reset.
		/// </summary>
		public int Reset()
		{
			int result = 0;
			this.SetPlanCode("");
			this.SetBillingCycle("");
			this.SetStartDate("");
			this.SetEndDate("");
			this.SetRenewalMode("");
			this.SetSeatLabel("");
			this.SetTrialCode("");
			this.SetDiscountCode("");
			this.SetCurrency("");
			this.SetNotes("");
			return result;
		}
	}
}
