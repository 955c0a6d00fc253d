using System;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
/// <summary>Commonly used credit card functionality: card type lookup, digit check,
/// expiration check and track data parsing.
/// </summary>
internal class CreditCard
{
	public const int CardTypeVisa       = 0;
	public const int CardTypeMasterCard = 1;
	public const int CardTypeAmEx       = 2;
							
	//verify code error codes
	private const int CorruptTrackError    = 705;  //employed when corrupt track error is encountered
	private const int CardNumberError      = 703;  //employed when Credit Card Number verification fails
	private const int UnknownCardTypeError = 704;  //employed when the Card Type is unknown
	private const int ExpiredError         = 506;  //employed when expiration date verification error occurs
	private const int DigitCheckError      = 504;  //employed when digit check error occurs
	private const int ExpirationDataError  = 505;  //employed when Expiration Data does not seem to be valid
	private const int Track2Source         = 2;  //employed when data comes from track2
	private const int Track1Source         = 1;  //employed when data comes from track1
	private const int ManualSource         = 0;  //employed when data was given manually
	private const int NotSet               = 0;

	private const int One      = 1;
	private const int Two      = 2;
	private const int Three    = 3;
	private const int Four     = 4;
	private const int Five     = 5;
	private const int Six      = 6;
	private const int Seven    = 7;
	private const int Eight    = 8;
	private const int Nine     = 9;
	private const int Ten      = 10;
	private const int Eleven   = 11;
	private const int Twelve   = 12;
	private const int Thirteen = 13;
	private const int Fourteen = 14;
	/// <summary>
	/// Slots run from 0 to 24; a slot whose pattern list starts with null never matches.
	/// </summary>
	private const int CardTypeCount = 25; //number of card type slots (not all indexes are defined)
	private const int MaxPatternsPerCard  = 8; // max number of reg expressions per card
	private const int MaxLengthsPerCard  = 4;  //max number of associated card lengths
	///<summary>Returns the index in the card table of the card whose patterns match 
	///the card number and whose lengths include the number's length.  If several cards
	///match, the one with the higher priority value wins (later entries win ties).
	///If no matches are found -1 is returned.
	///</summary>
	///<param name="cardNumber">The credit card number.</param>
	///<returns>Index of the card in the card table, or -1.</returns> 
	private static int FindCardIndex( ibq42d cardNumber )
	{
		int length = cardNumber.b();

		// Any number shorter than 13 digits is rejected before the table is consulted, so it
		// always reports as an unknown type.
		if( length < Thirteen )
		{
			return -1;
		}
		
		int found = -1; 
		for ( int cardIndex = 0; cardIndex < CardTypeCount; cardIndex++ )
		{
			// Patterns are read in order until the first null, so a slot's patterns must be packed
			// at the front of its array.
			for( int patternIndex = 0; patternIndex < ibq42gz.d[cardIndex].c.Length; patternIndex++ ) 
			{
				ibq42d pattern = ibq42gz.d[cardIndex].c[patternIndex];
				if( pattern == null ) 
				{
					break;
				}
				// A number can match several patterns of one card, so the same slot may be
				// considered more than once; the outcome is the same because it compares against
				// itself.
				if( cardNumber.g( ibq42d.a( pattern ) ) ) 
				{
					for( int lengthIndex = 0; lengthIndex < MaxLengthsPerCard; lengthIndex ++ ) 
					{
						int cardLength = ibq42gz.d[cardIndex].d[lengthIndex]; 
						// A length of -1 ends the list for this card; lengths after it are
						// ignored.
						if( cardLength == -1 ) { break; }
						if( cardLength == length )
						{
							if( found == -1 )
							{
								found = cardIndex; 
							}
							else if( ibq42gz.d[cardIndex].e >= ibq42gz.d[found].e) 
							{
								found = cardIndex; 
							}
						}
					}
				}
			}
		} 
		return found; 
	}	
	
