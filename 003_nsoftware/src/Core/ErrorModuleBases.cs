/*
 * Base values for per-module error codes. Every base is a multiple of 1048576 (0x100000), so each
 * module owns a block of 1048576 codes, and a module's codes are its base plus an offset. For
 * example, SB_ERROR_FTP is 18 × 1048576, and GeneralErrorCodes adds 1 to 9 to SB_ERROR_BASE.
 */
namespace Core {
  public class ErrorModuleBases {
  public const int SB_ERROR_BASE = 1048576;
  public const int SB_ERROR_ASIC = 16777216;
  public const int SB_ERROR_DC = 17825792;
  public const int SB_ERROR_FTP = 18874368;
  public const int SB_ERROR_HTTP = 19922944;
  public const int SB_ERROR_KMIP = 20971520;
  public const int SB_ERROR_MAIL = 22020096;
  public const int SB_ERROR_OCSP = 23068672;
  public const int SB_ERROR_OFFICE = 24117248;
  public const int SB_ERROR_OTP = 25165824;
  public const int SB_ERROR_PDF = 26214400;
  public const int SB_ERROR_PGP = 27262976;
  public const int SB_ERROR_PKI = 28311552;
  public const int SB_ERROR_POP3 = 29360128;
  public const int SB_ERROR_SAML = 30408704;
  public const int SB_ERROR_SFTP = 31457280;
  public const int SB_ERROR_SMTP = 32505856;
  public const int SB_ERROR_SOAP = 33554432;
  public const int SB_ERROR_SSH = 34603008;
  public const int SB_ERROR_TLS = 35651584;
  public const int SB_ERROR_TSP = 36700160;
  public const int SB_ERROR_WEBDAV = 37748736;
  public const int SB_ERROR_WEBSOCKET = 38797312;
  public const int SB_ERROR_XML = 39845888;
  public const int SB_ERROR_ARCHIVE = 40894464;
  public const int SB_ERROR_CLOUD = 41943040;
  public const int SB_ERROR_CRYPTO = 42991616;
  /// <summary>
  /// The sequence jumps here. AUTH is 48 × 1048576, which skips the multiples 42 to 47 that would
  /// follow CRYPTO at 41.
  /// </summary>
  public const int SB_ERROR_AUTH = 50331648;
  public const int SB_ERROR_VAULT = 51380224;
  public const int SB_ERROR_UTILS = 52428800;
  public const int SB_ERROR_JADES = 53477376;
  }
}
