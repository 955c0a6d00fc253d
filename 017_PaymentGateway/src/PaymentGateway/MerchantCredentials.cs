using System;

namespace PaymentGateway
{
	/// <summary>
	/// Holds the reply values of a direct payment: amount, AVS code, CVV2 match and transaction id. Each value is kept only in its buffer.
	/// </summary>
	internal sealed class MerchantCredentials : ICloneable
	{
		// private data
		private TextBuffer amount = new TextBuffer();
		private TextBuffer avs = new TextBuffer();
		private TextBuffer cvv2Match = new TextBuffer();
		private TextBuffer transactionId = new TextBuffer();

		public MerchantCredentials() {}

		public string GetAmount()
		{
			return amount.K();
		}

		public string GetAVS()
		{
			return avs.K();
		}

		public string GetCVV2Match()
		{
			return cvv2Match.K();
		}

		public string GetTransactionId()
		{
			return transactionId.K();
		}

		public int SetAmount(string inAmount)
		{
			return amount.P(inAmount);
		}

		public int SetAVS(string inAvs)
		{
			return avs.P(inAvs);
		}

		public int SetCVV2Match(string inCvv2Match)
		{
			return cvv2Match.P(inCvv2Match);
		}

		public int SetTransactionId(string inTransactionId)
		{
			return transactionId.P(inTransactionId);
		}

		/// <summary>
		/// This is a shallow copy. The clone and the original share their buffers, so changing a
		/// value through either one changes both.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