	///<summary>Removes ' ' and '-' characters from the card number, and returns 
	///the result.
	///</summary>
	///<param name="cardNumber">A string.</param>
	///<returns>The card number with spaces and dashes removed.</returns>
	///<exception cref="nsoftware.core.ibq42ez">Thrown when the card number contains other non-digit characters.</exception>  
	public static ibq42d StripCardNumber( ibq42d cardNumber )
	{
		// Builds the result one character at a time; separators are dropped and digits kept in
		// order, e.g. "4111-1111 1111" becomes "411111111111".
		ibq42d result = ibq42d.a( ( "" ) ); 
		for( int index = 0; index < cardNumber.b(); index++ )
		{
			char current = cardNumber.b( index );
			if( current == ' ' || current == '-' )
			{
				continue;
			}
			// Any character other than a digit, space or dash stops the strip with error 703 and
			// nothing partial is returned.
			if( current < '0' || current > '9' )
			{
				
				throw new ibq42ez( 703, ibq42d.a( "Invalid CardNumber format." ) );
			}
			result = ibq42d.a( ibq42d.a( result ) + current );
		}
		return result; 
	}	
	
	///<summary>Returns the number of digits appearing in a standard card number
	/// of the type matching the given number</summary>
	///<param name="cardNumber">The card number.</param>
	///<returns>The number of digits, or 0 for an unknown card type.</returns>
	public static int GetCardLength( ibq42d cardNumber ) 
	{ 
		int index = FindCardIndex( cardNumber ); 
		if( index == -1 )
		{
			return 0;  //unknown card type, unknown length
		}
		return ibq42gz.d[index].a;   
	}

	///<summary>Returns the number of digits appearing in a standard card number
	/// of the matching type, and fills in the description with the card description string.</summary>
	///<param name="cardNumber">The card number.</param>
	///<param name="description">Credit Card description.</param>
	public static int GetCardLength( ibq42d cardNumber, TextBuffer description ) 
	{ 
		int index = FindCardIndex(  cardNumber  );
		if( index == -1 ) 
		{
			description.Set( ibq42d.a( "Unknown Card Type." ) );
			return 0; 
		}
		description.Set( ibq42gz.d[index].b );   
		return ibq42gz.d[index].a;
	}
	
	///<summary>Returns the number of digits appearing in a standard 
	///card number of the card at the given table index</summary>
	///<param name="cardIndex">Index in the card table.</param>
	///<returns>The number of digits in the card number.</returns>
	public static int GetCardLength( int cardIndex ) 
	{ 
		if( cardIndex == -1 ) 
		{
			return 0;
		}
		return ibq42gz.d[cardIndex].a;   
	}
	
	///<summary>Returns the name of the card at the given table index.
	///</summary>
	///<param name="cardIndex">Index in the card table.</param>
	///<returns>Card name.</returns>
	public static ibq42d GetCardName( int cardIndex )
	{ 
		if( cardIndex == -1 ) 
		{
			return ibq42d.a( "Unknown Card Type." );
		}
		return ibq42gz.d[cardIndex].b; 
	}

	///<summary>Checks if the string satisfies the standard Luhn mod 10 check.</summary>
	///<param name="digits">A string with credit card digits.</param>
	///<exception cref="nsoftware.core.ibq42ez">Thrown when Luhn digit check fails.</exception>
	public static void CheckLuhn( ibq42d digits )
	{
		int digit = 0,  length = digits.b();
		int sum = 0;
		bool doubleDigit = false;
		// Walks from the rightmost digit, doubling every second digit starting with the one left
		// of the check digit.
		for ( int index = length - 1; index >= 0; index-- )
		{
			// Subtracting 48 turns an ASCII digit into its value; non-digits give values outside 0
			// to 9 and are not rejected here.
			digit = digits.b( index ) - 48;
			if ( doubleDigit )
			{
				digit *= 2;
				// A doubled digit of 10 to 18 contributes its digit sum: the increment adds the
				// tens digit and the modulo below adds the units, e.g. 7 doubled is 14, giving 1 +
				// 4 = 5.
				if ( digit >= Ten )
				{
					sum++;
				}
			}
			sum += digit % Ten;
			doubleDigit = ! doubleDigit;
		}
		// An empty string sums to 0 and passes this check.
		if ( sum % Ten != 0 )
		{
			throw new ibq42ez( 504, ibq42d.a( "Luhn digit check failed." ) );
		}
	}
	
