/*
 * Gathers the shared separator and line-ending constants as chars, bytes and strings, plus helpers
 * that report the host's newline, runtime major version, OS family and OS major version.
 */
using System;

namespace KerberosClient
{
  internal class EnvironmentInfo {

	// static constants
	public static byte[] EmptyBytes = new byte[0];
	public static char[] EmptyChars = new char[0];
	// chars
	public const string EmptyString = "";
	public const char CarriageReturn = '\r';
	public const char LineFeed = '\n';
	public const char Space = ' ';
	public const char Tab = '\t';
	public const char Colon = ':';
	// bytes
	public const byte CarriageReturnByte = 13;
	public const byte LineFeedByte = 10;
	public const byte SpaceByte = 32;
	public const byte TabByte = 9;
	public const byte ColonByte = 58;
	// strings
	public static string CarriageReturnString = Convert.ToString(CarriageReturn);
	public static string LineFeedString = Convert.ToString(LineFeed);
	public static string ColonString = Convert.ToString(Colon);
	/// <summary>
	/// Always CR followed by LF, whatever the host; NewLine below follows the platform instead.
	/// </summary>
	public static string NewLineString = CarriageReturnString + LineFeedString;
	public static byte[] CarriageReturnBytes = new byte[]{CarriageReturnByte};			// <CR>
	public static byte[] LineFeedBytes = new byte[]{LineFeedByte};			// <LF>
	public static byte[] SpaceBytes = new byte[]{SpaceByte};			// <SPACE>
	public static byte[] TabBytes = new byte[]{TabByte};			// <TAB>
	public static byte[] CrLfBytes = new byte[]{CarriageReturnByte,LineFeedByte};		// <CRLF>
	/// <summary>
	/// Two CRLFs in a row, which is a CRLF-terminated line followed by an empty line.
	/// </summary>
	public static byte[] DoubleCrLfBytes = new byte[]{CarriageReturnByte,LineFeedByte,CarriageReturnByte,LineFeedByte};	// <CRLF><CRLF>
	// backslash
	public const string BackslashString = "\\";
	// others
	public static string NewLine = GetNewLine();
	/// <summary>
	/// Static initializers run in textual order, so this must stay below NewLine or it would read
	/// the field before it is set.
	/// </summary>
	public static byte[] NewLineBytes = TextUtil.GetBytes(NewLine);
	public static string RuntimeTag = GetRuntimeTag();

	public static string GetNewLine() {
		return Environment.NewLine;
	}
	public static string GetRuntimeTag() {
		// For example, runtime version 8.0 yields "DN8".
		return "DN"+Environment.Version.Major.ToString();
	}
        public static string GetPlatformName() {
            // Any OS that is neither Windows nor macOS gets the Linux/Unix label.
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                return ".NET (Windows)";
            else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                return ".NET (macOS)";
            else 
                return ".NET (Linux/Unix)";
        }
        public static int GetOsMajorVersion(){
            // Only the major part is returned, so minor and build numbers are dropped.
            return Environment.OSVersion.Version.Major;            
        }
  }
}
