/*
 * Converts PGP settings between integer codes, text names and the library's enumeration types, in
 * both directions, so a value kept as an int or a string can be turned into the library type and
 * back. Every method is static and is a lookup that reads nothing but its argument, so the methods
 * share no state and need no call order. Unmatched input is never rejected; each method falls back
 * to its own default, which may be "Unknown", 0, -1, 15, 255 or a chosen enum member. The hash
 * pair alone hands off to SBPGPUtils and CryptoHelpers, and it turns any exception they throw into
 * a fallback value.
 */
namespace Core
{
	public class PgpAlgorithmMapper
	{
		/// <summary>
		/// Returns true only for the codes 0, 3, 4, 5 and 6, and false for every other value,
		/// negatives included. The switch sets an int flag and the result is read from it, so
		/// adding a case only means setting the flag to 1 in it.
		/// </summary>
		public static bool IsAlgorithmAllowed(int code)
		{
			bool result;
			int key = code;
			int flag;
			switch (key)
			{
				case 0:
				case 3:
				case 4:
				case 5:
				case 6:
				{
					flag = 1;
					break;
				}
				default:
				{
					flag = 0;
					break;
				}
			}
			result = flag != 0;
			return result;
		}

		/// <summary>
		/// Returns true when the code is 0 or 1 and false for any other value, such as 2 or -1.
		/// </summary>
		public static bool IsBinaryFlagSet(int code)
		{
			bool result;
			int key = code;
			int flag;
			if (key != 0 && key != 1)
			{
				flag = 0;
			}
			else
			{
				flag = 1;
			}
			result = flag != 0;
			return result;
		}

