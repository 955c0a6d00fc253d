using System;
using SBUtils;
using SBBufferUtils;
using SBConstants;
using SBX509;
using SBCRL;
using SBOCSPClient;
using SBJSON;


using SBJWCrypto;
using SBJAdES;

namespace SBJAdESCore
{
	/// <summary>
	/// A binary-to-text-encoded presentation of binary ASN.1 PKIObject.
	/// Could contain a certificate, OCSP response, or CRL.
	/// </summary>
	public class TElJAdESPKIObject : TElJAdESBaseObject
	{
		/// <summary>
		/// Emptiness depends only on FValue; encoding and specRef alone do not make the object
		/// non-empty.
		/// </summary>
		internal string FEncoding;
        internal string FSpecReference;
        internal byte[] FValue;

		/// <summary>
		/// Creates an instance of the <see cref="TElJAdESPKIObject"/> class.
		/// </summary>
		public TElJAdESPKIObject() : base()
		{
			FEncoding = SBStrUtils.__Global.EmptyString;
			FSpecReference = SBStrUtils.__Global.EmptyString;
			FValue = SBUtils.__Global.EmptyArray();
        }

		/// <summary>
		/// Destroys this instance of the <see cref="TElJAdESPKIObject"/> class.
		/// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FEncoding);
            SBUtils.__Global.ReleaseString(ref FSpecReference);
            SBUtils.__Global.ReleaseArray(ref FValue);
            base.Destroy();
        }

		/// <summary>
		/// Removes all entries from the container.
		/// </summary>
        public override void Clear()
        {
            FEncoding = SBStrUtils.__Global.EmptyString;
            FSpecReference = SBStrUtils.__Global.EmptyString;
            FValue = SBUtils.__Global.EmptyArray();
        }
        
        public override bool IsEmpty()
        {
            byte[] FValueTmp = FValue;
            bool result = ((FValueTmp != null) ? FValueTmp.Length : 0) == 0;
            return result;
        }
		
		/// <summary>
		/// Loads the <see cref="TElJAdESPKIObject"/> object from JSON representation.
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

