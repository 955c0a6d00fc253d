/*
 * Decrypts an AES-encrypted entry read from an underlying stream and checks its 10-byte
 * authentication footer. The constructor reads the salt and the 2-byte password verifier, derives
 * keys through the supplied context, and rejects a wrong password. FillBuffer then reads
 * ciphertext in chunks, feeds it to the keyed hash, and decrypts it in place with the counter
 * cipher; at the data end it also reads and compares the footer. ReadByte and Read hand out
 * decrypted bytes from the shared buffer, with Position tracking how far into the entry's length
 * they have got.
 */
using System;
using System.Security.Cryptography;

namespace Compression.Bzip2{
	internal sealed class AesDecryptStream : SyX
	{
        internal SyX BaseStream;
        internal byte[] Salt = null;
        internal byte[] PasswordVerifier = new byte[2];
        internal byte[] AesKey = null;
        internal byte[] AuthKey = null;
        internal AesCtrCipher Counter = null;
        internal AesStrength Strength = null;
        internal byte[] Buffer = new byte[16000];
		internal int BufferPos = 0;
		internal int BufferFill = 0;
		internal bool AtEnd = false;
        internal long DataEnd = 0;
		internal long Position = 0;
        internal byte[] AuthCode = null;
        internal KeyedHashAlgorithm Hmac = null;
        public AesDecryptStream(SyX bufferedInputStream, byte[] password, int aesStrength, long length, SSK aesContext) {
        		try {
				BaseStream = bufferedInputStream;
	    			AuthCode = new byte[10]; // 10 zeros
				Strength = new AesStrength(aesStrength); // 24 if level 2 (192 bit encryption) 
 			
		    		Salt = new byte[Strength.GetSaltLength()];  // salt, 12 if level 2   
			    	bufferedInputStream.Read(Salt, 0, Strength.GetSaltLength()); // read salt value
			    	bufferedInputStream.Read(PasswordVerifier, 0, 2); // read the password verification value
					aesContext.e(password, Salt, Strength);
			    	
			    	AesKey = aesContext.n(); // derived decryption key
			    	AuthKey = aesContext.K(); // hmac deryption key
					byte[] passwordVerifier = aesContext.X(); // new value of password verifying value
		    		// If SNj.I rejects the pair, construction ends with error 105 before any entry
		    		// data is read.
		    		if (!SNj.I(passwordVerifier, PasswordVerifier)) throw new SNv(105, "The password is missing or incorrect.");
		    		Counter = new AesCtrCipher(AesKey);
		    		Hmac = Bj.b("hmacsha1");
		    		Bj.y(Hmac, AuthKey);
		    		Hmac.Initialize();
				} catch(System.Security.Cryptography.CryptographicException) {
					throw new SNv(199, "Error creating keys.");
				}
				DataEnd = length;
				// Position already counts the salt and verifier bytes that were consumed, so
				// DataEnd - 10 marks where the authentication footer starts.
				Position = Salt.Length + 2; 
		}
    	private int RoundUp(int i1, int i2) {
     		return (i1 + (i2 - 1)) / i2 * i2;
    	}

		/// <summary>
		/// Returns how many decrypted bytes, up to i, lie between BufferPos and BufferFill after
		/// reading more if needed, or -1 once the footer has been handled and nothing is left.
		/// </summary>
		private int FillBuffer(int i) {
		    if (BufferPos == Buffer.Length) {
		        BufferPos = 0;
		        BufferFill = 0;
		    }
		    int start = BufferFill;
		    int available = BufferFill - BufferPos;
		    if (available >= i) return i;
		    if (AtEnd) {
		        if (available > 0) {
		          return available;
		        }
		        else return -1;
		    }
		    int c = 0;
		    bool complete = false;
		    if (BufferFill < Buffer.Length) {
		        c = 1024;
		        // Reads 1024 bytes by default, or enough to cover the request rounded up to a
		        // whole block, but never past the end of the buffer.
		        if (i > (c + available)) c = RoundUp(i - available, Counter.GetBlockSize());
		        if (c > (Buffer.Length - BufferFill)) c = Buffer.Length - BufferFill;      
		        // If this read would reach the footer, it is cut to the bytes left before the
		        // footer and the data is marked complete; for example, DataEnd 100, Position 14
		        // and nothing buffered give c = 100 - 0 - 10 - 14 = 76.
		        if ((Position + available + 10 + c) < DataEnd) {}
		        else {
		            c = (int)(DataEnd - available - 10 - Position);
		            complete = true;
		        }
	      	}
	      	// Short reads from the base stream are repeated until the whole chunk has arrived.
	      	while (c > 0) {
		        int ic = BaseStream.Read(Buffer, BufferFill, c);
		        if (ic == -1) throw new System.IO.IOException("Unexpected EOF; AES footer not found.");
		        c -= ic;
		        BufferFill += ic;
		    }
		    int iC = BufferFill - start;
		    if (complete) {
		        AtEnd = true;
		        // The final chunk may not be a whole block, so the decrypt length is rounded up,
		        // 76 to 80, to pass the cipher's block check; BufferFill still counts only the 76
		        // real bytes.
		        iC = RoundUp(iC, Counter.GetBlockSize()); 
		        for(int i2 = 0; i2 < 10; i2++) {
        			int l = BaseStream.ReadByte();
		            if (l == -1) throw new System.IO.IOException("Unexpected end of AES data: could not read footer.");
		            AuthCode[i2] = (byte)l;
		            }
		    }

		    try {
		        // The hash is fed the ciphertext before Counter decrypts it in place, so this
		        // order must be kept.
		        Hmac.TransformBlock(Buffer, start, BufferFill - start, Buffer, start);
                if (complete) {
                    Hmac.TransformFinalBlock(new byte[0], 0, 0);
                    byte[] computed = Bj.r(Hmac);
                    for(int i3 = 0; i3 < AuthCode.Length; i3++)
                        if (AuthCode[i3] != computed[i3]) throw new System.IO.IOException("Authentication code mismatch in AES block.");
                }
            } catch(Exception e) { throw new System.IO.IOException(SNv.M(e)); }   
            Counter.TransformBytes(Buffer, start, iC);
            available = BufferFill - BufferPos;
            if (available >= i) return i;
            return available;
		}

		public override int ReadByte()
		{
		    if (FillBuffer(1) == -1) return -1; // EOF while filling buffer
		    if ((Position + 10) == DataEnd) return -1; // caller will detect the encryption auth code
		    Position++;
			return Buffer[BufferPos++] & 0xff;
		}

		public override int Read(byte[] abyte0, int i, int i1)
		{	
			if (i1 == 0) return 0; //	Check for empty read
            int j = FillBuffer(i1);
		    if (j == -1) return -1;
		    System.Buffer.BlockCopy(Buffer, BufferPos, abyte0, i, j);
		    BufferPos += j;
		    Position += j;
		    return j;
		}// read
	}
}
