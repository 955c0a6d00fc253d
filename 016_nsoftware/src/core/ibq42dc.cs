/*
 * Builds, encodes and checks license keys. Byte data is packed into 40-bit groups and written as
 * base-32 characters from Keytable. ComputeMachineKeyBlock runs ComputeBase on the license text,
 * extra data and key material, and keeps the first twelve characters as a check block. makekeys
 * stores license text, an eight-character machine key and that block in a 64-byte record and
 * hex-encodes it. ComputeLicense unpacks such a record, recomputes the block through CheckLicense,
 * then applies rules chosen by the license-type character at index 5, including the machine match,
 * level match and the date and core limits in VerifyTimeBoundLicense. The TEA routines encipher
 * 8-byte blocks with 16-byte keys, using little-endian 32-bit words.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
    /// <summary>
    /// Utilities for licensing use.
    /// </summary>
    internal partial class ibq42dc {
        
        //building blocks of machine keys:
        public const int F_SECTION_DATE      =0;
        public const int F_SECTION_COUNT     =1;
        public const int F_SECTION_USER      =2;
        public const int F_SECTION_TRIAL_YEAR=3;
        public const int F_SECTION_QUANTITY  =4;
        public const int F_SECTION_CORES     =5;
        public const int F_SECTION_RESERVED1 =6;
        public const int F_SECTION_RESERVED2 =7;
        public const int F_SECTION_RESERVED3 =8;

        public const int F_POS_USER_CHECK1     =  9;
        public const int F_POS_TRIAL_YEAR_CHECK1= 12;
        public const int F_POS_USER_CHECK2     = 10;
        public const int F_POS_TRIAL_YEAR_CHECK2= 11;

        public const int LV_USER        = 17;
        public const int LV_EVALUATION  = 18;
        public const int LV_RUNTIMECORE = 19;
        public const int LV_DEPLOYMENT  = 20;
        public const int LV_DESIGN      = 25;

        
        internal static byte[] Keytable; //base32 keyset

        /// <summary>
        /// Determines whether the given character is a valid serial number character
        /// </summary>
        public static bool IsValidSerialChar(byte A_0) {
            // Only uppercase letters match, so ComputeLicense passes the type character through
            // GetUpperCase first.
            switch ((char)A_0) {
                case 'A': case 'B': case 'C': case 'X': 
                case 'S': case 'T': case 'P':           return true;
            }
            return false;
        }
        /// <summary>
        /// Timelimited edition.
        /// </summary>
        public static bool IsTimeLimitedTrial(byte A_0) {
            return (A_0 == 'X');
        }
        /// <summary>
        /// Public or free edition.
        /// </summary>
        public static bool IsFreeEdition(byte A_0) {
            return (A_0 == 'P');
        }
        /// <summary>
        /// Retail, beta or trial serial types.
        /// </summary>
        public static bool IsRetailOrBetaOrTrial(byte A_0) {
            switch ((char)A_0) {
                case 'A': case 'B': case 'C': return true;
            }
            return false;
        }
        /// <summary>
        /// License type 'C' or 'T'.
        /// </summary>
        public static bool IsComponentCtl(byte A_0) {
            return ((char)A_0 == 'C' || (char)A_0 == 'T');
        }
        /// <summary>
        /// License type 'B'.
        /// </summary>
        public static bool IsIDE(byte A_0) {
            return (A_0 == 'B');
        }

        /// <summary>
        /// Runs 32 TEA rounds in place over the two words in v with the four-word key k; uint
        /// arithmetic wraps modulo 2^32. Since + binds tighter than ^, each round adds ((z &lt;&lt;
        /// 4) + k[0]) ^ (z + sum) ^ ((z &gt;&gt; 5) + k[1]).
        /// </summary>
        internal static void EncryptBlock(uint[] v, uint[] k) 
	        /* TEA encipher algorithm */
	        {
            uint y = v[0];
	        uint z = v[1];
	        uint sum = 0;
            uint delta = 0x9e3779b9;
	        uint n = 32;

	        while(n-->0) 
	        {
		        sum +=delta;
		        y += (z << 4) + k[0] ^ z + sum ^ (z >> 5) + k[1];
		        z += (y << 4) + k[2] ^ y + sum ^ (y >> 5) + k[3];
	        }

	        v[0] = y; v[1] = z; 
        }

        internal static void DecryptBlock(uint[] v, uint[] k) {
	        /* TEA decipher algorithm */
	        uint y = v[0];
	        uint z = v[1];
	        uint sum = 0;
	        uint delta = 0x9e3779b9;
	        uint n = 32;

	        // delta << 5 is delta times 32 modulo 2^32, the sum after 32 encipher rounds, so the
	        // rounds are undone in reverse order, z before y.
	        sum = delta<<5;
	        while (n-->0) 
	        {
		        z -= (y << 4) + k[2] ^ y + sum ^ (y >> 5) + k[3];
		        y -= (z << 4) + k[0] ^ z + sum ^ (z >> 5) + k[1];
		        sum -= delta;
	        }

	        v[0] = y; v[1] = z;
        }

        /// <summary>
        /// Little-endian read of four bytes from v[i]: bytes 01 02 03 04 give 0x04030201; v must
        /// hold at least i + 4 bytes.
        /// </summary>
        internal static uint ConvertBytesToInt(byte[] v, int i) {
            uint retValue;
            retValue = (uint)v[i + 3] & 0xFF;
            retValue = (retValue << 8) + ((uint)v[i + 2] & 0xFF);
            retValue = (retValue << 8) + ((uint)v[i + 1] & 0xFF);
            retValue = (retValue << 8) + ((uint)v[i] & 0xFF);

            return retValue;
        }

        /// <summary>
        /// Inverse of ConvertBytesToInt: writes the low byte first into v[i..i+3].
        /// </summary>
        internal static void AssignIntToBytes(uint our_int, byte[] v, int i) {
            v[i++] = (byte) our_int;
            v[i++] = (byte) ((our_int >> 8) & 0xFF);
            v[i++] = (byte) ((our_int >> 16) & 0xFF);
            v[i++] = (byte) ((our_int >> 24) & 0xFF);
        }

        /// <summary>
        /// Deciphers the eight bytes at data[len] in place, using the first sixteen bytes of key as
        /// four little-endian words.
        /// </summary>
        internal static void DecryptBufferBytes(byte[] data, int len, byte[] key) {
            uint[] work = new uint[2];
            uint[] key_ay = new uint[4];

            for (int i=0; i < 2; i++) 
                work[i] = ConvertBytesToInt(data, len + i*4);

            for (int i=0; i < 4; i++) 
                key_ay [i] = ConvertBytesToInt(key, i*4);

            DecryptBlock(work, key_ay);

            for (int i=0; i < 2; i++) 
                AssignIntToBytes(work[i], data, len + i*4);
        }

        internal static void EncryptBufferBytes(byte[] data, int len, byte[] key) {
            uint[] work = new uint[2];
            uint[] key_ay = new uint[4];

            for (int i=0; i < 2; i++) 
                work[i] = ConvertBytesToInt (data,len + i*4);
            
            for (int i=0; i < 4; i++) 
                key_ay [i] = ConvertBytesToInt (key, len + i*4);

            EncryptBlock(work, key_ay);

            for (int i=0; i < 2; i++) 
                AssignIntToBytes(work[i], data, i*4);
        }

        /// <summary>
        /// Runs before any static member is used, so Keytable is always filled when the encoding
        /// helpers read it.
        /// </summary>
        static ibq42dc(){
            Keytable = new byte[]{(byte)'0',(byte)'1',(byte)'2',(byte)'3',(byte)'4',(byte)'5',(byte)'6',(byte)'7',(byte)'8',
                (byte)'9',(byte)'A',(byte)'B',(byte)'C',(byte)'D',(byte)'E',(byte)'F',(byte)'G',(byte)'H',(byte)'J',
                (byte)'K',(byte)'M',(byte)'N',(byte)'P',(byte)'R',(byte)'S',(byte)'T',(byte)'U',(byte)'V',(byte)'W',
                (byte)'X',(byte)'Y',(byte)'Z'};
        }

        /// <summary>
        /// Converts a single ordinal between 0-31 to the [0-9] [A-Z] character representation 
        /// </summary>
        internal static byte GetValidChar(byte A_0) {
            byte the_char = A_0;
            // The modulo lets any byte map to a symbol: 5 gives '5', 31 gives 'Z' and 33 wraps to
            // '1'.
            byte res = Keytable[((int)the_char) % (Keytable.Length)];
            return (byte)res;
        }

        /// <summary>
        /// Converts [0-9] [A-Z] character to integer value 0-31. 'I' and 'L' map to '1', 'O' maps to '0' 
        /// </summary>
        internal static sbyte GetIntForChar(byte key_char) {
            // Folds lowercase to uppercase before the aliases are applied, so 'o' and 'l' become
            // '0' and '1'. Returns -1 for anything outside Keytable, such as '-', 'Q' or a space.
            if(key_char >= 'a' && key_char <= 'z')
                key_char -= 32;
            
            if(key_char == 'I')
                key_char = (byte)'1';
            
            if(key_char == 'L')
                key_char = (byte)'1';
            
            if(key_char == 'O')
                key_char = (byte)'0';


            sbyte i;
            for(i = 0; i < Keytable.Length; i++) {
                if((char)key_char == (char)Keytable[i])
                    return i;    
            }
            
            return -1;
        }

        /// <summary>
        /// Uppercase letter if it is within character range a-z, otherwise returned unchanged
        /// </summary>
        internal static byte GetUpperCase(byte A_0) {
            if (A_0>='a' && A_0<='z') 
                A_0 -= 32;

            byte res = A_0;
            return (byte)res;
        }


        /// <summary>
        /// Normalizes the base 32 characters in the passed byte array in place, dropping invalid ones, and returns their count
        /// </summary>
        internal static int ChangeArrayEncode(byte[] key_ay, int sz) {

            // Compacts the characters from index sz up to the first zero byte in place: each valid
            // one is rewritten in canonical form and invalid ones are skipped. The array must
            // contain a zero terminator or the scan runs past the end. Example: "ab-c" followed by
            // zero, from sz 0, becomes "ABC" followed by zeros, and 3 is returned.
            int i, count;
            i=count=sz;
            sbyte c;
            while(key_ay[i] != 0) {
                c = GetIntForChar(key_ay[i]);
                if(-1 != c)
                    key_ay[count++]=GetValidChar((byte)c);
                else
                    key_ay[i]=0;
                i++;
            }

            // Clears the leftover tail between the compacted end and the old terminator.
            for(int j=count; j < i; j++)
                key_ay [j] = 0;

            return (int)(count - sz);
        }

        /// <summary>
        /// Translates ordinals in passed buffer to 0-31 encoded representation to 40 bit (5 byte) values
        /// </summary>
        internal static byte[] ChangeByteTo40BitEncode(byte[] data, int dsz) {

            // Pads the input with zero bytes to a multiple of five and writes a terminator, so
            // data needs room for the padded length plus one.
            while((dsz % 5)!= 0)
                data[dsz++] = 0;

            data[dsz] = 0;

            // Each 5-byte group becomes eight 5-bit values: 8 input bytes pad to 10 and give 16
            // characters, in a 17-byte result with a zero at the end.
            int outsz = (dsz / 5) * 8;

            byte[] outp = new byte[outsz + 1];

            // The input is copied into the larger output buffer first because the conversion runs
            // in place there.
            for (int i = 0; i < dsz; i++) 
                outp[i] = data[i];

            FnConvert40BitVto8BitV (outp, dsz*8);

            for (int i = 0; i < outsz; i++)
                outp[i] = GetValidChar(outp[i]);


            outp[outsz] = 0;
            return outp;
        }
        /// <summary>
        /// Translates base 32 character array to 5 bit ordinal representation
        /// </summary>
        internal static int ChangeArrayDecode(byte[] key_ay) {
            int i;
            // Normalizes the characters, then pads them with '0', which has value 0, to a multiple
            // of eight before turning each into its 5-bit value.
            int dsz = ChangeArrayEncode(key_ay, 0);
            while((dsz%8)!= 0) {
                key_ay[dsz++]=(byte)'0';
            }

            for(i=0; i < dsz; i++)
                key_ay[i] = (byte)GetIntForChar(key_ay[i]);

            // Each eight characters hold five bytes: 12 characters pad to 16 and decode to 10
            // bytes, which is the count returned.
            int outsz = (dsz / 8) * 5;
            FnConvert8BitVto40BitV(key_ay, dsz*5);

            return outsz;
        }

        protected internal static void Addnums(byte[] private_key, byte text1, byte text2) {
            // Adds the digit values of both characters to each of the first sixteen bytes,
            // wrapping modulo 256; '3' and '4' add 7 to every byte.
            for (int i=0; i <16; i++) 
                private_key [i] = (byte)(private_key[i] + text1 -'0' + text2 - '0');
        }
        /// <summary>
        /// Computes the base 32 encoded key block for a license. 
        /// </summary>
        internal static byte[] ComputeMachineKeyBlock(byte[] md, byte[] extra, byte[] key) {
            byte[] ccmd;
            // The first eight bytes of the ComputeBase result are encoded to sixteen characters;
            // the returned array must hold at least eleven bytes, because padding to ten and a
            // terminator are written into it.
            ccmd = ComputeBase(md, extra, key);
            ccmd = ChangeByteTo40BitEncode(ccmd, 8);
                
            // Truncates the encoded block to twelve characters; CheckLicense and makekeys rely on
            // this fixed length.
            ccmd[12] = 0;
            return ccmd;
        }
        internal static j2cs.ibq42d ComputeMachineKey(byte[] md, byte[] extra, byte[] key) {
            byte[] ccmd = ComputeMachineKeyBlock(md, extra, key);
            // Copies from the end backwards so no character is overwritten before it has been
            // moved, turning the twelve characters into the 14-byte form XXXX-XXXX-XXXX with
            // dashes at indexes 4 and 9.
            ccmd[13] = ccmd[11];
            ccmd[12] = ccmd[10];
            ccmd[11] = ccmd[9];
            ccmd[10] = ccmd[8];
            ccmd[9]=(byte)'-'; 
            ccmd[8]=ccmd[7]; 
            ccmd[7]=ccmd[6]; 
            ccmd[6]=ccmd[5]; 
            ccmd[5]=ccmd[4]; 
            ccmd[4]=(byte)'-'; 
            j2cs.ibq42d res = new j2cs.ibq42d(ccmd, 0, 14);
            return res;
        }
        /// <summary>
        /// Checks a serial number against a required license number.
        /// Returns 0 when the license matches, otherwise an error code.
        /// </summary>
        public static int CheckLicense(byte[] plicense, byte[] text, byte[] mach, byte[] key) {
            
            // The supplied block is copied up to its first zero byte and normalized, so lowercase
            // letters and aliased characters still compare equal to the computed block.
            byte[] license = new byte[31];
            int i = 0;
            for (; i < mach.Length && mach[i] != 0; i++) {
                license[i] = mach[i];
            }
            license[i] = 0;
            ChangeArrayEncode(license, 0);

            byte[] mt = ComputeMachineKeyBlock(plicense, text, key);
            
            i=0;
            int mc=1;
            int ret=0;
            // Exactly twelve characters must match: returns 1 if the supplied block has fewer than
            // twelve valid characters, 2 at the first mismatch, and 3 after twelve matches if more
            // characters follow; a full match of exactly twelve returns 0.
            for (; i < 12; i++) {
                if(license[i] != 0)
                    mc=0;        // had license info

                if(license[i] == 0) return 1;
                if(license[i] != mt[i]) return 2;
            }
            if(license[12] != 0) 
                ret=3;
            else if(mc == 1) 
                ret=4;
            
            return ret;
        }

        /// <summary>
        /// Generates a machine specific key derived from the machine name.
        /// </summary>
        public static j2cs.ibq42d machine_key() {
            byte[] md = new byte[100];
            j2cs.ibq42d ip;
            byte[] mac;
            try {
                // Any exception while reading the machine name yields the fixed value built from
                // eight '0' characters instead of a derived key.
                ip = j2cs.ibq42d.a(System.Environment.MachineName);
                mac = ip.d();
            } catch (Exception) {
                return j2cs.ibq42d.a("00000000");
            }
            j2cs.ibq42o.a(mac, 0, md, 1, mac.Length);
            // The name data begins at md[1] after a leading 'A', so md's 100 bytes leave room for
            // 99 bytes of it.
            md[0]=(byte)'A';
            byte[] ext = new byte[16];
            
            ext[0]=(byte)'K'; 
            ext[1]=(byte)'E'; 
            ext[2]=(byte)'Y'; 
            ext[3]=(byte)'P'; 
            ext[4]=(byte)'L'; 
            ext[5]=(byte)'A';
            ext[6]=(byte)'C';
            ext[7]=(byte)'E';
            ext[8]=(byte)'H';
            ext[9]=(byte)'O';
            ext[10]=(byte)'L';
            ext[11]=(byte)'D';
            ext[12]=(byte)'E';
            ext[13]=(byte)'R';
            ext[14]=(byte)'0';
            ext[15]=(byte)'0';
            // The extra data is empty and ext is the key material; only the first eight of the
            // twelve block characters form the machine key.
            byte[] mach = ComputeMachineKeyBlock(md, new byte[0], ext);
            j2cs.ibq42d res = new j2cs.ibq42d(mach, 0, 8);
            return res;
        }

        public static byte[] ToHex(byte[] data, int _len) {
            byte[] hex_map = {(byte)'0',(byte)'1',(byte)'2',(byte)'3',(byte)'4',(byte)'5',(byte)'6',(byte)'7',(byte)'8',
                (byte)'9',(byte)'A',(byte)'B',(byte)'C',(byte)'D',(byte)'E',(byte)'F'};

            byte[] outp = new byte[_len*2];
            byte bbb;
            // Works in place on data, from the last byte backwards, so each byte is read before
            // the growing output overwrites it; data must hold 2 * _len bytes. The high nibble
            // comes first: 0x3C gives '3' then 'C'.
            for (int index = (_len - 1); index >= 0; index --) {
                bbb = data[index];
                data[(2 * index) + 1] = hex_map[bbb & 0xF];
                bbb >>= 4;
                data[(2 * index) + 0] = hex_map[bbb];
            }
            byte[] ret = data;
            return ret;

        }
        /// <summary>
        /// Creates a hex encoded license key from the given license text, machine key and key material.
        /// </summary>
        public static byte[] makekeys(byte[] lic, byte[] license_text, byte[] mach, byte[] serial_text) {
            
            // A cleared first byte is what callers get back when the normalized license text is
            // empty.
            if(lic != null) lic[0] = 0;

            ChangeArrayEncode(license_text, 0); 
            byte[] msg;
            int i;
            
            // Record layout: bytes 0 to 39 hold the license text, 40 to 47 the machine key and 50
            // to 61 the twelve-character block; bytes 48 and 49 keep their current values.
            if(license_text[0] != 0) {                       
                msg = ComputeMachineKeyBlock(license_text, mach, serial_text);
                for(i=0; i < 40; i++)
                    lic[i] = license_text[i];

                for(i=40; i < 48; i++)
                    lic[i] = mach[i-40];

                for(i=50; i < 62; i++)
                    lic[i] = msg[i-50];

                // The 64-byte record becomes 128 hex characters followed by a zero, so lic needs
                // at least 129 bytes.
                lic = ToHex(lic, 64);
                lic [128] = 0;
            }
            return lic;
        }
        /// <summary>
        /// Creates a hex encoded license key using the key of the current machine.
        /// </summary>
        public static byte[] makekeys(byte[] lic, byte[] license_text, byte[] serial_text) {
            return makekeys(lic, license_text, machine_key().d(), serial_text);
        }
        /// <summary>
        /// Validates a hex encoded license key. Returns 0 when it is valid, otherwise an error code.
        /// </summary>
        /// <param name="license_key">The hex encoded license key.</param>
        /// <param name="license_text">The text the license key is checked against.</param>
        /// <param name="license_type">The license level required for component licenses.</param>
        public static int ComputeLicense(byte[] license_key, byte[] license_text, int license_type) {
            // Anything shorter than 128 characters plus one more byte is rejected with 17 before
            // decoding.
            if(license_key == null) return 17;
            if(license_key.Length - 1 < 128) return 17;
            
            byte[] license = FromHex(license_key, 128);
            license[64] = 0;

            // Error codes: 17 for a missing or short key, 18 for an empty record, 1 to 4 from
            // CheckLicense, 10 for an unknown type, 20 for a machine mismatch and 11 for a level
            // mismatch, plus the date codes from VerifyTimeBoundLicense.
            if(license[0] == 0) return 18;

            int i;
            byte[] msg = new byte[40];
            byte[] text = new byte[9];
            byte[] xtext = new byte[16];
            
            i = 0;
            for (; i < 40; i++) {
                msg[i] = license[i];            
            }
            
            i = 40;
            // Copies the eight machine-key characters plus byte 48 into text; xtext receives the
            // twelve block characters and keeps zeros after them, so CheckLicense sees its
            // terminator at index 12.
            for (; i < 49; i++) {
                text[i-40] = license[i];            
            }

            i = 50;
            for (; i < 62; i++) {
                xtext[i-50] = license[i];            
            }

            // The record's license text and machine key are run through ComputeMachineKeyBlock
            // again, with the caller's license_text as key material, and must reproduce the stored
            // block.
            int c = CheckLicense(msg, text, xtext, license_text);
            if(c != 0) 
                return c;
            
            byte x_1 = GetUpperCase(license[5]);
            
            if ( !IsValidSerialChar(x_1)) 
                return 10;
            
            // Types X, S, T and P are bound to this machine: all eight stored machine-key
            // characters must equal those of machine_key. Because 'T' takes this branch, the level
            // check below is only reached for 'C'.
            if(!IsRetailOrBetaOrTrial(x_1)) {
                byte[] t = machine_key().d();
                for(i=0; i< 8; i++)
                    if(t[i] != license[40+i]) 
                        return 20;

                return (VerifyTimeBoundLicense(license));
            }
            else if(IsComponentCtl(x_1)) {
                // Characters 6 and 7 of the license text are a two-digit level: "19" must equal
                // license_type 19.
                if(license_type != ((license[6]-'0')*10 + license[7]-'0')) 
                    return 11;
            }
            return 0;
        }
        /// <summary>
        /// Licensing date check for trial and blocked licenses. Licensing date check returns code for valid/expired/blocked license. 
        /// </summary>
        public static int VerifyTimeBoundLicense(byte[] license) {

            // Terminating the last byte lets ChangeArrayEncode stop inside the array; normalizing
            // also uppercases the type character at index 5.
            license[license.Length - 1]=0; 
            ChangeArrayEncode(license, 0);


            int dif, ti, ts;
            
            if(IsTimeLimitedTrial(license[5])) {
                // Characters 6 and 7 are the month, 8 and 9 the day, 10 and 11 the year after
                // 2000, and 12 and 13 a tolerance in days. Dates count as 365 days a year and 30 a
                // month: month 03, day 15, year 24 gives ts = 8760 + 90 + 15 = 8865.
                dif = (license[12]-'0') * 10+(license[13]-'0');                
                System.DateTime timeNow = System.DateTime.Now;
                ti = 365 * (timeNow.Year-2000) + 30*timeNow.Month+timeNow.Day;
                ts = 365*((license[10]-'0')*10+(license[11]-'0'))+30*((license[6]-'0')*10+(license[7]-'0'))+((license[8]-'0')*10+(license[9]-'0'));
                // With ts 8865 and a tolerance of 30, a current count of 8900 exceeds 8895 and
                // returns 9; a count below 8835 returns 12.
                if(ti > (ts+dif)) return 9; //expired
                if(ti < (ts-dif)) return 12; // locked
            }

            //free edition limits the number of processor cores used
            if(IsFreeEdition(license[5]))
            {
                // A digit from '1' to '8' limits the process to that many cores; characters above
                // '8' give 0 and characters below '0' give negative values, and both leave the
                // affinity unchanged.
                int cores = license[6] <= '8' ? (license[6]-'0') : 0;                
                if(cores > 0)
                {
                    try { 
                        System.Diagnostics.Process me = System.Diagnostics.Process.GetCurrentProcess();
                        // The mask sets the lowest bits: 4 cores give (1 << 4) - 1 = 15. Failures
                        // to set it are ignored, so the check still returns 0.
                        me.ProcessorAffinity = (IntPtr)((1 << cores) - 1);
                    } catch (Exception)
                    {
                    }
                }
            }
            return 0;
        }
        public static int GetTimeBoundLicensePeriod(byte[] license) {
            license[license.Length - 1]=0; 
            ChangeArrayEncode(license, 0);

            int ret;
            // Uses the same date fields and day counting as VerifyTimeBoundLicense and returns the
            // days left, ts + dif - ti; with ts 8865, dif 30 and ti 8870 that is 25.
            if(IsTimeLimitedTrial(license[5])) {
                int dif = (license[12]-'0') * 10+(license[13]-'0');                
                System.DateTime timeNow = System.DateTime.Now;
                int ti = 365 * (timeNow.Year-2000) + 30*timeNow.Month+timeNow.Day;
                int ts = 365*((license[10]-'0')*10+(license[11]-'0'))+30*((license[6]-'0')*10+(license[7]-'0'))+((license[8]-'0')*10+(license[9]-'0'));
                // Returns 0 when expired, before the start day ts or for any type other than X;
                // unlike the check, no tolerance is allowed before ts.
                if(ti > (ts+dif)) 
                    ret=0; //expired
                else if(ti < (ts))
                    ret=0;
                else {
                    ret = (ts+dif-ti);
                }                
            }
            else{
                ret=0;
            }
            return ret;
        }
    }
}
