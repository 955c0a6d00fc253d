/*
 * Holds a payment schedule with six text fields and two integer counts. The text fields are the
 * start and end dates, frequency, frequency unit, and trial and recurring amounts. The constructor
 * runs Reset, which calls a on each buffer and zeroes both counts. Text setters return the result
 * of the buffer's P, and the integer setters return 0.
 */
using System;
namespace PaymentGateway
{
	/// <summary>
	/// Payment schedule: text fields plus the integer total and trial payment counts.
	/// </summary>
	internal sealed class LedgerEntry : StringHelper, ICloneable
	{
		private int totalPayments;

		private int trialPayments;

		public object Clone()
		{
			// MemberwiseClone copies the two counts; each of the six buffers is then rebuilt from
			// its K, so the copy no longer shares text buffers with the original, and writer is
			// replaced by a new ValueEncoder rather than shared.
			LedgerEntry copy = (LedgerEntry)this.MemberwiseClone();
			copy.endDate = new TextBuffer();
			copy.endDate.P(this.endDate.K());
			copy.frequencyUnit = new TextBuffer();
			copy.frequencyUnit.P(this.frequencyUnit.K());
			copy.frequency = new TextBuffer();
			copy.frequency.P(this.frequency.K());
			copy.trialAmount = new TextBuffer();
			copy.trialAmount.P(this.trialAmount.K());
			copy.recurringAmount = new TextBuffer();
			copy.recurringAmount.P(this.recurringAmount.K());
			copy.startDate = new TextBuffer();
			copy.startDate.P(this.startDate.K());
			copy.writer = new ValueEncoder();
			return copy;
		}

		private TextBuffer endDate = new TextBuffer();

		private TextBuffer frequencyUnit = new TextBuffer();

		private TextBuffer frequency = new TextBuffer();

		private TextBuffer trialAmount = new TextBuffer();

		private TextBuffer recurringAmount = new TextBuffer();

		private TextBuffer startDate = new TextBuffer();

		/// <summary>
		/// Clone does not copy this; every clone gets its own new ValueEncoder.
		/// </summary>
		internal ValueEncoder writer = new ValueEncoder();

		public LedgerEntry()
			: base(new object())
		{
			this.Reset();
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

		public int SetTrialAmount(string value)
		{
			return this.trialAmount.P(value);
		}

		public int SetRecurringAmount(string value)
		{
			return this.recurringAmount.P(value);
		}

		public int SetStartDate(string value)
		{
			return this.startDate.P(value);
		}

		/// <summary>
		/// No range check, so any int is kept, including negative counts.
		/// </summary>
		public int SetTotalPayments(int value)
		{
			totalPayments = value;
			return 0;
		}

		/// <summary>
		/// As with SetTotalPayments, any int is kept, and nothing ties this count to the total.
		/// </summary>
		public int SetTrialPayments(int value)
		{
			trialPayments = value;
			return 0;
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

		public string GetTrialAmount()
		{
			return this.trialAmount.K();
		}

		public string GetRecurringAmount()
		{
			return this.recurringAmount.K();
		}

		public string GetStartDate()
		{
			return this.startDate.K();
		}

		public int GetTotalPayments()
		{
			return totalPayments;
		}

		public int GetTrialPayments()
		{
			return trialPayments;
		}

		/// <summary>
		/// Every field is set independently, so the order of these steps does not matter; always
		/// returns 0.
		/// </summary>
		public int Reset()
		{
			int result = 0;
			this.endDate.a();
			this.frequencyUnit.a();
			this.frequency.a();
			this.recurringAmount.a();
			this.startDate.a();
			this.SetTotalPayments(0);
			this.trialAmount.a();
			this.SetTrialPayments(0);
			return result;
		}
	}
}
