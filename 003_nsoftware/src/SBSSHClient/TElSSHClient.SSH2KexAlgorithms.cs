/*
 * Generates the client's ephemeral key-exchange values for SSH2 and combines them with the peer's
 * values. It also maps algorithm names to table indices and encodes terminal modes for a pty
 * request. The generators pick their parameters from FSSH2Params.KexAlgorithm and leave their
 * results in the fields FDHParams, FECDHParams, FC25519Params, FC448Params and FHybridParams. Each
 * Power method reads the private key that the matching Generate method stored, so it must run
 * after that method. The hybrid generator creates an ML-KEM key pair and then calls the ECDH or
 * Curve25519 generator for the classical half.
 */
using System;

using SBDumper;

namespace SBSSHClient {

/* TElSSHClient */

public partial class TElSSHClient : SBSSHCommon.TElSSHClass
{
	/// <summary>
	/// Fills FDHParams for a finite-field Diffie-Hellman exchange: the prime P chosen by algorithm
	/// number, generator G, a derived Q, and the public value E computed from the private exponent
	/// X.
	/// </summary>
	protected internal void SSH2KexDHGroupGenerate()
	{
		// Each group of algorithm numbers maps to one fixed hex prime; for a number that matches
		// no branch, P keeps whatever value it already held.
		if ((FSSH2Params.KexAlgorithm == 1) || (FSSH2Params.KexAlgorithm == 22))
        {
            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF");
        }
		else if ((FSSH2Params.KexAlgorithm == 2) || (FSSH2Params.KexAlgorithm == 24) || (FSSH2Params.KexAlgorithm == 23))
        {
            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF");
        }
        else if (FSSH2Params.KexAlgorithm == 25)
        {
            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF");
        }
        else if (FSSH2Params.KexAlgorithm == 26)
        {
            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF");
        }
        else if (FSSH2Params.KexAlgorithm == 27)
        {
            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DCC4024FFFFFFFFFFFFFFFF");
        }
        else if (FSSH2Params.KexAlgorithm == 28)
        {
            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF");
        }
		// The generator is the hex value 02 for every group.
		SBMath.__Global.LInit(ref FDHParams.G, "02");
		SBMath.TLInt tmp;
		SBMath.__Global.LCreate(out tmp);
		// Q is P minus the freshly created tmp, then halved by the one-bit right shift; tmp is
		// destroyed at once because it serves only this subtraction.
		SBMath.__Global.LSub(FDHParams.P, tmp, ref FDHParams.Q);
		SBMath.__Global.LShr(ref FDHParams.Q);
		SBMath.__Global.LDestroy(ref tmp);
		// E = G^X mod P reads FDHParams.X, so GenerateDHX has to run before the modular power.
		GenerateDHX();
		SBMath.__Global.LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);
		// These trace lines are written only when a dumper exists and its level is not ddlNone;
		// they log G, P, E and Q as strings.
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "Done");
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHG=" + SBMath.__Global.LToStr(FDHParams.G));
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHP=" + SBMath.__Global.LToStr(FDHParams.P));
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHE=" + SBMath.__Global.LToStr(FDHParams.E));
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHQ=" + SBMath.__Global.LToStr(FDHParams.Q));
		}
	}

	/// <summary>
	/// Produces an ephemeral EC key pair in FECDHParams. ExplicitCurve -1 means the curve is looked
	/// up from the negotiated algorithm; any other value is used directly as the curve index.
	/// </summary>
	protected internal void SSH2KexECDHGroupGenerate(int ExplicitCurve)
	{
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexECDHGroupGenerate", "");
		int i;
		if (ExplicitCurve == -1)
		{
			// The table holds 14 entries; the first index whose value equals KexAlgorithm wins,
			// and if none matches, CurveID keeps its previous value.
			for (i = 0; i <= 13; i++)
			{
				if (SBSSHConstants.__Global.SSH2EllipticCurvesKexTable[i] == FSSH2Params.KexAlgorithm)
				{
					FECDHParams.CurveID = i;
					break;
				}
			}
		}
		else
		{
			FECDHParams.CurveID = ExplicitCurve;
		}
		SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
		try
		{
			// CurveID indexes a second table that gives the curve identifier the key material
			// understands, so both tables must stay aligned by index.
			KeyMaterial.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FECDHParams.CurveID];
			int ByteLength;
			// The coordinate width in bytes comes from the bit length of P: for field type 24577
			// it is ceil(bits/8), otherwise ceil((bits-1)/8). For 521 bits that gives (521+7)>>3 =
			// 66 in the first case and (521+6)>>3 = 65 in the second; for 256 bits both give 32.
			if (KeyMaterial.FieldType == 24577)
				ByteLength = (SBBufferUtils.__Global.BufferBitCount(KeyMaterial.P, 0, KeyMaterial.P != null ? KeyMaterial.P.Length : 0) + 7) >> 3;
			else
				ByteLength = ((SBBufferUtils.__Global.BufferBitCount(KeyMaterial.P, 0, KeyMaterial.P != null ? KeyMaterial.P.Length : 0) + 7) - 1) >> 3;
			KeyMaterial.Generate();
			// D is copied at its own length with no padding, unlike QX and QY below.
			SBUtils.__Global.SetLength(ref FECDHParams.D, KeyMaterial.D != null ? KeyMaterial.D.Length : 0);
			SBBufferUtils.__Global.SBMove(KeyMaterial.D, 0, FECDHParams.D, 0, KeyMaterial.D != null ? KeyMaterial.D.Length : 0);
			SBUtils.__Global.SetLength(ref FECDHParams.QX, ByteLength);
			// QX is right-aligned in a ByteLength buffer and the leading gap is set to zero,
			// giving a fixed-width big-endian value. For example, with ByteLength 32 and a 31-byte
			// QX, the bytes land at offset 1 and byte 0 is zeroed.
			SBBufferUtils.__Global.SBMove(KeyMaterial.QX, 0, FECDHParams.QX, ByteLength - (KeyMaterial.QX != null ? KeyMaterial.QX.Length : 0), KeyMaterial.QX != null ? KeyMaterial.QX.Length : 0);
			for (i = 0; i <= ByteLength - (KeyMaterial.QX != null ? KeyMaterial.QX.Length : 0) - 1; i++)
				FECDHParams.QX[i] = 0;
			SBUtils.__Global.SetLength(ref FECDHParams.QY, ByteLength);
			SBBufferUtils.__Global.SBMove(KeyMaterial.QY, 0, FECDHParams.QY, ByteLength - (KeyMaterial.QY != null ? KeyMaterial.QY.Length : 0), KeyMaterial.QY != null ? KeyMaterial.QY.Length : 0);
			for (i = 0; i <= ByteLength - (KeyMaterial.QY != null ? KeyMaterial.QY.Length : 0) - 1; i++)
				FECDHParams.QY[i] = 0;
			// Q is the uncompressed point encoding: the byte 0x04 followed by X and Y at equal
			// fixed width.
			FECDHParams.Q = SBBufferUtils.__Global.SBConcatArrays((byte) 0x04, FECDHParams.QX, FECDHParams.QY);
		}
		catch (Exception E)
		{
			// A failure is logged and swallowed, so the caller gets no exception and FECDHParams
			// may be only partly updated.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "SSH2KexECDHGroupGenerate", E);
			return;
		}
		finally
		{
			// The key material is freed on every path, including the early return from the catch
			// block.
			object KeyObject = KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref KeyObject);
		}
	}

	/// <summary>
	/// Creates a Curve25519 key pair: 32 random bytes, clamped, then multiplied by the base point
	/// to give PublicKey.
	/// </summary>
	protected internal void SSH2KexC25519Generate()
	{
		int i;
		byte[] serverpublic = null;
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC25519Generate", "");
		SBUtils.__Global.SetLength(ref FC25519Params.PrivateKey, 32);
		for (i = 0; i <= 31; i++)
			FC25519Params.PrivateKey[i] = (byte) SBRandom.__Global.SBRndGenerate(255);
		// Clamping clears the low three bits of the first byte, clears the top bit of the last
		// byte and sets its second-highest bit, as the scalar format for Curve25519 requires.
		FC25519Params.PrivateKey[0] &= 248;
		FC25519Params.PrivateKey[31] &= 127;
		FC25519Params.PrivateKey[31] |= 64;
		try
		{
			SBUtils.__Global.SetLength(ref serverpublic, 32);
			// Despite its name, serverpublic holds the little-endian u-coordinate 9, the
			// Curve25519 base point, so the multiplication below yields this side's public key.
			serverpublic[0] = 9;
			for (i = 1; i <= 31; i++)
				serverpublic[i] = 0;
			SBUtils.__Global.SetLength(ref FC25519Params.PublicKey, 32);
			SBEdMath.__Global.CryptoScalarMult25519(FC25519Params.PrivateKey, serverpublic, FC25519Params.PublicKey);
		}
		finally
		{
			// The temporary base-point buffer is released even if the scalar multiplication
			// throws.
			SBUtils.__Global.ReleaseArray(ref serverpublic);
		}
	}

	/// <summary>
	/// Creates a Curve448 key pair: 56 random bytes as the private scalar, multiplied by the base
	/// point with u-coordinate 5 to give PublicKey.
	/// </summary>
	protected internal void SSH2KexC448Generate()
	{
		int i;
		byte[] serverpublic = null;
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC448Generate", "");
		SBUtils.__Global.SetLength(ref FC448Params.PrivateKey, 56);
		for (i = 0; i <= 55; i++)
			FC448Params.PrivateKey[i] = (byte) SBRandom.__Global.SBRndGenerate(255);
		try
		{
			SBUtils.__Global.SetLength(ref serverpublic, 56);
			serverpublic[0] = 0x05;
			for (i = 1; i <= 55; i++)
				serverpublic[i] = 0;
			SBUtils.__Global.SetLength(ref FC448Params.PublicKey, 56);
			// No bits are masked here; the 56 random bytes go to the scalar multiplication as
			// generated.
			SBEdMath.__Global.CryptoScalarMult448(FC448Params.PrivateKey, serverpublic, FC448Params.PublicKey);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref serverpublic);
		}
	}

    /// <summary>
    /// Prepares both halves of a hybrid post-quantum exchange: an ML-KEM key pair plus a classical
    /// ECDH or Curve25519 key pair.
    /// </summary>
    protected internal void SSH2KexHybridGenerate()
    {
        SBMLKEM.TSBMLKEMParams MLKEMParams = new SBMLKEM.TSBMLKEMParams();
        byte[] PublicKey, PrivateKey;

        PrivateKey = null;
        PublicKey = null;
        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
        {
            SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexHybridGenerate", "");
        }
        
        // Algorithm 29 selects ML-KEM set 3 with curve 25101, 31 selects set 3 with curve 25167,
        // and any other number falls through to set 4 with curve 25102.
        if (FSSH2Params.KexAlgorithm == 29)
        {
            FHybridParams.MLKEMParams = 3;
            FHybridParams.Curve = 25101;
        }
        else if(FSSH2Params.KexAlgorithm == 31)
        {
            FHybridParams.MLKEMParams = 3;
            FHybridParams.Curve = 25167;
        }
        else
        {
            FHybridParams.MLKEMParams = 4;
            FHybridParams.Curve = 25102;
        }
        
        // The parameter set fixes the key and ciphertext sizes, so both buffers are sized from
        // MLKEMParams before the key pair is generated into them.
        SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, FHybridParams.MLKEMParams);
        SBUtils.__Global.SetLength(ref PublicKey, MLKEMParams.PublicKeyLength);
        SBUtils.__Global.SetLength(ref PrivateKey, MLKEMParams.SecretKeyLength);
        SBMLKEM.__Global.ML_KEM_Keypair(MLKEMParams, PublicKey, PrivateKey);
        FHybridParams.PrivateKeyPQ = PrivateKey;
        FHybridParams.PublicKeyPQ = PublicKey;
        // PQReplyLen records the ML-KEM ciphertext length for this parameter set.
        FHybridParams.PQReplyLen = MLKEMParams.CiphertextLength;

        // Curves 25101 and 25102 pass ECDH table index 0 or 1 explicitly, which skips the lookup
        // by algorithm; every other curve value, here 25167, uses Curve25519.
        if (FHybridParams.Curve == 25101 || FHybridParams.Curve == 25102)
        {
            SSH2KexECDHGroupGenerate(FHybridParams.Curve == 25101 ? 0 : 1);
        }
        else
        {
            SSH2KexC25519Generate();
        }
        // The combined key K starts empty at this point.
        FHybridParams.K = SBUtils.__Global.EmptyArray();
    }

    /// <summary>
    /// Returns the index of the first of the 32 key-exchange names equal to KexStr, or -1 when none
    /// matches.
    /// </summary>
    protected internal int SSH2GetKexByName(string KexStr)
	{
		int i;
		int Result = -1;
		for (i = 0; i <= 31; i++)
		{
			if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2KexStrings[i], KexStr) == 0)
			{
				Result = i;
				break;
			}
		}
		return Result;
	}

	/// <summary>
	/// Same linear search over the 37 cipher names; -1 means unknown.
	/// </summary>
	protected internal int SSH2GetEncryptionAlgorithmByName(string EncStr)
	{
		int i;
		int Result = -1;
		for (i = 0; i <= 36; i++)
		{
			if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CipherStrings[i], EncStr) == 0)
			{
				Result = i;
				break;
			}
		}
		return Result;
	}

	/// <summary>
	/// Same linear search over the 61 public-key algorithm names; -1 means unknown.
	/// </summary>
	protected internal int SSH2GetPublicKeyAlgorithmByName(string PubStr)
	{
		int i;
		int Result = -1;
		for (i = 0; i <= 60; i++)
		{
			if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2PublicStrings[i], PubStr) == 0)
			{
				Result = i;
				break;
			}
		}
		return Result;
	}

	/// <summary>
	/// Same linear search over the 21 MAC names; -1 means unknown.
	/// </summary>
	protected internal int SSH2GetMacAlgorithmByName(string MacStr)
	{
		int i;
		int Result = -1;
		for (i = 0; i <= 20; i++)
		{
			if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2MacStrings[i], MacStr) == 0)
			{
				Result = i;
				break;
			}
		}
		return Result;
	}

	/// <summary>
	/// Same linear search over the 3 compression names; -1 means unknown.
	/// </summary>
	protected internal int SSH2GetCompressionAlgorithmByName(string CompStr)
	{
		int i;
		int Result = -1;
		for (i = 0; i <= 2; i++)
		{
			if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CompStrings[i], CompStr) == 0)
			{
				Result = i;
				break;
			}
		}
		return Result;
	}

	/// <summary>
	/// Builds the encoded terminal-modes string for a pty request: a sequence of one-byte opcodes,
	/// each followed by a big-endian 32-bit value, ending with opcode 0.
	/// </summary>
	protected internal byte[] SSH2EncodePtyModes(SBSSHTerm.TElTerminalInfo TerminalInfo)
	{
		byte[] Result = SBUtils.__Global.EmptyArray();
		if (TerminalInfo == null)
		{
			// Without terminal info, the 47 default opcode/value pairs from the two parallel
			// constant tables are emitted in table order.
			for (int i = 0; i <= 46; i++)
			{
				byte[] A = Result;
				byte[] B = SBBufferUtils.__Global.GetByteArrayFromByte(SBSSHConstants.__Global.PtyCodesFirsts[i]);
				byte[] C = SBBufferUtils.__Global.GetByteArrayFromDWordBE(SBSSHConstants.__Global.PtyCodesSeconds[i]);
				Result = SBBufferUtils.__Global.SBConcatArrays(A, B, C);
				SBUtils.__Global.ReleaseArray(ref A);
				SBUtils.__Global.ReleaseArray(ref C);
			}
		}
		else
		{
			// With terminal info, opcodes 1 to 159 are read from the indexer, and short.MinValue
			// marks an opcode that is not set and is skipped.
			for (int i = 1; i <= 159; i++)
			{
				short TextMode = default(short);
				try
				{
					TextMode = TerminalInfo[(short) i];
					if (TextMode != short.MinValue)
					{
						byte[] A = Result;
						byte[] B = SBBufferUtils.__Global.GetByteArrayFromByte((byte) i);
						// A negative mode value is sign-extended by the cast, so -1 is encoded as
						// FFFFFFFF.
						byte[] C = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint) TextMode);
						Result = SBBufferUtils.__Global.SBConcatArrays(A, B, C);
						SBUtils.__Global.ReleaseArray(ref A);
						SBUtils.__Global.ReleaseArray(ref B);
						SBUtils.__Global.ReleaseArray(ref C);
					}
				}
				catch (Exception E)
				{
					// A failure for one opcode is passed to the default handler; it is rethrown
					// only if the handler returns true, otherwise that opcode is left out and the
					// loop continues.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;
				}
			}
		}
		// Opcodes 128 and 129, the input and output speeds in the SSH terminal-mode encoding, are
		// always appended with the value 0x9600, which is 38400.
		byte[] t1 = Result;
		byte[] t2 = SBBufferUtils.__Global.GetByteArrayFromByte((byte)(128));
		byte[] t3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(0x9600));
		Result = SBBufferUtils.__Global.SBConcatArrays(t1, t2, t3);
		SBUtils.__Global.ReleaseArray(ref t1);
		SBUtils.__Global.ReleaseArray(ref t2);
		SBUtils.__Global.ReleaseArray(ref t3);
		t1 = Result;
		t2 = SBBufferUtils.__Global.GetByteArrayFromByte((byte)(129));
		t3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(0x9600));
		Result = SBBufferUtils.__Global.SBConcatArrays(t1, t2, t3);
		SBUtils.__Global.ReleaseArray(ref t1);
		SBUtils.__Global.ReleaseArray(ref t2);
		SBUtils.__Global.ReleaseArray(ref t3);
		t1 = Result;
		// The single zero byte ends the mode list.
		Result = SBBufferUtils.__Global.SBConcatArrays(t1,(byte)(0x00));
		SBUtils.__Global.ReleaseArray(ref t1);
		return Result;
	}

	/// <summary>
	/// Computes D = A^B mod C by working modulo C·4369 and scaling back down. For example, A=2,
	/// B=5, C=7: M = 30583, 2^5 mod M = 32, 32·4369 = 139808, 139808 mod 30583 = 17476, and 17476 /
	/// 4369 = 4, which equals 32 mod 7.
	/// </summary>
	protected internal void SSH2KexDHPower(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt C, ref SBMath.TLInt D)
	{
		SBMath.TLInt M, Tmp;
		SBMath.__Global.LCreate(out M);
		SBMath.__Global.LCreate(out Tmp);
		SBMath.__Global.LMultSh(C,  4369, ref M);
		SBMath.__Global.LMModPower(A, B, M, ref Tmp, null, null, false);
		SBMath.__Global.LMultSh(Tmp, 4369, ref D);
		// Because Tmp is below M, Tmp·4369 mod (C·4369) equals 4369·(Tmp mod C), so dividing by
		// 4369 leaves Tmp mod C.
		SBMath.__Global.LModEx(D, M, ref Tmp);
		SBMath.__Global.LDivSh(Tmp,  4369, ref D, ref M);
		// Trimming drops leading zero words from the quotient before the temporaries are
		// destroyed.
		SBMath.__Global.LTrim(ref D);
		SBMath.__Global.LDestroy(ref M);
		SBMath.__Global.LDestroy(ref Tmp);
	}

	/// <summary>
	/// Derives the 32-byte Curve25519 shared value K from the stored private key and the peer's
	/// value QS, so SSH2KexC25519Generate must have filled PrivateKey first.
	/// </summary>
	protected internal void SSH2KexC25519Power(byte[] QS)
	{
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC25519Power", "");
		SBUtils.__Global.SetLength(ref FC25519Params.K, 32);
		SBEdMath.__Global.CryptoScalarMult25519(FC25519Params.PrivateKey, QS, FC25519Params.K);
	}

	/// <summary>
	/// Derives the 56-byte Curve448 shared value K from the stored private key and QS, after
	/// SSH2KexC448Generate has set PrivateKey.
	/// </summary>
	protected internal void SSH2KexC448Power(byte[] QS)
	{
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC448Power", "");
		SBUtils.__Global.SetLength(ref FC448Params.K, 56);
		SBEdMath.__Global.CryptoScalarMult448(FC448Params.PrivateKey, QS, FC448Params.K);
	}
}
} // namespace SBSSHClient
