/*
 * Implements a DOM text node whose value may be delay-loaded. Cloning loads the value only long
 * enough to copy it, and splitting moves the tail of the value into a new node placed right after
 * this one.
 */
namespace SBXMLCore
{
    public class TElXMLDOMText : TElXMLDOMCharacterData
    {
        protected internal override int GetNodeType() { int result = 3; return result; }
        protected internal override string GetLocalName() { string result = "#text"; return result; }
        protected internal override short GetDelayLoadModeType() { short result = 4; return result; }

        protected internal TElXMLDOMText(TElXMLDOMDocument aOwner) : base(aOwner) { }

        public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
        {
            var __self = this;
            bool Loaded = false;

            // An unloaded value is fetched first so the clone gets the real text. Afterwards it is
            // cleared and marked unloaded again, so this node keeps its delayed state.
            if (!fLoaded)
            {
                __self.ReloadData(7);
                Loaded = true;
            }

            TElXMLDOMNode result = new TElXMLDOMText(aCloneOwner);
            (result as TElXMLDOMText).fNodeValue = fNodeValue;

            if (Loaded)
            {
                fNodeValue = "";
                fLoaded = false;
            }

            return result;
        }

        public TElXMLDOMText SplitText(int ofs)
        {
            var __self = this;

            // An ofs equal to Length is allowed and yields an empty new node.
            if (ofs > __self.Length)
                throw new EXMLDOMIndexSize(725054, "Text.SplitText");

            TElXMLDOMText NewText = new TElXMLDOMText(fOwnerDocument);
            NewText.fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, ofs, __self.Length);
            // With ofs 2 on "hello", this node keeps "he".
            fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs);

            // A detached node leaves the new text unattached.
            if (fParentNode != null)
                fParentNode.InsertBefore(NewText, fNextSibling);

            TElXMLDOMText result = NewText;
            return result;
        }
    }
}
