// Absent from the first commit: TElHTTPUtils' header-list helpers, written from TElHTTPSClient's calls. A header
// list holds "Name: value" lines; names compare without case.
using System;
using SBStringList;

namespace SBHTTPSCommon
{
	public partial class TElHTTPUtils
	{
		static bool SplitHeader(string Line, out string Name, out string Value)
		{
			int Colon = Line == null ? -1 : Line.IndexOf(':');
			Name = Colon < 0 ? "" : Line.Substring(0, Colon).Trim();
			Value = Colon < 0 ? "" : Line.Substring(Colon + 1).Trim();
			return Colon >= 0;
		}

		static int IndexOfHeader(TElStringList Headers, string Header, int From)
		{
			string Name, Value;
			for (int i = From; i < Headers.Count; i++)
				if (SplitHeader(Headers[i], out Name, out Value) && string.Equals(Name, Header, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}

		/// <summary>The value of the first header of that name ("" if none).</summary>
		public static string GetHeaderByName(TElStringList Headers, string Header)
		{
			int i = IndexOfHeader(Headers, Header, 0);
			string Name, Value;
			if (i < 0)
				return "";
			SplitHeader(Headers[i], out Name, out Value);
			return Value;
		}

		/// <summary>Adds the values of every header of that name to Res.</summary>
		public static void GetHeadersByName(TElStringList Headers, string Header, TElStringList Res)
		{
			string Name, Value;
			for (int i = IndexOfHeader(Headers, Header, 0); i >= 0; i = IndexOfHeader(Headers, Header, i + 1))
			{
				SplitHeader(Headers[i], out Name, out Value);
				Res.Add(Value);
			}
		}

		/// <summary>Replaces the header's first line (removing the others of that name) or adds it; an empty value removes it.</summary>
		public static void SetHeaderByName(TElStringList Headers, string Header, string Value)
		{
			int i = IndexOfHeader(Headers, Header, 0);
			int Next;
			while (i >= 0 && (Next = IndexOfHeader(Headers, Header, i + 1)) >= 0)
				Headers.RemoveAt(Next);
			if (string.IsNullOrEmpty(Value))
			{
				if (i >= 0)
					Headers.RemoveAt(i);
			}
			else if (i >= 0)
				Headers[i] = Header + ": " + Value;
			else
				Headers.Add(Header + ": " + Value);
		}

		/// <summary>Puts each "Name: value" line of Source into Dest, replacing a header of the same name.</summary>
		public static void MergeHeaders(TElStringList Source, TElStringList Dest)
		{
			string Name, Value;
			for (int i = 0; i < Source.Count; i++)
				if (SplitHeader(Source[i], out Name, out Value))
					SetHeaderByName(Dest, Name, Value);
		}

		/// <summary>The IMF-fixdate form of RFC 9110 5.6.7, e.g. "Sun, 06 Nov 1994 08:49:37 GMT".</summary>
		public static string DateTimeToHTTPTime(DateTime Value)
		{
			return Value.ToString("ddd, dd MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " GMT";
		}
	}
}
