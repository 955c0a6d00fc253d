/*
 * Represents a FixedDocumentSequence XML element as a list of document reference strings taken
 * from the Source attributes of its DocumentReference children. LoadFromXML clears the list and
 * validates the element's name and namespace. It then sends each reference through Add, which
 * drops empty values and keeps each distinct string once. Count and the DocumentReferences indexer
 * read the list, and Delete removes an entry by position.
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

    public class TElOfficeXMLFixedDocumentSequence : TElXMLCustomElement
    {

        /// <summary>
        /// Holds references in the order they were first added; when filled through Add it never
        /// has empty entries or repeats.
        /// </summary>
        internal TElStringList FDocumentReferences;

        internal int GetDocumentReferenceCount()
        {
            int result = FDocumentReferences.Count;
            return result;
        }

        internal string GetDocumentReference(int Index)
        {
            // There is no range check here, unlike the page list in TElOfficeXMLFixedDocument; an
            // out-of-range Index is left to TElStringList.
            string result = FDocumentReferences[Index];
            return result;
        }
        public TElOfficeXMLFixedDocumentSequence()
        {
            FDocumentReferences = new TElStringList();
        }

        public override void Destroy()
        {
            object TempObj = FDocumentReferences;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FDocumentReferences = (TElStringList)TempObj;
            base.Destroy();
        }

        public int Add(string DocRef)
        {
            string DocumentReference = DocRef;
            int result;
            // Null and empty references return -1 and are not stored.
            if (DocumentReference != null && DocumentReference.Length > 0)
            {
                // A reference already present returns its existing position instead of a second
                // entry. Adding "a", "b", "a" leaves two entries, and the third call returns the
                // position of "a".
                result = FDocumentReferences.IndexOf(DocumentReference);
                if (result < 0)
                    result = FDocumentReferences.Add(DocumentReference);
            }
            else
            {
                result = -1;
                return result;
            }

            SBUtils.__Global.ReleaseString(ref DocumentReference);
            return result;
        }

        public void Delete(int Index)
        {
            FDocumentReferences.RemoveAt(Index);
        }

        public override void Clear()
        {
            base.Clear();
            FDocumentReferences.Clear();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElOfficeXMLFixedDocumentSequence self = this;
            // Clear runs before the checks, so the old references are gone even when the element
            // is rejected.
            Clear();
            if (Element == null)
            {
                throw new EElOfficeXMLParseError(734211, "No XML element available");
            }

            if (!(Element is TElXMLDOMElement) || Element.LocalName != "FixedDocumentSequence" || !__Global.oxpsNamespace.IsEqual(Element.NamespaceURI))
            {
                throw new EElOfficeXMLParseError(734210, "Invalid XML element");
            }

            FXMLElement = Element;
            for (var currentElement = Element.FirstChild; currentElement != null; currentElement = currentElement.NextSibling)
            {
                // Only direct element children (NodeType 1) named DocumentReference in the same
                // namespace count. An empty Source is dropped through Add's -1 path, and a
                // repeated source is kept once.
                if (currentElement.NodeType == 1 && currentElement.LocalName == "DocumentReference" && __Global.oxpsNamespace.IsEqual(currentElement.NamespaceURI))
                {
                    self.Add((currentElement as TElXMLDOMElement)["Source"]);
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
                TElOfficeXMLFixedDocumentSequence self = this;
                return self.GetDocumentReferenceCount();
            }
        }

        [IndexerName("DocumentReferences")]
        public string this[int Index]
        {
            get
            {
                TElOfficeXMLFixedDocumentSequence self = this;
                return self.GetDocumentReference(Index);
            }
        }
    }
}
