using SBCustomFSAdapter;
using SBCryptoProvBuiltIn;
using SBKMIPCommon;
using SBKMIPMessage;
using SBKMIPServer;
using SBUniversalCertStorage;
using SBX509Ex;

// Written from their callers: the fields of TElKMIPBuiltInServer that its first-commit parts use and no file of
// the tree declares (the event fields are those its `event` accessors add to and remove from), and the base hooks for
// authentication, operation attempts and undo, which no first-commit part overrides: they raise the same events as
// TElKMIPServer's (the built-in server has no undo event, so that hook does nothing; start/finish: Storage.cs).
namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer
	{
		// Object State values the attribute checks compare with (KMIP: Pre-Active 1, Active 2).
		protected internal const int osPreActive = 1, osActive = 2;

		protected internal string FStoreFileName;
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal TElUniversalCertStorage FStorage;
		protected internal TElBuiltInCryptoProvider FCryptoProv;
		protected internal TElKMIPSavingEncryptList FSavingEncryptList;
		protected internal TElKMIPSavingSignList FSavingSignList;
		protected internal TElKMIPSavingHashList FSavingHashList;
		protected internal TElX509CertificateEx FCACertificate;
		protected internal TSBKMIPAuthenticationValidateEvent FObribeMexationValidate;
		protected internal TSBKMIPOperationAttemptEvent FOnOperationAttempt;
		protected internal TSBKMIPBuiltInNewSavingEncryptEvent FOnNewSavingEncrypt;
		protected internal TSBKMIPBuiltInGetSavingEncryptCryptoEvent FOnGetSavingEncryptCrypto;
		protected internal TSBKMIPBuiltInGetSavingEncryptIVEvent FOnGetSavingEncryptIV;
		protected internal TSBKMIPBuiltInGetSavingEncryptDataEvent FOnGetSavingEncryptData;
		protected internal TSBKMIPBuiltInModifySavingEncryptEvent FOnModifySavingEncrypt;
		protected internal TSBKMIPBuiltInRemoveSavingEncryptEvent FOnRemoveSavingEncrypt;
		protected internal TSBKMIPBuiltInNewSavingSignEvent FOnNewSavingSign;
		protected internal TSBKMIPBuiltInGetSavingSignCryptoEvent FOnGetSavingSignCrypto;
		protected internal TSBKMIPBuiltInGetSavingSignHashFuncEvent FOnGetSavingSignHashFunc;
		protected internal TSBKMIPBuiltInRemoveSavingSignEvent FOnRemoveSavingSign;
		protected internal TSBKMIPBuiltInNewSavingHashEvent FOnNewSavingHash;
		protected internal TSBKMIPBuiltInGetSavingHashHashFuncEvent FOnGetSavingHashHashFunc;
		protected internal TSBKMIPBuiltInRemoveSavingHashEvent FOnRemoveSavingHash;
		protected internal TSBKMIPBuiltInBeforeGenerateCertificateEvent FOnBeforeGenerateCertificate;
		protected internal TSBKMIPBuiltInAfterGenerateCertificateEvent FOnAfterGenerateCertificate;
		protected internal TSBKMIPBuiltInBeforeGenerateKeyEvent FOnBeforeGenerateKey;
		protected internal TSBKMIPBuiltInAfterGenerateKeyEvent FOnAfterGenerateKey;
		protected internal TSBKMIPBuiltInBeforeGenerateKeyPairEvent FOnBeforeGenerateKeyPair;
		protected internal TSBKMIPBuiltInAfterGenerateKeyPairEvent FOnAfterGenerateKeyPair;
		protected internal TSBKMIPBuiltInBeforeAddCertificateEvent FOnBeforeAddCertificate;
		protected internal TSBKMIPBuiltInAfterAddCertificateEvent FOnAfterAddCertificate;
		protected internal TSBKMIPBuiltInBeforeAddKeyEvent FOnBeforeAddKey;
		protected internal TSBKMIPBuiltInAfterAddKeyEvent FOnAfterAddKey;
		protected internal TSBKMIPBuiltInBeforeDeriveKeyEvent FOnBeforeDeriveKey;
		protected internal TSBKMIPBuiltInAfterDeriveKeyEvent FOnAfterDeriveKey;
		protected internal TSBKMIPBuiltInBeforeRekeyEvent FOnBeforeRekey;
		protected internal TSBKMIPBuiltInAfterRekeyEvent FOnAfterRekey;
		protected internal TSBKMIPBuiltInBeforeRekeyKeyPairEvent FOnBeforeRekeyKeyPair;
		protected internal TSBKMIPBuiltInAfterRekeyKeyPairEvent FOnAfterRekeyKeyPair;
		protected internal TSBKMIPBuiltInBeforeReCertifyEvent FOnBeforeReCertify;
		protected internal TSBKMIPBuiltInAfterReCertifyEvent FOnAfterReCertify;

		protected internal override void DoAuthenticationValidate(TElKMIPCredentialList Authentications, ref bool Validate)
		{
			Validate = false;
			if (FObribeMexationValidate == null)
				throw new SBKMIPConstants.EElKMIPError("Authentication validation handler is not assigned");
			FObribeMexationValidate(this, FConnectionId, Authentications, ref Validate);
		}

		protected internal override void DoOperationAttempt(int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
		{
			if (FOnOperationAttempt != null)
				FOnOperationAttempt(this, FConnectionId, Operation, Authentications, ref Reject);
		}

		protected internal override void DoUndoResponeses(TElKMIPResponseMessage ResponseMessage)
		{
		}

		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>The server keeps its own clone, as the simple server does; null clears the certificate.</summary>
		protected internal void SetCACertificate(TElX509CertificateEx Value)
		{
			if (FCACertificate == Value)
				return;
			object Obj = FCACertificate;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCACertificate = null;
			if (Value != null)
			{
				FCACertificate = new TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
				Value.Clone(FCACertificate, true);
			}
		}

		// The stored forms of attribute values the search compares (MatchesSearchParam) and the operations write: integers
		// as 4 bytes and dates as the 8 bytes of their ticks, both big-endian; flags as one byte.
		protected internal static byte[] SetIntegerValue(int Value)
		{
			return new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		protected internal static int GetIntegerValue(byte[] Value)
		{
			if (Value == null || Value.Length < 4)
				return 0;
			return (Value[0] << 24) | (Value[1] << 16) | (Value[2] << 8) | Value[3];
		}

		protected internal static byte[] SetDateTimeValue(System.DateTime Value)
		{
			long Ticks = Value.Ticks;
			byte[] Result = new byte[8];
			for (int i = 7; i >= 0; i--, Ticks >>= 8)
				Result[i] = (byte)Ticks;
			return Result;
		}

		protected internal static System.DateTime GetDateTimeValue(byte[] Value)
		{
			if (Value == null || Value.Length < 8)
				return SBDateUtils.__Global.EmptyDateTime();
			long Ticks = 0;
			for (int i = 0; i < 8; i++)
				Ticks = (Ticks << 8) | Value[i];
			return new System.DateTime(Ticks);
		}

		protected internal static byte[] SetBooleanValue(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}

		protected internal static bool GetBooleanValue(byte[] Value)
		{
			return Value != null && Value.Length > 0 && Value[0] != 0;
		}
	}
}
