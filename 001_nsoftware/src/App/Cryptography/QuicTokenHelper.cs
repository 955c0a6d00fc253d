/*
 * Makes random connection IDs and builds and parses QUIC tokens. Each token records whether it
 * came from a Retry, the peer address, two connection IDs and a creation time. The file also
 * provides small formatting and console helpers.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace App.Cryptography
{
    internal class QuicTokenHelper
    {
        private static char[] HexChars = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        private const int MinConnectionIdLength = 8;
        private const int ConnectionIdLengthLimit = MinConnectionIdLength + 10;
        private static System.Random Rng = new System.Random();

        public static byte[] GenerateConnectionId()
        {
            // The length is a random byte mod 10 plus 8, so 8 to 17 bytes; for example, 203 % 10 +
            // 8 = 11.
            return ByteArrayUtil.RandomBytes(ByteArrayUtil.RandomBytes(1)[0] % 10 + MinConnectionIdLength);
        }

        public static byte[] CreateToken(bool isRetry, string address, byte[] originalId, byte[] sourceId)
        {
            BinaryFormatDetector writer = new BinaryFormatDetector();
			writer.WriteInt(isRetry?1:0);
			writer.WriteBytes(DeviceInfoCodec.GetBytes(address));
			writer.WriteBytes(originalId);
			writer.WriteBytes(sourceId);
			// The timestamp is in milliseconds and is written last, so DecodeToken reads it last.
			writer.WriteLong(Filtering.Clock.NowMillis());
            return writer.ToArray();
        }

        /// <summary>
        /// Reads the fields in the order CreateToken wrote them. It appends them to the caller's
        /// list as isRetry, address, original ID, source ID and timestamp, so callers unpack them
        /// by position 0 to 4.
        /// </summary>
        public static void DecodeToken(byte[] token, Filtering.ObjectList fields)
        {
            BinaryFormatDetector reader = new BinaryFormatDetector(token);
        	bool isRetry=reader.ReadInt()>0;
        	string address=DeviceInfoCodec.GetString(reader.ReadBytes());
        	byte[] originalId=reader.ReadBytes();
        	byte[] sourceId=reader.ReadBytes();
        	long timestamp=reader.ReadLong(0);      
            fields.Add(isRetry);
            fields.Add(address);
            fields.Add(originalId);
            fields.Add(sourceId);
            fields.Add(timestamp);
        }

        public static int RandomInt(int max)
        {
            // Returns a value from 0 up to max - 1.
            return Rng.Next(0, max);
        }

        public static void Print(string message)
        {
            System.Console.WriteLine(message);
        }

        public static string ToDecimalString(byte[] data)
        {
            string text = "";
            for (int i = 0; i < data.Length; i++)
            {
                if (text.Length > 0)
                    text += ", ";
                // Bytes print as unsigned numbers, so {1, 255} becomes "[1, 255]".
                text += (data[i] & 0xff).ToString();
            }
            return "[" + text + "]";
        }

        public static string ToHex(byte[] data)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // The high nibble comes first and the digits are upper-case, so 0x3C becomes "3C".
                sb.Append(HexChars[(data[i] & 0xf0) >> 4]);
                sb.Append(HexChars[data[i] & 0x0f]);
            }
            return sb.ToString();
        }

    }
}
