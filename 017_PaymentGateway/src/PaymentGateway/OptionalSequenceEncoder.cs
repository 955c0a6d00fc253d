/*
 * Encodes and decodes three child codecs in a fixed order: Prefix, Content, then OptionalTail,
 * which is handled only when OptionalTail.h() is true. Writing collects the children's output in a
 * scratch buffer and then passes it to the caller's buffer. Reading moves the index through each
 * child in turn. On the first read, readAttributeTag decides whether the tail is present.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace PaymentGateway
{
	internal sealed class OptionalSequenceEncoder : CodecBase
	{
		internal PrefixCodec Prefix = new PrefixCodec();
		internal ContentCodec Content = new ContentCodec();
		internal TrailerCodec OptionalTail = new TrailerCodec();		
		private bool readFirstNodes_ = false;

		public OptionalSequenceEncoder()
		{
			j = 0x30;
		}

		/// <summary>
		///   <para>Convert to the ASN.1 encoding.</para>
		/// </summary>
		public override void WriteTo(EncodeBuffer hToSend)
		{
			// The children go into a private buffer, so G(j) runs only after all child bytes are
			// written. The write order must match the order ReadFrom expects.
			EncodeBuffer h = new EncodeBuffer();
			Prefix.WriteTo(h);

			Content.WriteTo(h);
		
			if (OptionalTail.h())
				OptionalTail.WriteTo(h);

			h.G(j);

			hToSend.F(h.Tw());
		}

		protected internal override int ReadFrom(byte[] buffer, int index)
		{
			// Each child returns the next index. When a child's aaw is false, the method returns
			// the index it has reached and skips the later children and f.
			index = Prefix.n(buffer, index);

			if (!Prefix.aaw)
			{
				return index;
			}

			index = Content.n(buffer, index);

			if (!Content.aaw)
			{
				return index;
			}

			if (!readFirstNodes_)
			{
				if (index < buffer.Length)
					readAttributeTag(buffer, index); //check first child.
				else
					return index;				
			}

			if (OptionalTail.h())
				index = OptionalTail.n(buffer, index);			

			index = f(buffer, index);

			return index;
		}

		private void readAttributeTag(byte[] buffer, int index)
		{
			// The flag passed to T is true only when t returns 2 at the position after Content.
			OptionalTail.T(t(buffer, index) == 2);
			readFirstNodes_ = true;
		}
	}
}
