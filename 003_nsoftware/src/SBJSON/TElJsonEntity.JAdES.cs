// Written from the JAdES units' callers: the JSON DOM members SBJAdES/SBJAdESCore name beyond TElJsonEntity.cs.
using System;
using System.Globalization;

namespace SBJSON
{
	public partial class TElJsonValue
	{
		/// <summary>A string value.</summary>
		public TElJsonValue(string AValue) : this(TSBJsonType.jsonString, AValue)
		{
		}
	}

	public partial class TElJsonArray
	{
		internal TElJsonValue GetScalar(int Index)
		{
			TElJsonValue V = FItems[Index] as TElJsonValue;
			if (V == null)
				throw new EElJsonError("JSON array item " + Index + " is not a value");
			return V;
		}

		public string GetStringValue(int Index)
		{
			TElJsonValue V = GetScalar(Index);
			if (V.FType != TSBJsonType.jsonString)
				throw new EElJsonError("JSON array item " + Index + " is not a string");
			return V.FValue;
		}

		public long GetIntegerValue(int Index)
		{
			return GetScalar(Index).AsInteger;
		}

		public void SetIntegerValue(int Index, long Value)
		{
			FItems[Index] = new TElJsonValue(TSBJsonType.jsonNumber, Value.ToString(CultureInfo.InvariantCulture));
		}
	}

	public partial class TElJsonObject
	{
		/// <summary>Replaces the members with those of the JSON object text Value.</summary>
		public void SetText(string Value)
		{
			TElJsonEntity E = Read(Value);
			TElJsonObject O = E as TElJsonObject;
			if (O == null)
			{
				E.Free();
				throw new EElJsonError("JSON object expected");
			}
			Assign(O);
			O.Free();
		}

		public TElJsonArray GetArray(string Name)
		{
			TElJsonArray A = GetArrayIfExists(Name);
			if (A == null)
				throw new EElJsonError("JSON member '" + Name + "' is not an array");
			return A;
		}

		public bool GetBooleanValue(string Name, bool Default)
		{
			return ValueExists(Name) ? GetBooleanValue(Name) : Default;
		}

		public long GetIntegerValue(string Name, long Default)
		{
			return ValueExists(Name) ? GetIntegerValue(Name) : Default;
		}

		/// <summary>A NumericDate (RFC 7519: seconds since 1970-01-01T00:00:00Z, UTC) member; Default when absent.</summary>
		public DateTime GetNumericDateValue(string Name, DateTime Default)
		{
			if (!ValueExists(Name))
				return Default;
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(GetIntegerValue(Name));
		}

		public void SetNumericDateValue(string Name, DateTime Value)
		{
			SetIntegerValue(Name, (long)Math.Floor((Value - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds));
		}
	}
}
