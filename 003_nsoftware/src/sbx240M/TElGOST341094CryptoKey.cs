/*
 * Holds a key for the SBGOST341094 scheme as byte arrays: the domain values P, Q and A, the public
 * value Y, the secret value X, and three parameter-set OIDs. Reset and LoadParamSet fill P, Q and
 * A from a fixed table keyed by parameter-set OID, so a new key already has usable domain values.
 * Generate, Import, and SetKeyProp then supply X and Y. Each change passes through UpdateKeyState
 * or sets FPublic and FSecret directly, and these flags drive GetIsPublic and GetIsSecret. Export,
 * Clone, GetKeyProp, Equals and Matches read the same fields back, and the nested Meta class lets
 * the provider create instances by type.
 */
using System;
using SBBufferUtils = nsoftware.SecureBlackbox.SBBufferUtils;
using SBConstants = nsoftware.SecureBlackbox.SBConstants;
using SBCryptoProvBuiltIn = nsoftware.SecureBlackbox.SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInPKI = nsoftware.SecureBlackbox.SBCryptoProvBuiltInPKI;
using SBCryptoProvUtils = nsoftware.SecureBlackbox.SBCryptoProvUtils;
using SBGOST341094 = nsoftware.SecureBlackbox.SBGOST341094;
using SBMath = nsoftware.SecureBlackbox.SBMath;
using SBTypes = nsoftware.SecureBlackbox.SBTypes;
using SBUtils = nsoftware.SecureBlackbox.SBUtils;

namespace sbx240M
{
	using SBCryptoProv = nsoftware.SecureBlackbox.SBCryptoProv;
	
	// Gost Key
	internal sealed class TElGOST341094CryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		// domain parameters and public value
		internal byte[] FP; /* BigInt */
		/// <summary>
		/// P, Q and A are the domain values. LoadParamSet writes them from its table, or callers
		/// set them one at a time through SetKeyProp. UpdateKeyState needs all three to be
		/// non-empty before either flag can be true.
		/// </summary>
		internal byte[] FQ; /* BigInt */
		internal byte[] FA; /* BigInt */
		/// <summary>
		/// Y is the public value and X the secret value. Both are stored in the reverse byte order
		/// of what ImportPublic, ImportSecret, ExportPublic and ExportSecret exchange with callers.
		/// </summary>
		internal byte[] FY; /* BigInt */
		
		// private value and generation parameters
		internal byte[] FX; /* BigInt */
		/// <summary>
		/// C, D and X0 are stored and returned through the key-property methods and cleared by
		/// Reset; no computation in this class uses them.
		/// </summary>
		internal byte[] FC; /* BigInt */
		internal byte[] FD; /* BigInt */
		internal uint FX0;
		
		// parameter sets and state
		internal byte[] FParamSet;
		/// <summary>
		/// The digest and encryption parameter-set OIDs are only stored and compared; unlike
		/// FParamSet, setting them loads nothing.
		/// </summary>
		internal byte[] FDigestParamSet;
		internal byte[] FEncryptionParamSet;
		/// <summary>
		/// Cached results of UpdateKeyState, or flags set directly by Generate, Import, ClearSecret
		/// and Reset; reads of IsPublic and IsSecret return these without rechecking the arrays.
		/// </summary>
		internal bool FPublic;
		internal bool FSecret;
		
		/// <summary>
		/// Passes each stored value to the helper G in turn. X is included only when FSecret is
		/// set, so callers must set the flags before calling this, as Generate does.
		/// </summary>
		internal void NormalizeValues()
		{
			SBCryptoProvBuiltInPKI.__Global.G(this.FP);
			SBCryptoProvBuiltInPKI.__Global.G(this.FQ);
			SBCryptoProvBuiltInPKI.__Global.G(this.FA);
			SBCryptoProvBuiltInPKI.__Global.G(this.FY);
			if (this.FSecret)
				SBCryptoProvBuiltInPKI.__Global.G(this.FX);
		}
		
