// Written from its callers (the EC/ML-DSA/ML-KEM identifiers of this unit): the base TElAlgorithmIdentifier and its error class
// are absent from the first commit. Only the members the subclasses use or override.
namespace SBAlgorithmIdentifier
{
	public class EElAlgorithmIdentifierError : SBBaseClasses.ESecureBlackboxError
	{
		public EElAlgorithmIdentifierError(string AMessage) : base(AMessage) { }
	}

	/// <summary>An AlgorithmIdentifier: the algorithm OID plus parameters the subclasses read and write.</summary>
	public class TElAlgorithmIdentifier : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FAlgorithmOID = new byte[0];

		internal virtual void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
		}

		internal virtual void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
		}

		internal virtual bool CheckAlgorithmOID(byte[] OID)
		{
			return true;
		}

		/// <summary>Sets the OID after the subclass has accepted it.</summary>
		internal virtual void SetAlgorithmOID(byte[] Value)
		{
			if (!CheckAlgorithmOID(Value))
				throw new EElAlgorithmIdentifierError("Invalid algorithm OID");
			FAlgorithmOID = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal virtual bool GetIsSignatureAlgorithm()
		{
			return false;
		}

		internal virtual bool GetIsPublicKeyAlgorithm()
		{
			return false;
		}

		internal virtual bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		internal virtual int GetSignatureHashAlgorithm()
		{
			return SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>The algorithm code of the OID (SBConstants' known-OID table; 32767 when unknown).</summary>
		public int Algorithm
		{
			get { return SBConstants.__Global.GetAlgorithmByOID(FAlgorithmOID); }
		}

		public byte[] AlgorithmOID
		{
			get { return FAlgorithmOID; }
			set { SetAlgorithmOID(value); }
		}

		/// <summary>Loads the AlgorithmIdentifier SEQUENCE { OID, parameters } in Tag: the OID, then the subclass's parameters.</summary>
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (Tag == null || !Tag.CheckType(0x30, true) || Tag.Count < 1 || !Tag.GetField(0).CheckType(6, false))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			SetAlgorithmOID(Tag.GetField(0).Content);
			LoadParameters(Tag);
		}

		/// <summary>Writes the AlgorithmIdentifier SEQUENCE into Buffer (Size: room on entry, length on return).</summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			Tag.TagId = 0x30;
			SBASN1Tree.TElASN1SimpleTag Oid = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			Oid.TagId = 6;
			Oid.Content = FAlgorithmOID;
			SaveParameters(Tag);
			return Tag.SaveToBuffer(ref Buffer, ref Size);
		}

		public virtual void Assign(TElAlgorithmIdentifier Source)
		{
			FAlgorithmOID = SBBufferUtils.__Global.CloneArray(Source.FAlgorithmOID);
		}
	}
}
