/*
 * Decodes and encodes an algorithm identifier sequence: an object identifier followed by optional
 * parameters whose element class is chosen from the decoded identifier. Decoding can be resumed,
 * so DecodeContent may be called again with more data. Whether parameters exist is decided once by
 * CheckParameters and remembered in parametersChecked. A parameters object chosen on the first
 * pass is kept, so its partial decode state survives. Encode writes the identifier, writes the
 * parameters only when they are marked present, and wraps the result in the SEQUENCE tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Common;
namespace TlsHandshake
{
	/// <summary>
	/// Represents an algorithm identifier structure.
	/// </summary>
	internal class AlgorithmIdentifier : AsnElement
	{
		/// <summary>
		/// Set once CheckParameters has run; resumed calls must neither test presence again nor
		/// replace Parameters.
		/// </summary>
		private bool parametersChecked;
		internal ObjectIdentifier2 Algorithm = new ObjectIdentifier2();

		public AsnElement Parameters = new AsnElement();	// actual ASN.1 structure (e.g. OCTETSTRING, INTEGER or other)

		public AlgorithmIdentifier()
		{
			Tag = 0x30;
			// Parameters start as optional but present; only CheckParameters clears the flag
			// during decoding.
			Parameters.SetMandatory( false);
			Parameters.SetPresent( true);
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            Algorithm.Encode(o);
            if (Parameters.IsPresent())
                Parameters.Encode(o);
            o.Wrap(Tag);
            e.Append(o.ToArray());
        }

        protected internal override int DecodeContent(byte[] e, int o)
        {
            o = Algorithm.Decode(e, o);
            // Stops when the identifier still needs bytes, or when an indefinite-length body has
            // fewer than two bytes left, because the end-of-contents test peeks two bytes.
            if (!Algorithm.IsDecoded || (IsIndefiniteLength && o + 1 >= e.Length))
                return o;

            // determine whether parameters follow the algorithm

            bool firstCheck = !parametersChecked;
            // The identifier's full encoded size (header plus content) is compared with this
            // element's content length to see whether anything follows it.
            if (firstCheck) CheckParameters((Algorithm.HeaderLength + Algorithm.ContentLength), e, o);

            // now pick the right class for the parameters
            if (Parameters.IsPresent())
            {
                if (!firstCheck) { } // class was chosen on an earlier call; keep its decode state
                else if (Algorithm.ObjectId.Equals("1.2.840.113549.1.1.10")) // RSA-SSA-PSS
                { 
                    Parameters = new SignedData();
                }
                else if (Algorithm.ObjectId.Equals("1.2.840.10045.2.1")) // ECC
                {

                    // For EC keys the parameters are either an object identifier (tag 0x06) or
                    // some other structure, which is decoded as a generic SEQUENCE.
                    if (PeekByte(e, o) == 0x06)
                    {
                        Parameters = new ObjectIdentifier2();
                    }
                    else
                    {
                        Parameters = new AsnElement();
                        Parameters.SetTag(0x30);
                    }
                }
				else if (Algorithm.ObjectId.Equals("1.2.840.113549.1.1.7")) // RSA-OAEP
				{
					Parameters = new DigestAlgorithmSet2();
				}
				else if (Algorithm.ObjectId.Equals("1.2.840.113549.1.1.9"))
				{
					Parameters = new SubjectKeyIdentifier();
				}
				else if (Algorithm.ObjectId.Equals("1.2.840.113549.3.2")) // RC2-CBC
				{
					Parameters = new Rc2Parameters();
				}
				else if (Algorithm.ObjectId.Equals("2.16.840.1.101.3.4.1.6") // AES-GCM-128
					|| Algorithm.ObjectId.Equals("2.16.840.1.101.3.4.1.26") // AES-GCM-192
					|| Algorithm.ObjectId.Equals("2.16.840.1.101.3.4.1.46") // AES-GCM-256
					)
                {
                  Parameters = new AesParameters();
                }

                // Identifiers not matched above keep whatever element Parameters already holds,
                // which is the generic AsnElement from the field initializer.
                o = Parameters.Decode(e, o);
                if (!Parameters.IsDecoded) return o;

				Parameters.Complete();
			}

			o = FinishDecode( e, o);
			
			return o;
		}

		protected internal void CheckParameters(int tLength, byte[] e, int o)
		{
			if (IsIndefiniteLength)
			{
                if ((PeekByte(e, o) == 0) && (PeekByte(e, o + 1) == 0))
                    Parameters.SetPresent( false); // end of contents - no parameters
			}
			else if (tLength >= ContentLength) Parameters.SetPresent( false); // no parameters
			parametersChecked = true;	// determined
		}
	}


}
