/*
 * Represents one PageContent XML element: a Source string, integer Width and Height, and a list of
 * link target names. LoadFromXML resets everything with Clear, validates the element and reads the
 * three attributes. It then collects the Name attribute of each LinkTarget inside the
 * PageContent.LinkTargets child through AddLinkTarget. The constructor and Clear set the same
 * defaults, an empty XML string and zero sizes, so a new page and a cleared one look the same.
 * TElOfficeXMLFixedDocument creates, loads and frees these objects; the setters let callers change
 * the values afterward.
 */
using System;
using System.Runtime.CompilerServices;
using SBStringList;
using SBOfficeCommon;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;

namespace SBOfficeXMLCore
{
    public class TElOfficeXMLPageContent : TElXMLCustomElement
    {

        /// <summary>
        /// Link target names in the order first seen; AddLinkTarget keeps each non-empty name only
        /// once.
        /// </summary>
        internal TElStringList FLinkTargets;
        internal string FSource;
        internal int FWidth;
        internal int FHeight;

        internal string GetLinkTarget(int Index)
        {
            string result = FLinkTargets[Index];
            return result;
        }

        internal int GetLinkTargetCount()
        {
            int result = FLinkTargets.Count;
            return result;
        }

        public TElOfficeXMLPageContent()
        {
            FLinkTargets = new TElStringList();
            FSource = SBXMLDefs.__Global.EmptyXMLString;
            FHeight = 0;
            FWidth = 0;
        }

        public override void Destroy()
        {
            object TempObj = FLinkTargets;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FLinkTargets = (TElStringList)TempObj;
            // Besides freeing the list, Source is released before the base cleanup runs.
            SBUtils.__Global.ReleaseString(ref FSource);
            base.Destroy();
        }

        public int AddLinkTarget(string Name)
        {
            string LinkTarget = Name;
            int i;
            // An empty or null name returns -1; a name already present returns its existing
            // position instead of adding a second entry.
            if (LinkTarget != null && LinkTarget.Length > 0)
            {
                i = FLinkTargets.IndexOf(LinkTarget);
                if (i < 0)
                    i = FLinkTargets.Add(LinkTarget);
            }
            else
            {
                i = -1;
                return i;
            }

            SBUtils.__Global.ReleaseString(ref LinkTarget);
            return i;
        }

        public void DeleteLinkTarget(int Index)
        {
            FLinkTargets.RemoveAt(Index);
        }

        public override void Clear()
        {
            base.Clear();
            FLinkTargets.Clear();
            // These resets match the constructor's defaults, so a reload starts from the same
            // state as a new object.
            FSource = SBXMLDefs.__Global.EmptyXMLString;
            FHeight = 0;
            FWidth = 0;
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElOfficeXMLPageContent self = this;
            Clear();
            if (Element == null)
            {
                throw new EElOfficeXMLParseError(734211, "No XML element available");
            }

            if (!(Element is TElXMLDOMElement) || Element.LocalName != "PageContent" || !__Global.oxpsNamespace.IsEqual(Element.NamespaceURI))
            {
                throw new EElOfficeXMLParseError(734210, "Invalid XML element");
            }

            FXMLElement = Element;
            // Source is stored exactly as the attribute read returns it; nothing checks it for an
            // empty value.
            FSource = Element["Source"];
            // StrToIntDef is given 0 as its default value for both Width and Height.
            FWidth = SBStrUtils.__Global.StrToIntDef(Element["Width"], 0);
            FHeight = SBStrUtils.__Global.StrToIntDef(Element["Height"], 0);
            TElXMLDOMNode currentElement;
            // The container is looked up with the PageContent element's own namespace, which
            // validation has already matched to oxpsNamespace. If the container is absent, the
            // page simply ends up with no link targets.
            var linkTargets = SBXMLUtils.__Global.FindChildElement(Element, "PageContent.LinkTargets", Element.NamespaceURI, "");
            if (linkTargets != null)
            {
                for (currentElement = linkTargets.FirstChild; currentElement != null; currentElement = currentElement.NextSibling)
                {
                    // Only element nodes named LinkTarget in that namespace count; empty or
                    // repeated Name values are filtered out by AddLinkTarget.
                    if (currentElement.NodeType == 1 && currentElement.LocalName == "LinkTarget" && __Global.oxpsNamespace.IsEqual(currentElement.NamespaceURI))
                    {
                        self.AddLinkTarget((currentElement as TElXMLDOMElement)["Name"]);
                    }
                }
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            throw new EElOfficeXMLError(733186, "Not implemented");
        }

        public string Source
        {
            get
            {
                return FSource;
            }

            // Any value, including null, is stored as given; the setter does no validation.
            set
            {
                FSource = value;
            }
        }

        public int Width
        {
            get
            {
                return FWidth;
            }

            // Negative or zero values are accepted; nothing here checks the size.
            set
            {
                FWidth = value;
            }
        }

        public int Height
        {
            get
            {
                return FHeight;
            }

            set
            {
                FHeight = value;
            }
        }

        public int LinkTargetCount
        {
            get
            {
                TElOfficeXMLPageContent self = this;
                return self.GetLinkTargetCount();
            }
        }

        /// <summary>
        /// The LinkTargets indexer reads through GetLinkTarget, which has no range check of its
        /// own.
        /// </summary>
        [IndexerName("LinkTargets")]
        public string this[int Index]
        {
            get
            {
                TElOfficeXMLPageContent self = this;
                return self.GetLinkTarget(Index);
            }
        }
    }
}
