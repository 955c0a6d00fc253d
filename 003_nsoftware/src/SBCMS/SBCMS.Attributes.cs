// Absent from the first commit, written from their callers (TElCMSSignature's attribute reader AdjustSignerInfo,
// its writers AdjustAttributes/SaveUnsignedAttributes, the validation-data and ATS hash code, TElSignedCMSMessage).
// The CAdES attributes whose inner structure no built code reads (signature policy, content reference, commitment type,
// signer location, signer attributes, signature policy store) keep their DER value as loaded or set; certificate and
// revocation references are read and written through the first-commit TElCMSSignerIdentifier/TElCMSRevocationRef.
using SBASN1Tree;

namespace SBCMS
{
	/// <summary>Content digests already computed for a message, by hash algorithm.</summary>
	public class TElCMSContentHash : SBBaseClasses.TSBDisposableBase
	{
		readonly System.Collections.Generic.Dictionary<int, byte[]> FHashes = new System.Collections.Generic.Dictionary<int, byte[]>();

		/// <summary>The cached digest for Algorithm, or an empty array.</summary>
		public byte[] GetHash(int Algorithm)
		{
			byte[] result;
			return FHashes.TryGetValue(Algorithm, out result) ? SBBufferUtils.__Global.CloneArray(result) : SBUtils.__Global.EmptyArray();
		}

		public void SetHash(int Algorithm, byte[] Hash)
		{
			FHashes[Algorithm] = SBBufferUtils.__Global.CloneArray(Hash);
		}

		public void Clear()
		{
			FHashes.Clear();
		}
	}

	/// <summary>An attribute whose value is kept as its DER encoding.</summary>
	public class TElCMSRawValueProperty : TElCMSProperty
	{
		protected internal override byte[] GetValue()
		{
			return SBBufferUtils.__Global.CloneArray(FValue);
		}

		public virtual void Clear()
		{
			FValue = SBUtils.__Global.EmptyArray();
			FIncluded = false;
			FSigned = false;
		}
	}

	/// <summary>A signature policy qualifier: the policy URI (SPuri) or a user notice (SPUserNotice).</summary>
	public class TElCMSSigPolicyQualifier
	{
		public TSBSigPolicyQualifierType QualifierType = TSBSigPolicyQualifierType.spqtCustom;
		public string URI = "", Organization = "", ExplicitText = "";
		internal readonly System.Collections.Generic.List<int> FNoticeNumbers = new System.Collections.Generic.List<int>();

		public int NoticeNumberCount { get { return FNoticeNumbers.Count; } }

		public int this[int Index] { get { return FNoticeNumbers[Index]; } set { FNoticeNumbers[Index] = value; } }

		// The PDF signer engine's policy setup (Core/PdfSigner.cs): a notice number added, then set by index.
		public int AddNoticeNumber() { FNoticeNumbers.Add(0); return FNoticeNumbers.Count - 1; }
	}

