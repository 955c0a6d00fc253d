/*
 * Holds a key derivation AlgorithmIdentifier with its raw parameters. When the OID is PBKDF2, it
 * also holds the parsed fields: salt, iteration count, optional key length and PRF algorithm.
 * LoadFromTag resets everything, reads the identifier and parses the parameters only for PBKDF2.
 * SaveToTag rebuilds PBKDF2 parameters from the fields before writing the identifier, and parse
 * failures surface as EElBuiltInCryptoKeyContainerFileError.
 */
using System;

namespace SBFileFormats
{
	
	internal sealed class KeyDerivationInfo
	{
		protected internal byte[] AlgorithmOid;
		
		protected internal byte[] AlgorithmParams;
		
		protected internal byte[] Salt;
		
		protected internal int IterationCount;
		
		protected internal int KeyLength;
		
		protected internal int PrfAlgorithm;
		
		/// <summary>
		/// Expects DER bytes of one SEQUENCE: salt OCTET STRING, iteration INTEGER, then an
		/// optional key-length INTEGER and an optional PRF AlgorithmIdentifier, in that order, as
		/// in PKCS #5 PBKDF2-params.
		/// </summary>
		protected internal void ReadPbkdf2Parameters(byte[] a)
		{
			byte[] b = null;
			byte[] c = null;
			SBASN1Tree.TElASN1ConstrainedTag d = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();

			try
			{
				if (!(d.LoadFromBuffer(a, 0, ((a != null) ? a.Length : 0))))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				
				if ((d.Count != 1) || !(d.GetField(0).CheckType((byte) 48, true)))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				
				SBASN1Tree.TElASN1ConstrainedTag f = SBASN1Tree.TElASN1CustomTag.op_Implicit((d.GetField(0)));
				int g = 0;
				
				// g indexes the next field; each required field is checked for presence and tag
				// before it is read.
				if ((g >= f.Count) || !(f.GetField(g).CheckType((byte) 4, false)))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				
				this.Salt = SBASN1Tree.TElASN1CustomTag.op_Implicit((f.GetField(g))).Content;
				g++;
				
				if ((g >= f.Count) || !(f.GetField(g).CheckType((byte) 2, false)))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				
				IterationCount = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit((f.GetField(g))));
				g++;
				
				// Key length is optional; when it is absent KeyLength keeps the 0 from Reset.
				if ((g < f.Count) && (f.GetField(g).CheckType((byte) 2, false)))
				{
					KeyLength = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit((f.GetField(g))));
					g++;
				}

				if ((g < f.Count) && (f.GetField(g).CheckType((byte) 48, true)))
				{
					if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(f.GetField(g), ref b, ref c, false) != 0)
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
					}
					
					g++;
				}

				else if (g >= f.Count)
				{
					// With no fields left, the PRF defaults to HMAC-SHA1, the PBKDF2 default when
					// the PRF is omitted.
					b = (byte[]) SBConstants.__Global.SB_OID_RSA_HMACSHA1;
					c = SBUtils.__Global.BytesOfString("\u0005\0");
				}
				
				PrfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(b, false);
				SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(PrfAlgorithm);
				
				// Parameters with fields left over after the optional ones are refused here.
				if (g < f.Count)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
				}
				
			}
			finally
			{
				object l = d;
				SBUtils.__Global.FreeAndNil(ref l);
				d = (SBASN1Tree.TElASN1ConstrainedTag) l;
				// The temporary OID and parameter arrays are released whether parsing succeeded or
				// threw.
				SBUtils.__Global.ReleaseArrays(ref b, ref c);
			}
			
		}
		
		/// <summary>
		/// Encodes a SEQUENCE of salt, iteration count and PRF AlgorithmIdentifier; the PRF
		/// identifier is written even when it is the HMAC-SHA1 default.
		/// </summary>
		protected internal byte[] WritePbkdf2Parameters()
		{
			byte[] result = null;
			SBASN1Tree.TElASN1ConstrainedTag a = new SBASN1Tree.TElASN1ConstrainedTag();

			try
			{
				a.TagId = 48;
				SBASN1Tree.TElASN1SimpleTag b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(false))));
				b.TagId = 4;
				b.Content = this.Salt;
				b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(false))));
				b.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(b, IterationCount);
				SBASN1Tree.TElASN1ConstrainedTag c = SBASN1Tree.TElASN1CustomTag.op_Implicit(
					(a.GetField(a.AddField(true))));
				c.TagId = 48;
				byte[] d = null;
				d = SBConstants.__Global.GetOIDByAlgorithm(PrfAlgorithm);
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(c, d, SBUtils.__Global.EmptyArray(), 0, true);
				int f = 0;
				// The first save reports the needed length in f; the buffer is sized to it, filled
				// from offset 0, then trimmed to the length actually written.
				a.SaveToBuffer(ref result, ref f);
				SBUtils.__Global.SetLength(ref result, f);
				a.SaveToBuffer(ref result, 0, ref f);
				SBUtils.__Global.SetLength(ref result, f);
			}
			finally
			{
				object g = a;
				SBUtils.__Global.FreeAndNil(ref g);
				a = (SBASN1Tree.TElASN1ConstrainedTag) g;
				
			}
			
			return result;
		}
		
		
		public KeyDerivationInfo() : base()
		{
			KeyDerivationInfo a = this;
			a.Reset();
			
		}
		
		
		public void Reset()
		{
			// Arrays are set to empty arrays, not null.
			this.AlgorithmOid = SBUtils.__Global.EmptyArray();
			this.AlgorithmParams = SBUtils.__Global.EmptyArray();
			this.Salt = SBUtils.__Global.EmptyArray();
			IterationCount = 0;
			KeyLength = 0;
			PrfAlgorithm = 32767;
			
		}
		
		
		/// <summary>
		/// Arrays are shared by reference with a, not copied, so later changes to the contents of
		/// a's arrays show up here too.
		/// </summary>
		public void Assign(KeyDerivationInfo a)
		{
			this.AlgorithmOid = a.AlgorithmOid;
			this.AlgorithmParams = a.AlgorithmParams;
			this.Salt = a.Salt;
			IterationCount = a.IterationCount;
			KeyLength = a.KeyLength;
			PrfAlgorithm = a.PrfAlgorithm;
		}
		
		
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyDerivationInfo d = this;
			byte[] b = null;
			byte[] c = null;
			// Resetting first keeps a previous load's PBKDF2 fields from surviving when the new
			// identifier is not PBKDF2.
			d.Reset();
			
			if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(a, ref b, ref c, false) != 0) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			this.AlgorithmOid = b;
			this.AlgorithmParams = c;
			
			// Only PBKDF2 parameters are parsed; for any other OID just the raw AlgorithmOid and
			// AlgorithmParams are kept.
			if (SBBufferUtils.__Global.CompareContent(this.AlgorithmOid, SBConstants.__Global.SB_OID_PBKDF2)) d.ReadPbkdf2Parameters(this.AlgorithmParams);
		}
		
		
		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyDerivationInfo b = this;
			// PBKDF2 parameters are rebuilt from the fields on each save, so changes to Salt,
			// IterationCount or PrfAlgorithm take effect.
			if (SBBufferUtils.__Global.CompareContent(this.AlgorithmOid, SBConstants.__Global.SB_OID_PBKDF2)) this.AlgorithmParams = b.WritePbkdf2Parameters();
			// For any other OID the raw parameters kept by LoadFromTag are written back unchanged.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(a, this.AlgorithmOid, this.AlgorithmParams, 0, true);
		}
		
		
	}

	
}
