/*
 * Static helpers for session tickets, random tokens and text dumps of arrays.
 * SerializeSessionTicket and DeserializeSessionTicket share one DER field order, and the
 * formatting methods turn byte or long arrays into bracketed or hex strings.
 */
using System;
using System.Text;

namespace CertificateTools {
	internal class CodecHelpers {

		const int MinTokenLength = 8;

		const int MaxTokenLength = 18;



		static char[] hexDigits = new char[] {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};

		/// <summary>
		/// The length comes from one random byte: its value mod 10 plus 8 gives 8 to 17 bytes, so a
		/// byte of 203 gives 3 + 8 = 11 bytes.
		/// </summary>
		public static byte[] CreateRandomToken() {
			return CryptoFacade.GetRandomBytes(CryptoFacade.GetRandomBytes(1)[0] % 10 + 8);
		}

		public static byte[] SerializeSessionTicket(bool e,string o,byte[] @as,byte[] by) {
			DerWriter ce = new DerWriter();
			ce._8yg((e ? 1 : 0));
			ce._eYF(StringUtil._eXH(o));
			ce._eYF(@as);
			ce._eYF(by);
			ce._5Jd(Asn1Support.ArrayUtil._Ykc());
			return ce._Bag();
		}

		/// <summary>
		/// Fields are read in exactly the order SerializeSessionTicket writes them, with the
		/// trailing long last. A nonzero first integer becomes true, and the five values are
		/// appended to o in that order.
		/// </summary>
		public static void DeserializeSessionTicket(byte[] e,Asn1Support.ObjectList o) {
			DerWriter id = new DerWriter(e);
			bool @as = (id._qqc() > 0);
			string by = StringUtil._TDH(id._WKg());
			byte[] ce = id._WKg();
			byte[] dn = id._WKg();
			long @do = id._nAH(0);
			o.Add(@as);
			o.Add(by);
			o.Add(ce);
			o.Add(dn);
			o.Add(@do);
		}

		public static int GetVarIntLength(int e) {
			return CryptoFacade.NextRandomBelow(e);
		}

		public static void LogMessage(string e) {
			System.Console.WriteLine(e);
		}

		public static string BytesToDecimalString(byte[] e) {
			string o = "";
			for (int @as=0; @as < e.Length; @as++) {
				if (o.Length > 0) {
					o += ", ";
				}
				o += (e[@as] & 255).ToString();
			}
			return "[" + o + "]";
		}

		public static string LongArrayToString(long[] e) {
			System.Text.StringBuilder o = new System.Text.StringBuilder();
			for (int @as=0; @as < e.Length; @as++) {
				if (o.Length > 0) {
					o.Append(", ");
				}
				o.Append(e[@as]);
			}
			return "[" + o.ToString() + "]";
		}

		/// <summary>
		/// Output is uppercase, with two digits per byte and the high nibble first: {10, 255} gives
		/// "0AFF", and an empty array gives an empty string.
		/// </summary>
		public static string BytesToHex(byte[] e) {
			System.Text.StringBuilder o = new System.Text.StringBuilder();
			for (int @as=0; @as < e.Length; @as++) {
				o.Append(hexDigits[(e[@as] & 255) >> 4]);
				o.Append(hexDigits[e[@as] & 15]);
			}
			return o.ToString();
		}
	}
}
