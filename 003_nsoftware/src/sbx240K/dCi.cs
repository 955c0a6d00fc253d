/*
 * Converts between algorithm names, numeric codes and lengths with fixed lookup tables, and adds a
 * few small integer mappings. gD turns a name into a code, and gK and gH turn that code back into
 * a name or a length. The codes gD returns are the decimal forms of the hex cases in gK and gH:
 * 26113 is 0x6601, so gK(gD("DES")) gives "DES".
 */
namespace sbx240K
{
	/// <summary>
	///  
	///This class provides auxiliary functions for converting between encryption algorithm names, their numeric identifiers and key lengths.
	/// </summary>
	public class dCi
	{
		/// <summary>
		/// Tries each code in turn, matching the input against the string Qe.Wv gives for that code
		/// or against literal aliases. When nothing matches it returns 65535, which gK turns into
		/// "Unknown" and gH into 0.
		/// </summary>
		public static uint gD(string b) 
		{
			if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26113), true) || SBStrUtils.__Global.StringEquals(b, "DES", true) ) return 26113;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26115), true) || SBStrUtils.__Global.StringEquals(b, "3DES168", true) || SBStrUtils.__Global.StringEquals(b, "3DES", true) ) return 26115;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26121), true) || SBStrUtils.__Global.StringEquals(b, "3DES112", true) ) return 26121;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26126), true) || SBStrUtils.__Global.StringEquals(b, "AES128", true) ) return 26126;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26127), true) || SBStrUtils.__Global.StringEquals(b, "AES192", true) ) return 26127;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26128), true) || SBStrUtils.__Global.StringEquals(b, "AES256", true) ) return 26128;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26370), true) || SBStrUtils.__Global.StringEquals(b, "RC2", true) ) return 26370;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26400), true) || SBStrUtils.__Global.StringEquals(b, "BLOWFISH", true) ) return 26400;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26401), true) || SBStrUtils.__Global.StringEquals(b, "TWOFISH", true) ) return 26401;
			else if ( SBStrUtils.__Global.StringEquals(b, Qe.Wv(26625), true) || SBStrUtils.__Global.StringEquals(b, "RC4", true) ) return 26625;
			else return 65535;
		}
		
	   /// <summary>
	   /// Two codes, 0x6602 and 0x6702, both give "RC2", but gD only ever returns 0x6702 (26370)
	   /// for that name.
	   /// </summary>
	   public static string gK(uint b) {
		  switch (b) {
		     case 0x6601 : return "DES";
		     case 0x6602 : return "RC2";
		     case 0x6603 : return "3DES";
		     case 0x6609 : return "3DES112";
		     case 0x660e : return "AES128";
		     case 0x660f : return "AES192";
		     case 0x6610 : return "AES256";
		     case 0x6702 : return "RC2";
		     case 0x6720 : return "BLOWFISH";
		     case 0x6721 : return "TWOFISH";
		     case 0x6801 : return "RC4";
		  }
		
		  return "Unknown";
	   }
		
	   /// <summary>
	   /// Uses the same codes as gK. For example, 0x6609 ("3DES112") gives 128, and any unlisted
	   /// code gives 0.
	   /// </summary>
	   public static uint gH(uint b) {
		  switch (b) {
		     case 0x6601 : return 64;
		     case 0x6602 : return 64;
		     case 0x6603 : return 192;
		     case 0x6609 : return 128;
		     case 0x660e : return 128;
		     case 0x660f : return 192;
		     case 0x6610 : return 256;
		     case 0x6702 : return 64;
		     case 0x6720 : return 128;
		     case 0x6721 : return 128;
		     case 0x6801 : return 64;
		  }
		
		  return 0;
	   }
	   
	   /// <summary>
	   /// The mapping is inverted: true gives 0 and false gives 1.
	   /// </summary>
	   public static int gS(bool b) {
		  if ( b ) return 0;
		  else return 1;
	   }
		
	   /// <summary>
	   /// Maps 0, 2 and 3 to 0x1001, 0x1003 and 0x1004, and every other input, such as 1 or -1,
	   /// falls through to 0x1002. gn, gU and gm repeat this exact table.
	   /// </summary>
	   public static int go(int b) {
		  switch (b) {
		     case 0 : return 0x1001;
		     case 2 : return 0x1003;
		     case 3 : return 0x1004;
		  }
		  return 0x1002;
	   }
	   


	   public static int gn(int b) {
		  switch (b) {
		     case 0 : return 0x1001;
		     case 2 : return 0x1003;
		     case 3 : return 0x1004;
		  }
		  return 0x1002;
	   }

	   public static int gU(int b) {
		  switch (b) {
		     case 0 : return 0x1001;
		     case 2 : return 0x1003;
		     case 3 : return 0x1004;
		  }
		  return 0x1002;
	   }
		
	   public static int gm(int b) {
		  switch (b) {
		     case 0 : return 0x1001;
		     case 2 : return 0x1003;
		     case 3 : return 0x1004;
		  }
		  return 0x1002;
	   }
	}
}
