/*
 * Defines seven CMC control attributes, each a subclass of TElControlAttribute that reports its
 * own OID and converts its value to and from DER bytes in a caller-supplied buffer. Four of them
 * (identification, identity proof, data return, and the two nonces) hold one byte array, encoded
 * as a UTF8String or an OCTET STRING. The transaction identifier holds one INTEGER. The
 * add-extensions attribute holds a SEQUENCE of a reference number, a list of certificate
 * references and a set of X.509 extensions. Each class exposes a singleton MetaClass whose @new
 * builds a fresh default instance, and GetMetaClass returns that singleton.
 */
using System;

namespace SBCMC {
#pragma warning disable 219, 649, 105, 618
/// <summary>
/// Carries the identification value as a byte array and encodes it as an ASN.1 UTF8String (tag 12),
/// which the loader requires when reading it back.
/// </summary>
public class TElIdentificationAttribute : TElControlAttribute {
	// TBytes
	internal byte[] FContent;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_IDENTIFICATION;
		return result;
	}
	
	/// <summary>
	/// Returns the stored array reference itself rather than a copy, so a caller that edits the
	/// result also changes the attribute's content.
	/// </summary>
	internal byte[] GetContent() {
		byte[] result = FContent;
		return result;
	}
	
	/// <summary>
	/// Passes the incoming array through CloneArray instead of keeping the caller's reference; a
	/// null value goes through the same call.
	/// </summary>
	internal void SetContent(byte[] Value) {
		FContent = /* (TBytes) */ SBBufferUtils.__Global.CloneArray(/* (TBytes) */ Value);
	}
	
	public TElIdentificationAttribute() {
		// Content starts as an empty array, so saving before any assignment encodes a zero-length
		// UTF8String.
		FContent = /* (TBytes) */ SBUtils.__Global.EmptyArray();
	}
	
	public override void Destroy() {
		base.Destroy();
	}
	
	/// <summary>
	/// Uses a two-call size protocol: Size comes in as the room available from StartIndex and goes
	/// out as the length of the encoding. If the encoding needs 5 bytes and Size is 4, nothing is
	/// written, Size becomes 5 and false is returned. The caller can then grow Buffer and call
	/// again.
	/// </summary>
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		bool result = false;
		// TBytes
		byte[] Temp = null;
		Temp = /* (TBytes) */ SBASN1.__Global.WriteUTF8String(/* (TBytes) */ FContent);
		if (/* (Integer) */ (Temp != null ? Temp.Length : 0) > Size) {
			Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
			result = false;
		}
		else {
			// Size is narrowed to the exact encoded length before the copy, so SBMove writes only
			// the encoding and leaves the rest of Buffer untouched.
			Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
			result = true;
			SBBufferUtils.__Global.SBMove(/* (TBytes) */ Temp, 0, Buffer, StartIndex, Size);
		}
		// Temp is released on both branches, but with no try/finally here it is skipped if the
		// encoder or the copy throws.
		SBUtils.__Global.ReleaseArray(ref Temp);
		return result;
	}
	
	/// <summary>
	/// Copies the Size bytes that start at StartIndex and reads them as a single primitive ASN.1
	/// value, returning its content and reporting its tag through TagType.
	/// </summary>
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		var TagType = 0;
		byte[] Temp = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(/* (TBytes) */ Buffer, StartIndex, Size), ref TagType);
		// Rejects a missing value, an empty content and any tag other than 12 (UTF8String), so an
		// empty identification is never accepted on load.
		if (Temp == null || Temp.Length == 0 || TagType != /* (LongWord) */ 12) {
			throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
		}
		FContent = /* (TBytes) */ Temp;
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElIdentificationAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElIdentificationAttribute.MetaClass Instance = new TElIdentificationAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElIdentificationAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElIdentificationAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public byte[] Content {
		get {
			return GetContent();
		}
		set {
			SetContent(value);
		}
	}
}


