/*
 * Keeps the streams of one connection. It allocates stream ids per type, creates QuicStream
 * objects only while the open count for that type is below the matching limit, and records the ids
 * of removed or closed streams for IsStreamClosed.
 */
namespace CertificateTools {
	internal class StreamManager {
		long[] nextStreamIndex = new long[4];

		QuicConnection connection;

		System.Collections.Hashtable streams = new System.Collections.Hashtable();

		Asn1Support.ObjectList closedStreamIds = new Asn1Support.ObjectList();

		long remoteBidiLimit = 0;

		long remoteUniLimit = 0;

		long localBidiLimit = 0;

		long localUniLimit = 0;

		public StreamManager(QuicConnection e) {
			this.connection = e;
		}

		/// <summary>
		/// The id counter advances before the limit check, so an id is used up even when
		/// CreateStream returns null.
		/// </summary>
		public QuicStream OpenStream(bool e, bool o) {
			long @as = NextStreamId(e, o);
			return CreateStream(@as);
		}

		public QuicStream CreateStream(long e) {
			if (!CanOpenStream(e)) {
				return null;
			}
			QuicStream o = new QuicStream(connection, e);
			ThreadWaiter._oFI(streams, e, o);
			return o;
		}

		public QuicStream GetStream(long e) {
			return (QuicStream)ThreadWaiter._d4g(streams, e);
		}

		public System.Collections.Hashtable GetStreams() {
			return streams;
		}

		public void RemoveStream(long e) {
			streams.Remove(e);
			closedStreamIds.Add(e);
		}

		public void CloseAllStreams() {
			System.Collections.IEnumerator e = ThreadWaiter._eqD(streams);
			while (e.MoveNext()) {
				closedStreamIds.Add((long)e.Current);
			}
			streams.Clear();
		}

		public bool IsStreamClosed(long e) {
			for (int o=0; o < closedStreamIds.Count; o++) {
				if ((long)closedStreamIds[o] == e) {
					return true;
				}
			}
			return false;
		}

		public long GetRemoteBidiLimit() {
			return remoteBidiLimit;
		}

		public void SetRemoteBidiLimit(long e) {
			this.remoteBidiLimit = e;
		}

		public long GetRemoteUniLimit() {
			return remoteUniLimit;
		}

		public void SetRemoteUniLimit(long e) {
			this.remoteUniLimit = e;
		}

		public long GetLocalBidiLimit() {
			return localBidiLimit;
		}

		public void SetLocalBidiLimit(long e) {
			this.localBidiLimit = e;
		}

		public long GetLocalUniLimit() {
			return localUniLimit;
		}

		public void SetLocalUniLimit(long e) {
			this.localUniLimit = e;
		}

		/// <summary>
		/// Streams this endpoint starts (types 0 and 2 for a client, 1 and 3 for a server) are
		/// checked against the local limits, and peer-started ones against the remote limits. Only
		/// streams still in the table are counted, and while the limits stay at 0 no stream opens.
		/// </summary>
		bool CanOpenStream(long e) {
			int o = (int)(e & 3L);
			int by = CountStreams(o);
			long @as = 0;
			if (o == 0) {
				@as = (connection.IsClient() ? GetLocalBidiLimit() : GetRemoteBidiLimit());
			} else if (o == 1) {
				@as = (connection.IsClient() ? GetRemoteBidiLimit() : GetLocalBidiLimit());
			} else if (o == 2) {
				@as = (connection.IsClient() ? GetLocalUniLimit() : GetRemoteUniLimit());
			} else {
				@as = (connection.IsClient() ? GetRemoteUniLimit() : GetLocalUniLimit());
			}
			return by < @as;
		}

		int CountStreams(int e) {
			int o = 0;
			System.Collections.IEnumerator @as = ThreadWaiter._eqD(streams);
			while (@as.MoveNext()) {
				if (((long)@as.Current & 3L) == e) {
					o++;
				}
			}
			return o;
		}

		/// <summary>
		/// e selects bidirectional and o client-initiated. The per-type counter shifted left by two
		/// plus the type bits gives the id: counter 2 for a client unidirectional stream gives 8 +
		/// 2 = 10. That same counter is then incremented, and the mask clears the sign bit.
		/// </summary>
		long NextStreamId(bool e, bool o) {
			long @as = (this.nextStreamIndex[(o ? 0 : 1) + (e ? 0 : 2)] << 2) & long.MaxValue;
			if (!o) {
				@as++;
			}
			if (!e) {
				@as += 2;
			}
			this.nextStreamIndex[@as & 3]++;
			return @as;
		}
	}
}
