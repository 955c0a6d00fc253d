// Written from the JAdES units' callers.
namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		/// <summary>Whether the storage holds Certificate (the same object or the same certificate, as IndexOf finds it).</summary>
		public bool Contains(SBX509.TElX509Certificate Certificate)
		{
			return IndexOf(Certificate) >= 0;
		}
	}
}
