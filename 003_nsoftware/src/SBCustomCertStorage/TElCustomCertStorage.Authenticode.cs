// Written from SBAuthenticode's callers.
namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		/// <summary>Whether the storage holds Certificate (as IndexOf finds it).</summary>
		public bool IsPresent(SBX509.TElX509Certificate Certificate)
		{
			return IndexOf(Certificate) >= 0;
		}
	}
}
