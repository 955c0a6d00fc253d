// Minimal declaration: the charset class the interface file's delegates name; the charset tables (cs* units) are not in
// the build, as TPlConverter uses the platform's encodings.
namespace SBChSConvBase
{
	public class TPlCharset
	{
		public class MetaClass
		{
		}
	}
}
