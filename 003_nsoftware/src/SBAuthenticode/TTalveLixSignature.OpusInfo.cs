// Absent from the first commit, written from its caller CalcSignature and its reader LoadOpusInfo.
namespace SBAuthenticode
{
	public partial class TTalveLixSignature
	{
		/// <summary>
		/// The SpcSpOpusInfo attribute value: SEQUENCE { [0] { [0] description as big-endian UTF-16 } when set,
		/// [1] { [0] URL } when set }, the layout LoadOpusInfo reads back.
		/// </summary>
		protected internal byte[] FormatOpusInfo()
		{
			byte[] Content = new byte[0];
			if (!string.IsNullOrEmpty(FDescription))
			{
				byte[] Name = System.Text.Encoding.BigEndianUnicode.GetBytes(FDescription);
				Content = SBASN1.__Global.WritePrimitive(0xA0, SBASN1.__Global.WritePrimitive(0x80, Name));
			}
			if (!string.IsNullOrEmpty(FURL))
			{
				byte[] Link = SBASN1.__Global.WritePrimitive(0xA1, SBASN1.__Global.WritePrimitive(0x80, SBUtils.__Global.BytesOfString(FURL)));
				byte[] Joined = new byte[Content.Length + Link.Length];
				System.Buffer.BlockCopy(Content, 0, Joined, 0, Content.Length);
				System.Buffer.BlockCopy(Link, 0, Joined, Content.Length, Link.Length);
				Content = Joined;
			}
			return SBASN1.__Global.WritePrimitive(0x30, Content);
		}
	}
}
