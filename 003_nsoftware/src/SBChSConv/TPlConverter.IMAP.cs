using System;
using System.Text;

// Written from its callers (TElIMAPClient's mailbox names): the converter's Unicode entry points, additive to
// TPlConverter.cs. The unit's "imap4-utf-7" charset (modified UTF-7 of RFC 3501 section 5.1.3) is in no charset table of the
// repo and not a platform encoding, so it is coded here; other charsets go through GetCharsetEncoding.
namespace SBChSConv
{
	public partial class TPlConverter
	{
		const string ImapUTF7 = "imap4-utf-7";

		public void ConvertToUnicode(byte[] Source, out string Dest, short Options)
		{
			Source = Source ?? new byte[0];
			if (string.Equals(FSrcCharsetName, ImapUTF7, StringComparison.OrdinalIgnoreCase))
				Dest = DecodeImapUTF7(Encoding.GetEncoding("iso-8859-1").GetString(Source));
			else
				Dest = GetCharsetEncoding(FSrcCharsetName).GetString(Source);
		}

		public void ConvertFromUnicode(string Source, out byte[] Dest, short Options)
		{
			Source = Source ?? "";
			if (string.Equals(FDstCharsetName, ImapUTF7, StringComparison.OrdinalIgnoreCase))
				Dest = Encoding.ASCII.GetBytes(EncodeImapUTF7(Source));
			else
				Dest = GetCharsetEncoding(FDstCharsetName).GetBytes(Source);
		}

		// Printable ASCII stands for itself ("&" as "&-"); other runs are "&" + base64 of UTF-16BE with "," for "/" + "-".
		static string EncodeImapUTF7(string S)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < S.Length)
			{
				char c = S[i];
				if (c == '&') { sb.Append("&-"); i++; }
				else if (c >= 0x20 && c <= 0x7e) { sb.Append(c); i++; }
				else
				{
					int start = i;
					while (i < S.Length && (S[i] < 0x20 || S[i] > 0x7e))
						i++;
					string b64 = System.Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(S.Substring(start, i - start)));
					sb.Append('&').Append(b64.TrimEnd('=').Replace('/', ',')).Append('-');
				}
			}
			return sb.ToString();
		}

		static string DecodeImapUTF7(string S)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < S.Length)
			{
				int amp = S.IndexOf('&', i);
				int end = amp < 0 ? -1 : S.IndexOf('-', amp + 1);
				if (amp < 0 || end < 0)
				{
					sb.Append(S, i, S.Length - i);
					break;
				}
				sb.Append(S, i, amp - i);
				if (end == amp + 1)
					sb.Append('&');
				else
				{
					string b64 = S.Substring(amp + 1, end - amp - 1).Replace(',', '/');
					b64 = b64.PadRight((b64.Length + 3) / 4 * 4, '=');
					sb.Append(Encoding.BigEndianUnicode.GetString(System.Convert.FromBase64String(b64)));
				}
				i = end + 1;
			}
			return sb.ToString();
		}
	}
}
