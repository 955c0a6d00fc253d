namespace SBXMLCore
{
	// Written from its caller (Core.AuthState's ToXml/LoadFromXml, absent everywhere): the document's content as XML,
	// the top-level nodes one after another; setting parses Value as the new content, through an element's InnerXML.
	public partial class TElXMLDOMDocument
	{
		public string InnerXML
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
					sb.Append(n.OuterXML);
				return sb.ToString();
			}
			set
			{
				while (HasChildNodes())
					RemoveChild(FirstChild);
				TElXMLDOMElement holder = CreateElement("content");
				holder.InnerXML = value;
				while (holder.HasChildNodes())
					AppendChild(holder.RemoveChild(holder.FirstChild));
			}
		}
	}
}
