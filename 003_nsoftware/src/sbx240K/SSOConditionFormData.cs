using System;
using System.Windows.Forms;
using SBXMLSAMLCore;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLIDP_SSOConditionForm; used to transfer form data to/from the main form.
    /// </summary>
    public class SSOConditionFormData : fh
    {
        /// <summary>
        /// The type of condition to be stored.
        /// </summary>
        protected internal int conditionType;

        /// <summary>
        /// Text values for inside the condition; line-separated entries when used with the condition type as appropriate.
        /// </summary>
        protected internal string values;

        /// <summary>
        /// Returns a new, empty instance, which Ad fills to make a copy.
        /// </summary>
        public override fh BU() => new SSOConditionFormData();

        public override void Ad(fh source)
        {
            // A source of any other type is rejected before the casts below.
            if (!(source is SSOConditionFormData)) fo.x();

            // Copy assigned data
            conditionType = (source as SSOConditionFormData).get_ConditionType();
            values = (source as SSOConditionFormData).get_Values();
        }

        /// <summary>
        /// Gets the condition data using the provided type of condition and stores the associated form fields.
        /// </summary>
        /// <param name="condition">The TElSAMLConditionAbstractType instance to retrieve form data from; optionally can be an inherited class instance.</param>
        public void LoadFrom(SBXMLSAMLCore.TElSAMLConditionAbstractType condition)
        {
            SSOConditionFormData self = this;
            if (!(condition is SBXMLSAMLCore.TElSAMLConditionAbstractType)) fo.x();
            // Reset runs first, so values is appended to from an empty string, and unknown
            // condition types come out as type 0 with no values.
            self.Reset();

            int last, index;
            SBXMLSAMLCore.TElSAMLAudienceElement audience;
            // The type codes are 0 for audience restriction, 1 for one-time use and 2 for proxy
            // restriction. CreateCondition uses the same codes.
            if (condition is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)
            {
                conditionType = 0;
                last = (condition as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AudienceCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        audience = (condition as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)[index];
                        values += audience.Value;
                        // Audiences are separated by line breaks, with none after the last one.
                        if (index < (condition as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AudienceCount - 1) values += "\r\n";
                        index++;
                    }
                    while (index != last);
                }
            }
            else if (condition is SBXMLSAMLCore.TElSAMLOneTimeUseElement) conditionType = 1;
            else if (condition is SBXMLSAMLCore.TElSAMLProxyRestrictionElement)
            {
                conditionType = 2;
                // For a proxy restriction, the first line holds the count and each audience
                // follows on its own line. A count of 2 with audience A gives "2\r\nA".
                values = fo.HR((condition as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).Count);
                last = (condition as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).AudienceCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        audience = (condition as SBXMLSAMLCore.TElSAMLProxyRestrictionElement)[index];
                        values = values + "\r\n" + audience.Value;
                        index++;
                    }
                    while (index != last);
                }
            }
        }

        /// <summary>
        /// Creates and returns an instance of a given condition using the values from the associated form fields.
        /// </summary>
        public SBXMLSAMLCore.TElSAMLConditionAbstractType CreateCondition()
        {
            // An unknown type leaves the condition null, and null is what gets returned.
            SBXMLSAMLCore.TElSAMLConditionAbstractType condition = null;

            string[] lines;
            int last, index, audienceIndex;
            if (this.conditionType == 0)
            {
                condition = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
                // Each line becomes one audience, in order.
                lines = AtA.Qj(values);
                string[] items = lines;
                int count;
                if (lines != null)
                    count = items.Length;
                else
                {
                    count = 0;
                }
                last = count - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        audienceIndex = (condition as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AddAudience();
                        (condition as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)[audienceIndex].Value = lines[index];
                        index++;
                    }
                    while (index != last);
                }
            }
            else if (this.conditionType == 1)
                condition = new SBXMLSAMLCore.TElSAMLOneTimeUseElement();
            else if (this.conditionType == 2)
            {
                condition = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
                lines = AtA.Qj(values);
                string[] items = lines;
                int count;
                if (lines != null)
                    count = items.Length;
                else
                {
                    count = 0;
                }
                // An empty value gives a proxy restriction with no count and no audiences.
                if (count > 0)
                {
                    (condition as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).Count = (int)fo.HH(lines[0], 0L);
                    string[] allItems = lines;
                    int itemCount;
                    if (lines != null)
                        itemCount = allItems.Length;
                    else
                    {
                        itemCount = 0;
                    }
                    last = itemCount - 1;
                    index = 1;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            audienceIndex = (condition as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).AddAudience();
                            (condition as SBXMLSAMLCore.TElSAMLProxyRestrictionElement)[audienceIndex].Value = lines[index];
                            index++;
                        }
                        while (index != last);
                    }
                }
            }
            return condition;
        }

        /// <summary>
        /// Resets the stored values.
        /// </summary>
        public void Reset()
        {
            // reset data
            conditionType = 0;
            // Type 0 with empty values means an audience restriction with no audiences.
            values = "";
        }

        /// <summary>
        /// Gets or sets the value representing the type of TElSAMLConditionAbstractType instance.
        /// </summary>
        public int GetConditionType() => conditionType;

        /// <summary>
        /// Gets or sets the value representing the type of TElSAMLConditionAbstractType instance.
        /// </summary>
        public void SetConditionType(int value) => conditionType = value;

        /// <summary>
        /// Gets or sets the value representing the type associated TElSAMLConditionAbstractType instance.
        /// </summary>
        public string GetValues() => values;

        /// <summary>
        /// Gets or sets the value representing the type associated TElSAMLConditionAbstractType instance.
        /// </summary>
        public void SetValues(string value) => values = value;
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the SSOConditionFormData class.
        /// </summary>
        public SSOConditionFormData()
        {
            SSOConditionFormData self = this;
            self.Reset();
        }

        /// <summary>
        /// This class owns no objects, so only the base cleanup runs.
        /// </summary>
        public override void BV()
        {
            base.BV();
        }
        #endregion
        #region Property wrappers
        /// <summary>
        /// Gets or sets the value representing the type of TElSAMLConditionAbstractType instance.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int get_ConditionType()
        {
            SSOConditionFormData self = this;
            return self.GetConditionType();
        }

        /// <summary>
        /// Gets or sets the value representing the type of TElSAMLConditionAbstractType instance.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_ConditionType(int value)
        {
            SSOConditionFormData self = this;
            self.SetConditionType(value);
        }

        /// <summary>
        /// Gets or sets the value representing the type associated TElSAMLConditionAbstractType instance.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Values()
        {
            SSOConditionFormData self = this;
            return self.GetValues();
        }

        /// <summary>
        /// Gets or sets the value representing the type associated TElSAMLConditionAbstractType instance.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Values(string value)
        {
            SSOConditionFormData self = this;
            self.SetValues(value);
        }
        #endregion
    }
}
