/*
 * Holds a key-derivation algorithm identifier as a raw OID (l) and raw parameters (v). When the
 * OID is PBKDF2 it also holds the parsed parameters: salt W, iteration count C, optional key
 * length Y and PRF HMAC algorithm ghl. M resets the object, reads an AlgorithmIdentifier and runs
 * J on the parameters only for PBKDF2. u writes the identifier back, and for PBKDF2 first
 * re-encodes the parameters with b. E sets every field to empty, with ghl set to 32767 to mean no
 * algorithm.
 */
using System;
using SBUtils;

namespace sbx240K
{
	internal sealed class KeyDerivationSettings
	{
		/// <summary>
		/// Raw algorithm OID taken from the AlgorithmIdentifier; PBKDF2 handling is chosen by
		/// comparing it.
		/// </summary>
		protected internal byte[] l;
		/// <summary>
		/// Raw algorithm parameters, kept as they are for non-PBKDF2 algorithms.
		/// </summary>
		protected internal byte[] v;
		protected internal byte[] W;
		protected internal int C;
		protected internal int Y;
		/// <summary>
		/// Algorithm code of the PRF HMAC; 32767 after E.
		/// </summary>
		protected internal int ghl;
		
		/// <summary>
		/// Parses DER PBKDF2 parameters, SEQUENCE { salt OCTET STRING, iterations INTEGER,
		/// [keyLength INTEGER], [prf AlgorithmIdentifier] }. Any shape it does not accept throws
		/// error 88138.
		/// </summary>
		protected internal void J(byte[] parameters)
		{
			byte[] algorithmOid = null;
			byte[] algorithmParams = null;
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				int length;
				// A null buffer is passed with length 0, so LoadFromBuffer decides how to handle
				// it.
				if (parameters != null) length = parameters.Length;
				else length = 0;
				if (!root.LoadFromBuffer(parameters, 0, length))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				bool invalidRoot;
				// The buffer must hold exactly one top-level element, and it must be a constructed
				// SEQUENCE (tag 48).
				if (root.Count != 1) invalidRoot = true;
				else invalidRoot = !root.GetField(0).CheckType((byte) (48), true);
				if (invalidRoot) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				SBASN1Tree.TElASN1ConstrainedTag sequence = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(0));
				int index = 0;
				bool invalidSalt;
				if (index >= sequence.Count) invalidSalt = true;
				else invalidSalt = !sequence.GetField(index).CheckType((byte) (4), false);
				if (invalidSalt)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				W = SBASN1Tree.TElASN1CustomTag.op_Implicit(sequence.GetField(index)).Content;
				index = index + 1;
				bool invalidIterations;
				if (index >= sequence.Count) invalidIterations = true;
				else invalidIterations = !sequence.GetField(index).CheckType((byte) (2), false);
				if (invalidIterations)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				this.C = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(sequence.GetField(index)));
				index = index + 1;
				bool hasKeyLength;
				// The key length is optional and is consumed only when the next field is an
				// INTEGER; otherwise Y keeps its earlier value.
				if (index < sequence.Count) hasKeyLength = sequence.GetField(index).CheckType((byte) (2), false);
				else hasKeyLength = false;
				if (hasKeyLength)
				{
					this.Y = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(sequence.GetField(index)));
					index = index + 1;
				}
				bool hasPrf;
				// The PRF counts as present only if the next field is a constructed SEQUENCE.
				if (index < sequence.Count) hasPrf = sequence.GetField(index).CheckType((byte) (48), true);
				else hasPrf = false;
				if (hasPrf)
				{
					if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(sequence.GetField(index), ref algorithmOid, ref algorithmParams, false) != 0)
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
					}
					index = index + 1;
				}
				else if (index >= sequence.Count)
				{
					algorithmOid = (byte[]) SBConstants.__Global.SB_OID_RSA_HMACSHA1;
					algorithmParams = SBUtils.__Global.BytesOfString("\u0005\0");
				}
				ghl = SBConstants.__Global.GetAlgorithmByOID(algorithmOid, false);
				// A PRF is accepted only if it maps to an HMAC with a known hash; 32767 marks no
				// match.
				if (SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(ghl) == 32767)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				// Any field left over after the known ones makes the whole structure invalid.
				if (index < sequence.Count)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
			}
			finally
			{
				// Runs even when parsing throws, so the ASN.1 tree and the temporary OID and
				// parameter arrays are always released.
				object obj = root;
				SBUtils.__Global.FreeAndNil(ref obj);
				root = (SBASN1Tree.TElASN1ConstrainedTag) obj;
				SBUtils.__Global.ReleaseArrays(ref algorithmOid, ref algorithmParams);
			}
		}
		
		/// <summary>
		/// Encodes SEQUENCE { salt, iterations, prf AlgorithmIdentifier } from W, C and ghl. The
		/// key length Y is not included in the output.
		/// </summary>
		protected internal byte[] b()
		{
			SBASN1Tree.TElASN1ConstrainedTag root = new SBASN1Tree.TElASN1ConstrainedTag();
			SBASN1Tree.TElASN1SimpleTag simpleTag;
			SBASN1Tree.TElASN1ConstrainedTag algorithmTag;
			byte[] oid;
			int size;
			byte[] buffer = default(byte[]);
			try
			{
				root.TagId = (byte) (48);
				simpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(false)));
				simpleTag.TagId = (byte) (4);
				simpleTag.Content = W;
				simpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(false)));
				simpleTag.TagId = (byte) (2);
				SBASN1Tree.__Global.ASN1WriteInteger(simpleTag, C);
				algorithmTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(true)));
				algorithmTag.TagId = (byte) (48);
				oid = SBConstants.__Global.GetOIDByAlgorithm(ghl);
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algorithmTag, oid, SBUtils.__Global.EmptyArray(), 0, true);
				size = (int) (0);
				// First pass with an empty buffer and size 0 gets the needed size. The buffer is
				// then sized, filled by the second call, and trimmed to the length actually
				// written.
				root.SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				root.SaveToBuffer(ref buffer, (int) (0), ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
			}
			finally
			{
				object obj = root;
				SBUtils.__Global.FreeAndNil(ref obj);
				root = (SBASN1Tree.TElASN1ConstrainedTag) obj;
			}
			return buffer;
		}
		public KeyDerivationSettings()
		{
			E();
		}
		
		/// <summary>
		/// Resets to the unloaded state; ghl 32767 is the same value the hash lookup in J treats as
		/// unsupported.
		/// </summary>
		public void E()
		{
			l = SBUtils.__Global.EmptyArray();
			v = SBUtils.__Global.EmptyArray();
			W = SBUtils.__Global.EmptyArray();
			this.C = (int) (0);
			this.Y = (int) (0);
			ghl = (int) (32767);
		}
		
		/// <summary>
		/// Copies array references, not contents, so both instances share the same l, v and W
		/// buffers.
		/// </summary>
		public void b(KeyDerivationSettings source)
		{
			l = source.l;
			v = source.v;
			W = source.W;
			this.C = source.C;
			this.Y = source.Y;
			ghl = source.ghl;
		}
		
		public void M(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			byte[] algorithmOid = null;
			byte[] algorithmParams = null;
			// Resets first, so fields from an earlier load (for example a key length) do not
			// survive into this one.
			E();
			if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tag, ref algorithmOid, ref algorithmParams, false) != 0) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			l = algorithmOid;
			v = algorithmParams;
			// Only PBKDF2 parameters are parsed; for any other OID, v stays as opaque bytes.
			if (SBBufferUtils.__Global.CompareContent(l, SBConstants.__Global.SB_OID_PBKDF2)) J(v);
		}
		
		public void u(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			// For PBKDF2, v is rebuilt from the fields, so any edits made after loading are what gets saved.
			if (SBBufferUtils.__Global.CompareContent(l, SBConstants.__Global.SB_OID_PBKDF2)) v = b();
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tag, l, v, 0, true);
		}
	}
}
