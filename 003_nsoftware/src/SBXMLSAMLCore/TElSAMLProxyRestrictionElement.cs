/*
 * Models a SAML 2.0 ProxyRestriction condition: an optional non-negative Count and a list of
 * Audience child elements. LoadFromXML clears the object, validates and stores Count, then builds
 * one TElSAMLAudienceElement per Audience child in document order. SaveToXML writes the audiences
 * back in the same order under this element's prefix. FCount uses -1 for an absent attribute; the
 * constructor and Cleanup both set it, and SaveToXML emits Count only for values of 0 or more.
 * Audience objects in FAudienceList are freed by Cleanup, which Clear and Destroy both call.
 */
using System;
using SBUtils;
using SBXMLUtils;
using SBXMLCore;

namespace SBXMLSAMLCore
{
    public class TElSAMLProxyRestrictionElement : TElSAMLConditionAbstractType
    {
        /// <summary>
        /// -1 means no Count attribute; 0 is a real value and is written out.
        /// </summary>
        protected internal int FCount;

        /// <summary>
        /// Audience objects in load or add order; Cleanup frees them.
        /// </summary>
        protected internal SBLists.ArrayList FAudienceList;

        /// <summary>
        /// Performs class level cleanup.
        /// </summary>
        internal void Cleanup()
        {
            TElSAMLAudienceElement audElem;
            object tmpObj;
            int i = 0;
            // Count-1 is raised to Count, giving indices 0..Count-1; an empty list skips the loop.
            var stopIndex = FAudienceList.Count - 1;
            if (i <= stopIndex)
            {
                stopIndex++;
                do
                {
                    audElem = FAudienceList[i] as TElSAMLAudienceElement;
                    tmpObj = audElem;
                    SBUtils.__Global.FreeAndNil(ref tmpObj);
                    audElem = (TElSAMLAudienceElement)tmpObj;
                    i++;
                }
                while (i != stopIndex);
            }
            FAudienceList.Clear();
            // Resetting to -1 makes a cleared element save without a Count attribute.
            FCount = -1;
        }

        /// <summary>
        /// Gets the specific audience element.
        /// </summary>
        /// <param name="Index">Audience index.</param>
        /// <returns>
        /// Returns the audience element by its index.
        /// </returns>
        protected internal TElSAMLAudienceElement GetAudience(int Index)
        {
            TElSAMLAudienceElement __result;
            // Indices outside 0..Count-1 return null rather than throwing.
            if (Index >= 0 && Index < FAudienceList.Count)
                __result = FAudienceList[Index] as TElSAMLAudienceElement;
            else
                __result = null;
            return __result;
        }

        /// <summary>
        /// Gets the audience elements count.
        /// </summary>
        /// <returns>
        /// Returns the count of the audience elements.
        /// </returns>
        protected internal int GetAudienceCount()
        {
            int __result = FAudienceList.Count;
            return __result;
        }

        /// <summary>
        /// Starts empty with no Count, the same state Cleanup leaves.
        /// </summary>
        public TElSAMLProxyRestrictionElement() : base()
        {
            FAudienceList = new SBLists.ArrayList();

            FCount = -1;

        }

        /// <summary>
        /// Cleanup reads FAudienceList, so it must run before the list itself is freed;
        /// base.Destroy comes last.
        /// </summary>
        public override void Destroy()
        {
            object tmpObj;
            TElSAMLProxyRestrictionElement self;
            self = this;
            self.Cleanup();
            tmpObj = FAudienceList;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FAudienceList = (SBLists.ArrayList)tmpObj;

            base.Destroy();
        }

        public override void Clear()
        {
            TElSAMLProxyRestrictionElement self;
            self = this;
            self.Cleanup();
            base.Clear();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode node = default(SBXMLCore.TElXMLDOMNode);
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLProxyRestrictionElement", "LoadFromXML", (("Element: " + ((TElXMLDOMElement)Element).InnerXML)));
            }

            if (Element == null)
                throw new EElSAMLError(725003, @"No XML element available.");

