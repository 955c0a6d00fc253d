/*
 * Turns one algorithm name, or two names separated by ';', into four integer identifiers: a cipher
 * id for each of two positions, plus a key derivation id and a hash id. ParseAlgorithms first
 * calls ResetDefaults, then matches the first name and after it the second against fixed names.
 * The read-only properties expose the result.
 */
namespace CadesSigning
{	
	internal class PbeSelection
	{
		protected internal int FirstCipherId;
		
		protected internal int SecondCipherId;
		
		protected internal int KdfId;
		
		protected internal int HashId;
		
		public PbeSelection()
		{
			ResetDefaults();
		}
		
		/// <summary>
		/// The default first and second cipher ids are the same ones the name "legacy" selects in
		/// each position.
		/// </summary>
		public void  ResetDefaults()
		{
			FirstCipherId = 29187;
			SecondCipherId = 29189;
			KdfId = 28679;
			HashId = 28929;
		}

        /// <summary>
        /// Returns false as soon as a name is not recognised, and the fields keep whatever was set
        /// up to that point. A bad first name leaves the defaults, while a bad second name leaves
        /// the first cipher and any KDF and hash it chose. When both names pick a PBES2 entry, the
        /// second one's hash wins: "PBES2-PBKDF2-SHA256-AES256;PBES2-PBKDF2-SHA1-AES256" ends with
        /// HashId 28929.
        /// </summary>
        public bool ParseAlgorithms(string algorithms)
		{
			string[] parts = ErrorUtils._Epc(algorithms, ';', true);
			int count;
			if (parts != null)
			{
				count = parts.Length;
			}
			else
			{
				count = 0;
			}

			string firstName, secondName;
			// The input is split only when there are exactly two parts. A single name, null parts
			// or any other count applies the whole string to both positions, so "PBE-SHA1-3DES"
			// sets both ciphers to 29187.
			if (count == 2)
			{
				firstName = parts[0];
				secondName = parts[1];
			}
			else
			{
				firstName = algorithms;
				secondName = algorithms;
			}

            ResetDefaults();
			bool result = true;
			if (ErrorUtils._akc(firstName, "PBE-SHA1-RC4-128"))
			{
				FirstCipherId = 29185;
			}
			else if (ErrorUtils._akc(firstName, "PBE-SHA1-RC4-40"))
			{
				FirstCipherId = 29186;
			}
			else if ((ErrorUtils._akc(firstName, "PBE-SHA1-3DES"))?true : ErrorUtils._akc(firstName, "legacy"))
			{
				// In the first position, "legacy" selects the same id as PBE-SHA1-3DES.
				FirstCipherId = 29187;
			}
			else if (ErrorUtils._akc(firstName, "PBE-SHA1-RC2-128"))
			{
				FirstCipherId = 29188;
			}
			else if (ErrorUtils._akc(firstName, "PBE-SHA1-RC2-40"))
			{
				FirstCipherId = 29189;
			}
			else if (ErrorUtils._akc(firstName, "PBES2-PBKDF2-SHA256-AES256"))
			{
				FirstCipherId = 29250;
				KdfId = 28679;
				HashId = 28932;
			}
			else if (ErrorUtils._akc(firstName, "PBES2-PBKDF2-SHA1-AES256"))
			{
				FirstCipherId = 29250;
				KdfId = 28679;
				HashId = 28929;
			}
			else
			{
				result = false;
				return result;
			}
			if (ErrorUtils._akc(secondName, "PBE-SHA1-RC4-128"))
			{
				SecondCipherId = 29185;
			}
			else if (ErrorUtils._akc(secondName, "PBE-SHA1-RC4-40"))
			{
				SecondCipherId = 29186;
			}
			else if (ErrorUtils._akc(secondName, "PBE-SHA1-3DES"))
			{
				SecondCipherId = 29187;
			}
			else if (ErrorUtils._akc(secondName, "PBE-SHA1-RC2-128"))
			{
				SecondCipherId = 29188;
			}
			else if ((ErrorUtils._akc(secondName, "PBE-SHA1-RC2-40"))?true : ErrorUtils._akc(secondName, "legacy"))
			{
				// In the second position, "legacy" selects the id of PBE-SHA1-RC2-40 instead.
				SecondCipherId = 29189;
			}
			else if (ErrorUtils._akc(secondName, "PBES2-PBKDF2-SHA256-AES256"))
			{
				SecondCipherId = 29250;
				KdfId = 28679;
				HashId = 28932;
			}
			else if (ErrorUtils._akc(secondName, "PBES2-PBKDF2-SHA1-AES256"))
			{
				SecondCipherId = 29250;
				KdfId = 28679;
				HashId = 28929;
			}
			else
			{
				result = false;
				return result;
			}
			return result;
		}
		
		public int FirstCipher
		{
			get
			{
				return FirstCipherId;
			}
		}
		
		public int SecondCipher
		{
			get
			{
				return SecondCipherId;
			}
		}
		
		public int Kdf
		{
			get
			{
				return KdfId;
			}
		}
		
		public int Hash
		{
			get
			{
				return HashId;
			}
		}
	}
}