/// <summary>
/// Same layout as the identification attribute, but the proof bytes are encoded as an OCTET STRING
/// (tag 4), and Destroy releases the stored array before the base teardown.
/// </summary>
public class TElIdentityProofAttribute : TElControlAttribute {
	// TBytes
	internal byte[] FIdentifyProof;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF;
		return result;
	}
	
	internal byte[] GetIdentifyProof() {
		byte[] result = FIdentifyProof;
		return result;
	}
	
	internal void SetIdentityProof(byte[] Value) {
		FIdentifyProof = /* (TBytes) */ SBBufferUtils.__Global.CloneArray(/* (TBytes) */ Value);
	}
	
	public TElIdentityProofAttribute() {
		FIdentifyProof = /* (TBytes) */ SBUtils.__Global.EmptyArray();
	}
	
	public override void Destroy() {
		SBUtils.__Global.ReleaseArray(ref FIdentifyProof);
		base.Destroy();
	}
	
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		bool result = false;
		// TBytes
		byte[] Temp = null;
		Temp = /* (TBytes) */ SBASN1.__Global.WriteOctetString(/* (TBytes) */ FIdentifyProof);
		// The try/finally releases the temporary encoding on every path, including when the copy
		// into Buffer throws.
		try {
			if (/* (Integer) */ (Temp != null ? Temp.Length : 0) > Size) {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = false;
			}
			else {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = true;
				SBBufferUtils.__Global.SBMove(/* (TBytes) */ Temp, 0, Buffer, StartIndex, Size);
			}
		}
		finally { SBUtils.__Global.ReleaseArray(ref Temp); }
		return result;
	}
	
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		var TagType = 0;
		byte[] Temp = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(/* (TBytes) */ Buffer, StartIndex, Size), ref TagType);
		// Only a non-empty OCTET STRING is accepted, so the loaded proof always holds at least one
		// byte.
		if (Temp == null || Temp.Length == 0 || TagType != /* (LongWord) */ 4) {
			throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
		}
		FIdentifyProof = /* (TBytes) */ Temp;
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElIdentityProofAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElIdentityProofAttribute.MetaClass Instance = new TElIdentityProofAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElIdentityProofAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElIdentityProofAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public byte[] IdentifyProof {
		get {
			return GetIdentifyProof();
		}
		set {
			SetIdentityProof(value);
		}
	}
}


/// <summary>
/// Holds the data-return bytes as an OCTET STRING, with the same size protocol and the same
/// non-empty, tag 4 rule on load as the identity proof.
/// </summary>
public class TElDataReturnAttribute : TElControlAttribute {
	// TBytes
	internal byte[] FDataReturn;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_DATA_RETURN;
		return result;
	}
	
	internal byte[] GetDataReturn() {
		byte[] result = FDataReturn;
		return result;
	}
	
	internal void SetDataReturn(byte[] Value) {
		FDataReturn = /* (TBytes) */ SBBufferUtils.__Global.CloneArray(/* (TBytes) */ Value);
	}
	
	public TElDataReturnAttribute() {
		FDataReturn = /* (TBytes) */ SBUtils.__Global.EmptyArray();
	}
	
	public override void Destroy() {
		SBUtils.__Global.ReleaseArray(ref FDataReturn);
		base.Destroy();
	}
	
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		bool result = false;
		// TBytes
		byte[] Temp = null;
		Temp = /* (TBytes) */ SBASN1.__Global.WriteOctetString(/* (TBytes) */ FDataReturn);
		try {
			if (/* (Integer) */ (Temp != null ? Temp.Length : 0) > Size) {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = false;
			}
			else {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = true;
				SBBufferUtils.__Global.SBMove(/* (TBytes) */ Temp, 0, Buffer, StartIndex, Size);
			}
		}
		finally { SBUtils.__Global.ReleaseArray(ref Temp); }
		return result;
	}
	
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		var TagType = 0;
		byte[] Temp = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(/* (TBytes) */ Buffer, StartIndex, Size), ref TagType);
		if (Temp == null || Temp.Length == 0 || TagType != /* (LongWord) */ 4) {
			throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
		}
		FDataReturn = /* (TBytes) */ Temp;
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElDataReturnAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElDataReturnAttribute.MetaClass Instance = new TElDataReturnAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElDataReturnAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElDataReturnAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public byte[] DataReturn {
		get {
			return GetDataReturn();
		}
		set {
			SetDataReturn(value);
		}
	}
}


