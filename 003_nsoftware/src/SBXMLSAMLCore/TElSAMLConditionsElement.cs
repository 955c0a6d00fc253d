/*
 * Holds the condition list and validity dates of a SAML assertion's Conditions element, and
 * converts it to and from an XML DOM element. LoadFromXML first resets the object through Clear.
 * It then reads the optional NotBefore and NotOnOrAfter attributes. Each child element becomes an
 * audience-restriction, one-time-use or proxy-restriction object, appended to FConditions in
 * document order. SaveToXML walks the same list, pushes this element's custom prefix onto each
 * condition and appends the XML each one returns. The condition objects in the list belong to this
 * element: Cleanup frees them, and Clear, ClearConditions and Destroy all go through Cleanup.
 */
using System;
using SBUtils;
using SBXMLUtils;
using SBXMLCore;

namespace SBXMLSAMLCore
{
    public class TElSAMLConditionsElement : TElSAMLElement
    {
        /// <summary>
        /// Condition objects in the order they were loaded or added; entries are read back with an
        /// as-cast to TElSAMLConditionAbstractType.
        /// </summary>
        protected internal SBLists.ArrayList FConditions;

        /// <summary>
        /// Start of the validity window; the constructor and Clear leave it at default(DateTime),
        /// and LoadFromXML fills it only from a NotBefore attribute.
        /// </summary>
        protected internal System.DateTime FNotBefore;

        /// <summary>
        /// End of the validity window, kept under the same rule as FNotBefore: reset by Clear and
        /// filled only when the attribute is present.
        /// </summary>
        protected internal System.DateTime FNotOnOrAfter;

        /// <summary>
        /// Performs class level cleanup.
        /// </summary>
        internal void Cleanup()
        {
            TElSAMLConditionAbstractType elem;
            object tmpObj;
            int i = 0;
            // stopIndex starts at Count-1 and is raised to Count, so the do-while visits indices
            // 0..Count-1; with 3 conditions it frees 0, 1 and 2, and with none the guard skips the
            // loop.
            var stopIndex = FConditions.Count - 1;
            if (i <= stopIndex)
            {
                stopIndex++;
                do
                {
                    elem = FConditions[i] as TElSAMLConditionAbstractType;
                    tmpObj = elem;
                    // The condition objects are freed one by one, and the list slots are then
                    // emptied by the Clear call that follows.
                    SBUtils.__Global.FreeAndNil(ref tmpObj);
                    elem = (TElSAMLConditionAbstractType)tmpObj;
                    i++;
                }
                while (i != stopIndex);
            }

            FConditions.Clear();
        }

        protected internal TElSAMLOneTimeUseElement GetOneTimeUse()
        {
            TElSAMLOneTimeUseElement __result;
            // Returns the first OneTimeUse element among the conditions, or null if there is none.
            __result = null;
            // Scans from index 0 and stops at the first match, so if two OneTimeUse entries exist
            // the later one is never returned.
            for (int i = 0; i < FConditions.Count; i++)
                if (FConditions[i] is TElSAMLOneTimeUseElement)
                {
                    __result = FConditions[i] as TElSAMLOneTimeUseElement;
                    break;
                }
            return __result;
        }

        protected internal TElSAMLProxyRestrictionElement GetProxyRestriction()
        {
            TElSAMLProxyRestrictionElement __result;
            // Returns the first ProxyRestriction element among the conditions, or null if there is none.
            __result = null;
            for (int i = 0; i < FConditions.Count; i++)
                if (FConditions[i] is TElSAMLProxyRestrictionElement)
                {
                    __result = FConditions[i] as TElSAMLProxyRestrictionElement;
                    break;
                }
            return __result;
        }

        /// <summary>
        /// Gets the specific condition statement.
        /// </summary>
        /// <param name="Index">Condition statement index.</param>
        /// <returns>
        /// Returns the statement by its index.
        /// </returns>
        protected internal TElSAMLConditionAbstractType GetCondition(int Index)
        {
            TElSAMLConditionAbstractType __result;
            // Indices outside 0..Count-1 yield null instead of an exception; with 2 conditions,
            // index 2 returns null.
            if (Index >= 0 && Index < FConditions.Count)
                __result = FConditions[Index] as TElSAMLConditionAbstractType;
            else
                __result = null;
            return __result;
        }

