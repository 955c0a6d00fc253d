using System;
using SBUtils;
using SBDateUtils;
using SBConstants;
using SBJSON;


using SBJWCrypto;
using SBJAdES;

namespace SBJAdESCore
{
	/// <summary>
	/// CRL identifier.
	/// </summary>
	public class TElJAdESCRLId : TElJAdESBaseObject
	{
		/// <summary>
		/// An empty date marks an unset issue time and -1 an unset CRL number; SaveToJSON omits
		/// both in that state.
		/// </summary>
		internal DateTime FIssueTime;
        internal int FNumber;
        internal byte[] FIssuer;
        internal string FURI;

		/// <summary>
		/// Creates an instance of the <see cref="TElJAdESCRLId"/> class.
		/// </summary>
		public TElJAdESCRLId() : base()
		{
			FIssueTime = SBDateUtils.__Global.EmptyDateTime();
            FNumber = -1;
            FIssuer = SBUtils.__Global.EmptyArray();
            FURI = SBStrUtils.__Global.EmptyString;
        }

		/// <summary>
		/// Destroys this instance of the <see cref="TElJAdESCRLId"/> class.
		/// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FIssuer);
            SBUtils.__Global.ReleaseString(ref FURI);
            base.Destroy();
        }

		/// <summary>
		/// Removes all entries from the container.
		/// </summary>
        public override void Clear()
        {
            FIssueTime = SBDateUtils.__Global.EmptyDateTime();
            FNumber = -1;
            FIssuer = SBUtils.__Global.EmptyArray();
            FURI = SBStrUtils.__Global.EmptyString;
        }
        
        /// <summary>
        /// Number and URI are not considered, so an object holding only those still counts as
        /// empty.
        /// </summary>
        public override bool IsEmpty()
        {
            byte[] FIssuerTmp = FIssuer;
            bool result = ((FIssuerTmp != null) ? FIssuerTmp.Length : 0) == 0 && SBDateUtils.__Global.IsEmptyDateTime(FIssueTime);
            return result;
        }
		
		/// <summary>
		/// Loads the <see cref="TElJAdESCRLId"/> object from JSON representation.
		/// </summary>
		/// <param name="JSON">JSON object with the serialized data.</param>
		/// <param name="Version">JAdES version.</param>
        public override void LoadFromJSON(TElJsonObject JSON, Int16 Version)
        {
            Clear();
            if (JSON == null)
            {
                throw new EElJAdESError(738565, "No JSON object available.");
            }

            // The issuer is read as a URL-safe base64 byte array.
            FIssuer = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "issuer", false);
            string value = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "issueTime", SBStrUtils.__Global.EmptyString);
            // An absent or empty issueTime keeps the empty date, so it is not written back on
            // save.
            if (value.Length > 0)
			{
                FIssueTime = SBDateUtils.__Global.ISO8601TimeToDateTime(value);
            }

            // A missing number loads as -1, the same value as unset.
            FNumber = (int)(JSON.GetIntegerValue("number", -1));
            FURI = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "uri", SBStrUtils.__Global.EmptyString);
		}
		
		/// <summary>
		/// Saves the <see cref="TElJAdESCRLId"/> object into JSON representation.
		/// </summary>
        /// <param name="Version">JAdES version.</param>
        /// <returns>JSON object containing the serialized data.</returns>
        public override TElJsonObject SaveToJSON(Int16 Version)
		{
			TElJsonObject result = new TElJsonObject();
			SBJWCrypto.__Global.SaveByteArrayToJSON(result, "issuer", FIssuer);

            if (!SBDateUtils.__Global.IsEmptyDateTime(FIssueTime))
            {
                SBJWCrypto.__Global.SaveStringToJSON(result, "issueTime", SBDateUtils.__Global.DateTimeToISO8601Time(FIssueTime, false));
            }
                
			// Only non-negative numbers are written, so -1 (or any negative value set through
			// Number) drops the key.
			if (FNumber >= 0)
			{
				result.SetIntegerValue("number", FNumber);
            }

			SBJWCrypto.__Global.SaveStringToJSON(result, "uri", FURI);
			return result;
		}
		
		/// <summary>
		/// Issuer name.
		/// </summary>
		/// <value>Byte array containing DER-encoded issuer name.</value>
        public byte[] Issuer { get { return this.FIssuer; } set { this.FIssuer = value; } }

		/// <summary>
		/// Issuance time of the CRL.
		/// </summary>
		/// <value>A <see cref="System.DateTime"></see>.</value>
        public DateTime IssueTime { get { return this.FIssueTime; } set { this.FIssueTime = value; } }

		/// <summary>
		/// CRL serial number.
		/// </summary>
		/// <value>The CRL number, or -1 if not set.</value>
        public int Number { get { return this.FNumber; } set { this.FNumber = value; } }

		/// <summary>
		/// URI where the CRL could be fetched from.
		/// </summary>
		/// <value>String containing the URI.</value>
        public string URI { get { return this.FURI; } set { this.FURI = value; } }
    }
}
