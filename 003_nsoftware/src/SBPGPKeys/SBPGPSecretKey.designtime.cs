/*
 * Holds an OpenPGP secret key with its public half and its secret subkeys, and reads, writes,
 * generates and binds users to it. Load drives a stream processor whose per-packet handler is
 * swapped from method to method as packets arrive, while the FLast* fields track the current
 * signature, user, subkey and trust slot so OnPacketFinish can attach each finished packet to its
 * owner. Save emits the same structure in the order that handler chain accepts. Generation builds
 * the primary key, an optional subkey and a self-signed user ID, calling the OnBeforeSign hook
 * before every signature, and stream and file I/O goes through a temporary keyring.
 */
#pragma warning disable 1591, CS0105

using System;
using System.IO;
using SBUtils;
using SBConstants;
using SBRandom;
using SBPGPConstants;
using SBPGPEntities;
using SBPGPUtils;
using SBStrUtils;
using SBBufferUtils;
using SBASN1Tree;
using SBASN1;
using SBX509;
using SBX509Ext;
using SBX520Attributes;
using SBPGPExceptions;
using System.Runtime.CompilerServices;
using SBCustomCertStorage;
using SBLDAPStorage;
using SBCRLStorage;
using SBPublicKeyStorage;
using SBHTTPStorage;
using SBLDAPCommon;
using SBHTTPCommon;
using SBCRL;
using SBCMSClasses;
using SBPKCS10;
using SBPKCS7;
using SBAttributes;
using SBTSPConstants;
using SBCMSConstants;
using SBPKCS7AttributeValues;
using SBCMSAttributeValues;
using SBAttributeValues;
using SBTypes;
using SBPayloadEncryptor;
using SBCMSCMSPayload;
using SBPayloadSigner;
using SBCertValidation;
using SBCertChainValidator;
using SBCustomCertStorageTypes;
using SBPKCS12;
using SBCertificateRevocationList;
using SBX520CRLExtensions;
using SBX520Unknown;
using SBX509Utils;
using SBDNUtils;
using SBHTTP;
using SBPGPConstantsInternal;
using SBPGPKeys;
using SBPGPKeyring;
using SBGeneralDataStorage;
using SBSRPCommon;
using SBTSPClient;
using SBCAdESConstants;
using SBXAdESUtils;
using SBCAdES;
using SBPAdES;
using SBPAdESCommon;
using SBConstantsInternal;
using SBCertStorage;
using SBMemoryCertStorage;
using SBHTTPHandler;
using SBPGPSecretKeys;
using SBPGPSelectors;
using SBVectorCertStorage;
using SBCADES_T;
using SBCAdES_B;
using SBXAdES_B;
using SBXAdESCommon;
using SBOCSPClient;
using SBXMLEnc;
using SBXMLDSig;
using SBCAdES_C;
using SBCAdES_A;
using SBCAdES_LT;
using SBCMSBuilder;
using SBCMSBuilderTypes;
using SBPublicKeyCrypto;
using SBX509CRLChainBuilder;
using SBPGPStorageReader;
using SBPGPStorageWriter;
using SBCMS;
using SBCertFilePFXStorage;
using SBPGPKey;
using SBX509CRLStorage;
using SBXAdES;
using SBXMLEncUtils;
using SBX509Extensions;
using SBHashFunction;
using SBTimestampingAuthority;
using SBXMLDSigUtils;
using SBRevocationCommon;
using SBPGPCommon;
using SBPGPEntityTypes;
using SBSHA;
using SBPAdES_LT;
using SBCAdES_LTA;
using SBPAdES_C;
using SBPAdES_LTA;
using SBPAdES_BES;
using SBSMIMECommon;
using SBSMIMERecipient;
using SBSMIMESigner;
using SBTSPCommon;
using SBServerCore;
using SBCertificateGenerator;
using SBXMLDeclaration;
using SBXADES_T;
using SBX509CertBuilder;
using SBCertID;
using SBOCSPCommon;
using SBOCSPResponse;

