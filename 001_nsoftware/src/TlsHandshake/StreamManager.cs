/*
 * Tracks the streams of one QUIC connection, keyed by stream id, and hands out new ids per stream
 * type. OpenNextStream takes the next id for the requested type and passes it to CreateStream.
 * CreateStream opens a stream only while the count of open streams of that type is below the local
 * or remote limit chosen by IsBidiStreamAllowed. Removed or closed ids move to a list that
 * IsStreamClosed scans.
 */
using System.Collections;
using Common;

namespace TlsHandshake
{
    internal class StreamManager
    {
        /// <summary>
        /// One counter per stream type, indexed by the type value in the low two bits.
        /// </summary>
        private long[] nextStreamIndex = new long[4];
        private QuicConnection connection;
        private long bidiLimitLocal;
        private long uniLimitLocal;
        private long bidiLimitRemote;
        private long uniLimitRemote;
        private Hashtable streams = new Hashtable();
        /// <summary>
        /// Grows with every removal and is never pruned, so IsStreamClosed is a linear scan over
        /// all closed ids.
        /// </summary>
        private ObjectList closedStreams = new ObjectList();

        public StreamManager(QuicConnection connection)
        {
            this.connection = connection;
        }

        public QuicStream OpenNextStream(bool bidirectional, bool clientInitiated)
        {
            long streamId = NextStreamId(bidirectional, clientInitiated);
            return CreateStream(streamId);
        }

        public QuicStream CreateStream(long streamId)
        {
            // Returns null when the type's limit is reached; since every limit starts at 0, no
            // stream opens until the matching setter is called.
            if (CanOpenStream(streamId))
            {
                QuicStream stream = new QuicStream(connection, streamId);
                NetworkHelpers.SyncSet(streams, streamId, stream);
                return stream;
            }
            return null;
        }

        public QuicStream FindStream(long streamId)
        {
            return (QuicStream)NetworkHelpers.SyncGet(streams, streamId);
        }

        public Hashtable GetStreams()
        {
            return streams;
        }

        public void RemoveStream(long streamId)
        {
            streams.Remove(streamId);
            closedStreams.Add(streamId);
        }

        public void CloseAllStreams()
        {
            // Records every open id as closed before clearing, so later IsStreamClosed calls still
            // report them.
            IEnumerator enumerator = NetworkHelpers.GetKeysEnumerator(streams);
            while (enumerator.MoveNext())
            {
                closedStreams.Add((long)enumerator.Current);
            }
            streams.Clear();
        }

        public bool IsStreamClosed(long streamId)
        {
            for (int i = 0; i < closedStreams.Count; i++)
            {
                if ((long)closedStreams[i] == streamId)
                {
                    return true;
                }
            }
            return false;
        }

        public long GetBidiLimitLocal()
        {
            return bidiLimitLocal;
        }

        public void SetBidiLimitLocal(long limit)
        {
            bidiLimitLocal = limit;
        }

        public long GetUniLimitLocal()
        {
            return uniLimitLocal;
        }

        public void SetUniLimitLocal(long limit)
        {
            uniLimitLocal = limit;
        }

        public long GetBidiLimitRemote()
        {
            return bidiLimitRemote;
        }

        public void SetBidiLimitRemote(long limit)
        {
            bidiLimitRemote = limit;
        }

        public long GetUniLimitRemote()
        {
            return uniLimitRemote;
        }

        public void SetUniLimitRemote(long limit)
        {
            uniLimitRemote = limit;
        }

        private bool CanOpenStream(long streamId)
        {
            int type = (int)(streamId & 3L);
            // Counts only currently open streams of this type; ids already removed do not count
            // against the limit.
            int count = CountStreams(type);
            long limit = 0L;
            // For each type, IsBidiStreamAllowed selects the remote or the local limit, and types
            // 0 and 2 take the opposite choice from types 1 and 3.
            if (type == 0)
            {
                limit = (connection.IsBidiStreamAllowed() ? GetBidiLimitRemote() : GetBidiLimitLocal());
            }
            else if (type == 1)
            {
                limit = (connection.IsBidiStreamAllowed() ? GetBidiLimitLocal() : GetBidiLimitRemote());
            }
            else if (type == 2)
            {
                limit = (connection.IsBidiStreamAllowed() ? GetUniLimitRemote() : GetUniLimitLocal());
            }
            else if (type == 3)
            {
                limit = (connection.IsBidiStreamAllowed() ? GetUniLimitLocal() : GetUniLimitRemote());
            }
            // For example, with a limit of 3 and two open streams of this type, 2 < 3 allows one
            // more.
            return (long)count < limit;
        }

        private int CountStreams(int type)
        {
            int count = 0;
            IEnumerator enumerator = NetworkHelpers.GetKeysEnumerator(streams);
            while (enumerator.MoveNext())
            {
                if (((long)enumerator.Current & 3L) == type)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Each stream type has its own index. For example, index 3 as a
        /// server-initiated unidirectional stream gives (3 &lt;&lt; 2) + 1 + 2 = 15.
        /// </summary>
        private long NextStreamId(bool bidirectional, bool clientInitiated)
        {
            // The slot index equals the type value. A server-initiated bidirectional stream reads
            // slot 1; with index 2 this gives (2 << 2) + 1 = 9.
            long streamId = (nextStreamIndex[(clientInitiated ? 0 : 1) + (bidirectional ? 0 : 2)] << 2) & long.MaxValue;
            if (!clientInitiated)
            {
                streamId += 1L;
            }
            if (!bidirectional)
            {
                streamId += 2L;
            }
            // The low bits of the finished id select the same slot the index came from, so only
            // this type's counter advances.
            nextStreamIndex[streamId & 3] += 1L;
            return streamId;
        }
    }
}
