using System;

using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace TlsHandshake {
	/// <summary>
	/// Octet string content that may be BER segmented and may be streamed to a consumer.
	/// </summary>
	internal class BerOctetStream : SubjectKeyIdentifier
	{
		internal HandshakeBase Canceler; //Source of the cancellation token passed to the consumer.
		internal IDataWriter Consumer; //External consumer of the content.
		/// <summary>
		/// The state persists across calls. A call that runs out of input resumes at the same
		/// nesting level on the next call.
		/// </summary>
		private int state;
		/// <summary>
		/// Set when the content starts directly with an octet string rather than a [0] wrapper. The
		/// end of that string's segments then ends the whole decode.
		/// </summary>
		private bool segmented;
		private AsnParser parser;
		private const int zasn1_DER_ETD_Content = 0;
		private const int zasn1_DER_ETD_1stLevel = 1;
		private const int zasn1_DER_ETD_2ndLevel = 2;
		private const int zasn1_DER_ETD_3rdLevel = 3;
		private const int zasn1_DER_ETD_Segments = 4;


		public void SetCanceler( HandshakeBase cancelToken)
		{
			Canceler = cancelToken;
		}

		public System.Threading.CancellationToken GetCancellationToken()
		{
			HandshakeBase localCancelToken = Canceler;
			// Without a canceler, consumer writes get a token that never cancels.
			if (localCancelToken == null) return System.Threading.CancellationToken.None;
			return localCancelToken.GetCancellationToken();
		}

		public BerOctetStream()
		{
			Tag = 0x04;
		}

		public BerOctetStream(IDataWriter dbh)
		{
			Tag = 0x04;
			Consumer = dbh; //when set, content is written to the consumer instead of being kept in memory.

			// A consumer that is also a HandshakeBase supplies the cancellation token for its own
			// writes.
			if ((object)dbh is HandshakeBase) SetCanceler((HandshakeBase)(object)dbh);
		}

		// sends ourself (as an OCTETSTRING) to the output stream
		public override void Encode( Asn1Node e)
		{
			// Empty content is written with the constructed bit set, so tag 0x04 becomes 0x24.
			if (Value.Length == 0) {
				Asn1Node dm = new Asn1Node();
				dm.AppendEmptyValue( false);
				dm.Wrap(Tag | 0x20);
				e.Append(dm.ToArray());
				return;
			}

			base.Encode( e);
		}

		public override int Decode(byte [] bytes, int idx)
		{
			if (IsDecoded) return idx;
			
			// The parser object is kept between calls and reset to the new buffer and offset.
			if (parser == null) parser = new AsnParser(bytes, idx);
			else parser.Reset( bytes, idx);

			// The loop stops when the next element is incomplete. The returned position is where
			// the caller resumes.
			while (parser.HasCompleteElement())
			{
				switch (state)
				{
					case zasn1_DER_ETD_Content :
						// Only the low four bits are tested, so both 0x04 and 0x24 take the
						// segment branch.
						int enc = parser.PeekTag();
						if ( enc == 0xA0)
						{
							state = zasn1_DER_ETD_1stLevel;
						}
						else if ((enc & 0x0F) == 0x04) // octet string, possibly constructed
						{
							state = zasn1_DER_ETD_Segments;
							segmented = true;
						}
						else if (enc == 0x80) // primitive context-specific content
						{
							byte [] widget = parser.ReadValue();
							if (widget == null) return parser.Position(); // could not locate valid octets in the response.
							
							// With a consumer, each chunk is written out and the call blocks until
							// the write finishes. Otherwise chunks accumulate in Value in order.
							if (Consumer != null)
								Common.SyncExtensions.WaitSync(Consumer.WriteBuffer(widget, 0, widget.Length, GetCancellationToken()));
							else
								AppendValue(widget, 0, widget.Length);
							
							IsDecoded = true;
							return parser.Position();
						}
						else throw new MailException(446,"invalid Data");
						
						break;
					// The wrapper is entered without checking its tag. The next state walks its
					// children.
					case 	zasn1_DER_ETD_1stLevel :
						int enc1 = parser.PeekTag();
						parser.BeginElement( enc1);
						state = zasn1_DER_ETD_2ndLevel;
						break;
						
					case 	zasn1_DER_ETD_2ndLevel :
						// Primitive children are content chunks passed on in order. A constructed
						// child opens one level of nested segments.
						if (parser.HasMoreChildren())
						{
							int enc3 = parser.PeekTag();
							if ((enc3 & 0x20) == 0x20) // constructed: nested segments follow
							{
								parser.BeginElement( enc3);
								state = zasn1_DER_ETD_3rdLevel;
							}
							else
							{
								byte [] widget = parser.ReadValue();
								if (widget == null) return parser.Position(); // could not locate valid octets in the response.
								if (Consumer != null)
									Common.SyncExtensions.WaitSync(Consumer.WriteBuffer(widget, 0, widget.Length, GetCancellationToken()));
								else
									AppendValue(widget, 0, widget.Length);

							}
						}
						else
						{
							parser.EndElement(); // accept the end of content area
							IsDecoded = true;
							return parser.Position();
						}
						
						break;
						
					case 	zasn1_DER_ETD_3rdLevel :
						if (parser.HasMoreChildren())
						{
							int enc4 = parser.PeekTag();
							if ((enc4 & 0x20) == 0x20) // no deeper nesting is allowed
							{
								throw new MailException(446,"Failed to ASN.1 decode Data");
							}
							else
							{
								byte [] widget = parser.ReadValue();
								if (widget == null) return parser.Position(); // could not locate valid octets in the response.
								if (Consumer != null)
									Common.SyncExtensions.WaitSync(Consumer.WriteBuffer(widget, 0, widget.Length, GetCancellationToken()));
								else
									AppendValue(widget, 0, widget.Length);

							}
						}
						else 
						{ 
							parser.EndElement(); // accept the end of content area
							// Without a [0] wrapper there is no outer level to go back to, so the
							// end of the constructed string completes the content.
							if (segmented)
							{
								IsDecoded = true;
								return parser.Position();
							}
							
							state = zasn1_DER_ETD_2ndLevel;
						}
						break;
						
					case 	zasn1_DER_ETD_Segments :
						int enc2 = parser.PeekTag();
						if ((enc2 & 0x20) == 0x20) // constructed: segments follow
						{
							parser.BeginElement( enc2);
							state = zasn1_DER_ETD_3rdLevel;
						}
						else
						{
							// A primitive octet string is the whole content in one chunk.
							byte [] widget = parser.ReadValue();
							if (widget == null) return parser.Position(); // could not locate valid octets in the response.
							if (Consumer != null)
								Common.SyncExtensions.WaitSync(Consumer.WriteBuffer(widget, 0, widget.Length, GetCancellationToken()));
							else
								AppendValue(widget, 0, widget.Length);

							IsDecoded = true;
							return parser.Position();
						}
						break;
				} // switch
			} // while
			// Input ran out mid-structure. IsDecoded stays false and the state is kept for the
			// next call.
			return parser.Position();
		}
	} // class BerOctetStream

	/// <summary>
	/// Compressed Data type
	/// </summary>
	internal class CompressedDataStream : SubjectKeyIdentifier
	{
		internal HandshakeBase Canceler; //Source of the cancellation token passed to the consumer.
		internal IDataWriter Consumer; //External consumer of the content.
		internal int BytesWritten;
		/// <summary>
		/// -2 means the tag and length have not been read yet. -1 selects the end-of-contents loop
		/// below.
		/// </summary>
		private long declaredLength = -2L;
		private long bytesConsumed = 0;
		public void SetCanceler( HandshakeBase cancelToken)
		{
			Canceler = cancelToken;
		}

		public System.Threading.CancellationToken GetCancellationToken()
		{
			HandshakeBase localCancelToken = Canceler;
			if (localCancelToken == null) return System.Threading.CancellationToken.None;
			return localCancelToken.GetCancellationToken();
		}

		public CompressedDataStream() {
			Tag = 0x04;
		}

		public CompressedDataStream(IDataWriter dbh) {
			Tag = 0x04;
			Consumer = dbh;
			BytesWritten = 0;

			if ((object)dbh is HandshakeBase) SetCanceler((HandshakeBase)(object)dbh);
		}

		public override int Decode(byte [] bytes, int idx)
		{
			if (IsDecoded) return idx;
			// A fresh parser is created per call. Progress lives in declaredLength and
			// bytesConsumed.
			AsnParser parser = new AsnParser(bytes, idx);

			// read the length once
			if (declaredLength == -2L)
			{
				try 
				{ 
					parser.ReadTag(); 
					declaredLength = parser.ReadLength();
				}
				catch (System.Exception) 
				{
					// The header is incomplete, so nothing is consumed and the caller retries from
					// the same offset.
					return idx;
				}
			}

			if (declaredLength == -1) {
				while ( ! parser.IsEndOfContents())
				{
					byte [] chunk;
					try 
					{
						// idx marks the start of each chunk. A failed read returns that start, so
						// the chunk is read again on the next call, while chunks already written
						// are not repeated.
						idx = parser.Position();
						chunk = parser.ReadValue();
						if (chunk == null) return idx;
					}
					catch (System.Exception)
					{
						return idx;
					}
					Common.SyncExtensions.WaitSync(Consumer.WriteBuffer(chunk, 0, chunk.Length, GetCancellationToken()));
					BytesWritten += chunk.Length;
				}

				IsDecoded = true;
				// The +2 steps over the two zero bytes of the end-of-contents marker.
				return parser.Position() + 2;
			}
			
			while ( bytesConsumed < declaredLength)
			{
				byte [] chunk;
				try 
				{
					idx = parser.Position();
					chunk = parser.ReadValue();
					if (chunk == null) return idx;
					// The declared length covers whole encoded chunks, so header bytes count too.
					// A 100-byte chunk with a 2-byte header adds 102.
					bytesConsumed += (parser.Position() - idx); // the advancement of the reader over the byte array 
				}
				catch (System.Exception)
				{
					return idx;
				}
				Common.SyncExtensions.WaitSync(Consumer.WriteBuffer(chunk, 0, chunk.Length, GetCancellationToken()));
				BytesWritten += chunk.Length;
			}
			
			IsDecoded = true;
			return parser.Position();
		}

		public override void Encode(Asn1Node e)
		{	
			// Only decoding is supported; encoding always throws.
			throw new MailException(702,"CompressedDataContent.append() is not supported.");
		}
	}
}
