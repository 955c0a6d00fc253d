/*
 * Holds a GOST R 34.10-94 key for the built-in crypto provider: the domain values P, Q and A, the
 * public value Y and the secret value X, all as byte arrays, plus the OIDs of the parameter,
 * digest and encryption sets. The constructor calls Reset, which loads the default CP_A set
 * through LoadParamSet, so a fresh key already has P, Q and A before Generate or any import runs.
 * Generate turns those arrays into long integers, runs the GOST signer's key generation and stores
 * X and Y back as bytes. SetKeyProp and UpdateKeyState keep the FPublic and FSecret flags in step
 * with which arrays are non-empty. Import and export reverse the byte order between the caller's
 * buffer and the stored arrays, and Equals and Matches compare this key with another through the
 * other key's GetKeyProp results.
 */
using System;
using SBUtils;
using SBConstants;
using SBMath;
using SBTypes;
using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace velsaNo
{
	internal sealed class TElBuiltInGOST341094CryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// P as bytes; LoadParamSet sizes it to 64 bytes for the test set and 128 bytes for every
		/// other built-in set, and its length is what Generate works from.
		/// </summary>
		internal byte[] FP;
		/// <summary>
		/// Q as bytes; every built-in parameter set gives it 32 bytes.
		/// </summary>
		internal byte[] FQ;
		/// <summary>
		/// A as bytes, loaded with the same length as P by LoadParamSet.
		/// </summary>
		internal byte[] FA;
		/// <summary>
		/// Public value Y, filled by Generate, by ImportPublic (byte order reversed) or by
		/// SetKeyProp (copied as given).
		/// </summary>
		internal byte[] FY;
		/// <summary>
		/// Secret value X, filled the same three ways as FY; ClearSecret swaps it for an empty
		/// array.
		/// </summary>
		internal byte[] FX;
		/// <summary>
		/// Read and written only through the C property and cleared by Reset; Generate does not use
		/// it, though setting it still triggers UpdateKeyState.
		/// </summary>
		internal byte[] FC;
		/// <summary>
		/// Read and written only through the D property and cleared by Reset, in the same way as
		/// FC.
		/// </summary>
		internal byte[] FD;
		/// <summary>
		/// Exposed through the X0 property as an integer buffer; Reset sets it to 0.
		/// </summary>
		internal uint FX0;
		/// <summary>
		/// OID of the current domain parameter set; Reset points it at CP_A, and SetKeyProp stores
		/// a copy before reloading P, Q and A from it.
		/// </summary>
		internal byte[] FParamSet;
		/// <summary>
		/// Digest parameter OID; it is only stored, returned and compared, and nothing here derives
		/// values from it.
		/// </summary>
		internal byte[] FDigestParamSet;
		internal byte[] FEncryptionParamSet;
		/// <summary>
		/// True once P, Q, A and Y are all present, or after Generate or a non-empty ImportPublic.
		/// </summary>
		internal bool FPublic;
		/// <summary>
		/// True once P, Q, A and X are all present, or after Generate or a non-empty ImportSecret.
		/// </summary>
		internal bool FSecret;

		/// <summary>
		/// Runs as the last step of Generate, passing each key array through the PKI helper `a`.
		/// </summary>
		internal void PrepareKeyValues()
		{
			SBCryptoProvBuiltInPKI.__Global.a(this.FP);
			SBCryptoProvBuiltInPKI.__Global.a(this.FQ);
			SBCryptoProvBuiltInPKI.__Global.a(this.FA);
			SBCryptoProvBuiltInPKI.__Global.a(this.FY);
			// X is only passed on when the key holds a secret; Generate sets FSecret before
			// calling here, so X is included in that path.
			if (this.FSecret)
			{
				SBCryptoProvBuiltInPKI.__Global.a(this.FX);
			}
		}

		protected internal override bool GetIsPublic()
		{
			return this.FPublic;
		}

		protected internal override bool GetIsSecret()
		{
			return this.FSecret;
		}

		/// <summary>
		/// Export is never refused, so ExportSecret hands out X whenever the caller's buffer is big
		/// enough.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			return true;
		}

		protected internal override bool GetIsPersistent()
		{
			return false;
		}

		/// <summary>
		/// Reports valid without looking at the arrays; an empty or half-filled key still returns
		/// true.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			return true;
		}

		/// <summary>
		/// Fixed algorithm code; Equals and Matches compare it first, so a key of any other
		/// algorithm never compares equal.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			return 29700;
		}

		/// <summary>
		/// Keys of this kind have no container; they exist only in memory.
		/// </summary>
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		/// <summary>
		/// Compares the OID with the seven built-in GOST R 34.10-94 parameter set OIDs in turn, and
		/// on the first hit resizes P, Q and A and fills them from hex text. An OID that matches
		/// none throws 88077 and leaves P, Q and A as they were.
		/// </summary>
		protected internal void LoadParamSet(byte[] paramSet)
		{
			// size is passed by reference to StringToBinary, so each branch sets it again before
			// every group of conversions rather than trusting what the previous call left in it.
			int size = 0;
			if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST))
			{
				// The test set uses 128 hex characters for P and A, giving 64-byte arrays, while
				// the other sets use 256 characters, giving 128 bytes.
				size = 64;
				SBUtils.__Global.SetLength(ref this.FP, size);
				SBUtils.__Global.SetLength(ref this.FQ, 32);
				SBUtils.__Global.SetLength(ref this.FA, size);
				SBBufferUtils.__Global.StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref this.FP, ref size);
				SBBufferUtils.__Global.StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref this.FA, ref size);
				// Set back to 32 before Q, whose 64 hex characters give 32 bytes.
				size = 32;
				SBBufferUtils.__Global.StringToBinary("98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref this.FQ, ref size);
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A))
				{
					size = 128;
					SBUtils.__Global.SetLength(ref this.FP, size);
					SBUtils.__Global.SetLength(ref this.FQ, 32);
					SBUtils.__Global.SetLength(ref this.FA, size);
					SBBufferUtils.__Global.StringToBinary("B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref this.FP, ref size);
					SBBufferUtils.__Global.StringToBinary("8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAFA028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref this.FA, ref size);
					size = 32;
					SBBufferUtils.__Global.StringToBinary("972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref this.FQ, ref size);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_B))
					{
						size = 128;
						SBUtils.__Global.SetLength(ref this.FP, size);
						SBUtils.__Global.SetLength(ref this.FQ, 32);
						SBUtils.__Global.SetLength(ref this.FA, size);
						SBBufferUtils.__Global.StringToBinary("C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A103177971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA342ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref this.FP, ref size);
						SBBufferUtils.__Global.StringToBinary("3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref this.FA, ref size);
						size = 32;
						SBBufferUtils.__Global.StringToBinary("B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref this.FQ, ref size);
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_C))
						{
							size = 128;
							SBUtils.__Global.SetLength(ref this.FP, size);
							SBUtils.__Global.SetLength(ref this.FQ, 32);
							SBUtils.__Global.SetLength(ref this.FA, size);
							SBBufferUtils.__Global.StringToBinary("9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB350531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref this.FP, ref size);
							SBBufferUtils.__Global.StringToBinary("7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992DD035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A29442598AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref this.FA, ref size);
							size = 32;
							SBBufferUtils.__Global.StringToBinary("FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref this.FQ, ref size);
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_D))
							{
								size = 128;
								SBUtils.__Global.SetLength(ref this.FP, size);
								SBUtils.__Global.SetLength(ref this.FQ, 32);
								SBUtils.__Global.SetLength(ref this.FA, size);
								SBBufferUtils.__Global.StringToBinary("80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E054E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref this.FP, ref size);
								SBBufferUtils.__Global.StringToBinary("6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF12677CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref this.FA, ref size);
								size = 32;
								SBBufferUtils.__Global.StringToBinary("F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref this.FQ, ref size);
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHA))
								{
									size = 128;
									SBUtils.__Global.SetLength(ref this.FP, size);
									SBUtils.__Global.SetLength(ref this.FQ, 32);
									SBUtils.__Global.SetLength(ref this.FA, size);
									SBBufferUtils.__Global.StringToBinary("CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B03530784B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref this.FP, ref size);
									SBBufferUtils.__Global.StringToBinary("BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref this.FA, ref size);
									size = 32;
									SBBufferUtils.__Global.StringToBinary("CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref this.FQ, ref size);
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHB))
									{
										size = 128;
										SBUtils.__Global.SetLength(ref this.FP, size);
										SBUtils.__Global.SetLength(ref this.FQ, 32);
										SBUtils.__Global.SetLength(ref this.FA, size);
										SBBufferUtils.__Global.StringToBinary("9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508408271458C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref this.FP, ref size);
										SBBufferUtils.__Global.StringToBinary("7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E89C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAFAEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref this.FA, ref size);
										size = 32;
										SBBufferUtils.__Global.StringToBinary("C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref this.FQ, ref size);
									}
									else
									{
										if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHC))
										{
											size = 128;
											SBUtils.__Global.SetLength(ref this.FP, size);
											SBUtils.__Global.SetLength(ref this.FQ, 32);
											SBUtils.__Global.SetLength(ref this.FA, size);
											SBBufferUtils.__Global.StringToBinary("B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE428051D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A184B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA8902029A1336C631A1D", ref this.FP, ref size);
											SBBufferUtils.__Global.StringToBinary("3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD5718FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E", ref this.FA, ref size);
											size = 32;
											SBBufferUtils.__Global.StringToBinary("96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259", ref this.FQ, ref size);
										}
										else
										{
											// Reached only when the OID is none of the seven known
											// sets.
											throw new EElCryptoKeyError(88077, "Invalid property value");
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reset runs here so every new key, including the ones Clone and the meta-class create,
		/// starts with CP_A values and both flags false.
		/// </summary>
		public TElBuiltInGOST341094CryptoKey(TElCustomCryptoProvider provider) : base(provider)
		{
			this.Reset();
		}

		/// <summary>
		/// Releases the stored arrays listed here, then lets the base class finish its own
		/// teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.FQ);
			SBUtils.__Global.ReleaseArray(ref this.FA);
			SBUtils.__Global.ReleaseArray(ref this.FY);
			SBUtils.__Global.ReleaseArray(ref this.FX);
			SBUtils.__Global.ReleaseArray(ref this.FC);
			SBUtils.__Global.ReleaseArray(ref this.FD);
			SBUtils.__Global.ReleaseArray(ref this.FParamSet);
			SBUtils.__Global.ReleaseArray(ref this.FDigestParamSet);
			SBUtils.__Global.ReleaseArray(ref this.FEncryptionParamSet);
			base.Destroy();
		}

		/// <summary>
		/// Builds a new X and Y from the current P, Q and A. bits is used only for the size limit
		/// check; the key size actually comes from the length of P.
		/// </summary>
		public override void Generate(int bits, TElCPParameters parameters = default(TElCPParameters), TSBProgressFunc progressFunc = default(TSBProgressFunc), object data = default(object))
		{
			// A limit of 0 or less means no limit. For example, with MaxPublicKeySize 512 a
			// request for 1024 bits throws 88071 before anything is changed.
			if (this.FCryptoProvider != null && this.FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > this.FCryptoProvider.Options.MaxPublicKeySize)
			{
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			// Parameters are applied through SetKeyProp in list order, so a PARAMSET entry reloads
			// P, Q and A before generation, and a later entry for the same property overrides an
			// earlier one.
			if (parameters != null)
			{
				int last = parameters.Count - 1;
				for (int i = 0; i <= last; i++)
				{
					this.SetKeyProp(parameters.get_OIDs(i), parameters[i]);
				}
			}
			// The long integers are created before the try block so that the finally block can
			// destroy all five on both success and failure.
			SBMath.TLInt pInt, qInt, aInt, yInt, xInt;
			SBMath.__Global.LCreate(out pInt);
			SBMath.__Global.LCreate(out qInt);
			SBMath.__Global.LCreate(out aInt);
			SBMath.__Global.LCreate(out yInt);
			SBMath.__Global.LCreate(out xInt);
			try
			{
				// Both null and zero-length arrays are rejected, with error 88095.
				if (this.FP == null || this.FP.Length == 0 || this.FQ == null || this.FQ.Length == 0 || this.FA == null || this.FA.Length == 0)
				{
					throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				}
				SBMath.__Global.PointerToLInt(ref pInt, this.FP, this.FP != null ? this.FP.Length : 0);
				SBMath.__Global.PointerToLInt(ref qInt, this.FQ, this.FQ != null ? this.FQ.Length : 0);
				SBMath.__Global.PointerToLInt(ref aInt, this.FA, this.FA != null ? this.FA.Length : 0);
				// x and y are written into xInt and yInt by reference. P, Q and A go in exactly as
				// stored, with no byte reversal.
				SBGOST341094.TElGOSTSigner.Generate_Keys(pInt, qInt, aInt, ref xInt, ref yInt);
				// The results are converted back into the FX and FY byte arrays through the helper
				// EZ.
				SBCryptoProvBuiltInPKI.__Global.EZ(xInt, ref this.FX);
				SBCryptoProvBuiltInPKI.__Global.EZ(yInt, ref this.FY);
				// Both flags are set directly instead of through UpdateKeyState, because X and Y
				// were just produced.
				this.FSecret = true;
				this.FPublic = true;
				// Must come after FSecret is set to true so that X is included.
				this.PrepareKeyValues();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref pInt);
				SBMath.__Global.LDestroy(ref qInt);
				SBMath.__Global.LDestroy(ref aInt);
				SBMath.__Global.LDestroy(ref yInt);
				SBMath.__Global.LDestroy(ref xInt);
			}
		}

		/// <summary>
		/// Calls the base reset first, then empties every value array and restores the default
		/// OIDs. P, Q and A are reloaded from CP_A, so even a cleared key still holds domain
		/// values.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref this.FP, 0);
			SBUtils.__Global.SetLength(ref this.FQ, 0);
			SBUtils.__Global.SetLength(ref this.FA, 0);
			SBUtils.__Global.SetLength(ref this.FY, 0);
			SBUtils.__Global.SetLength(ref this.FX, 0);
			SBUtils.__Global.SetLength(ref this.FC, 0);
			SBUtils.__Global.SetLength(ref this.FD, 0);
			this.FX0 = 0;
			// The OID field must be assigned before LoadParamSet, which reads it to pick the set.
			this.FParamSet = SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			this.LoadParamSet(this.FParamSet);
			this.FDigestParamSet = SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			this.FEncryptionParamSet = SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
			this.FPublic = false;
			this.FSecret = false;
		}

		/// <summary>
		/// Copies size bytes from buffer at offset into FY and reverses their order, so 01 02 03 is
		/// stored as 03 02 01. With size 0, FY becomes empty and FPublic keeps its old value.
		/// parameters is not read.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int offset, int size, TElCPParameters parameters = default(TElCPParameters))
		{
			SBUtils.__Global.SetLength(ref this.FY, size);
			if (size > 0)
			{
				SBBufferUtils.__Global.SBMove(buffer, offset, this.FY, 0, size);
				// The reversal returns a new array that replaces the copy just made.
				this.FY = SBBufferUtils.__Global.GetReverseByteArray(this.FY);
				this.FPublic = true;
			}
		}

		/// <summary>
		/// Same as ImportPublic, but for X and the FSecret flag. A zero size empties X and leaves
		/// FSecret unchanged.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int offset, int size, TElCPParameters parameters = default(TElCPParameters))
		{
			SBUtils.__Global.SetLength(ref this.FX, size);
			if (size > 0)
			{
				SBBufferUtils.__Global.SBMove(buffer, offset, this.FX, 0, size);
				this.FX = SBBufferUtils.__Global.GetReverseByteArray(this.FX);
				this.FSecret = true;
			}
		}

		/// <summary>
		/// Works as a two-step size query. If size is smaller than Y, size is set to the length
		/// needed and nothing is written; otherwise the reversed Y is copied to buffer at offset.
		/// Example: with a 128-byte Y, a call with size 0 returns size 128, and a second call with
		/// size 128 writes the bytes.
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int offset, ref int size, TElCPParameters parameters = default(TElCPParameters))
		{
			byte[] reversed = default(byte[]);
			try
			{
				SBUtils.__Global.SetLength(ref reversed, 0);
				// An empty Y needs 0 bytes, so any size passes this test and size comes back as 0.
				if (size < (this.FY != null ? this.FY.Length : 0))
				{
					size = this.FY != null ? this.FY.Length : 0;
					return;
				}
				size = this.FY != null ? this.FY.Length : 0;
				// Reversing on export undoes the reversal on import, so importing and then
				// exporting gives back the caller's original byte order.
				reversed = SBBufferUtils.__Global.GetReverseByteArray(this.FY);
				if ((this.FY != null ? this.FY.Length : 0) > 0)
				{
					SBBufferUtils.__Global.SBMove(reversed, 0, buffer, offset, size);
				}
			}
			finally
			{
				// The temporary reversed copy is released whether or not the copy succeeded.
				SBUtils.__Global.ReleaseArray(ref reversed);
			}
		}

		/// <summary>
		/// Same size-query protocol as ExportPublic, applied to X.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int offset, ref int size, TElCPParameters parameters = default(TElCPParameters))
		{
			byte[] reversed = default(byte[]);
			try
			{
				SBUtils.__Global.SetLength(ref reversed, 0);
				if (size < (this.FX != null ? this.FX.Length : 0))
				{
					size = this.FX != null ? this.FX.Length : 0;
					return;
				}
				size = this.FX != null ? this.FX.Length : 0;
				reversed = SBBufferUtils.__Global.GetReverseByteArray(this.FX);
				if ((this.FX != null ? this.FX.Length : 0) > 0)
				{
					SBBufferUtils.__Global.SBMove(reversed, 0, buffer, offset, size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref reversed);
			}
		}

		/// <summary>
		/// The new key runs Reset in its constructor and so first gets CP_A defaults. Copies of P,
		/// Q, A, Y, X, both flags and the three OIDs then replace those defaults.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters parameters = default(TElCPParameters))
		{
			TElBuiltInGOST341094CryptoKey result = new TElBuiltInGOST341094CryptoKey(this.FCryptoProvider);
			result.FP = SBBufferUtils.__Global.CloneArray(this.FP);
			result.FQ = SBBufferUtils.__Global.CloneArray(this.FQ);
			result.FA = SBBufferUtils.__Global.CloneArray(this.FA);
			result.FY = SBBufferUtils.__Global.CloneArray(this.FY);
			result.FX = SBBufferUtils.__Global.CloneArray(this.FX);
			result.FSecret = this.FSecret;
			result.FPublic = this.FPublic;
			result.FParamSet = SBBufferUtils.__Global.CloneArray(this.FParamSet);
			result.FDigestParamSet = SBBufferUtils.__Global.CloneArray(this.FDigestParamSet);
			result.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(this.FEncryptionParamSet);
			return result;
		}

		/// <summary>
		/// Clones everything, then clears only the copy's secret. The copy keeps Y and FPublic, and
		/// this key keeps its X.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters = default(TElCPParameters))
		{
			TElCustomCryptoKey result = this.Clone(parameters);
			TElBuiltInGOST341094CryptoKey key = result as TElBuiltInGOST341094CryptoKey;
			key.ClearSecret();
			return result;
		}

		/// <summary>
		/// Drops the whole key, secret included, and restores the CP_A domain values, because Reset
		/// does all of that.
		/// </summary>
		public override void ClearPublic()
		{
			this.Reset();
		}

		/// <summary>
		/// Leaves Y, the domain values and FPublic untouched, so the key stays usable as a public
		/// key.
		/// </summary>
		public override void ClearSecret()
		{
			this.FX = SBUtils.__Global.EmptyArray();
			this.FSecret = false;
		}

		/// <summary>
		/// Matches the property OID against each known GOST property in turn and returns a copy of
		/// the matching field, so callers cannot change the key's arrays. An unknown OID goes to
		/// the base class together with defaultValue; a known one never uses defaultValue, even
		/// when the field is empty.
		/// </summary>
		public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = default(byte[]))
		{
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			{
				return SBBufferUtils.__Global.CloneArray(this.FP);
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
				{
					return SBBufferUtils.__Global.CloneArray(this.FQ);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
					{
						return SBBufferUtils.__Global.CloneArray(this.FA);
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
						{
							return SBBufferUtils.__Global.CloneArray(this.FX);
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
							{
								return SBBufferUtils.__Global.CloneArray(this.FY);
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
								{
									return SBBufferUtils.__Global.CloneArray(this.FC);
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
									{
										return SBBufferUtils.__Global.CloneArray(this.FD);
									}
									else
									{
										if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
										{
											// The uint is cast to int unchecked before encoding,
											// so a value such as 0x80000000 is passed as
											// int.MinValue.
											return SBCryptoProvUtils.__Global.GetBufferFromInteger((int)this.FX0);
										}
										else
										{
											if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
											{
												return SBBufferUtils.__Global.CloneArray(this.FParamSet);
											}
											else
											{
												if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
												{
													return SBBufferUtils.__Global.CloneArray(this.FDigestParamSet);
												}
												else
												{
													if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
													{
														return SBBufferUtils.__Global.CloneArray(this.FEncryptionParamSet);
													}
													else
													{
														return base.GetKeyProp(propID, defaultValue);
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

		/// <summary>
		/// Stores a copy of value in the matching field. Setting any key value or the PARAMSET
		/// recomputes the flags through UpdateKeyState; setting the digest or encryption OID does
		/// not. An unknown OID goes to the base class.
		/// </summary>
		public override void SetKeyProp(byte[] propID, byte[] value)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			{
				this.FP = SBBufferUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
				{
					this.FQ = SBBufferUtils.__Global.CloneArray(value);
					this.UpdateKeyState();
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
					{
						this.FA = SBBufferUtils.__Global.CloneArray(value);
						this.UpdateKeyState();
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
						{
							this.FX = SBBufferUtils.__Global.CloneArray(value);
							this.UpdateKeyState();
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
							{
								this.FY = SBBufferUtils.__Global.CloneArray(value);
								this.UpdateKeyState();
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
								{
									this.FC = SBBufferUtils.__Global.CloneArray(value);
									this.UpdateKeyState();
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
									{
										this.FD = SBBufferUtils.__Global.CloneArray(value);
										this.UpdateKeyState();
									}
									else
									{
										if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
										{
											// The integer is read from offset 0 of value and cast
											// back to uint, the reverse of the cast in GetKeyProp.
											this.FX0 = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
											this.UpdateKeyState();
										}
										else
										{
											if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
											{
												// The OID is stored before LoadParamSet runs. A
												// PARAMSET overwrites any P, Q or A set earlier, so
												// when P is set first and PARAMSET second, the P
												// value from the set wins.
												this.FParamSet = SBBufferUtils.__Global.CloneArray(value);
												this.LoadParamSet(value);
												this.UpdateKeyState();
											}
											else
											{
												if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
												{
													this.FDigestParamSet = SBBufferUtils.__Global.CloneArray(value);
												}
												else
												{
													if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
													{
														this.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(value);
													}
													else
													{
														base.SetKeyProp(propID, value);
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

		/// <summary>
		/// After the algorithm check, compares P, Q, A, X, Y and the three OIDs with the source's
		/// properties. Each step only changes result while it is still true, but the source's
		/// properties are still fetched at every step. Q, A, X and Y have their lengths checked
		/// before their bytes, so two keys whose X are both empty count as equal on X.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey source, bool publicOnly, TElCPParameters parameters = default(TElCPParameters))
		{
			byte[] prop = default(byte[]);
			bool result;
			try
			{
				result = false;
				if (this.Algorithm == source.Algorithm)
				{
					result = true;
					// result was set to true just above, so this branch always takes the
					// comparison path.
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, this.FP != null ? this.FP.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
					if (result)
					{
						result = (this.FQ != null ? this.FQ.Length : 0) == (prop != null ? prop.Length : 0);
					}
					else
					{
						result = false;
					}
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FQ, 0, prop, 0, this.FQ != null ? this.FQ.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
					if (result)
					{
						result = (this.FA != null ? this.FA.Length : 0) == (prop != null ? prop.Length : 0);
					}
					else
					{
						result = false;
					}
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FA, 0, prop, 0, this.FA != null ? this.FA.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, null);
					if (result)
					{
						result = (this.FX != null ? this.FX.Length : 0) == (prop != null ? prop.Length : 0);
					}
					else
					{
						result = false;
					}
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FX, 0, prop, 0, this.FX != null ? this.FX.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, null);
					if (result)
					{
						result = (this.FY != null ? this.FY.Length : 0) == (prop != null ? prop.Length : 0);
					}
					else
					{
						result = false;
					}
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FY, 0, prop, 0, this.FY != null ? this.FY.Length : 0);
					}
					else
					{
						result = false;
					}
					// OIDs are compared by content, so separate copies of the same OID match.
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
					result = result && SBBufferUtils.__Global.CompareContent(prop, this.FParamSet);
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
					result = result && SBBufferUtils.__Global.CompareContent(prop, this.FDigestParamSet);
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
					result = result && SBBufferUtils.__Global.CompareContent(prop, this.FEncryptionParamSet);
				}
			}
			finally
			{
				// Only the array fetched last is still held in prop, and it is released whether or
				// not a comparison threw.
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}

		/// <summary>
		/// Works like Equals but skips X and Y, so two keys match when their P, Q, A and the three
		/// OIDs agree, whatever their public and secret values are.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey source, TElCPParameters parameters = default(TElCPParameters))
		{
			byte[] prop = default(byte[]);
			bool result;
			try
			{
				result = false;
				if (this.Algorithm == source.Algorithm)
				{
					result = true;
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, this.FP != null ? this.FP.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
					if (result)
					{
						result = (this.FQ != null ? this.FQ.Length : 0) == (prop != null ? prop.Length : 0);
					}
					else
					{
						result = false;
					}
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FQ, 0, prop, 0, this.FQ != null ? this.FQ.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
					if (result)
					{
						result = (this.FA != null ? this.FA.Length : 0) == (prop != null ? prop.Length : 0);
					}
					else
					{
						result = false;
					}
					if (result)
					{
						result = SBBufferUtils.__Global.CompareMem(this.FA, 0, prop, 0, this.FA != null ? this.FA.Length : 0);
					}
					else
					{
						result = false;
					}
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
					result = result && SBBufferUtils.__Global.CompareContent(prop, this.FParamSet);
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
					result = result && SBBufferUtils.__Global.CompareContent(prop, this.FDigestParamSet);
					prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
					result = result && SBBufferUtils.__Global.CompareContent(prop, this.FEncryptionParamSet);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}

		/// <summary>
		/// Always returns the single shared meta-class instance.
		/// </summary>
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return GOST341094KeyMetaClass.Instance;
		}

		/// <summary>
		/// Public means P, Q, A and Y are all non-empty, and secret means P, Q, A and X are; null
		/// counts as empty. Example: after Reset, P, Q and A are loaded, so setting only X makes
		/// FSecret true while FPublic stays false until Y is set.
		/// </summary>
		private void UpdateKeyState()
		{
			this.FPublic = (this.FP != null ? this.FP.Length : 0) > 0 && (this.FQ != null ? this.FQ.Length : 0) > 0 && (this.FA != null ? this.FA.Length : 0) > 0 && (this.FY != null ? this.FY.Length : 0) > 0;
			this.FSecret = (this.FP != null ? this.FP.Length : 0) > 0 && (this.FQ != null ? this.FQ.Length : 0) > 0 && (this.FA != null ? this.FA.Length : 0) > 0 && (this.FX != null ? this.FX.Length : 0) > 0;
		}

		/// <summary>
		/// Lets the provider learn the concrete key type and create keys of it without naming the
		/// class.
		/// </summary>
		public sealed class GOST341094KeyMetaClass : TElBuiltInCryptoKey.MetaClass
		{
			internal static readonly GOST341094KeyMetaClass Instance;
			public GOST341094KeyMetaClass() : base()
			{
			}
			public override Type get_ActualType()
			{
				return typeof(TElBuiltInGOST341094CryptoKey);
			}
			static GOST341094KeyMetaClass()
			{
				// Built once in the static constructor and handed out by GetMetaClass.
				Instance = new GOST341094KeyMetaClass();
			}
			/// <summary>
			/// The new key runs Reset, so it starts with the CP_A defaults bound to the given
			/// provider.
			/// </summary>
			public override object @new(TElCustomCryptoProvider provider)
			{
				return new TElBuiltInGOST341094CryptoKey(provider);
			}
		}
	}
}