/// <summary>
/// Stores the transaction identifier as a 32-bit integer and writes it as a bare ASN.1 INTEGER.
/// </summary>
public class TElTransactionIdentifierAttribute : TElControlAttribute {
	internal int FTransactionId;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_TRANSACTION_ID;
		return result;
	}
	
	internal int GetTransactionId() {
		int result = /* (Integer) */ FTransactionId;
		return result;
	}
	
	internal void SetTransactionId(int Value) {
		FTransactionId = Value;
	}
	
	public TElTransactionIdentifierAttribute() : base() {
		// Zero is the default, so an attribute that was never set saves as INTEGER 0.
		FTransactionId = 0;
	}
	
	/// <summary>
	/// Builds a one-element simple tag holding the INTEGER and hands the buffer and size handling
	/// to that tag's own SaveToBuffer, whose boolean result is returned.
	/// </summary>
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		// TElASN1SimpleTag
		SBASN1Tree.TElASN1SimpleTag Temp = null;
		try {
			Temp = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			SBASN1Tree.__Global.ASN1WriteInteger(Temp, FTransactionId);
			return Temp.SaveToBuffer(ref Buffer, StartIndex, ref Size);
		}
		finally {
			// FreeAndNil takes its argument by ref as object, so the tag goes through a local
			// object variable and the nulled result is cast back to clear the typed variable.
			object TempObj = Temp;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Temp = (SBASN1Tree.TElASN1SimpleTag)TempObj;
		}
	}
	
	/// <summary>
	/// Parses the bytes into a container tag whose fields are the top-level ASN.1 elements found in
	/// the buffer.
	/// </summary>
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		// TElASN1ConstrainedTag
		SBASN1Tree.TElASN1ConstrainedTag Temp = null;
		// TElASN1SimpleTag
		SBASN1Tree.TElASN1SimpleTag Value = null;
		try {
			Temp = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			// Fails if parsing fails or if the buffer holds anything other than exactly one
			// top-level element, so trailing data after the INTEGER is rejected.
			if (!Temp.LoadFromBuffer(Buffer, StartIndex, Size) || Temp.Count != /* (Int64) */ 1) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(Temp.GetField(0));
			// The one element must be a primitive INTEGER (tag 2, not constructed); only then is
			// its value read into FTransactionId.
			if (!Value.CheckType(2, false)) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			FTransactionId = SBASN1Tree.__Global.ASN1ReadInteger(Value);
		}
		finally {
			object TempObj = Temp;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Temp = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
		}
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElTransactionIdentifierAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElTransactionIdentifierAttribute.MetaClass Instance = new TElTransactionIdentifierAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElTransactionIdentifierAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElTransactionIdentifierAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public int TransactionId {
		get {
			return GetTransactionId();
		}
		set {
			SetTransactionId(value);
		}
	}
}


/// <summary>
/// Holds the sender nonce as an OCTET STRING, with the same clone-on-set, release-on-destroy and
/// non-empty tag 4 load rule as the other byte-array attributes.
/// </summary>
public class TElSenderNonceAttribute : TElControlAttribute {
	// TBytes
	internal byte[] FNonce;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_SENDER_NONCE;
		return result;
	}
	
	internal byte[] GetNonce() {
		byte[] result = FNonce;
		return result;
	}
	
	internal void SetNonce(byte[] Value) {
		FNonce = /* (TBytes) */ SBBufferUtils.__Global.CloneArray(/* (TBytes) */ Value);
	}
	
	public TElSenderNonceAttribute() : base() {
		FNonce = /* (TBytes) */ SBUtils.__Global.EmptyArray();
	}
	
	public override void Destroy() {
		SBUtils.__Global.ReleaseArray(ref FNonce);
		base.Destroy();
	}
	
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		bool result = false;
		// TBytes
		byte[] Temp = null;
		Temp = /* (TBytes) */ SBASN1.__Global.WriteOctetString(/* (TBytes) */ FNonce);
		try {
			if (/* (Integer) */ (Temp != null ? Temp.Length : 0) > Size) {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = false;
			}
			else {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = true;
				SBBufferUtils.__Global.SBMove(/* (TBytes) */ Temp, 0, Buffer, StartIndex, Size);
			}
		}
		finally { SBUtils.__Global.ReleaseArray(ref Temp); }
		return result;
	}
	
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		var TagType = 0;
		byte[] Temp = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(/* (TBytes) */ Buffer, StartIndex, Size), ref TagType);
		if (Temp == null || Temp.Length == 0 || TagType != /* (LongWord) */ 4) {
			throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
		}
		FNonce = /* (TBytes) */ Temp;
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElSenderNonceAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElSenderNonceAttribute.MetaClass Instance = new TElSenderNonceAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElSenderNonceAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElSenderNonceAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public byte[] Nonce {
		get {
			return GetNonce();
		}
		set {
			SetNonce(value);
		}
	}
}


