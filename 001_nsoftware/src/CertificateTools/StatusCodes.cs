/*
 * Holds a set of integer status codes as named constants, each name ending in the number it holds,
 * so other code in the assembly can refer to these numbers by name instead of as bare literals.
 */
namespace CertificateTools {
  /// <summary>
  /// Because these are const fields, their values are fixed when the code is compiled and copied
  /// into any code that reads them.
  /// </summary>
  internal class StatusCodes {
    public const int Code143             = 143 ;
    public const int Code144             = 144 ;
    public const int Code221            = 221 ;
    public const int Code222         = 222 ;
    public const int Code270              = 270 ;
    public const int Code271              = 271 ;
    public const int Code272       = 272 ;
    public const int Code273  = 273 ;
    public const int Code274       = 274 ;
    public const int Code275          = 275 ;
    public const int Code276          = 276 ;
    public const int Code279 = 279 ;
    public const int Code280            = 280 ;
    /// <summary>
    /// Holds the same value as Code280, so a check against either name matches 280 alike.
    /// </summary>
    public const int Code280B              = 280 ;
    public const int Code281          = 281 ;
    public const int Code282         = 282 ;
    public const int Code283              = 283 ;
    /// <summary>
    /// Shares 283 with Code283, so the two cannot be told apart at run time.
    /// </summary>
    public const int Code283B   = 283 ;
    public const int Code284 = 284 ;
    public const int Code285 = 285 ;
    public const int Code286    = 286 ;
    public const int Code287 = 287 ;
    public const int Code288 = 288 ;
    public const int Code289 = 289 ;
    public const int Code290 = 290 ;
    public const int Code291      = 291 ;
    public const int Code292 = 292 ;
    public const int Code293              = 293 ;
    /// <summary>
    /// This is the only value outside the range 143 to 293.
    /// </summary>
    public const int Code500              = 500 ;
  }
}
