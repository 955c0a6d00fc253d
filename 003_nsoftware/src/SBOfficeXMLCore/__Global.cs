using System;
using System.Text;
using SBOfficeCommon;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// The unit's functions (absent from the first commit), written from their callers (the OPC package, the Open XML
	/// document/package and the signature handler): Open Packaging Conventions part names ("/word/document.xml"): folder,
	/// extension, relationship-part name, relative/absolute resolution, IRI/URI conversion, case-insensitive comparison,
	/// the "?ContentType=" query of manifest references, relationship ids and the main part's document type.
	/// </summary>
	public partial class __Global
	{
		/// <summary>The folder of a part: "/word/document.xml" gives "/word", "/a.xml" gives "".</summary>
		public static string GetPartURIPath(string URI)
		{
			int i = (URI ?? "").LastIndexOf('/');
			return i <= 0 ? "" : URI.Substring(0, i);
		}

		public static string GetPartURIExtension(string URI)
		{
			string s = RemovePartURIQueryComponent(URI ?? "");
			int i = s.LastIndexOf('.');
			return (i < 0 || i < s.LastIndexOf('/')) ? "" : s.Substring(i + 1);
		}

		/// <summary>The relationships part of a part: "/word/document.xml" gives "/word/_rels/document.xml.rels",
		/// the package ("/" or "") "/_rels/.rels".</summary>
		public static string GetRelationshipURI(string PartURI)
		{
			if (string.IsNullOrEmpty(PartURI) || PartURI == "/")
				return "/_rels/.rels";
			int i = PartURI.LastIndexOf('/');
			return PartURI.Substring(0, i + 1) + "_rels/" + PartURI.Substring(i + 1) + ".rels";
		}

		/// <summary>A leading "/" and no trailing one; "." and ".." segments resolved.</summary>
		public static string NormalizePartURI(string URI)
		{
			string[] Segs = (URI ?? "").Split('/');
			System.Collections.Generic.List<string> Res = new System.Collections.Generic.List<string>();
			foreach (string Seg in Segs)
			{
				if (Seg.Length == 0 || Seg == ".")
					continue;
				if (Seg == "..")
				{
					if (Res.Count > 0)
						Res.RemoveAt(Res.Count - 1);
					continue;
				}
				Res.Add(Seg);
			}
			return "/" + string.Join("/", Res.ToArray());
		}

		/// <summary>A target relative to the folder BasePath ("" or "/" for the package root); an absolute target is
		/// taken as is.</summary>
		public static string ResolveRelativePartURI(string BasePath, string RelativeURI)
		{
			if ((RelativeURI ?? "").StartsWith("/"))
				return NormalizePartURI(RelativeURI);
			return NormalizePartURI((BasePath ?? "") + "/" + RelativeURI);
		}

		/// <summary>The target of URI relative to the folder BasePath: "/_xmlsignatures/sig1.xml" from "/_xmlsignatures"
		/// is "sig1.xml", from "/" "_xmlsignatures/sig1.xml".</summary>
		public static string GetRelativePartURI(string URI, string BasePath)
		{
			string[] Target = NormalizePartURI(URI).Substring(1).Split('/');
			string B = NormalizePartURI(BasePath).Substring(1);
			string[] Base = B.Length == 0 ? new string[0] : B.Split('/');
			int Common = 0;
			while (Common < Base.Length && Common < Target.Length - 1 && string.Equals(Base[Common], Target[Common], StringComparison.OrdinalIgnoreCase))
				Common++;
			StringBuilder Sb = new StringBuilder();
			for (int i = Common; i < Base.Length; i++)
				Sb.Append("../");
			for (int i = Common; i < Target.Length; i++)
			{
				Sb.Append(Target[i]);
				if (i < Target.Length - 1)
					Sb.Append('/');
			}
			return Sb.ToString();
		}

		/// <summary>Part names compare case-insensitively for ASCII letters (OPC); 0 when equal.</summary>
		public static int ComparePartURI(string URI1, string URI2)
		{
			return string.Compare(URI1 ?? "", URI2 ?? "", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Percent-encodes the characters an IRI allows and a URI does not (non-ASCII as UTF-8, spaces).</summary>
		public static string ConvertPartIRIToURI(string IRI)
		{
			StringBuilder Sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(IRI ?? ""))
			{
				if (b > 0x7E || b <= 0x20)
					Sb.Append('%').Append(b.ToString("X2"));
				else
					Sb.Append((char)b);
			}
			return Sb.ToString();
		}

		/// <summary>Decodes the percent-encoded non-ASCII (UTF-8) octets back to characters; other escapes stay.</summary>
		public static string ConvertPartURIToIRI(string URI)
		{
			string s = URI ?? "";
			System.Collections.Generic.List<byte> Bytes = new System.Collections.Generic.List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				int v;
				if (s[i] == '%' && i + 2 < s.Length && int.TryParse(s.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out v) && v > 0x7F)
				{
					Bytes.Add((byte)v);
					i += 2;
				}
				else
					Bytes.AddRange(Encoding.UTF8.GetBytes(s[i].ToString()));
			}
			return Encoding.UTF8.GetString(Bytes.ToArray());
		}

		public static string GetPartURIQueryComponent(string URI)
		{
			int i = (URI ?? "").IndexOf('?');
			return i < 0 ? "" : URI.Substring(i + 1);
		}

		public static string RemovePartURIQueryComponent(string URI)
		{
			int i = (URI ?? "").IndexOf('?');
			return i < 0 ? (URI ?? "") : URI.Substring(0, i);
		}

		/// <summary>The value of Name in a query component "a=b&amp;c=d"; "" when absent.</summary>
		public static string GetValueFromQueryComponent(string Query, string Name)
		{
			foreach (string Pair in (Query ?? "").Split('&'))
			{
				int i = Pair.IndexOf('=');
				if (i > 0 && Pair.Substring(0, i) == Name)
					return Uri.UnescapeDataString(Pair.Substring(i + 1));
			}
			return "";
		}

		/// <summary>The first "rIdN" not used by a relationship of the list.</summary>
		public static string GenerateUniqueIdForRelationship(TElOfficeOpenXMLRelationships Relationships)
		{
			int n = 1;
			while (Relationships.GetRelationshipById("rId" + n) != null)
				n++;
			return "rId" + n;
		}

		/// <summary>The document type named by the main part's content type.</summary>
		public static TSBOfficeOpenXMLDocumentType GetOpenXMLDocumentTypeFromContentType(string ContentType)
		{
			switch (ContentType)
			{
				case "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml":
				case "application/vnd.ms-word.document.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.Document;
				case "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml":
				case "application/vnd.ms-word.template.macroEnabledTemplate.main+xml":
					return TSBOfficeOpenXMLDocumentType.DocumentTemplate;
				case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml":
				case "application/vnd.ms-excel.sheet.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.Spreadsheet;
				case "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml":
				case "application/vnd.ms-excel.template.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.SpreadsheetTemplate;
				case "application/vnd.ms-excel.sheet.binary.macroEnabled.main":
					return TSBOfficeOpenXMLDocumentType.SpreadsheetBinary;
				case "application/vnd.ms-excel.addin.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.SpreadsheetAddIn;
				case "application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml":
				case "application/vnd.ms-powerpoint.presentation.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.Presentation;
				case "application/vnd.openxmlformats-officedocument.presentationml.template.main+xml":
				case "application/vnd.ms-powerpoint.template.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.PresentationTemplate;
				case "application/vnd.openxmlformats-officedocument.presentationml.slideshow.main+xml":
				case "application/vnd.ms-powerpoint.slideshow.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.PresentationSlideshow;
				case "application/vnd.ms-powerpoint.addin.macroEnabled.main+xml":
					return TSBOfficeOpenXMLDocumentType.PresentationAddIn;
			}
			return TSBOfficeOpenXMLDocumentType.Unknown;
		}
	}
}
