/*
 * Holds a GOST R 34.10-94 key for the built-in provider: domain values P, Q and A, public value Y
 * and secret X as byte arrays, plus the OIDs of the parameter, digest and encryption sets. The
 * constructor calls Reset, which loads the CP_A parameter set through LoadParamSet. A new key
 * therefore already has P, Q and A, and Generate can run with no parameters. Properties arrive
 * through SetKeyProp, which recomputes the public and secret flags in UpdateKeyState; Generate
 * applies its parameter list through the same method before deriving X and Y. Import and export
 * move Y and X between caller buffers and the fields through ChangeByteOrder.
 */
using SBCryptoProv;
using System;
using SBConstants;
using SBMath;
using SBGOST341094;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltIn;
using SBUtils;
using SBTypes;

namespace sbx200N
{
	/// <summary>
	/// The two flags are not always derived: ImportPublic, ImportSecret, Generate and ClearSecret
	/// set them directly, while SetKeyProp recomputes them from field lengths.
	/// </summary>
	internal sealed class GostR341094CryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Modulus of the domain values; LoadParamSet sizes it to 64 bytes for the test set and 128
		/// bytes for every other set.
		/// </summary>
		internal byte[] paramP;

		/// <summary>
		/// Second domain value; every built-in parameter set gives it 32 bytes.
		/// </summary>
		internal byte[] paramQ;

		/// <summary>
		/// Third domain value, sized like paramP by LoadParamSet. Generate refuses to run if P, Q
		/// or A is empty.
		/// </summary>
		internal byte[] paramA;

		/// <summary>
		/// Public value in stored order. ImportPublic and ExportPublic pass it through
		/// ChangeByteOrder, while SetKeyProp and GetKeyProp store and return it without that step.
		/// </summary>
		internal byte[] publicY;

		/// <summary>
		/// Secret value, with the same ordering rule as publicY; emptied by ClearSecret and Reset.
		/// </summary>
		internal byte[] secretX;

		/// <summary>
		/// C, D and X0 are read and written in this class only by GetKeyProp, SetKeyProp and Reset;
		/// UpdateKeyState does not look at them.
		/// </summary>
		internal byte[] paramC;

		internal byte[] paramD;

		/// <summary>
		/// SetKeyProp reads this with GetIntegerPropFromBuffer and casts to uint; GetKeyProp casts
		/// it back to int before encoding.
		/// </summary>
		internal uint paramX0;

		/// <summary>
		/// OID of the domain parameter set; Reset sets it to CP_A, and setting it through
		/// SetKeyProp reloads P, Q and A via LoadParamSet.
		/// </summary>
		internal byte[] paramSet;

		/// <summary>
		/// Stored, returned and compared by Equals and Matches, but no other field is derived from
		/// it here.
		/// </summary>
		internal byte[] digestParamSet;

		/// <summary>
		/// Same handling as digestParamSet: stored, returned and compared only.
		/// </summary>
		internal byte[] encryptionParamSet;

		/// <summary>
		/// UpdateKeyState sets this only when P, Q, A and Y are all non-empty; ImportPublic and
		/// Generate set it directly.
		/// </summary>
		internal bool hasPublic;

		/// <summary>
		/// UpdateKeyState sets this only when P, Q, A and X are all non-empty; ClearSecret and
		/// Reset clear it.
		/// </summary>
		internal bool hasSecret;

		/// <summary>
		/// Passes P, Q, A and Y to x, and X only when hasSecret is set, so a key without a secret
		/// never hands its empty secretX over. Generate calls it last, after both flags are true.
		/// </summary>
		internal void NormalizeValues()
		{
			SBCryptoProvBuiltInPKI.__Global.x(this.paramP);
			SBCryptoProvBuiltInPKI.__Global.x(this.paramQ);
			SBCryptoProvBuiltInPKI.__Global.x(this.paramA);
			SBCryptoProvBuiltInPKI.__Global.x(this.publicY);
			if (this.hasSecret)
			{
				SBCryptoProvBuiltInPKI.__Global.x(this.secretX);
			}
		}

		protected internal override bool GetIsPublic()
		{
			return this.hasPublic;
		}

