/*
 * Static helpers for random byte strings of varying length, a five-field ASN.1 record and console
 * text formatting of byte and long arrays. SerializeRecord and DeserializeRecord must keep the
 * same field order.
 */
using System;
using Common;

namespace TlsHandshake
{
	internal class Codec
	{
		private const int MinRandomLength = 8;

		private const int RandomLengthLimit = 18;

		private static char[] HexDigits = new char[16]
		{
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
			'A', 'B', 'C', 'D', 'E', 'F'
		};

		public static byte[] CreateRandomBytes()
		{
			// The first random byte picks the length as 8 plus its value mod 10, giving 8 to 17
			// bytes; a byte of 203 gives 11.
			return CryptoProvider.GenerateRandomBytes(CryptoProvider.GenerateRandomBytes(1)[0] % 10 + 8);
		}

		public static byte[] SerializeRecord(bool flag, string label, byte[] first, byte[] second)
		{
			Asn1Node node = new Asn1Node();
			node.WriteInteger(flag ? 1 : 0);
			node.WriteOctets(StringUtil.EncodeLabel(label));
			node.WriteOctets(first);
			node.WriteOctets(second);
			node.WriteLong(Clock.CurrentTime());
			return node.ToArray();
		}

		/// <summary>
		/// Reads the fields in the order SerializeRecord writes them and appends flag, label, both
		/// byte arrays and time to result in that order. Any positive integer counts as true.
		/// </summary>
		public static void DeserializeRecord(byte[] data, ObjectList result)
		{
			Asn1Node node = new Asn1Node(data);
			bool flag = node.ReadInteger() > 0;
			string label = StringUtil.DecodeLabel(node.ReadOctets());
			byte[] first = node.ReadOctets();
			byte[] second = node.ReadOctets();
			long time = node.ReadLong(0);
			result.Add(flag);
			result.Add(label);
			result.Add(first);
			result.Add(second);
			result.Add(time);
		}

		public static int RandomInt(int limit)
		{
			return CryptoProvider.GenerateRandomBelow(limit);
		}

		public static void WriteLine(string text)
		{
			Console.WriteLine(text);
		}

		public static string FormatBytes(byte[] values)
		{
			string text = "";
			for (int i = 0; i < values.Length; i++) {
				if (text.Length > 0) {
					text += ", ";
				}
				text += Convert.ToString(values[i] & 0xFF);
			}
			return "[" + text + "]";
		}

		public static string FormatLongs(long[] values)
		{
			string text = "";
			for (int i = 0; i < values.Length; i++) {
				if (text.Length > 0) {
					text += ", ";
				}
				text += Convert.ToString(values[i]);
			}
			return "[" + text + "]";
		}

		public static string ToHex(byte[] values)
		{
			string text = "";
			for (int i = 0; i < values.Length; i++) {
				// Writes the high nibble first, then the low one, so 0x3C becomes "3C"; output is
				// uppercase with no separators.
				text += HexDigits[(values[i] & 0xFF) >> 4];
				text += HexDigits[values[i] & 0xF];
			}
			return text;
		}
	}
}
