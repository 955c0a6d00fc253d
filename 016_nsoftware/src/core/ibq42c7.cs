/*
 * Validates a payment card held as a card number plus an expiry month and year. The setters f, d
 * and e, along with the int wrappers b and a, normalise and range-check their input and store it
 * in ibq42dx buffers; bad input raises ibq42ez with one of the ILTCP_VALIDATE_ERR codes. i then
 * runs a Luhn check on the stored number and an expiry check on the stored month and year, and
 * derives the card type from the number's length and leading digits. a() resets every field to its
 * default, and the constructor calls it.
 */
namespace nsoftware.core {
/**
* Internal use only.
*/
internal class ibq42c7
{
  public const int ILTCP_VALIDATE_ERR_NOT_VISA_MC_AMEX = 501;
  public const int ILTCP_VALIDATE_ERR_NOT_NUMERIC = 502;
  public const int ILTCP_VALIDATE_ERR_OUT_OF_RANGE = 503;
  public const int ILTCP_VALIDATE_ERR_LUHN_CHECK_FAILED = 504;
  public const int ILTCP_VALIDATE_ERR_UNKNOWN_TYPE = 505;
  public const int ILTCP_VALIDATE_ERR_CARD_EXPIRED = 506;
  public const int ILTCP_UNKNOWNTYPE = 0;
  public const int ILTCP_VISA = 1;
  public const int ILTCP_MASTERCARD = 2;
  public const int ILTCP_AMEX = 3;
  public const int ILTCP_DISCOVER = 4;
  public const int ILTCP_DINERSCLUB = 5;
  public const int ILTCP_JCB = 6;
  public const int ILTCP_ENROUTE = 7;
  public const int ILTCP_MAESTRO = 8;

  /// <summary>
  /// Holds the result of the last i() call and is ILTCP_UNKNOWNTYPE until then or after a().
  /// </summary>
  private int cardType = 0;
  /// <summary>
  /// Both validity flags are set only by i() and cleared only by a().
  /// </summary>
  private bool cardNumberValid = false;
  private bool cardExpValid = false;
  /// <summary>
  /// Month and year are kept as two-digit text, such as 03 and 31; a() seeds them with 01 and 00.
  /// </summary>
  private ibq42dx cardExpMonth = new ibq42dx();
  private ibq42dx cardExpYear = new ibq42dx();
  private ibq42dx cardNumber = new ibq42dx();
  private ibq42dx message = new ibq42dx();

  public ibq42c7() {
    a();
  }

  /// <summary>
  /// Turns the month into text and validates it through f, so the int and text forms share one set
  /// of range rules.
  /// </summary>
  public int b(int month)
  {
    ibq42dx text = new ibq42dx();
    text.e(month);
    int result = f(text.b());
    return result;
  }
  /// <summary>
  /// Turns the year into text and validates it through d, so 2031 and 31 are handled the same way
  /// as their text forms.
  /// </summary>
  public int a(int year)
  {
    ibq42dx text = new ibq42dx();
    text.e(year);
    int result = d(text.b());
    return result;
  }
  public int f(nsoftware.core.j2cs.ibq42d month)
  {
	  message.j();
	  nsoftware.core.j2cs.ibq42d[] names;
	  int value;
	  int result;
	nsoftware.core.j2cs.ibq42d[] list = new nsoftware.core.j2cs.ibq42d[12];
	list[0] = nsoftware.core.j2cs.ibq42d.a("January");
	list[1] = nsoftware.core.j2cs.ibq42d.a("February");
	list[2] = nsoftware.core.j2cs.ibq42d.a("March");
	list[3] = nsoftware.core.j2cs.ibq42d.a("April");
	list[4] = nsoftware.core.j2cs.ibq42d.a("May");
	list[5] = nsoftware.core.j2cs.ibq42d.a("June");
	list[6] = nsoftware.core.j2cs.ibq42d.a("July");
	list[7] = nsoftware.core.j2cs.ibq42d.a("August");
	list[8] = nsoftware.core.j2cs.ibq42d.a("September");
	list[9] = nsoftware.core.j2cs.ibq42d.a("October");
	list[10] = nsoftware.core.j2cs.ibq42d.a("November");
	list[11] = nsoftware.core.j2cs.ibq42d.a("December");
	names = list;
	  value = 0;
	  // Input longer than two characters is treated as a month name, and the loop stops at the
	  // first entry of names that matches, so March gives 3. With no match, value runs up to 13
	  // and fails the range check below.
	  if (Length(month) > 2)
	  {
		  value = 1;
		  for (; value < 13; value++)
		  {
			  if (Compare(month, names[value - 1]) == 0)
			  {
				  break;
			  }
		  }
	  }
	  else
	  {
		  // Short input is parsed as a number, and ParseInt turns anything unparsable into 0, so
		  // ab is rejected as out of range.
		  value = ParseInt(month);
	  }
	  if (value < 1 || value > 12)
	  {
		  throw new ibq42ez(ILTCP_VALIDATE_ERR_OUT_OF_RANGE, nsoftware.core.j2cs.ibq42d.a("Out of range (CardExpMonth must be between 01 and 12)."));
	  }
      // Writes a leading 0 for values below 10 and then the number, so 3 is stored as 03 and 11 as
      // 11.
      cardExpMonth.i(nsoftware.core.j2cs.ibq42d.a(value < 10 ? "0" : ""));
      cardExpMonth.e(value);
	  result = 0;
	  return result;
  }
  
