/*
 * Four CMC control attributes, each a TElControlAttribute subclass that turns its fields into a
 * DER SEQUENCE and reads it back. SaveToBuffer builds a temporary ASN.1 tree whose root has TagId
 * 48 (SEQUENCE), adds one child per field in a fixed order, and serializes the tree into the
 * caller's buffer. LoadFromBuffer parses the buffer, checks the element count and some tag types,
 * and fills the fields from the children in that same order. Setters keep object references as
 * given but clone byte and int arrays, and Destroy releases the object fields before calling the
 * base. Each class has a singleton MetaClass, so new instances can be made from the metaclass
 * without naming the concrete type.
 */
using System;


using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBPKCS10;
using SBUtils;
using SBConstants;
using SBASN1;
using SBX509Ext;
using SBBufferUtils;

namespace SBCMC
{
	/// <summary>
	/// Encrypted Proof-Of-Possession CMC control attribute.
	/// </summary>
	public class TElEncryptedPopAttribute : TElControlAttribute
	{
		/// <summary>
		/// Every field starts empty, but SaveToBuffer calls SaveToTag on FRequest, FCMS, FPOPAlgID
		/// and FWitnessAlgID. All four must therefore be set, through the setters or
		/// LoadFromBuffer, before saving.
		/// </summary>
		public TElEncryptedPopAttribute() : base()
		{
			FRequest = null;
			FCMS = null;
			FPOPAlgID = null;
			FWitnessAlgID = null;
			FWitness = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			object o;
			// Each held object is freed only when present. The value goes through an object local
			// because a ref argument must match the variable's type exactly, and the cast back
			// stores whatever FreeAndNil leaves in o.
			if (FRequest != null)
			{
				o = FRequest;
				SBUtils.__Global.FreeAndNil(ref o);
				FRequest = (TElTaggedRequest)(o);
			}
			if (FCMS != null)
			{
				o = FCMS;
				SBUtils.__Global.FreeAndNil(ref o);
				FCMS = (TElContentInfo)(o);
			}
			if (FPOPAlgID != null)
			{
				o = FPOPAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FPOPAlgID = (TElAlgorithmIdentifier)(o);
			}
			if (FWitnessAlgID != null)
			{
				o = FWitnessAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FWitnessAlgID = (TElAlgorithmIdentifier)(o);
			}
			base.Destroy();
		}

		/// <summary>
		/// Encodes SEQUENCE { request, cms, popAlgId, witnessAlgId, witness }, the order
		/// LoadFromBuffer reads back. Buffer, StartIndex and Size go unchanged to the tree's own
		/// SaveToBuffer, and its result is returned.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag tag;
			TElASN1ConstrainedTag seq;
			TElASN1SimpleTag prim;
			bool result;
			tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// 48 is the ASN.1 SEQUENCE tag (0x30).
				tag.TagId = 48;
				// AddField(true) appends a constrained child and returns its index; each child is
				// then filled by that field's own SaveToTag.
				seq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
				FRequest.SaveToTag(seq);
				seq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
				FCMS.SaveToTag(seq);
				seq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
				FPOPAlgID.SaveToTag(seq);
				seq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
				FWitnessAlgID.SaveToTag(seq);
				prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
				// With WriteHeader off, the child emits Content as is. The complete OCTET STRING
				// encoding from WriteOctetString therefore becomes the fifth element without a
				// second header.
				prim.WriteHeader = false;
				prim.Content = SBASN1.__Global.WriteOctetString(FWitness);
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				// The temporary tree is freed in finally, so it is released even when a SaveToTag
				// call throws.
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
			return result;
		}