namespace SBPGPKeys
{
	/// <summary>
	/// Secret key that owns a list of secret subkeys and a linked public key; most mutating methods
	/// refuse to run once FReadOnly is set, which happens after a successful load, import or X.509
	/// assignment.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElPGPSecretKey : TElPGPCustomSecretKey
	{
		private const string LicenseErrorMessage = "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.";

		/// <summary>
		/// Parsing cursors: the signature being read, the user or subkey that later signatures
		/// belong to, and the trust slot a following trust packet fills. They are only meaningful
		/// during Load.
		/// </summary>
		internal TElPGPSignature FLastSignature;
		internal TElPGPCustomUser FLastUser;
		internal TElPGPSecretSubkey FLastSubkey;
		internal TElPGPTrust FLastTrust;
		/// <summary>
		/// Stream processor used by Load; its FOnPacket handler is replaced repeatedly while
		/// parsing to move through the key's packet grammar.
		/// </summary>
		protected internal SBPGPEntities.TElPGPStreamProcessor FProcessor;
		protected internal SBPGPEntities.TSBPGPReadEvent FOnRead;
		protected internal SBPGPEntities.TSBPGPWriteEvent FOnWrite;
		/// <summary>
		/// Handler that receives a packet this key does not accept, so an enclosing reader can take
		/// over; when null, parsing stops at that packet.
		/// </summary>
		protected internal SBPGPEntities.TSBPGPPacketEvent FOnLastPacket;
		/// <summary>
		/// Bit mask read by Save: bit value 4 writes trust packets, bit value 1 suppresses
		/// signature packets.
		/// </summary>
		protected internal byte FWriteFlags;
		protected internal bool FWriteOldPrefix;
		protected internal string FArmorBoundary;
		protected internal SBStringList.TElStringList FArmorHeaders;
		/// <summary>
		/// Subkey prepared by BeginGenerate; the subkey overload of Generate takes it over and
		/// clears this field.
		/// </summary>
		protected internal TElPGPSecretSubkey FGeneratedSubkey;
		protected internal TSBPGPBeforeSignEvent FOnBeforeSign;

		/// <summary>
		/// Boxes the reference into an object so FreeAndNil can take it by ref, then writes the
		/// result back, leaving the caller's field or local cleared.
		/// </summary>
		private static void FreeAndClear<T>(ref T Obj) where T : class
		{
			object temp = Obj;
			SBUtils.__Global.FreeAndNil(ref temp);
			Obj = (T)temp;
		}

		/// <summary>
		/// Packet tags skipped while reading: the handlers set Entity to null for them and keep
		/// their current state.
		/// </summary>
		private static bool IsSkippedPacket(byte PacketType)
		{
			return (PacketType >= 60 && PacketType < 64) || PacketType == 14;
		}

		/// <summary>
		/// Only versions 4 to 6 accept user attributes and subkeys while reading, saving and adding
		/// key expiration times.
		/// </summary>
		private static bool IsSubkeyCapableVersion(int Version)
		{
			return Version == 4 || Version == 5 || Version == 6;
		}

		/// <summary>
		/// Propagates implicit properties from the base to every subkey, so AddSubkey and Update
		/// call it after changing the subkey list.
		/// </summary>
		protected internal override void SyncImplicitProps()
		{
			base.SyncImplicitProps();
			for (int i = 0; i < SubkeyCount; i++)
			{
				this[i].SyncImplicitProps();
			}
		}

		/// <summary>
		/// Frees each non-null subkey before emptying the list, because the list entries are owned
		/// by this key.
		/// </summary>
		protected internal virtual void ClearLists()
		{
			for (int i = 0; i < FSubkeys.Count; i++)
			{
				if (FSubkeys[i] != null)
				{
					(FSubkeys[i] as TElPGPSecretSubkey).Free();
				}
			}
			FSubkeys.Clear();
		}

		protected internal bool IsValidSubkey(TElPGPSecretSubkey Subkey)
		{
			return true;
		}

		/// <summary>
		/// Removes the Index-th subkey (counting from zero) whose fingerprint matches FP. With
		/// Index 1 and two matches, the first match only decrements Index and the second is
		/// removed. Returns false if there are fewer matches than Index + 1.
		/// </summary>
		protected internal bool RemoveSubkey(byte[] FP, int Index = 0)
		{
			bool removed = false;
			for (int i = 0; i < FSubkeys.Count; i++)
			{
				if (SBPGPUtils.__Global.CompareKeyFP(this[i].KeyFP(), FP))
				{
					if (Index > 0)
					{
						Index--;
					}
					else
					{
						removed = RemoveSubkey(i);
						break;
					}
				}
			}
			return removed;
		}

		/// <summary>
		/// Frees the subkey and then drops its slot; out-of-range indexes, including -1, return
		/// false without touching the list.
		/// </summary>
		public bool RemoveSubkey(int Index)
		{
			bool valid = Index >= 0 && Index < FSubkeys.Count;
			if (valid)
			{
				this[Index].Free();
				FSubkeys.RemoveAt(Index);
			}
			return valid;
		}

		/// <summary>
		/// IndexOf yields -1 for a subkey not in the list, which the index overload turns into
		/// false.
		/// </summary>
		public bool RemoveSubkey(TElPGPSecretSubkey Subkey)
		{
			int index = FSubkeys.IndexOf(Subkey);
			return RemoveSubkey(index);
		}

		/// <summary>
		/// Runs after each packet's body has been parsed and attaches the finished entity to its
		/// owner, updating the cursors so the next signature or trust packet goes to the right
		/// place.
		/// </summary>
		protected internal void OnPacketFinish(object Sender, SBPGPEntities.TElPGPEntity Packet, ref bool Continue)
		{
			if (Packet == null)
			{
				return;
			}
			// Any non-null packet keeps the processor running; a handler that wants to stop does
			// so through its Stop flag instead.
			Continue = true;
			int index;
			SBPublicKeyCrypto.TElPublicKeyMaterial material;
			switch (Packet.PacketType)
			{
				// The trust slot is consumed, so a second trust packet in a row finds FLastTrust
				// null and ProcessSignaturePacket throws.
				case 12:
					FLastTrust = null;
					break;
				// Signature packets attach to the most recent user if there is one, else to the
				// most recent subkey's public half, else to the primary public key; only user and
				// subkey signatures refresh an expiration time.
				case 2:
					FLastSignature.FReadOnly = true;
					if (FLastUser != null)
					{
						index = FLastUser.AddSignature(FLastSignature);
						// Points the trust cursor at the trust slot of the signature just stored,
						// so a trust packet that follows fills that slot.
						FLastTrust = FLastUser[index].FTrust;
						RefreshKeyExpirationTime(FLastSignature);
					}
					else if (FLastSubkey != null)
					{
						index = FLastSubkey.FPublicKey.AddSignature(FLastSignature);
						FLastTrust = FLastSubkey.FPublicKey[index].FTrust;
						FLastSubkey.RefreshKeyExpirationTime(FLastSignature);
					}
					else
					{
						index = FPublicKey.AddSignature(FLastSignature);
						FLastTrust = FPublicKey[index].FTrust;
					}
					FreeAndClear(ref FLastSignature);
					break;
				// User ID and user attribute packets: the parsed object is freed after being added
				// and FLastUser is re-pointed at the entry held by the public key, so later
				// signatures attach to the stored entry.
				case 13:
				case 17:
					FLastUser.FReadOnly = true;
					if (FLastUser is TElPGPUserID)
					{
						index = PublicKey.AddUserID(FLastUser as TElPGPUserID);
						FreeAndClear(ref FLastUser);
						// From here on FLastUser refers to the public key's entry, not the freed
						// parse object.
						FLastUser = PublicKey.get_UserIDs(index);
					}
					else
					{
						(FLastUser as TElPGPUserAttr).SynchronizeImages();
						index = PublicKey.AddUserAttr(FLastUser as TElPGPUserAttr);
						FreeAndClear(ref FLastUser);
						FLastUser = PublicKey.get_UserAttrs(index);
					}
					FLastTrust = FLastUser.FTrust;
					FLastSignature = null;
					break;
				// Secret subkey packet: its key material is exported and imported back into the
				// same subkey, then the public half is filled from the secret half before the
				// subkey is added.
				case 7:
					material = FLastSubkey.ExportKeyMaterial(true);
					try
					{
						FLastSubkey.ImportKeyMaterial(material);
					}
					finally
					{
						FreeAndClear(ref material);
					}
					FLastSubkey.FReadOnly = true;
					FLastSubkey.FPublicKey.FReadOnly = true;
					FLastSubkey.FPublicKey.FKey.AssignFromSecret(FLastSubkey.FKey);
					index = AddSubkey(FLastSubkey);
					FreeAndClear(ref FLastSubkey);
					// After the parse object is freed, the cursor is moved to the stored subkey so
					// its signatures attach there; FLastUser is cleared so signatures no longer go
					// to a user.
					FLastSubkey = this[index];
					FLastTrust = FLastSubkey.FPublicKey.FTrust;
					FLastSignature = null;
					FLastUser = null;
					break;
				// Primary secret key packet: the same export/import round trip is done on this
				// key, after which both halves are marked read-only and all cursors except trust
				// are reset.
				case 5:
					material = ExportKeyMaterial(true);
					try
					{
						ImportKeyMaterial(material);
					}
					finally
					{
						FreeAndClear(ref material);
					}
					FReadOnly = true;
					FPublicKey.FReadOnly = true;
					FPublicKey.FKey.AssignFromSecret(FKey);
					FLastTrust = FPublicKey.FTrust;
					FLastSignature = null;
					FLastSubkey = null;
					FLastUser = null;
					break;
			}
		}

		/// <summary>
		/// First handler of the chain: only the primary secret key packet may start the sequence;
		/// anything else that is not skipped raises a sequence error. On success it parses into
		/// FKey and hands control to the signature handler.
		/// </summary>
		protected internal void OnKeyPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (IsSkippedPacket(PacketType))
			{
				Entity = null;
				return;
			}
			if (PacketType != 5)
			{
				throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
			}
			Entity = FKey;
			SBPGPEntities.TElPGPStreamProcessor processor = Sender as SBPGPEntities.TElPGPStreamProcessor;
			// From now on direct-key signatures are expected, and OnPacketFinish attaches each
			// parsed entity.
			processor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnKeySignaturePacket);
			processor.FOnPacketProcessed = new SBPGPEntities.TSBPGPPacketProcessedEvent(OnPacketFinish);
		}

		/// <summary>
		/// Shared by the three signature handlers: signatures and trust packets stay with the
		/// current handler, and any other tag switches the processor to NextHandler and
		/// re-dispatches the same packet to it so nothing is lost.
		/// </summary>
		private void ProcessSignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop, SBPGPEntities.TSBPGPPacketEvent NextHandler)
		{
			if (IsSkippedPacket(PacketType))
			{
				Entity = null;
				return;
			}
			// A trust packet is only valid right after a key, user or signature has set
			// FLastTrust.
			if (PacketType == 12)
			{
				if (FLastTrust == null)
				{
					throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
				}
				Entity = FLastTrust.FTrust;
				Stop = false;
				return;
			}
			// A fresh signature object is parsed into; OnPacketFinish later attaches and frees it.
			if (PacketType == 2)
			{
				FLastSignature = new TElPGPSignature();
				Entity = FLastSignature.FSignature;
			}
			else
			{
				(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = NextHandler;
				// Example: after user ID signatures, a secret subkey packet arrives here, the
				// handler becomes OnUserPacket, and that method immediately forwards it to
				// OnSubkeyPacket.
				NextHandler(Sender, PacketType, ref Entity, ref Stop);
			}
		}

		/// <summary>
		/// Signatures right after the primary key; the first non-signature packet moves on to user
		/// handling.
		/// </summary>
		protected internal void OnKeySignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			ProcessSignaturePacket(Sender, PacketType, ref Entity, ref Stop, new SBPGPEntities.TSBPGPPacketEvent(OnUserPacket));
		}

		/// <summary>
		/// Accepts user IDs, user attributes (versions 4 to 6 only) and the first secret subkey
		/// (versions 4 to 6 only). Any other tag is passed to FOnLastPacket, or ends parsing with
		/// no entity when that handler is unset.
		/// </summary>
		protected internal void OnUserPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (IsSkippedPacket(PacketType))
			{
				Entity = null;
				return;
			}
			SBPGPEntities.TElPGPStreamProcessor processor = Sender as SBPGPEntities.TElPGPStreamProcessor;
			// Key version decides whether user attributes and subkeys are acceptable here, so a
			// version 3 key ends its section at the first such packet.
			bool subkeyCapable = IsSubkeyCapableVersion(FKey.Version);
			if (PacketType == 13)
			{
				TElPGPUserID userID = new TElPGPUserID();
				FLastUser = userID;
				Entity = userID.FPacket;
				processor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnUserSignaturePacket);
			}
			else if (subkeyCapable && PacketType == 17)
			{
				TElPGPUserAttr userAttr = new TElPGPUserAttr();
				FLastUser = userAttr;
				Entity = userAttr.FPacket;
				processor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnUserSignaturePacket);
			}
			else if (subkeyCapable && PacketType == 7)
			{
				processor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnSubkeyPacket);
				// The subkey handler is installed first and then called directly, so it handles
				// this packet as well as later ones.
				OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
			}
			else if (FOnLastPacket != null)
			{
				// Ownership of the stream passes to the outer handler for this and all following
				// packets.
				processor.FOnPacket = FOnLastPacket;
				FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
			}
			else
			{
				// Without an outer handler, an unexpected packet ends processing and is not
				// parsed.
				Entity = null;
				Stop = true;
			}
		}

		protected internal void OnUserSignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			ProcessSignaturePacket(Sender, PacketType, ref Entity, ref Stop, new SBPGPEntities.TSBPGPPacketEvent(OnUserPacket));
		}

		/// <summary>
		/// Accepts only further secret subkeys once subkeys have started; user packets after a
		/// subkey are therefore not taken by this key.
		/// </summary>
		protected internal void OnSubkeyPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (IsSkippedPacket(PacketType))
			{
				Entity = null;
				return;
			}
			SBPGPEntities.TElPGPStreamProcessor processor = Sender as SBPGPEntities.TElPGPStreamProcessor;
			if (PacketType == 7)
			{
				FLastSubkey = new TElPGPSecretSubkey();
				Entity = FLastSubkey.FKey;
				processor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnSubkeySignaturePacket);
			}
			else if (FOnLastPacket != null)
			{
				processor.FOnPacket = FOnLastPacket;
				FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
			}
			else
			{
				Entity = null;
				Stop = true;
			}
		}

		/// <summary>
		/// Signatures of the current subkey; a non-signature packet goes back to OnSubkeyPacket,
		/// which accepts another subkey or ends the section.
		/// </summary>
		protected internal void OnSubkeySignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			ProcessSignaturePacket(Sender, PacketType, ref Entity, ref Stop, new SBPGPEntities.TSBPGPPacketEvent(OnSubkeyPacket));
		}

		/// <summary>
		/// Gives OnBeforeSign subscribers the signature and the thing being signed before the
		/// signing call, so they can add or change subpackets.
		/// </summary>
		protected internal void DoBeforeSign(TElPGPSignature Signature, object Subject)
		{
			if (FOnBeforeSign != null)
			{
				FOnBeforeSign(this, Signature, Subject);
			}
		}

		/// <summary>
		/// Creates a direct-key signature over the primary public key, optionally carrying default
		/// algorithm preference subpackets, and adds it to the public key; the local signature
		/// object is freed in every case.
		/// </summary>
		protected internal void AddDirectKeySignature(bool WithDefPref)
		{
			TElPGPSignature signature = new TElPGPSignature();
			try
			{
				if (WithDefPref)
				{
					// Each array is written in order, so its element order is the preference order
					// recorded in the signature.
					byte[] symmetricAlgorithms = { 1, 2, 3, 4, 7, 8, 9, 10 };
					byte[] hashAlgorithms = { 1, 2, 3, 8, 9, 10, 11, 12, 13, 14 };
					byte[] compressionAlgorithms = { 1, 3 };

					int index = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredSymAlg, true, false);
					SBPGPEntities.TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket symmetricPrefs = signature[index] as SBPGPEntities.TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
					symmetricPrefs.PreferredCount = symmetricAlgorithms.Length;
					for (int i = 0; i < symmetricAlgorithms.Length; i++)
					{
						symmetricPrefs[i] = symmetricAlgorithms[i];
					}

					index = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredHashAlg, true, false);
					SBPGPEntities.TElPGPPreferredHashAlgorithmsSignatureSubpacket hashPrefs = signature[index] as SBPGPEntities.TElPGPPreferredHashAlgorithmsSignatureSubpacket;
					hashPrefs.PreferredCount = hashAlgorithms.Length;
					for (int i = 0; i < hashAlgorithms.Length; i++)
					{
						hashPrefs[i] = hashAlgorithms[i];
					}

					index = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredComprAlg, true, false);
					SBPGPEntities.TElPGPPreferredCompressionAlgorithmsSignatureSubpacket compressionPrefs = signature[index] as SBPGPEntities.TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
					compressionPrefs.PreferredCount = compressionAlgorithms.Length;
					for (int i = 0; i < compressionAlgorithms.Length; i++)
					{
						compressionPrefs[i] = compressionAlgorithms[i];
					}

					index = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredAEADCiphersuites, true, false);
					SBPGPEntities.TElPGPPreferredAEADCiphersuitesSignatureSubpacket aeadPrefs = signature[index] as SBPGPEntities.TElPGPPreferredAEADCiphersuitesSignatureSubpacket;
					// Each call adds one ciphersuite pair; the calls run in the order they should
					// be preferred.
					aeadPrefs.AddCiphersuite(7, 2);
					aeadPrefs.AddCiphersuite(7, 3);
					aeadPrefs.AddCiphersuite(9, 2);
					aeadPrefs.AddCiphersuite(9, 3);
					aeadPrefs.AddCiphersuite(8, 2);
					aeadPrefs.AddCiphersuite(8, 3);
				}
				// The hook runs before DirectSign so its changes are covered by the signature.
				DoBeforeSign(signature, PublicKey);
				DirectSign(PublicKey, signature);
				PublicKey.AddSignature(signature);
			}
			finally
			{
				FreeAndClear(ref signature);
			}
		}

		/// <summary>
		/// Merges another secret key into this one: subkeys go through AddSubkey, which updates a
		/// matching subkey in place instead of adding a duplicate. A source of another class raises
		/// an invalid cast error.
		/// </summary>
		protected internal override void Update(TElPGPCustomSecretKey Source)
		{
			TElPGPSecretKey source = Source as TElPGPSecretKey;
			if (source == null)
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			base.Update(Source);
			// Reads the source's raw list and passes each entry to AddSubkey.
			for (int i = 0; i < source.SubkeyCount; i++)
			{
				AddSubkey(source.FSubkeys[i] as TElPGPSecretSubkey);
			}
			PublicKey.Update((TElPGPCustomPublicKey)source.PublicKey);
			SyncImplicitProps();
		}

		/// <summary>
		/// Reparses the key from FOnRead under the lock, after discarding all subkeys and public
		/// key lists; with no read handler the key is left empty and writable.
		/// </summary>
		protected internal virtual void Load()
		{
			AcquireLock();
			try
			{
				ClearLists();
				PublicKey.ClearLists();
				// Flags are cleared first so that OnPacketFinish can fill the key; it sets them
				// back when the primary key packet completes.
				FReadOnly = false;
				PublicKey.FReadOnly = false;
				// The handler is reset to OnKeyPacket because an earlier parse leaves the
				// processor on some later handler.
				if (FOnRead != null)
				{
					try
					{
						FProcessor.FOnRead = FOnRead;
						FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnKeyPacket);
						FProcessor.Process(null, null);
					}
					finally
					{
						// Cursors are reset even when parsing throws, so a later Load starts with
						// no leftover user, subkey or signature.
						FLastSignature = null;
						FLastUser = null;
						FLastSubkey = null;
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Every entity is written through the current FOnWrite callback.
		/// </summary>
		private void SaveEntity(SBPGPEntities.TElPGPEntity Entity)
		{
			Entity.FOnWrite = FOnWrite;
			Entity.Save(null, null);
		}

		private void SaveTrust(TElPGPTrust Trust, bool WriteTrust)
		{
			if (WriteTrust)
			{
				SaveEntity(Trust.FTrust);
			}
		}

		private void SaveSignature(TElPGPSignature Signature, bool WriteTrust)
		{
			if (Signature != null)
			{
				SaveEntity(Signature.FSignature);
				SaveTrust(Signature.FTrust, WriteTrust);
			}
		}

		/// <summary>
		/// Writes the key as a packet sequence through FOnWrite: secret key, its trust, direct
		/// signatures, then each user ID and user attribute with trust and signatures, then
		/// (versions 4 to 6) each subkey with trust and signatures. Requires a read-only key with
		/// encrypted key bytes.
		/// </summary>
		protected internal virtual void Save()
		{
			if (!FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
			}
			byte[] encryptedKey = FKey.EncryptedKey;
			// A key without encrypted key bytes cannot be written, for example one whose private
			// material was imported but is not exportable.
			if (encryptedKey == null || encryptedKey.Length == 0)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Private key material is not exportable");
			}
			AcquireLock();
			try
			{
				// Both the primary key and each subkey are written with the OldPacket flag set.
				FKey.OldPacket = true;
				if (FOnWrite != null)
				{
					SaveEntity(FKey);
					// Example: WriteFlags 5 sets both bits, so trust packets are written and all
					// signature packets are left out; WriteFlags 0 writes signatures but no trust.
					bool writeTrust = (FWriteFlags & 4) != 0;
					bool writeSignatures = (FWriteFlags & 1) == 0;

					// The key's own trust packet comes right after the key packet, matching where
					// the reader accepts it.
					SaveTrust(FPublicKey.FTrust, writeTrust);
					if (writeSignatures)
					{
						for (int i = 0; i < PublicKey.SignatureCount; i++)
						{
							SaveSignature(PublicKey[i], writeTrust);
						}
					}

					for (int i = 0; i < PublicKey.UserIDCount; i++)
					{
						TElPGPUserID userID = PublicKey.get_UserIDs(i);
						if (userID != null)
						{
							SaveEntity(userID.FPacket);
							SaveTrust(userID.FTrust, writeTrust);
							if (writeSignatures)
							{
								for (int j = 0; j < userID.SignatureCount; j++)
								{
									SaveSignature(userID[j], writeTrust);
								}
							}
						}
					}

					for (int i = 0; i < PublicKey.UserAttrCount; i++)
					{
						TElPGPUserAttr userAttr = PublicKey.get_UserAttrs(i);
						if (userAttr != null)
						{
							SaveEntity(userAttr.FPacket);
							SaveTrust(userAttr.FTrust, writeTrust);
							if (writeSignatures)
							{
								for (int j = 0; j < userAttr.SignatureCount; j++)
								{
									SaveSignature(userAttr[j], writeTrust);
								}
							}
						}
					}

					// Subkeys are only written for versions 4 to 6, mirroring the reader, which
					// never accepts them for earlier versions.
					if (IsSubkeyCapableVersion(FKey.Version))
					{
						for (int i = 0; i < SubkeyCount; i++)
						{
							TElPGPSecretSubkey subkey = this[i];
							if (subkey != null)
							{
								subkey.FKey.OldPacket = true;
								SaveEntity(subkey.FKey);
								SaveTrust(subkey.FPublicKey.FTrust, writeTrust);
								if (writeSignatures)
								{
									for (int j = 0; j < subkey.PublicKey.SignatureCount; j++)
									{
										SaveSignature(subkey.PublicKey[j], writeTrust);
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		protected internal SBPGPEntities.TSBPGPReadEvent OnRead
		{
			get { return FOnRead; }
			set { FOnRead = value; }
		}

		protected internal SBPGPEntities.TSBPGPWriteEvent OnWrite
		{
			get { return FOnWrite; }
			set { FOnWrite = value; }
		}

		protected internal int GetSubkeyCount()
		{
			return FSubkeys.Count;
		}

		protected internal TElPGPPublicKey GetPublicKey()
		{
			return FPublicKey as TElPGPPublicKey;
		}

		/// <summary>
		/// Out-of-range indexes return null rather than throwing; the Subkeys indexer relies on
		/// this.
		/// </summary>
		public TElPGPSecretSubkey GetSubkeys(int Index)
		{
			if (Index >= 0 && Index < FSubkeys.Count)
			{
				return FSubkeys[Index] as TElPGPSecretSubkey;
			}
			return null;
		}

		/// <summary>
		/// The processor starts on OnKeyPacket, and the new public key gets a back reference to
		/// this secret key.
		/// </summary>
		public TElPGPSecretKey()
		{
			FSubkeys = new SBLists.TSBDisposableObjectList();
			FGeneratedSubkey = null;
			FProcessor = new SBPGPEntities.TElPGPStreamProcessor();
			FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnKeyPacket);
			FPublicKey = new TElPGPPublicKey();
			FPublicKey.FSecretKey = this;
			FOnLastPacket = null;
			FWriteFlags = 0;
			FWriteOldPrefix = false;
			FArmorBoundary = "";
			FArmorHeaders = new SBStringList.TElStringList();
		}

		/// <summary>
		/// Frees subkeys before the list that holds them, then the processor, the armor headers and
		/// any pending generated subkey, before the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			ClearLists();
			FreeAndClear(ref FProcessor);
			FreeAndClear(ref FSubkeys);
			FreeAndClear(ref FArmorHeaders);
			if (FGeneratedSubkey != null)
			{
				FreeAndClear(ref FGeneratedSubkey);
			}
			base.Destroy();
		}

		/// <summary>
		/// Copies another secret key: the base state first, then the processor, a full replacement
		/// of the subkey list through AddSubkey, write flags and armor settings. The type check
		/// runs after base.Assign, so a wrong type throws after the base part is copied.
		/// </summary>
		public override void Assign(TElPGPCustomSecretKey Source)
		{
			base.Assign(Source);
			TElPGPSecretKey source = Source as TElPGPSecretKey;
			if (source == null)
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FProcessor.Assign(source.FProcessor);
			// Removing from index 0 until empty frees each existing subkey.
			while (FSubkeys.Count > 0)
			{
				RemoveSubkey(0);
			}
			for (int i = 0; i < source.SubkeyCount; i++)
			{
				AddSubkey(source[i]);
			}
			FWriteFlags = source.FWriteFlags;
			FArmorBoundary = source.FArmorBoundary;
			FArmorHeaders.Assign(source.FArmorHeaders);
		}

		public override void AssignTo(TElPGPCustomSecretKey Dest)
		{
			TElPGPSecretKey dest = Dest as TElPGPSecretKey;
			if (dest == null)
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			dest.Assign((TElPGPCustomSecretKey)this);
		}

		/// <summary>
		/// Builds the secret key from an X.509 certificate that has a private key; both halves must
		/// still be writable. The public half comes from the certificate, and the secret part is
		/// either decoded from the exported key buffer or imported from the key material object
		/// when the key cannot be extracted.
		/// </summary>
		public void AssignFromX509(SBX509.TElX509Certificate Certificate)
		{
			byte[] keyBuffer = null;
			byte[] mpi = null;
			byte[] secretData = null;
			byte[] modulus = null;
			byte[] primeP = null;
			byte[] publicExponent = null;
			byte[] primeQ = null;
			byte[] coefficient = null;
			byte[] dsaG = null;
			byte[] dsaX = null;
			byte[] dsaY = null;
			byte[] privateExponent = null;
			byte[] exponent1 = null;
			byte[] exponent2 = null;
			if (FReadOnly || PublicKey.FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
			}
			if (!Certificate.PrivateKeyExists)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Private key is not available");
			}
			AcquireLock();
			try
			{
				SBUtils.__Global.SetLength(ref mpi, 0);
				// The secret packet's header fields and its first six key values are copied from
				// the public packet that this call just filled.
				PublicKey.AssignFromX509(Certificate);
				FKey.Version = PublicKey.FKey.Version;
				FKey.Timestamp = PublicKey.FKey.Timestamp;
				FKey.Expires = PublicKey.FKey.Expires;
				FKey.PublicKeyAlgorithm = PublicKey.FKey.PublicKeyAlgorithm;
				FKey.S2KUsage = 0;
				FKey.SymmetricAlgorithm = 0;
				for (int i = 0; i <= 5; i++)
				{
					FKey[i] = SBStrUtils.__Global.Copy(PublicKey.FKey[i]);
				}
				if (Certificate.PrivateKeyExtractable)
				{
					int keySize = 0;
					// First call only reports the size; the buffer is then sized and the key
					// exported again, then trimmed to the size actually written.
					Certificate.SaveKeyToBuffer(ref keyBuffer, ref keySize);
					SBUtils.__Global.SetLength(ref keyBuffer, keySize);
					Certificate.SaveKeyToBuffer(ref keyBuffer, ref keySize);
					SBUtils.__Global.SetLength(ref keyBuffer, keySize);
					int modulusSize, publicExponentSize, privateExponentSize, pSize, qSize;
					int exponent1Size, exponent2Size, coefficientSize, gSize, ySize, xSize;
					switch (Certificate.PublicKeyAlgorithm)
					{
						case 0:
						case 1:
						case 2:
						case 3:
							SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey = new SBPublicKeyCrypto.TElRSAKeyMaterial();
							try
							{
								modulusSize = 0;
								publicExponentSize = 0;
								privateExponentSize = 0;
								pSize = 0;
								qSize = 0;
								coefficientSize = 0;
								exponent1Size = 0;
								exponent2Size = 0;
								// First decode pass with zero sizes collects the length of each
								// component; all of them must be positive before buffers are sized
								// for the second pass.
								rsaKey.DecodePrivateKey(keyBuffer, 0, keySize,
									ref modulus, 0, ref modulusSize,
									ref publicExponent, 0, ref publicExponentSize,
									ref privateExponent, 0, ref privateExponentSize,
									ref primeP, 0, ref pSize,
									ref primeQ, 0, ref qSize,
									ref exponent1, 0, ref exponent1Size,
									ref exponent2, 0, ref exponent2Size,
									ref coefficient, 0, ref coefficientSize);
								if (modulusSize <= 0 || publicExponentSize <= 0 || privateExponentSize <= 0 || pSize <= 0 ||
									qSize <= 0 || exponent1Size <= 0 || exponent2Size <= 0 || coefficientSize <= 0)
								{
									throw new SBX509Ext.EElCertificateError("Invalid X.509 certificate");
								}
								SBUtils.__Global.SetLength(ref modulus, modulusSize);
								SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
								SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
								SBUtils.__Global.SetLength(ref primeP, pSize);
								SBUtils.__Global.SetLength(ref primeQ, qSize);
								SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
								SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
								SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
								if (!rsaKey.DecodePrivateKey(keyBuffer, 0, keySize,
									ref modulus, 0, ref modulusSize,
									ref publicExponent, 0, ref publicExponentSize,
									ref privateExponent, 0, ref privateExponentSize,
									ref primeP, 0, ref pSize,
									ref primeQ, 0, ref qSize,
									ref exponent1, 0, ref exponent1Size,
									ref exponent2, 0, ref exponent2Size,
									ref coefficient, 0, ref coefficientSize))
								{
									throw new SBX509Ext.EElCertificateError("Invalid X.509 certificate");
								}
								// Only these four components are trimmed and used below; the rest
								// were needed only to decode.
								SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
								SBUtils.__Global.SetLength(ref primeP, pSize);
								SBUtils.__Global.SetLength(ref primeQ, qSize);
								SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
							}
							finally
							{
								FreeAndClear(ref rsaKey);
							}
							// Each component is written as an MPI and appended. Example: MPIs of
							// 258, 130, 130 and 130 bytes give offsets 0, 258, 388 and 518 and a
							// 648-byte secret block.
							int offset = 0;
							foreach (byte[] part in new byte[][] { privateExponent, primeP, primeQ, coefficient })
							{
								mpi = SBPGPUtils.__Global.WriteMPInt(part);
								int partSize = mpi != null ? mpi.Length : 0;
								SBUtils.__Global.SetLength(ref secretData, offset + partSize);
								SBBufferUtils.__Global.SBMove(mpi, 0, secretData, offset, partSize);
								offset += partSize;
							}
							SetSecretData(secretData);
							break;
						case 4:
						case 5:
							SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey = new SBPublicKeyCrypto.TElDSAKeyMaterial();
							try
							{
								pSize = 0;
								qSize = 0;
								gSize = 0;
								ySize = 0;
								xSize = 0;
								// Same two-pass decode as for RSA; only the private value x goes
								// into the secret data.
								dsaKey.DecodePrivateKey(keyBuffer, 0, keySize,
									ref primeP, 0, ref pSize,
									ref primeQ, 0, ref qSize,
									ref dsaG, 0, ref gSize,
									ref dsaY, 0, ref ySize,
									ref dsaX, 0, ref xSize);
								if (pSize <= 0 || qSize <= 0 || gSize <= 0 || ySize <= 0 || xSize <= 0)
								{
									throw new SBX509Ext.EElCertificateError("Invalid X.509 certificate");
								}
								SBUtils.__Global.SetLength(ref primeP, pSize);
								SBUtils.__Global.SetLength(ref primeQ, qSize);
								SBUtils.__Global.SetLength(ref dsaG, gSize);
								SBUtils.__Global.SetLength(ref dsaY, ySize);
								SBUtils.__Global.SetLength(ref dsaX, xSize);
								if (!dsaKey.DecodePrivateKey(keyBuffer, 0, keySize,
									ref primeP, 0, ref pSize,
									ref primeQ, 0, ref qSize,
									ref dsaG, 0, ref gSize,
									ref dsaY, 0, ref ySize,
									ref dsaX, 0, ref xSize))
								{
									throw new SBX509Ext.EElCertificateError("Invalid X.509 certificate");
								}
								SBUtils.__Global.SetLength(ref dsaX, xSize);
								secretData = SBPGPUtils.__Global.WriteMPInt(dsaX);
								SetSecretData(secretData);
							}
							finally
							{
								FreeAndClear(ref dsaKey);
							}
							break;
						case 6:
							throw new SBPGPExceptions.EElPGPNotImplementedException("Internal exception {0}");
						default:
							throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
					}
				}
				else
				{
					// A non-extractable key is imported as key material with the version,
					// timestamp and expiry already copied from the public key.
					ImportKeyMaterial(Certificate.KeyMaterial, FKey.Timestamp, FKey.Version, FKey.Expires);
				}
				// Marked read-only only on success; a throw leaves the key writable.
				FReadOnly = true;
			}
			finally
			{
				ReleaseLock();
				// All temporary buffers holding key components are released whether or not the
				// import succeeded.
				SBUtils.__Global.ReleaseArrays(ref keyBuffer, ref mpi, ref secretData);
				SBUtils.__Global.ReleaseArrays(ref modulus, ref primeP, ref publicExponent, ref primeQ, ref coefficient, ref dsaG);
				SBUtils.__Global.ReleaseArrays(ref dsaX, ref dsaY, ref privateExponent, ref exponent1, ref exponent2);
			}
		}

		/// <summary>
		/// Loads through a temporary keyring and copies its first secret key into this one; data
		/// with no secret key raises an invalid key error and leaves this key unchanged.
		/// </summary>
		public virtual void LoadFromStream(System.IO.Stream Stream)
		{
			TElPGPKeyring keyring = new TElPGPKeyring();
			try
			{
				keyring.Load((System.IO.Stream)null, Stream, true);
				if (keyring.SecretCount > 0)
				{
					Assign((TElPGPCustomSecretKey)keyring.get_SecretKeys(0));
				}
				else
				{
					throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid PGP key data");
				}
			}
			finally
			{
				FreeAndClear(ref keyring);
			}
		}

		/// <summary>
		/// Opens the file read-only with read sharing and closes it after loading, even on failure.
		/// </summary>
		public void LoadFromFile(string Filename)
		{
			System.IO.FileStream stream = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				LoadFromStream(stream);
			}
			finally
			{
				FreeAndClear(ref stream);
			}
		}

		/// <summary>
		/// Writes the key through a temporary keyring, optionally armored. The key needs encrypted
		/// key bytes; for an armored key below version 4 with WriteOldPrefix set, a plain text
		/// summary line is written first.
		/// </summary>
		public virtual void SaveToStream(System.IO.Stream Stream, bool Armor = false)
		{
			byte[] encryptedKey = FKey.EncryptedKey;
			if (encryptedKey == null || encryptedKey.Length == 0)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Private key material is not exportable");
			}
			// Example header: "sec  1024/" then the key ID, the creation date as yyyy/MM/dd, the
			// first user ID's name (or "Unknown"), and a blank line.
			if (WriteOldPrefix && FKey.Version < 4 && Armor)
			{
				string header = "Type Bits/KeyID    Date       User ID\r\n";
				header += "sec  ";
				string userName;
				if (PublicKey != null && PublicKey.UserIDCount > 0)
				{
					userName = PublicKey.get_UserIDs(0).Name;
				}
				else
				{
					userName = "Unknown";
				}
				string date = Timestamp.Date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
				header = string.Concat(new string[] { header, BitsInKey.ToString(), "/", SBPGPUtils.__Global.KeyID2Str(KeyID(), true) });
				header = string.Concat(new string[] { header, " ", date, " ", userName, "\r\n\r\n" });
				byte[] headerBytes = SBUtils.__Global.BytesOfString(header);
				Stream.Write(headerBytes, 0, headerBytes != null ? headerBytes.Length : 0);
				SBUtils.__Global.ReleaseString(ref header);
				SBUtils.__Global.ReleaseString(ref userName);
				SBUtils.__Global.ReleaseString(ref date);
				SBUtils.__Global.ReleaseArray(ref headerBytes);
			}
			byte savedFlags;
			TElPGPKeyring keyring = new TElPGPKeyring();
			try
			{
				// For the duration of the keyring save FWriteFlags is 1, which this class's Save
				// reads as omitting signatures and trust; the keyring's own trust writing is also
				// turned off.
				savedFlags = FWriteFlags;
				FWriteFlags = (byte)1;
				keyring.WriteTrust = false;
				keyring.AddSecretKey(this);
				keyring.ArmorBoundary = FArmorBoundary;
				keyring.ArmorHeaders.Assign(FArmorHeaders);
				keyring.Save((System.IO.Stream)null, Stream, Armor);
			}
			finally
			{
				FreeAndClear(ref keyring);
			}
			// The caller's write flags are put back once the keyring is freed.
			FWriteFlags = savedFlags;
		}

		/// <summary>
		/// Requires a read-only key; FileMode.Create replaces any existing file.
		/// </summary>
		public void SaveToFile(string Filename, bool Armor = false)
		{
			if (!FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
			}
			System.IO.FileStream stream = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
			try
			{
				SaveToStream(stream, Armor);
			}
			finally
			{
				FreeAndClear(ref stream);
			}
		}

		/// <summary>
		/// Adds a user ID or user attribute to the public key, certifies the stored entry with a
		/// new signature and attaches it. A user of any other class adds nothing.
		/// </summary>
		public void BindUser(TElPGPCustomUser User)
		{
			TElPGPSignature signature = new TElPGPSignature();
			try
			{
				int index;
				if (User is TElPGPUserID)
				{
					index = PublicKey.AddUserID(User as TElPGPUserID);
					DoBeforeSign(signature, User);
					// The entry stored at index is signed, not the caller's object, and is marked
					// read-only before the signature is attached.
					Sign(PublicKey, (TElPGPCustomUser)PublicKey.get_UserIDs(index), signature, signature.CertificationType);
					PublicKey.get_UserIDs(index).FReadOnly = true;
					PublicKey.get_UserIDs(index).AddSignature(signature);
				}
				else if (User is TElPGPUserAttr)
				{
					index = PublicKey.AddUserAttr(User as TElPGPUserAttr);
					DoBeforeSign(signature, User);
					Sign(PublicKey, (TElPGPCustomUser)PublicKey.get_UserAttrs(index), signature, signature.CertificationType);
					PublicKey.get_UserAttrs(index).FReadOnly = true;
					PublicKey.get_UserAttrs(index).AddSignature(signature);
				}
			}
			finally
			{
				FreeAndClear(ref signature);
			}
		}

		/// <summary>
		/// Checks the license package, then requires both halves to be writable, so a loaded or
		/// already generated key cannot be regenerated.
		/// </summary>
		private void CheckGenerationAllowed()
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2))
			{
				throw new SBBaseClasses.EElLicenseError(LicenseErrorMessage);
			}
			if (FReadOnly || FPublicKey.FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
			}
		}

		/// <summary>
		/// Generates a primary key, one subkey signed by it and a primary user ID, for versions 4
		/// to 6. Expires is in days and is converted to seconds when it is non-zero.
		/// </summary>
		public void Generate(string Password, int KeyBits, int KeyAlgorithm, int SubkeyBits, int SubkeyAlgorithm, string UserName, byte Version = 6, int Expires = 0)
		{
			CheckGenerationAllowed();
			if (Version < 4 || Version > 6)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Unsupported version: " + SBStrUtils.__Global.IntToStr((int)Version));
			}
			AcquireLock();
			try
			{
				TElPGPSecretSubkey subkey;
				// A subkey started by BeginGenerate is reused and detached from the field;
				// otherwise a new one is created. Either way the local is freed at the end, since
				// AddSubkey stores its own copy.
				if (FGeneratedSubkey == null)
				{
					subkey = new TElPGPSecretSubkey();
				}
				else
				{
					subkey = FGeneratedSubkey;
					FGeneratedSubkey = null;
				}
				Generate(Password, KeyBits, KeyAlgorithm, Version, Expires);
				// Version 6 keys get a direct-key signature with default preferences before any
				// other signature.
				if (Version == 6)
				{
					AddDirectKeySignature(true);
				}
				TElPGPSignature signature = new TElPGPSignature();
				try
				{
					// The primary key's curve is carried over only for subkey algorithms 18, 19
					// and 22 and only if a curve is set.
					if (FCurve != 0 && (SubkeyAlgorithm == 18 || SubkeyAlgorithm == 19 || SubkeyAlgorithm == 22))
					{
						subkey.Curve = FCurve;
					}
					subkey.Generate(Password, SubkeyBits, SubkeyAlgorithm, Version, Expires);
					if (IsSubkeyCapableVersion(subkey.FKey.Version) && Expires != 0)
					{
						signature.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
					}
					DoBeforeSign(signature, subkey.PublicKey);
					Sign((TElPGPCustomPublicKey)subkey.PublicKey, signature, (TElPGPSignature)null);
					subkey.PublicKey.AddSignature(signature);
					AddSubkey(subkey);
				}
				finally
				{
					FreeAndClear(ref signature);
					FreeAndClear(ref subkey);
				}
				signature = new TElPGPSignature();
				TElPGPUserID userID = new TElPGPUserID();
				try
				{
					userID.Name = UserName;
					// The primary user ID flag is hashed and critical, so it is covered by the
					// signature.
					SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket primary = new SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket();
					primary.Hashed = true;
					primary.Critical = true;
					primary.Primary = true;
					signature.FSignature.Subpackets.Add(primary);
					if (IsSubkeyCapableVersion(PublicKey.FKey.Version) && Expires != 0)
					{
						signature.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
					}
					DoBeforeSign(signature, userID);
					Sign(PublicKey, (TElPGPCustomUser)userID, signature, signature.CertificationType);
					userID.AddSignature(signature);
					PublicKey.AddUserID(userID);
				}
				finally
				{
					FreeAndClear(ref signature);
					FreeAndClear(ref userID);
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Generates a primary key with a single user ID and no subkey; version 3 is allowed here,
		/// unlike the subkey overload.
		/// </summary>
		public void Generate(string Password, int KeyBits, int KeyAlgorithm, string UserName, byte Version = 6, int Expires = 0)
		{
			CheckGenerationAllowed();
			if (Version < 3 || Version > 6)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Unsupported version: " + SBStrUtils.__Global.IntToStr((int)Version));
			}
			Generate(Password, KeyBits, KeyAlgorithm, Version, Expires);
			if (Version == 6)
			{
				AddDirectKeySignature(true);
			}
			TElPGPSignature signature = new TElPGPSignature();
			TElPGPUserID userID = new TElPGPUserID();
			try
			{
				userID.Name = UserName;
				// Versions 4 to 6 get the primary user ID flag and optional expiration; version 3
				// user and signature packets use the old packet format instead.
				if (Version > 3)
				{
					SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket primary = new SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket();
					primary.Hashed = true;
					primary.Critical = true;
					primary.Primary = true;
					signature.FSignature.Subpackets.Add(primary);
					if (IsSubkeyCapableVersion(PublicKey.FKey.Version) && Expires != 0)
					{
						signature.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
					}
				}
				else
				{
					userID.FPacket.OldPacket = true;
					signature.FSignature.OldPacket = true;
				}
				DoBeforeSign(signature, userID);
				Sign(PublicKey, (TElPGPCustomUser)userID, signature, signature.CertificationType);
				userID.AddSignature(signature);
				PublicKey.AddUserID(userID);
			}
			finally
			{
				FreeAndClear(ref signature);
				FreeAndClear(ref userID);
			}
		}

		/// <summary>
		/// Starts generation of the primary key and a subkey; EndGenerate finishes both. A second
		/// call while the primary generation is pending is refused.
		/// </summary>
		public void BeginGenerate(int KeyBits, int KeyAlgorithm, int SubkeyBits, int SubkeyAlgorithm)
		{
			CheckGenerationAllowed();
			if (FGenerationKM != null)
			{
				throw new SBPGPExceptions.EElPGPInvalidOperationException("Key is already being generated");
			}
			BeginGenerate(KeyBits, KeyAlgorithm);
			try
			{
				FGeneratedSubkey = new TElPGPSecretSubkey();
				FGeneratedSubkey.BeginGenerate(SubkeyBits, SubkeyAlgorithm);
			}
			catch (System.Exception)
			{
				// If the subkey cannot start, the half-made subkey is freed and the primary
				// generation cancelled, so a new BeginGenerate can run.
				FreeAndClear(ref FGeneratedSubkey);
				CancelGeneration();
				throw;
			}
		}

		/// <summary>
		/// Completes a generation started by BeginGenerate, with the stored bit sizes and
		/// algorithms; it picks the subkey overload only when a subkey was prepared.
		/// </summary>
		public void EndGenerate(string Password, string UserName, byte Version = 6, int Expires = 0)
		{
			if (FGenerationKM == null)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Key is not being generated, use BeginGenerate() method");
			}
			if (FGeneratedSubkey == null)
			{
				Generate(Password, FGenerationBits, FGenerationAlgorithm, UserName, Version, Expires);
			}
			else
			{
				Generate(Password, FGenerationBits, FGenerationAlgorithm, FGeneratedSubkey.FGenerationBits, FGeneratedSubkey.FGenerationAlgorithm, UserName, Version, Expires);
			}
		}

		/// <summary>
		/// Adds a copy of Subkey linked to this key and its public key, returning its index. A
		/// subkey equal to an existing one updates that entry and returns its index instead.
		/// </summary>
		public int AddSubkey(TElPGPSecretSubkey Subkey)
		{
			int result = -1;
			// Versions 2 and 3 cannot carry subkeys.
			if (FKey.Version == 3 || FKey.Version == 2)
			{
				throw new SBPGPExceptions.EElPGPInvalidKeyException(string.Concat("Invalid key version: ", SBStrUtils.__Global.IntToStr(FKey.Version)));
			}
			if (IsValidSubkey(Subkey))
			{
				for (int i = 0; i < SubkeyCount; i++)
				{
					if (Subkey.Compare(this[i]))
					{
						this[i].Update(Subkey);
						return i;
					}
				}
				// The stored subkey is a new object assigned from the argument, so the caller
				// keeps ownership of what it passed in.
				TElPGPSecretSubkey newSubkey = new TElPGPSecretSubkey();
				newSubkey.Assign((TElPGPCustomSecretKey)Subkey);
				newSubkey.FSupkey = this;
				newSubkey.PublicKey.FSupkey = PublicKey;
				SyncImplicitProps();
				result = FSubkeys.Add(newSubkey);
			}
			return result;
		}

		/// <summary>
		/// Prepares the primary key and then each subkey with the same MultiUse setting.
		/// </summary>
		public override void PrepareForSigning(bool MultiUse = false)
		{
			base.PrepareForSigning(MultiUse);
			for (int i = 0; i < SubkeyCount; i++)
			{
				this[i].PrepareForSigning(MultiUse);
			}
		}

		public override void CancelPreparation()
		{
			base.CancelPreparation();
			for (int i = 0; i < SubkeyCount; i++)
			{
				this[i].CancelPreparation();
			}
		}

		/// <summary>
		/// True only when the primary key and every subkey have finished their asynchronous work.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			bool finished = base.AsyncOperationFinished();
			for (int i = 0; i < SubkeyCount; i++)
			{
				// The && short-circuits, so once one part reports unfinished the remaining subkeys
				// are not queried.
				finished = finished && this[i].AsyncOperationFinished();
			}
			return finished;
		}

		public string ArmorBoundary
		{
			get { return FArmorBoundary; }
			set { FArmorBoundary = value; }
		}

		public SBStringList.TElStringList ArmorHeaders
		{
			get { return FArmorHeaders; }
		}

		[System.Runtime.CompilerServices.IndexerName("Subkeys")]
		public TElPGPSecretSubkey this[int Index]
		{
			get { return GetSubkeys(Index); }
		}

		public int SubkeyCount
		{
			get { return GetSubkeyCount(); }
		}

		public TElPGPPublicKey PublicKey
		{
			get { return GetPublicKey(); }
		}

		/// <summary>
		/// See FWriteFlags: value 4 writes trust, value 1 omits signatures when Save runs.
		/// </summary>
		public byte WriteFlags
		{
			get { return FWriteFlags; }
			set { FWriteFlags = value; }
		}

		public bool WriteOldPrefix
		{
			get { return FWriteOldPrefix; }
			set { FWriteOldPrefix = value; }
		}

		/// <summary>
		/// Handlers are combined into a multicast delegate, so all subscribers run before each
		/// signing call in this class.
		/// </summary>
		public event TSBPGPBeforeSignEvent OnBeforeSign
		{
			add { FOnBeforeSign = (TSBPGPBeforeSignEvent)System.Delegate.Combine(FOnBeforeSign, value); }
			remove { FOnBeforeSign = (TSBPGPBeforeSignEvent)System.Delegate.Remove(FOnBeforeSign, value); }
		}
	}
}
