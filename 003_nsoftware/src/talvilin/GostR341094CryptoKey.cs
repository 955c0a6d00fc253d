/*
 * Holds a GOST R 34.10-94 key for the built-in crypto provider: the domain values p, q and a, a
 * public value y and a secret value x, each as a byte buffer, plus the OIDs of the signature,
 * digest and encryption parameter sets. Construction runs Reset, which selects the CP_A parameter
 * set and loads its p, q and a through LoadParamSet, so a new key already has domain values but no
 * public or secret part. Generate, the import methods and SetKeyProp fill y and x. SetKeyProp
 * recomputes the FIsPublic and FIsSecret flags through UpdateKeyState, while Generate and the
 * imports set them directly. Export, GetKeyProp, Equals, Matches and the clone methods read the
 * same fields back.
 */
namespace talvilin;
using System;

/// <summary>
/// The protected Get* overrides report this key's flags and fixed traits, and KeyMetaClass lets
/// callers create instances without naming the type.
/// </summary>
internal sealed class GostR341094CryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
{
	/// <summary>
	/// Read and written as the GOST_R3410_1994_P property; LoadParamSet fills it with 64 bytes for
	/// the test set and 128 for every other built-in set, and Generate and both state flags need it
	/// non-empty.
	/// </summary>
	internal byte[] FP;

	/// <summary>
	/// Q property; LoadParamSet sizes it to 32 bytes for every built-in set.
	/// </summary>
	internal byte[] FQ;

	/// <summary>
	/// A property; in each built-in set it has the same length as FP.
	/// </summary>
	internal byte[] FA;

	/// <summary>
	/// Public value from Generate, ImportPublic or the Y property; ImportPublic stores it in the
	/// reverse byte order of the caller's buffer, and ExportPublic reverses it back.
	/// </summary>
	internal byte[] FY;

	/// <summary>
	/// Secret value from Generate, ImportSecret or the X property, stored reversed like FY; whether
	/// it is empty decides FIsSecret in UpdateKeyState.
	/// </summary>
	internal byte[] FX;

	/// <summary>
	/// Only stored and read through the C property and emptied by Reset; no other method here reads
	/// it.
	/// </summary>
	internal byte[] FC;

	/// <summary>
	/// Handled like FC through the D property.
	/// </summary>
	internal byte[] FD;

	/// <summary>
	/// Stored as uint but exchanged as an int buffer: SetKeyProp casts the parsed int to uint and
	/// GetKeyProp casts it back, so in an unchecked context 0x80000000 comes out as -2147483648,
	/// which keeps the same bits.
	/// </summary>
	internal uint FX0 = 0;

	/// <summary>
	/// OID of the domain parameter set; Reset sets it to CP_A, and a PARAMSET property change
	/// replaces it and reloads p, q and a.
	/// </summary>
	internal byte[] FParamSet;

	/// <summary>
	/// Only stored, returned and compared; changing it does not touch the key buffers or the flags.
	/// </summary>
	internal byte[] FDigestParamSet;

	internal byte[] FEncryptionParamSet;

	/// <summary>
	/// Set once p, q, a and y are all present; Reset and ClearPublic clear it.
	/// </summary>
	internal bool FIsPublic = false;

	/// <summary>
	/// Set once x is present alongside p, q and a; ClearSecret and Reset clear it.
	/// </summary>
	internal bool FIsSecret = false;

	/// <summary>
	/// Applied after Generate. Each domain buffer and y go through A, and x is passed only when
	/// FIsSecret is set, so a key with no secret part leaves FX untouched.
	/// </summary>
	internal void NormalizeBuffers()
	{
		SBCryptoProvBuiltInPKI.__Global.A(FP);
		SBCryptoProvBuiltInPKI.__Global.A(FQ);
		SBCryptoProvBuiltInPKI.__Global.A(FA);
		SBCryptoProvBuiltInPKI.__Global.A(FY);

		if (FIsSecret)
			SBCryptoProvBuiltInPKI.__Global.A(FX);
	}

