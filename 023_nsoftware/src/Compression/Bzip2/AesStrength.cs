/*
 * Maps an AES strength level to key and salt lengths in bytes: levels 1, 2 and 3 give 16, 24 and
 * 32-byte keys, and each salt is half its key, so level 2 yields a 12-byte salt. Any other level
 * throws IOException.
 */
namespace Compression.Bzip2{
	internal sealed class AesStrength
	{
		private int m_keyLength = 0;
		private int m_saltLength = 0;
    		public AesStrength(int level) {
        			if (level == 3) {
            				m_keyLength = 32;
        			} else if (level == 2) {
            				m_keyLength = 24;
        			} else if (level == 1) {
            				m_keyLength = 16;
        			} else {
            				throw new System.IO.IOException("Unknown level of AES encryption strength.");
        			}
        			m_saltLength = m_keyLength / 2;
    		}

    		//---- <Getters>
    		public int GetKeyLength()
    		{
        			return m_keyLength;
    		}
    		public int GetSaltLength()
    		{
        			return m_saltLength;
    		}
    		//---- </Getters>    	
	}// AesStrength
}