		/// <summary>
		/// The parsed tree must hold exactly one constrained top element, and its five children are
		/// then read by position. Any mismatch raises EElCertificateRequestError.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			var tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				if ((tag.Count != 1) || (!tag.GetField(0).IsConstrained))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(0));
				// Only children 2 and 3 are checked as constructed SEQUENCEs, and child 4 as a
				// primitive OCTET STRING (tag 4). Children 0 and 1 are cast to constrained tags
				// and left for their own LoadFromTag calls to interpret.
				if (seq.Count != 5 || (!seq.GetField(2).CheckType(48, true)) ||
					(!seq.GetField(3).CheckType(48, true)) || (!seq.GetField(4).CheckType(4, false)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				TElASN1ConstrainedTag tagTmp = (TElASN1ConstrainedTag)(TElASN1CustomTag)(seq.GetField(0));
				// The fields are overwritten with newly built objects, so whatever they held
				// before is replaced.
				FRequest = (TElTaggedRequest)(new TElTaggedRequest());
				FRequest.LoadFromTag(tagTmp);
				tagTmp = (TElASN1ConstrainedTag)(TElASN1CustomTag)(seq.GetField(1));
				FCMS = (TElContentInfo)(new TElContentInfo());
				FCMS.LoadFromTag(tagTmp);
				tagTmp = (TElASN1ConstrainedTag)(TElASN1CustomTag)(seq.GetField(2));
				FPOPAlgID = TElAlgorithmIdentifier.CreateFromTag(tagTmp);
				tagTmp = (TElASN1ConstrainedTag)(TElASN1CustomTag)(seq.GetField(3));
				FWitnessAlgID = TElAlgorithmIdentifier.CreateFromTag(tagTmp);
				TElASN1SimpleTag prim = (TElASN1SimpleTag)(TElASN1CustomTag)(seq.GetField(4));
				// Takes the parsed OCTET STRING content directly, without the clone that
				// SetWitness makes.
				FWitness = prim.Content;
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public TElTaggedRequest Request
		{
			get
			{
				return GetRequest();
			}
			set
			{
				SetRequest(value);
			}
		}

		public TElContentInfo CMS
		{
			get
			{
				return GetCMS();
			}
			set
			{
				SetCMS(value);
			}
		}

		public TElAlgorithmIdentifier POPAlgID
		{
			get
			{
				return GetPOPAlgID();
			}
			set
			{
				SetPOPAlgID(value);
			}
		}

		public TElAlgorithmIdentifier WitnessAlgID
		{
			get
			{
				return GetWitnessAlgID();
			}
			set
			{
				SetWitnessAlgID(value);
			}
		}

		public byte[] Witness
		{
			get
			{
				return GetWitness();
			}
			set
			{
				SetWitness(value);
			}
		}

		protected internal override byte[] GetOID()
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_ENCRYPTED_POP;
		}

		internal TElTaggedRequest GetRequest()
		{
			return FRequest;
		}

		internal void SetRequest(TElTaggedRequest Value)
		{
			// Stores the reference as given; Destroy later frees whatever object this field holds.
			FRequest = Value;
		}

		internal TElContentInfo GetCMS()
		{
			return FCMS;
		}

		internal void SetCMS(TElContentInfo Value)
		{
			FCMS = Value;
		}

		internal TElAlgorithmIdentifier GetPOPAlgID()
		{
			return FPOPAlgID;
		}

		internal void SetPOPAlgID(TElAlgorithmIdentifier Value)
		{
			FPOPAlgID = Value;
		}

		internal TElAlgorithmIdentifier GetWitnessAlgID()
		{
			return FWitnessAlgID;
		}

		internal void SetWitnessAlgID(TElAlgorithmIdentifier Value)
		{
			FWitnessAlgID = Value;
		}

		internal byte[] GetWitness()
		{
			return FWitness;
		}

		internal void SetWitness(byte[] Value)
		{
			// Cloning means that later changes to the caller's array do not alter the stored
			// witness.
			FWitness = SBBufferUtils.__Global.CloneArray(Value);
		}


		/// <summary>
		/// Returns the shared singleton, so code holding only a TElControlAttribute can learn the
		/// concrete type and create new instances of it.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass() { return TElEncryptedPopAttribute.MetaClass.Instance; }
		
		public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElEncryptedPopAttribute.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			/// <summary>
			/// The static constructor creates Instance once, before its first use.
			/// </summary>
			static MetaClass() { Instance = new TElEncryptedPopAttribute.MetaClass(); }
			public override Type ActualType() { return typeof(TElEncryptedPopAttribute); }
			public override Object @new() { return new TElEncryptedPopAttribute(); }
		}

		#region Internals