  public int d(nsoftware.core.j2cs.ibq42d year)
  {
    message.j();
    int value;
    // A four-character year must lie in 2000..2099 and is cut to its last two characters, so 2031
    // becomes 31. Any other length is parsed as it stands and must fall in 0..99.
    if (Length(year) == 4) {
      if (ParseInt(year) < 2000 || ParseInt(year) > 2099) {
        throw new ibq42ez(ILTCP_VALIDATE_ERR_OUT_OF_RANGE, nsoftware.core.j2cs.ibq42d.a("Out of range (CardExpYear must be between 2000 and 2099)."));
      }
      value = ParseInt(nsoftware.core.j2cs.ibq42d.a(year.a(2)));
    }
    else {
      value = ParseInt(year);
    }
    if (value < 0 || value > 99) {
      throw new ibq42ez(ILTCP_VALIDATE_ERR_OUT_OF_RANGE, nsoftware.core.j2cs.ibq42d.a("Out of range (CardExpYear must be between 00 and 99)."));
    }
    cardExpYear.i(nsoftware.core.j2cs.ibq42d.a(value < 10 ? "0" : ""));
    cardExpYear.e(value);
    int result = 0;
    return result;
  }

  public int e(nsoftware.core.j2cs.ibq42d number)
  {
    message.j();
    ibq42dx digits = new ibq42dx();
    // Spaces and dashes act as separators and are dropped, so 4111-1111 1111 1111 becomes
    // 4111111111111111 before the digit check.
    a(digits, number, nsoftware.core.j2cs.ibq42d.a(" -"));
    int i;
    // Every remaining character must be 0-9. Empty input passes this loop and is stored as empty.
    for (i = 0; i < digits.f(); i++) {
      if (digits.a(i) < '0' || digits.a(i) > '9') {
        throw new ibq42ez(ILTCP_VALIDATE_ERR_NOT_NUMERIC, nsoftware.core.j2cs.ibq42d.a("Invalid format (must be digits)."));
      }
    }
    int result = cardNumber.i(digits.b());
    return result;
  }

  public nsoftware.core.j2cs.ibq42d e()
  {
    nsoftware.core.j2cs.ibq42d result = cardExpMonth.b();
    return result;
  }

  public nsoftware.core.j2cs.ibq42d d()
  {
    nsoftware.core.j2cs.ibq42d result = cardExpYear.b();
    return result;
  }
  
  public nsoftware.core.j2cs.ibq42d f()
  {
	  nsoftware.core.j2cs.ibq42d result = cardNumber.b();
	  return result;
  }
  
  
  public int c()
  {
	  int result = cardType;
	  return result;
  }
  
  public bool g()
  {
	  bool result = cardExpValid;
	  return result;
  }
  
  public bool b()
  {
	  bool result = cardNumberValid;
	  return result;
  }