/// <summary>
/// Mirrors the sender-nonce attribute field for field and differs only in the OID it reports.
/// </summary>
public class TElRecipientNonceAttribute : TElControlAttribute {
	// TBytes
	internal byte[] FNonce;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_RECIPIENT_NONCE;
		return result;
	}
	
	internal byte[] GetNonce() {
		byte[] result = FNonce;
		return result;
	}
	
	internal void SetNonce(byte[] Value) {
		FNonce = /* (TBytes) */ SBBufferUtils.__Global.CloneArray(/* (TBytes) */ Value);
	}
	
	public TElRecipientNonceAttribute() : base() {
		FNonce = /* (TBytes) */ SBUtils.__Global.EmptyArray();
	}
	
	public override void Destroy() {
		SBUtils.__Global.ReleaseArray(ref FNonce);
		base.Destroy();
	}
	
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		bool result = false;
		// TBytes
		byte[] Temp = null;
		Temp = /* (TBytes) */ SBASN1.__Global.WriteOctetString(/* (TBytes) */ FNonce);
		try {
			if (/* (Integer) */ (Temp != null ? Temp.Length : 0) > Size) {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = false;
			}
			else {
				Size = /* (Integer) */ (Temp != null ? Temp.Length : 0);
				result = true;
				SBBufferUtils.__Global.SBMove(/* (TBytes) */ Temp, 0, Buffer, StartIndex, Size);
			}
		}
		finally { SBUtils.__Global.ReleaseArray(ref Temp); }
		return result;
	}
	
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		var TagType = 0;
		byte[] Temp = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(/* (TBytes) */ Buffer, StartIndex, Size), ref TagType);
		if (Temp == null || Temp.Length == 0 || TagType != /* (LongWord) */ 4) {
			throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
		}
		FNonce = /* (TBytes) */ Temp;
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElRecipientNonceAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElRecipientNonceAttribute.MetaClass Instance = new TElRecipientNonceAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElRecipientNonceAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElRecipientNonceAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public byte[] Nonce {
		get {
			return GetNonce();
		}
		set {
			SetNonce(value);
		}
	}
}


/// <summary>
/// Encodes SEQUENCE { INTEGER reference, SEQUENCE OF INTEGER certificate references, extensions }.
/// The extensions object is created in the constructor, owned by this attribute and freed in
/// Destroy.
/// </summary>
public class TElAddExtensionsAttribute : TElControlAttribute {
	/// <summary>
	/// The reference number defaults to 0 and the certificate reference list defaults to empty.
	/// </summary>
	internal int FPKIDataReference;
	// SBUtils.TIntegerArray
	internal int[] FCertReferences;
	// TElCertificateExtensions
	internal SBX509Ext.TElCertificateExtensions FExtensions;
	protected internal override byte[] GetOID() {
		byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_ADD_EXTENSIONS;
		return result;
	}
	
	internal int GetPKIDataReference() {
		int result = /* (Integer) */ FPKIDataReference;
		return result;
	}
	
	internal void SetPKIDataReference(int Value) {
		FPKIDataReference = Value;
	}
	
	internal int[] GetCertReferences() {
		int[] result = FCertReferences;
		return result;
	}
	
	internal void SetCertReferences(int[] Value) {
		FCertReferences = /* (TIntegerArray) */ SBBufferUtils.__Global.CloneArray(/* (TIntegerArray) */ Value);
	}
	
	// SBX509Ext.TElCertificateExtensions
	internal SBX509Ext.TElCertificateExtensions GetCertificateExtensions() {
		// Returns the owned extensions object itself, so callers add or change extensions in
		// place; the reference becomes unusable once Destroy frees it.
		SBX509Ext.TElCertificateExtensions result = /* (TElCertificateExtensions) */ FExtensions;
		return result;
	}
	
	public TElAddExtensionsAttribute() : base() {
		FPKIDataReference = 0;
		SBUtils.__Global.SetLength(ref FCertReferences, 0);
		FExtensions = new SBX509Ext.TElCertificateExtensions();
	}
	
	public override void Destroy() {
		// Frees the extensions object and nulls the field through the object round trip that
		// FreeAndNil's ref parameter requires.
		object ExtensionsObj = FExtensions;
		SBUtils.__Global.FreeAndNil(ref ExtensionsObj);
		FExtensions = (SBX509Ext.TElCertificateExtensions)ExtensionsObj;
		base.Destroy();
	}
	
