/*
 * Defines ASN.1 elements for content info, signer information, public keys and related structures.
 * ContentInfo decodes a content type identifier. If [0] content follows, it picks an element class
 * from that identifier and decodes the content through ContentField. SubjectPublicKeyInfo picks a
 * public key class from its algorithm identifier after removing the bit string's unused-bits byte.
 * Decoders share one pattern: they decode children in order, return the current offset as soon as
 * a child is incomplete, call FinishDecode only at the end, and decide the presence of optional
 * trailing fields once by peeking a tag byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using Common;
namespace TlsHandshake {
	/// <summary>
	/// Content info: a content type identifier followed by optional [0] content.
	/// </summary>
	internal class ContentInfo : AsnElement
	{
		/// <summary>
		/// Passed on to the content classes that accept an IDataWriter; it stays null with the
		/// parameterless constructor.
		/// </summary>
		private IDataWriter consumer; //External consumer of the content.

		/// <summary>
		/// Chosen on the first pass that finds content present and kept afterwards, so resumed
		/// decodes continue into the same object.
		/// </summary>
		internal AsnElement ContentValue;
		internal EmptySequence ContentTypeIdentifier = new EmptySequence();
		/// <summary>
		/// [0] wrapper around ContentValue; its presence flag is cleared when the body ends right
		/// after the identifier.
		/// </summary>
		internal ContextTagged ContentField = new ContextTagged(0xA0);
        public const int UnsupportedContentErrorCode = 224;
        
		public ContentInfo()
		{
			Tag = 0x30;
		}

		public ContentInfo(IDataWriter dbh)
		{
			consumer = dbh;
			Tag = 0x30;
		}

		public override void Encode( Asn1Node e)
		{
			Asn1Node o = new Asn1Node();
			ContentTypeIdentifier.Encode(o);
			if (ContentField.IsPresent()) ContentField.Encode(o);
			o.Wrap(Tag);
			e.Append(o.ToArray());
		}

		protected internal override int DecodeContent(byte [] e, int o)
		{
			// The identifier is decoded only once; a resumed call skips straight to the content.
			if (! ContentTypeIdentifier.IsDecoded) {
				o = ContentTypeIdentifier.Decode(e, o);
				if (! ContentTypeIdentifier.IsDecoded) return o;
			}

			// end is the identifier's full encoded size. Example: a 9-byte identifier in a body
			// with ContentLength 9 leaves no [0] content, while ContentLength 20 leaves 11 bytes
			// of content.
			int end = ContentTypeIdentifier.HeaderLength + ContentTypeIdentifier.ContentLength;
			if (IsIndefiniteLength)
			{
                // Two bytes are needed to test for the 00 00 end-of-contents pair, so with fewer
                // bytes the call returns and waits for more data.
                if (o + 1 >= e.Length) return o;

                // The end marker is tested only before a content class is chosen, so a resumed
                // decode in the middle of the content skips this test.
                if (ContentValue == null)
                {
                    if ((PeekByte(e, o) == 0) && (PeekByte(e, o + 1) == 0))
                        ContentField.SetPresent( false);
                }
			}
			else if (end >= ContentLength) ContentField.SetPresent( false);

			if (ContentField.IsPresent())
			{
				if (ContentValue == null)
				{
					// Unlisted identifiers raise error 224 with the identifier in the message. Six
					// of the listed classes receive the consumer: EnvelopedDataContent,
					// SignedDataBody, BerOctetStream, IssuerAndSerialSet, CompressedDataStream and
					// SignedDataWithAttributes.
					if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.7.3")) ContentValue = new EnvelopedDataContent(consumer);
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.7.2")) ContentValue = new SignedDataBody(consumer);
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.7.1")) ContentValue = new BerOctetStream(consumer);
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.9.16.1.9")) ContentValue = new IssuerAndSerialSet(consumer);
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.9.16.0.11")) ContentValue = new CompressedDataStream(consumer);
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.7.6")) ContentValue = new RevocationList();
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.9.16.1.4")) ContentValue = new OctetStringHolder();
					else if (ContentTypeIdentifier.ObjectId.Equals("1.3.6.1.5.5.7.12.3")) ContentValue = new EndOfContent();
					else if (ContentTypeIdentifier.ObjectId.Equals("1.2.840.113549.1.9.16.1.23")) ContentValue = new SignedDataWithAttributes(consumer);
					else throw new MailException(UnsupportedContentErrorCode, "Unrecognized Content-Type object identifier " + ContentTypeIdentifier.ObjectId);
				}

				if (! ContentField.IsDecoded) { // deserialize the content
					// DecodeWithElement installs ContentValue as the wrapped content only when
					// none is set yet, and it skips decoding content that is already complete.
					o = ContentField.DecodeWithElement(e, o, ContentValue);
					if (!ContentField.IsDecoded) return o;
				}
			}

			// Incomplete content stops the pass before FinishDecode, so the next call resumes
			// here.
			if (ContentField.IsPresent() && ! ContentField.IsDecoded) return o;

			o = FinishDecode( e, o);

			return o;
		}

	} // closes class ContentInfo

	/// <summary>
	/// Sequence of signer info entries.
	/// </summary>
	internal class ElementSequence : AsnElement
	{
		/// <summary>
		/// Holds SignerInfoEntry objects; Encode casts each item back to that type.
		/// </summary>
		internal Common.ObjectList Items = new Common.ObjectList();

		public ElementSequence() {
			Tag = 0x30;
		}

		protected internal override int DecodeContent(byte [] e, int o) {
		
			// Decodes entries back to back until the input array ends, and adds each entry to
			// Items after its Decode call returns.
			while (o < e.Length) {
				SignerInfoEntry entry = new SignerInfoEntry();
				o = entry.Decode(e, o);
				Items.Add((object) entry);
			}

			o = FinishDecode(e, o);
			
			return o;
		}

		public override void Encode(Asn1Node e)
		{
			Asn1Node o = new Asn1Node();
			for (int i = 0; i < Items.Count; i++) ((SignerInfoEntry) Items[i]).Encode(o);
			o.Wrap(Tag);
			e.Append(o.ToArray());
		}
	} // class ElementSequence

	/// <summary>
	/// Contains an RSA public key (modulus and public exponent).
	/// </summary>
	internal class RsaPublicKey2 : AsnElement
	{
		/// <summary>
		/// Modulus then exponent, decoded and encoded in that order.
		/// </summary>
		internal Asn1Serial Modulus = new Asn1Serial();
		internal Asn1Serial PublicExponent = new Asn1Serial();

        public RsaPublicKey2()	{
            Tag = 0x30;
        }

		public override void Encode(Asn1Node e)
		{
			Asn1Node o = new Asn1Node();
			Modulus.Encode(o);
			PublicExponent.Encode(o);
			o.Wrap(Tag);
			e.Append(o.ToArray());
		}

		protected internal override int DecodeContent(byte [] e, int o)
		{
			o = Modulus.Decode(e, o);
			if (!Modulus.IsDecoded) return o;
			o = PublicExponent.Decode(e, o);
			if (!PublicExponent.IsDecoded) return o;

			o = FinishDecode( e, o);

			return o;
		}

	} // closes class RsaPublicKey2

	/// <summary>
	/// Contains an EC public key.
	/// </summary>
	internal class EcPublicKeyInfo : AsnElement
	{
		internal string CurveOid;
		internal byte[] PublicKeyBits;

        public EcPublicKeyInfo()	{
            Tag = 0x30;
        }

		/// <summary>
		/// Builds the structure with BeginSequence on two scratch nodes. The inner node holds the
		/// EC key identifier and CurveOid; the outer node holds the inner node's bytes followed by
		/// PublicKeyBits under tag 3.
		/// </summary>
		public override void Encode(Asn1Node e)
		{
			Asn1Node o = new Asn1Node();
			o.BeginSequence();
			o.AppendObjectId( "1.2.840.10045.2.1");
			o.AppendObjectId( CurveOid);
			Asn1Node sb = new Asn1Node();
			sb.BeginSequence();
			sb.Append(o.ToArray());
			sb.AppendTagged(PublicKeyBits, 3);
			e.Append(sb.ToArray());
		}
	} // closes class EcPublicKeyInfo

	/// <summary>
	/// An object identifier followed by a bit string payload.
	/// </summary>
	internal class OidAndPayload : AsnElement
	{
		internal string Oid;
		internal byte[] Payload;

		public OidAndPayload()	{
			Tag = 0x30;
		}

		public override void Encode(Asn1Node e)
		{
			Asn1Node o = new Asn1Node();
			// Two sequences are opened so that Oid sits in its own inner sequence, and Payload
			// follows that sequence under tag 3 inside the outer one.
			o.OpenSequence();
			o.OpenSequence();
			o.AppendObjectId(Oid);
			o.CloseSequence();
			o.AppendTagged(Payload, 3);
			o.CloseSequence();
			e.Append(o.ToArray());
		}
	} // closes class OidAndPayload

	/// <summary>
	/// Contains a pair of values.
	/// </summary>
	internal class IntegerPair : AsnElement	{
		
		/// <summary>
		/// Both values are ValidityPeriod elements, decoded first then second; either one being
		/// incomplete stops the pass.
		/// </summary>
		internal ValidityPeriod FirstInteger = new ValidityPeriod();
		internal ValidityPeriod SecondInteger = new ValidityPeriod();

        public IntegerPair()	{
            Tag = 0x30;
        }

		public override void Encode(Asn1Node e)
		{
			Asn1Node o = new Asn1Node();
			FirstInteger.Encode(o);
			SecondInteger.Encode(o);
			o.Wrap(Tag);
			e.Append(o.ToArray());
		}

		protected internal override int DecodeContent(byte [] e, int o)
		{
			o = FirstInteger.Decode(e, o);
			if (!FirstInteger.IsDecoded) return o;
			o = SecondInteger.Decode(e, o);
			if (!SecondInteger.IsDecoded) return o;
			o = FinishDecode( e, o);

			return o;
		}
	}

	/// <summary>
	/// Represents a SubjectPublicKeyInfo structure.
	/// </summary>
	internal class SubjectPublicKeyInfo : AsnElement	{
		
		public const int UnsupportedKeyErrorCode = 225;

		/// <summary>
		/// Set only by DecodeContent, from the algorithm identifier; Encode writes Algorithm and
		/// KeyBits and does not read it.
		/// </summary>
		internal AsnElement PublicKey;   // actual public key ASN.1 structure
		internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();	// algorithm identifier
		internal KeyUsageEncoder KeyBits = new KeyUsageEncoder();	// actual public key

        public SubjectPublicKeyInfo() {
            Tag = 0x30;
        }
        
        public override void Encode(Asn1Node e)
        {
			Asn1Node o = new Asn1Node();
			Algorithm.Encode(o);
			KeyBits.Encode(o);
			o.Wrap(Tag);
			e.Append(o.ToArray());
		}

		protected internal override int DecodeContent(byte [] e, int o)
		{
            o = Algorithm.Decode(e, o);
            if (!Algorithm.IsDecoded) return o;

            o = KeyBits.Decode(e, o);
            if (!KeyBits.IsDecoded) return o;

            // the content of the bit string is interpreted depending on the algorithm

            byte[] barr = KeyBits.Value;
            // the number of unused bits must be 0
            if (barr[0] != 0)
            {
                throw new MailException(UnsupportedKeyErrorCode, "Unrecognized public key format.");
            }

            // skip the first byte (unused bits count)
            byte[] barr2 = new byte[barr.Length - 1];
            // Example: a 271-byte bit string value whose first byte is 0 yields a 270-byte barr2
            // that holds only the key structure.
            Array.Copy(barr, 1, barr2, 0, barr2.Length);

            if (Algorithm.Algorithm.ObjectId.Equals("1.2.840.113549.1.1.1") || Algorithm.Algorithm.ObjectId.Equals("1.2.840.113549.1.1.10"))
			{ // RSA or RSA-PSS
                // it has to be RSAPublicKey
                PublicKey = new RsaPublicKey2();
                // The returned offset is ignored, because barr2 is a separate buffer and the outer
                // offset o is unaffected.
                PublicKey.Decode(barr2, 0);
            }
			else if (Algorithm.Algorithm.ObjectId.Equals("1.2.840.10040.4.1"))
			{ // DSA
                PublicKey = new Asn1Serial();
                PublicKey.Decode(barr2, 0);
            }
			else if (Algorithm.Algorithm.ObjectId.Equals("1.2.840.10045.2.1"))
			{ // EC (ECC)
                // EC, EdDSA and X25519/X448 keys are kept as raw bytes in a KeyUsageEncoder
                // instead of being parsed further.
                PublicKey = new KeyUsageEncoder(barr2);
			}
			else if (Algorithm.Algorithm.ObjectId.Equals("1.3.101.112") || Algorithm.Algorithm.ObjectId.Equals("1.3.101.113"))
			{ // EdDSA
                PublicKey = new KeyUsageEncoder(barr2);
			}
			else if (Algorithm.Algorithm.ObjectId.Equals("1.3.101.110") || Algorithm.Algorithm.ObjectId.Equals("1.3.101.111"))
			{ // X25519 / X448
                PublicKey = new KeyUsageEncoder(barr2);
			}
			else
			{
                    // Any other algorithm raises error 225 naming the identifier, so FinishDecode
                    // is not reached.
                    throw new MailException(UnsupportedKeyErrorCode, "Unrecognized public key format (algorithm: "+Algorithm.Algorithm.ObjectId+").");
            }
                    
			o = FinishDecode( e, o);

			return o;
		}
	}
	
	/// <summary>
	/// Signer information with optional version and optional [1], [2] and [3] fields.
	/// </summary>
	internal class SignerInfo2 : AsnElement	{
		/// <summary>
		/// Each flag records that its optional trailing tag has been peeked, so resumed decodes
		/// reuse the presence decision.
		/// </summary>
		private bool signedAttributesChecked = false;
		private bool unsignedAttributesChecked = false;
		private bool extensionsChecked = false;
		/// <summary>
		/// Decoded only when the next byte is 0xA0; otherwise it is marked absent unless an earlier
		/// pass has already decoded it.
		/// </summary>
		internal ContextTagged ExplicitVersion = new ContextTagged(0xA0); // Optional [0]
		internal IssuerAndSerialNumber SignerIdentifier = new IssuerAndSerialNumber();
		internal AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();
		internal AttributeSet SignedAttributes = new AttributeSet();
		internal IntegerPair SignatureValue = new IntegerPair();
		internal AttributeSet UnsignedAttributes = new AttributeSet();
		internal SubjectPublicKeyInfo SignatureKeyInfo = new SubjectPublicKeyInfo();
        
        internal AttributeValue OptionalSignedAttributes = new AttributeValue();
        internal AttributeValue OptionalUnsignedAttributes = new AttributeValue();
        internal AttributeValue OptionalExtensions = new AttributeValue();

		public SignerInfo2()
		{
			Tag = 0x30;
			// The optional trailing fields use tags [1], [2] and [3] and start absent until a
			// peeked tag marks them present.
			OptionalSignedAttributes.SetTag(0xA1);
			OptionalUnsignedAttributes.SetTag(0xA2);
            OptionalExtensions.SetTag(0xA3);
			OptionalSignedAttributes.SetPresent(false);
			OptionalUnsignedAttributes.SetPresent(false);
			OptionalExtensions.SetPresent(false);
			ExplicitVersion.Content = new NullValue();
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            // The version is written only when it holds a value.
            if (ExplicitVersion.HasValue) ExplicitVersion.Encode(o);
            SignerIdentifier.Encode(o);
            DigestAlgorithm.Encode(o);
            SignedAttributes.Encode(o);
            SignatureValue.Encode(o);
            UnsignedAttributes.Encode(o);
            SignatureKeyInfo.Encode(o);
            o.Wrap(Tag);
            if (OptionalSignedAttributes.IsPresent())
            {
                OptionalSignedAttributes.SetTag(0xA1);
                OptionalSignedAttributes.Encode(o);
            }
            if (OptionalUnsignedAttributes.IsPresent())
            {
                OptionalUnsignedAttributes.SetTag(0xA2);
                OptionalUnsignedAttributes.Encode(o);
            }
            if (OptionalExtensions.IsPresent())
            {
                OptionalExtensions.SetTag(0xA3);
                OptionalExtensions.Encode(o);
            }
            e.Append(o.ToArray());
        }

        protected internal override int DecodeContent(byte [] e, int o)
		{
			// optional version
            if (o >= e.Length) return o;
            // An empty remainder returns before any child is read; otherwise the version is tried
            // first because it may be absent.
            if (PeekByte(e, o) == 0xA0)
            {
                o = ExplicitVersion.Decode(e, o);
            }
            else if (!ExplicitVersion.IsDecoded) ExplicitVersion.SetPresent(false);

            o = SignerIdentifier.Decode(e, o);
            if (!SignerIdentifier.IsDecoded) return o;

            o = DigestAlgorithm.Decode(e, o);
            if (!DigestAlgorithm.IsDecoded) return o;

            o = SignedAttributes.Decode(e, o);
            if (!SignedAttributes.IsDecoded) return o;

            o = SignatureValue.Decode(e, o);
            if (!SignatureValue.IsDecoded) return o;

            o = UnsignedAttributes.Decode(e, o);
            if (!UnsignedAttributes.IsDecoded) return o;

            o = SignatureKeyInfo.Decode(e, o);
            if (!SignatureKeyInfo.IsDecoded) return o;

			if (! signedAttributesChecked)
            {
                // If the input ends right after the key info, the call returns without
                // FinishDecode and without a presence decision, so a later call with more data can
                // still peek the tag.
                if (o >= e.Length) return o; CheckSignedAttributes(e, o);
            } // optional flag setting
            if (OptionalSignedAttributes.IsPresent()) o = OptionalSignedAttributes.Decode(e, o);

            if (!unsignedAttributesChecked)
            {
                if (o >= e.Length) return o; CheckUnsignedAttributes(e, o);
            } // optional flag setting
            if (OptionalUnsignedAttributes.IsPresent()) o = OptionalUnsignedAttributes.Decode(e, o);

            if (!extensionsChecked)
            {
                if (o >= e.Length) return o; CheckExtensions(e, o);
            } // optional flag setting
            if (OptionalExtensions.IsPresent()) o = OptionalExtensions.Decode(e, o);

            o = FinishDecode(e, o);

			return o;
		}

		/// <summary>
		/// Each check only sets presence on a matching tag and never clears it, so a field that is
		/// already marked present stays present.
		/// </summary>
		private void CheckSignedAttributes(byte [] e, int o) { if (PeekByte(e, o) == 0xA1) OptionalSignedAttributes.SetPresent(true); signedAttributesChecked = true; }
		private void CheckUnsignedAttributes(byte [] e, int o) { if (PeekByte(e, o) == 0xA2) OptionalUnsignedAttributes.SetPresent(true); unsignedAttributesChecked = true; }
        private void CheckExtensions(byte [] e, int o) { if (PeekByte(e, o) == 0xA3) OptionalExtensions.SetPresent(true); extensionsChecked = true; }
	} // closes class SignerInfo2

	/// <summary>
	/// Contains the signer data, the algorithm and the signature.
	/// </summary>
	internal class SignerInfoEntry : AsnElement	{
		
		/// <summary>
		/// When set, Encode writes these bytes as they are and ignores Signer, DigestAlgorithm and
		/// Signature.
		/// </summary>
		internal byte[] RawEncoding;
		internal SignerInfo2 Signer = new SignerInfo2();	// signer data
		internal AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();	// algorithm
		internal KeyUsageEncoder Signature = new KeyUsageEncoder();	// signature bits

        public SignerInfoEntry()
        {
            Tag = 0x30;
        }
        
        public override void Encode(Asn1Node e)
        {
			if (RawEncoding != null)
            {
                e.AppendRaw(RawEncoding);
				return;
			}
			
            Asn1Node o = new Asn1Node();
			Signer.Encode(o);
			DigestAlgorithm.Encode(o);
			Signature.Encode(o);
			
            o.Wrap(Tag);
			e.Append(o.ToArray());
		}

		protected internal override int DecodeContent(byte [] e, int o)
		{
			// Order is signer data, algorithm, then signature bits, and each incomplete child
			// stops the pass.
			o = Signer.Decode(e, o);
			if (!Signer.IsDecoded) return o;
			o = DigestAlgorithm.Decode(e, o);
			if (!DigestAlgorithm.IsDecoded) return o;
			o = Signature.Decode(e, o);
			if (!Signature.IsDecoded) return o;

			o = FinishDecode(e, o);

			return o;
		}
	} // closes class SignerInfoEntry

	/// <summary>
	/// Plain algorithm identifier.
	/// </summary>
	internal class PlainAlgorithmIdentifier : AlgorithmIdentifier
	{
		public PlainAlgorithmIdentifier() {}
	}

	/// <summary>
	/// Mask generation algorithm identifier, defaulting to SHA-1 as its hash.
	/// </summary>
	internal class MaskGenAlgorithmIdentifier : AlgorithmIdentifier	{
		 
		/// <summary>
		/// Installed as this identifier's Parameters, so encoding writes the mask generator's
		/// algorithm identifier in the parameters position.
		/// </summary>
		internal AlgorithmIdentifier3 MaskGenerator = new AlgorithmIdentifier3();

		public MaskGenAlgorithmIdentifier()
		{
			Algorithm.ObjectId = "1.2.840.113549.1.1.8";
			Parameters = MaskGenerator;
			// The inner hash identifier carries no parameters, so only its object identifier is
			// encoded.
			MaskGenerator.Parameters.SetPresent(false);
			MaskGenerator.Algorithm.ObjectId = "1.3.14.3.2.26";
		}
	}
}
