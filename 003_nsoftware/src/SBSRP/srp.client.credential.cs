using System;
using SBConstants;
using SBUtils;
using SBRandom;
using SBStrUtils;
using SHA256;
using SHA1;
using SBSHA2;
using MD5;
using SBMD;
using SBASN1;
using SBASN1Tree;
using SBWinCertStorage;
using SBX509;
using SBPKCS7;
using SBCustomCertStorage;
using SBConstants;

namespace SBSRP
{
	/// <summary>
	/// Represents SRP credentials on the client side.
	/// </summary>
	public class TElSRPCredential : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FUsername;
		
		protected internal byte[] FPrime;
		
		protected internal byte[] FGenerator;
		
		protected internal byte[] FSalt;
		
		protected internal byte[] FVerifier;

		protected internal void GenerateVerifier(string Username, string Password)
		{
			// The salt is always 20 bytes of fresh random data, which meets the 20-byte minimum
			// that both Load overloads enforce.
			SBUtils.__Global.SetLength(ref FSalt, 20);
			SBRandom.__Global.SBRndGenerate(FSalt, 0, FSalt != null ? ((System.Array)FSalt).Length : 0);
			
			// The prime and generator must already be set, because the verifier is derived from
			// them together with the new salt.
			FVerifier = __Global.SrpGenerateVerifier(Username, Password, FPrime, FGenerator, FSalt);
		}
		
