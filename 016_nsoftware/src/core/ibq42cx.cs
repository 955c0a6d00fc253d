using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
/// <summary>
/// Exception carrying a numeric error code, a message and an optional detail string; the constants
/// below are the codes it can hold.
/// </summary>
internal class ibq42cx : ibq42ez
{
  public const int aoi = 0; // No error.
  public const int aoj = 101; // String too long.
  public const int c = 102; // Tax identity must be in format ##-#######.
  public const int d = 103; // Invalid date format.
  public const int e = 104; // Invalid value for enumerated field.
  public const int f = 105; // Invalid integer.
  public const int g = 106; // Invalid dollar amount.
  public const int h = 107; // Invalid boolean value (must be 'true' or 'false').
  public const int i = 108; // Invalid number.
  public const int j = 109; // Valid US address with City, State, Zip must be specified for 1099 Vendors.
  public const int k = 110; // Bad string format.
  public const int l = 111;
  public const int m = 112;
  public const int n = 141;
  public const int o = 161;
  public const int p = 162;
  public const int q = 163;
  public const int r = 181;
  public const int s = 201; // Required field unspecified.
  public const int t = 211;
  public const int u = 301; // Array line count must be nonnegative.
  public const int v = 302; // Array index out of bounds.
  public const int w = 303; // Invalid field index.
  public const int x = 304; // Unknown query field.
  public const int y = 401; // Field not accessible as a special field.
  public const int z = 402; // Write access attempted of readonly field.
  public const int aa = 403; // Read access attempted of writeonly field.
  public const int ab = 421;
  public const int ac = 451;
  public const int ad = 501; // Only one of BalanceMinimum and BalanceMaximum may be specified.
  public const int ae = 511;
  public const int af = 601; // Could not access QuickBooks.
  public const int ag = 602; // Could not open specified file.
  public const int ah = 603; // The version of QuickBooks currently being used is not supported.
  public const int ai = 604; // QuickBooks has not been installed properly.
  public const int aj = 605; // The specified file was of an incorrect version.
  public const int ak = 606; // Could not start QuickBooks.
  public const int al = 607; // QuickBooks is open in a mode different than the one requested.
  public const int am = 608; // QuickBooks cannot currently be accessed.
  public const int an = 609; // An application name must be specified.
  public const int ao = 610; // A file name must be specified if one is not currently open in QuickBooks.
  public const int ap = 611; // Access denied
  public const int aq = 612; // QuickBooks is busy and cannot open your application in the mode requested.
  public const int ar = 613; // A company file must be open for this operation.
  public const int @as = 651; // Authentication failed
  public const int at = 652; // Access not authorized
  public const int au = 653; // Session authentication is required before connecting
  public const int av = 654; // Unsupported signon version
  public const int aw = 655; // An internal QuickBooksOnline error has occurred.
  public const int ax = 699; // The connection to QuickBooks has failed for an unknown reason.
  public const int ay = 701; // QuickBooks does not have a record of the specified message.
  public const int az = 702; // The object requested does not exist in QuickBooks.
  public const int a0 = 751;
  public const int a1 = 752; // Invalid value for QBXMLVersion.
  public const int a2 = 801;
  public const int a3 = 802;
  public const int aok = 803;
  public const int a5 = 804;
  public const int a6 = 805;
  public const int a7 = 807;
  public const int a8 = 808;
  public const int a9 = 809;
  public const int ba = 810;
  public const int bb = 811;
  public const int bc = 812;
  public const int bd = 813;
  public const int be = 814;
  public const int bf = 815;
  public const int bg = 816;
  public const int bh = 817;
  public const int bi = 818;
  public const int bj = 819;
  public const int bk = 820;
  public const int bl = 821;
  public const int bm = 822;
  public const int bn = 823;
  public const int bo = 824;
  public const int bp = 899;
  public const int bq = 850;
  public const int br = 851;
  public const int bs = 861;
  public const int bt = 862;
  public const int bu = 871;
  public const int bv = 880;
  public const int bw = 881;
  public const int bx = 901;
  public const int by = 902;
  public const int bz = 903;
  public const int b0 = 904;
  /// <summary>
  /// Default code given by the constructors that take no explicit code.
  /// </summary>
  public const int b1 = 999;
  public const int b2 = 1000;
  public const int b3 = 2020;
  public const int b4 = 3231;

  /// <summary>
  /// Maps a status code returned by the accounting package to this library's code. Several package
  /// codes fold into one (3130 and 3140 both give 808), and any code not listed, including 0, falls
  /// through to 899.
  /// </summary>
  internal static int b(int statusCode)
  {
    switch (statusCode)
    {
      case 1000: return a2;
      case 1010: return a3;
      case 2000: return @as;
      case 2010: return at;
      case 2020: return au;
      case 2030: return av;
      case 2040: return aw;
      case 3000: return aok;
      case 3090: return a5;
      case 3100: return a6;
      // A package status of 3101 is reported as the local invalid dollar amount code 106, not a
      // code in the 800 range.
      case 3101: return g;
      case 3120: return a7;
      case 3130:
      case 3140: return a8;
      case 3170: return bj;
      case 3175: return a9;
      case 3180: return ba;
      case 3200: return bb;
      case 3205: return bc;
      case 3220: return bd;
      case 3231: return be;
      case 3240: return bf;
      case 3250: return bg;
      case 3260: return bh;
      case 3280: return bi;
      default: return bp;
    }
  }