  /// <summary>
  /// Restores the defaults: month 01, year 00, an empty number, unknown type and both flags false.
  /// </summary>
  public int a()
  {
	  cardExpMonth.i(nsoftware.core.j2cs.ibq42d.a("01"));
	  cardExpYear.i(nsoftware.core.j2cs.ibq42d.a("00"));
	  cardNumber.j();
	  cardType = ILTCP_UNKNOWNTYPE;
	  cardNumberValid = false;
	  cardExpValid = false;
	  int result = 0;
	  return result;
  }
  
  public int i()
  {
    // Both flags start true and are cleared only when a check returns nonzero. CheckLuhn and
    // a(int, int) report failure by throwing ibq42ez, and that exception passes on to the caller
    // of i.
    cardNumberValid = true;
    cardExpValid = true;
    if (CheckLuhn(f()) != 0)
    {
      cardNumberValid = false;
    }
    // e() and d() return the stored two-digit text, so 03 and 31 parse to 3 and 31 for the expiry
    // check.
    if (a(ParseInt(e()), ParseInt(d())) != 0)
    {
      cardExpValid = false;
    }
    cardType = g(f());
    int result = 0;
    return result;
  }

  /// <summary>
  /// Walks the digits from right to left and doubles every second one; a doubled value of 10 or
  /// more adds 1 plus its last digit, so a doubled 7 (14) adds 5. For 59, the 9 adds 9 and the 5
  /// doubles to 10 and adds 1, giving a sum of 10, which passes. Subtracting 48 turns the
  /// characters 0-9 into their values, and an empty number sums to 0 and passes.
  /// </summary>
  private int CheckLuhn(nsoftware.core.j2cs.ibq42d number)
  {
    message.j();
    int digit = 0;
    int length = Length(number);
    int sum = 0;
    bool doubleIt = false;
    int i;
    for (i = length - 1; i >= 0; i--) {
      digit = number.b(i) - 48;
      if (doubleIt) {
        digit = digit * 2;
        if (digit >= 10) {
          sum++;
        }
      }
      sum += (digit % 10);
      doubleIt = !doubleIt;
    }
    if (sum % 10 != 0) {
      throw new ibq42ez(ILTCP_VALIDATE_ERR_LUHN_CHECK_FAILED, nsoftware.core.j2cs.ibq42d.a("Luhn digit check failed."));
    }
    int result = 0;
    return result;
  }

  public int g(nsoftware.core.j2cs.ibq42d number)
  {
    int result = b(ibq42bt.b(number));
    return result;
  }

  /// <summary>
  /// Classifies by digit count first and then by leading digits, comparing bytes with the character
  /// codes of 0-9. Only lengths 13 to 16 have rules; 17 to 19, and any length outside 13..19, stay
  /// ILTCP_UNKNOWNTYPE. For example, 4111111111111111 has 16 digits and starts with 4, which gives
  /// ILTCP_VISA.
  /// </summary>
  public int b(byte[] number)
  {
	  int length = Length(number);
	  int type = ILTCP_UNKNOWNTYPE;
	  if (length < 13 || length > 19)
	  {
		  type = ILTCP_UNKNOWNTYPE;
	  }
	  else
	  {
		  switch (length)
		  {
			  case 13:
				  if (number[0] == 52)
				  {
					  type = ILTCP_VISA;
				  }
				  break;
			  case 14:
				  // Fourteen digits starting 300 to 305, 36 or 38 give ILTCP_DINERSCLUB.
				  if (number[0] == 51)
				  {
					  if (number[1] == 48)
					  {
						  if (number[2] >= 48 && number[2] <= 53)
						  {
							  type = ILTCP_DINERSCLUB;
						  }
					  }
					  else if (number[1] == 54 || number[1] == 56)
					  {
						  type = ILTCP_DINERSCLUB;
					  }
				  }
				  break;
			  case 15:
				  // Fifteen digits starting 34 or 37 give ILTCP_AMEX; failing that, the prefixes
				  // 2131 and 1800 give ILTCP_JCB.
				  if (number[0] == 51)
				  {
					  if (number[1] == 52 || number[1] == 55)
					  {
						  type = ILTCP_AMEX;
					  }
				  }
				  else if (!PrefixDiffers(number, nsoftware.core.j2cs.ibq42d.a("2131"), 4))
				  {
					  type = ILTCP_JCB;
				  }
				  else if (!PrefixDiffers(number, nsoftware.core.j2cs.ibq42d.a("1800"), 4))
				  {
					  type = ILTCP_JCB;
				  }
				  break;
			  case 16:
				  // Sixteen digits: a leading 3 gives ILTCP_JCB and a leading 4 gives ILTCP_VISA.
				  // Prefixes 50 to 55 give ILTCP_MASTERCARD, 56 gives ILTCP_ENROUTE and 6011 gives
				  // ILTCP_DISCOVER.
				  if (number[0] == 51)
				  {
					  type = ILTCP_JCB;
				  }
				  else if (number[0] == 52)
				  {
					  type = ILTCP_VISA;
				  }
				  else if (number[0] == 53)
				  {
					  if (number[1] >= 48 && number[1] <= 53)
					  {
						  type = ILTCP_MASTERCARD;
					  }
					  else if (number[1] == 54)
					  {
						  type = ILTCP_ENROUTE;
					  }
				  }
				  else if (!PrefixDiffers(number, nsoftware.core.j2cs.ibq42d.a("6011"), 4))
				  {
					  type = ILTCP_DISCOVER;
				  }
				  break;
		  }
	  }
	  return type;
  }

