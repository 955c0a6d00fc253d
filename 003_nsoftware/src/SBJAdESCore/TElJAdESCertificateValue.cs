using System;
using SBUtils;
using SBBufferUtils;
using SBConstants;
using SBX509;
using SBOCSPClient;
using SBJSON;


using SBJWCrypto;
using SBJAdES;

namespace SBJAdESCore
{
	/// <summary>
	/// A certificate value, either an X.509 certificate or another certificate structure.
	/// </summary>
	public class TElJAdESCertificateValue : TElJAdESBaseObject
	{
		/// <summary>
		/// Both objects always exist and are owned here; a value counts as empty only when both
		/// hold no bytes.
		/// </summary>
		internal TElJAdESPKIObject FX509Cert;
        internal TElJAdESPKIObject FOtherCert;

		/// <summary>
		/// Creates an instance of the <see cref="TElJAdESCertificateValue"/> class.
		/// </summary>
		public TElJAdESCertificateValue() : base()
		{
			FX509Cert = new TElJAdESPKIObject();
			FOtherCert = new TElJAdESPKIObject();
        }

		/// <summary>
		/// Destroys this instance of the <see cref="TElJAdESCertificateValue"/> class.
		/// </summary>
        public override void Destroy()
        {
            object tmpFX509Cert = FX509Cert;
            SBUtils.__Global.FreeAndNil(ref tmpFX509Cert);
            FX509Cert = (TElJAdESPKIObject)tmpFX509Cert;
            object tmpFOtherCert = FOtherCert;
            SBUtils.__Global.FreeAndNil(ref tmpFOtherCert);
            FOtherCert = (TElJAdESPKIObject)tmpFOtherCert;

				base.Destroy();
		}

		/// <summary>
		/// Removes all entries from the container.
		/// </summary>
        public override void Clear()
        {
            FX509Cert.Clear();
            FOtherCert.Clear();
        }
        
        public override bool IsEmpty()
        {
            bool result = FX509Cert.IsEmpty() && FOtherCert.IsEmpty();
            return result;
        }
		
		/// <summary>
		/// Loads the <see cref="TElJAdESCertificateValue"/> object from JSON representation.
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

            TElJsonObject chunk;
            // Both keys are optional and are not checked against each other, so a value may carry
            // both or neither.
            chunk = JSON.GetObjectIfExists("x509Cert");
            if (chunk != null)
            {
			    FX509Cert.LoadFromJSON(chunk, Version);
            }

            chunk = JSON.GetObjectIfExists("otherCert");
            if (chunk != null)
            {
			    FOtherCert.LoadFromJSON(chunk, Version);
            }
		}
		
		/// <summary>
		/// Saves the <see cref="TElJAdESCertificateValue"/> object into JSON representation.
		/// </summary>
        /// <param name="Version">JAdES version.</param>
        /// <returns>JSON object containing the serialized data.</returns>
        public override TElJsonObject SaveToJSON(Int16 Version)
		{
			TElJsonObject result = new TElJsonObject();
			// Only non-empty parts are saved, so a value with neither part serializes as an empty
			// object.
			if (!(FX509Cert.IsEmpty()))
			{
                result.SetValue("x509Cert", FX509Cert.SaveToJSON(Version));
            }

            if ( !(FOtherCert.IsEmpty()))
			{
                result.SetValue("otherCert", FOtherCert.SaveToJSON(Version));
            }

            return result;
		}
		
		/// <summary>
		/// An X.509 certificate.
		/// </summary>
		/// <value><see cref="TElJAdESPKIObject"/> object.</value>
        public TElJAdESPKIObject X509Cert { get { return this.FX509Cert; } }

        /// <summary>
        /// Not X.509 certificate, but some other pubkey-containing structure
        /// </summary>
        /// <value><see cref="TElJAdESPKIObject"/> object.</value>
        public TElJAdESPKIObject OtherCert { get { return this.FOtherCert; } }
    }
}
