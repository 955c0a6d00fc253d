using System;

namespace PaymentGateway
{
	/// <summary>
	/// Holds the merchant's login details. Each value is kept only in its buffer.
	/// </summary>
	internal sealed class MerchantCredentials : ICloneable
	{
		// private data
		private TextBuffer loginId = new TextBuffer();
		private TextBuffer password = new TextBuffer();
		private TextBuffer apiKey = new TextBuffer();
		private TextBuffer signature = new TextBuffer();

		public MerchantCredentials() {}

		public string GetLoginId()
		{
			return loginId.K();
		}

		public string GetPassword()
		{
			return password.K();
		}

		public string GetApiKey()
		{
			return apiKey.K();
		}

		public string GetSignature()
		{
			return signature.K();
		}

		public int SetLoginId(string inLoginId)
		{
			return loginId.P(inLoginId);
		}

		public int SetPassword(string inPassword)
		{
			return password.P(inPassword);
		}

		public int SetApiKey(string inApiKey)
		{
			return apiKey.P(inApiKey);
		}

		public int SetSignature(string inSignature)
		{
			return signature.P(inSignature);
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
