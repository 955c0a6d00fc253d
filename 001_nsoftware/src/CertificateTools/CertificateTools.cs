/*
 * Reassembles bytes that arrive at arbitrary offsets into one contiguous stream, and queues bytes
 * in chunks that are read from the front. SegmentWriter keeps out-of-order pieces in an
 * OrderedChain sorted by start offset. When a piece reaches the contiguous end, SegmentWriter
 * joins it with the pending pieces it meets.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Principal;
using Asn1Support;
namespace CertificateTools {
	internal class OrderedChain {
		public NodeList.Node FirstNode( ) {
			return list.GetHead( );
		}
		public NodeList.Node LastNode( ) {
			return list.GetTail( );
		}
		public bool IsEmpty( ) {
			return list.IsEmpty( );
		}
		/// <summary>
		/// Scans from the tail for the last node whose tag is below e and inserts after it, so the
		/// new node goes before any nodes with an equal key. With no smaller key, it becomes the
		/// head.
		/// </summary>
		public NodeList.Node InsertSorted( long e , object o ) {
			NodeList.Node @as = list.GetTail( );
			for ( ; @as != null ; @as = @as.prev ) {
				if ( ( long )@as.tag < e ) {
					break;
				}
			}
			NodeList.Node by = null;
			if ( @as == null ) {
				by = list.IsEmpty( ) ? list.AddLast( o ) : list.InsertBefore( list.GetHead( ) , o );
			} else {
				by = list.InsertAfter( @as , o );
			}
			by.tag = e;
			return by;
		}
		public object DetachNode( NodeList.Node e ) {
			return list.RemoveNode( e );
		}
		public void TruncateFrom( NodeList.Node e ) {
			list.RemoveBefore( e );
		}
		public void RemoveNode( NodeList.Node e ) {
			list.RemoveAfter( e );
		}
		public void InsertBefore( NodeList.Node e , NodeList.Node o ) {
			list.UnlinkNode( e , o );
		}
		public void Clear( ) {
			list.Clear( );
		}
		public ObjectList GetSource( ) {
			return list.ToList( );
		}
		private NodeList list = new NodeList( );
	}

	internal class ChunkedBuffer {
		private int length;
		public int GetLength( ) {
			return length;
		}
		/// <summary>
		/// Takes up to e bytes from the oldest chunks, advancing each chunk's offset and removing
		/// chunks that are fully read, and stops at a partly read chunk. Example: with chunks of 3
		/// and 5 bytes, Read(4) removes the first chunk, leaves the second at offset 1, and length
		/// drops from 8 to 4.
		/// </summary>
		public byte[ ] Read( int e ) {
			int o = e;
			buffer.Reset( );
			NodeList.Node @as = chunks.GetHead( );
			while ( o > 0 && @as != null ) {
				ChunkedBuffer.Chunk by = ( ChunkedBuffer.Chunk )@as.value;
				int ce = Math.Min( by.bytes.Length - by.offset , o );
				buffer.AppendRange( by.bytes , by.offset , by.offset + ce );
				by.offset += ce;
				o -= ce;
				if ( by.offset != by.bytes.Length ) {
					break;
				}
				NodeList.Node dn = @as;
				@as = @as.next;
				chunks.RemoveNode( dn );
			}
			length -= buffer.GetCount( );
			if ( buffer.GetRawBuffer( ).Length == e ) {
				return buffer.GetRawBuffer( );
			}
			return buffer.ToArray( );
		}
		public void Write( byte[ ] e , int o , int @as ) {
			ChunkedBuffer.Chunk by = new ChunkedBuffer.Chunk( );
			by.bytes = new byte[@as];
			// Copies the bytes, so later changes to e don't alter the queued chunk.
			ArrayUtil.Copy( e , o , by.bytes , 0 , @as );
			chunks.AddLast( by );
			length += @as;
		}
		private NodeList chunks = new NodeList( );
		private ByteBuffer2 buffer = new ByteBuffer2( );
		internal class Chunk {
			public byte[ ] bytes;
			public int offset;
		}
	}
	internal class SegmentWriter {
		/// <summary>
		/// End of the contiguous prefix assembled so far.
		/// </summary>
		private long totalLength;
		/// <summary>
		/// Bytes that the last WriteAt made contiguous; null unless that call returned 0.
		/// </summary>
		private byte[ ] data;
		private class Segment {
			public long start;
			public byte[ ] bytes;
			public Segment( long e , byte[ ] o ) {
				start = e;
				bytes = o;
			}
			public long GetEnd( ) {
				return start + ( bytes == null ? 0 : bytes.Length );
			}
		}
		public const int Skipped = -1;
		public const int Merged = 0;
		public const int Pending = 1;
		public long GetTotalLength( ) {
			return totalLength;
		}
		public byte[ ] GetData( ) {
			return data;
		}
		/// <summary>
		/// Returns -1, 0 or 1, matching Skipped, Merged and Pending.
		/// </summary>
		public int WriteAt( long e , byte[ ] o ) {
			data = null;
			long @as = e;
			long by = o.Length;
			// Data lying wholly inside the prefix is ignored.
			if ( @as + by <= totalLength ) {
				return -1;
			}
			SegmentWriter.Segment ce;
			// A piece that overlaps the prefix is trimmed to its new part: with totalLength 10,
			// WriteAt(8, 7 bytes) keeps the last 5 bytes at offset 10.
			if ( @as < totalLength ) {
				int dn = ( int )( totalLength - @as );
				by -= dn;
				o = StringUtil.SubArray( o , dn , ( int )by );
				@as = totalLength;
			}
			if ( @as == totalLength ) {
				// Takes the fast path only when no pending segment starts at or before the new
				// end. A segment starting exactly at the end is merged.
				if ( segments.IsEmpty( ) || ( ( SegmentWriter.Segment )segments.FirstNode( ).value ).start > @as + by ) {
					totalLength += by;
					data = o;
					return 0;
				}
				ByteBuffer2 @do = new ByteBuffer2( );
				@do.Append( o );
				long id = @as + by;
				NodeList.Node @if = segments.FirstNode( );
				// Each pending segment that contains the current end adds its remaining bytes.
				// Continuing the example, a pending 5-byte segment at 15 makes totalLength 20 and
				// data 10 bytes.
				for ( ; @if != null ; @if = @if.next ) {
					SegmentWriter.Segment @in = ( SegmentWriter.Segment )@if.value;
					if ( id < @in.start ) {
						break;
					}
					if ( id >= @in.start && id < @in.GetEnd( ) ) {
						int iq = ( int )( id - @in.start );
						@do.AppendRange( @in.bytes , iq , @in.bytes.Length );
						id = @in.GetEnd( );
					}
				}
				if ( @if != null ) {
					segments.TruncateFrom( @if );
				} else {
					segments.Clear( );
				}
				totalLength = id;
				data = @do.ToArray( );
				return 0;
			}
			// A piece that starts beyond the prefix waits in the chain until the gap is filled.
			ce = new SegmentWriter.Segment( @as , o );
			segments.InsertSorted( @as , ce );
			return 1;
		}
		public void Reset( ) {
			totalLength = 0L;
			segments.Clear( );
			data = null;
		}
		private OrderedChain segments = new OrderedChain( );
	}
}