	protected internal override bool GetIsPublic()
	{
		return this.FIsPublic;
	}

	protected internal override bool GetIsSecret()
	{
		return FIsSecret;
	}

	/// <summary>
	/// ExportSecret has no gate of its own, and this key always reports itself exportable; the
	/// overrides that follow report it as never persistent, always valid and with no container.
	/// </summary>
	protected internal override bool GetIsExportable()
	{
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
		return 0x7404;
	}

	protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
	{
		return null;
	}

	/// <summary>
	/// Maps a parameter-set OID to its built-in p, q and a. It sizes each buffer first and then
	/// converts hex text into it; y and x are not touched, so a key keeps its old public and secret
	/// values across a parameter change.
	/// </summary>
	protected internal void LoadParamSet(byte[] oid)
	{
		int len = 0;

		if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST))
		{
			// The test set uses 64-byte p and a; all other sets below use 128 bytes, and q is 32
			// bytes in every case.
			len = 64;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			// len is passed by ref, and a is converted with the value p's call left. It is set to
			// 32 again before q so that q's conversion uses q's size.
			SBBufferUtils.__Global.StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAFA028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_B))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A103177971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA342ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_C))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB350531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992DD035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A29442598AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_D))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E054E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF12677CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHA))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B03530784B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHB))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508408271458C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E89C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAFAEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref FQ, ref len);
		}
		else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHC))
		{
			len = 128;
			SBUtils.__Global.SetLength(ref FP, len);
			SBUtils.__Global.SetLength(ref FQ, 32);
			SBUtils.__Global.SetLength(ref FA, len);
			SBBufferUtils.__Global.StringToBinary("B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE428051D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A184B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA8902029A1336C631A1D", ref FP, ref len);
			SBBufferUtils.__Global.StringToBinary("3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD5718FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E", ref FA, ref len);
			len = 32;
			SBBufferUtils.__Global.StringToBinary("96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259", ref FQ, ref len);
		}
		else
			throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
	}
	/// <summary>
	/// Reset runs here, so every new instance starts with the CP_A values loaded and both flags
	/// false.
	/// </summary>
	public GostR341094CryptoKey(SBCryptoProv.TElCustomCryptoProvider a) : base(a)
	{
		Reset();
	}
	/// <summary>
	/// Releases q, a, y, x, c, d and the three OID buffers, then hands over to the base Destroy
	/// last.
	/// </summary>
	public override void
	Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FQ);
		SBUtils.__Global.ReleaseArray(ref FA);
		SBUtils.__Global.ReleaseArray(ref FY);
		SBUtils.__Global.ReleaseArray(ref FX);
		SBUtils.__Global.ReleaseArray(ref FC);
		SBUtils.__Global.ReleaseArray(ref FD);
		SBUtils.__Global.ReleaseArray(ref FParamSet);
		SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
		SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
		base.Destroy();
	}
	/// <summary>
	/// Builds a fresh key pair. a is the requested size, checked only against the provider's limit.
	/// The entries in c are applied as key properties first, so a PARAMSET entry reloads p, q and a
	/// before generation reads them.
	/// </summary>
	public override void
	Generate(int a, SBCryptoProv.TElCPParameters c = null, SBTypes.TSBProgressFunc f = null, object j = null)
	{
		// A limit of zero or less means no limit; for example, with a limit of 1024, a = 2048
		// throws 88071.
		if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && a > FCryptoProvider.Options.MaxPublicKeySize)
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
		int last = 0;
		int index;

		if (c != null)
		{
			last = c.Count - 1;
			index = 0;

			// last becomes Count - 1 and is then raised to Count, so the do-while visits indexes 0
			// to Count-1. With Count 2 it runs for 0 and 1; with Count 0, index 0 > -1 and the
			// loop is skipped.
			if (index <= last)
			{
				last++;

				do
				{
					SetKeyProp(c.get_OIDs(index), c[index]);
					index = index + 1;
				}
				while (!(index == last));
			}
		}

		// These big-integer temporaries are created before the try, and the finally destroys all
		// five whether generation succeeds or throws.
		SBMath.TLInt lp = default;
		SBMath.__Global.LCreate(out lp);
		SBMath.TLInt lq = default;
		SBMath.__Global.LCreate(out lq);
		SBMath.TLInt la = default;
		SBMath.__Global.LCreate(out la);
		SBMath.TLInt ly = default;
		SBMath.__Global.LCreate(out ly);
		SBMath.TLInt lx = default;
		SBMath.__Global.LCreate(out lx);

		try
		{
			// Generation needs all three domain buffers. After Reset they hold CP_A values, so
			// this throws only if a property set emptied one of them.
			if ((FP == null ? 0 : FP.Length) == 0 || (FQ == null ? 0 : FQ.Length) == 0 || (FA == null ? 0 : FA.Length) == 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");

			SBMath.__Global.PointerToLInt(ref lp, FP, FP == null ? 0 : FP.Length);

			SBMath.__Global.PointerToLInt(ref lq, FQ, FQ == null ? 0 : FQ.Length);

			SBMath.__Global.PointerToLInt(ref la, FA, FA == null ? 0 : FA.Length);

			// Generate_Keys fills lx and ly from the domain values; they are then written into FX
			// and FY through h.
			SBGOST341094.TElGOSTSigner.Generate_Keys(lp, lq, la, ref lx, ref ly);
			SBCryptoProvBuiltInPKI.__Global.h(lx, ref FX);
			SBCryptoProvBuiltInPKI.__Global.h(ly, ref FY);
			// Both flags are set before NormalizeBuffers because that method checks FIsSecret to
			// decide whether to pass x.
			FIsSecret = true;
			this.FIsPublic = true;
			NormalizeBuffers();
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
	/// Returns the key to its initial state: the base state is reset, every buffer is emptied and
	/// X0 is zeroed. Then the default OIDs are chosen and the CP_A domain values are reloaded.
	/// </summary>
	public override void
	Reset()
	{
		base.Reset();
		SBUtils.__Global.SetLength(ref FP, 0);
		SBUtils.__Global.SetLength(ref FQ, 0);
		SBUtils.__Global.SetLength(ref FA, 0);
		SBUtils.__Global.SetLength(ref FY, 0);
		SBUtils.__Global.SetLength(ref FX, 0);
		SBUtils.__Global.SetLength(ref FC, 0);
		SBUtils.__Global.SetLength(ref FD, 0);
		FX0 = 0;
		// LoadParamSet must follow the OID assignment here, because the buffers were just emptied
		// and Generate needs p, q and a.
		FParamSet = (byte[])(SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A);
		LoadParamSet(FParamSet);
		FDigestParamSet = (byte[])(SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP);
		FEncryptionParamSet = (byte[])(SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A);
		FIsPublic = false;
		FIsSecret = false;
	}
	/// <summary>
	/// Copies f bytes from a, starting at offset c, into FY, and reverses them. Domain values and
	/// FIsSecret are left as they are.
	/// </summary>
	public override void
	ImportPublic(byte[] a, int c, int f, SBCryptoProv.TElCPParameters j = null)
	{
		SBUtils.__Global.SetLength(ref FY, f);

		// With f zero, FY ends up empty but FIsPublic keeps its earlier value.
		if (f > 0)
		{
			SBBufferUtils.__Global.SBMove(a, c, FY, 0, f);
			FY = SBBufferUtils.__Global.GetReverseByteArray(FY);
			this.FIsPublic = true;
		}
	}
	/// <summary>
	/// Mirrors ImportPublic for x and FIsSecret.
	/// </summary>
	public override void
	ImportSecret(byte[] a, int c, int f, SBCryptoProv.TElCPParameters j = null)
	{
		SBUtils.__Global.SetLength(ref FX, f);

		if (f > 0)
		{
			SBBufferUtils.__Global.SBMove(a, c, FX, 0, f);
			FX = SBBufferUtils.__Global.GetReverseByteArray(FX);
			FIsSecret = true;
		}
	}
	/// <summary>
	/// Works as a size query. If f is smaller than y's length, f is set to that length and nothing
	/// is copied. Otherwise f becomes the exact length and the reversed bytes are written at offset
	/// c. For example, with a 128-byte y, a first call with f = 0 returns f = 128, and a second
	/// call with room for 128 bytes copies them.
	/// </summary>
	public override void
	ExportPublic(ref byte[] a, int c, ref int f, SBCryptoProv.TElCPParameters j = null)
	{
		byte[] reversed = null;

		try
		{
			SBUtils.__Global.SetLength(ref reversed, 0);

			if (f < (FY == null ? 0 : FY.Length))
			{
				f = FY == null ? 0 : FY.Length;
				return;
			}

			f = FY == null ? 0 : FY.Length;
			reversed = SBBufferUtils.__Global.GetReverseByteArray(FY);

			// The copy is skipped for an empty y, so f comes back as 0 and the buffer is left
			// unchanged.
			if ((FY == null ? 0 : FY.Length) > 0)
				SBBufferUtils.__Global.SBMove(reversed, 0, a, c, f);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref reversed);
		}
	}
	/// <summary>
	/// Same size-query and reversal protocol as ExportPublic, applied to x.
	/// </summary>
	public override void
	ExportSecret(ref byte[] a, int c, ref int f, SBCryptoProv.TElCPParameters j = null)
	{
		byte[] reversed = null;

		try
		{
			SBUtils.__Global.SetLength(ref reversed, 0);

			if (f < (FX == null ? 0 : FX.Length))
			{
				f = FX == null ? 0 : FX.Length;
				return;
			}

			f = FX == null ? 0 : FX.Length;
			reversed = SBBufferUtils.__Global.GetReverseByteArray(FX);

			if ((FX == null ? 0 : FX.Length) > 0)
				SBBufferUtils.__Global.SBMove(reversed, 0, a, c, f);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref reversed);
		}
	}
	/// <summary>
	/// The new key comes from the constructor and so starts from Reset values. Only p, q, a, y, x,
	/// the flags and the three OIDs are overwritten, so c, d and X0 keep their Reset values in the
	/// copy.
	/// </summary>
	public override SBCryptoProv.TElCustomCryptoKey
	Clone(SBCryptoProv.TElCPParameters a = null)
	{
		GostR341094CryptoKey c = new GostR341094CryptoKey(FCryptoProvider);
		c.FP = SBBufferUtils.__Global.CloneArray(FP);
		c.FQ = SBBufferUtils.__Global.CloneArray(FQ);
		c.FA = SBBufferUtils.__Global.CloneArray(FA);
		c.FY = SBBufferUtils.__Global.CloneArray(FY);
		c.FX = SBBufferUtils.__Global.CloneArray(FX);
		c.FIsSecret = FIsSecret;
		c.FIsPublic = this.FIsPublic;
		c.FParamSet = SBBufferUtils.__Global.CloneArray(FParamSet);
		c.FDigestParamSet = SBBufferUtils.__Global.CloneArray(FDigestParamSet);
		c.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(FEncryptionParamSet);
		return c;
	}
	/// <summary>
	/// Clone followed by ClearSecret: the result keeps p, q, a, y and the OIDs but has no x, and
	/// its FIsPublic is kept.
	/// </summary>
	public override SBCryptoProv.TElCustomCryptoKey
	ClonePublic(SBCryptoProv.TElCPParameters a = null)
	{
		SBCryptoProv.TElCustomCryptoKey c = Clone(a);
		GostR341094CryptoKey f = c as GostR341094CryptoKey;
		f.ClearSecret();
		return c;
	}
	/// <summary>
	/// Reset empties everything, including x, and reloads the CP_A defaults, so clearing the public
	/// part also removes the secret.
	/// </summary>
	public override void
	ClearPublic()
	{
		Reset();
	}
	/// <summary>
	/// Only x and its flag change; FIsPublic stays as it was.
	/// </summary>
	public override void
	ClearSecret()
	{
		FX = SBUtils.__Global.EmptyArray();
		FIsSecret = false;
	}
	/// <summary>
	/// Looks up the property id against each GOST id in turn and returns the matching buffer
	/// through CloneArray. X0 is converted to a buffer, and any other id goes to the base class.
	/// </summary>
	public override byte[] GetKeyProp(byte[] a, byte[] c = null)
	{
		if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			return SBBufferUtils.__Global.CloneArray(FP);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
			return SBBufferUtils.__Global.CloneArray(FQ);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
			return SBBufferUtils.__Global.CloneArray(FA);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
			return SBBufferUtils.__Global.CloneArray(FX);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
			return SBBufferUtils.__Global.CloneArray(FY);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
			return SBBufferUtils.__Global.CloneArray(FC);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
			return SBBufferUtils.__Global.CloneArray(FD);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
			return SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FX0));
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			return SBBufferUtils.__Global.CloneArray(FParamSet);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
			return SBBufferUtils.__Global.CloneArray(FDigestParamSet);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
			return SBBufferUtils.__Global.CloneArray(FEncryptionParamSet);
		else
			return base.GetKeyProp(a, c);
	}
	/// <summary>
	/// Each key-value or PARAMSET change is followed by UpdateKeyState, so the flags reflect the
	/// buffers after every call. The digest and encryption OIDs skip it because they do not affect
	/// the flags. Ids that are not recognised go to the base class.
	/// </summary>
	public override void SetKeyProp(byte[] a, byte[] c)
	{
		if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
		{
			FP = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
		{
			FQ = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
		{
			FA = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
		{
			FX = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
		{
			FY = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
		{
			FC = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
		{
			FD = SBBufferUtils.__Global.CloneArray(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
		{
			// The buffer is read as an int from offset 0 and kept as uint; see FX0.
			FX0 = (uint)(SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(c, 0));
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
		{
			// The OID is stored before LoadParamSet runs, so an unknown OID is already in
			// FParamSet when LoadParamSet throws.
			FParamSet = SBBufferUtils.__Global.CloneArray(c);
			LoadParamSet(c);
			UpdateKeyState();
		}
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
			FDigestParamSet = SBBufferUtils.__Global.CloneArray(c);
		else if (SBBufferUtils.__Global.CompareContent(a, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
			FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(c);
		else
			base.SetKeyProp(a, c);
	}
	/// <summary>
	/// Compares the algorithm, then p, q, a, x, y and the three OIDs of both keys, reading the
	/// other key's values through GetKeyProp. Once result is false, &amp;&amp; skips the later
	/// comparisons, but every GetKeyProp call still runs.
	/// </summary>
	public override bool
	Equals(SBCryptoProv.TElCustomCryptoKey a, bool c, SBCryptoProv.TElCPParameters f = null)
	{
		bool result = false;
		byte[] prop = null;

		try
		{
			if (this.Algorithm != a.Algorithm)
				return false;

			result = true;
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
			// p is compared over FP's length without a length check, unlike q, a, x and y below,
			// which must first match in length.
			result = result && SBBufferUtils.__Global.CompareMem(FP, 0, prop, 0, FP == null ? 0 : FP.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
			result = result && ((FQ == null ? 0 : FQ.Length) == (prop == null ? 0 : prop.Length)) && SBBufferUtils.__Global.CompareMem(FQ, 0, prop, 0, FQ == null ? 0 : FQ.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
			result = result && ((FA == null ? 0 : FA.Length) == (prop == null ? 0 : prop.Length)) && SBBufferUtils.__Global.CompareMem(FA, 0, prop, 0, FA == null ? 0 : FA.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, null);
			result = result && ((FX == null ? 0 : FX.Length) == (prop == null ? 0 : prop.Length)) && SBBufferUtils.__Global.CompareMem(FX, 0, prop, 0, FX == null ? 0 : FX.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, null);
			result = result && ((FY == null ? 0 : FY.Length) == (prop == null ? 0 : prop.Length)) && SBBufferUtils.__Global.CompareMem(FY, 0, prop, 0, FY == null ? 0 : FY.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
			result = result && SBBufferUtils.__Global.CompareContent(prop, FParamSet);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
			result = result && SBBufferUtils.__Global.CompareContent(prop, FDigestParamSet);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
			result = result && SBBufferUtils.__Global.CompareContent(prop, FEncryptionParamSet);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref prop);
		}

		return result;
	}
	/// <summary>
	/// Same as Equals without x and y, so two keys with the same domain values and OIDs match even
	/// when their public and secret values differ.
	/// </summary>
	public override bool
	Matches(SBCryptoProv.TElCustomCryptoKey a, SBCryptoProv.TElCPParameters c = null)
	{
		bool result = false;
		byte[] prop = null;

		try
		{
			if (this.Algorithm != a.Algorithm)
				return false;

			result = true;
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
			result = result && SBBufferUtils.__Global.CompareMem(FP, 0, prop, 0, FP == null ? 0 : FP.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
			result = result && ((FQ == null ? 0 : FQ.Length) == (prop == null ? 0 : prop.Length)) && SBBufferUtils.__Global.CompareMem(FQ, 0, prop, 0, FQ == null ? 0 : FQ.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
			result = result && ((FA == null ? 0 : FA.Length) == (prop == null ? 0 : prop.Length)) && SBBufferUtils.__Global.CompareMem(FA, 0, prop, 0, FA == null ? 0 : FA.Length);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
			result = result && SBBufferUtils.__Global.CompareContent(prop, FParamSet);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
			result = result && SBBufferUtils.__Global.CompareContent(prop, FDigestParamSet);
			prop = a.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
			result = result && SBBufferUtils.__Global.CompareContent(prop, FEncryptionParamSet);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref prop);
		}

		return result;
	}
	/// <summary>
	/// Every instance returns the single shared KeyMetaClass.Instance.
	/// </summary>
	public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() { return KeyMetaClass.Instance; }

	public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
	{
		internal static readonly GostR341094CryptoKey.KeyMetaClass Instance;

		public KeyMetaClass() { }
		public override System.Type get_ActualType() { return typeof(GostR341094CryptoKey); }

		/// <summary>
		/// The static constructor creates the shared Instance once, before its first use.
		/// </summary>
		static KeyMetaClass()
		{
			Instance = new GostR341094CryptoKey.KeyMetaClass();
		}

		public override object @new(SBCryptoProv.TElCustomCryptoProvider a)
		{
			return new GostR341094CryptoKey(a);
		}
	}

	/// <summary>
	/// Both flags need p, q and a to be non-empty; public also needs y, and secret also needs x.
	/// </summary>
	private void UpdateKeyState()
	{
		// For example, right after Reset with y set through SetKeyProp, FIsPublic becomes true
		// while FIsSecret stays false until x is set.
		FIsPublic = (FP == null ? 0 : FP.Length) > 0 && (FQ == null ? 0 : FQ.Length) > 0 && (FA == null ? 0 : FA.Length) > 0 && (FY == null ? 0 : FY.Length) > 0;
		FIsSecret = (FP == null ? 0 : FP.Length) > 0 && (FQ == null ? 0 : FQ.Length) > 0 && (FA == null ? 0 : FA.Length) > 0 && (FX == null ? 0 : FX.Length) > 0;
	}
}