  /// <summary>
  /// Returns the standard message for a library code. Codes without a fixed text here, including
  /// those in the 800 range, get "Unknown.".
  /// </summary>
  internal static j2cs.ibq42d a(int code)
  {
    switch (code)
    {
      case 0: return j2cs.ibq42d.a("No error.");
      case 101: return j2cs.ibq42d.a("String too long.");
      case 102: return j2cs.ibq42d.a("Tax identity must be in format ##-#######. (If working with " +
                  "the Canadian edition please set QBXMLVersion first.)");
      case 103: return j2cs.ibq42d.a("Invalid date format.");
      case 104: return j2cs.ibq42d.a("Invalid value for enumerated field.");
      case 105: return j2cs.ibq42d.a("Invalid integer.");
      case 106: return j2cs.ibq42d.a("Invalid dollar amount.");
      case 107: return j2cs.ibq42d.a("Invalid boolean value (must be 'true' or 'false').");
      case 108: return j2cs.ibq42d.a("Invalid number.");
      case 109: return j2cs.ibq42d.a("Valid US address with City, State, Zip must be specified for 1099 Vendors.");
      case 110: return j2cs.ibq42d.a("Bad string format.");
      case 201: return j2cs.ibq42d.a("Required field unspecified.");
      case 301: return j2cs.ibq42d.a("Array line count must be nonnegative.");
      case 302: return j2cs.ibq42d.a("Array index out of bounds.");
      case 303: return j2cs.ibq42d.a("Invalid field index.");
      case 304: return j2cs.ibq42d.a("Unknown query field.");
      case 401: return j2cs.ibq42d.a("Field not accessible as a special field.");
      case 402: return j2cs.ibq42d.a("Write access attempted of readonly field.");
      case 403: return j2cs.ibq42d.a("Read access attempted of writeonly field.");
      case 501: return j2cs.ibq42d.a("Only one of BalanceMinimum and BalanceMaximum may be specified.");
      case 601: return j2cs.ibq42d.a("Could not access QuickBooks.");
      case 602: return j2cs.ibq42d.a("Could not open specified file.");
      case 603: return j2cs.ibq42d.a("The version of QuickBooks currently being used is not supported.");
      case 604: return j2cs.ibq42d.a("QuickBooks has not been installed properly.");
      case 605: return j2cs.ibq42d.a("The specified file was of an incorrect version.");
      case 606: return j2cs.ibq42d.a("Could not start QuickBooks.");
      case 607: return j2cs.ibq42d.a("QuickBooks is open in a mode different than the one requested.");
      case 608: return j2cs.ibq42d.a("QuickBooks cannot currently be accessed.");
      case 609: return j2cs.ibq42d.a("An application name must be specified.");
      case 610: return j2cs.ibq42d.a("A file name must be specified if one is not currently open in QuickBooks.");
      case 611: return j2cs.ibq42d.a("Access denied.");
      case 612: return j2cs.ibq42d.a("QuickBooks is busy and cannot open your application in the mode requested.");
      case 613: return j2cs.ibq42d.a("A company file must be open for this operation.");
      case 699: return j2cs.ibq42d.a("The connection to QuickBooks has failed for an unknown reason.");
      case 701: return j2cs.ibq42d.a("QuickBooks does not have a record of the specified message.");
      case 702: return j2cs.ibq42d.a("The object requested does not exist in QuickBooks.");
      case 651: return j2cs.ibq42d.a("Authentication failed.");
      case 652: return j2cs.ibq42d.a("Access not authorized.");
      case 653: return j2cs.ibq42d.a("Session authentication is required before connecting.");
      case 654: return j2cs.ibq42d.a("Unsupported signon version.");
      case 655: return j2cs.ibq42d.a("An internal QuickBooks Online error has occurred.");
      default:
        // Code 0 is already matched by its case above, so this branch only ever yields "Unknown.".
        if (code == aoi) { return j2cs.ibq42d.a("No error."); } else { return j2cs.ibq42d.a("Unknown."); }
    }
  }

  /// <summary>
  /// Extra detail text, left empty unless the four-argument constructor supplies it.
  /// </summary>
  internal j2cs.ibq42d b5 = j2cs.ibq42d.a("");

  public ibq42cx() : base(j2cs.ibq42d.a("Unknown."))
  {
    base.g = b1;
  }

  public ibq42cx(j2cs.ibq42d message ) : base(message)
  {
    base.g = b1;
  }

  public ibq42cx(int code, j2cs.ibq42d message ) : base(message)
  {
    base.g = code;
  }

  public ibq42cx(int code, j2cs.ibq42d message, j2cs.ibq42d detail ) : base(message)
  {
    base.g = code;
	b5 = detail;
  }
  public ibq42cx(int code ) : base(a(code))
  {
    base.g = code;
  }

  public j2cs.ibq42d a() {
    return b5;
  }

  public override int a4() {
    return base.g;
  }

  public override j2cs.ibq42d dx() {
    return base.h;
  }

  /// <summary>
  /// The cause is not stored; only the fixed text and code 700 survive.
  /// </summary>
  public ibq42cx(System.Exception cause ) : base(j2cs.ibq42d.a("System error"))
  {
    base.g = 700;
  }
}

}
