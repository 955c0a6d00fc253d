/*
 * Defines six integer signature type codes, 0 through 5, covering BES, EPES, XAdES, CAdES, PAdES
 * and ASiC.
 */
namespace Core {
	[ClassName("SignatureType")]
	public class SignatureType2 {
			public const int Bes = 0;
			public const int Epes = 1;
			public const int Xades = 2;
			public const int Cades = 3;
			public const int Pades = 4;
			public const int Asic = 5;
	}
}
