/*
 * Declares the enums for JSON web signing and encryption: compression, key types, uses and curves,
 * key management, content encryption and signature algorithms, and result codes for decryption and
 * validation. Each enum numbers its members from 0 in declaration order, so any stored or compared
 * number depends on that order.
 */
using System; using SBJWCrypto; using System.ComponentModel; using System.Collections.Generic; using System.Runtime.InteropServices; using System.Text; using System.IO;
namespace SBJWCrypto {
    public enum TSBJWCompression:int {jwcNone, jwcDeflate}
    /// <summary>
    /// jwdrSuccess is 0, so a zero result means success and every nonzero value names a kind of
    /// failure.
    /// </summary>
    public enum TSBJWDecryptionResult:int {jwdrSuccess, jwdrInvalidInput, jwdrKeyNotFound, jwdrInvalidAuthTag, jwdrInvalidCompression, jwdrFailure}
    public enum TSBJWECCurve:int {jwecUnknown, jwecP256, jwecP384, jwecP521, jwecBP256R1, jwecBP384R1, jwecBP512R1}
    /// <summary>
    /// Unlike the key and signature enums, this one has no unknown member, so 0 is
    /// jwealA128CBC_HS256 and a default-initialized field holds that algorithm.
    /// </summary>
    public enum TSBJWEncAlgorithm:int {jwealA128CBC_HS256, jwealA192CBC_HS384, jwealA256CBC_HS512, jwealA128GCM, jwealA192GCM, jwealA256GCM}
    /// <summary>
    /// jwkalMLDSA44, jwkalMLDSA65 and jwkalMLDSA87 are numbered 18, 19 and 20, after the eighteen
    /// values 0 to 17.
    /// </summary>
    public enum TSBJWKeyAlgorithm:int {jwkalUnknown, jwkalDirect, jwkalRSA1_5, jwkalRSA_OAEP, jwkalRSA_OAEP_256, jwkalA128KW, jwkalA192KW, jwkalA256KW, jwkalECDH_ES, jwkalECDH_ES_A128KW, jwkalECDH_ES_A192KW, jwkalECDH_ES_A256KW, jwkalA128GCMKW, jwkalA192GCMKW, jwkalA256GCMKW, jwkalPBES2_HS256_A128KW, jwkalPBES2_HS384_A192KW, jwkalPBES2_HS512_A256KW, jwkalMLDSA44, jwkalMLDSA65, jwkalMLDSA87}
    public enum TSBJWKeyType:int {jwkUnknown, jwkEllipticCurve, jwkOctetSequence, jwkRSA, jwkAKP}
    public enum TSBJWKeyUse:int {jwuseUnknown, jwuseSignature, jwuseEncryption}
    /// <summary>
    /// jwsalNone is not first, so 0 means unknown rather than "no signature".
    /// </summary>
    public enum TSBJWSignAlgorithm:int {jwsalUnknown, jwsalHS256, jwsalHS384, jwsalHS512, jwsalRS256, jwsalRS384, jwsalRS512, jwsalES256, jwsalES384, jwsalES512, jwsalPS256, jwsalPS384, jwsalPS512, jwsalBP256R1, jwsalBP384R1, jwsalBP512R1, jwsalMLDSA44, jwsalMLDSA65, jwsalMLDSA87, jwsalNone, jwsalES256K, jwsalES512K, jwsalESKP, jwsalMLDSA65_RSA3072_PSS_SHA512, jwsalMLDSA65_ECDSA_BRAINPOOLP256R1_SHA512}
    /// <summary>
    /// jwvrNotSigned is 2 and jwvrInvalidSignature is 4, so an unsigned input gets a result code of
    /// its own, separate from a failed signature.
    /// </summary>
    public enum TSBJWValidationResult:int {jwvrSuccess, jwvrInvalidInput, jwvrNotSigned, jwvrKeyNotFound, jwvrInvalidSignature, jwvrFailure}
}
