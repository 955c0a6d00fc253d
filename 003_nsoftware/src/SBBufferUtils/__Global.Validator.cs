// Written from its caller (the certificate validator's log lines).
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>A hex string split into byte pairs joined by Separator ("0A1B2C" -> "0A:1B:2C").</summary>
		public static string BeautifyBinaryString(string Value, char Separator)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < Value.Length; i += 2)
			{
				if (i > 0)
					sb.Append(Separator);
				sb.Append(Value, i, System.Math.Min(2, Value.Length - i));
			}
			return sb.ToString();
		}
	}
}
