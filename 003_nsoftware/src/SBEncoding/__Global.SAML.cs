// Written from its callers (SBXMLSAMLBind's POST binding, whose form field carries the message as base64).
namespace SBEncoding
{
	public partial class __Global
	{
		// The UTF-8 text of the base64 data.
		public static string Base64DecodeString(string Value)
		{
			return System.Text.Encoding.UTF8.GetString(Base64DecodeArray(Value));
		}
	}
}

namespace SBEncoding
{
	// The record reset SBXMLSAMLBind's base64 stream encoder calls before B64InitializeEncoding. Here the
	// context is a class that B64InitializeEncoding creates anew, so there is nothing to reset.
	public static class TSBBase64ContextExtensions
	{
		public static void Initialize(this TSBBase64Context Context)
		{
		}
	}
}
