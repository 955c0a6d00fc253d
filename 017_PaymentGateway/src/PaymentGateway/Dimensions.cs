using System;
namespace PaymentGateway
{
	/// <summary>
	/// Subscription details as the gateway reports them, kept both as integers and as free text.
	/// </summary>
	internal sealed class Dimensions : ICloneable
	{
		private int cardExpMonth;

		private int cardExpYear;

		private int paymentsRemaining;

		private int totalPayments;

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		protected internal TextBuffer status = new TextBuffer();

		protected internal TextBuffer subscriptionId = new TextBuffer();

		protected internal TextBuffer name = new TextBuffer();

		private TextBuffer cardNumber = new TextBuffer();

		private TextBuffer endDate = new TextBuffer();

		private TextBuffer frequencyUnit = new TextBuffer();

		private TextBuffer frequency = new TextBuffer();

		private TextBuffer volumeText = new TextBuffer();

		private TextBuffer rateText = new TextBuffer();

		private TextBuffer recurringAmount = new TextBuffer();

		private TextBuffer startDate = new TextBuffer();

		public Dimensions()
		{
			this.Reset();
		}

		public int SetCardExpMonth(int value)
		{
			cardExpMonth = value;
			return 0;
		}

		/// <summary>
		/// Parses the text through a temporary buffer. The stored card number text is left
		/// unchanged.
		/// </summary>
		public int SetCardExpMonthFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			cardExpMonth = buffer.B();
			return 0;
		}

		public int SetCardExpYear(int value)
		{
			cardExpYear = value;
			return 0;
		}

		/// <summary>
		/// Same parse-through-buffer step as for the expiry month, and the end date text is untouched.
		/// </summary>
		public int SetCardExpYearFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			cardExpYear = buffer.B();
			return 0;
		}

		public int SetCardNumber(string value)
		{
			return this.cardNumber.P(value);
		}

		public int SetEndDate(string value)
		{
			return this.endDate.P(value);
		}

		public int SetFrequencyUnit(string value)
		{
			return this.frequencyUnit.P(value);
		}

		public int SetFrequency(string value)
		{
			return this.frequency.P(value);
		}

		public int SetVolumeText(string value)
		{
			return this.volumeText.P(value);
		}

		public int SetRateText(string value)
		{
			return this.rateText.P(value);
		}

		public int SetRecurringAmount(string value)
		{
			return this.recurringAmount.P(value);
		}

		public int SetPaymentsRemaining(int value)
		{
			paymentsRemaining = value;
			return 0;
		}

		/// <summary>
		/// Parses the text into the integer count of payments remaining. The frequency unit text is left unchanged.
		/// </summary>
		public int SetPaymentsRemainingFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			paymentsRemaining = buffer.B();
			return 0;
		}

		public int SetStartDate(string value)
		{
			return this.startDate.P(value);
		}

		public int SetStatus(string value)
		{
			return this.status.P(value);
		}

		public int SetSubscriptionId(string value)
		{
			return this.subscriptionId.P(value);
		}

		public int SetName(string value)
		{
			return this.name.P(value);
		}

		public int SetTotalPayments(int value)
		{
			totalPayments = value;
			return 0;
		}

		/// <summary>
		/// Parses the text into the integer total of payments. The frequency text is left unchanged.
		/// </summary>
		public int SetTotalPaymentsFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			totalPayments = buffer.B();
			return 0;
		}

		public int GetCardExpMonth()
		{
			return cardExpMonth;
		}

		public int GetCardExpYear()
		{
			return cardExpYear;
		}

		public string GetCardNumber()
		{
			return this.cardNumber.K();
		}

		public string GetEndDate()
		{
			return this.endDate.K();
		}

		public string GetFrequencyUnit()
		{
			return this.frequencyUnit.K();
		}

		public string GetFrequency()
		{
			return this.frequency.K();
		}

		public string GetVolumeText()
		{
			return this.volumeText.K();
		}

		public string GetRateText()
		{
			return this.rateText.K();
		}

		public string GetRecurringAmount()
		{
			return this.recurringAmount.K();
		}

		public int GetPaymentsRemaining()
		{
			return paymentsRemaining;
		}

		public string GetStartDate()
		{
			return this.startDate.K();
		}

		public string GetStatus()
		{
			return this.status.K();
		}

		public string GetSubscriptionId()
		{
			return this.subscriptionId.K();
		}

		public string GetName()
		{
			return this.name.K();
		}

		public int GetTotalPayments()
		{
			return totalPayments;
		}

		/// <summary>
		/// Clears all text and sets the expiry month, expiry year and total payments to 0.
		/// </summary>
		protected internal int Reset()
		{
			int result = 0;
			this.SetCardExpMonth(0);
			this.SetCardExpYear(0);
			this.cardNumber.a();
			this.endDate.a();
			this.frequencyUnit.a();
			this.frequency.a();
			this.volumeText.a();
			this.rateText.a();
			this.recurringAmount.a();
			// PaymentsRemaining is set to -1 rather than 0, so after a reset GetPaymentsRemaining
			// returns -1 until a value is given.
			this.SetPaymentsRemaining(-1);
			this.startDate.a();
			this.status.a();
			this.subscriptionId.a();
			this.name.a();
			this.SetTotalPayments(0);
			return result;
		}
	}
}
