/*
 * Represents a SAML Subject element that holds at most one identifier (BaseID, NameID or
 * NameIdentifier, or EncryptedID) and a list of subject-confirmation objects. LoadFromXML clears
 * earlier state and loads the first identifier kind it finds in a fixed order. It then collects
 * SubjectConfirmation children from the SAML 2.0 namespace, or from SAML 1.0 when none are found
 * there. SaveToXML writes the identifier and confirmations back under a SAML 2.0 Subject element,
 * passing on the custom prefix. The element owns its identifier and confirmations: Clear and
 * Destroy both free them through Cleanup, and Destroy also frees the list.
 */
using System;

using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;


using SBConstants;
using SBDumper;
using SBStrUtils;
using SBUtils;
using SBXMLUtils;
using SBXMLDefs;
#nullable disable

using SBHashFunction;
using SBLists;



using SBRandom;

using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace SBXMLSAMLCore
{
	public class TElSAMLSubjectElement : SBXMLSAMLCore.TElSAMLElement
	{
		/// <summary>
		/// Set only by LoadFromXML, where it is true exactly when an identifier child was found and
		/// loaded.
		/// </summary>
		internal protected bool FSequence;
		internal protected SBXMLSAMLCore.TElSAMLID FID;
		/// <summary>
		/// Holds TElSAMLSubjectConfirmationElement objects owned by this element; Cleanup frees
		/// each one.
		/// </summary>
		internal protected SBLists.ArrayList FSubjectConfirmations;

		/// <summary>
		/// Frees the identifier and every confirmation, then empties the list; the list object
		/// itself is kept so the element can be loaded again.
		/// </summary>
		internal void Cleanup()
		{
			object item = FID;
			SBUtils.__Global.FreeAndNil(ref item);
			FID = null;
			for (int i = 0; i < FSubjectConfirmations.Count; i++)
			{
				item = FSubjectConfirmations[i] as TElSAMLSubjectConfirmationElement;
				SBUtils.__Global.FreeAndNil(ref item);
			}
			FSubjectConfirmations.Clear();
		}

		/// <summary>
		/// An out-of-range index returns null instead of throwing; for example, with 2
		/// confirmations, index 2 or -1 gives null.
		/// </summary>
		internal protected SBXMLSAMLCore.TElSAMLSubjectConfirmationElement GetSubjectConfirmation(int Index)
		{
			if (Index >= 0 && Index < FSubjectConfirmations.Count)
				return FSubjectConfirmations[Index] as TElSAMLSubjectConfirmationElement;
			return null;
		}

		internal protected int GetSubjectConfirmationCount()
		{
			return FSubjectConfirmations.Count;
		}

		public TElSAMLSubjectElement()
		{
			FSubjectConfirmations = new SBLists.ArrayList();
		}

		/// <summary>
		/// Cleanup must run before the list is freed, because it walks FSubjectConfirmations.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			object list = FSubjectConfirmations;
			SBUtils.__Global.FreeAndNil(ref list);
			FSubjectConfirmations = null;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectElement", "LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "Subject")
				throw new EElSAMLError(725009, "Invalid XML element.");

			// Clear frees the identifier and confirmations from any earlier load, so loading again
			// does not add to them.
			Clear();
			FXMLElement = Element;

			// Identifiers are searched in this order: BaseID, then NameID (SAML 2.0), then
			// NameIdentifier (SAML 1.0), then EncryptedID; only the first match is loaded.
			SBXMLCore.TElXMLDOMElement idElement = __Global.SamlFindChildElement(Element, "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (idElement != null)
			{
				FID = new TElSAMLBaseIDElement();
				((TElSAMLElement)FID).LoadFromXML(idElement);
			}
			else
			{
				idElement = __Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (idElement == null)
					idElement = __Global.SamlFindChildElement(Element, "NameIdentifier", "urn:oasis:names:tc:SAML:1.0:assertion");
				if (idElement != null)
				{
					FID = new TElSAMLNameIDElement();
					((TElSAMLElement)FID).LoadFromXML(idElement);
				}
				else
				{
					idElement = __Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
					if (idElement != null)
					{
						FID = new TElSAMLEncryptedIDElement();
						((TElSAMLElement)FID).LoadFromXML(idElement);
					}
				}
			}
			// idElement is non-null here exactly when one of the identifier lookups succeeded.
			FSequence = idElement != null;

			SBXMLCore.TElXMLNamespaceMap nsMap = new SBXMLCore.TElXMLNamespaceMap();
			SBXMLCore.TElXMLNodeSet nodes = null;
			object tmp;
			try
			{
				nsMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
				nodes = Element.SelectNodes("saml:SubjectConfirmation", nsMap);
				// If the SAML 2.0 query finds nothing, the "saml" prefix is remapped to the SAML
				// 1.0 namespace and the query runs again; the first node set is freed before it is
				// replaced.
				if (nodes == null || nodes.Count == 0)
				{
					nsMap.Clear();
					nsMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:1.0:assertion");
					if (nodes != null)
					{
						tmp = nodes;
						SBUtils.__Global.FreeAndNil(ref tmp);
						nodes = null;
					}
					nodes = Element.SelectNodes("saml:SubjectConfirmation", nsMap);
				}
				if (nodes != null)
				{
					int count = nodes.Count;
					for (int i = 0; i < count; i++)
					{
						TElSAMLSubjectConfirmationElement confirmation = new TElSAMLSubjectConfirmationElement();
						// Each confirmation is added to the list only after its own LoadFromXML
						// returns, so one that throws is not stored.
						confirmation.LoadFromXML(nodes[i] as SBXMLCore.TElXMLDOMElement);
						FSubjectConfirmations.Add(confirmation);
					}
				}
			}
			finally
			{
				tmp = nodes;
				SBUtils.__Global.FreeAndNil(ref tmp);
				nodes = null;
				tmp = nsMap;
				SBUtils.__Global.FreeAndNil(ref tmp);
				nsMap = null;
			}

			// A Subject with neither an identifier nor any confirmation is rejected; an identifier
			// or confirmations loaded earlier in this call stay in place.
			if (!FSequence && FSubjectConfirmations.Count == 0)
				throw new EElSAMLError(725009, "Invalid XML element.");
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement child;
			// The output element always uses the SAML 2.0 namespace, even if it was loaded from a
			// SAML 1.0 NameIdentifier or confirmations.
			SBXMLCore.TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Subject", FCustomPrefix);
			if (FID != null)
			{
				// Each child is given this element's custom prefix, replacing any prefix it had.
				FID.CustomPrefix = FCustomPrefix;
				child = ((TElSAMLElement)FID).SaveToXML(Document, Formatter);
				result.AppendChild(child);
			}
			int count = FSubjectConfirmations.Count;
			for (int i = 0; i < count; i++)
			{
				TElSAMLSubjectConfirmationElement confirmation = FSubjectConfirmations[i] as TElSAMLSubjectConfirmationElement;
				confirmation.CustomPrefix = FCustomPrefix;
				child = confirmation.SaveToXML(Document, Formatter);
				result.AppendChild(child);
			}

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectElement", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}

		public int AddSubjectConfirmation()
		{
			TElSAMLSubjectConfirmationElement confirmation = new TElSAMLSubjectConfirmationElement();
			// Returns the new confirmation's position in the list, which can be used with the
			// indexer.
			return FSubjectConfirmations.Add(confirmation);
		}

		public void RemoveSubjectConfirmation(int Index)
		{
			FSubjectConfirmations.RemoveAt(Index);
		}

		public bool Sequence
		{
			get { return FSequence; }
		}

		public SBXMLSAMLCore.TElSAMLID ID
		{
			get { return FID; }
			set { FID = value; }
		}

		/// <summary>
		/// Other .NET languages see this indexer under the name SubjectConfirmations; it is
		/// read-only and returns null for an out-of-range index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SubjectConfirmations")]
		public SBXMLSAMLCore.TElSAMLSubjectConfirmationElement this[int Index]
		{
			get { return GetSubjectConfirmation(Index); }
		}

		public int SubjectConfirmationCount
		{
			get { return GetSubjectConfirmationCount(); }
		}
	}
}
