// Written from its callers: the JSON DOM of the SBJSON unit is absent from the first commit. Only the members
// the JWS units (TElJWCryptoBase, TElJWSignature, TElJWKey) and the engines (Core.JwsSettingsStore, Core.JwsHashFunction)
// name: an RFC 8259 reader and a compact writer; objects keep their members in insertion order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SBJSON
{
	public class EElJsonError : SBBaseClasses.ESecureBlackboxError
	{
		public EElJsonError(string Message) : base(Message)
		{
		}
	}

	public abstract class TElJsonEntity : SBBaseClasses.TSBDisposableBase
	{
		public abstract TElJsonEntity Clone();

		protected internal abstract void WriteTo(StringBuilder Sb);

		public string Write()
		{
			StringBuilder Sb = new StringBuilder();
			WriteTo(Sb);
			return Sb.ToString();
		}

		public static TElJsonEntity Read(byte[] Value)
		{
			return Read(SBStrUtils.__Global.UTF8ToStr(Value));
		}

		public static TElJsonEntity Read(string Value)
		{
			int Pos = 0;
			Value = Value ?? "";
			TElJsonEntity Result = ReadValue(Value, ref Pos);
			SkipSpaces(Value, ref Pos);
			if (Pos < Value.Length)
				throw new EElJsonError("Unexpected data after JSON value at " + Pos.ToString());
			return Result;
		}

		static void SkipSpaces(string S, ref int Pos)
		{
			while (Pos < S.Length && (S[Pos] == ' ' || S[Pos] == '\t' || S[Pos] == '\r' || S[Pos] == '\n'))
				Pos++;
		}

		static void Expect(string S, ref int Pos, char C)
		{
			SkipSpaces(S, ref Pos);
			if (Pos >= S.Length || S[Pos] != C)
				throw new EElJsonError("'" + C + "' expected at " + Pos.ToString());
			Pos++;
		}

		static TElJsonEntity ReadValue(string S, ref int Pos)
		{
			SkipSpaces(S, ref Pos);
			if (Pos >= S.Length)
				throw new EElJsonError("JSON value expected at " + Pos.ToString());
			char C = S[Pos];
			if (C == '{')
			{
				TElJsonObject Obj = new TElJsonObject();
				Pos++;
				SkipSpaces(S, ref Pos);
				if (Pos < S.Length && S[Pos] == '}') { Pos++; return Obj; }
				while (true)
				{
					SkipSpaces(S, ref Pos);
					if (Pos >= S.Length || S[Pos] != '"')
						throw new EElJsonError("Member name expected at " + Pos.ToString());
					string Name = ReadString(S, ref Pos);
					Expect(S, ref Pos, ':');
					Obj.SetValue(Name, ReadValue(S, ref Pos));
					SkipSpaces(S, ref Pos);
					if (Pos < S.Length && S[Pos] == ',') { Pos++; continue; }
					Expect(S, ref Pos, '}');
					return Obj;
				}
			}
			if (C == '[')
			{
				TElJsonArray Arr = new TElJsonArray();
				Pos++;
				SkipSpaces(S, ref Pos);
				if (Pos < S.Length && S[Pos] == ']') { Pos++; return Arr; }
				while (true)
				{
					Arr.Append(ReadValue(S, ref Pos));
					SkipSpaces(S, ref Pos);
					if (Pos < S.Length && S[Pos] == ',') { Pos++; continue; }
					Expect(S, ref Pos, ']');
					return Arr;
				}
			}
			if (C == '"')
				return new TElJsonValue(TSBJsonType.jsonString, ReadString(S, ref Pos));
			if (string.CompareOrdinal(S, Pos, "true", 0, 4) == 0) { Pos += 4; return new TElJsonValue(TSBJsonType.jsonBoolean, "true"); }
			if (string.CompareOrdinal(S, Pos, "false", 0, 5) == 0) { Pos += 5; return new TElJsonValue(TSBJsonType.jsonBoolean, "false"); }
			if (string.CompareOrdinal(S, Pos, "null", 0, 4) == 0) { Pos += 4; return new TElJsonValue(TSBJsonType.jsonNull, "null"); }
			int Start = Pos;
			if (S[Pos] == '-') Pos++;
			while (Pos < S.Length && ("0123456789.eE+-".IndexOf(S[Pos]) >= 0)) Pos++;
			double D;
			if (Pos == Start || !double.TryParse(S.Substring(Start, Pos - Start), NumberStyles.Float, CultureInfo.InvariantCulture, out D))
				throw new EElJsonError("Invalid JSON value at " + Start.ToString());
			return new TElJsonValue(TSBJsonType.jsonNumber, S.Substring(Start, Pos - Start));
		}

		static string ReadString(string S, ref int Pos)
		{
			StringBuilder Sb = new StringBuilder();
			Pos++;
			while (true)
			{
				if (Pos >= S.Length)
					throw new EElJsonError("Unterminated JSON string");
				char C = S[Pos++];
				if (C == '"')
					return Sb.ToString();
				if (C != '\\') { Sb.Append(C); continue; }
				if (Pos >= S.Length)
					throw new EElJsonError("Unterminated JSON string");
				C = S[Pos++];
				switch (C)
				{
					case '"': case '\\': case '/': Sb.Append(C); break;
					case 'b': Sb.Append('\b'); break;
					case 'f': Sb.Append('\f'); break;
					case 'n': Sb.Append('\n'); break;
					case 'r': Sb.Append('\r'); break;
					case 't': Sb.Append('\t'); break;
					case 'u':
						int Code;
						if (Pos + 4 > S.Length || !int.TryParse(S.Substring(Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Code))
							throw new EElJsonError("Invalid JSON escape at " + Pos.ToString());
						Sb.Append((char)Code);
						Pos += 4;
						break;
					default:
						throw new EElJsonError("Invalid JSON escape at " + Pos.ToString());
				}
			}
		}

		protected internal static void WriteString(StringBuilder Sb, string S)
		{
			Sb.Append('"');
			foreach (char C in S ?? "")
			{
				switch (C)
				{
					case '"': Sb.Append("\\\""); break;
					case '\\': Sb.Append("\\\\"); break;
					case '\b': Sb.Append("\\b"); break;
					case '\f': Sb.Append("\\f"); break;
					case '\n': Sb.Append("\\n"); break;
					case '\r': Sb.Append("\\r"); break;
					case '\t': Sb.Append("\\t"); break;
					default:
						if (C < ' ') Sb.Append("\\u").Append(((int)C).ToString("x4"));
						else Sb.Append(C);
						break;
				}
			}
			Sb.Append('"');
		}
	}

	/// <summary>A scalar: string, number (kept as its text), boolean or null.</summary>
	public partial class TElJsonValue : TElJsonEntity
	{
		protected internal TSBJsonType FType;
		protected internal string FValue;

		public TElJsonValue(TSBJsonType AType, string AValue)
		{
			FType = AType;
			FValue = AValue;
		}

		public TSBJsonType ValueType { get { return FType; } }

		public string AsString { get { return FValue; } }

		public long AsInteger
		{
			get
			{
				if (FType != TSBJsonType.jsonNumber)
					throw new EElJsonError("The JSON value is not a number");
				return (long)double.Parse(FValue, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
		}

		public bool AsBoolean
		{
			get
			{
				if (FType != TSBJsonType.jsonBoolean)
					throw new EElJsonError("The JSON value is not a boolean");
				return FValue == "true";
			}
		}

		public override TElJsonEntity Clone()
		{
			return new TElJsonValue(FType, FValue);
		}

		protected internal override void WriteTo(StringBuilder Sb)
		{
			if (FType == TSBJsonType.jsonString) WriteString(Sb, FValue);
			else Sb.Append(FValue);
		}
	}

	public partial class TElJsonObject : TElJsonEntity
	{
		protected internal List<string> FNames = new List<string>();
		protected internal List<TElJsonEntity> FValues = new List<TElJsonEntity>();

		public int Count { get { return FNames.Count; } }

		public string Text { get { return Write(); } }

		public string GetText()
		{
			return Write();
		}

		public string NameAtIndex(int Index)
		{
			return FNames[Index];
		}

		public TElJsonEntity ValueAtIndex(int Index)
		{
			return FValues[Index];
		}

		public bool ValueExists(string Name)
		{
			return FNames.IndexOf(Name) >= 0;
		}

		public void DeleteValue(string Name)
		{
			int I = FNames.IndexOf(Name);
			if (I >= 0)
			{
				FNames.RemoveAt(I);
				FValues.RemoveAt(I);
			}
		}

		public void Clear()
		{
			FNames.Clear();
			FValues.Clear();
		}

		/// <summary>Sets or replaces the member; the object takes the value (callers hand over clones).</summary>
		public void SetValue(string Name, TElJsonEntity Value)
		{
			int I = FNames.IndexOf(Name);
			if (I >= 0)
				FValues[I] = Value;
			else
			{
				FNames.Add(Name);
				FValues.Add(Value);
			}
		}

		public void SetStringValue(string Name, string Value)
		{
			SetValue(Name, new TElJsonValue(TSBJsonType.jsonString, Value));
		}

		public void SetIntegerValue(string Name, long Value)
		{
			SetValue(Name, new TElJsonValue(TSBJsonType.jsonNumber, Value.ToString(CultureInfo.InvariantCulture)));
		}

		public void SetBooleanValue(string Name, bool Value)
		{
			SetValue(Name, new TElJsonValue(TSBJsonType.jsonBoolean, Value ? "true" : "false"));
		}

		/// <summary>Object and array members are stored as copies: callers keep and free their own.</summary>
		public void SetObject(string Name, TElJsonObject Value)
		{
			SetValue(Name, Value.Clone());
		}

		public void SetArray(string Name, TElJsonArray Value)
		{
			SetValue(Name, Value.Clone());
		}

		TElJsonEntity Get(string Name)
		{
			int I = FNames.IndexOf(Name);
			if (I < 0)
				throw new EElJsonError("JSON member '" + Name + "' not found");
			return FValues[I];
		}

		internal TElJsonValue GetScalar(string Name)
		{
			TElJsonValue V = Get(Name) as TElJsonValue;
			if (V == null)
				throw new EElJsonError("JSON member '" + Name + "' is not a value");
			return V;
		}

		public string GetStringValue(string Name)
		{
			TElJsonValue V = GetScalar(Name);
			if (V.FType != TSBJsonType.jsonString)
				throw new EElJsonError("JSON member '" + Name + "' is not a string");
			return V.FValue;
		}

		public long GetIntegerValue(string Name)
		{
			return GetScalar(Name).AsInteger;
		}

		public bool GetBooleanValue(string Name)
		{
			return GetScalar(Name).AsBoolean;
		}

		public TElJsonObject GetObject(string Name)
		{
			TElJsonObject O = Get(Name) as TElJsonObject;
			if (O == null)
				throw new EElJsonError("JSON member '" + Name + "' is not an object");
			return O;
		}

		public TElJsonObject GetObjectIfExists(string Name)
		{
			int I = FNames.IndexOf(Name);
			return I >= 0 ? FValues[I] as TElJsonObject : null;
		}

		public TElJsonArray GetArrayIfExists(string Name)
		{
			int I = FNames.IndexOf(Name);
			return I >= 0 ? FValues[I] as TElJsonArray : null;
		}

		public void Assign(TElJsonObject Source)
		{
			Clear();
			if (Source == null)
				return;
			for (int I = 0; I < Source.Count; I++)
				SetValue(Source.FNames[I], Source.FValues[I].Clone());
		}

		public override TElJsonEntity Clone()
		{
			TElJsonObject Result = new TElJsonObject();
			Result.Assign(this);
			return Result;
		}

		protected internal override void WriteTo(StringBuilder Sb)
		{
			Sb.Append('{');
			for (int I = 0; I < FNames.Count; I++)
			{
				if (I > 0) Sb.Append(',');
				WriteString(Sb, FNames[I]);
				Sb.Append(':');
				FValues[I].WriteTo(Sb);
			}
			Sb.Append('}');
		}
	}

	public partial class TElJsonArray : TElJsonEntity
	{
		protected internal List<TElJsonEntity> FItems = new List<TElJsonEntity>();

		public int Length { get { return FItems.Count; } set { while (FItems.Count < value) FItems.Add(new TElJsonValue(TSBJsonType.jsonNull, "null")); if (FItems.Count > value) FItems.RemoveRange(value, FItems.Count - value); } }
		public TElJsonEntity this[int Index] { get { return (TElJsonEntity)FItems[Index]; } set { FItems[Index] = value; } }

		/// <summary>The array takes the entity (callers append fresh objects or clones).</summary>
		public void Append(TElJsonEntity Value)
		{
			FItems.Add(Value);
		}

		public void Append(string Value)
		{
			FItems.Add(new TElJsonValue(TSBJsonType.jsonString, Value));
		}

		public void Clear()
		{
			FItems.Clear();
		}

		public TElJsonObject GetObject(int Index)
		{
			TElJsonObject O = FItems[Index] as TElJsonObject;
			if (O == null)
				throw new EElJsonError("JSON array item " + Index.ToString() + " is not an object");
			return O;
		}

		public TElJsonObject GetObjectIfExists(int Index)
		{
			return (Index >= 0 && Index < FItems.Count) ? FItems[Index] as TElJsonObject : null;
		}

		public void Assign(TElJsonArray Source)
		{
			Clear();
			if (Source == null)
				return;
			foreach (TElJsonEntity E in Source.FItems)
				FItems.Add(E.Clone());
		}

		public override TElJsonEntity Clone()
		{
			TElJsonArray Result = new TElJsonArray();
			Result.Assign(this);
			return Result;
		}

		protected internal override void WriteTo(StringBuilder Sb)
		{
			Sb.Append('[');
			for (int I = 0; I < FItems.Count; I++)
			{
				if (I > 0) Sb.Append(',');
				FItems[I].WriteTo(Sb);
			}
			Sb.Append(']');
		}
	}
}
