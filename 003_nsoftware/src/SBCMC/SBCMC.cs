/*
 * Models the request parts of a certificate management message as ASN.1 structures, each
 * converting to and from a TElASN1ConstrainedTag tree with paired load and save methods.
 * TElIdentityProofV2Attribute is a control attribute that encodes two algorithm identifiers and a
 * witness octet string. TElTaggedAttribute and the two request classes carry a body part id, and
 * TElTaggedRequest holds one of three request forms distinguished by context tags 160, 161 and
 * 162. Several loaders capture a subtree as raw DER by calling SaveToBuffer twice: first with an
 * empty buffer to get the size, then to fill it. Each class frees the objects it holds in Destroy.
 */
using SBAlgorithmIdentifier;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBLists;
using SBPKCS10;
using SBUtils;

namespace SBCMC
{
	/// <summary>
	/// Control attribute whose value is a SEQUENCE of a hash algorithm identifier, a MAC algorithm
	/// identifier and an OCTET STRING witness; GetOID returns the identity proof V2 constant so the
	/// base class can label it.
	/// </summary>
	public class TElIdentityProofV2Attribute : TElControlAttribute
	{
		
		/// <summary>
		/// Owned by this attribute: Destroy frees whatever object is held here, including one
		/// assigned through the setter, which stores the reference without copying.
		/// </summary>
		internal TElAlgorithmIdentifier FHashAlgID;
		
		internal TElAlgorithmIdentifier FMacAlgID;
		
		/// <summary>
		/// The setter stores a clone, while LoadFromBuffer keeps the parsed tag content directly.
		/// </summary>
		internal byte[] FWitness;
		
		protected internal override byte[] GetOID()
		{
			byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF_V2;
			return result;
		}
		
		internal TElAlgorithmIdentifier GetHashAlgID()
		{
			TElAlgorithmIdentifier result = FHashAlgID;
			return result;
		}
		
		internal void SetHashAlgID(TElAlgorithmIdentifier Value)
		{
			FHashAlgID = Value;
		}
		
		internal TElAlgorithmIdentifier GetMacAlgID()
		{
			TElAlgorithmIdentifier result = FMacAlgID;
			return result;
		}
		
		internal void SetMacAlgID(TElAlgorithmIdentifier Value)
		{
			FMacAlgID = Value;
		}
		
		internal byte[] GetWitness()
		{
			byte[] result = FWitness;
			return result;
		}
		
		internal void SetWitness(byte[] Value)
		{
			FWitness = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElIdentityProofV2Attribute() : base()
		{
			FHashAlgID = null;
			FMacAlgID = null;
			FWitness = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			object o;
			if (FHashAlgID != null)
			{
				o = FHashAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FHashAlgID = (TElAlgorithmIdentifier)o;
			}

			if (FMacAlgID != null)
			{
				o = FMacAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FMacAlgID = (TElAlgorithmIdentifier)o;
			}

			base.Destroy();
		}

		/// <summary>
		/// HashAlgID and MacAlgID must both be set before saving, because they are dereferenced
		/// without a null check. The result and the Size handling come from the SEQUENCE's own
		/// SaveToBuffer, so callers can use the same size-query-then-fill pattern.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer,int StartIndex,ref int Size)
		{
			TElASN1ConstrainedTag Values = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Values.TagId = 48;
				TElASN1ConstrainedTag Field = (TElASN1ConstrainedTag)Values.GetField(Values.AddField(true));
				FHashAlgID.SaveToTag(Field);
				Field = (TElASN1ConstrainedTag)Values.GetField(Values.AddField(true));
				FMacAlgID.SaveToTag(Field);
				// WriteOctetString already produces a complete OCTET STRING with tag and length,
				// so the simple tag's own header is turned off to keep it from being wrapped
				// twice.
				TElASN1SimpleTag OCET = (TElASN1SimpleTag)Values.GetField(Values.AddField(false));
				OCET.WriteHeader = false;
				OCET.Content = SBASN1.__Global.WriteOctetString(FWitness);
				return Values.SaveToBuffer(ref Buffer,StartIndex,ref Size);
			}
			finally
			{
				object TempObj = Values;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Values = (TElASN1ConstrainedTag)TempObj;
			}
		}
		
