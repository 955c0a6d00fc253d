namespace SBStrUtils
{
	// Written from its callers (the storage engines Core.UrlCertificateStorage and Core.Pkcs11KeyStorage, for PKCS#11
	// module paths).
	public partial class __Global
	{
		/// <summary>Both '/' and '\' become the platform's directory separator.</summary>
		public static string PathNormalizeSlashes(string Path)
		{
			return (Path ?? "").Replace('\\', '/').Replace('/', System.IO.Path.DirectorySeparatorChar);
		}
	}
}
