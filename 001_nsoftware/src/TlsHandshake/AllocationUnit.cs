/*
 * Defines ASN.1 elements for an enveloped-data structure: thin subclasses that reuse a base
 * element's behavior, a recipient entry with its SET container, the encrypted content info, and
 * enveloped content with an attributed variant. Each composite Encode writes its children into a
 * scratch Asn1Node, wraps them in its own tag and appends the bytes to the caller's node. Each
 * DecodeContent decodes its children in declared order and returns the current offset as soon as a
 * child is incomplete, so the call can be repeated when more data arrives. FinishDecode runs only
 * after every required child is complete.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Common;
namespace TlsHandshake
{
	/// <summary>
	/// Hash algorithm identifier.
	/// </summary>
	internal class HashAlgorithmIdentifier : AlgorithmIdentifier
	{
		public HashAlgorithmIdentifier() {}
	}

	/// <summary>
	/// Key algorithm identifier.
	/// </summary>
	internal class KeyAlgorithmIdentifier : AlgorithmIdentifier
	{
		public KeyAlgorithmIdentifier() {}
	}

	/// <summary>
	/// Value element without a preset tag.
	/// </summary>
	internal class NullAlgorithmParameters : SubjectKeyIdentifier
	{
		public NullAlgorithmParameters()
		{
		}
	}

	/// <summary>
	/// Integer value element.
	/// </summary>
	internal class NullValue : CertificateVersion
	{
		public NullValue() {}
	} // closes class NullValue

	/// <summary>
	/// Context-specific primitive value.
	/// </summary>
	internal class ContextSpecificParameters : SubjectKeyIdentifier
	{
		public ContextSpecificParameters()
		{
			// 0x80 is the context-specific class with the primitive form and tag number 0.
			Tag = 0x80;
		}
	}

	/// <summary>
	/// Recipient entry whose identifier form is selected by a leading value.
	/// </summary>
	internal class RelativeDistinguishedName : AsnElement
	{
		/// <summary>
		/// The selector's integer value decides which alternative follows. A value of 0 selects
		/// ZeroTagValue and 2 selects TwoTagValue; any other value writes and reads neither
		/// alternative.
		/// </summary>
		internal NullValue ValueSelector = new NullValue();
		internal IssuerAndSerial ZeroTagValue = new IssuerAndSerial();
		internal ContextSpecificParameters TwoTagValue = new ContextSpecificParameters();
		internal HashAlgorithmIdentifier TypeIdentifier = new HashAlgorithmIdentifier();
		internal NullAlgorithmParameters ValueParameters = new NullAlgorithmParameters();

		public RelativeDistinguishedName()
		{
			Tag = 0x30;
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            ValueSelector.Encode(o);
            // serialize the value
            if (ValueSelector.IntValue == 0) ZeroTagValue.Encode(o);
            else if (ValueSelector.IntValue == 2) TwoTagValue.Encode(o);
            // The type identifier and value parameters are written after the optional alternative,
            // whatever value the selector holds.
            TypeIdentifier.Encode(o);
            ValueParameters.Encode(o);
            o.Wrap(Tag);
            e.Append(o.ToArray());
        }

        protected internal override int DecodeContent(byte[] e, int o)
        {
            o = ValueSelector.Decode(e, o);
            if (!ValueSelector.IsDecoded) return o;
            // Decoding mirrors Encode. The alternative to decode depends on the selector, so the
            // selector must be decoded first; an incomplete selector stops the pass.
            if (ValueSelector.IntValue == 0)
            {
                o = ZeroTagValue.Decode(e, o);
                if (!ZeroTagValue.IsDecoded) return o;
            }
            else if (ValueSelector.IntValue == 2)
            {
                o = TwoTagValue.Decode(e, o);
                if (!TwoTagValue.IsDecoded) return o;
            }
            o = TypeIdentifier.Decode(e, o);
            if (!TypeIdentifier.IsDecoded) return o;
            o = ValueParameters.Decode(e, o);
            if (!ValueParameters.IsDecoded) return o;

            o = FinishDecode(e, o);

            return o;
        }
    }

	/// <summary>
	/// Object identifier element.
	/// </summary>
	internal class EmptySequence : ObjectIdentifier2 {
		public EmptySequence()
		{
		}
	} // closes class EmptySequence

	/// <summary>
	/// Represents a SET of RelativeDistinguishedName entries.
	/// </summary>
	internal class RdnSequence : Asn1Collection
	{
		public RdnSequence()
		{
			// 0x31 is the SET tag.
			Tag = 0x31;
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            for (int i = 0; i < Elements.Count; i++)
            {
                // Any member that is not a RelativeDistinguishedName raises error 222. Nothing
                // reaches the caller's node in that case, because the scratch node is appended
                // only after the loop.
                if (!(Elements[i] is RelativeDistinguishedName)) throw new MailException(222, "Type validation error in RDNSequence.");
                ((RelativeDistinguishedName)Elements[i]).Encode(o);
            }
            o.Wrap(Tag);
            e.Append(o.ToArray());
        }

        /// <summary>
        /// Supplies RelativeDistinguishedName as the item type the collection creates.
        /// </summary>
        protected internal override AsnElement CreateItem() { return new RelativeDistinguishedName(); }
    } // closes class RdnSequence

	/// <summary>
	/// Contains an encrypted content info structure.
	/// </summary>
	internal class EncryptedContentInfo : AsnElement	{

		/// <summary>
		/// The content tag depends on the constructor: 0x80 when the content is kept in memory, and
		/// 0xA0 when it is streamed to an IDataWriter.
		/// </summary>
		internal BerOctetStream Content;
		internal EmptySequence Version = new EmptySequence();
		internal KeyAlgorithmIdentifier Algorithm = new KeyAlgorithmIdentifier();

		public EncryptedContentInfo()	{
			Tag = 0x30;
			Content = new BerOctetStream();
			Content.SetTag( 0x80);
		}

		/// <summary>
		/// Hands the writer to the content element, so decoded content is written to the writer
		/// instead of being accumulated in the element's value.
		/// </summary>
		public EncryptedContentInfo(IDataWriter dbh)	{
			Tag = 0x30;
			Content = new BerOctetStream( dbh);
			Content.SetTag(0xA0);
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            Version.Encode(o);
            Algorithm.Encode(o);
            Content.Encode(o);
            o.Wrap(Tag);
            e.Append(o.ToArray());
        }

        protected internal override int DecodeContent(byte[] e, int o)
        {
            // The order is fixed as version, algorithm, then content, and each step stops the pass
            // while its child is incomplete.
            o = Version.Decode(e, o);
            if (!Version.IsDecoded) return o;
            o = Algorithm.Decode(e, o);
            if (!Algorithm.IsDecoded) return o;
            o = Content.Decode(e, o);
            if (!Content.IsDecoded) return o;

            o = FinishDecode(e, o);

            return o;
        }
    } // class EncryptedContentInfo

	/// <summary>
	/// Represents enveloped data content.
	/// </summary>
	internal class EnvelopedDataContent : AsnElement	{
		internal EncryptedContentInfo EncryptedContent;
		internal NullValue Version = new NullValue();
		/// <summary>
		/// Holds recipient entries, which decode as RelativeDistinguishedName instances.
		/// </summary>
		internal RdnSequence RecipientSet = new RdnSequence();

		public EnvelopedDataContent() {
			Tag = 0x30;
			EncryptedContent = new EncryptedContentInfo();
		}

		/// <summary>
		/// Streaming variant: the writer passes through to the encrypted content's octet stream.
		/// </summary>
		public EnvelopedDataContent(IDataWriter dbh) {
			Tag = 0x30;
			EncryptedContent = new EncryptedContentInfo(dbh);
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            Version.Encode(o);
            RecipientSet.Encode(o);
            EncryptedContent.Encode(o);
            o.Wrap(Tag);
            e.Append(o.ToArray());
        }

        protected internal override int DecodeContent(byte[] e, int o)
        {
            o = Version.Decode(e, o);
            if (!Version.IsDecoded) return o;
            o = RecipientSet.Decode(e, o);
            if (!RecipientSet.IsDecoded) return o;
            o = EncryptedContent.Decode(e, o);
            if (!EncryptedContent.IsDecoded) return o;

            o = FinishDecode(e, o);

            return o;
        }
    } // closes class EnvelopedDataContent

	/// <summary>
	/// Enveloped data content extended with optional [1] and [2] attributes and a signature.
	/// </summary>
	internal class SignedDataWithAttributes : EnvelopedDataContent
	{
		/// <summary>
		/// Each flag is set once the tag at its position has been peeked; resumed calls reuse the
		/// stored presence decision instead of peeking again.
		/// </summary>
		private bool firstTagChecked;
		private bool secondTagChecked;
		internal SignatureData UnprotectedAttributes = new SignatureData();
		internal SubjectKeyIdentifier Signature = new SubjectKeyIdentifier();
		internal AttributeValue TrailingAttributes = new AttributeValue();

		public SignedDataWithAttributes()
		{
			// Both optional fields start absent with fixed constructed context tags [1] and [2].
			// Their presence is decided during decoding by peeking the next tag byte.
			UnprotectedAttributes.SetPresent(false);
			UnprotectedAttributes.Tag = 0xA1;
			TrailingAttributes.SetPresent(false);
			TrailingAttributes.Tag = 0xA2;
		}

		public SignedDataWithAttributes(IDataWriter dbh)	: base( dbh)
		{
			UnprotectedAttributes.SetPresent(false);
			UnprotectedAttributes.Tag = 0xA1;
			TrailingAttributes.SetPresent(false);
			TrailingAttributes.Tag = 0xA2;
		}

        public override void Encode(Asn1Node e)
        {
            Asn1Node o = new Asn1Node();
            Version.Encode(o);
            RecipientSet.Encode(o);
            EncryptedContent.Encode(o);
            if (UnprotectedAttributes.IsPresent())
            {
                // The tag is set again before writing, so the field is always emitted as [1].
                UnprotectedAttributes.SetTag(0xA1);
                UnprotectedAttributes.Encode(o);
            }
            Signature.Encode(o);
            if (TrailingAttributes.IsPresent())
            {
                TrailingAttributes.SetTag(0xA2);
                TrailingAttributes.Encode(o);
            }
            o.Wrap(Tag);
            e.Append(o.ToArray());
        }

        protected internal override int DecodeContent(byte[] e, int o)
        {
            // deserialize the version
            o = Version.Decode(e, o);
            if (!Version.IsDecoded)
                return o;

            // deserialize the recipient set
            o = RecipientSet.Decode(e, o);
            if (!RecipientSet.IsDecoded)
                return o;

            // deserialize the encrypted content
            o = EncryptedContent.Decode(e, o);
            if (!EncryptedContent.IsDecoded)
                return o;

            // we know where the start of this field is
            if (!firstTagChecked)
            {
                // we're already at the end of the buffer, skip this one
                if (o >= e.Length)
                    return o;

                // Peeks one byte: 0xA1 marks the unprotected attributes present, and any other
                // byte marks them absent.
                CheckFirstTag(e, o);
            }

            // are there [1] attributes?
            if (UnprotectedAttributes.IsPresent())
            {
                o = UnprotectedAttributes.Decode(e, o);
                if (!UnprotectedAttributes.IsDecoded)
                    return o;
            }

            // deserialize the signature
            o = Signature.Decode(e, o);
            if (!Signature.IsDecoded)
                return o;

            // When no bytes remain after the signature, the [2] check is skipped and
            // TrailingAttributes keeps its current presence flag before FinishDecode runs.
            if (o < e.Length)
            {
                if (!secondTagChecked)
                    CheckSecondTag(e, o);

                // are there [2] attributes?
                if (TrailingAttributes.IsPresent())
                {
                    o = TrailingAttributes.Decode(e, o);
                    if (!TrailingAttributes.IsDecoded)
                        return o;
                }
            }

            o = FinishDecode(e, o);

            return o;
        }



        /// <summary>
        /// Sets presence from the tag byte at o and records that the check has run, so that a
        /// resumed decode does not evaluate the same byte again.
        /// </summary>
        protected internal void CheckFirstTag(byte[] e, int o)
        {
            if (PeekByte(e, o) == 0xA1)
                UnprotectedAttributes.SetPresent(true);
            else
                UnprotectedAttributes.SetPresent(false);

            firstTagChecked = true;
        }

        protected internal void CheckSecondTag(byte[] e, int o)
        {
            if (PeekByte(e, o) == 0xA2)
                TrailingAttributes.SetPresent(true);
            else
                TrailingAttributes.SetPresent(false);

            secondTagChecked = true;
        }
    }
}
