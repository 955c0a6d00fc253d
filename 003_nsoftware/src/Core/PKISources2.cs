/*
 * Integer codes for PKI sources, with None as zero.
 */
using System;

namespace Core
{
    [ClassName("PKISources")]
	public class PKISources2  /* enum */
	{
		public const int
			None = 0,
			File = 1,
			Storage = 2,
			Pkcs11 = 3,
			Memory = 4,
			Network = 5;
	}
}
