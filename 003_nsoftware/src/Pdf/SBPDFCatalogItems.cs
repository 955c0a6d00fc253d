/*
 * Builds PDF font dictionaries for CID-keyed fonts and the objects they point to.
 * TElPDFCustomFont.AddToDocument calls the virtual CreateFontDict. TElPDFCIDFont extends it with
 * references to a system-info object and a font descriptor, horizontal and vertical width arrays,
 * and a CID-to-GID mapping. The dictionary is then registered as an indirect object, and its
 * numbers are kept in FObjNum and FGenNum. The system-info and descriptor references are built
 * from those objects' FObjNum and FGenNum when the dictionary is made, so both need their numbers
 * assigned before this runs. Byte payloads (ToUnicode, CIDToGIDMap, CIDSet) are each written as a
 * compressed stream in its own indirect object.
 */
using System;
using SBBaseClasses;
using SBPDFCore;


namespace Pdf
{
	/// <summary>
	///  CIDFont.
	/// </summary>
	public class TElPDFCIDFont : TElPDFCustomFont
	{
		protected internal TElPDFCIDSystemInfo FCIDSystemInfo;
		
		protected internal TElPDFCIDFontDescriptor FFontDescriptor;
		
		/// <summary>
		/// Default width, written as DW only when greater than zero.
		/// </summary>
		protected internal int FDW;
		
		protected internal TElPDFMetricW FW;
		
		/// <summary>
		/// Default vertical metrics, written as DW2 only when the array holds exactly two values.
		/// </summary>
		protected internal int[] FDW2;
		
		protected internal TElPDFMetricW2 FW2;
		
		protected internal string FCIDToGIDMap;
		
		/// <summary>
		/// Raw mapping bytes; when non-empty they take precedence over the FCIDToGIDMap name.
		/// </summary>
		protected internal byte[] FCIDToGIDMapData;
		