	/// <summary>
	/// Builds the ASN.1 tree in memory and lets the root tag serialize it, so the size protocol and
	/// the boolean result are those of Tag.SaveToBuffer.
	/// </summary>
	public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
		bool result = false;
		// TBytes
		byte[] Extensions = null;
		// SBX509Ext.TElExtensionWriter
		SBX509Ext.TElExtensionWriter Writer = null;
		// Integer
		int I = 0;
		// TElASN1ConstrainedTag
		SBASN1Tree.TElASN1ConstrainedTag Tag = null;
		// TElASN1ConstrainedTag
		SBASN1Tree.TElASN1ConstrainedTag SubTag = null;
		// TElASN1SimpleTag
		SBASN1Tree.TElASN1SimpleTag Value = null;
		try {
			Writer = new SBX509Ext.TElExtensionWriter(FExtensions, false);
			// The extensions are encoded first, as standalone bytes, and attached as the third
			// element of the SEQUENCE further down.
			Extensions = /* (TBytes) */ Writer.WriteExtensions();
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			// 48 is a constructed SEQUENCE tag; both the outer structure and the
			// certificate-reference list use it.
			Tag.TagId = 48;
			Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			SBASN1Tree.__Global.ASN1WriteInteger(Value, FPKIDataReference);
			// AddField(true) adds a constructed child, which becomes the nested SEQUENCE holding
			// the certificate references.
			SubTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
			SubTag.TagId = 48;
			// Writes one INTEGER per certificate reference in array order; an empty or null array
			// yields an empty nested SEQUENCE.
			for (I = 0; I <= /* (Integer) */ ((FCertReferences != null ? FCertReferences.Length : 0) - 1); I++) {
				Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(SubTag.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(Value, FCertReferences[I]);
			}
			Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			// With the header turned off, the writer's output is placed as it is, with no extra
			// tag and length around it. The loader expects the third element to be a SEQUENCE, so
			// these bytes must already form a complete SEQUENCE encoding.
			Value.WriteHeader = false;
			Value.Content = /* (TBytes) */ Extensions;
			SBUtils.__Global.ReleaseArray(ref Extensions);
			result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
		}
		finally {
			object WriterObj = Writer;
			SBUtils.__Global.FreeAndNil(ref WriterObj);
			Writer = (SBX509Ext.TElExtensionWriter)WriterObj;
			object TagObj = Tag;
			SBUtils.__Global.FreeAndNil(ref TagObj);
			Tag = (SBASN1Tree.TElASN1ConstrainedTag)TagObj;
		}
		return result;
	}
	
