using System;
using SBUtils;
using SBJSON;

using SBJWCrypto;
using SBJAdES;

namespace SBJAdESCore
{
	/// <summary>
	/// References to revocation data.
	/// </summary>
	public class TElJAdESCustomRevocationReferences : TElJAdESBaseObject
	{
		/// <summary>
		/// Owns all three containers; Destroy frees them, so the getters hand out live references
		/// that must not be freed by callers.
		/// </summary>
		internal TElJAdESCRLReferences FCRLReferences;
        internal TElJAdESOCSPReferences FOCSPReferences;
        internal TElJsonArray FOtherReferences;

		/// <summary>
		/// Creates an instance of the <see cref="TElJAdESCustomRevocationReferences"/> class.
		/// </summary>
		public TElJAdESCustomRevocationReferences() : base()
		{
			FCRLReferences = new TElJAdESCRLReferences();
			FOCSPReferences = new TElJAdESOCSPReferences();
			FOtherReferences = new TElJsonArray();
		}

		/// <summary>
		/// Destroys this instance of the <see cref="TElJAdESCustomRevocationReferences"/> class.
		/// </summary>
		public override void Destroy() 
		{
			object tmpFCRLReferences = FCRLReferences;
			SBUtils.__Global.FreeAndNil(ref tmpFCRLReferences);
			FCRLReferences = (TElJAdESCRLReferences)tmpFCRLReferences;
			object tmpFOCSPReferences = FOCSPReferences;
			SBUtils.__Global.FreeAndNil(ref tmpFOCSPReferences);
			FOCSPReferences = (TElJAdESOCSPReferences)tmpFOCSPReferences;
			object tmpFOtherReferences = FOtherReferences;
			SBUtils.__Global.FreeAndNil(ref tmpFOtherReferences);
			FOtherReferences = (TElJsonArray)tmpFOtherReferences;
				
			base.Destroy();
		}

		/// <summary>
		/// Removes all entries from the container.
		/// </summary>
        public override void Clear()
        {
            FCRLReferences.Clear();
            FOCSPReferences.Clear();
            FOtherReferences.Clear();
        }
        
        /// <summary>
        /// Counts as empty only when CRL, OCSP and other references are all empty; SaveToJSON then
        /// writes an empty object.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = FCRLReferences.IsEmpty() && FOCSPReferences.IsEmpty() && (FOtherReferences.Length == 0);
            return result;
        }
		
		/// <summary>
		/// Loads the <see cref="TElJAdESCustomRevocationReferences"/> object from JSON representation.
		/// </summary>
		/// <param name="JSON">JSON object with the serialized data.</param>
		/// <param name="Version">JAdES version.</param>
        public override void LoadFromJSON(TElJsonObject JSON, Int16 Version)
        {
            // Clearing comes before the null check, so a null argument still wipes the current
            // content.
            Clear();
            if (JSON == null)
            {
                throw new EElJAdESError(738565, "No JSON object available.");
            }

            TElJsonArray chunk;
            // Each key is optional; a missing key leaves that part empty after the Clear above.
            chunk = JSON.GetArrayIfExists("crlRefs");
            if (chunk != null)
            {
			    FCRLReferences.LoadFromJSON(chunk, Version);
            }

            chunk = JSON.GetArrayIfExists("ocspRefs");
            if (chunk != null)
            {
			    FOCSPReferences.LoadFromJSON(chunk, Version);
            }

            chunk = JSON.GetArrayIfExists("otherRefs");
            if (chunk != null)
            {
				// Other references are kept as raw JSON and not interpreted.
				FOtherReferences.Assign(chunk);
            }
		}
		
		/// <summary>
		/// Saves the <see cref="TElJAdESCustomRevocationReferences"/> object into JSON representation.
		/// </summary>
        /// <param name="Version">JAdES version.</param>
        /// <returns>JSON object containing the serialized data.</returns>
        public override TElJsonObject SaveToJSON(Int16 Version)
		{
			TElJsonObject result = new TElJsonObject();
			// Empty parts are left out, so a load followed by a save drops keys that held empty
			// arrays.
			if (!(FCRLReferences.IsEmpty()))
			{
                result.SetValue("crlRefs", FCRLReferences.SaveToJSON(Version));
            }

            if ( !(FOCSPReferences.IsEmpty()))
			{
                result.SetValue("ocspRefs", FOCSPReferences.SaveToJSON(Version));
            }

            if (FOtherReferences.Length > 0)
            {
                result.SetArray("otherRefs", FOtherReferences);
            }

			return result;
		}
		
		/// <summary>
		/// List of references to CRLs.
		/// </summary>
		/// <value><see cref="TElJAdESCRLReferences"/> object.</value>
        public TElJAdESCRLReferences CRLReferences { get { return this.FCRLReferences; } }

        /// <summary>
        /// List of references to OCSP responses.
        /// </summary>
        /// <value><see cref="TElJAdESOCSPReferences"/> object.</value>
        public TElJAdESOCSPReferences OCSPReferences { get { return this.FOCSPReferences; } }

        /// <summary>
        /// A list of references to other kinds of revocation information.
        /// </summary>
        /// <value><see cref="TElJsonArray"/> object.</value>
        public TElJsonArray OtherReferences { get { return this.FOtherReferences; } }
    }
}