	/// <summary>
	/// signature-policy-identifier: SEQUENCE { sigPolicyId OID, sigPolicyHash OtherHashAlgAndValue, sigPolicyQualifiers
	/// SEQUENCE OF SigPolicyQualifierInfo OPTIONAL } (RFC 5126), read into its parts; the value is kept as set.
	/// </summary>
	public class TElCMSSignaturePolicy : TElCMSRawValueProperty
	{
		static readonly byte[] OID_SPURI = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x05, 0x01 };
		static readonly byte[] OID_SPUSERNOTICE = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x05, 0x02 };
		readonly System.Collections.Generic.List<TElCMSSigPolicyQualifier> FQualifiers = new System.Collections.Generic.List<TElCMSSigPolicyQualifier>();
		public byte[] PolicyIdentifier = SBUtils.__Global.EmptyArray();
		public readonly TElCMSHash PolicyHash = new TElCMSHash();

		public int QualifierCount { get { return FQualifiers.Count; } }

		public TElCMSSigPolicyQualifier this[int Index] { get { return FQualifiers[Index]; } }

		// The PDF signer engine's policy setup (Core/PdfSigner.cs): a qualifier added, then filled by index. Held: the
		// value written is the one set (SetValue).
		public int AddQualifier() { FQualifiers.Add(new TElCMSSigPolicyQualifier()); return FQualifiers.Count - 1; }

		public override void Clear()
		{
			base.Clear();
			FQualifiers.Clear();
			PolicyIdentifier = SBUtils.__Global.EmptyArray();
			PolicyHash.Clear();
		}

		protected internal override void SetValue(byte[] Value)
		{
			FQualifiers.Clear();
			PolicyIdentifier = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// signaturePolicyImplied (NULL) has no parts.
				if (tag.LoadFromBuffer(Value) && tag.Count == 1 && tag.GetField(0).CheckType(48, true))
				{
					TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)tag.GetField(0);
					if (seq.Count < 2 || !seq.GetField(0).CheckType(6, false))
						throw new EElCMSError(9229, "Invalid signature policy");
					PolicyIdentifier = ((TElASN1SimpleTag)seq.GetField(0)).Content;
					PolicyHash.LoadFromTag(seq.GetField(1));
					if (seq.Count > 2 && seq.GetField(2).CheckType(48, true))
					{
						TElASN1ConstrainedTag quals = (TElASN1ConstrainedTag)seq.GetField(2);
						for (int i = 0; i < quals.Count; i++)
							FQualifiers.Add(ReadQualifier((TElASN1ConstrainedTag)quals.GetField(i)));
					}
				}
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			base.SetValue(Value);
		}

		static string Text(TElASN1CustomTag Tag)
		{
			byte[] c = ((TElASN1SimpleTag)Tag).Content;
			return Tag.TagId == 30 ? System.Text.Encoding.BigEndianUnicode.GetString(c) : System.Text.Encoding.UTF8.GetString(c);
		}

		static TElCMSSigPolicyQualifier ReadQualifier(TElASN1ConstrainedTag Info)
		{
			TElCMSSigPolicyQualifier q = new TElCMSSigPolicyQualifier();
			byte[] id = ((TElASN1SimpleTag)Info.GetField(0)).Content;
			if (SBBufferUtils.__Global.CompareContent(id, OID_SPURI) && Info.Count > 1)
			{
				q.QualifierType = TSBSigPolicyQualifierType.spqtURI;
				q.URI = Text(Info.GetField(1));
			}
			else if (SBBufferUtils.__Global.CompareContent(id, OID_SPUSERNOTICE) && Info.Count > 1 && Info.GetField(1).CheckType(48, true))
			{
				q.QualifierType = TSBSigPolicyQualifierType.spqtUserNotice;
				TElASN1ConstrainedTag notice = (TElASN1ConstrainedTag)Info.GetField(1);
				for (int i = 0; i < notice.Count; i++)
				{
					TElASN1CustomTag f = notice.GetField(i);
					if (f.CheckType(48, true))
					{
						// NoticeReference: organization, noticeNumbers
						TElASN1ConstrainedTag nr = (TElASN1ConstrainedTag)f;
						q.Organization = Text(nr.GetField(0));
						if (nr.Count > 1)
						{
							TElASN1ConstrainedTag nums = (TElASN1ConstrainedTag)nr.GetField(1);
							for (int j = 0; j < nums.Count; j++)
								q.FNoticeNumbers.Add(SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)nums.GetField(j)));
						}
					}
					else
						q.ExplicitText = Text(f);
				}
			}
			return q;
		}
	}

	public class TElCMSContentReference : TElCMSRawValueProperty { }

	public class TElCMSSignerLocation : TElCMSRawValueProperty { }

	public class TElCMSSignaturePolicyStore : TElCMSRawValueProperty { }

	public class TElCMSSignerAttributes : TElCMSRawValueProperty
	{
		public TSBCMSSignerAttributesVersion Version;

		public override void Clear()
		{
			base.Clear();
			Version = TSBCMSSignerAttributesVersion.saVersion1;
		}
	}

	/// <summary>The commitment type indications: one attribute value each.</summary>
	public class TElCMSCommitmentTypeIndication : TElCMSRawValueProperty
	{
		readonly SBLists.TElByteArrayList FValues = new SBLists.TElByteArrayList();

		// The PDF signer engine's commitment flags and custom commitment OIDs (Core/PdfSigner.cs), held: the values written are
		// those set through SetValues.
		public bool ProofOfOrigin, ProofOfReceipt, ProofOfDelivery, ProofOfSender, ProofOfApproval, ProofOfCreation;
		public readonly SBLists.TElByteArrayList CustomIdentifiers = new SBLists.TElByteArrayList();

		public void GetValues(SBLists.TElByteArrayList Values)
		{
			for (int i = 0; i < FValues.Count; i++)
				Values.Add(SBBufferUtils.__Global.CloneArray(FValues[i]));
		}

		public void SetValues(SBLists.TElByteArrayList Values)
		{
			FValues.Assign(Values);
		}

		public override void Clear()
		{
			base.Clear();
			FValues.Clear();
		}
	}

	/// <summary>complete-certificate-references: SEQUENCE OF OtherCertID.</summary>
	public class TElCMSCertificateRefs : TElCMSProperty
	{
		readonly SBLists.ArrayList FCertIDs = new SBLists.ArrayList();

		protected internal override byte[] GetObjectID() { return SBConstants.__Global.SB_OID_CERTIFICATE_REFS; }

		protected internal override byte[] GetValue()
		{
			byte[] content = SBUtils.__Global.EmptyArray();
			for (int i = 0; i < FCertIDs.Count; i++)
				content = SBBufferUtils.__Global.SBConcatArrays(content, ((TElCMSSignerIdentifier)FCertIDs[i]).Save());
			return SBASN1.__Global.WritePrimitive(48, content);
		}

		protected internal override void SetValue(byte[] Value)
		{
			Clear();
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tag.LoadFromBuffer(Value) || tag.Count != 1 || !tag.GetField(0).CheckType(48, true))
					throw new EElCMSError(9229, "Invalid certificate references");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)tag.GetField(0);
				for (int i = 0; i < seq.Count; i++)
				{
					byte[] item = null;
					int size = 0;
					seq.GetField(i).SaveToBuffer(ref item, ref size);
					SBUtils.__Global.SetLength(ref item, size);
					seq.GetField(i).SaveToBuffer(ref item, ref size);
					((TElCMSSignerIdentifier)FCertIDs[Add()]).Load(item);
				}
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			base.SetValue(Value);
		}

		/// <summary>A new OtherCertID entry.</summary>
		public int Add()
		{
			TElCMSSignerIdentifier id = new TElCMSSignerIdentifier();
			id.SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
			return FCertIDs.Add(id);
		}

		public void Clear()
		{
			for (int i = 0; i < FCertIDs.Count; i++)
				((TElCMSSignerIdentifier)FCertIDs[i]).Free();
			FCertIDs.Clear();
		}

		public int CertIDCount { get { return FCertIDs.Count; } }

		public TElCMSSignerIdentifier this[int Index] { get { return (TElCMSSignerIdentifier)FCertIDs[Index]; } }
	}

	/// <summary>complete-revocation-references: SEQUENCE OF CrlOcspRef.</summary>
	public class TElCMSRevocationRefs : TElCMSProperty
	{
		readonly SBLists.ArrayList FRefs = new SBLists.ArrayList();
		public bool AddASN1ExplicitTagsForEmptyRecords;
		public TSBCMSRevocationRefsWriteMode WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteAll;

		protected internal override byte[] GetObjectID() { return SBConstants.__Global.SB_OID_REVOCATION_REFS; }

		protected internal override byte[] GetValue()
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tag.TagId = 48;
				for (int i = 0; i < FRefs.Count; i++)
					((TElCMSRevocationRef)FRefs[i]).SaveToTag((TElASN1ConstrainedTag)tag.GetField(tag.AddField(true)), AddASN1ExplicitTagsForEmptyRecords, WriteMode);
				byte[] result = null;
				int size = 0;
				tag.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				tag.SaveToBuffer(ref result, ref size);
				return result;
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		protected internal override void SetValue(byte[] Value)
		{
			Clear();
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tag.LoadFromBuffer(Value) || tag.Count != 1 || !tag.GetField(0).CheckType(48, true))
					throw new EElCMSError(9229, "Invalid revocation references");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)tag.GetField(0);
				for (int i = 0; i < seq.Count; i++)
				{
					if (!seq.GetField(i).CheckType(48, true))
						throw new EElCMSError(9229, "Invalid revocation references");
					((TElCMSRevocationRef)FRefs[Add()]).LoadFromTag((TElASN1ConstrainedTag)seq.GetField(i));
				}
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			base.SetValue(Value);
		}

		public int Add()
		{
			return FRefs.Add(new TElCMSRevocationRef());
		}

		public void Clear()
		{
			for (int i = 0; i < FRefs.Count; i++)
				((TElCMSRevocationRef)FRefs[i]).Free();
			FRefs.Clear();
		}

		public int RefCount { get { return FRefs.Count; } }

		public TElCMSRevocationRef this[int Index] { get { return (TElCMSRevocationRef)FRefs[Index]; } }
	}

	/// <summary>
	/// A signed-and-enveloped CMS message. No built code creates one; TElCMSSignature only tests for it when finding the
	/// content it signs.
	/// </summary>
	public class TElSignedAndEnvelopedCMSMessage : TElCMSMessage
	{
	}
}
