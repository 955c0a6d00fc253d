// Written from its caller (KmipValueConverter.ParseWireCode): the id of a public key algorithm name, the inverse of
// GetPublicKeyAlgorithmName (the same names; case-insensitive); 0 for a name it does not list.
namespace Core
{
	public partial class CryptoHelpers
	{
		public static int GetPublicKeyAlgorithmId(string Name)
		{
			for (int Id = 29697; Id <= 29709; Id++)
				if (string.Equals(GetPublicKeyAlgorithmName(Id), Name, System.StringComparison.OrdinalIgnoreCase))
					return Id;
			return 0;
		}
	}
}
