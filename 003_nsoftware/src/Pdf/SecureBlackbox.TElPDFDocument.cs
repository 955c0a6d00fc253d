/*
 * Holds helper structs for TElPDFDocument, a version-string parser, and two classes that convert
 * build data to and from a TElPDFDictionary. TElPDFBuildData writes the keys Name, Date, R,
 * PreRelease, OS, NonEFontNoWarn, TrustedMode and V, and TElPDFApplicationBuildData adds REx. Each
 * boolean has an IsSet flag, so it has three states: unset, true or false. CreateDict writes only
 * entries that are set or non-default. LoadFromDict, CopyTo and IsEmpty all rely on the same
 * defaults that Clear sets, so these four must change together.
 */
using System;

using SBBaseClasses;
using SBDictionary;
using SBLists;
using SBPDFCore;
using SBStrUtils;
using SBStringList;
using SBUtils;

namespace Pdf
{

	#region Auxiliary types

    public partial class TElPDFDocument : TSBControlBase
    {
		internal struct ProcessedDictionaryState
		{
			/// <summary>
			/// The processed objects, the dictionary and the owning document are bundled so they
			/// travel as one value.
			/// </summary>
			public ArrayList Processed;
			public TElPDFDictionary Dictionary;
			public TElPDFDocument Document;
		}

		internal struct CopyOptions
		{
			public bool IncludeStrings;
			public bool IncludeStreams;
			public TElPDFDocument Document;
		}

		internal struct CleanupState
		{
			public TElHashSet Processed;
			public ArrayList Removed;
			/// <summary>
			/// Changed lets the caller learn whether a pass removed or altered anything.
			/// </summary>
			public bool Changed;
			public TElPDFDocument Document;
		}

		internal struct AppearanceContext
		{
			public string SignerCaption;
			public string AlgorithmCaption;
			public string Header;
			public string AlgorithmInfo;
			public string[] SignerInfoLines;
			public string DateValue;
			public int EncodingCount;
			public uint[] EncodingDiff;
			public int FirstChar;
			public int WidgetRotate;
			public double WidgetHeight;
			public double WidgetWidth;
			public TElPDFObject AcroForm;
			public TElPDFObject Page;
			public TElPDFDocument Document;
		}

		internal struct VersionInfo
		{
			public string BaseVersion;
			public int ExtensionLevel;
			public bool DeveloperExtension;
			public string ExtensionRevision;
			public TElPDFDocument Document;
			public string URL;
		}


        #region Auxiliary routines

		/// <summary>
		/// Turns "major.minor" into major*100 plus a two-digit minor. For "1.7", minor 7 is below
		/// 10 and becomes 70, giving 170. "1.10" gives 110, and "2" with no dot gives 200. A
		/// non-numeric part throws and the result is 0.
		/// </summary>
		internal static int ParseVersion(ref TElPDFDocument.VersionInfo info, string s)
		{
			int i;
			int j = 0;
			i = SBStrUtils.__Global.StringIndexOf(s, '.');
			if (i < 0)
				j = SBStrUtils.__Global.StrToIntDef(s, 0) * 100;
			else
			{
				try
				{
					string tempVal5 = s;
					// If nothing follows the dot, as in "1.", the minor stays 0 and only the major
					// counts, giving 100.
					if (((tempVal5) != null ? (tempVal5).Length : 0) > i + 1)
						j = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(s, i + 1));
					// A single-digit minor is scaled so "1.7" ranks above "1.10"; two digits are
					// assumed to be the full minor.
					if (j < 10)
						j = j * 10;
					j = j + SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(s, 0, i - 0)) * 100;
				}
				catch (Exception)
				{
					j = 0;
				}
			}

