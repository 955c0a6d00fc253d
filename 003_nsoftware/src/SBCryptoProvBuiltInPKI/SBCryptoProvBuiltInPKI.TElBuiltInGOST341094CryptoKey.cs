/*
 * Holds a GOST R 34.10-94 key: the domain parameters p, q and a, the secret value x, the public
 * value y, and the OIDs of the signature, digest and encryption parameter sets. The constructor
 * runs Reset, which selects a default parameter set and loads its built-in p, q and a from hex
 * constants, so Generate can derive x and y with no further setup. SetKeyProp can pick another
 * parameter set or replace single values, and GetKeyProp hands out copies of them. Import and
 * Export move x and y in and out with their byte order reversed. Two flags record whether the
 * public and secret parts are usable, and the nested MetaClass lets the provider create instances.
 */
namespace SBCryptoProvBuiltInPKI {
	using System;
	using SBCryptoProv;
	using SBCryptoProvBuiltIn;
	using SBUtils;
	using SBMath;
	using SBGOST341094;
	using SBCryptoProvUtils;
	using SBBufferUtils;
	using SBConstants;
	using SBTypes;
	using static SBUtils.__Global;
	using static SBMath.__Global;
	using static SBBufferUtils.__Global;
	using static SBConstants.__Global;
	using static SBCryptoProv.__Global;
	using static SBCryptoProvUtils.__Global;
	using static SBCryptoProvBuiltInPKI.__Global;
	
	internal class TElBuiltInGOST341094CryptoKey : TElBuiltInCryptoKey
	{
		
		/// <summary>
		/// p, set by LoadParamset or SetKeyProp; one of the three domain parameters that both key
		/// flags require.
		/// </summary>
		internal byte[] PrimeModulus;
		
		internal byte[] SubgroupOrder;
		
		internal byte[] Generator;
		
		/// <summary>
		/// y. Import and Export reverse its bytes, so the stored order is the reverse of the order
		/// in caller buffers.
		/// </summary>
		internal byte[] PublicValue;
		
		internal byte[] SecretValue;
		
		/// <summary>
		/// ParamC, ParamD and X0Value are only stored and returned through key properties; the
		/// shown code uses none of them in key generation.
		/// </summary>
		internal byte[] ParamC;
		
		internal byte[] ParamD;
		
		internal uint X0Value;
		
		/// <summary>
		/// OID of the selected signature parameter set; Reset and SetKeyProp keep p, q and a in
		/// step with it through LoadParamset.
		/// </summary>
		internal byte[] FParamSet;
		
		internal byte[] FDigestParamSet;
		
		internal byte[] FEncryptionParamSet;
		
		/// <summary>
		/// Recomputed by UpdateKeyFlags, set by Generate and Import, and cleared by Reset and
		/// ClearSecret.
		/// </summary>
		internal bool FPublicKey;
		
		internal bool FSecretKey;
		
		/// <summary>
		/// Treats a null array as length 0, so Equals and Matches see null and empty arrays as the
		/// same length.
		/// </summary>
		private static int LengthOf(byte[] Data) {
			return (Data != null) ? Data.Length : 0;
		}
		
		/// <summary>
		/// Passes each big number to TrimParam after generation. SecretValue is only passed when a
		/// secret is held.
		/// </summary>
		internal void TrimParams() {
			TrimParam(PrimeModulus);
			TrimParam(SubgroupOrder);
			TrimParam(Generator);
			TrimParam(PublicValue);
			if (FSecretKey) {
				TrimParam(SecretValue);
			}
		}
		
		protected internal override bool GetIsPublic() {
			bool Result = FPublicKey;
			return Result;
		}
		
		protected internal override bool GetIsSecret() {
			bool Result = FSecretKey;
			return Result;
		}
		
		/// <summary>
		/// Fixed answers: every key of this class reports itself exportable, valid and not
		/// persistent, whatever its contents.
		/// </summary>
		protected internal override bool GetIsExportable() {
			bool Result = true;
			return Result;
		}
		
