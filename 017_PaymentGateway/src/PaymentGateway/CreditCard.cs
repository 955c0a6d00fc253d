/*
 * Holds a card's type code, number, security code and expiration month and year. SetCardNumber
 * removes spaces and dashes through StripChars, stores the result and then picks a type from the
 * buffer's o() value and leading characters. The month, year and type setters throw
 * GatewayException with code -1 outside their ranges and return 0 otherwise. Clone is shallow, so
 * both copies share the two buffers.
 */
using System;

namespace PaymentGateway
{
	internal sealed class CreditCard : ICloneable
	{
		// private data
		private int expirationMonth;
		private int expirationYear;
		private int cardType; // type (0-6)
		private TextBuffer securityCode = new TextBuffer();
		private TextBuffer cardNumber = new TextBuffer();

		public CreditCard()
		{
			cardType = 0;
			expirationMonth = 1;
			expirationYear = 2000;
		}

		/// <summary>
		/// These constructors assign type, month and year without the setter range checks and store
		/// the number with P directly, so no stripping or type detection happens.
		/// </summary>
		public CreditCard(int inType, string inCardNumber, int inExpMonth, int inExpYear)
		{
			cardType = inType;
			cardNumber.P(inCardNumber);
			expirationMonth = inExpMonth;
			expirationYear = inExpYear;

		}

		public CreditCard(int inType, string inCardNumber, int inExpMonth, int inExpYear, string inSecurityCode)
		{
			cardType = inType;
			cardNumber.P(inCardNumber);
			expirationMonth = inExpMonth;
			expirationYear = inExpYear;
			securityCode.P(inSecurityCode);
		}

		public string GetSecurityCode()
		{
			return securityCode.K();
		}

		public int GetExpirationMonth()
		{
			return expirationMonth;
		}

		public int GetExpirationYear()
		{
			return expirationYear;
		}

		public string GetCardNumber()
		{
			return cardNumber.K();
		}

		public int GetCardType()
		{
			return cardType;
		}

		public int SetSecurityCode(string inSecurityCode)
		{
			return securityCode.P(inSecurityCode);
		}

		public int SetExpirationMonth(int inMonth)
		{
			if (inMonth < 1 || inMonth > 12)
			{
				throw new GatewayException(-1, "Invalid value for expiration month.");
			}

			expirationMonth = inMonth;

			return 0;
		}

		public int SetExpirationYear(int inYear)
		{
			// Four digits means 1000 to 9999 inclusive, so 99 throws and 2030 is stored.
			if (inYear < 1000 || inYear > 9999)
			{
				throw new GatewayException(-1, "The expiration year must be 4-digits in length.");
			}

			expirationYear = inYear;

			return 0;
		}

		public int SetCardNumber(string inCardNumber)
		{
			// strip dashes and spaces
			StripChars(cardNumber, inCardNumber, " -");

			// Only o() values 13, 15 and 16 with a matching prefix change the type; any other
			// input leaves cardType as it was.
			switch (cardNumber.o())
			{
				case 13:
					if (cardNumber.Vd(0) == '4')
					{
						SetCardType(0);
					}
					break;
				case 15:
					if (cardNumber.Vd(0) == '3' && (cardNumber.Vd(1) == '4' || cardNumber.Vd(1) == '7'))
					{
						SetCardType(3);
					}
					break;
				case 16:
					if (cardNumber.Vd(0) == '4')
					{
						SetCardType(0);
					}
					else if (cardNumber.Vy("6011") == 0)
					{
						SetCardType(2);
					}
					else if (cardNumber.Vd(0) == '5' && (cardNumber.Vd(1) >= '0' && cardNumber.Vd(1) <= '5'))
					{
						SetCardType(1);
					}

					break;
			}

			return 0;
		}

		public int SetCardType(int inType)
		{
			if (inType < 0 || inType > 6)
			{
				throw new GatewayException(-1, "Invalid card type.");
			}

			cardType = inType;

			return 0;
		}

		public int Clear()
		{
			// clear all data
			expirationMonth = 0;
			expirationYear = 0;
			cardType = 0;
			securityCode.a();
			cardNumber.a();
			return 0;
		}
		private int StripChars(TextBuffer inSR, string inInStr, string inCharSet)
		{
			byte[] inStr = ByteTransform.ao(inInStr);
			byte[] charSet = ByteTransform.ao(inCharSet);
			int i, j;
			i = j = 0;
			// Compacts the bytes in place, with i reading and j writing. For "12-3 4" with set "
			// -", the '-' and ' ' are skipped, j ends at 4 and bytes '1','2','3','4' go to G;
			// empty input gives j = 0.
			for (; 1==1; )
			{
				// find next char to strip
				for (int csi = 0; csi < charSet.Length && i < inStr.Length; )
				{
					// A match resets csi to 0, so a run of stripped bytes such as "- " is skipped
					// in one pass.
					if (inStr[i] == charSet[csi++])
					{
						i++;
						csi = 0;
					}
				}

				if (i >= inStr.Length)
				{
					break;
				}
				
				// copy next char over
				inStr[j++] = inStr[i++];
			}

			return inSR.P(ByteTransform.G(inStr, 0, j));
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
