/*
 * Encodes and decodes a header, a body and a nested OptionalSequenceEncoder trailer in that order.
 * The trailer is written or read only when Trailer.h() is true. Like OptionalSequenceEncoder, it
 * writes its children into a scratch buffer and stops reading at the first child whose aaw is
 * false.
 */
using System.Security.Cryptography.X509Certificates;
namespace PaymentGateway
{
	internal sealed class SequenceEncoder :  CodecBase
	{		
		internal HeaderCodec Header = new HeaderCodec();
		internal BodyCodec Body = new BodyCodec();
		internal OptionalSequenceEncoder Trailer = new OptionalSequenceEncoder();			
		private bool readFirstNodes_ = false;

		public SequenceEncoder()
		{	
			j = (byte) 48;
		}

			public override void WriteTo(EncodeBuffer hToSend)
			{				
				EncodeBuffer h = new EncodeBuffer();
                Header.WriteTo(h);
				Body.WriteTo(h);

				if (Trailer.h())
					Trailer.WriteTo(h);

				h.G(j);

				hToSend.F(h.Tw());
			}

			protected internal override int ReadFrom(byte[] buffer, int index)
			{
				index = Header.n(buffer, index);

				if (!Header.aaw)
				{
					return index;
				}

				index = Body.n(buffer, index);

				if (!Body.aaw)
				{
					return index;
				}


                // This check runs once per instance. After the first call readFirstNodes_ stays
                // true, so the trailer decision is reused. If body ends the buffer, the method
                // returns before the trailer and f.
                if (!readFirstNodes_)
                {
                    if (index < buffer.Length)
                        readAttributeTag(buffer, index); //check first child.
                    else
                        return index;
                }

				if (Trailer.h())
					index = Trailer.n(buffer, index);


				index = f(buffer, index);

				return index;
			}

		private void readAttributeTag(byte[] buffer, int index)
		{
			// Only the value 0x30 sets the trailer flag. Any other value leaves it unchanged
			// rather than clearing it.
			if (t(buffer, index) == 0x30)
			{
				Trailer.T(true);
			}				

			readFirstNodes_ = true;
		}
	}
}
