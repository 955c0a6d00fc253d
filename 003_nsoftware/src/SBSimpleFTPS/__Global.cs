// Written from its callers: the FTPS client unit's globals, absent from the first commit: the reply codes
// each FTP command accepts (RFC 959 and its extensions: 1xx preliminary, 2xx completion, 3xx "send more"), and the
// unit's error registration (its errors carry their texts, so there is no table to register).
namespace SBSimpleFTPS
{
	public class __Global
	{
		public static readonly short[] OKAccCodes = new short[] { 200, 250 };
		public static readonly short[] AnyAccCodes = BuildAnyCodes();
		public static readonly short[] UserAccCodes = new short[] { 230, 331, 332 };
		public static readonly short[] HostAccCodes = new short[] { 220 };
		public static readonly short[] PassAccCodes = new short[] { 202, 230, 332 };
		public static readonly short[] AcctAccCodes = new short[] { 202, 230 };
		public static readonly short[] AuthAccCodes = new short[] { 234, 334 };
		public static readonly short[] QuitAccCodes = new short[] { 221 };
		public static readonly short[] AborAccCodes = new short[] { 225, 226 };
		public static readonly short[] PwdAccCodes = new short[] { 257 };
		public static readonly short[] CwdAccCodes = new short[] { 200, 250 };
		public static readonly short[] MkdAccCodes = new short[] { 250, 257 };
		public static readonly short[] DeleAccCodes = new short[] { 200, 250 };
		public static readonly short[] AlloAccCodes = new short[] { 200, 202 };
		public static readonly short[] MlstAccCodes = new short[] { 250 };
		public static readonly short[] FeatAccCodes = new short[] { 211, 214, 221 };
		public static readonly short[] PasvAccCodes = new short[] { 227 };
		public static readonly short[] EPasvAccCodes = new short[] { 229 };
		public static readonly short[] ListAccCodes = new short[] { 125, 150 };
		public static readonly short[] RetrAccCodes = new short[] { 125, 150 };
		public static readonly short[] TransAccCodes = new short[] { 226, 250 };
		public static readonly short[] SizeAccCodes = new short[] { 213 };
		public static readonly short[] RestAccCodes = new short[] { 350 };
		public static readonly short[] RMDAccCodes = new short[] { 250 };
		public static readonly short[] RNFRAccCodes = new short[] { 350 };
		public static readonly short[] RNTOAccCodes = new short[] { 250 };
		public static readonly short[] ReinAccCodes = new short[] { 120, 220 };
		/// <summary>Replies that end an active-mode transfer before the server connects to the client.</summary>
		public static readonly short[] ActiveModeFailCodes = new short[] { 421, 425, 426, 450, 451, 452, 500, 501, 502, 530, 550, 551, 552, 553 };

		static short[] BuildAnyCodes()
		{
			short[] r = new short[500];
			for (int i = 0; i < r.Length; i++)
				r[i] = (short)(100 + i);
			return r;
		}

		public static uint TickCounter()
		{
			return SBDateUtils.__Global.GetTickCount();
		}

		public static void RegisterErrors()
		{
		}
	}
}