		protected internal override bool GetIsSecret()
		{
			return this.hasSecret;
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
		/// Returns true without inspecting any field.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			return true;
		}

		protected internal override int GetAlgorithm()
		{
			return 29700;
		}

		/// <summary>
		/// No container backs this key; the result is the type's default value, null.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			SBCryptoProv.TElCustomCryptoKeyContainer result = default(SBCryptoProv.TElCustomCryptoKeyContainer);
			return result;
		}

		/// <summary>
		/// Replaces P, Q and A with the built-in values for a known parameter set OID, matched by
		/// content. Each branch sizes the arrays first and then parses hex strings into them with
		/// StringToBinary, passing num as the size. An OID matching none of the eight sets throws
		/// EElCryptoKeyError before any field is touched, so the previous P, Q and A stay in place.
		/// </summary>
		protected internal void LoadParamSet(byte[] paramSetOid)
		{
			int num;
			if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST))
			{
				// The test set uses a 64-byte (512-bit) modulus; every other set uses 128 bytes
				// (1024 bits).
				num = 64;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref this.paramA, ref num);
				// num goes back to 32 before Q because Q's buffer is 32 bytes, shorter than the
				// size used for P and A.
				num = 32;
				SBUtils.__Global.StringToBinary("98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref this.paramQ, ref num);
			}
			else if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A))
			{
				// Same pattern with a 128-byte P and A; the remaining branches differ only in OID
				// and values.
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAFA028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref this.paramQ, ref num);
			}
			else if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_B))
			{
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A103177971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA342ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref this.paramQ, ref num);
			}
			else if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_C))
			{
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB350531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992DD035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A29442598AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref this.paramQ, ref num);
			}
			else if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_D))
			{
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E054E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF12677CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref this.paramQ, ref num);
			}
			else if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHA))
			{
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B03530784B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref this.paramQ, ref num);
			}
			else if (SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHB))
			{
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508408271458C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E89C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAFAEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref this.paramQ, ref num);
			}
			else
			{
				// Last known set; any other OID is rejected here.
				if (!SBUtils.__Global.CompareContent(paramSetOid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHC))
				{
					throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
				}
				num = 128;
				SBUtils.__Global.SetLength(ref this.paramP, num);
				SBUtils.__Global.SetLength(ref this.paramQ, 32);
				SBUtils.__Global.SetLength(ref this.paramA, num);
				SBUtils.__Global.StringToBinary("B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE428051D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A184B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA8902029A1336C631A1D", ref this.paramP, ref num);
				SBUtils.__Global.StringToBinary("3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD5718FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E", ref this.paramA, ref num);
				num = 32;
				SBUtils.__Global.StringToBinary("96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259", ref this.paramQ, ref num);
			}
		}

		/// <summary>
		/// Reset runs here, so a key built through KeyMetaClass.@new also starts with the CP_A
		/// domain values, the default digest and encryption OIDs, and no public or secret value.
		/// </summary>
		public GostR341094CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
		{
			this.Reset();
		}

		/// <summary>
		/// Releases the array fields first so base.Destroy runs last.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.paramQ);
			SBUtils.__Global.ReleaseArray(ref this.paramA);
			SBUtils.__Global.ReleaseArray(ref this.publicY);
			SBUtils.__Global.ReleaseArray(ref this.secretX);
			SBUtils.__Global.ReleaseArray(ref this.paramC);
			SBUtils.__Global.ReleaseArray(ref this.paramD);
			SBUtils.__Global.ReleaseArray(ref this.paramSet);
			SBUtils.__Global.ReleaseArray(ref this.digestParamSet);
			SBUtils.__Global.ReleaseArray(ref this.encryptionParamSet);
			base.Destroy();
		}

		/// <summary>
		/// Checks the requested size against the provider limit and applies parameters. It then
		/// converts P, Q and A to big integers and lets TElGOSTSigner.Generate_Keys produce the
		/// secret and public values, which are written back into secretX and publicY. In the shown
		/// code, bits feeds only the limit check; the key length follows from P.
		/// </summary>
		public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
		{
			// The limit applies only when a provider is attached and its MaxPublicKeySize is
			// positive; zero means no limit. With a limit of 1024, bits 2048 throws and bits 1024
			// passes.
			if ((this.FCryptoProvider != null && this.FCryptoProvider.Options.MaxPublicKeySize > 0) && bits > this.FCryptoProvider.Options.MaxPublicKeySize)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			if (parameters != null)
			{
				// Covers indices 0 to Count-1; for an empty list count is -1 and the body is
				// skipped. Entries go through SetKeyProp in order, so a later entry overrides an
				// earlier one. A parameter set entry reloads P, Q and A before the generation
				// below reads them.
				int count = parameters.Count - 1;
				int num = 0;
				if (num <= count)
				{
					count++;
					do
					{
						this.SetKeyProp(parameters.get_OIDs(num), parameters[num]);
						num++;
					}
					while (num != count);
				}
			}
			// The five big integers are created before the try block so the finally block can
			// destroy each one whether generation succeeds or throws.
			SBMath.TLInt valueP;
			SBMath.__Global.LCreate(out valueP);
			SBMath.TLInt valueQ;
			SBMath.__Global.LCreate(out valueQ);
			SBMath.TLInt valueA;
			SBMath.__Global.LCreate(out valueA);
			SBMath.TLInt publicValue;
			SBMath.__Global.LCreate(out publicValue);
			SBMath.TLInt secretValue;
			SBMath.__Global.LCreate(out secretValue);
			try
			{
				// Catches P, Q or A having been emptied, for example by a parameters entry that
				// set one of them to an empty array.
				if (((this.paramP != null) ? this.paramP.Length : 0) == 0 || ((this.paramQ != null) ? this.paramQ.Length : 0) == 0 || ((this.paramA != null) ? this.paramA.Length : 0) == 0)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
				}
				SBUtils.__Global.PointerToLInt(ref valueP, this.paramP, (this.paramP != null) ? this.paramP.Length : 0);
				SBUtils.__Global.PointerToLInt(ref valueQ, this.paramQ, (this.paramQ != null) ? this.paramQ.Length : 0);
				SBUtils.__Global.PointerToLInt(ref valueA, this.paramA, (this.paramA != null) ? this.paramA.Length : 0);
				// Generate_Keys fills secretValue and publicValue from P, Q and A; O then writes
				// them into the byte fields.
				SBGOST341094.TElGOSTSigner.Generate_Keys(valueP, valueQ, valueA, ref secretValue, ref publicValue);
				SBCryptoProvBuiltInPKI.__Global.O(secretValue, ref this.secretX);
				SBCryptoProvBuiltInPKI.__Global.O(publicValue, ref this.publicY);
				// Set directly rather than through UpdateKeyState, since both values were just
				// produced.
				this.hasSecret = true;
				this.hasPublic = true;
				// Must come after the flags, because NormalizeValues reads hasSecret.
				this.NormalizeValues();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref valueP);
				SBMath.__Global.LDestroy(ref valueQ);
				SBMath.__Global.LDestroy(ref valueA);
				SBMath.__Global.LDestroy(ref publicValue);
				SBMath.__Global.LDestroy(ref secretValue);
			}
		}

		/// <summary>
		/// Returns the key to the state a new instance has: value arrays empty, X0 zero, CP_A
		/// parameters loaded, default digest and encryption OIDs, and both flags false.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref this.paramP, 0);
			SBUtils.__Global.SetLength(ref this.paramQ, 0);
			SBUtils.__Global.SetLength(ref this.paramA, 0);
			SBUtils.__Global.SetLength(ref this.publicY, 0);
			SBUtils.__Global.SetLength(ref this.secretX, 0);
			SBUtils.__Global.SetLength(ref this.paramC, 0);
			SBUtils.__Global.SetLength(ref this.paramD, 0);
			this.paramX0 = 0u;
			this.paramSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			// Fills P, Q and A from the default OID so they agree with paramSet.
			this.LoadParamSet(this.paramSet);
			this.digestParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			this.encryptionParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
			// Cleared after loading, because domain values alone supply neither a public nor a
			// secret value.
			this.hasPublic = false;
			this.hasSecret = false;
		}

		/// <summary>
		/// Copies count bytes from buffer at startIndex into publicY and stores them through
		/// ChangeByteOrder. With count zero, publicY becomes empty and hasPublic keeps whatever
		/// value it had.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			SBUtils.__Global.SetLength(ref this.publicY, count);
			if (count > 0)
			{
				SBUtils.__Global.SBMove(buffer, startIndex, this.publicY, 0, count);
				this.publicY = SBUtils.__Global.ChangeByteOrder(this.publicY);
				// Set directly; UpdateKeyState is not called, so P, Q and A are not checked on
				// import.
				this.hasPublic = true;
			}
		}

		/// <summary>
		/// Same steps as ImportPublic, applied to secretX and hasSecret.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			SBUtils.__Global.SetLength(ref this.secretX, count);
			if (count > 0)
			{
				SBUtils.__Global.SBMove(buffer, startIndex, this.secretX, 0, count);
				this.secretX = SBUtils.__Global.ChangeByteOrder(this.secretX);
				this.hasSecret = true;
			}
		}

		/// <summary>
		/// Uses a size-query protocol. If size is smaller than publicY, only size is updated to the
		/// needed length and buffer is left alone. Otherwise size becomes the exact length, and the
		/// bytes, passed through ChangeByteOrder, go into buffer at startIndex. Example: with a
		/// 128-byte Y, a call with size 0 returns size 128; a second call with size 128 or more
		/// copies 128 bytes.
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] array = null;
			try
			{
				// The temporary holds the reordered bytes and is released in finally whichever
				// branch runs.
				SBUtils.__Global.SetLength(ref array, 0);
				if (size < ((this.publicY != null) ? this.publicY.Length : 0))
				{
					size = ((this.publicY != null) ? this.publicY.Length : 0);
				}
				else
				{
					size = ((this.publicY != null) ? this.publicY.Length : 0);
					array = SBUtils.__Global.ChangeByteOrder(this.publicY);
					// An empty Y skips the copy, and size ends as 0.
					if (((this.publicY != null) ? this.publicY.Length : 0) > 0)
					{
						SBUtils.__Global.SBMove(array, 0, buffer, startIndex, size);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref array);
			}
		}

		/// <summary>
		/// Same protocol as ExportPublic applied to secretX; it does not consult hasSecret, so an
		/// empty secret reports size 0.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] array = null;
			try
			{
				SBUtils.__Global.SetLength(ref array, 0);
				if (size < ((this.secretX != null) ? this.secretX.Length : 0))
				{
					size = ((this.secretX != null) ? this.secretX.Length : 0);
				}
				else
				{
					size = ((this.secretX != null) ? this.secretX.Length : 0);
					array = SBUtils.__Global.ChangeByteOrder(this.secretX);
					if (((this.secretX != null) ? this.secretX.Length : 0) > 0)
					{
						SBUtils.__Global.SBMove(array, 0, buffer, startIndex, size);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref array);
			}
		}

		/// <summary>
		/// Builds a new key on the same provider through the constructor, whose Reset runs first.
		/// It then assigns P, Q, A, Y, X, both flags and the three OIDs through CloneArray.
		/// paramSet is assigned directly, so LoadParamSet does not run again and P, Q and A come
		/// from this key.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			return new GostR341094CryptoKey(this.FCryptoProvider)
			{
				paramP = SBUtils.__Global.CloneArray(this.paramP),
				paramQ = SBUtils.__Global.CloneArray(this.paramQ),
				paramA = SBUtils.__Global.CloneArray(this.paramA),
				publicY = SBUtils.__Global.CloneArray(this.publicY),
				secretX = SBUtils.__Global.CloneArray(this.secretX),
				hasSecret = this.hasSecret,
				hasPublic = this.hasPublic,
				paramSet = SBUtils.__Global.CloneArray(this.paramSet),
				digestParamSet = SBUtils.__Global.CloneArray(this.digestParamSet),
				encryptionParamSet = SBUtils.__Global.CloneArray(this.encryptionParamSet)
			};
		}

		/// <summary>
		/// Clones the whole key and calls ClearSecret on the new one. The source keeps its secret,
		/// while the result holds P, Q, A, Y and the OIDs with hasSecret false.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
		{
			SBCryptoProv.TElCustomCryptoKey tElCustomCryptoKey = this.Clone(parameters);
			(tElCustomCryptoKey as GostR341094CryptoKey).ClearSecret();
			return tElCustomCryptoKey;
		}

		/// <summary>
		/// Goes through Reset, so besides Y it also drops X, C, D, X0 and any custom domain values,
		/// then loads CP_A again.
		/// </summary>
		public override void ClearPublic()
		{
			this.Reset();
		}

		/// <summary>
		/// secretX becomes an empty array rather than null; P, Q, A, Y and hasPublic are left as
		/// they are.
		/// </summary>
		public override void ClearSecret()
		{
			this.secretX = SBUtils.__Global.EmptyArray();
			this.hasSecret = false;
		}

		/// <summary>
		/// Matches propId by content against the GOST R 34.10-94 property IDs and returns the
		/// matching field through CloneArray; X0 is encoded with GetBufferFromInteger. Unknown IDs
		/// go to the base class together with defaultValue; the IDs handled here ignore it.
		/// </summary>
		public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null)
		{
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			{
				return SBUtils.__Global.CloneArray(this.paramP);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
			{
				return SBUtils.__Global.CloneArray(this.paramQ);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
			{
				return SBUtils.__Global.CloneArray(this.paramA);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
			{
				return SBUtils.__Global.CloneArray(this.secretX);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
			{
				return SBUtils.__Global.CloneArray(this.publicY);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
			{
				return SBUtils.__Global.CloneArray(this.paramC);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
			{
				return SBUtils.__Global.CloneArray(this.paramD);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
			{
				return SBCryptoProvUtils.__Global.GetBufferFromInteger((int)this.paramX0);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				return SBUtils.__Global.CloneArray(this.paramSet);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
			{
				return SBUtils.__Global.CloneArray(this.digestParamSet);
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
			{
				return SBUtils.__Global.CloneArray(this.encryptionParamSet);
			}
			return base.GetKeyProp(propId, defaultValue);
		}

		/// <summary>
		/// Counterpart of GetKeyProp. Every value-bearing property calls UpdateKeyState afterwards
		/// so the flags follow the new lengths. The digest and encryption OIDs return without it
		/// because they do not enter the flags. Unknown IDs go to the base class.
		/// </summary>
		public override void SetKeyProp(byte[] propId, byte[] value)
		{
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			{
				this.paramP = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
			{
				this.paramQ = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
			{
				this.paramA = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
			{
				this.secretX = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
			{
				this.publicY = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
			{
				this.paramC = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
			{
				this.paramD = SBUtils.__Global.CloneArray(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
			{
				this.paramX0 = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				// LoadParamSet replaces P, Q and A, discarding any set earlier. In Generate's
				// parameter list an explicit P after the set therefore wins, while one before it
				// is overwritten.
				this.paramSet = SBUtils.__Global.CloneArray(value);
				this.LoadParamSet(value);
				this.UpdateKeyState();
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
			{
				this.digestParamSet = SBUtils.__Global.CloneArray(value);
				return;
			}
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
			{
				this.encryptionParamSet = SBUtils.__Global.CloneArray(value);
				return;
			}
			base.SetKeyProp(propId, value);
		}

		/// <summary>
		/// Returns false at once if the Algorithm values differ. Otherwise it fetches each property
		/// from source through GetKeyProp and ANDs the comparisons: P, Q, A, X and Y byte by byte
		/// with CompareMem, then the three OIDs by content. Once result is false, &amp;&amp; skips
		/// the later comparisons, though GetKeyProp is still called for each. Example: two keys
		/// generated from the same parameter set differ here in X and Y.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] array = default(byte[]);
			bool result;
			try
			{
				result = false;
				if (this.Algorithm == source.Algorithm)
				{
					result = true;
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
					result = (result && SBUtils.__Global.CompareMem(this.paramP, 0, array, 0, (this.paramP != null) ? this.paramP.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
					result = (result && ((this.paramQ != null) ? this.paramQ.Length : 0) == ((array != null) ? array.Length : 0) && SBUtils.__Global.CompareMem(this.paramQ, 0, array, 0, (this.paramQ != null) ? this.paramQ.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
					result = (result && ((this.paramA != null) ? this.paramA.Length : 0) == ((array != null) ? array.Length : 0) && SBUtils.__Global.CompareMem(this.paramA, 0, array, 0, (this.paramA != null) ? this.paramA.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, null);
					result = (result && ((this.secretX != null) ? this.secretX.Length : 0) == ((array != null) ? array.Length : 0) && SBUtils.__Global.CompareMem(this.secretX, 0, array, 0, (this.secretX != null) ? this.secretX.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, null);
					result = (result && ((this.publicY != null) ? this.publicY.Length : 0) == ((array != null) ? array.Length : 0) && SBUtils.__Global.CompareMem(this.publicY, 0, array, 0, (this.publicY != null) ? this.publicY.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
					result = (result && SBUtils.__Global.CompareContent(array, this.paramSet));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
					result = (result && SBUtils.__Global.CompareContent(array, this.digestParamSet));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
					result = (result && SBUtils.__Global.CompareContent(array, this.encryptionParamSet));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref array);
			}
			return result;
		}

		/// <summary>
		/// Same checks as Equals without X and Y, so only domain values and OIDs count. A key
		/// matches its ClonePublic copy, and two keys generated from the same parameter set match
		/// each other.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] array = default(byte[]);
			bool result;
			try
			{
				result = false;
				if (this.Algorithm == source.Algorithm)
				{
					result = true;
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
					result = (result && SBUtils.__Global.CompareMem(this.paramP, 0, array, 0, (this.paramP != null) ? this.paramP.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
					result = (result && ((this.paramQ != null) ? this.paramQ.Length : 0) == ((array != null) ? array.Length : 0) && SBUtils.__Global.CompareMem(this.paramQ, 0, array, 0, (this.paramQ != null) ? this.paramQ.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
					result = (result && ((this.paramA != null) ? this.paramA.Length : 0) == ((array != null) ? array.Length : 0) && SBUtils.__Global.CompareMem(this.paramA, 0, array, 0, (this.paramA != null) ? this.paramA.Length : 0));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
					result = (result && SBUtils.__Global.CompareContent(array, this.paramSet));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
					result = (result && SBUtils.__Global.CompareContent(array, this.digestParamSet));
					array = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
					result = (result && SBUtils.__Global.CompareContent(array, this.encryptionParamSet));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref array);
			}
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			// Returns the shared singleton built in KeyMetaClass's static constructor.
			return GostR341094CryptoKey.KeyMetaClass.Instance;
		}

		/// <summary>
		/// Derives both flags from array lengths alone: public needs P, Q, A and Y non-empty, and
		/// secret needs P, Q, A and X. Example: on a fresh key, which holds the CP_A values,
		/// setting only X makes hasSecret true and leaves hasPublic false.
		/// </summary>
		private void UpdateKeyState()
		{
			this.hasPublic = (((this.paramP != null) ? this.paramP.Length : 0) > 0 && ((this.paramQ != null) ? this.paramQ.Length : 0) > 0 && ((this.paramA != null) ? this.paramA.Length : 0) > 0 && ((this.publicY != null) ? this.publicY.Length : 0) > 0);
			this.hasSecret = (((this.paramP != null) ? this.paramP.Length : 0) > 0 && ((this.paramQ != null) ? this.paramQ.Length : 0) > 0 && ((this.paramA != null) ? this.paramA.Length : 0) > 0 && ((this.secretX != null) ? this.secretX.Length : 0) > 0);
		}

		public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Single shared instance, created in the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			internal static readonly GostR341094CryptoKey.KeyMetaClass Instance;

			public override Type get_ActualType()
			{
				return typeof(GostR341094CryptoKey);
			}

			static KeyMetaClass()
			{
				GostR341094CryptoKey.KeyMetaClass.Instance = new GostR341094CryptoKey.KeyMetaClass();
			}

			/// <summary>
			/// The constructor's Reset gives the new key the default CP_A parameters and no public
			/// or secret value.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
			{
				return new GostR341094CryptoKey(provider);
			}
		}
	}
}
