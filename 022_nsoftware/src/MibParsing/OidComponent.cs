/*
 * Linked chain of labelled OID components; FormatComponents walks from this node through Next, so
 * iso(1) followed by org(3) prints "iso(1), org(3)".
 */
namespace MibParsing
{
    internal sealed class OidComponent
	{
        internal int Number;	// token type
        internal string Label; // token string
        internal OidComponent Next; // link

        public string FormatComponents()
        {
            OidComponent node = this;
            string text = "";
            while (node != null)
            {

                if (text.Length > 0)
                {
                    text += ", ";
                }

                // A null Label prints as empty text before the number in parentheses.
                text = text + node.Label + "(" + node.Number + ")";
                node = node.Next; // next link
            }
            return text;
        }
	} // class
} // MibParsing