		protected internal override bool GetIsPersistent() {
			bool Result = false;
			return Result;
		}
		
		protected internal override bool GetIsValid() {
			bool Result = true;
			return Result;
		}
		
		protected internal override int GetAlgorithm() {
			int Result = 29700;
			return Result;
		}
		
		/// <summary>
		/// These keys have no container, so callers always get null.
		/// </summary>
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer() {
			TElCustomCryptoKeyContainer Result = null;
			return Result;
		}
		
		/// <summary>
		/// Replaces p, q and a with the constants of the named parameter set. Each branch sizes p
		/// and a to the same byte count (64 for the test set, 128 for the others) and q to 32 bytes
		/// before converting the hex strings. An OID that matches no branch throws error 88077 and
		/// leaves the three arrays unchanged.
		/// </summary>
		protected internal void LoadParamset(byte[] Paramset) {
			int size;
			if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_TEST)) {
				size = 64;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				// size is passed by ref as the capacity of the target array. It is set before each
				// group of conversions so that the call sees the length the array was just given.
				StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref PrimeModulus, ref size);
				StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref Generator, ref size);
				// The order buffer holds 32 bytes, so size is set to that before converting q.
				size = 32;
				StringToBinary("98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_A)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref PrimeModulus, ref size);
				StringToBinary("8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAFA028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref Generator, ref size);
				size = 32;
				StringToBinary("972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_B)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A103177971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA342ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref PrimeModulus, ref size);
				StringToBinary("3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref Generator, ref size);
				size = 32;
				StringToBinary("B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_C)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB350531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref PrimeModulus, ref size);
				StringToBinary("7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992DD035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A29442598AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref Generator, ref size);
				size = 32;
				StringToBinary("FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_D)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E054E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref PrimeModulus, ref size);
				StringToBinary("6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF12677CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref Generator, ref size);
				size = 32;
				StringToBinary("F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_XCHA)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B03530784B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref PrimeModulus, ref size);
				StringToBinary("BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref Generator, ref size);
				size = 32;
				StringToBinary("CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_XCHB)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508408271458C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref PrimeModulus, ref size);
				StringToBinary("7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E89C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAFAEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref Generator, ref size);
				size = 32;
				StringToBinary("C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref SubgroupOrder, ref size);
			}
			else if (CompareContent(Paramset, SB_OID_GOST_R3410_1994_PARAM_CP_XCHC)) {
				size = 128;
				SetLength(ref PrimeModulus, size);
				SetLength(ref SubgroupOrder, 32);
				SetLength(ref Generator, size);
				StringToBinary("B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE428051D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A184B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA8902029A1336C631A1D", ref PrimeModulus, ref size);
				StringToBinary("3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD5718FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E", ref Generator, ref size);
				size = 32;
				StringToBinary("96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259", ref SubgroupOrder, ref size);
			}
			else {
				throw new EElCryptoKeyError(88077, "Invalid property value");
			}
		}
		
		public TElBuiltInGOST341094CryptoKey(TElCustomCryptoProvider CryptoProvider) : 
				base(CryptoProvider) {
			// Reset loads the default parameter set, so a new key already holds p, q and a but
			// neither flag is set.
			Reset();
		}
		
		/// <summary>
		/// Frees the value and OID arrays, then the base class state.
		/// </summary>
		public override void Destroy() {
			ReleaseArray(ref SubgroupOrder);
			ReleaseArray(ref Generator);
			ReleaseArray(ref PublicValue);
			ReleaseArray(ref SecretValue);
			ReleaseArray(ref ParamC);
			ReleaseArray(ref ParamD);
			ReleaseArray(ref FParamSet);
			ReleaseArray(ref FDigestParamSet);
			ReleaseArray(ref FEncryptionParamSet);
			base.Destroy();
		}
		
		public override void Generate(int Bits, TElCPParameters Params  = null , TSBProgressFunc ProgressFunc  = null , object ProgressData  = null ) {
			// Bits is only compared against the provider's limit here. A limit of 0 or less
			// disables the check. The size of the key comes from the loaded p, not from Bits.
			if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) 
					&& (Bits > FCryptoProvider.Options.MaxPublicKeySize)) {
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			TLInt p;
			TLInt q;
			TLInt a;
			TLInt x;
			TLInt y;
			// Applies each (OID, value) pair through SetKeyProp before anything is read, so a
			// parameter-set OID in Params replaces the defaults first. For Count = 2, _stop1
			// becomes 2 and i runs 0 and 1. For Count = 0 the loop body never runs.
			if (Params != null) {
				int i;
				int _stop1 = (Params.Count - 1);
				i = 0;
				if (i <= _stop1) {
					_stop1++;
					do {
						SetKeyProp(Params.get_OIDs(i), Params[i]);
						i++;
					} while (!(i == _stop1));
				}
			}
			LCreate(out p);
			LCreate(out q);
			LCreate(out a);
			LCreate(out x);
			LCreate(out y);
			// The finally block frees all five big integers even when the parameter check or the
			// generator throws.
			try {
				// p, q and a must all be present. They can only be missing if SetKeyProp replaced
				// them with empty values.
				if ((PrimeModulus == null) || (PrimeModulus.Length == 0) || (SubgroupOrder == null) || (SubgroupOrder.Length == 0) || (Generator == null) || (Generator.Length == 0)) {
					throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				}
				PointerToLInt(ref p, PrimeModulus, PrimeModulus.Length);
				PointerToLInt(ref q, SubgroupOrder, SubgroupOrder.Length);
				PointerToLInt(ref a, Generator, Generator.Length);
				// The generator fills x and y from the domain parameters. They are stored as
				// SecretValue and PublicValue, and both flags are then set without calling
				// UpdateKeyFlags.
				TElGOSTSigner.Generate_Keys(p, q, a, ref x, ref y);
				LIntToByteArray(x, ref SecretValue);
				LIntToByteArray(y, ref PublicValue);
				FSecretKey = true;
				FPublicKey = true;
				TrimParams();
			}
			finally {
				LDestroy(ref p);
				LDestroy(ref q);
				LDestroy(ref a);
				LDestroy(ref x);
				LDestroy(ref y);
			}
		}
		
		/// <summary>
		/// Clears every value and selects the default signature, digest and encryption parameter
		/// sets. Loading the signature set refills p, q and a, so only x, y, ParamC, ParamD and X0
		/// stay empty.
		/// </summary>
		public override void Reset() {
			base.Reset();
			SetLength(ref PrimeModulus, 0);
			SetLength(ref SubgroupOrder, 0);
			SetLength(ref Generator, 0);
			SetLength(ref PublicValue, 0);
			SetLength(ref SecretValue, 0);
			SetLength(ref ParamC, 0);
			SetLength(ref ParamD, 0);
			X0Value = 0;
			FParamSet = ((byte[]) SB_OID_GOST_R3410_1994_PARAM_CP_A);
			// Without this call p, q and a would stay empty after Reset, and Generate would fail
			// until a parameter set was chosen.
			LoadParamset(FParamSet);
			FDigestParamSet = ((byte[]) SB_OID_GOST_R3411_1994_PARAM_CP);
			FEncryptionParamSet = ((byte[]) SB_OID_GOST_28147_1989_PARAM_CP_A);
			FPublicKey = false;
			FSecretKey = false;
		}
		
		/// <summary>
		/// The buffer's bytes are stored reversed, so ExportPublic reverses them back. With Size 0
		/// the value becomes empty but FPublicKey keeps its previous state. Unlike SetKeyProp, this
		/// method does not check that p, q and a are present.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params  = null ) {
			SetLength(ref PublicValue, Size);
			if (Size > 0) {
				SBMove(Buffer, StartIndex, PublicValue, 0, Size);
				PublicValue = GetReverseByteArray(PublicValue);
				FPublicKey = true;
			}
		}
		
		/// <summary>
		/// Same as ImportPublic but for x. The Params argument is ignored.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params  = null ) {
			SetLength(ref SecretValue, Size);
			if (Size > 0) {
				SBMove(Buffer, StartIndex, SecretValue, 0, Size);
				SecretValue = GetReverseByteArray(SecretValue);
				FSecretKey = true;
			}
		}
		
		/// <summary>
		/// Works as a two-step size query. If Size is smaller than the stored value, Size is set to
		/// the length needed and nothing is written. For example, with a 128-byte y and Size 0 on
		/// input, Size comes back as 128. A second call with Size of at least 128 copies 128
		/// reversed bytes to Buffer at StartIndex.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params  = null ) {
			byte[] Buf = null;
			try {
				SetLength(ref Buf, 0);
				// When the value is empty, Size is set to 0 and no bytes are copied.
				if (Size < LengthOf(PublicValue)) {
					Size = LengthOf(PublicValue);
					return;
				}
				Size = LengthOf(PublicValue);
				Buf = GetReverseByteArray(PublicValue);
				if (LengthOf(PublicValue) > 0) {
					SBMove(Buf, 0, Buffer, StartIndex, Size);
				}
			}
			finally {
				ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Same size-query protocol as ExportPublic, applied to x.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params  = null ) {
			byte[] Buf = null;
			try {
				SetLength(ref Buf, 0);
				if (Size < LengthOf(SecretValue)) {
					Size = LengthOf(SecretValue);
					return;
				}
				Size = LengthOf(SecretValue);
				Buf = GetReverseByteArray(SecretValue);
				if (LengthOf(SecretValue) > 0) {
					SBMove(Buf, 0, Buffer, StartIndex, Size);
				}
			}
			finally {
				ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Copies p, q, a, x, y, both flags and the three OIDs into a new key. The constructor's
		/// Reset runs first, and the copied fields then overwrite its defaults.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params  = null ) {
			TElBuiltInGOST341094CryptoKey Result = new TElBuiltInGOST341094CryptoKey(FCryptoProvider);
			Result.PrimeModulus = CloneArray(PrimeModulus);
			Result.SubgroupOrder = CloneArray(SubgroupOrder);
			Result.Generator = CloneArray(Generator);
			Result.PublicValue = CloneArray(PublicValue);
			Result.SecretValue = CloneArray(SecretValue);
			Result.FSecretKey = FSecretKey;
			Result.FPublicKey = FPublicKey;
			Result.FParamSet = CloneArray(FParamSet);
			Result.FDigestParamSet = CloneArray(FDigestParamSet);
			Result.FEncryptionParamSet = CloneArray(FEncryptionParamSet);
			return Result;
		}
		
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params  = null ) {
			TElBuiltInGOST341094CryptoKey Result;
			// Clones everything, then drops x and FSecretKey, so the copy keeps only the domain
			// parameters and y.
			Result = ((TElBuiltInGOST341094CryptoKey) (Clone(Params)));
			Result.ClearSecret();
			return Result;
		}
		
		/// <summary>
		/// Clears the whole key, including x, and restores the default parameter sets with their p,
		/// q and a.
		/// </summary>
		public override void ClearPublic() {
			Reset();
		}
		
		/// <summary>
		/// Only x and its flag are cleared. p, q, a, y and FPublicKey are left as they are.
		/// </summary>
		public override void ClearSecret() {
			SecretValue = EmptyArray();
			FSecretKey = false;
		}
		
		/// <summary>
		/// Returns a copy of the requested value, so changing the result does not alter this key.
		/// Values are returned in stored order, without the reversal that Export applies. X0 is
		/// converted with GetBufferFromInteger. Unknown IDs go to the base class together with
		/// Default.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default  = null ) {
			byte[] Result;
			if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_P)) {
				Result = CloneArray(PrimeModulus);
			}
			else {
				if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_Q)) {
					Result = CloneArray(SubgroupOrder);
				}
				else {
					if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_A)) {
						Result = CloneArray(Generator);
					}
					else {
						if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_X)) {
							Result = CloneArray(SecretValue);
						}
						else {
							if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_Y)) {
								Result = CloneArray(PublicValue);
							}
							else {
								if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_C)) {
									Result = CloneArray(ParamC);
								}
								else {
									if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_D)) {
										Result = CloneArray(ParamD);
									}
									else {
										if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_X0)) {
											Result = GetBufferFromInteger(((int) (X0Value)));
										}
										else {
											if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_PARAMSET)) {
												Result = CloneArray(FParamSet);
											}
											else {
												if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET)) {
													Result = CloneArray(FDigestParamSet);
												}
												else {
													if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET)) {
														Result = CloneArray(FEncryptionParamSet);
													}
													else {
														Result = base.GetKeyProp(PropID, Default);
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
			return Result;
		}
		
		/// <summary>
		/// Every value is copied in. A change to p, q, a, x, y, C, D, X0 or the parameter set
		/// recomputes both flags. For example, on a freshly reset key, setting Y alone is enough to
		/// make FPublicKey true, because the default p, q and a are already loaded.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value) {
			if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_P)) {
				PrimeModulus = CloneArray(Value);
				UpdateKeyFlags();
			}
			else {
				if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_Q)) {
					SubgroupOrder = CloneArray(Value);
					UpdateKeyFlags();
				}
				else {
					if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_A)) {
						Generator = CloneArray(Value);
						UpdateKeyFlags();
					}
					else {
						if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_X)) {
							SecretValue = CloneArray(Value);
							UpdateKeyFlags();
						}
						else {
							if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_Y)) {
								PublicValue = CloneArray(Value);
								UpdateKeyFlags();
							}
							else {
								if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_C)) {
									ParamC = CloneArray(Value);
									UpdateKeyFlags();
								}
								else {
									if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_D)) {
										ParamD = CloneArray(Value);
										UpdateKeyFlags();
									}
									else {
										if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_1994_X0)) {
											X0Value = ((uint) (GetIntegerPropFromBuffer(Value, 0)));
											UpdateKeyFlags();
										}
										else {
											// FParamSet is assigned before LoadParamset runs. An
											// OID that LoadParamset rejects therefore remains
											// stored when error 88077 is thrown. Loading a known
											// set overwrites any p, q and a set earlier.
											if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_PARAMSET)) {
												FParamSet = CloneArray(Value);
												LoadParamset(Value);
												UpdateKeyFlags();
											}
											else {
												// The digest and encryption OIDs are only stored.
												// They neither change p, q or a nor affect the
												// flags.
												if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET)) {
													FDigestParamSet = CloneArray(Value);
												}
												else {
													if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET)) {
														FEncryptionParamSet = CloneArray(Value);
													}
													else {
														base.SetKeyProp(PropID, Value);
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
		/// Keys of a different Algorithm are unequal before any property is read. Otherwise p, q,
		/// a, x, y and all three paramsets must agree. With PublicOnly set, x is not compared.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params  = null ) {
			byte[] K = null;
			bool Result;
			try {
				Result = false;
				// K is reused for each property fetched from Source.
				if (Algorithm != Source.Algorithm) {
					return Result;
				}
				Result = true;
				// Lengths are compared first, so CompareMem only runs over two arrays of equal
				// length. Because of &&, CompareMem is skipped once a field differs, but
				// GetKeyProp is still called on Source for every field.
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_P);
				Result = Result && ((LengthOf(PrimeModulus) == LengthOf(K)) && CompareMem(PrimeModulus, 0, K, 0, LengthOf(PrimeModulus)));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_Q);
				Result = Result && ((LengthOf(SubgroupOrder) == LengthOf(K)) && CompareMem(SubgroupOrder, 0, K, 0, LengthOf(SubgroupOrder)));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_A);
				Result = Result && ((LengthOf(Generator) == LengthOf(K)) && CompareMem(Generator, 0, K, 0, LengthOf(Generator)));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_X);
				Result = Result && (PublicOnly || ((LengthOf(SecretValue) == LengthOf(K)) && CompareMem(SecretValue, 0, K, 0, LengthOf(SecretValue))));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_Y);
				Result = Result && ((LengthOf(PublicValue) == LengthOf(K)) && CompareMem(PublicValue, 0, K, 0, LengthOf(PublicValue)));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_PARAMSET);
				Result = Result && CompareContent(K, FParamSet);
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
				Result = Result && CompareContent(K, FDigestParamSet);
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
				Result = Result && CompareContent(K, FEncryptionParamSet);
			}
			finally {
				ReleaseArray(ref K);
			}
			return Result;
		}
		
		/// <summary>
		/// Compares only what two keys share when they use the same group: p, q, a and the three
		/// parameter-set OIDs. Two keys with different x and y over the same parameters therefore
		/// match.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params  = null ) {
			byte[] K = null;
			bool Result;
			try {
				Result = false;
				if (Algorithm != Source.Algorithm) {
					return Result;
				}
				Result = true;
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_P);
				Result = Result && ((LengthOf(PrimeModulus) == LengthOf(K)) && CompareMem(PrimeModulus, 0, K, 0, LengthOf(PrimeModulus)));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_Q);
				Result = Result && ((LengthOf(SubgroupOrder) == LengthOf(K)) && CompareMem(SubgroupOrder, 0, K, 0, LengthOf(SubgroupOrder)));
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_1994_A);
				Result = Result && ((LengthOf(Generator) == LengthOf(K)) && CompareMem(Generator, 0, K, 0, LengthOf(Generator)));
				// CompareContent decides parameter-set equality, so differing OIDs make the keys
				// fail to match even when p, q and a agree.
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_PARAMSET);
				Result = Result && CompareContent(K, FParamSet);
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
				Result = Result && CompareContent(K, FDigestParamSet);
				K = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
				Result = Result && CompareContent(K, FEncryptionParamSet);
			}
			finally {
				ReleaseArray(ref K);
			}
			return Result;
		}
		
		public override TElCustomCryptoKey.MetaClass GetMetaClass() {
			return TElBuiltInGOST341094CryptoKey.MetaClass.Instance;
		}
		
		/// <summary>
		/// A part counts as present only when p, q and a are all non-empty together with y (public)
		/// or x (secret). After ClearSecret empties x, calling this again keeps FSecretKey false.
		/// </summary>
		internal  void UpdateKeyFlags() {
			FPublicKey = (PrimeModulus != null) && (PrimeModulus.Length > 0) && (SubgroupOrder != null) && (SubgroupOrder.Length > 0) && (Generator != null) && (Generator.Length > 0) && (PublicValue != null) && (PublicValue.Length > 0);
			FSecretKey = (PrimeModulus != null) && (PrimeModulus.Length > 0) && (SubgroupOrder != null) && (SubgroupOrder.Length > 0) && (Generator != null) && (Generator.Length > 0) && (SecretValue != null) && (SecretValue.Length > 0);
		}
		
		/// <summary>
		/// Lets provider code ask for this key type and create instances of it without naming the
		/// class.
		/// </summary>
		public new class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			
			public static readonly TElBuiltInGOST341094CryptoKey.MetaClass Instance;
			
			protected internal MetaClass() {
			}
			
			/// <summary>
			/// The single shared Instance is built once by the static constructor and is returned
			/// by GetMetaClass on every key.
			/// </summary>
			static MetaClass() {
				Instance = new TElBuiltInGOST341094CryptoKey.MetaClass();
			}
			
			public override Type ActualType() {
				return typeof(TElBuiltInGOST341094CryptoKey);
			}
			
			/// <summary>
			/// Creates a key bound to the given provider. Its constructor runs Reset, so the key
			/// starts with the default parameter set.
			/// </summary>
			public override object @new(TElCustomCryptoProvider CryptoProvider) {
				return new TElBuiltInGOST341094CryptoKey(CryptoProvider);
			}
		}
	}
}