	///<summary>Checks to see if the date formed by (month/year) is a valid expiry date for the
	///current calendar date.</summary>
	///<param name="month">Integer representation of a month.</param>
	///<param name="year">Integer representation of the year.</param>
	///<exception cref="nsoftware.core.ibq42ez">Thrown when Expiration date verification errors.</exception>
	public static void CheckExpiration( int month, int year )
	{
		// Four-digit years in 2000 to 2099 are folded to two digits so they compare against the
		// current year modulo 100, e.g. 2031 becomes 31.
		if ( year >= 2000 && year <= 2099 )
		{
			year -= 2000;
		}
		if ( year < 0 || year > 99 )
		{
			throw new ibq42ez( 505, ibq42d.a( "Card expiration year is invalid." ) );
		}
		if ( month < 1 || month > Twelve )
		{
			throw new ibq42ez( 505, ibq42d.a( "Card expiration month is invalid." ) );
		}

		DateTime now = DateTime.Now;
		int currentMonth = now.Month;
		int currentYear = now.Year % 100;

		// Only two-digit years are compared, so the check assumes the expiry lies in the current
		// century.
		if( currentYear > year )
		{
			throw new ibq42ez( 506, ibq42d.a( "Card Expired." ) );
		}
		
		if( currentYear == year )
		{
			// A card stays valid through its whole expiry month; it fails only once the current
			// month is later.
			if( month < currentMonth )
			{
				throw new ibq42ez( 506, ibq42d.a( "Card Expired." ) );
			}
		}
	}


	public ibq42d GetCardNumber(){  ibq42d result = cardNumber; return result; }

	public int GetExpMonth(){  int result = expMonth; return result; }

	public int GetExpYear(){  int result = expYear; return result; }

	public ibq42d GetTrackData(){ ibq42d result = trackData; return result; }

	public ibq42d GetCardDescription(){ ibq42d result = cardDescription; return result; }

	public int GetStandardLength(){ int result = standardLength; return result; }

	public bool IsDigitCheckValid(){ bool result = digitCheckValid; return result; }

	public bool IsExpirationValid(){ bool result = expirationValid; return result; }

	public int GetDataSource(){ int result = dataSource; return result; }

	public ibq42d GetCardholderName(){ ibq42d result = cardholderName; return result; }


	///<summary>Sets the card number, and resets the verification results,
	///the track data and the cardholder name.
	///</summary>
	///<param name="number">Full unparsed Card String.</param>
	public void SetCardNumber( ibq42d number )
	{
		standardLength = 0;
		cardDescription = ibq42d.a( "" );
		digitCheckValid = false;
		expirationValid = false;
		cardNumber = number;

		dataSource = 0;
		trackData = ibq42d.a( "" );
		cardholderName = ibq42d.a( "" );
	}
	
	///<summary>Sets the expiration month of the card.  
	///</summary>
	///<param name="month">Expiry Month as an integer.</param>
	///<exception cref="nsoftware.core.ibq42ez">Thrown if the expiry month is invalid.</exception>
	public void SetExpMonth( int month )
	{
		if( month < 1 || month > Twelve ) 
		{
			throw new ibq42ez( 505, ibq42d.a( "Card expiration month is invalid." ) );
		} else {
			expMonth = month;
		}
	}
	