  /// <summary>
  /// Compares against the local clock using two-digit years only. With currentYear 25 and
  /// currentMonth 6, year 25 with month 5 throws as expired, while year 25 with month 6 and any
  /// year above 25 pass.
  /// </summary>
  public int a(int month, int year)
  {
    message.j();
	var now = System.DateTime.Now;
	var currentMonth = now.Month; //not 0-based
	var currentYear = now.Year % 100;
    if (currentYear > year) {
      throw new ibq42ez(ILTCP_VALIDATE_ERR_CARD_EXPIRED, nsoftware.core.j2cs.ibq42d.a("Card Expired."));
    }
    if (currentYear == year && month < currentMonth) {
      throw new ibq42ez(ILTCP_VALIDATE_ERR_CARD_EXPIRED, nsoftware.core.j2cs.ibq42d.a("Card Expired."));
    }
    int result = 0;
    return result;
  }

  /// <summary>
  /// Clears target, then appends each token that ibq42a yields for the given separators, which
  /// leaves the separator characters out.
  /// </summary>
  public int a(ibq42dx target, nsoftware.core.j2cs.ibq42d text, nsoftware.core.j2cs.ibq42d separators)
  {
    target.j();
    nsoftware.core.j2cs.ibq42a tokenizer = new nsoftware.core.j2cs.ibq42a(text, separators);
    while (tokenizer.d()) {
      target.c(tokenizer.b());
    }
    int result = 0;
    return result;
  }

  /// <summary>
  /// Any exception from ibq42bt.e is swallowed and gives 0. The range checks then reject 0 as a
  /// month but accept it as year 00.
  /// </summary>
  private int ParseInt(nsoftware.core.j2cs.ibq42d text)
  {
	  try
	  {
		  return ibq42bt.e(text);
	  }
	  catch (System.Exception)
	  {
		  return 0;
	  }
  }
  
  /// <summary>
  /// Returns 0 when ibq42d.c reports a match and 1 otherwise, so callers test for 0.
  /// </summary>
  private int Compare(nsoftware.core.j2cs.ibq42d text, nsoftware.core.j2cs.ibq42d other)
  {
    int result = (text.c(nsoftware.core.j2cs.ibq42d.a(other)) == false) ? 1 : 0;
    return result;
  }

  private int Length(byte[] data) {
	  var result = data.Length;
	  return result;
  }

  private int Length(nsoftware.core.j2cs.ibq42d text) {
    int result = text.b();
    return result;
  }

  /// <summary>
  /// Compares only the first count bytes of data with the first count characters of prefix.
  /// </summary>
  private bool PrefixDiffers(byte[] data, nsoftware.core.j2cs.ibq42d prefix, int count) {
    bool result = (ibq42bt.c(data, 0, count).c(prefix.a(0, count)) == false) ? true : false;
    return result;
  }

  public nsoftware.core.j2cs.ibq42d h()
  {
    nsoftware.core.j2cs.ibq42d result = message.b();
    return result;
  }
}
}