		/// <summary>
		/// Accepts exactly one top-level constructed element containing exactly three children:
		/// SEQUENCE, SEQUENCE, OCTET STRING. Any other count or type, or a parse failure, raises
		/// EElCertificateRequestError.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer,int StartIndex,int Size)
		{
			TElASN1ConstrainedTag Values = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if ((!Values.LoadFromBuffer(Buffer,StartIndex,Size)) || (Values.Count != 1))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				if (!Values.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				TElASN1ConstrainedTag Items = (TElASN1ConstrainedTag)Values.GetField(0);
				if ((Items.Count != 3) || (!Items.GetField(0).CheckType(48,true)) || (!Items.GetField(1).CheckType(48,true)) || (!Items.GetField(2).CheckType(4,false)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				TElASN1ConstrainedTag Field = (TElASN1ConstrainedTag)Items.GetField(0);
				// CreateFromTag builds new identifier objects, and these replace any held before.
				FHashAlgID = TElAlgorithmIdentifier.CreateFromTag(Field);
				Field = (TElASN1ConstrainedTag)Items.GetField(1);
				FMacAlgID = TElAlgorithmIdentifier.CreateFromTag(Field);
				TElASN1SimpleTag Octet = (TElASN1SimpleTag)Items.GetField(2);
				FWitness = Octet.Content;
			}
			finally
			{
				object TempObj = Values;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Values = (TElASN1ConstrainedTag)TempObj;
			}
		}
		public byte[] OID
		{
			get { return GetOID(); }
		}

		public TElAlgorithmIdentifier HashAlgID
		{
			get { return this.GetHashAlgID(); }
			set { this.SetHashAlgID(value); }
		}

		public TElAlgorithmIdentifier MacAlgID
		{
			get { return this.GetMacAlgID(); }
			set { this.SetMacAlgID(value); }
		}

		public byte[] Witness
		{
			get { return this.GetWitness(); }
			set { this.SetWitness(value); }
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		/// <summary>
		/// Singleton factory that lets code holding only a TElControlAttribute.MetaClass identify
		/// or create this attribute type.
		/// </summary>
		public class MetaClass : TElControlAttribute.MetaClass
		{
			
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}
			protected internal MetaClass()
			{
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElIdentityProofV2Attribute);
			}
			
			public override object @new()
			{
				return new TElIdentityProofV2Attribute();
			}
		}
	}

	/// <summary>
	/// Holds one attribute value as raw bytes. TElTaggedAttribute stores the complete DER encoding
	/// of each SET element here, header included.
	/// </summary>
	public class TElAttributeValue : TSBDisposableBase
	{
		
		internal byte[] FValue;
		
		/// <summary>
		/// Cloning means a caller may release or reuse its array after assigning;
		/// TElTaggedAttribute.LoadFromTag relies on this when it releases its temporary buffer.
		/// </summary>
		internal void SetValue(byte[] V)
		{
			FValue = SBBufferUtils.__Global.CloneArray(V);
		}

		public TElAttributeValue() : base()
		{
			FValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Unlike the Value setter, this constructor keeps the caller's array by reference, so
		/// later changes to that array show through.
		/// </summary>
		public TElAttributeValue(byte[] Value) : base()
		{
			FValue = Value;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FValue);
			base.Destroy();
		}
		public byte[] Value
		{
			get { return this.FValue; }
			set { this.SetValue(value); }
		}
	}

	/// <summary>
	/// Models a SEQUENCE of INTEGER body part id, OBJECT IDENTIFIER attribute type and a SET of
	/// values, each value kept as encoded bytes.
	/// </summary>
	public class TElTaggedAttribute : TSBDisposableBase
	{
		
		internal uint FBodyPartId;
		
		internal byte[] FAttrType;
		
		internal ArrayList FAttrValues;

		/// <summary>
		/// Requires exactly three children of types INTEGER, OBJECT IDENTIFIER and constructed SET,
		/// else throws. Decoded values are appended to FAttrValues without clearing it, so loading
		/// twice accumulates entries.
		/// </summary>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if ((!Tag.IsConstrained) || (Tag.Count != 3) || (!Tag.GetField(0).CheckType(2,false)) || (!Tag.GetField(1).CheckType(6,false)) || (!Tag.GetField(2).CheckType(49,true)))
				throw new EElCertificateRequestError("Invalid full PKI request data");

