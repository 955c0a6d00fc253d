/*
 * Holds one certificate record, set once through a constructor and read only through getters, so
 * its values stay fixed after construction. Clone produces an independent copy of the record.
 */
using CloneableEntry = AeadCipher.CloneableBase;
namespace priveRo
{
    sealed class CertEntry : CloneableEntry
    {
        private long id;
        private string subject;
        private string issuer;
        private string serialNumber;
        private string thumbprint;
        private string storeName;
        /// <summary>
        /// Validity bounds are kept as raw long values; nothing here converts them or checks that
        /// validFrom precedes validTo.
        /// </summary>
        private long validFrom;
        private long validTo;
        private string usage;

        /// <summary>
        /// Stores each argument exactly as given, with no null or range checks, so a null passed
        /// here comes back unchanged from the matching getter.
        /// </summary>
        public CertEntry(long idValue, string subjectValue, string issuerValue, string serialNumberValue, string thumbprintValue, string storeNameValue, long validFromValue, long validToValue, string usageValue)
        {
            id = idValue;
            subject = subjectValue;
            issuer = issuerValue;
            serialNumber = serialNumberValue;
            thumbprint = thumbprintValue;
            storeName = storeNameValue;
            validFrom = validFromValue;
            validTo = validToValue;
            usage = usageValue;
        }


        /// <summary>
        /// Uses empty strings rather than null and zero for numbers, so getters on a default record
        /// never return null.
        /// </summary>
        public CertEntry()
        {
            id = 0L; subject = ""; issuer = ""; serialNumber = ""; thumbprint = ""; storeName = ""; validFrom = 0L; validTo = 0L; usage = "";
        }

        public long GetId()
        {
            return id;
        }


        public string GetSubject()
        {
            return subject;
        }


        public string GetIssuer()
        {
            return issuer;
        }


        public string GetSerialNumber()
        {
            return serialNumber;
        }


        public string GetThumbprint()
        {
            return thumbprint;
        }


        public string GetStoreName()
        {
            return storeName;
        }


        public long GetValidFrom()
        {
            return validFrom;
        }


        public long GetValidTo()
        {
            return validTo;
        }


        public string GetUsage()
        {
            return usage;
        }


        /// <summary>
        /// MemberwiseClone makes a shallow copy, but every field is a long or an immutable string,
        /// so the copy shares no mutable state with the original.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