		/// <summary>
		/// Starts from the base dictionary (Type, Subtype, BaseFont, optional ToUnicode) and adds
		/// each CID entry only when its field is set, so an unconfigured font gets none of them.
		/// </summary>
		protected internal override TElPDFDictionary CreateFontDict(TElPDFDocument Doc)
		{
			int objNum = 0;
			int genNum = 0;
			TElPDFDictionary dict = base.CreateFontDict(Doc);
			if (FCIDSystemInfo != null)
			{
				SBPDFCore.__Global.AddReferenceToDictionary(dict, "CIDSystemInfo", Doc.CreateReference(FCIDSystemInfo.FObjNum, FCIDSystemInfo.FGenNum));
			}
			if (FFontDescriptor != null)
			{
				SBPDFCore.__Global.AddReferenceToDictionary(dict, "FontDescriptor", Doc.CreateReference(FFontDescriptor.FObjNum, FFontDescriptor.FGenNum));
			}
			if (FDW > 0)
			{
				SBPDFCore.__Global.AddIntObjectToDictionary(dict, "DW", FDW);
			}
			if (FW.FCount > 0)
			{
				dict.Add("W", FW.CreateWidthArray(Doc));
			}
			// An array of any other length, including the empty one set by the constructor, is
			// skipped without error.
			if (FDW2 != null && FDW2.Length == 2)
			{
				TElPDFArray verticalMetrics = new TElPDFArray(Doc.FPDFFile);
				SBPDFCore.__Global.AddIntObjectToArray(verticalMetrics, FDW2[0]);
				SBPDFCore.__Global.AddIntObjectToArray(verticalMetrics, FDW2[1]);
				dict.Add("DW2", verticalMetrics);
			}
			if (FW2.FCount > 0)
			{
				dict.Add("W2", FW2.CreateWidthArray(Doc));
			}
			// The name form is used only when no mapping bytes are present; if both are set, the
			// name is ignored.
			if (FCIDToGIDMapData != null && FCIDToGIDMapData.Length > 0)
			{
				TElPDFStream mapStream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				mapStream.Stream = FCIDToGIDMapData;
				SBPDFCore.__Global.CompressStream(mapStream, false);
				// CreateIndirectObject fills objNum and genNum through ref, and the reference on
				// the next line is built from them.
				Doc.CreateIndirectObject(mapStream, ref objNum, ref genNum);
				SBPDFCore.__Global.AddReferenceToDictionary(dict, "CIDToGIDMap", Doc.CreateReference(objNum, genNum));
			}
			else if (!string.IsNullOrEmpty(FCIDToGIDMap))
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(dict, "CIDToGIDMap", FCIDToGIDMap);
			}
			return dict;
		}
		
		
		public TElPDFCIDFont()
		{
			FCIDToGIDMap = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FCIDToGIDMapData, 0);
			// W and W2 are created here because CreateFontDict reads their FCount without a null
			// check.
			FW = new TElPDFMetricW();
			FW2 = new TElPDFMetricW2();
			FCIDSystemInfo = null;
			FFontDescriptor = null;
			FDW = 0;
			SBUtils.__Global.SetLength(ref FDW2, 0);
		}
		
		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so each typed field goes through a temporary and is
			// assigned back after the call.
			object temp = FW;
			SBUtils.__Global.FreeAndNil(ref temp);
			FW = (TElPDFMetricW)temp;
			temp = FW2;
			SBUtils.__Global.FreeAndNil(ref temp);
			FW2 = (TElPDFMetricW2)temp;
			SBUtils.__Global.ReleaseString(ref FCIDToGIDMap);
			SBUtils.__Global.ReleaseArray(ref FCIDToGIDMapData);
			SBUtils.__Global.ReleaseArray(ref FDW2);
			FCIDSystemInfo = null;
			FFontDescriptor = null;
			base.Destroy();
		}
		
		
		public TElPDFCIDSystemInfo CIDSystemInfo
		{
			get {
				TElPDFCIDSystemInfo result = null;
			
				result = FCIDSystemInfo;
			
				return result;
			}
			set {
				FCIDSystemInfo = value;
			}
		}
		
		public TElPDFCIDFontDescriptor FontDescriptor
		{
			get {
				TElPDFCIDFontDescriptor result = null;
			
				result = FFontDescriptor;
			
				return result;
			}
			set {
				FFontDescriptor = value;
			}
		}
		
		public int DefaultWidth
		{
			get {
				int result = 0;
			
				result = FDW;
			
				return result;
			}
			set {
				FDW = value;
			}
		}
		
		/// <summary>
		/// No setter: callers fill the existing instance through Add and AddRange.
		/// </summary>
		public TElPDFMetricW Widths
		{
			get {
				TElPDFMetricW result = null;
			
				result = FW;
			
				return result;
			}
		}
		
		public int[] DefaultVerticalMetrics
		{
			get {
				int[] result = null;
			
				result = FDW2;
			
				return result;
			}
			set {
				FDW2 = value;
			}
		}
		
		public TElPDFMetricW2 VerticalWidths
		{
			get {
				TElPDFMetricW2 result = null;
			
				result = FW2;
			
				return result;
			}
			set {
				FW2 = value;
			}
		}
		
		public string CIDToGIDMap
		{
			get {
				string result = null;
			
				result = FCIDToGIDMap;
			
				return result;
			}
			set {
				FCIDToGIDMap = value;
			}
		}
		
		public byte[] CIDToGIDMapData
		{
			get {
				byte[] result;
			
				result = FCIDToGIDMapData;
			
				return result;
			}
			set {
				FCIDToGIDMapData = value;
			}
		}
	}
	
	/// <summary>
	///  Font descriptor for CID fonts.
	/// </summary>
	public class TElPDFCIDFontDescriptor : TElPDFFontDescriptor
	{
		protected internal string FLang;
		
		protected internal byte[] FCIDSet;
		

		/// <summary>
		/// Adds Lang only when non-empty and CIDSet as a compressed stream in its own indirect
		/// object, on top of the base descriptor dictionary.
		/// </summary>
		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			int objNum = 0;
			int genNum = 0;
			TElPDFDictionary dict = base.CreateDict(Doc);
			if (!string.IsNullOrEmpty(FLang))
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(dict, "Lang", FLang);
			}
			if (FCIDSet != null && FCIDSet.Length > 0)
			{
				TElPDFStream setStream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				setStream.Stream = FCIDSet;
				SBPDFCore.__Global.CompressStream(setStream, false);
				Doc.CreateIndirectObject(setStream, ref objNum, ref genNum);
				SBPDFCore.__Global.AddReferenceToDictionary(dict, "CIDSet", Doc.CreateReference(objNum, genNum));
			}
			return dict;
		}
		
		
		public TElPDFCIDFontDescriptor()
		{
			FLang = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FLang);
			base.Destroy();
		}
		
		
		public string Lang
		{
			get {
				string result = null;
			
				result = FLang;
			
				return result;
			}
			set {
				FLang = value;
			}
		}
		
		public byte[] CIDSet
		{
			get {
				byte[] result = null;
			
				result = FCIDSet;
			
				return result;
			}
			set {
				FCIDSet = value;
			}
		}
	}
	
	/// <summary>
	///  CID font system info.
	/// </summary>
	public class TElPDFCIDSystemInfo : TElPDFCustomFontObject
	{
		protected internal string FRegistry;
		
		protected internal string FOrdering;
		
		protected internal int FSupplement;
		

		/// <summary>
		/// All three keys are always written, even when Registry and Ordering are empty and
		/// Supplement is 0.
		/// </summary>
		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			TElPDFDictionary dict = new TElPDFDictionary(Doc.FPDFFile);
			SBPDFCore.__Global.AddStringObjectToDictionary(dict, "Registry", SBPDFCore.__Global.EncodeTextString(FRegistry), TPDFStringEncoding.seBinary);
			SBPDFCore.__Global.AddStringObjectToDictionary(dict, "Ordering", SBPDFCore.__Global.EncodeTextString(FOrdering), TPDFStringEncoding.seBinary);
			SBPDFCore.__Global.AddIntObjectToDictionary(dict, "Supplement", FSupplement);
			return dict;
		}
		
		
		public TElPDFCIDSystemInfo()
		{
			FRegistry = SBStrUtils.__Global.EmptyString;
			FOrdering = SBStrUtils.__Global.EmptyString;
			FSupplement = 0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FRegistry);
			SBUtils.__Global.ReleaseString(ref FOrdering);
			base.Destroy();
		}
		
		
		public string Registry
		{
			get {
				string result = null;
			
				result = FRegistry;
			
				return result;
			}
			set {
				FRegistry = value;
			}
		}
		
		public string Ordering
		{
			get {
				string result = null;
			
				result = FOrdering;
			
				return result;
			}
			set {
				FOrdering = value;
			}
		}
		
		public int Supplement
		{
			get {
				int result = 0;
			
				result = FSupplement;
			
				return result;
			}
			set {
				FSupplement = value;
			}
		}
	}
	
	/// <summary>
	///  Specifies the widths for a CID font.
	/// </summary>
	public class TElPDFMetricW : TSBDisposableBase
	{
		/// <summary>
		/// Number of used entries in the three parallel arrays; the arrays' length is capacity and
		/// may be larger.
		/// </summary>
		protected internal int FCount;
		
		protected internal int[] FCIDFirst;
		
		/// <summary>
		/// A value of 0 marks a single-CID entry rather than a range.
		/// </summary>
		protected internal int[] FCIDLast;
		
		protected internal int[] FWidth;
		

		/// <summary>
		/// Single entries with consecutive CIDs that were added next to each other are merged into
		/// one bracketed list. Ranges are written as three numbers. Example: Add(10,500),
		/// Add(11,600), Add(20,700), AddRange(30,40,1000) gives 10 [500 600] 20 [700] 30 40 1000.
		/// </summary>
		protected internal TElPDFArray CreateWidthArray(TElPDFDocument Doc)
		{
			TElPDFReal number;
			TElPDFArray result = new TElPDFArray(Doc.FPDFFile);
			// Items are separated by single spaces, and the whole array is followed by the file's
			// newline.
			result.Before = SBUtils.__Global.EmptyArray();
			result.After = SBUtils.__Global.BytesOfString(Doc.FPDFFile.NewLine);
			result.Between = SBConstants.__Global.SpaceByteArray;
			for (int index = 0; index < FCount; index++)
			{
				if (FCIDLast[index] == 0)
				{
					number = new TElPDFReal(Doc.FPDFFile);
					number.IntValue = FCIDFirst[index];
					number.After = SBUtils.__Global.EmptyArray();
					result.Add(number);
					TElPDFArray widthList = new TElPDFArray(Doc.FPDFFile);
					widthList.Between = SBConstants.__Global.SpaceByteArray;
					widthList.Before = SBUtils.__Global.EmptyArray();
					widthList.After = SBUtils.__Global.EmptyArray();
					SBPDFCore.__Global.AddIntObjectToArray(widthList, FWidth[index]);
					// Advances the shared loop index, so merged entries are not visited again by
					// the outer for loop.
					while (index + 1 < FCount && FCIDLast[index + 1] == 0 && FCIDFirst[index + 1] == FCIDFirst[index] + 1)
					{
						index++;
						SBPDFCore.__Global.AddIntObjectToArray(widthList, FWidth[index]);
					}
					// Clears each width's trailing bytes so spacing inside the list comes only
					// from Between.
					for (int item = 0; item < widthList.Count; item++)
					{
						widthList[item].After = SBUtils.__Global.EmptyArray();
					}
					result.Add(widthList);
				}
				else
				{
					number = new TElPDFReal(Doc.FPDFFile);
					number.IntValue = FCIDFirst[index];
					number.After = SBUtils.__Global.EmptyArray();
					result.Add(number);
					number = new TElPDFReal(Doc.FPDFFile);
					number.IntValue = FCIDLast[index];
					number.After = SBUtils.__Global.EmptyArray();
					result.Add(number);
					number = new TElPDFReal(Doc.FPDFFile);
					number.IntValue = FWidth[index];
					number.After = SBUtils.__Global.EmptyArray();
					result.Add(number);
				}
			}
			return result;
		}
		
		
		public TElPDFMetricW()
		{
			SBUtils.__Global.SetLength(ref FCIDFirst, 0);
			SBUtils.__Global.SetLength(ref FCIDLast, 0);
			SBUtils.__Global.SetLength(ref FWidth, 0);
			FCount = 0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FCIDFirst);
			SBUtils.__Global.ReleaseArray(ref FCIDLast);
			SBUtils.__Global.ReleaseArray(ref FWidth);
			base.Destroy();
		}
		
		public void Add(int CID , int Width)
		{
			// Only FWidth's length is checked, since all three arrays are always resized together.
			// Capacity grows to FCount + FCount/4 + 1, for example 0 to 1, 4 to 6, 8 to 11.
			if (FCount >= (FWidth != null ? FWidth.Length : 0))
			{
				SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
			}
			FCIDFirst[FCount] = CID;
			FCIDLast[FCount] = 0;
			FWidth[FCount] = Width;
			FCount++;
		}
		
		/// <summary>
		/// A Last of 0 stores the same thing as Add, so CreateWidthArray writes it as a single CID,
		/// not a range.
		/// </summary>
		public void AddRange(int First , int Last , int Width)
		{
			if (FCount >= (FWidth != null ? FWidth.Length : 0))
			{
				SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
			}
			FCIDFirst[FCount] = First;
			FCIDLast[FCount] = Last;
			FWidth[FCount] = Width;
			FCount++;
		}
	}
	
	public abstract class TElPDFCustomFont : TSBDisposableBase
	{
		protected internal int FObjNum;
		
		protected internal int FGenNum;
		
		protected internal string FSubtype;
		
		protected internal string FBaseFont;
		
		protected internal string FResourceName;
		
		protected internal byte[] FToUnicode;
		

		/// <summary>
		/// The numbers CreateIndirectObject assigns are kept in FObjNum and FGenNum so other
		/// objects can reference this font.
		/// </summary>
		protected internal TElPDFIndirect AddToDocument(TElPDFDocument Doc)
		{
			TElPDFDictionary dict = CreateFontDict(Doc);
			TElPDFIndirect indirect = Doc.CreateIndirectObject(dict, ref FObjNum, ref FGenNum);
			return indirect;
		}
		
		/// <summary>
		/// Type, Subtype and BaseFont are always written, with Subtype and BaseFont written even
		/// when empty. Subclasses call this first and then add their own keys.
		/// </summary>
		protected internal virtual TElPDFDictionary CreateFontDict(TElPDFDocument Doc)
		{
			int objNum = 0;
			int genNum = 0;
			TElPDFDictionary dict = new TElPDFDictionary(Doc.FPDFFile);
			SBPDFCore.__Global.AddNameObjectToDictionary(dict, "Type", "Font");
			SBPDFCore.__Global.AddNameObjectToDictionary(dict, "Subtype", FSubtype);
			SBPDFCore.__Global.AddNameObjectToDictionary(dict, "BaseFont", FBaseFont);
			if (FToUnicode != null && FToUnicode.Length > 0)
			{
				TElPDFStream toUnicodeStream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				toUnicodeStream.Stream = FToUnicode;
				SBPDFCore.__Global.CompressStream(toUnicodeStream, false);
				Doc.CreateIndirectObject(toUnicodeStream, ref objNum, ref genNum);
				SBPDFCore.__Global.AddReferenceToDictionary(dict, "ToUnicode", Doc.CreateReference(objNum, genNum));
			}
			return dict;
		}
		
		
		public TElPDFCustomFont()
		{
			FSubtype = SBStrUtils.__Global.EmptyString;
			FBaseFont = SBStrUtils.__Global.EmptyString;
			FResourceName = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FToUnicode, 0);
			FObjNum = 0;
			FGenNum = 0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FSubtype);
			SBUtils.__Global.ReleaseString(ref FBaseFont);
			SBUtils.__Global.ReleaseString(ref FResourceName);
			SBUtils.__Global.ReleaseArray(ref FToUnicode);
			base.Destroy();
		}
		
		
		public string Subtype
		{
			get {
				string result;
			
				result = FSubtype;
			
				return result;
			}
			set {
				FSubtype = value;
			}
		}
		
		public string BaseFont
		{
			get {
				string result;
			
				result = FBaseFont;
			
				return result;
			}
			set {
				FBaseFont = value;
			}
		}
		
		public string ResourceName
		{
			get {
				string result;
			
				result = FResourceName;
			
				return result;
			}
			set {
				FResourceName = value;
			}
		}
		
		public byte[] ToUnicode
		{
			get {
				byte[] result;
			
				result = FToUnicode;
			
				return result;
			}
			set {
				FToUnicode = value;
			}
		}
	}
}
