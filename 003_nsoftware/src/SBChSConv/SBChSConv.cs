/*
 * Declares the charset enumeration callback, converter line and UTF-7 state enums, and the
 * delegate that registers a charset library.
 */
namespace SBChSConv
{
	using System;
	using SBChSConvBase;
	using SBConstants;
	using SBUtils;
	using SBChSUnicodeDecomposition;

	/// <summary>
	/// Stop is ref, so a handler can end the enumeration early.
	/// </summary>
	public delegate void TEnumCharsetsProc(String Category, String Description, String Name, String Aliases, Object UserData, ref Boolean Stop);

	public enum TPlConverterLineState
	{
		lsStarted = 0,
		lsFinished = 1
	}

	public enum TPlUTF7State
	{
		usDirect = 0,
		usBase64 = 1,
		usShift = 2
	}

	/// <summary>
	/// Internal, so charset libraries register only from inside this assembly, through the supplied
	/// registration procedure.
	/// </summary>
	internal delegate void TRegisterCharsetLibrary(TCharsetLibraryRegProc RegistrationProc);
	
}
