/*
 * Holds one element of a KMIP message tree: a tag name as bytes, a type code, a value kept mainly
 * as text in FValue, and an ordered list of child nodes. Typed constructors and setters turn ints,
 * longs, booleans and dates into that text, and the typed getters parse it back. Dates and byte
 * arrays also keep a separate copy, which their getters return. Callers build a tree by calling
 * AddChildNode and then reaching the new node through the indexer with the returned index. Destroy
 * releases the child list.
 */
using SBKMIPConstants;

using SBUtils;


using System;


using System.Globalization;

using SBLists;

using SBBaseClasses;

using SBSocket;




using SBConstants;

using SBStrUtils;


using SBASN1;

using SBBufferUtils;

using SBASN1Tree;


using SBX509;

using SBDumper;

using SBDateUtils;

using SBSharedResource;


using SBPKCS7;


using SBRDN;










using SBSSLConstants;


using SBSymmetricCrypto;

using SBRSA;




using SBCustomCertStorage;







using SBSSLServer;

using SBSSLCommon;



using SBCryptoProv;








using SBWebSocketCommon;


using SBAES;











using SBPGPUtils;

using SBEncoding;







using SBPublicKeyCrypto;


using SBRC2;














using SBOCSPClient;




using SBKMIPUtils;



using SBTSPClient;



using SBMIME;

using SBPGPConstants;



using SBSSLClient;


using static SBUtils.__Global;

using static SBStrUtils.__Global;

using static SBBufferUtils.__Global;

using static SBDateUtils.__Global;

using static SBKMIPConstants.__Global;

