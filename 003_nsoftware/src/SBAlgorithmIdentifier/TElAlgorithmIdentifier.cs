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

		public virtual void Assign(TElAlgorithmIdentifier Source)
		{
			FAlgorithmOID = SBBufferUtils.__Global.CloneArray(Source.FAlgorithmOID);
		}
	}
}
