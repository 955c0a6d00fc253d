/*
 * Reads and writes a SAML 2.0 LogoutRequest element on top of the shared request base type.
 * LoadFromXML reads the optional Reason and NotOnOrAfter attributes and takes the first identifier
 * child it finds, trying BaseID, then NameID, then EncryptedID. It then appends the text of each
 * samlp:SessionIndex child. SaveToXML writes these parts back after the base content and leaves
 * out an empty reason or date. Clear and Destroy both run Cleanup; Destroy also frees the session
 * index list.
 */
using System;


using SBUtils;
using SBConstants;
using SBStrUtils;
using SBSharedResource;
using SBTypes;
using SBMath;

using SBX509;

using SBXMLUtils;
using SBXMLDefs;
using SBXMLCore;

using SBXMLSec;

using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	/* TElSAMLLogoutRequestElement class */
	/// <remarks>
	/// This class represents the LogoutRequest element of the SAML Request.
	/// </remarks>
	public class TElSAMLLogoutRequestElement : TElSAMLRequestAbstractType
	{
		protected internal string FReason;
		/// <summary>
		/// The EmptyDateTime value marks the date as unset, and SaveToXML then leaves out the
		/// NotOnOrAfter attribute.
		/// </summary>
		protected internal DateTime FNotOnOrAfter;
		protected internal TElSAMLID FNameID;
		/// <summary>
		/// The constructor creates this list, Cleanup empties it, and only Destroy frees it.
		/// </summary>
		protected internal SBStringList.TElStringList FSessionIndexes;


		/// <summary>
		/// Frees whatever identifier FNameID holds at this point, including one that was assigned
		/// through the NameID setter.
		/// </summary>
		internal void Cleanup()
		{
			{
				object TempObj = FNameID;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FNameID = (TElSAMLID)TempObj;
			}
			SBUtils.__Global.ReleaseString(ref FReason);
			FNotOnOrAfter = SBDateUtils.__Global.EmptyDateTime();

			FSessionIndexes.Clear();
		}
		
		
		public TElSAMLLogoutRequestElement() : base()
		{
			FSessionIndexes = new SBStringList.TElStringList();

			FElementName = "LogoutRequest";
			FReason = SBStrUtils.__Global.EmptyString;
			FNotOnOrAfter = SBDateUtils.__Global.EmptyDateTime();
		}
		
		public override void Destroy()
		{
			Cleanup();

			{
				object TempObj = FSessionIndexes;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FSessionIndexes = (SBStringList.TElStringList)TempObj;
			}

			base.Destroy();
		}
		
		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			TElXMLDOMNode TempNode;

			// Base attributes are read first; the base load clears Reason and NotOnOrAfter, so
			// they stay empty when those attributes are absent.
			base.LoadFromXML(Element);

            TempNode = Element.Attributes.GetNamedItem("Reason");
            if (TempNode != null)
				FReason = (TempNode as SBXMLCore.TElXMLDOMAttr).Value;

            TempNode = Element.Attributes.GetNamedItem("NotOnOrAfter");
            if (TempNode != null)
				FNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime((TempNode as SBXMLCore.TElXMLDOMAttr).Value);
			
			// Because of this search order, a BaseID child wins over NameID and EncryptedID
			// children when more than one is present.
			TElXMLDOMElement BaseNameIDElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (BaseNameIDElement != null)
			{
				FNameID = new TElSAMLBaseIDElement();
				FNameID.LoadFromXML(BaseNameIDElement);
			}
			else
			{
				BaseNameIDElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
                if (BaseNameIDElement != null)
				{
					FNameID = new TElSAMLNameIDElement();
					FNameID.LoadFromXML(BaseNameIDElement);
				}
				else
				{
					BaseNameIDElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
					if (BaseNameIDElement != null)
					{
						FNameID = new TElSAMLEncryptedIDElement();
						FNameID.LoadFromXML(BaseNameIDElement);
					}
				}
			}

			// Loading fails with code 725009 when none of the three identifier forms is found.
			if (FNameID == null)
				throw new EElSAMLError(725009, "Invalid XML element.: NameID element not found");

			TElXMLNamespaceMap SamlNsTable = new TElXMLNamespaceMap();
			try
			{
				// Binds the samlp prefix so that the query below matches SessionIndex elements in
				// the protocol namespace.
				SamlNsTable.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");

				TElXMLNodeSet Nodes = Element.SelectNodes("samlp:SessionIndex", SamlNsTable);
				try
				{
					if (Nodes != null)
					{
						int i;
						int stop;
						stop = Nodes.Count - 1;
						i = 0;
						// Walks the indexes from 0 to Count-1: with 3 nodes, stop becomes 3 and
						// the loop runs for 0, 1 and 2. An empty set skips the loop.
						if (i <= stop)
						{
							stop++;
							do {
								// Each index is appended, so any entries already in the list are
								// kept.
								FSessionIndexes.Add((Nodes[i] as SBXMLCore.TElXMLDOMElement).TextContent);
								i++;
							}
							while (i != stop);
						}
					}
				}
				finally
				{
					{
						object TempObj = Nodes;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Nodes = (TElXMLNodeSet)TempObj;
					}
				}
			}
			finally
			{
				{
					object TempObj2 = SamlNsTable;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					SamlNsTable = (TElXMLNamespaceMap)TempObj2;
				}
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			int i;
			int stop;

			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);

			// Reason is written only when it differs from the empty string.
			if (FReason != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("Reason", FReason);
			if (!SBDateUtils.__Global.DateTimeEquals(FNotOnOrAfter, SBDateUtils.__Global.EmptyDateTime()))
				Result.SetAttribute("NotOnOrAfter", SBXMLSAMLCore.__Global.DateTimeToString(FNotOnOrAfter));

			// A missing identifier is skipped here without error, although LoadFromXML rejects it.
			if (FNameID != null)
			{
				TElXMLDOMElement Element = FNameID.SaveToXML(Document, Formatter);
				Result.AppendChild(Element);
			}

			stop = FSessionIndexes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do {
					// Each SessionIndex element gets the element's custom prefix and goes after
					// the identifier child, keeping the order in which it was loaded.
					TElXMLDOMElement Element = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "SessionIndex", FCustomPrefix);
					Element.TextContent = FSessionIndexes[i];
					Result.AppendChild(Element);
					i++;
				}
				while (i != stop);
			}

			// Runs after all children are appended, so the hook sees the complete element.
			DoAfterSave(Document, Result);

			// Traces the finished XML only when a dumper exists and its level is not ddlNone.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLLogoutRequestElement", "SaveToXML", "Result: " + Result.InnerXML);


			return Result;
		}

		public TElSAMLID NameID
		{
			get { return FNameID; }
			set { FNameID = value; }
		}
		
		public string Reason
		{
			get { return FReason; }
			set { FReason = value; }
		}
		
		public DateTime NotOnOrAfter
		{
			get { return FNotOnOrAfter; }
			set { FNotOnOrAfter = value; }
		}
		
		
		/// <summary>
		/// Returns the live list, so callers add or remove indexes in place.
		/// </summary>
		public SBStringList.TElStringList SessionIndexes { get { return FSessionIndexes; } }

	} // class TElSAMLLogoutRequestElement

} // namespace SBXMLSAMLProtocol