		internal TElTaggedRequest FRequest;
		internal TElContentInfo FCMS;
		internal TElAlgorithmIdentifier FPOPAlgID;
		internal TElAlgorithmIdentifier FWitnessAlgID;
		internal byte[] FWitness;
		#endregion

	} // class TElEncryptedPopAttribute

	/// <summary>
	/// Decrypted Proof Of Possession CMC control attribute. 
	/// </summary>
	public class TElDecryptedPopAttribute : TElControlAttribute
	{
		/// <summary>
		/// BodyPartId starts at 0 and POP as an empty array. FPOPAlgID must still be set before
		/// SaveToBuffer, which calls its SaveToTag.
		/// </summary>
		public TElDecryptedPopAttribute() : base()
		{
			FBodyPartId = 0;
			FPOPAlgID = null;
			FPOP = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			object o;
			if (FPOPAlgID != null)
			{
				o = FPOPAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FPOPAlgID = (TElAlgorithmIdentifier)(o);
			}
			base.Destroy();
		}

		/// <summary>
		/// Encodes SEQUENCE { INTEGER bodyPartId, algorithm identifier, OCTET STRING pop },
		/// matching the three-child check in LoadFromBuffer.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag tag;
			TElASN1ConstrainedTag seq;
			TElASN1SimpleTag prim;
			bool result;
			tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tag.TagId = 48;
				prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
				SBASN1Tree.__Global.ASN1WriteInteger(prim, FBodyPartId);
				seq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
				FPOPAlgID.SaveToTag(seq);
				prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
				// As with the witness above, the header is suppressed because WriteOctetString
				// already yields a full OCTET STRING encoding.
				prim.WriteHeader = false;
				prim.Content = SBASN1.__Global.WriteOctetString(FPOP);
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			var tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				if ((tag.Count != 1) || !tag.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(0));
				// Requires exactly three children, with an INTEGER (tag 2) first and a primitive
				// OCTET STRING last. The middle child is cast to a constrained tag without a type
				// check.
				if (seq.Count != 3 || (!seq.GetField(0).CheckType(2, false)) ||
					(!seq.GetField(2).CheckType(4, false)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				TElASN1ConstrainedTag tagTmp;
				TElASN1SimpleTag prim = (TElASN1SimpleTag)(TElASN1CustomTag)(seq.GetField(0));
				FBodyPartId = SBASN1Tree.__Global.ASN1ReadInteger(prim);
				tagTmp = (TElASN1ConstrainedTag)(TElASN1CustomTag)(seq.GetField(1));
				FPOPAlgID = TElAlgorithmIdentifier.CreateFromTag(tagTmp);
				prim = (TElASN1SimpleTag)(TElASN1CustomTag)(seq.GetField(2));
				// The parsed content is stored directly and is not cloned as it is in SetPOP.
				FPOP = prim.Content;
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public int BodyPartId
		{
			get
			{
				return GetBodyPartId();
			}
			set
			{
				SetBodyPartId(value);
			}
		}

		public TElAlgorithmIdentifier POPAlgID
		{
			get
			{
				return GetPOPAlgID();
			}
			set
			{
				SetPOPAlgID(value);
			}
		}

		public byte[] POP
		{
			get
			{
				return GetPOP();
			}
			set
			{
				SetPOP(value);
			}
		}

		protected internal override byte[] GetOID()
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_DECRYPTED_POP;
		}

		internal int GetBodyPartId()
		{
			return FBodyPartId;
		}

		internal void SetBodyPartId(int Value)
		{
			FBodyPartId = Value;
		}

		internal TElAlgorithmIdentifier GetPOPAlgID()
		{
			return FPOPAlgID;
		}

		internal void SetPOPAlgID(TElAlgorithmIdentifier Value)
		{
			FPOPAlgID = Value;
		}

		internal byte[] GetPOP()
		{
			return FPOP;
		}

		internal void SetPOP(byte[] Value)
		{
			// The clone keeps the stored POP independent of the caller's array.
			FPOP = SBBufferUtils.__Global.CloneArray(Value);
		}


		public override TElControlAttribute.MetaClass GetMetaClass() { return TElDecryptedPopAttribute.MetaClass.Instance; }
		
		public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElDecryptedPopAttribute.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			static MetaClass() { Instance = new TElDecryptedPopAttribute.MetaClass(); }
			public override Type ActualType() { return typeof(TElDecryptedPopAttribute); }
			public override Object @new() { return new TElDecryptedPopAttribute(); }
		}

		#region Internals

		internal int FBodyPartId;
		internal TElAlgorithmIdentifier FPOPAlgID;
		internal byte[] FPOP;
		#endregion

	} // class TElDecryptedPopAttribute

	/// <summary>
	/// Local Registration Authority POP witness control attribute. 
	/// </summary>
	public class TElLraPopWitnessAttribute : TElControlAttribute
	{
		/// <summary>
		/// The id list starts empty. SaveToBuffer also treats a null array as empty, so saving
		/// never reads FBodyIds when it has no elements.
		/// </summary>
		public TElLraPopWitnessAttribute() : base()
		{
			FBodyPartId = 0;
			SBUtils.__Global.SetLength(ref FBodyIds, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FBodyIds);
			base.Destroy();
		}

		/// <summary>
		/// Encodes SEQUENCE { INTEGER bodyPartId, SEQUENCE OF INTEGER bodyIds }.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag tag;
			TElASN1ConstrainedTag seq;
			TElASN1SimpleTag prim;
			int i, j; bool result;
			tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tag.TagId = 48;
				prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
				SBASN1Tree.__Global.ASN1WriteInteger(prim, FBodyPartId);
				seq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
				// The inner child is tagged as a SEQUENCE so that the ids form a SEQUENCE OF
				// INTEGER, which LoadFromBuffer checks with CheckType(48, true).
				seq.TagId = 48;
				int tmp_0, tmp_1;
				// Loop bounds work as follows. A length of 2 gives tmp_1 = 1 and j = 2, so
				// FBodyIds[0] and FBodyIds[1] are written. A null or empty array gives tmp_1 = -1,
				// the guard fails, and the inner SEQUENCE stays empty.
				tmp_0 = FBodyIds != null ? FBodyIds.Length : 0;
				tmp_1 = tmp_0 - 1;
				i = 0;
				if (i <= tmp_1)
				{
					j = tmp_1 + 1;
					do
					{
						prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(seq.GetField(seq.AddField(false))));
						SBASN1Tree.__Global.ASN1WriteInteger(prim, FBodyIds[i]);
						++ i;
					} while (i != j);
				}
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			var tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				if (tag.Count != 1 || !tag.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(0));
				// Unlike the POP attributes, the top element itself is checked here as a
				// constructed SEQUENCE, and both of its children are typed: an INTEGER, then a
				// SEQUENCE.
				if (seq.CheckType(48, true) != true || seq.Count != 2 || (!seq.GetField(0).CheckType(2, false)) ||
					(!seq.GetField(1).CheckType(48, true)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				FBodyPartId = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(TElASN1CustomTag)(seq.GetField(0)));
				TElASN1ConstrainedTag bodies;
				bodies = (TElASN1ConstrainedTag)(TElASN1CustomTag)(seq.GetField(1));
				// The array is sized to the list's element count before it is filled, so its
				// length always equals bodies.Count.
				SBUtils.__Global.SetLength(ref FBodyIds, bodies.Count);
				TElASN1SimpleTag prim;
				int tmp_0, tmp_1;
				tmp_0 = bodies.Count - 1;
				tmp_1 = tmp_0;
				int i = 0;
				if (i <= tmp_1)
				{
					do
					{
						// A constrained element in the list is skipped, and its slot keeps the
						// value SetLength gave it. For example, children INTEGER 5, SEQUENCE,
						// INTEGER 9 yield three ids, and the middle one is never read.
						if (!bodies.GetField(i).IsConstrained) {
							prim = (TElASN1SimpleTag)(TElASN1CustomTag)(bodies.GetField(i));
							FBodyIds[i] = SBASN1Tree.__Global.ASN1ReadInteger(prim);
						}
						++ i;
					} while (i <= tmp_1);
				}
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public int BodyPartId
		{
			get
			{
				return GetBodyPartId();
			}
			set
			{
				SetBodyPartId(value);
			}
		}

		public int[] BodyIds
		{
			get
			{
				return GetBodyIds();
			}
			set
			{
				SetBodyIds(value);
			}
		}

		protected internal override byte[] GetOID()
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_LRA_POP_WITNESS;
		}

		internal int GetBodyPartId()
		{
			return FBodyPartId;
		}

		internal void SetBodyPartId(int Value)
		{
			FBodyPartId = Value;
		}

		internal int[] GetBodyIds()
		{
			return FBodyIds;
		}

		internal void SetBodyIds(int[] Value)
		{
			// Cloning keeps the stored ids independent of the caller's array.
			FBodyIds = SBBufferUtils.__Global.CloneArray(Value);
		}


		public override TElControlAttribute.MetaClass GetMetaClass() { return TElLraPopWitnessAttribute.MetaClass.Instance; }
		
		public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElLraPopWitnessAttribute.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			static MetaClass() { Instance = new TElLraPopWitnessAttribute.MetaClass(); }
			public override Type ActualType() { return typeof(TElLraPopWitnessAttribute); }
			public override Object @new() { return new TElLraPopWitnessAttribute(); }
		}

		#region Internals

		internal int FBodyPartId;
		internal int[] FBodyIds;
		#endregion

	} // class TElLraPopWitnessAttribute

	/// <summary>
	/// Get Certificate CMC control attribute.
	/// </summary>
	public class TElGetCertificateAttribute : TElControlAttribute
	{
		/// <summary>
		/// FIssuerName starts null, but SaveToBuffer calls its SaveToTag. It must therefore be set
		/// before saving.
		/// </summary>
		public TElGetCertificateAttribute() : base()
		{
			FIssuerName = null; FSerialNumber = 0;
		}

		public override void Destroy()
		{
			// Only clears the reference; no free is called on the general name here.
			FIssuerName = null;
			base.Destroy();
		}

		/// <summary>
		/// Encodes SEQUENCE { issuer general name, INTEGER serialNumber }. The issuer is written
		/// into a primitive child, so its SaveToTag receives a TElASN1SimpleTag.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag tag;
			TElASN1SimpleTag prim;
			bool result;
			tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tag.TagId = 48;
				prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
				FIssuerName.SaveToTag(prim);
				prim = ((TElASN1SimpleTag)(TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
				SBASN1Tree.__Global.ASN1WriteInteger(prim, FSerialNumber);
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			var tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				if ((tag.Count != 1) || (!tag.GetField(0).IsConstrained))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)(TElASN1CustomTag)(tag.GetField(0));
				// Besides the outer SEQUENCE and the count of two, only the serial number's
				// INTEGER tag is checked. The first child is passed to TElGeneralName.LoadFromTag,
				// and a false result from it is also treated as corruption.
				if ((seq.CheckType(48, true) != true) || (seq.Count != 2) ||
					(!seq.GetField(1).CheckType(2, false)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				FIssuerName = new TElGeneralName();
				if (!FIssuerName.LoadFromTag(seq.GetField(0)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				// The INTEGER is read into an int field, so the serial number is limited to what
				// ASN1ReadInteger returns as an int.
				FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(TElASN1CustomTag)(seq.GetField(1)));
			}
			finally
			{
				object tempObj = tag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				tag = (TElASN1ConstrainedTag)(tempObj);
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public TElGeneralName IssuerName
		{
			get
			{
				return GetIssuerName();
			}
			set
			{
				SetIssuerName(value);
			}
		}

		public int SerialNumber
		{
			get
			{
				return GetSerialNumber();
			}
			set
			{
				SetSerialNumber(value);
			}
		}

		protected internal override byte[] GetOID()
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_GET_CERT;
		}

		internal TElGeneralName GetIssuerName()
		{
			return FIssuerName;
		}

		internal void SetIssuerName(TElGeneralName Value)
		{
			// Stores the reference as given, so the caller and this attribute share the same
			// TElGeneralName object.
			FIssuerName = Value;
		}

		internal int GetSerialNumber()
		{
			return FSerialNumber;
		}

		internal void SetSerialNumber(int Value)
		{
			FSerialNumber = Value;
		}


		public override TElControlAttribute.MetaClass GetMetaClass() { return TElGetCertificateAttribute.MetaClass.Instance; }
		
		public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElGetCertificateAttribute.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			static MetaClass() { Instance = new TElGetCertificateAttribute.MetaClass(); }
			public override Type ActualType() { return typeof(TElGetCertificateAttribute); }
			public override Object @new() { return new TElGetCertificateAttribute(); }
		}

		#region Internals

		internal TElGeneralName FIssuerName;
		internal int FSerialNumber;
		#endregion
	} // class TElGetCertificateAttribute
} // namespace SBCMC
