/*
 * Defines five CMC control attributes: batch requests, batch responses, certificate publication,
 * certificate modification and control-processed. Each one converts between its fields and an
 * ASN.1 encoding. SaveToBuffer builds a temporary TElASN1ConstrainedTag tree from the fields and
 * writes it out. LoadFromBuffer parses a buffer into such a tree, checks its shape, fills the
 * fields, and throws EElCertificateRequestError when the structure does not match. In both
 * directions the temporary tree is freed in a finally block. Each class also carries a singleton
 * MetaClass that reports the concrete type and can create a fresh instance.
 */
using System;

using SBASN1Tree;
using SBPKCS10;
using SBAlgorithmIdentifier;
using SBLists;
using static SBConstants.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;


namespace SBCMC
{
	// TElBatchRequestsAttribute
	// Holds a list of body part numbers
	public class TElBatchRequestsAttribute : TElControlAttribute
	{
		/// <summary>
		/// The OID property returns this constant, which identifies the batch-requests control.
		/// </summary>
		protected internal override byte[] GetOID()
		{
			return (byte[])((byte[])SB_CMC_OID_BATCH_REQUESTS);
		}

		// BodyPartList - an array of numbers of body parts
		internal int[] FBodyPartList;

		internal int[] GetBodyPartList()
		{
			return FBodyPartList;
		}

		/// <summary>
		/// The value goes through CloneArray before it is stored. The getter, however, hands back
		/// the stored array itself, so editing the returned array changes what SaveToBuffer writes.
		/// </summary>
		internal void SetBodyPartList(int[] Value)
		{
			FBodyPartList = CloneArray(Value);
		}

		public TElBatchRequestsAttribute() : base()
		{
			// Starting with a zero-length array means an attribute that is saved without ever
			// being given a list encodes as an empty SEQUENCE.
			SetLength(ref FBodyPartList, 0);
		}

		public override void Destroy()
		{
			ReleaseArray(ref FBodyPartList);
			base.Destroy();
		}

