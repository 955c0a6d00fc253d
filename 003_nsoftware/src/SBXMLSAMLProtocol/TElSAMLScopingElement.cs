/*
 * Represents the SAML 2.0 protocol Scoping element: an optional ProxyCount, an optional nested
 * IDPList and a list of RequesterID strings. LoadFromXML clears the object and validates
 * ProxyCount through SetProxyCount. It then loads an IDPList child if one is found and collects
 * the text of each samlp:RequesterID child. SaveToXML writes them back in the order attribute,
 * IDPList, RequesterIDs. FProxyCount uses -1 for absent, a value SetProxyCount itself never
 * accepts. Cleanup frees the IDPList object, so whatever the IDPList property holds is released by
 * Clear, LoadFromXML and Destroy.
 */
using System;
using SBUtils;
using SBXMLUtils;
using SBXMLCore;
using SBStringList;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
    public class TElSAMLScopingElement : SBXMLSAMLCore.TElSAMLElement
    {
        /// <summary>
        /// -1 means no ProxyCount attribute; only the constructor and Cleanup set it, since
        /// SetProxyCount rejects negatives.
        /// </summary>
        protected internal int FProxyCount;

        /// <summary>
        /// No list is created in the constructor; one is created only when LoadFromXML finds an
        /// IDPList child or a caller assigns it.
        /// </summary>
        protected internal TElSAMLIDPListElement FIDPList;

        /// <summary>
        /// RequesterID text values; Cleanup only empties the list, and the list object lives until
        /// Destroy.
        /// </summary>
        protected internal SBStringList.TElStringList FRequesterIDs;

        /// <summary>
        /// Performs class level cleanup.
        /// </summary>
        internal void Cleanup()
        {
            object tmpObj;
            tmpObj = FIDPList;
            // Freeing the nested IDPList here means Clear, LoadFromXML and Destroy all release a
            // list assigned through the IDPList property.
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FIDPList = (TElSAMLIDPListElement)tmpObj;
            FRequesterIDs.Clear();
            FProxyCount = -1;
        }


        /// <summary>
        /// Sets the ProxyCount attribute value.
        /// </summary>
        /// <param name="Value">Attribute value.</param>
        protected internal void SetProxyCount(int Value)
        {
            // Negative values are rejected: 0 is allowed and later written as ProxyCount="0",
            // while -1 throws.
            if (Value < 0)
                throw new EElSAMLError(@"Invalid attribute value");

            FProxyCount = Value;
        }

        public TElSAMLScopingElement() : base()
        {
            FRequesterIDs = new SBStringList.TElStringList();

            FProxyCount = -1;
        }

        public override void Destroy()
        {
            object tmpObj;
            TElSAMLScopingElement self;
            self = this;
            // Cleanup frees FIDPList and empties FRequesterIDs; the string list object itself is
            // freed only after that.
            self.Cleanup();
            tmpObj = FRequesterIDs;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FRequesterIDs = (SBStringList.TElStringList)tmpObj;

            base.Destroy();
        }

        public override void Clear()
        {
            TElSAMLScopingElement self;
            self = this;
            self.Cleanup();
            base.Clear();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode node = default(SBXMLCore.TElXMLDOMNode);
            TElXMLDOMElement sourceElement = default(TElXMLDOMElement);
            TElSAMLScopingElement owner = default(TElSAMLScopingElement);
            TElXMLNodeSet nodes = default(TElXMLNodeSet);
            TElXMLNamespaceMap nsMap = default(TElXMLNamespaceMap);

            TElSAMLScopingElement self = this;
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLScopingElement", "LoadFromXML", (("Element: " + ((TElXMLDOMElement)Element).InnerXML)));
            }

            if (Element == null)
                throw new SBXMLSAMLCore.EElSAMLError(725003, @"No XML element available.");

            if ((Element.LocalName != "Scoping"))
                throw new SBXMLSAMLCore.EElSAMLError(725009, @"Invalid XML element.: the element name is " + Element.LocalName + @", expected: Scoping");

            Clear();
            FXMLElement = Element;


            node = ((TElXMLDOMElement)Element).Attributes.GetNamedItem("ProxyCount");
            // The parsed value goes through SetProxyCount, so a negative ProxyCount in the XML
            // throws EElSAMLError.
            if ((node != null))
                self.SetProxyCount(SBStrUtils.__Global.StrToInt((((TElXMLDOMAttr)node)).Value));


            // A new IDPList object is created only when the child exists; otherwise FIDPList stays
            // as Cleanup left it.
            node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "IDPList", "urn:oasis:names:tc:SAML:2.0:protocol");

            if ((node != null))
            {
                FIDPList = new TElSAMLIDPListElement();
                FIDPList.LoadFromXML(((TElXMLDOMElement)node));
            }

            owner = this;

            nsMap = new TElXMLNamespaceMap();
            try
            {
                nsMap.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");

                sourceElement = (Element);
                // Selects RequesterID children in the SAML 2.0 protocol namespace through the
                // samlp prefix bound above.
                nodes = sourceElement.SelectNodes("samlp:RequesterID", nsMap);

                if ((nodes != null))
                {
                    int idx = 0;
                    var stopIndex = nodes.Count - 1;
                    if (idx <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            // Only each element's text content is kept, in selection order.
                            owner.FRequesterIDs.Add(((nodes.get_NodeDefault(idx)) as TElXMLDOMElement).TextContent);
                            idx++;
                        }
                        while (idx != stopIndex);
                    }
                }

            }
            finally
            {
                // The node set and namespace map are released even when a step above throws.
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
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLScopingElement", "SaveToXML", (("Document: " + ((TElXMLDOMDocument)Document).InnerXML)));
            }

            TElXMLDOMElement child = default(TElXMLDOMElement);

            int i = 0;
            TElXMLDOMElement element = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "Scoping", FCustomPrefix);
            // -1 is the only value skipped, so a ProxyCount of 0 is still written.
            if (FProxyCount != -1)
            {
                element.SetAttribute("ProxyCount", SBStrUtils.__Global.IntToStr(FProxyCount));
            }

            // The nested IDPList, when present, is serialized and appended before any RequesterID.
            if ((FIDPList != null))
            {
                child = FIDPList.SaveToXML(Document, Formatter);
                element.AppendChild(child);
            }

            var stopIndex = FRequesterIDs.Count - 1;
            if (i <= stopIndex)
            {
                stopIndex++;
                do
                {
                    // Each string gets its own RequesterID element with this element's prefix; IDs
                    // "a" and "b" end the output with two RequesterID children in that order.
                    child = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "RequesterID", FCustomPrefix);
                    child.TextContent = FRequesterIDs[i];
                    element.AppendChild(child);
                    i++;
                }
                while (i != stopIndex);
            }

            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLScopingElement", "SaveToXML", (("Result: " + ((TElXMLDOMElement)element).InnerXML)));
            }

            return element;
        }

        public int ProxyCount
        {
            get
            {
                return FProxyCount;
            }
            // Goes through SetProxyCount, so negative values throw; -1 cannot be restored through
            // this setter, only by Clear.
            set
            {
                TElSAMLScopingElement self;
                self = this;
                self.SetProxyCount(value);
            }
        }

        public TElSAMLIDPListElement IDPList
        {
            get
            {
                return FIDPList;
            }
            // Stores the reference without freeing the previous list; the new one is freed later
            // by Cleanup.
            set
            {
                FIDPList = value;
            }
        }

        /// <summary>
        /// Returns the live list, so callers add or remove IDs on it directly; Clear empties it.
        /// </summary>
        public SBStringList.TElStringList RequesterIDs
        {
            get
            {
                return FRequesterIDs;
            }
        }
    }

}
