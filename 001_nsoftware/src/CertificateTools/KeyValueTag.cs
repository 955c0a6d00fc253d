/*
 * Parses a command line of the form name key="value" ... into a tag name plus two parallel lists
 * of attribute names and values, and ToString5 rebuilds it as [name key="value" ...]. The two
 * lists are kept index-aligned: Parse appends to both, RemoveAttribute removes from both, and the
 * getters and setters address both by the same index.
 */
using System;

namespace CertificateTools
{
    internal class KeyValueTag
    {
        public KeyValueTag()
        {
        }

        public bool Parse(String _Command)
        {
            // A lone "-" is accepted as valid without touching the tag name or the attributes.
            if ("-".Equals(_Command))
            {
                return true;
            }

            // The first space-separated token becomes the tag name, and each later token must be a
            // single key="value" pair.
            String[] tArr = StringUtil.Split(_Command, " ");

            // get command name first
            tagName = tArr[0];

            // command parameter
            for (int i = 1; i < tArr.Length; i++)
            {
                int n = tArr[i].IndexOf("=", 0, System.StringComparison.Ordinal);
                // n below 0 means no "=", n of 0 means an empty key, and "=" as the last character
                // means an empty value. Any of these rejects the whole line, but attributes
                // already added from earlier tokens stay in the lists.
                if (n <= 0 || n >= tArr[i].Length - 1)
                {
                    return false;
                }

                // get attribute and value
                String strKey = StringUtil.Substring(tArr[i], 0, n);
                String strValue = StringUtil.SubstringFrom(tArr[i], n + 1);
                int len = strValue.Length;
                // The value must start and end with a double quote and be longer than two
                // characters, so an empty quoted value "" is rejected.
                if ( (len <= 2) || (strValue[0] != '"') || (strValue[len - 1] != '"'))
                {
                    return false;
                }

                // store key, value
                attributeNames.Add(strKey);
                attributeValues.Add(StringUtil.Substring(strValue, 1, len - 1));
            }

            return true;
        }

        // assemble all para of current command into string
        public string ToString5()
        {
            // Example: tag set with one attribute a whose stored value is 1 gives [set a="1"].
            String ret = "[" + tagName;
            for (int i = 0; i < attributeNames.Count; i++)
            {
                ret += " " + attributeNames[i] + "=\"" + attributeValues[i] + "\"";
            }

            ret += "]";
            return ret;
        }

        // encapsulate the KeyElenemt and valueElement for easy access
        // via index

        public String GetAttributeName(int index)
        {
            return (String)attributeNames[index];
        }

        public void SetAttributeName(String val, int index)
        {
            attributeNames.SetItem(val, index);
        }

        public String GetAttributeValue(int index)
        {
            return (String)attributeValues[index];
        }

        public void SetAttributeValue(String val, int index)
        {
            attributeValues.SetItem(val, index);
        }

        public String GetTagName()
        {
            return tagName;
        }

        public void SetTagName(String ID)
        {
            tagName = ID;
        }

        public int GetAttributeCount()
        {
            return attributeNames.Count;
        }

        public void RemoveAttribute(int index)
        {
            attributeNames.RemoveItem(index);
            attributeValues.RemoveItem(index);
        }

        private String tagName = ""; // command/response id
        private Asn1Support.ObjectList attributeNames = new Asn1Support.ObjectList(); // key element
        private Asn1Support.ObjectList attributeValues = new Asn1Support.ObjectList(); // value element
    }
}
