/*
 * Wraps one OpenPGP signature entity and turns its header fields and subpackets into typed
 * properties, with methods to add, find, count and remove subpackets by extension type. Most
 * subpacket-backed getters read the first subpacket of their type. They return a fixed default
 * when that subpacket is absent or the version is 2 or 3, and throw for any other version; the
 * matching setters create the subpacket on first use. A read-only flag separates editable
 * signatures from loaded, copied-with-material or X.509-built ones, and while it is set the
 * subpacket setters and hashed additions or removals throw. Output goes to a stream or through the
 * OnWrite callback, including the one-pass header written before signed data, and input comes from
 * a stream or OnRead.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBPGPEntities;
using SBPGPUtils;
using SBPGPExceptions;
using SBX509;
using SBStrUtils;
using SBDateUtils;

namespace SBPGPKeys
{
	/// <summary>
	///  Represents a PGP signature and gives access to its subpackets.
	/// </summary>
	/// <exclude />
	[PopulateAsyncMethods(true)]
	public class TElPGPSignature : TSBDisposableBase
	{
		/// <summary>
		/// Mirrors the entity's OldPacket flag; SetUseOldPackets keeps both in step, so change it
		/// only through the property.
		/// </summary>
		internal bool FUseOldPackets;

		/// <summary>
		/// Set once the signature holds loaded or final material. While true, subpacket setters and
		/// hashed changes throw, and SignerKeyID, Save, SaveToStream and SaveOnePass act only in
		/// this state.
		/// </summary>
		internal bool FReadOnly;

		/// <summary>
		/// Owned trust record, freed in Destroy; Update copies into it only when the source trust
		/// has nonzero flags.
		/// </summary>
		internal TElPGPTrust FTrust;

		/// <summary>
		/// Entity holding header fields, the subpacket list and signature material; the accessors
		/// here read and write through it, and Destroy frees it.
		/// </summary>
		internal TElPGPSignatureEntity FSignature;

		/// <summary>
		/// Read callback handed to the entity by Load; Load does nothing while it is null.
		/// </summary>
		internal TSBPGPReadEvent FOnRead;

		/// <summary>
		/// Write callback handed to the entity by Save and SaveOnePass; both do nothing while it is
		/// null.
		/// </summary>
		internal TSBPGPWriteEvent FOnWrite;

		/// <summary>
		/// Verification results kept for callers; this class only sets them in the constructor,
		/// Assign and their properties.
		/// </summary>
		internal bool FValidated;

		internal bool FStrictlyValid;

		/// <summary>
		/// True only when the public key algorithm is 100 and an X.509 certificate subpacket
		/// exists; checking the algorithm first skips the subpacket scan for other signatures.
		/// </summary>
		internal bool GetIsX509Certificate()
		{
			bool result = false;

			if (FSignature.PublicKeyAlgorithm != 100)
			{
				return result;
			}

			TElPGPSignatureSubpacket extension = GetExtensionByType(TSBPGPSignatureExtension.seX509Certificate, 0);
			if (extension != null)
			{
				result = true;
			}

			extension = null;

			return result;
		}

		/// <summary>
		/// Returns the certificate object held by the first X.509 subpacket itself, or null when
		/// IsX509Certificate is false or that subpacket is not of the X.509 subpacket class.
		/// </summary>
		internal SBX509.TElX509Certificate GetX509Certificate()
		{
			SBX509.TElX509Certificate result = null;

			if (!IsX509Certificate)
			{
				return result;
			}

			TElPGPX509SignatureSubpacket extension = GetExtensionByType(TSBPGPSignatureExtension.seX509Certificate, 0) as TElPGPX509SignatureSubpacket;
			if (extension != null)
			{
				result = extension.Certificate;
			}

			extension = null;

			return result;
		}

		/// <summary>
		/// An editable signature reads the first creation-time subpacket whatever its version and
		/// returns the empty date when there is none. A read-only one takes the header field for
		/// versions 2 and 3 and the subpacket for 4 to 6, throwing when that subpacket is missing
		/// or the version is anything else.
		/// </summary>
		internal DateTime GetCreationTime()
		{
			DateTime result;

			if (!FReadOnly)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seCreationTime) > 0)
				{
					TElPGPCreationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seCreationTime, 0) as TElPGPCreationTimeSignatureSubpacket;
					result = subpacket.CreationTime;
					subpacket = null;
				}
				else
				{
					result = SBDateUtils.__Global.EmptyDateTime();
				}
			}
			else if (FSignature.Version != 4 && FSignature.Version != 5 && FSignature.Version != 6)
			{
				if (FSignature.Version != 2 && FSignature.Version != 3)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = FSignature.CreationTime;
			}
			else
			{
				TElPGPCreationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seCreationTime, 0) as TElPGPCreationTimeSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.CreationTime;
					subpacket = null;
				}
				else
				{
					throw new EElPGPInvalidSignatureException("Invalid signature subpackets");
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first signature expiration subpacket's value for versions 4 to 6. It returns
		/// 0 both when that subpacket is absent and for versions 2 and 3, so 0 means no expiration;
		/// other versions throw. Unlike GetCreationTime, the read-only flag plays no part.
		/// </summary>
		internal int GetExpirationTime()
		{
			int result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPExpirationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seExpirationTime, 0) as TElPGPExpirationTimeSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.ExpirationTime;
					subpacket = null;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				if (FSignature.Version != 2 && FSignature.Version != 3)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = 0;
			}
			return result;
		}

		internal int GetHashAlgorithm()
		{
			int result = FSignature.HashAlgorithm;
			return result;
		}

		/// <summary>
		/// Same lookup as GetExpirationTime but for the key expiration subpacket and its Expires
		/// value; 0 stands for none.
		/// </summary>
		internal int GetKeyExpirationTime()
		{
			int result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPKeyExpirationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seKeyExpirationTime, 0) as TElPGPKeyExpirationTimeSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Expires;
					subpacket = null;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// Throws while read-only. Otherwise it adds a hashed, non-critical creation-time subpacket
		/// on first use and writes into the first one, so repeated calls update one subpacket
		/// instead of stacking new ones.
		/// </summary>
		internal void SetCreationTime(DateTime Value)
		{
			if (!FReadOnly)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seCreationTime) == 0)
				{
					AddExtension(TSBPGPSignatureExtension.seCreationTime);
				}
				TElPGPCreationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seCreationTime, 0) as TElPGPCreationTimeSignatureSubpacket;
				subpacket.CreationTime = Value;
				subpacket = null;
				return;
			}
			throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		internal void SetExpirationTime(int Value)
		{
			if (!FReadOnly)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seExpirationTime) == 0)
				{
					// Unlike the subpackets the other setters add, this one is created hashed and
					// critical.
					AddExtension(TSBPGPSignatureExtension.seExpirationTime, true, true);
				}
				TElPGPExpirationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seExpirationTime, 0) as TElPGPExpirationTimeSignatureSubpacket;
				subpacket.ExpirationTime = Value;
				subpacket = null;
				return;
			}
			throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		/// <summary>
		/// Only the header field changes; the read-only check keeps the hash algorithm of a loaded
		/// signature fixed.
		/// </summary>
		internal void SetHashAlgorithm(int Value)
		{
			if (!FReadOnly)
			{
				FSignature.HashAlgorithm = Value;
				return;
			}
			throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		internal void SetKeyExpirationTime(int Value)
		{
			if (!FReadOnly)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seKeyExpirationTime) == 0)
				{
					AddExtension(TSBPGPSignatureExtension.seKeyExpirationTime);
				}
				TElPGPKeyExpirationTimeSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seKeyExpirationTime, 0) as TElPGPKeyExpirationTimeSignatureSubpacket;
				subpacket.Expires = Value;
				subpacket = null;
				return;
			}
			throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		internal byte GetVersion()
		{
			byte result = FSignature.Version;
			return result;
		}

		/// <summary>
		/// Accepts versions 3 to 6 and throws for anything else, including 2, which the readers
		/// still accept from loaded data. No read-only check is made here.
		/// </summary>
		internal void SetVersion(byte Value)
		{
			switch (Value)
			{
				case 3:
				case 4:
				case 5:
				case 6:
					FSignature.Version = Value;
					break;
				default:
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)Value));
			}
		}

		/// <summary>
		/// A missing exportable subpacket, or a version 2 or 3 signature, reads as exportable
		/// (true).
		/// </summary>
		internal bool GetExportable()
		{
			bool result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPExportableCertificationSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seExportable, 0) as TElPGPExportableCertificationSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Exportable;
					subpacket = null;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Throws while read-only, then creates the exportable subpacket if needed and sets the
		/// first one; setting true still leaves an explicit subpacket.
		/// </summary>
		internal void SetExportable(bool Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.seExportable) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.seExportable);
			}
			TElPGPExportableCertificationSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seExportable, 0) as TElPGPExportableCertificationSignatureSubpacket;
			subpacket.Exportable = Value;
			subpacket = null;
		}

		/// <summary>
		/// As in GetExportable, a missing revocable subpacket or an old version reads as revocable
		/// (true).
		/// </summary>
		internal bool GetRevocable()
		{
			bool result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPRevocableSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seRevocable, 0) as TElPGPRevocableSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Revocable;
					subpacket = null;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = true;
			}
			return result;
		}

		internal void SetRevocable(bool Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.seRevocable) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.seRevocable);
			}
			TElPGPRevocableSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seRevocable, 0) as TElPGPRevocableSignatureSubpacket;
			subpacket.Revocable = Value;
			subpacket = null;
		}

		/// <summary>
		/// Level and amount share one trust subpacket; without it, or for versions 2 and 3, both
		/// read as 0.
		/// </summary>
		internal byte GetTrustLevel()
		{
			byte result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPTrustSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Level;
					subpacket = null;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Uses the same subpacket that SetTrustAmount writes, so setting both leaves one trust
		/// subpacket holding both values.
		/// </summary>
		internal void SetTrustLevel(byte Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.seTrust) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.seTrust);
			}
			TElPGPTrustSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
			subpacket.Level = Value;
			subpacket = null;
		}

		internal byte GetTrustAmount()
		{
			byte result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPTrustSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Amount;
					subpacket = null;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = 0;
			}
			return result;
		}

		internal void SetTrustAmount(byte Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.seTrust) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.seTrust);
			}
			TElPGPTrustSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
			subpacket.Amount = Value;
			subpacket = null;
		}

		/// <summary>
		/// Defaults to false when there is no primary-user-ID subpacket or the version is 2 or 3.
		/// </summary>
		internal bool GetPrimaryUserID()
		{
			bool result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPPrimaryUserIDSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.sePrimaryUserID, 0) as TElPGPPrimaryUserIDSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Primary;
					subpacket = null;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = false;
			}
			return result;
		}

		internal void SetPrimaryUserID(bool Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.sePrimaryUserID) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.sePrimaryUserID);
			}
			TElPGPPrimaryUserIDSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.sePrimaryUserID, 0) as TElPGPPrimaryUserIDSignatureSubpacket;
			subpacket.Primary = Value;
			subpacket = null;
		}

		/// <summary>
		/// A missing subpacket or a version 2 or 3 signature yields an empty string rather than
		/// null; the same holds for the signer user ID and revocation reason getters.
		/// </summary>
		internal String GetPolicyURL()
		{
			string result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPPolicyURLSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.sePolicyURL, 0) as TElPGPPolicyURLSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.URL;
					subpacket = null;
				}
				else
				{
					result = "";
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = "";
			}
			return result;
		}

		internal void SetPolicyURL(String Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.sePolicyURL) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.sePolicyURL);
			}
			TElPGPPolicyURLSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.sePolicyURL, 0) as TElPGPPolicyURLSignatureSubpacket;
			subpacket.URL = Value;
			subpacket = null;
		}

		internal String GetSignerUserID()
		{
			string result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPSignersUserIDSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seSignerUserID, 0) as TElPGPSignersUserIDSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.UserID;
					subpacket = null;
				}
				else
				{
					result = "";
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = "";
			}
			return result;
		}

		internal void SetSignerUserID(String Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.seSignerUserID) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.seSignerUserID);
			}
			TElPGPSignersUserIDSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seSignerUserID, 0) as TElPGPSignersUserIDSignatureSubpacket;
			subpacket.UserID = Value;
			subpacket = null;
		}

		/// <summary>
		/// Returns only the comment text of the first reason-for-revocation subpacket.
		/// </summary>
		internal String GetReasonForRevocation()
		{
			string result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPReasonForRevocationSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seReasonForRevocation, 0) as TElPGPReasonForRevocationSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Comment;
					subpacket = null;
				}
				else
				{
					result = "";
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = "";
			}
			return result;
		}

		internal void SetReasonForRevocation(String Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (GetExtensionCount(TSBPGPSignatureExtension.seReasonForRevocation) == 0)
			{
				AddExtension(TSBPGPSignatureExtension.seReasonForRevocation);
			}
			TElPGPReasonForRevocationSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seReasonForRevocation, 0) as TElPGPReasonForRevocationSignatureSubpacket;
			subpacket.Comment = Value;
			subpacket = null;
		}

		/// <summary>
		/// Counts regular-expression subpackets with no version check, so unlike
		/// GetRegularExpression it never throws on an unknown version.
		/// </summary>
		internal int GetRegularExpressionCount()
		{
			int result = GetExtensionCount(TSBPGPSignatureExtension.seRegExp);
			return result;
		}

		/// <summary>
		/// Grows by appending hashed regular-expression subpackets and shrinks by removing the last
		/// subpacket of that type on each pass until the count equals Value. For example, with
		/// three present and Value 1, indexes 2 and then 1 are removed and the first is kept; Value
		/// 0 removes all of them.
		/// </summary>
		internal void SetRegularExpressionCount(int Value)
		{
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}

			while (GetExtensionCount(TSBPGPSignatureExtension.seRegExp) < Value)
			{
				AddExtension(TSBPGPSignatureExtension.seRegExp);
			}
			for (int t = GetExtensionCount(TSBPGPSignatureExtension.seRegExp); t > Value; t = GetExtensionCount(TSBPGPSignatureExtension.seRegExp))
			{
				RemoveExtension(TSBPGPSignatureExtension.seRegExp, t - 1);
			}
		}

		internal int GetSignatureClass()
		{
			int result = FSignature.SignatureClass;
			return result;
		}

		/// <summary>
		/// Maps classes 0x10 to 0x13 to 0 to 3. Every other class also returns 0, so 0 alone does
		/// not show that the signature is a certification.
		/// </summary>
		internal int GetCertificationType()
		{
			int result;
			if (FSignature.SignatureClass == 0x10)
			{
				result = 0;
			}
			else if (FSignature.SignatureClass == 0x11)
			{
				result = 1;
			}
			else if (FSignature.SignatureClass == 0x12)
			{
				result = 2;
			}
			else if (FSignature.SignatureClass == 0x13)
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
		/// Allowed only when the class is 0 or already 0x10 to 0x13; otherwise it throws with the
		/// current class. Values 0 to 3 select 0x10 to 0x13, so 2 gives 0x12, and any other value
		/// returns with no change. No read-only check is made.
		/// </summary>
		internal void SetCertificationType(int Value)
		{
			if (FSignature.SignatureClass == 0 || FSignature.SignatureClass == 0x10 || FSignature.SignatureClass == 0x11 || FSignature.SignatureClass == 0x12 || FSignature.SignatureClass == 0x13)
			{
				if (Value == 0)
				{
					FSignature.SignatureClass = 0x10;
				}
				else if (Value == 1)
				{
					FSignature.SignatureClass = 0x11;
				}
				else if (Value == 2)
				{
					FSignature.SignatureClass = 0x12;
				}
				else if (Value == 3)
				{
					FSignature.SignatureClass = 0x13;
				}
				return;
			}
			throw new EElPGPException("Invalid signature type: " + SBStrUtils.__Global.IntToStr((int)FSignature.SignatureClass));
		}

		internal ushort GetLeftBits()
		{
			ushort result = FSignature.LeftBits;
			return result;
		}

		internal byte[] GetSalt()
		{
			byte[] result = FSignature.Salt;
			return result;
		}

		internal void SetSalt(byte[] Value)
		{
			FSignature.Salt = Value;
		}

		/// <summary>
		/// Keeps the local flag and the entity's OldPacket flag identical.
		/// </summary>
		internal void SetUseOldPackets(bool Value)
		{
			FUseOldPackets = Value;
			FSignature.OldPacket = Value;
		}

		/// <exclude />
		public TElPGPSignatureSubpacket GetExtensions(int Index)
		{
			// Out-of-range indexes, negative ones included, return null instead of throwing; the
			// index runs over all subpackets regardless of type.
			TElPGPSignatureSubpacket result;
			if (Index < 0 || Index >= FSignature.Subpackets.Count)
			{
				result = null;
				return result;
			}
			result = FSignature.Subpackets[Index] as TElPGPSignatureSubpacket;
			return result;
		}

		/// <exclude />
		public String GetRegularExpression(int Index)
		{
			// Index counts only regular-expression subpackets; if none exists at that position the
			// result is an empty string.
			string result;
			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPRegularExpressionSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seRegExp, Index) as TElPGPRegularExpressionSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Expression;
					subpacket = null;
				}
				else
				{
					result = "";
				}
			}
			else
			{
				if (FSignature.Version != 3 && FSignature.Version != 2)
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
				}
				result = "";
			}
			return result;
		}

		/// <exclude />
		public void SetRegularExpression(int Index, String Value)
		{
			// Pads with new hashed regular-expression subpackets until one exists at Index, then
			// sets it. For example, with none present and Index 2, three are added and the third
			// receives Value.
			if (FReadOnly)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			while (GetExtensionCount(TSBPGPSignatureExtension.seRegExp) <= Index)
			{
				AddExtension(TSBPGPSignatureExtension.seRegExp);
			}
			TElPGPRegularExpressionSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seRegExp, Index) as TElPGPRegularExpressionSignatureSubpacket;
			subpacket.Expression = Value;
			subpacket = null;
		}

		/// <summary>
		/// Two signatures match when their algorithm, signer key ID and signature material agree;
		/// trust, subpackets and times are not compared. SignerKeyID gives zeros for editable
		/// signatures, so two editable ones always agree on key ID.
		/// </summary>
		protected internal bool Compare(TElPGPSignature Source)
		{
			bool result = false;
			int count, len;
			byte[] bytes1 = null;
			byte[] bytes2 = null;
			byte[] keyID1 = new byte[8];
			byte[] keyID2 = new byte[8];
			SBUtils.__Global.SetLength(ref bytes1, 0);
			SBUtils.__Global.SetLength(ref bytes2, 0);

			if (FSignature.PublicKeyAlgorithm != Source.FSignature.PublicKeyAlgorithm)
			{
				return result;
			}
			keyID1 = SignerKeyID();
			keyID2 = Source.SignerKeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(keyID1, keyID2))
			{
				return result;
			}
			// The number of material values compared depends on the algorithm: two for the first
			// group, one for the second, and none otherwise, in which case algorithm and key ID
			// alone decide.
			switch (FSignature.PublicKeyAlgorithm)
			{
				case 17:
				case 19:
				case 20:
				case 22:
					{
						count = 2;
						break;
					}
				case 1:
				case 3:
				case 25:
				case 26:
				case 27:
				case 28:
				case 100:
					{
						count = 1;
						break;
					}
				default:
					{
						count = 0;
						break;
					}
			}
			for (int index = 0; index <= count - 1; ++index)
			{
				if (index == 0)
				{
					bytes1 = FSignature.SignatureMaterial.Value0;
					bytes2 = Source.FSignature.SignatureMaterial.Value0;
				}
				else
				{
					bytes1 = FSignature.SignatureMaterial.Value1;
					bytes2 = Source.FSignature.SignatureMaterial.Value1;
				}
				// Null and empty buffers both count as length 0 and therefore match; bytes are
				// compared only when the length is nonzero.
				len = bytes1 != null ? bytes1.Length : 0;
				if (len != (bytes2 != null ? bytes2.Length : 0))
				{
					return result;
				}
				if (len > 0 && !SBBufferUtils.__Global.CompareMem(bytes1, 0, bytes2, 0, len))
				{
					return result;
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Replaces the trust record only when the source's flags are nonzero, so an empty source
		/// trust cannot wipe existing trust.
		/// </summary>
		protected internal void Update(TElPGPSignature Source)
		{
			if (Source.FTrust.FTrust.Flags != 0)
			{
				FTrust.Assign(Source.FTrust);
			}
		}

		/// <summary>
		/// Builds a version 6 certification carrying an X.509 certificate. Every setter runs before
		/// FReadOnly becomes true at the end, because each one throws in read-only state; for the
		/// same reason this must start on an editable signature.
		/// </summary>
		protected internal void AssignFromX509(SBX509.TElX509Certificate Certificate)
		{
			TElPGPX509SignatureSubpacket subpacket;
			TSBPGPSignatureMaterial material = default(TSBPGPSignatureMaterial);
			TElPGPKeyFlagsSignatureSubpacket flags;
			int t;

			FSignature.SignatureClass = 0x10;
			Version = 6;
			CreationTime = Certificate.ValidFrom;
			// Expiration is the span from ValidFrom to ValidTo as computed by
			// GetExpirationTimeInSeconds.
			ExpirationTime = SBPGPUtils.__Global.GetExpirationTimeInSeconds(Certificate.ValidFrom, Certificate.ValidTo);
			// Key flags are copied only when bit 4 of the certificate's included-extension mask is
			// set; otherwise no key-flags subpacket is added.
			if ((4 & Certificate.Extensions.Included) == 4)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seKeyFlags) == 0)
				{
					AddExtension(TSBPGPSignatureExtension.seKeyFlags);
				}
				flags = GetExtensionByType(TSBPGPSignatureExtension.seKeyFlags, 0) as TElPGPKeyFlagsSignatureSubpacket;
				flags.CertifyOtherKeys = Certificate.Extensions.KeyUsage.KeyCertSign;
				flags.EncryptData = Certificate.Extensions.KeyUsage.DataEncipherment;
			}
			// AddExtension returns the position in the full subpacket list, which the indexer then
			// uses to fetch the new X.509 subpacket.
			t = AddExtension(TSBPGPSignatureExtension.seX509Certificate);
			subpacket = this[t] as TElPGPX509SignatureSubpacket;
			// The certificate is cloned into the subpacket's own certificate object rather than
			// stored by reference.
			Certificate.Clone(subpacket.Certificate, true);
			FSignature.HashAlgorithm = 8;
			FSignature.PublicKeyAlgorithm = 100;
			FSignature.LeftBits = 0;

			// Material is a fixed three-byte first value. Compare treats algorithm 100 as having
			// one material value, so only this buffer takes part in comparisons.
			SBUtils.__Global.SetLength(ref material.Value0, 3);
			material.Value0[0] = 0;
			material.Value0[1] = 1;
			material.Value0[2] = 1;
			FSignature.SignatureMaterial = material;
			FReadOnly = true;
		}

		/// <summary>
		/// True only for a read-only signature of class 0x01; an editable signature with that class
		/// reports false.
		/// </summary>
		protected internal bool GetTextSignature()
		{
			bool result = FSignature != null && FReadOnly && FSignature.SignatureClass == 0x01;
			return result;
		}

		/// <summary>
		/// True for classes 0x20, 0x28 and 0x30.
		/// </summary>
		protected internal bool GetRevocation()
		{
			bool result = IsKeyRevocation() || IsSubkeyRevocation() || IsUserRevocation();
			return result;
		}

		/// <summary>
		/// Writes only when a write callback is set and the signature is read-only; otherwise it
		/// returns without error.
		/// </summary>
		protected internal void Save()
		{
			if (FOnWrite != null && FReadOnly)
			{
				FSignature.FOnWrite = FOnWrite;
				FSignature.Save(null, null);
			}
		}

		/// <summary>
		/// Does nothing without a read callback. The subpacket list is emptied first so that loaded
		/// subpackets do not join old ones. The flag is cleared while the entity reads, and the
		/// signature ends up read-only.
		/// </summary>
		protected internal void Load()
		{
			if (FOnRead != null)
			{
				FReadOnly = false;
				FSignature.Subpackets.Clear();
				FSignature.FOnRead = FOnRead;
				FSignature.Load(null, null);
				FReadOnly = true;
			}
		}

		protected internal TSBPGPReadEvent OnRead
		{
			get
			{
				return FOnRead;
			}
			set
			{
				FOnRead = value;
			}
		}

		protected internal TSBPGPWriteEvent OnWrite
		{
			get
			{
				return FOnWrite;
			}
			set
			{
				FOnWrite = value;
			}
		}

		/// <summary>
		/// New signatures start editable with hash algorithm 8 and both verification flags false;
		/// version and class keep the entity's defaults until set.
		/// </summary>
		public TElPGPSignature()
			: base()
		{
			FSignature = new TElPGPSignatureEntity();
			FTrust = new TElPGPTrust();
			FSignature.HashAlgorithm = 8;
			FReadOnly = false;
			FValidated = false;
			FStrictlyValid = false;
		}

		/// <summary>
		/// Copies the given entity and marks the result read-only, because it holds finished
		/// material.
		/// </summary>
		public TElPGPSignature(TElPGPSignatureEntity Entity)
			: this()
		{
			FSignature.Assign(Entity);
			FReadOnly = true;
		}

		/// <summary>
		/// With CopySigMaterial true, the copy keeps the material and is read-only. With false, it
		/// stays editable and both material values are emptied, ready for changes and signing.
		/// </summary>
		public TElPGPSignature(TElPGPSignature Source, bool CopySigMaterial)
			: this ()
		{
			TSBPGPSignatureMaterial material = default(TSBPGPSignatureMaterial);
			FSignature.Assign(Source.FSignature);
			if (CopySigMaterial)
			{
				FReadOnly = true;
			}
			else
			{
				FReadOnly = false;
				SBUtils.__Global.SetLength(ref material.Value0, 0);
				SBUtils.__Global.SetLength(ref material.Value1, 0);
				FSignature.SignatureMaterial = material;
			}
		}

		/// <summary>
		/// Frees the entity and the trust record, leaving both fields null, before the base cleanup
		/// runs.
		/// </summary>
		public override void Destroy()
		{
			object signatureObj = FSignature;
			SBUtils.__Global.FreeAndNil(ref signatureObj);
			FSignature = (TElPGPSignatureEntity)signatureObj;

			object trustObj = FTrust;
			SBUtils.__Global.FreeAndNil(ref trustObj);
			FTrust = (TElPGPTrust)trustObj;

			base.Destroy();
		}

		/// <summary>
		/// A null Source fails the type test and throws the type-cast exception. The entity, trust,
		/// read-only flag and verification flags are copied; the callbacks and the old-packet flag
		/// are not.
		/// </summary>
		public void Assign(TElPGPSignature Source)
		{
			if (!(Source is TElPGPSignature))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FSignature.Assign(Source.FSignature);
			FTrust.Assign(Source.FTrust);
			FReadOnly = Source.FReadOnly;
			FValidated = Source.FValidated;
			FStrictlyValid = Source.FStrictlyValid;
		}

		/// <summary>
		/// Delegates to Dest.Assign, so the same rules apply with the roles swapped.
		/// </summary>
		public void AssignTo(TElPGPSignature Dest)
		{
			if (!(Dest is TElPGPSignature))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			Dest.Assign(this);
		}

		/// <summary>
		/// Follows the Load pattern but reads straight from the stream. The signature is read-only
		/// afterwards, so editing it needs a copy made with CopySigMaterial false.
		/// </summary>
		public void LoadFromStream(Stream Stream)
		{
			FReadOnly = false;
			FSignature.Subpackets.Clear();
			FSignature.LoadFromStream(Stream);
			FReadOnly = true;
		}

		/// <summary>
		/// Writes nothing for an editable signature and raises no error.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			if (FReadOnly)
			{
				FSignature.SaveToStream(Stream);
			}
		}

		/// <summary>
		/// Emits the one-pass header that precedes signed data, built from this signature's class,
		/// hash and key algorithms. Like Save, it needs a write callback and read-only state.
		/// </summary>
		public void SaveOnePass(bool Nested = false)
		{
			if (FOnWrite != null && FReadOnly)
			{
				TElPGPOnePassSignatureEntity onePass = new TElPGPOnePassSignatureEntity();
				try
				{
					// Version 6 signatures produce a version 6 one-pass packet with salt and
					// fingerprint; every other version produces version 3 with the 8-byte key ID.
					if (Version == 6)
					{
						onePass.Version = 6;
					}
					else
					{
						onePass.Version = 3;
					}
					onePass.SignatureClass = FSignature.SignatureClass;
					onePass.HashAlgorithm = FSignature.HashAlgorithm;
					onePass.PublicKeyAlgorithm = FSignature.PublicKeyAlgorithm;
					if (Version == 6)
					{
						onePass.Salt = FSignature.Salt;
						onePass.Fingerprint = SignerFingerprint();
					}
					else
					{
						onePass.KeyID = SignerKeyID();
					}
					// The flag is stored inverted: Nested true writes 0 and false writes 1.
					if (Nested)
					{
						onePass.Nested = 0;
					}
					else
					{
						onePass.Nested = 1;
					}
					onePass.FOnWrite = FOnWrite;
					onePass.Save(null, null);
				}
				finally
				{
					// The temporary entity is freed in finally, so a failure inside Save still
					// releases it.
					object onePassObj = onePass;
					SBUtils.__Global.FreeAndNil(ref onePassObj);
					onePass = (TElPGPOnePassSignatureEntity)onePassObj;
				}
			}
		}

		public void SaveOnePassToStream(Stream Stream, bool Nested = false)
		{
			// Routes FOnWrite to a stream writer for the duration and restores the previous
			// callback in finally, even on failure. Because SaveOnePass checks read-only state, an
			// editable signature writes nothing here.
			TSBPGPWriteEvent oldOnWrite = FOnWrite;
			TElPGPStreamIO streamIO = new TElPGPStreamIO(Stream);
			try
			{
				FOnWrite = new TSBPGPWriteEvent(streamIO.Write);
				SaveOnePass(Nested);
			}
			finally
			{
				FOnWrite = oldOnWrite;
				object streamIOObj = streamIO;
				SBUtils.__Global.FreeAndNil(ref streamIOObj);
				streamIO = (TElPGPStreamIO)streamIOObj;
			}
		}

		public bool IsKeyRevocation()
		{
			bool result = FSignature.SignatureClass == 0x20;
			return result;
		}

		public bool IsSubkeyRevocation()
		{
			bool result = FSignature.SignatureClass == 0x28;
			return result;
		}

		public bool IsUserRevocation()
		{
			bool result = FSignature.SignatureClass == 0x30;
			return result;
		}

		/// <summary>
		/// Classes 0 and 1 count as document signatures; 1 is also the class GetTextSignature looks
		/// for.
		/// </summary>
		public bool IsDocumentSignature()
		{
			bool result;
			byte signatureClass = FSignature.SignatureClass;
			if (signatureClass != 0 && signatureClass != 1)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		public bool IsStandalone()
		{
			bool result = FSignature.SignatureClass == 2;
			return result;
		}

		/// <summary>
		/// Decimal 16 to 19 are the same classes 0x10 to 0x13 that CertificationType maps.
		/// </summary>
		public bool IsUserCertification()
		{
			bool result;
			byte signatureClass = FSignature.SignatureClass;
			if (signatureClass != 16 && signatureClass != 17 && signatureClass != 18 && signatureClass != 19)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		public bool IsSubkeyBinding()
		{
			bool result = FSignature.SignatureClass == 24;
			return result;
		}

		public bool IsDirectKeySignature()
		{
			bool result = FSignature.SignatureClass == 31;
			return result;
		}

		public bool IsTimestampSignature()
		{
			bool result = FSignature.SignatureClass == 64;
			return result;
		}

		public bool IsX509Certificate
		{
			get
			{
				return GetIsX509Certificate();
			}
		}

		/// <summary>
		/// Editable signatures always give eight zero bytes. Read-only ones use the header key ID
		/// for versions 2 and 3. Versions 4 to 6 prefer the issuer key ID subpacket, then the key
		/// ID from the issuer fingerprint subpacket, then zeros; any other version throws.
		/// </summary>
		public byte[] SignerKeyID()
		{
			byte[] result = new byte[8];

			if (!FReadOnly)
			{
				SBBufferUtils.__Global.ZeroBytes(result);
			}
			else if (FSignature.Version == 2 || FSignature.Version == 3)
			{
				result = FSignature.KeyID;
			}
			else if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seIssuerKeyID, 0) as TElPGPIssuerKeyIDSignatureSubpacket;
				if (subpacket != null)
				{
					result = ((TElPGPIssuerKeyIDSignatureSubpacket)subpacket).KeyID;
					subpacket = null;
				}
				else
				{
					subpacket = GetExtensionByType(TSBPGPSignatureExtension.seIssuerFingerprint, 0) as TElPGPIssuerFPRSignatureSubpacket;
					if (subpacket != null)
					{
						result = ((TElPGPIssuerFPRSignatureSubpacket)subpacket).KeyID;
						subpacket = null;
					}
					else
					{
						SBBufferUtils.__Global.ZeroBytes(result);
					}
				}
			}
			else
			{
				throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
			}
			return result;
		}

		/// <summary>
		/// Only versions 4 to 6 are accepted, so versions 2 and 3 throw here although SignerKeyID
		/// handles them. Without an issuer fingerprint subpacket the result is zero bytes, 20 long
		/// for version 4 and 32 for versions 5 and 6. The read-only flag is not checked.
		/// </summary>
		public byte[] SignerFingerprint()
		{
			byte[] result = null;

			if (FSignature.Version == 4 || FSignature.Version == 5 || FSignature.Version == 6)
			{
				TElPGPIssuerFPRSignatureSubpacket subpacket = GetExtensionByType(TSBPGPSignatureExtension.seIssuerFingerprint, 0) as TElPGPIssuerFPRSignatureSubpacket;
				if (subpacket != null)
				{
					result = subpacket.Fingerprint;
					subpacket = null;
				}
				else
				{
					if (FSignature.Version == 4)
					{
						SBUtils.__Global.SetLength(ref result, 20);
					}
					else
					{
						SBUtils.__Global.SetLength(ref result, 32);
					}
					SBBufferUtils.__Global.ZeroBytes(result);
				}
			}
			else
			{
				throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + SBStrUtils.__Global.IntToStr((int)FSignature.Version));
			}

			return result;
		}

		/// <summary>
		/// Unhashed subpackets can still be added to a read-only signature; only hashed ones are
		/// refused. The new subpacket goes to the end of the full list, and its position is
		/// returned.
		/// </summary>
		public int AddExtension(TSBPGPSignatureExtension ExtType, bool Hashed = true, bool Critical = false)
		{
			if (FReadOnly && Hashed)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			int result = -1;
			TElPGPSignatureSubpacket subpacket = null;
			// Each extension number maps to one subpacket class, with 24 giving the X.509
			// subpacket. An unlisted number leaves subpacket null, so nothing is added and -1 is
			// returned.
			switch ((int)ExtType)
			{
				case 1:
					{
						subpacket = new TElPGPCreationTimeSignatureSubpacket();
						break;
					}
				case 2:
					{
						subpacket = new TElPGPExpirationTimeSignatureSubpacket();
						break;
					}
				case 3:
					{
						subpacket = new TElPGPExportableCertificationSignatureSubpacket();
						break;
					}
				case 4:
					{
						subpacket = new TElPGPTrustSignatureSubpacket();
						break;
					}
				case 5:
					{
						subpacket = new TElPGPRegularExpressionSignatureSubpacket();
						break;
					}
				case 6:
					{
						subpacket = new TElPGPRevocableSignatureSubpacket();
						break;
					}
				case 7:
					{
						subpacket = new TElPGPKeyExpirationTimeSignatureSubpacket();
						break;
					}
				case 8:
					{
						subpacket = new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
						break;
					}
				case 9:
					{
						subpacket = new TElPGPRevocationKeySignatureSubpacket();
						break;
					}
				case 10:
					{
						subpacket = new TElPGPIssuerKeyIDSignatureSubpacket();
						break;
					}
				case 11:
					{
						subpacket = new TElPGPNotationDataSignatureSubpacket();
						break;
					}
				case 12:
					{
						subpacket = new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
						break;
					}
				case 13:
					{
						subpacket = new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
						break;
					}
				case 14:
					{
						subpacket = new TElPGPKeyServerPreferencesSignatureSubpacket();
						break;
					}
				case 15:
					{
						subpacket = new TElPGPPreferredKeyServerSignatureSubpacket();
						break;
					}
				case 16:
					{
						subpacket = new TElPGPPrimaryUserIDSignatureSubpacket();
						break;
					}
				case 17:
					{
						subpacket = new TElPGPPolicyURLSignatureSubpacket();
						break;
					}
				case 18:
					{
						subpacket = new TElPGPKeyFlagsSignatureSubpacket();
						break;
					}
				case 19:
					{
						subpacket = new TElPGPSignersUserIDSignatureSubpacket();
						break;
					}
				case 20:
					{
						subpacket = new TElPGPReasonForRevocationSignatureSubpacket();
						break;
					}
				case 21:
					{
						subpacket = new TElPGPFeaturesSignatureSubpacket();
						break;
					}
				case 22:
					{
						subpacket = new TElPGPTargetSignatureSubpacket();
						break;
					}
				case 23:
					{
						subpacket = new TElPGPEmbeddedSignatureSignatureSubpacket();
						break;
					}
				case 25:
					{
						subpacket = new TElPGPIssuerFPRSignatureSubpacket();
						break;
					}
				case 26:
					{
						subpacket = new TElPGPIntendedRecipientFPRSignatureSubpacket();
						break;
					}
				case 27:
					{
						subpacket = new TElPGPPreferredAEADCiphersuitesSignatureSubpacket();
						break;
					}
				case 24:
					{
						subpacket = new TElPGPX509SignatureSubpacket();
						break;
					}
			}
			if (subpacket != null)
			{
				subpacket.Hashed = Hashed;
				subpacket.Critical = Critical;
				result = FSignature.Subpackets.Add(subpacket);
				subpacket = null;
			}
			return result;
		}

		public bool RemoveExtension(TSBPGPSignatureExtension ExtType, int Index = 0)
		{
			// Looks up the Index-th subpacket of this type only to refuse removing a hashed one
			// while read-only. Removal itself goes by the subpacket type byte, and an extension
			// type that maps to 0 returns false.
			TElPGPSignatureSubpacket subpacket = GetExtensionByType(ExtType, Index);
			if (subpacket != null && FReadOnly && subpacket.Hashed)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			byte subpacketType = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
			bool result;
			if (subpacketType > 0)
			{
				result = FSignature.Subpackets.RemoveSubpacket(subpacketType, Index);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool RemoveExtension(int Index)
		{
			// Index runs over the whole list, and a hashed subpacket at that position cannot be
			// removed while read-only.
			TElPGPSignatureSubpacket subpacket = this[Index];
			if (subpacket != null && FReadOnly && subpacket.Hashed)
			{
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			bool result = FSignature.Subpackets.RemoveSubpacketByIndex(Index);
			return result;
		}

		public TElPGPSignatureSubpacket GetExtensionByType(TSBPGPSignatureExtension ExtType, int Index = 0)
		{
			// Converts the extension type to its subpacket type byte, then asks the list for the
			// Index-th subpacket of that byte.
			byte subpacketType = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
			TElPGPSignatureSubpacket result = FSignature.Subpackets.GetSubpacket(subpacketType, Index);
			return result;
		}

		public int GetExtensionCount(TSBPGPSignatureExtension ExtType = TSBPGPSignatureExtension.seUndefined)
		{
			int result;
			// seUndefined counts every subpacket. Any other type is counted by scanning for its
			// type byte and skipping entries that are not subpackets.
			if (ExtType == TSBPGPSignatureExtension.seUndefined)
			{
				result = FSignature.Subpackets.Count;
			}
			else
			{
				byte subpacketType = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
				result = 0;
				int count = FSignature.Subpackets.Count;
				for (int index = 0; index < count; index++)
				{
					TElPGPSignatureSubpacket subpacket = FSignature.Subpackets[index] as TElPGPSignatureSubpacket;
					if (subpacket != null && subpacket.SubpacketType == subpacketType)
					{
						result++;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// No flag check is made, so this also empties a read-only signature, hashed subpackets
		/// included.
		/// </summary>
		public void ClearExtensions()
		{
			FSignature.Subpackets.Clear();
		}

		/// <summary>
		/// Indexer over the whole subpacket list; out-of-range positions return null, as in
		/// GetExtensions.
		/// </summary>
		[IndexerName("Extensions")]
		public TElPGPSignatureSubpacket this[int Index]
		{
			get
			{
				return GetExtensions(Index);
			}
		}

		/// <summary>
		/// This method pair exposes RegularExpression as an indexed accessor; both methods only
		/// delegate.
		/// </summary>
		[SpecialName]
		public String get_RegularExpression(int Index)
		{
			return GetRegularExpression(Index);
		}

		[SpecialName]
		public void set_RegularExpression(int Index, String value)
		{
			SetRegularExpression(Index, value);
		}

		/// <summary>
		/// The setter goes through SetVersion, so only 3 to 6 are accepted.
		/// </summary>
		public byte Version
		{
			get
			{
				return GetVersion();
			}
			set
			{
				SetVersion(value);
			}
		}

		public int HashAlgorithm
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

		/// <summary>
		/// The getter reads the local copy; the setter updates both copies.
		/// </summary>
		public bool UseOldPackets
		{
			get
			{
				return FUseOldPackets;
			}
			set
			{
				SetUseOldPackets(value);
			}
		}

		public SBX509.TElX509Certificate X509Certificate
		{
			get
			{
				return GetX509Certificate();
			}
		}

		/// <summary>
		/// Plain stored flag; nothing in this class checks the signature to set it.
		/// </summary>
		public bool Validated
		{
			get
			{
				return FValidated;
			}
			set
			{
				FValidated = value;
			}
		}

		public bool StrictlyValid
		{
			get
			{
				return FStrictlyValid;
			}
			set
			{
				FStrictlyValid = value;
			}
		}

		/// <summary>
		/// Follows GetCreationTime and SetCreationTime, so reading can throw on a read-only
		/// signature that lacks the subpacket.
		/// </summary>
		public DateTime CreationTime
		{
			get
			{
				return GetCreationTime();
			}
			set
			{
				SetCreationTime(value);
			}
		}

		public int KeyExpirationTime
		{
			get
			{
				return GetKeyExpirationTime();
			}
			set
			{
				SetKeyExpirationTime(value);
			}
		}

		/// <summary>
		/// A value of 0 reads as no expiration; setting any value creates a critical subpacket when
		/// none exists.
		/// </summary>
		public int ExpirationTime
		{
			get
			{
				return GetExpirationTime();
			}
			set
			{
				SetExpirationTime(value);
			}
		}

		public bool Exportable
		{
			get
			{
				return GetExportable();
			}
			set
			{
				SetExportable(value);
			}
		}

		public bool Revocable
		{
			get
			{
				return GetRevocable();
			}
			set
			{
				SetRevocable(value);
			}
		}

		public byte TrustLevel
		{
			get
			{
				return GetTrustLevel();
			}
			set
			{
				SetTrustLevel(value);
			}
		}

		public byte TrustAmount
		{
			get
			{
				return GetTrustAmount();
			}
			set
			{
				SetTrustAmount(value);
			}
		}

		/// <summary>
		/// Returns the owned trust instance itself, so changes made through it stay in this
		/// signature, and Destroy frees it.
		/// </summary>
		public TElPGPTrust Trust
		{
			get
			{
				return FTrust;
			}
		}

		/// <summary>
		/// Setting grows or shrinks the list of regular-expression subpackets to the given count.
		/// </summary>
		public int RegularExpressionCount
		{
			get
			{
				return GetRegularExpressionCount();
			}
			set
			{
				SetRegularExpressionCount(value);
			}
		}

		public bool PrimaryUserID
		{
			get
			{
				return GetPrimaryUserID();
			}
			set
			{
				SetPrimaryUserID(value);
			}
		}

		public String PolicyURL
		{
			get
			{
				return GetPolicyURL();
			}
			set
			{
				SetPolicyURL(value);
			}
		}

		public String SignerUserID
		{
			get
			{
				return GetSignerUserID();
			}
			set
			{
				SetSignerUserID(value);
			}
		}

		public String ReasonForRevocation
		{
			get
			{
				return GetReasonForRevocation();
			}
			set
			{
				SetReasonForRevocation(value);
			}
		}

		/// <summary>
		/// There is no setter; the class changes only through CertificationType or AssignFromX509.
		/// </summary>
		public int SignatureClass
		{
			get
			{
				return GetSignatureClass();
			}
		}

		public int CertificationType
		{
			get
			{
				return GetCertificationType();
			}
			set
			{
				SetCertificationType(value);
			}
		}

		/// <summary>
		/// Read from the entity only; AssignFromX509 sets it to 0.
		/// </summary>
		public ushort LeftBits
		{
			get
			{
				return GetLeftBits();
			}
		}

		/// <exclude />
		public byte[] Salt
		{
			// Get and set go straight to the entity with no read-only check; SaveOnePass copies
			// this value for version 6.
			get
			{
				return GetSalt();
			}
			set
			{
				SetSalt(value);
			}
		}

		/// <exclude />
		public bool Revocation
		{
			// True for the key, subkey and user-ID revocation classes.
			get
			{
				return GetRevocation();
			}
		}

		/// <exclude />
		public bool IsTextSignature
		{
			// Requires read-only state as well as class 0x01.
			get
			{
				return GetTextSignature();
			}
		}
	}
}