			return j;
		}
		#endregion
    }
	#endregion

	#region Auxiliary types

	/// <summary>
	/// Adds an REx revision string to the base build-data fields and hooks it into every virtual
	/// step of the base class.
	/// </summary>
	public class TElPDFApplicationBuildData : TElPDFBuildData
	{
		protected internal string FRevisionNumberEx;

		#region Properties Methods

		public string RevisionNumberEx { get { return FRevisionNumberEx; } set { FRevisionNumberEx = value; } }

		#endregion

		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			TElPDFDictionary result = base.CreateDict(Doc);
			string tempVal3 = FRevisionNumberEx;
			// REx is omitted when the string is empty, so an empty value and an absent key read
			// back the same.
			if (((tempVal3) != null ? (tempVal3).Length : 0) > 0)
			{
				SBPDFCore.__Global.AddStringObjectToDictionary(result, "REx", SBPDFCore.__Global.EncodeTextString(FRevisionNumberEx), TPDFStringEncoding.seBinary);
			}
			return result;
		}

		protected internal override void LoadFromDict(TElPDFDictionary Dict)
		{
			// The base method calls the virtual Clear first, which resets FRevisionNumberEx before
			// it is read again below.
			base.LoadFromDict(Dict);
			FRevisionNumberEx = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "REx", false));
		}

		public TElPDFApplicationBuildData() : base()
		{
			FRevisionNumberEx = SBStrUtils.__Global.EmptyString;
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FRevisionNumberEx);
			base.Destroy();
		}
		public override void Clear()
		{
			base.Clear();
			FRevisionNumberEx = SBStrUtils.__Global.EmptyString;
		}
		public override void CopyTo(TElPDFBuildData DestData)
		{
			// The base call clears the destination and checks the overridden IsEmpty, so a source
			// holding only REx still gets copied.
			base.CopyTo(DestData);
			// REx reaches only destinations of this class; copying into a plain TElPDFBuildData
			// drops it.
			if (DestData is TElPDFApplicationBuildData)
				(DestData as TElPDFApplicationBuildData).FRevisionNumberEx = FRevisionNumberEx;
		}
		public override bool IsEmpty()
		{
			bool tempVal = base.IsEmpty();
			
                string tempVal2 = FRevisionNumberEx;
			// Empty only when the base fields are at their defaults and REx is blank.
			tempVal = tempVal && (((tempVal2) != null ? (tempVal2).Length : 0) == 0);
			
			return tempVal;
		}
	}

	#endregion

	#region Auxiliary types

	/// <summary>
	/// The date, numbers and module name count as set when they differ from their defaults. The
	/// booleans use explicit IsSet flags, since false is a meaningful value.
	/// </summary>
	public class TElPDFBuildData : TSBDisposableBase
	{
		protected internal string FModuleName;
		protected internal TElStringList FOSes;
		protected internal DateTime FBuildDate;
		protected internal int FRevisionNumber;
		protected internal int FMinVersionNumber;
		protected internal bool FPreRelease;
		protected internal bool FPreReleaseIsSet;
		protected internal bool FNonEFontNoWarn;
		protected internal bool FNonEFontNoWarnIsSet;
		protected internal bool FTrustedMode;
		protected internal bool FTrustedModeIsSet;

		#region Properties Methods

		public string ModuleName { get { return FModuleName; } set { FModuleName = value; } }

		public DateTime BuildDate { get { return FBuildDate; } set { FBuildDate = value; } }

		public int RevisionNumber { get { return FRevisionNumber; } set { FRevisionNumber = value; } }

		public int MinimumVersionNumber { get { return FMinVersionNumber; } set { FMinVersionNumber = value; } }

		public TElStringList OSes { get { return FOSes; } }

		public bool PreRelease { get { return FPreRelease; } set { SetPreRelease(value); } }

		/// <summary>
		/// Assigning false here leaves the stored value alone, but makes CreateDict omit the entry.
		/// The same holds for the other IsSet properties.
		/// </summary>
		public bool PreReleaseIsSet { get { return FPreReleaseIsSet; } set { FPreReleaseIsSet = value; } }

		public bool TrustedMode { get { return FTrustedMode; } set { SetTrustedMode(value); } }

		public bool TrustedModeIsSet { get { return FTrustedModeIsSet; } set { FTrustedModeIsSet = value; } }

		public bool NonEmbeddedFontsNoWarn { get { return FNonEFontNoWarn; } set { SetNonEFontNoWarn(value); } }

		public bool NonEmbeddedFontsNoWarnIsSet { get { return FNonEFontNoWarnIsSet; } set { FNonEFontNoWarnIsSet = value; } }

		#endregion

		/// <summary>
		/// Setting a value through this setter always marks it as explicitly set, even when it
		/// equals the default.
		/// </summary>
		protected internal void SetPreRelease(bool Value)
		{
			FPreRelease = Value;
			FPreReleaseIsSet = true;
		}

		protected internal void SetTrustedMode(bool Value)
		{
			FTrustedMode = Value;
			FTrustedModeIsSet = true;
		}

		protected internal void SetNonEFontNoWarn(bool Value)
		{
			FNonEFontNoWarn = Value;
			FNonEFontNoWarnIsSet = true;
		}

		protected internal virtual TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			TElPDFArray OSes;
			int i;

			TElPDFDictionary tempVal0 = new TElPDFDictionary(Doc.PDFFile);
			TElPDFDictionary Result = tempVal0;
			string tempVal1 = FModuleName;
			if (((tempVal1) != null ? (tempVal1).Length : 0) > 0)
				SBPDFCore.__Global.AddNameObjectToDictionary(Result, "Name", FModuleName);
			// Bit 2 of Doc.AssemblyOptions is passed to EncodePDFDate as its flag. An empty date
			// writes no Date key.
			if (!SBDateUtils.__Global.IsEmptyDateTime(FBuildDate))
				SBPDFCore.__Global.AddStringObjectToDictionary(Result, "Date", SBPDFCore.__Global.EncodeTextString(SBPDFCore.__Global.EncodePDFDate(FBuildDate, (2 & Doc.AssemblyOptions) == 2)), TPDFStringEncoding.seBinary);
			// R and V are written only when non-zero, so a stored zero cannot be told apart from a
			// missing key.
			if (FRevisionNumber != 0)
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, new string('R', 1), FRevisionNumber);
			if (FPreReleaseIsSet)
				SBPDFCore.__Global.AddBooleanObjectToDictionary(Result, "PreRelease", FPreRelease);
			// The OS key appears only when the list has entries, and each entry is written as a
			// PDF name.
			if (FOSes.Count > 0)
			{
				TElPDFArray tempVal6 = new TElPDFArray(Doc.PDFFile);
				OSes = tempVal6;
				int tempVal7 = FOSes.Count - 1;
				int tempForEndVar8 = tempVal7;
				for (i = 0; i <= tempForEndVar8; i++)
					SBPDFCore.__Global.AddNameObjectToArray(OSes, FOSes[i]);
				Result.Add("OS", OSes);
			}
			if (FNonEFontNoWarnIsSet)
				SBPDFCore.__Global.AddBooleanObjectToDictionary(Result, "NonEFontNoWarn", FNonEFontNoWarn);
			if (FTrustedModeIsSet)
				SBPDFCore.__Global.AddBooleanObjectToDictionary(Result, "TrustedMode", FTrustedMode);
			if (FMinVersionNumber != 0)
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, new string('V', 1), FMinVersionNumber);
			return Result;
		}

		protected internal virtual void LoadFromDict(TElPDFDictionary Dict)
		{
			TElPDFObject PDO;

			int i;
			// Clear runs first, so keys missing from Dict leave defaults rather than stale values.
			// A null Dict yields a cleared object.
			Clear();
			if (Dict == null)
				return;
			FModuleName = SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Name", "", false);
			FBuildDate = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Date", false)));
			FRevisionNumber = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, new string('R', 1), 0, false);
			FMinVersionNumber = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, new string('V', 1), 0, false);
			PDO = Dict.GetItemByName("PreRelease");
			// Only a real boolean object counts; an entry of another type leaves the default and
			// IsSet stays false.
			if (PDO is TElPDFBoolean)
			{
				FPreRelease = (PDO as TElPDFBoolean).Bool;
				FPreReleaseIsSet = true;
			}
			PDO = Dict.GetItemByName("NonEFontNoWarn");
			if (PDO is TElPDFBoolean)
			{
				FNonEFontNoWarn = (PDO as TElPDFBoolean).Bool;
				FNonEFontNoWarnIsSet = true;
			}
			PDO = Dict.GetItemByName("TrustedMode");
			if (PDO is TElPDFBoolean)
			{
				FTrustedMode = (PDO as TElPDFBoolean).Bool;
				FTrustedModeIsSet = true;
			}
			PDO = Dict.GetItemByName("OS");
			if (PDO is TElPDFArray)
			{
				TElPDFArray OSes = (PDO as TElPDFArray);
				int tempVal4 = (int)(OSes.Count - 1);
				int tempForEndVar5 = tempVal4;
				for (i = 0; i <= tempForEndVar5; i++)
				{
					PDO = OSes[i];
					// Array entries that are not names are skipped silently.
					if (PDO is TElPDFName)
						FOSes.Add((PDO as TElPDFName).Name);
				}
			}
		}

		public TElPDFBuildData() : base()
		{
			FModuleName = SBStrUtils.__Global.EmptyString;
			TElStringList tempVar0 = new TElStringList();
			FOSes = tempVar0;
			FBuildDate = SBDateUtils.__Global.EmptyDateTime();
			FRevisionNumber = 0;
			FMinVersionNumber = 0;
			FPreRelease = false;
			FPreReleaseIsSet = false;
			// NonEFontNoWarn defaults to true but stays unset, so it is not written until a value
			// is assigned.
			FNonEFontNoWarn = true;
			FNonEFontNoWarnIsSet = false;
			FTrustedMode = false;
			FTrustedModeIsSet = false;
		}

		public override void Destroy()
		{
			// The list goes through FreeAndNil via an object variable because the ref parameter
			// takes an object, and the result is then cast back.
			object tempObject = FOSes;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FOSes = (TElStringList)tempObject;
			SBUtils.__Global.ReleaseString(ref FModuleName);
			base.Destroy();
		}
		public virtual void Clear()
		{
			FOSes.Clear();
			FModuleName = SBStrUtils.__Global.EmptyString;
			FBuildDate = SBDateUtils.__Global.EmptyDateTime();
			FRevisionNumber = 0;
			FMinVersionNumber = 0;
			FPreRelease = false;
			FPreReleaseIsSet = false;
			FNonEFontNoWarn = true;
			FNonEFontNoWarnIsSet = false;
			FTrustedMode = false;
			FTrustedModeIsSet = false;
		}
		public virtual void CopyTo(TElPDFBuildData DestData)
		{			
			// The destination is cleared even when the source is empty, so CopyTo always
			// overwrites and never merges.
			DestData.Clear();
			if (IsEmpty())
				return;
			// The OS names are copied through the Text property, so the destination gets its own
			// list contents rather than a shared list.
			DestData.FOSes.Text = FOSes.Text;
			DestData.FModuleName = FModuleName;
			DestData.FBuildDate = FBuildDate;
			DestData.FRevisionNumber = FRevisionNumber;
			DestData.FMinVersionNumber = FMinVersionNumber;
			DestData.FPreRelease = FPreRelease;
			DestData.FPreReleaseIsSet = FPreReleaseIsSet;
			DestData.FNonEFontNoWarn = FNonEFontNoWarn;
			DestData.FNonEFontNoWarnIsSet = FNonEFontNoWarnIsSet;
			DestData.FTrustedMode = FTrustedMode;
			DestData.FTrustedModeIsSet = FTrustedModeIsSet;
		}
		public virtual bool IsEmpty()
		{

                string tempVal0 = FModuleName;
			// This mirrors the defaults in Clear and the constructor. A field given a new default
			// must be matched here, or CopyTo will skip or copy the wrong objects.
			bool result = (((tempVal0) != null ? (tempVal0).Length : 0) == 0) && (FOSes.Count == 0) && SBDateUtils.__Global.IsEmptyDateTime(FBuildDate) && (FRevisionNumber == 0) && (FMinVersionNumber == 0) && !FPreReleaseIsSet && !FNonEFontNoWarnIsSet && !FTrustedModeIsSet;
			return result;
		}
	}
	#endregion
}
