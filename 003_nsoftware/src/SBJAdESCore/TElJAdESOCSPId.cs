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
	/// OCSP responder identifier.
	/// </summary>
	public class TElJAdESOCSPId : TElJAdESBaseObject
	{
		/// <summary>
		/// An empty date marks an unset production time; FResponderId is owned and freed in
		/// Destroy.
		/// </summary>
		internal DateTime FProducedAt;
        internal string FURI;
        internal TElJAdESResponderId FResponderId;

		/// <summary>
		/// Creates an instance of the <see cref="TElJAdESOCSPId"/> class.
		/// </summary>
		public TElJAdESOCSPId() : base()
		{
			FProducedAt = SBDateUtils.__Global.EmptyDateTime();
			FURI = SBStrUtils.__Global.EmptyString;
			FResponderId = new TElJAdESResponderId();
        }

		/// <summary>
		/// Destroys this instance of the <see cref="TElJAdESOCSPId"/> class.
		/// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FURI);
            object tmpFResponderId = FResponderId;
            SBUtils.__Global.FreeAndNil(ref tmpFResponderId);
            FResponderId = (TElJAdESResponderId)tmpFResponderId;

				base.Destroy();
		}

		/// <summary>
		/// Removes all entries from the container.
		/// </summary>
        public override void Clear()
        {
            FProducedAt = SBDateUtils.__Global.EmptyDateTime();
            FURI = SBStrUtils.__Global.EmptyString;
            FResponderId.Clear();
        }
        
        /// <summary>
        /// The URI is not considered, so an object holding only a URI still counts as empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = FResponderId.IsEmpty() && SBDateUtils.__Global.IsEmptyDateTime(FProducedAt);
            return result;
        }
		
		/// <summary>
		/// Loads the <see cref="TElJAdESOCSPId"/> object from JSON representation.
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

            // A missing responderId leaves the responder cleared by the Clear above.
            TElJsonObject chunk = JSON.GetObjectIfExists("responderId");
            if (chunk != null)
            {
			    FResponderId.LoadFromJSON(chunk, Version);
            }

            string value = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "producedAt", SBStrUtils.__Global.EmptyString);
            // An absent or empty producedAt keeps the empty date, so it is not written back on
            // save.
            if (!SBStrUtils.__Global.StringIsEmpty(value))
			{
                FProducedAt = SBDateUtils.__Global.ISO8601TimeToDateTime(value);
            }

            FURI = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "uri", SBStrUtils.__Global.EmptyString);
		}
		
		/// <summary>
		/// Saves the <see cref="TElJAdESOCSPId"/> object into JSON representation.
		/// </summary>
        /// <param name="Version">JAdES version.</param>
        /// <returns>JSON object containing the serialized data.</returns>
        public override TElJsonObject SaveToJSON(Int16 Version)
		{
			TElJsonObject result = new TElJsonObject();
			// The responder and time are written only when set, keeping empty members out of the
			// output.
			if (!(FResponderId.IsEmpty()))
			{
                result.SetValue("responderId", FResponderId.SaveToJSON(Version));
            }

            if ( !(SBDateUtils.__Global.IsEmptyDateTime(FProducedAt)))
			{
                SBJWCrypto.__Global.SaveStringToJSON(result, "producedAt", SBDateUtils.__Global.DateTimeToISO8601Time(FProducedAt, false));
            }

            SBJWCrypto.__Global.SaveStringToJSON(result, "uri", FURI);
			return result;
		}
		
		/// <summary>
		/// ID of the OCSP responder.
		/// </summary>
		/// <value><see cref="TElJAdESResponderId"/> object.</value>
        public TElJAdESResponderId ResponderId { get { return this.FResponderId; } }

        /// <summary>
        /// Time when an OCSP token is produced.
        /// </summary>
        /// <value>A <see cref="System.DateTime"></see> object.</value>
        public DateTime ProducedAt { get { return this.FProducedAt; } set { this.FProducedAt = value; } }

        /// <summary>
        /// URI where the OCSP response could be fetched.
        /// </summary>
        /// <value>String containing the URI.</value>
        public string URI { get { return this.FURI; } set { this.FURI = value; } }
    }
}