            FEncoding = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "encoding", SBStrUtils.__Global.EmptyString);
            FSpecReference = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "specRef", SBStrUtils.__Global.EmptyString);
            // The value is read as a URL-safe base64 byte array; encoding and specRef default to
            // empty strings when absent.
            FValue = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "val", true);
		}
		
		/// <summary>
		/// Saves the <see cref="TElJAdESPKIObject"/> object into JSON representation.
		/// </summary>
        /// <param name="Version">JAdES version.</param>
        /// <returns>JSON object containing the serialized data.</returns>
        public override TElJsonObject SaveToJSON(Int16 Version)
		{
			TElJsonObject result = new TElJsonObject();
			SBJWCrypto.__Global.SaveStringToJSON(result, "encoding", FEncoding);
			SBJWCrypto.__Global.SaveStringToJSON(result, "specRef", FSpecReference);
			SBJWCrypto.__Global.SaveByteArrayToJSON(result, "val", FValue);
			return result;
		}
		
		/// <summary>
		/// Extracts the DER-encoded certificate from the PKIObject.
		/// </summary>
        /// <returns>A <see cref="TElX509Certificate"/> object.</returns>
        public TElX509Certificate GetX509Certificate()
        {
            // The certificate is freed if parsing fails, so no half-loaded object escapes; on
            // success the caller owns it.
            TElX509Certificate result = new TElX509Certificate(null);
            try
            {
                result.LoadFromBuffer(FValue);
            }

            catch (System.Exception)
            {
                object tmpResult = result;
                SBUtils.__Global.FreeAndNil(ref tmpResult);
                result = (TElX509Certificate)tmpResult;
                throw;
            }

            return result;
        }
		
		/// <summary>
		/// Sets the content of PKIObject to a given DER-encoded certificate.
		/// </summary>
        /// <param name="Cert">A <see cref="TElX509Certificate"/> object.</param>
        public void SetX509Certificate(TElX509Certificate Cert)
        {
            Clear();
            // The bytes are copied, so later changes to the certificate do not affect this object;
            // any encoding or specRef is dropped by Clear.
            FValue = SBBufferUtils.__Global.CloneArray(Cert.CertificateBinary);
        }

        /// <summary>
        /// Extracts the DER-encoded CRL from the PKIObject.
        /// </summary>
        /// <returns>A <see cref="TElAbstractCRL"/> object.</returns>
        public TElAbstractCRL GetCRL()
        {
            // The CRL object is freed if parsing fails; on success the caller owns it.
            TElAbstractCRL result = SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject();
            try
            {
                result.LoadFromBuffer(FValue);
            }

            catch (System.Exception)
            {
                object tmpResult = result;
                SBUtils.__Global.FreeAndNil(ref tmpResult);
                result = (TElAbstractCRL)tmpResult;
                throw;
            }

            return result;
        }
		
		/// <summary>
		/// Sets the content of PKIObject to a given DER-encoded CRL.
		/// </summary>
        /// <param name="ACRL">A <see cref="TElAbstractCRL"/> object.</param>
        public void SetCRL(TElAbstractCRL ACRL)
        {
            Clear();
            try
            {
                int L = 0;
                // The first call with a length of 0 asks for the needed size in L; the buffer is
                // then sized and the CRL written in the second call.
                ACRL.SaveToBuffer(ref FValue, ref L);
                SBUtils.__Global.SetLength(ref FValue, L);
                ACRL.SaveToBuffer(ref FValue, ref L);
                SBUtils.__Global.SetLength(ref FValue, L);
            }

            catch (System.Exception)
            {
                // On failure the value is released, leaving the object empty instead of holding a
                // partial encoding.
                SBUtils.__Global.ReleaseArray(ref FValue);
                throw;
            }
        }

        /// <summary>
        /// Extracts the DER-encoded OCSP response from the PKIObject.
        /// </summary>
        /// <returns>A <see cref="TElOCSPResponse"/> object.</returns>
        public TElOCSPResponse GetOCSPResponse()
        {
            // The response is freed if loading fails; a null value is passed as length 0.
            TElOCSPResponse result = new TElOCSPResponse();
            try
            {
                result.Load(FValue, 0, FValue != null ? FValue.Length : 0);
            }

            catch (System.Exception)
            {
                object tmpResult = result;
                SBUtils.__Global.FreeAndNil(ref tmpResult);
                result = (TElOCSPResponse)tmpResult;
                throw;
            }

            return result;
        }
		
		/// <summary>
		/// Sets the content of PKIObject to a given DER-encoded OCSP response.
		/// </summary>
        /// <param name="AOCSPResponse">A <see cref="TElOCSPResponse"/> object.</param>
        public void SetOCSPResponse(TElOCSPResponse AOCSPResponse)
        {
            Clear();
            try
            {
                int L = 0;
                // As with the CRL, the first call only reports the needed length; the second fills
                // the buffer of that size.
                AOCSPResponse.SaveFull(ref FValue, 0, ref L);
                SBUtils.__Global.SetLength(ref FValue, L);
                AOCSPResponse.SaveFull(ref FValue, 0, ref L);
                SBUtils.__Global.SetLength(ref FValue, L);
            }

            catch (System.Exception)
            {
                // On failure the value is released, leaving the object empty instead of holding a
                // partial encoding.
                SBUtils.__Global.ReleaseArray(ref FValue);
                throw;
            }
        }
		
		/// <summary>
		/// Describes the encoding algorithm being used for the ASN.1 object referenced in 'spec_ref'
		/// </summary>
		/// <value>Textual string designating the encoding.</value>
        public string Encoding { get { return this.FEncoding; } set { this.FEncoding = value; } }

        /// <summary>
        /// Reference to the ASN.1 object (e.g. in RFC format)
        /// </summary>
        /// <value>Textual string designating the ASN.1 object.</value>
        public string SpecReference { get { return this.FSpecReference; } set { this.FSpecReference = value; } }

        /// <summary>
        /// Encoded PKI object
        /// </summary>
        /// <value>Binary array with the encoded object.</value>
        public byte[] Value { get { return this.FValue; } set { this.FValue = value; } }
    }
}
