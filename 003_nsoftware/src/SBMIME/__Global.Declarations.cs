// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBMIME
{
	public class __Global
	{
		public static void Initialize()
		{
			throw new System.NotSupportedException("SBMIME is not in the build");
		}
	}

	public class TElMailAddress
	{
		public string Alias = "", Address = "";
	}

	public class TElMailAddressGroup
	{
		public string Name = "";
		public int AddressesCount { get { return 0; } }
		public TElMailAddress this[int index] { get { throw new System.ArgumentOutOfRangeException("index"); } }
	}

	public class TElMailAddressList
	{
		public int Count { get { return 0; } }
		public int GroupsCount { get { return 0; } }
		public TElMailAddress GetAddress(int index) { throw new System.ArgumentOutOfRangeException("index"); }
		public TElMailAddressGroup GetGroup(int index) { throw new System.ArgumentOutOfRangeException("index"); }
	}

	public class TElMessageHeaderField
	{
		public string Value = "";
		public int ParamsCount { get { return 0; } }
		public string GetParamName(int index) { throw new System.ArgumentOutOfRangeException("index"); }
		public string GetParamValue(int index) { throw new System.ArgumentOutOfRangeException("index"); }
	}

	public class TElMessagePart
	{
		public void SetContentType(string value, bool b) { throw new System.NotSupportedException("SBMIME is not in the build"); }
		public void SetContentSubtype(string value, bool b) { throw new System.NotSupportedException("SBMIME is not in the build"); }
	}
}
