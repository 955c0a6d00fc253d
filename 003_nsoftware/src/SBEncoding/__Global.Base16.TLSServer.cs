// Written from its caller (Core/TlsServerHost.cs: certificate-authority names given as hex): a member of the SBEncoding
// unit's absent __Global, additive to SBEncoding/__Global.cs.
namespace SBEncoding
{
	public partial class __Global
	{
		/// <summary>True when the Count bytes from Index are hexadecimal digits, two a byte (a non-empty even count).</summary>
		public static bool IsBase16Sequence(byte[] Buffer, int Index, int Count)
		{
			if (Count <= 0 || Count % 2 != 0)
				return false;
			for (int i = Index; i < Index + Count; i++)
			{
				char C = (char)Buffer[i];
				if (!((C >= '0' && C <= '9') || (C >= 'a' && C <= 'f') || (C >= 'A' && C <= 'F')))
					return false;
			}
			return true;
		}
	}
}
