/*
 * Tracks the local and remote QUIC connection IDs for one connection. The constructor creates a
 * random 8-byte ID for each side and also places each one in its list. UpdateRemoteConnectionId
 * swaps the active remote ID in place and remembers the old bytes. AddRemoteConnectionId and
 * RetireRemoteConnectionIds keep the list of issued remote IDs in sequence-number order and age
 * it.
 */
using Asn1Support;

namespace CertificateTools {	
	/// <summary>
	/// Management Connection ID Info (QUIC Transport RFC 9000 )
	/// </summary>
	internal class ConnectionIdSet {
		private ConnectionIdEntry localId;
		private ConnectionIdEntry remoteId;
		private long retirePriorTo;
		private ObjectList localIds = new ObjectList();
		private ObjectList remoteIds = new ObjectList();
		private byte[] previousRemoteId = ByteConstants.Empty;
		public ConnectionIdSet() {
			this.localId = NewConnectionId();
			this.remoteId = NewConnectionId();
			this.localIds.Add(localId);
			this.remoteIds.Add(remoteId);
		}

		public byte[] LocalConnectionId() {
			return this.localId.Bytes;
		}

		public byte[] RemoteConnectionId() {
			return this.remoteId.Bytes;
		}

		/// <summary>
		/// Get LocalSCID
		/// </summary>
		public byte[] CurrentLocalConnectionId() {
			return this.localId.Bytes;
		}

		public byte[] PreviousRemoteConnectionId() {
			return this.previousRemoteId;
		}

		public void UpdateRemoteConnectionId(byte[] connectionId) {
			if (ByteBuffer2.BytesEqual(connectionId, this.remoteId.Bytes))
				return;// no changed
			// Keeps the old bytes so PreviousRemoteConnectionId can return them. The entry object
			// itself is changed, so the same entry held in remoteIds sees the new bytes too.
			this.previousRemoteId = this.remoteId.Bytes;
			this.remoteId.Bytes = connectionId;			
		}

		public void AddRemoteConnectionId(byte[] connectionId, long sequenceNumber) {
			// Keeps remoteIds sorted by ascending sequence number by inserting before the first
			// larger one. For example, sequences 0, 2, 5 plus 3 gives 0, 2, 3, 5. An equal number
			// goes after the existing ones, and duplicates are not rejected.
			for (int i = 0; i < this.remoteIds.Count; i++) {
				if (((ConnectionIdEntry)this.remoteIds[ i ]).SequenceNumber > sequenceNumber) {
					this.remoteIds.Insert(new ConnectionIdEntry(connectionId, sequenceNumber), i);
					return;
				}
			}
			this.remoteIds.Add(new ConnectionIdEntry(connectionId, sequenceNumber));
		}

		public void RetireRemoteConnectionIds(long priorTo) {
			// A bound lower than one already applied is ignored, so the retire bound only moves
			// forward.
			if (priorTo < this.retirePriorTo) {
				return;
			}
			this.retirePriorTo = priorTo;
			// Marks every entry with a sequence number up to and including priorTo as retired.
			// Because the list is sorted, the loop can stop at the first larger one.
			for (int i = 0; i < this.remoteIds.Count; i++) {
				ConnectionIdEntry entry = (ConnectionIdEntry)this.remoteIds[ i ];
				if (entry.SequenceNumber > priorTo) {
					break;
				}
				entry.Status = ConnectionIdEntry.StatusRetired;
			}
		}

		private int IndexOfBytes(ObjectList list, byte[] connectionId) {
			for (int i = 0; i < list.Count; i++) {
				if (((ConnectionIdEntry)list[ i ]).MatchesBytes(connectionId))
					return i;
			}
			// -1 when no entry matches.
			return -1;
		}

		private int IndexOfSequenceNumber(ObjectList list, long sequenceNumber) {
			for (int i = 0; i < list.Count; i++) {
				if (((ConnectionIdEntry)list[ i ]).SequenceNumber == sequenceNumber) {
					return i;
				}
			}
			return -1;
		}

		private ConnectionIdEntry NewConnectionId() {
			return new ConnectionIdEntry(CryptoFacade.GetRandomBytes(8));
		}
	}
	internal class ConnectionIdEntry {
		/// <summary>
		/// A new entry's Status field defaults to 0, which is StatusNew.
		/// </summary>
		public const int StatusNew = 0;
		public const int StatusActive = 1;
		public const int StatusPending = 2;
		public const int StatusRetired = 3;

		public byte[] Bytes;
		public long SequenceNumber;
		public int Status;
		public ConnectionIdEntry(byte[] bytes) {
			this.Bytes = bytes;
		}
		public ConnectionIdEntry(byte[] bytes, long sequenceNumber) {
			this.Bytes = bytes;
			this.SequenceNumber = sequenceNumber;
		}

		public bool MatchesBytes(byte[] other) {
			// A null on either side or a length mismatch gives false, while two empty arrays
			// match.
			if (this.Bytes != null && other != null && this.Bytes.Length == other.Length) {
				for (int i = 0; i < other.Length; i++) {
					if (this.Bytes[ i ] != other[ i ])
						return false;
				}
				return true;
			}
			return false;
		}
	}
}
