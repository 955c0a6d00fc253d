/*
 * Copies the provider ID, location and name of one SAML IdP entry between a plain record and a
 * native TElSAMLIDPEntryElement. AssignNative pulls the three strings from the native element and
 * ExportNative pushes them back. Assign and Clone copy the same three strings between records, and
 * nothing else is kept.
 */
using SBXMLSAMLProtocol;

namespace App.Items
{
    public class IdpEntryRecord : CryptoKeyBase
    {
        protected internal string providerId;

        /// <summary>
        /// Corresponds to the native Loc property in both directions.
        /// </summary>
        protected internal string locationUrl;

        protected internal string entryName;

        public override CryptoKeyBase Clone()
        {
            CryptoKeyBase a = new IdpEntryRecord();
            a.Assign(this);
            return a;
        }

        /// <summary>
        /// Copies the three strings through the source's public properties. The record holds no
        /// native object, so the copy stands independent of the source.
        /// </summary>
        public override void Assign(CryptoKeyBase a)
        {
            if (!(a is IdpEntryRecord))
            {
                ApiHelper.RaiseInvalidTypeError();
            }
            providerId = ((object)a as IdpEntryRecord).ProviderId;
            locationUrl = ((object)a as IdpEntryRecord).LocationUrl;
            entryName = ((object)a as IdpEntryRecord).EntryName;
        }

        public void AssignNative(TElSAMLIDPEntryElement Source)
        {
            if (!(Source is TElSAMLIDPEntryElement))
            {
                ApiHelper.RaiseInvalidTypeError();
            }
            // The strings are stored as read. If the native element gives null, the field holds
            // null instead of the constructor's empty string.
            providerId = Source.ProviderID;
            locationUrl = Source.Loc;
            entryName = Source.Name;
        }

        /// <summary>
        /// All three properties of Dest are overwritten, so exporting a fresh record sets them to
        /// empty strings.
        /// </summary>
        public void ExportNative(TElSAMLIDPEntryElement Dest)
        {
            Dest.ProviderID = providerId;
            Dest.Loc = locationUrl;
            Dest.Name = entryName;
        }

        public string GetProviderId()
        {
            string a = providerId;
            return a;
        }

        public void SetProviderId(string a)
        {
            providerId = a;
        }

        public string GetLocationUrl()
        {
            string a = locationUrl;
            return a;
        }

        public void SetLocationUrl(string a)
        {
            locationUrl = a;
        }

        public string GetEntryName()
        {
            string a = entryName;
            return a;
        }

        public void SetEntryName(string a)
        {
            entryName = a;
        }

        /// <summary>
        /// All three fields start as empty strings, not null.
        /// </summary>
        public IdpEntryRecord()
        {
            providerId = "";
            locationUrl = "";
            entryName = "";
        }

        public override void ResetState()
        {
            base.ResetState();
        }

        public string ProviderId
        {
            get
            {
                IdpEntryRecord a = this;
                return a.GetProviderId();
            }
            set
            {
                IdpEntryRecord a = this;
                a.SetProviderId(value);
            }
        }

        public string LocationUrl
        {
            get
            {
                IdpEntryRecord a = this;
                return a.GetLocationUrl();
            }
            set
            {
                IdpEntryRecord a = this;
                a.SetLocationUrl(value);
            }
        }

        public string EntryName
        {
            get
            {
                IdpEntryRecord a = this;
                return a.GetEntryName();
            }
            set
            {
                IdpEntryRecord a = this;
                a.SetEntryName(value);
            }
        }
    }
}
