/*
 * Represents a SAML 2.0 protocol IDPList: an optional GetComplete text value and a sequence of
 * IDPEntry elements. LoadFromXML clears the object and copies the text of GetComplete if that
 * child exists. It then selects every samlp:IDPEntry child through a namespace map and loads one
 * TElSAMLIDPEntryElement for each, appending them in selection order. SaveToXML writes GetComplete
 * first, when it is not the empty string, followed by each entry. Entries in FIDPs are handed to
 * FreeList during Cleanup and ClearIDPEntries, and Destroy also frees the list object.
 */
using System;
using SBUtils;
using SBXMLUtils;
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
    public class TElSAMLIDPListElement : SBXMLSAMLCore.TElSAMLElement
    {
        /// <summary>
        /// Loaded or added IDPEntry objects, in order.
        /// </summary>
        protected internal SBLists.ArrayList FIDPs;

        /// <summary>
        /// Text of the GetComplete child; the empty string means SaveToXML leaves that child out.
        /// </summary>
        protected internal string FGetComplete;

        /// <summary>
        /// Performs class level cleanup.
        /// </summary>
        internal void Cleanup()
        {
            // Destroy frees the list object itself separately, after this call.
            SBXMLSAMLCore.__Global.FreeList(FIDPs);
            SBUtils.__Global.ReleaseString(ref FGetComplete);
        }

        /// <summary>
        /// Gets the IDP entry element.
        /// </summary>
        /// <param name="Index">Element Index.</param>
        /// <returns>
        /// Returns specific IDPEntry element.
        /// </returns>
        protected internal TElSAMLIDPEntryElement GetIDPEntry(int Index)
        {
            TElSAMLIDPEntryElement __result;
            // Indices outside 0..Count-1 return null instead of throwing.
            if (Index >= 0 && Index < FIDPs.Count)
                __result = FIDPs[Index] as TElSAMLIDPEntryElement;
            else
                __result = null;
            return __result;
        }

        /// <summary>
        /// Gets the IDP entries count.
        /// </summary>
        /// <returns>
        /// Returns the count of the IDP entries.
        /// </returns>
        protected internal int GetIDPEntryCount()
        {
            int __result = FIDPs.Count;
            return __result;
        }

        public TElSAMLIDPListElement() : base()
        {
            FIDPs = new SBLists.ArrayList();

            // Starting from EmptyString makes a new element save without a GetComplete child.
            FGetComplete = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// Cleanup runs first because it passes FIDPs to FreeList before the list object is freed.
        /// </summary>
        public override void Destroy()
        {
            object tmpObj;
            TElSAMLIDPListElement self;
            self = this;
            self.Cleanup();
            tmpObj = FIDPs;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FIDPs = (SBLists.ArrayList)tmpObj;

            base.Destroy();
        }

        public override void Clear()
        {
            TElSAMLIDPListElement self;
            self = this;
            self.Cleanup();
            base.Clear();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLDOMElement node = default(TElXMLDOMElement);
            TElSAMLIDPEntryElement entry = default(TElSAMLIDPEntryElement);
            TElXMLDOMElement sourceElement = default(TElXMLDOMElement);
            TElXMLNodeSet nodes = default(TElXMLNodeSet);
            TElXMLNamespaceMap nsMap = default(TElXMLNamespaceMap);
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPListElement", "LoadFromXML", (("Element: " + ((TElXMLDOMElement)Element).InnerXML)));
            }

            if (Element == null)
                throw new SBXMLSAMLCore.EElSAMLError(725003, @"No XML element available.");

            // The error text names both the element found and the expected IDPList, unlike the
            // plainer message used for a null Element.
            if ((Element.LocalName != "IDPList"))
                throw new SBXMLSAMLCore.EElSAMLError(725009, @"Invalid XML element.: the element name is " + Element.LocalName + @", expected: IDPList");

            Clear();
            FXMLElement = Element;


            // GetComplete is optional; when it is missing, FGetComplete keeps whatever Clear left.
            node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "GetComplete", "urn:oasis:names:tc:SAML:2.0:protocol");
            if ((node != null))
                FGetComplete = node.TextContent;

            // The map binds the samlp prefix to the SAML 2.0 protocol namespace, so the selection
            // below matches IDPEntry children by namespace as well as by name.
            nsMap = new TElXMLNamespaceMap();
            try
            {
                nsMap.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");

                sourceElement = (Element);
                nodes = sourceElement.SelectNodes("samlp:IDPEntry", nsMap);

                // A null node set is tolerated and simply loads no entries.
                if ((nodes != null))
                {
                    int i = 0;
                    var stopIndex = nodes.Count - 1;
                    if (i <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            entry = new TElSAMLIDPEntryElement();
                            // Each selected node is cast to an element and parsed by a fresh
                            // entry; if parsing throws, that entry is not added and the finally
                            // block still runs.
                            entry.LoadFromXML(((nodes.get_NodeDefault(i)) as TElXMLDOMElement));
                            FIDPs.Add(entry);
                            i++;
                        }
                        while (i != stopIndex);
                    }
                }
            }
            finally
            {
                // The node set and namespace map are released even when loading an entry throws.
                object tmpObj, tmpObj2;
                tmpObj = nodes;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                nodes = (TElXMLNodeSet)tmpObj;
                tmpObj2 = nsMap;
                SBUtils.__Global.FreeAndNil(ref tmpObj2);
                nsMap = (TElXMLNamespaceMap)tmpObj2;
            }

        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Document != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPListElement", "SaveToXML", (("Document: " + ((TElXMLDOMDocument)Document).InnerXML)));
            }

            TElXMLDOMElement child = default(TElXMLDOMElement);

            int i = 0;
            // Always emitted in the SAML 2.0 protocol namespace with this element's prefix.
            TElXMLDOMElement element = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "IDPList", FCustomPrefix);
            // A GetComplete of "" produces no child; otherwise GetComplete comes before all
            // entries, so value "x" with two entries gives GetComplete, IDPEntry, IDPEntry.
            if (FGetComplete != SBStrUtils.__Global.EmptyString)
            {
                child = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "GetComplete", FCustomPrefix);
                child.TextContent = FGetComplete;
                element.AppendChild(child);
            }

            var stopIndex = FIDPs.Count - 1;
            if (i <= stopIndex)
            {
                stopIndex++;
                do
                {

                    // Entries serialize in list order; no custom prefix is pushed onto them here.
                    child = (FIDPs[i] as TElSAMLIDPEntryElement).SaveToXML(Document, Formatter);
                    element.AppendChild(child);
                    i++;
                }
                while (i != stopIndex);
            }

            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPListElement", "SaveToXML", (("Result: " + ((TElXMLDOMElement)element).InnerXML)));
            }

            return element;
        }

        /// <summary>
        /// Adds an empty entry and returns its index, for filling in through the indexer.
        /// </summary>
        public int AddIDPEntry()
        {
            int __result = FIDPs.Add(new TElSAMLIDPEntryElement());
            return __result;
        }

        /// <summary>
        /// Removes only the list slot without releasing the entry; out-of-range indices are
        /// ignored.
        /// </summary>
        public void RemoveIDPEntry(int Index)
        {
            if ((Index >= 0 && Index < FIDPs.Count))
                FIDPs.RemoveAt(Index);
        }

        /// <summary>
        /// Releases only the entries; GetComplete and base state are kept.
        /// </summary>
        public void ClearIDPEntries()
        {
            SBXMLSAMLCore.__Global.FreeList(FIDPs);
        }

        public string GetComplete
        {
            get
            {
                return FGetComplete;
            }
            set
            {
                FGetComplete = value;
            }
        }

        /// <summary>
        /// Exposed as IDPEntries to other .NET languages; returns null for an out-of-range index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("IDPEntries")]
        public TElSAMLIDPEntryElement this[int Index]
        {
            get
            {
                TElSAMLIDPListElement self;
                self = this;
                return self.GetIDPEntry(Index);
            }

        }

        public int IDPEntryCount
        {
            get
            {
                TElSAMLIDPListElement self;
                self = this;
                return self.GetIDPEntryCount();
            }

        }
    }

}