		protected internal override bool GetIsPublic()
		{
			return this.FPublic;
		}
		
		protected internal override bool GetIsSecret()
		{
			return this.FSecret;
		}
		
		protected internal override bool GetIsExportable()
		{
			return true;
		}
		
		protected internal override bool GetIsPersistent()
		{
			return false;
		}
		
		/// <summary>
		/// Reports true whatever is loaded; use IsPublic and IsSecret to learn whether Y or X is
		/// present.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			return true;
		}
		
		/// <summary>
		/// Equals and Matches compare this value first and return false on a mismatch before
		/// reading any key property.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			return 29700;
		}
		
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}
		
		/// <summary>
		/// Picks the P, Q and A values for a known parameter-set OID. An unknown OID throws before
		/// any array is touched, so P, Q and A keep their old values in that case. X and Y are
		/// never cleared here.
		/// </summary>
		protected internal void LoadParamSet(byte[] paramSet)
		{
			// size is passed by reference to StringToBinary, so it is set again before each array
			// whose length differs. P and A get 64 bytes for the test set and 128 bytes for the
			// others; Q is always 32.
			int size = 0;
			if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST))
			{
				size = 64;
				SBUtils.__Global.SetLength(ref this.FP, size);
				SBUtils.__Global.SetLength(ref this.FQ, 32);
				SBUtils.__Global.SetLength(ref this.FA, size);
				SBBufferUtils.__Global.StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref this.FP, ref size);
				SBBufferUtils.__Global.StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref this.FA, ref size);
				// Resets size to Q's 32-byte length, because the earlier calls used it for the
				// longer P and A buffers.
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
											// No branch matched, so the OID is not in the table.
											// Reset relies on CP_A being present so that this
											// throw cannot occur there.
											throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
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
		/// Reset runs here, so every new key starts with the CP_A domain values loaded and no X or
		/// Y.
		/// </summary>
		public TElGOST341094CryptoKey(SBCryptoProv.TElCustomCryptoProvider a) : base(a)
		{
			this.Reset();
		}
		
		/// <summary>
		/// Releases the owned arrays before handing off to the base class teardown.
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
		/// Public means P, Q, A and Y are all non-empty; secret means P, Q, A and X are all
		/// non-empty. For example, a key with only X set after Reset counts as secret, because
		/// Reset already filled P, Q and A.
		/// </summary>
		private void UpdateKeyState()
		{
			this.FPublic = ((this.FP is not null && ((Array)this.FP).Length > 0) && ((this.FQ is not null) && ((Array)this.FQ).Length > 0)) && ((this.FA is not null) && ((Array)this.FA).Length > 0) && ((this.FY is not null) && ((Array)this.FY).Length > 0);
			this.FSecret = ((this.FP is not null && ((Array)this.FP).Length > 0) && ((this.FQ is not null) && ((Array)this.FQ).Length > 0)) && ((this.FA is not null) && ((Array)this.FA).Length > 0) && ((this.FX is not null) && ((Array)this.FX).Length > 0);
		}
		
		/// <summary>
		/// Generates a new X and Y from the P, Q and A already held. a is checked against the
		/// provider's MaxPublicKeySize only when that limit is positive.
		/// </summary>
		public override void Generate(int a, SBCryptoProv.TElCPParameters b = default, SBTypes.TSBProgressFunc d = default, object f = default)
		{
			if (base.FCryptoProvider is not null && base.FCryptoProvider.Options.MaxPublicKeySize > 0 && a > base.FCryptoProvider.Options.MaxPublicKeySize)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");

			// Each entry in b goes through SetKeyProp in order, so a PARAMSET entry reloads P, Q
			// and A before generation. A later entry for the same property overrides an earlier
			// one.
			if (b is not null)
			{
				var last = b.Count - 1;
				for (int i = 0; i <= last; i++)
					this.SetKeyProp(b.get_OIDs(i), b[i]);
			}

			// These big-integer temporaries are created before the try block and destroyed in the
			// finally block, so they are freed whether generation succeeds or throws.
			SBMath.TLInt lp;
			SBMath.__Global.LCreate(out lp);
			SBMath.TLInt la;
			SBMath.__Global.LCreate(out la);
			SBMath.TLInt lq;
			SBMath.__Global.LCreate(out lq);
			SBMath.TLInt ly;
			SBMath.__Global.LCreate(out ly);
			SBMath.TLInt lx;
			SBMath.__Global.LCreate(out lx);
			try
			{
				// Domain values can be emptied through SetKeyProp, so generation refuses to run
				// without all three.
				if ((this.FP is null || ((Array)this.FP).Length == 0) || (this.FQ is null || ((Array)this.FQ).Length == 0) || (this.FA is null || ((Array)this.FA).Length == 0))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");

				// Each length argument falls back to 0 for a null array; the check above already
				// makes these arrays non-empty here.
				SBMath.__Global.PointerToLInt(ref lp, this.FP, this.FP is not null ? ((Array)this.FP).Length : 0);
				SBMath.__Global.PointerToLInt(ref lq, this.FQ, this.FQ is not null ? ((Array)this.FQ).Length : 0);
				SBMath.__Global.PointerToLInt(ref la, this.FA, this.FA is not null ? ((Array)this.FA).Length : 0);
				SBGOST341094.TElGOSTSigner.Generate_Keys(lp, lq, la, ref lx, ref ly);
				// The results are written back with the helper k into X and Y, replacing any
				// values previously imported.
				SBCryptoProvBuiltInPKI.__Global.k(lx, ref this.FX);
				SBCryptoProvBuiltInPKI.__Global.k(ly, ref this.FY);
				// The flags are set before NormalizeValues because that method processes X only
				// when FSecret is true.
				this.FSecret = true;
				this.FPublic = true;
				NormalizeValues();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref lq);
				SBMath.__Global.LDestroy(ref la);
				SBMath.__Global.LDestroy(ref ly);
				SBMath.__Global.LDestroy(ref lx);
			}
		}
		
		/// <summary>
		/// Empties every value, then loads the CP_A domain values and the default digest and
		/// encryption OIDs. The flags end as false because X and Y are empty.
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
			// FParamSet must stay in step with the values LoadParamSet writes, because GetKeyProp,
			// Equals and Matches report and compare this OID.
			this.FParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			this.LoadParamSet(this.FParamSet);
			this.FDigestParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			this.FEncryptionParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
			this.FPublic = false;
			this.FSecret = false;
		}
		
		/// <summary>
		/// Copies d bytes starting at offset b into Y, then reverses their order. When d is 0, Y
		/// becomes empty but FPublic keeps its previous value. The domain values are left as they
		/// are, so they must already match the imported Y.
		/// </summary>
		public override void ImportPublic(byte[] a, int b, int d, SBCryptoProv.TElCPParameters f = default)
		{
			SBUtils.__Global.SetLength(ref this.FY, d);
			if (d > 0)
			{
				SBBufferUtils.__Global.SBMove(a, b, this.FY, 0, d);
				this.FY = SBBufferUtils.__Global.GetReverseByteArray(this.FY);
				this.FPublic = true;
			}
		}

		/// <summary>
		/// Works the same way as ImportPublic but for X. With d equal to 0, X is emptied and
		/// FSecret is left unchanged.
		/// </summary>
		public override void ImportSecret(byte[] a, int b, int d, SBCryptoProv.TElCPParameters f = default)
		{
			SBUtils.__Global.SetLength(ref this.FX, d);
			if (d > 0)
			{
				SBBufferUtils.__Global.SBMove(a, b, this.FX, 0, d);
				this.FX = SBBufferUtils.__Global.GetReverseByteArray(this.FX);
				this.FSecret = true;
			}
		}
		
		/// <summary>
		/// d is the capacity on input and the byte count on output. When d is smaller than Y, only
		/// the required length is returned and nothing is copied; for example, d = 0 with a
		/// 128-byte Y returns d = 128. Otherwise the bytes are reversed back to the order
		/// ImportPublic accepted and written into a at offset b.
		/// </summary>
		public override void ExportPublic(ref byte[] a, int b, ref int d, SBCryptoProv.TElCPParameters f = default)
		{
			byte[] reversed = default;
			try
			{
				SBUtils.__Global.SetLength(ref reversed, 0);
				if (d < (this.FY is not null ? ((Array)this.FY).Length : 0))
				{
					d = (this.FY is not null ? ((Array)this.FY).Length : 0);
					return;
				}
				d = (this.FY is not null ? ((Array)this.FY).Length : 0);
				reversed = SBBufferUtils.__Global.GetReverseByteArray(this.FY);
				// With an empty Y, d is set to 0 and a is left untouched.
				if ((this.FY is not null ? ((Array)this.FY).Length : 0) > 0)
					SBBufferUtils.__Global.SBMove(reversed, 0, a, b, d);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref reversed);
			}
		}
		
		/// <summary>
		/// Uses the same size-query rules as ExportPublic, applied to X. The reversed copy is a
		/// temporary and is released in the finally block on every path.
		/// </summary>
		public override void ExportSecret(ref byte[] a, int b, ref int d, SBCryptoProv.TElCPParameters f = default)
		{
			byte[] reversed = default;
			try
			{
				SBUtils.__Global.SetLength(ref reversed, 0);
				if (d < (this.FX is not null ? ((Array)this.FX).Length : 0))
				{
					d = (this.FX is not null ? ((Array)this.FX).Length : 0);
					return;
				}
				d = (this.FX is not null ? ((Array)this.FX).Length : 0);
				reversed = SBBufferUtils.__Global.GetReverseByteArray(this.FX);
				if ((this.FX is not null ? ((Array)this.FX).Length : 0) > 0)
					SBBufferUtils.__Global.SBMove(reversed, 0, a, b, d);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref reversed);
			}
		}
		
		/// <summary>
		/// The copy gets its own arrays for P, Q, A, Y, X and the three OIDs, plus both flags. C, D
		/// and X0 stay at the empty values the constructor's Reset gave the new key.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters a = default)
		{
			TElGOST341094CryptoKey copy;
			copy = new TElGOST341094CryptoKey(this.FCryptoProvider);
			copy.FP = SBBufferUtils.__Global.CloneArray(this.FP);
			copy.FQ = SBBufferUtils.__Global.CloneArray(this.FQ);
			copy.FA = SBBufferUtils.__Global.CloneArray(this.FA);
			copy.FY = SBBufferUtils.__Global.CloneArray(this.FY);
			copy.FX = SBBufferUtils.__Global.CloneArray(this.FX);
			copy.FSecret = this.FSecret;
			copy.FPublic = this.FPublic;
			copy.FParamSet = SBBufferUtils.__Global.CloneArray(this.FParamSet);
			copy.FDigestParamSet = SBBufferUtils.__Global.CloneArray(this.FDigestParamSet);
			copy.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(this.FEncryptionParamSet);
			return copy;
		}
		
		/// <summary>
		/// Clone always creates this class, so the cast cannot yield null. Clearing the secret on
		/// the copy leaves this key's X intact.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters a = default)
		{
			TElGOST341094CryptoKey copy;
			SBCryptoProv.TElCustomCryptoKey result;
			result = this.Clone(a);
			copy = result as TElGOST341094CryptoKey;
			copy.ClearSecret();
			return result;
		}
		
		/// <summary>
		/// Goes through Reset, so the secret value and any custom domain values are dropped as
		/// well, and the CP_A defaults are loaded again.
		/// </summary>
		public override void ClearPublic()
		{
			this.Reset();
		}
		
		/// <summary>
		/// Only X and FSecret change; P, Q, A, Y and FPublic stay as they are.
		/// </summary>
		public override void ClearSecret()
		{
			this.FX = SBUtils.__Global.EmptyArray();
			this.FSecret = false;
		}
		
		/// <summary>
		/// Returns a copy of the matching value, so callers cannot change the key's arrays through
		/// the result. X0 is returned as an integer buffer, and unknown property OIDs go to the
		/// base class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] a, byte[] b = default)
		{
			if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
				return SBBufferUtils.__Global.CloneArray(this.FP);
			else
			{
				if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
					return SBBufferUtils.__Global.CloneArray(this.FQ);
				else
				{
					if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
						return SBBufferUtils.__Global.CloneArray(this.FA);
					else
					{
						if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
							return SBBufferUtils.__Global.CloneArray(this.FX);
						else
						{
							if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
								return SBBufferUtils.__Global.CloneArray(this.FY);
							else
							{
								if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
									return SBBufferUtils.__Global.CloneArray(this.FC);
								else
								{
									if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
										return SBBufferUtils.__Global.CloneArray(this.FD);
									else
									{
										if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
											return SBCryptoProvUtils.__Global.GetBufferFromInteger((int) this.FX0);
										else
										{
											if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
												return SBBufferUtils.__Global.CloneArray(this.FParamSet);
											else
											{
												if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
													return SBBufferUtils.__Global.CloneArray(this.FDigestParamSet);
												else
												{
													if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
														return SBBufferUtils.__Global.CloneArray(this.FEncryptionParamSet);
													else
														return base.GetKeyProp(a, b);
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
		/// Stores a copy of b so that later changes to the caller's buffer do not reach the key.
		/// Value properties re-derive both flags, so, for example, setting an empty Y clears
		/// FPublic.
		/// </summary>
		public override void SetKeyProp(byte[] a, byte[] b)
		{
			if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			{
				this.FP = SBBufferUtils.__Global.CloneArray(b);
				this.UpdateKeyState();
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
				{
					this.FQ = SBBufferUtils.__Global.CloneArray(b);
					this.UpdateKeyState();
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
					{
						this.FA = SBBufferUtils.__Global.CloneArray(b);
						this.UpdateKeyState();
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
						{
							this.FX = SBBufferUtils.__Global.CloneArray(b);
							this.UpdateKeyState();
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
							{
								this.FY = SBBufferUtils.__Global.CloneArray(b);
								this.UpdateKeyState();
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
								{
									this.FC = SBBufferUtils.__Global.CloneArray(b);
									this.UpdateKeyState();
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
									{
										this.FD = SBBufferUtils.__Global.CloneArray(b);
										this.UpdateKeyState();
									}
									else
									{
										if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
										{
											// X0 is read from b starting at offset 0 and stored as
											// unsigned.
											this.FX0 = (uint) SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(b, 0);
											this.UpdateKeyState();
										}
										else
										{
											// FParamSet is assigned before LoadParamSet runs, so
											// after an unknown OID it holds the new OID while P, Q
											// and A keep their previous values.
											if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
											{
												this.FParamSet = SBBufferUtils.__Global.CloneArray(b);
												this.LoadParamSet(b);
												this.UpdateKeyState();
											}
											else
											{
												// Digest and encryption OIDs do not affect the
												// flags, so UpdateKeyState is not called for them.
												if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
													this.FDigestParamSet = SBBufferUtils.__Global.CloneArray(b);
												else
												{
													if (SBBufferUtils.__Global.CompareContent(a, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
														this.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(b);
													else
														base.SetKeyProp(a, b);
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
		/// Reads each property from a through GetKeyProp, so a can be any key class that answers
		/// these property OIDs. The values compared are P, Q, A, X, Y and the three parameter-set
		/// OIDs. Once result becomes false, the &amp;&amp; stops the remaining comparisons, though
		/// every GetKeyProp call still runs.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey a, bool b, SBCryptoProv.TElCPParameters d = default)
		{
			bool result;
			byte[] prop = default;
			try
			{
				result = false;
				if (this.Algorithm != a.Algorithm)
					return result;
				result = true;
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P);
				// For P, only this key's length is compared, with no separate length-equality test
				// like the ones on the lines that follow.
				result = result && SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, this.FP is not null ? ((Array)this.FP).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q);
				result = result && (this.FQ is not null ? ((Array)this.FQ).Length : 0) == (prop is not null ? ((Array)prop).Length : 0) && SBBufferUtils.__Global.CompareMem(this.FQ, 0, prop, 0, this.FQ is not null ? ((Array)this.FQ).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A);
				result = result && (this.FA is not null ? ((Array)this.FA).Length : 0) == (prop is not null ? ((Array)prop).Length : 0) && SBBufferUtils.__Global.CompareMem(this.FA, 0, prop, 0, this.FA is not null ? ((Array)this.FA).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X);
				result = result && (this.FX is not null ? ((Array)this.FX).Length : 0) == (prop is not null ? ((Array)prop).Length : 0) && SBBufferUtils.__Global.CompareMem(this.FX, 0, prop, 0, this.FX is not null ? ((Array)this.FX).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y);
				result = result && (this.FY is not null ? ((Array)this.FY).Length : 0) == (prop is not null ? ((Array)prop).Length : 0) && SBBufferUtils.__Global.CompareMem(this.FY, 0, prop, 0, this.FY is not null ? ((Array)this.FY).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET);
				result = result && SBBufferUtils.__Global.CompareContent(prop, this.FParamSet);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
				result = result && SBBufferUtils.__Global.CompareContent(prop, this.FDigestParamSet);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
				result = result && SBBufferUtils.__Global.CompareContent(prop, this.FEncryptionParamSet);
				return result;
			}
			finally
			{
				// prop is replaced at each step and released only here, once, after the last
				// property read.
				SBUtils.__Global.ReleaseArray(ref prop);
			}
		}
		
		/// <summary>
		/// Checks the same domain values and parameter-set OIDs as Equals, but not X or Y. Two keys
		/// with different key pairs therefore match when they share P, Q, A and all three OIDs.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey a, SBCryptoProv.TElCPParameters b = default)
		{
			bool result;
			byte[] prop = default;
			try
			{
				result = false;
				if (this.Algorithm != a.Algorithm)
					return result;

				result = true;
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P);
				result = result && SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, this.FP is not null ? ((Array)this.FP).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q);
				result = result && (this.FQ is not null ? ((Array)this.FQ).Length : 0) == (prop is not null ? ((Array)prop).Length : 0) && SBBufferUtils.__Global.CompareMem(this.FQ, 0, prop, 0, this.FQ is not null ? ((Array)this.FQ).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A);
				result = result && (this.FA is not null ? ((Array)this.FA).Length : 0) == (prop is not null ? ((Array)prop).Length : 0) && SBBufferUtils.__Global.CompareMem(this.FA, 0, prop, 0, this.FA is not null ? ((Array)this.FA).Length : 0);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET);
				result = result && SBBufferUtils.__Global.CompareContent(prop, this.FParamSet);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
				result = result && SBBufferUtils.__Global.CompareContent(prop, this.FDigestParamSet);
				prop = a.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
				result = result && SBBufferUtils.__Global.CompareContent(prop, this.FEncryptionParamSet);
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref prop);
			}
		}
		
		/// <summary>
		/// Factory used by the provider: it reports this key class as its type and creates
		/// instances bound to a given provider.
		/// </summary>
		public sealed class Meta : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			public Meta() : base()
			{
			}
			
			public override Type get_ActualType()
			{
				return typeof(TElGOST341094CryptoKey);
			}
			
			/// <summary>
			/// One shared instance, returned by GetMetaClass for every key of this class.
			/// </summary>
			internal static readonly TElGOST341094CryptoKey.Meta Instance = new TElGOST341094CryptoKey.Meta();
			public override object @new(SBCryptoProv.TElCustomCryptoProvider a)
			{
				return new TElGOST341094CryptoKey(a);
			}
		}

		// meta
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElGOST341094CryptoKey.Meta.Instance;
		}
	}
}
