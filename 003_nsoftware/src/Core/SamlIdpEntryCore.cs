/*
 * Holds an identity provider entry as three strings: provider identifier, location and name, all
 * set to empty strings by the constructor. Values come in from another entry through CopyFrom, or
 * from a native SBXMLSAMLProtocol IDP entry element through AssignNative. ExportNative writes them
 * out to such an element. The Get/Set pairs and the three public properties all read and write the
 * same three fields.
 */
using System.ComponentModel;

namespace Core
{
    /// <summary>
    /// Represents an Identity Provider entry.
    /// </summary>
    public class SamlIdpEntryCore
        : CloneableItem
    {
        /// <summary>
        /// These fields are reachable from subclasses and from the assembly through protected
        /// internal; the setters below store whatever string they are given, null included.
        /// </summary>
        protected internal string ProviderId;
        protected internal string Location;
        protected internal string Name;


        public override CloneableItem NewInstance()
        {
            CloneableItem item = new SamlIdpEntryCore();
            return item;
        }


        // Copies information from another entry instance to the current instance.
        public override void CopyFrom(CloneableItem source)
        {
            if (!((object)source is SamlIdpEntryCore))
                ValueUtilities.ThrowInvalidObjectType();
            // Each field is read through the source's public property, which returns the matching
            // field through its Get method, so the copy is a field-for-field assignment of string
            // references.
            ProviderId = ((object)source as SamlIdpEntryCore).ProviderIdentifier;
            Location = ((object)source as SamlIdpEntryCore).LocationUrl;
            Name = ((object)source as SamlIdpEntryCore).DisplayName;
        }


        /// <summary>
        /// Assigns the properties of this object from the corresponding properties
        ///  of the SBXMLSAMLProtocol.TElSAMLIDPEntryElement object.
        /// </summary>
        public void AssignNative(SBXMLSAMLProtocol.TElSAMLIDPEntryElement Source)
        {
            // A null Source fails this type test and triggers
            // ValueUtilities.ThrowInvalidObjectType; any non-null argument passes, since the
            // parameter already has this type.
            if (!(Source is SBXMLSAMLProtocol.TElSAMLIDPEntryElement))
                ValueUtilities.ThrowInvalidObjectType();
            ProviderId = Source.ProviderID;
            Location = Source.Loc;
            Name = Source.Name;
        }


        /// <summary>
        /// Copies the properties of this object to a native SBXMLSAMLProtocol.TElSAMLIDPEntryElement object.
        /// </summary>
        public void ExportNative(SBXMLSAMLProtocol.TElSAMLIDPEntryElement Dest)
        {
            // Dest must be non-null, or the first assignment raises NullReferenceException; the
            // three native properties are written in provider, location, name order.
            Dest.ProviderID = ProviderId;
            Dest.Loc = Location;
            Dest.Name = Name;
        }


        // Access to the property ProviderID
        public string GetProviderId()
        {
            string result = ProviderId;
            return result;
        }


        /// <summary>
        /// The parameter named index carries the new provider identifier; it is stored as given,
        /// with no validation or trimming.
        /// </summary>
        public void SetProviderId(string index)
        {
            ProviderId = index;
        }
        

        // Access to the property Loc
        public string GetLocation()
        {
            string result = Location;
            return result;
        }


        public void SetLocation(string index)
        {
            Location = index;
        }
        

        // Access to the property Name
        public string GetName()
        {
            string result = Name;
            return result;
        }


        public void SetName(string index)
        {
            Name = index;
        }
        

        public SamlIdpEntryCore()
        {
            // The starting values are empty strings rather than null, so a new entry passed
            // straight to ExportNative writes empty strings to all three native properties.
            ProviderId = "";
            Location = "";
            Name = "";
        }


        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        /// <summary>
        /// ProviderIdentifier, LocationUrl and DisplayName are property views over the same fields
        /// as the Get/Set methods, and CopyFrom reads its source through them.
        /// </summary>
        public string ProviderIdentifier
        {
            get
            {
                SamlIdpEntryCore entry = this;
                return entry.GetProviderId();
            }
            set
            {
                SamlIdpEntryCore entry = this;
                entry.SetProviderId(value);
            }
        }
        

        public string LocationUrl
        {
            get
            {
                SamlIdpEntryCore entry = this;
                return entry.GetLocation();
            }
            set
            {
                SamlIdpEntryCore entry = this;
                entry.SetLocation(value);
            }
        }
        

        public string DisplayName
        {
            get
            {
                SamlIdpEntryCore entry = this;
                return entry.GetName();
            }
            set
            {
                SamlIdpEntryCore entry = this;
                entry.SetName(value);
            }
        }
        

    }
}
