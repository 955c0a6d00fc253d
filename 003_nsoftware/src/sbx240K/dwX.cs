/*
 * Implements the GOST 28147-89 block cipher for the built-in crypto framework by delegating to a
 * TElGOST engine held in Y, with optional key meshing. Both expansion methods go through W, which
 * resets or creates the engine, loads key and IV, and restarts the block counter C. When meshing
 * is enabled through the flag D, each block operation advances C and, in CFB8 mode, calls J every
 * 128 blocks. Context properties let callers choose a substitution block by param-set OID (E) or
 * by raw 128-byte data (V), and toggle meshing; the nested metaclass ti is the factory.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInSym;
using SBGOST2814789;

#pragma warning disable 1718
#pragma warning disable 219
#pragma warning disable 649

namespace sbx240K
{
	
	internal sealed partial class dwX : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Engine created in the constructors, reused by W and released in Destroy; E throws once
		/// it is null.
		/// </summary>
		protected internal SBGOST2814789.TElGOST Y;

		/// <summary>
		/// Blocks processed since the last expansion or meshing step; advanced only while D is
		/// true.
		/// </summary>
		protected internal int C;
		
		/// <summary>
		/// Key meshing flag; false after construction and changed through y or the USE_KEY_MESHING
		/// context property.
		/// </summary>
		protected internal bool D;

		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			var ivLength = (key.IV != null ? ((Array) key.IV).Length : 0);
			if ((ivLength == 0 ? false : ivLength != 8))
			{
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			// The key must be exactly the length TElGOST reports, the same value stored in
			// FKeySize.
			if ((key.Value != null ? ((Array) key.Value).Length : 0) != TElGOST.MetaClass.Instance.KeySize())
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			base.SetKeyMaterial(key);
		}

		
		protected internal override void EncryptBlock8(ref uint left, ref uint right)
		{
			var engine = this;
			// Trace with meshing on: C is 0 after expansion, blocks 1 to 128 raise it to 128, and
			// block 129 in CFB8 mode calls J, resets C to 0 and counts itself as 1, so J runs
			// again at block 257.
			if (D)
			{
				// Outside CFB8 mode this test never matches, so C keeps rising and J is not
				// called.
				if ((C == 0x80) && (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8))
				{
					engine.J(ref left, ref right);
					C = 0;
				}
				C++;
			}
			// J, when it runs, has already acted on left and right before the block reaches the
			// engine.
			Y.EncryptBlock(ref left, ref right);
		}

		
		protected internal override void DecryptBlock8(ref uint left, ref uint right)
		{
			var engine = this;
			if (D)
			{
				if ((C == 0x80) && (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8))
				{
					engine.J(ref left, ref right);
					C = 0;
				}
				C++;
			}
			Y.DecryptBlock(ref left, ref right);
		}
		

		
		protected internal override void ExpandKeyForEncryption()
		{
			// Shares W with the decryption path, so both directions configure the engine
			// identically, then restarts the meshing count.
			var engine = this;
			engine.W();
			C = 0;
		}
		

		
		protected internal override void ExpandKeyForDecryption()
		{
			var engine = this;
			engine.W();
			C = 0;
		}

		
		protected internal void W()
		{
			// An existing engine is reset and reused rather than replaced.
			if (Y != null)
				Y.Reset();
			else
				Y = new TElGOST();
			// Both expansion paths set gmEncrypt; direction comes from calling EncryptBlock or
			// DecryptBlock.
			Y.Mode = TGOST2814789Mode.gmEncrypt;
			Y.Key = FKeyMaterial.Value;
			Y.IV = FKeyMaterial.IV;
		}
		

		
		protected internal void E(byte[] paramSet)
		{
			// Requires an engine; after Destroy Y is null and this throws.
			if (Y == null)
				throw new EElSymmetricCryptoError(88074, "Invalid context");
			string substBlock;
			// Each recognised param-set OID selects its own fixed substitution block string; an
			// unrecognised one throws an EElBuiltInCryptoProviderError.
			if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_TEST))
				substBlock = "4CDE389C2989EFB6FFEB56C55EC29B029875613B113F896003970C798AA1D55DE210AD43375DB38EB42C77E7CD46CAFAD66A201F70F41EA4AB03F22165B844D8";
			else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A))
				substBlock = "93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4";
			else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_B))
				substBlock = "80E7285041C57324B200C2AB1AADF6BE349B94985D265D1305D1AEC79CB2BB3129731C7AE75A4142A38C07D9CFFFDF06DB346A6F686E80FD7619E985FE4835EC";
			else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_C))
				substBlock = "10838CA7B126D994C750BB602D0101859B4548DAD49D5EE205FA122FF2A8240E483B97FC5E7233368FC9C651ECD7E5BBA96E6A4D7AEFF019661CAFC333B47D78";
			else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_D))
				substBlock = "FB110831C6C5C00A23BE8F66A40C93F86CFAD21F4FE725EB5E60AE90025DBB2477A671DC9DD23A83E84B64C5D084574915994CB7BA33E9AD897FFD523128167E";
			else
				throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
			// The chosen string is converted by MakeSubstBlock and applied to the engine with
			// Init.
			Y.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(substBlock));
		}

		
		protected internal void V(byte[] parameters)
		{
			var buffer = parameters;
			// Raw parameters must be exactly 128 bytes; null counts as length 0 and throws.
			if ((parameters != null ? ((Array) buffer).Length : 0) != 128)
				throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
			// The bytes are turned into a string with StringOfBytes so they go through the same
			// MakeSubstBlock path as the OID tables.
			Y.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(parameters)));
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object reference, so Y is copied out, released and written back
			// before the base class is destroyed.
			if (Y != null)
			{
				object gost = Y;
				SBUtils.__Global.FreeAndNil(ref gost);
                Y = (TElGOST)gost;
			}
			base.Destroy();
		}
		
		public dwX(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28707)
			{
				// The engine exists from construction, so E and V can be called before any key is
				// set.
				Y = new TElGOST();
				FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
				FKeySize = TElGOST.MetaClass.Instance.KeySize();
                D = false;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}
		

		public dwX(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(mode)
		{
			// This OID constructor does not restrict the mode of operation.
			if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_28147_1989))
			{
				Y = new TElGOST();
				FOID = oid;
				FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
				FKeySize = TElGOST.MetaClass.Instance.KeySize();
                D = false;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
			}
		}
		
		public dwX(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28707, mode)
		{
		}
		

		public override bool SupportsContextProp(byte[] propId)
		{
			return SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET) || SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS) || SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING);
		}

		public override byte[] GetContextProp(byte[] propId, byte[] defaultValue)
		{
			var engine = this;
			// Only the meshing flag is readable; other property IDs, including the two parameter
			// IDs, return defaultValue.
			return SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING) ? SBCryptoProvUtils.__Global.GetBufferFromBool(engine.F()) : defaultValue;
		}

		public override void SetContextProp(byte[] propId, byte[] value)
		{
			var engine = this;
			// Unrecognised property IDs are ignored without error; the meshing value is decoded
			// with GetBoolFromBuffer, passing false as its second argument.
			if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
				engine.A(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
				engine.O(value);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
				engine.y(SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false));
		}

		
		/// <summary>
		/// Public wrapper over E, used for the param-set property.
		/// </summary>
		public void A(byte[] value)
		{
			var engine = this;
			engine.E(value);
		}
		
		public void O(byte[] value)
		{
			var engine = this;
			engine.V(value);
		}
		
		public bool F()
		{
			return D;
		}
		
		public void y(bool value)
		{
			D = value;
		}


		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return ti.C;
		}
		
		public sealed class ti : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Singleton built in the static constructor and returned by W and dwX.GetMetaClass.
			/// </summary>
			internal static readonly ti C;
			
			public ti()
			{
			}
			
			public static ti W()
			{
				return C;
			}

			public override Type get_ActualType()
			{
                return typeof(dwX);
			}

            static ti()
			{
                C = new ti();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				return algorithm == 28707;
			}
			
			protected internal override bool IsAlgorithmSupported(int algorithm, int parameter)
			{
				return algorithm == 28707;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_28147_1989);
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keySize, ref int blockSize)
			{
				// Defaults are read from TElGOST, so they follow the engine rather than fixed
				// numbers.
				keySize = TElGOST.MetaClass.Instance.KeySize();
				blockSize = TElGOST.MetaClass.Instance.BlockSize();
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keySize, ref int blockSize)
			{
				keySize = TElGOST.MetaClass.Instance.KeySize();
				blockSize = TElGOST.MetaClass.Instance.BlockSize();
			}
			
			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwX(algorithm, mode);
			}
			
			public override object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwX(oid, mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwX(mode);
			}
		}
	}
}
