/*
 * Represents a FixedDocument XML element as an owned list of TElOfficeXMLPageContent objects.
 * LoadFromXML clears the list and checks the element's name and namespace. It then creates and
 * loads one page object per matching child; Add lets callers append pages themselves. The list
 * owns its pages: Delete, Clear and Destroy free every page they remove, so a page handed to this
 * object must not be freed elsewhere. Count and the PageContents indexer read the list, and
 * out-of-range positions throw EElOfficeXMLError.
 */
using System;
using System.Runtime.CompilerServices;
using SBLists;
using SBOfficeCommon;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;

namespace SBOfficeXMLCore
{
    
    public class TElOfficeXMLFixedDocument : TElXMLCustomElement
    {

        /// <summary>
        /// This is an untyped list; Add and LoadFromXML only ever insert page objects, which is why
        /// readers cast each entry back with as.
        /// </summary>
        internal ArrayList FPageContents;

        internal TElOfficeXMLPageContent GetPageContent(int Index)
        {
            TElOfficeXMLFixedDocument self = this;
            TElOfficeXMLPageContent result;
            // The valid range is 0 to Count - 1; with three pages, Index 3 or -1 throws here
            // instead of reaching the ArrayList.
            if (Index >= 0 && Index < self.Count)
            {
                result = FPageContents[Index] as TElOfficeXMLPageContent;
            }
            else
            {
                throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
            }
            return result;
        }

        internal int GetPageContentCount()
        {
            int result = FPageContents.Count;
            return result;
        }

        public TElOfficeXMLFixedDocument()
        {
            FPageContents = new ArrayList();
        }

        public override void Destroy()
        {
            // Clear runs first because it frees the pages through FPageContents, which is released
            // right after.
            Clear();
            object TempObj = FPageContents;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FPageContents = (ArrayList)TempObj;
            base.Destroy();
        }

        public int Add(TElOfficeXMLPageContent PageContent)
        {
            int result;
            // A null page is refused with -1 and not stored; otherwise the result is the position
            // ArrayList.Add reports for the new entry.
            if (PageContent != null)
                result = FPageContents.Add(PageContent);
            else
                result = -1;
            return result;
        }

        public void Delete(int Index)
        {
            TElOfficeXMLFixedDocument self = this;
            if (Index >= 0 && Index < self.Count)
            {
                (FPageContents[Index] as TElOfficeXMLPageContent).Free();
                FPageContents.RemoveAt(Index);
            }
            else
            {
                throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Base state is reset first; then each page is freed and its slot nulled before the
            // list itself is emptied.
            for (int i = 0, loopTo = FPageContents.Count - 1; i <= loopTo; i++)
            {
                (FPageContents[i] as TElOfficeXMLPageContent).Free();
                FPageContents[i] = null;
            }

            FPageContents.Clear();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            // Clearing happens before validation, so a rejected element still leaves the document
            // with no pages.
            Clear();
            if (Element == null)
            {
                throw new EElOfficeXMLParseError(734211, "No XML element available");
            }

            if (!(Element is TElXMLDOMElement) || Element.LocalName != "FixedDocument" || !__Global.oxpsNamespace.IsEqual(Element.NamespaceURI))
            {
                throw new EElOfficeXMLParseError(734210, "Invalid XML element");
            }

            FXMLElement = Element;
            for (var currentElement = Element.FirstChild; currentElement != null; currentElement = currentElement.NextSibling)
            {
                // NodeType 1 is an element node; text, comments and elements with other names or
                // namespaces are skipped.
                if (currentElement.NodeType == 1 && currentElement.LocalName == "PageContent" && __Global.oxpsNamespace.IsEqual(currentElement.NamespaceURI))
                {
                    var newPage = new TElOfficeXMLPageContent();
                    // Pages loaded before a failing child stay in the list; only the page being
                    // parsed is freed before the exception reaches the caller.
                    try
                    {
                        newPage.LoadFromXML(currentElement as TElXMLDOMElement);
                        FPageContents.Add(newPage);
                    }
                    catch (Exception)
                    {
                        object TempObj = newPage;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        newPage = (TElOfficeXMLPageContent)TempObj;
                        throw;
                    }
                }
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            throw new EElOfficeXMLError(733186, "Not implemented");
        }

        public int Count
        {
            get
            {
                TElOfficeXMLFixedDocument self = this;
                return self.GetPageContentCount();
            }
        }

        /// <summary>
        /// IndexerName sets the name under which the indexer is exposed to other .NET languages.
        /// </summary>
        [IndexerName("PageContents")]
        public TElOfficeXMLPageContent this[int Index]
        {
            get
            {
                TElOfficeXMLFixedDocument self = this;
                return self.GetPageContent(Index);
            }
        }
    }
}