            // Only the local name is tested here; the Audience children below must also carry the
            // SAML 2.0 assertion namespace.
            if ((Element.LocalName != "ProxyRestriction"))
                throw new EElSAMLError(725009, @"Invalid XML element.");

            Clear();
            FXMLElement = Element;


            // A Count that parses to a negative number is rejected with error 725009: "0" is kept
            // as 0, while "-1" throws.
            node = Element.Attributes.GetNamedItem("Count");
            if ((node != null))
            {
                FCount = SBStrUtils.__Global.StrToInt((((TElXMLDOMAttr)node)).Value);
                if (FCount < 0)
                    throw new EElSAMLError(725009, @"Invalid XML element.");
            }

            node = Element.FirstChild;
            // Only element children are inspected; anything other than a SAML 2.0 Audience aborts
            // the load, and audiences parsed before it stay in the list.
            while ((node != null))
            {
                if ((node is TElXMLDOMElement))
                {
                
                    TElSAMLAudienceElement element;
                    if ((((node.LocalName == "Audience") && node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")))
                    {
                        element = new TElSAMLAudienceElement();
                    }
                    else
                    {
                        throw new EElSAMLError(725009, @"Invalid XML element.");
                    }

                    // Each audience parses its own subtree before it is appended.
                    element.LoadFromXML(((TElXMLDOMElement)node));
                    FAudienceList.Add(element);
                }

                node = node.NextSibling;
            }

        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Document != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLProxyRestrictionElement", "SaveToXML", (("Document: " + ((TElXMLDOMDocument)Document).InnerXML)));
            }

            TElXMLDOMElement nodeAudres;

            int i = 0;

            // Count is written in decimal only when it is 0 or more, so -1 round-trips as an
            // absent attribute.
            TElXMLDOMElement element = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "ProxyRestriction", FCustomPrefix);
            if (FCount >= 0)
            {
                ((TElXMLDOMElement)element).SetAttribute("Count", SBStrUtils.__Global.IntToStr(FCount));
            }

            // Each audience gets this element's prefix before it serializes, so the output subtree
            // shares one prefix.
            var stopIndex = FAudienceList.Count - 1;
            if (i <= stopIndex)
            {
                stopIndex++;
                do
                {
                    (FAudienceList[i] as TElSAMLAudienceElement).CustomPrefix = FCustomPrefix;

                    nodeAudres = (FAudienceList[i] as TElSAMLAudienceElement).SaveToXML(Document, Formatter);
                    element.AppendChild(nodeAudres);
                    i++;
                }
                while (i != stopIndex);
            }

            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLProxyRestrictionElement", "SaveToXML", (("Result: " + ((TElXMLDOMElement)element).InnerXML)));
            }

            return element;
        }

        /// <summary>
        /// Appends a new, empty audience and returns its index; callers fill it in through the
        /// indexer.
        /// </summary>
        public int AddAudience()
        {
            int __result = FAudienceList.Add(new TElSAMLAudienceElement());
            return __result;
        }

        /// <summary>
        /// Removes only the list slot; the audience object is not freed here, and out-of-range
        /// indices are ignored.
        /// </summary>
        public void RemoveAudience(int Index)
        {
            if ((Index >= 0 && Index < FAudienceList.Count))
                FAudienceList.RemoveAt(Index);
        }

        /// <summary>
        /// The setter stores any int without the check LoadFromXML applies; for a negative value,
        /// SaveToXML simply omits Count.
        /// </summary>
        public int Count
        {
            get
            {
                return FCount;
            }
            set
            {
                FCount = value;
            }
        }

        /// <summary>
        /// Exposed to other .NET languages as AudienceList; returns null for an out-of-range index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AudienceList")]
        public TElSAMLAudienceElement this[int Index]
        {
            get
            {
                TElSAMLProxyRestrictionElement self;
                self = this;
                return self.GetAudience(Index);
            }

        }

        public int AudienceCount
        {
            get
            {
                TElSAMLProxyRestrictionElement self;
                self = this;
                return self.GetAudienceCount();
            }

        }
    }

}
