/*
 * Converts between the SB* certificate, signing and crypto types and plain integer codes and
 * strings, and builds and reads the serialized state of remote asynchronous sign requests. Most
 * members come in pairs: one turns an enum, name or flag set into a code, and its partner turns
 * the code back. The two sides often have different defaults for unknown input, so a round trip is
 * not always exact. The scheme-parameter parsers split a "Key=Value;Key=Value" string and apply it
 * to sign parameters or RSA key material, using kj and n to resolve hash and mask-generation
 * names. S pushes a set of options onto a certificate validator, and K and D produce and consume
 * the encoded async state. No field is shared; all state lives in the objects passed in.
 */
using System;

namespace velsaNo
{
	public class JfV
	{
		/// <summary>
		/// Applies a "Key=Value;..." scheme string to PKCS#1 sign parameters. Scheme=PSS turns on
		/// both UsePSS and FixedPSSParams. SaltSize and TrailerField are parsed with StrToIntDef,
		/// falling back to 0. MGFAlgorithm and MGFHashAlgorithm are only collected during the loop
		/// and resolved after it, so their order in the string does not matter. Keys not listed
		/// here are skipped silently. Keys and values are compared exactly as split, without going
		/// through aT.b as the key-material parser does.
		/// </summary>
		private static void ApplyX509SignParameters(SBDCDef.TElDCX509SignParameters parameters, string schemeParams)
		{
			string mgfName = "";
			// 32767 is the no-match code that kj and n return, so it stands for "no MGF hash
			// given" until a MGFHashAlgorithm entry overrides it.
			int mgfHash = 32767;
			string[] parts = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
			string[] partsCopy = parts;
			int count;
			if (parts != null)
			{
				// A null split result is treated as zero parts, so the loop below is skipped
				// entirely.
				count = ((System.Array)partsCopy).Length;
			}
			else
			{
				count = 0;
			}
			// The loop runs index from 0 through count-1. With 3 parts, last starts at 2, is
			// bumped to 3, and the do-while visits 0, 1 and 2. With 0 parts, last is -1 and the
			// guard skips the body.
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					string key, value;
					// A part without '=' is handed to aT.Ed with code 1048578. The comparisons
					// below still run with whatever key and value StringSplitPV left.
					if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out value, '=')) aT.Ed(1048578, "Invalid scheme params value");
					if (SBStrUtils.__Global.StringEquals(key, "Scheme", true))
					{
						// Any Scheme value other than PSS leaves both PSS flags as they were; it
						// does not clear them.
						if (SBStrUtils.__Global.StringEquals(value, "PSS", true))
						{
							parameters.UsePSS = true;
							parameters.FixedPSSParams = true;
						}
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(key, "SaltSize", true)) parameters.SaltSize = SBStrUtils.__Global.StrToIntDef(value, 0);
						else
						{
							if (SBStrUtils.__Global.StringEquals(key, "TrailerField", true)) parameters.TrailerField = SBStrUtils.__Global.StrToIntDef(value, 0);
							else
							{
								if (SBStrUtils.__Global.StringEquals(key, "MGFAlgorithm", true)) mgfName = value;
								else
								{
									// kj maps the hash name to its code, for example "SHA256" to
									// 28932. Unknown names give 32767.
									if (SBStrUtils.__Global.StringEquals(key, "MGFHashAlgorithm", true)) mgfHash = kj(value);
								}
							}
						}
					}
					index++;
				} while (index != last);
			}
			// MGF handling runs only when aT.a rejects mgfName. Example: MGFAlgorithm=MGF1 with
			// MGFHashAlgorithm=SHA256 gives n("MGF1", 28932) = 516, which is stored in
			// MGFAlgorithm.
			if (!aT.a(mgfName))
			{
				int mgfAlgorithm = n(mgfName, mgfHash);
				// When n returns 32767, the name was not recognised and the MGFAlgorithm already
				// on the parameters is kept.
				if (mgfAlgorithm != 32767) parameters.MGFAlgorithm = mgfAlgorithm;
			}
		}
		/// <summary>
		/// Applies the same scheme string to PKCS#7 sign parameters. Only Scheme=PSS has an effect
		/// here; salt, trailer and MGF keys are accepted and ignored. A part without '=' is still
		/// reported through aT.Ed.
		/// </summary>
		private static void ApplyPKCS7SignParameters(SBDCDef.TElDCPKCS7SignParameters parameters, string schemeParams)
		{
			string[] parts = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
			string[] partsCopy = parts;
			int count;
			if (parts != null)
			{
				count = ((System.Array)partsCopy).Length;
			}
			else
			{
				count = 0;
			}
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					string key, value;
					if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out value, '=')) aT.Ed(1048578, "Invalid scheme params value");
					if (SBStrUtils.__Global.StringEquals(key, "Scheme", true) && SBStrUtils.__Global.StringEquals(value, "PSS", true)) parameters.UsePSS = true;
					index++;
				} while (index != last);
			}
		}
		/// <summary>
		/// Picks a display name from an RDN. It takes the first value under the common-name OID,
		/// then the e-mail OID, then the name OID, moving on whenever the previous lookup gave null
		/// or zero bytes. The found bytes are decoded as UTF-8. If all three are empty, it returns
		/// the whole RDN written as a DN string. When zq.ka rejects the RDN, it returns "".
		/// </summary>
		public static string I(SBRDN.TElRelativeDistinguishedName rdn)
		{
			string result;
			if (!zq.ka(rdn))
			{
				result = "";
				return result;
			}
			byte[] value = rdn.GetFirstValueByOID((byte[]) SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			byte[] firstCheck = value;
			int firstLength;
			if (value != null)
			{
				firstLength = ((System.Array)firstCheck).Length;
			}
			else
			{
				firstLength = 0;
			}
			// The e-mail lookup replaces value only when the common name was missing or empty, so
			// a present common name always wins.
			if (firstLength == 0) value = rdn.GetFirstValueByOID((byte[]) SBConstants.__Global.SB_CERT_OID_EMAIL);
			byte[] secondCheck = value;
			int secondLength;
			if (value != null)
			{
				secondLength = ((System.Array)secondCheck).Length;
			}
			else
			{
				secondLength = 0;
			}
			if (secondLength == 0) value = rdn.GetFirstValueByOID((byte[]) SBConstants.__Global.SB_CERT_OID_NAME);
			byte[] thirdCheck = value;
			int thirdLength;
			if (value != null)
			{
				thirdLength = ((System.Array)thirdCheck).Length;
			}
			else
			{
				thirdLength = 0;
			}
			// An RDN that has only other attributes, for example just an organization, ends up in
			// the SaveToDNString branch.
			if (thirdLength > 0) result = SBStrUtils.__Global.UTF8ToStr(value);
			else result = rdn.SaveToDNString();
			return result;
		}
		/// <summary>
		/// Returns the subject DN string of a certificate. It returns "" when zq.ka rejects either
		/// the certificate or its SubjectRDN.
		/// </summary>
		public static string a(SBX509.TElX509Certificate certificate)
		{
			// The ternary is a short-circuit AND: SubjectRDN is only read after the certificate
			// itself passed zq.ka.
			if (!zq.ka(certificate) ? false : zq.ka(certificate.SubjectRDN)) return certificate.SubjectRDN.SaveToDNString();
			else return "";
		}
		/// <summary>
		/// Maps certificate validity to 0 for ok, 1 for self-signed, 2 for invalid, and 3
		/// otherwise. Storage errors fold into 2, so w(X(cvStorageError)) comes back as cvInvalid
		/// rather than the original value.
		/// </summary>
		public static int X(SBX509.TSBCertificateValidity validity)
		{
			switch (validity)
			{
				case SBX509.TSBCertificateValidity.cvOk:
					return 0;
				case SBX509.TSBCertificateValidity.cvSelfSigned:
					return 1;
				case SBX509.TSBCertificateValidity.cvInvalid:
					return 2;
				case SBX509.TSBCertificateValidity.cvStorageError:
					return 2;
				case SBX509.TSBCertificateValidity.cvChainUnvalidated:
					return 3;
				default:
				{
					return 3;
				}
			}
		}
		/// <summary>
		/// Inverse of X for codes 0 through 3. Any other code becomes cvInvalid, while X's own
		/// fallback is 3 (cvChainUnvalidated), so unknown values do not share a default between the
		/// two directions.
		/// </summary>
		public static SBX509.TSBCertificateValidity w(int value)
		{
			switch (value)
			{
				case 0:
				{
					return SBX509.TSBCertificateValidity.cvOk;
				}
				case 1:
				{
					return SBX509.TSBCertificateValidity.cvSelfSigned;
				}
				case 2:
				{
					return SBX509.TSBCertificateValidity.cvInvalid;
				}
				case 3:
				{
					return SBX509.TSBCertificateValidity.cvChainUnvalidated;
				}
				default:
				{
					return SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
		}
		/// <summary>
		/// Passes the value through unchanged, which keeps call sites uniform with the other code
		/// mappers.
		/// </summary>
		public static int M(int value)
		{
			return value;
		}
		/// <summary>
		/// Copies bits 1 through 16384 unchanged and moves bit 32768 up to 524288. Higher bits are
		/// dropped. Example: 32769 (32768|1) becomes 524289 (524288|1), and 65536 becomes 0.
		/// </summary>
		public static int c(int flags)
		{
			int result = 0;
			if ((flags & 1) != 0) result = result | 1;
			if ((flags & 2) != 0) result = result | 2;
			if ((flags & 4) != 0) result = result | 4;
			if ((flags & 8) != 0) result = result | 8;
			if ((flags & 16) != 0) result = result | 16;
			if ((flags & 32) != 0) result = result | 32;
			if ((flags & 64) != 0) result = result | 64;
			if ((flags & 128) != 0) result = result | 128;
			if ((flags & 256) != 0) result = result | 256;
			if ((flags & 512) != 0) result = result | 512;
			if ((flags & 1024) != 0) result = result | 1024;
			if ((flags & 2048) != 0) result = result | 2048;
			if ((flags & 4096) != 0) result = result | 4096;
			if ((flags & 8192) != 0) result = result | 8192;
			if ((flags & 16384) != 0) result = result | 16384;
			if ((flags & 32768) != 0) result = result | 524288;
			return result;
		}
		/// <summary>
		/// Maps CMS signature validity to 0 for valid, 2 for invalid, 3 for signer not found, and 4
		/// for general failure. Every other enum value gives 1, so 1 is the only code with no fixed
		/// source member.
		/// </summary>
		public static int P(SBPKICommon.TSBCMSSignatureValidity validity)
		{
			switch (validity)
			{
				case SBPKICommon.TSBCMSSignatureValidity.csvValid:
					return 0;
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
					return 2;
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
					return 3;
				case SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure:
					return 4;
				default:
				{
					return 1;
				}
			}
		}
		/// <summary>
		/// Shifts 0 to 1 and 1 to 2, and sends everything else to 0. U undoes this: j(0)=1 and
		/// U(1)=0, j(1)=2 and U(2)=1, and any other short maps to 0, which U turns into 2.
		/// </summary>
		public static int j(short value)
		{
			switch (value)
			{
				case 0:
					return 1;
				case 1:
					return 2;
			}
			return 0;
		}
		/// <summary>
		/// Inverse of j: 1 gives 0, 2 gives 1, and every other int, including 0, gives 2.
		/// </summary>
		public static short U(int value)
		{
			switch (value)
			{
				case 1:
					return 0;
				case 2:
					return 1;
			}
			return 2;
		}
		/// <summary>
		/// Maps one single-bit value. 1 through 64 stay the same, and 256, 512 and 1024 each shift
		/// down one bit to 128, 256 and 512. 128 has no entry and gives 0, as do combined flags;
		/// use D for those.
		/// </summary>
		public static int v(int value)
		{
			switch (value)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				case 4:
					return 4;
				case 8:
					return 8;
				case 16:
					return 16;
				case 32:
					return 32;
				case 64:
					return 64;
				case 256:
					return 128;
				case 512:
					return 256;
				case 1024:
					return 512;
			}
			return 0;
		}
		/// <summary>
		/// Inverse of v for single bits. 128, 256 and 512 shift up to 256, 512 and 1024. Unknown
		/// values give 1, not 0, so Y(v(128)) = Y(0) = 1.
		/// </summary>
		public static int Y(int value)
		{
			switch (value)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				case 4:
					return 4;
				case 8:
					return 8;
				case 16:
					return 16;
				case 32:
					return 32;
				case 64:
					return 64;
				case 128:
					return 256;
				case 256:
					return 512;
				case 512:
					return 1024;
			}
			return 1;
		}
		/// <summary>
		/// Bitwise form of v applied to a whole flag set. Bits 1 through 64 are kept, 256, 512 and
		/// 1024 move down one position, and bit 128 and anything above 1024 are dropped. Example:
		/// 769 (512|256|1) becomes 385 (256|128|1).
		/// </summary>
		public static int D(int flags)
		{
			int result = 0;
			if ((1 & flags) == 1) result = result | 1;
			if ((2 & flags) == 2) result = result | 2;
			if ((4 & flags) == 4) result = result | 4;
			if ((8 & flags) == 8) result = result | 8;
			if ((16 & flags) == 16) result = result | 16;
			if ((32 & flags) == 32) result = result | 32;
			if ((64 & flags) == 64) result = result | 64;
			if ((256 & flags) == 256) result = result | 128;
			if ((512 & flags) == 512) result = result | 256;
			if ((1024 & flags) == 1024) result = result | 512;
			return result;
		}
		/// <summary>
		/// Packs a certificate's key usages into bits 1 through 256 and its extended key usages
		/// into bits 512 through 131072. Each group is read only when its presence bit is set in
		/// Included: 4 for key usage and 2048 for extended key usage. Otherwise its bits stay 0
		/// even if the flag objects hold true values.
		/// </summary>
		public static int L(SBX509Ext.TElCertificateExtensions extensions)
		{
			int result = 0;
			if ((4 & extensions.Included) == 4)
			{
				if (extensions.KeyUsage.DigitalSignature) result = result | 1;
				if (extensions.KeyUsage.NonRepudiation) result = result | 2;
				if (extensions.KeyUsage.KeyEncipherment) result = result | 4;
				if (extensions.KeyUsage.DataEncipherment) result = result | 8;
				if (extensions.KeyUsage.KeyAgreement) result = result | 16;
				if (extensions.KeyUsage.KeyCertSign) result = result | 32;
				if (extensions.KeyUsage.CRLSign) result = result | 64;
				if (extensions.KeyUsage.EncipherOnly) result = result | 128;
				if (extensions.KeyUsage.DecipherOnly) result = result | 256;
			}
			if ((2048 & extensions.Included) == 2048)
			{
				if (extensions.ExtendedKeyUsage.ServerAuthentication) result = result | 512;
				if (extensions.ExtendedKeyUsage.ClientAuthentication) result = result | 1024;
				if (extensions.ExtendedKeyUsage.CodeSigning) result = result | 2048;
				if (extensions.ExtendedKeyUsage.EmailProtection) result = result | 4096;
				if (extensions.ExtendedKeyUsage.TimeStamping) result = result | 8192;
				if (extensions.ExtendedKeyUsage.OCSPSigning) result = result | 16384;
				if (extensions.ExtendedKeyUsage.SmartCardLogon) result = result | 32768;
				if (extensions.ExtendedKeyUsage.KeyPurposeClientAuth) result = result | 65536;
				if (extensions.ExtendedKeyUsage.KeyPurposeKDC) result = result | 131072;
			}
			return result;
		}
		/// <summary>
		/// Inverse of L. It writes every key usage and extended key usage flag from the bit set, so
		/// bits not present clear the matching flags. It then sets or clears the Included presence
		/// bit for each group, depending on whether any flag in that group ended up true. Example:
		/// f(513, ext) sets DigitalSignature and ServerAuthentication and both presence bits, and
		/// L(ext) then returns 513 again.
		/// </summary>
		public static void f(int flags, SBX509Ext.TElCertificateExtensions extensions)
		{
			extensions.KeyUsage.DigitalSignature = IsFlagSet(1, flags);
			extensions.KeyUsage.NonRepudiation = IsFlagSet(2, flags);
			extensions.KeyUsage.KeyEncipherment = IsFlagSet(4, flags);
			extensions.KeyUsage.DataEncipherment = IsFlagSet(8, flags);
			extensions.KeyUsage.KeyAgreement = IsFlagSet(16, flags);
			extensions.KeyUsage.KeyCertSign = IsFlagSet(32, flags);
			extensions.KeyUsage.CRLSign = IsFlagSet(64, flags);
			extensions.KeyUsage.EncipherOnly = IsFlagSet(128, flags);
			extensions.KeyUsage.DecipherOnly = IsFlagSet(256, flags);
			// The nested ternaries form an OR over all nine key usage flags. If any is true, bit 4
			// is added to Included; otherwise the AND with -5 clears only bit 4 and keeps the
			// rest.
			if (!(!(!(!(!(!(!(!extensions.KeyUsage.DigitalSignature ? extensions.KeyUsage.NonRepudiation : true) ? extensions.KeyUsage.KeyEncipherment : true) ? extensions.KeyUsage.DataEncipherment : true) ? extensions.KeyUsage.KeyAgreement : true) ? extensions.KeyUsage.KeyCertSign : true) ? extensions.KeyUsage.CRLSign : true) ? extensions.KeyUsage.EncipherOnly : true) ? extensions.KeyUsage.DecipherOnly : true) extensions.Included = extensions.Included | 4;
			else extensions.Included = extensions.Included & -5;
			extensions.ExtendedKeyUsage.ServerAuthentication = IsFlagSet(512, flags);
			extensions.ExtendedKeyUsage.ClientAuthentication = IsFlagSet(1024, flags);
			extensions.ExtendedKeyUsage.CodeSigning = IsFlagSet(2048, flags);
			extensions.ExtendedKeyUsage.EmailProtection = IsFlagSet(4096, flags);
			extensions.ExtendedKeyUsage.TimeStamping = IsFlagSet(8192, flags);
			extensions.ExtendedKeyUsage.OCSPSigning = IsFlagSet(16384, flags);
			extensions.ExtendedKeyUsage.SmartCardLogon = IsFlagSet(32768, flags);
			extensions.ExtendedKeyUsage.KeyPurposeClientAuth = IsFlagSet(65536, flags);
			extensions.ExtendedKeyUsage.KeyPurposeKDC = IsFlagSet(131072, flags);
			// Same OR over the nine extended key usage flags, driving Included bit 2048. -2049 is
			// the mask that clears exactly that bit.
			if (!(!(!(!(!(!(!(!extensions.ExtendedKeyUsage.ServerAuthentication ? extensions.ExtendedKeyUsage.ClientAuthentication : true) ? extensions.ExtendedKeyUsage.CodeSigning : true) ? extensions.ExtendedKeyUsage.EmailProtection : true) ? extensions.ExtendedKeyUsage.TimeStamping : true) ? extensions.ExtendedKeyUsage.OCSPSigning : true) ? extensions.ExtendedKeyUsage.SmartCardLogon : true) ? extensions.ExtendedKeyUsage.KeyPurposeClientAuth : true) ? extensions.ExtendedKeyUsage.KeyPurposeKDC : true) extensions.Included = extensions.Included | 2048;
			else extensions.Included = extensions.Included & -2049;
		}
		/// <summary>
		/// Keeps bits 1 through 256 of flags and drops everything higher. Because each flag adds
		/// its own distinct value, adding gives the same result as OR. Example: 1023 becomes 511.
		/// </summary>
		public static int z(int flags)
		{
			int result = 0;
			AddFlag(1, 1, flags, ref result);
			AddFlag(2, 2, flags, ref result);
			AddFlag(4, 4, flags, ref result);
			AddFlag(8, 8, flags, ref result);
			AddFlag(16, 16, flags, ref result);
			AddFlag(32, 32, flags, ref result);
			AddFlag(64, 64, flags, ref result);
			AddFlag(128, 128, flags, ref result);
			AddFlag(256, 256, flags, ref result);
			return result;
		}
		/// <summary>
		/// Accepts certificate format codes 1 through 4 unchanged. Any other code is passed to aT.R
		/// with an "unsupported" message, and the method returns 0 if aT.R returns.
		/// </summary>
		public static int kI(int format)
		{
			int result = 0;
			switch (format)
			{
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
				case 4:
				{
					result = 4;
					break;
				}
				default:
				{
					aT.R("Format not supported by X.509 certificates");
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Maps private-key format codes: 1 and 2 stay the same, 5 becomes 4, 7 becomes 5, and 6
		/// stays 6. Codes 3 and 4 are not accepted and go to aT.R, like any other unknown code,
		/// with 0 returned afterwards.
		/// </summary>
		public static int kk(int format)
		{
			int result = 0;
			switch (format)
			{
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
				case 5:
				{
					result = 4;

					break;
				}
				case 7:
				{
					result = 5;

					break;
				}
				case 6:
				{
					result = 6;

					break;
				}
				default:
				{
					aT.R("Format not supported by X.509 private keys");

					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Maps cross-certification strategy to 1 for optimistic, 2 for pessimistic and 0 for
		/// smart. Every other member, such as no cross-certification, gives 3.
		/// </summary>
		public static int ka(SBCertValidator.TSBX509CrossCertificationValidationStrategy strategy)
		{
			switch (strategy)
			{
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
					return 1;
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
					return 2;
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart:
					return 0;
				default:
				{
					return 3;
				}
			}
		}
		/// <summary>
		/// Inverse of ka. Any code other than 0, 1 or 2 becomes csvsNoCrossCertification, so 3 and
		/// unexpected values round-trip to the same member.
		/// </summary>
		public static SBCertValidator.TSBX509CrossCertificationValidationStrategy kX(int value)
		{
			switch (value)
			{
				case 1:
				{
					return SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic;
				}
				case 2:
				{
					return SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic;
				}
				case 0:
				{
					return SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart;
				}
				default:
				{
					return SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification;
				}
			}
		}
		/// <summary>
		/// Maps weak-algorithm handling to 1 for warning and 2 for error. Ignore and any other
		/// member give 0.
		/// </summary>
		public static int kN(SBCertValidator.TSBWeakAlgorithmHandlingMode mode)
		{
			switch (mode)
			{
				case SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning:
					return 1;
				case SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError:
					return 2;
			}
			return 0;
		}
		/// <summary>
		/// Inverse of kN. Every code except 1 and 2, including 0, gives wahIgnore.
		/// </summary>
		public static SBCertValidator.TSBWeakAlgorithmHandlingMode kF(int value)
		{
			switch (value)
			{
				case 1:
				{
					return SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning;
				}
				case 2:
				{
					return SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError;
				}
			}
			return SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
		}
		/// <summary>
		/// Maps the timestamp type by its underlying integer: 0 to 6 become 3, 4, 6, 7, 8, 9 and 5
		/// in that order. Anything outside that range gives 0, so the output never uses 1 or 2.
		/// </summary>
		public static int kw(SBCMS.TSBCMSTimestampType timestampType)
		{
			switch ((int) timestampType)
			{
				case 0:
					return 3;
				case 1:
					return 4;
				case 2:
					return 6;
				case 3:
					return 7;
				case 4:
					return 8;
				case 5:
					return 9;
				case 6:
					return 5;
				default:
				{
					return 0;
				}
			}
		}
		/// <summary>
		/// Maps public-key verification results to 0 for success, 2 for invalid signature, 3 for
		/// key not found and 4 for failure. Any other member gives 1.
		/// </summary>
		public static int kM(SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult)
		{
			switch (verificationResult)
			{
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess:
					return 0;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature:
					return 2;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound:
					return 3;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure:
					return 4;
				default:
				{
					return 1;
				}
			}
		}
		/// <summary>
		/// Inverse of kM. Code 1 and every unknown code fall back to pkvrFailure, so kE(kM(x)) is
		/// pkvrFailure for any member kM sends to 1.
		/// </summary>
		public static SBPublicKeyCrypto.TSBPublicKeyVerificationResult kE(int value)
		{
			switch (value)
			{
				case 0:
				{
					return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				case 2:
				{
					return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				}
				case 3:
				{
					return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound;
				}
				case 4:
				{
					return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
				}
			}
			return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
		}
		/// <summary>
		/// Resolves a public-key algorithm name to its code. Each branch accepts either aT.qC of
		/// the code or the listed literal, and the first match wins. Null or empty input, and names
		/// with no match, return 32767; unlike kQ and kj there is no OID fallback. kr gives the
		/// reverse mapping.
		/// </summary>
		public static int kH(string name)
		{
			int result = 32767;
			string nameCopy = name;
			int length;
			if ((object) name != null)
			{
				length = nameCopy.Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0) return result;
			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29697), true) ? SBStrUtils.__Global.StringEquals(name, "RSA", true) : true) result = 29697;
			else
			{
				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29698), true) ? SBStrUtils.__Global.StringEquals(name, "DSA", true) : true) result = 29698;
				else
				{
					if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29699), true) ? SBStrUtils.__Global.StringEquals(name, "ELGAMAL", true) : true) result = 29699;
					else
					{
						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29701), true) ? SBStrUtils.__Global.StringEquals(name, "EC", true) : true) result = 29701;
						else
						{
							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29702), true) ? SBStrUtils.__Global.StringEquals(name, "ECDSA", true) : true) result = 29702;
							else
							{
								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29703), true) ? SBStrUtils.__Global.StringEquals(name, "DH", true) : true) result = 29703;
								else
								{
									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29704), true) ? SBStrUtils.__Global.StringEquals(name, "SRP", true) : true) result = 29704;
									else
									{
										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29705), true) ? SBStrUtils.__Global.StringEquals(name, "ECDH", true) : true) result = 29705;
										else
										{
											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29707), true) ? SBStrUtils.__Global.StringEquals(name, "EDDSA", true) : true) result = 29707;
											else
											{
												// "MLDSA" and "ML-DSA" both resolve to 29708, but
												// kr(29708) returns only "ML-DSA", so the hyphenated
												// form is the canonical one.
												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29708), true) ? SBStrUtils.__Global.StringEquals(name, "MLDSA", true) : true) result = 29708;
												else
												{
													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29708), true) ? SBStrUtils.__Global.StringEquals(name, "ML-DSA", true) : true) result = 29708;
													else
													{
														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29700), true) ? SBStrUtils.__Global.StringEquals(name, "GOST_R3410_1994", true) : true) result = 29700;
														else
														{
															if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29706), true) ? SBStrUtils.__Global.StringEquals(name, "GOST_R3410_2001", true) : true) result = 29706;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the canonical name for a public-key algorithm code, or "Unknown" for codes kH
		/// never produces. Example: kr(kH("ECDSA")) is "ECDSA".
		/// </summary>
		public static string kr(int algorithm)
		{
			switch (algorithm)
			{
				case 29697:
				{
					return "RSA";
				}
				case 29698:
				{
					return "DSA";
				}
				case 29699:
				{
					return "ELGAMAL";
				}
				case 29701:
				{
					return "EC";
				}
				case 29702:
				{
					return "ECDSA";
				}
				case 29703:
				{
					return "DH";
				}
				case 29704:
				{
					return "SRP";
				}
				case 29705:
				{
					return "ECDH";
				}
				case 29707:
				{
					return "EDDSA";
				}
				case 29708:
				{
					return "ML-DSA";
				}
				case 29706:
				{
					return "GOST_R3410_2001";
				}
				case 29700:
				{
					return "GOST_R3410_1994";
				}
				default:
				{
					return "Unknown";
				}
			}
		}
		/// <summary>
		/// Resolves a symmetric algorithm name to its code through the same first-match chain as
		/// kH. If no name matches, the input is tried as a dotted OID string through
		/// GetAlgorithmByOID. Null or empty input returns 32767 before any of this.
		/// </summary>
		public static int kQ(string name)
		{
			int result = 32767;
			string nameCopy = name;
			int length;
			if ((object) name != null)
			{
				length = nameCopy.Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0) return result;
			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28673), true) ? SBStrUtils.__Global.StringEquals(name, "RC4", true) : true) result = 28673;
			else
			{
				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28674), true) ? SBStrUtils.__Global.StringEquals(name, "DES", true) : true) result = 28674;
				else
				{
					// Three spellings lead to 28675 here: aT.qC(28675), "3DES" and "Triple DES".
					// kc turns the code back into "3DES" only.
					if (!(!SBStrUtils.__Global.StringEquals(name, aT.qC(28675), true) ? SBStrUtils.__Global.StringEquals(name, "3DES", true) : true) ? SBStrUtils.__Global.StringEquals(name, "Triple DES", true) : true) result = 28675;
					else
					{
						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28676), true) ? SBStrUtils.__Global.StringEquals(name, "RC2", true) : true) result = 28676;
						else
						{
							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28677), true) ? SBStrUtils.__Global.StringEquals(name, "AES128", true) : true) result = 28677;
							else
							{
								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28678), true) ? SBStrUtils.__Global.StringEquals(name, "AES192", true) : true) result = 28678;
								else
								{
									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28679), true) ? SBStrUtils.__Global.StringEquals(name, "AES256", true) : true) result = 28679;
									else
									{
										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28682), true) ? SBStrUtils.__Global.StringEquals(name, "Identity", true) : true) result = 28682;
										else
										{
											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28688), true) ? SBStrUtils.__Global.StringEquals(name, "Blowfish", true) : true) result = 28688;
											else
											{
												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28691), true) ? SBStrUtils.__Global.StringEquals(name, "CAST128", true) : true) result = 28691;
												else
												{
													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28692), true) ? SBStrUtils.__Global.StringEquals(name, "IDEA", true) : true) result = 28692;
													else
													{
														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28689), true) ? SBStrUtils.__Global.StringEquals(name, "Twofish", true) : true) result = 28689;
														else
														{
															if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28694), true) ? SBStrUtils.__Global.StringEquals(name, "Twofish128", true) : true) result = 28694;
															else
															{
																if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28695), true) ? SBStrUtils.__Global.StringEquals(name, "Twofish192", true) : true) result = 28695;
																else
																{
																	if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28696), true) ? SBStrUtils.__Global.StringEquals(name, "Twofish256", true) : true) result = 28696;
																	else
																	{
																		if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28690), true) ? SBStrUtils.__Global.StringEquals(name, "Camellia", true) : true) result = 28690;
																		else
																		{
																			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28697), true) ? SBStrUtils.__Global.StringEquals(name, "Camellia128", true) : true) result = 28697;
																			else
																			{
																				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28698), true) ? SBStrUtils.__Global.StringEquals(name, "Camellia192", true) : true) result = 28698;
																				else
																				{
																					if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28699), true) ? SBStrUtils.__Global.StringEquals(name, "Camellia256", true) : true) result = 28699;
																					else
																					{
																						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28693), true) ? SBStrUtils.__Global.StringEquals(name, "Serpent", true) : true) result = 28693;
																						else
																						{
																							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28700), true) ? SBStrUtils.__Global.StringEquals(name, "Serpent128", true) : true) result = 28700;
																							else
																							{
																								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28701), true) ? SBStrUtils.__Global.StringEquals(name, "Serpent192", true) : true) result = 28701;
																								else
																								{
																									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28702), true) ? SBStrUtils.__Global.StringEquals(name, "Serpent256", true) : true) result = 28702;
																									else
																									{
																										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28704), true) ? SBStrUtils.__Global.StringEquals(name, "SEED", true) : true) result = 28704;
																										else
																										{
																											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28705), true) ? SBStrUtils.__Global.StringEquals(name, "Rabbit", true) : true) result = 28705;
																											else
																											{
																												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28706), true) ? SBStrUtils.__Global.StringEquals(name, "Generic", true) : true) result = 28706;
																												else
																												{
																													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28707), true) ? SBStrUtils.__Global.StringEquals(name, "GOST", true) : true) result = 28707;
																													else
																													{
																														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28708), true) ? SBStrUtils.__Global.StringEquals(name, "ChaCha20", true) : true) result = 28708;
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The OID fallback runs only when the name chain found nothing. A parse or lookup
			// exception is caught and gives 32767, and a name that is not a textual OID also gives
			// 32767.
			if (result == 32767)
			{
				try
				{
					if (SBStrUtils.__Global.IsTextualOID(name)) result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(name), false);
					else result = 32767;
				}
				catch (System.Exception )
				{
					result = 32767;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the canonical name for a symmetric algorithm code, matching the literal forms kQ
		/// accepts. Unknown codes give "Unknown".
		/// </summary>
		public static string kc(int algorithm)
		{
			switch (algorithm)
			{
				case 28673:
				{
					return "RC4";
				}
				case 28674:
				{
					return "DES";
				}
				case 28675:
				{
					return "3DES";
				}
				case 28676:
				{
					return "RC2";
				}
				case 28677:
				{
					return "AES128";
				}
				case 28678:
				{
					return "AES192";
				}
				case 28679:
				{
					return "AES256";
				}
				case 28682:
				{
					return "Identity";
				}
				case 28688:
				{
					return "Blowfish";
				}
				case 28689:
				{
					return "Twofish";
				}
				case 28690:
				{
					return "Camellia";
				}
				case 28691:
				{
					return "CAST128";
				}
				case 28692:
				{
					return "IDEA";
				}
				case 28693:
				{
					return "Serpent";
				}
				case 28694:
				{
					return "Twofish128";
				}
				case 28695:
				{
					return "Twofish192";
				}
				case 28696:
				{
					return "Twofish256";
				}
				case 28697:
				{
					return "Camellia128";
				}
				case 28698:
				{
					return "Camellia192";
				}
				case 28699:
				{
					return "Camellia256";
				}
				case 28700:
				{
					return "Serpent128";
				}
				case 28701:
				{
					return "Serpent192";
				}
				case 28702:
				{
					return "Serpent256";
				}
				case 28704:
				{
					return "SEED";
				}
				case 28705:
				{
					return "Rabbit";
				}
				case 28706:
				{
					return "Generic";
				}
				case 28707:
				{
					return "GOST";
				}
				case 28708:
				{
					return "ChaCha20";
				}
				default:
				{
					return "Unknown";
				}
			}
		}
		/// <summary>
		/// Resolves a cipher mode name to the enum. Empty, null and unrecognised names all give
		/// cmDefault, because that is the starting value and only a match replaces it.
		/// </summary>
		public static SBSymmetricCrypto.TSBSymmetricCryptoMode kP(string name)
		{
			SBSymmetricCrypto.TSBSymmetricCryptoMode result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
			string nameCopy = name;
			int length;
			if ((object) name != null)
			{
				length = nameCopy.Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0) return result;
			if (SBStrUtils.__Global.StringEquals(name, "ECB", true)) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB;
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "CBC", true)) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "CTR", true)) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR;
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "CFB8", true)) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8;
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "GCM", true)) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM;
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "CCM", true)) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM;
								else
								{
									// Both "Poly1305" and the shorter "Poly" select the
									// ChaCha20-Poly1305 AEAD mode.
									if (!SBStrUtils.__Global.StringEquals(name, "Poly1305", true) ? SBStrUtils.__Global.StringEquals(name, "Poly", true) : true) result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Resolves a hash algorithm name to its code. The SHA3, BLAKE2 and SHAKE families accept
		/// both underscore and hyphen spellings, so "SHA3-256" and "SHA3_256" both give 28946.
		/// Unknown names get one try as a textual OID, and anything still unresolved returns 32767.
		/// ApplyX509SignParameters, a and n rely on this method for MGF and digest hashes.
		/// </summary>
		public static int kj(string name)
		{
			int result = 32767;
			string nameCopy = name;
			int length;
			if ((object) name != null)
			{
				length = nameCopy.Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0) return result;
			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28929), true) ? SBStrUtils.__Global.StringEquals(name, "SHA1", true) : true) result = 28929;
			else
			{
				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28932), true) ? SBStrUtils.__Global.StringEquals(name, "SHA256", true) : true) result = 28932;
				else
				{
					if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28933), true) ? SBStrUtils.__Global.StringEquals(name, "SHA384", true) : true) result = 28933;
					else
					{
						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28934), true) ? SBStrUtils.__Global.StringEquals(name, "SHA512", true) : true) result = 28934;
						else
						{
							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28935), true) ? SBStrUtils.__Global.StringEquals(name, "SHA224", true) : true) result = 28935;
							else
							{
								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28931), true) ? SBStrUtils.__Global.StringEquals(name, "MD2", true) : true) result = 28931;
								else
								{
									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28936), true) ? SBStrUtils.__Global.StringEquals(name, "MD4", true) : true) result = 28936;
									else
									{
										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28930), true) ? SBStrUtils.__Global.StringEquals(name, "MD5", true) : true) result = 28930;
										else
										{
											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28937), true) ? SBStrUtils.__Global.StringEquals(name, "RIPEMD160", true) : true) result = 28937;
											else
											{
												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28938), true) ? SBStrUtils.__Global.StringEquals(name, "CRC32", true) : true) result = 28938;
												else
												{
													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28939), true) ? SBStrUtils.__Global.StringEquals(name, "SSL3", true) : true) result = 28939;
													else
													{
														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28940), true) ? SBStrUtils.__Global.StringEquals(name, "GOST1994", true) : true) result = 28940;
														else
														{
															if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28941), true) ? SBStrUtils.__Global.StringEquals(name, "WHIRLPOOL", true) : true) result = 28941;
															else
															{
																if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28942), true) ? SBStrUtils.__Global.StringEquals(name, "POLY1305", true) : true) result = 28942;
																else
																{
																	if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28943), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_224", true) : true) result = 28943;
																	else
																	{
																		if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28943), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-224", true) : true) result = 28943;
																		else
																		{
																			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28946), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_256", true) : true) result = 28946;
																			else
																			{
																				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28946), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-256", true) : true) result = 28946;
																				else
																				{
																					if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28944), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_384", true) : true) result = 28944;
																					else
																					{
																						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28944), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-384", true) : true) result = 28944;
																						else
																						{
																							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28945), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_512", true) : true) result = 28945;
																							else
																							{
																								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28945), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-512", true) : true) result = 28945;
																								else
																								{
																									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28947), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S_128", true) : true) result = 28947;
																									else
																									{
																										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28947), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S-128", true) : true) result = 28947;
																										else
																										{
																											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28948), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S_160", true) : true) result = 28948;
																											else
																											{
																												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28948), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S-160", true) : true) result = 28948;
																												else
																												{
																													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28949), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S_224", true) : true) result = 28949;
																													else
																													{
																														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28949), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S-224", true) : true) result = 28949;
																														else
																														{
																															if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28950), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S_256", true) : true) result = 28950;
																															else
																															{
																																if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28950), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2S-256", true) : true) result = 28950;
																																else
																																{
																																	if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28951), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B_160", true) : true) result = 28951;
																																	else
																																	{
																																		if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28951), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B-160", true) : true) result = 28951;
																																		else
																																		{
																																			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28952), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B_256", true) : true) result = 28952;
																																			else
																																			{
																																				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28952), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B-256", true) : true) result = 28952;
																																				else
																																				{
																																					if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28953), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B_384", true) : true) result = 28953;
																																					else
																																					{
																																						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28953), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B-384", true) : true) result = 28953;
																																						else
																																						{
																																							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28954), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B_512", true) : true) result = 28954;
																																							else
																																							{
																																								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28954), true) ? SBStrUtils.__Global.StringEquals(name, "BLAKE2B-512", true) : true) result = 28954;
																																								else
																																								{
																																									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28955), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE_128", true) : true) result = 28955;
																																									else
																																									{
																																										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28955), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE-128", true) : true) result = 28955;
																																										else
																																										{
																																											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28956), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE_256", true) : true) result = 28956;
																																											else
																																											{
																																												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28956), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE-256", true) : true) result = 28956;
																																												else
																																												{
																																													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28957), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE_128_LEN", true) : true) result = 28957;
																																													else
																																													{
																																														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28957), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE-128-LEN", true) : true) result = 28957;
																																														else
																																														{
																																															if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28958), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE_256_LEN", true) : true) result = 28958;
																																															else
																																															{
																																																if (!SBStrUtils.__Global.StringEquals(name, aT.qC(28958), true) ? SBStrUtils.__Global.StringEquals(name, "SHAKE-256-LEN", true) : true) result = 28958;
																																															}
																																														}
																																													}
																																												}
																																											}
																																										}
																																									}
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// No assignment in the try block happens if GetAlgorithmByOID or StrToOID throws, so
			// an exception leaves result at 32767. The empty catch relies on that.
			if (result == 32767)
			{
				try
				{
					if (SBStrUtils.__Global.IsTextualOID(name)) result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(name), false);
				}
				catch (System.Exception )
				{
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the canonical hash name for a code, always using the underscore form. Example:
		/// kU(kj("BLAKE2B-256")) is "BLAKE2B_256". Unknown codes give "Unknown".
		/// </summary>
		public static string kU(int algorithm)
		{
			switch (algorithm)
			{
				case 28929:
				{
					return "SHA1";
				}
				case 28932:
				{
					return "SHA256";
				}
				case 28933:
				{
					return "SHA384";
				}
				case 28934:
				{
					return "SHA512";
				}
				case 28935:
				{
					return "SHA224";
				}
				case 28931:
				{
					return "MD2";
				}
				case 28936:
				{
					return "MD4";
				}
				case 28930:
				{
					return "MD5";
				}
				case 28937:
				{
					return "RIPEMD160";
				}
				case 28938:
				{
					return "CRC32";
				}
				case 28939:
				{
					return "SSL3";
				}
				case 28940:
				{
					return "GOST1994";
				}
				case 28941:
				{
					return "WHIRLPOOL";
				}
				case 28942:
				{
					return "POLY1305";
				}
				case 28943:
				{
					return "SHA3_224";
				}
				case 28946:
				{
					return "SHA3_256";
				}
				case 28944:
				{
					return "SHA3_384";
				}
				case 28945:
				{
					return "SHA3_512";
				}
				case 28947:
				{
					return "BLAKE2S_128";
				}
				case 28948:
				{
					return "BLAKE2S_160";
				}
				case 28949:
				{
					return "BLAKE2S_224";
				}
				case 28950:
				{
					return "BLAKE2S_256";
				}
				case 28951:
				{
					return "BLAKE2B_160";
				}
				case 28952:
				{
					return "BLAKE2B_256";
				}
				case 28953:
				{
					return "BLAKE2B_384";
				}
				case 28954:
				{
					return "BLAKE2B_512";
				}
				case 28955:
				{
					return "SHAKE_128";
				}
				case 28956:
				{
					return "SHAKE_256";
				}
				case 28957:
				{
					return "SHAKE_128_LEN";
				}
				case 28958:
				{
					return "SHAKE_256_LEN";
				}
				default:
				{
					return "Unknown";
				}
			}
		}
		/// <summary>
		/// Resolves names from a third table, from code 29441 upward, with the same alias handling
		/// and OID fallback as kj. The codes are separate from kj's, so "SHA256" gives 29443 here
		/// and 28932 there; callers must use the table that matches the code they store.
		/// </summary>
		public static int kS(string name)
		{
			int result = 32767;
			string nameCopy = name;
			int length;
			if ((object) name != null)
			{
				length = nameCopy.Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0) return result;
			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29441), true) ? SBStrUtils.__Global.StringEquals(name, "SHA1", true) : true) result = 29441;
			else
			{
				if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29442), true) ? SBStrUtils.__Global.StringEquals(name, "SHA224", true) : true) result = 29442;
				else
				{
					if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29443), true) ? SBStrUtils.__Global.StringEquals(name, "SHA256", true) : true) result = 29443;
					else
					{
						if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29444), true) ? SBStrUtils.__Global.StringEquals(name, "SHA384", true) : true) result = 29444;
						else
						{
							if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29445), true) ? SBStrUtils.__Global.StringEquals(name, "SHA512", true) : true) result = 29445;
							else
							{
								if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29446), true) ? SBStrUtils.__Global.StringEquals(name, "MD5", true) : true) result = 29446;
								else
								{
									if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29447), true) ? SBStrUtils.__Global.StringEquals(name, "RIPEMD", true) : true) result = 29447;
									else
									{
										if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29463), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_224", true) : true) result = 29463;
										else
										{
											if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29463), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-224", true) : true) result = 29463;
											else
											{
												if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29464), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_256", true) : true) result = 29464;
												else
												{
													if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29464), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-256", true) : true) result = 29464;
													else
													{
														if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29465), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_384", true) : true) result = 29465;
														else
														{
															if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29465), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-384", true) : true) result = 29465;
															else
															{
																if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29466), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3_512", true) : true) result = 29466;
																else
																{
																	if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29466), true) ? SBStrUtils.__Global.StringEquals(name, "SHA3-512", true) : true) result = 29466;
																	else
																	{
																		if (!SBStrUtils.__Global.StringEquals(name, aT.qC(29448), true) ? SBStrUtils.__Global.StringEquals(name, "HMAC", true) : true) result = 29448;
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (result == 32767)
			{
				try
				{
					if (SBStrUtils.__Global.IsTextualOID(name)) result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(name), false);
				}
				catch (System.Exception )
				{
				}
			}
			return result;
		}
		/// <summary>
		/// Inverse of kS. SHA3 codes return the underscore spelling, and unknown codes give
		/// "Unknown".
		/// </summary>
		public static string kv(int algorithm)
		{
			switch (algorithm)
			{
				case 29441:
				{
					return "SHA1";
				}
				case 29442:
				{
					return "SHA224";
				}
				case 29443:
				{
					return "SHA256";
				}
				case 29444:
				{
					return "SHA384";
				}
				case 29445:
				{
					return "SHA512";
				}
				case 29446:
				{
					return "MD5";
				}
				case 29447:
				{
					return "RIPEMD";
				}
				case 29463:
				{
					return "SHA3_224";
				}
				case 29464:
				{
					return "SHA3_256";
				}
				case 29465:
				{
					return "SHA3_384";
				}
				case 29466:
				{
					return "SHA3_512";
				}
				case 29448:
				{
					return "HMAC";
				}
			}
			return "Unknown";
		}
		/// <summary>
		/// Linear search over indices 0 through 90 of Jfk.fah for a name matching the input. It
		/// returns the Jfk.fag entry at the same index, or 32767 if none matches. Both arrays must
		/// hold at least 91 entries, with matching positions.
		/// </summary>
		public static int kY(string name)
		{
			int result = 32767;
			int last = 90;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringCompareIgnoreCase(name, Jfk.fah[index]) == 0)
					{
						result = Jfk.fag[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}
		/// <summary>
		/// Reverse search over the same 91 entries. It returns the first Jfk.fah name whose Jfk.fag
		/// code equals value, or "Unknown". If a code appears twice, the earlier index wins.
		/// </summary>
		public static string kg(int value)
		{
			string result = "Unknown";
			int last = 90;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (value == Jfk.fag[index])
					{
						result = Jfk.fah[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}
		/// <summary>
		/// Searches indices 0 through 96 of Jfk.J for value and returns the Jfk.S name at that
		/// index. It returns "" when nothing matches, not "Unknown".
		/// </summary>
		public static string kD(int value)
		{
			string result = "";
			int last = 96;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (Jfk.J[index] == value)
					{
						result = Jfk.S[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}
		/// <summary>
		/// Inverse of kD over the same 97 entries. It returns the Jfk.J code for the first name
		/// matching in Jfk.S, and 25088 when none does.
		/// </summary>
		public static int kL(string name)
		{
			int result = 25088;
			int last = 96;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringCompareIgnoreCase(name, Jfk.S[index]) == 0)
					{
						result = Jfk.J[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}
		/// <summary>
		/// Resolves a mask-generation name plus a hash code to one MGF code. For the MGF1 name, the
		/// hash picks a code from 514 through 524, and any other hash, including the 32767 "none
		/// given" value, gives 513. Any other name is converted with aT.xx and accepted only if the
		/// result is in 514 through 524; everything else returns 32767. Examples: ("MGF1", 28929)
		/// gives 514, and ("MGF1", 32767) gives 513.
		/// </summary>
		public static int n(string name, int hashAlgorithm)
		{
			int result = 32767;
			if (!SBStrUtils.__Global.StringEquals(name, aT.qC(513), true) ? SBStrUtils.__Global.StringEquals(name, "MGF1", true) : true)
			switch (hashAlgorithm)
			{
				case 28929:
				{
					result = 514;
					break;
				}
				case 28935:
				{
					result = 515;
					break;
				}
				case 28932:
				{
					result = 516;
					break;
				}
				case 28933:
				{
					result = 517;
					break;
				}
				case 28934:
				{
					result = 518;
					break;
				}
				case 28937:
				{
					result = 519;
					break;
				}
				case 28941:
				{
					result = 520;
					break;
				}
				case 28943:
				{
					result = 521;
					break;
				}
				case 28946:
				{
					result = 522;
					break;
				}
				case 28944:
				{
					result = 523;
					break;
				}
				case 28945:
				{
					result = 524;
					break;
				}
				default:
				{
					result = 513;
					break;
				}
			}
			else
			{
				// The nested ternaries are an OR over the eleven codes 514 through 524, so 513 is
				// never accepted through this path.
				int parsed = (int) aT.xx(name, -1L);
				if (!(!(!(!(!(!(!(!(!(parsed != 514 ? parsed == 515 : true) ? parsed == 516 : true) ? parsed == 517 : true) ? parsed == 518 : true) ? parsed == 519 : true) ? parsed == 520 : true) ? parsed == 521 : true) ? parsed == 522 : true) ? parsed == 523 : true) ? parsed == 524 : true) result = parsed;
			}
			return result;
		}
		/// <summary>
		/// Names the key derivation algorithm by its underlying integer 0 to 5, and returns
		/// "Unknown" for anything else. There is no reverse mapping here.
		/// </summary>
		public static string kB(SBSymmetricCrypto.TSBKeyDerivationAlgorithm algorithm)
		{
			switch ((int) algorithm)
			{
				case 0:
					return "PKCS5";
				case 1:
					return "BCrypt";
				case 2:
					return "SCrypt";
				case 3:
					return "Argon2d";
				case 4:
					return "Argon2i";
				case 5:
					return "Argon2id";
				default:
				{
					return "Unknown";
				}
			}
		}
		/// <summary>
		/// Maps the six listed names, each with or without an "id-" prefix, to codes 96 through
		/// 101. The plain variants give 96 to 98 and the pre-hash variants with SHA-512 give 99 to
		/// 101. Any other name gives 32767.
		/// </summary>
		public static int kO(string name)
		{
			if (!SBStrUtils.__Global.StringEquals(name, "ml-dsa-44", true) ? SBStrUtils.__Global.StringEquals(name, "id-ml-dsa-44", true) : true) return 96;
			else if (!SBStrUtils.__Global.StringEquals(name, "ml-dsa-65", true) ? SBStrUtils.__Global.StringEquals(name, "id-ml-dsa-65", true) : true) return 97;
			else if (!SBStrUtils.__Global.StringEquals(name, "ml-dsa-87", true) ? SBStrUtils.__Global.StringEquals(name, "id-ml-dsa-87", true) : true) return 98;
			else if (!SBStrUtils.__Global.StringEquals(name, "hash-ml-dsa-44-with-sha512", true) ? SBStrUtils.__Global.StringEquals(name, "id-hash-ml-dsa-44-with-sha512", true) : true) return 99;
			else if (!SBStrUtils.__Global.StringEquals(name, "hash-ml-dsa-65-with-sha512", true) ? SBStrUtils.__Global.StringEquals(name, "id-hash-ml-dsa-65-with-sha512", true) : true) return 100;
			else if (!SBStrUtils.__Global.StringEquals(name, "hash-ml-dsa-87-with-sha512", true) ? SBStrUtils.__Global.StringEquals(name, "id-hash-ml-dsa-87-with-sha512", true) : true) return 101;
			else return 32767;
		}
		/// <summary>
		/// Configures a certificate validator in one pass. It adds the storages that are non-null,
		/// sets offline mode and grace period, turns revocationMode into CRL and OCSP switches, and
		/// optionally relaxes checks. Storage arguments may be null and are then skipped. The
		/// switches and flags are set on every call, but the ignore flags are only ever set to
		/// true, never reset, so a validator reused with ignoreErrors false keeps any relaxations
		/// from earlier.
		/// </summary>
		public static void S(SBCertValidator.TElX509CertificateValidator validator, int revocationMode, bool offlineMode, bool ignoreErrors, int gracePeriod, bool useSystemStorages, bool ignoreSystemTrust, bool useMicrosoftCTL, SBCustomCertStorage.TElCustomCertStorage trustedCertificates, SBCustomCertStorage.TElCustomCertStorage knownCertificates, SBCRLStorage.TElCustomCRLStorage knownCRLs, SBOCSPStorage.TElOCSPResponseStorage knownOCSPResponses, SBCustomCertStorage.TElCustomCertStorage blockedCertificates, bool useTLSSessionResumption, string tlsSessionGroup, int tlsSessionLifetime)
		{
			validator.InternalLogger.ValidatorConfigurationType = SBCertValidator.TSBX509CertificateValidatorConfigurationType.cvctNeoCommonComponents;
			if (trustedCertificates != null) validator.AddTrustedCertificates(trustedCertificates);
			if (knownCertificates != null) validator.AddKnownCertificates(knownCertificates);
			if (blockedCertificates != null) validator.AddBlockedCertificates(blockedCertificates);
			if (knownCRLs != null) validator.AddKnownCRLs(knownCRLs);
			// OCSP responses are added one by one by index, from 0 through Count-1. An empty
			// storage adds nothing.
			if (knownOCSPResponses != null)
			{
				int last = knownOCSPResponses.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						validator.AddKnownOCSPResponses(knownOCSPResponses[index]);
						index++;
					} while (index != last);
				}
			}
			validator.OfflineMode = offlineMode;
			validator.RevocationMomentGracePeriod = gracePeriod;
			int mode = revocationMode;
			// Modes: 0 disables revocation checking. 2 requires CRL and 3 requires OCSP. 4
			// requires both and checks both. 5, 6 and 7 require some revocation check without
			// making CRL or OCSP individually mandatory, preferring CRL, OCSP and CRL
			// respectively. Mode 1 and any unlisted value fall to default: both sources enabled,
			// neither individually mandatory, preferring OCSP.
			switch (mode)
			{
				case 0:
					// Mode 0 does not assign RevocationCheckPreference, so whatever preference the
					// validator already had stays in place.
					validator.CheckCRL = false;
					validator.CheckOCSP = false;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = false;
					break;
				case 2:
					validator.CheckCRL = true;
					validator.CheckOCSP = false;
					validator.MandatoryCRLCheck = true;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				case 3:
					validator.CheckCRL = false;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = true;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
				case 4:
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = true;
					validator.MandatoryOCSPCheck = true;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpCheckBoth;
					break;
				case 5:
					validator.CheckCRL = true;
					validator.CheckOCSP = false;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				case 6:
					validator.CheckCRL = false;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
				case 7:
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				default:
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
			}
			// Relaxation covers key usage, issuer key IDs, basic and name constraints, and bad
			// OCSP chains. It also sets wahIgnore, which overrides any weak-algorithm mode the
			// validator had.
			if (ignoreErrors)
			{
				validator.IgnoreCAKeyUsage = true;
				validator.IgnoreRevocationKeyUsage = true;
				validator.IgnoreSSLKeyUsage = true;
				validator.IgnoreBadOCSPChains = true;
				validator.IgnoreCRLIssuerKeyID = true;
				validator.IgnoreCertIssuerKeyID = true;
				validator.IgnoreCABasicConstraints = true;
				validator.IgnoreCANameConstraints = true;
				validator.ValidateInvalidCertificates = true;
				validator.WeakAlgorithmHandlingMode = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
			}
			validator.UseSystemStorages = useSystemStorages;
			validator.IgnoreSystemTrust = ignoreSystemTrust;
			validator.UseMicrosoftCTL = useMicrosoftCTL;
			validator.UseTLSSessionResumption = useTLSSessionResumption;
			validator.TLSSessionGroup = tlsSessionGroup;
			validator.TLSSessionLifetime = tlsSessionLifetime;
		}
		/// <summary>
		/// Returns the Scheme value from a scheme parameter string, or "" if the string is empty or
		/// has no Scheme key. Keys and values pass through aT.b before comparison. If Scheme
		/// appears more than once, the last one wins. Example: "SaltSize=20;Scheme=PSS" yields
		/// aT.b("PSS").
		/// </summary>
		public static string kT(string schemeParams)
		{
			string scheme = "";
			if (SBStrUtils.__Global.StringIsEmpty(schemeParams)) return scheme;
			string[] parts = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
			string[] partsCopy = parts;
			int count;
			if (parts != null)
			{
				count = ((System.Array)partsCopy).Length;
			}
			else
			{
				count = 0;
			}
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					string key, value;
					if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out value, '=')) aT.Ed(1048578, "Invalid scheme params value");
					if (SBStrUtils.__Global.StringEquals(aT.b(key), "Scheme", true)) scheme = aT.b(value);
					index++;
				} while (index != last);
			}
			return scheme;
		}
		/// <summary>
		/// Forwards to the key-material overload only when zq.ka accepts the certificate and its
		/// key material is RSA. Otherwise it returns without doing anything.
		/// </summary>
		public static void q(SBX509.TElX509Certificate certificate, string schemeParams, string hashAlgorithm)
		{
			if (zq.ka(certificate) ? !((object) certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) : true) return;
			a(certificate.KeyMaterial, schemeParams, hashAlgorithm);
		}
		/// <summary>
		/// Applies scheme parameters to RSA key material. Non-RSA material is left alone. Unlike
		/// ApplyX509SignParameters, unknown keys are reported through aT.Ed; only Scheme and
		/// InputIsHash are tolerated without effect. After parsing, the MGF name and hash are
		/// resolved through n. If no SaltSize was given, the salt may then default to the digest
		/// size of hashAlgorithm.
		/// </summary>
		public static void a(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, string schemeParams, string hashAlgorithm)
		{
			// Stays null when no MGFAlgorithm key appears. In that case n receives null, and the
			// result is applied only if it is not 32767.
			string mgfName = null;
			if (!((object) keyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)) return;
			bool saltSizeSet = false;
			if (!SBStrUtils.__Global.StringIsEmpty(schemeParams))
			{
				int mgfHash = 32767;
				string[] parts = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
				string[] partsCopy = parts;
				int count;
				if (parts != null)
				{
					count = ((System.Array)partsCopy).Length;
				}
				else
				{
					count = 0;
				}
				int last = count - 1;
				int index = 0;
				string key, value;
				if (index <= last)
				{
					last++;
					do
					{
						if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out value, '=')) aT.Ed(1048578, "Invalid scheme params value");
						// Keys and values pass through aT.b here and in kT, but not in
						// ApplyX509SignParameters, so spacing the two accept may differ.
						key = aT.b(key);
						value = aT.b(value);
						if (SBStrUtils.__Global.StringEquals(key, "SaltSize", true))
						{
							((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = SBStrUtils.__Global.StrToIntDef(value, 0);
							// Marks an explicit salt, so the digest-size default further down does
							// not overwrite it.
							saltSizeSet = true;
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(key, "StrLabel", true)) ((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).StrLabel = value;
							else
							{
								if (SBStrUtils.__Global.StringEquals(key, "TrailerField", true)) ((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField = SBStrUtils.__Global.StrToIntDef(value, 0);
								else
								{
									if (SBStrUtils.__Global.StringEquals(key, "MGFAlgorithm", true)) mgfName = value;
									else
									{
										if (SBStrUtils.__Global.StringEquals(key, "MGFHashAlgorithm", true)) mgfHash = kj(value);
										else
										{
											if (!SBStrUtils.__Global.StringEquals(key, "Scheme", true) && !SBStrUtils.__Global.StringEquals(key, "InputIsHash", true)) aT.Ed(1048578, "Invalid scheme params value");
										}
									}
								}
							}
						}
						index++;
					} while (index != last);
				}
				int mgfAlgorithm = n(mgfName, mgfHash);
				if (mgfAlgorithm != 32767) ((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm = mgfAlgorithm;
			}
			// The condition holds only when all four parts are true: no explicit SaltSize, a
			// non-empty hashAlgorithm, MGFAlgorithm equal to 513, and KeyFormat not 2. With an
			// empty schemeParams, saltSizeSet stays false and the check uses whatever MGFAlgorithm
			// the key already had.
			if (!(!saltSizeSet && !SBStrUtils.__Global.StringIsEmpty(hashAlgorithm) && ((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm == 513) ? false : !((int) ((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == 2))
			{
				// For "SHA256", kj gives 28932 and GetDigestSizeBytes supplies its byte size, 32
				// for a SHA-256 digest. A size of 0 or less, as for an unresolved name, leaves
				// SaltSize unchanged.
				int digestSize = SBUtils.__Global.GetDigestSizeBytes(kj(hashAlgorithm));
				if (digestSize > 0) ((object) keyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = digestSize;
			}
		}
		/// <summary>
		/// Describes an RSA certificate key as ";SaltSize=..;TrailerField=..;MGFAlgorithm=..", with
		/// each value formatted by aT.qC and a leading separator. For KeyFormat 2 it reports the
		/// key's own MGF and trailer. For every other format it reports 513 and 1, whatever the key
		/// holds. Non-RSA or rejected certificates give "".
		/// </summary>
		public static string kz(SBX509.TElX509Certificate certificate)
		{
			string result = "";
			if (!zq.ka(certificate) ? false : (object) certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey = (object) certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
				int mgfAlgorithm, trailerField;
				if ((int) rsaKey.KeyFormat == 2)
				{
					mgfAlgorithm = rsaKey.MGFAlgorithm;
					trailerField = rsaKey.TrailerField;
				}
				else
				{
					mgfAlgorithm = 513;
					trailerField = 1;
				}
				result = result + ";SaltSize=" + aT.qC(rsaKey.SaltSize) + ";TrailerField=" + aT.qC(trailerField) + ";MGFAlgorithm=" + aT.qC(mgfAlgorithm);
			}
			return result;
		}
		/// <summary>
		/// Returns the PSS parameter string for a certificate request whose signature algorithm is
		/// an RSA-PSS identifier, and "" otherwise.
		/// </summary>
		public static string aI(SBPKCS10.TElCertificateRequest request)
		{
			string result = "";
			if (!zq.ka(request) ? false : (object) request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) result += ak(request.SignatureAlgorithmIdentifier);
			return result;
		}
		/// <summary>
		/// Formats an RSA-PSS algorithm identifier with the same layout as kz, taking salt size,
		/// trailer field and MGF from the identifier. Any other identifier type gives "".
		/// </summary>
		public static string ak(SBAlgorithmIdentifier.TElAlgorithmIdentifier algorithm)
		{
			string result = "";
			if ((object) algorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) result = result + ";SaltSize=" + aT.qC(((object) algorithm as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize) + ";TrailerField=" + aT.qC(((object) algorithm as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).TrailerField) + ";MGFAlgorithm=" + aT.qC(((object) algorithm as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGF);
			return result;
		}
		/// <summary>
		/// Builds an authenticated asynchronous sign request for hashValue and returns its state as
		/// text. settings.PI() picks PKCS#7 (1) or PKCS#1 (0), and settings.Pd() picks JSON (4) or
		/// XML. D must be called with settings giving the same PI and Pd values, or it will decode
		/// or process the response the wrong way.
		/// </summary>
		public static string K(Jfe settings, string context, string label, string schemeParams, string hashValue)
		{
			SBDC.TElDCAsyncState state = null;
			string requestId = null;
			byte[] hash = aT.qs(hashValue);
			SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
			// Any method code other than 0 or 1 is reported through aT.Ed before any request
			// objects are created.
			if (settings.PI() == 1) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
			else
			{
				if (settings.PI() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				else aT.Ed(1048578, "Unsupported async sign method");
			}

			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			SBDCSec.TElDCParameters dcParameters = new SBDCSec.TElDCParameters();
			SBDCDef.TElDCPKCS7SignParameters pkcs7Parameters;
			object disposable;
			try
			{
				handler.KeyID = settings.h();
				handler.KeySecret = settings.G();
				string cps = settings.fac;
				int cpsLength;
				if ((object) cps != null)
				{
					cpsLength = cps.Length;
				}
				else
				{
					cpsLength = 0;
				}
				// The "neocps" parameter is added only when settings.fac is non-empty; a null
				// value counts as empty.
				if (cpsLength > 0) dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(settings.fac), 0);
				dcParameters.AsyncSignMethod = signMethod;
				dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				dcParameters.SecurityParameters.SignatureHandler = handler;
				// Requests are authenticated with the key ID and secret placed on the handler
				// above, so the handler must be attached before the request is created.
				dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
				dcParameters.SecurityParameters.HashAlgorithm = settings.faa;
				dcParameters.PublicKeyAlgorithm = settings.fab;
				SBDCDef.TElDCX509SignParameters x509Parameters;
				if (settings.PI() == 1)
				{
					pkcs7Parameters = new SBDCDef.TElDCPKCS7SignParameters();
					try
					{
						// The scheme parameters must be applied before CreatePKCS7SignRequest,
						// because the request is built from these parameter values.
						ApplyPKCS7SignParameters(pkcs7Parameters, schemeParams);
						state = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", hash, settings.faa, pkcs7Parameters, SBUtils.__Global.EmptyArray(), dcParameters, ref requestId);
					}
					finally
					{
						// The parameter object is handed to aT.j in a finally block, so this
						// happens even if request creation fails. The cast back keeps the local
						// typed.
						disposable = pkcs7Parameters;
						aT.j(ref disposable);
						pkcs7Parameters = (SBDCDef.TElDCPKCS7SignParameters) disposable;
					}
				}
				else
				{
					if (settings.PI() == 0)
					{
						x509Parameters = new SBDCDef.TElDCX509SignParameters();
						try
						{
							ApplyX509SignParameters(x509Parameters, schemeParams);
							// The false argument and the empty array are passed as fixed values
							// for every PKCS#1 request built here.
							state = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", hash, settings.faa, x509Parameters, false, SBUtils.__Global.EmptyArray(), dcParameters, ref requestId);
						}
						finally
						{
							disposable = x509Parameters;
							aT.j(ref disposable);
							x509Parameters = (SBDCDef.TElDCX509SignParameters) disposable;
						}
					}
				}
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try
				{
					// The encoding chosen here must match the one D uses in LoadFromStream for the
					// same settings.
					if (settings.Pd() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
				}
				finally
				{
					disposable = stream;
					aT.j(ref disposable);
					stream = (System.IO.MemoryStream) disposable;
				}
			}
			finally
			{
				// The outer finally hands state, dcParameters and handler to aT.j after the stream
				// block has finished. The returned string is computed before these run.
				disposable = state;
				aT.j(ref disposable);
				state = (SBDC.TElDCAsyncState) disposable;
				disposable = dcParameters;
				aT.j(ref disposable);
				dcParameters = (SBDCSec.TElDCParameters) disposable;
				disposable = handler;
				aT.j(ref disposable);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) disposable;
			}
		}
		/// <summary>
		/// Decodes a sign response in the format K used and processes it as a PKCS#7 or PKCS#1
		/// response according to settings.PI(). It returns aT.W over the signature bytes only. The
		/// hash, signing certificate, certificate list and revocation data are filled in by the
		/// factory but dropped. A null signature becomes a zero-length call.
		/// </summary>
		public static string D(Jfe settings, string response)
		{
			byte[] hash = null;
			byte[] signature = null;
			byte[] signingCertificate = null;
			int hashAlgorithm = 0;
			SBDC.TElDCAsyncState state = new SBDC.TElDCAsyncState();
			SBLists.TElByteArrayList certificates = new SBLists.TElByteArrayList();
			SBLists.TElByteArrayList revocationData = new SBLists.TElByteArrayList();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				byte[] bytes = SBStrUtils.__Global.StrToUTF8(response);
				SBStreams.__Global.StreamWrite(stream, bytes);
				// The write leaves the stream position at the end, so it is reset to 0 before
				// LoadFromStream reads the response.
				SBStreams.__Global.StreamSetPosition(stream, 0L);
				if (settings.Pd() == 4) state.LoadFromStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else state.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				if (settings.PI() == 1) SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS7SignResponse(state, ref hash, ref hashAlgorithm, ref signature, ref signingCertificate, certificates, revocationData);
				else
				{
					// If PI() is neither 0 nor 1, no response is processed and signature stays
					// null.
					if (settings.PI() == 0) SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS1SignResponse(state, ref hash, ref hashAlgorithm, ref signature, ref signingCertificate, certificates, revocationData);
				}
				byte[] data = signature;
				int offset = 0;
				byte[] dataCopy = signature;
				int length;
				if (dataCopy != null)
				{
					length = ((System.Array)dataCopy).Length;
				}
				else
				{
					length = 0;
				}
				return aT.W(data, offset, length);
			}
			finally
			{
				// Every local object is handed to aT.j in the finally block, whether decoding
				// succeeded or failed.
				object disposable = certificates;
				aT.j(ref disposable);
				certificates = (SBLists.TElByteArrayList) disposable;
				disposable = revocationData;
				aT.j(ref disposable);
				revocationData = (SBLists.TElByteArrayList) disposable;
				disposable = state;
				aT.j(ref disposable);
				state = (SBDC.TElDCAsyncState) disposable;
				disposable = stream;
				aT.j(ref disposable);
				stream = (System.IO.MemoryStream) disposable;
			}
		}
		/// <summary>
		/// Turns a general name into one string according to its type. EDI party names become
		/// "assigner;party", and permanent identifiers become "value;assigner OID". Directory names
		/// are written as DN strings, or "" when zq.ka rejects them. Types not listed in the switch
		/// leave result null, while gnUnknown gives "".
		/// </summary>
		public static string aa(SBX509Ext.TElGeneralName generalName)
		{
			string result = null;
			if (!zq.ka(generalName))
			{
				result = "";
				return result;
			}
			switch (generalName.NameType)
			{
				case SBX509Ext.TSBGeneralName.gnRFC822Name:
				{
					result = generalName.RFC822Name;
					break;
				}
				case SBX509Ext.TSBGeneralName.gnDNSName:
				{
					result = generalName.DNSName;
					break;
				}
				case SBX509Ext.TSBGeneralName.gnDirectoryName:
				{
					if (zq.ka(generalName.DirectoryName)) result = generalName.DirectoryName.SaveToDNString();
					else result = "";
					break;
				}
				case SBX509Ext.TSBGeneralName.gnEdiPartyName:
				{
					result = generalName.EdiPartyName.NameAssigner + ";" + generalName.EdiPartyName.PartyName;
					break;
				}
				case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
				{
					result = generalName.UniformResourceIdentifier;
					break;
				}
				case SBX509Ext.TSBGeneralName.gnIPAddress:
				{
					result = generalName.IpAddress;
					break;
				}
				case SBX509Ext.TSBGeneralName.gnRegisteredID:
				{
					result = SBStrUtils.__Global.OIDToStr(generalName.RegisteredID);
					break;
				}
				case SBX509Ext.TSBGeneralName.gnOtherName:
				{
					result = SBBufferUtils.__Global.BinaryToString(generalName.OtherName.Value);
					break;
				}
				case SBX509Ext.TSBGeneralName.gnPermanentIdentifier:
				{
					result = SBBufferUtils.__Global.BinaryToString(generalName.PermanentIdentifier.PermanentIdentifier) + ";" + SBStrUtils.__Global.OIDToStr(generalName.PermanentIdentifier.Assigner);
					break;
				}
				case SBX509Ext.TSBGeneralName.gnUnknown:
				{
					result = "";
					break;
				}
			}
			return result;
		}
		public static void Y(SBX509Ext.TElGeneralName generalName, string value)
		{
			if (!(SBStrUtils.__Global.StringIndexOf(value, "://") < 0))
			{
				generalName.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
				generalName.UniformResourceIdentifier = value;
			}
			else
			{
				if (!(SBStrUtils.__Global.StringIndexOf(value, '@') < 0))
				{
					generalName.NameType = SBX509Ext.TSBGeneralName.gnRFC822Name;
					generalName.RFC822Name = value;
				}
				else
				{
					if (SBPunycode.__Global.IsIPAddress(value))
					{
						generalName.NameType = SBX509Ext.TSBGeneralName.gnIPAddress;
						generalName.IpAddress = value;
					}
					else
					{
						if (IsValidDnsName(value))
						{
							generalName.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
							generalName.DNSName = value;
						}
						else
						{
							// LoadFromDNString fills DirectoryName while parsing, so only a
							// successful load switches the type to gnDirectoryName.
							if (generalName.DirectoryName.LoadFromDNString(value, true)) generalName.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
							else
							{
								generalName.NameType = SBX509Ext.TSBGeneralName.gnOtherName;
								generalName.OtherName.Value = aT.qs(value);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns aT.W of the certificate saved with an empty first argument and format 1, or ""
		/// for a null certificate.
		/// </summary>
		public static string aX(SBX509.TElX509Certificate certificate)
		{
			string empty = "";
			if (certificate == null) return empty;
			byte[] buffer = certificate.SaveToBuffer("", 1);
			byte[] data = buffer;
			int offset = 0;
			byte[] bufferCopy = buffer;
			int length;
			if (buffer != null)
			{
				length = ((System.Array)bufferCopy).Length;
			}
			else
			{
				length = 0;
			}
			return aT.W(data, offset, length);
		}
		/// <summary>
		/// Returns aT.W of the CRL's saved bytes, or "" for a null CRL. A null buffer is treated as
		/// length 0.
		/// </summary>
		public static string aN(SBCRL.TElAbstractCRL crl)
		{
			string empty = "";
			if (crl == null) return empty;
			byte[] buffer = crl.SaveToBuffer();
			byte[] data = buffer;
			int offset = 0;
			byte[] bufferCopy = buffer;
			int length;
			if (buffer != null)
			{
				length = ((System.Array)bufferCopy).Length;
			}
			else
			{
				length = 0;
			}
			return aT.W(data, offset, length);
		}
		/// <summary>
		/// Encodes an OCSP response in two passes. The first Save call, with a null buffer and size
		/// 0, only reports the size needed. The buffer is then sized to it and saved into for real.
		/// Skipping the first call would leave nothing to size the buffer from.
		/// </summary>
		public static string aF(SBOCSPClient.TElOCSPResponse response)
		{
			byte[] buffer = null;
			string empty = "";
			if (response == null) return empty;
			int size = 0;
			response.Save(ref buffer, 0, ref size);
			SBUtils.__Global.SetLength(ref buffer, size);
			response.Save(ref buffer, 0, ref size);
			return aT.W(buffer, 0, size);
		}
		/// <summary>
		/// Passes codes 1 through 5 through unchanged and sends every other value, including
		/// negatives, to 0.
		/// </summary>
		public static int aw(int value)
		{
			switch (value)
			{
				case 1:
				{
					return 1;
				}
				case 2:
				{
					return 2;
				}
				case 3:
				{
					return 3;
				}
				case 4:
				{
					return 4;
				}
				case 5:
				{
					return 5;
				}
				default:
				{
					return 0;
				}
			}
		}
		public JfV()
		{
		}
		/// <summary>
		/// True only when every bit of flag is present in flags. For single-bit flags, as used in
		/// f, this is a simple bit test.
		/// </summary>
		private static bool IsFlagSet(int flag, int flags)
		{
			return (flag & flags) == flag;
		}
		/// <summary>
		/// Adds value to result when all bits of flag are set in flags. z relies on the values
		/// being distinct bits so that adding acts like OR.
		/// </summary>
		private static void AddFlag(int flag, int value, int flags, ref int result)
		{
			if ((flag & flags) == flag) result = result + value;
		}
		/// <summary>
		/// Counts a name as a DNS name if PunycodeDecode finishes without throwing. Any exception
		/// means false, which makes Y move on to the DN and other-name cases.
		/// </summary>
		private static bool IsValidDnsName(string name)
		{
			try
			{
				SBPunycode.__Global.PunycodeDecode(name);
				return true;
			}
			catch (System.Exception )
			{
				return false;
			}
		}
	}
}
