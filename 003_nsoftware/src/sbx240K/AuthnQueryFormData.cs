using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLSP_AuthNQueryForm; used to transfer form data to/from the main form.
    /// </summary>
    public class AuthnQueryFormData : fh
    {
        /// <summary>
        /// The requested authentication context reference type.
        /// </summary>
        protected internal int refType;

        /// <summary>
        /// The requested authentication contexts.
        /// </summary>
        protected internal string requestedContexts;

        /// <summary>
        /// The requested authentication context comparison method.
        /// </summary>
        protected internal int comparison;

        /// <summary>
        /// The session index.
        /// </summary>
        protected internal string sessionIndex;

        /// <summary>
        /// Returns a new, empty instance of the same class; the base type uses it to produce copies
        /// that Ad then fills.
        /// </summary>
        public override fh BU() => new AuthnQueryFormData();

        /// <summary>
        /// Resets the stored values.
        /// </summary>
        public void Reset()
        {
            // reset data
            requestedContexts = "";
            sessionIndex = "";
        }

        public override void Ad(fh source)
        {
            // Any other form data type is rejected before the casts below, so the casts never see
            // a mismatched source.
            if (!(source is AuthnQueryFormData)) fo.x();

            // Copy assigned data
            refType = (source as AuthnQueryFormData).get_RefType();
            // The contexts are copied as one packed string, with the line breaks intact.
            requestedContexts = (source as AuthnQueryFormData).get_Contexts();
            comparison = (source as AuthnQueryFormData).get_Comparison();
            sessionIndex = (source as AuthnQueryFormData).get_SessionIndex();
        }

        /// <summary>
        /// Gets the authentication query request data using the provided instance of TElSAMLAuthnQueryElement and stores the associated form fields.
        /// </summary>
        /// <param name="query">The TElSAMLAuthnQueryElement instance to retrieve form data from.</param>
        public void LoadFrom(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query)
        {
            // copy standard attributes
            sessionIndex = query.SessionIndex;

            // pack requested contexts
            requestedContexts = fo.P();

            // The loop only runs for a non-empty list; last is raised by one so the do-while stops
            // after the final index. For a count of 3, index goes 0, 1 and 2.
            int last = query.RequestedAuthnContext.List.Count - 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    requestedContexts += query.RequestedAuthnContext.List[index];
                    // The separator goes only between entries, so no trailing line break is left.
                    // Entries "a" and "b" give "a\r\nb".
                    if (index != query.RequestedAuthnContext.List.Count - 1) requestedContexts += "\r\n";
                    index++;
                }
                while (index != last);
            }

            // The library enumeration values are turned into the plain integers the dialog
            // controls hold; SaveTo turns them back with QE and QV.
            refType = AtA.QU(query.RequestedAuthnContext.RefType);
            comparison = AtA.Qd(query.RequestedAuthnContext.Comparison);
        }

        /// <summary>
        /// Sets the authentication query request data using the provided instance of TElSAMLAuthnQueryElement with the values from the associated form fields.
        /// </summary>
        /// <param name="query">The TElSAMLAuthnQueryElement instance to set data within.</param>
        public void SaveTo(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query)
        {
            // copy standard attributes
            query.SessionIndex = sessionIndex;

            // context
            string[] contexts = AtA.Qj(requestedContexts);
            // A null result from splitting counts as zero contexts, so no null array is ever
            // indexed.
            string[] items = contexts;
            int count;
            if (contexts != null)
                count = items.Length;
            else
            {
                count = 0;
            }
            // A requested context element is created only when there is at least one context or a
            // non-zero comparison. With neither, the query is left without one.
            if (count > 0 | comparison != 0)
            {
                // A fresh element is created here, so contexts that were on the query before are
                // replaced, not added to.
                query.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();

                items = contexts;
                int itemCount;
                if (contexts != null)
                    itemCount = items.Length;
                else
                {
                    itemCount = 0;
                }
                // The count is taken again from the same array; the do-while runs once for each
                // line, from index 0 through count - 1.
                int last = itemCount - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        query.RequestedAuthnContext.List.Add(contexts[index]);
                        index++;
                    }
                    while (index != last);
                }

                query.RequestedAuthnContext.RefType = AtA.QE(refType);
                query.RequestedAuthnContext.Comparison = AtA.QV(comparison);
            }
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.RequestedAuthnContext.RefType property.
        /// </summary>
        public int GetRefType() => refType;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.RequestedAuthnContext.RefType property.
        /// </summary>
        public void SetRefType(int value) => refType = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.RequestedAuthnContext.List property.
        /// </summary>
        public string GetContexts() => requestedContexts;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.RequestedAuthnContext.List property.
        /// </summary>
        public void SetContexts(string value) => requestedContexts = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLRequestedAuthnContextElement.Comparison property.
        /// </summary>
        public int GetComparison() => comparison;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLRequestedAuthnContextElement.Comparison property.
        /// </summary>
        public void SetComparison(int value) => comparison = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.SessionIndex property.
        /// </summary>
        public string GetSessionIndex() => sessionIndex;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.SessionIndex property.
        /// </summary>
        public void SetSessionIndex(string value) => sessionIndex = value;
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the AuthnQueryFormData class.
        /// </summary>
        public AuthnQueryFormData()
        {
            // Reset sets the string fields to empty, so SaveTo never writes null for them on a new
            // instance.
            AuthnQueryFormData self = this;
            self.Reset();
        }

        /// <summary>
        /// No owned objects to release here; the base class does all of the cleanup.
        /// </summary>
        public override void BV() => base.BV();
        #endregion
        #region Property wrappers
        /// <summary>
        /// Gets or sets the value representing the TElSAMLRequestedAuthnContextElement.RefType property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int get_RefType()
        {
            AuthnQueryFormData self = this;
            return self.GetRefType();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLRequestedAuthnContextElement.List property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Contexts()
        {
            AuthnQueryFormData self = this;
            return self.GetContexts();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLRequestedAuthnContextElement.Comparison property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int get_Comparison()
        {
            AuthnQueryFormData self = this;
            return self.GetComparison();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLAuthnQueryElement.SessionIndex property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_SessionIndex()
        {
            AuthnQueryFormData self = this;
            return self.GetSessionIndex();
        }
        #endregion
    }
}
