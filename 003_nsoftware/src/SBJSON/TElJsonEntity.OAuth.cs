// Written from their callers (SBOAuth2's token answers): lookups by name and the value's kind/number.
using System.Globalization;

namespace SBJSON
{
	public partial class TElJsonValue
	{
		public bool IsString { get { return FType == TSBJsonType.jsonString; } }

		public double AsNumber
		{
			get
			{
				if (FType != TSBJsonType.jsonNumber)
					throw new EElJsonError("The JSON value is not a number");
				return double.Parse(FValue, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
		}
	}

	public partial class TElJsonObject
	{
		public int IndexOf(string Name)
		{
			return FNames.IndexOf(Name);
		}

		public TElJsonEntity GetValueIfExists(string Name)
		{
			int i = FNames.IndexOf(Name);
			return i >= 0 ? FValues[i] : null;
		}
	}
}
