/*
 * Wraps the PEM routines in __PEM behind a component whose header, passphrase, algorithm and mode
 * persist between calls. PEMEncode and PEMDecode both make two calls. The first call fills
 * OutSize, then the buffer is resized, the second call does the work, and the buffer is trimmed to
 * the reported size. Any failure leaves OutBuffer empty. PEMDecode passes FHeader by ref, so
 * decoding can replace the header set earlier. EElPEMError is the exception type for this
 * namespace.
 */
using System;
using System.Resources;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBSymmetricCrypto;
using SBTypes;
using SBASN1;
using SBRandom;
using SBCustomCrypto;
using SBCryptoProv;
using SBASN1Tree;
using SBPEM;
using __Types = SBTypes.__Global;
using __Strs = SBStrUtils.__Global;
using __Utils = SBUtils.__Global;
using __Base = SBBaseClasses.__Global;
using __PEM = SBPEM.__Global;
namespace SBPEM {
        /// <summary>
        /// Derives from ESecureBlackboxError; each overload forwards its arguments unchanged to the
        /// base constructor.
        /// </summary>
        public class EElPEMError : SBBaseClasses.ESecureBlackboxError {
            public EElPEMError (string AMessage) : base (AMessage) { }
            public EElPEMError (int AErrorCode, string AMessage) : base (AErrorCode, AMessage) { }
            public EElPEMError (int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) { }
            public EElPEMError (int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) { }
            public EElPEMError (int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
            public EElPEMError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
            public EElPEMError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
            public EElPEMError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
            public EElPEMError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPEMError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPEMError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        }
}  // namespace SBPEM
namespace SBPEM {
        public class Unit : SBPEM.__Global {
        }
}  // namespace SBPEM
namespace SBPEM {
        /// <summary>
        /// Settings here are shared state: Passphrase feeds both directions, Header feeds encoding
        /// and is written back by decoding.
        /// </summary>
        public class TElPEMProcessor : SBBaseClasses.TSBComponentBase {
            /// <summary>
            /// Passed by ref to __PEM.Decode, so every PEMDecode call may overwrite what was set
            /// through Header.
            /// </summary>
            protected internal string FHeader;
            protected internal string FPassphrase;
            protected internal int FEncryptionAlgorithm;
            protected internal TSBSymmetricCryptoMode FEncryptionMode;
            /// <summary>
            /// Defaults the algorithm to the constant 28675 and the mode to CBC; header and
            /// passphrase start null.
            /// </summary>
            public TElPEMProcessor (SBBaseClasses.TSBComponentBase AOwner) {
              FEncryptionAlgorithm = 28675;
              FEncryptionMode = TSBSymmetricCryptoMode.cmCBC;
            }
            public TElPEMProcessor () : this(null) { }
            /// <summary>
            /// When Encrypt is false, the constant 28682 is passed in place of
            /// FEncryptionAlgorithm. Mode and passphrase are still passed, and the return value
            /// reports success.
            /// </summary>
            public bool PEMEncode(byte[] InBuffer, ref byte[] OutBuffer, bool Encrypt) {
              int a;
              byte[] tmp;
              if (Encrypt) {
                a = FEncryptionAlgorithm;
              }
              else {
                a = 28682;
              }
              int OutSize = 0;
              // Sizing pass: OutSize starts at 0 and the result is ignored; only the size written
              // back into OutSize is used.
              __PEM.EncodeEx(InBuffer, ref OutBuffer, ref OutSize, FHeader, a, FEncryptionMode, FPassphrase);
              SBUtils.Unit.SetLength(ref OutBuffer, OutSize);
              // The real encode into a buffer of exactly the size reported by the first pass.
              bool ret = __PEM.EncodeEx(InBuffer, ref OutBuffer, ref OutSize, FHeader, a, FEncryptionMode, FPassphrase);
              if (ret) {
                // Shrinks or grows the buffer when the encoder reports a different length, e.g. a
                // 1000-byte buffer with OutSize 980 becomes 980 bytes.
                if (((tmp = OutBuffer) == null ? 0 : tmp.Length) != OutSize) {
                  SBUtils.Unit.SetLength(ref OutBuffer, OutSize);
                }
              }
              else {
                // On failure the output is emptied so callers never see a partial result.
                SBUtils.Unit.SetLength(ref OutBuffer, 0);
              }
              
              return ret;
            }
            /// <summary>
            /// Returns __PEM.Decode's code. Only 7427 from the first pass leads to a resize and a
            /// second decode; any other first result empties the output and is returned as is.
            /// </summary>
            public int PEMDecode(byte[] InBuffer, ref byte[] OutBuffer) {
              int OutSize = 0;
              int ret = __PEM.Decode(InBuffer, ref OutBuffer, FPassphrase, ref OutSize, ref FHeader);
              if (ret == 7427) {
                SBUtils.Unit.SetLength(ref OutBuffer, OutSize);
                ret = __PEM.Decode(InBuffer, ref OutBuffer, FPassphrase, ref OutSize, ref FHeader);
                // Zero from the second pass is taken as success; any other value empties the
                // buffer and becomes the return value.
                if (ret == 0) {
                  byte[] tmp_2;
                  if (((tmp_2 = OutBuffer) == null ? 0 : tmp_2.Length) != OutSize) {
                    SBUtils.Unit.SetLength(ref OutBuffer, OutSize);
                  }
                }
                else {
                  SBUtils.Unit.SetLength(ref OutBuffer, 0);
                }
                
              }
              else {
                SBUtils.Unit.SetLength(ref OutBuffer, 0);
              }
              
              return ret;
            }
            /// <summary>
            /// Read after PEMDecode to get the header found by the decoder.
            /// </summary>
            public string Header {
              get { return FHeader; }
              set { FHeader = value; }
            }
            public string Passphrase {
              get { return FPassphrase; }
              set { FPassphrase = value; }
            }
            /// <summary>
            /// Used only by PEMEncode, and only when Encrypt is true.
            /// </summary>
            public int EncryptionAlgorithm {
              get { return FEncryptionAlgorithm; }
              set { FEncryptionAlgorithm = value; }
            }
            /// <summary>
            /// Passed to every EncodeEx call whether or not Encrypt is set; PEMDecode does not use
            /// it.
            /// </summary>
            public TSBSymmetricCryptoMode EncryptionMode {
              get { return FEncryptionMode; }
              set { FEncryptionMode = value; }
            }
        }
}  // namespace SBPEM
