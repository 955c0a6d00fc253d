/*
 * Holds one bank account's routing number, account number, bank name and holder name as TextBuffer
 * fields, plus two small integer codes for class and type. The six-argument constructor sets every
 * field through the public setters, so the same checks run at construction as afterwards. The
 * shorter constructors chain to it with empty text and zeros. Text setters return whatever the
 * buffer's P returns, while the integer setters validate and return 0.
 */
using System;
namespace PaymentGateway
{
	internal sealed class Account : StringHelper, ICloneable
	{
		/// <summary>
		/// Only 0 or 1 is ever stored here and in accountType, because SetAccountClass and
		/// SetAccountType reject every other value.
		/// </summary>
		private int accountClass;

		private int accountType;

		public object Clone()
		{
			// MemberwiseClone copies references, so the clone points at the same four TextBuffer
			// objects as the original.
			return this.MemberwiseClone();
		}

		public Account()
			: this("", "", 0, 0, "", "")
		{
		}

		public Account(string routingNumber, string accountNumber, int accountClass, int accountType)
			: this(routingNumber, accountNumber, accountClass, accountType, "", "")
		{
		}

		private TextBuffer holderName = new TextBuffer();

		private TextBuffer accountNumber = new TextBuffer();

		private TextBuffer bankName = new TextBuffer();

		private TextBuffer routingNumber = new TextBuffer();

		public Account(string routingNumber, string accountNumber, int accountClass, int accountType, string bankName, string holderName)
			: base(new object())
		{
			this.SetRoutingNumber(routingNumber);
			this.SetAccountNumber(accountNumber);
			this.SetAccountClass(accountClass);
			this.SetAccountType(accountType);
			this.SetBankName(bankName);
			this.SetHolderName(holderName);
		}

		public int SetHolderName(string value)
		{
			return this.holderName.P(value);
		}

		public int SetAccountNumber(string value)
		{
			return this.accountNumber.P(value);
		}

		public int SetAccountClass(int value)
		{
			// Accepts 0 and 1 only; 2 or -1 throws GatewayException 503 before the field is
			// written, so the previous value stays.
			bool flag = !(value >= 0 && value < 2);
			if (flag)
			{
				throw new GatewayException(503, "Invalid AccountClass.");
			}
			accountClass = value;
			return 0;
		}

		public int SetAccountType(int value)
		{
			bool flag = !(value >= 0 && value < 2);
			if (flag)
			{
				throw new GatewayException(503, "Invalid AccountType.");
			}
			accountType = value;
			return 0;
		}

		public int SetBankName(string value)
		{
			return this.bankName.P(value);
		}

		public int SetRoutingNumber(string value)
		{
			return this.routingNumber.P(value);
		}

		public string GetHolderName()
		{
			return this.holderName.K();
		}

		public string GetAccountNumber()
		{
			return this.accountNumber.K();
		}

		public int GetAccountClass()
		{
			return accountClass;
		}

		public int GetAccountType()
		{
			return accountType;
		}

		public string GetBankName()
		{
			return this.bankName.K();
		}

		public string GetRoutingNumber()
		{
			return this.routingNumber.K();
		}

		public int Reset()
		{
			int result = 0;
			this.SetHolderName("");
			this.SetAccountNumber("");
			this.SetAccountClass(0);
			this.SetAccountType(0);
			this.SetBankName("");
			this.SetRoutingNumber("");
			return result;
		}
	}
}