using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPEncodingCommon {
	public class TElKMIPNode : TSBDisposableBase {
		internal byte[] FTagName;
		internal int FTagType;
		internal string FValue;
		internal DateTime FDateTimeValue;
		internal byte[] FByteArrayValue;
		internal byte[] FEnumTagName;
		/// <summary>
		/// Children in insertion order; AddChildNode returns the position the indexer uses, and
		/// RemoveChildNode is the one member here that calls Free on a child.
		/// </summary>
		internal ArrayList FChildNodes;
		
		/// <summary>
		/// True only when FEnumTagName, not FTagName, equals one of the two mask tag constants.
		/// </summary>
		internal bool GetIsMask() {
			bool Result = CompareContent(FEnumTagName, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK) || CompareContent(FEnumTagName, SB_KMIP_TAG_STORAGE_STATUS_MASK);
			return Result;
		}
		
		internal void SetTagName(byte[] Value) {
			FTagName = CloneArray(Value);
		}
		
		internal void SetEnumTagName(byte[] Value) {
			FEnumTagName = CloneArray(Value);
		}
		
		/// <summary>
		/// Indices at or past Count give null instead of an exception; a negative index still
		/// reaches the ArrayList and throws.
		/// </summary>
		internal TElKMIPNode GetChildNodes(int Index) {
			TElKMIPNode Result;
			if (Index < FChildNodes.Count)  {
				Result = FChildNodes[Index] as TElKMIPNode;
			}
			else  {
				Result = null;
			}
			return Result;
		}
		
		internal int GetChildNodesCount() {
			int Result = FChildNodes.Count;
			return Result;
		}
		
		/// <summary>
		/// Yields an empty structure node with no children, an empty tag and enum tag, and a null
		/// byte-array value; AddChildNode inserts one of these when given null.
		/// </summary>
		public TElKMIPNode() 
			: base() {
			FTagName = EmptyArray();
			FTagType = SB_KMIP_TYPE_STRUCTURE;
			FValue = "";
			FEnumTagName = EmptyArray();
			FDateTimeValue = EmptyDateTime();
			FChildNodes = new ArrayList();
		}
		
		public TElKMIPNode(byte[] TagName) 
			: this() {
			FTagName = CloneArray(TagName);
		}
		
		/// <summary>
		/// Keeps the text in FValue and its UTF-8 bytes in FByteArrayValue, so ValueAsByteArray
		/// works for text values too; the int, long and boolean constructors pass through here.
		/// </summary>
		public TElKMIPNode(byte[] TagName, int TagType, string Value) 
			: this() {
			FTagName = CloneArray(TagName);
			FTagType = TagType;
			FValue = Value;
			FByteArrayValue = StrToUTF8(Value);
		}
		
		/// <summary>
		/// The integer is kept as decimal text: 5 becomes "5", and ValueAsByteArray gives the UTF-8
		/// bytes of "5". With no EnumTagName, the enum tag is a copy of the tag itself, which is
		/// what GetIsMask compares.
		/// </summary>
		public TElKMIPNode(byte[] TagName, int TagType, int Value, byte[] EnumTagName = null) 
			: this(TagName, TagType, IntToStr(Value)) {
			if (EnumTagName == null)  {
				FEnumTagName = CloneArray(FTagName);
			}
			else  {
				FEnumTagName = CloneArray(EnumTagName);
			}
		}
		
		/// <summary>
		/// Unlike the int overload, this leaves EnumTagName empty.
		/// </summary>
		public TElKMIPNode(byte[] TagName, int TagType, long Value) 
			: this(TagName, TagType, IntToStr(Value)) {
			
		}
		
		public TElKMIPNode(byte[] TagName, bool Value) 
			: this(TagName, SB_KMIP_TYPE_BOOLEAN, SBBoolToStr(Value)) {
			
		}
		
		/// <summary>
		/// The date is kept twice: as formatted text for ValueAsString, and as the DateTime itself,
		/// which ValueAsDateTime returns without parsing the text.
		/// </summary>
		public TElKMIPNode(byte[] TagName, DateTime Value) 
			: this() {
			FTagName = CloneArray(TagName);
			FTagType = SB_KMIP_TYPE_DATE_TIME;
			FValue = DateTimeToString(Value);
			FDateTimeValue = Value;
		}
		
		public TElKMIPNode(byte[] TagName, int TagType, byte[] Value) 
			: this() {
			FTagName = CloneArray(TagName);
			FTagType = TagType;
			FValue = UTF8ToStr(Value);
			FByteArrayValue = CloneArray(Value);
		}
		
		/// <summary>
		/// Empties the list before freeing it; ClearChildNodes does not call Free on the children
		/// themselves.
		/// </summary>
		public override void Destroy() {
			TElKMIPNode _; 
			if (FChildNodes.Count > 0)  {
				_ = this;
				_.ClearChildNodes();
			}
			object ChildNodesObj = FChildNodes;
			FreeAndNil(ref ChildNodesObj);
			FChildNodes = ChildNodesObj as ArrayList;
			base.Destroy();
		}
		
		public int GetValueAsInteger() {
			int Result = StrToIntDef(FValue, 0);
			return Result;
		}
		
		/// <summary>
		/// Invariant-culture parsing covers values beyond the int range, such as "5000000000";
		/// StrToIntDef with default 0 is tried only when that parse fails.
		/// </summary>
		public long GetValueAsInt64() {
			long Result;
			if (!long.TryParse(FValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Result))  {
				Result = StrToIntDef(FValue, 0);
			}
			return Result;
		}
		
		public bool GetValueAsBoolean() {
			bool Result = SBStrToBool(FValue);
			return Result;
		}
		
		/// <summary>
		/// Changes only the text, so ValueAsDateTime and ValueAsByteArray keep their earlier
		/// contents; the integer, Int64 and boolean setters likewise leave FByteArrayValue
		/// untouched.
		/// </summary>
		public void SetValueAsString(string Value) {
			FValue = Value;
		}
		
		public void SetValueAsInteger(int Value) {
			FValue = IntToStr(Value);
		}
		
		public void SetValueAsInt64(long Value) {
			FValue = IntToStr(Value);
		}
		
		public void SetValueAsBoolean(bool Value) {
			FValue = SBBoolToStr(Value);
		}
		
		public void SetValueAsDateTime(DateTime Value) {
			FValue = DateTimeToString(Value);
			FDateTimeValue = Value;
		}
		
		/// <summary>
		/// Updates the bytes and their UTF-8 text together.
		/// </summary>
		public void SetValueAsByteArray(byte[] Value) {
			FValue = UTF8ToStr(Value);
			FByteArrayValue = CloneArray(Value);
		}
		
		/// <summary>
		/// The child is freed before removal, so it must not be used after this call; later
		/// children shift down one index.
		/// </summary>
		public void RemoveChildNode(int Index) {
			(FChildNodes[Index] as TElKMIPNode).Free();
			FChildNodes.RemoveAt(Index);
		}
		
		/// <summary>
		/// Given null, appends a new empty structure node. The returned index lets callers write
		/// node[node.AddChildNode()] to create and fill a child in one expression.
		/// </summary>
		public int AddChildNode(TElKMIPNode ChildNode = null) {
			int Result;
			if (ChildNode == null)  {
				Result = FChildNodes.Add(new TElKMIPNode());
			}
			else  {
				Result = FChildNodes.Add(ChildNode);
			}
			return Result;
		}
		
		/// <summary>
		/// Drops the references only; the children are not freed here.
		/// </summary>
		public void ClearChildNodes() {
			FChildNodes.Clear();
		}
		
		public byte[] TagName {
			get {
				return FTagName;
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetTagName(value);
			}
		}
		
		public int TagType {
			get {
				return FTagType;
			}
			
			set {
				FTagType = value;
			}
		}
		
		public bool IsMask {
			get {
				TElKMIPNode _ = this;
				return _.GetIsMask();
			}
		}
		
		public byte[] EnumTagName {
			get {
				return FEnumTagName;
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetEnumTagName(value);
			}
		}
		
		public string ValueAsString {
			get {
				return FValue;
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetValueAsString(value);
			}
		}
		
		public int ValueAsInteger {
			get {
				TElKMIPNode _ = this;
				return _.GetValueAsInteger();
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetValueAsInteger(value);
			}
		}
		
		public long ValueAsInt64 {
			get {
				TElKMIPNode _ = this;
				return _.GetValueAsInt64();
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetValueAsInt64(value);
			}
		}
		
		public bool ValueAsBoolean {
			get {
				TElKMIPNode _ = this;
				return _.GetValueAsBoolean();
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetValueAsBoolean(value);
			}
		}
		
		public DateTime ValueAsDateTime {
			get {
				return FDateTimeValue;
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetValueAsDateTime(value);
			}
		}
		
		public byte[] ValueAsByteArray {
			get {
				return FByteArrayValue;
			}
			
			set {
				TElKMIPNode _ = this;
				_.SetValueAsByteArray(value);
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("ChildNodes")]
		public TElKMIPNode this[int Index] {
			get {
				TElKMIPNode _ = this;
				return _.GetChildNodes(Index);
			}
		}
		
		public int ChildNodesCount {
			get {
				TElKMIPNode _ = this;
				return _.GetChildNodesCount();
			}
		}
	}
}
