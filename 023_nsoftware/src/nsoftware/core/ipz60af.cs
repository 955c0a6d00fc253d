/*
 * Helpers for license keys. A 32-entry symbol table is used with normalizing lookups that encode
 * and decode 5-bit values. There is a 32-round block cipher over little-endian words, hex
 * expansion, a machine node id taken from the host name, and validation of 128-character license
 * strings. Validation converts the license, splits it into data, node-id and code fields, and
 * compares the code with one recomputed from the data. It then checks the license type byte.
 * Depending on that type, it checks either the version or the local node id and a date window.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;

    internal partial class ipz60af
    {
        /// <summary>
        /// Symbol table indexed by 5-bit values: c maps a value to its symbol and b maps a symbol
        /// back to its index.
        /// </summary>
        internal static byte[] ic;

        static ipz60af()
        {
            byte[] buffer1 = new byte[0x20];
            buffer1[0] = 0x30;
            buffer1[1] = 0x31;
            buffer1[2] = 50;
            buffer1[3] = 0x33;
            buffer1[4] = 0x34;
            buffer1[5] = 0x35;
            buffer1[6] = 0x36;
            buffer1[7] = 0x37;
            buffer1[8] = 0x38;
            buffer1[9] = 0x39;
            buffer1[10] = 0x41;
            buffer1[11] = 0x42;
            buffer1[12] = 0x43;
            buffer1[13] = 0x44;
            buffer1[14] = 0x45;
            buffer1[15] = 70;
            buffer1[0x10] = 0x47;
            buffer1[0x11] = 0x48;
            buffer1[0x12] = 0x4a;
            buffer1[0x13] = 0x4b;
            buffer1[20] = 0x4d;
            buffer1[0x15] = 0x4e;
            buffer1[0x16] = 80;
            buffer1[0x17] = 0x52;
            buffer1[0x18] = 0x53;
            buffer1[0x19] = 0x54;
            buffer1[0x1a] = 0x55;
            buffer1[0x1b] = 0x56;
            buffer1[0x1c] = 0x57;
            buffer1[0x1d] = 0x58;
            buffer1[30] = 0x59;
            buffer1[0x1f] = 90;
            ic = buffer1;
        }

        /// <summary>
        /// Type letters accepted by the validator at all. A type outside this set fails with code
        /// 10.
        /// </summary>
        public static bool h(byte type)
        {
            switch (((char) type))
            {
                case 'A':
                case 'B':
                case 'C':
                case 'X':
                case 'S':
                case 'T':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A single type byte marks licenses that carry an issue date and expiry window, which
        /// b(byte[]) and a(byte[]) evaluate.
        /// </summary>
        public static bool g(byte type)
        {
            return (type == 0x58);
        }

        /// <summary>
        /// Types in this set skip the node-id and date checks in a(byte[], byte[], int).
        /// </summary>
        public static bool f(byte type)
        {
            switch (((char) type))
            {
                case 'A':
                case 'B':
                case 'C':
                    return true;
            }
            return false;
        }

        public static bool e(byte type)
        {
            return ((type == 0x43) || (type == 0x54));
        }

        public static bool d(byte type)
        {
            return (type == 0x42);
        }

        /// <summary>
        /// Tiny Encryption Algorithm style rounds: 32 rounds add the delta to sum each time, and
        /// uint arithmetic wraps modulo 2^32. block and key must hold at least 2 and 4 words, and
        /// the block is encrypted in place.
        /// </summary>
        internal static void a(uint[] block, uint[] key)
        {
            uint left = block[0];
            uint right = block[1];
            uint sum = 0;
            uint delta = 0x9e3779b9;
            for (uint round = 0x20; round-- > 0; )
            {
                sum += delta;
                left += ((right << 4) + key[0]) ^ (right + sum) ^ ((right >> 5) + key[1]);
                right += ((left << 4) + key[2]) ^ (left + sum) ^ ((left >> 5) + key[3]);
            }
            block[0] = left;
            block[1] = right;
        }

        internal static uint f(byte[] data, int offset)
        {
            // Little-endian read: bytes {0x01,0x02,0x03,0x04} at offset give 0x04030201.
            uint value = data[offset + 3] & 0xffu;
            value = (value * 0x100) + (data[offset + 2] & 0xffu);
            value = (value * 0x100) + (data[offset + 1] & 0xffu);
            value = (value * 0x100) + (data[offset] & 0xffu);
            return value;
        }

        internal static void a(uint value, byte[] buffer, int offset)
        {
            // Inverse of f: the low byte goes first, so 0x04030201 writes 01 02 03 04.
            buffer[offset++] = (byte) value;
            buffer[offset++] = (byte) ((value >> 8) & 0xff);
            buffer[offset++] = (byte) ((value >> 0x10) & 0xff);
            buffer[offset] = (byte) ((value >> 0x18) & 0xff);
        }

        /// <summary>
        /// Packs 8 data bytes into two words and 16 key bytes into four words, encrypts them, and
        /// writes the two result words back as bytes.
        /// </summary>
        internal static void a(byte[] data, int offset, byte[] key)
        {
            uint[] block = new uint[2];
            uint[] keyWords = new uint[4];
            for (int i = 0; i < 2; i++)
            {
                block[i] = f(data, offset + (i * 4));
            }
            for (int j = 0; j < 4; j++)
            {
                keyWords[j] = f(key, offset + (j * 4));
            }
            a(block, keyWords);
            for (int k = 0; k < 2; k++)
            {
                a(block[k], data, k * 4);
            }
        }

        internal static byte c(byte value)
        {
            byte index = value;
            // Any byte is reduced modulo 32 first, so 37 yields the same symbol as 5.
            return ic[index % 0x20];
        }

        internal static sbyte b(byte value)
        {
            // Folds lowercase ASCII letters to uppercase and remaps three specific bytes onto
            // others before searching the table. Returns the index 0..31, or -1 when the byte is
            // not a symbol.
            sbyte index;
            if ((value >= 0x61) && (value <= 0x7a))
            {
                value = (byte) (value - 0x20);
            }
            if (value == 0x49)
            {
                value = 0x31;
            }
            if (value == 0x4c)
            {
                value = 0x31;
            }
            if (value == 0x4f)
            {
                value = 0x30;
            }
            for (index = 0; index < 0x20; index = (sbyte) (index + 1))
            {
                if (value == ic[index])
                {
                    return index;
                }
            }
            return -1;
        }

        internal static byte a(byte value)
        {
            // Only a–z are changed, and every other byte passes through unchanged.
            if ((value >= 0x61) && (value <= 0x7a))
            {
                value = (byte) (value - 0x20);
            }
            return value;
        }

        internal static int d(byte[] data, int offset)
        {
            // Compacts a zero-terminated symbol string in place. Recognized symbols are rewritten
            // in canonical form at the write position, and unrecognized bytes are dropped. The
            // tail is zeroed and the count kept is returned. Example: 5 bytes with one unknown
            // byte leave 4 symbols and return 4. Without a zero terminator the scan runs past the
            // array end.
            int write;
            int read = write = offset;
            while (data[read] != 0)
            {
                sbyte digit = b(data[read]);
                if (-1 != digit)
                {
                    data[write++] = c((byte) digit);
                }
                else
                {
                    data[read] = 0;
                }
                read++;
            }
            for (int clear = write; clear < read; clear++)
            {
                data[clear] = 0;
            }
            return (write - offset);
        }

        internal static byte[] c(byte[] data, int length)
        {
            // Pads with zero bytes to a multiple of 5, so data needs room for up to 4 extra bytes
            // plus a terminator. Example: length 12 pads to 15, giving 24 symbols and a 25-byte
            // buffer.
            while ((length % 5) != 0)
            {
                data[length++] = 0;
            }
            data[length] = 0;
            int encodedLength = (length / 5) * 8;
            byte[] buffer = new byte[encodedLength + 1];
            for (int i = 0; i < length; i++)
            {
                buffer[i] = data[i];
            }
            // Passed the bit count, so 15 bytes give 120 bits. The 8-symbols-per-5-bytes ratio in
            // encodedLength matches 5 bits per symbol.
            e(buffer, length * 8);
            for (int j = 0; j < encodedLength; j++)
            {
                buffer[j] = c(buffer[j]);
            }
            buffer[encodedLength] = 0;
            return buffer;
        }

        protected internal static void a(byte[] data, byte first, byte second)
        {
            for (int i = 0; i < 0x10; i++)
            {
                // Adds the digit values of both bytes to each of the first 16 bytes. The sums wrap
                // in byte arithmetic, and data needs at least 16 bytes.
                data[i] = (byte) ((data[i] + (first - 0x30)) + (second - 0x30));
            }
        }

        internal static byte[] b(byte[] data, byte[] extra, byte[] key)
        {
            // The three-argument c result is encoded from 8 bytes: padding to 10 gives 16 symbols,
            // and writing 0 at index 12 keeps only the first 12 as the check code.
            byte[] buffer = c(c(data, extra, key), 8);
            buffer[12] = 0;
            return buffer;
        }

        public static int b(byte[] data, byte[] extra, byte[] code, byte[] key)
        {
            // The code is copied up to its zero terminator and then normalized, so case and the
            // remapped bytes in b(byte) do not affect the comparison.
            byte[] normalized = new byte[0x1f];
            int index = 0;
            while ((index < code.Length) && (code[index] != 0))
            {
                normalized[index] = code[index];
                index++;
            }
            normalized[index] = 0;
            d(normalized, 0);
            byte[] expected = b(data, extra, key);
            int empty = 1;
            int position = 0;
            // Returns 1 when the code has fewer than 12 symbols, 2 at the first differing symbol,
            // 3 when a 13th symbol follows, and 0 on an exact 12-symbol match.
            while (position < 12)
            {
                if (normalized[position] != 0)
                {
                    empty = 0;
                }
                if (normalized[position] == 0)
                {
                    return 1;
                }
                if (normalized[position] != expected[position])
                {
                    return 2;
                }
                position++;
            }
            if (normalized[0xc] != 0)
            {
                return 3;
            }
            if (empty != 0)
            {
                return 4;
            }
            return 0;
        }

        public static ipz60c a()
        {
            // The buffer is zero-filled, so the digest input depends only on the host name bytes,
            // which are placed after a leading type byte at index 0.
            byte[] buffer = new byte[100];
            byte[] hostBytes;
            try
            {
                ipz60c hostName = ipz60c.a(System.Net.Dns.GetHostName());
                hostBytes = hostName.e();
            }
            catch (Exception)
            {
                ipz60c fallback = ipz60c.a("00000000");
                return fallback;
            }
            j2cs.ipz60g.a(hostBytes, 0, buffer, 1, hostBytes.Length);
            buffer[0] = 0x41;
            byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY-PLACEHOLDER!");
            byte[] digest = b(buffer, new byte[0], key);
            // Only the first 8 bytes of the 12-symbol digest form the node id. The validator
            // compares exactly these 8 bytes against license positions 40..47.
            return new ipz60c(digest, 0, 8);
        }

        public static byte[] b(byte[] data, int length)
        {
            byte[] digits = new byte[] { 
                0x30, 0x31, 50, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x41, 0x42, 0x43, 0x44, 0x45, 70
             };
            // Runs from the last byte backward so each source byte is read before its slots are
            // overwritten, and data must hold 2*length bytes. Example: 0x3C at i=2 puts the digit
            // for 3 at index 4 and the digit for 12 at index 5.
            for (int i = length - 1; i >= 0; i--)
            {
                byte value = data[i];
                data[(2 * i) + 1] = digits[value & 15];
                value = (byte) (value >> 4);
                data[2 * i] = digits[value];
            }
            return data;
        }

        public static byte[] a(byte[] result, byte[] data, byte[] nodeId, byte[] key)
        {
            // result must be non-null for a non-empty license, and it needs 129 bytes for the 128
            // hex characters plus the terminator.
            if (result != null)
            {
                result[0] = 0;
            }
            d(data, 0);
            // Data that normalizes to nothing returns result with a zero first byte, which signals
            // that no license was built.
            if (data[0] == 0)
            {
                return result;
            }
            byte[] digest = b(data, nodeId, key);
            // Layout before hex expansion: data in 0..39, node id in 40..47, and the 12-symbol
            // digest in 50..61. Bytes 48–49 and 62–63 keep whatever result already held.
            for (int i = 0; i < 40; i++)
            {
                result[i] = data[i];
            }
            for (int j = 40; j < 0x30; j++)
            {
                result[j] = nodeId[j - 40];
            }
            for (int k = 50; k < 0x3e; k++)
            {
                result[k] = digest[k - 50];
            }
            result = b(result, 0x40);
            result[0x80] = 0;
            return result;
        }

        public static byte[] a(byte[] result, byte[] data, byte[] key)
        {
            // Same as the four-argument overload but bound to this machine's node id.
            byte[] nodeId = a().e();
            return a(result, data, nodeId, key);
        }

        public static int a(byte[] license, byte[] key, int version)
        {
            // Code 17 covers a null license and any length other than 129 bytes.
            if (license == null)
            {
                return 0x11;
            }
            int index = license.Length - 1;
            if (index != 0x80)
            {
                return 0x11;
            }
            license = a(license, 0x80);
            license[0x40] = 0;
            if (license[0] == 0)
            {
                return 0x12;
            }
            byte[] data = new byte[40];
            byte[] nodeId = new byte[9];
            byte[] code = new byte[0x10];
            for (index = 0; index < 40; index++)
            {
                data[index] = license[index];
            }
            // Splits the converted license into 40 data bytes, 9 node-id bytes from 40..48, and 12
            // code bytes from 50..61. Any nonzero result from b is returned unchanged.
            for (index = 40; index < 0x31; index++)
            {
                nodeId[index - 40] = license[index];
            }
            for (index = 50; index < 0x3e; index++)
            {
                code[index - 50] = license[index];
            }
            int result = b(data, nodeId, code, key);
            if (result != 0)
            {
                return result;
            }
            // Byte 5 is the license type, taken case-insensitively.
            byte type = a(license[5]);
            if (!h(type))
            {
                return 10;
            }
            if (f(type))
            {
                if (e(type))
                {
                    // For types accepted by both f and e, the characters at 6 and 7 form a
                    // two-digit version: '0','6' gives 6. A mismatch returns 11.
                    if (version != ((10 * (license[6] - 0x30)) + (license[7] - 0x30)))
                    {
                        return 11;
                    }
                    return 0;
                }
                return 0;
            }
            // Every other accepted type is node-locked: the local 8-byte node id must equal
            // license bytes 40..47, otherwise 20 is returned.
            byte[] localNodeId = a().e();
            for (index = 0; index < 8; index++)
            {
                if (localNodeId[index] != license[40 + index])
                {
                    return 20;
                }
            }
            return b(license);
        }

        public static int b(byte[] license)
        {
            // Mutates the caller's array: it zeroes the last byte and normalizes in place before
            // reading the date digits.
            license[license.Length - 1] = 0;
            d(license, 0);
            if (g(license[5]))
            {
                // Dates are rough day counts with 365 days per year and 30 per month. Two-digit
                // fields give the window days at 12–13, the month at 6–7, the day at 8–9 and the
                // year at 10–11.
                int days = (10 * (license[12] - 0x30)) + (license[13] - 0x30);
                DateTime now = DateTime.Now;
                int today = ((365 * (now.Year - 0x7d0)) + (30 * now.Month)) + now.Day;
                int issued = ((365 * ((10 * (license[10] - 0x30)) + (license[11] - 0x30))) + (30 * ((10 * (license[6] - 0x30)) + (license[7] - 0x30)))) + ((10 * (license[8] - 0x30)) + (license[9] - 0x30));
                // Example: issued year 05, month 03, day 10 gives 1825+90+10 = 1925. With a 30-day
                // window, days 1895..1955 pass, later ones return 9 and earlier ones return 12.
                if (today > issued + days)
                {
                    return 9;
                }
                if (today < issued - days)
                {
                    return 12;
                }
            }
            return 0;
        }

        public static int a(byte[] license)
        {
            // Mutates the caller's array the same way b(byte[]) does, using the same field
            // positions.
            license[license.Length - 1] = 0;
            d(license, 0);
            if (g(license[5]))
            {
                int days = (10 * (license[12] - 0x30)) + (license[13] - 0x30);
                DateTime now = DateTime.Now;
                int today = ((365 * (now.Year - 0x7d0)) + (30 * now.Month)) + now.Day;
                int issued = ((365 * ((10 * (license[10] - 0x30)) + (license[11] - 0x30))) + (30 * ((10 * (license[6] - 0x30)) + (license[7] - 0x30)))) + ((10 * (license[8] - 0x30)) + (license[9] - 0x30));
                if (today > issued + days)
                {
                    // Returns remaining days, or 0 when outside the window or not an expiring
                    // type. Example: issued 1925, window 30, today 1940 gives 15.
                    return 0;
                }
                if (today < issued)
                {
                    return 0;
                }
                return (issued + days) - today;
            }
            return 0;
        }
    }
}
