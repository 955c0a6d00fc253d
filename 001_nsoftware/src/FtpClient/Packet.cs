/*
 * Holds one transfer unit: routing and handling settings sit in private fields behind getters and
 * a few setters, while bookkeeping values are public fields that callers read and write directly.
 * The full constructor sets the routing settings, and Clone rebuilds a packet from those same
 * values.
 */
using FtpLogging;

namespace FtpClient {
	internal class Packet: Defaults {
		public const int StatusIdle = 0;
		public const int StatusBusy = 1;

		string origin = "";
		int priority;
		string sender = "";
		string recipient = "";
		string identifier = "";
		ByteStream source;
		ByteStream destination;
		bool compressed;
		int bufferSize = 512;
		/// <summary>
		/// The payload starts as the inherited EmptyBytes rather than null.
		/// </summary>
		byte[] payload = EmptyBytes;

		public string Label = "";
		public int Revision;
		public int Retries;
		public long Timestamp;
		public long Sequence;
		public int Checksum;
		public int Length;
		public int Offset;
		public byte[] Data;
		/// <summary>
		/// The parameterless constructor leaves GroupId at -1; the full constructor overwrites it.
		/// </summary>
		public int GroupId = -1;
		public ByteStream PrimaryHop;
		public ByteStream SecondaryHop;
		public string Note = "";

		public Packet(): base(new object()) {}

		public Packet(string label, string origin, int priority, string sender, ByteStream source, ByteStream destination,
					string recipient, string identifier, bool compressed, int bufferSize, int revision, int groupId): base(new object()) {
			this.origin = origin;
			this.priority = priority;
			this.sender = sender;
			this.recipient = recipient;
			this.identifier = identifier;
			this.source = source;
			this.destination = destination;
			this.compressed = compressed;
			this.bufferSize = bufferSize;
			Label = label;
			Revision = revision;
			GroupId = groupId;
		}

		public string GetLabel() {
			return Label;
		}

		public string GetSender() {
			return sender;
		}

		public string GetIdentifier() {
			return identifier;
		}

		public string GetRecipient() {
			return recipient;
		}

		public string GetOrigin() {
			return origin;
		}

		public int GetPriority() {
			return priority;
		}

		public ByteStream GetSource() {
			return source;
		}

		public ByteStream GetDestination() {
			return destination;
		}

		public bool IsCompressed() {
			return compressed;
		}

		public int GetBufferSize() {
			return bufferSize;
		}

		public byte[] GetPayload() {
			return payload;
		}

		public void SetSource(ByteStream e) {
			source = e;
		}

		public void SetDestination(ByteStream e) {
			destination = e;
		}

		public void SetSender(string e) {
			sender = e;
		}

		public void SetPayload(byte[] e) {
			payload = e;
		}

		public void SetPayloadSegment(byte[] e, int offset, int count) {
			payload = StringUtil.CopySegment(e, offset, count);
		}

		/// <summary>
		/// Clone goes through the full constructor, so only its twelve arguments carry over.
		/// Payload, Retries, Timestamp, Sequence, Checksum, Length, Offset, Data, both hops and
		/// Note go back to their defaults. The source and destination streams are shared by
		/// reference, not duplicated.
		/// </summary>
		public object Clone() {
			return new Packet(Label, origin, priority, sender, source, destination, recipient, identifier, compressed, bufferSize, Revision, GroupId);
		}
	}
}
