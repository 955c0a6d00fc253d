/*
 * Signs a request hash with a pre-shared secret. It draws a fresh 16-byte random salt and then
 * runs 1024 rounds of HMAC keyed with the secret, each round over the salt followed by the
 * previous round's output. The HMAC algorithm is derived from the hash algorithm in
 * Pars.SecurityParameters. The salt, written as text, and the key ID are then appended to
 * SigParams.
 */
using System;
using SBCryptoProv;
using SBHashFunction;
using SBStringList;
using SBUtils;
using SBRandom;
using SBConstants;
using SBBufferUtils;

namespace SBDCSec
{
	public class TElDCClientPSKRequestSignatureHandler : TElDCClientRequestSignatureHandler
	{
		protected internal string FKeyID;

		protected internal string FKeySecret;

		public TElDCClientPSKRequestSignatureHandler() : base()
		{
		}

		public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
		{
			byte[] Result = default;
			TElHMACKeyMaterial KeyMaterial;
			TElHashFunction Hmac;
			string KeyStr;
			int HMACAlgorithm;
			int i;
			byte[] Salt = default;
			byte[] ActualHash;
			// Both checks run before any salt or key material is created; a null or empty value
			// throws EElDCSigningError.
			if (String.IsNullOrEmpty(FKeyID))
			{
				throw new EElDCSigningError(new string("Empty PSK KeyID is not allowed".ToCharArray()));
			}
			if (String.IsNullOrEmpty(FKeySecret))
			{
				throw new EElDCSigningError(new string("Empty PSK KeySecret is not allowed".ToCharArray()));
			}
			
			// A new salt on each call means signing the same hash twice gives different results.
			SBUtils.__Global.SetLength(ref Salt, 16);
			SBRandom.__Global.SBRndGenerate(Salt, 0, (Salt != null) ? Salt.Length : 0);
			KeyMaterial = new TElHMACKeyMaterial(null);
			try
			{
				KeyStr = FKeySecret;
				KeyMaterial.Key = SBUtils.__Global.BytesOfString(KeyStr);
				HMACAlgorithm = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(Pars.SecurityParameters.HashAlgorithm);
				// The working copy is reassigned each round, so the caller's Hash array is left as
				// it was.
				ActualHash = SBBufferUtils.__Global.CloneArray(Hash);
				
				// Round 0 computes HMAC(Salt || Hash), round 1 computes HMAC(Salt || round-0
				// output), and so on up to round 1023.
				for (i = 0; i <= 1023; i++)
				{
					Hmac = new TElHashFunction(HMACAlgorithm, KeyMaterial);
					try
					{
						Hmac.Update(Salt, 0, (Salt != null) ? Salt.Length : 0);
						Hmac.Update(ActualHash, 0, (ActualHash != null) ? ActualHash.Length : 0);
						ActualHash = Hmac.Finish();
					}
					finally
					{
						// The per-round HMAC object is freed even if Update or Finish throws.
						object tempObject = Hmac;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						Hmac = (TElHashFunction)tempObject;
					}
				}
				
				Result = ActualHash;
			}
			finally
			{
				object tempObject2 = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				KeyMaterial = (TElHMACKeyMaterial)tempObject2;
			}
			// These entries are added only after hashing succeeds, so a failure earlier leaves
			// SigParams untouched.
			SigParams.Add("Salt=" + SBBufferUtils.__Global.BinaryToString(Salt, 0, (Salt != null) ? Salt.Length : 0));
			SigParams.Add("KeyID=" + FKeyID);
			return Result;
		}

		public override string GetName()
		{
			string Result = default;
			Result = new string("psk".ToCharArray());
			return Result;
		}

		public string KeyID
		{
			get { return FKeyID; }
			set { FKeyID = value; }
		}

		public string KeySecret
		{
			get { return FKeySecret; }
			set { FKeySecret = value; }
		}
	}
}