	///<summary>Sets the expiration year of the card.
	///Accepted values are 0-99 and 2000-2099.
	///</summary>
	///<param name="year">Expiry Year as an integer.</param>
	///<exception cref="nsoftware.core.ibq42ez">Thrown if the expiry year is invalid.</exception>
	public void SetExpYear( int year )
	{
		if( ( year >= 0 && year <= 99 ) || ( year >= 2000 && year <= 2099 ) )
		{
			expYear = year;
		} else {
			throw new ibq42ez( 505, ibq42d.a( "Card expiration year is invalid." ) );
		}
	}
	
	///<summary>Sets the track data, and sets all of the remaining class
	///members back to their initial values.</summary>
	///<param name="data">Track data.</param>
	public void SetTrackData( ibq42d data )
	{
		standardLength = 0;
		cardDescription = ibq42d.a(  ""  );
		digitCheckValid = false;
		expirationValid = false;
		cardNumber = ibq42d.a(  ""  );
		dataSource = 0;
		// Expiry is reset through the setters with 1 and 0, values they always accept, so this
		// never throws.
		this.SetExpMonth( 1 );
		this.SetExpYear( 0 );
		cardholderName = ibq42d.a(  ""  );
		trackData = data;
	}

	///<summary>Resets all members to their initial values.</summary>
	public void Reset()
	{
		standardLength = 0;
		cardDescription = ibq42d.a(  ""  );
		digitCheckValid = false;
		expirationValid = false;
		cardNumber = ibq42d.a(  ""  );
		expMonth = 1;
		expYear = 0;
		trackData = ibq42d.a(  ""  );
		dataSource = 0;
		cardholderName = ibq42d.a(  ""  );
	}
	
	///<summary>Prepares the card for the next transaction: parses any track data,
	///strips the card number, looks up the card type and runs the expiration
	///and digit checks.</summary>
	public void Validate()
	{
		standardLength = 0;
		cardDescription = ibq42d.a( "" );
		digitCheckValid = false;
		expirationValid = false;
		dataSource = 0;
		cardholderName = ibq42d.a( "" );
		// Track data, when present, overwrites the card number and expiry set by hand.
		if( trackData.b() > 0 ) //track data was entered
		{
			ParseTrackData();
		}
		// Stripping runs after track parsing so a number taken from track data is checked the same
		// way; it throws 703 before any result flag is set.
		cardNumber = StripCardNumber( cardNumber );   //get rid of whitespace in credit card number
		TextBuffer description = new TextBuffer();
		standardLength = GetCardLength( cardNumber, description );
		cardDescription = description.GetText(); 
		try {
			// Each flag is set to true before its check so that an exception from the check leaves
			// it false.
			expirationValid = true;
			CheckExpiration( GetExpMonth(), GetExpYear() );
		} catch ( ibq42ez ) {
			expirationValid = false;
		}
		
		try {
			digitCheckValid = true;
			CheckLuhn( cardNumber );
		} catch ( ibq42ez ) {
			digitCheckValid = false;
		}
		
		// The order of these checks sets which error wins: a digit failure is reported ahead of
		// expiry, and expiry ahead of an unknown card type.
		if ( !digitCheckValid )
		{
			throw new ibq42ez(  504, ibq42d.a( "Digit check failed." ) );
		}
		
		if ( !expirationValid )
		{
			throw new ibq42ez(  506, ibq42d.a( "Card is expired." ) );
		}
		
		if ( standardLength == 0 )
		{
			throw new ibq42ez( 704, ibq42d.a( "Unknown credit card type." ) );
		}
	}

