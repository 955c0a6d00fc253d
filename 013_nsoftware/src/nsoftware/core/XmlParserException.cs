/*
 * Maps an XML parser error code onto fixed message text, building it on the first cc() call and
 * returning the stored value afterwards.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	internal class XmlParserException : ips62ep
	{
		internal XmlParserException(int err): base(err, null) { }

		public override ips62t cc()
		{
			// Skipping the switch once ej is set makes later calls return the first result
			// unchanged.
			if (ej == null)
			{
				switch (ei)
				{
					// Code 10201 gets the unbalanced-tag text, then is rewritten to 201.
					case 10201:
						ej = ips62t.a("Unbalanced element tag.");
						ei = 201;
						break;
					case 202:
						ej = ips62t.a("Unknown element prefix (can't find namespace).");
						break;
					case 203:
						ej = ips62t.a("Unknown attribute prefix (can't find namespace).");
						break;
					case 204:
						ej = ips62t.a("Invalid XML markup.");
						break;
					case 205:
						ej = ips62t.a("Invalid end state for parser..");
						break;
					case 206:
						ej = ips62t.a("Document contains unbalanced elements.");
						break;
					case 207:
						ej = ips62t.a("Invalid XPath.");
						break;
					case 208:
						ej = ips62t.a("No such child.");
						break;
					case 209:
						ej = ips62t.a("Top element does not match start of path.");
						break;
					case 210:
						ej = ips62t.a("DOM tree unavailable (set BuildDOM to true and reparse).");
						break;
					// Unlisted codes are left to the base class.
					default:
						base.cc();
						break;
				}
			}
			return ej;
		}
	}
}
