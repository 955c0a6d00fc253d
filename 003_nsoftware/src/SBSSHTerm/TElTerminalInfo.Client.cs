// Written from its callers (the SSH client's pty request, SSH2EncodePtyModes): the terminal's type, size and
// mode values (RFC 4254 8: opcode -> value). Additive partial of TElTerminalInfo.Declarations.cs.
namespace SBSSHTerm
{
	public partial class TElTerminalInfo
	{
		readonly System.Collections.Generic.Dictionary<short, short> FModes = new System.Collections.Generic.Dictionary<short, short>();

		public string TerminalType { get; set; } = "vt100";
		public int Cols { get; set; } = 80;
		public int Rows { get; set; } = 25;
		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>The value of terminal mode Opcode (short.MinValue: not set).</summary>
		public short this[short Opcode]
		{
			get { short V; return FModes.TryGetValue(Opcode, out V) ? V : short.MinValue; }
			set { FModes[Opcode] = value; }
		}
	}
}
