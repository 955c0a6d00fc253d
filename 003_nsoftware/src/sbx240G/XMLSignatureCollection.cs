/*
 * Defines two plain field holders and XMLSignatureList, whose factory overrides produce hro and
 * XAdESSignature objects, while both the list and XAdESSignature check the source's type before
 * passing it to their base override.
 */
using System;

namespace sbx240G {
	internal sealed class NamedEntry {
		public string Id;
		public string Type;
		
		public string Group;
    	public string Element;
	}
	internal sealed class TextCursor {
		public int Position = 0;
		public int Count;

		public string ChildId;
    	public string ParentId;
	}
	#region Collections
[YG("XMLSignatureList", "XMLSignature")]
	public class XMLSignatureList : hhc, System.Collections.IList {
		public override YE Fx() { return new hro(); }
		public override Yb Fs() { return new XAdESSignature(); }
		#region HelperFunction
		public hrw GetItem(int index) { 
			XMLSignatureList list = this;
			// The explicit cast throws InvalidCastException when the stored item is not an hrw.
			return (hrw)list.Q(index);
		}
		#endregion

		public override void Rx(YE source) { if (!(source is XMLSignatureList)) YF.i(); base.Rx(source); }
	}
	#endregion
	#region Types
[Yq("XAdESSignature", 1804, "")]
	public class XAdESSignature : hrw {
    	public override Yb Fa() { return new XAdESSignature(); }
		public override void Rt(Yb source) { if (!(source is XAdESSignature)) YF.i(); base.Rt(source); }
	}
	#endregion
}
