/*
 * Builds PDF encoding dictionaries and adds font-related objects to a document as indirect
 * objects. TElPDFCustomFontObject keeps an object number and generation number that start at zero.
 * AddToDocument asks the subclass for its dictionary through CreateDict and hands both numbers by
 * ref to Doc.CreateIndirectObject. TElPDFEncoding keeps one glyph-name slot for each of 256
 * character codes. It writes only the filled slots, grouped into runs, as a Differences array.
 */
using System;

using SBBaseClasses;
using SBPDFCore;

namespace Pdf
{
/// <summary>
/// A base class for the font-engine classes.
/// </summary>
public abstract class TElPDFCustomFontObject	: TSBDisposableBase
{
	// Fields
	/// <summary>ObjNum holder field.</summary>
	protected internal int FObjNum;
	/// <summary>GenNum holder field.</summary>
	protected internal int FGenNum;

	/// <summary>
	/// Called again on every AddToDocument, so each call builds a fresh dictionary.
	/// </summary>
	protected internal abstract TElPDFDictionary CreateDict(TElPDFDocument Doc);

	protected internal TElPDFIndirect AddToDocument(TElPDFDocument Doc)
	{
		var dict = CreateDict(Doc);
		// Both numbers are passed by ref, so any values CreateIndirectObject sets stay on this
		// object for later references.
		TElPDFIndirect result = Doc.CreateIndirectObject(dict, ref FObjNum, ref FGenNum);
		return result;
	}

	/// <summary>
	/// Class constructor.
	/// </summary>
	public TElPDFCustomFontObject() : base()
	{
		// Zero means not yet added. TElPDFSimpleFont.CreateFontDict tests FObjNum == 0 to decide
		// whether to call AddToDocument before writing a reference.
		FObjNum = 0;
		FGenNum = 0;
	}
}
	
public class TElPDFEncoding	: TElPDFCustomFontObject
{

	// Fields
	/// <summary>BaseEncoding holder field.</summary>
	protected internal string FBaseEncoding;
	/// <summary>Differences holder field.</summary>
	protected internal string[] FDifferences;

	// Methods
	/// <summary>Creates an encoding dictionary</summary>
	protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc)
	{
		TElPDFArray a;
		bool b;

		var result = new TElPDFDictionary(Doc.FPDFFile);
		SBPDFCore.__Global.AddNameObjectToDictionary(result, "Type", "Encoding");
		string tempStr1 = FBaseEncoding;
		int tempLen1;
		if (tempStr1 != null)
			tempLen1 = tempStr1.Length;
		else
			tempLen1 = 0;
			
		// A null BaseEncoding counts as empty, and the key is left out.
		if (tempLen1 > 0)
			SBPDFCore.__Global.AddNameObjectToDictionary(result, "BaseEncoding", FBaseEncoding);
		b = false;
		string[] tempArr1 = FDifferences;
		int tempLen2;
		if (tempArr1 != null)
			tempLen2 = ((Array)tempArr1).Length;
		else
			tempLen2 = 0;
			
		// The first pass only looks for any non-empty name. If none is found, no Differences key
		// is written at all.
		for (int stop1 = tempLen2 - 1, i1 = 0; (stop1 >= 0) ? (i1 <= stop1) : (i1 >= stop1); i1 += (stop1 >= 0) ? 1 : -1)
		{
			string tempStr2 = FDifferences[i1];
			int tempLen3;
			if (tempStr2 != null)
				tempLen3 = tempStr2.Length;
			else
				tempLen3 = 0;
				
			if (tempLen3 > 0)
			{
				b = true;
				break;
			}
		}
		if (b)
		{
			a = new TElPDFArray(Doc.FPDFFile);
			// Here b is reused to mean "inside a run of consecutive filled codes".
			b = false;
			string[] tempArr2 = FDifferences;
			int tempLen4;
			if (tempArr2 != null)
				tempLen4 = ((Array)tempArr2).Length;
			else
				tempLen4 = 0;
				
			for (int stop2 = tempLen4 - 1, i2 = 0; (stop2 >= 0) ? (i2 <= stop2) : (i2 >= stop2); i2 += (stop2 >= 0) ? 1 : -1)
			{
				string tempStr3 = FDifferences[i2];
				int tempLen5;
				if (tempStr3 != null)
					tempLen5 = tempStr3.Length;
				else
					tempLen5 = 0;
					
				if (tempLen5 > 0)
				{
					if (!b)
					{
						// Only the first name of a run is preceded by its code. For example, names
						// at codes 65, 66 and 70 give [65 /a /b 70 /c].
						SBPDFCore.__Global.AddIntObjectToArray(a, i2);
						b = true;
					}
					// An empty or null slot ends the current run, so the next name starts a new
					// run with its own code.
					SBPDFCore.__Global.AddNameObjectToArray(a, FDifferences[i2]);
				}
				else
					b = false;
			}
			result.Add("Differences", a);
		}
		return result;
	}

	/// <summary>Returns a name of character, replacing character code Index.</summary>
	protected internal string GetDifference(int Index)
	{
		string result;
		// Index must lie in 0..Length-1, which is 0..255 as the constructor builds the table. Any
		// other value, or a null table, throws.
		if (Index >= 0 && FDifferences != null && Index < FDifferences.Length)
			result = FDifferences[Index];
		else
			throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
		return result;
	}

	/// <summary>Sets a character name for character code Index</summary>
	protected internal void SetDifference(int Index, string Name)
	{
		if (Index >= 0 && FDifferences != null && Index < FDifferences.Length)
			FDifferences[Index] = Name;
		else
			throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
	}
	
	
	public TElPDFEncoding() : base()
	{
		FBaseEncoding = SBStrUtils.__Global.EmptyString;
		// Null entries count as empty slots when the dictionary is written.
		FDifferences = new string[256];
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FDifferences);
		SBUtils.__Global.ReleaseString(ref FBaseEncoding);
		base.Destroy();
	}

	/// <summary>The encoding to which Differences are being applied.</summary>
	public string BaseEncoding
	{
		get
		{
			return FBaseEncoding;
		}
		set
		{
			FBaseEncoding = value;
		}
	}
	/// <summary>Returns or sets a char name for character code.</summary>
	[System.Runtime.CompilerServices.IndexerName("Differences")]
	public string this[int Index]
	{
		get
		{
			return GetDifference(Index);
		}
		set
		{
			SetDifference(Index, value);
		}
	}
}

}