        /// <summary>
        /// Gets the condition statements count.
        /// </summary>
        /// <returns>
        /// Returns the count of the condition statements.
        /// </returns>
        protected internal int GetConditionCount()
        {
            int __result = FConditions.Count;
            return __result;
        }

        /// <summary>
        /// Starts with an empty condition list and both dates at default(DateTime), the same values
        /// Clear restores.
        /// </summary>
        public TElSAMLConditionsElement() : base()
        {
            FConditions = new SBLists.ArrayList();
        }

        /// <summary>
        /// Cleanup must run first because it reads FConditions, which is freed immediately after.
        /// </summary>
        public override void Destroy()
        {
            object tmpObj;
            TElSAMLConditionsElement self;
            self = this;
            self.Cleanup();
            tmpObj = FConditions;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FConditions = (SBLists.ArrayList)tmpObj;
        }

        public override void Clear()
        {
            TElSAMLConditionsElement self;
            self = this;
            self.Cleanup();
            // Cleanup keeps the dates for ClearConditions; a full Clear resets them too.
            FNotBefore = default(System.DateTime);
            FNotOnOrAfter = default(System.DateTime);
            base.Clear();
        }

        /// <summary>
        /// Replaces the current content with the given Conditions element; because Clear runs
        /// before the children are parsed, an exception leaves the object cleared or only partly
        /// filled.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode node = default(SBXMLCore.TElXMLDOMNode);
            // Traces the input XML only when a dumper is installed with a level other than
            // ddlNone.
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLConditionsElement", "LoadFromXML", (("Element: " + ((TElXMLDOMElement)Element).InnerXML)));
            }

            if (Element == null)
                throw new EElSAMLError(725003, @"No XML element available.");

            // Only the local name is checked here, so a Conditions element in any namespace passes
            // this test.
            if ((Element.LocalName != "Conditions"))
                throw new EElSAMLError(725009, @"Invalid XML element.");

            // Clear drops earlier conditions and dates.
            Clear();
            FXMLElement = Element;


            node = Element.Attributes.GetNamedItem("NotBefore");
            // Each date is set only when its attribute is present; a missing one stays empty.
            if ((node != null))
                FNotBefore = SBXMLUtils.__Global.XMLStringToDateTime((((TElXMLDOMAttr)node)).Value);


            node = Element.Attributes.GetNamedItem("NotOnOrAfter");
            if ((node != null))
                FNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime((((TElXMLDOMAttr)node)).Value);

            node = Element.FirstChild;


