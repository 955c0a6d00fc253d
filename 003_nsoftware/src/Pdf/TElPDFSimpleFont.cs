using System;

using SBBaseClasses;
using SBPDFCore;

namespace Pdf
{

/// <summary>
/// A class for representing simple fonts.
/// </summary>
public class TElPDFSimpleFont	: TElPDFCustomFont
{

	// Fields
	/// <summary>Encoding holder field.</summary>
	protected internal string FEncoding;
	/// <summary>EncodingObject holder field.</summary>
	protected internal TElPDFEncoding FEncodingObject;
	/// <summary>FontName holder field.</summary>
	protected internal string FFontName;
	/// <summary>FontDescriptor holder field.</summary>
	protected internal TElPDFFontDescriptor FFontDescriptor;
	/// <summary>FirstChar holder field.</summary>
	protected internal int FFirstChar;
	/// <summary>LastChar holder field.</summary>
	protected internal int FLastChar;
	/// <summary>Widths holder field.</summary>
	protected internal int[] FWidths;

	// Methods
	/// <summary>Create font dictionary</summary>
	protected internal override TElPDFDictionary CreateFontDict(TElPDFDocument Doc)
	{
		// Widths are written as PDF reals even though they are held as integers.
		TElPDFArray a;
		TElPDFReal b;

		// Starts from the dictionary built by the base font class and adds simple-font keys; empty
		// or null values are skipped rather than written.
		var result = base.CreateFontDict(Doc);
		string tempStr1 = FFontName;
		int tempLen1;
		if (tempStr1 != null)
			tempLen1 = tempStr1.Length;
		else
			tempLen1 = 0;
			
		if (tempLen1 > 0)
			SBPDFCore.__Global.AddNameObjectToDictionary(result, "Name", FFontName);
		// An encoding object takes precedence over the Encoding name; when the object is set, the
		// name is never written.
		if (FEncodingObject != null)
		{
			// An object number of 0 means it has not been written yet, so it is added now. This
			// gives it a number to reference, and an object shared by several fonts is written
			// only once.
			if (FEncodingObject.FObjNum == 0)
				FEncodingObject.AddToDocument(Doc);
			SBPDFCore.__Global.AddReferenceToDictionary(result, "Encoding", Doc.CreateReference(FEncodingObject.FObjNum, FEncodingObject.FGenNum));
		}
		else
		{
			string tempStr2 = FEncoding;
			int tempLen2;
			if (tempStr2 != null)
				tempLen2 = tempStr2.Length;
			else
				tempLen2 = 0;
				
			if (tempLen2 > 0)
				SBPDFCore.__Global.AddNameObjectToDictionary(result, "Encoding", FEncoding);
		}
		if (FFontDescriptor != null)
		{
			// Same write-once rule as the encoding object: added on first use, then only
			// referenced.
			if (FFontDescriptor.FObjNum == 0)
				FFontDescriptor.AddToDocument(Doc);
			SBPDFCore.__Global.AddReferenceToDictionary(result, "FontDescriptor", Doc.CreateReference(FFontDescriptor.FObjNum, FFontDescriptor.FGenNum));
		}
		// FirstChar and LastChar are written as a pair, and only if either is nonzero; both at 0
		// leaves both out.
		if (FFirstChar > 0 || FLastChar > 0)
		{
			SBPDFCore.__Global.AddIntObjectToDictionary(result, "FirstChar", FFirstChar);
			SBPDFCore.__Global.AddIntObjectToDictionary(result, "LastChar", FLastChar);
		}
		int[] tempArr1 = FWidths;
		int tempLen3;
		if (tempArr1 != null)
			tempLen3 = ((Array)tempArr1).Length;
		else
			tempLen3 = 0;
			
		if (tempLen3 > 0)
		{
			a = new TElPDFArray(Doc.FPDFFile);
			// Entries are separated by a single space and the array ends with CRLF, for example
			// "[500 600 700]" followed by a newline.
			a.Between = (byte[])SBConstants.__Global.SpaceByteArray;
			a.After = (byte[])SBConstants.__Global.CRLFByteArray;
			a.Before = (byte[])SBUtils.__Global.EmptyArray();
			int[] tempArr2 = FWidths;
			int tempLen4;
			if (tempArr2 != null)
				tempLen4 = ((Array)tempArr2).Length;
			else
				tempLen4 = 0;
				
			for (int stop1 = tempLen4 - 1, i1 = 0; (stop1 >= 0) ? (i1 <= stop1) : (i1 >= stop1); i1 += (stop1 >= 0) ? 1 : -1)
			{
				b = new TElPDFReal(Doc.FPDFFile);
				b.IntValue = FWidths[i1];
				// Clears the element's own trailing bytes so the array's Between setting alone
				// spaces the items.
				b.After = (byte[])SBUtils.__Global.EmptyArray();
				a.Add(b);
			}
			result.Add("Widths", a);
		}
		return result;
	}


	/// <summary>
	/// Defaults describe a Type1 Helvetica font with no encoding, descriptor, character range or
	/// widths.
	/// </summary>
	public TElPDFSimpleFont() : base()
	{
		FSubtype = "Type1";
		FBaseFont = "Helvetica";
		FEncoding = SBStrUtils.__Global.EmptyString;
		FFontName = SBStrUtils.__Global.EmptyString;
		FEncodingObject = null;
		FFontDescriptor = null;
		FFirstChar = 0;
		FLastChar = 0;
		SBUtils.__Global.SetLength(ref FWidths, 0);
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FEncoding);
		SBUtils.__Global.ReleaseString(ref FFontName);
		SBUtils.__Global.ReleaseArray(ref FWidths);
		// The encoding object and font descriptor are only dropped, not freed here; this class
		// does not dispose them.
		FEncodingObject = null;
		FFontDescriptor = null;
		base.Destroy();
	}

	/// <summary>
	/// The name of the font's character encoding, used when no EncodingObject is set.
	/// </summary>
	public string Encoding
	{
		get
		{
			return FEncoding;
		}
		set
		{
			FEncoding = value;
		}
	}
	/// <summary>
	/// An object, defining an encoding for the font, or NULL if the Encoding name is used.
	/// </summary>
	public TElPDFEncoding EncodingObject
	{
		get
		{
			return FEncodingObject;
		}
		set
		{
			FEncodingObject = value;
		}
	}
	/// <summary>
	/// A font descriptor, or NULL if none is written.
	/// </summary>
	public TElPDFFontDescriptor FontDescriptor
	{
		get
		{
			return FFontDescriptor;
		}
		set
		{
			FFontDescriptor = value;
		}
	}
	/// <summary>
	/// The name of the font.
	/// </summary>
	public string FontName
	{
		get
		{
			return FFontName;
		}
		set
		{
			FFontName = value;
		}
	}
	/// <summary>
	/// The first character code defined in the font's Widths array.
	/// </summary>
	public int FirstChar
	{
		get
		{
			return FFirstChar;
		}
		set
		{
			FFirstChar = value;
		}
	}
	/// <summary>
	/// The last character code defined in the font's Widths array.
	/// </summary>
	public int LastChar
	{
		get
		{
			return FLastChar;
		}
		set
		{
			FLastChar = value;
		}
	}
	/// <summary>
	/// An array of glyph widths for each character, starting with the FirstChar one.
	/// </summary>
	public int[] Widths
	{
		get
		{
			return FWidths;
		}
		set
		{
			FWidths = value;
		}
	}
}

}