		/// <summary>
		/// Writes the list as a SEQUENCE of INTEGERs in list order. For example, a BodyPartList of
		/// {1, 2} becomes SEQUENCE { INTEGER 1, INTEGER 2 }. Buffer, StartIndex and Size are passed
		/// straight to the tag's own SaveToBuffer, whose return value becomes the result.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result;
			TElASN1ConstrainedTag ATag;
			TElASN1SimpleTag ACustomTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ATag.TagId = SB_ASN1_SEQUENCE;
				// The null test lets a list set to null encode as an empty SEQUENCE instead of
				// throwing.
				for (i = 0; FBodyPartList != null && i < FBodyPartList.Length; i++)
				{
					// AddField(false) appends a simple (non-constructed) child and returns its
					// index, and GetField fetches that child so the integer can be written into
					// it.
					ACustomTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(false)));
					ASN1WriteInteger(ACustomTag, FBodyPartList[i]);
				}
				Result = ATag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				// FreeAndNil takes an object by reference, so the tag passes through an object
				// variable and is cast back afterwards.
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
			return Result;
		}

		/// <summary>
		/// Expects exactly one top-level SEQUENCE whose children are all INTEGERs, and replaces
		/// BodyPartList with their values in order. Any other shape throws
		/// EElCertificateRequestError.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag ATag, AInnerTag;
			TElASN1SimpleTag ASimpleTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// ATag serves as a container for the top-level elements found in the buffer.
				// Exactly one element is required, so trailing data or an empty buffer is
				// rejected.
				if (!ATag.LoadFromBuffer(Buffer, StartIndex, Size) || ATag.Count != 1)
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(0));
				// The true argument marks the expected SEQUENCE as a constructed tag, matching the
				// cast to TElASN1ConstrainedTag just above.
				if (!AInnerTag.CheckType(SB_ASN1_SEQUENCE, true))
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}

				// The list is resized before the loop. If a later child is not an INTEGER, the
				// exception leaves the list at its new length with only the entries read so far
				// replaced.
				SetLength(ref FBodyPartList, AInnerTag.Count);
				for (i = 0; i < AInnerTag.Count; i++)
				{
					ASimpleTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(i));
					if (!ASimpleTag.CheckType(SB_ASN1_INTEGER, false))
					{
						throw new EElCertificateRequestError("Control attribute values is corrupted");
					}
					FBodyPartList[i] = ASN1ReadInteger(ASimpleTag);
				}
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
		}


		public byte[] OID { get { return GetOID(); } }

		public int[] BodyPartList
		{
			get
			{
				return GetBodyPartList();
			}
			set
			{
				SetBodyPartList(value);
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElBatchRequestsAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElBatchRequestsAttribute.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElBatchRequestsAttribute.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBatchRequestsAttribute);
			}

			public override object @new()
			{
				return new TElBatchRequestsAttribute();
			}
		}
	}

	/// <summary>
	/// Encodes and decodes exactly like TElBatchRequestsAttribute: a SEQUENCE of INTEGER body part
	/// numbers. The only differences are the OID it returns and its metaclass.
	/// </summary>
	public class TElBatchResponsesAttribute : TElControlAttribute
	{
		protected internal override byte[] GetOID()
		{
			return (byte[])((byte[])SB_CMC_OID_BATCH_RESPONSES);
		}

		// BodyPartList - an array of numbers of body parts
		internal int[] FBodyPartList;

		internal int[] GetBodyPartList()
		{
			return FBodyPartList;
		}

		/// <summary>
		/// The value is stored through CloneArray, while GetBodyPartList returns the stored array
		/// directly.
		/// </summary>
		internal void SetBodyPartList(int[] Value)
		{
			FBodyPartList = CloneArray(Value);
		}

		public TElBatchResponsesAttribute() : base()
		{
			SetLength(ref FBodyPartList, 0);
		}

		public override void Destroy()
		{
			ReleaseArray(ref FBodyPartList);
			base.Destroy();
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result;
			TElASN1ConstrainedTag ATag;
			TElASN1SimpleTag ACustomTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ATag.TagId = SB_ASN1_SEQUENCE;
				// A null list encodes as an empty SEQUENCE, the same as a zero-length one.
				for (i = 0; FBodyPartList != null && i < FBodyPartList.Length; i++)
				{
					ACustomTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(false)));
					ASN1WriteInteger(ACustomTag, FBodyPartList[i]);
				}
				Result = ATag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
			return Result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag ATag, AInnerTag;
			TElASN1SimpleTag ASimpleTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!ATag.LoadFromBuffer(Buffer, StartIndex, Size) || ATag.Count != 1)
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(0));
				if (!AInnerTag.CheckType(SB_ASN1_SEQUENCE, true))
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}

				// The list is resized to the child count before any child is checked, so a
				// non-INTEGER child leaves a list that is partly replaced.
				SetLength(ref FBodyPartList, AInnerTag.Count);

				for (i = 0; i < AInnerTag.Count; i++)
				{
					ASimpleTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(i));
					if (!ASimpleTag.CheckType(SB_ASN1_INTEGER, false))
					{
						throw new EElCertificateRequestError("Control attribute values is corrupted");
					}
					FBodyPartList[i] = ASN1ReadInteger(ASimpleTag);
				}
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
		}


		public byte[] OID { get { return GetOID(); } }

		public int[] BodyPartList
		{
			get
			{
				return GetBodyPartList();
			}
			set
			{
				SetBodyPartList(value);
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElBatchResponsesAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElBatchResponsesAttribute.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElBatchResponsesAttribute.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBatchResponsesAttribute);
			}

			public override object @new()
			{
				return new TElBatchResponsesAttribute();
			}
		}
	}

	// TElPublicationInformationAttribute
	//
	// The attribute value is as follows:
	// PublishCert ::= SEQUENCE {
	//   hashAlg AlgorithmIdentifier,
	//   certHashes SEQUENCE OF OCTET STRING,
	//   pubInfo PKIPublicationInfo}
	//
	public class TElPublicationInformationAttribute : TElControlAttribute
	{
		protected internal override byte[] GetOID()
		{
			return (byte[])((byte[])SB_CMC_OID_PUBLISH_CERT);
		}

		/// <summary>
		/// Starts as null and has no default. HashAlgorithm must be assigned before SaveToBuffer,
		/// because SaveToBuffer calls SaveToTag on it with no null check.
		/// </summary>
		internal TElAlgorithmIdentifier FHashAlgorithm;

		// CertHashes - contains a sequence of one-way hash values
		internal byte[][] FCertHashes;

		// PubInfo - publication destination control
		internal TElPKIPublicationInfo FPubInfo;

		internal TElAlgorithmIdentifier GetHashAlgorithm()
		{
			return FHashAlgorithm;
		}

		internal void SetHashAlgorithm(TElAlgorithmIdentifier Value)
		{
			FHashAlgorithm = Value;
		}

		internal byte[][] GetCertHashes()
		{
			return FCertHashes;
		}

		/// <summary>
		/// Stores the caller's array reference as it is, unlike the body-part setters in this file,
		/// which go through CloneArray.
		/// </summary>
		internal void SetCertHashes(byte[][] Value)
		{
			FCertHashes = Value;
		}

		internal TElPKIPublicationInfo GetPubInfo()
		{
			return FPubInfo;
		}

		public TElPublicationInformationAttribute()
		{
			FHashAlgorithm = null;
			SetLength(ref FCertHashes, 0);
			// PubInfo is read-only and created here, so callers configure the publication data by
			// changing this object rather than replacing it.
			FPubInfo = new TElPKIPublicationInfo();
		}

		public override void Destroy()
		{
			object TempObj;
			// The hash algorithm may still be null if it was never set or loaded, so it is freed
			// only when present. Destroy frees whatever object the field holds, including one that
			// was passed to the setter.
			if (FHashAlgorithm != null)
			{
				TempObj = FHashAlgorithm;
				FreeAndNil(ref TempObj);
				FHashAlgorithm = (TElAlgorithmIdentifier)TempObj;
			}
			TempObj = FPubInfo;
			FreeAndNil(ref TempObj);
			FPubInfo = (TElPKIPublicationInfo)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Writes PublishCert as a SEQUENCE of three parts in fixed order: the algorithm
		/// identifier, a SEQUENCE of hash octet strings, and the publication info. LoadFromBuffer
		/// reads the parts back by position, so this order must not change.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result;
			TElASN1ConstrainedTag ATag, AInnerTag;
			TElASN1SimpleTag ACustomTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ATag.TagId = SB_ASN1_SEQUENCE;
				// AddField(true) appends a constructed child, and SaveToTag fills it with the
				// algorithm identifier's own encoding.
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));

				FHashAlgorithm.SaveToTag(AInnerTag);

				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));
				AInnerTag.TagId = SB_ASN1_SEQUENCE;
				// Hashes are written in array order. A null CertHashes produces an empty inner
				// SEQUENCE.
				for (i = 0; FCertHashes != null && i < FCertHashes.Length; i++)
				{
					ACustomTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(((TElASN1ConstrainedTag)(AInnerTag)).AddField(false)));
					// With WriteHeader switched off, the tag emits its Content unchanged, so the
					// bytes from WriteOctetString make up the whole element.
					ACustomTag.WriteHeader = false;
					ACustomTag.Content = WriteOctetString(FCertHashes[i]);
				}
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));

				// PubInfo fills the third child. Its contents come from whatever was set on the
				// object created in the constructor or by the last load.
				FPubInfo.SaveToTag(AInnerTag);

				Result = ATag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
			return Result;
		}

		/// <summary>
		/// Requires one top-level SEQUENCE with exactly three children, the first two of which are
		/// SEQUENCEs. Every entry in the second child must be an OCTET STRING.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag ATag, AInnerTag, AListTag;
			TElASN1SimpleTag ACustomTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();

			try
			{
				if (!ATag.LoadFromBuffer(Buffer, StartIndex, Size) || ATag.Count != 1)
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}

				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(0));
				// The third child's type is not checked here. It is handed to PubInfo.LoadFromTag
				// as it is after the cast.
				if (!AInnerTag.CheckType(SB_ASN1_SEQUENCE, true) || AInnerTag.Count != 3 || !AInnerTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) || !AInnerTag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				// A new algorithm identifier object is built from the first child and assigned in
				// place of the previous one.
				FHashAlgorithm = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(0)));
				AListTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(1));
				SetLength(ref FCertHashes, AListTag.Count);

				for (i = 0; i < AListTag.Count; i++)
				{
					ACustomTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AListTag)).GetField(i));
					if (!ACustomTag.CheckType(SB_ASN1_OCTETSTRING, false))
					{
						throw new EElCertificateRequestError("Control attribute values is corrupted");
					}
					// Only the octet string's content bytes are kept, without the ASN.1 header, so
					// the values read back are the raw hash values.
					FCertHashes[i] = ACustomTag.Content;
				}
				AListTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(2));
				// Loads into the existing PubInfo object instead of replacing it, so a reference
				// taken earlier from the PubInfo property sees the loaded data.
				FPubInfo.LoadFromTag(AListTag);
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
		}


		public byte[] OID { get { return GetOID(); } }

		public TElAlgorithmIdentifier HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}

		public byte[][] CertHashes
		{
			get
			{
				return GetCertHashes();
			}
			set
			{
				SetCertHashes(value);
			}
		}

		public TElPKIPublicationInfo PubInfo { get { return GetPubInfo(); } }

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElPublicationInformationAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElPublicationInformationAttribute.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElPublicationInformationAttribute.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElPublicationInformationAttribute);
			}

			public override object @new()
			{
				return new TElPublicationInformationAttribute();
			}
		}
	}

	// TElModCertificationRequestAttribute
	//
	// Enables a client to request that a CMC server modifies attributes in an existing certificate.
	// Enables the client to request certificates that are based upon attributes in an existing
	// certificate with much of the definition being supplied by the client rather than the server
	//
	public class TElModCertificationRequestAttribute : TElControlAttribute
	{
		protected internal override byte[] GetOID()
		{
			return (byte[])((byte[])SB_CMC_OID_MOD_CERT_TEMPLATE);
		}

		// PKIDataReference - provides a value indential to that if the same portion of the PKIData object that contains the requested
		// certificate to be modified is protected by a secret key message authentication code or signature
		internal TElBodyPartPath FPKIDataReference;

		// CertReferences - references the certificate to be modified. This value has the same meaning as if the portion of the
		// PKIData object containing the original certificate request had been protected by a secret key message authenticatin code or signature.
		internal int[] FCertReferences;

		// Replace - controls the way the CA handles the certificate modification. If replace = True. the CA replaces the template
		// with the certTemplate value and discards any data from the old certificate that may still persist. Otherwise new attribute values
		// represent modifications to values contained in the old certificate
		internal bool FReplace;

		// CertTemplate - identifies a certificate template to be used to generate the certificate from the old certificate or the new certificate
		// value providing modifications to the old certificate
		internal TElCertTemplate FCertTemplate;

		internal TElBodyPartPath GetPKIDataReference()
		{
			return FPKIDataReference;
		}

		internal int[] GetCertReferences()
		{
			return FCertReferences;
		}

		/// <summary>
		/// Stored through CloneArray, while the getter returns the stored array directly.
		/// </summary>
		internal void SetCertReferences(int[] Value)
		{
			FCertReferences = CloneArray(Value);
		}

		internal bool GetReplace()
		{
			return FReplace;
		}

		internal void SetReplace(bool Value)
		{
			FReplace = Value;
		}

		internal TElCertTemplate GetCertTemplate()
		{
			return FCertTemplate;
		}

		public TElModCertificationRequestAttribute()
		{
			FPKIDataReference = new TElBodyPartPath();
			SetLength(ref FCertReferences, 0);
			// Replace defaults to true. SaveToBuffer always writes the boolean, even when it holds
			// this default.
			FReplace = true;
			FCertTemplate = new TElCertTemplate();
		}

		public override void Destroy()
		{
			object TempObj;

			TempObj = FPKIDataReference;
			FreeAndNil(ref TempObj);
			FPKIDataReference = (TElBodyPartPath)TempObj;

			TempObj = FCertTemplate;
			FreeAndNil(ref TempObj);
			FCertTemplate = (TElCertTemplate)TempObj;

			base.Destroy();
		}

		/// <summary>
		/// Writes four parts in fixed order: the body part path, a SEQUENCE of INTEGER certificate
		/// references, the Replace BOOLEAN, and the certificate template. LoadFromBuffer checks and
		/// reads them by position.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result;
			TElASN1ConstrainedTag ATag, AInnerTag;
			TElASN1SimpleTag ASimpleTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ATag.TagId = SB_ASN1_SEQUENCE;
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));
				FPKIDataReference.SaveToTag(AInnerTag);

				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));
				AInnerTag.TagId = SB_ASN1_SEQUENCE;
				// A null CertReferences produces an empty SEQUENCE. For example, {3, 5} gives
				// SEQUENCE { INTEGER 3, INTEGER 5 }.
				for (i = 0; FCertReferences != null && i < FCertReferences.Length; i++)
				{
					ASimpleTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(((TElASN1ConstrainedTag)(AInnerTag)).AddField(false)));
					ASN1WriteInteger(ASimpleTag, FCertReferences[i]);
				}
				// The boolean is a simple child added directly to the outer SEQUENCE, between the
				// two constructed parts.
				ASimpleTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(false)));
				ASN1WriteBoolean(ASimpleTag, FReplace);

				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));

				FCertTemplate.SaveToTag(AInnerTag);

				Result = ATag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}

			return Result;
		}

		/// <summary>
		/// Needs one top-level SEQUENCE of exactly four children typed SEQUENCE, SEQUENCE, BOOLEAN
		/// and SEQUENCE. Any mismatch, or a non-INTEGER inside the reference list, throws
		/// EElCertificateRequestError.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag ATag, AInnerTag, AListTag;
			TElASN1SimpleTag ASimpleTag;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();

			try
			{
				if (!ATag.LoadFromBuffer(Buffer, StartIndex, Size) || ATag.Count != 1)
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}

				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(0));
				if (!AInnerTag.CheckType(SB_ASN1_SEQUENCE, true) || AInnerTag.Count != 4 || !AInnerTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) || !AInnerTag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true) || !AInnerTag.GetField(2).CheckType(SB_ASN1_BOOLEAN, false) || !AInnerTag.GetField(3).CheckType(SB_ASN1_SEQUENCE, true))
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}

				// A fresh path object is created here, and a fresh template object is created
				// further down. References taken earlier from PKIDataReference or CertTemplate
				// therefore no longer track this attribute after a load.
				FPKIDataReference = new TElBodyPartPath();
				FPKIDataReference.LoadFromTag((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(0)));
				AListTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(1));
				// The reference list is resized before its entries are checked. A bad entry throws
				// with the list already at its new length.
				SetLength(ref FCertReferences, AListTag.Count);
				for (i = 0; i < AListTag.Count; i++)
				{
					ASimpleTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AListTag)).GetField(i));
					if (!ASimpleTag.CheckType(SB_ASN1_INTEGER, false))
					{
						throw new EElCertificateRequestError("Control attribute values is corrupted");
					}
					FCertReferences[i] = ASN1ReadInteger(ASimpleTag);
				}
				ASimpleTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(2));
				// The third child was already checked to be a BOOLEAN, so reading it directly is
				// consistent with the type test above.
				FReplace = ASN1ReadBoolean(ASimpleTag);

				AListTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(3));
				FCertTemplate = new TElCertTemplate();
				FCertTemplate.LoadFromTag(AListTag);
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
		}


		public byte[] OID { get { return GetOID(); } }

		/// <summary>
		/// Read-only: callers change the path through the returned object. After a load that object
		/// is a new instance.
		/// </summary>
		public TElBodyPartPath PKIDataReference { get { return GetPKIDataReference(); } }

		public int[] CertReferences
		{
			get
			{
				return GetCertReferences();
			}
			set
			{
				SetCertReferences(value);
			}
		}

		public bool Replace
		{
			get
			{
				return GetReplace();
			}
			set
			{
				SetReplace(value);
			}
		}

		public TElCertTemplate CertTemplate { get { return GetCertTemplate(); } }

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElModCertificationRequestAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElModCertificationRequestAttribute.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElModCertificationRequestAttribute.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElModCertificationRequestAttribute);
			}

			public override object @new()
			{
				return new TElModCertificationRequestAttribute();
			}
		}
	}

	// TElControlProcessedAttribute
	//
	// The complete set of body parts is defined by a sequence of body part reference, providing a mechanism
	// that allows the reference either a path to a body part or an id that can be bound to a body part via the bodyIdAttribute
	public class TElControlProcessedAttribute : TElControlAttribute
	{
		protected internal override byte[] GetOID()
		{
			return (byte[])((byte[])SB_CMC_OID_CONTROL_PROCESSED);
		}

		// The BodyList property provides access to the body part references,
		// each of them being either a BodyPartID or a BodyPartPath
		internal ArrayList FBodyList;

		/// <summary>
		/// Bounds are checked explicitly, so a bad index raises ArgumentOutOfRangeException. An
		/// element that is not a TElBodyPartReference would come back as null because of the as
		/// cast.
		/// </summary>
		internal TElBodyPartReference GetBodyList(int Index)
		{
			if (Index < 0 || Index >= FBodyList.Count)
			{
				throw new System.ArgumentOutOfRangeException("Index out of range");
			}
			TElBodyPartReference result = FBodyList[Index] as TElBodyPartReference;
			return result;
		}

		internal int GetBodyListCount()
		{
			int Result = FBodyList.Count;
			return Result;
		}

		public TElControlProcessedAttribute() : base()
		{
			FBodyList = new ArrayList();
		}

		public override void Destroy()
		{
			object TempObj = FBodyList;
			FreeAndNil(ref TempObj);
			FBodyList = (ArrayList)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Returns the new entry's index, which is the position the BodyList indexer and
		/// RemoveBodyPartReferece use for it.
		/// </summary>
		public int AddBodyPartReference(TElBodyPartReference Ref)
		{
			int Result = FBodyList.Add(Ref);
			return Result;
		}

		/// <summary>
		/// Removing an entry shifts every later entry down by one index.
		/// </summary>
		public void RemoveBodyPartReferece(int Idx)
		{
			if (Idx < 0 || Idx >= FBodyList.Count)
			{
				throw new System.ArgumentOutOfRangeException("Index out of range");
			}
			FBodyList.RemoveAt(Idx);
		}

		/// <summary>
		/// Writes a SEQUENCE holding one inner SEQUENCE of references. Each TElBodyPartID becomes a
		/// simple child and each TElBodyPartPath a constructed child, in list order.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result;
			TElASN1ConstrainedTag ATag, AInnerTag, APathTag;
			TElASN1SimpleTag ACustomTag;
			object o;
			int i;

			// An empty list is rejected before any tag is allocated, matching LoadFromBuffer,
			// which rejects an empty reference list.
			if (FBodyList.Count < 1)
			{
				throw new EElCertificateRequestError("BodyList property should contain at least one value");
			}
			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ATag.TagId = SB_ASN1_SEQUENCE;
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(((TElASN1ConstrainedTag)(ATag)).AddField(true)));
				AInnerTag.TagId = SB_ASN1_SEQUENCE;
				for (i = 0; i < FBodyList.Count; i++)
				{
					o = FBodyList[i];
					// An entry that is neither a TElBodyPartID nor a TElBodyPartPath matches
					// neither branch and is left out of the output without an error.
					if (o is TElBodyPartID)
					{
						ACustomTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(((TElASN1ConstrainedTag)(AInnerTag)).AddField(false)));
						((TElBodyPartID)o).SaveToTag(ACustomTag);
					}
					else
					{
						if (o is TElBodyPartPath)
						{
							APathTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(((TElASN1ConstrainedTag)(AInnerTag)).AddField(true)));
							((TElBodyPartPath)o).SaveToTag(APathTag);
						}
					}
				}
				Result = ATag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
			return Result;
		}

		/// <summary>
		/// Expects one top-level SEQUENCE whose first child is a non-empty SEQUENCE of references.
		/// An INTEGER becomes a TElBodyPartID, a SEQUENCE becomes a TElBodyPartPath, and any other
		/// type throws.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag ATag, AInnerTag, AListTag;
			TElASN1SimpleTag ACustomTag;
			TElBodyPartReference APathRef;
			int i;

			ATag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!ATag.LoadFromBuffer(Buffer, StartIndex, Size) || ATag.Count != 1)
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				AInnerTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ATag)).GetField(0));
				// Only the first child of the outer SEQUENCE is checked and read, and the number
				// of children is not tested.
				if (!AInnerTag.CheckType(SB_ASN1_SEQUENCE, true) || !AInnerTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				AListTag = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AInnerTag)).GetField(0));
				if (AListTag.Count == 0)
				{
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				// The list is cleared only after the outer structure passes its checks. A failure
				// inside the loop still leaves the entries added so far in place.
				FBodyList.Clear();
				for (i = 0; i < AListTag.Count; i++)
				{
					// The element's type alone decides which reference class it becomes. For
					// example, INTEGER 7 becomes a TElBodyPartID, and a nested SEQUENCE becomes a
					// TElBodyPartPath.
					if (AListTag.GetField(i).CheckType(SB_ASN1_INTEGER, false))
					{
						ACustomTag = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(AListTag)).GetField(i));
						APathRef = new TElBodyPartID();
						((TElBodyPartID)APathRef).LoadFromTag(ACustomTag);
						FBodyList.Add(APathRef);
					}
					else
					{
						if (AListTag.GetField(i).CheckType(SB_ASN1_SEQUENCE, true))
						{
							APathRef = new TElBodyPartPath();
							((TElBodyPartPath)APathRef).LoadFromTag((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(AListTag)).GetField(i)));
							FBodyList.Add(APathRef);
						}
						else
						{
							throw new EElCertificateRequestError("Control attribute values is corrupted");
						}
					}
				}
			}
			finally
			{
				object TempObj = ATag;
				FreeAndNil(ref TempObj);
				ATag = (TElASN1ConstrainedTag)TempObj;
			}
		}


		public byte[] OID { get { return GetOID(); } }

		/// <summary>
		/// IndexerName makes this indexer appear under the name BodyList rather than the default
		/// Item. Reading entries uses GetBodyList's bounds check, and BodyListCount gives the valid
		/// range.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("BodyList")]
		public TElBodyPartReference this[int Index] { get { return GetBodyList(Index); } }

		public int BodyListCount { get { return GetBodyListCount(); } }

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElControlProcessedAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElControlProcessedAttribute.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElControlProcessedAttribute.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElControlProcessedAttribute);
			}

			public override object @new()
			{
				return new TElControlProcessedAttribute();
			}
		}
	}
}