            // Walks direct children only; text, comments and other non-element nodes are skipped
            // by the type test below.
            while ((node != null))
            {
                if ((node is TElXMLDOMElement))
                {
                    TElSAMLConditionAbstractType elem;
                    // Audience restriction is recognised in two forms: the SAML 2.0
                    // AudienceRestriction name and the SAML 1.0 AudienceRestrictionCondition name,
                    // each tied to its own namespace URI.
                    if ((((node.LocalName == "AudienceRestriction") && node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion") || ((node.LocalName == "AudienceRestrictionCondition") && node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")))
                    {
                        elem = new TElSAMLAudienceRestrictionElement();
                    }
                    else
                    {
                        if ((((node.LocalName == "OneTimeUse") && node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")))
                        {
                            elem = new TElSAMLOneTimeUseElement();
                        }
                        else
                        {
                            if ((((node.LocalName == "ProxyRestriction") && node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")))
                            {
                                elem = new TElSAMLProxyRestrictionElement();
                            }
                            else
                            {
                                // Any other child element, including a known name in the wrong
                                // namespace, stops the load with error 725009; conditions parsed
                                // before it stay in the list.
                                throw new EElSAMLError(725009, @"Invalid XML element.");
                            }

                        }

                    }

                    // The child parses its own subtree and is appended only after its LoadFromXML
                    // returns.
                    elem.LoadFromXML(((TElXMLDOMElement)node));
                    FConditions.Add(elem);
                }

                node = node.NextSibling;
            }

        }

        /// <summary>
        /// Builds a new element in Document and returns it without attaching it to a parent; the
        /// caller places it.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Document != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLConditionsElement", "SaveToXML", (("Document: " + ((TElXMLDOMDocument)Document).InnerXML)));
            }

            TElXMLDOMElement child = default(TElXMLDOMElement);

            int i = 0;
            // The output always uses the SAML 2.0 assertion namespace, even for content loaded
            // from SAML 1.0 markup.
            TElXMLDOMElement element = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Conditions", FCustomPrefix);
            // Each date attribute is written only when IsEmptyDateTime reports that date as set.
            if ((!SBDateUtils.__Global.IsEmptyDateTime(FNotBefore)))
            {
                element.SetAttribute("NotBefore", __Global.DateTimeToString(FNotBefore));
            }

            if ((!SBDateUtils.__Global.IsEmptyDateTime(FNotOnOrAfter)))
            {
                element.SetAttribute("NotOnOrAfter", __Global.DateTimeToString(FNotOnOrAfter));
            }

            // The prefix is copied onto each condition before it serializes, so the whole subtree
            // shares this element's prefix; children are appended in list order.
            var stopIndex = FConditions.Count - 1;
            if (i <= stopIndex)
            {
                stopIndex++;
                do
                {
                    (FConditions[i] as TElSAMLConditionAbstractType).CustomPrefix = FCustomPrefix;

                    child = (FConditions[i] as TElSAMLConditionAbstractType).SaveToXML(Document, Formatter);
                    element.AppendChild(child);


                    i++;
                }
                while (i != stopIndex);
            }

            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && element != null)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLConditionsElement", "SaveToXML", (("Result: " + ((TElXMLDOMElement)element).InnerXML)));
            }

            return element;
        }

        /// <summary>
        /// Appends the condition and returns the index the list's Add reports; from then on Cleanup
        /// frees it on Clear, ClearConditions or Destroy.
        /// </summary>
        public int AddCondition(TElSAMLConditionAbstractType Cond)
        {
            int __result = FConditions.Add(Cond);
            return __result;
        }

        /// <summary>
        /// Removes only the list slot; the condition object is not freed here. Out-of-range indices
        /// are ignored.
        /// </summary>
        public void RemoveCondition(int Index)
        {
            if ((Index >= 0 && Index < FConditions.Count))
                FConditions.RemoveAt(Index);
        }

        /// <summary>
        /// Only Cleanup runs, so base state stays as it was.
        /// </summary>
        public void ClearConditions()
        {
            TElSAMLConditionsElement self;
            self = this;
            self.Cleanup();
        }

        /// <summary>
        /// Null when no OneTimeUse condition is present.
        /// </summary>
        public TElSAMLOneTimeUseElement OneTimeUse
        {
            get
            {
                TElSAMLConditionsElement self;
                self = this;
                return self.GetOneTimeUse();
            }

        }

        /// <summary>
        /// Same lookup as OneTimeUse: the first ProxyRestriction in the list, or null.
        /// </summary>
        public TElSAMLProxyRestrictionElement ProxyRestriction
        {
            get
            {
                TElSAMLConditionsElement self;
                self = this;
                return self.GetProxyRestriction();
            }
        }


        /// <summary>
        /// Plain field access with no check against NotOnOrAfter.
        /// </summary>
        public System.DateTime NotBefore
        {
            get
            {
                return FNotBefore;
            }
            set
            {
                FNotBefore = value;
            }
        }

        public System.DateTime NotOnOrAfter
        {
            get
            {
                return FNotOnOrAfter;
            }
            set
            {
                FNotOnOrAfter = value;
            }
        }

        /// <summary>
        /// IndexerName exposes this indexer as Conditions to other .NET languages; reads go through
        /// GetCondition, so an out-of-range index gives null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Conditions")]
        public TElSAMLConditionAbstractType this[int Index]
        {
            get
            {
                TElSAMLConditionsElement self;
                self = this;
                return self.GetCondition(Index);
            }
        }

        public int ConditionCount
        {
            get
            {
                TElSAMLConditionsElement self;
                self = this;
                return self.GetConditionCount();
            }

        }
    }

}