	/// <summary>
	/// Checks the structure step by step and throws EElCertificateRequestError at the first
	/// mismatch. Fields are assigned as they are read, so a failure partway through leaves earlier
	/// fields already replaced.
	/// </summary>
	public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
		// SBX509Ext.TElExtensionReader
		SBX509Ext.TElExtensionReader Reader = null;
		// TElASN1ConstrainedTag
		SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		// TElASN1ConstrainedTag
		SBASN1Tree.TElASN1ConstrainedTag SubTag = null;
		// TElASN1ConstrainedTag
		SBASN1Tree.TElASN1ConstrainedTag ExtTag = null;
		// TElASN1SimpleTag
		SBASN1Tree.TElASN1SimpleTag Value = null;
		// TBytes
		byte[] TempData = null;
		// Boolean
		bool Critical = false;
		// Integer
		int I = 0, Z = 0;
		try {
			if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			// The first top-level element must be constructed before it is treated as the outer
			// SEQUENCE.
			if (!Tag.GetField(0).IsConstrained) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			SubTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
			// Requires exactly three elements (reference, certificate list, extensions); any other
			// count is rejected before any field changes.
			if (!SubTag.CheckType(48, true) || SubTag.Count != /* (Int64) */ 3) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(0));
			if (!Value.CheckType(2, false)) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			// The reference number is read and stored before the certificate list and extensions
			// are validated.
			FPKIDataReference = SBASN1Tree.__Global.ASN1ReadInteger(Value);
			if (!SubTag.GetField(1).IsConstrained) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			ExtTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(1));
			if (!ExtTag.CheckType(48, true)) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			// Resizes the array to the number of list items before filling it, so the loaded list
			// replaces the old one rather than adding to it.
			SBUtils.__Global.SetLength(ref FCertReferences, /* (Integer) */ ExtTag.Count);
			for (I = 0; I <= /* (Integer) */ (ExtTag.Count - 1); I++) {
				Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(ExtTag.GetField(I));
				if (!Value.CheckType(2, false)) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				FCertReferences[I] = SBASN1Tree.__Global.ASN1ReadInteger(Value);
			}
			if (!SubTag.GetField(2).IsConstrained) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			ExtTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(2));
			if (!ExtTag.CheckType(48, true)) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			// Old extensions are cleared first, so loading replaces the set; if a later extension
			// is malformed, the set is left with only those parsed before it.
			FExtensions.ClearExtensions();
			// The reader is built over FExtensions, so each ParseExtension call below stores its
			// result in this attribute's own extensions object.
			Reader = new SBX509Ext.TElExtensionReader(FExtensions, false);
			try {
				for (I = 0; I <= /* (Integer) */ (ExtTag.Count - 1); I++) {
					// Each item must be a constructed SEQUENCE of the form { OID, optional BOOLEAN
					// critical, OCTET STRING value }.
					if (!ExtTag.GetField(I).IsConstrained) {
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}
					SubTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(ExtTag.GetField(I));
					if (!SubTag.CheckType(48, true)) {
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}
					if (/* (Boolean) */ SubTag.GetField(0).IsConstrained) {
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}
					Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(0));
					// The first element must be a primitive OBJECT IDENTIFIER (tag 6); its raw
					// content bytes identify the extension.
					if (!Value.CheckType(6, false)) {
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}
					TempData = Value.Content;
					try {
						// Z is the index of the element after the OID. It is advanced past the
						// BOOLEAN only when one is present, so the value is read from element 2
						// when a critical flag exists and from element 1 when it does not.
						Z = 1;
						if (/* (Boolean) */ SubTag.GetField(Z).IsConstrained) {
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
						}
						Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(Z));
						if (Value.CheckType(1, false)) {
							Critical = SBASN1Tree.__Global.ASN1ReadBoolean(Value);
							++Z;
						}
						else {
							// When no BOOLEAN is present, the extension is treated as
							// non-critical.
							Critical = false;
						}
						if (/* (Boolean) */ SubTag.GetField(Z).IsConstrained) {
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
						}
						Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(Z));
						// The extension value must be a primitive OCTET STRING (tag 4) at index Z;
						// its content, not its encoding, is passed to the reader.
						if (!Value.CheckType(4, false)) {
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
						}
						// TBytes
						byte[] OctetStringValue = null;
						OctetStringValue = /* (TBytes) */ Value.Content;
						try {
							// The OID bytes, the critical flag and the value bytes go to
							// ParseExtension, and the nested finally blocks release both temporary
							// arrays whether or not parsing succeeds.
							Reader.ParseExtension(TempData, Critical, OctetStringValue);
						}
						finally { SBUtils.__Global.ReleaseArray(ref OctetStringValue); }
					}
					finally { SBUtils.__Global.ReleaseArray(ref TempData); }
				}
			}
			finally {
				object ReaderObj = Reader;
				SBUtils.__Global.FreeAndNil(ref ReaderObj);
				Reader = (SBX509Ext.TElExtensionReader)ReaderObj;
			}
		}
		finally {
			object TagObj = Tag;
			SBUtils.__Global.FreeAndNil(ref TagObj);
			Tag = (SBASN1Tree.TElASN1ConstrainedTag)TagObj;
		}
	}
	
	public override TElControlAttribute.MetaClass GetMetaClass() {
		return TElAddExtensionsAttribute.MetaClass.Instance;
	}
	
	public new class MetaClass : TElControlAttribute.MetaClass {
		public static readonly TElAddExtensionsAttribute.MetaClass Instance = new TElAddExtensionsAttribute.MetaClass();
		
		protected internal MetaClass() {
		}
		
		public override System.Type ActualType() {
			return typeof(TElAddExtensionsAttribute);
		}
		
		public override object /* TObject */ @new() {
			return new TElAddExtensionsAttribute();
		}
	}
	
	public byte[] OID {
		get {
			return GetOID();
		}
	}
	
	public int PKIDataReference {
		get {
			return GetPKIDataReference();
		}
		set {
			SetPKIDataReference(value);
		}
	}
	
	public int[] CertReferences {
		get {
			return GetCertReferences();
		}
		set {
			SetCertReferences(value);
		}
	}
	
	/// <summary>
	/// Read-only: the extensions object cannot be replaced, only changed through the reference this
	/// property returns.
	/// </summary>
	public SBX509Ext.TElCertificateExtensions Extensions {
		get {
			return GetCertificateExtensions();
		}
	}
}

#pragma warning restore 219, 649, 105, 618
}
