/*
 * Stores one SAML condition as an integer type and a single text value, and converts it to and
 * from the library's condition elements. Type 0 is an audience restriction whose audiences are
 * joined by CRLF. Type 1 is a one-time-use condition with no value. Type 2 is a proxy restriction
 * whose value begins with the proxy count, followed by one audience per line. ReadFrom flattens an
 * element into these two fields, and StoreTo builds a new element back from them, splitting the
 * value through JPl.R.
 */
using System;

namespace velsaNo
{
    /// <summary>
    /// Holds the SAML condition.
    /// </summary>
    public class JrM : aw
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public JrM() : base()
        {
            this.Clear();
        }
        /// <summary>
        /// Holds 0, 1 or 2 as described above; Clear resets it to 0.
        /// </summary>
        protected internal int conditionType = 0;
        protected internal string conditionValue = new string((char)0, 0);
        public override aw xV() { return new JrM(); }
        public override void ES(aw source)
        {
            if (!(source is JrM))
                aT.c();

            this.conditionType = ((JrM)source).ConditionType();
            this.conditionValue = ((JrM)source).Value();
        }
        public void ReadFrom(SBXMLSAMLCore.TElSAMLConditionAbstractType source)
        {
            if (!(source is SBXMLSAMLCore.TElSAMLConditionAbstractType))
                aT.c();

            // Clear runs first. A one-time-use condition, or an element of a class not tested
            // below, therefore has an empty value, and the untested classes also end up as type 0.
            this.Clear();
            if (source is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)
            {
                SBXMLSAMLCore.TElSAMLAudienceRestrictionElement restriction = (SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)source;
                this.conditionType = 0; /* ctAudienceRestriction */
                int count = restriction.AudienceCount;
                for (int i = 0; i < count; i++)
                {
                    this.conditionValue = this.conditionValue + restriction[i].Value;
                    // The separator goes only between audiences. For example, audiences x and y
                    // give "x\r\ny", with no trailing line break.
                    if (i < restriction.AudienceCount - 1)
                        this.conditionValue = this.conditionValue + "\r\n";
                }
            }
            else if (source is SBXMLSAMLCore.TElSAMLOneTimeUseElement)
                this.conditionType = 1; /* ctOneTimeUse */
            else if (source is SBXMLSAMLCore.TElSAMLProxyRestrictionElement)
            {
                SBXMLSAMLCore.TElSAMLProxyRestrictionElement proxy = (SBXMLSAMLCore.TElSAMLProxyRestrictionElement)source;
                this.conditionType = 2; /* ctProxyRestriction */
                this.conditionValue = aT.qC(proxy.Count);
                int count = proxy.AudienceCount;
                for (int i = 0; i < count; i++)
                    this.conditionValue = this.conditionValue + "\r\n" + proxy[i].Value;
            }
        }
        /// <summary>
        /// Returns null when conditionType is anything other than 0, 1 or 2.
        /// </summary>
        public SBXMLSAMLCore.TElSAMLConditionAbstractType StoreTo()
        {
            SBXMLSAMLCore.TElSAMLConditionAbstractType result = null;
            string[] lines;
            if (this.conditionType == 0 /* ctAudienceRestriction */)
            {
                SBXMLSAMLCore.TElSAMLAudienceRestrictionElement restriction = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
                result = restriction;
                lines = JPl.R(this.conditionValue);
                // A null array from JPl.R counts as zero lines, which gives a restriction with no
                // audiences.
                int count = lines != null ? lines.Length : 0;
                for (int i = 0; i < count; i++)
                {
                    int index = restriction.AddAudience();
                    restriction[index].Value = lines[i];
                }
            }
            else if (this.conditionType == 1 /* ctOneTimeUse */)
                result = new SBXMLSAMLCore.TElSAMLOneTimeUseElement();
            else if (this.conditionType == 2 /* ctProxyRestriction */)
            {
                SBXMLSAMLCore.TElSAMLProxyRestrictionElement proxy = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
                result = proxy;
                lines = JPl.R(this.conditionValue);
                int count = lines != null ? lines.Length : 0;
                // With no lines, the proxy element keeps its default Count and has no audiences.
                if (count > 0)
                {
                    // The first line goes to aT.xx with a default of 0L, and the long result is
                    // narrowed to int for Count. The audience loop therefore starts at 1.
                    proxy.Count = (int)aT.xx(lines[0], 0L);
                    for (int i = 1; i < count; i++)
                    {
                        int index = proxy.AddAudience();
                        proxy[index].Value = lines[i];
                    }
                }
            }
            return result;
        }
        public void Clear()
        {
            this.conditionType = 0; /* ctAudienceRestriction */
            this.conditionValue = "";
        }
        public int GetConditionType()
        {
            return conditionType;
        }
        public void SetConditionType(int value)
        {
            this.conditionType = value;
        }
        public string GetValue()
        {
            return conditionValue;
        }
        public void SetValue(string value)
        {
            this.conditionValue = value;
        }
        public override void xC()
        {
            base.xC();
        }
        [System.Runtime.CompilerServices.SpecialName] public int ConditionType() { var d = this; return d.GetConditionType(); }
        [System.Runtime.CompilerServices.SpecialName] public void ConditionType(int value) { var d = this; d.SetConditionType(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Value() { var d = this; return d.GetValue(); }
        [System.Runtime.CompilerServices.SpecialName] public void Value(string value) { var d = this; d.SetValue(value); }
    }
}