			// The integer is cast to uint, so a negative encoding wraps; for example -1 becomes
			// 4294967295.
			FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Tag.GetField(0));
			FAttrType = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
			TElASN1ConstrainedTag Values = (TElASN1ConstrainedTag)Tag.GetField(2);
			byte[] V = null;
			int VLen;
			for (int i = 0; i <= Values.Count - 1; i++)
			{
				// Each element is re-encoded on its own. The first SaveToBuffer, with an empty
				// buffer and VLen 0, only reports the required length, and the second fills the
				// resized buffer.
				SBUtils.__Global.SetLength(ref V,0);
				try
				{
					VLen = 0;
					Values.GetField(i).SaveToBuffer(ref V,0,ref VLen);
					SBUtils.__Global.SetLength(ref V,VLen);
					Values.GetField(i).SaveToBuffer(ref V,0,ref VLen);
					SBUtils.__Global.SetLength(ref V,VLen);
					TElAttributeValue Val = new TElAttributeValue();
					Val.Value = V;
					FAttrValues.Add(Val);
				}
				finally
				{
					// Releasing V here is possible because the Value setter cloned it.
					SBUtils.__Global.ReleaseArray(ref V);
				}
			}
		}
		
		/// <summary>
		/// Writes SEQUENCE { INTEGER, OID, SET }. Each stored value is parsed into a headerless
		/// constructed child, so its bytes, which carry their own tag and length, are emitted as
		/// they are. A value that does not parse throws "Wrong parameters set".
		/// </summary>
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			TElASN1SimpleTag SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			// The id is cast to int for writing, so ids above int.MaxValue are encoded as
			// negative; 2147483648 is written as -2147483648.
			SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag,(int)FBodyPartId);
			SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SimpleTag.TagId = 6;
			SimpleTag.Content = FAttrType;
			TElASN1ConstrainedTag AttrValueTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			AttrValueTag.TagId = 49;
			TElAttributeValue AttrValue;
			TElASN1ConstrainedTag ValueTag;
			for (int i = 0; i <= FAttrValues.Count - 1; i++)
			{
				AttrValue = FAttrValues[i] as TElAttributeValue;
				ValueTag = (TElASN1ConstrainedTag)AttrValueTag.GetField(AttrValueTag.AddField(true));
				ValueTag.WriteHeader = false;
				// A null Value is passed with length 0 instead of being dereferenced.
				if (!ValueTag.LoadFromBuffer(AttrValue.Value,0,(AttrValue.Value != null)?AttrValue.Value.Length : 0))
					throw new EElCertificateRequestError("Wrong parameters set");
			}
		}
		
		protected internal void SetAttrType(byte[] V)
		{
			FAttrType = SBBufferUtils.__Global.CloneArray(V);
		}

		public TElTaggedAttribute() : base()
		{
			FBodyPartId = 0;
			FAttrType = SBUtils.__Global.EmptyArray();
			FAttrValues = new ArrayList();
		}
		
		/// <summary>
		/// Frees every TElAttributeValue in the list and then the list itself, so values added
		/// through AttrValues become owned by this object.
		/// </summary>
		public override void Destroy()
		{
			TElAttributeValue Value;
			for (int i = 0; i <= FAttrValues.Count - 1; i++)
			{
				Value = FAttrValues[i] as TElAttributeValue;
				object TempObj = Value;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Value = (TElAttributeValue)TempObj;
			}

			object o = FAttrValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttrValues = (ArrayList)o;
			base.Destroy();
		}
		public uint BodyPartId
		{
			get { return this.FBodyPartId; }
			set { this.FBodyPartId = (uint)value; }
		}

		public byte[] AttrType
		{
			get { return this.FAttrType; }
			set { this.SetAttrType(value); }
		}

		/// <summary>
		/// Returns the live list, not a copy. Callers add TElAttributeValue objects directly, and
		/// SaveToTag and Destroy both treat the entries as TElAttributeValue.
		/// </summary>
		public ArrayList AttrValues
		{
			get { return this.FAttrValues; }
		}
	}

	/// <summary>
	/// Wraps a PKCS#10 certificate request with a body part id. On save it is written as context
	/// tag [0] constructed (160) containing an INTEGER and the request's own encoding.
	/// </summary>
	public class TElTaggedCertificationRequest : TSBDisposableBase
	{
		
		internal uint FBodyPartId;
		
		/// <summary>
		/// Created in the constructor and freed in Destroy. The setter replaces the reference
		/// without freeing the previous object.
		/// </summary>
		internal TElCertificateRequest FCertificationRequest;
		
		internal uint GetBodyPartId()
		{
			uint result = FBodyPartId;
			return result;
		}
		
		internal void SetBodyPartId(uint Value)
		{
			FBodyPartId = Value;
		}
		
		internal TElCertificateRequest GetCertificationRequest()
		{
			TElCertificateRequest result = FCertificationRequest;
			return result;
		}
		
		internal void SetCertificationRequest(TElCertificateRequest Value)
		{
			FCertificationRequest = Value;
		}

		/// <summary>
		/// Does not check the outer tag id; TElTaggedRequest.LoadFromTag has already matched 160
		/// before calling. Requires exactly two children, INTEGER and constructed SEQUENCE. The
		/// SEQUENCE is re-serialized with the two-pass size query and parsed into the existing
		/// FCertificationRequest.
		/// </summary>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if ((!Tag.IsConstrained) || (Tag.Count != 2) || (!Tag.GetField(0).CheckType(2,false)) || (!Tag.GetField(1).CheckType(48,true)))
				throw new EElCertificateRequestError("Invalid full PKI request data");

			FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Tag.GetField(0));
			TElASN1ConstrainedTag Sequence = (TElASN1ConstrainedTag)Tag.GetField(1);
			byte[] Buffer = SBUtils.__Global.EmptyArray();
			
			try
			{
				SBUtils.__Global.SetLength(ref Buffer,0);
				int Size = 0;
				Sequence.SaveToBuffer(ref Buffer,0,ref Size);
				SBUtils.__Global.SetLength(ref Buffer,Size);
				Sequence.SaveToBuffer(ref Buffer,0,ref Size);
				SBUtils.__Global.SetLength(ref Buffer,Size);
				FCertificationRequest.LoadFromBuffer(Buffer);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}
		
		/// <summary>
		/// FCertificationRequest is serialized first (size query, then fill), and those DER bytes
		/// are loaded into a headerless child so that they appear after the INTEGER exactly as the
		/// request produced them.
		/// </summary>
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 160;
			TElASN1SimpleTag SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			TElASN1ConstrainedTag Sequence;
			SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag,(int)FBodyPartId);
			byte[] Buffer = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref Buffer,0);
			int Size = 0;
			FCertificationRequest.SaveToBuffer(ref Buffer,ref Size);
			SBUtils.__Global.SetLength(ref Buffer,Size);
			FCertificationRequest.SaveToBuffer(ref Buffer,ref Size);
			SBUtils.__Global.SetLength(ref Buffer,Size);
			try
			{
				Sequence = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				Sequence.WriteHeader = false;
				// If the request's bytes cannot be parsed back as ASN.1, saving fails with "Wrong
				// parameters set".
				if (!Sequence.LoadFromBuffer(Buffer,0,(Buffer != null)?Buffer.Length : 0))
					throw new EElCertificateRequestError("Wrong parameters set");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		public TElTaggedCertificationRequest() : base()
		{
			FBodyPartId = 0;
			FCertificationRequest = new TElCertificateRequest();
		}
		
		public override void Destroy()
		{
			object o = FCertificationRequest;
			SBUtils.__Global.FreeAndNil(ref o);
			FCertificationRequest = (TElCertificateRequest)o;
			base.Destroy();
		}
		public uint BodyPartId
		{
			get { return this.GetBodyPartId(); }
			set { this.SetBodyPartId(value); }
		}

		public TElCertificateRequest CertificationRequest
		{
			get { return this.GetCertificationRequest(); }
			set { this.SetCertificationRequest(value); }
		}
	}

	/// <summary>
	/// Request in an externally defined format: a body part id, an OID naming the message type, and
	/// the message value kept as the complete DER of one element of any type. It is saved under
	/// context tag [2] constructed (162).
	/// </summary>
	public class TElExternallyDefinedCertificationRequest : TSBDisposableBase
	{
		
		internal uint FBodyPartId;
		
		internal byte[] FMessageType;
		
		internal byte[] FMessageValue;
		
		internal uint GetBodyPartId()
		{
			uint result = FBodyPartId;
			return result;
		}
		
		internal void SetBodyPartId(uint Value)
		{
			FBodyPartId = Value;
		}
		
		internal byte[] GetMessageType()
		{
			byte[] result = FMessageType;
			return result;
		}
		
		internal void SetMessageType(byte[] Value)
		{
			FMessageType = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		internal byte[] GetMessageValue()
		{
			byte[] result = FMessageValue;
			return result;
		}
		
		internal void SetMessageValue(byte[] Value)
		{
			FMessageValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Checks that there are exactly three children, with the first an INTEGER and the second
		/// an OID, but places no restriction on the third child's type. That child is captured
		/// whole, header included, through the two-pass SaveToBuffer directly into FMessageValue.
		/// </summary>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if ((!Tag.IsConstrained) || (Tag.Count != 3) || (!Tag.GetField(0).CheckType(2,false)) || (!Tag.GetField(1).CheckType(6,false)))
				throw new EElCertificateRequestError("Invalid full PKI request data");

			FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Tag.GetField(0));
			FMessageType = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
			TElASN1CustomTag ValueTag = Tag.GetField(2);
			SBUtils.__Global.SetLength(ref FMessageValue,0);
			int Size = 0;
			ValueTag.SaveToBuffer(ref FMessageValue,0,ref Size);
			SBUtils.__Global.SetLength(ref FMessageValue,Size);
			ValueTag.SaveToBuffer(ref FMessageValue,0,ref Size);
			SBUtils.__Global.SetLength(ref FMessageValue,Size);
		}
		
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 162;
			TElASN1SimpleTag SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			TElASN1ConstrainedTag UValue;
			SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag,(int)FBodyPartId);
			SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SimpleTag.TagId = 6;
			SimpleTag.Content = FMessageType;
			UValue = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			UValue.WriteHeader = false;
			// FMessageValue must hold a parseable encoding, because the headerless child re-emits
			// it unchanged. An empty or null value is passed as length 0.
			if (!UValue.LoadFromBuffer(FMessageValue,0,(FMessageValue != null)?FMessageValue.Length : 0))
				throw new EElCertificateRequestError("Wrong parameters set");
		}

		public TElExternallyDefinedCertificationRequest() : base()
		{
			FBodyPartId = 0;
			FMessageType = SBUtils.__Global.EmptyArray();
			FMessageValue = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Nothing is freed here beyond the base class, since this class holds only byte arrays.
		/// </summary>
		public override void Destroy()
		{
			
			base.Destroy();
		}
		public uint BodyPartId
		{
			get { return this.GetBodyPartId(); }
			set { this.SetBodyPartId(value); }
		}

		public byte[] MessageType
		{
			get { return this.GetMessageType(); }
			set { this.SetMessageType(value); }
		}

		public byte[] MessageValue
		{
			get { return this.GetMessageValue(); }
			set { this.SetMessageValue(value); }
		}
	}

	/// <summary>
	/// Choice of three request forms. The one that is set decides both RequestType and what
	/// SaveToTag writes. CRMF content is held only as raw bytes.
	/// </summary>
	public class TElTaggedRequest : TSBDisposableBase
	{
		
		internal TElTaggedCertificationRequest FTaggedCertificationRequest;
		
		internal byte[] FCertReqMsg;
		
		internal TElExternallyDefinedCertificationRequest FExternallyDefinedCertificationRequest;
		
		/// <summary>
		/// Checks in a fixed priority: a tagged PKCS#10 request first, then non-empty CertReqMsg
		/// bytes, then an external request. With nothing set, which is the state after the
		/// constructor, the result is trtUnknown. SaveToTag follows the same order.
		/// </summary>
		internal TSBTaggedRequestType GetType()
		{
			TSBTaggedRequestType result = default(TSBTaggedRequestType);
			if (FTaggedCertificationRequest != null)
				result = TSBTaggedRequestType.trtPKCS10;
			else if (FCertReqMsg != null && FCertReqMsg.Length > 0)
				result = TSBTaggedRequestType.trtCRMF;
			else if (this.ExternallyDefinedCertificationRequest != null)
				result = TSBTaggedRequestType.trtExternal;
			else
				result = TSBTaggedRequestType.trtUnknown;
			return result;
		}
		
		internal TElTaggedCertificationRequest GetTaggedCertificationRequest()
		{
			TElTaggedCertificationRequest result = FTaggedCertificationRequest;
			return result;
		}
		
		internal void SetTaggedCertificationRequest(TElTaggedCertificationRequest Value)
		{
			FTaggedCertificationRequest = Value;
		}
		
		internal byte[] GetCertReqMsg()
		{
			byte[] result = FCertReqMsg;
			return result;
		}
		
		internal void SetCertReqMsg(byte[] Value)
		{
			FCertReqMsg = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		internal TElExternallyDefinedCertificationRequest GetExternallyDefinedCertificationRequest()
		{
			TElExternallyDefinedCertificationRequest result = FExternallyDefinedCertificationRequest;
			return result;
		}
		
		internal void SetExternallyDefinedCertificationRequest(TElExternallyDefinedCertificationRequest Value)
		{
			FExternallyDefinedCertificationRequest = Value;
		}

		/// <summary>
		/// Dispatches on the context tag: 160 loads a tagged PKCS#10 request, 161 captures the
		/// whole element as CertReqMsg bytes, and 162 loads an external request. Branches set
		/// earlier are not cleared, so after a second load GetType still reports by its priority.
		/// </summary>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (Tag.CheckType(160,true))
			{
				FTaggedCertificationRequest = new TElTaggedCertificationRequest();
				FTaggedCertificationRequest.LoadFromTag(Tag);
			}
			else if (Tag.CheckType(161,true))
			{
				SBUtils.__Global.SetLength(ref FCertReqMsg,0);
				int Size = 0;
				// The captured bytes include the [1] header itself, because the tag as a whole is
				// serialized.
				Tag.SaveToBuffer(ref FCertReqMsg,0,ref Size);
				SBUtils.__Global.SetLength(ref FCertReqMsg,Size);
				Tag.SaveToBuffer(ref FCertReqMsg,0,ref Size);
				SBUtils.__Global.SetLength(ref FCertReqMsg,Size);
			}
			else if (Tag.CheckType(162,true))
			{
				FExternallyDefinedCertificationRequest = new TElExternallyDefinedCertificationRequest();
				FExternallyDefinedCertificationRequest.LoadFromTag(Tag);
			}
			else
				throw new EElCertificateRequestError("Invalid full PKI request data");
		}
		
		/// <summary>
		/// Writes whichever form GetType would report. If none is set, it throws "Wrong parameters
		/// set" and does not emit an empty element.
		/// </summary>
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			if (FTaggedCertificationRequest != null)
				FTaggedCertificationRequest.SaveToTag(Tag);
			else if (FCertReqMsg != null && FCertReqMsg.Length > 0)
			{
				if (!Tag.LoadFromBuffer(FCertReqMsg,0,(FCertReqMsg != null)?FCertReqMsg.Length : 0))
					throw new EElCertificateRequestError("Wrong parameters set");

				// TagId is set after loading, so the element is written as 161 whatever tag the
				// stored bytes carried. For example, bytes holding a bare SEQUENCE (48) still end
				// up under [1].
				Tag.TagId = 161;
			}
			else if (FExternallyDefinedCertificationRequest != null)
				FExternallyDefinedCertificationRequest.SaveToTag(Tag);
			else
				throw new EElCertificateRequestError("Wrong parameters set");
		}

		public TElTaggedRequest() : base()
		{
			FTaggedCertificationRequest = null;
			FCertReqMsg = SBUtils.__Global.EmptyArray();
			FExternallyDefinedCertificationRequest = null;
		}
		
		/// <summary>
		/// Frees the two object branches if present. The CertReqMsg byte array needs no freeing.
		/// </summary>
		public override void Destroy()
		{
			object o;
			if (FTaggedCertificationRequest != null)
			{
				o = FTaggedCertificationRequest;
				SBUtils.__Global.FreeAndNil(ref o);
				FTaggedCertificationRequest = (TElTaggedCertificationRequest)o;
			}

			if (FExternallyDefinedCertificationRequest != null)
			{
				o = FExternallyDefinedCertificationRequest;
				SBUtils.__Global.FreeAndNil(ref o);
				FExternallyDefinedCertificationRequest = (TElExternallyDefinedCertificationRequest)o;
			}

			base.Destroy();
		}
		public TSBTaggedRequestType RequestType
		{
			get { return this.GetType(); }
		}

		public TElTaggedCertificationRequest TaggedCertificationRequest
		{
			get { return this.GetTaggedCertificationRequest(); }
			set { this.SetTaggedCertificationRequest(value); }
		}

		public byte[] CertReqMsg
		{
			get { return this.GetCertReqMsg(); }
			set { this.SetCertReqMsg(value); }
		}

		public TElExternallyDefinedCertificationRequest ExternallyDefinedCertificationRequest
		{
			get { return this.GetExternallyDefinedCertificationRequest(); }
			set { this.SetExternallyDefinedCertificationRequest(value); }
		}
	}
}
