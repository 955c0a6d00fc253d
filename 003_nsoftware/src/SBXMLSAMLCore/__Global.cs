// Written from its callers (absent from the first commit): the SAML core unit's globals: the namespace constant,
// child lookup and namespaced element creation with the unit's prefixes (saml/samlp/ds/xenc), list freeing, XML booleans,
// the date format and time-zone offset the date attributes are written with, IDs and random strings, stream-to-text.
using System;
using System.IO;
using SBXMLCore;

namespace SBXMLSAMLCore
{
	public partial class __Global
	{
		public const string SAML20_NS_ASSERTION = "urn:oasis:names:tc:SAML:2.0:assertion";

		public static SBXMLUtils.TSBXMLDateTimeFormat G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;

		// Minutes; 0 writes the 'Z' designator.
		public static int G_SamlTimeZoneOffset = 0;

		static TElXMLNamespaceMap FNSMap;

		public static TElXMLNamespaceMap GetSAMLNSMap()
		{
			if (FNSMap == null)
			{
				TElXMLNamespaceMap Map = new TElXMLNamespaceMap();
				Map.AddNamespace("saml", SAML20_NS_ASSERTION);
				Map.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
				Map.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
				FNSMap = Map;
			}
			return FNSMap;
		}

		// The first child element with this local name in this namespace (any namespace for an empty one); null if none.
		public static TElXMLDOMElement SamlFindChildElement(TElXMLDOMElement Parent, string Name, string NamespaceURI)
		{
			if (Parent == null)
				return null;
			TElXMLDOMNode Node = Parent.FirstChild;
			while (Node != null)
			{
				if (Node is TElXMLDOMElement && Node.LocalName == Name && (string.IsNullOrEmpty(NamespaceURI) || Node.NamespaceURI == NamespaceURI))
					return (TElXMLDOMElement)Node;
				Node = Node.NextSibling;
			}
			return null;
		}

		// An element in the namespace, named with the custom prefix, else the unit's prefix for the namespace.
		public static TElXMLDOMElement CreateElementNS(TElXMLDOMDocument Document, string NamespaceURI, string Name, string Prefix)
		{
			if (string.IsNullOrEmpty(Prefix))
				Prefix = GetSAMLNSMap().FindPrefix(NamespaceURI);
			return Document.CreateElementNS(NamespaceURI, string.IsNullOrEmpty(Prefix) ? Name : Prefix + ":" + Name);
		}

		// Frees the list's items and empties it.
		public static void FreeList(SBLists.ArrayList List)
		{
			if (List == null)
				return;
			for (int i = 0; i < List.Count; i++)
			{
				object Item = List[i];
				if (Item is IDisposable)
					((IDisposable)Item).Dispose();
			}
			List.Clear();
		}

		public static bool XMLStrToBool(string Value)
		{
			Value = (Value ?? "").Trim();
			return Value == "1" || string.Equals(Value, "true", StringComparison.OrdinalIgnoreCase);
		}

		public static string BoolToXMLStr(bool Value)
		{
			return Value ? "true" : "false";
		}

		public static string DateTimeToString(DateTime Value)
		{
			return SBXMLUtils.__Global.DateTimeToXMLString(Value, G_SamlDateTimeFormat, G_SamlTimeZoneOffset);
		}

		// An xs:ID value: a letter first, then 32 random hex digits.
		public static string GenerateID()
		{
			return "id" + RandomString();
		}

		public static string RandomString()
		{
			byte[] Buf = new byte[16];
			using (System.Security.Cryptography.RandomNumberGenerator Rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				Rng.GetBytes(Buf);
			return BitConverter.ToString(Buf).Replace("-", "");
		}

		// A SAML 1.x protocol message's ID: the RequestID, ResponseID or AssertionID attribute, whose name is returned in
		// IDAttrName (the attribute the signature reference points at); "" when none is present.
		public static string SubstituteID(TElXMLDOMElement Element, ref string IDAttrName)
		{
			foreach (string Name in new string[] { "RequestID", "ResponseID", "AssertionID" })
			{
				TElXMLDOMAttr Attr = Element.GetAttributeNode(Name);
				if (Attr != null)
				{
					IDAttrName = Name;
					return Attr.Value;
				}
			}
			return "";
		}

		// The unit's initialisation: builds the prefix map.
		public static void Initialize()
		{
			GetSAMLNSMap();
		}

		// The stream's bytes from its start as text.
		public static string StreamToStr(Stream Stream)
		{
			return StreamToStrUTF8(Stream);
		}

		public static string StreamToStrUTF8(Stream Stream)
		{
			Stream.Position = 0;
			MemoryStream M = new MemoryStream();
			Stream.CopyTo(M);
			return System.Text.Encoding.UTF8.GetString(M.ToArray());
		}
	}
}
