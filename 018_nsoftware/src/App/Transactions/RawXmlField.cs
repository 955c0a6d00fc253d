/*
 * Emits its text verbatim, with no enclosing tag and no escaping, so the text must already be
 * complete element markup.
 */
using System;

namespace App.Transactions {
    internal sealed class RawXmlField : TextField {
		internal RawXmlField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, initial, name, tagName, requirement, returnMode, includeMode) {
		}

		internal override String BuildXml() {
            if(!GetEmitEmpty() && this.text.Length == 0) {
            	return "";
            } else {
                return this.text;
            }
        }
    }
}
