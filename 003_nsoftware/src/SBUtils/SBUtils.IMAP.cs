// Written from its caller (the IMAP client unit's SASL error text): a member of SBUtils' absent __Global.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>A format for string.Format: "%s"/"%d" placeholders become "{0}", "{1}" ... in order; a format
		/// already in "{n}" form is returned as it is.</summary>
		public static string UnifyFormatString(string Format)
		{
			if (Format == null || Format.IndexOf('%') < 0)
				return Format;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int n = 0;
			for (int i = 0; i < Format.Length; i++)
			{
				if (Format[i] == '%' && i + 1 < Format.Length && (Format[i + 1] == 's' || Format[i + 1] == 'd'))
				{
					sb.Append('{').Append(n++).Append('}');
					i++;
				}
				else if (Format[i] == '%' && i + 1 < Format.Length && Format[i + 1] == '%')
				{
					sb.Append('%');
					i++;
				}
				else
					sb.Append(Format[i]);
			}
			return sb.ToString();
		}
	}
}