		/// <summary>
		/// Turns a curve code from 1 to 7 into its name, and anything else into "Unknown".
		/// GetCurveId gives back the same codes for these names, so the two round-trip: 4 gives
		/// "ED25519", and "ED25519" gives 4.
		/// </summary>
		public static string GetCurveName(int code)
		{
			string result;
			int key = code;
			switch (key)
			{
				case 1:
				{
					result = "P256";
					break;
				}
				case 2:
				{
					result = "P384";
					break;
				}
				case 3:
				{
					result = "P521";
					break;
				}
				case 4:
				{
					result = "ED25519";
					break;
				}
				case 5:
				{
					result = "CURVE25519";
					break;
				}
				case 6:
				{
					result = "BRAINPOOLP256";
					break;
				}
				case 7:
				{
					result = "BRAINPOOLP512";
					break;
				}
				default:
				{
					result = "Unknown";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the name against each known curve name in turn and returns the code of the
		/// first match. Any other name gives 0, which GetCurveName turns into "Unknown".
		/// </summary>
		public static int GetCurveId(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "P256", true))
			{
				result = 1;
			}
			else
				if (SBStrUtils.__Global.StringEquals(name, "P384", true))
				{
					result = 2;
				}
				else
					if (SBStrUtils.__Global.StringEquals(name, "P521", true))
					{
						result = 3;
					}
					else
						if (SBStrUtils.__Global.StringEquals(name, "ED25519", true))
						{
							result = 4;
						}
						else
							if (SBStrUtils.__Global.StringEquals(name, "CURVE25519", true))
							{
								result = 5;
							}
							else
								if (SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP256", true) || SBStrUtils.__Global.StringEquals(name, "BRAINPOOL256", true))
								{
									result = 6;
								}
								else
									if (SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP512", true) || SBStrUtils.__Global.StringEquals(name, "BRAINPOOL512", true))
									{
										result = 7;
									}
									else
									{
										result = 0;
									}

			return result;
		}

		/// <summary>
		/// Turns a public-key algorithm code into its name. Codes that are not listed, such as 21,
		/// 23 and 24, give "Unknown".
		/// </summary>
		public static string GetPublicKeyAlgorithmName(int code)
		{
			string result;
			int key = code;
			switch (key)
			{
				case 1:
				{
					result = "RSA";
					break;
				}
				case 2:
				{
					result = "RSA-encrypt";
					break;
				}
				case 3:
				{
					result = "RSA-sign";
					break;
				}
				case 16:
				{
					result = "Elgamal-encrypt";
					break;
				}
				case 17:
				{
					result = "DSA";
					break;
				}
				case 18:
				{
					result = "ECDH";
					break;
				}
				case 19:
				{
					result = "ECDSA";
					break;
				}
				case 20:
				{
					result = "Elgamal";
					break;
				}
				case 22:
				{
					result = "EDDSA";
					break;
				}
				case 25:
				{
					result = "X25519";
					break;
				}
				case 26:
				{
					result = "X448";
					break;
				}
				case 27:
				{
					result = "ED25519";
					break;
				}
				case 28:
				{
					result = "ED448";
					break;
				}
				default:
				{
					result = "Unknown";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The reverse of GetPublicKeyAlgorithmName: each name listed there gives back its code. An
		/// unmatched name gives -1, not 0, and GetPublicKeyAlgorithmName turns -1 into "Unknown".
		/// </summary>
		public static int GetPublicKeyAlgorithmId(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "RSA", true))
			{
				result = 1;
			}
			else
				if (SBStrUtils.__Global.StringEquals(name, "RSA-encrypt", true))
				{
					result = 2;
				}
				else
					if (SBStrUtils.__Global.StringEquals(name, "RSA-sign", true))
					{
						result = 3;
					}
					else
						if (SBStrUtils.__Global.StringEquals(name, "DSA", true))
						{
							result = 17;
						}
						else
							if (SBStrUtils.__Global.StringEquals(name, "Elgamal", true))
							{
								result = 20;
							}
							else
								if (SBStrUtils.__Global.StringEquals(name, "Elgamal-encrypt", true))
								{
									result = 16;
								}
								else
									if (SBStrUtils.__Global.StringEquals(name, "ECDH", true))
									{
										result = 18;
									}
									else
										if (SBStrUtils.__Global.StringEquals(name, "ECDSA", true))
										{
											result = 19;
										}
										else
											if (SBStrUtils.__Global.StringEquals(name, "EDDSA", true))
											{
												result = 22;
											}
											else
												if (SBStrUtils.__Global.StringEquals(name, "ED25519", true))
												{
													result = 27;
												}
												else
													if (SBStrUtils.__Global.StringEquals(name, "ED448", true))
													{
														result = 28;
													}
													else
														if (SBStrUtils.__Global.StringEquals(name, "X25519", true))
														{
															result = 25;
														}
														else
															if (SBStrUtils.__Global.StringEquals(name, "X448", true))
															{
																result = 26;
															}
															else
															{
																result = -1;
															}

			return result;
		}

		/// <summary>
		/// Code 0 is handled here as "Auto" and never reaches the library. Any other code goes
		/// through two steps: SBPGPUtils turns it into the library's digest identifier, then
		/// CryptoHelpers turns that into a name.
		/// </summary>
		public static string GetHashAlgorithmName(int code)
		{
			string result;
			if (code == 0)
			{
				result = "Auto";
			}
			else
			{
				try
				{
					result = CryptoHelpers.GetHashAlgorithmName(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(code));
				}
				catch (System.Exception)
				{
					result = "Unknown";
				}
			}
			return result;
		}

		/// <summary>
		/// Runs the same two steps as GetHashAlgorithmName in reverse: CryptoHelpers turns the name
		/// into an identifier, then SBPGPUtils turns that into a PGP code.
		/// </summary>
		public static int GetHashAlgorithmId(string name)
		{
			int result;
			// Both "Auto" and the empty string give 0, and GetHashAlgorithmName turns 0 back into
			// "Auto".
			if (SBStrUtils.__Global.StringEquals(name, "Auto", true) || name == "")
			{
				result = 0;
			}
			else
			{
				try
				{
					result = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(CryptoHelpers.GetHashAlgorithmId(name));
				}
				catch (System.Exception)
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Turns a symmetric cipher code into its name. The codes 5 and 6 and everything above 10
		/// are not listed and give "Unknown".
		/// </summary>
		public static string GetSymmetricAlgorithmName(int code)
		{
			string result;
			int key = code;
			switch (key)
			{
				case 0:
				{
					result = "Plaintext";
					break;
				}
				case 1:
				{
					result = "Idea";
					break;
				}
				case 2:
				{
					result = "3DES";
					break;
				}
				case 3:
				{
					result = "CAST5";
					break;
				}
				case 4:
				{
					result = "Blowfish";
					break;
				}
				case 7:
				{
					result = "AES128";
					break;
				}
				case 8:
				{
					result = "AES192";
					break;
				}
				case 9:
				{
					result = "AES256";
					break;
				}
				case 10:
				{
					result = "Twofish256";
					break;
				}
				default:
				{
					result = "Unknown";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The reverse of GetSymmetricAlgorithmName. An unmatched name gives -1, because 0 is
		/// already taken by "Plaintext".
		/// </summary>
		public static int GetSymmetricAlgorithmId(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "Plaintext", true))
			{
				result = 0;
			}
			else
				if (SBStrUtils.__Global.StringEquals(name, "Idea", true))
				{
					result = 1;
				}
				else
					if (SBStrUtils.__Global.StringEquals(name, "3DES", true))
					{
						result = 2;
					}
					else
						if (SBStrUtils.__Global.StringEquals(name, "CAST5", true))
						{
							result = 3;
						}
						else
							if (SBStrUtils.__Global.StringEquals(name, "Blowfish", true))
							{
								result = 4;
							}
							else
								if (SBStrUtils.__Global.StringEquals(name, "AES128", true))
								{
									result = 7;
								}
								else
									if (SBStrUtils.__Global.StringEquals(name, "AES192", true))
									{
										result = 8;
									}
									else
										if (SBStrUtils.__Global.StringEquals(name, "AES256", true))
										{
											result = 9;
										}
										else
											if (SBStrUtils.__Global.StringEquals(name, "Twofish256", true))
											{
												result = 10;
											}
											else
											{
												result = -1;
											}

			return result;
		}

		/// <summary>
		/// Turns a protection level into an int from 0 to 3. Any enum value outside the four listed
		/// cases also gives 0, the same as ptNone.
		/// </summary>
		public static int GetProtectionType(SBPGPConstants.TSBPGPProtectionType Value)
		{
			int result;
			SBPGPConstants.TSBPGPProtectionType source = Value;
			switch (source)
			{
				case SBPGPConstants.TSBPGPProtectionType.ptNone:
				{
					result = 0;
					break;
				}
				case SBPGPConstants.TSBPGPProtectionType.ptLow:
				{
					result = 1;
					break;
				}
				case SBPGPConstants.TSBPGPProtectionType.ptNormal:
				{
					result = 2;
					break;
				}
				case SBPGPConstants.TSBPGPProtectionType.ptHigh:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 0;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The reverse of GetProtectionType. Any int outside 0 to 3 gives ptNone, so 7 becomes
		/// ptNone and then 0 on the way back.
		/// </summary>
		public static SBPGPConstants.TSBPGPProtectionType SetProtectionType(int Value)
		{
			SBPGPConstants.TSBPGPProtectionType result;
			int source = Value;
			switch (source)
			{
				case 0:
				{
					result = SBPGPConstants.TSBPGPProtectionType.ptNone;
					break;
				}
				case 1:
				{
					result = SBPGPConstants.TSBPGPProtectionType.ptLow;
					break;
				}
				case 2:
				{
					result = SBPGPConstants.TSBPGPProtectionType.ptNormal;
					break;
				}
				case 3:
				{
					result = SBPGPConstants.TSBPGPProtectionType.ptHigh;
					break;
				}
				default:
				{
					result = SBPGPConstants.TSBPGPProtectionType.ptNone;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The default here is 1 (sbmRewind), not 0, so an unlisted enum value is read as
		/// sbmRewind.
		/// </summary>
		public static int GetSignBufferingMethod(Pgp.TSBPGPSignBufferingMethod Value)
		{
			int result;
			Pgp.TSBPGPSignBufferingMethod source = Value;
			switch (source)
			{
				case Pgp.TSBPGPSignBufferingMethod.sbmTemporaryStream:
				{
					result = 0;
					break;
				}
				case Pgp.TSBPGPSignBufferingMethod.sbmRewind:
				{
					result = 1;
					break;
				}
				default:
				{
					result = 1;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Any int other than 0 gives sbmRewind, so 5 and -1 both choose rewinding over a temporary
		/// stream.
		/// </summary>
		public static Pgp.TSBPGPSignBufferingMethod SetSignBufferingMethod(int Value)
		{
			Pgp.TSBPGPSignBufferingMethod result;
			int source = Value;
			switch (source)
			{
				case 0:
				{
					result = Pgp.TSBPGPSignBufferingMethod.sbmTemporaryStream;
					break;
				}
				case 1:
				{
					result = Pgp.TSBPGPSignBufferingMethod.sbmRewind;
					break;
				}
				default:
				{
					result = Pgp.TSBPGPSignBufferingMethod.sbmRewind;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Turns a compression code into its name. Code 0 and every unlisted code give
		/// "Uncompressed"; no code gives "Unknown".
		/// </summary>
		public static string GetCompressionAlgorithmName(int code)
		{
			string result;
			int key = code;
			switch (key)
			{
				case 1:
				{
					result = "ZIP";
					break;
				}
				case 2:
				{
					result = "Zlib";
					break;
				}
				case 3:
				{
					result = "Bzip2";
					break;
				}
				default:
				{
					result = "Uncompressed";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// An unmatched name, "Uncompressed" included, gives 0, which GetCompressionAlgorithmName
		/// turns back into "Uncompressed".
		/// </summary>
		public static int GetCompressionAlgorithmId(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "ZIP", true))
			{
				result = 1;
			}
			else
				if (SBStrUtils.__Global.StringEquals(name, "Zlib", true))
				{
					result = 2;
				}
				else
					if (SBStrUtils.__Global.StringEquals(name, "Bzip2", true))
					{
						result = 3;
					}
					else
					{
						result = 0;
					}

			return result;
		}

		/// <summary>
		/// Turns a signature type into an int from 0 to 3. An unlisted enum value gives 0, the same
		/// as stNormal.
		/// </summary>
		public static int GetSignatureType(SBPGPUtils.TSBPGPSignatureType Value)
		{
			int result;
			SBPGPUtils.TSBPGPSignatureType source = Value;
			switch (source)
			{
				case SBPGPUtils.TSBPGPSignatureType.stNormal:
				{
					result = 0;
					break;
				}
				case SBPGPUtils.TSBPGPSignatureType.stOnePass:
				{
					result = 1;
					break;
				}
				case SBPGPUtils.TSBPGPSignatureType.stDetached:
				{
					result = 2;
					break;
				}
				case SBPGPUtils.TSBPGPSignatureType.stCleartext:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 0;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The reverse of GetSignatureType. Any int outside 0 to 3 gives stNormal.
		/// </summary>
		public static SBPGPUtils.TSBPGPSignatureType SetSignatureType(int Value)
		{
			SBPGPUtils.TSBPGPSignatureType result;
			int source = Value;
			switch (source)
			{
				case 0:
				{
					result = SBPGPUtils.TSBPGPSignatureType.stNormal;
					break;
				}
				case 1:
				{
					result = SBPGPUtils.TSBPGPSignatureType.stOnePass;
					break;
				}
				case 2:
				{
					result = SBPGPUtils.TSBPGPSignatureType.stDetached;
					break;
				}
				case 3:
				{
					result = SBPGPUtils.TSBPGPSignatureType.stCleartext;
					break;
				}
				default:
				{
					result = SBPGPUtils.TSBPGPSignatureType.stNormal;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Packs 15 scattered codes into the dense indexes 0 to 14, in rising order. Every other
		/// code gives index 15. For example, 24 gives 7, 80 gives 14, and 3 gives 15.
		/// </summary>
		public static int MapPgpCodeToIndex(int code)
		{
			int result;
			int key = code;
			switch (key)
			{
				case 0:
				{
					result = 0;
					break;
				}
				case 1:
				{
					result = 1;
					break;
				}
				case 2:
				{
					result = 2;
					break;
				}
				case 16:
				{
					result = 3;
					break;
				}
				case 17:
				{
					result = 4;
					break;
				}
				case 18:
				{
					result = 5;
					break;
				}
				case 19:
				{
					result = 6;
					break;
				}
				case 24:
				{
					result = 7;
					break;
				}
				case 25:
				{
					result = 8;
					break;
				}
				case 31:
				{
					result = 9;
					break;
				}
				case 32:
				{
					result = 10;
					break;
				}
				case 40:
				{
					result = 11;
					break;
				}
				case 48:
				{
					result = 12;
					break;
				}
				case 64:
				{
					result = 13;
					break;
				}
				case 80:
				{
					result = 14;
					break;
				}
				default:
				{
					result = 15;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The reverse of MapPgpCodeToIndex for indexes 0 to 14, so 7 gives 24. Index 15 and any
		/// other value give 255, and MapPgpCodeToIndex turns 255 back into 15, so every index from
		/// 0 to 15 round-trips.
		/// </summary>
		public static int MapIndexToPgpCode(int code)
		{
			int result;
			int key = code;
			switch (key)
			{
				case 0:
				{
					result = 0;
					break;
				}
				case 1:
				{
					result = 1;
					break;
				}
				case 2:
				{
					result = 2;
					break;
				}
				case 3:
				{
					result = 16;
					break;
				}
				case 4:
				{
					result = 17;
					break;
				}
				case 5:
				{
					result = 18;
					break;
				}
				case 6:
				{
					result = 19;
					break;
				}
				case 7:
				{
					result = 24;
					break;
				}
				case 8:
				{
					result = 25;
					break;
				}
				case 9:
				{
					result = 31;
					break;
				}
				case 10:
				{
					result = 32;
					break;
				}
				case 11:
				{
					result = 40;
					break;
				}
				case 12:
				{
					result = 48;
					break;
				}
				case 13:
				{
					result = 64;
					break;
				}
				case 14:
				{
					result = 80;
					break;
				}
				default:
				{
					result = 255;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The ints do not follow the order of the cases: svValid is 0, svUnknown 1, svCorrupted 2
		/// and svNoKey 3. An unlisted enum value also gives 1.
		/// </summary>
		public static int GetSignatureValidity(SBPGPStreams.TSBPGPSignatureValidity Value)
		{
			int result;
			SBPGPStreams.TSBPGPSignatureValidity source = Value;
			switch (source)
			{
				case SBPGPStreams.TSBPGPSignatureValidity.svValid:
				{
					result = 0;
					break;
				}
				case SBPGPStreams.TSBPGPSignatureValidity.svCorrupted:
				{
					result = 2;
					break;
				}
				case SBPGPStreams.TSBPGPSignatureValidity.svUnknown:
				{
					result = 1;
					break;
				}
				case SBPGPStreams.TSBPGPSignatureValidity.svNoKey:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 1;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Only 0, 2 and 3 have their own cases. Both 1 and any unlisted int fall to the default
		/// svUnknown, which is the same result GetSignatureValidity maps to 1.
		/// </summary>
		public static SBPGPStreams.TSBPGPSignatureValidity SetSignatureValidity(int Value)
		{
			SBPGPStreams.TSBPGPSignatureValidity result;
			int source = Value;
			switch (source)
			{
				case 0:
				{
					result = SBPGPStreams.TSBPGPSignatureValidity.svValid;
					break;
				}
				case 2:
				{
					result = SBPGPStreams.TSBPGPSignatureValidity.svCorrupted;
					break;
				}
				case 3:
				{
					result = SBPGPStreams.TSBPGPSignatureValidity.svNoKey;
					break;
				}
				default:
				{
					result = SBPGPStreams.TSBPGPSignatureValidity.svUnknown;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Passes 0 to 3 through unchanged and clamps any other value to 0, so 5 and -1 both give
		/// 0.
		/// </summary>
		public static int NormalizeSignatureVersion(int code)
		{
			int result;
			int key = code;
			switch (key)
			{
				case 0:
				{
					result = 0;
					break;
				}
				case 1:
				{
					result = 1;
					break;
				}
				case 2:
				{
					result = 2;
					break;
				}
				case 3:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 0;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same rule as NormalizeSignatureVersion: 0 to 3 pass through and anything
		/// else becomes 0, so 4 gives 0.
		/// </summary>
		public static int NormalizeCheckMode(int code)
		{
			int result;
			int key = code;
			switch (key)
			{
				case 0:
				{
					result = 0;
					break;
				}
				case 1:
				{
					result = 1;
					break;
				}
				case 2:
				{
					result = 2;
					break;
				}
				case 3:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 0;
					break;
				}
			}
			return result;
		}
	}
}
