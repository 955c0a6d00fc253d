/*
 * Holds a Diffie-Hellman key for the built-in provider as byte arrays: the group values FP and FG,
 * the private value FX, the public value FY and a peer value FPeerY. The FPublic and FSecret flags
 * track which of these are present. Material comes in through ImportPublic, ImportSecret or
 * SetKeyProp, and goes out through the Export methods, GetKeyProp and the clone methods. Both
 * Export methods use two calls: a size of zero asks for a size estimate, and a nonzero size builds
 * the output. Equals and Matches read the other key only through GetKeyProp, so any key that
 * answers the same DH property IDs can be compared.
 */
using System;

using SBASN1Tree;
using SBCryptoProv;

namespace talvilin
{
	/// <summary>
	/// Represents a Diffie-Hellman crypto key for a built-in provider
	/// </summary>
	internal sealed class TElBuiltInDHCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Returned by GetAlgorithm and compared against the other key's Algorithm in Equals and
		/// Matches before any bytes are compared.
		/// </summary>
		private const int AlgorithmDH = 29703;
		private const int ErrorNotImplemented = 88068;
		/// <summary>
		/// Used as the error code for every rejection of malformed encoded input in ImportPublic
		/// and ImportSecret.
		/// </summary>
		private const int ErrorBadKeyMaterial = 88070;
		/// <summary>
		/// Raised only by the raw path of ExportSecret when the caller's buffer is shorter than FX.
		/// </summary>
		private const int ErrorBufferTooSmall = 88080;

		/// <summary>
		/// Filled from the first INTEGER of the inner parameter SEQUENCE on import and served under
		/// SB_KEYPROP_DH_P.
		/// </summary>
		internal byte[] FP;

		/// <summary>
		/// Filled from the second INTEGER of the inner parameter SEQUENCE and served under
		/// SB_KEYPROP_DH_G.
		/// </summary>
		internal byte[] FG;

		/// <summary>
		/// Private value: the third INTEGER of a standard-format secret import, or the raw bytes of
		/// a non-standard one.
		/// </summary>
		internal byte[] FX;

		/// <summary>
		/// Third INTEGER of an imported public encoding. It is the only value besides the group
		/// that Equals compares.
		/// </summary>
		internal byte[] FY;

		/// <summary>
		/// Set only through SetKeyProp. In SetKeyProp's flag check it can stand in for FY when
		/// deciding FPublic.
		/// </summary>
		internal byte[] FPeerY;

		internal bool FSecret;

		internal bool FPublic;

		/// <summary>
		/// Only stored, cloned and reported through SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS. Reset
		/// clears it, but ClearValues keeps it.
		/// </summary>
		internal bool FPreserveGroupParams;

		protected internal override bool GetIsPublic()
		{
			return FPublic;
		}

		protected internal override bool GetIsSecret()
		{
			return FSecret;
		}

		protected internal override bool GetIsExportable()
		{
			// Every DH key reports itself as exportable, and ExportSecret performs no check of its
			// own against this.
			return true;
		}

		protected internal override bool GetIsPersistent()
		{
			return false;
		}

		protected internal override bool GetIsValid()
		{
			return true;
		}

		protected internal override int GetAlgorithm()
		{
			return AlgorithmDH;
		}

		/// <summary>
		/// No key container is attached, which matches GetIsPersistent returning false.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		/// <summary>
		/// Always throws the not-implemented error, and ExternalGenerationSupported reports false
		/// to match.
		/// </summary>
		protected internal void ExternalGenerate(int bits, ref byte[] p, ref byte[] g, ref byte[] y, ref byte[] x)
		{
			throw new SBBaseClasses.ESecureBlackboxError(ErrorNotImplemented,
				"Method not implemented for the active platform: TElBuiltInDHCryptoKey.ExternalGenerate()");
		}

		protected internal bool ExternalGenerationSupported()
		{
			return false;
		}