	///<summary>Fills in values of the card based on the given track data.
	///A given track 1 is formatted:
	///"%B5105105105105100^CARDEE/CARD        ^06040123456789112233?;5105105105105100=0604123456781?5C0E", for example.
	///Anything from ';' on is dropped; the leading '%' may or may not be present.
	///The card number, cardholder name and expiration date are stored.
	///
	///The track 2 is formated: ";5105105105105100=06041213456789012112?", for example. 
	///Note that the first character may or may not be present.
	///</summary> 
	public void ParseTrackData()
	{
		// Whitespace is trimmed first so the leading character below selects the track format
		// correctly.
		trackData = trackData.a(); //Make sure we don't get tainted by whitespace... 
		
		if ( trackData.b() == 0 ) //... and the string isn't empty.
		{
			return;
		}
		
		int start;
		int end;
		switch ( trackData.b( 0 ) )
		{
		case '%': //fall through to case 'B' for track 1: 
		case 'B':
			// Anything from ';' on is cut off, so a combined track 1 and track 2 read keeps only
			// the track 1 part.
			if( trackData.b( ';' ) != -1 )
			{
				trackData = ibq42d.a( trackData.a( 0, trackData.b( ';' ) ) ); //eliminate anything after ';'
			}
			try {
				// Skips the '%' and 'B' prefix; when the string starts with 'B' without '%', only
				// that one character is skipped.
				start =  ( trackData.b( 1 ) == 'B' ? 2 : 1 );
				end = trackData.b( '^' );
				cardNumber = ibq42d.a( ( trackData.a( start, end ) ) );
				start = end + 1;
				end = trackData.b( '^', start );
				cardholderName = ibq42d.a( ( trackData.a( start, end ).Trim() ) ); //trim off whitespace in cardholder name.
				start = end + 1;
				// The expiry field is YYMM, year first, e.g. "0604" gives year 6 and month 4.
				this.SetExpYear( int.Parse( trackData.a( start, start + 2 ) ) );
				this.SetExpMonth( int.Parse( trackData.a( start + 2, start + 4 ) ) );
				dataSource = Track1Source;
			}
			catch ( ibq42ez error )
			{
				// Range errors from the expiry setters are rethrown unchanged so they keep code
				// 505 and are not reported as corrupt track data.
				throw error;
			}
			catch ( System.Exception )
			{
				// Missing separators or non-numeric expiry digits surface here as parse or range
				// failures and become error 705.
				throw new ibq42ez( 705, ibq42d.a( "Corrupt Track1 data." ) );
			}
			break;
		case '0':
		case '1':
		case '2':
		case '3':
		case '4':
		case '5':
		case '6':
		case '7':
		case '8':
		case '9':
		// Track 2 may start with its ';' sentinel or directly with the first digit of the card
		// number.
		case ';':
			try {
				start = ( trackData.b( 0 ) == ';' ? 1 : 0 );
				// The card number runs up to '='; the four characters after it are the YYMM
				// expiry.
				end = trackData.b( '=' );
				cardNumber = ibq42d.a( ( trackData.a( start, end ) ) );
				start = end + 1;
				this.SetExpYear( int.Parse( trackData.a( start, start + 2 ) ) );
				this.SetExpMonth( int.Parse( trackData.a( start + 2, start + 4 ) ) );
				dataSource = Track2Source;
			}
			catch ( ibq42ez error )
			{
				throw error;
			}
			catch ( System.Exception )
			{
				throw new ibq42ez( 705, ibq42d.a( "Corrupt Track2 data." ) );
			}
			break;
		default:
			throw new ibq42ez( 705, ibq42d.a( "Unknown track data format." ) );
		}
	}
	
	
	
	public CreditCard()
	{
	}

	


	
	ibq42d
	cardNumber = ibq42d.a( ( "" ) );   
	
	int
	expMonth = 1, 
	expYear = 0;
	
	ibq42d
	trackData = ibq42d.a( "" );   
	
	int standardLength = 0;
	
	ibq42d
	cardDescription = ibq42d.a( "" );   
	
	bool
	digitCheckValid = false, 
	expirationValid = false; 
	
	int dataSource = 0;
	
	ibq42d
	cardholderName = ibq42d.a( "" );   
}
}