		public TElSRPCredential() : base()
		{
			FUsername = "";
			FPrime = SBUtils.__Global.EmptyArray();
			FGenerator = SBUtils.__Global.EmptyArray();
			FSalt = SBUtils.__Global.EmptyArray();
			FVerifier = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPrime);
			SBUtils.__Global.ReleaseArray(ref FGenerator);
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseArray(ref FVerifier);
			base.Destroy();
		}

		/// <summary>
		/// Generates a new credential based on the specified parameters.
		/// </summary>
		/// <param name="Username">The username.</param>
		/// <param name="Password">The password.</param>
		/// <param name="PrimeLen">The required prime length.</param>
		public void Generate(string Username, string Password, TSBSRPCredentialPrimeLen PrimeLen)
		{
			// An unlisted PrimeLen value matches no case, so the prime and generator stay as they
			// were, empty for a new instance, and the verifier is still computed from them.
			switch (PrimeLen)
			{
				case TSBSRPCredentialPrimeLen.cpl1024:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_1024, 0, __Global.TSRPPrimes_1024 != null ? ((System.Array)__Global.TSRPPrimes_1024).Length : 0);
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(2);
					break;
				case TSBSRPCredentialPrimeLen.cpl1536:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_1536, 0, __Global.TSRPPrimes_1536 != null ? ((System.Array)__Global.TSRPPrimes_1536).Length : 0);
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(2);
					break;
				case TSBSRPCredentialPrimeLen.cpl2048:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_2048, 0, __Global.TSRPPrimes_2048 != null ? ((System.Array)__Global.TSRPPrimes_2048).Length : 0);
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(2);
					break;
				case TSBSRPCredentialPrimeLen.cpl3072:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_3072, 0, __Global.TSRPPrimes_3072 != null ? ((System.Array)__Global.TSRPPrimes_3072).Length : 0);
					// Groups of 3072 bits and above use generator 5, and the 8192-bit group uses
					// 19; the 1024 to 2048-bit groups use 2.
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(5);
					break;
				case TSBSRPCredentialPrimeLen.cpl4096:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_4096, 0, __Global.TSRPPrimes_4096 != null ? ((System.Array)__Global.TSRPPrimes_4096).Length : 0);
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(5);
					break;
				case TSBSRPCredentialPrimeLen.cpl6144:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_6144, 0, __Global.TSRPPrimes_6144 != null ? ((System.Array)__Global.TSRPPrimes_6144).Length : 0);
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(5);
					break;
				case TSBSRPCredentialPrimeLen.cpl8192:
					FPrime = SBBufferUtils.__Global.CloneArray(__Global.TSRPPrimes_8192, 0, __Global.TSRPPrimes_8192 != null ? ((System.Array)__Global.TSRPPrimes_8192).Length : 0);
					FGenerator = SBBufferUtils.__Global.GetByteArrayFromByte(19);
					break;
			}
			// The username is stored before the verifier is computed, so the verifier must not
			// throw if the username is to stay consistent with it.
			this.FUsername = Username;
			this.GenerateVerifier(Username, Password);
		}

		/// <summary>
		/// Generates a new credential based on the specified parameters.
		/// </summary>
		/// <param name="Username">The username.</param>
		/// <param name="Password">The password.</param>
		/// <param name="Prime">The prime value.</param>
		/// <param name="Generator">The generator value.</param>
		public void Generate(string Username, string Password, byte[] Prime, byte[] Generator)
		{
			this.FUsername = Username;
			// The caller's arrays are cloned, so later changes to them do not affect this
			// credential. Unlike Load, no length check is applied here.
			this.FPrime = SBBufferUtils.__Global.CloneArray(Prime);
			this.FGenerator = SBBufferUtils.__Global.CloneArray(Generator);
			this.GenerateVerifier(Username, Password);
		}

		/// <summary>
		/// Loads the SRP credential from its string representation.
		/// </summary>
		/// <param name="Data">The string representation of the credential.</param>
		public void Load(string Data)
		{
			// The expected format is the five tab-separated fields written by Save: username, then
			// salt, prime, generator and verifier, each in Base64. Fields after the fifth are
			// ignored.
			string[] Parts = SBStrUtils.__Global.StringSplit(Data, '\t');
			if ((Parts != null ? ((System.Array)Parts).Length : 0) < 5)
			{
				throw new SBBaseClasses.ESecureBlackboxError("Invalid SRP verifier");
			}

			FSalt = SBEncoding.__Global.Base64DecodeArray(Parts[1]);
			FPrime = SBEncoding.__Global.Base64DecodeArray(Parts[2]);
			FGenerator = SBEncoding.__Global.Base64DecodeArray(Parts[3]);
			FVerifier = SBEncoding.__Global.Base64DecodeArray(Parts[4]);

			// The minimums are a 20-byte salt and a 128-byte verifier and prime, which is 1024
			// bits. The generator is not checked.
			if ((FSalt != null ? ((System.Array)FSalt).Length : 0) < 20 || (FVerifier != null ? ((System.Array)FVerifier).Length : 0) < 128 || (FPrime != null ? ((System.Array)FPrime).Length : 0) < 128)
			{
				throw new SBBaseClasses.ESecureBlackboxError("SRP verifier is too short");
			}

			// The username is assigned only after validation, but the byte fields are already
			// overwritten if the check throws, so a failed Load leaves the credential mixed.
			this.FUsername = Parts[0];
		}

		/// <summary>
		/// Loads the SRP credential from its components.
		/// </summary>
		/// <param name="Username">Our username.</param>
		/// <param name="Salt">The salt value.</param>
		/// <param name="Prime">The prime value.</param>
		/// <param name="Generator">The generator value.</param>
		/// <param name="Verifier">The verifier value.</param>
		public void Load(string Username, byte[] Salt, byte[] Prime, byte[] Generator, byte[] Verifier)
		{
			FSalt = SBBufferUtils.__Global.CloneArray(Salt);
			FPrime = SBBufferUtils.__Global.CloneArray(Prime);
			FGenerator = SBBufferUtils.__Global.CloneArray(Generator);
			FVerifier = SBBufferUtils.__Global.CloneArray(Verifier);

			// The same minimums apply as for the string form: a 20-byte salt and a 128-byte
			// verifier and prime.
			if ((FSalt != null ? ((System.Array)FSalt).Length : 0) < 20 || (FVerifier != null ? ((System.Array)FVerifier).Length : 0) < 128 || (FPrime != null ? ((System.Array)FPrime).Length : 0) < 128)
			{
				throw new SBBaseClasses.ESecureBlackboxError("SRP verifier is too short");
			}

			this.FUsername = Username;
		}

		/// <summary>
		/// Returns a string representation of the SRP credential.
		/// </summary>
		/// <returns>The string representation of the credential.</returns>
		public string Save()
		{
			// Fields are joined with tabs in the order Load reads them, so a username that
			// contains a tab will not load back correctly.
			return this.FUsername + "\t" + 
                SBEncoding.__Global.Base64EncodeArray(FSalt, false) + "\t" + 
                SBEncoding.__Global.Base64EncodeArray(FPrime, false) + "\t" + 
                SBEncoding.__Global.Base64EncodeArray(FGenerator, false) + "\t" + 
                SBEncoding.__Global.Base64EncodeArray(FVerifier, false);
		}

		/// <summary>
		/// The username.
		/// </summary>
		public string Username
		{
			get { return this.FUsername; }
		}

		/// <summary>
		/// The prime value.
		/// </summary>
		public byte[] Prime
		{
			get { return this.FPrime; }
		}

		/// <summary>
		/// The generator value.
		/// </summary>
		public byte[] Generator
		{
			get { return this.FGenerator; }
			// The generator is the only component with a setter. Changing it does not recompute
			// the verifier.
			set { this.FGenerator = value; }
		}

		/// <summary>
		/// The salt value.
		/// </summary>
		public byte[] Salt
		{
			get { return this.FSalt; }
		}

		/// <summary>
		/// The verifier value.
		/// </summary>
		public byte[] Verifier
		{
			get { return this.FVerifier; }
		}
	}
}