		public TElBuiltInDHCryptoKey(TElCustomCryptoProvider provider) : base (provider)
		{
			// Reset leaves every array at length zero and every flag false, so a fresh key is
			// neither public nor secret.
			Reset();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FG);
			SBUtils.__Global.ReleaseArray(ref FX);
			SBUtils.__Global.ReleaseArray(ref FY);
			SBUtils.__Global.ReleaseArray(ref FPeerY);
			base.Destroy();
		}

		/// <summary>
		/// Full wipe, including the group values and the preserve flag. ClearPublic uses it, so
		/// clearing the public part also removes the secret.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FP, 0);
			SBUtils.__Global.SetLength(ref FG, 0);
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FPeerY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FPublic = false;
			FSecret = false;
			FPreserveGroupParams = false;
		}

		/// <summary>
		/// Unlike Reset, keeps FP, FG and FPreserveGroupParams, so a new value pair can be set
		/// within the same group.
		/// </summary>
		public void ClearValues()
		{
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FPeerY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FPublic = false;
			FSecret = false;
		}

		/// <summary>
		/// Expects one ASN.1 SEQUENCE holding an INTEGER version of 0, a SEQUENCE of two INTEGERs
		/// (stored in FP and FG), and a final INTEGER stored in FY. Any deviation raises the
		/// bad-key-material error. FX and FSecret are left as they were.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int index, int size, TElCPParameters param = null)
		{
			TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
			try
			{
				if (tag.LoadFromBuffer(buffer, index, size))
				{
					// The shape is checked before any content is read. Tag 48 is SEQUENCE and tag
					// 2 is INTEGER in ASN.1.
					if (tag.Count == 1 && tag.GetField(0).CheckType(48, true) &&
						TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(0).CheckType(2, false) &&
						TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(1).CheckType(48, true) &&
						TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(2).CheckType(2, false))
					{
						// A version other than zero is rejected even when the structure is
						// otherwise valid.
						if (SBASN1Tree.__Global.ASN1ReadInteger(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(0))) != 0)
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
						}
						TElASN1ConstrainedTag paramsTag = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(1));
						if (paramsTag.Count != 2 || !paramsTag.GetField(0).CheckType(2, false) ||
							!paramsTag.GetField(1).CheckType(2, false))
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
						}
						FP = TElASN1CustomTag.op_Implicit(paramsTag.GetField(0)).Content;
						FG = TElASN1CustomTag.op_Implicit(paramsTag.GetField(1)).Content;
						FY = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(2)).Content;
						FPublic = true;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
				}
			}
			finally
			{
				// The tag is freed through an object local because FreeAndNil takes an object by
				// reference, and the result is written back to tag.
				object obj = tag;
				SBUtils.__Global.FreeAndNil(ref obj);
				tag = (TElASN1ConstrainedTag)obj;
			}
		}

		/// <summary>
		/// Parses the same three-part layout as ImportPublic only when the SB_KEYPROP_STD_FORMAT
		/// parameter is true. The final INTEGER goes to FX and FSecret is set, and FY is left
		/// untouched.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int index, int size, TElCPParameters param = null)
		{
			if (SBCryptoProvUtils.__Global.GetBoolParameter(param, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
				try
				{
					if (tag.LoadFromBuffer(buffer, index, size))
					{
						if (tag.Count == 1 && tag.GetField(0).CheckType(48, true) &&
							TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(0).CheckType(2, false) &&
							TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(1).CheckType(48, true) &&
							TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(2).CheckType(2, false))
						{
							if (SBASN1Tree.__Global.ASN1ReadInteger(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(0))) != 0)
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
							}
							TElASN1ConstrainedTag paramsTag = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(1));
							if (paramsTag.Count != 2 || !paramsTag.GetField(0).CheckType(2, false) ||
								!paramsTag.GetField(1).CheckType(2, false))
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
							}
							FP = TElASN1CustomTag.op_Implicit(paramsTag.GetField(0)).Content;
							FG = TElASN1CustomTag.op_Implicit(paramsTag.GetField(1)).Content;
							FX = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(2)).Content;
							FSecret = true;
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Invalid key material");
					}
				}
				finally
				{
					object obj = tag;
					SBUtils.__Global.FreeAndNil(ref obj);
					tag = (TElASN1ConstrainedTag)obj;
				}
			}
			else
			{
				// Raw path: the size bytes at index become FX as they are, and FP and FG are not
				// touched. FSecret is set even when size is zero or no group is present, unlike
				// SetKeyProp.
				SBUtils.__Global.SetLength(ref FX, size);
				SBBufferUtils.__Global.SBMove(buffer, index, FX, 0, (FX != null ? FX.Length : 0));
				FSecret = true;
			}
		}

		public override void ExportPublic(ref byte[] buffer, int index, ref int size, SBCryptoProv.TElCPParameters param = null)
		{
			// A zero size is a query. For example, a 128-byte FP, a 1-byte FG and a 128-byte FY
			// give 128 + 1 + 128 + 48 = 305, with 48 bytes allowed for the ASN.1 headers.
			if (size == 0)
			{
				size = (FP != null ? FP.Length : 0) + (FG != null ? FG.Length : 0) + (FY != null ? FY.Length : 0) + 48;
			}
			else
			{
				TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
				try
				{
					// Builds the same layout that ImportPublic accepts: version 0, a parameter
					// SEQUENCE of FP then FG, then FY. Output from here can be read back by
					// ImportPublic.
					tag.TagId = 48;
					TElASN1SimpleTag field = TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
					field.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
					field.TagId = 2;
					TElASN1ConstrainedTag paramsTag = TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
					paramsTag.TagId = 48;
					field = TElASN1CustomTag.op_Implicit(paramsTag.GetField(paramsTag.AddField(false)));
					field.Content = FP;
					field.TagId = 2;
					field = TElASN1CustomTag.op_Implicit(paramsTag.GetField(paramsTag.AddField(false)));
					field.Content = FG;
					field.TagId = 2;
					field = TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
					field.Content = FY;
					field.TagId = 2;
					// The size passed in is the caller's capacity. SaveToBuffer may change it.
					tag.SaveToBuffer(ref buffer, index, ref size);
				}
				finally
				{
					object obj = tag;
					SBUtils.__Global.FreeAndNil(ref obj);
					tag = (TElASN1ConstrainedTag)obj;
				}
			}
		}

		public override void ExportSecret(ref byte[] buffer, int index, ref int size, SBCryptoProv.TElCPParameters param = null)
		{
			// The standard format mirrors ExportPublic, with FX in place of FY. The raw format
			// below copies FX alone.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(param, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				if (size == 0)
				{
					size = (FP != null ? FP.Length : 0) + (FG != null ? FG.Length : 0) + (FX != null ? FX.Length : 0) + 48;
				}
				else
				{
					TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
					try
					{
						tag.TagId = 48;
						TElASN1SimpleTag field = TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
						field.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
						field.TagId = 2;
						TElASN1ConstrainedTag paramsTag = TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
						paramsTag.TagId = 48;
						field = TElASN1CustomTag.op_Implicit(paramsTag.GetField(paramsTag.AddField(false)));
						field.Content = FP;
						field.TagId = 2;
						field = TElASN1CustomTag.op_Implicit(paramsTag.GetField(paramsTag.AddField(false)));
						field.Content = FG;
						field.TagId = 2;
						field = TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
						field.Content = FX;
						field.TagId = 2;
						tag.SaveToBuffer(ref buffer, index, ref size);
					}
					finally
					{
						object obj = tag;
						SBUtils.__Global.FreeAndNil(ref obj);
						tag = (TElASN1ConstrainedTag)obj;
					}
				}
			}
			else
			{
				// Raw query: the required size is just the length of FX, with no framing.
				if (size == 0)
				{
					size = (FX != null ? FX.Length : 0);
				}
				else
				{
					if (size < (FX != null ? FX.Length : 0))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorBufferTooSmall, "Buffer too small");
					}
					// On success, size is reduced to the number of bytes actually written.
					size = (FX != null ? FX.Length : 0);
					SBBufferUtils.__Global.SBMove(FX, 0, buffer, index, size);
				}
			}
		}

		public override TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters param = null)
		{
			// The new key uses the same provider, and every array, including FPeerY, is passed
			// through CloneArray along with all three flags.
			TElBuiltInDHCryptoKey result = new TElBuiltInDHCryptoKey(FCryptoProvider);
			result.FP = SBBufferUtils.__Global.CloneArray(FP);
			result.FG = SBBufferUtils.__Global.CloneArray(FG);
			result.FX = SBBufferUtils.__Global.CloneArray(FX);
			result.FY = SBBufferUtils.__Global.CloneArray(FY);
			result.FPeerY = SBBufferUtils.__Global.CloneArray(FPeerY);
			result.FPublic = FPublic;
			result.FSecret = FSecret;
			result.FPreserveGroupParams = FPreserveGroupParams;
			return result;
		}

		public override TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters param = null)
		{
			// Starts from a full clone and then blanks the private part. FY, FPeerY and FPublic
			// carry over unchanged.
			TElBuiltInDHCryptoKey result = Clone(param) as TElBuiltInDHCryptoKey;
			result.FX = SBUtils.__Global.EmptyArray();
			result.FSecret = false;
			return result;
		}

		public override void ClearPublic()
		{
			Reset();
		}

		public override void ClearSecret()
		{
			// Leaves the group and the public values in place, so the key stays usable as a public
			// key.
			FX = SBUtils.__Global.EmptyArray();
			FSecret = false;
		}

		/// <summary>
		/// Each DH property ID maps to one field, and arrays are returned through CloneArray. IDs
		/// not listed here go to the base class, which is the only path that uses defaultValue.
		/// </summary>
		public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = null)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
			{
				return SBBufferUtils.__Global.CloneArray(FP);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
			{
				return SBBufferUtils.__Global.CloneArray(FG);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_X))
			{
				return SBBufferUtils.__Global.CloneArray(FX);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
			{
				return SBBufferUtils.__Global.CloneArray(FY);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
			{
				return SBBufferUtils.__Global.CloneArray(FPeerY);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS))
			{
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FPreserveGroupParams);
			}
			else
			{
				return base.GetKeyProp(propID, defaultValue);
			}
		}

		public override void SetKeyProp(byte[] propID, byte[] value)
		{
			// The chain ends at the first matching ID. The flag recomputation below runs for every
			// ID, including ones handled by the base class.
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
			{
				FP = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
			{
				FG = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_X))
			{
				FX = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
			{
				FY = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
			{
				FPeerY = SBBufferUtils.__Global.CloneArray(value);
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS))
			{
				// A missing or unreadable value falls back to false, the default passed to
				// GetBoolFromBuffer.
				FPreserveGroupParams = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			}
			else
			{
				base.SetKeyProp(propID, value);
			}
			// Recomputed after every property write, so setting P, G and Y in any order ends with
			// FPublic true once all three are non-empty. A known peer Y also counts toward
			// FPublic.
			FPublic = ((FP != null ? FP.Length : 0) > 0 && (FG != null ? FG.Length : 0) > 0 &&
				((FY != null ? FY.Length : 0) > 0 || (FPeerY != null ? FPeerY.Length : 0) > 0));
			// FSecret needs P, G and X. Setting only X without P and G leaves FSecret false,
			// unlike the raw ImportSecret path.
			FSecret = ((FP != null ? FP.Length : 0) > 0 && (FG != null ? FG.Length : 0) > 0 &&
				(FX != null ? FX.Length : 0) > 0);
		}

		/// <summary>
		/// Compares algorithm, then FP, FG and FY against the other key's properties, in that
		/// order. Each comparison requires equal lengths and equal bytes. Once one comparison
		/// fails, result stays false, because each later test begins with result. FX is never read.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool matchSecretKey, SBCryptoProv.TElCPParameters param = null)
		{
			byte[] value = null;
			bool result = false;

			try
			{
				result = false;
				if (Algorithm != key.Algorithm)
				{
					return result;
				}
				result = true;
				// Two empty arrays count as equal, because the lengths match and zero bytes are
				// compared.
				value = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, null);
				if (result && (FP != null ? FP.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(FP, 0, value, 0, (FP != null ? FP.Length : 0)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				value = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G, null);
				if (result && (FG != null ? FG.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(FG, 0, value, 0, (FG != null ? FG.Length : 0)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				value = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null);
				if (result && (FY != null ? FY.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(FY, 0, value, 0, (FY != null ? FY.Length : 0)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref value);
			}

			return result;
		}

		/// <summary>
		/// Same algorithm and group checks as Equals, without FY. Two keys from the same group
		/// match whatever their public or private values.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters param = null)
		{
			byte[] value = null;
			bool result = false;

			try
			{
				result = false;
				if (Algorithm != key.Algorithm)
				{
					return result;
				}
				result = true;
				value = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, null);
				if (result && (FP != null ? FP.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(FP, 0, value, 0, (FP != null ? FP.Length : 0)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				value = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G, null);
				if (result && (FG != null ? FG.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(FG, 0, value, 0, (FG != null ? FG.Length : 0)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref value);
			}

			return result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass() { return TElBuiltInDHCryptoKeyClass.Instance; }
		public sealed class TElBuiltInDHCryptoKeyClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			public TElBuiltInDHCryptoKeyClass() : base() {}
			public override Type ActualType() { return typeof(TElBuiltInDHCryptoKey); }
			/// <summary>
			/// The static constructor fills Instance before any member of the class is first used,
			/// so GetMetaClass never sees it unset.
			/// </summary>
			static TElBuiltInDHCryptoKeyClass() { Instance = new TElBuiltInDHCryptoKeyClass(); }
			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) { return new TElBuiltInDHCryptoKey(provider); }
			internal static readonly TElBuiltInDHCryptoKeyClass Instance;
		}
	}
}
