/*
 * Encodes and decodes three CMC control attribute values, each identified by the OID that GetOID
 * returns. SaveToBuffer builds a DER value and writes it at StartIndex, reporting the byte count
 * through Size. LoadFromBuffer parses the same layout back into the fields and throws
 * EElCertificateRequestError when the structure does not match. Objects assigned to object-typed
 * fields become owned by the attribute and are freed in Destroy. A nested MetaClass singleton
 * reports the concrete type and creates default instances, so callers can make an attribute
 * without naming its class.
 */
namespace SBCMC
{
	/// <summary>
	/// Carries one raw witness byte string, encoded as a single DER OCTET STRING.
	/// </summary>
	public class TElPopLinkWitnessAttribute : TElControlAttribute
	{

		/// <summary>
		/// Witness bytes without the OCTET STRING header. It starts empty and is replaced either by
		/// a copy in the setter or by the decoded payload in LoadFromBuffer.
		/// </summary>
		internal byte[] FPopLinkWitness;

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])(SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS);
			return Result;
		}

		internal byte[] GetPopLinkWitness()
		{
			byte[] Result = FPopLinkWitness;
			return Result;
		}

		/// <summary>
		/// Stores a copy, so later edits to the caller's array do not change the attribute. The
		/// getter, by contrast, returns this stored array itself.
		/// </summary>
		internal void SetPopLinkWitness(byte[] Value)
		{
			FPopLinkWitness = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElPopLinkWitnessAttribute() : base()
		{
			FPopLinkWitness = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPopLinkWitness);
			base.Destroy();
		}

		/// <summary>
		/// Works as a size probe: Size holds the room available on entry and the encoded length on
		/// exit. Example: a 20-byte witness encodes to 22 bytes (tag, length, content). With Size =
		/// 16, the method sets Size to 22 and returns false without writing, so the caller can grow
		/// Buffer and call again.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = default;
			byte[] Enc = SBASN1.__Global.WriteOctetString(FPopLinkWitness);
			try
			{
				if (((Enc != null) ? ((System.Array)Enc).Length : 0) > Size)
				{
					Size = (Enc != null) ? ((System.Array)Enc).Length : 0;
					Result = false;
				}
				else
				{
					Size = (Enc != null) ? ((System.Array)Enc).Length : 0;
					Result = true;
					// The copy happens only after the length check, so Buffer must already hold at
					// least StartIndex + Size bytes.
					SBBufferUtils.__Global.SBMove(Enc, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				// The temporary encoding is released whether or not the copy ran.
				SBUtils.__Global.ReleaseArray(ref Enc);
			}

			return Result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int Tag = 0;
			// Decodes only the Size bytes starting at StartIndex. It reads one tag-length-value,
			// returns its content and puts the tag number into Tag.
			byte[] PayLoad = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Tag);
			// Tag 4 is OCTET STRING. An empty payload is rejected as well, even though the
			// constructor starts the witness empty.
			if (((PayLoad != null) ? ((System.Array)PayLoad).Length : 0) == 0 || Tag != 4)
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			FPopLinkWitness = PayLoad;
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElPopLinkWitnessAttribute.MetaClass.Instance;
		}

		public class MetaClass : TElControlAttribute.MetaClass
		{

			public static readonly TElPopLinkWitnessAttribute.MetaClass Instance;

			protected internal MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElPopLinkWitnessAttribute);
			}

			public override object @new()
			{
				return new TElPopLinkWitnessAttribute();
			}

			static MetaClass()
			{
				Instance = new TElPopLinkWitnessAttribute.MetaClass();
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public byte[] PopLinkWitness
		{
			get
			{
				TElPopLinkWitnessAttribute pThis = this;
				return pThis.GetPopLinkWitness();
			}

			set
			{
				TElPopLinkWitnessAttribute pThis = this;
				pThis.SetPopLinkWitness(value);
			}

		}
	}

	/// <summary>
	/// Holds a key generation algorithm, a MAC algorithm and a witness, encoded as SEQUENCE {
	/// AlgorithmIdentifier, AlgorithmIdentifier, OCTET STRING }.
	/// </summary>
	public class TElPopLinkWitnessV2Attribute : TElControlAttribute
	{

		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FKeyGenAlgID;

		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FMacAlgID;

		internal byte[] FWitness;

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])(SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS_V2);
			return Result;
		}

		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier GetKeyGenAlgID()
		{
			SBAlgorithmIdentifier.TElAlgorithmIdentifier Result = FKeyGenAlgID;
			return Result;
		}

		/// <summary>
		/// Stores the reference without copying, and Destroy frees this object, so the caller must
		/// not free it separately. The same holds for MacAlgID.
		/// </summary>
		internal void SetKeyGenAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
		{
			FKeyGenAlgID = Value;
		}

		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier GetMacAlgID()
		{
			SBAlgorithmIdentifier.TElAlgorithmIdentifier Result = FMacAlgID;
			return Result;
		}

		internal void SetMacAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
		{
			FMacAlgID = Value;
		}

		internal byte[] GetWitness()
		{
			byte[] Result = FWitness;
			return Result;
		}

		internal void SetWitness(byte[] Value)
		{
			FWitness = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElPopLinkWitnessV2Attribute() : base()
		{
			FKeyGenAlgID = null;
			FMacAlgID = null;
			FWitness = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			if (FKeyGenAlgID != null)
			{
				// FreeAndNil takes an object ref, so the field goes through a local and the
				// cleared value is written back.
				object Obj = FKeyGenAlgID;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FKeyGenAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)Obj;
			}
			if (FMacAlgID != null)
			{
				object Obj = FMacAlgID;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FMacAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)Obj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Expects KeyGenAlgID and MacAlgID to be assigned, because their SaveToTag methods are
		/// called directly. The result and the handling of Size come from Container.SaveToBuffer.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = default;
			SBASN1Tree.TElASN1ConstrainedTag Container = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// 48 is the DER SEQUENCE tag. The two constrained fields added next receive the
				// key generation and MAC identifiers, in that order.
				Container.TagId = 48;
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(Container.AddField(true)));
				FKeyGenAlgID.SaveToTag(Tag);
				Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(Container.AddField(true)));
				FMacAlgID.SaveToTag(Tag);
				// The witness is appended third, as a simple tag, which is the position
				// LoadFromBuffer expects.
				int i = Container.AddField(false);
				SBASN1Tree.TElASN1SimpleTag WitnessTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(i));
				// WriteOctetString already returns a complete OCTET STRING encoding, so the
				// field's own header is switched off to avoid wrapping the value twice.
				WitnessTag.WriteHeader = false;
				WitnessTag.Content = SBASN1.__Global.WriteOctetString(FWitness);
				Result = Container.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object Obj = Container;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Container = (SBASN1Tree.TElASN1ConstrainedTag)Obj;
			}

			return Result;
		}

		/// <summary>
		/// Expects the buffer to parse as exactly one constructed element. Its children must be, in
		/// order, two SEQUENCEs and one primitive OCTET STRING (tag 4). All layout checks run
		/// before any field is assigned.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Container = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Container.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				if (Container.Count != 1 || !Container.GetField(0).IsConstrained)
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				SBASN1Tree.TElASN1ConstrainedTag attr = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(0));
				if (attr.Count != 3 || !attr.GetField(0).CheckType(48, true) || !attr.GetField(1).CheckType(48, true) || !attr.GetField(2).CheckType(4, false))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(attr.GetField(0));
				FKeyGenAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag);
				Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(attr.GetField(1));
				FMacAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag);
				SBASN1Tree.TElASN1SimpleTag WitnessTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(attr.GetField(2));
				// The witness is the content of the third field, stored without copying.
				FWitness = WitnessTag.Content;
			}
			finally
			{
				object Obj = Container;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Container = (SBASN1Tree.TElASN1ConstrainedTag)Obj;
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElPopLinkWitnessV2Attribute.MetaClass.Instance;
		}

		public class MetaClass : TElControlAttribute.MetaClass
		{

			public static readonly TElPopLinkWitnessV2Attribute.MetaClass Instance;

			protected internal MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElPopLinkWitnessV2Attribute);
			}

			public override object @new()
			{
				return new TElPopLinkWitnessV2Attribute();
			}

			static MetaClass()
			{
				Instance = new TElPopLinkWitnessV2Attribute.MetaClass();
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyGenAlgID
		{
			get
			{
				TElPopLinkWitnessV2Attribute pThis = this;
				return pThis.GetKeyGenAlgID();
			}

			set
			{
				TElPopLinkWitnessV2Attribute pThis = this;
				pThis.SetKeyGenAlgID(value);
			}

		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier MacAlgID
		{
			get
			{
				TElPopLinkWitnessV2Attribute pThis = this;
				return pThis.GetMacAlgID();
			}

			set
			{
				TElPopLinkWitnessV2Attribute pThis = this;
				pThis.SetMacAlgID(value);
			}

		}

		public byte[] Witness
		{
			get
			{
				TElPopLinkWitnessV2Attribute pThis = this;
				return pThis.GetWitness();
			}

			set
			{
				TElPopLinkWitnessV2Attribute pThis = this;
				pThis.SetWitness(value);
			}

		}
	}

	/// <summary>
	/// Carries an issuer GeneralName and an integer serial number, encoded as SEQUENCE {
	/// GeneralName, INTEGER }.
	/// </summary>
	public class TElConfirmCertAcceptanceAttribute : TElControlAttribute
	{

		internal SBX509Ext.TElGeneralName FIssuerName;

		/// <summary>
		/// Stored as an int, so only serial numbers in the Int32 range can be held here.
		/// </summary>
		internal int FSerialNumber;

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])(SBConstants.__Global.SB_CMC_OID_CONFIRM_CERT_ACCEPTANCE);
			return Result;
		}

		internal SBX509Ext.TElGeneralName GetIssuerName()
		{
			SBX509Ext.TElGeneralName Result = FIssuerName;
			return Result;
		}

		internal void SetIssuerName(SBX509Ext.TElGeneralName Value)
		{
			FIssuerName = Value;
		}

		internal int GetSerialNumber()
		{
			int Result = FSerialNumber;
			return Result;
		}

		internal void SetSerialNumber(int Value)
		{
			FSerialNumber = Value;
		}

		public TElConfirmCertAcceptanceAttribute() : base()
		{
			FIssuerName = null;
			FSerialNumber = 0;
		}

		public override void Destroy()
		{
			if (FIssuerName != null)
			{
				object Obj = FIssuerName;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FIssuerName = (SBX509Ext.TElGeneralName)Obj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Expects IssuerName to be assigned. The GeneralName fills the first field added through
		/// AddField(false) via its own SaveToTag, and the serial number follows as an INTEGER. The
		/// result and the handling of Size come from Container.SaveToBuffer.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = default;
			SBASN1Tree.TElASN1ConstrainedTag Container = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Container.TagId = 48;
				SBASN1Tree.TElASN1SimpleTag Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(Container.AddField(false)));
				FIssuerName.SaveToTag(Tag);
				Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(Container.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(Tag, FSerialNumber);
				Result = Container.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object Obj = Container;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Container = (SBASN1Tree.TElASN1ConstrainedTag)Obj;
			}

			return Result;
		}

		/// <summary>
		/// Requires one constructed top-level element that is itself a SEQUENCE (48) of exactly two
		/// fields, the second of which is an INTEGER (tag 2).
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Container = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Container.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				if (Container.Count != 1 || !Container.GetField(0).IsConstrained)
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Container.GetField(0));
				if (!Tag.CheckType(48, true) || Tag.Count != 2 || !Tag.GetField(1).CheckType(2, false))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				FIssuerName = new SBX509Ext.TElGeneralName();
				// A fresh GeneralName is created before parsing. If LoadFromTag reports failure,
				// the exception leaves that object in FIssuerName, and Destroy frees it later.
				if (!FIssuerName.LoadFromTag(Tag.GetField(0)))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				// The first field's form is not checked above; its validation is left to
				// LoadFromTag, whose success is required before this point is reached.
				FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(1)));
			}
			finally
			{
				object Obj = Container;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Container = (SBASN1Tree.TElASN1ConstrainedTag)Obj;
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElConfirmCertAcceptanceAttribute.MetaClass.Instance;
		}

		public class MetaClass : TElControlAttribute.MetaClass
		{

			public static readonly TElConfirmCertAcceptanceAttribute.MetaClass Instance;

			protected internal MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElConfirmCertAcceptanceAttribute);
			}

			public override object @new()
			{
				return new TElConfirmCertAcceptanceAttribute();
			}

			static MetaClass()
			{
				Instance = new TElConfirmCertAcceptanceAttribute.MetaClass();
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public SBX509Ext.TElGeneralName IssuerName
		{
			get
			{
				TElConfirmCertAcceptanceAttribute pThis = this;
				return pThis.GetIssuerName();
			}

			set
			{
				TElConfirmCertAcceptanceAttribute pThis = this;
				pThis.SetIssuerName(value);
			}

		}

		public int SerialNumber
		{
			get
			{
				TElConfirmCertAcceptanceAttribute pThis = this;
				return pThis.GetSerialNumber();
			}

			set
			{
				TElConfirmCertAcceptanceAttribute pThis = this;
				pThis.SetSerialNumber(value);
			}

		}
	}
}
